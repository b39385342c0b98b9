/*
 * Builds the edit form for KARTOTEKA rows in three sections: basic data, bookkeeping and lump-sum
 * tax. Two fields are tied to other tables. KSIEGA_OPIS links to OPIS in ZDARZENIE through
 * BrowserZdarzeniaGospodarcze, and RYCZALT_UWAGI links to TRESC in UWAGA through BrowserUwagi.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorKartoteka : Editor
    {
        public EditorKartoteka()
        {
            TableName = "KARTOTEKA";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "ksiega.png";

            // Zdefiniowanie okna edycji
            AddSection("Dane podstawowe");
            AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.TextBox, false, 0, "");
            AddDataField("Nazwa", "NAZWA", EditorFieldType.BigTextBox, true, 0, "");
            AddDataField("Cena [zł]", "CENA", EditorFieldType.DecimalBox, false, 0, "");
            AddDataField("Jednostka miary", "JM", EditorFieldType.TextBox, false, 0, "");

            AddSection("Księgowanie", "ksiega.png");
            AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", "OPIS", "OPIS", "ZDARZENIE", "", "OPIS", false, typeof(BrowserZdarzeniaGospodarcze), "OPIS", true);
            // These use the same column-type classes as BrowserKartoteka, so the grid and the form
            // share one set of types for these three columns.
            AddDataField("Kolumna przychodu", "KSIEGA_KOLUMNA_PRZYCHOD", new KolumnaPrzychoduKsiega(), false, null, false);
            AddDataField("Kolumna rozchodu", "KSIEGA_KOLUMNA_ROZCHOD", new KolumnaRozchoduKsiega(), false, null, false);

            AddSection("Ryczałt", "ksiega.png");
            AddDataField("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu(), false, null, false);
            AddDataField("Uwagi", "RYCZALT_UWAGI", "TRESC", "TRESC", "UWAGA", "", "TRESC", false, typeof(BrowserUwagi), "TRESC", true);
        }
    }
}
