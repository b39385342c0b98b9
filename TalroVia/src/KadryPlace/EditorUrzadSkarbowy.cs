/*
 * Edits one URZAD_SKARBOWY record: an integer code and type, the office name as description, an
 * address with postcode, city and voivodeship list, and contact fields.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorUrzadSkarbowy : Editor
    {
		public EditorUrzadSkarbowy()
		{
			TableName = "URZAD_SKARBOWY";
			DescriptionColumnName = "NAZWA";
            ImageFileName = "urzedy.png";

            AddSection("Dane podstawowe");
            // Only KOD and NAZWA are required. TYP is optional even though it is also an integer
            // field.
            AddDataField("Kod", "KOD", EditorFieldType.Integer, true);
            AddDataField("Typ", "TYP", EditorFieldType.Integer);
            AddDataField("Nazwa urzędu skarbowego", "NAZWA", EditorFieldType.Text, true);
            AddDataField("Adres", "ADRES");
            AddDataField("Kod pocztowy", "KOD_POCZTOWY", EditorFieldType.PostCode);
            AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.City);
            AddDataField("Województwo", "WOJEWODZTWO", new Wojewodztwa(), false);
            AddDataField("Telefon", "TELEFON");
            AddDataField("Faks", "FAX");
            AddDataField("E-mail", "EMAIL", EditorFieldType.Email);
        }
	}
}
