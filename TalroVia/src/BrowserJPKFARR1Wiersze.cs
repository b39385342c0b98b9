/*
 * Defines the lines grid (FakturaRRWiersz) of the JPK_FA_RR form, one row per purchased product.
 * Rows arrive from BrowserJPKFARR1Faktury.DodajDokument. After every insert, update or delete, the
 * owning JPK_FA_RR_1 editor recomputes its totals, and then the grid reopens.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class BrowserJPKFARR1Wiersze : ListaFormularza
    {
        public BrowserJPKFARR1Wiersze(EdytorFormularzy edytor) : base(edytor) { }

        protected override void Create()
        {
            this.TableName = "FakturaRRWiersz";
            // P_4C2 links a line to its invoice through the invoice number.
            this.AddColumn("P_4C2: Kolejny numer faktury, identyczny jak w polu P_4C1", "P_4C2", GridColumnType.String);
            this.AddColumn("P_5: Nazwa nabytego produktu rolnego", "P_5", GridColumnType.Text);
            this.AddColumn("P_6A: Jednostka miary nabytego produktu rolnego", "P_6A", GridColumnType.String);
            this.AddColumn("P_6B: Ilość nabytego produktu rolnego", "P_6B", GridColumnType.Amount);
            // DodajDokument leaves P_6C unset, and it is not among the default visible columns.
            this.AddColumn("P_6C: Oznaczenie (opis) klasy lub jakości tego produktu", "P_6C", GridColumnType.String);
            this.AddColumn("P_7: Cena jednostkowa nabytego produktu rolnego bez kwoty zryczałtowanego zwrotu podatku", "P_7", GridColumnType.Amount);
            this.AddColumn("P_8: Wartość nabytego produktu rolnego bez kwoty zryczałtowanego zwrotu podatku", "P_8", GridColumnType.Amount);
            this.AddColumn("P_9: Stawka zryczałtowanego zwrotu podatku [%]", "P_9", GridColumnType.Amount);
            this.AddColumn("P_10: Kwota zryczałtowanego zwrotu podatku od wartości nabytego produktu rolnego", "P_10", GridColumnType.Amount);
            this.SetDefaultVisible("P_4C2, P_5, P_6A, P_6B, P_7, P_8, P_9, P_10");
            // This is the only sum, at GridSums[0]. PrzeliczDeklaracje overwrites its caption and
            // value with the editor's line count and P_8 total.
            this.AddSum("Wartość wierszy faktur", "P_8", "zł");
            base.Create();
        }

        public override void AfterInsertUpdate()
        {
            ((JPK_FA_RR_1)this.Edytor).PodsumujEwidencje();
            // The grid is reopened only after the totals have been recomputed.
            this.Open();
        }

        public override void AfterDelete()
        {
            ((JPK_FA_RR_1)this.Edytor).PodsumujEwidencje();
            this.Open();
        }
    }
}
