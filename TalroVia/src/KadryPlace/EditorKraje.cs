/*
 * Edits one KRAJ record through two required text fields: NAZWA, which is also the description,
 * and the country code SKROT.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorKraje : Editor
    {
		public EditorKraje()
		{
			TableName = "KRAJ";
			DescriptionColumnName = "NAZWA";
            ImageFileName = "kraje.png";

            AddSection("Dane podstawowe");
            AddDataField("Nazwa", "NAZWA", EditorFieldType.Text, true);
            AddDataField("Kod kraju", "SKROT", EditorFieldType.Text, true);
        }
	}
}
