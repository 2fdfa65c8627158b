/*
 * Uploads the Pomiary list to a device on serial port PortKrecika, and declares the GPS and
 * measurement structs the form uses. The upload handler opens the port if needed and sends
 * "Count". It goes on only when the reply parses to zero. It then walks the measurements in order,
 * writing one or more "WrPom" records per measurement, and ends with "WrEnd". Each record is four
 * SendInt values, answered by one line that is read and discarded. The local wysylany holds the To
 * of the last shot sent, which decides whether a start or continuation record must come before the
 * next shot.
 */
using System;
using System.Windows.Forms;

namespace CaveExplorer3
{
	public partial class Form1 : System.Windows.Forms.Form
	{
		// ======================================================
		private void menuItem22_Click(object sender, System.EventArgs e)		// HHMenu - Upload Total
		// ======================================================
		{
			int i;
			string strRet, wysylany;

			// With no measurements, or with an empty PortKrecika, nothing is sent; the empty-port
			// case shows no message.
			if (IloscPomiarow == 0)
				MessageBox.Show ("No data to send");
			else if (PortKrecika != "")
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				try
				{
					// *** Inicjacja CL
					serialPort1.ReadTimeout = 15000;
					serialPort1.WriteTimeout = 15000;
					// An already open port is reused as is, keeping its current PortName.
					if (!serialPort1.IsOpen)
					{
						serialPort1.PortName = PortKrecika;
						serialPort1.Open();
					}

					// Czy kostka mieści wszystko?  ---------------------
					serialPort1.Write("Count");
					strRet = serialPort1.ReadLine();
					// A non-zero count stops the upload before any record is written; a
					// non-numeric reply throws FormatException and is reported as a failed upload.
					if (System.Convert.ToInt32(strRet) != 0)
						MessageBox.Show (strWykasujDane);
					else   // ------------- transfer danych ------------
					{
						// Because wysylany starts as "0", a first measurement whose From is "0"
						// and whose points share one Ciag is sent as a plain shot with no start
						// record.
						wysylany = "0";
						for (i = 0; i < IloscPomiarow; i++)
						{
							// The non-short-circuit & and | below mean both points are split for
							// every measurement.
							tNumerPunktu NrOd = Rozklad(BezPrefixu(Pomiary[i].From));
							tNumerPunktu NrDo = Rozklad(BezPrefixu(Pomiary[i].To));

							// A shot goes straight out when it continues from the last sent To
							// within the same Ciag, or when it is a Domiar.
							if ((Pomiary[i].From == wysylany & NrOd.Ciag == NrDo.Ciag) | Pomiary[i].Domiar)
							{
								if (Pomiary[i].Domiar)
								{
									serialPort1.Write("WrPom");
									// Values are scaled to integers before sending: Odleglosc
									// 12.345 becomes 12345, Azymut 123.4 becomes 1234 and Upad
									// -5.5 becomes -55.
									SendInt (System.Convert.ToInt32(Pomiary[i].Odleglosc * 1000));
									SendInt (System.Convert.ToInt32(Pomiary[i].Azymut * 10));
									SendInt (System.Convert.ToInt32(Pomiary[i].Upad * 10));
									SendInt (bDomiar);
									strRet = serialPort1.ReadLine();
								}
								else
								{
									serialPort1.Write("WrPom");
									SendInt (System.Convert.ToInt32(Pomiary[i].Odleglosc * 1000));
									SendInt (System.Convert.ToInt32(Pomiary[i].Azymut * 10));
									SendInt (System.Convert.ToInt32(Pomiary[i].Upad * 10));
									SendInt (0);
									strRet = serialPort1.ReadLine();
									wysylany = Pomiary[i].To;
								}
							}
							else
							{
								if (NrOd.Ciag != NrDo.Ciag)								// inny ciąg
								{
									serialPort1.Write("WrPom");							// a) punkt początkowy (pomiar 0)
									SendInt (0);
									SendInt (NrOd.Ciag);
									SendInt (NrOd.Nr);
									SendInt (bPoczatekCiagu);
									strRet = serialPort1.ReadLine();
									if (NrDo.Nr > 0)				// b) jeśli nie jest to punkt pojedyńczy, 
									{										// to wysyłaj także jego drugi punkt 
										serialPort1.Write("WrPom");
										SendInt (System.Convert.ToInt32(Pomiary[i].Odleglosc * 1000));
										SendInt (System.Convert.ToInt32(Pomiary[i].Azymut * 10));
										SendInt (System.Convert.ToInt32(Pomiary[i].Upad * 10));
										SendInt (0);
										strRet = serialPort1.ReadLine();
										wysylany = Pomiary[i].To;
									}
								}
								else	// ten sam ciąg, ale inny punkt ... musi być "kontynuacja"!!
								{
									// Same Ciag, but From is not the last sent To: a
									// bKontynuacjaCiagu record marks where the chain resumes,
									// except for the first measurement.
									if (i > 0)
									{
										serialPort1.Write("WrPom");
										SendInt (0);
										SendInt (NrOd.Ciag);
										SendInt (NrOd.Nr);
										SendInt (bKontynuacjaCiagu);
										strRet = serialPort1.ReadLine();
									}
								}
								if (Pomiary[i].Domiar)
								{
									serialPort1.Write("WrPom");
									SendInt (System.Convert.ToInt32(Pomiary[i].Odleglosc * 1000));
									SendInt (System.Convert.ToInt32(Pomiary[i].Azymut * 10));
									SendInt (System.Convert.ToInt32(Pomiary[i].Upad * 10));
									SendInt (bDomiar);
									strRet = serialPort1.ReadLine();
								}
								else
								{
									// A shot into another Ciag was already written after its start
									// record when NrDo.Nr > 0, so only same-Ciag shots are written
									// here; wysylany advances in both cases.
									if (NrOd.Ciag == NrDo.Ciag)
									{
										serialPort1.Write("WrPom");
										SendInt (System.Convert.ToInt32(Pomiary[i].Odleglosc * 1000));
										SendInt (System.Convert.ToInt32(Pomiary[i].Azymut * 10));
										SendInt (System.Convert.ToInt32(Pomiary[i].Upad * 10));
										SendInt (0);
										strRet = serialPort1.ReadLine();
									}
									wysylany = Pomiary[i].To;
								}
							}
						}
						// "WrEnd" is written without reading a reply.
						serialPort1.Write("WrEnd");
						MessageBox.Show (strWyslanoDane);
					}
				}
				catch 
				{ 
					// Any exception ends the upload here; records already written stay on the
					// device and the port is left open.
					MessageBox.Show (strWyslanieDanychNiePowiodloSie);
				}
		
				System.Windows.Forms.Cursor.Current = Cursors.Default;
				this.Refresh();
			}
		}

		  // -----------------------------------------------------------
		  // Zdarzenia GPSa
		  // -----------------------------------------------------------
		  private void Interpreter_HorizontalPositionErrorChanged(object sender, GeoFramework.DistanceEventArgs e)
		  {
					ZmianaIlosciSatelitow();
		  }

		  // -----------------------------------------------------------
		  // Składowe
		  // -----------------------------------------------------------
				public struct tGPSPozycja
				{
					public double Dlugosc, Szerokosc, Wysokosc;
				}

				public struct tGPSPozycjaGeo
				{
					public GeoFramework.Position P;
					public GeoFramework.Distance D;
				}

				// pomiary
				public struct tPomiar
				{
					public string From, To;
					/// <summary>
					/// The upload sends only Odleglosc, Azymut and Upad from these values, with
					/// Domiar choosing the bDomiar flag.
					/// </summary>
					public float Odleglosc, Azymut, Upad, Lewy, Prawy, Gora, Dol;
					public bool Domiar, Wygas;
					public string Komentarz;
				}

		// Komenty w obrebie pomiarów  ---
			public struct tKomentarz
			{
				public int nrLini;
				public string Komentarz;
			}
	}
}
