/*
 * Turns one VAT return into a printed form by calling the layout methods of the WydrukFormularza
 * base class, reading each value through DaneXML, AtrybutXML or a table lookup. The constructor
 * passes the data rows to the base and sets the print title from a numeric form code. The Wydruk
 * override then emits everything in one fixed top-to-bottom order: identification boxes, headings,
 * declaration sections A to F, a section for each sales record, a section for each purchase
 * record, and the instruction footnote. Rows sit inside sections, and the widths on each indented
 * row add up to 100 units. Two Petla loops visit the records, and inside each pass DaneXML returns
 * the fields of the record being visited, so record fields must only be read inside the loop
 * bodies.
 */
using System.Runtime.CompilerServices;
using System;
using Galnevex.Library;
using System.Data;
using System.Collections.ObjectModel;
using static Galnevex.Library.DataBase;
using static Galnevex.Library.DataFunctions;
using static Galnevex.Library.Utils;

namespace TalroVia
{
    /// <summary>
    /// Printout of the monthly VAT return with its records. It lays out the header, filer data,
    /// declaration sections C to F, then one section per sales record and one per purchase record,
    /// and ends with the instruction footnote.
    /// </summary>
    public class WydrukJPKV7x3 : WydrukFormularza
    {
        /// <summary>
        /// The form code is used only to set the print title, through
        /// KodFormularza.NazwaFormularza. The rows themselves are handed to the base class.
        /// </summary>
        public WydrukJPKV7x3(PrintManager printManager, Collection<DataRow> dataRows, int kodFormularza) : base(printManager, dataRows)
        {
            // C# runs base(printManager, dataRows) before this body. Anything the base constructor
            // does with printManager therefore sees the title as it was before this assignment,
            // and this line sets it afterwards.
            printManager.Title = KodFormularza.NazwaFormularza(kodFormularza);
        }
        /// <summary>
        /// Emits the whole form in page order. Every PoczatekWiersza must be matched by
        /// KoniecWiersza, and every PoczatekSekcji by KoniecSekcji, before the next section opens.
        /// The braces only mark these pairs and do not change scope for the layout calls.
        /// </summary>
        protected override void Wydruk()
        {
            // The untitled opening section holds the identifier, document number and status.
            // Fields whose names begin with "!" are passed to DodajTylkoOdczyt as they stand.
            PoczatekSekcji("", "", "");
            {
                // This first row has no 6-unit indent. Its three boxes take 30 + 50 + 20 = 100
                // units, so the identifier, number and status fill the width without the lead-in
                // used by the lettered sections below.
                PoczatekWiersza();
                {
                    // The NIP field is printed here and again in section B, so both places show
                    // the same value from one source field.
                    DodajTekst("1. Identyfikator podatkowy NIP podatnika", "NIP", 30);
                    DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 50);
                    DodajTylkoOdczyt("3. Status", "!STATUS", 20);
                }
                KoniecWiersza();
            }
            // The section is closed before the two Przestrzen calls, so the spacing sits between
            // sections rather than inside a row.
            KoniecSekcji();
            Przestrzen();
            Przestrzen();
            // The heading code is read from the kodSystemowy attribute of the KodFormularza
            // element instead of being fixed in code.
            Naglowek(AtrybutXML("KodFormularza", "kodSystemowy"), "JEDNOLITY PLIK KONTROLNY");
            // Two spacing calls follow the heading, matching the two before it, so the heading has
            // equal space above and below.
            Przestrzen();
            Przestrzen();
            // This second untitled section holds two label-and-value rows, each 50 + 50 with no
            // indent, for the generation timestamp and the source system name.
            PoczatekSekcji("", "", "");
            {
                PoczatekWiersza();
                {
                    // DodajOpis places a label with no bound field. The DodajTekst beside it
                    // passes the field name as its first argument too, where the calls in section
                    // A onward pass a descriptive caption.
                    DodajOpis("Data i czas sporządzenia JPK_VAT", 50);
                    DodajTekst("DataWytworzeniaJPK", "DataWytworzeniaJPK", 50);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajOpis("Nazwa systemu, z którego pochodzą dane", 50);
                    DodajTekst("NazwaSystemu", "NazwaSystemu", 50);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            // Section A has two rows, the tax office and the filing purpose. Both use the 6 + 44 +
            // 50 budget, so their value boxes start at the same offset of 50 units.
            PoczatekSekcji("A. MIEJSCE I CEL SKŁADANIA", "", "");
            {
                PoczatekWiersza();
                {
                    // A 6-unit indent followed by a 44-unit label and a 50-unit value adds up to
                    // 100. Most rows follow this budget, for example 6 + 50 + 22 + 22 = 100 and 6
                    // + 72 + 22 = 100.
                    DodajWypelnienie(6, "");
                    DodajOpis("Kod i nazwa urzędu skarbowego, do którego adresowany jest dokument", 44);
                    // Once an office code is present, it is shown with the office name looked up
                    // in the URZAD_SKARBOWY table, as "name (code)". With no code the field is
                    // printed directly, so a blank value never reaches the lookup.
                    if (DaneXML("KodUrzedu") != "")
                    {
                        // The lookup runs once per printout, and DaneXML("KodUrzedu") is read
                        // twice. If the code has no row in the table, the text still shows the
                        // code in brackets after whatever SimpleSelect returns for a miss.
                        DodajStalyTekst("KodUrzedu", $"{SimpleSelect("NAZWA", "URZAD_SKARBOWY", WhereEquals("KOD", DaneXML("KodUrzedu")))} ({DaneXML("KodUrzedu")})", 50);
                    }
                    else
                    {
                        // On this branch KodUrzedu is bound as an ordinary field through
                        // DodajTekst, not passed as a built string through DodajStalyTekst, so no
                        // lookup text or brackets are added around it.
                        DodajTekst("KodUrzedu", "KodUrzedu", 50);
                    }
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // The purpose label sits in the same 44-unit column as the office label above,
                    // so both values line up at offset 50.
                    DodajOpis("Cel złożenia formularza", 44);
                    // Maps the filing-purpose code to a label: 0 is undefined, 1 is the first
                    // filing, 2 is the first correction, and any higher value N is printed as
                    // correction number N-1. For example, "3" gives "3. Korekta (2)" and "5" gives
                    // "5. Korekta (4)".
                    var opcjaWydruku = ToLong(DaneXML("CelZlozenia")) switch
                    {
                        0 => "Niezdefiniowano",
                        1 => "1. Złożenie",
                        2 => "2. Korekta",
                        _ => (DaneXML("CelZlozenia") + ". Korekta (" + (ToLong(DaneXML("CelZlozenia")) - 1).ToString() + ")"),
                    };
                    // The value printed here is opcjaWydruku, the label built by the switch, not
                    // the raw CelZlozenia field. The first argument only names the box.
                    DodajStalyTekst("CelZlozenia", opcjaWydruku, 50);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            // Section B always prints NIP, e-mail and telephone. Between them it prints either the
            // three-row person block or the one-row full-name block, depending on PelnaNazwa.
            PoczatekSekcji("B. DANE PODATNIKA", "", "");
            {
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Identyfikator podatkowy NIP", 44);
                    // This is the same NIP field as in the opening row, now shown in the 6 + 44 +
                    // 50 layout of the lettered sections.
                    DodajTekst("NIP", "NIP", 50);
                }
                KoniecWiersza();
                // A blank full name selects the individual layout (surname, first name, birth
                // date), and a non-blank one selects the entity layout. Only one of the two blocks
                // is ever printed.
                if (DaneXML("PelnaNazwa") == "")
                {
                    // Each person row keeps the 6 + 44 + 50 budget, so the person and entity
                    // layouts put their values at the same offset, and the contact rows after them
                    // line up either way.
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        DodajOpis("Nazwisko", 44);
                        DodajTekst("Nazwisko", "Nazwisko", 50);
                    }
                    KoniecWiersza();
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        DodajOpis("Piersze imię", 44);
                        DodajTekst("ImiePierwsze", "ImiePierwsze", 50);
                    }
                    KoniecWiersza();
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        DodajOpis("Data urodzenia", 44);
                        DodajTekst("DataUrodzenia", "DataUrodzenia", 50);
                    }
                    KoniecWiersza();
                }
                else
                {
                    // A non-blank full name stands in for all three person rows. On this path
                    // Nazwisko, ImiePierwsze and DataUrodzenia are never read, even if the source
                    // holds values for them.
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        DodajOpis("Pełna nazwa", 44);
                        DodajTekst("PelnaNazwa", "PelnaNazwa", 50);
                    }
                    KoniecWiersza();
                }
                // The contact rows come after the if/else, so they print for individuals and for
                // entities alike.
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Adres poczty elektronicznej", 44);
                    DodajTekst("Email", "Email", 50);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Numer telefonu kontaktowego", 44);
                    DodajTekst("Telefon", "Telefon", 50);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            Przestrzen();
            // The declaration heading is fixed text here, unlike the earlier heading, whose first
            // argument is read from an XML attribute.
            Naglowek("VAT-7 (23)", "DEKLARACJA O PODATKU OD TOWARÓW I USŁUG");
            Przestrzen();
            // This row sits outside any section, between two spacing calls. It is the only row in
            // the declaration part that is not wrapped by PoczatekSekcji and KoniecSekcji.
            PoczatekWiersza();
            {
                // A 30-unit pad followed by two 20-unit fields puts the month and year boxes
                // toward the right side of the line.
                DodajWypelnienie(30, "");
                // Miesiac and Rok are read here as boxes 4 and 5. The same two fields are printed
                // again, without numbering, above each record list.
                DodajTekst("4. Miesiąc", "Miesiac", 20);
                DodajTekst("5. Rok", "Rok", 20);
            }
            KoniecWiersza();
            Przestrzen();
            // Section C lists the output-tax lines P_10 to P_26 in number order. Every row uses 6
            // + 50 + 22 + 22 = 100, so the first amount starts at unit 56 and the second at unit
            // 78.
            PoczatekSekcji("C. ROZLICZENIE PODATKU NALEŻNEGO", "", "");
            {
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", 50);
                    // A row with only a tax base fills the second amount cell with an empty
                    // DodajOpis. Every row in the section then has the same four cells, and a
                    // later paired row puts its tax under the same column.
                    DodajKwota("P_10", "P_10", 22);
                    DodajOpis("", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług poza terytorium kraju", 50);
                    DodajKwota("P_11", "P_11", 22);
                    DodajOpis("", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania z tytułu świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", 50);
                    DodajKwota("P_12", "P_12", 22);
                    DodajOpis("", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", 50);
                    DodajKwota("P_13", "P_13", 22);
                    DodajOpis("", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania z tytułu dostawy towarów, o której mowa w art. 129 ustawy", 50);
                    DodajKwota("P_14", "P_14", 22);
                    DodajOpis("", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
                    // From P_15 on, a row that carries both a base and a tax puts the base in the
                    // first 22-unit cell and the tax in the second. Here P_15 is the base and P_16
                    // the tax for the 5% rate.
                    DodajKwota("P_15", "P_15", 22);
                    DodajKwota("P_16", "P_16", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
                    DodajKwota("P_17", "P_17", 22);
                    DodajKwota("P_18", "P_18", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
                    // The 22%/23% pair follows the same base-then-tax order, with P_19 at offset
                    // 56 and P_20 at offset 78.
                    DodajKwota("P_19", "P_19", 22);
                    DodajKwota("P_20", "P_20", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania z tytułu wewnątrzwspólnotowej dostawy towarów", 50);
                    // P_21 and P_22 return to the base-only pattern with a blank second cell,
                    // because these lines carry no tax amount.
                    DodajKwota("P_21", "P_21", 22);
                    DodajOpis("", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania z tytułu eksportu towarów", 50);
                    DodajKwota("P_22", "P_22", 22);
                    DodajOpis("", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów", 50);
                    // P_23/P_24 and P_25/P_26 are again base-and-tax pairs sharing one row.
                    DodajKwota("P_23", "P_23", 22);
                    DodajKwota("P_24", "P_24", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu towarów rozliczanego zgodnie z art. 33a ustawy", 50);
                    DodajKwota("P_25", "P_25", 22);
                    DodajKwota("P_26", "P_26", 22);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            // This section has no title, so the rows from P_27 on continue section C visually
            // while starting a new layout block.
            PoczatekSekcji("", "", "");
            {
                // P_27 to P_32 keep the paired layout of section C. Only the section boundary
                // before them is new.
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
                    DodajKwota("P_27", "P_27", 22);
                    DodajKwota("P_28", "P_28", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
                    DodajKwota("P_29", "P_29", 22);
                    DodajKwota("P_30", "P_30", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podstawy opodatkowania i podatku należnego z tytułu dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50);
                    DodajKwota("P_31", "P_31", 22);
                    DodajKwota("P_32", "P_32", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // From P_33 on the description is 72 units wide, with one 22-unit amount.
                    // Since 6 + 72 = 78, this single amount starts exactly where the tax cell of
                    // the paired rows starts, so the column stays aligned.
                    DodajOpis("Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 72);
                    DodajKwota("P_33", "P_33", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 72);
                    DodajKwota("P_34", "P_34", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu określonego w P_24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 72);
                    DodajKwota("P_35", "P_35", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5ac ustawy", 72);
                    DodajKwota("P_36", "P_36", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku od niezwróconej kaucji pobranej za produkty w opakowaniach na napoje objęte systemem kaucyjnym, podlegająca wpłacie przez podmiot reprezentujący, o którym mowa w art. 17b ustawy", 72);
                    // The P_360 row sits between P_36 and the P_37/P_38 totals, so the totals row
                    // stays last in the section.
                    DodajKwota("P_360", "P_360", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // An empty description followed by two amount boxes prints the P_37/P_38
                    // totals under the columns of the rows above.
                    DodajOpis("", 50);
                    // With the 6 + 50 lead-in, P_37 starts at unit 56 and P_38 at unit 78, the
                    // same offsets as the base and tax cells of the paired rows above.
                    DodajKwota("P_37", "P_37", 22);
                    DodajKwota("P_38", "P_38", 22);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            // This is the only section whose second title argument is filled. It labels the first
            // subsection D.1, and the later subsections are started by UtworzPodsekcje rather than
            // by a new PoczatekSekcji.
            PoczatekSekcji("D. ROZLICZENIE PODATKU NALICZONEGO", "D.1. PRZENIESIENIA", "");
            {
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym z poprzedniej deklaracji", 72);
                    // D.1 holds a single row, P_39, in the 72 + 22 single-amount layout.
                    DodajKwota("P_39", "P_39", 22);
                }
                KoniecWiersza();
            }
            // UtworzPodsekcje starts the next subsection inside the open section D, so D.1 through
            // D.3 are all closed by the single KoniecSekcji that follows.
            UtworzPodsekcje("D.2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");
            {
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // D.2 returns to the paired layout: net value in the first 22-unit cell at
                    // offset 56, input tax in the second at offset 78.
                    DodajOpis("Wartość netto oraz wysokość podatku naliczonego z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 50);
                    DodajKwota("P_40", "P_40", 22);
                    DodajKwota("P_41", "P_41", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wartość netto oraz wysokość podatku naliczonego z tytułu nabycia pozostałych towarów i usług", 50);
                    DodajKwota("P_42", "P_42", 22);
                    DodajKwota("P_43", "P_43", 22);
                }
                KoniecWiersza();
            }
            UtworzPodsekcje("D.3. PODATEK NALICZONY - DO ODLICZENIA");
            {
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
                    // D.3 rows carry one amount each, at 72 + 22, so P_44 to P_48 all sit in the
                    // column at offset 78.
                    DodajKwota("P_44", "P_44", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia pozostałych towarów i usług", 72);
                    DodajKwota("P_45", "P_45", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72);
                    DodajKwota("P_46", "P_46", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72);
                    DodajKwota("P_47", "P_47", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // An empty description leaves the P_48 total aligned in the single amount
                    // column of D.3.
                    DodajOpis("", 72);
                    DodajKwota("P_48", "P_48", 22);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            // Section E holds the amounts and refund choices that settle the return. P_49 to P_54
            // are single amounts in the 72 + 22 layout.
            PoczatekSekcji("E. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU", "", "");
            {
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym pomniejszająca wysokość podatku należnego", 72);
                    // Both register-purchase amounts, P_49 here and P_52 below, use the same
                    // single-amount column, so they line up with the other totals in section E.
                    DodajKwota("P_49", "P_49", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku objęta zaniechaniem poboru", 72);
                    DodajKwota("P_50", "P_50", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość podatku podlegająca wpłacie do urzędu skarbowego", 72);
                    DodajKwota("P_51", "P_51", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym przysługująca do zwrotu w danym okresie rozliczeniowym lub powiększająca wysokość podatku naliczonego do przeniesienia na następny okres rozliczeniowy", 72);
                    DodajKwota("P_52", "P_52", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym", 72);
                    DodajKwota("P_53", "P_53", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym do zwrotu na rachunek wskazany przez podatnika", 72);
                    DodajKwota("P_54", "P_54", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // The three refund options share a line at widths 31 + 32 + 31, which with the
                    // 6-unit indent adds up to 100.
                    DodajTekst("P_540: Zwrot na rachunek rozliczeniowy podatnika w terminie 15 dni", "P_540", 31);
                    DodajTekst("P_55: Zwrot na rachunek VAT podatnika w terminie 25 dni", "P_55", 32);
                    DodajTekst("P_56: Zwrot na rachunek rozliczeniowy podatnika w terminie 25 dni (art. 87 ust. 6 ustawy)", "P_56", 31);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // With two options on the line, each gets 47 units, and 6 + 47 + 47 = 100.
                    DodajTekst("P_560: Zwrot na rachunek rozliczeniowy podatnika w terminie 40 dni", "P_560", 47);
                    DodajTekst("P_58: Zwrot na rachunek rozliczeniowy podatnika w terminie 180 dni", "P_58", 47);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Zaliczenie zwrotu podatku na poczet przyszłych zobowiązań podatkowych", 72);
                    // P_59 is printed with DodajTekst rather than DodajKwota, unlike the amounts
                    // around it, so its value goes through the text helper in the same 22-unit
                    // column.
                    DodajTekst("P_59", "P_59", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość zwrotu do zaliczenia na poczet przyszłych zobowiązań podatkowych", 72);
                    // The amount credited to future liabilities, P_60, follows the P_59 choice in
                    // the same column.
                    DodajKwota("P_60", "P_60", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Rodzaj przyszłego zobowiązania podatkowego", 72);
                    // DodajKwota is used for the future-liability kind, so whatever the kind field
                    // holds is printed with the amount helper.
                    DodajKwota("P_61", "P_61", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość nadwyżki podatku naliczonego nad należnym do przeniesienia na następny okres rozliczeniowy", 72);
                    // P_62, the excess carried to the next period, is the last row of section E.
                    DodajKwota("P_62", "P_62", 22);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            // Section F mixes marker boxes, each captioned with its field code and article, with
            // two correction amounts and one free-text box.
            PoczatekSekcji("F. INFORMACJE DODATKOWE", "", "");
            {
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w:", 50);
                    // The two marker boxes take the 22-unit cells used for amounts elsewhere, so
                    // with the 50-unit description the row still adds up to 6 + 50 + 22 + 22 =
                    // 100.
                    DodajTekst("P_63: art. 119 ustawy", "P_63", 22);
                    DodajTekst("P_64: art. 120 ust. 4 lub 5 ustawy", "P_64", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // The widths on this row add up to 6 + 25 + 25 + 22 + 22 = 100.
                    DodajTekst("P_65: art. 122 ustawy", "P_65", 25);
                    DodajTekst("P_66: art. 136 ustawy", "P_66", 25);
                    // P_660 and P_67 get only 22 units despite their long captions. The width is
                    // fixed here and does not depend on caption length.
                    DodajTekst("P_660: Podatnik ułatwiał w okresie rozliczeniowym dokonanie czynności, o których mowa w art. 109b ust. 4 ustawy", "P_660", 22);
                    DodajTekst("P_67: Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "P_67", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość korekty podstawy opodatkowania, o której mowa w art. 89a ust. 1 ustawy", 72);
                    // P_68 and P_69 are single amounts at 72 + 22, in the same column as the
                    // amounts of sections D and E.
                    DodajKwota("P_68", "P_68", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    DodajOpis("Wysokość korekty podatku należnego, o której mowa w art. 89a ust. 1 ustawy", 72);
                    DodajKwota("P_69", "P_69", 22);
                }
                KoniecWiersza();
                PoczatekWiersza();
                {
                    DodajWypelnienie(6, "");
                    // The widths here are 6 + 31 + 63 = 100.
                    DodajOpis("Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", 31);
                    // Narrowing the description to 31 units gives P_ORDZU a 63-unit box, the
                    // widest value box outside the record loops.
                    DodajTekst("P_ORDZU", "P_ORDZU", 63);
                }
                KoniecWiersza();
            }
            KoniecSekcji();
            // The sales-record part gets its own heading and a repeated month/year row before the
            // loop starts.
            Naglowek("JPK_V7M", "EWIDENJCA PODATKU NALEŻNEGO");
            // The month/year row repeats the 30 + 20 + 20 layout of the declaration, without the
            // 4. and 5. numbering.
            PoczatekWiersza();
            {
                DodajWypelnienie(30, "");
                DodajTekst("Miesiąc", "Miesiac", 20);
                DodajTekst("Rok", "Rok", 20);
            }
            KoniecWiersza();
            // The loop walks every sales record node in turn. Inside the loop, DaneXML reads the
            // fields of the current record, and the section title carries its ordinal number.
            while (Petla("SprzedazWiersz"))
            {
                // The section is opened and closed inside each pass, so every record gets its own
                // titled section. If there are no records, only the header and the month/year row
                // are printed.
                PoczatekSekcji("Lp. wiersza ewidencji - " + DaneXML("LpSprzedazy"), "", "");
                {
                    // The first record row splits 50 + 44 after the indent, giving the
                    // country-code box more width than the identification number.
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        DodajTekst("Kod kraju nadania numeru, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", 50);
                        DodajTekst("Numer, za pomocą którego nabywca, dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej(wyłącznie kod cyfrowo - literowy)", "NrKontrahenta", 44);
                    }
                    KoniecWiersza();
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        // The counterparty name gets all 94 units left after the indent, on its
                        // own row.
                        DodajTekst("Imię i nazwisko lub nazwa nabywcy, dostawcy lub usługodawcy", "NazwaKontrahenta", 94);
                    }
                    KoniecWiersza();
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        // The four document boxes use 25 + 25 + 22 + 22 = 94, the same split as
                        // the second marker row of section F.
                        DodajTekst("Numer dowodu", "DowodSprzedazy", 25);
                        DodajTekst("Data wystawienia dowodu", "DataWystawienia", 25);
                        DodajTekst("Data dokonania lub zakończenia dostawy towarów lub wykonania usługi lub data otrzymania zapłaty, o której mowa w art. 106b ust. 1 pkt 4 ustawy, o ile taka data jest określona i różni się od daty wystawienia dowodu, a w przypadku, o którym mowa w art. 106e ust. 1a ustawy, datę dokonania lub zakończenia dostawy towarów lub wykonania usługi, jeżeli taka data jest określona i różni się od daty wystawienia faktury. W przeciwnym przypadku - pole puste", "DataSprzedazy", 22);
                        DodajTekst("Oznaczenie dowodu sprzedaży", "TypDokumentu", 22);
                    }
                    KoniecWiersza();
                    // GTU markings are gathered into one space-separated string, each with a
                    // leading space. Trim and Replace then turn it into a comma list. For example,
                    // GTU_01 and GTU_06 give " GTU_01 GTU_06", which prints as "GTU_01, GTU_06".
                    string oznaczenieGTU = "";
                    // The marking strings are declared inside the loop body, so they start empty
                    // on each pass and hold only the current record's flags. The flags are tested
                    // in code order, so the printed list runs from GTU_01 to GTU_13 whatever order
                    // the source uses.
                    if (ToBool(DaneXML("GTU_01"))) { oznaczenieGTU += " GTU_01"; }
                    if (ToBool(DaneXML("GTU_02"))) { oznaczenieGTU += " GTU_02"; }
                    if (ToBool(DaneXML("GTU_03"))) { oznaczenieGTU += " GTU_03"; }
                    if (ToBool(DaneXML("GTU_04"))) { oznaczenieGTU += " GTU_04"; }
                    if (ToBool(DaneXML("GTU_05"))) { oznaczenieGTU += " GTU_05"; }
                    if (ToBool(DaneXML("GTU_06"))) { oznaczenieGTU += " GTU_06"; }
                    if (ToBool(DaneXML("GTU_07"))) { oznaczenieGTU += " GTU_07"; }
                    if (ToBool(DaneXML("GTU_08"))) { oznaczenieGTU += " GTU_08"; }
                    if (ToBool(DaneXML("GTU_09"))) { oznaczenieGTU += " GTU_09"; }
                    if (ToBool(DaneXML("GTU_10"))) { oznaczenieGTU += " GTU_10"; }
                    if (ToBool(DaneXML("GTU_11"))) { oznaczenieGTU += " GTU_11"; }
                    if (ToBool(DaneXML("GTU_12"))) { oznaczenieGTU += " GTU_12"; }
                    if (ToBool(DaneXML("GTU_13"))) { oznaczenieGTU += " GTU_13"; }
                    // The procedure markings are gathered the same way as the GTU markings. The
                    // marking names contain underscores, never spaces, so the only spaces turned
                    // into ", " are the separators added here. A row with no flags prints an empty
                    // value.
                    string oznaczeniewstoEE = "";
                    // The procedure flags print in the order tested here. For example, with TP and
                    // MR_T set the string becomes " TP MR_T", then "TP MR_T" after Trim, then "TP,
                    // MR_T" after Replace.
                    if (ToBool(DaneXML("WSTO_EE"))) { oznaczeniewstoEE += " WSTO_EE"; }
                    if (ToBool(DaneXML("IED"))) { oznaczeniewstoEE += " IED"; }
                    if (ToBool(DaneXML("TP"))) { oznaczeniewstoEE += " TP"; }
                    if (ToBool(DaneXML("TT_WNT"))) { oznaczeniewstoEE += " TT_WNT"; }
                    if (ToBool(DaneXML("TT_D"))) { oznaczeniewstoEE += " TT_D"; }
                    if (ToBool(DaneXML("MR_T"))) { oznaczeniewstoEE += " MR_T"; }
                    if (ToBool(DaneXML("MR_UZ"))) { oznaczeniewstoEE += " MR_UZ"; }
                    if (ToBool(DaneXML("I_42"))) { oznaczeniewstoEE += " I_42"; }
                    if (ToBool(DaneXML("I_63"))) { oznaczeniewstoEE += " I_63"; }
                    if (ToBool(DaneXML("B_SPV"))) { oznaczeniewstoEE += " B_SPV"; }
                    if (ToBool(DaneXML("B_SPV_DOSTAWA"))) { oznaczeniewstoEE += " B_SPV_DOSTAWA"; }
                    if (ToBool(DaneXML("B_MPV_PROWIZJA"))) { oznaczeniewstoEE += " B_MPV_PROWIZJA"; }
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        // If no GTU flag is set, the result is an empty fixed text, not a missing
                        // field.
                        DodajStalyTekst("Oznaczenie dotyczące dostawy i świadczenia usług", oznaczenieGTU.Trim().Replace(" ", ", "), 50);
                        // The two marking boxes take 50 + 44 after the indent, the same split as
                        // the identifier row at the top of the record.
                        DodajStalyTekst("Oznaczenie dotyczące procedur", oznaczeniewstoEE.Trim().Replace(" ", ", "), 44);
                    }
                    KoniecWiersza();
                    // The correction marker row appears only when the flag converts to true, and
                    // it then prints a constant "X".
                    if (ToBool(DaneXML("KorektaPodstawyOpodt")))
                    {
                        // The marker row uses 72 + 22, so the X lands in the same single-amount
                        // column as the declaration totals.
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Korekta podstawy opodatkowania oraz podatku należnego, o której mowa w art. 89a ust. 1 i 4 ustawy", 72);
                            DodajStalyTekst("KorektaPodstawyOpodt", "X", 22);
                        }
                        KoniecWiersza();
                    }
                    // The payment-deadline and payment-date rows are printed only when the source
                    // field is non-empty, so a plain sale without a correction carries no blank
                    // date lines.
                    if (DaneXML("TerminPlatnosci") != "")
                    {
                        // Both date rows use 72 + 22, matching the marker row above, so the dates
                        // print in the same column as the X.
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Data upływu terminu płatności w przypadku korekt dokonanych zgodnie z art. 89a ust. 1 ustawy", 72);
                            DodajTekst("TerminPlatnosci", "TerminPlatnosci", 22);
                        }
                        KoniecWiersza();
                    }
                    // DataZaplaty is tested independently of TerminPlatnosci, so a record can show
                    // either date, both or neither.
                    if (DaneXML("DataZaplaty") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Data uregulowania lub zbycia należności w przypadku korekty dokonanej zgodnie z art. 89a ust. 4 ustawy", 72);
                            DodajTekst("DataZaplaty", "DataZaplaty", 22);
                        }
                        KoniecWiersza();
                    }
                    // Each record amount row is printed only when its field is non-empty. A field
                    // holding "0" still prints, and an absent or empty one is left out, which
                    // keeps each record down to the boxes it actually uses.
                    if (DaneXML("K_10") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", 50);
                            // A single-base row keeps a blank 22-unit cell after the amount,
                            // giving the record rows the same four-cell shape as section C.
                            DodajKwota("K_10", "K_10", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_11") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług poza terytorium kraju", 50);
                            DodajKwota("K_11", "K_11", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_12") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca ze świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", 50);
                            DodajKwota("K_12", "K_12", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_13") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", 50);
                            DodajKwota("K_13", "K_13", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_14") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów, o której mowa w art. 129 ustawy", 50);
                            DodajKwota("K_14", "K_14", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    // Paired base and tax boxes share one row, and that row is printed when either
                    // of the two is present. The other box then prints as its empty value.
                    if ((DaneXML("K_15") != "") || (DaneXML("K_16") != ""))
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
                            // K_15 goes in the base cell at offset 56 and K_16 in the tax cell at
                            // offset 78, as in the P_15/P_16 row of the declaration.
                            DodajKwota("K_15", "K_15", 22);
                            DodajKwota("K_16", "K_16", 22);
                        }
                        KoniecWiersza();
                    }
                    if ((DaneXML("K_17") != "") || (DaneXML("K_18") != ""))
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
                            DodajKwota("K_17", "K_17", 22);
                            DodajKwota("K_18", "K_18", 22);
                        }
                        KoniecWiersza();
                    }
                    if ((DaneXML("K_19") != "") || (DaneXML("K_20") != ""))
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania i podatku należnego wynikająca z dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, z uwzględnieniem korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", 50);
                            DodajKwota("K_19", "K_19", 22);
                            DodajKwota("K_20", "K_20", 22);
                        }
                        KoniecWiersza();
                    }
                    // From K_21 on, each box is tested and printed on its own row with a blank
                    // second cell, even where a base and its tax are adjacent fields, such as K_23
                    // and K_24. Only K_15 to K_20 are paired on one row.
                    if (DaneXML("K_21") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowej dostawy towarów, o której mowa w art. 13 ust. 1 i 3 ustawy", 50);
                            DodajKwota("K_21", "K_21", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_22") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z eksportu towarów", 50);
                            DodajKwota("K_22", "K_22", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_23") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z wewnątrzwspólnotowego nabycia towarów", 50);
                            DodajKwota("K_23", "K_23", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    // K_24 is tested on its own, so a record with K_23 but no K_24 prints only the
                    // base row, and the reverse prints only the tax row.
                    if (DaneXML("K_24") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego wynikająca z wewnątrzwspólnotowego nabycia towarów", 50);
                            DodajKwota("K_24", "K_24", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_25") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", 50);
                            DodajKwota("K_25", "K_25", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_26") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego wynikająca z importu towarów rozliczanego zgodnie z art. 33a ustawy, potwierdzona zgłoszeniem celnym lub deklaracją importową, o której mowa w art. 33b ustawy", 50);
                            DodajKwota("K_26", "K_26", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_27") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
                            DodajKwota("K_27", "K_27", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_28") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego wynikająca z importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
                            DodajKwota("K_28", "K_28", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_29") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
                            DodajKwota("K_29", "K_29", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_30") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego wynikająca z importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
                            DodajKwota("K_30", "K_30", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_31") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podstawy opodatkowania wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50);
                            DodajKwota("K_31", "K_31", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_32") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego wynikająca z dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", 50);
                            DodajKwota("K_32", "K_32", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    // K_33 to K_36 and K_360 follow the same test-then-print pattern as the rows
                    // above, each on its own row in the base cell with a blank tax cell.
                    if (DaneXML("K_33") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 50);
                            DodajKwota("K_33", "K_33", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_34") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 50);
                            DodajKwota("K_34", "K_34", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_35") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 50);
                            DodajKwota("K_35", "K_35", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_36") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku należnego od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 5a i 5ac ustawy", 50);
                            DodajKwota("K_36", "K_36", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_360") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku od niezwróconej kaucji pobranej za produkty w opakowaniach na napoje objęte systemem kaucyjnym, podlegająca wpłacie przez podmiot reprezentujący, o którym mowa w art. 17b ustawy", 50);
                            DodajKwota("K_360", "K_360", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                    // The margin sale value is the last optional row of a sales record and uses
                    // the same four-cell layout as the K rows before it.
                    if (DaneXML("SprzedazVAT_Marza") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wartość sprzedaży brutto dostawy towarów i świadczenia usług opodatkowanych na zasadach marży zgodnie z art. 119 i art. 120 ustawy", 50);
                            DodajKwota("SprzedazVAT_Marza", "SprzedazVAT_Marza", 22);
                            DodajOpis("", 22);
                        }
                        KoniecWiersza();
                    }
                }
                // This close pairs with the PoczatekSekcji at the top of the same pass. The body
                // has no early exit, so every pass that opens a section also reaches this call
                // before Petla moves to the next record.
                KoniecSekcji();
            }
            // The purchase-record part repeats the same heading pattern after all sales sections
            // have been closed.
            Naglowek("JPK_V7M", "EWIDENJCA PODATKU NALICZONEGO");
            // The purchase part uses the same month/year row as the sales part, read from the same
            // Miesiac and Rok fields.
            PoczatekWiersza();
            {
                DodajWypelnienie(30, "");
                DodajTekst("Miesiąc", "Miesiac", 20);
                DodajTekst("Rok", "Rok", 20);
            }
            KoniecWiersza();
            // This loop walks the purchase records, using the same per-record section pattern as
            // the sales loop.
            while (Petla("ZakupWiersz"))
            {
                // Purchase sections take their title number from LpZakupu, read the same way as
                // LpSprzedazy in the sales loop.
                PoczatekSekcji("Lp. wiersza ewidencji - " + DaneXML("LpZakupu"), "", "");
                {
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        // The country code and supplier number split the row evenly, 47 + 47,
                        // where the sales side splits 50 + 44.
                        DodajTekst("Kod kraju nadania numeru, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", 47);
                        DodajTekst("Numer, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej (wyłącznie kod cyfrowo-literowy)", "NrDostawcy", 47);
                    }
                    KoniecWiersza();
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        // As on the sales side, the supplier name takes the full 94 units after
                        // the indent.
                        DodajTekst("Imię i nazwisko lub nazwa dostawcy lub usługodawcy", "NazwaDostawcy", 94);
                    }
                    KoniecWiersza();
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        // The document boxes split 34 + 20 + 20 + 20 = 94, giving the purchase
                        // document number the widest box on the row.
                        DodajTekst("Numer dowodu zakupu", "DowodZakupu", 34);
                        DodajTekst("Data wystawienia dowodu zakupu", "DataZakupu", 20);
                        DodajTekst("Data otrzymania dowodu zakupu", "DataWplywu", 20);
                        // An empty field name is passed here, so this purchase-document marking
                        // box is printed without a value from the record.
                        DodajTekst("Oznaczenie dowodu zakupu", "", 20);
                    }
                    KoniecWiersza();
                    PoczatekWiersza();
                    {
                        DodajWypelnienie(6, "");
                        // These two markings are passed the constant "X tak" as their field name
                        // rather than a record field name.
                        DodajTekst("Transakcja objęta obowiązkiem stosowania mechanizmu podzielonej płatności", "X tak", 47);
                        DodajTekst("Oznaczenie dotyczące podatku naliczonego z tytułu importu towarów, w tym importu towarów rozliczanego zgodnie z art. 33a ustawy", "X tak", 47);
                    }
                    KoniecWiersza();
                    // Purchase amounts K_40 to K_47 each stand alone at 72 + 22, with no pairing
                    // of net value and tax. Each row prints only when its own field is non-empty,
                    // by the same rule as the sales rows.
                    if (DaneXML("K_40") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wartość netto wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
                            DodajKwota("K_40", "K_40", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_41") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
                            // K_41 is tested separately from K_40, so a net value can print
                            // without its input tax row and the other way round.
                            DodajKwota("K_41", "K_41", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_42") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wartość netto wynikająca z nabycia pozostałych towarów i usług", 72);
                            DodajKwota("K_42", "K_42", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_43") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia pozostałych towarów i usług", 72);
                            DodajKwota("K_43", "K_43", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_44") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", 72);
                            // The correction amounts K_44 to K_47 use the same single-amount
                            // column as the acquisition amounts above them.
                            DodajKwota("K_44", "K_44", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_45") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia pozostałych towarów i usług", 72);
                            DodajKwota("K_45", "K_45", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_46") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72);
                            DodajKwota("K_46", "K_46", 22);
                        }
                        KoniecWiersza();
                    }
                    if (DaneXML("K_47") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72);
                            DodajKwota("K_47", "K_47", 22);
                        }
                        KoniecWiersza();
                    }
                    // The margin purchase value closes the purchase record, like the margin sale
                    // row at the end of a sales record.
                    if (DaneXML("ZakupVAT_Marza") != "")
                    {
                        PoczatekWiersza();
                        {
                            DodajWypelnienie(6, "");
                            DodajOpis("Wartość nabycia towarów i usług nabytych od innych podatników dla bezpośredniej korzyści turysty albo wartość nabycia towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków związanych ze sprzedażą opodatkowaną na zasadach marży zgodnie z art. 120 ustawy", 72);
                            DodajKwota("ZakupVAT_Marza", "ZakupVAT_Marza", 22);
                        }
                        KoniecWiersza();
                    }
                }
                // This close pairs with the PoczatekSekcji at the top of the purchase pass, as in
                // the sales loop.
                KoniecSekcji();
            }
            // The footnotes are added last, after both record loops have finished.
            AddFootnotesTitle("Pouczenia");
            // The footnote text is fixed and reads no field, so it is the same on every printout
            // of this form.
            AddFootnote("W przypadku niewpłacenia w obowiązującym terminie podatku podlegającego wpłacie do urzędu skarbowego lub wpłacenia go w niepełnej wysokości niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego zgodnie z przepisami o postępowaniu egzekucyjnym w administracji. Niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego również na członka grupy VAT.");
        }
    }
}
