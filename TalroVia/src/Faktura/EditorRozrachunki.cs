/*
 * Edits one settlement record in ROZRACHUNKI, which is a payment in or out of a kind picked when
 * the record is added. It also spreads that payment over the counterparty's open documents.
 * CreateChoice stores the kind in ID_ROZRACHUNKI_RODZAJ. Create and SetDefault then read that kind
 * to build and fill the form, and Create also makes the documents browser that later calls rely
 * on. ValueChanged copies counterparty data, runs the tax ID, postal code and exchange rate
 * lookups, and keeps each amount and its PLN value in step. RozliczDokumenty inserts SPLATA rows
 * and updates NAGLOWEK rows, and ObliczSumy recomputes the totals from SPLATA before every save.
 */
using System;
using System.Data;
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    //---------------------------------------------------------------------
    public class EditorRozrachunki: Editor
    //---------------------------------------------------------------------
    {
        /// <summary>
        /// Made in Create. ValueChanged's currency branch and both RozliczDokumenty overloads use
        /// it, so Create has to run before any of them.
        /// </summary>
        private BrowserRozrachunkiDokumenty browserRozrachunkiDokumenty;
        /// <summary>
        /// With its default false, SetDefault fills PLN, the symbol zł and rate 1, and Create
        /// leaves out the country field.
        /// </summary>
        private bool walutowy;

        //---------------------------------------------------------------------
        public EditorRozrachunki()
        //---------------------------------------------------------------------
        {
            // Records live in ROZRACHUNKI, and NUMER serves as the column that describes a record.
            TableName = "ROZRACHUNKI";

            DescriptionColumnName = "NUMER";
            ImageFileName = "rozliczenia.png";
        }

        //---------------------------------------------------------------------
        public override void CreateChoice()
        //---------------------------------------------------------------------
        {
            // The kind picked here is written to ID_ROZRACHUNKI_RODZAJ. Create, SetDefault,
            // ValueChanged, ObliczSumy and RozliczDokumenty all read it to tell incoming from
            // outgoing, and cash from transfer.
            SetChoice
            (
                "Dodaj",
                "ID_ROZRACHUNKI_RODZAJ",
                "rozliczenia.png"
            );

            // The kinds offered come from RodzajeRozrachunkow built with
            // RodzajeRozrachunkow.Wszystkie.
            AddChoiceSection
            (
                "Rodzaj rozliczenia",
                new RodzajeRozrachunkow(RodzajeRozrachunkow.Wszystkie)
            );
        }

        //---------------------------------------------------------------------
        public override void Create()
        //---------------------------------------------------------------------
        {
            // Made before any section is added, so it can be handed to the "Dokumenty" section at
            // the end of this method.
            browserRozrachunkiDokumenty = new BrowserRozrachunkiDokumenty(this);

            // The same Wplata test later picks PRZYCHOD as the amount column for incoming kinds
            // and ROZCHOD for all others.
            if (RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
                AddSection("Dane wpłaty");
            else
                AddSection("Dane wypłaty");

            AddDataField
            (
                "Data",
                "DATA",
                EditorFieldType.Date
            );

            // Cash kinds get a document number captioned KP or KW. Every other kind gets a
            // transaction identifier in the same NUMER column.
            if (RodzajeRozrachunkow.Gotowka(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
            {
                // Among cash kinds, only kind 1 is labelled KP; every other cash kind is labelled
                // KW.
                if (this["ID_ROZRACHUNKI_RODZAJ"].AsLong == 1)
                {
                    AddDataField
                    (
                        "Numer KP",
                        "NUMER",
                        EditorFieldType.String
                    );
                }
                else
                {
                    AddDataField
                    (
                        "Numer KW",
                        "NUMER",
                        EditorFieldType.String
                    );
                }
            }
            else
            {
                // Kinds that are not cash reach this branch, so transfers get a transaction
                // identifier here rather than a KP or KW number.
                AddDataField
                (
                    "Identyfikator transakcji",
                    "NUMER",
                    EditorFieldType.String,
                    false
                );
            }

            // Stores WALUTA_IDENTYFIKATOR, tied to IDENTYFIKATOR in the WALUTA table, with
            // BrowserWaluty for picking. A change here runs the rate lookup in ValueChanged.
            AddDataField
            (
                "Waluta",
                nameof(DataColumns.WALUTA_IDENTYFIKATOR),
                nameof(DataColumns.IDENTYFIKATOR),
                nameof(DataColumns.IDENTYFIKATOR),
                nameof(DataTables.WALUTA),
                "",
                "",
                true,
                typeof(BrowserWaluty),
                nameof(DataColumns.IDENTYFIKATOR),
                false
            );

            // The caption takes the currency symbol read at build time. ValueChanged rewrites it
            // when the currency changes.
            if (RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
            {
                AddDataField
                (
                    $"Kwota wpłaty [{this["WALUTA_SYMBOL"].AsString}]",
                    "PRZYCHOD",
                    EditorFieldType.Numeric,
                    true
                );
            }
            else
            {
                AddDataField
                (
                    $"Kwota wypłaty [{this["WALUTA_SYMBOL"].AsString}]",
                    "ROZCHOD",
                    EditorFieldType.Numeric,
                    true
                );
            }

            // UWAGI is only stored with the record. No handler in this class reads it.
            AddDataField
            (
                "Uwagi",
                "UWAGI",
                EditorFieldType.String,
                false
            );

            AddSeparator("Dane kontrahenta");

            // Setting a positive ID here makes ValueChanged copy that counterparty's data into the
            // fields below.
            AddDataField
            (
                "ID_KONTRAHENT",
                "ID_KONTRAHENT",
                EditorFieldType.Long,
                false
            );

            // A change here runs the online tax ID lookup in ValueChanged. On a match it also
            // settles the open documents again for the new NIP.
            AddDataField
            (
                "NIP",
                "KONTRAHENT_NIP",
                EditorFieldType.Company,
                false
            );

            AddDataField
            (
                "Nazwa",
                "KONTRAHENT_NAZWA",
                EditorFieldType.Memo,
                false
            );

            AddDataField
            (
                "Ulica, nr budynku, nr lokalu",
                "KONTRAHENT_ADRES",
                EditorFieldType.String,
                false
            );

            // A change here runs the postal code lookup, which can fill the town and the country.
            AddDataField
            (
                "Kod kontrahenta",
                "KONTRAHENT_KOD",
                EditorFieldType.Code,
                false
            );

            AddDataField
            (
                "Miejscowość kontrahenta",
                "KONTRAHENT_MIEJSCOWOSC",
                EditorFieldType.City,
                false
            );

            // walutowy is never assigned in this class, so the country field and the rate lookup
            // in SetDefault rely on its default value.
            if (walutowy)
            {
                AddDataField
                (
                    "Kraj",
                    "KONTRAHENT_KRAJ",
                    "NAZWA",
                    "NAZWA",
                    "KRAJ",
                    "",
                    "NAZWA",
                    false
                );
            }

            // Only transfer kinds show an account. SetDefault fills the company's own account for
            // incoming transfers, and ValueChanged copies the counterparty's account for outgoing
            // ones.
            if (RodzajeRozrachunkow.Przelew(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
            {
                AddSeparator("Konto");

                AddDataField
                (
                    "Numer konta",
                    "KONTO",
                    EditorFieldType.Account,
                    false
                );
            }

            // These three fields are filled by the NBP lookup in ValueChanged whenever the
            // currency or the rate date changes.
            AddSection("Waluta");

            AddDataField
            (
                "Data kursu",
                "WALUTA_DATA",
                EditorFieldType.Date,
                false
            );

            AddDataField
            (
                "Numer tabeli kursowej",
                "WALUTA_TABELA",
                EditorFieldType.String,
                false
            );

            // Editing the rate runs ValueChanged, which recomputes the PLN value or the amount.
            AddDataField
            (
                "Kurs [zł]",
                "WALUTA_KURS",
                EditorFieldType.NumericExchangeRate,
                false
            );

            // The rows shown in this browser are the ones the parameterless RozliczDokumenty
            // deletes before it settles the documents again.
            AddSection("Dokumenty", browserRozrachunkiDokumenty, false);

            // Rate and table number are editable only for a foreign currency. For PLN the rate
            // stays fixed at 1.
            this["WALUTA_KURS"].Enabled = (this["WALUTA_IDENTYFIKATOR"].AsString != "PLN");
            // The table number follows the rate field's enabled state, so both are locked or
            // unlocked together.
            this["WALUTA_TABELA"].Enabled = this["WALUTA_KURS"].Enabled;
        }

        //---------------------------------------------------------------------
        protected override void SetDefault()
        //---------------------------------------------------------------------
        {
            // The base defaults are applied first, so the values set below override them.
            base.SetDefault();

            // The record date starts as now. It is also written into each SPLATA row and becomes
            // the settlement date of any document that RozliczDokumenty closes.
            this["DATA"].Value = Now;
            // The number depends on the kind and the date, so DATA has to be set before this call.
            this["NUMER"].Value = new Rozrachunki().NadajNumer(Id, this["ID_ROZRACHUNKI_RODZAJ"].AsLong, this["DATA"].AsDateTime);
            // For a foreign currency, ValueChanged may later replace this with the effective date
            // of the NBP table it finds.
            this["WALUTA_DATA"].Value = Now;

            if (walutowy)
            {
                // Runs the normal currency-change handler so the exchange rate is fetched for
                // today's date.
                ValueChanged(this["WALUTA_DATA"]);
            }
            else
            {
                // The PLN defaults match what ValueChanged sets when PLN is chosen by hand. Rate 1
                // makes each PLN value equal its amount.
                this["WALUTA_IDENTYFIKATOR"].Value = "PLN";
                this["WALUTA_SYMBOL"].Value = "zł";
                this["WALUTA_KURS"].Value = 1;
            }

            // Only an incoming transfer is filled with the company's own bank data, read from the
            // DaneFirmy settings section. BANK and SWIFT are set here although Create adds no
            // field for them.
            if (RodzajeRozrachunkow.Przelew(this["ID_ROZRACHUNKI_RODZAJ"].AsLong) && RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
            {
                this["KONTO"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "Konto1", "");
                this["BANK"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "Bank1", "");
                this["SWIFT"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "SWIFT1", "");
            }
        }

        //---------------------------------------------------------------------
        public override void Update(long identity)
        //---------------------------------------------------------------------
        {
            // The kind is read from the owner view's current row, not from this editor's field.
            // The initial payment check only runs when this first check does not call Abort.
            if (RodzajeRozrachunkow.Oplacony(OwnerView.Row["ID_ROZRACHUNKI_RODZAJ"]))
                Abort("Nie można edytować rozliczenia ponieważ dotyczy dokumentu rozliczonego z góry.");
            else
            {
                // Any SPLATA row for this record marked as an initial payment, meaning a count
                // above 0, makes the code call Abort with this message.
                if (DataFunctions.Count("SPLATA", $"WPLATA_POCZATKOWA = TRUE AND ID_ROZRACHUNKI = {identity}") > 0)
                    Abort("Nie można edytować rozliczenia ponieważ dotyczy wpłaty początkowej zdefiniowanej na dokumencie.");
            }

            // Reached after both checks, whatever they found.
            base.Update(identity);
        }

        //---------------------------------------------------------------------
        protected override void ValueChanged(EditorField editorField)
        //---------------------------------------------------------------------
        {
            // The base handling runs first, so the dependent updates below see the field's handled
            // value.
            base.ValueChanged(editorField);

            // An ID of 0 or below skips the lookup. Such a value then falls through the else chain
            // without matching any column there.
            if (editorField.ColumnName == "ID_KONTRAHENT" && editorField.AsLong > 0)
            {
                // The LEFT OUTER JOIN still returns a counterparty that has no country, with KRAJ
                // null. The country name is aliased to KRAJ so it can be copied like the other
                // columns.
                DataRow kontrahent = DataBase.TopSelect
                (
                    $"K.*, C.{nameof(DataColumns.NAZWA)} AS {nameof(DataColumns.KRAJ)}",
                    $"{nameof(DataTables.KONTRAHENT)} K LEFT OUTER JOIN {nameof(DataTables.KRAJ)} C ON K.{nameof(DataColumns.ID_KRAJ)} = C.{nameof(DataColumns.ID_KRAJ)}",
                    $"K.{nameof(DataColumns.ID_KONTRAHENT)} = {editorField.AsLong}"
                );

                // When no counterparty has this ID, every field keeps its current value.
                if (kontrahent != null)
                {
                    // Notifications are held back so that setting the copied fields one at a time
                    // does not trigger their own lookups, such as the NIP and postal code queries.
                    LockNotify();
                    this["KONTRAHENT_NIP"].Value = kontrahent["NIP"];
                    this["KONTRAHENT_PESEL"].Value = kontrahent["PESEL"];
                    this["KONTRAHENT_NAZWA"].Value = kontrahent["NAZWA"];
                    this["KONTRAHENT_ADRES"].Value = kontrahent["ADRES"];
                    this["KONTRAHENT_KOD"].Value = kontrahent["KOD"];
                    this["KONTRAHENT_MIEJSCOWOSC"].Value = kontrahent["MIEJSCOWOSC"];
                    this["KONTRAHENT_KRAJ"].Value = kontrahent["KRAJ"];

                    // Only an outgoing transfer takes the counterparty's account. An incoming
                    // transfer keeps the company's own account set in SetDefault.
                    if (RodzajeRozrachunkow.Przelew(this["ID_ROZRACHUNKI_RODZAJ"].AsLong) && RodzajeRozrachunkow.Wyplata(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
                        this["KONTO"].Value = kontrahent["KONTO"];

                    // Notifications come back on only after all the copied values are in place.
                    UnlockNotify();
                }
            }
            else
            {
                if (editorField.ColumnName == "KONTRAHENT_NIP")
                {
                    // Looks up the tax ID online. A null result or Status -1 leaves the fields
                    // untouched. On a match, the open documents for the new NIP are settled again.
                    REST rest = new REST();
                    // The current NIP value is sent as text. Only the name, address, postal code,
                    // town and a fixed country of Polska are taken from the result.
                    Company company = rest.Company(editorField.Value.ToString());

                    if (company != null && company.Status != -1)
                    {
                        this["KONTRAHENT_NAZWA"].Value = company.Nazwa;
                        this["KONTRAHENT_ADRES"].Value = company.Adres;
                        this["KONTRAHENT_KOD"].Value = company.KodPocztowy;
                        this["KONTRAHENT_MIEJSCOWOSC"].Value = company.Miejscowosc;
                        this["KONTRAHENT_KRAJ"].Value = "Polska";

                        RozliczDokumenty();
                    }
                }
                else
                {
                    if (editorField.ColumnName == "KONTRAHENT_KOD")
                    {
                        // The town and the fixed country Polska are written only when the lookup
                        // returns a non-empty city. Otherwise both fields stay as they are.
                        REST rest = new REST();
                        PostCode postCode = rest.PostCode(editorField.Value.ToString());

                        if (postCode != null && Utils.ToString(postCode.City) != "")
                        {
                            this["KONTRAHENT_MIEJSCOWOSC"].Value = postCode.City;
                            this["KONTRAHENT_KRAJ"].Value = "Polska";
                        }
                    }
                    else
                    {
                        if (editorField.ColumnName == "WALUTA_IDENTYFIKATOR" || editorField.ColumnName == "WALUTA_DATA")
                        {
                            // Takes the mid rate from the NBP table A for the rate date.
                            // WALUTA_DATA is then replaced with the table's effective date, which
                            // can differ from the requested date.
                            if (this["WALUTA_IDENTYFIKATOR"].AsString != "PLN")
                            {
                                // The table is asked for by the current rate date. Any effective
                                // date it returns is written back into WALUTA_DATA.
                                REST rest = new REST();
                                ExchangeRatesTableA exchangeRatesTableA = rest.NBPA(this["WALUTA_DATA"].AsDateTime);

                                if (exchangeRatesTableA != null)
                                {
                                    // The first rate whose code equals the chosen currency wins.
                                    // If none matches, the rate, table number and rate date are
                                    // left unchanged.
                                    foreach (RateA rateA in exchangeRatesTableA.rates)
                                    {
                                        if (rateA.Code == this["WALUTA_IDENTYFIKATOR"].AsString)
                                        {
                                            this["WALUTA_KURS"].Value = rateA.Mid;
                                            this["WALUTA_TABELA"].Value = exchangeRatesTableA.no;
                                            this["WALUTA_DATA"].Value = exchangeRatesTableA.effectiveDate;
                                            break;
                                        }
                                    }
                                }

                                // The symbol is read from WALUTA even when no rate was found, so
                                // the caption still matches the currency.
                                this["WALUTA_SYMBOL"].Value = DataBase.SimpleSelect
                                (
                                    "SYMBOL",
                                    "WALUTA",
                                    DataFunctions.WhereEquals("IDENTYFIKATOR", this["WALUTA_IDENTYFIKATOR"].AsString)
                                );

                                // A foreign currency unlocks the rate and table number for hand
                                // edits, whether or not a rate was found.
                                this["WALUTA_KURS"].Enabled = true;
                                this["WALUTA_TABELA"].Enabled = true;
                            }
                            else
                            {
                                // PLN always uses rate 1 and carries no table number or rate date.
                                this["WALUTA_KURS"].Value = 1.0;
                                // The table number and rate date are emptied, so
                                // AbsoluteValidation's foreign currency checks do not apply to
                                // PLN.
                                this["WALUTA_TABELA"].Clear();
                                this["WALUTA_DATA"].Clear();

                                this["WALUTA_KURS"].Enabled = false;
                                this["WALUTA_TABELA"].Enabled = false;
                                this["WALUTA_SYMBOL"].Value = "zł";
                            }

                            // Only the caption of the amount field this kind uses is rewritten
                            // with the new symbol.
                            if (RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
                                this["PRZYCHOD"].Caption = $"Kwota wpłaty [{this["WALUTA_SYMBOL"].AsString}]";
                            else
                                this["ROZCHOD"].Caption = $"Kwota wypłaty [{this["WALUTA_SYMBOL"].AsString}]";

                            // The document list is reloaded so it reflects the currency now
                            // chosen.
                            browserRozrachunkiDokumenty.Open();
                        }
                    }
                }
            }

            // This chain runs after the one above and checks the same field separately, so it
            // covers the amount and rate columns.
            if (editorField.ColumnName == "PRZYCHOD")
            {
                // PLN value equals amount times rate. For example, 100 at 4.30 gives 430.00.
                if (this["WALUTA_IDENTYFIKATOR"].AsString != "PLN")
                    this["PRZYCHOD_PLN"].Value = Utils.ToDecimal(this["PRZYCHOD"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
                else
                    this["PRZYCHOD_PLN"].Value = this["PRZYCHOD"].AsDecimal;
            }
            else
            {
                // Works like PRZYCHOD. For example, 200 at 4.50 gives ROZCHOD_PLN 900.00, and for
                // PLN the value is copied as it is.
                if (editorField.ColumnName == "ROZCHOD")
                {
                    if (this["WALUTA_IDENTYFIKATOR"].AsString != "PLN")
                        this["ROZCHOD_PLN"].Value = Utils.ToDecimal(this["ROZCHOD"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
                    else
                        this["ROZCHOD_PLN"].Value = this["ROZCHOD"].AsDecimal;
                }
                else
                {
                    // A changed rate is applied to the amount column that this kind uses.
                    if (editorField.ColumnName == "WALUTA_KURS")
                    {
                        if (RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
                        {
                            // For PLN the amount is taken back from the PLN value. A zero rate
                            // would divide by zero, so the value is copied unchanged instead.
                            if (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN")
                            {
                                if (this["WALUTA_KURS"].AsDecimal != 0)
                                    this["PRZYCHOD"].Value = Utils.ToDecimal(this["PRZYCHOD_PLN"].AsDecimal / this["WALUTA_KURS"].AsDecimal);
                                else
                                    this["PRZYCHOD"].Value = this["PRZYCHOD_PLN"].AsDecimal;
                            }
                            else
                                this["PRZYCHOD_PLN"].Value = Utils.ToDecimal(this["PRZYCHOD"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
                        }
                        else
                        {
                            // Outgoing kinds do the same with ROZCHOD and ROZCHOD_PLN.
                            if (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN")
                            {
                                if (this["WALUTA_KURS"].AsDecimal != 0)
                                    this["ROZCHOD"].Value = Utils.ToDecimal(this["ROZCHOD_PLN"].AsDecimal / this["WALUTA_KURS"].AsDecimal);
                                else
                                    this["ROZCHOD"].Value = this["ROZCHOD_PLN"].AsDecimal;
                            }
                            else
                                this["ROZCHOD_PLN"].Value = Utils.ToDecimal(this["ROZCHOD"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
                        }
                    }
                }
            }
        }

        //---------------------------------------------------------------------
        public override bool AbsoluteValidation(out string message)
        //---------------------------------------------------------------------
        {
            // The message stays empty when validation passes.
            message = "";

            // PLN always passes. A foreign currency needs a rate date, a non-zero rate and a table
            // number, checked in that order, and the first one missing sets the message.
            if (this["WALUTA_IDENTYFIKATOR"].AsString != "PLN")
            {
                if (this["WALUTA_DATA"].IsNull)
                {
                    message = "Pole \"Data kursu\" jest wymagane.";
                    return false;
                }

                if (Utils.ToDecimal(this["WALUTA_KURS"].AsDecimal) == 0)
                {
                    message = "Pole \"Kurs [zł]\" jest wymagane.";
                    return false;
                }

                if (this["WALUTA_TABELA"].AsString == "")
                {
                    message = "Pole \"Numer tabeli kursowej\" jest wymagane.";
                    return false;
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        private void ObliczSumy()
        //---------------------------------------------------------------------
        {
            // Totals every SPLATA row linked to this record's Id, whatever document each row
            // points to.
            DataRow dataRow = DataBase.TopSelect
            (
                "SUM(KWOTA) AS SUMA, SUM(KWOTA_PLN) AS SUMA_PLN",
                "SPLATA",
                $"ID_ROZRACHUNKI = {Id}"
            );

            // The currency and PLN totals are kept apart, because each SPLATA row stores both
            // KWOTA and KWOTA_PLN.
            this["SUMA_SPLAT"].Value = Utils.ToDecimal(dataRow["SUMA"]);
            this["SUMA_SPLAT_PLN"].Value = Utils.ToDecimal(dataRow["SUMA_PLN"]);

            if (RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsInt))
            {
                // For example, PRZYCHOD_PLN 1000.00 with 600.00 already paid gives POZOSTALO_PLN
                // 400.00.
                this["POZOSTALO_PLN"].Value = this["PRZYCHOD_PLN"].AsDecimal - this["SUMA_SPLAT_PLN"].AsDecimal;

                // For PLN the currency remainder repeats the PLN remainder. A foreign record
                // instead uses its own amount minus the currency total.
                if (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN")
                    this["POZOSTALO"].Value = this["PRZYCHOD_PLN"].AsDecimal - this["SUMA_SPLAT_PLN"].AsDecimal;
                else
                    this["POZOSTALO"].Value = this["PRZYCHOD"].AsDecimal - this["SUMA_SPLAT"].AsDecimal;
            }
            else
            {
                this["POZOSTALO_PLN"].Value = this["ROZCHOD_PLN"].AsDecimal - this["SUMA_SPLAT_PLN"].AsDecimal;

                if (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN")
                    this["POZOSTALO"].Value = this["ROZCHOD_PLN"].AsDecimal - this["SUMA_SPLAT_PLN"].AsDecimal;
                else
                    this["POZOSTALO"].Value = this["ROZCHOD"].AsDecimal - this["SUMA_SPLAT"].AsDecimal;
            }
            

            // Marked settled only at exactly zero. An overpaid record, whose remainder is below
            // zero, stays unsettled.
            if (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN")
                this["ROZLICZONY"].Value = this["POZOSTALO_PLN"].AsDecimal == 0;
            else
                this["ROZLICZONY"].Value = this["POZOSTALO"].AsDecimal == 0;
        }

        //---------------------------------------------------------------------
        protected override void SaveData()
		//---------------------------------------------------------------------
        {
            // Totals are recomputed from the database just before saving, so the stored remainder
            // and settled flag match the current SPLATA rows.
            ObliczSumy();

            base.SaveData();
        }

        //---------------------------------------------------------------------
        public void RozliczDokumenty (Collection<DataRow> naglowki)
		//---------------------------------------------------------------------
        {
            // The two values hold the part of the payment not yet given out, in the record's
            // currency and in PLN. They shrink as each document is paid.
            decimal kwota, kwotaPLN;

            if (RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
            {
                kwota = this["PRZYCHOD"].AsDecimal;
                kwotaPLN = this["PRZYCHOD_PLN"].AsDecimal;
            }    
            else
            {
                kwota = this["ROZCHOD"].AsDecimal;
                kwotaPLN = this["ROZCHOD_PLN"].AsDecimal;
            }

            // A zero amount on either side ends the call early. Then no SPLATA row is inserted, no
            // document changes and the browser is not reloaded.
            if (kwota == 0 || kwotaPLN == 0)
                return;

            DataRow suma = DataBase.TopSelect
            (
                "SUM(KWOTA) AS SUMA, SUM(KWOTA_PLN) AS SUMA_PLN",
                "SPLATA",
                $"ID_ROZRACHUNKI = {Id}"
            );

            // Existing SPLATA rows already use part of the payment, so only what is left gets
            // distributed.
            if (suma != null)
            {
                // For example, a payment of 1000.00 with 300.00 already in SPLATA leaves 700.00 to
                // give out.
                kwota -= Utils.ToDecimal(suma["SUMA"]);
                kwotaPLN -= Utils.ToDecimal(suma["SUMA_PLN"]);
            }

            // NBP is queried at most once per call. After that, the same table is reused for every
            // document.
            REST rest = null;
            ExchangeRatesTableA exchangeRatesTableA = null;

            // Documents are paid in the order given. The parameterless overload sorts them by
            // DATA_TERMIN, so the earliest due date is paid first.
            foreach (DataRow naglowek in naglowki)
            //-------------------------
            {
                decimal zaplacono;
                decimal pozostalo;

                decimal zaplaconoPLN;
                decimal pozostaloPLN;

                decimal kurs;

                // Reset for each document. A skipped document therefore takes 0 away from the
                // running totals at the end of the loop.
                zaplacono = 0;
                pozostalo = 0;

                zaplaconoPLN = 0;
                pozostaloPLN = 0;

                // A document is skipped once both amounts are used up. Its paid values stay 0, so
                // the running totals do not change.
                if (kwota > 0 || kwotaPLN > 0)
                //-----------------------------
                {
                    // Rate 1 stays in place unless the foreign document settled in PLN finds
                    // another rate.
                    kurs = 1.0M;

                    // The delegate fills the new SPLATA row and sets zaplacono and zaplaconoPLN.
                    // The document row below is updated with those values after Insert returns.
                    DataBase.Insert
                    (
                        "SPLATA",
                        delegate (DataRow splata)
                        {
                            splata["ID_ROZRACHUNKI"] = Id;
                            splata["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];

                            splata["DATA"] = this["DATA"].AsDateTime;
                            splata["NUMER"] = this["NUMER"].AsString;

                            // Three cases are handled: a foreign document settled in PLN, a
                            // foreign document settled in its own currency, and a PLN document.
                            if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                            {
                                // The document is in a foreign currency but settled in PLN. The
                                // rate comes from NBP or, if the lookup fails, from the document
                                // itself, and the remainder is worked out from the PLN balance.
                                // For example, 430.00 PLN at 4.30 leaves 100.00.
                                if (Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]))
                                {
                                    // The table is fetched for the record's rate date on the first
                                    // document that needs it. If that fetch returns null, rest is
                                    // no longer null, so later documents do not retry and use
                                    // their own rates.
                                    if (rest == null && exchangeRatesTableA == null)
                                    {
                                        rest = new REST();
                                        exchangeRatesTableA = rest.NBPA(this["WALUTA_DATA"].AsDateTime);
                                    }
                                    
                                    if (exchangeRatesTableA != null)
                                    {
                                        // Rates are matched to the document's currency, which can
                                        // differ from the payment's currency.
                                        foreach (RateA rateA in exchangeRatesTableA.rates)
                                        {
                                            if (rateA.Code == naglowek["WALUTA_IDENTYFIKATOR"].ToString())
                                            {
                                                kurs = rateA.Mid;
                                                splata["WALUTA_DATA"] = exchangeRatesTableA.effectiveDate;
                                                splata["WALUTA_TABELA"] = exchangeRatesTableA.no;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no NBP table, the document's own rate, rate date,
                                        // multiplier and table number are copied into the SPLATA
                                        // row.
                                        kurs = Utils.ToDecimal(naglowek["WALUTA_KURS"]);
                                        splata["WALUTA_DATA"] = naglowek["WALUTA_DATA"];
                                        splata["WALUTA_PRZELICZNIK"] = naglowek["WALUTA_PRZELICZNIK"];
                                        splata["WALUTA_TABELA"] = naglowek["WALUTA_TABELA"];
                                    }

                                    splata["WALUTA_KURS"] = kurs;

                                    if (Utils.ToDecimal(kurs) != 0)
                                        pozostalo = Utils.Round2(Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]) / Utils.ToDecimal(splata["WALUTA_KURS"]));
                                    else
                                        pozostalo = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]);

                                    // The PLN remainder is the document's stored value, with no
                                    // conversion.
                                    pozostaloPLN = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]);
                                    // Converts the PLN amount left into the document's currency,
                                    // so the comparison below uses the same unit.
                                    if (kurs != 0)
                                        kwota = kwotaPLN / kurs;
                                    else
                                        kwota = kwotaPLN;
                                }
                                else
                                {
                                    // The document is settled in its own currency, which matches
                                    // the payment's currency, so the payment's rate data goes into
                                    // the SPLATA row. For example, 100.00 left at 4.30 gives a PLN
                                    // remainder of 430.00.
                                    splata["WALUTA_KURS"] = this["WALUTA_KURS"].AsFloat;
                                    splata["WALUTA_DATA"] = this["WALUTA_DATA"].AsDateTime;
                                    splata["WALUTA_PRZELICZNIK"] = this["WALUTA_PRZELICZNIK"].AsFloat;
                                    splata["WALUTA_TABELA"] = this["WALUTA_TABELA"].AsString;
                                    pozostalo = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]);
                                    pozostaloPLN = Utils.Round2(Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]) * this["WALUTA_KURS"].AsDecimal);
                                }
                            }
                            else
                            {
                                // A PLN document is taken at its stored remainders. For a PLN
                                // payment, kwota is made equal to kwotaPLN so both comparisons use
                                // PLN.
                                pozostalo = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]);
                                pozostaloPLN = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]);

                                if (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN")
                                    kwota = kwotaPLN;
                            }

                            // Pays the smaller of what is left of the payment and what the
                            // document still owes, separately in the currency and in PLN.
                            if (kwota - pozostalo >= 0)
                                zaplacono = pozostalo;
                            else
                                zaplacono = kwota;

                            // For example, 700.00 PLN left against a document owing 500.00 pays
                            // 500.00. With 300.00 left it pays 300.00.
                            if (kwotaPLN - pozostaloPLN >= 0)
                                zaplaconoPLN = pozostaloPLN;
                            else
                                zaplaconoPLN = kwotaPLN;

                            splata["KWOTA"] = zaplacono;
                            splata["KWOTA_PLN"] = zaplaconoPLN;
                            // The currency copied into the SPLATA row is the document's, not the
                            // payment's.
                            splata["WALUTA_SYMBOL"] = naglowek["WALUTA_SYMBOL"];
                            splata["WALUTA_IDENTYFIKATOR"] = naglowek["WALUTA_IDENTYFIKATOR"];
                        }
                    );

                    // The document's remainder goes down and its paid amount goes up by the same
                    // value. For example, 500.00 left with 300.00 paid becomes 200.00 left.
                    naglowek.BeginEdit();
                    naglowek["KWOTA_POZOSTALO"] = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]) - zaplacono;
                    naglowek["KWOTA_ZAPLACONO"] = Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO"]) + zaplacono;

                    naglowek["KWOTA_POZOSTALO_PLN"] = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]) - zaplaconoPLN;
                    naglowek["KWOTA_ZAPLACONO_PLN"] = Utils.ToDecimal(naglowek["KWOTA_ZAPLACONO_PLN"]) + zaplaconoPLN;

                    // A document kept in PLN, or a foreign one settled in PLN, is settled by its
                    // PLN remainder. Any other foreign document is settled by its remainder in its
                    // own currency.
                    if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]) || !Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                        naglowek["ROZLICZONY"] = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO_PLN"]) == 0;
                    else
                        naglowek["ROZLICZONY"] = Utils.ToDecimal(naglowek["KWOTA_POZOSTALO"]) == 0;

                    // A settled document gets the payment's date. One that is still open has its
                    // settlement date set to DBNull.
                    if (Utils.ToBool(naglowek["ROZLICZONY"]))
                        naglowek["DATA_ROZLICZENIA"] = this["DATA"].AsDateTime;
                    else
                        naglowek["DATA_ROZLICZENIA"] = DBNull.Value;

                    // Each document row is posted right after it is updated, inside the loop.
                    DataBase.Post(naglowek);
                }

                // After each document, what it took is subtracted. A document that was skipped
                // took 0.
                kwota -= zaplacono;
                kwotaPLN -= zaplaconoPLN;
            }

            // The amount column this kind does not use is set to zero on both sides.
            if (RodzajeRozrachunkow.Wplata(this["ID_ROZRACHUNKI_RODZAJ"].AsInt))
            {
                this["ROZCHOD"].Value = 0;
                this["ROZCHOD_PLN"].Value = 0;
            }
            else
            {
                this["PRZYCHOD"].Value = 0;
                this["PRZYCHOD_PLN"].Value = 0;
            }

            // A remainder below zero, which can come from converting each side on its own, is
            // stored as 0.
            if (kwota < 0)
                this["POZOSTALO"].Value = 0;
            else
                this["POZOSTALO"].Value = kwota;

            if (kwotaPLN < 0)
                this["POZOSTALO_PLN"].Value = 0;
            else
                this["POZOSTALO_PLN"].Value = kwotaPLN;

            // The browser is reloaded so it lists the SPLATA rows made by this call.
            browserRozrachunkiDokumenty.Open();
        }

        //---------------------------------------------------------------------
        public void RozliczDokumenty()
        //---------------------------------------------------------------------
        {
            // Any earlier distribution is undone first. Each SPLATA row listed in the browser is
            // deleted, and its document's payments are recomputed by PrzeliczSplaty.
            Rozrachunki rozrachunki = new Rozrachunki();

            foreach(DataRow row in browserRozrachunkiDokumenty.DataTable.Rows)
            //------------------------------------------------------
            {
                long idNaglowek = Utils.ToLong(row["ID_NAGLOWEK"]);
                DataBase.Delete("SPLATA", Utils.ToLong(row["ID_SPLATA"]));
                rozrachunki.PrzeliczSplaty(idNaglowek);
            }

            // Runs after the deletions, so the totals reflect only the SPLATA rows still in place.
            ObliczSumy();

            DataTable table;

            // The NIP is put straight into the query text, so single quotes are doubled.
            string nip = this["KONTRAHENT_NIP"].AsString.Replace("'", "''");

            // A PLN payment covers PLN documents and foreign documents settled in PLN. A foreign
            // payment covers only documents in the same currency that are not settled in PLN.
            if (this["WALUTA_IDENTYFIKATOR"].AsString == "PLN")
            {
                // Selects unsettled documents of the kinds returned by Dokument.DokumentyHandlowe,
                // for the counterparty's NIP, ordered by DATA_TERMIN.
                table = DataBase.Select
                (
                    "N.*, D.NAZWA AS DOKUMENT_NAZWA",
                    $"NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.{nameof(DataColumns.ID_DOKUMENT)} = N.{nameof(DataColumns.ID_DOKUMENT)}",
                    $"{nameof(DataColumns.ROZLICZONY)} = FALSE AND N.{nameof(DataColumns.ID_DOKUMENT)} IN ({Dokument.DokumentyHandlowe()}) AND {nameof(DataColumns.PLATNIK_NIP)} = '{nip}' AND ({nameof(DataColumns.WALUTA_IDENTYFIKATOR)} = 'PLN' OR {nameof(DataColumns.WALUTA_IDENTYFIKATOR)} <> 'PLN' AND {nameof(DataColumns.PLN_NA_WALUTOWYCH)} = TRUE)",
                    nameof(DataColumns.DATA_TERMIN)
                );
            }
            else
            {
                // The currency identifier is quoted and its single quotes are doubled, in the same
                // way as the NIP.
                table = DataBase.Select
                (
                    "N.*, D.NAZWA AS DOKUMENT_NAZWA",
                    $"NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.{nameof(DataColumns.ID_DOKUMENT)} = N.{nameof(DataColumns.ID_DOKUMENT)}",
                    $"{nameof(DataColumns.ROZLICZONY)} = FALSE AND N.{nameof(DataColumns.ID_DOKUMENT)} IN ({Dokument.DokumentyHandlowe()}) AND {nameof(DataColumns.PLATNIK_NIP)} = '{nip}' AND {nameof(DataColumns.WALUTA_IDENTYFIKATOR)} = '{this["WALUTA_IDENTYFIKATOR"].AsString.Replace("'", "''")}' AND {nameof(DataColumns.PLN_NA_WALUTOWYCH)} = FALSE",
                    nameof(DataColumns.DATA_TERMIN)
                );
            }

            // The selected rows are passed on as a collection, and the overload then spreads what
            // is left of the payment over them.
            RozliczDokumenty(DataFunctions.ToCollection(table));
        }
    };
}
