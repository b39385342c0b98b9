/*
 * Edits one payment (SPLATA) against a document header (NAGLOWEK) and keeps a linked ROZRACHUNKI
 * row in step with it. CreateChoice first rejects missing, proforma or already settled documents
 * and offers incoming or outgoing payment kinds. SetDefault then loads the header, creates the
 * ROZRACHUNKI row at once and prefills the remaining amount and currency data. ValueChanged keeps
 * KWOTA and KWOTA_PLN consistent through the exchange rate. AbsoluteValidation stops the payments
 * from summing above the amount due. SaveData writes the settlement totals, recalculates the
 * document's payments and refreshes the owner browser's document list.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class EditorSplata : Editor
    {
        /// <summary>
        /// Header of the paid document, shared by every method. It is set in SetDefault for new
        /// payments, or in Create when still null.
        /// </summary>
        private DataRow naglowek;

        public EditorSplata()
        {
            this.TableName = "SPLATA";
            this.DescriptionColumnName = "NUMER";
            this.ImageFileName = "rozliczenia.png";
        }

        public override void CreateChoice()
        {
            // TopSelect yields null when no header has this ID, which happens when the payment is
            // being added before its document exists.
            DataRow dokument = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + this["ID_NAGLOWEK"].AsLong);
            if (dokument == null)
            {
                this.Abort("Spłaty można dodać tylko dla istniejących dokumentów.");
                return;
            }
            if (Dokument.Proforma(dokument["ID_DOKUMENT"]))
            {
                this.Abort("Dokumenty proforma nie podlegają bezpośredniemu rozliczeniu. Utwórz najpierw fakturę do proformy poprzez użycie opcji \"Realizuj\".");
                return;
            }
            if (Utils.ToBool(dokument["ROZLICZONY"]))
            {
                this.Abort("Dokument jest już rozliczony.");
                return;
            }
            // The choice is stored in ID_ROZRACHUNKI_RODZAJ, which later decides the number label,
            // the numbering and whether SaveData books income or expense.
            this.SetChoice("Dodaj", "ID_ROZRACHUNKI_RODZAJ", "rozliczenia.png");
            // Sales documents get the incoming payment kinds, all others the outgoing ones.
            if (Dokument.Sprzedaz(dokument["ID_DOKUMENT"]))
            {
                this.AddChoiceSection("Rodzaj rozliczenia", new RodzajeRozrachunkow(RodzajeRozrachunkow.TylkoWplaty));
            }
            else
            {
                this.AddChoiceSection("Rodzaj rozliczenia", new RodzajeRozrachunkow(RodzajeRozrachunkow.TylkoWyplaty));
            }
        }

        public override void Create()
        {
            if (this.naglowek == null)
            {
                // Loaded here only when SetDefault has not already set it, using the header ID
                // stored on the payment row.
                this.naglowek = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereIdentity("NAGLOWEK", this["ID_NAGLOWEK"].AsLong));
            }
            this.AddSection("Dane podstawowe");
            this.AddDataField("Data", "DATA", EditorFieldType.Date, true);
            // Cash kinds get a required number field, labelled KP for kind 1 and KW for any other
            // cash kind. Non-cash kinds get an optional transaction identifier instead.
            if (RodzajeRozrachunkow.Gotowka(this["ID_ROZRACHUNKI_RODZAJ"].AsLong))
            {
                if (this["ID_ROZRACHUNKI_RODZAJ"].AsLong == 1)
                {
                    this.AddDataField("Numer KP", "NUMER", EditorFieldType.Text, true);
                }
                else
                {
                    this.AddDataField("Numer KW", "NUMER", EditorFieldType.Text, true);
                }
            }
            else
            {
                this.AddDataField("Identyfikator transakcji", "NUMER", EditorFieldType.Text);
            }
            // Only one amount is editable. Currency documents settled in PLN (PLN_NA_WALUTOWYCH)
            // take KWOTA_PLN, and all other documents take KWOTA in the header's currency.
            // ValueChanged derives the other amount.
            if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
            {
                this.AddDataField("Kwota [zł]", "KWOTA_PLN", EditorFieldType.CurrencyNonZero, true);
            }
            else
            {
                this.AddDataField("Kwota [" + this.naglowek["WALUTA_SYMBOL"] + "]", "KWOTA", EditorFieldType.CurrencyNonZero, true);
            }
            if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]))
            {
                this.AddSection("Waluta");
                this.AddDataField("Data kursu", "WALUTA_DATA", EditorFieldType.Date, true);
                this.AddDataField("Numer tabeli kursowej", "WALUTA_TABELA", EditorFieldType.Text);
                this.AddDataField("Kurs walutowy [zł]", "WALUTA_KURS", EditorFieldType.Double, true);
            }
        }

        public override void Update(long identity)
        {
            // Both checks read the browser's current row: first the kind of its linked ROZRACHUNKI
            // entry, then whether it is the initial payment entered on the document.
            if (RodzajeRozrachunkow.Oplacony(DataBase.SimpleSelect("ID_ROZRACHUNKI_RODZAJ", "ROZRACHUNKI", "ID_ROZRACHUNKI = " + this.OwnerView.Row["ID_ROZRACHUNKI"])))
            {
                this.Abort("Nie można edytować wpłaty ponieważ dotyczy dokumentu rozliczonego z góry.");
            }
            else if (Utils.ToBool(this.OwnerView.Row["WPLATA_POCZATKOWA"]))
            {
                this.Abort("Nie można edytować rozliczenia ponieważ dotyczy wpłaty początkowej zdefiniowanej na dokumencie.");
            }
            base.Update(identity);
        }

        public override void Insert()
        {
            base.Insert();
        }

        protected override void SetDefault()
        {
            // The header comes from the owner view's filter. Without it, no defaults are set and
            // no ROZRACHUNKI row is created.
            this.naglowek = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereIdentity("NAGLOWEK", this.OwnerView.FilterId));
            if (this.naglowek == null)
            {
                return;
            }
            // DATA is set to Now before NUMER is assigned, because the number is built from it.
            this["DATA"].Value = this.Now;
            this["NUMER"].Value = new Rozrachunki().NadajNumer(this.Id, this["ID_ROZRACHUNKI_RODZAJ"].AsLong, this["DATA"].AsDateTime);
            // The settlement row is inserted before the payment is saved so that its ID can be
            // linked through ID_ROZRACHUNKI. Party data is copied from the header's payer
            // (PLATNIK_*) columns. For PLN-settled currency documents the currency becomes PLN/zł,
            // but the conversion factor still comes from the header.
            DataRow rozrachunki = DataBase.Insert("ROZRACHUNKI", delegate(DataRow rozrachunek)
            {
                rozrachunek["ID_ROZRACHUNKI_RODZAJ"] = this["ID_ROZRACHUNKI_RODZAJ"].AsLong;
                rozrachunek["ID_NAGLOWEK"] = this.naglowek["ID_NAGLOWEK"];
                rozrachunek["ID_KONTRAHENT"] = this.naglowek["ID_KONTRAHENT"];
                rozrachunek["NUMER"] = this["NUMER"].AsString;
                if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
                {
                    rozrachunek["WALUTA_IDENTYFIKATOR"] = "PLN";
                    rozrachunek["WALUTA_SYMBOL"] = "zł";
                    rozrachunek["WALUTA_PRZELICZNIK"] = this.naglowek["WALUTA_PRZELICZNIK"];
                }
                else
                {
                    rozrachunek["WALUTA_IDENTYFIKATOR"] = this.naglowek["WALUTA_IDENTYFIKATOR"];
                    rozrachunek["WALUTA_SYMBOL"] = this.naglowek["WALUTA_SYMBOL"];
                    rozrachunek["WALUTA_PRZELICZNIK"] = this.naglowek["WALUTA_PRZELICZNIK"];
                }
                rozrachunek["KONTRAHENT_NAZWA"] = this.naglowek["PLATNIK_NAZWA"];
                rozrachunek["KONTRAHENT_ADRES"] = this.naglowek["PLATNIK_ADRES"];
                rozrachunek["KONTRAHENT_KOD"] = this.naglowek["PLATNIK_KOD"];
                rozrachunek["KONTRAHENT_MIEJSCOWOSC"] = this.naglowek["PLATNIK_MIEJSCOWOSC"];
                rozrachunek["KONTRAHENT_NIP"] = this.naglowek["PLATNIK_NIP"];
                rozrachunek["KONTRAHENT_KRAJ"] = this.naglowek["PLATNIK_KRAJ"];
                rozrachunek["KONTO"] = this.naglowek["KONTO"];
                rozrachunek["BANK"] = this.naglowek["BANK"];
                rozrachunek["SWIFT"] = this.naglowek["SWIFT"];
                rozrachunek["ZA_DOKUMENTY"] = true;
            });
            this["ID_ROZRACHUNKI"].Value = rozrachunki["ID_ROZRACHUNKI"];
            // The rate starts at 1, so for documents without a currency KWOTA_PLN equals KWOTA.
            this["WALUTA_KURS"].Value = 1;
            if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
            {
                this["WALUTA_IDENTYFIKATOR"].Value = "PLN";
                this["WALUTA_SYMBOL"].Value = "zł";
            }
            else
            {
                this["WALUTA_IDENTYFIKATOR"].Value = this.naglowek["WALUTA_IDENTYFIKATOR"];
                this["WALUTA_SYMBOL"].Value = this.naglowek["WALUTA_SYMBOL"];
            }
            this["WALUTA_PRZELICZNIK"].Value = this.naglowek["WALUTA_PRZELICZNIK"];
            // Both amounts default to what is still unpaid on the document.
            this["KWOTA"].Value = this.naglowek["KWOTA_POZOSTALO"];
            this["KWOTA_PLN"].Value = this.naglowek["KWOTA_POZOSTALO_PLN"];
            if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]))
            {
                this["WALUTA_DATA"].Value = this.Now;
                // Calling ValueChanged on WALUTA_DATA fetches the rate for today. The following
                // call on the editable amount then recomputes the other amount with that rate.
                this.ValueChanged(this["WALUTA_DATA"]);
                if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
                {
                    this.ValueChanged(this["KWOTA_PLN"]);
                }
                else
                {
                    this.ValueChanged(this["KWOTA"]);
                }
            }
        }

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
            if (editorField.ColumnName == "DATA")
            {
                // A new payment date is copied into the rate date.
                this["WALUTA_DATA"].Value = this["DATA"].AsDateTime;
            }
            else if (editorField.ColumnName == "WALUTA_DATA")
            {
                // Fetches the NBP table A for the date. If the fetch returns null, or the header's
                // currency code is not in the table, the rate, table number and date stay as they
                // were. On a match, WALUTA_DATA is overwritten with the table's effective date,
                // which can differ from the requested date.
                ExchangeRatesTableA tabela = new REST().NBPA(this["WALUTA_DATA"].AsDateTime);
                if (tabela != null)
                {
                    foreach (RateA kurs in tabela.rates)
                    {
                        if (kurs.Code == this.naglowek["WALUTA_IDENTYFIKATOR"].ToString())
                        {
                            this["WALUTA_KURS"].Value = kurs.Mid;
                            this["WALUTA_TABELA"].Value = tabela.no;
                            this["WALUTA_DATA"].Value = tabela.effectiveDate;
                            break;
                        }
                    }
                }
            }
            else if (editorField.ColumnName == "WALUTA_KURS")
            {
                // In PLN-settled mode the PLN amount is kept and KWOTA is derived from it, falling
                // back to 0 when the rate is 0. In the other mode KWOTA is kept and the PLN amount
                // is derived. Example: KWOTA 100 at rate 4.30 gives KWOTA_PLN 430.
                if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
                {
                    if (this["WALUTA_KURS"].AsDecimal != 0)
                    {
                        this["KWOTA"].Value = Utils.ToDecimal(this["KWOTA_PLN"].AsDecimal / this["WALUTA_KURS"].AsDecimal);
                    }
                    else
                    {
                        this["KWOTA"].Value = 0;
                    }
                }
                else
                {
                    this["KWOTA_PLN"].Value = Utils.ToDecimal(this["KWOTA"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
                }
            }
            else if (editorField.ColumnName == "KWOTA")
            {
                this["KWOTA_PLN"].Value = Utils.ToDecimal(this["KWOTA"].AsDecimal * this["WALUTA_KURS"].AsDecimal);
            }
            else if (editorField.ColumnName == "KWOTA_PLN")
            {
                // Dividing by the rate is guarded; a zero rate yields KWOTA 0, which
                // AbsoluteValidation then rejects.
                if (this["WALUTA_KURS"].AsDecimal != 0)
                {
                    this["KWOTA"].Value = Utils.ToDecimal(this["KWOTA_PLN"].AsDecimal / this["WALUTA_KURS"].AsDecimal);
                }
                else
                {
                    this["KWOTA"].Value = 0;
                }
            }
        }

        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            // Both amounts must be nonzero, which also catches a KWOTA zeroed by a rate of 0.
            if (this["KWOTA"].AsDecimal == 0 || this["KWOTA_PLN"].AsDecimal == 0)
            {
                message = "Kwota spłaty nie może wynosić 0,00.";
                return false;
            }
            // Sums every other payment on this header, excluding this payment by its ID, rounded
            // to 2 places. The check compares document-currency totals with DO_ZAPLATY, except for
            // PLN-settled currency documents, which compare PLN totals with DO_ZAPLATY_PLN.
            // Example: DO_ZAPLATY 1000, other payments 600, this one 500 gives 1100, which fails.
            DataRow suma = DataBase.TopSelect("ROUND(SUM(KWOTA), 2) AS SUMA, ROUND(SUM(KWOTA_PLN), 2) AS SUMA_PLN", "SPLATA", "ID_NAGLOWEK = " + this.naglowek["ID_NAGLOWEK"] + " AND ID_SPLATA <> " + this.Id);
            // nie przekraczaj kwoty na dokumencie
            if (!Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(suma["SUMA"]) + this["KWOTA"].AsDecimal) > Utils.ToDecimal(this.naglowek["DO_ZAPLATY"])
                || Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(suma["SUMA"]) + this["KWOTA"].AsDecimal) > Utils.ToDecimal(this.naglowek["DO_ZAPLATY"]) && !Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"])
                || Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && (Utils.ToDecimal(suma["SUMA_PLN"]) + this["KWOTA_PLN"].AsDecimal) > Utils.ToDecimal(this.naglowek["DO_ZAPLATY_PLN"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
            {
                message = "Suma spłat przekracza kwotę należności za dokument.";
                return false;
            }
            return true;
        }

        protected override void SaveData()
        {
            base.SaveData();
            // Fills in the ROZRACHUNKI row created in SetDefault with the saved payment data,
            // using the payment number as its title.
            DataRow rozrachunki = DataBase.Update("ROZRACHUNKI", this["ID_ROZRACHUNKI"].AsLong);
            rozrachunki["DATA"] = this["DATA"].AsDateTime;
            rozrachunki["NUMER"] = this["NUMER"].AsString;
            rozrachunki["TYTUL"] = this["NUMER"].AsString;
            if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
            {
                // PLN-settled entries are booked as plain PLN with rate and factor 1 and no rate
                // table, whatever rate the editor held.
                rozrachunki["WALUTA_KURS"] = 1;
                rozrachunki["WALUTA_DATA"] = rozrachunki["DATA"];
                rozrachunki["WALUTA_PRZELICZNIK"] = 1;
                rozrachunki["WALUTA_TABELA"] = "";
            }
            else
            {
                rozrachunki["WALUTA_KURS"] = this["WALUTA_KURS"].AsFloat;
                rozrachunki["WALUTA_DATA"] = this["WALUTA_DATA"].AsDateTime;
                rozrachunki["WALUTA_PRZELICZNIK"] = this["WALUTA_PRZELICZNIK"].AsFloat;
                rozrachunki["WALUTA_TABELA"] = this["WALUTA_TABELA"].AsString;
            }
            // Incoming kinds book the amount as PRZYCHOD and outgoing kinds as ROZCHOD, with the
            // other pair zeroed. PLN-settled documents use the PLN amount in both columns of the
            // pair.
            if (RodzajeRozrachunkow.Wplata(rozrachunki["ID_ROZRACHUNKI_RODZAJ"]))
            {
                rozrachunki["PRZYCHOD_PLN"] = this["KWOTA_PLN"].AsDecimal;
                if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
                {
                    rozrachunki["PRZYCHOD"] = this["KWOTA_PLN"].AsDecimal;
                }
                else
                {
                    rozrachunki["PRZYCHOD"] = this["KWOTA"].AsDecimal;
                }
                rozrachunki["ROZCHOD_PLN"] = 0;
                rozrachunki["ROZCHOD"] = 0;
            }
            else
            {
                rozrachunki["PRZYCHOD_PLN"] = 0;
                rozrachunki["PRZYCHOD"] = 0;
                rozrachunki["ROZCHOD_PLN"] = this["KWOTA_PLN"].AsDecimal;
                if (Dokument.Walutowy(this.naglowek["ID_DOKUMENT"]) && Utils.ToBool(this.naglowek["PLN_NA_WALUTOWYCH"]))
                {
                    rozrachunki["ROZCHOD"] = this["KWOTA_PLN"].AsDecimal;
                }
                else
                {
                    rozrachunki["ROZCHOD"] = this["KWOTA"].AsDecimal;
                }
            }
            // The settlement entry is always marked fully used by this payment.
            rozrachunki["POZOSTALO"] = 0;
            rozrachunki["POZOSTALO_PLN"] = 0;
            rozrachunki["SUMA_SPLAT"] = this["KWOTA"].AsDecimal;
            rozrachunki["SUMA_SPLAT_PLN"] = this["KWOTA_PLN"].AsDecimal;
            rozrachunki["ROZLICZONY"] = true;
            DataBase.Post(rozrachunki);
            // Runs after Post so that the recalculation of the document's payments sees the
            // updated entry.
            Rozrachunki przeliczenie = new Rozrachunki();
            przeliczenie.PrzeliczSplaty(Utils.ToLong(this.naglowek["ID_NAGLOWEK"]));
            this.OdswiezDokumenty();
        }

        private void OdswiezDokumenty()
        {
            // Expects the owner view to be BrowserSplaty. When it has no linked document list,
            // nothing is refreshed.
            BrowserSplaty browser = this.OwnerView as BrowserSplaty;
            if (browser.Dokumenty == null)
            {
                return;
            }
            browser.Dokumenty.Open();
        }
    }
}
