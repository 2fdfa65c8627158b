/*
 * Loads a cave survey from a .TXT or .DAT file into the form's shot table, the Pomiary shot array
 * and the Punkty and BocznyRoz station arrays, either replacing the current survey or appending to
 * it. Each data line becomes a tPomiar and a DataTable row, and each station name met is collected
 * once, in first-seen order. When appended data shares no station with the survey and both have
 * GPS positions, a tie shot computed from the two fixes joins them. Station coordinates are then
 * found by walking shots forward and backward from stations already placed. Passage dimensions of
 * .TXT data can be rebuilt from splays, and the drawing bounds are recomputed.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using GeoFramework;
using GeoFramework.Gps;

#endregion

namespace CaveExplorer3
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// When Dodawanie is false the current survey is discarded first. When it is true, new
        /// shots and stations are placed after the existing ones, and the coordinate walk starts
        /// from the first new shot. The file type is chosen by searching fnreduced for ".TXT" or
        /// ".DAT"; a name with neither adds no shots but still rebuilds the arrays and bounds.
        /// Failures in data lines are shown in a message box rather than thrown, and rows read
        /// before the failure are kept.
        /// </summary>
        private void WczytajZbior(string fname, bool Dodawanie)
        {
            // The .TXT branch closes this reader and reopens the same file for a second pass.
            StreamReader sr = new StreamReader(fname);
            String linia;
            tElement el;
            int i, j, StaraIloscPomiarow, wypelniacz=0;
            tPomiar p = new tPomiar();
            NumberFormatInfo nfi = new CultureInfo("en-US", false).NumberFormat;
            NumberFormatInfo nfi0 = new CultureInfo("en-US", false).NumberFormat;
            NumberFormatInfo nfi1 = new CultureInfo("en-US", false).NumberFormat;            
            trPunktPomiarowy Punkt = new trPunktPomiarowy();
            ArrayList Pomiary1 = new ArrayList();
            ArrayList Punkty1 = new ArrayList();
            Boolean jestPozaBlokiem = false, PomijajDomiary = false, jestPozaZbiorem = false; bool PunktDodanyWcześniej = false;
            Boolean byłaPozycjaWpliku = false;
            bool WspolnyPunkt = false;
            tGPSPozycjaGeo PozycjaZGPS;
            tPomiar[] Pomiary2;
            trPunktPomiarowy[] Punkty2;
            trPunktPomiarowy[] BocznyRoz2;
            int RozmiarOldPunkty;
            int FromInt, ToInt;
            string DaneTemp;
            String fnreduced = UpString(fname);
            // All three formats use '.' as the decimal separator whatever the machine culture. nfi
            // parses numbers, nfi0 prints lengths with 3 decimals in metres or 2 in feet, and nfi1
            // prints angles and passage dimensions with 1 decimal. For example, 12.3456 is shown
            // as "12.346" in metres and "12.35" in feet.
            nfi.NumberDecimalSeparator = ".";
            nfi0.NumberDecimalSeparator = ".";
            if (SelUnit == SelUnitMetry) nfi0.NumberDecimalDigits = 3;
            if (SelUnit == SelUnitStopy) nfi0.NumberDecimalDigits = 2;
            nfi1.NumberDecimalSeparator = ".";
            nfi1.NumberDecimalDigits = 1;
            // TItems is the number of data lines counted in the first .TXT pass, or the number of
            // rows read from a .DAT file. It bounds the .TXT data loop and the range of shots that
            // get splay flags.
            int TItems = 0;
            // The .DAT branch below sets BylWczytanyPlikDat back to true, so after the call it
            // tells whether the last file loaded was a .DAT file.
            LastFileName = fname;
            BylWczytanyPlikDat = false;
            if (Dodawanie)
            {
                // On append, the current station count and the shot count including splays mark
                // where new stations and shots will begin in the rebuilt arrays. The DataTable
                // keeps its rows, so new rows follow the old ones.
                if (Punkty != null)
                    RozmiarOldPunkty = Punkty.Length;
                else
                    RozmiarOldPunkty = 0;
                StaraIloscPomiarow = IloscPomiarowZdomiaramiK;
            }
            else
            {
                // A fresh load zeroes the shot counters and clears the table, the comment list and
                // the longest-text sizes used later for column widths.
                StaraIloscPomiarow = 0;
                IloscPomiarow = 0;
                IloscPomiarowZdomiaramiK = 0;
                RozmiarOldPunkty = 0;
                // The grid is unbound while the table fills, so its cell events do not run on it.
                this.dataGrid1.DataSource = null;
                dt.Rows.Clear();
                ListaKomentarzy.Clear();
                MaxSizeOd = 0;
                MaxSizeDo = 0;
                MaxSizeKomentarz = 0;
            }
            PomijajDomiary = false;
            i = 0;
            // Punkt is the template for every station added below. Only its name changes, so new
            // stations start at the origin, not computed and not splays.
            Punkt.x = 0;
            Punkt.y = 0;
            Punkt.z = 0;
            Punkt.ScrX = 0;
            Punkt.ScrY = 0;
            Punkt.nrPunktu = "";
            Punkt.Domiar = false;
            Punkt.Wyliczony = false;
            // Units default to metres; only a FEET line found below switches them.
            FileUnit = SelUnitMetry;
            WspolnyPunkt = false;
            // PozycjaZGPS starts as the current position. It is replaced only when an appended
            // file has its own GPS line.
            PozycjaZGPS = AktualnaPozycja;
            if (fnreduced.IndexOf(".TXT") > 0)
            {
                TypPliku = TypPlikuTxt;
                Boolean jednostkaOK = false;
                // The first pass only locates the header and counts data lines, so comments are
                // skipped here without being recorded. Leading ';' lines and one blank line are
                // passed over to reach the units line.
                linia = sr.ReadLine();    // pominięcie spacji
                if (linia.Length > 0)
				{
					while (linia.Length > 0 && linia[0] == ';')
					{
						linia = sr.ReadLine();
						wypelniacz++;
					}
				}
                if (linia == "")
                {
                    linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
                }
				if (linia.Length > 0)
				{
					while (linia.Length > 0 && linia[0] == ';')
					{
						linia = sr.ReadLine();
						wypelniacz++;
					} 
				}
                DaneTemp = UpString(linia);
                // A line containing METER or METR selects metres, and one containing FEET selects
                // feet. In either case the next line, after comments and one blank, becomes
                // DaneTemp, so the GPS test below looks at the line after the units. Without a
                // units line, jednostkaOK stays false and that first line itself is tested for
                // GPS.
                if ((DaneTemp.IndexOf("METER") >= 0) | (DaneTemp.IndexOf("METR") >= 0))
                {
                    FileUnit = SelUnitMetry;
                    linia = sr.ReadLine();
					if (linia.Length > 0)
					{
						while (linia.Length > 0 && linia[0] == ';')
						{
							linia = sr.ReadLine();
							wypelniacz++;
						}
					}
					if (linia == "")
						linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
					if (linia.Length > 0)
					{
						while (linia.Length > 0 && linia[0] == ';')
						{
							linia = sr.ReadLine();
							wypelniacz++;
						}
					}
                    DaneTemp = UpString(linia);
                    jednostkaOK = true;
                }
                else
                {
                    if (DaneTemp.IndexOf("FEET") >= 0) // Jednostka Stopy
                    {
                        FileUnit = SelUnitStopy;
                        linia = sr.ReadLine();
						if (linia.Length > 0)
						{
							while (linia.Length > 0 && linia[0] == ';')
							{
								linia = sr.ReadLine();
								wypelniacz++;
							}
						}
						if (linia == "")
							linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
						if (linia.Length > 0)
						{
							while (linia.Length > 0 && linia[0] == ';')
							{
								linia = sr.ReadLine();
								wypelniacz++;
							}
						}
                        DaneTemp = UpString(linia);
                        jednostkaOK = true;
                    }
                }
                // On append the survey's GPS flag is kept. The tie-shot test later uses it to see
                // whether the existing survey has a position.
                if(!Dodawanie) ZbiorPosiadaPozycjeGPS = false;
                byłaPozycjaWpliku = false;
                // An optional GPS line follows the units line. On a fresh load it becomes the
                // survey position. On an append it is kept only in PozycjaZGPS, to tie the
                // two surveys together later.
                if (DaneTemp.IndexOf("GPS") >= 0)
                {
                    tGPSPozycja Pozycja = this.LiniaToGPSPozycja(linia);
                    if (!Dodawanie)
                    {
                        PozycjaZbioru = PodstawPosDoPosGeo(Pozycja);
                        AktualnaPozycja = PozycjaZbioru;
                        ZbiorPosiadaPozycjeGPS = true;
                        labelSourceValue.Text = strZrodloPozycjiFile;
                    }
                    else
                    {
                        PozycjaZGPS = PodstawPosDoPosGeo(Pozycja);
                        byłaPozycjaWpliku = true;
                    }

                    linia = sr.ReadLine();
					if (linia.Length > 0)
					{
						while (linia.Length > 0 && linia[0] == ';')
						{
							linia = sr.ReadLine();
							wypelniacz++;
						}
					}                    
					if (linia == "")
                        linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
					if (linia.Length > 0)
					{
						while (linia.Length > 0 && linia[0] == ';')
						{
							linia = sr.ReadLine();
							wypelniacz++;
						} 
					}                    
                }
                // Each non-blank line that does not start with ';' adds one to TItems. When a
                // blank line is met, the line after it is read and counted in the same step. The
                // line following the units and GPS lines was already read above, so it is not
                // counted.
                while (!(sr.EndOfStream)) // szukanie liczby wczytanych danych
                {
                    linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
                    if(linia!="" && linia!=null)
                        if (linia[0] == ';') wypelniacz++;
                    if (linia == "")
                        linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
                    if (linia != "" && linia != null)
                        if (linia[0] != ';') TItems++;
                }
                sr.Close();
                int lineNumber = 0;
                // Second pass from the start of the file. The same header lines are skipped again,
                // and now each comment line is passed to DodajKomentarz with lineNumber − 1, the
                // zero-based index of that line among the lines counted.
                sr = new StreamReader(fname);
                // When the first pass found a units line, the lines up to and including it are
                // read again here.
                if (jednostkaOK)
                {
                    linia = sr.ReadLine();
                    lineNumber++;
                    if (linia.Length > 0)
                    {
                        while (linia.Length > 0 && linia[0] == ';')
                        {
                            DodajKomentarz(lineNumber-1, linia);
                            linia = sr.ReadLine();
                            lineNumber++;
                        }
                    }
                    //teraz już powinna być linia tytułowa
                    if (linia == "")
                    {
                        linia = sr.ReadLine();
                    } //pominiecie wiersza z nazwami pol
                    if (linia.Length > 0)
                    {
                        while (linia.Length > 0 && linia[0] == ';')
                        {
                            DodajKomentarz(lineNumber - 1, linia);
                            linia = sr.ReadLine();
                            lineNumber++;
                        }
                    }
                    // teraz ewentualnie pozycja w i jeszcze raz tytuł
                }
                // The GPS line is skipped when this file has a position (on a fresh load the
                // survey's flag says so). This matches the condition under which the first pass read it.
                if ((!Dodawanie && ZbiorPosiadaPozycjeGPS) || byłaPozycjaWpliku)
                {
                    linia = sr.ReadLine();
                    lineNumber++;
                    if (linia.Length > 0)
                    {
                        while (linia.Length > 0 && linia[0] == ';')
                        {
                            DodajKomentarz(lineNumber - 1, linia);
                            linia = sr.ReadLine();
                            lineNumber++;
                        }
                    }
                    //teraz już powinna być linia tytułowa
                    if (linia == "")
                    {
                        linia = sr.ReadLine();
                    } //pominiecie wiersza z nazwami pol
                    if (linia.Length > 0)
                    {
                        while (linia.Length > 0 && linia[0] == ';')
                        {
                            DodajKomentarz(lineNumber - 1, linia);
                            linia = sr.ReadLine();
                            lineNumber++;
                        }
                    }
                }
                    // Reads the line that the first pass read just before counting began, so the
                    // next read returns the first data line.
                    linia = sr.ReadLine();
                    lineNumber++;
                    if (linia == "")
                    {
                        linia = sr.ReadLine();
                    } //pominiecie wiersza z nazwami pol
                    if (linia.Length > 0)
                    {
                        while (linia.Length > 0 && linia[0] == ';')
                        {
                            DodajKomentarz(lineNumber - 1, linia);
                            linia = sr.ReadLine();
                            lineNumber++;
                        }
                    }
                try
                {
                    // Reads exactly TItems data lines, each possibly preceded by comment lines and
                    // one blank line. Fields are taken in order by dajElement, each search
                    // starting one past the previous field's IndexKonca: From, To, length,
                    // azimuth, inclination, then optionally left, right, up and down.
                    for (j = 0; j < TItems; j++)
                    {
                        linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
                        lineNumber++;
                        if (linia.Length > 0)
                        {
                            while (linia.Length > 0 && linia[0] == ';')
                            {
                                DodajKomentarz(lineNumber - 1, linia);
                                linia = sr.ReadLine();
                                lineNumber++;
                            }
                        }
                        if (linia == "")
                        {
                            linia = sr.ReadLine(); //pominiecie wiersza z nazwami pol
                        }
                        if (linia.Length > 0)
                        {
                            while (linia.Length > 0 && linia[0] == ';')
                            {
                                DodajKomentarz(lineNumber - 1, linia);
                                linia = sr.ReadLine();
                                lineNumber++;
                            }
                        }
                        this.dr = dt.NewRow();
                        el = dajElement(linia, 0);
                        p.From = el.s;
                        dr["Od"] = p.From;
                        if (el.s.Length > MaxSizeOd) MaxSizeOd = el.s.Length;
                        el = dajElement(linia, el.IndexKonca + 1);
                        p.To = el.s;
                        dr["Do"] = p.To;
                        if (el.s.Length > MaxSizeDo) MaxSizeDo = el.s.Length;
                        el = dajElement(linia, el.IndexKonca + 1);
                        // Lengths and passage dimensions are converted from the file's unit by
                        // fUnitsToUnits; angles are stored as read. The grid text is passed to
                        // Wyspacjuj with width 7 for length and 5 for all other columns.
                        p.Odleglosc = fUnitsToUnits(Convert.ToSingle(el.s, nfi));
                        dr["Odleglosc"] = Wyspacjuj((p.Odleglosc).ToString("F", nfi0), 7);
                        el = dajElement(linia, el.IndexKonca + 1);
                        p.Azymut = Convert.ToSingle(el.s, nfi);
                        dr["Azymut"] = Wyspacjuj((p.Azymut).ToString("F", nfi1), 5);
                        el = dajElement(linia, el.IndexKonca + 1);
                        p.Upad = Convert.ToSingle(el.s, nfi);
                        dr["Upad"] = Wyspacjuj((p.Upad).ToString("F", nfi1), 5);
                        // If the four dimensions are absent or not numeric, the inner catch leaves
                        // komIndex at the end of the inclination field, and the comment starts
                        // there; otherwise it starts after the down value. BylyDomiaryWTxt is
                        // rewritten on every line, so after the loop it reflects the last data
                        // line read.
                        int komIndex = el.IndexKonca;
                        try
                        {
                            el = dajElement(linia, el.IndexKonca + 1);
                            p.Lewy = fUnitsToUnits(Convert.ToSingle(el.s, nfi));
                            dr["Lewy"] = Wyspacjuj((p.Lewy).ToString("F", nfi1), 5);
                            el = dajElement(linia, el.IndexKonca + 1);
                            p.Prawy = fUnitsToUnits(Convert.ToSingle(el.s, nfi));
                            dr["Prawy"] = Wyspacjuj((p.Prawy).ToString("F", nfi1), 5);
                            el = dajElement(linia, el.IndexKonca + 1);
                            p.Gora = fUnitsToUnits(Convert.ToSingle(el.s, nfi));
                            dr["Gora"] = Wyspacjuj((p.Gora).ToString("F", nfi1), 5);
                            el = dajElement(linia, el.IndexKonca + 1);
                            p.Dol = fUnitsToUnits(Convert.ToSingle(el.s, nfi));
                            dr["Dol"] = Wyspacjuj((p.Dol).ToString("F", nfi1), 5);
                            BylyDomiaryWTxt = true;
                            komIndex=el.IndexKonca;
                        }
                        catch
                        {
                            BylyDomiaryWTxt = false;
                        }
						// One tab and then one space at komIndex are dropped, and everything else
						// up to the end of the line is the comment. For example, the text tab,
						// space, "wall" gives "wall".
						p.Komentarz = "";
						if (komIndex < linia.Length)
						{
							if (linia[komIndex] == Tab)
								komIndex++;
						}
						if (komIndex < linia.Length)
						{
							if (linia[komIndex] == ' ')
								komIndex++;
						}
						for (i = komIndex; i < linia.Length; i++)
						{
							p.Komentarz += linia[i];
						}
						dr["Komentarz"] = p.Komentarz;
						if (p.Komentarz.Length > MaxSizeKomentarz)
							MaxSizeKomentarz = p.Komentarz.Length;

						// A line carrying "#|PCL#" or "#|XXX#" anywhere marks the shot as Wygas.
						// The tie shot built below carries the first of these markers as its
						// comment.
						if (((linia.IndexOf("#|PCL#") >= 0) | (linia.IndexOf("#|XXX#") >= 0)))
						{
							p.Wygas = true;
						}
						else
							p.Wygas = false;
						// The shot goes into Pomiary1 and its row into dt in the same order. The
						// dimension pass near the end relies on this when it writes grid cells by
						// shot index.
						Pomiary1.Add(p);
						dt.Rows.Add((dr));
						IloscPomiarow++;
						// I teraz dodawanie punktów
						PunktDodanyWcześniej = false;
						// Each station name is added to Punkty1 once, after a linear search over
						// the names gathered from this file. From is checked before To, so
						// stations keep first-seen order and the file's first From becomes the
						// first new station.
						for (i = 0; i < Punkty1.Count; i++)
						{
							if (p.From == ((trPunktPomiarowy)Punkty1[i]).nrPunktu)
							{
								PunktDodanyWcześniej = true;
								break;
							}
						}
						if (!PunktDodanyWcześniej)
						{
							Punkt.nrPunktu = p.From;
							Punkty1.Add(Punkt);
						}
						PunktDodanyWcześniej = false;
						for (i = 0; i < Punkty1.Count; i++)
						{
							if (p.To == ((trPunktPomiarowy)Punkty1[i]).nrPunktu)
							{
								PunktDodanyWcześniej = true;
								break;
							}
						}
						if (!PunktDodanyWcześniej)
						{
							Punkt.nrPunktu = p.To;
							Punkty1.Add(Punkt);
						}
					}
                    // Comment lines after the counted data lines are still recorded. At end of
                    // file the empty string ends the inner loop. Non-comment lines past TItems are
                    // read and ignored.
                    while (!sr.EndOfStream)
                    {
                        linia = sr.ReadLine();
                        lineNumber++;
                        while (linia.Length > 0 && linia[0] == ';')
                        {
                            if (linia[0] == ';')
                            {
                                DodajKomentarz(lineNumber - 1, linia);
                                if (!sr.EndOfStream)
                                {
                                    linia = sr.ReadLine();
                                }
                                else
                                    linia = "";
                                lineNumber++;
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure in the data lines, such as a number that will not parse, stops
                    // reading and shows the offending line. Rows added before it stay in dt and
                    // Pomiary1.
                    MessageBox.Show(strNieWlasciwaPostacDanych + linia);
                }
                sr.Close();
            }
            if (fnreduced.IndexOf(".DAT") > 0)
            {
                // .DAT shots are never flagged as splays: Domiar is cleared once here, and
                // PomijajDomiary stops the separator test further down. The first line of the file
                // is read before the block loop begins.
                TypPliku = TypPlikuDat;
                BylWczytanyPlikDat = true;
                jestPozaZbiorem = false;
                PomijajDomiary = true;
                p.Domiar = false;
                p.Wygas = false;
                p.Komentarz = "";
                linia = sr.ReadLine(); // w przypadku Plan Pocket PC pierwsze 8 linii to coś innego
                while (!jestPozaZbiorem)
                {
                    // Each block begins with eight header lines, which are discarded. Rows then
                    // follow until a line containing ZnakKoncaBloku.
                    for (i = 0; i < 8; i++)
                    {
                        linia = sr.ReadLine(); //pominiecie 
                    }
                    jestPozaBlokiem = false;
                    while (!jestPozaBlokiem)
                    {
                        try
                        {
                            linia = sr.ReadLine();
                            this.dr = dt.NewRow();
                            if (linia.IndexOf(ZnakKoncaBloku, 0) < 0) //koniec bloku
                            {
                                el = dajElement(linia, 0);
                                p.From = el.s;
                                dr["Od"] = el.s;
                                if (el.s.Length > MaxSizeOd) MaxSizeOd = el.s.Length;
                                el = dajElement(linia, el.IndexKonca + 1);
                                p.To = el.s;
                                dr["Do"] = el.s;
                                if (el.s.Length > MaxSizeDo) MaxSizeDo = el.s.Length;
                                el = dajElement(linia, el.IndexKonca + 1);
                                // Lengths and dimensions are read in feet, converted by
                                // FeetsToUnits and rounded to two decimals before formatting; for
                                // example, 3.14159 becomes 3.14.
                                p.Odleglosc = FeetsToUnits(Convert.ToSingle(el.s, nfi));
                                p.Odleglosc = Convert.ToSingle(System.Math.Round(p.Odleglosc * 100) / 100);
                                dr["Odleglosc"] = Wyspacjuj((p.Odleglosc).ToString("F", nfi0), 7);
                                el = dajElement(linia, el.IndexKonca + 1);
                                p.Azymut = Convert.ToSingle(el.s, nfi);
                                dr["Azymut"] = Wyspacjuj((p.Azymut).ToString("F", nfi1), 5);
                                el = dajElement(linia, el.IndexKonca + 1);
                                p.Upad = Convert.ToSingle(el.s, nfi);
                                dr["Upad"] = Wyspacjuj((p.Upad).ToString("F", nfi1), 5);
                                // Dimensions come in the order left, up, down, right, unlike the
                                // .TXT order. The comment is everything from the end of the right
                                // value onward, with no tab or space removed.
                                el = dajElement(linia, el.IndexKonca + 1);
                                p.Lewy = FeetsToUnits(Convert.ToSingle(el.s, nfi));
                                p.Lewy = Convert.ToSingle(System.Math.Round(p.Lewy * 100) / 100);
                                dr["Lewy"] = Wyspacjuj((p.Lewy).ToString("F", nfi1), 5);
                                el = dajElement(linia, el.IndexKonca + 1);
                                p.Gora = FeetsToUnits(Convert.ToSingle(el.s, nfi));
                                p.Gora = Convert.ToSingle(System.Math.Round(p.Gora * 100) / 100);
                                dr["Gora"] = Wyspacjuj((p.Gora).ToString("F", nfi1), 5);
                                el = dajElement(linia, el.IndexKonca + 1);
                                p.Dol = FeetsToUnits(Convert.ToSingle(el.s, nfi));
                                p.Dol = Convert.ToSingle(System.Math.Round(p.Dol * 100) / 100);
                                dr["Dol"] = Wyspacjuj((p.Dol).ToString("F", nfi1), 5);
                                el = dajElement(linia, el.IndexKonca + 1);
                                p.Prawy = FeetsToUnits(Convert.ToSingle(el.s, nfi));
                                p.Prawy = Convert.ToSingle(System.Math.Round(p.Prawy * 100) / 100);
                                dr["Prawy"] = Wyspacjuj((p.Prawy).ToString("F", nfi1), 5);
                                p.Komentarz = "";
                                for (i = el.IndexKonca; i < linia.Length; i++)
                                {
                                    p.Komentarz += linia[i];
                                }
                                dr["Komentarz"] = p.Komentarz;
                                if (p.Komentarz.Length > MaxSizeKomentarz)
                                    MaxSizeKomentarz = p.Komentarz.Length;
                                if (((linia.IndexOf("#|PCL#") >= 0) | (linia.IndexOf("#|XXX#") >= 0)))
                                {
                                    p.Wygas = true;
                                }
                                else
                                    p.Wygas = false;
                                Pomiary1.Add(p);
                                dt.Rows.Add((dr));
                                IloscPomiarow++;
                                // TItems counts the rows read, so the splay-flag range below spans
                                // exactly the shots added from this file.
                                TItems++;
                                // I teraz dodawanie punktów
                                PunktDodanyWcześniej = false;
                                // Stations are collected exactly as in the .TXT branch: From
                                // first, then To, each name only once.
                                for (i = 0; i < Punkty1.Count; i++)
                                {
                                    if (p.From == ((trPunktPomiarowy)Punkty1[i]).nrPunktu)
                                    {
                                        PunktDodanyWcześniej = true;
                                        break;
                                    }
                                }
                                if (!PunktDodanyWcześniej)
                                {
                                    Punkt.nrPunktu = p.From;
                                    Punkty1.Add(Punkt);
                                }
                                PunktDodanyWcześniej = false;
                                for (i = 0; i < Punkty1.Count; i++)
                                {
                                    if (p.To == ((trPunktPomiarowy)Punkty1[i]).nrPunktu)
                                    {
                                        PunktDodanyWcześniej = true;
                                        break;
                                    }
                                }
                                if (!PunktDodanyWcześniej)
                                {
                                    Punkt.nrPunktu = p.To;
                                    Punkty1.Add(Punkt);
                                }
                            }
                            else
                                jestPozaBlokiem = true;
                        }
                        catch
                        {
                            // A parse failure, or a null line at end of input inside a block,
                            // closes the reader and ends the whole set. Rows already read are
                            // kept.
                            MessageBox.Show(strNieWlasciwaPostacDanych);
                            sr.Close();
                            jestPozaZbiorem = true;
                            break;
                        }
                    }
                    if (jestPozaZbiorem)
                        break;
                    // After a block ends, the next line either marks the end of the set or begins
                    // another block's header. The end of the file ends the set as well.
                    linia = sr.ReadLine();
                    if (linia == null || (linia.IndexOf(ZnakKoncaZbioru, 0) >= 0) | (sr.EndOfStream))
                        jestPozaZbiorem = true;
                }
                sr.Close();
            }
            // A file of neither type is closed here.
            sr.Close();
            // On append, the new data counts as joined to the old survey if any new shot names a
            // station for which PunktOnumerze returns an index below RozmiarOldPunkty. At this
            // point Punkty still holds only the stations that existed before this file.
            if (Dodawanie)
            {
                for (i = 0; i < Pomiary1.Count; i++)
                {
                    FromInt = PunktOnumerze(((tPomiar)Pomiary1[i]).From);
                    ToInt = PunktOnumerze(((tPomiar)Pomiary1[i]).To);
                    if (((FromInt >= 0) & (FromInt < RozmiarOldPunkty) |
                        (ToInt >= 0) & (ToInt < RozmiarOldPunkty)))
                    {
                        WspolnyPunkt = true;
                        break;
                    }
                }
            }
            // With no shared station, but with GPS positions for both the survey and this file, a
            // synthetic shot ties them together. It runs from the first existing shot's From
            // station to this file's first From station, has zero dimensions and carries the
            // "#|PCL#" marker.
            if (Dodawanie & ZbiorPosiadaPozycjeGPS & byłaPozycjaWpliku & (!WspolnyPunkt))
            {
                // obliczanie pomiaru z pozycji GPS:       
                p.From = Pomiary[0].From;
                p.To = ((tPomiar)Pomiary1[0]).From;
                p.Lewy = 0;
                p.Prawy = 0;
                p.Gora = 0;
                p.Dol = 0;
                p.Domiar = false;
                p.Wygas = true;
                p.Komentarz = "#|PCL#";
                Position3D P3D = new Position3D(PozycjaZbioru.P.Latitude, PozycjaZbioru.P.Longitude, PozycjaZbioru.D);
                Position3D P3D_1 = new Position3D(PozycjaZGPS.P.Latitude, PozycjaZGPS.P.Longitude, PozycjaZGPS.D);
                // Both fixes are converted to Earth-centred Cartesian coordinates on WGS84. The
                // shot length is the straight-line distance between them in metres, then converted
                // by MetryToUnits.
                CartesianPoint CP = P3D.ToCartesianPoint(Ellipsoid.Wgs1984);
                CartesianPoint CP_1 = P3D_1.ToCartesianPoint(Ellipsoid.Wgs1984);
                float X = Convert.ToSingle(CP.X.ToMeters().Value - CP_1.X.ToMeters().Value);
                float Y = Convert.ToSingle(CP.Y.ToMeters().Value - CP_1.Y.ToMeters().Value);
                float Z = Convert.ToSingle(CP.Z.ToMeters().Value - CP_1.Z.ToMeters().Value);
                p.Odleglosc = MetryToUnits(Convert.ToSingle(System.Math.Sqrt((X * X + Y * Y + Z * Z))));
                // The azimuth is the bearing from the survey's position to the file's position.
                p.Azymut = Convert.ToSingle(P3D.BearingTo(PozycjaZGPS.P).DecimalDegrees);
                // The inclination is the arcsine of the height difference (file position minus
                // survey position) over the length, in degrees. A rise of 5 over a length of 10
                // gives asin(0.5) = 30°, positive because the file's position is higher.
                float hr = Convert.ToSingle(P3D_1.Altitude.ToMeters().Value - P3D.Altitude.ToMeters().Value);
                hr = MetryToUnits(hr);
                hr = Convert.ToSingle(System.Math.Asin(hr / p.Odleglosc) * 180 / System.Math.PI);
                p.Upad = hr;
                this.dr = dt.NewRow();
                dr["Od"] = p.From;
                dr["Do"] = p.To;
                dr["Odleglosc"] = Wyspacjuj((p.Odleglosc).ToString("F", nfi0), 7);
                dr["Azymut"] = Wyspacjuj((p.Azymut).ToString("F", nfi1), 5);
                dr["Upad"] = Wyspacjuj((p.Upad).ToString("F", nfi1), 5);
                dr["Lewy"] = Wyspacjuj((p.Lewy).ToString("F", nfi1), 5);
                dr["Prawy"] = Wyspacjuj((p.Prawy).ToString("F", nfi1), 5);
                dr["Gora"] = Wyspacjuj((p.Gora).ToString("F", nfi1), 5);
                dr["Dol"] = Wyspacjuj((p.Dol).ToString("F", nfi1), 5);
                dr["Komentarz"] = p.Komentarz;
                dt.Rows.Add((dr));
                // The tie shot is placed after all shots of this file, so it falls outside the
                // splay-flag range but is included in the total below.
                Pomiary1.Add(p);
                IloscPomiarow++;
            }
            // Name and comment columns are one character wider than the longest text read. Numeric
            // columns are one wider than their padded text: 7 for length, 5 for the rest. On
            // append the maxima include earlier files, since they are reset only on a fresh load.
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Od"].Width = (MaxSizeOd + 1) * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Do"].Width = (MaxSizeDo + 1) * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Odleglosc"].Width = 8 * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Azymut"].Width = 6 * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Upad"].Width = 6 * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Lewy"].Width = 6 * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Prawy"].Width = 6 * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Gora"].Width = 6 * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Dol"].Width = 6 * FontWidth;
            dataGrid1.TableStyles["Pomiary"].GridColumnStyles["Komentarz"].Width = (MaxSizeKomentarz + 1) * FontWidth;
            // This total includes the tie shot, as IloscPomiarow does.
            IloscPomiarowZdomiaramiK += Pomiary1.Count;
            if (Dodawanie)
            {
                // The old shot, station and profile arrays are copied into temporaries,
                // reallocated larger, and copied back at the same indices, so existing stations
                // keep their positions and computed flags.
                Pomiary2 = new tPomiar[StaraIloscPomiarow];
                for (i = 0; i < StaraIloscPomiarow; i++)
                    Pomiary2[i] = Pomiary[i];
                Punkty2 = new trPunktPomiarowy[RozmiarOldPunkty];
                for (i = 0; i < RozmiarOldPunkty; i++)
                    Punkty2[i] = Punkty[i];
                BocznyRoz2 = new trPunktPomiarowy[RozmiarOldPunkty];
                for (i = 0; i < RozmiarOldPunkty; i++)
                    BocznyRoz2[i] = BocznyRoz[i];
                Pomiary = new tPomiar[IloscPomiarowZdomiaramiK];
                // The station arrays get two spare slots beyond old plus new stations on append,
                // and one on a fresh load.
                Punkty = new trPunktPomiarowy[RozmiarOldPunkty + Punkty1.Count+2];
                BocznyRoz = new trPunktPomiarowy[RozmiarOldPunkty + Punkty1.Count + 2];
                for (i = 0; i < StaraIloscPomiarow; i++)
                    Pomiary[i] = Pomiary2[i];
                for (i = 0; i < RozmiarOldPunkty; i++)
                    Punkty[i] = Punkty2[i];
                for (i = 0; i < RozmiarOldPunkty; i++)
                    BocznyRoz[i] = BocznyRoz2[i];
            }
            else
            {
                Pomiary = new tPomiar[IloscPomiarowZdomiaramiK];
                Punkty = new trPunktPomiarowy[Punkty1.Count + 1];
                BocznyRoz = new trPunktPomiarowy[Punkty1.Count + 1];
            }
            // New shots start at index StaraIloscPomiarow and new stations at RozmiarOldPunkty.
            for (i = 0; i < Pomiary1.Count; i++)
            {
                Pomiary[StaraIloscPomiarow + i] = (tPomiar)Pomiary1[i];
            }
            for (i = 0; i < Punkty1.Count; i++)
            {
                Punkty[RozmiarOldPunkty + i] = (trPunktPomiarowy)Punkty1[i];
            }
            // The temporary lists are cleared once their contents are in the arrays.
            Pomiary1.Clear();
            Punkty1.Clear();
            if (Pomiary.Length > 0)
            {
                // Splay flags are derived from SeparatorDomiaru in the To name only for .TXT data.
                // The guard keeps old plus TItems inside the array, which a short read leaves shorter.
                if (!PomijajDomiary & Pomiary.Length >= StaraIloscPomiarow + TItems)
                    for (i = StaraIloscPomiarow; i < StaraIloscPomiarow + TItems; i++)
                        if (Pomiary[i].To.IndexOf(SeparatorDomiaru) >= 0)
                            Pomiary[i].Domiar = true;
                        else
                            Pomiary[i].Domiar = false;
            }
            this.dataGrid1.DataSource = null;
            this.dataGrid1.DataSource = dt;
            this.dataGrid1.Refresh();
            if (Pomiary.Length > 0)
            {
                // A fresh survey is anchored at the origin: station 0 is the first shot's From,
                // marked computed, with its map and profile coordinates at zero. On append, the
                // old stations keep their coordinates and serve as the anchors instead.
                if (!Dodawanie)
                {
                    Punkty[0].Domiar = false;
                    Punkty[0].nrPunktu = Pomiary[0].From;
                    Punkty[0].Wyliczony = true;
                    Punkty[0].x = 0;
                    Punkty[0].y = 0;
                    Punkty[0].z = 0;
                    BocznyRoz[0].x = 0;
                    BocznyRoz[0].y = 0;
                    BocznyRoz[0].z = 0;
                }
            }
            // Prefiks becomes the longest prefix shared by every From and To name. Character j is
            // added only when no name is j characters long or shorter and every name matches the
            // first From at j. For A1, A2 and A10 the prefix is "A".
            Boolean ByłoPoleZerowe = false;
            j = 0;
            Prefiks = "";
            while (!ByłoPoleZerowe && Pomiary.Length > 0)
            {
                for (i = 0; i < Pomiary.Length; i++)
                    if (j >= Pomiary[0].From.Length || j >= Pomiary[i].From.Length || j >= Pomiary[i].To.Length
                        || (Pomiary[0].From[j] != Pomiary[i].From[j]) | (Pomiary[0].From[j] != Pomiary[i].To[j]))
                        ByłoPoleZerowe = true;
                if (!ByłoPoleZerowe)
                    Prefiks += Pomiary[0].From[j++];
            }
            int OldPunkt = 0;
            Boolean Kontynuuj = true;
            int WczytanyPomiar = 0;
            // Coordinates are found by relaxation. Each round makes a forward pass, a backward
            // pass and, if neither placed anything, a fallback placement. Rounds repeat while any
            // of these placed a station.
            if (Pomiary.Length > 0)
            {
                while (Kontynuuj)
                {
                    Kontynuuj = false;
                    // Forward pass over the new shots: a placed From station fixes an unplaced To
                    // station by adding the shot vector. x grows by sin(azimuth) and y by
                    // cos(azimuth), both scaled by cos(inclination), and z by sin(inclination). A
                    // 10-unit shot at azimuth 90° and inclination 0° adds 10 to x only.
                    for (i = StaraIloscPomiarow; i < Pomiary.Length; i++)
                    {
                        int FromnewI = PunktOnumerze(Pomiary[i].From);
                        if (FromnewI >= 0)
                        {
                            if (Punkty[FromnewI].Wyliczony)
                            {
                                int TonewI = PunktOnumerze(Pomiary[i].To);
                                if (!Punkty[TonewI].Wyliczony)
                                {
                                    Punkty[TonewI].x = Punkty[FromnewI].x + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Cos(Pomiary[i].Upad * System.Math.PI / 180) * System.Math.Sin(Pomiary[i].Azymut * System.Math.PI / 180));
                                    Punkty[TonewI].y = Punkty[FromnewI].y + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Cos(Pomiary[i].Upad * System.Math.PI / 180) * System.Math.Cos(Pomiary[i].Azymut * System.Math.PI / 180));
                                    Punkty[TonewI].z = Punkty[FromnewI].z + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Sin(Pomiary[i].Upad * System.Math.PI / 180));
                                    // In the profile, x grows by the shot's horizontal length and
                                    // z by its height change, so consecutive shots unroll into one
                                    // vertical plane. For a splay this x is replaced below.
                                    BocznyRoz[TonewI].x = BocznyRoz[FromnewI].x + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Cos(Pomiary[i].Upad * System.Math.PI / 180));
                                    BocznyRoz[TonewI].y = 0;
                                    BocznyRoz[TonewI].z = BocznyRoz[FromnewI].z + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Sin(Pomiary[i].Upad * System.Math.PI / 180));
                                    BocznyRoz[TonewI].ScrX = 0;
                                    BocznyRoz[TonewI].ScrY = 0;
                                    // The To station takes the shot's splay flag. Placing it sets
                                    // Kontynuuj, so another round runs.
                                    Punkty[TonewI].Domiar = Pomiary[i].Domiar;
                                    Punkty[TonewI].Wyliczony = true;
                                    Kontynuuj = true;
                                    if (!Punkty[TonewI].Domiar)
                                    {
                                        OldPunkt = TonewI;
                                        WczytanyPomiar = i;
                                    }
                                    if (Punkty[TonewI].Domiar)
                                    {
                                        double dpom;
                                            // For a splay, the profile uses only the part of its
                                            // horizontal length along the preceding shot from the
                                            // same From station. The angle difference is wrapped
                                            // into ±π, e.g. 10° − 350° becomes +20°.
                                            // At a passage's end no shot leaves that station: the
                                            // shot ending there is taken instead.
                                            int Odniesienie = PomiarZnumeremFromOdTylu(Pomiary[i].From, 0);
                                            if (Odniesienie < 0) Odniesienie = PomiarZnumeremTo(Pomiary[i].From);
                                            dpom = Pomiary[i].Azymut * System.Math.PI / 180 - Pomiary[Odniesienie].Azymut * System.Math.PI / 180;
                                        if (dpom > System.Math.PI) dpom = dpom - 2 * System.Math.PI;
                                        if (dpom < -System.Math.PI) dpom = dpom + 2 * System.Math.PI;
                                        // For a level splay of length 4 at 90° to the reference
                                        // shot, cos(dpom) is 0, so its profile x equals that of
                                        // its From station.
                                        BocznyRoz[TonewI].x = BocznyRoz[FromnewI].x + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Cos(Pomiary[i].Upad * System.Math.PI / 180) * System.Math.Cos(dpom));
                                    }

                                }

                            }

                        }

                    }

                    // Backward pass, last shot first: a placed To station fixes an unplaced From
                    // station using the reversed shot, with azimuth plus 180° and inclination
                    // negated. With To at the origin, a 10-unit shot at azimuth 0° and inclination
                    // 30° puts From at y ≈ −8.66 and z = −5, and moves the profile x back by the
                    // horizontal length.
                    for (i = Pomiary.Length - 1; i >= StaraIloscPomiarow; i--)
                    {
                        int TonewI = PunktOnumerze(Pomiary[i].To);
                        if (TonewI >= 0)
                        {
                            if (Punkty[TonewI].Wyliczony)
                            {
                                int FromnewI = PunktOnumerze(Pomiary[i].From);
                                if (!Punkty[FromnewI].Wyliczony)
                                {
                                    Punkty[FromnewI].x = Punkty[TonewI].x + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Cos(-Pomiary[i].Upad * System.Math.PI / 180) * System.Math.Sin((Pomiary[i].Azymut + 180) * System.Math.PI / 180));
                                    Punkty[FromnewI].y = Punkty[TonewI].y + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Cos(-Pomiary[i].Upad * System.Math.PI / 180) * System.Math.Cos((Pomiary[i].Azymut + 180) * System.Math.PI / 180));
                                    Punkty[FromnewI].z = Punkty[TonewI].z + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Sin(-Pomiary[i].Upad * System.Math.PI / 180));
                                    BocznyRoz[FromnewI].x = BocznyRoz[TonewI].x - Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Cos(-Pomiary[i].Upad * System.Math.PI / 180));
                                    BocznyRoz[FromnewI].y = 0;
                                    BocznyRoz[FromnewI].z = BocznyRoz[TonewI].z + Convert.ToSingle(Pomiary[i].Odleglosc * System.Math.Sin(-Pomiary[i].Upad * System.Math.PI / 180));
                                    BocznyRoz[FromnewI].ScrX = 0;
                                    BocznyRoz[FromnewI].ScrY = 0;
                                    Punkty[FromnewI].Domiar = Pomiary[i].Domiar;
                                    Punkty[FromnewI].Wyliczony = true;
                                    Kontynuuj = true;
                                }
                            }
                        }
                    }
                    // Runs only when neither pass progressed. An unplaced From station copies the
                    // position of the last non-splay To station seen, and scanning restarts. OstatniPunktCiagu
                    // starts at -1 until such a station has been seen.
                    int OstatniPunktCiagu = -1;
                    for (i = 0; i < Pomiary.Length & !Kontynuuj; i++)
                    {
                        int FromnewI = PunktOnumerze(Pomiary[i].From);
                        if (FromnewI >= 0)
                        {
                            if (!Punkty[FromnewI].Wyliczony)
                            {
                                Punkty[FromnewI].x = Punkty[OstatniPunktCiagu].x;
                                Punkty[FromnewI].y = Punkty[OstatniPunktCiagu].y;
                                Punkty[FromnewI].z = Punkty[OstatniPunktCiagu].z;
                                Punkty[FromnewI].ScrX = Punkty[OstatniPunktCiagu].ScrX;
                                Punkty[FromnewI].ScrY = Punkty[OstatniPunktCiagu].ScrY;
                                Punkty[FromnewI].Wyliczony = Punkty[OstatniPunktCiagu].Wyliczony;
                                BocznyRoz[FromnewI].x = BocznyRoz[OstatniPunktCiagu].x;
                                BocznyRoz[FromnewI].y = BocznyRoz[OstatniPunktCiagu].y;
                                BocznyRoz[FromnewI].z = BocznyRoz[OstatniPunktCiagu].z;
                                BocznyRoz[FromnewI].Wyliczony = BocznyRoz[OstatniPunktCiagu].Wyliczony;
                                BocznyRoz[FromnewI].ScrX = BocznyRoz[OstatniPunktCiagu].ScrX;
                                BocznyRoz[FromnewI].ScrY = BocznyRoz[OstatniPunktCiagu].ScrY;
                                Kontynuuj = true;
                                i = 0;
                            }
                        }
                        int TonewI = PunktOnumerze(Pomiary[i].To);
                        if (TonewI >= 0)
                        {
                            if (!Punkty[TonewI].Domiar)
                            {
                                OstatniPunktCiagu = TonewI;
                            }
                        }
                    }
                }
            }
            // For .TXT data without dimensions, left, right, up and down are rebuilt from splays.
            // Each new shot's values are zeroed, then every splay widens the values of the last
            // non-splay shot before it. The grid is hidden while its cells are rewritten by shot
            // index, with columns 5 to 8 holding left, right, up and down.
            if (TypPliku == TypPlikuTxt && !BylyDomiaryWTxt)
            {
                dataGrid1.Visible = false;
                // OldPunkt starts at the first new shot, so splays that come before any main shot
                // widen that shot's dimensions.
                OldPunkt = StaraIloscPomiarow;
                for (int nrPom = StaraIloscPomiarow; nrPom < Pomiary.Length; nrPom++)
                {
                    Pomiary[nrPom].Lewy = 0;
                    Pomiary[nrPom].Prawy = 0;
                    Pomiary[nrPom].Gora = 0;
                    Pomiary[nrPom].Dol = 0;
                    dataGrid1[nrPom, 5] = Wyspacjuj((Pomiary[nrPom].Lewy).ToString("F", nfi1), 5);
                    dataGrid1[nrPom, 6] = Wyspacjuj((Pomiary[nrPom].Prawy).ToString("F", nfi1), 5);
                    dataGrid1[nrPom, 7] = Wyspacjuj((Pomiary[nrPom].Gora).ToString("F", nfi1), 5);
                    dataGrid1[nrPom, 8] = Wyspacjuj((Pomiary[nrPom].Dol).ToString("F", nfi1), 5);
                    if (Pomiary[nrPom].Domiar)
                    {
                        trPkt3D vec;
                        // The splay's horizontal length is laid along the reference shot's
                        // azimuth, then passed to ObrocOZ with the splay's azimuth in radians. In
                        // the result, positive x widens left, negative x widens right, positive z
                        // widens up and negative z widens down. Each dimension keeps the largest
                        // value met.
                        vec.x = Convert.ToSingle(System.Math.Sin(Pomiary[OldPunkt].Azymut * System.Math.PI / 180) * System.Math.Cos(Pomiary[nrPom].Upad * System.Math.PI / 180) * Pomiary[nrPom].Odleglosc);
                        vec.y = Convert.ToSingle(System.Math.Cos(Pomiary[OldPunkt].Azymut * System.Math.PI / 180) * System.Math.Cos(Pomiary[nrPom].Upad * System.Math.PI / 180) * Pomiary[nrPom].Odleglosc);
                        vec.z = Convert.ToSingle(System.Math.Sin(Pomiary[nrPom].Upad * System.Math.PI / 180) * Pomiary[nrPom].Odleglosc);
                        vec = ObrocOZ(vec, Convert.ToSingle(Pomiary[nrPom].Azymut * System.Math.PI / 180));
                        if (-vec.x > Pomiary[OldPunkt].Prawy) Pomiary[OldPunkt].Prawy = -vec.x;
                        if (vec.x > Pomiary[OldPunkt].Lewy) Pomiary[OldPunkt].Lewy = vec.x;
                        if (vec.z > Pomiary[OldPunkt].Gora) Pomiary[OldPunkt].Gora = vec.z;
                        if (-vec.z > Pomiary[OldPunkt].Dol) Pomiary[OldPunkt].Dol = -vec.z;
                        dataGrid1[OldPunkt, 5] = Wyspacjuj((Pomiary[OldPunkt].Lewy).ToString("F", nfi1), 5);
                        dataGrid1[OldPunkt, 6] = Wyspacjuj((Pomiary[OldPunkt].Prawy).ToString("F", nfi1), 5);
                        dataGrid1[OldPunkt, 7] = Wyspacjuj((Pomiary[OldPunkt].Gora).ToString("F", nfi1), 5);
                        dataGrid1[OldPunkt, 8] = Wyspacjuj((Pomiary[OldPunkt].Dol).ToString("F", nfi1), 5);
                    }
                    else
                    {
                        OldPunkt = nrPom;
                    }
                }
                dataGrid1.Visible = true;
            }
            // Oblicz rozmiary ekranu jaskinii
            max.x = Int32.MinValue;
            min.x = Int32.MaxValue;
            max.y = Int32.MinValue;
            min.y = Int32.MaxValue;
            max.z = Int32.MinValue;
            min.z = Int32.MaxValue;
            maxBRx = Int32.MinValue;
            minBRx = Int32.MaxValue;
            for (int count = 0; count < Punkty.Length; count++)
            {
                if (Punkty[count].x > max.x) max.x = Punkty[count].x;
                if (Punkty[count].y > max.y) max.y = Punkty[count].y;
                if (Punkty[count].z > max.z) max.z = Punkty[count].z;
                if (BocznyRoz[count].x > maxBRx) maxBRx = BocznyRoz[count].x;

                if (Punkty[count].x < min.x) min.x = Punkty[count].x;
                if (Punkty[count].y < min.y) min.y = Punkty[count].y;
                if (Punkty[count].z < min.z) min.z = Punkty[count].z;
                if (BocznyRoz[count].x < minBRx) minBRx = BocznyRoz[count].x;
            }
            size.x = max.x - min.x;
            size.y = max.y - min.y;
            size.z = max.z - min.z;
            sizeBRx = maxBRx - minBRx;
            // Koniec obliczania rozmiarów jaskini
            ZoomPos.x = 0;
            ZoomPos.y = 0;
            ZoomPos.z = 0;
            Zoom = 1.0f;
        }

    }
}
