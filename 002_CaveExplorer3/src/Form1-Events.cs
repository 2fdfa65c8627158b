/*
 * Handles the main form's events for a cave survey viewer. It loads the settings, builds the
 * grid's table, saves to several file formats, and switches between a table view and four drawn
 * views. Shots live in Pomiary and stations in Punkty. The pan offsets ZoomPos and ZoomPosBR, plus
 * Zoom and skala, are shared fields that the tap, drag, zoom and grid handlers all read and
 * change. A tap runs PoszukajNajblizszego, which measures every shot through DystansDoOdcinkaM,
 * then moves the grid's current cell, and the grid's cell-change handler recentres the view.
 * Form1_Load must run first, as it builds the file paths, reads the config and creates the table
 * the grid shows.
 */
namespace CaveExplorer3
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Data;
	using System.Globalization;
	using GeoFramework;
    
    partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Writes the loaded survey in the format picked in the save dialog, and does nothing when
        /// no shots are loaded.
        /// </summary>
        private void Zapisz_Click(object sender, System.EventArgs e)
        {
            if (Pomiary != null)
            {
                if (Pomiary.Length > 0)
                {
                    // FilterIndex counts from 1 in the order of the entries in this string, so the
                    // cases below must be reordered along with them; for example, picking "Walls"
                    // gives index 6.
                    saveFileDialog1.Filter = "txt files (*.txt)|*.txt|Compas files(*.dat)|*.dat|Ozi Files (*.plt)|*.plt|Google Maps (*.Kml)|*.kml|AutoCad Dxf|*.dxf|Walls|*.srv ";
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        // The wait cursor is shown only while the chosen writer runs, and the
                        // default cursor comes back after the switch.
                        Cursor.Current = Cursors.WaitCursor;
                        switch (saveFileDialog1.FilterIndex)
                        {
                            case 1:     // txt
                                ZapiszDoZbioruTxt(saveFileDialog1.FileName);
                                break;
                            case 2:     // dat Compass
                                ZapiszDoZbioruDat(saveFileDialog1.FileName);
                                break;
                            case 3:     // plt GPS
                                // PLT and KML output need GPS positions; without them a message is
                                // shown and no file is written.
                                if (ZbiorPosiadaPozycjeGPS)
                                    ZapiszDoZbioruPlt(saveFileDialog1.FileName);
                                else
                                    MessageBox.Show(strBrakPozycji);
                                break;
                            case 4:     // kml
                                if (ZbiorPosiadaPozycjeGPS)
                                    ZapiszDoZbioruKml(saveFileDialog1.FileName);
                                else
                                    MessageBox.Show(strBrakPozycji);
                                break;
                            case 5:     // dxf
                                ZapiszDoZbioruDxf(saveFileDialog1.FileName);
                                break;
                            case 6:     // Srv walls
                                ZapiszDoZbioruWalls(saveFileDialog1.FileName);
                                break;
                        }
                        Cursor.Current = Cursors.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Recurses through the subfolders of katalog, and folders that cannot be listed are
        /// skipped by the empty catch. Poziom is tested before it is incremented, so a call with 0
        /// lists the start folder and the folders one and two levels below it, while calls at the
        /// third level return without listing. The value returned is always the caller's level plus
        /// one, whatever the recursion found.
        /// </summary>
        private int ZbudujListeKatalogow(string katalog, int Poziom)
        {
            if (Poziom++ < 3)
            {
                try
                {
                    string[] katalogi = System.IO.Directory.GetDirectories(katalog);
                    for (int i = 0; i < katalogi.Length; i++)
                    {
                        ZbudujListeKatalogow(katalogi[i], Poziom);
                    }
                }
                catch
                {
                }
            }
            return Poziom;
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
            Menu = mainMenu1;
            // The working folder is the folder of the running assembly's first module.
            WorkDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            // The config and temp names become full paths by plain concatenation with WorkDir, so
            // this step must run only once.
            KonfigName = WorkDir + KonfigName;
            TempName = WorkDir + TempName;
            // The config is read before the serial port is opened, because it supplies PortKrecika
            // as well as the unit.
            LoadKonfig();
            WczytajJezyk();

            // If the port named in the config cannot be opened, the port is closed and the menu
            // item shows no port name.
            try
            {
                serialPort1.PortName = PortKrecika;
                serialPort1.Open();
                menuItem10.Text = "Sniper " + PortKrecika;
            }
            catch
            {
                serialPort1.Close();
                menuItem10.Text = "Sniper";
            }

            this.Text = ProgName;

            // This Graphics is kept for drawing outside Paint events; RysujPodzialke draws the
            // scale bar through it.
            pg = this.CreateGraphics();

            LastWidth = this.Width;

            // The table name must equal the table style's MappingName below, or the grid will not
            // apply the style. Every column holds text, and row numbers match Pomiary indexes,
            // which both Form1_Click and dataGrid1_CurrentCellChanged rely on.
            dt.TableName= "Pomiary";
            dt.Columns.Add( new DataColumn("Od",typeof(string)));
            dt.Columns.Add( new DataColumn("Do",typeof(string)));
            dt.Columns.Add( new DataColumn("Odleglosc",typeof(string)));
            dt.Columns.Add( new DataColumn("Azymut",typeof(string)));
            dt.Columns.Add( new DataColumn("Upad",typeof(string)));
            dt.Columns.Add( new DataColumn("Lewy",typeof(string)));
            dt.Columns.Add( new DataColumn("Prawy",typeof(string)));
            dt.Columns.Add( new DataColumn("Gora",typeof(string)));
            dt.Columns.Add( new DataColumn("Dol",typeof(string)));
            dt.Columns.Add( new DataColumn("Komentarz",typeof(string)));

            DataGridTableStyle ts = new DataGridTableStyle();
            ts.MappingName = "Pomiary";

            // Column order matters: the From station is column 0, the To station column 1 and the
            // distance column 2, and the cell handlers test these indexes.
            DataGridTextBoxColumn cs1 = new DataGridTextBoxColumn();
            cs1.MappingName = "Od";
            cs1.HeaderText = strKolOd;
            cs1.Width = 10;
            ts.GridColumnStyles.Add( cs1 );

            DataGridTextBoxColumn cs2 = new DataGridTextBoxColumn();
            cs2.MappingName = "Do";
            cs2.HeaderText = strKolDo;
            cs2.Width = 30;
            ts.GridColumnStyles.Add( cs2 );

            DataGridTextBoxColumn cs3 = new DataGridTextBoxColumn();
            cs3.MappingName = "Odleglosc";
            cs3.HeaderText = strKolOdleglosc;
            cs3.Width = 50;
            ts.GridColumnStyles.Add( cs3 );

            DataGridTextBoxColumn cs4 = new DataGridTextBoxColumn();
            cs4.MappingName = "Azymut";
            cs4.HeaderText = strKolAzymut;
            cs4.Width = 30;
            ts.GridColumnStyles.Add( cs4 );

            DataGridTextBoxColumn cs5 = new DataGridTextBoxColumn();
            cs5.MappingName = "Upad";
            cs5.HeaderText = strKolUpad;
            cs5.Width = 30;
            ts.GridColumnStyles.Add( cs5 );

            DataGridTextBoxColumn cs6 = new DataGridTextBoxColumn();
            cs6.MappingName = "Lewy";
            cs6.HeaderText = strKolLewy;
            ts.GridColumnStyles.Add( cs6 );

            DataGridTextBoxColumn cs7 = new DataGridTextBoxColumn();
            cs7.MappingName = "Prawy";
            cs7.HeaderText = strKolPrawy;
            ts.GridColumnStyles.Add( cs7 );

            DataGridTextBoxColumn cs8 = new DataGridTextBoxColumn();
            cs8.MappingName = "Gora";
            cs8.HeaderText = strKolGora;
            ts.GridColumnStyles.Add( cs8 );

            DataGridTextBoxColumn cs9 = new DataGridTextBoxColumn();
            cs9.MappingName = "Dol";
            cs9.HeaderText = strKolDol;
            ts.GridColumnStyles.Add( cs9 );

            DataGridTextBoxColumn cs10 = new DataGridTextBoxColumn();
            cs10.MappingName = "Komentarz";
            cs10.HeaderText = strKolKomentarz;
            cs10.Width = 30;
            ts.GridColumnStyles.Add( cs10 );

            // The style is added before DataSource is set, so the grid shows the "Pomiary" table
            // with these headers and widths.
            dataGrid1.TableStyles.Add( ts );
            dataGrid1.DataSource = dt;

            cs1.Dispose();
            cs2.Dispose();
            cs3.Dispose();
            cs4.Dispose();
            cs5.Dispose();
            cs6.Dispose();
            cs7.Dispose();
            cs8.Dispose();
            cs9.Dispose();
            cs10.Dispose();

            // These number formats use '.' as the decimal separator whatever the system locale,
            // with 12, 0, 1 and 2 decimal digits respectively.
            GPSCI.NumberFormat.NumberDecimalDigits = 12;
            GPSCI.NumberFormat.NumberDecimalSeparator = ".";

            GPSCI0.NumberFormat.NumberDecimalDigits = 0;
            GPSCI0.NumberFormat.NumberDecimalSeparator = ".";

            GPSCI1.NumberFormat.NumberDecimalDigits = 1;
            GPSCI1.NumberFormat.NumberDecimalSeparator = ".";

            GPSCI2.NumberFormat.NumberDecimalDigits = 2;
            GPSCI2.NumberFormat.NumberDecimalSeparator = ".";

	        // The current position starts as an empty GeoFramework Position and Distance.
	        AktualnaPozycja.P = new Position();
	        AktualnaPozycja.D = new Distance();
        }

	    private void PodgladTxtPaint()
        {
        }

        /// <summary>
        /// Switches to table view; Form1_Paint, run by the Refresh, then docks the grid and hides
        /// the drawing controls.
        /// </summary>
        private void PodgladTxt_Click(object sender, System.EventArgs e)
        {
            Widok = ViewTxt;

            dataGrid1.Visible = true;
            dataGrid1.Refresh();

            buttoninfo.Refresh();
            buttonZoomMinus.Refresh();
            button1ZoomPlus.Refresh();
            buttonAll.Refresh();
            
            this.Refresh();
        }

        /// <summary>
        /// Writes the port, the unit number and the country file on three lines, in the order
        /// LoadKonfig reads them, replacing the file.
        /// </summary>
        private void SaveKonfig()
        {
            System.IO.StreamWriter sw = System.IO.File.CreateText(KonfigName);
            sw.WriteLine(PortKrecika);
            sw.WriteLine(Convert.ToString(SelUnit));
            sw.WriteLine(CountryFileName);
            sw.Close();
        }

        private void LoadKonfig()
        {
            System.IO.StreamReader sr = null;
            try
            {
                // Metres are set before reading, so a missing or broken file leaves that unit in
                // place.
                SelUnit = SelUnitMetry;
                sr = new System.IO.StreamReader(KonfigName);
                PortKrecika = sr.ReadLine();
                SelUnit = Convert.ToInt32(sr.ReadLine());
                CountryFileName = sr.ReadLine();
                sr.Close();
            }
            catch
            {
                // Any failure ends here, such as a missing file or a unit line that is not a
                // number. The reader is closed and the current values are written back, so the
                // next start finds a complete file; PortKrecika may already hold the value read
                // before the failure.
                if (sr != null)
                    sr.Close();
                SaveKonfig();
            }
        }
        /// <summary>
        /// Settings are saved each time the form loses focus.
        /// </summary>
        private void Form1_Deactivate(object sender, EventArgs e)
        {
            SaveKonfig();
        }

        private void Wyszukaj_Click(object sender, EventArgs e)
        {
            Wyszukaj();
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
            }
            if (e.KeyCode == Keys.Down)
            {
            }
            if (e.KeyCode == Keys.Left)
            {
            }
            if (e.KeyCode == Keys.Right)
            {
            }
            if (e.KeyCode == Keys.Return)
            {
            }
        }

        private void Form1_SingleClick(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Euclidean distance. The "Uproszczony" forms below leave out the square root and return
        /// the squared distance, which is enough for comparisons; for example, (0,0) to (3,4) gives
        /// 25 rather than 5.
        /// </summary>
        private float Dystans3D(trPkt3D p1, trPkt3D p2)
        {
            return Convert.ToSingle(Math.Sqrt(Math.Pow(p1.x - p2.x, 2) + Math.Pow(p1.y - p2.y, 2) + Math.Pow(p1.z - p2.z, 2)));
        }

        private float Dystans2D(Point p1, Point p2)
        {
            return Convert.ToSingle(Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2)));
        }

        private float Dystans2DUproszczony(Point p1, Point p2)
        {
            return ((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }

        private float Dystans3D(trPunktPomiarowy p1, trPunktPomiarowy p2)
        {
            return Convert.ToSingle(Math.Sqrt(Math.Pow(p1.x - p2.x, 2) + Math.Pow(p1.y - p2.y, 2) + Math.Pow(p1.z - p2.z, 2)));
        }

        private float Dystans3DUproszczony(trPkt3D p1, trPkt3D p2)
        {
            return Convert.ToSingle(Math.Pow(p1.x - p2.x, 2) + Math.Pow(p1.y - p2.y, 2) + Math.Pow(p1.z - p2.z, 2));
        }

        private float Dystans3DUproszczony(trPkt3D p1, trPunktPomiarowy p2)
        {
            return Convert.ToSingle(Math.Pow(p1.x - p2.x, 2) + Math.Pow(p1.y - p2.y, 2) + Math.Pow(p1.z - p2.z, 2));
        }

        /// <summary>
        /// Measures in the current view's screen pixels how far pm is from shot nr. It returns
        /// squared distances to the From end, to the To end and to the nearest of the points
        /// sampled along the line. A station number that is not found leaves that end at (0,0).
        /// </summary>
        private tDystans DystansDoOdcinkaM(int nr, Point pm)
        {
            Point p1 = new Point(); p1.X = 0; p1.Y = 0;
            Point p2 = new Point(); p2.X = 0; p2.Y = 0;
            Point pf = new Point();
            int nr_punktu1, nr_punktu2, j_max;
            float x, y, D, d_temp, d_min;
            tDystans dystans;
            // Each view maps stations to the screen with its own pan. Plan adds ZoomPos x and y,
            // NZ adds y and z, EZ adds x and z, and the extended profile uses BocznyRoz positions
            // with ZoomPosBR.x and ZoomPos.z. These are the same pairs Form1_MouseMove changes,
            // and in table view both ends stay at (0,0).
            switch (Widok)
            {
                case View2d: //Plan
                    nr_punktu1 = PunktOnumerze(Pomiary[nr].From);
                    if (nr_punktu1 >= 0)
                    {
                        p1.X = Punkty[nr_punktu1].ScrX + ZoomPos.x;
                        p1.Y = Punkty[nr_punktu1].ScrY + ZoomPos.y;
                    }
                    nr_punktu2 = PunktOnumerze(Pomiary[nr].To);
                    if (nr_punktu2 >= 0)
                    {
                        p2.X = Punkty[nr_punktu2].ScrX + ZoomPos.x;
                        p2.Y = Punkty[nr_punktu2].ScrY + ZoomPos.y;
                    }
                    break;
                case ViewNZ: //Profil NZ
                    nr_punktu1 = PunktOnumerze(Pomiary[nr].From);
                    if (nr_punktu1 >= 0)
                    {
                        p1.X = Punkty[nr_punktu1].ScrX + ZoomPos.y;
                        p1.Y = Punkty[nr_punktu1].ScrY + ZoomPos.z;
                    }
                    nr_punktu2 = PunktOnumerze(Pomiary[nr].To);
                    if (nr_punktu2 >= 0)
                    {
                        p2.X = Punkty[nr_punktu2].ScrX + ZoomPos.y;
                        p2.Y = Punkty[nr_punktu2].ScrY + ZoomPos.z;
                    }
                    break;
                case ViewEZ: //Profil EZ
                    nr_punktu1 = PunktOnumerze(Pomiary[nr].From);
                    if (nr_punktu1 >= 0)
                    {
                        p1.X = Punkty[nr_punktu1].ScrX + ZoomPos.x;
                        p1.Y = Punkty[nr_punktu1].ScrY + ZoomPos.z;
                    }
                    nr_punktu2 = PunktOnumerze(Pomiary[nr].To);
                    if (nr_punktu2 >= 0)
                    {
                        p2.X = Punkty[nr_punktu2].ScrX + ZoomPos.x;
                        p2.Y = Punkty[nr_punktu2].ScrY + ZoomPos.z;
                    }
                    break;
                case ViewBR: //Profil Boczny (Rozwinięty)
                    nr_punktu1 = PunktOnumerze(Pomiary[nr].From);
                    if (nr_punktu1 >= 0)
                    {
                        p1.X = BocznyRoz[nr_punktu1].ScrX + ZoomPosBR.x;
                        p1.Y = BocznyRoz[nr_punktu1].ScrY + ZoomPos.z;
                    }
                    nr_punktu2 = PunktOnumerze(Pomiary[nr].To);
                    if (nr_punktu2 >= 0)
                    {
                        p2.X = BocznyRoz[nr_punktu2].ScrX + ZoomPosBR.x;
                        p2.Y = BocznyRoz[nr_punktu2].ScrY + ZoomPos.z;
                    }
                    break;
            }
            x = p2.X - p1.X;
            y = p2.Y - p1.Y;
            D = Dystans2D(p1, p2);
            // Samples fall about every 4 pixels; a 20-pixel shot gives j_max 5 and six samples at
            // 0, 1/5 … 5/5 of its length. Shots shorter than about 6 pixels give j_max of at most
            // 1, skip the loop and keep DoSrodka at float.MaxValue, so they can be picked only by
            // their ends.
            j_max = Convert.ToInt32(D / 4);
            d_min = float.MaxValue;
            dystans.DoPoczatku = float.MaxValue;
            dystans.DoKonca = float.MaxValue;
            dystans.DoSrodka = float.MaxValue;
            if (j_max > 1)
            {
                for (int j = 0; j <= j_max; j++)
                {
                    pf.X = Convert.ToInt32(p1.X + ((j * x) / j_max));
                    pf.Y = Convert.ToInt32(p1.Y + ((j * y) / j_max));
                    d_temp = Dystans2DUproszczony(pf, pm);
                    if (d_temp < d_min)
                        d_min = d_temp;
                }
            }

            dystans.DoSrodka = d_min;
            dystans.DoKonca = Dystans2DUproszczony(p2, pm);
            dystans.DoPoczatku = Dystans2DUproszczony(p1, pm);
            return dystans;
        }

        /// <summary>
        /// Finds what a tap at p hits: a station within 8 pixels (64 as a squared distance), else a
        /// shot within 8 pixels, else -1. The result is a Punkty index or a Pomiary index, as
        /// SelectMode then says. The shared skala is refreshed as a side effect.
        /// </summary>
        private int PoszukajNajblizszego(Point p)
        {
            skala = PoliczSkale();
            skala *= Zoom;

            int j = 0;
            int najNrPunktu = 0;
            int najNrPomiaru = 0;
            float najDoPomiaru = float.MaxValue;
            tDystans dystans;
            float najDoPunktu = float.MaxValue;
            // Before any survey is open a tap finds nothing.
            if (Pomiary == null) return -1;
            for (j = 0; j < Pomiary.Length; j++)
            {
                dystans = DystansDoOdcinkaM(j, p);
                if (dystans.DoSrodka < najDoPomiaru)
                {
                    najDoPomiaru = dystans.DoSrodka;
                    najNrPomiaru = j;
                }
                // Only the nearer end of each shot is considered; when both ends are equally far,
                // neither end counts for that shot.
                if ((dystans.DoKonca < najDoPunktu) && (dystans.DoKonca < dystans.DoPoczatku))
                {
                    najDoPunktu = dystans.DoKonca;
                    najNrPunktu = PunktOnumerze(Pomiary[j].To);
                }
                if ((dystans.DoPoczatku < najDoPunktu) && (dystans.DoPoczatku < dystans.DoKonca))
                {
                    najDoPunktu = dystans.DoPoczatku;
                    najNrPunktu = PunktOnumerze(Pomiary[j].From);
                }
            }
            // Stations are checked first, so a tap near a station selects it even when a line is
            // closer.
            if (najDoPunktu < 64f)// Punkt najblizej
            {
                SelectMode = SelectPunkt;
                return najNrPunktu;
            }
            if (najDoPomiaru < 64f) // linia najblizej
            {
                SelectMode = SelectPomiar;
                return najNrPomiaru;
            }
            return -1;
        }

        private void Form1_Click(object sender, System.EventArgs e)
        {
            Point p = new Point();
            Point pm = this.PointToClient(Control.MousePosition);
            p.X = pm.X;
            // The pointer's Y is turned into a distance up from the form's bottom edge before the
            // search.
            p.Y = this.Height - pm.Y;

            int nr = PoszukajNajblizszego(p);
            if (nr >= 0)
            {
                if (SelectMode == SelectPomiar)
                {
                    Selected = nr;
                    DataGridCell zazn = dataGrid1.CurrentCell;
                    zazn.ColumnNumber = 2;
                    zazn.RowNumber = nr;
                    dataGrid1.CurrentCell = zazn;
                }
                else
                {
                    // A station index below the shot count is shown in the From cell of the same
                    // row, and any other goes to the To cell of the row before; for example, with
                    // 10 shots station 10 selects row 9, column 1. When the cell changes,
                    // dataGrid1_CurrentCellChanged runs and recentres the view.
                    if (nr < IloscPomiarow)
                    {
                        Selected = nr;
                        DataGridCell zazn = dataGrid1.CurrentCell;
                        zazn.ColumnNumber = 0;
                        zazn.RowNumber = nr;
                        dataGrid1.CurrentCell = zazn;
                    }
                    else
                    {
                        Selected = nr;
                        DataGridCell zazn = dataGrid1.CurrentCell;
                        zazn.ColumnNumber = 1;
                        zazn.RowNumber = nr - 1;
                        dataGrid1.CurrentCell = zazn;
                    }
                }
            }
            this.Refresh();
        }

        private void listBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        /// <summary>
        /// Keeps Selected, SelectMode and the pan offsets in step with the grid's current cell.
        /// </summary>
        private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
        {
            {
                int nr;
                int aktrow = dataGrid1.CurrentCell.RowNumber;
                int aktcell = dataGrid1.CurrentCell.ColumnNumber;
                // Only in table view does the cell decide the selection; in the drawn views the
                // selection already set by Form1_Click is used as it is.
                if (Widok == ViewTxt)
                {
                    if (aktcell == 0 || aktcell == 1)
                    {
                        SelectMode = SelectPunkt;
                        if (aktcell == 0)
                            Selected = PunktOnumerze(Pomiary[aktrow].From);
                        if (aktcell == 1)
                            Selected = PunktOnumerze(Pomiary[aktrow].To);
                    }
                    else
                    {
                        SelectMode = SelectPomiar;
                        Selected = aktrow;
                    }
                }
                // Negative values are clamped to 0, so an unknown station centres on station 0.
                if (Selected < 0)
                    Selected = 0;
                // A selected shot is centred on its To station.
                if (SelectMode == SelectPomiar)
                    nr = PunktOnumerze(Pomiary[Selected].To);
                else
                    nr = Selected;
                if (nr < 0)
                    nr = 0;
                skala = PoliczSkale();
                skala *= Zoom;
                // Each offset puts the station at the middle of the survey box: half the box size
                // minus the station's distance from the box minimum, times skala. For example,
                // size.x 100, min.x 0, x 30 and skala 2 give (50 − 30) × 2 = 40. Table view sets
                // all three axes, while each drawn view sets only the offsets that a drag does not
                // pan in that view.
                switch (Widok)
                {
                    case ViewTxt:
                        ZoomPos.x = Convert.ToInt32((((size.x) / 2) - (Punkty[nr].x - min.x)) * skala);
                        ZoomPos.y = Convert.ToInt32((((size.y) / 2) - (Punkty[nr].y - min.y)) * skala);
                        ZoomPos.z = Convert.ToInt32((((size.z) / 2) - (Punkty[nr].z - min.z)) * skala);
                        break;
                    case View2d: //Widok z Góry
                        ZoomPos.z = Convert.ToInt32((((size.z) / 2) - (Punkty[nr].z - min.z)) * skala);
                        break;
                    case ViewNZ: //Przekrój N-S
                        ZoomPos.x = Convert.ToInt32((((size.x) / 2) - (Punkty[nr].x - min.x)) * skala);
                        break;
                    case ViewEZ: //Przekrój W-E
                        ZoomPos.y = Convert.ToInt32((((size.y) / 2) - (Punkty[nr].y - min.y)) * skala);
                        break;
                    case ViewBR: //Profil
                        ZoomPos.x = Convert.ToInt32((((size.x) / 2) - (Punkty[nr].x - min.x)) * skala);
                        ZoomPos.y = Convert.ToInt32((((size.y) / 2) - (Punkty[nr].y - min.y)) * skala);
                        break;
                }
                // Outside the extended profile, that view's horizontal offset also follows the
                // selection, so it is ready when that view is shown. A Selected value outside the
                // BocznyRoz range resets the offset to 0.
                if (Widok != ViewBR)
                {
                    if (Selected >= 0 && Selected < BocznyRoz.Length)
                    {
                        if (SelectMode == SelectPomiar)
                            nr = PunktOnumerze(Pomiary[Selected].To);
                        else
                            nr = Selected;
                        if (nr >= 0)
                        {
                            ZoomPosBR.x = Convert.ToInt32(-BocznyRoz[nr].x * skala);
                        }
                    }
                    else
                        ZoomPosBR.x = 0;
                }
            }
        }

        /// <summary>
        /// Saves where a drag starts; Form1_MouseMove adds the pointer's travel to these saved
        /// offsets rather than to the live ones, so each move is measured from the press point.
        /// </summary>
        private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MouseStart = Control.MousePosition;
            ZoomPosStart = ZoomPos;
            ZoomPosStartBR = ZoomPosBR;
            MouseIsDown = true;
        }

        /// <summary>
        /// Releasing any key also ends a drag.
        /// </summary>
        private void Form1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            MouseIsDown = false;
        }

        private void Form1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MouseIsDown = false;
        }

        private void Form1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (MouseIsDown)
            {
                // Moves of 5 pixels or less from the press point are ignored, so a tap does not
                // pan. Screen Y grows downward, so vertical travel is subtracted.
                if (Math.Sqrt(Math.Pow(Control.MousePosition.X - MouseStart.X, 2) + Math.Pow(Control.MousePosition.Y - MouseStart.Y, 2)) > 5)
                {
                    switch (Widok)
                    {
                        case View2d: //Widok z Góry
                            ZoomPos.x = ZoomPosStart.x + (Control.MousePosition.X - MouseStart.X);
                            ZoomPos.y = ZoomPosStart.y - (Control.MousePosition.Y - MouseStart.Y);
                            // Each case redraws at once through that view's paint method instead
                            // of a full Refresh.
                            view2dPaint();
                            break;
                        case ViewNZ: //Przekrój N-Z
                            ZoomPos.y = ZoomPosStart.y + (Control.MousePosition.X - MouseStart.X);
                            ZoomPos.z = ZoomPosStart.z - (Control.MousePosition.Y - MouseStart.Y);
                            ViewNZPaint();
                            break;
                        case ViewEZ: //Przekrój W-E
                            ZoomPos.x = ZoomPosStart.x + (Control.MousePosition.X - MouseStart.X);
                            ZoomPos.z = ZoomPosStart.z - (Control.MousePosition.Y - MouseStart.Y);
                            ViewEZPaint();
                            break;
                        case ViewBR: //Profil Boczny
                            ZoomPosBR.x = ZoomPosStartBR.x + (Control.MousePosition.X - MouseStart.X);
                            ZoomPos.z = ZoomPosStart.z - (Control.MousePosition.Y - MouseStart.Y);
                            BocznyRozwinietyPaint();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a scale bar in the top-left corner. s is the number of screen pixels per survey
        /// unit (skala times Zoom), since a 1-unit bar is s pixels long.
        /// </summary>
        private void RysujPodzialke()
        {
            float s;
            int x0 = 5;
            int y0 = 3;
            s = PoliczSkale();
            s *= Zoom;
            int rozmiar = 1;
            Pen pen = new Pen(System.Drawing.Color.Blue);
            pen.Color = System.Drawing.Color.Green;
            // The bar shows 1, 10 or 100 units so that it stays readable: s of 25 gives 25 px for
            // 1m, s of 5 gives 50 px for 10m, and s of 1 gives 100 px for 100m. Any SelUnit other
            // than metres or feet leaves rozmiar at 1 and keeps the old label.
            if (SelUnit == SelUnitMetry)
            {
                if (s > 20f)
                {
                    rozmiar = Convert.ToInt32(s);
                    labelPodzialka.Text = "1m";
                }
                else
                {
                    if (s > 2.3)
                    {
                        labelPodzialka.Text = "10m";
                        rozmiar = Convert.ToInt32(s * 10);
                    }
                    else
                    {
                        labelPodzialka.Text = "100m";
                        rozmiar = Convert.ToInt32(s * 100);
                    }
                }
            }
            if (SelUnit == SelUnitStopy)
            {
                if (s > 20f)
                {
                    rozmiar = Convert.ToInt32(s);
                    labelPodzialka.Text = "1ft";
                }
                else
                {
                    if (s > 2.3)
                    {
                        labelPodzialka.Text = "10ft";
                        rozmiar = Convert.ToInt32(s * 10);
                    }
                    else
                    {
                        labelPodzialka.Text = "100ft";
                        rozmiar = Convert.ToInt32(s * 100);
                    }
                }
            }

            // The bar starts at (5,3) and has a 3-pixel tick pointing down at each end.
            pg.DrawLine(pen, x0, y0, x0 + rozmiar, y0);

            pg.DrawLine(pen, x0, y0, x0, y0 + 3);
            pg.DrawLine(pen, x0 + rozmiar, y0, x0 + rozmiar, y0 + 3);

            pen.Dispose();

        }

        /// <summary>
        /// Shows either the grid docked to fill the form, or the drawn view together with the zoom
        /// buttons, the labels and panel1 docked to the right.
        /// </summary>
        private void Form1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

            if (Widok == ViewTxt)
            {
                dataGrid1.Visible = true;
                dataGrid1.Dock = DockStyle.Fill;
            }
            else
            {
                dataGrid1.Visible = false;
                dataGrid1.Dock = DockStyle.None;
            }
            dataGrid1.Refresh();
            switch (Widok)
            {
                case ViewTxt: //Widok0
                    PodgladTxtPaint();
                    break;
                case View2d: //Widok1
                    view2dPaint();
                    break;
                case ViewNZ: //Widok2
                    ViewNZPaint();
                    break;
                case ViewEZ: //Widok3
                    ViewEZPaint();
                    break;
                case ViewBR: //Widok4
                    BocznyRozwinietyPaint();
                    break;
            }

            if (Widok != ViewTxt)
            {
                RysujPodzialke();
                button1ZoomPlus.Visible = true;
                buttonAll.Visible = true;
                buttonZoomMinus.Visible = true;
                labelPodzialka.Visible = true;
                buttoninfo.Visible = true;
                labelWidok.Visible = true;
                panel1.Visible = true;
                panel1.Dock = DockStyle.Right;
            }
            else
            {
                button1ZoomPlus.Visible = false;
                buttonAll.Visible = false;
                buttonZoomMinus.Visible = false;
                labelPodzialka.Visible = false;
                buttoninfo.Visible = false;
                labelWidok.Visible = false;
                panel1.Visible = false;
                panel1.Dock = DockStyle.None;
                button1ZoomPlus.Refresh();
                buttonZoomMinus.Refresh();
                buttonAll.Refresh();
                buttoninfo.Refresh();
                labelPodzialka.Refresh();
                labelWidok.Refresh();
                panel1.Refresh();
            }
        }

        private void button1ZoomPlus_Click(object sender, System.EventArgs e)
        {
            // The pan offsets are scaled by the same step as Zoom. Offsets set as a survey
            // distance times skala, as in dataGrid1_CurrentCellChanged, then still stand for the
            // same survey distance. PoliczPunktyScreen runs before the repaint.
            Zoom *= ZoomStep;
            ZoomPos.x = Convert.ToInt32(ZoomPos.x * ZoomStep);
            ZoomPos.y = Convert.ToInt32(ZoomPos.y * ZoomStep);
            ZoomPos.z = Convert.ToInt32(ZoomPos.z * ZoomStep);
            ZoomPosBR.x = Convert.ToInt32(ZoomPosBR.x * ZoomStep);
            PoliczPunktyScreen();
            this.Refresh();
        }

        private void buttonZoomMinus_Click(object sender, System.EventArgs e)
        {
            // Undoes button1ZoomPlus_Click; one press of each returns Zoom to its old value,
            // though the offsets may differ by rounding.
            Zoom /= ZoomStep;
            ZoomPos.x = Convert.ToInt32(ZoomPos.x / ZoomStep);
            ZoomPos.y = Convert.ToInt32(ZoomPos.y / ZoomStep);
            ZoomPos.z = Convert.ToInt32(ZoomPos.z / ZoomStep);
            ZoomPosBR.x = Convert.ToInt32(ZoomPosBR.x / ZoomStep);
            PoliczPunktyScreen();
            this.Refresh();
        }

        private void buttonAll_Click(object sender, System.EventArgs e)
        {
            // Resets zoom and pan. In the extended profile, Zoom is set so that skala times Zoom
            // equals skalaBRx, and the view's horizontal offset moves back by half the width left
            // of panel1.
            Zoom = 1f;
            ZoomPos.x = 0;
            ZoomPos.y = 0;
            ZoomPos.z = 0;
            if (Widok == ViewBR)
            {
                skala = PoliczSkale();
                Zoom = skalaBRx / skala;
                ZoomPosBR.x = -(this.Width - panel1.Width) / 2;
            }
            PoliczPunktyScreen();
            this.Refresh();
        }

        private void menuItem13_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
        }

        private void menuItem14_Click(object sender, EventArgs e)
        {
            // Opens another txt survey through WczytajZbior, but only when a survey is already
            // loaded, then shows the table view.
            if (Pomiary != null)
            {
                if (Pomiary.Length > 0)
                {
                    openFileDialog1.Filter = "txt files (*.txt)|*.txt";
                    if (openFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        WczytajZbior(openFileDialog1.FileName, true);
                        Cursor.Current = Cursors.Default;
                        PodgladTxt_Click(sender, e);
                    }
                }
            }
        }


        /// <summary>
        /// Shows the selected station (for a shot, its To station), its z value as depth, and the
        /// summed length of the shots walked back from it to the station left in od.
        /// </summary>
        private void buttoninfo_Click(object sender, EventArgs e)
        {
            CultureInfo ci = new CultureInfo("en-US", false);

            trPunktPomiarowy punkt;
            float Odleglosc = 0;
            string od = "";
            string info;
            if (Selected < 0)
                return;
            int nrPomiaru;
            if (SelectMode == SelectPomiar)
                nrPomiaru = Selected;
            else
                nrPomiaru = PomiarZnumeremTo(Punkty[Selected].nrPunktu);
            bool koniec = false;
            // Follows the shots backwards, each time through the shot ending at the current From.
            // The lengths are added up, and od is left holding the first station reached.
            // The walk ends at the survey's first station, or at a shot already walked, so a
            // loop of shots is walked once.
            bool[] Przebyte = new bool[Pomiary.Length];
            // For example, with shots A→B of 5 and B→C of 3 and C selected, 3 is added with od B,
            // then 5 with od A, giving 8.0. The walk stops when PomiarZnumeremTo gives a negative
            // number or a shot ending at the first station is reached.
            do
            {
                if (nrPomiaru >= 0 && Pomiary[nrPomiaru].To != Punkty[0].nrPunktu && !Przebyte[nrPomiaru])
                {
                    Przebyte[nrPomiaru] = true;
                    Odleglosc += Pomiary[nrPomiaru].Odleglosc;
                    od = Pomiary[nrPomiaru].From;
                    nrPomiaru = PomiarZnumeremTo(Pomiary[nrPomiaru].From);
                }
                else
                    koniec = true;
            }
            while (!koniec);
            // The result is printed with one decimal and '.', so 8 prints as 8.0.
            ci.NumberFormat.NumberDecimalDigits = 1;
            ci.NumberFormat.NumberDecimalSeparator = ".";
            if (SelectMode == SelectPomiar)
                punkt = Punkty[PunktOnumerze(Pomiary[Selected].To)];
            else
                punkt = Punkty[Selected];
            info = strPunkt + punkt.nrPunktu.ToString() + LF;
            info = info + strOdlegloscOd + od + " = " + Odleglosc.ToString("F", ci.NumberFormat) + LF;
            info = info + strGlebokosc + punkt.z.ToString("F", ci.NumberFormat) + LF;
            MessageBox.Show(info);
        }

        private void buttonPrefixCancel_Click(object sender, EventArgs e)
        {
            // Hides the prefix panel and leaves the station names unchanged.
            panelPrefix.Visible = false;
            this.Refresh();
        }

        private void buttonPrefixOK_Click(object sender, EventArgs e)
        {
            // Prefixes every From and To with the text in textBoxPrefix; for example, prefix "X"
            // turns station 12 into X12. The survey is then written to the temp file and read back
            // through WczytajZbior, the same routine used to open files, before switching to table
            // view.
            Cursor.Current = Cursors.WaitCursor;
            panelPrefix.Visible = false;
            for (int i = 0; i < Pomiary.Length; i++)
            {
                Pomiary[i].From = textBoxPrefix.Text + Pomiary[i].From;
            }
            for (int i = 0; i < Pomiary.Length; i++)
            {
                Pomiary[i].To = textBoxPrefix.Text + Pomiary[i].To;
            }
            ZapiszDoZbioruTxt(TempName);
            WczytajZbior(TempName, false);
            Cursor.Current = Cursors.Default;
            Widok = ViewTxt;
            this.Refresh();
        }

        private void menuItem16_Click(object sender, EventArgs e)
        {
            // Shows the credits in a message box titled with the program name.
            MessageBox.Show("Autor - Jan Nowak\njan.nowak@author.example\n\n" + strKonsultacje + " - Adam Kowalski\nadam.kowalski@author.example", ProgName);
        }
    }
}
