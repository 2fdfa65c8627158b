/*
 * Part of the main form that handles measurement units, the interface language, station prefixes,
 * the GPS position panel, survey statistics and station-name parsing. WczytajJezyk reads every
 * menu, button and column text from a language XML file in a fixed element order and builds the
 * tab-separated text headers from the column names; the picker opened by menuItem18_Click sets
 * CountryFileName and then calls it. The GPS panel keeps one current position in AktualnaPozycja,
 * with its height in the selected unit, fed by receiver events, by a .gps file or by the
 * coordinate boxes, while ChwilowaPozycja holds the raw degrees last loaded from a file or typed
 * in. BlokadaZmianBoxowGPS keeps repaints of the boxes from being parsed back as edits, and
 * BylaEdycjaPozycji records whether the last change came from the boxes. The unit menu items
 * switch SelUnit, convert that height and reload the survey under the new unit.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using System.IO;

using System.Globalization;

using GeoFramework;
using GeoFramework.Gps;
using GeoFramework.IO;

namespace CaveExplorer3
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
    public partial class Form1 : System.Windows.Forms.Form
    {

        #region "Jednostki"

        /// <summary>
        /// Returns metres in the selected unit: unchanged for SelUnitMetry, divided by Stopa for
        /// SelUnitStopy, and unchanged for any other SelUnit value. LiniaToGPSPozycja and
        /// fUnitsToUnits use it to bring heights and file values into the working unit.
        /// </summary>
        private float MetryToUnits(float m) // Zamiana jednostek z metrów
        {
            switch (SelUnit)
            {
                case SelUnitMetry: return m;
                case SelUnitStopy: return m / Stopa;
                default: return m;
            }
        }
        /// <summary>
        /// Works in the opposite direction for output: a value in the selected unit becomes feet by
        /// dividing metres by Stopa, the same factor MetryToUnits uses, while feet and unknown
        /// units pass through. GPSPozycjaGeoToOziString relies on it because that line always
        /// carries feet.
        /// </summary>
        private float UnitsToFeets(float u) // Zamiana jednostek na stopy
        {
            switch (SelUnit)
            {
                case SelUnitMetry: return u / Stopa;
                case SelUnitStopy: return u;
                default: return u;
            }
        }
        /// <summary>
        /// Brings a value stored in the file's unit (FileUnit) into the selected unit: metres go
        /// through MetryToUnits and feet through FeetsToUnits, so when both units are equal the
        /// value comes back unchanged; an unknown FileUnit returns x as is.
        /// </summary>
        private float fUnitsToUnits(float x) // Zamiana jednostek wyświetlanych na jednostki roboczne zapamiętane na dysku
        {
            switch (FileUnit)
            {
                case SelUnitMetry: return MetryToUnits(x);
                case SelUnitStopy: return FeetsToUnits(x);
                default: return x;
            }
        }
        #endregion "Jednostki"

        #region "Obsługa języków"

        private void WczytajJezyk() //Wczytuje plik z językiem
        {
            // Columns in the text headers built below are joined by a tab followed by a space, so
            // both characters sit between each pair of names.
            string SeparatorTXT = "\t "; // HTAB i Spacja
            XmlTextReader Jezyk = null;
            try
            {
                // A missing language file falls back to English.xml in the Country folder under
                // WorkDir, and CountryFileName itself is overwritten with that path.
                if (!File.Exists(CountryFileName)) CountryFileName = WorkDir + "\\Country\\English.xml";
                Jezyk = new XmlTextReader(CountryFileName);
                Jezyk.Read();
                // ReadStartElement requires the root element to carry exactly this name. Each
                // ReadElementString after it consumes the next element and throws if the name
                // differs, so the XML must list every element in exactly this order. A missing or
                // reordered element stops the load at that point, leaving earlier texts set and
                // later ones unchanged.
                Jezyk.ReadStartElement("CaveEplorer");
                menuItem1.Text = Jezyk.ReadElementString("MenuPlik");
                menuItem2.Text = Jezyk.ReadElementString("MenuOtworz");
                menuItem14.Text = Jezyk.ReadElementString("MenuDodaj");
                menuItem3.Text = Jezyk.ReadElementString("MenuZapisz");
                menuItem15.Text = Jezyk.ReadElementString("MenuPrefix");
                menuItemDodajPrefiks.Text = Jezyk.ReadElementString("MenuDodajPrefix");
                menuItemUsunPrefix.Text = Jezyk.ReadElementString("MenuUsunPrefix");
                menuItem16.Text = Jezyk.ReadElementString("MenuOProgramie");
                menuItem13.Text = Jezyk.ReadElementString("MenuQuit");
                menuItem4.Text = Jezyk.ReadElementString("MenuWidok");
                menuItem5.Text = Jezyk.ReadElementString("MenuWidokTxt");
                menuItem6.Text = Jezyk.ReadElementString("MenuWidokPlan");
                menuItem7.Text = Jezyk.ReadElementString("MenuWidokSN");
                menuItem8.Text = Jezyk.ReadElementString("MenuWidokWE");
                menuItem9.Text = Jezyk.ReadElementString("MenuWidokBR");
                menuItem21.Text = Jezyk.ReadElementString("MenuStatystyka");
                menuItem12.Text = Jezyk.ReadElementString("MenuSniperWyszukaj");
                menuItem11.Text = Jezyk.ReadElementString("MenuSniperPobierz");
                menuItem22.Text = Jezyk.ReadElementString("MenuSniperWyslij");
                menuItemUstawienia.Text = Jezyk.ReadElementString("MenuUstawienia");
                menuItem18.Text = Jezyk.ReadElementString("MenuCountry");
                menuItem17.Text = Jezyk.ReadElementString("MenuJednostki");
                menuItemGPSPos.Text = Jezyk.ReadElementString("MenuGPS");
                buttonGPSWriteToFile.Text = Jezyk.ReadElementString("GPSWriteToFile");
                buttonGPSReadFromFile.Text = Jezyk.ReadElementString("GPSReadFromFile");
                buttonGetFromGPS.Text = Jezyk.ReadElementString("GetFromGPS");
                buttonGPSClose.Text = Jezyk.ReadElementString("GPSClose");
                // From here the texts go into string fields instead of controls; they feed the
                // grid headers and text headers built below and messages shown elsewhere.
                strKolOd = Jezyk.ReadElementString("KolOd");
                strKolDo = Jezyk.ReadElementString("KolDo");
                strKolOdleglosc = Jezyk.ReadElementString("KolOdleglosc");
                strKolAzymut = Jezyk.ReadElementString("KolAzymut");
                strKolUpad = Jezyk.ReadElementString("KolUpad");
                strKolLewy = Jezyk.ReadElementString("KolLewy");
                strKolPrawy = Jezyk.ReadElementString("KolPrawy");
                strKolGora = Jezyk.ReadElementString("KolGora");
                strKolDol = Jezyk.ReadElementString("KolDol");
                strKolKomentarz = Jezyk.ReadElementString("KolKomentarz");
                strNieZnaleziono = Jezyk.ReadElementString("NieZnaleziono");
                strPunkt = Jezyk.ReadElementString("Punkt");
                strOdlegloscOd = Jezyk.ReadElementString("OdlegloscOd");
                strGlebokosc = Jezyk.ReadElementString("Glebokosc");
                strKonsultacje = Jezyk.ReadElementString("Konsultacje");
                strWykasujDane = Jezyk.ReadElementString("WykasujDane");
                strWyslanieDanychNiePowiodloSie = Jezyk.ReadElementString("WyslanieDanychNiePowiodloSie");
                strWyslanoDane = Jezyk.ReadElementString("WyslanoDane");
                strIlosc = Jezyk.ReadElementString("Ilosc");
                strIloscPomiarow = Jezyk.ReadElementString("IloscPomiarow");
                strIloscDomiarow = Jezyk.ReadElementString("IloscDomiarow");
                strIloscCiagow = Jezyk.ReadElementString("IloscCiagow");
                strIloscwCiaguGlownym = Jezyk.ReadElementString("IloscwCiaguGlownym");

                // The grid headers are guarded separately: if the "Pomiary" table style or a named
                // column is absent, the exception is swallowed, headers set before it stay, and
                // the load goes on to build the text headers.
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
                catch { }
                
                // Naglowek holds all ten column names in grid order, each pair joined by
                // SeparatorTXT, so names A and B give "A\t B".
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

                // NaglowekBezDomiarow keeps From, To, distance, azimuth, dip and comment, leaving
                // out strKolLewy, strKolPrawy, strKolGora and strKolDol.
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
                // Reached when the file cannot be opened or an element is missing or out of order;
                // the form keeps whatever texts were set before the failure.
                MessageBox.Show(CountryFileName + "\nFile not found or corupted");
            }

            // Closing sits outside the try so the reader is released after both success and
            // failure; it stays null only when the constructor itself threw.
            if (Jezyk != null) Jezyk.Close();
        }

        /// <summary>
        /// Returns the part of s after its last backslash by copying characters from the end until
        /// one is hit, so "\Country\English.xml" gives "English.xml". s must contain a backslash;
        /// with none, the index runs below zero and the read throws.
        /// </summary>
        private string BezSciezki(string s) //Okraja s z lewej o element tablicy <\\>
        {
            int i;
            string t = "";
            i = s.Length - 1;
            while (s[i] != '\\') t = s[i--] + t;
            return t;
        }

        /// <summary>
        /// Fills the language picker from the *.xml files in WorkDir\Country.
        /// </summary>
        private void menuItem18_Click(object sender, System.EventArgs e)
        {
            int i;
            String[] PlikiXml;
            String ParentDir = WorkDir;
            ParentDir += @"\Country";
            try
            {
                PlikiXml = Directory.GetFiles(ParentDir, "*.xml");
                ListaPlikowXml.Clear();
                ListaPlikowXmlBezSciezki.Clear();
                // Files whose full path contains "Geo" are skipped. Both lists are filtered by the
                // same test over the same array, so entry n of the display list and entry n of
                // ListaPlikowXml name the same file; buttonXmlOK_Click depends on that to turn the
                // selected index into a full path.
                for (i = 0; i < PlikiXml.Length; i++) if (PlikiXml[i].IndexOf("Geo") < 0) ListaPlikowXml.Add(PlikiXml[i]);
                for (i = 0; i < PlikiXml.Length; i++) if (PlikiXml[i].IndexOf("Geo") < 0) ListaPlikowXmlBezSciezki.Add(BezSciezki(PlikiXml[i]));

                // With no matching files the panel is not shown; a missing folder throws in
                // GetFiles and the empty catch likewise leaves the panel hidden.
                if (ListaPlikowXmlBezSciezki.Count > 0)
                {
                    // Clearing DataSource first makes the list box rebind, since the same list
                    // object is assigned again on every call after its contents changed.
                    listBoxXml.DataSource = null;
                    listBoxXml.DataSource = ListaPlikowXmlBezSciezki;
                    panelXml.Visible = true;
                    listBoxXml.SelectedIndex = 0;
                    Refresh();
                }
            }
            catch
            {
            }
        }
        #endregion "Obsługa języków"

        private void listBoxXml_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            ;
        }

        /// <summary>
        /// Takes the full path at the selected index of the parallel list, hides the picker and
        /// loads the texts; loading comes before SaveKonfig so the configuration is written with
        /// the new CountryFileName.
        /// </summary>
        private void buttonXmlOK_Click(object sender, System.EventArgs e)
        {
            CountryFileName = Convert.ToString(ListaPlikowXml[listBoxXml.SelectedIndex]);
            panelXml.Visible = false;
            WczytajJezyk();
            SaveKonfig();
        }
        #region "Dodawanie | Usuwanie  Prefiksu"
        /// <summary>
        /// Opens the prefix panel only when measurements exist; with Pomiary null the length check
        /// throws and the empty catch leaves the panel hidden.
        /// </summary>
        private void menuItemDodajPrefiks_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (Pomiary.Length > 0)
                {
                    panelPrefix.Visible = true;
                    Refresh();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// True for a decimal digit or one of '-', '+' and '.'. The statistics apply it to the
        /// character right after the prefix to tell stations whose names begin with a number from
        /// lettered ones.
        /// </summary>
        private bool Cyfra(char c)
        {
            if (c == '0' || c == '1' || c == '2' || c == '3' || c == '4' || c == '5' || c == '6' || c == '7' || c == '8' || c == '9' || c == '0' || c == '-' || c == '+' || c == '.') return true; else return false;
        }
        /// <summary>
        /// Drops the first Prefiks.Length characters without checking that they match Prefiks: with
        /// Prefiks "K", both "K12" and "A12" become "12", and a string no longer than the prefix
        /// gives an empty string.
        /// </summary>
        private String BezPrefixu(String s)
        {
            int i = 0;
            String Wynik = "";
            for (i = Prefiks.Length; i < s.Length; i++) Wynik += s[i];
            return Wynik;
        }
        /// <summary>
        /// Strips the prefix from every From and then every To station, then writes the survey to
        /// TempName and reads it back, so data derived on load is rebuilt from the new names before
        /// the text view is shown.
        /// </summary>
        private void menuItemUsunPrefix_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (!(Pomiary.Length <= 0))
                {
                    Cursor.Current = Cursors.WaitCursor;
                    for (int i = 0; i < Pomiary.Length; i++)
                    {
                        Pomiary[i].From = BezPrefixu(Pomiary[i].From);
                    }
                    for (int i = 0; i < Pomiary.Length; i++)
                    {
                        Pomiary[i].To = BezPrefixu(Pomiary[i].To);
                    }
                    ZapiszDoZbioruTxt(TempName);
                    WczytajZbior(TempName, false);
                    Cursor.Current = Cursors.Default;
                    Widok = ViewTxt;
                    Refresh();
                }
            }
            catch
            {
                // The cursor is reset here because an exception skips the reset inside the try;
                // any failure, including a null Pomiary, reports invalid data.
                Cursor.Current = Cursors.Default;
                MessageBox.Show(strNieWlasciwaPostacDanych);
            }
        }
        #endregion "Dodawanie | Usuwanie  Prefiksu"

            #region "GPS"

        /// <summary>
        /// Only shows the panel; the receiver is started by buttonGetFromGPS_Click, not here.
        /// </summary>
        private void menuItemGPS_Click(object sender, EventArgs e)
        {
            panelGPS.Visible = true;
        }

        /// <summary>
        /// Counts only satellites whose IsFixed is set, not every satellite the interpreter tracks,
        /// and shows that count with the horizontal error formatted through GPSCI1. Each receiver
        /// handler below calls it so the panel stays current.
        /// </summary>
        private void ZmianaIlosciSatelitow()
        {
            Int32 IloscSatelitow = 0;

            for (int i = 0; i < Interpreter.Satellites.Count; i++)
                if (Interpreter.Satellites[i].IsFixed) IloscSatelitow++;

            labelIloscSatelitowValue.Text = IloscSatelitow.ToString();
            Dokladnosc.Text = Interpreter.HorizontalPositionError.ToString("F", GPSCI1);
            panelGPS.Refresh();
        }

        /// <summary>
        /// Keeps the receiver's position as the current one and marks GPS as its source.
        /// BylaEdycjaPozycji is cleared, so a hand-edited position counts as replaced once fresh
        /// data arrives.
        /// </summary>
        private void Interpreter_PositionChanged(object sender, GeoFramework.PositionEventArgs e)
        {
            // Display the position
            AktualnaPozycja.P = e.Position;
            labelSourceValue.Text = strZrodloPozycjiGPS;

            ZmianaIlosciSatelitow();
            BylaEdycjaPozycji = false;
 
        }

        private void Interpreter_AltitudeChanged(object sender, GeoFramework.DistanceEventArgs e)
        {
            // display the altitude, kept in the selected unit like every height that is added to it
            AktualnaPozycja.D = SelUnit == SelUnitStopy ? e.Distance.ToFeet() : e.Distance.ToMeters();

            ZmianaIlosciSatelitow();
            // As with a position update, a new altitude clears the manual-edit flag.
            BylaEdycjaPozycji = false;

        }

        private void Interpreter_SatelliteFixLost(object sender, GeoFramework.Gps.SatelliteEventArgs e)
        {
            // Handle satillite lost
            ZmianaIlosciSatelitow();
        }

        private void Interpreter_SatelliteFixObtained(object sender, GeoFramework.Gps.SatelliteEventArgs e)
        {
            // Handle satellite found
            ZmianaIlosciSatelitow();
        }



        private void Devices_DeviceDetectionStarted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reached once a device is found: the interpreter gets a new GpsStream as its source and
        /// starts decoding, after which it can raise the position, altitude and satellite events.
        /// </summary>
        private void Devices_DeviceDetected(object sender, DeviceEventArgs e)
        {
            // Open the stream 
            Interpreter.BaseStream = new GeoFramework.IO.GpsStream();            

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

        /// <summary>
        /// Stops the interpreter as well as hiding the panel, so closing ends receiver input;
        /// buttonGPSOK_Click reuses it for the same effect.
        /// </summary>
        private void buttonGPSClose_Click(object sender, EventArgs e)
        {
            panelGPS.Visible = false;
            Interpreter.Stop();
        }

        /// <summary>
        /// Turns a raw position in decimal degrees into a GeoFramework position. The height is
        /// tagged with the unit matching SelUnit, so Pos.Wysokosc must already be in the selected
        /// unit; an unknown SelUnit is treated as metres. Wysokosc 100 with feet selected gives a
        /// Distance of 100 feet.
        /// </summary>
        private tGPSPozycjaGeo PodstawPosDoPosGeo(tGPSPozycja Pos)
        {
            Latitude lat = new Latitude(Pos.Szerokosc);
            Longitude lon = new Longitude(Pos.Dlugosc);
            tGPSPozycjaGeo tp = new tGPSPozycjaGeo();

            tp.P = new GeoFramework.Position(lat, lon);
            if (SelUnit == SelUnitMetry) tp.D = new Distance(Pos.Wysokosc, DistanceUnit.Meters); else
            if (SelUnit == SelUnitStopy) tp.D = new Distance(Pos.Wysokosc, DistanceUnit.Feet); else tp.D = new Distance(Pos.Wysokosc, DistanceUnit.Meters);

            return tp;
        }

        /// <summary>
        /// Writes one line "GPS &lt;longitude&gt; &lt;latitude&gt; &lt;height&gt; &lt;unit&gt;",
        /// longitude first, numbers in GPSCI's "F" format and the height in the selected unit named
        /// by the trailing word; LiniaToGPSPozycja reads the same layout back.
        /// </summary>
        private void buttonGPSWriteToFile_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Filter = "Position files (*.gps)|*.gps";
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                StreamWriter sw = File.CreateText(saveFileDialog1.FileName);
                sw.Write("GPS ");
                sw.Write(AktualnaPozycja.P.Longitude.DecimalDegrees.ToString("F", GPSCI));
                sw.Write(" ");
                sw.Write(AktualnaPozycja.P.Latitude.DecimalDegrees.ToString("F", GPSCI));
                sw.Write(" ");
                sw.Write(AktualnaPozycja.D.Value.ToString("F", GPSCI));
                // With a SelUnit other than SelUnitMetry or SelUnitStopy, no unit word or newline is written.
                if (SelUnit == SelUnitMetry) sw.WriteLine(" Meter");
                if (SelUnit == SelUnitStopy) sw.WriteLine(" Feet");
                sw.Close();
            }
        }

        /// <summary>
        /// Only starts device detection; the receiver starts when a device is reported, in
        /// Devices_DeviceDetected.
        /// </summary>
        private void buttonGetFromGPS_Click(object sender, EventArgs e)
        {
            Devices.Detect();
        }

        /// <summary>
        /// Parses a line in the layout written by buttonGPSWriteToFile. The first element is read
        /// and skipped; each following dajElement call starts one past the end of the previous
        /// element, giving longitude, latitude and height in that order.
        /// </summary>
        private tGPSPozycja LiniaToGPSPozycja(String s)
        {
            tElement e;
            float Wysokosc;
            tGPSPozycja Wynik;
            e = dajElement(s, 0);
            e = dajElement(s, e.IndexKonca + 1);
            Wynik.Dlugosc = Convert.ToDouble(e.s, GPSCI.NumberFormat);
            e = dajElement(s, e.IndexKonca + 1);
            Wynik.Szerokosc = Convert.ToDouble(e.s, GPSCI.NumberFormat);
            e = dajElement(s, e.IndexKonca + 1);
            Wysokosc = Convert.ToSingle(e.s, GPSCI.NumberFormat);
            // The unit word decides the conversion into the selected unit: "Meter" goes through
            // MetryToUnits and "Feet" through FeetsToUnits, so "GPS 20.00 50.00 300.00 Meter" with
            // feet selected yields 300 divided by Stopa. A line with neither word keeps the number
            // as written.
            if (s.IndexOf(@"Meter") > 0) Wysokosc = MetryToUnits(Wysokosc);
            if (s.IndexOf(@"Feet") > 0) Wysokosc = FeetsToUnits(Wysokosc);

            Wynik.Wysokosc = Wysokosc;
            return Wynik;
        }

        /// <summary>
        /// Joins longitude, latitude and height with " , ", the height converted to the selected
        /// unit. With a SelUnit other than metres or feet the height is left out and the string
        /// ends with the separator.
        /// </summary>
        private String GPSPozycjaGeoToString(tGPSPozycjaGeo Pos)
        {
            String Wynik = Pos.P.Longitude.DecimalDegrees.ToString("F", GPSCI);
            Wynik += " , ";
            Wynik += Pos.P.Latitude.DecimalDegrees.ToString("F", GPSCI);
            Wynik += " , ";
            if (SelUnit == SelUnitMetry) Wynik += Pos.D.ToMeters().Value.ToString("F", GPSCI);
            if (SelUnit == SelUnitStopy) Wynik += Pos.D.ToFeet().Value.ToString("F", GPSCI);
            return Wynik;
        }

        /// <summary>
        /// Always writes the height in metres, whatever the selected unit.
        /// </summary>
        private String GPSPozycjaGeoToStringKml(tGPSPozycjaGeo Pos)
        {
            String Wynik = Pos.P.Longitude.DecimalDegrees.ToString("F", GPSCI);
            Wynik += " , ";
            Wynik += Pos.P.Latitude.DecimalDegrees.ToString("F", GPSCI);
            Wynik += " , ";
            Wynik += Pos.D.ToMeters().Value.ToString("F", GPSCI);
            return Wynik;
        }

        /// <summary>
        /// Puts latitude before longitude, then 1 or 0 for Wygas, then the height in feet. D.Value
        /// is passed to UnitsToFeets as a number in the selected unit, which holds while D carries
        /// that unit, as PodstawPosDoPosGeo, the altitude handler and the unit menu items keep it;
        /// with metres selected, 100 m becomes 100 divided by Stopa.
        /// </summary>
        private String GPSPozycjaGeoToOziString(tGPSPozycjaGeo Pos, bool Wygas)
        {
            String Wynik = Pos.P.Latitude.DecimalDegrees.ToString("F", GPSCI);
            Wynik += ", ";
            Wynik += Pos.P.Longitude.DecimalDegrees.ToString("F", GPSCI);
            if (Wygas) Wynik += ", 1, "; else Wynik += ", 0, ";
            Wynik += UnitsToFeets((float)Pos.D.Value).ToString("F", GPSCI);
            return Wynik;
        }

        /// <summary>
        /// Only the first line of the file is read. A line that does not parse shows the message
        /// and keeps the position.
        /// </summary>
        private void buttonGPSReadFromFile_Click(object sender, EventArgs e)
        {
            string line;
            StreamReader sr = null;
            openFileDialog1.Filter = "Position files (*.gps)|*.gps";
            // The dialog opens at the root folder.
            openFileDialog1.InitialDirectory = @"\";

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                sr = File.OpenText(openFileDialog1.FileName);
                line = sr.ReadLine();

                // Parsing is wrapped on its own so the reader is closed before the message on a
                // bad line; the position fields are assigned only after parsing succeeded.
                tGPSPozycja pss;
                try
                {
                    pss = LiniaToGPSPozycja(line);
                }
                catch
                {
                    sr.Close();
                    MessageBox.Show(strNieWlasciwaPostacDanych);
                    return;
                }
                sr.Close();

                // Both forms are updated: ChwilowaPozycja holds the raw degrees and height that
                // box edits start from, AktualnaPozycja the GeoFramework form used for display and
                // writing to file. The panel refresh repaints it, and panelGPS_Paint refills the
                // boxes from the new position.
                ChwilowaPozycja = pss;                
                AktualnaPozycja = PodstawPosDoPosGeo(pss);              

                labelSourceValue.Text = strZrodloPozycjiFile;
                panelGPS.Refresh();
                BylaEdycjaPozycji = false;

            }

        }

        /// <summary>
        /// Refills the boxes from AktualnaPozycja on every repaint, splitting latitude and
        /// longitude into whole degrees (the Hours part), minutes and seconds, formatted through
        /// GPSCI0 and GPSCI2.
        /// </summary>
        private void panelGPS_Paint(object sender, PaintEventArgs e)
        {
            if (AktualnaPozycja.P != null)
            {
                // BlokadaZmianBoxowGPS stays set while the boxes are written, and
                // textBox_LostFocus skips parsing while it is set, so filling the boxes is not
                // read back as a hand edit.
                BlokadaZmianBoxowGPS = true;

                textBoxSzerokoscStopnie.Text = AktualnaPozycja.P.Latitude.Hours.ToString("F", GPSCI0);
                textBoxSzerokoscMinuty.Text = AktualnaPozycja.P.Latitude.Minutes.ToString("F", GPSCI0);
                textBoxSzerokoscSekundy.Text = AktualnaPozycja.P.Latitude.Seconds.ToString("F", GPSCI2);

                textBoxDlugoscStopnie.Text = AktualnaPozycja.P.Longitude.Hours.ToString("F", GPSCI0);
                textBoxDlugoscMinuty.Text = AktualnaPozycja.P.Longitude.Minutes.ToString("F", GPSCI0);
                textBoxDlugoscSekundy.Text = AktualnaPozycja.P.Longitude.Seconds.ToString("F", GPSCI2);
                if (SelUnit == SelUnitMetry)
                {
                    // The height is converted into the selected unit and the label set to match;
                    // with an unknown SelUnit the box and label keep their previous text.
                    textBoxWysokosc.Text = AktualnaPozycja.D.ToMeters().Value.ToString(GPSCI);
                    labelWysokoscJednostki.Text = "m";
                }

                if (SelUnit == SelUnitStopy)
                {
                    textBoxWysokosc.Text = AktualnaPozycja.D.ToFeet().Value.ToString(GPSCI);
                    labelWysokoscJednostki.Text = "ft";
                }
                BlokadaZmianBoxowGPS = false;
            }
            else
            {
                // With no position yet, zeros are shown; only the label follows the unit here, the
                // height box gets 0 either way.
                textBoxSzerokoscStopnie.Text = "0";
                textBoxSzerokoscMinuty.Text = "0";
                textBoxSzerokoscSekundy.Text = "0.0";

                textBoxDlugoscStopnie.Text = "0";
                textBoxDlugoscMinuty.Text = "0";
                textBoxDlugoscSekundy.Text = "0.0";
                textBoxWysokosc.Text = "0";

                if (SelUnit == SelUnitMetry) labelWysokoscJednostki.Text = "m";
                if (SelUnit == SelUnitStopy) labelWysokoscJednostki.Text = "ft";
            }
        }

        /// <summary>
        /// Takes the current position as the survey's position, then closes the panel, which also
        /// stops the interpreter, and records that the survey now has a GPS position.
        /// </summary>
        private void buttonGPSOK_Click(object sender, EventArgs e)
        {
            PozycjaZbioru = AktualnaPozycja;
            buttonGPSClose_Click(sender, e);
            ZbiorPosiadaPozycjeGPS = true;
        }

        /// <summary>
        /// Releases the interpreter and closes the serial port that SendInt writes to, if it is
        /// still open.
        /// </summary>
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Interpreter.Dispose();
            if (serialPort1.IsOpen) serialPort1.Close();
        }

        /// <summary>
        /// Rebuilds the position from the boxes as decimal degrees. For example 50°30'36" gives 50
        /// + 30/60 + 36/3600 = 50.51; a minus in any of the three boxes makes the minutes and seconds
        /// negative too, so -50°30'36" gives -50.51 and 0°-30'0" gives -0.5. The height is in the
        /// selected unit. Any unparsable box shows
        /// the error and keeps the previous position.
        /// </summary>
        private void textBox_LostFocus(object sender, EventArgs e)
        {
            try
            {
                // Skipped while panelGPS_Paint is filling the boxes.
                if (!BlokadaZmianBoxowGPS)
                {
                    ChwilowaPozycja.Szerokosc = Convert.ToDouble(textBoxSzerokoscStopnie.Text, GPSCI.NumberFormat);
                    // The sign comes from all three boxes together: degrees keep their own parsed
                    // sign, while minutes and seconds are added as absolute values times that
                    // sign. Latitude is written to ChwilowaPozycja before the longitude boxes are
                    // parsed, so a bad longitude or height box leaves ChwilowaPozycja partly
                    // changed.
                    double Znak = (textBoxSzerokoscStopnie.Text + textBoxSzerokoscMinuty.Text + textBoxSzerokoscSekundy.Text).Contains("-") ? -1.0 : 1.0;
                    ChwilowaPozycja.Szerokosc += Znak * Math.Abs(Convert.ToDouble(textBoxSzerokoscMinuty.Text, GPSCI.NumberFormat)) / 60.0;
                    ChwilowaPozycja.Szerokosc += Znak * Math.Abs(Convert.ToDouble(textBoxSzerokoscSekundy.Text, GPSCI.NumberFormat)) / 3600.0;

                    ChwilowaPozycja.Dlugosc = Convert.ToDouble(textBoxDlugoscStopnie.Text, GPSCI.NumberFormat);
                    Znak = (textBoxDlugoscStopnie.Text + textBoxDlugoscMinuty.Text + textBoxDlugoscSekundy.Text).Contains("-") ? -1.0 : 1.0;
                    ChwilowaPozycja.Dlugosc += Znak * Math.Abs(Convert.ToDouble(textBoxDlugoscMinuty.Text, GPSCI.NumberFormat)) / 60.0;
                    ChwilowaPozycja.Dlugosc += Znak * Math.Abs(Convert.ToDouble(textBoxDlugoscSekundy.Text, GPSCI.NumberFormat)) / 3600.0;

                    ChwilowaPozycja.Wysokosc = Convert.ToDouble(textBoxWysokosc.Text, GPSCI.NumberFormat);
                    // The flag marks a manual entry until the next receiver update or file load
                    // clears it; AktualnaPozycja is rebuilt only after every box parsed.
                    BylaEdycjaPozycji = true;
                    AktualnaPozycja = PodstawPosDoPosGeo(ChwilowaPozycja);

                }
            }
            catch
            {
                MessageBox.Show(strNieWlasciwaPostacDanych);
            }
        }
        #endregion "GPS"

        /// <summary>
        /// Acts only once pg exists and only when the width changed, so a height-only resize does
        /// nothing. The old Graphics is disposed and a new one created for the new size, then
        /// buttonAll_Click redraws.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            if (pg != null)
            {
                if (Width != LastWidth)
                {
                    pg.Dispose();
                    pg = CreateGraphics();
                    LastWidth = Width;
                    buttonAll_Click(sender, e);
                }
            }
        }
    
        #region "Jednostki"

        private void panelJednostki_GotFocus(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switches to metres. The altitude is converted first so AktualnaPozycja.D keeps carrying
        /// the selected unit, which GPSPozycjaGeoToOziString relies on. A loaded survey is read
        /// again from LastFileName with the new SelUnit in effect and the text view shown; the
        /// choice is then saved with SaveKonfig.
        /// </summary>
        private void menuItem19_Click(object sender, EventArgs e)
        {
            SelUnit = SelUnitMetry; //Metry
            // The position's altitude goes over to the new unit with the survey.
            AktualnaPozycja.D = AktualnaPozycja.D.ToMeters();
            Cursor.Current = Cursors.WaitCursor;
            if (LastFileName != null)
            {
                WczytajZbior(LastFileName, false);
                PodgladTxt_Click(sender, e);
            }
            Cursor.Current = Cursors.Default;
            SaveKonfig();
        }

        /// <summary>
        /// Feet counterpart of menuItem19_Click, with the same order of steps.
        /// </summary>
        private void menuItem20_Click(object sender, EventArgs e)
        {
            SelUnit = SelUnitStopy; //Stopy
            AktualnaPozycja.D = AktualnaPozycja.D.ToFeet();
            Cursor.Current = Cursors.WaitCursor;
            if (LastFileName != null)
            {
                WczytajZbior(LastFileName, false);
                PodgladTxt_Click(sender, e);
            }
            Cursor.Current = Cursors.Default;
            SaveKonfig();
        }
        #endregion "Jednostki"

        /// <summary>
        /// Shows survey statistics in three message boxes: counts, lengths, and the depth range.
        /// A failure ends the report with the invalid data message.
        /// </summary>
        private void menuItem21_Click(object sender, EventArgs e)
        {
            NumberFormatInfo numbInfo = new CultureInfo("en-US", false).NumberFormat;
            String Temp1 = "";
            int i, df;
            float DlugoscSumieMetry, zmax, zmin, h;
            DlugoscSumieMetry =0;    

            try
            {
                if (!(Pomiary.Length <= 0))
                {
                    // One decimal digit with a dot separator, so every figure below reads like
                    // "123.5" for 123.47, whatever the device culture.
                    numbInfo.NumberDecimalSeparator = ".";
                    numbInfo.NumberDecimalDigits = 1;

                    Temp1 = strIlosc;
                    Temp1 += LF;
                    Temp1 += strIloscPomiarow;
                    Temp1 += Pomiary.Length;
                    Temp1 += LF;


                    // Offsets are the measurements with Domiar set.
                    df = 0;  // Domiary

                    for (i = 0; i < Pomiary.Length; i++) if (Pomiary[i].Domiar) df++;
                    Temp1 += strIloscDomiarow;
                    Temp1 += df;
                    Temp1 += LF;

                      // The series count is the highest series number among To stations of
                      // non-offset shots, not the number of distinct series: a survey whose only
                      // lettered series is C reports 3, and one using "AA" reports at least 27.
                      df = 0;  // Ciagi
                   
                    tNumerPunktu Numer;
                    for (i = 0; i < Pomiary.Length; i++)
                        if (!Pomiary[i].Domiar)
                        {
                            Numer = Rozklad(BezPrefixu(Pomiary[i].To));
                            if (Numer.Ciag > df) df = Numer.Ciag;
                        }
                    Temp1 += strIloscCiagow;
                    Temp1 += df;
                    Temp1 += LF;

                    // Main-series shots are non-offset shots whose two ends both parse to series
                    // 0, that is, names starting with a non-letter after the prefix.
                    df = 0;   // Ciag glowny
                    tNumerPunktu Numer1, Numer2;
                    for (i = 0; i < Pomiary.Length; i++)
                        if (!Pomiary[i].Domiar)
                        {

                            Numer1 = Rozklad(BezPrefixu(Pomiary[i].From));
                            Numer2 = Rozklad(BezPrefixu(Pomiary[i].To));
                            if (Numer1.Ciag == 0 && Numer2.Ciag == 0) df++;
                        }
                    Temp1 += strIloscwCiaguGlownym;
                    Temp1 += df;
                    Temp1 += LF;


                    MessageBox.Show(Temp1);
                    Temp1 = "";

                    // Lengths are summed three ways: all shots, non-offset shots, and non-offset
                    // shots whose both ends have a Cyfra character right after the prefix. That
                    // third test reads From[Prefiks.Length] directly, so a station name no longer
                    // than the prefix throws and ends the report in the catch.
                    for (i = 0; i < Pomiary.Length; i++)
                    { DlugoscSumieMetry+= Pomiary[i].Odleglosc;                     // sume wszystko
                     }

                    Temp1 += strCalkowitaDlugoscZmierzona;
                    Temp1 += " ";
                    Temp1 += DlugoscSumieMetry.ToString("F", numbInfo);
                    DlugoscSumieMetry = 0;

                    for (i = 0; i < Pomiary.Length; i++) // sumy nie domiarow
                    { if (!(Pomiary[i].Domiar))// pomiary nie domiarow
                            DlugoscSumieMetry += Pomiary[i].Odleglosc;
                    }
                   
                    Temp1 += LF;
                    Temp1 += strDlugoscCiagow;
                    Temp1 += " ";
                    Temp1 += DlugoscSumieMetry.ToString("F", numbInfo);

                    DlugoscSumieMetry = 0;

            for (i = 0; i < Pomiary.Length; i++) // sumy ciagu podstawowego
            { if ((Cyfra(Pomiary[i].From[Prefiks.Length]) && Cyfra(Pomiary[i].To[Prefiks.Length])) && (!Pomiary[i].Domiar))// pomiary nie domiarow
                      DlugoscSumieMetry += Pomiary[i].Odleglosc;
            }

                    Temp1 += LF;
                    Temp1 += strDlugoscCiaguGlownego;
                    Temp1 += " ";
                    Temp1 += DlugoscSumieMetry.ToString("F", numbInfo);

                    MessageBox.Show(Temp1, strDlugosci);
                    Temp1 = "";


                     DlugoscSumieMetry = 0;
                     // zmax and zmin start at 0, so the reported range always includes 0. For
                     // heights 5 to 12, zmin stays 0 and the range is 12.
                     zmax = 0;
                     zmin = 0;

                     // Heights are the z values in Punkty rather than anything in Pomiary.
                     for (i = 0; i < Punkty.Length; i++)
                     { h =Punkty[i].z;
                       if (h > zmax) zmax= h;
                       if (h < zmin) zmin= h;
                     }
                   
                   
                           Temp1 += LF;
                           Temp1 += strDeniwelacja;
                           Temp1 += " ";
                           Temp1 += (zmax-zmin).ToString("F", numbInfo);

                           Temp1 += LF;
                           Temp1 += strDeniwelacjaMax;
                           Temp1 += " ";
                           Temp1 += (zmax).ToString("F", numbInfo);

                           Temp1 += LF;
                           Temp1 += strDeniwelacjaMin;
                           Temp1 += " ";
                           Temp1 += (zmin).ToString("F", numbInfo);
                     MessageBox.Show(Temp1);
                }
            }
            catch
            {
                MessageBox.Show(strNieWlasciwaPostacDanych);
            }
        }

        /// <summary>
        /// Sends x as four bytes in the machine's memory order by reading it through a byte
        /// pointer; on a little-endian device 258 goes out as 2, 1, 0, 0. Being unsafe, it needs
        /// the project to allow unsafe code.
        /// </summary>
        private unsafe void SendInt(int x)
        {
            int i;
            byte[] tb = new byte[4];

            byte* px = (byte*)&x;
            for (i = 0; i < 4; i++) { tb[i] = *px++; }
            serialPort1.Write(tb, 0, 4);
        }

        /// <summary>
        /// Splits a station name, already stripped of its prefix, into series and number after
        /// upper-casing it with UpString. One leading letter gives series 1 to 26 (A is 1); two
        /// letters give first * 26 + second, so "AB12" gives series 28 and number 12, and "B12"
        /// gives 2 and 12. A name starting with anything else is series 0.
        /// </summary>
        private tNumerPunktu Rozklad(String p)
        {
            tNumerPunktu n;
            n.Ciag = 0;
            n.Nr = 0;
            p = UpString(p);
            if (p[0] >= 'A' && p[0] <= 'Z')
            {
                n.Ciag = p[0] - 64;
                if (p[1] >= 'A' && p[1] <= 'Z')
                {
                    n.Ciag *= 26;
                    n.Ciag += (p[1] - 64);
                    p = p.Substring(2);
                }
                else p = p.Substring(1);

                // Anything from SeparatorDomiaru on is cut off before the number is read, so only
                // the part before the separator counts. Convert.ToInt32 throws on a non-numeric
                // rest, and a one-letter name throws on p[1]; the calls in menuItem21_Click sit
                // inside its catch.
                int Domiar = p.IndexOf(SeparatorDomiaru);
                if (Domiar < 0) n.Nr = Convert.ToInt32(p); else
                {
                    p = p.Substring(0, Domiar);
                    n.Nr = Convert.ToInt32(p);
                }
            }
            else
            {
                n.Ciag = 0;
                int Domiar = p.IndexOf(SeparatorDomiaru);
                if (Domiar < 0) n.Nr = Convert.ToInt32(p); else
                {
                    p = p.Substring(0, Domiar);
                    n.Nr = Convert.ToInt32(p);
                }
            }

            return n;
        }
     }// Koniec class
}// koniec namespace
