using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Faktura (SprzedazMagazyn): Allegro orders, downloaded from the marketplace's stand-in after the sign-in,
    /// made sales documents; then a sign-in refused.
    /// </summary>
    public class AllegroTests : IDisposable
    {
        public void Dispose() => OutsideServices.Stop();

        /// <summary>
        /// The program's controller, except that a web page is fetched, its redirects followed, as the system's browser
        /// would do it beside the program (or, with Odmowa, the marketplace sends it back refused), a choice takes the
        /// invoice and the messages shown are noted.
        /// </summary>
        class Przegladarka : FormController, IController
        {
            public readonly List<string> Komunikaty = new List<string>();
            public string Adres, Strona;
            public bool Odmowa;

            void IController.GoToWebsite(string url) => Task.Run(() =>
            {
                Adres = url;
                using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                    Strona = client.DownloadString(Odmowa ? "http://localhost:8048/callback/?error=access_denied" : url);
            });

            long IController.Choice(Choice choice) => choice.Id = Dokument.DokumentSprzedazFaktura;

            Result IController.Show(string message, MessageType type)
            {
                Result result = Show(message, type);
                lock (Komunikaty)
                    Komunikaty.Add(message);
                return result;
            }

            /// <summary>Clicks the option, then lets the window work until its message has been answered (at most 30 s).</summary>
            public string Kliknij(Browser browser, string caption)
            {
                Komunikaty.Clear();
                Dialogs.Answer(DialogResult.OK, () =>
                {
                    Opcja(browser.Options, caption).OnClick(null, EventArgs.Empty);
                    for (var koniec = DateTime.Now.AddSeconds(30); Komunikaty.Count == 0 && DateTime.Now < koniec; System.Threading.Thread.Sleep(20))
                        Application.DoEvents();
                });
                return Komunikaty.Single();
            }
        }

        static Option Opcja(Options options, string caption)
        {
            foreach (Option option in options)
                if (option.Caption == caption)
                    return option;
            throw new ArgumentException(caption);
        }

        static string Zaznacz(FormBrowser form, params string[] loginy)
        {
            var siatka = Forms.All(form).OfType<DataGridView>().First(g => g.Name == form.Browser.Name);
            siatka.ClearSelection();
            foreach (DataGridViewRow wiersz in siatka.Rows)
                wiersz.Selected = loginy.Contains(((DataRowView)wiersz.DataBoundItem)["LOGIN"]);
            Application.DoEvents();
            return form.Browser.SelectedRowsIds;
        }

        /// <summary>The Allegro window of a fresh program on a new database, the stand-in of the marketplace running.</summary>
        static FormBrowser Otworz(string db, Przegladarka przegladarka)
        {
            OutsideServices.Start();
            FakturaDb.Open(db, Aplikacja.SprzedazMagazyn);
            // A program just started holds no token yet.
            typeof(TalroVia.Faktura.Allegro).GetField("token", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Controller.IController = przegladarka;
            return Forms.Lista(typeof(BrowserAllegro));
        }

        static void Zamknij(Form form)
        {
            form.Close();
            form.Dispose();
            Controller.IController = new FormController();
            Settings.Close();
            DataBase.Close();
        }

        [Fact]
        public void OrdersDownloadedAfterTheSignInBecomeInvoicesOnce()
        {
            var przegladarka = new Przegladarka();
            var form = Otworz("alg_tests_allegro", przegladarka);
            try
            {
                Browser browser = form.Browser;

                // "Pobierz": the sign-in in the browser hands the program a code, the token reads the orders; a cancelled one stays out.
                Assert.Equal("Transakcje zostały zaktualizowane.", przegladarka.Kliknij(browser, "Pobierz"));
                Assert.Contains("/www.talrovia.pl/allegro/authorization\"", przegladarka.Strona);
                browser.Open();
                Assert.Equal(new[] { "ewa_lis", "rowerzysta_krk", "zielony_dom" }, browser.DataTable.Rows.Cast<DataRow>().Select(r => (string)r["LOGIN"]).OrderBy(l => l));
                DataRow firma = browser.DataTable.Rows.Cast<DataRow>().Single(r => (string)r["LOGIN"] == "zielony_dom");
                Assert.Equal(new object[] { "Zielony Dom Sp. z o.o.", "7743129054", "Ogrodowa 8", "61-821", "Poznań", "Anna Kowalczyk", "Swarzędz", "Pobranie", 141.49m, 19.99m, "PLN", true, new DateTime(2025, 3, 15) },
                    new[] { firma["PLATNIK_NAZWA"], firma["PLATNIK_NIP"], firma["PLATNIK_ADRES"], firma["PLATNIK_KOD"], firma["PLATNIK_MIEJSCOWOSC"], firma["ADRESAT_NAZWA"], firma["ADRESAT_MIEJSCOWOSC"], firma["PLATNOSC_IDENTYFIKATOR"], Convert.ToDecimal(firma["WARTOSC_BRUTTO"]), Convert.ToDecimal(firma["KOSZT_DOSTAWY"]), firma["WALUTA_IDENTYFIKATOR"], Utils.ToBool(firma["JEST_FAKTURA"]), Convert.ToDateTime(firma["DATA_SPRZEDAZY"]).Date });

                // "Realizuj" on two of them: an invoice each, for the buyer, of the items and the delivery.
                string zaznaczone = Zaznacz(form, "rowerzysta_krk", "zielony_dom");
                Assert.Equal("Dokumenty do wybranych transakcji zostały utworzone.", przegladarka.Kliknij(browser, "Realizuj"));
                // The payment form is one of the dictionary's.
                var dokumenty = DataBase.Select("A.LOGIN, P.IDENTYFIKATOR AS PLATNOSC, N.*", "(ALLEGRO A INNER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = A.ID_NAGLOWEK) LEFT OUTER JOIN PLATNOSC P ON P.IDENTYFIKATOR = N.PLATNOSC_IDENTYFIKATOR", "A.ID_ALLEGRO IN (" + zaznaczone + ")", "A.LOGIN").Rows.Cast<DataRow>().ToList();
                Assert.Equal(new[]
                {
                    "rowerzysta_krk: 2 Marek Wiśniewski  Długa 14/3 31-147 Kraków 121.79 Przelew paid",
                    "zielony_dom: 2 Zielony Dom Sp. z o.o. 7743129054 Ogrodowa 8 61-821 Poznań 141.49 Pobranie unpaid",
                }, dokumenty.Select(n => string.Format(CultureInfo.InvariantCulture, "{0}: {1} {2} {3} {4} {5} {6} {7:0.00} {8} {9}", n["LOGIN"], n["ID_DOKUMENT"], n["PLATNIK_NAZWA"], n["PLATNIK_NIP"], n["PLATNIK_ADRES"], n["PLATNIK_KOD"], n["PLATNIK_MIEJSCOWOSC"], n["SUMA_BRUTTO"], n["PLATNOSC"], Utils.ToBool(n["ZAPLACONO"]) ? "paid" : "unpaid")));
                Assert.Equal(new[] { "Doniczka ceramiczna 20 cm 3 x 34.50 23%", "Nasiona bazylii, 2 g 4 x 4.50 8%", "Koszt dostawy 1 x 19.99 23%" },
                    DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + dokumenty[1]["ID_NAGLOWEK"], "LP").Rows.Cast<DataRow>()
                        .Select(p => string.Format(CultureInfo.InvariantCulture, "{0} {1:0.##} x {2:0.00} {3}", p["NAZWA"], p["ILOSC"], p["CENA_BRUTTO"], p["VAT_IDENTYFIKATOR"])));

                // Shown with the invoiced ones, an order already made a document is not made one again.
                Opcja(Opcja(browser.Options, "Filtry").Options, "Pokazuj aukcje zafakturowane").OnClick(null, EventArgs.Empty);
                Zaznacz(form, "zielony_dom");
                Assert.Equal("Dla zaznaczonych transakcji faktury zostały już utworzone.", przegladarka.Kliknij(browser, "Realizuj"));
                Assert.Equal(2, Convert.ToInt32(DataBase.SimpleSelect("COUNT(*)", "NAGLOWEK", "")));
            }
            finally
            {
                Zamknij(form);
            }
        }

        [Fact]
        public void ASignInSentBackWithoutACodeIsTheProgramsError()
        {
            var przegladarka = new Przegladarka { Odmowa = true };
            var form = Otworz("alg_tests_allegro_refused", przegladarka);
            try
            {
                Assert.Equal("Nie udało się odebrać kodu autoryzacyjnego z Allegro. Możliwe przyczyny:\r\n\r\n• połączenie zostało zablokowane przez zainstalowany na komputerze firewall lub antywirus\r\n• port 8048 jest zajęty przez inną aplikację\r\n• logowanie zostało anulowane w Allegro",
                    przegladarka.Kliknij(form.Browser, "Pobierz"));
                Assert.StartsWith(Internet.Address("https://allegro.pl/auth/oauth/authorize?") + "response_type=code&client_id=YOUR_ALLEGRO_CLIENT_ID&redirect_uri=http%3A%2F%2Flocalhost%3A8048%2Fcallback%2F&code_challenge=", przegladarka.Adres);
                Assert.Contains("/www.talrovia.pl/allegro/authorization2\"", przegladarka.Strona);
                Assert.Equal("", Settings.ReadString("Allegro", "Token", ""));
            }
            finally
            {
                Zamknij(form);
            }
        }
    }
}
