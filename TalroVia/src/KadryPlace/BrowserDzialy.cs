/*
 * Lists DZIAL records sorted by NAZWA in a single name column, and names EditorDzial as the editor
 * type for its rows.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class BrowserDzialy : Browser
    {
		public BrowserDzialy()
		{
            TableName = "DZIAL";
            SortColumn = "NAZWA";
            Title = "Działy lub jednostki organizacyjne";
            ImageFileName = "dzialy.png";
            Editor = typeof(EditorDzial);

            AddColumn("Nazwa", "NAZWA");
		}
	}
}
