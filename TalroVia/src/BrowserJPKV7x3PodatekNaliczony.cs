/*
 * Sets up a list over the ZakupWiersz table for the same JPK_V7x_3 editor. Create declares the
 * table, sort column, captioned columns and a sum in zł, then calls base.Create(). After every
 * insert, update or delete, Przenumeruj re-sorts the rows by DataZakupu, rewrites LpZakupu as
 * 1..n, and has the editor total the rows and recompute the declaration. It has no option menu.
 */
using Galnevex.Library;

namespace TalroVia
{
	public class BrowserJPKV7x3PodatekNaliczony : ListaFormularza
	{
		public BrowserJPKV7x3PodatekNaliczony(EdytorFormularzy edytor) : base(edytor)
		{
		}

		protected override void Create()
		{
            TableName = "ZakupWiersz";
			SortColumn = "LpZakupu";

			AddColumn("LpZakupu: Lp. wiersza ewidencji", "LpZakupu", GridColumnType.Integer);
			AddColumn("KodKrajuNadaniaTIN: Kod kraju nadania numeru, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", GridColumnType.String);
			AddColumn("NrDostawcy: Numer, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej (wyłącznie kod cyfrowo-literowy)", "NrDostawcy", GridColumnType.String);
			AddColumn("NazwaDostawcy: Imię i nazwisko lub nazwa dostawcy lub usługodawcy", "NazwaDostawcy", GridColumnType.String);
			AddColumn("DowodZakupu: Numer dowodu zakupu", "DowodZakupu", GridColumnType.String);
			AddColumn("DataZakupu: Data wystawienia dowodu zakupu", "DataZakupu", GridColumnType.Date);
			AddColumn("DataWplywu: Data otrzymania dowodu zakupu", "DataWplywu", GridColumnType.Date);
			AddColumn("NrKSeF: Numer identyfikujący fakturę w Krajowym Systemie e-Faktur", "NrKSeF", GridColumnType.String);
			AddColumn("OFF: Faktura, o której mowa w art. 106nf ust. 1 ustawy, która na dzień złożenia ewidencji nie posiada numeru identyfikującego tę fakturę w Krajowym Systemie e-Faktur", "OFF", GridColumnType.Boolean);
			AddColumn("BFK: Faktura elektroniczna lub faktura w postaci papierowej", "BFK", GridColumnType.Boolean);
			AddColumn("DI: Dowód inny niż faktura", "DI", GridColumnType.Boolean);

			// This column passes a TypDokumentuZakupu instance instead of a GridColumnType value,
			// so that object decides how its values are handled.
			AddColumn("DokumentZakupu: Oznaczenie dowodu zakupu", "DokumentZakupu", new TypDokumentuZakupu());

			AddColumn("IMP: Oznaczenie dotyczące podatku naliczonego z tytułu importu towarów, w tym importu towarów rozliczanego zgodnie z art. 33a ustawy", "IMP", GridColumnType.Boolean);
			// K_40 to ZakupVAT_Marza all use GridColumnType.VAT. By their captions, K_40 and K_42
			// are net values and K_41 and K_43 the matching deductible tax.
			AddColumn("K_40: Wartość netto wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "K_40", GridColumnType.VAT);
			AddColumn("K_41: Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "K_41", GridColumnType.VAT);
			AddColumn("K_42: Wartość netto wynikająca z nabycia pozostałych towarów i usług", "K_42", GridColumnType.VAT);
			AddColumn("K_43: Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia pozostałych towarów i usług", "K_43", GridColumnType.VAT);
			AddColumn("K_44: Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "K_44", GridColumnType.VAT);
			AddColumn("K_45: Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia pozostałych towarów i usług", "K_45", GridColumnType.VAT);
			AddColumn("K_46: Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", "K_46", GridColumnType.VAT);
			AddColumn("K_47: Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", "K_47", GridColumnType.VAT);
            AddColumn("ZakupVAT_Marza: Wartość nabycia towarów i usług nabytych od innych podatników dla bezpośredniej korzyści turysty albo wartość nabycia towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków związanych ze sprzedażą opodatkowaną na zasadach marży zgodnie z art. 120 ustawy", "ZakupVAT_Marza", GridColumnType.VAT);

            AddSum("Podatek naliczony", "", "zł");

            base.Create();
		}

		public override void AfterInsertUpdate()
		{
			// Renumbering after every insert or update keeps LpZakupu gap-free and in date order,
			// even when an edited date moves a row.
			Przenumeruj();
		}

		public override void AfterDelete()
		{
			Przenumeruj();
		}

		/// <summary>
		/// Numbers rows by DataZakupu, not DataWplywu, so rows dated the 10th, the 2nd and the 7th
		/// get LpZakupu 3, 1 and 2. The editor cast throws InvalidCastException unless the editor
		/// is a JPK_V7x_3.
		/// </summary>
		void Przenumeruj()
		{
			// ToTable() copies the sorted view into a new table that replaces DataTable, so the
			// loop below numbers the rows in date order.
			DataTable.DefaultView.Sort = "DataZakupu";
			DataTable = DataTable.DefaultView.ToTable();

            int i = 1;
			foreach (System.Data.DataRow r in DataTable.Rows)
			{
				r.BeginEdit();
                r["LpZakupu"] = i++;
				r.EndEdit();
			}

			((JPK_V7x_3)Edytor).PodsumujWiersze();
			((JPK_V7x_3)Edytor).PrzeliczDeklaracje();
		}
	}
}
