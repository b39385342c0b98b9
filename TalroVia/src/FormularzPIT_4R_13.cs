/*
 * Builds an editor form for the PIT-4R declaration (variant 13) and writes it out as XML. Create
 * lays out separators and fields whose keys "#P_n" match the XML positions P_n. SetDefault fills
 * the header and payer data from Settings and a tax office lookup, then calls UzupelnijDane.
 * UzupelnijDane sums the WYPLATA rows of each month of "#Rok" into the computed monthly fields,
 * and ValueChanged runs it again whenever "#Rok" changes. BuildXML writes the header, the payer
 * block and a set of positions chosen by WariantFormularza, passing each through DodajPole, which
 * skips fields that are absent or null.
 */
using System;
using System.ComponentModel;

namespace TalroVia
{
    /// <summary>
    /// Form definition that plugs into EdytorFormularzy. The five virtual properties below carry
    /// every schema-specific constant that BuildXML writes, so a subclass can override them to emit
    /// another variant; BuildXML and HistorycznyOstatniCheckbox already branch on WariantFormularza
    /// for variants up to 12.
    /// </summary>
    public class FormularzPIT_4R_13 : EdytorFormularzy
    {
        /// <summary>
        /// Written as the default xmlns of the Deklaracja root, so every unprefixed element in the
        /// output belongs to this namespace.
        /// </summary>
        protected virtual string XmlNamespace { get { return "http://crd.gov.pl/wzor/2023/11/07/12978/"; } }
        /// <summary>
        /// Bound to the "etd" prefix on the root; only the natural-person payer elements in
        /// BuildXML use that prefix.
        /// </summary>
        protected virtual string EtdNamespace { get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/"; } }
        /// <summary>
        /// Emitted as the kodSystemowy attribute of KodFormularza in the header.
        /// </summary>
        protected virtual string KodSystemowy { get { return "PIT-4R (13)"; } }
        /// <summary>
        /// Used twice: written as the WariantFormularza header element, and compared in BuildXML to
        /// pick the position list. The value 13 falls past every earlier test and reaches the final
        /// else branch.
        /// </summary>
        protected virtual int WariantFormularza { get { return 13; } }
        /// <summary>
        /// Emitted as the wersjaSchemy attribute of KodFormularza.
        /// </summary>
        protected virtual string WersjaSchemy { get { return "1-0E"; } }

        /// <summary>
        /// The editor goes to the base constructor first, so the default size is applied to an
        /// editor the base class already holds.
        /// </summary>
        public FormularzPIT_4R_13(Galnevex.Library.Editor editor) : base(editor)
        {
            editor.SetDefaultSize(800, 600, true);
        }

        /// <summary>
        /// The order of the Add calls is the order shown to the user. The "#P_n" keys are the
        /// contract with UzupelnijDane, which computes keys as offset plus month, and with
        /// DodajPole, which builds "#P_" plus the position number. Renumbering a key moves where
        /// data is computed and which XML position it lands in.
        /// </summary>
        public override void Create()
        {
            AddSection("PIT-4R");
            AddSeparator("DEKLARACJA ROCZNA O ZALICZKACH NA PODATEK DOCHODOWY");
            // "#Rok" is the only key ValueChanged reacts to. UzupelnijDane reads it with AsInt for
            // every query.
            AddDataField("Rok", "#Rok", Galnevex.Library.EditorFieldType.Integer, true, 0, "");

            AddSeparator("A. MIEJSCE I CEL SKŁADANIA DEKLARACJI");
            // Stores KOD from URZAD_SKARBOWY and shows NAZWA; SetDefault fills it with a KOD
            // looked up by NAZWA, and BuildXML writes it as the KodUrzedu string.
            AddDataField("6. Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA", true);
            // Its integer value goes into the header as CelZlozenia with the attribute poz="P_6";
            // it is not one of the numbered positions.
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true);
            // Written as position P_7 for every variant from 9 up, and only when it is not null.
            AddDataField("Rodzaj korekty", "#P_7", new RodzajKorekty());

            AddSeparator("B. DANE IDENTYFIKACYJNE PŁATNIKA");
            AddDataField("Identyfikator podatkowy NIP", "#NIP", Galnevex.Library.EditorFieldType.NIP, true);

            // The same Settings flag is read again in SetDefault and BuildXML. That way the fields
            // created here are the ones filled and written: #PelnaNazwa for a legal entity, and
            // first name, surname and birth date otherwise.
            if (Galnevex.Library.Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false))
            {
                AddDataField("Pełna nazwa", "#PelnaNazwa", Galnevex.Library.EditorFieldType.Text, true);
            }
            else
            {
                AddDataField("Pierwsze imię", "#ImiePierwsze", Galnevex.Library.EditorFieldType.Surname, true, 30);
                AddDataField("Nazwisko", "#Nazwisko", Galnevex.Library.EditorFieldType.Surname, true, 81);
                AddDataField("Data urodzenia", "#DataUrodzenia", Galnevex.Library.EditorFieldType.Date, true);
            }

            // Layout of C.1 mirrors the offsets in UzupelnijDane: P_10..P_15 are counts for months
            // 1-6, P_16..P_21 the sums for months 1-6, P_22..P_27 counts for months 7-12 and
            // P_28..P_33 sums for months 7-12.
            AddSeparator("C. WYKAZ NALEŻNYCH ZALICZEK NA PODATEK DOCHODOWY ZA POSZCZEGÓLNE MIESIĄCE ROKU PODATKOWEGO");
            AddSeparator("C.1. Zaliczki na podatek pobrane przez płatników, o których mowa w art. 32 ust. 1 i art. 42e ust. 1 ustawy, od dochodów wymienionych w tych przepisach");
            AddDataField("10. Liczba podatników za m-c I", "#P_10", Galnevex.Library.EditorFieldType.Int);
            AddDataField("11. Liczba podatników za m-c II", "#P_11", Galnevex.Library.EditorFieldType.Int);
            AddDataField("12. Liczba podatników za m-c III", "#P_12", Galnevex.Library.EditorFieldType.Int);
            AddDataField("13. Liczba podatników za m-c IV", "#P_13", Galnevex.Library.EditorFieldType.Int);
            AddDataField("14. Liczba podatników za m-c V", "#P_14", Galnevex.Library.EditorFieldType.Int);
            AddDataField("15. Liczba podatników za m-c VI", "#P_15", Galnevex.Library.EditorFieldType.Int);
            AddDataField("16. Należne zaliczki za m-c I", "#P_16", Galnevex.Library.EditorFieldType.Int);
            AddDataField("17. Należne zaliczki za m-c II", "#P_17", Galnevex.Library.EditorFieldType.Int);
            AddDataField("18. Należne zaliczki za m-c III", "#P_18", Galnevex.Library.EditorFieldType.Int);
            AddDataField("19. Należne zaliczki za m-c IV", "#P_19", Galnevex.Library.EditorFieldType.Int);
            AddDataField("20. Należne zaliczki za m-c V", "#P_20", Galnevex.Library.EditorFieldType.Int);
            AddDataField("21. Należne zaliczki za m-c VI", "#P_21", Galnevex.Library.EditorFieldType.Int);
            // Second half-year of C.1, reached in UzupelnijDane through 15 + i for counts and 21 +
            // i for sums with i from 7 to 12, e.g. month 9 gives P_24 and P_30.
            AddDataField("22. Liczba podatników za m-c VII", "#P_22", Galnevex.Library.EditorFieldType.Int);
            AddDataField("23. Liczba podatników za m-c VIII", "#P_23", Galnevex.Library.EditorFieldType.Int);
            AddDataField("24. Liczba podatników za m-c IX", "#P_24", Galnevex.Library.EditorFieldType.Int);
            AddDataField("25. Liczba podatników za m-c X", "#P_25", Galnevex.Library.EditorFieldType.Int);
            AddDataField("26. Liczba podatników za m-c XI", "#P_26", Galnevex.Library.EditorFieldType.Int);
            AddDataField("27. Liczba podatników za m-c XII", "#P_27", Galnevex.Library.EditorFieldType.Int);
            AddDataField("28. Należne zaliczki za m-c VII", "#P_28", Galnevex.Library.EditorFieldType.Int);
            AddDataField("29. Należne zaliczki za m-c VIII", "#P_29", Galnevex.Library.EditorFieldType.Int);
            AddDataField("30. Należne zaliczki za m-c IX", "#P_30", Galnevex.Library.EditorFieldType.Int);
            AddDataField("31. Należne zaliczki za m-c X", "#P_31", Galnevex.Library.EditorFieldType.Int);
            AddDataField("32. Należne zaliczki za m-c XI", "#P_32", Galnevex.Library.EditorFieldType.Int);
            AddDataField("33. Należne zaliczki za m-c XII", "#P_33", Galnevex.Library.EditorFieldType.Int);

            // UzupelnijDane never assigns P_34..P_45, so C.2 holds only what the user types.
            AddSeparator("C.2. Zaliczki pobrane przez płatników, o których mowa w art. 33–35 ustawy, od dochodów wymienionych w tych przepisach");
            AddDataField("34. Należne zaliczki za m-c I", "#P_34", Galnevex.Library.EditorFieldType.Int);
            AddDataField("35. Należne zaliczki za m-c II", "#P_35", Galnevex.Library.EditorFieldType.Int);
            AddDataField("36. Należne zaliczki za m-c III", "#P_36", Galnevex.Library.EditorFieldType.Int);
            AddDataField("37. Należne zaliczki za m-c IV", "#P_37", Galnevex.Library.EditorFieldType.Int);
            AddDataField("38. Należne zaliczki za m-c V", "#P_38", Galnevex.Library.EditorFieldType.Int);
            AddDataField("39. Należne zaliczki za m-c VI", "#P_39", Galnevex.Library.EditorFieldType.Int);
            AddDataField("40. Należne zaliczki za m-c VII", "#P_40", Galnevex.Library.EditorFieldType.Int);
            AddDataField("41. Należne zaliczki za m-c VIII", "#P_41", Galnevex.Library.EditorFieldType.Int);
            AddDataField("42. Należne zaliczki za m-c IX", "#P_42", Galnevex.Library.EditorFieldType.Int);
            AddDataField("43. Należne zaliczki za m-c X", "#P_43", Galnevex.Library.EditorFieldType.Int);
            AddDataField("44. Należne zaliczki za m-c XI", "#P_44", Galnevex.Library.EditorFieldType.Int);
            AddDataField("45. Należne zaliczki za m-c XII", "#P_45", Galnevex.Library.EditorFieldType.Int);

            // P_46..P_57 are filled by UzupelnijDane as 45 + month from the query limited to
            // contract types 5, 6 and 7.
            AddSeparator("C.3. Zaliczki pobrane przez płatników, o których mowa w art. 41 ustawy, od świadczeń z tytułu działalności określonej\r\n    w art. 13 pkt 2 i 4–9 oraz art. 18 ustawy");
            AddDataField("46. Należne zaliczki za m-c I", "#P_46", Galnevex.Library.EditorFieldType.Int);
            AddDataField("47. Należne zaliczki za m-c II", "#P_47", Galnevex.Library.EditorFieldType.Int);
            AddDataField("48. Należne zaliczki za m-c III", "#P_48", Galnevex.Library.EditorFieldType.Int);
            AddDataField("49. Należne zaliczki za m-c IV", "#P_49", Galnevex.Library.EditorFieldType.Int);
            AddDataField("50. Należne zaliczki za m-c V", "#P_50", Galnevex.Library.EditorFieldType.Int);
            AddDataField("51. Należne zaliczki za m-c VI", "#P_51", Galnevex.Library.EditorFieldType.Int);
            AddDataField("52. Należne zaliczki za m-c VII", "#P_52", Galnevex.Library.EditorFieldType.Int);
            AddDataField("53. Należne zaliczki za m-c VIII", "#P_53", Galnevex.Library.EditorFieldType.Int);
            AddDataField("54. Należne zaliczki za m-c IX", "#P_54", Galnevex.Library.EditorFieldType.Int);
            AddDataField("55. Należne zaliczki za m-c X", "#P_55", Galnevex.Library.EditorFieldType.Int);
            AddDataField("56. Należne zaliczki za m-c XI", "#P_56", Galnevex.Library.EditorFieldType.Int);
            AddDataField("57. Należne zaliczki za m-c XII", "#P_57", Galnevex.Library.EditorFieldType.Int);

            // P_58..P_69 in C.4 are not computed anywhere in this class.
            AddSeparator("C.4. Zaliczki na podatek pobrane od innych należności, w tym wynikających z umowy aktywizacyjnej");
            AddDataField("58. Zaliczki pobrane za m-c I", "#P_58", Galnevex.Library.EditorFieldType.Int);
            AddDataField("59. Zaliczki pobrane za m-c II", "#P_59", Galnevex.Library.EditorFieldType.Int);
            AddDataField("60. Zaliczki pobrane za m-c III", "#P_60", Galnevex.Library.EditorFieldType.Int);
            AddDataField("61. Zaliczki pobrane za m-c IV", "#P_61", Galnevex.Library.EditorFieldType.Int);
            AddDataField("62. Zaliczki pobrane za m-c V", "#P_62", Galnevex.Library.EditorFieldType.Int);
            AddDataField("63. Zaliczki pobrane za m-c VI", "#P_63", Galnevex.Library.EditorFieldType.Int);
            AddDataField("64. Zaliczki pobrane za m-c VII", "#P_64", Galnevex.Library.EditorFieldType.Int);
            AddDataField("65. Zaliczki pobrane za m-c VIII", "#P_65", Galnevex.Library.EditorFieldType.Int);
            AddDataField("66. Zaliczki pobrane za m-c IX", "#P_66", Galnevex.Library.EditorFieldType.Int);
            AddDataField("67. Zaliczki pobrane za m-c X", "#P_67", Galnevex.Library.EditorFieldType.Int);
            AddDataField("68. Zaliczki pobrane za m-c XI", "#P_68", Galnevex.Library.EditorFieldType.Int);
            AddDataField("69. Zaliczki pobrane za m-c XII", "#P_69", Galnevex.Library.EditorFieldType.Int);

            // P_70..P_81 are computed as 69 + month from the sum over all positive advances of
            // that month.
            AddSeparator("C.5. Suma pobranych zaliczek wykazanych w wierszach 1–4");
            AddDataField("70. Suma pobranych zaliczek za m-c I", "#P_70", Galnevex.Library.EditorFieldType.Int);
            AddDataField("71. Suma pobranych zaliczek za m-c II", "#P_71", Galnevex.Library.EditorFieldType.Int);
            AddDataField("72. Suma pobranych zaliczek za m-c III", "#P_72", Galnevex.Library.EditorFieldType.Int);
            AddDataField("73. Suma pobranych zaliczek za m-c IV", "#P_73", Galnevex.Library.EditorFieldType.Int);
            AddDataField("74. Suma pobranych zaliczek za m-c V", "#P_74", Galnevex.Library.EditorFieldType.Int);
            AddDataField("75. Suma pobranych zaliczek za m-c VI", "#P_75", Galnevex.Library.EditorFieldType.Int);
            AddDataField("76. Suma pobranych zaliczek za m-c VII", "#P_76", Galnevex.Library.EditorFieldType.Int);
            AddDataField("77. Suma pobranych zaliczek za m-c VIII", "#P_77", Galnevex.Library.EditorFieldType.Int);
            AddDataField("78. Suma pobranych zaliczek za m-c IX", "#P_78", Galnevex.Library.EditorFieldType.Int);
            AddDataField("79. Suma pobranych zaliczek za m-c X", "#P_79", Galnevex.Library.EditorFieldType.Int);
            AddDataField("80. Suma pobranych zaliczek za m-c XI", "#P_80", Galnevex.Library.EditorFieldType.Int);
            AddDataField("81. Suma pobranych zaliczek za m-c XII", "#P_81", Galnevex.Library.EditorFieldType.Int);

            // C.6 (P_82..P_93) and C.7 below (P_94..P_105) are entry-only; no code in this class
            // assigns them.
            AddSeparator("C.6. Zaliczki na podatek, których pobór został ograniczony na podstawie art. 32 ust. 5 ustawy");
            AddDataField("82. Zaliczka na podatek za m-c I", "#P_82", Galnevex.Library.EditorFieldType.Int);
            AddDataField("83. Zaliczka na podatek za m-c II", "#P_83", Galnevex.Library.EditorFieldType.Int);
            AddDataField("84. Zaliczka na podatek za m-c III", "#P_84", Galnevex.Library.EditorFieldType.Int);
            AddDataField("85. Zaliczka na podatek za m-c IV", "#P_85", Galnevex.Library.EditorFieldType.Int);
            AddDataField("86. Zaliczka na podatek za m-c V", "#P_86", Galnevex.Library.EditorFieldType.Int);
            AddDataField("87. Zaliczka na podatek za m-c VI", "#P_87", Galnevex.Library.EditorFieldType.Int);
            AddDataField("88. Zaliczka na podatek za m-c VII", "#P_88", Galnevex.Library.EditorFieldType.Int);
            AddDataField("89. Zaliczka na podatek za m-c VIII", "#P_89", Galnevex.Library.EditorFieldType.Int);
            AddDataField("90. Zaliczka na podatek za m-c IX", "#P_90", Galnevex.Library.EditorFieldType.Int);
            AddDataField("91. Zaliczka na podatek za m-c X", "#P_91", Galnevex.Library.EditorFieldType.Int);
            AddDataField("92. Zaliczka na podatek za m-c XI", "#P_92", Galnevex.Library.EditorFieldType.Int);
            AddDataField("93. Zaliczka na podatek za m-c XII", "#P_93", Galnevex.Library.EditorFieldType.Int);

            AddSeparator("C.7. Zaliczki, które przypadały do pobrania w związku z ograniczeniem poboru zaliczek w poprzednich miesiącach na podstawie art. 32 ust. 5 ustawy");
            AddDataField("94. Zaliczki do pobrania za m-c I", "#P_94", Galnevex.Library.EditorFieldType.Int);
            AddDataField("95. Zaliczki do pobrania za m-c II", "#P_95", Galnevex.Library.EditorFieldType.Int);
            AddDataField("96. Zaliczki do pobrania za m-c III", "#P_96", Galnevex.Library.EditorFieldType.Int);
            AddDataField("97. Zaliczki do pobrania za m-c IV", "#P_97", Galnevex.Library.EditorFieldType.Int);
            AddDataField("98. Zaliczki do pobrania za m-c V", "#P_98", Galnevex.Library.EditorFieldType.Int);
            AddDataField("99. Zaliczki do pobrania za m-c VI", "#P_99", Galnevex.Library.EditorFieldType.Int);
            AddDataField("100. Zaliczki do pobrania za m-c VII", "#P_100", Galnevex.Library.EditorFieldType.Int);
            AddDataField("101. Zaliczki do pobrania za m-c VIII", "#P_101", Galnevex.Library.EditorFieldType.Int);
            AddDataField("102. Zaliczki do pobrania za m-c IX", "#P_102", Galnevex.Library.EditorFieldType.Int);
            AddDataField("103. Zaliczki do pobrania za m-c X", "#P_103", Galnevex.Library.EditorFieldType.Int);
            AddDataField("104. Zaliczki do pobrania za m-c XI", "#P_104", Galnevex.Library.EditorFieldType.Int);
            AddDataField("105. Zaliczki do pobrania za m-c XII", "#P_105", Galnevex.Library.EditorFieldType.Int);

            // C.8 has only four monthly fields, P_106..P_109, all entry-only.
            AddSeparator("C.8. Dodatkowo pobrany podatek wynikający z rozliczenia za rok ubiegły");
            AddDataField("106. Dodatkowo pobrany podatek za m-c I", "#P_106", Galnevex.Library.EditorFieldType.Int);
            AddDataField("107. Dodatkowo pobrany podatek za m-c II", "#P_107", Galnevex.Library.EditorFieldType.Int);
            AddDataField("108. Dodatkowo pobrany podatek za m-c III", "#P_108", Galnevex.Library.EditorFieldType.Int);
            AddDataField("109. Dodatkowo pobrany podatek za m-c IV", "#P_109", Galnevex.Library.EditorFieldType.Int);

            // P_110..P_121 are entry-only. P_122, the last field added under this separator, is
            // the first key of the run P_122..P_133 that UzupelnijDane fills as 121 + month, so it
            // receives the month 1 sum.
            AddSeparator("C.9. Pobrany podatek, przekazany na PFRON oraz zakładowy fundusz rehabilitacji osób niepełnosprawnych albo zakładowy fundusz aktywności");
            AddDataField("110. Pobrany podatek za m-c I", "#P_110", Galnevex.Library.EditorFieldType.Int);
            AddDataField("111. Pobrany podatek za m-c II", "#P_111", Galnevex.Library.EditorFieldType.Int);
            AddDataField("112. Pobrany podatek za m-c III", "#P_112", Galnevex.Library.EditorFieldType.Int);
            AddDataField("113. Pobrany podatek za m-c IV", "#P_113", Galnevex.Library.EditorFieldType.Int);
            AddDataField("114. Pobrany podatek za m-c V", "#P_114", Galnevex.Library.EditorFieldType.Int);
            AddDataField("115. Pobrany podatek za m-c VI", "#P_115", Galnevex.Library.EditorFieldType.Int);
            AddDataField("116. Pobrany podatek za m-c VII", "#P_116", Galnevex.Library.EditorFieldType.Int);
            AddDataField("117. Pobrany podatek za m-c VIII", "#P_117", Galnevex.Library.EditorFieldType.Int);
            AddDataField("118. Pobrany podatek za m-c IX", "#P_118", Galnevex.Library.EditorFieldType.Int);
            AddDataField("119. Pobrany podatek za m-c X", "#P_119", Galnevex.Library.EditorFieldType.Int);
            AddDataField("120. Pobrany podatek za m-c XI", "#P_120", Galnevex.Library.EditorFieldType.Int);
            AddDataField("121. Pobrany podatek za m-c XII", "#P_121", Galnevex.Library.EditorFieldType.Int);
            AddDataField("122. Pobrany podatek za m-c I", "#P_122", Galnevex.Library.EditorFieldType.Int);

            // P_123..P_133 receive the sums for months 2 to 12 through the same 121 + month
            // offset.
            AddSeparator("C.10. Pobrany podatek do przekazania do urzędu skarbowego za poszczególne miesiące roku podatkowego");
            AddDataField("123. Pobrany podatek za m-c II", "#P_123", Galnevex.Library.EditorFieldType.Int);
            AddDataField("124. Pobrany podatek za m-c III", "#P_124", Galnevex.Library.EditorFieldType.Int);
            AddDataField("125. Pobrany podatek za m-c IV", "#P_125", Galnevex.Library.EditorFieldType.Int);
            AddDataField("126. Pobrany podatek za m-c V", "#P_126", Galnevex.Library.EditorFieldType.Int);
            AddDataField("127. Pobrany podatek za m-c VI", "#P_127", Galnevex.Library.EditorFieldType.Int);
            AddDataField("128. Pobrany podatek za m-c VII", "#P_128", Galnevex.Library.EditorFieldType.Int);
            AddDataField("129. Pobrany podatek za m-c VIII", "#P_129", Galnevex.Library.EditorFieldType.Int);
            AddDataField("130. Pobrany podatek za m-c IX", "#P_130", Galnevex.Library.EditorFieldType.Int);
            AddDataField("131. Pobrany podatek za m-c X", "#P_131", Galnevex.Library.EditorFieldType.Int);
            AddDataField("132. Pobrany podatek za m-c XI", "#P_132", Galnevex.Library.EditorFieldType.Int);
            AddDataField("133. Pobrany podatek za m-c XII", "#P_133", Galnevex.Library.EditorFieldType.Int);

            // P_134..P_145 are entry-only.
            AddSeparator("C.11. Wynagrodzenie z tytułu terminowego wpłacania podatku dochodowego za poszczególne miesiące, zgodnie z art. 28 Ordynacji podatkowe");
            AddDataField("134. Wynagrodzenie za m-c I", "#P_134", Galnevex.Library.EditorFieldType.Int);
            AddDataField("135. Wynagrodzenie za m-c II", "#P_135", Galnevex.Library.EditorFieldType.Int);
            AddDataField("136. Wynagrodzenie za m-c III", "#P_136", Galnevex.Library.EditorFieldType.Int);
            AddDataField("137. Wynagrodzenie za m-c IV", "#P_137", Galnevex.Library.EditorFieldType.Int);
            AddDataField("138. Wynagrodzenie za m-c V", "#P_138", Galnevex.Library.EditorFieldType.Int);
            AddDataField("139. Wynagrodzenie za m-c VI", "#P_139", Galnevex.Library.EditorFieldType.Int);
            AddDataField("140. Wynagrodzenie za m-c VII", "#P_140", Galnevex.Library.EditorFieldType.Int);
            AddDataField("141. Wynagrodzenie za m-c VIII", "#P_141", Galnevex.Library.EditorFieldType.Int);
            AddDataField("142. Wynagrodzenie za m-c IX", "#P_142", Galnevex.Library.EditorFieldType.Int);
            AddDataField("143. Wynagrodzenie za m-c X", "#P_143", Galnevex.Library.EditorFieldType.Int);
            AddDataField("144. Wynagrodzenie za m-c XI", "#P_144", Galnevex.Library.EditorFieldType.Int);
            AddDataField("145. Wynagrodzenie za m-c XII", "#P_145", Galnevex.Library.EditorFieldType.Int);

            // P_146..P_157 are filled as 145 + month from the all-advances sum. This is the only
            // run where Zaokraglij is called with true instead of false.
            AddSeparator("C.12. Podatek podlegający przekazaniu do urzędu skarbowego za poszczególne miesiące");
            AddDataField("146. Należny podatek do wpłaty za m-c I", "#P_146", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("147. Należny podatek do wpłaty za m-c II", "#P_147", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("148. Należny podatek do wpłaty za m-c III", "#P_148", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("149. Należny podatek do wpłaty za m-c IV", "#P_149", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("150. Należny podatek do wpłaty za m-c V", "#P_150", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("151. Należny podatek do wpłaty za m-c VI", "#P_151", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("152. Należny podatek do wpłaty za m-c VII", "#P_152", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("153. Należny podatek do wpłaty za m-c VIII", "#P_153", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("154. Należny podatek do wpłaty za m-c IX", "#P_154", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("155. Należny podatek do wpłaty za m-c X", "#P_155", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("156. Należny podatek do wpłaty za m-c XI", "#P_156", Galnevex.Library.EditorFieldType.Int, true);
            AddDataField("157. Należny podatek do wpłaty za m-c XII", "#P_157", Galnevex.Library.EditorFieldType.Int, true);

            AddSeparator("D. POMNIEJSZENIE PODLEGAJĄCYCH PRZEKAZANIU NA RACHUNEK URZĘDU SKARBOWEGO ZALICZEK ZGODNIE Z ART. 26EB USTAWY\r\n    LUB ART. 18DB USTAWY O PODATKU DOCHODOWYM OD OSÓB PRAWNYCH");
            // UzupelnijDane sets P_158 to true on every run. In variant 13 it is written with
            // jakoBool.
            AddDataField("158. Pomniejszenie zaliczek zgodnie z art. 26eb ustawy lub art. 18db ustawy o podatku dochodowym od osób prawnych", "#P_158", Galnevex.Library.EditorFieldType.Bool);
            // P_159..P_170 are Decimal fields that no code here fills. In variant 13 they are
            // written through AsDecimal by DodajPole, not as booleans.
            AddDataField("159. Pomniejszenie za m-c I", "#P_159", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("160. Pomniejszenie za m-c II", "#P_160", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("161. Pomniejszenie za m-c III", "#P_161", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("162. Pomniejszenie za m-c IV", "#P_162", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("163. Pomniejszenie za m-c V", "#P_163", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("164. Pomniejszenie za m-c VI", "#P_164", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("165. Pomniejszenie za m-c VII", "#P_165", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("166. Pomniejszenie za m-c VIII", "#P_166", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("167. Pomniejszenie za m-c IX", "#P_167", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("168. Pomniejszenie za m-c X", "#P_168", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("169. Pomniejszenie za m-c XI", "#P_169", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("170. Pomniejszenie za m-c XII", "#P_170", Galnevex.Library.EditorFieldType.Decimal);

            AddSeparator("E. PODATEK DO WPŁATY DO URZĘDU SKARBOWEGO");
            // P_171..P_182 are filled as 170 + month with the same all-advances sum and flag as
            // C.5 and C.10.
            AddDataField("171. Podatek do wpłaty za m-c I", "#P_171", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("172. Podatek do wpłaty za m-c II", "#P_172", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("173. Podatek do wpłaty za m-c III", "#P_173", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("174. Podatek do wpłaty za m-c IV", "#P_174", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("175. Podatek do wpłaty za m-c V", "#P_175", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("176. Podatek do wpłaty za m-c VI", "#P_176", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("177. Podatek do wpłaty za m-c VII", "#P_177", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("178. Podatek do wpłaty za m-c VIII", "#P_178", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("179. Podatek do wpłaty za m-c IX", "#P_179", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("180. Podatek do wpłaty za m-c X", "#P_180", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("181. Podatek do wpłaty za m-c XI", "#P_181", Galnevex.Library.EditorFieldType.Decimal);
            AddDataField("182. Podatek do wpłaty za m-c XII", "#P_182", Galnevex.Library.EditorFieldType.Decimal);
            
            AddSeparator("F. WYJAŚNIENIE DOTYCZĄCE WPŁAT WYJAŚNIENIE RÓŻNICY POMIĘDZY POBRANYM PODATKIEM A WPŁACONYM PODATKIEM,\r\n    INNE NIŻ POMNIEJSZENIE ZALICZEK NA PODATEK WYKAZANE W CZĘŚCI D");
            // Position 183 is written as stored, without the boolean or decimal conversion.
            AddDataField("183. Wyjaśnienie różnicy pomiędzy kwotą pobranego podatku a kwotą wpłaconego podatku", "#P_183", Galnevex.Library.EditorFieldType.Text, false, 3500);

            AddSeparator("F.2. INFORMACJA O PRZESUNIĘCIU TERMINU PRZEKAZANIA ZALICZKI NA PODATEK");
            // P_184..P_195 are the only positions after 158 that variant 13 writes as booleans,
            // through the 184..195 loop in BuildXML.
            AddDataField("184. za I (styczeń)", "#P_184", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("185. za II (luty)", "#P_185", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("186. za III (marzec)", "#P_186", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("187. za IV (kwiecień)", "#P_187", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("188. za V (maj)", "#P_188", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("189. za VI (czerwiec)", "#P_189", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("190. za VII (lipiec)", "#P_190", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("191. za VIII (sierpień)", "#P_191", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("192. za IX (wrzesień)", "#P_192", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("193. za X (październik)", "#P_193", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("194. za XI (listopad)", "#P_194", Galnevex.Library.EditorFieldType.Bool);
            AddDataField("195. za XII (grudzień)", "#P_195", Galnevex.Library.EditorFieldType.Bool);
        }

        /// <summary>
        /// "#Rok" must be set before UzupelnijDane at the end, because every query there reads it.
        /// The year of one month back is the previous year in January: AddMonths(-1) on a January
        /// date yields December of the year before.
        /// </summary>
        public override void SetDefault()
        {
            this["#Rok"].Value = DateTime.Now.AddMonths(-1).Year; 
            this["#Miesiac"].Value = DateTime.Now.AddMonths(-1).Month; 

            this["#Email"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "Email");
            this["#Telefon"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "Telefon");
            this["#PelnaNazwa"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaFirmy");
            // Finds the office code by matching NAZWA against the office name saved in Settings. A
            // null setting becomes "" before Replace. Each single quote is doubled so an
            // apostrophe in the name stays inside the SQL literal.
            this["#KodUrzedu"].Value = Galnevex.Library.DataBase.SimpleSelect("KOD", "URZAD_SKARBOWY", "NAZWA LIKE '" + (Galnevex.Library.Settings.ReadString("DaneFirmy", "UrzadSkarbowy") ?? "").Replace("'", "''") + "'");
            this["#NIP"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "NIP");

            if (!Galnevex.Library.Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false))
            {
                // Splits the stored owner name on spaces, dropping empty pieces, so repeated
                // spaces do not create empty tokens. A null setting gives an empty array.
                string[] nazwiskoImie = (Galnevex.Library.Settings.ReadString("Wlasciciel", "NazwiskoImie") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // Token 0 is taken as the surname and token 1 as the first name; for "A B C" the
                // surname is "A", the first name "B", and "C" is dropped. A single token leaves
                // the first name empty.
                this["#ImiePierwsze"].Value = nazwiskoImie.Length > 1 ? nazwiskoImie[1] : "";
                this["#Nazwisko"].Value = nazwiskoImie.Length > 0 ? nazwiskoImie[0] : "";
                // When no birth date is stored, the current date is used.
                this["#DataUrodzenia"].Value = Galnevex.Library.Settings.ReadDate("Wlasciciel", "DataUrodzenia", DateTime.Now);
            }
            else
            {
                this["#PelnaNazwa"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "NazwaFirmy");
            }

            // Runs last so the computed monthly fields reflect the year just set above.
            UzupelnijDane();
        }

        /// <summary>
        /// For each month 1..12 of "#Rok", runs four aggregate queries over WYPLATA left-joined to
        /// UMOWA and writes their count and sum into fixed key offsets. It assigns every computed
        /// field on each run, either with a value or DBNull.Value, so a change of year replaces all
        /// earlier computed values, including any user edits to them.
        /// </summary>
        public void UzupelnijDane()
        {
            // i is the month number; it is both the W.MIESIAC filter and the offset added to each
            // run of P_ keys.
            for (int i = 1; i <= 12; i++)
            {
                // Rows with a positive advance whose contract type is not 5, 6 or 7. A payout with
                // no matching UMOWA row has a NULL type, so NOT IN yields unknown in SQL and the
                // row is dropped here and in zaliczkiC3. It still counts in wszystkieZaliczki and
                // wszystkieWyplaty.
                System.Data.DataRow zaliczkiC1 = Galnevex.Library.DataBase.TopSelect("COUNT(*) AS ILOSC, ROUND(SUM(W.POBRANA_ZALICZKA), 2) AS PODATEK", "WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA", string.Format("W.POBRANA_ZALICZKA > 0 AND NOT U.ID_ZATRUDNIENIE IN (5, 6, 7) AND W.ROK = {0} AND W.MIESIAC = {1}", this["#Rok"].AsInt, i));
                // Counterpart of zaliczkiC1: positive advances whose contract type is 5, 6 or 7.
                // Its sum feeds C.3.
                System.Data.DataRow zaliczkiC3 = Galnevex.Library.DataBase.TopSelect("COUNT(*) AS ILOSC, ROUND(SUM(W.POBRANA_ZALICZKA), 2) AS PODATEK", "WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA", string.Format("W.POBRANA_ZALICZKA > 0 AND U.ID_ZATRUDNIENIE IN (5, 6, 7) AND W.ROK = {0} AND W.MIESIAC = {1}", this["#Rok"].AsInt, i));
                // Every positive advance of the month, whatever the contract. Its sum feeds C.5,
                // C.10, C.12 and E.
                System.Data.DataRow wszystkieZaliczki = Galnevex.Library.DataBase.TopSelect("COUNT(*) AS ILOSC, ROUND(SUM(W.POBRANA_ZALICZKA), 2) AS PODATEK", "WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA", string.Format("W.POBRANA_ZALICZKA > 0 AND W.ROK = {0} AND W.MIESIAC = {1}", this["#Rok"].AsInt, i));
                // Every payout of the month, including those with zero or negative advances. Only
                // its ILOSC is used, to decide whether C.1 gets values or is cleared.
                System.Data.DataRow wszystkieWyplaty = Galnevex.Library.DataBase.TopSelect("COUNT(*) AS ILOSC, ROUND(SUM(W.POBRANA_ZALICZKA), 2) AS PODATEK", "WYPLATA W LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA", string.Format("W.ROK = {0} AND W.MIESIAC = {1}", this["#Rok"].AsInt, i));
                
                // C.1 splits the year into two blocks with different offsets. For months 1-6,
                // counts go to 9 + i and sums to 15 + i; for month 3 that is P_12 and P_18.
                if (i <= 6)
                {
                    // A month with any payout gets C.1 values even if none of its advances is
                    // positive. COUNT(*) then gives 0, so the count field shows 0 rather than
                    // being cleared.
                    if (Galnevex.Library.Utils.ToInt(wszystkieWyplaty["ILOSC"]) > 0)
                    {
                        this[string.Format("#P_{0}", 9 + i)].Value = zaliczkiC1["ILOSC"];
                        this[string.Format("#P_{0}", 15 + i)].Value = Zaokraglij(zaliczkiC1["PODATEK"], false);
                    }
                    else
                    {
                        // Without payouts both C.1 fields are cleared, so a year switch does not
                        // keep last year's figures.
                        this[string.Format("#P_{0}", 9 + i)].Value = DBNull.Value;
                        this[string.Format("#P_{0}", 15 + i)].Value = DBNull.Value;
                    }
                }
                else
                {
                    // For months 7-12, counts go to 15 + i and sums to 21 + i. For month 7 that is
                    // P_22 and P_28, right after the first-half sums that end at P_21.
                    if (Galnevex.Library.Utils.ToInt(wszystkieWyplaty["ILOSC"]) > 0)
                    {
                        this[string.Format("#P_{0}", 15 + i)].Value = zaliczkiC1["ILOSC"];
                        this[string.Format("#P_{0}", 21 + i)].Value = Zaokraglij(zaliczkiC1["PODATEK"], false);
                    }
                    else
                    {
                        this[string.Format("#P_{0}", 15 + i)].Value = DBNull.Value;
                        this[string.Format("#P_{0}", 21 + i)].Value = DBNull.Value;
                    }
                }
                
                // C.3 is filled only when the type 5-7 query counted rows. Otherwise P_(45 + i) is
                // cleared, e.g. month 12 clears P_57.
                if (Galnevex.Library.Utils.ToInt(zaliczkiC3["ILOSC"]) != 0)
                    this[string.Format("#P_{0}", 45 + i)].Value = Zaokraglij(zaliczkiC3["PODATEK"], false);
                else
                    this[string.Format("#P_{0}", 45 + i)].Value = DBNull.Value;

                // Gives P_70 to P_81 (69 + i). The sum comes from wszystkieZaliczki, which also
                // holds payouts without a contract, while the emptiness test only counts rows from
                // zaliczkiC1 and zaliczkiC3.
                if (Galnevex.Library.Utils.ToInt(zaliczkiC1["ILOSC"]) + Galnevex.Library.Utils.ToInt(zaliczkiC3["ILOSC"]) != 0)
                    this[string.Format("#P_{0}", 69 + i)].Value = Zaokraglij(wszystkieZaliczki["PODATEK"], false);
                else
                    this[string.Format("#P_{0}", 69 + i)].Value = DBNull.Value;

                // P_122..P_133, with no emptiness check. Unlike C.1, C.3 and C.5, these fields get
                // the rounded sum even for months with no matching rows.
                this[string.Format("#P_{0}", 121 + i)].Value = Zaokraglij(wszystkieZaliczki["PODATEK"], false);
                // Same sum as the neighbouring lines, but passed to Zaokraglij with true, landing
                // in P_146..P_157.
                this[string.Format("#P_{0}", 145 + i)].Value = Zaokraglij(wszystkieZaliczki["PODATEK"], true);
                this[string.Format("#P_{0}", 170 + i)].Value = Zaokraglij(wszystkieZaliczki["PODATEK"], false);
                // Assigned inside the loop, so it is set twelve times to the same value. After any
                // run of UzupelnijDane, P_158 is true.
                this["#P_158"].Value = true;
            }
        }

        /// <summary>
        /// Only a change of "#Rok" recomputes. Edits to other fields, including the computed ones,
        /// are left as typed.
        /// </summary>
        public override void ValueChanged(Galnevex.Library.EditorField editorField)
        {
            if (editorField.ColumnName == "#Rok")
                UzupelnijDane();
        }

        /// <summary>
        /// Writes Naglowek, Podmiot1, PozycjeSzczegolowe and Pouczenia in that order inside
        /// Deklaracja. Each Open has a matching Close with the same name, which the nesting depends
        /// on.
        /// </summary>
        public override void BuildXML(Galnevex.Library.XMLBuilder xml)
        {
            // Declares the default namespace and the etd prefix on the root element.
            xml.Open("Deklaracja", "xmlns", XmlNamespace, "xmlns:etd", EtdNamespace);
            
            xml.Open("Naglowek");
            xml.Add("KodFormularza", "PIT-4R", "kodSystemowy", KodSystemowy, "kodPodatku", "PIT", "rodzajZobowiazania", "P", "wersjaSchemy", WersjaSchemy);
            xml.Add("WariantFormularza", WariantFormularza);
            // CelZlozenia is written as an integer with the poz attribute, separately from the P_
            // positions.
            xml.Add("CelZlozenia", this["#CelZlozenia"].AsInt, "poz", "P_6");
            xml.Add("Rok", this["#Rok"].AsInt);
            xml.Add("KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Close("Naglowek");
            
            xml.Open("Podmiot1", "rola", "Płatnik");
            // Reads the same flag as Create, so the branch matches the fields that exist. The
            // legal-entity branch writes unprefixed NIP and PelnaNazwa, while the natural-person
            // branch writes etd-prefixed identity elements.
            if (Galnevex.Library.Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false))
            {
                xml.Open("OsobaNiefizyczna");
                xml.Add("NIP", this["#NIP"].AsString);
                xml.Add("PelnaNazwa", this["#PelnaNazwa"].AsString);
                xml.Close("OsobaNiefizyczna");
            }
            else
            {
                xml.Open("OsobaFizyczna");
                xml.Add("etd:NIP", this["#NIP"].AsString);
                xml.Add("etd:ImiePierwsze", this["#ImiePierwsze"].AsString);
                xml.Add("etd:Nazwisko", this["#Nazwisko"].AsString);
                // Passed as AsDateTime; the date text format is left to XMLBuilder.
                xml.Add("etd:DataUrodzenia", this["#DataUrodzenia"].AsDateTime);
                xml.Close("OsobaFizyczna");
            }
            xml.Close("Podmiot1");

            xml.Open("PozycjeSzczegolowe");
            // Variants up to 8 write positions 9..168 as stored. Position numbers with no matching
            // field in this form are skipped by DodajPole.
            if (WariantFormularza <= 8) {
                for (int i = 9; i <= 168; i++) {
                    DodajPole(xml, i);
                }
            } else if (WariantFormularza == 9) {
                DodajPole(xml, 7);
                for (int i = 10; i <= 169; i++) {
                    DodajPole(xml, i);
                }
            } else if (WariantFormularza <= 12) {
                DodajPole(xml, 7);
                for (int i = 10; i <= 157; i++) {
                    DodajPole(xml, i);
                }
                DodajPole(xml, 158);
                for (int i = 159; i <= HistorycznyOstatniCheckbox(); i++) {
                    DodajPole(xml, i, true);
                }
            } else {
                DodajPole(xml, 7);
                for (int i = 10; i <= 157; i++) {
                    DodajPole(xml, i);
                }
                DodajPole(xml, 158, true);
                for (int i = 159; i <= 182; i++) {
                    DodajPole(xml, i);
                }
                DodajPole(xml, 183);
                for (int i = 184; i <= 195; i++) {
                    DodajPole(xml, i, true);
                }
            }
            xml.Close("PozycjeSzczegolowe");

            // Pouczenia is always written with the fixed content "1", whatever the form contents.
            xml.Add("Pouczenia", "1");
            xml.Close("Deklaracja");
        }

        /// <summary>
        /// Gives the last position that variants 10-12 write as a boolean. The default of 158 would
        /// make the loop in BuildXML, which starts at 159, run zero times.
        /// </summary>
        private int HistorycznyOstatniCheckbox() {
            switch(WariantFormularza) {
                case 10: return 161;
                case 11: return 164;
                case 12: return 170;
                default: return 158;
            }
        }

        /// <summary>
        /// Writes one position as an element named P_n. jakoBool comes from the caller in BuildXML,
        /// not from the field's EditorFieldType, so the same field can be written as a boolean in
        /// one variant and as stored in another.
        /// </summary>
        private void DodajPole(Galnevex.Library.XMLBuilder xml, int numer, bool jakoBool=false) {
            string nazwa = $"#P_{numer}";
            // Missing keys and null values produce no element at all. This lets BuildXML loop over
            // wide number ranges, and it means fields cleared by UzupelnijDane leave the position
            // out instead of writing an empty one.
            if (!Editor.FieldExist(nazwa) || this[nazwa].IsNull) return;
            if (jakoBool) {
                // Boolean positions are written through AsBoolean.
                xml.Add($"P_{numer}", this[nazwa].AsBoolean);
            } else {
                // Amounts are written as numbers (the field's text has the culture's decimal comma),
                // the other positions as stored.
                xml.Add($"P_{numer}", this[nazwa].EditorFieldType == Galnevex.Library.EditorFieldType.Decimal ? this[nazwa].AsDecimal : this[nazwa].Value);
            }
        }
    }
}
