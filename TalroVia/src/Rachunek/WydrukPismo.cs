/*
 * Builds a letter printout from a text template. A subclass's Create writes text containing @tags
 * through Write, WriteLine and WriteTable, and CreatePrint then replaces the tags with parameter
 * values, columns of the Data row and settings rows. Around that text it lays out the place and
 * date, the company block from the DaneFirmy settings, the recipient block from the Odbiorca
 * properties, the title and the signature block. The fields tekst and table are shared between the
 * writing methods and CreatePrint. CreatePrint clears tekst at the start of each document, so body
 * text must be written from inside Create.
 */
namespace TalroVia.Rachunek
{
	using System;
	using System.Data;
	using System.Collections.ObjectModel;
	using System.Text.RegularExpressions;
	using System.Drawing;
	using Galnevex.Library;

	/// <summary>
	/// Wydruk pisma
	/// </summary>
	public class WydrukPismo : PrintModule
	{
		private DataRow data;

		private PrintTable table;

		private string odbiorcaNazwa = "";
		private string odbiorcaAdres = "";
		private string odbiorcaKodPocztowy = "";
		private string odbiorcaMiejscowosc = "";
		private string odbiorcaNIP = "";
		/// <summary>
		/// Template text of the letter body. Write appends to it, InsertValue rewrites the tags in
		/// it, and CreatePrint clears it for each document.
		/// </summary>
		private string tekst = "";
		private string opisWystawcy = "";
		private string osobaWystawiajaca = "";
		private string opisOdbiorcy = "";
		private string osobaOdbierajaca = "";

		/// <summary>
		/// Konstruktor
		/// </summary>
		public WydrukPismo(PrintManager printManager, Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
		}

		/// <summary>
		/// Tworzy wydruk pisma
		/// </summary>
		protected virtual void Create() { }

		/// <summary>
		/// Tworzy tabelę wystawiając dane firmy
		/// </summary>
		private PrintObject Wystawca()
		{
			// Each NewRow/Add pair gives one line: company name, address, postal code with town,
			// then NIP. The REGON and KRS lines are added only when their settings are non-empty.
			PrintTable table = PrintFunctions.Cross();

			table.NewRow();
			table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 50));
			table.NewRow();
			table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Adres", ""), 50));
			table.NewRow();
			table.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50));
			table.NewRow();
			table.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 100));

			if (Settings.ReadString("DaneFirmy", "REGON", "") != "")
			{
				table.NewRow();
				table.Add(PrintFunctions.DoubleText("REGON", Settings.ReadString("DaneFirmy", "REGON", ""), 100));
			}

			if (Settings.ReadString("DaneFirmy", "KRS", "") != "")
			{
				table.NewRow();
				table.Add(PrintFunctions.DoubleText("KRS", Settings.ReadString("DaneFirmy", "KRS", ""), 100));
			}

			table.Close();

			return table;
		}

		/// <summary>
		/// Tworzy tabelę danymi odbiorcy
		/// </summary>
		private PrintObject Odbiorca()
		{
			PrintTable table = PrintFunctions.Cross();

			table.NewRow();
			// Each row starts with an empty cell, so the recipient text lands in the second cell
			// of the row.
			table.Add(PrintFunctions.BoldText("", 50));
			table.Add(PrintFunctions.BoldText(odbiorcaNazwa.Trim(), 50));
			table.NewRow();
			table.Add(PrintFunctions.BoldText("", 50));
			table.Add(PrintFunctions.BoldText(odbiorcaAdres, 50));
			table.NewRow();
			table.Add(PrintFunctions.BoldText("", 50));
			table.Add(PrintFunctions.BoldText(odbiorcaKodPocztowy + " " + odbiorcaMiejscowosc, 50));
			table.NewRow();
			table.Add(PrintFunctions.BoldText("", 50));
			table.Add(PrintFunctions.DoubleText("NIP", odbiorcaNIP, 100));
			table.Close();

			return table;
		}

		/// <summary>
		/// Tworzy tabelę podpisów
		/// </summary>
		/// <returns></returns>
		private PrintTable Podpisy()
		{
			string odbiorca = "";
			string wystawca = "";

			// These locals hide the fields of the same names but read the same values through the
			// properties.
			string opisOdbiorcy = OpisOdbiorcy;
			string opisWystawcy = OpisWystawcy;

			// Width for the signature line, measured from the caption text with 49 and reduced by
			// 0.5.
			float szerokoscOdbiorca = PrintManager.Printer.TextWidth(opisOdbiorcy, 49) - 0.5f;
			float szerokoscWystawca = PrintManager.Printer.TextWidth(opisWystawcy, 49) - 0.5f;

			string liniowkaOdbiorca = "";
			string liniowkaWystawca = "";

			// Adds underscores one at a time and stops before the first run that WrapWord would
			// break, which gives the longest line that fits the width above.
			while (PrintManager.Printer.WrapWord(liniowkaOdbiorca + "_", szerokoscOdbiorca).IndexOf("\n") < 0)
				liniowkaOdbiorca += "_";
			liniowkaOdbiorca += "\n";

			while (PrintManager.Printer.WrapWord(liniowkaWystawca + "_", szerokoscWystawca).IndexOf("\n") < 0)
				liniowkaWystawca += "_";
			liniowkaWystawca += "\n";

			// With an empty caption the cell stays empty. Otherwise the cell holds the person's
			// name (or an empty line in its place), two more line breaks, the underscore line and
			// the wrapped caption.
			if (!string.IsNullOrEmpty(opisOdbiorcy))
			{
				if (!string.IsNullOrEmpty(osobaOdbierajaca))
					odbiorca = osobaOdbierajaca;
				else
				odbiorca = "\n";

				odbiorca += "\n\n";
				odbiorca += liniowkaOdbiorca;
				odbiorca += PrintManager.Printer.WrapLine(opisOdbiorcy, 50);
			}

			if (!string.IsNullOrEmpty(opisWystawcy))
			{
				if (!string.IsNullOrEmpty(osobaWystawiajaca))
					wystawca = osobaWystawiajaca;
				else
					wystawca = "\n";

				wystawca += "\n\n";
				wystawca += liniowkaWystawca;
				wystawca += PrintManager.Printer.WrapLine(opisWystawcy, 50);
			}

			PrintTable table = PrintFunctions.Cross();

			table.NewRow();
			table.Add(PrintFunctions.Text(odbiorca, 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));
			table.Add(PrintFunctions.Text(wystawca, 50, 0.5f, StringAlignment.Center, false, FontStyle.Regular, 8));

			table.Close();

			return table;
		}

		/// <summary>
		/// DataRow z rekordem
		/// </summary>
		public DataRow Data
		{
			get { return data; }
			set { data = value; }
		}

		/// <summary>
		/// Nazwa odbiorcy
		/// </summary>
		public string OdbiorcaNazwa
		{
			get { return odbiorcaNazwa; }
			set { odbiorcaNazwa = value; }
		}

		/// <summary>
		/// Adres odbiorcy
		/// </summary>
		public string OdbiorcaAdres
		{
			get { return odbiorcaAdres; }
			set { odbiorcaAdres = value; }
		}

		/// <summary>
		/// Kod odbiorcy
		/// </summary>
		public string OdbiorcaKodPocztowy
		{
			get { return odbiorcaKodPocztowy; }
			set { odbiorcaKodPocztowy = value; }
		}

		/// <summary>
		/// Miejscowosc odbiorcy
		/// </summary>
		public string OdbiorcaMiejscowosc
		{
			get { return odbiorcaMiejscowosc; }
			set { odbiorcaMiejscowosc = value; }
		}

		/// <summary>
		/// NIP odbiorcy
		/// </summary>
		public string OdbiorcaNIP
		{
			get { return odbiorcaNIP; }
			set { odbiorcaNIP = value; }
		}

		public string Tekst
		{
			get { return tekst; }
			set { tekst = value; }
		}

		/// <summary>
		/// Opis bloku podpisów odbiorcy
		/// </summary>
		public string OpisOdbiorcy
		{
			get { return opisOdbiorcy; }
			set { opisOdbiorcy = value; }
		}

		/// <summary>
		/// Imię i nazwisko odbiorcy w bloku podpisów
		/// </summary>
		public string OsobaOdbierajaca
		{
			get { return osobaOdbierajaca; }
			set { osobaOdbierajaca = value; }
		}

		/// <summary>
		/// Opis bloku podpisów wystawcy
		/// </summary>
		public string OpisWystawcy
		{
			get { return opisWystawcy; }
			set { opisWystawcy = value; }
		}

		/// <summary>
		/// Imię i nazwisko wystawcy w bloku podpisów
		/// </summary>
		public string OsobaWystawiajaca
		{
			get { return osobaWystawiajaca; }
			set	{ osobaWystawiajaca = value; }
		}

		/// <summary>
		/// Ustawia nazwę tabeli wzorca i wczytuje dane
		/// </summary>
		public string TableName
		{
			// Write-only: loads the row of the named table whose identity matches Id and stores it
			// as the Data record, as in TableName = "NAGLOWEK" in a subclass constructor.
			set { data = DataBase.TopSelect("*", value, DataFunctions.WhereIdentity(value, Id), "", ""); }
		}

		/// <summary>
		/// Pisze tekst na wydruku
		/// </summary>
		public void Write(string text)
		{
			tekst += text;
		}

		/// <summary>
		/// Pisze tekst na wydruku i przechodzi do nowej linii
		/// </summary>
		public void WriteLine(string text = "")
		{
			// Appends CRLF, so calling WriteLine() with no argument writes just a line break.
			Write(text + "\r\n");
		}

		/// <summary>
		/// Wstawia znacznik tabeli
		/// </summary>
		/// <param name="index"></param>
		public void WriteTable(int index = 0)
		{
			// The marker is "@TABLE" followed by the index. CreatePrint looks only for "@TABLE0",
			// so markers with other indexes stay in the printed text.
			Write(string.Format("@TABLE{0}", index));
		}

		/// <summary>
		/// Wstawia wartości zmiennych
		/// </summary>
		private void InsertValues()
		{
			// Order matters: once a tag has been replaced it is gone from the text. A parameter
			// therefore wins over a column of the same name, and a column wins over a setting.
			// Tags already filled by InsertValue inside Create are not touched here.
			foreach (EditorField field in Parameters.Fields)
				InsertValue("@" + field.ColumnName, this.GetParameter(field.ColumnName).Value);

			foreach (DataColumn column in data.Table.Columns)
				InsertValue("@" + column.ColumnName, data[column.ColumnName]);

			foreach (DataRow row in Settings.Rows)
				InsertValue("@" + row["PATH"].ToString(), row["VAL"].ToString());
		}

		/// <summary>
		/// Wstawia pojedynczą zmienną o wybranej wartości
		/// </summary>
		public void InsertValue(string tag, object value)
		{
			// A bare "@" would come from an empty name, and replacing it would rewrite every @ in
			// the text.
			if (tag == "@")
				return;

			string text;

			// Dates become date strings, and float, decimal or double values become currency
			// strings with 2 decimals. Anything else uses ToString, so a DBNull column gives an
			// empty string. The result is returned from a MatchEvaluator below, so any $ in it is
			// inserted literally rather than read as a group reference.
			if (value is DateTime)
				text = Utils.ToDateString(value);
			else if (value is float || value is decimal || value is double)
				text = Utils.ToCurrencyString(value, 2);
			else
				text = value.ToString();

			// A tag is replaced only where no letter, digit or underscore follows it, so a tag that
			// is a prefix of a longer tag (for example "@NUMER" inside "@NUMER_X") leaves the
			// longer tag intact.
			tekst = Regex.Replace(tekst, Regex.Escape(tag) + @"(?!\w)", m => text);
		}

		/// <summary>
		/// Wstawia tabele pod wybranym indeksem
		/// </summary>
		public void InsertTable(int index, PrintTable table)
		{
			this.table = table;
		}

		protected override void Replace(out string fileName)
		{
			// Builds the file name by filling the pattern with SetMetaData from the Data row.
			fileName = this.SetMetaData(PrintManager.FileNamePattern, Data);
		}

		/// <summary>
		/// Returns false, so CreatePrint produces one document. An override that returns true makes
		/// the loop call NextDocument and build another document.
		/// </summary>
		protected virtual bool IsNextDocument()
		{
			return false;
		}

		/// <summary>
		/// Generuje wydruk w formacie graficznym lub PDF
		/// </summary>
		public override void CreatePrint()
		{
			bool nextDocument;

			do
			{
				// Cleared before Create, so text from the previous document does not carry over.
				tekst = "";

				BeginDocument();
				Create();

				// Runs after Create, so the text and tags Create wrote are already in tekst.
				InsertValues();

				PrintManager.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc", "") + " dnia " + Utils.ToDateString(DateTime.Now), 100, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
				PrintManager.Add(Wystawca());
				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(Odbiorca());
				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(PrintFunctions.Text(Title, 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(PrintFunctions.Space());

				// Splits the body at the marker: the text before it, then the table, then the text
				// after the 7-character "@TABLE0". For example, "A@TABLE0B" prints "A", the table,
				// then "B".
				int indexTable = tekst.IndexOf("@TABLE0");

				if (indexTable > 0)
				{
					string tekst1 = tekst.Substring(0, indexTable);
					string tekst2 = tekst.Substring(indexTable + 7);

					PrintManager.Add(PrintFunctions.Text(tekst1, 100, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
					PrintManager.Add(this.table);
					PrintManager.Add(PrintFunctions.Text(tekst2, 100, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
				}
				else
				{
					PrintManager.Add(PrintFunctions.Text(tekst, 100, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
				}


				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(PrintFunctions.Space());
				PrintManager.Add(PrintFunctions.Space());

				// The signature block comes last. EndDocument closes the document before
				// IsNextDocument decides whether another one follows.
				PrintManager.Add(Podpisy());

				EndDocument();

				nextDocument = IsNextDocument();

				if (nextDocument)
					NextDocument();

			} while (nextDocument == true);
		}
	}
}
