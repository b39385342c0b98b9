/*
 * Prints a one-page summary of a single contract as caption and value pairs, using the column
 * definitions and formatting of a BrowserUmowy browser. LoadData creates the browser and loads its
 * settings. CreatePrint depends on that, because it walks umowy.GridColumns and formats each value
 * through Wartosc, which in turn uses the browser.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Wydruk informacji o danej umowie.
    /// </summary>
    public class WydrukInformacje : PrintModule
    {
        #region Constructors

        /// <summary>
        /// Tworzy nowa instancje klasy WydrukInformacje.
        /// </summary>
        public WydrukInformacje(PrintManager printManager, System.Collections.ObjectModel.Collection<System.Data.DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        #endregion

        #region Protected methods

        protected override void LoadData()
        {
            // The browser is used only for its column list and value formatting, and LoadSettings
            // supplies the captions, visibility and column types that CreatePrint filters on.
            umowy = new BrowserUmowy();
            umowy.LoadSettings();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Rozpoczyna tworzenie wydruku.
        /// </summary>
        public override void CreatePrint()
        {
            BeginDocument();

            // Only the first row passed to the constructor is printed, so the collection must hold
            // at least one row.
            DataRow dane = DataRows[0];

            if (License.IsMultiDataBase)
            {
                // Trim removes the space left over when the first name or surname is empty. For
                // example, an empty IMIE and a surname "X" give " X", which becomes "X".
                Title = (dane["IMIE"]?.ToString() + " " + dane["NAZWISKO"]?.ToString()).Trim() + " - " + Settings.ReadString("DaneFirmy", "NazwaFirmy", "");
            }
            else
            {
                Title = (dane["IMIE"]?.ToString() + " " + dane["NAZWISKO"]?.ToString()).Trim();
            }
            PrintTable tabela = PrintFunctions.Table();
            foreach (GridColumn column in umowy.GridColumns)
            {
                // A column is printed only if the browser shows it, it is not of type Columns, and
                // the row's table actually has a column with that name. Grid columns absent from
                // the data are skipped, not shown empty.
                if (column.Visible && column.GridColumnType != GridColumnType.Columns && dane.Table.Columns.Contains(column.ColumnName))
                {
                    tabela.NewRow();
                    tabela.Add(PrintFunctions.Text(column.Caption, 50, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Regular, 8));
                    tabela.Add(PrintFunctions.Text(Wartosc(dane, column), 50, 0.5f, System.Drawing.StringAlignment.Near, true, System.Drawing.FontStyle.Bold, 8));
                }
            }
            tabela.Close();

            PrintManager.Add(PrintFunctions.Text(Title, 100, 0, System.Drawing.StringAlignment.Center, true, System.Drawing.FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(tabela);

            EndDocument();
        }

        /// <summary>
        /// For CheckBox and NegativeCheckBox columns, a value that converts to false prints as a
        /// single space. Every other value, including a true checkbox, is formatted by the
        /// browser's RowValueAsString.
        /// </summary>
        private string Wartosc(DataRow dane, GridColumn column)
        {
            if ((column.GridColumnType == GridColumnType.CheckBox) || (column.GridColumnType == GridColumnType.NegativeCheckBox))
            {
                if (!Utils.ToBool(dane[column.ColumnName])) return " ";
            }
            return umowy.RowValueAsString(dane, column.ColumnName);
        }

        #endregion

        #region Private fields

        private BrowserUmowy umowy;

        #endregion
    }
}
