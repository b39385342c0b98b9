/*
 * Defines the dictionary screens of the billing module and three settings migrations. Each browser
 * over a table (contractor kinds, product categories, units, payment forms, countries, correction
 * reasons, document notes, currencies) names its editor type through Editor. The static
 * Reorganization delegates move older settings and stored print images into their current keys.
 * Translator looks up print labels in an XML file keyed by the Polish text. The currency browser
 * refreshes WALUTA from a fetched rate table for a chosen day and keeps that day in settings, and
 * the numbering editor turns a sample number into the stored numbering mode and next counter.
 */
namespace TalroVia.Rachunek
{
	using Galnevex.Library;
	using System;

	public partial class Rachunek : Main
	{
		/// <summary>
		/// Recreates the data set, then closes Settings.
		/// </summary>
		public static Reorganization UpdateDataSet = new Reorganization(() =>
	  {
		  DataBase.CreateDataSet();
		  Settings.Close();
	  }
	  );

		/// <summary>
		/// Copies values from older settings keys and from the _BUFFER table into the keys and
		/// store entries read now.
		/// </summary>
		public static Reorganization UpdateDataBase = new Reorganization(() =>
	  {
		  // Mail/Way follows the Ogolne/MailZewnetrzny flag: 1 when it is true, 0 when it is false
		  // or missing.
		  if (Settings.ReadBool("Ogolne", "MailZewnetrzny", false))
			  Settings.SetDefault("Mail", "Way", 1);
		  else
			  Settings.SetDefault("Mail", "Way", 0);

		  // Only a true DrukujMiesiac forces DrukujDataSprzedazy to 2; when it is false the
		  // existing value is left as it is.
		  if (Settings.ReadBool("Wydruk", "DrukujMiesiac", false))
			  Settings.WriteInt("Wydruk", "DrukujDataSprzedazy", 2);

		  // Only three font names are kept. Any other value, including an empty or missing one,
		  // becomes Arial; for example "Verdana" is written back as "Arial".
		  string font = Settings.ReadString("Printer", "Font.Name", "");
		  if ((font != "Arial") && (font != "Courier New") && (font != "Times New Roman"))
			  Settings.WriteString("Printer", "Font.Name", "Arial");

		  // When a WYDRUK_LOGO row exists, its CONTENT text is turned into UTF-16 bytes
		  // (Encoding.Unicode) and stored under Wydruk.Logo. When no row is found the store is not
		  // touched.
		  object logo = DataBase.SimpleSelect("CONTENT", "_BUFFER", "NAME = 'WYDRUK_LOGO'", "", "");
		  if (logo != null)
			  Store.WriteBytes("Wydruk.Logo", System.Text.Encoding.Unicode.GetBytes(logo.ToString()));

		  // Same move as the logo, for the WYDRUK_PIECZEC row into Wydruk.Pieczec.
		  object pieczec = DataBase.SimpleSelect("CONTENT", "_BUFFER", "NAME = 'WYDRUK_PIECZEC'", "", "");
		  if (pieczec != null)
			  Store.WriteBytes("Wydruk.Pieczec", System.Text.Encoding.Unicode.GetBytes(pieczec.ToString()));
	  }
	  );

		/// <summary>
		/// Maps two boolean printer flags onto table style integers: -1 when the flag holds, 1 when
		/// it does not.
		/// </summary>
		public static Reorganization CheckRegistration = new Reorganization(() =>
	  {
		  // A true Font.PrintBoldLine gives Table.Boder -1; a false or missing one gives 1.
		  if (Settings.ReadBool("Printer", "Font.PrintBoldLine", false))
			  Settings.WriteInt("Printer", "Table.Boder", -1);
		  else
			  Settings.WriteInt("Printer", "Table.Boder", 1);

		  // A missing Font.BackGround key counts as true, so Table.Header is 1 only when the key
		  // exists and reads false.
		  if (Settings.ReadBool("Printer", "Font.BackGround", false) || !Settings.Exists("Printer", "Font.BackGround"))
			  Settings.WriteInt("Printer", "Table.Header", -1);
		  else
			  Settings.WriteInt("Printer", "Table.Header", 1);
	  }
	  );
	}


	/// <summary>Przegądaj rodzaje kontrahentów</summary>
	public class BrowserKontrahenciRodzaje : Browser
	{
		/// <summary>Przegądaj rodzaje kontrahentów</summary>
		public BrowserKontrahenciRodzaje()
		{
			TableName = "KONTRAHENT_KATEGORIA";
			SortColumn = "IDENTYFIKATOR";
			Title = "Rodzaje kontrahentów";
			ImageFileName = "groupofusers.png";
			Editor = typeof(EditorKontrahentRodzaj);
			AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
		}
	}

	/// <summary>Edytuj rodzaje kontrahentów</summary>
	public class EditorKontrahentRodzaj : Editor
	{
		/// <summary>Edytuj rodzaje kontrahentów</summary>
		public EditorKontrahentRodzaj()
		{
			TableName = "KONTRAHENT_KATEGORIA";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "groupofusers.png";
			AddSection("Dane podstawowe");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
		}

		/// <summary>W tym miejscu zostaną ustawione domyślne wartości dla fildów dla trybu nowego wpisu. Metoda jest wirtualna.</summary>
		protected override void SetDefault()
		{
			// A new contractor kind starts with 0 in ID_KONTRAHENT_KATEGORIA_ID.
			this["ID_KONTRAHENT_KATEGORIA_ID"].Value = 0;
		}
	}

	/// <summary>Przeglądaj strukturę kategorii towarów i usług</summary>
	public class TreeTowaryUslugiKategorie : TreeCategory
	{
		/// <summary>Przeglądaj strukturę kategorii towarów i usług</summary>
		public TreeTowaryUslugiKategorie()
		{
			TableName = "KARTOTEKA_KATEGORIA";
			Title = "Kategorie towarów i usług";
			ImageFileName = "kartotekikategorie.png";
			Editor = typeof(EditorTowaryUslugiKategorie);
			ColumnName = "IDENTYFIKATOR";
			AddDetail("Identyfikator", "IDENTYFIKATOR", GridColumnType.Integer);
		}
	}

	/// <summary>Edytuj kategorie towarów i usług</summary>
	public class EditorTowaryUslugiKategorie : Editor
	{
		/// <summary>Edytuj kategorie towarów i usług</summary>
		public EditorTowaryUslugiKategorie()
		{
			TableName = "KARTOTEKA_KATEGORIA";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "kartotekikategorie.png";
			AddSection("Dane podstawowe");
			// Parent category field: it stores a KARTOTEKA_KATEGORIA key in
			// ID_KARTOTEKA_KATEGORIA_ID and lists rows of the same table by IDENTYFIKATOR.
			AddDataField("Kategoria nadrzędna", "ID_KARTOTEKA_KATEGORIA_ID", "ID_KARTOTEKA_KATEGORIA", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", "", "IDENTYFIKATOR");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
		}

		/// <summary>W tym miejscu zostaną ustawione domyślne wartości dla fildów dla trybu nowego wpisu. Metoda jest wirtualna.</summary>
		protected override void SetDefault()
		{
			// A new category starts with parent 0. The parent walk in AbsoluteValidation treats 0
			// as the top of the chain.
			this["ID_KARTOTEKA_KATEGORIA_ID"].Value = 0;
		}

		/// <summary>Sprawdza czy kategoria ta nie jest aby wskazaną jako kategoria nadrzędna. Metoda wirtualna.</summary>
		public override bool AbsoluteValidation(out string message)
		{
			message = "";
			// Only edited records are checked. In any other mode the method returns true at once.
			if (EditorMode == EditorMode.Edit)
			{
				// The walk starts from the parent chosen in the form, not the one saved in the
				// database.
				long i = this["ID_KARTOTEKA_KATEGORIA_ID"].AsLong;
				if (i == Id)
				{
					message = "Jako kategorię nadrzędną wskazaną tę samą kategorią.";
					return false;
				}
				// Climbs the saved parent chain until it reaches 0. Example: editing category 5
				// with parent 3, where row 3 has parent 5, reads 5 on the first step and rejects
				// the save. With parent 3 whose parent is 0, the loop ends and validation passes.
				do
				{
					i = Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA_ID", "KARTOTEKA_KATEGORIA", string.Format("ID_KARTOTEKA_KATEGORIA = {0}", i), "", ""));
					if (i == Id)
					{
						message = "Jako kategorię nadrzędną wskazano kategorię podrzędną dla niej.";
						return false;
					}
				}
				while (i != 0);
			}
			return true;
		}

	}

	/// <summary>Przegądaj Jednostki miar</summary>
	public class BrowserJM : Browser
	{
		/// <summary>Przegądaj Jednostki miar</summary>
		public BrowserJM()
		{
			TableName = "JM";
			SortColumn = "IDENTYFIKATOR";
			Title = "Jednostki miar";
			ImageFileName = "jm.png";
			Editor = typeof(EditorJM);
			AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
			AddColumn("Nazwa", "NAZWA", GridColumnType.Integer);
		}
	}

	/// <summary>Edytuj Jednostki miar</summary>
	public class EditorJM : Editor
	{
		/// <summary>Edytuj Jednostki miar</summary>
		public EditorJM()
		{
			TableName = "JM";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "jm.png";
			AddSection("Dane podstawowe");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Nazwa", "NAZWA", EditorFieldType.String);
		}
	}

	/// <summary>Przeglądaj formy płatności</summary>
	public class BrowserFormyPlatnosci : Browser
	{
		/// <summary>Przeglądaj formy płatności</summary>
		public BrowserFormyPlatnosci()
		{
			TableName = "PLATNOSC";
			SortColumn = "IDENTYFIKATOR";
			Title = "Formy płatności";
			ImageFileName = "formyplatnosci.png";
			Editor = typeof(EditorFormyPlatnosci);
			AddColumn("Nazwa", "IDENTYFIKATOR", GridColumnType.Integer);
			AddColumn("Płatność natychmiastowa", "ZAPLACONO", GridColumnType.Boolean);
		}
	}

	/// <summary>Przeglądaj płatności odroczone</summary>
	public class BrowserFormyPlatnosciOdroczone : BrowserFormyPlatnosci
	{
		/// <summary>Przeglądaj płatności odroczone</summary>
		public BrowserFormyPlatnosciOdroczone() : base()
		{
			// Narrows the inherited PLATNOSC browser under filter key 10 to rows with ZAPLACONO
			// false.
			SetWhere(10, "ZAPLACONO = FALSE");
		}
	}

	/// <summary>Edytuj formy płatności</summary>
	public class EditorFormyPlatnosci : Editor
	{
		/// <summary>Edytuj formy płatności</summary>
		public EditorFormyPlatnosci()
		{
			TableName = "PLATNOSC";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "formyplatnosci.png";
			AddSection("Dane podstawowe");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Płatność natychmiastowa", "ZAPLACONO", EditorFieldType.Boolean);
		}
	}

	/// <summary>Przeglądaj kraje świata</summary>
	public class BrowserKraje : Browser
	{
		/// <summary>Przeglądaj kraje świata</summary>
		public BrowserKraje()
		{
			TableName = "KRAJ";
			SortColumn = "NAZWA";
			Title = "Kraje";
			ImageFileName = "kraje.png";
			Editor = typeof(EditorKraje);
			AddColumn("Nazwa", "NAZWA", GridColumnType.Integer);
			AddColumn("Kod kraju", "SKROT", GridColumnType.String);
			AddColumn("Kraj UE", "KRAJ_UE", GridColumnType.Boolean);
		}
	}

	/// <summary>Edytuj kraje świata</summary>
	public class EditorKraje : Editor
	{
		/// <summary>Edytuj kraje świata</summary>
		public EditorKraje()
		{
			TableName = "KRAJ";
			DescriptionColumnName = "NAZWA";
			ImageFileName = "kraje.png";
			AddSection("Dane podstawowe");
			AddDataField("Nazwa", "NAZWA", EditorFieldType.String, true);
			AddDataField("Kod kraju", "SKROT", EditorFieldType.String, true);
			AddDataField("Kraj UE", "KRAJ_UE", EditorFieldType.Boolean);
		}
	}

	/// <summary>Przeglądaj powody na potrzeby opisu dokumnetu korygującego</summary>
	public class BrowserPowodKorekty : Browser
	{
		/// <summary>Przeglądaj powody na potrzeby opisu dokumnetu korygującego</summary>
		public BrowserPowodKorekty()
		{
			TableName = "POWOD_KOREKTY";
			Title = "Powody korekty";
			ImageFileName = "powodykorekty.png";
			Editor = typeof(EditorPowodKorekty);
			AddColumn("Treść", "UWAGI", GridColumnType.Integer);
		}
	}

	/// <summary>Edytuj powody na potrzeby opisu dokumnetu korygującego</summary>
	public class EditorPowodKorekty : Editor
	{
		/// <summary>Edytuj powody na potrzeby opisu dokumnetu korygującego</summary>
		public EditorPowodKorekty()
		{
			TableName = "POWOD_KOREKTY";
			ImageFileName = "powodykorekty.png";
			AddSection("Dane podstawowe");
			AddDataField("Tresc", "UWAGI", EditorFieldType.Memo, true);
		}
	}

	/// <summary>Przeglądaj uwagi do dokumentów</summary>
	public class BrowserUwagi : Browser
	{
		/// <summary>Przeglądaj uwagi do dokumentów</summary>
		public BrowserUwagi()
		{
			TableName = "UWAGI";
			Title = "Uwagi do dokumentów";
			ImageFileName = "uwagidodokumentow.png";
			Editor = typeof(EditorUwagi);
			AddColumn("Opis", "TRESC", GridColumnType.Integer);
		}
	}

	/// <summary>Edytuj uwagi do dokumentów</summary>
	public class EditorUwagi : Editor
	{
		/// <summary>Edytuj uwagi do dokumentów</summary>
		public EditorUwagi()
		{
			TableName = "UWAGI";
			ImageFileName = "uwagidodokumentow.png";
			AddSection("Dane podstawowe");
			AddDataField("Opis", "TRESC", EditorFieldType.String, true);
		}
	}

	/// <summary>Przeglądaj pola dodatkowe dla towary i usługi</summary>
	public class BrowserPolaDodatkoweKartoteki : BrowserAttributes
	{
		/// <summary>Przeglądaj pola dodatkowe dla towary i usługi</summary>
		public BrowserPolaDodatkoweKartoteki() : base("KARTOTEKA", "Pola dodatkowe dla towarów i usług")
		{
		}
	}

	/// <summary>Przeglądaj pola dodatkowe dla kontrahentów</summary>
	public class BrowserPolaDodatkoweKontrahenci : BrowserAttributes
	{
		/// <summary>Przeglądaj pola dodatkowe dla kontrahentów</summary>
		public BrowserPolaDodatkoweKontrahenci() : base("KONTRAHENT", "Pola dodatkowe dla kontrahentów")
		{
		}
	}

	/// <summary>Klasa na potrzeby przetłumaczenia pól i tekstu do wydruku.</summary>
	public class Translator
	{
		/// <summary>
		/// Starts as Polish, in which case Translate returns its input unchanged.
		/// </summary>
		private TranslatorLanguage language;

		/// <summary>
		/// Loaded once per instance in the constructor and searched on every Translate call.
		/// </summary>
		private System.Xml.XmlDocument xml;

		/// <summary>
		/// Read from Wydruk/DwaJezyki only at construction, so a later change of the setting needs
		/// a new Translator.
		/// </summary>
		private bool multiLanguage;

		/// <summary>Klasa na potrzeby przetłumaczenia pól i tekstu do wydruku.</summary>
		public Translator()
		{
			language = TranslatorLanguage.Polish;
			xml = new System.Xml.XmlDocument();
			// With no resolver, external resources referenced by the file are not fetched while it
			// loads.
			xml.XmlResolver = null;
			// The file sits next to the program under WinForms; otherwise it is read from
			// Contents/Resources below the current directory.
			if (Utils.IsWinForms)
				xml.Load(Utils.CurrentPath + "translator.xml");
			else
				xml.Load(System.IO.Directory.GetCurrentDirectory() + "/Contents/Resources/translator.xml");
			// When true, Translate returns both the Polish text and the translation.
			multiLanguage = Settings.ReadBool("Wydruk", "DwaJezyki", false);
		}

		/// <summary>Zwraca listę dostępnych języków.</summary>
		public System.Collections.ObjectModel.Collection<DataFieldListItem> Languages()
		{
			// Builds a new list on each call. The numbers 0 to 11 are the item values shown for
			// each language name.
			return new System.Collections.ObjectModel.Collection<DataFieldListItem>
			{
				new DataFieldListItem(0, "Polski"),
				new DataFieldListItem(1, "Angielski"),
				new DataFieldListItem(2, "Niemiecki"),
				new DataFieldListItem(3, "Francuski"),
				new DataFieldListItem(4, "Hiszpański"),
				new DataFieldListItem(5, "Włoski"),
				new DataFieldListItem(6, "Czeski"),
				new DataFieldListItem(7, "Słowacki"),
				new DataFieldListItem(8, "Ukraiński"),
				new DataFieldListItem(9, "Rosyjski"),
				new DataFieldListItem(10, "Węgierski"),
				new DataFieldListItem(11, "Szwedzki")
			};
		}

		/// <summary>Zwraca tekst przetłumaczony na wybrany język.</summary>
		/// <param name="word">Tekst do przetłumaczenia.</param>
		/// <param name="wordWrap">Jeśli właczony wtedy tłumaczenie w nastepnej lini. W przeciwnym razie ukośnik.</param>
		public string Translate(string word, bool wordWrap = false)
		{
			// Polish needs no lookup, so the XML is not touched.
			if (Language == TranslatorLanguage.Polish)
				return word;
			System.Xml.XmlNode n = null;
			// Linear scan over every Item element. The first Item whose Polish child text equals
			// the word wins, and a null word is compared as "".
			foreach (System.Xml.XmlNode item in xml.SelectNodes("descendant::Item"))
			{
				System.Xml.XmlNode polish = item.SelectSingleNode("Polish");
				if ((polish != null) && (polish.InnerText == (word ?? "")))
				{
					// The translation is the first descendant element named after the Language
					// value's ToString().
					n = item.SelectSingleNode(".//" + Language.ToString());
					break;
				}
			}
			// Example for "Faktura" with translation "Invoice": two languages give "Faktura /
			// Invoice", or "Faktura\r\nInvoice" with wordWrap, and one language gives "Invoice".
			// When no Item matches or the Item has no element for the language, the word comes
			// back as given.
			if (n != null)
				if (multiLanguage)
					if (wordWrap)
						return word + "\r\n" + n.InnerText;
					else
						return word + " / " + n.InnerText;
				else
					return n.InnerText;
			else
				return word;
		}

		/// <summary>Lista dostępnych języków.</summary>
		public TranslatorLanguage Language { get { return language; } set { language = value; } }
	}

	/// <summary>Przegądaj kursy walut NBP</summary>
	class BrowserWaluty : Browser
	{
		/// <summary>
		/// The day whose rates are shown. Poprzedni and Nastepny step from it.
		/// </summary>
		private System.DateTime data;
		/// <summary>
		/// True until the first OpenGrid, which loads the remembered day.
		/// </summary>
		private bool pierwszy;

		/// <summary>Kalsa listy.</summary>
		public BrowserWaluty() : base()
		{
			TableName = "WALUTA";
			Title = "Kursy walut NBP";
			ImageFileName = "waluty.png";
			Editor = typeof(EditorWaluta);
			AddColumn("Nazwa", "NAZWA", GridColumnType.String);
			AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
			AddColumn("Symbol", "SYMBOL", GridColumnType.String);
			AddColumn("Kurs średni [zł]", "KURS", GridColumnType.Currency);
			// Toolbar options bound to the handlers below, with Ctrl+Left, Ctrl+Right and
			// Ctrl+Home shortcuts.
			AddOption(Poprzedni, "Poprzedni", "back.png", "Wcześniejsze notowania", "Control,Left", "Kliknij, aby pobrać wcześniejsze notowania");
			AddOption(Nastepny, "Nastepny", "forward.png", "Następne notowania", "Control,Right", "Kliknij, aby pobrać następne notowania");
			AddOption(Dzisiaj, "Aktualny", "today.png", "Aktualne notowania", "Control,Home", "Kliknij, aby pobrać aktualne notowania");
			IsViewSummary = false;
			pierwszy = true;
		}

		/// <summary>Otwiera okno, można stosować rózne warianty czyszczenia filtrów.</summary>
		public override void OpenGrid()
		{
			// On the first open, loads the day saved under Waluty/Data, or today, with open false,
			// because base.OpenGrid shows the grid right after.
			if (pierwszy)
			{
				Aktualizacja(Settings.ReadDate("Waluty", "Data", System.DateTime.Now), false);
				pierwszy = false;
			}
			base.OpenGrid();
		}

		private void Poprzedni(object sender, EventArgs e)
		{
			// Steps to the working day before the one shown and reopens the grid.
			Aktualizacja(Utils.BeforeWorkingDay(this.data), true);
		}

		private void Nastepny(object sender, EventArgs e)
		{
			// Steps to the next working day after the one shown and reopens the grid.
			Aktualizacja(Utils.NextWorkingDay(this.data), true);
		}

		private void Dzisiaj(object sender, EventArgs e)
		{
			Aktualizacja(System.DateTime.Now, true);
		}

		/// <summary>
		/// Records the day, fetches the rate table for it, writes each mid rate into the matching
		/// WALUTA rows and sets the information panel and filter.
		/// </summary>
		private void Aktualizacja(DateTime data, bool open)
		{
			this.data = data;
			try
			{
				System.Data.DataTable waluta = DataBase.Select("*", "WALUTA");
				ExchangeRatesTableA tabelaA = new REST().NBPA(data);
				// A null table keeps the stored rates and marks the date and table number as
				// unknown. The filter is still cleared, so the old rows stay visible.
				if (tabelaA != null)
				{
					// Each fetched rate is matched to rows by its Code against IDENTYFIKATOR. Rows
					// with no fetched rate keep their old KURS, and codes with no row are ignored.
					foreach (RateA kurs in tabelaA.rates)
						foreach (System.Data.DataRow waluty in waluta.Select(DataFunctions.WhereEquals("IDENTYFIKATOR", kurs.Code)))
						{
							// BeginEdit before the change and DataBase.Post after it save each row
							// as soon as it is updated.
							waluty.BeginEdit();
							waluty["KURS"] = Utils.ToDecimal(kurs.Mid);
							DataBase.Post(waluty);
						}
					SetInformation("Data", Utils.ToDateString(data), "calendar.png");
					SetInformation("Numer tabeli kursowej", tabelaA.no, "");
				}
				else
				{
					SetInformation("Data", "Nieznana", "calendar.png");
					SetInformation("Numer tabeli kursowej", "Nieznana", "");
				}
				SetWhere(10, "");
			}
			catch (Exception)
			{
				// On any exception the filter compares IDENTYFIKATOR with itself. No row passes
				// it, so the grid shows nothing next to the "Brak notowań" information.
				SetWhere(10, "IDENTYFIKATOR <> IDENTYFIKATOR");
				SetInformation("Data", Utils.ToDateString(data), "calendar.png");
				SetInformation("Numer tabeli kursowej", "Brak notowań", "error.png");
			}
			// The day is saved even after a failure, so the next first open starts from it.
			Settings.WriteDate("Waluty", "Data", data);
			// Only the toolbar handlers pass true. The first load relies on OpenGrid showing the
			// grid.
			if (open)
				Open();
		}

	}

	/// <summary>Edytuj waluty NBP</summary>
	public class EditorWaluta : Editor
	{
		/// <summary>Edytuj waluty NBP</summary>
		public EditorWaluta()
		{
			TableName = "WALUTA";
			DescriptionColumnName = "NAZWA";
			ImageFileName = "waluty.png";
		}

		/// <summary>Tworzy edytor z danymi</summary>
		public override void Create()
		{
			// Fields are added in Create, not in the constructor.
			AddSection("Dane waluty");
			AddDataField("Nazwa", "NAZWA", EditorFieldType.String, true);
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Symbol", "SYMBOL", EditorFieldType.String, true);
		}

		/// <summary>W tym miejscu zostaną ustawione domyślne wartości dla fildów dla trybu nowego wpisu. Metoda jest wirtualna.</summary>
		protected override void SetDefault()
		{
			// PRZELICZNIK has no field in this form, so a new currency always starts with 1.
			this["PRZELICZNIK"].Value = 1;
		}

		/// <summary>Wywoływana po zmianie wartości w polu. Metoda jest wirtualna.</summary>
		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);
			// A change of IDENTYFIKATOR fills SYMBOL only while SYMBOL is empty. Typing "EUR" into
			// a blank form gives symbol "EUR"; a symbol already entered is kept.
			if ((editorField.ColumnName == "IDENTYFIKATOR") && (this["SYMBOL"].AsString.Length == 0))
				this["SYMBOL"].Value = editorField.AsString;
		}

	}

	/// <summary>Edytuj wybór numeracji</summary>
	public class EditorWyborNumeracji : Configuration
	{
		/// <summary>Tworzy edytor z danymi</summary>
		public override void Create()
		{
			AddSection("Ustawienia");
			// Both fields are settings keys in the Dokumenty section, so their column names are
			// "Dokumenty.Numeracja" and "Dokumenty.Numer".
			AddDataField("Rodzaj numeracji", "Dokumenty", "Numeracja", new RodzajNumeracji(false), true);
			AddDataField("Numer kolejnego dokumentu", "Dokumenty", "Numer", EditorFieldType.String, true);
		}

		/// <summary>Wywoływana po zmianie wartości w polu. Metoda jest wirtualna.</summary>
		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);
			// Choosing a numbering kind fills in a sample first number; values other than 0, 1 and
			// 2 leave the number as it was.
			if (editorField.ColumnName == "Dokumenty.Numeracja")
				switch (editorField.AsInt)
				{
					case 0: this["Dokumenty.Numer"].Value = ""; break;
					// Monthly form: "1 / month / year" from the current clock, for example "1 / 5
					// / " followed by the current year in May.
					case 1: this["Dokumenty.Numer"].Value = "1 / " + System.DateTime.Now.Month.ToString() + " / " + System.DateTime.Now.Year.ToString(); break;
					case 2: this["Dokumenty.Numer"].Value = "1 / " + System.DateTime.Now.Year.ToString(); break;
				}
		}

		/// <summary>Grupa edytora do zapisania wartości uzupełnionych w połach do edycji. Metoda jest wirtualna.</summary>
		protected override void SaveData()
		{
			// Only the leading run of digits is kept as the next counter. "12 / 5 / …" gives "12",
			// while "A12" or an empty field gives "".
			string numer = this["Dokumenty.Numer"].AsString.Trim();
			string kolejny = "";
			for (int i = 0; i < numer.Length; i++)
			{
				if (numer[i] < '0' || numer[i] > '9')
					break;
				kolejny += numer[i];
			}
			// Values are copied to the ".1" keys and the original fields are removed from the
			// editor before base.SaveData runs.
			this["Dokumenty.Numeracja.1"].Value = this["Dokumenty.Numeracja"].AsInt;
			this["Dokumenty.Kolejny.1"].Value = kolejny;
			Delete("Dokumenty.Numeracja");
			Delete("Dokumenty.Numer");
			base.SaveData();
		}
	}

}
