/*
 * Exports the survey held in Pomiary and Punkty to KML or DXF. The KML writer starts at
 * PozycjaZbioru and turns each shot (Odleglosc, Upad, Azymut) into a geographic position with
 * PrzeliczPozycje. When a shot has to be walked from its To end back to its From end, it uses
 * PrzeliczPozycjeWstecz instead. Positions are kept per point, so later side lines can start from
 * any point already placed. The DXF writer reads coordinates already held in Punkty or BocznyRoz
 * and writes one polyline and one label per shot for the view chosen by Widok. KML skips Domiar
 * and Wygas shots on side lines; DXF skips Wygas shots.
 */
#region Using directives

using System;
using System.Windows.Forms;
using GeoFramework.Gps;
using GeoFramework;

#endregion

namespace CaveExplorer3
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Moves PosGeo along shot i and returns it. The horizontal projection Odleglosc*cos(Upad)
		/// is laid off along Azymut on the WGS84 ellipsoid, and the vertical part
		/// Odleglosc*sin(Upad) is added to D. For Odleglosc 10 and Upad 30 degrees, the horizontal
		/// step is about 8.66 and D grows by 5. With Upad 0 the whole length is horizontal and D is
		/// unchanged.
		/// </summary>
		private tGPSPozycjaGeo PrzeliczPozycje(tGPSPozycjaGeo PosGeo,int i)
		// oblicza kolejny punkt pomiarowy
		{
			double Odleglosc_rzut;
			GeoFramework.Distance Odleglosc;
			Ellipsoid WGS84;
			WGS84 = Ellipsoid.Wgs1984;
			// Upad is in degrees, so it is converted to radians before Math.Cos.
			Odleglosc_rzut = Pomiary[i].Odleglosc*Math.Cos(Pomiary[i].Upad*Math.PI/180.0);
			// The unit of the horizontal step follows SelUnit; any value other than the two known
			// ones falls back to meters.
			if (SelUnit == SelUnitMetry)
				Odleglosc = new GeoFramework.Distance(Odleglosc_rzut,DistanceUnit.Meters);
			else if (SelUnit==SelUnitStopy)
				Odleglosc = new GeoFramework.Distance(Odleglosc_rzut,DistanceUnit.Feet);
			else
				Odleglosc = new GeoFramework.Distance(Odleglosc_rzut,DistanceUnit.Meters);
			// The result of TranslateTo is assigned back, so the returned PosGeo holds the shot's
			// end point.
			PosGeo.P = PosGeo.P.TranslateTo(Pomiary[i].Azymut,
				Odleglosc,
				WGS84);
			// The vertical part is added as a plain number with no unit handling here; a negative
			// Upad lowers D.
			PosGeo.D = PosGeo.D.Add(Pomiary[i].Odleglosc*Math.Sin(Pomiary[i].Upad*Math.PI/180.0));
			return PosGeo;
		}
		
		/// <summary>
		/// Used when a shot is walked from its To point toward its From point: the step heads along
		/// Azymut minus 180 degrees and the vertical part changes sign. For Azymut 30, Odleglosc 10
		/// and Upad 30, the step heads along -150 and D drops by 5.
		/// </summary>
		private tGPSPozycjaGeo PrzeliczPozycjeWstecz(tGPSPozycjaGeo PosGeo,int i)
		// oblicza poprzedni punkt pomiarowy jak gdyby cofając się
		{
			double Odleglosc_rzut;
			GeoFramework.Distance Odleglosc;
			Ellipsoid WGS84;
			WGS84 = Ellipsoid.Wgs1984;
			Odleglosc_rzut = Pomiary[i].Odleglosc*Math.Cos(Pomiary[i].Upad*Math.PI/180.0);
			if (SelUnit == SelUnitMetry)
				Odleglosc = new GeoFramework.Distance(Odleglosc_rzut,DistanceUnit.Meters);
			else if (SelUnit==SelUnitStopy)
				Odleglosc = new GeoFramework.Distance(Odleglosc_rzut,DistanceUnit.Feet);
			else
				Odleglosc = new GeoFramework.Distance(Odleglosc_rzut,DistanceUnit.Meters);
			// Reversing the azimuth moves the position back toward the shot's From point.
			PosGeo.P = PosGeo.P.TranslateTo(Pomiary[i].Azymut-180,
				Odleglosc,
				WGS84);
			// The sine of minus Upad reverses the height change applied by the forward step.
			PosGeo.D = PosGeo.D.Add(Pomiary[i].Odleglosc*Math.Sin(-Pomiary[i].Upad*Math.PI/180.0));
			return PosGeo;
		}
		
		/// <summary>
		/// Writes one KML LineString for the main chain of shots, then further LineStrings for side
		/// branches found in a forward pass and a backward pass. PozycjeWspolrzedne, indexed like
		/// Punkty through PunktOnumerze, holds each point's position once computed. PomiarJuzBylKml
		/// marks shots already drawn, so the side passes skip them.
		/// </summary>
		private void ZapiszDoZbioruKml(string name)
		// zapisuje pojedynczy zbiór wyników w formacie Kml
		{
			int i,ii,iii;
			// CreateText replaces any existing file with this name.
			System.IO.StreamWriter f = System.IO.File.CreateText(name);
			// The file is closed even when writing fails.
			try
			{
			tGPSPozycjaGeo Pozycja;
			bool Zakoncz = false;
			string aux;
			string NazwaPunktu;
			bool flaga;
			// P stays null until a point is reached; the side passes rely on this to tell placed
			// points from unplaced ones.
			tGPSPozycjaGeo[] PozycjeWspolrzedne = new tGPSPozycjaGeo[Punkty.Length];
			// One flag per shot, set when the shot is drawn in any line.
			bool[] PomiarJuzBylKml = new bool[ Pomiary.Length];
			
			// The header, the single shared style and the opening of the main-line Placemark are
			// written before any position is computed. Every LineString uses altitudeMode
			// absolute, so whatever altitude GPSPozycjaGeoToStringKml writes is read as absolute.
			f.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?><kml xmlns=\"http://www.opengis.net/kml/2.2\">");
			f.WriteLine("<Document>");
			f.WriteLine("<name>Cave</name>");
			f.WriteLine("<description>Cave</description>");
			f.WriteLine("<Style id=\"yellowLineGreenPoly\">");
			f.WriteLine("<LineStyle>");
			f.WriteLine("<color>7f00ffff</color>");
			f.WriteLine("<width>4</width>");
			f.WriteLine("</LineStyle>");
			f.WriteLine("<PolyStyle>");
			f.WriteLine("<color>7f00ff00</color>");
			f.WriteLine("</PolyStyle>");
			f.WriteLine("</Style>");
			f.WriteLine("<Placemark>");
			f.WriteLine("<name>Ciag glowny</name>");
			f.WriteLine("<description>Cave</description>");
			f.WriteLine("<styleUrl>#yellowLineGreenPoly</styleUrl>");
			f.WriteLine("<LineString>");
			f.WriteLine("<extrude>0</extrude>");
			f.WriteLine("<tessellate>1</tessellate>");
			f.WriteLine("<altitudeMode>absolute</altitudeMode>");
			f.WriteLine("<coordinates>");
			Pozycja = PozycjaZbioru;
			f.WriteLine(GPSPozycjaGeoToStringKml(Pozycja));
			
			// The start position is stored at index 0, so point index 0 is taken as the starting
			// point.
			PozycjeWspolrzedne[0].P = new Position(Pozycja.P);
			// D is rebuilt from its numeric value in the unit matching SelUnit; only the two known
			// units set it.
			if (SelUnit == SelUnitMetry)
				PozycjeWspolrzedne[0].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Meters);
			if (SelUnit == SelUnitStopy)
				PozycjeWspolrzedne[0].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Feet);
			i = 0;
			// Skips leading shots whose To contains '.' or ':', so the main line begins with the
			// first shot leading to a plain point name. If no such shot exists, the main line
			// holds only the start position.
			while ((Pomiary[i].To.IndexOf(".")>=0) | (Pomiary[i].To.IndexOf(":")>=0))
			{
				i++;
				if (i>=Pomiary.Length)
				{
					Zakoncz = true;
					break;
				}
			}
			// Each round places shot i's To point and writes it. It then searches from the next
			// index for a shot that starts at that point and leads to a plain name. The search
			// stops at the end of Pomiary or when PomiarZnumeremFrom returns a negative index.
			while (!Zakoncz)
			{
				Pozycja = PrzeliczPozycje(Pozycja,i);
				f.WriteLine(GPSPozycjaGeoToStringKml(Pozycja));
				ii = PunktOnumerze(Pomiary[i].To);
				// Storing the new position under the To point lets side lines branch from it
				// later.
				PozycjeWspolrzedne[ii].P = new Position(Pozycja.P);
				if (SelUnit == SelUnitMetry)
					PozycjeWspolrzedne[ii].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Meters);
				if (SelUnit == SelUnitStopy)
					PozycjeWspolrzedne[ii].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Feet);
				PomiarJuzBylKml[i] = true;
				NazwaPunktu = Pomiary[i].To; // nazwa ostatniego przerobionego punktu
				flaga = false;
				do
				{
					++i;
					if (i>=Pomiary.Length)
						Zakoncz = true;
					else
					{
						// PomiarZnumeremFrom gets the index to search from; its result becomes the
						// new i, and a negative value ends the main line.
						i = PomiarZnumeremFrom(NazwaPunktu,i);
						if (i<0)
							Zakoncz = true;
						else
						{
							// Shots leading to names with '.' or ':' are passed over, and the
							// search continues from the following index.
							if (((Pomiary[i].To.IndexOf(".")<0) & (Pomiary[i].To.IndexOf(":")<0)))
							{
								flaga = true;
							}
						}
					}
				}
				while ((!flaga) & (!Zakoncz));
			}
			f.WriteLine("</coordinates>");
			f.WriteLine("</LineString>");
			f.WriteLine("</Placemark>");
			// Forward side pass. A shot that is not yet drawn, not Domiar and not Wygas, and whose
			// From point already has a position, starts a new LineString that follows the chain
			// forward. Each walk stores new positions, so a side line drawn early can supply a
			// start point to a shot later in the array within the same pass.
			for (i=0; i<Pomiary.Length; i++)
			{
				if (!(PomiarJuzBylKml[i] | Pomiary[i].Domiar | Pomiary[i].Wygas))
				{
					ii = PunktOnumerze(Pomiary[i].From);
					// Shots whose From point has no position yet are left for the backward pass.
					if ((PozycjeWspolrzedne[ii].P!=null))
					{
						f.WriteLine("<Placemark>");
						f.WriteLine("<name>Ciag boczny</name>");
						f.WriteLine("<description>Transparent green wall with yellow outlines</description>");
						f.WriteLine("<styleUrl>#yellowLineGreenPoly</styleUrl>");
						f.WriteLine("<LineString>");
						f.WriteLine("<extrude>0</extrude>");
						f.WriteLine("<tessellate>1</tessellate>");
						f.WriteLine("<altitudeMode>absolute</altitudeMode>");
						f.WriteLine("<coordinates>");
						// iii walks the chain while i keeps the outer loop position.
						iii = i;
						ii = PunktOnumerze(Pomiary[i].From);
						Pozycja = PozycjeWspolrzedne[ii];
						f.WriteLine(GPSPozycjaGeoToStringKml(Pozycja));
						PomiarJuzBylKml[iii] = true;
						// Zakoncz is reused as the stop flag for the inner walk, so it is
						// reset here before each new line.
						Zakoncz = false;
						while(!Zakoncz)
						{
							// Same per-step placement as the main line: compute the To point,
							// write it, store it and mark the shot.
							Pozycja = PrzeliczPozycje(Pozycja,iii);
							f.WriteLine(GPSPozycjaGeoToStringKml(Pozycja));
							ii = PunktOnumerze(Pomiary[iii].To);
							PozycjeWspolrzedne[ii].P = new Position(Pozycja.P);
							if (SelUnit == SelUnitMetry)
								PozycjeWspolrzedne[ii].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Meters);
							if (SelUnit == SelUnitStopy)
								PozycjeWspolrzedne[ii].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Feet);
							PomiarJuzBylKml[iii] = true;
							NazwaPunktu = Pomiary[iii].To; // nazwa ostatniego przerobionego punktu
							flaga = false;
							do
							{
								++iii;
								if (iii>=Pomiary.Length)
									Zakoncz = true;
								else
								{
									// A negative result from PomiarZnumeremFrom ends this side
									// line.
									iii = PomiarZnumeremFrom(NazwaPunktu,iii);
									if (iii<0)
										Zakoncz = true;
									else
									{
										// In side lines, shots already drawn, Domiar and Wygas
										// shots are skipped while looking for the next shot;
										// shot names with '.' or ':' are accepted.
										if (!(PomiarJuzBylKml[iii] | Pomiary[iii].Domiar | Pomiary[iii].Wygas))
										{
											flaga = true;
										}
									}
								}
							}
							while ((!flaga) & (!Zakoncz));
						}
						f.WriteLine("</coordinates>");
						f.WriteLine("</LineString>");
						f.WriteLine("</Placemark>");
					}
				}
			}
			// Backward side pass from the end of the array. A shot still undrawn whose To point
			// has a position is walked in reverse with PrzeliczPozycjeWstecz, which places its
			// From point. The search then moves to lower indices through PomiarZnumeremTo for an
			// undrawn shot ending at that point. This draws shots that end, rather than start, at
			// an already placed point.
			for (i=Pomiary.Length-1; i>=0; i--)
			{
				if (!(PomiarJuzBylKml[i] | Pomiary[i].Domiar | Pomiary[i].Wygas))
				{
					ii = PunktOnumerze(Pomiary[i].To);
					if ((PozycjeWspolrzedne[ii].P!=null))
					{
						f.WriteLine("<Placemark>");
						f.WriteLine("<name>Ciag boczny</name>");
						f.WriteLine("<description>Transparent green wall with yellow outlines</description>");
						f.WriteLine("<styleUrl>#yellowLineGreenPoly</styleUrl>");
						f.WriteLine("<LineString>");
						f.WriteLine("<extrude>0</extrude>");
						f.WriteLine("<tessellate>1</tessellate>");
						f.WriteLine("<altitudeMode>absolute</altitudeMode>");
						f.WriteLine("<coordinates>");
						iii = i;
						ii = PunktOnumerze(Pomiary[i].To);
						Pozycja = PozycjeWspolrzedne[ii];
						f.WriteLine(GPSPozycjaGeoToStringKml(Pozycja));
						PomiarJuzBylKml[iii] = true;
						Zakoncz = false;
						while(!Zakoncz)
						{
							// Each step writes the From end of shot iii, so this LineString lists
							// points against the survey direction.
							Pozycja = PrzeliczPozycjeWstecz(Pozycja,iii);
							f.WriteLine(GPSPozycjaGeoToStringKml(Pozycja));
							ii = PunktOnumerze(Pomiary[iii].From);
							PozycjeWspolrzedne[ii].P = new Position(Pozycja.P);
							if (SelUnit == SelUnitMetry)
								PozycjeWspolrzedne[ii].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Meters);
							if (SelUnit == SelUnitStopy)
								PozycjeWspolrzedne[ii].D = new GeoFramework.Distance(Pozycja.D.Value,DistanceUnit.Feet);
							PomiarJuzBylKml[iii] = true;
							// aux keeps the name of the point just placed for the search below.
							aux = Pomiary[iii].From;
							flaga = false;
							do
							{
								// The search index counts down; a negative index from the
								// decrement or from PomiarZnumeremTo ends this line.
								--iii;
								if (iii<0)
									Zakoncz = true;
								else
								{
									iii = PomiarZnumeremTo(aux,iii);
									if (iii<0)
										Zakoncz = true;
									else
									{
										if (!(PomiarJuzBylKml[iii] | Pomiary[iii].Domiar | Pomiary[iii].Wygas))
										{
											flaga = true;
										}
									}
								}
							}
							while ((!flaga) & (!Zakoncz));
						}
						f.WriteLine("</coordinates>");
						f.WriteLine("</LineString>");
						f.WriteLine("</Placemark>");
					}
				}
			}
			f.WriteLine("</Document>");
			f.WriteLine("</kml>");
			}
			finally
			{
				f.Close();
			}
		}
		
		/// <summary>
		/// Writes only an ENTITIES section: a two-vertex POLYLINE per non-Wygas shot, a start text
		/// at the origin, a view title below it, and one label per shot naming its To point.
		/// Coordinates come from Punkty, or from BocznyRoz for ViewBR, looked up by point name
		/// through PunktOnumerze.
		/// </summary>
		private void ZapiszDoZbioruDxf(string name) // zapisuje pojedynczy zbiór wyników w formacie Dxf
		{
			System.IO.StreamWriter f = System.IO.File.CreateText(name);
			// The file is closed even when writing fails.
			try
			{
			int i; // licznik pętli do przebiegania tabeli Pomiary
			int nr_od_line, nr_entity_ins, nr_entity_end, nr_entity_seq;
			// Formatting does not depend on the current culture. With NumberDecimalDigits 3 the
			// "F" format gives three decimals, so 12.5 is written as 12.500 and -3 as -3.000.
			System.Globalization.NumberFormatInfo nfi =
				new System.Globalization.CultureInfo("en-US", false).NumberFormat;
			// w standardowej kulturze w Polsce separatorem jest przecinek, a w DXF tylko kropka;
			nfi.NumberDecimalSeparator = ".";
			nfi.NumberDecimalDigits = 3;
			// Each value follows its DXF group code line: 0 entity type, 5 handle, 8 layer,
			// 10/20/30 coordinates, 40 text height, 1 text.
			f.WriteLine("  0");
			f.WriteLine("SECTION");
			f.WriteLine("  2");
			f.WriteLine("ENTITIES");
			// pisanie krawędzi:
			switch (Widok)
			{
				// Widok picks the coordinate pair: ViewTxt writes x, y and z; View2d writes x and
				// y; ViewEZ writes x and z; ViewNZ writes y and z; ViewBR writes x and z from
				// BocznyRoz. Any other value writes no polylines.
				case ViewTxt: // widok ogólny
					for (i=0; i<Pomiary.Length; i++)
					{
						// Shot 4 gets handle 40 for the polyline, 41 and 42 for its vertices and
						// 43 for SEQEND. Numbers are reserved even for skipped Wygas shots, so
						// handles follow the shot index.
						nr_od_line = i*10; // mnożenie przez 10 gwarantuje wolne numery;
						nr_entity_ins = nr_od_line+1;
						nr_entity_end = nr_od_line+2;
						nr_entity_seq = nr_od_line+3;
						// Wygas shots get no polyline and, further below, no label.
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("POLYLINE");
							// Group 70 value 8 marks a 3D polyline; group 66 value 1 says vertices
							// follow, closed by SEQEND.
							f.WriteLine("  70");
							f.WriteLine("8");
							f.WriteLine("  5");				
							f.WriteLine(nr_od_line.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine(" 66");
							f.WriteLine("     1");
							// start pozycji:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_ins.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine(" 10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].x.ToString("F",nfi));
							f.WriteLine(" 20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].y.ToString("F",nfi));
							f.WriteLine(" 30");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].z.ToString("F",nfi));
							// end:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_end.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine(" 10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].x.ToString("F",nfi));
							f.WriteLine(" 20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].y.ToString("F",nfi));
							f.WriteLine(" 30");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].z.ToString("F",nfi));
							f.WriteLine("  0");
							f.WriteLine("SEQEND");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_seq.ToString("G",nfi));
						}
					}
					break;
				// Top view: only x and y are written for each vertex.
				case View2d: // widok z góry
					for (i=0; i<Pomiary.Length; i++)
					{
						nr_od_line = i*10; // mnożenie przez 10 gwarantuje wolne numery;
						nr_entity_ins = nr_od_line+1;
						nr_entity_end = nr_od_line+2;
						nr_entity_seq = nr_od_line+3;
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("POLYLINE");
							f.WriteLine("  70");
							f.WriteLine("8");
							f.WriteLine("  5");				
							f.WriteLine(nr_od_line.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine(" 66");
							f.WriteLine("     1");
							// start pozycji:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_ins.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].x.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].y.ToString("F",nfi));
							// end:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_end.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].x.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].y.ToString("F",nfi));
							f.WriteLine("  0");
							f.WriteLine("SEQEND");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_seq.ToString("G",nfi));
						}
					}
					break;
				// x is the horizontal drawing axis and z the vertical one.
				case ViewEZ: // profil poprzeczny:
					for (i=0; i<Pomiary.Length; i++)
					{
						nr_od_line = i*10; // mnożenie przez 10 gwarantuje wolne numery;
						nr_entity_ins = nr_od_line+1;
						nr_entity_end = nr_od_line+2;
						nr_entity_seq = nr_od_line+3;
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("POLYLINE");
							f.WriteLine("  70");
							f.WriteLine("8");
							f.WriteLine("  5");				
							f.WriteLine(nr_od_line.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine(" 66");
							f.WriteLine("     1");
							// start pozycji:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_ins.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].x.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].z.ToString("F",nfi));
							// end:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_end.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].x.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].z.ToString("F",nfi));
							f.WriteLine("  0");
							f.WriteLine("SEQEND");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_seq.ToString("G",nfi));
						}
					}
					break;
				// y becomes the horizontal drawing axis and z the vertical one.
				case ViewNZ: // profil podłużny:
					for (i=0; i<Pomiary.Length; i++)
					{
						nr_od_line = i*10; // mnożenie przez 10 gwarantuje wolne numery;
						nr_entity_ins = nr_od_line+1;
						nr_entity_end = nr_od_line+2;
						nr_entity_seq = nr_od_line+3;
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("POLYLINE");
							f.WriteLine("  70");
							f.WriteLine("8");
							f.WriteLine("  5");				
							f.WriteLine(nr_od_line.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine(" 66");
							f.WriteLine("     1");
							// start pozycji:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_ins.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].y.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].From)].z.ToString("F",nfi));
							// end:
							f.WriteLine("  0");	
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_end.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].y.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(Punkty[PunktOnumerze(Pomiary[i].To)].z.ToString("F",nfi));
							f.WriteLine("  0");
							f.WriteLine("SEQEND");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_seq.ToString("G",nfi));
						}
					}
					break;
				// Coordinates come from BocznyRoz instead of Punkty, indexed by the same point
				// numbers.
				case ViewBR: // rozwinięcie boczne:
					for (i=0; i<Pomiary.Length; i++)
					{
						nr_od_line = i*10; // mnożenie przez 10 gwarantuje wolne numery;
						nr_entity_ins = nr_od_line+1;
						nr_entity_end = nr_od_line+2;
						nr_entity_seq = nr_od_line+3;
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("POLYLINE");
							f.WriteLine("  70");
							f.WriteLine("8");
							f.WriteLine("  5");				
							f.WriteLine(nr_od_line.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine(" 66");
							f.WriteLine("     1");
							// start pozycji:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_ins.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].From)].x.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].From)].z.ToString("F",nfi));
							// end:
							f.WriteLine("  0");
							f.WriteLine("VERTEX");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_end.ToString("G",nfi));
							f.WriteLine("  8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].To)].x.ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine(BocznyRoz[PunktOnumerze(Pomiary[i].To)].z.ToString("F",nfi));
							f.WriteLine("  0");
							f.WriteLine("SEQEND");
							f.WriteLine("  5");
							f.WriteLine(nr_entity_seq.ToString("G",nfi));
						}
					}
					break;
			}
			// pisanie napisu w x=0, y=0 :
			f.WriteLine("  0");
			f.WriteLine("TEXT");
			f.WriteLine("  8");
			f.WriteLine("0");
			f.WriteLine("  10");
			f.WriteLine("0");
			f.WriteLine("  20");
			f.WriteLine("0");
			f.WriteLine("  40");
			// WielkoscTextuDXF is the text height for this and every later label.
			f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
			f.WriteLine("  1");
			// Write adds no line break, so Prefiks and "start" form a single text value.
			f.Write(Prefiks); // prefiks nazwy stacji
			f.WriteLine("start");
			// pisanie nazw kolejnych stacji:
			switch (Widok)
			{
				// Each view writes a title 1.1 text heights below the origin, for example at y
				// -2.2 for height 2. It then labels every non-Wygas shot with its To name. The
				// title is the fixed "3D" here and the matching menu item's text in the other
				// views.
				case ViewTxt: // widok ogólny
					f.WriteLine("  0");
					f.WriteLine("TEXT");
					f.WriteLine("   8");
					f.WriteLine("0");
					f.WriteLine("  10");
					f.WriteLine("0");
					f.WriteLine("  20");
					f.WriteLine((-1.1 * WielkoscTextuDXF).ToString("F",nfi));
					f.WriteLine("  40");
					f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
					f.WriteLine("  1");
					f.WriteLine("3D");
					// Only To points get labels, so a point that never appears as a To gets none
					// from this loop.
					for (i=0; i<Pomiary.Length; i++)
					{
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("TEXT");
							f.WriteLine("   8");
							f.WriteLine("0");
							f.WriteLine("  10");
							// The same DeltaTextuDXF is added on every written axis, shifting each
							// label diagonally off its station.
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].x+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].y+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  30");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].z+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  40");
							f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
							f.WriteLine("  1");
							f.WriteLine(Pomiary[i].To);
						}
					}
					break;
				case View2d: // widok z góry
					f.WriteLine("  0");
					f.WriteLine("TEXT");
					f.WriteLine("   8");
					f.WriteLine("0");
					f.WriteLine("  10");
					f.WriteLine("0");
					f.WriteLine("  20");
					f.WriteLine((-1.1 * WielkoscTextuDXF).ToString("F",nfi));
					f.WriteLine("  40");
					f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
					f.WriteLine("  1");
					f.WriteLine(menuItem6.Text);
					for (i=0; i<Pomiary.Length; i++)
					{
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("TEXT");
							f.WriteLine("   8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].x+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].y+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  40");
							f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
							f.WriteLine("  1");
							f.WriteLine(Pomiary[i].To);
						}
					}
					break;
				case ViewEZ: // profil poprzeczny:
					f.WriteLine("  0");
					f.WriteLine("TEXT");
					f.WriteLine("   8");
					f.WriteLine("0");
					f.WriteLine("  10");
					f.WriteLine("0");
					f.WriteLine("  20");
					f.WriteLine((-1.1 * WielkoscTextuDXF).ToString("F",nfi));
					f.WriteLine("  40");
					f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
					f.WriteLine("  1");
					f.WriteLine(menuItem7.Text);
					for (i=0; i<Pomiary.Length; i++)
					{
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("TEXT");
							f.WriteLine("   8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].x+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].z+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  40");
							f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
							f.WriteLine("  1");
							f.WriteLine(Pomiary[i].To);
						}
					}
					break;
				case ViewNZ: // profil podłużny:
					f.WriteLine("  0");
					f.WriteLine("TEXT");
					f.WriteLine("   8");
					f.WriteLine("0");
					f.WriteLine("  10");
					f.WriteLine("0");
					f.WriteLine("  20");
					f.WriteLine((-1.1 * WielkoscTextuDXF).ToString("F",nfi));
					f.WriteLine("  40");
					f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
					f.WriteLine("  1");
					f.WriteLine(menuItem8.Text);
					for (i=0; i<Pomiary.Length; i++)
					{
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("TEXT");
							f.WriteLine("   8");
							f.WriteLine("0");
							f.WriteLine("  10");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].y+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine((Punkty[PunktOnumerze(Pomiary[i].To)].z+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  40");
							f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
							f.WriteLine("  1");
							f.WriteLine(Pomiary[i].To);
						}
					}
					break;
				case ViewBR: // rozwinięcie boczne:
					f.WriteLine("  0");
					f.WriteLine("TEXT");
					f.WriteLine("   8");
					f.WriteLine("0");
					f.WriteLine("  10");
					f.WriteLine("0");
					f.WriteLine("  20");
					f.WriteLine((-1.1 * WielkoscTextuDXF).ToString("F",nfi));
					f.WriteLine("  40");
					f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
					f.WriteLine("  1");
					f.WriteLine(menuItem9.Text);
					for (i=0; i<Pomiary.Length; i++)
					{
						if (!(Pomiary[i].Wygas))
						{
							f.WriteLine("  0");
							f.WriteLine("TEXT");
							f.WriteLine("   8");
							f.WriteLine("0");
							f.WriteLine("  10");
							// Side-view labels use BocznyRoz positions so they sit next to the
							// polylines drawn from the same table.
							f.WriteLine((BocznyRoz[PunktOnumerze(Pomiary[i].To)].x+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  20");
							f.WriteLine((BocznyRoz[PunktOnumerze(Pomiary[i].To)].z+DeltaTextuDXF).ToString("F",nfi));
							f.WriteLine("  40");
							f.WriteLine(WielkoscTextuDXF.ToString("F",nfi));
							f.WriteLine("  1");
							f.WriteLine(Pomiary[i].To);
						}
					}
					break;
			}
			
			// Closes the ENTITIES section and ends the file with EOF.
			f.WriteLine("  0");
			f.WriteLine("ENDSEC");
			f.WriteLine("  0");
			f.WriteLine("EOF");
			}
			finally
			{
				f.Close();
			}
		}
	}
}
