/*
 * Builds a monthly VAT register form (JPK_VAT variant 3), fills its sales grid from the database
 * and writes it out as XML. JPK_VAT_3 owns two read-only grid browsers, one for sales rows and one
 * for purchase rows, and lays out header, taxpayer and summary fields around them. SetDefault
 * reads company settings, queries invoices for the chosen period and rebuilds the sales table,
 * then PodsumujEwidencje totals both tables into the summary fields and PrzeliczDeklaracje mirrors
 * those totals into each grid's sum footer. Changing either period date reruns that chain, and
 * BuildXML serialises the fields and table rows in a fixed element order.
 */
using Galnevex.Library;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia
{

    /// <summary>
    /// Read-only grid over the "SprzedazWiersz" table; its column names are the keys SetDefault
    /// writes, PodsumujEwidencje sums and BuildXML reads, so renaming a column means changing all
    /// three places.
    /// </summary>
    public class BrowserJPKVAT3PodatekNalezny : ListaFormularza
    {

        public BrowserJPKVAT3PodatekNalezny(EdytorFormularzy edytor) : base(edytor) { }

        protected override void Create()
        {
            // TableName and every AddColumn call come before base.Create, so the base class sees
            // the full column set when it builds the grid.
            TableName = "SprzedazWiersz";
            AddColumn("LpSprzedazy", "LpSprzedazy");
            AddColumn("NrKontrahenta", "NrKontrahenta", GridColumnType.String);
            AddColumn("NazwaKontrahenta", "NazwaKontrahenta", GridColumnType.String);
            AddColumn("AdresKontrahenta", "AdresKontrahenta", GridColumnType.String);
            AddColumn("DowodSprzedazy", "DowodSprzedazy", GridColumnType.String);
            AddColumn("DataWystawienia", "DataWystawienia", GridColumnType.Date);
            AddColumn("DataSprzedazy", "DataSprzedazy", GridColumnType.Date);
            AddColumn("K_10", "K_10");
            AddColumn("K_11", "K_11");
            AddColumn("K_12", "K_12");
            AddColumn("K_13", "K_13");
            AddColumn("K_14", "K_14");
            AddColumn("K_15", "K_15");
            AddColumn("K_16", "K_16");
            AddColumn("K_17", "K_17");
            AddColumn("K_18", "K_18");
            AddColumn("K_19", "K_19");
            AddColumn("K_20", "K_20");
            AddColumn("K_21", "K_21");
            AddColumn("K_22", "K_22");
            AddColumn("K_23", "K_23");
            AddColumn("K_24", "K_24");
            AddColumn("K_25", "K_25");
            AddColumn("K_26", "K_26");
            AddColumn("K_27", "K_27");
            AddColumn("K_28", "K_28");
            AddColumn("K_29", "K_29");
            AddColumn("K_30", "K_30");
            AddColumn("K_31", "K_31");
            AddColumn("K_32", "K_32");
            AddColumn("K_33", "K_33");
            AddColumn("K_34", "K_34");
            AddColumn("K_35", "K_35");
            AddColumn("K_36", "K_36");
            AddColumn("K_37", "K_37");
            AddColumn("K_38", "K_38");
            AddColumn("K_39", "K_39");
            AddColumn("LiczbaWierszySprzedazy", "LiczbaWierszySprzedazy");
            AddColumn("PodatekNalezny", "PodatekNalezny");
            // The single sum footer added here is the GridSums[0] that PrzeliczDeklaracje fills
            // with #PodatekNalezny; adding another AddSum before it would shift that index.
            AddSum("Podatek należny", "", "zł", "");
            // Rows are produced by SetDefault, not typed in, so the grid is locked against editing
            // and left out of printing.
            IsPrint = false;
            IsReadOnly = true;
            base.Create();
        }

    }

    /// <summary>
    /// Read-only grid over the "ZakupWiersz" table, laid out like the sales grid; its K_43 to K_50
    /// columns are the ones PodsumujEwidencje totals and BuildXML writes.
    /// </summary>
    public class BrowserJPKVAT3PodatekNaliczony : ListaFormularza
    {

        public BrowserJPKVAT3PodatekNaliczony(EdytorFormularzy edytor) : base(edytor) { }

        protected override void Create()
        {
            TableName = "ZakupWiersz";
            AddColumn("LpZakupu", "LpZakupu");
            AddColumn("NrDostawcy", "NrDostawcy", GridColumnType.String);
            AddColumn("NazwaDostawcy", "NazwaDostawcy", GridColumnType.String);
            AddColumn("AdresDosta-wcy", "AdresDostawcy", GridColumnType.String);
            AddColumn("DowodZakupu", "DowodZakupu", GridColumnType.String);
            AddColumn("DataZakupu", "DataZakupu", GridColumnType.Date);
            AddColumn("DataWplywu", "DataWplywu", GridColumnType.Date);
            AddColumn("K_43", "K_43");
            AddColumn("K_44", "K_44");
            AddColumn("K_45", "K_45");
            AddColumn("K_46", "K_46");
            AddColumn("K_47", "K_47");
            AddColumn("K_48", "K_48");
            AddColumn("K_49", "K_49");
            AddColumn("K_50", "K_50");
            AddColumn("LiczbaWierszyZakupow", "LiczbaWierszyZakupow");
            AddColumn("PodatekNaliczony", "PodatekNaliczony");
            // This single footer is GridSums[0] for the purchase grid and receives
            // #PodatekNaliczony in PrzeliczDeklaracje.
            AddSum("Podatek naliczony", "", "zł", "");
            IsPrint = false;
            IsReadOnly = true;
            base.Create();
        }

    }

    /// <summary>
    /// Form editor for the declaration; the two browser fields are created once in the constructor
    /// and reused by every later call, so their DataTables hold the rows that SetDefault,
    /// PodsumujEwidencje and BuildXML share.
    /// </summary>
    public class JPK_VAT_3 : EdytorFormularzy
    {

        private BrowserJPKVAT3PodatekNalezny browserPodatekNalezny;
        private BrowserJPKVAT3PodatekNaliczony browserPodatekNaliczony;

        public JPK_VAT_3(Editor editor) : base(editor)
        {
            // Both browsers are given this editor, and they must exist before Create, which adds
            // them as sections.
            browserPodatekNalezny = new BrowserJPKVAT3PodatekNalezny(this);
            browserPodatekNaliczony = new BrowserJPKVAT3PodatekNaliczony(this);
        }

        public override void Create()
        {
            // The default period is the whole previous month, with the year taken from the shifted
            // date as well: on any day of January, AddMonths(-1) gives December, so od is 1
            // December of the prior year rather than of the current one.
            DateTime od = new DateTime(DateTime.Now.AddMonths(-1).Year, DateTime.Now.AddMonths(-1).Month, 1);
            // Last day of the same month, found by going one month forward from the first and one
            // day back; for od on 1 February of a leap year this gives 29 February.
            DateTime d = od.AddMonths(1).AddDays(-1);
            AddSection("JPK_VAT");

            AddSeparator("MIEJSCE I CEL SKŁADANIA DEKLARACJI");
            AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true);
            AddDataField("Data początkowa okresu, którego dotyczy JPK_VAT", "#DataOd", EditorFieldType.Date, true, 0, "", od);
            AddDataField("Data końcowa okresu, którego dotyczy JPK_VAT", "#DataDo", EditorFieldType.Date, true, 0, "", d);

            AddSeparator("DANE IDENTYFIKACYJNE PODATNIKA");
            // The pattern accepts exactly ten digits: a non-zero first digit, then a pair that is
            // not "00", then seven more, so "1002345678" fails and "1012345678" passes.
            AddDataField("Identyfikator podatkowy NIP", "#NIP", EditorFieldType.NIP, true, 0, @"[1-9]((\d[1-9])|([1-9]\d))\d{7}", null);
            AddDataField("Pełna nazwa", "#PelnaNazwa", EditorFieldType.String, true, 240);
            AddDataField("Email", "#Email", EditorFieldType.Email, false, 50);

            AddSeparator("PODSUMOWANIE");
            AddDataField("Liczba wierszy ewidencji sprzedaży, w okresie którego dotyczy JPK", "#LiczbaWierszySprzedazy", EditorFieldType.Int, true, 0, "", null);
            // The label spells out the formula that PodsumujEwidencje applies; keep both in step
            // if either changes.
            AddDataField("Podatek należny wg ewidencji sprzedaży w okresie, którego dotyczy JPK - suma kwot z elementów K_16, K_18, K_20, K_24, K_26, K_28, K_30, K_33, K_35, K_36 i K_37 pomniejszona o kwotę z elementów K_38 i K_39", "#PodatekNalezny", EditorFieldType.Decimal, true, 0, "", null);
            AddDataField("Liczba wierszy ewidencji zakupu, w okresie którego dotyczy JPK", "#LiczbaWierszyZakupow", EditorFieldType.Int, true, 0, "", null);
            AddDataField("Razem kwota podatku naliczonego do odliczenia - suma kwot z elementów K_44, K_46, K_47, K_48, K_49 i K_50", "#PodatekNaliczony", EditorFieldType.Decimal, true, 0, "", null);

            // Each grid becomes its own section after the field sections, so the declaration
            // fields and the two registers appear as separate pages of the form.
            AddSection("Podatek należny", browserPodatekNalezny, false);
            AddSection("Podatek naliczony", browserPodatekNaliczony, false);
            // Both browsers receive the same "DANE" value, and this happens after their sections
            // are added.
            browserPodatekNalezny.Data = this["DANE"].AsString;
            browserPodatekNaliczony.Data = this["DANE"].AsString;
        }

        /// <summary>
        /// Fills the taxpayer fields from company settings, rebuilds the sales register for the
        /// current #DataOd to #DataDo period and recomputes the totals. It overwrites NIP, name and
        /// email each time it runs, including when ValueChanged calls it after a date change.
        /// </summary>
        public override void SetDefault()
        {
            // Utils.OnlyNumbers is applied to the stored NIP so that the value passed to the #NIP
            // field, whose pattern accepts digits alone, has separators like dashes or spaces
            // removed.
            this["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP"));
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy");
            this["#Email"].Value = Settings.ReadString("DaneFirmy", "Email");
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            s.AppendLine("SELECT");
            s.AppendLine("N.*");
            // Each invoice header gets six correlated subqueries, a net and a VAT amount for each
            // of the 23, 8 and 5 rates, all limited to RODZAJ = 1; a header with no summary line
            // at a given rate gets NULL in that pair of columns.
            s.AppendLine(",(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23) AS NETTO23");
            s.AppendLine(",(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 23) AS VAT23");
            s.AppendLine(",(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 8) AS NETTO8");
            s.AppendLine(",(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 8) AS VAT8");
            s.AppendLine(",(SELECT WARTOSC_NETTO_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5) AS NETTO5");
            s.AppendLine(",(SELECT WARTOSC_VAT_PLN FROM ZESTAWIENIE_VAT WHERE RODZAJ = 1 AND ID_NAGLOWEK = N.ID_NAGLOWEK AND VAT_STAWKA = 5) AS VAT5");
            s.AppendLine("FROM");
            s.AppendLine("NAGLOWEK N");
            // The upper bound is the day after #DataDo with a strict "<", so invoices issued at
            // any time on the last day are included; for a period ending on the 30th the bound is
            // midnight starting the 31st. Both dates are sent in the form Utils.ToOADateString
            // produces.
            s.AppendLine("WHERE N.DATA_WYSTAWIENIA >= " + Utils.ToOADateString(this["#DataOd"].AsDateTime.Date) + " AND N.DATA_WYSTAWIENIA < " + Utils.ToOADateString(this["#DataDo"].AsDateTime.Date.AddDays(1)));
            DataTable t = DataBase.Select(s.ToString());
            // Clearing first makes SetDefault a full rebuild: running it again for a new period
            // replaces the sales rows instead of appending to them.
            browserPodatekNalezny.DataTable.Rows.Clear();
            foreach (DataRow r in t.Rows)
            {
                DataRow o = browserPodatekNalezny.DataTable.NewRow();
                o["LpSprzedazy"] = r["LP"];
                o["NrKontrahenta"] = BrakJesliPusty(r["PLATNIK_NIP"]);
                o["NazwaKontrahenta"] = BrakJesliPusty(r["PLATNIK_NAZWA"]);
                // The three address parts are joined as code, space, city, comma and space,
                // street, so parts "K", "M" and "A" give "K M, A" before BrakJesliPusty is
                // applied.
                o["AdresKontrahenta"] = BrakJesliPusty(r["PLATNIK_KOD"]?.ToString() + " " + r["PLATNIK_MIEJSCOWOSC"]?.ToString() + ", " + r["PLATNIK_ADRES"]?.ToString());
                o["DowodSprzedazy"] = BrakJesliPusty(r["NUMER"]);
                o["DataWystawienia"] = r["DATA_WYSTAWIENIA"];
                o["DataSprzedazy"] = r["DATA_SPRZEDAZY"];
                // Columns with no source in the query are set to DBNull explicitly; only the 5, 8
                // and 23 percent pairs are filled.
                o["K_11"] = DBNull.Value;
                o["K_12"] = DBNull.Value;
                o["K_13"] = DBNull.Value;
                o["K_14"] = DBNull.Value;
                // Rate mapping used by the register: 5 percent goes to K_15/K_16, 8 percent to
                // K_17/K_18 and 23 percent to K_19/K_20, net first and VAT second.
                o["K_15"] = r["NETTO5"];
                o["K_16"] = r["VAT5"];
                o["K_17"] = r["NETTO8"];
                o["K_18"] = r["VAT8"];
                o["K_19"] = r["NETTO23"];
                o["K_20"] = r["VAT23"];
                o["K_21"] = DBNull.Value;
                o["K_22"] = DBNull.Value;
                o["K_23"] = DBNull.Value;
                o["K_24"] = DBNull.Value;
                o["K_25"] = DBNull.Value;
                o["K_26"] = DBNull.Value;
                o["K_27"] = DBNull.Value;
                o["K_28"] = DBNull.Value;
                o["K_29"] = DBNull.Value;
                o["K_30"] = DBNull.Value;
                o["K_31"] = DBNull.Value;
                o["K_32"] = DBNull.Value;
                o["K_33"] = DBNull.Value;
                o["K_34"] = DBNull.Value;
                o["K_35"] = DBNull.Value;
                o["K_36"] = DBNull.Value;
                o["K_37"] = DBNull.Value;
                o["K_38"] = DBNull.Value;
                o["K_39"] = DBNull.Value;
                browserPodatekNalezny.DataTable.Rows.Add(o);
            }
            // Totals are recomputed straight after the rebuild so the summary fields and grid
            // footers match the new rows.
            PodsumujEwidencje();
        }
        

        /// <summary>
        /// Turns the two tables into the summary fields: output VAT, input VAT and both row counts,
        /// then pushes the tax totals into the grid footers. The purchase table is summed as it
        /// stands, since nothing in this class fills it.
        /// </summary>
        private void PodsumujEwidencje()
        {
            // Only the columns that enter the formulas below are summed; each key read later must
            // appear in these lists, or the dictionary lookup has nothing to return.
            IDictionary<string, decimal> ewidencjaSprzedazy = DataFunctions.Sums(browserPodatekNalezny.DataTable, "K_16, K_18, K_20, K_24, K_26, K_28, K_30, K_33, K_35, K_36, K_37, K_38, K_39");
            IDictionary<string, decimal> ewidencjaZakupu = DataFunctions.Sums(browserPodatekNaliczony.DataTable, "K_44, K_46, K_47, K_48, K_49, K_50");
            // Each column total passes through Utils.Round before the terms are combined, so the
            // result is the combination of rounded totals, not a rounded combination. K_38 and
            // K_39 are subtracted; all other listed columns are added.
            this["#PodatekNalezny"].Value = Utils.Round(ewidencjaSprzedazy["K_16"]) + Utils.Round(ewidencjaSprzedazy["K_18"]) + Utils.Round(ewidencjaSprzedazy["K_20"]) + Utils.Round(ewidencjaSprzedazy["K_24"]) + Utils.Round(ewidencjaSprzedazy["K_26"]) + Utils.Round(ewidencjaSprzedazy["K_28"]) + Utils.Round(ewidencjaSprzedazy["K_30"]) + Utils.Round(ewidencjaSprzedazy["K_33"]) + Utils.Round(ewidencjaSprzedazy["K_35"]) + Utils.Round(ewidencjaSprzedazy["K_36"]) + Utils.Round(ewidencjaSprzedazy["K_37"]) - Utils.Round(ewidencjaSprzedazy["K_38"]) - Utils.Round(ewidencjaSprzedazy["K_39"]);
            this["#PodatekNaliczony"].Value = Utils.Round(ewidencjaZakupu["K_44"]) + Utils.Round(ewidencjaZakupu["K_46"]) + Utils.Round(ewidencjaZakupu["K_47"]) + Utils.Round(ewidencjaZakupu["K_48"]) + Utils.Round(ewidencjaZakupu["K_49"]) + Utils.Round(ewidencjaZakupu["K_50"]);
            // Row counts are taken from the tables, so after this call they match the rows
            // BuildXML will write.
            this["#LiczbaWierszySprzedazy"].Value = browserPodatekNalezny.DataTable.Rows.Count;
            this["#LiczbaWierszyZakupow"].Value = browserPodatekNaliczony.DataTable.Rows.Count;
            PrzeliczDeklaracje();
        }

        /// <summary>
        /// Copies the stored tax totals into the footers added by AddSum in each browser's Create;
        /// it reads the fields rather than recomputing, so an edit to #PodatekNalezny or
        /// #PodatekNaliczony shows up in the footer on the next value change.
        /// </summary>
        private void PrzeliczDeklaracje()
        {
            browserPodatekNalezny.GridSums[0].Value = this["#PodatekNalezny"].AsDecimal;
            browserPodatekNaliczony.GridSums[0].Value = this["#PodatekNaliczony"].AsDecimal;
        }

        public override void ValueChanged(EditorField editorField)
        {
            // A change to either period bound redoes the whole load for the new range, then
            // reopens both grids so they show the rebuilt tables.
            if (editorField.ColumnName == "#DataOd" || editorField.ColumnName == "#DataDo")
            {
                SetDefault();
                browserPodatekNalezny.Open();
                browserPodatekNaliczony.Open();
            }
            // Runs for every field change, so the footers follow any edit to the summary fields.
            PrzeliczDeklaracje();
        }

        /// <summary>
        /// Writes the declaration in a fixed element order: header, taxpayer, every sales row, the
        /// sales control block, every purchase row, then the purchase control block, all inside one
        /// root element that is closed last.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            xml.Open("tns:JPK", "xmlns:etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2016/01/25/eD/DefinicjeTypy/", "xmlns:tns", "http://jpk.mf.gov.pl/wzor/2017/11/13/1113/", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            xml.Open("tns:Naglowek");
            // Form code, system code and schema version go in as attribute name/value pairs after
            // the element value.
            xml.Add("tns:KodFormularza", "JPK_VAT", "kodSystemowy", "JPK_VAT (3)", "wersjaSchemy", "1-1");
            xml.Add("tns:WariantFormularza", 3);
            xml.Add("tns:CelZlozenia", this["#CelZlozenia"].AsString);
            xml.Add("tns:DataWytworzeniaJPK", Utils.ToDateTimeJPKString());
            xml.Add("tns:DataOd", this["#DataOd"].AsString);
            xml.Add("tns:DataDo", this["#DataDo"].AsString);
            xml.Add("tns:NazwaSystemu", "Galnevex");
            xml.Close("tns:Naglowek");
            xml.Open("tns:Podmiot1");
            xml.Add("tns:NIP", this["#NIP"].AsString);
            xml.Add("tns:PelnaNazwa", this["#PelnaNazwa"].AsString);
            xml.Add("tns:Email", this["#Email"].AsString);
            xml.Close("tns:Podmiot1");
            // Every column of each sales row is written, including those left DBNull by
            // SetDefault; how an empty value is rendered is up to XMLBuilder.Add.
            foreach (DataRow r in browserPodatekNalezny.DataTable.Rows)
            {
                xml.Open("tns:SprzedazWiersz");
                xml.Add("tns:LpSprzedazy", r["LpSprzedazy"]);
                xml.Add("tns:NrKontrahenta", r["NrKontrahenta"]);
                xml.Add("tns:NazwaKontrahenta", r["NazwaKontrahenta"]);
                xml.Add("tns:AdresKontrahenta", r["AdresKontrahenta"]);
                xml.Add("tns:DowodSprzedazy", r["DowodSprzedazy"]);
                xml.Add("tns:DataWystawienia", r["DataWystawienia"]);
                xml.Add("tns:DataSprzedazy", r["DataSprzedazy"]);
                xml.Add("tns:K_10", r["K_10"]);
                xml.Add("tns:K_11", r["K_11"]);
                xml.Add("tns:K_12", r["K_12"]);
                xml.Add("tns:K_13", r["K_13"]);
                xml.Add("tns:K_14", r["K_14"]);
                xml.Add("tns:K_15", r["K_15"]);
                xml.Add("tns:K_16", r["K_16"]);
                xml.Add("tns:K_17", r["K_17"]);
                xml.Add("tns:K_18", r["K_18"]);
                xml.Add("tns:K_19", r["K_19"]);
                xml.Add("tns:K_20", r["K_20"]);
                xml.Add("tns:K_21", r["K_21"]);
                xml.Add("tns:K_22", r["K_22"]);
                xml.Add("tns:K_23", r["K_23"]);
                xml.Add("tns:K_24", r["K_24"]);
                xml.Add("tns:K_25", r["K_25"]);
                xml.Add("tns:K_26", r["K_26"]);
                xml.Add("tns:K_27", r["K_27"]);
                xml.Add("tns:K_28", r["K_28"]);
                xml.Add("tns:K_29", r["K_29"]);
                xml.Add("tns:K_30", r["K_30"]);
                xml.Add("tns:K_31", r["K_31"]);
                xml.Add("tns:K_32", r["K_32"]);
                xml.Add("tns:K_33", r["K_33"]);
                xml.Add("tns:K_34", r["K_34"]);
                xml.Add("tns:K_35", r["K_35"]);
                xml.Add("tns:K_36", r["K_36"]);
                xml.Add("tns:K_37", r["K_37"]);
                xml.Add("tns:K_38", r["K_38"]);
                xml.Add("tns:K_39", r["K_39"]);
                xml.Close("tns:SprzedazWiersz");
            }
            // The control block is written only when the count field is above zero, and it uses
            // the field values, not Rows.Count, so an edited count or total is written as edited.
            if (this["#LiczbaWierszySprzedazy"].AsInt > 0)
            {
                xml.Open("tns:SprzedazCtrl");
                xml.Add("tns:LiczbaWierszySprzedazy", this["#LiczbaWierszySprzedazy"].AsInt);
                xml.Add("tns:PodatekNalezny", this["#PodatekNalezny"].AsDecimal);
                xml.Close("tns:SprzedazCtrl");
            }
            // Purchase rows are written in the same way, in table order, from whatever the
            // purchase table holds.
            foreach (DataRow r in browserPodatekNaliczony.DataTable.Rows)
            {
                xml.Open("tns:ZakupWiersz");
                xml.Add("tns:LpZakupu", r["LpZakupu"]);
                xml.Add("tns:NrDostawcy", r["NrDostawcy"]);
                xml.Add("tns:NazwaDostawcy", r["NazwaDostawcy"]);
                xml.Add("tns:AdresDostawcy", r["AdresDostawcy"]);
                xml.Add("tns:DowodZakupu", r["DowodZakupu"]);
                xml.Add("tns:DataZakupu", r["DataZakupu"]);
                xml.Add("tns:DataWplywu", r["DataWplywu"]);
                xml.Add("tns:K_43", r["K_43"]);
                xml.Add("tns:K_44", r["K_44"]);
                xml.Add("tns:K_45", r["K_45"]);
                xml.Add("tns:K_46", r["K_46"]);
                xml.Add("tns:K_47", r["K_47"]);
                xml.Add("tns:K_48", r["K_48"]);
                xml.Add("tns:K_49", r["K_49"]);
                xml.Add("tns:K_50", r["K_50"]);
                xml.Close("tns:ZakupWiersz");
            }
            // Same rule as for sales: a zero purchase count leaves out the whole ZakupCtrl block.
            if (this["#LiczbaWierszyZakupow"].AsInt > 0)
            {
                xml.Open("tns:ZakupCtrl");
                xml.Add("tns:LiczbaWierszyZakupow", this["#LiczbaWierszyZakupow"].AsInt);
                xml.Add("tns:PodatekNaliczony", this["#PodatekNaliczony"].AsDecimal);
                xml.Close("tns:ZakupCtrl");
            }
            xml.Close("tns:JPK");
        }

    }

    /// <summary>
    /// Print handler for the declaration; printing it produces the XML output rather than a
    /// laid-out page.
    /// </summary>
    public class WydrukJPKVAT3 : WydrukFormularza
    {

        public WydrukJPKVAT3(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows) { }
        protected override void Wydruk()
        {
            // DrukujXML comes from the base print class and is the only step of this printout.
            DrukujXML();
        }

    }

}
