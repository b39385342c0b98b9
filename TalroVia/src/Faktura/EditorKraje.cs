/*
 * Edits a country in KRAJ: name and country code are both required, the name describes the record,
 * and the EU flag is optional.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorKraje : Editor
	{
        public EditorKraje()
		{
			TableName = "KRAJ";
			DescriptionColumnName = "NAZWA";
			ImageFileName = "kraje.png";

			AddSection("Dane podstawowe");
			AddDataField("Nazwa", "NAZWA", EditorFieldType.String, true);
			AddDataField("Kod kraju", "SKROT", EditorFieldType.String, true);
			AddDataField("Kraj UE", "KRAJ_UE", EditorFieldType.Boolean);
		}
	}
}
