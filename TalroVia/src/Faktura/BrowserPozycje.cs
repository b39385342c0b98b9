/*
 * Shows and manages the item rows (POZYCJA) of one invoice document in a grid, tied to the
 * document editor passed to the constructor. The constructor defines the columns. When a header
 * editor exists, it also registers each action twice, as an "Opcje" drop-down and as toolbar
 * options, filtered by document type. AfterOpen shows or hides columns based on the loaded rows
 * and the header's document type, and labels amounts with the currency symbol. Paste, Delete and
 * sorting renumber LP in the database. Paste and delete then run ObliczFPPRS and
 * ObliczZestawienieVAT on the header, while sorting reopens the grid. The card-link actions change
 * ID_KARTOTEKA and recalculate stock for the affected card.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Klasa BrowserPozycje.
    /// </summary>
    /// <seealso cref="Galnevex.Library.Browser" />
    public class BrowserPozycje : Browser
    {
        /// <summary>
        /// Document editor that owns these rows, exposed as Naglowek. When it is null, the
        /// constructor turns off insert, update, delete, paste and print, and AfterOpen reads the
        /// header row from the database through FilterId instead.
        /// </summary>
        private EditorDokument editorDokument;
        /// <summary>
        /// Menu item "Od netto". Its check mark mirrors WYLICZANIE == 1 on the header and is
        /// switched together with wyliczanieBrutto, so at most one of the two is checked.
        /// </summary>
        private Option wyliczanieNetto;
        /// <summary>
        /// Menu item "Od brutto". Its check mark mirrors WYLICZANIE == 2. Any other WYLICZANIE
        /// value leaves both items unchecked.
        /// </summary>
        private Option wyliczanieBrutto;
        /// <summary>
        /// First LP number for pasted rows. Paste computes it before calling base.Paste, and
        /// AfterPaste reads it. AfterPaste counts up in a local copy, so this field keeps the
        /// starting value.
        /// </summary>
        private int nastepnyLp;
        /// <summary>
        /// Column of the last custom sort done in BeforeSort. Clicking the same column again
        /// toggles the direction instead of resetting it.
        /// </summary>
        private string kolumna;
        /// <summary>
        /// Sort direction used in BeforeSort's ORDER BY: an empty string for ascending or "DESC".
        /// It is reset to ascending whenever a different column is clicked.
        /// </summary>
        private string kierunek;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowserPozycje"/> class.
        /// </summary>
        public BrowserPozycje(EditorDokument editorDokument)
        {
            TableName = "POZYCJA";
            Title = "Pozycje dokumentu";
            ImageFileName = "kartoteki.png";
            // Rows with the same LP are ordered by ROZNICOWA descending on Microsoft SQL Server
            // and ascending on other engines. SortLocked below keeps this order fixed, so the
            // visible order changes only when BeforeSort rewrites LP.
            SortColumn = DataBase.DataBaseEngine == DataBaseEngine.MicrosoftSqlServer ? "LP, ROZNICOWA DESC" : "LP, ROZNICOWA";
            SortDescending = false;
            SortLocked = true;
            kolumna = "";
            kierunek = "";
            Editor = typeof(EditorPozycja);
            // Hides component rows (SKLADNIK true). AfterPaste creates such rows for cards that
            // have components, so they are stored with the document but never listed here.
            SetWhere(10, "(SKLADNIK = FALSE OR SKLADNIK IS NULL)");

            this.editorDokument = editorDokument;
            AddColumn("Lp", "LP", GridColumnType.NaturalNumber);
            AddColumn("Nazwa towaru lub usługi", "NAZWA");
            AddColumn("GTIN", "GTIN", GridColumnType.Code);
            AddColumn("Kod kreskowy", "EAN", GridColumnType.Code);
            // The caption of the KOD column comes from the Ogolne/Cecha setting and is empty when
            // the setting is missing.
            AddColumn(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", GridColumnType.Code);
            AddColumn("PKWiU / CN", "PKWIU", GridColumnType.Code);
            AddColumn("PKOB", "PKOB", GridColumnType.Code);
            AddColumn("GTU", "GTU", new GTU(false));
            AddColumn("Procedura", "PROCEDURA", new Procedura(false));
            AddColumn("JM", "JM_IDENTYFIKATOR", GridColumnType.Code);
            // The quantity column's display type is chosen by adding the PrecyzjaJM setting to a
            // fixed base value, so changing that setting changes how quantities are formatted.
            AddColumn("Ilość", "ILOSC", (GridColumnType)Settings.ReadInt("Ogolne", "PrecyzjaJM", 0L) + 7);
            AddColumn("Cena netto [zł]", "CENA", IloscMiejscCena.GridColumnType);
            AddColumn("Cena brutto [zł]", "CENA_BRUTTO", IloscMiejscCena.GridColumnType);
            AddColumn("Cena netto po rabacie [zł]", "CENA_NETTO_RABAT", IloscMiejscCena.GridColumnType);
            AddColumn("Cena brutto po rabacie [zł]", "CENA_BRUTTO_RABAT", IloscMiejscCena.GridColumnType);
            AddColumn("Rabat [%]", "RABAT", GridColumnType.Percent);
            AddColumn("Wartość netto", "WARTOSC_NETTO", GridColumnType.Ammount);
            AddColumn("Stawka VAT", "VAT_IDENTYFIKATOR", GridColumnType.Code);
            AddColumn("Wartość VAT", "WARTOSC_VAT", GridColumnType.Ammount);
            AddColumn("Wartość brutto", "WARTOSC_BRUTTO", GridColumnType.Ammount);
            // These four columns have no caption. They are loaded so that AfterOpen, AfterPaste
            // and the action handlers can read DOTYCZY_DOKUMENTU, MNOZNIK, ROZNICOWA and
            // ID_KARTOTEKA from the current rows.
            AddColumn("DOTYCZY_DOKUMENTU");
            AddColumn("MNOZNIK");
            AddColumn("ROZNICOWA");
            AddColumn("ID_KARTOTEKA");

            // The only grid sum, so AfterOpen can address it as GridSums[0]. AfterOpen replaces
            // its value with SUMA_BRUTTO from the header rather than a total computed from the
            // grid.
            AddSum("Suma brutto", "WARTOSC_BRUTTO");

            // These columns start hidden. AfterOpen shows each one only when at least one loaded
            // row has a value in it.
            GridColumns["GTIN"].Visible = false;
            GridColumns["KOD"].Visible = false;
            GridColumns["EAN"].Visible = false;
            GridColumns["PKWIU"].Visible = false;
            GridColumns["PKOB"].Visible = false;
            GridColumns["GTU"].Visible = false;
            GridColumns["PROCEDURA"].Visible = false;
            GridColumns["RABAT"].Visible = false;
            GridColumns["CENA_BRUTTO"].Visible = false;
            GridColumns["CENA_NETTO_RABAT"].Visible = false;
            GridColumns["CENA_BRUTTO_RABAT"].Visible = false;

            IsPrint = false;

            // Correction documents do not allow pasting rows, whatever the document's other
            // properties.
            if (Naglowek != null && Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong))
                IsPaste = false;

            // Without a header editor, the grid is view-only and gets no extra options at all.
            if (Naglowek == null)
            {
                IsInsert = false;
                IsUpdate = false;
                IsDelete = false;
                IsPaste = false;
                IsPrint = false;
            }
            else
            {
                // The same actions are registered twice: once in the "Opcje" drop-down (opcje)
                // and once as toolbar options. A condition added on one side must be repeated on
                // the other.
                Options opcje = new Options();
                // Adds the drop-down button. The items added to opcje below appear inside it,
                // while the AddOption calls further down add the same actions to the toolbar.
                AddOption(opcje, "Opcje", "opcje.png", "", "", "", false);
                opcje.Add(CzynnyPodatnikClick, "Sprawdź czy kontrahent jest czynnym podatnikiem VAT...", "check.png", "", "T,Control", "", false);
                // The white-list check is offered only for documents that are income documents and
                // not warehouse documents.
                if (Dokument.Przychod(Naglowek["ID_DOKUMENT"].AsLong) && !Dokument.Magazyn(Naglowek["ID_DOKUMENT"].AsLong))
                    opcje.Add(BialaListaClick, "Sprawdź czy kontrahent znajduje się na białej liście podatników VAT...", "bialalista.png", "", "B,Control", "", false);
                opcje.Add(DokumentyKontrahentaClick, "Pokaż dokumenty kontrahenta...", "kontrahenci.png", "", "F,Control", "", false);
                opcje.AddSeparator();
                AddOption(CzynnyPodatnikClick, "CZYNNY_PODATNIK", "check.png", "Sprawdź czy kontrahent jest czynnym podatnikiem VAT...", "T,Control", "", false);
                if (Dokument.Przychod(Naglowek["ID_DOKUMENT"].AsLong) && !Dokument.Magazyn(Naglowek["ID_DOKUMENT"].AsLong))
                    AddOption(BialaListaClick, "BIALA_LISTA", "bialalista.png", "Sprawdź czy kontrahent znajduje się na białej liście podatników VAT...", "B,Control", "", false);
                AddOption(DokumentyKontrahentaClick, "DOKUMENTY_KONTRAHENTA", "kontrahenci.png", "Pokaż dokumenty kontrahenta...", "F,Control", "", false);
                AddOptionSeparator();
                Options opcjeWyliczania = new Options();
                // The two items are kept in fields so that the click handlers and the WYLICZANIE
                // check marks below can switch them.
                wyliczanieNetto = opcjeWyliczania.Add(WyliczanieNettoClick, "Od netto", "", "", "", "", false);
                wyliczanieBrutto = opcjeWyliczania.Add(WyliczanieBruttoClick, "Od brutto", "", "", "", "", false);
                // The net/gross submenu exists only for document types where
                // Dokument.JestBruttoNetto is true. wyliczanieNetto and wyliczanieBrutto are still
                // created either way, so the check marks set from WYLICZANIE below always have a
                // target.
                if (Dokument.JestBruttoNetto(Naglowek["ID_DOKUMENT"].AsLong))
                    opcje.Add(opcjeWyliczania, "Sposób wyliczania cen", "wyliczaniecen.png", "", "", "", false);
                // Card-link actions are offered only for purchase documents that are not RR
                // invoices. SetRowColor uses the same condition to mark unlinked rows in red.
                if (Dokument.Zakup(Naglowek["ID_DOKUMENT"].AsLong) && !Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong))
                {
                    opcje.AddSeparator();
                    opcje.Add(UtworzKartotekeClick, "Utwórz z pozycji powiązaną kartotekę magazynową...", "insert.png", "", "L,Control", "", true);
                    opcje.Add(PrzypiszKartotekeClick, "Powiąż pozycję z kartoteką magazynową...", "powiaz.png", "", "M,Control", "", true);
                    opcje.Add(UsunKartotekeClick, "Usuń powiązanie pozycji z kartoteką magazynową...", "clear.png", "", "E,Control", "", true);
                }
                opcje.AddSeparator();
                // The discount editor is not offered on debit notes, which also hide the RABAT
                // column in AfterOpen.
                if (!Dokument.NotaObciazeniowa(Naglowek["ID_DOKUMENT"].AsLong))
                {
                    opcje.Add(typeof(EditorPozycjaRabat), OptionActions.Open, "Ustaw rabat na zaznaczone pozycje...", "przecena.png", "", "R,Control", "", false);
                    // Sets Parent on the discount item just added, which is the last element of
                    // opcje at this point.
                    opcje[opcje.Count - 1].Parent = this;
                }
                opcje.Add(typeof(EditorPozycjaPoprawWartosci), OptionActions.Open, "Popraw wartości...", "update.png", "", "W,Control", "", true);
                if (Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong))
                    opcje.Add(UsunNadmiarowePozycjeClick, "Usuń pozycje niezmieniające wartości korekty...", "usunnadmiar.png", "", "U,Control", "", true);
                if (Faktura.JestSprzedazMagazyn)
                {
                    opcje.AddSeparator();
                    opcje.Add(HistoriaObrotowClick, "Historia obrotu towarem...", "historiaobrotow.png", "", "H,Control", "", true);
                    opcje.Add(HistoriaDostawClick, "Historia ostatnich dostaw...", "historiadostaw.png", "", "D,Control", "", true);
                }
                // Sets Parent on whichever item was added last. That is "Historia ostatnich
                // dostaw" when warehouse sales are on, otherwise the excess-row removal for
                // corrections, otherwise "Popraw wartości".
                opcje[opcje.Count - 1].Parent = this;
                if (Dokument.JestBruttoNetto(Naglowek["ID_DOKUMENT"].AsLong))
                    AddOption(opcjeWyliczania, "WYLICZANIE", "wyliczaniecen.png", "Sposób wyliczania cen", "", "", false);
                AddOptionSeparator();
                // Check marks are set from the header's WYLICZANIE even when the submenu was not
                // added: 1 checks "Od netto", 2 checks "Od brutto".
                wyliczanieNetto.Check = Naglowek["WYLICZANIE"].AsInt == 1;
                wyliczanieBrutto.Check = Naglowek["WYLICZANIE"].AsInt == 2;
                // Toolbar copy of the card-link group, using the same condition as the drop-down
                // version above.
                if (Dokument.Zakup(Naglowek["ID_DOKUMENT"].AsLong) && !Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong))
                {
                    AddOption(UtworzKartotekeClick, "UTWORZ_KARTOTEKE", "insert.png", "Utwórz z pozycji powiązaną kartotekę magazynową...", "L,Control", "", true);
                    AddOption(PrzypiszKartotekeClick, "PRZYPISZ_KARTOTEKE", "powiaz.png", "Powiąż pozycję z kartoteką magazynową...", "M,Control", "", true);
                    AddOption(UsunKartotekeClick, "USUN_KARTOTEKE", "clear.png", "Usuń powiązanie pozycji z kartoteką magazynową...", "E,Control", "", true);
                    AddOptionSeparator();
                }
                if (!Dokument.NotaObciazeniowa(Naglowek["ID_DOKUMENT"].AsLong))
                    AddOption(typeof(EditorPozycjaRabat), OptionActions.Open, "USTAW_RABAT", "przecena.png", "Ustaw rabat na zaznaczone pozycje...", "R,Control", "", false);
                AddOption(typeof(EditorPozycjaPoprawWartosci), OptionActions.Open, "POPRAW_WARTOSCI", "update.png", "Popraw wartości...", "W,Control", "", true);
                if (Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong))
                    AddOption(UsunNadmiarowePozycjeClick, "USUN_NADMIAR", "usunnadmiar.png", "Usuń pozycje niezmieniające wartości korekty...", "U,Control", "", true);
                if (Faktura.JestSprzedazMagazyn)
                {
                    AddOptionSeparator();
                    AddOption(HistoriaObrotowClick, "HISTORIA_OBROTOW", "historiaobrotow.png", "Historia obrotu towarem...", "H,Control", "", true);
                    AddOption(HistoriaDostawClick, "HISTORIA_DOSTAW", "historiadostaw.png", "Historia ostatnich dostaw...", "D,Control", "", true);
                }
            }
        }

        /// <summary>
        /// Switches the document to net-based pricing. It moves the check mark, stores 1 in the
        /// header's WYLICZANIE and has the header recalculate the whole document from that setting.
        /// </summary>
        private void WyliczanieNettoClick(object sender, EventArgs e)
        {
            wyliczanieNetto.Check = true;
            wyliczanieBrutto.Check = false;
            Naglowek["WYLICZANIE"].Value = 1;
            Naglowek.PrzeliczDokument(true);
        }

        /// <summary>
        /// Same as WyliczanieNettoClick, but stores 2 in WYLICZANIE so that prices are derived from
        /// gross values.
        /// </summary>
        private void WyliczanieBruttoClick(object sender, EventArgs e)
        {
            wyliczanieNetto.Check = false;
            wyliczanieBrutto.Check = true;
            Naglowek["WYLICZANIE"].Value = 2;
            Naglowek.PrzeliczDokument(true);
        }

        private void UstawRabatClick(object sender, EventArgs e)
        {
            Naglowek.PrzeliczDokument(true);
        }

        /// <summary>
        /// Checks the header's payer NIP as an active VAT payer, passing an empty second argument
        /// and whether the document is in a foreign currency.
        /// </summary>
        private void CzynnyPodatnikClick(object sender, EventArgs e)
        {
            CzynnyPodatnikVAT czynnyPodatnik = new CzynnyPodatnikVAT();
            czynnyPodatnik.Weryfikacja(Naglowek["PLATNIK_NIP"].AsString, "", Dokument.Walutowy(Naglowek["ID_DOKUMENT"].AsLong));
        }

        /// <summary>
        /// Checks the header's payer NIP together with the header's bank account number (KONTO)
        /// against the white list.
        /// </summary>
        private void BialaListaClick(object sender, EventArgs e)
        {
            BialaLista bialaLista = new BialaLista();
            bialaLista.Weryfikacja(Naglowek["PLATNIK_NIP"].AsString, Naglowek["KONTO"].AsString);
        }

        /// <summary>
        /// Opens a read-only list of the other documents of this document's contractor.
        /// </summary>
        private void DokumentyKontrahentaClick(object sender, EventArgs e)
        {
            // A contractor can be found either by ID_KARTOTEKA-style identity in ID_KONTRAHENT or
            // by NIP, so the list is refused only when both are missing.
            if (Naglowek["ID_KONTRAHENT"].AsLong == 0L && Naglowek["PLATNIK_NIP"].AsString == "")
            {
                Controller.Warning("Aby otworzyć listę innych dokumentów kontrahenta wskaż kontrahenta z listy lub podaj NIP.");
            }
            else
            {
                BrowserDokumenty browser = new BrowserDokumenty();
                // Matches documents by contractor id or by payer NIP, so documents entered without
                // choosing the contractor from the list are found through their NIP. Single quotes
                // in the NIP are doubled so they stay inside the SQL string literal.
                browser.SetWhere(7, "(ID_KONTRAHENT = " + Naglowek["ID_KONTRAHENT"].AsLong.ToString() + " OR PLATNIK_NIP = '" + (Naglowek["PLATNIK_NIP"].AsString ?? "").Replace("'", "''") + "')");
                Editor editor = new Editor();
                editor.SetDefaultSize(800, 600, true);
                editor.Title = "Dokumenty: \"" + Naglowek["PLATNIK_NAZWA"].AsString + '"';
                editor.ImageFileName = "dokumenty.png";
                editor.AddSection("Dokumenty", browser);
                // Clearing the options and setting IsReadOnly leaves the nested list for browsing
                // only.
                browser.Options.Clear();
                browser.IsReadOnly = true;
                Controller.Open(editor);
            }
        }

        /// <summary>
        /// Removes pairs of correction rows that cancel each other out, then renumbers the
        /// remaining rows and reloads the grid.
        /// </summary>
        private void UsunNadmiarowePozycjeClick(object sender, EventArgs e)
        {
            if (!Controller.QuestionYesNo("Czy na pewno usunąć z korekty pozycje nie wpływające na wartość korekty?"))
                return;
            // The rows are loaded twice into separate in-memory tables, so every row can be
            // compared with every other row. The deletes inside the loop go to the database and do
            // not change these tables while they are iterated.
            DataTable pozycje = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Naglowek.Id, "", "", 0);
            DataTable porownywane = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Naglowek.Id, "", "", 0);
            foreach (DataRow pozycja in pozycje.Rows)
            {
                foreach (DataRow porownywana in porownywane.Rows)
                {
                    // A pair matches when one row is a difference row and the other is not
                    // (ROZNICOWA differs) and they agree on name, quantity, net and gross price,
                    // VAT rate, VAT identifier and unit. For example, a "before" row of 3 pcs at
                    // 10.00 with 23% and an "after" row with the same values change nothing in the
                    // correction, so both are deleted.
                    if ((Utils.ToBool(pozycja["ROZNICOWA"]) != Utils.ToBool(porownywana["ROZNICOWA"])) && (Utils.ToString(pozycja["NAZWA"]) == Utils.ToString(porownywana["NAZWA"]) && (Utils.ToDecimal(pozycja["ILOSC"]) == Utils.ToDecimal(porownywana["ILOSC"]) && Utils.ToDecimal(pozycja["CENA"]) == Utils.ToDecimal(porownywana["CENA"])) && (Utils.ToDecimal(pozycja["CENA_BRUTTO"]) == Utils.ToDecimal(porownywana["CENA_BRUTTO"]) && Utils.ToDecimal(pozycja["VAT_STAWKA"]) == Utils.ToDecimal(porownywana["VAT_STAWKA"])) && (Utils.ToString(pozycja["VAT_IDENTYFIKATOR"]) == Utils.ToString(porownywana["VAT_IDENTYFIKATOR"]) && Utils.ToString(pozycja["JM_IDENTYFIKATOR"]) == Utils.ToString(porownywana["JM_IDENTYFIKATOR"]))))
                    {
                        DataBase.Delete("POZYCJA", "ID_POZYCJA = " + pozycja["ID_POZYCJA"]);
                        DataBase.Delete("POZYCJA", "ID_POZYCJA = " + porownywana["ID_POZYCJA"]);
                    }
                }
            }
            // AfterDelete renumbers LP and recalculates the header, and Open reloads the grid
            // without the deleted rows.
            AfterDelete();
            Open();
        }

        /// <summary>
        /// Opens the turnover history of the selected row's card. A row that was typed in rather
        /// than picked from the card list has ID_KARTOTEKA 0 and gets a warning instead.
        /// </summary>
        private void HistoriaObrotowClick(object sender, EventArgs e)
        {
            if (Utils.ToLong(Row["ID_KARTOTEKA"]) == 0L)
                Controller.Warning("Nie można spawdzić historii obrotu zaznaczonego towaru ponieważ nie został on wskazany z listy towarów.");
            else
                Controller.BrowserOpen(new GridHistoriaObrotow()
                {
                    FilterId = Utils.ToLong(Row["ID_KARTOTEKA"])
                }, false);
        }

        /// <summary>
        /// Same as HistoriaObrotowClick, but opens the history of recent deliveries of the linked
        /// card.
        /// </summary>
        private void HistoriaDostawClick(object sender, EventArgs e)
        {
            if (Utils.ToLong(Row["ID_KARTOTEKA"]) == 0L)
                Controller.Warning("Nie można spawdzić historii dostaw zaznaczonego towaru ponieważ nie został on wskazany z listy towarów.");
            else
                Controller.BrowserOpen(new GridHistoriaDostaw()
                {
                    FilterId = Utils.ToLong(Row["ID_KARTOTEKA"])
                }, false);
        }

        /// <summary>
        /// This method is invoked when the widget has completed an open operation.
        /// </summary>
        public override void AfterOpen()
        {
            // The base open runs first, so DataTable already holds the loaded rows before they are
            // scanned and adjusted below.
            base.AfterOpen();
            // korekta, symbolWaluty and cenyPoRabacie are taken from the header editor when one
            // exists. Otherwise they come from the NAGLOWEK row found by FilterId. If that row is
            // also missing, the fallback is no correction, "zł" and no discounted-price columns.
            bool korekta;
            string symbolWaluty;
            bool cenyPoRabacie;
            DataRow naglowek = null;
            if (Naglowek != null)
            {
                korekta = Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong);
                symbolWaluty = Naglowek["WALUTA_SYMBOL"].AsString;
                // cenyPoRabacie is true when the discount is not applied to the value. Only then do
                // the "after discount" price columns make sense.
                cenyPoRabacie = !Naglowek["RABAT_OD_WARTOSCI"].AsBoolean;
            }
            else
            {
                // Without a header editor, FilterId is used as the ID_NAGLOWEK of the document
                // whose rows are shown.
                naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + FilterId, "", "");
                if (naglowek != null)
                {
                    korekta = Dokument.Korekta(naglowek["ID_DOKUMENT"]);
                    symbolWaluty = naglowek["WALUTA_SYMBOL"].ToString();
                    cenyPoRabacie = !Utils.ToBool(naglowek["RABAT_OD_WARTOSCI"]);
                }
                else
                {
                    korekta = false;
                    symbolWaluty = "zł";
                    cenyPoRabacie = false;
                }
            }
            // Each flag starts false and becomes true as soon as any row has a value in that
            // column, for example one row with a GTIN among ten makes the GTIN column visible.
            bool gtin = false;
            bool kod = false;
            bool ean = false;
            bool pkwiu = false;
            bool pkob = false;
            bool gtu = false;
            bool procedura = false;
            bool rabat = false;
            if (Naglowek != null)
            {
                foreach (DataRow pozycja in DataTable.Rows)
                {
                    // In a correction, difference rows lose their LP in the loaded table, so the
                    // number is shown only on the other row of the pair.
                    if (korekta && Utils.ToBool(pozycja["ROZNICOWA"]))
                        pozycja["LP"] = DBNull.Value;
                    gtin |= pozycja["GTIN"].ToString().Length > 0;
                    kod |= pozycja["KOD"].ToString().Length > 0;
                    ean |= pozycja["EAN"].ToString().Length > 0;
                    pkwiu |= pozycja["PKWIU"].ToString().Length > 0;
                    pkob |= pozycja["PKOB"].ToString().Length > 0;
                    // RABAT counts only when it is greater than zero. The same flag later also
                    // controls the two after-discount price columns.
                    rabat |= (Utils.ToDouble(pozycja["RABAT"]) > 0.0);
                    gtu |= Utils.ToLong(pozycja["GTU"]) != 0L;
                    procedura |= Utils.ToLong(pozycja["PROCEDURA"]) != 0L;
                    // Rows that concern the whole document show no price and no quantity, only
                    // their values.
                    if (Utils.ToBool(pozycja["DOTYCZY_DOKUMENTU"]))
                    {
                        pozycja["CENA"] = DBNull.Value;
                        pozycja["CENA_BRUTTO"] = DBNull.Value;
                        pozycja["ILOSC"] = DBNull.Value;
                    }
                }
                GridColumns["GTIN"].Visible = gtin;
                GridColumns["KOD"].Visible = kod;
                GridColumns["EAN"].Visible = ean;
                GridColumns["PKWIU"].Visible = pkwiu;
                GridColumns["PKOB"].Visible = pkob;
                GridColumns["RABAT"].Visible = rabat;
                GridColumns["GTU"].Visible = gtu;
                GridColumns["PROCEDURA"].Visible = procedura;
            }
            else
                GridColumns["RABAT"].Visible = true;
            // Every amount caption carries the document's currency symbol, for example "Cena netto
            // [EUR]" for a euro document, or "zł" in the fallback case.
            GridColumns["CENA"].Caption = "Cena netto [" + symbolWaluty + "]";
            GridColumns["CENA_BRUTTO"].Caption = "Cena brutto [" + symbolWaluty + "]";
            GridColumns["CENA_NETTO_RABAT"].Caption = "Cena netto po rabacie [" + symbolWaluty + "]";
            GridColumns["CENA_BRUTTO_RABAT"].Caption = "Cena brutto po rabacie [" + symbolWaluty + "]";
            GridColumns["WARTOSC_NETTO"].Caption = "Wartość netto [" + symbolWaluty + "]";
            GridColumns["WARTOSC_VAT"].Caption = "Wartość VAT [" + symbolWaluty + "]";
            GridColumns["WARTOSC_BRUTTO"].Caption = "Wartość brutto [" + symbolWaluty + "]";
            // Column visibility depends on two document-type properties. With a VAT statement, the
            // price column follows WYLICZANIE. Without one, reverse charge shows net prices and
            // every other document shows gross prices.
            if (Naglowek != null)
            {
                bool zestawienieVAT = Dokument.JestZestawienieVAT(Naglowek["ID_DOKUMENT"].AsLong);
                bool odwrotneObciazenie = Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong);
                // The grid's sum is taken from the header's SUMA_BRUTTO and the header's currency,
                // not summed from the rows.
                GridSums[0].Value = Naglowek["SUMA_BRUTTO"].AsDecimal;
                GridSums[0].Unit = Naglowek["WALUTA_SYMBOL"].AsString;
                if (zestawienieVAT)
                {
                    // For example, WYLICZANIE 2 with a discounted row and cenyPoRabacie true shows
                    // CENA_BRUTTO and CENA_BRUTTO_RABAT and hides CENA and CENA_NETTO_RABAT.
                    GridColumns["CENA"].Visible = Naglowek["WYLICZANIE"].AsInt == 1;
                    GridColumns["CENA_BRUTTO"].Visible = Naglowek["WYLICZANIE"].AsInt == 2;
                    GridColumns["CENA_NETTO_RABAT"].Visible = ((Naglowek["WYLICZANIE"].AsInt == 1) & rabat & cenyPoRabacie);
                    GridColumns["CENA_BRUTTO_RABAT"].Visible = ((Naglowek["WYLICZANIE"].AsInt == 2) & rabat & cenyPoRabacie);
                }
                else
                {
                    // Without a VAT statement the net and gross price columns are mutually
                    // exclusive. Exactly one of them is visible, selected by odwrotneObciazenie.
                    GridColumns["CENA"].Visible = odwrotneObciazenie;
                    GridColumns["CENA_BRUTTO"].Visible = !odwrotneObciazenie;
                    GridColumns["CENA_NETTO_RABAT"].Visible = (odwrotneObciazenie & rabat & cenyPoRabacie);
                    GridColumns["CENA_BRUTTO_RABAT"].Visible = (!odwrotneObciazenie & rabat & cenyPoRabacie);
                }
                // Net value is shown for VAT-statement and reverse-charge documents. Gross value
                // is hidden only for reverse charge, and the VAT rate and VAT value appear only
                // with a VAT statement.
                GridColumns["WARTOSC_NETTO"].Visible = zestawienieVAT | odwrotneObciazenie;
                GridColumns["WARTOSC_BRUTTO"].Visible = !odwrotneObciazenie;
                GridColumns["WARTOSC_VAT"].Visible = zestawienieVAT;
                GridColumns["VAT_IDENTYFIKATOR"].Visible = zestawienieVAT;
                // A debit note lists only a title and an amount. Every item-specific column is
                // hidden here, overriding the visibility set above, and the name, amount and sum
                // captions are renamed.
                if (Dokument.NotaObciazeniowa(Naglowek["ID_DOKUMENT"].AsLong))
                {
                    GridColumns["GTIN"].Visible = false;
                    GridColumns["KOD"].Visible = false;
                    GridColumns["EAN"].Visible = false;
                    GridColumns["PKWIU"].Visible = false;
                    GridColumns["PKOB"].Visible = false;
                    GridColumns["RABAT"].Visible = false;
                    GridColumns["GTU"].Visible = false;
                    GridColumns["PROCEDURA"].Visible = false;
                    GridColumns["ILOSC"].Visible = false;
                    GridColumns["JM_IDENTYFIKATOR"].Visible = false;
                    GridColumns["CENA_BRUTTO"].Visible = false;
                    GridColumns["WARTOSC_BRUTTO"].Caption = "Kwota obciążenia [" + symbolWaluty + "]";
                    GridColumns["NAZWA"].Caption = "Tytuł obciążenia";
                    GridSums[0].Caption = "Suma obciążeń";
                }
                else
                {
                    // Quantity and unit are shown again for other document types.
                    GridColumns["ILOSC"].Visible = true;
                    GridColumns["JM_IDENTYFIKATOR"].Visible = true;
                }
            }
            else if (naglowek != null)
            {
                // The header-less branch repeats the rules above from the NAGLOWEK row. It has no
                // sum to fill, and rabat stays false here because no rows were scanned.
                bool zestawienieVAT = Dokument.JestZestawienieVAT(naglowek["ID_DOKUMENT"]);
                // rabat is always false in this branch because the rows were not scanned, so the
                // after-discount columns stay hidden.
                bool odwrotneObciazenie = Dokument.OdwrotneObciazenie(naglowek["ID_DOKUMENT"]);
                if (zestawienieVAT)
                {
                    GridColumns["CENA"].Visible = Utils.ToInt(naglowek["WYLICZANIE"]) == 1;
                    GridColumns["CENA_BRUTTO"].Visible = Utils.ToInt(naglowek["WYLICZANIE"]) == 2;
                    GridColumns["CENA_NETTO_RABAT"].Visible = ((Utils.ToInt(naglowek["WYLICZANIE"]) == 1) & rabat & cenyPoRabacie);
                    GridColumns["CENA_BRUTTO_RABAT"].Visible = ((Utils.ToInt(naglowek["WYLICZANIE"]) == 2) & rabat & cenyPoRabacie);
                }
                else
                {
                    GridColumns["CENA"].Visible = odwrotneObciazenie;
                    GridColumns["CENA_BRUTTO"].Visible = !odwrotneObciazenie;
                    GridColumns["CENA_NETTO_RABAT"].Visible = (odwrotneObciazenie & rabat & cenyPoRabacie);
                    GridColumns["CENA_BRUTTO_RABAT"].Visible = (!odwrotneObciazenie & rabat & cenyPoRabacie);
                }
                GridColumns["WARTOSC_NETTO"].Visible = zestawienieVAT | odwrotneObciazenie;
                GridColumns["WARTOSC_BRUTTO"].Visible = !odwrotneObciazenie;
                GridColumns["WARTOSC_VAT"].Visible = zestawienieVAT;
                GridColumns["VAT_IDENTYFIKATOR"].Visible = zestawienieVAT;
                if (Dokument.NotaObciazeniowa(naglowek["ID_DOKUMENT"]))
                {
                    GridColumns["GTIN"].Visible = false;
                    GridColumns["KOD"].Visible = false;
                    GridColumns["EAN"].Visible = false;
                    GridColumns["PKWIU"].Visible = false;
                    GridColumns["PKOB"].Visible = false;
                    GridColumns["GTU"].Visible = false;
                    GridColumns["PROCEDURA"].Visible = false;
                    GridColumns["RABAT"].Visible = false;
                    GridColumns["ILOSC"].Visible = false;
                    GridColumns["JM_IDENTYFIKATOR"].Visible = false;
                    GridColumns["CENA_BRUTTO"].Visible = false;
                    GridColumns["WARTOSC_BRUTTO"].Caption = "Kwota obciążenia [" + symbolWaluty + "]";
                    GridColumns["NAZWA"].Caption = "Tytuł obciążenia";
                }
                else
                {
                    GridColumns["ILOSC"].Visible = true;
                    GridColumns["JM_IDENTYFIKATOR"].Visible = true;
                }
            }
        }

        /// <summary>
        /// Adds a collection selected rows from Clipboard.
        /// </summary>
        public override void Paste()
        {
            // The next free LP is the highest LP among the document's non-component rows plus one.
            // For example, with rows numbered 1 to 4, the pasted rows get 5, 6 and so on. It must
            // be set before base.Paste because AfterPaste reads it.
            nastepnyLp = Utils.ToInt(DataFunctions.Max("LP", "POZYCJA", "(SKLADNIK = FALSE OR SKLADNIK IS NULL) AND ID_NAGLOWEK = " + Naglowek.Id)) + 1;
            base.Paste();
        }

        /// <summary>
        /// This method is invoked when the controller has completed a paste operation.
        /// </summary>
        /// <param name="identities">The collection of identities to be pasted.</param>
        public override void AfterPaste(System.Collections.ObjectModel.Collection<long> identities)
        {
            // A local copy is incremented so the field keeps the first number.
            int nastepnyLp = this.nastepnyLp;
            string filterId = "";
            foreach (long identity in identities)
            {
                // Each pasted row is reopened by its identity and gets the next LP and the
                // header's MNOZNIK before being saved.
                DataRow actualRow = DataBase.Update("POZYCJA", identity);
                actualRow["LP"] = nastepnyLp;
                nastepnyLp++;
                actualRow["MNOZNIK"] = Naglowek["MNOZNIK"].AsInt;
                DataBase.Post(actualRow);
                // A pasted row linked to a card that has components gets one component row per
                // KARTOTEKA_SKLADNIK entry. That card id is then added to the stock recalculation
                // list.
                if (Utils.ToLong(actualRow["ID_KARTOTEKA"]) != 0L)
                {
                    foreach (DataRow skladnik in DataBase.Select("*", "KARTOTEKA_SKLADNIK", string.Format("ID_KARTOTEKA = {0}", actualRow["ID_KARTOTEKA"]), "", "", 0).Rows)
                    {
                        EditorPozycja editorPozycja = new EditorPozycja();
                        editorPozycja.Naglowek = Naglowek;
                        editorPozycja["ID_NAGLOWEK"].Value = Naglowek.Id;
                        editorPozycja.Insert();
                        editorPozycja["ID_KARTOTEKA"].Value = skladnik["ID_SKLADNIK"];
                        // The component quantity is the quantity per unit multiplied by the pasted
                        // row's quantity. For example, 2 per unit and 3 pasted units give 6.
                        editorPozycja["ILOSC"].Value = Utils.ToFloat(skladnik["ILOSC"]) * Utils.ToFloat(actualRow["ILOSC"]);
                        // The component is marked as SKLADNIK, so the grid filter hides it, and it
                        // points to its parent through ID_POZYCJA_DOTYCZY, which Delete uses to
                        // remove it together with the parent.
                        editorPozycja["SKLADNIK"].Value = true;
                        editorPozycja["ID_POZYCJA_DOTYCZY"].Value = identity;
                        // A component without a price gets 0 before Commit.
                        if (editorPozycja["CENA"].IsNull)
                            editorPozycja["CENA"].Value = 0;
                        editorPozycja.Commit();
                    }
                    if (filterId.Length > 0)
                        filterId += ", ";
                    // Builds a comma-separated list of card ids, for example "12, 40", for the
                    // stock recalculation below.
                    filterId += actualRow["ID_KARTOTEKA"].ToString();
                }
            }
            if (Faktura.JestSprzedazMagazyn)
                Magazyn.PrzeliczStanyMagazynowe(filterId, false, 0L, DateTime.Now);
            // Header recalculations run once after all rows and components are written.
            Naglowek.ObliczFPPRS();
            Naglowek.ObliczZestawienieVAT(true);
        }

        /// <summary>
        /// Deletes the selected rows together with their dependent rows.
        /// </summary>
        public override void Delete()
        {
            // idKartotek and numeryLp are filled only when warehouse sales are on or the document
            // is a correction. Otherwise both stay empty and only the dependent component rows and
            // the selected rows are deleted.
            string idKartotek = "";
            string numeryLp = "";
            // Identities of the selected rows, used both for the lookup below and for deleting
            // their components.
            string identyfikatory = DataFunctions.GetIdentities(SelectedRows);
            if (Faktura.JestSprzedazMagazyn || (Naglowek != null && Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong)))
            {
                foreach (DataRow pozycja in DataBase.Select("ID_KARTOTEKA, LP", "POZYCJA", DataFunctions.In("ID_POZYCJA", identyfikatory), "", "", 0).Rows)
                {
                    if (Utils.ToLong(pozycja["ID_KARTOTEKA"]) != 0L)
                    {
                        if (idKartotek.Length > 0)
                            idKartotek += ", ";
                        idKartotek += pozycja["ID_KARTOTEKA"].ToString();
                    }
                    if (numeryLp.Length > 0)
                        numeryLp += ", ";
                    numeryLp += pozycja["LP"].ToString();
                }
            }
            // In a correction, every row of this header that shares an LP with a selected row is
            // deleted. This removes both rows of a before/after pair even when only one of them
            // was selected.
            if (numeryLp.Length > 0 && Naglowek != null && Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong))
            {
                DataBase.Delete("POZYCJA", string.Format("ID_NAGLOWEK = {0} AND LP IN ({1})", Naglowek["ID_NAGLOWEK"].AsLong, numeryLp));
            }
            // Deletes the component rows whose ID_POZYCJA_DOTYCZY points to a selected row.
            if (identyfikatory.Length > 0)
                DataBase.Delete("POZYCJA", DataFunctions.In("ID_POZYCJA_DOTYCZY", identyfikatory));
            base.Delete();
            // Stock levels are recalculated after the rows are gone. idKartotek stays empty
            // unless warehouse sales are on or the document is a correction.
            Magazyn.PrzeliczStanyMagazynowe(idKartotek, false, 0L, DateTime.Now);
        }

        /// <summary>
        /// This method is invoked when the controller has completed a delete operation.
        /// </summary>
        public override void AfterDelete()
        {
            // Renumbers the document's non-component rows from 1 in LP order. In a correction, lp
            // advances only after a ROZNICOWA row, so each row shares its number with the
            // difference row that follows it. For example, an original row followed by its
            // difference row both get 1, and the next pair gets 2.
            int lp = 1;
            foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", "(SKLADNIK = FALSE OR SKLADNIK IS NULL) AND ID_NAGLOWEK = " + Naglowek.Id, "LP, MNOZNIK DESC", "", 0).Rows)
            {
                pozycja.BeginEdit();
                pozycja["LP"] = lp;
                DataBase.Post(pozycja);
                if (!Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong) || Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong) && Utils.ToBool(pozycja["ROZNICOWA"]))
                    ++lp;
            }
            // Header recalculations run after the renumbering, once the deleted rows are gone.
            Naglowek.ObliczFPPRS();
            Naglowek.ObliczZestawienieVAT(true);
        }

        /// <summary>
        /// This method is invoked before sort.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        public override void BeforeSort(string columnName)
        {
            // Corrections and header-less views keep the locked LP order and are not re-sorted
            // here.
            if (Naglowek == null || Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong))
                return;
            // Clicking the Lp column sorts by ID_POZYCJA instead, because LP itself is the column
            // being rewritten.
            if (columnName == "LP")
                columnName = "ID_POZYCJA";
            // A new column starts ascending. Clicking the same column again toggles the direction.
            // For example, clicking NAZWA three times gives ascending, descending, then ascending.
            if (columnName != kolumna)
            {
                kolumna = columnName;
                kierunek = "";
            }
            else
                kierunek = !(kierunek == "") ? "" : "DESC";
            kolumna = columnName;
            int lp = 1;
            // The chosen order is stored by rewriting LP from 1 upwards. Because corrections
            // returned above, every row advances lp here. Open then reloads the rows, which appear
            // in the new LP order.
            foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", string.Format("(SKLADNIK = FALSE OR SKLADNIK IS NULL) AND ID_NAGLOWEK = {0}", Naglowek.Id), kolumna + " " + kierunek + ", MNOZNIK DESC", "", 0).Rows)
            {
                pozycja.BeginEdit();
                pozycja["LP"] = lp;
                DataBase.Post(pozycja);
                if (!Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong) || Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong) && !Utils.ToBool(pozycja["ROZNICOWA"]))
                    ++lp;
            }
            Open();
        }

        /// <summary>
        /// Sets the color of table cells.
        /// </summary>
        /// <param name="dataRow">The data row.</param>
        /// <param name="backColor">Color of the back. Color is in the HTML format.</param>
        /// <param name="foreColor">Color of the font. Color is in the HTML format.</param>
        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
        {
            backColor = "";
            // The font is red only for rows without a linked card, and only on purchase documents
            // that are not RR invoices while warehouse sales are on. The background is never set.
            if (Faktura.JestSprzedazMagazyn && Naglowek != null && Dokument.Zakup(Naglowek["ID_DOKUMENT"].AsLong) && (!Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong) && Utils.ToLong(dataRow["ID_KARTOTEKA"]) == 0L))
                foreColor = "red";
            else
                foreColor = "";
        }

        /// <summary>
        /// Creates a new card from the selected row, lets the user edit it, and links it to the
        /// row. A cancelled edit removes the new card and any unit created for it.
        /// </summary>
        private void UtworzKartotekeClick(object sender, EventArgs e)
        {
            // A row that is already linked needs confirmation before it gets a new card.
            if (Utils.ToLong(Row["ID_KARTOTEKA"]) != 0L && !Controller.QuestionYesNo("Pozycja dokumentu ma już powiązanie. Czy na pewno chcesz utworzyć dla niej nową kartotekę z nią powiązaną?"))
                return;
            // The unit is looked up by the row's unit text, with single quotes doubled for the SQL
            // literal. An id of 0 means no match.
            long idJM = Utils.ToLong(DataBase.SimpleSelect("ID_JM", "JM", string.Format("IDENTYFIKATOR = '{0}'", Row["JM_IDENTYFIKATOR"].ToString().Replace("'", "''")), "", ""));
            bool nowaJM = false;
            // A missing unit is created from the item's unit text. nowaJM records this so the unit
            // can be removed again if the card is cancelled.
            if (idJM == 0L)
            {
                DataRow jm = DataBase.Insert("JM");
                jm["IDENTYFIKATOR"] = Row["JM_IDENTYFIKATOR"].ToString();
                jm["NAZWA"] = Row["JM_IDENTYFIKATOR"].ToString();
                DataBase.Post(jm);
                idJM = Utils.ToLong(jm["ID_JM"]);
                nowaJM = true;
            }
            // With the KartotekaNiePozwalajIdentyfikator setting on, a card whose IDENTYFIKATOR
            // equals the row's name is offered for linking instead. No new card is created in that
            // case, whether or not the user agrees.
            if (Settings.ReadBool("Ogolne", "KartotekaNiePozwalajIdentyfikator", false))
            {
                DataRow istniejaca = DataBase.TopSelect("*", "KARTOTEKA", DataFunctions.WhereEquals("IDENTYFIKATOR", Row["NAZWA"].ToString()), "", "");
                if (istniejaca != null)
                {
                    if (Controller.QuestionYesNo(string.Format("Towar o identyfikatorze \"{0}\" istnieje już w bazie towarów i usług. Czy chcesz dokonać powiązania?", Row["NAZWA"])))
                    {
                        long idIstniejacej = Utils.ToLong(istniejaca["ID_KARTOTEKA"]);
                        DataBase.Command(string.Format("UPDATE POZYCJA SET ID_KARTOTEKA = {0} WHERE ID_POZYCJA = {1}", idIstniejacej, Id));
                        Magazyn.PrzeliczStanMagazynowy(idIstniejacej, true, Naglowek["ID_DOKUMENT"].AsLong, Naglowek["DATA_SPRZEDAZY"].AsDateTime);
                        Open();
                    }
                    return;
                }
            }
            DataRow kartoteka = DataBase.Insert("KARTOTEKA", wiersz =>
            {
                // The new card goes to the category with identifier "Towary". If there is none, it
                // goes to whatever category the unfiltered query returns first.
                long idKategoria = Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", "IDENTYFIKATOR = 'Towary'", "", ""));
                if (idKategoria == 0L)
                    idKategoria = Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", "", "", ""));
                wiersz["USLUGA"] = false;
                wiersz["ID_KARTOTEKA_KATEGORIA"] = idKategoria;
                wiersz["IDENTYFIKATOR"] = Row["NAZWA"];
                wiersz["KOD"] = Row["KOD"];
                wiersz["GTIN"] = Row["GTIN"];
                wiersz["PKWIU"] = Row["PKWIU"];
                wiersz["PKOB"] = Row["PKOB"];
                wiersz["EAN"] = Row["EAN"];
                wiersz["NAZWA"] = Row["NAZWA"];
                // The VAT id is found by the row's VAT identifier, and the database value helper
                // stores the lookup result.
                wiersz["ID_VAT"] = Utils.ToDBValue(DataBase.SimpleSelect("ID_VAT", "VAT", string.Format("IDENTYFIKATOR = '{0}'", Row["VAT_IDENTYFIKATOR"].ToString().Replace("'", "''")), "", ""));
                wiersz["ID_JM"] = idJM;
                wiersz["DATA"] = Naglowek["DATA_SPRZEDAZY"].AsDateTime;
            }
            );
            long idKartoteka = Utils.ToLong(kartoteka["ID_KARTOTEKA"]);
            // The card is linked, stock is recalculated and the header is marked modified only
            // when the user confirms the card editor.
            if (Controller.Update(new EditorKartoteka(), idKartoteka))
            {
                DataBase.Command(string.Format("UPDATE POZYCJA SET ID_KARTOTEKA = {0} WHERE ID_POZYCJA = {1}", idKartoteka, Id));
                Magazyn.PrzeliczStanMagazynowy(idKartoteka, true, Naglowek["ID_DOKUMENT"].AsLong, Naglowek["DATA_SPRZEDAZY"].AsDateTime);
                Open();
                Naglowek.Modified = true;
            }
            else
            {
                // On cancel, the inserted card is deleted, and the unit is deleted only if it was
                // created above.
                DataBase.Delete("KARTOTEKA", idKartoteka);
                if (!nowaJM)
                    return;
                DataBase.Delete("JM", idJM);
            }
        }

        /// <summary>
        /// Links the selected row to a card chosen from the card list. Closing the list without a
        /// choice changes nothing.
        /// </summary>
        private void PrzypiszKartotekeClick(object sender, EventArgs e)
        {
            BrowserKartoteki browserKartoteki = new BrowserKartoteki();
            if (!Controller.BrowserOpen(browserKartoteki, true))
                return;
            long idKartoteka = Utils.ToLong(browserKartoteki.Row["ID_KARTOTEKA"]);
            DataBase.Command(string.Format("UPDATE POZYCJA SET ID_KARTOTEKA = {0} WHERE ID_POZYCJA = {1}", idKartoteka, Id));
            // Stock for the chosen card is recalculated using the document id and sale date of the
            // header.
            Magazyn.PrzeliczStanMagazynowy(idKartoteka, true, Naglowek["ID_DOKUMENT"].AsLong, Naglowek["DATA_SPRZEDAZY"].AsDateTime);
            Open();
            // Setting Modified on the header marks the document as changed.
            Naglowek.Modified = true;
        }

        /// <summary>
        /// Unlinks the selected row from its card after confirmation.
        /// </summary>
        private void UsunKartotekeClick(object sender, EventArgs e)
        {
            if (!Controller.QuestionYesNo("Czy na pewno usunąć powiązanie zaznaczonej pozycji z towarem z kartoteki magazynowej?"))
                return;
            // The previous card id is read before the update, so the stock of the card that lost
            // the row can still be recalculated.
            long idKartoteka = Utils.ToLong(Row["ID_KARTOTEKA"]);
            DataBase.Command(string.Format("UPDATE POZYCJA SET ID_KARTOTEKA = NULL WHERE ID_POZYCJA = {0}", Id));
            Magazyn.PrzeliczStanMagazynowy(idKartoteka, true, Naglowek["ID_DOKUMENT"].AsLong, Naglowek["DATA_SPRZEDAZY"].AsDateTime);
            Open();
            Naglowek.Modified = true;
        }

        /// <summary>
        /// Gets the naglowek.
        /// </summary>
        /// <value>The naglowek.</value>
        public EditorDokument Naglowek { get { return editorDokument; } }
    }
}
