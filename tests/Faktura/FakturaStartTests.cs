/*
 * Starts the Faktura program on a freshly prepared MariaDB database and checks its first start,
 * its menus and two of its update steps. Start builds FormMain inside Dialogs.Answer, which
 * answers every message box with OK and returns the messages shown as errors. Meanwhile a timer
 * fills in and saves the company-data window that the first start opens. Each Start is paired with
 * Stop in a finally block, so the next test begins with no open window and no connection.xml. The
 * update tests open the database through FakturaDb.Open without a main window, call private
 * Faktura steps by reflection, and close Settings and DataBase themselves.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>The Faktura program started through FormMain, in each edition, on the MariaDB that scripts/mariadb.sh starts.</summary>
    public class FakturaStartTests
    {
        /// <summary>Fills in and saves the company-data window of the first start when it is open.</summary>
        static void FillCompanyData(ref string shown)
        {
            var form = Application.OpenForms.OfType<FormEditor>().FirstOrDefault(f => f.Visible);
            // The window is filled only once: after the first fill, shown is set, so later ticks
            // do nothing even if the window is still open.
            if (form == null || shown != null)
                return;
            shown = form.GetType().FullName;
            form.Editor["DaneFirmy.NazwaFirmy"].Value = "Firma Testowa";
            form.Editor["DaneFirmy.Adres"].Value = "Prosta 1";
            form.Editor["DaneFirmy.Kod"].Value = "00-001";
            form.Editor["DaneFirmy.Miejscowosc"].Value = "Warszawa";
            // The button whose text matches the editor's ButtonText is the one that saves, which
            // lets the start continue.
            All(form).OfType<Button>().First(b => b.Text == form.Editor.ButtonText).PerformClick();
        }

        /// <summary>Starts the program on a fresh database; the first start asks for the company data.</summary>
        static FormMain Start(Aplikacja edition, string db, out List<string> errors, out string shown)
        {
            FakturaDb.Prepare(db);
            var main = new Faktura(edition);
            License.Initialize();
            // A locked trial would stop the start, so the test fails early and names the folder
            // that holds the trial data.
            Assert.False(License.IsLocked, "The trial of this machine has run out (" + Utils.TempPath + ").");
            // The program's forms (FormEditorDaneFirmy, FormBrowserDokumenty ...) are found in its loaded assembly.
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorDaneFirmy).Assembly);

            string filled = null;
            FormMain form = null;
            // A WinForms timer ticks on the UI thread's message loop, so it can reach the
            // company-data window while FormMain's start is still under way.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) => FillCompanyData(ref filled);
            timer.Start();
            errors = Dialogs.Answer(DialogResult.OK, () =>
            {
                form = new FormMain(main);
                form.Show();
                Application.DoEvents();
            });
            // The timer is stopped before returning so it cannot tick during the test's
            // assertions.
            timer.Stop();
            shown = filled;
            return form;
        }

        static void Stop(FormMain form)
        {
            form.Close();
            form.Dispose();
            // connection.xml is written beside the program when the database is prepared; deleting
            // it leaves nothing behind for the next test.
            File.Delete(Path.Combine(Utils.CurrentPath, "connection.xml"));
        }

        [Theory]
        [InlineData(Aplikacja.FakturaVAT, "Faktura VAT", "Rejestr faktur|Należności|Kontrahenci|Towary i usługi|Rejestr VAT|KSeF|JPK|Zestawienia|Słowniki|Konfiguracja")]
        [InlineData(Aplikacja.SprzedazMagazyn, "Sprzedaż i magazyn", "Dokumenty|Allegro|Rozrachunki|Kontrahenci|Towary i usługi|Inwentaryzacja|Rejestry VAT|KSeF|JPK|Zestawienia|Słowniki|Konfiguracja")]
        public void FirstStartAsksForTheCompanyDataAndBuildsTheEditionsMenu(Aplikacja edition, string subtitle, string menu)
        {
            var form = Start(edition, "tests_faktura_start", out var errors, out var shown);
            try
            {
                Assert.Empty(errors);
                Assert.Equal("TalroVia.Faktura.WinForms.FormEditorDaneFirmy", shown);
                Assert.Equal("Firma Testowa", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
                Assert.Equal("Pakiet Przedsiębiorcy " + subtitle, form.Text);
                var items = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().ToList();
                // The order of the top-level menu items is compared as well as their captions.
                Assert.Equal(menu.Split('|'), items.Select(i => i.Text));
                var slowniki = items.Single(i => i.Text == "Słowniki").DropDownItems;
                // Both editions expect the same Słowniki drop-down: 14 items split by 3
                // separators.
                Assert.Equal(14, slowniki.OfType<ToolStripMenuItem>().Count());
                Assert.Equal(3, slowniki.OfType<ToolStripSeparator>().Count());
                var browser = All(form).OfType<FormBrowser>().Single();
                Assert.Equal("TalroVia.Faktura.WinForms.FormBrowserDokumenty", browser.GetType().FullName);
                Assert.True(browser.Visible);
            }
            finally
            {
                Stop(form);
            }
        }

        [Theory]
        [InlineData(Aplikacja.FakturaVAT)]
        [InlineData(Aplikacja.SprzedazMagazyn)]
        public void EveryMenuEntryOpensItsWindowWithoutAnError(Aplikacja edition)
        {
            var form = Start(edition, "tests_faktura_menu", out var errors, out var shown);
            try
            {
                Assert.Empty(errors);
                var failures = KazdaPozycjaMenu(form);
                // The assertion message lists each failure on its own line.
                Assert.True(failures.Count == 0, string.Join("\n", failures));
            }
            finally
            {
                Stop(form);
            }
        }

        /// <summary>A data repair step of the program's updates (Faktura.Reorganization.cs) run on the open database.</summary>
        static void Krok(Faktura main, string krok) =>
            typeof(Faktura).GetMethod(krok, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, null);

        [Fact]
        public void TheUpdateCopiesEachItemsLastSaleAndPurchaseDateUnderPolishDates()
        {
            var kultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("pl-PL");
            var main = FakturaDb.Open("tests_faktura_update", Aplikacja.SprzedazMagazyn);
            try
            {
                // Item 1 sold on 5 March and bought on 10 February; item 2 has a line whose document is gone.
                DataBase.Command("INSERT INTO KARTOTEKA (ID_KARTOTEKA, NAZWA) VALUES (1, 'Towar'), (2, 'Usługa')");
                DataBase.Command("INSERT INTO NAGLOWEK (ID_NAGLOWEK, DATA_SPRZEDAZY) VALUES (1, '2026-03-05 10:00:00'), (2, '2026-02-10 00:00:00')");
                DataBase.Command("INSERT INTO POZYCJA (ID_POZYCJA, ID_NAGLOWEK, ID_KARTOTEKA, MNOZNIK) VALUES (1, 1, 1, -1), (2, 2, 1, 1), (3, 3, 2, -1)");
                // The expected rows show that a line with MNOZNIK -1 gives the sale date and one
                // with MNOZNIK 1 gives the purchase date. Item 2's only line points at header 3,
                // which does not exist, so both of its dates stay empty ("2  ").
                Krok(main, "UstawOstatnieDatyUzyciaKartotek");
                Assert.Equal(new[] { "1 2026-03-05 10:00:00 2026-02-10 00:00:00", "2  " }, DataBase.Select("*", "KARTOTEKA", "", "ID_KARTOTEKA").Rows.Cast<System.Data.DataRow>()
                    .Select(k => k["ID_KARTOTEKA"] + " " + Utils.ToDateTimeString(k["DATA_SPRZEDAZY"]) + " " + Utils.ToDateTimeString(k["DATA_ZAKUPU"])));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = kultura;
                // With no FormMain to close, the test itself closes the settings and the
                // connection opened by FakturaDb.Open.
                Settings.Close();
                DataBase.Close();
            }
        }

        [Fact]
        public void TheFingerprintUpdateRunsWithNoStoredKSeFCertificate()
        {
            var main = FakturaDb.Open("tests_faktura_update", Aplikacja.FakturaVAT);
            try
            {
                Krok(main, "UstalOdciskiPalcow");
                // On a fresh database no certificate is stored, so both fingerprints must read
                // back as empty strings.
                Assert.Equal(("", ""), (Settings.ReadString("KSeF.Certyfikat", "OdciskPalca", ""), Settings.ReadString("KSeF.CertyfikatOffline", "OdciskPalca", "")));
            }
            finally
            {
                Settings.Close();
                DataBase.Close();
            }
        }
    }
}
