using TalroVia.Faktura;

namespace Tests
{
    /// <summary>A Faktura database on the MariaDB that scripts/mariadb.sh starts, with the program's schema.</summary>
    static class FakturaDb
    {
        /// <summary>An empty database with faktura.sql loaded, and connection.xml beside the program pointing at it.</summary>
        public static void Prepare(string db)
        {
            MariaDb.Prepare(db, "TalroVia.Faktura.WinForms/faktura.sql");
        }

        /// <summary>
        /// A fresh database opened as FormMain opens it for the edition (driver, Connect, the user
        /// logged in automatically, company data filled in), without the main window.
        /// </summary>
        public static Faktura Open(string db, Aplikacja edition)
        {
            Prepare(db);
            return MariaDb.Open(() => new Faktura(edition));
        }
    }
}
