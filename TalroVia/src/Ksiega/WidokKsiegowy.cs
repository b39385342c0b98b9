/*
 * Adds a month-by-month period to a ledger browser. A derived view names its table and date column
 * through UstawDane, and Open limits the rows to the chosen year and month. Create builds the
 * period menu from the years present in the data and adds sums for visible Float columns, so
 * subclasses add their columns before calling it. The previous and next options move one month at
 * a time and cross year boundaries.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Ksiega
{
    public class WidokKsiegowy : Browser
    {
        private string filtr;
        private int rok;
        private int miesiac;

        protected override void Create()
        {
            // inicjuj domyślne wartości roku i miesiąca
            rok = DateTime.Now.Year;
            miesiac = DateTime.Now.Month;
            // sumy dla widocznych kolumn typu Float
            foreach (GridColumn gridColumn in GridColumns)
                if (gridColumn.Visible && gridColumn.GridColumnType == GridColumnType.Float)
                    AddSum(gridColumn.Caption, gridColumn.ColumnName, "zł");
            // pozycja "zmień miesiąc"
            DataRow drLata = DataBase.TopSelect("YEAR(MIN(" + filtr + ")) AS ROK_OD, YEAR(MAX(" + filtr + ")) AS ROK_DO", TableName);
            int rokOd = DateTime.Now.Year;
            int rokDo = DateTime.Now.Year;
            if (drLata != null && !(drLata["ROK_OD"] is DBNull) && !(drLata["ROK_DO"] is DBNull))
            {
                rokOd = Utils.ToInt(drLata["ROK_OD"]);
                rokDo = Utils.ToInt(drLata["ROK_DO"]);
            }
            Options RotyDoWyboru = new Options();
            for (int rokPetla = rokOd; rokPetla <= rokDo; rokPetla++)
            {
                Options MiesiaceDoWyboru = new Options();
                for (int miesiacPetla = 1; miesiacPetla <= 12; miesiacPetla++)
                {
                    // The tag packs year and month into one number, e.g. 2023 * 100 + 7 = 202307,
                    // which UstawOkresClick splits back with / 100 and % 100.
                    MiesiaceDoWyboru.Add(new EventHandler(UstawOkresClick), Utils.ToMonthString(miesiacPetla)).Tag = rokPetla * 100 + miesiacPetla;
                }
                RotyDoWyboru.Add(MiesiaceDoWyboru, rokPetla.ToString());
            }

            AddOption(PoprzedniClick, "", "back.png", "Poprzedni okres", "Control,Left");
            AddOption(RotyDoWyboru, "Zmień miesiąc", "calendar.png");
            AddOption(NastepnyClick, "", "forward.png", "Kolejny okres", "Control,Right");
            AddOptionSeparator();
            AddOption(OtworzZamknijClick, "Otwórz miesiąc", "lock.png");
        }

        protected void PoprzedniClick(object sender, EventArgs e)
        {
            // Going back from January moves to December of the previous year; NastepnyClick does
            // the reverse from December.
            miesiac--;
            if (miesiac == 0)
            {
                miesiac = 12;
                rok--;
            }
            Open();
        }

        protected void NastepnyClick(object sender, EventArgs e)
        {
            miesiac++;
            if (miesiac == 13)
            {
                miesiac = 1;
                rok++;
            }
            Open();
        }

        protected void UstawOkresClick(object sender, EventArgs e)
        {
            Option option = sender as Option;
            option.Check = true;
            rok = (int)option.Tag / 100;
            miesiac = (int)option.Tag % 100;
            Open();
        }

        protected void OtworzZamknijClick(object sender, EventArgs e)
        {
            Controller.Information("RIGHT");
        }

        /// <summary>
        /// Must be called before Create, since both Create and Open build SQL from filtr.
        /// </summary>
        protected void UstawDane(string tabela, string filtr)
        {
            TableName = tabela;
            SortColumn = "LP";
            SortLocked = true;
            this.filtr = filtr;
        }

        public override void Open()
        {
            // For July 2023 on DATA_UJECIA this gives YEAR(DATA_UJECIA) = 2023 AND
            // MONTH(DATA_UJECIA) = 7.
            SetWhere(10, string.Format("YEAR({0}) = {1} AND MONTH({2}) = {3}", filtr, rok, filtr, miesiac));
            SetInformation("Rok", rok.ToString(), "calendar.png");
            SetInformation("Miesiąc", Utils.ToMonthString(miesiac), "");
            base.Open();
        }
    }
}
