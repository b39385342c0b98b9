/*
 * Provides an electronic form editor for the JPK_MAG warehouse report. The form covers the period,
 * the tax office and company identification, plus a summary grid and a line grid for each of the
 * PZ, WZ and RW document types. SetDefault fills company data from settings. PodsumujEwidencje
 * takes the period, counts and totals from the three summary grids and copies them into the grid
 * footers. BuildXML writes the header, the company block and one section per document type. Create
 * must run first, because it adds the fields that every other method reads through this[...].
 */
using Galnevex.Library;
using TalroVia.Classes.FormularzeElektroniczne;
using System;
using System.Collections.Generic;

namespace TalroVia
{
    /// <summary>
    /// Form editor whose fields are addressed by "#"-prefixed column names through the base
    /// indexer; the six browsers hold the document tables that the sums and XML are built from.
    /// </summary>
    public class JPK_MAG_1 : EdytorFormularzy
    {
        /// <summary>
        /// Each document type has a summary browser (zestawienie) and a line browser (wiersze);
        /// each summary browser receives its line browser in the constructor.
        /// </summary>
        private BrowserJPKFAMAG1PZZestawienie zestawieniePZ;
        private BrowserJPKFAMAG1PZWiersz wierszePZ;
        private BrowserJPKFAMAG1WZZestawienie zestawienieWZ;
        private BrowserJPKFAMAG1WZWiersz wierszeWZ;
        private BrowserJPKFAMAG1RWZestawienie zestawienieRW;
        private BrowserJPKFAMAG1RWWiersz wierszeRW;

        /// <summary>
        /// The browsers are created once per form instance and reused by Create, ValueChanged,
        /// PodsumujEwidencje and BuildXML.
        /// </summary>
        public JPK_MAG_1(Editor editor) : base(editor)
        {
            // Each line browser is built before its summary browser, because the summary
            // constructor takes the line browser as an argument.
            wierszePZ = new BrowserJPKFAMAG1PZWiersz(this);
            zestawieniePZ = new BrowserJPKFAMAG1PZZestawienie(this, wierszePZ);
            wierszeWZ = new BrowserJPKFAMAG1WZWiersz(this);
            zestawienieWZ = new BrowserJPKFAMAG1WZZestawienie(this, wierszeWZ);
            wierszeRW = new BrowserJPKFAMAG1RWWiersz(this);
            zestawienieRW = new BrowserJPKFAMAG1RWZestawienie(this, wierszeRW);
        }

        /// <summary>
        /// Lays out the form's sections and fields, then hands the stored XML to the browsers;
        /// SetDefault and the other methods rely on the field names defined here.
        /// </summary>
        public override void Create()
        {            
            AddSection("JPK_MAG");

            AddSeparator("MIEJSCE I CEL SKŁADANIA JPK");
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true);
            AddDataField("Data początkowa", "#DataOd", EditorFieldType.Date);
            AddDataField("Data końcowa", "#DataDo", EditorFieldType.Date);
            // The office code is chosen from the URZAD_SKARBOWY source, and its string value is
            // what BuildXML writes as KodUrzedu.
            AddDataField("Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA");

            AddSeparator("DANE IDENTYFIKUJĄCE PODMIOT");
            // The NIP field uses a dedicated field type, and SetDefault fills it with the digits
            // of the company NIP setting.
            AddDataField("NIP", "#NIP", EditorFieldType.ThisCompanyNIP);
            AddDataField("Pełna nazwa", "#PelnaNazwa", EditorFieldType.String, true, 240);
            AddDataField("Województwo", "#Wojewodztwo", EditorFieldType.String, true, 36);
            AddDataField("Powiat", "#Powiat", EditorFieldType.String, true, 36);
            AddDataField("Gmina", "#Gmina", EditorFieldType.String, true, 36);
            AddDataField("Nazwa ulicy", "#Ulica", EditorFieldType.String, false, 65);
            AddDataField("Numer budynku", "#NrDomu", EditorFieldType.String, true, 9);
            AddDataField("Numer lokalu", "#NrLokalu", EditorFieldType.String, false, 10);
            AddDataField("Nazwa miejscowości", "#Miejscowosc", EditorFieldType.String, true, 56);
            AddDataField("Kod pocztowy", "#KodPocztowy", EditorFieldType.String, true, 8);
            AddDataField("Poczta", "#Poczta", EditorFieldType.String, true, 56);

            // The warehouse designation stands alone after the address fields and is written as
            // tns:Magazyn between Podmiot1 and the PZ section.
            AddDataField("Oznaczenie magazynu", "#Magazyn", EditorFieldType.String, true, 240);

            // The sections reuse the browser instances from the constructor, so the grids the user
            // edits are the same tables that PodsumujEwidencje sums and BuildXML exports.
            AddSection("PZ", zestawieniePZ, false);
            AddSection("Pozycje PZ", wierszePZ, false);
            AddSection("WZ", zestawienieWZ, false);
            AddSection("Pozycje WZ", wierszeWZ, false);
            AddSection("RW", zestawienieRW, false);
            AddSection("Pozycje RW", wierszeRW, false);

            // These six fields are filled by PodsumujEwidencje, and BuildXML reads them for the
            // Ctrl blocks, so a manual edit here goes into the exported control totals.
            AddSection("Sumy");
            AddDataField("Liczba dokumentów WZ", "#LiczbaWZ", EditorFieldType.Integer);
            AddDataField("Wartość dokumentów WZ", "#SumaWZ", EditorFieldType.Decimal);
            AddDataField("Liczba dokumentów PZ", "#LiczbaPZ", EditorFieldType.Integer);
            AddDataField("Wartość dokumentów PZ", "#SumaPZ", EditorFieldType.Decimal);
            AddDataField("Liczba dokumentów RW", "#LiczbaRW", EditorFieldType.Integer);
            AddDataField("Wartość dokumentów RW", "#SumaRW", EditorFieldType.Decimal);

            // All six browsers receive the same form XML string, read after every field and
            // section has been added.
            zestawieniePZ.XML = this["XML"].AsString;
            wierszePZ.XML = this["XML"].AsString;
            zestawienieWZ.XML = this["XML"].AsString;
            wierszeWZ.XML = this["XML"].AsString;
            zestawienieRW.XML = this["XML"].AsString;
            wierszeRW.XML = this["XML"].AsString;
        }

        /// <summary>
        /// Fills the header and company fields from the DaneFirmy settings; every setting defaults
        /// to an empty string when missing.
        /// </summary>
        public override void SetDefault()
        {
            // The single Adres setting is split by ParserAdres into street, building and unit,
            // which feed #Ulica, #NrDomu and #NrLokalu.
            ParserAdres adres = new ParserAdres(Settings.ReadString("DaneFirmy", "Adres", ""));

            this["#CelZlozenia"].Value = 1;
            // Utils.OnlyNumbers strips the stored NIP down to its digits before it goes into the
            // NIP field.
            this["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            // #KodKraju is assigned here, while BuildXML writes the constant "PL" for KodKraju and
            // does not read this field.
            this["#KodKraju"].Value = "PL";
            this["#Wojewodztwo"].Value = Settings.ReadString("DaneFirmy", "Wojewodztwo", "");
            this["#Powiat"].Value = Settings.ReadString("DaneFirmy", "Powiat", "");
            this["#Gmina"].Value = Settings.ReadString("DaneFirmy", "Gmina", "");
            this["#Ulica"].Value = adres.Ulica;
            this["#NrDomu"].Value = adres.Budynek;
            this["#NrLokalu"].Value = adres.Lokal;
            this["#Miejscowosc"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            this["#KodPocztowy"].Value = Settings.ReadString("DaneFirmy", "Kod", "");
            // #Poczta is filled from the Miejscowosc setting, the same one used for #Miejscowosc.
            this["#Poczta"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");

            // The warehouse designation defaults to the company name setting.
            this["#Magazyn"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
        }

        /// <summary>
        /// Sets the period, and the count and sum fields for each type, from the three summary
        /// tables, then refreshes the grid footers; line tables are not read here.
        /// </summary>
        public void PodsumujEwidencje()
        {
            IDictionary<string, decimal> s;
            // Start sentinels for the period scan: od begins far in the future and pocz far in the
            // past, so the first document date replaces both. With no PZ, WZ or RW rows the period
            // is left as it was.
            DateTime od = new DateTime(2100, 12, 31);
            DateTime pocz = new DateTime(1900, 12, 31);

            // One pass per document type keeps od at the earliest date and pocz at the latest. For
            // example, documents dated the 3rd, 10th and 25th of one month give od the 3rd and
            // pocz the 25th.
            foreach (System.Data.DataRow r in zestawienieWZ.DataTable.Rows)
            {
                DateTime dataWZ = Utils.ToDateTime(r["DataWZ"]);
                if (Utils.ToDateTime(dataWZ) < od) od = Utils.ToDateTime(dataWZ);
                if (Utils.ToDateTime(dataWZ) > pocz) pocz = Utils.ToDateTime(dataWZ);
            }
            foreach (System.Data.DataRow r in zestawieniePZ.DataTable.Rows)
            {
                DateTime dataPZ = Utils.ToDateTime(r["DataPZ"]);
                if (Utils.ToDateTime(dataPZ) < od) od = Utils.ToDateTime(dataPZ);
                if (Utils.ToDateTime(dataPZ) > pocz) pocz = Utils.ToDateTime(dataPZ);
            }
            foreach (System.Data.DataRow r in zestawienieRW.DataTable.Rows)
            {
                DateTime dataRW = Utils.ToDateTime(r["DataRW"]);
                if (Utils.ToDateTime(dataRW) < od) od = Utils.ToDateTime(dataRW);
                if (Utils.ToDateTime(dataRW) > pocz) pocz = Utils.ToDateTime(dataRW);
            }

            // The period fields are overwritten only when at least one summary row exists; the
            // sums and counts below are updated even when all three tables are empty.
            if (zestawienieWZ.DataTable.Rows.Count + zestawieniePZ.DataTable.Rows.Count + zestawienieRW.DataTable.Rows.Count > 0)
            {
                this["#DataOd"].Value = od;
                this["#DataDo"].Value = pocz;
            }

            // DataFunctions.Sums returns a dictionary keyed by column name, and the key read here
            // must match the column passed in.
            s = DataFunctions.Sums(zestawieniePZ.DataTable, "WartoscPZ", "");
            this["#SumaPZ"].Value = Utils.ToDecimal(s["WartoscPZ"]);
            // The document count is the number of summary rows, so a summary row with an empty
            // value still counts as one document.
            this["#LiczbaPZ"].Value = zestawieniePZ.DataTable.Rows.Count;

            s = DataFunctions.Sums(zestawienieWZ.DataTable, "WartoscWZ", "");
            this["#SumaWZ"].Value = Utils.ToDecimal(s["WartoscWZ"]);
            this["#LiczbaWZ"].Value = zestawienieWZ.DataTable.Rows.Count;

            s = DataFunctions.Sums(zestawienieRW.DataTable, "WartoscRW", "");
            this["#SumaRW"].Value = Utils.ToDecimal(s["WartoscRW"]);
            this["#LiczbaRW"].Value = zestawienieRW.DataTable.Rows.Count;

            // The footers are refreshed last, so their captions and values show the counts and
            // sums set just above.
            PrzeliczDeklaracje();
        }

        /// <summary>
        /// Copies the count and sum fields into the first grid-sum entry of each summary browser.
        /// It reads from the fields rather than the tables, so manual edits in the Sumy section
        /// show up too.
        /// </summary>
        private void PrzeliczDeklaracje()
        {
            // Caption example: with #LiczbaPZ at 4, the caption reads "Liczba dokumentów PZ (4
            // dokumentów)", and the value shown is #SumaPZ.
            zestawieniePZ.GridSums[0].Caption = "Liczba dokumentów PZ (" + this["#LiczbaPZ"].AsString + " dokumentów)";
            zestawieniePZ.GridSums[0].Value = this["#SumaPZ"].AsDecimal;

            zestawienieWZ.GridSums[0].Caption = "Liczba dokumentów WZ (" + this["#LiczbaWZ"].AsString + " dokumentów)";
            zestawienieWZ.GridSums[0].Value = this["#SumaWZ"].AsDecimal;

            zestawienieRW.GridSums[0].Caption = "Liczba dokumentów RW (" + this["#LiczbaRW"].AsString + " dokumentów)";
            zestawienieRW.GridSums[0].Value = this["#SumaRW"].AsDecimal;
        }

        /// <summary>
        /// Editing either period date reopens every browser. Any other field edit only refreshes
        /// the footers; the sums are not recalculated here.
        /// </summary>
        public override void ValueChanged(EditorField editorField)
        {
            // All six browsers are reopened, summaries and lines of every type, so the grids stay
            // consistent with each other after a period change.
            if (editorField.ColumnName == "#DataOd" || editorField.ColumnName == "#DataDo")
            {
                zestawieniePZ.Open();
                wierszePZ.Open();
                zestawienieWZ.Open();
                wierszeWZ.Open();
                zestawienieRW.Open();
                wierszeRW.Open();
            }
            else
            {
                // This keeps the footer captions in step with any change to the count or sum
                // fields.
                PrzeliczDeklaracje();
            }
        }

        /// <summary>
        /// Writes the report as nested elements in the fixed order header, company, warehouse, PZ,
        /// WZ, RW; every Open is paired with a Close of the same name, so the nesting depends on
        /// that pairing.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            // The root declares an unprefixed default namespace and the tns prefix; elements
            // written without a prefix, such as NIP and the address parts, fall into the default
            // namespace.
            xml.Open("tns:JPK", "xmlns", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/", "xmlns:tns", "http://jpk.mf.gov.pl/wzor/2016/03/09/03093/");

            xml.Open("tns:Naglowek");
            // The form code, its system code, schema version and variant are constants, so none of
            // them depend on form data.
            xml.Add("tns:KodFormularza", "JPK_MAG", "kodSystemowy", "JPK_MAG (1)", "wersjaSchemy", "1-0");
            xml.Add("tns:WariantFormularza", 1);
            xml.Add("tns:CelZlozenia", this["#CelZlozenia"].AsString);
            // The creation timestamp comes from Utils.ToDateTimeJPKString with no argument, so it
            // is produced at export time, not stored on the form.
            xml.Add("tns:DataWytworzeniaJPK", Utils.ToDateTimeJPKString());
            xml.Add("tns:DataOd", Utils.ToDateString(this["#DataOd"].AsDateTime));
            xml.Add("tns:DataDo", Utils.ToDateString(this["#DataDo"].AsDateTime));
            xml.Add("tns:DomyslnyKodWaluty", "PLN");
            xml.Add("tns:KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Close("tns:Naglowek");

            // The identification and address children are written unprefixed, unlike the
            // tns-prefixed header elements.
            xml.Open("tns:Podmiot1");
            xml.Open("tns:IdentyfikatorPodmiotu");
            xml.Add("NIP", this["#NIP"].AsString);
            xml.Add("PelnaNazwa", this["#PelnaNazwa"].AsString);
            xml.Close("tns:IdentyfikatorPodmiotu");

            xml.Open("tns:AdresPodmiotu");
            // KodKraju is the literal "PL" regardless of the #KodKraju field value.
            xml.Add("KodKraju", "PL");
            xml.Add("Wojewodztwo", this["#Wojewodztwo"].AsString);
            xml.Add("Powiat", this["#Powiat"].AsString);
            xml.Add("Gmina", this["#Gmina"].AsString);
            xml.Add("Ulica", this["#Ulica"].AsString);
            xml.Add("NrDomu", this["#NrDomu"].AsString);
            xml.Add("NrLokalu", this["#NrLokalu"].AsString);
            xml.Add("Miejscowosc", this["#Miejscowosc"].AsString);
            xml.Add("KodPocztowy", this["#KodPocztowy"].AsString);
            xml.Add("Poczta", this["#Poczta"].AsString);
            xml.Close("tns:AdresPodmiotu");
            xml.Close("tns:Podmiot1");

            xml.Add("tns:Magazyn", this["#Magazyn"].AsString);

            // Each type's section writes one Wartosc element per summary row, then one Wiersz
            // element per line row, then an optional Ctrl block.
            xml.Open("tns:PZ");
            foreach (System.Data.DataRow r in zestawieniePZ.DataTable.Rows)
            {
                xml.Open("tns:PZWartosc");

                xml.Add("tns:NumerPZ", r["NumerPZ"]);
                xml.Add("tns:DataPZ", Utils.ToDateString(r["DataPZ"]));
                xml.Add("tns:WartoscPZ", Utils.ToDoubleStringDot(r["WartoscPZ"], 2));
                xml.Add("tns:DataOtrzymaniaPZ", Utils.ToDateString(r["DataOtrzymaniaPZ"]));
                xml.Add("tns:Dostawca", r["Dostawca"]);
                xml.Add("tns:NumerFaPZ", r["NumerFaPZ"]);
                xml.Add("tns:DataFaPZ", Utils.ToDateString(r["DataFaPZ"]));

                xml.Close("tns:PZWartosc");
            }

            // Line rows are exported as they stand in the line table; nothing here matches them to
            // the summary rows above.
            foreach (System.Data.DataRow r in wierszePZ.DataTable.Rows)
            {
                xml.Open("tns:PZWiersz");

                xml.Add("tns:Numer2PZ", r["Numer2PZ"]);
                xml.Add("tns:KodTowaruPZ", r["KodTowaruPZ"]);
                xml.Add("tns:NazwaTowaruPZ", r["NazwaTowaruPZ"]);
                xml.Add("tns:IloscPrzyjetaPZ", Utils.ToDoubleStringDot(r["IloscPrzyjetaPZ"], 2));
                xml.Add("tns:JednostkaMiaryPZ", r["JednostkaMiaryPZ"]);
                xml.Add("tns:CenaJednPZ", Utils.ToDoubleStringDot(r["CenaJednPZ"], 2));
                xml.Add("tns:WartoscPozycjiPZ", Utils.ToDoubleStringDot(r["WartoscPozycjiPZ"], 2));
                xml.Close("tns:PZWiersz");
            }
            // The Ctrl block depends on the line table having rows, not the summary table. Its
            // count and sum come from the Sumy fields, so they reflect the last PodsumujEwidencje
            // call or manual edit.
            if (wierszePZ.DataTable.Rows.Count > 0)
            {
                xml.Open("tns:PZCtrl");
                xml.Add("tns:LiczbaPZ", this["#LiczbaPZ"].AsString);
                xml.Add("tns:SumaPZ", Utils.ToDoubleStringDot(this["#SumaPZ"].Value, 2));
                xml.Close("tns:PZCtrl");
            }
            xml.Close("tns:PZ");

            // The WZ section follows the same pattern as PZ, with issue date, recipient and
            // invoice fields in each summary element.
            xml.Open("tns:WZ");
            foreach (System.Data.DataRow r in zestawienieWZ.DataTable.Rows)
            {
                xml.Open("tns:WZWartosc");

                xml.Add("tns:NumerWZ", r["NumerWZ"]);
                xml.Add("tns:DataWZ", Utils.ToDateString(r["DataWZ"]));
                xml.Add("tns:WartoscWZ", Utils.ToDoubleStringDot(r["WartoscWZ"], 2));
                xml.Add("tns:DataWydaniaWZ", Utils.ToDateString(r["DataWydaniaWZ"]));
                xml.Add("tns:OdbiorcaWZ", r["OdbiorcaWZ"]);
                xml.Add("tns:NumerFaWZ", r["NumerFaWZ"]);
                xml.Add("tns:DataFaWZ", Utils.ToDateString(r["DataFaWZ"]));

                xml.Close("tns:WZWartosc");
            }

            foreach (System.Data.DataRow r in wierszeWZ.DataTable.Rows)
            {
                xml.Open("tns:WZWiersz");

                xml.Add("tns:Numer2WZ", r["Numer2WZ"]);
                xml.Add("tns:KodTowaruWZ", r["KodTowaruWZ"]);
                xml.Add("tns:NazwaTowaruWZ", r["NazwaTowaruWZ"]);
                xml.Add("tns:IloscWydanaWZ", Utils.ToDoubleStringDot(r["IloscWydanaWZ"], 2));
                xml.Add("tns:JednostkaMiaryWZ", r["JednostkaMiaryWZ"]);
                xml.Add("tns:CenaJednWZ", Utils.ToDoubleStringDot(r["CenaJednWZ"], 2));
                xml.Add("tns:WartoscPozycjiWZ", Utils.ToDoubleStringDot(r["WartoscPozycjiWZ"], 2));

                xml.Close("tns:WZWiersz");
            }
            if (wierszeWZ.DataTable.Rows.Count > 0)
            {
                xml.Open("tns:WZCtrl");
                xml.Add("tns:LiczbaWZ", this["#LiczbaWZ"].AsString);
                xml.Add("tns:SumaWZ", Utils.ToDoubleStringDot(this["#SumaWZ"].Value, 2));
                xml.Close("tns:WZCtrl");
            }
            xml.Close("tns:WZ");

            // The RW section has no invoice fields; each summary element carries an issue date
            // plus source and destination values instead.
            xml.Open("tns:RW");
            foreach (System.Data.DataRow r in zestawienieRW.DataTable.Rows)
            {
                xml.Open("tns:RWWartosc");

                xml.Add("tns:NumerRW", r["NumerRW"]);
                xml.Add("tns:DataRW", Utils.ToDateString(r["DataRW"]));
                xml.Add("tns:WartoscRW", Utils.ToDoubleStringDot(r["WartoscRW"], 2));
                xml.Add("tns:DataWydaniaRW", Utils.ToDateString(r["DataWydaniaRW"]));
                xml.Add("tns:SkadRW", r["SkadRW"]);
                xml.Add("tns:DokadRW", r["DokadRW"]);

                xml.Close("tns:RWWartosc");
            }

            foreach (System.Data.DataRow r in wierszeRW.DataTable.Rows)
            {
                xml.Open("tns:RWWiersz");

                xml.Add("tns:Numer2RW", r["Numer2RW"]);
                xml.Add("tns:KodTowaruRW", r["KodTowaruRW"]);
                xml.Add("tns:NazwaTowaruRW", r["NazwaTowaruRW"]);
                xml.Add("tns:IloscWydanaRW", Utils.ToDoubleStringDot(r["IloscWydanaRW"], 2));
                xml.Add("tns:JednostkaMiaryRW", r["JednostkaMiaryRW"]);
                xml.Add("tns:CenaJednRW", Utils.ToDoubleStringDot(r["CenaJednRW"], 2));
                xml.Add("tns:WartoscPozycjiRW", Utils.ToDoubleStringDot(r["WartoscPozycjiRW"], 2));
                xml.Close("tns:RWWiersz");
            }
            // As for PZ and WZ, the RW control block is written only when the RW line table is
            // non-empty.
            if (wierszeRW.DataTable.Rows.Count > 0)
            {
                xml.Open("tns:RWCtrl");
                xml.Add("tns:LiczbaRW", this["#LiczbaRW"].AsString);
                xml.Add("tns:SumaRW", Utils.ToDoubleStringDot(this["#SumaRW"].Value, 2));
                xml.Close("tns:RWCtrl");
            }
            xml.Close("tns:RW");


            // Closing the root last completes the document; any element added after this would
            // fall outside tns:JPK.
            xml.Close("tns:JPK");
        }
    }
}
