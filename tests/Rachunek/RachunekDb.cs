using System.Diagnostics;
using System.IO;
using System.Linq;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    /// <summary>A Rachunek database on the MariaDB that scripts/mariadb.sh starts, with the program's schema.</summary>
    static class RachunekDb
    {
        /// <summary>An empty database with rachunek.sql loaded, and connection.xml beside the program pointing at it.</summary>
        public static void Prepare(string db)
        {
            MariaDb.CloseProgramDataBase();
            MariaDb.Ensure(db, db, db);
            var tables = MariaDb.Scalar(db, db, db, "SELECT GROUP_CONCAT(TABLE_NAME) FROM information_schema.TABLES WHERE TABLE_SCHEMA = '" + db + "'");
            if (tables is string names)
                MariaDb.Command(db, db, db, "DROP TABLE " + string.Join(", ", names.Split(',').Select(n => "`" + n + "`")));
            var p = Process.Start(new ProcessStartInfo("sh", string.Format("-c \"mysql -h 127.0.0.1 -P 3306 -u {0} -p{0} {0} < 006_TalroViaRachunekWinForms/rachunek.sql\"", db))
            { WorkingDirectory = MariaDb.Root, UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            File.WriteAllText(Path.Combine(Utils.CurrentPath, "connection.xml"), string.Format(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ConnectionConfig>\n  <Method>Remote</Method>\n  <Remote>\n    <Server>127.0.0.1</Server>\n" +
                "    <Port>3306</Port>\n    <Database>{0}</Database>\n    <Uid>{0}</Uid>\n    <Pwd>{0}</Pwd>\n  </Remote>\n</ConnectionConfig>\n", db));
        }

        /// <summary>
        /// A fresh database opened as FormMain opens it (driver, Connect, the user logged in
        /// automatically, company data filled in), without the main window.
        /// </summary>
        public static TalroVia.Rachunek.Rachunek Open(string db)
        {
            Prepare(db);
            Galnevex.WinForms.FormController.Initialize();
            var main = new TalroVia.Rachunek.Rachunek();
            License.Initialize();
            DataBaseManager.DetectDataBaseEngine();
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open(DataBaseManager.SingleDataBaseName);
            main.Connect();
            Settings.WriteString("DaneFirmy", "NazwaFirmy", "Firma Testowa");
            Settings.WriteString("DaneFirmy", "NIP", "5260250274");
            Settings.WriteString("DaneFirmy", "Adres", "Prosta 1");
            Settings.WriteString("DaneFirmy", "Kod", "00-001");
            Settings.WriteString("DaneFirmy", "Miejscowosc", "Warszawa");
            return main;
        }
    }
}
