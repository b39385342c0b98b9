/*
 * Defines the ledger browser over the KSIEGA table by setting its title and icon and listing its
 * grid columns, then hands over to WidokKsiegowy for the month filter, sums and period options.
 */
using Galnevex.Library;

namespace TalroVia.Ksiega
{
    public class BrowserKsiega : WidokKsiegowy
    {

        public BrowserKsiega()
        {
            Title = "Księga";
            ImageFileName = "ksiega.png";
        }

        protected override void Create()
        {
            // DATA_UJECIA is the date column the base view filters by month; it has to be set
            // before base.Create, which reads it to find the range of years.
            UstawDane("KSIEGA", "DATA_UJECIA");
            AddColumn("Lp", "LP", GridColumnType.Integer, true);
            AddColumn("Data zdarzenia", "DATA", GridColumnType.Date, true);
            AddColumn("Numer dowodu", "NUMER", GridColumnType.Text, true);
            AddColumn("Nazwa kontrahenta", "FIRMA", GridColumnType.Memo, true);
            AddColumn("Adres kontrahenta", "ADRES", GridColumnType.Memo, true);
            AddColumn("Opis zdarzenia", "OPIS", GridColumnType.Memo, true);
            AddColumn("Wartość sprzedaży [zł]", "SPRZEDAZ", GridColumnType.Float, true);
            AddColumn("Pozostałe przychody [zł]", "SPRZEDAZ_INNE", GridColumnType.Float, true);
            AddColumn("Razem przychód [zł]", "RAZEM_PRZYCHOD", GridColumnType.Float, true);
            AddColumn("Zakup towarów i materiałów [zł]", "ZAKUP", GridColumnType.Float, true);
            AddColumn("Koszty zakupu [zł]", "ZAKUP_KOSZTY", GridColumnType.Float, true);
            AddColumn("Wynagrodzenia [zł]", "WYNAGRODZENIA", GridColumnType.Float, true);
            AddColumn("Pozostałe wydatki [zł]", "WYDATKI", GridColumnType.Float, true);
            AddColumn("Razem wydatki [zł]", "RAZEM_WYDATKI", GridColumnType.Float, true);
            // The Kolumna15 setting supplies the caption of an optional column; when it is empty,
            // WYDATKI_INNE is not added and so gets no sum.
            string Kolumna15 = Settings.ReadString("Ksiega", "Kolumna15");
            if (!string.IsNullOrEmpty(Kolumna15))
                AddColumn(Kolumna15 + " [zł]", "WYDATKI_INNE", GridColumnType.Float, true);
            AddColumn("Koszt badań [zł]", "BADANIA_KOSZT", GridColumnType.Float, true);
            AddColumn("Opis kosztu badań", "BADANIA_OPIS", GridColumnType.Text, true);
            AddColumn("Uwagi", "UWAGI", GridColumnType.Text, true);
            // This call must come after the columns are added, because it adds a sum for each
            // visible Float column it finds.
            base.Create();
        }

    }
}
