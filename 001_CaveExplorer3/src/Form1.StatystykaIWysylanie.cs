/*
 * Produces a survey statistics report and sends measurements to a device over a serial port. The
 * statistics handler reads Pomiary and Punkty and shows counts, summed lengths and a height range
 * in three message boxes. The send handler first asks the device for its stored count, then
 * streams each shot as a "WrPom" command followed by four integers written by SendInt, and reads a
 * reply line after each record. Both handlers parse station names with Rozklad into a Ciag and Nr
 * pair, and any parse or port exception goes to their catch blocks.
 */
#region

using System;
using System.Globalization;
using System.Windows.Forms;
using GeoFramework;

#endregion

namespace CaveExplorer3
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shows three message boxes in turn: counts, lengths, then heights. When Pomiary is empty
        /// nothing is shown.
        /// </summary>
        private void menuItem21_Click(object sender, EventArgs e)
        {
            NumberFormatInfo dec = new CultureInfo("en-US", false).NumberFormat;
            string s = "";
            int c;
            int d;
            float z;
            float dl = 0;
            float zmin, zmax;

            // Any exception, including a malformed station name, ends the report with the invalid
            // data message.
            try
            {
                if (Pomiary.Length > 0)
                {
                    // With NumberDecimalDigits at 1, the "F" format below prints one decimal with
                    // a dot in any user culture, so a total of 12.345 shows as "12.3".
                    dec.NumberDecimalSeparator = ".";
                    dec.NumberDecimalDigits = 1;

                    s = strIlosc;
                    s += LF;
                    s += strIloscPomiarow;
                    s += Pomiary.Length.ToString();
                    s += LF;
                    d = 0;
                    for (c = 0; c < Pomiary.Length; c++)
                    {
                        if (Pomiary[c].Domiar)
                        {
                            d++;
                        }
                    }
                    s += strIloscDomiarow;
                    s += d.ToString();
                    s += LF;
                    // Keeps the largest Ciag among the To stations of non-Domiar shots, so To
                    // stations "5", "A3" and "AB2" give 28.
                    d = 0;
                    tNumerPunktu Numer;
                    for (c = 0; c < Pomiary.Length; c++)
                    {
                        if (!Pomiary[c].Domiar)
                        {
                            Numer = Rozklad(BezPrefixu(Pomiary[c].To));
                            if (Numer.Ciag > d)
                            {
                                d = Numer.Ciag;
                            }
                        }
                    }
                    s += strIloscCiagow;
                    s += d.ToString();
                    s += LF;
                    // Counts non-Domiar shots whose two ends both parse to Ciag 0, meaning neither
                    // name has a letter right after the prefix.
                    d = 0;
                    for (c = 0; c < Pomiary.Length; c++)
                    {
                        if (!Pomiary[c].Domiar)
                        {
                            tNumerPunktu Numer1 = Rozklad(BezPrefixu(Pomiary[c].From));
                            tNumerPunktu Numer2 = Rozklad(BezPrefixu(Pomiary[c].To));
                            if (Numer1.Ciag == 0 & Numer2.Ciag == 0)
                            {
                                d++;
                            }
                        }
                    }
                    s += strIloscwCiaguGlownym;
                    s += d.ToString();
                    s += LF;

                    MessageBox.Show(s);

                    s = "";
                    for (c = 0; c < Pomiary.Length; c++)
                    {
                        dl += Pomiary[c].Odleglosc;
                    }
                    s += strCalkowitaDlugoscZmierzona;
                    s += " ";
                    s += dl.ToString("F", dec);
                    // The second sum leaves out Domiar shots.
                    dl = 0;
                    for (c = 0; c < Pomiary.Length; c++)
                    {
                        if (!Pomiary[c].Domiar)
                        {
                            dl += Pomiary[c].Odleglosc;
                        }
                    }
                    s += LF;
                    s += strDlugoscCiagow;
                    s += " ";
                    s += dl.ToString("F", dec);
                    // The third sum keeps non-Domiar shots whose character just past Prefiks
                    // passes Cyfra at both ends. It indexes From and To directly, so a name no
                    // longer than Prefiks throws and ends the report in the catch.
                    dl = 0;
                    for (c = 0; c < Pomiary.Length; c++)
                    {
                        if (Cyfra(Pomiary[c].From[Prefiks.Length]) & Cyfra(Pomiary[c].To[Prefiks.Length]) & !Pomiary[c].Domiar)
                        {
                            dl += Pomiary[c].Odleglosc;
                        }
                    }
                    s += LF;
                    s += strDlugoscCiaguGlownego;
                    s += " ";
                    s += dl.ToString("F", dec);
                    MessageBox.Show(s, strDlugosci);

                    s = "";
                    dl = 0;
                    // zmin and zmax start at 0 rather than at the first point, so the range always
                    // includes 0. Points at z 3 and 8 give max 8, min 0 and a difference of 8.
                    zmin = 0;
                    zmax = 0;
                    for (c = 0; c < Punkty.Length; c++)
                    {
                        z = Punkty[c].z;
                        if (z > zmax)
                        {
                            zmax = z;
                        }
                        if (z < zmin)
                        {
                            zmin = z;
                        }
                    }
                    s += LF;
                    s += strDeniwelacja;
                    s += " ";
                    s += (zmax - zmin).ToString("F", dec);
                    s += LF;
                    s += strDeniwelacjaMax;
                    s += " ";
                    s += zmax.ToString("F", dec);
                    s += LF;
                    s += strDeniwelacjaMin;
                    s += " ";
                    s += zmin.ToString("F", dec);

                    MessageBox.Show(s);
                }
            }
            catch
            {
                MessageBox.Show(strNieWlasciwaPostacDanych);
            }
        }

        /// <summary>
        /// Copies the four bytes of x in the machine's native byte order and writes them as one
        /// 4-byte block, so every integer field sent to the device has a fixed width.
        /// </summary>
        private unsafe void SendInt(int x)
        {
            int z;
            byte[] y = new byte[4];
            byte* p = (byte*)&x;

            for (z = 0; z < 4; z++)
            {
                y[z] = *p++;
            }
            serialPort1.Write(y, 0, 4);
        }

        /// <summary>
        /// Splits a station name into Ciag and Nr. Leading letters count in base 26 with A as 1,
        /// and the digits before SeparatorDomiaru become Nr. An empty name, a single letter with
        /// nothing after it, or non-numeric digits throw to the caller.
        /// </summary>
        private tNumerPunktu Rozklad(string p)
        {
            tNumerPunktu Numer;
            Numer.Ciag = 0;
            Numer.Nr = 0;
            p = UpString(p);
            int i;
            string s;
            if (p[0] >= 'A' & p[0] <= 'Z')
            {
                Numer.Ciag = (p[0] - 64);
                if (p[1] >= 'A' & p[1] <= 'Z')
                {
                    // Two letters combine as first*26 + second, so "AB12" gives Ciag 1*26+2 = 28
                    // and Nr 12, while "B7" gives Ciag 2 and Nr 7.
                    Numer.Ciag = Numer.Ciag*26 + (p[1] - 64);
                    s = p.Substring(2);
                }
                else
                {
                    s = p.Substring(1);
                }
                // Anything from SeparatorDomiaru onward is dropped, so a name with a suffix after
                // the separator yields the same Nr as its base station.
                i = s.IndexOf(SeparatorDomiaru);
                if (i < 0)
                {
                    Numer.Nr = Convert.ToInt32(s);
                }
                else
                {
                    s = s.Substring(0, i);
                    Numer.Nr = Convert.ToInt32(s);
                }
            }
            else
            {
                // A name that starts without a letter keeps Ciag 0, so "15" gives Ciag 0 and Nr
                // 15.
                Numer.Ciag = 0;
                i = p.IndexOf(SeparatorDomiaru);
                if (i < 0)
                {
                    Numer.Nr = Convert.ToInt32(p);
                }
                else
                {
                    s = p.Substring(0, i);
                    Numer.Nr = Convert.ToInt32(s);
                }
            }
            return Numer;
        }

        /// <summary>
        /// Uploads the shots to the device on PortKrecika. When the port name is empty the handler
        /// does nothing, and the wait cursor covers the whole exchange.
        /// </summary>
        private void menuItem22_Click(object sender, EventArgs e)
        {
            if (IloscPomiarow == 0)
            {
                MessageBox.Show("No data to send");
                return;
            }
            if (PortKrecika != "")
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    serialPort1.ReadTimeout = 15000;
                    serialPort1.WriteTimeout = 15000;
                    if (!serialPort1.IsOpen)
                    {
                        serialPort1.PortName = PortKrecika;
                        serialPort1.Open();
                    }

                    // The device must answer "Count" with zero. Any other number stops the upload
                    // with strWykasujDane before a record is sent.
                    serialPort1.Write("Count");
                    int c;
                    int i;

                    string s = serialPort1.ReadLine();
                    i = Convert.ToInt32(s);
                    if (i != 0)
                    {
                        MessageBox.Show(strWykasujDane);
                    }
                    else
                    {
                        // lastStation holds the To of the last non-Domiar shot sent and starts as
                        // "0". A shot whose From matches it and stays in the same Ciag is sent as
                        // a plain record with no marker.
                        string lastStation = "0";
                        for (c = 0; c < IloscPomiarow; c++)
                        {
                            tNumerPunktu Numer1 = Rozklad(BezPrefixu(Pomiary[c].From));
                            tNumerPunktu Numer2 = Rozklad(BezPrefixu(Pomiary[c].To));

                            // & binds tighter than |, so this reads (From equals lastStation and
                            // both Ciag values match) or Domiar. Every Domiar shot therefore takes
                            // this branch.
                            if (Pomiary[c].From == lastStation & Numer1.Ciag == Numer2.Ciag | Pomiary[c].Domiar)
                            {
                                if (Pomiary[c].Domiar)
                                {
                                    serialPort1.Write("WrPom");
                                    // Each record's fields are rounded to integers: distance times
                                    // 1000, Azymut and Upad times 10, then a flag. For example
                                    // 12.3456, 123.4 and -5.2 are sent as 12346, 1234 and -52.
                                    SendInt(Convert.ToInt32(Pomiary[c].Odleglosc * 1000));
                                    SendInt(Convert.ToInt32(Pomiary[c].Azymut * 10));
                                    SendInt(Convert.ToInt32(Pomiary[c].Upad * 10));
                                    SendInt(bDomiar);
                                    s = serialPort1.ReadLine();
                                }
                                else
                                {
                                    serialPort1.Write("WrPom");
                                    SendInt(Convert.ToInt32(Pomiary[c].Odleglosc * 1000));
                                    SendInt(Convert.ToInt32(Pomiary[c].Azymut * 10));
                                    SendInt(Convert.ToInt32(Pomiary[c].Upad * 10));
                                    SendInt(0);
                                    serialPort1.ReadLine();
                                    lastStation = Pomiary[c].To;
                                }
                            }
                            else
                            {
                                // When the Ciag changes, a marker record is sent first with a zero
                                // distance, the From station's Ciag and Nr, and bPoczatekCiagu.
                                // The shot itself follows only when the To station's Nr is above
                                // 0.
                                if (Numer1.Ciag != Numer2.Ciag)
                                {
                                    serialPort1.Write("WrPom");
                                    SendInt(0);
                                    SendInt(Numer1.Ciag);
                                    SendInt(Numer1.Nr);
                                    SendInt(bPoczatekCiagu);
                                    serialPort1.ReadLine();
                                    if (Numer2.Nr > 0)
                                    {
                                        serialPort1.Write("WrPom");
                                        SendInt(Convert.ToInt32(Pomiary[c].Odleglosc * 1000));
                                        SendInt(Convert.ToInt32(Pomiary[c].Azymut * 10));
                                        SendInt(Convert.ToInt32(Pomiary[c].Upad * 10));
                                        SendInt(0);
                                        serialPort1.ReadLine();
                                        lastStation = Pomiary[c].To;
                                    }
                                }
                                else
                                {
                                    // A jump to an unconnected station within the same Ciag sends
                                    // a bKontynuacjaCiagu marker for the From station, except on
                                    // the first shot.
                                    if (c > 0)
                                    {
                                        serialPort1.Write("WrPom");
                                        SendInt(0);
                                        SendInt(Numer1.Ciag);
                                        SendInt(Numer1.Nr);
                                        SendInt(bKontynuacjaCiagu);
                                        serialPort1.ReadLine();
                                    }
                                }

                                if (Pomiary[c].Domiar)
                                {
                                    serialPort1.Write("WrPom");
                                    SendInt(Convert.ToInt32(Pomiary[c].Odleglosc * 1000));
                                    SendInt(Convert.ToInt32(Pomiary[c].Azymut * 10));
                                    SendInt(Convert.ToInt32(Pomiary[c].Upad * 10));
                                    SendInt(bDomiar);
                                    serialPort1.ReadLine();
                                }
                                else
                                {
                                    // Only same-Ciag shots are sent here, because a Ciag-change
                                    // shot was already sent with its marker. lastStation still
                                    // moves to To in both cases.
                                    if (Numer1.Ciag == Numer2.Ciag)
                                    {
                                        serialPort1.Write("WrPom");
                                        SendInt(Convert.ToInt32(Pomiary[c].Odleglosc * 1000));
                                        SendInt(Convert.ToInt32(Pomiary[c].Azymut * 10));
                                        SendInt(Convert.ToInt32(Pomiary[c].Upad * 10));
                                        SendInt(0);
                                        serialPort1.ReadLine();
                                    }
                                    lastStation = Pomiary[c].To;
                                }
                            }
                        }
                        // "WrEnd" closes the upload after the last record, and no reply line is
                        // read for it.
                        serialPort1.Write("WrEnd");
                        MessageBox.Show(strWyslanoDane);
                    }
                }
                catch
                {
                    MessageBox.Show(strWyslanieDanychNiePowiodloSie);
                }
                // The cursor is reset after both success and failure, since the catch only shows a
                // message.
                Cursor.Current = Cursors.Default;
                Refresh();
            }
        }

        /// <summary>
        /// A change in horizontal position error is handled the same way as a satellite count
        /// change.
        /// </summary>
        private void Interpreter_HorizontalPositionErrorChanged(object sender, DistanceEventArgs e)
        {
            ZmianaIlosciSatelitow();
        }

        /// <summary>
        /// Disposes the form's component container only on an explicit dispose, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
