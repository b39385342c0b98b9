/*
 * Edits a warehouse in MAGAZYN with a required name and an availability flag; no description
 * column is set.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorMagazyn : Editor
	{
        public EditorMagazyn()
		{
			TableName = "MAGAZYN";
			ImageFileName = "magazyn.png";

			AddSection("Dane podstawowe");
			AddDataField("Nazwa", "NAZWA", EditorFieldType.String, true);
			AddDataField("Dostępny", "DOSTEPNY", EditorFieldType.Boolean);
		}
	}
}
