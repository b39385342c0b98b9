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
            Environment.SetEnvironmentVariable("TALROVIA_SERVICES", null);
            Environment.SetEnvironmentVariable("TALROVIA_SERVICES_SMTP", null);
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
            License.Initialize();
            // The program's forms are found in its assembly once it is loaded.
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorDaneFirmy).Assembly);
            OutsideServices.Start();
        }

        /// <summary>Lets the window's messages run until the look-up the program started in the background has answered.</summary>
        static void Czekaj(Func<bool> gotowe)
        {
            DateTime koniec = DateTime.Now.AddSeconds(15);
            while (!gotowe() && DateTime.Now < koniec)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.True(gotowe(), "The look-up did not answer.");
        }

        static FormBrowser Lista(Type browser)
        {
            var form = (FormBrowser)FormController.CreateViewForm(browser);
            form.Show();
            Application.DoEvents();
            return form;
        }

        static void Kliknij(Control form, string text) => All(form).OfType<Button>().First(b => b.Text == text && b.Visible).PerformClick();

        static void Opcja(FormBrowser form, string text) =>
            All(form).OfType<ToolStrip>().Where(t => !(t is MenuStrip)).SelectMany(t => t.Items.OfType<ToolStripItem>()).First(i => i.Text == text).PerformClick();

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
            var messages = Formularz(() => Controller.Update(daneFirmy, 0),
                () => daneFirmy["DaneFirmy.NIP"].Value = "7791983445",
                () =>
                {
                    daneFirmy["DaneFirmy.NIP"].Value = "7791983444";
                    Czekaj(() => daneFirmy["DaneFirmy.REGON"].AsString != "");
                    daneFirmy["DaneFirmy.Kod"].Value = "62-090";
                    daneFirmy["DaneFirmy.Konto1"].Value = "PL09222200157416103400984854";
                });
            Assert.Equal("Nieprawidłowy numer NIP w polu \"NIP\".", messages.First());
            Assert.Equal(new[] { "7791983444", "517476610", "Lipowy Dwór Sp. z o.o.", "ul. Lipowa 12/4", "62-090", "Rokietnica", "PL09 2222 0015 7416 1034 0098 4854", "Bałtycki Bank Spółdzielczy", "BALTPLP1" },
                new[] { "NIP", "REGON", "NazwaFirmy", "Adres", "Kod", "Miejscowosc", "Konto1", "Bank1", "SWIFT1" }.Select(k => Settings.ReadString("DaneFirmy", k, "")));
            Assert.True(Settings.ReadBool("DaneFirmy", "VAT", false));

            // "Konfiguracja": another NIP brings that company, no longer an active VAT payer.
            var konfiguracja = new ConfigurationFaktura();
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
            var lista = Lista(typeof(BrowserKontrahenciDokument));
            try
            {
                var messages = Prowadz(() => Opcja(lista, "Dodaj"), Edytor<EditorKontrahent>(f =>
                {
                    f.Editor["NIP"].Value = "5836605954";
                    Czekaj(() => f.Editor["NAZWA"].AsString != "");
                    Kliknij(f, f.Editor.ButtonText);
                }));
                Assert.Empty(messages);
                DataRow kontrahent = DataBase.TopSelect("*", "KONTRAHENT", "NIP = '5836605954'");
                Assert.Equal(new object[] { "Bursztyn Trade S.A.", "ul. Długie Pobrzeże 3", "80-001", "Gdańsk", "09 2222 0015 7416 1034 0098 4854" },
                    new[] { "NAZWA", "ADRES", "KOD", "MIEJSCOWOSC", "KONTO" }.Select(c => kontrahent[c]));

                // "Weryfikuj": its VAT status and its account on the white list.
                lista.Browser.Open();
                lista.Browser.Id = Convert.ToInt64(kontrahent["ID_KONTRAHENT"]);
                messages = Prowadz(() => Opcja(lista, "Weryfikuj"));
                Assert.Single(messages);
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
    }
}
