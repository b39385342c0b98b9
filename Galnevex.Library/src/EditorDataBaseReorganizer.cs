/*
 * An editor with one numeric field, prefilled with the program's current version, and a button
 * that reorganizes the database starting from whatever version is entered.
 */
using System;

namespace Galnevex.Library
{
    /// <summary>
    /// Edytor do reorganizacji bazy danych
    /// </summary>
    public class EditorDataBaseReorganizer : Editor
    {
        public EditorDataBaseReorganizer()
        {
		Title = "Reorganizator";
            ImageFileName = "sql.png";
        }

        public override void Create()
        {
            base.Create();

            // Sekcja 1
            AddSection("Baza danych");
            AddDataField("Wersja", "VERSION", EditorFieldType.Numeric, false, 0, "", null);
            AddButton("Reorganizuj", "reorg.png", ExecuteClick);
        }

        public override void Open()
        {
            base.Open();

            // Uzupełnianie list rozwijalnych
            this["VERSION"].Value = Utils.Version;
        }

        // Wykonanie reorganizacji bazy danych
        private void ExecuteClick(object sender, EventArgs e)
        {
            try
            {
                // The reorganization runs in a single transaction. On success it is committed,
                // then the data set is rebuilt and settings are closed; any exception rolls
                // everything back and shows its message.
                DataBase.BeginTransaction();
                Main.Self.DataBaseReorganization(this["VERSION"].AsInt);
                DataBase.Commit();
                DataBase.CreateDataSet();
                Settings.Close();
                Controller.Information("Baza danych została zreorganizowana od wskazanej wersji.");
            }
            catch (Exception ex)
            {
                DataBase.Rollback();
                Controller.Error(ex.Message);
            }
        }
    }
}
