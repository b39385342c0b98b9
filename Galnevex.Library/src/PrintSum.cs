/*
 * Prints a right-aligned amount and keeps running totals per column name in static dictionaries
 * shared by every PrintSum. Each Prepare adds its value to the current page sum, and
 * CalculateLastSum adds it to the carried-over total. The static getters format these totals as N2
 * text. ResetPageSum and ResetTotalSum swap in empty dictionaries, but only after a PrintSum has
 * been built since the last Clear.
 */
using System.Collections.Generic;
using System.Drawing;

#nullable disable
namespace Galnevex.Library
{
    public class PrintSum : PrintText
    {
        private static Dictionary<string, decimal> pageSum;
        private static Dictionary<string, decimal> lastSum;
        /// <summary>
        /// Set by every constructor and cleared only by Clear; it gates both reset methods.
        /// </summary>
        private static bool isSum;
        private string columnName;
        private decimal value;

        /// <summary>
        /// The base call and the body build the same text. A nonzero value with a positive fontSize
        /// shows as N2, so 1234.5 becomes "1,234.50" under an en-US culture. A zero or null value,
        /// or fontSize 0, shows empty, and fontSize 0 still passes size 8 to the base.
        /// </summary>
        public PrintSum(Printer printer, string columnName, object value, float width = 0, float margin = 0.5f, string fontFamily = "Arial", FontStyle fontStyle = FontStyle.Regular, int fontSize = 8)
            : base(printer, value != null && Utils.ToDecimal(value) != 0 && fontSize > 0 ? Utils.ToDecimal(value).ToString("N2") : "", width, margin, StringAlignment.Far, false, fontFamily, fontStyle, fontSize == 0 ? 8 : fontSize)
        {
            isSum = true;
            this.columnName = columnName;
            // Created by the first instance; nothing in this class sets them back to null.
            if (pageSum == null)
            {
                pageSum = new Dictionary<string, decimal>();
            }

            if (lastSum == null)
            {
                lastSum = new Dictionary<string, decimal>();
            }

            this.value = Utils.ToDecimal(value);
            if (value != null && this.value != 0 && fontSize > 0)
            {
                Text = this.value.ToString("N2");
            }
            else
            {
                Text = "";
            }
        }

        public override void Prepare(float left, float top)
        {
            // The value is added even when Text is empty, so an entry hidden by fontSize 0 still
            // counts.
            if (pageSum.ContainsKey(columnName))
            {
                pageSum[columnName] += value;
            }
            else
            {
                pageSum.Add(columnName, value);
            }

            base.Prepare(left, top);
        }

        public static string GetPageSum(string columnName)
        {
            if (pageSum != null && pageSum.ContainsKey(columnName) && pageSum[columnName] != 0)
                return pageSum[columnName].ToString("N2");
            else
                return "";
        }

        public static string GetLastSum(string columnName)
        {
            if (lastSum != null && lastSum.ContainsKey(columnName) && lastSum[columnName] != 0)
                return lastSum[columnName].ToString("N2");
            else
                return "";
        }

        public static string GetTotalSum(string columnName)
        {
            // Adds the last and page sums, so last 100 with page 50 gives "150.00". Without a last
            // entry, the page sum alone is used. A column missing from the page sums, or a total
            // of zero, yields an empty string.
            if (lastSum != null && pageSum != null && lastSum.ContainsKey(columnName) && pageSum.ContainsKey(columnName) && lastSum[columnName] + pageSum[columnName] != 0)
                return (lastSum[columnName] + pageSum[columnName]).ToString("N2");
            else if (lastSum != null && pageSum != null && !lastSum.ContainsKey(columnName) && pageSum.ContainsKey(columnName) && pageSum[columnName] != 0)
                return pageSum[columnName].ToString("N2");
            else
                return "";
        }

        public void CalculateLastSum()
        {
            if (lastSum.ContainsKey(columnName))
            {
                lastSum[columnName] += value;
            }
            else
            {
                lastSum.Add(columnName, value);
            }
        }

        public static void ResetPageSum()
        {
            if (isSum)
            {
                pageSum = new Dictionary<string, decimal>();
            }
        }

        public static void ResetTotalSum()
        {
            if (isSum)
            {
                lastSum = new Dictionary<string, decimal>();
            }
        }

        public static void Clear()
        {
            ResetPageSum();
            ResetTotalSum();
            // The resets run while isSum is still true. Then the flag drops, so later resets do
            // nothing until a new PrintSum is built.
            isSum = false;
        }

        public static bool IsSum
        {
            get
            {
                return isSum;
            }
        }
    }
}
