/*
 * Edits a unit of measure in JM: a required identifier, which also describes the record, and an
 * optional name.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorJM : Editor
	{
        public EditorJM()
		{
			TableName = "JM";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "jm.png";

			AddSection("Dane podstawowe");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Nazwa", "NAZWA", EditorFieldType.String);
		}
	}
}
