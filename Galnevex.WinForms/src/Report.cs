using System;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Bar chart of a report: one bar per row of the DataTable, the label from column 0 and the value
    /// from column 1, with a scale and grid on the left. When the bars don't fit the width, as many
    /// as fit are drawn from ScrollValue on, and ScrollVisible/ScrollMin/ScrollMax describe the
    /// scroll bar that pages through them.
    /// </summary>
    public class Report : Galnevex.Library.Report
    {
        private Graphics graphics;
        private Font font;
        private Rectangle area;
        private int slotWidth;
        private int barWidth;
        private double minimum;
        private double maximum;
        private double step;
        private int labelHeight;

        public Report()
        {
        }

        /// <summary>
        /// Pixels per unit of value.
        /// </summary>
        private double Ratio
        {
            get { return area.Height / (maximum - minimum); }
        }

        /// <summary>
        /// Vertical position of the zero line.
        /// </summary>
        private double Zero
        {
            get { return area.Bottom - (0 - minimum) * Ratio; }
        }

        /// <summary>
        /// Draws the chart on the image, a Bitmap of at least width × height.
        /// </summary>
        public override void PrepareChart(object image, int width, int height)
        {
            using (graphics = Graphics.FromImage((Image)image))
            using (font = new Font(SystemFonts.DefaultFont.FontFamily, 8f))
            {
                graphics.Clear(Color.White);
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                if (DataTable == null)
                    return;

                double low = 0, high = 0;
                foreach (DataRow row in DataTable.Rows)
                {
                    double value = (double)row[1].ToDecimal();
                    low = Math.Min(low, value);
                    high = Math.Max(high, value);
                }
                step = NiceStep((high - low) / 5);
                minimum = Math.Floor(low / step) * step;
                maximum = Math.Ceiling(high / step) * step;
                if (maximum <= minimum)
                    maximum = minimum + step;

                labelHeight = (int)Math.Ceiling(font.GetHeight(graphics));
                int labelWidth = (int)Math.Ceiling(Math.Max(graphics.MeasureString(maximum.ToCurrencyString(), font).Width, graphics.MeasureString(minimum.ToCurrencyString(), font).Width));
                area = new Rectangle(labelWidth + 10, labelHeight + 10, Math.Max(1, width - labelWidth - 20), Math.Max(1, height - 4 * labelHeight - 20));

                // Bars are at least as wide as a few letters; those that don't fit are paged.
                int count = DataTable.Rows.Count;
                int visible = Math.Max(1, area.Width / Math.Max(1, (int)graphics.MeasureString("00 000,00", font).Width + 10));
                visible = Math.Min(visible, Math.Max(1, count));
                slotWidth = area.Width / visible;
                barWidth = Math.Max(1, Math.Min(slotWidth * 2 / 3, 60));
                ScrollVisible = count > visible;
                ScrollMin = 0;
                ScrollMax = Math.Max(0, count - visible);
                if (FirstDraw)
                {
                    ScrollValue = 0;
                    FirstDraw = false;
                }
                ScrollValue = Math.Max(ScrollMin, Math.Min(ScrollValue, ScrollMax));

                DrawGrid();
                DrawVerticalLabel();
                for (int index = ScrollValue; index < Math.Min(count, ScrollValue + visible); index++)
                {
                    DataRow row = DataTable.Rows[index];
                    double value = (double)row[1].ToDecimal();
                    double left = area.Left + (index - ScrollValue) * slotWidth + (slotWidth - barWidth) / 2;
                    double barHeight = Math.Abs(value) * Ratio;
                    double sign = value < 0 ? -1 : 1;
                    DrawBar(left, barHeight, sign);
                    string argument = row[0] is DateTime ? row[0].ToDateString() : Convert.ToString(row[0]);
                    DrawHorizontalLabel(left, barHeight * sign, argument, value);
                }
                using (Pen pen = new Pen(Color.Black))
                    graphics.DrawLine(pen, area.Left, (float)Zero, area.Right, (float)Zero);
            }
            graphics = null;
            font = null;
        }

        /// <summary>
        /// A step of 1, 2 or 5 times a power of ten, not less than the given one.
        /// </summary>
        private static double NiceStep(double rough)
        {
            if (rough <= 0)
                return 1;
            double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            foreach (double factor in new double[] { 1, 2, 5, 10 })
            {
                if (factor * power >= rough)
                    return factor * power;
            }
            return 10 * power;
        }

        /// <summary>
        /// A bar from the zero line, up for a positive sign and down for a negative one.
        /// </summary>
        protected override void DrawBar(double left, double height, double sign)
        {
            float top = (float)(sign >= 0 ? Zero - height : Zero);
            using (Brush brush = new SolidBrush(sign >= 0 ? Color.SteelBlue : Color.IndianRed))
                graphics.FillRectangle(brush, (float)left, top, barWidth, (float)Math.Max(height, 0));
            using (Pen pen = new Pen(Color.DarkSlateGray))
                graphics.DrawRectangle(pen, (float)left, top, barWidth, (float)Math.Max(height, 0));
        }

        /// <summary>
        /// The value over the bar (under it when negative) and the argument under the chart; height
        /// carries the sign of the value.
        /// </summary>
        protected override void DrawHorizontalLabel(double left, double height, string argument, double value)
        {
            float center = (float)(left + barWidth / 2.0);
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                float valueTop = (float)(height >= 0 ? Zero - height - labelHeight : Zero - height);
                graphics.DrawString(value.ToCurrencyString(), font, Brushes.Black, new RectangleF(center - slotWidth / 2f, valueTop, slotWidth, labelHeight), format);
                graphics.DrawString(argument ?? "", font, Brushes.Black, new RectangleF(center - slotWidth / 2f, area.Bottom + 4, slotWidth, labelHeight * 3), format);
            }
        }

        /// <summary>
        /// The values of the grid lines on the left of the chart.
        /// </summary>
        protected override void DrawVerticalLabel()
        {
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Far;
                format.LineAlignment = StringAlignment.Center;
                for (double value = minimum; value <= maximum + step / 2; value += step)
                {
                    float top = (float)(area.Bottom - (value - minimum) * Ratio);
                    graphics.DrawString(value.ToCurrencyString(), font, Brushes.Black, new RectangleF(0, top - labelHeight, area.Left - 4, labelHeight * 2), format);
                }
            }
        }

        /// <summary>
        /// Horizontal lines at each step of the scale and the frame of the chart.
        /// </summary>
        protected override void DrawGrid()
        {
            using (Pen pen = new Pen(Color.Gainsboro))
            {
                for (double value = minimum; value <= maximum + step / 2; value += step)
                {
                    float top = (float)(area.Bottom - (value - minimum) * Ratio);
                    graphics.DrawLine(pen, area.Left, top, area.Right, top);
                }
            }
            using (Pen pen = new Pen(Color.Gray))
                graphics.DrawRectangle(pen, area);
        }
    }
}
