using System;
using System.Windows.Forms;

namespace Game
{
	static class Program
	{
		/// <summary>
		/// Opens the game's window and runs until it is closed.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}
	}
}
