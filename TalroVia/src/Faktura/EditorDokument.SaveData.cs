/*
 * Saves a commercial document header and does the work around it. Before `base.SaveData`, it
 * adjusts header fields: date parts of the number, split payment, the cleared paid flag, the GTU
 * and procedure bitmasks built from the saved line items, and the sale marking. It also stores
 * bank and currency choices in `Settings` for later documents. After the header is saved, it adds
 * a settlement, marks the document definition and currency as used, optionally books the document,
 * and in `InsertLink` mode closes the selected source documents. The read-only properties expose
 * the editor's private state to other code.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Edytor dokumentu.
    /// </summary>
    public partial class EditorDokument : Editor
    {
        #region Protected

        /// <summary>
        /// Zapisuje zmienione wartości w tabeli danych
        /// </summary>
        protected override void SaveData()
        {
            #region Obsługa numeracji

            // Runs only for numbering mode 4 and when messages are not blocked. A day, month or
            // year part is written back only if `KorygujNumery` leaves it above zero, so a zero
            // keeps the current value.
            if (Utils.ToInt(dokument["NUMERACJA"]) == 4 && !blokadaKomunikatow)
            {
                GeneratorNumeru gn = new GeneratorNumeru();
                gn.Dzien = base["NUMER_DZIEN"].AsInt;
                gn.Miesiac = base["NUMER_MIESIAC"].AsInt;
                gn.Rok = base["NUMER_ROK"].AsInt;
                gn.Numer = base["NUMER"].AsString;

                gn.KorygujNumery(dokument["MASKA"].ToString());

                if (gn.Dzien > 0)
                    base["NUMER_DZIEN"].Value = gn.Dzien;
                if (gn.Miesiac > 0)
                    base["NUMER_MIESIAC"].Value = gn.Miesiac;
                if (gn.Rok > 0)
                    base["NUMER_ROK"].Value = gn.Rok;
            }

            #endregion Obsługa numeracji

            #region Split payment

            // All conditions must hold, and the user is asked last. A gross PLN value of exactly
            // 15000 does not prompt; 15000.01 does.
            if (Dokument.JestSplitPayment(base["ID_DOKUMENT"].AsLong) && !base["SPLIT_PAYMENT"].AsBoolean && Settings.ReadBool("Dokumenty", "OstrzegajSplitPayment", false) &&
                base["SUMA_BRUTTO_PLN"].AsDecimal > 15000 && !BlokadaKomunikatow && Controller.QuestionYesNo("Wartość brutto dokumentu przekracza 15000 zł. W takim wypadku należy zastosować mechanizm podzielonej płatności. Czy chcesz zaznaczyć opcję Split payment?"))
                base["SPLIT_PAYMENT"].Value = true;

            #endregion Split payment

            #region Zmiana konta, banku, swift

            // Obsługa zmiany konta bankowego
            if (Dokument.Sprzedaz(base["ID_DOKUMENT"].AsLong) &&
                (base.EditorMode == EditorMode.Insert || base.EditorMode == EditorMode.Update))
            {
                // The account, bank and SWIFT values are remembered under
                // "SaveFields.<TableName>", and only for sale documents being inserted or updated.
                Settings.WriteString("SaveFields." + base.TableName, "KONTO", konto);
                Settings.WriteString("SaveFields." + base.TableName, "BANK", bank);
                Settings.WriteString("SaveFields." + base.TableName, "SWIFT", swift);

                if (Dokument.Walutowy(base["ID_DOKUMENT"].AsLong))
                {
                    if (Dokument.PrzeliczanyNaZlotowki(base["ID_DOKUMENT"].AsLong))
                    {
                        Settings.WriteBool("EditorDokument", "PLN_NA_WALUTOWYCH", base["PLN_NA_WALUTOWYCH"].AsBoolean);
                    }

                    // Currency accounts are stored per currency code; for example, a EUR document
                    // writes to "KONTO_WALUTOWE.EUR".
                    Settings.WriteString("EditorDokument", "KONTO_WALUTOWE." + base["WALUTA_IDENTYFIKATOR"].AsString, base["KONTO_WALUTOWE"].AsString);
                    Settings.WriteString("EditorDokument", "BANK_WALUTOWE." + base["WALUTA_IDENTYFIKATOR"].AsString, base["BANK_WALUTOWE"].AsString);
                    Settings.WriteString("EditorDokument", "SWIFT_WALUTOWE." + base["WALUTA_IDENTYFIKATOR"].AsString, base["SWIFT_WALUTOWE"].AsString);
                }
            }

            #endregion Zmiana konta, banku, swift

            #region Obsługa waluty

            // Remembers the last currency used on a currency document.
            if (Dokument.Walutowy(base["ID_DOKUMENT"].AsLong))
                Settings.WriteString("EditorDokument", "WALUTA_IDENTYFIKATOR", base["WALUTA_IDENTYFIKATOR"].AsString);

            #endregion Obsługa waluty

            #region Zaplacony

            // Documents that are not trade documents never keep the paid or settled flags.
            if (!Dokument.Handlowy(base["ID_DOKUMENT"].AsLong))
            {
                base["ZAPLACONO"].Value = false;
                base["ROZLICZONY"].Value = false;
            }

            #endregion Zaplacony

            #region GTU

            // Line items are read back from the database by header id, not from the browser's
            // table.
            if (browserPozycje != null && browserPozycje.DataTable != null)
            {
                int gtu = 0, procedura = 0;
                bool zwolnienie = false;

                foreach (DataRow dr in DataBase.Select("*", "POZYCJA", string.Format("ID_NAGLOWEK = {0}", base.Id), "", "").Rows)
                {
                    // Each line's code n sets bit n. For example, lines with GTU 2 and 5 give 4 |
                    // 32 = 36.
                    gtu |= (1 << Utils.ToInt(dr["GTU"]));
                    procedura |= (1 << Utils.ToInt(dr["PROCEDURA"]));

                    // Only lines linked to a `KARTOTEKA` record update its sale or purchase date;
                    // for that record, a later `DATA` is moved to one second before the document's
                    // sale date.
                    if (Utils.ToLong(dr["ID_KARTOTEKA"]) != 0)
                    {
                        if (Dokument.Sprzedaz(base["ID_DOKUMENT"].AsLong))
                            DataBase.Command("UPDATE KARTOTEKA SET DATA_SPRZEDAZY = " + Utils.ToOADateString(base["DATA_SPRZEDAZY"].AsDateTime) + " WHERE ID_KARTOTEKA = " + dr["ID_KARTOTEKA"]);
                        else if (Dokument.Zakup(base["ID_DOKUMENT"].AsLong))
                            DataBase.Command("UPDATE KARTOTEKA SET DATA_ZAKUPU = " + Utils.ToOADateString(base["DATA_SPRZEDAZY"].AsDateTime) + " WHERE ID_KARTOTEKA = " + dr["ID_KARTOTEKA"]);

                        DataBase.Command("UPDATE KARTOTEKA SET DATA = " + Utils.ToOADateString(base["DATA_SPRZEDAZY"].AsDateTime.AddSeconds(-1)) + " WHERE DATA > " + Utils.ToOADateString(base["DATA_SPRZEDAZY"].AsDateTime) + " AND ID_KARTOTEKA = " + dr["ID_KARTOTEKA"]);
                    }

                    // Letters and digits are kept and upper-cased before comparing, so "zw." and
                    // "Zw" both count as exempt.
                    if (Utils.OnlyNumbersAndLetters(dr["VAT_IDENTYFIKATOR"]).ToUpper() == "ZW")
                        zwolnienie = true;
                }

                // Margin documents set bit 6 when the `StopkaMarza` setting is 1, and bit 7
                // otherwise. Split payment then adds bit 13, and `PODMIOT_POWIAZANY` adds bit 3.
                if (Dokument.Marza(base["ID_DOKUMENT"].AsLong))
                {
                    if (Settings.ReadInt("Wydruk", "StopkaMarza", 0) == 1)
                        procedura |= 1 << 6;
                    else
                        procedura |= 1 << 7;
                }
                if (base["SPLIT_PAYMENT"].AsBoolean)
                {
                    procedura |= 1 << 13;
                }
                if (base["PODMIOT_POWIAZANY"].AsBoolean)
                {
                    procedura |= 1 << 3;
                }

                base["GTU"].Value = gtu;
                base["PROCEDURA"].Value = procedura;

                // The prompt appears only when a line is exempt, the document is not a `Rachunek`,
                // the definition's `ZWOLNIENIE` text is blank, and the user agrees.
                if (zwolnienie && !Dokument.Rachunek(base["ID_DOKUMENT"].AsLong) && Utils.ToString(DataBase.SimpleSelect("ZWOLNIENIE", "DOKUMENT", string.Format("ID_DOKUMENT = {0}", dokument["ID_DOKUMENT"]), "", "")).Trim().Length == 0 && Controller.QuestionYesNo("Na dokumencie wystąpiła sprzedaż zwolniona z VAT. Nie zdefiniowano podstawy prawnej zwolnienia. Czy chcesz podać teraz podstawę prawną zwolnienia z VAT?"))
                    EditorUstawieniaDokumentow.UzupelnijPodstawePrawnaZwolnienia(Utils.ToLong(dokument["ID_DOKUMENT"]));
            }

            #endregion GTU

            #region Oznaczenie sprzedaży

            // The checks run in order, so id 29 gets "WEW" before the `FakturaRR` test. Any
            // document not matched gets an empty marking.
            if (base["ID_DOKUMENT"].AsLong == 29)
                base["OZNACZENIE_SPRZEDAZY"].Value = "WEW";
            else if (Dokument.FakturaRR(base["ID_DOKUMENT"].AsLong))
                base["OZNACZENIE_SPRZEDAZY"].Value = "VAT_RR";
            else if (base["ID_DOKUMENT"].AsLong == 15)
                base["OZNACZENIE_SPRZEDAZY"].Value = "FP";
            else
                base["OZNACZENIE_SPRZEDAZY"].Value = "";

            #endregion Oznaczenie sprzedaży

            // Runs before `base.SaveData`, so anything it sets on this editor is saved with the
            // header.
            Magazyn.NaliczNarzutMarza(this);

            // The steps below need the header to be saved already, because they use `base.Id`.
            base.SaveData();

            #region Dodawanie rozliczenia

            // A settlement is added for every document except id 14 and warehouse documents.
            if (base["ID_DOKUMENT"].AsLong != 14 && !Dokument.Magazyn(base["ID_DOKUMENT"].AsLong))
            {
                Rozrachunki rozrachunki = new Rozrachunki();
                rozrachunki.DodajRozliczenie(base.Id);
            }

            #endregion Dodawanie rozliczenia

            DataBase.Command("UPDATE DOKUMENT SET DOKUMENT_UZYTY = TRUE WHERE ID_DOKUMENT = " + base["ID_DOKUMENT"].AsLong);
            // Single quotes in the currency code are doubled to stay inside the SQL literal, and a
            // null code is matched as an empty string.
            DataBase.Command("UPDATE WALUTA SET WALUTA_UZYTA = TRUE WHERE IDENTYFIKATOR = '" + (base["WALUTA_IDENTYFIKATOR"].AsString ?? "").Replace("'", "''") + "'");

            // The document is booked automatically only when the "Ksiegowanie" setting is on.
            if (Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", false))
                Ksiegowanie.Zaksieguj(base.Id);

            #region Realizacja dokumentu

            // A document made from the ones selected in the owner view (InsertLink) closes them as
            // fulfilled.
            if (base.EditorMode == EditorMode.InsertLink)
            {
                // The document type of the header named by `IdLink` decides how the selected
                // source documents are closed.
                long id_dokument = Utils.ToLong(DataBase.SimpleSelect("ID_DOKUMENT", "NAGLOWEK", string.Format("ID_NAGLOWEK = {0}", base.IdLink), "", ""));

                bool anulowano = false;

                // The user is asked about deleting only when the source is neither a trade nor a
                // warehouse document, with the question worded for one or several selected rows.
                // Otherwise the sources are marked fulfilled but not cancelled.
                if (!Dokument.Handlowy(id_dokument) && !Dokument.Magazyn(id_dokument))
                {
                    if (base.OwnerView.SelectedCount == 1)
                        anulowano = Controller.QuestionYesNo("Czy chcesz usunąć realizowany dokument?");
                    else
                        anulowano = Controller.QuestionYesNo("Czy chcesz usunąć realizowane dokumenty?");
                }

                foreach (DataRow dr in DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (" + base.OwnerView.SelectedRowsIds + ")", "", "", 0, 0).Rows)
                {
                    dr.BeginEdit();

                    // Proforma and order sources are treated as fully paid: the paid amount takes
                    // the amount due, and nothing remains outstanding.
                    if (Dokument.Proforma(id_dokument) || Dokument.Zamowienie(id_dokument))
                    {
                        dr["KWOTA_ZAPLACONO"] = dr["DO_ZAPLATY"];
                        dr["KWOTA_ZAPLACONO_PLN"] = dr["DO_ZAPLATY_PLN"];
                        dr["KWOTA_POZOSTALO"] = 0;
                        dr["KWOTA_POZOSTALO_PLN"] = 0;
                        dr["ROZLICZONY"] = true;
                    }

                    dr["ANULOWANY"] = anulowano;
                    dr["ZREALIZOWANY"] = true;

                    // Cancelling a source that had been recalculated clears its flag and posts it
                    // first. If this document type recalculates stock, stock is then recomputed
                    // from the sale date for the stock records on both this document and the
                    // source.
                    if (anulowano && Utils.ToInt(dr["PRZELICZANY"]) == 1)
                    {
                        dr["PRZELICZANY"] = 0;
                        DataBase.Post(dr);

                        if (Dokument.PrzeliczaneStany(base["ID_DOKUMENT"].AsLong))
                        {
                            DataBase.Command(string.Format("UPDATE NAGLOWEK SET PRZELICZANY = 1 WHERE ID_NAGLOWEK = {0}", base.Id));
                            Magazyn.PrzeliczStanyMagazynowe(DataFunctions.GetIdentities(DataBase.Select("ID_KARTOTEKA", "POZYCJA", string.Format("ID_KARTOTEKA IS NOT NULL AND ID_KARTOTEKA <> 0 AND ID_NAGLOWEK IN ({0}, {1})", base.Id, dr["ID_NAGLOWEK"]), "", "ID_KARTOTEKA", 0, 0).Rows), false, 0, base["DATA_SPRZEDAZY"].AsDateTime);
                        }
                    }
                    else
                        DataBase.Post(dr);
                }
            }

            #endregion Realizacja dokumentu
        }

        #endregion Protected

        #region Public

        /// <summary>
        /// Id realizowanego rodzaju dokumentu;
        /// </summary>
        public long IdRealizowanyRodzaj
        {
            get
            {
                return idRealizowanyRodzaj;
            }
        }

        /// <summary>
        /// Definicja dokumentu.
        /// </summary>
        public DataRow DefinicjaDokumentu
        {
            get
            {
                return dokument;
            }
        }

        /// <summary>
        /// Zachowany kurs dla kartoteki.
        /// </summary>
        public decimal KursKartoteka
        {
            get
            {
                return kursKartoteka;
            }
        }

        public KalkulatorCen KalkulatorCen
        {
            get
            {
                return kalkulatorCen;
            }
        }

        /// <summary>
        /// `SaveData` skips the numbering correction and the split payment question when this is
        /// set.
        /// </summary>
        public bool BlokadaKomunikatow
        {
            get
            {
                return blokadaKomunikatow;
            }

            set
            {
                blokadaKomunikatow = value;
            }
        }

        public BrowserPozycje BrowserPozycje
        {
            get
            {
                return browserPozycje;
            }
        }

        /// <summary>
        /// This field is static, so every editor instance shares one currency browser.
        /// </summary>
        public static BrowserWaluty BrowserWaluty
        {
            get
            {
                return browserWaluty;
            }

            set
            {
                browserWaluty = value;
            }
        }
        #endregion Public
    }
}
