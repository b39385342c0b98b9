/*
 * Configures the grid over the UWAGA table, sorted by TRESC, with two flag columns, DLAPRZYCHODU
 * and DLAROZCHODU. EditorUwagi edits it, and EditorKartoteka names this browser for its
 * RYCZALT_UWAGI field.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserUwagi : Browser
    {
        public BrowserUwagi()
        {
            TableName = "UWAGA";
            SortColumn = "TRESC";
            Title = "Uwagi do wpisów";
            ImageFileName = "uwagi.png";
            Editor = typeof(EditorUwagi);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Treść", "TRESC", GridColumnType.Memo);
            AddColumn("Dla przychodu", "DLAPRZYCHODU", GridColumnType.Boolean);
            AddColumn("Dla rozchodu", "DLAROZCHODU", GridColumnType.Boolean);
        }
    }
}
