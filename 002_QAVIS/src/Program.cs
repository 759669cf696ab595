/*
 * Starts the Windows Forms application: it turns on visual styles and GDI+ text rendering, sets
 * the UI culture to Russian for resource lookup, then runs MainForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace QAVIS
{
	class MemoryException : Exception
	{
		public MemoryException(string message) : base(message) { }
	}

	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			var culture = new System.Globalization.CultureInfo("ru-Ru");
			System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
			Application.Run(new MainForm());
		}
	}
}
