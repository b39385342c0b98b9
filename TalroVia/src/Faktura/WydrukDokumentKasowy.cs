/*
 * Prints a cash slip for money paid in or paid out, using fields that a subclass fills by calling
 * PrzypiszDane from its own constructor. That call happens after the base PrintModule constructor
 * has run. CreatePrint reads only these fields and the company data from settings, so the fields
 * must be assigned before printing; a subclass that never calls PrzypiszDane prints default
 * values. The kind value, passed to RodzajeRozrachunkow.Wplata, decides whether the headings speak
 * of a payment in or a payment out, both in the printed title and in the file name built by
 * Replace. Two checkbox parameters choose whether the original, the copy or both go into one
 * document.
 */
using System;
using System.Data;
using System.Drawing;

namespace TalroVia.Faktura
{
	public class WydrukDokumentKasowy
		: Galnevex.Library.PrintModule
	{
		/// <summary>
		/// Settlement kind. Every in-or-out wording below is chosen by passing this value to
		/// RodzajeRozrachunkow.Wplata.
		/// </summary>
		private long rodzaj;
		private string numer;
		private DateTime data;
		private string kontrahent;
		private string adres;
		private string kod;
		private string miejscowosc;
		private string NIP;
		/// <summary>
		/// Says what the money is for. It is printed in the "Za co" cell and substituted for
		/// %NUMERY_DOKUMENTOW% in the file name.
		/// </summary>
		private string zaCo;
		private decimal kwota;
		/// <summary>
		/// Currency identifier passed to the amount-in-words conversion; symbol holds the short
		/// sign printed after each figure.
		/// </summary>
		private string waluta;
		private string symbol;

		public WydrukDokumentKasowy(Galnevex.Library.PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
		}

		/// <summary>
		/// Builds the file name from the print manager's pattern by substituting the slip name, the
		/// number and the description. For example, an incoming slip with description "Faktura nr
		/// 12" and the pattern set in LoadData gives "Faktura nr 12 - Dowód wpłaty". A placeholder
		/// absent from the pattern, such as %NUMER% there, makes its Replace call a no-op.
		/// </summary>
		protected override void Replace(out string fileName)
		{
			string d;
			if (RodzajeRozrachunkow.Wplata(rodzaj))
				d = "Dowód wpłaty";
			else
				d = "Dowód wypłaty";

			fileName = PrintManager.FileNamePattern.Replace("%DOKUMENT_NAZWA%", d);
			fileName = fileName.Replace("%NUMER%", numer);
			fileName = fileName.Replace("%NUMERY_DOKUMENTOW%", zaCo);
		}

		protected override void LoadData()
		{
			// Uses the same placeholders that Replace substitutes. The title here is generic
			// because CreatePrint overwrites it on every printed copy.
			FileNamePattern = "%NUMERY_DOKUMENTOW% - %DOKUMENT_NAZWA%";
			Title = "Dowód wpłaty / wypłaty";
		}

		/// <summary>
		/// Converts raw column objects into typed fields. rodzaj, data and kwota go through the
		/// Utils converters and the rest through ToString, so a DBNull value becomes an empty
		/// string. Only the counterparty name is trimmed.
		/// </summary>
		protected void PrzypiszDane(object rodzaj, object numer, object data, object kontrahent, object adres, object kod, object miejscowosc,
			object NIP, object zaCo, object kwota, object waluta, object symbol)
		{
			this.rodzaj = Galnevex.Library.Utils.ToLong(rodzaj);
			this.numer = numer.ToString();
			this.data = Galnevex.Library.Utils.ToDateTime(data);
			this.kontrahent = kontrahent.ToString().Trim();
			this.adres = adres.ToString();
			this.kod = kod.ToString();
			this.miejscowosc = miejscowosc.ToString();
			this.NIP = NIP.ToString();
			this.zaCo = zaCo.ToString();
			this.kwota = Galnevex.Library.Utils.ToDecimal(kwota);
			this.waluta = waluta.ToString();
			this.symbol = symbol.ToString();
		}

		protected override void CreateParameters()
		{
			// Both checkboxes default to true, so an original and a copy are printed unless the
			// user clears one of them.
			AddParameter("Oryginał", "Dokument", "JestOryginal", Galnevex.Library.EditorFieldType.CheckBox, true, true);
			AddParameter("Kopia", "Dokument", "JestKopia", Galnevex.Library.EditorFieldType.CheckBox, true, true);
		}

		public override void CreatePrint()
		{
			BeginDocument();

			// Pass 0 is the original and pass 1 the copy, and each is printed only if its checkbox
			// is set. Clearing both leaves nothing between BeginDocument and EndDocument.
			for (int i = 0; i < 2; i++)
			{
				if (((i == 0) && GetParameter("Dokument", "JestOryginal").AsBoolean) || ((i == 1) && GetParameter("Dokument", "JestKopia").AsBoolean))
				{
					string tresc = "";
					string kopia = "";

					if (RodzajeRozrachunkow.Wplata(rodzaj))
						tresc = "Dowód wpłaty";
					else
						tresc = "Dowód wypłaty";

					if (i == 0)
						kopia = "oryginał";
					else
						kopia = "kopia";

					// An empty number leaves the heading as the bare slip name, e.g. "Dowód
					// wpłaty" instead of "Dowód wpłaty nr 5".
					if (numer != "")
						tresc = tresc + " nr " + numer;

					// Title is reassigned on each printed pass, so after the loop it holds the
					// heading of the last copy printed.
					Title = tresc;

					Galnevex.Library.PrintTable t1 = PrintFunctions.Table();
					t1.NewRow();
					t1.Add(PrintFunctions.Text("Wystawca", 30, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t1.NewRow();
					// The issuer block comes from the DaneFirmy settings, and any missing key
					// reads as an empty string.
					t1.Add(PrintFunctions.Text(Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + "\r\n" +
						Galnevex.Library.Settings.ReadString("DaneFirmy", "Adres", "") + "\r\n" +
						Galnevex.Library.Settings.ReadString("DaneFirmy", "Kod", "") + " " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Miejscowosc", "") + "\r\n" +
						"NIP: " + Galnevex.Library.Settings.ReadString("DaneFirmy", "NIP", ""), 30, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8),
						Galnevex.Library.PrintCellBorders.None);
					t1.Close();

					Galnevex.Library.PrintTable t2 = PrintFunctions.Table();
					t2.NewRow();
					if (RodzajeRozrachunkow.Wplata(rodzaj))
						t2.Add(PrintFunctions.Text("Od kogo", 30, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					else
						t2.Add(PrintFunctions.Text("Dla kogo", 30, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t2.NewRow();
					t2.Add(PrintFunctions.Text(kontrahent + "\r\n" + adres + "\r\n" + kod + " " + miejscowosc + "\r\n" + "NIP: " + NIP, 30, 0.5f,
						StringAlignment.Near, true, FontStyle.Regular, 8), Galnevex.Library.PrintCellBorders.None);
					t2.Close();

					// Heading block, right-aligned: the slip name with its number, then "oryginał"
					// or "kopia", then the issue date.
					Galnevex.Library.PrintTable t3 = PrintFunctions.Cross();
					t3.NewRow();
					t3.Add(PrintFunctions.Text(tresc, 40, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 12));
					t3.NewRow();
					t3.Add(PrintFunctions.Text(kopia, 40, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 9));
					t3.NewRow();
					t3.Add(PrintFunctions.Text("Data wystawienia: " + Galnevex.Library.Utils.ToDateString(data), 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
					t3.Close();

					// Places the issuer, counterparty and heading blocks side by side in a single
					// row.
					Galnevex.Library.PrintTable t4 = PrintFunctions.Table();
					t4.NewRow();
					t4.Add(t1);
					t4.Add(t2);
					t4.Add(t3);
					t4.Close();

					Galnevex.Library.PrintTable t5 = PrintFunctions.Table();
					t5.NewRow();
					t5.Add(PrintFunctions.Text("Za co", 60, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t5.Add(PrintFunctions.Text("Wartość", 40, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t5.NewRow();
					t5.Add(PrintFunctions.Text(zaCo, 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8),
						Galnevex.Library.PrintCellBorders.BottomFull | Galnevex.Library.PrintCellBorders.RightHalf);
					t5.Add(PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(kwota, 2) + " " + symbol + "\r\n ", 40, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8),
						Galnevex.Library.PrintCellBorders.BottomFull | Galnevex.Library.PrintCellBorders.RightHalf);
					t5.NewRow();
					// Spells out the amount in the slip currency. The third argument is true only
					// when that currency is PLN.
					t5.Add(PrintFunctions.Text("Słownie: " + Galnevex.Library.Utils.ToAmountInWords(Galnevex.Library.Utils.ToDecimal(kwota), waluta, waluta == "PLN"), 60, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
					t5.Add(PrintFunctions.Text(Galnevex.Library.Utils.ToCurrencyString(kwota, 2) + " " + symbol, 40, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 9));
					t5.Close();

					Galnevex.Library.PrintTable t6 = PrintFunctions.Table();
					t6.NewRow();
					t6.Add(PrintFunctions.Text("Wystawił", 20, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t6.Add(PrintFunctions.Text("Sprawdził", 20, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t6.Add(PrintFunctions.Text("Zatwierdził", 20, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t6.Add(PrintFunctions.Text("Kwotę powyższą otrzymałem(am)", 40, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
					t6.NewRow();
					// The empty lines leave room for a handwritten signature under each heading.
					t6.Add(PrintFunctions.Text("\r\n\r\n\r\n", 20, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
					t6.Add(PrintFunctions.Text("\r\n\r\n\r\n", 20, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
					t6.Add(PrintFunctions.Text("\r\n\r\n\r\n", 20, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
					t6.Add(PrintFunctions.Text("\r\n\r\n\r\n", 40, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
					t6.Close();

					PrintManager.Add(t4);
					PrintManager.Add(t5);
					PrintManager.Add(t6);
					// Two blank spaces separate the original from the copy when both are printed.
					PrintManager.Add(PrintFunctions.Space());
					PrintManager.Add(PrintFunctions.Space());
				}
			}

			EndDocument();
		}
	}
}
