/*
 * Starts the WinForms app and opens the main window for the mode given as the first command-line
 * argument.
 */
using System;
using System.Windows.Forms;
using TalroVia.Faktura.WinForms;
namespace TalroVia.Faktura.WinForms
{
	internal sealed class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            // The argument is parsed by enum name; with no arguments the mode is FakturaVAT.
            System.Windows.Forms.Application.Run(new Galnevex.WinForms.FormMain(new Faktura(args.Length > 0 ? (Aplikacja)Enum.Parse(typeof(Aplikacja), args[0]) : Aplikacja.FakturaVAT)));
		}
	}
}
