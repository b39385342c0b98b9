/*
 * Builds and fills an editor form for the JPK_V7M or JPK_V7K VAT file, then writes it out as XML.
 * Create registers the header, taxpayer, declaration and summary fields and two register grids.
 * SetDefault, and later any change of #Rok or #Miesiac, runs PobierzDokumenty, which queries
 * NAGLOWEK and ZESTAWIENIE_VAT for the chosen month, turns the rows into sales and purchase
 * register lines and then calls PodsumujWiersze. PodsumujWiersze sums the grids into control
 * totals and the P_10 to P_47 declaration fields, and PrzeliczDeklaracje derives P_37, P_38, P_48
 * and the P_51 to P_62 settlement from them. The FORM_CODE field selects the variant throughout,
 * and BuildXML emits every part from the current field values and grid rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Galnevex.Library;
using TalroVia.Faktura;

namespace TalroVia
{
    /// <summary>
    /// Editor form for one JPK_V7 period. FORM_CODE 5001 takes the V7M branch in Create and
    /// BuildXML and any other code takes the V7K branch. Only 6001 also gets the quarter handling
    /// in PodsumujWiersze, UstawWidocznosc and BuildXML.
    /// </summary>
    public class JPK_V7x_3 : EdytorFormularzy
    {
        /// <summary>
        /// Sales register grid. PobierzDokumenty rebuilds its DataTable, PodsumujWiersze sums it
        /// with rows typed FP left out of the amounts, and BuildXML writes each row as a
        /// SprzedazWiersz element.
        /// </summary>
        BrowserJPKV7x3PodatekNalezny browserPodatekNalezny;
        /// <summary>
        /// Purchase register grid. It is filled from the same query result as the sales grid,
        /// summed without any filter and written as ZakupWiersz elements.
        /// </summary>
        BrowserJPKV7x3PodatekNaliczony browserPodatekNaliczony;

        /// <summary>
        /// Both browsers are created here, before Create runs. Create adds them as sections and
        /// loads their XML, and every later method reads their DataTables, so neither may be null
        /// by then.
        /// </summary>
        public JPK_V7x_3(Editor editor)
            : base(editor)
        {
            editor.SetDefaultSize(800, 600, true);

            browserPodatekNalezny = new BrowserJPKV7x3PodatekNalezny(this);
            browserPodatekNaliczony = new BrowserJPKV7x3PodatekNaliczony(this);
        }

        /// <summary>
        /// Registers every field and section in display order, then loads stored register rows and
        /// grid totals from the XML column. Create runs no query itself; fresh rows come only from
        /// PobierzDokumenty. Names such as #P_10 are the keys that PodsumujWiersze,
        /// PrzeliczDeklaracje, UstawWidocznosc and BuildXML look up by string, so a field renamed
        /// or removed here must be changed in all of them.
        /// </summary>
        public override void Create()
        {
            // 5001 titles the section JPK_V7M and every other code titles it JPK_V7K. This matches
            // the branch BuildXML picks for KodFormularza.
            if (this["FORM_CODE"].AsInt == 5001)
                AddSection("JPK_V7M");
            else
                AddSection("JPK_V7K");

            AddSeparator("A. MIEJSCE I CEL SKŁADANIA DEKLARACJI");
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true, null);
            AddDataField("Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA", true);
            AddDataField("Rok", "#Rok", new Years("DATA_SPRZEDAZY", "NAGLOWEK"), true, null);
            AddDataField("Miesiąc", "#Miesiac", new Months(), true, null);

            AddSeparator("B. DANE PODATNIKA");

            // BuildXML reads the same DaneFirmy/OsobowoscPrawna setting to choose OsobaNiefizyczna
            // or OsobaFizyczna. The fields registered here are therefore the ones BuildXML reads:
            // #PelnaNazwa in one branch, and #ImiePierwsze, #Nazwisko and #DataUrodzenia in the
            // other.
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false))
            {
                AddDataField("NIP", "#NIP", (EditorFieldType) 27, true);
                AddDataField("Pełna nazwa", "#PelnaNazwa", (EditorFieldType) 2, true, 240);
            }
            else
            {
                AddDataField("NIP", "#NIP", (EditorFieldType) 27, true);
                AddDataField("Imię", "#ImiePierwsze", (EditorFieldType) 2, true, 30);
                AddDataField("Nazwisko", "#Nazwisko", (EditorFieldType) 2, true, 81);
                AddDataField("Data urodzenia", "#DataUrodzenia", (EditorFieldType) 13, true);
            }

            AddDataField("Email", "#Email", (EditorFieldType) 5, true, 255);
            AddDataField("Telefon", "#Telefon", (EditorFieldType) 2, false, 16);

            // PodsumujWiersze writes the amounts P_10 to P_36 and P_360 from register sums.
            // PrzeliczDeklaracje recomputes P_37 and P_38 from them on every field change, so a
            // value typed into either of those two does not last past the next edit.
            AddSeparator("C. ROZLICZENIE PODATKU NALEŻNEGO");
            AddDataField("P_10: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", "#P_10", (EditorFieldType) 8);
            AddDataField("P_11: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług poza terytorium kraju", "#P_11", (EditorFieldType) 8);
            AddDataField("P_12: Wysokość podstawy opodatkowania z tytułu świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", "#P_12", (EditorFieldType) 8);
            AddDataField("P_13: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", "#P_13", (EditorFieldType) 8);
            AddDataField("P_14: Wysokość podstawy opodatkowania z tytułu dostawy towarów, o której mowa w art. 129 ustawy", "#P_14", (EditorFieldType) 8);
            AddDataField("P_15: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_15", (EditorFieldType) 8);
            AddDataField("P_16: Wysokość podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_16", (EditorFieldType) 8);
            AddDataField("P_17: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_17", (EditorFieldType) 8);
            AddDataField("P_18: Wysokość podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_18", (EditorFieldType) 8);
            AddDataField("P_19: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_19", (EditorFieldType) 8);
            AddDataField("P_20: Wysokość podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_20", (EditorFieldType) 8);
            AddDataField("P_21: Wysokość podstawy opodatkowania z tytułu wewnątrzwspólnotowej dostawy towarów", "#P_21", (EditorFieldType) 8);
            AddDataField("P_22: Wysokość podstawy opodatkowania z tytułu eksportu towarów", "#P_22", (EditorFieldType) 8);
            AddDataField("P_23: Wysokość podstawy opodatkowania z tytułu wewnątrzwspólnotowego nabycia towarów", "#P_23", (EditorFieldType) 8);
            AddDataField("P_24: Wysokość podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów", "#P_24", (EditorFieldType) 8);
            AddDataField("P_25: Wysokość podstawy opodatkowania z tytułu importu towarów rozliczanego zgodnie z art. 33a ustawy", "#P_25", (EditorFieldType) 8);
            AddDataField("P_26: Wysokość podatku należnego z tytułu importu towarów rozliczanego zgodnie z art. 33a ustawy", "#P_26", (EditorFieldType) 8);
            AddDataField("P_27: Wysokość podstawy opodatkowania z tytułu importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_27", (EditorFieldType) 8);
            AddDataField("P_28: Wysokość podatku należnego z tytułu importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_28", (EditorFieldType) 8);
            AddDataField("P_29: Wysokość podstawy opodatkowania z tytułu importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_29", (EditorFieldType) 8);
            AddDataField("P_30: Wysokość podatku należnego z tytułu importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_30", (EditorFieldType) 8);
            AddDataField("P_31: Wysokość podstawy opodatkowania z tytułu dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "#P_31", (EditorFieldType) 8);
            AddDataField("P_32: Wysokość podatku należnego z tytułu dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "#P_32", (EditorFieldType) 8);
            AddDataField("P_33: Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", "#P_33", (EditorFieldType) 8);
            AddDataField("P_34: Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", "#P_34", (EditorFieldType) 8);
            AddDataField("P_35: Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu określonego w P_24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", "#P_35", (EditorFieldType) 8);
            AddDataField("P_36: Wysokość podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5ac ustawy", "#P_36", (EditorFieldType) 8);
            AddDataField("P_360: Wysokość podatku od niezwróconej kaucji pobranej za produkty w opakowaniach na napoje objęte systemem kaucyjnym, podlegająca wpłacie przez podmiot reprezentujący, o którym mowa w art. 17b ustawy", "#P_360", (EditorFieldType) 8);
            // PrzeliczDeklaracje leaves P_12, P_14 and all tax-only positions out of this total,
            // matching the label.
            AddDataField("P_37: Łączna wysokość podstawy opodatkowania. Suma kwot z P_10, P_11, P_13, P_15, P_17, P_19, P_21, P_22, P_23, P_25, P_27, P_29, P_31", "#P_37", (EditorFieldType) 8);
            // In PrzeliczDeklaracje, P_35, P_36 and P_360 are subtracted from the other tax
            // positions. Large deductions can therefore make P_38 negative, and a negative P_38
            // then pushes the settlement toward an excess in P_53.
            AddDataField("P_38: Łączna wysokość podatku należnego. Suma kwot z P_16, P_18, P_20, P_24, P_26, P_28, P_30, P_32, P_33, P_34 pomniejszona o kwotę z P_35, P_36 i P_360", "#P_38", (EditorFieldType) 8, true);

            AddSeparator("D. ROZLICZENIE PODATKU NALICZONEGO");
            AddSeparator("D.1. PRZENIESIENIA");
            // No method here fills P_39. It is entered by hand, and it affects the result only
            // through the P_48 sum.
            AddDataField("P_39: Wysokość nadwyżki podatku naliczonego nad należnym z poprzedniej deklaracji", "#P_39", (EditorFieldType) 8);

            AddSeparator("D.2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");
            // PobierzDokumenty fills only K_42 and K_43 in purchase rows. P_40, P_41 and P_44 to
            // P_47 therefore get amounts only from grid rows edited by hand or loaded from stored
            // XML with those columns, or from earlier months in a quarter.
            AddDataField("P_40: Wartość netto z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "#P_40", (EditorFieldType) 8);
            AddDataField("P_41: Wysokość podatku naliczonego z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "#P_41", (EditorFieldType) 8);
            AddDataField("P_42: Wartość netto z tytułu nabycia pozostałych towarów i usług", "#P_42", (EditorFieldType) 8);

            AddSeparator("D.3. PODATEK NALICZONY - DO ODLICZENIA (w zł)");
            AddDataField("P_43: Wysokość podatku naliczonego z tytułu nabycia pozostałych towarów i usług", "#P_43", (EditorFieldType) 8);
            AddDataField("P_44: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "#P_44", (EditorFieldType) 8);
            AddDataField("P_45: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia pozostałych towarów i usług", "#P_45", (EditorFieldType) 8);
            AddDataField("P_46: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", "#P_46", (EditorFieldType) 8);
            AddDataField("P_47: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", "#P_47", (EditorFieldType) 8);
            // PrzeliczDeklaracje recomputes P_48 from P_39, P_41, P_43 and P_44 to P_47 on every
            // change.
            AddDataField("P_48: Łączna wysokość podatku naliczonego do odliczenia. Suma kwot z P_39, P_41, P_43, P_44, P_45, P_46 i P_47", "#P_48", (EditorFieldType) 8);

            AddSeparator("E. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU (w zł)");
            // In PrzeliczDeklaracje, P_49, P_50, P_52, P_54 and P_60 are inputs to the settlement,
            // while P_51, P_53 and P_62 are its outputs and are overwritten or cleared.
            AddDataField("P_49: Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym pomniejszająca wysokość podatku należnego", "#P_49", (EditorFieldType) 8);
            AddDataField("P_50: Wysokość podatku objęta zaniechaniem poboru", "#P_50", (EditorFieldType) 8);
            AddDataField("P_51: Wysokość podatku podlegająca wpłacie do urzędu skarbowego", "#P_51", (EditorFieldType) 8);
            AddDataField("P_52: Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym przysługująca do zwrotu w danym okresie rozliczeniowym lub powiększająca wysokość podatku naliczonego do przeniesienia na następny okres rozliczeniowy", "#P_52", (EditorFieldType) 8);
            AddDataField("P_53: Wysokość nadwyżki podatku naliczonego nad należnym", "#P_53", (EditorFieldType) 8);
            AddDataField("P_54: Wysokość nadwyżki podatku naliczonego nad należnym do zwrotu na rachunek wskazany przez podatnika", "#P_54", (EditorFieldType) 8);
            // BuildXML writes each checkbox from P_540 to P_59 only as the value 1, and only when
            // it is set. An unset box produces no element at all.
            AddDataField("P_540: Zwrot na rachunek rozliczeniowy podatnika w terminie 15 dni", "#P_540", (EditorFieldType) 16);
            AddDataField("P_55: Zwrot na rachunek VAT podatnika w terminie 25 dni", "#P_55", (EditorFieldType) 16);
            AddDataField("P_56: Zwrot na rachunek rozliczeniowy podatnika w terminie 25 dni (art. 87 ust. 6 ustawy)", "#P_56", (EditorFieldType) 16);
            AddDataField("P_560: Zwrot na rachunek rozliczeniowy podatnika w terminie 40 dni", "#P_560", (EditorFieldType) 16);
            AddDataField("P_58: Zwrot na rachunek rozliczeniowy podatnika w terminie 180 dni", "#P_58", (EditorFieldType) 16);
            AddDataField("P_59: Zaliczenie zwrotu podatku na poczet przyszłych zobowiązań podatkowych", "#P_59", (EditorFieldType) 16);
            // PrzeliczDeklaracje clears P_60 whenever the balance is not negative. An offset typed
            // here therefore survives only while there is an excess of input tax.
            AddDataField("P_60: Wysokość zwrotu do zaliczenia na poczet przyszłych zobowiązań podatkowych", "#P_60", (EditorFieldType) 8);
            AddDataField("P_61: Rodzaj przyszłego zobowiązania podatkowego", "#P_61", (EditorFieldType) 2, false, 240);
            AddDataField("P_62: Wysokość nadwyżki podatku naliczonego nad należnym do przeniesienia na następny okres rozliczeniowy", "#P_62", (EditorFieldType) 8);

            AddSeparator("F. INFORMACJE DODATKOWE");
            // As with the refund options, BuildXML writes the section F checkboxes only when they
            // are set, each with the value 1.
            AddDataField("P_63: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 119 ustawy", "#P_63", (EditorFieldType) 16);
            AddDataField("P_64: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 120 ust. 4 lub 5 ustawy", "#P_64", (EditorFieldType) 16);
            AddDataField("P_65: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 122 ustawy", "#P_65", (EditorFieldType) 16);
            AddDataField("P_66: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 136 ustawy", "#P_66", (EditorFieldType) 16);
            AddDataField("P_660: Podatnik ułatwiał w okresie rozliczeniowym dokonanie czynności, o których mowa w art. 109b ust. 4 ustawy", "#P_660", (EditorFieldType) 16);
            AddDataField("P_67: Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "#P_67", (EditorFieldType) 16);
            AddDataField("P_68: Wysokość korekty podstawy opodatkowania, o której mowa w art. 89a ust. 1 ustawy", "#P_68", (EditorFieldType) 8);
            AddDataField("P_69: Wysokość korekty podatku należnego, o której mowa w art. 89a ust. 1 ustawy", "#P_69", (EditorFieldType) 8);
            // UstawWidocznosc enables P_ORDZU together with the declaration fields, so outside
            // declaration months it cannot be edited.
            AddDataField("P_ORDZU: Uzasadnienie przyczyn złożenia korekty", "#P_ORDZU", (EditorFieldType) 2, false, 3500);

            // The two register sections display the browsers' DataTables. Changes made in those
            // grids reach the declaration only when PodsumujWiersze runs again.
            AddSection("Ewidencja podatku należnego", browserPodatekNalezny);
            AddSection("Ewidencja podatku naliczonego", browserPodatekNaliczony);
            AddSection("Podsumowanie");

            AddSeparator("SUMA PODATKU NALEŻNEGO");
            // PodsumujWiersze sets this count from Rows.Count. Rows typed FP are therefore counted
            // here, even though they are left out of the tax sum below.
            AddDataField("Liczba wierszy ewidencji w zakresie rozliczenia podatku należnego w okresie, którego dotyczy JPK. Jeżeli ewidencja nie zawiera wierszy, należy wykazać 0", "#LiczbaWierszySprzedazy", (EditorFieldType) 8);
            // PodsumujWiersze fills this total from the FP-filtered sales sums, using exactly the
            // K columns named in the label.
            AddDataField("Podatek należny według ewidencji w okresie, którego dotyczy JPK - suma kwot z K_16, K_18, K_20, K_24, K_26, K_28, K_30, K_32, K_33 i K_34 pomniejszona o kwotę z K_35, K_36 i K_360, z wyłączeniem faktur oznaczonych FP. Jeżeli w ewidencji nie wypełniono żadnego ze wskazanych elementów, wówczas należy wykazać 0.00", "#PodatekNalezny", (EditorFieldType) 12);

            AddSeparator("SUMA PODATKU NALICZONEGO");
            AddDataField("Liczba wierszy ewidencji w zakresie rozliczenia podatku naliczonego, w okresie którego dotyczy JPK. Jeżeli ewidencja nie zawiera wierszy należy wykazać 0", "#LiczbaWierszyZakupow", (EditorFieldType) 8);
            AddDataField("Razem kwota podatku naliczonego do odliczenia - suma kwot z K_41, K_43, K_44, K_45, K_46, K_47. Jeżeli w ewidencji nie wypełniono żadnego ze wskazanych elementów, wówczas należy wykazać 0.00", "#PodatekNaliczony", (EditorFieldType) 12);

            // Both grids receive the same stored XML string from the XML column. A reopened form
            // therefore shows the saved rows until PobierzDokumenty rebuilds them.
            browserPodatekNalezny.XML = this["XML"].AsString;
            browserPodatekNaliczony.XML = this["XML"].AsString;

            // Grid footers are restored from the PodatekNalezny and PodatekNaliczony tags of the
            // stored XML. The footers show the saved control totals before any recalculation.
            browserPodatekNalezny.GridSums[0].Value = Utils.ToDecimal(Utils.GetXMLTag(this["XML"].AsString, "PodatekNalezny", true));
            browserPodatekNaliczony.GridSums[0].Value = Utils.ToDecimal(Utils.GetXMLTag(this["XML"].AsString, "PodatekNaliczony", true));

            // UstawWidocznosc looks up fields by name, so it must run only after all the fields
            // above exist.
            UstawWidocznosc();
        }

        /// <summary>
        /// Fills a new form. The period defaults to the current year and month, and the taxpayer
        /// fields come from the DaneFirmy settings. The order matters: PobierzDokumenty filters by
        /// #Rok and #Miesiac, PrzeliczDeklaracje needs the P values that PodsumujWiersze writes,
        /// and UstawWidocznosc reads #Miesiac.
        /// </summary>
        public override void SetDefault()
        {
            this["#Rok"].Value = Now.Year;
            this["#Miesiac"].Value = Now.Month;

            // The company NIP passes through Utils.OnlyNumbers before it is stored in the field.
            this["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            this["#Email"].Value = Settings.ReadString("DaneFirmy", "Email", "");
            this["#Telefon"].Value = Settings.ReadString("DaneFirmy", "Telefon", "");

            // Passing false skips the browsers' Open, so only the DataTables, totals and P fields
            // change here.
            PobierzDokumenty(false);
            PrzeliczDeklaracje();
            UstawWidocznosc();
        }

        /// <summary>
        /// Tests one bit of a flag mask stored as an integer, namely bit oznaczenie of
        /// Utils.ToInt(wartosc). For wartosc 6 (binary 110) and oznaczenie 1, 6 &amp; 2 = 2, its
        /// sign is 1 and the result is true; for oznaczenie 3, 6 &amp; 8 = 0 and the result is
        /// false. Math.Abs keeps bit 31 working, because there the masked value is negative and
        /// Sign returns -1.
        /// </summary>
        private bool Oznaczenie(object wartosc, int oznaczenie)
        {
            return (Math.Abs(Math.Sign(Utils.ToInt(wartosc) & (1 << oznaczenie))) == 1);
        }

        /// <summary>
        /// Normalises a contractor tax number for the register: trims it, upper-cases it, drops a
        /// leading two-letter prefix and passes the rest to Utils.OnlyNumbersAndLetters. The
        /// callers take the country part separately through Utils.GetCountry. A DBNull column value
        /// converts to an empty string, so such rows give "".
        /// </summary>
        private string NIP(object nip)
        {
            string numer = nip.ToString().Trim().ToUpper();

            if (numer.Length == 0)
                return "";

            // The prefix is dropped only when the first two characters are both A to Z. " pl 123"
            // becomes "PL 123" and " 123" goes on, while "P123" and a lone "A" are kept whole
            // because the check fails on the second character.
            if (numer[0] >= 'A' && numer[0] <= 'Z' && numer.Length > 1 && numer[1] >= 'A' && numer[1] <= 'Z')
                return Utils.OnlyNumbersAndLetters(numer.Substring(2));

            return Utils.OnlyNumbersAndLetters(numer);
        }

        /// <summary>
        /// Rebuilds both register grids for the #Rok/#Miesiac period from one SQL result, then
        /// recalculates the totals through PodsumujWiersze. Both DataTables are cleared first, so
        /// rows edited by hand in the grids are lost. Both loops walk the same row set and pick
        /// their rows with the Dokument predicates. With odswiez true, the browsers are reopened so
        /// the grids show the new rows.
        /// </summary>
        public void PobierzDokumenty(bool odswiez)
        {
            // Each NAGLOWEK header row comes with its own totals in PLN plus one correlated
            // subquery per rate or VAT marker. Each subquery reads the header's ZESTAWIENIE_VAT
            // lines with RODZAJ = 1.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("SELECT");
            sb.AppendLine("N.ID_NAGLOWEK,");
            sb.AppendLine("N.ID_DOKUMENT,");
            sb.AppendLine("N.PLATNIK_NIP,");
            sb.AppendLine("N.PLATNIK_NAZWA,");
            sb.AppendLine("N.NUMER,");
            sb.AppendLine("N.KSEF_REFERENCE_NUMBER,");
            sb.AppendLine("N.DATA_WYSTAWIENIA,");
            sb.AppendLine("N.DATA_SPRZEDAZY,");
            sb.AppendLine("N.DATA_REJESTR,");
            sb.AppendLine("N.OZNACZENIE_SPRZEDAZY,");
            sb.AppendLine("N.GTU,");
            sb.AppendLine("N.PROCEDURA,");
            sb.AppendLine("N.SUMA_BRUTTO_PLN,");
            sb.AppendLine("N.SUMA_NETTO_PLN,");
            sb.AppendLine("N.SUMA_VAT_PLN,");

            // The two branches build the same columns in the same order and differ only in how a
            // subquery is cut to one row: TOP 1 for the Desktop engine and LIMIT 1 otherwise. Each
            // subquery yields the value of at most one matching line, or NULL when none matches. A
            // change in one branch must be mirrored in the other.
            if (DataBase.DataBaseEngine == DataBaseEngine.Desktop)
            {
                sb.AppendLine("(SELECT TOP 1 WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23) AS NETTO23,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23) AS VAT23,");
                // Rates 8 and 4 both land in NETTO8 and VAT8, so K_17 and K_18 later carry either
                // rate.
                sb.AppendLine("(SELECT TOP 1 WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4)) AS NETTO8,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4)) AS VAT8,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5) AS NETTO5,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5) AS VAT5,");
                // The exempt, outside-scope and zero-rate columns read WARTOSC_BRUTTO_PLN rather
                // than the net value. Each matches only the listed spellings of VAT_IDENTYFIKATOR,
                // so a marker stored in any other spelling falls into none of these columns.
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'ZW' OR VAT_IDENTYFIKATOR = 'zw.' OR VAT_IDENTYFIKATOR = 'zw')) AS SPRZEDAZ_ZWOLNIONA,");
                // NETTOOO and SPRZEDAZ_KRAJ exclude ID_DOKUMENT 18, 19, 100 and 238, while WDT
                // takes only 18 and 100 and EKSPORT0 only 19 and 238. A plain 0% line of one of
                // those types therefore lands in WDT or EKSPORT0 instead of domestic sales.
                // EKSPORT0 also accepts any identifier on such types.
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'oo.' OR VAT_IDENTYFIKATOR = 'oo' OR VAT_IDENTYFIKATOR = 'o.o.' OR VAT_IDENTYFIKATOR = 'np.' OR VAT_IDENTYFIKATOR = 'np' OR VAT_IDENTYFIKATOR = 'n.p.') AND NOT ID_DOKUMENT IN (18, 19, 100, 238)) AS NETTOOO,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0' OR VAT_IDENTYFIKATOR = '0%' OR VAT_IDENTYFIKATOR = '0 %') AND ID_DOKUMENT IN (18, 100)) AS WDT,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0% wdt' OR VAT_IDENTYFIKATOR = '0 wdt' OR VAT_IDENTYFIKATOR = '0 WDT')) AS WDT2,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = 'np ii' OR VAT_IDENTYFIKATOR = 'np II' OR VAT_IDENTYFIKATOR = 'NP II')) AS WSU,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = 'np i' OR VAT_IDENTYFIKATOR = 'np I' OR VAT_IDENTYFIKATOR = 'NP I')) AS EXU,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0' OR VAT_IDENTYFIKATOR = '0%' OR VAT_IDENTYFIKATOR = '0 %') AND NOT ID_DOKUMENT IN (18, 19, 100, 238)) AS SPRZEDAZ_KRAJ,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0% kraj' OR VAT_IDENTYFIKATOR = '0 kr' OR VAT_IDENTYFIKATOR = '0 KR')) AS SPRZEDAZ_KRAJ2,");
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT IN (19, 238)) AS EKSPORT0,");
                // EKSPORT02 is the last column and has no trailing comma, because FROM follows it
                // directly.
                sb.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT NOT IN (19, 238) AND (VAT_IDENTYFIKATOR = '0% exp' OR VAT_IDENTYFIKATOR = '0% EXP' OR VAT_IDENTYFIKATOR = '0 ex' OR VAT_IDENTYFIKATOR = '0 EX' OR VAT_IDENTYFIKATOR = '0 exp' OR VAT_IDENTYFIKATOR = '0 EXP')) AS EKSPORT02");
            }
            else
            {
                sb.AppendLine("(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23 LIMIT 1) AS NETTO23,");
                sb.AppendLine("(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23 LIMIT 1) AS VAT23,");
                sb.AppendLine("(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4) LIMIT 1) AS NETTO8,");
                sb.AppendLine("(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4) LIMIT 1) AS VAT8,");
                sb.AppendLine("(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5 LIMIT 1) AS NETTO5,");
                sb.AppendLine("(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5 LIMIT 1) AS VAT5,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'ZW' OR VAT_IDENTYFIKATOR = 'zw.' OR VAT_IDENTYFIKATOR = 'zw') LIMIT 1) AS SPRZEDAZ_ZWOLNIONA,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'oo.' OR VAT_IDENTYFIKATOR = 'oo' OR VAT_IDENTYFIKATOR = 'o.o.' OR VAT_IDENTYFIKATOR = 'np.' OR VAT_IDENTYFIKATOR = 'np' OR VAT_IDENTYFIKATOR = 'n.p.') AND NOT ID_DOKUMENT IN (18, 19, 100, 238) LIMIT 1) AS NETTOOO,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0' OR VAT_IDENTYFIKATOR = '0%' OR VAT_IDENTYFIKATOR = '0 %') AND ID_DOKUMENT IN (18, 100) LIMIT 1) AS WDT,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0% wdt' OR VAT_IDENTYFIKATOR = '0 wdt' OR VAT_IDENTYFIKATOR = '0 WDT') LIMIT 1) AS WDT2,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = 'np ii' OR VAT_IDENTYFIKATOR = 'np II' OR VAT_IDENTYFIKATOR = 'NP II') LIMIT 1) AS WSU,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = 'np i' OR VAT_IDENTYFIKATOR = 'np I' OR VAT_IDENTYFIKATOR = 'NP I') LIMIT 1) AS EXU,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0' OR VAT_IDENTYFIKATOR = '0%' OR VAT_IDENTYFIKATOR = '0 %') AND NOT ID_DOKUMENT IN (18, 19, 100, 238) LIMIT 1) AS SPRZEDAZ_KRAJ,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0% kraj' OR VAT_IDENTYFIKATOR = '0 kr' OR VAT_IDENTYFIKATOR = '0 KR') LIMIT 1) AS SPRZEDAZ_KRAJ2,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT IN (19, 238) LIMIT 1) AS EKSPORT0,");
                sb.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT NOT IN (19, 238) AND (VAT_IDENTYFIKATOR = '0% exp' OR VAT_IDENTYFIKATOR = '0% EXP' OR VAT_IDENTYFIKATOR = '0 ex' OR VAT_IDENTYFIKATOR = '0 EX' OR VAT_IDENTYFIKATOR = '0 exp' OR VAT_IDENTYFIKATOR = '0 EXP') LIMIT 1) AS EKSPORT02");
            }

            sb.AppendLine("FROM");
            sb.AppendLine("NAGLOWEK N");
            sb.AppendLine("WHERE");
            // The period filter uses DATA_REJESTR, not the issue or sale date. The year and month
            // are inserted as integers taken from the form fields.
            sb.AppendLine("YEAR(N.DATA_REJESTR) = " + this["#Rok"].AsInt);
            sb.AppendLine("AND");
            sb.AppendLine("MONTH(N.DATA_REJESTR) = " + this["#Miesiac"].AsInt);

            // Unless the JPK_V7/ParagonyOsobno setting is true, headers with ID_DOKUMENT 20 or 160
            // are left out of the first select and replaced by one summed row per registration day
            // from the UNION below. With the setting true they stay as ordinary header rows and no
            // UNION is added.
            if (!Settings.ReadBool("JPK_V7", "ParagonyOsobno", false))
            {
                sb.AppendLine("AND");
                sb.AppendLine("NOT N.ID_DOKUMENT IN (20, 160)");

                // The second select must return as many columns as the first, in the same order.
                // Result column names come from the first select, so aliases that differ here,
                // such as DATA_SORTOWANIE and NETTO_OO, are read under the first select's names.
                sb.AppendLine("UNION");

                sb.AppendLine("SELECT");
                // The synthetic ID_NAGLOWEK and NUMER write the day as a number: year times 10000,
                // plus month times 100, plus day. For example, month 3 and day 5 add 305 to the
                // year times 10000. These rows stand for no single header, and their ID_DOKUMENT
                // is always 20, whether they merge type 20, type 160 or both.
                sb.AppendLine("YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR) AS ID_NAGLOWEK,");
                sb.AppendLine("20 AS ID_DOKUMENT,");
                sb.AppendLine("'' AS PLATNIK_NIP,");
                sb.AppendLine("'' AS PLATNIK_NAZWA,");
                sb.AppendLine("YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR) AS NUMER,");
                sb.AppendLine("'' AS KSEF_REFERENCE_NUMBER,");
                sb.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_WYSTAWIENIA,");
                sb.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_SPRZEDAZY,");
                sb.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_SORTOWANIE,");
                sb.AppendLine("'' AS OZNACZENIE_SPRZEDAZY,");
                sb.AppendLine("'' AS GTU,");
                sb.AppendLine("'' AS PROCEDURA,");
                // The header totals of every type-20 or type-160 header registered that day are
                // added together.
                sb.AppendLine("SUM(N.SUMA_BRUTTO_PLN) AS SUMA_BRUTTO_PLN,");
                sb.AppendLine("SUM(N.SUMA_NETTO_PLN) AS SUMA_NETTO_PLN,");
                sb.AppendLine("SUM(N.SUMA_VAT_PLN) AS SUMA_VAT_PLN,");
                // Each per-rate column sums the ZESTAWIENIE_VAT lines of every type-20 or type-160
                // header registered on the same day, matched by DATEVALUE of DATA_REJESTR. These
                // use SUM, unlike the single-line lookups above, and read net values even for the
                // exempt and zero-rate columns. SUM over no lines gives NULL.
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 23) AS NETTO23,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 23) AS VAT23,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_STAWKA = 8 OR Z.VAT_STAWKA = 4)) AS NETTO8,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_STAWKA = 8 OR Z.VAT_STAWKA = 4)) AS VAT8,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 5) AS NETTO5,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 5) AS VAT5,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_IDENTYFIKATOR = 'zw' OR Z.VAT_IDENTYFIKATOR = 'zw.')) AS SPRZEDAZ_ZWOLNIONA,");
                // The intra-community, outside-scope and export columns are fixed at 0 for the
                // merged daily rows, so those amounts never come from them.
                sb.AppendLine("0 AS NETTO_OO,");
                sb.AppendLine("0 AS WDT,");
                sb.AppendLine("0 AS WDT2,");
                sb.AppendLine("0 AS WSU,");
                sb.AppendLine("0 AS EXU,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_IDENTYFIKATOR = '0' OR Z.VAT_IDENTYFIKATOR = '0%' OR Z.VAT_IDENTYFIKATOR = '0 %')) AS SPRZEDAZ_KRAJ,");
                sb.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_IDENTYFIKATOR = '0% kraj' OR Z.VAT_IDENTYFIKATOR = '0 kr' OR Z.VAT_IDENTYFIKATOR = '0 KR')) AS SPRZEDAZ_KRAJ2,");
                sb.AppendLine("0 AS EKSPORT0,");
                sb.AppendLine("0 AS EKSPORT02");
                sb.AppendLine("FROM");
                sb.AppendLine("NAGLOWEK N");
                sb.AppendLine("WHERE");
                sb.AppendLine("YEAR(N.DATA_REJESTR) = " + this["#Rok"].AsInt);
                sb.AppendLine("AND");
                sb.AppendLine("MONTH(N.DATA_REJESTR) = " + this["#Miesiac"].AsInt);
                sb.AppendLine("AND");
                sb.AppendLine("N.ID_DOKUMENT IN (20, 160)");
                sb.AppendLine("GROUP BY");
                // Grouping by the day number and DATEVALUE gives exactly one row per registration
                // day in the month.
                sb.AppendLine("YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR), DATEVALUE(N.DATA_REJESTR)");
            }

            // The rows come ordered by registration date and then ID_NAGLOWEK. That order becomes
            // the LpSprzedazy and LpZakupu numbering.
            sb.AppendLine("ORDER BY");
            sb.AppendLine("N.DATA_REJESTR, N.ID_NAGLOWEK");

            DataTable dt = DataBase.Select(sb.ToString());

            browserPodatekNalezny.DataTable.Rows.Clear();

            // lp advances only when a sales row is kept, so the numbers stay consecutive even when
            // rows are dropped.
            int lp = 1;
            foreach (DataRow r in dt.Rows)
            {
                // Sales and intra-community acquisitions both go into the sales register, and only
                // when Dokument.Handlowy also accepts the type.
                if (Dokument.Sprzedaz(r["ID_DOKUMENT"]) || Dokument.NabycieWewnatrzwspolnotowe(r["ID_DOKUMENT"]))
                {
                    if (Dokument.Handlowy(r["ID_DOKUMENT"]))
                    {
                        DataRow w = browserPodatekNalezny.DataTable.NewRow();

                        w["LpSprzedazy"] = lp;
                        w["KodKrajuNadaniaTIN"] = Utils.GetCountry(r["PLATNIK_NIP"].ToString());
                        w["NrKontrahenta"] = BrakJesliPusty(NIP(r["PLATNIK_NIP"]));
                        w["NazwaKontrahenta"] = BrakJesliPusty(r["PLATNIK_NAZWA"]);
                        w["DowodSprzedazy"] = BrakJesliPusty(r["NUMER"]);
                        w["DataWystawienia"] = Utils.ToDateString(r["DATA_WYSTAWIENIA"]);
                        w["DataSprzedazy"] = Utils.ToDateString(r["DATA_SPRZEDAZY"]);
                        // NrKSeF holds the reference as it is. When the reference is empty, the
                        // row gets DI for types Dokument.Paragon accepts and BFK for all others.
                        // Only one of the two markers is set, and when a reference exists neither
                        // is set. The merged daily rows have an empty reference and type 20.
                        w["NrKSeF"] = r["KSEF_REFERENCE_NUMBER"];
                        if (r["KSEF_REFERENCE_NUMBER"].ToString() == "")
                        {
                            if (Dokument.Paragon(r["ID_DOKUMENT"]))
                                w["DI"] = 1;
                            else
                                w["BFK"] = 1;
                        }
                        w["TypDokumentu"] = r["OZNACZENIE_SPRZEDAZY"];
                        // Each GTU_nn flag is bit nn of the GTU mask, tested by Oznaczenie. Bit 0
                        // of that mask is never read.
                        w["GTU_01"] = Oznaczenie(r["GTU"], 1);
                        w["GTU_02"] = Oznaczenie(r["GTU"], 2);
                        w["GTU_03"] = Oznaczenie(r["GTU"], 3);
                        w["GTU_04"] = Oznaczenie(r["GTU"], 4);
                        w["GTU_05"] = Oznaczenie(r["GTU"], 5);
                        w["GTU_06"] = Oznaczenie(r["GTU"], 6);
                        w["GTU_07"] = Oznaczenie(r["GTU"], 7);
                        w["GTU_08"] = Oznaczenie(r["GTU"], 8);
                        w["GTU_09"] = Oznaczenie(r["GTU"], 9);
                        w["GTU_10"] = Oznaczenie(r["GTU"], 10);
                        w["GTU_11"] = Oznaczenie(r["GTU"], 11);
                        w["GTU_12"] = Oznaczenie(r["GTU"], 12);
                        w["GTU_13"] = Oznaczenie(r["GTU"], 13);
                        // The procedure flags read bits of PROCEDURA. Bits 3 to 12 map in order to
                        // TP through B_MPV_PROWIZJA, WSTO_EE and IED use bits 14 and 15, and no
                        // other bit is read.
                        w["WSTO_EE"] = Oznaczenie(r["PROCEDURA"], 14);
                        w["IED"] = Oznaczenie(r["PROCEDURA"], 15);
                        w["TP"] = Oznaczenie(r["PROCEDURA"], 3);
                        w["TT_WNT"] = Oznaczenie(r["PROCEDURA"], 4);
                        w["TT_D"] = Oznaczenie(r["PROCEDURA"], 5);
                        w["MR_T"] = Oznaczenie(r["PROCEDURA"], 6);
                        w["MR_UZ"] = Oznaczenie(r["PROCEDURA"], 7);
                        w["I_42"] = Oznaczenie(r["PROCEDURA"], 8);
                        w["I_63"] = Oznaczenie(r["PROCEDURA"], 9);
                        w["B_SPV"] = Oznaczenie(r["PROCEDURA"], 10);
                        w["B_SPV_DOSTAWA"] = Oznaczenie(r["PROCEDURA"], 11);
                        w["B_MPV_PROWIZJA"] = Oznaczenie(r["PROCEDURA"], 12);

                        // The rate columns are used only for rows that are not intra-community
                        // acquisitions. Those acquisitions are reported solely through K_23 and
                        // K_24 in the other branch.
                        if (!Dokument.NabycieWewnatrzwspolnotowe(r["ID_DOKUMENT"]))
                        {
                            decimal eksport = Utils.ToDecimal(r["EKSPORT0"]) + Utils.ToDecimal(r["EKSPORT02"]);

                            // K_10 adds the exempt and NETTOOO amounts. K_11 adds WSU and EXU
                            // while K_12 repeats WSU, so a WSU amount appears in both K_11 and
                            // K_12.
                            w["K_10"] = Kwota(Utils.ToDecimal(r["SPRZEDAZ_ZWOLNIONA"]) + Utils.ToDecimal(r["NETTOOO"]), false);
                            w["K_11"] = Kwota(Utils.ToDecimal(r["WSU"]) + Utils.ToDecimal(r["EXU"]), false);
                            w["K_12"] = Kwota(Utils.ToDecimal(r["WSU"]), false);
                            // K_13 takes the domestic 0% lines from both spellings, and K_14 is
                            // never filled by this loop.
                            w["K_13"] = Kwota(Utils.ToDecimal(r["SPRZEDAZ_KRAJ"]) + Utils.ToDecimal(r["SPRZEDAZ_KRAJ2"]), false);
                            w["K_14"] = DBNull.Value;
                            // Every Kwota call in this branch passes false as its second argument,
                            // while the intra-community branch passes whether the paired amount is
                            // nonzero.
                            w["K_15"] = Kwota(r["NETTO5"], false);
                            w["K_16"] = Kwota(r["VAT5"], false);
                            w["K_17"] = Kwota(r["NETTO8"], false);
                            w["K_18"] = Kwota(r["VAT8"], false);
                            w["K_19"] = Kwota(r["NETTO23"], false);
                            w["K_20"] = Kwota(r["VAT23"], false);
                            w["K_21"] = Kwota(Utils.ToDecimal(r["WDT"]) + Utils.ToDecimal(r["WDT2"]), false);
                            w["K_22"] = Kwota(eksport, false);
                            w["K_23"] = DBNull.Value;
                            w["K_24"] = DBNull.Value;
                        }
                        else
                        {
                            w["K_10"] = DBNull.Value;
                            w["K_11"] = DBNull.Value;
                            w["K_12"] = DBNull.Value;
                            w["K_13"] = DBNull.Value;
                            w["K_14"] = DBNull.Value;
                            w["K_15"] = DBNull.Value;
                            w["K_16"] = DBNull.Value;
                            w["K_17"] = DBNull.Value;
                            w["K_18"] = DBNull.Value;
                            w["K_19"] = DBNull.Value;
                            w["K_20"] = DBNull.Value;
                            w["K_21"] = DBNull.Value;
                            w["K_22"] = DBNull.Value;
                            // Only K_23 and K_24 are filled, from the header's net and tax totals.
                            // Each call's second argument is true when the other of the two totals
                            // is nonzero.
                            w["K_23"] = Kwota(Utils.ToDecimal(r["SUMA_NETTO_PLN"]), Utils.ToDecimal(r["SUMA_VAT_PLN"]) != 0);
                            w["K_24"] = Kwota(Utils.ToDecimal(r["SUMA_VAT_PLN"]), Utils.ToDecimal(r["SUMA_NETTO_PLN"]) != 0);
                        }

                        // K_25 to K_360 are always DBNull in generated rows. These positions reach
                        // the declaration only through grid rows edited by hand or loaded from
                        // stored XML, or through earlier months of a quarter.
                        w["K_25"] = DBNull.Value;
                        w["K_26"] = DBNull.Value;
                        w["K_27"] = DBNull.Value;
                        w["K_28"] = DBNull.Value;
                        w["K_29"] = DBNull.Value;
                        w["K_30"] = DBNull.Value;
                        w["K_31"] = DBNull.Value;
                        w["K_32"] = DBNull.Value;
                        w["K_33"] = DBNull.Value;
                        w["K_34"] = DBNull.Value;
                        w["K_35"] = DBNull.Value;
                        w["K_36"] = DBNull.Value;
                        w["K_360"] = DBNull.Value;

                        // Rows whose type Dokument.Marza accepts also carry the gross header total
                        // as SprzedazVAT_Marza.
                        if (Dokument.Marza(r["ID_DOKUMENT"]))
                            w["SprzedazVAT_Marza"] = Kwota(r["SUMA_BRUTTO_PLN"], false);

                        // A row is dropped when K_10 to K_24 and SprzedazVAT_Marza are all DBNull,
                        // and lp is not advanced, so LpSprzedazy stays consecutive. K_25 to K_360
                        // are left out of the test because this loop always sets them to DBNull.
                        // The row from NewRow was never added, so not calling Rows.Add keeps it
                        // out of the table.
                        if (w["K_10"] == DBNull.Value && w["K_11"] == DBNull.Value && w["K_12"] == DBNull.Value && w["K_13"] == DBNull.Value && w["K_14"] == DBNull.Value && w["K_15"] == DBNull.Value && w["K_16"] == DBNull.Value && w["K_17"] == DBNull.Value && w["K_18"] == DBNull.Value && w["K_19"] == DBNull.Value && w["K_20"] == DBNull.Value && w["K_21"] == DBNull.Value && w["K_22"] == DBNull.Value && w["K_23"] == DBNull.Value && w["K_24"] == DBNull.Value && w["SprzedazVAT_Marza"] == DBNull.Value)
                        {
                            w.CancelEdit();
                        }
                        else
                        {
                            browserPodatekNalezny.DataTable.Rows.Add(w);
                            lp++;
                        }
                    }
                }
            }

            browserPodatekNaliczony.DataTable.Rows.Clear();

            // Purchase rows are numbered from 1 on their own. Every accepted row is kept, so lp
            // advances on each one.
            lp = 1;
            foreach (DataRow r in dt.Rows)
            {
                // Only types accepted by both Dokument.Zakup and Dokument.Handlowy become purchase
                // rows. The merged daily rows have type 20 and go wherever those predicates send
                // that type.
                if (Dokument.Zakup(r["ID_DOKUMENT"]) && Dokument.Handlowy(r["ID_DOKUMENT"]))
                {
                    DataRow w = browserPodatekNaliczony.DataTable.NewRow();

                    w["LpZakupu"] = lp++;
                    w["KodKrajuNadaniaTIN"] = Utils.GetCountry(r["PLATNIK_NIP"].ToString());
                    w["NrDostawcy"] = BrakJesliPusty(NIP(r["PLATNIK_NIP"]));
                    w["NazwaDostawcy"] = BrakJesliPusty(r["PLATNIK_NAZWA"]);
                    w["NrKSeF"] = r["KSEF_REFERENCE_NUMBER"];
                    // With no KSeF reference, margin and RR invoice types get DI and all other
                    // types get BFK.
                    if (r["KSEF_REFERENCE_NUMBER"].ToString() == "")
                    {
                        if (Dokument.Marza(r["ID_DOKUMENT"]) || Dokument.FakturaRR(r["ID_DOKUMENT"]))
                            w["DI"] = 1;
                        else
                            w["BFK"] = 1;
                    }
                    w["DowodZakupu"] = BrakJesliPusty(r["NUMER"]);
                    // DataZakupu takes the issue date and DataWplywu takes the header's sale-date
                    // column.
                    w["DataZakupu"] = Utils.ToDateString(r["DATA_WYSTAWIENIA"]);
                    w["DataWplywu"] = Utils.ToDateString(r["DATA_SPRZEDAZY"]);

                    // Only K_42 and K_43 are filled, from the header's net and tax totals. Each
                    // call's second argument tells whether the other total is nonzero, and the
                    // fixed-asset and correction positions stay DBNull.
                    w["K_40"] = DBNull.Value;
                    w["K_41"] = DBNull.Value;
                    w["K_42"] = Kwota(r["SUMA_NETTO_PLN"], Utils.ToDecimal(r["SUMA_VAT_PLN"]) != 0);
                    w["K_43"] = Kwota(r["SUMA_VAT_PLN"], Utils.ToDecimal(r["SUMA_NETTO_PLN"]) != 0);
                    w["K_44"] = DBNull.Value;
                    w["K_45"] = DBNull.Value;
                    w["K_46"] = DBNull.Value;
                    w["K_47"] = DBNull.Value;

                    browserPodatekNaliczony.DataTable.Rows.Add(w);
                }
            }

            // PodsumujWiersze reads the DataTables, so the totals must be recomputed after both
            // grids are rebuilt.
            PodsumujWiersze();

            // ValueChanged passes true so the visible grids are reopened, while SetDefault passes
            // false.
            if (odswiez)
            {
                browserPodatekNalezny.Open();
                browserPodatekNaliczony.Open();
            }

            browserPodatekNalezny.GridSums[0].Value = this["#PodatekNalezny"].AsDecimal;
            browserPodatekNaliczony.GridSums[0].Value = this["#PodatekNaliczony"].AsDecimal;
        }

        /// <summary>
        /// Sums the register columns, writes the control totals and row counts, and fills P_10 to
        /// P_36, P_360 and P_40 to P_47 through Zaokraglij. It leaves P_37, P_38, P_48 and the
        /// settlement fields alone, so PrzeliczDeklaracje must run after it for those to match.
        /// </summary>
        public void PodsumujWiersze()
        {
            // The filter lists NULL TypDokumentu explicitly, so rows with no type are summed along
            // with every type except FP. These filtered sums feed both the control total and P_10
            // to P_36, so FP rows count in neither.
            var suma = DataFunctions.Sums(browserPodatekNalezny.DataTable, "K_10, K_11, K_12, K_13, K_14, K_15, K_16, K_17, K_18, K_19, K_20, K_21, K_22, K_23, K_24, K_25, K_26, K_27, K_28, K_29, K_30, K_31, K_32, K_33, K_34, K_35, K_36, K_360", "TypDokumentu <> 'FP' OR TypDokumentu IS NULL");
            // An empty filter sums every purchase row.
            var suma2 = DataFunctions.Sums(browserPodatekNaliczony.DataTable, "K_40, K_41, K_42, K_43, K_44, K_45, K_46, K_47", "");

            // For example, K_20 230, K_16 5 and K_35 10 give 230 + 5 - 10 = 225. Because the value
            // is set before the quarter block, it always covers this month's rows only.
            this["#PodatekNalezny"].Value = suma["K_16"] + suma["K_18"] + suma["K_20"] + suma["K_24"] + suma["K_26"] + suma["K_28"] + suma["K_30"] + suma["K_32"] + suma["K_33"] + suma["K_34"] - suma["K_35"] - suma["K_36"] - suma["K_360"];
            this["#PodatekNaliczony"].Value = suma2["K_41"] + suma2["K_43"] + suma2["K_44"] + suma2["K_45"] + suma2["K_46"] + suma2["K_47"];
            // Both counts include every row, FP rows included.
            this["#LiczbaWierszySprzedazy"].Value = browserPodatekNalezny.DataTable.Rows.Count;
            this["#LiczbaWierszyZakupow"].Value = browserPodatekNaliczony.DataTable.Rows.Count;

            browserPodatekNalezny.GridSums[0].Value = this["#PodatekNalezny"].AsDecimal;
            browserPodatekNaliczony.GridSums[0].Value = this["#PodatekNaliczony"].AsDecimal;

            // The declaration part is filled only for the monthly form 5001, or for the quarterly
            // form 6001 in March, June, September or December. For the quarterly form in those
            // months the two previous months' stored registers are added to this month's sums,
            // so the declaration covers the whole quarter. The monthly form covers its own month
            // only.
            if (this["FORM_CODE"].AsInt == 6001 && (this["#Miesiac"].AsInt == 3 || this["#Miesiac"].AsInt == 6 || this["#Miesiac"].AsInt == 9 || this["#Miesiac"].AsInt == 12))
            {
                // Looks up the _JPK_REGISTER entry for form 6001 and the previous month by its
                // PERIOD text: the year, " / " and a two-digit month, so #Miesiac 6 looks for
                // month 05. DATE_CREATE DESC is passed as the order, so with several saved entries
                // the newest comes first. A result of 0 skips the block.
                long l = Utils.ToLong(DataBase.SimpleSelect("ID__JPK_REGISTER", "_JPK_REGISTER", String.Format("FORM_CODE = {0} AND PERIOD = '{1} / {2}'", 6001, this["#Rok"].AsInt, Utils.IntToStringLeadingZeros(this["#Miesiac"].AsInt - 1, 2)), "DATE_CREATE DESC", ""));
                if (l != 0)
                {
                    // The stored form is loaded into a separate editor, its grids are opened and
                    // its own PodsumujWiersze is run, so that its P fields reflect its rows. Its
                    // month is never a quarter end, for example 2 and 1 when #Miesiac is 3, so
                    // that call does not enter this block again. Once the amounts are copied,
                    // e.Rollback is called.
                    EditorDokumentyElektroniczne e = new EditorDokumentyElektroniczne();
                    e.Update(l);
                    JPK_V7x_3 z = e.Formularz as JPK_V7x_3;
                    z.browserPodatekNalezny.Open();
                    z.browserPodatekNaliczony.Open();
                    z.PodsumujWiersze();
                    // The previous month's P values, not its raw K sums, are added into this
                    // month's sums. suma and suma2 thus hold the whole quarter before this form's
                    // P fields are filled below.
                    for (int i = 10; i <= 36; i++)
                        suma["K_" + i.ToString()] += e["#P_" + i.ToString()].AsDecimal;
                    suma["K_360"] += e["#P_360"].AsDecimal;
                    for (int i = 40; i <= 47; i++)
                        suma2["K_" + i.ToString()] += e["#P_" + i.ToString()].AsDecimal;
                    e.Rollback();
                }

                // Same lookup two months back; #Miesiac 12 looks for month 10 and #Miesiac 3 for
                // month 01.
                l = Utils.ToLong(DataBase.SimpleSelect("ID__JPK_REGISTER", "_JPK_REGISTER", String.Format("FORM_CODE = {0} AND PERIOD = '{1} / {2}'", 6001, this["#Rok"].AsInt, Utils.IntToStringLeadingZeros(this["#Miesiac"].AsInt - 2, 2)), "DATE_CREATE DESC", ""));
                if (l != 0)
                {
                    EditorDokumentyElektroniczne e = new EditorDokumentyElektroniczne();
                    e.Update(l);
                    JPK_V7x_3 z = e.Formularz as JPK_V7x_3;
                    z.browserPodatekNalezny.Open();
                    z.browserPodatekNaliczony.Open();
                    z.PodsumujWiersze();
                    for (int i = 10; i <= 36; i++)
                        suma["K_" + i.ToString()] += e["#P_" + i.ToString()].AsDecimal;
                    suma["K_360"] += e["#P_360"].AsDecimal;
                    for (int i = 40; i <= 47; i++)
                        suma2["K_" + i.ToString()] += e["#P_" + i.ToString()].AsDecimal;
                    e.Rollback();
                }
            }

            // Each P field is passed through Zaokraglij from its sum. For P_16, P_18, P_20, P_24
            // and P_43 the second argument is whether the paired base field was set non-null just
            // above, so each base field must be assigned before its tax field.
            this["#P_10"].Value = Zaokraglij(suma["K_10"], false);
            this["#P_11"].Value = Zaokraglij(suma["K_11"], false);
            this["#P_12"].Value = Zaokraglij(suma["K_12"], false);
            this["#P_13"].Value = Zaokraglij(suma["K_13"], false);
            this["#P_14"].Value = Zaokraglij(suma["K_14"], false);
            this["#P_15"].Value = Zaokraglij(suma["K_15"], false);
            this["#P_16"].Value = Zaokraglij(suma["K_16"], !this["#P_15"].IsNull);
            this["#P_17"].Value = Zaokraglij(suma["K_17"], false);
            this["#P_18"].Value = Zaokraglij(suma["K_18"], !this["#P_17"].IsNull);
            this["#P_19"].Value = Zaokraglij(suma["K_19"], false);
            this["#P_20"].Value = Zaokraglij(suma["K_20"], !this["#P_19"].IsNull);
            this["#P_21"].Value = Zaokraglij(suma["K_21"], false);
            this["#P_22"].Value = Zaokraglij(suma["K_22"], false);
            this["#P_23"].Value = Zaokraglij(suma["K_23"], false);
            this["#P_24"].Value = Zaokraglij(suma["K_24"], !this["#P_23"].IsNull);
            this["#P_25"].Value = Zaokraglij(suma["K_25"], false);
            this["#P_26"].Value = Zaokraglij(suma["K_26"], false);

            this["#P_27"].Value = Zaokraglij(suma["K_27"], false);
            this["#P_28"].Value = Zaokraglij(suma["K_28"], false);
            this["#P_29"].Value = Zaokraglij(suma["K_29"], false);
            this["#P_30"].Value = Zaokraglij(suma["K_30"], false);
            this["#P_31"].Value = Zaokraglij(suma["K_31"], false);
            this["#P_32"].Value = Zaokraglij(suma["K_32"], false);
            this["#P_33"].Value = Zaokraglij(suma["K_33"], false);
            this["#P_34"].Value = Zaokraglij(suma["K_34"], false);
            this["#P_35"].Value = Zaokraglij(suma["K_35"], false);
            this["#P_36"].Value = Zaokraglij(suma["K_36"], false);
            this["#P_360"].Value = Zaokraglij(suma["K_360"], false);

            this["#P_40"].Value = Zaokraglij(suma2["K_40"], false);
            this["#P_41"].Value = Zaokraglij(suma2["K_41"], false);
            this["#P_42"].Value = Zaokraglij(suma2["K_42"], false);
            this["#P_43"].Value = Zaokraglij(suma2["K_43"], !this["#P_42"].IsNull);
            this["#P_44"].Value = Zaokraglij(suma2["K_44"], false);
            this["#P_45"].Value = Zaokraglij(suma2["K_45"], false);
            this["#P_46"].Value = Zaokraglij(suma2["K_46"], false);
            this["#P_47"].Value = Zaokraglij(suma2["K_47"], false);
        }

        /// <summary>
        /// Derives totals and the settlement from P fields already filled, using whole-number AsInt
        /// values. For example, P_38 1000 and P_48 1500 with P_49, P_50 and P_52 at 0 give x =
        /// -500, so P_51 = 0 and P_53 = 500. With P_54 200 and P_60 100, P_62 = -(-500 - 0 + 200 +
        /// 100) = 200. With x = 300 instead, P_51 = 300 and P_53, P_60 and P_62 are cleared.
        /// </summary>
        public void PrzeliczDeklaracje()
        {
            this["#P_37"].Value = this["#P_10"].AsInt + this["#P_11"].AsInt + this["#P_13"].AsInt + this["#P_15"].AsInt + this["#P_17"].AsInt + this["#P_19"].AsInt + this["#P_21"].AsInt + this["#P_22"].AsInt + this["#P_23"].AsInt + this["#P_25"].AsInt + this["#P_27"].AsInt + this["#P_29"].AsInt + this["#P_31"].AsInt;
            this["#P_38"].Value = this["#P_16"].AsInt + this["#P_18"].AsInt + this["#P_20"].AsInt + this["#P_24"].AsInt + this["#P_26"].AsInt + this["#P_28"].AsInt + this["#P_30"].AsInt + this["#P_32"].AsInt + this["#P_33"].AsInt + this["#P_34"].AsInt - this["#P_35"].AsInt - this["#P_36"].AsInt - this["#P_360"].AsInt;

            this["#P_48"].Value = this["#P_39"].AsInt + this["#P_41"].AsInt + this["#P_43"].AsInt + this["#P_44"].AsInt + this["#P_45"].AsInt + this["#P_46"].AsInt + this["#P_47"].AsInt;

            // x is the tax due after input tax, the P_49 amount and P_50. Its sign chooses between
            // payment and excess.
            int x = this["#P_38"].AsInt - this["#P_48"].AsInt - this["#P_49"].AsInt - this["#P_50"].AsInt;

            if (x < 0)
            {
                this["#P_51"].Value = 0;
                // The excess in P_53 also includes P_52.
                this["#P_53"].Value = -x + this["#P_52"].AsInt;
                // P_62 is what remains of the excess after the P_54 refund and the P_60 offset. A
                // zero result is cleared so the field stays empty rather than showing 0.
                this["#P_62"].Value = -(x - this["#P_52"].AsInt + this["#P_54"].AsInt + this["#P_60"].AsInt);

                if (this["#P_62"].AsInt == 0)
                    this["#P_62"].Clear();
            }
            else
            {
                // When tax is payable, P_53, P_60 and P_62 are cleared, so any offset typed into
                // P_60 is lost.
                this["#P_51"].Value = x;
                this["#P_53"].Clear();
                this["#P_60"].Clear();
                this["#P_62"].Clear();
            }
        }

        /// <summary>
        /// Enables the declaration fields only when BuildXML will write the Deklaracja part: always
        /// for 5001, and for 6001 only in months 3, 6, 9 and 12. PodsumujWiersze and BuildXML test
        /// the same condition, and all three copies must stay in step.
        /// </summary>
        public void UstawWidocznosc()
        {
            bool widoczne = this["FORM_CODE"].AsInt == 5001 || (this["FORM_CODE"].AsInt == 6001 && (this["#Miesiac"].AsInt == 3 || this["#Miesiac"].AsInt == 6 || this["#Miesiac"].AsInt == 9 || this["#Miesiac"].AsInt == 12));

            // The loop builds names #P_10 to #P_69. Names with a three-digit or text suffix are
            // not reached by it, so they are set one by one below.
            for (int i = 10; i <= 69; i++)
                this["#P_" + i.ToString()].Enabled = widoczne;

            this["#P_360"].Enabled = widoczne;
            this["#P_540"].Enabled = widoczne;
            this["#P_560"].Enabled = widoczne;
            this["#P_660"].Enabled = widoczne;
            this["#P_ORDZU"].Enabled = widoczne;
        }

        /// <summary>
        /// Runs after any field edit. A change of #Rok or #Miesiac rebuilds both registers with the
        /// grids reopened. Only a month change can move between declaration and non-declaration
        /// months, so only it re-runs UstawWidocznosc. PrzeliczDeklaracje runs on every change, so
        /// P_37, P_38, P_48, P_51, P_53 and P_62 follow any edited input.
        /// </summary>
        public override void ValueChanged(EditorField editorField)
        {
            if (editorField.ColumnName == "#Rok" || editorField.ColumnName == "#Miesiac")
            {
                PobierzDokumenty(true);

                if (editorField.ColumnName == "#Miesiac")
                    UstawWidocznosc();
            }

            PrzeliczDeklaracje();
        }

        /// <summary>
        /// Writes the whole JPK document: Naglowek, Podmiot1, the Deklaracja part only in
        /// declaration months, and then the Ewidencja. The Ewidencja holds the sales rows,
        /// SprzedazCtrl, the purchase rows and ZakupCtrl, in that order. Nothing is recalculated
        /// here, so the totals are only as current as the last PodsumujWiersze and
        /// PrzeliczDeklaracje run.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            // 5001 writes the JPK_V7M form code and namespace, and every other code writes
            // JPK_V7K. Both share WariantFormularza 3 and the rest of Naglowek.
            if (this["FORM_CODE"].AsInt == 5001)
            {
                xml.Open("JPK", "xmlns:etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/", "xmlns", "http://crd.gov.pl/wzor/2025/12/19/14090/", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                xml.Open("Naglowek");
                xml.Add("KodFormularza", "JPK_VAT", "kodSystemowy", "JPK_V7M (3)", "wersjaSchemy", "1-0E");
            }
            else
            {
                xml.Open("JPK", "xmlns:etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/", "xmlns", "http://crd.gov.pl/wzor/2025/12/19/14089/", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                xml.Open("Naglowek");
                xml.Add("KodFormularza", "JPK_VAT", "kodSystemowy", "JPK_V7K (3)", "wersjaSchemy", "1-0E");
            }

            xml.Add("WariantFormularza", 3);
            xml.Add("DataWytworzeniaJPK", Utils.ToDateTimeJPKString());
            xml.Add("NazwaSystemu", "Pakiet Przedsiębiorcy");
            // CelZlozenia carries the attribute poz with the value P_7.
            xml.Add("CelZlozenia", this["#CelZlozenia"].AsInt, true, "poz", "P_7");
            xml.Add("KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Add("Rok", this["#Rok"].AsInt);
            xml.Add("Miesiac", this["#Miesiac"].AsInt);
            xml.Close("Naglowek");

            xml.Open("Podmiot1", "rola", "Podatnik");

            // This uses the same setting as Create, so the branch reads the fields Create
            // registered. OsobaFizyczna puts the etd prefix on the identity elements but not on
            // Email or Telefon.
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false))
            {
                xml.Open("OsobaNiefizyczna");
                xml.Add("NIP", this["#NIP"].AsString);
                xml.Add("PelnaNazwa", this["#PelnaNazwa"].AsString);
                xml.Add("Email", this["#Email"].AsString);
                xml.Add("Telefon", this["#Telefon"].AsString);
                xml.Close("OsobaNiefizyczna");
            }
            else
            {
                xml.Open("OsobaFizyczna");
                xml.Add("etd:NIP", this["#NIP"].AsString);
                xml.Add("etd:ImiePierwsze", this["#ImiePierwsze"].AsString);
                xml.Add("etd:Nazwisko", this["#Nazwisko"].AsString);
                xml.Add("etd:DataUrodzenia", Utils.ToDateString(this["#DataUrodzenia"].Value));
                xml.Add("Email", this["#Email"].AsString);
                xml.Add("Telefon", this["#Telefon"].AsString);
                xml.Close("OsobaFizyczna");
            }

            xml.Close("Podmiot1");

            // Same condition as UstawWidocznosc. For 6001 outside quarter-end months the
            // Deklaracja part is left out entirely, and only Naglowek, Podmiot1 and the Ewidencja
            // are written.
            if (this["FORM_CODE"].AsInt == 5001 || (this["FORM_CODE"].AsInt == 6001 && (this["#Miesiac"].AsInt == 3 || this["#Miesiac"].AsInt == 6 || this["#Miesiac"].AsInt == 9 || this["#Miesiac"].AsInt == 12)))
            {
                xml.Open("Deklaracja");
                xml.Open("Naglowek");

                // 5001 declares VAT-7 with variant 23. Other codes declare VAT-7K with variant 17
                // and add Kwartal from Utils.MonthToQuarter of #Miesiac.
                if (this["FORM_CODE"].AsInt == 5001)
                {
                    xml.Add("KodFormularzaDekl", "VAT-7", "kodSystemowy", "VAT-7 (23)", "kodPodatku", "VAT", "rodzajZobowiazania", "Z", "wersjaSchemy", "1-0E");
                    xml.Add("WariantFormularzaDekl", 23);
                }
                else
                {
                    xml.Add("KodFormularzaDekl", "VAT-7K", "kodSystemowy", "VAT-7K (17)", "kodPodatku", "VAT", "rodzajZobowiazania", "Z", "wersjaSchemy", "1-0E");
                    xml.Add("WariantFormularzaDekl", 17);
                    xml.Add("Kwartal", Utils.MonthToQuarter(this["#Miesiac"].AsInt));
                }

                xml.Close("Naglowek");
                xml.Open("PozycjeSzczegolowe");
                // Amounts are written as the fields' string form, in fixed element order.
                xml.Add("P_10", this["#P_10"].AsString);
                xml.Add("P_11", this["#P_11"].AsString);
                xml.Add("P_12", this["#P_12"].AsString);
                xml.Add("P_13", this["#P_13"].AsString);
                xml.Add("P_14", this["#P_14"].AsString);
                xml.Add("P_15", this["#P_15"].AsString);
                xml.Add("P_16", this["#P_16"].AsString);
                xml.Add("P_17", this["#P_17"].AsString);
                xml.Add("P_18", this["#P_18"].AsString);
                xml.Add("P_19", this["#P_19"].AsString);
                xml.Add("P_20", this["#P_20"].AsString);
                xml.Add("P_21", this["#P_21"].AsString);
                xml.Add("P_22", this["#P_22"].AsString);
                xml.Add("P_23", this["#P_23"].AsString);
                xml.Add("P_24", this["#P_24"].AsString);
                xml.Add("P_25", this["#P_25"].AsString);
                xml.Add("P_26", this["#P_26"].AsString);
                xml.Add("P_27", this["#P_27"].AsString);
                xml.Add("P_28", this["#P_28"].AsString);
                xml.Add("P_29", this["#P_29"].AsString);
                xml.Add("P_30", this["#P_30"].AsString);
                xml.Add("P_31", this["#P_31"].AsString);
                xml.Add("P_32", this["#P_32"].AsString);
                xml.Add("P_33", this["#P_33"].AsString);
                xml.Add("P_34", this["#P_34"].AsString);
                xml.Add("P_35", this["#P_35"].AsString);
                xml.Add("P_36", this["#P_36"].AsString);
                xml.Add("P_360", this["#P_360"].AsString);
                xml.Add("P_37", this["#P_37"].AsString);
                xml.Add("P_38", this["#P_38"].AsString);

                xml.Add("P_39", this["#P_39"].AsString);
                xml.Add("P_40", this["#P_40"].AsString);
                xml.Add("P_41", this["#P_41"].AsString);
                xml.Add("P_42", this["#P_42"].AsString);
                xml.Add("P_43", this["#P_43"].AsString);
                xml.Add("P_44", this["#P_44"].AsString);
                xml.Add("P_45", this["#P_45"].AsString);
                xml.Add("P_46", this["#P_46"].AsString);
                xml.Add("P_47", this["#P_47"].AsString);
                xml.Add("P_48", this["#P_48"].AsString);
                xml.Add("P_49", this["#P_49"].AsString);
                xml.Add("P_50", this["#P_50"].AsString);
                xml.Add("P_51", this["#P_51"].AsString);
                xml.Add("P_52", this["#P_52"].AsString);
                xml.Add("P_53", this["#P_53"].AsString);
                xml.Add("P_54", this["#P_54"].AsString);

                // Checkbox positions are written only when set, always with the value 1.
                if (this["#P_540"].AsBoolean)
                    xml.Add("P_540", 1);

                if (this["#P_55"].AsBoolean)
                    xml.Add("P_55", 1);

                if (this["#P_56"].AsBoolean)
                    xml.Add("P_56", 1);

                if (this["#P_560"].AsBoolean)
                    xml.Add("P_560", 1);

                if (this["#P_58"].AsBoolean)
                    xml.Add("P_58", 1);

                if (this["#P_59"].AsBoolean)
                    xml.Add("P_59", 1);

                xml.Add("P_60", this["#P_60"].AsString);
                xml.Add("P_61", this["#P_61"].AsString);
                xml.Add("P_62", this["#P_62"].AsString);

                if (this["#P_63"].AsBoolean)
                    xml.Add("P_63", 1);

                if (this["#P_64"].AsBoolean)
                    xml.Add("P_64", 1);

                if (this["#P_65"].AsBoolean)
                    xml.Add("P_65", 1);

                if (this["#P_66"].AsBoolean)
                    xml.Add("P_66", 1);

                if (this["#P_660"].AsBoolean)
                    xml.Add("P_660", 1);

                if (this["#P_67"].AsBoolean)
                    xml.Add("P_67", 1);

                xml.Add("P_68", this["#P_68"].AsString);
                xml.Add("P_69", this["#P_69"].AsString);
                xml.Add("P_ORDZU", this["#P_ORDZU"].AsString);
                xml.Close("PozycjeSzczegolowe");
                // Pouczenia is always written with the value 1.
                xml.Add("Pouczenia", 1);
                xml.Close("Deklaracja");
            }

            xml.Open("Ewidencja");

            // Rows are written in DataTable order, with LpSprzedazy as stored in each row.
            foreach (DataRow r in browserPodatekNalezny.DataTable.Rows)
            {
                xml.Open("SprzedazWiersz");

                xml.Add("LpSprzedazy", r["LpSprzedazy"]);
                xml.Add("KodKrajuNadaniaTIN", r["KodKrajuNadaniaTIN"]);
                xml.Add("NrKontrahenta", r["NrKontrahenta"]);
                xml.Add("NazwaKontrahenta", r["NazwaKontrahenta"]);
                xml.Add("DowodSprzedazy", r["DowodSprzedazy"]);
                xml.Add("DataWystawienia", r["DataWystawienia"]);
                xml.Add("DataSprzedazy", r["DataSprzedazy"]);
                xml.Add("NrKSeF", r["NrKSeF"]);

                // OFF, BFK and DI go through Utils.ToBool. PobierzDokumenty never sets OFF, so it
                // carries a value only when a row is edited or loaded with it.
                xml.Add("OFF", Utils.ToBool(r["OFF"]));
                xml.Add("BFK", Utils.ToBool(r["BFK"]));
                xml.Add("DI", Utils.ToBool(r["DI"]));

                xml.Add("TypDokumentu", r["TypDokumentu"]);
                xml.Add("GTU_01", Utils.ToBool(r["GTU_01"]));
                xml.Add("GTU_02", Utils.ToBool(r["GTU_02"]));
                xml.Add("GTU_03", Utils.ToBool(r["GTU_03"]));
                xml.Add("GTU_04", Utils.ToBool(r["GTU_04"]));
                xml.Add("GTU_05", Utils.ToBool(r["GTU_05"]));
                xml.Add("GTU_06", Utils.ToBool(r["GTU_06"]));
                xml.Add("GTU_07", Utils.ToBool(r["GTU_07"]));
                xml.Add("GTU_08", Utils.ToBool(r["GTU_08"]));
                xml.Add("GTU_09", Utils.ToBool(r["GTU_09"]));
                xml.Add("GTU_10", Utils.ToBool(r["GTU_10"]));
                xml.Add("GTU_11", Utils.ToBool(r["GTU_11"]));
                xml.Add("GTU_12", Utils.ToBool(r["GTU_12"]));
                xml.Add("GTU_13", Utils.ToBool(r["GTU_13"]));
                xml.Add("WSTO_EE", Utils.ToBool(r["WSTO_EE"]));
                xml.Add("IED", Utils.ToBool(r["IED"]));
                xml.Add("TP", Utils.ToBool(r["TP"]));
                xml.Add("TT_WNT", Utils.ToBool(r["TT_WNT"]));
                xml.Add("TT_D", Utils.ToBool(r["TT_D"]));
                xml.Add("MR_T", Utils.ToBool(r["MR_T"]));
                xml.Add("MR_UZ", Utils.ToBool(r["MR_UZ"]));
                xml.Add("I_42", Utils.ToBool(r["I_42"]));
                xml.Add("I_63", Utils.ToBool(r["I_63"]));
                xml.Add("B_SPV", Utils.ToBool(r["B_SPV"]));
                xml.Add("B_SPV_DOSTAWA", Utils.ToBool(r["B_SPV_DOSTAWA"]));
                xml.Add("B_MPV_PROWIZJA", Utils.ToBool(r["B_MPV_PROWIZJA"]));

                // PobierzDokumenty does not set these three columns. They are written from
                // whatever the row holds.
                xml.Add("KorektaPodstawyOpodt", r["KorektaPodstawyOpodt"]);
                xml.Add("TerminPlatnosci", r["TerminPlatnosci"]);
                xml.Add("DataZaplaty", r["DataZaplaty"]);

                xml.Add("K_10", r["K_10"]);
                xml.Add("K_11", r["K_11"]);
                xml.Add("K_12", r["K_12"]);
                xml.Add("K_13", r["K_13"]);
                xml.Add("K_14", r["K_14"]);
                xml.Add("K_15", r["K_15"]);
                xml.Add("K_16", r["K_16"]);
                xml.Add("K_17", r["K_17"]);
                xml.Add("K_18", r["K_18"]);
                xml.Add("K_19", r["K_19"]);
                xml.Add("K_20", r["K_20"]);
                xml.Add("K_21", r["K_21"]);
                xml.Add("K_22", r["K_22"]);
                xml.Add("K_23", r["K_23"]);
                xml.Add("K_24", r["K_24"]);
                xml.Add("K_25", r["K_25"]);
                xml.Add("K_26", r["K_26"]);
                xml.Add("K_27", r["K_27"]);
                xml.Add("K_28", r["K_28"]);
                xml.Add("K_29", r["K_29"]);
                xml.Add("K_30", r["K_30"]);
                xml.Add("K_31", r["K_31"]);
                xml.Add("K_32", r["K_32"]);
                xml.Add("K_33", r["K_33"]);
                xml.Add("K_34", r["K_34"]);
                xml.Add("K_35", r["K_35"]);
                xml.Add("K_36", r["K_36"]);
                xml.Add("K_360", r["K_360"]);
                xml.Add("SprzedazVAT_Marza", r["SprzedazVAT_Marza"]);

                xml.Close("SprzedazWiersz");
            }

            // The control block follows the last sales row and uses the count and total that
            // PodsumujWiersze last stored.
            xml.Open("SprzedazCtrl");
            xml.Add("LiczbaWierszySprzedazy", this["#LiczbaWierszySprzedazy"].AsInt, true);
            xml.Add("PodatekNalezny", this["#PodatekNalezny"].AsDecimal, true);
            xml.Close("SprzedazCtrl");

            foreach (DataRow r in browserPodatekNaliczony.DataTable.Rows)
            {
                xml.Open("ZakupWiersz");

                xml.Add("LpZakupu", r["LpZakupu"]);
                xml.Add("KodKrajuNadaniaTIN", r["KodKrajuNadaniaTIN"]);
                xml.Add("NrDostawcy", r["NrDostawcy"]);
                xml.Add("NazwaDostawcy", r["NazwaDostawcy"]);
                xml.Add("DowodZakupu", r["DowodZakupu"]);
                xml.Add("DataZakupu", r["DataZakupu"]);
                xml.Add("DataWplywu", r["DataWplywu"]);

                xml.Add("NrKSeF", r["NrKSeF"]);

                xml.Add("OFF", Utils.ToBool(r["OFF"]));
                xml.Add("BFK", Utils.ToBool(r["BFK"]));
                xml.Add("DI", Utils.ToBool(r["DI"]));

                // PobierzDokumenty sets neither DokumentZakupu nor IMP, nor ZakupVAT_Marza further
                // down. They are written from whatever the row holds.
                xml.Add("DokumentZakupu", r["DokumentZakupu"]);
                xml.Add("IMP", r["IMP"]);

                xml.Add("K_40", r["K_40"]);
                xml.Add("K_41", r["K_41"]);
                xml.Add("K_42", r["K_42"]);
                // The third argument is whether K_42 has any text in this row.
                xml.Add("K_43", r["K_43"], r["K_42"].ToString().Length > 0);
                xml.Add("K_44", r["K_44"]);
                xml.Add("K_45", r["K_45"]);
                xml.Add("K_46", r["K_46"]);
                xml.Add("K_47", r["K_47"]);
                xml.Add("ZakupVAT_Marza", r["ZakupVAT_Marza"]);

                xml.Close("ZakupWiersz");
            }

            // The purchase control block follows the last purchase row and uses the stored count
            // and total.
            xml.Open("ZakupCtrl");
            xml.Add("LiczbaWierszyZakupow", this["#LiczbaWierszyZakupow"].AsInt, true);
            xml.Add("PodatekNaliczony", this["#PodatekNaliczony"].AsDecimal, true);
            xml.Close("ZakupCtrl");

            xml.Close("Ewidencja");

            xml.Close("JPK");
        }
    }
}
