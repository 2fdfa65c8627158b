using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

// The Sniper menu against the CaveSniper stand-in (stubs/CaveSniper) as COM3 in the working
// directory; tests/run preloads its shim into mono.
static class TestySniper
{
	// Sniper > Search finds the instrument, shows its port in the menu and saves it.
	public static void Szukaj(string nr)
	{
		using (new Sniper(null))
		{
			Form f = P.Nowy(nr);
			P.Kliknij(f, "menuItem12");
			P.Rowne("COM3", P.Pole(f, "PortKrecika"), "port found");
			P.Rowne("Sniper COM3", ((MenuItem)P.Pole(f, "menuItem10")).Text, "Sniper menu");
			P.Rowne("COM3", File.ReadAllLines((string)P.Pole(f, "KonfigName"))[0], "port in the settings");
		}
	}

	// Sniper > Download of the 3 shots gives the table and coordinates of opening the same .txt.
	public static void Pobierz(string nr)
	{
		string txt = P.Plik("trzy.txt", Dane.Trzy);
		using (new Sniper(txt))
		{
			Form f = P.Nowy(nr);
			P.Kliknij(f, "menuItem12");
			P.Kliknij(f, "menuItem11");
			string pobrane = Stan(f);
			P.Wywolaj(f, "WczytajZbior", txt, false);
			P.Rowne(Stan(f), pobrane, "downloaded survey");
		}
	}

	// Sniper > Upload sends one record per leg (mm, tenths of a degree, flag 0) and WrEnd; a second
	// upload finds the instrument holding them and sends nothing but Count.
	public static void Wyslij(string nr)
	{
		using (Sniper s = new Sniper(null))
		{
			Form f = P.Nowy(nr);
			P.Kliknij(f, "menuItem12");
			P.Wywolaj(f, "WczytajZbior", P.Plik("trzy.txt", Dane.Trzy), false);
			P.Kliknij(f, "menuItem22");
			P.Kliknij(f, "menuItem22");
			s.Czekaj("Count 3");
			P.Rowne("Name? 0|Count 0|WrPom 10000 900 0 0|WrPom 5000 0 0 0|WrPom 3000 0 -900 0|WrEnd 3|Count 3",
				string.Join("|", s.Log.GetRange(1, s.Log.Count - 1)), "instrument's log");
			P.Rowne(P.Pole(f, "strWyslanoDane") + "|" + P.Pole(f, "strWykasujDane"), string.Join("|", Runner.Komunikaty), "messages");
		}
	}

	static string Stan(Form f)
	{
		string s = "";
		foreach (DataRow r in ((DataTable)P.Pole(f, "dt")).Rows) s += string.Join(" ", r.ItemArray) + "|";
		foreach (string p in new[] { "0", "1", "2", "3" }) s += string.Join(" ", P.Punkt(f, p)) + "|";
		return s;
	}

	/// <summary>stubs/CaveSniper/start as COM3 here, holding the shots of txt; its log lines in Log.</summary>
	sealed class Sniper : IDisposable
	{
		public readonly List<string> Log = new List<string>();
		readonly Process p = new Process();

		public Sniper(string txt)
		{
			p.StartInfo = new ProcessStartInfo("bash", "\"" + AppDomain.CurrentDomain.BaseDirectory + "../../../../stubs/CaveSniper/start\" \""
				+ Directory.GetCurrentDirectory() + "\" 3 \"" + txt + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
			p.OutputDataReceived += (o, e) => { if (e.Data != null) lock (Log) Log.Add(e.Data); };
			p.Start();
			p.BeginOutputReadLine();
			try { Czekaj("ready"); } catch { Dispose(); throw; }
		}

		public void Czekaj(string linia)
		{
			for (int i = 0; i < 100 && !Ma(linia); i++) Thread.Sleep(50);
			P.Prawda(Ma(linia), "stand-in never said " + linia);
		}

		bool Ma(string linia) { lock (Log) return Log.Exists(l => l.StartsWith(linia)); }

		public void Dispose()
		{
			kill(p.Id, 15);
			p.WaitForExit(5000);
		}

		[DllImport("libc")] static extern int kill(int pid, int sig);
	}
}
