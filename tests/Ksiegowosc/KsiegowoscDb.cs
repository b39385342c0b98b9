using System;
using System.Reflection;
using Galnevex.Library;
using TalroVia.Ksiegowosc;

namespace Tests
{
    /// <summary>A Ksiegowosc database on the MariaDB that scripts/mariadb.sh starts; the program makes its schema.</summary>
    static class KsiegowoscDb
    {
        /// <summary>
        /// A new empty database opened as FormMain opens it (driver, Connect, the user logged in
        /// automatically, company data filled in), without the main window.
        /// </summary>
        public static Ksiegowosc Open(string db, Aplikacja aplikacja = Aplikacja.Ksiega)
        {
            MariaDb.Prepare(db, null);
            return Connect(aplikacja);
        }

        /// <summary>
        /// The accounting database that the posting of Rachunek and Faktura writes into (setting
        /// Ksiegowanie/BazaDanych): a new one started once by the Ksiegowosc program, with the
        /// accounting settings given ("Section.Key", value) and the months given (kind of
        /// Okresy, year, month) closed. Made before the posting program's database is opened: both
        /// go through the one DataBase of the process. Returns its connection string.
        /// </summary>
        public static string Make(string db, (string Path, string Value)[] settings, params (int Kind, int Year, int Month)[] closed)
        {
            Open(db);
            foreach (var setting in settings)
            {
                int dot = setting.Path.IndexOf('.');
                Settings.WriteString(setting.Path.Substring(0, dot), setting.Path.Substring(dot + 1), setting.Value);
            }
            foreach (var month in closed)
                new Okresy().ZmienStanMiesiaca(month.Kind, month.Year, month.Month, true);
            MariaDb.CloseProgramDataBase();
            return string.Format("Server=127.0.0.1;Port=3306;Database={0};Uid={0};Pwd={0}", db);
        }

        /// <summary>
        /// The accounting database of the connection string handed to a program's posting (the class
        /// TalroVia.Rachunek.Ksiegowanie or TalroVia.Faktura.Ksiegowanie) as its connection, with the
        /// settings Konfiguracja gives it for the accounting program (ProgramyKsiegowe): the code opens
        /// it itself only from an Access file found by Ksiegowanie.Detekcja. Returns the connection.
        /// </summary>
        public static DataBaseDriver Posting(Type ksiegowanie, int program, string connection)
        {
            Settings.WriteBool("Ksiegowanie", "Integracja", true);
            Settings.WriteInt("Ksiegowanie", "ProgramKsiegowy", program);
            Settings.WriteString("Ksiegowanie", "BazaDanych", connection);
            DataBaseDriver driver = new DataBaseProviderMySQL();
            driver.Open(connection);
            driver.CreateDataSet();
            Field(ksiegowanie, "ksiegowosc").SetValue(null, driver);
            Field(ksiegowanie, "jestPolaczenie").SetValue(null, true);
            return driver;
        }

        /// <summary>The posting's connection closed: the posting class has none again.</summary>
        public static void NoPosting(Type ksiegowanie)
        {
            ((DataBaseDriver)Field(ksiegowanie, "ksiegowosc").GetValue(null))?.Close();
            Field(ksiegowanie, "ksiegowosc").SetValue(null, null);
            Field(ksiegowanie, "jestPolaczenie").SetValue(null, false);
        }

        static FieldInfo Field(Type ksiegowanie, string name) => ksiegowanie.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>The lists of the books show the month (monthly VAT and book).</summary>
        public static void Month(int year, int month)
        {
            Settings.WriteInt("VAT", "RokMiesieczny", year);
            Settings.WriteInt("VAT", "OkresMiesieczny", month);
        }

        /// <summary>The database of connection.xml opened again, as the program's next start opens it.</summary>
        public static Ksiegowosc Connect(Aplikacja aplikacja = Aplikacja.Ksiega)
        {
            MariaDb.CloseProgramDataBase();
            return MariaDb.Open(() => new Ksiegowosc(aplikacja));
        }
    }
}
