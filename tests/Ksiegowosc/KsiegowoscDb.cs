using System;
using System.IO;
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
        /// go through the one DataBase of the process. Returns its name.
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
            return db;
        }

        /// <summary>
        /// The accounting program (ProgramyKsiegowe: 1 Ksiega, 2 Ryczalt) laid out as
        /// scripts/ksiegowosc.sh lays it out beside the posting program's folder, its connection.xml
        /// naming the database db, and found there by the posting's Detekcja (the class
        /// TalroVia.Rachunek.Ksiegowanie or TalroVia.Faktura.Ksiegowanie) as the program's start
        /// runs it in its folder. Returns the posting's connection, or null when it has none.
        /// </summary>
        public static DataBaseDriver Posting(Type ksiegowanie, int program, string db)
        {
            string name = program == 1 ? "Ksiega" : "Ryczalt", root = Path.Combine(Path.GetTempPath(), "talrovia-books-" + db);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
            Directory.CreateDirectory(Path.Combine(root, "Program"));
            Directory.CreateDirectory(Path.Combine(root, name));
            // Stands for the program that the script builds there: the posting looks only for its file.
            File.WriteAllText(Path.Combine(root, name, name + ".exe"), "");
            File.WriteAllText(Path.Combine(root, name, "connection.xml"), MariaDb.ConnectionXml(db));
            ownFolder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Path.Combine(root, "Program"));
            ksiegowanie.GetMethod("Detekcja").Invoke(null, null);
            return (bool)ksiegowanie.GetProperty("JestPolaczenie").GetValue(null) ? (DataBaseDriver)Field(ksiegowanie, "ksiegowosc").GetValue(null) : null;
        }

        static string ownFolder;

        /// <summary>The posting's connection closed: the posting class has none again, the test runs in its own folder.</summary>
        public static void NoPosting(Type ksiegowanie)
        {
            ((DataBaseDriver)Field(ksiegowanie, "ksiegowosc").GetValue(null))?.Close();
            Field(ksiegowanie, "ksiegowosc").SetValue(null, null);
            Field(ksiegowanie, "jestPolaczenie").SetValue(null, false);
            if (ownFolder != null)
                Directory.SetCurrentDirectory(ownFolder);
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
