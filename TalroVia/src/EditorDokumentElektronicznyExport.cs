/*
 * Editor over the _JPK_REGISTER record that asks for a target file name and, on save, writes the
 * record's XML column to that file.
 */
using Galnevex.Library;
using System.IO;

namespace TalroVia
{
  public class EditorDokumentElektronicznyExport : Editor
  {
    public EditorDokumentElektronicznyExport() : base()
    {
      TableName = "_JPK_REGISTER";
      Title = null;      
      ImageFileName = "deexport.png";      
      AddSection("Dane podstawowe");      
      AddDataField("Plik XML", "PLIK", EditorFieldType.SaveFile);      
    }

    public override void SaveToFile(string columnName, string fileName)
    {
      // Only an exact ".xml" ending is accepted, so "deklaracja" becomes "deklaracja.xml".
      if(Path.GetExtension(fileName) != ".xml")
        fileName += ".xml";
      base["PLIK"].Value = fileName;
    }
    
    protected override void SaveData()
    {
      // With no file chosen, the save writes nothing.
      if(base["PLIK"].AsString.Length > 0)
        File.WriteAllText(base["PLIK"].AsString, base["XML"].AsString);
    }
  }
}
