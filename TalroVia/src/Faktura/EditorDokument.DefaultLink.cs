/*
 * Builds a new document header in the editor from an existing header identified by IdLink, for the
 * correction editor (EditorDokumentKoryguj) and the realization editor (EditorDokumentRealizuj).
 * SetDefaultLink first loads the DOKUMENT definition for Choice.Id. Outside WinForms it makes sure
 * that definition has numbering and calculation set. It then reads the linked NAGLOWEK row and
 * checks that all selected rows share the same kind and payer tax number. After that it fills the
 * header, stock-recalculation, linked-document, currency and payment fields, and copies the line
 * items. UstawWarunkiKontrahenta copies addressee, discount, payment terms, bank account and flags
 * from a contractor row. SetDefaultLink calls it for WZ and PZ sources, and in the WZ branch it
 * first assigns the konto, bank and swift fields that the method falls back on. Some steps write
 * straight to NAGLOWEK and POZYCJA for the current Id, not only to the editor fields.
 */
using System.Data;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Edycja dokumentu.
    /// </summary>
    public partial class EditorDokument : Galnevex.Library.Editor
    {
        /// <summary>
        /// Ustaw domyślne wartości edycji w zależności od typu dokumentu.
        /// </summary>
        protected override void SetDefaultLink()
        {
            // dokument is the definition row of the kind being created (Choice.Id), not the source
            // header. A null result means the kind cannot be used here.
            dokument = Galnevex.Library.DataBase.TopSelect("*", "DOKUMENT", "ID_DOKUMENT = " + Choice.Id, "", "");
            if (dokument == null)
            {
                // Only the correction and realization editors show a reason. Any other editor type
                // returns without a message.
                if (this is EditorDokumentKoryguj)
                {
                    Abort("Tego dokumentu nie można korygować.");
                }
                if (this is EditorDokumentRealizuj)
                {
                    Abort("Tego dokumentu nie można realizować.");
                }
                return;
            }
            // 1. Upewniamy się, że dokument ma numerację i wyliczenia
            if (!Galnevex.Library.Utils.IsWinForms)
            {
                // For a numbered kind whose NUMERACJA or WYLICZANIE is empty, EditorWyborNumeracji
                // is opened for Choice.Id. If that update returns false, editing is aborted with
                // an empty message and setup stops before any field is filled.
                if (Dokument.Numerowany(dokument["ID_DOKUMENT"]))
                {
                    if (Galnevex.Library.Utils.ToString(dokument["NUMERACJA"]).Length == 0 || Galnevex.Library.Utils.ToString(dokument["WYLICZANIE"]).Length == 0)
                    {
                        if (!Galnevex.Library.Controller.Update(new EditorWyborNumeracji(), Choice.Id))
                        {
                            Abort("");
                            return;
                        }
                    }
                }
            }

            // 2. Odczyt nagłówka realizowanego dokumentu.
            DataRow realizowany = Galnevex.Library.DataBase.TopSelect("N.*, D.NAZWA AS DOKUMENT_NAZWA", "NAGLOWEK N LEFT OUTER JOIN DOKUMENT D ON D.ID_DOKUMENT = N.ID_DOKUMENT", "N.ID_NAGLOWEK = " + IdLink, "", "");
            // When the linked header IdLink does not exist, setup ends here and none of the fields
            // below are touched.
            if (realizowany == null)
            {
                return;
            }
            // idRealizowanyRodzaj keeps the source document kind. It later selects branches 11A,
            // 11B and 11F to 11H, which compare the source kind with the kind of this header.
            idRealizowanyRodzaj = Galnevex.Library.Utils.ToInt(realizowany["ID_DOKUMENT"]);
            // Wiele zaznaczonych dokumentów musi być tego samego rodzaju i dla tego samego kontrahenta
            if (OwnerView.SelectedRows.Count > 1)
            {
                // The first selected row is the reference, and every row, the first included, is
                // compared with it. PLATNIK_NIP values are passed through OnlyNumbersAndLetters on
                // both sides before comparing. The first mismatch in kind or payer ends setup.
                long idDokument = Galnevex.Library.Utils.ToLong(OwnerView.SelectedRows[0]["ID_DOKUMENT"]);
                string platnikNip = Galnevex.Library.Utils.OnlyNumbersAndLetters(OwnerView.SelectedRows[0]["PLATNIK_NIP"].ToString());
                foreach (DataRow item in OwnerView.SelectedRows)
                {
                    if (idDokument != Galnevex.Library.Utils.ToLong(item["ID_DOKUMENT"]))
                    {
                        if (this is EditorDokumentKoryguj)
                        {
                            Abort("Nie można korygować dokumentów różnego rodzaju.");
                        }
                        if (this is EditorDokumentRealizuj)
                        {
                            Abort("Nie można realizować dokumentów różnego typu.");
                        }
                        return;
                    }
                    if (platnikNip != Galnevex.Library.Utils.OnlyNumbersAndLetters(item["PLATNIK_NIP"].ToString()))
                    {
                        if (this is EditorDokumentKoryguj)
                        {
                            Abort("Nie można korygować dokumentów wystawionych różnym kontrahentom.");
                        }
                        if (this is EditorDokumentRealizuj)
                        {
                            Abort("Nie można realizować dokumentów wystawionych różnym kontrahentom.");
                        }
                        return;
                    }
                }
            }

            // 3. Dotyczy dokumentów na liście do zrealizowania
            DotyczyDokumentow(OwnerView.SelectedRows);
            // 4. Utwórz potracenia
            UtworzPotracenia();
            // 5. Wartości początkowe pól nagłówka
            this["ID_GRUPA"].Value = dokument["ID_GRUPA"];
            // The numbering, print, send and KSeF fields get fixed starting values here, so
            // whatever they held before is overwritten.
            this["NUMER"].Value = "";                                       // domyślnie będzie wyliczony
            this["DATA_WYSTAWIENIA"].Value = Now;                           // domyślnie data bieżąca
            this["DATA_SPRZEDAZY"].Value = Now;                             // domyślnie data bieżąca
            this["DATA_REJESTR"].Value = Now;                               // domyślnie data bieżąca
            this["DRUKOWANY"].Value = false;
            this["WYSLANY"].Value = false;
            this["ZREALIZOWANY"].Value = false;
            this["KSEF_REFERENCE_NUMBER"].Value = System.DBNull.Value;
            this["ELEMENT_REFERENCE_NUMBER"].Value = System.DBNull.Value;
            this["STATUS_KSEF"].Value = System.DBNull.Value;
            this["WYSLANY_DO_KSEF"].Value = false;
            this["KSEF_HASH"].Value = System.DBNull.Value;
            this["SESSION_REFERENCE_NUMBER"].Value = System.DBNull.Value;

            // 6. Dokumenty liczone wyłącznie od cen brutto
            if (Dokument.TylkoCenyBrutto((object)this["ID_DOKUMENT"].AsLong))
            {
                // For kinds reported by TylkoCenyBrutto, WYLICZANIE is set to 2 whatever value it
                // had before.
                this["WYLICZANIE"].Value = 2;
            }

            // 7. Ustawienie przeliczania stanów.
            if (Utils.ToInt(realizowany["PRZELICZANY"]) == 0 && Dokument.PrzeliczaneStany((object)this["ID_DOKUMENT"].AsLong))
            {
                // Stock recalculation is turned on in three cases, checked in this order: the
                // source has PRZELICZANY 0 and this kind recalculates stock; the source MNOZNIK
                // differs from this header's MNOZNIK; or this kind is a correction that
                // recalculates stock. For example, a source with MNOZNIK 1 and a header with -1
                // matches the second case. In all other cases it is off.
                UstawPrzeliczanieStanow(1);
            }
            else if (Utils.ToInt(realizowany["MNOZNIK"]) != this["MNOZNIK"].AsInt)
            {
                UstawPrzeliczanieStanow(1);
            }
            else if (Dokument.Korekta((object)this["ID_DOKUMENT"].AsLong) && Dokument.PrzeliczaneStany((object)this["ID_DOKUMENT"].AsLong))
            {
                UstawPrzeliczanieStanow(1);
            }
            else
            {
                UstawPrzeliczanieStanow(0);
            }
            // 8. Pozostałe dotyczące poprzedniego dokumentu w korekcie
            this["DATA_KOREKTY"].Value = realizowany["DATA_WYSTAWIENIA"];
            this["DATA_SPRZEDAZY_KOREKTY"].Value = realizowany["DATA_SPRZEDAZY"];
            this["NUMER_KOREKTY"].Value = realizowany["NUMER"];
            this["ID_NAGLOWEK_POWIAZANY"].Value = IdLink;
            this["ID_DOKUMENT_POWIAZANY"].Value = realizowany["ID_DOKUMENT"];
            this["KSEF_KORYGOWANA"].Value = realizowany["KSEF_REFERENCE_NUMBER"];

            // 9. Dotyczące walutowych dokumentów
            if (Dokument.Koncowa((object)this["ID_DOKUMENT"].AsLong) && Dokument.Walutowy((object)this["ID_DOKUMENT"].AsLong))
            {
                // For final currency documents, the rate date is set with BeforeWorkingDay(Now)
                // and mirrored into WALUTA_DATA_KOREKTA. ValueChanged is called only after both
                // fields hold the new date.
                this["WALUTA_DATA"].Value = Utils.BeforeWorkingDay(System.DateTime.Now);
                this["WALUTA_DATA_KOREKTA"].Value = this["WALUTA_DATA"].Value;
                ValueChanged(this["WALUTA_DATA"]);
            }
            if (Dokument.Korekta((object)this["ID_DOKUMENT"].AsLong))
            {
                // For corrections, the four *_KOREKTA currency fields copy the current rate
                // fields. When step 9 also ran, WALUTA_DATA_KOREKTA therefore receives the newly
                // set date.
                this["WALUTA_DATA_KOREKTA"].Value = this["WALUTA_DATA"].Value;
                this["WALUTA_TABELA_KOREKTA"].Value = this["WALUTA_TABELA"].Value;
                this["WALUTA_KURS_KOREKTA"].Value = this["WALUTA_KURS"].Value;
                this["WALUTA_PRZELICZNIK_KOREKTA"].Value = this["WALUTA_PRZELICZNIK"].Value;
            }
            // 10. Korygowanie dokumentu.
            if (this is EditorDokumentKoryguj)
            {
                // The correction branch gets its number first, then the advance values are copied
                // into the refund fields. Items are copied from IdLink before WPLATA and
                // WPLATA_PLN are zeroed.
                NadajNumer();
                this["ZALICZKA_ZWROT"].Value = this["ZALICZKA"].AsDecimal;
                this["ZALICZKA_ZWROT_PLN"].Value = this["ZALICZKA_PLN"].AsDecimal;
                PrzepiszPozycjeKorekty((long)IdLink, false);
                this["WPLATA"].Value = 0;
                this["WPLATA_PLN"].Value = 0;
            }
            // 11. Realizowanie dokumentu lub wielu dokumentów.
            else if (this is EditorDokumentRealizuj)
            {
                // If the source is already marked ZREALIZOWANY, the user must confirm. Answering
                // no aborts before a number is assigned.
                if (Utils.ToBool(realizowany["ZREALIZOWANY"]))
                {
                    if (!Galnevex.Library.Controller.QuestionYesNo("Ten dokument został już zrealizowany. Czy mimo to chcesz go realizować ponownie?"))
                    {
                        Abort("");
                        return;
                    }
                }
                // NadajNumer runs only after the possible confirmation, so a declined realization
                // never receives a number.
                NadajNumer();
                // 11A. Rozchód realizowany z przychodu - czyścimy dane kontrahenta
                if (Dokument.Rozchod((object)this["ID_DOKUMENT"].AsLong) && Dokument.Przychod(idRealizowanyRodzaj))
                {
                    // When an issue document is realized from a receipt, all payer, addressee and
                    // third-party fields are cleared and the relation flags are reset. Reverse
                    // charge and split payment are recomputed for this kind, and SetDefault is
                    // applied. Then MNOZNIK is set to the negated source value, for example source
                    // 1 gives -1.
                    this["PLATNIK_NIP"].Clear();
                    this["PLATNIK_PESEL"].Clear();
                    this["PLATNIK_NAZWA"].Clear();
                    this["PLATNIK_ADRES"].Clear();
                    this["PLATNIK_KOD"].Clear();
                    this["PLATNIK_MIEJSCOWOSC"].Clear();
                    this["PLATNIK_GLN"].Clear();
                    this["PLATNIK_KRAJ"].Clear();
                    this["PLATNIK_RABAT"].Clear();
                    this["PLATNIK_CENA"].Clear();
                    this["ADRESAT_NAZWA"].Clear();
                    this["ADRESAT_ADRES"].Clear();
                    this["ADRESAT_KOD"].Clear();
                    this["ADRESAT_MIEJSCOWOSC"].Clear();
                    this["ADRESAT_GLN"].Clear();
                    this["ADRESAT_KRAJ"].Clear();
                    this["ADRESAT_EMAIL"].Clear();
                    this["PODMIOT3_NIP"].Clear();
                    this["PODMIOT3_NAZWA"].Clear();
                    this["PODMIOT3_ADRES"].Clear();
                    this["PODMIOT3_KOD"].Clear();
                    this["PODMIOT3_MIEJSCOWOSC"].Clear();
                    this["PODMIOT3_GLN"].Clear();
                    this["PODMIOT3_KRAJ"].Clear();
                    this["PODMIOT3_ROLA"].Clear();
                    this["PODMIOT_POWIAZANY"].Value = false;
                    this["JST"].Value = false;
                    this["GRUPA_VAT"].Value = false;
                    this["ODWROTNE_OBCIAZENIE"].Value = Dokument.OdwrotneObciazenie((object)this["ID_DOKUMENT"].AsLong);
                    // Split payment is on only when this kind supports it and the
                    // Dokumenty/DomyslneSplitPayment setting is true; that setting defaults to
                    // false.
                    this["SPLIT_PAYMENT"].Value = Dokument.JestSplitPayment((object)this["ID_DOKUMENT"].AsLong) && Galnevex.Library.Settings.ReadBool("Dokumenty", "DomyslneSplitPayment", false);
                    SetDefault();
                    this["MNOZNIK"].Value = -Utils.ToInt(realizowany["MNOZNIK"]);
                    // MNOZNIK is also written straight to the stored NAGLOWEK row for this.Id, not
                    // only to the editor field.
                    DataBase.Command(string.Format("UPDATE NAGLOWEK SET MNOZNIK = {0} WHERE ID_NAGLOWEK = {1}", this["MNOZNIK"].AsInt, this.Id));
                }
                // 11B. Przy fakturze RR zawsze ustawiamy zwykły mnożnik
                if (Faktura.JestFakturaVAT && Dokument.FakturaRR((object)this["ID_DOKUMENT"].AsLong) && Dokument.Rozchod(idRealizowanyRodzaj))
                {
                    // An RR invoice realized from an issue document gets MNOZNIK 1, stored in the
                    // database the same way as in 11A.
                    this["MNOZNIK"].Value = 1;
                    DataBase.Command(string.Format("UPDATE NAGLOWEK SET MNOZNIK = {0} WHERE ID_NAGLOWEK = {1}", this["MNOZNIK"].AsInt, this.Id));
                }
                // 11C. Jeżeli dokument nie jest walutowy, ustawiamy PLN.
                if (!Dokument.Walutowy((object)this["ID_DOKUMENT"].AsLong))
                {
                    // Non-currency kinds are reset to PLN with rate and converter 1 and no table.
                    // This happens before the items are copied, whose last argument checks whether
                    // the source currency identifier equals this header's.
                    this["WALUTA_SYMBOL"].Value = "zł";
                    this["WALUTA_IDENTYFIKATOR"].Value = "PLN";
                    this["WALUTA_KURS"].Value = 1d;
                    this["WALUTA_PRZELICZNIK"].Value = 1d;
                    this["WALUTA_TABELA"].Clear();
                }
                // 11E. Przepisanie pozycji realizowanych dokumentów.
                PrzepiszPozycjeRealizowanego(OwnerView.SelectedRows, OwnerView.SelectedRowsIds, false, (realizowany["WALUTA_IDENTYFIKATOR"].ToString() == this["WALUTA_IDENTYFIKATOR"].AsString));
                // 11F. W przypadku wydania WZ:
                if (Dokument.WZ(idRealizowanyRodzaj))
                {
                    // 1) forma i termin płatności
                    this["PLATNOSC_IDENTYFIKATOR"].Value = Galnevex.Library.Settings.ReadString("SaveFields", "NAGLOWEK.PLATNOSC_IDENTYFIKATOR", "");
                    // For a WZ source, the payment form, day count and paid flag come from saved
                    // SaveFields settings. DATA_TERMIN is the issue date plus DNI_TERMIN, for
                    // example issued on the 10th with 14 days gives the 24th.
                    this["DNI_TERMIN"].Value = Galnevex.Library.Settings.ReadString("SaveFields", "NAGLOWEK.DNI_TERMIN", "");
                    this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime.AddDays(this["DNI_TERMIN"].AsInt);
                    // 2) ustawienia bankowe
                    this["KONTO"].Value = Galnevex.Library.Settings.ReadString(PrefixKonto(), "KONTO", "");
                    // Bank data is read under the section returned by PrefixKonto(). It is kept in
                    // konto, bank and swift so that UstawWarunkiKontrahenta can restore it for
                    // sales without an individual contractor account.
                    this["BANK"].Value = Galnevex.Library.Settings.ReadString(PrefixKonto(), "BANK", "");
                    this["SWIFT"].Value = Galnevex.Library.Settings.ReadString(PrefixKonto(), "SWIFT", "");
                    this["ZAPLACONO"].Value = Utils.ToBool(Galnevex.Library.Settings.ReadString("SaveFields", "NAGLOWEK.ZAPLACONO", ""));
                    konto = this["KONTO"].AsString;
                    bank = this["BANK"].AsString;
                    swift = this["SWIFT"].AsString;

                    // 3) jeżeli kontrahent, uzupełnia te pola
                    if (this["ID_KONTRAHENT"].AsLong != 0)
                    {
                        // The contractor row carries its payment identifier as PLATNOSC. Passing
                        // true for tylkoNabywca also lets the JST and GRUPA_VAT flags be taken
                        // over.
                        DataRow kontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", string.Format("K.ID_KONTRAHENT = {0}", this["ID_KONTRAHENT"].AsLong), "", "");
                        UstawWarunkiKontrahenta(kontrahent, true);
                    }
                }
                // 11G. W przypadku przyjęcia PZ
                else if (Dokument.PZ(idRealizowanyRodzaj))
                {
                    // For a PZ source, the due date equals the issue date, the term is 0 days, the
                    // bank fields are empty and the document is unpaid. Contractor terms are
                    // applied only when this kind is a purchase.
                    this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;
                    this["DNI_TERMIN"].Value = 0;
                    this["KONTO"].Value = "";
                    this["BANK"].Value = "";
                    this["SWIFT"].Value = "";
                    this["ZAPLACONO"].Value = false;
                    if (this["ID_KONTRAHENT"].AsLong != 0 && Dokument.Zakup((object)this["ID_DOKUMENT"].AsLong))
                    {
                        DataRow kontrahent = DataBase.TopSelect("K.*, P.IDENTYFIKATOR AS PLATNOSC", "KONTRAHENT K LEFT OUTER JOIN PLATNOSC P ON P.ID_PLATNOSC = K.ID_PLATNOSC", string.Format("K.ID_KONTRAHENT = {0}", this["ID_KONTRAHENT"].AsLong), "", "");
                        UstawWarunkiKontrahenta(kontrahent, true);
                    }
                }
                // 11H. Automatyczne uzupełnianie terminu przy fakturach
                else if (Dokument.Oferta(idRealizowanyRodzaj) || Dokument.Koncowa((object)this["ID_DOKUMENT"].AsLong))
                {
                    // For an offer source or a final document, only the day count and due date
                    // come from saved settings. The payment form is left as it is, and the
                    // document starts unpaid.
                    this["DNI_TERMIN"].Value = Galnevex.Library.Settings.ReadString("SaveFields", "NAGLOWEK.DNI_TERMIN", "");
                    this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime.AddDays(this["DNI_TERMIN"].AsInt);
                    this["ZAPLACONO"].Value = false;
                }
                else
                {
                    // For any other source kind, the document counts as paid unless the source is
                    // an order.
                    this["ZAPLACONO"].Value = !Dokument.Zamowienie(realizowany["ID_DOKUMENT"]);
                }
                if (Dokument.Zaliczka((object)this["ID_DOKUMENT"].AsLong))
                {
                    // Advance kinds are always paid. ROZLICZONY then takes the final ZAPLACONO, so
                    // it follows this override too.
                    this["ZAPLACONO"].Value = true;
                }
                this["ROZLICZONY"].Value = this["ZAPLACONO"].Value;
                if (Dokument.Magazyn((object)this["ID_DOKUMENT"].AsLong))
                {
                    // Warehouse kinds have every payment field cleared or zeroed last, so this
                    // overrides whatever the branches above set.
                    this["ZAPLACONO"].Value = false;
                    this["ROZLICZONY"].Value = false;
                    this["DATA_TERMIN"].Clear();
                    this["DNI_TERMIN"].Clear();
                    this["PLATNOSC_IDENTYFIKATOR"].Value = "";
                    this["KWOTA_ZAPLACONO"].Value = 0;
                    this["KWOTA_ZAPLACONO_PLN"].Value = 0;
                    this["KWOTA_POZOSTALO"].Value = 0;
                    this["KWOTA_POZOSTALO_PLN"].Value = 0;
                }
            }
        }

        /// <summary>
        /// Ustala wartości pól według wyniku zapytania do bazy o rekord kontrahenta z powiązaną informacją o warunkach płatności.
        /// </summary>
        /// <param name="kontrahent">Dane kontrahenta.</param>
        public void UstawWarunkiKontrahenta(System.Data.DataRow kontrahent, bool tylkoNabywca)
        {
            // For kinds where DokumentProgram is true, each addressee field is copied only when
            // the contractor value is not empty, so existing data stays for blank values. The
            // country name is looked up in KRAJ by ID_ADRESAT_KRAJ, and the contractor EMAIL goes
            // into ADRESAT_EMAIL.
            if (Dokument.DokumentProgram((object)this["ID_DOKUMENT"].AsLong))
            {
                // Uzupełnienie danych adresata
                if (kontrahent["ADRESAT_NAZWA"].ToString() != "")
                {
                    this["ADRESAT_NAZWA"].Value = kontrahent["ADRESAT_NAZWA"];
                }
                if (kontrahent["ADRESAT_ADRES"].ToString() != "")
                {
                    this["ADRESAT_ADRES"].Value = kontrahent["ADRESAT_ADRES"];
                }
                if (kontrahent["ADRESAT_KOD"].ToString() != "")
                {
                    this["ADRESAT_KOD"].Value = kontrahent["ADRESAT_KOD"];
                }
                if (kontrahent["ADRESAT_MIEJSCOWOSC"].ToString() != "")
                {
                    this["ADRESAT_MIEJSCOWOSC"].Value = kontrahent["ADRESAT_MIEJSCOWOSC"];
                }
                if (kontrahent["ADRESAT_GLN"].ToString() != "")
                {
                    this["ADRESAT_GLN"].Value = kontrahent["ADRESAT_GLN"];
                }
                if (kontrahent["ID_ADRESAT_KRAJ"].ToString() != "")
                {
                    this["ADRESAT_KRAJ"].Value = Galnevex.Library.Utils.ToDBValue(Galnevex.Library.DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Galnevex.Library.Utils.ToLong(kontrahent["ID_ADRESAT_KRAJ"]).ToString(), "", ""));
                }
                if (kontrahent["EMAIL"].ToString() != "")
                {
                    this["ADRESAT_EMAIL"].Value = kontrahent["EMAIL"];
                }
            }
            // && binds tighter than ||, so the discount and price are copied for a sale that is
            // not a debit note, or for any RR invoice.
            if (Dokument.Sprzedaz((object)this["ID_DOKUMENT"].AsLong) && !Dokument.NotaObciazeniowa((object)this["ID_DOKUMENT"].AsLong) || Dokument.FakturaRR((object)this["ID_DOKUMENT"].AsLong))
            {
                this["PLATNIK_RABAT"].Value = kontrahent["RABAT"];
                this["PLATNIK_CENA"].Value = kontrahent["CENA"];
            }
            if (Dokument.JestTerminPlatnosci((object)this["ID_DOKUMENT"].AsLong))
            {
                if (kontrahent["TERMIN_PLATNOSCI"] != System.DBNull.Value)
                {
                    // The contractor term in days sets DNI_TERMIN. An RR invoice counts it from
                    // the sale date and other kinds from the issue date, for example sale date 1
                    // March plus 30 days gives 31 March. ZAPLACONO becomes true only for advance
                    // kinds.
                    this["DNI_TERMIN"].Value = kontrahent["TERMIN_PLATNOSCI"];
                    if (Dokument.FakturaRR((object)this["ID_DOKUMENT"].AsLong))
                    {
                        this["DATA_TERMIN"].Value = this["DATA_SPRZEDAZY"].AsDateTime.AddDays(this["DNI_TERMIN"].AsInt);
                    }
                    else
                    {
                        this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime.AddDays(this["DNI_TERMIN"].AsInt);
                    }
                    this["ZAPLACONO"].Value = Dokument.Zaliczka((object)this["ID_DOKUMENT"].AsLong);
                }
                if (kontrahent["PLATNOSC"].ToString().Length > 0)
                {
                    // A non-empty payment identifier replaces the current one, and ValueChanged is
                    // called for it as after an edit.
                    this["PLATNOSC_IDENTYFIKATOR"].Value = kontrahent["PLATNOSC"];
                    ValueChanged(this["PLATNOSC_IDENTYFIKATOR"]);
                }
                if (Dokument.JestSplitPayment((object)this["ID_DOKUMENT"].AsLong) && Utils.ToBool(kontrahent["SPLIT_PAYMENT"]))
                {
                    // Split payment is only ever turned on here, never turned off.
                    this["SPLIT_PAYMENT"].Value = true;
                }
            }
            // PODMIOT_POWIAZANY, and with tylkoNabywca also JST and GRUPA_VAT, are set only when
            // the contractor value is true. A false contractor value leaves the field unchanged.
            if (Utils.ToBool(kontrahent["PODMIOT_POWIAZANY"]))
            {
                this["PODMIOT_POWIAZANY"].Value = Utils.ToBool(kontrahent["PODMIOT_POWIAZANY"]);
            }
            if (tylkoNabywca)
            {
                if (Utils.ToBool(kontrahent["JST"]))
                {
                    this["JST"].Value = Utils.ToBool(kontrahent["JST"]);
                }
                if (Utils.ToBool(kontrahent["GRUPA_VAT"]))
                {
                    this["GRUPA_VAT"].Value = Utils.ToBool(kontrahent["GRUPA_VAT"]);
                }
            }
            if (Dokument.Sprzedaz((object)this["ID_DOKUMENT"].AsLong))
            {
                // For sales, an individual contractor account replaces KONTO and clears BANK and
                // SWIFT. Otherwise the saved konto, bank and swift values are restored. Purchases
                // take only the contractor KONTO.
                if (kontrahent["KONTO_INDYWIDUALNE"].ToString().Length > 0)
                {
                    this["KONTO"].Value = kontrahent["KONTO_INDYWIDUALNE"];
                    this["BANK"].Clear();
                    this["SWIFT"].Clear();
                }
                else
                {
                    this["KONTO"].Value = konto;
                    this["BANK"].Value = bank;
                    this["SWIFT"].Value = swift;
                }
            }
            else if (Dokument.Zakup((object)this["ID_DOKUMENT"].AsLong))
            {
                this["KONTO"].Value = kontrahent["KONTO"];
            }
            if (Utils.ToDecimal(kontrahent["RABAT"]) != 0 && this.Id != 0)
            {
                Galnevex.Library.DataBase.Command("UPDATE POZYCJA SET RABAT = " + Utils.ToDoubleStringDot(kontrahent["RABAT"], 2) + " WHERE ID_NAGLOWEK = " + this.Id.ToString());
                PrzeliczDokument(true);
            }
        }
    }
}
