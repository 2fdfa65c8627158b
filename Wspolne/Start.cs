// Entry point of each program (001_CaveExplorer3 and 002_CaveExplorer3 compile this file): opens the main window.
using System;
using System.Windows.Forms;

namespace CaveExplorer3
{
	static class Start
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
