/*
 * Main window of the accounting program. The constructor stores the chosen variant in a static
 * field and sets the window texts and the trial length. Create registers four register browsers.
 * DataBaseReorganization upgrades the schema, settings and stored JPK data in a fixed order, all
 * behind one settings flag.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Data;

namespace TalroVia.Ksiega
{
    /// <summary>
    /// Main window; the subtitle follows the chosen application variant, and unknown variants show
    /// "Pełna Rachunkowość".
    /// </summary>
    public class Ksiegowosc : Main
    {
        /// <summary>
        /// Public and static, so every Ksiegowosc instance shares one value, and each new instance
        /// overwrites the variant stored by the one before.
        /// </summary>
        public static Aplikacja aplikacja;

        public Ksiegowosc(Aplikacja aplikacja)
        {
            Ksiegowosc.aplikacja = aplikacja;
            Title = "Pakiet Przedsiębiorcy";
            // InterfaceKsiegowy has the same value as Ksiega, so both show "Księga".
            // PelnaRachunkowosc and any value outside the enum reach the last else.
            if (aplikacja == Aplikacja.InterfaceKsiegowy)
                Subtitle = "Księga";
            else
                if (aplikacja == Aplikacja.Ryczalt)
                Subtitle = "Ryczałt";
            else
                if (aplikacja == Aplikacja.MalaKsiegowosc)
                Subtitle = "Mała Księgowość";
            else
                Subtitle = "Pełna Rachunkowość";

            License.TrialDays = 30;
        }

        private void CreateFaktura()
        {
        }
        private void CreateSprzedazMagazyn()
        {
        }
        protected override void Create()
        {
            // Only the Księga window gets the extra true argument. The two VAT windows use the
            // Ryczałt icon.
            AddWindow(typeof(BrowserKsiega),"Księga", "ksiega.png", true);
            AddWindow(typeof(BrowserRyczalt), "Ryczałt", "ryczalt.png");
            AddWindow(typeof(BrowserVATSprzedaz), "VAT sprzedaż", "ryczalt.png");
            AddWindow(typeof(BrowserVATZakupy), "VAT zakupy", "ryczalt.png");
        }
        protected override void AddRelations()
        {
        }

        /// <summary>
        /// Upgrade steps run once per new version; the flag written at the end stops them running
        /// again.
        /// </summary>
        public override void DataBaseReorganization()
        {
            if (!Settings.ReadBool("Program", "NewVersion"))
            {
                // Widens PATH in _SETTING to 96 characters before the new tables are created. Each
                // of the four new tables has an integer key named ID_ plus its own table name.
                Reorganization("ALTER TABLE _SETTING ALTER PATH VARCHAR(96)");
                Reorganization("CREATE TABLE _REMINDER (ID__REMINDER INTEGER, DATE_START DATETIME, DESCRIPTION MEMO, ENABLED YESNO, PRIMARY KEY(ID__REMINDER))");
                Reorganization("CREATE TABLE _VIEW(ID__VIEW INTEGER, PATH VARCHAR(250), ID__VIEW_COLUMN_SORT INTEGER, SORT_DESCENDING INTEGER, TYPE INTEGER, HEIGHT FLOAT, PRIMARY KEY(ID__VIEW))");
                Reorganization("CREATE TABLE _VIEW_COLUMN (ID__VIEW_COLUMN INTEGER, ID__VIEW INTEGER, COLUMN_NAME VARCHAR(64), CAPTION VARCHAR(64), WIDTH FLOAT, DISPLAY_INDEX INTEGER, VISIBLE INTEGER, PRIMARY KEY(ID__VIEW_COLUMN))");
                Reorganization("CREATE TABLE _ATTACHMENT (ID__ATTACHMENT INTEGER, ID_KEY INTEGER, TABLE_NAME VARCHAR(32), FILENAME VARCHAR(255), TYPE VARCHAR(3), DESCRIPTION VARCHAR(100), DATETIME_CREATE DATETIME, DATA OLEOBJECT, PRIMARY KEY(ID__ATTACHMENT))");
                Reorganization(delegate
                {
                    // Runs after the schema statements above, so the data set is built once the
                    // new tables exist.
                    DataBase.CreateDataSet();
                    Settings.Close();
                });
                // Maps old mail and printer settings onto the new keys; a missing background
                // setting counts as enabled.
                Reorganization(delegate
                {
                    if (Settings.ReadBool("Ogolne", "MailZewnetrzny"))
                        Settings.SetDefault("Mail", "Way", 1);
                    else
                        Settings.SetDefault("Mail", "Way", 0);
                    // Any font name other than the three listed is replaced with Arial.
                    string FontName = Settings.ReadString("Printer", "Font.Name");
                    if (FontName != "Arial" && FontName != "Courier New" && FontName != "Times New Roman")
                        Settings.WriteString("Printer", "Font.Name", "Arial");
                    // Each old boolean becomes -1 when true and 1 when false. For example, bold
                    // lines on gives Table.Boder -1.
                    if (Settings.ReadBool("Printer", "Font.PrintBoldLine"))
                        Settings.WriteInt("Printer", "Table.Boder", -1);
                    else
                        Settings.WriteInt("Printer", "Table.Boder", 1);
                    if (Settings.ReadBool("Printer", "Font.BackGround") || !Settings.Exists("Printer", "Font.BackGround"))
                        Settings.WriteInt("Printer", "Table.Header", -1);
                    else
                        Settings.WriteInt("Printer", "Table.Header", 1);
                });
                Reorganization(delegate
                {
                    // Uzupełnienie pola Cel złożenia
                    foreach (DataRow drJpkRegister in DataBase.Select("*", "_JPK_REGISTER").Rows)
                    {
                        // Every row of _JPK_REGISTER is opened for editing and posted, including
                        // rows whose XML matches neither purpose pattern.
                        drJpkRegister.BeginEdit();
                        // The purpose is read from the stored XML text; documents matching neither
                        // 1 nor 2 keep their current value.
                        if (drJpkRegister["XML"].ToString().IndexOf("CelZlozenia>1<") > 0)
                            drJpkRegister["PURPOSE_SUBMITTING"] = 1;
                        else
                            if (drJpkRegister["XML"].ToString().IndexOf("CelZlozenia>2<") > 0)
                            drJpkRegister["PURPOSE_SUBMITTING"] = 2;
                        DataBase.Post(drJpkRegister);
                    }
                });
                // Written last, so if an earlier step throws, the whole sequence runs again next
                // start.
                Settings.WriteBool("Program", "NewVersion", true);
            }
        }
    }
}
