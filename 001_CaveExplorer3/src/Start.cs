// Entry point: opens the main window.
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
