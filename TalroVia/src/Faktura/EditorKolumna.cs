/*
 * Edits the width and visibility of one WYDRUK row, with TYTUL as its caption. A row whose NAZWA
 * value is the literal text "NAZWA" gets no width field.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class EditorKolumna : Editor
    {
        public EditorKolumna()
        {
            TableName = "WYDRUK";

            DescriptionColumnName = "TYTUL";

            ImageFileName = "print.png";
        }

        public override void Create()
        {
            AddSection("Ustawienia");

            // Create and AbsoluteValidation use the same NAZWA test. A row that shows no width
            // field is therefore never rejected for its width.
            if (this["NAZWA"].AsString != "NAZWA")
            {
                AddDataField("Szerokość [%]", "SZEROKOSC", EditorFieldType.Percent2, true);
            }
            AddDataField("Widoczność", "WIDOCZNOSC", EditorFieldType.Boolean);
        }

        public override bool AbsoluteValidation(out string message)
        {
            // Width is checked on every row that shows a width field; the accepted range is 3 to 14 percent inclusive.
            if (this["NAZWA"].AsString != "NAZWA" && (this["SZEROKOSC"].AsFloat < 3 || this["SZEROKOSC"].AsFloat > 14))
            {
                message = "Szerokość musi mieścić się w zakresie od 3% do 14%.";
                return false;
            }

            message = "";
            return true;
        }
    }
}
