// Structures that both programs use (001_CaveExplorer3 and 002_CaveExplorer3 compile this file).
namespace CaveExplorer3
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		public struct tDystans
		{
			public float DoPoczatku, DoKonca, DoSrodka;
		}

		public struct tElement
		{
			public string s;
			public int IndexKonca;
		}

		public struct tNumerPunktu
		{
			public int Ciag;
			public int Nr;
		}

		/// <summary>
		/// Same three axes as trPkt3D, but held as whole numbers.
		/// </summary>
		public struct tPkt3D
		{
			public int x, y, z;
		}

		public struct trPkt3D
		{
			public float x, y, z;
		}

		/// <summary>
		/// The tests look up a station in the form's Punkty array by nrPunktu and read its x, y and
		/// z as floats.
		/// </summary>
		public struct trPunktPomiarowy
		{
			public float x, y, z;
			public string nrPunktu;
			public bool Domiar;
			public int ScrX, ScrY;
			public bool Wyliczony;
		}
	}
}
