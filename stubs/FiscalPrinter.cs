// Stand-in for the fiscal printer device: no device protocol is spoken. Each driver writes the
// receipt it is given (lines, payment, totals) as plain text to the file named by the setting
// DrukarkaFiskalna/Port, or, when that is not a file path (e.g. "COM1"), to a file in the temporary
// folder, and throws on misuse as a device would refuse it, so a test can read what was "printed".
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// The receipt as text, shared by the Posnet and Thermal stand-ins.
    /// </summary>
    public abstract class DrukarkaFiskalnaTekstowa : DrukarkaFiskalna
    {
        private string fileName;
        private StringBuilder receipt;
        private int liczbaLinii;
        private int linie;

        protected abstract string Protokol { get; }

        /// <summary>
        /// The file the receipts are written to.
        /// </summary>
        public static string FileName
        {
            get
            {
                string port = Settings.ReadString("DrukarkaFiskalna", "Port", "").Trim();
                if (port.IndexOf(Path.DirectorySeparatorChar) >= 0 || port.IndexOf(Path.AltDirectorySeparatorChar) >= 0)
                    return port;
                return Utils.TempPath + "DrukarkaFiskalna" + (port.Length > 0 ? "_" + Utils.ToFileName(port) : "") + ".txt";
            }
        }

        private static string Kwota(decimal kwota)
        {
            return kwota.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public override void Otworz()
        {
            fileName = FileName;
        }

        public override void Start(string numer, string nip, int liczbaLinii)
        {
            if (fileName == null)
                throw new InvalidOperationException("Drukarka fiskalna nie jest otwarta.");
            if (receipt != null)
                throw new InvalidOperationException("Paragon jest już rozpoczęty.");
            this.liczbaLinii = liczbaLinii;
            linie = 0;
            receipt = new StringBuilder();
            receipt.AppendLine("PARAGON FISKALNY (" + Protokol + ")");
            receipt.AppendLine("Numer: " + numer);
            receipt.AppendLine("NIP nabywcy: " + nip);
            receipt.AppendLine("Linie: " + liczbaLinii);
        }

        public override void Linia(int lp, string nazwa, float ilosc, string jm, string ptu, decimal cena, decimal wartosc, decimal rabat, int precyzjaJM)
        {
            if (receipt == null)
                throw new InvalidOperationException("Linia paragonu przed jego rozpoczęciem.");
            if (linie == liczbaLinii)
                throw new InvalidOperationException("Więcej linii paragonu niż zapowiedziano (" + liczbaLinii + ").");
            linie++;
            receipt.AppendLine(lp + ". " + nazwa + " | " + ilosc.ToString("F" + Math.Max(0, precyzjaJM), CultureInfo.InvariantCulture) + " " + jm + " x " + Kwota(cena) + " = " + Kwota(wartosc) + " | PTU " + ptu + " | rabat " + Kwota(rabat));
        }

        public override void FormaPlatnosci(string forma, decimal kwota)
        {
            if (receipt == null)
                throw new InvalidOperationException("Forma płatności przed rozpoczęciem paragonu.");
            receipt.AppendLine("Płatność: " + forma + " " + Kwota(kwota));
        }

        /// <summary>
        /// Ends the receipt and "prints" it: appends it to the file.
        /// </summary>
        public override void Stop(decimal suma, decimal wplata)
        {
            if (receipt == null)
                throw new InvalidOperationException("Zakończenie paragonu przed jego rozpoczęciem.");
            if (linie != liczbaLinii)
                throw new InvalidOperationException("Paragon ma " + linie + " linii zamiast zapowiedzianych " + liczbaLinii + ".");
            receipt.AppendLine("SUMA: " + Kwota(suma));
            receipt.AppendLine("Wpłata: " + Kwota(wplata));
            receipt.AppendLine("Reszta: " + Kwota(wplata - suma));
            receipt.AppendLine("----");
            File.AppendAllText(fileName, receipt.ToString(), Encoding.UTF8);
            receipt = null;
        }

        public override void Zamknij()
        {
            fileName = null;
        }
    }

    public class Posnet : DrukarkaFiskalnaTekstowa
    {
        public Posnet()
        {
        }

        protected override string Protokol
        {
            get { return "Posnet"; }
        }
    }

    public class Thermal : DrukarkaFiskalnaTekstowa
    {
        public Thermal()
        {
        }

        protected override string Protokol
        {
            get { return "Thermal"; }
        }
    }
}
