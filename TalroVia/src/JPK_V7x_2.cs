/*
 * Lays out, fills and serialises the editor form for the monthly (FORM_CODE 3001) or quarterly VAT
 * file. Create adds the fields. For a saved document it also reloads both register grids from the
 * stored XML, while SetDefault and any change of year or month rebuild them through
 * PobierzDokumenty from the NAGLOWEK and ZESTAWIENIE_VAT tables. PodsumujWiersze totals the
 * register columns into the declaration P_ fields and control totals, and PrzeliczDeklaracje
 * derives the sums and the payable or surplus amounts from them. UstawWidocznosc enables the
 * declaration fields only for monthly or quarter-end periods, and BuildXML writes everything out.
 */
using Galnevex.Library;
using TalroVia.Faktura;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TalroVia
{
    /// <summary>
    /// Form editor whose two register browsers hold the sales and purchase rows. The declaration
    /// values live in editor fields addressed by names such as "#P_10" and are read and written
    /// through this[...].
    /// </summary>
    public class JPK_V7x_2 : EdytorFormularzy
    {
        /// <summary>
        /// Sales register grid. Its DataTable rows become SprzedazWiersz elements in BuildXML, and
        /// its K_10 to K_36 columns are summed into P_10 to P_36.
        /// </summary>
        private BrowserJPKV7x2PodatekNalezny browserPodatekNalezny;
        /// <summary>
        /// Purchase register grid. Its rows become ZakupWiersz elements, and its K_40 to K_47
        /// columns are summed into P_40 to P_47.
        /// </summary>
        private BrowserJPKV7x2PodatekNaliczony browserPodatekNaliczony;

        /// <summary>
        /// Both browsers are created here with this form as their owner. Create, PobierzDokumenty,
        /// PodsumujWiersze and BuildXML all dereference them, so they must exist before any of
        /// those run.
        /// </summary>
        public JPK_V7x_2(Editor editor) : base(editor)
        {
            editor.SetDefaultSize(800, 600);

            browserPodatekNalezny = new BrowserJPKV7x2PodatekNalezny(this);
            browserPodatekNaliczony = new BrowserJPKV7x2PodatekNaliczony(this);
        }

        /// <summary>
        /// Adds every section, separator and field in display order, then loads the register grids
        /// and sets which fields are enabled. Only FORM_CODE 3001 gets the monthly section title;
        /// any other code gets the quarterly one, not just 4001.
        /// </summary>
        public override void Create()
        {
            if (this["FORM_CODE"].AsInt == 3001)
            {
                AddSection("JPK_V7M");
            }
            else
            {
                AddSection("JPK_V7K");
            }

            AddSeparator("A. MIEJSCE I CEL SKŁADANIA DEKLARACJI");

            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia());
            AddDataField("Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA");
            // #Rok and #Miesiac drive the period filter in PobierzDokumenty and the quarter-end
            // checks elsewhere. ValueChanged requeries the registers whenever either of them
            // changes.
            AddDataField("Rok", "#Rok", new Years("DATA_SPRZEDAZY", "NAGLOWEK"));
            AddDataField("Miesiąc", "#Miesiac", new Months());

            AddSeparator("B. DANE PODATNIKA");

            // Which taxpayer fields exist depends on this setting. BuildXML reads the same setting
            // to choose between the OsobaNiefizyczna and OsobaFizyczna blocks, so the fields it
            // reads match the ones created here as long as the setting is the same at both times.
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna"))
            {
                AddDataField("NIP", "#NIP", EditorFieldType.NIP);
                AddDataField("Pełna nazwa", "#PelnaNazwa", EditorFieldType.Text, true, 240);
            }
            else
            {
                AddDataField("NIP", "#NIP", EditorFieldType.NIP);
                AddDataField("Imię", "#ImiePierwsze", EditorFieldType.Text, true, 30);
                AddDataField("Nazwisko", "#Nazwisko", EditorFieldType.Text, true, 81);
                AddDataField("Data urodzenia", "#DataUrodzenia", EditorFieldType.Date);
            }
            AddDataField("Email", "#Email", EditorFieldType.Email, true, 255);
            AddDataField("Telefon", "#Telefon", EditorFieldType.Text, false, 16);

            AddSeparator("C. ROZLICZENIE PODATKU NALEŻNEGO");

            // P_10 to P_36 are overwritten by PodsumujWiersze from the sales column with the same
            // number (K_10 into P_10 and so on), so manual edits here last only until the next
            // reload. P_37 and P_38 are computed by PrzeliczDeklaracje.
            AddDataField("P_10: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, zwolnionych od podatku", "#P_10", EditorFieldType.Integer, false, 0);
            AddDataField("P_11: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług poza terytorium kraju", "#P_11", EditorFieldType.Integer, false, 0);
            AddDataField("P_12: Wysokość podstawy opodatkowania z tytułu świadczenia usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", "#P_12", EditorFieldType.Integer, false, 0);
            AddDataField("P_13: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 0%", "#P_13", EditorFieldType.Integer, false, 0);
            AddDataField("P_14: Wysokość podstawy opodatkowania z tytułu dostawy towarów, o której mowa w art. 129 ustawy", "#P_14", EditorFieldType.Integer, false, 0);
            AddDataField("P_15: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_15", EditorFieldType.Integer, false, 0);
            AddDataField("P_16: Wysokość podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 5%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_16", EditorFieldType.Integer, false, 0);
            AddDataField("P_17: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_17", EditorFieldType.Integer, false, 0);
            AddDataField("P_18: Wysokość podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 7% albo 8%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_18", EditorFieldType.Integer, false, 0);
            AddDataField("P_19: Wysokość podstawy opodatkowania z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_19", EditorFieldType.Integer, false, 0);
            AddDataField("P_20: Wysokość podatku należnego z tytułu dostawy towarów oraz świadczenia usług na terytorium kraju, opodatkowanych stawką 22% albo 23%, oraz korekty dokonanej zgodnie z art. 89a ust. 1 i 4 ustawy", "#P_20", EditorFieldType.Integer, false, 0);
            AddDataField("P_21: Wysokość podstawy opodatkowania z tytułu wewnątrzwspólnotowej dostawy towarów", "#P_21", EditorFieldType.Integer, false, 0);
            AddDataField("P_22: Wysokość podstawy opodatkowania z tytułu eksportu towarów", "#P_22", EditorFieldType.Integer, false, 0);
            AddDataField("P_23: Wysokość podstawy opodatkowania z tytułu wewnątrzwspólnotowego nabycia towarów", "#P_23", EditorFieldType.Integer, false, 0);
            AddDataField("P_24: Wysokość podatku należnego z tytułu wewnątrzwspólnotowego nabycia towarów", "#P_24", EditorFieldType.Integer, false, 0);
            AddDataField("P_25: Wysokość podstawy opodatkowania z tytułu importu towarów rozliczanego zgodnie z art. 33a ustawy", "#P_25", EditorFieldType.Integer, false, 0);
            AddDataField("P_26: Wysokość podatku należnego z tytułu importu towarów rozliczanego zgodnie z art. 33a ustawy", "#P_26", EditorFieldType.Integer, false, 0);
            AddDataField("P_27: Wysokość podstawy opodatkowania z tytułu importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_27", EditorFieldType.Integer, false, 0);
            AddDataField("P_28: Wysokość podatku należnego z tytułu importu usług, z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_28", EditorFieldType.Integer, false, 0);
            AddDataField("P_29: Wysokość podstawy opodatkowania z tytułu importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_29", EditorFieldType.Integer, false, 0);
            AddDataField("P_30: Wysokość podatku należnego z tytułu importu usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_30", EditorFieldType.Integer, false, 0);
            AddDataField("P_31: Wysokość podstawy opodatkowania z tytułu dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "#P_31", EditorFieldType.Integer, false, 0);
            AddDataField("P_32: Wysokość podatku należnego z tytułu dostawy towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy", "#P_32", EditorFieldType.Integer, false, 0);
            AddDataField("P_33: Wysokość podatku należnego od towarów objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", "#P_33", EditorFieldType.Integer, false, 0);
            AddDataField("P_34: Wysokość zwrotu odliczonej lub zwróconej kwoty wydanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", "#P_34", EditorFieldType.Integer, false, 0);
            AddDataField("P_35: Wysokość podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazana w wysokości podatku należnego z tytułu określonego w P_24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", "#P_35", EditorFieldType.Integer, false, 0);
            AddDataField("P_36: Wysokość podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5b ustawy", "#P_36", EditorFieldType.Integer, false, 0);
            // Filled by PrzeliczDeklaracje. P_12 and P_14 are not part of that sum, so an amount
            // present only in those fields does not raise P_37.
            AddDataField("P_37: Łączna wysokość podstawy opodatkowania. Suma kwot z P_10, P_11, P_13, P_15, P_17, P_19, P_21, P_22, P_23, P_25, P_27, P_29, P_31", "#P_37", EditorFieldType.Integer, false, 0);
            AddDataField("P_38: Łączna wysokość podatku należnego. Suma kwot z P_16, P_18, P_20, P_24, P_26, P_28, P_30, P_32, P_33, P_34 pomniejszona o kwotę z P_35 i P_36", "#P_38", EditorFieldType.Integer, true, 0);

            AddSeparator("D. ROZLICZENIE PODATKU NALICZONEGO");

            AddSeparator("D.1. PRZENIESIENIA");

            // P_39 is never filled from the registers. It only enters the P_48 sum in
            // PrzeliczDeklaracje, so a value typed here changes the settlement directly.
            AddDataField("P_39: Wysokość nadwyżki podatku naliczonego nad należnym z poprzedniej deklaracji", "#P_39", EditorFieldType.Integer, false, 0);

            AddSeparator("D.2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");

            // P_40 to P_47 come from purchase columns K_40 to K_47 in PodsumujWiersze.
            // PobierzDokumenty gives amounts only to K_42 and K_43 and sets the others to DBNull.
            AddDataField("P_40: Wartość netto z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "#P_40", EditorFieldType.Integer, false, 0);
            AddDataField("P_41: Wysokość podatku naliczonego z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "#P_41", EditorFieldType.Integer, false, 0);
            AddDataField("P_42: Wartość netto z tytułu nabycia pozostałych towarów i usług", "#P_42", EditorFieldType.Integer, false, 0);

            AddSeparator("D.3. PODATEK NALICZONY - DO ODLICZENIA (w zł)");

            AddDataField("P_43: Wysokość podatku naliczonego z tytułu nabycia pozostałych towarów i usług", "#P_43", EditorFieldType.Integer, false, 0);
            AddDataField("P_44: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "#P_44", EditorFieldType.Integer, false, 0);
            AddDataField("P_45: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego od nabycia pozostałych towarów i usług", "#P_45", EditorFieldType.Integer, false, 0);
            AddDataField("P_46: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", "#P_46", EditorFieldType.Integer, false, 0);
            AddDataField("P_47: Wysokość podatku naliczonego z tytułu korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", "#P_47", EditorFieldType.Integer, false, 0);
            // Computed in PrzeliczDeklaracje from P_39, P_41 and P_43 to P_47.
            AddDataField("P_48: Łączna wysokość podatku naliczonego do odliczenia. Suma kwot z P_39, P_41, P_43, P_44, P_45, P_46 i P_47", "#P_48", EditorFieldType.Integer, false, 0);

            AddSeparator("E. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU (w zł)");

            // P_49, P_50, P_52, P_54 and P_60 are entered by hand and feed the payable-or-surplus
            // split in PrzeliczDeklaracje. That method writes P_51, P_53 and P_62, and it clears
            // P_60 when tax is payable.
            AddDataField("P_49: Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym pomniejszająca wysokość podatku należnego", "#P_49", EditorFieldType.Integer, false, 0);
            AddDataField("P_50: Wysokość podatku objęta zaniechaniem poboru", "#P_50", EditorFieldType.Integer, false, 0);
            AddDataField("P_51: Wysokość podatku podlegająca wpłacie do urzędu skarbowego", "#P_51", EditorFieldType.Integer, false, 0);
            AddDataField("P_52: Kwota wydana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym przysługująca do zwrotu w danym okresie rozliczeniowym lub powiększająca wysokość podatku naliczonego do przeniesienia na następny okres rozliczeniowy", "#P_52", EditorFieldType.Integer, false, 0);
            AddDataField("P_53: Wysokość nadwyżki podatku naliczonego nad należnym", "#P_53", EditorFieldType.Integer, false, 0);
            AddDataField("P_54: Wysokość nadwyżki podatku naliczonego nad należnym do zwrotu na rachunek wskazany przez podatnika", "#P_54", EditorFieldType.Integer, false, 0);
            // Checkbox positions. BuildXML writes each one as 1 only when it is checked and leaves
            // it out otherwise.
            AddDataField("P_540: Zwrot na rachunek rozliczeniowy podatnika w terminie 15 dni", "#P_540", EditorFieldType.Boolean, false, 0);
            AddDataField("P_55: Zwrot na rachunek VAT podatnika w terminie 25 dni", "#P_55", EditorFieldType.Boolean, false, 0);
            AddDataField("P_56: Zwrot na rachunek rozliczeniowy podatnika w terminie 25 dni (art. 87 ust. 6 ustawy)", "#P_56", EditorFieldType.Boolean, false, 0);
            AddDataField("P_560: Zwrot na rachunek rozliczeniowy podatnika w terminie 40 dni", "#P_560", EditorFieldType.Boolean, false, 0);
            AddDataField("P_57: Zwrot na rachunek rozliczeniowy podatnika w terminie 60 dni", "#P_57", EditorFieldType.Boolean, false, 0);
            AddDataField("P_58: Zwrot na rachunek rozliczeniowy podatnika w terminie 180 dni", "#P_58", EditorFieldType.Boolean, false, 0);
            AddDataField("P_59: Zaliczenie zwrotu podatku na poczet przyszłych zobowiązań podatkowych", "#P_59", EditorFieldType.Boolean, false, 0);
            AddDataField("P_60: Wysokość zwrotu do zaliczenia na poczet przyszłych zobowiązań podatkowych", "#P_60", EditorFieldType.Integer, false, 0);
            AddDataField("P_61: Rodzaj przyszłego zobowiązania podatkowego", "#P_61", EditorFieldType.Text, false, 240);
            AddDataField("P_62: Wysokość nadwyżki podatku naliczonego nad należnym do przeniesienia na następny okres rozliczeniowy", "#P_62", EditorFieldType.Integer, false, 0);

            AddSeparator("F. INFORMACJE DODATKOWE");

            // These flags are also written only when checked. P_68, P_69 and P_ORDZU are written
            // as their stored text.
            AddDataField("P_63: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 119 ustawy", "#P_63", EditorFieldType.Boolean, false, 0);
            AddDataField("P_64: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 120 ust. 4 lub 5 ustawy", "#P_64", EditorFieldType.Boolean, false, 0);
            AddDataField("P_65: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 122 ustawy", "#P_65", EditorFieldType.Boolean, false, 0);
            AddDataField("P_66: Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 136 ustawy", "#P_66", EditorFieldType.Boolean, false, 0);
            AddDataField("P_660: Podatnik ułatwiał w okresie rozliczeniowym dokonanie czynności, o których mowa w art. 109b ust. 4 ustawy", "#P_660", EditorFieldType.Boolean, false, 0);
            AddDataField("P_67: Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "#P_67", EditorFieldType.Boolean, false, 0);
            AddDataField("P_68: Wysokość korekty podstawy opodatkowania, o której mowa w art. 89a ust. 1 ustawy", "#P_68", EditorFieldType.Integer, false, 0);
            AddDataField("P_69: Wysokość korekty podatku należnego, o której mowa w art. 89a ust. 1 ustawy", "#P_69", EditorFieldType.Integer, false, 0);
            AddDataField("P_ORDZU: Uzasadnienie przyczyn złożenia korekty", "#P_ORDZU", EditorFieldType.Text, false, 3500);

            // The grid sections follow the declaration fields. The summary section holds the row
            // counts and tax totals that PodsumujWiersze writes and that BuildXML emits in
            // SprzedazCtrl and ZakupCtrl.
            AddSection("Ewidencja podatku należnego", browserPodatekNalezny);
            AddSection("Ewidencja podatku naliczonego", browserPodatekNaliczony);
            AddSection("Podsumowanie");
            AddSeparator("SUMA PODATKU NALEŻNEGO");
            AddDataField("Liczba wierszy ewidencji w zakresie rozliczenia podatku należnego, w okresie którego dotyczy JPK. Jeżeli ewidencja nie zawiera wierszy należy wykazać 0", "#LiczbaWierszySprzedazy", EditorFieldType.Integer, false, 0);
            AddDataField("Podatek należny według ewidencji w okresie, którego dotyczy JPK - suma kwot z K_16, K_18, K_20, K_24, K_26, K_28, K_30, K_32, K_33 i K_34 pomniejszona o kwotę z K_35 i K_36, z wyłączeniem faktur, o których mowa w art. 109 ust. 3d ustawy (oznaczonych FP). Jeżeli w ewidencji nie wypełniono żadnego ze wskazanych elementów, wówczas należy wykazać 0.00", "#PodatekNalezny", EditorFieldType.Decimal, false, 0);
            AddSeparator("SUMA PODATKU NALICZONEGO");
            AddDataField("Liczba wierszy ewidencji w zakresie rozliczenia podatku naliczonego, w okresie którego dotyczy JPK. Jeżeli ewidencja nie zawiera wierszy należy wykazać 0", "#LiczbaWierszyZakupow", EditorFieldType.Integer, false, 0);
            AddDataField("Razem kwota podatku naliczonego do odliczenia - suma kwot z K_41, K_43, K_44, K_45, K_46, K_47. Jeżeli w ewidencji nie wypełniono żadnego ze wskazanych elementów, wówczas należy wykazać 0.00", "#PodatekNaliczony", EditorFieldType.Decimal, false, 0);

            // For a saved document the grids are refilled from the stored XML, not the database.
            // Opening an existing file therefore shows the register rows as they were saved, not
            // the current invoices.
            browserPodatekNalezny.XML = this["XML"].AsString;
            browserPodatekNaliczony.XML = this["XML"].AsString;

            // The footer sums are read from the PodatekNalezny and PodatekNaliczony tags of that
            // same XML, because PodsumujWiersze is not run on this path.
            browserPodatekNalezny.GridSums[0].Value = Utils.ToDecimal(Utils.GetXMLTag(this["XML"].AsString, "PodatekNalezny"));
            browserPodatekNaliczony.GridSums[0].Value = Utils.ToDecimal(Utils.GetXMLTag(this["XML"].AsString, "PodatekNaliczony"));

            // Must follow the AddDataField calls, because it sets Enabled on fields by name.
            UstawWidocznosc();
        }

        /// <summary>
        /// Fills a new document. The period is the current year and month, and company data comes
        /// from the DaneFirmy settings, with the NIP passed through Utils.OnlyNumbers.
        /// </summary>
        public override void SetDefault()
        {
            this["#Rok"].Value = Now.Year;
            this["#Miesiac"].Value = Now.Month;
            this["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            this["#Email"].Value = Settings.ReadString("DaneFirmy", "Email", "");
            this["#Telefon"].Value = Settings.ReadString("DaneFirmy", "Telefon", "");

            // The order matters: PobierzDokumenty fills P_10 to P_47 through PodsumujWiersze, and
            // PrzeliczDeklaracje then totals those fields. The false argument skips reopening the
            // browsers.
            PobierzDokumenty(false);

            PrzeliczDeklaracje();
            UstawWidocznosc();
        }

        /// <summary>
        /// Tests one bit of an integer flag column and returns true when bit oznaczenie is set.
        /// With GTU = 6 (binary 110), bit 1 gives 6 &amp; 2 = 2, whose sign is 1, so true; bit 3
        /// gives 6 &amp; 8 = 0, so false. Because of Math.Abs, bit 31, which makes the int
        /// negative, also counts as set.
        /// </summary>
        private bool Oznaczenie(object wartosc, int oznaczenie)
        {
            return Math.Abs(Math.Sign(Utils.ToInt(wartosc) & (1 << oznaczenie))) == 1;
        }

        /// <summary>
        /// Normalises a counterparty tax number for the register columns. The value is trimmed and
        /// upper-cased. A leading two-letter prefix is dropped only when both of the first two
        /// characters are A to Z, and the rest goes through Utils.OnlyNumbersAndLetters. So
        /// "PL1234" loses "PL", but "P1234" keeps its letter because its second character is a
        /// digit.
        /// </summary>
        private string NIP(object nip)
        {
            string value = nip.ToString().Trim().ToUpper();

            // Returning here avoids indexing value[0] on a zero-length string. A DBNull column
            // value also ends here, since DBNull.ToString() yields an empty string.
            if (value.Length == 0)
            {
                return "";
            }

            // The Length > 1 test guards value[1] when the value is a single letter.
            if (value[0] >= 'A' && value[0] <= 'Z' && value.Length > 1 && value[1] >= 'A' && value[1] <= 'Z')
            {
                return Utils.OnlyNumbersAndLetters(value.Substring(2));
            }

            return Utils.OnlyNumbersAndLetters(value);
        }

        /// <summary>
        /// Rebuilds both registers for the #Rok/#Miesiac period from the database, then sums them
        /// into the form. When odswiez is true the browsers are reopened so the grids show the new
        /// rows. Year and month are read with AsInt, so they enter the SQL text as plain numbers.
        /// </summary>
        public void PobierzDokumenty(bool odswiez)
        {
            StringBuilder sql = new StringBuilder();

            sql.AppendLine("SELECT");
            sql.AppendLine("N.ID_NAGLOWEK,");
            sql.AppendLine("N.ID_DOKUMENT,");
            sql.AppendLine("N.PLATNIK_NIP,");
            sql.AppendLine("N.PLATNIK_NAZWA,");
            sql.AppendLine("N.NUMER,");
            sql.AppendLine("N.DATA_WYSTAWIENIA,");
            sql.AppendLine("N.DATA_SPRZEDAZY,");
            sql.AppendLine("N.DATA_REJESTR,");
            sql.AppendLine("N.OZNACZENIE_SPRZEDAZY,");
            sql.AppendLine("N.GTU,");
            sql.AppendLine("N.PROCEDURA,");
            sql.AppendLine("N.SUMA_BRUTTO_PLN,");
            sql.AppendLine("N.SUMA_NETTO_PLN,");
            sql.AppendLine("N.SUMA_VAT_PLN,");
            // Only the row-limiting syntax differs between engines: TOP 1 for MS Access, LIMIT 1
            // otherwise. Each subquery reads one ZESTAWIENIE_VAT row with RODZAJ = 1 for the
            // header and rate. If a header has several rows matching the same rate, only one of
            // them is read.
            if (DataBase.DataBaseEngine == DataBaseEngine.MSAccess)
            {
                sql.AppendLine("(SELECT TOP 1 WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23) AS NETTO23,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23) AS VAT23,");
                // Rates 8 and 4 share the NETTO8 and VAT8 columns and therefore land together in
                // K_17 and K_18.
                sql.AppendLine("(SELECT TOP 1 WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4)) AS NETTO8,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4)) AS VAT8,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5) AS NETTO5,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5) AS VAT5,");
                // Exempt and out-of-scope amounts are taken from WARTOSC_BRUTTO_PLN, not the net
                // column. Document types 18, 19, 100 and 238 are kept out of NETTOOO and
                // SPRZEDAZ_KRAJ. Instead, their rate-0 amounts feed WDT (types 18 and 100) or
                // EKSPORT0 (types 19 and 238).
                sql.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'zw.' OR VAT_IDENTYFIKATOR = 'zw')) AS SPRZEDAZ_ZWOLNIONA,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'oo.' OR VAT_IDENTYFIKATOR = 'oo' OR VAT_IDENTYFIKATOR = 'o.o.' OR VAT_IDENTYFIKATOR = 'np.' OR VAT_IDENTYFIKATOR = 'np' OR VAT_IDENTYFIKATOR = 'n.p.') AND NOT ID_DOKUMENT IN (18, 19, 100, 238)) AS NETTOOO,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT IN (18, 100)) AS WDT,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0' OR VAT_IDENTYFIKATOR = '0%' OR VAT_IDENTYFIKATOR = '0 %') AND NOT ID_DOKUMENT IN (18, 19, 100, 238)) AS SPRZEDAZ_KRAJ,");
                sql.AppendLine("(SELECT TOP 1 WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT IN (19, 238)) AS EKSPORT0");
            }
            else
            {
                sql.AppendLine("(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23 LIMIT 1) AS NETTO23,");
                sql.AppendLine("(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23 LIMIT 1) AS VAT23,");
                sql.AppendLine("(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4) LIMIT 1) AS NETTO8,");
                sql.AppendLine("(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_STAWKA = 8 OR VAT_STAWKA = 4) LIMIT 1) AS VAT8,");
                sql.AppendLine("(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5 LIMIT 1) AS NETTO5,");
                sql.AppendLine("(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5 LIMIT 1) AS VAT5,");
                sql.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'zw.' OR VAT_IDENTYFIKATOR = 'zw') LIMIT 1) AS SPRZEDAZ_ZWOLNIONA,");
                sql.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND (VAT_IDENTYFIKATOR = 'oo.' OR VAT_IDENTYFIKATOR = 'oo' OR VAT_IDENTYFIKATOR = 'o.o.' OR VAT_IDENTYFIKATOR = 'np.' OR VAT_IDENTYFIKATOR = 'np' OR VAT_IDENTYFIKATOR = 'n.p.') AND NOT ID_DOKUMENT IN (18, 19, 100, 238) LIMIT 1) AS NETTOOO,");
                sql.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT IN (18, 100) LIMIT 1) AS WDT,");
                sql.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND (VAT_IDENTYFIKATOR = '0' OR VAT_IDENTYFIKATOR = '0%' OR VAT_IDENTYFIKATOR = '0 %') AND NOT ID_DOKUMENT IN (18, 19, 100, 238) LIMIT 1) AS SPRZEDAZ_KRAJ,");
                sql.AppendLine("(SELECT WARTOSC_BRUTTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 0 AND ID_DOKUMENT IN (19, 238) LIMIT 1) AS EKSPORT0");
            }
            // Headers are chosen by the year and month of DATA_REJESTR, not by issue date or sale
            // date.
            sql.AppendLine("FROM");
            sql.AppendLine("NAGLOWEK N");
            sql.AppendLine("WHERE");
            sql.AppendLine("YEAR(N.DATA_REJESTR) = " + this["#Rok"].AsInt);
            sql.AppendLine("AND");
            sql.AppendLine("MONTH(N.DATA_REJESTR) = " + this["#Miesiac"].AsInt);
            // Unless the ParagonyOsobno setting is on, document types 20 and 160 are removed from
            // the per-header rows. The UNION branch then adds them back as one summed row per
            // registration day. With the setting on, they stay as ordinary header rows.
            if (!Settings.ReadBool("JPK_V7", "ParagonyOsobno"))
            {
                sql.AppendLine("AND");
                sql.AppendLine("NOT N.ID_DOKUMENT IN (20, 160)");

                sql.AppendLine("UNION");

                sql.AppendLine("SELECT");
                // The synthetic ID and number pack the day as year * 10000 + month * 100 + day, so
                // month 3, day 15 ends in 0315. Every such row is typed 20, so the Dokument tests
                // below judge each day total as type 20.
                sql.AppendLine("YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR) AS ID_NAGLOWEK,");
                sql.AppendLine("20 AS ID_DOKUMENT,");
                sql.AppendLine("'' AS PLATNIK_NIP,");
                sql.AppendLine("'' AS PLATNIK_NAZWA,");
                sql.AppendLine("YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR) AS NUMER,");
                // In a UNION the result takes its column names from the first SELECT.
                // DATA_SORTOWANIE therefore fills the DATA_REJESTR column, and NETTO_OO below
                // fills NETTOOO, which is the name the loop reads.
                sql.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_WYSTAWIENIA,");
                sql.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_SPRZEDAZY,");
                sql.AppendLine("DATEVALUE(N.DATA_REJESTR) AS DATA_SORTOWANIE,");
                sql.AppendLine("'' AS OZNACZENIE_SPRZEDAZY,");
                sql.AppendLine("'' AS GTU,");
                sql.AppendLine("'' AS PROCEDURA,");
                sql.AppendLine("SUM(N.SUMA_BRUTTO_PLN) AS SUMA_BRUTTO_PLN,");
                sql.AppendLine("SUM(N.SUMA_NETTO_PLN) AS SUMA_NETTO_PLN,");
                sql.AppendLine("SUM(N.SUMA_VAT_PLN) AS SUMA_VAT_PLN,");
                // Each per-rate sum covers every type 20 and 160 header registered on the same day
                // as the grouped row, matched by DATEVALUE. Exempt sales are summed from the net
                // column here, unlike the gross column used for single headers.
                sql.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 23) AS NETTO23,");
                sql.AppendLine("(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 23) AS VAT23,");
                sql.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_STAWKA = 8 OR Z.VAT_STAWKA = 4)) AS NETTO8,");
                sql.AppendLine("(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_STAWKA = 8 OR Z.VAT_STAWKA = 4)) AS VAT8,");
                sql.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 5) AS NETTO5,");
                sql.AppendLine("(SELECT SUM(Z.WARTOSC_VAT_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND Z.VAT_STAWKA = 5) AS VAT5,");
                sql.AppendLine("(SELECT SUM(Z.WARTOSC_NETTO_PLN) FROM ZESTAWIENIE_VAT Z LEFT OUTER JOIN NAGLOWEK N2 ON N2.ID_NAGLOWEK = Z.ID_NAGLOWEK WHERE Z.RODZAJ = 1 AND N2.ID_DOKUMENT IN (20, 160) AND DATEVALUE(N.DATA_REJESTR) = DATEVALUE(N2.DATA_REJESTR) AND (Z.VAT_IDENTYFIKATOR = 'zw' OR Z.VAT_IDENTYFIKATOR = 'zw.')) AS SPRZEDAZ_ZWOLNIONA,");
                // Out-of-scope, intra-community, domestic 0% and export amounts are fixed at 0 for
                // day totals, so these rows reach only K_10 and the 5, 8 and 23 rate columns.
                sql.AppendLine("0 AS NETTO_OO,");
                sql.AppendLine("0 AS WDT,");
                sql.AppendLine("0 AS SPRZEDAZ_KRAJ,");
                sql.AppendLine("0 AS EKSPORT0");
                sql.AppendLine("FROM");
                sql.AppendLine("NAGLOWEK N");
                sql.AppendLine("WHERE");
                sql.AppendLine("YEAR(N.DATA_REJESTR) = " + this["#Rok"].AsInt);
                sql.AppendLine("AND");
                sql.AppendLine("MONTH(N.DATA_REJESTR) = " + this["#Miesiac"].AsInt);
                sql.AppendLine("AND");
                sql.AppendLine("N.ID_DOKUMENT IN (20, 160)");
                // Grouping by the packed day number together with the date gives one row per
                // registration day in the month.
                sql.AppendLine("GROUP BY");
                sql.AppendLine("YEAR(N.DATA_REJESTR) * 10000 + MONTH(N.DATA_REJESTR) * 100 + DAY(N.DATA_REJESTR), DATEVALUE(N.DATA_REJESTR)");
            }
            sql.AppendLine("ORDER BY");
            sql.AppendLine("N.DATA_REJESTR, N.ID_NAGLOWEK");

            // Both register loops below read this one result table, so each header is fetched
            // once.
            DataTable dt = DataBase.Select(sql.ToString());

            // Podatek należny

            browserPodatekNalezny.DataTable.Rows.Clear();

            // lp numbers the sales rows in query order from 1. It is reset to 1 before the
            // purchase loop.
            int lp = 1;
            foreach (DataRow dr in dt.Rows)
            {
                // A header enters the sales register when its type is a sale or an intra-community
                // acquisition, and only when it is also a trade document. Acquisitions take the
                // branch that fills K_23 and K_24.
                if (TalroVia.Faktura.Dokument.Sprzedaz(dr["ID_DOKUMENT"]) || TalroVia.Faktura.Dokument.NabycieWewnatrzwspolnotowe(dr["ID_DOKUMENT"]))
                {
                    if (TalroVia.Faktura.Dokument.Handlowy(dr["ID_DOKUMENT"]))
                    {
                        DataRow row = browserPodatekNalezny.DataTable.NewRow();

                        row["LpSprzedazy"] = lp++;
                        // The country code comes from the raw NIP, before NIP() strips any letter
                        // prefix. The number, name and document number pass through
                        // BrakJesliPusty.
                        row["KodKrajuNadaniaTIN"] = Utils.GetCountry(dr["PLATNIK_NIP"].ToString());
                        row["NrKontrahenta"] = BrakJesliPusty(NIP(dr["PLATNIK_NIP"]));
                        row["NazwaKontrahenta"] = BrakJesliPusty(dr["PLATNIK_NAZWA"]);
                        row["DowodSprzedazy"] = BrakJesliPusty(dr["NUMER"]);
                        row["DataWystawienia"] = Utils.ToDateString(dr["DATA_WYSTAWIENIA"]);
                        row["DataSprzedazy"] = Utils.ToDateString(dr["DATA_SPRZEDAZY"]);
                        row["TypDokumentu"] = dr["OZNACZENIE_SPRZEDAZY"];
                        // GTU_01 to GTU_13 are bits 1 to 13 of the GTU column. Bit 0 is never
                        // read.
                        row["GTU_01"] = Oznaczenie(dr["GTU"], 1);
                        row["GTU_02"] = Oznaczenie(dr["GTU"], 2);
                        row["GTU_03"] = Oznaczenie(dr["GTU"], 3);
                        row["GTU_04"] = Oznaczenie(dr["GTU"], 4);
                        row["GTU_05"] = Oznaczenie(dr["GTU"], 5);
                        row["GTU_06"] = Oznaczenie(dr["GTU"], 6);
                        row["GTU_07"] = Oznaczenie(dr["GTU"], 7);
                        row["GTU_08"] = Oznaczenie(dr["GTU"], 8);
                        row["GTU_09"] = Oznaczenie(dr["GTU"], 9);
                        row["GTU_10"] = Oznaczenie(dr["GTU"], 10);
                        row["GTU_11"] = Oznaczenie(dr["GTU"], 11);
                        row["GTU_12"] = Oznaczenie(dr["GTU"], 12);
                        row["GTU_13"] = Oznaczenie(dr["GTU"], 13);
                        // Procedure marks are bits of PROCEDURA. WSTO_EE and IED use bits 14 and
                        // 15, and TP through B_MPV_PROWIZJA use bits 3 to 12 in order. Bits 0, 1,
                        // 2 and 13 are not read here.
                        row["WSTO_EE"] = Oznaczenie(dr["PROCEDURA"], 14);
                        row["IED"] = Oznaczenie(dr["PROCEDURA"], 15);
                        row["TP"] = Oznaczenie(dr["PROCEDURA"], 3);
                        row["TT_WNT"] = Oznaczenie(dr["PROCEDURA"], 4);
                        row["TT_D"] = Oznaczenie(dr["PROCEDURA"], 5);
                        row["MR_T"] = Oznaczenie(dr["PROCEDURA"], 6);
                        row["MR_UZ"] = Oznaczenie(dr["PROCEDURA"], 7);
                        row["I_42"] = Oznaczenie(dr["PROCEDURA"], 8);
                        row["I_63"] = Oznaczenie(dr["PROCEDURA"], 9);
                        row["B_SPV"] = Oznaczenie(dr["PROCEDURA"], 10);
                        row["B_SPV_DOSTAWA"] = Oznaczenie(dr["PROCEDURA"], 11);
                        row["B_MPV_PROWIZJA"] = Oznaczenie(dr["PROCEDURA"], 12);

                        // These hold the part of an intra-community delivery (netto20OO) or of an
                        // export (netto0OO) that is reported in K_11 and taken out of K_21 or
                        // K_22.
                        decimal netto20OO;
                        decimal netto0OO;

                        if (TalroVia.Faktura.Dokument.DostawaWewnatrzwspolnotowa(dr["ID_DOKUMENT"]))
                        {
                            // For an intra-community delivery this sums the net value of positions
                            // whose VAT id is an 'np' variant or whose stock item is in category
                            // 2. Each such header costs one extra query.
                            netto20OO = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", "(P.VAT_IDENTYFIKATOR = 'np.' OR P.VAT_IDENTYFIKATOR = 'np' OR P.VAT_IDENTYFIKATOR = 'n.p.' OR K.ID_KARTOTEKA_KATEGORIA = 2) AND N.ID_NAGLOWEK = " + dr["ID_NAGLOWEK"]));
                            netto0OO = 0;
                        }
                        else if (TalroVia.Faktura.Dokument.Eksport(dr["ID_DOKUMENT"]))
                        {
                            netto20OO = 0;
                            // For an export only category 2 stock items count. This is also one
                            // query per export header.
                            netto0OO = Utils.ToDecimal(DataBase.SimpleSelect("SUM(P.WARTOSC_NETTO_PLN)", "(POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK) LEFT OUTER JOIN KARTOTEKA K ON K.ID_KARTOTEKA = P.ID_KARTOTEKA", "K.ID_KARTOTEKA_KATEGORIA = 2 AND N.ID_NAGLOWEK = " + dr["ID_NAGLOWEK"]));
                        }
                        else
                        {
                            netto20OO = 0;
                            netto0OO = 0;
                        }

                        // Sales documents fill K_10 to K_22, and K_14 is always DBNull. K_11 is
                        // netto20OO + netto0OO, and K_12 is netto20OO alone. Example: WDT 1000
                        // with netto20OO 300 gives K_11 300, K_12 300 and K_21 700.
                        if (!TalroVia.Faktura.Dokument.NabycieWewnatrzwspolnotowe(dr["ID_DOKUMENT"]))
                        {
                            // K_10 adds the exempt amount to the out-of-scope amount, both from
                            // the gross-value subqueries.
                            row["K_10"] = Kwota(Utils.ToDecimal(dr["SPRZEDAZ_ZWOLNIONA"]) + Utils.ToDecimal(dr["NETTOOO"]), false);
                            row["K_11"] = Kwota(netto20OO + netto0OO, false);
                            row["K_12"] = Kwota(netto20OO, false);
                            row["K_13"] = Kwota(dr["SPRZEDAZ_KRAJ"], false);
                            row["K_14"] = DBNull.Value;
                            row["K_15"] = Kwota(dr["NETTO5"], false);
                            row["K_16"] = Kwota(dr["VAT5"], false);
                            row["K_17"] = Kwota(dr["NETTO8"], false);
                            row["K_18"] = Kwota(dr["VAT8"], false);
                            row["K_19"] = Kwota(dr["NETTO23"], false);
                            row["K_20"] = Kwota(dr["VAT23"], false);
                            row["K_21"] = Kwota(Utils.ToDecimal(dr["WDT"]) - netto20OO, false);
                            row["K_22"] = Kwota(Utils.ToDecimal(dr["EKSPORT0"]) - netto0OO, false);
                            row["K_23"] = DBNull.Value;
                            row["K_24"] = DBNull.Value;
                        }
                        else
                        {
                            // Intra-community acquisitions report only K_23 (net) and K_24 (VAT),
                            // taken from the header totals. Each Kwota call gets true as its
                            // second argument when the paired amount is non-zero.
                            row["K_10"] = DBNull.Value;
                            row["K_11"] = DBNull.Value;
                            row["K_12"] = DBNull.Value;
                            row["K_13"] = DBNull.Value;
                            row["K_14"] = DBNull.Value;
                            row["K_15"] = DBNull.Value;
                            row["K_16"] = DBNull.Value;
                            row["K_17"] = DBNull.Value;
                            row["K_18"] = DBNull.Value;
                            row["K_19"] = DBNull.Value;
                            row["K_20"] = DBNull.Value;
                            row["K_21"] = DBNull.Value;
                            row["K_22"] = DBNull.Value;
                            row["K_23"] = Kwota(Utils.ToDecimal(dr["SUMA_NETTO_PLN"]), Utils.ToDecimal(dr["SUMA_VAT_PLN"]) != 0);
                            row["K_24"] = Kwota(Utils.ToDecimal(dr["SUMA_VAT_PLN"]), Utils.ToDecimal(dr["SUMA_NETTO_PLN"]) != 0);
                        }
                        // K_25 to K_36 are set to DBNull in every row built here, whatever the
                        // document type.
                        row["K_25"] = DBNull.Value;
                        row["K_26"] = DBNull.Value;
                        row["K_27"] = DBNull.Value;
                        row["K_28"] = DBNull.Value;
                        row["K_29"] = DBNull.Value;
                        row["K_30"] = DBNull.Value;
                        row["K_31"] = DBNull.Value;
                        row["K_32"] = DBNull.Value;
                        row["K_33"] = DBNull.Value;
                        row["K_34"] = DBNull.Value;
                        row["K_35"] = DBNull.Value;
                        row["K_36"] = DBNull.Value;

                        // Margin documents also carry their gross total in SprzedazVAT_Marza. For
                        // other rows that column keeps whatever NewRow gave it.
                        if (TalroVia.Faktura.Dokument.Marza(dr["ID_DOKUMENT"]))
                        {
                            row["SprzedazVAT_Marza"] = Kwota(dr["SUMA_BRUTTO_PLN"], false);
                        }

                        // A row is added only if at least one amount column holds a value. A row
                        // whose K_10 to K_24 and margin columns are all DBNull is dropped rather
                        // than added.
                        if (row["K_10"] == DBNull.Value && row["K_11"] == DBNull.Value && row["K_12"] == DBNull.Value && row["K_13"] == DBNull.Value && row["K_14"] == DBNull.Value && row["K_15"] == DBNull.Value && row["K_16"] == DBNull.Value && row["K_17"] == DBNull.Value && row["K_18"] == DBNull.Value && row["K_19"] == DBNull.Value && row["K_20"] == DBNull.Value && row["K_21"] == DBNull.Value && row["K_22"] == DBNull.Value && row["K_23"] == DBNull.Value && row["K_24"] == DBNull.Value && row["SprzedazVAT_Marza"] == DBNull.Value)
                        {
                            row.CancelEdit();
                        }
                        else
                        {
                            browserPodatekNalezny.DataTable.Rows.Add(row);
                        }
                    }
                }
            }

            // Podatek naliczony

            browserPodatekNaliczony.DataTable.Rows.Clear();

            lp = 1;
            foreach (DataRow dr in dt.Rows)
            {
                // A header enters the purchase register only if it is both a purchase type and a
                // trade document. A document that passes both these tests and the sales test above
                // appears in both registers.
                if (TalroVia.Faktura.Dokument.Zakup(dr["ID_DOKUMENT"]) && TalroVia.Faktura.Dokument.Handlowy(dr["ID_DOKUMENT"]))
                {
                    DataRow row = browserPodatekNaliczony.DataTable.NewRow();

                    row["LpZakupu"] = lp++;
                    row["KodKrajuNadaniaTIN"] = Utils.GetCountry(dr["PLATNIK_NIP"].ToString());
                    row["NrDostawcy"] = BrakJesliPusty(NIP(dr["PLATNIK_NIP"]));
                    row["NazwaDostawcy"] = BrakJesliPusty(dr["PLATNIK_NAZWA"]);
                    row["DowodZakupu"] = BrakJesliPusty(dr["NUMER"]);
                    // DataZakupu takes the issue date, and DataWplywu takes the sale date column.
                    row["DataZakupu"] = Utils.ToDateString(dr["DATA_WYSTAWIENIA"]);
                    row["DataWplywu"] = Utils.ToDateString(dr["DATA_SPRZEDAZY"]);
                    row["K_40"] = DBNull.Value;
                    row["K_41"] = DBNull.Value;
                    // Only net (K_42) and VAT (K_43) are filled, from the header totals, each
                    // flagged true when its partner amount is non-zero. The fixed-asset columns
                    // K_40 and K_41 and the corrections K_44 to K_47 stay DBNull.
                    row["K_42"] = Kwota(dr["SUMA_NETTO_PLN"], Utils.ToDecimal(dr["SUMA_VAT_PLN"]) != 0);
                    row["K_43"] = Kwota(dr["SUMA_VAT_PLN"], Utils.ToDecimal(dr["SUMA_NETTO_PLN"]) != 0);
                    row["K_44"] = DBNull.Value;
                    row["K_45"] = DBNull.Value;
                    row["K_46"] = DBNull.Value;
                    row["K_47"] = DBNull.Value;

                    browserPodatekNaliczony.DataTable.Rows.Add(row);
                }
            }

            // Summing has to come after both loops, because it reads the two freshly filled
            // tables.
            PodsumujWiersze();

            // The browsers are reopened only on request. The footer sums below are set in both
            // cases, after any reopen.
            if (odswiez)
            {
                browserPodatekNalezny.Open();
                browserPodatekNaliczony.Open();
            }

            browserPodatekNalezny.GridSums[0].Value = this["#PodatekNalezny"].AsDecimal;
            browserPodatekNaliczony.GridSums[0].Value = this["#PodatekNaliczony"].AsDecimal;
        }

        /// <summary>
        /// Totals the register grids into the control fields and the P_ fields. SetDefault and
        /// ValueChanged reach it through PobierzDokumenty. The quarterly branch below also calls it
        /// on a previous month's form object.
        /// </summary>
        public void PodsumujWiersze()
        {
            // Podsumowanie

            IDictionary<string, decimal> sumaSprzedaz = DataFunctions.Sums(browserPodatekNalezny.DataTable, "K_10, K_11, K_12, K_13, K_14, K_15, K_16, K_17, K_18, K_19, K_20, K_21, K_22, K_23, K_24, K_25, K_26, K_27, K_28, K_29, K_30, K_31, K_32, K_33, K_34, K_35, K_36", "TypDokumentu <> 'FP' OR TypDokumentu IS NULL");
            // An empty filter takes every purchase row. The sales sums above exclude rows typed
            // 'FP' but keep rows whose type is NULL.
            IDictionary<string, decimal> sumaZakupy = DataFunctions.Sums(browserPodatekNaliczony.DataTable, "K_40, K_41, K_42, K_43, K_44, K_45, K_46, K_47", "");

            // K_33 and K_34 are added and K_35 and K_36 subtracted here, as the P_38 formula in
            // PrzeliczDeklaracje does with P_33 to P_36. Any change to either formula needs
            // checking against the form description.
            this["#PodatekNalezny"].Value = sumaSprzedaz["K_16"] + sumaSprzedaz["K_18"] + sumaSprzedaz["K_20"] + sumaSprzedaz["K_24"] + sumaSprzedaz["K_26"] + sumaSprzedaz["K_28"] + sumaSprzedaz["K_30"] + sumaSprzedaz["K_32"] + sumaSprzedaz["K_33"] + sumaSprzedaz["K_34"] - sumaSprzedaz["K_35"] - sumaSprzedaz["K_36"];
            // PodatekNaliczony adds K_41 and K_43 to K_47 and leaves out the net columns K_40 and
            // K_42.
            this["#PodatekNaliczony"].Value = sumaZakupy["K_41"] + sumaZakupy["K_43"] + sumaZakupy["K_44"] + sumaZakupy["K_45"] + sumaZakupy["K_46"] + sumaZakupy["K_47"];

            // The counts use Rows.Count, so FP rows left out of the tax total are still counted.
            // The counts and control totals are set before the quarterly addition, so they cover
            // only this document's own rows.
            this["#LiczbaWierszySprzedazy"].Value = browserPodatekNalezny.DataTable.Rows.Count;
            this["#LiczbaWierszyZakupow"].Value = browserPodatekNaliczony.DataTable.Rows.Count;

            browserPodatekNalezny.GridSums[0].Value = this["#PodatekNalezny"].AsDecimal;
            browserPodatekNaliczony.GridSums[0].Value = this["#PodatekNaliczony"].AsDecimal;

            // For quarterly forms (4001) in the last month of a quarter, the two previous months'
            // stored registers are added, so the declaration covers the whole quarter. A monthly
            // form (3001) covers its own month only.
            if (this["FORM_CODE"].AsInt == 4001 && (this["#Miesiac"].AsInt == 3 || this["#Miesiac"].AsInt == 6 || this["#Miesiac"].AsInt == 9 || this["#Miesiac"].AsInt == 12))
            {
                // Sprawdzanie korekt

                long idDeklaracjaPoprzedniaMiesiac = Utils.ToLong(DataBase.SimpleSelect("ID__JPK_REGISTER", "_JPK_REGISTER", string.Format("FORM_CODE = {0} AND PERIOD = '{1} / {2}'", 4001, this["#Rok"].AsInt, Utils.IntToStringLeadingZeros(this["#Miesiac"].AsInt - 1, 2)), "DATE_CREATE DESC"));

                // A zero id skips that month. The lookup takes the newest record by DATE_CREATE
                // for the period text 'year / MM' with a two-digit month. For month 6 this asks
                // for '/ 05', and the lookup below asks for '/ 04'.
                if (idDeklaracjaPoprzedniaMiesiac != 0)
                {
                    // The stored document is loaded into a separate editor, its grids are opened
                    // and summed by its own PodsumujWiersze, and its P_ fields, already passed
                    // through Zaokraglij there, are added to this quarter's sums. When that month
                    // is not 3, 6, 9 or 12, its own call does not look back any further.
                    EditorDokumentyElektroniczne dokumentPoprzedniaMiesiac = new EditorDokumentyElektroniczne();
                    dokumentPoprzedniaMiesiac.Update(idDeklaracjaPoprzedniaMiesiac);

                    JPK_V7x_2 dekPoprzedniaMiesiac = dokumentPoprzedniaMiesiac.Formularz as JPK_V7x_2;
                    dekPoprzedniaMiesiac.browserPodatekNalezny.Open();
                    dekPoprzedniaMiesiac.browserPodatekNaliczony.Open();
                    dekPoprzedniaMiesiac.PodsumujWiersze();
                    // Indexing K_10 to K_36 and K_40 to K_47 works because the Sums calls above
                    // asked for exactly those columns.
                    for (int i = 10; i <= 36; i++)
                    {
                        sumaSprzedaz["K_" + i] += dokumentPoprzedniaMiesiac["#P_" + i].AsDecimal;
                    }
                    for (int i = 40; i <= 47; i++)
                    {
                        sumaZakupy["K_" + i] += dokumentPoprzedniaMiesiac["#P_" + i].AsDecimal;
                    }
                    // Called on the loaded document once its values have been read into the sums.
                    dokumentPoprzedniaMiesiac.Rollback();
                }

                // The same steps for two months back: month 3 looks for '01' and month 12 for
                // '10'.
                idDeklaracjaPoprzedniaMiesiac = Utils.ToLong(DataBase.SimpleSelect("ID__JPK_REGISTER", "_JPK_REGISTER", string.Format("FORM_CODE = {0} AND PERIOD = '{1} / {2}'", 4001, this["#Rok"].AsInt, Utils.IntToStringLeadingZeros(this["#Miesiac"].AsInt - 2, 2)), "DATE_CREATE DESC"));

                if (idDeklaracjaPoprzedniaMiesiac != 0)
                {
                    EditorDokumentyElektroniczne dokumentPoprzedniaMiesiac = new EditorDokumentyElektroniczne();
                    dokumentPoprzedniaMiesiac.Update(idDeklaracjaPoprzedniaMiesiac);

                    JPK_V7x_2 dekPoprzedniaMiesiac = dokumentPoprzedniaMiesiac.Formularz as JPK_V7x_2;
                    dekPoprzedniaMiesiac.browserPodatekNalezny.Open();
                    dekPoprzedniaMiesiac.browserPodatekNaliczony.Open();
                    dekPoprzedniaMiesiac.PodsumujWiersze();
                    for (int i = 10; i <= 36; i++)
                    {
                        sumaSprzedaz["K_" + i] += dokumentPoprzedniaMiesiac["#P_" + i].AsDecimal;
                    }
                    for (int i = 40; i <= 47; i++)
                    {
                        sumaZakupy["K_" + i] += dokumentPoprzedniaMiesiac["#P_" + i].AsDecimal;
                    }
                    dokumentPoprzedniaMiesiac.Rollback();
                }
            }

            // Each sum, which for a quarter end may include the two previous months, is rounded by
            // Zaokraglij into its P_ field. For P_16, P_18, P_20, P_24 and P_43 the second
            // argument is true when the matching base field (P_15, P_17, P_19, P_23, P_42) is not
            // null. The base therefore has to be written first, as it is here.
            this["#P_10"].Value = Zaokraglij(sumaSprzedaz["K_10"], false);
            this["#P_11"].Value = Zaokraglij(sumaSprzedaz["K_11"], false);
            this["#P_12"].Value = Zaokraglij(sumaSprzedaz["K_12"], false);
            this["#P_13"].Value = Zaokraglij(sumaSprzedaz["K_13"], false);
            this["#P_14"].Value = Zaokraglij(sumaSprzedaz["K_14"], false);
            this["#P_15"].Value = Zaokraglij(sumaSprzedaz["K_15"], false);
            this["#P_16"].Value = Zaokraglij(sumaSprzedaz["K_16"], !this["#P_15"].IsNull);
            this["#P_17"].Value = Zaokraglij(sumaSprzedaz["K_17"], false);
            this["#P_18"].Value = Zaokraglij(sumaSprzedaz["K_18"], !this["#P_17"].IsNull);
            this["#P_19"].Value = Zaokraglij(sumaSprzedaz["K_19"], false);
            this["#P_20"].Value = Zaokraglij(sumaSprzedaz["K_20"], !this["#P_19"].IsNull);
            this["#P_21"].Value = Zaokraglij(sumaSprzedaz["K_21"], false);
            this["#P_22"].Value = Zaokraglij(sumaSprzedaz["K_22"], false);
            this["#P_23"].Value = Zaokraglij(sumaSprzedaz["K_23"], false);
            this["#P_24"].Value = Zaokraglij(sumaSprzedaz["K_24"], !this["#P_23"].IsNull);
            this["#P_25"].Value = Zaokraglij(sumaSprzedaz["K_25"], false);
            this["#P_26"].Value = Zaokraglij(sumaSprzedaz["K_26"], false);
            this["#P_27"].Value = Zaokraglij(sumaSprzedaz["K_27"], false);
            this["#P_28"].Value = Zaokraglij(sumaSprzedaz["K_28"], false);
            this["#P_29"].Value = Zaokraglij(sumaSprzedaz["K_29"], false);
            this["#P_30"].Value = Zaokraglij(sumaSprzedaz["K_30"], false);
            this["#P_31"].Value = Zaokraglij(sumaSprzedaz["K_31"], false);
            this["#P_32"].Value = Zaokraglij(sumaSprzedaz["K_32"], false);
            this["#P_33"].Value = Zaokraglij(sumaSprzedaz["K_33"], false);
            this["#P_34"].Value = Zaokraglij(sumaSprzedaz["K_34"], false);
            this["#P_35"].Value = Zaokraglij(sumaSprzedaz["K_35"], false);
            this["#P_36"].Value = Zaokraglij(sumaSprzedaz["K_36"], false);

            // The purchase side works the same way, with P_43 flagged by P_42.
            this["#P_40"].Value = Zaokraglij(sumaZakupy["K_40"], false);
            this["#P_41"].Value = Zaokraglij(sumaZakupy["K_41"], false);
            this["#P_42"].Value = Zaokraglij(sumaZakupy["K_42"], false);
            this["#P_43"].Value = Zaokraglij(sumaZakupy["K_43"], !this["#P_42"].IsNull);
            this["#P_44"].Value = Zaokraglij(sumaZakupy["K_44"], false);
            this["#P_45"].Value = Zaokraglij(sumaZakupy["K_45"], false);
            this["#P_46"].Value = Zaokraglij(sumaZakupy["K_46"], false);
            this["#P_47"].Value = Zaokraglij(sumaZakupy["K_47"], false);
        }

        /// <summary>
        /// Derives the totals and the settlement from the P_ fields, read as integers through
        /// AsInt, so it must run after PodsumujWiersze has filled them. P_37 sums the bases, P_38
        /// sums the due tax less P_35 and P_36, and P_48 sums the deductible tax including the
        /// carried-over P_39.
        /// </summary>
        public void PrzeliczDeklaracje()
        {
            this["#P_37"].Value = this["#P_10"].AsInt + this["#P_11"].AsInt + this["#P_13"].AsInt + this["#P_15"].AsInt + this["#P_17"].AsInt + this["#P_19"].AsInt + this["#P_21"].AsInt + this["#P_22"].AsInt + this["#P_23"].AsInt + this["#P_25"].AsInt + this["#P_27"].AsInt + this["#P_29"].AsInt + this["#P_31"].AsInt;
            this["#P_38"].Value = this["#P_16"].AsInt + this["#P_18"].AsInt + this["#P_20"].AsInt + this["#P_24"].AsInt + this["#P_26"].AsInt + this["#P_28"].AsInt + this["#P_30"].AsInt + this["#P_32"].AsInt + this["#P_33"].AsInt + this["#P_34"].AsInt - this["#P_35"].AsInt - this["#P_36"].AsInt;
            this["#P_48"].Value = this["#P_39"].AsInt + this["#P_41"].AsInt + this["#P_43"].AsInt + this["#P_44"].AsInt + this["#P_45"].AsInt + this["#P_46"].AsInt + this["#P_47"].AsInt;

            // Due tax less deductible tax, the P_49 deduction and the P_50 amount. Example: P_38
            // 1500, P_48 1000, P_49 100 and P_50 0 give 400, which is written to P_51.
            int naliczony = this["#P_38"].AsInt - this["#P_48"].AsInt - this["#P_49"].AsInt - this["#P_50"].AsInt;
            // When the result is negative, P_53 is -naliczony plus P_52, and P_62 is P_53 less
            // P_54 and P_60. Example: naliczony -500, P_52 0, P_54 200 and P_60 0 give P_53 500
            // and P_62 = -(-500 + 200) = 300.
            if (naliczony < 0)
            {
                this["#P_51"].Value = 0;
                this["#P_53"].Value = -naliczony + this["#P_52"].AsInt;
                this["#P_62"].Value = -(naliczony - this["#P_52"].AsInt + this["#P_54"].AsInt + this["#P_60"].AsInt);
                // A zero carry-forward is cleared instead of being stored as 0, so BuildXML writes
                // it as empty.
                if (this["#P_62"].AsInt == 0)
                {
                    this["#P_62"].Clear();
                }
            }
            else
            {
                // A result of exactly 0 also takes this branch and writes 0 to P_51. Clearing P_60
                // means an amount typed in while in surplus is removed once the result is no
                // longer negative.
                this["#P_51"].Value = naliczony;
                this["#P_53"].Clear();
                this["#P_60"].Clear();
                this["#P_62"].Clear();
            }
        }

        /// <summary>
        /// Enables P_10 to P_69 and the P_540, P_560, P_660 and P_ORDZU fields only when BuildXML
        /// will emit the Deklaracja block: FORM_CODE 3001, or 4001 in month 3, 6, 9 or 12. Every
        /// name from P_10 to P_69 is created in Create, so the loop finds each one. In other months
        /// of a quarterly file the fields stay disabled, though PodsumujWiersze still writes their
        /// values.
        /// </summary>
        public void UstawWidocznosc()
        {
            bool readonlySwitch = (this["FORM_CODE"].AsInt == 3001 || (this["FORM_CODE"].AsInt == 4001 && (this["#Miesiac"].AsInt == 3 || this["#Miesiac"].AsInt == 6 || this["#Miesiac"].AsInt == 9 || this["#Miesiac"].AsInt == 12)));

            for (int i = 10; i <= 69; i++)
            {
                this["#P_" + i].Enabled = readonlySwitch;
            }
            this["#P_540"].Enabled = readonlySwitch;
            this["#P_560"].Enabled = readonlySwitch;
            this["#P_660"].Enabled = readonlySwitch;
            this["#P_ORDZU"].Enabled = readonlySwitch;
        }

        /// <summary>
        /// Handles each field edit. A new year or month requeries and reopens both registers. A new
        /// month also updates the enabled fields, because the quarter-end test depends on it. Every
        /// change, these two included, ends with PrzeliczDeklaracje, so edited inputs such as P_39
        /// or P_54 update P_48, P_51, P_53 and P_62 at once.
        /// </summary>
        public override void ValueChanged(EditorField editorField)
        {
            if (editorField.ColumnName == "#Rok" || editorField.ColumnName == "#Miesiac")
            {
                PobierzDokumenty(true);
                if (editorField.ColumnName == "#Miesiac")
                {
                    UstawWidocznosc();
                }
            }

            PrzeliczDeklaracje();
        }

        /// <summary>
        /// Writes the whole file in order: the JPK root and Naglowek, then Podmiot1, then the
        /// Deklaracja block only for monthly or quarter-end files, then Ewidencja. Ewidencja holds
        /// the sales rows, their control totals, the purchase rows and their control totals. The
        /// root namespace and the KodFormularza system code depend on whether FORM_CODE is 3001.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            // <JPK
            if (this["FORM_CODE"].AsInt == 3001)
            {
                xml.Open("JPK", "xmlns:etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/06/08/eD/DefinicjeTypy/", "xmlns", "http://crd.gov.pl/wzor/2021/12/27/11148/", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

                // <Naglowek
                xml.Open("Naglowek");
                xml.Add("KodFormularza", "JPK_VAT", "kodSystemowy", "JPK_V7M (2)", "wersjaSchemy", "1-0E");
            }
            else
            {
                xml.Open("JPK", "xmlns:etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/06/08/eD/DefinicjeTypy/", "xmlns", "http://crd.gov.pl/wzor/2021/12/27/11149/", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

                // <Naglowek
                xml.Open("Naglowek");
                xml.Add("KodFormularza", "JPK_VAT", "kodSystemowy", "JPK_V7K (2)", "wersjaSchemy", "1-0E");
            }
            xml.Add("WariantFormularza", 2);
            xml.Add("DataWytworzeniaJPK", Utils.ToDateTimeJPKString());
            xml.Add("NazwaSystemu", "Pakiet Przedsiębiorcy");
            xml.Add("CelZlozenia", this["#CelZlozenia"].AsInt, true, "poz", "P_7");
            xml.Add("KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Add("Rok", this["#Rok"].AsInt);
            xml.Add("Miesiac", this["#Miesiac"].AsInt);
            // </Naglowek
            xml.Close("Naglowek");

            // <Podmiot1
            xml.Open("Podmiot1", "rola", "Podatnik");
            // The same setting as in Create picks the taxpayer block. The natural-person identity
            // elements use the etd prefix declared on the root element, while Email and Telefon
            // are written unprefixed.
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna"))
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
                // The birth date is formatted by Utils.ToDateString from the raw field value.
                xml.Add("etd:DataUrodzenia", Utils.ToDateString(this["#DataUrodzenia"].Value));
                xml.Add("Email", this["#Email"].AsString);
                xml.Add("Telefon", this["#Telefon"].AsString);
                xml.Close("OsobaFizyczna");
            }
            // </Podmiot1
            xml.Close("Podmiot1");

            // <Deklaracja
            if (this["FORM_CODE"].AsInt == 3001 || (this["FORM_CODE"].AsInt == 4001 && (this["#Miesiac"].AsInt == 3 || this["#Miesiac"].AsInt == 6 || this["#Miesiac"].AsInt == 9 || this["#Miesiac"].AsInt == 12)))
            {
                // Reached under the same condition that enables the fields in UstawWidocznosc. In
                // the other months of a quarterly file only the header, taxpayer and registers are
                // written.
                xml.Open("Deklaracja");
                xml.Open("Naglowek");
                // Monthly files declare VAT-7 variant 22. Others declare VAT-7K variant 16 and add
                // the quarter number from Utils.MonthToQuarter.
                if (this["FORM_CODE"].AsInt == 3001)
                {
                    xml.Add("KodFormularzaDekl", "VAT-7", "kodSystemowy", "VAT-7 (22)", "kodPodatku", "VAT", "rodzajZobowiazania", "Z", "wersjaSchemy", "1-0E");
                    xml.Add("WariantFormularzaDekl", 22);
                }
                else
                {
                    xml.Add("KodFormularzaDekl", "VAT-7K", "kodSystemowy", "VAT-7K (16)", "kodPodatku", "VAT", "rodzajZobowiazania", "Z", "wersjaSchemy", "1-0E");
                    xml.Add("WariantFormularzaDekl", 16);
                    xml.Add("Kwartal", Utils.MonthToQuarter(this["#Miesiac"].AsInt));
                }
                xml.Close("Naglowek");
                xml.Open("PozycjeSzczegolowe");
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
                // Checkbox positions appear only when checked, always with the value 1.
                if (this["#P_540"].AsBoolean)
                {
                    xml.Add("P_540", 1);
                }
                if (this["#P_55"].AsBoolean)
                {
                    xml.Add("P_55", 1);
                }
                if (this["#P_56"].AsBoolean)
                {
                    xml.Add("P_56", 1);
                }
                if (this["#P_560"].AsBoolean)
                {
                    xml.Add("P_560", 1);
                }
                if (this["#P_57"].AsBoolean)
                {
                    xml.Add("P_57", 1);
                }
                if (this["#P_58"].AsBoolean)
                {
                    xml.Add("P_58", 1);
                }
                if (this["#P_59"].AsBoolean)
                {
                    xml.Add("P_59", 1);
                }
                // P_60 and P_62 are written as they stand after PrzeliczDeklaracje, which may have
                // cleared them.
                xml.Add("P_60", this["#P_60"].AsString);
                xml.Add("P_61", this["#P_61"].AsString);
                xml.Add("P_62", this["#P_62"].AsString);
                if (this["#P_63"].AsBoolean)
                {
                    xml.Add("P_63", 1);
                }
                if (this["#P_64"].AsBoolean)
                {
                    xml.Add("P_64", 1);
                }
                if (this["#P_65"].AsBoolean)
                {
                    xml.Add("P_65", 1);
                }
                if (this["#P_66"].AsBoolean)
                {
                    xml.Add("P_66", 1);
                }
                if (this["#P_660"].AsBoolean)
                {
                    xml.Add("P_660", 1);
                }
                if (this["#P_67"].AsBoolean)
                {
                    xml.Add("P_67", 1);
                }
                xml.Add("P_68", this["#P_68"].AsString);
                xml.Add("P_69", this["#P_69"].AsString);
                xml.Add("P_ORDZU", this["#P_ORDZU"].AsString);
                xml.Close("PozycjeSzczegolowe");
                // Pouczenia is written as 1 on every declaration.
                xml.Add("Pouczenia", 1);
                xml.Close("Deklaracja");
            }

            //<Ewidencja>
            xml.Open("Ewidencja");
            // Each sales row is written column by column. KorektaPodstawyOpodt, TerminPlatnosci
            // and DataZaplaty are not set by PobierzDokumenty, so they carry whatever the grid
            // table holds.
            foreach (DataRow dr in browserPodatekNalezny.DataTable.Rows)
            {
                xml.Open("SprzedazWiersz");
                xml.Add("LpSprzedazy", dr["LpSprzedazy"]);
                xml.Add("KodKrajuNadaniaTIN", dr["KodKrajuNadaniaTIN"]);
                xml.Add("NrKontrahenta", dr["NrKontrahenta"]);
                xml.Add("NazwaKontrahenta", dr["NazwaKontrahenta"]);
                xml.Add("DowodSprzedazy", dr["DowodSprzedazy"]);
                xml.Add("DataWystawienia", dr["DataWystawienia"]);
                xml.Add("DataSprzedazy", dr["DataSprzedazy"]);
                xml.Add("TypDokumentu", dr["TypDokumentu"]);
                // Flag columns are converted with Utils.ToBool before being written.
                xml.Add("GTU_01", Utils.ToBool(dr["GTU_01"]));
                xml.Add("GTU_02", Utils.ToBool(dr["GTU_02"]));
                xml.Add("GTU_03", Utils.ToBool(dr["GTU_03"]));
                xml.Add("GTU_04", Utils.ToBool(dr["GTU_04"]));
                xml.Add("GTU_05", Utils.ToBool(dr["GTU_05"]));
                xml.Add("GTU_06", Utils.ToBool(dr["GTU_06"]));
                xml.Add("GTU_07", Utils.ToBool(dr["GTU_07"]));
                xml.Add("GTU_08", Utils.ToBool(dr["GTU_08"]));
                xml.Add("GTU_09", Utils.ToBool(dr["GTU_09"]));
                xml.Add("GTU_10", Utils.ToBool(dr["GTU_10"]));
                xml.Add("GTU_11", Utils.ToBool(dr["GTU_11"]));
                xml.Add("GTU_12", Utils.ToBool(dr["GTU_12"]));
                xml.Add("GTU_13", Utils.ToBool(dr["GTU_13"]));
                xml.Add("WSTO_EE", Utils.ToBool(dr["WSTO_EE"]));
                xml.Add("IED", Utils.ToBool(dr["IED"]));
                xml.Add("TP", Utils.ToBool(dr["TP"]));
                xml.Add("TT_WNT", Utils.ToBool(dr["TT_WNT"]));
                xml.Add("TT_D", Utils.ToBool(dr["TT_D"]));
                xml.Add("MR_T", Utils.ToBool(dr["MR_T"]));
                xml.Add("MR_UZ", Utils.ToBool(dr["MR_UZ"]));
                xml.Add("I_42", Utils.ToBool(dr["I_42"]));
                xml.Add("I_63", Utils.ToBool(dr["I_63"]));
                xml.Add("B_SPV", Utils.ToBool(dr["B_SPV"]));
                xml.Add("B_SPV_DOSTAWA", Utils.ToBool(dr["B_SPV_DOSTAWA"]));
                xml.Add("B_MPV_PROWIZJA", Utils.ToBool(dr["B_MPV_PROWIZJA"]));
                xml.Add("KorektaPodstawyOpodt", dr["KorektaPodstawyOpodt"]);
                xml.Add("TerminPlatnosci", dr["TerminPlatnosci"]);
                xml.Add("DataZaplaty", dr["DataZaplaty"]);
                xml.Add("K_10", dr["K_10"]);
                xml.Add("K_11", dr["K_11"]);
                xml.Add("K_12", dr["K_12"]);
                xml.Add("K_13", dr["K_13"]);
                xml.Add("K_14", dr["K_14"]);
                xml.Add("K_15", dr["K_15"]);
                xml.Add("K_16", dr["K_16"]);
                xml.Add("K_17", dr["K_17"]);
                xml.Add("K_18", dr["K_18"]);
                xml.Add("K_19", dr["K_19"]);
                xml.Add("K_20", dr["K_20"]);
                xml.Add("K_21", dr["K_21"]);
                xml.Add("K_22", dr["K_22"]);
                xml.Add("K_23", dr["K_23"]);
                xml.Add("K_24", dr["K_24"]);
                xml.Add("K_25", dr["K_25"]);
                xml.Add("K_26", dr["K_26"]);
                xml.Add("K_27", dr["K_27"]);
                xml.Add("K_28", dr["K_28"]);
                xml.Add("K_29", dr["K_29"]);
                xml.Add("K_30", dr["K_30"]);
                xml.Add("K_31", dr["K_31"]);
                xml.Add("K_32", dr["K_32"]);
                xml.Add("K_33", dr["K_33"]);
                xml.Add("K_34", dr["K_34"]);
                xml.Add("K_35", dr["K_35"]);
                xml.Add("K_36", dr["K_36"]);
                xml.Add("SprzedazVAT_Marza", dr["SprzedazVAT_Marza"]);
                xml.Close("SprzedazWiersz");
            }
            // The control block uses the count and total stored by PodsumujWiersze, not values
            // recomputed here. The registers must be summed before export for these figures to
            // describe the rows written above.
            xml.Open("SprzedazCtrl");
            xml.Add("LiczbaWierszySprzedazy", this["#LiczbaWierszySprzedazy"].AsInt, true);
            xml.Add("PodatekNalezny", this["#PodatekNalezny"].AsDecimal, true);
            xml.Close("SprzedazCtrl");
            foreach (DataRow dr in browserPodatekNaliczony.DataTable.Rows)
            {
                xml.Open("ZakupWiersz");
                xml.Add("LpZakupu", dr["LpZakupu"]);
                xml.Add("KodKrajuNadaniaTIN", dr["KodKrajuNadaniaTIN"]);
                xml.Add("NrDostawcy", dr["NrDostawcy"]);
                xml.Add("NazwaDostawcy", dr["NazwaDostawcy"]);
                xml.Add("DowodZakupu", dr["DowodZakupu"]);
                xml.Add("DataZakupu", dr["DataZakupu"]);
                xml.Add("DataWplywu", dr["DataWplywu"]);
                // DokumentZakupu, IMP and ZakupVAT_Marza are also not filled by PobierzDokumenty.
                xml.Add("DokumentZakupu", dr["DokumentZakupu"]);
                xml.Add("IMP", dr["IMP"]);
                xml.Add("K_40", dr["K_40"]);
                xml.Add("K_41", dr["K_41"]);
                xml.Add("K_42", dr["K_42"]);
                // K_43 gets a third argument that is true when K_42 has any text. A DBNull K_42
                // gives an empty string, so the argument is false.
                xml.Add("K_43", dr["K_43"], dr["K_42"].ToString().Length > 0);
                xml.Add("K_44", dr["K_44"]);
                xml.Add("K_45", dr["K_45"]);
                xml.Add("K_46", dr["K_46"]);
                xml.Add("K_47", dr["K_47"]);
                xml.Add("ZakupVAT_Marza", dr["ZakupVAT_Marza"]);
                xml.Close("ZakupWiersz");
            }
            // Written from the fields set by PodsumujWiersze, as with the sales control block.
            xml.Open("ZakupCtrl");
            xml.Add("LiczbaWierszyZakupow", this["#LiczbaWierszyZakupow"].AsInt, true);
            xml.Add("PodatekNaliczony", this["#PodatekNaliczony"].AsDecimal, true);
            xml.Close("ZakupCtrl");
            xml.Close("Ewidencja");
            // </Ewidencja>

            // </JPK>
            xml.Close("JPK");
        }
    }
}
