/*
 * Edits a contractor kind in KONTRAHENT_KATEGORIA with a required identifier; a lookup for the
 * parent kind is added only when the StarzyKontrahenci setting is on.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorKontrahentRodzaj : Editor
	{
        public EditorKontrahentRodzaj()
		{
			TableName = "KONTRAHENT_KATEGORIA";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "groupofusers.png";

			AddSection("Dane podstawowe");

			if (Settings.ReadBool("Ogolne", "StarzyKontrahenci", false))
				AddDataField("Rodzaj nadrzędny", "ID_KONTRAHENT_KATEGORIA_ID", "ID_KONTRAHENT_KATEGORIA", "IDENTYFIKATOR", "KONTRAHENT_KATEGORIA", "", "IDENTYFIKATOR");

			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);

		}
        protected override void SetDefault()
        {
			// New records start with parent id 0, whether or not the parent lookup was added.
			this["ID_KONTRAHENT_KATEGORIA_ID"].Value = 0;
        }
    }
}
