/*
 * Builds the edit form for KST rows with one section of four fields, matching the columns of
 * BrowserKST, and uses NAZWA as the row description. STAWKA uses a rate box, while KOD and
 * ID_KST_ID use numeric boxes.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorKST : Editor
    {
        public EditorKST()
        {
            TableName = "KST";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "ksiega.png";

            // Zdefiniowanie okna edycji
            AddSection("Dane podstawowe");
            AddDataField("Kod", "KOD", EditorFieldType.NumericBox, true, 0, "");
            AddDataField("Nazwa", "NAZWA", EditorFieldType.BigTextBox, true, 0, "");
            AddDataField("Stawka amortyzacji [%]", "STAWKA", EditorFieldType.RateBox, false, 0, "");
            AddDataField("Identyfikator nadrzędny", "ID_KST_ID", EditorFieldType.NumericBox, false, 0, "");
        }
    }
}
