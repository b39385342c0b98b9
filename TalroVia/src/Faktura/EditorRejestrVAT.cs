/*
 * Edits a NAGLOWEK row's single VAT register date, with its NUMER as the description.
 */
using Galnevex.Library;

namespace TalroVia.Faktura {
  public class EditorRejestrVAT : Editor {
    public EditorRejestrVAT() {
      TableName = "NAGLOWEK";
      DescriptionColumnName = "NUMER";
      ImageFileName = "calendar.png";
    }

    public override void Create() {
      AddSection("Dane dokumentu");
      AddDataField("Data ujęcia w rejestrze VAT", "DATA_REJESTR", EditorFieldType.CalendarOnly);
    }
	}
}
