/*
 * Edits one STANOWISKO record through a single required NAZWA text field, which is also the
 * record's description column.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorStanowisko : Editor
    {
		public EditorStanowisko()
		{
			TableName = "STANOWISKO";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "stanowiska.png";

            AddSection("Dane podstawowe");
            AddDataField("Nazwa", "NAZWA", EditorFieldType.Text, true);
        }
	}
}
