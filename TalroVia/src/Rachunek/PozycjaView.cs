/*
 * Shows and edits the line items of one document header. BrowserPozycje lists POZYCJA rows in a
 * grid with a fixed sort. It chooses the visible columns and the sum from whether the document is
 * a correction or is in a foreign currency, and it rewrites LP after paste, delete and sort.
 * EditorPozycja edits a single row and reaches the header through its owning browser. It fills
 * fields from a KARTOTEKA row, derives the second price and both values on save, and can create a
 * catalog row from the item. On corrective documents rows are handled as pairs sharing LP, one of
 * them flagged ROZNICOWA. BrowserKartotekiDokumenty lists headers reached from item rows.
 */
using System;
using System.Data;
using Galnevex.Library;
using System.Collections.ObjectModel;
using TalroVia.Ksiegowosc;

namespace TalroVia.Rachunek
{
    #region Pozycje

    /// <summary>
    /// Grid of POZYCJA rows belonging to the header held in editorDokument. That header may be
    /// null, for example while a document is being defined; then editing is switched off and
    /// AfterOpen reads the header from the database instead.
    /// </summary>
    public class BrowserPozycje : Browser
    {

        private EditorDokument editorDokument;
        /// <summary>
        /// Column and direction of the last BeforeSort call. Clicking the same column again flips
        /// kierunek between "" (ascending) and "DESC"; a new column starts ascending.
        /// </summary>
        private string kolumna;
        private string kierunek;

        public BrowserPozycje(EditorDokument editorDokument)
        {
            this.TableName = "POZYCJA";
            this.Title = "Pozycje dokumentu";
            this.ImageFileName = "kartoteki.png";
            // The grid order stays LP then MNOZNIK DESC and users cannot change it directly;
            // BeforeSort renumbers LP so that this fixed order shows the chosen sort.
            this.SortColumn = "LP, MNOZNIK DESC";
            this.SortDescending = false;
            this.SortLocked = true;
            kolumna = "";
            kierunek = "";

            this.Editor = typeof(EditorPozycja);
            this.editorDokument = editorDokument;

            // MNOZNIK and ROZNICOWA are added by name only, so each row carries them for the
            // totals and pairing logic in AfterOpen and AfterDelete.
            this.AddColumn("MNOZNIK");
            this.AddColumn("Lp", "LP", GridColumnType.Integer);
            this.AddColumn("Nazwa towaru lub usługi", "NAZWA", GridColumnType.Memo);
            // The caption comes from the Ogolne/Cecha setting and is empty when that setting is
            // missing.
            this.AddColumn(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", GridColumnType.Text);
            this.AddColumn("PKWiU / CN", "PKWIU", GridColumnType.Text);
            this.AddColumn("JM", "JM_IDENTYFIKATOR", GridColumnType.Text);
            // The type is Float0 shifted by the configured precision; with PrecyzjaJM unset the
            // offset is 0 and Float0 itself is used.
            this.AddColumn("Ilość", "ILOSC", GridColumnType.Float0 + (int)Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
            this.AddColumn("Cena [zł]", "CENA", GridColumnType.Float0 + (int)Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            this.AddColumn("Cena", "CENA_WALUTA", GridColumnType.Float0 + (int)Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            this.AddColumn("Rabat [%]", "RABAT", GridColumnType.Real);
            this.AddColumn("Wartość [zł]", "WARTOSC", GridColumnType.Currency);
            this.AddColumn("Wartość", "WARTOSC_WALUTA", GridColumnType.Currency);
            this.AddColumn("ROZNICOWA");


            // suma pokazywana na kolumnie "wartość" (obcojęzycznej jeżeli dokument walutowy)
            if (this.Naglowek != null && Dokument.Walutowy(this.Naglowek["ID_DOKUMENT"].AsInt))
                this.AddSum("Suma", "WARTOSC_WALUTA", Naglowek["WALUTA_SYMBOL"].AsString, "");
            else
                this.AddSum("Suma", "WARTOSC", "zł", "");

            // On a corrective document the grid allows no new or pasted rows, but existing rows
            // can still be updated and deleted.
            if (this.Naglowek != null &&
                 Dokument.Korekta(this.Naglowek["ID_DOKUMENT"].AsInt))
            {
                IsInsert = false;
                IsPaste = false;
            }
            // Without a header every change to the rows is disabled; printing is turned off in
            // every case just below.
            if (this.Naglowek == null)
            {
                IsInsert = false;
                IsUpdate = false;
                IsDelete = false;
                IsPaste = false;
            }

            IsPrint = false;
        }

        /// <summary>
        /// Works out the correction and currency flags and the currency symbol, first from Naglowek
        /// and otherwise from the NAGLOWEK row whose id is FilterId. It then scans the loaded rows
        /// to set column visibility, the captions and, for corrections, the sum.
        /// </summary>
        public override void AfterOpen()
        {
            base.AfterOpen();

            bool korekta;
            bool walutowy;
            string symbolWaluty;
            if (this.Naglowek != null)
            {
                korekta = Dokument.Korekta(this.Naglowek["ID_DOKUMENT"].AsInt);
                walutowy = Dokument.Walutowy(this.Naglowek["ID_DOKUMENT"].AsInt);
                symbolWaluty = this.Naglowek["WALUTA_SYMBOL"].AsString;
            }
            else
            {
                // FilterId is used as ID_NAGLOWEK; when no such row exists, the plain PLN,
                // non-corrective defaults below apply.
                DataRow dokument = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + this.FilterId.ToString(), "", "");
                if (dokument != null)
                {
                    korekta = Dokument.Korekta(dokument["ID_DOKUMENT"]);
                    walutowy = Dokument.Walutowy(dokument["ID_DOKUMENT"]);
                    symbolWaluty = dokument["WALUTA_SYMBOL"].ToString();
                }
                else // przy definiowaniu dokumentu
                {
                    korekta = false;
                    walutowy = false;
                    symbolWaluty = "zł";
                }
            }

            bool kod = false;
            bool pkwiu = false;
            bool rabat = false;
            decimal wartosc = 0;
            decimal wartoscWaluta = 0;
            foreach (DataRow pozycja in this.DataTable.Rows)
            {
                // On a correction only ROZNICOWA rows keep their number on screen. The change is
                // made to the loaded DataTable and is not posted here.
                if (korekta && !pozycja["ROZNICOWA"].ToBool())
                    pozycja["LP"] = DBNull.Value;
                // KOD, PKWIU and RABAT stay visible only if at least one row has a code, a PKWiU
                // or a positive discount; with no rows all three are hidden.
                kod |= pozycja["KOD"].ToString().Length > 0;
                pkwiu |= pozycja["PKWIU"].ToString().Length > 0;
                rabat |= pozycja["RABAT"].ToDouble() > 0;
                if (this.Naglowek != null)
                {
                    // Signed total: value × row MNOZNIK × header MNOZNIK. Under header MNOZNIK 1,
                    // a row worth 120 with MNOZNIK 1 and one worth 100 with MNOZNIK -1 give 20.
                    wartosc += pozycja["WARTOSC"].ToDecimal() * pozycja["MNOZNIK"].ToInt() * Naglowek["MNOZNIK"].AsInt;
                    wartoscWaluta += pozycja["WARTOSC_WALUTA"].ToDecimal() * pozycja["MNOZNIK"].ToInt() * Naglowek["MNOZNIK"].AsInt;
                }
            }
            this.GridColumns["KOD"].Visible = kod;
            this.GridColumns["PKWIU"].Visible = pkwiu;
            this.GridColumns["RABAT"].Visible = rabat;

            // Only for a correction with a header is the automatic sum replaced by this signed
            // total; GridSums[0] is the single sum added in the constructor.
            if (this.Naglowek != null && korekta)
            {
                if (walutowy)
                    this.GridSums[0].Value = wartoscWaluta;
                else
                    this.GridSums[0].Value = wartosc;
            }

            if (walutowy)
            {
                this.GridColumns["CENA_WALUTA"].Caption = "Cena [" + symbolWaluty + "]";
                this.GridColumns["WARTOSC_WALUTA"].Caption = "Wartość [" + symbolWaluty + "]";
                // wartosc is accumulated only when Naglowek is set, so the PLN total is shown in
                // the caption only under that same condition.
                if (this.Naglowek != null && Settings.ReadBool("Wydruk", "PokazujDoZaplatyPLN", false))
                {
                    this.GridSums[0].Caption = "Suma (" + wartosc.ToCurrencyString(2) + " zł):";
                }
            }
            // Exactly one pair of price and value columns is visible: the PLN pair for PLN
            // documents, the currency pair otherwise.
            this.GridColumns["CENA"].Visible = !walutowy;
            this.GridColumns["CENA_WALUTA"].Visible = walutowy;
            this.GridColumns["WARTOSC"].Visible = !walutowy;
            this.GridColumns["WARTOSC_WALUTA"].Visible = walutowy;
        }

        /// <summary>
        /// Numbers pasted rows after the highest LP of the header, in the order of identities. If
        /// Max gives 5, three pasted rows get 6, 7 and 8, each posted on its own.
        /// </summary>
        public override void AfterPaste(Collection<long> identities)
        {
            int lp = DataFunctions.Max("LP", "POZYCJA", "ID_NAGLOWEK = " + this.Naglowek.Id.ToString()).ToInt() + 1;
            foreach (long identity in identities)
            {
                var pozycja = DataBase.Update("POZYCJA", identity);
                pozycja["LP"] = lp++;
                DataBase.Post(pozycja);
            }
        }

        /// <summary>
        /// On a correction, first deletes the other row of the pair, found as the row of the same
        /// header with the same LP and a different id; base.Delete then removes the selected row.
        /// </summary>
        public override void Delete()
        {
            if (this.Naglowek != null && Dokument.Korekta(this.Naglowek["ID_DOKUMENT"].AsInt))
            {
                int lp = DataBase.SimpleSelect("LP", "POZYCJA", "ID_POZYCJA = " + this.Row["ID_POZYCJA"], "", "").ToInt();
                long identity = DataBase.SimpleSelect("ID_POZYCJA", "POZYCJA", "ID_NAGLOWEK = " + this.Naglowek.Id.ToString() +
                                                      " AND ID_POZYCJA <> " + this.Row["ID_POZYCJA"] + " AND LP = " + lp, "", "").ToLong();
                DataBase.Delete("POZYCJA", identity);
            }
            base.Delete();
        }

        // renumbering of rows after delete
        public override void AfterDelete()
        {
            // Numbers restart at 1 in LP, MNOZNIK DESC order. On a corrective document LP advances
            // only after the non-ROZNICOWA row, so the two rows of a pair, which sort with the
            // ROZNICOWA copy (MNOZNIK 1) first and the item (MNOZNIK -1) second, end up with the
            // same number.
            int lp = 1;
            // Reads the rows from the database, not from the grid, so the deleted rows are gone.
            // The condition below comes down to: not a correction, or a non-ROZNICOWA row. Rows
            // sorted as R, X, R, X, with R flagged ROZNICOWA, get 1, 1, 2, 2.
            foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + this.Naglowek.Id.ToString(), "LP, MNOZNIK DESC", "", 0, 0).Rows)
            {
                pozycja.BeginEdit();
                pozycja["LP"] = lp;
                DataBase.Post(pozycja);
                if (!Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsInt) ||
                    (Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsInt) && !pozycja["ROZNICOWA"].ToBool()))
                    lp++;
            }
        }

        /// <summary>
        /// Corrective documents keep their order. Otherwise each column click writes new LP values
        /// to the database in the chosen order and reopens the grid, whose locked LP sort then
        /// shows that order. Sorting by Lp uses ID_POZYCJA, which restores id order.
        /// </summary>
        public override void BeforeSort(string columnName)
        {
            if (Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong))
                return;

            if (columnName == "LP")
                columnName = "ID_POZYCJA";

            if (columnName != kolumna)
            {
                kolumna = columnName;
                kierunek = "";
            }
            else
            {
                if (kierunek == "")
                    kierunek = "DESC";
                else
                    kierunek = "";
            }

            kolumna = columnName;
            int lp = 1;

            // The column name and direction go straight into the ORDER BY; MNOZNIK DESC breaks
            // ties. Numbers start at 1 and each row is posted separately.
            foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", string.Format("ID_NAGLOWEK = {0}", this.Naglowek.Id), kolumna + " " + kierunek + ", MNOZNIK DESC", "", 0, 0).Rows)
            {
                pozycja.BeginEdit();
                pozycja["LP"] = lp;
                DataBase.Post(pozycja);
                lp++;
            }
            // Reloads the grid so the new LP values take effect.
            Open();
        }

        #region Właściwości

        /// <summary>
        /// The header editor passed to the constructor; it is null when the browser has no header.
        /// </summary>
        public EditorDokument Naglowek { get { return this.editorDokument; } }

        #endregion

    }

    #endregion

    #region Edytor pozycji

    /// <summary>
    /// Form for one POZYCJA row. Naglowek casts OwnerView to BrowserPozycje, so the editor must be
    /// opened from that browser with a non-null header.
    /// </summary>
    public class EditorPozycja : Editor
    {
        /// <summary>
        /// Choices shown in the price field: the catalog prices added by DodajCene, replaced each
        /// time another catalog item is chosen.
        /// </summary>
        private Collection<DataFieldListItem> ceny;

        #region Konstruktor

        public EditorPozycja()
        {
            this.TableName = "POZYCJA";
            this.DescriptionColumnName = "NAZWA";
            this.ImageFileName = "kartoteki.png";
            ceny = new Collection<DataFieldListItem>();

            SetSaveFields("JM_IDENTYFIKATOR");
        }

        #endregion

        #region Tworzenie okna

        /// <summary>
        /// Builds the form. Section captions differ for corrections, the price field follows the
        /// document currency, and the accounting fields depend on the accounting connection
        /// settings.
        /// </summary>
        public override void Create()
        {
            if (!Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsInt))
                this.AddSection("Dane towaru lub usługi");
            else
                this.AddSection("Dane towaru lub usługi po korekcie");

            this.AddDataField("Kartoteka", "ID_KARTOTEKA", EditorFieldType.Integer);
            if (Utils.IsCocoa)
                this.AddButton("Wybierz z listy", "kartoteki.png",
                (sender, e) =>
               {
                   // Opens the catalog browser modally; only a confirmed choice copies its
                   // ID_KARTOTEKA into the field and refreshes the form.
                   var browserKartoteki = new BrowserKartoteki();
                   if (Controller.BrowserOpen(browserKartoteki, true)) // jeżeli wybrano towar, to ustaw jego parametry
                   {
                       this["ID_KARTOTEKA"].Value = browserKartoteki.Row["ID_KARTOTEKA"];
                       Refresh();
                   }
               });
            this.AddDataField(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", EditorFieldType.Text);
            this.AddDataField("PKWiU / CN", "PKWIU", EditorFieldType.Text);
            this.AddDataField("Nazwa towaru lub usługi", "NAZWA", EditorFieldType.TextNotEmpty, true);
            if (!Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsInt))
                this.AddSeparator("Ilość i cena");
            else
                this.AddSeparator("Ilość i cena po korekcie");
            this.AddDataField("JM", "JM_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "JM", "", "IDENTYFIKATOR", false, typeof(BrowserJM), "IDENTYFIKATOR");
            this.AddDataField("Ilość", "ILOSC", EditorFieldType.FloatNotZero | (EditorFieldType)Settings.ReadInt("Ogolne", "PrecyzjaJM", 0), true);
            if (Dokument.Walutowy(Naglowek["ID_DOKUMENT"].AsInt))
            {
                this.AddDataField("Cena [" + Naglowek["WALUTA_SYMBOL"].AsString + "]", "CENA_WALUTA", ceny, true, null, true);
                // A new row with a zero price shows an empty field; otherwise the stored price is
                // shown as text with PrecyzjaCen decimals.
                if (this.EditorMode == EditorMode.Insert && this["CENA_WALUTA"].AsDecimal == 0)
                    this["CENA_WALUTA"].Clear();
                else
                    this["CENA_WALUTA"].Value = this["CENA_WALUTA"].AsDecimal.ToCurrencyString(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            }
            else
            {
                this.AddDataField("Cena [zł]", "CENA", ceny, true, null, true);
                if (this.EditorMode == EditorMode.Insert && this["CENA"].AsDecimal == 0)
                    this["CENA"].Clear();
                else
                    this["CENA"].Value = this["CENA"].AsDecimal.ToCurrencyString(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            }
            this.AddDataField("Rabat [%]", "RABAT", EditorFieldType.Percent);

            this.AddSection("Księgowanie");
            // Without an accounting connection both groups appear, each under its own separator.
            // With a connection, each group appears only when its check passes.
            if (Ksiegowanie.JestRyczalt() || !Ksiegowanie.JestPolaczenie)
            {
                if (!Ksiegowanie.JestPolaczenie) this.AddSeparator("Księgowanie do Ryczałtu");
                this.AddDataField("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu(), false);
                this.AddDataField("Uwagi", "RYCZALT_UWAGI", EditorFieldType.Text);
            }
            if (Ksiegowanie.JestKsiega() || !Ksiegowanie.JestPolaczenie)
            {
                if (!Ksiegowanie.JestPolaczenie) this.AddSeparator("Księgowanie do Księgi");
                this.AddDataField("Kolumna PKPiR", "KSIEGA_KOLUMNA", new KolumnaPrzychoduKsiega());
                this.AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS", EditorFieldType.Text);
            }

            // zapis nowej pozycji w kartotece 
            if (!Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsInt) && Settings.ReadBool("Ogolne", "AutoKartoteki", false))
            {
                this["ID_KARTOTEKA"].Dictionary = typeof(BrowserKartoteki);
                this["ID_KARTOTEKA"].DictionaryField = "ID_KARTOTEKA"; // ustawienie domyślnego indeksu słownika
                this.AutoActionFieldName = "ID_KARTOTEKA";
            }
        }

        /// <summary>
        /// On a correction the given id may be either row of the pair; the partner is found by the
        /// same header and LP, and the editor always opens the non-ROZNICOWA row. Selecting
        /// ROZNICOWA row 7 whose partner is 8 opens row 8.
        /// </summary>
        public override void Update(long identity)
        {

            if (Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsInt))
            {
                DataRow poz1 = DataBase.TopSelect("*", "POZYCJA", "ID_POZYCJA = " + identity.ToString(), "", "");
                DataRow poz2 = DataBase.TopSelect("*", "POZYCJA", "ID_POZYCJA <> " + identity.ToString() + " AND ID_NAGLOWEK = " + Naglowek.Id.ToString() +
                                                  " AND LP = " + poz1["LP"].ToInt().ToString(), "", "");

                if (poz1["ROZNICOWA"].ToBool())
                    base.Update(poz2["ID_POZYCJA"].ToLong());
                else
                    base.Update(poz1["ID_POZYCJA"].ToLong());

            }
            else
                base.Update(identity);
        }

        #endregion Tworzenie okna

        #region Ustawienia dodatkowe

        /// <summary>
        /// Defaults for a new row: the next LP in its header, MNOZNIK -1, price 0 and quantity 1,
        /// both stored as formatted text with the configured precision.
        /// </summary>
        protected override void SetDefault()
        {
            this["LP"].Value = (DataFunctions.Max("LP", "POZYCJA", DataFunctions.WhereIdentity("NAGLOWEK", this["ID_NAGLOWEK"].AsLong)).ToInt() + 1);
            this["MNOZNIK"].Value = -1;
            this["CENA"].Value = 0.ToCurrencyString(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            this["ILOSC"].Value = 1.ToFloatString(Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
        }

        #endregion Ustawienia dodatkowe

        #region Właściwości ceny z kartoteki

        /// <summary>
        /// Converts one catalog price through the header's conversion for PLN or currency, formats
        /// it with PrecyzjaCen decimals, and adds it to ceny with the same text as label and value.
        /// Returns that text so the caller can also make it the current price.
        /// </summary>
        private string DodajCene(object kwota, bool waluta)
        {
            string kwotaSformatowana = null;
            if (waluta)
                kwotaSformatowana = Naglowek.PrzeliczKwoteWaluta(kwota.ToDecimal()).ToCurrencyString(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            else
            kwotaSformatowana = Naglowek.PrzeliczKwote(kwota.ToDecimal()).ToCurrencyString(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            if (kwotaSformatowana != null)
                ceny.Add(new DataFieldListItem(kwotaSformatowana, kwotaSformatowana));
            return kwotaSformatowana;
        }

        /// <summary>
        /// Choosing a catalog item with a positive id copies its data into the form. CENA1 becomes
        /// the price, and CENA1 to CENA4 are all offered in the list. Any other change to a price
        /// field only reformats what was typed.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            if (editorField.ColumnName == "ID_KARTOTEKA" && editorField.AsLong > 0)
            {
                // The LEFT OUTER JOIN keeps the catalog row when it has no unit; JM then comes
                // back empty.
                DataRow row = DataBase.TopSelect("K.*, J.IDENTYFIKATOR AS JM", "KARTOTEKA K LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM", "K.ID_KARTOTEKA = " + editorField.AsLong.ToString(), "", "");

                if (row != null)
                {
                    // The list is cleared first, so it holds only the prices of the item just
                    // chosen.
                    ceny.Clear();
                    if (Dokument.Walutowy(Naglowek["ID_DOKUMENT"].AsInt))
                    {
                        this["CENA_WALUTA"].Value = DodajCene(row["CENA1"], true);
                        DodajCene(row["CENA2"], true);
                        DodajCene(row["CENA3"], true);
                        DodajCene(row["CENA4"], true);
                    }
                    else
                    {
                        this["CENA"].Value = DodajCene(row["CENA1"], false);
                        DodajCene(row["CENA2"], false);
                        DodajCene(row["CENA3"], false);
                        DodajCene(row["CENA4"], false);
                    }

                    this["KOD"].Value = row["KOD"];
                    this["PKWIU"].Value = row["PKWIU"];
                    this["NAZWA"].Value = row["NAZWA"];
                    this["JM_IDENTYFIKATOR"].Value = row["JM"];
                    this["RYCZALT_KOLUMNA"].Value = row["RYCZALT_KOLUMNA"];
                    this["RYCZALT_UWAGI"].Value = row["RYCZALT_UWAGI"];
                    this["KSIEGA_KOLUMNA"].Value = row["KSIEGA_KOLUMNA"];
                    this["KSIEGA_OPIS"].Value = row["KSIEGA_OPIS"];
                }
            }
            else
            {
                if (editorField.ColumnName == "CENA")
                    this["CENA"].Value = this["CENA"].AsDecimal.ToCurrencyString(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
                else
                    if (editorField.ColumnName == "CENA_WALUTA")
                        this["CENA_WALUTA"].Value = this["CENA_WALUTA"].AsDecimal.ToCurrencyString(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            }
        }

        #endregion

        #region Kontrola poprawności danych

        /// <summary>
        /// Checks only that the price field in use, CENA or CENA_WALUTA, holds a decimal; the
        /// message names the field by its caption.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            string cenaField;
            if (!Dokument.Walutowy(Naglowek["ID_DOKUMENT"].AsInt))
                cenaField = "CENA";
            else
                cenaField = "CENA_WALUTA";
            if (!this[cenaField].Value.IsDecimal())
            {
                message = "Nieprawidłowy format kwoty w polu \"" + this[cenaField].Caption + "\".";
                return false;
            }

            message = "";
            return true;
        }

        #endregion

        #region Zapis nowego wiersza kartoteki

        /// <summary>
        /// True when the ZapisTowaru setting is on and the item is not linked to any catalog row.
        /// </summary>
        public bool KartotekaDoZapisu()
        {

            return Settings.ReadBool("Ogolne", "ZapisTowaru", false) && this["ID_KARTOTEKA"].IsNull;
        }

        /// <summary>
        /// Inserts a KARTOTEKA row built from the form. It takes the category returned first when
        /// ordered by ID_KARTOTEKA_KATEGORIA, the PLN price as CENA1, and the unit found by its
        /// trimmed identifier. It then links and posts the editor's DataRow, so the item row must
        /// already exist.
        /// </summary>
        public void ZapiszKartoteke()
        {
            DataRow newKartoteka = DataBase.Insert("KARTOTEKA", (kartoteka) =>
               {
                   kartoteka["ID_KARTOTEKA_KATEGORIA"] = DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", "", "ID_KARTOTEKA_KATEGORIA", "");
                   kartoteka["IDENTYFIKATOR"] = this["NAZWA"].AsString;
                   kartoteka["KOD"] = this["KOD"].AsString;
                   kartoteka["PKWIU"] = this["PKWIU"].AsString;
                   kartoteka["NAZWA"] = this["NAZWA"].AsString;
                   kartoteka["CENA1"] = this["CENA"].AsDecimal;
                   kartoteka["ID_JM"] = DataBase.SimpleSelect("ID_JM", "JM", DataFunctions.WhereEquals("IDENTYFIKATOR", this["JM_IDENTYFIKATOR"].AsString.Trim()), "", "").ToDBValue();
               });
            DataBase.Post(newKartoteka);
            DataRow.BeginEdit();
            DataRow["ID_KARTOTEKA"] = newKartoteka["ID_KARTOTEKA"];
            DataBase.Post(DataRow);
        }

        #endregion

        #region Override SaveData

        /// <summary>
        /// Derives the other price from the header's WALUTA_KURS before computing the values.
        /// CENA_WALUTA 10 at rate 4.5 gives CENA 45; with ILOSC 3 and RABAT 10, WARTOSC is 45 × 3 ×
        /// 0.9 = 121.50 and WARTOSC_WALUTA is 27.00. PLN documents divide by the rate, so it must
        /// be non-zero.
        /// </summary>
        protected override void SaveData()
        {
            if (Dokument.Walutowy(Naglowek["ID_DOKUMENT"].AsInt))
                this["CENA"].Value = (this["CENA_WALUTA"].AsDecimal * Naglowek["WALUTA_KURS"].AsDecimal).RoundN(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            else
            this["CENA_WALUTA"].Value = (this["CENA"].AsDecimal / Naglowek["WALUTA_KURS"].AsDecimal).RoundN(Settings.ReadInt("Ogolne", "PrecyzjaCen", 0));
            this["WARTOSC"].Value = (this["CENA"].AsDecimal * this["ILOSC"].AsDecimal * ((100 - this["RABAT"].AsDecimal) / 100)).Round2();
            this["WARTOSC_WALUTA"].Value = (this["CENA_WALUTA"].AsDecimal * this["ILOSC"].AsDecimal * ((100 - this["RABAT"].AsDecimal) / 100)).Round2();
            base.SaveData();
        }

        #endregion

        #region Właściwości

        public EditorDokument Naglowek { get { return (this.OwnerView as BrowserPozycje).Naglowek; } }

        #endregion
    }

    #endregion

    #region Browser Kartoteki/Dokumenty

    /// <summary>
    /// Lists document headers through a query that starts from POZYCJA, aliased as NAGLOWEK, and
    /// joins NAGLOWEK N. A header with several items can therefore appear once for each item row.
    /// </summary>
    public class BrowserKartotekiDokumenty : BrowserDokumenty
    {
        public BrowserKartotekiDokumenty()
        {
            this.TableName = "NAGLOWEK";
            this.Title = "Dokumenty";
            this.ImageFileName = "dokumenty.png";
            base.SetQuery("SELECT N.* FROM POZYCJA " + DataFunctions.Alias("NAGLOWEK") + " LEFT OUTER JOIN NAGLOWEK N ON "
                          + DataFunctions.Alias("NAGLOWEK") + ".ID_NAGLOWEK = N.ID_NAGLOWEK");
        }
    }

    #endregion
}
