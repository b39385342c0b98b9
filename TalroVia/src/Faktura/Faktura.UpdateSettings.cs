/*
 * Keeps stored settings and data in step. UtworzZbiorDanych creates the data set through DataBase
 * and then closes Settings. UaktualnijUstawienia derives mail, print and printer values from other
 * keys, copies logo and stamp text from the _BUFFER table into Store, and can copy KONTO into
 * KONTO_INDYWIDUALNE. UaktualnijRejestrJpk sets PURPOSE_SUBMITTING on each _JPK_REGISTER row from
 * that row's XML and posts it back.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Data;
using System.Text;
using System.Xml.Serialization;
using System.Linq;

namespace TalroVia.Faktura
{
    public partial class Faktura : Galnevex.Library.Main
    {
        private static void UtworzZbiorDanych()
        {
            DataBase.CreateDataSet();

            Settings.Close();
        }

        private static void UaktualnijUstawienia()
        {
            if (Settings.ReadBool("Ogolne", "MailZewnetrzny", false))
            {
                // Way is 1 when the external mail flag is on and 0 otherwise, and it is passed to
                // SetDefault rather than to WriteInt.
                Settings.SetDefault("Mail", "Way", 1);
            }
            else
            {
                Settings.SetDefault("Mail", "Way", 0);
            }

            if (Settings.ReadBool("Wydruk", "DrukujMiesiac", false))
            {
                Settings.WriteInt("Wydruk", "DrukujDataSprzedazy", 2);
            }

            string font = Settings.ReadString("Printer", "Font.Name", "");            

            // Any other name, including the empty default when the key is missing, is replaced by
            // Arial.
            if (font != "Arial" && font != "Courier New" && font != "Times New Roman")
            {
                Settings.WriteString("Printer", "Font.Name", "Arial");
            }

            // A null result leaves the stored logo unchanged; otherwise the text is stored as
            // UTF-16 bytes (Encoding.Unicode), two bytes per character.
            object content = DataBase.SimpleSelect("CONTENT", "_BUFFER", "NAME = 'WYDRUK_LOGO'");

            if (content != null)
            {
                Store.WriteBytes("Wydruk.Logo", Encoding.Unicode.GetBytes(content.ToString()));
            }

            content = DataBase.SimpleSelect("CONTENT", "_BUFFER", "NAME = 'WYDRUK_PIECZEC'");

            if (content != null)
            {
                Store.WriteBytes("Wydruk.Pieczec", Encoding.Unicode.GetBytes(content.ToString()));
            }

            if (Settings.ReadBool("Printer", "Font.PrintBoldLine", false))
            {
                Settings.WriteInt("Printer", "Table.Boder", -1);
            }
            else
            {
                Settings.WriteInt("Printer", "Table.Boder", 1);
            }

            // A missing Font.BackGround key is treated like true, so Table.Header is 1 only when
            // the key exists and is false.
            if (Settings.ReadBool("Printer", "Font.BackGround", false) || (Settings.Exists("Printer", "Font.BackGround") == false))
            {
                Settings.WriteInt("Printer", "Table.Header", -1);
            }
            else
            {
                Settings.WriteInt("Printer", "Table.Header", 1);
            }

            if (Settings.ReadBool("Kontrahenta", "UzyjKontaKontrahenta", false))
            {
                // There is no WHERE clause, so every KONTRAHENT row is updated.
                DataBase.Command("UPDATE KONTRAHENT SET KONTO_INDYWIDUALNE = KONTO");
            }
        }

        private static void UaktualnijRejestrJpk()
        {
            DataTable jpk = DataBase.Select("*", "_JPK_REGISTER");

            foreach (DataRow row in jpk.Rows)
            {
                row.BeginEdit();

                // IndexOf must return more than 0, so a match at position 0 is not counted. A row
                // that matches neither value keeps its PURPOSE_SUBMITTING, but it is still posted.
                if (row["XML"].ToString().IndexOf("CelZlozenia>1<") > 0)
                {
                    row["PURPOSE_SUBMITTING"] = 1;
                }
                else if (row["XML"].ToString().IndexOf("CelZlozenia>2<") > 0)
                {
                    row["PURPOSE_SUBMITTING"] = 2;
                }

                DataBase.Post(row);
            }
        }
    }
}
