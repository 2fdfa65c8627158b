/*
 * Main-form part with the constructor, the shared fields and the small helpers used by parsing and
 * drawing code. The constructor builds the controls and then subscribes the form to the
 * GeoFramework device detection and failure events. The fields hold file names, GPS positions,
 * en-US number cultures, colours, units, control characters and label text. The helpers search the
 * Pomiary and Punkty arrays by station name, split text lines into tokens, rotate points about the
 * Z axis, pad and uppercase strings and collect comments in ListaKomentarzy.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using System.Globalization;
using System.Collections.Generic;
using GeoFramework.IO;
using GeoFramework.Gps.PocketPC;

namespace CaveExplorer3
{

	public partial class Form1 : System.Windows.Forms.Form
	{
		#region Constructor()

		/// <summary>
		/// Controls are built first, then the handlers are attached to events declared on the
		/// Devices type itself rather than on an instance.
		/// </summary>
		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// The main form's constructor here adds handlers for these events so you can
			//  see what they do.
			GeoFramework.IO.Devices.DeviceDetectionStarted +=
				new EventHandler(Devices_DeviceDetectionStarted);
			GeoFramework.IO.Devices.DeviceDetected +=
				new GeoFramework.IO.DeviceEventHandler(Devices_DeviceDetected);
			GeoFramework.IO.Devices.DeviceDetectionAttempted +=
				new GeoFramework.IO.DeviceEventHandler(Devices_DeviceDetectionAttempted);
			GeoFramework.IO.Devices.DeviceDetectionCompleted +=
				new EventHandler(Devices_DeviceDetectionCompleted);
			GeoFramework.IO.Devices.DeviceDetectionExceptionOccurred +=
				new GeoFramework.ExceptionEventHandler(Devices_DeviceDetectionExceptionOccurred);
			GeoFramework.IO.Devices.DeviceFailure += 
				new GeoFramework.IO.DeviceEventHandler(Devices_DeviceFailure);
		}
		#endregion

		private System.ComponentModel.IContainer components = null;

		#region funkcje proste

		string WorkDir = @"\CaveExplorer";
		string TempName = @"\CaveTemp.txt";
		string KonfigName = @"\CaveExplorer.cfg";
		string CountryFileName = @"\Country\English.xml";
		string ProgName = "CaveExplorer 4.25";

		List<tKomentarz> ListaKomentarzy = new List<tKomentarz>();
		
		System.Collections.ArrayList ListaPlikowXml = new ArrayList();
		System.Collections.ArrayList ListaPlikowXmlBezSciezki = new ArrayList();

		tGPSPozycjaGeo AktualnaPozycja = new tGPSPozycjaGeo();
		tGPSPozycjaGeo PozycjaZbioru = new tGPSPozycjaGeo();
		tGPSPozycja ChwilowaPozycja = new tGPSPozycja();

		/// <summary>
		/// Passing false for useUserOverride makes these cultures ignore the device's regional
		/// settings, so numbers always use '.' as the decimal separator.
		/// </summary>
		CultureInfo GPSCI = new CultureInfo("en-US",false);
		CultureInfo GPSCI0 = new CultureInfo("en-US",false);
		CultureInfo GPSCI1 = new CultureInfo("en-US",false);
		CultureInfo GPSCI2 = new CultureInfo("en-US",false);

		bool ZbiorPosiadaPozycjeGPS = false;
		bool BylaEdycjaPozycji = false;
		bool BlokadaZmianBoxowGPS = false;

		int  LastWidth = 0;

		char SeparatorDomiaru = ':';
		int Margines = 5;
		DataTable dt = new DataTable();

		string Prefiks = "";

		int Selected = -1;

		int SelectMode = 0;		//0-Pomiar, 1-Punkt
		int SelectPomiar = 0;
		int SelectPunkt = 1;
		
		/// <summary>
		/// ZnakKoncaBloku holds form feed (0x0C) and ZnakKoncaZbioru holds 0x1A.
		/// </summary>
		char Tab = Convert.ToChar(0x09);
		char CR = Convert.ToChar(0x0D);
		char LF = Convert.ToChar(0x0A);
		char ZnakKoncaBloku = Convert.ToChar(0x0C);
		char ZnakKoncaZbioru = Convert.ToChar(0x1A);

		string Naglowek = "Od\t Do\t Odleg.\t Azymut\t Upad\t Lewa\t Prawa\t Gora\t Dol\t Komentarz";
		string NaglowekBezDomiarow = "Od\t Do\t Odleg.\t Azymut\t Upad\t t Komentarz";
		float DeltaTextuDXF = 0.05F;
		float WielkoscTextuDXF = 0.15F;

		/// <summary>
		/// Size of one foot in metres, so a length in feet times Stopa gives metres.
		/// </summary>
		float Stopa = 0.3048f; // 12inch
		int Widok = ViewTxt; //0-przod, 1-tyl, 2-rzut pionowy, 3-rzut poziomy od gory, 4-rzut poziomy od dolu (na pelnym ekranie)
		float Zoom = 1.0f;

		Color KolorTla = Color.LightBlue;
		Color KolorCiagu = Color.Black;
		Color KolorSelekt = Color.Red;
		Color KolorDomiar = Color.Yellow;

		int FontWidth = 7;
		int TypPliku = TypPlikuTxt;
		int SelUnit = SelUnitMetry; //0-meter, 1-feet, 2-fathom (default-None)
		int FileUnit = SelUnitMetry; //0-meter, 1-feet, 2-fathom (default-None)
		/// <summary>
		/// The values 1, 2 and 8 are distinct powers of two, so they can be combined and tested as
		/// separate bits.
		/// </summary>
		int bDomiar = 1;
		int bPoczatekCiagu = 2;
		int bKontynuacjaCiagu = 8;

		string JednostkiKrecika = "0";

		//Komunikaty na stronie
		string strKolOd = "From";
		string strKolDo = "To";
		string strKolOdleglosc = "Length";
		string strKolAzymut = "Bearing";
		string strKolUpad = "Inc.";
		string strKolLewy = "Left";
		string strKolPrawy = "Right";
		string strKolGora = "Up";
		string strKolDol = "Down";
		string strKolKomentarz = "Comments";

		string strNieZnaleziono = "No CaveSniper found";

		string strPunkt = "Point ";
		string strOdlegloscOd = "Distance from ";
		string strGlebokosc = "Depth ";

		string strZrodloPozycjiFile = "File";
		string strZrodloPozycjiGPS = "GPS";
		string strBrakPozycji = "No GPS Position";
		string strKonsultacje = "Consultation";

		string strNieWlasciwaPostacDanych = "invalid data";
		string strDlugosci = "Dlugosc";
		string strCalkowitaDlugoscZmierzona = "Zmierzona";
		string strDlugoscCiagow = "Ciagi";
		string strDlugoscCiaguGlownego = "CiagGlowny";
		string strDeniwelacja = "Deniwelacja";
		string strDeniwelacjaMax = "max";
		string strDeniwelacjaMin = "min";
		string strWykasujDane = "skasuj w Sniperze Dane";
		string strWyslanieDanychNiePowiodloSie = "Wyslanie Danych\nNie Powiodlo Sie";
		string strWyslanoDane = "Wyslano Dane";
		string strIlosc = "Ilosc:";
		string strIloscPomiarow = "WszystkichPomiarow=";
		string strIloscDomiarow = "Domiarow=";
		string strIloscCiagow = "Ciagow=";
		string strIloscwCiaguGlownym = "wCiaguGlownym=";
		#endregion

		#region funkcje liczace

		/// <summary>
		/// Linear search that returns the first point whose number equals s exactly, or -1 if none
		/// matches.
		/// </summary>
		int PunktOnumerze(string s)
		{
			for(int i=0;i<Punkty.Length;i++)
				if(Punkty[i].nrPunktu == s)
					return i;
			return -1;
		}
		
		int PomiarZnumeremTo(string s)
		{
			for(int i=0;i<Pomiary.Length;i++)
				if(Pomiary[i].To == s)
					return i;
			return -1;
		}
		
		/// <summary>
		/// Walks backwards from start down to 0, so it finds the nearest earlier measurement ending
		/// at s; start must be below Pomiary.Length.
		/// </summary>
		int PomiarZnumeremTo(string s, int start)
		{
			for(int i=start;i>=0;i--)
				if(Pomiary[i].To == s)
					return i;
			return -1;
		}

		/// <summary>
		/// Forward search from start for the first measurement leaving station s, or -1.
		/// </summary>
		int PomiarZnumeremFrom(string s, int start)
		{
			for(int i=start;i<Pomiary.Length;i++)
				if(Pomiary[i].From == s)
					return i;
			return -1;
		}

		/// <summary>
		/// Two passes. The first scans from the end back to start for a non-Domiar measurement from
		/// s whose From and To share the character right after the prefix. For example, with an
		/// empty prefix, From "A3" and To "A4" both have 'A'. If none is found, the second pass
		/// returns the first non-Domiar measurement from s after start. Because &amp; evaluates
		/// every operand, each From and To scanned must be longer than Prefiks.
		/// </summary>
		int PomiarZnumeremFromOdTylu(string s, int start)
		{
			for(int i=Pomiary.Length-1;i>=start;i--)
			{
				if ((Pomiary[i].Domiar == false) & (Pomiary[i].From[Prefiks.Length] == Pomiary[i].To[Prefiks.Length]) & (Pomiary[i].From == s))
					return i;
			}
			for(int i=start;i<Pomiary.Length;i++)
			{
				if ((Pomiary[i].Domiar == false) & (Pomiary[i].From == s))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Skips spaces, tabs and commas from pos, then collects characters up to the end or the
		/// next space, tab, comma, CR or LF. IndexKonca points at that stop. For "  12,5" from 0 it
		/// returns "12" with IndexKonca 4, and a call from 4 returns "5" with 6. A non-separator
		/// must exist at or after pos, and a leading CR or LF is not skipped.
		/// </summary>
		tElement dajElement(string s,int pos)
		{
			tElement TW;
			int i = pos;
			TW.s = "";
			while((s[i] == ' ') || (s[i] == Tab) || (s[i] == ','))
				i++;
			while(true)
			{
				TW.s+=s[i];
				i++;
				if((i>=s.Length)||(s[i]==' ')||(s[i]==Tab)||(s[i]==',')||(s[i]==LF)||(s[i]==CR)) break;
			}
			TW.IndexKonca = i;
			return(TW);
		}

		/// <summary>
		/// Rotates about Z by kat in radians, counter-clockwise in the x-y plane; (1,0) by π/2
		/// gives about (0,1), and z is kept.
		/// </summary>
		trPkt3D ObrocOZ(trPkt3D P, float kat)
		{
			trPkt3D w;
			w.x = Convert.ToSingle(P.x*Math.Cos(kat) - P.y*Math.Sin(kat));
			w.y = Convert.ToSingle(P.x*Math.Sin(kat) + P.y*Math.Cos(kat));
			w.z = P.z;
			return w;
		}

        bool isDigit(char c)
        {
            if ((c >= '0') & (c <= '9')) { return true; } else { return false; };
        }

		/// <summary>
		/// Left-pads with spaces to width n; "7" with n=3 gives "  7", and longer strings are
		/// returned unchanged.
		/// </summary>
		string Wyspacjuj(string s,int n)
		{
			n= n - s.Length;
			for(int i=0;i<n;i++)
				s = " " + s;
			return(s);
		}

		/// <summary>
		/// Uppercases only ASCII a–z and leaves other characters as they are; null gives an empty
		/// string.
		/// </summary>
		string UpString(string s)
		{
			string a = "";

			if (s != null)
			{
				for(int i=0;i<s.Length;i++)
				{
					if((s[i] >= 'a') & (s[i] <= 'z'))
						a = a + Char.ToUpper(s[i]);
					else
						a = a + s[i];
				}
			}
			return(a);
		}

		/// <summary>
		/// Appends in call order, and repeated line numbers are kept as separate entries.
		/// </summary>
		void DodajKomentarz(int nrLini, string komentarz)
		{
			tKomentarz trKom = new tKomentarz();
			trKom.nrLini = nrLini;
			trKom.Komentarz = komentarz;
			ListaKomentarzy.Add(trKom);
		}

		#endregion

		NumberFormatInfo nfi1 = new CultureInfo("en-US",false).NumberFormat;
	}
}
