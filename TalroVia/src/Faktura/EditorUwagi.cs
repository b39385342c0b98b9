/*
 * Edits a document remark in UWAGI through a required multi-line TRESC memo field.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
	public class EditorUwagi : Editor
	{
        public EditorUwagi()
		{
			TableName = "UWAGI";
			ImageFileName = "uwagidodokumentow.png";

			AddSection("Dane podstawowe");
			AddDataField("Opis", "TRESC", EditorFieldType.Memo, true);
		}
	}
}
