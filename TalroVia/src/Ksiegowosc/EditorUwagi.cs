/*
 * Builds the edit form for UWAGA rows: required TRESC text plus the two flags DLAPRZYCHODU and
 * DLAROZCHODU, matching BrowserUwagi. TRESC also serves as the row description and as the column
 * EditorKartoteka reads for RYCZALT_UWAGI.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorUwagi : Editor
    {
        public EditorUwagi()
        {
            TableName = "UWAGA";
            DescriptionColumnName = "TRESC";
            ImageFileName = "uwagi.png";

            // Zdefiniowanie okna edycji
            AddSection("Dane podstawowe");
            AddDataField("Treść", "TRESC", EditorFieldType.TextBox, true, 0, "");
            AddDataField("Dla przychodu", "DLAPRZYCHODU", EditorFieldType.CheckBox, false, 0, "");
            AddDataField("Dla rozchodu", "DLAROZCHODU", EditorFieldType.CheckBox, false, 0, "");
        }
    }
}
