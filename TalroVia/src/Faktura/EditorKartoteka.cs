/*
 * Provides the edit form for one KARTOTEKA record, meaning a good or a service. Create lays out
 * the form sections, and SetDefault fills a new record. ValueChanged keeps dependent fields in
 * step: stock, markup, the sugar fee, and each net/gross/VAT price triple. AbsoluteValidation can
 * reject duplicate identifiers, barcodes or KOD values, but only on insert. SaveData derives the
 * stock and component columns before the base save. Create must run before SaveData, because it
 * sets bylyObroty, which SaveData reads; bylyObroty is false if Create never queried it.
 */
using Galnevex.Library;
using System;
using TalroVia.Ksiegowosc;

namespace TalroVia.Faktura
{
    public class EditorKartoteka : Editor
    {
        /// <summary>
        /// Does the net-to-gross and gross-to-net conversions for the four price levels in
        /// ValueChanged.
        /// </summary>
        private KalkulatorCen kalkulatorCen;
        /// <summary>
        /// True when POZYCJA already holds rows for this record. Create sets it, and only in
        /// warehouse mode. It hides the initial quantity and stops SaveData from overwriting
        /// STAN_AKTUALNY.
        /// </summary>
        private bool bylyObroty;

        public EditorKartoteka() : base()
        {
            TableName = "KARTOTEKA";
            DescriptionColumnName = "IDENTYFIKATOR";
            ImageFileName = "kartoteki.png";

            kalkulatorCen = new KalkulatorCen();

            bylyObroty = false;

            SetSaveFields("ID_KARTOTEKA_KATEGORIA, ID_VAT, ID_JM, " +
                          "KSIEGA_KOLUMNA_PRZYCHOD, KSIEGA_OPIS_PRZYCHOD, KSIEGA_KOLUMNA_ROZCHOD, KSIEGA_OPIS_ROZCHOD, " +
                          "RYCZALT_KOLUMNA");
        }

        /// <summary>
        /// Builds the form. JestSprzedazMagazyn decides whether the record-kind choice, the stock
        /// and markup fields, and the components and Allegro sections appear at all. The accounting
        /// fields depend on which ledger Ksiegowanie reports.
        /// </summary>
        public override void Create()
        {
            AddSection("Dane towaru lub usługi");
            // Before any movement the record can still switch between good and service. After a
            // movement the USLUGA choice is not offered.
            if (Faktura.JestSprzedazMagazyn == true)
            {
                //Czy były obroty na kartotece?
                bylyObroty = DataBase.TopSelect("ID_KARTOTEKA", "POZYCJA", "ID_KARTOTEKA = " + Id.ToString(), "", "") != null;

                if (bylyObroty == false)
                {
                    AddDataField("Rodzaj kartoteki", "USLUGA", new RodzajKartoteki(), false);
                }
            }
            AddDataField("Kategoria", "ID_KARTOTEKA_KATEGORIA", "ID_KARTOTEKA_KATEGORIA", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", "", "IDENTYFIKATOR", true, typeof(TreeTowaryUslugiKategorie), "ID_KARTOTEKA_KATEGORIA", false);
            AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.Text, true);
            AddDataField("Nazwa", "NAZWA", EditorFieldType.MemoEdit, true);
            AddDataField("GTIN", "GTIN", EditorFieldType.Text, false);
            AddDataField("Kod kreskowy", "EAN", EditorFieldType.Text, false);
            // The label comes from the "Cecha" setting, so this field's caption can be configured.
            AddDataField(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", EditorFieldType.Text, false);
            AddDataField("PKWiU / CN", "PKWIU", EditorFieldType.Text, false);
            AddDataField("PKOB", "PKOB", EditorFieldType.Text, false);
            AddDataField("JM", "ID_JM", "ID_JM", "IDENTYFIKATOR", "JM", "", "IDENTYFIKATOR", false, typeof(BrowserJM), "ID_JM", false);
            AddDataField("Stawka VAT", "ID_VAT", "ID_VAT", "IDENTYFIKATOR", "VAT", "", "IDENTYFIKATOR", false, typeof(BrowserVAT), "ID_VAT", false);

            if (Faktura.JestSprzedazMagazyn == true)
            {
                AddSeparator("Stan magazynowy");
                // Once movements exist, the initial quantity is no longer editable, because
                // SaveData would not copy it to STAN_AKTUALNY anyway.
                if (bylyObroty == false)
                {
                    AddDataField("Ilość początkowa", "STAN_POCZATKOWY", EditorFieldType.Ilosc, false);
                }
                AddDataField("Stan ostrzegawczy", "STAN_MINIMALNY", EditorFieldType.Ilosc, false);
            }

            AddSection("Ceny");

            AddSeparator(Settings.ReadString("Ogolne", "Cena1", ""));
            AddDataField("Netto [" + Waluta.Symbol() + "]", "CENA1", IloscMiejscCena.EditorFieldType, false);
            AddDataField("Brutto  [" + Waluta.Symbol() + "]", "CENA_BRUTTO1", IloscMiejscCena.EditorFieldType, false);

            AddSeparator(Settings.ReadString("Ogolne", "Cena2", ""));
            AddDataField("Netto [" + Waluta.Symbol() + "]", "CENA2", IloscMiejscCena.EditorFieldType, false);
            AddDataField("Brutto  [" + Waluta.Symbol() + "]", "CENA_BRUTTO2", IloscMiejscCena.EditorFieldType, false);

            AddSeparator(Settings.ReadString("Ogolne", "Cena3", ""));
            AddDataField("Netto [" + Waluta.Symbol() + "]", "CENA3", IloscMiejscCena.EditorFieldType, false);
            AddDataField("Brutto  [" + Waluta.Symbol() + "]", "CENA_BRUTTO3", IloscMiejscCena.EditorFieldType, false);

            AddSeparator(Settings.ReadString("Ogolne", "Cena4", ""));
            AddDataField("Netto [" + Waluta.Symbol() + "]", "CENA4", IloscMiejscCena.EditorFieldType, false);
            AddDataField("Brutto  [" + Waluta.Symbol() + "]", "CENA_BRUTTO4", IloscMiejscCena.EditorFieldType, false);

            if (Faktura.JestSprzedazMagazyn == true)
            {
                AddSeparator("Domyślny narzut przy sprzedaży");
                AddDataField("Narzut [%]", "NARZUT", EditorFieldType.Procent, false);
            }

            AddSection("Oznaczenia");

            AddDataField("GTU", "GTU", new GTU(true), false);
            AddDataField("Procedura", "PROCEDURA", new Procedura(true), false);

            if (Faktura.JestSprzedazMagazyn == true)
            {
                AddSection("Składniki", new BrowserSkladniki(), false);
            }

            AddSection("Opłata cukrowa");

            AddDataField("Towar podlega opłacie cukrowej", "JEST_OPLATA_CUKROWA", EditorFieldType.CheckBox, false);
            AddDataField("Zawartość cukru w 100ml napoju [g]", "ILOSC_CUKRU_100ML", EditorFieldType.Ilosc, false);
            AddDataField("Zawiera inne substancje słodzące", "JEST_SLODZIK", EditorFieldType.CheckBox, false);
            AddDataField("Zawiera niemniej niż 20% soku", "JEST_SOK_20PROC", EditorFieldType.CheckBox, false);
            AddDataField("Napój izotoniczny", "JEST_ELEKTROLIT", EditorFieldType.CheckBox, false);
            AddDataField("Zawiera kofeinę i taurynę", "JEST_KOFEINA", EditorFieldType.CheckBox, false);
            AddDataField("Kwota opłaty cukrowej za litr napoju [zł]", "OPLATA_CUKROWA", EditorFieldType.Wartosc, false);
            AddDataField("Ilość litrów napoju w podstawowej JM [l]", "OBJETOSC_JM", EditorFieldType.Ilosc, false);
            AddDataField("Opłata cukrowa za JM napoju [zł]", "OPLATA_CUKROWA_JM", EditorFieldType.Wartosc, false);

            if (Faktura.JestSprzedazMagazyn == true)
            {
                AddSection("Allegro", new BrowserTytulyAllegro(), false);
            }

            AddSection("Księgowanie");
            // With no accounting connection, both the flat-rate block and the ledger block are
            // shown. The extra separator appears only then, to set the flat-rate fields apart from
            // the ledger ones.
            if (Ksiegowanie.JestRyczalt() || Ksiegowanie.JestPolaczenie == false)
            {
                if (Ksiegowanie.JestPolaczenie == false)
                {
                    AddSeparator("Księgowanie do Ryczałtu");
                }
                AddDataField("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu(), false);
                AddDataField("Uwagi", "RYCZALT_UWAGI", EditorFieldType.Text, false);
            }

            if (Ksiegowanie.JestKsiega() || Ksiegowanie.JestPolaczenie == false)
            {
                AddSeparator("Księgowanie przychodu do Księgi");
                AddDataField("Kolumna", "KSIEGA_KOLUMNA_PRZYCHOD", new KolumnaPrzychoduKsiega(), false);
                AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS_PRZYCHOD", EditorFieldType.Text, false);
                AddDataField("Uwagi", "KSIEGA_UWAGI_PRZYCHOD", EditorFieldType.Text, false);

                AddSeparator("Księgowanie kosztów do Księgi");
                AddDataField("Kolumna", "KSIEGA_KOLUMNA_ROZCHOD", new KolumnaRozchoduKsiega(), false);
                AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS_ROZCHOD", EditorFieldType.Text, false);
                AddDataField("Uwagi", "KSIEGA_UWAGI_ROZCHOD", EditorFieldType.Text, false);
                AddDataField("Opis kosztu działalności bad.-rozw.", "KSIEGA_BADANIA_OPIS", EditorFieldType.Text, false);
            }

            AddSeparator("Fundusze rolne");
            AddDataField("Fundusz prom. prod. rolno-spoż.", "ID_FUNDUSZ", "ID_FUNDUSZ", "NAZWA", "FUNDUSZ", "", "", false, null, "", false);

            AddSectionAttributes();

            // Runs the change handler once on the loaded value, so the sugar-fee fields start
            // enabled or disabled to match the checkbox. The handler's price loop and its enable
            // rules at the end run too.
            ValueChanged(this["JEST_OPLATA_CUKROWA"]);
        }

        /// <summary>
        /// A category id that is kept is one that is non-zero and still exists in
        /// KARTOTEKA_KATEGORIA. Otherwise the default is the category whose IDENTYFIKATOR matches
        /// "Towary" in warehouse mode, or "Usługi" otherwise. If that lookup gives 0, any category
        /// returned by an unfiltered select is used.
        /// </summary>
        protected override void SetDefault()
        {
            if (this["ID_KARTOTEKA_KATEGORIA"].AsInt == 0 || DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", $"ID_KARTOTEKA_KATEGORIA = {this["ID_KARTOTEKA_KATEGORIA"].AsInt}", "", "") == null)
            {
                long kategoria_id;

                if (Faktura.JestSprzedazMagazyn == true)
                {
                    kategoria_id = Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", DataFunctions.Like("IDENTYFIKATOR", "Towary"), "", ""));
                }
                else
                {
                    kategoria_id = Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", DataFunctions.Like("IDENTYFIKATOR", "Usługi"), "", ""));
                }
                if (kategoria_id == 0)
                {
                    kategoria_id = Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA", "KARTOTEKA_KATEGORIA", "", "", ""));
                }
                this["ID_KARTOTEKA_KATEGORIA"].Value = kategoria_id;
            }
            this["DATA"].Value = Now;
            // A new record starts as a stocked good with no components, no sugar fee flags and
            // zero stock.
            this["USLUGA"].Value = false;
            this["SKLADNIKI"].Value = false;
            this["JEST_OPLATA_CUKROWA"].Value = false;
            this["JEST_SLODZIK"].Value = false;
            this["JEST_SOK_20PROC"].Value = false;
            this["JEST_ELEKTROLIT"].Value = false;
            this["JEST_KOFEINA"].Value = false;
            this["STAN_POCZATKOWY"].Value = 0;
            this["STAN_AKTUALNY"].Value = 0;
        }

        /// <summary>
        /// Called after a field changes. The if/else chain handles at most one column-specific
        /// rule. The price loop and the enable rules at the end run for every change.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            if (editorField.ColumnName == "USLUGA")
            {
                // A service carries no stock or markup, so those columns become NULL. Switching
                // back to a good resets them to 0 rather than leaving them NULL.
                if (editorField.AsBoolean == true)
                {
                    this["STAN_POCZATKOWY"].Value = DBNull.Value;
                    this["STAN_AKTUALNY"].Value = DBNull.Value;
                    this["NARZUT"].Value = DBNull.Value;
                }
                else
                {
                    this["STAN_POCZATKOWY"].Value = 0;
                    this["STAN_AKTUALNY"].Value = 0;
                    this["NARZUT"].Value = 0;
                }
            }
            else if (editorField.ColumnName == "IDENTYFIKATOR" && this["NAZWA"].AsString == "")
            {
                this["NAZWA"].Value = this["IDENTYFIKATOR"].AsString;
            }
            else if (editorField.ColumnName == "JEST_OPLATA_CUKROWA")
            {
                // All sugar-fee inputs follow the checkbox. Disabling them does not clear values
                // already entered.
                this["ILOSC_CUKRU_100ML"].Enabled = editorField.AsBoolean;
                this["JEST_SLODZIK"].Enabled = editorField.AsBoolean;
                this["JEST_SOK_20PROC"].Enabled = editorField.AsBoolean;
                this["JEST_ELEKTROLIT"].Enabled = editorField.AsBoolean;
                this["JEST_KOFEINA"].Enabled = editorField.AsBoolean;
                this["OPLATA_CUKROWA"].Enabled = editorField.AsBoolean;
                this["OBJETOSC_JM"].Enabled = editorField.AsBoolean;
                this["OPLATA_CUKROWA_JM"].Enabled = editorField.AsBoolean;
            }
            else if (editorField.ColumnName == "ILOSC_CUKRU_100ML" || editorField.ColumnName == "JEST_SLODZIK" ||
                     editorField.ColumnName == "JEST_SOK_20PROC" || editorField.ColumnName == "JEST_ELEKTROLIT" ||
                     editorField.ColumnName == "JEST_KOFEINA")
            {
                decimal ocf = new decimal(0);

                if (this["ILOSC_CUKRU_100ML"].AsFloat > 0 || this["JEST_SLODZIK"].AsBoolean == true)
                {
                    //Zawiera cukier lub inne substancje słodzące
                    if (this["JEST_SOK_20PROC"].AsBoolean == false && this["JEST_ELEKTROLIT"].AsBoolean == false)
                    {
                        ocf = new decimal(0.50);
                    }
                }
                // Each started gram above 5 g adds 0.05. For example, 5.1 g gives ceil(0.1) = 1,
                // which is one step.
                if (this["ILOSC_CUKRU_100ML"].AsFloat > 5)
                {
                    ocf += (decimal)(Math.Ceiling(this["ILOSC_CUKRU_100ML"].AsFloat - 5) * 0.05);
                }
                if (this["JEST_KOFEINA"].AsBoolean == true)
                {
                    ocf += new decimal(0.10);
                }
                if (ocf > new decimal(1.20))
                {
                    ocf = new decimal(1.20);
                }
                this["OPLATA_CUKROWA"].Value = ocf;
                // The per-unit fee is the per-litre fee times the litres in one unit. For example,
                // 0.80 × 0.5 l gives 0.40.
                this["OPLATA_CUKROWA_JM"].Value = this["OPLATA_CUKROWA"].AsDecimal * this["OBJETOSC_JM"].AsDecimal;
            }
            else if (editorField.ColumnName == "OBJETOSC_JM")
            {
                // A new volume only rescales the per-unit fee. The per-litre fee is left as it is.
                this["OPLATA_CUKROWA_JM"].Value = this["OPLATA_CUKROWA"].AsDecimal * this["OBJETOSC_JM"].AsDecimal;
            }

            //Przeliczam ceny na karcie towaru
            LockNotify();

            // Each iteration tests one price level, and at most one branch matches it. A change to
            // any field other than CENAi, CENA_BRUTTOi or ID_VAT writes no prices.
            for (int i = 1; i <= 4; i++)
            {
                // Net was edited, so VAT is computed from net at the current rate and gross is net
                // plus VAT.
                if (editorField.ColumnName == $"CENA{i}")
                {
                    this[$"WARTOSC_VAT{i}"].Value = kalkulatorCen.ObliczVATOdNetto(this[$"CENA{i}"].AsDecimal, this["ID_VAT"].AsLong, IloscMiejscCena.LiczbaMiejsc);
                    this[$"CENA_BRUTTO{i}"].Value = this[$"CENA{i}"].AsDecimal + this[$"WARTOSC_VAT{i}"].AsDecimal;
                }
                else if (editorField.ColumnName == $"CENA_BRUTTO{i}")
                {
                    this[$"CENA{i}"].Value = kalkulatorCen.ObliczNettoOdBrutto(this[$"CENA_BRUTTO{i}"].AsDecimal, this["ID_VAT"].AsLong, IloscMiejscCena.LiczbaMiejsc);
                    this[$"WARTOSC_VAT{i}"].Value = this[$"CENA_BRUTTO{i}"].AsDecimal - this[$"CENA{i}"].AsDecimal;
                }
                else if (editorField.ColumnName == "ID_VAT")
                {
                    if (Settings.ReadInt("Ogolne", "WyliczanieCen", 0) == 1)
                    {
                        //Od Netto
                        if (!this[$"CENA{i}"].IsNull)
                        {
                            this[$"WARTOSC_VAT{i}"].Value = kalkulatorCen.ObliczVATOdNetto(this[$"CENA{i}"].AsDecimal, this["ID_VAT"].AsLong, IloscMiejscCena.LiczbaMiejsc);
                            this[$"CENA_BRUTTO{i}"].Value = this[$"CENA{i}"].AsDecimal + this[$"WARTOSC_VAT{i}"].AsDecimal;
                        }
                    }
                    else
                    {
                        //Od Brutto
                        if (!this[$"CENA_BRUTTO{i}"].IsNull)
                        {
                            this[$"CENA{i}"].Value = kalkulatorCen.ObliczNettoOdBrutto(this[$"CENA_BRUTTO{i}"].AsDecimal, this["ID_VAT"].AsLong, IloscMiejscCena.LiczbaMiejsc);
                            this[$"WARTOSC_VAT{i}"].Value = this[$"CENA_BRUTTO{i}"].AsDecimal - this[$"CENA{i}"].AsDecimal;
                        }
                    }
                }
            }
            UnlockNotify();

            // Recomputed after every change. Initial stock is editable only for a good without
            // components, and markup only for a good.
            this["STAN_POCZATKOWY"].Enabled = !this["USLUGA"].AsBoolean && !this["SKLADNIKI"].AsBoolean;
            this["NARZUT"].Enabled = !this["USLUGA"].AsBoolean;
        }

        /// <summary>
        /// Only inserts are checked, so editing an existing record can create duplicates. Each
        /// check runs only when its value is non-empty and its setting is on. The first duplicate
        /// found sets the message and returns false.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            if (EditorMode == EditorMode.Insert)
            {
                if (this["IDENTYFIKATOR"].AsString != "" && Settings.ReadBool("Ogolne", "KartotekaNiePozwalajIdentyfikator", false) == true && DataBase.TopSelect("IDENTYFIKATOR", "KARTOTEKA", DataFunctions.WhereEquals("IDENTYFIKATOR", this["IDENTYFIKATOR"].AsString), "", "") != null)
                {
                    message = "W bazie danych znajduje się już towar lub usługa o identyfikatorze \"" + this["IDENTYFIKATOR"].AsString + "\".";
                    return false;
                }
                if (this["EAN"].AsString != "" && Settings.ReadBool("Ogolne", "KartotekaNiePozwalajKodKreskowy", false) == true && DataBase.TopSelect("EAN", "KARTOTEKA", DataFunctions.WhereEquals("EAN", this["EAN"].AsString), "", "") != null)
                {
                    message = "W bazie danych znajduje się już towar lub usługa o kodzie kreskowym \"" + this["EAN"].AsString + "\".";
                    return false;
                }
                if (this["KOD"].AsString != "" && Settings.ReadBool("Ogolne", "KartotekaNiePozwalajCecha", false) == true && DataBase.TopSelect("KOD", "KARTOTEKA", DataFunctions.WhereEquals("KOD", this["KOD"].AsString), "", "") != null)
                {
                    message = "W bazie danych znajduje się już towar lub usługa zawierająca " + Settings.ReadString("Ogolne", "Cecha", "") + " \"" + this["KOD"].AsString + "\".";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// In warehouse mode, derives SKLADNIKI and the stock columns before the base save writes
        /// the row.
        /// </summary>
        protected override void SaveData()
        {
            //Wyliczam pole "SKLADNIKI"
            if (Faktura.JestSprzedazMagazyn == true)
            {
                // A record counts as a kit when KARTOTEKA_SKLADNIK holds any row for its Id.
                this["SKLADNIKI"].Value = DataBase.TopSelect("ID_KARTOTEKA", "KARTOTEKA_SKLADNIK", "ID_KARTOTEKA = " + Id.ToString(), "", "") != null;

                //Dla usług oraz dla kompletów czyszczę stan magazynowy
                if (this["USLUGA"].AsBoolean == true || this["SKLADNIKI"].AsBoolean == true)
                {
                    this["STAN_POCZATKOWY"].Value = DBNull.Value;
                    this["STAN_AKTUALNY"].Value = DBNull.Value;
                    this["NARZUT"].Value = DBNull.Value;
                }
                else
                {
                    // Current stock follows the initial quantity only while there have been no
                    // movements. After movements, STAN_AKTUALNY is left as it is.
                    if (bylyObroty == false)
                    {
                        this["STAN_AKTUALNY"].Value = this["STAN_POCZATKOWY"].Value;
                    }
                }
            }

            //Zapisuję dane
            base.SaveData();

            //Wyłączam opcję ukrywania kartotek
            if (Faktura.JestSprzedazMagazyn == true && EditorMode == EditorMode.Insert && this["USLUGA"].AsBoolean == false && this["STAN_AKTUALNY"].AsFloat == 0 && Settings.ReadBool("fKartoteki", "UkryjKartoteki", false) == true)
            {
                if (Controller.QuestionYesNo("Włączono ukrywanie niedostępnych towarów w związku z czym ten towar nie będzie teraz widoczny na liście. Czy chcesz włączyć widoczność niedostępnych towarów, aby widzieć dodany teraz towar?"))
                {
                    Settings.WriteBool("fKartoteki", "UkryjKartoteki", false);
                }
            }
        }
    }
}
