/*
 * Defines PIT-4R form variants 6, 8, 9, 10, 11 and 12 on top of FormularzPIT_4R_13, and lays out
 * the printed view of the declaration. Each variant class overrides only the properties that
 * identify its variant and inherits every other member from FormularzPIT_4R_13. WydrukPIT_4R_13
 * builds the printout in one pass inside Wydruk, opening and closing sections and rows in strict
 * nesting. Most field values come from DaneXML by element name; the tax office name comes from a
 * database lookup and the filer type comes from program settings. In part C, a running counter
 * keeps the printed field numbers and the P_n element names in step.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Xml.Schema;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// PIT-4R v6
    /// </summary>
    public class FormularzPIT_4R_6 : FormularzPIT_4R_13
    {
        /// <summary>
        /// Variant 6 overrides only XmlNamespace, EtdNamespace, KodSystemowy and WariantFormularza.
        /// WersjaSchemy and all behaviour are inherited unchanged from FormularzPIT_4R_13.
        /// </summary>
        protected override string XmlNamespace => "http://crd.gov.pl/wzor/2015/12/22/3031/";
        protected override string EtdNamespace => "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/06/21/eD/DefinicjeTypy/";
        /// <summary>
        /// In every variant class here, the number in parentheses in KodSystemowy equals
        /// WariantFormularza. A new variant would keep the two matched in the same way.
        /// </summary>
        protected override string KodSystemowy => "PIT-4R (6)";
        protected override int WariantFormularza => 6;

        /// <summary>
        /// Hands the editor straight to the base constructor. The variant adds no state of its own.
        /// </summary>
        public FormularzPIT_4R_6(Editor editor) : base(editor) { }
    }

    /// <summary>
    /// PIT-4R v8
    /// </summary>
    public class FormularzPIT_4R_8 : FormularzPIT_4R_13
    {
        protected override string XmlNamespace => "http://crd.gov.pl/wzor/2018/12/06/6329/";
        protected override string EtdNamespace => "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/";
        protected override string KodSystemowy => "PIT-4R (8)";
        protected override int WariantFormularza => 8;

        public FormularzPIT_4R_8(Editor editor) : base(editor) { }
    }

    /// <summary>
    /// PIT-4R v9
    /// </summary>
    public class FormularzPIT_4R_9 : FormularzPIT_4R_13
    {
        protected override string XmlNamespace => "http://crd.gov.pl/wzor/2019/12/19/8975/";
        /// <summary>
        /// Variants 8 and 9 return the same EtdNamespace. They differ only in XmlNamespace,
        /// KodSystemowy and WariantFormularza.
        /// </summary>
        protected override string EtdNamespace => "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/";
        protected override string KodSystemowy => "PIT-4R (9)";
        protected override int WariantFormularza => 9;

        public FormularzPIT_4R_9(Editor editor) : base(editor) { }
    }

    /// <summary>
    /// PIT-4R v10
    /// </summary>
    public class FormularzPIT_4R_10 : FormularzPIT_4R_13
    {
        protected override string XmlNamespace => "http://crd.gov.pl/wzor/2020/11/13/10089/";
        /// <summary>
        /// Variants 10 and 11 share this EtdNamespace value, just as 8 and 9 share theirs.
        /// </summary>
        protected override string EtdNamespace => "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2020/03/11/eD/DefinicjeTypy/";
        protected override string KodSystemowy => "PIT-4R (10)";
        protected override int WariantFormularza => 10;

        public FormularzPIT_4R_10(Editor editor) : base(editor) { }
    }

    /// <summary>
    /// PIT-4R v11
    /// </summary>
    public class FormularzPIT_4R_11 : FormularzPIT_4R_13
    {
        protected override string XmlNamespace => "http://crd.gov.pl/wzor/2021/01/05/10281/";
        protected override string EtdNamespace => "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2020/03/11/eD/DefinicjeTypy/";
        protected override string KodSystemowy => "PIT-4R (11)";
        protected override int WariantFormularza => 11;

        public FormularzPIT_4R_11(Editor editor) : base(editor) { }
    }

    /// <summary>
    /// PIT-4R v12
    /// </summary>
    public class FormularzPIT_4R_12 : FormularzPIT_4R_13
    {
        protected override string XmlNamespace => "http://crd.gov.pl/wzor/2022/12/12/11983/";
        protected override string EtdNamespace => "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/";
        protected override string KodSystemowy => "PIT-4R (12)";
        protected override int WariantFormularza => 12;
        /// <summary>
        /// Variant 12 is the only class in this file that overrides WersjaSchemy. Variants 6 to 11
        /// keep whatever value FormularzPIT_4R_13 returns.
        /// </summary>
        protected override string WersjaSchemy => "3-0E";

        public FormularzPIT_4R_12(Editor editor) : base(editor) { }
    }

    /// <summary>
    /// PIT-4R v13
    /// </summary>
    public class WydrukPIT_4R_13 : WydrukFormularza
    {
        /// <summary>
        /// Passes the print manager and data rows to WydrukFormularza unchanged. All of the layout
        /// work happens in Wydruk.
        /// </summary>
        public WydrukPIT_4R_13(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Emits the page from top to bottom, so the order of calls is the order on paper. Each
        /// PoczatekSekcji is closed by KoniecSekcji, and each PoczatekWiersza by KoniecWiersza,
        /// before the next one opens. Most rows use cell widths that add up to 100, for example 6 +
        /// 94, 50 + 40 + 10, or 22 + 6 × 13. Widening one cell therefore means narrowing another in
        /// the same row.
        /// </summary>
        protected override void Wydruk()
        {
            // Tytuł zawierający identyfikator podatkowy NIP /  numer PESEL składającego i nr ewidensji
            PoczatekSekcji();
            PoczatekWiersza();
            // The NIP/PESEL box reads the first NIP of the XML, the payer's.
            DodajTekst("1. Identyfikator podatkowy NIP / numer PESEL składającego", "NIP", 50f);
            // The two read-only cells take the keys !REFERENCE_NUMBER and !STATUS rather than P_
            // element names. Together with the 50-wide NIP cell they fill the row: 50 + 40 + 10.
            DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 40f);
            DodajTylkoOdczyt("3. Status", "!STATUS", 10f);
            KoniecWiersza();
            KoniecSekcji();

            // PIT-4R Deklaracja roczna o zaliczkach na podatek dochodowy
            Przestrzen();
            Naglowek("PIT-4R", "DEKLARACJA ROCZNA O ZALICZKACH NA PODATEK DOCHODOWY");
            Przestrzen();

            // Rok
            PoczatekWiersza();
            // The 40-wide filler pushes the year cell to the right. This row adds up to only 60,
            // unlike the 100-wide rows elsewhere.
            DodajWypelnienie(40f);
            DodajTekst("4. Rok", "Rok", 20f);
            KoniecWiersza();
            Przestrzen();

            PoczatekWyjasnien();
            DodajWyjasnienia("Podstawa prawna:", "Art. 38 ust. 1a, art. 42 ust. 1a i art. 42e ust. 5 ustawy z dnia 26 lipca 1991 r. o podatku dochodowym od osób fizycznych (Dz. U. z 2022 r. poz. 2647, z późn. zm.), zwanej dalej „”ustawą”; art. 35a ust. 4a ustawy, w brzmieniu obowiązującym przed dniem 26 października 2007 r. (2)");
            DodajWyjasnienia("Składający:", "Płatnik podatku dochodowego od osób fizycznych.");
            DodajWyjasnienia("Terminy składania:", "Do końca stycznia roku następującego po roku podatkowym. W przypadku zaprzestania działalności (3) przez płatników, o których mowa w art. 32–35, art. 41 i art. 42e ustawy, przed tym terminem — do dnia zaprzestania tej działalności, a w przypadku płatnika, o którym mowa w art. 35a ustawy (2), który zaprzestał poboru zaliczek przed tym terminem — do dnia ustania obowiązku poboru tych zaliczek.");
            DodajWyjasnienia("Otrzymuje:", "Urząd skarbowy według miejsca zamieszkania płatnika, a jeżeli płatnik nie jest osobą fizyczną, według siedziby bądź miejsca prowadzenia działalności, gdy płatnik nie posiada siedziby; w przypadku gdy płatnikiem jest przedsiębiorstwo w spadku – urząd skarbowy według ostatniego miejsca zamieszkania zmarłego przedsiębiorcy.");
            KoniecWyjasnien();

            PoczatekSekcji("A. MIEJSCE I CEL SKŁADANIA INFORMACJI");
            PoczatekWiersza();
            DodajWypelnienie(6f);
            // Looks up the office name in URZAD_SKARBOWY using the KodUrzedu element. A missing
            // element becomes an empty string through ?? "". Each single quote is doubled, so for
            // example O'X becomes O''X and stays inside the SQL string literal. The comparison
            // uses LIKE rather than =.
            DodajStalyTekst("5. Urząd skarbowy, do którego adresowana jest informacja (4)", DataBase.SimpleSelect("NAZWA", "URZAD_SKARBOWY", "KOD LIKE '" + (DaneXML("KodUrzedu") ?? "").Replace("'", "''") + "'", "", "").ToString(), 94f);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6f);
            // Only the exact value "1" prints the submission choice. A missing element, "2", or
            // any other value falls through to the else branch and prints "2. Korekta".
            if (DaneXML("CelZlozenia") == "1")
            {
                DodajStalyTekst("6. Cel złożenia formularza (zaznaczyć właściwy kwadrat):", "1. Złożenie informacji", 94f);
            }
            else
            {
                DodajStalyTekst("6. Cel złożenia formularza (zaznaczyć właściwy kwadrat):", "2. Korekta", 94f);
            }
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6f);
            // Field 7 reads the correction kind P_7. Value "1" and value "2" each pick one of the
            // two correction kinds. Any other value, as for an original filing, leaves the field
            // blank.
            if (DaneXML("P_7") == "1")
            {
                DodajStalyTekst("7. Rodzaj korekty", "1. Korekta deklaracji, o której mowa w art. 81 Ordynacji podatkowej", 94f);
            }
            else if (DaneXML("P_7") == "2")
            {
                DodajStalyTekst("7. Rodzaj korekty", "2. Korekta deklaracji, o której mowa w art. 81b § 1a Ordynacji podatkowej", 94f);
            }
            else
            {
                DodajStalyTekst("7. Rodzaj korekty", "", 94f);
            }
            KoniecWiersza();
            KoniecSekcji();

            // B. Dane identyfikacyjne składającego 
            PoczatekSekcji("B. DANE IDENTYFIKACYJNE SKŁADAJĄCEGO", "", "* — dotyczy płatnika niebędącego osobą fizyczną  ** — dotyczy płatnika będącego osobą fizyczną");
            // The filer type comes from program settings (section DaneFirmy, key OsobowoscPrawna),
            // not from the XML. When true, field 8 gets PelnaNazwa and field 9 is printed empty.
            // When false, field 8 is printed empty and field 9 gets the personal data. Both
            // branches print all three rows, so the layout is the same either way.
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna"))
            {
                PoczatekWiersza();
                DodajWypelnienie(6f);
                DodajStalyTekst("7. Rodzaj składającego", "1. składający niebędący osobą fizyczną", 94f);
                KoniecWiersza();
                PoczatekWiersza();
                DodajWypelnienie(6f);
                // ?? "" makes a missing PelnaNazwa print as an empty cell instead of passing null
                // on.
                DodajStalyTekst("8. Nazwa pełna *", DaneXML("PelnaNazwa") ?? "", 94f);
                KoniecWiersza();
                PoczatekWiersza();
                DodajWypelnienie(6f);
                DodajStalyTekst("9. Nazwisko, pierwsze imię, data urodzenia (7) **", "", 94f);
                KoniecWiersza();
            }
            else
            {
                PoczatekWiersza();
                DodajWypelnienie(6f);
                DodajStalyTekst("7. Rodzaj składającego", "2. składający będący osobą fizyczną", 94f);
                KoniecWiersza();
                PoczatekWiersza();
                DodajWypelnienie(6f);
                DodajStalyTekst("8. Nazwa pełna *", "", 94f);
                KoniecWiersza();
                PoczatekWiersza();
                DodajWypelnienie(6f);
                // The three elements are joined with single spaces. In C#, concatenating a null
                // string adds nothing, so missing elements leave only the separators. For example,
                // a missing DataUrodzenia gives "Nowak Jan " with a trailing space.
                DodajStalyTekst("9. Nazwisko, pierwsze imię, data urodzenia (7) **", DaneXML("Nazwisko") + " " + DaneXML("ImiePierwsze") + " " + DaneXML("DataUrodzenia"), 94f);
                KoniecWiersza();
            }
            KoniecSekcji();

            // C. Wykaz należnych zaliczek na podatek
            PoczatekSekcji("C. WYKAZ NALEŻNYCH ZALICZEK NA PODATEK DOCHODOWY ZA POSZCZEGÓLNE MIESIĄCE ROKU PODATKOWEGO");
            // Row 1 of part C uses its own grid: a 12-wide description column, a 10-wide column
            // for the "Liczba podatników" header, and six 13-wide month columns. Rows 2 to 12
            // below merge the first two into one 22-wide column.
            PoczatekWiersza();
            DodajWypelnienie(12f);
            DodajWypelnienie(10f);
            DodajNaglowek("I", 13f);
            DodajNaglowek("II", 13f);
            DodajNaglowek("III", 13f);
            DodajNaglowek("IV", 13f);
            DodajNaglowek("V", 13f);
            DodajNaglowek("VI", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            // The row 1 description is split across five rows of the left column. Each row's first
            // cell carries the next piece of text, and \r\n breaks lines inside a cell.
            DodajWypelnienie(12f, "1. Zaliczki\r\nna podatek\r\npobrane przez");
            DodajNaglowek("Liczba podatników", 10f);
            DodajKwota("10.", "P_10", 13f);
            DodajKwota("11.", "P_11", 13f);
            DodajKwota("12.", "P_12", 13f);
            DodajKwota("13.", "P_13", 13f);
            DodajKwota("14.", "P_14", 13f);
            DodajKwota("15.", "P_15", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(12f, "płatników,\r\no których mowa\r\nw art. 32 ust. 1");
            DodajWypelnienie(10f);
            DodajKwota("16.", "P_16", 13f);
            DodajKwota("17.", "P_17", 13f);
            DodajKwota("18.", "P_18", 13f);
            DodajKwota("19.", "P_19", 13f);
            DodajKwota("20.", "P_20", 13f);
            DodajKwota("21.", "P_21", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(12f, "ustawy,");
            DodajWypelnienie(10f);
            DodajNaglowek("VII", 13f);
            DodajNaglowek("VIII", 13f);
            DodajNaglowek("IX", 13f);
            DodajNaglowek("X", 13f);
            DodajNaglowek("XI", 13f);
            DodajNaglowek("XII", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(12f, "i art. 42e ust. 1\r\nod dochodów\r\nwymienionych");
            DodajNaglowek("Liczba podatników", 10f);
            DodajKwota("22.", "P_22", 13f);
            DodajKwota("23.", "P_23", 13f);
            DodajKwota("24.", "P_24", 13f);
            DodajKwota("25.", "P_25", 13f);
            DodajKwota("26.", "P_26", 13f);
            DodajKwota("27.", "P_27", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(12f, "w tych\r\nprzepisach.");
            DodajWypelnienie(10f);
            DodajKwota("28.", "P_28", 13f);
            DodajKwota("29.", "P_29", 13f);
            DodajKwota("30.", "P_30", 13f);
            DodajKwota("31.", "P_31", 13f);
            DodajKwota("32.", "P_32", 13f);
            DodajKwota("33.", "P_33", 13f);
            KoniecWiersza();
            // The row 1 block is closed with false. The loop below also passes false for rows 2 to
            // 11 and true only for row 12, so only the last block of part C gets true.
            KoniecSekcji(false);

            // n is the next field number and element suffix, shared by all rows 2 to 12. Each row
            // normally consumes 12 numbers: 4 for months I–IV, then 2 for V–VI, then 6 for
            // VII–XII. Row 2 therefore takes P_34 to P_45, and after row 7 n is 34 + 6 × 12 = 106.
            // Row 8 takes only P_106 to P_109, leaving n at 110. Rows 9 to 12 then take 48 more,
            // ending at 158, which is exactly the number part D starts with.
            int n = 34;
            for (int pozycja = 2; pozycja <= 12; pozycja++)
            {
                PoczatekSekcji();
                PoczatekWiersza();
                DodajWypelnienie(22f);
                DodajNaglowek("I", 13f);
                DodajNaglowek("II", 13f);
                DodajNaglowek("III", 13f);
                DodajNaglowek("IV", 13f);
                DodajNaglowek("V", 13f);
                DodajNaglowek("VI", 13f);
                KoniecWiersza();
                PoczatekWiersza();
                // Picks the first line of the row description. The same label continues in the
                // switch statements below, which supply the second and third lines for the same
                // pozycja.
                switch (pozycja)
                {
                    case 2:
                        DodajWypelnienie(22f, "2. Zaliczki pobrane przez\r\npłatników, o których mowa\r\nw art. 33–35 ustawy, od");
                        break;
                    case 3:
                        DodajWypelnienie(22f, "3. Zaliczki pobrane przez\r\npłatników, o których mowa\r\nw art. 41 ustawy, od świadczeń");
                        break;
                    case 4:
                        DodajWypelnienie(22f, "4. Zaliczki na podatek pobrane\r\nod innych należności, w tym\r\n wynikających z umowy");
                        break;
                    case 5:
                        DodajWypelnienie(22f, "5. Suma pobranych zaliczek\r\n wykazanych w wierszach 1–4");
                        break;
                    case 6:
                        DodajWypelnienie(22f, "6. Zaliczki na podatek, których\r\n pobór został ograniczony na\r\n podstawie art. 32 ust. 5 ustawy");
                        break;
                    case 7:
                        DodajWypelnienie(22f, "7. Zaliczki, które przypadały do\r\n pobrania w związku\r\n z ograniczeniem poboru");
                        break;
                    case 8:
                        DodajWypelnienie(22f, "8. Dodatkowo pobrany podatek\r\n wynikający z rozliczenia za rok\r\nubiegły");
                        break;
                    case 9:
                        DodajWypelnienie(22f, "9. Pobrany podatek, przekazany\r\nna PFRON oraz zakładowy\r\nfundusz rehabilitacji osób");
                        break;
                    case 10:
                        DodajWypelnienie(22f, "10. Pobrany podatek\r\ndo przekazania do urzędu\r\nskarbowego za poszczególne");
                        break;
                    case 11:
                        DodajWypelnienie(22f, "11. Wynagrodzenie z tytułu\r\nterminowego wpłacania\r\npodatku dochodowego za");
                        break;
                    case 12:
                        DodajWypelnienie(22f, "12. Podatek podlegający\r\n przekazaniu do urzędu\r\nskarbowego za poszczególne");
                        break;
                    default:
                        DodajWypelnienie(22f);
                        break;
                }
                DodajKwota((n).ToString() + ".", "P_" + (n).ToString(), 13f);
                DodajKwota((n + 1).ToString() + ".", "P_" + (n + 1).ToString(), 13f);
                DodajKwota((n + 2).ToString() + ".", "P_" + (n + 2).ToString(), 13f);
                DodajKwota((n + 3).ToString() + ".", "P_" + (n + 3).ToString(), 13f);
                n += 4;
                if (pozycja != 8)
                {
                    DodajKwota((n).ToString() + ".", "P_" + (n).ToString(), 13f);
                    DodajKwota((n + 1).ToString() + ".", "P_" + (n + 1).ToString(), 13f);
                    n += 2;
                }
                else
                {
                    // Two empty description cells hold the V and VI columns for row 8. This keeps
                    // the row at 22 + 6 × 13, so the months stay aligned with the header row
                    // above.
                    DodajOpis("", 13f);
                    DodajOpis("", 13f);
                }
                KoniecWiersza();
                PoczatekWiersza();
                // Second line of each row's description. It sits beside the VII–XII header cells,
                // so text here shares the row with those headers.
                switch (pozycja)
                {
                    case 2:
                        DodajWypelnienie(22f, "dochodów wymienionych");
                        break;
                    case 3:
                        DodajWypelnienie(22f, "z tytułu działalności określonej");
                        break;
                    case 4:
                        DodajWypelnienie(22f, "aktywizacyjnej");
                        break;
                    case 5:
                        DodajWypelnienie(22f, "");
                        break;
                    case 6:
                        DodajWypelnienie(22f, "");
                        break;
                    case 7:
                        DodajWypelnienie(22f, "zaliczek w poprzednich");
                        break;
                    case 8:
                        DodajWypelnienie(22f, "");
                        break;
                    case 9:
                        DodajWypelnienie(22f, "niepełnosprawnych albo");
                        break;
                    case 10:
                        DodajWypelnienie(22f, "miesiące roku podatkowego (8)");
                        break;
                    case 11:
                        DodajWypelnienie(22f, "poszczególne miesiące,");
                        break;
                    case 12:
                        DodajWypelnienie(22f, "miesiące.");
                        break;
                    default:
                        DodajWypelnienie(22f);
                        break;
                }
                DodajNaglowek("VII", 13f);
                DodajNaglowek("VIII", 13f);
                DodajNaglowek("IX", 13f);
                DodajNaglowek("X", 13f);
                DodajNaglowek("XI", 13f);
                DodajNaglowek("XII", 13f);
                KoniecWiersza();
                PoczatekWiersza();
                // Third line of each row's description, placed beside that row's VII–XII amounts.
                switch (pozycja)
                {
                    case 2:
                        DodajWypelnienie(22f, "w tych przepisach");
                        break;
                    case 3:
                        DodajWypelnienie(22f, "w art. 13 pkt 2 i 4–9 oraz art. 18\r\nustawy");
                        break;
                    case 4:
                        DodajWypelnienie(22f);
                        break;
                    case 5:
                        DodajWypelnienie(22f);
                        break;
                    case 6:
                        DodajWypelnienie(22f);
                        break;
                    case 7:
                        DodajWypelnienie(22f, "miesiącach na podstawie");
                        break;
                    case 8:
                        DodajWypelnienie(22f);
                        break;
                    case 9:
                        DodajWypelnienie(22f, "zakładowy fundusz aktywności");
                        break;
                    case 10:
                        DodajWypelnienie(22f);
                        break;
                    case 11:
                        DodajWypelnienie(22f, "zgodnie z art. 28 Ordynacji\r\npodatkowej");
                        break;
                    case 12:
                        DodajWypelnienie(22f, "Od kwot za poszczególne\r\n miesiące z wiersza 10 należy\r\n odpowiednio odjąć kwoty\r\n z wiersza 11.");
                        break;
                    default:
                        DodajWypelnienie(22f);
                        break;
                }
                // Months VII to XII consume 6 more numbers. For row 2, n is 40 here, so the cells
                // are P_40 to P_45 and n ends at 46 for row 3.
                if (pozycja != 8)
                {
                    DodajKwota((n).ToString() + ".", "P_" + (n).ToString(), 13f);
                    DodajKwota((n + 1).ToString() + ".", "P_" + (n + 1).ToString(), 13f);
                    DodajKwota((n + 2).ToString() + ".", "P_" + (n + 2).ToString(), 13f);
                    DodajKwota((n + 3).ToString() + ".", "P_" + (n + 3).ToString(), 13f);
                    DodajKwota((n + 4).ToString() + ".", "P_" + (n + 4).ToString(), 13f);
                    DodajKwota((n + 5).ToString() + ".", "P_" + (n + 5).ToString(), 13f);
                    n += 6;
                }
                else
                {
                    // Row 8 has no second-half amounts. Six 13-wide fillers occupy the month
                    // columns and n is left unchanged.
                    DodajWypelnienie(13f);
                    DodajWypelnienie(13f);
                    DodajWypelnienie(13f);
                    DodajWypelnienie(13f);
                    DodajWypelnienie(13f);
                    DodajWypelnienie(13f);
                }
                KoniecWiersza();
                // true only for pozycja 12, so only the final block of part C is closed
                // differently from the others.
                KoniecSekcji(pozycja == 12);
            }

            // D. Pomniejszenie zaliczek
            PoczatekSekcji("D. POMNIEJSZENIE PODLEGAJĄCYCH PRZEKAZANIU NA RACHUNEK URZĘDU SKARBOWEGO ZALICZEK ZGODNIE Z ART. 26EB USTAWY LUB ART. 18DB USTAWY O PODATKU DOCHODOWYM OD OSÓB PRAWNYCH (9)");
            PoczatekWiersza();
            DodajWypelnienie(6f);
            // Only the value "1" prints "1. Tak". A missing element or any other value prints "2.
            // Nie".
            if (DaneXML("P_158") == "1")
            {
                DodajStalyTekst("158. Podatnik będący płatnikiem podatku dochodowego od osób fizycznych pomniejszył podlegające przekazaniu na rachunek urzędu skarbowego zaliczki zgodnie z art. 26eb ustawy lub art. 18db ustawy o podatku dochodowym od osób prawnych", "1. Tak", 94f);
            }
            else
            {
                DodajStalyTekst("158. Podatnik będący płatnikiem podatku dochodowego od osób fizycznych pomniejszył podlegające przekazaniu na rachunek urzędu skarbowego zaliczki zgodnie z art. 26eb ustawy lub art. 18db ustawy o podatku dochodowym od osób prawnych", "2. Nie", 94f);
            }
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f);
            DodajNaglowek("I", 13f);
            DodajNaglowek("II", 13f);
            DodajNaglowek("III", 13f);
            DodajNaglowek("IV", 13f);
            DodajNaglowek("V", 13f);
            DodajNaglowek("VI", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f, "Pomniejszenie podlegających\r\nprzekazaniu na rachunek urzędu\r\nskarbowego zaliczek na podatek");
            // Part D's numbers are written as literals, 159 to 170. They continue from 158, the
            // value n reaches at the end of the part C loop. Changing how many fields that loop
            // consumes would break this continuity.
            DodajKwota("159.", "P_159", 13f);
            DodajKwota("160.", "P_160", 13f);
            DodajKwota("161.", "P_161", 13f);
            DodajKwota("162.", "P_162", 13f);
            DodajKwota("163.", "P_163", 13f);
            DodajKwota("164.", "P_164", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f, "zgodnie z art. 26eb ustawy lub");
            DodajNaglowek("VII", 13f);
            DodajNaglowek("VIII", 13f);
            DodajNaglowek("IX", 13f);
            DodajNaglowek("X", 13f);
            DodajNaglowek("XI", 13f);
            DodajNaglowek("XII", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f, "art. 18db ustawy o podatku\r\ndochodowym od osób prawnych\r\nza poszczególne miesiące");
            DodajKwota("165.", "P_165", 13f);
            DodajKwota("166.", "P_166", 13f);
            DodajKwota("167.", "P_167", 13f);
            DodajKwota("168.", "P_168", 13f);
            DodajKwota("169.", "P_169", 13f);
            DodajKwota("170.", "P_170", 13f);
            KoniecWiersza();
            KoniecSekcji();

            // E. Podatek do wpłaty
            PoczatekSekcji("E. PODATEK DO WPŁATY DO URZĘDU SKARBOWEGO");
            PoczatekWiersza();
            DodajWypelnienie(22f);
            DodajNaglowek("I", 13f);
            DodajNaglowek("II", 13f);
            DodajNaglowek("III", 13f);
            DodajNaglowek("IV", 13f);
            DodajNaglowek("V", 13f);
            DodajNaglowek("VI", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f, "Podatek do wpłaty do urzędu\r\nskarbowego za poszczególne\r\nmiesiące");
            // Part E's twelve monthly amounts are P_171 to P_182, following directly on from part
            // D's P_170.
            DodajKwota("171.", "P_171", 13f);
            DodajKwota("172.", "P_172", 13f);
            DodajKwota("173.", "P_173", 13f);
            DodajKwota("174.", "P_174", 13f);
            DodajKwota("175.", "P_175", 13f);
            DodajKwota("176.", "P_176", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f, "Od kwot za poszczególne miesiące z");
            DodajNaglowek("VII", 13f);
            DodajNaglowek("VIII", 13f);
            DodajNaglowek("IX", 13f);
            DodajNaglowek("X", 13f);
            DodajNaglowek("XI", 13f);
            DodajNaglowek("XII", 13f);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f, "wiersza 12 w części C należy\r\nodpowiednio odjąć kwoty z części D.");
            DodajKwota("177.", "P_177", 13f);
            DodajKwota("178.", "P_178", 13f);
            DodajKwota("179.", "P_179", 13f);
            DodajKwota("180.", "P_180", 13f);
            DodajKwota("181.", "P_181", 13f);
            DodajKwota("182.", "P_182", 13f);
            KoniecWiersza();
            KoniecSekcji();

            // F. Wyjaśnienie
            PoczatekSekcji("F. WYJAŚNIENIE DOTYCZĄCE WPŁAT", "F.1. WYJAŚNIENIE RÓŻNICY POMIĘDZY POBRANYM PODATKIEM A WPŁACONYM PODATKIEM, INNE NIŻ POMNIEJSZENIE ZALICZEK NA PODATEK WYKAZANE W CZĘŚCI D");
            PoczatekWiersza();
            DodajWypelnienie(6f);
            // P_183 is printed as text in a 94-wide cell after a 6-wide filler, the same 6 + 94
            // split used by the single-field rows of parts A and B.
            DodajTekst("183. Wyjaśnienie różnicy pomiędzy kwotą pobranego podatku a kwotą wpłaconego podatku", "P_183", 94f);
            KoniecWiersza();
            KoniecSekcji(false);
            PoczatekSekcji("", "F.2. INFORMACJA O PRZESUNIĘCIU TERMINU PRZEKAZANIA ZALICZKI NA PODATEK", "(zaznaczyć właściwy(e) kwadrat(y) odpowiadające miesiącom roku podatkowego, za który(e) płatnik skorzystał zgodnie z obowiązującymi przepisami z przesunięcia terminu przekazania zaliczek na podatek (nie dotyczy indywidualnych decyzji organu podatkowego))");
            PoczatekWiersza();
            DodajWypelnienie(22f);
            // n is reset from 158 to 0 and reused as a month counter. Across the two loops below
            // it runs from 1 to 12.
            n = 0;
            for (int pozycja = 184; pozycja <= 189; pozycja++)
            {
                n++;
                if (DaneXML("P_" + pozycja.ToString()) == "1")
                {
                    // ToRoman(n) turns the running counter into the month label. For example, the
                    // first pass gives n = 1 and "I. Tak" for P_184.
                    DodajStalyTekst(pozycja.ToString() + ".", Galnevex.Library.Utils.ToRoman(n) + ". Tak", 13f);
                }
                else
                {
                    DodajStalyTekst(pozycja.ToString() + ".", Galnevex.Library.Utils.ToRoman(n) + ".", 13f);
                }
            }
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(22f);
            // This loop continues n from 6, so P_190 is labelled VII and P_195 is labelled XII.
            // The 22-wide filler plus six 13-wide cells keeps this row aligned with the first-half
            // row above.
            for (int pozycja = 190; pozycja <= 195; pozycja++)
            {
                n++;
                if (DaneXML("P_" + pozycja.ToString()) == "1")
                {
                    DodajStalyTekst(pozycja.ToString() + ".", Galnevex.Library.Utils.ToRoman(n) + ". Tak", 13f);
                }
                else
                {
                    DodajStalyTekst(pozycja.ToString() + ".", Galnevex.Library.Utils.ToRoman(n) + ".", 13f);
                }
            }
            KoniecWiersza();
            KoniecSekcji();

            // Objaśnienia i pouczenia
            DodajObjasnienia();
            DodajObjasnienia("1) W przypadku przedsiębiorstwa w spadku należy podać identyfikator podatkowy NIP zmarłego przedsiębiorcy.");
            DodajObjasnienia("2) Art. 35a ustawy został uchylony z dniem 26 października 2007 r. ustawą z dnia 24 sierpnia 2007 r. o zmianie ustawy o promocji zatrudnienia i instytucjach rynku pracy oraz o zmianie niektórych innych ustaw (Dz. U. poz. 1243). Uchylony przepis na mocy art. 7 ust. 7 powołanej ustawy ma zastosowanie do płatników do czasu obowiązywania umowy aktywizacyjnej zawartej przed dniem 26 października 2007 r.");
            DodajObjasnienia("3) W przypadku przedsiębiorstwa w spadku za dzień zaprzestania działalności uważa się dzień wygaśnięcia zarządu sukcesyjnego albo wygaśnięcia uprawnienia do powołania zarządcy sukcesyjnego, jeżeli zarząd sukcesyjny nie został ustanowiony i dokonano zgłoszenia, o którym mowa w art. 12 ust. 1c ustawy z dnia 13 października 1995 r. o zasadach ewidencji i identyfikacji podatników i płatników (Dz. U. z 2022 r. poz. 2500, z późn. zm.).");
            DodajObjasnienia("4) Ilekroć w deklaracji jest mowa o urzędzie skarbowym, w tym urzędzie skarbowym, do którego adresowana jest deklaracja – oznacza to urząd skarbowy, przy pomocy którego właściwy dla płatnika naczelnik urzędu skarbowego wykonuje swoje zadania.");
            DodajObjasnienia("5) Ilekroć w deklaracji jest mowa o Ordynacji podatkowej, oznacza to ustawę z dnia 29 sierpnia 1997 r. – Ordynacja podatkowa (Dz. U. z 2022 r. poz. 2651, z późn. zm.).");
            DodajObjasnienia("6) W przypadku zaznaczenia w poz. 7 kwadratu nr 2 korektę składa się wraz z uzasadnieniem przyczyn korekty.");
            DodajObjasnienia("7) W przypadku przedsiębiorstwa w spadku należy podać dane identyfikacyjne zmarłego przedsiębiorcy z dodaniem oznaczenia „w spadku”.");
            // The printout only shows amounts read from the XML. The rule described in note 8 is
            // not calculated anywhere in Wydruk.
            DodajObjasnienia("8) Od sumy kwot za poszczególne miesiące z wierszy 5, 7 i 8 należy odpowiednio odjąć sumę kwot z wierszy 6 i 9. Jeżeli różnica w danym miesiącu jest liczbą ujemną, należy wpisać 0.");
            DodajObjasnienia("9) Ilekroć jest mowa o ustawie o podatku dochodowym od osób prawnych, oznacza to ustawę z dnia 15 lutego 1992 r. o podatku dochodowym od osób prawnych (Dz. U. z 2022 r. poz. 2587 z późn. zm.). Kwoty podatku i wynagrodzenia przysługującego płatnikom z tytułu terminowego wpłacenia podatku dochodowego zaokrągla się zgodnie z art. 63 Ordynacji podatkowej.");
            // Called once without text to start the instructions, in the same way
            // DodajObjasnienia() is called before the numbered notes.
            DodajPouczenia();
            DodajPouczenia("W przypadku niewpłacenia w obowiązujących terminach zaliczek na podatek do wpłaty lub wpłacenia ich w niepełnej wysokości niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego, zgodnie z art. 3a § 1 pkt 1 ustawy z dnia 17 czerwca 1966 r. o postępowaniu egzekucyjnym w administracji (Dz. U. z 2022 r. poz. 479, z późn. zm.).");
            DodajPouczenia("Za uchybienie obowiązkom płatnika grozi odpowiedzialność przewidziana w Kodeksie karnym skarbowym.");
        }
    }
}
