/*
 * Fills in defaults for a new document header, assigns its number, and validates the header before
 * it is saved. SetDefault loads the document-type row from DOKUMENT into the shared `dokument`
 * field. It then copies company data, dates, payment terms, currency and bank details into the
 * header and calls NadajNumer once the issue date and currency are set. ConditionalValidation
 * returns false with a message worded as a question about saving anyway. AbsoluteValidation
 * returns false with a plain error, and in both the first failing check decides the message. While
 * BlokadaKomunikatow is set, both validations pass and BladKursu shows nothing.
 */
using System;
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public partial class EditorDokument : Editor
    {
        /// <summary>
        /// Doubles each single quote so a field value can sit inside a quoted SQL literal in the
        /// queries below. A null value becomes an empty string, so O'Neil becomes O''Neil and null
        /// becomes ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Runs checks in a fixed order: duplicate number for purchases, or duplicate number and
        /// duplicate additional number for sales, then the payment due date for every document
        /// type. It stops at the first check that fails.
        /// </summary>
        public override bool ConditionalValidation(out string message)
        {
            message = "";

            // With messages blocked, every check here is skipped and the save goes ahead.
            if (BlokadaKomunikatow)
            {
                return true;
            }

            // For purchases, a number counts as a duplicate only if another header also has a
            // purchase type (excluding type 90), the same payer NIP, and a sale date in the same
            // calendar year. The same supplier number from another year or another NIP does not
            // trigger the question.
            if (Dokument.Zakup(this["ID_DOKUMENT"].AsLong))
            {
                // SimpleSelect returns a single NUMER value. The check fires when that value
                // equals this header's NUMER, and `ID_NAGLOWEK <> Id` keeps the edited header from
                // matching itself.
                if (Utils.ToString(DataBase.SimpleSelect("NUMER", "NAGLOWEK", "ID_DOKUMENT <> 90 AND ID_NAGLOWEK <> " + Id.ToString() +
                    " AND ID_DOKUMENT IN (" + Dokument.DokumentyZakupu() + ") AND YEAR(DATA_SPRZEDAZY) = " +
                    this["DATA_SPRZEDAZY"].AsDateTime.Year.ToString() + " AND PLATNIK_NIP = '" + EscapeSql(this["PLATNIK_NIP"].AsString) + "' AND NUMER = '" + EscapeSql(this["NUMER"].AsString) + "'", "", "")) ==
                        this["NUMER"].AsString)
                {
                    message = "W tym roku został już wprowadzony dokument o numerze " + this["NUMER"].AsString + " od " + this["PLATNIK_NAZWA"].AsString +
                        ". Czy mimo to chcesz zapisać ten dokumentu?";
                    return false;
                }
            }
            else
                if (Dokument.Sprzedaz(this["ID_DOKUMENT"].AsLong))
                {
                    // The WspolnaNumeracja setting chooses the scope of the duplicate search. When
                    // it is off, only headers of the same document type are searched. When it is
                    // on, any sales header in the same ID_GRUPA is searched. For example, with it
                    // on, invoice 5/2024 clashes with a receipt 5/2024 of the same group.
                    if ((!Settings.ReadBool("Dokumenty", "WspolnaNumeracja", false) && Utils.ToString(DataBase.SimpleSelect("NUMER", "NAGLOWEK", "ID_NAGLOWEK <> " + Id.ToString() + " AND ID_DOKUMENT = " +
                        this["ID_DOKUMENT"].AsLong.ToString() + " AND " +
                        "ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND " +
                        "NUMER = '" + EscapeSql(this["NUMER"].AsString) + "'", "", "")) == this["NUMER"].AsString) ||
                        (Settings.ReadBool("Dokumenty", "WspolnaNumeracja", false) && Utils.ToString(DataBase.SimpleSelect("NUMER", "NAGLOWEK", "ID_NAGLOWEK <> " + Id.ToString() + " AND " +
                        "ID_GRUPA = " + this["ID_GRUPA"].AsLong.ToString() + " AND " +
                        "ID_DOKUMENT IN (" + Dokument.DokumentySprzedazy() + ") AND " +
                        "NUMER = '" + EscapeSql(this["NUMER"].AsString) + "'", "", "")) == this["NUMER"].AsString))
                    {
                        message = "Dokument o numerze " + this["NUMER"].AsString + " już istnieje. Czy mimo to chcesz zapisać ten dokument?";
                        return false;
                    }

                    // Runs only when the document-type row defines a label for the additional
                    // number and the header has one filled in. The count covers all other headers
                    // of any type, not only sales.
                    if (!string.IsNullOrEmpty(dokument["NUMER_DODATKOWY"].ToString()) && !string.IsNullOrEmpty(this["NUMER_DODATKOWY"].AsString))
                    {
                        if (Utils.ToInt(DataBase.SimpleSelect("COUNT(*)", "NAGLOWEK", "ID_NAGLOWEK <> " + Id.ToString() + " AND " +
                            "NUMER_DODATKOWY = '" + EscapeSql(this["NUMER_DODATKOWY"].AsString) + "'", "", "")) > 0)
                        {
                            // The type row's NUMER_DODATKOWY value is used as the label in front
                            // of the number in the message.
                            message = "Dokument o numerze " + dokument["NUMER_DODATKOWY"] + " " + this["NUMER_DODATKOWY"].AsString + " już istnieje. Czy mimo to chcesz zapisać ten dokument?";
                            return false;
                        }
                    }
                }

            // The comparison is strict, so a due date of exactly 1 January 2050 passes and any
            // later date raises the question.
            if (this["DATA_TERMIN"].AsDateTime > new DateTime(2050, 01, 01))
            {
                message = "Maksymalny dopuszczalny termin płatności dla KSeF to 1 stycznia 2050. Czy mimo to chcesz zapisać ten dokument?";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Warns that the exchange rate could not be fetched and asks the user to check the
        /// conversion rate by hand. It stays silent while messages are blocked.
        /// </summary>
        private void BladKursu()
        {
            if (BlokadaKomunikatow)
            {
                return;
            }

            Controller.Warning("Nie udało pobrać się kursu walutowego. Zweryfikuj czy kurs przelicznikowy jest prawidłowy.");
        }

        /// <summary>
        /// Hard checks run in this order: the modification lock, positions present, the
        /// simplified-invoice limit, NIP formats, the third party, payment account and prepayment,
        /// the currency account, partial payment, and finally the advance amount. The first failure
        /// sets the message and returns false.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            if (BlokadaKomunikatow)
            {
                return true;
            }

            // These lock checks apply only when the NiePozwalajPrzedInwent setting is on.
            if (Settings.ReadBool("Dokumenty", "NiePozwalajPrzedInwent", false))
            {
                string zakonczeniePomoc;
                // The hint appended to each lock message names the setting as it is captioned for
                // the current document kind. Only warehouse sales mention the inventory part.
                if (Faktura.JestSprzedazMagazyn)
                {
                    zakonczeniePomoc = "Aby dokonać zmian w tym dokumencie zmień ustawienie parametru \"Nie pozwalaj na modyfikację dokumentów rozliczonych, wysłanych do KSeF, zafiskalizowanych i sprzed inwentaryzacji\" w Konfiguracji w zakładce \"Dokumenty\".";
                }
                else
                {
                    zakonczeniePomoc = "Aby dokonać zmian w tym dokumencie zmień ustawienie parametru \"Nie pozwalaj na modyfikację dokumentów rozliczonych, wysłanych do KSeF i zafiskalizowanych\" w Konfiguracji w zakładce \"Dokumenty\".";
                }

                // A sales document with any KSeF reference number is treated as already sent.
                if (Dokument.Sprzedaz(this["ID_DOKUMENT"].AsLong) && this["KSEF_REFERENCE_NUMBER"].AsString != "")
                {
                    message = "Nie można zapisać zmian ponieważ dokument został wysłany do KSeF. " + zakonczeniePomoc + " Pamiętaj jednak, że nie spowoduje to zmiany dokumentu w KSeF.";
                    return false;
                }
                if (this["DRUKOWANY"].AsBoolean)
                {
                    message = "Nie można zapisać zmian ponieważ dokument został zafiskalizowany. " + zakonczeniePomoc;
                    return false;
                }
                // Applies only to warehouse sales with PRZELICZANY equal to 1. It looks for a
                // closed inventory dated strictly after the sale date. For example, a sale on 10
                // March against an inventory closed on 31 March blocks the save, while an
                // inventory dated 10 March does not.
                if (Faktura.JestSprzedazMagazyn && this["PRZELICZANY"].AsInt == 1 && Utils.ToInt(DataBase.SimpleSelect("COUNT(*)", "INWENTARYZACJA_NAGLOWEK", "ZAMKNIETA = TRUE AND DATA > " + Utils.ToOADateString(this["DATA_SPRZEDAZY"].AsDateTime), "", "")) > 0)
                {
                    message = "Nie można zapisać zmian ponieważ po wskazanej dacie sprzedaży miała miejsce inwentaryzacja. " + zakonczeniePomoc;
                    return false;
                }
                if (bylRozliczony)
                {
                    message = "Nie można zapisać zmian ponieważ dokument został wcześniej rozliczony. " + zakonczeniePomoc;
                    return false;
                }
            }

            // When browserPozycje is null, the position count is not checked at all.
            if (browserPozycje != null && this.browserPozycje.Count == 0)
            {
                message = "Brak pozycji w dokumencie.";
                return false;
            }

            // Uses the PLN gross total, so a foreign-currency simplified invoice is judged after
            // conversion. A total of exactly 450.00 is still allowed.
            if (Dokument.Uproszczona(this["ID_DOKUMENT"].AsLong) && this["SUMA_BRUTTO_PLN"].AsDecimal > 450)
            {
                message = "Maksymalna wartość brutto faktury uproszczonej to 450,00 zł.";
                return false;
            }

            if (Dokument.DostawaWewnatrzwspolnotowa(this["ID_DOKUMENT"].AsLong) && !Utils.IsNIPUE(this["PLATNIK_NIP"].AsString))
            {
                message = "Wymagany unijny numer NIP w polu \"NIP\".";
                return false;
            }

            // A NIP is checked against the Polish format only when the country is Polska in any
            // letter case, or is empty. An empty NIP passes.
            if (this["PLATNIK_KRAJ"].AsString.ToUpper() == "POLSKA" || this["PLATNIK_KRAJ"].AsString == "")
            {
                if (this["PLATNIK_NIP"].AsString != "" && (Utils.IsNIP(this["PLATNIK_NIP"].AsString) == false))
                {
                    message = "Nieprawidłowy NIP w polu \"NIP\".";
                    return false;
                }
            }

            // The third party's NIP is tested with IsNIPIdWew rather than IsNIP. The tab name in
            // the message comes from the OznaczeniePodmiot3 print setting.
            if (this["PODMIOT3_KRAJ"].AsString.ToUpper() == "POLSKA" || this["PODMIOT3_KRAJ"].AsString == "")
            {
                if (this["PODMIOT3_NIP"].AsString != "" && Utils.IsNIPIdWew(this["PODMIOT3_NIP"].AsString) == false)
                {
                    message = "Nieprawidłowy NIP w polu \"NIP\" na zakładce \"" + Settings.ReadString("Wydruk", "OznaczeniePodmiot3", "") + "\"";
                    return false;
                }
            }

            // A role value of 0 counts as unset, and a role is required only once a third-party
            // name is entered.
            if (this["PODMIOT3_NAZWA"].AsString != "" && this["PODMIOT3_ROLA"].AsInt == 0)
            {
                message = "Pole \"Rola\" w zakładce \"" + Settings.ReadString("Wydruk", "OznaczeniePodmiot3", "") + "\" jest wymagane w przypadku wystąpienia podmiotu trzeciego.";
                return false;
            }

            // The account and prepayment checks apply only to non-warehouse types that carry a
            // payment term.
            if (!Dokument.Magazyn(this["ID_DOKUMENT"].AsLong) && Dokument.JestTerminPlatnosci(this["ID_DOKUMENT"].AsLong))
            {
                // A bank account is required only for an unpaid transfer on a document of a
                // DokumentProgram type. The payment identifier is compared in upper case.
                if (this["PLATNOSC_IDENTYFIKATOR"].AsString.ToUpper() == "PRZELEW" && Dokument.DokumentProgram(this["ID_DOKUMENT"].AsLong))
                {
                    if (this["KONTO"].IsNull && !Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) && this["ZAPLACONO"].AsBoolean == false)
                    {
                        message = "W przypadku nieopłaconej płatności przelewem pole \"" + this["KONTO"].Caption + "\" jest wymagane.";
                        return false;
                    }
                    // For a currency document, either the PLN account or the currency account is
                    // enough.
                    if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) && this["KONTO"].IsNull &&
                        this["KONTO_WALUTOWE"].IsNull && this["ZAPLACONO"].AsBoolean == false)
                    {
                        message = "W przypadku nieopłaconej płatności przelewem pola \"" + this["KONTO"].Caption + "\" lub \"" + this["KONTO_WALUTOWE"].Caption + "\" jest wymagane.";
                        return false;
                    }
                }

                // Any filled KONTO must pass the IBAN check, whatever the payment method.
                if (!this["KONTO"].IsNull && !Utils.IsIBAN(this["KONTO"].AsString))
                {
                    message = "Nieprawidłowy numer rachunku bankowego w polu \"" + this["KONTO"].Caption + "\".";
                    return false;
                }

                if (this["ZAPLACONO"].AsBoolean)
                {
                    // Payments flagged as the initial payment are ignored here. Only later
                    // payments block marking the document as paid in advance.
                    if (DataFunctions.Count("SPLATA", "WPLATA_POCZATKOWA = FALSE AND ID_NAGLOWEK = " + Id.ToString()) > 0)
                    {
                        message = "Tego dokumentu nie można oznaczyć jako opłaconego z góry ponieważ były do niego dodawane spłaty.";
                        return false;
                    }
                }
            }

            // The currency account is IBAN-checked on every currency document, independent of the
            // payment-term branch above.
            if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) && this["KONTO_WALUTOWE"].AsString.Length > 0 && !Utils.IsIBAN(this["KONTO_WALUTOWE"].AsString))
            {
                message = "Nieprawidłowy numer rachunku bankowego w polu \"" + this["KONTO_WALUTOWE"].Caption + "\".";
                return false;
            }

            if (Dokument.JestPlatnoscCzesciowa(this["ID_DOKUMENT"].AsLong))
            {
                // `&&` binds tighter than `||`, so this reads as three alternatives. Any one of
                // them fails the check. First, on a currency document without PLN_NA_WALUTOWYCH,
                // the payment exceeds the gross total. Second, the PLN payment exceeds the PLN
                // gross total. Third, the payment has the opposite sign to the gross total and is
                // not zero. Magnitudes are compared with Math.Abs, so for a gross total of -100 a
                // payment of -120 fails, a payment of 50 fails on sign, and a payment of 0 passes.
                if ((Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) && !this["PLN_NA_WALUTOWYCH"].AsBoolean
                    && Math.Abs(this["WPLATA"].AsDecimal) > Math.Abs(this["SUMA_BRUTTO"].AsDecimal)) ||
                    (Math.Abs(this["WPLATA_PLN"].AsDecimal) > Math.Abs(this["SUMA_BRUTTO_PLN"].AsDecimal)) ||
                    Math.Sign(this["WPLATA"].AsDecimal) != Math.Sign(this["SUMA_BRUTTO"].AsDecimal) && Math.Sign(this["WPLATA"].AsDecimal) != 0)
                {
                    message = "Kwota wpłaty nie może przekraczać sumy dokumentu.";
                    return false;
                }
            }

            // Applies only to advance invoices that are not corrections and do not use the VAT
            // summary (ZESTAWIENIEVAT). The advance is compared with SUMA_BRUTTO_PRZED, not
            // SUMA_BRUTTO.
            if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong) && !Dokument.Korekta(this["ID_DOKUMENT"].AsLong)
                && this["ZESTAWIENIEVAT"].AsBoolean == false && (this["ZALICZKA"].AsDecimal > this["SUMA_BRUTTO_PRZED"].AsDecimal))
            {
                message = "Kwota zaliczki nie może przekraczać sumy dokumentu.";
                return false;
            }

            return true;
        }
        /// <summary>
        /// Asks GeneratorNumeru for the next number, based on this header's id, document type,
        /// issue date and currency. It stores the full number together with its day, month and year
        /// parts. Unnumbered types keep whatever NUMER they already hold.
        /// </summary>
        private void NadajNumer()
        {
            if (!Dokument.Numerowany(this["ID_DOKUMENT"].AsLong))
            {
                return;
            }

            GeneratorNumeru generator = new GeneratorNumeru();

            generator.Generuj(this.Id, this["ID_DOKUMENT"].AsLong, this["DATA_WYSTAWIENIA"].AsDateTime, this["WALUTA_IDENTYFIKATOR"].AsString);

            this["NUMER"].Value = generator.Numer;
            this["NUMER_DZIEN"].Value = generator.Dzien;
            this["NUMER_MIESIAC"].Value = generator.Miesiac;
            this["NUMER_ROK"].Value = generator.Rok;
        }

        /// <summary>
        /// The order of steps matters. Payment fields set early are overridden later for warehouse
        /// types and type 14. The correction rate copies are taken only after the currency is set
        /// up. Numbering runs only after DATA_WYSTAWIENIA and WALUTA_IDENTYFIKATOR, which
        /// NadajNumer reads, have been assigned.
        /// </summary>
        protected override void SetDefault()
        {
            // The type row loaded here supplies the numbering settings, WYLICZANIE, ID_GRUPA,
            // MNOZNIK and PRZELICZANY below. ConditionalValidation also reads it later for the
            // additional-number label.
            dokument = DataBase.TopSelect("*", "DOKUMENT", "ID_DOKUMENT = " + Choice.Id.ToString(), "", "");

            // Outside WinForms, a numbered type with no numbering pattern or calculation mode
            // configured first opens EditorWyborNumeracji. If that editor's Update returns false,
            // creating the document is aborted.
            if (Utils.IsWinForms == false)
            {
                if (Dokument.Numerowany(dokument["ID_DOKUMENT"]))
                {
                    if (Utils.ToString(dokument["NUMERACJA"]).Length == 0 || Utils.ToString(dokument["WYLICZANIE"]).Length == 0)
                    {
                        if (!Controller.Update(new EditorWyborNumeracji(), Choice.Id))
                            Abort("");
                    }
                }
            }

            this["FIRMA_NAZWA"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            this["FIRMA_ADRES"].Value = Settings.ReadString("DaneFirmy", "Adres", "");
            this["FIRMA_NIP"].Value = Settings.ReadString("DaneFirmy", "NIP", "");
            this["FIRMA_REGON"].Value = Settings.ReadString("DaneFirmy", "REGON", "");
            this["FIRMA_KRS"].Value = Settings.ReadString("DaneFirmy", "KRS", "");
            this["FIRMA_KOD"].Value = Settings.ReadString("DaneFirmy", "Kod", "");
            this["FIRMA_MIEJSCOWOSC"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            this["FIRMA_GLN"].Value = Settings.ReadString("DaneFirmy", "GLN", "");
            this["FIRMA_BDO"].Value = Settings.ReadString("DaneFirmy", "BDO", "");
            this["FIRMA_EORI"].Value = Settings.ReadString("DaneFirmy", "EORI", "");
            this["FIRMA_REX"].Value = Settings.ReadString("DaneFirmy", "REX", "");
            this["FIRMA_KAPITAL"].Value = Settings.ReadString("DaneFirmy", "Kapital", "");

            // For internal documents the payer is the company itself, so the payer fields repeat
            // the company data.
            if (Dokument.Wewnetrzny(this["ID_DOKUMENT"].AsLong))
            {
                this["PLATNIK_NAZWA"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
                this["PLATNIK_ADRES"].Value = Settings.ReadString("DaneFirmy", "Adres", "");
                this["PLATNIK_NIP"].Value = Settings.ReadString("DaneFirmy", "NIP", "");
                this["PLATNIK_KOD"].Value = Settings.ReadString("DaneFirmy", "Kod", "");
                this["PLATNIK_MIEJSCOWOSC"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
                this["PLATNIK_GLN"].Value = Settings.ReadString("DaneFirmy", "GLN", "");
            }

            this["DATA_WYSTAWIENIA"].Value = Now;
            this["DATA_SPRZEDAZY"].Value = Now;
            this["DATA_REJESTR"].Value = Now;

            // Fills the place of issue only if it is still empty, using the company's town.
            if (this["MIEJSCE_WYSTAWIENIA"].IsNull && Dokument.DokumentProgram(this["ID_DOKUMENT"].AsLong))
            {
                this["MIEJSCE_WYSTAWIENIA"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            }

            // Advance invoices start as paid, with today as the advance date. That in turn sends
            // them through the paid branch below.
            if (Dokument.Zaliczka(this["ID_DOKUMENT"].AsLong))
            {
                this["DATA_ZALICZKI"].Value = Now;
                this["ZAPLACONO"].Value = true;
            }

            // Paid documents fall due today with 0 days. Otherwise the due date is today plus
            // DNI_TERMIN days, with any value above 1460 reset to 0. For example, 14 days gives a
            // due date two weeks ahead, and 2000 gives a due date of today.
            if (this["ZAPLACONO"].AsBoolean)
            {
                this["DATA_TERMIN"].Value = Now;
                this["DNI_TERMIN"].Value = 0;
            }
            else
            {
                if (this["DNI_TERMIN"].AsInt > 1460)
                {
                    this["DNI_TERMIN"].Value = 0;
                }
                this["DATA_TERMIN"].Value = DateTime.Now.AddDays(this["DNI_TERMIN"].AsInt);
            }

            // Gross-only types force WYLICZANIE 2 and reverse-charge types force 1. Every other
            // type takes the calculation mode from its type row.
            if (Dokument.TylkoCenyBrutto(this["ID_DOKUMENT"].AsLong))
            {
                this["WYLICZANIE"].Value = 2;
            }
            else if (Dokument.OdwrotneObciazenie(this["ID_DOKUMENT"].AsLong))
            {
                this["WYLICZANIE"].Value = 1;
            }
            else
                this["WYLICZANIE"].Value = dokument["WYLICZANIE"];

            this["ID_GRUPA"].Value = dokument["ID_GRUPA"];
            // These settings are stored as integers, and only the value -1 turns the option on.
            // Any other value, including 1, leaves it off.
            this["RABAT_OD_WARTOSCI"].Value = (Settings.ReadInt("Dokumenty", "RabatOdWartosci", 0) == -1);
            this["ZESTAWIENIEVAT"].Value = (Settings.ReadInt("Dokumenty", "ZestawieniePozycja", 0) == -1);
            this["ROZLICZONY"].Value = false;
            this["PLATNIK_RABAT"].Value = 0;
            this["PLATNIK_CENA"].Value = 0;
            this["SUMA_NETTO"].Value = 0;
            this["SUMA_VAT"].Value = 0;
            this["SUMA_BRUTTO"].Value = 0;
            this["SUMA_NETTO_PLN"].Value = 0;
            this["SUMA_VAT_PLN"].Value = 0;
            this["SUMA_BRUTTO_PLN"].Value = 0;
            this["DO_ZAPLATY"].Value = 0;
            this["DO_ZAPLATY_PLN"].Value = 0;
            this["POTRACENIA"].Value = 0;

            // PLN_NA_WALUTOWYCH keeps the last saved user setting only on types converted to PLN.
            // Every other type gets false.
            if (Dokument.PrzeliczanyNaZlotowki(this["ID_DOKUMENT"].AsLong))
            {
                this["PLN_NA_WALUTOWYCH"].Value = Settings.ReadBool("EditorDokument", "PLN_NA_WALUTOWYCH", false);
            }
            else
            {
                this["PLN_NA_WALUTOWYCH"].Value = false;
            }

            // Non-currency documents get PLN with a rate and multiplier of 1.
            if (!Dokument.Walutowy(this["ID_DOKUMENT"].AsLong))
            {
                this["WALUTA_SYMBOL"].Value = "zł";
                this["WALUTA_IDENTYFIKATOR"].Value = "PLN";
                this["WALUTA_KURS"].Value = 1.0;
                this["WALUTA_PRZELICZNIK"].Value = 1.0;
            }
            else
            {
                // Currency documents take their rate date from Utils.BeforeWorkingDay applied to
                // today. The currency defaults to the last saved setting, falling back to EUR.
                // Bank details are read under keys suffixed with that currency, for example
                // KONTO_WALUTOWE.EUR.
                this["WALUTA_DATA"].Value = Utils.BeforeWorkingDay(DateTime.Now);

                this["WALUTA_IDENTYFIKATOR"].Value = Settings.ReadString("EditorDokument", "WALUTA_IDENTYFIKATOR", "EUR");
                this["KONTO_WALUTOWE"].Value = Settings.ReadString("EditorDokument", "KONTO_WALUTOWE." + this["WALUTA_IDENTYFIKATOR"].AsString, "");
                this["BANK_WALUTOWE"].Value = Settings.ReadString("EditorDokument", "BANK_WALUTOWE." + this["WALUTA_IDENTYFIKATOR"].AsString, "");
                this["SWIFT_WALUTOWE"].Value = Settings.ReadString("EditorDokument", "SWIFT_WALUTOWE." + this["WALUTA_IDENTYFIKATOR"].AsString, "");
                // Runs the editor's change handling for the currency field as if the user had
                // changed it, because setting Value directly above does not do so here.
                ValueChanged(this["WALUTA_IDENTYFIKATOR"]);
            }
            // Warehouse types and type 14 carry no payment data. This overrides the ZAPLACONO and
            // due-date values set earlier.
            if (Dokument.Magazyn(this["ID_DOKUMENT"].AsLong) || this["ID_DOKUMENT"].AsLong == 14)
            {
                this["ZAPLACONO"].Value = false;
                this["ROZLICZONY"].Value = false;
                this["DATA_TERMIN"].Clear();
                this["DNI_TERMIN"].Clear();
                this["PLATNOSC_IDENTYFIKATOR"].Value = "";
            }

            // The correction-side rate fields start as copies of the original rate values, so both
            // sides match until one is changed.
            this["WALUTA_DATA_KOREKTA"].Value = this["WALUTA_DATA"].Value;
            this["WALUTA_TABELA_KOREKTA"].Value = this["WALUTA_TABELA"].Value;
            this["WALUTA_KURS_KOREKTA"].Value = this["WALUTA_KURS"].Value;
            this["WALUTA_PRZELICZNIK_KOREKTA"].Value = this["WALUTA_PRZELICZNIK"].Value;

            // nie wyzwalaj niepotrzebnie eventu zmiany etykiety i prefiksu w EditorPozycja
            this.LockNotify();

            NadajNumer();
            // Must follow NadajNumer so that change notifications resume for the fields set
            // afterwards.
            this.UnlockNotify();

            this["MNOZNIK"].Value = dokument["MNOZNIK"];
            this["PRZELICZANY"].Value = dokument["PRZELICZANY"];

            // For sales, the account, bank and SWIFT are first read from settings under the prefix
            // returned by PrefixKonto. If neither a PLN nor a currency account results, the
            // company's first account is used.
            if (Dokument.Sprzedaz(this["ID_DOKUMENT"].AsLong))
            {
                this["KONTO"].Value = Settings.ReadString(PrefixKonto(), "KONTO", "");
                this["BANK"].Value = Settings.ReadString(PrefixKonto(), "BANK", "");
                this["SWIFT"].Value = Settings.ReadString(PrefixKonto(), "SWIFT", "");

                if (this["KONTO"].AsString == "" && this["KONTO_WALUTOWE"].AsString == "")
                {
                    this["KONTO"].Value = Settings.ReadString("DaneFirmy", "Konto1", "");
                    this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank1", "");
                    this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT1", "");
                }
                else
                {
                    // Otherwise the bank name and SWIFT are taken from whichever of the company
                    // accounts 1 to 4 matches KONTO by digits only. For example, "PL 12 3456"
                    // matches "12-3456". If several slots match, the last one wins.
                    for (int konto = 1; konto <= 4; konto++)
                    {
                        if (Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "Konto" + konto.ToString(), "")) == Utils.OnlyNumbers(this["KONTO"].Value))
                        {
                            this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank" + konto.ToString(), "");
                            this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT" + konto.ToString(), "");
                        }
                    }
                }
            }

            // Purchase documents hold the supplier's account, so the company's account data is
            // cleared.
            if (Dokument.Zakup(this["ID_DOKUMENT"].AsLong))
            {
                this["KONTO"].Clear();
                this["BANK"].Clear();
                this["SWIFT"].Clear();
            }

            if (Dokument.JestSplitPayment(this["ID_DOKUMENT"].AsLong))
            {
                this["SPLIT_PAYMENT"].Value = Settings.ReadBool("Dokumenty", "DomyslneSplitPayment", false);
            }

            if (Dokument.DokumentProgram(this["ID_DOKUMENT"].AsLong))
            {
                this["UWAGI"].Value = Settings.ReadString("Dokumenty", "Uwagi", "");
            }

            // The issuing person is filled in only when more than one user exists and the current
            // user has a name other than Administrator.
            if (UserContext.Count > 1 && !string.IsNullOrEmpty(UserContext.Name) && UserContext.Name != "Administrator")
            {
                this["OSOBA_WYSTAWIAJACA"].Value = UserContext.Name;
            }
        }

        /// <summary>
        /// Views that list positions pass a POZYCJA id, so it is first translated to that
        /// position's ID_NAGLOWEK before the header is opened. Any other view passes the header id
        /// unchanged.
        /// </summary>
        public override void Update(long identity)
        {
            if (OwnerView is BrowserZestawieniePozycji)
            {
                base.Update(Utils.ToLong(DataBase.SimpleSelect("ID_NAGLOWEK", "POZYCJA", string.Format("ID_POZYCJA = {0}", identity), "", "")));
            }
            else
                if (OwnerView is BrowserKartotekiDokumenty)
            {
                base.Update(Utils.ToLong(DataBase.SimpleSelect("ID_NAGLOWEK", "POZYCJA", string.Format("ID_POZYCJA = {0}", identity), "", "")));
            }
            else
            {
                base.Update(identity);
            }
        }
    }
}
