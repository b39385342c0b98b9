/*
 * Lays out the printed VAT-7 return form as one top-down run of calls inherited from
 * WydrukFormularza. The constructor only hands the PrintManager and the DataRow collection to the
 * base class. Wydruk then emits the header boxes, the title, the legal notes, sections A to F and
 * the closing footnotes, in that order. Each section is bracketed by PoczatekSekcji and
 * KoniecSekcji, and each row by PoczatekWiersza and KoniecWiersza, so every Dodaj call lands in
 * the row opened just before it. Amount boxes name their data by a P_ key whose number matches the
 * printed box number, for example box 10 reads P_10.
 */
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Declares no fields of its own, so the printed form depends only on the sequence of
    /// base-class calls made in Wydruk and on the rows handed to the constructor.
    /// </summary>
    public class WydrukVAT7_20 : WydrukFormularza
    {
        /// <summary>
        /// Adds nothing beyond the base constructor. The print manager and the data rows are passed
        /// through unchanged for the base class to use.
        /// </summary>
        public WydrukVAT7_20(PrintManager printManager, Collection<DataRow> dataRows)
               : base(printManager, dataRows) { }

        /// <summary>
        /// The form is built strictly in call order, so moving a block of calls moves it on the
        /// page. The trailing numbers in each row add up to 100 in every row except the month/year
        /// row, for example 6 + 50 + 22 + 22 or 6 + 72 + 22. A box added to a row therefore has to
        /// take its number from a neighbour, or the columns stop lining up with the other rows.
        /// </summary>
        protected override void Wydruk()
        {
            // The header section passes empty strings for all three titles, so it carries boxes 1
            // to 3 without a section heading. Its row splits as 30 + 50 + 20.
            PoczatekSekcji("", "", "");
            PoczatekWiersza();
            // The NIP box reads the NIP tag of the return's XML. The other boxes in this row pass a
            // column name prefixed with "!".
            DodajTekst("1. Identyfikator podatkowy NIP podatnika", "NIP", 30);
            DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 50);
            DodajTylkoOdczyt("3. Status", "!STATUS", 20);
            KoniecWiersza();
            KoniecSekcji();

            Przestrzen();

            // Prints the form symbol and the full form name between the identification boxes and
            // the month/year row.
            Naglowek("VAT-7", "DEKLARACJA DLA PODATKU OD TOWARÓW I USŁUG");
            Przestrzen();
            PoczatekWiersza();
            // The 30 of padding matches the width of the NIP box above, so box 4 starts directly
            // under box 2. This row sums to only 70, leaving the rest of it empty.
            DodajWypelnienie(30);
            DodajTekst("4. Miesiąc", "Miesiac", 20);
            DodajTekst("5. Rok", "Rok", 20);
            KoniecWiersza();

            Przestrzen();

            // The two explanation entries must sit between PoczatekWyjasnien and KoniecWyjasnien.
            // The first argument is the bold caption and the second is the verbatim legal text.
            PoczatekWyjasnien();
            DodajWyjasnienia("Podstawa prawna:", @"Art. 99 ust. 2 lub 3 ustawy z dnia 11 marca 2004 r. o podatku od towarów i usług (Dz. U. z 2018 r. poz. 2174, z późn. zm.), zwanej dalej „ustawą”.");
            DodajWyjasnienia("Składający:", @"Mali podatnicy, o których mowa w art. 2 pkt 25 ustawy, obowiązani do składania deklaracji za okresy kwartalne zgodnie z art. 99 ust. 2 lub 3 ustawy.");
            KoniecWyjasnien();

            // Section A follows a fixed row pattern: a 6-wide indent, a 50-wide description, then
            // two 22-wide amount slots. Where the form has only one amount, the second slot is
            // left blank.
            PoczatekSekcji("A. ROZLICZENIE PODATKU NALEŻNEGO", "", "");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("1. Dostawa towarów oraz świadczenie usług na terytorium kraju, zwolnione od podatku", 50);
            DodajKwota("10.", "P_10", 22);
            // The blank 22-wide description keeps the second amount column occupied, so this row
            // still totals 100 and the next row's boxes stay aligned.
            DodajOpis("", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("2. Dostawa towarów oraz świadczenie usług poza terytorium kraju", 50);
            DodajKwota("11.", "P_11", 22);
            DodajOpis("", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("2a. w tym świadczenie usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", 50);
            DodajKwota("12.", "P_12", 22);
            DodajOpis("", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("3. Dostawa towarów oraz świadczenie usług, na terytorium kraju, opodatkowane stawką 0%", 50);
            DodajKwota("13.", "P_13", 22);
            DodajOpis("", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("3a. w tym dostawa towarów, o której mowa w art. 129 ustawy", 50);
            DodajKwota("14.", "P_14", 22);
            DodajOpis("", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("4. Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 5%", 50);
            DodajKwota("15.", "P_15", 22);
            // Rows like this one fill both amount slots, so boxes 15 and 16 sit side by side in
            // the left and right columns.
            DodajKwota("16.", "P_16", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("5. Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 7% albo 8%", 50);
            DodajKwota("17.", "P_17", 22);
            DodajKwota("18.", "P_18", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("6. Dostawa towarów oraz świadczenie usług, na terytorium kraju, opodatkowane stawką 22% albo 23%", 50);
            DodajKwota("19.", "P_19", 22);
            DodajKwota("20.", "P_20", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("7. Wewnątrzwspólnotowa dostawa towarów", 50);
            DodajKwota("21.", "P_21", 22);
            DodajOpis("", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("8. Eksport towarów", 50);
            DodajKwota("22.", "P_22", 22);
            // Leaves the second slot blank with DodajWypelnienie(22) instead of an empty
            // DodajOpis. The width is the same, so the alignment is unchanged.
            DodajWypelnienie(22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("9. Wewnątrzwspólnotowe nabycie towarów", 50);
            DodajKwota("23.", "P_23", 22);
            DodajKwota("24.", "P_24", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("10. Import towarów podlegający rozliczeniu zgodnie z art. 33a ustawy", 50);
            DodajKwota("25.", "P_25", 22);
            DodajKwota("26.", "P_26", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("11. Import usług z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
            DodajKwota("27.", "P_27", 22);
            DodajKwota("28.", "P_28", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("12. Import usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", 50);
            DodajKwota("29.", "P_29", 22);
            DodajKwota("30.", "P_30", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("13. Dostawa towarów oraz świadczenie usług, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 lub 8 ustawy (wypełnia dostawca)", 50);
            DodajKwota("31.", "P_31", 22);
            DodajOpis("", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("14. Dostawa towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy (wypełnia nabywca)", 50);
            DodajKwota("32.", "P_32", 22);
            DodajKwota("33.", "P_33", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("15. Dostawa towarów oraz świadczenie usług, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 lub 8 ustawy (wypełnia nabywca)", 50);
            DodajKwota("34.", "P_34", 22);
            DodajKwota("35.", "P_35", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            // 72 is 50 + 22, so the single amount starts at 6 + 72 = 78. That is the same offset
            // as the right-hand amount column in two-amount rows, which starts at 6 + 50 + 22 =
            // 78.
            DodajOpis("16. Kwota podatku należnego od towarów i usług objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 72);
            DodajKwota("36.", "P_36", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("17. Zwrot odliczonej lub zwróconej kwoty wydatkowanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 72);
            DodajKwota("37.", "P_37", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("18. Kwota podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazanego w poz. 24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 72);
            DodajKwota("38.", "P_38", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("19. Kwota podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5b ustawy", 72);
            DodajKwota("39.", "P_39", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            // The Razem row reuses the two-column layout, so box 40 sits under the left amounts
            // and box 41 under the right amounts of the rows above.
            DodajOpis("Razem", 50);
            DodajKwota("40.", "P_40", 22);
            DodajKwota("41.", "P_41", 22);
            KoniecWiersza();

            KoniecSekcji();

            // This section passes a second title string as well. UtworzPodsekcje at C2 and C3 then
            // opens further subsections inside the same section, which stays open until
            // KoniecSekcji after box 51.
            PoczatekSekcji("B. ROZLICZENIE PODATKU NALICZONEGO", "B1. PRZENIESIENIA", "");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota nadwyżki z poprzedniej deklaracji", 72);
            DodajKwota("42.", "P_42", 22);
            KoniecWiersza();

            // Starts a new subsection without closing the section, so the following rows stay
            // inside it.
            UtworzPodsekcje("C2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Nabycie towarów i usług zaliczanych u podatnika do środków trwałych", 50);
            DodajKwota("43.", "P_43", 22);
            DodajKwota("44.", "P_44", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Nabycie towarów i usług pozostałych", 50);
            DodajKwota("45.", "P_45", 22);
            DodajKwota("46.", "P_46", 22);
            KoniecWiersza();

            UtworzPodsekcje("C3. PODATEK NALICZONY - DO ODLICZENIA");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego od nabycia środków trwałych", 72);
            DodajKwota("47.", "P_47", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego od pozostałych nabyć", 72);
            DodajKwota("48.", "P_48", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72);
            DodajKwota("49.", "P_49", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72);
            DodajKwota("50.", "P_50", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Razem kwota podatku naliczonego do odliczenia", 72);
            DodajKwota("51.", "P_51", 22);
            KoniecWiersza();
            KoniecSekcji();

            // Boxes 52 to 62 mostly use the single-amount layout, 6 + 72 + 22, which places each
            // amount in the right-hand column.
            PoczatekSekcji("C. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU", "", "");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota wydatkowana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym", 72);
            DodajKwota("52.", "P_52", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota podatku objęta zaniechaniem poboru", 72);
            DodajKwota("53.", "P_53", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota podatku podlegającego wpłacie do urzędu skarbowego", 72);
            DodajKwota("54.", "P_54", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota wydatkowana na zakup kas rejestrujących, przysługująca do zwrotu w danym okresie rozliczeniowym", 72);
            DodajKwota("55.", "P_55", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Nadwyżka podatku naliczonego nad należnym", 72);
            DodajKwota("56.", "P_56", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota do zwrotu na rachunek wskazany przez podatnika", 72);
            DodajKwota("57.", "P_57", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("w tym kwota do zwrotu", 50);
            // The label carries text after the box number, but the widths stay at 22, so the two
            // amounts still line up with the other two-column rows.
            DodajKwota("58. na rachunek VAT", "P_58", 22);
            DodajKwota("59. w terminie 25 dni (art. 87 ust. 6 ustawy)", "P_59", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            // The empty 50-wide description reserves the description column, so boxes 60 and 61
            // fall directly under boxes 58 and 59.
            DodajOpis("", 50);
            DodajKwota("60. w terminie 60 dni", "P_60", 22);
            DodajKwota("61. w terminie 180 dni", "P_61", 22);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota do przeniesienia na następny okres rozliczeniowy", 72);
            DodajKwota("62.", "P_62", 22);
            KoniecWiersza();

            KoniecSekcji();

            // Section D rows still sum to 100: 6 + 50 + 4 × 11 here, 6 + 50 + 44 in the next row
            // and 6 + 94 in the one after.
            PoczatekSekcji("D. INFORMACJE DODATKOWE", "", "");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w (zaznaczyć właściwe kwadraty):", 50);
            // Unlike the DodajTekst calls in the header, the second argument in these rows is an
            // option string starting with "X", not a field name like NIP or a P_ key.
            DodajTekst("63.", "X art. 119 ustawy", 11);
            DodajTekst("64.", "X art. 120 ust. 4 lub 5 ustawy", 11);
            DodajTekst("65.", "X art. 122 ustawy", 11);
            DodajTekst("66.", "X art. 136 ustawy", 11);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            // Here the box number and question go in the first argument and the option string in
            // the second. The two boxes share the row as 50 + 44 after the indent.
            DodajTekst("67. Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "X 1. tak", 50);
            DodajTekst("68. Podatnik wnioskuje o zwrot podatku na rachunek VAT (wykazany w poz. 58)", "X 1. tak", 44);
            KoniecWiersza();

            PoczatekWiersza();
            DodajWypelnienie(6);
            // Box 69 is the only box in its row, so it takes the full 94 after the indent.
            DodajTekst("69. Podatnik wystawił w okresie rozliczeniowym fakturę, o której mowa w art. 106e ust. 1 pkt 18a ustawy", "X 1. tak", 94);
            KoniecWiersza();

            KoniecSekcji();

            // The title ends in "\r\n", and the single row is opened and closed with nothing
            // added, so only the heading of section E is printed.
            PoczatekSekcji("E. INFORMACJA O ZAŁĄCZNIKU\r\n", "", "");
            PoczatekWiersza();
            KoniecWiersza();

            KoniecSekcji();

            PoczatekSekcji("F. DANE KONTAKTOWE PODATNIKA LUB OSOBY REPREZENTUJĄCEJ PODATNIKA", "", "");
            PoczatekWiersza();
            DodajWypelnienie(6);
            // Boxes 73 to 75 are also added through DodajKwota with P_ keys. Their widths, 32 + 31
            // + 31, plus the 6 indent make 100.
            DodajKwota("73. Adres e-mail", "P_73", 32);
            DodajKwota("74. Telefon kontaktowy", "P_74", 31);
            DodajKwota("75. Data wypełnienia", "P_75", 31);
            KoniecWiersza();
            KoniecSekcji();

            // The numbered note is added before AddFootnotesTitle and the instruction text after
            // it, so the note comes first and the "Pouczenia" title sits between the two entries
            // in the order they are added.
            AddFootnote("1) Zgodnie z art. 81 ustawy z dnia 29 sierpnia 1997 r. - Ordynacja podatkowa (Dz. U. z 2019 r. poz. 900, z późn. zm.).");
            AddFootnotesTitle("Pouczenia");
            // The three literals are joined into one footnote, with "\r\n \r\n " between the
            // enforcement sentence and the liability sentence to set them apart as separate
            // paragraphs inside the same entry.
            AddFootnote("W przypadku niewpłacenia w obowiązującym terminie kwoty z poz. 54 lub wpłacenia jej w niepełnej wysokości, niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego" +
                        " zgodnie z art. 3a § 1 pkt 1 ustawy z dnia 17 czerwca 1966 r. o postępowaniu egzekucyjnym w administracji (Dz. U. z 2019 r. poz. 1438, z późn. zm.)." +
                        "\r\n \r\n " +
                        "Za podanie nieprawdy lub zatajenie prawdy i przez to narażenie podatku na uszczuplenie grozi odpowiedzialność przewidziana w Kodeksie karnym skarbowym.");
        }
    }
}
