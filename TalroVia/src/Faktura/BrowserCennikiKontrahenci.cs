/*
 * Sets up a second WARUNKI price-list grid that joins each row to KONTRAHENT by ID_KONTRAHENT
 * instead of to KARTOTEKA. It has the same editor, title and sort as BrowserCenniki, but shows
 * four columns and leaves OpenGrid unchanged.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class BrowserCennikiKontrahenci : Browser
    {
        public BrowserCennikiKontrahenci()
            : base()
        {
            this.TableName = "WARUNKI";
            this.Title = "Cennik";
            this.ImageFileName = "cennik.png";
            this.Editor = typeof(EditorCennik);
            this.SortColumn = "NAZWA";
            // Here NAZWA is the KONTRAHENT name, and rows with no matching contractor or VAT row
            // still appear with nulls.
            this.SQL.Append("SELECT " + DataFunctions.Alias("WARUNKI") + ".*, K.NAZWA, V.IDENTYFIKATOR AS VAT FROM (WARUNKI " + DataFunctions.Alias("WARUNKI") + " LEFT OUTER JOIN KONTRAHENT K ON K.ID_KONTRAHENT = " + DataFunctions.Alias("WARUNKI") + ".ID_KONTRAHENT) LEFT OUTER JOIN VAT V ON " + DataFunctions.Alias("WARUNKI") + ".ID_VAT = V.ID_VAT");

            this.AddColumn("Nazwa kontrahenta", "NAZWA", GridColumnType.Text);
            this.AddColumn("Cena netto [" + Waluta.Symbol() + "]", "CENA_NETTO", GridColumnType.Money);
            this.AddColumn("Stawka VAT", "VAT");
            this.AddColumn("Cena brutto [" + Waluta.Symbol() + "]", "CENA_BRUTTO", GridColumnType.Money);
        }

    }
}
