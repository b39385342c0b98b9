using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Edytor dodatkowych opisów.
    /// </summary>
    public class EditorDokumentOpis : Editor
    {
        /// <summary>
        /// Tworzy klasę.
        /// </summary>
        public EditorDokumentOpis()
        {
            base.TableName = "DODATKOWY_OPIS";
            // The key labels the record, and it is the only required field, up to 255 characters.
            base.DescriptionColumnName = "KLUCZ";
            base.ImageFileName = "opisy.png";

            base.AddSection("Dane podstawowe");
            base.AddDataField("Lp", "LP", EditorFieldType.Integer, false);
            base.AddDataField("Klucz", "KLUCZ", EditorFieldType.Text, true, 255);
            base.AddDataField("Wartość", "WARTOSC", EditorFieldType.Text, false, 255);
        }

        /// <summary>
        /// Metoda sprawdzająca poprawność danych w edytorze na poziomie klasy.
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public override bool AbsoluteValidation(out string message)
        {
            // An empty Lp is allowed; a filled one must be 1 or more, so 0 and negatives are
            // rejected.
            if ((!base["LP"].IsNull && base["LP"].AsInt < 1))
            {
                message = "Lp musi być większe od 0.";
                return false;
            }

            message = "";
            return true;
        }
    }
}
