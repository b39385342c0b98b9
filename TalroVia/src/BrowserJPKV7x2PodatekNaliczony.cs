/*
 * Defines the editable grid of purchase rows for the JPK_V7 form, bound to the ZakupWiersz table
 * with one column per field and a sum labelled Podatek naliczony. After every insert, update or
 * delete, the rows are re-sorted by purchase date and renumbered 1..n in LpZakupu. The owning
 * editor, which must be a JPK_V7x_2 or the as cast yields null and the call throws, then resums
 * rows and recalculates the declaration.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia
{
    public class BrowserJPKV7x2PodatekNaliczony : ListaFormularza
    {
        public BrowserJPKV7x2PodatekNaliczony(EdytorFormularzy edytor) : base(edytor) { }

        protected override void Create()
        {
            TableName = "ZakupWiersz";
            SortColumn = "LpZakupu";


            AddColumn("LpZakupu: Lp. wiersza ewidencji", "LpZakupu", GridColumnType.Integer);
            AddColumn("KodKrajuNadaniaTIN: Kod kraju nadania numeru, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej", "KodKrajuNadaniaTIN", GridColumnType.Text);
            AddColumn("NrDostawcy: Numer, za pomocą którego dostawca lub usługodawca jest zidentyfikowany na potrzeby podatku lub podatku od wartości dodanej (wyłącznie kod cyfrowo-literowy)", "NrDostawcy", GridColumnType.Text);
            AddColumn("NazwaDostawcy: Imię i nazwisko lub nazwa dostawcy lub usługodawcy", "NazwaDostawcy", GridColumnType.Text);
            AddColumn("DowodZakupu: Numer dowodu zakupu", "DowodZakupu", GridColumnType.Text);
            AddColumn("DataZakupu: Data wystawienia dowodu zakupu", "DataZakupu", GridColumnType.Date);
            AddColumn("DataWplywu: Data wpływu dowodu zakupu", "DataWplywu", GridColumnType.Date);
            // DokumentZakupu takes a TypDokumentuZakupu instance as its cell type. IMP is the only
            // Template column, and the K_ columns and ZakupVAT_Marza are all Money cells.
            AddColumn("DokumentZakupu: Oznaczenie dowodu zakupu", "DokumentZakupu", new TypDokumentuZakupu());
            AddColumn("IMP: Oznaczenie dotyczące podatku naliczonego z tytułu importu towarów, w tym importu towarów rozliczanego zgodnie z art. 33a ustawy", "IMP", GridColumnType.Template);
            AddColumn("K_40: Wartość netto wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "K_40", GridColumnType.Money);
            AddColumn("K_41: Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "K_41", GridColumnType.Money);
            AddColumn("K_42: Wartość netto wynikająca z nabycia pozostałych towarów i usług", "K_42", GridColumnType.Money);
            AddColumn("K_43: Wysokość podatku naliczonego przysługująca do odliczenia z podstaw określonych w art. 86 ust. 2 ustawy, na warunkach określonych w ustawie wynikająca z nabycia pozostałych towarów i usług", "K_43", GridColumnType.Money);
            AddColumn("K_44: Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia towarów i usług zaliczanych u podatnika do środków trwałych", "K_44", GridColumnType.Money);
            AddColumn("K_45: Wysokość podatku naliczonego wynikająca z korekt podatku naliczonego, o których mowa w art. 90a-90c oraz art. 91 ustawy, z tytułu nabycia pozostałych towarów i usług", "K_45", GridColumnType.Money);
            AddColumn("K_46: Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 1 ustawy", "K_46", GridColumnType.Money);
            AddColumn("K_47: Wysokość podatku naliczonego wynikająca z korekty podatku naliczonego, o której mowa w art. 89b ust. 4 ustawy", "K_47", GridColumnType.Money);
            AddColumn("ZakupVAT_Marza: Kwota nabycia towarów i usług nabytych od innych podatników dla bezpośredniej korzyści turysty, a także nabycia towarów używanych, dzieł sztuki, przedmiotów kolekcjonerskich i antyków związanych ze sprzedażą opodatkowaną na zasadzie marży zgodnie z art. 120 ustawy", "ZakupVAT_Marza", GridColumnType.Money);
            AddSum("Podatek naliczony", "", "zł", "");

            base.Create();
        }

        /// <summary>
        /// Insert, edit and delete all rebuild the numbering, which keeps LpZakupu contiguous and
        /// in purchase-date order.
        /// </summary>
        public override void AfterInsertUpdate()
        {
            Przenumeruj();
        }

        public override void AfterDelete()
        {
            Przenumeruj();
        }

        private void Przenumeruj()
        {
            // Sorts by DataZakupu, not DataWplywu. ToTable turns the sorted view into a new table,
            // so Rows itself is in date order before numbering. For example, rows dated the 10th,
            // 2nd and 7th get Lp 3, 1 and 2.
            DataTable.DefaultView.Sort = "DataZakupu";
            DataTable = DataTable.DefaultView.ToTable();

            int lp = 1;
            foreach (DataRow row in DataTable.Rows)
            {
                row.BeginEdit();
                row["LpZakupu"] = lp++;
                row.EndEdit();
            }

            (Edytor as JPK_V7x_2).PodsumujWiersze();
            (Edytor as JPK_V7x_2).PrzeliczDeklaracje();
        }
    }
}
