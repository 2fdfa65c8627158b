/*
 * Loads the interface language from an XML file, converts lengths between metres, feet and the
 * unit a survey file was written in, strips a prefix from the From and To names in Pomiary, and
 * manages one GPS position. The position comes from the GeoFramework interpreter once
 * Devices.Detect finds a receiver, from a one-line .gps file, or from the manual degree, minute
 * and second boxes. ChwilowaPozycja holds it as plain doubles, and PodstawPosDoPosGeo turns that
 * into AktualnaPozycja, whose altitude is kept in the unit chosen by SelUnit. Every conversion and
 * export branches on SelUnit, so the unit menu handlers convert the held altitude and reload the
 * last survey file when it changes. The language loader needs the XML elements in a fixed order,
 * and the country menu lists the files it can choose from.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using GeoFramework;
using GeoFramework.IO;
using GeoFramework.Gps;
using GeoFramework.Gps.Nmea;
using GeoFramework.Topografix.GpsXsd11;
using System.Xml;




namespace CaveExplorer3
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// A struct with public fields, so an element read out of an array is a copy and edits must
        /// be written back through the array index.
        /// </summary>
        public struct tPomiar
        {
            public string From;
            public string To;
            public float Odleglosc;
            public float Azymut;
            public float Upad;
            public float Lewy;
            public float Prawy;
            public float Gora;
            public float Dol;
            public bool Domiar, Wygas;
            public string Flaga;

            public string FromWithPrefix;
            public string ToWithPrefix;
            public string Komentarz;    
        };

        /// <summary>
        /// Plain form of a position: PodstawPosDoPosGeo reads Szerokosc as latitude and Dlugosc as
        /// longitude in decimal degrees, and Wysokosc as an altitude in the selected unit.
        /// </summary>
        struct tGPSPozycja
        {
            public double Dlugosc;
            public double Szerokosc;
            public double Wysokosc;            
        }

        /// <summary>
        /// P can be null before any position is set, which panelGPS_Paint checks; D is held in the
        /// selected unit, and menuItem19_Click and menuItem20_Click convert it when SelUnit
        /// changes.
        /// </summary>
        struct tGPSPozycjaGeo
        {
            public Position P;
            public Distance D;
        }







        /// <summary>
        /// SelUnit 0 means the display is in meters and 1 means feet. Unknown values behave as feet
        /// here and in UnitsToFeets, and as meters in MetryToUnits.
        /// </summary>
        float FeetsToUnits(float f)
        {
            switch (SelUnit)
            {
                // With metres selected, 10 feet comes back as 10*Stopa; UnitsToFeets does the
                // opposite by dividing by Stopa.
                case SelUnitMetry: // Metry
                    return f*Stopa;
                case SelUnitStopy: // Feety
                    return f;
                default:
                    return f;
            }
        }

        /// <summary>
        /// Turns a metre value into the display unit: unchanged when metres are selected, divided
        /// by Stopa when feet are.
        /// </summary>
        float MetryToUnits(float m)
        {
            switch (SelUnit)
            {
                case SelUnitMetry: // Metry
                    return m;
                case SelUnitStopy: // Feety
                    return m/Stopa;
                default:
                    return m;
            }
        }

        /// <summary>
        /// Turns a display-unit value into feet, as GPSPozycjaGeoToOziString needs: a metre value
        /// is divided by Stopa, a feet value passes through.
        /// </summary>
        float UnitsToFeets(float u)
        {
            switch (SelUnit)
            {
                case SelUnitMetry: // Metry
                    return u/Stopa;
                case SelUnitStopy: // Feety
                    return u;
                default:
                    return u;
            }
        }


        /// <summary>
        /// Converts a value written in the file's unit (FileUnit) into the display unit by choosing
        /// the helper for that file unit; a file in feet shown in metres gives x*Stopa, and an
        /// unknown FileUnit returns x unchanged.
        /// </summary>
        float fUnitsToUnits(float x)
        {
            switch (FileUnit)
            {
                case SelUnitMetry: // Plik w metrach
                    return MetryToUnits(x);
                case SelUnitStopy: // Plik w footach
                    return FeetsToUnits(x);
                default:
                    return x;
            }
        }


        
        
        /// <summary>
        /// Fills the menu, button and grid header texts and the header strings Naglowek and
        /// NaglowekBezDomiarow from the language file named by CountryFileName.
        /// </summary>
        void WczytajJezyk()
        {
            string SeparatorTXT = "\t ";
            XmlTextReader reader = null;

            try
            {
                // A missing file is replaced by English.xml under WorkDir\Country, and
                // CountryFileName keeps that new path afterwards.
                if (!File.Exists(CountryFileName)) { CountryFileName = WorkDir+"\\Country\\English.xml"; }
                reader = new XmlTextReader(CountryFileName);
                // With no resolver the reader loads no external DTD or entities named by the file.
                reader.XmlResolver = null;
                reader.Read();
                // The root element must carry this exact name, or the read throws and the message
                // below is shown.
                reader.ReadStartElement("CaveEplorer");
                // ReadElementString expects the named element to be the next one, so the XML must
                // list the elements in exactly this order. A missing or reordered element throws,
                // and texts already assigned above keep their new values while the rest stay
                // unchanged.
                menuItem1.Text = reader.ReadElementString("MenuPlik");
                menuItem2.Text = reader.ReadElementString("MenuOtworz");
                menuItem14.Text = reader.ReadElementString("MenuDodaj");
                menuItem3.Text = reader.ReadElementString("MenuZapisz");
                menuItem15.Text = reader.ReadElementString("MenuPrefix");
                menuItemDodajPrefiks.Text = reader.ReadElementString("MenuDodajPrefix");
                menuItemUsunPrefix.Text = reader.ReadElementString("MenuUsunPrefix");
                menuItem16.Text = reader.ReadElementString("MenuOProgramie");
                menuItem13.Text = reader.ReadElementString("MenuQuit");
                menuItem4.Text = reader.ReadElementString("MenuWidok");
                menuItem5.Text = reader.ReadElementString("MenuWidokTxt");
                menuItem6.Text = reader.ReadElementString("MenuWidokPlan");
                menuItem7.Text = reader.ReadElementString("MenuWidokSN");
                menuItem8.Text = reader.ReadElementString("MenuWidokWE");
                menuItem9.Text= reader.ReadElementString("MenuWidokBR");
                menuItem21.Text = reader.ReadElementString("MenuStatystyka");
                menuItem12.Text = reader.ReadElementString("MenuSniperWyszukaj");
                menuItem11.Text = reader.ReadElementString("MenuSniperPobierz");
                menuItem22.Text = reader.ReadElementString("MenuSniperWyslij");
                menuItemUstawienia.Text = reader.ReadElementString("MenuUstawienia");
                menuItem18.Text = reader.ReadElementString("MenuCountry");
                menuItem17.Text = reader.ReadElementString("MenuJednostki");
                menuItemGPSPos.Text = reader.ReadElementString("MenuGPS");
                buttonGPSWriteToFile.Text = reader.ReadElementString("GPSWriteToFile");
                buttonGPSReadFromFile.Text = reader.ReadElementString("GPSReadFromFile");
                buttonGetFromGPS.Text = reader.ReadElementString("GetFromGPS");
                buttonGPSClose.Text = reader.ReadElementString("GPSClose");
                strKolOd = reader.ReadElementString("KolOd");
                strKolDo = reader.ReadElementString("KolDo");
                strKolOdleglosc = reader.ReadElementString("KolOdleglosc");
                strKolAzymut = reader.ReadElementString("KolAzymut");
                strKolUpad = reader.ReadElementString("KolUpad");
                strKolLewy = reader.ReadElementString("KolLewy");
                strKolPrawy = reader.ReadElementString("KolPrawy");
                strKolGora = reader.ReadElementString("KolGora");
                strKolDol = reader.ReadElementString("KolDol");
                strKolKomentarz = reader.ReadElementString("KolKomentarz");
                strNieZnaleziono = reader.ReadElementString("NieZnaleziono");
                strPunkt = reader.ReadElementString("Punkt");
                strOdlegloscOd = reader.ReadElementString("OdlegloscOd");
                strGlebokosc = reader.ReadElementString("Glebokosc");
                strKonsultacje = reader.ReadElementString("Konsultacje");
                strWykasujDane = reader.ReadElementString("WykasujDane");
                strWyslanieDanychNiePowiodloSie = reader.ReadElementString("WyslanieDanychNiePowiodloSie");
                strWyslanoDane = reader.ReadElementString("WyslanoDane");
                strIlosc = reader.ReadElementString("Ilosc");
                strIloscPomiarow = reader.ReadElementString("IloscPomiarow");
                strIloscDomiarow = reader.ReadElementString("IloscDomiarow");
                strIloscCiagow = reader.ReadElementString("IloscCiagow");
                strIloscwCiaguGlownym = reader.ReadElementString("IloscwCiaguGlownym");


                // A missing table style or column stops the remaining header updates silently,
                // without affecting the header strings built below.
                try
                {
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Od"].HeaderText = strKolOd;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Do"].HeaderText = strKolDo;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Odleglosc"].HeaderText = strKolOdleglosc;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Azymut"].HeaderText = strKolAzymut;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Upad"].HeaderText = strKolUpad;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Lewy"].HeaderText = strKolLewy;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Prawy"].HeaderText = strKolPrawy;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Gora"].HeaderText = strKolGora;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Dol"].HeaderText = strKolDol;
                    dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Komentarz"].HeaderText = strKolKomentarz;
                }
                catch
                { }

                // Each column name is followed by a tab and a space, so the line reads like
                // "From\t To\t Distance\t ..." with no separator after the last column.
                Naglowek = strKolOd;
                Naglowek += SeparatorTXT;
                Naglowek += strKolDo;
                Naglowek += SeparatorTXT;
                Naglowek += strKolOdleglosc;
                Naglowek += SeparatorTXT;
                Naglowek += strKolAzymut;
                Naglowek += SeparatorTXT;
                Naglowek += strKolUpad;
                Naglowek += SeparatorTXT;
                Naglowek += strKolLewy;
                Naglowek += SeparatorTXT;
                Naglowek += strKolPrawy;
                Naglowek += SeparatorTXT;
                Naglowek += strKolGora;
                Naglowek += SeparatorTXT;
                Naglowek += strKolDol;
                Naglowek += SeparatorTXT;
                Naglowek += strKolKomentarz;

                // The same header with the Lewy, Prawy, Gora and Dol columns left out.
                NaglowekBezDomiarow = strKolOd;
                NaglowekBezDomiarow += SeparatorTXT;
                NaglowekBezDomiarow += strKolDo;
                NaglowekBezDomiarow += SeparatorTXT;
                NaglowekBezDomiarow += strKolOdleglosc;
                NaglowekBezDomiarow += SeparatorTXT;
                NaglowekBezDomiarow += strKolAzymut;
                NaglowekBezDomiarow += SeparatorTXT;
                NaglowekBezDomiarow += strKolUpad;
                NaglowekBezDomiarow += SeparatorTXT;
                NaglowekBezDomiarow += strKolKomentarz;
            }
            catch
            {
                // Any failure, file or format, lands here; the reader is still closed below.
                MessageBox.Show(CountryFileName + "\nFile not found or corupted");
            }
            // Close the XmlTextReader.
            if (reader != null) { reader.Close(); }
        }

        /// <summary>
        /// Returns the text after the last backslash by collecting characters from the end, so
        /// "C:\App\Country\English.xml" gives "English.xml". A string with no backslash, or an
        /// empty one, runs the index below zero and throws.
        /// </summary>
        string BezSciezki(string s)
        {
            int i;
            string o = "";
            i = s.Length-1;
            
            while (s[i]!='\\')
            {
                o = s[i--] + o;
            }
            return o;
        }


        /// <summary>
        /// Shows a list of the language files found in WorkDir\Country for the user to choose from.
        /// </summary>
        private void menuItem18_Click(object sender, System.EventArgs e) // Country
        {
            int i;


            string[] PlikiXml;

            string s = WorkDir;
            s+="\\Country";
            
            try
            {
                // Any exception from here on, such as a missing Country folder, is swallowed and
                // no panel appears.
                PlikiXml = System.IO.Directory.GetFiles(@s,"*.xml");
                
                ListaPlikowXml.Clear();
                ListaPlikowXmlBezSciezki.Clear();

                // IndexOf checks the whole path, case-sensitively, so "Geo" anywhere in it, folder
                // names included, drops the file.
                for (i = 0; i < PlikiXml.Length; i++)
                    if (PlikiXml[i].IndexOf("Geo") < 0)
                        ListaPlikowXml.Add(@PlikiXml[i]);
                
                // Both lists use the same filter in the same order, so index i names the same file
                // in each; buttonXmlOK_Click depends on this to map the list box selection back to
                // a full path.
                for (i = 0; i < PlikiXml.Length; i++)
                    if (PlikiXml[i].IndexOf("Geo") < 0)
                        ListaPlikowXmlBezSciezki.Add(BezSciezki(PlikiXml[i]));

                // The panel is shown only when at least one file is left after filtering.
                if (ListaPlikowXmlBezSciezki.Count > 0)
                {
                    // Clearing DataSource first makes the list box rebind, since the same list
                    // object is assigned again on each visit.
                    listBoxXml.DataSource = null;
                    listBoxXml.DataSource = ListaPlikowXmlBezSciezki;
                    panelXml.Visible = true;
                    listBoxXml.SelectedIndex = 0;
                    this.Refresh(); 
                }
            }
            catch
            {
            }
        }

        private void listBoxXml_SelectedIndexChanged(object sender, System.EventArgs e)
        {
                     

        }

        private void buttonXmlOK_Click(object sender, System.EventArgs e)
        {
            // The selection index is looked up in the full-path list, which lines up with the
            // names shown.
            CountryFileName = Convert.ToString(ListaPlikowXml[listBoxXml.SelectedIndex]);
            
            panelXml.Visible = false;
            // The new language is applied at once and then stored with the configuration.
            WczytajJezyk();
            SaveKonfig();


        }

        private void menuItemDodajPrefiks_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The prefix panel opens only when Pomiary has entries; an exception here, such as
                // Pomiary being null, is swallowed.
                if (Pomiary.Length > 0)
                {
                    panelPrefix.Visible = true;
                    this.Refresh();
                }
            }
            catch
            {
                 
            }
        }

        /// <summary>
        /// True for the digits and for '-', '+' and '.', so Cyfra('7') and Cyfra('.') are true
        /// while Cyfra('e') and Cyfra(',') are false.
        /// </summary>
        bool Cyfra(char c)
        {
            if ((c=='0')|(c=='1')|(c=='2')|(c=='3')|(c=='4')|(c=='5')|(c=='6')|(c=='7')|(c=='8')|(c=='9')|(c=='0')|(c=='-')|(c=='+')|(c=='.'))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Drops as many leading characters as Prefiks has, without checking that s starts with it.
        /// With a two-character prefix "AB12" gives "12", and a string no longer than the prefix
        /// gives "".
        /// </summary>
        string BezPrefixu(string s)
        {
            string x="";
            int i;
            for (i = Prefiks.Length; i < s.Length; i++)
                x+=s[i];
            return x;
        }

        /// <summary>
        /// Strips the prefix from the From and To names of every entry, then rebuilds the loaded
        /// data from those names.
        /// </summary>
        private void menuItemUsunPrefix_Click(object sender, System.EventArgs e)
        {
            try
            {

                if (Pomiary.Length > 0)
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    int i;

                    for (i = 0; i < Pomiary.Length;i++ )
                        Pomiary[i].From = BezPrefixu(Pomiary[i].From);

                    for (i = 0; i < Pomiary.Length; i++)
                        Pomiary[i].To = BezPrefixu(Pomiary[i].To);
                    

                    // The stripped entries are written to the temporary file and loaded back, so
                    // everything WczytajZbior builds comes from the new names.
                    ZapiszDoZbioruTxt(TempName);
                    WczytajZbior(TempName, false);

                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

                    Widok = ViewTxt; 
                    
                    this.Refresh();
                }
            }
            catch
            {
                // The cursor is reset here too, because an exception skips the reset above.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                MessageBox.Show(strNieWlasciwaPostacDanych);
            }
        }

        private void menuItemGPS_Click(object sender, System.EventArgs e)
        {
            panelGPS.Visible=true;
        }

        /// <summary>
        /// Called by every interpreter event handler: counts the satellites with a fix, shows that
        /// count and the horizontal position error, and repaints the panel so the boxes show the
        /// latest position.
        /// </summary>
        void ZmianaIlosciSatelitow()
        {
            int i;
              
            int IloscSatelitow=0;
            for (i = 0; i < Interpreter.Satellites.Count; i++)
            {
                if (Interpreter.Satellites[i].IsFixed)
                    IloscSatelitow++;
            }
            
            labelIloscSatelitowValue.Text = IloscSatelitow.ToString();
            Dokladnosc.Text=Interpreter.HorizontalPositionError.ToString("F",GPSCI1);
            panelGPS.Refresh();
        }


        private void Interpreter_PositionChanged(object sender, GeoFramework.PositionEventArgs e)
        {

            // A position from the receiver replaces any manual entry, which is why
            // BylaEdycjaPozycji is cleared.
            AktualnaPozycja.P = e.Position;
            labelSourceValue.Text = strZrodloPozycjiGPS;
            ZmianaIlosciSatelitow();            
            BylaEdycjaPozycji=false;
        }

        private void Interpreter_AltitudeChanged(object sender, GeoFramework.DistanceEventArgs e)
        {
            // The altitude is kept in the selected unit, like every height that is added to it.
            AktualnaPozycja.D = SelUnit == SelUnitStopy ? e.Distance.ToFeet() : e.Distance.ToMeters();
            ZmianaIlosciSatelitow();            
            BylaEdycjaPozycji = false;
        }

        private void Interpreter_SatelliteFixLost(object sender, SatelliteEventArgs e)
        {
            ZmianaIlosciSatelitow();
        }

        private void Interpreter_SatelliteFixObtained(object sender, SatelliteEventArgs e)
        {
            ZmianaIlosciSatelitow();
        }

        private void Devices_DeviceDetectionStarted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Each detection event gives the interpreter a new GpsStream and starts it;
        /// buttonGPSClose_Click stops it again.
        /// </summary>
        private void Devices_DeviceDetected(object sender, DeviceEventArgs e)
        {
            

            Interpreter.BaseStream = new GpsStream();
            Interpreter.Start();
            
            
        }

        private void Devices_DeviceDetectionAttempted(object sender, DeviceEventArgs e)
        {

        }

        private void Devices_DeviceDetectionCompleted(object sender, EventArgs e)
        {

        }

        private void Devices_DeviceDetectionExceptionOccurred(object sender, ExceptionEventArgs e)
        {

        }

        private void Devices_DeviceFailure(object sender, DeviceEventArgs e)
        {

        }

        private void buttonGPSClose_Click(object sender, System.EventArgs e)
        {
            // Stopping the interpreter ends the position and satellite events until the next
            // detection.
            panelGPS.Visible=false;
            Interpreter.Stop();
        }




        /// <summary>
        /// Builds the library position from the plain one. Wysokosc is read as being in the
        /// selected unit, and any unit other than feet counts as metres.
        /// </summary>
        tGPSPozycjaGeo PodstawPosDoPosGeo(tGPSPozycja Pos)
        {
            tGPSPozycjaGeo o;

            o.P = new Position(new Latitude(Pos.Szerokosc), new Longitude(Pos.Dlugosc));

            if (SelUnit == SelUnitMetry)
                o.D = new Distance(Pos.Wysokosc, DistanceUnit.Meters);
            else if (SelUnit == SelUnitStopy)
                o.D = new Distance(Pos.Wysokosc, DistanceUnit.Feet);
            else
                o.D = new Distance(Pos.Wysokosc, DistanceUnit.Meters);

            return o;
        }

        private void buttonGPSWriteToFile_Click(object sender, System.EventArgs e)
        {
            // Writes one line of the form "GPS <longitude> <latitude> <altitude> Meter", longitude
            // first, which is the layout LiniaToGPSPozycja reads back.
            saveFileDialog1.Filter = "Position files (*.gps)|*.gps";
            
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                StreamWriter SW;
                SW = File.CreateText(saveFileDialog1.FileName);
                SW.Write("GPS ");
                // The "F" format takes its number of decimals from GPSCI, so that setting decides
                // the precision saved.
                SW.Write(AktualnaPozycja.P.Longitude.DecimalDegrees.ToString("F",GPSCI));
                SW.Write(" ");
                SW.Write(AktualnaPozycja.P.Latitude.DecimalDegrees.ToString("F", GPSCI));
                SW.Write(" ");
                // D is held in the selected unit, so the unit word written next matches the value;
                // for any other SelUnit no unit word and no line end are written.
                SW.Write(AktualnaPozycja.D.Value.ToString("F",GPSCI));

                if (SelUnit == SelUnitMetry) SW.WriteLine(" Meter");
                if (SelUnit == SelUnitStopy) SW.WriteLine(" Feet");


                SW.Close();
            }

        }

        private void buttonGetFromGPS_Click(object sender, System.EventArgs e)
        {
            // Starts a device search; Devices_DeviceDetected then starts the interpreter.
            Devices.Detect();
        }

        /// <summary>
        /// Parses a line written by buttonGPSWriteToFile_Click: the first element is skipped, then
        /// longitude, latitude and altitude follow, each parsed with GPSCI's number format.
        /// </summary>
        tGPSPozycja LiniaToGPSPozycja(string s)
        {
            tElement el;
            tGPSPozycja gp;
            el = dajElement(s, 0);
            el = dajElement(s, el.IndexKonca + 1);
            gp.Dlugosc = Convert.ToDouble(el.s, GPSCI.NumberFormat);
            el = dajElement(s, el.IndexKonca + 1);
            gp.Szerokosc = Convert.ToDouble(el.s, GPSCI.NumberFormat);
            el = dajElement(s, el.IndexKonca + 1);
            float Wysokosc = Convert.ToSingle(el.s, GPSCI.NumberFormat);
            // The altitude is turned from the file's unit into the selected one, so "GPS 19.95
            // 50.05 120.00 Meter" read with feet selected gives 120/Stopa. A line without a unit
            // word keeps the number as written.
            if (s.IndexOf("Meter") > 0)
                Wysokosc = MetryToUnits(Wysokosc);
            if (s.IndexOf("Feet") > 0)
                Wysokosc = FeetsToUnits(Wysokosc);
            gp.Wysokosc = Wysokosc;
            

            return gp;
        }


        /// <summary>
        /// Gives "longitude , latitude , altitude" with the altitude in the selected unit; for any
        /// other SelUnit the text ends after the second comma.
        /// </summary>
        string GPSPozycjaGeoToString(tGPSPozycjaGeo Pos)
        {
            string s;
            s = Pos.P.Longitude.DecimalDegrees.ToString("F",GPSCI);
            s +=" , ";
            s += Pos.P.Latitude.DecimalDegrees.ToString("F", GPSCI);
            s +=" , ";
            if (SelUnit == SelUnitMetry)
                s += Pos.D.ToMeters().Value.ToString("F", GPSCI);
            if (SelUnit == SelUnitStopy)
                s += Pos.D.ToFeet().Value.ToString("F", GPSCI);
            return s;
        }

        string GPSPozycjaGeoToStringKml(tGPSPozycjaGeo Pos)
        {
            string s;
            s = Pos.P.Longitude.DecimalDegrees.ToString("F", GPSCI);
            s += " , ";
            s += Pos.P.Latitude.DecimalDegrees.ToString("F", GPSCI);
            s += " , ";
            // The KML string always gives the altitude in metres, whatever unit is selected.
            s += Pos.D.ToMeters().Value.ToString("F", GPSCI);
            return s;
        }

        // Wygas - jesli TRUE to wygaszenie punktu w Oziplot
        string GPSPozycjaGeoToOziString(tGPSPozycjaGeo Pos, bool Wygas)
        {
            string s;

            // Latitude comes before longitude here, then the 1 or 0 flag from Wygas, then the
            // altitude in feet. UnitsToFeets assumes D holds the selected unit, so with metres
            // selected 100 becomes 100/Stopa.
            s = Pos.P.Latitude.DecimalDegrees.ToString("F", GPSCI);  // na odwrot
            s +=", ";
            s += Pos.P.Longitude.DecimalDegrees.ToString("F", GPSCI);
            if (Wygas)
                s +=", 1, ";
            else
                s +=", 0, ";
            s += UnitsToFeets(Convert.ToSingle(Pos.D.Value)).ToString("F",GPSCI);
            return s;
        }



        private void buttonGPSReadFromFile_Click(object sender, System.EventArgs e)
        {
            string s;
            StreamReader SR=null;
            // Only the first line of the chosen file is read.
            openFileDialog1.Filter = "Position files (*.gps)|*.gps";
            openFileDialog1.InitialDirectory = "\\";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                SR = new StreamReader(openFileDialog1.FileName);
                s = SR.ReadLine();
                tGPSPozycja gp;
                // A line that does not parse shows the message and keeps the position.
                try
                {
                    gp = LiniaToGPSPozycja(s);
                }
                catch
                {
                    SR.Close();
                    MessageBox.Show(strNieWlasciwaPostacDanych);
                    return;
                }
                SR.Close();
                // Both forms of the position are replaced, so later manual edits in
                // textBox_LostFocus start from the loaded values.
                this.ChwilowaPozycja = gp;
                this.AktualnaPozycja = PodstawPosDoPosGeo(gp);

                labelSourceValue.Text = strZrodloPozycjiFile;
                panelGPS.Refresh();
                // A loaded position replaces any manual entry, just as a receiver position does.
                BylaEdycjaPozycji = false;
            }
        }

        private void panelGPS_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // With no position yet, every box shows zero instead.
            if (AktualnaPozycja.P != null)
            {
                // The flag stays raised while the boxes are written, so textBox_LostFocus, which
                // checks it, does not rebuild the position from them meanwhile.
                BlokadaZmianBoxowGPS = true;
                // Hours here is the whole degrees, shown with GPSCI0; seconds use GPSCI2.
                textBoxSzerokoscStopnie.Text = AktualnaPozycja.P.Latitude.Hours.ToString("F",GPSCI0);
                textBoxSzerokoscMinuty.Text = AktualnaPozycja.P.Latitude.Minutes.ToString("F", GPSCI0);
                textBoxSzerokoscSekundy.Text = AktualnaPozycja.P.Latitude.Seconds.ToString("F", GPSCI2);

                textBoxDlugoscStopnie.Text = AktualnaPozycja.P.Longitude.Hours.ToString("F",GPSCI0);
                textBoxDlugoscMinuty.Text = AktualnaPozycja.P.Longitude.Minutes.ToString("F",GPSCI0);
                textBoxDlugoscSekundy.Text = AktualnaPozycja.P.Longitude.Seconds.ToString("F",GPSCI2);

                // The altitude is shown in the selected unit with its label; for any other SelUnit
                // the box and label keep their earlier text.
                if (SelUnit == SelUnitMetry)
                {
                    textBoxWysokosc.Text = AktualnaPozycja.D.ToMeters().Value.ToString(GPSCI);
                    labelWysokoscJednostki.Text = "m";
                }
                if (SelUnit == SelUnitStopy)
                {
                    textBoxWysokosc.Text = AktualnaPozycja.D.ToFeet().Value.ToString(GPSCI);
                    labelWysokoscJednostki.Text = "ft";
                }

                BlokadaZmianBoxowGPS = false; // Niestety nie ma zdarzen dla wsp. geo.
            }
            else
            {
                textBoxSzerokoscStopnie.Text = "0";
                textBoxSzerokoscMinuty.Text = "0";
                textBoxSzerokoscSekundy.Text = "0.0";
                textBoxDlugoscStopnie.Text = "0";
                textBoxDlugoscMinuty.Text = "0";
                textBoxDlugoscSekundy.Text = "0.0";
                textBoxWysokosc.Text = "0";
                if (SelUnit == SelUnitMetry)
                {
                    labelWysokoscJednostki.Text = "m";
                }
                if (SelUnit == SelUnitStopy)
                {
                    labelWysokoscJednostki.Text = "ft";
                }

            }


        }

        /// <summary>
        /// Accepts the shown position as the survey file's position and closes the panel.
        /// </summary>
        private void buttonGPSOK_Click(object sender, System.EventArgs e)
        {
            // The position is copied before buttonGPSClose_Click stops the interpreter, so a late
            // event cannot change what is stored.
            this.PozycjaZbioru = this.AktualnaPozycja;
            
            buttonGPSClose_Click(sender, e);
            
            this.ZbiorPosiadaPozycjeGPS = true;
        }

        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The interpreter is disposed first, then the serial port is closed only if it is
            // open.
            this.Interpreter.Dispose();

            if (serialPort1.IsOpen)
            {
                serialPort1.Close();
            }


        }

        /// <summary>
        /// Rebuilds the position from the manual entry boxes. Degrees, minutes and seconds are
        /// summed into decimal degrees, so 50° 30' 36" becomes 50 + 30/60 + 36/3600 = 50.51. A minus
        /// in any of the three boxes makes the minutes and seconds negative too, so -50° 30' 36"
        /// becomes -50.51 and 0° -30' 0" becomes -0.5. If any box fails to parse, the message is
        /// shown and the earlier position is kept.
        /// </summary>
        private void textBox_LostFocus(object sender, System.EventArgs e)
        { 
            try
            {                
                // ChwilowaPozycja is written field by field, so a box that fails to parse partway
                // leaves it partly updated, while AktualnaPozycja, set only at the end, keeps its
                // earlier value.
                if (!BlokadaZmianBoxowGPS)
                {
                    this.ChwilowaPozycja.Szerokosc = Convert.ToDouble(textBoxSzerokoscStopnie.Text, GPSCI.NumberFormat);
                    double Znak = (textBoxSzerokoscStopnie.Text + textBoxSzerokoscMinuty.Text + textBoxSzerokoscSekundy.Text).Contains("-") ? -1.0 : 1.0;
                    ChwilowaPozycja.Szerokosc += Znak * Math.Abs(Convert.ToDouble(textBoxSzerokoscMinuty.Text, GPSCI.NumberFormat)) / 60.0;
                    ChwilowaPozycja.Szerokosc += Znak * Math.Abs(Convert.ToDouble(textBoxSzerokoscSekundy.Text, GPSCI.NumberFormat)) / 3600.0;

                    ChwilowaPozycja.Dlugosc = Convert.ToDouble(textBoxDlugoscStopnie.Text, GPSCI.NumberFormat);
                    Znak = (textBoxDlugoscStopnie.Text + textBoxDlugoscMinuty.Text + textBoxDlugoscSekundy.Text).Contains("-") ? -1.0 : 1.0;
                    ChwilowaPozycja.Dlugosc += Znak * Math.Abs(Convert.ToDouble(textBoxDlugoscMinuty.Text, GPSCI.NumberFormat)) / 60.0;
                    ChwilowaPozycja.Dlugosc += Znak * Math.Abs(Convert.ToDouble(textBoxDlugoscSekundy.Text, GPSCI.NumberFormat)) / 3600.0;

                    // The altitude box is read as a value in the selected unit, the unit
                    // PodstawPosDoPosGeo then applies.
                    ChwilowaPozycja.Wysokosc = Convert.ToDouble(textBoxWysokosc.Text, GPSCI.NumberFormat);


                    
                    // Marks the position as edited by hand; a later receiver event or file load
                    // clears this again.
                    BylaEdycjaPozycji = true;
                    
                    AktualnaPozycja = PodstawPosDoPosGeo(ChwilowaPozycja);
                }

            }
            catch
            {
                MessageBox.Show(strNieWlasciwaPostacDanych);
            }
        }

        private void Form1_Resize(object sender, System.EventArgs e)
        {
            // Only a change of width recreates the drawing surface and redraws everything through
            // buttonAll_Click; a change of height alone does nothing.
            if (pg != null)
                if (this.Width != LastWidth)
                {
                    pg.Dispose();
                    pg = this.CreateGraphics();
                    LastWidth = this.Width;

                    buttonAll_Click(sender, e);
                }
        }

        private void panelJednostki_GotFocus(object sender, EventArgs e)
        {

        }

        private void menuItem19_Click(object sender, EventArgs e)
        {
            // Switches the display to metres, then reloads the last opened file, if any, and shows
            // its text view.
            SelUnit = SelUnitMetry;
            // The position's altitude goes over to the new unit with the survey.
            AktualnaPozycja.D = AktualnaPozycja.D.ToMeters();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            if (LastFileName != null)
            {
                WczytajZbior(LastFileName, false);
                PodgladTxt_Click(sender, e);
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            // The chosen unit is stored with the configuration.
            SaveKonfig();
        }

        private void menuItem20_Click(object sender, EventArgs e)
        {
            // Switches the display to feet and converts the held altitude to match, mirroring
            // menuItem19_Click.
            SelUnit = SelUnitStopy;
            AktualnaPozycja.D = AktualnaPozycja.D.ToFeet();

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            // The last opened file, if any, is loaded again under the new unit and its text view
            // shown.
            if (LastFileName != null)
            {
                WczytajZbior(LastFileName, false);
                PodgladTxt_Click(sender, e);
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            SaveKonfig();
        }

    }
}
