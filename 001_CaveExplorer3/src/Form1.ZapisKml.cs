using System;
using System.Windows.Forms;
using System.IO;
using GeoFramework;


namespace CaveExplorer3
{
	public partial class Form1 : Form
	{
		// przekazanie pozycji i indeksu pomiaru w Pomiar[]
		// zwraca pozycje przeliczona o dany pomiar
		private tGPSPozycjaGeo PrzeliczPozycje(tGPSPozycjaGeo PosGeo, int i)
		{
			// The shot is split into a horizontal and a vertical part. For example, a length of 10
			// at an inclination of 30° moves the position 8.66 horizontally and 5 upward.
			double dist;
			Distance d;
			Ellipsoid Elipsoida = Ellipsoid.Wgs1984;
			// tylko odleglosc skorygowana do rzutu poziomego
			dist = Pomiary[i].Odleglosc * Math.Cos((Pomiary[i].Upad * Math.PI) / 180);
			// A SelUnit of 1 reads the shot in feet. Any other value reads it in meters.
			if (SelUnit == SelUnitMetry)
			{
				d = new Distance(dist, DistanceUnit.Meters);
			}
			else if (SelUnit == SelUnitStopy)
			{
				d = new Distance(dist, DistanceUnit.Feet);
			}
			else
			{
				d = new Distance(dist, DistanceUnit.Meters);
			}
			// The azimuth is taken in degrees on the WGS 1984 ellipsoid, which is also the datum
			// KML coordinates use, so the points line up in map viewers.
			PosGeo.P = PosGeo.P.TranslateTo(Pomiary[i].Azymut, d, Elipsoida);
			// uzupelnienie pozycji o wartosc zmiany wysokosci
			PosGeo.D = PosGeo.D.Add(Pomiary[i].Odleglosc * Math.Sin((Pomiary[i].Upad * Math.PI) / 180));
			return PosGeo;
		}

		// przekazanie pozycji i indeksu pomiaru w Pomiar[]
		// zwraca pozycje przeliczona o dany pomiar. pomiar jest traktowany od strony To do From
		private tGPSPozycjaGeo PrzeliczPozycjeWstecz(tGPSPozycjaGeo PosGeo, int i)
		{
			double dist;
			Distance d;
			Ellipsoid Elipsoida = Ellipsoid.Wgs1984;
			// tylko odleglosc skorygowana do rzutu poziomego
			dist = Pomiary[i].Odleglosc * Math.Cos((Pomiary[i].Upad * Math.PI) / 180);
			if (SelUnit == SelUnitMetry)
			{
				d = new Distance(dist, DistanceUnit.Meters);
			}
			else if (SelUnit == SelUnitStopy)
			{
				d = new Distance(dist, DistanceUnit.Feet);
			}
			else
			{
				d = new Distance(dist, DistanceUnit.Meters);
			}
			// The same shot is walked from To back to From, so the bearing is turned by 180°. For
			// example, an azimuth of 90 becomes -90, which points west.
			PosGeo.P = PosGeo.P.TranslateTo(Pomiary[i].Azymut - 180, d, Elipsoida);
			// uzupelnienie pozycji o wartosc zmiany wysokosci
			PosGeo.D = PosGeo.D.Add(Pomiary[i].Odleglosc * Math.Sin(-(Pomiary[i].Upad * Math.PI) / 180));
			return PosGeo;
		}

		/// <summary>
		/// generowanie pliku KML wg opisu: https://developers.google.com/kml/documentation/kmlreference?hl=pl
		/// </summary>
		// pozycji wyjsciowej do pliku KML
		private void ZapiszDoZbioruKml(string name)
		{
			// Pgeo is indexed by point number from PunktOnumerze, while PomiarJuzBylKml is indexed
			// by shot. A shot is written at most once, and a point keeps the last position
			// computed for it.
			int i;
			int b;
			int c;
			// do zapisu pliku KML
			StreamWriter plik = System.IO.File.CreateText(name);
			// The file is closed even when writing fails.
			try
			{
			// biezaca pozycja
			tGPSPozycjaGeo p;
			bool Zakoncz = false;
			string temp;
			string temp2;
			bool oknp = false;
			// tablica pozycji wierzcholkowych w formacie geodetycznym
			tGPSPozycjaGeo[] Pgeo = new tGPSPozycjaGeo[Punkty.Length];
			// czy dany pomiar zostal juz wypisany
			bool[] PomiarJuzBylKml = new bool[Pomiary.Length];

			// najpierw wypisujemy szlify glowne

			// naglowek XML
				plik.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?><kml xmlns=\"http://www.opengis.net/kml/2.2\">");
				plik.WriteLine("<Document>");
				plik.WriteLine("<name>Cave</name>");
				plik.WriteLine("<description>Cave</description>");
			// definicja stylu linii, centralnie jako style
				plik.WriteLine("<Style id=\"yellowLineGreenPoly\">");
				plik.WriteLine("<LineStyle>");
				// KML colors are written as aabbggrr. 7f00ffff is half-transparent yellow and
				// 7f00ff00 is half-transparent green.
				plik.WriteLine("<color>7f00ffff</color>");
				plik.WriteLine("<width>4</width>");
				plik.WriteLine("</LineStyle>");
				plik.WriteLine("<PolyStyle>");
				plik.WriteLine("<color>7f00ff00</color>");
				plik.WriteLine("</PolyStyle>");
				plik.WriteLine("</Style>");
				plik.WriteLine("<Placemark>");
				plik.WriteLine("<name>Ciag glowny</name>");
				plik.WriteLine("<description>Cave</description>");
				plik.WriteLine("<styleUrl>#yellowLineGreenPoly</styleUrl>");
				plik.WriteLine("<LineString>");
				plik.WriteLine("<extrude>0</extrude>");
				plik.WriteLine("<tessellate>1</tessellate>");
				// With absolute mode, heights are read as altitudes above sea level, so the
				// starting fix must carry a real altitude.
				plik.WriteLine("<altitudeMode>absolute</altitudeMode>");
				plik.WriteLine("<coordinates>");
			// to samo dla kazdego punktu, poza ostatnim
				p = PozycjaZbioru;
				plik.WriteLine(GPSPozycjaGeoToStringKml(p));
			// przechowanie pozycji
				Pgeo[0].P=new Position(p.P); 
				if (SelUnit == SelUnitMetry)
				{
					Pgeo[0].D = new Distance(p.D.Value, DistanceUnit.Meters); 
				}
				if (SelUnit == SelUnitStopy)
				{
					Pgeo[0].D = new Distance(p.D.Value, DistanceUnit.Feet);
				}

				// The main traverse starts at the first shot whose To has no '.' or ':'. If there
				// is no such shot, only the starting coordinate is written and the line string has
				// a single point.
				i = 0;
				// pomiary na powierzchni sa od numerow dodatnich, wiec ich pomijamy
				while (Pomiary[i].To.IndexOf(".") >= 0 | Pomiary[i].To.IndexOf(":") >= 0)
				{
					i = i + 1;
					if (i >= Pomiary.Length)
					{
						Zakoncz = true;
						break;
					}
				}
				while (!Zakoncz)
				{
					p = PrzeliczPozycje(p, i);
					plik.WriteLine(GPSPozycjaGeoToStringKml(p));
					// zapisuje do tablicy
					b = PunktOnumerze((Pomiary[i].To));
					Pgeo[b].P = new Position(p.P);
					if (SelUnit == SelUnitMetry)
					{
						Pgeo[b].D = new Distance(p.D.Value, DistanceUnit.Meters);
					}
					if (SelUnit == SelUnitStopy)
					{
						Pgeo[b].D = new Distance(p.D.Value, DistanceUnit.Feet);
					}
					PomiarJuzBylKml[i] = true;
					// szukam nastepnego pomiaru
					temp = Pomiary[i].To;
					oknp = false;
					// Only shots after the current one that leave from the station just reached
					// are searched. Surface stations are still skipped, so the main traverse runs
					// forward through the array only.
					while (!oknp & !Zakoncz)
					{
						i = i + 1;
						if (i >= Pomiary.Length)
						{
							Zakoncz = true;
						}
						else
						{
							i = PomiarZnumeremFrom(temp, i);
							if (i >= 0)
							{
								if ((Pomiary[i].To.IndexOf(".") < 0 & Pomiary[i].To.IndexOf(":") < 0))
								{
									oknp = true;
								}
							}
							else
							{
								Zakoncz = true;
							}
						}
					}
				}
				// zakoncznie danego wielokata
				plik.WriteLine("</coordinates>");
				plik.WriteLine("</LineString>");
				plik.WriteLine("</Placemark>");
			// ciagi boczne startujace od odczytanych dotychczas punktow
				i = 0;
				while (i < Pomiary.Length)
				{
					if (!PomiarJuzBylKml[i] & (Pomiary[i].Domiar == false & Pomiary[i].Wygas == false))
					{
						b = PunktOnumerze((Pomiary[i].From));
						// A branch whose starting station has not been placed yet is left for the
						// backward pass.
						if (Pgeo[b].P != null)
						{
                        plik.WriteLine("<Placemark>");
                        plik.WriteLine("<name>Ciag boczny</name>");
                        plik.WriteLine("<description>Transparent green wall with yellow outlines</description>");
                        plik.WriteLine("<styleUrl>#yellowLineGreenPoly</styleUrl>");
                        plik.WriteLine("<LineString>");
                        plik.WriteLine("<extrude>0</extrude>");
                        plik.WriteLine("<tessellate>1</tessellate>");
                        plik.WriteLine("<altitudeMode>absolute</altitudeMode>");
                        plik.WriteLine("<coordinates>");
                        c = i;
                        // pozycja pierwsza w danym ciagu bocznym
                        b = PunktOnumerze(Pomiary[i].From);
                        // The branch starts from the stored position of the station, not from the
                        // end of the main traverse.
                        p = Pgeo[b];
                        // do pliku jej wspolrzedne
                        plik.WriteLine(GPSPozycjaGeoToStringKml(p));
                        // musi odczytac ten pomiar
                        PomiarJuzBylKml[c] = true;
                        Zakoncz = false;

                        while (!Zakoncz)
                        {
                            // przelicza o odczyt, numer komorki to komorka dla wypisu
                            p = PrzeliczPozycje(p, c);
                            plik.WriteLine(GPSPozycjaGeoToStringKml(p));
                            // komorki o ktorych juz wiemy dodajemy do listy znanych
                            b = PunktOnumerze(Pomiary[c].To);
                            Pgeo[b].P = new Position(p.P);
                            if (SelUnit == SelUnitMetry)
                            {
                                Pgeo[b].D = new Distance(p.D.Value, DistanceUnit.Meters);
                            }
                            if (SelUnit == SelUnitStopy)
                            {
                                Pgeo[b].D = new Distance(p.D.Value, DistanceUnit.Feet);
                            }

                            PomiarJuzBylKml[c] = true;
                            temp = Pomiary[c].To;
                            oknp = false;

                            // szukam nastepnego pomiaru
                            while (!oknp & !Zakoncz)
                            {
                                c = c + 1;
                                if (c >= Pomiary.Length)
                                {
                                    Zakoncz = true;
                                }
                                else
                                {
                                    c = PomiarZnumeremFrom(temp, c);
                                    if (c >= 0)
                                    {
                                        if (!Pomiary[c].Domiar & !PomiarJuzBylKml[c] & !Pomiary[c].Wygas)
                                        {
                                            oknp = true;
                                        }
                                    }
                                    else
                                    {
                                        Zakoncz = true;
                                    }
                                }
                            }
                        }

                        plik.WriteLine("</coordinates>");
                        plik.WriteLine("</LineString>");
                        plik.WriteLine("</Placemark>");
						}
					}
					i = i + 1;
				}
				// The backward pass handles shots that lead to an already placed station. It walks
				// from To toward From, moving down the array so that each next shot ends at the
				// station just placed.
				i = Pomiary.Length - 1;
				while (i >= 0)
				{
					if (!PomiarJuzBylKml[i] & (Pomiary[i].Domiar == false & Pomiary[i].Wygas == false))
					{
						b = PunktOnumerze(Pomiary[i].To);
						if (Pgeo[b].P != null)
						{
                        plik.WriteLine("<Placemark>");
                        plik.WriteLine("<name>Ciag boczny</name>");
                        plik.WriteLine("<description>Transparent green wall with yellow outlines</description>");
                        plik.WriteLine("<styleUrl>#yellowLineGreenPoly</styleUrl>");
                        plik.WriteLine("<LineString>");
                        plik.WriteLine("<extrude>0</extrude>");
                        plik.WriteLine("<tessellate>1</tessellate>");
                        plik.WriteLine("<altitudeMode>absolute</altitudeMode>");
                        plik.WriteLine("<coordinates>");
                        c = i;
                        // pozycja pierwsza w danym ciagu bocznym
                        b = PunktOnumerze(Pomiary[i].To);
                        p = Pgeo[b];
                        // do pliku jej wspolrzedne
                        plik.WriteLine(GPSPozycjaGeoToStringKml(p));
                        // musi odczytac ten pomiar
                        PomiarJuzBylKml[c] = true;
                        Zakoncz = false;
                        while (!Zakoncz)
                        {
                            // przelicza o odczyt, numer komorki to komorka dla wypisu
                            p = PrzeliczPozycjeWstecz(p, c);
                            plik.WriteLine(GPSPozycjaGeoToStringKml(p));
                            // komorki o ktorych juz wiemy dodajemy do listy znanych
                            b = PunktOnumerze(Pomiary[c].From);
                            Pgeo[b].P = new Position(p.P);
                            if (SelUnit == SelUnitMetry)
                            {
                                Pgeo[b].D = new Distance(p.D.Value, DistanceUnit.Meters);
                            }
                            if (SelUnit == SelUnitStopy)
                            {
                                Pgeo[b].D = new Distance(p.D.Value, DistanceUnit.Feet);
                            }

                            PomiarJuzBylKml[c] = true;
                            temp2 = Pomiary[c].From;
                            oknp = false;

                            // szukam nastepnego pomiaru
                            while (!oknp & !Zakoncz)
                            {
                                c = c - 1;
                                if (c < 0)
                                {
                                    Zakoncz = true;
                                }
                                else
                                {
                                    // Only earlier shots ending at the station just reached are
                                    // searched for. The walk ends at the first index below zero or
                                    // when no match is found.
                                    c = PomiarZnumeremTo(temp2, c);
                                    if (c >= 0)
                                    {
                                        if (!Pomiary[c].Domiar & !PomiarJuzBylKml[c] & !Pomiary[c].Wygas)
                                        {
                                            oknp = true;
                                        }
                                    }
                                    else
                                    {
                                        Zakoncz = true;
                                    }
                                }
                            }
                        }
                        // Every Placemark is closed before the next one starts, so branches stay
                        // as separate line strings.
                        plik.WriteLine("</coordinates>");
                        plik.WriteLine("</LineString>");
                        plik.WriteLine("</Placemark>");
						}
					}
					i = i - 1;

				}
				// zakonczenie pliku KML
				plik.WriteLine("</Document>");
				plik.WriteLine("</kml>");

			}
			finally
			{
				plik.Close();
			}
		}
	}	
}
