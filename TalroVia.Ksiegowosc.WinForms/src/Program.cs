using System;
using System.Windows.Forms;
using Galnevex.WinForms;

namespace TalroVia.Ksiegowosc.WinForms
{
  static class Program
  {
    /// <summary>
    /// Główny punkt wejścia dla aplikacji: wariant programu (Ksiega, Ryczalt, MalaKsiegowosc,
    /// PelnaRachunkowosc) jest argumentem, bez niego Ksiega.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new FormMain(new Ksiegowosc(args.Length > 0 ? (Aplikacja)Enum.Parse(typeof(Aplikacja), args[0]) : Aplikacja.Ksiega)));
    }
  }
}
