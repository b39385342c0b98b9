/*
 * Drives the Faktura and Rachunek programs against a KSeF service started by OutsideServices, from
 * the database and editors up to the list windows, and checks what lands in the database and
 * settings. StandIn gives a test a fresh store, and Restart clears the program's static KSeF
 * session, so sign-in and refresh-token paths can be replayed within one test; Dispose stops the
 * service after each test. Invoices of another company reach KSeF through WyslijJako, built by
 * FakturaXml. The program's own invoices are made by Faktura and then sent or downloaded by
 * clicking list options with Opcja and waiting with Czekaj. Each test ends with Close, which
 * resets the controller, settings and database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using TalroVia.KSeF;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// KSeF through the stand-in of its API (stubs/Services/KSeF.cs), started by the tests with a store of their own:
    /// the Faktura jobs (sending invoices from the register, the KSeF window, Konfiguracja ▸ KSeF) and the Rachunek one
    /// (a bill sent), then the rules they rest on.
    /// </summary>
    public class KSeFTests : IDisposable
    {
        /// <summary>
        /// xUnit disposes the class instance after each test, so the service is stopped even when
        /// an assertion has failed.
        /// </summary>
        public void Dispose() => OutsideServices.Stop();

        /// <summary>The KSeF tokens the stand-in's data (Data/ksef/subjects.json) holds for the two companies.</summary>
        internal const string TokenFirmy = "20260101-EC-7CDDD97AB7-DECD21571F-D3|nip-5260250274|484ae0b1f686f2038a607f359f984b0a7b47e29ffc33a0505799027d469e97a9";
        internal const string TokenNabywcy = "20260101-EC-495634D79E-0998269732-86|nip-7740001454|55ec22f9c4e89d0845d7b0f4029ee2af559863f53f7f21c26f9f51efafc7745c";

        /// <summary>The stand-in started with an empty store, and the program's KSeF session of an earlier test ended.</summary>
        internal static string StandIn()
        {
            // A new Guid-named folder per call keeps one test's invoices, tokens and certificates
            // away from the next; the variable is set before OutsideServices.Start, and the
            // certificate test reads it back as the folder for its PEM files.
            string store = Path.Combine(Path.GetTempPath(), "ksef_store_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TALROVIA_KSEF_STORE", store);
            OutsideServices.Start();
            Restart();
            return store;
        }

        /// <summary>The program's KSeF session ended and no window of it told of KSeF's state, as when the program starts again.</summary>
        internal static void Restart()
        {
            // The private static token and status are set by reflection, so renaming either field
            // makes GetField return null and this method throw; with the token emptied the next
            // KSeF call has to sign in again, which the revoked-token and refresh-token tests rely
            // on.
            TalroVia.KSeF.KSeF.ZmianaStanu = null;
            typeof(TalroVia.KSeF.KSeF).GetField("token", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
            typeof(TalroVia.KSeF.KSeF).GetField("status", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "Niezalogowany");
        }

        /// <summary>
        /// An FA (3) invoice of two items (2 x 100.00 at 23%, 3 x 20.00 at 8%, 310.80 in all), as another company's program
        /// makes it; the parts of the RodzajFaktury, Fa head and lines may be replaced.
        /// </summary>
        internal static string FakturaXml(string sprzedawca, string nabywca, string numer, string rodzaj = "VAT", string waluta = "<KodWaluty>PLN</KodWaluty>", string korekta = "") =>
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><Faktura xmlns=\"http://crd.gov.pl/wzor/2025/06/25/13775/\">" +
            "<Naglowek><KodFormularza kodSystemowy=\"FA (3)\" wersjaSchemy=\"1-0E\">FA</KodFormularza><WariantFormularza>3</WariantFormularza><DataWytworzeniaFa>2026-01-05T10:00:00Z</DataWytworzeniaFa></Naglowek>" +
            "<Podmiot1><DaneIdentyfikacyjne><NIP>" + sprzedawca + "</NIP><Nazwa>Dostawca Sp. z o.o.</Nazwa></DaneIdentyfikacyjne><Adres><KodKraju>PL</KodKraju><AdresL1>Długa 5</AdresL1><AdresL2>09-411 Płock</AdresL2></Adres></Podmiot1>" +
            "<Podmiot2><DaneIdentyfikacyjne><NIP>" + nabywca + "</NIP><Nazwa>Firma Testowa</Nazwa></DaneIdentyfikacyjne><Adres><KodKraju>PL</KodKraju><AdresL1>Prosta 1</AdresL1><AdresL2>00-001 Warszawa</AdresL2></Adres><JST>2</JST><GV>2</GV></Podmiot2>" +
            "<Fa>" + waluta + "<P_1>2026-01-05</P_1><P_2>" + numer + "</P_2><P_13_1>200.00</P_13_1><P_14_1>46.00</P_14_1><P_13_2>60.00</P_13_2><P_14_2>4.80</P_14_2><P_15>310.80</P_15>" +
            "<RodzajFaktury>" + rodzaj + "</RodzajFaktury>" + korekta +
            "<FaWiersz><NrWierszaFa>1</NrWierszaFa><P_7>Kabel HDMI</P_7><P_8A>szt.</P_8A><P_8B>2</P_8B><P_9A>100.00</P_9A><P_11>200.00</P_11><P_12>23</P_12></FaWiersz>" +
            "<FaWiersz><NrWierszaFa>2</NrWierszaFa><P_7>Książka</P_7><P_8A>szt.</P_8A><P_8B>3</P_8B><P_9A>20.00</P_9A><P_11>60.00</P_11><P_12>8</P_12></FaWiersz>" +
            "<Platnosc><TerminPlatnosci><Termin>2026-01-19</Termin></TerminPlatnosci><FormaPlatnosci>6</FormaPlatnosci></Platnosc></Fa></Faktura>";

        /// <summary>An access token of the company, signed in with its KSeF token through the program's client.</summary>
        static string Dostep(KSeFOnLine ksef, string nip, string token)
        {
            // Sign-in takes three calls: the challenge for the NIP, then the KSeF token answered
            // with that challenge and its timestamp, and finally the resulting authentication
            // token redeemed for the access token returned here.
            JsonNode wyzwanie = ksef.AuthChallenge(nip, KSeFOnLine.IdentifierTypeNIP);
            JsonNode uwierzytelnienie = ksef.AuthToken(wyzwanie["challenge"].ToString(), nip, token, wyzwanie["timestamp"].ToString());
            return ksef.AuthRedeem(uwierzytelnienie["authenticationToken"]["token"].ToString())["accessToken"]["token"].ToString();
        }

        /// <summary>The invoice sent to KSeF in a session of its own, as another company's program sends it.</summary>
        internal static void WyslijJako(string nip, string token, string xml)
        {
            var ksef = new KSeFOnLine();
            string dostep = Dostep(ksef, nip, token);
            // The session's reference number is needed both to send into the session and to close
            // it; the null-conditional index makes a null reply fail the assertion instead of
            // throwing.
            string sesja = ksef.SessionOnlineOpen(dostep)["referenceNumber"].ToString();
            Assert.NotNull(ksef.SessionOnlineSendInvoice(dostep, sesja, xml)?["referenceNumber"]);
            ksef.SessionOnlineClose(dostep, sesja);
        }

        static void OpenFaktura(string db)
        {
            StandIn();
            FakturaDb.Open(db, Aplikacja.FakturaVAT);
            // Naming a type of the Faktura WinForms assembly makes the test load that assembly;
            // the assertion itself always holds, as Type.Assembly is never null.
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorDaneFirmy).Assembly);
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
        }

        internal static void Close(params Form[] forms)
        {
            foreach (Form form in forms)
            {
                // Forms are closed before they are disposed. A new FormController then undoes the
                // SaveAs controller the certificate test installs, and settings and database are
                // closed so the next test can open its own file.
                form.Close();
                form.Dispose();
            }
            Controller.IController = new FormController();
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>Konfiguracja ▸ KSeF: the way of logging in and the token, saved through the form.</summary>
        static List<string> Konfiguracja(int metoda, string token = null)
        {
            // Formularz opens the configuration through the controller and runs the filling step;
            // the list it returns holds the messages shown, so callers assert it empty for a save
            // without messages. The token field is only filled when a token is given, so switching
            // to the certificate method leaves the token field as it is.
            var konfiguracja = new ConfigurationFaktura();
            return Formularz(() => Controller.Update(konfiguracja, 0),
                () => Wpisz(konfiguracja, new[] { ("KSeF.AuthorizationMethod", (object)metoda) }.Concat(token == null ? new (string, object)[0] : new[] { ("KSeF.Token2", (object)token) }).ToArray()));
        }

        /// <summary>A saved invoice to the buyer of one item at 23%, numbered as given, made in the program's editors.</summary>
        static long Faktura(string numer, string nabywca, string nip, decimal cena)
        {
            // The numbering is committed before the document is inserted, so the new invoice takes
            // the given number, which later shows up in the visualised page and, for "7 / 2026",
            // collides with an invoice KSeF already holds.
            var numeracja = new EditorWyborNumeracji();
            numeracja.Update(Dokument.DokumentSprzedazFaktura);
            numeracja["NUMERACJA"].Value = 3;
            numeracja["NUMER"].Value = numer;
            numeracja["WYLICZANIE"].Value = 2;
            numeracja.Commit();
            var dokument = new EditorDokument();
            dokument.CreateChoice();
            dokument.Choice.Id = Dokument.DokumentSprzedazFaktura;
            dokument.Insert();
            Wpisz(dokument, ("PLATNIK_NAZWA", nabywca), ("PLATNIK_NIP", nip), ("PLATNIK_ADRES", "Długa 5"), ("PLATNIK_KOD", "09-411"), ("PLATNIK_MIEJSCOWOSC", "Płock"));
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = "Gotówka";
            // OwnerView ties the position editor to the document's BrowserPozycje grid, so
            // committing it adds the line to this document; First throws if the document has no
            // such section.
            var pozycja = new EditorPozycja { OwnerView = dokument.Sections.Cast<EditorSection>().Select(s => s.Grid).First(g => g is BrowserPozycje) };
            pozycja.Insert();
            pozycja["NAZWA"].Value = "Kabel HDMI";
            pozycja["JM_IDENTYFIKATOR"].Value = "szt.";
            pozycja["ILOSC"].Value = 2m;
            pozycja["VAT_IDENTYFIKATOR"].Value = "23%";
            // A gross unit price at 23% over two units: 123 gives 246.00 gross (200.00 net), and
            // 61.50 gives 123.00 gross (100.00 net).
            pozycja["CENA_BRUTTO"].Value = cena;
            pozycja.Commit();
            dokument.Commit();
            return dokument.Id;
        }

        /// <summary>The rows of the records selected in the list, as the user selects them with Ctrl.</summary>
        static void Zaznacz(FormBrowser form, params long[] ids)
        {
            // The grid is the one named like the browser. Each row's first column is taken as the
            // record id and compared with ids, and DoEvents lets the selection reach the browser
            // before SelectedCount is checked.
            var siatka = All(form).OfType<DataGridView>().First(g => g.Name == form.Browser.Name);
            foreach (DataGridViewRow wiersz in siatka.Rows)
                wiersz.Selected = ids.Contains(Utils.ToLong(((DataRowView)wiersz.DataBoundItem).Row[0]));
            Application.DoEvents();
            Assert.Equal(ids.Length, form.Browser.SelectedCount);
        }

        static IEnumerable<Option> Opcje(Options options)
        {
            // The foreach casts each item to Option, giving a typed sequence that the LINQ in
            // Opcja can work on.
            foreach (Option option in options)
                yield return option;
        }

        /// <summary>The option of the caption, on the tool bar or in one of its drop-downs, clicked.</summary>
        internal static void Opcja(FormBrowser form, string caption) =>
            Opcje(form.Browser.Options).SelectMany(o => o.Options != null ? Opcje(o.Options).Prepend(o) : new[] { o }).First(o => o.Caption == caption).OnClick(null, EventArgs.Empty);

        /// <summary>Runs the window's messages until the condition holds (ten seconds at most).</summary>
        internal static void Czekaj(Func<bool> warunek)
        {
            // The condition is checked once more after the loop, so a wait that runs out fails the
            // test here rather than at a later assertion; DoEvents keeps the window's messages
            // flowing while the test thread sleeps.
            for (int i = 0; i < 200 && !warunek(); i++)
            {
                Thread.Sleep(50);
                Application.DoEvents();
            }
            Assert.True(warunek());
        }

        /// <summary>
        /// Each call reads the row anew, so the waits see statuses written while sending.
        /// </summary>
        static DataRow Naglowek(long id) => DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);

        [Fact]
        public void TwoInvoicesSentFromTheRegisterGetTheirKSeFNumbersAndOneIsVisualisedFromKSeF()
        {
            OpenFaktura("ksef_faktura");
            Assert.Empty(Konfiguracja(TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny, TokenFirmy));
            // Two invoices to the same buyer, at 246.00 and 123.00 gross, so that one sending
            // carries both.
            long[] ids = { Faktura("7 / 2026", "Nabywca Sp. z o.o.", "7740001454", 123m), Faktura("8 / 2026", "Nabywca Sp. z o.o.", "7740001454", 61.50m) };
            var form = Lista(typeof(BrowserDokumenty));
            try
            {
                Zaznacz(form, ids);
                // Dialogs.Answer says Yes to each question and returns the texts asked. The wait
                // runs inside it, so the sending has finished when it returns. With two rows
                // selected, the question is in the plural.
                var messages = Dialogs.Answer(DialogResult.Yes, () =>
                {
                    Opcja(form, "Wyślij dokument do KSeF...");
                    Czekaj(() => ids.All(id => Utils.ToInt(Naglowek(id)["STATUS_KSEF"]) == TalroVia.KSeF.StatusKSeF.Wyslany));
                });
                Assert.Equal(new[] { "Czy jesteś pewien, że chcesz wysłać zaznaczone dokumenty do KSeF?" }, messages);
                foreach (long id in ids)
                {
                    DataRow naglowek = Naglowek(id);
                    Assert.True(Utils.ToBool(naglowek["WYSLANY_DO_KSEF"]));
                    // Each number starts with 5260250274, the NIP of the company that issued these
                    // invoices.
                    Assert.Matches(@"^5260250274-\d{8}-[0-9A-F]{12}-[0-9A-F]{2}$", naglowek["KSEF_REFERENCE_NUMBER"].ToString());
                }
                // The list keeps its own DataTable, so the test waits again until every row in it
                // shows STATUS_KSEF 200 before it visualises anything.
                Czekaj(() => form.Browser.DataTable.Rows.Cast<DataRow>().All(r => Utils.ToInt(r["STATUS_KSEF"]) == 200));

                // The second invoice shown from KSeF: its number and fields through the stylesheet.
                form.Browser.Id = ids[1];
                string strona = null;
                // Prowadz runs the option and handles the window that opens with the Krok step.
                // Here that is the browser window, whose Address points at a local HTML file that
                // is read back before the window is closed; the returned messages must be empty.
                messages = Prowadz(() => Opcja(form, "Wizualizuj dokument..."), Krok<FormWebBrowser>(f =>
                {
                    strona = File.ReadAllText(new Uri(f.Address).LocalPath);
                    f.Close();
                }));
                Assert.Empty(messages);
                Assert.Contains("Numer KSeF: <b>" + Naglowek(ids[1])["KSEF_REFERENCE_NUMBER"] + "</b>", strona);
                Assert.Contains("<td>8 / 2026</td>", strona);
            }
            finally { Close(form); }
        }

        [Fact]
        public void KSeFWindowDownloadsAPurchaseSentToTheCompanyShowsItAndMakesItASettledDocument()
        {
            OpenFaktura("ksef_okno");
            // The other company sends an invoice naming 5260250274 as buyer, so for the company
            // under test it is a purchase to download.
            WyslijJako("7740001454", TokenNabywcy, FakturaXml("7740001454", "5260250274", "FV 12/2026"));
            // The list asks for the invoices stored up to now, given to the second.
            Thread.Sleep(1000);
            Assert.Empty(Konfiguracja(TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny, TokenFirmy));
            var form = Lista(typeof(BrowserDokumentyKSeF));
            try
            {
                Opcja(form, "Pobierz");
                // Both conditions are needed: KSeF.Przetwarzanie must be false and the list must
                // hold its one row.
                Czekaj(() => !TalroVia.KSeF.KSeF.Przetwarzanie && form.Browser.DataTable.Rows.Count == 1);
                DataRow wiersz = form.Browser.DataTable.Rows[0];
                Assert.Equal(DokumentKSeFTyp.Zakup, Utils.ToInt(wiersz["DOCUMENT_TYPE"]));
                Assert.Equal("FV 12/2026", wiersz["INVOICE_NUMBER"]);
                Assert.Equal("7740001454", wiersz["CONTRACTOR_IDENTIFIER"]);
                // 310.80 is FakturaXml's P_15: 200.00 + 46.00 + 60.00 + 4.80.
                Assert.Equal(310.80m, Convert.ToDecimal(wiersz["GROSS_AMOUNT"]));
                string numer = wiersz["KSEF_NUMBER"].ToString();
                // Setting Browser.Id makes this record the current one for the options that
                // follow.
                form.Browser.Id = Utils.ToLong(wiersz["ID__KSEF_DOCUMENT"]);

                string strona = null;
                Assert.Empty(Prowadz(() => Opcja(form, "Wizualizuj"), Krok<FormWebBrowser>(f => { strona = File.ReadAllText(new Uri(f.Address).LocalPath); f.Close(); })));
                Assert.Contains("<td>Dostawca Sp. z o.o.</td>", strona);
                Assert.Contains("Numer KSeF: <b>" + numer + "</b>", strona);

                Zaznacz(form, form.Browser.Id);
                Assert.Equal(new[] { "Czy na pewno przenieść dokument?", "Dokument został przeniesiony." },
                    Dialogs.Answer(DialogResult.Yes, () => Opcja(form, "Przenieś")));
                // The moved record becomes a purchase invoice found by its KSeF number. The seller
                // of the XML becomes the payer, the town is taken from AdresL2 without its postal
                // code, and the whole gross stays due in KWOTA_POZOSTALO.
                DataRow dokument = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("KSEF_REFERENCE_NUMBER", numer));
                Assert.Equal(Dokument.DokumentZakupFaktura, Utils.ToLong(dokument["ID_DOKUMENT"]));
                Assert.Equal("7740001454", dokument["PLATNIK_NIP"]);
                Assert.Equal("Płock", dokument["PLATNIK_MIEJSCOWOSC"]);
                Assert.Equal(310.80m, Convert.ToDecimal(dokument["KWOTA_POZOSTALO"]));
                // Lines come over with their gross values: 2 x 100.00 + 23% gives 246.00, and 3 x
                // 20.00 + 8% gives 64.80; InvariantCulture keeps the dot in the formatted amounts.
                Assert.Equal(new[] { "Kabel HDMI 23% 246.00", "Książka 8% 64.80" }, DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + dokument["ID_NAGLOWEK"], "LP", "").Rows
                    .Cast<DataRow>().Select(p => p["NAZWA"] + " " + p["VAT_IDENTYFIKATOR"] + " " + Convert.ToDecimal(p["WARTOSC_BRUTTO"]).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));

                // "Rozlicz" opens the document's settlement: one payment of the whole amount.
                Assert.Empty(Prowadz(() => Opcja(form, "Rozlicz"),
                    Krok<FormEditor>(f =>
                    {
                        // The steps follow the windows in the order they open: in the first editor
                        // Dodaj is clicked and then the save button, then the choice window, then
                        // the last editor. Save buttons are matched by the editor's ButtonText,
                        // falling back to "&Zapisz".
                        All(f).OfType<Button>().First(b => b.Text == "Dodaj").PerformClick();
                        All(f).OfType<Button>().First(b => b.Text == (f.Editor.ButtonText ?? "&Zapisz")).PerformClick();
                    }),
                    Krok<FormChoice>(f =>
                    {
                        var drzewo = All(f).OfType<TreeView>().Single();
                        // The second child of the tree's first node is selected before Wybierz, so
                        // a change in the tree's order would pick another entry.
                        drzewo.SelectedNode = drzewo.Nodes[0].Nodes[1];
                        All(f).OfType<Button>().First(b => b.Text == "&Wybierz").PerformClick();
                    }),
                    Krok<FormEditor>(f => All(f).OfType<Button>().First(b => b.Text == (f.Editor.ButtonText ?? "&Zapisz")).PerformClick())));
                dokument = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("KSEF_REFERENCE_NUMBER", numer));
                // Settling marks both the document (ROZLICZONY) and the downloaded KSeF record
                // (PAID).
                Assert.True(Utils.ToBool(dokument["ROZLICZONY"]));
                Assert.True(Utils.ToBool(DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", numer))["PAID"]));
            }
            finally { Close(form); }
        }

        [Fact]
        public void ABillSentFromTheRachunekProgramGetsItsKSeFNumber()
        {
            StandIn();
            RachunekDb.Open("ksef_rachunek");
            Assert.NotNull(typeof(TalroVia.Rachunek.WinForms.FormEditorDaneFirmy).Assembly);
            // The Rachunek company has NIP 7740001454 and signs in below with TokenNabywcy, so its
            // bill's KSeF number must start with that NIP.
            Settings.WriteString("DaneFirmy", "NIP", "7740001454");
            Settings.WriteString("Wydruk", "TrescStopki", "Sprzedawca zwolniony podmiotowo z podatku VAT");
            var konfiguracja = new TalroVia.Rachunek.ConfigurationRachunek();
            Assert.Empty(Formularz(() => Controller.Update(konfiguracja, 0),
                () => Wpisz(konfiguracja, ("KSeF.AuthorizationMethod", TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny), ("KSeF.Token2", TokenNabywcy))));
            var numeracja = new TalroVia.Rachunek.EditorWyborNumeracji();
            // Yearly numbering with "3 / 2026" is committed before the bill is inserted.
            numeracja.Update(0);
            numeracja["Dokumenty.Numeracja"].Value = TalroVia.Rachunek.RodzajNumeracji.Roczna;
            numeracja["Dokumenty.Numer"].Value = "3 / 2026";
            numeracja.Commit();
            var rachunek = new TalroVia.Rachunek.EditorDokument();
            rachunek.CreateChoice();
            rachunek.Choice.Id = TalroVia.Rachunek.Dokument.Rachunek;
            rachunek.Insert();
            Wpisz(rachunek, ("PLATNIK_NAZWA", "Firma Testowa"), ("PLATNIK_NIP", "5260250274"), ("PLATNIK_ADRES", "Prosta 1"), ("PLATNIK_KOD", "00-001"), ("PLATNIK_MIEJSCOWOSC", "Warszawa"));
            rachunek["PLATNOSC_IDENTYFIKATOR"].Value = "przelew";
            // The position editor is tied to the first section that has a grid, and the bill line
            // is 1 x 250.00 entered as CENA.
            var pozycja = new TalroVia.Rachunek.EditorPozycja { OwnerView = rachunek.Sections.Cast<EditorSection>().Select(c => c.Grid).First(g => g != null) };
            pozycja.Insert();
            pozycja["NAZWA"].Value = "Usługa projektowa";
            pozycja["JM_IDENTYFIKATOR"].Value = "usł.";
            pozycja["ILOSC"].Value = 1m;
            pozycja["CENA"].Value = 250m;
            pozycja.Commit();
            rachunek.Commit();
            var form = Lista(typeof(TalroVia.Rachunek.BrowserDokumenty));
            try
            {
                // Only Browser.Id is set, a single record, so the question is in the singular.
                form.Browser.Id = rachunek.Id;
                Assert.Equal(new[] { "Czy jesteś pewien, że chcesz wysłać zaznaczony dokument do KSeF?" }, Dialogs.Answer(DialogResult.Yes, () =>
                {
                    Opcja(form, "Wyślij dokument do KSeF...");
                    Czekaj(() => Utils.ToInt(Naglowek(rachunek.Id)["STATUS_KSEF"]) == StatusKSeF.Wyslany);
                }));
                Assert.Matches(@"^7740001454-\d{8}-[0-9A-F]{12}-[0-9A-F]{2}$", Naglowek(rachunek.Id)["KSEF_REFERENCE_NUMBER"].ToString());
                Assert.True(Utils.ToBool(Naglowek(rachunek.Id)["WYSLANY_DO_KSEF"]));
            }
            finally { Close(form); }
        }

        [Fact]
        public void ATokenMadeInKSeFSignsInUntilRevokedAndAnEnrolledCertificateLoadedInKonfiguracjaSignsInAfter()
        {
            OpenFaktura("ksef_konfiguracja");
            // This test's store folder also receives the certificate and key files written below.
            string folder = Environment.GetEnvironmentVariable("TALROVIA_KSEF_STORE");
            // In KSeF (its web application, here the program's client) a token is made for the company.
            var ksef = new KSeFOnLine();
            string dostep = Dostep(ksef, "5260250274", TokenFirmy);
            // The new token is made with the access of the company's own token. Its value goes
            // into Konfiguracja, and its reference number is used later to revoke it.
            JsonNode nowy = ksef.CreateToken(dostep, "Token do faktur", true, true, false, false, false, false);
            Assert.Empty(Konfiguracja(TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny, nowy["token"].ToString()));
            // A number absent from the store gives an empty string, but the call still signs in,
            // and the outcome shows in Status and Zalogowany.
            Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture("5260250274-20260105-000000000000-00"));
            Assert.Equal("Gotowy", TalroVia.KSeF.KSeF.Status);

            // Revoked, it no longer signs in: the program's state says so.
            ksef.DeleteToken(dostep, nowy["referenceNumber"].ToString());
            // Restart empties the session kept from the first sign-in, so the revoked token is
            // actually tried again.
            Restart();
            Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture("5260250274-20260105-000000000000-00"));
            Assert.Equal("Błąd autoryzacji", TalroVia.KSeF.KSeF.Status);
            Assert.False(TalroVia.KSeF.KSeF.Zalogowany);

            // A certificate enrolled from a request made with the company's data, loaded with its key in Konfiguracja ▸ KSeF.
            var generator = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            generator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
            var klucze = generator.GenerateKeyPair();
            JsonNode dane = ksef.GetCertificateDate(dostep);
            var podmiot = new Org.BouncyCastle.Asn1.X509.X509Name(
                new List<Org.BouncyCastle.Asn1.DerObjectIdentifier> { Org.BouncyCastle.Asn1.X509.X509Name.CN, new Org.BouncyCastle.Asn1.DerObjectIdentifier("2.5.4.97"), Org.BouncyCastle.Asn1.X509.X509Name.C },
                new List<string> { dane["commonName"].ToString(), dane["organizationIdentifier"].ToString(), "PL" });
            // The PKCS#10 request is signed with the private key using SHA-256 with RSA, and it is
            // sent as Base64 of its DER encoding.
            var wniosek = new Org.BouncyCastle.Pkcs.Pkcs10CertificationRequest("SHA256WITHRSA", podmiot, klucze.Public, null, klucze.Private);
            Assert.NotNull(ksef.CertificatesEnrollments(dostep, "Certyfikat programu", "Authentication", Convert.ToBase64String(wniosek.GetEncoded()))?["referenceNumber"]);
            // The first certificate of the query is taken, which relies on the fresh store holding
            // only this enrolment.
            string numer = ksef.CertificatesQuery(dostep)["certificates"][0]["certificateSerialNumber"].ToString();
            string certyfikat = Path.Combine(folder, "certyfikat.pem"), klucz = Path.Combine(folder, "klucz.pem");
            // The retrieved Base64 certificate is wrapped in PEM markers. The key is written by
            // PemWriter, and disposing the StreamWriter flushes it to the file.
            File.WriteAllText(certyfikat, "-----BEGIN CERTIFICATE-----\n" + ksef.CertificatesRetrieve(dostep, numer)["certificates"][0]["certificate"] + "\n-----END CERTIFICATE-----\n");
            using (var pisz = new StreamWriter(klucz))
                new Org.BouncyCastle.OpenSsl.PemWriter(pisz).WriteObject(klucze.Private);
            var kontroler = new SaveAs();
            // SaveAs replaces the controller. Its OpenPath, set before each click on a field's
            // Button_ button, is the file that field receives.
            Controller.IController = kontroler;
            var ladowanie = new EditorLadowanieCertyfikatu();
            Assert.Equal(new[] { "Certyfikat został zapisany." }, Formularz(() => Controller.Update(ladowanie, 0), () =>
            {
                var okno = Application.OpenForms.OfType<FormEditor>().Last();
                foreach (var (pole, plik) in new[] { ("KSeF.Certyfikat.Certyfikat", certyfikat), ("KSeF.Certyfikat.KluczPrywatny", klucz) })
                {
                    kontroler.OpenPath = plik;
                    All(okno).OfType<Button>().First(b => b.Name == "Button_" + pole).PerformClick();
                }
                Wpisz(ladowanie, ("KSeF.Certyfikat.Haslo", "haslo"));
            }));
            // Settings keep only the certificate's file name, not its full path.
            Assert.Equal("certyfikat.pem", Settings.ReadString("KSeF.Certyfikat", "Certyfikat", ""));
            // No token is passed, so only the method switches to the certificate.
            Assert.Empty(Konfiguracja(TalroVia.MetodaAutoryzacjiKSeF.Certyfikat));
            Restart();
            Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture("5260250274-20260105-000000000000-00"));
            Assert.Equal("Gotowy", TalroVia.KSeF.KSeF.Status);
            Assert.True(TalroVia.KSeF.KSeF.Zalogowany);
            // Close without forms still swaps out the SaveAs controller and closes settings and
            // database.
            Close();
        }

        [Fact]
        public void EachInvoiceOfASendingGetsItsOwnStatusAndOneKSeFRefusesStaysUnsentWithItsCode()
        {
            OpenFaktura("ksef_statusy");
            // Invoice 7 of the year was sent to KSeF already, by another installation of the company's program.
            WyslijJako("5260250274", TokenFirmy, FakturaXml("5260250274", "7740001454", "7 / 2026"));
            Konfiguracja(TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny, TokenFirmy);
            long siodma = Faktura("7 / 2026", "Nabywca Sp. z o.o.", "7740001454", 123m), osma = Faktura("8 / 2026", "Nabywca Sp. z o.o.", "7740001454", 61.50m);
            bool wyslane = false;
            // WyslijFaktury takes the header ids as one comma-separated string and calls the
            // callback when done; both invoices go in one session, as the equal
            // SESSION_REFERENCE_NUMBER below shows.
            TalroVia.KSeF.KSeF.WyslijFaktury(siodma + ", " + osma, () => wyslane = true);
            Czekaj(() => wyslane);
            DataRow odrzucona = Naglowek(siodma), przyjeta = Naglowek(osma);
            // The refused invoice keeps its own element reference and the code DokumentIstnieje,
            // with no KSeF number and WYSLANY_DO_KSEF false, while the other invoice gets a
            // number.
            Assert.Equal(StatusKSeF.DokumentIstnieje, Utils.ToInt(odrzucona["STATUS_KSEF"]));
            Assert.Equal("Dokument był już wysłany", new StatusKSeF().First(s => s.Id == StatusKSeF.DokumentIstnieje).Value);
            Assert.False(Utils.ToBool(odrzucona["WYSLANY_DO_KSEF"]));
            Assert.Equal("", odrzucona["KSEF_REFERENCE_NUMBER"].ToString());
            Assert.Equal(przyjeta["SESSION_REFERENCE_NUMBER"], odrzucona["SESSION_REFERENCE_NUMBER"]);
            Assert.NotEqual(przyjeta["ELEMENT_REFERENCE_NUMBER"], odrzucona["ELEMENT_REFERENCE_NUMBER"]);
            Assert.Equal(StatusKSeF.Wyslany, Utils.ToInt(przyjeta["STATUS_KSEF"]));
            Assert.True(Utils.ToBool(przyjeta["WYSLANY_DO_KSEF"]));
            Assert.StartsWith("5260250274-", przyjeta["KSEF_REFERENCE_NUMBER"].ToString());
            Close();
        }

        [Fact]
        public void ASessionIsResumedWithTheRefreshTokenAndARefusedRefreshSignsInAgainWithTheToken()
        {
            OpenFaktura("ksef_sesja");
            Konfiguracja(TalroVia.MetodaAutoryzacjiKSeF.TokenAutoryzacyjny, TokenFirmy);
            const string brak = "5260250274-20260105-000000000000-00";
            // Asking for a number KSeF does not hold returns an empty string, yet the call signs
            // in first, which stores a refresh token in the KSeF settings.
            Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture(brak));
            string odswiezenie = Settings.ReadString("KSeF", "RefreshToken", "");
            Assert.NotEqual("", odswiezenie);

            // The next start resumes the session with the refresh token, which stays.
            Restart();
            Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture(brak));
            Assert.True(TalroVia.KSeF.KSeF.Zalogowany);
            Assert.Equal(odswiezenie, Settings.ReadString("KSeF", "RefreshToken", ""));

            // A refresh token KSeF does not know is dropped, and the token signs in again with a new one.
            Settings.WriteString("KSeF", "RefreshToken", "nieznany");
            Restart();
            Assert.Equal("", TalroVia.KSeF.KSeF.PobierzFakture(brak));
            Assert.True(TalroVia.KSeF.KSeF.Zalogowany);
            Assert.NotEqual("", Settings.ReadString("KSeF", "RefreshToken", ""));
            Assert.NotEqual("nieznany", Settings.ReadString("KSeF", "RefreshToken", ""));
            Assert.NotEqual(odswiezenie, Settings.ReadString("KSeF", "RefreshToken", ""));
            Close();
        }

        [Fact]
        public void DownloadedInvoicesBecomeDocumentsOfTheirKindAndCurrencyAndAgainTheSameDocument()
        {
            // The import tests open the database without StandIn and feed the XML straight to
            // KSeFImport.
            FakturaDb.Open("ksef_import", Aplikacja.FakturaVAT);
            try
            {
                // Import takes the XML, a KSeF number and a third string. The first invoice is
                // given twice with the same KSeF number, yet the count below shows only two
                // documents. The korekta argument also carries KursWalutyZ, since it lands right
                // after RodzajFaktury.
                var import = new KSeFImport();
                import.Import(FakturaXml("7740001454", "5260250274", "FV 20/2026", waluta: "<KodWaluty>EUR</KodWaluty>", korekta: "<KursWalutyZ>4.25</KursWalutyZ>"), "7740001454-20260105-0000000000A1-01", "aGFzaA==");
                import.Import(FakturaXml("7740001454", "5260250274", "KOR 1/2026", "KOR", korekta: "<PrzyczynaKorekty>Zwrot towaru</PrzyczynaKorekty>" +
                    "<DaneFaKorygowanej><DataWystFaKorygowanej>2026-01-02</DataWystFaKorygowanej><NrFaKorygowanej>FV 12/2026</NrFaKorygowanej></DaneFaKorygowanej>"), "7740001454-20260105-0000000000B2-02", "aGFzaA==");
                import.Import(FakturaXml("7740001454", "5260250274", "FV 20/2026", waluta: "<KodWaluty>EUR</KodWaluty>", korekta: "<KursWalutyZ>4.25</KursWalutyZ>"), "7740001454-20260105-0000000000A1-01", "aGFzaA==");

                // Sorted by NUMER, "FV 20/2026" comes before "KOR 1/2026".
                DataRow[] dokumenty = DataBase.Select("*", "NAGLOWEK", "", "NUMER", "").Rows.Cast<DataRow>().ToArray();
                Assert.Equal(new[] { "FV 20/2026", "KOR 1/2026" }, dokumenty.Select(d => d["NUMER"].ToString()));
                DataRow walutowa = dokumenty[0], korekta = dokumenty[1];
                Assert.Equal(Dokument.DokumentZakupFakturaWalutowa, Utils.ToLong(walutowa["ID_DOKUMENT"]));
                Assert.Equal("EUR", walutowa["WALUTA_IDENTYFIKATOR"]);
                Assert.Equal(4.25m, Convert.ToDecimal(walutowa["WALUTA_KURS"]));
                Assert.Equal(310.80m, Convert.ToDecimal(walutowa["SUMA_BRUTTO"]));
                // The PLN gross is 310.80 x 4.25 = 1320.90.
                Assert.Equal(1320.90m, Convert.ToDecimal(walutowa["SUMA_BRUTTO_PLN"]));
                Assert.Equal(2, DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + walutowa["ID_NAGLOWEK"], "", "").Rows.Count);
                Assert.Equal(Dokument.DokumentZakupFakturaKorekta, Utils.ToLong(korekta["ID_DOKUMENT"]));
                // The corrected invoice's number and the reason come from DaneFaKorygowanej and
                // PrzyczynaKorekty, and the payer is again the seller of the XML.
                Assert.Equal("FV 12/2026", korekta["NUMER_KOREKTY"]);
                Assert.Equal("Zwrot towaru", korekta["POWOD_KOREKTY"]);
                Assert.Equal("7740001454", korekta["PLATNIK_NIP"]);
            }
            finally { Close(); }
        }

        [Fact]
        public void AnExemptItemWithoutQuantityCountsInTheNetTotalAnAdvanceKeepsItsRatesAndAnInvoiceOfOthersIsLeftOut()
        {
            FakturaDb.Open("ksef_import_zw", Aplikacja.FakturaVAT);
            try
            {
                // The first XML gets a third line with only a value and rate "zw", no unit or
                // quantity, plus P_13_7 of 50.00, with P_15 raised to 360.80. The second is an
                // advance (ZAL), and the third names buyer NIP 1132854331 instead of the company's
                // 5260250274.
                var import = new KSeFImport();
                import.Import(FakturaXml("7740001454", "5260250274", "FV 21/2026").Replace("<P_15>310.80</P_15>", "<P_13_7>50.00</P_13_7><P_15>360.80</P_15>")
                    .Replace("</FaWiersz><Platnosc>", "</FaWiersz><FaWiersz><NrWierszaFa>3</NrWierszaFa><P_7>Usługa</P_7><P_11>50.00</P_11><P_12>zw</P_12></FaWiersz><Platnosc>"), "7740001454-20260105-0000000000C3-03", "aGFzaA==");
                import.Import(FakturaXml("7740001454", "5260250274", "FZAL 2/2026", "ZAL"), "7740001454-20260105-0000000000D4-04", "aGFzaA==");
                import.Import(FakturaXml("7740001454", "1132854331", "FV 22/2026"), "7740001454-20260105-0000000000E5-05", "aGFzaA==");

                DataRow[] dokumenty = DataBase.Select("*", "NAGLOWEK", "", "NUMER", "").Rows.Cast<DataRow>().ToArray();
                // Only two documents result, because the invoice to the other buyer is left out.
                Assert.Equal(new[] { "FV 21/2026", "FZAL 2/2026" }, dokumenty.Select(d => d["NUMER"].ToString()));
                // Net 310 = 200 + 60 + 50, VAT 50.80 = 46.00 + 4.80 with nothing on the exempt
                // line, and gross 360.80.
                Assert.Equal((310m, 50.80m, 360.80m), (Convert.ToDecimal(dokumenty[0]["SUMA_NETTO"]), Convert.ToDecimal(dokumenty[0]["SUMA_VAT"]), Convert.ToDecimal(dokumenty[0]["SUMA_BRUTTO"])));
                Assert.Equal(3, DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + dokumenty[0]["ID_NAGLOWEK"], "", "").Rows.Count);
                // The advance keeps one VAT summary row per rate of its lines, 8 and 23 when
                // ordered by VAT_STAWKA.
                Assert.Equal(new[] { 8m, 23m }, DataBase.Select("*", "ZESTAWIENIE_VAT", "RODZAJ = 4 AND ID_NAGLOWEK = " + dokumenty[1]["ID_NAGLOWEK"], "VAT_STAWKA", "").Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["VAT_STAWKA"])));
            }
            finally { Close(); }
        }
    }
}
