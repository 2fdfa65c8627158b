/*
 * Turns survey shots (tPomiar) into text lines for three export formats, loads data from a file or
 * from a serial-connected device, and draws the survey in four projections. Data enters through
 * Otworz_Click or PobierzDane_Click; the latter writes the device's replies to TempName and then
 * reloads that file through WczytajZbior, and both clear the counts and selection first. Drawing
 * has two stages: a view's Click handler sets Widok and calls PoliczPunktyScreen, which fills
 * ScrX/ScrY of Punkty or BocznyRoz using the scale from PoliczSkale, and the matching ...Paint
 * method then joins the From and To stations of each shot on pg. Saving sends the same Pomiary
 * array through a writer for each format; the .txt writer puts stored comment lines back at their
 * recorded line numbers, and the .plt writer walks the chain of shots to turn each station into a
 * geographic position.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using GeoFramework;
using System.IO.Ports;

namespace CaveExplorer3
{
    public partial class Form1 : System.Windows.Forms.Form
    {
    
        /// <summary>
        /// Builds one .txt line: From, To, distance to 3 decimals, azimuth and inclination to 1
        /// decimal, optionally the four passage dimensions, then the comment. Each field is
        /// followed by Tab and a space. For example, Odleglosc 12.3456 and Azymut 45 give "12.346"
        /// and "45.0". The result does not depend on the user's culture.
        /// </summary>
        public string PomiarDoLiniaTxt(tPomiar P)
        {
            string txt;
            // A new en-US format object that ignores user overrides is built on each call, so the
            // later changes to NumberDecimalDigits stay local to this call; the decimal separator
            // is also set to "." explicitly.
            NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
            nfi.NumberDecimalSeparator = ".";
            txt = P.From;
            txt = txt + Tab;
            txt += " ";
            txt += P.To;
            txt = txt + Tab;
            txt += " ";
            // The "F" format takes its precision from NumberDecimalDigits, so changing it between
            // fields sets the precision of each column: 3 for distance, 1 for the angles and the
            // dimensions that follow.
            nfi.NumberDecimalDigits = 3;
            txt += P.Odleglosc.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            nfi.NumberDecimalDigits = 1;
            txt += P.Azymut.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            txt += P.Upad.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            // The passage dimensions are written only when the loaded data carried them. This
            // keeps the columns in line with Naglowek or NaglowekBezDomiarow, which
            // ZapiszDoZbioruTxt picks with the same two flags.
            if (BylyDomiaryWTxt | BylWczytanyPlikDat)
            {
                txt += P.Lewy.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
                txt += P.Prawy.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
                txt += P.Gora.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
                txt += P.Dol.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
            }
            // Komentarz must not be null. An empty comment leaves the line ending with the last
            // Tab and space.
            if (P.Komentarz.Length > 0)
                txt += P.Komentarz;
            return txt;
        }

        /// <summary>
        /// Same layout and flag rule as PomiarDoLiniaTxt, except that the target column holds "-"
        /// in place of To. ZapiszDoZbioruWalls uses it for shots flagged Domiar.
        /// </summary>
        public string DomiarWallsDoLiniaTxt(tPomiar P)
        {
            string txt;
            NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
            nfi.NumberDecimalSeparator = ".";
            txt = P.From;
            txt = txt + Tab;
            txt += " ";
            // The dash takes the place of the target station name.
            txt += "-";
            txt = txt + Tab;
            txt += " ";
            nfi.NumberDecimalDigits = 3;
            txt += P.Odleglosc.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            nfi.NumberDecimalDigits = 1;
            txt += P.Azymut.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            txt += P.Upad.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            // Uses the same two flags as PomiarDoLiniaTxt, so dimension columns appear in both
            // line types or in neither.
            if (BylyDomiaryWTxt | BylWczytanyPlikDat)
            {
                txt += P.Lewy.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
                txt += P.Prawy.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
                txt += P.Gora.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
                txt += P.Dol.ToString("F", nfi);
                txt = txt + Tab;
                txt += " ";
            }
            if (P.Komentarz.Length > 0)
                txt += P.Komentarz;
            return txt;
        }

        /// <summary>
        /// Builds one .dat line. Distance and all four dimensions go through UnitsToFeets, while
        /// azimuth and inclination are written unchanged. Unlike the .txt line, dimensions are
        /// always written, whatever the flags say. Distance gets 3 decimals and everything after it
        /// gets 1.
        /// </summary>
        public string PomiarDoLiniaDat(tPomiar P)
        {
            string txt;
            float f;
            NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
            nfi.NumberDecimalSeparator = ".";
            txt = P.From;
            txt = txt + Tab;
            txt += " ";
            txt += P.To;
            txt = txt + Tab;
            txt += " ";
            nfi.NumberDecimalDigits = 3;
            f = UnitsToFeets(P.Odleglosc);
            txt += f.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            nfi.NumberDecimalDigits = 1;
            txt += P.Azymut.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            txt += P.Upad.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            // The dimensions are written in the order Lewy, Gora, Dol, Prawy, which matches the
            // LEFT, UP, DOWN, RIGHT columns of the header that ZapiszDoZbioruDat writes.
            f = UnitsToFeets(P.Lewy);
            txt += f.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            f = UnitsToFeets(P.Gora);
            txt += f.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            f = UnitsToFeets(P.Dol);
            txt += f.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            f = UnitsToFeets(P.Prawy);
            txt += f.ToString("F", nfi);
            txt = txt + Tab;
            txt += " ";
            if (P.Komentarz.Length > 0)
            txt += P.Komentarz;
            return txt;
        }

        /// <summary>
        /// Lets the user pick a .txt or .dat file, clears the shot counts and selection, loads the
        /// file with WczytajZbior, and then switches to the text view through PodgladTxt_Click.
        /// </summary>
        private void Otworz_Click(object sender, System.EventArgs e)
        {
            openFileDialog1.Filter = "txt files (*.txt)|*.txt|Compas files(*.dat)|*.dat";
            if (openFileDialog1.ShowDialog()
                == DialogResult.OK)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Counts, selection and select mode are reset before the load, so the new file
                // does not mix with the previous survey's indices.
                IloscPomiarow = 0;
                IloscPomiarowZdomiaramiK = 0;
                Selected = 0;
                SelectMode = SelectPomiar;
                WczytajZbior(openFileDialog1.FileName, false);
                PodgladTxt_Click(sender, e);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Downloads shots from the device on PortKrecika with a simple command/reply exchange.
        /// "Count" returns the number of shots, "Unit?" returns a unit code, and each "Point"
        /// returns one shot line. The replies are written to TempName as a unit line, a header and
        /// the shot data, and that file is then loaded through WczytajZbior as if the user had
        /// opened it.
        /// </summary>
        private void PobierzDane_Click(object sender, System.EventArgs e)
        {
            string liniaPomiaru;
            string linia;
            int i, ii;
            StreamWriter f;

            // The temp file is created before the port check, and each exit path closes it,
            // including the else branch when no port is known.
            f = File.CreateText(TempName);

            // An empty PortKrecika means no device has been found, for example after Wyszukaj has
            // failed.
            if (PortKrecika != "")
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                try
                {
                    // 15-second timeouts. A device that does not answer raises a timeout, which
                    // ends up in the catch block below.
                    serialPort1.ReadTimeout = 15000;
                    serialPort1.WriteTimeout = 15000;

                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.PortName = PortKrecika;
                        serialPort1.Open();
                    }
                    serialPort1.Write("Count");
                    linia = serialPort1.ReadLine();
                    // A reply that is not an integer makes Convert.ToInt32 throw, which leads to
                    // the "Error" message.
                    i = Convert.ToInt32(linia);

                    // With zero shots the method returns before IloscPomiarow and the arrays are
                    // replaced, so the survey already in memory is kept.
                    if (i == 0)
                    {
                        f.Close();
                        System.Windows.Forms.MessageBox.Show("No data");
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                        return;
                    }
                    IloscPomiarow = i;
                    IloscPomiarowZdomiaramiK = 0;
                    serialPort1.Write("Unit?");
                    JednostkiKrecika = serialPort1.ReadLine();
                    // Punkty and BocznyRoz get one slot more than the number of shots, one per
                    // station when n shots link n+1 stations.
                    Pomiary = new tPomiar[IloscPomiarow];
                    Punkty = new trPunktPomiarowy[IloscPomiarow + 1];
                    BocznyRoz = new trPunktPomiarowy[IloscPomiarow + 1];

                    // The first character of the unit reply chooses the unit line: '0' meters, '1'
                    // feet, '2' inches. Any other character writes no unit line, and an empty
                    // reply throws into the catch block.
                    if (JednostkiKrecika[0] == '0')
                        f.WriteLine("Unit=Meter");
                    if (JednostkiKrecika[0] == '1')
                        f.WriteLine("Unit=Feet");
                    if (JednostkiKrecika[0] == '2')
                        f.WriteLine("Unit=Inch");

                    // Naglowek is the header that ZapiszDoZbioruTxt writes when dimensions are
                    // present.
                    f.WriteLine(Naglowek);

                    for (ii = 0; ii < IloscPomiarow; ii++)
                    {
                        serialPort1.Write("Point");
                        liniaPomiaru = serialPort1.ReadLine();
                        f.Write(liniaPomiaru);
                    }
                    // Both dimension flags are cleared here, before the temp file is reloaded.
                    BylWczytanyPlikDat = false;
                    BylyDomiaryWTxt = false;
                }
                catch
                {
                    // On any failure the counts drop to zero and the file is closed. The arrays
                    // may already have been reallocated at this point.
                    Selected = 0;
                    IloscPomiarow = 0;
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    f.Close();
                    System.Windows.Forms.MessageBox.Show("Error");
                    this.Refresh();
                    return;
                }
                f.Close();
                // Counts and selection are reset again just before loading, as Otworz_Click does.
                IloscPomiarow = 0;
                IloscPomiarowZdomiaramiK = 0;
                Selected = 0;
                WczytajZbior(TempName, false);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                this.Refresh();
            }
            else
                f.Close();
        }

        /// <summary>
        /// Looks for the device by opening COM0, COM1 and so on, sending "Name?" and checking
        /// whether the reply contains one of three name substrings. On a match it stores and saves
        /// the port, puts it in the menu label and stops, leaving the port open so that
        /// PobierzDane_Click skips reopening it. Every other port is closed, and any exception (a
        /// missing port, a timeout) is stored in serialBlad before the scan moves to the next port.
        /// </summary>
        private void Wyszukaj()
        {
            int nPorty;
            string WersjaOSTXT;
            string AktualnyPort = "COM";
            int i;
            string linia = "";
            PortKrecika = "";
            
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            if (serialPort1.IsOpen)
                serialPort1.Close();
                
            WersjaOSTXT = Environment.OSVersion.ToString();
            // If the OS version string contains "CE" after its first character, the scan covers 10
            // ports; otherwise it covers 100.
            if (WersjaOSTXT.IndexOf("CE") > 0)
                nPorty = 10;
            else
                nPorty = 100;
            
            //------------------------------------------------------------
            i = 0;
            while (i < nPorty)
            {
                AktualnyPort = "COM";
                AktualnyPort += i.ToString();
                try
                {
                    serialPort1.PortName = AktualnyPort;
                    serialPort1.ReadTimeout = 3000;
                    serialPort1.WriteTimeout = 1000;
                    serialPort1.Open();
                    // Drops any bytes left in the buffer so that ReadLine reads the reply to this
                    // query only.
                    serialPort1.DiscardInBuffer();
                    serialPort1.Write("Name?");
                    linia = "";
                    linia = serialPort1.ReadLine();
                    if ((linia.IndexOf("CaveSniper") >= 0) | (linia.IndexOf("Krecik") >= 0) | (linia.IndexOf("krecik") >= 0))
                    {
                        PortKrecika = AktualnyPort;
                        SaveKonfig();
                        menuItem10.Text = "Sniper " + PortKrecika;
                        this.Refresh();
                        // Leaving the loop here skips both Close and the label reset below, so the
                        // port stays open and the label keeps the port name.
                        break;
                    }
                    serialPort1.Close();
                }
                catch (Exception e)
                {
                    serialBlad = e;
                    serialPort1.Close();
                }
                // Each port that does not answer resets the label to plain text.
                menuItem10.Text = "Sniper";
                i = i + 1;
            }
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            // The not-found message appears only when no port matched.
            if (PortKrecika == "")
                System.Windows.Forms.MessageBox.Show(strNieZnaleziono);
        }


        /// <summary>
        /// Returns the largest scale at which the survey's extent in x, y and z all fit in a
        /// square. The side s1 of that square is the width minus panel1 when the form is narrower
        /// than it is tall, otherwise the height. Each axis scale is (s1 - 2*Margines) / size, and
        /// an axis with zero extent counts as 1000. Example: s1=600, Margines=20, sizes 100, 50, 20
        /// give 5.6, 11.2 and 28, and 5.6 is returned. As a side effect it also sets skalaBRx.
        /// </summary>
        private float PoliczSkale()
        {
            trPkt3D s;
            float s1;

            if (this.Width < this.Height)
                s1 = this.Width - panel1.Size.Width;
            else
                s1 = (this.Height);
            //--- skala ---------
            if (size.x != 0)
                s.x = (s1 - 2 * Margines) / size.x;
            else
                s.x = 1000;
            if (size.y != 0)
                s.y = (s1 - 2 * Margines) / size.y;
            else
                s.y = 1000;
            if (size.z != 0)
                s.z = (s1 - 2 * Margines) / size.z;
            else
                s.z = 1000;
            //
            skalaBRx = (s1 - 2 * Margines) / sizeBRx;
            //--- wybieram mniejsza skale
            if ((s.x <= s.y) & (s.x <= s.z))
                return s.x;
            if ((s.y <= s.x) & (s.y <= s.z))
                return s.y;
            return s.z;
            //-------------------
        }

        /// <summary>
        /// Horizontal screen origin that centres the x extent (size.x*skala) in the area left of
        /// panel1, shifted by half the margin. The width difference is halved in integer
        /// arithmetic. Example: Width 800, panel 200 and an extent of 400 px give 300 - 200 = 100,
        /// plus Margines/2.
        /// </summary>
        private int fcx()
        {
            return Convert.ToInt32(Math.Round((((this.Width - panel1.Width) / 2) - size.x * skala / 2) + Margines / 2));
        }

        /// <summary>
        /// Draws a 10x10 circle centred on (px, py) in the selection colour. py is measured upward
        /// from the bottom edge, so it is flipped through Height, and Y becomes the top of the box.
        /// </summary>
        private void RysujWskaznikPunktu(int px, int py)
        {
            Rectangle r = new Rectangle();

            // The blue set here is replaced by KolorSelekt before drawing.
            Pen p = new Pen(Color.FromArgb(0, 0, 255));
            r.X = px - 5;
            r.Y = this.Height - (py + 5);
            r.Height = 10;
            r.Width = 10;


            p.Color = KolorSelekt;
            pg.DrawEllipse(p, r);
            p.Dispose();
        }

        /// <summary>
        /// Recomputes skala (PoliczSkale times Zoom), picks an origin offset for the current view,
        /// and turns each station's model coordinates into screen coordinates that grow upward. The
        /// Paint methods add the pan offset and flip y. Any exception is swallowed, and the
        /// coordinates not yet reached keep their old values.
        /// </summary>
        private void PoliczPunktyScreen()
        {
            int pxx, pyy;
            int i;
            try
            {
                skala = PoliczSkale();
                skala *= Zoom;
                pxx = 0;
                pyy = 0;
                // Axes by view: View2d uses x/y, ViewNZ uses y/z, ViewEZ uses x/z, and ViewBR uses
                // BocznyRoz x and z. Each offset centres that view's extent.
                switch (Widok)
                {
                    case View2d:
                    {
                        pxx = fcx();
                        pyy = Convert.ToInt32(Math.Round((this.Height / 2) - size.y * skala / 2 + Margines / 2));
                        break;
                    }
                    case ViewNZ:
                    {
                        pxx = Convert.ToInt32(Math.Round((((this.Width - panel1.Width) / 2) - size.y * skala / 2) + Margines / 2));
                        pyy = Convert.ToInt32(Math.Round((this.Height / 2) - size.z * skala / 2 + Margines / 2));
                        break;
                    }
                    case ViewEZ:
                    {
                        pxx = fcx();
                        pyy = Convert.ToInt32(Math.Round((this.Height / 2) - size.z * skala / 2 + Margines / 2));
                        break;
                    }
                    case ViewBR:
                    {
                        // The side view's horizontal origin is simply the middle of the drawing
                        // area plus half the margin, and does not depend on the extent.
                        pxx = (this.Width - panel1.Width) / 2 + Margines / 2;
                        pyy = Convert.ToInt32(Math.Round((this.Height / 2) - size.z * skala / 2 + Margines / 2));
                        break;
                    }
                }
                // The same index serves Punkty and BocznyRoz, which are allocated with the same
                // length.
                for (i = 0; i < Punkty.Length; i++)
                {
                    switch (Widok)
                    {
                        case View2d:
                            {
                                // Subtracting min puts the lowest coordinate at the origin.
                                // Example: x=12.5, min.x=2.5, skala=5 give 50 + pxx.
                                Punkty[i].ScrX = Convert.ToInt32(Math.Round((Punkty[i].x - min.x) * skala)) + pxx;
                                Punkty[i].ScrY = Convert.ToInt32(Math.Round((Punkty[i].y - min.y) * skala)) + pyy;
                                break;
                            }
                        case ViewNZ:
                            {
                                Punkty[i].ScrX = Convert.ToInt32(Math.Round((Punkty[i].y - min.y) * skala)) + pxx;
                                Punkty[i].ScrY = Convert.ToInt32(Math.Round((Punkty[i].z - min.z) * skala)) + pyy;
                                break;
                            }
                        case ViewEZ:
                            {
                                Punkty[i].ScrX = Convert.ToInt32(Math.Round((Punkty[i].x - min.x) * skala)) + pxx;
                                Punkty[i].ScrY = Convert.ToInt32(Math.Round((Punkty[i].z - min.z) * skala)) + pyy;
                                break;
                            }
                        case ViewBR:
                            {
                                // BocznyRoz x is scaled without subtracting a minimum, so its zero
                                // falls at pxx.
                                BocznyRoz[i].ScrX = Convert.ToInt32(Math.Round(BocznyRoz[i].x * skala)) + pxx;
                                BocznyRoz[i].ScrY = Convert.ToInt32(Math.Round((BocznyRoz[i].z - min.z) * skala)) + pyy;
                                break;
                            }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Switches to the plan (XY) view: the data grid is hidden, the screen points are
        /// recomputed, and Refresh triggers the repaint.
        /// </summary>
        private void view2d_Click(object sender, System.EventArgs e)
        {
            Widok = View2d;
            labelWidok.Text = "XY";
            dataGrid1.Dock = DockStyle.None;
            dataGrid1.Visible = false;
            PoliczPunktyScreen();
            this.Refresh();
        }
      
        /// <summary>
        /// Clears pg and draws each of the first IloscPomiarowZdomiaramiK shots as a line from its
        /// From station to its To station, shifted by ZoomPos.x/ZoomPos.y and flipped vertically. A
        /// shot whose target is a Domiar point gets KolorDomiar. Otherwise the selected shot gets
        /// KolorSelekt in shot-select mode, and any other shot gets KolorCiagu. Shots marked Wygas
        /// are not drawn.
        /// </summary>
        private void view2dPaint()
        {
            trPkt3D step_zoom = new trPkt3D();
            int x1, y1, x2, y2;
            int p1, p2;
            int i;
            Pen p = new Pen(Color.FromArgb(0, 0, 255));
            
            pg.Clear(KolorTla);
            step_zoom.x = (this.Width - (2 * Margines)) / size.x;
            step_zoom.y = (this.Height - (2 * Margines)) / size.y;
            skala = PoliczSkale();
            skala *= Zoom;
            // The shot count used here is IloscPomiarowZdomiaramiK, while the side view uses
            // IloscPomiarow.
            for (i = 0; i < IloscPomiarowZdomiaramiK; i++)
            {
                p2 = PunktOnumerze(Pomiary[i].From);
                // PunktOnumerze returns a negative index for an unknown station name, and such
                // shots are skipped in this view only.
                if (p2 >= 0)
                {
                    x1 = Punkty[p2].ScrX + ZoomPos.x;
                    y1 = Punkty[p2].ScrY + ZoomPos.y;
                    p1 = PunktOnumerze(Pomiary[i].To);
                    if (p1 >= 0)
                    {
                        x2 = Punkty[p1].ScrX + ZoomPos.x;
                        y2 = Punkty[p1].ScrY + ZoomPos.y;
                        // The colour depends on the Domiar flag of the target station.
                        if (!Punkty[p1].Domiar)
                        {
                            if ((i == Selected) & (SelectMode == SelectPomiar))
                                p.Color = KolorSelekt;
                            else
                                p.Color = KolorCiagu;
                        }
                        else
                        {
                            p.Color = KolorDomiar;
                        }

                        if (!Pomiary[i].Wygas)
                            pg.DrawLine(p, x1, this.Height - y1, x2, this.Height - y2);
                    }
                }
            }

            // In point-select mode Selected is an index into Punkty, and a circle marks that
            // station.
            if (SelectMode == SelectPunkt)
            {
                x1 = Punkty[Selected].ScrX + ZoomPos.x;
                y1 = Punkty[Selected].ScrY + ZoomPos.y;
                RysujWskaznikPunktu(x1, y1);
            }
            p.Dispose();
        }

        /// <summary>
        /// Switches to the south-north section (SN), following the same steps as view2d_Click.
        /// </summary>
        private void ViewNZ_Click(object sender, System.EventArgs e)
        {
            Widok = ViewNZ;
            labelWidok.Text = "SN";
            dataGrid1.Dock = DockStyle.None;
            dataGrid1.Visible = false;
            PoliczPunktyScreen();
            this.Refresh();
        }
        
        /// <summary>
        /// Draws the y/z projection with ZoomPos.y as the horizontal pan and ZoomPos.z as the
        /// vertical pan, using the same colour and Wygas rules as view2dPaint. Unlike view2dPaint,
        /// it expects every From and To name to resolve to a station index.
        /// </summary>
        private void ViewNZPaint()
        {
            int x1, x2, y1, y2;
            int p1, p2;
            int i;
            Pen p = new Pen(Color.FromArgb(0, 0, 255));
            pg.Clear(KolorTla);
            skala = PoliczSkale();
            skala *= Zoom;
          
            x2 = Convert.ToInt32(Math.Round((((this.Width - panel1.Width) / 2) - size.y * skala / 2) + Margines / 2));
            y2 = Convert.ToInt32(Math.Round((this.Height / 2) - size.z * skala / 2 + Margines / 2));

            for (i = 0; i < IloscPomiarowZdomiaramiK; i++)
            {
                p1 = PunktOnumerze(Pomiary[i].From);
                // The point indices come straight from PunktOnumerze, with no negative check.
                x1 = Punkty[p1].ScrX + ZoomPos.y;
                y1 = Punkty[p1].ScrY + ZoomPos.z;
                p2 = PunktOnumerze(Pomiary[i].To);
                x2 = Punkty[p2].ScrX + ZoomPos.y;
                y2 = Punkty[p2].ScrY + ZoomPos.z;
                if (!Punkty[p2].Domiar)
                {
                    if ((i == Selected) & (SelectMode == SelectPomiar))
                        p.Color = KolorSelekt;
                    else
                        p.Color = KolorCiagu;
                }
                else
                {
                    p.Color = KolorDomiar;
                }

                if(!Pomiary[i].Wygas)
                    pg.DrawLine(p, x1, this.Height - y1, x2, this.Height - y2);
            }
            if (SelectMode == SelectPunkt)
            {
                x1 = Punkty[Selected].ScrX + ZoomPos.y;
                y1 = Punkty[Selected].ScrY + ZoomPos.z;
                RysujWskaznikPunktu(x1, y1);
            }

            p.Dispose();
        }

        /// <summary>
        /// Switches to the west-east section (WE), following the same steps as view2d_Click.
        /// </summary>
        private void ViewEZ_Click(object sender, System.EventArgs e)
        {
            Widok = ViewEZ;
            labelWidok.Text = "WE";
            dataGrid1.Dock = DockStyle.None;
            dataGrid1.Visible = false;
            PoliczPunktyScreen();
            this.Refresh();
        }
        
        /// <summary>
        /// Draws the x/z projection with ZoomPos.x as the horizontal pan and ZoomPos.z as the
        /// vertical pan. Colour, Wygas and selection rules are the same as in the other views, and
        /// every station name is expected to resolve.
        /// </summary>
        private void ViewEZPaint()
        {
            int x1, x2, y1, y2;
            int p1, p2;
            int i;
            Pen p = new Pen(Color.FromArgb(0, 0, 255));
            pg.Clear(KolorTla);
            skala = PoliczSkale();
            skala *= Zoom;
            

            for (i = 0; i < IloscPomiarowZdomiaramiK; i++)
            {
                p1 = PunktOnumerze(Pomiary[i].From);
                x1 = Punkty[p1].ScrX + ZoomPos.x;
                y1 = Punkty[p1].ScrY + ZoomPos.z;
                p2 = PunktOnumerze(Pomiary[i].To);
                x2 = Punkty[p2].ScrX + ZoomPos.x;
                y2 = Punkty[p2].ScrY + ZoomPos.z;
                if (!Punkty[p2].Domiar)
                {
                    if ((i == Selected) & (SelectMode == SelectPomiar))
                        p.Color = KolorSelekt;
                    else
                        p.Color = KolorCiagu;
                }
                else
                {
                    p.Color = KolorDomiar;
                }

                if (!Pomiary[i].Wygas)
                    pg.DrawLine(p, x1, this.Height - y1, x2, this.Height - y2);
            }
            if (SelectMode == SelectPunkt)
            {
                x1 = Punkty[Selected].ScrX + ZoomPos.x;
                y1 = Punkty[Selected].ScrY + ZoomPos.z;
                RysujWskaznikPunktu(x1, y1);
            }
            p.Dispose();
        }

        /// <summary>
        /// Switches to the side view (BR), whose screen points are stored in BocznyRoz rather than
        /// Punkty.
        /// </summary>
        private void BocznyRozwiniety_Click(object sender, System.EventArgs e)
        {
            Widok = ViewBR;
            labelWidok.Text = "BR";
            dataGrid1.Dock = DockStyle.None;
            dataGrid1.Visible = false;
            PoliczPunktyScreen();
            this.Refresh();
        }

        /// <summary>
        /// Clears pg and, only when there are shots, draws each of the IloscPomiarow shots between
        /// its BocznyRoz screen points. The horizontal pan is ZoomPosBR.x and the vertical pan is
        /// ZoomPos.z. The Domiar colour test still reads Punkty, at the same station index.
        /// </summary>
        private void BocznyRozwinietyPaint()
        {
            int x1, x2, y1, y2;
            int p1, p2;
            int i;
            Pen p = new Pen(Color.FromArgb(0, 0, 255));
            pg.Clear(KolorTla);
            if (IloscPomiarow > 0)
            {
                skala = PoliczSkale();
                skala *= Zoom;
            
                x2 = (this.Width - panel1.Width) / 2 + Margines / 2;
                y2 = this.Height / 2;
                for (i = 0; i < IloscPomiarow; i++)
                {
                    p1 = PunktOnumerze(Pomiary[i].From);
                    x1 = BocznyRoz[p1].ScrX + ZoomPosBR.x;
                    y1 = BocznyRoz[p1].ScrY + ZoomPos.z;
                    p2 = PunktOnumerze(Pomiary[i].To);
                    x2 = BocznyRoz[p2].ScrX + ZoomPosBR.x;
                    y2 = BocznyRoz[p2].ScrY + ZoomPos.z;
                    if (!Punkty[p2].Domiar)
                    {
                        if ((i == Selected) & (SelectMode == SelectPomiar))
                            p.Color = KolorSelekt;
                        else
                            p.Color = KolorCiagu;
                    }
                    else
                    {
                        p.Color = KolorDomiar;
                    }
                    if (!Pomiary[i].Wygas)
                        pg.DrawLine(p, x1, this.Height - y1, x2, this.Height - y2);
                }
                if (SelectMode == SelectPunkt)
                {
                    x1 = BocznyRoz[Selected].ScrX + ZoomPosBR.x;
                    y1 = BocznyRoz[Selected].ScrY + ZoomPos.z;
                    RysujWskaznikPunktu(x1, y1);
                }
            }
            p.Dispose();
        }

        /// <summary>
        /// Repaints whenever the form becomes active again.
        /// </summary>
        private void Form1_Activated(object sender, System.EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Writes every stored comment whose nrLini equals the current output line, advancing the
        /// counter after each one, and rescans the list until a pass finds nothing. It returns the
        /// next line number. Example: entries with nrLini 3 and 2 in that order, called with 2,
        /// write the 2 comment on the first pass and the 3 comment on the second, then return 4.
        /// When several entries share one nrLini, only one of them gets written.
        /// </summary>
        private int ZapiszKomentarz(StreamWriter f , int nrZapisywanejLini)
        {
            int i;
            bool czyDodacLini = true;

            // The rescan is needed because a match can move the counter onto an entry that sits
            // earlier in the list.
            while (czyDodacLini)
            {
                czyDodacLini = false;
                for (i = 0; i < ListaKomentarzy.Count; i++)
                {
                    if (nrZapisywanejLini == ListaKomentarzy[i].nrLini)
                    {
                        f.WriteLine(ListaKomentarzy[i].Komentarz);
                        nrZapisywanejLini++;
                        czyDodacLini = true;
                    }
                        
                }
            }
            return nrZapisywanejLini;
        }

        private void ZapiszDoZbioruTxt(string name)
        {
            int nrLini = 0;
            string linia;
            StreamWriter f = File.CreateText(name);

            nrLini = ZapiszKomentarz(f, nrLini);

            //----------------
            if (SelUnit == SelUnitStopy)
            {
                // A unit line is written only for feet or meters. Any other SelUnit writes none
                // and does not advance the counter.
                f.WriteLine("Unit=Feet");
                nrLini++;
            }
            if (SelUnit == SelUnitMetry)
            {
                f.WriteLine("Unit=Meter");
                nrLini++;
            }
            nrLini = ZapiszKomentarz(f, nrLini);
            //----------------

            if (ZbiorPosiadaPozycjeGPS)
            {
                // The GPS line appears only when the survey has a stored position. Write followed
                // by an empty WriteLine yields one full line.
                linia = "GPS: " + GPSPozycjaGeoToString(PozycjaZbioru);
                f.Write(linia);
                f.WriteLine();
                nrLini++;
                nrLini = ZapiszKomentarz(f, nrLini);

            }
            // The header choice uses the same flags that PomiarDoLiniaTxt uses to decide whether
            // to write dimension columns.
            if (BylyDomiaryWTxt | BylWczytanyPlikDat)
                f.WriteLine(Naglowek);
            else
                f.WriteLine(NaglowekBezDomiarow);
            nrLini++;
            nrLini = ZapiszKomentarz(f, nrLini);


            // Shots are written in array order, up to IloscPomiarow.
            for (int i = 0; i < IloscPomiarow; i++)
            {
                f.WriteLine(PomiarDoLiniaTxt(Pomiary[i]));
                nrLini++;
                nrLini = ZapiszKomentarz(f, nrLini);
            }
            f.Close();
        }

        /// <summary>
        /// Writes a units directive (only for feet or meters), then every shot in order. Shots
        /// flagged Domiar go through DomiarWallsDoLiniaTxt and the rest through PomiarDoLiniaTxt.
        /// No header, GPS line or stored comments are written.
        /// </summary>
        private void ZapiszDoZbioruWalls(string name)
        {

            StreamWriter f = File.CreateText(name);
            if (SelUnit == SelUnitStopy)
                f.WriteLine("#units feet");
            if (SelUnit == SelUnitMetry)
                f.WriteLine("#units meters");
            for (int i = 0; i < IloscPomiarow; i++)
            {
                if (!Pomiary[i].Domiar)
                    f.WriteLine(PomiarDoLiniaTxt(Pomiary[i]));
                else
                    f.WriteLine(DomiarWallsDoLiniaTxt(Pomiary[i]));
            }
            f.Close();
        }

        /// <summary>
        /// Writes a fixed header block with constant survey fields and a column header, then one
        /// line per shot that is not Domiar, converted to feet by PomiarDoLiniaDat. The block is
        /// closed with ZnakKoncaBloku and ZnakKoncaZbioru.
        /// </summary>
        private void ZapiszDoZbioruDat(string name)
        {
            StreamWriter f = File.CreateText(name);
            f.WriteLine("Cave?");
            f.WriteLine("SURVEY NAME: survey1");
            f.WriteLine("SURVEY DATE: 1 1 2008");
            f.WriteLine("SURVEY TEAM:");
            f.WriteLine("CaveSniper & Co.");
            f.WriteLine("DECLINATION:    0.25  FORMAT: DMMDLRUDLADN  CORRECTIONS:  0.00 0.00 0.00");
            f.WriteLine();
            // The column order here matches the field order in PomiarDoLiniaDat.
            f.WriteLine("        FROM           TO   LENGTH  BEARING      INC     LEFT    UP     DOWN   RIGHT    FLAGS  COMMENTS");
            f.WriteLine();
            for (int i = 0; i < IloscPomiarow; i++)
            {
                // Domiar shots are left out of this format.
                if (!Pomiary[i].Domiar)
                    f.WriteLine(PomiarDoLiniaDat(Pomiary[i]));
            }
            f.WriteLine(ZnakKoncaBloku);
            f.WriteLine(ZnakKoncaZbioru);
            f.Close();
        }

        /// <summary>
        /// Writes a track file of geographic positions in three passes. The first follows the main
        /// chain forward from PozycjaZbioru. The second follows forward branches from any station
        /// whose position is already known. The third goes backward from the end for shots whose To
        /// position is known. Positions are stored per station index in Pozycje (a null P means not
        /// yet computed), and CzyZapisano marks each shot already written so later passes skip it.
        /// Each step computes the next position from the previous one with PrzeliczPozycje or
        /// PrzeliczPozycjeWstecz.
        /// </summary>
        private void ZapiszDoZbioruPlt(string name)
        {

            int i, k, n;
            StreamWriter f = File.CreateText(name);
            tGPSPozycjaGeo p;
            bool koniec = false;
            string to;
            bool break_loop;
            // tablica wyliczony pozycji
            tGPSPozycjaGeo[] Pozycje = new tGPSPozycjaGeo[Punkty.Length];
            // tablica informuje czy zapisano wspolrzedne punktu poczatkowego
            bool[] CzyZapisano = new bool[Pomiary.Length];

            // Fixed header: datum WGS 84, altitude in feet, then the track settings lines.
            f.WriteLine("OziExplorer Track Point File Version 2.0");
            f.WriteLine("WGS 84");
            f.WriteLine("Altitude is in Feet");
            f.WriteLine("Reserved 3");
            f.WriteLine("0,2,8388736,New Road 1               ,0");
            f.WriteLine("50");

            // The walk starts at the survey's stored position, which is kept as station 0.
            p = PozycjaZbioru;

            f.WriteLine(GPSPozycjaGeoToOziString(p,false));
            // New Position and Distance objects are stored, so later reassignments of p leave the
            // stored entry as it was.
            Pozycje[0].P = new Position(p.P);
            Pozycje[0].D = new Distance(p.D.Value, DistanceUnit.Meters);

            // znajdujemy pierwszy pomiar ktory nie wychodzi ze stacji, 
            // zapisujemy wspolrzedne tego punktu
            // zapisujemy i idziemy dalej, szukajac od -> do .XX:XX, nastepnie do innego 
            // pomiaru gdzie to = nastepnemu ->to

            for (i = 0; i < Pomiary.Length; i++)
                if ((Pomiary[i].To.IndexOf(".") < 0) & (Pomiary[i].To.IndexOf(":") < 0)) // nie wychodzi ze stacji
                    break;
            // If every shot's To contains "." or ":", the main-chain pass is skipped.
            if (i >= Pomiary.Length)
                koniec = true;

            while (!koniec)
            {
                if (!koniec)
                {
                    // obliczamy wsp kolejnego punktu (idziemy do przodu)
                    p = PrzeliczPozycje(p, i);
                    // zapisujemy 
                    f.WriteLine(GPSPozycjaGeoToOziString(p,false));
                    // zapisujemy nr linni
                    k = PunktOnumerze(Pomiary[i].To);
                    // The computed position is stored under the To station's index, so later
                    // passes can start from that station.
                    Pozycje[k].P = new Position(p.P);
                    Pozycje[k].D = new Distance(p.D.Value, DistanceUnit.Meters);
                    CzyZapisano[i] = true;
                    to = Pomiary[i].To;
                    break_loop = false;
                    while (!break_loop & !koniec)
                    {
                        // From here the search moves on from the shot after the current one.
                        i++;
                        //-----------------
                        if (i >= Pomiary.Length)
                        {
                            koniec = true;
                        }
                        else // znajdz pomiar gdzie from = to
                        {
                            // Asks PomiarZnumeremFrom for a shot whose From equals the last To,
                            // given the current index. A negative result ends the main chain.
                            i = PomiarZnumeremFrom(to, i);
                            //----------------
                            if (i >= 0)
                            {
                                // Only a shot whose To has neither "." nor ":" continues the
                                // chain. Any other shot is passed over by the next increment and
                                // the search runs again.
                                if ((Pomiary[i].To.IndexOf(".") < 0) & (Pomiary[i].To.IndexOf(":") < 0))
                                {
                                    break_loop = true;
                                }
                            }
                            else
                                koniec = true;
                        } // else petla
                    } // while do szukania
                    // i wyjscie z while ...
                    // jak pomiar nie wychodzi 
                } // do wyjscia z while
            }

            // Second pass: forward branches. n walks each branch while i keeps its place in the
            // for loop, and shots written in a branch are marked so the for loop skips them.
            for (i = 0; i < Pomiary.Length; i++)
            {
                if (!CzyZapisano[i] & !Pomiary[i].Domiar & !Pomiary[i].Wygas)
                {
                    // A branch can start only from a From station whose position an earlier step
                    // has stored.
                    k = PunktOnumerze(Pomiary[i].From);
                    if (Pozycje[k].P != null) // zapisane "warszatowo"
                    {
                        // zapisz ten pomiar
                        n = i;
                        p = Pozycje[k];
                        // The branch's start point is written with true as the second argument,
                        // and the points that follow with false.
                        f.WriteLine(GPSPozycjaGeoToOziString(p,true));
                        CzyZapisano[n] = true;
                        //------------------
                        koniec = false;
                        // Each step writes the To position, stores it and marks the shot, then
                        // looks for the next unwritten shot leaving that station.
                        while (!koniec)
                        {
                            p = PrzeliczPozycje(p, n);
                            // zapisujemy 
                            f.WriteLine(GPSPozycjaGeoToOziString(p,false));
                            // zapisujemy nr linni
                            k = PunktOnumerze(Pomiary[n].To);
                            Pozycje[k].P = new Position(p.P);
                            Pozycje[k].D = new Distance(p.D.Value, DistanceUnit.Meters);
                            CzyZapisano[n] = true;
                            to = Pomiary[n].To;
                            break_loop = false;

                            while (!break_loop & !koniec)
                            {
                                n++;
                                //-----------------
                                if (n >= Pomiary.Length)
                                {
                                    koniec = true;
                                }
                                else // znajdz pomiar gdzie from = to
                                {
                                    n = PomiarZnumeremFrom(to, n);
                                    //----------------
                                    if (n >= 0)
                                    {
                                        // In branches the written, Domiar and Wygas flags are
                                        // checked when following the chain, not the "."/":" naming
                                        // used on the main chain.
                                        if (!CzyZapisano[n] & !Pomiary[n].Domiar & !Pomiary[n].Wygas)
                                        {
                                            break_loop = true;
                                        }
                                    }
                                    else
                                        koniec = true;
                                } // else petla
                            } // while
                        } // while
                    } // if pozycja
                } // if if , grrr :-)
            } // for

            //---------------------------------------------
            //---------------------------------------------
            for (i = (Pomiary.Length-1); i >=0 ; i--)
            {
                // Third pass: scans from the last shot down and picks shots still unwritten whose
                // To station already has a position, then walks backward, computing From positions
                // with PrzeliczPozycjeWstecz.
                if (!CzyZapisano[i] & !Pomiary[i].Domiar & !Pomiary[i].Wygas)
                {
                    k = PunktOnumerze(Pomiary[i].To);
                    if (Pozycje[k].P != null) // zapisane "warszatowo"
                    {
                        // zapisz ten pomiar
                        n = i;
                        p = Pozycje[k];
                        // zapisz punkt
                        f.WriteLine(GPSPozycjaGeoToOziString(p, true));

                        CzyZapisano[n] = true;
                        //------------------
                        koniec = false;
                        while (!koniec)
                        {
                            // The step runs backward, from the To position to the From position,
                            // and the result is stored under the From station.
                            p = PrzeliczPozycjeWstecz(p, n);
                            // zapisujemy 
                            f.WriteLine(GPSPozycjaGeoToOziString(p, false));
                            // zapisujemy nr linni
                            k = PunktOnumerze(Pomiary[n].From);
                            Pozycje[k].P = new Position(p.P);
                            Pozycje[k].D = new Distance(p.D.Value, DistanceUnit.Meters);
                            CzyZapisano[n] = true;
                            to = Pomiary[n].From;
                            break_loop = false;

                            while (!break_loop & !koniec)
                            {
                                // The search moves downward, asking PomiarZnumeremTo for a shot
                                // ending at the station just reached. A negative result or running
                                // past index 0 ends this branch.
                                n--;
                                //-----------------
                                if (n < 0)
                                {
                                    koniec = true;
                                }
                                else // znajdz pomiar gdzie from = to
                                {
                                    n = PomiarZnumeremTo(to, n);
                                    //----------------
                                    if (n >= 0)
                                    {
                                        if (!CzyZapisano[n] & !Pomiary[n].Domiar & !Pomiary[n].Wygas)
                                        {
                                            break_loop = true;
                                        }
                                    }
                                    else
                                        koniec = true;
                                } // else petla
                            } // while
                        } // while
                    } // if pozycja
                } // if if , grrr :-)
            } // for
            // The file is closed after all three passes, and an exception in any pass leaves it
            // open.
            f.Close();


        }
    }
}
