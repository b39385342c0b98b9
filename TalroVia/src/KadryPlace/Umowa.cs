/*
 * Maps numeric ID_ZATRUDNIENIE codes to contract groups with static tests. Codes 1-4 and 8 are
 * employment and 5-7 civil-law, with 5 and 7 as mandate and 6 as work contract. Pola builds a
 * comma-separated, alias-prefixed column list from the in-memory schemas of the employee,
 * contract, attendance and payout tables, for use in SELECT statements.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class Umowa
    {

        #region Gettery i settery
        public static bool Praca(object idZatrudnienie)
        {
            return (Utils.ToInt(idZatrudnienie) == 1 || 
                    Utils.ToInt(idZatrudnienie) == 2 || 
                    Utils.ToInt(idZatrudnienie) == 3 || 
                    Utils.ToInt(idZatrudnienie) == 4 || 
                    Utils.ToInt(idZatrudnienie) == 8);
        }

        public static bool CywilnoPrawna(object idZatrudnienie)
        {
            return (Utils.ToInt(idZatrudnienie) == 5 || 
                    Utils.ToInt(idZatrudnienie) == 6 || 
                    Utils.ToInt(idZatrudnienie) == 7);
        }

        public static bool Zlecenia(object idZatrudnienie)
        {
            return (Utils.ToInt(idZatrudnienie) == 5 || 
                    Utils.ToInt(idZatrudnienie) == 7);
        }

        public static bool Dzielo(object idZatrudnienie)
        {
            return (Utils.ToInt(idZatrudnienie) == 6);
        }


        /// <summary>
        /// True for codes 1, 2, 4, 5, 6 and 7; codes 3 and 8, and any other value, give false.
        /// </summary>
        public static bool CzasOkreslony(object idZatrudnienie)
        {
            return (CywilnoPrawna(idZatrudnienie) || 
                    Utils.ToInt(idZatrudnienie) == 2 || 
                    Utils.ToInt(idZatrudnienie) == 4 || 
                    Utils.ToInt(idZatrudnienie) == 1);
        }

        public static bool OkresProbny(object idZatrudnienie)
        {
            return (Utils.ToInt(idZatrudnienie) == 1);
        }

        public static bool OsobaWspolpracujaca(object idZatrudnienie)
        {
            return (Utils.ToInt(idZatrudnienie) == 8); 
        }

        /// <summary>
        /// Always lists every PRACOWNIK column as P.&lt;name&gt;, then adds U., O. and W. columns
        /// for the flags set, in that order. A column is skipped when its name is already listed
        /// under an earlier prefix followed by ", ". The order of the blocks decides which table's
        /// column wins.
        /// </summary>
        public static string Pola(bool umowa, bool obecnosc, bool wyplata, string polaDodatkowe = "")
        {
            string pola = "";

            foreach (DataColumn dataColumn in DataBase.DataSet.Tables["PRACOWNIK"].Columns)
            {
                if (pola.Length > 0)
                    pola += ", ";

                pola += "P." + dataColumn.ColumnName;
            }

            if (umowa)
            {
                foreach (DataColumn dataColumn in DataBase.DataSet.Tables["UMOWA"].Columns)
                {
                    if (pola.IndexOf("P." + dataColumn.ColumnName + ", ") < 0)
                        pola += ", U." + dataColumn.ColumnName;
                }
            }

            if (obecnosc)
            {
                foreach (DataColumn dataColumn in DataBase.DataSet.Tables["OBECNOSC"].Columns)
                {
                    if (pola.IndexOf("P." + dataColumn.ColumnName + ", ") < 0 && pola.IndexOf("U." + dataColumn.ColumnName + ", ") < 0)
                        pola += ", O." + dataColumn.ColumnName;
                }
            }

            if (wyplata)
            {
                foreach (DataColumn dataColumn in DataBase.DataSet.Tables["WYPLATA"].Columns)
                {
                    if (pola.IndexOf("P." + dataColumn.ColumnName + ", ") < 0 && pola.IndexOf("U." + dataColumn.ColumnName + ", ") < 0 && pola.IndexOf("O." + dataColumn.ColumnName + ", ") < 0)
                        pola += ", W." + dataColumn.ColumnName;
                }
            }

            // Extra fields are appended verbatim after a comma, with no duplicate check.
            if (!string.IsNullOrEmpty(polaDodatkowe))
                pola += ", " + polaDodatkowe;

            return pola;
        }
        #endregion Gettery i settery
    }
}
