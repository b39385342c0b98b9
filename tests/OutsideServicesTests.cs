/*
 * Drives the Faktura and Rachunek programs' forms and editors against local service endpoints that
 * OutsideServices.Start brings up. The tests cover company and contractor look-ups by NIP,
 * white-list and VAT UE checks, NBP rates, mail through a relay, the cloud connection broker and
 * licence registration. Each test opens its own database or form, starts the services and feeds
 * the windows through Formularz, Prowadz or Dialogs. It then compares the messages shown with what
 * ended up in Settings or the tables. Look-ups that answer in the background are awaited by
 * Czekaj, which pumps window messages. Setting TALROVIA_SERVICES to port 9 makes the parties
 * unreachable, to test the failure messages.
 */
using System;
using System.Collections.Generic;
using System.Data;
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
    /// <summary>
    /// The jobs that ask the outside parties, each with the stand-in of stubs/Services started by the test: company
    /// data from a NIP, a contractor from its NIP and verified, NBP rates, mail by the vendor's relay, the cloud
    /// connection of ConnectionConfig, registration refused by the licence server.
    /// </summary>
    public class OutsideServicesTests : IDisposable
    {
        /// <summary>The other tests run without the stand-in, as a machine without the outside parties.</summary>
        public void Dispose()
        {
            // xUnit disposes the test class instance after each test, so this runs after every
            // test here. The database is closed only when one is active, because the licence and
            // cloud tests never open one.
            OutsideServices.Stop();
            Controller.IController = new FormController();
            if (DataBase.Active)
            {
                Settings.Close();
                DataBase.Close();
            }
        }

        static void Open(string db, Aplikacja edition)
        {
            FakturaDb.Open(db, edition);
            // The program's forms are found in its assembly once it is loaded.
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorDaneFirmy).Assembly);
            OutsideServices.Start();
        }

        /// <summary>Lets the window's messages run until the look-up the program started in the background has answered.</summary>
        static void Czekaj(Func<bool> gotowe)
        {
            // The loop waits at most 15 seconds. DoEvents lets the form's message loop deliver the
            // background answer, and the 20 ms sleep keeps the loop from spinning. gotowe is
            // checked once more after the loop, so an answer that arrives right at the deadline
            // still passes.
            DateTime koniec = DateTime.Now.AddSeconds(15);
            while (!gotowe() && DateTime.Now < koniec)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.True(gotowe(), "The look-up did not answer.");
        }

        /// <summary>
        /// Finds the first visible button whose text matches exactly, searching the form and all
        /// its nested controls. First throws when no button matches.
        /// </summary>
        static void Kliknij(Control form, string text) => All(form).OfType<Button>().First(b => b.Text == text && b.Visible).PerformClick();

        /// <summary>
        /// Builds a step for Prowadz that acts only on a FormEditor whose Editor is of type T. For
        /// any other window it returns false and does nothing.
        /// </summary>
        static Func<Form, bool> Edytor<T>(Action<FormEditor> krok) where T : Editor => f =>
        {
            if (!(f is FormEditor form) || !(form.Editor is T))
                return false;
            krok(form);
            return true;
        };

        [Fact]
        public void CompanyDataComeFromTheNipWithTheTownOfThePostcodeAndTheBankOfTheAccount()
        {
            Open("svc_company", Aplikacja.SprzedazMagazyn);

            // The first start's company data: a NIP that is none is refused on saving; a right one fills the company.
            var daneFirmy = new EditorDaneFirmy();
            // The first step's NIP differs from the valid one only in its last digit and is
            // refused on saving, which gives the message checked below. The second step enters the
            // valid NIP.
            var messages = Formularz(() => Controller.Update(daneFirmy, 0),
                () => daneFirmy["DaneFirmy.NIP"].Value = "7791983445",
                () =>
                {
                    daneFirmy["DaneFirmy.NIP"].Value = "7791983444";
                    // The test waits until REGON is filled and no longer locked, so the NIP answer
                    // has been applied. Only then does it set the postcode and the account, whose
                    // town and bank are asserted below.
                    Czekaj(() => daneFirmy["DaneFirmy.REGON"].AsString != "" && !daneFirmy["DaneFirmy.REGON"].LockNotify);
                    daneFirmy["DaneFirmy.Kod"].Value = "62-090";
                    daneFirmy["DaneFirmy.Konto1"].Value = "PL09222200157416103400984854";
                });
            Assert.Equal("Nieprawidłowy numer NIP w polu \"NIP\".", messages.First());
            // The account is stored with spaces in groups of four. The bank name and SWIFT code
            // are filled from it and the town from the postcode.
            Assert.Equal(new[] { "7791983444", "517476610", "Lipowy Dwór Sp. z o.o.", "ul. Lipowa 12/4", "62-090", "Rokietnica", "PL09 2222 0015 7416 1034 0098 4854", "Bałtycki Bank Spółdzielczy", "BALTPLP1" },
                new[] { "NIP", "REGON", "NazwaFirmy", "Adres", "Kod", "Miejscowosc", "Konto1", "Bank1", "SWIFT1" }.Select(k => Settings.ReadString("DaneFirmy", k, "")));
            Assert.True(Settings.ReadBool("DaneFirmy", "VAT", false));

            // "Konfiguracja": another NIP brings that company, no longer an active VAT payer.
            var konfiguracja = new ConfigurationFaktura();
            // Entering a different NIP in the configuration replaces the company data and clears
            // the VAT flag.
            messages = Formularz(() => Controller.Update(konfiguracja, 0), () => konfiguracja["DaneFirmy.NIP"].Value = "7250892836");
            Assert.Empty(messages);
            Assert.Equal(new[] { "Spółdzielnia Mleczarska Zielona Łąka", "ul. Piotrkowska 101", "90-001", "Łódź", "łódzkie" },
                new[] { "NazwaFirmy", "Adres", "Kod", "Miejscowosc", "Wojewodztwo" }.Select(k => Settings.ReadString("DaneFirmy", k, "")));
            Assert.False(Settings.ReadBool("DaneFirmy", "VAT", true));
        }

        [Fact]
        public void ContractorComesFromItsNipAndIsVerifiedOnTheWhiteList()
        {
            Open("svc_contractor", Aplikacja.SprzedazMagazyn);
            // The list window is closed and disposed in finally, so it goes away even when an
            // assertion fails.
            var lista = Lista(typeof(BrowserKontrahenciDokument));
            try
            {
                var messages = Prowadz(() => Opcja(lista, "Dodaj"), Edytor<EditorKontrahent>(f =>
                {
                    f.Editor["NIP"].Value = "5836605954";
                    // The test saves only once the account is filled and the wait cursor is gone,
                    // which is when the look-up has finished.
                    Czekaj(() => f.Editor["KONTO"].AsString != "" && !f.UseWaitCursor);
                    Kliknij(f, f.Editor.ButtonText);
                }));
                Assert.Empty(messages);
                DataRow kontrahent = DataBase.TopSelect("*", "KONTRAHENT", "NIP = '5836605954'");
                // The contractor's account is stored without the country prefix, spaced in groups
                // of four.
                Assert.Equal(new object[] { "Bursztyn Trade S.A.", "ul. Długie Pobrzeże 3", "80-001", "Gdańsk", "09 2222 0015 7416 1034 0098 4854" },
                    new[] { "NAZWA", "ADRES", "KOD", "MIEJSCOWOSC", "KONTO" }.Select(c => kontrahent[c]));

                // "Weryfikuj": its VAT status and its account on the white list.
                lista.Browser.Open();
                // The browser is reopened first so it holds the newly saved row before Id selects
                // it.
                lista.Browser.Id = Convert.ToInt64(kontrahent["ID_KONTRAHENT"]);
                messages = Prowadz(() => Opcja(lista, "Weryfikuj"));
                Assert.Single(messages);
                // StartsWith is used because the message ends with a query identifier that differs
                // on each call.
                Assert.StartsWith("Podmiot o numerze NIP 5836605954 jest czynnym podatnikiem VAT.\r\n\r\nRachunek 09 2222 0015 7416 1034 0098 4854 jest przypisany do podmiotu o numerze NIP 5836605954 w wykazie podatników VAT.\r\nIdentyfikator zapytania: ", messages[0]);

                // An EU contractor is asked of the VAT UE register.
                long niemiecki = Convert.ToInt64(DataBase.Insert("KONTRAHENT", r => { r["NAZWA"] = "Rheinwerk Maschinenbau GmbH"; r["NIP"] = "DE811234567"; r["CENA"] = 1; })["ID_KONTRAHENT"]);
                lista.Browser.Open();
                lista.Browser.Id = niemiecki;
                Assert.Equal(new[] { "Podmiot o numerze VAT UE DE811234567 jest zarejestrowanym podatnikiem VAT UE." }, Prowadz(() => Opcja(lista, "Weryfikuj")));

                // With the parties out of reach the program says it could not check.
                Environment.SetEnvironmentVariable("TALROVIA_SERVICES", "http://127.0.0.1:9");
                lista.Browser.Id = Convert.ToInt64(kontrahent["ID_KONTRAHENT"]);
                Assert.Equal(new[] { "Nie udało się sprawdzić, czy podmiot o numerze NIP 5836605954 jest czynnym podatnikiem VAT.\r\n\r\nNie udało się sprawdzić rachunku 09 2222 0015 7416 1034 0098 4854 w wykazie podatników VAT." },
                    Prowadz(() => Opcja(lista, "Weryfikuj")));
            }
            finally
            {
                lista.Close();
                lista.Dispose();
            }
        }

        [Fact]
        public void AThirdPartyKnownOnlyFromAnEarlierInvoiceIsNotLinkedToThatInvoicesBuyer()
        {
            Open("svc_third_party", Aplikacja.FakturaVAT);
            // The numbering for the sales invoice is set and committed before the document editor
            // inserts an invoice.
            var numeracja = new EditorWyborNumeracji();
            numeracja.Update(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
            numeracja["NUMERACJA"].Value = 3;
            numeracja["NUMER"].Value = "1 / " + DateTime.Now.Year;
            numeracja["WYLICZANIE"].Value = 1;
            numeracja.Commit();
            // An earlier invoice of a buyer, its third party (NIP none of the register) no saved contractor.
            long nabywca = Convert.ToInt64(DataBase.Insert("KONTRAHENT", r => { r["NAZWA"] = "Nabywca Sp. z o.o."; r["NIP"] = "7740001454"; })["ID_KONTRAHENT"]);
            // This earlier invoice carries the third party's NIP and name but no contractor id for
            // that party.
            DataBase.Insert("NAGLOWEK", r =>
            {
                r["ID_DOKUMENT"] = TalroVia.Faktura.Dokument.DokumentSprzedazFaktura;
                r["ID_KONTRAHENT"] = nabywca;
                r["PODMIOT3_NIP"] = "1132853869";
                r["PODMIOT3_NAZWA"] = "Odbiorca S.A.";
            });

            var dokument = new EditorDokument();
            dokument.CreateChoice();
            dokument.Choice.Id = TalroVia.Faktura.Dokument.DokumentSprzedazFaktura;
            dokument.Insert();
            dokument["PODMIOT3_NIP"].Value = "1132853869";
            Czekaj(() => dokument["PODMIOT3_NAZWA"].AsString != "");
            Assert.Equal("Odbiorca S.A.", dokument["PODMIOT3_NAZWA"].AsString);
            // Entering the NIP fills the third party's name from the look-up, but ID_PODMIOT3
            // stays 0. The new invoice is therefore not tied to the earlier invoice's buyer.
            Assert.Equal(0L, dokument["ID_PODMIOT3"].AsLong);
        }

        [Fact]
        public void NbpRateOfTheDateGoesIntoTheCurrenciesACurrencyInvoiceAndItsPayment()
        {
            Open("svc_nbp", Aplikacja.FakturaVAT);
            Settings.WriteString("DaneFirmy", "Konto1", "60 1111 2224 4355 4582 2842 0119");

            // "Waluty...": the rates of the last table on or before the day the list shows.
            Settings.WriteDate("Waluty", "Data", new DateTime(2025, 6, 8));
            var waluty = Lista(typeof(BrowserWaluty));
            waluty.Close();
            waluty.Dispose();
            // Just opening and closing the list stores the rates. The value 4.2655 for 8 June
            // matches the rate of the 6 June table that the payment gets below.
            Assert.Equal(4.2655m, Utils.ToDecimal(DataBase.SimpleSelect("KURS", "WALUTA", "IDENTYFIKATOR = 'EUR'")));

            // A currency invoice: a day before the first table gets the program's warning, a later one its table.
            var numeracja = new EditorWyborNumeracji();
            numeracja.Update(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaWalutowa);
            numeracja["NUMERACJA"].Value = RodzajNumeracji.Roczna;
            numeracja["NUMER"].Value = "1 / 2025";
            numeracja["WYLICZANIE"].Value = WyliczanieCen.OdNetto;
            numeracja.Commit();
            var faktura = new EditorDokument();
            faktura.CreateChoice();
            faktura.Choice.Id = TalroVia.Faktura.Dokument.DokumentSprzedazFakturaWalutowa;
            faktura.Insert();
            Wpisz(faktura, ("PLATNIK_NAZWA", "Rheinwerk Maschinenbau GmbH"), ("PLATNIK_ADRES", "Hafenstraße 4"), ("PLATNIK_KOD", "50667"), ("PLATNIK_MIEJSCOWOSC", "Köln"),
                ("DATA_WYSTAWIENIA", new DateTime(2025, 6, 4)), ("DATA_SPRZEDAZY", new DateTime(2025, 6, 4)));
            faktura["PLATNOSC_IDENTYFIKATOR"].Value = "Przelew";
            faktura["DNI_TERMIN"].Value = 14;
            // 20 December 2024 comes before the first table the services return. The warning
            // dialog is answered with OK and the test then moves to a valid date.
            var messages = Dialogs.Answer(DialogResult.OK, () => faktura["WALUTA_DATA"].Value = new DateTime(2024, 12, 20));
            Assert.Equal(new[] { "Nie udało pobrać się kursu walutowego. Zweryfikuj czy kurs przelicznikowy jest prawidłowy." }, messages);
            faktura["WALUTA_DATA"].Value = new DateTime(2025, 6, 3);
            // The item is tied to the invoice's item browser. That browser is reopened after the
            // item's Commit so the invoice holds the item when it is committed.
            var pozycja = new EditorPozycja { OwnerView = faktura.BrowserPozycje };
            pozycja.Insert();
            pozycja["NAZWA"].Value = "Licencja";
            pozycja["ILOSC"].Value = 1m;
            pozycja["VAT_IDENTYFIKATOR"].Value = "23%";
            pozycja["CENA"].Value = 100m;
            pozycja.Commit();
            faktura.BrowserPozycje.Open();
            faktura.Commit();
            DataRow naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + faktura.Id);
            // The invoice takes the table of its own currency date, 3 June: table 106 at 4.268.
            Assert.Equal((4.268m, "106/A/NBP/2025", new DateTime(2025, 6, 3)), (Utils.ToDecimal(naglowek["WALUTA_KURS"]), naglowek["WALUTA_TABELA"].ToString(), Utils.ToDate(naglowek["WALUTA_DATA"])));

            // Its payment (in the list of receivables, overdue) on a Monday takes the table of the Friday before.
            var lista = Lista(typeof(BrowserWszystkieNaleznosciZobowiazania));
            try
            {
                lista.Browser.Id = faktura.Id;
                // The steps run in order. The settlement editor adds a settlement and saves. The
                // choice window picks the BP kind. The payment editor is given Monday 9 June and
                // saved.
                messages = Prowadz(() => Opcja(lista, "Rozlicz"),
                    Edytor<EditorDokumentRozlicz>(f =>
                    {
                        Kliknij(f, "Dodaj");
                        Kliknij(f, f.Editor.ButtonText);
                    }),
                    Krok<FormChoice>(f =>
                    {
                        var tree = All(f).OfType<TreeView>().Single();
                        // The tree is flattened two levels deep, each root followed by its
                        // children, to find the node whose tag is the BP item.
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Prepend(n)).First(n => n.Tag is DataFieldListItem item && item.Id == RodzajeRozrachunkow.BP);
                        Kliknij(f, "&Wybierz");
                    }),
                    Edytor<EditorSplata>(f =>
                    {
                        f.Editor["DATA"].Value = new DateTime(2025, 6, 9);
                        Kliknij(f, f.Editor.ButtonText);
                    }));
                Assert.Empty(messages);
                DataRow splata = DataBase.TopSelect("*", "SPLATA", "ID_NAGLOWEK = " + faktura.Id);
                // The Monday payment takes table 109 of Friday 6 June, the last table on or before
                // its date.
                Assert.Equal((4.2655m, "109/A/NBP/2025", new DateTime(2025, 6, 6)), (Utils.ToDecimal(splata["WALUTA_KURS"]), splata["WALUTA_TABELA"].ToString(), Utils.ToDate(splata["WALUTA_DATA"])));
            }
            finally
            {
                lista.Close();
                lista.Dispose();
            }
        }

        [Fact]
        public void DocumentMailedByTheVendorsRelayArrivesWithItsPdf()
        {
            // The Rachunek database is opened directly rather than through Open, so the services
            // are started separately. A local SMTP sink then receives the relay's mail.
            RachunekDb.Open("svc_mail");
            OutsideServices.Start();
            var sink = new SmtpSink();
            Environment.SetEnvironmentVariable("TALROVIA_SERVICES_SMTP", "127.0.0.1:" + sink.Port);
            Settings.WriteString("DaneFirmy", "Email", "biuro@firma.example");
            long id = PrintAndReportTests.Bill("1/2025", new DateTime(2025, 6, 2), new DateTime(2025, 6, 2), "Jan Kowalski Usługi Remontowe", ("Przegląd instalacji", 1, 150m));
            PrintItem rachunek = PrintAndReportTests.PrintOf("Rachunek", id);

            // "Wyślij" with the relay out of reach gets the program's message; then it goes.
            bool sent = false;
            // The first save is made while the services are unreachable, which gives the single
            // error message asserted below.
            Environment.SetEnvironmentVariable("TALROVIA_SERVICES", "http://127.0.0.1:9");
            var messages = Prowadz(() => sent = FormSendMail.OpenSendMail(rachunek), Krok<FormEditor>(f =>
            {
                ((Button)Private.Get(f, "buttonSave")).PerformClick();
                // The services are started again between the two clicks, and the second click
                // sends the mail that sink.Wait waits for.
                OutsideServices.Start();
                ((Button)Private.Get(f, "buttonSave")).PerformClick();
            }));
            sink.Wait();
            Assert.True(sent);
            Assert.Equal(new[] { "Wystąpił błąd podczas przetwarzania żądania lub usługa chwilowo niedostępna." }, messages);
            Assert.Equal(new[] { "jan@nabywca.example" }, sink.Recipients);
            Assert.Contains("filename=\"Rachunek nr 1_2025.pdf\"", sink.Data);
            // The attachment is saved to a file, and its first four bytes must be the PDF
            // signature.
            string pdf = sink.Attachment();
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(pdf), 0, 4));
            File.Delete(pdf);
        }

        [Fact]
        public void CloudConnectionComesFromTheBrokerForItsLoginAndIsSaved()
        {
            MariaDb.Ensure("svc_chmura", "svc_chmura", "svc_chmura_haslo");
            OutsideServices.Start();
            string old = Environment.CurrentDirectory;
            // A fresh temporary folder becomes the current directory so that connection.xml is
            // written there. The old directory is put back in finally.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "svc" + Guid.NewGuid().ToString("N"))).FullName;
            var form = new ConnectionConfig.FormMain();
            try
            {
                form.Show();
                ((RadioButton)Private.Get(form, "radioButtonSrcCloud")).Checked = true;
                ((TextBox)Private.Get(form, "textBoxSrcCloudLogin")).Text = "biuro@saldo.example";
                ((TextBox)Private.Get(form, "textBoxSrcCloudPasswd")).Text = "Chmura-2025";
                // The first password is refused, so an error is shown and no connection.xml is
                // written. The second password is accepted and the file is saved.
                var texts = Dialogs.Answer(DialogResult.OK, () => Private.Call(form, "buttonSave_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Nie można nawiązać połączenia z bazą danych dla zadanych parametrów." }, texts);
                Assert.False(File.Exists("connection.xml"));

                ((TextBox)Private.Get(form, "textBoxSrcCloudPasswd")).Text = "Chmura-2026";
                texts = Dialogs.Answer(DialogResult.OK, () => Private.Call(form, "buttonSave_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Dane konfiguracyjne zostały zapisane." }, texts);
                string xml = File.ReadAllText("connection.xml");
                Assert.Contains("<Method>Cloud</Method>", xml);
                Assert.Contains("<Login>biuro@saldo.example</Login>", xml);

                // The programs read it so: the broker gives them the server database.
                MariaDb.CloseProgramDataBase();
                // The saved file is copied to the program's path. DetectDataBaseEngine then reads
                // it and gets the server connection string from the broker.
                File.Copy("connection.xml", Path.Combine(Utils.CurrentPath, "connection.xml"), true);
                DataBaseManager.DetectDataBaseEngine();
                Assert.Equal("Server=127.0.0.1;Port=3306;Database=svc_chmura;Uid=svc_chmura;Pwd=svc_chmura_haslo", DataBaseManager.SingleDataBaseName);
            }
            finally
            {
                form.Close();
                // The copy in the program path is deleted so later tests do not pick up the cloud
                // connection.
                File.Delete(Path.Combine(Utils.CurrentPath, "connection.xml"));
                Environment.CurrentDirectory = old;
            }
        }

        [Fact]
        public void RegisteringAnyKeyIsRefusedAndTheTrialGoesOn()
        {
            new TalroVia.Rachunek.Rachunek();
            License.Initialize();
            Assert.True(License.IsTrial && !License.IsLocked, "The trial of this machine has run out (" + Utils.TempPath + ").");
            // FirstRun is recorded here so it can be compared after the refused key and a second
            // Initialize.
            DateTime poczatek = License.FirstRun;
            OutsideServices.Start();

            var rejestracja = new RegisterApplication();
            // The licence server refuses any key, and the form shows its message.
            var messages = Formularz(() => Controller.Open(rejestracja), () => rejestracja["Code"].Value = "1234-5678-9012-3456-7890");
            Assert.Equal(new[] { "Niepoprawny klucz aktywacyjny." }, messages);
            Assert.True(License.IsTrial && !License.IsRegister && !License.IsLocked);
            License.Initialize();
            Assert.True(License.IsTrial && !License.IsRegister);
            // The refused registration does not move the trial's first-run date.
            Assert.Equal(poczatek, License.FirstRun);
        }
    }
}
