/*
 * Edits one PLATNOSC row: a required identifier that also describes the record, and the
 * immediate-payment flag that BrowserFormyPlatnosciOdroczone filters on.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorFormyPlatnosci : Editor
	{
        public EditorFormyPlatnosci()
		{
			TableName = "PLATNOSC";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "formyplatnosci.png";
			AddSection("Dane podstawowe");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Płatność natychmiastowa", "ZAPLACONO", EditorFieldType.Boolean);
		}
	}
}
