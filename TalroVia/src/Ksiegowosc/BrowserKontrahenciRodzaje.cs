/*
 * Configures the grid over KONTRAHENT_KATEGORIA with a single IDENTYFIKATOR column, which is also
 * its sort column, and opens EditorKontrahentRodzaj for editing; no default-visible list is set.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class BrowserKontrahenciRodzaje : Browser
    {
        public BrowserKontrahenciRodzaje()
        {
            TableName = "KONTRAHENT_KATEGORIA";
            SortColumn = "IDENTYFIKATOR";
            Title = "Rodzaje kontrahentów";
            ImageFileName = "groupofusers.png";
            Editor = typeof(EditorKontrahentRodzaj);

            // Zdefiniowanie kolumn w rejestrze
            AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
        }
    }
}
