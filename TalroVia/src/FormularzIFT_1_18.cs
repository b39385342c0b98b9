/*
 * Builds an IFT-1/IFT-1R information form with one employee as payee and writes it as XML. Create
 * lays out the fields. SetDefault fills the payer from company settings, and once an employee is
 * picked it fills the payee from the PRACOWNIK row and the amounts from that employee's WYPLATA
 * rows for the year. ValueChanged repeats those lookups when the year or employee changes.
 * BuildXML writes the declaration with namespaces, codes and layout branches from virtual
 * properties that subclasses override, and BindingXML reads the same element names back. Positions
 * and group items share "#P_<n>" fields, and group items are numbered from bases such as 100001.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia
{
    public class FormularzIFT_1_18 : EdytorFormularzy
    {
        /// <summary>
        /// Subclasses override these five to target other variants. WariantFormularza also picks
        /// the layout: from 17 up, address elements get "tns:" and the identity positions move one
        /// higher, and at 16 or below the flat position list is used.
        /// </summary>
        protected virtual string XmlNamespace { get { return "http://crd.gov.pl/wzor/2026/01/22/14148/"; } }
        protected virtual string EtdNamespace { get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/"; } }
        protected virtual string KodSystemowy { get { return "IFT-1R (18)"; } }
        protected virtual int WariantFormularza { get { return 18; } }
        protected virtual string WersjaSchemy { get { return "2-0E"; } }

        public FormularzIFT_1_18(Editor editor) : base(editor)
        {
            editor.SetDefaultSize(800, 600, true);
        }

        /// <summary>
        /// Other methods read these fields by column name, and only DodajPole, DodajGrupe and
        /// UzupelnijKwoty check FieldExist first, so renaming a column here means renaming it in
        /// every lookup.
        /// </summary>
        public override void Create()
        {
            AddSection("IFT-1/IFT-1R");
            AddDataField("Rok", "#Rok", EditorFieldType.Numeric, true);
            AddDataField("Okres od", "#DataOd", EditorFieldType.Date, true);
            AddDataField("Okres do", "#DataDo", EditorFieldType.Date, true);
            // The value kept is a URZAD_SKARBOWY KOD. SetDefault finds it by office name, and
            // BuildXML writes it as KodUrzedu.
            AddDataField("Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA", true);
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true);

            AddSeparator("Płatnik / podmiot wypłacający");
            AddDataField("Osoba niefizyczna", "#P_8", EditorFieldType.BoolCheckBox);
            AddDataField("NIP", "#NIP", EditorFieldType.NIP, true);
            AddDataField("Pełna nazwa", "#PelnaNazwa", EditorFieldType.Text, false, 240);
            AddDataField("Pierwsze imię", "#ImiePierwsze", EditorFieldType.Informational, false, 30);
            AddDataField("Nazwisko", "#Nazwisko", EditorFieldType.Informational, false, 81);
            AddDataField("Data urodzenia", "#DataUrodzenia", EditorFieldType.Date);
            AddDataField("Województwo", "#Wojewodztwo", EditorFieldType.Informational, false, 36);
            AddDataField("Powiat", "#Powiat", EditorFieldType.Informational, false, 36);
            AddDataField("Gmina", "#Gmina", EditorFieldType.Informational, false, 36);
            AddDataField("Ulica", "#Ulica", EditorFieldType.Informational, false, 65);
            AddDataField("Nr domu", "#NrDomu", EditorFieldType.Informational, false, 9);
            AddDataField("Nr lokalu", "#NrLokalu", EditorFieldType.Informational, false, 10);
            AddDataField("Miejscowość", "#Miejscowosc", EditorFieldType.Informational, false, 56);
            AddDataField("Kod pocztowy", "#KodPocztowy", EditorFieldType.KodPocztowy);

            AddSeparator("Odbiorca należności");
            // ValueChanged handles this field: a new non-zero id refills the payee fields and the
            // amounts below.
            AddDataField("Pracownik", "ID_PRACOWNIK", "ID_PRACOWNIK", "NAZWISKO, IMIE", "PRACOWNIK", "", "NAZWISKO", true, typeof(TalroVia.KadryPlace.BrowserPracownicy), "ID_PRACOWNIK");
            AddDataField("Nazwisko", "#PodatnikNazwisko", EditorFieldType.Informational, true, 81);
            AddDataField("Pierwsze imię", "#PodatnikImie", EditorFieldType.Informational, true, 30);
            AddDataField("Data urodzenia", "#PodatnikDataUrodzenia", EditorFieldType.Date, true);
            AddDataField("Miejsce urodzenia", "#PodatnikMiejsceUrodzenia", EditorFieldType.Informational, false, 56);
            AddDataField("Imię ojca", "#PodatnikImieOjca", EditorFieldType.Informational, false, 30);
            AddDataField("Imię matki", "#PodatnikImieMatki", EditorFieldType.Informational, false, 30);
            AddDataField("Numer identyfikacyjny", "#NrId", EditorFieldType.Informational, true, 50);
            AddDataField("Rodzaj numeru identyfikacyjnego", "#RodzajNrId", new RodzajNrId(), true);
            AddDataField("Kraj wydania dokumentu", "#KodKrajuWydania", "SKROT", "NAZWA", "KRAJ", "", "NAZWA");
            AddDataField("Kraj zamieszkania", "#PodatnikKodKraju", "SKROT", "NAZWA", "KRAJ", "", "NAZWA", true);
            AddDataField("Kod pocztowy", "#PodatnikKodPocztowy", EditorFieldType.Informational, false, 12);
            AddDataField("Miejscowość", "#PodatnikMiejscowosc", EditorFieldType.Informational, true, 56);
            AddDataField("Ulica", "#PodatnikUlica", EditorFieldType.Informational, false, 65);
            AddDataField("Nr domu", "#PodatnikNrDomu", EditorFieldType.Informational, true, 9);
            AddDataField("Nr lokalu", "#PodatnikNrLokalu", EditorFieldType.Informational, false, 10);

            AddSeparator("Pozycje szczegółowe");
            // #P_10 is written only by the variant 17/18 layout.
            AddDataField("10. Identyfikator rodzaju informacji", "#P_10", EditorFieldType.Integer);

            // Creates #P_34 to #P_73 as Real fields captioned with their number. The variant
            // layouts write different subsets: 34 and 73 are written only in variants 15 and 16.
            for (int i = 34; i <= 73; i++)
            {
                AddDataField(string.Format("{0}. Kwota / liczba", i), string.Format("#P_{0}", i), EditorFieldType.Real);
            }

            // Variant 15 writes 74 to 77, variant 16 writes only 75, and variants 17 and 18 write
            // 74, 80 and 81.
            AddDataField("74. Data sporządzenia informacji", "#P_74", EditorFieldType.Date);
            AddDataField("75. Data", "#P_75", EditorFieldType.Date);
            AddDataField("76. Imię i nazwisko osoby odpowiedzialnej", "#P_76", EditorFieldType.Informational, false, 120);
            AddDataField("77. Telefon kontaktowy", "#P_77", EditorFieldType.Informational, false, 30);
            AddDataField("80. Imię i nazwisko osoby odpowiedzialnej", "#P_80", EditorFieldType.Informational, false, 120);
            AddDataField("81. Telefon kontaktowy", "#P_81", EditorFieldType.Informational, false, 30);

            // Group items are numbered far above positions 10 to 81 so they never overlap them.
            // Group E is #P_100001 to #P_100004, captioned "E.1" to "E.4", and each later group
            // starts 200000 higher; N and P have five items. These bases must match the DodajGrupe
            // calls and the N items that UzupelnijKwoty fills.
            DodajPozycjeGrupy(100001, 4, "E");
            DodajPozycjeGrupy(300001, 4, "F");
            DodajPozycjeGrupy(500001, 4, "G");
            DodajPozycjeGrupy(700001, 4, "H");
            DodajPozycjeGrupy(900001, 4, "I");
            DodajPozycjeGrupy(1100001, 4, "J");
            DodajPozycjeGrupy(1300001, 4, "K");
            DodajPozycjeGrupy(1500001, 4, "L");
            DodajPozycjeGrupy(1700001, 4, "M");
            DodajPozycjeGrupy(1900001, 5, "N");
            DodajPozycjeGrupy(2100001, 4, "O");
            DodajPozycjeGrupy(2300001, 5, "P");
        }

        public override void SetDefault()
        {
            // The year is that of the previous month. In January, AddMonths(-1) lands in December
            // of the year before, so a form started then covers the past full year.
            var rok = DateTime.Now.AddMonths(-1).Year;
            this["#Rok"].Value = rok;
            this["#DataOd"].Value = new DateTime(rok, 1, 1);
            this["#DataDo"].Value = new DateTime(rok, 12, 31);
            this["#CelZlozenia"].Value = 1;
            // #P_8 starts from the company's OsobowoscPrawna setting, which BuildXML also reads on
            // its own.
            this["#P_8"].Value = Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false);
            // Only the digits of the stored NIP are kept.
            this["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            // The office code is found by matching the stored office name against
            // URZAD_SKARBOWY.NAZWA. The ?? covers a null setting, and quotes are doubled so a name
            // with an apostrophe stays inside the SQL string literal.
            this["#KodUrzedu"].Value = DataBase.SimpleSelect("KOD", "URZAD_SKARBOWY", "NAZWA LIKE '" + (Settings.ReadString("DaneFirmy", "UrzadSkarbowy", "") ?? "").Replace("'", "''") + "'", "", "");
            this["#Wojewodztwo"].Value = Settings.ReadString("DaneFirmy", "Wojewodztwo", "");
            this["#Powiat"].Value = Settings.ReadString("DaneFirmy", "Powiat", "");
            this["#Gmina"].Value = Settings.ReadString("DaneFirmy", "Gmina", "");
            // Ulica and NrDomu both receive the same whole "Adres" setting.
            this["#Ulica"].Value = Settings.ReadString("DaneFirmy", "Adres", "");
            this["#NrDomu"].Value = Settings.ReadString("DaneFirmy", "Adres", "");
            this["#Miejscowosc"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            this["#KodPocztowy"].Value = Settings.ReadString("DaneFirmy", "Kod", "");
            this["#P_10"].Value = 1;
            this["#P_74"].Value = DateTime.Now;
            this["#P_75"].Value = DateTime.Now;
            // Both pairs, 76/77 and 80/81, get the owner's name and the company phone, because the
            // variant 15 layout writes 76 and 77 while variants 17 and 18 write 80 and 81.
            this["#P_76"].Value = Settings.ReadString("Wlasciciel", "NazwiskoImie", "");
            this["#P_80"].Value = Settings.ReadString("Wlasciciel", "NazwiskoImie", "");
            this["#P_77"].Value = Settings.ReadString("DaneFirmy", "Telefon", "");
            this["#P_81"].Value = Settings.ReadString("DaneFirmy", "Telefon", "");

            // The employee is picked after the period is set, because UzupelnijKwoty needs both
            // the id and #Rok. When BrowserOpen returns false, Abort("") is called and no payee
            // data is filled.
            var browser = new TalroVia.KadryPlace.BrowserPracownicy();
            if (Controller.BrowserOpen(browser, true))
            {
                this["ID_PRACOWNIK"].Value = browser.Id;
                UzupelnijPracownika(browser.Id);
                UzupelnijKwoty();
            }
            else
            {
                Abort("");
            }
        }

        public override void ValueChanged(EditorField editorField)
        {
            if (editorField.ColumnName == "#Rok")
            {
                var rok = editorField.AsInt;
                // The guard keeps new DateTime from getting a year it rejects, such as 0. Any year
                // up to 1900 leaves the period unchanged, yet the amounts are still recalculated.
                if (rok > 1900)
                {
                    this["#DataOd"].Value = new DateTime(rok, 1, 1);
                    this["#DataDo"].Value = new DateTime(rok, 12, 31);
                }
                UzupelnijKwoty();
                return;
            }

            if (editorField.ColumnName == "ID_PRACOWNIK")
            {
                // For id 0 both calls return early, so clearing the employee leaves the previous
                // payee data and amounts in place.
                UzupelnijPracownika(editorField.AsLong);
                UzupelnijKwoty();
            }
        }

        /// <summary>
        /// Loads a saved declaration: base.BindingXML runs first and the values below overwrite its
        /// results. The payer fields are set even to empty text, while the final loop leaves a
        /// field as it was when its element yields "".
        /// </summary>
        public override void BindingXML(string content)
        {
            base.BindingXML(content);
            // BuildXML writes the period as OkresOd and OkresDo, whose year is the form's, the
            // payee's fields as Podmiot2's elements without "Podatnik" (the first name as
            // ImiePierwsze), and a group's fields as P_<group><n>: "N.2" as P_N2.
            this["#DataOd"].Value = Utils.GetXMLTag(content, "OkresOd", true);
            this["#DataDo"].Value = Utils.GetXMLTag(content, "OkresDo", true);
            // #Rok is always taken from the period start, so the year stays in step with the dates
            // that BuildXML writes.
            this["#Rok"].Value = this["#DataOd"].AsDateTime.Year;
            // The payee's elements are searched only inside Podmiot2, because Podmiot1 uses the
            // same names, such as ImiePierwsze, Nazwisko and DataUrodzenia.
            string odbiorca = Utils.GetXMLTag(content, "Podmiot2", true);
            // The payer's fields are Podmiot1's, empty where it has none (a payer that is no
            // natural person has no names, an address may have no flat), and BuildXML writes
            // "#P_8" as the choice of OsobaNiefizyczna.
            string platnik = Utils.GetXMLTag(content, "Podmiot1", true);
            foreach (string pole in new[] { "#NIP", "#PelnaNazwa", "#ImiePierwsze", "#Nazwisko", "#DataUrodzenia", "#Wojewodztwo", "#Powiat", "#Gmina", "#Ulica", "#NrDomu", "#NrLokalu", "#Miejscowosc", "#KodPocztowy" })
            {
                // Substring(1) drops the '#', so "#NIP" is read from the NIP element.
                this[pole].Value = Utils.GetXMLTag(platnik, pole.Substring(1), true);
            }
            // Any text inside OsobaNiefizyczna ticks #P_8; a payer written as OsobaFizyczna leaves
            // it false.
            this["#P_8"].Value = Utils.GetXMLTag(platnik, "OsobaNiefizyczna", true).Length > 0;
            foreach (EditorField pole in Editor.Fields)
            {
                // The ?? "" keeps StartsWith from being called on a null column name.
                string nazwa = pole.ColumnName ?? "";
                // "#PodatnikImie" maps to ImiePierwsze. Other "#Podatnik" names drop their
                // 9-character prefix, so "#PodatnikMiejscowosc" reads Miejscowosc. "#P_" fields
                // whose caption starts with a letter, such as the group item "E.1", read "P_E1"
                // from the whole content. Numbered positions, captioned "34. ...", get "" and keep
                // their value.
                string wartosc = nazwa == "#PodatnikImie" ? Utils.GetXMLTag(odbiorca, "ImiePierwsze", true)
                    : nazwa.StartsWith("#Podatnik") ? Utils.GetXMLTag(odbiorca, nazwa.Substring(9), true)
                    : nazwa.StartsWith("#P_") && char.IsLetter(pole.Caption[0]) ? Utils.GetXMLTag(content, "P_" + pole.Caption.Replace(".", ""), true) : "";
                if (wartosc.Length > 0)
                {
                    pole.Value = wartosc;
                }
            }
        }

        /// <summary>
        /// Writes elements in a fixed order: header, payer, payee, detailed positions, then
        /// Pouczenie. The variant properties set the namespaces, codes, prefixes and position
        /// numbers.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            xml.Open("tns:Deklaracja", "xmlns:tns", XmlNamespace, "xmlns", EtdNamespace);
            xml.Open("tns:Naglowek");
            // The form code, kodPodatku and rodzajZobowiazania are the same in every variant; only
            // kodSystemowy and wersjaSchemy come from overrides.
            xml.Add("tns:KodFormularza", "IFT-1/IFT-1R", "kodSystemowy", KodSystemowy, "kodPodatku", "PIT", "rodzajZobowiazania", "Z", "wersjaSchemy", WersjaSchemy);
            xml.Add("tns:WariantFormularza", WariantFormularza, false);
            xml.Add("tns:CelZlozenia", this["#CelZlozenia"].AsInt, "poz", "P_7");
            xml.Add("tns:OkresOd", this["#DataOd"].AsDateTime, "poz", "P_4");
            xml.Add("tns:OkresDo", this["#DataDo"].AsDateTime, "poz", "P_5");
            xml.Add("tns:KodUrzedu", this["#KodUrzedu"].AsString, false);
            xml.Close("tns:Naglowek");

            xml.Open("tns:Podmiot1", "rola", "Płatnik/Podmiot Wypłacający");
            // The company setting alone picks OsobaNiefizyczna even when #P_8 is unticked. The
            // payer is written as OsobaFizyczna, with names and birth date, only when both are
            // false.
            if (Galnevex.Library.Settings.ReadBool("DaneFirmy", "OsobowoscPrawna", false) || this["#P_8"].AsBoolean)
            {
                xml.Open("tns:OsobaNiefizyczna");
                xml.Add("tns:NIP", this["#NIP"].AsString, false);
                xml.Add("tns:PelnaNazwa", this["#PelnaNazwa"].AsString, false);
                xml.Close("tns:OsobaNiefizyczna");
            }
            else
            {
                xml.Open("tns:OsobaFizyczna");
                // Unlike in the OsobaNiefizyczna branch, these children carry no "tns:" prefix in
                // any variant.
                xml.Add("NIP", this["#NIP"].AsString, false);
                xml.Add("ImiePierwsze", this["#ImiePierwsze"].AsString, false);
                xml.Add("Nazwisko", this["#Nazwisko"].AsString, false);
                xml.Add("DataUrodzenia", this["#DataUrodzenia"].AsDateTime, false);
                xml.Close("tns:OsobaFizyczna");
            }
            xml.Open("tns:AdresZamieszkaniaSiedziby", "rodzajAdresu", "RAD");
            // The payer's address is always written as a Polish AdresPol built from the payer's
            // own fields.
            DodajAdresPolski(xml, "", false);
            xml.Close("tns:AdresZamieszkaniaSiedziby");
            xml.Close("tns:Podmiot1");

            xml.Open("tns:Podmiot2", "rola", "Odbiorca Należności");
            // The payee is always written under OsobaFizZagr, using the fields that
            // UzupelnijPracownika or the user filled.
            xml.Open("tns:OsobaFizZagr");
            xml.Add("tns:ImiePierwsze", this["#PodatnikImie"].AsString, false);
            xml.Add("tns:Nazwisko", this["#PodatnikNazwisko"].AsString, false);
            xml.Add("tns:DataUrodzenia", this["#PodatnikDataUrodzenia"].AsDateTime, false);
            xml.Add("tns:MiejsceUrodzenia", this["#PodatnikMiejsceUrodzenia"].AsString, false);
            xml.Add("tns:ImieOjca", this["#PodatnikImieOjca"].AsString, false);
            xml.Add("tns:ImieMatki", this["#PodatnikImieMatki"].AsString, false);
            // Variants 17 and up number these three positions one higher: NrId is P_26 there and
            // P_25 in variants 15 and 16, through to KodKrajuWydania at P_28A against P_27A.
            xml.Add("tns:NrId", this["#NrId"].AsString, "poz", WariantFormularza >= 17 ? "P_26" : "P_25");
            xml.Add("tns:RodzajNrId", this["#RodzajNrId"].AsInt, "poz", WariantFormularza >= 17 ? "P_27" : "P_26");
            xml.Add("tns:KodKrajuWydania", this["#KodKrajuWydania"].AsString, "poz", WariantFormularza >= 17 ? "P_28A" : "P_27A");
            xml.Close("tns:OsobaFizZagr");
            xml.Open("tns:AdresZamieszkania", "rodzajAdresu", "RAD");
            // The payee's address is written flat, with no AdresPol wrapper, and carries "tns:"
            // only from variant 17.
            xml.Add(AdresPrefix() + "KodKraju", this["#PodatnikKodKraju"].AsString, false);
            xml.Add(AdresPrefix() + "KodPocztowy", this["#PodatnikKodPocztowy"].AsString, false);
            xml.Add(AdresPrefix() + "Miejscowosc", this["#PodatnikMiejscowosc"].AsString, false);
            xml.Add(AdresPrefix() + "Ulica", this["#PodatnikUlica"].AsString, false);
            xml.Add(AdresPrefix() + "NrDomu", this["#PodatnikNrDomu"].AsString, false);
            xml.Add(AdresPrefix() + "NrLokalu", this["#PodatnikNrLokalu"].AsString, false);
            xml.Close("tns:AdresZamieszkania");
            xml.Close("tns:Podmiot2");

            xml.Open("tns:PozycjeSzczegolowe");
            // Variants 15 and 16 share the flat position list; 17 and 18 use the grouped one.
            if (WariantFormularza <= 16)
            {
                DodajPozycjeWariant15_16(xml);
            }
            else
            {
                DodajPozycjeWariant17_18(xml);
            }
            xml.Close("tns:PozycjeSzczegolowe");

            xml.Add("tns:Pouczenie", "1", false);
            xml.Close("tns:Deklaracja");
        }

        /// <summary>
        /// Writes an AdresPol with the fixed country "PL", reading fields named prefixPola plus
        /// "#Wojewodztwo" and so on. BuildXML passes "", so the payer's fields are read.
        /// </summary>
        private void DodajAdresPolski(XMLBuilder xml, string prefixPola, bool podatnik)
        {
            var prefix = AdresPrefix();
            xml.Open(prefix + "AdresPol");
            xml.Add(prefix + "KodKraju", "PL", false);
            xml.Add(prefix + "Wojewodztwo", this[prefixPola + "#Wojewodztwo"].AsString, false);
            xml.Add(prefix + "Powiat", this[prefixPola + "#Powiat"].AsString, false);
            xml.Add(prefix + "Gmina", this[prefixPola + "#Gmina"].AsString, false);
            xml.Add(prefix + "Ulica", this[prefixPola + "#Ulica"].AsString, false);
            xml.Add(prefix + "NrDomu", this[prefixPola + "#NrDomu"].AsString, false);
            xml.Add(prefix + "NrLokalu", this[prefixPola + "#NrLokalu"].AsString, false);
            xml.Add(prefix + "Miejscowosc", this[prefixPola + "#Miejscowosc"].AsString, false);
            xml.Add(prefix + "KodPocztowy", this[prefixPola + "#KodPocztowy"].AsString, false);
            xml.Close(prefix + "AdresPol");
        }

        /// <summary>
        /// Both address writers call this, so variants 15 and 16 get unprefixed address elements
        /// and 17 up get "tns:".
        /// </summary>
        private string AdresPrefix()
        {
            return WariantFormularza >= 17 ? "tns:" : "";
        }

        /// <summary>
        /// Writes 34 to 69 as tns:P_&lt;n&gt;. After them, variant 16 nests 70 to 73 in P_D as
        /// P_D70 to P_D73 and adds P_75, while variant 15 writes 70 to 77 directly. DodajPole skips
        /// null fields.
        /// </summary>
        private void DodajPozycjeWariant15_16(XMLBuilder xml)
        {
            for (int i = 34; i <= 69; i++)
            {
                DodajPole(xml, i);
            }

            if (WariantFormularza == 16)
            {
                xml.Open("tns:P_D");
                DodajPole(xml, 70, "tns:P_D70");
                DodajPole(xml, 71, "tns:P_D71");
                DodajPole(xml, 72, "tns:P_D72");
                DodajPole(xml, 73, "tns:P_D73");
                xml.Close("tns:P_D");
                DodajPole(xml, 75, "tns:P_75");
            }
            else
            {
                for (int i = 70; i <= 77; i++)
                {
                    DodajPole(xml, i);
                }
            }
        }

        /// <summary>
        /// Elements come out in call order, so each group follows the positions just before it, and
        /// moving a call moves its element. Groups N and P follow four positions, the others three.
        /// Positions 34, 73 and 75 to 77 are not written here.
        /// </summary>
        private void DodajPozycjeWariant17_18(XMLBuilder xml)
        {
            DodajPole(xml, 10);
            DodajPole(xml, 35);
            DodajPole(xml, 36);
            DodajPole(xml, 37);
            DodajGrupe(xml, "P_E", 100001, 4);

            DodajPole(xml, 38);
            DodajPole(xml, 39);
            DodajPole(xml, 40);
            DodajGrupe(xml, "P_F", 300001, 4);

            DodajPole(xml, 41);
            DodajPole(xml, 42);
            DodajPole(xml, 43);
            DodajGrupe(xml, "P_G", 500001, 4);

            DodajPole(xml, 44);
            DodajPole(xml, 45);
            DodajPole(xml, 46);
            DodajGrupe(xml, "P_H", 700001, 4);

            DodajPole(xml, 47);
            DodajPole(xml, 48);
            DodajPole(xml, 49);
            DodajGrupe(xml, "P_I", 900001, 4);

            DodajPole(xml, 50);
            DodajPole(xml, 51);
            DodajPole(xml, 52);
            DodajGrupe(xml, "P_J", 1100001, 4);

            DodajPole(xml, 53);
            DodajPole(xml, 54);
            DodajPole(xml, 55);
            DodajGrupe(xml, "P_K", 1300001, 4);

            DodajPole(xml, 56);
            DodajPole(xml, 57);
            DodajPole(xml, 58);
            DodajGrupe(xml, "P_L", 1500001, 4);

            DodajPole(xml, 59);
            DodajPole(xml, 60);
            DodajPole(xml, 61);
            DodajGrupe(xml, "P_M", 1700001, 4);

            DodajPole(xml, 62);
            DodajPole(xml, 63);
            DodajPole(xml, 64);
            DodajPole(xml, 65);
            DodajGrupe(xml, "P_N", 1900001, 5);

            DodajPole(xml, 66);
            DodajPole(xml, 67);
            DodajPole(xml, 68);
            DodajGrupe(xml, "P_O", 2100001, 4);

            DodajPole(xml, 69);
            DodajPole(xml, 70);
            DodajPole(xml, 71);
            DodajPole(xml, 72);
            DodajGrupe(xml, "P_P", 2300001, 5);

            DodajPole(xml, 74);
            DodajPole(xml, 80);
            DodajPole(xml, 81);
        }

        /// <summary>
        /// A group is written only when at least one item exists and is non-zero; then every
        /// non-null item is written, zeros included. For P_N at 1900001 with 5 items, #P_1900001 to
        /// #P_1900005 are checked, and if #P_1900002 holds 1200 the group opens as tns:P_N with
        /// typ="G".
        /// </summary>
        private void DodajGrupe(XMLBuilder xml, string nazwa, int poczatek, int ilosc)
        {
            bool wypelniona = false;
            for (int i = 0; i < ilosc; i++)
            {
                var nazwaPola = string.Format("#P_{0}", poczatek + i);
                // FieldExist is checked first so a count larger than the one Create used never
                // looks up a missing field.
                if (Editor.FieldExist(nazwaPola) && !this[nazwaPola].IsNull && Utils.ToDecimal(this[nazwaPola].Value) != 0)
                {
                    wypelniona = true;
                    break;
                }
            }

            if (!wypelniona)
            {
                return;
            }

            xml.Open("tns:" + nazwa, "typ", "G");
            for (int i = 0; i < ilosc; i++)
            {
                // Tags are 1-based: poczatek + i becomes item i + 1, so #P_1900002 is written as
                // tns:P_N2. This matches the "N.2" caption that BindingXML reads back.
                DodajPole(xml, poczatek + i, string.Format("tns:{0}{1}", nazwa, i + 1));
            }
            xml.Close("tns:" + nazwa);
        }

        /// <summary>
        /// Missing or null fields are skipped. An empty tag means tns:P_&lt;numer&gt;, so 38 is
        /// written as tns:P_38.
        /// </summary>
        private void DodajPole(XMLBuilder xml, int numer, string tag = "")
        {
            var nazwaPola = string.Format("#P_{0}", numer);
            if (!Editor.FieldExist(nazwaPola) || this[nazwaPola].IsNull)
            {
                return;
            }
            // Dates and amounts are written typed: the fields' text has the time of day and the culture's decimal comma.
            EditorField pole = this[nazwaPola];
            xml.Add(tag == "" ? string.Format("tns:P_{0}", numer) : tag, pole.EditorFieldType == EditorFieldType.Date ? pole.AsDateTime : pole.EditorFieldType == EditorFieldType.Real ? pole.AsDecimal : pole.Value, false);
        }

        private void DodajPozycjeGrupy(int poczatek, int ilosc, string grupa)
        {
            for (int i = 0; i < ilosc; i++)
            {
                AddDataField(string.Format("{0}.{1}", grupa, i + 1), string.Format("#P_{0}", poczatek + i), EditorFieldType.Real);
            }
        }

        /// <summary>
        /// Copies the chosen employee's PRACOWNIK row into the payee fields. Residence-address
        /// columns are tried before the general ones.
        /// </summary>
        private void UzupelnijPracownika(long idPracownik)
        {
            if (idPracownik == 0)
            {
                return;
            }

            var row = DataBase.TopSelect("*", "PRACOWNIK", string.Format("ID_PRACOWNIK = {0}", idPracownik), "", "");
            this["#PodatnikNazwisko"].Value = Pole(row, "NAZWISKO");
            this["#PodatnikImie"].Value = Pole(row, "IMIE");
            this["#PodatnikDataUrodzenia"].Value = Pole(row, "DATA_URODZENIA");
            this["#PodatnikImieOjca"].Value = Pole(row, "IMIE_OJCA");
            this["#PodatnikImieMatki"].Value = Pole(row, "IMIE_MATKI");
            // The identity number falls back from NUMER_DOKUMENTU to PESEL to NIP, while its kind
            // is set to 3 whichever one was found.
            this["#NrId"].Value = NajpierwNiepuste(Pole(row, "NUMER_DOKUMENTU"), Pole(row, "PESEL"), Pole(row, "NIP"));
            this["#RodzajNrId"].Value = 3;
            this["#KodKrajuWydania"].Value = "PL";
            this["#PodatnikKodKraju"].Value = "PL";
            // Ulica and NrDomu both receive the same whole address text.
            this["#PodatnikUlica"].Value = NajpierwNiepuste(Pole(row, "ZAMIESZKANIE_ADRES"), Pole(row, "ADRES"));
            this["#PodatnikNrDomu"].Value = NajpierwNiepuste(Pole(row, "ZAMIESZKANIE_ADRES"), Pole(row, "ADRES"));
            this["#PodatnikMiejscowosc"].Value = NajpierwNiepuste(Pole(row, "ZAMIESZKANIE_MIEJSCOWOSC"), Pole(row, "MIEJSCOWOSC"));
            this["#PodatnikKodPocztowy"].Value = NajpierwNiepuste(Pole(row, "ZAMIESZKANIE_KOD_POCZTOWY"), Pole(row, "KOD_POCZTOWY"));
        }

        private void UzupelnijKwoty()
        {
            // Amounts are recomputed only when an employee and a non-zero year are set; otherwise
            // the earlier amounts stay.
            if (!Editor.FieldExist("ID_PRACOWNIK") || this["ID_PRACOWNIK"].AsLong == 0 || this["#Rok"].AsInt == 0)
            {
                return;
            }

            // PRZYCHOD adds BRUTTO, SWIADCZENIE_PODLEGAJACE_PDOF and PPK_PRACODAWCA per row, so
            // rows of 5000+200+150 and 5000+0+150 give 10500. A row where any of the three is NULL
            // adds nothing, because its row total is NULL and SUM skips NULLs.
            var kwotyRow = DataBase.TopSelect(
                "SUM(W.BRUTTO + W.SWIADCZENIE_PODLEGAJACE_PDOF + W.PPK_PRACODAWCA) AS PRZYCHOD, SUM(W.POBRANA_ZALICZKA) AS PODATEK",
                "WYPLATA W",
                string.Format("W.ID_PRACOWNIK = {0} AND W.ROK = {1}", this["ID_PRACOWNIK"].AsLong, this["#Rok"].AsInt),
                "",
                "");
            var przychod = Utils.ToDecimal(kwotyRow["PRZYCHOD"]);
            var podatek = Utils.ToDecimal(kwotyRow["PODATEK"]);
            // Income and tax each go to two positions and into group N: #P_1900002 is N.2, and
            // #P_1900003 and #P_1900004 are N.3 and N.4. No other position is touched.
            this["#P_62"].Value = przychod;
            this["#P_63"].Value = przychod;
            this["#P_64"].Value = podatek;
            this["#P_65"].Value = podatek;
            this["#P_1900002"].Value = przychod;
            this["#P_1900003"].Value = podatek;
            this["#P_1900004"].Value = podatek;
        }

        /// <summary>
        /// Returns DBNull when the row lacks the column, so a missing column such as
        /// ZAMIESZKANIE_ADRES falls back instead of making the DataRow indexer throw.
        /// </summary>
        private object Pole(DataRow row, string columnName)
        {
            return row.Table.Columns.Contains(columnName) ? row[columnName] : DBNull.Value;
        }

        /// <summary>
        /// Returns the first argument that is not null, not DBNull and not blank after
        /// ToString().Trim(), unchanged and untrimmed; if there is none, it returns DBNull. For
        /// example, ("  ", a, b) returns a.
        /// </summary>
        private object NajpierwNiepuste(params object[] wartosci)
        {
            foreach (var wartosc in wartosci)
            {
                if (wartosc != null && wartosc != DBNull.Value && wartosc.ToString().Trim().Length > 0)
                {
                    return wartosc;
                }
            }
            return DBNull.Value;
        }
    }
}
