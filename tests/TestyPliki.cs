using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

static class TestyPliki
{
	const string Naglowek = "From To Dist Azim Inc L R U D Comment\n";
	const string ZGps = "METER\nGPS 20.0 50.0 500.0 Meter\n" + Naglowek + "0 1 10.00 90.0 0.0 1.0 1.0 1.0 1.0\n";

	// File > Add of a .txt without a GPS line to a survey with one keeps the added file's first shot.
	public static void DodajBezGps(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("zgps.txt", ZGps), false);
		P.Wywolaj(f, "WczytajZbior", P.Plik("bezgps.txt", "METER\n" + Naglowek + "1 b1 5.00 0.0 0.0 1 1 1 1\nb1 b2 5.00 0.0 0.0 1 1 1 1\n"), true);
		P.Rowne(0, Runner.Komunikaty.Count, "messages");
		P.Rowne(3, ((DataTable)P.Pole(f, "dt")).Rows.Count, "rows");
		P.Blisko(10, P.Punkt(f, "b2")[1], 1e-3, "y of b2");
	}

	// File > Add of a survey with its own GPS line and no shared station adds the hidden link leg:
	// the appended splay stays a splay, and File > Save (.txt) keeps the link, so that the saved
	// survey still ties the two parts together when it is opened again.
	public static void DodajZLaczemGps(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("zgps.txt", ZGps), false);
		P.Wywolaj(f, "WczytajZbior", P.Plik("drugi.txt", "METER\nGPS 20.0 50.0009 500.0 Meter\n" + Naglowek
			+ "c0 c0:1 2.00 0.0 0.0 0 0 0 0\nc0 c1 5.00 90.0 0.0 1 1 1 1\n"), true);
		foreach (object p in (Array)P.Pole(f, "Pomiary"))
			P.Rowne(((string)P.Pole(p, "To")).Contains(":"), P.Pole(p, "Domiar"), "splay flag of " + P.Pole(p, "To"));
		string zapis = Path.Combine(P.Katalog, "polaczony.txt");
		P.Wywolaj(f, "ZapiszDoZbioruTxt", zapis);
		P.Wywolaj(f, "WczytajZbior", zapis, false);
		float[] c1 = P.Punkt(f, "c1");
		P.Blisko(5, c1[0], 0.5, "x of c1");
		P.Blisko(100, c1[1], 1.5, "y of c1");
	}

	// Opening a survey drops the previous survey's comments, so File > Save does not write them.
	public static void KomentarzeNieZostaja(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("komentarz.txt", ";komentarz pierwszego\n" + Dane.Trzy), false);
		P.Wywolaj(f, "WczytajZbior", P.Plik("trzy.txt", Dane.Trzy), false);
		string zapis = Path.Combine(P.Katalog, "bez.txt");
		P.Wywolaj(f, "ZapiszDoZbioruTxt", zapis);
		P.Prawda(!File.ReadAllText(zapis).Contains("komentarz pierwszego"), "the first file's comment was saved");
	}

	// A bad row in a .dat or a .txt shows "invalid data" and keeps the rows before it.
	public static void ZleDane(string nr)
	{
		Form f = P.Nowy(nr);
		string dat = "Cave\nSURVEY NAME: a\nSURVEY DATE: 1 1 2008\nSURVEY TEAM:\nx\nDECLINATION: 0.00\n\nFROM TO LENGTH\n\n"
			+ "A B 32.81 90.0 0.0 1 1 1 1\nB C xx 0.0 0.0 1 1 1 1\n\f\n\u001a\n";
		P.Wywolaj(f, "WczytajZbior", P.Plik("zly.dat", dat), false);
		P.Rowne("invalid data", Runner.Komunikaty[0], "message");
		P.Blisko(10, P.Punkt(f, "B")[0], 0.01, "x of B");
		Runner.Komunikaty.Clear();
		P.Wywolaj(f, "WczytajZbior", P.Plik("zly.txt", "METER\n" + Naglowek + "0 1 10.0 90.0 0.0\n1 2 xx 0.0 0.0\n2 3 1.0 0.0 0.0\n"), false);
		P.Prawda(Runner.Komunikaty[0].StartsWith("invalid data"), "message " + Runner.Komunikaty[0]);
		P.Blisko(10, P.Punkt(f, "1")[0], 1e-3, "x of 1");
	}

	// File > Open of a .dat that ends right after its block, then File > Save (.txt): the header
	// names the passage sizes that every shot line carries.
	public static void DatDoTxt(string nr)
	{
		Form f = P.Nowy(nr);
		string dat = "Cave\nSURVEY NAME: a\nSURVEY DATE: 1 1 2008\nSURVEY TEAM:\nx\nDECLINATION: 0.00\n\nFROM TO LENGTH\n\n"
			+ "A B 32.81 90.0 0.0 3.28 3.28 3.28 3.28\n\f\n";
		P.Wywolaj(f, "WczytajZbior", P.Plik("koniec.dat", dat), false);
		P.Blisko(10, P.Punkt(f, "B")[0], 0.01, "x of B");
		string zapis = Path.Combine(P.Katalog, "zdat.txt");
		P.Wywolaj(f, "ZapiszDoZbioruTxt", zapis);
		string[] linie = File.ReadAllLines(zapis);
		P.Rowne(P.Pole(f, "Naglowek"), linie[1], "header");
		P.Rowne(linie[1].Split('\t').Length, linie[2].Split('\t').Length, "columns");
	}

	// Station names that all start alike, one of them as short as the common part (1, 10, 11, 12).
	public static void KrotkieNazwy(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("krotkie.txt", "METER\n" + Naglowek + "1 10 10.0 90.0 0.0\n10 11 10.0 90.0 0.0\n11 12 10.0 0.0 0.0\n"), false);
		float[] p = P.Punkt(f, "12");
		P.Blisko(20, p[0], 1e-3, "x of 12");
		P.Blisko(10, p[1], 1e-3, "y of 12");
	}

	// A splay at the last station of a passage opens: the profile measures it against the shot ending there.
	public static void DomiarNaKoncu(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("koniec.txt", "METER\n" + Naglowek + "k0 k1 10.00 90.0 0.0\nk1 k2 5.00 0.0 0.0\nk2 k2:1 2.00 270.0 0.0\n"), false);
		P.Rowne(3, ((DataTable)P.Pole(f, "dt")).Rows.Count, "rows");
		float[] p = P.Punkt(f, "k2:1");
		P.Blisko(8, p[0], 1e-3, "x of k2:1"); P.Blisko(5, p[1], 1e-3, "y of k2:1"); P.Blisko(0, p[2], 1e-3, "z of k2:1");
	}

	// A survey file with the header and no shots opens with an empty table.
	public static void BezPomiarow(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("pusty.txt", "METER\n" + Naglowek), false);
		P.Rowne(0, ((DataTable)P.Pole(f, "dt")).Rows.Count, "rows");
	}

	// Settings > Units > Feet on the plan brings the window to the reloaded survey, in feet.
	public static void JednostkiNaRysunku(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("trzy.txt", Dane.Trzy), false);
		P.Kliknij(f, "menuItem6");
		P.Kliknij(f, "menuItem20");
		P.Blisko(32.81, P.Punkt(f, "1")[0], 0.01, "x of 1 in feet");
		P.Rowne(P.Pole(f, "ViewTxt"), P.Pole(f, "Widok"), "view");
		P.Kliknij(f, "menuItem19");
	}

	// Settings > Units before any survey is open only changes the unit.
	public static void JednostkiBezPliku(string nr)
	{
		Form f = P.Nowy(nr);
		P.Kliknij(f, "menuItem19");
		P.Rowne(0, P.Pole(f, "SelUnit"), "unit");
	}

	// Save .plt and .kml of a branch entered from its far end (A2->A1, A1->1): every point written
	// is a station: 0, 1 (10 m east), A1 and A2 (10 and 20 m north of 1).
	public static void EksportGps(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("galaz.txt", ZGps + "A2 A1 10.00 180.0 0.0 1 1 1 1\nA1 1 10.00 180.0 0.0 1 1 1 1\n"), false);
		foreach (string typ in new[] { "Plt", "Kml" })
		{
			string zapis = Path.Combine(P.Katalog, "galaz." + typ);
			P.Wywolaj(f, "ZapiszDoZbioru" + typ, zapis);
			int punkty = 0;
			foreach (string linia in File.ReadAllLines(zapis))
			{
				string[] pola = linia.Split(',');
				double a, b;
				if (pola.Length < 3 || !pola[0].Contains(".") || !double.TryParse(pola[0], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
					|| !double.TryParse(pola[1], NumberStyles.Float, CultureInfo.InvariantCulture, out b)) continue;
				double lat = typ == "Plt" ? a : b, lon = typ == "Plt" ? b : a;
				double wschod = (lon - 20) * 71696, polnoc = (lat - 50) * 111229;
				bool stacja = false;
				foreach (double[] s in new[] { new[] { 0.0, 0 }, new[] { 10.0, 0 }, new[] { 10.0, 10 }, new[] { 10.0, 20 } })
					stacja |= Math.Abs(wschod - s[0]) < 0.5 && Math.Abs(polnoc - s[1]) < 0.5;
				P.Prawda(stacja, typ + ": point off the stations: " + linia);
				punkty++;
			}
			P.Prawda(punkty >= 4, typ + ": " + punkty + " points");
		}
		// The .kml gives the altitude in metres, the .plt in feet.
		string[] kml = File.ReadAllLines(Path.Combine(P.Katalog, "galaz.Kml"));
		P.Prawda(kml[Array.IndexOf(kml, "<coordinates>") + 1].EndsWith(" , 500.000000000000"), "kml altitude");
	}
}
