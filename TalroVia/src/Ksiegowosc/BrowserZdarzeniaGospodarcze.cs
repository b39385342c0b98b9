/*
 * Configures the grid over the ZDARZENIE table, sorted by OPIS and edited through
 * EditorZdarzenieGospodarcze. EditorKartoteka names this browser for its KSIEGA_OPIS field, which
 * draws on OPIS from ZDARZENIE.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserZdarzeniaGospodarcze : Browser
    {
        public BrowserZdarzeniaGospodarcze()
        {
            TableName = "ZDARZENIE";
            SortColumn = "OPIS";
            Title = "Zdarzenia gospodarcze";
            ImageFileName = "zdarzeniagospodarcze.png";
            Editor = typeof(EditorZdarzenieGospodarcze);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Opis zdarzenia gospodarczego", "OPIS", GridColumnType.Memo);
            AddColumn("Dla przychodu", "DLAPRZYCHODU", GridColumnType.Boolean);
            AddColumn("Dla rozchodu", "DLAROZCHODU", GridColumnType.Boolean);
        }
    }
}
