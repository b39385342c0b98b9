/*
 * Lays out the printed VAT-7 tax declaration through one fixed sequence of calls to layout helpers
 * inherited from WydrukFormularza, made inside the Wydruk override. The constructor hands the
 * PrintManager and data rows to the base class unchanged, so any reading of data happens there.
 * Calls nest: every PoczatekSekcji is closed by a KoniecSekcji, and every PoczatekWiersza by a
 * KoniecWiersza, with cells added only between a row's start and end. Every DodajKwota call pairs
 * a printed box number, such as "10.", with a key built from the same number, such as "P_10".
 * Sections run in form order from A to F, and the footnotes come last.
 */
using System.Collections.ObjectModel;
using System.Data;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Declares no fields and no other members besides the constructor and the Wydruk override, so
    /// the base class supplies all layout state.
    /// </summary>
    public class WydrukVAT_7_20 : WydrukFormularza
    {
        /// <summary>
        /// Passes both arguments straight to the base constructor with no checks of its own, so
        /// handling of a null manager or an empty row collection is left to WydrukFormularza.
        /// </summary>
        public WydrukVAT_7_20(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Builds the whole form in a single pass. The printout follows the call order, so moving a
        /// block moves it on paper. A cell placed outside its row's start/end pair breaks the
        /// pairing that the rest of the method keeps throughout.
        /// </summary>
        protected override void Wydruk()
        {
            // The identification header is a section with three empty title strings. Its only row
            // adds up to 30 + 50 + 20 = 100 width units.
            PoczatekSekcji("", "", "");
            PoczatekWiersza();
            DodajTekst("1. Identyfikator podatkowy NIP podatnika", "NIP", 30);
            // The two read-only cells use keys starting with "!", unlike the plain "NIP" key of
            // the editable cell before them.
            DodajTylkoOdczyt("2. Nr dokumentu", "!REFERENCE_NUMBER", 50);
            DodajTylkoOdczyt("3. Status", "!STATUS", 20);
            KoniecWiersza();
            KoniecSekcji();

            Przestrzen();
            // The form heading sits between two Przestrzen calls, which separate it from the
            // header above and the period row below.
            Naglowek("VAT-7", "DEKLARACJA DLA PODATKU OD TOWARÓW I USŁUG");
            Przestrzen();

            // This row is opened outside any section. The 30-unit filler shifts month and year to
            // the right, giving 30 + 20 + 20 = 70 units.
            PoczatekWiersza();
            DodajWypelnienie(30);
            DodajTekst("4. Miesiąc", "Miesiac", 20);
            DodajTekst("5. Rok", "Rok", 20);
            KoniecWiersza();
            Przestrzen();

            // The explanation block pairs a bold-style caption with its text for each
            // DodajWyjasnienia call. The block stays open until KoniecWyjasnien.
            PoczatekWyjasnien();
            DodajWyjasnienia("Podstawa prawna:", "Art. 99 ust. 2 lub 3 ustawy z dnia 11 marca 2004 r. o podatku od towarów i usług (Dz. U. z 2018 r. poz. 2174, z późn. zm.), zwanej dalej „ustawą”.");
            DodajWyjasnienia("Składający:", "Mali podatnicy, o których mowa w art. 2 pkt 25 ustawy, obowiązani do składania deklaracji za okresy kwartalne zgodnie z art. 99 ust. 2 lub 3 ustawy.");
            KoniecWyjasnien();

            // Each row in section A starts with a 6-unit indent. Rows with one amount add an empty
            // 22-unit description after it, filling the slot where two-amount rows, such as 15/16,
            // place their second box.
            PoczatekSekcji("A. ROZLICZENIE PODATKU NALEŻNEGO");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("1. Dostawa towarów oraz świadczenie usług na terytorium kraju, zwolnione od podatku");
            DodajKwota("10.", "P_10");
            DodajOpis("", 22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("2. Dostawa towarów oraz świadczenie usług poza terytorium kraju");
            DodajKwota("11.", "P_11");
            DodajOpis("", 22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("2a. w tym świadczenie usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy");
            DodajKwota("12.", "P_12");
            DodajOpis("", 22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("3. Dostawa towarów oraz świadczenie usług, na terytorium kraju, opodatkowane stawką 0%");
            DodajKwota("13.", "P_13");
            DodajOpis("", 22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("3a. w tym dostawa towarów, o której mowa w art. 129 ustawy");
            DodajKwota("14.", "P_14");
            DodajOpis("", 22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            // This is the first row with two boxes: 15 is paired with P_15 and 16 with P_16. No
            // trailing filler is added because the second box takes that slot.
            DodajOpis("4. Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 5%");
            DodajKwota("15.", "P_15");
            DodajKwota("16.", "P_16");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("5. Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 7% albo 8%");
            DodajKwota("17.", "P_17");
            DodajKwota("18.", "P_18");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("6. Dostawa towarów oraz świadczenie usług, na terytorium kraju, opodatkowane stawką 22% albo 23%");
            DodajKwota("19.", "P_19");
            DodajKwota("20.", "P_20");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("7. Wewnątrzwspólnotowa dostawa towarów");
            DodajKwota("21.", "P_21");
            DodajOpis("", 22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("8. Eksport towarów");
            DodajKwota("22.", "P_22");
            // This row fills the same 22-unit slot with DodajWypelnienie instead of the empty
            // DodajOpis used by boxes 10 to 14, 21 and 31.
            DodajWypelnienie(22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("9. Wewnątrzwspólnotowe nabycie towarów");
            DodajKwota("23.", "P_23");
            DodajKwota("24.", "P_24");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("10. Import towarów podlegający rozliczeniu zgodnie z art. 33a ustawy");
            DodajKwota("25.", "P_25");
            DodajKwota("26.", "P_26");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("11. Import usług z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy");
            DodajKwota("27.", "P_27");
            DodajKwota("28.", "P_28");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("12. Import usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy");
            DodajKwota("29.", "P_29");
            DodajKwota("30.", "P_30");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("13. Dostawa towarów oraz świadczenie usług, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 lub 8 ustawy (wypełnia dostawca)");
            DodajKwota("31.", "P_31");
            DodajOpis("", 22);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("14. Dostawa towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy (wypełnia nabywca)");
            DodajKwota("32.", "P_32");
            DodajKwota("33.", "P_33");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("15. Dostawa towarów oraz świadczenie usług, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 lub 8 ustawy (wypełnia nabywca)");
            DodajKwota("34.", "P_34");
            DodajKwota("35.", "P_35");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            // From box 36 to 39, the description is given width 72 and no filler follows the
            // single amount. Here the wide description, not a trailing cell, takes up the extra
            // space.
            DodajOpis("16. Kwota podatku należnego od towarów i usług objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", 72);
            DodajKwota("36.", "P_36");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("17. Zwrot odliczonej lub zwróconej kwoty wydatkowanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", 72);
            DodajKwota("37.", "P_37");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("18. Kwota podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazanego w poz. 24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", 72);
            DodajKwota("38.", "P_38");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("19. Kwota podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5b ustawy", 72);
            DodajKwota("39.", "P_39");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            // The totals row for section A carries two boxes, 40 and 41. Its short label uses the
            // default description width, like the other two-amount rows.
            DodajOpis("Razem");
            DodajKwota("40.", "P_40");
            DodajKwota("41.", "P_41");
            KoniecWiersza();
            KoniecSekcji();

            // Section B is opened with a subtitle. The two UtworzPodsekcje calls below add further
            // headings inside the same section, and the single KoniecSekcji after box 51 is the
            // only close for all of them.
            PoczatekSekcji("B. ROZLICZENIE PODATKU NALICZONEGO", "B1. PRZENIESIENIA");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota nadwyżki z poprzedniej deklaracji", 72);
            DodajKwota("42.", "P_42");
            KoniecWiersza();
            UtworzPodsekcje("C2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Nabycie towarów i usług zaliczanych u podatnika do środków trwałych");
            DodajKwota("43.", "P_43");
            DodajKwota("44.", "P_44");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Nabycie towarów i usług pozostałych");
            DodajKwota("45.", "P_45");
            DodajKwota("46.", "P_46");
            KoniecWiersza();
            // Boxes 47 and 48 each print on their own row, in order.
            UtworzPodsekcje("C3. PODATEK NALICZONY - DO ODLICZENIA");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego od nabycia środków trwałych", 72);
            DodajKwota("47.", "P_47");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego od pozostałych nabyć", 72);
            DodajKwota("48.", "P_48");
            KoniecWiersza();
            // Boxes 49 and 50 repeat the one-box layout with a 72-unit description. Box 51 then
            // totals the deductible amount before the section closes.
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", 72);
            DodajKwota("49.", "P_49");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Korekta podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", 72);
            DodajKwota("50.", "P_50");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Razem kwota podatku naliczonego do odliczenia", 72);
            DodajKwota("51.", "P_51");
            KoniecWiersza();
            KoniecSekcji();

            // Section C uses only one-box rows with 72-unit descriptions, except for the two rows
            // that split the refund into boxes 58 to 61.
            PoczatekSekcji("C. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota wydatkowana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym", 72);
            DodajKwota("52.", "P_52");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota podatku objęta zaniechaniem poboru", 72);
            DodajKwota("53.", "P_53");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota podatku podlegającego wpłacie do urzędu skarbowego", 72);
            DodajKwota("54.", "P_54");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota wydatkowana na zakup kas rejestrujących, przysługująca do zwrotu w danym okresie rozliczeniowym", 72);
            DodajKwota("55.", "P_55");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Nadwyżka podatku naliczonego nad należnym", 72);
            DodajKwota("56.", "P_56");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota do zwrotu na rachunek wskazany przez podatnika", 72);
            DodajKwota("57.", "P_57");
            KoniecWiersza();
            // The short description "w tym kwota do zwrotu" leaves the detail to the amount labels
            // themselves. For example, "58. na rachunek VAT" still maps to key P_58.
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("w tym kwota do zwrotu");
            DodajKwota("58. na rachunek VAT", "P_58");
            DodajKwota("59. w terminie 25 dni (art. 87 ust. 6 ustawy)", "P_59");
            KoniecWiersza();
            // The empty description keeps boxes 60 and 61 under 58 and 59 in the row above, using
            // the same column positions.
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("");
            DodajKwota("60. w terminie 60 dni", "P_60");
            DodajKwota("61. w terminie 180 dni", "P_61");
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Kwota do przeniesienia na następny okres rozliczeniowy", 72);
            DodajKwota("62.", "P_62");
            KoniecWiersza();
            KoniecSekcji();

            // In section D, the DodajTekst cells take display text beginning with "X" as their
            // second argument, not a P_ key. The four 11-unit cells add up to 44 units after the
            // description.
            PoczatekSekcji("D. INFORMACJE DODATKOWE");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajOpis("Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w (zaznaczyć właściwe kwadraty):");
            DodajTekst("63.", "X art. 119 ustawy", 11);
            DodajTekst("64.", "X art. 120 ust. 4 lub 5 ustawy", 11);
            DodajTekst("65.", "X art. 122 ustawy", 11);
            DodajTekst("66.", "X art. 136 ustawy", 11);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            // With explicit widths, this row totals 6 + 50 + 44 = 100 units. The single-cell row
            // after it totals 6 + 94 = 100 units.
            DodajTekst("67. Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "X 1. tak", 50);
            DodajTekst("68. Podatnik wnioskuje o zwrot podatku na rachunek VAT (wykazany w poz. 58)", "X 1. tak", 44);
            KoniecWiersza();
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajTekst("69. Podatnik wystawił w okresie rozliczeniowym fakturę, o której mowa w art. 106e ust. 1 pkt 18a ustawy", "X 1. tak", 94);
            KoniecWiersza();
            KoniecSekcji();

            // Section E has a title ending in "\r\n" and a row that is opened and closed with no
            // cells added.
            PoczatekSekcji("E. INFORMACJA O ZAŁĄCZNIKU\r\n");
            PoczatekWiersza();
            KoniecWiersza();
            KoniecSekcji();

            // Contact data in section F goes through DodajKwota with explicit widths, so these
            // boxes use keys P_73 to P_75. The row totals 6 + 32 + 31 + 31 = 100 units.
            PoczatekSekcji("F. DANE KONTAKTOWE PODATNIKA LUB OSOBY REPREZENTUJĄCEJ PODATNIKA");
            PoczatekWiersza();
            DodajWypelnienie(6);
            DodajKwota("73. Adres e-mail", "P_73", 32);
            DodajKwota("74. Telefon kontaktowy", "P_74", 31);
            DodajKwota("75. Data wypełnienia", "P_75", 31);
            KoniecWiersza();
            KoniecSekcji();

            // This footnote is added before AddFootnotesTitle, while the instruction text is added
            // after it, so the two are placed on either side of the title call.
            AddFootnote("1) Zgodnie z art. 81 ustawy z dnia 29 sierpnia 1997 r. - Ordynacja podatkowa (Dz. U. z 2019 r. poz. 900, z późn. zm.).");

            AddFootnotesTitle("Pouczenia");
            // A single footnote carries two paragraphs, split by the embedded "\r\n \r\n" sequence
            // inside the string rather than by a second AddFootnote call.
            AddFootnote("W przypadku niewpłacenia w obowiązującym terminie kwoty z poz. 54 lub wpłacenia jej w niepełnej wysokości, niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego zgodnie z art. 3a § 1 pkt 1 ustawy z dnia 17 czerwca 1966 r. o postępowaniu egzekucyjnym w administracji (Dz. U. z 2019 r. poz. 1438, z późn. zm.).\r\n \r\n Za podanie nieprawdy lub zatajenie prawdy i przez to narażenie podatku na uszczuplenie grozi odpowiedzialność przewidziana w Kodeksie karnym skarbowym.");
        }
    }
}
