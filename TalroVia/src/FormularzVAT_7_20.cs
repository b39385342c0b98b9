/*
 * Builds the VAT-7 (variant 20) declaration editor: it registers the form's fields, fills starting
 * values, and serializes the entered values into the declaration XML. Create runs first, because
 * SetDefault and BuildXML both reach fields through the indexer by the '#'-prefixed keys that
 * Create registers. A field that is added here but not read in BuildXML never reaches the output.
 * Element order in the XML follows the order of the Add calls, not the on-screen order.
 * ValueChanged does nothing, so no field is derived from another. Every total holds whatever was
 * typed or loaded.
 */
using Galnevex.Library;
using System;

namespace TalroVia
{
    /// <summary>
    /// A form editor for one fixed declaration variant. The base class keeps the fields and the
    /// indexer, and this class only supplies the layout, the defaults and the mapping to XML.
    /// </summary>
    public class FormularzVAT_7_20 : EdytorFormularzy
    {
        /// <summary>
        /// Hands the editor straight to the base class, and keeps no state of its own.
        /// </summary>
        public FormularzVAT_7_20(Editor editor) : base(editor) { }

        /// <summary>
        /// Fields are registered in display order under a section and separators. The second
        /// argument of each AddDataField is the key that SetDefault and BuildXML pass to the
        /// indexer. Renaming a key here means renaming it in both of those methods as well.
        /// </summary>
        public override void Create()
        {
            AddSection("VAT-7");

            AddSeparator("A. MIEJSCE I CEL SKŁADANIA DEKLARACJI");

            // The CelZlozenia and Months objects supply the choices for these fields. BuildXML
            // reads both back with AsInt, so the chosen values must convert to integers.
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true, null);
            AddDataField("Rok", "#Rok", EditorFieldType.Integer, true);

            AddDataField("Miesiąc", "#Miesiac", new Months(), true, null);

            // The arguments name a lookup source and two of its columns, one for the code and one
            // for the name. The stored value is written as KodUrzedu through AsString. SetDefault
            // preloads it from the "VAT" settings section.
            AddDataField(
                "Urząd skarbowy, do którego adresowana jest deklaracja",
                "#KodUrzedu",
                "KOD",
                "NAZWA",
                "WSP_URZAD_SKARBOWY",
                "",
                "NAZWA");

            AddSeparator("B. DANE IDENTYFIKACYJNE PODATNIKA");

            // The pattern describes ten digits. The first is 1–9, and the second and third are
            // never both zero. For example, 1234567890 fits as 1, 23 and seven more digits.
            // 1004567890 does not fit, because "00" matches neither alternative.
            AddDataField(
                "Identyfikator podatkowy NIP",
                "#NIP",
                EditorFieldType.String, true, 0,
                @"[1-9]((\d[1-9])|([1-9]\d))\d{7}");

            AddDataField(
                "Pierwsze imię",
                "#ImiePierwsze",
                EditorFieldType.String, true, 30);

            AddDataField(
                "Nazwisko",
                "#Nazwisko",
                EditorFieldType.String, true, 81);
            
            // Section C alternates tax bases and, where a rate applies, the tax due. Each key is
            // "#P_" plus the position number at the start of its label, and BuildXML emits it as
            // element P_ with the same number.
            AddSeparator("C. ROZLICZENIE PODATKU NALEŻNEGO");

            AddDataField("10. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług na terytorium kraju, zwolnione od podatku", "#P_10", EditorFieldType.Money);
            AddDataField("11. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług poza terytorium kraju", "#P_11", EditorFieldType.Money);
            AddDataField("12. Podstawa opodatkowania - w tym świadczenie usług, o których mowa w art. 100 ust. 1 pkt 4 ustawy", "#P_12", EditorFieldType.Money);
            AddDataField("13. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 0%", "#P_13", EditorFieldType.Money);
            AddDataField("14. Podstawa opodatkowania - w tym dostawa towarów, o której mowa w art. 129 ustawy", "#P_14", EditorFieldType.Money);
            AddDataField("15. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 5%", "#P_15", EditorFieldType.Money);
            AddDataField("16. Podatek należny - Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 5%", "#P_16", EditorFieldType.Money);
            AddDataField("17. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 7% albo 8%", "#P_17", EditorFieldType.Money);
            AddDataField("18. Podatek należny - Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 7% albo 8%", "#P_18", EditorFieldType.Money);
            AddDataField("19. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 22% albo 23%", "#P_19", EditorFieldType.Money);
            AddDataField("20. Podatek należny - Dostawa towarów oraz świadczenie usług na terytorium kraju, opodatkowane stawką 22% albo 23%", "#P_20", EditorFieldType.Money);
            AddDataField("21. Podstawa opodatkowania - Wewnątrzwspólnotowa dostawa towarów", "#P_21", EditorFieldType.Money);
            AddDataField("22. Podstawa opodatkowania - Eksport towarów", "#P_22", EditorFieldType.Money);
            AddDataField("23. Podstawa opodatkowania - Wewnątrzwspólnotowe nabycie towarów", "#P_23", EditorFieldType.Money);
            AddDataField("24. Podatek należny - Wewnątrzwspólnotowe nabycie towarów", "#P_24", EditorFieldType.Money);
            AddDataField("25. Podstawa opodatkowania - Import towarów podlegający rozliczeniu zgodnie z art. 33a ustawy", "#P_25", EditorFieldType.Money);
            AddDataField("26. Podatek należny - Import towarów podlegający rozliczeniu zgodnie z art. 33a ustawy", "#P_26", EditorFieldType.Money);
            AddDataField("27. Podstawa opodatkowania - Import usług z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_27", EditorFieldType.Money);
            AddDataField("28. Podatek należny - Import usług z wyłączeniem usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_28", EditorFieldType.Money);
            AddDataField("29. Podstawa opodatkowania - Import usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_29", EditorFieldType.Money);
            AddDataField("30. Podatek należny - Import usług nabywanych od podatników podatku od wartości dodanej, do których stosuje się art. 28b ustawy", "#P_30", EditorFieldType.Money);
            AddDataField("31. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 lub 8 ustawy (wypełnia dostawca)", "#P_31", EditorFieldType.Money);
            AddDataField("32. Podstawa opodatkowania - Dostawa towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy (wypełnia nabywca)", "#P_32", EditorFieldType.Money);
            AddDataField("33. Podatek należny - Dostawa towarów, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 5 ustawy (wypełnia nabywca)", "#P_33", EditorFieldType.Money);
            AddDataField("34. Podstawa opodatkowania - Dostawa towarów oraz świadczenie usług, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 lub 8 ustawy (wypełnia nabywca)", "#P_34", EditorFieldType.Money);
            AddDataField("35. Podatek należny - Dostawa towarów oraz świadczenie usług, dla których podatnikiem jest nabywca zgodnie z art. 17 ust. 1 pkt 7 lub 8 ustawy (wypełnia nabywca)", "#P_35", EditorFieldType.Money);
            AddDataField("36. Kwota podatku należnego od towarów i usług objętych spisem z natury, o którym mowa w art. 14 ust. 5 ustawy", "#P_36", EditorFieldType.Money);
            AddDataField("37. Zwrot odliczonej lub zwróconej kwoty wydatkowanej na zakup kas rejestrujących, o którym mowa w art. 111 ust. 6 ustawy", "#P_37", EditorFieldType.Money);
            AddDataField("38. Kwota podatku należnego od wewnątrzwspólnotowego nabycia środków transportu, wykazanego w poz. 24, podlegająca wpłacie w terminie, o którym mowa w art. 103 ust. 3, w związku z ust. 4 ustawy", "#P_38", EditorFieldType.Money);
            AddDataField("39. Kwota podatku od wewnątrzwspólnotowego nabycia towarów, o których mowa w art. 103 ust. 5aa ustawy, podlegająca wpłacie w terminach, o których mowa w art. 103 ust. 5a i 5b ustawy", "#P_39", EditorFieldType.Money);
            AddDataField("40. Razem - Podstawa opodatkowania", "#P_40", EditorFieldType.Money);
            // Among the amounts, only this field and #P_54 pass the extra true, which the header
            // fields also use.
            AddDataField("41. Razem - Podatek należny", "#P_41", EditorFieldType.Money, true);

            AddSeparator("D. ROZLICZENIE PODATKU NALICZONEGO");
            AddSeparator("D1. PRZENIESIENIA");

            AddDataField("42. Kwota nadwyżki z poprzedniej deklaracji", "#P_42", EditorFieldType.Money);

            AddSeparator("D2. NABYCIE TOWARÓW I USŁUG ORAZ PODATEK NALICZONY Z UWZGLĘDNIENIEM KOREKT");

            AddDataField("43. Wartość netto - Nabycie towarów i usług zaliczanych u podatnika do środków trwałych", "#P_43", EditorFieldType.Money);
            AddDataField("44. Podatek naliczony - Nabycie towarów i usług zaliczanych u podatnika do środków trwałych", "#P_44", EditorFieldType.Money);
            AddDataField("45. Wartość netto - Nabycie towarów i usług pozostałych", "#P_45", EditorFieldType.Money);
            AddDataField("46. Podatek naliczony - Nabycie towarów i usług pozostałych", "#P_46", EditorFieldType.Money);

            AddSeparator("D3. PODATEK NALICZONY - DO ODLICZENIA (w zł)");

            AddDataField("47. Korekta podatku naliczonego od nabycia środków trwałych", "#P_47", EditorFieldType.Money);
            AddDataField("48. Korekta podatku naliczonego od pozostałych nabyć", "#P_48", EditorFieldType.Money);
            AddDataField("49. Korekta podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", "#P_49", EditorFieldType.Money);
            AddDataField("50. Korekta podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", "#P_50", EditorFieldType.Money);
            AddDataField("51: Razem kwota podatku naliczonego do odliczenia", "#P_51", EditorFieldType.Money);

            AddSeparator("E. OBLICZENIE WYSOKOŚCI ZOBOWIĄZANIA PODATKOWEGO LUB KWOTY ZWROTU (w zł)");

            AddDataField("52: Kwota wydatkowana na zakup kas rejestrujących, do odliczenia w danym okresie rozliczeniowym", "#P_52", EditorFieldType.Money);
            AddDataField("53. Kwota podatku objęta zaniechaniem poboru", "#P_53", EditorFieldType.Money);
            AddDataField("54. Kwota podatku podlegającego wpłacie do urzędu skarbowego", "#P_54", EditorFieldType.Money, true);
            AddDataField("55. Kwota wydatkowana na zakup kas rejestrujących, przysługująca do zwrotu w danym okresie rozliczeniowym", "#P_55", EditorFieldType.Money);
            AddDataField("56. Nadwyżka podatku naliczonego nad należnym", "#P_56", EditorFieldType.Money);
            AddDataField("57. Kwota do zwrotu na rachunek wskazany przez podatnika", "#P_57", EditorFieldType.Money);
            AddDataField("58. w tym kwota do zwrotu - na rachunek VAT", "#P_58", EditorFieldType.Money);
            // Position 68 sits between 58 and 59 instead of in numeric order. BuildXML emits P_68
            // at the same spot, so moving it here changes only the display, not the XML order.
            AddDataField("68. Podatnik wnioskuje o zwrot podatku na rachunek VAT (wykazany w poz. 58)", "#P_68", EditorFieldType.Boolean);
            AddDataField("59. w tym kwota do zwrotu - w terminie 25 dni (art. 87 ust. 6 ustawy)", "#P_59", EditorFieldType.Money);
            AddDataField("60. w tym kwota do zwrotu - w terminie 60 dni", "#P_60", EditorFieldType.Money);
            AddDataField("61. w tym kwota do zwrotu - w terminie 180 dni", "#P_61", EditorFieldType.Money);
            AddDataField("62. Kwota do przeniesienia na następny okres rozliczeniowy", "#P_62", EditorFieldType.Money);

            AddSeparator("F. INFORMACJE DODATKOWE");
            // These flags are Boolean fields. BuildXML writes them with AsBoolean, in the sequence
            // 63–67, then 69, then 70.
            AddDataField("63. Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 119 ustawy", "#P_63", EditorFieldType.Boolean);
            AddDataField("64. Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 120 ust. 4 lub 5 ustawy", "#P_64", EditorFieldType.Boolean);
            AddDataField("65. Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 122 ustawy", "#P_65", EditorFieldType.Boolean);
            AddDataField("66. Podatnik wykonywał w okresie rozliczeniowym czynności, o których mowa w art. 136 ustawy", "#P_66", EditorFieldType.Boolean);
            AddDataField("67. Podatnik korzysta z obniżenia zobowiązania podatkowego, o którym mowa w art. 108d ustawy", "#P_67", EditorFieldType.Boolean);
            AddDataField("69. Podatnik wystawił w okresie rozliczeniowym fakturę, o której mowa w art. 106e ust. 1 pkt 18a ustawy", "#P_69", EditorFieldType.Boolean);
            AddDataField("70. Informacja dodatkowa", "#P_70", EditorFieldType.Boolean);

            AddSeparator("F. OŚWIADCZENIE PODATNIKA LUB OSOBY REPREZENTUJĄCEJ PODATNIKA");

            // The pattern needs at least one character, an '@', and at least one more character.
            // "a@b" fits, while "@b" and "a@" do not.
            AddDataField("73. Adres e-mail", "#P_73", EditorFieldType.String, false, 255, @"(.)+@(.)+");
            AddDataField("74. Telefon kontaktowy", "#P_74", EditorFieldType.String, false, 40);
            AddDataField("Imię i nazwisko", "#PelnaNazwa", EditorFieldType.String, false);
            AddDataField("75. Data wypełnienia", "#P_75", EditorFieldType.Date);
        }

        /// <summary>
        /// Prefills the reporting period and the contact data. It uses the indexer, so it depends
        /// on Create having registered these keys. Fields that are not set here keep whatever value
        /// the base class gives them.
        /// </summary>
        public override void SetDefault()
        {
            // Both lines step back one month from the current clock. Run in January, AddMonths(-1)
            // lands in December of the prior year, so #Rok becomes the previous year and #Miesiac
            // becomes 12, not 0.
            this["#Rok"].Value = DateTime.Now.AddMonths(-1).Year;
            this["#Miesiac"].Value = DateTime.Now.AddMonths(-1).Month;
            // The email, phone, full name and tax office come from stored settings, read by
            // section and key, with an empty string passed as the last argument.
            this["#P_73"].Value = Settings.ReadString("DaneFirmy", "Email", "");
            this["#P_74"].Value = Settings.ReadString("DaneFirmy", "Telefon", "");
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "Nazwa", "");
            this["#KodUrzedu"].Value = Settings.ReadString("VAT", "UrzadSkarbowy", "");
        }

        /// <summary>
        /// Left empty, so editing one field never updates another. Sums such as positions 40, 41
        /// and 51 are not computed from their parts.
        /// </summary>
        public override void ValueChanged(EditorField editorField)
        {
        }

        /// <summary>
        /// Writes the declaration in document order. Every Open is matched by a Close with the same
        /// name, in reverse order: Deklaracja wraps Naglowek, Podmiot1 and PozycjeSzczegolowe, and
        /// Podmiot1 wraps OsobaFizyczna. Dropping or reordering a Close would change the nesting of
        /// everything that follows it.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            // Attribute names and values follow the element name as alternating pairs. They
            // declare the default namespace and the etd and xsi prefixes on the root.
            xml.Open("Deklaracja", "xmlns", "http://crd.gov.pl/wzor/2019/11/08/8836/", "xmlns:etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");

            // Naglowek

            xml.Open("Naglowek");

            // The header's fixed attributes are again given as name/value pairs after the element
            // content. The "(20)" in kodSystemowy agrees with the WariantFormularza value below.
            xml.Add("KodFormularza", "VAT-7",
                "kodSystemowy", "VAT-7 (20)",
                "wersjaSchemy", "1-0E",
                "kodPodatku", "VAT",
                "rodzajZobowiazania", "Z");

            xml.Add("WariantFormularza", 20);
            // CelZlozenia carries an extra attribute poz="P_7", supplied as a name/value pair
            // after the value.
            xml.Add("CelZlozenia", this["#CelZlozenia"].AsInt, "poz", "P_7");
            // Year, month and office code come from the fields that Create registers in section A
            // and that SetDefault prefills.
            xml.Add("Rok", this["#Rok"].AsInt, true);
            xml.Add("Miesiac", this["#Miesiac"].AsInt, true);
            xml.Add("KodUrzedu", this["#KodUrzedu"].AsString, true);

            xml.Close("Naglowek");

            // Podmiot1

            xml.Open("Podmiot1", "rola", "Podatnik");
            // The taxpayer is always written as a natural person. The three values here are the
            // only ones that section B of Create collects.
            xml.Open("OsobaFizyczna");

            xml.Add("NIP", this["#NIP"].AsString, true);
            xml.Add("ImiePierwsze", this["#ImiePierwsze"].AsString, true);
            xml.Add("Nazwisko", this["#Nazwisko"].AsString, true);

            xml.Close("OsobaFizyczna");
            xml.Close("Podmiot1");

            xml.Open("PozycjeSzczegolowe");

            // Every amount is written through AsInt, although the fields were registered as Money,
            // so the output carries integer amounts. The order of these calls sets the order of
            // the P_ elements inside PozycjeSzczegolowe.
            xml.Add("P_10", this["#P_10"].AsInt);
            xml.Add("P_11", this["#P_11"].AsInt);
            xml.Add("P_12", this["#P_12"].AsInt);
            xml.Add("P_13", this["#P_13"].AsInt);
            xml.Add("P_14", this["#P_14"].AsInt);
            xml.Add("P_15", this["#P_15"].AsInt);
            xml.Add("P_16", this["#P_16"].AsInt);
            xml.Add("P_17", this["#P_17"].AsInt);
            xml.Add("P_18", this["#P_18"].AsInt);
            xml.Add("P_19", this["#P_19"].AsInt);
            xml.Add("P_20", this["#P_20"].AsInt);
            xml.Add("P_21", this["#P_21"].AsInt);
            xml.Add("P_22", this["#P_22"].AsInt);
            xml.Add("P_23", this["#P_23"].AsInt);
            xml.Add("P_24", this["#P_24"].AsInt);
            xml.Add("P_25", this["#P_25"].AsInt);
            xml.Add("P_26", this["#P_26"].AsInt);
            xml.Add("P_27", this["#P_27"].AsInt);
            xml.Add("P_28", this["#P_28"].AsInt);
            xml.Add("P_29", this["#P_29"].AsInt);
            xml.Add("P_30", this["#P_30"].AsInt);
            xml.Add("P_31", this["#P_31"].AsInt);
            xml.Add("P_32", this["#P_32"].AsInt);
            xml.Add("P_33", this["#P_33"].AsInt);
            xml.Add("P_34", this["#P_34"].AsInt);
            xml.Add("P_35", this["#P_35"].AsInt);
            xml.Add("P_36", this["#P_36"].AsInt);
            xml.Add("P_37", this["#P_37"].AsInt);
            xml.Add("P_38", this["#P_38"].AsInt);
            xml.Add("P_39", this["#P_39"].AsInt);
            xml.Add("P_40", this["#P_40"].AsInt);
            xml.Add("P_41", this["#P_41"].AsInt);
            xml.Add("P_42", this["#P_42"].AsInt);
            xml.Add("P_43", this["#P_43"].AsInt);
            xml.Add("P_44", this["#P_44"].AsInt);
            xml.Add("P_45", this["#P_45"].AsInt);
            xml.Add("P_46", this["#P_46"].AsInt);
            xml.Add("P_47", this["#P_47"].AsInt);
            xml.Add("P_48", this["#P_48"].AsInt);
            xml.Add("P_49", this["#P_49"].AsInt);
            xml.Add("P_50", this["#P_50"].AsInt);
            xml.Add("P_51", this["#P_51"].AsInt);
            xml.Add("P_52", this["#P_52"].AsInt);
            xml.Add("P_53", this["#P_53"].AsInt);
            xml.Add("P_54", this["#P_54"].AsInt);
            xml.Add("P_55", this["#P_55"].AsInt);
            xml.Add("P_56", this["#P_56"].AsInt);
            xml.Add("P_57", this["#P_57"].AsInt);
            xml.Add("P_58", this["#P_58"].AsInt);
            // P_68 is emitted between P_58 and P_59, matching its place in Create.
            xml.Add("P_68", this["#P_68"].AsBoolean);
            xml.Add("P_59", this["#P_59"].AsInt);
            xml.Add("P_60", this["#P_60"].AsInt);
            xml.Add("P_61", this["#P_61"].AsInt);
            xml.Add("P_62", this["#P_62"].AsInt);
            // The information flags are written with AsBoolean, and P_69 directly follows P_67.
            xml.Add("P_63", this["#P_63"].AsBoolean);
            xml.Add("P_64", this["#P_64"].AsBoolean);
            xml.Add("P_65", this["#P_65"].AsBoolean);
            xml.Add("P_66", this["#P_66"].AsBoolean);
            xml.Add("P_67", this["#P_67"].AsBoolean);
            xml.Add("P_69", this["#P_69"].AsBoolean);
            xml.Add("P_70", this["#P_70"].AsBoolean);
            // Contact email and phone are written as strings, after all amounts and flags. The
            // declaration date is written with AsDateTime.
            xml.Add("P_73", this["#P_73"].AsString);
            xml.Add("P_74", this["#P_74"].AsString);
            xml.Add("P_75", this["#P_75"].AsDateTime);

            xml.Close("PozycjeSzczegolowe");

            // A constant element placed after PozycjeSzczegolowe is closed, as a direct child of
            // the root.
            xml.Add("Pouczenia", 1);

            // Closes the root, which completes the document the builder holds.
            xml.Close("Deklaracja");
        }
    }
}
