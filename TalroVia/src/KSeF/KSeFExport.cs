/*
 * Builds the XML text of one invoice from a header row. Export picks one of three builders: a
 * simple-bill layout when the application subtitle is "Rachunek", an FA_RR(1) layout for types
 * Dokument.FakturaRR accepts, and an FA (3) layout for everything else. Each builder reads its
 * lines, VAT summary rows and related tables through DataBase and writes the elements in schema
 * order through one XMLBuilder, whose Open and Close calls must pair up, then returns its
 * ToString. The private helpers turn a party's free-form country name and tax number into a
 * country code and exactly one identifier element. FakturaFA3Export reloads the VAT dictionary
 * into the slownikVAT field on every call, and CzyStawkaVatKrajuPlatnika reads that field, so it
 * only works after such a reload.
 */
using System;
using System.Data;
using TalroVia.Faktura;
using Galnevex.Library;
using System.Linq;

namespace TalroVia.KSeF
{
    public class KSeFExport
    {
        /// <summary>
        /// Holds the whole VAT table. FakturaFA3Export replaces it at the start of each call, and
        /// CzyStawkaVatKrajuPlatnika filters it. It stays null until the first FA (3) export, and
        /// afterwards the instance keeps the copy loaded by the most recent call.
        /// </summary>
        DataTable slownikVAT;

        /// <summary>
        /// Reads a column that may be absent from POZYCJA, such as PKOB. A null row, a row with no
        /// table or a missing column returns an empty string instead of the exception the DataRow
        /// indexer throws for an unknown column name.
        /// </summary>
        private object WartoscKolumny(DataRow row, string columnName)
        {
            if (row == null || row.Table == null || !row.Table.Columns.Contains(columnName))
            {
                return "";
            }

            return row[columnName];
        }

        /// <summary>
        /// Resolves an upper-case two-letter code for an address and stops at the first non-empty
        /// result. It tries, in order, the KRAJ row whose NAZWA equals the trimmed name, the name
        /// itself when it is two characters and exists as a SKROT, the country derived from the tax
        /// number, and finally "PL". For example, a name "de" that is not a NAZWA but is a SKROT
        /// gives "DE", and a blank name with a number that yields no country gives "PL". Because of
        /// the last step the result is never empty.
        /// </summary>
        private string PobierzKodKrajuAdresu(object kraj, object nip)
        {
            string nazwaKraju = Utils.ToString(kraj).Trim();
            string kodKraju = "";

            if (nazwaKraju != "")
            {
                // Single quotes are doubled so the name can sit inside the quoted SQL literal; for
                // example, O'X becomes O''X.
                string nazwaKrajuSql = nazwaKraju.Replace("'", "''");
                kodKraju = Utils.ToString(DataBase.SimpleSelect("SKROT", "KRAJ", "NAZWA = '" + nazwaKrajuSql + "'"));

                if (kodKraju == "" && nazwaKraju.Length == 2)
                {
                    kodKraju = PobierzKodKrajuZeSlownika(nazwaKraju);
                }
            }

            if (kodKraju == "")
            {
                kodKraju = PobierzKodKrajuZNumeru(nip);
            }

            if (kodKraju == "")
            {
                kodKraju = "PL";
            }

            return kodKraju.ToUpper();
        }

        /// <summary>
        /// Trims and upper-cases the code and accepts it only if it is then exactly two characters
        /// long. It returns the code only when KRAJ has that SKROT, so "DEU" or an unknown
        /// two-letter code gives an empty string, which tells callers to try their next source.
        /// </summary>
        private string PobierzKodKrajuZeSlownika(string kodKraju)
        {
            kodKraju = Utils.ToString(kodKraju).Trim().ToUpper();

            if (kodKraju.Length != 2)
            {
                return "";
            }

            string kodKrajuSql = kodKraju.Replace("'", "''");
            return Utils.ToString(DataBase.SimpleSelect("SKROT", "KRAJ", "SKROT = '" + kodKrajuSql + "'")).ToUpper();
        }

        /// <summary>
        /// Passes the letters and digits of the number to Utils.GetCountry and checks the resulting
        /// code against KRAJ. A prefix that is not a known SKROT therefore yields an empty string.
        /// </summary>
        private string PobierzKodKrajuZNumeru(object nip)
        {
            return PobierzKodKrajuZeSlownika(Utils.GetCountry(Utils.OnlyNumbersAndLetters(nip)));
        }

        /// <summary>
        /// Maps the code GR to EL, the prefix used in EU VAT numbers for that country, and returns
        /// every other code upper-cased and otherwise unchanged.
        /// </summary>
        private string KodKrajuNaKodVatUE(string kodKraju)
        {
            kodKraju = Utils.ToString(kodKraju).ToUpper();

            if (kodKraju == "GR")
            {
                return "EL";
            }

            return kodKraju;
        }

        /// <summary>
        /// Chooses the EU VAT prefix for a party, or returns an empty string when the party should
        /// not be identified by an EU VAT number. A country found in the number decides on its own:
        /// it is returned when it is an EU country other than PL, and otherwise the result is empty
        /// even when the address is in the EU. Only a number with no country falls back to the same
        /// test on the address code. For example, address GR with a bare number gives EL, while a
        /// number that yields PL gives an empty result.
        /// </summary>
        private string PobierzKodVatUE(object nip, string kodKrajuAdresu)
        {
            string nipZeZnakami = Utils.OnlyNumbersAndLetters(nip).ToUpper();
            string kodKrajuZNumeru = KodKrajuNaKodVatUE(Utils.GetCountry(nipZeZnakami));

            if (kodKrajuZNumeru != "")
            {
                if (kodKrajuZNumeru != "PL" && Utils.IsUECountry(kodKrajuZNumeru))
                {
                    return kodKrajuZNumeru;
                }

                return "";
            }

            string kodKrajuAdresuVat = KodKrajuNaKodVatUE(kodKrajuAdresu);

            if (kodKrajuAdresuVat != "PL" && Utils.IsUECountry(kodKrajuAdresuVat))
            {
                return kodKrajuAdresuVat;
            }

            return "";
        }

        /// <summary>
        /// Removes the VAT prefix from the cleaned, upper-cased number, so "DE123456789" with
        /// prefix DE gives "123456789". A number written with GR is also accepted for the EL
        /// prefix, so "GR123" gives "123". A number without the prefix is returned whole.
        /// </summary>
        private string PobierzNrVatUE(object nip, string kodVatUE)
        {
            string nipZeZnakami = Utils.OnlyNumbersAndLetters(nip).ToUpper();

            if (nipZeZnakami.StartsWith(kodVatUE))
            {
                return nipZeZnakami.Substring(kodVatUE.Length);
            }

            if (kodVatUE == "EL" && nipZeZnakami.StartsWith("GR"))
            {
                return nipZeZnakami.Substring(2);
            }

            return nipZeZnakami;
        }

        /// <summary>
        /// Treats the party as Polish when the number yields PL, or when it yields no country and
        /// the address code is PL. A number with any other country prefix counts as foreign
        /// whatever the address says.
        /// </summary>
        private bool CzyPolskiNip(object nip, string kodKrajuAdresu)
        {
            string kodKrajuNip = Utils.GetCountry(Utils.OnlyNumbersAndLetters(nip));

            return kodKrajuNip == "PL" ||
                   (kodKrajuNip == "" && kodKrajuAdresu == "PL");
        }

        /// <summary>
        /// Picks the KodKraju written next to a foreign NrID. It returns the address code when one
        /// is given. Otherwise it returns the country from the number when that country is known,
        /// is not PL and is not an EU country after the GR to EL mapping, and it falls back to PL.
        /// </summary>
        private string PobierzKodKrajuIdentyfikacji(object nip, string kodKrajuAdresu)
        {
            if (kodKrajuAdresu != "")
            {
                return kodKrajuAdresu;
            }

            string kodKrajuNip = PobierzKodKrajuZNumeru(nip);

            if (kodKrajuNip != "" && kodKrajuNip != "PL" && !Utils.IsUECountry(KodKrajuNaKodVatUE(kodKrajuNip)))
            {
                return kodKrajuNip;
            }

            return "PL";
        }

        /// <summary>
        /// Writes exactly one identifier choice into the open DaneIdentyfikacyjne element, checked
        /// in this order: BrakID when the number has no letters or digits, KodUE with NrVatUE for
        /// an EU party outside Poland, NIP or IDWew for a Polish party, and KodKraju with NrID for
        /// everyone else. In the shown callers obsluzIdWew is true only for third parties, so only
        /// they can receive IDWew.
        /// </summary>
        private void DodajIdentyfikatorPodmiotu(XMLBuilder xml, object nip, string kodKrajuAdresu, bool obsluzIdWew)
        {
            string nipZeZnakami = Utils.OnlyNumbersAndLetters(nip).ToUpper();
            string nipCyfry = Utils.OnlyNumbers(nip);

            if (nipZeZnakami.Length == 0)
            {
                xml.Add("BrakID", 1);
                return;
            }

            string kodVatUE = PobierzKodVatUE(nip, kodKrajuAdresu);

            // If nothing remains after the prefix is removed, for example when a number is only a
            // prefix, the EU branch is skipped and the Polish and foreign rules below decide.
            if (kodVatUE != "")
            {
                string nrVatUE = PobierzNrVatUE(nip, kodVatUE);

                if (nrVatUE != "")
                {
                    xml.Add("KodUE", kodVatUE);
                    xml.Add("NrVatUE", nrVatUE);
                    return;
                }
            }

            if (CzyPolskiNip(nip, kodKrajuAdresu))
            {
                // A Polish party whose number holds only letters, such as a bare prefix, has no
                // digits left, so it is reported as BrakID rather than as an empty NIP.
                if (nipCyfry.Length == 0)
                {
                    xml.Add("BrakID", 1);
                    return;
                }

                // A 15-digit value is written as IDWew, split 10 + 5 with a hyphen, so
                // 123456789012345 becomes 1234567890-12345. Any other length, or a caller passing
                // false, writes the plain NIP digits instead.
                if (obsluzIdWew && nipCyfry.Length == 15)
                {
                    xml.Add("IDWew", nipCyfry.Substring(0, 10) + "-" + nipCyfry.Substring(10, 5));
                }
                else
                {
                    xml.Add("NIP", nipCyfry);
                }
            }
            else
            {
                xml.Add("KodKraju", PobierzKodKrajuIdentyfikacji(nip, kodKrajuAdresu));
                // NrID keeps letters as well as digits, upper-cased, so a mixed identifier such as
                // AB12 is written whole.
                xml.Add("NrID", nipZeZnakami);
            }
        }

        /// <summary>
        /// Builds the simple-bill variant of the FA (3) document. The seller comes from the
        /// DaneFirmy settings rather than from the header row, every line carries rate "zw", and
        /// the annotations are constants apart from the exemption text taken from the TrescStopki
        /// print setting. Amounts come from the *_WALUTA columns, so they are in the document
        /// currency.
        /// </summary>
        private string RachunekExport(DataRow naglowek)
        { 
            // iloscPoPrzecinku, read from PrecyzjaJM, sets the decimals of quantities in P_8B.
            // iloscPoPrzecinkuIlosc, read from PrecyzjaCen, sets the decimals of prices in P_9A.
            // Both default to 0 decimals.
            int iloscPoPrzecinku = Settings.ReadInt("Ogolne", "PrecyzjaJM", 0);
            int iloscPoPrzecinkuIlosc = Settings.ReadInt("Ogolne", "PrecyzjaCen", 0);

            DataTable pozycje = DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + naglowek["ID_NAGLOWEK"], "LP, MNOZNIK DESC");

            XMLBuilder xml = new XMLBuilder();
            // The root element carries the default namespace of the FA (3) form and the def prefix
            // for its shared type definitions. Under standard XML rules, the unprefixed elements
            // added later fall into the default namespace.
            xml.Open("Faktura",
                    "xmlns:def", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/01/05/eD/DefinicjeTypy/",
                    "xmlns", "http://crd.gov.pl/wzor/2025/06/25/13775/");

            xml.Open("Naglowek");
            // KodFormularza takes its attributes as name/value pairs after the text: kodSystemowy
            // "FA (3)" and wersjaSchemy "1-0E".
            xml.Add("KodFormularza", "FA", "kodSystemowy", "FA (3)", "wersjaSchemy", "1-0E");
            xml.Add("WariantFormularza", 3);

            if (DateTime.Now.Year < 2022) //taki bug w terminalu odczytującym
            {
                // The fixed timestamp is used only while the clock reports a year before 2022.
                // From 2022 on, the current time from Utils.ToDateTimeJPKString is used.
                xml.Add("DataWytworzeniaFa", "2022-01-01T00:00:01Z");
            }
            else
            {
                xml.Add("DataWytworzeniaFa", Utils.ToDateTimeJPKString());
            }

            xml.Add("SystemInfo", Main.Title + " - " + Main.Subtitle);
            xml.Close("Naglowek");

            xml.Open("Podmiot1");
            xml.Open("DaneIdentyfikacyjne");
            // The seller's identity, address and contacts are read from the DaneFirmy settings at
            // export time, not from the header. The NIP keeps only its digits, and the address
            // country is always PL.
            xml.Add("NIP", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", "")));
            xml.Add("Nazwa", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));
            xml.Close("DaneIdentyfikacyjne");

            xml.Open("Adres");
            xml.Add("KodKraju", "PL");
            xml.Add("AdresL1", Settings.ReadString("DaneFirmy", "Adres", ""));
            xml.Add("AdresL2", Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""));
            xml.Close("Adres");

            xml.Open("DaneKontaktowe");
            xml.Add("Email", Settings.ReadString("DaneFirmy", "Email", ""));
            // The phone number is cut to at most 16 characters before it is written.
            xml.Add2("Telefon", Utils.Substring(Settings.ReadString("DaneFirmy", "Telefon", ""), 16));
            xml.Close("DaneKontaktowe");
            xml.Close("Podmiot1");

            xml.Open("Podmiot2");
            xml.Open("DaneIdentyfikacyjne");
            // The buyer's country code is resolved once and reused for both the identifier and the
            // Adres KodKraju, so the two always agree. IDWew is not allowed for the buyer.
            string kodKrajuOdbiorca = PobierzKodKrajuAdresu(naglowek["PLATNIK_KRAJ"], naglowek["PLATNIK_NIP"]);
            DodajIdentyfikatorPodmiotu(xml, naglowek["PLATNIK_NIP"], kodKrajuOdbiorca, false);
            xml.Add("Nazwa", naglowek["PLATNIK_NAZWA"]);
            xml.Close("DaneIdentyfikacyjne");

            // Adres is written only when at least one of street, postal code or town is filled.
            // With a street, the code and town go to AdresL2. Without one, they move up to
            // AdresL1, so code "00-001" and town "X" give AdresL1 "00-001 X" and no AdresL2. Trim
            // drops the separating space when one of the two is empty.
            if (naglowek["PLATNIK_ADRES"].ToString() != "" || naglowek["PLATNIK_KOD"].ToString() != "" || naglowek["PLATNIK_MIEJSCOWOSC"].ToString() != "")
            {
                xml.Open("Adres");
                xml.Add("KodKraju", kodKrajuOdbiorca);

                if (naglowek["PLATNIK_ADRES"].ToString() != "")
                {                 
                    xml.Add("AdresL1", naglowek["PLATNIK_ADRES"]);
                    xml.Add("AdresL2", (naglowek["PLATNIK_KOD"].ToString() + " " + naglowek["PLATNIK_MIEJSCOWOSC"].ToString()).Trim());
                }
                else
                {
                    xml.Add("AdresL1", (naglowek["PLATNIK_KOD"].ToString() + " " + naglowek["PLATNIK_MIEJSCOWOSC"].ToString()).Trim());
                }
                xml.Close("Adres");
            }

            xml.Open("DaneKontaktowe");
            xml.Add("Email", naglowek["ADRESAT_EMAIL"]);
            xml.Close("DaneKontaktowe");

            // JST is 1 when the header flag is set and 2 otherwise. GV is always 2 on a bill.
            if (Utils.ToBool(naglowek["JST"]))
            {
                xml.Add("JST", 1);
            }
            else
            {
                xml.Add("JST", 2);
            }

            xml.Add("GV", 2);
            xml.Close("Podmiot2");

            // The header's third party is written only when its NIP contains digits or it has a
            // name. Rola is added only for a positive role number.
            if (Utils.OnlyNumbers(naglowek["PODMIOT3_NIP"]).Length > 0 || naglowek["PODMIOT3_NAZWA"].ToString() != "")
            {
                xml.Open("Podmiot3");
                xml.Open("DaneIdentyfikacyjne");
                string kodKrajuPodmiot3 = PobierzKodKrajuAdresu(naglowek["PODMIOT3_KRAJ"], naglowek["PODMIOT3_NIP"]);
                DodajIdentyfikatorPodmiotu(xml, naglowek["PODMIOT3_NIP"], kodKrajuPodmiot3, true);
                xml.Add("Nazwa", naglowek["PODMIOT3_NAZWA"]);
                xml.Close("DaneIdentyfikacyjne");

                if (naglowek["PODMIOT3_ADRES"].ToString() != "" || naglowek["PODMIOT3_KOD"].ToString() != "" || naglowek["PODMIOT3_MIEJSCOWOSC"].ToString() != "")
                {
                    xml.Open("Adres");
                    xml.Add("KodKraju", kodKrajuPodmiot3);
                    xml.Add("AdresL1", naglowek["PODMIOT3_ADRES"]);
                    xml.Add("AdresL2", naglowek["PODMIOT3_KOD"].ToString() + " " + naglowek["PODMIOT3_MIEJSCOWOSC"].ToString());
                    xml.Close("Adres");
                }

                if (Utils.ToInt(naglowek["PODMIOT3_ROLA"]) > 0)
                {
                    xml.Add("Rola", naglowek["PODMIOT3_ROLA"]);
                }

                xml.Close("Podmiot3");
            }

            xml.Open("Fa");
            xml.Add("KodWaluty", naglowek["WALUTA_IDENTYFIKATOR"]);
            xml.Add("P_1", Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]));
            xml.Add("P_1M", naglowek["MIEJSCE_WYSTAWIENIA"]);
            xml.Add("P_2", naglowek["NUMER"]);
            xml.Add("P_6", Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]));

            // P_13_7 and P_15 both take the whole WARTOSC_WALUTA, so the full bill amount is
            // reported both as exempt and as the total.
            xml.Add("P_13_7", naglowek["WARTOSC_WALUTA"]);       
            xml.Add("P_15", naglowek["WARTOSC_WALUTA"]);

            // KursWalutyZ is added only when Dokument.Walutowy accepts the type. It is formatted
            // with a dot and 4 decimals.
            if (Rachunek.Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
            {
                xml.Add2("KursWalutyZ", Utils.ToDoubleStringDot(naglowek["WALUTA_KURS"], 4)); //Musi być wypełniony jeżeli jest walutowy
            }

            // Every annotation is a constant except P_19A. P_16 to P_18A and P_23 are 2, the
            // exemption marker P_19 is 1 with the TrescStopki text as its basis, and P_22N and
            // P_PMarzyN are 1.
            xml.Open("Adnotacje");
            xml.Add("P_16", 2);
            xml.Add("P_17", 2);
            xml.Add("P_18", 2);
            xml.Add("P_18A", 2);
            xml.Open("Zwolnienie");
            xml.Add("P_19", 1);
            xml.Add("P_19A", Settings.ReadString("Wydruk", "TrescStopki", ""));
            xml.Close("Zwolnienie"); 
            xml.Open("NoweSrodkiTransportu");
            xml.Add("P_22N", 1);
            xml.Close("NoweSrodkiTransportu");
            xml.Add("P_23", 2);
            xml.Open("PMarzy");
            xml.Add("P_PMarzyN", 1);
            xml.Close("PMarzy");
            xml.Close("Adnotacje");

            

            //RodzajFaktury 
            //VAT – faktura podstawowa; 
            //KOR – faktura korygująca (korekta pełna); 
            //ZAL – faktura zaliczkowa; 
            //ROZ – faktura rozliczeniowa; 
            //KOR_ZAL – faktura korygująca fakturę zaliczkową (korekta pełna); 
            //KOR_ROZ – faktura korygująca fakturę rozliczeniową (korekta pełna). 
            if (Rachunek.Dokument.Korekta(naglowek["ID_DOKUMENT"]))
            {
                // A bill is either a plain VAT document or a full KOR correction. The corrected
                // document's date and number come from DATA_KOREKTY and NUMER_KOREKTY. NrKSeF with
                // its number replaces the NrKSeFN marker only when KSEF_KORYGOWANA holds a value.
                xml.Add("RodzajFaktury", "KOR");
                xml.Add("PrzyczynaKorekty", naglowek["POWOD_KOREKTY"]);
                xml.Add("TypKorekty", naglowek["TYP_KOREKTY"]);

                xml.Open("DaneFaKorygowanej");
                xml.Add("DataWystFaKorygowanej", Utils.ToDateString(naglowek["DATA_KOREKTY"]));
                xml.Add("NrFaKorygowanej", naglowek["NUMER_KOREKTY"]);

                if (naglowek["KSEF_KORYGOWANA"].ToString().Length > 0)
                {
                    xml.Add("NrKSeF", 1);
                    xml.Add("NrKSeFFaKorygowanej", naglowek["KSEF_KORYGOWANA"]);
                }
                else
                {
                    xml.Add("NrKSeFN", 1);
                }
                xml.Close("DaneFaKorygowanej");
            }
            else
            {
                xml.Add("RodzajFaktury", "VAT");
            }

            // FP is written only when the header is marked as fiscalised; otherwise the element is
            // left out.
            if (Utils.ToBool(naglowek["FISKALIZOWANY"]))
            {
                xml.Add("FP", 1);
            }

            // Each line's name is cut to 512 characters and its PKWiU and PKOB to 50. The quantity
            // and the document-currency price are formatted with a dot, and the rate is always zw.
            foreach (DataRow row in pozycje.Rows)
            {
                xml.Open("FaWiersz");
                xml.Add("NrWierszaFa", row["LP"]);

                xml.Add("P_7", Utils.Substring(row["NAZWA"], 512));
                xml.Add("PKWiU", Utils.Substring(row["PKWIU"], 50));
                xml.Add("PKOB", Utils.Substring(WartoscKolumny(row, "PKOB"), 50));
                xml.Add("P_8A", row["JM_IDENTYFIKATOR"]);
                xml.Add2("P_8B", Utils.ToDoubleStringDot(row["ILOSC"], iloscPoPrzecinku));
                xml.Add2("P_9A", Utils.ToDoubleStringDot(row["CENA_WALUTA"], iloscPoPrzecinkuIlosc));
                xml.Add("P_11", Utils.ToDecimal(row["WARTOSC_WALUTA"]));
                xml.Add("P_12", "zw");

                // On a correction, StanPrzed marks the lines whose ROZNICOWA flag is set.
                if (Rachunek.Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                {
                    if (Utils.ToBool(row["ROZNICOWA"]))
                    {
                        xml.Add("StanPrzed", 1);
                    }
                }

                xml.Close("FaWiersz");
            }

            // Payment data is written only when the header names a payment method. A paid bill
            // gets Zaplacono with ROZLICZENIE_DATA as the date, or DATA_SPRZEDAZY when that is
            // empty. An unpaid bill gets a due-date block unless IloscDniTerminu is 2.
            if (naglowek["PLATNOSC_IDENTYFIKATOR"].ToString() != "")
            {
                xml.Open("Platnosc");
                if (Utils.ToBool(naglowek["ZAPLACONO"]))
                {
                    xml.Add("Zaplacono", 1);
                    if (naglowek["ROZLICZENIE_DATA"].ToString() == "")
                    {
                        xml.Add("DataZaplaty", Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]));
                    }
                    else
                    {
                        xml.Add("DataZaplaty", Utils.ToDateString(naglowek["ROZLICZENIE_DATA"]));
                    }
                }
                else if (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) != 2)
                {
                    // IloscDniTerminu selects what the term block contains. 0 writes only the due
                    // date DATA_TERMIN, -1 writes only TerminOpis with DNI_TERMIN days counted
                    // from the issue date, and 1 writes both. Any other value apart from 2 leaves
                    // TerminPlatnosci empty.
                    xml.Open("TerminPlatnosci");
                    if (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == 0 || Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == 1)
                    {
                        xml.Add("Termin", Utils.ToDateString(naglowek["DATA_TERMIN"]));
                    }

                    if (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == -1 || Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == 1)
                    {  
                        xml.Open("TerminOpis");
                        xml.Add("Ilosc", Utils.ToInt(naglowek["DNI_TERMIN"]));
                        xml.Add("Jednostka", "dni");
                        xml.Add("ZdarzeniePoczatkowe", "od daty wystawienia faktury");
                        xml.Close("TerminOpis");
                    }
                    xml.Close("TerminPlatnosci");
                }

                // The method is matched by substring on the lower-cased name in a fixed order, and
                // the first hit wins: gotówka 1, karta 2, bon 3, czek 4, kredyt 5, przelew 6,
                // mobilna 7. For example, "przelew 14 dni" gives 6, and "karta bonowa" gives 2
                // because karta is tested before bon. A name matching none of them is written as
                // PlatnoscInna with the original text.
                string platnosc = naglowek["PLATNOSC_IDENTYFIKATOR"].ToString().ToLower();

                if (platnosc.IndexOf("gotówka") >= 0)
                {
                    xml.Add("FormaPlatnosci", 1);
                }
                else if (platnosc.IndexOf("karta") >= 0)
                {
                    xml.Add("FormaPlatnosci", 2);
                }
                else if (platnosc.IndexOf("bon") >= 0)
                {
                    xml.Add("FormaPlatnosci", 3);
                }
                else if (platnosc.IndexOf("czek") >= 0)
                {
                    xml.Add("FormaPlatnosci", 4);
                }
                else if (platnosc.IndexOf("kredyt") >= 0)
                {
                    xml.Add("FormaPlatnosci", 5);
                }
                else if (platnosc.IndexOf("przelew") >= 0)
                {
                    xml.Add("FormaPlatnosci", 6);
                }
                else if (platnosc.IndexOf("mobilna") >= 0)
                {
                    xml.Add("FormaPlatnosci", 7);
                }
                else
                {
                    xml.Add("PlatnoscInna", 1);
                    xml.Add("OpisPlatnosci", naglowek["PLATNOSC_IDENTYFIKATOR"]);
                }

                // Every method that does not contain gotówka adds a bank account block. On a bill
                // the block is written even when KONTO is empty.
                if (platnosc.IndexOf("gotówka") < 0)
                {
                    xml.Open("RachunekBankowy");
                    xml.Add2("NrRB", Utils.OnlyNumbersAndLetters(naglowek["KONTO"]));
                    xml.Add("SWIFT", naglowek["SWIFT"]);
                    xml.Add("NazwaBanku", naglowek["BANK"]);
                    xml.Close("RachunekBankowy");
                }
                xml.Close("Platnosc");
            }

            // The NumerDodatkowy setting label decides how the header's NUMER_DODATKOWY is
            // reported. A label containing ZAMÓWIE writes it as an order number; otherwise a label
            // containing UMOWY writes it as a contract number. A label with neither, or an empty
            // NUMER_DODATKOWY, writes nothing, and the order form wins when a label contains both.
            if (Settings.ReadString("Dokumenty", "NumerDodatkowy", "") != "" && naglowek["NUMER_DODATKOWY"].ToString() != "")
            {
                if (Settings.ReadString("Dokumenty", "NumerDodatkowy", "").ToUpper().IndexOf("ZAMÓWIE") >= 0 || Settings.ReadString("Dokumenty", "NumerDodatkowy", "").ToUpper().IndexOf("UMOWY") >= 0)
                {
                    xml.Open("WarunkiTransakcji");

                    if (Settings.ReadString("Dokumenty", "NumerDodatkowy", "").ToUpper().IndexOf("ZAMÓWIE") >= 0)
                    {
                        xml.Open("Zamowienia");
                        xml.Add("NrZamowienia", naglowek["NUMER_DODATKOWY"]);
                        xml.Close("Zamowienia");
                    }
                    else if (Settings.ReadString("Dokumenty", "NumerDodatkowy", "").ToUpper().IndexOf("UMOWY") >= 0)
                    {
                        xml.Open("Umowy");
                        xml.Add("NrUmowy", naglowek["NUMER_DODATKOWY"]);
                        xml.Close("Umowy");
                    }

                    xml.Close("WarunkiTransakcji");
                }
            }
             
            xml.Close("Fa");

            xml.Open("Stopka");

            // Multi-line remarks are flattened into one StopkaFaktury. The text is split on line
            // feeds, each piece is trimmed and the pieces are joined with ", ", so "a\r\nb"
            // becomes "a, b".
            if (naglowek["UWAGI"].ToString().Length > 0)
            {
                string[] tabUwagi = null;

                if (naglowek["UWAGI"].ToString().Length > 0)
                {
                    tabUwagi = naglowek["UWAGI"].ToString().Split('\n');
                }

                if (tabUwagi != null)
                {
                    string uwagi = "";

                    foreach (string s in tabUwagi)
                    {
                        if (uwagi.Length > 0)
                        {
                            uwagi += ", ";
                        }

                        uwagi += s.Trim();
                    }

                    xml.Open("Informacje");
                    xml.Add("StopkaFaktury", uwagi.Trim());
                    xml.Close("Informacje");
                }
            }

            // A configured share capital adds a second Informacje entry with the fixed prefix
            // "Kapitał zakładowy".
            if (!string.IsNullOrEmpty(Settings.ReadString("DaneFirmy", "Kapital", "")))
            {   
                xml.Open("Informacje");
                xml.Add("StopkaFaktury", "Kapitał zakładowy " + Settings.ReadString("DaneFirmy", "Kapital", ""));
                xml.Close("Informacje");
            }

            xml.Open("Rejestry");
            xml.Add2("KRS", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "KRS", "")));
            xml.Add2("REGON", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "REGON", "")));
            xml.Add2("BDO", Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "BDO", "")));
            xml.Close("Rejestry");
            xml.Close("Stopka");
            xml.Close("Faktura");

            return xml.ToString();
        }

        /// <summary>
        /// Checks whether the identifier and rate of a VAT summary row appear in slownikVAT for the
        /// payer's country name, using a DataTable.Select filter expression. Quotes are doubled for
        /// the filter syntax, and the rate is formatted with the invariant culture so it always
        /// uses a dot. For example, identifier "19", rate 19.5 and country "X" give IDENTYFIKATOR =
        /// '19' AND STAWKA = 19.5 AND KRAJ = 'X'. FakturaFA3Export must have loaded slownikVAT
        /// first.
        /// </summary>
        private bool CzyStawkaVatKrajuPlatnika(DataRow sumy, DataRow naglowek)
        { 
            string identyfikator = sumy["VAT_IDENTYFIKATOR"].ToString().Trim().Replace("'", "''");
            decimal stawka = Utils.ToDecimal(sumy["VAT_STAWKA"]);
            string krajPlatnika = naglowek["PLATNIK_KRAJ"].ToString().Trim().Replace("'", "''");

            string filter = "IDENTYFIKATOR = '" + identyfikator + "' AND STAWKA = " + stawka.ToString(System.Globalization.CultureInfo.InvariantCulture) + " AND KRAJ = '" + krajPlatnika + "'";

            return slownikVAT.Select(filter).Length > 0;
        }

        /// <summary>
        /// Builds the full FA (3) invoice from the header row, its POZYCJA lines, the
        /// ZESTAWIENIE_VAT summary rows and the DOKUMENT type row. It writes in schema order:
        /// header, the two parties (swapped for self-billing), any third parties, then the Fa body
        /// with dates, VAT totals, annotations, invoice kind, advance data, lines, payment,
        /// transaction terms and order, and finally the footer. Most branches test Dokument
        /// predicates on ID_DOKUMENT, so the same header fields produce different layouts for
        /// different document types.
        /// </summary>
        private string FakturaFA3Export(DataRow naglowek)
        { 
            // Reloaded on every call so that CzyStawkaVatKrajuPlatnika filters the current
            // dictionary. The two precision settings below work as in RachunekExport.
            slownikVAT = DataBase.Select("*","VAT", "", "");
            int iloscPoPrzecinku = Settings.ReadInt("Ogolne", "PrecyzjaJM", 0);
            int iloscPoPrzecinkuIlosc = Settings.ReadInt("Ogolne", "PrecyzjaCen", 0);

            DataTable pozycje;
            // Component lines and lines that refer to another document are left out here; final
            // invoices read the referring lines separately. Jet stores true as -1, while engines
            // that store it as 1 sort the other way, so DESC on Jet and ascending elsewhere both
            // put lines with ROZNICOWA false before true within the same LP.
            if (DataBase.DataBaseEngine == DataBaseEngine.Jet)
            {
                pozycje = DataBase.Select("*", "POZYCJA",
                    string.Format("ID_NAGLOWEK = {0} AND (SKLADNIK = FALSE OR SKLADNIK IS NULL) AND (DOTYCZY_DOKUMENTU = FALSE OR DOTYCZY_DOKUMENTU IS NULL)", naglowek["ID_NAGLOWEK"]), "LP, ROZNICOWA DESC");
            }
            else
            {
                pozycje = DataBase.Select("*", "POZYCJA",
                    string.Format("ID_NAGLOWEK = {0} AND (SKLADNIK = FALSE OR SKLADNIK IS NULL) AND (DOTYCZY_DOKUMENTU = FALSE OR DOTYCZY_DOKUMENTU IS NULL)", naglowek["ID_NAGLOWEK"]), "LP, ROZNICOWA");
            }

            // Only summary rows with RODZAJ = 1 feed the VAT totals below.
            DataTable sumy = DataBase.Select("*", "ZESTAWIENIE_VAT",
                string.Format("RODZAJ = 1 AND ID_NAGLOWEK = {0}", naglowek["ID_NAGLOWEK"]), "");

            // The DOKUMENT row supplies type-level texts used later: INFORMACJA and ZWOLNIENIE for
            // the exemption basis and NUMER_DODATKOWY as the label for transaction terms. The code
            // reads it directly, so a row must exist for the type.
            DataRow dokument = DataBase.TopSelect("*", "DOKUMENT",
                "ID_DOKUMENT = " + naglowek["ID_DOKUMENT"]);

            XMLBuilder xml = new XMLBuilder();
            xml.Open("Faktura",
                    "xmlns:def", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/01/05/eD/DefinicjeTypy/",
                    "xmlns", "http://crd.gov.pl/wzor/2025/06/25/13775/");

            xml.Open("Naglowek");
            xml.Add("KodFormularza", "FA", "kodSystemowy", "FA (3)", "wersjaSchemy", "1-0E");
            xml.Add("WariantFormularza", 3);

            xml.Add("DataWytworzeniaFa", Utils.ToDateTimeJPKString());

            xml.Add("SystemInfo", Main.Title + " - " + Main.Subtitle);
            xml.Close("Naglowek");

            // A normal invoice puts the firm in Podmiot1 and the payer in Podmiot2. Self-billing,
            // flagged on the header or implied by the document type, swaps them: the payer becomes
            // Podmiot1 with country PL, the firm becomes Podmiot2, and the country and identifier
            // helpers are not used.
            if (!Utils.ToBool(naglowek["SAMOFAKTUROWANIE"]) && !Dokument.Samofakturowanie(naglowek["ID_DOKUMENT"]))
            {
                xml.Open("Podmiot1");
                xml.Open("DaneIdentyfikacyjne");
                // The firm's identity and address come from the FIRMA_* snapshot on the header,
                // while its email and phone still come from the DaneFirmy settings.
                xml.Add2("NIP", Utils.OnlyNumbers(naglowek["FIRMA_NIP"]));
                xml.Add("Nazwa", naglowek["FIRMA_NAZWA"]);
                xml.Close("DaneIdentyfikacyjne");

                xml.Open("Adres");
                xml.Add("KodKraju", "PL");
                xml.Add("AdresL1", naglowek["FIRMA_ADRES"]);
                xml.Add("AdresL2", naglowek["FIRMA_KOD"].ToString() + " " + naglowek["FIRMA_MIEJSCOWOSC"].ToString());
                xml.Add("GLN", naglowek["FIRMA_GLN"]);
                xml.Close("Adres");

                xml.Open("DaneKontaktowe");
                xml.Add("Email", Settings.ReadString("DaneFirmy", "Email", ""));
                xml.Add2("Telefon", Utils.Substring(Settings.ReadString("DaneFirmy", "Telefon", ""), 16));
                xml.Close("DaneKontaktowe");
                xml.Close("Podmiot1");

                xml.Open("Podmiot2");
                xml.Open("DaneIdentyfikacyjne");
                // As on the bill, one resolved country code feeds both the identifier and the
                // address.
                string kodKrajuOdbiorca = PobierzKodKrajuAdresu(naglowek["PLATNIK_KRAJ"], naglowek["PLATNIK_NIP"]);
                DodajIdentyfikatorPodmiotu(xml, naglowek["PLATNIK_NIP"], kodKrajuOdbiorca, false);
                xml.Add("Nazwa", naglowek["PLATNIK_NAZWA"]);
                xml.Close("DaneIdentyfikacyjne");

                if (naglowek["PLATNIK_ADRES"].ToString() != "" || naglowek["PLATNIK_KOD"].ToString() != "" || naglowek["PLATNIK_MIEJSCOWOSC"].ToString() != "")
                {
                    xml.Open("Adres");
                    xml.Add("KodKraju", kodKrajuOdbiorca);
                    xml.Add("AdresL1", naglowek["PLATNIK_ADRES"]);
                    xml.Add("AdresL2", naglowek["PLATNIK_KOD"].ToString() + " " + naglowek["PLATNIK_MIEJSCOWOSC"].ToString());
                    xml.Add("GLN", naglowek["PLATNIK_GLN"]);
                    xml.Close("Adres");
                }

                xml.Open("DaneKontaktowe");
                xml.Add("Email", naglowek["ADRESAT_EMAIL"]);
                xml.Close("DaneKontaktowe");

                if (Utils.ToBool(naglowek["JST"]))
                {
                    xml.Add("JST", 1);
                }
                else
                {
                    xml.Add("JST", 2);
                }

                // GV is 1 when the header marks a VAT group and 2 otherwise, following the same
                // 1/2 pattern as JST.
                if (Utils.ToBool(naglowek["GRUPA_VAT"]))
                {
                    xml.Add("GV", 1);
                }
                else
                {
                    xml.Add("GV", 2);
                }

                xml.Close("Podmiot2");
            }
            else
            {

                xml.Open("Podmiot1");
                xml.Open("DaneIdentyfikacyjne");
                // In the self-billing branch, the payer's NIP is written as digits only, with no
                // EU or foreign handling, and its address always has country PL.
                xml.Add("NIP", Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]));
                xml.Add("Nazwa", naglowek["PLATNIK_NAZWA"]);
                xml.Close("DaneIdentyfikacyjne");

                if (naglowek["PLATNIK_ADRES"].ToString() != "" || naglowek["PLATNIK_KOD"].ToString() != "" || naglowek["PLATNIK_MIEJSCOWOSC"].ToString() != "")
                {
                    xml.Open("Adres");
                    xml.Add("KodKraju", "PL");
                    xml.Add("AdresL1", naglowek["PLATNIK_ADRES"]);
                    xml.Add("AdresL2", naglowek["PLATNIK_KOD"].ToString() + " " + naglowek["PLATNIK_MIEJSCOWOSC"].ToString());
                    xml.Add("GLN", naglowek["PLATNIK_GLN"]);
                    xml.Close("Adres");
                }

                xml.Open("DaneKontaktowe");
                xml.Add("Email", naglowek["ADRESAT_EMAIL"]);
                xml.Close("DaneKontaktowe");
                xml.Close("Podmiot1");

                xml.Open("Podmiot2");
                xml.Open("DaneIdentyfikacyjne");
                xml.Add2("NIP", Utils.OnlyNumbers(naglowek["FIRMA_NIP"]));
                xml.Add("Nazwa", naglowek["FIRMA_NAZWA"]);
                xml.Close("DaneIdentyfikacyjne");

                xml.Open("Adres");
                xml.Add("KodKraju", "PL");
                xml.Add("AdresL1", naglowek["FIRMA_ADRES"]);
                xml.Add("AdresL2", naglowek["FIRMA_KOD"].ToString() + " " + naglowek["FIRMA_MIEJSCOWOSC"].ToString());
                xml.Add("GLN", naglowek["FIRMA_GLN"]);
                xml.Close("Adres");

                xml.Open("DaneKontaktowe");
                xml.Add("Email", Settings.ReadString("DaneFirmy", "Email", ""));
                xml.Add2("Telefon", Utils.Substring(Settings.ReadString("DaneFirmy", "Telefon", ""), 16));
                xml.Close("DaneKontaktowe");

                if (Utils.ToBool(naglowek["JST"]))
                {
                    xml.Add("JST", 1);
                }
                else
                {
                    xml.Add("JST", 2);
                }

                if (Utils.ToBool(naglowek["GRUPA_VAT"]))
                {
                    xml.Add("GV", 1);
                }
                else
                {
                    xml.Add("GV", 2);
                }

                xml.Close("Podmiot2");
            }

            // Third parties can come from three sources, all written as repeated Podmiot3 elements
            // in this order: the header's PODMIOT3_* fields, the Wystawca settings, and each
            // NAGLOWEK_PODMIOT3 row. Only the first and last sources go through the country and
            // identifier helpers, with IDWew allowed.
            if (Utils.OnlyNumbers(naglowek["PODMIOT3_NIP"]).Length > 0 || naglowek["PODMIOT3_NAZWA"].ToString() != "")
            {
                xml.Open("Podmiot3");
                xml.Open("DaneIdentyfikacyjne");
                string kodKrajuPodmiot3 = PobierzKodKrajuAdresu(naglowek["PODMIOT3_KRAJ"], naglowek["PODMIOT3_NIP"]);
                DodajIdentyfikatorPodmiotu(xml, naglowek["PODMIOT3_NIP"], kodKrajuPodmiot3, true);
                xml.Add("Nazwa", naglowek["PODMIOT3_NAZWA"]);
                xml.Close("DaneIdentyfikacyjne");

                if (naglowek["PODMIOT3_ADRES"].ToString() != "" || naglowek["PODMIOT3_KOD"].ToString() != "" || naglowek["PODMIOT3_MIEJSCOWOSC"].ToString() != "")
                {
                    xml.Open("Adres");
                    xml.Add("KodKraju", kodKrajuPodmiot3);
                    xml.Add("AdresL1", naglowek["PODMIOT3_ADRES"]);
                    xml.Add("AdresL2", naglowek["PODMIOT3_KOD"].ToString() + " " + naglowek["PODMIOT3_MIEJSCOWOSC"].ToString());
                    xml.Add("GLN", naglowek["PODMIOT3_GLN"]);
                    xml.Close("Adres");
                }

                if (Utils.ToInt(naglowek["PODMIOT3_ROLA"]) > 0)
                {
                    xml.Add("Rola", naglowek["PODMIOT3_ROLA"]);
                }

                xml.Close("Podmiot3");
            }

            //Podmiot3 - dodatkowy
            if (Settings.ReadString("Wystawca", "NIP", "").Length > 0 &&
                Utils.OnlyNumbers(Settings.ReadString("Wystawca", "NIP", "")) != Utils.OnlyNumbers(naglowek["FIRMA_NIP"]))
            {
                //Firma
                xml.Open("Podmiot3");
                // The Wystawca settings add a Podmiot3 only when their NIP is set and its digits
                // differ from the firm's NIP digits, so an issuer that matches the seller is not
                // repeated. Its address is always PL, and Rola is written as the raw setting text
                // when that setting's integer value is positive.
                xml.Open("DaneIdentyfikacyjne");
                xml.Add("NIP", Utils.OnlyNumbers(Settings.ReadString("Wystawca", "NIP", "")));
                xml.Add("Nazwa", Settings.ReadString("Wystawca", "NazwaFirmy", ""));
                xml.Close("DaneIdentyfikacyjne");

                if (Settings.ReadString("Wystawca", "Adres", "") != "" || Settings.ReadString("Wystawca", "Kod", "") != "" || Settings.ReadString("Wystawca", "Miejscowosc", "") != "")
                {
                    xml.Open("Adres");
                    xml.Add("KodKraju", "PL");
                    xml.Add("AdresL1", Settings.ReadString("Wystawca", "Adres", ""));
                    xml.Add("AdresL2", Settings.ReadString("Wystawca", "Kod", "") + " " + Settings.ReadString("Wystawca", "Miejscowosc", ""));
                    xml.Add("GLN", Settings.ReadString("Wystawca", "GLN", ""));
                    xml.Close("Adres");
                }

                if (Settings.ReadInt("Wystawca", "Rola", 0) > 0)
                {
                    xml.Add("Rola", Settings.ReadString("Wystawca", "Rola", ""));
                }

                xml.Close("Podmiot3");
            }

            // Each extra party row gets its own country lookup, so rows with different countries
            // are coded independently.
            foreach (DataRow row in DataBase.Select("*","NAGLOWEK_PODMIOT3", string.Format("ID_NAGLOWEK = {0}", naglowek["ID_NAGLOWEK"]), "").Rows)
            {
                xml.Open("Podmiot3");
                xml.Open("DaneIdentyfikacyjne");
                string kodKrajuPodmiot3 = PobierzKodKrajuAdresu(row["KRAJ"], row["NIP"]);
                DodajIdentyfikatorPodmiotu(xml, row["NIP"], kodKrajuPodmiot3, true);
                xml.Add("Nazwa", row["NAZWA"]);
                xml.Close("DaneIdentyfikacyjne");

                if (row["ADRES"].ToString() != "" || row["KOD"].ToString() != "" || row["MIEJSCOWOSC"].ToString() != "")
                {
                    xml.Open("Adres");
                    xml.Add("KodKraju", kodKrajuPodmiot3);
                    xml.Add("AdresL1", row["ADRES"]);
                    xml.Add("AdresL2", row["KOD"].ToString() + " " + row["MIEJSCOWOSC"].ToString());
                    xml.Add("GLN", row["GLN"]);
                    xml.Close("Adres");
                }

                if (Utils.ToInt(row["ROLA"]) > 0)
                {
                    xml.Add("Rola", row["ROLA"]);
                }

                xml.Close("Podmiot3");
            }

            xml.Open("Fa");
            xml.Add("KodWaluty", naglowek["WALUTA_IDENTYFIKATOR"]);
            xml.Add("P_1", Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]));
            xml.Add("P_1M", naglowek["MIEJSCE_WYSTAWIENIA"]);
            xml.Add("P_2", naglowek["NUMER"]);

            // For document type 22, the WZ numbers are taken from DOTYCZY_DOKUMENTOW by rewriting
            // the text. "Wydanie na zewnątrz (WZ) nr A1 z D1, Wydanie na zewnątrz (WZ) nr A2 z D2"
            // becomes "|A1?D1, |A2?D2", then "|A1?D1|A2?D2". The leading bar is then cut off, and
            // splitting on | and then ? yields WZ elements A1 and A2. Substring(1) drops the first
            // character whatever it is, so the text is expected to start with that prefix.
            if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == 22 && naglowek["DOTYCZY_DOKUMENTOW"].ToString() != "")
            {
                foreach (string dotyczy in naglowek["DOTYCZY_DOKUMENTOW"].ToString().Replace("Wydanie na zewnątrz (WZ) nr ", "|").Replace(" z ", "?").Replace(", |", "|").Substring(1).Split('|'))
                {
                    string[] elementyDotyczy = dotyczy.Split('?');

                    if (elementyDotyczy.Length > 0)
                    {
                        xml.Add("WZ", elementyDotyczy[0]);
                    }
                }
            }

            // The sale date is written only for types that have one and are not advance invoices.
            // DrukujDataSprzedazy -1 always writes P_6, and 0 writes it only when its formatted
            // date differs from the issue date. 2 writes the whole calendar month of the sale as
            // OkresFa, so a sale on the 15th of a 30-day month gives the 1st to the 30th. Any
            // other value writes nothing.
            if (Dokument.JestDataSprzedazy(naglowek["ID_DOKUMENT"]) && !Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
            {
                if (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == -1 || (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == 0 && Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]) != Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"])))
                {
                    xml.Add("P_6", Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]));
                }
                else if (Settings.ReadInt("Wydruk", "DrukujDataSprzedazy", 0) == 2)
                {
                    DateTime dataSprzedazy = Utils.ToDate(naglowek["DATA_SPRZEDAZY"]);
                    DateTime dataSprzedazyOd = new DateTime(dataSprzedazy.Year, dataSprzedazy.Month, 1);
                    // Adding one month to the first day and then stepping back one day lands on
                    // the last day of the sale month, including February in leap years.
                    DateTime dataSprzedazyDo = dataSprzedazyOd.AddMonths(1).AddDays(-1);

                    xml.Open("OkresFa");
                    xml.Add("P_6_Od", Utils.ToDateString(dataSprzedazyOd));
                    xml.Add("P_6_Do", Utils.ToDateString(dataSprzedazyDo));
                    xml.Close("OkresFa");
                }
            }

            // Every type except margin documents gets VAT totals; a margin document instead
            // reports only P_13_11 with the gross sum. Rates 23, 8, 5 and 4 map to P_13_1..P_13_4
            // and P_14_1..P_14_4, and each matching summary row adds its own pair, plus the PLN
            // VAT in the W variant for foreign-currency types. One loop per rate keeps the output
            // grouped by rate whatever the row order.
            if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
            {
                foreach (DataRow row in sumy.Rows)
                {
                    if (Utils.ToFloat(row["VAT_STAWKA"]) == 23)
                    {
                        xml.Add("P_13_1", row["WARTOSC_NETTO"]);
                        xml.Add("P_14_1", row["WARTOSC_VAT"]);

                        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                        {
                            xml.Add("P_14_1W", row["WARTOSC_VAT_PLN"]);
                        }
                    }
                }

                foreach (DataRow row in sumy.Rows)
                {
                    if (Utils.ToFloat(row["VAT_STAWKA"]) == 8)
                    {
                        xml.Add("P_13_2", row["WARTOSC_NETTO"]);
                        xml.Add("P_14_2", row["WARTOSC_VAT"]);

                        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                        {
                            xml.Add("P_14_2W", row["WARTOSC_VAT_PLN"]);
                        }
                    }
                }

                foreach (DataRow row in sumy.Rows)
                {
                    if (Utils.ToFloat(row["VAT_STAWKA"]) == 5)
                    {
                        xml.Add("P_13_3", row["WARTOSC_NETTO"]);
                        xml.Add("P_14_3", row["WARTOSC_VAT"]);

                        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                        {
                            xml.Add("P_14_3W", row["WARTOSC_VAT_PLN"]);
                        }
                    }
                }

                foreach (DataRow row in sumy.Rows)
                {
                    if (Utils.ToFloat(row["VAT_STAWKA"]) == 4)
                    {
                        xml.Add("P_13_4", row["WARTOSC_NETTO"]);
                        xml.Add("P_14_4", row["WARTOSC_VAT"]);

                        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                        {
                            xml.Add("P_14_4W", row["WARTOSC_VAT_PLN"]);
                        }
                    }
                }

                // P_13_5 applies only when the payer's country passes Utils.IsUECountry, is not
                // the text POLSKA, and the payer has no NIP, and the document is neither an
                // intra-EU supply nor an export. Rows with a non-zero rate that the VAT dictionary
                // lists for that country add their PLN net and VAT. For example, rows 100/19 and
                // 50/9.5 give P_13_5 150 and P_14_5 28.5. The pair is written only when both sums
                // are non-zero.
                string krajPlatnika = naglowek["PLATNIK_KRAJ"].ToString().Trim();
                string nipPlatnika = naglowek["PLATNIK_NIP"].ToString().Trim();

                bool platnikUE = Utils.IsUECountry(krajPlatnika) &&
                                !krajPlatnika.Equals("POLSKA", StringComparison.OrdinalIgnoreCase) &&
                                string.IsNullOrWhiteSpace(nipPlatnika);

                if (platnikUE && !Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && !Dokument.Eksport(naglowek["ID_DOKUMENT"]))
                {
                    decimal sumaUEVatStopa = 0;
                    decimal sumaUEPodatek = 0;

                    foreach (DataRow row in sumy.Rows)
                    {
                        if (Utils.ToDecimal(row["VAT_STAWKA"]) != 0 && CzyStawkaVatKrajuPlatnika(row, naglowek))
                        {
                            sumaUEVatStopa += Utils.ToDecimal(row["WARTOSC_NETTO_PLN"]);
                            sumaUEPodatek += Utils.ToDecimal(row["WARTOSC_VAT_PLN"]);
                        }
                    }

                    if (sumaUEVatStopa != 0 && sumaUEPodatek != 0)
                    {
                        xml.Add("P_13_5", sumaUEVatStopa);
                        xml.Add("P_14_5", sumaUEPodatek);
                    }
                }

                // Zero-rate rows are split into three buckets, comparing identifiers after
                // Utils.OnlyNumbersAndLetters and lower-casing. A plain "0" follows the document
                // type: export first, then intra-EU supply, else reszta0. Explicit codes decide on
                // their own: 0ex, 0export and 0exp go to kraj0, 0wdt to ue0, 0kr and 0kraj to
                // reszta0. On an export document, rows "0" 100 and "0wdt" 50 give P_13_6_3 100 and
                // P_13_6_2 50. Each bucket is written only when it is non-zero.
                bool jestKraj = Dokument.Eksport(naglowek["ID_DOKUMENT"]);
                bool jestUE = Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]);

                decimal reszta0 = 0;
                decimal ue0 = 0;
                decimal kraj0 = 0;

                foreach (DataRow row in sumy.Rows)
                {
                    string identyfikator = Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"].ToString()).ToLower();
                    decimal netto = Utils.ToDecimal(row["WARTOSC_NETTO"]);

                    if (identyfikator == "0")
                    {
                        if (jestKraj)
                        {
                            kraj0 += netto;
                        }
                        else if (jestUE)
                        {
                            ue0 += netto;
                        }
                        else
                        {
                            reszta0 += netto;
                        }
                    }
                    else if (identyfikator == "0ex" || identyfikator == "0export" || identyfikator == "0exp")
                    {
                        kraj0 += netto;
                    }
                    else if (identyfikator == "0wdt")
                    {
                        ue0 += netto;
                    }
                    else if (identyfikator == "0kr" || identyfikator == "0kraj")
                    {
                        reszta0 += netto;
                    }
                }

                if (reszta0 != 0)
                {
                    xml.Add("P_13_6_1", reszta0);
                }

                if (ue0 != 0)
                {
                    xml.Add("P_13_6_2", ue0);
                }

                if (kraj0 != 0)
                {
                    xml.Add("P_13_6_3", kraj0);
                }

                // Simple bills report their whole gross sum as exempt in P_13_7. Other
                // documents take the net value of the "zw" rows only.
                if (!Dokument.Rachunek(naglowek["ID_DOKUMENT"]))
                {
                    foreach (DataRow row in sumy.Rows)
                    {
                        if (Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"].ToString()).ToLower() == "zw")
                        {
                            xml.Add("P_13_7", row["WARTOSC_NETTO"]);
                        }
                    }
                }
                else
                {
                    // For a simple bill the gross sum in the document currency is used, not the net rows.
                    xml.Add("P_13_7", naglowek["SUMA_BRUTTO"]);
                }

                // Rows with npi, npii and oo each add their own net value, one element per
                // matching row, to P_13_8, P_13_9 and P_13_10.
                foreach (DataRow row in sumy.Rows)
                {
                    if (Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"].ToString()).ToLower() == "npi")
                    {
                        xml.Add("P_13_8", row["WARTOSC_NETTO"]);
                    }
                }

                foreach (DataRow row in sumy.Rows)
                {
                    if (Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"].ToString()).ToLower() == "npii")
                    {
                        xml.Add("P_13_9", row["WARTOSC_NETTO"]);
                    }
                }

                foreach (DataRow row in sumy.Rows)
                {
                    if (Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"].ToString()).ToLower() == "oo")
                    {
                        xml.Add("P_13_10", row["WARTOSC_NETTO"]);
                    }
                }
            }
            else
            {
                if (Dokument.Marza(naglowek["ID_DOKUMENT"]))
                {
                    xml.Add("P_13_11", naglowek["SUMA_BRUTTO"]);
                }
            }

            // P_15 is the header's gross sum for every document type, margin documents included.
            xml.Add("P_15", naglowek["SUMA_BRUTTO"]);

            // The exchange rate is written for a foreign-currency document not in PLN in two
            // cases. The first is when the DrukujZestawienieVATPLN setting is on and the document
            // is not an export, with intra-EU supplies also needing DrukujKursWDT. The second is
            // when the header's PLN_NA_WALUTOWYCH flag is set. In all other cases KursWalutyZ is
            // left out, even on foreign-currency documents.
            if (
                (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) &&
                naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "PLN" &&
                Settings.ReadBool("Wydruk", "DrukujZestawienieVATPLN", false) &&
                !Dokument.Eksport(naglowek["ID_DOKUMENT"]) &&
                (!Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) ||
                (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]) && Settings.ReadBool("Wydruk", "DrukujKursWDT", false))))
                ||
                (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) &&
                Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]) &&
                naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "PLN")
            )
            {
                xml.Add2("KursWalutyZ", Utils.ToDoubleStringDot(naglowek["WALUTA_KURS"], 4)); //Musi być wypełniony jeżeli jest walutowy
            }

            // One pass over the lines sets three document-level flags. Any TP procedure line later
            // adds TP 1, any TT_D line sets P_23 to 1, and any line with identifier ZW switches
            // the exemption annotation to the type's ZWOLNIENIE text.
            bool dotyczyPZBLubLMP = false;
            bool wyliczGTU12 = false;
            bool mrT = false;
            foreach (DataRow row in pozycje.Rows)
            {
                if (Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) == "TP")
                {
                    dotyczyPZBLubLMP = true;
                }

                if (Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) == "TT_D")
                {
                    wyliczGTU12 = true;
                }

                if (Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"]).ToUpper() == "ZW")
                {
                    mrT = true;
                }
            }

            // Each annotation below is 1 when its condition holds and 2 otherwise. P_16 follows
            // the MetodaKasowa setting, P_17 self-billing, P_18 reverse charge on the header or
            // type, and P_18A the split payment flag.
            xml.Open("Adnotacje");
            if (Settings.ReadBool("DaneFirmy", "MetodaKasowa", false))
            {
                xml.Add("P_16", 1);
            }
            else
            {
                xml.Add("P_16", 2);
            }
             
            if (Utils.ToBool(naglowek["SAMOFAKTUROWANIE"]) || Dokument.Samofakturowanie(naglowek["ID_DOKUMENT"]))
            {
                xml.Add("P_17", 1);
            }
            else
            {
                xml.Add("P_17", 2);
            }

            if (Utils.ToBool(naglowek["ODWROTNE_OBCIAZENIE"]) || Dokument.OdwrotneObciazenie(naglowek["ID_DOKUMENT"]))
            {
                xml.Add("P_18", 1);
            }
            else
            {
                xml.Add("P_18", 2);
            }

            if (Utils.ToBool(naglowek["SPLIT_PAYMENT"]))
            {
                xml.Add("P_18A", 1);
            }
            else
            {
                xml.Add("P_18A", 2);
            }

            // Exactly one Zwolnienie form is written. A simple-bill type uses the DOKUMENT
            // INFORMACJA text, a document with any ZW line uses ZWOLNIENIE, and all others get
            // P_19N.
            if (Dokument.Rachunek(naglowek["ID_DOKUMENT"]))
            {
                xml.Open("Zwolnienie");
                xml.Add("P_19", 1);
                xml.Add("P_19A", dokument["INFORMACJA"]);
                xml.Close("Zwolnienie");
            }
            else if (mrT)
            {
                xml.Open("Zwolnienie");
                xml.Add("P_19", 1);
                xml.Add("P_19A", dokument["ZWOLNIENIE"]);
                xml.Close("Zwolnienie");
            }
            else
            {
                xml.Open("Zwolnienie");
                xml.Add("P_19N", 1);
                xml.Close("Zwolnienie");
            }

            xml.Open("NoweSrodkiTransportu");
            xml.Add("P_22N", 1);
            xml.Close("NoweSrodkiTransportu");

            if (wyliczGTU12)
            {
                xml.Add("P_23", 1);
            }
            else
            {
                xml.Add("P_23", 2);
            }

            xml.Open("PMarzy");
            {
                // A margin document gets P_PMarzy 1. The StopkaMarza setting then adds one
                // sub-marker, with values 1 to 4 selecting P_PMarzy_2, P_PMarzy_3_1, P_PMarzy_3_2
                // or P_PMarzy_3_3; 0 or any other value adds none. Documents that are not margin
                // documents get P_PMarzyN.
                if (Dokument.Marza(naglowek["ID_DOKUMENT"]))
                {
                    
                    xml.Add("P_PMarzy", 1);

                switch (Settings.ReadInt("Wydruk", "StopkaMarza", 0))
                {
                    case 1:
                        xml.Add("P_PMarzy_2", 1);
                        break;
                    case 2:
                        xml.Add("P_PMarzy_3_1", 1);
                        break;
                    case 3:
                        xml.Add("P_PMarzy_3_2", 1);
                        break;
                    case 4:
                        xml.Add("P_PMarzy_3_3", 1);
                        break;
                }
            } else {

                    xml.Add("P_PMarzyN", 1);
                }
            }

            xml.Close("PMarzy");            
            xml.Close("Adnotacje");


            // The first two branches exclude corrections, so a correction of an advance or final
            // invoice reaches the third branch and becomes KOR_ZAL or KOR_ROZ. Any other
            // correction is KOR, an uncorrected advance is ZAL, an uncorrected final invoice is
            // ROZ, and everything else is VAT.
            if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]) && !Dokument.Korekta(naglowek["ID_DOKUMENT"]))
            {
                xml.Add("RodzajFaktury", "ZAL");
            }
            else if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]) && !Dokument.Korekta(naglowek["ID_DOKUMENT"]))
            {
                xml.Add("RodzajFaktury", "ROZ");
            }
            else if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
            {
                if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
                {
                    xml.Add("RodzajFaktury", "KOR_ZAL");
                }
                else if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]))
                {
                    xml.Add("RodzajFaktury", "KOR_ROZ");
                }
                else
                {
                    xml.Add("RodzajFaktury", "KOR");
                }

                xml.Add("PrzyczynaKorekty", naglowek["POWOD_KOREKTY"]);
                xml.Add("TypKorekty", naglowek["TYP_KOREKTY"]);

                // A correction covering several invoices parses DOTYCZY_DOKUMENTOW: " nr " becomes
                // |, " z " becomes ? and commas become |. So "Faktura nr F1 z D1, Faktura nr F2 z
                // D2" splits into "Faktura", "F1?D1", " Faktura" and "F2?D2". Only pieces with
                // exactly one ? produce a DaneFaKorygowanej, giving F1 dated D1 and F2 dated D2.
                if (Utils.ToBool(naglowek["DOTYCZY_WIELU"]))
                {
                    foreach (string dotyczy in naglowek["DOTYCZY_DOKUMENTOW"].ToString().Replace(" nr ", "|").Replace(" z ", "?").Replace(",", "|").Split('|'))
                    {
                        string[] elementyDotyczy = dotyczy.Split('?');

                        if (elementyDotyczy.Length == 2)
                        {
                            string numerDokumentuKorygowanego = elementyDotyczy[0];
                            string dataWystawieniaDokumentuKorygowanego = elementyDotyczy[1];
                            // The KSeF number of each corrected invoice is looked up by its number
                            // among types that are not corrections. The issue date must fall from
                            // the start of that day up to, but not including, the next day. When
                            // nothing is found, NrKSeFN is written instead.
                            string ksefKorygowanyDokument = Utils.ToString(DataBase.SimpleSelect(
                                "KSEF_REFERENCE_NUMBER",
                                "NAGLOWEK",
                                "NOT ID_DOKUMENT IN (" + Dokument.DokumentyKorekty() + ") AND NUMER = '" + numerDokumentuKorygowanego.Replace("'", "''") + "' AND DATA_WYSTAWIENIA >= " + Utils.ToOADateString(dataWystawieniaDokumentuKorygowanego) + " AND DATA_WYSTAWIENIA < " + Utils.ToOADateString(Utils.ToDate(dataWystawieniaDokumentuKorygowanego).AddDays(1))));

                            xml.Open("DaneFaKorygowanej");
                            xml.Add("DataWystFaKorygowanej", Utils.ToDateString(dataWystawieniaDokumentuKorygowanego));
                            xml.Add("NrFaKorygowanej", numerDokumentuKorygowanego);

                            if (ksefKorygowanyDokument.ToString().Length > 0)
                            {
                                xml.Add("NrKSeF", 1);
                                xml.Add("NrKSeFFaKorygowanej", ksefKorygowanyDokument);
                            }
                            else
                            {
                                xml.Add("NrKSeFN", 1);
                            }

                            xml.Close("DaneFaKorygowanej");
                        }
                    }
                }
                else
                {
                    xml.Open("DaneFaKorygowanej");
                    xml.Add("DataWystFaKorygowanej", Utils.ToDateString(naglowek["DATA_KOREKTY"]));
                    xml.Add("NrFaKorygowanej", naglowek["NUMER_KOREKTY"]);

                    if (naglowek["KSEF_KORYGOWANA"].ToString().Length > 0)
                    {
                        xml.Add("NrKSeF", 1);
                        xml.Add("NrKSeFFaKorygowanej", naglowek["KSEF_KORYGOWANA"]);
                    }
                    else
                    {
                        xml.Add("NrKSeFN", 1);
                    }

                    xml.Close("DaneFaKorygowanej");
                }
            }
            else
            {
                xml.Add("RodzajFaktury", "VAT");
            }

            // Final invoices list the advances they settle. Each referring line must be named
            // "Faktura zaliczkowa nr <number> z dnia ..."; a name without " z dnia" makes IndexOf
            // return -1 and Substring throw. The extracted number finds the advance header among
            // types 21, 220, 252 and 253, and a found advance adds its DATA_ZALICZKI and ZALICZKA.
            // With no referring lines, the header's own advance date and amount are used.
            if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]))
            {
                DataTable z = DataBase.Select("*", "POZYCJA", string.Format("ID_NAGLOWEK = {0} AND DOTYCZY_DOKUMENTU = TRUE", naglowek["ID_NAGLOWEK"]), "");
                if (z.Rows.Count > 0)
                {
                    foreach (DataRow row in z.Rows)
                    {
                        string numer = row["NAZWA"].ToString();

                        numer = numer.Replace("Faktura zaliczkowa nr ", "");
                        numer = numer.Substring(0, numer.IndexOf(" z dnia"));

                        DataRow zaliczka = DataBase.TopSelect("*", "NAGLOWEK", "NUMER = '" + numer.Replace("'", "''") + "' AND ID_DOKUMENT IN (21, 220, 252, 253)");

                        if (zaliczka != null)
                        {
                            xml.Open("ZaliczkaCzesciowa");
                            xml.Add("P_6Z", Utils.ToDateString(zaliczka["DATA_ZALICZKI"]));
                            xml.Add("P_15Z", Utils.ToDecimal(zaliczka["ZALICZKA"]));
                            xml.Close("ZaliczkaCzesciowa");
                        }
                    }
                }
                else
                {
                    xml.Open("ZaliczkaCzesciowa");
                    xml.Add("P_6Z", Utils.ToDateString(naglowek["DATA_ZALICZKI"]));
                    xml.Add("P_15Z", Utils.ToDecimal(naglowek["ZALICZKA"]));
                    xml.Close("ZaliczkaCzesciowa");
                }
            } 

            // Only type 15 gets FP = 1 here.
            if (Utils.ToLong(naglowek["ID_DOKUMENT"]) == 15)
            {
                xml.Add("FP", 1);
            }
            
            // TP comes from the header's related-party flag or from any TP procedure line found
            // earlier.
            if (Utils.ToBool(naglowek["PODMIOT_POWIAZANY"]) | dotyczyPZBLubLMP)
            {
                xml.Add("TP", 1);
            }

            // A foreign-currency document showing PLN amounts gets two fixed key/value notes: the
            // amount to pay in PLN to 2 decimals, and the exchange-rate table name with its date.
            // Any free notes from DODATKOWY_OPIS follow.
            if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["WALUTA_IDENTYFIKATOR"].ToString() != "PLN" && Utils.ToBool(naglowek["PLN_NA_WALUTOWYCH"]))
            {
                xml.Open("DodatkowyOpis");
                xml.Add("Klucz", "Do zapłaty w PLN");
                xml.Add("Wartosc", Utils.ToCurrencyString(naglowek["DO_ZAPLATY_PLN"], 2));
                xml.Close("DodatkowyOpis");
                xml.Open("DodatkowyOpis");
                xml.Add("Klucz", "Zastosowana tabela kursowa NBP");
                xml.Add("Wartosc", naglowek["WALUTA_TABELA"] + " z dnia " + Utils.ToDateString(naglowek["WALUTA_DATA"]));
                xml.Close("DodatkowyOpis");
            }

            DataTable dodatkowyOpis = DataBase.Select("*","DODATKOWY_OPIS", string.Format("ID_NAGLOWEK = {0}", naglowek["ID_NAGLOWEK"]), ""); 
            foreach (DataRow row in dodatkowyOpis.Rows)
            {
                xml.Open("DodatkowyOpis");
                xml.Add2("NrWiersza", row["LP"].ToString());
                xml.Add2("Klucz", row["KLUCZ"].ToString());
                xml.Add2("Wartosc", row["WARTOSC"].ToString());
                xml.Close("DodatkowyOpis");
            }

            // Advance invoices write no FaWiersz lines; their lines are repeated in the Zamowienie
            // block further down instead. Final invoices first reference each settled advance by
            // its KSeF number when it has one, and otherwise by NrKSeFZN with its plain number.
            if (!Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
            { 
                if (Dokument.Koncowa(naglowek["ID_DOKUMENT"]))
                {
                    DataTable z = DataBase.Select("*", "POZYCJA", string.Format("ID_NAGLOWEK = {0} AND DOTYCZY_DOKUMENTU = TRUE", naglowek["ID_NAGLOWEK"]), "");
                    if (z.Rows.Count > 0)
                    {
                        foreach (DataRow row in z.Rows)
                        {
                            string numer = row["NAZWA"].ToString();

                            numer = numer.Replace("Faktura zaliczkowa nr ", "");
                            numer = numer.Substring(0, numer.IndexOf(" z dnia"));

                            DataRow zaliczka = DataBase.TopSelect("*", "NAGLOWEK", "NUMER = '" + numer.Replace("'", "''") + "' AND ID_DOKUMENT IN (21, 220, 252, 253)");

                            if (zaliczka != null)
                            {
                                xml.Open("FakturaZaliczkowa");

                                if (zaliczka["KSEF_REFERENCE_NUMBER"].ToString().Length > 0)
                                {
                                    xml.Add("NrKSeFFaZaliczkowej", zaliczka["KSEF_REFERENCE_NUMBER"]);
                                }
                                else
                                {
                                    xml.Add("NrKSeFZN", 1);
                                    xml.Add("NrFaZaliczkowej", zaliczka["NUMER"]);
                                }

                                xml.Close("FakturaZaliczkowa");
                            }
                        }
                    }
                    else
                    {
                        // Without referring lines, the advance is described from the header:
                        // KSEF_KORYGOWANA supplies its KSeF number, or failing that NUMER_KOREKTY
                        // supplies its plain number. For a correction of a final invoice,
                        // NUMER_KOREKTY names the final invoice being corrected, so that invoice's
                        // own NUMER_KOREKTY is fetched and used when found.
                        xml.Open("FakturaZaliczkowa");

                        if (naglowek["KSEF_KORYGOWANA"].ToString().Length > 0)
                        {
                            xml.Add("NrKSeFFaZaliczkowej", naglowek["KSEF_KORYGOWANA"]);
                        }
                        else
                        {
                            xml.Add("NrKSeFZN", 1);

                            string numerZaliczki = naglowek["NUMER_KOREKTY"].ToString();

                            if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                            {
                                DataRow p = DataBase.TopSelect("NUMER_KOREKTY", "NAGLOWEK", string.Format("NUMER = '{0}'", naglowek["NUMER_KOREKTY"].ToString().Replace("'", "''")));
                                
                                if (p != null)
                                {
                                    numerZaliczki = p["NUMER_KOREKTY"].ToString();
                                }
                            }
 
                            xml.Add("NrFaZaliczkowej", numerZaliczki);
                        }
                        xml.Close("FakturaZaliczkowa");
                    }
                }

                foreach (DataRow row in pozycje.Rows)
                {
                    xml.Open("FaWiersz");
                    if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                    {
                        xml.Add("NrWierszaFa", row["LP"]);
                    }
                    else
                    {
                        xml.Add("NrWierszaFa", row["LP"]);
                    }

                    xml.Add("P_7", Utils.Substring(row["NAZWA"], 512));
                    xml.Add("Indeks", Utils.Substring(row["KOD"], 50));
                    xml.Add("GTIN", Utils.Substring(row["GTIN"], 20));
                    xml.Add("PKWiU", Utils.Substring(row["PKWIU"], 50));
                    xml.Add("PKOB", Utils.Substring(WartoscKolumny(row, "PKOB"), 50));
                    xml.Add("P_8A", row["JM_IDENTYFIKATOR"]);
                    xml.Add2("P_8B", Utils.ToDoubleStringDot(row["ILOSC"], iloscPoPrzecinku));

                    // When WYLICZANIE is 1, the line shows the net CENA as P_9A; otherwise it
                    // shows the gross CENA_BRUTTO as P_9B. A non-zero RABAT adds P_10 as percent
                    // times price times quantity over 100, so 10 percent of a price of 50 times a
                    // quantity of 3 gives 15.
                    if (Utils.ToInt(naglowek["WYLICZANIE"]) == 1)
                    {
                        xml.Add2("P_9A", Utils.ToDoubleStringDot(row["CENA"], iloscPoPrzecinkuIlosc));

                        if (Utils.ToDecimal(row["RABAT"]) != 0)
                        {
                            xml.Add("P_10", Utils.ToDecimal(row["RABAT"]) * Utils.ToDecimal(row["CENA"]) * Utils.ToDecimal(row["ILOSC"]) / 100);
                        }
                    }
                    else
                    {
                        xml.Add2("P_9B", Utils.ToDoubleStringDot(row["CENA_BRUTTO"], iloscPoPrzecinkuIlosc));

                        if (Utils.ToDecimal(row["RABAT"]) != 0)
                        {
                            xml.Add("P_10", Utils.ToDecimal(row["RABAT"]) * Utils.ToDecimal(row["CENA_BRUTTO"]) * Utils.ToDecimal(row["ILOSC"]) / 100);
                        }
                    }

                    // Margin and simple-bill types leave out the per-line net and VAT values and
                    // keep only the gross P_11A.
                    if (!Dokument.Marza(naglowek["ID_DOKUMENT"]) && !Dokument.Rachunek(naglowek["ID_DOKUMENT"]))
                    {
                        xml.Add("P_11", Utils.ToDecimal(row["WARTOSC_NETTO"]));
                    }

                    xml.Add("P_11A", Utils.ToDecimal(row["WARTOSC_BRUTTO"]));

                    if (!Dokument.Marza(naglowek["ID_DOKUMENT"]) && !Dokument.Rachunek(naglowek["ID_DOKUMENT"]))
                    {
                        xml.Add("P_11Vat", Utils.ToDecimal(row["WARTOSC_VAT"]));
                    }

                    string vat = Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"].ToString()).ToLower();


                    // Decides between P_12 and P_12_XII before the code is rewritten to its
                    // display form. ToInt of a non-numeric code such as "zw" or "npi" presumably
                    // yields 0, so those codes also take the P_12 path. Only numeric rates other
                    // than 23, 8, 5, 4 and 0 go to P_12_XII.
                    bool openVat = vat == "23" || vat == "8" || vat == "5" || vat == "4" || Utils.ToInt(vat) == 0;

                    // After openVat is fixed, the code is rewritten to its output form. npi
                    // becomes "np I", npii "np II", the export and intra-EU zero codes "0 EX" and
                    // "0 WDT", the domestic ones "0 KR", and a plain "0" follows the document type
                    // as in the P_13_6 split. Margin documents write no rate at all.
                    if (vat == "npi")
                    {
                        vat = "np I";
                    }
                    else if (vat == "npii")
                    {
                        vat = "np II";
                    }
                    else if (vat == "0ex" || vat == "0export" || vat == "0exp")
                    {
                        vat = "0 EX";
                    }
                    else if (vat == "0wdt")
                    {
                        vat = "0 WDT";
                    }
                    else if (vat == "0kr" || vat == "0kraj")
                    {
                        vat = "0 KR";
                    }
                    else if (vat == "0")
                    {
                        if (Dokument.Eksport(naglowek["ID_DOKUMENT"]))
                        {
                            vat = "0 EX";
                        }
                        else if (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]))
                        {
                            vat = "0 WDT";
                        }
                        else
                        {
                            vat = "0 KR";
                        }
                    }
                    if (!Dokument.Marza(naglowek["ID_DOKUMENT"]))
                    {
                        if (openVat)
                        {
                            xml.Add("P_12", vat);
                        }
                        else
                        {
                            xml.Add("P_12_XII", vat);
                        }
                    }

                    // GTU is written as its symbol only for a non-zero code. The procedure symbol
                    // is written unless the code is 0 or its symbol is TP, TT_WNT, MR_UZ or MR_T.
                    if (Utils.ToInt(row["GTU"]) != 0)
                    {
                        xml.Add("GTU", GTU.Symbol(Utils.ToInt(row["GTU"])));
                    }

                    if (Utils.ToInt(row["PROCEDURA"]) != 0 &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "TP" &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "TT_WNT" &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "MR_UZ" &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "MR_T")
                    {
                        xml.Add("Procedura", Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])));
                    }

                    // In a correction, StanPrzed marks lines whose ROZNICOWA flag is not set. With
                    // the ordering chosen when the lines were read, these come before the
                    // ROZNICOWA lines of the same LP.
                    if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                    {
                        if (!Utils.ToBool(row["ROZNICOWA"]))
                        {
                            xml.Add("StanPrzed", 1);
                        }
                    }

                    xml.Close("FaWiersz");
                }
            }
                       
            if (naglowek["PLATNOSC_IDENTYFIKATOR"].ToString() != "")
            {
                xml.Open("Platnosc");
                // The due-date branch is taken for an unpaid document, and also for an advance
                // invoice issued before its advance date even if it is marked paid. A non-zero
                // WPLATA adds a partial payment dated DATA_SPRZEDAZY. The term block follows the
                // IloscDniTerminu values described for the bill, except that advance invoices use
                // DATA_ZALICZKI as the due date.
                if (!Utils.ToBool(naglowek["ZAPLACONO"]) || (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]) && Utils.ToDate(naglowek["DATA_WYSTAWIENIA"]) < Utils.ToDate(naglowek["DATA_ZALICZKI"])))
                {
                    if (Utils.ToDecimal(naglowek["WPLATA"]) != 0)
                    {
                        xml.Add("ZnacznikZaplatyCzesciowej", 1);
                        xml.Open("ZaplataCzesciowa");
                        xml.Add("KwotaZaplatyCzesciowej", Utils.ToDecimal(naglowek["WPLATA"]));
                        xml.Add("DataZaplatyCzesciowej", Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]));
                        xml.Close("ZaplataCzesciowa");
                    }

                    if (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) != 2)
                    {
                        xml.Open("TerminPlatnosci");
                        if (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == 0 || Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == 1)
                        {
                            if (!Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
                            {
                                xml.Add("Termin", Utils.ToDateString(naglowek["DATA_TERMIN"]));
                            }
                            else
                            {
                                xml.Add("Termin", Utils.ToDateString(naglowek["DATA_ZALICZKI"]));
                            }
                        }

                        if (Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == -1 || Settings.ReadInt("Wydruk", "IloscDniTerminu", 0) == 1)
                        {   
                            xml.Open("TerminOpis");
                            xml.Add("Ilosc", Utils.ToInt(naglowek["DNI_TERMIN"]));
                            xml.Add("Jednostka", "dni");
                            xml.Add("ZdarzeniePoczatkowe", "od daty wystawienia faktury");
                            xml.Close("TerminOpis");
                        }
                        xml.Close("TerminPlatnosci");
                    }
                }
                else
                {
                    // A paid document reports its payment date: DATA_ZALICZKI for advance
                    // invoices, otherwise DATA_ROZLICZENIA, or DATA_SPRZEDAZY when that is empty.
                    xml.Add("Zaplacono", 1);

                    if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
                    {
                        xml.Add("DataZaplaty", Utils.ToDateString(naglowek["DATA_ZALICZKI"]));
                    }
                    else if (naglowek["DATA_ROZLICZENIA"].ToString() == "")
                    {
                        xml.Add("DataZaplaty", Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]));
                    }
                    else
                    {
                        xml.Add("DataZaplaty", Utils.ToDateString(naglowek["DATA_ROZLICZENIA"]));
                    }
                }

                // The payment form uses the same mapping as the bill: the first substring hit in
                // the fixed order wins, and unmatched names become PlatnoscInna.
                string platnosc = naglowek["PLATNOSC_IDENTYFIKATOR"].ToString().ToLower();

                if (platnosc.IndexOf("gotówka") >= 0)
                {
                    xml.Add("FormaPlatnosci", 1);
                }
                else if (platnosc.IndexOf("karta") >= 0)
                {
                    xml.Add("FormaPlatnosci", 2);
                }
                else if (platnosc.IndexOf("bon") >= 0)
                {
                    xml.Add("FormaPlatnosci", 3);
                }
                else if (platnosc.IndexOf("czek") >= 0)
                {
                    xml.Add("FormaPlatnosci", 4);
                }
                else if (platnosc.IndexOf("kredyt") >= 0)
                {
                    xml.Add("FormaPlatnosci", 5);
                }
                else if (platnosc.IndexOf("przelew") >= 0)
                {
                    xml.Add("FormaPlatnosci", 6);
                }
                else if (platnosc.IndexOf("mobilna") >= 0)
                {
                    xml.Add("FormaPlatnosci", 7);
                }
                else
                {
                    xml.Add("PlatnoscInna", 1);
                    xml.Add("OpisPlatnosci", naglowek["PLATNOSC_IDENTYFIKATOR"]);
                }

                // For non-cash payments, KONTO is written only when it is filled, with SWIFT only
                // for foreign-currency types. When a foreign-currency document also has a
                // different KONTO_WALUTOWE, both accounts are written. The first is described as
                // PLN, and the second has its own SWIFT and bank and is described with the
                // currency code.
                if (platnosc.IndexOf("gotówka") < 0)
                {
                    if (naglowek["KONTO"].ToString() != "")
                    {
                        xml.Open("RachunekBankowy");
                        xml.Add2("NrRB", Utils.OnlyNumbersAndLetters(naglowek["KONTO"]));
                        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                        {
                            xml.Add("SWIFT", naglowek["SWIFT"]);
                        }
                        xml.Add("NazwaBanku", naglowek["BANK"]);
                        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["KONTO_WALUTOWE"].ToString() != "" && naglowek["KONTO"].ToString() != naglowek["KONTO_WALUTOWE"].ToString())
                        {
                            xml.Add("OpisRachunku", "PLN");
                        }
                        xml.Close("RachunekBankowy");
                    }

                    if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["KONTO_WALUTOWE"].ToString() != "" && naglowek["KONTO"].ToString() != naglowek["KONTO_WALUTOWE"].ToString())
                    {
                        xml.Open("RachunekBankowy");
                        xml.Add2("NrRB", Utils.OnlyNumbersAndLetters(naglowek["KONTO_WALUTOWE"]));
                        xml.Add("SWIFT", naglowek["SWIFT_WALUTOWE"]);
                        xml.Add("NazwaBanku", naglowek["BANK_WALUTOWE"]);
                        if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]) && naglowek["KONTO_WALUTOWE"].ToString() != "")
                        {
                            xml.Add("OpisRachunku", naglowek["WALUTA_IDENTYFIKATOR"]);
                        }
                        xml.Close("RachunekBankowy");
                    }
                }
                xml.Close("Platnosc");
            }

            // Transaction terms appear when DOTYCZY_DOKUMENTOW mentions Zamówienie, or when
            // NUMER_DODATKOWY is filled and the type's NUMER_DODATKOWY label contains ZAMÓWIE or
            // UMOWY. Linked orders are parsed like the WZ list: "Zamówienie nr Z1 z D1, Zamówienie
            // nr Z2 z D2" becomes "Z1?D1|Z2?D2", and each piece with a date gives a Zamowienia
            // entry with number and date.
            if (naglowek["DOTYCZY_DOKUMENTOW"].ToString().IndexOf("Zamówienie") >= 0 ||
                (naglowek["NUMER_DODATKOWY"].ToString() != "" &&
                (dokument["NUMER_DODATKOWY"].ToString().ToUpper().IndexOf("ZAMÓWIE") >= 0 ||
                dokument["NUMER_DODATKOWY"].ToString().ToUpper().IndexOf("UMOWY") >= 0)))
            {
                xml.Open("WarunkiTransakcji");

                if (naglowek["DOTYCZY_DOKUMENTOW"].ToString().IndexOf("Zamówienie") >= 0)
                {
                    string dotyczy = naglowek["DOTYCZY_DOKUMENTOW"].ToString();
                    dotyczy = dotyczy.Replace("Zamówienie nr ", "|");
                    dotyczy = dotyczy.Replace(" z ", "?");
                    dotyczy = dotyczy.Replace(", |", "|");

                    if (dotyczy.Length > 0)
                    {
                        dotyczy = dotyczy.Substring(1);
                    }

                    foreach (string element in dotyczy.Split('|'))
                    {
                        string[] elementy = element.Split('?');
                        if (elementy.Length > 1)
                        {
                            xml.Open("Zamowienia");
                            xml.Add("DataZamowienia", Utils.ToDateString(elementy[1]));
                            xml.Add("NrZamowienia", elementy[0]);
                            xml.Close("Zamowienia");
                        }
                    }
                }

                // The extra number follows the parsed orders and is written as an order or a
                // contract according to the type's label, with ZAMÓWIE tested first.
                if (naglowek["NUMER_DODATKOWY"].ToString() != "")
                {
                    if (dokument["NUMER_DODATKOWY"].ToString().ToUpper().IndexOf("ZAMÓWIE") >= 0)
                    {
                        xml.Open("Zamowienia");
                        xml.Add("NrZamowienia", naglowek["NUMER_DODATKOWY"]);
                        xml.Close("Zamowienia");
                    }
                    else if (dokument["NUMER_DODATKOWY"].ToString().ToUpper().IndexOf("UMOWY") >= 0)
                    {
                        xml.Open("Umowy");
                        xml.Add("NrUmowy", naglowek["NUMER_DODATKOWY"]);
                        xml.Close("Umowy");
                    }
                }

                xml.Close("WarunkiTransakcji");
            }


            // Advance invoices describe the whole order: WartoscZamowienia is SUMA_BRUTTO_PRZED,
            // and each line is repeated as ZamowienieWiersz with Z-suffixed fields. Lines carry
            // the discounted net price CENA_NETTO_RABAT and the same rate mapping as FaWiersz, but
            // here the rate is written for every type.
            if (Dokument.Zaliczka(naglowek["ID_DOKUMENT"]))
            {
                xml.Open("Zamowienie");
                xml.Add("WartoscZamowienia", naglowek["SUMA_BRUTTO_PRZED"]);
                foreach (DataRow row in pozycje.Rows)
                {
                    xml.Open("ZamowienieWiersz");
                    xml.Add("NrWierszaZam", row["LP"]);

                    xml.Add("P_7Z", Utils.Substring(row["NAZWA"], 512));
                    xml.Add("IndeksZ", Utils.Substring(row["KOD"], 50));
                    xml.Add("GTINZ", Utils.Substring(row["GTIN"], 20));
                    xml.Add("PKWiUZ", Utils.Substring(row["PKWIU"], 50));
                    xml.Add("PKOBZ", Utils.Substring(WartoscKolumny(row, "PKOB"), 50));
                    xml.Add("P_8AZ", row["JM_IDENTYFIKATOR"]);
                    xml.Add2("P_8BZ", Utils.ToDoubleStringDot(row["ILOSC"], iloscPoPrzecinku));
                    xml.Add2("P_9AZ", Utils.ToDoubleStringDot(row["CENA_NETTO_RABAT"], iloscPoPrzecinkuIlosc));                 

                    xml.Add("P_11NettoZ", Utils.ToDecimal(row["WARTOSC_NETTO"]));
                    xml.Add("P_11VatZ", Utils.ToDecimal(row["WARTOSC_VAT"]));
                    
                    string vat = Utils.OnlyNumbersAndLetters(row["VAT_IDENTYFIKATOR"].ToString()).ToLower();


                    bool openVat = vat == "23" || vat == "8" || vat == "5" || vat == "4" || Utils.ToInt(vat) == 0;

                    if (vat == "npi")
                    {
                        vat = "np I";
                    }
                    else if (vat == "npii")
                    {
                        vat = "np II";
                    }
                    else if (vat == "0ex" || vat == "0export" || vat == "0exp")
                    {
                        vat = "0 EX";
                    }
                    else if (vat == "0wdt")
                    {
                        vat = "0 WDT";
                    }
                    else if (vat == "0kr" || vat == "0kraj")
                    {
                        vat = "0 KR";
                    }
                    else if (vat == "0")
                    {
                        if (Dokument.Eksport(naglowek["ID_DOKUMENT"]))
                        {
                            vat = "0 EX";
                        }
                        else if (Dokument.DostawaWewnatrzwspolnotowa(naglowek["ID_DOKUMENT"]))
                        {
                            vat = "0 WDT";
                        }
                        else
                        {
                            vat = "0 KR";
                        }
                    }
                    if (openVat)
                    {
                        xml.Add("P_12Z", vat);
                    }
                    else
                    {
                        xml.Add("P_12Z_XII", vat);
                    }
                    if (Utils.ToInt(row["GTU"]) != 0)
                    {
                        xml.Add("GTUZ", GTU.Symbol(Utils.ToInt(row["GTU"])));
                    }

                    if (Utils.ToInt(row["PROCEDURA"]) != 0 &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "TP" &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "TT_WNT" &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "MR_UZ" &&
                        Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])) != "MR_T")
                    {
                        xml.Add("ProceduraZ", Procedura.Symbol(Utils.ToInt(row["PROCEDURA"])));
                    }

                    if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                    {
                        if (!Utils.ToBool(row["ROZNICOWA"]))
                        {
                            xml.Add("StanPrzedZ", 1);
                        }
                    }

                    xml.Close("ZamowienieWiersz");
                }
                xml.Close("Zamowienie");
            }
             
            xml.Close("Fa");

            xml.Open("Stopka");

            if (naglowek["UWAGI"].ToString().Length > 0)
            {
                string[] tabUwagi = null;

                if (naglowek["UWAGI"].ToString().Length > 0)
                {
                    tabUwagi = naglowek["UWAGI"].ToString().Split('\n');
                }

                if (tabUwagi != null)
                {
                    string uwagi = "";

                    foreach (string s in tabUwagi)
                    {
                        if (uwagi.Length > 0)
                        {
                            uwagi += ", ";
                        }

                        uwagi += s.Trim();
                    }

                    xml.Open("Informacje");
                    xml.Add("StopkaFaktury", uwagi.Trim());
                    xml.Close("Informacje");
                }
            }

            // The footer texts and registry numbers come from the FIRMA_* snapshot on the header
            // rather than from the settings.
            if (naglowek["FIRMA_KAPITAL"].ToString().Length > 0)
            {
                xml.Open("Informacje");
                xml.Add("StopkaFaktury", "Kapitał zakładowy " + naglowek["FIRMA_KAPITAL"]);
                xml.Close("Informacje");
            }

            xml.Open("Rejestry");
            xml.Add2("KRS", Utils.OnlyNumbers(naglowek["FIRMA_KRS"]));
            xml.Add2("REGON", Utils.OnlyNumbers(naglowek["FIRMA_REGON"]));
            xml.Add2("BDO", Utils.OnlyNumbers(naglowek["FIRMA_BDO"]));
            xml.Close("Rejestry");
            xml.Close("Stopka");
            xml.Close("Faktura");

            return xml.ToString();
        }

        /// <summary>
        /// Builds an FA_RR(1) document under its own form namespace. The payer from the header is
        /// Podmiot1 and the firm is Podmiot2, both with country PL and digits-only NIP. The
        /// FakturaRR body holds the header totals, the gross sum spelled out in words in PLN, a
        /// VAT_RR or KOR_VAT_RR kind, one FakturaRRWiersz per line, and optional deductions and
        /// payment data. The footer matches the FA (3) one.
        /// </summary>
        private string FakturaFARR1Export(DataRow naglowek)
        {
            int iloscPoPrzecinku = Settings.ReadInt("Ogolne", "PrecyzjaJM", 0);
            int iloscPoPrzecinkuIlosc = Settings.ReadInt("Ogolne", "PrecyzjaCen", 0);

            // Only component lines are excluded here; lines that refer to another document are
            // kept. The ROZNICOWA ordering follows the same engine rule as in FakturaFA3Export.
            DataTable pozycje;
            if (DataBase.DataBaseEngine == DataBaseEngine.Jet)
            {
                pozycje = DataBase.Select("*", "POZYCJA",
                    string.Format("ID_NAGLOWEK = {0} AND (SKLADNIK = FALSE OR SKLADNIK IS NULL)", naglowek["ID_NAGLOWEK"]), "LP, ROZNICOWA DESC");
            }
            else
            {
                pozycje = DataBase.Select("*", "POZYCJA",
                    string.Format("ID_NAGLOWEK = {0} AND (SKLADNIK = FALSE OR SKLADNIK IS NULL)", naglowek["ID_NAGLOWEK"]), "LP, ROZNICOWA");
            }

            DataTable sumy = DataBase.Select("*", "ZESTAWIENIE_VAT",
                "RODZAJ = 1 AND ID_NAGLOWEK = " + naglowek["ID_NAGLOWEK"]);

            DataRow dokument = DataBase.TopSelect("*", "DOKUMENT",
                "ID_DOKUMENT = " + naglowek["ID_DOKUMENT"]);

            XMLBuilder xml = new XMLBuilder();
            xml.Open("Faktura",
                    "xmlns:def", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/01/05/eD/DefinicjeTypy/",
                    "xmlns", "http://crd.gov.pl/wzor/2026/02/17/14164/");

            xml.Open("Naglowek");
            xml.Add("KodFormularza", "FA_RR", "kodSystemowy", "FA_RR(1)", "wersjaSchemy", "1-0E");
            xml.Add("WariantFormularza", 1);

            xml.Add("DataWytworzeniaFa", Utils.ToDateTimeJPKString());

            xml.Add("SystemInfo", Main.Title + " - " + Main.Subtitle);
            xml.Close("Naglowek");

            xml.Open("Podmiot1");
            xml.Open("DaneIdentyfikacyjne");
            xml.Add("NIP", Utils.OnlyNumbers(naglowek["PLATNIK_NIP"]));
            xml.Add("Nazwa", naglowek["PLATNIK_NAZWA"]);
            xml.Close("DaneIdentyfikacyjne");

            xml.Open("Adres");
            xml.Add("KodKraju", "PL");
            xml.Add("AdresL1", naglowek["PLATNIK_ADRES"]);
            xml.Add("AdresL2", naglowek["PLATNIK_KOD"].ToString() + " " + naglowek["PLATNIK_MIEJSCOWOSC"].ToString());
            xml.Add("GLN", naglowek["PLATNIK_GLN"]);
            xml.Close("Adres");

            xml.Open("DaneKontaktowe");
            xml.Add("Email", naglowek["ADRESAT_EMAIL"]);
            xml.Close("DaneKontaktowe");
            xml.Close("Podmiot1");

            xml.Open("Podmiot2");
            xml.Open("DaneIdentyfikacyjne");
            xml.Add("NIP", Utils.OnlyNumbers(naglowek["FIRMA_NIP"]));
            xml.Add("Nazwa", naglowek["FIRMA_NAZWA"]);
            xml.Close("DaneIdentyfikacyjne");

            xml.Open("Adres");
            xml.Add("KodKraju", "PL");
            xml.Add("AdresL1", naglowek["FIRMA_ADRES"]);
            xml.Add("AdresL2", naglowek["FIRMA_KOD"].ToString() + " " + naglowek["FIRMA_MIEJSCOWOSC"].ToString());
            xml.Add("GLN", naglowek["FIRMA_GLN"]);
            xml.Close("Adres");

            xml.Open("DaneKontaktowe");
            xml.Add("Email", Settings.ReadString("DaneFirmy", "Email", ""));
            xml.Add2("Telefon", Utils.Substring(Settings.ReadString("DaneFirmy", "Telefon", ""), 16));
            xml.Close("DaneKontaktowe");
            xml.Close("Podmiot2");

            xml.Open("FakturaRR");
            xml.Add("KodWaluty", naglowek["WALUTA_IDENTYFIKATOR"]);
            xml.Add("P_1M", naglowek["MIEJSCE_WYSTAWIENIA"]);
            xml.Add("P_4A", Utils.ToDateString(naglowek["DATA_SPRZEDAZY"]));
            xml.Add("P_4B", Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]));
            xml.Add("P_4C", naglowek["NUMER"]);
            xml.Add("P_11_1", naglowek["SUMA_NETTO"]);
            xml.Add("P_11_2", naglowek["SUMA_VAT"]);
            xml.Add("P_12_1", naglowek["SUMA_BRUTTO"]);
            xml.Add("P_12_2", Utils.ToAmountInWords(Utils.ToDecimal(naglowek["SUMA_BRUTTO"]), "PLN", true));

            if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
            {
                xml.Add("RodzajFaktury", "KOR_VAT_RR");
                xml.Add("PrzyczynaKorekty", naglowek["POWOD_KOREKTY"]);
                xml.Add("TypKorekty", naglowek["TYP_KOREKTY"]);

                xml.Open("DaneFaKorygowanej");
                xml.Add("DataWystFaKorygowanej", Utils.ToDateString(naglowek["DATA_KOREKTY"]));
                xml.Add("NrFaKorygowanej", naglowek["NUMER_KOREKTY"]);

                if (naglowek["KSEF_KORYGOWANA"].ToString().Length > 0)
                {
                    xml.Add("NrKSeF", 1);
                    xml.Add("NrKSeFFaKorygowanej", naglowek["KSEF_KORYGOWANA"]);
                }
                else
                {
                    xml.Add("NrKSeFN", 1);
                }
                xml.Close("DaneFaKorygowanej");
            }
            else
            {
                xml.Add("RodzajFaktury", "VAT_RR");
            }

            foreach (DataRow row in pozycje.Rows)
            {
                xml.Open("FakturaRRWiersz");
                if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                {
                    xml.Add("NrWierszaFa", row["LP"]);
                }
                else
                {
                    xml.Add("NrWierszaFa", row["LP"]);
                }

                xml.Add("P_5", Utils.Substring(row["NAZWA"], 512));
                xml.Add("GTIN", Utils.Substring(row["GTIN"], 20));
                xml.Add("PKWiU", Utils.Substring(row["PKWIU"], 50));
                xml.Add("P_6A", row["JM_IDENTYFIKATOR"]);
                xml.Add2("P_6B", Utils.ToDoubleStringDot(row["ILOSC"], iloscPoPrzecinku));
                // P_6C repeats the line name, cut to 255 characters instead of 512. P_9 is the
                // rate as a decimal number, not a code.
                xml.Add("P_6C", Utils.Substring(row["NAZWA"], 255));
                xml.Add2("P_7", Utils.ToDoubleStringDot(row["CENA"], iloscPoPrzecinkuIlosc));

                xml.Add("P_8", Utils.ToDecimal(row["WARTOSC_NETTO"]));
                xml.Add("P_9", Utils.ToDecimal(row["VAT_STAWKA"]));
                xml.Add("P_10", Utils.ToDecimal(row["WARTOSC_VAT"]));
                xml.Add("P_11", Utils.ToDecimal(row["WARTOSC_BRUTTO"]));
                 
                if (Dokument.Korekta(naglowek["ID_DOKUMENT"]))
                {
                    if (!Utils.ToBool(row["ROZNICOWA"]))
                    {
                        xml.Add("StanPrzed", 1);
                    }
                }

                xml.Close("FakturaRRWiersz");
            }


            //POTRĄCENIA
            if (Utils.ToDecimal(naglowek["POTRACENIA"]) != 0)
            {
                // Deductions appear only when the header's POTRACENIA total is non-zero. Each
                // POTRACENIE row with a positive WARTOSC becomes an Obciazenia entry with its name
                // as the reason, and SumaObciazen is the header total rather than a sum of those
                // rows.
                xml.Open("Rozliczenie");

                foreach(DataRow r in DataBase.Select("*", "POTRACENIE", string.Format("WARTOSC > 0 AND ID_NAGLOWEK = {0}", naglowek["ID_NAGLOWEK"])).Rows)
                {
                    xml.Open("Obciazenia");
                    xml.Add("Kwota", r["WARTOSC"]);
                    xml.Add("Powod", r["NAZWA"]);
                    xml.Close("Obciazenia");
                }
                 
                xml.Add("SumaObciazen", Utils.ToDecimal(naglowek["POTRACENIA"]));
                xml.Close("Rozliczenie");
            }

            if (naglowek["PLATNOSC_IDENTYFIKATOR"].ToString() != "")
            { 
                xml.Open("Platnosc");

                // Only przelew maps to a payment form here, coded 1; any other name becomes
                // PlatnoscInna with its text. A bank account block is added when the method does
                // not contain gotówka and KONTO is filled.
                string platnosc = naglowek["PLATNOSC_IDENTYFIKATOR"].ToString().ToLower();
                if (platnosc.IndexOf("przelew") >= 0)
                {
                    xml.Add("FormaPlatnosci", 1);
                }
                else
                {
                    xml.Add("PlatnoscInna", 1);
                    xml.Add("OpisPlatnosci", naglowek["PLATNOSC_IDENTYFIKATOR"]);
                }

                if (platnosc.IndexOf("gotówka") < 0 && naglowek["KONTO"].ToString() != "")
                {
                    xml.Open("RachunekBankowy1");
                    xml.Add2("NrRB", Utils.OnlyNumbersAndLetters(naglowek["KONTO"]));
                    xml.Add("NazwaBanku", naglowek["BANK"]);
                    xml.Close("RachunekBankowy1");
                }
                xml.Close("Platnosc");
            }

            xml.Close("FakturaRR");

            xml.Open("Stopka");

            if (naglowek["UWAGI"].ToString().Length > 0)
            {
                string[] tabUwagi = null;

                if (naglowek["UWAGI"].ToString().Length > 0)
                {
                    tabUwagi = naglowek["UWAGI"].ToString().Split('\n');
                }

                if (tabUwagi != null)
                {
                    string uwagi = "";

                    foreach (string s in tabUwagi)
                    {
                        if (uwagi.Length > 0)
                        {
                            uwagi += ", ";
                        }

                        uwagi += s.Trim();
                    }

                    xml.Open("Informacje");
                    xml.Add("StopkaFaktury", uwagi.Trim());
                    xml.Close("Informacje");
                }
            }

            if (naglowek["FIRMA_KAPITAL"].ToString().Length > 0)
            {
                xml.Open("Informacje");
                xml.Add("StopkaFaktury", "Kapitał zakładowy " + naglowek["FIRMA_KAPITAL"]);
                xml.Close("Informacje");
            }

            xml.Open("Rejestry");
            xml.Add2("KRS", Utils.OnlyNumbers(naglowek["FIRMA_KRS"]));
            xml.Add2("REGON", Utils.OnlyNumbers(naglowek["FIRMA_REGON"]));
            xml.Add2("BDO", Utils.OnlyNumbers(naglowek["FIRMA_BDO"]));
            xml.Close("Rejestry");
            xml.Close("Stopka");
            xml.Close("Faktura");

            return xml.ToString();
        }

        /// <summary>
        /// Chooses the layout: the "Rachunek" subtitle takes precedence over the document type,
        /// then Dokument.FakturaRR selects FA_RR, and everything else becomes FA (3). Only the FA
        /// (3) path reloads slownikVAT.
        /// </summary>
        public string Export(DataRow naglowek)
        {
            if (Main.Subtitle == "Rachunek")
            {
                return RachunekExport(naglowek);
            }
            else if (Dokument.FakturaRR(naglowek["ID_DOKUMENT"]))
            {
                return FakturaFARR1Export(naglowek);
            }
            else
            {
                return FakturaFA3Export(naglowek);
            }
        }
         
    }
}
