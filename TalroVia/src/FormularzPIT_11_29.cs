/*
 * Builds and fills the PIT-11 information form for one employee and writes it out as declaration
 * XML. Create lays out the fields, and SetDefault fills the payer from settings and the taxpayer
 * from the employee picked in a browser. SetDefault then calls UzupelnijDane, which builds
 * aggregate queries from Select, From and Where, sums that employee's payments for the chosen year
 * by contract type, age and flags, and writes the results into the position fields. ValueChanged
 * reruns the sums when the year changes. BuildXML writes the header, both parties and the
 * positions, stopping at a point chosen by NumerWariantu, and BindingXML reads such XML back into
 * the fields.
 */
using System;
using System.Data;
using Galnevex.Library;
using TalroVia.KadryPlace;

namespace TalroVia
{
    /// <summary>
    /// Fields are read and written through the indexer this[name], using the column names given to
    /// AddDataField. SetDefault, UzupelnijDane, BindingXML and BuildXML repeat those names as
    /// literal strings, so renaming a field in Create means renaming it in every one of them.
    /// </summary>
    public class FormularzPIT_11_29 : EdytorFormularzy
    {
        /// <summary>
        /// These members are virtual so a form for another variant can override the namespace,
        /// codes and variant number. The variant number controls which positions BuildXML writes.
        /// </summary>
        protected virtual string XmlNamespace
        {
            // BuildXML puts this on the root Deklaracja element as its default namespace.
            get { return "http://crd.gov.pl/wzor/2022/11/09/11890/"; }
        }
        protected virtual string EtdNamespace
        {
            // BuildXML binds this to the etd prefix. Only the payer's OsobaFizyczna tags use that
            // prefix.
            get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/15/eD/DefinicjeTypy/"; }
        }
        protected virtual string KodSystemowy
        {
            // This is written as the kodSystemowy attribute of KodFormularza.
            get { return "PIT-11 (29)"; }
        }
        protected virtual string WariantFormularza
        {
            // This string goes into the WariantFormularza element. The separate integer
            // NumerWariantu drives the branching in BuildXML, so a subclass that changes one must
            // change the other to match.
            get { return "29"; }
        }
        protected virtual int NumerWariantu
        {
            // At 29 this value passes every early return in BuildXML (23, 24, 26 or below, 27 and
            // 28), so the full list up to P_123 is written. Because it is above 24, P_5 is written
            // instead of P_10.
            get { return 29; }
        }
        protected virtual string WersjaSchemy
        {
            // This is written as the wersjaSchemy attribute of KodFormularza.
            get { return "1-1E"; }
        }

        /// <summary>
        /// The editor's default size is set to 800 by 600 before any field exists. Create adds the
        /// fields later.
        /// </summary>
        public FormularzPIT_11_29(Editor editor) : base(editor)
        {
            editor.SetDefaultSize(800, 600, true);
        }

        /// <summary>
        /// Fields are added in display order under separators for parts A to G. Amount positions
        /// use Currency, and advance positions (33, 40, 47 and so on up to 94) use Decimal2.
        /// BuildXML passes the first kind through Kwota and the second through Zaokraglij, so a new
        /// position should follow the same pairing.
        /// </summary>
        public override void Create()
        {
            AddSection("PIT-11");
            // ValueChanged watches this field: changing it recomputes every total that
            // UzupelnijDane fills.
            AddDataField("Rok", "#Rok", EditorFieldType.BigInt, true);

            AddSeparator("A. MIEJSCE I CEL SKŁADANIA INFORMACJI");
            // SetDefault stores a KOD value from URZAD_SKARBOWY here, taken from the employee's
            // ID_URZAD_SKARBOWY. BuildXML writes the field's string as KodUrzedu.
            AddDataField("Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA", true);
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia());

            AddSeparator("B. DANE IDENTYFIKACYJNE SKŁADAJĄCEGO");
            // The same setting chooses the payer block in SetDefault and BuildXML. The fields
            // created here must match the ones those methods read and write.
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna"))
            {
                AddDataField("Identyfikator podatkowy NIP", "#OsobaNiefizyczna|NIP", EditorFieldType.Nip, true);
                AddDataField("Pełna nazwa", "#OsobaNiefizyczna|PelnaNazwa", EditorFieldType.NoEmptyString, true, 240);
            }
            else
            {
                AddDataField("Identyfikator podatkowy NIP", "#OsobaFizyczna|NIP", EditorFieldType.Nip, true);
                AddDataField("Pierwsze imię", "#OsobaFizyczna|ImiePierwsze", EditorFieldType.String, true, 30);
                AddDataField("Nazwisko", "#OsobaFizyczna|Nazwisko", EditorFieldType.String, true, 81);
                AddDataField("Data urodzenia", "#OsobaFizyczna|DataUrodzenia", EditorFieldType.Date, true);
            }

            AddSeparator("C. DANE IDENTYFIKACYJNE I ADRES ZAMIESZKANIA PODATNIKA");
            // UzupelnijDane sets this to true. BuildXML writes its raw Value as P_11, and for
            // variants up to 24 also writes its boolean as P_10.
            AddDataField("Rodzaj obowiązku podatkowego podatnika", "#P_11", new RodzajObowiazkuPodatkowego());
            // PESEL is not required, but NIP below is. BindingXML later makes NIP required only
            // when PESEL is empty, which matches BuildXML writing just one of the two.
            AddDataField("Identyfikator podatkowy numer PESEL", "#PESEL", EditorFieldType.Pesel);
            AddDataField("Identyfikator podatkowy NIP", "#NIP", EditorFieldType.Nip, true);
            // BuildXML writes NrId, RodzajNrId and KodKrajuWydania only when this field is
            // non-empty, so the two fields below have no effect on their own.
            AddDataField("Zagraniczny numer identyfikacyjny podatnika (numer dokumentu stwierdzającego tożsamość)", "#NrId", EditorFieldType.String, false, 50);
            AddDataField("Rodzaj numeru dokumentu stwierdzającego tożsamość", "#RodzajNrId", new RodzajNrId());
            AddDataField("Kraj wydania dokumentu stwierdzającego tożsamość", "#KodKrajuWydania", "SKROT", "NAZWA", "KRAJ", "", "NAZWA", false);
            AddDataField("Nazwisko", "#Nazwisko", EditorFieldType.String, true, 81);
            AddDataField("Pierwsze imię", "#ImiePierwsze", EditorFieldType.String, true, 30);
            AddDataField("Data urodzenia", "#DataUrodzenia", EditorFieldType.Date, true);
            // SetDefault fills this with PL for both address sources.
            AddDataField("Kraj zamieszkania", "#KodKraju", "SKROT", "NAZWA", "KRAJ", "", "NAZWA", true);
            AddDataField("Województwo", "#Wojewodztwo", EditorFieldType.String, true, 36);
            AddDataField("Powiat", "#Powiat", EditorFieldType.String, true, 36);
            AddDataField("Gmina", "#Gmina", EditorFieldType.String, true, 36);
            AddDataField("Nazwa ulicy", "#Ulica", EditorFieldType.String, true, 65);
            // SetDefault fills the street, building and flat fields from the employee's address
            // columns, and the user can edit them before export.
            AddDataField("Numer budynku", "#NrDomu", EditorFieldType.String, true, 9);
            AddDataField("Numer lokalu", "#NrLokalu", EditorFieldType.String, true, 10);
            AddDataField("Miejscowość", "#Miejscowosc", EditorFieldType.String, true, 56);
            AddDataField("Kod pocztowy", "#KodPocztowy", EditorFieldType.String, true, 8);
            
            AddSeparator("D. INFORMACJA O KOSZTACH UZYSKANIA PRZYCHODU");
            // P_28 is written by BuildXML as its raw Value, with no amount formatting.
            AddDataField("28. Informacja o kosztach uzyskania przychodu. Koszty uzyskania przychodów, wykazane w poz. 30, zostały uwzględnione do wysokości przysługującej podatnikowi", "#P_28", new InformacjaKoszty());

            AddSeparator("E. DOCHODY PODATNIKA, POBRANE ZALICZKI ORAZ POBRANE SKŁADKI NA UBEZPIECZENIA SPOŁECZNE");

            // The embedded \r\n breaks the long separator caption onto a second line.
            AddSeparator("E. 1. Należności ze stosunku: pracy, służbowego, spółdzielczego i z pracy nakładczej, wypłacone przez zakład pracy oraz płatników\r\n,      o których mowa w art. 42e ust. 1 ustawy, z wyjątkiem należności wykazanych w wierszu 2 albo 3");
            // UzupelnijDane fills P_29 to P_31 and P_33 to P_35 for row 1. P_32 is not set in
            // code, so it keeps whatever the user enters.
            AddDataField("29. Przychód", "#P_29", EditorFieldType.Currency);
            AddDataField("30. Koszty uzyskania przychodów", "#P_30", EditorFieldType.Currency);
            AddDataField("31. Dochód", "#P_31", EditorFieldType.Currency);
            AddDataField("32. Dochód zwolniony od podatku", "#P_32", EditorFieldType.Currency);
            AddDataField("33. Zaliczka pobrana przez płatnika", "#P_33", EditorFieldType.Decimal2);
            AddDataField("34. Przychody, do których zastosowano odliczenie kosztów uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3 ustawy", "#P_34", EditorFieldType.Currency);
            AddDataField("35. Koszty uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3", "#P_35", EditorFieldType.Currency);

            AddSeparator("E. 2. Należności z tytułów wymienionych w wierszu 1, otrzymane przez podatników do ukończenia 26. roku życia");
            // UzupelnijDane fills P_36 to P_38 and P_40 for row 2 from the under-26 payments
            // without the ZEROWY_PIT flag. P_39, P_41 and P_42 are left to the user.
            AddDataField("36. Przychód", "#P_36", EditorFieldType.Currency);
            AddDataField("37. Koszty uzyskania przychodów", "#P_37", EditorFieldType.Currency);
            AddDataField("38. Dochód", "#P_38", EditorFieldType.Currency);
            AddDataField("39. Dochód zwolniony od podatku", "#P_39", EditorFieldType.Currency);
            AddDataField("40. Zaliczka pobrana przez płatnika", "#P_40", EditorFieldType.Decimal2);
            AddDataField("41. Przychody, do których zastosowano odliczenie kosztów uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3 ustawy", "#P_41", EditorFieldType.Currency);
            AddDataField("42. Koszty uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3", "#P_42", EditorFieldType.Currency);

            AddSeparator("E. 3. Należności z tytułów wymienionych w wierszu 1, otrzymane przez podatników od ukończenia wieku emerytalnego");
            // Nothing in rows 3 and 4 (P_43 to P_53) is set by UzupelnijDane. These are entered by
            // hand.
            AddDataField("43. Przychód", "#P_43", EditorFieldType.Currency);
            AddDataField("44. Koszty uzyskania przychodów", "#P_44", EditorFieldType.Currency);
            AddDataField("45. Dochód", "#P_45", EditorFieldType.Currency);
            AddDataField("46. Dochód zwolniony od podatku", "#P_46", EditorFieldType.Currency);
            AddDataField("47. Zaliczka pobrana przez płatnika", "#P_47", EditorFieldType.Decimal2);
            AddDataField("48. Przychody, do których zastosowano odliczenie kosztów uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3 ustawy", "#P_48", EditorFieldType.Currency);
            AddDataField("49. Koszty uzyskania przychodów na podstawie art. 22 ust. 9 pkt 3", "#P_49", EditorFieldType.Currency);

            AddSeparator("E. 4. Emerytury – renty zagraniczne");
            AddDataField("50. Przychód", "#P_50", EditorFieldType.Currency);
            AddDataField("51. Dochód", "#P_51", EditorFieldType.Currency);
            AddDataField("52. Dochód zwolniony od podatku", "#P_52", EditorFieldType.Currency);
            AddDataField("53. Zaliczka pobrana przez płatnika", "#P_53", EditorFieldType.Decimal2);

            AddSeparator("E. 5. Działalność wykonywana osobiście, o której mowa w art. 13 pkt 2, 4-9 ustawy, w tym z umowy o dzieło oraz czynności związane\r\n      z pełnieniem obowiązków społecznych lub obywatelskich, z wyjątkiem należności wykazanych w wierszach 6 i 7 albo 8");
            // Row 5 receives the combined dzieło and praktyka totals from UzupelnijDane.
            AddDataField("54. Przychód", "#P_54", EditorFieldType.Currency);
            AddDataField("55. Koszty uzyskania przychodów", "#P_55", EditorFieldType.Currency);
            AddDataField("56. Dochód", "#P_56", EditorFieldType.Currency);
            AddDataField("57. Zaliczka pobrana przez płatnika", "#P_57", EditorFieldType.Decimal2);

            AddSeparator("E. 6. Należności z tytułu umowy zlecenia, o której mowa w art. 13 pkt 8 ustawy, z wyjątkiem należności wykazanych w wierszu 7 albo 8");
            // Row 6 receives the zlecenie total minus its under-26 and declaration parts.
            AddDataField("58. Przychód", "#P_58", EditorFieldType.Currency);
            AddDataField("59. Koszty uzyskania przychodów", "#P_59", EditorFieldType.Currency);
            AddDataField("60. Dochód", "#P_60", EditorFieldType.Currency);
            AddDataField("61. Zaliczka pobrana przez płatnika", "#P_61", EditorFieldType.Decimal2);

            AddSeparator("E. 7. Należności z tytułu wymienionego w wierszu 6, otrzymane przez podatników do ukończenia 26. roku życia");
            // Row 7 receives only the under-26 zlecenie payments without the ZEROWY_PIT flag.
            // Flagged ones appear only in P_109, P_111 and P_97.
            AddDataField("62. Przychód", "#P_62", EditorFieldType.Currency);
            AddDataField("63. Koszty uzyskania przychodów", "#P_63", EditorFieldType.Currency);
            AddDataField("64. Dochód", "#P_64", EditorFieldType.Currency);
            AddDataField("65. Zaliczka pobrana przez płatnika", "#P_65", EditorFieldType.Decimal2);

            AddSeparator("E. 8. Należności z tytułu wymienionego w wierszu 6, otrzymane przez podatników od ukończenia wieku emerytalnego");
            // Row 8 (P_66 to P_69) is not set in code.
            AddDataField("66. Przychód", "#P_66", EditorFieldType.Currency);
            AddDataField("67. Koszty uzyskania przychodów", "#P_67", EditorFieldType.Currency);
            AddDataField("68. Dochód", "#P_68", EditorFieldType.Currency);
            AddDataField("69. Zaliczka pobrana przez płatnika", "#P_69", EditorFieldType.Decimal2);
            
            AddSeparator("E. 9. Prawa autorskie i inne prawa, o których mowa w art. 18 ustawy");
            AddDataField("70. Przychód", "#P_70", EditorFieldType.Currency);
            AddDataField("71. Dochód", "#P_71", EditorFieldType.Currency);
            AddDataField("72. Zaliczka pobrana przez płatnika", "#P_72", EditorFieldType.Decimal2);
            AddDataField("73. Przychody, do których zastosowano koszty uzyskania przychodów na podstawie art. 22 ust. 9 pkt 1-3 ustawy", "#P_73", EditorFieldType.Currency);
            AddDataField("74. Koszty uzyskania przychodów na podstawie art. 22 ust. 9 pkt 1-3 ustawy", "#P_74", EditorFieldType.Currency);
            
            AddSeparator("E. 10. Należności z tytułu praktyk absolwenckich lub staży uczniowskich, z wyjątkiem należności wykazanych w wierszu 11");
            // Rows 10 to 14 (P_75 to P_89) are not set in code. Praktyka payments are summed into
            // row 5 instead.
            AddDataField("75. Przychód", "#P_75", EditorFieldType.Currency);
            AddDataField("76. Dochód", "#P_76", EditorFieldType.Currency);
            AddDataField("77. Zaliczka pobrana przez płatnika", "#P_77", EditorFieldType.Decimal2);

            AddSeparator("E. 11. Należności z tytułu wymienionego w wierszu 10, otrzymane przez podatników do ukończenia 26. roku życia");
            AddDataField("78. Przychód", "#P_78", EditorFieldType.Currency);
            AddDataField("79. Dochód", "#P_79", EditorFieldType.Currency);
            AddDataField("80. Zaliczka pobrana przez płatnika", "#P_80", EditorFieldType.Decimal2);

            AddSeparator("E. 12. Zasiłki macierzyńskie, z wyjątkiem zasiłków wykazanych w wierszu 13 albo 14");
            AddDataField("81. Przychód", "#P_81", EditorFieldType.Currency);
            AddDataField("82. Dochód", "#P_82", EditorFieldType.Currency);
            AddDataField("83. Zaliczka pobrana przez płatnika", "#P_83", EditorFieldType.Decimal2);

            AddSeparator("E. 13. Zasiłki macierzyńskie otrzymane przez podatników do ukończenia 26. roku życia");
            AddDataField("84. Przychód", "#P_84", EditorFieldType.Currency);
            AddDataField("85. Dochód", "#P_85", EditorFieldType.Currency);
            AddDataField("86. Zaliczka pobrana przez płatnika", "#P_86", EditorFieldType.Decimal2);

            AddSeparator("E. 14. Zasiłki macierzyńskie otrzymane przez podatników od ukończenia wieku emerytalnego");
            AddDataField("87. Przychód", "#P_87", EditorFieldType.Currency);
            AddDataField("88. Dochód", "#P_88", EditorFieldType.Currency);
            AddDataField("89. Zaliczka pobrana przez płatnika", "#P_89", EditorFieldType.Decimal2);

            AddSeparator("E. 15. Inne źródła");
            // UzupelnijDane sets P_90, P_91, P_92 and P_94 to P_97. P_93 keeps the user's value.
            AddDataField("90. Przychód", "#P_90", EditorFieldType.Currency);
            AddDataField("91. Koszty uzyskania przychodów", "#P_91", EditorFieldType.Currency);
            AddDataField("92. Dochód", "#P_92", EditorFieldType.Currency);
            AddDataField("93. Dochód zwolniony od podatku", "#P_93", EditorFieldType.Currency);
            AddDataField("94. Zaliczka pobrana przez płatnika", "#P_94", EditorFieldType.Decimal2);
            AddDataField("95. Składki na ubezpieczenia społeczne, o których mowa w przepisach ustawy, podlegające odliczeniu od dochodu, w tym zagraniczne, o których mowa w art. 26 ust. 1 pkt 2a ustawy, z wyjątkiem wykazanych w poz. 96", "#P_95", EditorFieldType.Currency);
            AddDataField("96. Składki na ubezpieczenia społeczne, o których mowa w przepisach ustawy20), w tym zagraniczne, o których mowa w art. 26 ust. 1 pkt 2a ustawy, których podstawę wymiaru stanowi przychód wymieniony w wierszach 2, 3, 7, 8 i 11 części E", "#P_96", EditorFieldType.Currency);
            AddDataField("97. Składki na ubezpieczenia społeczne, o których mowa w przepisach ustawy, których podstawę wymiaru stanowi przychód zwolniony na podstawie art. 21 ust. 1 pkt 148 oraz 152-154 ustawy, wykazane odpowiednio w poz. 110, 111, 112, 115 i 116", "#P_97", EditorFieldType.Currency);

            AddSeparator("F. INFORMACJA O WYSOKOŚCI PRZYCHODÓW, O KTÓRYCH MOWA W ART. 20 UST. 1 USTAWY");
            // No field in part F is set in code, including the total in P_105.
            AddDataField("98. Wynagrodzenie z tytułu umowy o pomocy przy zbiorach - przychód", "#P_98", EditorFieldType.Currency);
            AddDataField("99. Rodzaj przychodu", "#P_99", EditorFieldType.String, false, 240);
            AddDataField("100. Przychód", "#P_100", EditorFieldType.Currency);
            AddDataField("101. Rodzaj przychodu", "#P_101", EditorFieldType.String, false, 240);
            AddDataField("102. Przychód", "#P_102", EditorFieldType.Currency);
            AddDataField("103. Rodzaj przychodu", "#P_103", EditorFieldType.String, false, 240);
            AddDataField("104. Przychód", "#P_104", EditorFieldType.Currency);
            AddDataField("105. Razem. Suma kwot - przychód", "#P_105", EditorFieldType.Currency);

            AddSeparator("G. INFORMACJA O PRZYCHODACH ZWOLNIONYCH OD PODATKU, ZAŁĄCZNIKU ORAZ O POBRANYCH PRZEZ PŁATNIKA SKŁADKACH");
            // In part G, code sets P_109 to P_111 and P_114 to P_116. The other amounts here are
            // typed in.
            AddDataField("106. Przychody z tytułu stypendium, o którym mowa w art. 21 ust. 1 pkt 40b ustawy", "#P_106", EditorFieldType.Currency);
            AddDataField("107. Przychody otrzymywane z zagranicy, o których mowa w art. 21 ust. 1 pkt 74 ustawy, między innymi renty inwalidzkie z tytułu inwalidztwa wojennego", "#P_107", EditorFieldType.Currency);
            AddDataField("108. Przychody pochodzące ze środków bezzwrotnej pomocy zagranicznej, o których mowa w art. 21 ust. 1 pkt 46 ustawy", "#P_108", EditorFieldType.Currency);
            // This is one of two required amounts in part G. BuildXML passes true as a second
            // argument to Kwota for it and for P_114, and for no other position.
            AddDataField("109. Przychody ze stosunku pracy i stosunków pokrewnych, z umów zlecenia, praktyk absolwenckich lub staży uczniowskich oraz z zasiłków macierzyńskich, o których mowa w art. 21 ust. 1 pkt 148 ustawy Należy wykazać kwotę przychodu, do wysokości limitu zwolnienia", "#P_109", EditorFieldType.Currency, true);
            AddDataField("110. w tym przychody ze stosunku pracy i stosunków pokrewnych", "#P_110", EditorFieldType.Currency);
            AddDataField("111. w tym przychody z umów zlecenia", "#P_111", EditorFieldType.Currency);
            AddDataField("112. w tym przychody z tytułu praktyk absolwenckich lub staży uczniowskich", "#P_112", EditorFieldType.Currency);
            AddDataField("113. w tym przychody przychody z zasiłków macierzyńskich", "#P_113", EditorFieldType.Currency);
            AddDataField("114. Przychody ze stosunku pracy i stosunków pokrewnych, z umów zlecenia oraz z zasiłków macierzyńskich o których mowa w art. 21 ust. 1 pkt 152-154 ustawy Należy wykazać kwotę przychodu, do wysokości limitu zwolnienia", "#P_114", EditorFieldType.Currency, true);
            AddDataField("115. w tym przychody ze stosunku pracy i stosunków pokrewnych", "#P_115", EditorFieldType.Currency);
            AddDataField("116. w tym przychody z umów zlecenia", "#P_116", EditorFieldType.Currency);
            AddDataField("117. w tym przychody przychody z zasiłków macierzyńskich", "#P_117", EditorFieldType.Currency);
            // BuildXML writes at most one of P_118 to P_120, taking the first one that is ticked.
            AddDataField("118. Rodzaj (podstawa prawna) przychodu zwolnionego od podatku, wykazanego w poz. 114: Art. 21 ust. 1 pkt 152 ustawy", "#P_118", EditorFieldType.Boolean);
            AddDataField("119. Art. 21 ust. 1 pkt 153 ustawy", "#P_119", EditorFieldType.Boolean);
            AddDataField("120. 21 ust. 1 pkt 154 ustawy", "#P_120", EditorFieldType.Boolean);
            // UzupelnijDane sets this to true on every recompute.
            AddDataField("121: Do niniejszej informacji dołączono informację PIT-R", "#P_121", EditorFieldType.Boolean);
            AddDataField("122. Składki na ubezpieczenie zdrowotne pobrane przez płatnika do wysokości 9% podstawy jej wymiaru", "#P_122", EditorFieldType.Currency);
            // P_123 is not set in code. P_122 above is the summed health contribution.
            AddDataField("123. Składki członkowskie na rzecz związków zawodowych pobrane przez płatnika, podlegające odliczeniu od dochodu, o których mowa w art. 26 ust. 1 pkt 2c ustawy", "#P_123", EditorFieldType.Currency);
        }

        /// <summary>
        /// Payer data come from settings and taxpayer data from the chosen employee's PRACOWNIK
        /// row. The sums are filled last. If the browser returns false, Abort is called and no
        /// employee field is set.
        /// </summary>
        public override void SetDefault()
        {
            // The defaults take the previous month, so in January the year becomes last year.
            this["#Rok"].Value = DateTime.Now.AddMonths(-1).Year;
            // Month, email and phone are assigned to fields that Create does not add. BuildXML
            // does not read them.
            this["#Miesiac"].Value = DateTime.Now.AddMonths(-1).Month;
            this["#Email"].Value = Settings.ReadString("DaneFirmy", "Email");
            this["#Telefon"].Value = Settings.ReadString("DaneFirmy", "Telefon");

            if (!Settings.ReadBool("DaneFirmy", "OsobowoscPrawna"))
            {
                this["#OsobaFizyczna|NIP"].Value = Settings.ReadString("DaneFirmy", "NIP");
                // The setting is split on spaces with empty parts dropped. The first word becomes
                // the surname and the second the first name, and any further words are ignored.
                // One word leaves the first name empty, and a null setting gives an empty array,
                // so both names become "".
                string[] nazwiskoImie = (Settings.ReadString("Wlasciciel", "NazwiskoImie") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                this["#OsobaFizyczna|ImiePierwsze"].Value = nazwiskoImie.Length > 1 ? nazwiskoImie[1] : "";
                this["#OsobaFizyczna|Nazwisko"].Value = nazwiskoImie.Length > 0 ? nazwiskoImie[0] : "";
                // When the setting holds no date, ReadDate is given DateTime.Now to fall back on.
                this["#OsobaFizyczna|DataUrodzenia"].Value = Settings.ReadDate("Wlasciciel", "DataUrodzenia", DateTime.Now);
            }
            else
            {
                this["#OsobaNiefizyczna|NIP"].Value = Settings.ReadString("DaneFirmy", "NIP");
                this["#OsobaNiefizyczna|PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy");
            }

            // The browser's Id is formatted straight into the WHERE text of the next query.
            BrowserPracownicy browser = new BrowserPracownicy();
            // If the worker browser is cancelled, the form is aborted and no data are filled.
            if (Controller.BrowserOpen(browser, true))
            {
                // Only the first matching worker row is used.
                DataRow row = DataBase.TopSelect("*", "PRACOWNIK", String.Format("ID_PRACOWNIK = {0}", browser.Id));

                this["ID_PRACOWNIK"].Value = row["ID_PRACOWNIK"];
                // The office's KOD is fetched with a second query on the employee's
                // ID_URZAD_SKARBOWY, converted with Utils.ToLong before formatting.
                this["#KodUrzedu"].Value = DataBase.SimpleSelect("KOD", "URZAD_SKARBOWY", String.Format("ID_URZAD_SKARBOWY = {0}", Utils.ToLong(row["ID_URZAD_SKARBOWY"])));

                // The taxpayer's identity fields are copied as raw column values from the employee
                // row, with no conversion.
                this["#PESEL"].Value = row["PESEL"];
                this["#NIP"].Value = row["NIP"];
                this["#Nazwisko"].Value = row["NAZWISKO"];
                this["#ImiePierwsze"].Value = row["IMIE"];
                this["#DataUrodzenia"].Value = row["DATA_URODZENIA"];

                // The residence address is used when present, otherwise the main address. In both
                // cases the country is PL.
                if (row["ZAMIESZKANIE_ADRES"].ToString().Length > 0)
                {
                    this["#Ulica"].Value = row["ZAMIESZKANIE_ADRES"];
                    this["#NrDomu"].Value = row["ZAMIESZKANIE_ADRES"];
                    this["#NrLokalu"].Value = row["ZAMIESZKANIE_ADRES"];
                    this["#Miejscowosc"].Value = row["ZAMIESZKANIE_MIEJSCOWOSC"];
                    this["#KodPocztowy"].Value = row["ZAMIESZKANIE_KOD_POCZTOWY"];
                    this["#KodKraju"].Value = "PL";
                }
                else
                {
                    this["#Ulica"].Value = row["ADRES"];
                    this["#NrDomu"].Value = row["ADRES"];
                    this["#NrLokalu"].Value = row["ADRES"];
                    this["#Miejscowosc"].Value = row["MIEJSCOWOSC"];
                    this["#KodPocztowy"].Value = row["KOD_POCZTOWY"];
                    this["#KodKraju"].Value =  "PL";
                }

                // This must run after ID_PRACOWNIK is set, because every query filters on it.
                UzupelnijDane();
            }
            else
            {
                Abort();
            }
        }

        /// <summary>
        /// The constant is ANDed into Where's condition text, so it needs no parentheses of its
        /// own.
        /// </summary>
        private const string WarunekPrzeniesieniePraw = "U.PRZENIESIENIE_PRAW = TRUE";
        /// <summary>
        /// NULL is treated like FALSE here. The OR is wrapped in parentheses so that it stays one
        /// term when Warunki or Where joins it with AND.
        /// </summary>
        private const string WarunekBezPrzeniesieniaPraw = "(U.PRZENIESIENIE_PRAW = FALSE OR U.PRZENIESIENIE_PRAW IS NULL)";
        /// <summary>
        /// Cost types 3, 5 and 6 select the payments reported under art. 22 ust. 9.
        /// </summary>
        private const string WarunekKosztyTworcow = "W.ID_KOSZT_UZYSKANIA IN (3, 5, 6)";

        /// <summary>
        /// All columns are aggregates, so each TopSelect built on this list returns one row. ILOSC
        /// is COUNT(*), and only the type-5 and type-6 rows in UzupelnijDane read it.
        /// </summary>
        private string Select()
        {
            // Revenue per payment is gross plus taxable benefit plus employer PPK, and PRZYCHOD,
            // PRZYCHOD50 and DOCHOD must all use this same sum. PRZYCHOD50 takes PROCENT_TWORCA
            // percent of it, so 10000 at 50 gives 5000. DOCHOD is the summed revenue minus the
            // summed costs, so it can go negative until the callers clamp it.
            // ZDROWOTNE_HIPOTETYCZNE rounds each row to 2 places before summing, so a base of 4000
            // gives 310.00.
            return "COUNT(*) AS ILOSC, " +
                    "SUM(W.BRUTTO + W.SWIADCZENIE_PODLEGAJACE_PDOF + W.PPK_PRACODAWCA) AS PRZYCHOD, " +
                    "SUM((W.BRUTTO + W.SWIADCZENIE_PODLEGAJACE_PDOF + W.PPK_PRACODAWCA) * W.PROCENT_TWORCA / 100) AS PRZYCHOD50, " +
                    "SUM(W.KOSZT_UZYSKANIA) AS KOSZTY," +
                    "SUM(W.BRUTTO + W.SWIADCZENIE_PODLEGAJACE_PDOF + W.PPK_PRACODAWCA) - SUM(W.KOSZT_UZYSKANIA) AS DOCHOD," +
                    "SUM(W.POBRANA_ZALICZKA) AS PODATEK, " +
                    "SUM(W.SUMA_UBEZPIECZEN_SPOLECZNYCH) AS SPOLECZNE, " +
                    "SUM(W.SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO) AS ZDROWOTNE, " +
                    "SUM(ROUND(W.PODSTAWA_NALICZANIA_ZDROWOTNEGO * 0.0775, 2)) AS ZDROWOTNE_HIPOTETYCZNE, " +
                    "SUM(W.ODLICZENIE_SKLADKI_ZDROWOTNEJ) AS ODLICZENIE ";
        }
        /// <summary>
        /// W is payments, M the payroll month, U the contract and P the employee. Where filters on
        /// U, so a payment with no matching contract fails the IN test and drops out despite the
        /// outer joins. P supplies the birth date for the age tests.
        /// </summary>
        private string From()
        {
            return "(((WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK)";
        }
        /// <summary>
        /// idZatrudnienie is a comma-separated list of employment type numbers pasted into IN
        /// (...). dodatkowyWarunek is added with a leading AND unless it is "".
        /// </summary>
        private string Where(string idZatrudnienie, string dodatkowyWarunek)
        {
            string w = "";
            /* Zatrudnienie. */
            w = w + "U.ID_ZATRUDNIENIE IN (" + idZatrudnienie + ") ";
            /* Rok, pracownik. */
            w += String.Format("AND YEAR(W.DATA) = {0} ", this["#Rok"].AsInt);
            w += String.Format("AND U.ID_PRACOWNIK = {0} ", this["ID_PRACOWNIK"].AsLong);
            /* Prawidłowe daty umów. */
            w += "AND (U.DATA_WYGASNIECIA IS NULL OR MONTH(U.DATA_WYGASNIECIA) >= M.MIESIAC AND YEAR(U.DATA_WYGASNIECIA) = M.ROK OR YEAR(U.DATA_WYGASNIECIA) > M.ROK) ";
            // Dismissed contracts follow the same month and year rule on DATA_ZWOLNIENIA.
            // Contracts with ZWOLNIONY = FALSE pass whatever their dismissal date.
            w += "AND (U.ZWOLNIONY = TRUE AND (MONTH(U.DATA_ZWOLNIENIA) >= M.MIESIAC AND YEAR(U.DATA_ZWOLNIENIA) = M.ROK OR YEAR(U.DATA_ZWOLNIENIA) > M.ROK) OR U.ZWOLNIONY = FALSE) ";
            // A contract counts only from its hiring month. Hiring in month 6 drops payrolls of
            // months 1 to 5 of that year but keeps every payroll of later years.
            w += "AND (MONTH(U.DATA_ZATRUDNIENIA) <= M.MIESIAC AND YEAR(U.DATA_ZATRUDNIENIA) = M.ROK OR YEAR(U.DATA_ZATRUDNIENIA) < M.ROK) ";
            /* Warunek dodatkowy. */
            if (dodatkowyWarunek != "")
            {
                // No space is added after dodatkowyWarunek. The callers that append more text
                // start it with a space.
                w = w + "AND " + dodatkowyWarunek;
            }

            return w;
        }
        /// <summary>
        /// This joins the non-blank conditions with AND and skips null or whitespace entries. For
        /// example, ("A", "", "B") gives "A AND B", and all-blank input gives "", which Where then
        /// ignores.
        /// </summary>
        private string Warunki(params string[] warunki)
        {
            string w = "";
            foreach (var warunek in warunki)
            {
                if (!String.IsNullOrWhiteSpace(warunek))
                {
                    // The separator goes in only once something is already kept, so leading blanks
                    // add no stray AND.
                    if (w.Length > 0)
                    {
                        w += " AND ";
                    }
                    w += warunek;
                }
            }

            return w;
        }

        /// <summary>
        /// These are all payments of the given employment types for the year, with no age or flag
        /// filter. The age-split sums below are subsets of this.
        /// </summary>
        private DataRow SumyCalkowite(string idZatrudnienie, string dodatkowyWarunek = "")
        {
            return DataBase.TopSelect(Select(), From(), Where(idZatrudnienie, dodatkowyWarunek));
        }
        private DataRow SumyPonizej26(string idZatrudnienie, string dodatkowyWarunek = "")
        {
            // Age is the day count from the employee's birth date to the payment date, divided by
            // 365 and compared with 26. For example, 9490 days gives 26 and is included, while
            // 9855 days gives 27 and is not. Only payments without the ZEROWY_PIT flag count here.
            return DataBase.TopSelect(Select(), From(), Where(idZatrudnienie, dodatkowyWarunek) + " AND W.ZEROWY_PIT <> TRUE AND DATEDIFF('d', P.DATA_URODZENIA, W.DATA) / 365 <= 26");
        }
        private DataRow SumyOswiadczenie(string idZatrudnienie, string dodatkowyWarunek = "")
        {
            // These are the under-26 payments that carry the ZEROWY_PIT flag. They are kept apart
            // from SumyPonizej26, so the two results can be subtracted from the total without
            // double counting.
            return DataBase.TopSelect(Select(), From(), Where(idZatrudnienie, dodatkowyWarunek) + " AND W.ZEROWY_PIT = TRUE AND DATEDIFF('d', P.DATA_URODZENIA, W.DATA) / 365 <= 26");
        }
        private DataRow SumyPIT0Senior(string idZatrudnienie, string dodatkowyWarunek = "")
        {
            // PIT0_SENIOR payments are not split out of lines 1 or 6. They are reported only in
            // P_114 to P_116.
            return DataBase.TopSelect(Select(), From(), Where(idZatrudnienie, dodatkowyWarunek) + " AND W.PIT0_SENIOR = TRUE");
        }

        /// <summary>
        /// The two sums come back as one row. UzupelnijDane reads ZASILEK_PRACODAWCA from it.
        /// </summary>
        private DataRow Chorobowe()
        {
            // Sick pay is summed over every employment type, 1 to 8, with no extra condition.
            return DataBase.TopSelect("SUM(W.ZASILEK) AS ZASILEK_PRACODAWCA, SUM(W.WYNAGRODZENIE_ZA_CZAS_NIEZDOLNOSCI) AS CHOROBOWE", From(), Where("1, 2, 3, 4, 5, 6, 7, 8", ""));
        }

        /// <summary>
        /// The payment columns that Select sums are set to zero where NULL. The per-group rows are
        /// then queried, and each form line is derived, capped and written. The order matters: the
        /// updates must come before the queries, and ID_PRACOWNIK and #Rok must already be set,
        /// because every statement reads them.
        /// </summary>
        private void UzupelnijDane()
        {
            
            /* Wypłaty. */
            DataBase.Command(String.Format("UPDATE WYPLATA SET BRUTTO = 0 WHERE BRUTTO IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET SWIADCZENIE_PODLEGAJACE_PDOF = 0 WHERE SWIADCZENIE_PODLEGAJACE_PDOF IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET PPK_PRACODAWCA = 0 WHERE PPK_PRACODAWCA IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET KOSZT_UZYSKANIA = 0 WHERE KOSZT_UZYSKANIA IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET POBRANA_ZALICZKA = 0 WHERE POBRANA_ZALICZKA IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET SUMA_UBEZPIECZEN_SPOLECZNYCH = 0 WHERE SUMA_UBEZPIECZEN_SPOLECZNYCH IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO = 0 WHERE SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET PODSTAWA_NALICZANIA_ZDROWOTNEGO = 0 WHERE PODSTAWA_NALICZANIA_ZDROWOTNEGO IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));
            DataBase.Command(String.Format("UPDATE WYPLATA SET ODLICZENIE_SKLADKI_ZDROWOTNEJ = 0 WHERE ODLICZENIE_SKLADKI_ZDROWOTNEJ IS NULL AND ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong));

            // P_11 is set every time the data are recomputed.
            this["#P_11"].Value = true;

            /* Umowa o pracę. */
            DataRow pracaRow = SumyCalkowite("1, 2, 3, 4, 8");
            DataRow pracaPonizej26Row = SumyPonizej26("1, 2, 3, 4, 8");
            DataRow pracaOswiadczenieRow = SumyOswiadczenie("1, 2, 3, 4, 8");
            DataRow pracaKosztyTworcowRow = SumyCalkowite("1, 2, 3, 4, 8", WarunekKosztyTworcow);
            DataRow pracaSeniorRow = SumyPIT0Senior("1, 2, 3, 4, 8");
            /* Umowa zlecenie. */
            DataRow zlecenieRow = SumyCalkowite("5, 7", Warunki("W.ID_KOSZT_UZYSKANIA <> 4", WarunekBezPrzeniesieniaPraw));
            DataRow zleceniePonizej26Row = SumyPonizej26("5, 7", Warunki("W.ID_KOSZT_UZYSKANIA <> 4", WarunekBezPrzeniesieniaPraw));
            DataRow zlecenieOswiadczenieRow = SumyOswiadczenie("5, 7", Warunki("W.ID_KOSZT_UZYSKANIA <> 4", WarunekBezPrzeniesieniaPraw));
            DataRow zlecenieSeniorRow = SumyPIT0Senior("5, 7", Warunki("W.ID_KOSZT_UZYSKANIA <> 4", WarunekBezPrzeniesieniaPraw));
            /* Umowa o dzieło. */
            DataRow dzieloRow = SumyCalkowite("6", WarunekBezPrzeniesieniaPraw);
            /* Prawa autorskie. */
            DataRow autorskieRow = SumyCalkowite("5, 6, 7", WarunekPrzeniesieniePraw);
            DataRow autorskieKosztyTworcowRow = SumyCalkowite("5, 6, 7", Warunki(WarunekPrzeniesieniePraw, WarunekKosztyTworcow));
            /* Praktyki. */
            DataRow praktykaRow = SumyCalkowite("5, 7", Warunki("W.ID_KOSZT_UZYSKANIA = 4", WarunekBezPrzeniesieniaPraw));
            // These rows supply only their ILOSC counts, which feed the creator-cost reduction
            // above.
            DataRow mamaRow = SumyCalkowite("1, 2, 3, 4, 8", "W.ID_KOSZT_UZYSKANIA = 5");
            DataRow macierzynskieRow = SumyCalkowite("1, 2, 3, 4, 8", "W.ID_KOSZT_UZYSKANIA = 6");
            /* Chorobowe. */
            DataRow chorobowe = Chorobowe();

            // Line 1 is the full employment total minus the under-26 part and the declaration
            // part. This only holds because both parts are subsets of the total and do not
            // overlap, one needing ZEROWY_PIT <> TRUE and the other ZEROWY_PIT = TRUE. Rows whose
            // ZEROWY_PIT is NULL match neither comparison, so they stay in line 1.
            decimal przychod = (Utils.ToDecimal(pracaRow["PRZYCHOD"]) - Utils.ToDecimal(pracaPonizej26Row["PRZYCHOD"]) - Utils.ToDecimal(pracaOswiadczenieRow["PRZYCHOD"]));
            decimal koszty = (Utils.ToDecimal(pracaRow["KOSZTY"]) - Utils.ToDecimal(pracaPonizej26Row["KOSZTY"]) - Utils.ToDecimal(pracaOswiadczenieRow["KOSZTY"]));
            decimal dochod = (Utils.ToDecimal(pracaRow["DOCHOD"]) - Utils.ToDecimal(pracaPonizej26Row["DOCHOD"]) - Utils.ToDecimal(pracaOswiadczenieRow["DOCHOD"]));
            decimal podatek = (Utils.ToDecimal(pracaRow["PODATEK"]) - Utils.ToDecimal(pracaPonizej26Row["PODATEK"]) - Utils.ToDecimal(pracaOswiadczenieRow["PODATEK"]));

            // This is the creator share of revenue for employment payments with cost types 3, 5 or
            // 6. It is moved from P_29 into P_34 below.
            decimal pracaKosztyTworcowPrzychod50 = Utils.ToDecimal(pracaKosztyTworcowRow["PRZYCHOD50"]);
            // The creator costs drop by 2 for each payment with cost type 5 and by 4 for each with
            // type 6, counted over the same contract types. For example, three type-5 payments and
            // one type-6 payment take 3*2 + 1*4 = 10 off the KOSZTY sum.
            decimal pracaKosztyTworcow = (Utils.ToDecimal(pracaKosztyTworcowRow["KOSZTY"]) - Utils.ToDecimal(mamaRow["ILOSC"]) * 2 - Utils.ToDecimal(macierzynskieRow["ILOSC"]) * 4);
            
            // Costs are capped at revenue and income is set to zero before the creator amounts are
            // taken out. P_30 is therefore the capped costs minus the creator costs, not the raw
            // sum.
            if (koszty > przychod)
            {
                koszty = przychod;
                dochod = 0;
            }
            // Revenue counted under art. 22 ust. 9 pkt 3 moves out of P_29 into P_34. This happens
            // only when the amount is positive, so P_34 is zero for zero or negative amounts.
            if (pracaKosztyTworcowPrzychod50 > 0)
            {
                przychod = przychod - pracaKosztyTworcowPrzychod50;
            }
            // Creator costs move from P_30 into P_35 in the same way, and only when positive.
            if (pracaKosztyTworcow > 0)
            {
                koszty = koszty - pracaKosztyTworcow;
            }

            // P_31 keeps the income from before the creator amounts were moved, so it equals P_29
            // + P_34 - P_30 - P_35 when costs were below revenue.
            this["#P_29"].Value = przychod;
            this["#P_30"].Value = koszty;
            this["#P_31"].Value = dochod;
            this["#P_33"].Value = podatek;
            // These use the same positive tests as the subtractions above. So P_29 plus P_34, and
            // P_30 plus P_35, always give back the pre-move amounts.
            if (pracaKosztyTworcowPrzychod50 > 0)
            {
                this["#P_34"].Value = pracaKosztyTworcowPrzychod50;
            }
            else
            {
                this["#P_34"].Value = 0;
            }
            if (pracaKosztyTworcow > 0)
            {
                this["#P_35"].Value = pracaKosztyTworcow;
            }
            else
            {
                this["#P_35"].Value = 0;
            }

            // Row 2 takes the under-26 subset as it is. Declaration-flagged payments are not shown
            // in any row-E amount and appear only in part G.
            przychod = Utils.ToDecimal(pracaPonizej26Row["PRZYCHOD"]);
            koszty = Utils.ToDecimal(pracaPonizej26Row["KOSZTY"]);
            dochod = Utils.ToDecimal(pracaPonizej26Row["DOCHOD"]);
            podatek = Utils.ToDecimal(pracaPonizej26Row["PODATEK"]);
            // The same cap keeps costs from exceeding revenue and income from going negative when
            // costs are higher.
            if (koszty > przychod)
            {
                koszty = przychod;
                dochod = 0;
            }
            this["#P_36"].Value = przychod;
            this["#P_37"].Value = koszty;
            this["#P_38"].Value = dochod;
            this["#P_40"].Value = podatek;

            // The dzieło and praktyka totals are combined into line 5, then capped the same way as
            // the other lines.
            przychod = (Utils.ToDecimal(dzieloRow["PRZYCHOD"]) + Utils.ToDecimal(praktykaRow["PRZYCHOD"]));
            koszty = (Utils.ToDecimal(dzieloRow["KOSZTY"]) + Utils.ToDecimal(praktykaRow["KOSZTY"]));
            dochod = (Utils.ToDecimal(dzieloRow["DOCHOD"]) + Utils.ToDecimal(praktykaRow["DOCHOD"]));
            podatek = (Utils.ToDecimal(dzieloRow["PODATEK"]) + Utils.ToDecimal(praktykaRow["PODATEK"]));
            if (koszty > przychod)
            {
                koszty = przychod;
                dochod = 0;
            }
            this["#P_54"].Value = przychod;
            this["#P_55"].Value = koszty;
            this["#P_56"].Value = dochod;
            this["#P_57"].Value = podatek;

            // Line 6 is zlecenie minus its under-26 and declaration parts, following the same
            // subset rule as employment.
            przychod = (Utils.ToDecimal(zlecenieRow["PRZYCHOD"]) - Utils.ToDecimal(zleceniePonizej26Row["PRZYCHOD"]) - Utils.ToDecimal(zlecenieOswiadczenieRow["PRZYCHOD"]));
            koszty = (Utils.ToDecimal(zlecenieRow["KOSZTY"]) - Utils.ToDecimal(zleceniePonizej26Row["KOSZTY"]) - Utils.ToDecimal(zlecenieOswiadczenieRow["KOSZTY"]));
            dochod = (Utils.ToDecimal(zlecenieRow["DOCHOD"]) - Utils.ToDecimal(zleceniePonizej26Row["DOCHOD"]) - Utils.ToDecimal(zlecenieOswiadczenieRow["DOCHOD"]));
            podatek = (Utils.ToDecimal(zlecenieRow["PODATEK"]) - Utils.ToDecimal(zleceniePonizej26Row["PODATEK"]) - Utils.ToDecimal(zlecenieOswiadczenieRow["PODATEK"]));
            if (koszty > przychod)
            {
                koszty = przychod;
                dochod = 0;
            }
            this["#P_58"].Value = przychod;
            this["#P_59"].Value = koszty;
            this["#P_60"].Value = dochod;
            this["#P_61"].Value = podatek;

            // Row 7 mirrors row 2 for zlecenie and uses the same cap.
            przychod = Utils.ToDecimal(zleceniePonizej26Row["PRZYCHOD"]);
            koszty = Utils.ToDecimal(zleceniePonizej26Row["KOSZTY"]);
            dochod = Utils.ToDecimal(zleceniePonizej26Row["DOCHOD"]);
            podatek = Utils.ToDecimal(zleceniePonizej26Row["PODATEK"]);
            if (koszty > przychod)
            {
                koszty = przychod;
                dochod = 0;
            }
            this["#P_62"].Value = przychod;
            this["#P_63"].Value = koszty;
            this["#P_64"].Value = dochod;
            this["#P_65"].Value = podatek;

            // Row 9 writes no cost field, so only income is clamped to zero when costs exceed
            // revenue. Revenue and advance go out as summed.
            przychod = Utils.ToDecimal(autorskieRow["PRZYCHOD"]);
            koszty = Utils.ToDecimal(autorskieRow["KOSZTY"]);
            dochod = Utils.ToDecimal(autorskieRow["DOCHOD"]);
            podatek = Utils.ToDecimal(autorskieRow["PODATEK"]);
            if (koszty > przychod)
            {
                dochod = 0;
            }
            this["#P_70"].Value = przychod;
            this["#P_71"].Value = dochod;
            this["#P_72"].Value = podatek;
            // Both values come from the rights-transfer payments with creator cost types, taking
            // the creator revenue share and the plain cost sum.
            this["#P_73"].Value = Utils.ToDecimal(autorskieKosztyTworcowRow["PRZYCHOD50"]);
            this["#P_74"].Value = Utils.ToDecimal(autorskieKosztyTworcowRow["KOSZTY"]);

            // P_90 takes the employer-paid benefit. P_91, P_92 and P_94 are always written as
            // zero.
            this["#P_90"].Value = Utils.ToDecimal(chorobowe["ZASILEK_PRACODAWCA"]);
            this["#P_91"].Value = 0;
            this["#P_92"].Value = 0;
            // P_93 is not assigned, so a value the user typed survives recomputation.
            this["#P_94"].Value = 0;
            // P_95 holds the social contributions of all groups minus those reported in P_96 and
            // P_97. This keeps the three fields from overlapping.
            this["#P_95"].Value = (Utils.ToDecimal(pracaRow["SPOLECZNE"]) + Utils.ToDecimal(praktykaRow["SPOLECZNE"]) + Utils.ToDecimal(autorskieRow["SPOLECZNE"]) + Utils.ToDecimal(zlecenieRow["SPOLECZNE"]) - Utils.ToDecimal(zleceniePonizej26Row["SPOLECZNE"]) - Utils.ToDecimal(pracaPonizej26Row["SPOLECZNE"]) - Utils.ToDecimal(pracaOswiadczenieRow["SPOLECZNE"]) - Utils.ToDecimal(zlecenieOswiadczenieRow["SPOLECZNE"]));
            // This field holds contributions on the under-26 payments that do not carry the
            // declaration flag.
            this["#P_96"].Value = (Utils.ToDecimal(zleceniePonizej26Row["SPOLECZNE"]) + Utils.ToDecimal(pracaPonizej26Row["SPOLECZNE"]));
            // This field holds contributions on the declaration-flagged under-26 payments.
            this["#P_97"].Value = (Utils.ToDecimal(pracaOswiadczenieRow["SPOLECZNE"]) + Utils.ToDecimal(zlecenieOswiadczenieRow["SPOLECZNE"]));

            // P_109 is the sum of P_110 and P_111, covering both under-26 groups for employment
            // and zlecenie.
            this["#P_109"].Value = Utils.ToDecimal(pracaPonizej26Row["PRZYCHOD"]) + Utils.ToDecimal(zleceniePonizej26Row["PRZYCHOD"]) + Utils.ToDecimal(pracaOswiadczenieRow["PRZYCHOD"]) + Utils.ToDecimal(zlecenieOswiadczenieRow["PRZYCHOD"]);
            this["#P_110"].Value = Utils.ToDecimal(pracaPonizej26Row["PRZYCHOD"]) + Utils.ToDecimal(pracaOswiadczenieRow["PRZYCHOD"]);
            this["#P_111"].Value = Utils.ToDecimal(zleceniePonizej26Row["PRZYCHOD"]) + Utils.ToDecimal(zlecenieOswiadczenieRow["PRZYCHOD"]);

            // P_114 is always P_115 plus P_116.
            this["#P_114"].Value = Utils.ToDecimal(pracaSeniorRow["PRZYCHOD"]) + Utils.ToDecimal(zlecenieSeniorRow["PRZYCHOD"]);
            this["#P_115"].Value = Utils.ToDecimal(pracaSeniorRow["PRZYCHOD"]);
            this["#P_116"].Value = Utils.ToDecimal(zlecenieSeniorRow["PRZYCHOD"]);

            // P_121 is set every time the data are recomputed.
            this["#P_121"].Value = true;
            // Health contributions are summed in full from each group, with no subtraction of the
            // age subsets.
            this["#P_122"].Value = (Utils.ToDecimal(pracaRow["ZDROWOTNE"]) + Utils.ToDecimal(zlecenieRow["ZDROWOTNE"]) + Utils.ToDecimal(dzieloRow["ZDROWOTNE"]) + Utils.ToDecimal(praktykaRow["ZDROWOTNE"]) + Utils.ToDecimal(autorskieRow["ZDROWOTNE"]));
        }

        public override void ValueChanged(EditorField editorField)
        {
            // Changing the year recomputes every total, which also re-runs the NULL-to-zero
            // updates.
            if (editorField.ColumnName == "#Rok")
            {
                // Every field UzupelnijDane assigns is overwritten here, including ones the user
                // edited by hand. Fields it never sets keep their values.
                UzupelnijDane();
            }
        }
        /// <summary>
        /// The base class loads the fields from the XML first. The taxpayer tags are then re-read
        /// so that they are not taken from the payer block.
        /// </summary>
        public override void BindingXML(string content)
        {
            base.BindingXML(content);
            // The taxpayer's fields name no group, and Podmiot1 holds the payer's NIP, names and
            // birth date under the same tags before them: they are read again from Podmiot2.
            string podatnik = Utils.GetXMLTag(content, "Podmiot2", true);
            foreach (string pole in new[] { "#NIP", "#ImiePierwsze", "#Nazwisko", "#DataUrodzenia" })
            {
                // Substring(1) drops the leading #, so "#NIP" reads the NIP tag inside the
                // Podmiot2 text.
                this[pole].Value = Utils.GetXMLTag(podatnik, pole.Substring(1), true);
            }
            // BuildXML writes the NIP only in place of a PESEL, so a form read back with a PESEL
            // has no NIP to ask for.
            this["#NIP"].Requiered = this["#PESEL"].AsString.Length == 0;
        }
        /// <summary>
        /// Fields are written in the order of the form's schema: header, payer, taxpayer with
        /// address, then the numbered positions up to the cut-off point for NumerWariantu.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            // Every return path in this method must end through ZakonczDeklaracje so that
            // PozycjeSzczegolowe and Deklaracja are closed.
            xml.Open("Deklaracja", "xmlns", XmlNamespace, "xmlns:etd", EtdNamespace);
            xml.Open("Naglowek");
            // The form code, tax code and liability kind are fixed. Only kodSystemowy and
            // wersjaSchemy come from the virtual members.
            xml.Add("KodFormularza", "PIT-11", "kodSystemowy", KodSystemowy, "kodPodatku", "PIT", "rodzajZobowiazania", "Z", "wersjaSchemy", WersjaSchemy);
            xml.Add("WariantFormularza", WariantFormularza);
            // The value chosen in the CelZlozenia field is written as text and tagged as position
            // P_7.
            xml.Add("CelZlozenia", this["#CelZlozenia"].AsString, "poz", "P_7");
            xml.Add("Rok", this["#Rok"].AsInt);
            xml.Add("KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Close("Naglowek");
            // The same setting that chose the fields in Create picks which payer block is written.
            // If it changes between creating and exporting, the other block's fields are read.
            xml.Open("Podmiot1", "rola", "Płatnik/Składający");
            if (Settings.ReadBool("DaneFirmy", "OsobowoscPrawna"))
            {
                xml.Open("OsobaNiefizyczna");
                xml.Add("NIP", this["#OsobaNiefizyczna|NIP"].AsString);
                xml.Add("PelnaNazwa", this["#OsobaNiefizyczna|PelnaNazwa"].AsString);
                xml.Close("OsobaNiefizyczna");
            }
            else
            {
                xml.Open("OsobaFizyczna");
                // Only the natural-person payer uses the etd prefix. The legal-person tags above
                // and all taxpayer tags are unprefixed.
                xml.Add("etd:NIP", this["#OsobaFizyczna|NIP"].AsString);
                xml.Add("etd:ImiePierwsze", this["#OsobaFizyczna|ImiePierwsze"].AsString);
                xml.Add("etd:Nazwisko", this["#OsobaFizyczna|Nazwisko"].AsString);
                xml.Add("etd:DataUrodzenia", this["#OsobaFizyczna|DataUrodzenia"].AsDateTime);
                xml.Close("OsobaFizyczna");
            }
            xml.Close("Podmiot1");
            // Podmiot2 is always a natural person, and BindingXML reads the taxpayer fields back
            // from this block.
            xml.Open("Podmiot2", "rola", "Podatnik");
            xml.Open("OsobaFizyczna");
            // Only one identifier is written, PESEL when it is non-empty, otherwise NIP.
            if (this["#PESEL"].AsString.Length > 0)
            {
                xml.Add("PESEL", this["#PESEL"].AsString);
            }
            else
            {
                xml.Add("NIP", this["#NIP"].AsString);
            }
            xml.Add("ImiePierwsze", this["#ImiePierwsze"].AsString);
            xml.Add("Nazwisko", this["#Nazwisko"].AsString);
            xml.Add("DataUrodzenia", this["#DataUrodzenia"].AsDateTime);
            // The foreign identity block is written only when NrId is non-empty. RodzajNrId is
            // always written as "3".
            if (this["#NrId"].AsString.Length > 0)
            {
                xml.Add("NrId", this["#NrId"].AsString, "poz", "P_13");
                xml.Add("RodzajNrId", "3", "poz", "P_14");
                xml.Add("KodKrajuWydania", this["#KodKrajuWydania"].AsString, "poz", "P_15A");
            }
            xml.Close("OsobaFizyczna");
            // The address is always written with rodzajAdresu RAD. The poz attributes tie each tag
            // to its printed position.
            xml.Open("AdresZamieszkania", "rodzajAdresu", "RAD");
            // The XML always states PL as the country, whatever is in the #KodKraju field.
            xml.Add("KodKraju", "PL", "poz", "P_19A");
            xml.Add("Wojewodztwo", this["#Wojewodztwo"].AsString);
            xml.Add("Powiat", this["#Powiat"].AsString);
            xml.Add("Gmina", this["#Gmina"].AsString);
            xml.Add("Ulica", this["#Ulica"].AsString, "poz", "P_23");
            xml.Add("NrDomu", this["#NrDomu"].AsString, "poz", "P_24");
            xml.Add("NrLokalu", this["#NrLokalu"].AsString, "poz", "P_25");
            xml.Add("Miejscowosc", this["#Miejscowosc"].AsString, "poz", "P_26");
            xml.Add("KodPocztowy", this["#KodPocztowy"].AsString, "poz", "P_27");
            xml.Close("AdresZamieszkania");
            xml.Close("Podmiot2");
            // Every path below must reach ZakonczDeklaracje, which closes this element.
            xml.Open("PozycjeSzczegolowe");
            
            // Variants up to 24 write P_10 from the P_11 field; later variants write P_5 as "1"
            // instead.
            if (NumerWariantu <= 24)
            {
                xml.Add("P_10", this["#P_11"].AsBoolean);
            }
            else
            {
                xml.Add("P_5", "1");
            }

            // P_11 and P_28 are written as raw Values. The amount positions go through Kwota or
            // Zaokraglij.
            xml.Add("P_11", this["#P_11"].Value);
            xml.Add("P_28", this["#P_28"].Value);
            xml.Add("P_29", Kwota(this["#P_29"].Value));
            xml.Add("P_30", Kwota(this["#P_30"].Value));
            xml.Add("P_31", Kwota(this["#P_31"].Value));
            xml.Add("P_32", Kwota(this["#P_32"].Value));
            // Advance fields go through Zaokraglij, while the other money fields go through Kwota.
            xml.Add("P_33", Zaokraglij(this["#P_33"].Value));
            xml.Add("P_34", Kwota(this["#P_34"].Value));
            xml.Add("P_35", Kwota(this["#P_35"].Value));
            xml.Add("P_36", Kwota(this["#P_36"].Value));
            xml.Add("P_37", Kwota(this["#P_37"].Value));
            xml.Add("P_38", Kwota(this["#P_38"].Value));
            xml.Add("P_39", Kwota(this["#P_39"].Value));
            xml.Add("P_40", Zaokraglij(this["#P_40"].Value));
            xml.Add("P_41", Kwota(this["#P_41"].Value));
            xml.Add("P_42", Kwota(this["#P_42"].Value));
            xml.Add("P_43", Kwota(this["#P_43"].Value));
            xml.Add("P_44", Kwota(this["#P_44"].Value));
            xml.Add("P_45", Kwota(this["#P_45"].Value));
            xml.Add("P_46", Kwota(this["#P_46"].Value));
            xml.Add("P_47", Zaokraglij(this["#P_47"].Value));
            xml.Add("P_48", Kwota(this["#P_48"].Value));
            xml.Add("P_49", Kwota(this["#P_49"].Value));
            xml.Add("P_50", Kwota(this["#P_50"].Value));
            xml.Add("P_51", Kwota(this["#P_51"].Value));
            xml.Add("P_52", Kwota(this["#P_52"].Value));
            xml.Add("P_53", Zaokraglij(this["#P_53"].Value));
            xml.Add("P_54", Kwota(this["#P_54"].Value));
            xml.Add("P_55", Kwota(this["#P_55"].Value));
            xml.Add("P_56", Kwota(this["#P_56"].Value));
            xml.Add("P_57", Zaokraglij(this["#P_57"].Value));
            xml.Add("P_58", Kwota(this["#P_58"].Value));
            xml.Add("P_59", Kwota(this["#P_59"].Value));
            xml.Add("P_60", Kwota(this["#P_60"].Value));
            xml.Add("P_61", Zaokraglij(this["#P_61"].Value));
            xml.Add("P_62", Kwota(this["#P_62"].Value));
            xml.Add("P_63", Kwota(this["#P_63"].Value));
            xml.Add("P_64", Kwota(this["#P_64"].Value));
            xml.Add("P_65", Zaokraglij(this["#P_65"].Value));
            xml.Add("P_66", Kwota(this["#P_66"].Value));
            xml.Add("P_67", Kwota(this["#P_67"].Value));
            xml.Add("P_68", Kwota(this["#P_68"].Value));
            xml.Add("P_69", Zaokraglij(this["#P_69"].Value));
            xml.Add("P_70", Kwota(this["#P_70"].Value));
            xml.Add("P_71", Kwota(this["#P_71"].Value));
            xml.Add("P_72", Zaokraglij(this["#P_72"].Value));
            xml.Add("P_73", Kwota(this["#P_73"].Value));
            xml.Add("P_74", Kwota(this["#P_74"].Value));
            xml.Add("P_75", Kwota(this["#P_75"].Value));
            xml.Add("P_76", Kwota(this["#P_76"].Value));
            // Each variant stops after its last position: 23 after P_76, 24 after P_85, 25 and 26
            // after P_89, 27 after P_96 and 28 after P_110.
            if (NumerWariantu == 23)
            {
                ZakonczDeklaracje(xml);
                return;
            }

            xml.Add("P_77", Zaokraglij(this["#P_77"].Value));
            xml.Add("P_78", Kwota(this["#P_78"].Value));
            xml.Add("P_79", Kwota(this["#P_79"].Value));
            xml.Add("P_80", Zaokraglij(this["#P_80"].Value));
            xml.Add("P_81", Kwota(this["#P_81"].Value));
            xml.Add("P_82", Kwota(this["#P_82"].Value));
            xml.Add("P_83", Zaokraglij(this["#P_83"].Value));
            xml.Add("P_84", Kwota(this["#P_84"].Value));
            xml.Add("P_85", Kwota(this["#P_85"].Value));
            if (NumerWariantu == 24)
            {
                ZakonczDeklaracje(xml);
                return;
            }
            xml.Add("P_86", Zaokraglij(this["#P_86"].Value));
            xml.Add("P_87", Kwota(this["#P_87"].Value));
            xml.Add("P_88", Kwota(this["#P_88"].Value));
            xml.Add("P_89", Zaokraglij(this["#P_89"].Value));
            // Variants 23 and 24 have already returned, so this test stops 25 and 26 after P_89.
            if (NumerWariantu <= 26)
            {
                ZakonczDeklaracje(xml);
                return;
            }
            xml.Add("P_90", Kwota(this["#P_90"].Value));
            xml.Add("P_91", Kwota(this["#P_91"].Value));
            xml.Add("P_92", Kwota(this["#P_92"].Value));
            xml.Add("P_93", Kwota(this["#P_93"].Value));
            xml.Add("P_94", Zaokraglij(this["#P_94"].Value));
            xml.Add("P_95", Kwota(this["#P_95"].Value));
            xml.Add("P_96", Kwota(this["#P_96"].Value));
            if (NumerWariantu == 27)
            {
                ZakonczDeklaracje(xml);
                return;
            }
            xml.Add("P_97", Kwota(this["#P_97"].Value));
            xml.Add("P_98", Kwota(this["#P_98"].Value));
            xml.Add("P_99", this["#P_99"].AsString);
            xml.Add("P_100", Kwota(this["#P_100"].Value));
            xml.Add("P_101", this["#P_101"].AsString);
            xml.Add("P_102", Kwota(this["#P_102"].Value));
            xml.Add("P_103", this["#P_103"].AsString);
            xml.Add("P_104", Kwota(this["#P_104"].Value));
            xml.Add("P_105", Kwota(this["#P_105"].Value));
            xml.Add("P_106", Kwota(this["#P_106"].Value));
            xml.Add("P_107", Kwota(this["#P_107"].Value));
            xml.Add("P_108", Kwota(this["#P_108"].Value));
            // P_109 and P_114 are the only positions passed true as the second argument to Kwota.
            xml.Add("P_109", Kwota(this["#P_109"].Value, true));
            xml.Add("P_110", Kwota(this["#P_110"].Value));
            if (NumerWariantu == 28)
            {
                ZakonczDeklaracje(xml);
                return;
            }
            xml.Add("P_111", Kwota(this["#P_111"].Value));
            xml.Add("P_112", Kwota(this["#P_112"].Value));
            xml.Add("P_113", Kwota(this["#P_113"].Value));
            xml.Add("P_114", Kwota(this["#P_114"].Value, true));
            xml.Add("P_115", Kwota(this["#P_115"].Value));
            xml.Add("P_116", Kwota(this["#P_116"].Value));
            xml.Add("P_117", Kwota(this["#P_117"].Value));
            // The first ticked field of #P_118, #P_119 or #P_120 writes exactly one of P_118,
            // P_119 or P_120. If none is ticked, none of them is written.
            if (this["#P_118"].AsInt == 1)
            {
                xml.Add("P_118", 1);
            }
            else if (this["#P_119"].AsBoolean)
            {
                xml.Add("P_119", 1);
            }
            else if (this["#P_120"].AsBoolean)
            {
                xml.Add("P_120", 1);
            }
            // P_121 is written for every variant that reaches this point, from the value
            // UzupelnijDane set to true.
            xml.Add("P_121", this["#P_121"].AsBoolean);
            xml.Add("P_122", Kwota(this["#P_122"].Value));
            xml.Add("P_123", Kwota(this["#P_123"].Value));
            
            // Variant 29 and any other variant above 28 end here, after P_123.
            ZakonczDeklaracje(xml);
        }

        /// <summary>
        /// This closes the position block, adds Pouczenie and closes the root element, in that
        /// order.
        /// </summary>
        private void ZakonczDeklaracje(XMLBuilder xml)
        {
            // This matches the Open at the start of the position list, and the Close below matches
            // the root opened at the top of BuildXML.
            xml.Close("PozycjeSzczegolowe");
            xml.Add("Pouczenie", "1");
            xml.Close("Deklaracja");
        }
    }
}
