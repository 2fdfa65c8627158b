/*
 * Event handlers and geometry helpers for the main survey form. Loading reads the config and
 * language, tries to open the serial port, and binds a ten-column string grid to the measurement
 * table. Later handlers switch between that grid and the drawn views, pan by drag, zoom in fixed
 * steps, and pick the nearest leg or station from a tap. Picking projects each leg's ends into
 * screen coordinates for the current view, samples along the leg and compares squared pixel
 * distances to a threshold. Selected and SelectMode are shared by the tap handler, the grid's
 * cell-change handler and the info button; the config is saved as three lines each time the form
 * deactivates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;

using System.Drawing.Printing;
using GeoFramework.PocketPC;
using GeoFramework.Gps.PocketPC;
using GeoFramework.Gps;

namespace CaveExplorer3
{
	public partial class Form1 : System.Windows.Forms.Form {
		/// <summary>
		/// The order matters here: the paths are built before LoadKonfig so that KonfigName is
		/// absolute, and LoadKonfig runs before the port is opened because PortKrecika comes from
		/// the config file.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			this.Menu=mainMenu1;
			// The folder of the running assembly's first module is prepended to KonfigName and
			// TempName by plain concatenation, with no separator added.
			WorkDir=System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			KonfigName=WorkDir+KonfigName;
			TempName=WorkDir+TempName;
			
			LoadKonfig();
			WczytajJezyk();
			
			// If the configured port name cannot be opened, the catch closes the port and the menu
			// shows "Sniper" with no port name, so the menu text shows whether the port opened.
			try{
				serialPort1.PortName=PortKrecika;
				serialPort1.Open();
				menuItem10.Text="Sniper "+PortKrecika;
			}
			catch {
				serialPort1.Close();
				menuItem10.Text="Sniper";
			} // open
			this.Text=ProgName;
			
			// A single Graphics for the form is created here and kept in pg; RysujPodzialke draws
			// on it.
			pg=this.CreateGraphics();
			
			LastWidth=this.Width;
			
			// Every column holds strings. The table name must equal the table style's MappingName,
			// or the DataGrid will not use the style.
			dt.TableName="Pomiary";
			dt.Columns.Add(new DataColumn("Od",typeof(string)));
			dt.Columns.Add(new DataColumn("Do",typeof(string)));
			dt.Columns.Add(new DataColumn("Odleglosc",typeof(string)));
			dt.Columns.Add(new DataColumn("Azymut",typeof(string)));
			dt.Columns.Add(new DataColumn("Upad",typeof(string)));
			dt.Columns.Add(new DataColumn("Lewy",typeof(string)));
			dt.Columns.Add(new DataColumn("Prawy",typeof(string)));
			dt.Columns.Add(new DataColumn("Gora",typeof(string)));
			dt.Columns.Add(new DataColumn("Dol",typeof(string)));
			dt.Columns.Add(new DataColumn("Komentarz",typeof(string)));
			
			DataGridTableStyle tableStyle=new DataGridTableStyle();
			tableStyle.MappingName="Pomiary";
			
			// Widths are in pixels. Columns with no Width set keep the grid's default width.
			DataGridTextBoxColumn style1=new DataGridTextBoxColumn();
			style1.MappingName="Od";
			style1.HeaderText=strKolOd;
			style1.Width=10;
			tableStyle.GridColumnStyles.Add(style1);
			
			DataGridTextBoxColumn style2=new DataGridTextBoxColumn();
			style2.MappingName="Do";
			style2.HeaderText=strKolDo;
			style2.Width=30;
			tableStyle.GridColumnStyles.Add(style2);
			
			DataGridTextBoxColumn style3=new DataGridTextBoxColumn();
			style3.MappingName="Odleglosc";
			style3.HeaderText=strKolOdleglosc;
			style3.Width=50;
			tableStyle.GridColumnStyles.Add(style3);
			
			DataGridTextBoxColumn style4=new DataGridTextBoxColumn();
			style4.MappingName="Azymut";
			style4.HeaderText=strKolAzymut;
			style4.Width=30;
			tableStyle.GridColumnStyles.Add(style4);
			
			DataGridTextBoxColumn style5=new DataGridTextBoxColumn();
			style5.MappingName="Upad";
			style5.HeaderText=strKolUpad;
			style5.Width=30;
			tableStyle.GridColumnStyles.Add(style5);
			
			DataGridTextBoxColumn style6=new DataGridTextBoxColumn();
			style6.MappingName="Lewy";
			style6.HeaderText=strKolLewy;
			tableStyle.GridColumnStyles.Add(style6);
			
			DataGridTextBoxColumn style7=new DataGridTextBoxColumn();
			style7.MappingName="Prawy";
			style7.HeaderText=strKolPrawy;
			tableStyle.GridColumnStyles.Add(style7);
			
			DataGridTextBoxColumn style8=new DataGridTextBoxColumn();
			style8.MappingName="Gora";
			style8.HeaderText=strKolGora;
			tableStyle.GridColumnStyles.Add(style8);
			
			DataGridTextBoxColumn style9=new DataGridTextBoxColumn();
			style9.MappingName="Dol";
			style9.HeaderText=strKolDol;
			tableStyle.GridColumnStyles.Add(style9);
			
			DataGridTextBoxColumn style10=new DataGridTextBoxColumn();
			style10.MappingName="Komentarz";
			style10.HeaderText=strKolKomentarz;
			style10.Width=30;
			tableStyle.GridColumnStyles.Add(style10);
			
			dataGrid1.TableStyles.Add(tableStyle);
			dataGrid1.DataSource=dt;
			
			style1.Dispose();
			style2.Dispose();
			style3.Dispose();
			style4.Dispose();
			style5.Dispose();
			style6.Dispose();
			style7.Dispose();
			style8.Dispose();
			style9.Dispose();
			style10.Dispose();
			
			// Four number formats with a fixed "." separator, independent of the device locale,
			// that differ only in decimal digits: 12, 0, 1 and 2.
			GPSCI.NumberFormat.NumberDecimalDigits=12;
			GPSCI.NumberFormat.NumberDecimalSeparator=".";
			GPSCI0.NumberFormat.NumberDecimalDigits=0;
			GPSCI0.NumberFormat.NumberDecimalSeparator=".";
			GPSCI1.NumberFormat.NumberDecimalDigits=1;
			GPSCI1.NumberFormat.NumberDecimalSeparator=".";
			GPSCI2.NumberFormat.NumberDecimalDigits=2;
			GPSCI2.NumberFormat.NumberDecimalSeparator=".";
			
			// AktualnaPozycja starts with fresh default Position and Distance objects.
			AktualnaPozycja.P=new GeoFramework.Position();
			AktualnaPozycja.D=new GeoFramework.Distance();
		}
		
		/// <summary>
		/// The text view draws nothing itself, because Form1_Paint docks the grid over the whole
		/// form.
		/// </summary>
		private void PodgladTxtPaint()
		{
		}
		
		/// <summary>
		/// Setting Widok to ViewTxt makes the next paint hide the map buttons, the panel and the
		/// scale label.
		/// </summary>
		private void PodgladTxt_Click(object sender, System.EventArgs e)
		{
			Widok=ViewTxt;
			dataGrid1.Visible=true;
			dataGrid1.Refresh(); buttoninfo.Refresh();
			buttonZoomMinus.Refresh(); button1ZoomPlus.Refresh();
			buttonAll.Refresh();
			Refresh();
		}
		
		/// <summary>
		/// Writes three lines in a fixed order (port name, unit number, country file name) that
		/// LoadKonfig reads back in the same order. File.CreateText overwrites the previous file.
		/// </summary>
		private void SaveKonfig()
		{
			StreamWriter file = File.CreateText(KonfigName);
			file.WriteLine(PortKrecika);
			file.WriteLine(System.Convert.ToString(SelUnit));
			file.WriteLine(CountryFileName);
			file.Close();
		}
		
		/// <summary>
		/// SelUnit defaults to metres before reading. A short file does not throw, because ReadLine
		/// returns null and Convert.ToInt32 of a null string gives 0. Any exception, such as a
		/// missing file or a non-numeric unit, rewrites the file from the values held at that
		/// moment.
		/// </summary>
		private void LoadKonfig()
		{
			StreamReader sr=null;
			try {
				SelUnit=SelUnitMetry;
				sr=new StreamReader(KonfigName);
				PortKrecika=sr.ReadLine();
				SelUnit=System.Convert.ToInt32(sr.ReadLine());
				CountryFileName=sr.ReadLine();
				sr.Close();
			}
			catch {
				if (sr!=null) sr.Close();
				SaveKonfig();
			} // open
		}
		
		/// <summary>
		/// Saving on every deactivation keeps the config file current without an explicit save
		/// command.
		/// </summary>
		private void Form1_Deactivate(object sender, System.EventArgs e)
		{
			SaveKonfig();
		}
		
		private void Wyszukaj_Click(object sender, System.EventArgs e)
		{
			Wyszukaj();
		}
		
		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}
		
		private void Form1_SingleClick(object sender, System.EventArgs e)
		{
			
		}
		
		/// <summary>
		/// Euclidean distance in model units. The overloads differ only in the point types they
		/// accept.
		/// </summary>
		float Dystans3D(trPkt3D p1, trPkt3D p2)
		{
			return System.Convert.ToSingle(System.Math.Sqrt(Math.Pow((p1.x-p2.x),2)+Math.Pow((p1.y-p2.y),2)+Math.Pow((p1.z-p2.z),2)));
		}
		
		float Dystans2D(System.Drawing.Point p1, System.Drawing.Point p2)
		{
			return System.Convert.ToSingle(System.Math.Sqrt(Math.Pow((p1.X-p2.X),2)+Math.Pow((p1.Y-p2.Y),2)));
		}
		
		/// <summary>
		/// Squared pixel distance, used where only comparisons are needed. For example, points
		/// (0,0) and (3,4) give 25 instead of 5.
		/// </summary>
		float Dystans2DUproszczony(System.Drawing.Point p1, System.Drawing.Point p2)
		{ // pomija sqrt
			return (p1.X-p2.X)*(p1.X-p2.X)+(p1.Y-p2.Y)*(p1.Y-p2.Y);
		}
		
		float Dystans3D(trPunktPomiarowy p1, trPunktPomiarowy p2)
		{
			return System.Convert.ToSingle(System.Math.Sqrt(Math.Pow((p1.x-p2.x),2)+Math.Pow((p1.y-p2.y),2)+Math.Pow((p1.z-p2.z),2)));
		}
		
		float Dystans3DUproszczony(trPkt3D p1, trPkt3D p2)
		{ // pomija sqrt
			return System.Convert.ToSingle(Math.Pow((p1.x-p2.x),2)+Math.Pow((p1.y-p2.y),2)+Math.Pow((p1.z-p2.z),2));
		}
		
		float Dystans3DUproszczony(trPkt3D p1, trPunktPomiarowy p2)
		{ // pomija sqrt
			return System.Convert.ToSingle(Math.Pow((p1.x-p2.x),2)+Math.Pow((p1.y-p2.y),2)+Math.Pow((p1.z-p2.z),2));
		}
		
		/// <summary>
		/// An endpoint that PunktOnumerze does not find stays at (0,0). ViewTxt matches no case, so
		/// in the text view both ends stay at (0,0).
		/// </summary>
		tDystans DystansDoOdcinkaM(int nr, System.Drawing.Point pm)
		{ /*przyjmuje punkt PM na ekranie
		    * i odcinek mierzony (od-do) pobrany z pomiary[nr]
		    * Etapy:
		    * 1. przeliczenie wspolrzednych od i do na ekranowe
		    * 2. dla punktow wzdluz odcinka NOD = Dystans2DUproszczony do PM, zapamietywany najmniejszy
		    * 3. zwraca (bez sqrt) odleglosci PM od poczatku, konca i najblizszego punktu odcinka
		    */
			
			int i, IloscPodzialow, nrOd,nrDo;
			System.Drawing.Point PunktOdEkran, PunktDoEkran;
			float NOD, DX, DY, DistNaEkranie, DistPMdoSPun;
			
			PunktOdEkran=new System.Drawing.Point();
			PunktDoEkran=new System.Drawing.Point();
			System.Drawing.Point pomEkran=new System.Drawing.Point();
			
			PunktOdEkran.X=0;
			PunktOdEkran.Y=0;
			PunktDoEkran.X=0;
			PunktDoEkran.Y=0;
			
			// The per-view offsets match the axes panned in Form1_MouseMove: x,y for View2d, y,z
			// for NZ, x,z for EZ, and ZoomPosBR.x with ZoomPos.z over the BocznyRoz coordinates
			// for BR.
			switch (Widok)
			{
			case View2d:
				nrOd=PunktOnumerze(Pomiary[nr].From);
				if (nrOd >=0)
				{
					PunktOdEkran.X=Punkty[nrOd].ScrX+ZoomPos.x;
					PunktOdEkran.Y=Punkty[nrOd].ScrY+ZoomPos.y;
				}
				nrDo=PunktOnumerze(Pomiary[nr].To);
				if (nrDo>=0)
				{
					PunktDoEkran.X=Punkty[nrDo].ScrX+ZoomPos.x;
					PunktDoEkran.Y=Punkty[nrDo].ScrY+ZoomPos.y;
				}
				break;
			case ViewNZ:
				nrOd=PunktOnumerze(Pomiary[nr].From);
				if (nrOd >=0)
				{
					PunktOdEkran.X=Punkty[nrOd].ScrX+ZoomPos.y;
					PunktOdEkran.Y=Punkty[nrOd].ScrY+ZoomPos.z;
				}
				nrDo=PunktOnumerze(Pomiary[nr].To);
				if (nrDo>=0)
				{
					PunktDoEkran.X=Punkty[nrDo].ScrX+ZoomPos.y;
					PunktDoEkran.Y=Punkty[nrDo].ScrY+ZoomPos.z;
				}
				break;
			case ViewEZ:
				nrOd=PunktOnumerze(Pomiary[nr].From);
				if (nrOd >=0)
				{
					PunktOdEkran.X=Punkty[nrOd].ScrX+ZoomPos.x;
					PunktOdEkran.Y=Punkty[nrOd].ScrY+ZoomPos.z;
				}
				nrDo=PunktOnumerze(Pomiary[nr].To);
				if (nrDo>=0)
				{
					PunktDoEkran.X=Punkty[nrDo].ScrX+ZoomPos.x;
					PunktDoEkran.Y=Punkty[nrDo].ScrY+ZoomPos.z;
				}
				break;
			case ViewBR:
				nrOd=PunktOnumerze(Pomiary[nr].From);
				if (nrOd >=0)
				{
					PunktOdEkran.X=BocznyRoz[nrOd].ScrX+ZoomPosBR.x;
					PunktOdEkran.Y=BocznyRoz[nrOd].ScrY+ZoomPos.z;
				}
				nrDo=PunktOnumerze(Pomiary[nr].To);
				if (nrDo>=0)
				{
					PunktDoEkran.X=BocznyRoz[nrDo].ScrX+ZoomPosBR.x;
					PunktDoEkran.Y=BocznyRoz[nrDo].ScrY+ZoomPos.z;
				}
				break;
			}
			
			DX=PunktDoEkran.X-PunktOdEkran.X;
			DY=PunktDoEkran.Y-PunktOdEkran.Y;
			
			DistNaEkranie=Dystans2D(PunktOdEkran,PunktDoEkran);
			// One sample every 4 pixels. A 40-pixel leg gives 10 divisions and 11 samples, both
			// ends included. Legs shorter than 6 pixels round to 1 or 0 divisions, are not
			// sampled, and keep DoSrodka at float.MaxValue, so they can never win as the nearest
			// leg.
			IloscPodzialow=System.Convert.ToInt32(DistNaEkranie/4);
			DistPMdoSPun=float.MaxValue;
			
			tDystans Dystans;
			
			Dystans.DoPoczatku=float.MaxValue;
			Dystans.DoKonca=float.MaxValue;
			Dystans.DoSrodka=float.MaxValue;
			
			// jesli zbyt krotki odcinek > 16 pikseli. (sqrt(16))=4
			if ( IloscPodzialow > 1 )
			{
				for (i=0; i<=IloscPodzialow; i++)
				{
					// Sample i lies at the fraction i/IloscPodzialow along the leg; the last
					// sample lands on the end point.
					pomEkran.X=System.Convert.ToInt32(PunktOdEkran.X+i*DX/IloscPodzialow);
					pomEkran.Y=System.Convert.ToInt32(PunktOdEkran.Y+i*DY/IloscPodzialow);
					NOD=Dystans2DUproszczony(pomEkran,pm);
					
					if (NOD<DistPMdoSPun)
						DistPMdoSPun=NOD;
				} // for
			} // if
			
			
			Dystans.DoSrodka=DistPMdoSPun;
			Dystans.DoKonca=Dystans2DUproszczony(PunktDoEkran,pm);
			Dystans.DoPoczatku=Dystans2DUproszczony(PunktOdEkran,pm);
			
			return Dystans;
		}
		
		/// <summary>
		/// Scans every leg, keeping the leg whose sampled body is closest and the closest station
		/// among leg ends. An end updates the station only when it is strictly nearer than the
		/// other end of the same leg. The return value is an index into Punkty when SelectMode
		/// becomes SelectPunkt, an index into Pomiary when it becomes SelectPomiar, and -1 with
		/// SelectMode unchanged when nothing is near.
		/// </summary>
		int PoszukajNajblizszego( System.Drawing.Point p)
		{
			skala=PoliczSkale();
			skala=skala*Zoom;
			
			int i;
			int najNrPomiaru=0;
			int najNrPunktu=0;
			float najDoPomiaru=float.MaxValue;
			Form1.tDystans DD;
			
			float najDoPunktu=float.MaxValue;
			
			// Before any survey is open a tap finds nothing.
			if (Pomiary==null) return -1;
			for (i=0;i<Pomiary.Length;i++)
			{
				DD=DystansDoOdcinkaM(i,p);
				if (DD.DoSrodka < najDoPomiaru)
				{
					najDoPomiaru = DD.DoSrodka;
					najNrPomiaru = i;
				}
				
				if ((DD.DoKonca < najDoPunktu) && (DD.DoKonca < DD.DoPoczatku))
				{
					najDoPunktu = DD.DoKonca;
					najNrPunktu = PunktOnumerze(Pomiary[i].To);
				}
				
				if ((DD.DoPoczatku < najDoPunktu) && (DD.DoPoczatku < DD.DoKonca))
				{
					najDoPunktu = DD.DoPoczatku;
					najNrPunktu = PunktOnumerze(Pomiary[i].From);
				}
			}
			
			// 64 squared pixels is an 8-pixel radius. A station is checked first, so a tap 5
			// pixels from a station (25) selects the station even if a leg's body is nearer.
			if (najDoPunktu < 64f)
			{
				SelectMode=SelectPunkt;
				return najNrPunktu;
			}
			if (najDoPomiaru < 64f)
			{
				SelectMode=SelectPomiar;
				return najNrPomiaru;
			}
			return -1;
		}
		
		/// <summary>
		/// Y is flipped to count from the form's bottom edge before the nearest-item search.
		/// Assigning CurrentCell below raises dataGrid1_CurrentCellChanged, which then recentres
		/// the views.
		/// </summary>
		private void Form1_Click(object sender, System.EventArgs e)
		{
			System.Drawing.Point p=new System.Drawing.Point();
			System.Drawing.Point p2=this.PointToClient(System.Windows.Forms.Control.MousePosition);
			
			p.X=p2.X;
			p.Y=this.Height-p2.Y;
			
			int najNr=PoszukajNajblizszego(p);
			DataGridCell D;
			
			if (najNr >= 0)
			{
				if (SelectMode==SelectPomiar )
				{
					Selected=najNr;				
					D=this.dataGrid1.CurrentCell;
					D.ColumnNumber=2;
					D.RowNumber=najNr;
					this.dataGrid1.CurrentCell=D;
					
				}
				else
				{
					// A station index below IloscPomiarow selects the From cell of the same row. A
					// higher index selects the To cell one row earlier: with 10 legs, station 10
					// goes to row 9, column 1.
					if (najNr < IloscPomiarow)
					{
						Selected=najNr;					
						D=this.dataGrid1.CurrentCell;
						D.ColumnNumber=0;
						D.RowNumber=najNr;
						this.dataGrid1.CurrentCell=D;
					}
					else
					{
						Selected=najNr;										
						D=this.dataGrid1.CurrentCell;
						D.ColumnNumber=1;
						D.RowNumber=najNr-1;
						this.dataGrid1.CurrentCell=D;
					}					
				}
			}
			this.Refresh();
		}

		private void listBox1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			
		}
		
		/// <summary>
		/// In the text view, columns 0 and 1 select the From or To station of the row, and any
		/// other column selects the leg. The view is then centred on the chosen station using
		/// offset = (size/2 - (coord - min)) * skala. For example, size.x 100, min.x 0, x 30 and
		/// skala 2 give (50-30)*2 = 40.
		/// </summary>
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			int ZoomToItem, i, k;
			i=this.dataGrid1.CurrentCell.RowNumber;
			
			k=dataGrid1.CurrentCell.ColumnNumber;
			if (Widok==ViewTxt)
			{
				if ((k==0) || (k==1))
				{
					
					SelectMode=SelectPunkt;
					if (k==0) Selected=PunktOnumerze(Pomiary[i].From);
					if (k==1) Selected=PunktOnumerze(Pomiary[i].To);
					
				}
				else
				{
					SelectMode=SelectPomiar;
					Selected=i;
				}
			}
			
			// A negative Selected, such as a failed PunktOnumerze lookup, is clamped to item 0.
			if (Selected < 0) Selected=0;
			if (SelectMode==SelectPomiar)
			{
				ZoomToItem=PunktOnumerze(Pomiary[Selected].To);
			}
			else ZoomToItem=Selected;
			if (ZoomToItem<0) ZoomToItem=0;
			
			skala=PoliczSkale();
			skala=skala*Zoom;
			switch (Widok)
			{
			
			case ViewTxt:
				ZoomPos.x=System.Convert.ToInt32((size.x/2-(Punkty[ZoomToItem].x-min.x))*skala);
				ZoomPos.y=System.Convert.ToInt32((size.y/2-(Punkty[ZoomToItem].y-min.y))*skala);
				ZoomPos.z=System.Convert.ToInt32((size.z/2-(Punkty[ZoomToItem].z-min.z))*skala);
				break;
			
			// Each drawn view updates only the offset of the axis it does not display, so the
			// user's current pan on screen is kept. The text view sets all three.
			case View2d: // zoom na xy, 
				ZoomPos.z=System.Convert.ToInt32((size.z/2-(Punkty[ZoomToItem].z-min.z))*skala);
				break;
			
			case ViewNZ:
				ZoomPos.x=System.Convert.ToInt32((size.x/2-(Punkty[ZoomToItem].x-min.x))*skala);
				break;
			case ViewEZ:
				ZoomPos.y=System.Convert.ToInt32((size.y/2-(Punkty[ZoomToItem].y-min.y))*skala);
				break;
				
			case ViewBR: // boczny rozwiniety
				ZoomPos.x=System.Convert.ToInt32((size.x/2-(Punkty[ZoomToItem].x-min.x))*skala);
				ZoomPos.y=System.Convert.ToInt32((size.y/2-(Punkty[ZoomToItem].y-min.y))*skala);
				break;
			}
			
			
			// Outside the BR view, ZoomPosBR.x follows the selected station's unrolled x. It falls
			// back to 0 when Selected is outside BocznyRoz.
			switch (Widok)
			{
			case ViewBR:
				break;
			default:
				if ((Selected>=0) & (Selected<BocznyRoz.Length))
				{
					if (SelectMode==SelectPomiar)
					{
						ZoomToItem=PunktOnumerze(Pomiary[Selected].To);
					}
					else ZoomToItem=Selected;
					
					if (ZoomToItem>=0)
					{
						ZoomPosBR.x=System.Convert.ToInt32(-BocznyRoz[ZoomToItem].x*skala);
					}
				}
				else ZoomPosBR.x=0;
				break;
			}
			
		}
		
		/// <summary>
		/// Mouse and offset positions are saved so that Form1_MouseMove can pan relative to where
		/// the drag began, not step by step.
		/// </summary>
		private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MouseStart=System.Windows.Forms.Control.MousePosition;
			ZoomPosStart=ZoomPos;
			ZoomPosStartBR=ZoomPosBR;
			MouseIsDown=true;
		}
		
		/// <summary>
		/// A key release also ends a drag.
		/// </summary>
		private void Form1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.MouseIsDown=false;
		}

		private void Form1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MouseIsDown=false;
		}

		private void Form1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			System.Drawing.Point MousePos=new System.Drawing.Point();
			if (MouseIsDown==true)
			{
				MousePos=System.Windows.Forms.Control.MousePosition;
				// Movement within 5 pixels of the start is ignored, so a plain tap does not pan.
				// Vertical screen movement is subtracted because screen Y grows downward while the
				// drawn axes grow upward.
				if (System.Math.Sqrt(Math.Pow((MousePos.X-MouseStart.X),2)+Math.Pow((System.Windows.Forms.Control.MousePosition.Y-MouseStart.Y),2))>5)
				{
					switch (Widok)
					{
					case View2d: // xy
						ZoomPos.x=ZoomPosStart.x+(System.Windows.Forms.Control.MousePosition.X-MouseStart.X);
						ZoomPos.y=ZoomPosStart.y-(System.Windows.Forms.Control.MousePosition.Y-MouseStart.Y);	// y to -poprawka
						view2dPaint();
						break;
					case ViewNZ:
						ZoomPos.y=ZoomPosStart.y+(System.Windows.Forms.Control.MousePosition.X-MouseStart.X);
						ZoomPos.z=ZoomPosStart.z-(System.Windows.Forms.Control.MousePosition.Y-MouseStart.Y);	// y to -poprawka
						ViewNZPaint();
						break;
					case ViewEZ: // zx
						ZoomPos.x=ZoomPosStart.x+(System.Windows.Forms.Control.MousePosition.X-MouseStart.X);
						ZoomPos.z=ZoomPosStart.z-(System.Windows.Forms.Control.MousePosition.Y-MouseStart.Y);	// y to -poprawka
						ViewEZPaint();
						break;
					case ViewBR:
						ZoomPosBR.x=ZoomPosStartBR.x+(System.Windows.Forms.Control.MousePosition.X-MouseStart.X);
						ZoomPos.z=ZoomPosStart.z-(System.Windows.Forms.Control.MousePosition.Y-MouseStart.Y);	// y to -poprawka
						BocznyRozwinietyPaint();
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// skala*Zoom is pixels per unit, and the bar is 1, 10 or 100 units long. For example,
		/// skala 5 is not above 20 but is above 2.3, giving a 10-unit bar of 50 pixels; skala 1
		/// gives a 100-unit bar of 100 pixels. Metres and feet use the same thresholds and differ
		/// only in the label.
		/// </summary>
		private void RysujPodzialke()
		{
			float skala; // m -> pixeli
			int Os=5; // od lewej
			int Wys=3; // od dolu
			skala=PoliczSkale();
			skala=skala*Zoom;
			int rozmiar;
			Pen penGreen=new Pen(System.Drawing.Color.Blue);
			penGreen.Color=System.Drawing.Color.Green;
			rozmiar=1;
			// 0 - m, 1 - ft
			
			if (SelUnit==SelUnitMetry)
			{
				if (skala>20)
				{
					rozmiar=System.Convert.ToInt32(skala);
					labelPodzialka.Text="1m";
				}
				else
					if (skala>2.3)
				{
					labelPodzialka.Text="10m";
					rozmiar=System.Convert.ToInt32(skala*10);
				}
				else
				{
					labelPodzialka.Text="100m";
					rozmiar=System.Convert.ToInt32(skala*100);
				}
			}
			if (SelUnit==SelUnitStopy)
			{
				if (skala>20)
				{
					rozmiar=System.Convert.ToInt32(skala);
					labelPodzialka.Text="1ft";
				}
				else
					if (skala>2.3)
				{
					labelPodzialka.Text="10ft";
					rozmiar=System.Convert.ToInt32(skala*10);
				}
				else
				{
					labelPodzialka.Text="100ft";
					rozmiar=System.Convert.ToInt32(skala*100);
				}
			}
			
			
			// The bar is a horizontal line with two 3-pixel end ticks, drawn at a fixed place on
			// pg.
			pg.DrawLine(penGreen,Os,Wys,Os+rozmiar,Wys);
			pg.DrawLine(penGreen,Os	,Wys,Os,Wys+3);
			pg.DrawLine(penGreen,Os+rozmiar,Wys,Os+rozmiar,Wys+3);
			penGreen.Dispose();
			
		}
	
		/// <summary>
		/// The scale bar is drawn after the view's painter, so it appears on top of the drawing.
		/// Control visibility is set again on every paint from Widok.
		/// </summary>
		private void Form1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (Widok==ViewTxt)
			{
				dataGrid1.Visible=true;
				dataGrid1.Dock=System.Windows.Forms.DockStyle.Fill;
			}
			else
			{
				dataGrid1.Visible=false;
				dataGrid1.Dock=System.Windows.Forms.DockStyle.None;
			}
			dataGrid1.Refresh();
			switch (Widok)
			{
			case ViewTxt:
				PodgladTxtPaint();
				break;
			case View2d:
				view2dPaint();
				break;
			case ViewNZ:
				ViewNZPaint();
				break;
			case ViewEZ:
				ViewEZPaint();
				break;
			case ViewBR:
				BocznyRozwinietyPaint();
				break;
			}
			
			if (Widok!=ViewTxt)
			{
				RysujPodzialke();
				
				button1ZoomPlus.Visible=true;
				buttonAll.Visible=true;
				buttonZoomMinus.Visible=true;
				labelPodzialka.Visible=true;
				buttoninfo.Visible=true;
				labelWidok.Visible=true;
				panel1.Visible=true;
				panel1.Dock=System.Windows.Forms.DockStyle.Right;
			}
			else
			{
				button1ZoomPlus.Visible=false;
				buttonAll.Visible=false;
				buttonZoomMinus.Visible=false;
				labelPodzialka.Visible=false;
				buttoninfo.Visible=false;
				labelWidok.Visible=false;
				panel1.Visible=false;
				panel1.Dock=System.Windows.Forms.DockStyle.None;
				button1ZoomPlus.Refresh();
				buttonZoomMinus.Refresh();
				buttonAll.Refresh();
				buttoninfo.Refresh();
				labelPodzialka.Refresh();
				labelWidok.Refresh();
				panel1.Refresh();
				
			}
		}
			
		/// <summary>
		/// Scaling every offset by the same factor as Zoom keeps the point at the screen origin in
		/// place. Each step rounds the offsets to integers.
		/// </summary>
		private void button1ZoomPlus_Click(object sender, System.EventArgs e)
		{
			this.Zoom=this.Zoom*ZoomStep;
			ZoomPos.x=System.Convert.ToInt32(ZoomPos.x*ZoomStep);
			ZoomPos.y=System.Convert.ToInt32(ZoomPos.y*ZoomStep);
			ZoomPos.z=System.Convert.ToInt32(ZoomPos.z*ZoomStep);
			ZoomPosBR.x=System.Convert.ToInt32(ZoomPosBR.x*ZoomStep);
			
			PoliczPunktyScreen();
			this.Refresh();
		}
		
		private void buttonZoomMinus_Click(object sender, System.EventArgs e)
		{
			this.Zoom=this.Zoom/ZoomStep;
			ZoomPos.x=System.Convert.ToInt32(ZoomPos.x/ZoomStep);
			ZoomPos.y=System.Convert.ToInt32(ZoomPos.y/ZoomStep);
			ZoomPos.z=System.Convert.ToInt32(ZoomPos.z/ZoomStep);
			ZoomPosBR.x=System.Convert.ToInt32(ZoomPosBR.x/ZoomStep);
			
			PoliczPunktyScreen();
			this.Refresh();
		}
		
		/// <summary>
		/// Resets zoom and pan. In the BR view, Zoom is chosen so that PoliczSkale()*Zoom equals
		/// skalaBRx, and the strip is shifted left by half the drawing width beside panel1.
		/// </summary>
		private void buttonAll_Click(object sender, System.EventArgs e)
		{
			Zoom=1;
			ZoomPos.x=0;
			ZoomPos.y=0;
			ZoomPos.z=0;
			if (Widok==ViewBR)
			{
				skala=PoliczSkale();
				Zoom=skalaBRx/skala;
				ZoomPosBR.x=-(this.Width-panel1.Width)/2;
			}
			PoliczPunktyScreen();
			this.Refresh();
		}
		
		private void menuItem13_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}
		
		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			
		}
		
		private void menuItem14_Click(object sender, System.EventArgs e)
		{
			// Reading a file is offered only once Pomiary holds at least one leg; afterwards the
			// form switches to the text view.
			if (((Pomiary != null) && (Pomiary.Length > 0)))
			{
				this.openFileDialog1.Filter="txt files (*.txt)|*.txt";
				if (openFileDialog1.ShowDialog()==DialogResult.OK)
				{
					System.Windows.Forms.Cursor.Current=System.Windows.Forms.Cursors.WaitCursor;
					WczytajZbior(openFileDialog1.FileName, true);
					System.Windows.Forms.Cursor.Current=System.Windows.Forms.Cursors.Default;
					PodgladTxt_Click(sender, e);
				}
			}
		}
		
		/// <summary>
		/// Starting from the selected leg, or the leg ending at the selected station, walks back
		/// through From links and sums Odleglosc. It stops at a leg ending at Punkty[0], a missing
		/// leg (-1) or a leg already visited. For example, with legs A→B of 5 and B→C of 3 and no
		/// leg ending at A, selecting C gives 8 from A.
		/// </summary>
		private void buttoninfo_Click(object sender, System.EventArgs e)
		{
			NumberFormatInfo A = new CultureInfo("en-US",false).NumberFormat;
			trPunktPomiarowy punkt;
			float DyStans=0;
			string text,text0="";
			if (Selected >=0)
			{
				int mNr=0;
				if (SelectMode==SelectPomiar ) mNr=Selected;
				else mNr=PomiarZnumeremTo(Punkty[Selected].nrPunktu);
				bool zrobione=false;
				// A leg already walked ends the walk, so a loop of legs is walked once.
				bool[] Przebyte=new bool[Pomiary.Length];
				while (!zrobione)
				{
					if (mNr >=0 && Pomiary[mNr].To!=Punkty[0].nrPunktu && !Przebyte[mNr])
					{
						Przebyte[mNr]=true;
						DyStans=DyStans+Pomiary[mNr].Odleglosc;
						text0=Pomiary[mNr].From;
						mNr=PomiarZnumeremTo(Pomiary[mNr].From);
					}
					else
					{
						zrobione=true;
					}
				}
				// Distance and depth, where depth is the station's z, are printed with one decimal
				// and a "." separator.
				A.NumberDecimalDigits=1;A.NumberDecimalSeparator=".";
				if (SelectMode==SelectPomiar) punkt=Punkty[PunktOnumerze(Pomiary[Selected].To)];
				else punkt=Punkty[Selected];
				
				text=strPunkt+punkt.nrPunktu;
				text=text+LF;
				text=text+strOdlegloscOd;
				text=text+text0;
				text=text+" = ";
				text=text+DyStans.ToString("F",A);
				text=text+LF;
				
				text=text+strGlebokosc;
				text=text+punkt.z.ToString("F",A);
				text=text+LF;
				MessageBox.Show(text);
				
			}
		}
		
		private void buttonPrefixCancel_Click(object sender, System.EventArgs e)
		{
			panelPrefix.Visible=false;
			Refresh();
		}
		
		/// <summary>
		/// Prefixes every From and To name with the entered text, then writes the survey to the
		/// temp file and reads it back, so everything loaded from the file comes from the renamed
		/// data.
		/// </summary>
		private void buttonPrefixOK_Click(object sender, System.EventArgs e)
		{
			Cursor.Current=System.Windows.Forms.Cursors.WaitCursor;
			int i;
			
			panelPrefix.Visible=false;
			
			for (i=0;i<Pomiary.Length;i++) Pomiary[i].From=textBoxPrefix.Text+Pomiary[i].From;
			for (i=0;i<Pomiary.Length;i++) Pomiary[i].To=textBoxPrefix.Text+Pomiary[i].To;
			
			ZapiszDoZbioruTxt(TempName);
			WczytajZbior(TempName, false);
			Cursor.Current=System.Windows.Forms.Cursors.Default;
			Widok=ViewTxt;
			this.Refresh();
		}

		/// <summary>
		/// Shows the credits box, titled with ProgName.
		/// </summary>
		private void menuItem16_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show("Autor - Adam Nowak\nadam@mail.example\n\n"+strKonsultacje+" - Piotr Lis\npiotr@mail.example", ProgName);
		}
	}
}
