/*
 * Edits a VAT rate in the VAT table: a required identifier and decimal rate, optional PTU text, a
 * country looked up in KRAJ by NAZWA, and a basic-rate flag.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorVAT : Editor
	{
        public EditorVAT()
		{
			TableName = "VAT";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "stawkivat.png";

			AddSection("Dane podstawowe");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
			AddDataField("Stawka [%]", "STAWKA", EditorFieldType.Decimal, true);
			AddDataField("PTU", "PTU", EditorFieldType.String);
			AddDataField("Kraj", "KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA");
			AddDataField("Stawka podstawowa", "PODSTAWOWA", EditorFieldType.Boolean);
		}
	}
}
