/*
 * Sets up an editor over the NAGLOWEK table, labelled by its NUMER column, whose form edits only
 * the DATA_REJESTR date.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class EditorDataRejestrVAT : Editor
    {
        public EditorDataRejestrVAT()
        {
            TableName = "NAGLOWEK";
            DescriptionColumnName = "NUMER";
            ImageFileName = "today.png";
        }

        public override void Create()
        {
            AddSection("Dane dokumentu");
            // The field is bound to the DATA_REJESTR column and shown as a date input.
            AddDataField("Data ujęcia w rejestrze VAT", "DATA_REJESTR", EditorFieldType.Date);
        }
    }
}
