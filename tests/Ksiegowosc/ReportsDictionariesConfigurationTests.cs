/*
 * Exercises three areas of the accounting program on one database. Book entries saved through
 * EditorKsiega feed the reports, every one of which is opened. The monthly income report is then
 * checked against a worked sum. Each dictionary under "Słowniki" is driven through its own view
 * and editor, created by reflection, to insert, change and delete a row from the Rows table. The
 * configuration window is shown to change how new entries get their date, and the date a fresh
 * entry receives is compared before and after.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: the reports (Zestawienia), the dictionaries under
    /// "Słowniki" and the configuration.
    /// </summary>
    public class ReportsDictionariesConfigurationTests
    {
        const string Db = "ks_q9";

        /// <summary>A book entry of the kind (1 income, 2 costs) saved through the book's editor.</summary>
        static long Entry(int kind, DateTime date, string number, string column, decimal amount)
        {
            // The choice has to be created and its Id set before Insert, so the new entry starts
            // as income (1) or costs (2).
            var editor = new EditorKsiega();
            editor.CreateChoice();
            editor.Choice.Id = kind;
            editor.Insert();
            // The amount goes into the named column, "SPRZEDAZ" for income or "ZAKUP" for costs in
            // the callers.
            Wpisz(editor, ("DATA", date), ("DATA_UJECIA", date), ("NUMER", number), ("FIRMA", "Anna Nowak"), ("ADRES", "Radom"), ("OPIS", "Usługa"), (column, amount));
            editor.Commit();
            // Id holds the saved row's key after Commit.
            return editor.Id;
        }

        [Fact]
        public void ReportsOfTheBookSumTheChosenPeriodAndEveryReportRuns()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                Entry(1, new DateTime(2025, 3, 10), "FV 1/2025", "SPRZEDAZ", 1000m);
                Entry(2, new DateTime(2025, 3, 12), "FZ 7/2025", "ZAKUP", 300m);
                Entry(1, new DateTime(2025, 4, 2), "FV 2/2025", "SPRZEDAZ", 50m);
                // Only March 2025 is reported, so the April entry must stay out of every sum.
                var reports = new ReportsKsiegowosc { BeginDate = new DateTime(2025, 3, 1), EndDate = new DateTime(2025, 3, 31) };
                var failures = new List<string>();
                // Every report in ReportsList is opened in turn; a dialog from any of them is
                // recorded with the report's name in front.
                for (int index = 0; index < reports.ReportsList.Length; index++)
                {
                    reports.CurrentReportIndex = index;
                    // AddRange enumerates the Select at once, so the prefix uses the current index
                    // and the current report.
                    failures.AddRange(Dialogs.Answer(DialogResult.OK, () => reports.Open()).Select(m => reports.ReportsList[index] + ": " + m));
                }
                Assert.Empty(failures);

                // The report is found by its displayed name; IndexOf gives -1 if no report has
                // that name.
                reports.CurrentReportIndex = reports.ReportsList.Select(r => r.ToString()).ToList().IndexOf("Dochód według miesięcy");
                reports.Open();
                // One March row is expected, 1000 income less 300 costs giving 700,00; the April
                // sale of 50 lies outside the range, so no second month appears.
                Assert.Equal(new[] { "202503 700,00" }, reports.Report.DataTable.Rows.Cast<DataRow>().Select(r => r[0] + " " + Utils.ToCurrencyString(r[1], 2)));
                Assert.Equal(700m, reports.Sum);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>Per dictionary table: the fields a new row gets, and the field changed afterwards.</summary>
        static readonly Dictionary<string, ((string Column, object Value)[] Values, string Column, object Changed)> Rows = new Dictionary<string, ((string, object)[], string, object)>
        {
            // Keys must equal each dictionary view's TableName. Values fill the new row, and
            // Column names the field later set to Changed. Column must appear once in Values,
            // because the test reads its inserted value with Single.
            ["WLASCICIEL"] = (new (string, object)[] { ("NAZWISKOIMIE", "Kowalski Jan"), ("DATA_URODZENIA", new DateTime(1980, 5, 1)), ("ADRES", "Prosta 1"), ("KOD", "00-001"), ("MIEJSCOWOSC", "Warszawa"), ("UDZIALY", 100m) }, "ADRES", "Prosta 2"),
            ["KONTRAHENT_KATEGORIA"] = (new (string, object)[] { ("IDENTYFIKATOR", "Dostawcy") }, "IDENTYFIKATOR", "Dostawcy krajowi"),
            ["KARTOTEKA"] = (new (string, object)[] { ("IDENTYFIKATOR", "PAP"), ("NAZWA", "Papier biurowy"), ("CENA", 12.5m), ("JM", "ryza") }, "NAZWA", "Papier ksero"),
            ["ZDARZENIE"] = (new (string, object)[] { ("OPIS", "Sprzedaż usług"), ("DLAPRZYCHODU", true) }, "OPIS", "Sprzedaż towarów"),
            ["UWAGA"] = (new (string, object)[] { ("TRESC", "Zapłacono gotówką"), ("DLAPRZYCHODU", true) }, "TRESC", "Zapłacono kartą"),
            ["VATSPRZEDAZ_RODZAJ"] = (new (string, object)[] { ("IDENTYFIKATOR", "Faktura WDT"), ("WIDOCZNY", true) }, "IDENTYFIKATOR", "WDT"),
            ["VATZAKUPY_RODZAJ"] = (new (string, object)[] { ("IDENTYFIKATOR", "Import usług"), ("WIDOCZNY", true) }, "IDENTYFIKATOR", "Import"),
            ["STAWKA_VAT"] = (new (string, object)[] { ("IDENTYFIKATOR", "19%"), ("STAWKA", 19m), ("KRAJ", "Niemcy"), ("AKTYWNA", true) }, "KRAJ", "DE"),
            ["POJAZD"] = (new (string, object)[] { ("IDENTYFIKATOR", "Auto"), ("MARKA", "Skoda"), ("REJESTRACJA", "WA 12345"), ("POJEMNOSC", 1400) }, "REJESTRACJA", "WA 54321"),
            ["TRASA"] = (new (string, object)[] { ("IDENTYFIKATOR", "Klient"), ("TRASA", "Warszawa - Radom"), ("CEL", "Spotkanie"), ("DROGA", 100m) }, "CEL", "Dostawa"),
            ["KILOMETROWKA_KOSZTY_OPIS"] = (new (string, object)[] { ("OPIS", "Paliwo") }, "OPIS", "Olej"),
            ["URZAD_SKARBOWY"] = (new (string, object)[] { ("NAZWA", "Urząd Skarbowy Warszawa-Bielany"), ("KOD", "1436") }, "NAZWA", "US Warszawa-Bielany"),
            ["KST"] = (new (string, object)[] { ("KOD", 491), ("NAZWA", "Zespoły komputerowe"), ("STAWKA", 30m) }, "NAZWA", "Komputery"),
            ["KRAJ"] = (new (string, object)[] { ("NAZWA", "Niemcy"), ("SKROT", "DE"), ("KRAJ_UE", true) }, "NAZWA", "Republika Federalna Niemiec"),
        };

        [Fact]
        public void EveryDictionaryTakesChangesAndDeletesARow()
        {
            var main = KsiegowoscDb.Open(Db);
            try
            {
                // Turns an indexed Options collection into a sequence, so LINQ can search it.
                IEnumerable<Option> Lista(Options options) => Enumerable.Range(0, options.Count).Select(i => options[i]);
                // The "Słowniki" option's children that carry a Type; children without one are
                // skipped.
                var slowniki = Lista(Lista(main.Options).Single(o => o.Caption == "Słowniki").Options).Where(o => o.Type != null).ToList();
                // 14 must match the entries of Rows; a dictionary missing from Rows would throw at
                // the lookup below.
                Assert.Equal(14, slowniki.Count);
                foreach (Option option in slowniki)
                {
                    // The view is built from the option's Type by its parameterless constructor,
                    // the same way its editor is built below.
                    var view = (Galnevex.Library.View)Activator.CreateInstance(option.Type);
                    var row = Rows[view.TableName];
                    // The identity column of the table starts the filter, and the row's id is
                    // appended in each query.
                    string where = DataFunctions.Identity(view.TableName) + " = ";

                    var editor = (Editor)Activator.CreateInstance(view.Editor);
                    editor.Insert();
                    Wpisz(editor, row.Values);
                    editor.Commit();
                    long id = editor.Id;
                    // The inserted value is read back from the database, not from the editor.
                    Assert.Equal(row.Values.Single(v => v.Column == row.Column).Value, DataBase.SimpleSelect(row.Column, view.TableName, where + id));

                    // A fresh editor instance is used for the update, so nothing is carried over
                    // from the insert.
                    editor = (Editor)Activator.CreateInstance(view.Editor);
                    editor.Update(id);
                    Wpisz(editor, (row.Column, row.Changed));
                    editor.Commit();
                    Assert.Equal(row.Changed, DataBase.SimpleSelect(row.Column, view.TableName, where + id));

                    // The view is opened before its Id is set, so Delete acts on that row; Answer
                    // confirms with OK, and no message may appear.
                    view.Open();
                    view.Id = id;
                    Assert.Empty(Dialogs.Answer(DialogResult.OK, () => view.Delete()));
                    // The caption names the dictionary whose row survived the delete.
                    Assert.True(DataFunctions.Count(view.TableName, where + id) == 0, option.Caption);
                }
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TheDefaultDateChosenInTheConfigurationIsTheNewEntrysDate()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                // The book shows March 2025.
                KsiegowoscDb.Month(2025, 3);
                // Inserts an income entry, reads the date it was given, and rolls back so nothing
                // is saved and each call starts alike.
                DateTime NewEntryDate()
                {
                    var entry = new EditorKsiega();
                    entry.CreateChoice();
                    entry.Choice.Id = 1;
                    entry.Insert();
                    DateTime date = entry["DATA"].AsDateTime;
                    entry.Rollback();
                    return date;
                }
                // By default a new entry gets the first day of the month the book shows.
                Assert.Equal(new DateTime(2025, 3, 1), NewEntryDate());

                var configuration = new ConfigurationKsiegowosc();
                // The configuration is opened for update and the option changed in its window; any
                // message shown fails the test.
                Assert.Empty(Formularz(() => Controller.Update(configuration, 0), () => configuration["Preferencje.PodpowiadajDaty"].Value = SposobPodpowiadaniaDat.OstatniDzien));
                // The choice is stored under Preferencje/PodpowiadajDaty, which the next entry
                // reads.
                Assert.Equal(SposobPodpowiadaniaDat.OstatniDzien, Settings.ReadInt("Preferencje", "PodpowiadajDaty", 0));
                // With the last-day option, the same month gives 31 March.
                Assert.Equal(new DateTime(2025, 3, 31), NewEntryDate());
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
