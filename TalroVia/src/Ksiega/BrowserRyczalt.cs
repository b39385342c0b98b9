/*
 * Defines three accounting register views on WidokKsiegowy: lump-sum revenue, VAT sales and VAT
 * purchases. Each constructor sets only a title and an icon. Each Create first calls UstawDane
 * with a source name and a date column that it also shows as a Date column. It then adds that
 * register's columns and calls base.Create last.
 */
using Galnevex;
using Galnevex.Library;
using System.ServiceModel.Channels;

namespace TalroVia.Ksiega
{
	public class BrowserRyczalt : WidokKsiegowy
  {
    public BrowserRyczalt()
    {
		Title = "Ewidencja przychodów";
		ImageFileName = "ryczalt.png";
    }

	protected override void Create()
		{
		// Passes the RYCZALT source and the DATA_PRZYCHODU column. This must come before the
		// columns, matching the other two views.
		UstawDane("RYCZALT", "DATA_PRZYCHODU");
		AddColumn("Lp", "LP", GridColumnType.SortingSmallNumber);
		AddColumn("Data wpisu", "DATA_WPISU", GridColumnType.Date);
		AddColumn("Data przychodu", "DATA_PRZYCHODU", GridColumnType.Date);
		AddColumn("Numer dowodu", "NUMER", GridColumnType.AlphaNumeric);
		// There is one revenue column per lump-sum rate, with the rate times ten in its name. For
		// example, 17% becomes STAWKA170, 12.5% becomes STAWKA125 and 3% becomes STAWKA30.
		AddColumn("Przychód wg 17% [zł]", "STAWKA170", GridColumnType.Number);
		AddColumn("Przychód wg 15% [zł]", "STAWKA150", GridColumnType.Number);
		AddColumn("Przychód wg 12,5% [zł]", "STAWKA125", GridColumnType.Number);
		AddColumn("Przychód wg 10% [zł]", "STAWKA100", GridColumnType.Number);
		AddColumn("Przychód wg 8,5% [zł]", "STAWKA85", GridColumnType.Number);
		AddColumn("Przychód wg 5,5% [zł]", "STAWKA55", GridColumnType.Number);
		AddColumn("Przychód wg 3% [zł]", "STAWKA30", GridColumnType.Number);
		// RAZEM is read from the data rather than computed here from the rate columns.
		AddColumn("Razem przychód [zł]", "RAZEM", GridColumnType.Number);
		AddColumn("Uwagi", "UWAGI", GridColumnType.Text);
		// Runs only after every column has been added. The other two views keep the same order.
		base.Create();
		}
	}

public class BrowserVATSprzedaz : WidokKsiegowy
  {
	public BrowserVATSprzedaz()
		{
		Title = "VAT sprzedaż";
		ImageFileName = "ksiega.png";
		}

	protected override void Create()
		{
		// The sales register is keyed on DATA_UJECIA, which is shown as the tax obligation date.
		UstawDane("VATSPRZEDAZ", "DATA_UJECIA");
		AddColumn("Lp.", "LP", GridColumnType.SortingSmallNumber);
		AddColumn("Nr faktury", "NUMER", GridColumnType.AlphaNumeric);
		AddColumn("Data obowiązku podatkowego", "DATA_UJECIA", GridColumnType.Date);
		AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
		AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
		AddColumn("Numer identyfikacyjny", "NIP", GridColumnType.AlphaNumeric);
		AddColumn("Nazwa (imię i nazwisko)", "FIRMA", GridColumnType.Text);
		AddColumn("Adres (siedziba)", "ADRES", GridColumnType.Text);
		AddColumn("Wartość sprz. brutto", "SPRZEDAZ_BRUTTO", GridColumnType.Number);
		// Net and VAT values come in pairs for 23%, 8% and 5%. Zero-rated domestic, WDT, WŚU,
		// export, exempt and reverse-charge sales each get a single amount column with no VAT
		// pair.
		AddColumn("Wartość netto 23%", "NETTO23", GridColumnType.Number);
		AddColumn("Wartość VAT 23%", "VAT23", GridColumnType.Number);
		AddColumn("Wartość netto 8%", "NETTO8", GridColumnType.Number);
		AddColumn("Wartość VAT 8%", "VAT8", GridColumnType.Number);
		AddColumn("Wartość netto 5%", "NETTO5", GridColumnType.Number);
		AddColumn("Wartość VAT 5%", "VAT5", GridColumnType.Number);
		AddColumn("Sprzedaż krajowa 0%", "KRAJOWA0", GridColumnType.Number);
		AddColumn("WDT 0%", "WDT", GridColumnType.Number);
		AddColumn("WŚU", "WSU", GridColumnType.Number);
		AddColumn("Sprzedaż eksport 0%", "EKSPORT0", GridColumnType.Number);
		AddColumn("Sprzedaż zwolniona", "SPRZEDAZ_ZWOLNIONA", GridColumnType.Number);
		AddColumn("Odwrotne obciążenie", "ODWROTNE_OBCIAZENIE", GridColumnType.Number);
		AddColumn("Podatek należny", "PODATEK_NALEZNY", GridColumnType.Number);
		base.Create();
		}

	}

public class BrowserVATZakupy : WidokKsiegowy
  {
	public BrowserVATZakupy()
		{
		Title = "VAT zakupy";
		ImageFileName = "ksiega.png";
		}

	protected override void Create()
		{
		// The purchase register uses the same DATA_UJECIA column but does not show it. It shows
		// the receipt and issue dates instead.
		UstawDane("VATZAKUPY", "DATA_UJECIA");
		AddColumn("Lp.", "LP", GridColumnType.SortingSmallNumber);
		AddColumn("Nr faktury", "NUMER", GridColumnType.AlphaNumeric);
		AddColumn("Data otrzymania", "DATA_OTRZYMANIA", GridColumnType.Date);
		AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
		AddColumn("Numer identyfikacyjny", "NIP", GridColumnType.AlphaNumeric);
		AddColumn("Nazwa (imię i nazwisko)", "FIRMA", GridColumnType.Text);
		AddColumn("Adres (siedziba)", "ADRES", GridColumnType.Text);
		AddColumn("Wartość zakupu brutto", "WARTOSC_BRUTTO", GridColumnType.Number);
		AddColumn("Zakupy nie opodatkowane", "ZAKUPY0", GridColumnType.Number);
		AddColumn("Wartość netto 23%", "NETTO23", GridColumnType.Number);
		AddColumn("Wartość VAT 23%", "VAT23", GridColumnType.Number);
		// Besides the current rates, it keeps net/VAT pairs for 22%, 7% and 3%.
		AddColumn("Wartość netto 22%", "NETTO22", GridColumnType.Number);
		AddColumn("Wartość VAT 22%", "VAT22", GridColumnType.Number);
		AddColumn("Wartość netto 8%", "NETTO8", GridColumnType.Number);
		AddColumn("Wartość VAT 8%", "VAT8", GridColumnType.Number);
		AddColumn("Wartość netto 7%", "NETTO7", GridColumnType.Number);
		AddColumn("Wartość VAT 7%", "VAT7", GridColumnType.Number);
		AddColumn("Wartość netto 5%", "NETTO5", GridColumnType.Number);
		AddColumn("Wartość VAT 5%", "VAT5", GridColumnType.Number);
		AddColumn("Wartość netto 3%", "NETTO3", GridColumnType.Number);
		AddColumn("Wartość VAT 3%", "VAT3", GridColumnType.Number);
		// A second set of net/VAT pairs, marked zw., repeats every rate from 23% down to 3% with a
		// ZW infix in the column names.
		AddColumn("Wartość netto zw. 23%", "NETTOZW23", GridColumnType.Number);
		AddColumn("Wartość VAT zw. 23%", "VATZW23", GridColumnType.Number);
		AddColumn("Wartość netto zw. 22%", "NETTOZW22", GridColumnType.Number);
		AddColumn("Wartość VAT zw. 22%", "VATZW22", GridColumnType.Number);
		AddColumn("Wartość nettozw.  8%", "NETTOZW8", GridColumnType.Number);
		AddColumn("Wartość VAT zw. 8%", "VATZW8", GridColumnType.Number);
		AddColumn("Wartość netto zw. 7%", "NETTOZW7", GridColumnType.Number);
		AddColumn("Wartość VAT zw. 7%", "VATZW7", GridColumnType.Number);
		AddColumn("Wartość netto zw. 5%", "NETTOZW5", GridColumnType.Number);
		AddColumn("Wartość VAT zw. 5%", "VATZW5", GridColumnType.Number);
		AddColumn("Wartość netto zw. 3%", "NETTOZW3", GridColumnType.Number);
		AddColumn("Wartość VAT zw. 3%", "VATZW3", GridColumnType.Number);
		// The deductible VAT is its own column, separate from the per-rate VAT columns.
		AddColumn("VAT podlegający odliczeniu", "ODLICZENIE", GridColumnType.Number);
		AddColumn("Oznaczenie dowodu nabycia", "OZNACZENIE_ZAKUPU", GridColumnType.AlphaNumeric);
		// Two Boolean flags end the row: split payment and 50% VAT deduction.
		AddColumn("Podzielona płatność", "SPLIT_PAYMENT", GridColumnType.Boolean);
		AddColumn("Odliczenie 50% VAT", "ZAKUP50", GridColumnType.Boolean);
		base.Create();
		}

	}
}
