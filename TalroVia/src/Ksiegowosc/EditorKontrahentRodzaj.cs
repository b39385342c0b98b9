/*
 * Builds the one-field edit form for KONTRAHENT_KATEGORIA rows, with IDENTYFIKATOR as both the
 * field and the row description.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorKontrahentRodzaj : Editor
    {
        public EditorKontrahentRodzaj()
        {
            TableName = "KONTRAHENT_KATEGORIA";
            DescriptionColumnName = "IDENTYFIKATOR";
            ImageFileName = "groupofusers.png";

            // Zdefiniowanie okna edycji
            AddSection("Dane podstawowe");
            AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.TextBox, true, 0, "");
        }

        protected override void SetDefault()
        {
            // New rows get 0 in ID_KONTRAHENT_KATEGORIA_ID, a column with no field on this form,
            // so it is set here rather than by the user.
            this["ID_KONTRAHENT_KATEGORIA_ID"].Value = 0;
        }
    }
}
