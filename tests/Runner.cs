// Test runner and helpers: runs every public static method of the classes named Testy* on this
// STA thread (under Xvfb), for the program(s) each test takes. A message box that a test raises is
// closed and its text kept in Komunikaty. Prints "N passed, N failed".
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

static class Runner
{
	public static readonly List<string> Komunikaty = new List<string>();

	[STAThread]
	static int Main(string[] args)
	{
		Timer zamykacz = new Timer();
		zamykacz.Interval = 50;
		zamykacz.Tick += delegate
		{
			foreach (Form f in new List<Form>(EnumerableForms()))
				if (f.GetType().Name == "MessageBoxForm" && f.Visible)
				{
					Komunikaty.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
					f.Close();
				}
		};
		zamykacz.Start();
		int ok = 0, zle = 0;
		foreach (Type t in typeof(Runner).Assembly.GetTypes())
		{
			if (!t.Name.StartsWith("Testy")) continue;
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
				foreach (string nr in new[] { "001", "002" })
				{
					string nazwa = t.Name + "." + m.Name + "(" + nr + ")";
					if (args.Length > 0 && nazwa.IndexOf(args[0]) < 0) continue;
					Komunikaty.Clear();
					try { m.Invoke(null, new object[] { nr }); ok++; Console.WriteLine("ok   " + nazwa); }
					catch (TargetInvocationException e) { zle++; Console.WriteLine("FAIL " + nazwa + ": " + e.InnerException); }
					foreach (Form f in new List<Form>(EnumerableForms())) f.Dispose();
				}
		}
		Console.WriteLine(ok + " passed, " + zle + " failed");
		return zle > 0 ? 1 : 0;
	}

	static IEnumerable<Form> EnumerableForms()
	{
		foreach (Form f in Application.OpenForms) yield return f;
	}
}

/// <summary>Reaches the program's Form1 as the program itself builds it, through reflection.</summary>
static class P
{
	const BindingFlags Wszystkie = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	public static string Katalog = Path.Combine(Path.GetTempPath(), "caveexplorer-tests");

	public static Form Nowy(string nr)
	{
		Form f = (Form)Activator.CreateInstance(Assembly.Load("CaveExplorer" + nr).GetType("CaveExplorer3.Form1"));
		f.Show();
		Application.DoEvents();
		return f;
	}

	public static object Pole(object o, string nazwa)
	{
		FieldInfo f = o.GetType().GetField(nazwa, Wszystkie);
		if (f == null) throw new MissingFieldException(o.GetType().Name, nazwa);
		return f.GetValue(o);
	}

	public static void Ustaw(object o, string nazwa, object wartosc)
	{
		o.GetType().GetField(nazwa, Wszystkie).SetValue(o, wartosc);
	}

	public static object Wywolaj(object o, string nazwa, params object[] argumenty)
	{
		try { return o.GetType().GetMethod(nazwa, Wszystkie).Invoke(o, argumenty); }
		catch (TargetInvocationException e) { throw new Exception(nazwa + " threw", e.InnerException); }
	}

	/// <summary>Clicks a menu item or a button as the user would.</summary>
	public static void Kliknij(object o, string nazwa)
	{
		object kontrolka = Pole(o, nazwa);
		if (kontrolka is MenuItem) ((MenuItem)kontrolka).PerformClick(); else ((Button)kontrolka).PerformClick();
		Application.DoEvents();
	}

	/// <summary>Answers the next file dialog as the user would: file type (1-based), path, then Open or Save.</summary>
	public static Timer WDialogu(int typ, string sciezka)
	{
		Timer t = new Timer();
		t.Interval = 50;
		t.Tick += delegate
		{
			foreach (Form d in Application.OpenForms)
			{
				if (d.GetType().Name != "DialogForm") continue;
				t.Stop();
				List<ComboBox> pola = new List<ComboBox>();
				foreach (Control c in d.Controls) if (c.GetType() == typeof(ComboBox)) pola.Add((ComboBox)c);
				pola[0].SelectedIndex = typ - 1;
				pola[1].Text = sciezka;
				foreach (Control c in d.Controls) if (c is Button && (c.Text == "Open" || c.Text == "Save")) ((Button)c).PerformClick();
				return;
			}
		};
		t.Start();
		return t;
	}

	public static string Plik(string nazwa, string tresc)
	{
		Directory.CreateDirectory(Katalog);
		string sciezka = Path.Combine(Katalog, nazwa);
		File.WriteAllText(sciezka, tresc.Replace("\n", "\r\n"));
		return sciezka;
	}

	/// <summary>x, y, z of the station with this name in Punkty.</summary>
	public static float[] Punkt(object f, string nazwa)
	{
		foreach (object p in (Array)Pole(f, "Punkty"))
			if ((string)Pole(p, "nrPunktu") == nazwa)
				return new[] { (float)Pole(p, "x"), (float)Pole(p, "y"), (float)Pole(p, "z") };
		throw new Exception("no station " + nazwa);
	}

	public static void Rowne(object oczekiwane, object jest, string co)
	{
		if (!Equals(oczekiwane, jest)) throw new Exception(co + ": expected " + oczekiwane + ", got " + jest);
	}

	public static void Blisko(double oczekiwane, double jest, double tolerancja, string co)
	{
		if (Math.Abs(oczekiwane - jest) > tolerancja) throw new Exception(co + ": expected " + oczekiwane + ", got " + jest);
	}

	public static void Prawda(bool warunek, string co)
	{
		if (!warunek) throw new Exception(co);
	}
}
