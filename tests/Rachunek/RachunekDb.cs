namespace Tests
{
    /// <summary>A Rachunek database on the MariaDB that scripts/mariadb.sh starts, with the program's schema.</summary>
    static class RachunekDb
    {
        /// <summary>An empty database with rachunek.sql loaded, and connection.xml beside the program pointing at it.</summary>
        public static void Prepare(string db)
        {
            MariaDb.Prepare(db, "TalroVia.Rachunek.WinForms/rachunek.sql");
        }

        /// <summary>
        /// A fresh database opened as FormMain opens it (driver, Connect, the user logged in
        /// automatically, company data filled in), without the main window.
        /// </summary>
        public static TalroVia.Rachunek.Rachunek Open(string db)
        {
            Prepare(db);
            return MariaDb.Open(() => new TalroVia.Rachunek.Rachunek());
        }
    }
}
