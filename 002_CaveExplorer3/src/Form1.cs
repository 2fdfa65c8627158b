/*
 * Declares part of the main form: integer codes for view modes, file types and unit choices, the
 * menus, panels and dialogs, and the survey arrays with the extents, zoom and scale that drive
 * drawing. A second group holds the GPS panel's controls and an NMEA interpreter from
 * GeoFramework. The form closes by releasing its component container when disposed.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;



using GeoFramework.Gps;
using GeoFramework.Gps.Nmea;
using GeoFramework.Gps.Nmea.Parsers;
using GeoFramework.Gps.Nmea.Sentences;
using GeoFramework.Transforms;
using GeoFramework.Haf;
namespace CaveExplorer3
{
    public partial class Form1 : Form
    {
     
        #region Stałe
        /// <summary>
        /// The five view codes are distinct integers from 0 to 4, so a single int can name the
        /// current view.
        /// </summary>
        const int ViewTxt = 0;
        const int View2d = 1;
        const int ViewNZ = 2;
        const int ViewEZ = 3;
        const int ViewBR = 4;
        /// <summary>
        /// A zoom ratio of 1.2; applied twice it gives 1.44, and dividing by it steps back by the
        /// same amount.
        /// </summary>
        const float ZoomStep = 1.2f;

        /// <summary>
        /// Two file-type codes, 0 and 1, kept apart from the view codes although their values
        /// overlap.
        /// </summary>
        const int TypPlikuTxt = 0;
        const int TypPlikuDat = 1;

        /// <summary>
        /// Two unit-selection codes, 0 and 1, usable as indexes of a two-item choice.
        /// </summary>
        const int SelUnitMetry = 0;
        const int SelUnitStopy = 1;


        #endregion

        #region Pomiary, dane lokalne i przypisania do komponentów
        private SerialPort serialPort1;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;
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
        private MenuItem menuItem17;
        private MenuItem menuItem18;
        private Panel panelXml;
        private Button buttonXmlOK;
        private ListBox listBoxXml;
        private MenuItem menuItemGPSPos;
        private MenuItem menuItemDodajPrefiks;
        private MenuItem menuItemUsunPrefix;
        private System.Windows.Forms.Timer LocalTimeTimer;
        private ImageList DeviceImages;
        private string PortKrecika = "";

        private DataRow dr;

        //dane lokalne

        private tPomiar[] Pomiary;
        private trPunktPomiarowy[] Punkty;
        private trPunktPomiarowy[] BocznyRoz;
        private int IloscPomiarow;
        private int IloscPomiarowZdomiaramiK;
        //zmienne potrzebne do odwzorowania w trzech płaszczyznach


        private trPkt3D max;
        private trPkt3D min;
        private trPkt3D size;
        private float maxBRx;
        private float minBRx;
        private float sizeBRx;

        private Point MouseStart;
        /// <summary>
        /// Starts false, so no mouse drag is in progress until this flag is set.
        /// </summary>
        private bool MouseIsDown = false;


        /// <summary>
        /// Zoom positions keep a current and a start value, with a separate pair for the BR view so
        /// the two views zoom independently.
        /// </summary>
        private tPkt3D ZoomPos;
        private tPkt3D ZoomPosStart;
        private tPkt3D ZoomPosBR;
        private tPkt3D ZoomPosStartBR;
        private float skala;
        private float skalaBRx;
        private Graphics pg;
        /// <summary>
        /// Both flags start false, so nothing counts as loaded or read until they are set.
        /// </summary>
        private bool BylyDomiaryWTxt = false;
        private bool BylWczytanyPlikDat = false;

        /// <summary>
        /// Initial limits: 100 for the Od and Komentarz fields and 0 for Do.
        /// </summary>
        private int MaxSizeOd = 100;
        private int MaxSizeDo = 0;
        private int MaxSizeKomentarz = 100;
        private string LastFileName;

        /// <summary>
        /// Holds a serial-port exception for later handling; null until one is stored.
        /// </summary>
        private Exception serialBlad;

        #endregion

        #region GPS, elementy wizualne i dane lokalne
        /// <summary>
        /// The GeoFramework NMEA interpreter, which parses NMEA sentences from a GPS receiver into
        /// position and satellite data.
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
        #endregion


        /// <summary>
        /// Managed components are released only when disposing is true; the finalizer path skips
        /// them, and the null check covers a form with no container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Called in both paths so the base Form releases its own resources.
            base.Dispose(disposing);
        }
    }
}
