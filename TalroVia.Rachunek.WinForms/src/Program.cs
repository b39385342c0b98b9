/*
 * Entry point: enables visual styles, turns off compatible text rendering, then runs the main form
 * built around a new Rachunek until it closes.
 */
using Galnevex.WinForms;
using System;
using System.Windows.Forms;

namespace TalroVia.Rachunek.WinForms
{
  static class Program
  {
    /// <summary>
    /// Główny punkt wejścia dla aplikacji.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new FormMain(new Rachunek()));
    }
  }
}
