/*
 * Prints a bank transfer or cash deposit form by drawing the sender, recipient, account, amount,
 * amount in words and title onto a form image twice, once for each copy on the sheet. Each derived
 * constructor reads one database row (a document header, a settlement or a repayment). It decides
 * which side is the company and which is the counterparty, then stores the values through
 * PrzypiszDane. CreatePrint later reads those fields, so the constructor must assign them before
 * printing starts. The drawn image is then added to the print manager as one page.
 */
namespace TalroVia.Faktura
{
	using System;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Drawing;
	using System.Reflection;
	using System.Resources;
	using Galnevex.Library;
	
	
	/// <summary>
	/// Wydruk polecenia przelewu/wpłaty gotówkowej
	/// </summary>
	public class WydrukPoleceniePrzelewu : PrintModule
	{
		
		/// <summary>
		/// CreatePrint creates the drawing surface, font and brush. Tekst and TekstZwykly draw with
		/// them, so neither helper can run before CreatePrint.
		/// </summary>
		private Graphics graphics;
		
		private Font font;
		
		private Brush brush;
		
		/// <summary>
		/// Tekst prints the sender and recipient names over two rows of 27 characters each.
		/// </summary>
		private string nadawca;
		
		private string odbiorca;
		
		private string konto;
		
		private decimal kwota;
		
		private string tytul;
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public WydrukPoleceniePrzelewu(PrintManager printManager, Collection<DataRow> dataRows) : 
				base(printManager, dataRows)
		{
		}
		
		/// <summary>
		/// Przypisuje dane do zmiennych lokalnych
		/// </summary>
		protected void PrzypiszDane(object nadawca, object odbiorca, object konto, object kwota, object tytul)
		{
			// Names are trimmed because Tekst puts every character in its own box, so a leading
			// space would move the whole name one box to the right. The account and title are kept
			// as given.
			this.nadawca = nadawca.ToString().Trim();
			this.odbiorca = odbiorca.ToString().Trim();
			this.konto = konto.ToString();
			this.kwota = Utils.ToDecimal(kwota);
			this.tytul = tytul.ToString();
		}
		
		protected override void LoadData()
		{
			this.FileNamePattern = "Polecenie przelewu - wpłaty gotówkowej tytułem %TYTUL%";
			this.Title = "Polecenie przelewu / wpłaty gotówkowej";
		}
		
		protected override void Replace(out string fileName)
		{
			// Fills the file-name placeholders with the recipient and title that PrzypiszDane
			// stored.
			fileName = this.PrintManager.FileNamePattern.Replace("%ODBIORCA%", this.odbiorca);
			fileName = fileName.Replace("%TYTUL%", this.tytul);
		}
		
		/// <summary>
		/// Draws tekst one upper-cased character at a time, at most 27 characters starting at index
		/// poczatek. Character a goes to x = 425 + (a + x) * 59.75, and row y goes to 210 + y *
		/// 102. Example: x = 15 puts the first digit of the amount at 1321.25. poczatek = 27 prints
		/// the second row of a name, and characters past index 53 are never drawn.
		/// </summary>
		private void Tekst(float x, float y, string tekst, int poczatek = 0)
		{
			for (int a = 0; ((a < 27) 
						&& ((a+poczatek) < tekst.Length)); a++)
			{
				this.graphics.DrawString(tekst[(a+poczatek)].ToString().ToUpper(), this.font, this.brush, (425F + ((a + x) 
								* 59.75F)), (210F + (y * 102F)));
			}
		}
		
		/// <summary>
		/// Draws free text, measured with a 1600-pixel width limit. The text starts at x = 425 and
		/// is centred vertically on 240 + y * 102, so for y = 4 the centre is at 648. Used for the
		/// amount in words, which does not follow the character boxes.
		/// </summary>
		private void TekstZwykly(float y, string tekst)
		{
			SizeF wielkosc = this.graphics.MeasureString(tekst, font, 1600);
			this.graphics.DrawString(tekst, this.font, this.brush, new RectangleF(425F, 240F - wielkosc.Height / 2 + (y * 102F), (float)Math.Ceiling(wielkosc.Width), (float)Math.Ceiling(wielkosc.Height)));
				}
		
		/// <summary>
		/// Wywołuje na obiekcie metody wykonujące wydruk polecenia
		/// </summary>
		public override void CreatePrint()
		{
			// Tworzy printimage do wydruku polecenia przelewu
			BeginDocument();
			// In a WinForms host the form image is read from the first manifest resource of the
			// entry assembly. Otherwise it is loaded from images/przelew.png relative to the
			// working directory.
			Image grafika;
			if (Utils.IsWinForms)
			{
				string[] assemblyNames = Assembly.GetEntryAssembly().GetManifestResourceNames();
				ResourceSet set = new ResourceSet(Assembly.GetEntryAssembly().GetManifestResourceStream(assemblyNames[0]));
				grafika = set.GetObject(System.IO.Path.GetFileNameWithoutExtension("przelew.png")) as Image;
			}
			else
			{
				grafika = System.Drawing.Image.FromFile("images/przelew.png");
			}
			this.graphics = Graphics.FromImage(grafika);
			this.font = new Font("Courier New", 32F);
			this.brush = new SolidBrush(Color.Black);
			// First copy, on rows 0 to 8: names and title are split over two rows at character 27,
			// and the amount starts at box 15.
			this.Tekst(0F, 0, nadawca, 0);
			this.Tekst(0F, 1, nadawca, 27);
			this.Tekst(0F, 2, Utils.OnlyNumbers(konto), 0);
			this.Tekst(15F, 3, Utils.ToDoubleString(kwota, 2), 0);
			this.TekstZwykly(4, Utils.ToAmountInWords(Utils.ToDecimal(kwota), "PLN", false));
			this.Tekst(0F, 5, odbiorca, 0);
			this.Tekst(0F, 6, odbiorca, 27);
			this.Tekst(0F, 7, tytul, 0);
			this.Tekst(0F, 8, tytul, 27);
			
			// Second copy of the same fields, 12.68 rows lower, which is 12.68 * 102 ≈ 1293 pixels
			// further down the image.
			this.Tekst(0, 12.68F, nadawca, 0);
			this.Tekst(0, 13.68F, nadawca, 27);
			this.Tekst(0, 14.68F, Utils.OnlyNumbers(konto), 0);
			this.Tekst(15, 15.68F, Utils.ToDoubleString(kwota, 2), 0);
			this.TekstZwykly(16.68F, Utils.ToAmountInWords(Utils.ToDecimal(kwota), "PLN", false));
			this.Tekst(0F, 17.68F, odbiorca, 0);
			this.Tekst(0F, 18.68F, odbiorca, 27);
			this.Tekst(0F, 19.68F, tytul, 0);
			this.Tekst(0F, 20.68F, tytul, 27);
			PrintImage printImage = new PrintImage(PrintManager.Printer, grafika, 100);
			PrintManager.Add(printImage);
			this.EndDocument();
		}
	}
	
	/// <summary>
	/// Wydruk polecenia przelewu/wpłaty gotówkowej do dokumentu
	/// </summary>
	public class WydrukPoleceniePrzelewuDokument : WydrukPoleceniePrzelewu
	{
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public WydrukPoleceniePrzelewuDokument(PrintManager printManager, Collection<DataRow> dataRows) 
				: base(printManager, dataRows)
		{
			DataRow naglowek = DataBase.TopSelect("N.*, D.NAZWA", "NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", ("N.ID_NAGLOWEK = " + Id), "", "");
			// For a purchase, the header's payer is the sender and the company name from settings
			// is the recipient. For any other document the two roles swap. The title is the
			// document name followed by " nr " and the number.
			if (Dokument.Zakup(naglowek["ID_DOKUMENT"]))
			{
				this.PrzypiszDane(naglowek["PLATNIK_NAZWA"], Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), naglowek["KONTO"], naglowek["DO_ZAPLATY_PLN"], (naglowek["NAZWA"].ToString() + (" nr " + naglowek["NUMER"].ToString())));
			}
			else
			{
				this.PrzypiszDane(Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), naglowek["PLATNIK_NAZWA"], naglowek["KONTO"], naglowek["DO_ZAPLATY_PLN"], (naglowek["NAZWA"].ToString() + (" nr " + naglowek["NUMER"].ToString())));
			}
			// The e-mail goes to the header's addressee. Its body comes from a default mail
			// template filled from the header, with %DOKUMENT_NAZWA% replaced by the document
			// name.
			this.Recipient = naglowek["ADRESAT_EMAIL"].ToString();
				this.Message = DefaultMails.GetContent(200L, naglowek);
				this.Message = this.Message.Replace("%DOKUMENT_NAZWA%", naglowek["NAZWA"].ToString());
			}
	}
	
	/// <summary>
	/// Wydruk polecenia przelewu/wpłaty gotówkowej do rozrachunku
	/// </summary>
	public class WydrukPoleceniePrzelewuRozrachunki : WydrukPoleceniePrzelewu
	{
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public WydrukPoleceniePrzelewuRozrachunki(PrintManager printManager, Collection<DataRow> dataRows) : 
				base(printManager, dataRows)
		{
			// If no settlement is found, the print is aborted and the constructor returns without
			// assigning any data.
			DataRow rozrachunek = DataBase.TopSelect("R.*", "ROZRACHUNKI R LEFT OUTER JOIN ROZRACHUNKI_RODZAJ RR ON RR.ID_ROZRACHUNKI_RODZAJ = R.ID_ROZRACHUNKI_RODZAJ", ("R.ID_ROZRACHUNKI = " + Id), "", "");
			if ((rozrachunek == null))
			{
				Abort("Dokument został już opłacony.");
				return;
			}
			// Cash receipts and cash payouts are both rejected, so only non-cash settlements reach
			// PrzypiszDane.
			if ((RodzajeRozrachunkow.Gotowka(rozrachunek["ID_ROZRACHUNKI_RODZAJ"]) 
						&& RodzajeRozrachunkow.Wplata(rozrachunek["ID_ROZRACHUNKI_RODZAJ"])))
			{
				Abort("Dla wpłat gotówkowych nie można wygenerować polecenia przelewu.");
				return;
			}
			if ((RodzajeRozrachunkow.Gotowka(rozrachunek["ID_ROZRACHUNKI_RODZAJ"]) 
						&& RodzajeRozrachunkow.Wyplata(rozrachunek["ID_ROZRACHUNKI_RODZAJ"])))
			{
				Abort("Dla wypłat gotówkowych nie można wygenerować polecenia przelewu.");
				return;
			}
			// For a receipt, the company is the sender and the contractor the recipient, using the
			// income amount. Anything else reverses the roles and uses the expense amount.
			if (RodzajeRozrachunkow.Wplata(rozrachunek["ID_ROZRACHUNKI_RODZAJ"]))
			{
				PrzypiszDane(Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), rozrachunek["KONTRAHENT_NAZWA"], rozrachunek["KONTO"], rozrachunek["PRZYCHOD_PLN"], rozrachunek["NUMER"]);
				return;
			}
			PrzypiszDane(rozrachunek["KONTRAHENT_NAZWA"], Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), rozrachunek["KONTO"], rozrachunek["ROZCHOD_PLN"], rozrachunek["NUMER"]);
		}
	}
	
	/// <summary>
	/// Wydruk polecenia przelewu/wpłaty gotówkowej dla spłaty na rozrachunek
	/// </summary>
	public class WydrukPoleceniePrzelewuSplata : WydrukPoleceniePrzelewu
	{
		
		/// <summary>
		/// Konstruktor
		/// </summary>
		public WydrukPoleceniePrzelewuSplata(PrintManager printManager, Collection<DataRow> dataRows) : 
				base(printManager, dataRows)
		{
			// The settlement kind decides the direction, as in WydrukPoleceniePrzelewuRozrachunki,
			// but both branches use the repayment amount KWOTA_PLN.
			DataRow splata = DataBase.TopSelect("S.*, R.*", "SPLATA S LEFT OUTER JOIN ROZRACHUNKI R ON S.ID_ROZRACHUNKI = R.ID_ROZRACHUNKI", ("S.ID_SPLATA = " + Id), "", "");
			if (RodzajeRozrachunkow.Wplata(splata["ID_ROZRACHUNKI_RODZAJ"]))
			{
				PrzypiszDane(Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), splata["KONTRAHENT_NAZWA"], splata["KONTO"], splata["KWOTA_PLN"], splata["NUMER"]);
				return;
			}
			PrzypiszDane(splata["KONTRAHENT_NAZWA"], Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), splata["KONTO"], splata["KWOTA_PLN"], splata["NUMER"]);
		}
	}
}
