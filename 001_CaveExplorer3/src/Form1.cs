/*
 * Holds the state of the main form of a survey viewer. This includes the view, file-type and unit
 * codes, the default on-screen strings, the leg and station arrays, zoom and selection state, the
 * GPS position fields and the designer controls. The lookup helpers scan Pomiary or Punkty
 * linearly by exact, case-sensitive station name and return an index or -1, so those arrays must
 * be assigned before any lookup runs. dajElement reads one token at a time and reports where it
 * stopped, so a caller walks a line by feeding each IndexKonca back in as the next pos. The
 * constructor builds the controls first and then attaches handlers to the GeoFramework device
 * detection and failure events.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Collections;
using System.Windows.Forms;

using System.IO;
using System.Data;
using System.Collections.Generic;

using System.Globalization; // dla funkcji urLanguage
using GeoFramework.IO;
using GeoFramework.Gps;		// obsluga GPS

using GeoFramework.Gps.Nmea;
using System.Data.OleDb;


namespace CaveExplorer3
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Codes kept in Widok to choose the current view; the five values 0 to 4 are distinct, so
        /// one int holds exactly one view at a time.
        /// </summary>
        const int ViewTxt = 0;
        const int View2d = 1;
        const int ViewNZ = 2;
        const int ViewEZ = 3; // jako kod operacji GetTransform
        const int ViewBR = 4; // boczny rozwiniety
        const float ZoomStep = 1.2f;
        /// <summary>
        /// Values for TypPliku, matching its own comment (0 = txt, 1 = dat).
        /// </summary>
        const int TypPlikuTxt = 0;
        const int TypPlikuDat = 1;
        /// <summary>
        /// Values for SelUnit and FileUnit; a length in feet becomes metres by multiplying by
        /// Stopa, e.g. 10 ft * 0.3048 = 3.048 m.
        /// </summary>
        const int SelUnitMetry = 0;
        const int SelUnitStopy = 1;

        // following values may depend on the local language
        #region localized
		private string strKolOd = "From";
		private string strKolDo = "To";
		private string strKolOdleglosc = "Length";
		private string strKolAzymut = "Bearing";
		private string strKolUpad = "Inc.";
		private string strKolLewy = "Left";
		private string strKolPrawy = "Right";
		private string strKolGora = "Up";
		private string strKolDol = "Down";
		private string strKolKomentarz = "Comments";

		private string strNieZnaleziono = "No CaveSniper found"; 
		private string strPunkt = "Point ";
		private string strOdlegloscOd = "Distance from ";
		private string strGlebokosc = "Depth ";
		private string strZrodloPozycjiFile = "File";
		private string strZrodloPozycjiGPS  = "GPS";
		private string strBrakPozycji = "No GPS Position";
		private string strKonsultacje = "Consultation";

		private string strNieWlasciwaPostacDanych = "invalid data";

		private string strDlugosci = "Dlugosc";
		private string strCalkowitaDlugoscZmierzona = "Zmierzona";
		private string strDlugoscCiagow = "Ciagi";
		private string strDlugoscCiaguGlownego = "CiagGlowny";

		private string strDeniwelacja = "Deniwelacja";
		private string strDeniwelacjaMax = "max";
		private string strDeniwelacjaMin = "min";

		private string strWykasujDane = "skasuj w Sniperze Dane";
		private string strWyslanieDanychNiePowiodloSie = "Wyslanie Danych\nNie Powiodlo Sie";
		private string strWyslanoDane = "Wyslano Dane";

		private string strIlosc = "Ilosc:";
		private string strIloscPomiarow = "WszystkichPomiarow=";
		private string strIloscDomiarow = "Domiarow=";
		private string strIloscCiagow = "Ciagow=";
		private string strIloscwCiaguGlownym = "wCiaguGlownym=";
        #endregion localized

        private string PortKrecika = "";
        private DataRow dr;

        private string Prefiks = "";
        private char SeparatorDomiaru = ':';
        private int Margines = 5;
        /// <summary>
        /// Each path begins with a backslash, so appending it to a directory string by plain
        /// concatenation already yields the separator.
        /// </summary>
        private string WorkDir = @"\CaveExplorer";
        private string TempName = @"\CaveTemp.txt"; // tymczasowy buforek, post obrobka po wyslaniu z CaveSniper Explorer
        private string KonfigName = @"\CaveExplorer.cfg";
        private string CountryFileName = @"\Country\English.xml";
        private string ProgName = "CaveExplorer 4.25";

        private ArrayList ListaPlikowXml = new ArrayList();
        private ArrayList ListaPlikowXmlBezSciezki = new ArrayList();

        DataTable dt = new DataTable(); // dla kolumnowego widoku danych – glowne dane dla programu zapisaywane w tabeli i (ew.) w bazie. Warto tu umiescic, jeden sklad

		/// <summary>
		/// -1 means nothing is selected, the same value the lookup methods below return when a name
		/// is not found.
		/// </summary>
		int Selected = -1;

		/// <summary>
		/// Selection mode code for a station: SelectMode is SelectPunkt when Selected is a station
		/// index, and SelectPomiar (0) when it is a leg index.
		/// </summary>
		private int SelectPunkt = 1; // selected station for drawing
		/// <summary>
		/// Control characters built from their ASCII codes: 9 tab, 13 carriage return, 10 line
		/// feed, 12 form feed, 26 substitute (Ctrl-Z); Tab, CR and LF are the delimiters dajElement
		/// stops on.
		/// </summary>
		char Tab = Convert.ToChar(9);
		char CR = Convert.ToChar(13);
		char LF = Convert.ToChar(10);
		char ZnakKoncaBloku = Convert.ToChar(12);
		char ZnakKoncaZbioru = Convert.ToChar(26);
		string Naglowek = "Od\t Do\t Odleg.\t Azymut\t Upad\t Lewa\t Prawa\t Gora\t Dol\t Komentarz";
		/// <summary>
		/// Same layout as Naglowek but without the four side-measurement columns.
		/// </summary>
		string NaglowekBezDomiarow = "Od\t Do\t Odleg.\t Azymut\t Upad\t t Komentarz";
		float Stopa = 0.3048f;
		float Zoom = 1f;
		Color KolorTla = Color.LightBlue;
		Color KolorCiagu = Color.Black;
		Color KolorSelekt = Color.Red;
		Color KolorDomiar = Color.Yellow;
		int FontWidth = 7;

		/// <summary>
		/// The values 1, 2 and 8 are distinct powers of two, so they can be combined with | and
		/// tested separately with &amp;.
		/// </summary>
		private int bDomiar = 1;
		private int bPoczatekCiagu = 2;
		private int bKontynuacjaCiagu = 8;
		private string JednostkiKrecika = "0";

        /// <summary>
        /// Filled only through DodajKomentarz in call order; entries with the same line number are
        /// all kept.
        /// </summary>
        private List<tKomentarz> ListaKomentarzy = new List<tKomentarz>();

        int IloscPomiarow = 0; // w zwiazku z tym, ze tych danych mamy b. duzo bylo troche wprowadzania zbednego zamieszania w komponent pomiarowy
        int IloscPomiarowZdomiaramiK = 0;
        tPomiar[] Pomiary;
        trPunktPomiarowy[] Punkty;
        trPunktPomiarowy[] BocznyRoz;

        int SelectMode;
        int SelectPomiar;
        trPkt3D max; // zagregowane dane w nie na raz
        trPkt3D min;
        trPkt3D size;

        float maxBRx; // X maksimum, minimum, dziedina, na szerokosc strony (dla jawnego BocznegoRozwiniecia)
        float minBRx;
        float sizeBRx;

        int Widok; // flaga widoku ( ViewTxt, View2d, ViewBR ( BocznyRozwoniety)
        Point MouseStart;
        bool MouseIsDown = false;
        tPkt3D ZoomPos;
        tPkt3D ZoomPosStart;
        tPkt3D ZoomPosBR;
        tPkt3D ZoomPosStartBR;
        float skala;
        float skalaBRx; // dla BocznegoRozwiniecia
        System.Drawing.Graphics pg;
        bool BylyDomiaryWTxt = false;
		bool BylWczytanyPlikDat = false;

        // mechanizm do zapisu w pliku ++
        int TypPliku; // 0 = txt, 1 = dat;
        int MaxSizeOd;
        int MaxSizeDo;
        int MaxSizeKomentarz; // do formatowaniia tabelki tekstowej do formy przeznaczonej do edycji w notepadzie
        int SelUnit;
        int FileUnit;
        string LastFileName;
        bool ZbiorPosiadaPozycjeGPS = false;
        bool BylaEdycjaPozycji = false;
        bool BlokadaZmianBoxowGPS;
        int LastWidth;

        #region GPS
		tGPSPozycjaGeo AktualnaPozycja;
		tGPSPozycjaGeo PozycjaZbioru;
        tGPSPozycja ChwilowaPozycja;

        /// <summary>
        /// en-US with useUserOverride false, so numbers use '.' as the decimal point whatever the
        /// user's regional settings are; nfi1 below is built the same way.
        /// </summary>
        System.Globalization.CultureInfo GPSCI = new CultureInfo("en-US", false);
		System.Globalization.CultureInfo GPSCI0 = new CultureInfo("en-US", false);
		System.Globalization.CultureInfo GPSCI1 = new CultureInfo("en-US", false);
		System.Globalization.CultureInfo GPSCI2 = new CultureInfo("en-US", false);

        float DeltaTextuDXF = 0.05f;
        float WielkoscTextuDXF = 0.15f;
        NumberFormatInfo nfi1 = new CultureInfo("en-US", false).NumberFormat;

        private System.IO.Ports.SerialPort serialPort1;

        public Form1()
        {
            // InitializeComponent runs before the event subscriptions, so the controls exist by
            // the time any handler can fire.
            InitializeComponent();

            GeoFramework.IO.Devices.DeviceDetectionStarted += new EventHandler(Devices_DeviceDetectionStarted);
            GeoFramework.IO.Devices.DeviceDetected += new DeviceEventHandler(Devices_DeviceDetected);
            GeoFramework.IO.Devices.DeviceDetectionAttempted += new DeviceEventHandler(Devices_DeviceDetectionAttempted);
            GeoFramework.IO.Devices.DeviceDetectionCompleted += new EventHandler(Devices_DeviceDetectionCompleted);
            GeoFramework.IO.Devices.DeviceDetectionExceptionOccurred += new GeoFramework.ExceptionEventHandler(Devices_DeviceDetectionExceptionOccurred);

            GeoFramework.IO.Devices.DeviceFailure += new DeviceEventHandler(Devices_DeviceFailure);
        }

        /// <summary>
        /// Accepts only the ASCII digits '0' to '9', unlike Char.IsDigit, which also accepts other
        /// Unicode decimal digits.
        /// </summary>
        private bool isDigit(char c)
        {
            if ((c >= '0') & (c <= '9'))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the index of the first station whose nrPunktu equals s exactly, or -1; Punkty
        /// must not be null.
        /// </summary>
        private int PunktOnumerze(String s)
        {
            //number of trPunktPomiarowy
            for (int i = 0; i < Punkty.Length; i++)
            {
                if (Punkty[i].nrPunktu == s)
                    return i;
            }
            return -1;
        }
        
        /// <summary>
        /// First leg, scanning from index 0, whose To equals s; -1 if there is none.
        /// </summary>
        private int PomiarZnumeremTo(String s)
        {
            //number of tPomiar
            for (int i = 0; i < Pomiary.Length; i++)
            {
                if (Pomiary[i].To == s)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Scans backwards from start down to 0 and returns the nearest match at or before start,
        /// e.g. with matches at 2 and 4 and start 5 it returns 4; start must be below
        /// Pomiary.Length.
        /// </summary>
        private int PomiarZnumeremTo( String s, int start)
        {
            //od start w dol
            for (int i = start; i >= 0 ; i--)
            {
                if (Pomiary[i].To == s)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Scans forward from start and returns the first leg leaving station s; a negative start
        /// throws.
        /// </summary>
        private int PomiarZnumeremFrom(String s, int start)
        {
            //od start w gore
            for (int i = start; i < Pomiary.Length; i++)
            {
                if (Pomiary[i].From == s)
                    return i;
            }
            return -1;

        }
        
        private int PomiarZnumeremFromOdTylu(String s, int start)
        {
            // skanujemy od ostatniego rekordu w pliku w gore do start ( start bedzie 0 zawsze chyba)
            // szukamy pierwszego taki ktory:
            // - nie jest  domiarem )
            // - jest pomiarem od stanowiska [s]
            // - ma taki sam prefix w From i w To

            for (int i = Pomiary.Length - 1; i >= start; i--)
            {
				// Pass one searches from the last leg down to start. The operator & does not
				// short-circuit, so From[Prefiks.Length] and To[Prefiks.Length] are read for every
				// scanned leg, including side measurements. Every From and To must therefore be
				// longer than Prefiks. With Prefiks "" this compares the first characters, so "A5"
				// to "A6" qualifies and "A5" to "B1" does not.
				if ( ( Pomiary[i].Domiar == false) & ( Pomiary[i].From[Prefiks.Length] == Pomiary[i].To[Prefiks.Length]) & (Pomiary[i].From == s))
                    return i;
            }

			// 4.11 na wszelki wypadek jakby okazalo sie ze zbiory maja znaki \t i to jednak jeszcze nie to (sport ?), tak ze oczywisciedodatkowe kryterium nie zadzialalo
            for (int i = start; i < Pomiary.Length; i++)
			{
				// Fallback when pass one finds nothing: the first non-Domiar leg from s scanning
				// forward from start, with no prefix test.
				if ( ( Pomiary[i].Domiar == false) & ( Pomiary[i].From == s))
					return i;
			}

			return -1;
        }

        #region DopasowaneDoXml
		// nowa strukora danych o komentarzach zwiazanych z konkretnym pomiarem (lub sekwencja od danego pomiaru
		struct tKomentarz{
			/// <summary>
			/// Line number the comment is attached to; several entries may share one number.
			/// </summary>
			public int nrLini;
			public string Komentarz;
		};


		/// <summary>
		/// Skips spaces, tabs and commas, then copies characters up to the next space, tab, comma,
		/// LF, CR or the end of s. The skip loop has no bounds check, so pos at or past the end, or
		/// only separators left, throws. Example: for "  A1,B2" from pos 0 it returns "A1" with
		/// IndexKonca 4. Called again from 4, it skips the comma and returns "B2" with IndexKonca
		/// 7.
		/// </summary>
		private tElement dajElement( String s, int pos)
		{
			int i = pos;
			tElement e = default(tElement);
			e.s = "";

			// na poczatku moga byc biale znaki - trzeba ominac
			while( (s[i] == ' ') | (s[i] == Tab) | (s[i] == ','))
				i++;

			// teraz ramka
			do
			{
				// do-while takes the first character unconditionally, so a token can begin with CR
				// or LF, since the skip loop does not skip them.
				e.s = e.s + s[i++];
			} while((i< s.Length) && ! ((s[i] == ' ') | (s[i] == Tab) | (s[i] == ',') | (s[i] == LF) | (s[i] == CR)) );
			// Index of the delimiter that stopped the scan, or s.Length; the next call resumes
			// from here.
			e.IndexKonca = i;
			return e;
		}

        /// <summary>
        /// Rotates P about the Z axis by kat in radians, counterclockwise in the x-y plane, and
        /// keeps z; e.g. (1, 0, z) with kat = π/2 gives about (0, 1, z). The math is done in double
        /// and then narrowed to float.
        /// </summary>
        trPkt3D ObrocOZ(trPkt3D P, float kat)
        {
            trPkt3D nowy;
            nowy.x = Convert.ToSingle(P.x * Math.Cos(kat) - P.y * Math.Sin(kat));
            nowy.y = Convert.ToSingle(P.x * Math.Sin(kat) + P.y * Math.Cos(kat));
            nowy.z = P.z;
            return nowy;

        }

		/// <summary>
		/// Left-pads s with spaces to width n, e.g. ("7", 3) gives "  7"; when s is already n or
		/// more characters long the loop does not run and s is returned unchanged.
		/// </summary>
		private string Wyspacjuj( string s, int n)
		{
			n = n - s.Length;
			for( int i = 0; i < n; i++)
				s = " " + s;
			return s;
		}

		/// <summary>
		/// Upper-cases only ASCII a to z and leaves every other character, including accented
		/// letters, as it is; null input yields "" rather than null.
		/// </summary>
		private string UpString( String s)
		{
            int i;
            String newN = "";
			if (s != null)
			{
                for (i = 0; i < s.Length; i++)
				{
					if ((s[i] >= 'a') & (s[i] <= 'z'))
					{
						// mala litera
						newN += Char.ToUpper( s[i]);
					}
					else
						newN += s[i];
				}
			}
            return newN;
        }

		/// <summary>
		/// Appends without checking for an existing entry on the same line, so repeated calls for
		/// one line add several comments.
		/// </summary>
		private void DodajKomentarz( int nrLini, string komentarz)
		{
			tKomentarz Kom;
			Kom.nrLini = nrLini;
			Kom.Komentarz = komentarz;
			ListaKomentarzy.Add( Kom);
		}

		#endregion DopasowaneDoXml

		#endregion GPS

        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;

        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private MenuItem menuItem4;
        private MenuItem menuItem5;
        private MenuItem menuItem6;
        private MenuItem menuItem7;
        private MenuItem menuItem8;
        private MenuItem menuItem9;
        private MenuItem menuItem10;
        private MenuItem menuItem11;
        private MenuItem menuItem12;
        private MenuItem menuItem13;
        private MenuItem menuItem14;
        private MenuItem menuItem15;
        private Panel panelPrefix;
        private Button buttonPrefixOK;
        private Button buttonPrefixCancel;
        private Label labelPrefix;
        private TextBox textBoxPrefix;
        private MenuItem menuItem16;
        private Label labelPodzialka;
        public Label labelWidok;
        private Panel panel1;
        private Button buttoninfo;
        private Button buttonAll;
        private Button buttonZoomMinus;
        private Button button1ZoomPlus;
        private DataGrid dataGrid1;
        private MenuItem menuItemUstawienia;
        private Exception serialBlad;
        private MenuItem menuItem17;
        private MenuItem menuItem18;
        private Panel panelXml;
        private Button buttonXmlOK;
        private ListBox listBoxXml;
        private MenuItem menuItemGPSPos;
        private MenuItem menuItemDodajPrefiks;
        private MenuItem menuItemUsunPrefix;
        private Timer LocalTimeTimer;
        /// <summary>
        /// GeoFramework interpreter for NMEA sentences from a GPS receiver.
        /// </summary>
        private NmeaInterpreter Interpreter;
        private Panel panelGPS;
        private Button buttonGPSClose;
        private Button buttonGPSWriteToFile;
        private Button buttonGetFromGPS;
        private Button buttonGPSReadFromFile;
        private Button buttonGPSOK;
        private Label labelSourceValue;
        private Label labelSource;
        private Label labelIloscSatelitow;
        private Label labelIloscSatelitowValue;
        private Label labelLatitude;
        private Label labelAltitude;
		private Label labelLongitude;
		private TextBox textBoxDlugoscStopnie;
		private Label label3;
		private TextBox textBoxDlugoscSekundy;
		private Label label2;
		private TextBox textBoxDlugoscMinuty;
		private Label label1;
		private Label labelWysokoscJednostki;
		private TextBox textBoxWysokosc;
		private Label label4;
		private TextBox textBoxSzerokoscSekundy;
		private Label label5;
		private TextBox textBoxSzerokoscMinuty;
		private Label label6;
		private TextBox textBoxSzerokoscStopnie;
		private MenuItem menuItem19;
		private MenuItem menuItem20;
		private MenuItem menuItem21;
		private MenuItem menuItem22;
        private Label Dokladnosc;
        private Label label7;

    }
}
