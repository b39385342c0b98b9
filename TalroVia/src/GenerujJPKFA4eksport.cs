/*
 * Defines a grid of invoice lines and a form editor for the JPK_FA (4) sales file, which holds
 * taxpayer header fields plus an invoice grid and an invoice-line grid. The editor constructor
 * builds the line grid first and passes it to the invoice grid. Create lays out the sections and
 * hands both grids the stored XML string. SetDefault fills company data from settings and can
 * import a document through the invoice grid. After any line insert, update or delete,
 * PodsumujEwidencje rebuilds the period, counts and totals and pushes them into the grid footers,
 * and BuildXML then writes header, subject, invoices and lines with their control blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galnevex.Library;

namespace TalroVia
{
    /// <summary>
    /// Klasa prezentujaca "wiersze faktury VAT"
    /// </summary>
    public class BrowserJPKFA4Wiersze : ListaFormularza
    {
        /// <summary>
        /// The editor passed here must be a JPK_FA_4, because both after-change hooks cast Edytor
        /// to that type to recompute the form totals.
        /// </summary>
        public BrowserJPKFA4Wiersze(EdytorFormularzy edytor) : base(edytor) {}
       /// <summary>
       /// Tworzenie widoku "wiersze faktury"
       /// </summary>
        protected override void Create()
        {
            // The grid shows rows of the FakturaWiersz table; each AddColumn pairs a long caption
            // with the column name and, where given, a column type.
            TableName = "FakturaWiersz";
            AddColumn("P_2B: Kolejny numer faktury, nadany w ramach jednej lub więcej serii, który w sposób jednoznaczny indentyfikuje fakturę", "P_2B"); 
            AddColumn("P_7: Nazwa (rodzaj) towaru lub usługi. Pole opcjonalne wyłącznie dla przypadku określonego w art 106j ust. 3 pkt 2 ustawy (faktura korekta)", "P_7", GridColumnType.Text);
            AddColumn("P_8A: Miara dostarczonych towarów lub zakres wykonanych usług. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 3 ustawy", "P_8A");
            AddColumn("P_8B: Ilość (liczba) dostarczonych towarów lub zakres wykonanych usług. Pole opcjonalne dla przypadku określonego w art. 106e ust. 5 pkt 3 ustawy", "P_8B", GridColumnType.Decimal);
            AddColumn("P_9A: Cena jednostkowa towaru lub usługi bez kwoty podatku (cena jednostkowa netto). Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 5 pkt 3 ustawy", "P_9A", GridColumnType.Decimal);
            AddColumn("P_9B: Cena wraz z kwotą podatku (cena jednostkowa brutto), w przypadku zastosowania art. 106e ust. 7 i 8 ustawy", "P_9B", GridColumnType.Decimal);
            AddColumn("P_10: Kwoty wszelkich opustów lub obniżek cen, w tym w formie rabatu z tytułu wcześniejszej zapłaty, o ile nie zostały one uwzględnione w cenie jednostkowej netto. Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 5 pkt 1 ustawy", "P_10", GridColumnType.Decimal);
            AddColumn("P_11: Wartość dostarczonych towarów lub wykonanych usług, objętych transakcją, bez kwoty podatku (wartość sprzedaży netto). Pole opcjonalne dla przypadków określonych w art. 106e ust. 2 i 3 oraz ust. 5 pkt 3 ustawy", "P_11", GridColumnType.Decimal);
            AddColumn("P_11A: Wartość sprzedaży brutto, w przypadku zastosowania art. 106e ust. 7 i 8 ustawy", "P_11A", GridColumnType.Decimal);
            AddColumn("P_12: Stawka podatku. Pole opcjonalne dla przypadków określonych w art. 106e ust. 2, 3, 4 pkt 3 i ust. 5 pkt 3 ustawy", "P_12");
            AddColumn("P_12_XII: Stawka podatku od wartości dodanej w przypadku procedur szczególnych, o których mowa w dziale XII w rozdziałach 6a, 7 i 9 ustawy VAT", "P_12_XII", GridColumnType.Decimal);
            // Only these eight columns start visible; P_11A, P_12 and P_12_XII exist in the grid
            // but stay hidden until the user shows them.
            SetDefaultVisible("P_2B, P_7, P_8A, P_8B, P_9A, P_9B, P_10, P_11");
            // This is the grid's only footer sum, so it becomes GridSums[0], whose caption and
            // value PrzeliczDeklaracje later overwrites with the form's own count and total.
            AddSum("Wartość wierszy faktur", "P_11", "zł");
            base.Create();
        }
        /// <summary>
        /// Totals are recomputed from the grid's DataTable as it stands right after the change, and
        /// only then is the list reopened.
        /// </summary>
        public override void AfterInsertUpdate()
        {
            (Edytor as JPK_FA_4).PodsumujEwidencje();
            Open();
        }
        public override void AfterDelete()
        {
            (Edytor as JPK_FA_4).PodsumujEwidencje();
            Open();
        }

    }
   
    /// <summary>
    /// Edytor formularza JPK_FA (4)
    /// </summary>
	public class JPK_FA_4 : EdytorFormularzy
    {
        /// <summary>
        /// Both grids are owned by this editor; PodsumujEwidencje and BuildXML read their DataTable
        /// rows directly.
        /// </summary>
        private BrowserJPKFA4Faktury faktury;
        private BrowserJPKFA4Wiersze wiersze;
        
        #region Konstruktor
        /// <summary>
        /// Konstruktor edytora JPK - ustawienie parametrów
        /// </summary>
        /// <param name="editor">Edytor formularza JPK</param>
		public JPK_FA_4(Editor editor) : base(editor)
        {
            // The line grid must exist before the invoice grid, because the invoice grid's
            // constructor receives it.
            wiersze = new BrowserJPKFA4Wiersze(this); // tworzenie obiektu-wiersze
            faktury = new BrowserJPKFA4Faktury(this,wiersze); // tworzenie obiektu-faktury
        }
        #endregion

        #region Metody edytora
        /// <summary>
        /// Zbiór sekcji formularza JPK FA
        /// </summary>
		public override void Create()
        {
            // Section and field order here is the order the form displays; fields named with a
            // leading '#' are later read and written through this["#..."].
            AddSection("JPK_FA");
            // Sekcja - miejsce i cel skladania
            AddSeparator("MIEJSCE I CEL SKŁADANIA JPK");
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true);
            AddDataField("Data początkowa", "#DataOd",EditorFieldType.Date, true);
            AddDataField("Data końcowa", "#DataDo", EditorFieldType.Date, true);
            AddDataField("Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA") ;
            // Sekcja - dane identyfikacyjne podatnika
            AddSeparator("DANE IDENTYFIKACYJNE PODATNIKA");
            AddDataField("NIP", "#NIP", EditorFieldType.NIP, true);
            AddDataField("Pełna nazwa", "#PelnaNazwa", EditorFieldType.Text, true, 240);
            AddDataField("Województwo","#Wojewodztwo",EditorFieldType.Text, true,36);
            AddDataField("Powiat", "#Powiat", EditorFieldType.Text, true, 36);
            AddDataField("Gmina","#Gmina", EditorFieldType.Text, true, 36);
            AddDataField("Nazwa ulicy","#Ulica",EditorFieldType.Text, false,65);
            AddDataField("Numer budynku","#NrDomu",EditorFieldType.Text, true,9);
            AddDataField("Numer lokalu","#NrLokalu",EditorFieldType.Text, false,10);
            AddDataField("Nazwa miejscowości","#Miejscowosc",EditorFieldType.Text, true,56);
            AddDataField("Kod pocztowy","#KodPocztowy",EditorFieldType.Text, true,8);
            // Sekcja - Ewidencja sprzedaży
            AddSection("Faktury", faktury);
            AddSection("Wiersze", wiersze);
            // Podsumowanie ewidencji sprzedaży
            AddSection("Podsumowanie");
            // These summary fields are filled by PodsumujEwidencje rather than typed, and BuildXML
            // copies them into the control blocks.
            AddDataField("Liczba faktur", "#LiczbaFaktur", EditorFieldType.Integer);
            AddDataField("Łączna wartość faktur", "#WartoscFaktur", EditorFieldType.Currency);
            AddDataField("Liczba wierszy faktur", "#LiczbaWierszyFaktur", EditorFieldType.Integer);
            AddDataField("Łączna wartość wierszy faktur", "#WartoscWierszyFaktur", EditorFieldType.Currency);
            // Both grids receive the same stored XML string, after every section has been added.
            faktury.XML = this["XML"].AsString;
            wiersze.XML = this["XML"].AsString;

        }
        /// <summary>
        /// Metoda triggerowa ustawiająca domyślne dane w formularzu
        /// </summary>
        public override void SetDefault()
        {
            // Ustawienie domyślnych danych na fromularzu
            TalroVia.Classes.FormularzeElektroniczne.ParserAdres daneAdresu = new TalroVia.Classes.FormularzeElektroniczne.ParserAdres(Settings.ReadString("DaneFirmy", "Adres", ""));
            // The purpose-of-filing field defaults to 1 on every new form.
            this["#CelZlozenia"].Value = 1;
            this["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            this["#KodKraju"].Value = "PL";
            this["#Wojewodztwo"].Value = Settings.ReadString("DaneFirmy", "Wojewodztwo", "");
            this["#Powiat"].Value = Settings.ReadString("DaneFirmy", "Powiat", "");
            this["#Gmina"].Value = Settings.ReadString("DaneFirmy", "Gmina", "");
            this["#Ulica"].Value = daneAdresu.Ulica;
            this["#NrDomu"].Value = daneAdresu.Budynek;
            this["#NrLokalu"].Value = daneAdresu.Lokal;
            this["#Miejscowosc"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            this["#KodPocztowy"].Value = Settings.ReadString("DaneFirmy", "Kod", "");
            this["#Poczta"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            #region Ewentualny import z parametrów
            // A non-empty Parametry means a document was handed in for import; it is cleared right
            // after so a later SetDefault does not import it a second time.
            if (Parametry != "")
            {
                faktury.DodajDokument(Parametry);
                Parametry = "";
            }
            #endregion
        }
        /// <summary>
        /// Metoda wyliczająca sumy pozycji ewidencji sprzedaży
        /// </summary>
        public void PodsumujEwidencje()
        {
            IDictionary<string, decimal> sumy;
            // The bounds start reversed, with the minimum far in the future and the maximum far in
            // the past, so the first invoice replaces both; invoices dated the 5th and the 20th of
            // a month leave the minimum at the 5th and the maximum at the 20th.
            DateTime data_min = new DateTime(2100, 12, 31);
            DateTime data_max = new DateTime(1900, 12, 31);
            foreach (DataRow row in faktury.DataTable.Rows)
            {
                // P_1 is the invoice date column, the same one BuildXML writes as tns:P_1.
                DateTime data = Utils.ToDateTime(row["P_1"]);
                if(Utils.ToDateTime(data) < data_min)
                    data_min = Utils.ToDateTime(data);
                if (Utils.ToDateTime(data) > data_max)
                    data_max = Utils.ToDateTime(data);
            }
            // The period fields are taken from the invoice dates themselves rather than typed in.
            // They are rewritten on every recalculation that finds invoices, after any insert, update or delete.
            if (faktury.DataTable.Rows.Count > 0)
            {
                this["#DataOd"].Value = data_min;
                this["#DataDo"].Value = data_max;
            }
            // The invoice total sums P_15 across all invoice rows, while the line total below sums
            // P_11; both counts are plain row counts.
            sumy = DataFunctions.Sums(faktury.DataTable, "P_15");
            this["#WartoscFaktur"].Value = Utils.ToDecimal(sumy["P_15"]);
            this["#LiczbaFaktur"].Value = faktury.DataTable.Rows.Count;
            sumy = DataFunctions.Sums(wiersze.DataTable, "P_11");
            this["#WartoscWierszyFaktur"].Value = Utils.ToDecimal(sumy["P_11"]);
            this["#LiczbaWierszyFaktur"].Value = wiersze.DataTable.Rows.Count;
            // The grid footers are refreshed only after all four summary fields hold their new
            // values, because PrzeliczDeklaracje reads them back from the form.
            PrzeliczDeklaracje();

        }
        /// <summary>
        /// Metoda aktualizuje podsumowania list faktur i wierszy
        /// </summary>
        private void PrzeliczDeklaracje()
        {
            // Each footer caption embeds the current count, so a footer shows both the value and
            // how many rows it covers.
            faktury.GridSums[0].Caption = "Wartość faktur (" + this["#LiczbaFaktur"].AsString + " faktur)";
            faktury.GridSums[0].Value = this["#WartoscFaktur"].AsDecimal;
            wiersze.GridSums[0].Caption = "Wartość wierszy faktur (" + this["#LiczbaWierszyFaktur"].AsString + " faktur)";
            wiersze.GridSums[0].Value = this["#WartoscWierszyFaktur"].AsDecimal;
        }
        /// <summary>
        /// Metoda uruchamiana po zmianie wartości w polu
        /// </summary>
        /// <param name="editorField">Zmienione pole</param>
        public override void ValueChanged(EditorField editorField)
        {
            // Changing either period date reopens both grids and returns early, skipping the
            // footer refresh; any other field change refreshes the footers only.
            if (editorField.ColumnName == "#DataOd" || editorField.ColumnName == "#DataDo")
            {
                faktury.Open();
                wiersze.Open();
                return;
            }
            PrzeliczDeklaracje();
        }
        /// <summary>
        /// Metoda generująca plik XML
        /// </summary>
        /// <param name="xml">Obiekt XML</param>
        public override void BuildXML(XMLBuilder xml)
        {
            // Elements are written in a fixed order of header, subject, invoices with their
            // control block, then lines with theirs; every Open must be matched by a Close with
            // the same name.
            xml.Open("tns:JPK", "xmlns", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/", "xmlns:tns", "http://jpk.mf.gov.pl/wzor/2022/02/17/02171/");
            #region Nagłówek
            xml.Open("tns:Naglowek");
            // Form code, schema code and schema version are fixed constants passed as attribute
            // name and value pairs.
            xml.Add("tns:KodFormularza", "JPK_FA", "kodSystemowy", "JPK_FA (4)", "wersjaSchemy", "1-0");
            xml.Add("tns:WariantFormularza", 4);
            xml.Add("tns:CelZlozenia", this["#CelZlozenia"].AsString);
            xml.Add("tns:DataWytworzeniaJPK", Utils.ToDateTimeJPKString());
            xml.Add("tns:DataOd", Utils.ToDateString(this["#DataOd"].AsDateTime));
            xml.Add("tns:DataDo", Utils.ToDateString(this["#DataDo"].AsDateTime));
            xml.Add("tns:KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Close("tns:Naglowek");
            #endregion
            #region Podmiot
            xml.Open("tns:Podmiot1");
            xml.Open("tns:IdentyfikatorPodmiotu");
            xml.Add("tns:NIP", this["#NIP"].AsString);
            xml.Add("tns:EUPLVATID", this["#EUPLVATID"].AsString);
            xml.Add("tns:IMPLVATID", this["#IMPLVATID"].AsString);
            xml.Add("tns:PelnaNazwa", this["#PelnaNazwa"].AsString);
            xml.Close("tns:IdentyfikatorPodmiotu");
            xml.Open("tns:AdresPodmiotu");
            // Address children are written without the tns prefix, and the country is always the
            // constant PL rather than a form field.
            xml.Add("KodKraju", "PL");
            xml.Add("Wojewodztwo", this["#Wojewodztwo"].AsString);
            xml.Add("Powiat", this["#Powiat"].AsString);
            xml.Add("Gmina", this["#Gmina"].AsString);
            xml.Add("Ulica", this["#Ulica"].AsString);
            xml.Add("NrDomu", this["#NrDomu"].AsString);
            xml.Add("NrLokalu", this["#NrLokalu"].AsString);
            xml.Add("Miejscowosc", this["#Miejscowosc"].AsString);
            xml.Add("KodPocztowy", this["#KodPocztowy"].AsString);
            xml.Close("tns:AdresPodmiotu");
            xml.Close("tns:Podmiot1");
            #endregion
            #region Faktury
            foreach (DataRow row in faktury.DataTable.Rows)
            {
                xml.Open("tns:Faktura");
                xml.Add("tns:KodWaluty", row["KodWaluty"]);
                xml.Add("tns:P_1", Utils.ToDateString(row["P_1"]));
                xml.Add("tns:P_2A", row["P_2A"]);
                xml.Add("tns:P_3A", row["P_3A"]);
                xml.Add("tns:P_3B", row["P_3B"]);
                xml.Add("tns:P_3C", row["P_3C"]);
                xml.Add("tns:P_3D", row["P_3D"]);
                xml.Add("tns:P_4A", row["P_4A"]);
                xml.Add("tns:P_4B", row["P_4B"]);
                xml.Add("tns:P_5A", row["P_5A"]);
                xml.Add("tns:P_5B", row["P_5B"]);
                xml.Add("tns:P_6", Utils.ToDateString(row["P_6"]));
                xml.Add("tns:P_13_1", Utils.ToDoubleStringDot(row["P_13_1"], 2));
                xml.Add("tns:P_14_1", Utils.ToDoubleStringDot(row["P_14_1"], 2));
                xml.Add("tns:P_14_1W", Utils.ToDoubleStringDot(row["P_14_1W"], 2));
                xml.Add("tns:P_13_2", Utils.ToDoubleStringDot(row["P_13_2"], 2));
                xml.Add("tns:P_14_2", Utils.ToDoubleStringDot(row["P_14_2"], 2));
                xml.Add("tns:P_14_2W", Utils.ToDoubleStringDot(row["P_14_2W"], 2));
                xml.Add("tns:P_13_3", Utils.ToDoubleStringDot(row["P_13_3"], 2));
                xml.Add("tns:P_14_3", Utils.ToDoubleStringDot(row["P_14_3"], 2));
                xml.Add("tns:P_14_3W", Utils.ToDoubleStringDot(row["P_14_3W"], 2));
                xml.Add("tns:P_13_4", Utils.ToDoubleStringDot(row["P_13_4"], 2));
                xml.Add("tns:P_14_4", Utils.ToDoubleStringDot(row["P_14_4"], 2));
                xml.Add("tns:P_14_4W", Utils.ToDoubleStringDot(row["P_14_4W"], 2));
                xml.Add("tns:P_13_5", Utils.ToDoubleStringDot(row["P_13_5"], 2));
                xml.Add("tns:P_14_5", Utils.ToDoubleStringDot(row["P_14_5"], 2));
                xml.Add("tns:P_13_6", Utils.ToDoubleStringDot(row["P_13_6"], 2));
                xml.Add("tns:P_13_7", Utils.ToDoubleStringDot(row["P_13_7"], 2));
                xml.Add("tns:P_15", Utils.ToDoubleStringDot(row["P_15"], 2));
                // Flag columns are converted with ToBoolString, and the same columns decide below
                // which detail groups are written.
                xml.Add("tns:P_16", Utils.ToBoolString(row["P_16"]));
                xml.Add("tns:P_17", Utils.ToBoolString(row["P_17"]));
                xml.Add("tns:P_18", Utils.ToBoolString(row["P_18"]));
                xml.Add("tns:P_18A", Utils.ToBoolString(row["P_18A"]));
                xml.Add("tns:P_19", Utils.ToBoolString(row["P_19"]));
                // The P_19, P_20, P_21 and P_22 groups each write their detail elements only when
                // their own flag is true, so a false flag leaves just the flag element.
                if (Utils.ToBool(row["P_19"]))
                {
                    xml.Add("tns:P_19A", row["P_19A"]);
                    xml.Add("tns:P_19B", row["P_19B"]);
                    xml.Add("tns:P_19C", row["P_19C"]);
                }
                xml.Add("tns:P_20", Utils.ToBoolString(row["P_20"]));
                if (Utils.ToBool(row["P_20"]))
                {
                    xml.Add("tns:P_20A", row["P_20A"]);
                    xml.Add("tns:P_20B", row["P_20B"]);
                }
                xml.Add("tns:P_21", Utils.ToBoolString(row["P_21"]));
                if (Utils.ToBool(row["P_21"]))
                {
                    xml.Add("tns:P_21A", row["P_21A"]);
                    xml.Add("tns:P_21B", row["P_21B"]);
                    xml.Add("tns:P_21C", row["P_21C"]);
                }
                xml.Add("tns:P_22", Utils.ToBoolString(row["P_22"]));
                if (Utils.ToBool(row["P_22"]))
                {
                    xml.Add("tns:P_22A", Utils.ToDateString(row["P_22A"]));
                    xml.Add("tns:P_22B", row["P_22B"]);
                    xml.Add("tns:P_22C", row["P_22C"]);
                }
                xml.Add("tns:P_23", Utils.ToBoolString(row["P_23"]));
                xml.Add("tns:P_106E_2", Utils.ToBoolString(row["P_106E_2"]));
                xml.Add("tns:P_106E_3", Utils.ToBoolString(row["P_106E_3"]));
                xml.Add("tns:P_106E_3A", row["P_106E_3A"]);
                xml.Add("tns:RodzajFaktury", row["RodzajFaktury"]);
                // Correction details are written only when RodzajFaktury is exactly KOREKTA, and
                // these three Add calls pass an extra true argument that the other calls do not.
                if(row["RodzajFaktury"].ToString()=="KOREKTA")
                {
                    xml.Add("tns:PrzyczynaKorekty", row["PrzyczynaKorekty"], true);
                    xml.Add("tns:NrFaKorygowanej", row["NrFaKorygowanej"] , true);           
                    xml.Add("tns:OkresFaKorygowanej", Utils.ToDateString(row["OkresFaKorygowanej"]), true);           
                }
                xml.Add("tns:NrFaZaliczkowej", row["NrFaZaliczkowej"]);
                xml.Close("tns:Faktura");
            }
            // The control block takes its count and total from the summary fields, so
            // PodsumujEwidencje must have run after the last change for them to match the rows
            // written above.
            xml.Open("tns:FakturaCtrl");
            xml.Add("tns:LiczbaFaktur", this["#LiczbaFaktur"].AsString);
            xml.Add("tns:WartoscFaktur", Utils.ToDoubleStringDot(this["#WartoscFaktur"].Value, 2));
            xml.Close("tns:FakturaCtrl");
            #endregion
            #region Wiersze
            foreach (DataRow row in wiersze.DataTable.Rows)
            {
                xml.Open("tns:FakturaWiersz");
                xml.Add("tns:P_2B", row["P_2B"]);
                // The goods or service name is cut to 255 characters before it is written.
                xml.Add("tns:P_7", Utils.Substring( row["P_7"],255));
                xml.Add("tns:P_8A", row["P_8A"]);
                xml.Add("tns:P_8B", row["P_8B"]);
                xml.Add("tns:P_9A", row["P_9A"]);
                xml.Add("tns:P_9B", row["P_9B"]);
                xml.Add("tns:P_10", row["P_10"]);
                xml.Add("tns:P_11", row["P_11"]);
                xml.Add("tns:P_11A", row["P_11A"]);
                xml.Add("tns:P_12", row["P_12"]);
                xml.Add("tns:P_12_XII", row["P_12_XII"]);
                xml.Close("tns:FakturaWiersz");
            }
            // The line control block repeats the row count and P_11 total that PodsumujEwidencje
            // stored on the form.
            xml.Open("tns:FakturaWierszCtrl");
            xml.Add("tns:LiczbaWierszyFaktur", this["#LiczbaWierszyFaktur"].AsString);
            xml.Add("tns:WartoscWierszyFaktur", Utils.ToDoubleStringDot(this["#WartoscWierszyFaktur"].Value, 2));
            xml.Close("tns:FakturaWierszCtrl");
            #endregion
            xml.Close("tns:JPK");
        }
        #endregion
    }
}
