/*
 * Lists and edits accounting notes in table NOTAKSIEGOWA. Each note is one of the kinds in
 * RodzajNotyKsiegowej: Uznanie (1) or Obciazenie (2). The browser configures its data through
 * UstawDane and adds its own columns before base.Create, then adds per-kind sums and a print. The
 * editor first offers a choice of kind. Its Create builds the field labels and the booking fields
 * from that kind and from whether Ksiegowosc.JestKsiega is set. NUMER is assigned by the numbering
 * preference, and WARTOSC is derived from quantity and price on save.
 */
namespace TalroVia.Ksiegowosc
{
	using System;
	using Galnevex.Library;

	public class BrowserNotyKsiegowe : WidokKsiegowy
	{
		public BrowserNotyKsiegowe() : base()
		{
			Title = "Noty księgowe";
			ImageFileName = "notyksiegowe.png";
			Editor = typeof(EditorNotaKsiegowa);
		}

		protected override void Create()
		{
			UstawDane("NOTAKSIEGOWA", "DATA_WYSTAWIENIA", "DATA_WYSTAWIENIA", 1, false, false);

			// The kind column shows RODZAJ through RodzajNotyKsiegowej rather than as a raw
			// number.
			AddColumn("Rodzaj noty", "RODZAJ", new RodzajNotyKsiegowej());
			AddColumn("Numer", "NUMER");
			AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
			AddColumn("Opis", "POZYCJA", GridColumnType.Text);
			AddColumn("Wartość [zł]", "WARTOSC", GridColumnType.Currency);

			// The base Create runs after this class's columns are added and before the sums and
			// the print.
			base.Create();

			// RODZAJ 1 is summed as income and 2 as expenses, matching the kind values used by the
			// editor.
			AddSum("Suma wydatków", "WARTOSC", "zł", "RODZAJ = 2");
			AddSum("Suma przychodów", "WARTOSC", "zł", "RODZAJ = 1");

			AddPrint("Nota księgowa", typeof(WydrukNotaKsiegowa), true, false);
		}
	}

	public class EditorNotaKsiegowa : EdytorKsiegowy
	{
		public EditorNotaKsiegowa() : base()
		{
			UstawDane("NOTAKSIEGOWA", "DATA_WYSTAWIENIA", "DATA_WYSTAWIENIA", 3, false);

			DescriptionColumnName = "NUMER";
			ImageFileName = "notyksiegowe.png";

			// Registers RODZAJ as the choice made before editing, with the kinds listed by
			// RodzajNotyKsiegowej.
			SetChoice("Wybierz", "RODZAJ", "notyksiegowe.png", null, "");
			AddChoiceSection("Rodzaje not księgowych", new RodzajNotyKsiegowej());
		}

		public override void Create()
		{
			// The base fields come first, and the fields below depend on RODZAJ already holding
			// the chosen kind.
			base.Create();

			AddSection("Dane podstawowe");
			AddDataField("Data wystawienia", "DATA_WYSTAWIENIA", EditorFieldType.Date, true);
			AddDataField("Numer noty księgowej", "NUMER", EditorFieldType.String, true);

			// Kind 1 gets the income label here, as the footer sums count kind 1 as income.
			if (this["RODZAJ"].AsInt == RodzajNotyKsiegowej.Uznanie)
			{
				AddDataField("Nazwa towaru, opłaty lub tytuł i źródło przychodu", "POZYCJA", EditorFieldType.Text, true);
			}
			else
			{
				AddDataField("Nazwa towaru, opłaty lub tytuł i cel wydatku", "POZYCJA", EditorFieldType.Text, true);
			}

			AddDataField("Ilość", "ILOSC", EditorFieldType.Decimal, true);
			AddDataField("Jednostka miary", "JM", EditorFieldType.String, true);
			AddDataField("Cena [zł]", "CENA", EditorFieldType.Currency, true);
			AddDataField("Sporządził", "PODPIS", EditorFieldType.String, true);

			AddSeparator("Księgowanie");
			// Uznanie books either to an income column with an event description, when JestKsiega
			// is set, or to a lump-sum rate with remarks. Obciazenie gets booking fields only when
			// JestKsiega is set. Any other kind gets none.
			if (this["RODZAJ"].AsInt == RodzajNotyKsiegowej.Uznanie)
			{
				if (Ksiegowosc.JestKsiega)
				{
					AddDataField("Kolumna księgi", "KSIEGA_KOLUMNA", new KolumnaPrzychoduKsiega(), false, null, false);
					AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", "OPIS", "OPIS", "ZDARZENIE", DataFunctions.Or(DataFunctions.WhereEquals("DLAPRZYCHODU", this["RODZAJ"].AsInt == RodzajNotyKsiegowej.Uznanie), DataFunctions.WhereEquals("DLAPRZYCHODU", this["RODZAJ"].AsInt == RodzajNotyKsiegowej.Uznanie)), "OPIS", false, typeof(BrowserZdarzeniaGospodarcze), "OPIS", true);
				}
				else
				{
					AddDataField("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu(), false, null, false);
					AddDataField("Uwagi", "RYCZALT_UWAGI", "TRESC", "TRESC", "UWAGA", "", "TRESC", false, typeof(BrowserUwagi), "TRESC", true);
				}
			}
			else if (this["RODZAJ"].AsInt == RodzajNotyKsiegowej.Obciazenie)
			{
				if (Ksiegowosc.JestKsiega)
				{
					AddDataField("Kolumna księgi", "KSIEGA_KOLUMNA", new KolumnaRozchoduKsiega(), false, null, false);
					AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", "OPIS", "OPIS", "ZDARZENIE", DataFunctions.Or(DataFunctions.WhereEquals("DLAPRZYCHODU", this["RODZAJ"].AsInt == RodzajNotyKsiegowej.Uznanie), DataFunctions.WhereEquals("DLAROZCHODU", this["RODZAJ"].AsInt == RodzajNotyKsiegowej.Obciazenie)), "OPIS", false, typeof(BrowserZdarzeniaGospodarcze), "OPIS", true);
				}
			}
		}

		/// <summary>
		/// With preference 1 the number counts other notes in the same year and month: two such
		/// notes in May give "3 / 5 / &lt;year&gt;". With preference 2 it counts per year, giving
		/// "n / year". Any other preference value leaves NUMER untouched.
		/// </summary>
		private void NadajNumer()
		{
			Int64 nr;

			if (Settings.ReadInt("Preferencje", "RodzajNumeracjiDokumentow", 0) == 1)
			{
				nr = DataFunctions.Count("NOTAKSIEGOWA", string.Format("ID_NOTAKSIEGOWA <> {0} AND YEAR(DATA_WYSTAWIENIA) = {1} AND MONTH(DATA_WYSTAWIENIA) = {2}", Id, this["DATA_WYSTAWIENIA"].AsDateTime.Year, this["DATA_WYSTAWIENIA"].AsDateTime.Month));
				nr++;
				this["NUMER"].Value = string.Format("{0} / {1} / {2}", nr, this["DATA_WYSTAWIENIA"].AsDateTime.Month, this["DATA_WYSTAWIENIA"].AsDateTime.Year);
			}
			else if (Settings.ReadInt("Preferencje", "RodzajNumeracjiDokumentow", 0) == 2)
			{
				nr = DataFunctions.Count("NOTAKSIEGOWA", string.Format("ID_NOTAKSIEGOWA <> {0} AND YEAR(DATA_WYSTAWIENIA) = {1}", Id, this["DATA_WYSTAWIENIA"].AsDateTime.Year));
				nr++;
				this["NUMER"].Value = string.Format("{0} / {1}", nr, this["DATA_WYSTAWIENIA"].AsDateTime.Year);
			}
		}

		protected override void SetDefault()
		{
			base.SetDefault();

			this["DATA_WYSTAWIENIA"].Value = DateTime.Now.Date;
			this["PODPIS"].Value = Settings.ReadString("DaneFirmy", "Operator", "");

			NadajNumer();
		}

		protected override void ValueChanged(EditorField editorField)
		{
			// Unlike the correction-note editor, this renumbers on any issue-date change,
			// including on saved notes.
			if (editorField.ColumnName == "DATA_WYSTAWIENIA")
			{
				NadajNumer();
			}
		}

		protected override void SaveData()
		{
			// WARTOSC, the field summed in the browser, is computed here rather than entered. For
			// example, ILOSC 2.5 and CENA 4.10 store 10.25.
			this["WARTOSC"].Value = Utils.Round2(this["CENA"].AsDecimal * this["ILOSC"].AsDecimal);
			base.SaveData();
		}
	}
}
