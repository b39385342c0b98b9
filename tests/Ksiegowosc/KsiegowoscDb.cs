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

        /// <summary>The database of connection.xml opened again, as the program's next start opens it.</summary>
        public static Ksiegowosc Connect(Aplikacja aplikacja = Aplikacja.Ksiega)
        {
            MariaDb.CloseProgramDataBase();
            Galnevex.WinForms.FormController.Initialize();
            var main = new Ksiegowosc(aplikacja);
            License.Initialize();
            DataBaseManager.DetectDataBaseEngine();
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open(DataBaseManager.SingleDataBaseName);
            main.Connect();
            MariaDb.CompanyData();
            return main;
        }
    }
}
