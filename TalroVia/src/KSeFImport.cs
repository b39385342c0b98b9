/*
 * Imports invoices from the Polish KSeF e-invoicing service into the local database.
 * ImportDanePodstawowe takes a JSON array of invoice summaries and writes one KSEF_NAGLOWEK row
 * per element inside a single transaction. Import takes the XML text of one invoice and routes it
 * by schema marker to ImportFA1 or ImportFA2. Each of those fills a NAGLOWEK header with company
 * data from settings plus counterparty, type, payment and total fields from the XML, posts it,
 * then writes POZYCJA rows and up to four ZESTAWIENIE_VAT rows against the header's ID_NAGLOWEK.
 * For corrections they finally read the stored positions back and add split totals to the header.
 * Rows are located through InsertUpdateIfExists with a where clause on the KSeF number, line
 * number or rate identifier.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Data;
using System.Text.Json.Nodes;

namespace TalroVia
{
    /// <summary>
    /// Holds no fields; every method works only on its arguments, the settings store and the
    /// database, and each import builds its own parser and price calculator.
    /// </summary>
    public class KSeFImport
    {
        public KSeFImport() { }

        #region Pomocnicze
        /// <summary>
        /// Turns an annotation flag into a boxed bool: true only when the value's text is exactly
        /// "1", so "2", empty text or anything else gives false; a null value throws on ToString.
        /// </summary>
        private object Adnotacja(object wartosc)
        {
            if (wartosc.ToString() == "1") return true;
            return false;
        }
        /// <summary>
        /// Joins street, house number and flat number into one line, adding the house number after
        /// a space and the flat after " / ", each only when its text is non-empty; for example
        /// Polna, 5, 12 gives "Polna 5 / 12", and Polna, 5 with an empty flat gives "Polna 5".
        /// </summary>
        private string Adres(object ulica, object nrDomu, object nrLokalu)
        {
            string adres = ulica.ToString();
            if (nrDomu.ToString().Length > 0) adres += $" {nrDomu}";
            if (nrLokalu.ToString().Length > 0) adres += $" / {nrLokalu}";
            return adres;
        }
        /// <summary>
        /// Looks for a postal code shaped as two digits, a hyphen and three digits in a free-text
        /// address line. On success kod holds those six characters and miejscowosc the rest of the
        /// line with the code removed and trimmed, so "00-950 Warszawa" gives "00-950" and
        /// "Warszawa"; on failure both outputs are empty and false is returned.
        /// </summary>
        private bool ZnajdzKodMiejscowosc(string linia, out string kod, out string miejscowosc)
        {
            int i = 0;
            kod = "";
            miejscowosc = "";
            // Start positions run from 0 to Length - 7, so every index up to i + 5 stays inside
            // the string and a code must be followed by at least one more character; a line
            // shorter than seven characters never matches.
            for (; i < linia.Length - 6; i++)
            {
                if ((linia[i] >= '0') && (linia[i] <= '9') && (linia[i + 1] >= '0') && (linia[i + 1] <= '9') && (linia[i + 2] == '-') && (linia[i + 3] >= '0') && (linia[i + 3] <= '9') && (linia[i + 4] >= '0') && (linia[i + 4] <= '9') && (linia[i + 5] >= '0') && (linia[i + 5] <= '9'))
                {
                    // Znaleziono kod
                    kod = linia.Substring(i, 6);
                    // Replace removes every occurrence of the code text in the line, not only the
                    // one found at position i.
                    miejscowosc = linia.Replace(kod, "");
                    miejscowosc = miejscowosc.Trim();
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region Dokument
        /// <summary>
        /// Writes one VAT summary row for a header and one rate bucket, located by header id plus
        /// rate identifier, so a second call for the same rate writes to that same row. RODZAJ is
        /// always 1 and gross in PLN is net plus VAT, for example net 100 and VAT 23 give 123.
        /// </summary>
        private void DodajZestawienieVAT(object idNaglowek, decimal stawka, string identyfikator, object netto, object vat, object vatWaluta)
        {
            decimal decNetto = Utils.ToDecimal(netto);
            decimal decVat = Utils.ToDecimal(vat);
            decimal decVatWaluta = Utils.ToDecimal(vatWaluta);
            // A bucket whose net, VAT and currency VAT are all zero writes nothing, so an invoice
            // only gets rows for the rates it uses.
            if ((decNetto == 0) && (decVat == 0) && (decVatWaluta == 0)) return;
            DataBase.Post(DataFunctions.InsertUpdateIfExists("ZESTAWIENIE_VAT", $"ID_NAGLOWEK = {Utils.ToLong(idNaglowek)} AND VAT_IDENTYFIKATOR = '{identyfikator}'", (zestawienieVAT) =>
            {
                zestawienieVAT["ID_NAGLOWEK"] = idNaglowek;
                zestawienieVAT["RODZAJ"] = 1;
                zestawienieVAT["VAT_STAWKA"] = stawka;
                zestawienieVAT["VAT_IDENTYFIKATOR"] = identyfikator;
                zestawienieVAT["WARTOSC_NETTO_PLN"] = decNetto;
                zestawienieVAT["WARTOSC_VAT_PLN"] = decVat;
                zestawienieVAT["WARTOSC_BRUTTO_PLN"] = decNetto + decVat;
                // When a currency VAT amount is present, the currency columns hold only that VAT
                // with net and gross set to 0; otherwise they copy the PLN net, VAT and gross.
                if (decVatWaluta != 0)
                {
                    zestawienieVAT["WARTOSC_NETTO"] = 0;
                    zestawienieVAT["WARTOSC_VAT"] = decVatWaluta;
                    zestawienieVAT["WARTOSC_BRUTTO"] = 0;
                }
                else
                {
                    zestawienieVAT["WARTOSC_NETTO"] = zestawienieVAT["WARTOSC_NETTO_PLN"];
                    zestawienieVAT["WARTOSC_VAT"] = zestawienieVAT["WARTOSC_VAT_PLN"];
                    zestawienieVAT["WARTOSC_BRUTTO"] = zestawienieVAT["WARTOSC_BRUTTO_PLN"];
                }
            }));
        }
        /// <summary>
        /// Maps the P_12 rate code to the identifier text stored on positions: the numeric codes
        /// get a percent sign, zw, oo and np become "zw.", "o.o." and "np.", and any other code,
        /// including empty text, yields an empty string.
        /// </summary>
        private string VATIdentyfikator(object vat)
        {
            string stawka = vat.ToString();
            if (stawka == "23") return "23%";
            if (stawka == "22") return "22%";
            if (stawka == "8") return "8%";
            if (stawka == "7") return "7%";
            if (stawka == "5") return "5%";
            if (stawka == "4") return "4%";
            if (stawka == "3") return "3%";
            if (stawka == "0") return "0%";
            if (stawka == "zw") return "zw.";
            if (stawka == "oo") return "o.o.";
            if (stawka == "np") return "np.";
            return "";
        }
        /// <summary>
        /// Numeric counterpart of VATIdentyfikator: the seven listed percentages return their
        /// number, while "0", "zw", "oo", "np" and any unknown code all return 0, so only the
        /// identifier text tells those apart.
        /// </summary>
        private decimal VATStawka(object vat)
        {
            string stawka = vat.ToString();
            if (stawka == "23") return 23;
            if (stawka == "22") return 22;
            if (stawka == "8") return 8;
            if (stawka == "7") return 7;
            if (stawka == "5") return 5;
            if (stawka == "4") return 4;
            if (stawka == "3") return 3;
            return 0;
        }
        #endregion

        /// <summary>
        /// Stores the summary data of a list of KSeF invoices, one KSEF_NAGLOWEK row per element,
        /// located by ksefReferenceNumber. A missing property makes ToString throw on null, which
        /// leaves the loop before Commit is reached.
        /// </summary>
        public void ImportDanePodstawowe(JsonArray dokumenty)
        {
            // One transaction covers the whole array, and the single Commit after the loop is what
            // completes it.
            DataBase.BeginTransaction();
            foreach (JsonNode dokument in dokumenty)
            {
                DataBase.Post(DataFunctions.InsertUpdateIfExists("KSEF_NAGLOWEK", DataFunctions.WhereEquals("NUMER_KSEF", dokument["ksefReferenceNumber"].ToString()), (naglowek) =>
                {
                    naglowek["NUMER_KSEF"] = dokument["ksefReferenceNumber"].ToString();
                    naglowek["NUMER"] = dokument["invoiceReferenceNumber"].ToString();
                    naglowek["DATA_WYSTAWIENIA"] = dokument["invoicingDate"].GetValue<DateTime>();
                    // The issuer identifier is compared as exact text with the NIP from settings,
                    // without the digit-only comparison the XML imports use. On a match the
                    // counterparty is the recipient and TYP is 1; otherwise the counterparty is
                    // the issuer and TYP is 2.
                    if (dokument["subjectBy"]["issuedByIdentifier"]["identifier"].ToString() == Settings.ReadString("DaneFirmy", "NIP", ""))
                    {
                        // Podmiot 1 jest naszą firmą...
                        if (dokument["subjectTo"]["issuedToIdentifier"]["identifier"] != null) naglowek["KONTRAHENT_NIP"] = dokument["subjectTo"]["issuedToIdentifier"]["identifier"].ToString();
                        naglowek["KONTRAHENT_NAZWA"] = dokument["subjectTo"]["issuedToName"]["fullName"].ToString();
                        naglowek["TYP"] = 1;
                    }
                    else
                    {
                        // An issuer without an identifier leaves KONTRAHENT_NIP unwritten; the
                        // recipient branch above follows the same rule.
                        if (dokument["subjectBy"]["issuedByIdentifier"]["identifier"] != null) naglowek["KONTRAHENT_NIP"] = dokument["subjectBy"]["issuedByIdentifier"]["identifier"].ToString();
                        naglowek["KONTRAHENT_NAZWA"] = dokument["subjectBy"]["issuedByName"]["fullName"].ToString();
                        naglowek["TYP"] = 2;
                    }
                    // Amounts are read as text and converted with Utils.ToDecimal, while currency
                    // and invoice type are stored as the strings from the summary.
                    naglowek["WARTOSC_NETTO"] = Utils.ToDecimal(dokument["net"].ToString());
                    naglowek["WARTOSC_VAT"] = Utils.ToDecimal(dokument["vat"].ToString());
                    naglowek["WARTOSC_BRUTTO"] = Utils.ToDecimal(dokument["gross"].ToString());
                    naglowek["WALUTA_IDENTYFIKATOR"] = dokument["currency"].ToString();
                    naglowek["RODZAJ"] = dokument["invoiceType"].ToString();
                }));
            }
            DataBase.Commit();
        }

        #region FA(1)
        /// <summary>
        /// Imports one invoice in the FA (1) schema. The header is filled inside the
        /// InsertUpdateIfExists callback, located by KSeF reference number, then posted; positions
        /// and VAT buckets follow against its ID_NAGLOWEK, and for corrections the header is edited
        /// and posted again with totals built from the stored positions. Every header gets
        /// STATUS_KSEF 200 and WYSLANY_DO_KSEF true.
        /// </summary>
        private void ImportFA1(string dane, string KSeFReferenceNumber)
        {
            // Document sign seen from our company: -1 when our NIP is Podmiot1's, 1 when it is
            // only Podmiot2's, and -1 if neither matches. It is set inside the header callback and
            // read later by the position loop, so the callback has to run first.
            int mnoznik = -1;

            // The parser is used as a cursor: GetNextPart selects a named element, the field reads
            // after it belong to that element, and Reset comes before reading unrelated fields, so
            // the order of these calls through the method matters.
            XMLParser parser = new XMLParser(dane);

            // The returned row is kept as naglowek: the callback fills it, and the code below
            // posts it, reads its ID_NAGLOWEK and edits it again for corrections.
            DataRow naglowek = DataFunctions.InsertUpdateIfExists("NAGLOWEK", DataFunctions.WhereEquals("KSEF_REFERENCE_NUMBER", KSeFReferenceNumber), (naglowek) =>
            {
                naglowek["KSEF_REFERENCE_NUMBER"] = KSeFReferenceNumber;
                naglowek["STATUS_KSEF"] = 200;
                naglowek["WYSLANY_DO_KSEF"] = true;
                // Our own company details come from the DaneFirmy settings section and are copied
                // onto the header at import time, not read from the XML.
                naglowek["FIRMA_NAZWA"] = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
                naglowek["FIRMA_ADRES"] = Settings.ReadString("DaneFirmy", "Adres", "");
                naglowek["FIRMA_NIP"] = Settings.ReadString("DaneFirmy", "NIP", "");
                naglowek["FIRMA_REGON"] = Settings.ReadString("DaneFirmy", "REGON", "");
                naglowek["FIRMA_KRS"] = Settings.ReadString("DaneFirmy", "KRS", "");
                naglowek["FIRMA_KOD"] = Settings.ReadString("DaneFirmy", "Kod", "");
                naglowek["FIRMA_MIEJSCOWOSC"] = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
                naglowek["FIRMA_BDO"] = Settings.ReadString("DaneFirmy", "BDO", "");
                naglowek["FIRMA_EORI"] = Settings.ReadString("DaneFirmy", "EORI", "");
                naglowek["FIRMA_REX"] = Settings.ReadString("DaneFirmy", "REX", "");
                naglowek["FIRMA_KAPITAL"] = Settings.ReadString("DaneFirmy", "Kapital", "");
                // Both lookups run, Podmiot1 first and then Podmiot2, and each compares
                // Utils.OnlyNumbers of that party's NIP with that of ours; when a part is not
                // found, && skips the NIP comparison and the flag is false.
                bool nasFirma = (parser.GetNextPart("Podmiot1")) && (Utils.OnlyNumbers(parser["NIP"]) == Utils.OnlyNumbers(naglowek["FIRMA_NIP"]));
                bool nieNasFirma = (parser.GetNextPart("Podmiot2")) && (Utils.OnlyNumbers(parser["NIP"]) == Utils.OnlyNumbers(naglowek["FIRMA_NIP"]));
                if (nasFirma || nieNasFirma)
                {
                    // When we are Podmiot1 the counterparty is Podmiot2 and mnoznik stays -1; when
                    // we are only Podmiot2 the counterparty is Podmiot1 and mnoznik becomes 1.
                    if (nasFirma)
                    {
                        parser.GetNextPart("Podmiot2");
                        mnoznik = -1;
                    }
                    else
                    {
                        parser.GetNextPart("Podmiot1");
                        mnoznik = 1;
                    }
                    // When BrakID converts to true, PLATNIK_NIP is left unwritten and the name is
                    // built from first name and surname; otherwise NIP and full name are copied.
                    if (!Utils.ToBool(parser["BrakID"]))
                    {
                        naglowek["PLATNIK_NIP"] = parser["NIP"];
                        naglowek["PLATNIK_NAZWA"] = parser["PelnaNazwa"];
                    }
                    else
                    {
                        naglowek["PLATNIK_NAZWA"] = $"{parser["ImiePierwsze"]} {parser["Nazwisko"]}";
                    }
                    naglowek["PLATNIK_ADRES"] = Adres(parser["Ulica"], parser["NrDomu"], parser["NrLokalu"]);
                    naglowek["PLATNIK_KOD"] = parser["KodPocztowy"];
                    naglowek["PLATNIK_MIEJSCOWOSC"] = parser["Miejscowosc"];
                    naglowek["PLATNIK_KRAJ"] = parser["KodKraju"];
                    naglowek["ADRESAT_EMAIL"] = parser["Email"];
                }
                // Reset before reading invoice-level fields that sit outside the party sections.
                parser.Reset();
                // A KOR invoice gets document id 3 and the reversed sign, so a correction we
                // issued (mnoznik -1) gets header MNOZNIK 1; VAT and any other type get id 2 and
                // keep mnoznik.
                if (parser["RodzajFaktury"].ToString() == "VAT")
                {
                    naglowek["ID_DOKUMENT"] = 2;
                    naglowek["MNOZNIK"] = mnoznik;
                }
                else if (parser["RodzajFaktury"].ToString() == "KOR")
                {
                    naglowek["ID_DOKUMENT"] = 3;
                    naglowek["MNOZNIK"] = -mnoznik;
                }
                else
                {
                    naglowek["ID_DOKUMENT"] = 2;
                    naglowek["MNOZNIK"] = mnoznik;
                }
                naglowek["WALUTA_IDENTYFIKATOR"] = parser["KodWaluty"];
                naglowek["WALUTA_SYMBOL"] = Waluta.SymbolWaluty(parser["KodWaluty"].ToString());
                // The exchange rate is fixed at 1 and the PLN columns below copy the currency
                // amounts, so currency and PLN totals are stored equal.
                naglowek["WALUTA_KURS"] = 1;
                naglowek["DATA_WYSTAWIENIA"] = parser["P_1"];
                naglowek["MIEJSCE_WYSTAWIENIA"] = parser["P_1M"];
                naglowek["NUMER"] = parser["P_2"];
                naglowek["RABAT_OD_WARTOSCI"] = true;
                naglowek["DATA_SPRZEDAZY"] = parser["P_6"];
                naglowek["SPLIT_PAYMENT"] = Adnotacja(parser["P_18A"]);
                naglowek["POWOD_KOREKTY"] = parser["PrzyczynaKorekty"];
                // Correction data is optional; when DaneFaKorygowanej is present, both the
                // correction date and the correction sale date take the corrected invoice's issue
                // date.
                if (parser.GetNextPart("DaneFaKorygowanej"))
                {
                    naglowek["DATA_KOREKTY"] = parser["DataWystFaKorygowanej"];
                    naglowek["DATA_SPRZEDAZY_KOREKTY"] = parser["DataWystFaKorygowanej"];
                    naglowek["NUMER_KOREKTY"] = parser["NrFaKorygowanej"];
                }
                parser.Reset();
                // FA (1) header totals come from the two row-value totals and from the sum of the
                // four VAT amounts P_14_1 to P_14_4.
                naglowek["SUMA_NETTO"] = Utils.ToDecimal(parser["WartoscWierszyFaktury1"]);
                naglowek["SUMA_NETTO_PLN"] = Utils.ToDecimal(parser["WartoscWierszyFaktury1"]);
                naglowek["SUMA_BRUTTO"] = Utils.ToDecimal(parser["WartoscWierszyFaktury2"]);
                naglowek["SUMA_BRUTTO_PLN"] = Utils.ToDecimal(parser["WartoscWierszyFaktury2"]);
                naglowek["SUMA_VAT"] = Utils.ToDecimal(parser["P_14_1"]) + Utils.ToDecimal(parser["P_14_2"]) + Utils.ToDecimal(parser["P_14_3"]) + Utils.ToDecimal(parser["P_14_4"]);
                naglowek["SUMA_VAT_PLN"] = Utils.ToDecimal(parser["P_14_1"]) + Utils.ToDecimal(parser["P_14_2"]) + Utils.ToDecimal(parser["P_14_3"]) + Utils.ToDecimal(parser["P_14_4"]);
                // When only one of net and gross is non-zero the other is derived and WYLICZANIE
                // records which was given: gross 123 with VAT 23 gives net 100 and WYLICZANIE 2,
                // net 100 with VAT 23 gives gross 123 and WYLICZANIE 1. When both or neither are
                // non-zero nothing is derived and WYLICZANIE is not written.
                if ((Utils.ToDecimal(naglowek["SUMA_NETTO"]) == 0) && (Utils.ToDecimal(naglowek["SUMA_BRUTTO"]) != 0))
                {
                    naglowek["SUMA_NETTO"] = Utils.ToDecimal(naglowek["SUMA_BRUTTO"]) - Utils.ToDecimal(naglowek["SUMA_VAT"]);
                    naglowek["SUMA_NETTO_PLN"] = Utils.ToDecimal(naglowek["SUMA_BRUTTO_PLN"]) - Utils.ToDecimal(naglowek["SUMA_VAT_PLN"]);
                    naglowek["WYLICZANIE"] = 2;
                }
                else if ((Utils.ToDecimal(naglowek["SUMA_NETTO"]) != 0) && (Utils.ToDecimal(naglowek["SUMA_BRUTTO"]) == 0))
                {
                    naglowek["SUMA_BRUTTO"] = Utils.ToDecimal(naglowek["SUMA_NETTO"]) + Utils.ToDecimal(naglowek["SUMA_VAT"]);
                    naglowek["SUMA_BRUTTO_PLN"] = Utils.ToDecimal(naglowek["SUMA_NETTO_PLN"]) + Utils.ToDecimal(naglowek["SUMA_VAT_PLN"]);
                    naglowek["WYLICZANIE"] = 1;
                }
                parser.Reset();
                naglowek["ZAPLACONO"] = Utils.ToBool(parser["Zaplacono"]);
                naglowek["DATA_ROZLICZENIA"] = Utils.ToDateTime(parser["DataZaplaty"]);
                bool zaplacono = Utils.ToBool(naglowek["ZAPLACONO"]);
                parser.Reset();
                // An explicit DoZaplaty amount wins; otherwise the amount due copies the header
                // gross total, so this step has to stay after the totals are derived above.
                if (parser["DoZaplaty"] != "")
                {
                    naglowek["DO_ZAPLATY"] = Utils.ToDecimal(parser["DoZaplaty"]);
                    naglowek["DO_ZAPLATY_PLN"] = Utils.ToDecimal(parser["DoZaplaty"]);
                }
                else
                {
                    naglowek["DO_ZAPLATY"] = naglowek["SUMA_BRUTTO"];
                    naglowek["DO_ZAPLATY_PLN"] = naglowek["SUMA_BRUTTO_PLN"];
                }
                // A free-text payment description takes precedence over the numeric form; form
                // codes outside 1 to 7 write nothing, leaving PLATNOSC_IDENTYFIKATOR as it was.
                if (Utils.ToBool(parser["PlatnoscInna"])) naglowek["PLATNOSC_IDENTYFIKATOR"] = parser["OpisPlatnosci"];
                else
                {
                    switch (Utils.ToInt(parser["FormaPlatnosci"]))
                    {
                        // 1 - gotówka, 2 - karta, 3 - bon, 4 - czek, 5 - kredyt, 6 - przelew, 7 - mobilna
                        case 1:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Gotówka";
                            break;
                        case 2:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Karta";
                            break;
                        case 3:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Bon";
                            break;
                        case 4:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Czek";
                            break;
                        case 5:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Kredyt";
                            break;
                        case 6:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Przelew";
                            break;
                        case 7:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Mobilna";
                            break;
                    }
                }
                // FA (1) reads the account number from NrRBPL, while FA (2) reads NrRB.
                if (parser.GetNextPart("RachunekBankowy"))
                {
                    naglowek["KONTO"] = parser["NrRBPL"];
                    naglowek["SWIFT"] = parser["SWIFT"];
                }
                parser.Reset();
                parser.Reset();
                naglowek["UWAGI"] = parser["StopkaFaktury"];
            });
            parser.Reset();

            // One price calculator is shared by all positions of this invoice.
            KalkulatorCen kalkulatorCen = new KalkulatorCen();

            // The header is posted before the positions, because each position stores
            // naglowek["ID_NAGLOWEK"] and is located by it.
            DataBase.Post(naglowek);
            // Each FaWiersz element becomes one POZYCJA row located by its NrWierszaFa line number
            // and the header id.
            while (parser.GetNextPart("FaWiersz"))
            {
                DataBase.Post(DataFunctions.InsertUpdateIfExists("POZYCJA", $"LP = {Utils.ToInt(parser["NrWierszaFa"])} AND ID_NAGLOWEK = {Utils.ToLong(naglowek["ID_NAGLOWEK"])}", (pozycja) =>
                {
                    pozycja["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
                    pozycja["LP"] = parser["NrWierszaFa"];
                    // Each position starts with the document-level mnoznik rather than the header
                    // MNOZNIK, so on a correction it has the opposite sign to the header until a
                    // negative price flips it.
                    pozycja["MNOZNIK"] = mnoznik;
                    pozycja["NAZWA"] = parser["P_7"];
                    pozycja["PKWIU"] = parser["PKWiU"];
                    pozycja["JM_IDENTYFIKATOR"] = parser["P_8A"];
                    pozycja["VAT_IDENTYFIKATOR"] = VATIdentyfikator(parser["P_12"]);
                    pozycja["VAT_STAWKA"] = VATStawka(parser["P_12"]);
                    pozycja["ILOSC"] = Utils.ToDecimal(parser["P_8B"]);
                    pozycja["RABAT"] = Utils.ToDecimal(parser["P_10"]);
                    pozycja["ROZNICOWA"] = false;
                    // Lines priced net (P_9A) derive gross from net, lines priced gross (P_9B)
                    // derive net from gross, and a line with neither leaves its prices and values
                    // unwritten.
                    if (parser["P_9A"] != null)
                    {
                        decimal cenaNetto = Utils.ToDecimal(parser["P_9A"]);
                        decimal wartoscNetto = Utils.ToDecimal(parser["P_11"]);
                        // On a correction a negative unit price is stored positive and both the
                        // position sign and the line value are flipped: P_9A -10 and P_11 -20 with
                        // mnoznik -1 give CENA 10, MNOZNIK 1 and value 20. A non-negative price is
                        // kept as is and the line gets ROZNICOWA true.
                        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                        {
                            if (cenaNetto < 0)
                            {
                                pozycja["CENA"] = -cenaNetto;
                                pozycja["MNOZNIK"] = -Utils.ToInt(pozycja["MNOZNIK"]);
                                wartoscNetto = -wartoscNetto;
                            }
                            else
                            {
                                pozycja["CENA"] = cenaNetto;
                                pozycja["ROZNICOWA"] = true;
                            }
                        }
                        else
                        {
                            pozycja["CENA"] = cenaNetto;
                        }
                        // Unit gross is computed with the price precision
                        // IloscMiejscCena.LiczbaMiejsc, while line VAT and gross are computed from
                        // the line net value with 2 as the places argument, not taken from the
                        // XML.
                        pozycja["CENA_BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(pozycja["CENA"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), IloscMiejscCena.LiczbaMiejsc);
                        pozycja["WARTOSC_NETTO"] = wartoscNetto;
                        pozycja["WARTOSC_VAT"] = kalkulatorCen.ObliczVATOdNetto(Utils.ToDecimal(pozycja["WARTOSC_NETTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                        pozycja["WARTOSC_BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(pozycja["WARTOSC_NETTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                    }
                    else if (parser["P_9B"] != null)
                    {
                        decimal cenaBrutto = Utils.ToDecimal(parser["P_9B"]);
                        decimal wartoscBrutto = Utils.ToDecimal(parser["P_11A"]);
                        // Same correction rule as the net branch, applied to the gross price P_9B
                        // and gross value P_11A; unit net, line VAT and line net are then derived
                        // from them.
                        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                        {
                            if (cenaBrutto < 0)
                            {
                                pozycja["CENA_BRUTTO"] = -cenaBrutto;
                                pozycja["MNOZNIK"] = -Utils.ToInt(pozycja["MNOZNIK"]);
                                wartoscBrutto = -wartoscBrutto;
                            }
                            else
                            {
                                pozycja["CENA_BRUTTO"] = cenaBrutto;
                                pozycja["ROZNICOWA"] = true;
                            }
                        }
                        else
                        {
                            pozycja["CENA_BRUTTO"] = cenaBrutto;
                        }
                        pozycja["CENA"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(pozycja["CENA_BRUTTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), IloscMiejscCena.LiczbaMiejsc);
                        pozycja["WARTOSC_BRUTTO"] = wartoscBrutto;
                        pozycja["WARTOSC_VAT"] = kalkulatorCen.ObliczVATOdBrutto(Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                        pozycja["WARTOSC_NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                    }
                    pozycja["GTU"] = Utils.ToInt(parser["GTU"]);
                }));
            }
            parser.Reset();
            // Only the 23, 8, 5 and 4 percent buckets are written, each from P_13_n net, P_14_n
            // VAT and P_14_nW currency VAT; positions with other rate codes get no summary row
            // here.
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 23, "23%", parser["P_13_1"], parser["P_14_1"], parser["P_14_1W"]);
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 8, "8%", parser["P_13_2"], parser["P_14_2"], parser["P_14_2W"]);
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 5, "5%", parser["P_13_3"], parser["P_14_3"], parser["P_14_3W"]);
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 4, "4%", parser["P_13_4"], parser["P_14_4"], parser["P_14_4W"]);

            // Jeżeli to korekta to muszę obliczyć dane dotyczące korygowanego dokumentu
            if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
            {
                // Running totals for a correction: positions whose MNOZNIK equals the header
                // MNOZNIK add to the ROZNICA_* columns, all other positions to the PRZED_*
                // columns.
                decimal netto = 0;
                decimal vat = 0;
                decimal brutto = 0;
                decimal nettoPLN = 0;
                decimal vatPLN = 0;
                decimal bruttoPLN = 0;
                decimal nettoPrzed = 0;
                decimal vatPrzed = 0;
                decimal bruttoPrzed = 0;
                decimal nettoPrzedPLN = 0;
                decimal vatPrzedPLN = 0;
                decimal bruttoPrzedPLN = 0;
                // Totals come from the stored POZYCJA rows of this header. For a correction we
                // issued, header MNOZNIK is 1: a line whose negative price flipped its sign to 1
                // adds to ROZNICA, and a line still at -1 adds to PRZED.
                foreach (DataRow wiersz in DataBase.Select("*", "POZYCJA", $"ID_NAGLOWEK = {Utils.ToLong(naglowek["ID_NAGLOWEK"])}", "", "", 0).Rows)
                {
                    if (Utils.ToInt(wiersz["MNOZNIK"]) == Utils.ToInt(naglowek["MNOZNIK"]))
                    {
                        netto += Utils.ToDecimal(wiersz["WARTOSC_NETTO"]);
                        vat += Utils.ToDecimal(wiersz["WARTOSC_VAT"]);
                        brutto += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO"]);
                        nettoPLN += Utils.ToDecimal(wiersz["WARTOSC_NETTO_PLN"]);
                        vatPLN += Utils.ToDecimal(wiersz["WARTOSC_VAT_PLN"]);
                        bruttoPLN += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO_PLN"]);
                    }
                    else
                    {
                        nettoPrzed += Utils.ToDecimal(wiersz["WARTOSC_NETTO"]);
                        vatPrzed += Utils.ToDecimal(wiersz["WARTOSC_VAT"]);
                        bruttoPrzed += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO"]);
                        nettoPrzedPLN += Utils.ToDecimal(wiersz["WARTOSC_NETTO_PLN"]);
                        vatPrzedPLN += Utils.ToDecimal(wiersz["WARTOSC_VAT_PLN"]);
                        bruttoPrzedPLN += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO_PLN"]);
                    }
                }

                // BeginEdit starts an edit on the header row that was already posted, and the
                // second Post stores the twelve totals.
                naglowek.BeginEdit();
                naglowek["ROZNICA_NETTO"] = netto;
                naglowek["ROZNICA_VAT"] = vat;
                naglowek["ROZNICA_BRUTTO"] = brutto;
                naglowek["ROZNICA_NETTO_PLN"] = nettoPLN;
                naglowek["ROZNICA_VAT_PLN"] = vatPLN;
                naglowek["ROZNICA_BRUTTO_PLN"] = bruttoPLN;
                naglowek["PRZED_NETTO"] = nettoPrzed;
                naglowek["PRZED_VAT"] = vatPrzed;
                naglowek["PRZED_BRUTTO"] = bruttoPrzed;
                naglowek["PRZED_NETTO_PLN"] = nettoPrzedPLN;
                naglowek["PRZED_VAT_PLN"] = vatPrzedPLN;
                naglowek["PRZED_BRUTTO_PLN"] = bruttoPrzedPLN;
                DataBase.Post(naglowek);
            }
        }
        #endregion
        #region FA(2)
        /// <summary>
        /// Imports one invoice in the FA (2) schema along the same path as ImportFA1. It differs in
        /// reading the party name from Nazwa, splitting two free-text address lines into postal
        /// code, town and street, computing header totals from the per-rate fields after the
        /// callback, and noting for each line whether it was priced net or gross.
        /// </summary>
        private void ImportFA2(string dane, string KSeFReferenceNumber)
        {
            // Same rule as in ImportFA1: -1 unless our NIP is found only as Podmiot2, and read
            // later by the position loop.
            int mnoznik = -1;

            XMLParser parser = new XMLParser(dane);

            DataRow naglowek = DataFunctions.InsertUpdateIfExists("NAGLOWEK", DataFunctions.WhereEquals("KSEF_REFERENCE_NUMBER", KSeFReferenceNumber), (naglowek) =>
            {
                naglowek["KSEF_REFERENCE_NUMBER"] = KSeFReferenceNumber;
                naglowek["STATUS_KSEF"] = 200;
                naglowek["WYSLANY_DO_KSEF"] = true;
                naglowek["FIRMA_NAZWA"] = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
                naglowek["FIRMA_ADRES"] = Settings.ReadString("DaneFirmy", "Adres", "");
                naglowek["FIRMA_NIP"] = Settings.ReadString("DaneFirmy", "NIP", "");
                naglowek["FIRMA_REGON"] = Settings.ReadString("DaneFirmy", "REGON", "");
                naglowek["FIRMA_KRS"] = Settings.ReadString("DaneFirmy", "KRS", "");
                naglowek["FIRMA_KOD"] = Settings.ReadString("DaneFirmy", "Kod", "");
                naglowek["FIRMA_MIEJSCOWOSC"] = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
                naglowek["FIRMA_BDO"] = Settings.ReadString("DaneFirmy", "BDO", "");
                naglowek["FIRMA_EORI"] = Settings.ReadString("DaneFirmy", "EORI", "");
                naglowek["FIRMA_REX"] = Settings.ReadString("DaneFirmy", "REX", "");
                naglowek["FIRMA_KAPITAL"] = Settings.ReadString("DaneFirmy", "Kapital", "");
                bool nasFirma = (parser.GetNextPart("Podmiot1")) && (Utils.OnlyNumbers(parser["NIP"]) == Utils.OnlyNumbers(naglowek["FIRMA_NIP"]));
                bool nieNasFirma = (parser.GetNextPart("Podmiot2")) && (Utils.OnlyNumbers(parser["NIP"]) == Utils.OnlyNumbers(naglowek["FIRMA_NIP"]));
                if (nasFirma || nieNasFirma)
                {
                    if (nasFirma)
                    {
                        parser.GetNextPart("Podmiot2");
                        mnoznik = -1;
                    }
                    else
                    {
                        parser.GetNextPart("Podmiot1");
                        mnoznik = 1;
                    }
                    // Both branches store Nazwa as the name; only the NIP write depends on BrakID.
                    if (!Utils.ToBool(parser["BrakID"]))
                    {
                        naglowek["PLATNIK_NIP"] = parser["NIP"];
                        naglowek["PLATNIK_NAZWA"] = parser["Nazwa"];
                    }
                    else
                    {
                        naglowek["PLATNIK_NAZWA"] = parser["Nazwa"];
                    }
                    // FA (2) addresses are two free lines. The line holding a postal code supplies
                    // code and town and the other line becomes the street address, so "ul. Polna
                    // 5" and "00-950 Warszawa" give street "ul. Polna 5"; AdresL1 is checked
                    // first.
                    string linia1 = parser["AdresL1"].ToString();
                    string linia2 = parser["AdresL2"].ToString();
                    string kod;
                    string miejscowosc;
                    if (ZnajdzKodMiejscowosc(linia1, out kod, out miejscowosc))
                    {
                        naglowek["PLATNIK_KOD"] = kod;
                        naglowek["PLATNIK_MIEJSCOWOSC"] = miejscowosc;
                        naglowek["PLATNIK_ADRES"] = linia2.Trim();
                    }
                    else if (ZnajdzKodMiejscowosc(linia2, out kod, out miejscowosc))
                    {
                        naglowek["PLATNIK_KOD"] = kod;
                        naglowek["PLATNIK_MIEJSCOWOSC"] = miejscowosc;
                        naglowek["PLATNIK_ADRES"] = linia1.Trim();
                    }
                    else
                    {
                        // With no postal code in either line both lines are appended to the name
                        // on new lines, and code, town and street stay unwritten.
                        naglowek["PLATNIK_NAZWA"] += ("\r\n" + linia1 + "\r\n" + linia2);
                    }
                }
                parser.Reset();
                if (parser["RodzajFaktury"].ToString() == "VAT")
                {
                    naglowek["ID_DOKUMENT"] = 2;
                    naglowek["MNOZNIK"] = mnoznik;
                }
                else if (parser["RodzajFaktury"].ToString() == "KOR")
                {
                    naglowek["ID_DOKUMENT"] = 3;
                    naglowek["MNOZNIK"] = -mnoznik;
                }
                else
                {
                    naglowek["ID_DOKUMENT"] = 2;
                    naglowek["MNOZNIK"] = mnoznik;
                }
                naglowek["WALUTA_IDENTYFIKATOR"] = parser["KodWaluty"];
                naglowek["WALUTA_SYMBOL"] = Waluta.SymbolWaluty(parser["KodWaluty"].ToString());
                naglowek["WALUTA_KURS"] = 1;
                naglowek["DATA_WYSTAWIENIA"] = parser["P_1"];
                naglowek["MIEJSCE_WYSTAWIENIA"] = parser["P_1M"];
                naglowek["NUMER"] = parser["P_2"];
                naglowek["RABAT_OD_WARTOSCI"] = true;
                naglowek["DATA_SPRZEDAZY"] = parser["P_6"];
                naglowek["SPLIT_PAYMENT"] = Adnotacja(parser["P_18A"]);
                naglowek["POWOD_KOREKTY"] = parser["PrzyczynaKorekty"];
                if (parser.GetNextPart("DaneFaKorygowanej"))
                {
                    naglowek["DATA_KOREKTY"] = parser["DataWystFaKorygowanej"];
                    naglowek["DATA_SPRZEDAZY_KOREKTY"] = parser["DataWystFaKorygowanej"];
                    naglowek["NUMER_KOREKTY"] = parser["NrFaKorygowanej"];
                }
                parser.Reset();
                naglowek["ZAPLACONO"] = Utils.ToBool(parser["Zaplacono"]);
                naglowek["DATA_ROZLICZENIA"] = Utils.ToDateTime(parser["DataZaplaty"]);
                bool zaplacono = Utils.ToBool(naglowek["ZAPLACONO"]);
                parser.Reset();

                // Without DoZaplaty the amount due is the sum of the four net and four VAT fields,
                // e.g. 100 + 23 gives 123; the header gross total cannot be used because it is
                // only set after this callback.
                if (parser["DoZaplaty"] != "")
                {
                    naglowek["DO_ZAPLATY"] = Utils.ToDecimal(parser["DoZaplaty"]);
                    naglowek["DO_ZAPLATY_PLN"] = Utils.ToDecimal(parser["DoZaplaty"]);
                }
                else
                {
                    decimal sumaBrutto = Utils.ToDecimal(parser["P_13_1"]) + Utils.ToDecimal(parser["P_13_2"]) + Utils.ToDecimal(parser["P_13_3"]) + Utils.ToDecimal(parser["P_13_4"]) + Utils.ToDecimal(parser["P_14_1"]) + Utils.ToDecimal(parser["P_14_2"]) + Utils.ToDecimal(parser["P_14_3"]) + Utils.ToDecimal(parser["P_14_4"]);
                    naglowek["DO_ZAPLATY"] = sumaBrutto;
                    naglowek["DO_ZAPLATY_PLN"] = sumaBrutto;
                }

                if (Utils.ToBool(parser["PlatnoscInna"])) naglowek["PLATNOSC_IDENTYFIKATOR"] = parser["OpisPlatnosci"];
                else
                {
                    switch (Utils.ToInt(parser["FormaPlatnosci"]))
                    {
                        // 1 - gotówka, 2 - karta, 3 - bon, 4 - czek, 5 - kredyt, 6 - przelew, 7 - mobilna
                        case 1:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Gotówka";
                            break;
                        case 2:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Karta";
                            break;
                        case 3:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Bon";
                            break;
                        case 4:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Czek";
                            break;
                        case 5:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Kredyt";
                            break;
                        case 6:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Przelew";
                            break;
                        case 7:
                            naglowek["PLATNOSC_IDENTYFIKATOR"] = "Mobilna";
                            break;
                    }
                }
                if (parser.GetNextPart("RachunekBankowy"))
                {
                    naglowek["KONTO"] = parser["NrRB"];
                    naglowek["SWIFT"] = parser["SWIFT"];
                }
                parser.Reset();
                parser.Reset();
                naglowek["UWAGI"] = parser["StopkaFaktury"];
            });
            parser.Reset();

            // These totals are set on the returned row after the callback and before the Post
            // below, so they are stored with it: net 100 at 23% and net 50 at 8% with VAT 23 and 4
            // give SUMA_NETTO 150, SUMA_VAT 27 and SUMA_BRUTTO 177.
            naglowek["SUMA_NETTO"] = Utils.ToDecimal(parser["P_13_1"]) + Utils.ToDecimal(parser["P_13_2"]) + Utils.ToDecimal(parser["P_13_3"]) + Utils.ToDecimal(parser["P_13_4"]);
            naglowek["SUMA_VAT"] = Utils.ToDecimal(parser["P_14_1"]) + Utils.ToDecimal(parser["P_14_2"]) + Utils.ToDecimal(parser["P_14_3"]) + Utils.ToDecimal(parser["P_14_4"]);
            naglowek["SUMA_BRUTTO"] = Utils.ToDecimal(naglowek["SUMA_NETTO"]) + Utils.ToDecimal(naglowek["SUMA_VAT"]);
            // PLN totals equal the currency totals, in line with WALUTA_KURS 1.
            naglowek["SUMA_NETTO_PLN"] = naglowek["SUMA_NETTO"];
            naglowek["SUMA_VAT_PLN"] = naglowek["SUMA_VAT"];
            naglowek["SUMA_BRUTTO_PLN"] = naglowek["SUMA_BRUTTO"];

            parser.Reset();

            KalkulatorCen kalkulatorCen = new KalkulatorCen();

            DataBase.Post(naglowek);
            // Set to 1 by each net-priced line and 2 by each gross-priced line, so after the loop
            // it reflects the last line that had a price.
            int wyliczanie = 1;
            // Same line mapping and correction sign rules as in ImportFA1.
            while (parser.GetNextPart("FaWiersz"))
            {
                DataBase.Post(DataFunctions.InsertUpdateIfExists("POZYCJA", $"LP = {Utils.ToInt(parser["NrWierszaFa"])} AND ID_NAGLOWEK = {Utils.ToLong(naglowek["ID_NAGLOWEK"])}", (pozycja) =>
                {
                    pozycja["ID_NAGLOWEK"] = naglowek["ID_NAGLOWEK"];
                    pozycja["LP"] = parser["NrWierszaFa"];
                    pozycja["MNOZNIK"] = mnoznik;
                    pozycja["NAZWA"] = parser["P_7"];
                    pozycja["PKWIU"] = parser["PKWiU"];
                    pozycja["JM_IDENTYFIKATOR"] = parser["P_8A"];
                    pozycja["VAT_IDENTYFIKATOR"] = VATIdentyfikator(parser["P_12"]);
                    pozycja["VAT_STAWKA"] = VATStawka(parser["P_12"]);
                    pozycja["ILOSC"] = Utils.ToDecimal(parser["P_8B"]);
                    pozycja["RABAT"] = Utils.ToDecimal(parser["P_10"]);
                    pozycja["ROZNICOWA"] = false;
                    if (parser["P_9A"] != null)
                    {
                        decimal cenaNetto = Utils.ToDecimal(parser["P_9A"]);
                        decimal wartoscNetto = Utils.ToDecimal(parser["P_11"]);
                        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                        {
                            if (cenaNetto < 0)
                            {
                                pozycja["CENA"] = -cenaNetto;
                                pozycja["MNOZNIK"] = -Utils.ToInt(pozycja["MNOZNIK"]);
                                wartoscNetto = -wartoscNetto;
                            }
                            else
                            {
                                pozycja["CENA"] = cenaNetto;
                                pozycja["ROZNICOWA"] = true;
                            }
                        }
                        else
                        {
                            pozycja["CENA"] = cenaNetto;
                        }
                        pozycja["CENA_BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(pozycja["CENA"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), IloscMiejscCena.LiczbaMiejsc);
                        pozycja["WARTOSC_NETTO"] = wartoscNetto;
                        pozycja["WARTOSC_VAT"] = kalkulatorCen.ObliczVATOdNetto(Utils.ToDecimal(pozycja["WARTOSC_NETTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                        pozycja["WARTOSC_BRUTTO"] = kalkulatorCen.ObliczBruttoOdNetto(Utils.ToDecimal(pozycja["WARTOSC_NETTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                        wyliczanie = 1;
                    }
                    else if (parser["P_9B"] != null)
                    {
                        decimal cenaBrutto = Utils.ToDecimal(parser["P_9B"]);
                        decimal wartoscBrutto = Utils.ToDecimal(parser["P_11A"]);
                        if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                        {
                            if (cenaBrutto < 0)
                            {
                                pozycja["CENA_BRUTTO"] = -cenaBrutto;
                                pozycja["MNOZNIK"] = -Utils.ToInt(pozycja["MNOZNIK"]);
                                wartoscBrutto = -wartoscBrutto;
                            }
                            else
                            {
                                pozycja["CENA_BRUTTO"] = cenaBrutto;
                                pozycja["ROZNICOWA"] = true;
                            }
                        }
                        else
                        {
                            pozycja["CENA_BRUTTO"] = cenaBrutto;
                        }
                        pozycja["CENA"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(pozycja["CENA_BRUTTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), IloscMiejscCena.LiczbaMiejsc);
                        pozycja["WARTOSC_BRUTTO"] = wartoscBrutto;
                        pozycja["WARTOSC_VAT"] = kalkulatorCen.ObliczVATOdBrutto(Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                        pozycja["WARTOSC_NETTO"] = kalkulatorCen.ObliczNettoOdBrutto(Utils.ToDecimal(pozycja["WARTOSC_BRUTTO"]), Utils.ToDecimal(pozycja["VAT_STAWKA"]), 2);
                        wyliczanie = 2;
                    }
                    pozycja["GTU"] = Utils.ToInt(parser["GTU"]);
                }));
            }
            parser.Reset();
            // As in FA (1), only the four rate buckets get summary rows.
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 23, "23%", parser["P_13_1"], parser["P_14_1"], parser["P_14_1W"]);
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 8, "8%", parser["P_13_2"], parser["P_14_2"], parser["P_14_2W"]);
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 5, "5%", parser["P_13_3"], parser["P_14_3"], parser["P_14_3W"]);
            DodajZestawienieVAT(naglowek["ID_NAGLOWEK"], 4, "4%", parser["P_13_4"], parser["P_14_4"], parser["P_14_4W"]);
            // Jeżeli to korekta to muszę obliczyć dane dotyczące korygowanego dokumentu
            if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
            {
                decimal netto = 0;
                decimal vat = 0;
                decimal brutto = 0;
                decimal nettoPLN = 0;
                decimal vatPLN = 0;
                decimal bruttoPLN = 0;
                decimal nettoPrzed = 0;
                decimal vatPrzed = 0;
                decimal bruttoPrzed = 0;
                decimal nettoPrzedPLN = 0;
                decimal vatPrzedPLN = 0;
                decimal bruttoPrzedPLN = 0;
                // Same split as in ImportFA1: rows whose MNOZNIK equals the header's add to
                // ROZNICA_*, the rest to PRZED_*.
                foreach (DataRow wiersz in DataBase.Select("*", "POZYCJA", $"ID_NAGLOWEK = {Utils.ToLong(naglowek["ID_NAGLOWEK"])}", "", "", 0).Rows)
                {
                    if (Utils.ToInt(wiersz["MNOZNIK"]) == Utils.ToInt(naglowek["MNOZNIK"]))
                    {
                        netto += Utils.ToDecimal(wiersz["WARTOSC_NETTO"]);
                        vat += Utils.ToDecimal(wiersz["WARTOSC_VAT"]);
                        brutto += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO"]);
                        nettoPLN += Utils.ToDecimal(wiersz["WARTOSC_NETTO_PLN"]);
                        vatPLN += Utils.ToDecimal(wiersz["WARTOSC_VAT_PLN"]);
                        bruttoPLN += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO_PLN"]);
                    }
                    else
                    {
                        nettoPrzed += Utils.ToDecimal(wiersz["WARTOSC_NETTO"]);
                        vatPrzed += Utils.ToDecimal(wiersz["WARTOSC_VAT"]);
                        bruttoPrzed += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO"]);
                        nettoPrzedPLN += Utils.ToDecimal(wiersz["WARTOSC_NETTO_PLN"]);
                        vatPrzedPLN += Utils.ToDecimal(wiersz["WARTOSC_VAT_PLN"]);
                        bruttoPrzedPLN += Utils.ToDecimal(wiersz["WARTOSC_BRUTTO_PLN"]);
                    }
                }

                naglowek.BeginEdit();
                naglowek["ROZNICA_NETTO"] = netto;
                naglowek["ROZNICA_VAT"] = vat;
                naglowek["ROZNICA_BRUTTO"] = brutto;
                naglowek["ROZNICA_NETTO_PLN"] = nettoPLN;
                naglowek["ROZNICA_VAT_PLN"] = vatPLN;
                naglowek["ROZNICA_BRUTTO_PLN"] = bruttoPLN;
                naglowek["PRZED_NETTO"] = nettoPrzed;
                naglowek["PRZED_VAT"] = vatPrzed;
                naglowek["PRZED_BRUTTO"] = bruttoPrzed;
                naglowek["PRZED_NETTO_PLN"] = nettoPrzedPLN;
                naglowek["PRZED_VAT_PLN"] = vatPrzedPLN;
                naglowek["PRZED_BRUTTO_PLN"] = bruttoPrzedPLN;
                DataBase.Post(naglowek);
            }
        }
        #endregion
        /// <summary>
        /// Picks the schema by searching the raw text for the quoted marker "FA (1)", then "FA
        /// (2)". Text containing neither, or having the marker only at index 0, imports nothing and
        /// raises no error.
        /// </summary>
        public void Import(string dane, string KSeFReferenceNumber)
        {
            if (dane.IndexOf("\"FA (1)\"") > 0)
            {
                ImportFA1(dane, KSeFReferenceNumber);
            }
            else if (dane.IndexOf("\"FA (2)\"") > 0)
            {
                ImportFA2(dane, KSeFReferenceNumber);
            }
        }
    }
}
