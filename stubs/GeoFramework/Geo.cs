// Stand-in for the GeoFramework library (not served by any registry): only the members that
// 001_CaveExplorer3 and 002_CaveExplorer3 call, written from their callers. Distances, angles,
// positions on the WGS84 ellipsoid and the event types that the form wires.
using System;

namespace GeoFramework
{
	public enum DistanceUnit { Feet = 1, Meters = 5 }

	public struct Distance
	{
		const double MetrowNaStope = 0.3048;
		public readonly double Value;
		public readonly DistanceUnit Units;

		public Distance(double value, DistanceUnit units) { Value = value; Units = units; }

		public Distance ToMeters() { return new Distance(Units == DistanceUnit.Feet ? Value * MetrowNaStope : Value, DistanceUnit.Meters); }
		public Distance ToFeet() { return new Distance(Units == DistanceUnit.Feet ? Value : Value / MetrowNaStope, DistanceUnit.Feet); }
		public Distance Add(double value) { return new Distance(Value + value, Units); }
		public string ToString(string format, IFormatProvider provider)
		{
			return Value.ToString(format, provider) + (Units == DistanceUnit.Feet ? " ft" : " m");
		}
	}

	/// <summary>Degrees split into whole degrees, whole minutes and seconds, all with the sign of the angle.</summary>
	public struct Latitude
	{
		public readonly double DecimalDegrees;
		public Latitude(double decimalDegrees) { DecimalDegrees = decimalDegrees; }
		public double Hours { get { return Math.Truncate(DecimalDegrees); } }
		public double Minutes { get { return Math.Truncate((DecimalDegrees - Hours) * 60); } }
		public double Seconds { get { return (DecimalDegrees - Hours - Minutes / 60) * 3600; } }
	}

	public struct Longitude
	{
		public readonly double DecimalDegrees;
		public Longitude(double decimalDegrees) { DecimalDegrees = decimalDegrees; }
		public double Hours { get { return Math.Truncate(DecimalDegrees); } }
		public double Minutes { get { return Math.Truncate((DecimalDegrees - Hours) * 60); } }
		public double Seconds { get { return (DecimalDegrees - Hours - Minutes / 60) * 3600; } }
	}

	public struct Azimuth
	{
		public readonly double DecimalDegrees;
		public Azimuth(double decimalDegrees) { DecimalDegrees = decimalDegrees; }
	}

	public class Ellipsoid
	{
		public static readonly Ellipsoid Wgs1984 = new Ellipsoid(6378137.0, 1 / 298.257223563);
		public readonly double EquatorialRadius, Flattening;
		Ellipsoid(double a, double f) { EquatorialRadius = a; Flattening = f; }
	}

	public class Position
	{
		public readonly Latitude Latitude;
		public readonly Longitude Longitude;

		public Position() { }
		public Position(Latitude latitude, Longitude longitude) { Latitude = latitude; Longitude = longitude; }
		public Position(Position position) : this(position.Latitude, position.Longitude) { }

		/// <summary>The point reached by going the distance along the bearing (degrees) on the ellipsoid: Vincenty's direct solution.</summary>
		public Position TranslateTo(double bearing, Distance distance, Ellipsoid ellipsoid)
		{
			double a = ellipsoid.EquatorialRadius, f = ellipsoid.Flattening, b = a * (1 - f);
			double s = distance.ToMeters().Value, alfa1 = bearing * Math.PI / 180;
			double tanU1 = (1 - f) * Math.Tan(Latitude.DecimalDegrees * Math.PI / 180);
			double cosU1 = 1 / Math.Sqrt(1 + tanU1 * tanU1), sinU1 = tanU1 * cosU1;
			double sigma1 = Math.Atan2(tanU1, Math.Cos(alfa1));
			double sinAlfa = cosU1 * Math.Sin(alfa1), cos2Alfa = 1 - sinAlfa * sinAlfa;
			double u2 = cos2Alfa * (a * a - b * b) / (b * b);
			double A = 1 + u2 / 16384 * (4096 + u2 * (-768 + u2 * (320 - 175 * u2)));
			double B = u2 / 1024 * (256 + u2 * (-128 + u2 * (74 - 47 * u2)));
			double sigma = s / (b * A), sigmaPoprz, cos2SigmaM;
			do
			{
				cos2SigmaM = Math.Cos(2 * sigma1 + sigma);
				double deltaSigma = B * Math.Sin(sigma) * (cos2SigmaM + B / 4 * (Math.Cos(sigma) * (-1 + 2 * cos2SigmaM * cos2SigmaM)
					- B / 6 * cos2SigmaM * (-3 + 4 * Math.Pow(Math.Sin(sigma), 2)) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
				sigmaPoprz = sigma;
				sigma = s / (b * A) + deltaSigma;
			} while (Math.Abs(sigma - sigmaPoprz) > 1e-12);
			double x = sinU1 * Math.Sin(sigma) - cosU1 * Math.Cos(sigma) * Math.Cos(alfa1);
			double fi2 = Math.Atan2(sinU1 * Math.Cos(sigma) + cosU1 * Math.Sin(sigma) * Math.Cos(alfa1), (1 - f) * Math.Sqrt(sinAlfa * sinAlfa + x * x));
			double lambda = Math.Atan2(Math.Sin(sigma) * Math.Sin(alfa1), cosU1 * Math.Cos(sigma) - sinU1 * Math.Sin(sigma) * Math.Cos(alfa1));
			double C = f / 16 * cos2Alfa * (4 + f * (4 - 3 * cos2Alfa));
			double L = lambda - (1 - C) * f * sinAlfa * (sigma + C * Math.Sin(sigma) * (cos2SigmaM + C * Math.Cos(sigma) * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
			return new Position(new Latitude(fi2 * 180 / Math.PI), new Longitude(Longitude.DecimalDegrees + L * 180 / Math.PI));
		}
	}

	public struct CartesianPoint
	{
		public readonly Distance X, Y, Z;
		public CartesianPoint(Distance x, Distance y, Distance z) { X = x; Y = y; Z = z; }
	}

	public struct Position3D
	{
		public readonly Latitude Latitude;
		public readonly Longitude Longitude;
		public readonly Distance Altitude;

		public Position3D(Latitude latitude, Longitude longitude, Distance altitude) { Latitude = latitude; Longitude = longitude; Altitude = altitude; }

		/// <summary>Earth-centred, earth-fixed X, Y, Z of the point at its altitude above the ellipsoid.</summary>
		public CartesianPoint ToCartesianPoint(Ellipsoid ellipsoid)
		{
			double fi = Latitude.DecimalDegrees * Math.PI / 180, lambda = Longitude.DecimalDegrees * Math.PI / 180;
			double e2 = ellipsoid.Flattening * (2 - ellipsoid.Flattening), h = Altitude.ToMeters().Value;
			double N = ellipsoid.EquatorialRadius / Math.Sqrt(1 - e2 * Math.Sin(fi) * Math.Sin(fi));
			return new CartesianPoint(new Distance((N + h) * Math.Cos(fi) * Math.Cos(lambda), DistanceUnit.Meters),
				new Distance((N + h) * Math.Cos(fi) * Math.Sin(lambda), DistanceUnit.Meters),
				new Distance((N * (1 - e2) + h) * Math.Sin(fi), DistanceUnit.Meters));
		}

		/// <summary>Initial bearing (0..360 degrees from north) of the great circle to the other position.</summary>
		public Azimuth BearingTo(Position position)
		{
			double fi1 = Latitude.DecimalDegrees * Math.PI / 180, fi2 = position.Latitude.DecimalDegrees * Math.PI / 180;
			double dLambda = (position.Longitude.DecimalDegrees - Longitude.DecimalDegrees) * Math.PI / 180;
			double kat = Math.Atan2(Math.Sin(dLambda) * Math.Cos(fi2), Math.Cos(fi1) * Math.Sin(fi2) - Math.Sin(fi1) * Math.Cos(fi2) * Math.Cos(dLambda));
			return new Azimuth((kat * 180 / Math.PI + 360) % 360);
		}
	}

	public class PositionEventArgs : EventArgs
	{
		public readonly Position Position;
		public PositionEventArgs(Position position) { Position = position; }
	}
	public delegate void PositionEventHandler(object sender, PositionEventArgs e);

	public class DistanceEventArgs : EventArgs
	{
		public readonly Distance Distance;
		public DistanceEventArgs(Distance distance) { Distance = distance; }
	}
	public delegate void DistanceEventHandler(object sender, DistanceEventArgs e);

	public class ExceptionEventArgs : EventArgs
	{
		public readonly Exception Exception;
		public ExceptionEventArgs(Exception exception) { Exception = exception; }
	}
	public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}

// Namespaces that the forms import and take nothing from.
namespace GeoFramework.PocketPC { class Pusta { } }
namespace GeoFramework.Transforms { class Pusta { } }
namespace GeoFramework.Haf { class Pusta { } }
namespace GeoFramework.Topografix.GpsXsd11 { class Pusta { } }
namespace GeoFramework.Gps.PocketPC { class Pusta { } }
namespace GeoFramework.Gps.Nmea.Parsers { class Pusta { } }
namespace GeoFramework.Gps.Nmea.Sentences { class Pusta { } }
