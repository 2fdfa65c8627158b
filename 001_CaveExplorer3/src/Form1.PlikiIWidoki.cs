/*
 * Turns survey shots into text lines for three export formats and writes whole survey files,
 * including a geographic track built by walking shot chains. It also downloads shots from a serial
 * device, scans COM ports for that device, and draws four projections of the survey. Opening a
 * file and downloading both end in WczytajZbior, which fills the shared Pomiary, Punkty and
 * BocznyRoz arrays. PoliczPunktyScreen must run before painting: it stores screen coordinates in
 * ScrX/ScrY, and the paint methods only read them. Each view click handler sets Widok, recomputes
 * those coordinates and then refreshes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Globalization;
using GeoFramework;

namespace CaveExplorer3
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{

	//---------------------------------------

	#region ZapiszDoZbioruTxt


public string PomiarDoLiniaTxt( tPomiar P )
{

	string wynik;
	// The culture is built with user overrides off and the separator forced to "." so the output
	// does not depend on the machine's regional settings; nfi is a private copy, so changing
	// NumberDecimalDigits below touches nothing else.
	System.Globalization.NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
	nfi.NumberDecimalSeparator =".";

	// Each field is followed by a Tab and then a space, so fields are separated by a tab plus a
	// space.
	wynik = P.From;	
	wynik += Tab;
		
	wynik += " ";
	wynik += P.To ;
	wynik += Tab;

	wynik += " ";
	// "F" with no precision takes NumberDecimalDigits, so a distance of 12.3456 is written as
	// "12.346".
	nfi.NumberDecimalDigits = 3;
	wynik += P.Odleglosc.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	// Azimuth and inclination use one decimal, so 123.44 becomes "123.4"; the wall distances below
	// keep this setting too.
	nfi.NumberDecimalDigits = 1;
	wynik += P.Azymut.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	wynik += P.Upad.ToString("F", nfi);
	wynik += Tab;
	wynik += " ";

	// The four wall distances are written only when the loaded data had them, in the order left,
	// right, up, down; without them the line ends after the inclination.
	if( BylyDomiaryWTxt | BylWczytanyPlikDat )
	{
		wynik += P.Lewy.ToString("F", nfi);
		wynik += Tab;

		wynik += " ";
		wynik += P.Prawy.ToString("F", nfi);
		wynik += Tab;

		wynik += " ";
		wynik += P.Gora.ToString("F", nfi);
		wynik += Tab;

		wynik += " ";
		wynik += P.Dol.ToString("F", nfi);
		wynik += Tab;
		wynik += " ";
	}

	// The comment, if any, comes after the trailing tab and space; Komentarz must not be null, or
	// Length throws.
	if ( P.Komentarz.Length>0 )
	{
		wynik += P.Komentarz;
	}

	return wynik;
}

		//---------------------------
public string DomiarWallsDoLiniaTxt( tPomiar P )
{

	string wynik;
	System.Globalization.NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
	nfi.NumberDecimalSeparator =".";

	wynik = P.From;	
	wynik += Tab;
		
	wynik += " ";
	// A "-" replaces the To station; everything else matches PomiarDoLiniaTxt, and
	// ZapiszDoZbioruWalls uses this form for shots flagged Domiar.
	wynik += "-";
	wynik += Tab;

	wynik += " ";
	nfi.NumberDecimalDigits = 3;
	wynik += P.Odleglosc.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	nfi.NumberDecimalDigits = 1;
	wynik += P.Azymut.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	wynik += P.Upad.ToString("F", nfi);
	wynik += Tab;
	wynik += " ";

	if( BylyDomiaryWTxt | BylWczytanyPlikDat )
	{
		wynik += P.Lewy.ToString("F", nfi);
		wynik += Tab;

		wynik += " ";
		wynik += P.Prawy.ToString("F", nfi);
		wynik += Tab;

		wynik += " ";
		wynik += P.Gora.ToString("F", nfi);
		wynik += Tab;

		wynik += " ";
		wynik += P.Dol.ToString("F", nfi);
		wynik += Tab;
		wynik += " ";
	}

	if ( P.Komentarz.Length>0 )
	{
		wynik += P.Komentarz;
	}

	return wynik;
}


		//---------------------------
public string PomiarDoLiniaDat( tPomiar P )
{

	string wynik;
	System.Globalization.NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
	nfi.NumberDecimalSeparator =".";
	// Lengths and wall distances are converted with UnitsToFeets before formatting, while angles
	// are written unchanged.
	float f;
	
	wynik = P.From;	
	wynik += Tab;
		
	wynik += " ";
	wynik += P.To ;
	wynik += Tab;

	wynik += " ";
	nfi.NumberDecimalDigits = 3;
	f = UnitsToFeets(P.Odleglosc);
	wynik += f.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	// From here on every number has one decimal, including the converted wall distances.
	nfi.NumberDecimalDigits = 1;
	wynik += P.Azymut.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	wynik += P.Upad.ToString("F", nfi);
	wynik += Tab;

	// Wall distances are always written here, in the order left, up, down, right, which matches
	// the column header written by ZapiszDoZbioruDat.
	wynik += " ";
	f = UnitsToFeets(P.Lewy);
	wynik += f.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	f = UnitsToFeets(P.Gora);
	wynik += f.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	f = UnitsToFeets(P.Dol);
	wynik += f.ToString("F", nfi);
	wynik += Tab;

	wynik += " ";
	f = UnitsToFeets(P.Prawy);
	wynik += f.ToString("F", nfi);
	wynik += Tab;
	wynik += " ";

	if ( P.Komentarz.Length>0 )
	{
		wynik += P.Komentarz;
	}

	return wynik;
}



#endregion

	//---------------------------------------

	#region Zbiorowe

	
private void Otworz_Click(object sender, System.EventArgs e)
{
	
	
	// Filter index 1 selects .txt and index 2 selects .dat.
	openFileDialog1.Filter = "txt files (*.txt)|*.txt|Compas files(*.dat)|*.dat";
	
	if(openFileDialog1.ShowDialog()==DialogResult.OK)
	{			
		
		System.Windows.Forms.Cursor.Current = Cursors.WaitCursor; //przypisujemy kierunek kursora i czasoochlonna rzecz

		// The counters and the selection are reset before loading, so WczytajZbior starts from an
		// empty survey and Selected cannot point past the new data.
		IloscPomiarow = 0;
		IloscPomiarowZdomiaramiK = 0;
		Selected = 0;
		SelectMode=SelectPomiar;
		WczytajZbior( openFileDialog1.FileName, false );
		// After loading, the text view is shown by calling its click handler directly.
		PodgladTxt_Click(sender, e);
		
		System.Windows.Forms.Cursor.Current = Cursors.Default; //przypisujemy kierunek kursora i czasoochlonna rzecz
	}

}

#endregion

	//---------------------------------------

	#region PobierzDane_Click

private void PobierzDane_Click(object sender, System.EventArgs e)
{
	StreamWriter f;
	
	string T, TXT;
	int i;


	
	// The temporary file is created, and so truncated, even when no device port is known; the else
	// branch at the end only closes it.
	f=File.CreateText(TempName);


if (  PortKrecika != "" )
{


	System.Windows.Forms.Cursor.Current = Cursors.WaitCursor; //przypisujemy kierunek kursora i czasoochlonna rzecz

	try
	{
		
		// Downloading many points can be slow, so the timeouts are much longer than the 3000/1000
		// ms used while scanning for the device.
		serialPort1.ReadTimeout = 15000;
		serialPort1.WriteTimeout = 15000;


		if(serialPort1.IsOpen==false)
		{
			
		serialPort1.PortName = PortKrecika;
		serialPort1.Open();
		}



		// The exchange is: "Count" returns the number of points, "Unit?" returns a unit code, and
		// each "Point" returns one line; Convert.ToInt32 throws on a reply that is not a number,
		// which ends in the catch below.
		serialPort1.Write("Count");
		T = serialPort1.ReadLine();
		i = System.Convert.ToInt32(T);
		
		if(i==0)
		{
			f.Close();
			MessageBox.Show("No data");
			System.Windows.Forms.Cursor.Current = Cursors.Default; //przypisujemy kierunek kursora i czasoochlonna rzecz
			return;
		}
		
		IloscPomiarow=i;
		IloscPomiarowZdomiaramiK = 0;



		serialPort1.Write("Unit?");
		JednostkiKrecika = serialPort1.ReadLine();

		// Punkty and BocznyRoz get one slot more than the number of shots, so n shots can reach
		// n+1 stations.
		Pomiary = new tPomiar[IloscPomiarow];
		Punkty = new trPunktPomiarowy[IloscPomiarow+1];
		BocznyRoz = new trPunktPomiarowy[IloscPomiarow+1];

		// Only the first character of the reply is checked: '0', '1' and '2' map to meters, feet
		// and inches, and any other code writes no unit line. An empty reply throws and lands in
		// the catch.
		if (JednostkiKrecika[0]=='0')
		{
			f.WriteLine("Unit=Meter");
		}
		if (JednostkiKrecika[0]=='1')
		{
			f.WriteLine("Unit=Feet");
		}
		if (JednostkiKrecika[0]=='2')
		{
			f.WriteLine("Unit=Inch");
		}
		f.WriteLine(Naglowek);

		for(i=0; i<IloscPomiarow; i++)
		{

			serialPort1.Write("Point");
			TXT = serialPort1.ReadLine();

			// Each reply is written with Write, so no line break is added to what ReadLine
			// returned.
			f.Write(TXT);
			
		}
		

		// Both flags are cleared before the downloaded file is parsed, so export and saving treat
		// the data as fresh device data and not as a loaded file.
		BylWczytanyPlikDat = false;
		BylyDomiaryWTxt = false;
		
	}
	
	catch
    {
		// On any failure the survey is emptied and the temporary file closed, so nothing
		// half-written gets parsed.
		Selected = 0;
		IloscPomiarow=0;
		System.Windows.Forms.Cursor.Current = Cursors.Default; //przypisujemy kierunek kursora i czasoochlonna rzecz
		f.Close();
		
		MessageBox.Show("Error");
		this.Refresh();
		return;	
		
	}

	
	f.Close();
	
	// The counters are reset again because WczytajZbior rebuilds the survey from the temporary
	// file that was just written.
	IloscPomiarow = 0;
	IloscPomiarowZdomiaramiK = 0;
	Selected = 0;
	WczytajZbior(TempName, false);
	
	System.Windows.Forms.Cursor.Current = Cursors.Default; //przypisujemy kierunek kursora i czasoochlonna rzecz

	this.Refresh();
		
}
else
{
	f.Close();
}

}

		
#endregion

	//---------------------------------------

	#region SerialPort


private void Wyszukaj()
{
	string WersjaOSTXT;
	int nPorty;
	
	string AktualnyPort="COM";
	int i;
	
	string T="";

	// Clearing PortKrecika first means a failed scan leaves no stale port; the message at the end
	// checks for exactly this.
	PortKrecika="";
	
	System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

		if(serialPort1.IsOpen==true)
		{
		serialPort1.Close();
		}
			
			
			// When the OS version string contains "CE" after its first character, only COM0 to
			// COM9 are tried; otherwise COM0 to COM99 are tried.
			WersjaOSTXT = System.Environment.OSVersion.ToString() ;


			if(WersjaOSTXT.IndexOf("CE") > 0)
			{
				nPorty = 10;
			}
			else
			{
				nPorty = 100;
			}
			
			
			for(i=0; i<nPorty; i++)
			{	
				AktualnyPort="COM";
				AktualnyPort += i.ToString();

				try
				{
					serialPort1.PortName = AktualnyPort;

					serialPort1.ReadTimeout = 3000;
					serialPort1.WriteTimeout = 1000;
					serialPort1.Open(); // OTWORZ PORT

					// Bytes left over in the input buffer are dropped so the reply to "Name?" is
					// read clean.
					serialPort1.DiscardInBuffer();
					
					serialPort1.Write("Name?");
					T = "";

					T = serialPort1.ReadLine();

					// A port is accepted when the reply holds any of the three identifying names;
					// the port is saved to the configuration, and break leaves the port open and
					// skips the menu reset below.
					if( T.IndexOf("CaveSniper")>=0 | T.IndexOf("Krecik")>=0 | T.IndexOf("krecik")>=0 )
					{
						PortKrecika = AktualnyPort;
						SaveKonfig();
						menuItem10.Text = "Sniper " + PortKrecika;
						this.Refresh();
						break;
					}
					else
					{
						serialPort1.Close();
					}
				}
				catch(Exception e)
				{
					// The last exception is kept in serialBlad and the port is closed, so the next
					// candidate can be opened.
					serialBlad = e;
					serialPort1.Close();
				}
				// This runs after each port that did not match, so the menu text loses any earlier
				// port name.
				menuItem10.Text = "Sniper";
			}
		
	System.Windows.Forms.Cursor.Current = Cursors.Default;

	if( PortKrecika == "" )
	{
		MessageBox.Show( strNieZnaleziono );
	}

}

#endregion

	//---------------------------------------

	#region 	Calculate

private Single PoliczSkale()
{
	trPkt3D skale;
	Single SzerOknaOdRzutuNaX;
	
	// In a window that is narrower than it is tall, the usable width is the form width minus
	// panel1; otherwise the height is used.
	if(Width<Height)
	{
		SzerOknaOdRzutuNaX = (Width-panel1.Size.Width);
	}
	else
	{
		SzerOknaOdRzutuNaX =Height;
	}
			
	
	// A zero extent on an axis gets the scale 1000, so a flat axis does not divide by zero and
	// rarely wins the minimum below. Example: usable 800, Margines 20, extents 100, 50 and 10 give
	// 7.6, 15.2 and 76, so 7.6 is returned.
	if(size.x!=0)
	{
		skale.x = (SzerOknaOdRzutuNaX-2*Margines)/(size.x);
	}
	else
	{
		skale.x = 1000;
	}
	if(size.y!=0)
	{
		skale.y = (SzerOknaOdRzutuNaX-2*Margines)/(size.y);
	}
	else
	{
		skale.y = 1000;
	}
	if(size.z!=0)
	{
		skale.z = (SzerOknaOdRzutuNaX-2*Margines)/(size.z);
	}
	else
	{
		skale.z = 1000;
	}

	// skalaBRx is also set here as a side effect, using the extended-profile width sizeBRx.
	skalaBRx=(SzerOknaOdRzutuNaX-2*Margines)/sizeBRx;
	
	// The smallest axis scale is returned, so the largest extent fits the window.
	if ( skale.x<=skale.y & skale.x<=skale.z )
	{
		return skale.x;
	}

	if ( skale.y<=skale.x & skale.y<=skale.z )
	{
		return skale.y;
	}
	

	return skale.z;

}

		//----------------
int fcx()
{
Single x;	
// This centres the x extent in the area left of panel1: Width 1000, panel 200, size.x 100, skala
// 7.6 and Margines 20 give 400 − 380 + 10 = 30.
x = (Width-panel1.Width)/2 - size.x*skala/2 +Margines/2;	
return Convert.ToInt32( Math.Round( x ) );
}

		//-----------

private void RysujWskaznikPunktu( int px, int py )
{
	Pen p = new Pen( Color.Blue );
	Rectangle R;

	R = new Rectangle();
	// The 10×10 ellipse is centred on the point, and y is flipped with Height because stored
	// screen y grows upward.
	R.X = px-5;
	R.Y = Height-(py+5);
	R.Height = 10;
	R.Width = 10;
	
	p.Color = KolorSelekt;
	pg.DrawEllipse( p, R );
	
	p.Dispose();
}


//--------------------------

private void PoliczPunktyScreen()
{
	try
	{
		int i;
		Single x, y;
		int cx, cy;

		skala = PoliczSkale();

		// The fit-to-window scale is multiplied by the user's Zoom; panning through ZoomPos is
		// added later, in the paint methods.
		skala *=Zoom;

		cx = 0; // dodatkowe przesuniecie
		cy = 0;

		// cx and cy centre the projected extent of the current view, so for each view they use the
		// extents of the two axes that view shows.
		switch ( Widok )
		{
			case View2d:
			
				cx = fcx();		
				cy = Convert.ToInt32( Math.Round( Height/2 - size.y*skala/2 + Margines/2 ));
				break;

			case ViewNZ:
				cx = Convert.ToInt32( Math.Round((Width-panel1.Width)/2 - size.y*skala/2 + Margines/2));
				cy = Convert.ToInt32( Math.Round(Height/2 - size.z*skala/2 + Margines/2));
				break;

			case ViewEZ:
				
				cx = fcx();		
				cy = Convert.ToInt32( Math.Round(Height/2 - size.z*skala/2 + Margines/2));
				break;

			case ViewBR:
				
				cx = (Width-panel1.Width)/2 + Margines/2;		
				cy = Convert.ToInt32( Math.Round(Height/2 - size.z*skala/2 + Margines/2));
				break;
		}

		
		for(i=0; i<Punkty.Length; i++)
		{
			
		
			switch ( Widok )
			{
				case View2d:
					// Subtracting min puts the smallest coordinate of each axis at offset 0,
					// before scaling and the centring offset.
					x = (Punkty[i].x - min.x)*skala;
					y = (Punkty[i].y - min.y)*skala;
					Punkty[i].ScrX = Convert.ToInt32( Math.Round(x)) + cx;
					Punkty[i].ScrY = Convert.ToInt32( Math.Round(y)) + cy;
					break;

				case ViewNZ:
					x = (Punkty[i].y - min.y)*skala;
					y = (Punkty[i].z - min.z)*skala;
					Punkty[i].ScrX = Convert.ToInt32( Math.Round(x)) + cx;
					Punkty[i].ScrY = Convert.ToInt32( Math.Round(y)) + cy;
					break;

				case ViewEZ:
					x = (Punkty[i].x - min.x)*skala;
					y = (Punkty[i].z - min.z)*skala;
					Punkty[i].ScrX = Convert.ToInt32( Math.Round(x)) + cx;
					Punkty[i].ScrY = Convert.ToInt32( Math.Round(y)) + cy;
					break;

				case ViewBR:
					
					// The extended profile reads BocznyRoz and writes its screen coordinates back
					// into BocznyRoz; its horizontal value is used without subtracting a minimum.
					x = BocznyRoz[i].x;
					y = BocznyRoz[i].z - min.z;
					x *= skala;
					y *= skala;

					BocznyRoz[i].ScrX = Convert.ToInt32( Math.Round(x)) + cx;
					BocznyRoz[i].ScrY = Convert.ToInt32( Math.Round(y)) + cy;
					break;

			}
			
			
		}
	}
	catch
	{}

}


#endregion

	//---------------------------------------

	#region Widok

private void view2d_Click(object sender, System.EventArgs e)
{
	Widok = View2d;
	labelWidok.Text = "XY";
	dataGrid1.Dock = DockStyle.None;
	dataGrid1.Visible = false;

	// Screen coordinates are recomputed for the new projection before Refresh repaints the form.
	PoliczPunktyScreen();

	this.Refresh();

}

//-----------------
private void view2dPaint()
{
	int px, py, cx, cy, i;
	Pen p = new Pen( Color.Blue );
	
	int PunktOdlegly, PunktBlizszy;

	
	pg.Clear( KolorTla );
	
	skala = PoliczSkale();
	skala *= Zoom;

	// One line is drawn per shot among the first IloscPomiarowZdomiaramiK shots; PunktOnumerze
	// turns a station name into a Punkty index, and a negative result skips the shot here.
	for(i=0; i<IloscPomiarowZdomiaramiK; i++)
	{
		
		PunktBlizszy = PunktOnumerze( Pomiary[i].From );

		if ( PunktBlizszy >= 0 )
		{
			px = Punkty[ PunktBlizszy ].ScrX+ZoomPos.x;
			py = Punkty[ PunktBlizszy ].ScrY+ZoomPos.y;
		  
			PunktOdlegly = PunktOnumerze( Pomiary[i].To );
		  
			if ( PunktOdlegly >= 0 )
			{
				cx = Punkty[ PunktOdlegly ].ScrX+ZoomPos.x;
				cy = Punkty[ PunktOdlegly ].ScrY+ZoomPos.y;

				// A shot whose target station is flagged Domiar always takes KolorDomiar, even
				// when selected; otherwise the selected shot is highlighted, but only in
				// shot-selection mode.
				if ( !Punkty[ PunktOdlegly ].Domiar )
				{
					if ( i == Selected & SelectMode == SelectPomiar )
						p.Color = KolorSelekt;
					else
						p.Color = KolorCiagu;
				}
				else
					p.Color = KolorDomiar;

				// Shots flagged Wygas get a colour but are not drawn; the y values are flipped
				// with Height because ScrY grows upward.
				if ( !Pomiary[i].Wygas )
					pg.DrawLine( p, px, Height - py, cx, Height-cy );
			}
		}
		
	}

	// In point-selection mode, Selected is an index into Punkty rather than into Pomiary.
	if ( SelectMode == SelectPunkt )
	{
		
		px = Punkty[ Selected ].ScrX+ZoomPos.x;
		py = Punkty[ Selected ].ScrY+ZoomPos.y;

		RysujWskaznikPunktu( px, py );


	}

	p.Dispose();

}

//---------

		private void ViewNZ_Click(object sender, System.EventArgs e)
{
	Widok = ViewNZ;
	labelWidok.Text = "SN";
	dataGrid1.Dock = DockStyle.None;
	dataGrid1.Visible = false;

	PoliczPunktyScreen();
	this.Refresh();
	
}

//----------------------
private void ViewNZPaint()
{
	int px, py, cx, cy, i, PunktOdlegly, PunktBlizszy;
	Pen p = new Pen( Color.Blue );

	pg.Clear( KolorTla );

	
	skala = PoliczSkale();
	skala *= Zoom;

	for(i=0; i<IloscPomiarowZdomiaramiK; i++)
	{
		
		PunktBlizszy = PunktOnumerze( Pomiary[i].From );
 
		// Panning in this view adds ZoomPos.y horizontally and ZoomPos.z vertically, matching the
		// axes that this projection shows.
		px = Punkty[ PunktBlizszy ].ScrX+ZoomPos.y;
		py = Punkty[ PunktBlizszy ].ScrY+ZoomPos.z;

		PunktOdlegly = PunktOnumerze( Pomiary[i].To );
		cx = Punkty[ PunktOdlegly ].ScrX+ZoomPos.y;
		cy = Punkty[ PunktOdlegly ].ScrY+ZoomPos.z;

		if ( !Punkty[ PunktOdlegly ].Domiar )
		{
			if ( i == Selected & SelectMode == SelectPomiar )
				p.Color = KolorSelekt;
			else
				p.Color = KolorCiagu;
		}
		else
			p.Color = KolorDomiar;


		if ( !Pomiary[i].Wygas )
			pg.DrawLine( p, px, Height-py, cx , Height-cy );

	}

	if ( SelectMode == SelectPunkt )
	{
		
		PunktBlizszy = Selected;
 
		px = Punkty[ PunktBlizszy ].ScrX+ZoomPos.y;
		py = Punkty[ PunktBlizszy ].ScrY+ZoomPos.z;

		RysujWskaznikPunktu( px, py );
	}

	p.Dispose();

}

//---------

private void ViewEZ_Click(object sender, System.EventArgs e)
{
	Widok = ViewEZ;
	labelWidok.Text = "WE";
	dataGrid1.Dock = DockStyle.None;
	dataGrid1.Visible = false;

	PoliczPunktyScreen();
	this.Refresh();
}
//--------------------
private void ViewEZPaint()
{
	int px, py, cx, cy, i, PunktOdlegly, PunktBlizszy;
	Pen p = new Pen( Color.Blue );

	pg.Clear( KolorTla );

	
	skala = PoliczSkale();
	skala *= Zoom;

	for(i=0; i<IloscPomiarowZdomiaramiK; i++)
	{
		PunktBlizszy = PunktOnumerze( Pomiary[i].From );
		// Panning in this view uses ZoomPos.x horizontally and ZoomPos.z vertically.
		px = Punkty[ PunktBlizszy ].ScrX+ZoomPos.x;
		py = Punkty[ PunktBlizszy ].ScrY+ZoomPos.z;

		PunktOdlegly = PunktOnumerze( Pomiary[i].To );
		cx = Punkty[ PunktOdlegly ].ScrX+ZoomPos.x;
		cy = Punkty[ PunktOdlegly ].ScrY+ZoomPos.z;
		
		if ( !Punkty[ PunktOdlegly ].Domiar )
		{
			if ( i == Selected & SelectMode == SelectPomiar )
				p.Color = KolorSelekt;
			else
				p.Color = KolorCiagu;
		}
		else
			p.Color = KolorDomiar;

		if ( !Pomiary[i].Wygas )
			pg.DrawLine( p, px, Height-py, cx, Height-cy );

	}

	if ( SelectMode == SelectPunkt )
	{
		
		PunktBlizszy = Selected;
 
		px = Punkty[ PunktBlizszy ].ScrX+ZoomPos.x;
		py = Punkty[ PunktBlizszy ].ScrY+ZoomPos.z;

		RysujWskaznikPunktu( px, py );
	}

	p.Dispose();

}

//---------
private void BocznyRozwiniety_Click(object sender, System.EventArgs e)
{
Widok = ViewBR;
labelWidok.Text = "BR";
dataGrid1.Dock = DockStyle.None;
dataGrid1.Visible = false;
PoliczPunktyScreen();
this.Refresh();	
}
		//----------------------
private void BocznyRozwinietyPaint()
{
	int px, py, cx, cy, i, PunktOdlegly, PunktBlizszy;
	Pen p = new Pen( Color.Blue );
	

	pg.Clear( KolorTla );

	// With no shots the form is only cleared.
	if ( IloscPomiarow <= 0)
	{
		p.Dispose();
		return;
	}

	
	skala = PoliczSkale();
	skala *= Zoom;

	// Unlike the other views, this loop covers all IloscPomiarow shots. It takes positions from
	// BocznyRoz and horizontal panning from ZoomPosBR, but takes the Domiar colour test from
	// Punkty.
	for( i=0; i<IloscPomiarow; ++i )
	{
		
		PunktBlizszy = PunktOnumerze( Pomiary[i].From );
		px = BocznyRoz[PunktBlizszy].ScrX+ZoomPosBR.x;
		py = BocznyRoz[PunktBlizszy].ScrY+ZoomPos.z;
 
		PunktOdlegly = PunktOnumerze( Pomiary[i].To );
		cx = BocznyRoz[PunktOdlegly].ScrX+ZoomPosBR.x;
		cy = BocznyRoz[PunktOdlegly].ScrY+ZoomPos.z;

		if ( !Punkty[ PunktOdlegly ].Domiar )
		{
			if ( i == Selected & SelectMode == SelectPomiar )
				p.Color = KolorSelekt;
			else
				p.Color = KolorCiagu;
		}
		else
			p.Color = KolorDomiar;



		if ( !Pomiary[i].Wygas )
			pg.DrawLine( p, px, Height-py, cx, Height-cy );

	}

	if ( SelectMode == SelectPunkt )
	{
		
		PunktBlizszy = Selected;
 
		px = BocznyRoz[PunktBlizszy].ScrX+ZoomPosBR.x;
		py = BocznyRoz[PunktBlizszy].ScrY+ZoomPos.z;

		RysujWskaznikPunktu( px, py );
	}

	p.Dispose();

}



#endregion

	//---------------------------------------

	#region Repainting

private void Form1_Activated(object sender, System.EventArgs e)
{
	// The form is repainted every time it is activated.
	this.Refresh();
}
#endregion

	//---------------------------------------

	#region Zapisz

private int ZapiszKomentarz( StreamWriter f, int nrZapisywanejLini )
{
int i;
bool zmianaWyniku=true;

	while(zmianaWyniku==true)
	{

		zmianaWyniku=false;

		for(i=0; i<ListaKomentarzy.Count; i++)
		{
			if(nrZapisywanejLini==ListaKomentarzy[i].nrLini)
			{
				f.WriteLine(ListaKomentarzy[i].Komentarz);
				nrZapisywanejLini++;
				zmianaWyniku=true;
			}
		}
	}// while

	return nrZapisywanejLini;
}

		//------------
private void ZapiszDoZbioruTxt( string name )
{
	// nrZapisywanejLini tracks the output line number, so each saved comment goes back to the
	// position it had in the loaded file.
	int nrZapisywanejLini=0;

// write
	

	StreamWriter f;

	f = File.CreateText(name);

	nrZapisywanejLini = ZapiszKomentarz( f, nrZapisywanejLini );

	// Only feet and meters get a unit line; any other SelUnit writes none.
	if( SelUnit == SelUnitStopy )
	{
		f.WriteLine("Unit=Feet" );
		nrZapisywanejLini++;

	}
	if( SelUnit == SelUnitMetry )
	{
		f.WriteLine("Unit=Meter" );
		nrZapisywanejLini++;

	}

	nrZapisywanejLini = ZapiszKomentarz( f, nrZapisywanejLini );

	if(ZbiorPosiadaPozycjeGPS)
	{
		f.Write("GPS: ");
		f.WriteLine(GPSPozycjaGeoToString(PozycjaZbioru));
		
		nrZapisywanejLini++;
		nrZapisywanejLini = ZapiszKomentarz( f, nrZapisywanejLini );
	}

	// This uses the same condition as PomiarDoLiniaTxt, so the header has wall-distance columns
	// exactly when the shot lines have them.
	if( BylyDomiaryWTxt | BylWczytanyPlikDat )
	{
		f.WriteLine(Naglowek);
	}
	else
	{
		f.WriteLine(NaglowekBezDomiarow);
	}

	nrZapisywanejLini++;
	nrZapisywanejLini = ZapiszKomentarz( f, nrZapisywanejLini );

	for( int i=0; i<IloscPomiarow; ++i )
	{
		f.WriteLine( PomiarDoLiniaTxt( Pomiary[i] ) );
		nrZapisywanejLini++;
		nrZapisywanejLini = ZapiszKomentarz( f, nrZapisywanejLini );
	}

	f.Close();
}

		//-----------
private void ZapiszDoZbioruWalls( string name )
{
// write
	

	StreamWriter f;

	f = File.CreateText(name);

	// This format gets only a unit directive, with no header and no saved comments; the shot lines
	// come from the same formatter as the text file.
	if( SelUnit == SelUnitStopy )
	{
		f.WriteLine("#units feet" );
	}
	if( SelUnit == SelUnitMetry )
	{
		f.WriteLine("#units meters" );
	}

	

	for( int i=0; i<IloscPomiarow; ++i )
	{
		if(Pomiary[i].Domiar==false)
			f.WriteLine( PomiarDoLiniaTxt( Pomiary[i] ) );
		else
			f.WriteLine( DomiarWallsDoLiniaTxt( Pomiary[i] ) );
	}

	f.Close();
}

		//-----------
private void ZapiszDoZbioruDat( string name )
{
// write
	

	StreamWriter f;

	f = File.CreateText(name);
	
	// Everything written before the shot lines is a fixed header, and its column titles match the
	// field order of PomiarDoLiniaDat.
	f.WriteLine("Cave?");
	f.WriteLine("SURVEY NAME: survey1" );
	f.WriteLine("SURVEY DATE: 1 1 2008" );
	f.WriteLine("SURVEY TEAM:");
	f.WriteLine("CaveSniper & Co.");
	f.WriteLine("DECLINATION:    0.25  FORMAT: DMMDLRUDLADN  CORRECTIONS:  0.00 0.00 0.00");
	f.WriteLine();
	f.WriteLine("        FROM           TO   LENGTH  BEARING      INC     LEFT    UP     DOWN   RIGHT    FLAGS  COMMENTS");
	f.WriteLine();
    
	// Shots flagged Domiar are left out of this format.
	for( int i=0; i<IloscPomiarow; ++i )
	{
		if(Pomiary[i].Domiar==false)
			f.WriteLine( PomiarDoLiniaDat( Pomiary[i] ) );
	}

	// The block and file end markers close the survey.
	f.WriteLine(ZnakKoncaBloku);
	f.WriteLine(ZnakKoncaZbioru);
	
	f.Close();
}

		//-----------
private void ZapiszDoZbioruPlt( string name )
{

	int i, n, nrPomiaru;

	StreamWriter f;
	f = File.CreateText(name);
	
	tGPSPozycjaGeo Poz1;
	
	bool PunktOdleglyNadrzedny;
	bool Koniec = false;
	string szukanyPunkt;

	// The six fixed header lines are written first, followed by one line per computed position.
	f.WriteLine( "OziExplorer Track Point File Version 2.0" );
    f.WriteLine( "WGS 84");
	f.WriteLine( "Altitude is in Feet" );
	f.WriteLine( "Reserved 3" );
	f.WriteLine( "0,2,8388736,New Road 1               ,0" );
	f.WriteLine( "50");
//---		

	tGPSPozycjaGeo[] TMPpozycje = new tGPSPozycjaGeo[ Punkty.Length ];
	// TMPpozycje holds the computed position of each station, indexed like Punkty, and its P stays
	// null for stations not yet reached; Zrobione marks each shot already walked so it is never
	// walked twice.
	bool[] Zrobione = new bool[Pomiary.Length];

	// The walk starts at the survey's stored position, which is also recorded for station index 0.
	Poz1=PozycjaZbioru;
	f.WriteLine( GPSPozycjaGeoToOziString(Poz1,false) );
	
	TMPpozycje[0].P = new GeoFramework.Position( Poz1.P );
	TMPpozycje[0].D = new GeoFramework.Distance( Poz1.D.Value, GeoFramework.DistanceUnit.Meters );

	i = 0;
	// Leading shots whose To name contains "." or ":" are skipped; if every shot does, nothing
	// beyond the start point is written.
	while( Pomiary[i].To.IndexOf(".")>=0 | Pomiary[i].To.IndexOf(":")>=0 )
	{
		i++;
		if(i>=Pomiary.Length)
		{
			Koniec = true;
			break;
		}
	}
	
	while( Koniec == false )
	{
		// PrzeliczPozycje moves the position along shot i, and the result is recorded for the
		// shot's To station.
		Poz1 = PrzeliczPozycje(Poz1, i);
		f.WriteLine( GPSPozycjaGeoToOziString(Poz1,false) );

		n=PunktOnumerze( Pomiary[i].To );
		TMPpozycje[n].P = new GeoFramework.Position( Poz1.P );
		TMPpozycje[n].D = new GeoFramework.Distance( Poz1.D.Value, GeoFramework.DistanceUnit.Meters );
		Zrobione[i]=true;

// jeżeli ma podpunkty to leci na podpunkt, jak nie to idzie w bok
		szukanyPunkt = Pomiary[i].To;
		PunktOdleglyNadrzedny=false;
		
		while(PunktOdleglyNadrzedny==false)
		{
			
			// The next shot is searched from i+1 onward: it must start at the station just reached
			// and its To name must not contain "." or ":". A negative result ends the main chain.
			i++;
			
			// jak już koniec
			if(i>=Pomiary.Length)
			{
				Koniec = true;
				break;
			}
	
			i=PomiarZnumeremFrom( szukanyPunkt, i );
			if(i<0)
			{
				Koniec = true;
				break;
			}
			
			if(Pomiary[i].To.IndexOf(".")<0 & Pomiary[i].To.IndexOf(":")<0)
			{
				PunktOdleglyNadrzedny=true;
			}
		} // robi się dopóki podpunkt nadrzędny jest znany
	}

//----		do przodu

	for( i = 0; i < Pomiary.Length; ++i )
	{
		// This forward pass starts a new segment from any unwalked, non-Domiar, non-Wygas shot
		// whose From station already has a position; that start is written with the flag set to
		// true.
		if( Zrobione[i] == false && Pomiary[i].Domiar == false && Pomiary[i].Wygas == false )
		{
			n = PunktOnumerze( Pomiary[i].From );
			if( !object.ReferenceEquals( TMPpozycje[n].P, null ) )
			{
				nrPomiaru = i;
				Poz1 = TMPpozycje[n];
				f.WriteLine( GPSPozycjaGeoToOziString( Poz1, true ) );

				Zrobione[nrPomiaru]=true;
				Koniec = false;

				while( Koniec == false )
				{
					Poz1 = PrzeliczPozycje( Poz1, nrPomiaru );
					f.WriteLine( GPSPozycjaGeoToOziString( Poz1, false ) );

					n = PunktOnumerze( Pomiary[nrPomiaru].To );
					TMPpozycje[n].P = new GeoFramework.Position( Poz1.P );
					TMPpozycje[n].D = new GeoFramework.Distance( Poz1.D.Value, GeoFramework.DistanceUnit.Meters );
					Zrobione[nrPomiaru]=true;

					// jeżeli ma podpunkty to leci na podpunkt, jak nie to idzie w bok

					szukanyPunkt = Pomiary[nrPomiaru].To;
					PunktOdleglyNadrzedny = false;
		
					while( PunktOdleglyNadrzedny == false )
					{
						nrPomiaru++;
			
						// jak już koniec
						if(nrPomiaru >= Pomiary.Length)
						{
							Koniec = true;
							break;
						}
	
						nrPomiaru = PomiarZnumeremFrom( szukanyPunkt, nrPomiaru );
						if( nrPomiaru < 0 )
						{
							Koniec = true;
							break;
						}
			
						// A chain continues only through shots that are not Domiar, not yet walked
						// and not Wygas.
						if( Pomiary[nrPomiaru].Domiar == false && Zrobione[nrPomiaru] == false && Pomiary[nrPomiaru].Wygas == false )
						{
							PunktOdleglyNadrzedny = true;
						}
					} // robi się dopóki podpunkt nadrzędny jest znany

				} // while Odległy nie Nadrzędny
			}
		}
	
	} // for
// <---- do przodu

//----		do tyłu		
	for( i = Pomiary.Length-1; i >= 0; --i )
	{
		// The backward pass scans from the last shot and starts from a shot whose To station has a
		// known position. PrzeliczPozycjeWstecz then computes the From position, and
		// PomiarZnumeremTo searches toward lower indices for the shot that ends at that station.
		if( Zrobione[i] == false && Pomiary[i].Domiar == false && Pomiary[i].Wygas == false  )
		{
			n = PunktOnumerze( Pomiary[i].To );
			if( !object.ReferenceEquals( TMPpozycje[n].P, null ) )
			{
				nrPomiaru = i;
				Poz1 = TMPpozycje[n];
				f.WriteLine( GPSPozycjaGeoToOziString( Poz1, true ) );

				Zrobione[nrPomiaru]=true;

				Koniec = false;

				while( Koniec == false )
				{
					Poz1 = PrzeliczPozycjeWstecz( Poz1, nrPomiaru );
					f.WriteLine( GPSPozycjaGeoToOziString( Poz1, false ) );
					n = PunktOnumerze( Pomiary[nrPomiaru].From );
					TMPpozycje[n].P = new GeoFramework.Position( Poz1.P );
					TMPpozycje[n].D = new GeoFramework.Distance( Poz1.D.Value, GeoFramework.DistanceUnit.Meters );
					Zrobione[nrPomiaru]=true;

				// jeżeli ma podpunkty to leci na podpunkt, jak nie to idzie w bok
					szukanyPunkt = Pomiary[nrPomiaru].From;
					PunktOdleglyNadrzedny = false;

					while( PunktOdleglyNadrzedny == false )
					{
						nrPomiaru--;
			
						// jak już koniec
						if(nrPomiaru < 0)
						{
							Koniec = true;
							break;
						}
	
						nrPomiaru=PomiarZnumeremTo( szukanyPunkt, nrPomiaru );
						if( nrPomiaru < 0 )
						{
							Koniec = true;
							break;
						}
			
						if( Pomiary[nrPomiaru].Domiar == false && Zrobione[nrPomiaru] == false && Pomiary[nrPomiaru].Wygas == false )
						{
							PunktOdleglyNadrzedny = true;
						}
					} // robi się dopóki podpunkt nadrzędny jest znany
				} // while Odległy nie Bliższy
			}
		}
	}
// <---- do tyłu

//----
	f.Close();
}

#endregion



	}
}
