/*
 * Exercises the program's sales documents, both through the document list's options and forms and
 * directly through its editors, each test against its own named database and edition. Static
 * helpers save a kind's numbering and pricing, create a document of a kind with a fixed buyer, add
 * items through an item editor tied to the document's items grid, and read back header rows,
 * amounts and the rate-keyed VAT summary. Form-driven tests pass Prowadz an answer for message
 * boxes, the action that opens the first form, and ordered steps, and compare its result with the
 * expected message texts. Each step built by Krok or Edytor claims only its own form. Settings and
 * database are closed in finally, so this also happens after a failed assertion.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Faktura;
using TalroVia.Faktura.WinForms;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// A sales invoice with several items, a correction, a realised proforma and an order realised
    /// into an invoice (Sprzedaż i magazyn) of the Faktura program through
    /// its document list and forms, then the rules they rest on: totals and VAT by rate, a
    /// correction's differences, a currency invoice's amounts in złoty, numbering.
    /// </summary>
    public class SalesDocumentTests
    {
        /// <summary>
        /// The current year, taken once; it ends each yearly number the tests expect, e.g. "7 / " +
        /// Rok.
        /// </summary>
        static readonly int Rok = DateTime.Now.Year;

        /// <summary>
        /// Opens the test database for the edition; only the order test passes the
        /// sales-and-warehouse edition, the others take the default.
        /// </summary>
        static void Open(string db, Aplikacja edition = Aplikacja.FakturaVAT)
        {
            FakturaDb.Open(db, edition);
            // The program's forms (FormEditorDokument ...) are found in its assembly, loaded here.
            Assert.NotNull(typeof(FormEditorDokument).Assembly);
            // Company account 1 becomes the account of a new invoice, so no bank lookup is made.
            Settings.WriteString("DaneFirmy", "Konto1", "61 1090 1014 0000 0712 1981 2874");
        }

        /// <summary>
        /// Settings are closed before the database; each test calls this from its finally block.
        /// </summary>
        static void Close()
        {
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>The numbering and way of pricing of a kind, as FormEditorWyborNumeracji saves them.</summary>
        static void Numeracja(long rodzaj, int numeracja, string numer, int wyliczanie = WyliczanieCen.OdNetto)
        {
            var editor = new EditorWyborNumeracji();
            // Update loads the kind's numbering record, so Commit saves the three fields for that
            // kind; new documents of the kind are numbered and priced from them, and a kind set up
            // this way is not asked for again, while the first test shows the question when
            // nothing was saved.
            editor.Update(rodzaj);
            editor["NUMERACJA"].Value = numeracja;
            editor["NUMER"].Value = numer;
            editor["WYLICZANIE"].Value = wyliczanie;
            editor.Commit();
        }

        /// <summary>A new document of the kind, as chosen in the editor's choice.</summary>
        static EditorDokument Dokument(long rodzaj)
        {
            var dokument = new EditorDokument();
            // The kind is set on the choice before Insert, so the new document is created as that
            // kind with that kind's numbering and pricing.
            dokument.CreateChoice();
            dokument.Choice.Id = rodzaj;
            dokument.Insert();
            // The buyer and cash payment are fixed; the document returned is not saved yet, so
            // callers add items and Commit, or Rollback as Numer does.
            dokument["PLATNIK_NAZWA"].Value = "Nabywca Sp. z o.o.";
            dokument["PLATNIK_ADRES"].Value = "Długa 5";
            dokument["PLATNIK_KOD"].Value = "09-400";
            dokument["PLATNIK_MIEJSCOWOSC"].Value = "Płock";
            dokument["PLATNOSC_IDENTYFIKATOR"].Value = "Gotówka";
            return dokument;
        }

        /// <summary>An item added in the document's items grid; the price is net or gross as the document prices.</summary>
        static long Pozycja(EditorDokument dokument, string nazwa, decimal ilosc, decimal cena, string vat, decimal rabat = 0)
        {
            // OwnerView ties the item to the document's items grid, so the committed item belongs
            // to that document.
            var pozycja = new EditorPozycja { OwnerView = dokument.BrowserPozycje };
            pozycja.Insert();
            pozycja["NAZWA"].Value = nazwa;
            pozycja["ILOSC"].Value = ilosc;
            pozycja["VAT_IDENTYFIKATOR"].Value = vat;
            // The same cena goes into CENA when the document prices from net and into CENA_BRUTTO
            // otherwise; e.g. 1m in the gross test is a gross price.
            pozycja[dokument["WYLICZANIE"].AsInt == WyliczanieCen.OdNetto ? "CENA" : "CENA_BRUTTO"].Value = cena;
            pozycja["RABAT"].Value = rabat;
            pozycja.Commit();
            // The items grid reloads after an insert, as its Dodaj does.
            dokument.BrowserPozycje.Open();
            // After the reload the grid is put back on the item just added; the id returned is
            // that committed item's.
            dokument.BrowserPozycje.Id = pozycja.Id;
            return pozycja.Id;
        }

        /// <summary>
        /// The document's whole header row; the id is a long, so concatenating it into the filter
        /// keeps the filter numeric.
        /// </summary>
        static DataRow Naglowek(long id) => DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + id);

        /// <summary>
        /// One header amount as decimal, e.g. Kwota(id, "SUMA_BRUTTO").
        /// </summary>
        static decimal Kwota(long id, string kolumna) => Convert.ToDecimal(Naglowek(id)[kolumna]);

        /// <summary>The document's VAT summary (kind 1) by rate: net, VAT, gross, with the PLN columns when asked.</summary>
        static Dictionary<string, decimal[]> ZestawienieVAT(long id, bool pln = false)
        {
            // The suffix switches to the złoty columns, e.g. WARTOSC_NETTO_PLN instead of
            // WARTOSC_NETTO.
            string p = pln ? "_PLN" : "";
            // Keyed by the rate's identifier, so ToDictionary throws if a rate has two rows; each
            // value is {net, VAT, gross}, the order the tests' expected arrays use.
            return DataBase.Select("*", "ZESTAWIENIE_VAT", "RODZAJ = 1 AND ID_NAGLOWEK = " + id, "", "").Rows.Cast<DataRow>()
                .ToDictionary(r => (string)r["VAT_IDENTYFIKATOR"], r => new[] { Convert.ToDecimal(r["WARTOSC_NETTO" + p]), Convert.ToDecimal(r["WARTOSC_VAT" + p]), Convert.ToDecimal(r["WARTOSC_BRUTTO" + p]) });
        }

        /// <summary>The page of the form's section, brought to the front as the user clicks its tab.</summary>
        static TabPage Zakladka(Form form, string text)
        {
            // Single throws when no page or several pages carry the text; DoEvents lets the tab
            // change be processed before the page's controls are read or clicked.
            var page = All(form).OfType<TabPage>().Single(t => t.Text == text);
            ((TabControl)page.Parent).SelectedTab = page;
            Application.DoEvents();
            return page;
        }

        /// <summary>The document kind picked in the choice window, as the user double-clicks it.</summary>
        static void Wybierz(Form form, long rodzaj)
        {
            // Only the second level of the tree is searched, the kinds under each top node; First
            // throws if no node's Tag carries the kind's Id.
            var tree = All(form).OfType<TreeView>().Single();
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => ((DataFieldListItem)n.Tag).Id == rodzaj);
            // The ampersand marks the button's access key in WinForms text, so it is part of the
            // text matched.
            Kliknij(form, "&Wybierz");
        }

        /// <summary>A step for the form of an editor of the type, taken once gotowy (when given) says so.</summary>
        static Func<Form, bool> Edytor<T>(Action<FormEditor> act, Func<bool> gotowy = null) where T : Editor => f =>
        {
            // Any other form gets false and is left to other steps; gotowy holds the step back
            // until an earlier step has run, as the order test does with the contractor list.
            if (!(f is FormEditor form) || !(form.Editor is T) || (gotowy != null && !gotowy()))
                return false;
            act(form);
            return true;
        };

        static void Zamknij(FormBrowser form)
        {
            // The list form is disposed after closing; each test that opens a list calls this in
            // finally.
            form.Close();
            form.Dispose();
        }

        [Fact]
        public void InvoiceWithItemsAtTwoRatesIsIssuedFromTheListWithItsNumberAndVATSummary()
        {
            Open("tests_sales_invoice");
            // The document list; its Dodaj option starts the whole flow below.
            var lista = Lista(typeof(BrowserDokumenty));
            try
            {
                // Taken in order by the two item forms: 2 × 100.50 at 23% with 10% off, and 3 ×
                // 33.33 at 8%.
                var pozycje = new Queue<(string nazwa, decimal ilosc, decimal cena, string vat, decimal rabat)>(new[]
                {
                    ("Usługa projektowa", 2m, 100.50m, "23%", 10m),
                    ("Konsultacja", 3m, 33.33m, "8%", 0m)
                });
                // Filled inside the form steps and asserted only after Prowadz returns.
                FormEditor dokument = null;
                int stawki = 0;
                decimal suma = 0;
                // OK answers each message box; the steps claim in turn the kind choice, the
                // numbering editor, the document form and two item forms.
                var messages = Prowadz(DialogResult.OK, () => Opcja(lista, "Dodaj"),
                    Krok<FormChoice>(f => Wybierz(f, TalroVia.Faktura.Dokument.DokumentSprzedazFaktura)),
                    // The first invoice asks for its numbering and way of pricing.
                    Edytor<EditorWyborNumeracji>(f =>
                    {
                        f.Editor["NUMERACJA"].Value = RodzajNumeracji.Roczna;
                        f.Editor["NUMER"].Value = "7 / " + Rok;
                        f.Editor["WYLICZANIE"].Value = WyliczanieCen.OdNetto;
                        Zapisz(f);
                    }),
                    Edytor<EditorDokument>(f =>
                    {
                        // Kept so the saved document's id can be read after the form has closed.
                        dokument = f;
                        f.Editor["PLATNIK_NAZWA"].Value = "Nabywca Sp. z o.o.";
                        f.Editor["PLATNIK_ADRES"].Value = "Długa 5";
                        f.Editor["PLATNIK_KOD"].Value = "09-400";
                        f.Editor["PLATNIK_MIEJSCOWOSC"].Value = "Płock";
                        f.Editor["PLATNOSC_IDENTYFIKATOR"].Value = "Przelew";
                        // A 14-day term, checked below as the issue date plus 14 days in
                        // DATA_TERMIN.
                        f.Editor["DNI_TERMIN"].Value = 14;
                        // Saved without items first: the program refuses it.
                        Zapisz(f);
                        // Each Dodaj click opens an item form, handled by one DodajPozycje step.
                        var strona = Zakladka(f, "Pozycje");
                        Kliknij(strona, "Dodaj");
                        Kliknij(strona, "Dodaj");
                        // The form shows the totals and the VAT summary of the items added.
                        stawki = All(Zakladka(f, "Zestawienie VAT")).OfType<DataGridView>().Single().Rows.Count;
                        // The gross total as the form displays it, parsed for comparison with
                        // 330.50.
                        suma = Utils.ToDecimal(All(f).Single(c => c.Name == "SUMA_BRUTTO").Text);
                        // This second save, now with items, is the one that stores the invoice.
                        Zapisz(f);
                    }),
                    Edytor<EditorPozycja>(DodajPozycje),
                    Edytor<EditorPozycja>(DodajPozycje));

                // A local function can be used in the steps above before its declaration; Dequeue
                // throws if a third item form appears.
                void DodajPozycje(FormEditor f)
                {
                    var p = pozycje.Dequeue();
                    // The form must be the program's own item form, not just any form editing an
                    // EditorPozycja.
                    Assert.IsType<FormEditorPozycja>(f);
                    f.Editor["NAZWA"].Value = p.nazwa;
                    f.Editor["ILOSC"].Value = p.ilosc;
                    f.Editor["VAT_IDENTYFIKATOR"].Value = p.vat;
                    f.Editor["CENA"].Value = p.cena;
                    f.Editor["RABAT"].Value = p.rabat;
                    Zapisz(f);
                }

                // The only message is the refusal of the save without items.
                Assert.Equal(new[] { "Brak pozycji w dokumencie." }, messages);
                Assert.IsType<FormEditorDokument>(dokument);
                // One summary row per rate: 23% and 8%.
                Assert.Equal(2, stawki);
                Assert.Equal(330.50m, suma);
                long id = dokument.Editor.Id;
                var naglowek = Naglowek(id);
                // The chosen number was used as it was typed.
                Assert.Equal("7 / " + Rok, naglowek["NUMER"]);
                Assert.Equal(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, Convert.ToInt32(naglowek["ID_DOKUMENT"]));
                Assert.Equal("Nabywca Sp. z o.o.", naglowek["PLATNIK_NAZWA"]);
                Assert.Equal("Przelew", naglowek["PLATNOSC_IDENTYFIKATOR"]);
                Assert.False(Convert.ToBoolean(naglowek["ZAPLACONO"]));
                Assert.Equal(Convert.ToDateTime(naglowek["DATA_WYSTAWIENIA"]).Date.AddDays(14), Convert.ToDateTime(naglowek["DATA_TERMIN"]).Date);
                Assert.Equal("61 1090 1014 0000 0712 1981 2874", naglowek["KONTO"]);
                // 2 × 100.50 less 10% = 180.90 at 23%, 3 × 33.33 = 99.99 at 8%.
                Assert.Equal(new[] { 280.89m, 49.61m, 330.50m, 330.50m }, new[] { "SUMA_NETTO", "SUMA_VAT", "SUMA_BRUTTO", "DO_ZAPLATY" }.Select(c => Kwota(id, c)));
                var vat = ZestawienieVAT(id);
                Assert.Equal(new[] { 180.90m, 41.61m, 222.51m }, vat["23%"]);
                Assert.Equal(new[] { 99.99m, 8.00m, 107.99m }, vat["8%"]);
                // The first item's net unit price after discount: 100.50 less 10% = 90.45.
                Assert.Equal(90.45m, Convert.ToDecimal(DataBase.SimpleSelect("CENA_NETTO_RABAT", "POZYCJA", "LP = 1 AND ID_NAGLOWEK = " + id)));
                // The numbering chosen is kept with the kind; the list shows the new invoice.
                var rodzaj = DataBase.TopSelect("*", "DOKUMENT", "ID_DOKUMENT = 2");
                Assert.Equal(RodzajNumeracji.Roczna, Convert.ToInt32(rodzaj["NUMERACJA"]));
                Assert.Equal(WyliczanieCen.OdNetto, Convert.ToInt32(rodzaj["WYLICZANIE"]));
                // The list is left on the new invoice.
                Assert.Equal(id, lista.Browser.Id);
            }
            finally
            {
                Zamknij(lista);
                Close();
            }
        }

        [Fact]
        public void CorrectionAndRealisedProformaAreMadeFromTheListsOptions()
        {
            Open("tests_sales_correction");
            // Invoice numbering is saved ahead, so building the invoice through editors asks
            // nothing; correction numbering is left unset, so the Koryguj flow asks for it.
            Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, RodzajNumeracji.Roczna, "7 / " + Rok);
            var faktura = Dokument(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
            Pozycja(faktura, "Usługa projektowa", 2, 100.50m, "23%", 10);
            Pozycja(faktura, "Konsultacja", 3, 33.33m, "8%");
            faktura.Commit();
            // The proforma kind is numbered on its own, from 1.
            Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaProforma, RodzajNumeracji.Roczna, "1 / " + Rok);
            var proforma = Dokument(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaProforma);
            Pozycja(proforma, "Szkolenie", 1, 500, "23%");
            proforma.Commit();
            var lista = Lista(typeof(BrowserDokumenty));
            try
            {
                // Koryguj: the first item's quantity goes down from 2 to 1; the first correction
                // asks for the numbering of corrections.
                lista.Browser.Id = faktura.Id;
                FormEditor korekta = null;
                var messages = Prowadz(DialogResult.OK, () => Opcja(lista, "Koryguj"),
                    Edytor<EditorWyborNumeracji>(f =>
                    {
                        f.Editor["NUMERACJA"].Value = RodzajNumeracji.Roczna;
                        f.Editor["NUMER"].Value = "1 / " + Rok;
                        Zapisz(f);
                    }),
                    Edytor<EditorDokumentKoryguj>(f =>
                    {
                        korekta = f;
                        var k = (EditorDokument)f.Editor;
                        k["POWOD_KOREKTY"].Value = "Błąd w ilości";
                        k["TYP_KOREKTY"].Value = 2;
                        var pozycja = new EditorPozycja { OwnerView = k.BrowserPozycje };
                        // The correction holds difference rows (ROZNICOWA true); the first one is
                        // opened and its quantity set to the new value.
                        pozycja.Update(Convert.ToInt64(DataBase.SimpleSelect("ID_POZYCJA", "POZYCJA", "LP = 1 AND ROZNICOWA = TRUE AND ID_NAGLOWEK = " + k.Id)));
                        pozycja["ILOSC"].Value = 1m;
                        pozycja.Commit();
                        Zapisz(f);
                    }));
                // No message: the correction is accepted as it is.
                Assert.Empty(messages);
                Assert.IsType<FormEditorDokumentKoryguj>(korekta);
                long id = korekta.Editor.Id;
                var naglowek = Naglowek(id);
                Assert.Equal(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaKorekta, Convert.ToInt32(naglowek["ID_DOKUMENT"]));
                // The correction's number carries KOR before the chosen 1 / Rok.
                Assert.Equal("KOR / 1 / " + Rok, naglowek["NUMER"]);
                Assert.Equal(faktura.Id, Convert.ToInt64(naglowek["ID_NAGLOWEK_POWIAZANY"]));
                // NUMER_KOREKTY holds the corrected invoice's number, next to its id in
                // ID_NAGLOWEK_POWIAZANY.
                Assert.Equal("7 / " + Rok, naglowek["NUMER_KOREKTY"]);
                Assert.Equal("Błąd w ilości", naglowek["POWOD_KOREKTY"]);
                Assert.Equal("Nabywca Sp. z o.o.", naglowek["PLATNIK_NAZWA"]);
                // One 90.45 net item less at 23%.
                Assert.Equal(new[] { -90.45m, -111.25m }, new[] { "SUMA_NETTO", "SUMA_BRUTTO" }.Select(c => Kwota(id, c)));
                // Four item rows for two invoice items: a before row and a difference row for
                // each.
                Assert.Equal(4L, DataFunctions.Count("POZYCJA", "ID_NAGLOWEK = " + id));

                // Realizuj: the proforma becomes a paid invoice with the next invoice number; the
                // program asks whether the proforma is to be deleted (no).
                lista.Browser.Id = proforma.Id;
                FormEditor realizacja = null;
                // No answers the delete question, so the proforma is kept.
                messages = Prowadz(DialogResult.No, () => Opcja(lista, "Realizuj"),
                    Krok<FormChoice>(f => Wybierz(f, TalroVia.Faktura.Dokument.DokumentSprzedazFaktura)),
                    Edytor<EditorDokumentRealizuj>(f => { realizacja = f; Zapisz(f); }));
                Assert.Equal(new[] { "Czy chcesz usunąć realizowany dokument?" }, messages);
                id = realizacja.Editor.Id;
                naglowek = Naglowek(id);
                Assert.Equal(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, Convert.ToInt32(naglowek["ID_DOKUMENT"]));
                // The next invoice number after 7, the correction having its own counter.
                Assert.Equal("8 / " + Rok, naglowek["NUMER"]);
                Assert.Equal(proforma.Id, Convert.ToInt64(naglowek["ID_NAGLOWEK_POWIAZANY"]));
                // Realising the proforma gives a paid invoice; realising an order, in the next
                // test, gives an unpaid one.
                Assert.True(Convert.ToBoolean(naglowek["ZAPLACONO"]));
                // 500 net plus 23% VAT, 115, gives 615.
                Assert.Equal(new[] { 500m, 615m }, new[] { "SUMA_NETTO", "SUMA_BRUTTO" }.Select(c => Kwota(id, c)));
                Assert.Equal(1L, DataFunctions.Count("POZYCJA", "ID_NAGLOWEK = " + id));
                var zrodlo = Naglowek(proforma.Id);
                // The proforma is marked realised and settled, with its gross 615 recorded as
                // paid.
                Assert.True(Convert.ToBoolean(zrodlo["ZREALIZOWANY"]));
                Assert.True(Convert.ToBoolean(zrodlo["ROZLICZONY"]));
                Assert.Equal(615m, Convert.ToDecimal(zrodlo["KWOTA_ZAPLACONO"]));

                // A proforma is not corrected and an invoice is not realised: the program says so.
                long dokumenty = DataFunctions.Count("NAGLOWEK", "");
                lista.Browser.Id = proforma.Id;
                // No steps are given: only the refusal message appears.
                messages = Prowadz(DialogResult.OK, () => Opcja(lista, "Koryguj"));
                Assert.Equal(new[] { "Tego dokumentu nie można korygować." }, messages);
                lista.Browser.Id = faktura.Id;
                messages = Prowadz(DialogResult.OK, () => Opcja(lista, "Realizuj"));
                Assert.Equal(new[] { "Tego dokumentu nie można realizować." }, messages);
                Assert.Equal(dokumenty, DataFunctions.Count("NAGLOWEK", ""));
            }
            finally
            {
                Zamknij(lista);
                Close();
            }
        }

        [Fact]
        public void OrderFromACustomerIsRealisedIntoAnInvoiceOnce()
        {
            // The sales-and-warehouse edition, whose order list is opened below.
            Open("tests_sales_order", Aplikacja.SprzedazMagazyn);
            Settings.WriteBool("DaneFirmy", "VAT", true);
            Settings.WriteBool("Dokumenty", "TypyOsobno", true);
            // Invoice numbering is saved ahead, so realising the order goes from the kind choice
            // straight to the invoice editor.
            Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, RodzajNumeracji.Roczna, "1 / " + Rok);
            var lista = Lista(typeof(BrowserDokumentyZamowieniaOdOdbiorcow));
            try
            {
                FormEditor zamowienie = null;
                bool bezKontrahenta = false;
                var messages = Prowadz(DialogResult.OK, () => Opcja(lista, "Dodaj"),
                    Krok<FormChoice>(f => Wybierz(f, TalroVia.Faktura.Dokument.DokumentSprzedazZamowienie)),
                    Edytor<EditorWyborNumeracji>(f =>
                    {
                        // Monthly numbering, so the order number is 1 / month / year.
                        f.Editor["NUMERACJA"].Value = RodzajNumeracji.Miesieczna;
                        f.Editor["NUMER"].Value = "1 / " + DateTime.Now.Month + " / " + Rok;
                        Zapisz(f);
                    }),
                    // The buyer is picked from the contractors when the order opens: not this time.
                    f => { if (!(f is FormBrowser b) || !b.IsDictionary) return false; b.Close(); bezKontrahenta = true; return true; },
                    Edytor<EditorDokument>(f =>
                    {
                        // This step waits on bezKontrahenta, so it is taken only once the
                        // contractor list has been closed by the step before it.
                        zamowienie = f;
                        var z = (EditorDokument)f.Editor;
                        z["PLATNIK_NAZWA"].Value = "Nabywca Sp. z o.o.";
                        z["PLATNIK_ADRES"].Value = "Długa 5";
                        z["PLATNIK_KOD"].Value = "09-400";
                        z["PLATNIK_MIEJSCOWOSC"].Value = "Płock";
                        z["PLATNOSC_IDENTYFIKATOR"].Value = "Przelew";
                        // Items are added through the helper on the form's own editor: 4 × 250 at
                        // 23% and 1 × 100 at 8%.
                        Pozycja(z, "Krzesło", 4, 250, "23%");
                        Pozycja(z, "Dostawa", 1, 100, "8%");
                        Zapisz(f);
                    }, () => bezKontrahenta));
                Assert.Empty(messages);
                long idZamowienia = zamowienie.Editor.Id;
                var naglowek = Naglowek(idZamowienia);
                Assert.Equal(TalroVia.Faktura.Dokument.DokumentSprzedazZamowienie, Convert.ToInt32(naglowek["ID_DOKUMENT"]));
                Assert.Equal("1 / " + DateTime.Now.Month + " / " + Rok, naglowek["NUMER"]);
                // 1000 + 230 VAT + 100 + 8 VAT = 1338.
                Assert.Equal(1338m, Kwota(idZamowienia, "SUMA_BRUTTO"));

                // Realizuj: the order becomes an unpaid invoice with its items; the program asks
                // whether the order is to be deleted (no).
                lista.Browser.Id = idZamowienia;
                FormEditor faktura = null;
                messages = Prowadz(DialogResult.OK, () => Opcja(lista, "Realizuj"),
                    Krok<FormChoice>(f => Wybierz(f, TalroVia.Faktura.Dokument.DokumentSprzedazFaktura)),
                    Edytor<EditorDokumentRealizuj>(f => { faktura = f; Zapisz(f); }));
                Assert.Equal(new[] { "Czy chcesz usunąć realizowany dokument?" }, messages);
                long id = faktura.Editor.Id;
                naglowek = Naglowek(id);
                Assert.Equal(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, Convert.ToInt32(naglowek["ID_DOKUMENT"]));
                // The invoice takes the invoice kind's yearly number, not the order's monthly one.
                Assert.Equal("1 / " + Rok, naglowek["NUMER"]);
                Assert.Equal(idZamowienia, Convert.ToInt64(naglowek["ID_NAGLOWEK_POWIAZANY"]));
                Assert.False(Convert.ToBoolean(naglowek["ZAPLACONO"]));
                // VAT 230 + 8 = 238.
                Assert.Equal(new[] { 1100m, 238m, 1338m }, new[] { "SUMA_NETTO", "SUMA_VAT", "SUMA_BRUTTO" }.Select(c => Kwota(id, c)));
                // The order's items are carried over in LP order.
                Assert.Equal(new[] { "Krzesło", "Dostawa" }, DataBase.Select("NAZWA", "POZYCJA", "ID_NAGLOWEK = " + id, "LP", "").Rows.Cast<DataRow>().Select(r => r["NAZWA"]));
                var zrodlo = Naglowek(idZamowienia);
                Assert.True(Convert.ToBoolean(zrodlo["ZREALIZOWANY"]));
                // The order is marked realised and is not cancelled.
                Assert.False(Convert.ToBoolean(zrodlo["ANULOWANY"]));

                // Realised again: the program asks first, and no answers no.
                long dokumenty = DataFunctions.Count("NAGLOWEK", "");
                lista.Browser.Id = idZamowienia;
                // No answers the warning, so no realisation editor opens and no step follows the
                // kind choice.
                messages = Prowadz(DialogResult.No, () => Opcja(lista, "Realizuj"),
                    Krok<FormChoice>(f => Wybierz(f, TalroVia.Faktura.Dokument.DokumentSprzedazFaktura)));
                Assert.Equal(new[] { "Ten dokument został już zrealizowany. Czy mimo to chcesz go realizować ponownie?" }, messages);
                Assert.Equal(dokumenty, DataFunctions.Count("NAGLOWEK", ""));
            }
            finally
            {
                Zamknij(lista);
                Close();
            }
        }

        [Fact]
        public void VATIsRoundedOncePerRateFromNetOrFromGrossAsTheDocumentPrices()
        {
            Open("tests_sales_vat");
            try
            {
                // From net: three 0.10 items at 23% give VAT 0.07 (0.069), not 3 × 0.02.
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, RodzajNumeracji.Roczna, "1 / " + Rok, WyliczanieCen.OdNetto);
                var netto = Dokument(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
                for (int i = 0; i < 3; i++)
                    Pozycja(netto, "Drobiazg " + i, 1, 0.10m, "23%");
                // 19.99 × 5% = 0.9995 → 1.00.
                Pozycja(netto, "Książka", 1, 19.99m, "5%");
                netto.Commit();
                Assert.Equal(new[] { 0.30m, 0.07m, 0.37m }, ZestawienieVAT(netto.Id)["23%"]);
                Assert.Equal(new[] { 19.99m, 1.00m, 20.99m }, ZestawienieVAT(netto.Id)["5%"]);
                // The header adds the two rates: 0.30 + 19.99 = 20.29 net, 0.07 + 1.00 = 1.07 VAT,
                // 0.37 + 20.99 = 21.36 gross.
                Assert.Equal(new[] { 20.29m, 1.07m, 21.36m }, new[] { "SUMA_NETTO", "SUMA_VAT", "SUMA_BRUTTO" }.Select(c => Kwota(netto.Id, c)));

                // From gross: three 1.00 gross items at 23% give net 2.44 (3 / 1.23), not 3 × 0.81;
                // VAT is what is left of the gross.
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, RodzajNumeracji.Roczna, "", WyliczanieCen.OdBrutto);
                var brutto = Dokument(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
                for (int i = 0; i < 3; i++)
                    Pozycja(brutto, "Drobiazg " + i, 1, 1m, "23%");
                brutto.Commit();
                // The document keeps the pricing it was created with.
                Assert.Equal(WyliczanieCen.OdBrutto, Convert.ToInt32(Naglowek(brutto.Id)["WYLICZANIE"]));
                // 3.00 / 1.23 = 2.439 → 2.44 net, leaving 3.00 − 2.44 = 0.56 VAT.
                Assert.Equal(new[] { 2.44m, 0.56m, 3.00m }, ZestawienieVAT(brutto.Id)["23%"]);
                Assert.Equal(new[] { 2.44m, 0.56m, 3.00m }, new[] { "SUMA_NETTO", "SUMA_VAT", "SUMA_BRUTTO" }.Select(c => Kwota(brutto.Id, c)));
                // Each item alone gives 1.00 / 1.23 = 0.813 → 0.81, so the items sum to 2.43 while
                // the summary holds 2.44.
                Assert.Equal(new[] { 0.81m, 0.81m, 0.81m }, DataBase.Select("WARTOSC_NETTO", "POZYCJA", "ID_NAGLOWEK = " + brutto.Id, "LP", "").Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r[0])));
            }
            finally { Close(); }
        }

        [Fact]
        public void CorrectionHoldsTheInvoiceBeforeAndAfterAndTheirDifferenceByRate()
        {
            Open("tests_sales_differences");
            try
            {
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, RodzajNumeracji.Roczna, "1 / " + Rok);
                // Correction numbering is saved ahead, so InsertLink needs no numbering step.
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaKorekta, RodzajNumeracji.Roczna, "1 / " + Rok);
                var faktura = Dokument(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
                Pozycja(faktura, "Usługa projektowa", 2, 100.50m, "23%", 10);
                Pozycja(faktura, "Konsultacja", 3, 33.33m, "8%");
                faktura.Commit();

                // A list opened in code with the invoice's row selected gives the correction
                // editor the owner and selection the document list would give.
                var browser = new BrowserDokumenty();
                browser.Open();
                browser.Id = faktura.Id;
                browser.SelectedRows.Add(browser.DataTable.Rows.Cast<DataRow>().Single(r => Convert.ToInt64(r["ID_NAGLOWEK"]) == faktura.Id));
                // IdLink and InsertLink tie the correction to the invoice, whose items then appear
                // as before rows and difference rows.
                var korekta = new EditorDokumentKoryguj { OwnerView = browser, IdLink = faktura.Id };
                korekta.CreateChoice();
                // The only correction kind of an invoice is taken without asking, as the list does.
                korekta.Choice.Id = korekta.Choice.OneChoiceId;
                korekta.InsertLink(faktura.Id);
                korekta["POWOD_KOREKTY"].Value = "Błąd w cenie";
                korekta["TYP_KOREKTY"].Value = 2;
                // The first item's price goes up from 100.50 to 110.00; the second item stays.
                var pozycja = new EditorPozycja { OwnerView = korekta.BrowserPozycje };
                pozycja.Update(Convert.ToInt64(DataBase.SimpleSelect("ID_POZYCJA", "POZYCJA", "LP = 1 AND ROZNICOWA = TRUE AND ID_NAGLOWEK = " + korekta.Id)));
                // KOREKTA_CENA on a difference row holds the invoice's price before the
                // correction.
                Assert.Equal(100.50m, pozycja["KOREKTA_CENA"].AsDecimal);
                // The new price less 10% is 99.00 a unit.
                pozycja["CENA"].Value = 110m;
                pozycja.Commit();
                korekta.Commit();

                long id = korekta.Id;
                // Before: the invoice; after: 2 × 99.00 = 198.00 at 23%; the difference is
                // kept by rate, 8% with nothing to correct.
                Assert.Equal(new[] { 280.89m, 49.61m, 330.50m }, new[] { "PRZED_NETTO", "PRZED_VAT", "PRZED_BRUTTO" }.Select(c => Kwota(id, c)));
                // The ROZNICA columns hold the totals after the correction: 198.00 + 99.99 =
                // 297.99 net, 198.00 × 23% = 45.54 plus 8.00 gives 53.54 VAT, 351.53 gross.
                Assert.Equal(new[] { 297.99m, 53.54m, 351.53m }, new[] { "ROZNICA_NETTO", "ROZNICA_VAT", "ROZNICA_BRUTTO" }.Select(c => Kwota(id, c)));
                // The SUMA columns hold the change: 198.00 − 180.90 = 17.10 net, 45.54 − 41.61 =
                // 3.93 VAT, 21.03 gross.
                Assert.Equal(new[] { 17.10m, 3.93m, 21.03m }, new[] { "SUMA_NETTO", "SUMA_VAT", "SUMA_BRUTTO" }.Select(c => Kwota(id, c)));
                Assert.Equal(new[] { 17.10m, 3.93m, 21.03m }, ZestawienieVAT(id)["23%"]);
                // The 8% rate keeps its summary row, with zeros.
                Assert.Equal(new[] { 0m, 0m, 0m }, ZestawienieVAT(id)["8%"]);
                // The row before the correction keeps the invoice's item as it was.
                var przed = DataBase.TopSelect("*", "POZYCJA", "LP = 1 AND ROZNICOWA = FALSE AND ID_NAGLOWEK = " + id);
                // The gross unit price kept is 100.50 × 1.23 = 123.615 → 123.62.
                Assert.Equal(new[] { 2m, 100.50m, 123.62m, 10m, 180.90m }, new[] { "ILOSC", "CENA", "CENA_BRUTTO", "RABAT", "WARTOSC_NETTO" }.Select(c => Convert.ToDecimal(przed[c])));
                // The before row's MNOZNIK is the negative of the difference row's.
                Assert.Equal(-Convert.ToInt32(DataBase.SimpleSelect("MNOZNIK", "POZYCJA", "LP = 1 AND ROZNICOWA = TRUE AND ID_NAGLOWEK = " + id)), Convert.ToInt32(przed["MNOZNIK"]));
            }
            finally { Close(); }
        }

        [Fact]
        public void CurrencyInvoiceConvertsEachItemAtTheRateAndCountsVATInZlotyByRate()
        {
            Open("tests_sales_currency");
            try
            {
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaWalutowa, RodzajNumeracji.Roczna, "1 / " + Rok);
                EditorDokument faktura = null;
                // The exchange rate cannot be fetched here: the program says so and takes the one
                // typed in.
                var messages = Dialogs.Answer(DialogResult.OK, () => faktura = Dokument(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaWalutowa));
                Assert.Equal(new[] { "Nie udało pobrać się kursu walutowego. Zweryfikuj czy kurs przelicznikowy jest prawidłowy." }, messages);
                // A new currency invoice starts in EUR.
                Assert.Equal("EUR", faktura["WALUTA_IDENTYFIKATOR"].AsString);
                // The rate and its table are typed in, since none was fetched.
                faktura["WALUTA_KURS"].Value = 4.2345m;
                faktura["WALUTA_TABELA"].Value = "100/A/NBP/" + Rok;
                // EUR items: 3 × 33.33 = 99.99 and 1 × 10.01, both at 23%.
                Pozycja(faktura, "Licencja", 3, 33.33m, "23%");
                Pozycja(faktura, "Wsparcie", 1, 10.01m, "23%");
                faktura.Commit();

                long id = faktura.Id;
                // EUR: 99.99 + 10.01 = 110.00 net, VAT 25.30. PLN: each item at the rate,
                // 423.41 + 42.39 = 465.80, and VAT of the rate's PLN net, 107.13.
                Assert.Equal(new[] { 110.00m, 25.30m, 135.30m }, ZestawienieVAT(id)["23%"]);
                // 99.99 × 4.2345 = 423.4077 → 423.41 and 10.01 × 4.2345 = 42.3873 → 42.39; VAT
                // 465.80 × 23% = 107.134 → 107.13.
                Assert.Equal(new[] { 465.80m, 107.13m, 572.93m }, ZestawienieVAT(id, true)["23%"]);
                Assert.Equal(new[] { 465.80m, 107.13m, 572.93m, 572.93m }, new[] { "SUMA_NETTO_PLN", "SUMA_VAT_PLN", "SUMA_BRUTTO_PLN", "DO_ZAPLATY_PLN" }.Select(c => Kwota(id, c)));
                // The amount due stays in EUR.
                Assert.Equal(135.30m, Kwota(id, "DO_ZAPLATY"));
                Assert.Equal(new[] { 423.41m, 42.39m }, DataBase.Select("WARTOSC_NETTO_PLN", "POZYCJA", "ID_NAGLOWEK = " + id, "LP", "").Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r[0])));
            }
            finally { Close(); }
        }

        /// <summary>The number a new document of that kind and issue date gets; the document is not kept.</summary>
        static string Numer(long rodzaj, DateTime data)
        {
            // The date is set before NUMER is read, since a monthly number depends on the issue
            // month.
            var dokument = Dokument(rodzaj);
            dokument["DATA_WYSTAWIENIA"].Value = data;
            string numer = dokument["NUMER"].AsString;
            // Rollback drops the document, so repeated calls all count from the same last saved
            // number.
            dokument.Rollback();
            return numer;
        }

        [Fact]
        public void NumberingCountsByKindMonthlyOrYearlyAfterTheLastSavedNumber()
        {
            Open("tests_sales_numbering");
            try
            {
                var dzis = DateTime.Now;
                // The 10th of the previous month, or of February when it is January, so the date
                // is always in another month of the same year.
                var innyMiesiac = new DateTime(dzis.Year, dzis.Month == 1 ? 2 : dzis.Month - 1, 10);
                // Monthly: the chosen number first, then the next; another month starts at 1.
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, RodzajNumeracji.Miesieczna, "12 / " + dzis.Month + " / " + Rok);
                // The first saved invoice takes the chosen number 12 / month / year.
                var pierwsza = Dokument(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura);
                Pozycja(pierwsza, "A", 1, 10, "23%");
                pierwsza.Commit();
                Assert.Equal("12 / " + dzis.Month + " / " + Rok, Naglowek(pierwsza.Id)["NUMER"]);
                // The next number after the saved 12.
                Assert.Equal("13 / " + dzis.Month + " / " + Rok, Numer(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, dzis));
                // No invoice is saved in that month, so its counter starts at 1.
                Assert.Equal("1 / " + innyMiesiac.Month + " / " + Rok, Numer(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, innyMiesiac));

                // Yearly: the highest counter of the year, whatever its month, plus one.
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, RodzajNumeracji.Roczna, "");
                Assert.Equal("13 / " + Rok, Numer(TalroVia.Faktura.Dokument.DokumentSprzedazFaktura, innyMiesiac));

                // Each kind counts on its own: a proforma starts at its chosen number; a
                // correction's number carries "KOR".
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaProforma, RodzajNumeracji.Roczna, "5 / " + Rok);
                // The proforma starts at its own 5, apart from the invoices' counter.
                Assert.Equal("5 / " + Rok, Numer(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaProforma, dzis));
                Numeracja(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaKorekta, RodzajNumeracji.Roczna, "3 / " + Rok);
                // The correction's number is KOR / followed by 3 / Rok.
                Assert.Equal("KOR / 3 / " + Rok, Numer(TalroVia.Faktura.Dokument.DokumentSprzedazFakturaKorekta, dzis));
            }
            finally { Close(); }
        }
    }
}
