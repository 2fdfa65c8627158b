/*
 * Loads a survey file into the form's shot table and then computes 3D station coordinates from it.
 * WczytajZbior reads either a TXT file (optional unit line, optional GPS line, a column header
 * line, then one shot per line, with ';' comment lines anywhere) or a DAT file (blocks of shots
 * measured in feet, each block ended by ZnakKoncaBloku). Each shot goes both into the DataTable dt
 * shown by dataGrid1 and into a local shot list, and each new station name goes into a local
 * station list. These lists are then copied into the form-level arrays Pomiary, Punkty and
 * BocznyRoz, either replacing them or appended after the data already loaded. Coordinates are then
 * spread from a known station through the shots, splay-derived passage sizes are filled in for TXT
 * files without them, and the bounding box and zoom state are reset for drawing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using System.Resources;
using Microsoft.Win32;
using System.Xml.Serialization;
using GeoFramework;
using GeoFramework.Gps.PocketPC;

namespace CaveExplorer3
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// The parser is chosen by whether ".TXT" or ".DAT" appears past position 0 of the UpString
        /// form of fname. With Dodawanie true the file is appended: ibrzeg and nrindexu then hold
        /// the counts of shots and stations already loaded, and the new entries are written after
        /// them. With Dodawanie false the table, comments, counters and column-width maxima are
        /// cleared first.
        /// </summary>
        private void WczytajZbior(string fname, bool Dodawanie)
        {
            /* Funkcja wyczytuje z pliku punkty pomiarowe i informacje o połączeniach pomiędzy punktami, a następnie oblicza wspólrzędne 
            punktów pomiarowych i przypisuje im odpowiednie wartości. */
            StreamReader myFile = new StreamReader(fname);
            string s;
            tElement Element;
            int n, nrBlokuFrom, nrBlokuTo, nrindexu, ii;
            tPomiar Pomiar = new tPomiar();

            // The three formats share '.' as the decimal separator. nfi parses input numbers. nfi2
            // formats distances with 3 decimals in meters or 2 in feet. nfi3 formats angles and
            // passage sizes with 1 decimal. Passing false to CultureInfo keeps the user's regional
            // overrides out of these formats.
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            System.Globalization.NumberFormatInfo nfi2 = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            System.Globalization.NumberFormatInfo nfi3 = new System.Globalization.CultureInfo("en-US", false).NumberFormat;
            trPunktPomiarowy PomocniczyPunkt;

            // pmrz collects this file's shots and pktp its distinct station names, in order of
            // first appearance. Both are merged into Pomiary and Punkty after parsing and then
            // cleared.
            List<tPomiar> pmrz = new List<tPomiar>();
            List<trPunktPomiarowy> pktp = new List<trPunktPomiarowy>();
            bool Koniec, PomijajDomiary, KoniecBloku, wasIt, WspolnyPunkt, DodanoPunkt;
            bool wczytywanieGPS = false;
            tPomiar[] TPomiary;
            trPunktPomiarowy[] TPunkty;
            trPunktPomiarowy[] TBocznyRoz;
            int ibrzeg;
            int OstatniPunktCiagu;
            string WORD;
            // fname2 is only compared against upper-case extensions, so the test matches however
            // the extension is written in fname.
            string fname2 = UpString(fname);

            nfi.NumberDecimalSeparator = ".";
            nfi2.NumberDecimalSeparator = ".";
            // The "F" format without a precision uses NumberDecimalDigits. For example, 12.3456
            // shows as "12.346" under SelUnitMetry and as "12.35" under SelUnitStopy.
            if (SelUnit == SelUnitMetry) nfi2.NumberDecimalDigits = 3;
            if (SelUnit == SelUnitStopy) nfi2.NumberDecimalDigits = 2;
            nfi3.NumberDecimalSeparator = ".";
            nfi3.NumberDecimalDigits = 1;

            int nrPom, BiegR;
            trPkt3D Wektor = new trPkt3D();
            int w2;
            // BylWczytanyPlikDat is reset here and set true again only in the DAT branch.
            LastFileName = fname;
            BylWczytanyPlikDat = false;
            // In append mode the existing station count (0 when Punkty is null) and shot count
            // become offsets. New stations go from Punkty[nrindexu] on and new shots from
            // Pomiary[ibrzeg] on, and the propagation passes below start at ibrzeg.
            if (Dodawanie) 
            {
                if (Punkty != null)
                {
                    nrindexu = Punkty.Length;
                }
                else
                {
                    nrindexu = 0;
                }
                ibrzeg = IloscPomiarowZdomiaramiK;
            }
            else
            {
                // A fresh load starts both offsets at 0 and unbinds the grid before its table is
                // emptied.
                ibrzeg = 0;
                IloscPomiarow = 0;
                IloscPomiarowZdomiaramiK = 0;
                nrindexu = 0;
                // The grid is unbound while the table fills, so its cell events do not run on it.
                dataGrid1.DataSource = null;
                dt.Rows.Clear();
                ListaKomentarzy.Clear();
                MaxSizeOd = 0;
                MaxSizeDo = 0;
                MaxSizeKomentarz = 0;
            }
            // nrBlokuTo counts shot lines in the TXT first pass and parsed shots in the DAT
            // branch. The splay-flag pass below uses it to bound its range.
            PomijajDomiary = false;
            nrBlokuTo = 0;
            // PomocniczyPunkt is the template for every new station: zero coordinates and screen
            // position, Domiar and Wyliczony false. Only nrPunktu changes before each Add. Its
            // fields are assigned without construction, so it is a struct, and each Add stores a
            // separate copy.
            PomocniczyPunkt.x = 0.0F;
            PomocniczyPunkt.y = 0.0F;
            PomocniczyPunkt.z = 0.0F;
            PomocniczyPunkt.ScrX = 0;
            PomocniczyPunkt.ScrY = 0;
            PomocniczyPunkt.nrPunktu = "";
            PomocniczyPunkt.Domiar = false;
            PomocniczyPunkt.Wyliczony = false;
            // FileUnit stays meters unless a TXT header line contains FEET.
            FileUnit = SelUnitMetry;//(Meter);
            WspolnyPunkt = false;
            // PozycjaZGPS starts as the current position. It is replaced by the file's GPS line
            // only when appending a file that has one.
            tGPSPozycjaGeo PozycjaZGPS = AktualnaPozycja;
            // The TXT branch reads the file twice. The first pass finds the header lines and
            // counts shot lines into nrBlokuTo. The second pass reopens the file, skips the same
            // header lines while storing comments, and then reads exactly nrBlokuTo shots.
            if (fname2.IndexOf(".TXT") > 0)
            {
                TypPliku = TypPlikuTxt;
                bool HaveUnit = false;
                // Each skip step drops leading ';' lines, then one blank line, then more ';'
                // lines. For example, ";a", "", ";b", "METER" leaves s as "METER". Only a single
                // blank line between comment groups is passed over.
                s = myFile.ReadLine();// 1
                int ileKomentarzy = 0;
                if (s.Length>0) while (s.Length > 0 && s[0] == ';') {
                    s=myFile.ReadLine();
                    ileKomentarzy++;
                };
                if (s == "") s = myFile.ReadLine();
                if (s.Length>0) while (s.Length > 0 && s[0] == ';') {
                    s=myFile.ReadLine();
                    ileKomentarzy++;
                };
                // WORD is the first non-comment line. If it contains METER, METR or FEET it is the
                // unit line, HaveUnit is set, and the next line becomes WORD. Otherwise nothing is
                // consumed, and WORD is checked for GPS or taken as the column header line.
                WORD = UpString(s);
                if ((WORD.IndexOf("METER") >= 0) | (WORD.IndexOf("METR") >= 0))
                {
                    FileUnit = SelUnitMetry;//Meter;
                    s = myFile.ReadLine();//wiersz unit
                    if (s.Length>0) while (s.Length > 0 && s[0] == ';') {
                        s=myFile.ReadLine();
                        ileKomentarzy++;
                    };
                    if (s == "") s = myFile.ReadLine();
                    if (s.Length>0) while (s.Length > 0 && s[0] == ';') {
                        s=myFile.ReadLine();
                        ileKomentarzy++;
                    };
                    WORD = UpString(s);
                    HaveUnit = true;
                }
                else
                {
                    if (WORD.IndexOf("FEET") >= 0)
                    {
                        FileUnit = SelUnitStopy;//Feet;
                        s = myFile.ReadLine();//wiersz unit
                        if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                            {
                                s = myFile.ReadLine();
                                ileKomentarzy++;
                            };
                        if (s == "") s = myFile.ReadLine();
                        if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                            {
                                s = myFile.ReadLine();
                                ileKomentarzy++;
                            };
                        WORD = UpString(s);
                        HaveUnit = true;
                    }
                }
                // On a fresh load the dataset loses any earlier GPS position unless this file
                // supplies one. In append mode the earlier dataset's flag is kept.
                if (!Dodawanie)
                {
                    ZbiorPosiadaPozycjeGPS = false;
                }
                wczytywanieGPS = false;
                // A GPS line is parsed by LiniaToGPSPozycja. On a fresh load it becomes the
                // dataset's position and the current position. In append mode it is kept in
                // PozycjaZGPS, and wczytywanieGPS marks it for the link shot built after parsing.
                // The line after it is the column header.
                if (WORD.IndexOf("GPS") >= 0)
                {
                    tGPSPozycja poz = LiniaToGPSPozycja(s);
                    if (!Dodawanie)
                    {
                        PozycjaZbioru = PodstawPosDoPosGeo(poz); AktualnaPozycja = PozycjaZbioru;
                        ZbiorPosiadaPozycjeGPS = true;
                        labelSourceValue.Text = strZrodloPozycjiFile;
                    }
                    else
                    {
                        PozycjaZGPS = PodstawPosDoPosGeo(poz);
                        wczytywanieGPS = true;
                    }
                    s = myFile.ReadLine();//wiersz od do distance azimut
                    if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                        {
                            s = myFile.ReadLine();
                            ileKomentarzy++;
                        }
                    if (s == "") s = myFile.ReadLine();
                    if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                        {
                            s = myFile.ReadLine();
                            ileKomentarzy++;
                        }
                }
                // Counting starts after the column header. A ';' line counts as a comment. A blank
                // line is replaced by the next line. Any other non-empty line counts as one shot,
                // so "A B 5 90 0" adds 1 to nrBlokuTo.
                while (!myFile.EndOfStream)//zliczanie ilości pomiarów
                {
                    s = myFile.ReadLine();
                    if ((s != "") & (s != null)) if (s[0] == ';') ileKomentarzy++;
                    if (s == "") s = myFile.ReadLine();
                    if ((s != "") & (s != null)) if (s[0] != ';') nrBlokuTo++;
                }
                myFile.Close();
                int IndexGdziePrzerwano=0;
                // The file is reopened so the second pass starts again at its first line.
                myFile = new StreamReader(fname);
                // The unit line is consumed here only when the first pass found one. Each ';' line
                // is stored with DodajKomentarz at IndexGdziePrzerwano - 1, which is the count of
                // lines read so far minus one. A blank line skipped by the extra ReadLine does not
                // advance that count.
                if (HaveUnit)
                {
                    s = myFile.ReadLine();
                    IndexGdziePrzerwano++;
                    if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                        {
                            DodajKomentarz(IndexGdziePrzerwano - 1, s);
                            s = myFile.ReadLine();
                            IndexGdziePrzerwano++;
                        };
                    if (s == "") s = myFile.ReadLine();
                    if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                        {
                            DodajKomentarz(IndexGdziePrzerwano - 1, s);
                            s = myFile.ReadLine();
                            IndexGdziePrzerwano++;
                        };
                }
                // The GPS line is skipped only if this file has one, as in the first pass. In
                // append mode ZbiorPosiadaPozycjeGPS comes from the earlier dataset, so it counts
                // only on a fresh load.
                if ((!Dodawanie & ZbiorPosiadaPozycjeGPS) | wczytywanieGPS)
                {
                    s = myFile.ReadLine();
                    IndexGdziePrzerwano++;
                    if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                        {
                            DodajKomentarz(IndexGdziePrzerwano - 1, s);
                            s = myFile.ReadLine();
                            IndexGdziePrzerwano++;
                        };
                    if (s == "") s = myFile.ReadLine();
                    if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                        {
                            DodajKomentarz(IndexGdziePrzerwano - 1, s);
                            s = myFile.ReadLine();
                            IndexGdziePrzerwano++;
                        };
                }
                // This reads the column header line, which holds no shot. Comments after it are
                // stored.
                s = myFile.ReadLine();
                IndexGdziePrzerwano++;
                if (s == "") s = myFile.ReadLine();
                if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                    {
                        DodajKomentarz(IndexGdziePrzerwano - 1, s);
                        s = myFile.ReadLine();
                        IndexGdziePrzerwano++;
                    };
                //pierwsza linia
                try
                {
                    // Fields are taken in order with dajElement: From, To, distance, azimuth,
                    // inclination, then optional Lewy, Prawy, Gora and Dol, then free comment
                    // text. Distance and the four sizes pass through fUnitsToUnits. Angles are
                    // used as written.
                    for (nrBlokuFrom = 0; nrBlokuFrom < nrBlokuTo; nrBlokuFrom++)
                    {
                        s = myFile.ReadLine();
                        IndexGdziePrzerwano++;
                        if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                            {
                                DodajKomentarz(IndexGdziePrzerwano - 1, s);
                                s = myFile.ReadLine();
                                IndexGdziePrzerwano++;
                            };
                        if (s == "") s = myFile.ReadLine();
                        if (s.Length > 0) while (s.Length > 0 && s[0] == ';')
                            {
                                DodajKomentarz(IndexGdziePrzerwano - 1, s);
                                s = myFile.ReadLine();
                                IndexGdziePrzerwano++;
                            };
                        // dr is a form-level row. It is filled along with Pomiar and added to dt
                        // only after the whole line has parsed, so a line that fails adds no row.
                        dr = dt.NewRow();
                        Element = dajElement(s, 0);
                        Pomiar.From = Element.s;
                        // MaxSizeOd, MaxSizeDo and MaxSizeKomentarz keep the longest text seen,
                        // for the column widths set after parsing.
                        dr["Od"] = Pomiar.From; if (Element.s.Length > MaxSizeOd) MaxSizeOd = Element.s.Length;
                        Element = dajElement(s, Element.IndexKonca + 1);
                        Pomiar.To = Element.s; dr["Do"] = Pomiar.To; if (Element.s.Length > MaxSizeDo) MaxSizeDo = Element.s.Length;
                        Element = dajElement(s, Element.IndexKonca + 1);
                        // A value Convert.ToSingle cannot parse throws and jumps to the outer
                        // catch. That shows strNieWlasciwaPostacDanych with the line and stops
                        // reading shots, but the shots already added stay in pmrz and dt.
                        Pomiar.Odleglosc = fUnitsToUnits(System.Convert.ToSingle(Element.s, nfi));
                        dr["Odleglosc"] = Wyspacjuj(Pomiar.Odleglosc.ToString("F", nfi2), 7);
                        Element = dajElement(s, Element.IndexKonca + 1);
                        Pomiar.Azymut = System.Convert.ToSingle(Element.s, nfi);
                        dr["Azymut"] = Wyspacjuj(Pomiar.Azymut.ToString("F", nfi3), 5);
                        Element = dajElement(s, Element.IndexKonca + 1);
                        Pomiar.Upad = System.Convert.ToSingle(Element.s, nfi);
                        dr["Upad"] = Wyspacjuj(Pomiar.Upad.ToString("F", nfi3), 5);
                        // w2 keeps the end of the inclination field, so the comment starts there
                        // when the four size fields are absent or do not parse.
                        w2 = Element.IndexKonca;
                        // A failure in any size field is caught here, not in the outer catch, and
                        // sets BylyDomiaryWTxt false. The flag is rewritten for each line, so
                        // after the loop it reflects the last shot line read.
                        try {
                            Element = dajElement(s, Element.IndexKonca + 1);
                            Pomiar.Lewy = fUnitsToUnits(System.Convert.ToSingle(Element.s, nfi));
                            dr["Lewy"] = Wyspacjuj(Pomiar.Lewy.ToString("F", nfi3), 5);
                            Element = dajElement(s, Element.IndexKonca + 1);
                            Pomiar.Prawy = fUnitsToUnits(System.Convert.ToSingle(Element.s, nfi));
                            dr["Prawy"] = Wyspacjuj(Pomiar.Prawy.ToString("F", nfi3), 5);
                            Element = dajElement(s, Element.IndexKonca + 1);
                            Pomiar.Gora = fUnitsToUnits(System.Convert.ToSingle(Element.s, nfi));
                            dr["Gora"] = Wyspacjuj(Pomiar.Gora.ToString("F", nfi3), 5);
                            Element = dajElement(s, Element.IndexKonca + 1);
                            Pomiar.Dol = fUnitsToUnits(System.Convert.ToSingle(Element.s, nfi));
                            dr["Dol"] = Wyspacjuj(Pomiar.Dol.ToString("F", nfi3), 5);BylyDomiaryWTxt=true;
                            w2 = Element.IndexKonca;
                        } catch{
                            BylyDomiaryWTxt=false;
                        }
                        Pomiar.Komentarz = "";
                        // At most one Tab and then one space at w2 are skipped before the rest of
                        // the line is copied into Komentarz.
                        if (w2 < s.Length)
                            if (s[w2] == Tab)
                            {
                                w2++;
                            }
                        if (w2 < s.Length)
                            if (s[w2] == ' ')
                            {
                                w2++;
                            }
                        for (int i = w2; i < s.Length; i++)
                        {
                            Pomiar.Komentarz = Pomiar.Komentarz + s[i];
                        }
                        dr["Komentarz"] = Pomiar.Komentarz;
                        if (Pomiar.Komentarz.Length > MaxSizeKomentarz) MaxSizeKomentarz = Pomiar.Komentarz.Length;
                        // The marker "#|PCL#" or "#|XXX#" anywhere in the line sets Wygas. The
                        // link shot built in append mode uses the same "#|PCL#" marker.
                        if ((s.IndexOf("#|PCL#") >= 0) | (s.IndexOf("#|XXX#") >= 0))
                            Pomiar.Wygas = true;
                        else
                            Pomiar.Wygas = false;
                        pmrz.Add(Pomiar);
                        dt.Rows.Add(dr);
                        IloscPomiarow++;
                        // Station names are deduplicated by a linear search of pktp, From before
                        // To. A fresh file's first From therefore becomes pktp[0] and later
                        // Punkty[0], which is the station anchored at the origin.
                        wasIt = false;
                        for (ii = 0; ii < pktp.Count; ii++)
                        {
                            if (Pomiar.From == pktp[ii].nrPunktu)
                            {
                                wasIt = true;
                                break;
                            }
                        }
                        if (!wasIt)
                        {
                            PomocniczyPunkt.nrPunktu = Pomiar.From;
                            pktp.Add(PomocniczyPunkt);
                        }
                        wasIt = false;
                        for (ii = 0; ii < pktp.Count; ii++)
                        {
                            if (Pomiar.To == pktp[ii].nrPunktu)
                            {
                                wasIt = true;
                                break;
                            }
                        }
                        if (!wasIt)
                        {
                            PomocniczyPunkt.nrPunktu = Pomiar.To;
                            pktp.Add(PomocniczyPunkt);
                        }
                    }
                    // Trailing lines after the counted shots are kept only as comments. Any other
                    // line is passed over.
                    while (!myFile.EndOfStream)
                    {
                        s = myFile.ReadLine();
                        IndexGdziePrzerwano++;
                        // Each comment line advances IndexGdziePrzerwano. At end of stream s
                        // becomes "", which ends the inner loop without another read.
                        while (s.Length > 0 && s[0] == ';')
                        {
                            if (s[0] == ';')
                            {
                                DodajKomentarz(IndexGdziePrzerwano - 1, s);
                                if (!myFile.EndOfStream)
                                {
                                    s = myFile.ReadLine();
                                }
                                else
                                {
                                    s = "";
                                }
                                IndexGdziePrzerwano++;
                            }
                        }
                    }
                }
                catch
                {
                    // s is appended so the message shows the line being parsed when the error
                    // happened.
                    MessageBox.Show(strNieWlasciwaPostacDanych + s);
                }
                myFile.Close();
            }
            // A DAT file is read block by block. After the first line is discarded, each block
            // skips 8 lines, then reads shots until a line contains ZnakKoncaBloku. One more line
            // is then read. Reading stops when that line is null, contains ZnakKoncaZbioru, or is
            // the end of the stream.
            if (fname2.IndexOf(".DAT") > 0)
            {
                TypPliku = TypPlikuDat;
                BylWczytanyPlikDat = true;
                // PomijajDomiary stays true for DAT, so the splay (Domiar) flags are not derived from
                // SeparatorDomiaru for these shots. They keep Domiar = false.
                Koniec = false; PomijajDomiary = true;
                // These fields are set once and not read from DAT lines, apart from Komentarz and
                // Wygas, which are reset for each shot below.
                Pomiar.Domiar = false;
                Pomiar.Wygas = false;
                Pomiar.Komentarz = "";
                s = myFile.ReadLine();
                while (!Koniec)
                {
                    // The loop variable ii is reused here only to discard the 8 lines at the start
                    // of each block.
                    for (ii = 0; ii < 8; ii++)
                        s = myFile.ReadLine();
                    KoniecBloku = false;

                    while (!KoniecBloku)
                    {
                        try
                        {
                            s = myFile.ReadLine();
                            dr = dt.NewRow();
                            if ((s.IndexOf(ZnakKoncaBloku, 0)) < 0)
                            {
                                Element = dajElement(s, 0);
                                Pomiar.From = Element.s;
                                dr["Od"] = Element.s; if (Element.s.Length > MaxSizeOd) MaxSizeOd = Element.s.Length;
                                Element = dajElement(s, Element.IndexKonca + 1);
                                Pomiar.To = Element.s;
                                dr["Do"] = Element.s; if (Element.s.Length > MaxSizeDo) MaxSizeDo = Element.s.Length;
                                Element = dajElement(s, Element.IndexKonca + 1);
                                // DAT lengths are in feet. FeetsToUnits converts them, and the
                                // result is rounded to 2 decimals: 3.14159 becomes
                                // Math.Round(314.159) / 100 = 3.14.
                                Pomiar.Odleglosc = FeetsToUnits(System.Convert.ToSingle(Element.s, nfi));
                                Pomiar.Odleglosc = System.Convert.ToSingle(Math.Round(Pomiar.Odleglosc * 100) / 100);
                                dr["Odleglosc"] = Wyspacjuj(Pomiar.Odleglosc.ToString("F", nfi2), 7);
                                Element = dajElement(s, Element.IndexKonca + 1);
                                Pomiar.Azymut = System.Convert.ToSingle(Element.s, nfi);
                                dr["Azymut"] = Wyspacjuj(Pomiar.Azymut.ToString("F", nfi3), 5);
                                Element = dajElement(s, Element.IndexKonca + 1);
                                Pomiar.Upad = System.Convert.ToSingle(Element.s, nfi);
                                dr["Upad"] = Wyspacjuj(Pomiar.Upad.ToString("F", nfi3), 5);
                                // The DAT size fields come in the order Lewy, Gora, Dol, Prawy,
                                // which differs from TXT order. The grid columns are filled by
                                // name, so both formats show the same layout.
                                Element = dajElement(s, Element.IndexKonca + 1);
                                Pomiar.Lewy = FeetsToUnits(System.Convert.ToSingle(Element.s, nfi));
                                Pomiar.Lewy = System.Convert.ToSingle(Math.Round(Pomiar.Lewy * 100) / 100);
                                dr["Lewy"] = Wyspacjuj(Pomiar.Lewy.ToString("F", nfi3), 5);
                                Element = dajElement(s, Element.IndexKonca + 1);
                                Pomiar.Gora = FeetsToUnits(System.Convert.ToSingle(Element.s, nfi));
                                Pomiar.Gora = System.Convert.ToSingle(Math.Round(Pomiar.Gora * 100) / 100);
                                dr["Gora"] = Wyspacjuj(Pomiar.Gora.ToString("F", nfi3), 5);
                                Element = dajElement(s, Element.IndexKonca + 1);
                                Pomiar.Dol = FeetsToUnits(System.Convert.ToSingle(Element.s, nfi));
                                Pomiar.Dol = System.Convert.ToSingle(Math.Round(Pomiar.Dol * 100) / 100);
                                dr["Dol"] = Wyspacjuj(Pomiar.Dol.ToString("F", nfi3), 5);
                                Element = dajElement(s, Element.IndexKonca + 1);
                                Pomiar.Prawy = FeetsToUnits(System.Convert.ToSingle(Element.s, nfi));
                                Pomiar.Prawy = System.Convert.ToSingle(Math.Round(Pomiar.Prawy * 100) / 100);
                                dr["Prawy"] = Wyspacjuj(Pomiar.Prawy.ToString("F", nfi3), 5);
                                Pomiar.Komentarz = "";
                                // The comment is everything from the end index of the last size
                                // field to the end of the line, with no separator skipped.
                                for (int i = Element.IndexKonca; i < s.Length; i++)
                                    Pomiar.Komentarz = Pomiar.Komentarz + s[i];
                                dr["Komentarz"] = Pomiar.Komentarz;
                                if (Pomiar.Komentarz.Length > MaxSizeKomentarz) MaxSizeKomentarz = Pomiar.Komentarz.Length;
                                if ((s.IndexOf("#|PCL#") >= 0) | (s.IndexOf("#|XXX#") >= 0))
                                    Pomiar.Wygas = true;
                                else
                                    Pomiar.Wygas = false;
                                pmrz.Add(Pomiar);
                                dt.Rows.Add(dr);
                                IloscPomiarow++;
                                nrBlokuTo++;
                                wasIt = false;
                                for (ii = 0; ii < pktp.Count; ii++)
                                {
                                    if (Pomiar.From == pktp[ii].nrPunktu)
                                    {
                                        wasIt = true;
                                        break;
                                    }
                                }
                                if (!wasIt)
                                {
                                    PomocniczyPunkt.nrPunktu = Pomiar.From;
                                    pktp.Add(PomocniczyPunkt);
                                }
                                wasIt = false;
                                for (ii = 0; ii < pktp.Count; ii++)
                                {
                                    if (Pomiar.To == pktp[ii].nrPunktu)
                                    {
                                        wasIt = true;
                                        break;
                                    }
                                }
                                if (!wasIt)
                                {
                                    PomocniczyPunkt.nrPunktu = Pomiar.To;
                                    pktp.Add(PomocniczyPunkt);
                                }
                            }
                            else
                            {
                                KoniecBloku = true;
                            }
                        }
                        catch
                        {
                            MessageBox.Show(strNieWlasciwaPostacDanych);
                            myFile.Close();
                            Koniec = true;
                            break;
                        }
                    }
                    if (Koniec)
                        break;
                    // The line after a block end is checked for the file-end conditions. If none
                    // is met, the next block begins with its 8 skipped lines.
                    s = myFile.ReadLine();
                    if (s == null || (s.IndexOf(ZnakKoncaZbioru, 0) >= 0) | (myFile.EndOfStream))
                    {
                        Koniec = true;
                    }
                }
                myFile.Close();
            }
            // A file of neither type is closed here.
            myFile.Close();
            // The new file is treated as sharing a station with the loaded survey when any of its
            // shots has an endpoint whose PunktOnumerze index falls below nrindexu, the station
            // count from before this call.
            if (Dodawanie)
            {
                for (int i = 0; i < pmrz.Count; i++)
                {
                    int FromIndex=PunktOnumerze(pmrz[i].From);
                    int ToIndex = PunktOnumerze(pmrz[i].To);
                    if ((FromIndex >= 0 & FromIndex < nrindexu) | (ToIndex >= 0 & ToIndex < nrindexu))
                    {
                        WspolnyPunkt=true;
                        break;
                    }
                }
            }
            // When a GPS-tagged file is appended to a GPS-tagged survey with no shared station,
            // one shot is built to link them. It runs from the survey's first station to the
            // file's first From and has zero passage sizes. Its To is already in pktp, so no
            // station is added for it.
            if (Dodawanie & ZbiorPosiadaPozycjeGPS & wczytywanieGPS & !WspolnyPunkt)
            {
                Pomiar.From = Pomiary[0].From;
                Pomiar.To = pmrz[0].From;
                Pomiar.Lewy = 0.0F;
                Pomiar.Prawy = 0.0F;
                Pomiar.Gora = 0.0F;
                Pomiar.Dol = 0.0F;
                Pomiar.Domiar = false;
                Pomiar.Wygas = true;
                Pomiar.Komentarz = "#|PCL#";
                // Both positions are built from latitude, longitude and D and converted to WGS84
                // Cartesian points. The straight-line distance between them becomes Odleglosc, and
                // the bearing from the survey's position to the file's position becomes Azymut.
                GeoFramework.Position3D PozycjaZbioru3D=new GeoFramework.Position3D(PozycjaZbioru.P.Latitude,PozycjaZbioru.P.Longitude,PozycjaZbioru.D);
                GeoFramework.Position3D PozycjaZGPS3D=new GeoFramework.Position3D(PozycjaZGPS.P.Latitude,PozycjaZGPS.P.Longitude,PozycjaZGPS.D);
                GeoFramework.CartesianPoint CPoint1 = PozycjaZbioru3D.ToCartesianPoint(Ellipsoid.Wgs1984);
                GeoFramework.CartesianPoint CPoint2 = PozycjaZGPS3D.ToCartesianPoint(Ellipsoid.Wgs1984);
                float XX, YY, ZZ, Downw;
                XX = Convert.ToSingle(CPoint1.X.ToMeters().Value - CPoint2.X.ToMeters().Value);
                YY = Convert.ToSingle(CPoint1.Y.ToMeters().Value - CPoint2.Y.ToMeters().Value);
                ZZ = Convert.ToSingle(CPoint1.Z.ToMeters().Value - CPoint2.Z.ToMeters().Value);
                Pomiar.Odleglosc = MetryToUnits(Convert.ToSingle(Math.Sqrt(XX * XX + YY * YY + ZZ * ZZ)));
                Pomiar.Azymut = Convert.ToSingle(PozycjaZbioru3D.BearingTo(PozycjaZGPS.P).DecimalDegrees);
                // Upad is asin(height difference / distance) in degrees, and both lengths pass
                // through MetryToUnits first. For example, 100 m apart with the file's position 10
                // m higher gives asin(0.1) ≈ 5.74°.
                Downw = MetryToUnits(Convert.ToSingle(PozycjaZGPS3D.Altitude.ToMeters().Value - PozycjaZbioru3D.Altitude.ToMeters().Value));
                Pomiar.Upad = Convert.ToSingle(Math.Asin(Downw / Pomiar.Odleglosc)*180/Math.PI);
                dr = dt.NewRow();
                dr["Od"] = Pomiar.From;
                dr["Do"] = Pomiar.To;
                dr["Odleglosc"] = Wyspacjuj(Pomiar.Odleglosc.ToString("F", nfi2), 7);
                dr["Azymut"] = Wyspacjuj(Pomiar.Azymut.ToString("F", nfi3), 5);
                dr["Upad"] = Wyspacjuj(Pomiar.Upad.ToString("F", nfi3), 5);
                dr["Lewy"] = Wyspacjuj(Pomiar.Lewy.ToString("F", nfi3), 5);
                dr["Prawy"] = Wyspacjuj(Pomiar.Prawy.ToString("F", nfi3), 5);
                dr["Gora"] = Wyspacjuj(Pomiar.Gora.ToString("F", nfi3), 5);
                dr["Dol"] = Wyspacjuj(Pomiar.Dol.ToString("F", nfi3), 5);
                dr["Komentarz"] = Pomiar.Komentarz;
                dt.Rows.Add(dr);
                // The link shot is appended after all of this file's shots. When every counted
                // shot was read, its index is ibrzeg + nrBlokuTo, just past the splay-flag range
                // below, so it keeps Domiar false.
                pmrz.Add(Pomiar);
                IloscPomiarow++;
            }

            // Text columns are one character wider than their longest value, and numeric columns
            // are fixed at 8 or 6 characters. For example, MaxSizeOd 4 with FontWidth 7 gives (4 +
            // 1) * 7 = 35 pixels.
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
            // The shot count grows by this file's shots, including any link shot, and sets the new
            // size of Pomiary.
            IloscPomiarowZdomiaramiK += pmrz.Count;
            // Arrays are resized by copying the old contents into temporaries, allocating larger
            // arrays, and copying back into the first ibrzeg or nrindexu slots. Station arrays get
            // 2 spare slots in append mode and 1 on a fresh load. Spare slots keep default values,
            // so the bounding-box scan below also sees a point at the origin.
            if (Dodawanie)
            {
                TPomiary = new tPomiar[ibrzeg];
                for (n = 0; n < ibrzeg; n++)
                    TPomiary[n] = Pomiary[n];
                TPunkty = new trPunktPomiarowy[nrindexu];
                for (ii = 0; ii < nrindexu; ii++)
                    TPunkty[ii] = Punkty[ii];
                TBocznyRoz = new trPunktPomiarowy[nrindexu];
                for (ii = 0; ii < nrindexu; ii++)
                    TBocznyRoz[ii] = BocznyRoz[ii];
                Pomiary = new tPomiar[IloscPomiarowZdomiaramiK];
                Punkty = new trPunktPomiarowy[nrindexu + pktp.Count + 2];
                BocznyRoz = new trPunktPomiarowy[nrindexu + pktp.Count + 2];
                for (n = 0; n < ibrzeg; n++)
                    Pomiary[n] = TPomiary[n];
                for (ii = 0; ii < nrindexu; ii++)
                    Punkty[ii] = TPunkty[ii];
                for (ii = 0; ii < nrindexu; ii++)
                    BocznyRoz[ii] = TBocznyRoz[ii];
            }
            else
            {
                Pomiary = new tPomiar[IloscPomiarowZdomiaramiK];
                Punkty = new trPunktPomiarowy[pktp.Count + 1];
                BocznyRoz = new trPunktPomiarowy[pktp.Count + 1];
            }
            // New shots and stations are placed directly after the old ones, so old indices stay
            // valid for existing references into Pomiary and Punkty.
            for (ii = 0; ii < pmrz.Count; ii++)
            {
                Pomiary[ibrzeg+ii] = pmrz[ii];
            }
            for (ii = 0; ii < pktp.Count; ii++)
            {
                Punkty[nrindexu + ii] = pktp[ii];
            }
            pmrz.Clear();
            pktp.Clear();
            // A TXT shot is a splay (Domiar) when its To name contains SeparatorDomiaru. For
            // example, with ibrzeg 10 and nrBlokuTo 5, Pomiary must hold at least 15 entries, and
            // indices 10 to 14 are flagged.
            if ((Pomiary.Length > 0) && (!PomijajDomiary))
            {
                if (Pomiary.Length > ibrzeg + nrBlokuTo - 1)
                {
                    for (ii = ibrzeg; ii < ibrzeg+nrBlokuTo; ii++)
                    {
                        if (Pomiary[ii].To.IndexOf(SeparatorDomiaru) < 0)
                            Pomiary[ii].Domiar = false;
                        else
                            Pomiary[ii].Domiar = true;
                    }
                }
            }
            // Rebinding after all rows are in place makes the grid pick up the filled table.
            dataGrid1.DataSource = null;
            dataGrid1.DataSource = dt;
            dataGrid1.Refresh();
            // On a fresh load the first shot's From station is fixed at the origin and marked
            // Wyliczony, which seeds the propagation below. In append mode no new anchor is set,
            // so new stations are reached through shared stations, the link shot or the fallback
            // copy.
            if ((Pomiary.Length > 0) && !(Dodawanie)) {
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

            // Prefiks collects the leading characters common to every From and To name. It ends at
            // the first differing character or at the shortest name.
            Koniec = false;
            nrindexu = 0;
            Prefiks = "";
            while (!Koniec && Pomiary.Length > 0)//szukanie prefiksu
            {
                // One character position is tested per round, against every shot's From and To.
                // For example, with names P1, P12 and P2, round 0 adds "P", and round 1 stops on
                // '1' versus '2', leaving Prefiks "P".
                for (ii = 0; ii < Pomiary.Length; ii++)
                {
                    if (nrindexu >= Pomiary[0].From.Length || nrindexu >= Pomiary[ii].From.Length || nrindexu >= Pomiary[ii].To.Length
                        || (Pomiary[0].From[nrindexu] != Pomiary[ii].From[nrindexu]) | (Pomiary[0].From[nrindexu] != Pomiary[ii].To[nrindexu])) Koniec = true;
                }
                if (!Koniec) Prefiks = Prefiks + Pomiary[0].From[nrindexu++];
            }

            OstatniPunktCiagu = 0;
            BiegR = 0;
            // Coordinate propagation repeats until a full round computes no new point (DodanoPunkt
            // false). Each round runs a forward pass over shots whose From is known, then a
            // backward pass over shots whose To is known.
            if (Pomiary.Length > 0)
            {
                DodanoPunkt = true;
                n = -1;
                while (DodanoPunkt)
                {
                    ii = ibrzeg;
                    DodanoPunkt = false;
                    Koniec = false;
                    while (!Koniec)
                    {
                        // The forward pass runs from ibrzeg to the end. Each shot whose From is
                        // placed and whose To is not yet placed gives To its position from
                        // distance, azimuth and inclination.
                        nrindexu = PunktOnumerze(Pomiary[ii].From);
                        if ((nrindexu >= 0) && (Punkty[nrindexu].Wyliczony))
                        {
                            n = PunktOnumerze(Pomiary[ii].To);
                            if (!Punkty[n].Wyliczony)
                            {
                                // Azimuth is measured from +y toward +x, and inclination upward.
                                // For example, 10 m at azimuth 90° and Upad 30° adds dx =
                                // 10·cos30·sin90 = 8.66, dy ≈ 0 and dz = 10·sin30 = 5.
                                Punkty[n].x = Punkty[nrindexu].x + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Cos(Pomiary[ii].Upad * Math.PI / 180)
                                               * Math.Sin(Pomiary[ii].Azymut * Math.PI / 180));
                                Punkty[n].y = Punkty[nrindexu].y + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Cos(Pomiary[ii].Upad * Math.PI / 180)
                                               * Math.Cos(Pomiary[ii].Azymut * Math.PI / 180));
                                Punkty[n].z = Punkty[nrindexu].z
                                               + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Sin(Pomiary[ii].Upad * Math.PI / 180));

                                // BocznyRoz is the profile view. x accumulates horizontal length
                                // along the route and z accumulates height, with y always 0. The
                                // example shot moves the profile point by x + 8.66 and z + 5.
                                BocznyRoz[n].x = BocznyRoz[nrindexu].x + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Cos(Pomiary[ii].Upad * Math.PI / 180));
                                BocznyRoz[n].y = 0;
                                BocznyRoz[n].z = BocznyRoz[nrindexu].z + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Sin(Pomiary[ii].Upad * Math.PI / 180));
                                BocznyRoz[n].ScrX = 0;
                                BocznyRoz[n].ScrY = 0;

                                Punkty[n].Domiar = Pomiary[ii].Domiar;
                                Punkty[n].Wyliczony = true;
                                DodanoPunkt = true;
                                // The last main (non-splay) shot reached is remembered in
                                // OstatniPunktCiagu and BiegR.
                                if (!Punkty[n].Domiar)
                                {
                                    OstatniPunktCiagu = n;
                                    BiegR = ii;
                                }
                                // A splay is placed in the profile by its azimuth relative to the
                                // main shot leaving its From station or, at a passage's end, the
                                // shot that ends at its From station. The difference is wrapped to
                                // -pi..pi, so only the along-passage component cos(dpom) moves it
                                // in x.
                                if (Punkty[n].Domiar)
                                {
                                    double dpom;
                                    // For example, a splay at 350° measured against a main shot at
                                    // 10° gives 340°, which wraps to -20°. With cos(-20°) ≈ 0.94,
                                    // the splay moves x by 0.94 times its horizontal length.
                                    int odniesienie = PomiarZnumeremFromOdTylu(Pomiary[ii].From, 0);
                                    if (odniesienie < 0) odniesienie = PomiarZnumeremTo(Pomiary[ii].From);
                                    dpom = Pomiary[ii].Azymut * Math.PI / 180 - Pomiary[odniesienie].Azymut * Math.PI / 180;
                                    if (dpom > Math.PI) dpom = dpom - Math.PI * 2;
                                    if (dpom < -Math.PI) dpom = dpom + Math.PI * 2;
                                    BocznyRoz[n].x = BocznyRoz[nrindexu].x + (float)(Pomiary[ii].Odleglosc * Math.Cos(Pomiary[ii].Upad * Math.PI / 180) * Math.Cos(dpom));
                                }
                            }
                        }
                        ii++;
                        if (ii >= Pomiary.Length)
                        {
                            Koniec = true;
                        }
                    }
                    ii = Pomiary.Length - 1;
                    Koniec = false;
                    while (!Koniec)
                    {
                        // The backward pass runs from the last shot down to ibrzeg. It places an
                        // unknown From from a known To by reversing the shot.
                        nrindexu = PunktOnumerze(Pomiary[ii].To);
                        if ((nrindexu >= 0) && (Punkty[nrindexu].Wyliczony))
                        {
                            n = PunktOnumerze(Pomiary[ii].From);
                            if (!Punkty[n].Wyliczony)
                            {
                                // The reversed shot uses azimuth + 180° and -Upad. For example, 10
                                // m at 90° and 30° puts From at To + (-8.66, ≈0, -5). The profile
                                // x decreases by the horizontal length instead of increasing.
                                Punkty[n].x = Punkty[nrindexu].x + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Cos(-Pomiary[ii].Upad * Math.PI / 180)
                                               * Math.Sin((Pomiary[ii].Azymut + 180) * Math.PI / 180));
                                Punkty[n].y = Punkty[nrindexu].y + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Cos(-Pomiary[ii].Upad * Math.PI / 180)
                                               * Math.Cos((Pomiary[ii].Azymut + 180) * Math.PI / 180));
                                Punkty[n].z = Punkty[nrindexu].z
                                               + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Sin(-Pomiary[ii].Upad * Math.PI / 180));
                                BocznyRoz[n].x = BocznyRoz[nrindexu].x - Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Cos(-Pomiary[ii].Upad * Math.PI / 180));
                                BocznyRoz[n].y = 0;
                                BocznyRoz[n].z = BocznyRoz[nrindexu].z + Convert.ToSingle(Pomiary[ii].Odleglosc * Math.Sin(-Pomiary[ii].Upad * Math.PI / 180));
                                BocznyRoz[n].ScrX = 0;
                                BocznyRoz[n].ScrY = 0;

                                Punkty[n].Domiar = Pomiary[ii].Domiar;
                                Punkty[n].Wyliczony = true;
                                DodanoPunkt = true;
                            }
                        }
                        ii--;
                        if (ii < ibrzeg)
                        {
                            Koniec = true;
                        }
                    }
                    // If no point was added this round, a station still unreached is copied from
                    // the last non-splay station found, so disconnected pieces still get drawn and
                    // the loop goes on. OstatniPunktCiagu is -1 until such a station is seen.
                    OstatniPunktCiagu = -1;
                    // The scan covers all shots from index 0. After one unplaced From station is
                    // copied, DodanoPunkt ends the scan at its next step, and the outer loop
                    // spreads positions again from that station.
                    for (ii = 0; ii < Pomiary.Length; ii++)
                    {
                        if (DodanoPunkt) break;
                        nrindexu = PunktOnumerze(Pomiary[ii].From);
                        if ((nrindexu >= 0) && (!Punkty[nrindexu].Wyliczony))
                        {
                            Punkty[nrindexu].x = Punkty[OstatniPunktCiagu].x;
                            Punkty[nrindexu].y = Punkty[OstatniPunktCiagu].y;
                            Punkty[nrindexu].z = Punkty[OstatniPunktCiagu].z;
                            Punkty[nrindexu].ScrX = Punkty[OstatniPunktCiagu].ScrX;
                            Punkty[nrindexu].ScrY = Punkty[OstatniPunktCiagu].ScrY;
                            Punkty[nrindexu].Wyliczony = Punkty[OstatniPunktCiagu].Wyliczony;
                            BocznyRoz[nrindexu].x = BocznyRoz[OstatniPunktCiagu].x;
                            BocznyRoz[nrindexu].y = BocznyRoz[OstatniPunktCiagu].y;
                            BocznyRoz[nrindexu].z = BocznyRoz[OstatniPunktCiagu].z;
                            BocznyRoz[nrindexu].Wyliczony = BocznyRoz[OstatniPunktCiagu].Wyliczony;
                            BocznyRoz[nrindexu].ScrX = BocznyRoz[OstatniPunktCiagu].ScrX;
                            BocznyRoz[nrindexu].ScrY = BocznyRoz[OstatniPunktCiagu].ScrY;

                            DodanoPunkt = true;
                            ii = 0;
                        }
                        nrindexu = PunktOnumerze(Pomiary[ii].To);
                        if ((nrindexu >= 0) && (!Punkty[nrindexu].Domiar))
                        {
                            OstatniPunktCiagu = nrindexu;
                        }
                    }
                }
            }

            // wymiary korytarza z pomiarów bocznych, gdy plik tekstowy nie miał domiarów
            if ((TypPliku == TypPlikuTxt) & (!BylyDomiaryWTxt))
            {
                dataGrid1.Visible = false;
                // For a TXT file without size fields, every shot from ibrzeg on has its four sizes
                // reset to zero. BiegR follows the latest main shot, and each splay after it
                // widens that shot. Splays before the first main shot widen shot ibrzeg. Grid row
                // nrPom matches Pomiary[nrPom] because rows and shots were added in the same
                // order. The sizes are written to grid columns 5 to 8 in the order Lewy, Prawy,
                // Gora, Dol.
                BiegR = ibrzeg;
                for (nrPom = ibrzeg; nrPom < Pomiary.Length; nrPom++)
                {
                    Pomiary[nrPom].Lewy = 0.0F;
                    Pomiary[nrPom].Prawy = 0.0F;
                    Pomiary[nrPom].Gora = 0.0F;
                    Pomiary[nrPom].Dol = 0.0F;
                    dataGrid1[nrPom, 5] = Wyspacjuj(Pomiary[nrPom].Lewy.ToString("F", nfi3), 5);
                    dataGrid1[nrPom, 6] = Wyspacjuj(Pomiary[nrPom].Prawy.ToString("F", nfi3), 5);
                    dataGrid1[nrPom, 7] = Wyspacjuj(Pomiary[nrPom].Gora.ToString("F", nfi3), 5);
                    dataGrid1[nrPom, 8] = Wyspacjuj(Pomiary[nrPom].Dol.ToString("F", nfi3), 5);
                    if (Pomiary[nrPom].Domiar)
                    {
                        // The splay's vector is built with the main shot's azimuth and the splay's
                        // own inclination and length, then turned by ObrocOZ through the splay's
                        // azimuth.
                        Wektor.x = Convert.ToSingle(Math.Sin(Pomiary[BiegR].Azymut * Math.PI / 180) * Math.Cos(Pomiary[nrPom].Upad * Math.PI / 180) * Pomiary[nrPom].Odleglosc);
                        Wektor.y = Convert.ToSingle(Math.Cos(Pomiary[BiegR].Azymut * Math.PI / 180) * Math.Cos(Pomiary[nrPom].Upad * Math.PI / 180) * Pomiary[nrPom].Odleglosc);
                        Wektor.z = Convert.ToSingle(Math.Sin(Pomiary[nrPom].Upad * Math.PI / 180) * Pomiary[nrPom].Odleglosc);
                        Wektor = ObrocOZ(Wektor, Convert.ToSingle(Pomiary[nrPom].Azymut * Math.PI / 180));
                        // Each size is kept as a running maximum. Positive x extends Lewy,
                        // negative x extends Prawy, positive z extends Gora and negative z extends
                        // Dol. For example, a vector (1.5, y, -0.8) raises Lewy to at least 1.5
                        // and Dol to at least 0.8.
                        if (-Wektor.x > Pomiary[BiegR].Prawy) Pomiary[BiegR].Prawy = -Wektor.x;
                        if (Wektor.x > Pomiary[BiegR].Lewy) Pomiary[BiegR].Lewy = Wektor.x;
                        if (Wektor.z > Pomiary[BiegR].Gora) Pomiary[BiegR].Gora = Wektor.z;
                        if (-Wektor.z > Pomiary[BiegR].Dol) Pomiary[BiegR].Dol = -Wektor.z;
                        dataGrid1[BiegR, 5] = Wyspacjuj(Pomiary[BiegR].Lewy.ToString("F", nfi3), 5);
                        dataGrid1[BiegR, 6] = Wyspacjuj(Pomiary[BiegR].Prawy.ToString("F", nfi3), 5);
                        dataGrid1[BiegR, 7] = Wyspacjuj(Pomiary[BiegR].Gora.ToString("F", nfi3), 5);
                        dataGrid1[BiegR, 8] = Wyspacjuj(Pomiary[BiegR].Dol.ToString("F", nfi3), 5);
                    }
                    else
                    {
                        BiegR = nrPom;
                    }
                }
                dataGrid1.Visible = true;
            }

            // The extremes start at the Int32 limits, so the first station sets both min and max.
            // The scan covers every slot of Punkty and BocznyRoz, spare slots included.
            max.x = Int32.MinValue; min.x = Int32.MaxValue;
            max.y = Int32.MinValue; min.y = Int32.MaxValue;
            max.z = Int32.MinValue; min.z = Int32.MaxValue;
            maxBRx = Int32.MinValue; minBRx = Int32.MaxValue;
            for (n = 0; n < Punkty.Length; n++)
            {
                if (Punkty[n].x > max.x) max.x = Punkty[n].x;
                if (Punkty[n].y > max.y) max.y = Punkty[n].y;
                if (Punkty[n].z > max.z) max.z = Punkty[n].z;
                if (BocznyRoz[n].x > maxBRx) maxBRx = BocznyRoz[n].x;

                if (Punkty[n].x < min.x) min.x = Punkty[n].x;
                if (Punkty[n].y < min.y) min.y = Punkty[n].y;
                if (Punkty[n].z < min.z) min.z = Punkty[n].z;
                if (BocznyRoz[n].x < minBRx) minBRx = BocznyRoz[n].x;
            }
            // Sizes are max minus min. For example, x ranging from -3 to 12 gives size.x = 15.
            size.x = max.x - min.x;
            size.y = max.y - min.y;
            size.z = max.z - min.z;
            sizeBRx = maxBRx - minBRx;
            // The view is reset to the origin at zoom 1 for the newly loaded survey.
            ZoomPos.x = 0;
            ZoomPos.y = 0;
            ZoomPos.z = 0;
            Zoom = 1.0f;
        }
    }
}
