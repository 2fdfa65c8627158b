using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

static class TestyGps
{
	// File > GPS Position > Get from GPS with no receiver leaves the position as it was; with the
	// receiver's NMEA (49.5 N, 19.75 E, 812.4 m, 7 satellites in use) it fills the panel, and OK makes
	// it the survey's position, where File > Save (.kml) starts its line.
	public static void PozycjaZOdbiornika(string nr)
	{
		Form f = P.Nowy(nr);
		// Detection events are static: only this window may take them, as in the program.
		foreach (FieldInfo z in f.GetType().Assembly.GetType("GeoFramework.IO.Devices").GetFields(BindingFlags.NonPublic | BindingFlags.Static))
			if (typeof(Delegate).IsAssignableFrom(z.FieldType)) z.SetValue(null, null);
		f.Dispose();
		f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("trzy.txt", Dane.Trzy), false);
		P.Kliknij(f, "menuItemGPSPos");
		Environment.SetEnvironmentVariable("CAVEEXPLORER_GPS", null);
		P.Kliknij(f, "buttonGetFromGPS");
		Czekaj(delegate { return false; }, 300);
		P.Rowne(0.0, Stopnie(f, "Latitude"), "latitude without a receiver");

		string odbiornik = P.Plik("odbiornik.nmea", Zdanie("GPGGA,120000,4930.000,N,01945.000,E,1,07,0.9,812.4,M,46.9,M,,")
			+ Zdanie("GPGSA,A,3,04,05,09,12,17,24,28,,,,,,1.6,0.9,1.3") + Zdanie("GPGSV,2,1,08,04,40,083,46,05,17,308,41,09,07,344,39,30,13,287,35")
			+ Zdanie("GPGST,120000,1.0,3.0,2.0,0.0,3.0,4.0,5.0") + Zdanie("GPGGA,120001,4000.000,N,01945.000,E,1,07,0.9,812.4,M,46.9,M,,").Replace("*", "0*"));
		Environment.SetEnvironmentVariable("CAVEEXPLORER_GPS", odbiornik);
		try
		{
			P.Kliknij(f, "buttonGetFromGPS");
			Czekaj(delegate { return ((Label)P.Pole(f, "Dokladnosc")).Text.StartsWith("5.0"); }, 5000);
		}
		finally { Environment.SetEnvironmentVariable("CAVEEXPLORER_GPS", null); }
		P.Blisko(49.5, Stopnie(f, "Latitude"), 1e-9, "latitude");
		P.Blisko(19.75, Stopnie(f, "Longitude"), 1e-9, "longitude");
		P.Blisko(812.4, (double)P.Pole(P.Pole(P.Pole(f, "AktualnaPozycja"), "D"), "Value"), 1e-9, "altitude");
		P.Rowne("7", ((Label)P.Pole(f, "labelIloscSatelitowValue")).Text, "satellites");
		P.Kliknij(f, "buttonGPSOK");
		string kml = Path.Combine(P.Katalog, "gps.kml");
		P.Wywolaj(f, "ZapiszDoZbioruKml", kml);
		string[] linie = File.ReadAllLines(kml);
		P.Prawda(linie[Array.IndexOf(linie, "<coordinates>") + 1].StartsWith("19.750000000000 , 49.500000000000 , "), "kml start");

		// After Settings > Units > Feet, OK and Save (.plt) give the receiver's 812.4 m as 2665.35 ft.
		P.Kliknij(f, "menuItem20");
		P.Kliknij(f, "menuItemGPSPos");
		P.Kliknij(f, "buttonGPSOK");
		string plt = Path.Combine(P.Katalog, "gps.plt");
		P.Wywolaj(f, "ZapiszDoZbioruPlt", plt);
		P.Kliknij(f, "menuItem19");
		P.Blisko(2665.35, Liczba(File.ReadAllLines(plt)[6].Split(',')[3]), 0.01, "plt start");
	}

	// The GPS panel typed by hand: 49° 30' 0" south and 19° 45' 0" west, as negative degrees, give
	// -49.5 and -19.75; an altitude of 500.5 stays so where the decimal separator is a comma, once the
	// panel has shown it and the box is left again, and so does a longitude of 0° -30' (0.5 west), as
	// the panel shows it; a box that does not parse shows "invalid data".
	public static void RecznaPozycja(string nr)
	{
		Form f = P.Nowy(nr);
		P.Kliknij(f, "menuItemGPSPos");
		System.Globalization.CultureInfo dawna = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
		try
		{
			string[] pola = { "textBoxSzerokoscStopnie", "-49", "textBoxSzerokoscMinuty", "30", "textBoxSzerokoscSekundy", "0",
				"textBoxDlugoscStopnie", "-19", "textBoxDlugoscMinuty", "45", "textBoxDlugoscSekundy", "0", "textBoxWysokosc", "500.5" };
			for (int i = 0; i < pola.Length; i += 2) Wpisz(f, pola[i], pola[i + 1]);
			P.Blisko(-49.5, Stopnie(f, "Latitude"), 1e-9, "latitude");
			P.Blisko(-19.75, Stopnie(f, "Longitude"), 1e-9, "longitude");
			((Control)P.Pole(f, "panelGPS")).Refresh();
			Wpisz(f, "textBoxWysokosc", null);
			P.Blisko(500.5, Wysokosc(f), 1e-9, "altitude");
			Wpisz(f, "textBoxDlugoscStopnie", "0");
			Wpisz(f, "textBoxDlugoscMinuty", "-30");
			((Control)P.Pole(f, "panelGPS")).Refresh();
			Wpisz(f, "textBoxWysokosc", null);
			P.Blisko(-0.5, Stopnie(f, "Longitude"), 1e-9, "longitude half a degree west");
			P.Rowne(0, Runner.Komunikaty.Count, "messages");
			Wpisz(f, "textBoxWysokosc", "x");
			P.Rowne("invalid data", Runner.Komunikaty[0], "message");
		}
		finally { Thread.CurrentThread.CurrentCulture = dawna; }
	}

	// GPS panel > Read from file of a position in metres, then Settings > Units > Feet and Write to
	// file: the file holds it in feet and reads back the same. Read from file of a file that does
	// not parse shows "invalid data" and keeps the position.
	public static void PlikGps(string nr)
	{
		Form f = P.Nowy(nr);
		P.Kliknij(f, "menuItemGPSPos");
		using (P.WDialogu(1, P.Plik("metry.gps", "GPS 20.0 50.0 500.0 Meter\n"))) P.Kliknij(f, "buttonGPSReadFromFile");
		P.Kliknij(f, "menuItem20");
		string stopy = Path.Combine(P.Katalog, "stopy.gps");
		File.Delete(stopy);
		using (P.WDialogu(1, stopy)) P.Kliknij(f, "buttonGPSWriteToFile");
		string[] zapis = File.ReadAllText(stopy).Split(' ');
		P.Blisko(1640.42, Liczba(zapis[3]), 0.01, "altitude in the file");
		P.Rowne("Feet", zapis[4].Trim(), "unit in the file");
		using (P.WDialogu(1, P.Plik("zly.gps", "\n"))) P.Kliknij(f, "buttonGPSReadFromFile");
		P.Rowne("invalid data", Runner.Komunikaty[0], "message");
		using (P.WDialogu(1, stopy)) P.Kliknij(f, "buttonGPSReadFromFile");
		P.Kliknij(f, "menuItem19");
		P.Blisko(500, Wysokosc(f), 1e-3, "altitude read back");
		P.Blisko(50, Stopnie(f, "Latitude"), 1e-9, "latitude read back");
	}

	static void Wpisz(Form f, string pole, string tekst)
	{
		TextBox t = (TextBox)P.Pole(f, pole);
		t.Focus();
		if (tekst != null) t.Text = tekst;
		((Control)P.Pole(f, pole == "textBoxWysokosc" ? "textBoxSzerokoscStopnie" : "textBoxWysokosc")).Focus();
		Application.DoEvents();
	}

	static double Liczba(string s)
	{
		return double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
	}

	static double Wysokosc(Form f)
	{
		return (double)P.Pole(P.Pole(P.Pole(f, "AktualnaPozycja"), "D"), "Value");
	}

	// With no survey open, the focus moves from the empty grid to a GPS panel box, and a survey
	// opened after that fills the grid whole.
	public static void FokusZSiatki(string nr)
	{
		Form f = P.Nowy(nr);
		P.Kliknij(f, "menuItemGPSPos");
		((Control)P.Pole(f, "dataGrid1")).Focus();
		((Control)P.Pole(f, "textBoxWysokosc")).Focus();
		Application.DoEvents();
		P.Wywolaj(f, "WczytajZbior", P.Plik("trzy.txt", Dane.Trzy), false);
		P.Rowne(3, ((System.Data.DataTable)P.Pole(f, "dt")).Rows.Count, "rows");
	}

	static double Stopnie(Form f, string os)
	{
		return (double)P.Pole(P.Pole(P.Pole(P.Pole(f, "AktualnaPozycja"), "P"), os), "DecimalDegrees");
	}

	static string Zdanie(string tresc)
	{
		int suma = 0;
		foreach (char c in tresc) suma ^= c;
		return "$" + tresc + "*" + suma.ToString("X2") + "\n";
	}

	static void Czekaj(Func<bool> warunek, int ms)
	{
		for (DateTime koniec = DateTime.Now.AddMilliseconds(ms); DateTime.Now < koniec && !warunek(); Thread.Sleep(20))
			Application.DoEvents();
	}
}
