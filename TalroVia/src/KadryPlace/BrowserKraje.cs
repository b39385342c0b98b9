/*
 * Shows KRAJ records sorted by NAZWA, with a name column and a country-code column, and names
 * EditorKraje as the editor for its rows.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class BrowserKraje : Browser
    {
		public BrowserKraje()
		{
            TableName = "KRAJ";
            SortColumn = "NAZWA";
            Title = "Kraje";
            ImageFileName = "kraje.png";
            Editor = typeof(EditorKraje);

            AddColumn("Nazwa", "NAZWA", GridColumnType.DESC);
            AddColumn("Kod kraju", "SKROT", GridColumnType.Default);
		}
	}
}
