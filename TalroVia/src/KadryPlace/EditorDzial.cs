/*
 * Edits one DZIAL record through a single required NAZWA text field, which is also the record's
 * description column.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorDzial : Editor
    {
		public EditorDzial()
		{
            TableName = "DZIAL";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "dzialy.png";

            AddSection("Dane podstawowe");
            AddDataField("Nazwa", "NAZWA", EditorFieldType.Text, true);
        }
	}
}
