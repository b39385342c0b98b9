/*
 * Lays out the printed PIT-11 information form. The single override, Wydruk, makes a fixed
 * sequence of inherited layout calls for sections, rows, cells, headings, explanations and
 * footnotes. Cell values come from DaneXML lookups and from one DataBase.SimpleSelect query for
 * the tax office name. Most cells are given a data name. Where the form shows a choice, the code
 * compares the stored value with "1" to "4" and passes the matching option text instead. Parts B
 * and C point lookups at Podmiot1 or Podmiot2 with Wezel and reset the node with Wezel("") before
 * the next part, so that order must hold. No amount is computed or checked; sums and differences
 * named in labels are printed as stored.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Print layout for one form. It adds no fields and overrides only Wydruk, so everything
    /// printed is decided in that method, using what the base class received from the constructor.
    /// </summary>
    public class WydrukPIT_11_29 : WydrukFormularza
    {
        /// <summary>
        /// Forwards the print manager and the data rows unchanged to WydrukFormularza and keeps
        /// nothing itself. Wydruk reads every value through inherited calls such as DaneXML.
        /// </summary>
        public WydrukPIT_11_29(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Emits the form top to bottom in one pass. Each PoczatekSekcji is closed by
        /// KoniecSekcji(true), and each PoczatekWiersza by KoniecWiersza, before the next one
        /// opens. In every row the widths add up to 100, for example 50 + 40 + 10, 6 + 47 + 47, 6 +
        /// 24 + 5 × 14 or 12 + 60 + 28. Changing one width therefore needs a matching change
        /// elsewhere in the same row.
        /// </summary>
        protected override void Wydruk()
        {
            // The top strip has an empty title and empty side texts. It holds the filer
            // identifier, reference number and status across 50 + 40 + 10 = 100.
            PoczatekSekcji("","","");
                PoczatekWiersza();
                    // DodajTekst's second argument is a data name, not literal text; names such as
                    // NIP, Nazwisko and DataUrodzenia are also passed to DaneXML elsewhere. Where
                    // the printed value is built in code, DodajStalyTekst is used instead and gets
                    // the finished string.
                    DodajTekst ("1. Identyfikator podatkowy NIP / numer PESEL składającego",                    "NIP",               50);
                    // Fields 2 and 3 go through DodajTylkoOdczyt rather than DodajTekst. Their
                    // names start with !, unlike every other name in this form, and are passed as
                    // they stand.
                    DodajTylkoOdczyt("2. Nr dokumentu",                                                         "!REFERENCE_NUMBER", 40);
                    DodajTylkoOdczyt("3. Status",                                                               "!STATUS",           10);
                KoniecWiersza();
            // Every section in this method is closed with the argument true.
            KoniecSekcji(true);

            Przestrzen();
            // The form code and title are emitted between two Przestrzen calls, outside any
            // section.
            Naglowek("PIT-11", "INFORMACJA O PRZYCHODACH Z INNYCH ŹRÓDEŁ ORAZ O DOCHODACH I POBRANYCH ZALICZKACH NA PODATEK DOCHODOWY");
            Przestrzen();

            // This row is not wrapped in a section. Fillers of 40 and 20 push the year and the
            // information number to the right: 40 + 20 + 20 + 20 = 100. Position 5 reads P_5, the
            // same P_ plus position number naming used for every amount below.
            PoczatekWiersza();
                DodajWypelnienie(40);
                DodajTekst      ("4. Rok",                  "Rok", 20);
                DodajWypelnienie(20);
                DodajTekst      ("5. Numer informacji",     "P_5", 20);
            KoniecWiersza();

            Przestrzen();
            // Four fixed label and text pairs sit between PoczatekWyjasnien and KoniecWyjasnien,
            // and none depends on data. Markers such as (4) and (5) in the legal basis point to
            // the footnotes of the same number appended at the end.
            PoczatekWyjasnien();
            DodajWyjasnienia("Podstawa prawna:"   , "Art. 35 ust. 6 (4), art. 39 ust. 1, art. 42 ust. 2 pkt 1, art. 42a ust. 1, art. 42e ust. 6 ustawy z dnia 26 lipca 1991 r. o podatku dochodowym od osób fizycznych (Dz. U. z 2021 r. poz. 1128, z późn. zm.), zwanej dalej „ustawą”; art. 35a ust. 5 ustawy, w brzmieniu obowiązującym przed dniem 26 października 2007 r. (5)");
            DodajWyjasnienia("Składający:"        , "Płatnicy podatku dochodowego od osób fizycznych, a także niebędący płatnikami: rolnicy, osoby fizyczne prowadzące działalność gospodarczą, osoby prawne i ich jednostki organizacyjne oraz jednostki organizacyjne niemające osobowości prawnej.");
            DodajWyjasnienia("Terminy składania:" , "Do końca stycznia roku następującego po roku podatkowym5) – dla informacji składanych urzędowi skarbowemu; do końca lutego roku następującego po roku podatkowym – dla informacji przesyłanych podatnikowi; w terminie 14 dni od złożenia pisemnego wniosku przez podatnika – w przypadku gdy w trakcie roku podatkowego ustał obowiązek poboru zaliczki przez płatników, o których mowa w art. 39 ust. 1 ustawy; do dnia zaprzestania działalności6) – w przypadku gdy składający zaprzestali działalności przed końcem stycznia lub odpowiednio przed końcem lutego roku następującego po roku podatkowym.");
            DodajWyjasnienia("Otrzymuje:"         , "Podatnik oraz urząd skarbowy według miejsca zamieszkania podatnika, a w przypadku podatników, o których mowa w art. 3 ust. 2a ustawy, urząd skarbowy w sprawach opodatkowania osób zagranicznych.");
            KoniecWyjasnien();

            // Each row in part A starts with a 6-wide filler and then one 94-wide value. Most
            // single-value rows further down reuse this layout.
            PoczatekSekcji("A. MIEJSCE I CEL SKŁADANIA INFORMACJI","","");
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // The office name comes from URZAD_SKARBOWY, looked up by the KodUrzedu value.
                    // A missing code becomes an empty string through ??, and each single quote is
                    // doubled so it stays inside the quoted literal of the condition. The
                    // condition uses LIKE rather than =, so the code acts as a pattern. The
                    // returned object is printed through ToString.
                    DodajStalyTekst("6. Urząd skarbowy, do którego adresowana jest informacja (7)", DataBase.SimpleSelect("NAZWA","URZAD_SKARBOWY","KOD LIKE '"+(DaneXML("KodUrzedu") ?? "").Replace("'", "''")+"'","","").ToString(), 94);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // Only the exact string "1" prints the first option. Any other value,
                    // including empty or missing, prints "2. Korekta", so field 7 always shows one
                    // of the two options.
                    if (DaneXML("CelZlozenia") == "1")
                    {
                        DodajStalyTekst("7. Cel złożenia formularza (zaznaczyć właściwy kwadrat):", "1. Złożenie informacji", 94);
                    }
                    else
                    {
                        DodajStalyTekst("7. Cel złożenia formularza (zaznaczyć właściwy kwadrat):", "2. Korekta", 94);
                    }
                    
                KoniecWiersza();
            KoniecSekcji(true);

            // The third argument is a legend: one asterisk marks fields for a filer that is not a
            // natural person, two mark fields for a natural person. Fields 9 and 10 carry these
            // marks.
            PoczatekSekcji("B. DANE IDENTYFIKACYJNE SKŁADAJĄCEGO", "", "* — dotyczy składającego niebędącego osobą fizyczną  ** — dotyczy składającego będącego osobą fizyczną");
                // Part B is the payer's (Podmiot1): OsobaFizyczna for a natural person, else OsobaNiefizyczna.
                Wezel("Podmiot1");
                PoczatekWiersza();
                    DodajWypelnienie(6);                        
                    // The filer type depends on whether OsobaFizyczna, read under Podmiot1,
                    // differs from the empty string. Only an exact "" selects option 1, and any
                    // other result selects option 2.
                    DodajStalyTekst("8. Rodzaj składającego", DaneXML("OsobaFizyczna") != "" ? "2. składający będący osobą fizyczną" : "1. składający niebędący osobą fizyczną", 94);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);                        
                    // A missing PelnaNazwa is replaced by the empty string, so the cell always
                    // gets a string rather than null.
                    DodajStalyTekst("9. Nazwa pełna *", DaneXML("PelnaNazwa")??"", 94);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);                        
                    // The three parts are joined with single spaces, and only the outer spaces are
                    // trimmed. Null parts join as empty strings. With surname A, no first name and
                    // birth date D the value is "A  D", with two inner spaces; with all three
                    // missing it is "".
                    DodajStalyTekst("10. Nazwisko, pierwsze imię, data urodzenia (9) **", (DaneXML("Nazwisko") + " " + DaneXML("ImiePierwsze") + " " + DaneXML("DataUrodzenia")).Trim(), 94);
                KoniecWiersza();
                // Resets the node chosen at the start of part B before this section closes. P_11
                // in the next section is read after this reset.
                Wezel("");
            KoniecSekcji(true);

            // Part C opens with the taxpayer's tax-residence choice, which is read before the
            // switch to Podmiot2.
            PoczatekSekcji("C. DANE IDENTYFIKACYJNE I ADRES ZAMIESZKANIA PODATNIKA","","");
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // P_11 equal to "1" prints the resident option. Every other value, including a
                    // missing one, prints the non-resident option.
                    if (DaneXML("P_11") == "1")
                    {
                        DodajStalyTekst("11. Rodzaj obowiązku podatkowego podatnika", "1. nieograniczony obowiązek podatkowy (rezydent)", 94);
                    }
                    else
                    {
                        DodajStalyTekst("11. Rodzaj obowiązku podatkowego podatnika", "2. ograniczony obowiązek podatkowy (nierezydent)", 94);
                    }                    
                KoniecWiersza();
                // The rest of part C is the taxpayer's (Podmiot2), not the payer's of the same tags.
                Wezel("Podmiot2");
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // The data name for field 12 is chosen at print time. If the taxpayer's PESEL
                    // lookup gives anything other than "", the cell uses PESEL; otherwise it uses
                    // NIP. Both names are read under Podmiot2.
                    DodajTekst("12. Identyfikator podatkowy NIP / numer PESEL",         DaneXML("PESEL") != "" ? "PESEL" : "NIP",  47);
                    // Fields 13 to 15 describe a foreign identifier. They are emitted whatever
                    // field 11 holds; nothing here makes them conditional.
                    DodajTekst("13. Zagraniczny numer identyfikacyjny podatnika (numer dokumentu stwierdzającego tożsamość)",    "NrId", 47);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    DodajTekst("14. Rodzaj numeru identyfikacyjnego (dokumentu stwierdzającego tożsamość)",                    "RodzajNrId",           47);
                    DodajTekst("15. Kod kraju wydania numeru identyfikacyjnego (dokumentu stwierdzającego tożsamość)",          "KodKrajuWydania",      47);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    DodajTekst("16. Nazwisko",                          "Nazwisko",                   47);
                    DodajTekst("17. Pierwsze imię",                     "ImiePierwsze",                47);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // Three values share the 94 after the filler as 32 + 32 + 30, instead of the
                    // two 47-wide cells of the rows around them.
                    DodajTekst("18. Data urodzenia",                    "DataUrodzenia",               32);
                    DodajTekst("19. Kraj",                              "KodKraju",                    32);
                    DodajTekst("20. Województwo",                       "Wojewodztwo",                 30);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    DodajTekst("21. Powiat",                            "Powiat",                     47);
                    DodajTekst("22. Gmina",                             "Gmina",                      47);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // The street takes 64 and the house and flat numbers 15 each: 6 + 64 + 15 + 15
                    // = 100.
                    DodajTekst("23. Ulica",                             "Ulica",                      64);
                    DodajTekst("24. Nr domu",                           "NrDomu",                     15);
                    DodajTekst("25. Nr lokalu",                         "NrLokalu",                   15);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // Town and postcode split the 94 as 64 + 30, so the town cell lines up with
                    // the street cell above it.
                    DodajTekst("26. Miejscowość",                       "Miejscowosc",                   64);
                    DodajTekst("27. Kod pocztowy",                      "KodPocztowy",                   30);
                KoniecWiersza();
                // Resets the Podmiot2 node before part D, so P_28 is read after the reset.
                Wezel("");
            KoniecSekcji(true);

            PoczatekSekcji("D. INFORMACJA O KOSZTACH UZYSKANIA PRZYCHODU Z TYTUŁU STOSUNKU SŁUŻBOWEGO, STOSUNKU PRACY, SPÓŁDZIELCZEGO STOSUNKU PRACY ORAZ PRACY NAKŁADCZEJ","","");
                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // P_28 is compared with "1", "2", "3" and "4" in turn, and the matching option
                    // text is printed. Any other value, empty or missing, still emits the label
                    // with an empty value, so the row is always present. DaneXML is called again
                    // for each comparison until one matches, so up to four times.
                    if (DaneXML("P_28") == "1")
                    {
                        DodajStalyTekst("28. Informacja o kosztach uzyskania przychodu. Koszty uzyskania przychodów, wykazane w poz. 30, zostały uwzględnione do wysokości przysługującej podatnikowi", "1. z jednego stosunku pracy (stosunków pokrewnych)",94);
                    }else if (DaneXML("P_28") == "2")
                    {
                        DodajStalyTekst("28. Informacja o kosztach uzyskania przychodu. Koszty uzyskania przychodów, wykazane w poz. 30, zostały uwzględnione do wysokości przysługującej podatnikowi", "2. z więcej niż jednego stosunku pracy (stosunków pokrewnych)",94);
                    }else if (DaneXML("P_28") == "3")
                    {
                        DodajStalyTekst("28. Informacja o kosztach uzyskania przychodu. Koszty uzyskania przychodów, wykazane w poz. 30, zostały uwzględnione do wysokości przysługującej podatnikowi", "3. z jednego stosunku pracy (stosunków pokrewnych), podwyższone w związku z zamieszkiwaniem podatnika poza miejscowością, w której znajduje się zakład pracy",94);
                    }else if (DaneXML("P_28") == "4")
                    {
                        DodajStalyTekst("28. Informacja o kosztach uzyskania przychodu. Koszty uzyskania przychodów, wykazane w poz. 30, zostały uwzględnione do wysokości przysługującej podatnikowi", "4. z więcej niż jednego stosunku pracy (stosunków pokrewnych), podwyższone w związku z zamieszkiwaniem podatnika poza miejscowością, w której znajduje się zakład pracy",94);
                    } 
                    else
                    {
                        DodajStalyTekst("28. Informacja o kosztach uzyskania przychodu. Koszty uzyskania przychodów, wykazane w poz. 30, zostały uwzględnione do wysokości przysługującej podatnikowi", "",94);
                    }
                    
                KoniecWiersza();
            KoniecSekcji(true);

            // Part E is a grid: a 6 filler, a 24-wide description and five 14-wide amount columns,
            // 6 + 24 + 5 × 14 = 100. Rows that lack a column put DodajOpis("", 14) in its place so
            // later amounts stay under their headers.
            PoczatekSekcji("E. DOCHODY PODATNIKA, POBRANE ZALICZKI ORAZ POBRANE SKŁADKI NA UBEZPIECZENIA SPOŁECZNE","","(część tę wypełniają składający będący płatnikami)");
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // The six headers fix the column order used by every row below: source,
                    // revenue, costs, income, exempt income, advance collected.
                    DodajNaglowek       ("Źródła przychodów",                           24);
                    DodajNaglowek       ("Przychód (13)",                               14);
                    DodajNaglowek       ("Koszty uzyskania przychodów (14)",            14);
                    // The \r\n breaks the income header over two lines. The header calls this
                    // revenue minus costs, but nothing here subtracts; P_31, P_38 and the other
                    // income cells are printed as stored.
                    DodajNaglowek       ("Dochód\r\n(b-c)",                                  14);
                    DodajNaglowek       ("Dochód zwolniony od podatku (13)",            14);
                    DodajNaglowek       ("Zaliczka pobrana przez płatnika (15)",        14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Each DodajKwota gets the position label and its data name. In this form the
                    // name is always P_ followed by the position number, so renumbering a position
                    // means changing both strings.
                    DodajOpis           ("1. Należności ze stosunku: pracy, służbowego, spółdzielczego i z pracy nakładczej, wypłacone przez zakład pracy oraz płatników, o których mowa w art. 42e ust. 1 ustawy, z wyjątkiem należności wykazanych w wierszu 2 albo 3 (16)", 24);
                    DodajKwota          ("29.", "P_29", 14);
                    DodajKwota          ("30.", "P_30", 14);
                    DodajKwota          ("31.", "P_31", 14);
                    DodajKwota          ("32.", "P_32", 14);
                    DodajKwota          ("33.", "P_33", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // This thin sub-row fills only the revenue and cost columns, with P_34 and
                    // P_35. Three empty 14-wide descriptions fill the remaining columns so the row
                    // still totals 100.
                    DodajOpisCienki     ("W poz. 34 należy wykazać przychody, do których zastosowano odliczenie kosztów uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3 ustawy", 24);
                    DodajKwota          ("34.", "P_34", 14);
                    DodajKwota          ("35.", "P_35", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 2 fills all five amount columns, P_36 to P_40, like row 1.
                    DodajOpis           ("2. Należności z tytułów wymienionych w wierszu 1, otrzymane przez podatników do ukończenia 26. roku życia (17)", 24);
                    DodajKwota          ("36.", "P_36", 14);
                    DodajKwota          ("37.", "P_37", 14);
                    DodajKwota          ("38.", "P_38", 14);
                    DodajKwota          ("39.", "P_39", 14);
                    DodajKwota          ("40.", "P_40", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Same sub-row layout as positions 34 and 35, here for positions 41 and 42
                    // under row 2.
                    DodajOpisCienki     ("W poz. 41 należy wykazać przychody, do których zastosowano odliczenie kosztów uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3 ustawy.", 24);
                    DodajKwota          ("41.", "P_41", 14);
                    DodajKwota          ("42.", "P_42", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 3 fills all five amount columns, P_43 to P_47.
                    DodajOpis           ("3. Należności z tytułów wymienionych w wierszu 1, otrzymane przez podatników od ukończenia wieku emerytalnego (18)", 24);
                    DodajKwota          ("43.", "P_43", 14);
                    DodajKwota          ("44.", "P_44", 14);
                    DodajKwota          ("45.", "P_45", 14);
                    DodajKwota          ("46.", "P_46", 14);
                    DodajKwota          ("47.", "P_47", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Sub-row for positions 48 and 49 under row 3, in the same layout.
                    DodajOpisCienki     ("W poz. 48 należy wykazać przychody, do których zastosowano odliczenie kosztów uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3 ustawy", 24);
                    DodajKwota          ("48.", "P_48", 14);
                    DodajKwota          ("49.", "P_49", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 4 has no cost value. An empty cell holds the cost column, so P_51, P_52
                    // and P_53 land under income, exempt income and advance. Removing the blank
                    // would shift all three one column left.
                    DodajOpis           ("4. Emerytury – renty zagraniczne", 24);
                    DodajKwota          ("50.", "P_50", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("51.", "P_51", 14);
                    DodajKwota          ("52.", "P_52", 14);
                    DodajKwota          ("53.", "P_53", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Rows 5 to 8 fill revenue, costs and income, leave exempt income blank, and
                    // put the advance last. Here that gives P_54, P_55, P_56, a blank, then P_57.
                    DodajOpis           ("5. Działalność wykonywana osobiście, o której mowa w art. 13 pkt 2, 4-9 ustawy, w tym z umowy o dzieło oraz czynności związane z pełnieniem obowiązków społecznych lub obywatelskich, z wyjątkiem należności wykazanych w wierszach 6 i 7 albo 8", 24);
                    DodajKwota          ("54.", "P_54", 14);
                    DodajKwota          ("55.", "P_55", 14);
                    DodajKwota          ("56.", "P_56", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("57.", "P_57", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 6 follows the row 5 pattern with P_58 to P_61.
                    DodajOpis           ("6. Należności z tytułu umowy zlecenia, o której mowa w art. 13 pkt 8 ustawy, z wyjątkiem należności wykazanych w wierszu 7 albo 8 (16)", 24);
                    DodajKwota          ("58.", "P_58", 14);
                    DodajKwota          ("59.", "P_59", 14);
                    DodajKwota          ("60.", "P_60", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("61.", "P_61", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 7 follows the row 5 pattern with P_62 to P_65.
                    DodajOpis           ("7. Należności z tytułu wymienionego w wierszu 6, otrzymane przez podatników do ukończenia 26. roku życia (17)", 24);
                    DodajKwota          ("62.", "P_62", 14);
                    DodajKwota          ("63.", "P_63", 14);
                    DodajKwota          ("64.", "P_64", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("65.", "P_65", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 8 follows the row 5 pattern with P_66 to P_69.
                    DodajOpis           ("8. Należności z tytułu wymienionego w wierszu 6, otrzymane przez podatników od ukończenia wieku emerytalnego (18)", 24);
                    DodajKwota          ("66.", "P_66", 14);
                    DodajKwota          ("67.", "P_67", 14);
                    DodajKwota          ("68.", "P_68", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("69.", "P_69", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 9 leaves both the cost and exempt-income columns empty. P_70 goes under
                    // revenue, P_71 under income and P_72 under advance.
                    DodajOpis           ("9. Prawa autorskie i inne prawa, o których mowa w art. 18 ustawy", 24);
                    DodajKwota          ("70.", "P_70", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("71.", "P_71", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("72.", "P_72", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Sub-row for positions 73 and 74 under row 9, laid out like the sub-rows
                    // under rows 1 to 3.
                    DodajOpisCienki     ("W poz. 73 należy wykazać przychody, do których zastosowano koszty uzyskania przychodów na podstawie art. 22 ust. 9 pkt 1-3 ustawy", 24);
                    DodajKwota          ("73.", "P_73", 14);
                    DodajKwota          ("74.", "P_74", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                    DodajOpis           ("", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Rows 10 to 14 follow the row 9 pattern: amount, blank, amount, blank,
                    // amount.
                    DodajOpis           ("10. Należności z tytułu praktyk absolwenckich lub staży uczniowskich, z wyjątkiem należności wykazanych w wierszu 11", 24);
                    DodajKwota          ("75.", "P_75", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("76.", "P_76", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("77.", "P_77", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    DodajOpis           ("11. Należności z tytułu wymienionego w wierszu 10, otrzymane przez podatników do ukończenia 26. roku życia (17)", 24);
                    DodajKwota          ("78.", "P_78", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("79.", "P_79", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("80.", "P_80", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Rows 12 to 14 repeat the row 9 pattern for positions 81 to 89.
                    DodajOpis           ("12. Zasiłki macierzyńskie, z wyjątkiem zasiłków wykazanych w wierszu 13 albo 14", 24);
                    DodajKwota          ("81.", "P_81", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("82.", "P_82", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("83.", "P_83", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    DodajOpis           ("13. Zasiłki macierzyńskie otrzymane przez podatników do ukończenia 26. roku życia (17)", 24);
                    DodajKwota          ("84.", "P_84", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("85.", "P_85", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("86.", "P_86", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    DodajOpis           ("14. Zasiłki macierzyńskie otrzymane przez podatników od ukończenia wieku emerytalnego (18)", 24);
                    DodajKwota          ("87.", "P_87", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("88.", "P_88", 14);
                    DodajOpis           ("", 14);
                    DodajKwota          ("89.", "P_89", 14);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Row 15 is, with rows 1 to 3, one of the four rows that fill all five amount
                    // columns.
                    DodajOpis           ("15. Inne źródła (19) ", 24);
                    DodajKwota          ("90.", "P_90", 14);
                    DodajKwota          ("91.", "P_91", 14);
                    DodajKwota          ("92.", "P_92", 14);
                    DodajKwota          ("93.", "P_93", 14);
                    DodajKwota          ("94.", "P_94", 14);
                KoniecWiersza();
            KoniecSekcji(true);

            // An untitled section continues part E with contributions in a two-cell layout: a
            // 66-wide description and a 28-wide amount after the filler, 6 + 66 + 28 = 100. Parts
            // F and G reuse this layout.
            PoczatekSekcji  ("", "", "");
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Positions 95 to 97 each take one full row with their description.
                    DodajOpis           ("Składki na ubezpieczenia społeczne, o których mowa w przepisach ustawy, podlegające odliczeniu od dochodu, w tym zagraniczne, o których mowa w art. 26 ust. 1 pkt 2a ustawy, z wyjątkiem wykazanych w poz. 96", 66);
                    DodajKwota          ("95.", "P_95", 28);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    DodajOpis           ("Składki na ubezpieczenia społeczne, o których mowa w przepisach ustawy (20), w tym zagraniczne, o których mowa w art. 26 ust. 1 pkt 2a ustawy, których podstawę wymiaru stanowi przychód wymieniony w wierszach 2, 3, 7, 8 i 11 części E", 66);
                    DodajKwota          ("96.", "P_96", 28);
                KoniecWiersza();
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    DodajOpis           ("Składki na ubezpieczenia społeczne, o których mowa w przepisach ustawy, których podstawę wymiaru stanowi przychód zwolniony na podstawie art. 21 ust. 1 pkt 148 oraz 152-154 ustawy, wykazane odpowiednio w poz. 110, 111, 112, 115 i 116", 66);
                    DodajKwota          ("97.", "P_97", 28);
                KoniecWiersza();
            KoniecSekcji(true);

            // Part F uses the same 66 + 28 layout. Its legend says the part is for filers that are
            // not payers.
            PoczatekSekcji  ("F. INFORMACJA O WYSOKOŚCI PRZYCHODÓW, O KTÓRYCH MOWA W ART. 20 UST. 1 USTAWY", "", "(część tę wypełniają składający niebędący płatnikami, o których mowa w art. 42a ustawy, w tym rolnicy)");
                PoczatekWiersza();
                    DodajWypelnienie    (6);
                    // Position 98 is the only row in part F with a description before its amount.
                    DodajOpis           ("Wynagrodzenie z tytułu umowy o pomocy przy zbiorach - przychód", 66);
                    DodajKwota          ("98.", "P_98", 28);
                KoniecWiersza();

                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // Positions 99 to 104 come in pairs with no description. The odd position
                    // takes the 66-wide cell where other rows put text, and the even one the
                    // 28-wide amount cell.
                    DodajKwota      ("99.",   "P_99"     , 66);
                    DodajKwota      ("100.",  "P_100"    , 28);
                KoniecWiersza();

                PoczatekWiersza();
                    DodajWypelnienie(6);
                    DodajKwota      ("101.",  "P_101"    , 66);
                    DodajKwota      ("102.",  "P_102"    , 28);
                KoniecWiersza();

                PoczatekWiersza();
                    DodajWypelnienie(6);
                    DodajKwota      ("103.",  "P_103"    , 66);
                    DodajKwota      ("104.",  "P_104"    , 28);
                KoniecWiersza();

                PoczatekWiersza();
                    DodajWypelnienie(6);
                    // P_105 is printed as stored. The sum named in the label, 98 + 100 + 102 +
                    // 104, is not computed or checked here.
                    DodajOpis       ("Razem. Suma kwot z poz.: 98, 100, 102 i 104.", 66);
                    DodajKwota      ("105.",  "P_105"    , 28);
                KoniecWiersza();
            KoniecSekcji(true);

            // Part G mixes amounts, a multi-line legal basis and a yes/no flag. Indented sub-rows
            // use a 12 filler and a 60-wide description so the amount column stays at 28: 12 + 60
            // + 28 = 100.
            PoczatekSekcji  ("G. INFORMACJA O PRZYCHODACH ZWOLNIONYCH OD PODATKU, ZAŁĄCZNIKU ORAZ O POBRANYCH PRZEZ PŁATNIKA SKŁADKACH: NA UBEZPIECZENIE ZDROWOTNE ORAZ CZŁONKOWSKICH NA RZECZ ZWIĄZKÓW ZAWODOWYCH", "",
                             "(część tę wypełniają składający będący płatnikami)");
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        // Positions 106 to 109 use the plain 6 + 66 + 28 layout.
                        DodajOpis           ("Przychody z tytułu stypendium, o którym mowa w art. 21 ust. 1 pkt 40b ustawy", 66);
                        DodajKwota          ("106.", "P_106", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        DodajOpis           ("Przychody otrzymywane z zagranicy, o których mowa w art. 21 ust. 1 pkt 74 ustawy, między innymi renty inwalidzkie z tytułu inwalidztwa wojennego", 66);
                        DodajKwota          ("107.", "P_107", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        DodajOpis           ("Przychody pochodzące ze środków bezzwrotnej pomocy zagranicznej, o których mowa w art. 21 ust. 1 pkt 46 ustawy", 66);
                        DodajKwota          ("108.", "P_108", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        DodajOpis           ("Przychody ze stosunku pracy i stosunków pokrewnych, z umów zlecenia, praktyk absolwenckich lub staży uczniowskich oraz z zasiłków macierzyńskich, o których mowa w art. 21 ust. 1 pkt 148 ustawy Należy wykazać kwotę przychodu, do wysokości limitu zwolnienia", 66);
                        DodajKwota          ("109.", "P_109", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        // Positions 110 to 113 break down P_109. Each is printed as stored, and
                        // nothing checks that they add up to P_109.
                        DodajWypelnienie    (12);
                        DodajOpis           ("w tym przychody ze stosunku pracy i stosunków pokrewnych", 60);
                        DodajKwota          ("110.", "P_110", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (12);
                        DodajOpis           ("w tym przychody z umów zlecenia", 60);
                        DodajKwota          ("111.", "P_111", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (12);
                        DodajOpis           ("w tym przychody z tytułu praktyk absolwenckich lub staży uczniowskich", 60);
                        DodajKwota          ("112.", "P_112", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (12);
                        DodajOpis           ("w tym przychody przychody z zasiłków macierzyńskich", 60);
                        DodajKwota          ("113.", "P_113", 28);
                    KoniecWiersza();
                    
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        // Position 114 starts a second group with its own indented breakdown.
                        DodajOpis           ("Przychody ze stosunku pracy i stosunków pokrewnych, z umów zlecenia oraz z zasiłków macierzyńskich o których mowa w art. 21 ust. 1 pkt 152-154 ustawy Należy wykazać kwotę przychodu, do wysokości limitu zwolnienia", 66);
                        DodajKwota          ("114.", "P_114", 28);
                    KoniecWiersza();
                    // Positions 115 to 117 break down P_114 in the same indented layout, again
                    // without a sum check.
                    PoczatekWiersza();
                        DodajWypelnienie    (12);
                        DodajOpis           ("w tym przychody ze stosunku pracy i stosunków pokrewnych", 60);
                        DodajKwota          ("115.", "P_115", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (12);
                        DodajOpis           ("w tym przychody z umów zlecenia", 60);
                        DodajKwota          ("116.", "P_116", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (12);
                        DodajOpis           ("w tym przychody przychody z zasiłków macierzyńskich", 60);
                        DodajKwota          ("117.", "P_117", 28);
                    KoniecWiersza();

                    // Positions 118 to 120 are flags, not amounts. Each one equal to "1" adds its
                    // own line, in the order 118, 119, 120. With 118 and 120 set, the text is two
                    // lines, each ending in Environment.NewLine. With none set, it is the empty
                    // string.
                    StringBuilder sb = new StringBuilder();
                    if (DaneXML("P_118") == "1")
                    {
                        sb.AppendLine("118. art. 21 ust. 1 pkt 152 ustawy");
                    }
                    if (DaneXML("P_119") == "1")
                    {
                        sb.AppendLine("119. art. 21 ust. 1 pkt 153 ustawy");
                    }
                    if (DaneXML("P_120") == "1")
                    {
                        sb.AppendLine("120. art. 21 ust. 1 pkt 154 ustawy");
                    }
                    // The collected text goes into one 94-wide cell labelled as the legal basis
                    // for position 114. The row is emitted even when the text is empty.
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        DodajStalyTekst     ("Rodzaj (podstawa prawna) przychodu zwolnionego od podatku, wykazanego w poz. 114: ", sb.ToString(), 94);
                    KoniecWiersza();

                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        // P_121 equal to "1" prints "1. tak"; anything else, including a missing
                        // value, prints "2. nie".
                        if (DaneXML("P_121") == "1")
                        {
                            DodajStalyTekst     ("Do niniejszej informacji dołączono informację PIT-R", "1. tak", 94);
                        }
                        else
                        {
                            DodajStalyTekst     ("Do niniejszej informacji dołączono informację PIT-R", "2. nie", 94);
                        }
                       
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        // The last two amounts, 122 and 123, return to the 6 + 66 + 28 layout.
                        DodajOpis           ("Składki na ubezpieczenie zdrowotne pobrane przez płatnika do wysokości 9% podstawy jej wymiaru", 66);
                        DodajKwota          ("122.", "P_122", 28);
                    KoniecWiersza();
                    PoczatekWiersza();
                        DodajWypelnienie    (6);
                        DodajOpis           ("Składki członkowskie na rzecz związków zawodowych pobrane przez płatnika, podlegające odliczeniu od dochodu, o których mowa w art. 26 ust. 1 pkt 2c ustawy", 66);
                        DodajKwota          ("123.", "P_123", 28);
                    KoniecWiersza();

            KoniecSekcji(true);

            /* PRZYPISY */
            DodajObjasnienia("");
            // Footnotes are fixed text added in order from 1) to 23). Their numbers match the
            // markers such as (7) or (13) in the labels above, so inserting a footnote means
            // renumbering both the list and the markers.
            DodajObjasnienia("1) W przypadku przedsiębiorstwa w spadku należy podać identyfikator podatkowy NIP zmarłego przedsiębiorcy.");
            DodajObjasnienia("2) Jeżeli w odniesieniu do dochodów (przychodów) osoby fizycznej uzyskanych w roku, o którym mowa w poz. 4, składający sporządza i przesyła więcej niż jedną informację PIT-11 (niebędącą korektą poprzedniej), w informacji tej nie uwzględnia się kwot wykazanych w uprzednio przesłanych informacjach (nie sumuje się ich). W przypadku gdy sporządzone i przesłane w trakcie roku podatkowego informacje PIT-11 zawierają kompletne dane niezbędne do sporządzenia zeznania podatkowego, płatnik nie przesyła informacji PIT-11 po zakończeniu roku.");
            DodajObjasnienia("3) Jeżeli w odniesieniu do dochodów (przychodów) osoby fizycznej uzyskanych w roku, o którym mowa w poz. 4, składający sporządza i przesyła więcej niż jedną informację PIT-11 (niebędącą korektą poprzedniej), należy podać kolejny numer składanej informacji dotyczącej tego roku podatkowego.");
            DodajObjasnienia("4) Od 1 stycznia 2023 r. art. 35 ust. 6 ustawy zastępuje dotychczasowy art. 35 ust. 10 ustawy. Przepis art. 35 ust. 6 ustawy ma zastosowanie do dochodów (przychodów) uzyskanych od 1 stycznia 2023 r.");
            DodajObjasnienia("5) Art. 35a ustawy został uchylony z dniem 26 października 2007 r. ustawą z dnia 24 sierpnia 2007 r. o zmianie ustawy o promocji zatrudnienia i instytucjach rynku pracy oraz o zmianie niektórych innych ustaw (Dz. U. poz. 1243). Uchylony przepis na mocy art. 7 ust. 7 powołanej ustawy ma zastosowanie do płatników do czasu obowiązywania umowy aktywizacyjnej zawartej przed dniem 26 października 2007 r. W tym przypadku płatnik przekazuje informację podatnikowi i urzędowi skarbowemu w terminie do końca lutego roku następującego po roku podatkowym.");
            DodajObjasnienia("6) W przypadku przedsiębiorstwa w spadku za dzień zaprzestania działalności uważa się dzień wygaśnięcia zarządu sukcesyjnego albo wygaśnięcia uprawnienia do powołania zarządcy sukcesyjnego, jeżeli zarząd sukcesyjny nie został ustanowiony i dokonano zgłoszenia, o którym mowa w art. 12 ust. 1c ustawy z dnia 13 października 1995 r. o zasadach ewidencji i identyfikacji podatników i płatników (Dz. U. z 2022 r. poz. 166).");
            DodajObjasnienia("7) Ilekroć w informacji jest mowa o urzędzie skarbowym, w tym o urzędzie skarbowym, do którego adresowana jest informacja – oznacza to urząd skarbowy, przy pomocy którego właściwy dla podatnika naczelnik urzędu skarbowego wykonuje swoje zadania.");
            DodajObjasnienia("8) Zgodnie z art. 81 ustawy z dnia 29 sierpnia 1997 r. – Ordynacja podatkowa (Dz. U. z 2021 r. poz. 1540, z późn. zm.), zwanej dalej „Ordynacją podatkową”.");
            DodajObjasnienia("9) W przypadku przedsiębiorstwa w spadku należy podać dane identyfikacyjne zmarłego przedsiębiorcy.");
            DodajObjasnienia("10) W przypadku zaznaczenia kwadratu nr 2 w poz. 19-27 należy podać kraj inny niż Rzeczypospolita Polska oraz adres zamieszkania za granicą; dodatkowo kod kraju wydania dokumentu powinien być zgodny z krajem adresu zamieszkania.");
            DodajObjasnienia("11) W poz. 13 należy podać numer służący identyfikacji do celów podatkowych lub ubezpieczeń społecznych uzyskany w państwie, w którym podatnik ma miejsce zamieszkania. W przypadku braku takiego numeru w poz. 13 należy podać numer dokumentu stwierdzającego tożsamość podatnika, uzyskanego w tym państwie.");
            DodajObjasnienia("12) Poz. 14 i 15 należy wypełnić, jeżeli w poz. 13 podano zagraniczny numer identyfikacyjny podatnika lub numer dokumentu stwierdzającego tożsamość podatnika.");
            DodajObjasnienia("13) W kwocie przychodów, w części E, nie uwzględnia się przychodów wolnych od podatku na podstawie przepisów ustawy oraz przychodów, od których na podstawie przepisów Ordynacji podatkowej zaniechano poboru podatku; jednakże w kolumnie e należy wykazać dochody zwolnione od podatku na podstawie umów o unikaniu podwójnego opodatkowania lub innych umów międzynarodowych.");
            DodajObjasnienia("14) W kwocie kosztów uzyskania przychodów wykazuje się koszty faktycznie uwzględnione przez płatnika przy poborze zaliczek na podatek.");
            DodajObjasnienia("15) W przypadku gdy zakład pracy pobierał zaliczki na podatek zarówno od należności ze stosunku: pracy, służbowego, spółdzielczego i z pracy nakładczej, o których mowa w art. 12 ust. 1 ustawy, jak i zasiłków pieniężnych z ubezpieczenia społecznego, o których mowa w art. 20 ust. 1 ustawy, łączną kwotę zaliczek pobranych z tych źródeł wykazuje tylko raz. Kwotę tę płatnik może wykazać w wierszu 1, odpowiednio w wierszach 2, 3, 12, 13, 14 albo 15 części E.");
            DodajObjasnienia("16) W wierszu 1 i odpowiednio wierszu 6 części E wykazuje się również przychody z wymienionych tam tytułów otrzymane przez podatników, którzy przenieśli miejsce zamieszkania na terytorium Rzeczypospolitej Polskiej (tzw. ulga na powrót) oraz otrzymane przez podatników, którzy w roku podatkowym wychowywali co najmniej czworo dzieci (tzw. ulga dla rodzin 4+), jeśli płatnik w trakcie roku pobierał od tych przychodów zaliczki na podatek w sytuacji gdy podatnik nie złożył płatnikowi oświadczenia o spełnieniu warunków do stosowania zwolnień od podatku, o których mowa w art. 21 ust. 1 pkt 152 i 153 ustawy, albo z powodu przekroczenia limitu przychodu zwolnionego od podatku (sumy kwot wykazanych w poz. 109 i 114), gdy zwolnienie było stosowane w trakcie roku. W wierszach tych należy odpowiednio wykazać przychody uzyskane przez podatników wraz z kwotą kosztów uzyskania przychodów oraz sumą zaliczek na podatek pobranych przez płatnika.");
            DodajObjasnienia("17) Wiersze 2, 7, 11 i 13 części E wypełnia się, jeśli płatnik w trakcie roku pobierał od tych przychodów zaliczki na podatek w związku ze złożeniem przez podatnika oświadczenia o rezygnacji ze stosowania w trakcie roku zwolnienia od podatku, o którym mowa w art. 21 ust. 1 pkt 148 ustawy (tzw. ulga dla młodych) albo z powodu przekroczenia limitu przychodu zwolnionego od podatku (sumy kwot wykazanych w poz. 109 i 114), gdy zwolnienie było stosowane w trakcie roku. W wierszach tych należy odpowiednio wykazać przychody uzyskane przez podatników do ukończenia 26. roku życia wraz z kwotą kosztów uzyskania przychodów oraz sumą zaliczek na podatek pobranych przez płatnika. Przychody ze stosunku pracy i stosunków pokrewnych uzyskane przez podatnika po dniu ukończenia 26. roku życia płatnik wykazuje w wierszu 1, odpowiednio przychody z umów zlecenia, o których mowa w art. 13 pkt 8 ustawy, płatnik wykazuje w wierszu 6, przychody z praktyk absolwenckich lub staży uczniowskich, płatnik wykazuje w wierszu 10, a przychody z zasiłków macierzyńskich płatnik wykazuje w wierszu 12.");
            DodajObjasnienia("18) Wiersze 3, 8 i 14 części E wypełnia się, jeśli płatnik w trakcie roku pobierał od tych przychodów zaliczki na podatek w sytuacji gdy podatnik nie złożył płatnikowi oświadczenia o spełnieniu warunków do stosowania zwolnienia od podatku, o którym mowa w art. 21 ust. 1 pkt 154 ustawy (tzw. ulgi dla seniora) albo z powodu przekroczenia limitu przychodu zwolnionego od podatku (sumy kwot wykazanych w poz. 109 i 114), gdy zwolnienie było stosowane w trakcie roku. W wierszach tych należy odpowiednio wykazać przychody uzyskane przez podatników po ukończeniu 60. roku życia w przypadku kobiety i 65. roku życia w przypadku mężczyzny, pod warunkiem że podatnik podlega z tytułu uzyskania tych przychodów ubezpieczeniom społecznym w rozumieniu ustawy z dnia 13 października 1998 r. o systemie ubezpieczeń społecznych (Dz. U. z 2022 r. poz. 1009,z późn. zm.). W wierszach tych należy odpowiednio wykazać kwoty kosztów uzyskania przychodów oraz sumy zaliczek na podatek pobranych przez płatnika. Przychody ze stosunku pracy i stosunków pokrewnych uzyskane przez podatnika przed ukończeniem ww. wieku płatnik wykazuje w wierszu 1, odpowiednio przychody z umów zlecenia, o których mowa w art. 13 pkt 8 ustawy płatnik wykazuje w wierszu 6, a z zasiłków macierzyńskich – w wierszu 12.");
            DodajObjasnienia("19) W wierszu 15 części E wykazuje się m.in. zasiłki pieniężne z ubezpieczenia społecznego wypłacone przez zakład pracy, z wyjątkiem zasiłków macierzyńskich wykazanych w wierszach 12, 13 i 14, należności z tytułu członkostwa w rolniczej spółdzielni produkcyjnej, należności za pracę przypadające tymczasowo aresztowanym lub skazanym, świadczenia wypłacone z Funduszów: Pracy i Gwarantowanych Świadczeń Pracowniczych, należności wynikające z umowy aktywizacyjnej, a także kwotę stypendium, o którym mowa w art. 21 ust. 1 pkt 40b ustawy, w wysokości przekraczającej kwotę zwolnioną od podatku (wykazaną w poz. 106).");
            DodajObjasnienia("20) W poz. 95 i 96 nie wykazuje się składek, których podstawę wymiaru stanowi dochód (przychód) zwolniony od podatku na podstawie ustawy, oraz składek, których podstawę wymiaru stanowi dochód, od którego na podstawie przepisów Ordynacji podatkowej zaniechano poboru podatku, a w przypadku składek zagranicznych, których podstawę wymiaru stanowi dochód (przychód) zwolniony od podatku na podstawie umów o unikaniu podwójnego opodatkowania.");
            // Footnotes 21) and 22) state limits only as text. No amount printed above is compared
            // with them.
            DodajObjasnienia("21) Limit zwolnienia od podatku wynosi 3 800 zł w roku podatkowym.");
            DodajObjasnienia("22) Limit zwolnienia od podatku przychodów wykazanych w poz. 109 i 114 wynosi łącznie 85 528 zł w roku podatkowym.");
            DodajObjasnienia("23) W poz. 122 wykazuje się składki na ubezpieczenie zdrowotne, o których mowa w ustawie z dnia 27 sierpnia 2004 r. o świadczeniach opieki zdrowotnej finansowanych ze środków publicznych (Dz. U. z 2021 r. poz. 1285, z późn. zm.). Składki wykazane w poz. 122 są uwzględniane w kwocie składek do obliczenia w zeznaniu podatkowym dodatkowego zwrotu z tytułu ulgi na dzieci, zgodnie z art. 27f ust. 9 ustawy.");

            // Like the footnote list, the instruction list starts with an empty entry before its
            // one line of text.
            DodajPouczenia("");
            DodajPouczenia("Za uchybienie obowiązkom płatnika / składającego niebędącego płatnikiem, grozi odpowiedzialność przewidziana w Kodeksie karnym skarbowym");
        }
    }
}
