/*
 * Edits a numbering group in GRUPA through a single required identifier field that also describes
 * the record.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorGrupaNumeracji : Editor
	{
		public EditorGrupaNumeracji()
		{
			TableName = "GRUPA";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "numeracja.png";

			AddSection("Dane podstawowe");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
		}
	}
}
