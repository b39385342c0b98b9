/*
 * Fills a transfer or cash payment form by drawing text onto an image embedded in the application,
 * then adds that image to the printout. LoadData reads the NAGLOWEK row for Id and sets the title,
 * recipient, mail text and file name pattern. CreatePrint draws the company, account, amount,
 * payer and title onto two copies of the form. Replace builds the file name from tytulem, which
 * CreatePrint sets. CreatePrint sets the graphics, font and brush fields, and both drawing helpers
 * use them.
 */
namespace TalroVia.Rachunek
{
	using System;
	using System.Drawing;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using System.Reflection;
	using System.Resources;
	using Galnevex.Library;

	public class WydrukPoleceniePrzelewu : PrintModule
	{
		private Graphics graphics;
		private Font font;
		private Brush brush;
		private DataRow naglowek;
		private string tytulem;

		public WydrukPoleceniePrzelewu(PrintManager printManager, Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{

		}

		/// <summary>
		/// Ustawia właściwości danych
		/// </summary>
		protected override void LoadData()
		{
			naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + Id.ToString(), "", "");

			Title = "Polecenie przelewu / wpłaty gotówkowej dla " + Settings.ReadString("Wydruk", "Nazwa", "") + " nr " + naglowek["NUMER"].ToString();
			Recipient = naglowek["ADRESAT_EMAIL"].ToString();

			// Mail content comes from DefaultMails template 200 for this row, with
			// %DOKUMENT_NAZWA% filled from the Wydruk/Nazwa setting.
			Message = DefaultMails.GetContent(200, naglowek);
			Message = Message.Replace("%DOKUMENT_NAZWA%", Settings.ReadString("Wydruk", "Nazwa", ""));

			FileNamePattern = "Polecenie przelewu - wpłaty gotówkowej tytułem %TYTUL%";
		}

		/// <summary>
		/// Ustawia nazwę pliku docelowego
		/// </summary>
		protected override void Replace(out string fileName)
		{
			fileName = PrintManager.FileNamePattern.Replace("%ODBIORCA%", naglowek["PLATNIK_NAZWA"].ToString());
			fileName = fileName.Replace("%TYTUL%", tytulem);
		}

		/// <summary>
		/// Wypisuje tekst znak po znaku w kratkach formularza
		/// </summary>
		private void Tekst(float x, float y, string tekst, int poczatek = 0)
		{
			// Draws one uppercase character per form box, at most 27, starting at character
			// poczatek. x is the box column and y the row, with boxes 59.75 and rows 102 pixels
			// apart. For example, x = 15 and y = 3 put the first character at 425 + 15 × 59.75 =
			// 1321.25 and 210 + 3 × 102 = 516.
			const int maksymalnaDlugosc = 27;

			for (int i = 0; i < maksymalnaDlugosc; i++)
			{
				if (i + poczatek < tekst.Length)
					graphics.DrawString(tekst[i + poczatek].ToString().ToUpper(), font, brush, 425f + (i + x) * 59.75f, 210f + y * 102);
				else
					break;
			}
		}

		private void TekstZwykly(float y, string tekst, int maxSzerokosc = 1600)
		{
			// Measures the text wrapped to maxSzerokosc and centres it vertically on 240 + y ×
			// 102. For example, y = 4 centres it on 648.
			SizeF size = graphics.MeasureString(tekst, font, maxSzerokosc);

			graphics.DrawString(tekst, font, brush, new RectangleF(425f, 240f + (y * 102) - size.Height / 2, size.Width, size.Height));
		}

		/// <summary>
		/// Tworzy wydruk polecenia przelewu lub wpłaty gotówkowej
		/// </summary>
		public override void CreatePrint()
		{
			BeginDocument();

			string[] t = Assembly.GetEntryAssembly().GetManifestResourceNames();

			// Takes the resource "przelew" from the first manifest resource of the entry assembly
			// and draws directly on that image.
			Image foundImage = new ResourceSet(Assembly.GetEntryAssembly().GetManifestResourceStream(t[0])).GetObject(Path.GetFileNameWithoutExtension("przelew.png")) as Image;
			graphics = Graphics.FromImage(foundImage);
			font = new Font("Courier New", 32);

			brush = new SolidBrush(Color.Black);

			// Set here; it is used for the title rows and later by Replace.
			tytulem = Settings.ReadString("Wydruk", "Nazwa", "") + " nr " + naglowek["NUMER"].ToString();

			// Rows 0 to 8 fill the first copy of the form, and rows 12.68 to 20.68 repeat the same
			// fields 12.68 rows lower for the second copy. The account keeps digits only, and the
			// amount starts at box column 15.
			TekstZwykly(0, Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), 48), 1650);
			TekstZwykly(1, Utils.Substring(Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 48), 1650);
			Tekst(0, 2, Utils.OnlyNumbers(naglowek["KONTO"].ToString()), 0);
			Tekst(15, 3, Utils.ToDoubleString(naglowek["WARTOSC"], 2), 0);
			TekstZwykly(4, Utils.ToAmountInWords(Utils.ToDecimal(naglowek["WARTOSC"]), "PLN", false), 1600);
			TekstZwykly(5, Utils.Substring(naglowek["PLATNIK_NAZWA"].ToString(), 48), 1650);
			TekstZwykly(6, Utils.Substring(naglowek["PLATNIK_ADRES"] + ", " + naglowek["PLATNIK_KOD"] + " " + naglowek["PLATNIK_MIEJSCOWOSC"], 48), 1650);
			TekstZwykly(7, Utils.Substring(tytulem, 48), 1650);
			TekstZwykly(8, Utils.Substring(tytulem, 48, 48), 1650);
			TekstZwykly(12.68f, Utils.Substring(Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), 48), 1650);
			TekstZwykly(13.68f, Utils.Substring(Settings.ReadString("DaneFirmy", "Adres", "") + ", " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 48), 1650);
			Tekst(0, 14.68f, Utils.OnlyNumbers(naglowek["KONTO"].ToString()), 0);
			Tekst(15, 15.68f, Utils.ToDoubleString(naglowek["WARTOSC"], 2), 0);
			TekstZwykly(16.68f, Utils.ToAmountInWords(Utils.ToDecimal(naglowek["WARTOSC"]), "PLN", false), 1600);
			TekstZwykly(17.68f, Utils.Substring(naglowek["PLATNIK_NAZWA"].ToString(), 48), 1650);
			TekstZwykly(18.68f, Utils.Substring(naglowek["PLATNIK_ADRES"] + ", " + naglowek["PLATNIK_KOD"] + " " + naglowek["PLATNIK_MIEJSCOWOSC"], 48), 1650);
			TekstZwykly(19.68f, Utils.Substring(tytulem, 48), 1650);
			TekstZwykly(20.68f, Utils.Substring(tytulem, 48, 48), 1650);

			PrintImage print = new PrintImage(PrintManager.Printer, foundImage, 100);

			PrintManager.Add(print);

			EndDocument();
		}
	}
}
