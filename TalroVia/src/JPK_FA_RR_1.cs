/*
 * Builds the JPK_FA_RR statement editor. Its sections hold the header and taxpayer fields, the
 * invoices grid, the lines grid and the summary fields. The constructor wires the two grids
 * together, and SetDefault fills the taxpayer data from the DaneFirmy settings. Whenever either
 * grid changes, the grid calls PodsumujEwidencje, which derives the period from the invoice dates,
 * stores the counts and totals, and pushes them into the grid sum captions. BuildXML then writes
 * the header, the taxpayer, every invoice, every line and the two control blocks from these fields
 * and grid rows.
 */
using Galnevex.Library;
using TalroVia.Classes.FormularzeElektroniczne;
using System;
using System.Collections.ObjectModel;
using System.Data;

namespace TalroVia
{
    public class JPK_FA_RR_1 : EdytorFormularzy
    {
        private BrowserJPKFARR1Faktury faktury;
        private BrowserJPKFARR1Wiersze wiersze;

        public JPK_FA_RR_1(Editor editor) : base(editor)
        {
            // The lines grid must exist first, because the invoices grid takes it in its
            // constructor and adds loaded lines to it.
            this.wiersze = new BrowserJPKFARR1Wiersze(this);
            this.faktury = new BrowserJPKFARR1Faktury(this, this.wiersze);
        }

        public override void Create()
        {
            this.AddSection("JPK_FA_RR");
            this.AddSeparator("MIEJSCE I CEL SKŁADANIA JPK");
            // SetDefault sets this field to 1.
            this.AddDataField("Cel złożenia", "#CelZlozenia", new CelZlozenia(), true, null);
            this.AddDataField("Data początkowa", "#DataOd", EditorFieldType.Date);
            this.AddDataField("Data końcowa", "#DataDo", EditorFieldType.Date);
            // A lookup on URZAD_SKARBOWY that stores KOD, displays NAZWA and sorts by NAZWA.
            this.AddDataField("Urząd skarbowy", "#KodUrzedu", "KOD", "NAZWA", "URZAD_SKARBOWY", "", "NAZWA", true, null, "", false);
            this.AddSeparator("DANE IDENTYFIKACYJNE PODATNIKA");
            this.AddDataField("NIP", "#NIP", EditorFieldType.Nip);
            this.AddDataField("Pełna nazwa", "#PelnaNazwa", EditorFieldType.Text, true, 240);
            this.AddDataField("Województwo", "#Wojewodztwo", EditorFieldType.Text, true, 36);
            this.AddDataField("Powiat", "#Powiat", EditorFieldType.Text, true, 36);
            this.AddDataField("Gmina", "#Gmina", EditorFieldType.Text, true, 36);
            this.AddDataField("Nazwa ulicy", "#Ulica", EditorFieldType.Text, false, 65);
            this.AddDataField("Numer budynku", "#NrDomu", EditorFieldType.Text, true, 9);
            this.AddDataField("Numer lokalu", "#NrLokalu", EditorFieldType.Text, false, 10);
            this.AddDataField("Nazwa miejscowości", "#Miejscowosc", EditorFieldType.Text, true, 56);
            this.AddDataField("Kod pocztowy", "#KodPocztowy", EditorFieldType.Text, true, 8);
            this.AddSection("Faktury RR", this.faktury, false);
            this.AddSection("Wiersze faktur RR", this.wiersze, false);
            this.AddSection("Podsumowanie");
            // PodsumujEwidencje writes these four fields, and BuildXML copies them into the
            // control blocks.
            this.AddDataField("Liczba faktur, w okresie którego dotyczy JPK_FA_RR", "#LiczbaFakturRR", EditorFieldType.Counter);
            this.AddDataField("Łączna wartość kolumny P_12_1 w okresie, którego dotyczy JPK_FA_RR", "#WartoscFakturRR", EditorFieldType.MoneyPLN);
            this.AddDataField("Liczba wierszy faktur, w okresie którego dotyczy JPK_FA_RR", "#LiczbaWierszyFakturRR", EditorFieldType.Counter);
            this.AddDataField("Łączna wartość kolumny P_8 tabeli FakturaRRWiersz w okresie, którego dotyczy JPK_FA_RR", "#WartoscWierszyFakturRR", EditorFieldType.MoneyPLN);
            // Both grids receive the same stored XML string, after all sections are added.
            this.faktury.XML = this["XML"].AsString;
            this.wiersze.XML = this["XML"].AsString;
        }

        public override void SetDefault()
        {
            // ParserAdres splits the Adres setting into street, building and unit for Ulica,
            // NrDomu and NrLokalu. The town and postal code come from their own settings.
            ParserAdres parserAdres = new ParserAdres(Settings.ReadString("DaneFirmy", "Adres", ""));
            this["#CelZlozenia"].Value = 1;
            this["#NIP"].Value = Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "NIP", ""));
            this["#PelnaNazwa"].Value = Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            this["#KodKraju"].Value = "PL";
            this["#Wojewodztwo"].Value = Settings.ReadString("DaneFirmy", "Wojewodztwo", "");
            this["#Powiat"].Value = Settings.ReadString("DaneFirmy", "Powiat", "");
            this["#Gmina"].Value = Settings.ReadString("DaneFirmy", "Gmina", "");
            this["#Ulica"].Value = parserAdres.Ulica;
            this["#NrDomu"].Value = parserAdres.Budynek;
            this["#NrLokalu"].Value = parserAdres.Lokal;
            this["#Miejscowosc"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
            this["#KodPocztowy"].Value = Settings.ReadString("DaneFirmy", "Kod", "");
            this["#Poczta"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
        }

        /// <summary>
        /// Recomputes the period and the summary fields from the current grid rows. For example,
        /// invoices acquired on days 5 and 20 of a month give DataOd day 5 and DataDo day 20.
        /// </summary>
        public void PodsumujEwidencje()
        {
            // These start values mark the period as unset. With no invoices, the period is left as
            // it was.
            DateTime dataOd = new DateTime(2100, 12, 31);
            DateTime dataDo = new DateTime(1900, 12, 31);
            foreach (DataRow row in this.faktury.DataTable.Rows)
            {
                // The period follows the acquisition date P_4A; the issue date P_4B plays no part.
                DateTime dataNabycia = Utils.ToDateTime(row["P_4A"]);
                if (dataNabycia < dataOd)
                    dataOd = dataNabycia;
                if (dataNabycia > dataDo)
                    dataDo = dataNabycia;
            }
            if (this.faktury.DataTable.Rows.Count > 0)
            {
                this["#DataOd"].Value = dataOd;
                this["#DataDo"].Value = dataDo;
            }
            // The invoice total sums P_12_1 (gross, including the refund), even though the
            // invoices grid registers its sum on P_11_1.
            this["#WartoscFakturRR"].Value = Utils.ToDecimal(DataFunctions.Sums(this.faktury.DataTable, "P_12_1", "")["P_12_1"]);
            this["#LiczbaFakturRR"].Value = this.faktury.DataTable.Rows.Count;
            this["#WartoscWierszyFakturRR"].Value = Utils.ToDecimal(DataFunctions.Sums(this.wiersze.DataTable, "P_8", "")["P_8"]);
            this["#LiczbaWierszyFakturRR"].Value = this.wiersze.DataTable.Rows.Count;
            // Called last, so the captions show the values just stored.
            this.PrzeliczDeklaracje();
        }

        /// <summary>
        /// Copies the summary fields into GridSums[0] of each grid, which is the one sum each grid
        /// registers in its Create.
        /// </summary>
        private void PrzeliczDeklaracje()
        {
            this.faktury.GridSums[0].Caption = "Wartość faktur (" + this["#LiczbaFakturRR"].AsString + " faktur)";
            this.faktury.GridSums[0].Value = this["#WartoscFakturRR"].AsDecimal;
            this.wiersze.GridSums[0].Caption = "Wartość wierszy faktur (" + this["#LiczbaWierszyFakturRR"].AsString + " faktur)";
            this.wiersze.GridSums[0].Value = this["#WartoscWierszyFakturRR"].AsDecimal;
        }

        /// <summary>
        /// Changing either period date reopens both grids. Any other field change only refreshes
        /// the sum captions and values.
        /// </summary>
        public override void ValueChanged(EditorField editorField)
        {
            if (editorField.ColumnName == "#DataOd" || editorField.ColumnName == "#DataDo")
            {
                this.faktury.Open();
                this.wiersze.Open();
            }
            else
                this.PrzeliczDeklaracje();
        }

        /// <summary>
        /// Writes the elements in a fixed order: header, taxpayer, invoices, invoice control,
        /// lines, line control. The control counts and totals come from the summary fields and are
        /// not recomputed here, so they match the rows only if PodsumujEwidencje ran after the last
        /// grid change.
        /// </summary>
        public override void BuildXML(XMLBuilder xml)
        {
            xml.Open("tns:JPK", "xmlns", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/", "xmlns:tns", "http://jpk.mf.gov.pl/wzor/2019/08/12/08121/");
            xml.Open("tns:Naglowek");
            xml.Add("tns:KodFormularza", "JPK_FA_RR", "kodSystemowy", "JPK_FA_RR (1)", "wersjaSchemy", "1-0");
            xml.Add("tns:WariantFormularza", 1);
            xml.Add("tns:CelZlozenia", this["#CelZlozenia"].AsString);
            xml.Add("tns:DataWytworzeniaJPK", Utils.ToDateTimeJPKString());
            // The period is taken from the fields, whether PodsumujEwidencje set it from the P_4A
            // dates or the user typed it.
            xml.Add("tns:DataOd", Utils.ToDateString(this["#DataOd"].AsDateTime));
            xml.Add("tns:DataDo", Utils.ToDateString(this["#DataDo"].AsDateTime));
            xml.Add("tns:DomyslnyKodWaluty", "PLN");
            xml.Add("tns:KodUrzedu", this["#KodUrzedu"].AsString);
            xml.Close("tns:Naglowek");
            xml.Open("tns:Podmiot1");
            xml.Open("tns:IdentyfikatorPodmiotu");
            xml.Add("NIP", this["#NIP"].AsString);
            xml.Add("PelnaNazwa", this["#PelnaNazwa"].AsString);
            xml.Close("tns:IdentyfikatorPodmiotu");
            xml.Open("tns:AdresPodmiotu");
            // The country code is fixed to PL here; the #KodKraju field is not read.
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

            // DataTable.Rows is a non-generic collection, hence the cast to DataRow.
            foreach (var x in faktury.DataTable.Rows)
            {
                var row = (DataRow)x;

                // Every invoice and line element carries the attribute typ="G".
                xml.Open("tns:FakturaRR", "typ", "G");
                xml.Add("tns:P_1A", row["P_1A"]);
                xml.Add("tns:P_1B", row["P_1B"]);
                xml.Add("tns:P_1C", row["P_1C"]);
                xml.Add("tns:P_1D", row["P_1D"]);
                xml.Add("tns:P_2A", row["P_2A"]);
                xml.Add("tns:P_2B", row["P_2B"]);
                // The signature blocks are built from the supplier name P_1A (serial "1") and the
                // buyer name P_1C (serial "2"). The P_3A and P_3B grid columns are not read.
                xml.Open("tns:P_3A");
                xml.Add("tns:NumerSeryjny", "1");
                xml.Add("tns:Wystawca", row["P_1A"]);
                xml.Add("tns:Posiadacz", row["P_1A"]);
                xml.Close("tns:P_3A");
                xml.Open("tns:P_3B");
                xml.Add("tns:NumerSeryjny", "2");
                xml.Add("tns:Wystawca", row["P_1C"]);
                xml.Add("tns:Posiadacz", row["P_1C"]);
                xml.Close("tns:P_3B");
                xml.Add("tns:P_4A", Utils.ToDateString(row["P_4A"]));
                xml.Add("tns:P_4B", Utils.ToDateString(row["P_4B"]));
                xml.Add("tns:P_4C1", row["P_4C1"]);
                xml.Add("tns:P_11_1", Utils.ToDoubleStringDot(row["P_11_1"], 2));
                xml.Add("tns:P_11_2", Utils.ToDoubleStringDot(row["P_11_2"], 2));
                xml.Add("tns:P_12_1", Utils.ToDoubleStringDot(row["P_12_1"], 2));
                xml.Add("tns:P_12_2", row["P_12_2"]);
                xml.Add("tns:P_116_3", Utils.ToBoolString(row["P_116_3"]));
                xml.Add("tns:RodzajFaktury", row["RodzajFaktury"]);
                xml.Close("tns:FakturaRR");
            }

            // The invoice control block holds the invoice count and the P_12_1 total.
            xml.Open("tns:FakturaRRCtrl");
            xml.Add("tns:LiczbaFakturRR", this["#LiczbaFakturRR"].AsString);
            xml.Add("tns:WartoscFakturRR", Utils.ToDoubleStringDot(this["#WartoscFakturRR"].Value, 2));
            xml.Close("tns:FakturaRRCtrl");

            foreach (var x in wiersze.DataTable.Rows)
            {
                var row = (DataRow)x;

                xml.Open("tns:FakturaRRWiersz", "typ", "G");
                xml.Add("tns:P_4C2", row["P_4C2"]);
                // The product name is cut to 255 characters.
                xml.Add("tns:P_5", Utils.Substring(row["P_5"], 255));
                xml.Add("tns:P_6A", row["P_6A"]);
                // The quantity, price, value, rate and refund of a line are written as raw cell
                // values, unlike the formatted invoice amounts.
                xml.Add("tns:P_6B", row["P_6B"]);
                // P_6C is written from the P_6C column in the grid.
                xml.Add("tns:P_6C", row["P_6C"]);
                xml.Add("tns:P_7", row["P_7"]);
                xml.Add("tns:P_8", row["P_8"]);
                xml.Add("tns:P_9", row["P_9"]);
                xml.Add("tns:P_10", row["P_10"]);
                xml.Close("tns:FakturaRRWiersz");
            }

            // The line control block holds the line count and the P_8 total.
            xml.Open("tns:FakturaRRWierszCtrl");
            xml.Add("tns:LiczbaWierszyFakturRR", this["#LiczbaWierszyFakturRR"].AsString);
            xml.Add("tns:WartoscWierszyFakturRR", Utils.ToDoubleStringDot(this["#WartoscWierszyFakturRR"].Value, 2));
            xml.Close("tns:FakturaRRWierszCtrl");
            xml.Close("tns:JPK");
        }
    }
}
