/*
 * Rewrites the LP column so that the rows of one month, quarter or year are numbered 1, 2, 3 … in
 * the given sort order. The rows are picked by the year and month of a date column, and all
 * updates run inside one database transaction.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Ksiegowosc
{
    public class Numerator
    {
        /// <summary>
        /// Builds the month list for a SQL IN clause; for example, quarter 3 has first month 7,
        /// which gives "7, 8, 9".
        /// </summary>
        private string MiesiaceKwartalu(int kwartal)
        {
            int pierwszyMiesiacKwartalu = ((kwartal - 1) * 3) + 1;
            return string.Format("{0}, {1}, {2}", pierwszyMiesiacKwartalu, pierwszyMiesiacKwartalu + 1, pierwszyMiesiacKwartalu + 2);
        }

        public void Przenumeruj(string tabela, int rodzajNumeracji, string filtr, string sortowanie, DateTime data)
        {
            DataTable dataTable = null;
            switch (rodzajNumeracji)
            {
                case Numer.MIESIECZNIE:
                    dataTable = DataBase.Select("*", tabela, string.Format("YEAR({0}) = {1} AND MONTH({2}) = {3}", filtr, data.Year, filtr, data.Month), sortowanie);
                    break;
                case Numer.KWARTALNIE:
                    dataTable = DataBase.Select("*", tabela, string.Format("YEAR({0}) = {1} AND MONTH({2}) IN ({3})", filtr, data.Year, filtr, MiesiaceKwartalu(Utils.MonthToQuarter(data.Month))), sortowanie);
                    break;
                case Numer.ROCZNIE:
                    dataTable = DataBase.Select("*", tabela, string.Format("YEAR({0}) = {1}", filtr, data.Year), sortowanie);
                    break;
            }
            // A rodzajNumeracji outside the three handled cases selects nothing, so the method
            // returns before any transaction starts.
            if (dataTable == null)
                return;
            DataBase.BeginTransaction();
            int i = 0;
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Each row enters edit mode before LP changes and is posted at once; LP follows
                // the row order given by sortowanie.
                dataRow.BeginEdit();
                dataRow["LP"] = ++i;
                DataBase.Post(dataRow);
            }
            DataBase.Commit();
        }
    }
}
