/*
 * Writes the surveyed cave as an AutoCAD DXF drawing and offers the dialog that sends the survey
 * to one of six export formats. The save handler picks a writer by the dialog's filter index, and
 * the DXF writer then reads the shared form state: the measurement array Pomiary, the coordinate
 * arrays Punkty and BocznyRoz, and the current view in Widok. The DXF writer emits one ENTITIES
 * section with a two-vertex polyline per visible measurement, followed by text labels for each
 * measurement's end station. The file also holds a recursive directory walk limited to a fixed
 * depth.
 */
using System;
using System.Windows.Forms;
using GeoFramework.Gps.PocketPC;
using System.IO;
using System.Globalization;
using System.Xml.Serialization;

namespace CaveExplorer3
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		
        /// <summary>
        /// Builds the DXF file as paired lines, a group code and then its value, the way the DXF
        /// text format requires. Every branch walks Pomiary in the same order, skipping
        /// measurements whose Wygas flag is set. Widok only changes which coordinates are projected
        /// into the 10/20(/30) groups and which title label is written. The file is written in two
        /// passes over Pomiary: first all polylines, then all labels.
        /// </summary>
        private void ZapiszDoZbioruDxf(string name)
        {
            // File.CreateText overwrites an existing file of the same name, and the writer is only
            // released by the Close at the end of the method.
            StreamWriter tekst = File.CreateText(name);
            // j, k, i1 and PointerCounter hold the DXF handles (group 5) for the polyline, its two
            // vertices and its SEQEND marker.
            int i, j, k, i1, PointerCounter;

            // Formatting is pinned to en-US with a "." separator, because DXF readers expect a
            // point as the decimal mark whatever the device locale. "F" then prints three decimals,
            // for example 12.3456 becomes "12.346".
            NumberFormatInfo provider = new CultureInfo("en-US", false).NumberFormat;
            provider.NumberDecimalSeparator = ".";
            provider.NumberDecimalDigits = 3;
            // Group 0 with SECTION, then group 2 with ENTITIES opens the only section written; it
            // is closed by the ENDSEC before EOF at the end.
            tekst.WriteLine("  0");
            tekst.WriteLine("SECTION");
            tekst.WriteLine("  2");
            tekst.WriteLine("ENTITIES");


            // The view picks the projection: ViewTxt writes full x, y, z; View2d writes x and y;
            // ViewEZ writes x and z; ViewNZ writes y and z; ViewBR writes x and z taken from
            // BocznyRoz instead of Punkty.
            switch(this.Widok)
            {
                case ViewTxt: //standard
                for (i = 0; i < Pomiary.Length; i++)
                {                    
                    // Each measurement reserves a block of ten handles, so measurement i uses i*10
                    // to i*10+3; for example i = 2 gives 20, 21, 22 and 23. Handles are derived
                    // from the index rather than a running counter, so skipped measurements leave
                    // gaps but no two entities share a handle.
                    j = i * 10;
                    k = j + 1;
                    i1 = j + 2;
                    PointerCounter = j + 3;
                    // Measurements with Wygas set produce no geometry here and are also left out
                    // of the label pass below, so both passes stay consistent.
                    if (!Pomiary[i].Wygas)
                    {
                        tekst.WriteLine("  0");
                        tekst.WriteLine("POLYLINE");
                        // In the DXF polyline flags, group 70 with value 8 marks a 3D polyline,
                        // and group 8 with "0" puts the entity on layer 0.
                        tekst.WriteLine("  70");
                        tekst.WriteLine("8");
                        tekst.WriteLine("  5");
                        tekst.WriteLine(j.ToString("G", provider));
                        tekst.WriteLine("  8");
                        tekst.WriteLine("0");
                        // Group 66 set to 1 tells the reader that VERTEX entities follow, ended by
                        // the SEQEND written after the second vertex.
                        tekst.WriteLine(" 66");
                        tekst.WriteLine("     1");
                        tekst.WriteLine("  0");
                        tekst.WriteLine("VERTEX");
                        tekst.WriteLine("  5");
                        tekst.WriteLine(k.ToString("G", provider));
                        tekst.WriteLine("  8");
                        tekst.WriteLine("0");
                        tekst.WriteLine(" 10");
                        // The start vertex takes its coordinates from the Punkty entry whose index
                        // PunktOnumerze returns for the measurement's From station; the end vertex
                        // does the same for To.
                        tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].x.ToString("F", provider));
                        tekst.WriteLine(" 20");
                        tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].y.ToString("F", provider));
                        tekst.WriteLine(" 30");
                        tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].z.ToString("F", provider));
                        tekst.WriteLine("  0");
                        tekst.WriteLine("VERTEX");
                        tekst.WriteLine("  5");
                        tekst.WriteLine(i1.ToString("G", provider));
                        tekst.WriteLine("  8");
                        tekst.WriteLine("0");
                        tekst.WriteLine(" 10");
                        tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].x.ToString("F", provider));
                        tekst.WriteLine(" 20");
                        tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].y.ToString("F", provider));
                        tekst.WriteLine(" 30");
                        tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].z.ToString("F", provider));
                        tekst.WriteLine("  0");
                        // SEQEND closes the vertex list of this polyline and gets the fourth
                        // handle of the block.
                        tekst.WriteLine("SEQEND");
                        tekst.WriteLine("  5");
                        tekst.WriteLine(PointerCounter.ToString("G", provider));
                    }
                }
                break;
                // Only groups 10 and 20 are written here, so the reader places every vertex at z =
                // 0 and the drawing is the xy plan.
                case View2d: //przekrój xy
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        j = i * 10;
                        k = j + 1;
                        i1 = j + 2;
                        PointerCounter = j + 3;
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("POLYLINE");
                            tekst.WriteLine("  70");
                            tekst.WriteLine("8");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(j.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine(" 66");
                            tekst.WriteLine("     1");
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(k.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].x.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].y.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(i1.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].x.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].y.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("SEQEND");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(PointerCounter.ToString("G", provider));
                        }
                    }
                break;
                // The horizontal x goes to group 10 and the height z to group 20, so the section
                // is drawn flat on the drawing plane.
                case ViewEZ://przekrój xz
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        j = i * 10;
                        k = j + 1;
                        i1 = j + 2;
                        PointerCounter = j + 3;
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("POLYLINE");
                            tekst.WriteLine("  70");
                            tekst.WriteLine("8");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(j.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine(" 66");
                            tekst.WriteLine("     1");
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(k.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].x.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].z.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(i1.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].x.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].z.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("SEQEND");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(PointerCounter.ToString("G", provider));
                        }
                    }
                break;
                // Here y becomes the drawing's horizontal axis and z the vertical one.
                case ViewNZ://przekrój yz
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        j = i * 10;
                        k = j + 1;
                        i1 = j + 2;
                        PointerCounter = j + 3;
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("POLYLINE");
                            tekst.WriteLine("  70");
                            tekst.WriteLine("8");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(j.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine(" 66");
                            tekst.WriteLine("     1");
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(k.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].y.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].z.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(i1.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].y.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].z.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("SEQEND");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(PointerCounter.ToString("G", provider));
                        }
                    }
                break;                
                // Same x/z layout as the xz section, but the coordinates come from BocznyRoz,
                // which is indexed with the same PunktOnumerze result as Punkty.
                case ViewBR://przekrój bocznego rozwinięcia xz
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        j = i * 10;
                        k = j + 1;
                        i1 = j + 2;
                        PointerCounter = j + 3;
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("POLYLINE");
                            tekst.WriteLine("  70");
                            tekst.WriteLine("8");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(j.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine(" 66");
                            tekst.WriteLine("     1");
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(k.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].From)].x.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].From)].z.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("VERTEX");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(i1.ToString("G", provider));
                            tekst.WriteLine("  8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].To)].x.ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].To)].z.ToString("F", provider));
                            tekst.WriteLine("  0");
                            tekst.WriteLine("SEQEND");
                            tekst.WriteLine("  5");
                            tekst.WriteLine(PointerCounter.ToString("G", provider));
                        }
                    }
                break;
            }
            //wpis pierwszego tekstu
            tekst.WriteLine("  0");
            // The first label is placed at the drawing origin with the text height from
            // WielkoscTextuDXF.
            tekst.WriteLine("TEXT");
            tekst.WriteLine("  8");
            tekst.WriteLine("0");
            tekst.WriteLine("  10");
            tekst.WriteLine("0");
            tekst.WriteLine("  20");
            tekst.WriteLine("0");
            tekst.WriteLine("  40");
            tekst.WriteLine(WielkoscTextuDXF.ToString("F", provider));
            tekst.WriteLine("  1");
            // Write without a line break followed by WriteLine("start") puts the prefix and the
            // word on one value line; a prefix "A" gives "Astart".
            tekst.Write(this.Prefiks);
            tekst.WriteLine("start");
            // The second pass writes a title label and then one label per visible measurement,
            // using the same projection as the polyline pass for that view.
            switch(this.Widok)
            {
                case ViewTxt:             
                    tekst.WriteLine("  0");
                    tekst.WriteLine("TEXT");
                    tekst.WriteLine("   8");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  10");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  20");
                    // The title sits one text height plus a tenth below the first label; with
                    // WielkoscTextuDXF = 2.0 its y is -2.200.
                    tekst.WriteLine((((-1.1) * WielkoscTextuDXF).ToString("F", provider)));
                    tekst.WriteLine("  40");
                    tekst.WriteLine(WielkoscTextuDXF.ToString("F", provider));
                    tekst.WriteLine("  1");
                    // The full 3D view gets the fixed title "3D", while the projected views use
                    // the text of a menu item as their title.
                    tekst.WriteLine("3D");
                    // Only the To station is labelled, so the first station of the survey is
                    // marked only by the "start" label at the origin.
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("TEXT");
                            tekst.WriteLine("   8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            // The label is shifted from the station by DeltaTextuDXF on every
                            // written axis; a station at (10, 5, -3) with a delta of 0.5 gets its
                            // label at (10.500, 5.500, -2.500).
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].x + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].y + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  30");
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].z + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  40");
                            tekst.WriteLine(this.WielkoscTextuDXF.ToString("F", provider));
                            tekst.WriteLine("  1");
                            tekst.WriteLine(Pomiary[i].To);
                        }
                    }
                break;
                case View2d:
                    tekst.WriteLine("  0");
                    tekst.WriteLine("TEXT");
                    tekst.WriteLine("   8");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  10");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  20");
                    tekst.WriteLine((((-1.1) * WielkoscTextuDXF).ToString("F", provider)));
                    tekst.WriteLine("  40");
                    tekst.WriteLine(WielkoscTextuDXF.ToString("F", provider));
                    tekst.WriteLine("  1");
                    // The title of the xy plan is whatever text menuItem6 shows, so it follows the
                    // menu's current wording.
                    tekst.WriteLine(this.menuItem6.Text);
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("TEXT");
                            tekst.WriteLine("   8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            // As in the polyline pass for this view, no 30 group is written, so
                            // labels lie at z = 0 beside the plan lines.
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].x + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].y + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  40");
                            tekst.WriteLine(this.WielkoscTextuDXF.ToString("F", provider));
                            tekst.WriteLine("  1");
                            tekst.WriteLine(Pomiary[i].To);
                        }
                    }
                    break;
                case ViewEZ:
                    tekst.WriteLine("  0");
                    tekst.WriteLine("TEXT");
                    tekst.WriteLine("   8");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  10");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  20");
                    tekst.WriteLine((((-1.1) * WielkoscTextuDXF).ToString("F", provider)));
                    tekst.WriteLine("  40");
                    tekst.WriteLine(WielkoscTextuDXF.ToString("F", provider));
                    tekst.WriteLine("  1");
                    // The xz section's title comes from menuItem7, and its labels use x and z
                    // shifted by DeltaTextuDXF.
                    tekst.WriteLine(this.menuItem7.Text);
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("TEXT");
                            tekst.WriteLine("   8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].x + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].z + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  40");
                            tekst.WriteLine(this.WielkoscTextuDXF.ToString("F", provider));
                            tekst.WriteLine("  1");
                            tekst.WriteLine(Pomiary[i].To);
                        }
                    }
                    break;
                case ViewNZ:
                    tekst.WriteLine("  0");
                    tekst.WriteLine("TEXT");
                    tekst.WriteLine("   8");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  10");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  20");
                    tekst.WriteLine((((-1.1) * WielkoscTextuDXF).ToString("F", provider)));
                    tekst.WriteLine("  40");
                    tekst.WriteLine(WielkoscTextuDXF.ToString("F", provider));
                    tekst.WriteLine("  1");
                    // The yz section's title comes from menuItem8, and its labels use y and z
                    // shifted by DeltaTextuDXF.
                    tekst.WriteLine(this.menuItem8.Text);
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("TEXT");
                            tekst.WriteLine("   8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].y + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].z + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  40");
                            tekst.WriteLine(this.WielkoscTextuDXF.ToString("F", provider));
                            tekst.WriteLine("  1");
                            tekst.WriteLine(Pomiary[i].To);
                        }
                    }
                    break;
                case ViewBR:
                    tekst.WriteLine("  0");
                    tekst.WriteLine("TEXT");
                    tekst.WriteLine("   8");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  10");
                    tekst.WriteLine("0");
                    tekst.WriteLine("  20");
                    tekst.WriteLine((((-1.1) * WielkoscTextuDXF).ToString("F", provider)));
                    tekst.WriteLine("  40");
                    tekst.WriteLine(WielkoscTextuDXF.ToString("F", provider));
                    tekst.WriteLine("  1");
                    // The side-development title comes from menuItem9, and its labels use
                    // BocznyRoz so they line up with that view's polylines.
                    tekst.WriteLine(this.menuItem9.Text);
                    for (i = 0; i < Pomiary.Length; i++)
                    {
                        if (!Pomiary[i].Wygas)
                        {
                            tekst.WriteLine("  0");
                            tekst.WriteLine("TEXT");
                            tekst.WriteLine("   8");
                            tekst.WriteLine("0");
                            tekst.WriteLine("  10");
                            tekst.WriteLine((BocznyRoz[PunktOnumerze(Pomiary[i].To)].x + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  20");
                            tekst.WriteLine((BocznyRoz[PunktOnumerze(Pomiary[i].To)].z + DeltaTextuDXF).ToString("F", provider));
                            tekst.WriteLine("  40");
                            tekst.WriteLine(this.WielkoscTextuDXF.ToString("F", provider));
                            tekst.WriteLine("  1");
                            tekst.WriteLine(Pomiary[i].To);
                        }
                    }
                    break;
            }
            // ENDSEC closes the ENTITIES section and EOF ends the file; a reader expects both
            // after the last entity.
            tekst.WriteLine("  0");
            tekst.WriteLine("ENDSEC");
            tekst.WriteLine("  0");
            tekst.WriteLine("EOF");
            // Closing flushes the buffered text to disk; before this point the file may be
            // incomplete.
            tekst.Close();
        }
        

        /// <summary>
        /// Handler for the save command: it asks for a target file and hands the file name to the
        /// writer that matches the chosen file type.
        /// </summary>
        private void Zapisz_Click(object sender, EventArgs e)
        {
            // Nothing is offered when there are no measurements, so every writer below can assume
            // Pomiary holds at least one entry.
            if (Pomiary != null && Pomiary.Length > 0)
            {
                // The order of the entries in this filter fixes the meaning of FilterIndex below:
                // 1 txt, 2 dat, 3 plt, 4 kml, 5 dxf, 6 srv.
                saveFileDialog1.Filter = "txt files (*.txt)|*.txt|Compas files(*.dat)|*.dat|Ozi Files (*.plt)|*.plt|Google Maps (*.Kml)|*.kml|AutoCad Dxf|*.dxf|Walls|*.srv ";
                if (this.saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The wait cursor stays on for the whole write and is reset once the chosen
                    // writer returns.
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;                    
                    // FilterIndex is 1-based, so the first filter entry is case 1.
                    switch (this.saveFileDialog1.FilterIndex)
                    {
                        case 1:
                            ZapiszDoZbioruTxt(this.saveFileDialog1.FileName);
                            break;
                        case 2:
                            ZapiszDoZbioruDat(this.saveFileDialog1.FileName);
                            break;
                        case 3:
                            // The plt and kml formats are only written when ZbiorPosiadaPozycjeGPS
                            // is set; otherwise the user sees strBrakPozycji and no file is
                            // created.
                            if (this.ZbiorPosiadaPozycjeGPS)
                                ZapiszDoZbioruPlt(this.saveFileDialog1.FileName);
                            else
                                MessageBox.Show(this.strBrakPozycji);
                            break;
                        case 4:
                            if (this.ZbiorPosiadaPozycjeGPS)
                                ZapiszDoZbioruKml(this.saveFileDialog1.FileName);
                            else
                                MessageBox.Show(this.strBrakPozycji);
                            break;
                        case 5:
                            // The DXF output depends on the view chosen in Widok when this runs,
                            // so the same survey can give different drawings.
                            this.ZapiszDoZbioruDxf(this.saveFileDialog1.FileName);
                            break;
                        case 6:
                            this.ZapiszDoZbioruWalls(this.saveFileDialog1.FileName);
                            break;
                    }
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Walks the subdirectories of katalog recursively, up to a fixed depth, using Poziom as
        /// the current depth counter.
        /// </summary>
        private int ZbudujListeKatalogow(string katalog, int Poziom)
        {            
            // The test uses the value before the increment: calls made with 0, 1 or 2 scan their
            // directory, while a call made with 3 scans nothing. Starting at 0, the start folder
            // and two levels below it are scanned.
            if (Poziom++ < 3)
            {
                // Any exception from reading a directory, such as one that cannot be listed, is
                // swallowed, so that branch just stops and the walk carries on with the rest.
                try
                {
                    int i;
                
                    // Directory.GetDirectories returns full paths, so each entry can be passed
                    // straight into the recursive call.
                    string [] temp = Directory.GetDirectories(katalog);
                    for (i=0;i<temp.Length;i++)
                    {
                        // Each child gets the already incremented depth; the value it returns is
                        // not used.
                        ZbudujListeKatalogow(temp[i], Poziom);
                    }
                }
                catch
                {
                }
            }
            // The return value is always the incoming Poziom plus one, whether or not the
            // directory was scanned or the scan failed.
            return (Poziom);
        }
    }
            
}
