using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// Cash and bank (KP/KW, a bank statement imported, the cash report and the bank statement
    /// printed) and contractors (their price agreements, the balance confirmation, the
    /// verification) of the Faktura program, Sprzedaż i magazyn, then the rules
    /// they rest on: the cash report's balance, an imported payment settling the payer's
    /// documents, an agreed price on a document line.
    /// </summary>
    public class CashBankContractorTests
    {
        static readonly int Rok = DateTime.Now.Year;
        const string KontoOdbiorcy = "PL27 1140 2004 0000 3002 0135 5387";

        static void Open(string db)
        {
            FakturaDb.Open(db, Aplikacja.SprzedazMagazyn);
            Assert.NotNull(typeof(TalroVia.Faktura.WinForms.FormEditorRozrachunki).Assembly);
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
        }

        static void Close()
        {
            Controller.IController = new FormController();
            Settings.Close();
            DataBase.Close();
        }

        #region Program's data

        static long Kontrahent(string nazwa, string nip, string konto) => Convert.ToInt64(DataBase.Insert("KONTRAHENT", r =>
        {
            r["NAZWA"] = nazwa;
            r["NIP"] = nip;
            r["ADRES"] = "Długa 5";
            r["KOD"] = "09-411";
            r["MIEJSCOWOSC"] = "Płock";
            r["KONTO"] = konto;
            r["ID_KRAJ"] = 1;
            r["CENA"] = 1;
        })["ID_KONTRAHENT"]);

        /// <summary>A good at 23% with its first price, as EditorKartoteka saves it.</summary>
        static long Towar(string nazwa, decimal cena)
        {
            var towar = new EditorKartoteka();
            towar.Insert();
            towar["IDENTYFIKATOR"].Value = nazwa;
            towar["NAZWA"].Value = nazwa;
            towar["ID_JM"].Value = DataBase.SimpleSelect("ID_JM", "JM", "IDENTYFIKATOR = 'szt.'");
            towar["ID_VAT"].Value = 1L;
            towar["CENA1"].Value = cena;
            towar.Commit();
            return towar.Id;
        }

        /// <summary>
        /// A saved sales invoice (kind 2, priced from net) for the contractor: its buyer filled in as
        /// the contractor's choice fills it, its lines given by name and net price or by a good.
        /// </summary>
        static EditorDokument Faktura(long kontrahent, string platnosc, int dni, params (string Nazwa, long Towar, decimal Ilosc, decimal Cena)[] pozycje)
        {
            if (DataBase.SimpleSelect("NUMERACJA", "DOKUMENT", "ID_DOKUMENT = 2") is DBNull)
            {
                var numeracja = new EditorWyborNumeracji();
                numeracja.Update(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
                numeracja["NUMERACJA"].Value = RodzajNumeracji.Roczna;
                numeracja["NUMER"].Value = "1 / " + Rok;
                numeracja["WYLICZANIE"].Value = WyliczanieCen.OdNetto;
                numeracja.Commit();
            }
            DataRow k = DataBase.TopSelect("*", "KONTRAHENT", "ID_KONTRAHENT = " + kontrahent);
            var dokument = new EditorDokument();
            dokument.CreateChoice();
            dokument.Choice.Id = TalroVia.Faktura.Dokument.DokumentSprzedazFaktura;
            dokument.Insert();
            dokument.LockNotify();
            dokument["ID_KONTRAHENT"].Value = kontrahent;
            dokument["PLATNIK_NAZWA"].Value = k["NAZWA"];
            dokument["PLATNIK_NIP"].Value = k["NIP"];
            dokument["PLATNIK_ADRES"].Value = k["ADRES"];
            dokument["PLATNIK_KOD"].Value = k["KOD"];
            dokument["PLATNIK_MIEJSCOWOSC"].Value = k["MIEJSCOWOSC"];
            dokument.UnlockNotify();
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = platnosc;
            dokument["DNI_TERMIN"].Value = dni;
            if (platnosc == "Gotówka")
                dokument["ZAPLACONO"].Value = true;
            foreach (var p in pozycje)
                Pozycja(dokument, p.Nazwa, p.Towar, p.Ilosc, p.Cena);
            dokument.Commit();
            return dokument;
        }

        /// <summary>A line of the document: the good chosen prices it, unless a price is given.</summary>
        static EditorPozycja Pozycja(EditorDokument dokument, string nazwa, long towar, decimal ilosc, decimal cena)
        {
            var pozycja = new EditorPozycja { OwnerView = dokument.BrowserPozycje };
            pozycja.Insert();
            if (towar != 0)
                pozycja["ID_KARTOTEKA"].Value = towar;
            else
            {
                pozycja["NAZWA"].Value = nazwa;
                pozycja["VAT_IDENTYFIKATOR"].Value = "23%";
            }
            pozycja["ILOSC"].Value = ilosc;
            if (cena != 0)
                pozycja["CENA"].Value = cena;
            pozycja.Commit();
            return pozycja;
        }

        static DataRow Naglowek(long id) => DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);

        static DataRow Rozrachunek(string numer) => DataBase.TopSelect("*", "ROZRACHUNKI", DataFunctions.WhereEquals("NUMER", numer));

        /// <summary>A statement file of the bank written where the tests keep their files.</summary>
        static string Wyciag(string nazwa, string tresc, Encoding kodowanie)
        {
            string plik = Path.Combine(Path.GetTempPath(), "h4-" + nazwa);
            File.WriteAllText(plik, tresc, kodowanie);
            return plik;
        }

        /// <summary>
        /// An MT940 statement (the structured :86: of the Polish banks: ~20 the title, ~32 the
        /// party, ~30/~31 its bank and account, ~38 its IBAN) of one payment in and one out.
        /// </summary>
        static string WyciagMT940(DateTime data, decimal wplata) => Wyciag("wyciag.sta", string.Join("\r\n",
            ":20:WYCIAG/" + data.ToString("MM/yyyy"),
            ":25:/PL61109010140000071219812874",
            ":28C:" + data.Month + "/1",
            ":60F:C" + data.ToString("yyMMdd") + "PLN1000,00",
            ":61:" + data.ToString("yyMMddMMdd") + "C" + wplata.ToString("0.00").Replace('.', ',') + "NTRFNONREF//OP" + data.ToString("yyyyMMdd") + "01",
            ":86:020~00PRZELEW PRZYCHODZACY~20Zaplata za fakture~27Odbiorca Sp. z o.o.~29Dluga 5 09-411 Plock~3011402004~310000300201355387~32Odbiorca Sp. z o.o.~38PL27114020040000300201355387",
            ":61:" + data.ToString("yyMMddMMdd") + "D50,00NTRFNONREF//OP" + data.ToString("yyyyMMdd") + "02",
            ":86:020~00PRZELEW WYCHODZACY~20Oplata za abonament~27Dostawca Internetu~3010500099~317603123456789123~38PL10105000997603123456789123",
            ":62F:C" + data.ToString("yyMMdd") + "PLN" + (1000 + wplata - 50).ToString("0.00").Replace('.', ','),
            "-", ""), Encoding.ASCII);

        #endregion

        #region Forms

        static void Kliknij(Control form, string text) => All(form).OfType<Button>().First(b => b.Text == text && b.Visible).PerformClick();

        static void Zapisz(FormEditor form) => Kliknij(form, form.Editor.ButtonText);

        /// <summary>The page of the form's section, brought to the front as the user clicks its tab.</summary>
        static TabPage Zakladka(Form form, string text)
        {
            var page = All(form).OfType<TabPage>().Single(t => t.Text == text);
            ((TabControl)page.Parent).SelectedTab = page;
            Application.DoEvents();
            return page;
        }

        /// <summary>
        /// Runs an action that opens the program's windows: each window that comes up is handled
        /// by the first unused step that takes it (a step returns false to leave a window), and
        /// message boxes are answered. Returns the messages shown.
        /// </summary>
        static List<string> Prowadz(Action action, params Func<Form, bool>[] kroki)
        {
            var uzyte = new HashSet<int>();
            var obsluzone = new HashSet<Form>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !obsluzone.Contains(f) && f.GetType().FullName != "System.Windows.Forms.MessageBox+MessageBoxForm").ToList())
                {
                    for (int i = 0; i < kroki.Length; i++)
                    {
                        if (uzyte.Contains(i))
                            continue;
                        uzyte.Add(i);
                        obsluzone.Add(form);
                        if (kroki[i](form))
                            break;
                        uzyte.Remove(i);
                        obsluzone.Remove(form);
                    }
                }
            };
            timer.Start();
            blad = null;
            try { return Dialogs.Answer(DialogResult.OK, action); }
            finally
            {
                timer.Stop();
                timer.Dispose();
                if (blad != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(blad).Throw();
            }
        }

        /// <summary>
        /// An editor's form, filled in from its own message loop, so that a window its buttons
        /// open is handled by the steps too.
        /// </summary>
        static Func<Form, bool> Edytor<T>(Action<FormEditor> act) where T : Editor => f =>
        {
            if (!(f is FormEditor form) || !(form.Editor is T))
                return false;
            form.BeginInvoke((Action)(() =>
            {
                try { act(form); }
                catch (Exception e) { blad = blad ?? e; }
            }));
            return true;
        };

        /// <summary>The first failure of a step run from a form's message loop, thrown by Prowadz.</summary>
        static Exception blad;

        static Func<Form, bool> Wybor(long id) => f =>
        {
            if (!(f is FormChoice))
                return false;
            var tree = All(f).OfType<TreeView>().Single();
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>().Prepend(n)).First(n => n.Tag is DataFieldListItem item && item.Id == id);
            Kliknij(f, "&Wybierz");
            return true;
        };

        /// <summary>A list shown as a dictionary (the goods to price): its row chosen.</summary>
        static Func<Form, bool> Slownik(Func<DataRow, bool> wiersz) => f =>
        {
            if (!(f is FormBrowser form) || !form.IsDictionary)
                return false;
            form.Browser.Id = Convert.ToInt64(form.Browser.DataTable.Rows.Cast<DataRow>().First(wiersz)[0]);
            Kliknij(form, "&Wybierz");
            return true;
        };

        static void Zamknij(FormBrowser form)
        {
            form.Close();
            form.Dispose();
        }

        #endregion

        #region Prints

        /// <summary>The print of the list with the title, for its rows chosen, with its parameters set ("Section.Key").</summary>
        static PrintItem Wydruk(Browser browser, string title, IEnumerable<DataRow> rows, params (string Name, EditorFieldType Type, object Value)[] values)
        {
            PrintItem item = browser.PrintItems.Cast<PrintItem>().First(i => i.Title == title);
            item.Rows = new System.Collections.ObjectModel.Collection<DataRow>(rows.ToList());
            EditorSection parameters = new EditorSection("");
            foreach (var v in values)
            {
                parameters.AddDataField("", v.Name, v.Type, false);
                parameters[v.Name].Value = v.Value;
            }
            item.SetParameters(parameters);
            return item;
        }

        /// <summary>The print saved through FormController.SaveToPDF; the text of each page.</summary>
        static string[] Pdf(PrintItem item)
        {
            string plik = Path.Combine(Path.GetTempPath(), "h4-" + Guid.NewGuid().ToString("N") + ".pdf");
            Controller.IController = new SaveAs { Path = plik };
            var messages = Dialogs.Answer(DialogResult.OK, () => FormController.SaveToPDF(item, null));
            Controller.IController = new FormController();
            Assert.Empty(messages);
            Assert.True(File.Exists(plik), "no PDF written");
            Process process = Process.Start(new ProcessStartInfo("pdftotext", "-enc UTF-8 -layout \"" + plik + "\" -")
            { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(plik);
            return text.Split('\f').Where(p => p.Trim() != "").ToArray();
        }

        static (string Name, EditorFieldType Type, object Value)[] Okres(DateTime od, DateTime doDnia) => new[]
        {
            ("WyciagRaport.DataOd", EditorFieldType.Date, (object)od),
            ("WyciagRaport.DataDo", EditorFieldType.Date, (object)doDnia)
        };

        #endregion

        [Fact]
        public void CashEntriesAndAnImportedStatementAreKeptSettleTheInvoiceAndArePrinted()
        {
            Open("tests_cash_bank");
            long odbiorca = Kontrahent("Odbiorca Sp. z o.o.", "7740001454", KontoOdbiorcy);
            var faktura = Faktura(odbiorca, "Przelew", 14, ("Wiertarka", 0, 2, 85m));
            var gotowkowa = Faktura(odbiorca, "Gotówka", 0, ("Wkrętarka", 0, 1, 100m));
            string plik = WyciagMT940(DateTime.Today, 209.10m);
            var lista = Lista(typeof(BrowserRozrachunki));
            try
            {
                // KP: the first one asks for the numbering of cash receipts; saved without its
                // amount first, the program refuses it.
                var messages = Prowadz(() => Opcja(lista, "Dodaj"),
                    Wybor(RodzajeRozrachunkow.KP),
                    Edytor<EditorWyborNumeracjiRozrachunkow>(Zapisz),
                    Edytor<EditorRozrachunki>(f =>
                    {
                        Assert.IsType<TalroVia.Faktura.WinForms.FormEditorRozrachunki>(f);
                        f.Editor["UWAGI"].Value = "Wpłata do kasy";
                        f.Editor["KONTRAHENT_NAZWA"].Value = "Jan Nowak";
                        Zapisz(f);
                        f.Editor["PRZYCHOD"].Value = 150m;
                        Zapisz(f);
                    }));
                Assert.Equal(new[] { "Pole \"Kwota wpłaty [zł]\" jest wymagane." }, messages);
                messages = Prowadz(() => Opcja(lista, "Dodaj"),
                    Wybor(RodzajeRozrachunkow.KW),
                    Edytor<EditorWyborNumeracjiRozrachunkow>(Zapisz),
                    Edytor<EditorRozrachunki>(f =>
                    {
                        f.Editor["UWAGI"].Value = "Zakup materiałów";
                        f.Editor["ROZCHOD"].Value = 40m;
                        Zapisz(f);
                    }));
                Assert.Empty(messages);
                Assert.Equal((RodzajeRozrachunkow.KP, 150m, 150m), (Utils.ToLong(Rozrachunek("KP 1 / " + Rok)["ID_ROZRACHUNKI_RODZAJ"]), Utils.ToDecimal(Rozrachunek("KP 1 / " + Rok)["PRZYCHOD_PLN"]), Utils.ToDecimal(Rozrachunek("KP 1 / " + Rok)["POZOSTALO"])));
                Assert.Equal((RodzajeRozrachunkow.KW, 40m), (Utils.ToLong(Rozrachunek("KW 1 / " + Rok)["ID_ROZRACHUNKI_RODZAJ"]), Utils.ToDecimal(Rozrachunek("KW 1 / " + Rok)["ROZCHOD_PLN"])));

                // "Import wyciągu": the payment in comes from the buyer's account, the one out from
                // an account of no contractor.
                Controller.IController = new SaveAs { OpenPath = plik };
                messages = Prowadz(() => Opcja(lista, "Import wyciągu"));
                Controller.IController = new FormController();
                Assert.Empty(messages);
                DataRow wplata = Rozrachunek("OP" + DateTime.Today.ToString("yyyyMMdd") + "01");
                Assert.Equal(RodzajeRozrachunkow.BP, Utils.ToLong(wplata["ID_ROZRACHUNKI_RODZAJ"]));
                Assert.Equal((209.10m, false), (Utils.ToDecimal(wplata["PRZYCHOD_PLN"]), Utils.ToBool(wplata["ROZLICZONY"])));
                Assert.Equal((odbiorca, "7740001454", "Zaplata za fakture"), (Utils.ToLong(wplata["ID_KONTRAHENT"]), wplata["KONTRAHENT_NIP"], wplata["UWAGI"]));
                DataRow wyplata = Rozrachunek("OP" + DateTime.Today.ToString("yyyyMMdd") + "02");
                Assert.Equal((RodzajeRozrachunkow.BW, 50m, "Dostawca Internetu"), (Utils.ToLong(wyplata["ID_ROZRACHUNKI_RODZAJ"]), Utils.ToDecimal(wyplata["ROZCHOD_PLN"]), wyplata["KONTRAHENT_NAZWA"]));
                Assert.True(wyplata["ID_KONTRAHENT"] is DBNull);

                // The list holds the entries and the invoice paid in cash ("Faktura VAT nr ...",
                // joined by the database), and sums them.
                var numery = lista.Browser.DataTable.Rows.Cast<DataRow>().Select(r => r["NUMER"].ToString()).ToList();
                Assert.Contains("Faktura VAT nr " + Naglowek(gotowkowa.Id)["NUMER"], numery);
                Assert.Equal(5, numery.Count);
                Assert.Equal(new[] { 150m + 209.10m + 123m - 40m - 50m, 150m + 209.10m + 123m, 90m }, new[] { 0, 1, 2 }.Select(i => lista.Browser.GridSums[i].Value));

                // "Popraw" of the payment in, then its amount's button: the buyer's open invoice is
                // settled by it.
                lista.Browser.Id = Utils.ToLong(wplata["ID_ROZRACHUNKI"]);
                messages = Prowadz(() => Opcja(lista, "Popraw"),
                    Edytor<EditorRozrachunki>(f =>
                    {
                        All(f).OfType<Button>().Single(b => b.Name == "Button_KWOTA").PerformClick();
                        Zapisz(f);
                    }));
                Assert.Empty(messages);
                DataRow naglowek = Naglowek(faktura.Id);
                Assert.True(Utils.ToBool(naglowek["ROZLICZONY"]));
                Assert.Equal((209.10m, 0m), (Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO"]), Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"])));
                Assert.Equal(DateTime.Today, Utils.ToDateTime(naglowek["DATA_ROZLICZENIA"]).Date);
                wplata = Rozrachunek("OP" + DateTime.Today.ToString("yyyyMMdd") + "01");
                Assert.Equal((true, 0m, 209.10m), (Utils.ToBool(wplata["ROZLICZONY"]), Utils.ToDecimal(wplata["POZOSTALO"]), Utils.ToDecimal(wplata["SUMA_SPLAT"])));

                // The cash report: the cash entries and the invoice paid in cash; the bank
                // statement: the transfers.
                string raport = Pdf(Wydruk(lista.Browser, "Raport kasowy", new DataRow[0], Okres(DateTime.Today.AddDays(-7), DateTime.Today)))[0];
                Assert.Contains("Raport kasowy", raport);
                Assert.Contains("Za okres od " + DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd") + " do " + DateTime.Today.ToString("yyyy-MM-dd"), raport);
                foreach (string tekst in new[] { "KP 1 / " + Rok, "Wpłata do kasy", "KW 1 / " + Rok, "Zakup materiałów", "Faktura VAT nr " + Naglowek(gotowkowa.Id)["NUMER"] })
                    Assert.Contains(tekst, raport);
                Assert.DoesNotContain("OP" + DateTime.Today.ToString("yyyyMMdd"), raport);
                string wyciag = Pdf(Wydruk(lista.Browser, "Wyciąg bankowy", new DataRow[0], Okres(DateTime.Today.AddDays(-7), DateTime.Today)))[0];
                Assert.Contains("Wyciąg bankowy", wyciag);
                Assert.Contains("Zaplata za fakture", wyciag);
                Assert.Contains("Oplata za abonament", wyciag);
                Assert.DoesNotContain("KP 1 / " + Rok, wyciag);
            }
            finally
            {
                Zamknij(lista);
                Close();
            }
        }

        [Fact]
        public void ContractorIsAddedWithAnAgreedPriceAndGetsItsBalanceConfirmation()
        {
            Open("tests_cash_contractors");
            long wiertarka = Towar("Wiertarka", 100m);
            long bezNipu = Kontrahent("Jan Nowak", "", "");
            var lista = Lista(typeof(BrowserKontrahenciDokument));
            try
            {
                // "Dodaj": a NIP that is no Polish NIP is refused; the price of a good agreed in
                // the "Cennik" section (the good chosen from the list, its net price given).
                FormEditor karta = null;
                var messages = Prowadz(() => Opcja(lista, "Dodaj"),
                    Edytor<EditorKontrahent>(f =>
                    {
                        karta = f;
                        // Filled in as typed, without the look-ups of the NIP and the postcode.
                        f.Editor.LockNotify();
                        f.Editor["NIP"].Value = "1234567890";
                        f.Editor["NAZWA"].Value = "Odbiorca Sp. z o.o.";
                        f.Editor["ADRES"].Value = "Długa 5";
                        f.Editor["KOD"].Value = "09-411";
                        f.Editor["MIEJSCOWOSC"].Value = "Płock";
                        f.Editor["KONTO"].Value = KontoOdbiorcy;
                        f.Editor.UnlockNotify();
                        Zapisz(f);
                        f.Editor.LockNotify();
                        f.Editor["NIP"].Value = "7740001454";
                        f.Editor.UnlockNotify();
                        Kliknij(Zakladka(f, "Cennik"), "Dodaj");
                        Zapisz(f);
                    }),
                    Slownik(r => r["NAZWA"].ToString() == "Wiertarka"),
                    Edytor<EditorCennik>(f =>
                    {
                        f.Editor["CENA_NETTO"].Value = 85m;
                        Zapisz(f);
                    }));
                Assert.Equal(new[] { "Nieprawidłowy NIP w polu \"NIP\"." }, messages);
                long id = karta.Editor.Id;
                DataRow kontrahent = DataBase.TopSelect("*", "KONTRAHENT", "ID_KONTRAHENT = " + id);
                Assert.Equal(("Odbiorca Sp. z o.o.", "7740001454", "Płock", KontoOdbiorcy), (kontrahent["NAZWA"], kontrahent["NIP"], kontrahent["MIEJSCOWOSC"], kontrahent["KONTO"]));
                DataRow cena = DataBase.TopSelect("*", "WARUNKI", "ID_KONTRAHENT = " + id);
                Assert.Equal((wiertarka, 85m, 104.55m), (Utils.ToLong(cena["ID_KARTOTEKA"]), Utils.ToDecimal(cena["CENA_NETTO"]), Utils.ToDecimal(cena["CENA_BRUTTO"])));

                // An invoice for it; its previews show the agreed price and the invoice's lines.
                var faktura = Faktura(id, "Przelew", 14, ("Montaż", 0, 2, 85m));
                lista.Browser.Open();
                lista.Browser.Id = id;
                lista.Browser.Preview.Refresh(id);
                var podglady = new List<Grid>();
                foreach (Grid grid in lista.Browser.Preview)
                    podglady.Add(grid);
                Assert.Equal(new[] { "Wiertarka Wiertarka" }, podglady.OfType<BrowserCenniki>().Single().DataTable.Rows.Cast<DataRow>().Select(r => r["IDENTYFIKATOR"] + " " + r["NAZWA"]));
                Assert.Equal(new[] { "Montaż" }, podglady.OfType<BrowserKontrahentPozycje>().Single().DataTable.Rows.Cast<DataRow>().Select(r => r["NAZWA"]));

                // The balance confirmation, parts A and B: the open invoice on the company's side.
                string[] strony = Pdf(Wydruk(lista.Browser, "Potwierdzenie salda", lista.Browser.DataTable.Rows.Cast<DataRow>().Where(r => Utils.ToLong(r["ID_KONTRAHENT"]) == id),
                    ("PotwierdzenieSalda.Data", EditorFieldType.Date, DateTime.Today), ("PotwierdzenieSalda.Termin", EditorFieldType.Integer, 7)));
                Assert.Equal(2, strony.Length);
                Assert.Contains("Odcinek \"A\"", strony[0]);
                Assert.Contains("Odcinek \"B\"", strony[1]);
                foreach (string strona in strony)
                {
                    Assert.Contains("Odbiorca Sp. z o.o.", strona);
                    Assert.Contains("Faktura VAT " + Naglowek(faktura.Id)["NUMER"], strona);
                    Assert.Contains("209,10", strona);
                }
                Assert.Contains("w ciągu 7 dni", strony[0]);

                // "Weryfikuj" asks the register about the NIP; without one the program says so first.
                lista.Browser.Id = bezNipu;
                messages = Prowadz(() => Opcja(lista, "Weryfikuj"));
                Assert.Equal(new[] { "Aby sprawdzić status podatnika VAT podaj NIP kontrahenta." }, messages);
            }
            finally
            {
                Zamknij(lista);
                Close();
            }
        }

        /// <summary>
        /// The cash report sums the cash entries (KP in "Ma", KW in "Winien") and the documents
        /// paid in cash of its period, nothing from before it and no transfers; each page carries
        /// the total of the pages before it over, and the balance is all that came in less all
        /// that went out.
        /// </summary>
        [Fact]
        public void CashReportCarriesItsTotalsOverFromPageToPageToTheBalanceOfItsPeriod()
        {
            Open("tests_cash_report");
            DateTime od = new DateTime(Rok, 1, 1);
            void Wpis(long rodzaj, DateTime data, string numer, decimal kwota) => DataBase.Insert("ROZRACHUNKI", r =>
            {
                r["ID_ROZRACHUNKI_RODZAJ"] = rodzaj;
                r["DATA"] = data;
                r["NUMER"] = numer;
                r["UWAGI"] = "Wpis " + numer;
                r[RodzajeRozrachunkow.Wplata(rodzaj) ? "PRZYCHOD_PLN" : "ROZCHOD_PLN"] = kwota;
                r[RodzajeRozrachunkow.Wplata(rodzaj) ? "PRZYCHOD" : "ROZCHOD"] = kwota;
                r["UKRYTY"] = false;
            });
            Wpis(RodzajeRozrachunkow.KP, od.AddDays(-1), "KP 99 / " + (Rok - 1), 1000m);
            Wpis(RodzajeRozrachunkow.BP, od.AddDays(3), "OP1", 500m);
            for (int i = 1; i <= 30; i++)
            {
                Wpis(RodzajeRozrachunkow.KP, od.AddDays(i), "KP " + i + " / " + Rok, 10m * i);
                Wpis(RodzajeRozrachunkow.KW, od.AddDays(i), "KW " + i + " / " + Rok, 3m * i);
            }
            var gotowkowa = Faktura(Kontrahent("Odbiorca Sp. z o.o.", "7740001454", KontoOdbiorcy), "Gotówka", 0, ("Wkrętarka", 0, 1, 100m));
            DataBase.Command("UPDATE NAGLOWEK SET DATA_SPRZEDAZY = '" + od.AddDays(15).ToString("yyyy-MM-dd") + "' WHERE ID_NAGLOWEK = " + gotowkowa.Id);

            var browser = new BrowserRozrachunki();
            string[] strony = Pdf(Wydruk(browser, "Raport kasowy", new DataRow[0], Okres(od, od.AddDays(40))));

            // In: 10 + 20 + ... + 300 = 4650 and the invoice's 123; out: 3 + 6 + ... + 90 = 1395.
            Assert.True(strony.Length >= 2, strony.Length.ToString());
            string tekst = string.Join("\n", strony);
            Assert.DoesNotContain("KP 99", tekst);
            Assert.DoesNotContain("OP1", tekst);
            Assert.Contains("Faktura VAT nr " + Naglowek(gotowkowa.Id)["NUMER"], tekst);
            // The amounts of the footer's line in the culture's format; a line left blank (the
            // carry-over of the first page) counts as none carried.
            decimal[] Wiersz(string strona, string etykieta)
            {
                string linia = strona.Split('\n').First(l => l.Contains(etykieta));
                decimal[] kwoty = System.Text.RegularExpressions.Regex.Matches(linia.Substring(linia.IndexOf(etykieta) + etykieta.Length), @"\d{1,3}(?:[ ,\u00a0]\d{3})*[.,]\d\d")
                    .Cast<System.Text.RegularExpressions.Match>().Select(m => decimal.Parse(new string(m.Value.Where(char.IsDigit).ToArray())) / 100m).ToArray();
                return kwoty.Length == 0 ? new[] { 0m, 0m } : kwoty;
            }
            decimal[] przeniesienie = { 0m, 0m };
            foreach (string strona in strony)
            {
                decimal[] folio = Wiersz(strona, "Suma folio:"), razem = Wiersz(strona, "Razem:");
                Assert.Equal(przeniesienie, Wiersz(strona, "Przeniesienie z folio:"));
                Assert.Equal(new[] { przeniesienie[0] + folio[0], przeniesienie[1] + folio[1] }, razem);
                przeniesienie = razem;
            }
            Assert.Equal(new[] { 1395m, 4773m }, przeniesienie);
            Assert.Equal(new[] { 3378m }, Wiersz(strony.Last(), "Saldo:"));
            Close();
        }

        [Fact]
        public void CashEntryWithoutAPrefixIsNumberedAfterTheLastOfItsYear()
        {
            Open("tests_cash_no_prefix");
            Settings.WriteInt("Rozrachunki", "Numeracja", 3);
            Settings.WriteString("Rozrachunki", "PrzedrostekKP", "");
            DateTime data = new DateTime(Rok, 2, 1);
            DataBase.Insert("ROZRACHUNKI", r =>
            {
                r["ID_ROZRACHUNKI_RODZAJ"] = RodzajeRozrachunkow.KP;
                r["DATA"] = data;
                r["NUMER"] = "1 / " + Rok;
                r["UKRYTY"] = false;
            });
            Assert.Equal("2 / " + Rok, new Rozrachunki().NadajNumer(0, RodzajeRozrachunkow.KP, data).Trim());
            Close();
        }

        /// <summary>
        /// A payment imported from a statement belongs to the contractor whose account it came
        /// from and settles that contractor's open invoices by their NIP, the one due first
        /// first, as far as the amount goes; the same statement imported again adds nothing.
        /// </summary>
        [Fact]
        public void ImportedPaymentSettlesThePayersInvoicesDueFirstAsFarAsItGoes()
        {
            Open("tests_cash_statement");
            long odbiorca = Kontrahent("Odbiorca Sp. z o.o.", "7740001454", KontoOdbiorcy);
            long inny = Kontrahent("Inny Sp. z o.o.", "5260250274", "");
            var pozniejsza = Faktura(odbiorca, "Przelew", 30, ("Montaż", 0, 2, 100m));
            var wczesniejsza = Faktura(odbiorca, "Przelew", 7, ("Wiertarka", 0, 2, 85m));
            var cudza = Faktura(inny, "Przelew", 1, ("Montaż", 0, 1, 100m));
            // A statement of the bank as its CSV (header line, ";" between, the account quoted).
            string plik = Wyciag("wyciag.csv", string.Join("\r\n",
                "mBank S.A. Bankowość Detaliczna;",
                "#Za okres:;" + DateTime.Today.ToString("dd.MM.yyyy") + ";" + DateTime.Today.ToString("dd.MM.yyyy") + ";",
                "",
                "#Data operacji;#Data księgowania;#Opis operacji;#Tytuł;#Nadawca/Odbiorca;#Numer konta;#Kwota;#Saldo po operacji;",
                DateTime.Today.ToString("yyyy-MM-dd") + ";" + DateTime.Today.ToString("yyyy-MM-dd") + ";PRZELEW PRZYCHODZĄCY;\"Zapłata za faktury\";\"ODBIORCA SP. Z O.O.  DŁUGA 5 09-411 PŁOCK\";'27114020040000300201355387';300,00;1 300,00;",
                DateTime.Today.ToString("yyyy-MM-dd") + ";" + DateTime.Today.ToString("yyyy-MM-dd") + ";PRZELEW PRZYCHODZĄCY;\"Zapłata\";\"NIEZNANY NADAWCA\";'10105000997603123456789123';100,00;1 400,00;",
                ""), Encoding.GetEncoding(1250));

            new RozrachunkiImport().Import(plik);
            new RozrachunkiImport().Import(plik);
            Assert.Equal(2L, DataFunctions.Count("ROZRACHUNKI", ""));
            DataRow obca = DataBase.TopSelect("*", "ROZRACHUNKI", "PRZYCHOD = 100");
            Assert.Equal(("NIEZNANY NADAWCA", true), (obca["KONTRAHENT_NAZWA"], obca["KONTRAHENT_NIP"] is DBNull));

            // "Popraw" of each payment, then its amount's button.
            var lista = Lista(typeof(BrowserRozrachunki));
            try
            {
                foreach (long id in lista.Browser.DataTable.Rows.Cast<DataRow>().Select(r => Utils.ToLong(r["ID_ROZRACHUNKI"])).ToList())
                {
                    lista.Browser.Id = id;
                    Assert.Empty(Prowadz(() => Opcja(lista, "Popraw"),
                        Edytor<EditorRozrachunki>(f =>
                        {
                            All(f).OfType<Button>().Single(b => b.Name == "Button_KWOTA").PerformClick();
                            Zapisz(f);
                        })));
                }
            }
            finally
            {
                Zamknij(lista);
            }

            DataRow a = Naglowek(wczesniejsza.Id), b = Naglowek(pozniejsza.Id), c = Naglowek(cudza.Id);
            Assert.Equal((true, 209.10m, 0m), (Utils.ToBool(a["ROZLICZONY"]), Utils.ToDecimal(a["KWOTA_ZAPLACONO"]), Utils.ToDecimal(a["KWOTA_POZOSTALO"])));
            Assert.Equal((false, 90.90m, 155.10m), (Utils.ToBool(b["ROZLICZONY"]), Utils.ToDecimal(b["KWOTA_ZAPLACONO"]), Utils.ToDecimal(b["KWOTA_POZOSTALO"])));
            Assert.Equal((false, 0m), (Utils.ToBool(c["ROZLICZONY"]), Utils.ToDecimal(c["KWOTA_ZAPLACONO"])));
            DataRow zaplata = DataBase.TopSelect("*", "ROZRACHUNKI", "PRZYCHOD = 300");
            Assert.Equal((odbiorca, true, 0m), (Utils.ToLong(zaplata["ID_KONTRAHENT"]), Utils.ToBool(zaplata["ROZLICZONY"]), Utils.ToDecimal(zaplata["POZOSTALO"])));
            Assert.Equal(new[] { 209.10m, 90.90m }, DataBase.Select("*", "SPLATA", "ID_ROZRACHUNKI = " + zaplata["ID_ROZRACHUNKI"], "KWOTA DESC", "").Rows.Cast<DataRow>().Select(r => Utils.ToDecimal(r["KWOTA"])));
            Assert.Equal(100m, Utils.ToDecimal(DataBase.TopSelect("*", "ROZRACHUNKI", "PRZYCHOD = 100")["POZOSTALO"]));
            Close();
        }

        /// <summary>
        /// A good on a sales document line for a contractor with an agreed price (WARUNKI) is
        /// priced at it; for any other contractor at the good's own price.
        /// </summary>
        [Fact]
        public void AgreedPriceOfTheContractorPricesTheGoodOnItsDocumentLine()
        {
            Open("tests_cash_price");
            long wiertarka = Towar("Wiertarka", 100m);
            long odbiorca = Kontrahent("Odbiorca Sp. z o.o.", "7740001454", KontoOdbiorcy);
            long inny = Kontrahent("Inny Sp. z o.o.", "5260250274", "");
            DataBase.Insert("WARUNKI", r =>
            {
                r["ID_KONTRAHENT"] = odbiorca;
                r["ID_KARTOTEKA"] = wiertarka;
                r["ID_VAT"] = 1;
                r["CENA_NETTO"] = 85m;
                r["CENA_BRUTTO"] = 104.55m;
            });

            var uzgodniona = Faktura(odbiorca, "Przelew", 14, ("", wiertarka, 2, 0m));
            var zwykla = Faktura(inny, "Przelew", 14, ("", wiertarka, 2, 0m));

            DataRow Linia(long id) => DataBase.TopSelect("*", "POZYCJA", "ID_NAGLOWEK = " + id);
            Assert.Equal((85m, 170m), (Utils.ToDecimal(Linia(uzgodniona.Id)["CENA"]), Utils.ToDecimal(Linia(uzgodniona.Id)["WARTOSC_NETTO"])));
            Assert.Equal(209.10m, Utils.ToDecimal(Naglowek(uzgodniona.Id)["SUMA_BRUTTO"]));
            Assert.Equal((100m, 200m), (Utils.ToDecimal(Linia(zwykla.Id)["CENA"]), Utils.ToDecimal(Linia(zwykla.Id)["WARTOSC_NETTO"])));
            Close();
        }
    }
}
