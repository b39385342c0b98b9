/*
 * Edits a correction reason in POWOD_KOREKTY, keeping its required text in the UWAGI column.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorPowodKorekty : Editor
	{
        public EditorPowodKorekty()
		{
			TableName = "POWOD_KOREKTY";
			ImageFileName = "powodykorekty.png";

			AddSection("Dane podstawowe");
			AddDataField("Tresc", "UWAGI", EditorFieldType.String, true);
		}
	}
}
