/*
 * Sets up the browser grid for internal accounting proofs from table DOWODWEWNETRZNY, with five
 * columns, two value totals split by kind of proof and the main portrait print, and sets
 * EditorDowodWewnetrzny as its editor type.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
	public class BrowserDowodyWewnetrzne : WidokKsiegowy
	{
		public BrowserDowodyWewnetrzne()
		{
			Title = "Dowody wewnętrzne";
			ImageFileName = "dowodywewnetrzne.png";
			Editor = typeof(EditorDowodWewnetrzny);
		}

		protected override void Create()
		{
			UstawDane("DOWODWEWNETRZNY", "DATA_WYSTAWIENIA", "DATA_WYSTAWIENIA", 1, false, false);
			AddColumn("Rodzaj dowodu", "RODZAJ", new RodzajDowoduWewnetrznego());
			AddColumn("Numer", "NUMER", GridColumnType.Text);
			AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
			AddColumn("Opis", "POZYCJA", GridColumnType.Memo);
			AddColumn("Wartość [zł]", "WARTOSC", GridColumnType.CurrencyPLN);
			base.Create();
			// The filters use the RodzajDowoduWewnetrznego codes, 2 being Kosztowy and 1
			// Przychodowy, so a row with any other RODZAJ counts in neither total.
			AddSum("Suma wydatków", "WARTOSC", "zł", "RODZAJ = 2");
			AddSum("Suma przychodów", "WARTOSC", "zł", "RODZAJ = 1");
			AddPrint("Dowód wewnętrzny", typeof(WydrukDowodWewnetrzny), isMain: true, isLandscape: false);
		}
	}
}
