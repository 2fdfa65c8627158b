using System.Windows.Forms;

static class TestyStart
{
	// The main window opens with the menu texts of Country/English.xml.
	public static void Start(string nr)
	{
		Form f = P.Nowy(nr);
		P.Rowne("File", ((MenuItem)P.Pole(f, "menuItem1")).Text, "File menu");
		P.Rowne("InMainTraverse=", P.Pole(f, "strIloscwCiaguGlownym"), "last text of English.xml");
	}

	// File > Open of a .txt: 10 m at bearing 90, inclination 0 from station 0 puts station 1 at x=10.
	public static void OtworzTxt(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("trzy.txt", Dane.Trzy), false);
		float[] p1 = P.Punkt(f, "1"), p3 = P.Punkt(f, "3");
		P.Blisko(10, p1[0], 1e-3, "x of 1"); P.Blisko(0, p1[1], 1e-3, "y of 1"); P.Blisko(0, p1[2], 1e-3, "z of 1");
		P.Blisko(10, p3[0], 1e-3, "x of 3"); P.Blisko(5, p3[1], 1e-3, "y of 3"); P.Blisko(-3, p3[2], 1e-3, "z of 3");
		P.Rowne(3, ((System.Data.DataTable)P.Pole(f, "dt")).Rows.Count, "rows in the table");
		// A comment line and a blank line before the unit line.
		P.Wywolaj(f, "WczytajZbior", P.Plik("opis.txt", ";north passage\n\n" + Dane.Trzy), false);
		P.Rowne(3, ((System.Data.DataTable)P.Pole(f, "dt")).Rows.Count, "rows after a comment and a blank line");
	}
}

static class Dane
{
	// Three legs: east 10 m, north 5 m, straight down 3 m.
	public const string Trzy = "METER\nFrom To Dist Azim Inc L R U D Comment\n0 1 10.00 90.0 0.0 1.0 1.0 1.0 1.0\n1 2 5.00 0.0 0.0 1.0 1.0 1.0 1.0\n2 3 3.00 0.0 -90.0 1.0 1.0 1.0 1.0\n";
}

static class TestyWidoki
{
	// View > Plan of a flat survey as wide as it is long fits the drawing in the window.
	public static void PlanMiesciSie(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("romb.txt", "METER\nFrom To Dist Azim Inc L R U D Comment\n0 1 10.00 45.0 0.0\n1 2 10.00 135.0 0.0\n2 3 10.00 225.0 0.0\n"), false);
		P.Kliknij(f, "menuItem6");
		foreach (object p in (System.Array)P.Pole(f, "Punkty"))
			P.Prawda((int)P.Pole(p, "ScrX") >= 0 && (int)P.Pole(p, "ScrX") <= f.Width && (int)P.Pole(p, "ScrY") >= 0 && (int)P.Pole(p, "ScrY") <= f.Height, "station off the window");
	}

	// A tap on View > Plan with no survey open selects nothing; on station 1 of a survey it selects it.
	public static void Stuknij(string nr)
	{
		Form f = P.Nowy(nr);
		P.Kliknij(f, "menuItem6");
		P.Wywolaj(f, "Form1_Click", f, System.EventArgs.Empty);
		P.Wywolaj(f, "WczytajZbior", P.Plik("trzy.txt", Dane.Trzy), false);
		P.Kliknij(f, "menuItem6");
		System.Array punkty = (System.Array)P.Pole(f, "Punkty");
		for (int i = 0; i < punkty.Length; i++)
			if ((string)P.Pole(punkty.GetValue(i), "nrPunktu") == "1")
			{
				Cursor.Position = f.PointToScreen(new System.Drawing.Point((int)P.Pole(punkty.GetValue(i), "ScrX"), f.Height - (int)P.Pole(punkty.GetValue(i), "ScrY")));
				Application.DoEvents();
				P.Wywolaj(f, "Form1_Click", f, System.EventArgs.Empty);
				P.Rowne(i, P.Pole(f, "Selected"), "station tapped");
			}
	}

	// The i button on station 2 of a loop that closes on the first station walks back to it only; on
	// station 3 of a loop listed before the leg that reaches it, the walk goes round the loop once.
	public static void InfoPetla(string nr)
	{
		Form f = P.Nowy(nr);
		P.Wywolaj(f, "WczytajZbior", P.Plik("petla.txt", "METER\nFrom To Dist Azim Inc L R U D Comment\n0 1 10.00 90.0 0.0\n1 2 10.00 0.0 0.0\n2 3 10.00 270.0 0.0\n3 0 10.00 180.0 0.0\n"), false);
		P.Kliknij(f, "menuItem6");
		System.Array punkty = (System.Array)P.Pole(f, "Punkty");
		for (int i = 0; i < punkty.Length; i++)
			if ((string)P.Pole(punkty.GetValue(i), "nrPunktu") == "2") P.Ustaw(f, "Selected", i);
		P.Ustaw(f, "SelectMode", P.Pole(f, "SelectPunkt"));
		P.Kliknij(f, "buttoninfo");
		P.Rowne("Point 2\nDistance from 0 = 20.0\nDepth 0.0\n", Runner.Komunikaty[0].Replace("\r", ""), "info");
		P.Wywolaj(f, "WczytajZbior", P.Plik("petla2.txt", "METER\nFrom To Dist Azim Inc L R U D Comment\n0 1 10.00 90.0 0.0\n2 3 10.00 0.0 0.0\n3 4 10.00 90.0 0.0\n4 2 10.00 225.0 0.0\n1 2 10.00 0.0 0.0\n"), false);
		punkty = (System.Array)P.Pole(f, "Punkty");
		for (int i = 0; i < punkty.Length; i++)
			if ((string)P.Pole(punkty.GetValue(i), "nrPunktu") == "3") P.Ustaw(f, "Selected", i);
		P.Kliknij(f, "buttoninfo");
		P.Prawda(Runner.Komunikaty[1].StartsWith("Point 3"), "info on a loop");
	}
}
