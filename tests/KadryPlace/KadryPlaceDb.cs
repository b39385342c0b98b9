using Galnevex.Library;

namespace Tests
{
    /// <summary>A KadryPlace database on the MariaDB that scripts/mariadb.sh starts, with the program's schema.</summary>
    static class KadryPlaceDb
    {
        /// <summary>
        /// A fresh database opened as FormMain opens it (driver, Connect, the user logged in
        /// automatically, company data filled in), without the main window.
        /// </summary>
        public static TalroVia.KadryPlace.KadryPlace Open(string db)
        {
            MariaDb.Prepare(db, "TalroVia.KadryPlace.WinForms/kadryplace.sql");
            return MariaDb.Open(() => new TalroVia.KadryPlace.KadryPlace());
        }

        /// <summary>A tax office, which an employee needs and the schema ships without.</summary>
        public static long UrzadSkarbowy() =>
            Utils.ToLong(DataBase.Insert("URZAD_SKARBOWY", r => { r["KOD"] = "1471"; r["NAZWA"] = "Urząd Skarbowy Warszawa-Śródmieście"; })["ID_URZAD_SKARBOWY"]);
    }
}
