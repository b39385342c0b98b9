/*
 * Sets up a price-list grid over WARUNKI rows, each joined to its KARTOTEKA name and VAT symbol,
 * with EditorCennik opening the selected row and NAZWA as the starting sort. The sort on
 * IDENTYFIKATOR needs extra handling because both WARUNKI and VAT carry a column of that name.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class BrowserCenniki : Browser
    {
        public BrowserCenniki()
        {
            this.TableName = "WARUNKI";
            this.Title = "Cennik";
            this.ImageFileName = "cennik.png";
            this.Editor = typeof(EditorCennik);
            this.SortColumn = "NAZWA";
            // Both joins are left outer joins, so a price row with no matching KARTOTEKA or VAT
            // row is still listed, with null NAZWA or VAT.
            this.SQL.Append("SELECT " + DataFunctions.Alias("WARUNKI") + ".*, K.NAZWA, V.IDENTYFIKATOR AS VAT FROM (WARUNKI " + DataFunctions.Alias("WARUNKI") + " LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = " + DataFunctions.Alias("WARUNKI") + ".ID_KARTOTEKA) LEFT OUTER JOIN VAT V ON " + DataFunctions.Alias("WARUNKI") + ".ID_VAT = V.ID_VAT");

            this.AddColumn("Identyfikator", "IDENTYFIKATOR");
            this.AddColumn("Nazwa towaru lub usługi", "NAZWA", GridColumnType.Text);
            this.AddColumn("Kod kreskowy", "EAN");
            // The heading for KOD is read from setting Ogolne/Cecha and is empty when that setting
            // is absent.
            this.AddColumn(Galnevex.Library.Settings.ReadString("Ogolne", "Cecha", ""), "KOD");
            this.AddColumn("Cena netto [" + Waluta.Symbol() + "]", "CENA_NETTO", GridColumnType.Money);
            this.AddColumn("Stawka VAT", "VAT");
            this.AddColumn("Cena brutto [" + Waluta.Symbol() + "]", "CENA_BRUTTO", GridColumnType.Money);

            this.SetDefaultVisible("IDENTYFIKATOR, NAZWA, CENA_NETTO, VAT, CENA_BRUTTO");
        }

        public override void OpenGrid()
        {
            bool changeSort = false;
            string alias = SortColumn;
            bool descending = SortDescending;

            // A bare IDENTYFIKATOR would be ambiguous between WARUNKI and V, so it is qualified
            // with the WARUNKI alias. DESC is written into the column text, and SortDescending is
            // cleared so the direction is stated only once.
            if (this.SortColumn == "IDENTYFIKATOR")
            {
                if (this.SortDescending)
                    SortColumn = DataFunctions.Alias("WARUNKI") + ".IDENTYFIKATOR DESC";
                else
                    SortColumn = DataFunctions.Alias("WARUNKI") + ".IDENTYFIKATOR";

                SortDescending = false;
                changeSort = true;
            }

            base.OpenGrid();

            // The user's own sort values are put back after the grid opens, so the next call sees
            // plain IDENTYFIKATOR and rewrites it again instead of adding the alias a second time.
            if (changeSort)
            {
                SortColumn = alias;
                SortDescending = descending;
            }
        }
    }
}
