/*
 * Lists document remarks from UWAGI by their TRESC text, editing them with EditorUwagi.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class BrowserUwagi : Browser
	{
        public BrowserUwagi()
		{
			TableName = "UWAGI";
			Title = "Uwagi do dokumentów";
			ImageFileName = "uwagidodokumentow.png";
			Editor = typeof(EditorUwagi);

			AddColumn("Opis", "TRESC");
		}
	}
}
