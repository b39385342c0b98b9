/*
 * Configures the grid over the KARTOTEKA table, sorted by IDENTYFIKATOR and edited through
 * EditorKartoteka. It registers nine columns. Only four plain columns are named as
 * default-visible, so the bookkeeping and lump-sum columns stay out of that list.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserKartoteka : Browser
    {
        public BrowserKartoteka()
        {
            TableName = "KARTOTEKA";
            SortColumn = "IDENTYFIKATOR";
            Title = "Towary, opłaty, wydatki, obciążenia, uznania";
            ImageFileName = "ksiega.png";
            Editor = typeof(EditorKartoteka);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
            AddColumn("Nazwa", "NAZWA", GridColumnType.Memo);
            AddColumn("Cena [zł]", "CENA", GridColumnType.Decimal);
            AddColumn("JM", "JM", GridColumnType.String);
            AddColumn("Opis księgowy", "KSIEGA_OPIS", GridColumnType.Memo);
            // These three columns take column-type objects instead of GridColumnType values.
            // EditorKartoteka builds its fields for the same database columns from new instances
            // of the same three types.
            AddColumn("Kolumna przychodu", "KSIEGA_KOLUMNA_PRZYCHOD", new KolumnaPrzychoduKsiega());
            AddColumn("Kolumna rozchodu", "KSIEGA_KOLUMNA_ROZCHOD", new KolumnaRozchoduKsiega());
            AddColumn("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu());
            AddColumn("Uwagi ryczałtu", "RYCZALT_UWAGI", GridColumnType.Memo);

            // Ustawienie widoczności domyślne kolumn
            SetDefaultVisible("IDENTYFIKATOR, NAZWA, CENA, JM");
        }
    }
}
