/*
 * Editor that loads an XML file's text into a new _JPK_REGISTER record and derives the form code,
 * document type and creation date from that XML before the record is stored.
 */
using Galnevex.Library;
using System.IO;

namespace TalroVia
{
  public class EditorDokumentElektronicznyImport : Editor
  {
    public EditorDokumentElektronicznyImport() : base()
    {
      TableName = "_JPK_REGISTER";
      ImageFileName = "deimport.png";      
      AddSection("Dane podstawowe");
      AddDataField("Plik XML", "XML", EditorFieldType.LargeTextImport, true);
    }

    protected override void SaveData()
    {
      // FORM_CODE must be set first because DOCUMENT_TYPE on the next line is computed from it.
      base["FORM_CODE"].Value = KodFormularza.ZwrocKodFormularza(Utils.GetXMLAttribute(base["XML"].AsString, "KodFormularza", "kodSystemowy"));
      base["DOCUMENT_TYPE"].Value = KodFormularza.TypDokumentu(base["FORM_CODE"].AsInt);            
      base["DATE_CREATE"].Value = Utils.ToDateString(Utils.GetXMLTag(base["XML"].AsString, "DataWytworzeniaJPK", true));
      base.SaveData();
      // The owning view is reopened after the base save and then pointed at the stored record's
      // ID__JPK_REGISTER.
      OwnerView.Open();
      OwnerView.Id = base["ID__JPK_REGISTER"].AsLong;
    }

    public override void LoadFromFile(string columnName, string fileName)
    {
      base["XML"].Value = File.ReadAllText(fileName);
    }
  }
}
