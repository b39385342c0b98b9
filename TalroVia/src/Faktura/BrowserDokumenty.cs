/*
 * Runs the invoice register grid and its subclass views for sales, purchases, stock, orders and
 * the per-item card. The constructor reads the concrete subclass type to set filters, trees,
 * previews and the KSeF status panel, then calls DefiniujKolumny to add columns, summary rows and
 * toolbar options. The Dokumenty* properties combine the edition mode (JestSprzedazMagazyn or
 * JestFakturaVAT) with that type, and DefiniujKolumny, Create, Paste and Delete branch on them.
 * Paste and Delete rewrite related data around the base grid operations and recalculate stock in
 * sales-and-stock mode. OpenGrid swaps in temporary sort expressions, Open honours the one-shot
 * Blokada flag, and the KSeF actions check the selection before handing ids to the static KSeF
 * class.
 */
using Galnevex.Library;
using TalroVia.Rachunek;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Base grid for the document register. Subclass views are told apart by type checks inside
    /// this class, so a new subclass gets its filters, columns and options here instead of through
    /// overrides.
    /// </summary>
    public class BrowserDokumenty : Browser
    {
        /// <summary>
        /// Cached from settings at the end of DefiniujKolumny. SetRowColor paints overdue unsettled
        /// rows red only while this is true, so it reads the cached value rather than the settings
        /// store for each row.
        /// </summary>
        private bool wyroznijNierozliczone = false;
        /// <summary>
        /// Set in Create from the TypyOsobno setting. While it is true, WszystkieDokumenty is
        /// false, so sales-and-stock mode keeps document types in separate views.
        /// </summary>
        private bool typyOsobno = false;
        /// <summary>
        /// Holds the settle option, which is created only for sales or purchase views. In other
        /// views it stays null.
        /// </summary>
        private Option optionRozlicz;
        /// <summary>
        /// Created only for sales or purchase views. AfterSelect switches its caption between post
        /// and unpost to match the current row, and checks it for null first.
        /// </summary>
        private Option optionKsiegowanie;
        /// <summary>
        /// AfterSelect toggles this option's context-menu visibility according to how many rows are
        /// selected.
        /// </summary>
        private Option optionRealizuj;
        /// <summary>
        /// One-shot flag read and cleared by Open. It is set from outside through the Blokada
        /// property.
        /// </summary>
        private bool blokada;


        /// <summary>
        /// Every setup step depends on the concrete subclass, so subclass constructors that call
        /// base() get their own filters, trees and columns without overriding anything.
        /// </summary>
        public BrowserDokumenty()
            : base()
        {
            SetDefaultSize(1050, 750, true);
            TableName = "NAGLOWEK";
            Title = "Rejestr faktur";
            ImageFileName = "dokumenty.png";
            // The default sort key lists the header id first, then the issue date. Both are
            // qualified with the alias that DataFunctions gives the header table.
            SortColumn = DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK DESC, " + DataFunctions.Alias("NAGLOWEK") + ".DATA_WYSTAWIENIA";
            SortDescending = true;
            // The card view of a single item also shows cancelled documents. Every other view
            // hides them.
            if (!(this is BrowserKartotekiDokumenty))
            {
                // A NULL cancellation flag counts the same as FALSE, so documents that never had
                // the flag set stay visible.
                SetWhere(18, "(" + DataFunctions.Alias("NAGLOWEK") + ".ANULOWANY = FALSE OR " + DataFunctions.Alias("NAGLOWEK") + ".ANULOWANY IS NULL)");
            }
            // This handler is shared static state. Each new browser replaces the previous one.
            // While KSeF is processing, the status panel is updated; when processing ends, the
            // view is resynchronised.
            KSeF.KSeF.ZmianaStanu = delegate
            {
                if (KSeF.KSeF.Przetwarzanie)
                {
                    SetInformation(KSeF.KSeF.Oznaczenie, KSeF.KSeF.Status, KSeF.KSeF.Ikona);
                }
                else
                {
                    // The null-conditional call does nothing if no SynchronizeOpen handler has
                    // been assigned.
                    SynchronizeOpen?.Invoke();
                }
            };
            // Columns, summary rows and options are defined here in the constructor, before the
            // preview grids and the left-hand trees are attached.
            DefiniujKolumny();
            // Three preview grids are attached under the main grid: positions, the VAT summary and
            // payments. Only the payments preview receives this browser as its first argument; the
            // others receive null.
            AddGridPreview(new BrowserPozycje(null), "");
            AddGridPreview(new BrowserZestawienieVAT(null, WidokZestawieniaVAT.Podglad), "");
            AddGridPreview(new BrowserSplaty(this, null), "");
            // The first matching type check wins. If one of these browser classes derived from
            // another, the branch order would decide which filter it gets.
            if (this is BrowserDokumentySprzedazy)
            {
                // The date tree counts non-cancelled sales documents but leaves out pro-formas,
                // offers and orders. Each group comes from a Dokument helper as an id list placed
                // inside an IN clause.
                SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK", "(ANULOWANY IS NULL OR ANULOWANY = FALSE) AND ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyZamowienia() + ")", null);
                // The kind tree lists only kinds flagged as used and also drops customer orders.
                // The whole IN/NOT IN chain is wrapped in parentheses, so the used flag applies to
                // every term.
                SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND (ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaOdOdbiorcow() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyZamowienia() + "))", "", "dokumenty.png");
            }
            else if (this is BrowserDokumentyZakupu)
            {
                // Purchase views filter both trees by the purchase kinds. The kind tree also drops
                // supplier orders.
                SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK", "(ANULOWANY IS NULL OR ANULOWANY = FALSE) AND ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")", null);
                SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND (ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaDoDostawcow() + "))", "", "dokumenty.png");
            }
            else if (this is BrowserDokumentyMagazynowe)
            {
                // Stock views use the stock kinds unchanged in both trees, with no exclusions.
                SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK", "(ANULOWANY IS NULL OR ANULOWANY = FALSE) AND ID_DOKUMENT IN (" + Dokument.DokumentyMagazynowe() + ")", null);
                SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT IN (" + Dokument.DokumentyMagazynowe() + ")", "", "dokumenty.png");
            }
            else if (this is BrowserDokumentyZamowieniaOdOdbiorcow)
            {
                // The non-cancelled condition binds only to the first IN. Pro-formas and offers
                // are matched by the OR terms on their own.
                SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK", "(ANULOWANY IS NULL OR ANULOWANY = FALSE) AND ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaOdOdbiorcow() + ") OR ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") OR ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + ")", null);
                // Here the three IN groups sit inside parentheses, so the used flag applies to
                // customer orders, pro-formas and offers alike, unlike the date tree above.
                SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND (ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaOdOdbiorcow() + ") OR ID_DOKUMENT IN (" + Dokument.DokumentyProforma() + ") OR ID_DOKUMENT IN (" + Dokument.DokumentyOferty() + "))", "", "dokumenty.png");
            }
            else if (this is BrowserDokumentyZamowieniaDoDostawcow)
            {
                // Supplier-order views filter both trees by the supplier-order kinds alone.
                SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK", "(ANULOWANY IS NULL OR ANULOWANY = FALSE) AND ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaDoDostawcow() + ")", null);
                SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT IN (" + Dokument.DokumentyZamowieniaDoDostawcow() + ")", "", "dokumenty.png");
            }
            else
            {
                // The fallback view shows every non-cancelled document in its date tree, with no
                // kind filter at all.
                SetLeftTopTreeDate("Daty wystawienia", "DATA_WYSTAWIENIA", "NAGLOWEK", "(ANULOWANY IS NULL OR ANULOWANY = FALSE)", null);
                // In the combined view with stock, kinds 1001–1005 are shown even if they are
                // unused. Without stock, only ids below 1000 are listed.
                if (Faktura.JestSprzedazMagazyn)
                {
                    // This branch uses a category tree, while every other branch uses a flat list.
                    SetLeftBottomTreeCategory("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE OR ID_DOKUMENT IN (1001, 1002, 1003, 1004, 1005)", "", "dokumenty.png");
                }
                else
                {
                    SetLeftBottomTreeList("Rodzaje dokumentów", "NAZWA", "DOKUMENT", "DOKUMENT_UZYTY = TRUE AND ID_DOKUMENT < 1000", "", "dokumenty.png");
                }
            }
            // The document-kind tree is read-only: deleting, pasting and select-all are disabled
            // on it.
            if (IsTreeLeftBottom)
            {
                TreeLeftBottom.IsDelete = false;
                TreeLeftBottom.IsPaste = false;
                TreeLeftBottom.IsSelectAll = false;
            }
            // The lock starts cleared, so the first Open after construction does a real refresh.
            blokada = false;
            // On Cocoa the status panel is filled right away with the fixed ksef.png icon, before
            // StatusKSeF checks availability and login.
            if (Utils.IsCocoa)
            {
                SetInformation(KSeF.KSeF.Oznaczenie, KSeF.KSeF.Status, "ksef.png");
            }
            // If KSeF is unavailable or not logged in, this call leaves the panel as set above, or
            // empty outside Cocoa.
            StatusKSeF();
        }

        /// <summary>
        /// The status is shown and refreshed only when KSeF is available and logged in. Otherwise
        /// the panel keeps what it had.
        /// </summary>
        private void StatusKSeF()
        {
            if (KSeF.KSeF.Dostepny && KSeF.KSeF.Zalogowany)
            {
                SetInformation(KSeF.KSeF.Oznaczenie, KSeF.KSeF.Status, KSeF.KSeF.Ikona);
                // Because Open also calls StatusKSeF, statuses are refreshed on each real grid
                // refresh, not only at construction.
                KSeF.KSeF.OdswiezStatusy();
            }
        }

        /// <summary>
        /// Builds the columns, summary rows, toolbar options and default visible columns. The
        /// Dokumenty* properties and the concrete subclass decide each group, and the
        /// overdue-highlight setting is read last.
        /// </summary>
        protected void DefiniujKolumny()
        {
            // Rows open in EditorDokument. Paste uses the same editor type to rewrite each pasted
            // copy.
            Editor = typeof(EditorDokument);
            // Fields added by name alone, like these two, stay available to the summary condition
            // built below, which tests ANULOWANY and PRZELICZANY.
            AddColumn("ANULOWANY");
            AddColumn("PRZELICZANY");
            if (WszystkieDokumenty)
            {
                // In the combined view the type id is shown through a DokumentTypOdRodzaj
                // formatter instead of as the raw id.
                AddColumn("Typ dokumentu", "ID_DOKUMENT", new DokumentTypOdRodzaj());
            }
            else
            {
                AddColumn("ID_DOKUMENT");
            }
            if (this is BrowserKartotekiDokumenty)
            {
                // The card view's query supplies the kind name as DOKUMENT_NAZWA. Other views take
                // NAZWA from the DOKUMENT table given as the third argument.
                AddColumn("Rodzaj dokumentu", "DOKUMENT_NAZWA");
            }
            else
            {
                AddColumn("Rodzaj dokumentu", "NAZWA", "DOKUMENT");
            }
            AddColumn("Numer dokumentu", "NUMER");
            AddColumn("Dotyczy", "NUMER_DODATKOWY");
            AddColumn("Dotyczy dokumentów", "DOTYCZY_DOKUMENTOW");
            AddColumn("Osoba wystawiająca", "OSOBA_WYSTAWIAJACA");
            AddColumn("Data wystawienia", "DATA_WYSTAWIENIA", GridColumnType.Date);
            if (this is BrowserDokumentyZakupu)
            {
                // DATA_SPRZEDAZY is a single field whose caption depends on the view: purchase
                // date, delivery date, or sale date.
                AddColumn("Data zakupu", "DATA_SPRZEDAZY", GridColumnType.Date);
            }
            else if (this is BrowserDokumentyMagazynowe)
            {
                AddColumn("Data dostawy", "DATA_SPRZEDAZY", GridColumnType.Date);
            }
            else
            {
                AddColumn("Data sprzedaży", "DATA_SPRZEDAZY", GridColumnType.Date);
            }
            // Caption words for the counterparty default to the neutral form and switch for
            // sales-side and purchase-side views. For example, a sales view shows "Nazwa nabywcy",
            // while a stock view shows "Nazwa kontrahenta".
            string sKontrahent = "kontrahenta";
            string Kontrahent = "Kontrahent";
            if (this is BrowserDokumentySprzedazy || this is BrowserDokumentyZamowieniaOdOdbiorcow)
            {
                sKontrahent = "nabywcy";
                Kontrahent = "Nabywca";
            }
            else if (this is BrowserDokumentyZakupu || this is BrowserDokumentyZamowieniaDoDostawcow)
            {
                sKontrahent = "sprzedawcy";
                Kontrahent = "Sprzedawca";
            }
            AddColumn("Nazwa " + sKontrahent, "PLATNIK_NAZWA", GridColumnType.Text);
            AddColumn("NIP " + sKontrahent, "PLATNIK_NIP");
            AddColumn("PESEL " + sKontrahent, "PLATNIK_PESEL");
            AddColumn("Adres " + sKontrahent, "PLATNIK_ADRES");
            AddColumn("Kod pocztowy " + sKontrahent, "PLATNIK_KOD");
            AddColumn("Miejscowość " + sKontrahent, "PLATNIK_MIEJSCOWOSC");
            AddColumn("Kraj " + sKontrahent, "PLATNIK_KRAJ");
            AddColumn("GLN " + sKontrahent, "PLATNIK_GLN");
            AddColumn(Kontrahent + " będący JST", "JST", GridColumnType.Logic);
            AddColumn(Kontrahent + " będący w grupie VAT", "GRUPA_VAT", GridColumnType.Logic);
            AddColumn("NIP odbiorcy", "PODMIOT3_NIP");
            AddColumn("Nazwa odbiorcy", "PODMIOT3_NAZWA", GridColumnType.Text);
            AddColumn("Adres odbiorcy", "PODMIOT3_ADRES");
            AddColumn("Kod pocztowy odbiorcy", "PODMIOT3_KOD");
            AddColumn("Miejscowość odbiorcy", "PODMIOT3_MIEJSCOWOSC");
            AddColumn("Kraj odbiorcy", "PODMIOT3_KRAJ");
            AddColumn("Rola odbiorcy", "PODMIOT3_ROLA", new Podmiot3Rola());
            AddColumn("GLN odbiorcy", "PODMIOT3_GLN");
            // The addressee columns are left out only for a purchase view in an edition other than
            // VAT-invoice, and outside the combined view.
            if (!DokumentyZakupu || Faktura.JestFakturaVAT || WszystkieDokumenty)
            {
                AddColumn("Nazwa adresata", "ADRESAT_NAZWA", GridColumnType.Text);
                AddColumn("Adres adresata", "ADRESAT_ADRES");
                AddColumn("Kod pocztowy adresata", "ADRESAT_KOD");
                AddColumn("Miejscowość adresata", "ADRESAT_MIEJSCOWOSC");
                AddColumn("Kraj adresata", "ADRESAT_KRAJ");
                AddColumn("GLN adresata", "ADRESAT_GLN");
            }
            // The e-mail column is added in every view, even where the other addressee columns are
            // left out.
            AddColumn("E-mail", "ADRESAT_EMAIL");
            AddColumn("Osoba odbierająca", "OSOBA_ODBIERAJACA");
            // Totals come in two sets: PLN-converted fields and the document's own currency.
            AddColumn("Suma netto [zł]", "SUMA_NETTO_PLN", GridColumnType.Currency);
            AddColumn("Suma VAT [zł]", "SUMA_VAT_PLN", GridColumnType.Currency);
            AddColumn("Suma brutto [zł]", "SUMA_BRUTTO_PLN", GridColumnType.Currency);
            AddColumn("Suma netto", "SUMA_NETTO", GridColumnType.Currency);
            AddColumn("Suma VAT", "SUMA_VAT", GridColumnType.Currency);
            AddColumn("Suma brutto", "SUMA_BRUTTO", GridColumnType.Currency);
            AddColumn("Symbol waluty", "WALUTA_SYMBOL");
            // In the VAT-invoice edition DokumentyZakupu is always true, so there this column
            // appears in every view.
            if (DokumentyZakupu || Faktura.JestFakturaVAT)
            {
                AddColumn("Kwota potrąceń na FPPRS [zł]", "POTRACENIA", GridColumnType.Currency);
            }
            AddColumn("Do zapłaty", "DO_ZAPLATY", GridColumnType.Currency);
            AddColumn("Do zapłaty [zł]", "DO_ZAPLATY_PLN", GridColumnType.Currency);
            // Stock views get no payment, settlement or exchange-rate columns. Only the raw
            // currency id and account fields are added there.
            if (!(this is BrowserDokumentyMagazynowe))
            {
                AddColumn("Forma płatności", "PLATNOSC_IDENTYFIKATOR");
                AddColumn("Zapłacono", "ZAPLACONO", GridColumnType.Logic);
                if (this is BrowserDokumentyZakupu || this is BrowserDokumentyZamowieniaDoDostawcow)
                {
                    // Purchase-side views show the bank and account with captions. Other views
                    // keep KONTO as a raw field.
                    AddColumn("Bank", "BANK");
                    AddColumn("Numer konta", "KONTO");
                }
                else
                {
                    AddColumn("KONTO");
                }
                // The raw due date stays in the row because SetRowColor reads DATA_TERMIN
                // directly.
                AddColumn("DATA_TERMIN");
                // The due date and day count are blanked for paid documents, so paid rows never
                // look overdue in these columns.
                AddColumn(0, "Termin płatności", "IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN)", "DATA_TERMIN2", GridColumnType.Date);
                AddColumn(0, "Liczba dni terminu płatności", "IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN)", "DNI_TERMIN2", GridColumnType.Integer);
                // The settled and remaining amounts below each come as a pair: one in the document
                // currency and one in PLN.
                AddColumn("Split payment", "SPLIT_PAYMENT", GridColumnType.Logic);
                AddColumn("Rozliczono", "KWOTA_ZAPLACONO", GridColumnType.Currency);
                AddColumn("Rozliczono [zł]", "KWOTA_ZAPLACONO_PLN", GridColumnType.Currency);
                AddColumn("Rozliczony", "ROZLICZONY", GridColumnType.Logic);
                AddColumn("Data rozliczenia", "DATA_ROZLICZENIA", GridColumnType.Date);
                // The database engine is checked once, when columns are defined, so these
                // expressions stay fixed for the life of the browser.
                if (DataBase.DataBaseEngine == DataBaseEngine.MySql)
                {
                    // MySQL and the other engine need different date functions. Both variants must
                    // keep the same alias so sorting and filters still find the column.
                    AddColumn(0, "Przekroczony termin płatności", "DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY", "PO_TERMINIE", GridColumnType.Logic);
                    // MySQL's DATEDIFF takes the later date first and returns the difference in
                    // days. This is the reverse argument order of the other branch.
                    AddColumn(0, "Liczba dni po terminie", "IF(DATE(DATA_TERMIN) < DATE(NOW) AND NOT ROZLICZONY, DATEDIFF(NOW, DATA_TERMIN), NULL)", "ILOSC_DNI_PO_TERMINIE", GridColumnType.Integer);
                }
                else
                {
                    // Example: due on the 10th and viewed on the 12th gives a DATEDIFF of 2, so
                    // the row is overdue by 2 days. Due today gives 0, which is not overdue.
                    AddColumn(0, "Przekroczony termin płatności", "DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY", "PO_TERMINIE", GridColumnType.Logic);
                    AddColumn(0, "Liczba dni po terminie", "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL)", "ILOSC_DNI_PO_TERMINIE", GridColumnType.Integer);
                }
                AddColumn("Pozostało do rozliczenia", "KWOTA_POZOSTALO", GridColumnType.Currency);
                AddColumn("Pozostało do rozliczenia [zł]", "KWOTA_POZOSTALO_PLN", GridColumnType.Currency);
                AddColumn("Waluta", "WALUTA_IDENTYFIKATOR");
                AddColumn("Kurs walutowy [zł]", "WALUTA_KURS", GridColumnType.Decimal);
            }
            else
            {
                AddColumn("WALUTA_IDENTYFIKATOR");
                AddColumn("KONTO");
            }
            // Cost and margin columns exist only in sales-and-stock mode, and there only for views
            // that sell goods or move stock.
            if (Faktura.JestSprzedazMagazyn)
            {
                if (DokumentySprzedazy || DokumentyZamowieniaOdOdbiorcow || DokumentyMagazynowe)
                {
                    AddColumn("Koszt zakupu netto [zł]", "KOSZT_ZAKUPU_NETTO", GridColumnType.Currency);
                    AddColumn("Koszt zakupu brutto [zł]", "KOSZT_ZAKUPU_BRUTTO", GridColumnType.Currency);
                    AddColumn("Narzut netto [zł]", "MARZA_NETTO", GridColumnType.Currency);
                    AddColumn("Narzut brutto [zł]", "MARZA", GridColumnType.Currency);
                    // Both percentage columns use the Currency column type for formatting.
                    AddColumn("Narzut [%]", "NARZUT_PROCENT", GridColumnType.Currency);
                    AddColumn("Marża [%]", "MARZA_PROCENT", GridColumnType.Currency);
                }
            }
            if (DokumentySprzedazy || DokumentyZakupu)
            {
                // The posting status is shown through StatusKsiegowania. AfterSelect and
                // KsiegowanieClick read the same ZAKSIEGOWANY field and treat 1 as posted.
                AddColumn("Status księgowania", "ZAKSIEGOWANY", new StatusKsiegowania());
            }
            AddColumn("Wysłano e-mailem", "WYSLANY", GridColumnType.Logic);
            if (Faktura.JestFakturaVAT || DokumentySprzedazy)
            {
                AddColumn("Fiskalizowany", "DRUKOWANY", GridColumnType.Logic);
            }
            AddColumn("Realizowany", "ZREALIZOWANY", GridColumnType.Logic);
            if (DokumentySprzedazy)
            {
                // Sales views show the KSeF status and the sent flag. Purchase views reuse
                // WYSLANY_DO_KSEF under a "downloaded from KSeF" caption.
                AddColumn("Status KSeF", "STATUS_KSEF", new TalroVia.KSeF.StatusKSeF());
                AddColumn("Wysłano do KSeF", "WYSLANY_DO_KSEF", GridColumnType.Logic);
                AddColumn("Numer referencyjny KSeF", "KSEF_REFERENCE_NUMBER");
            }
            else if (DokumentyZakupu)
            {
                AddColumn("Pobrany z KSeF", "WYSLANY_DO_KSEF", GridColumnType.Logic);
                AddColumn("Numer referencyjny KSeF", "KSEF_REFERENCE_NUMBER");
            }
            AddColumn("Uwagi", "UWAGI", GridColumnType.Text);
            AddColumn("Notatki", "UWAGI_UKRYTE", GridColumnType.Text);
            // Summary rows are defined for every view except the card view.
            if (!(this is BrowserKartotekiDokumenty))
            {
                string defaultWhere = "(ANULOWANY = FALSE OR ANULOWANY IS NULL)";
                // Unless pro-formas are included in the settings, the totals count only trade
                // documents. Converted documents, and unconverted ones only of the listed kinds,
                // are included.
                if (!Settings.ReadBool("Dokumenty", "UwzglednijProformy", false) && !(this is BrowserDokumentyMagazynowe))
                {
                    defaultWhere = defaultWhere + " AND (PRZELICZANY = 1 OR PRZELICZANY = 0 AND ID_DOKUMENT IN (22, 28, 230, 21, 220)) AND ID_DOKUMENT IN (" + Dokument.DokumentyHandlowe() + ")";
                }
                if (!WszystkieDokumenty)
                {
                    // Reads the identifier and symbol of each currency flagged as used. The number
                    // of rows chooses the summary layout below.
                    DataTable dtWalutyUzyte = DataBase.Select("IDENTYFIKATOR, SYMBOL", "WALUTA", "WALUTA_UZYTA = TRUE", "IDENTYFIKATOR", "IDENTYFIKATOR, SYMBOL", 0, 0);
                    // With at most one currency in use, only the PLN-converted sums are shown.
                    // Otherwise each currency gets its own sums, followed by a combined PLN total.
                    if (dtWalutyUzyte.Rows.Count <= 1)
                    {
                        AddSum("Podsumowanie brutto", "SUMA_BRUTTO_PLN", "zł", defaultWhere);
                        AddSum("Podsumowanie netto", "SUMA_NETTO_PLN", "zł", defaultWhere);
                    }
                    else
                    {
                        // PLN rows sum the document-currency fields restricted to PLN documents,
                        // with no unit suffix. Example: with PLN, EUR and USD in use there are
                        // eight rows: PLN net and gross, a net and gross pair for each other
                        // currency, then the two combined PLN totals.
                        AddSum("Podsumowanie netto [PLN]", "SUMA_NETTO", "", defaultWhere + " AND WALUTA_IDENTYFIKATOR = 'PLN'");
                        AddSum("Podsumowanie brutto [PLN]", "SUMA_BRUTTO", "", defaultWhere + " AND WALUTA_IDENTYFIKATOR = 'PLN'");
                        foreach (DataRow drWaluta in dtWalutyUzyte.Rows)
                        {
                            // PLN is handled by the fixed sums above, so it is skipped here to
                            // avoid a duplicate.
                            if (drWaluta["IDENTYFIKATOR"].ToString() != "PLN")
                            {
                                // Single quotes in the currency code are doubled so the code can
                                // sit inside the SQL literal.
                                AddSum($"Podsumowanie netto [{drWaluta["IDENTYFIKATOR"]}]", "SUMA_NETTO", "", $"{defaultWhere} AND WALUTA_IDENTYFIKATOR = '{drWaluta["IDENTYFIKATOR"].ToString().Replace("'", "''")}'");
                                AddSum($"Podsumowanie brutto [{drWaluta["IDENTYFIKATOR"]}]", "SUMA_BRUTTO", "", $"{defaultWhere} AND WALUTA_IDENTYFIKATOR = '{drWaluta["IDENTYFIKATOR"].ToString().Replace("'", "''")}'");
                            }
                        }
                        // The combined totals use the PLN-converted fields across all currencies
                        // under the base condition.
                        AddSum("Podsumowanie netto łączne w PLN", "SUMA_NETTO_PLN", "zł", defaultWhere);
                        AddSum("Podsumowanie brutto łączne w PLN", "SUMA_BRUTTO_PLN", "zł", defaultWhere);
                    }
                }
                else
                {
                    // In the combined view the totals split into sales and purchases by kind. Both
                    // are PLN gross, and no net rows are added.
                    AddSum("Podsumowanie sprzedaży", "SUMA_BRUTTO_PLN", "zł", defaultWhere + " AND ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ")");
                    AddSum("Podsumowanie zakupów", "SUMA_BRUTTO_PLN", "zł", defaultWhere + " AND ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ")");
                }
            }
            // Toolbar options, like the summary rows, are added only outside the card view.
            if (!(this is BrowserKartotekiDokumenty))
            {
                if (DokumentySprzedazy || DokumentyZakupu)
                {
                    // The KSeF actions are collected into one Options group that is added as a
                    // single toolbar entry.
                    Options options = new Options();
                    if (DokumentySprzedazy)
                    {
                        options.Add(WizualizujDokumentClick, "Wizualizuj dokument...", "", "", "", "", true);
                        options.Add(ZapiszKSeFDoXMLClick, "Zapisz dokument do XML...", "", "", "", "", false);
                        options.AddSeparator();
                        options.Add(WyslijDoKSeFClick, "Wyślij dokument do KSeF...", "", "", "", "", false);
                    }
                    AddOption(options, "KSeF", "ksef.png", "Krajowy System e-Faktur", "", "", false);
                    if (DokumentySprzedazy)
                    {
                        // JPK_FA is bound to Ctrl+L and is offered only in sales views.
                        AddOption(JPKFA4Click, "JPK_FA", "jpk.png", "Utwórz JPK_FA...", "L,Control", "Utwórz JPK_FA...");
                    }
                    AddOptionSeparator();
                    // Correction opens EditorDokumentKoryguj as a dialog and is bound to Ctrl+K.
                    AddOption(typeof(EditorDokumentKoryguj), OptionActions.Dialog, "Koryguj", "koryguj.png", "Koryguj dokument...", "K,Control", "Kliknij, aby wystawić korektę dla dokumentu...");
                }
                // Realize is added for every non-card view. Settle and post are added only for
                // sales or purchase views, so those fields can stay null and are checked before
                // use.
                optionRealizuj = AddOption(typeof(EditorDokumentRealizuj), OptionActions.Dialog, "Realizuj", "realizuj.png", "Realizuj dokument...", "R,Control", "Kliknij, aby zrealizować dokument...", true);
                if (DokumentySprzedazy || DokumentyZakupu)
                {
                    AddOptionSeparator();
                    // Settle uses DialogAfterSelect, unlike the plain Dialog action used for
                    // Realize and Correction.
                    optionRozlicz = AddOption(typeof(EditorDokumentRozlicz), OptionActions.DialogAfterSelect, "Rozlicz", "rozliczenia.png", "Rozlicz dokument...", "O,Control", "Kliknij, aby rozliczyć dokument...", true);
                    // Posting is a click handler rather than an editor. KsiegowanieClick decides
                    // from the current row whether to post or unpost.
                    optionKsiegowanie = AddOption(KsiegowanieClick, "Zaksięguj", "ksiegowanie.png", "Księgowanie dokumentu...", "D,Control", "Kliknij, aby zaksięgować dokument...", true);
                }
                if (DokumentySprzedazy)
                {
                    // On Cocoa the shortcut is left empty. Elsewhere it is Ctrl+T, and Ctrl+Q for
                    // the purchase summary below.
                    AddOption(ZestawienieSprzedanychClick, "ZESTAWIENIE_SPRZEDAZ", "sprzedaz.png", "Zestawienie sprzedanych towarów i usług według dokumentów...", (Utils.IsCocoa ? "" : "T,Control"), "Zestawienie sprzedanych towarów i usług według dokumentów...");
                }
                if (DokumentyZakupu)
                {
                    AddOption(ZestawienieKupionychClick, "ZESTAWIENIE_ZAKUP", "zakupy.png", "Zestawienie zakupionych towarów i usług według dokumentów...", (Utils.IsCocoa ? "" : "Q,Control"), "Zestawienie zakupionych towarów i usług według dokumentów...");
                }
            }
            if (WszystkieDokumenty)
            {
                // The combined view also shows the type id by default. Sales views and the
                // combined view show the KSeF status; other views show neither.
                SetDefaultVisible("ID_DOKUMENT, DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN2, SUMA_BRUTTO_PLN, STATUS_KSEF");
            }
            else if (DokumentySprzedazy)
            {
                SetDefaultVisible("DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN2, SUMA_BRUTTO_PLN, STATUS_KSEF");
            }
            else
            {
                SetDefaultVisible("DOKUMENT_NAZWA, NUMER, DATA_WYSTAWIENIA, PLATNIK_NAZWA, PLATNIK_MIEJSCOWOSC, PLATNOSC_IDENTYFIKATOR, DATA_TERMIN2, SUMA_BRUTTO_PLN");
            }
            // Read last. SetRowColor uses this cached flag for every row it colours.
            wyroznijNierozliczone = Settings.ReadBool("Dokumenty", "PoTerminieNaCzerwono", false);
        }


        /// <summary>
        /// The separate-types setting is read before base.Create, so WszystkieDokumenty already
        /// reflects it when the prints are added.
        /// </summary>
        protected override void Create()
        {
            typyOsobno = Settings.ReadBool("Dokumenty", "TypyOsobno", false);
            base.Create();
            // Sales and purchase views share the invoice print. In stock mode they also get the
            // stock-document print.
            if (DokumentySprzedazy || DokumentyZakupu)
            {
                AddPrint("Faktura", typeof(WydrukDokument), true);
                if (Faktura.JestSprzedazMagazyn)
                {
                    AddPrint("Dokument magazynowy", typeof(WydrukDokumentMagazynowka), false);
                }
                if (DokumentySprzedazy)
                {
                    // The transfer-order print is offered only under WinForms.
                    if (Utils.IsWinForms)
                    {
                        AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewuDokument), false);
                    }
                    AddPrint("Dowód wpłaty", typeof(WydrukDokumentKasowyDokument), false);
                    AddPrint("Wezwanie do zapłaty", typeof(WydrukWezwanieDoZaplaty), false);
                    AddPrint("Nota odsetkowa", typeof(WydrukNotaOdsetkowa), false);
                    // && binds tighter than ||, so this reads as: VAT-invoice edition, or stock
                    // mode together with the combined view.
                    if (Faktura.JestFakturaVAT || Faktura.JestSprzedazMagazyn && WszystkieDokumenty)
                    {
                        AddPrint("Zestawienie potrąceń na FPPRS", typeof(WydrukFPPRS), false);
                        AddPrint("Zestawienie wpłat na FOR", typeof(WydrukFOR), false);
                    }
                    AddPrint("Zestawienie opłaty cukrowej", typeof(WydrukOplataCukrowa), false);

                }
                else
                {
                    if (Utils.IsWinForms)
                    {
                        AddPrint("Polecenie przelewu / wypłaty gotówkowej", typeof(WydrukPoleceniePrzelewuDokument), false);
                    }
                    AddPrint("Dowód wypłaty", typeof(WydrukDokumentKasowyDokument), false);
                    // FPPRS and FOR prints are offered for purchases only outside the VAT-invoice
                    // edition. For sales they are offered in that edition, or in the combined
                    // stock view.
                    if (!Faktura.JestFakturaVAT)
                    {
                        AddPrint("Zestawienie potrąceń na FPPRS", typeof(WydrukFPPRS), false);
                        AddPrint("Zestawienie wpłat na FOR", typeof(WydrukFOR), false);
                    }
                }
            }
            else if (DokumentyMagazynowe)
            {
                // Stock views reuse WydrukDokument under the stock-document caption.
                AddPrint("Dokument magazynowy", typeof(WydrukDokument), true);
            }
            else if (DokumentyZamowieniaDlaDostawcow || DokumentyZamowieniaOdOdbiorcow)
            {
                // Customer-order views print as order or pro-forma; supplier-order views print as
                // order. Both also get the transfer print.
                if (DokumentyZamowieniaOdOdbiorcow)
                {
                    AddPrint("Zamówienie / proformę", typeof(WydrukDokument), true);
                }
                else
                {
                    AddPrint("Zamówienie", typeof(WydrukDokument), true);
                }
                AddPrint("Polecenie przelewu / wpłaty gotówkowej", typeof(WydrukPoleceniePrzelewuDokument), false);
            }
        }


        /// <summary>
        /// Asks for a date, optionally blocks on a closed stocktake, and pastes the clipboard
        /// documents. Each copy is then rewritten through EditorDokument with current company data,
        /// fresh timestamps and cleared processing state. Finally stock is recalculated and the
        /// grid reopened.
        /// </summary>
        public override void Paste()
        {
            // A small ad-hoc editor collects one required date, which defaults to the current
            // moment.
            Editor ePasteDokument = new Editor();
            ePasteDokument.ImageFileName = "dokumenty.png";
            ePasteDokument.Title = "Dokumenty";
            ePasteDokument.ButtonText = "&Wklej";
            ePasteDokument.AddSection("Dane kopiowanych dokumentów");
            ePasteDokument.AddDataField("Data wystawienia", "DATA", EditorFieldType.Date, true, 0, "", DateTime.Now);
            // Cancelling the dialog pastes nothing.
            if (Controller.Open(ePasteDokument))
            {
                if (Faktura.JestSprzedazMagazyn)
                {
                    // When pasting before a closed stocktake is disallowed, any closed stocktake
                    // dated after the chosen day blocks the paste, and nothing is copied.
                    if (Settings.ReadBool("Dokumenty", "NiePozwalajPrzedInwent", false))
                    {
                        // The chosen date goes into the SQL as its OLE Automation day number. The
                        // date lookups below use the same form.
                        if (Utils.ToInt(DataBase.SimpleSelect("COUNT(*)", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE AND DATA > " + Utils.ToDoubleStringDot(ePasteDokument["DATA"].AsDateTime.ToOADate(), 2), "", "")) > 0)
                        {
                            Controller.Warning("Nie można utworzyć nowych dokumentów we wskazanej dacie ponieważ po niej miała miejsce inwentaryzacja. Aby móc dodać dokument na ten dzień zmień ustawienie parametru \"Nie pozwalaj na modyfikację dokumentów rozliczonych, zafiskalizowanych i sprzed inwentaryzacji\" w Konfiguracji w zakładce \"Dokumenty\".");
                            return;
                        }
                    }
                }
                // The returned ids are those of the pasted documents, which the loop below edits.
                // If the result is null, nothing after this point runs and the grid is not
                // reopened.
                Collection<long> collIds = Clipboard.Paste(TableName, null, 0, "SPLATA, ROZRACHUNKI");
                // Copies start from the latest issue time already stored on the chosen day, so
                // they sort after existing documents of that day. If that day has no documents,
                // the entered date is used as is.
                object oMaxDataWys = DataBase.SimpleSelect("MAX(DATA_WYSTAWIENIA)", "NAGLOWEK", "DATEVALUE(DATA_WYSTAWIENIA) = " + Utils.ToDoubleStringDot(ePasteDokument["DATA"].AsDateTime.ToOADate(), 2), "", "");
                DateTime newDataWystawienia;
                if (oMaxDataWys == DBNull.Value)
                {
                    newDataWystawienia = ePasteDokument["DATA"].AsDateTime;
                }
                else
                {
                    newDataWystawienia = Utils.ToDateTime(oMaxDataWys);
                }
                // The sale date follows the same rule on its own, using the latest sale time
                // already stored on the chosen day.
                object oMaxDataSpr = DataBase.SimpleSelect("MAX(DATA_SPRZEDAZY)", "NAGLOWEK", "DATEVALUE(DATA_SPRZEDAZY) = " + Utils.ToDoubleStringDot(ePasteDokument["DATA"].AsDateTime.ToOADate(), 2), "", "");
                DateTime newDataSprzedazy;
                if (oMaxDataSpr == DBNull.Value)
                {
                    newDataSprzedazy = ePasteDokument["DATA"].AsDateTime;
                }
                else
                {
                    newDataSprzedazy = Utils.ToDateTime(oMaxDataSpr);
                }
                if (collIds != null)
                {
                    // A transaction is opened only for multi-document pastes, so one failing copy
                    // cannot leave a partial batch. A single paste commits on its own.
                    if (collIds.Count > 1)
                    {
                        DataBase.BeginTransaction();
                    }
                    foreach (long lId in collIds)
                    {
                        // A zero id marks a clipboard document that no longer exists. It is
                        // skipped here and reported after the grid is reopened.
                        if (lId != 0)
                        {
                            // Each copy is loaded by its id into a fresh EditorDokument and is
                            // committed before the next copy is loaded.
                            EditorDokument eDokument = new EditorDokument();
                            eDokument.BlokadaKomunikatow = true;
                            eDokument.Update(lId);
                            // The copy takes the current company data from settings instead of the
                            // values stored on the source document.
                            eDokument["FIRMA_NAZWA"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
                            eDokument["FIRMA_ADRES"].Value = Settings.ReadString("DaneFirmy", "Adres", "");
                            eDokument["FIRMA_NIP"].Value = Settings.ReadString("DaneFirmy", "NIP", "");
                            eDokument["FIRMA_REGON"].Value = Settings.ReadString("DaneFirmy", "REGON", "");
                            eDokument["FIRMA_KRS"].Value = Settings.ReadString("DaneFirmy", "KRS", "");
                            eDokument["FIRMA_KOD"].Value = Settings.ReadString("DaneFirmy", "Kod", "");
                            eDokument["FIRMA_MIEJSCOWOSC"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
                            eDokument["FIRMA_BDO"].Value = Settings.ReadString("DaneFirmy", "BDO", "");
                            eDokument["FIRMA_EORI"].Value = Settings.ReadString("DaneFirmy", "EORI", "");
                            eDokument["FIRMA_REX"].Value = Settings.ReadString("DaneFirmy", "REX", "");
                            eDokument["FIRMA_KAPITAL"].Value = Settings.ReadString("DaneFirmy", "Kapital", "");
                            // Each copy gets a timestamp one second later than the previous one,
                            // so copies keep their order when sorted by date. The step is skipped
                            // if it would cross midnight. Example: a base of 23:59:59 stays
                            // 23:59:59, while 10:00:00 becomes 10:00:01, then 10:00:02.
                            if (newDataWystawienia.AddSeconds(1).Date < newDataWystawienia.AddDays(1).Date)
                            {
                                newDataWystawienia = newDataWystawienia.AddSeconds(1);
                            }
                            eDokument["DATA_WYSTAWIENIA"].Value = newDataWystawienia;
                            // The sale date advances in step with the issue date, under the same
                            // midnight rule.
                            if (newDataSprzedazy.AddSeconds(1).Date < newDataSprzedazy.AddDays(1).Date)
                            {
                                newDataSprzedazy = newDataSprzedazy.AddSeconds(1);
                            }
                            eDokument["DATA_SPRZEDAZY"].Value = newDataSprzedazy;
                            // For advance-payment kinds, the advance date is set to the chosen day
                            // as entered, without the per-copy seconds.
                            if (TalroVia.Faktura.Dokument.Zaliczka(eDokument["ID_DOKUMENT"].AsLong))
                            {
                                eDokument["DATA_ZALICZKI"].Value = ePasteDokument["DATA"].AsDateTime;
                            }
                            // Posting, fulfilment, e-mail, fiscal and KSeF state belong to the
                            // source document only. They are reset so the copy can be processed
                            // from scratch.
                            eDokument["ZAKSIEGOWANY"].Value = 0;
                            eDokument["ZREALIZOWANY"].Value = false;
                            eDokument["WYSLANY"].Value = false;
                            eDokument["DRUKOWANY"].Value = false;
                            eDokument["KSEF_REFERENCE_NUMBER"].Value = DBNull.Value;
                            eDokument["ELEMENT_REFERENCE_NUMBER"].Value = DBNull.Value;
                            eDokument["STATUS_KSEF"].Value = DBNull.Value;
                            eDokument["WYSLANY_DO_KSEF"].Value = false;
                            eDokument["KSEF_HASH"].Value = DBNull.Value;
                            eDokument["SESSION_REFERENCE_NUMBER"].Value = DBNull.Value;
                            // Totals are recalculated before the commit so the stored sums match
                            // the reset state.
                            eDokument.PrzeliczDokument(false);
                            eDokument.Commit();
                        }
                    }
                    // In stock mode, stock is recalculated for each stock item found on the
                    // positions of the pasted documents.
                    if (Faktura.JestSprzedazMagazyn)
                    {
                        DataTable dtTowary = DataBase.Select("ID_KARTOTEKA", "POZYCJA", DataFunctions.In("ID_NAGLOWEK", string.Join(",", collIds)), "", "ID_KARTOTEKA", 0, 0);
                        foreach (DataRow drTowar in dtTowary.Rows)
                        {
                            Magazyn.PrzeliczStanMagazynowy(Utils.ToLong(drTowar["ID_KARTOTEKA"]), false, 0, DateTime.Now);
                        }
                    }
                    // The commit uses the same count test as BeginTransaction above, so it pairs
                    // with it.
                    if (collIds.Count > 1)
                    {
                        DataBase.Commit();
                    }
                    // The grid is reopened before any warning, so copies that succeeded are
                    // already listed when the warning appears.
                    Open();
                    // The warning text depends on whether the whole paste was one missing document
                    // or only one of several.
                    if (collIds.IndexOf(0) >= 0)
                    {
                        if (collIds.Count == 1)
                        {
                            Controller.Warning("Nie można skopiować dokumentu ponieważ dokument kopiowany został już usunięty.");
                        }
                        else
                        {
                            Controller.Warning("Nie można skopiować wszystkich dokumentów ponieważ co najmniej jeden z dokumentów kopiowanych został usunięty.");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Refuses to delete a document that has payments other than the initial one. Otherwise it
        /// unposts the selected documents, removes the settlement and its payments, and detaches
        /// Allegro records. It then deletes through the base and recalculates stock.
        /// </summary>
        public override void Delete()
        {
            // Any payment other than the initial one blocks deletion. The user has to remove
            // payments through settlement first.
            if (DataBase.SimpleSelect("S.ID_NAGLOWEK", "SPLATA S LEFT OUTER JOIN ROZRACHUNKI R ON R.ID_ROZRACHUNKI = S.ID_ROZRACHUNKI", "S.WPLATA_POCZATKOWA <> TRUE AND S.ID_NAGLOWEK = " + this.Id.ToString(), "", "") != null)
            {
                Controller.Warning("Nie można usunąć dokumentu ponieważ był on już spłacany. Chcąc usunąć dokument należy usunąć spłaty poprzez opcję \"Rozlicz\" lub \"Rozliczenia\".");
            }
            else
            {
                // The settlement record is looked up for the current row only, while posting
                // reversal and stock recalculation cover every selected row.
                long rozrachunekId = Utils.ToLong(DataBase.SimpleSelect("ID_ROZRACHUNKI", "ROZRACHUNKI", "ID_NAGLOWEK = " + Row["ID_NAGLOWEK"]?.ToString(), "", ""));
                Collection<long> kartotekaIds = new Collection<long>();
                // Stock item ids are collected before base.Delete removes the positions. After
                // deletion they could no longer be found for the stock recalculation.
                if (Faktura.JestSprzedazMagazyn)
                {
                    // SelectedRowsIds is passed straight into the IN list, so the items of every
                    // selected document are collected.
                    DataTable dtTowary = DataBase.Select("ID_KARTOTEKA", "POZYCJA", DataFunctions.In("ID_NAGLOWEK", SelectedRowsIds), "", "ID_KARTOTEKA", 0, 0);
                    foreach (DataRow drTowar in dtTowary.Rows)
                    {
                        kartotekaIds.Add(Utils.ToLong(drTowar["ID_KARTOTEKA"]));
                    }
                }
                foreach (DataRow row in SelectedRows)
                {
                    // Each selected document is unposted from accounting before its rows are
                    // deleted.
                    TalroVia.Faktura.Ksiegowanie.Wyksieguj(Utils.ToLong(row["ID_NAGLOWEK"]));
                }
                // Payments are deleted before the settlement record they point to.
                DataBase.Delete("SPLATA", "ID_ROZRACHUNKI = " + rozrachunekId.ToString());
                DataBase.Delete("ROZRACHUNKI", "ID_ROZRACHUNKI = " + rozrachunekId.ToString());
                // Linked Allegro records are detached rather than deleted, so they survive the
                // document.
                DataBase.Command("UPDATE ALLEGRO SET ID_NAGLOWEK = NULL WHERE ID_NAGLOWEK IN (" + SelectedRowsIds + ")");
                base.Delete();
                // Stock levels are recalculated only after the delete, so the removed positions no
                // longer count.
                if (Faktura.JestSprzedazMagazyn)
                {
                    if (kartotekaIds.Count > 0)
                    {
                        foreach (long id in kartotekaIds)
                        {
                            Magazyn.PrzeliczStanMagazynowy(id, false, 0, DateTime.Now);
                        }
                    }
                }
            }
        }


        public override void AfterDelete()
        {
            base.AfterDelete();
        }


        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
        {
            // The text turns red only when every condition holds. The document is not an offer,
            // has a payment term, highlighting is enabled, it is unsettled, and today is strictly
            // after the due date. Any other case clears the colour. Example: a document due on the
            // 10th turns red on the 11th, not on the 10th.
            if (!TalroVia.Faktura.Dokument.Oferta(dataRow["ID_DOKUMENT"]))
                if (TalroVia.Faktura.Dokument.JestTerminPlatnosci(dataRow["ID_DOKUMENT"]))
                    if (wyroznijNierozliczone)
                        if (!Utils.ToBool(dataRow["ROZLICZONY"]))
                            if (DateTime.Compare(DateTime.Now.Date, Utils.ToDateTime(dataRow["DATA_TERMIN"]).Date) > 0)
                                foreColor = "red";
                            else
                                foreColor = "";
                        else
                            foreColor = "";
                    else
                        foreColor = "";
                else
                    foreColor = "";
            else
                foreColor = "";
            // The background is never changed; only the text colour marks overdue documents.
            backColor = "";
        }


        /// <summary>
        /// When the lock flag is set, one refresh is swallowed and the flag is cleared, so the next
        /// Open refreshes normally.
        /// </summary>
        public override void Open()
        {
            if (blokada)
            {
                blokada = false;
            }
            else
            {
                base.Open();
                // Every real refresh also updates the KSeF status panel.
                StatusKSeF();
            }
        }


        /// <summary>
        /// Some grid columns are computed or ambiguous, so sorting by them is rewritten into an SQL
        /// expression just for this query. The original sort settings are restored afterwards so
        /// the grid still shows the user's choice.
        /// </summary>
        public override void OpenGrid()
        {
            // bChanged records whether a sort was rewritten, so only rewritten sorts are restored
            // afterwards.
            bool bChanged = false;
            string sOldSortColumn = SortColumn;
            bool bOldDescense = SortDescending;
            // Sorting by number or issue date uses issue date, then id, as a tie breaker, so
            // documents issued at the same time keep a stable order.
            if (SortColumn == "NUMER" || SortColumn == "DATA_WYSTAWIENIA")
            {
                if (SortDescending)
                {
                    // Example: sorting descending by NUMER becomes issue date DESC, then id DESC.
                    // The number column itself is not used as a sort key.
                    SortColumn = DataFunctions.Alias("NAGLOWEK") + ".DATA_WYSTAWIENIA DESC, " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK DESC";
                }
                else
                {
                    SortColumn = DataFunctions.Alias("NAGLOWEK") + ".DATA_WYSTAWIENIA, " + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK";
                }

                // The direction is already written into the expression, so the base must not
                // append it again.
                SortDescending = false;
                bChanged = true;
            }
            else if (SortColumn == "ILOSC_DNI_PO_TERMINIE")
            {
                if (SortDescending)
                {
                    // The sort uses the same expression as the non-MySQL overdue-days column.
                    SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL) DESC";
                }
                else
                {
                    SortColumn = "IIF(DATEDIFF('d', DATA_TERMIN, NOW) > 0 AND NOT ROZLICZONY, DATEDIFF('d', DATA_TERMIN, NOW), NULL)";
                }
                SortDescending = false;
                bChanged = true;
            }
            else if (SortColumn == "PO_TERMINIE")
            {
                if (SortDescending)
                {
                    // This repeats the overdue test as a plain timestamp comparison rather than a
                    // day count.
                    SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY DESC";
                }
                else
                {
                    SortColumn = "DATA_TERMIN < NOW AND NOT ROZLICZONY";
                }
                SortDescending = false;
                bChanged = true;
            }
            else if (SortColumn == "DATA_TERMIN2")
            {
                if (SortDescending)
                {
                    // Sorting follows the blanked due date of DATA_TERMIN2, so paid rows sort as
                    // NULL.
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN) DESC";
                }
                else
                {
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DATA_TERMIN)";
                }
                SortDescending = false;
                bChanged = true;
            }
            else if (SortColumn == "DNI_TERMIN2")
            {
                if (SortDescending)
                {
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN) DESC";
                }
                else
                {
                    SortColumn = "IIF(ZAPLACONO = TRUE, NULL, DNI_TERMIN)";
                }
                SortDescending = false;
                bChanged = true;
            }
            // The card view queries the header table under the NK alias, so the alias is swapped
            // in the sort expression.
            if (this is BrowserKartotekiDokumenty)
            {
                SortColumn = SortColumn.Replace(DataFunctions.Alias("NAGLOWEK"), "NK");
            }
            SortColumn = SortColumn.Replace("T730393937", DataFunctions.Alias("NAGLOWEK"));
            // The base builds and runs the query using the temporary sort.
            base.OpenGrid();
            // Only the rewritten cases are restored. The alias replacements above stay in
            // SortColumn.
            if (bChanged)
            {
                SortColumn = sOldSortColumn;
                SortDescending = bOldDescense;
            }
        }


        /// <summary>
        /// The posting option's caption follows the current row, and Realize is offered in the
        /// context menu only when no rows are multi-selected.
        /// </summary>
        public override void AfterSelect()
        {
            // With no current row, neither option is touched.
            if (Row != null)
            {
                if (optionKsiegowanie != null)
                {
                    // A value of 1 means posted, the same test KsiegowanieClick uses to choose the
                    // direction.
                    if (Utils.ToInt(Row["ZAKSIEGOWANY"]) == 1)
                    {
                        optionKsiegowanie.Caption = "Wyksięguj";
                    }
                    else
                    {
                        optionKsiegowanie.Caption = "Zaksięguj";
                    }
                }
                if (optionRealizuj != null)
                {
                    optionRealizuj.IsContext = SelectedRows.Count == 0;
                }
            }
        }


        private void JPKFA4Click(object sender, EventArgs e)
        {
            // The JPK editor is built for form code 1004 and receives the ids of the selected
            // documents. The file is written only if the editor was confirmed and a path was
            // chosen.
            EditorJPK eJPK = new EditorJPK(1004);
            eJPK.Parametry = DataFunctions.GetIdentities(SelectedRows);
            if (Controller.Insert(eJPK) != -1L)
            {
                // The file name is built from the form name, the period and the company name.
                string path = Controller.SaveFileBox("Zapis JPK", "Plik XML (*.xml)|*.xml|Wszystkie pliki (*.*)|*.*", "xml", (Utils.ToFileName(KodFormularza.NazwaFormularza(eJPK["FORM_CODE"].AsInt) + "-" + eJPK["PERIOD"].AsString + "-" + Settings.ReadString("DaneFirmy", "NazwaFirmy", ""))) + ".xml");
                if (path != "")
                {
                    // File.WriteAllText replaces any existing file at the path and writes UTF-8
                    // without a byte order mark.
                    File.WriteAllText(path, eJPK["XML"].AsString);
                    Controller.Information("Plik JPK_FA został utworzony.");
                }
            }
        }


        private void KsiegowanieClick(object sender, EventArgs e)
        {
            // There are three outcomes: connected; no accounting program installed; or a program
            // present but not connected.
            if (TalroVia.Faktura.Ksiegowanie.JestPolaczenie)
            {
                KsiegowanieStatusOperacji status;
                // The current row's posting flag decides the direction. A value of 1 means unpost;
                // anything else means post. The grid is reopened before the result message, so the
                // new status is already visible.
                if (Utils.ToInt(Row["ZAKSIEGOWANY"]) == 1)
                {
                    // Id is the header id of the current row, so only that document is posted or
                    // unposted, even if several are selected.
                    status = TalroVia.Faktura.Ksiegowanie.Wyksieguj(Id);
                    OpenGrid();
                }
                else
                {
                    status = TalroVia.Faktura.Ksiegowanie.Zaksieguj(Id);
                    OpenGrid();
                }
                // A status not listed in this switch produces no message.
                switch (status)
                {
                    case KsiegowanieStatusOperacji.DokumentNiepodlegaKsiegowaniu:
                        Controller.Warning("Dokument nie podlega księgowaniu.");
                        break;
                    case KsiegowanieStatusOperacji.Zaksiegowano:
                        Controller.Information("Dokument został zaksięgowany.");
                        break;
                    case KsiegowanieStatusOperacji.Wyksiegowano:
                        Controller.Information("Dokument został wyksięgowany.");
                        break;
                    case KsiegowanieStatusOperacji.OkresZamkniety:
                        Controller.Warning("Okres księgowy jest zamknięty.");
                        break;
                    case KsiegowanieStatusOperacji.Blad:
                        Controller.Error("Nie można zaksięgować dokumentu. Prawdopodobnie używasz starej wersji programu księgowego nie kompatybilnego z tym programem lub baza danych programu księgowego jest uszkodzona.");
                        break;
                }
            }
            else if (TalroVia.Faktura.Ksiegowanie.ProgramKsiegowy() == ProgramyKsiegowe.Brak)
            {
                if (Controller.QuestionYesNo("W systemie brak zainstalowanego programu do księgowości. Czy chcesz pobrać oprogramowanie do prowadzenia księgowości?"))
                {
                    Links.GoToAccountingSoftware();
                }
            }
            else
            {
                Controller.Error("Brak połączenia z programem księgowym. Sprawdź ustawienia Konfiguracji.");
            }
        }

        /// <summary>
        /// Checks each selected row in turn against excluded kinds, previous sends and the issue
        /// date, and asks for any missing VAT-exemption basis. It then asks for confirmation and
        /// hands the ids to KSeF.WyslijFaktury.
        /// </summary>
        private void WyslijDoKSeFClick(object sender, EventArgs e)
        {
            if (SelectedCount == 0)
            {
                Controller.Warning("Nie wybrano żadnych dokumentów do wysłania.");
            }
            else
            {
                // Sending is blocked while a database transaction is open, so it runs only from
                // the main view.
                if (DataBase.IsTransaction())
                {
                    Controller.Warning("Wysyłkę do KSeF można realizować wyłącznie z głównego widoku.");
                }
                else
                {
                    foreach (DataRow row in SelectedRows)
                    {

                        // Validation stops at the first rejected document and sends nothing. One
                        // bad row cancels the whole batch.
                        if (Dokument.Zakup(row["ID_DOKUMENT"]) && !Dokument.FakturaRR(row["ID_DOKUMENT"]) && !Dokument.Samofakturowanie(row["ID_DOKUMENT"]))
                        {
                            // Each rejection shows a short message for a single selection and
                            // names the document number when several are selected.
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Nie można wysyłać do KSeF dokumentów zakupu.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} to dokument zakupu. Dokumenty zakupu nie podlegają wysyłce do KSeF.");
                            }
                            return;
                        }
                        else if (Dokument.Magazyn(row["ID_DOKUMENT"]))
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Nie można wysyłać do KSeF dokumentów magazynowych.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} to dokument magazynowy. Dokumenty magazynowe nie podlegają wysyłce do KSeF.");
                            }
                            return;
                        }
                        else if (Dokument.Proforma(row["ID_DOKUMENT"]))
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Nie można wysyłać do KSeF dokumentów proforma.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} to proforma. Proformy nie podlegają wysyłce do KSeF.");
                            }
                            return;
                        }
                        else if (Dokument.NotaObciazeniowa(row["ID_DOKUMENT"]))
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Nie można wysyłać do KSeF not obciążeniowych.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} to nota obciążeniowa. Noty obciążeniowe nie podlegają wysyłce do KSeF.");
                            }
                            return;
                        }
                        else if (Dokument.Oferta(row["ID_DOKUMENT"]))
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Nie można wysyłać do KSeF ofert.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} to oferta. Oferty nie podlegają wysyłce do KSeF.");
                            }
                            return;
                        }
                        else if (Dokument.Zamowienie(row["ID_DOKUMENT"]))
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Nie można wysyłać do KSeF zamówień.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} to zamówienie. Zamówienia nie podlegają wysyłce do KSeF.");
                            }
                            return;
                        }
                        else if (Dokument.Paragon(row["ID_DOKUMENT"]))
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Nie można wysyłać do KSeF paragonów.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} to paragon. Paragony nie podlegają wysyłce do KSeF.");
                            }
                            return;
                        }
                        else if (Utils.ToBool(row["WYSLANY_DO_KSEF"]))
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Dokument został już wysłany do KSeF.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} był już wysłany do KSeF.");
                            }
                            return;
                        }
                        else if (Utils.ToDate(row["DATA_WYSTAWIENIA"]) > DateTime.Today.Date)
                        {
                            if (SelectedCount == 1)
                            {
                                Controller.Warning("Data wystawienia nie może być datą przyszłą. KSeF nie przyjmuje takich faktur.");
                            }
                            else
                            {
                                Controller.Warning($"Dokument o numerze {row["NUMER"]} ma przyszłą datę wystawienia. KSeF nie przyjmuje takich faktur.");
                            }
                            return;
                        }
                        else if (DataBase.TopSelect("*", "_KSEF_DOCUMENT", $"DOCUMENT_TYPE = 1 AND INVOICE_NUMBER = '{row["NUMER"].ToString().Replace("'", "''")}'", "", "") != null)
                        {
                            Controller.Warning($"Dokument o numerze {row["NUMER"]} był już wysłany do KSeF.");
                            return;
                        }
                        else if (DataBase.TopSelect("*", "NAGLOWEK", $"NUMER = '{row["NUMER"].ToString().Replace("'", "''")}' AND WYSLANY_DO_KSEF = TRUE AND ID_DOKUMENT IN ({Dokument.DokumentySprzedazy()})", "", "") != null)
                        {
                            Controller.Warning($"Dokument o numerze {row["NUMER"]} był już wysłany do KSeF.");
                            return;
                        }
                        else
                        {
                            // Every non-bill position with the VAT-exempt rate needs a legal basis
                            // for the exemption on its document kind.
                            foreach (DataRow rowDok in DataBase.Select("P.VAT_IDENTYFIKATOR, N.NUMER, D.ZWOLNIENIE, N.ID_DOKUMENT", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", $"P.ID_NAGLOWEK = {row["ID_NAGLOWEK"]}", "", "", 0, 0).Rows)
                            {
                                // Bill kinds skip the exemption check.
                                if (!Dokument.Rachunek(rowDok["ID_DOKUMENT"]))
                                {
                                    // The rate id is reduced to letters and digits and
                                    // upper-cased, so for example "zw." counts as exempt.
                                    if (Utils.OnlyNumbersAndLetters(rowDok["VAT_IDENTYFIKATOR"]).ToUpper() == "ZW")
                                    {
                                        // A basis that is blank after trimming counts as missing.
                                        if (Utils.ToString(rowDok["ZWOLNIENIE"]).Trim().Length == 0)
                                        {
                                            string mess;
                                            if (SelectedCount == 1)
                                            {
                                                mess = "Na dokumencie wystąpiła sprzedaż zwolniona z VAT. Nie zdefiniowano podstawy prawnej zwolnienia. Czy chcesz podać teraz podstawę prawną zwolnienia z VAT?";
                                            }
                                            else
                                            {
                                                mess = $"Na dokumencie o numerze {row["NUMER"]} wystąpiła sprzedaż zwolniona z VAT. Nie zdefiniowano podstawy prawnej zwolnienia. Czy chcesz podać teraz podstawę prawną zwolnienia z VAT?";
                                            }
                                            if (Controller.QuestionYesNo(mess))
                                            {
                                                // After the user fills in the basis, validation
                                                // restarts from the beginning for the whole
                                                // selection.
                                                if (EditorUstawieniaDokumentow.UzupelnijPodstawePrawnaZwolnienia(Utils.ToLong(row["ID_DOKUMENT"])))
                                                {
                                                    WyslijDoKSeFClick(sender, e);
                                                }
                                            }
                                            // The send is abandoned when the basis is missing,
                                            // whatever the user answers. It continues only through
                                            // the restarted call.
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The confirmation wording follows the selection size; declining sends
                    // nothing.
                    if (SelectedCount == 1 && Controller.QuestionYesNo("Czy jesteś pewien, że chcesz wysłać zaznaczony dokument do KSeF?") || SelectedCount > 1 && Controller.QuestionYesNo("Czy jesteś pewien, że chcesz wysłać zaznaczone dokumenty do KSeF?"))
                    {
                        // Only the selected header ids are passed; KSeF does the sending itself.
                        KSeF.KSeF.WyslijFaktury(SelectedRowsIds);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the selected documents to XML through KSeF. Unlike sending, no kind or date checks
        /// run first.
        /// </summary>
        private void ZapiszKSeFDoXMLClick(object sender, EventArgs e)
        {
            if (SelectedCount == 0)
            {
                Controller.Warning("Nie wybrano żadnych dokumentów do zapisu.");
            }
            else
            {
                KSeF.KSeF.ZapiszFaktury(SelectedRowsIds);
            }
        }

        private void WizualizujDokumentClick(object sender, EventArgs e)
        {
            if (SelectedCount == 0)
            {
                Controller.Warning("Nie wybrano żadnych dokumentów do wizualizacji.");
            }
            else
            {
                string path;
                // The exporter is created up front but used only in the local-preview branch.
                KSeF.KSeFExport export = new KSeF.KSeFExport();
                // Only the current row is visualised, even if several rows are selected.
                DataRow dr = DataBase.TopSelect("*", "NAGLOWEK", $"ID_NAGLOWEK = {Id}", "", "");
                // A document without a KSeF reference number, and without status 440, is rendered
                // locally as a preview. Otherwise the stored invoice is downloaded from KSeF.
                if (dr["KSEF_REFERENCE_NUMBER"].ToString() == "" && Utils.ToInt(dr["STATUS_KSEF"]) != 440)
                {
                    Controller.Warning("Ten dokument nie został wysłany do KSeF. Przedstawiona wizualizacja stanowi jedynie podgląd jak ostatecznie będzie wyglądał w KSeF ten dokument.");
                    // Export returns a path to the generated file, which is shown along with the
                    // row's reference number and hash.
                    path = export.Export(dr);
                    KSeF.KSeF.Wizualizuj(path, dr["KSEF_REFERENCE_NUMBER"].ToString(), dr["KSEF_HASH"].ToString());
                }
                else
                {
                    path = KSeF.KSeF.PobierzFakture(dr["KSEF_REFERENCE_NUMBER"].ToString());
                    // An empty path means the download gave nothing to show.
                    if (!string.IsNullOrEmpty(path))
                    {
                        KSeF.KSeF.Wizualizuj(path, dr["KSEF_REFERENCE_NUMBER"].ToString(), dr["KSEF_HASH"].ToString());
                    }
                    else
                    {
                        Controller.Error("Nie można w tej chwili wygenerować wizualizacji.");
                    }
                }
            }
        }

        /// <summary>
        /// Starts a download of invoices from KSeF; no selection is needed.
        /// </summary>
        private void PobierzKSeFClick(object sender, EventArgs e)
        {
            KSeF.KSeF.PobierzFaktury();
        }


        private void ZestawienieSprzedanychClick(object sender, EventArgs e)
        {
            Controller.BrowserOpen(new BrowserZestawieniePozycjiSprzedaz());
        }


        private void ZestawienieKupionychClick(object sender, EventArgs e)
        {
            Controller.BrowserOpen(new BrowserZestawieniePozycjiZakupy());
        }


        /// <summary>
        /// All document types share one view when sales-and-stock mode is on and types are not set
        /// to separate views.
        /// </summary>
        public bool WszystkieDokumenty { get => Faktura.JestSprzedazMagazyn && !typyOsobno; }
        /// <summary>
        /// With the VAT-invoice edition, every one of these flags is true regardless of the browser
        /// subclass. The combined view also turns all of them on.
        /// </summary>
        public bool DokumentySprzedazy { get => Faktura.JestSprzedazMagazyn && (this is BrowserDokumentySprzedazy) || (Faktura.JestFakturaVAT && this != null) || WszystkieDokumenty; }
        /// <summary>
        /// Same pattern for the purchase subclass. In the VAT-invoice edition it is true in every
        /// view, so a stock view there still gets the posting-status column.
        /// </summary>
        public bool DokumentyZakupu { get => Faktura.JestSprzedazMagazyn && (this is BrowserDokumentyZakupu) || (Faktura.JestFakturaVAT && this != null) || WszystkieDokumenty; }
        public bool DokumentyMagazynowe { get => Faktura.JestSprzedazMagazyn && (this is BrowserDokumentyMagazynowe) || (Faktura.JestFakturaVAT && this != null) || WszystkieDokumenty; }
        public bool DokumentyZamowieniaOdOdbiorcow { get => Faktura.JestSprzedazMagazyn && (this is BrowserDokumentyZamowieniaOdOdbiorcow) || (Faktura.JestFakturaVAT && this != null) || WszystkieDokumenty; }
        /// <summary>
        /// This tests the BrowserDokumentyZamowieniaDoDostawcow subclass, and Create reads it to
        /// choose the order prints.
        /// </summary>
        public bool DokumentyZamowieniaDlaDostawcow { get => Faktura.JestSprzedazMagazyn && (this is BrowserDokumentyZamowieniaDoDostawcow) || (Faktura.JestFakturaVAT && this != null) || WszystkieDokumenty; }
        /// <summary>
        /// Set this to skip exactly one following Open call.
        /// </summary>
        public bool Blokada { get => blokada; set => blokada = value; }
    }
}
