// Stand-in for the GPS part of the GeoFramework library (not served by any registry): only the
// members that 001_CaveExplorer3 and 002_CaveExplorer3 call. The receiver is a device, so
// Devices finds it at the path in the environment variable CAVEEXPLORER_GPS: a file of
// NMEA-0183 sentences or a serial port / pseudo-terminal that sends them (the receiver stand-in,
// e.g. odbiornik.nmea beside this file).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GeoFramework.IO
{
	public class DeviceEventArgs : EventArgs
	{
		public readonly string Path;
		public DeviceEventArgs(string path) { Path = path; }
	}
	public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

	public static class Devices
	{
		public static event EventHandler DeviceDetectionStarted, DeviceDetectionCompleted;
		public static event DeviceEventHandler DeviceDetected, DeviceDetectionAttempted, DeviceFailure;
		public static event ExceptionEventHandler DeviceDetectionExceptionOccurred;
		internal static string Odbiornik;

		/// <summary>Looks for the receiver named by CAVEEXPLORER_GPS and raises the detection events on this thread.</summary>
		public static void Detect()
		{
			if (DeviceDetectionStarted != null) DeviceDetectionStarted(null, EventArgs.Empty);
			string sciezka = Environment.GetEnvironmentVariable("CAVEEXPLORER_GPS");
			if (!string.IsNullOrEmpty(sciezka))
			{
				DeviceEventArgs e = new DeviceEventArgs(sciezka);
				if (DeviceDetectionAttempted != null) DeviceDetectionAttempted(null, e);
				try
				{
					if (!File.Exists(sciezka)) throw new FileNotFoundException("No GPS receiver", sciezka);
					Odbiornik = sciezka;
					if (DeviceDetected != null) DeviceDetected(null, e);
				}
				catch (Exception ex)
				{
					if (DeviceDetectionExceptionOccurred != null) DeviceDetectionExceptionOccurred(null, new ExceptionEventArgs(ex));
					if (DeviceFailure != null) DeviceFailure(null, e);
				}
			}
			if (DeviceDetectionCompleted != null) DeviceDetectionCompleted(null, EventArgs.Empty);
		}
	}

	/// <summary>Reads the receiver that Devices.Detect found.</summary>
	public class GpsStream : FileStream
	{
		public GpsStream() : base(Devices.Odbiornik, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) { }
	}
}

namespace GeoFramework.Gps
{
	public class Satellite
	{
		public readonly int Numer;
		public bool IsFixed;
		public Satellite(int numer) { Numer = numer; }
	}

	public class SatelliteEventArgs : EventArgs
	{
		public readonly Satellite Satellite;
		public SatelliteEventArgs(Satellite satellite) { Satellite = satellite; }
	}
	public delegate void SatelliteEventHandler(object sender, SatelliteEventArgs e);
}

namespace GeoFramework.Gps.Nmea
{
	/// <summary>
	/// Reads NMEA-0183 sentences from BaseStream on its own thread. GGA gives position, altitude and
	/// fix, GSA the satellites in use, GSV the satellites in view and GST the horizontal error
	/// (root of the latitude and longitude error variances). Events go to the thread that called Start.
	/// </summary>
	public class NmeaInterpreter : IDisposable
	{
		public Stream BaseStream;
		public bool IsFixRequired;
		public int MaximumReconnectionAttempts;
		public TimeSpan ReadTimeout, WriteTimeout;
		public ThreadPriority ThreadPriority = ThreadPriority.Normal;
		public readonly List<Satellite> Satellites = new List<Satellite>();
		public Distance HorizontalPositionError;

		public event PositionEventHandler PositionChanged;
		public event DistanceEventHandler AltitudeChanged, HorizontalPositionErrorChanged;
		public event SatelliteEventHandler SatelliteFixObtained, SatelliteFixLost;

		Thread watek;
		Stream czytany;
		volatile bool dziala;
		SynchronizationContext kontekst;
		Position pozycja;
		Distance wysokosc;
		bool jestPozycja, jestWysokosc;

		public void Start()
		{
			Stop();
			kontekst = SynchronizationContext.Current ?? new SynchronizationContext();
			dziala = true;
			Stream strumien = czytany = BaseStream;
			watek = new Thread(delegate () { Czytaj(strumien); });
			watek.IsBackground = true;
			watek.Priority = ThreadPriority;
			watek.Start();
		}

		public void Stop()
		{
			dziala = false;
			if (czytany != null) czytany.Close();
			if (watek != null && watek != Thread.CurrentThread) watek.Join(1000);
			watek = null;
		}

		public void Dispose() { Stop(); }

		void Czytaj(Stream strumien)
		{
			try
			{
				StreamReader czytnik = new StreamReader(strumien, System.Text.Encoding.ASCII);
				string linia;
				while (dziala && (linia = czytnik.ReadLine()) != null)
				{
					string[] pola = Rozbierz(linia.Trim());
					if (pola != null) kontekst.Post(delegate { if (dziala) Zdanie(pola); }, null);
				}
			}
			catch (Exception) { } // the stream was closed by Stop or the receiver went away
		}

		/// <summary>The fields of a sentence whose checksum is right, or null.</summary>
		static string[] Rozbierz(string linia)
		{
			int gw = linia.IndexOf('*');
			if (!linia.StartsWith("$") || gw < 0 || gw + 3 > linia.Length) return null;
			int suma = 0;
			for (int i = 1; i < gw; i++) suma ^= linia[i];
			int podana;
			if (!int.TryParse(linia.Substring(gw + 1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out podana) || podana != suma) return null;
			return linia.Substring(1, gw - 1).Split(',');
		}

		static double Liczba(string s)
		{
			return double.Parse(s, CultureInfo.InvariantCulture);
		}

		/// <summary>ddmm.mmmm (or dddmm.mmmm) with its hemisphere letter, as decimal degrees.</summary>
		static double Stopnie(string s, string strona)
		{
			double v = Liczba(s), st = Math.Floor(v / 100);
			v = st + (v - st * 100) / 60;
			return strona == "S" || strona == "W" ? -v : v;
		}

		void Zdanie(string[] p)
		{
			string typ = p[0].Length == 5 ? p[0].Substring(2) : p[0];
			if (typ == "GGA" && p.Length > 10)
			{
				bool fix = p[6] != "" && p[6] != "0";
				if ((IsFixRequired && !fix) || p[2] == "" || p[4] == "") return;
				Position nowa = new Position(new Latitude(Stopnie(p[2], p[3])), new Longitude(Stopnie(p[4], p[5])));
				if (!jestPozycja || nowa.Latitude.DecimalDegrees != pozycja.Latitude.DecimalDegrees || nowa.Longitude.DecimalDegrees != pozycja.Longitude.DecimalDegrees)
				{
					pozycja = nowa; jestPozycja = true;
					if (PositionChanged != null) PositionChanged(this, new PositionEventArgs(pozycja));
				}
				if (p[9] == "") return;
				Distance h = new Distance(Liczba(p[9]), p[10] == "F" ? DistanceUnit.Feet : DistanceUnit.Meters);
				if (!jestWysokosc || h.Value != wysokosc.Value)
				{
					wysokosc = h; jestWysokosc = true;
					if (AltitudeChanged != null) AltitudeChanged(this, new DistanceEventArgs(wysokosc));
				}
			}
			else if (typ == "GSA" && p.Length > 14)
			{
				List<int> wUzyciu = new List<int>();
				for (int i = 3; i <= 14; i++) if (p[i] != "") wUzyciu.Add(int.Parse(p[i], CultureInfo.InvariantCulture));
				foreach (int n in wUzyciu) if (Satelita(n) == null) Satellites.Add(new Satellite(n));
				foreach (Satellite s in Satellites)
				{
					bool teraz = wUzyciu.Contains(s.Numer);
					if (teraz == s.IsFixed) continue;
					s.IsFixed = teraz;
					SatelliteEventHandler zdarzenie = teraz ? SatelliteFixObtained : SatelliteFixLost;
					if (zdarzenie != null) zdarzenie(this, new SatelliteEventArgs(s));
				}
			}
			else if (typ == "GSV" && p.Length > 4)
			{
				for (int i = 4; i < p.Length; i += 4)
					if (p[i] != "" && Satelita(int.Parse(p[i], CultureInfo.InvariantCulture)) == null)
						Satellites.Add(new Satellite(int.Parse(p[i], CultureInfo.InvariantCulture)));
			}
			else if (typ == "GST" && p.Length > 7 && p[6] != "" && p[7] != "")
			{
				Distance blad = new Distance(Math.Sqrt(Liczba(p[6]) * Liczba(p[6]) + Liczba(p[7]) * Liczba(p[7])), DistanceUnit.Meters);
				if (blad.Value == HorizontalPositionError.Value) return;
				HorizontalPositionError = blad;
				if (HorizontalPositionErrorChanged != null) HorizontalPositionErrorChanged(this, new DistanceEventArgs(blad));
			}
		}

		Satellite Satelita(int numer)
		{
			return Satellites.Find(delegate (Satellite s) { return s.Numer == numer; });
		}
	}
}
