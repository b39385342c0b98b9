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
            Settings.Close();
            DataBase.Close();
            return string.Format("Server=127.0.0.1;Port=3306;Database={0};Uid={0};Pwd={0}", db);
        }

        /// <summary>The database of connection.xml opened again, as the program's next start opens it.</summary>
        public static Ksiegowosc Connect(Aplikacja aplikacja = Aplikacja.Ksiega)
        {
            MariaDb.CloseProgramDataBase();
            return MariaDb.Open(() => new Ksiegowosc(aplikacja));
        }
    }
}
