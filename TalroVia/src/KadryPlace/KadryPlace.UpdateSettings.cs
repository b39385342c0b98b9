/*
 * Normalizes the stored mail and printer settings, then revisits every row of the _JPK_REGISTER
 * table, setting its submission purpose from the stored XML and linking it to an employee found by
 * PESEL.
 */
using System.Data;
using Galnevex.Library;
namespace TalroVia.KadryPlace
{
public partial class KadryPlace : Main{
    #region Aktualizacja()
    private static void AktualizujUstawieniaIRejestrJpk()
    { 
        if(Settings.ReadBool("Ogolne", "MailZewnetrzny", false))
        {
            Settings.SetDefault("Mail", "Way", 1);
        }
        else
        {
            Settings.SetDefault("Mail", "Way", 0);
        }
        string FontName = Settings.ReadString("Printer", "Font.Name", "");
        // Any name other than the three listed, including the empty default when the key is
        // absent, is replaced by Arial.
        if ((FontName != "Arial") && (FontName != "Courier New") && (FontName != "Times New Roman"))
        {
            Settings.WriteString("Printer", "Font.Name", "Arial");
        }        
        if(Settings.ReadBool("Printer", "Font.PrintBoldLine", false))
        {
            Settings.WriteInt("Printer", "Table.Boder", -1);
        }
        else
        {
            Settings.WriteInt("Printer", "Table.Boder", 1);
        }
        // A missing BackGround key is treated like a true one and gives -1.
        if(Settings.ReadBool("Printer", "Font.BackGround", false) || (!Settings.Exists("Printer", "Font.BackGround")))
        {
            Settings.WriteInt("Printer", "Table.Header", -1);
        }
        else
        {
            Settings.WriteInt("Printer", "Table.Header", 1);
        }
        DataTable jpkDocuments = DataBase.Select("*", "_JPK_REGISTER", "", "", "", 0, 0);
        foreach (DataRow jpkDocument in jpkDocuments.Rows)
        {
            jpkDocument.BeginEdit();
            // The test is > 0, so a marker at the very start of the text is not matched; rows with
            // neither marker keep their PURPOSE_SUBMITTING.
            if(jpkDocument["XML"].ToString().IndexOf("CelZlozenia>1<") > 0)
            {
                jpkDocument["PURPOSE_SUBMITTING"] = 1;
            } else if(jpkDocument["XML"].ToString().IndexOf("CelZlozenia>2<") > 0)
            {
                jpkDocument["PURPOSE_SUBMITTING"] = 2;
            }
            // Single quotes are doubled because the PESEL is concatenated into the SQL filter
            // below; a missing tag becomes an empty string.
            string pesel = (Utils.GetXMLTag(jpkDocument["XML"].ToString(), "PESEL", true) ?? "").Replace("'", "''");
            long target_id = Utils.ToLong(DataBase.SimpleSelect("ID_PRACOWNIK", "PRACOWNIK", "PESEL = '" + pesel + "'", "", ""));
            // Only a positive id overwrites ID_PRACOWNIK, so a row with no matching employee keeps
            // its previous value; each row is posted whether or not it changed.
            if (target_id > 0)
            {
                jpkDocument["ID_PRACOWNIK"] = target_id;
            }
            DataBase.Post(jpkDocument);
        }
    }
    #endregion
}
}
