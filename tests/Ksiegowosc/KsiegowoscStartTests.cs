/*
 * Checks the program's start in two ways. One test opens a fresh database and seeds a ZUS month
 * and an open period. It then snapshots every column of the schema and the row counts of eight
 * tables, starts again with Connect, and asserts that nothing moved. The theory starts FormMain
 * once per variant through Start, which captures every dialog shown on the way. It checks the
 * title, the top menu and the visible book, then adds the messages from each menu entry to the
 * failures.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    public class KsiegowoscStartTests
    {
        /// <summary>
        /// One name serves as the database and as all three leading arguments of each MariaDb call
        /// below.
        /// </summary>
        const string Db = "ks_start";

        /// <summary>
        /// One string lists every column as "TABLE.COLUMN TYPE", ordered by table and position, so
        /// an added, dropped, retyped or moved column makes two snapshots differ.
        /// </summary>
        static string Schema() => (string)MariaDb.Scalar(Db, Db, Db,
            "SELECT GROUP_CONCAT(CONCAT(TABLE_NAME, '.', COLUMN_NAME, ' ', COLUMN_TYPE) ORDER BY TABLE_NAME, ORDINAL_POSITION) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = '" + Db + "'");

        /// <summary>
        /// The COUNT(*) of the eight tables, joined by commas in this fixed order; a row added or
        /// removed by a start step in any of them changes the string.
        /// </summary>
        static string Rows() => string.Join(",", new[] { "_USER", "KONTRAHENT_KATEGORIA", "KRAJ", "VATSPRZEDAZ_RODZAJ", "VATZAKUPY_RODZAJ", "_KSEF_DOCUMENT_TYPE", "ZUS", "OKRES" }
            .Select(t => MariaDb.Scalar(Db, Db, Db, "SELECT COUNT(*) FROM " + t)));

        [Fact]
        public void FirstStartMakesTheSchemaOfANewDatabaseAndTheSecondChangesNothing()
        {
            // The first start builds the schema and logs a user in, which the next line requires.
            KsiegowoscDb.Open(Db);
            Assert.True(UserContext.IsLogged);
            // Data of the jobs that the start's steps must leave as it is: a ZUS month and a period opened again.
            MariaDb.Command(Db, Db, Db, "INSERT INTO ZUS (ID_ZUS, ROK, MIESIAC, ZDROWOTNE) VALUES (1, 2025, 3, 100)");
            // ZAMKNIETY FALSE stores the period as open, so a step that closed or recreated
            // periods would show up below.
            MariaDb.Command(Db, Db, Db, "INSERT INTO OKRES (ID_OKRES, RODZAJ, ROK, MIESIAC, ZAMKNIETY) VALUES (1, 1, 2025, 3, FALSE)");
            // Snapshots are taken after the seeded rows, so they include them.
            string schema = Schema(), rows = Rows();
            // The second start runs over the same, already built database.
            KsiegowoscDb.Connect();
            Assert.Equal(schema, Schema());
            Assert.Equal(rows, Rows());
            Assert.Equal(2025, System.Convert.ToInt32(MariaDb.Scalar(Db, Db, Db, "SELECT ROK FROM ZUS")));
            // FALSE reads back as 0, so the reopened period stayed open.
            Assert.Equal(0, System.Convert.ToInt32(MariaDb.Scalar(Db, Db, Db, "SELECT ZAMKNIETY FROM OKRES")));
            MariaDb.CloseProgramDataBase();
        }
    
        /// <summary>The program started through FormMain on a new database, in the variant; the messages shown on the way.</summary>
        static FormMain Start(Aplikacja variant, string db, out List<string> messages)
        {
            // Prepares the named database, passing null as the second argument.
            MariaDb.Prepare(db, null);
            var main = new Ksiegowosc(variant);
            License.Initialize();
            // The message carries the temp path, where the trial state of this machine is kept.
            Assert.False(License.IsLocked, "The trial of this machine has run out (" + Utils.TempPath + ").");
            FormMain form = null;
            // FormMain is built inside Answer, so any dialog raised while it loads is answered OK
            // and its text lands in messages.
            messages = Dialogs.Answer(DialogResult.OK, () =>
            {
                form = new FormMain(main);
                form.Show();
                // Lets the shown form process its pending window messages before the checks run.
                Application.DoEvents();
            });
            return form;
        }

        [Theory]
        [InlineData(Aplikacja.Ksiega, "Księga")]
        [InlineData(Aplikacja.Ryczalt, "Ryczałt")]
        [InlineData(Aplikacja.MalaKsiegowosc, "Mała Księgowość")]
        [InlineData(Aplikacja.PelnaRachunkowosc, "Pełna Rachunkowość")]
        public void EachVariantStartsWithTheMenuAndTheBookAndEveryEntryOpens(Aplikacja variant, string subtitle)
        {
            // All four variants reuse the database "ks_menu".
            var form = Start(variant, "ks_menu", out var messages);
            // Messages from the start count as failures, so a dialog at start fails the variant.
            var failures = new List<string>(messages);
            try
            {
                Assert.Equal("Pakiet Przedsiębiorcy " + subtitle, form.Text);
                // The top menu is expected to be the same, in this order, for every variant.
                Assert.Equal("Księga|Ryczałt|Rejestry VAT|Kasa i bank|Kilometrówka|Dokumenty|Kontrahenci|Składniki majątku|KSeF|Podatki|Zestawienia|Słowniki|Konfiguracja",
                    string.Join("|", form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().Select(i => i.Text)));
                // Single fails unless exactly one FormBrowser is visible.
                Assert.Equal("Księga", All(form).OfType<FormBrowser>().Single(b => b.Visible).Browser.Title);
                failures.AddRange(KazdaPozycjaMenu(form));
                Assert.True(failures.Count == 0, string.Join("\n", failures));
            }
            finally
            {
                form.Close();
                form.Dispose();
                // The finally block removes the connection.xml in the program's path after every
                // variant, even when an assertion failed.
                File.Delete(Path.Combine(Utils.CurrentPath, "connection.xml"));
            }
        }
    }
}
