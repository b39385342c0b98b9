/*
 * Shows STANOWISKO records sorted by NAZWA in one name column, and names EditorStanowisko as the
 * editor for its rows.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class BrowserStanowiska : Browser
    {
		public BrowserStanowiska()
		{
            TableName = "STANOWISKO";
            SortColumn = "NAZWA";
            Title = "Stanowiska służbowe";
            ImageFileName = "stanowiska.png";
            Editor = typeof(EditorStanowisko);

            AddColumn("Nazwa", "NAZWA");
		}
	}
}
