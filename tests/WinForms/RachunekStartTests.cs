/*
 * Starts the bill program for its first run on a freshly prepared MariaDB database and checks what
 * the user sees. While `FormMain` is created and shown inside `Dialogs.Answer`, a Windows Forms
 * timer fills and saves the company-data editor that the first start opens. The test then checks
 * that the window stayed silent, that the company name was saved, and the window title, the top
 * menu, the dictionary submenu and the open document browser. The connection file is deleted at
 * the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>The Rachunek program started through FormMain on the MariaDB that scripts/mariadb.sh starts.</summary>
    public class RachunekStartTests
    {
        /// <summary>
        /// Name of the database that `RachunekDb.Prepare` sets up for this test.
        /// </summary>
        const string Db = "tests_rachunek";

        /// <summary>Fills in and saves the company-data window of the first start when it is open.</summary>
        static void FillCompanyData(ref string shown)
        {
            // The first visible editor is taken to be the company-data window; returns at once
            // when none is open yet.
            var form = Application.OpenForms.OfType<FormEditor>().FirstOrDefault(f => f.Visible);
            if (form == null || shown != null)
                return;
            // Recording the type name both guards against filling twice and lets the test check
            // which editor appeared.
            shown = form.GetType().FullName;
            form.Editor["DaneFirmy.NazwaFirmy"].Value = "Firma Testowa";
            form.Editor["DaneFirmy.Adres"].Value = "Prosta 1";
            form.Editor["DaneFirmy.Kod"].Value = "00-001";
            form.Editor["DaneFirmy.Miejscowosc"].Value = "Warszawa";
            // Saves by clicking the editor's own confirm button, found among all its child
            // controls by `ButtonText`.
            All(form).OfType<Button>().First(b => b.Text == form.Editor.ButtonText).PerformClick();
        }

        [Fact]
        public void FirstStartAsksForTheCompanyDataAndBuildsTheMenu()
        {
            RachunekDb.Prepare(Db);
            var main = new TalroVia.Rachunek.Rachunek();
            License.Initialize();
            // An expired trial would block the start, so the temp path that holds its state is
            // shown on failure.
            Assert.False(License.IsLocked, "The trial of this machine has run out (" + Utils.TempPath + ").");
            // The program's forms (FormEditorDaneFirmy, FormBrowserDokumenty) are found in its loaded assembly.
            Assert.NotNull(typeof(TalroVia.Rachunek.WinForms.FormEditorDaneFirmy).Assembly);

            string shown = null;
            FormMain form = null;
            // A Windows Forms timer ticks on the UI thread whenever messages are pumped, so it can
            // reach the editor while the start code waits on it.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) => FillCompanyData(ref shown);
            timer.Start();
            // Message boxes raised during start are answered OK and their texts collected; none
            // are expected.
            var errors = Dialogs.Answer(DialogResult.OK, () =>
            {
                form = new FormMain(main);
                form.Show();
                Application.DoEvents();
            });
            timer.Stop();
            try
            {
                Assert.Empty(errors);
                Assert.Equal("TalroVia.Rachunek.WinForms.FormEditorDaneFirmy", shown);
                Assert.Equal("Firma Testowa", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
                Assert.Equal("Pakiet Przedsiębiorcy Rachunek", form.Text);
                var items = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().ToList();
                Assert.Equal(new[] { "Dokumenty", "KSeF", "Należności", "Kontrahenci", "Towary i usługi", "Zestawienia", "Słowniki", "Konfiguracja" }, items.Select(i => i.Text));
                // Index 6 is the seventh top item, the dictionary menu, expected to hold 11 items
                // and 2 separators.
                var slowniki = items[6].DropDownItems;
                Assert.Equal(11, slowniki.OfType<ToolStripMenuItem>().Count());
                Assert.Equal(2, slowniki.OfType<ToolStripSeparator>().Count());
                var browser = All(form).OfType<FormBrowser>().Single();
                Assert.Equal("TalroVia.Rachunek.WinForms.FormBrowserDokumenty", browser.GetType().FullName);
                Assert.True(browser.Visible);
            }
            finally
            {
                form.Close();
                form.Dispose();
                // Removed so the next run does not find this run's connection file in the program
                // folder.
                File.Delete(Path.Combine(Utils.CurrentPath, "connection.xml"));
            }
        }
    }
}
