using System;
using System.Drawing;

namespace Galnevex.Library
{
    /// <summary>
    /// Layout helper that builds print objects for the printer of one PrintManager. The font name,
    /// the table border style and the header fill come from the "Printer" settings; every font size
    /// passes through the font scale.
    /// </summary>
    public class PrintFunctions
    {
        private PrintManager printManager;
        private FontScale fontScale;
        private string fontFamily;
        private int borderStyle;
        private int headerStyle;

        public PrintFunctions(PrintManager printManager)
        {
            this.printManager = printManager;
            this.fontScale = FontScale.Normal;
            // An empty font name falls back to Arial, the default of PrintText.
            this.fontFamily = Settings.ReadString("Printer", "Font.Name", "");
            if (this.fontFamily.Length == 0)
                this.fontFamily = "Arial";
            this.borderStyle = Settings.ReadInt("Printer", "Table.Boder", BorderStyles.TinyBorder);
            this.headerStyle = Settings.ReadInt("Printer", "Table.Header", HeaderStyles.Fill);
        }

        private Printer Printer
        {
            get { return printManager.Printer; }
        }

        /// <summary>
        /// Scales a font size: small prints 7/8 of it and large 5/4, so 8 pt becomes 7 or 10. Zero
        /// stays zero, which PrintSum uses to print nothing.
        /// </summary>
        private int Scale(int size)
        {
            double factor = 1;
            if (fontScale == FontScale.Small)
                factor = 0.875;
            else if (fontScale == FontScale.Large)
                factor = 1.25;
            return (int)Math.Round(size * factor, MidpointRounding.AwayFromZero);
        }

        public FontScale FontScale
        {
            get { return fontScale; }
            set { fontScale = value; }
        }

        public void SetFontScale(FontScale fontScale)
        {
            this.fontScale = fontScale;
        }

        /// <summary>
        /// Takes the value of the "Printer/Font.Size" setting, whose FontSize choices (small,
        /// medium, large) are numbered like FontScale.
        /// </summary>
        public void SetFontScale(int fontSize)
        {
            this.fontScale = (FontScale)fontSize;
        }

        /// <summary>
        /// Cell borders for the chosen table style: the row-lines style keeps only the top and bottom
        /// lines.
        /// </summary>
        public PrintCellBorders Borders
        {
            get
            {
                if (borderStyle == BorderStyles.RowLines)
                    return PrintCellBorders.Top | PrintCellBorders.Bottom;
                return PrintCellBorders.All;
            }
        }

        /// <summary>
        /// Background of table headers. DimGray is the colour PrintCell draws as a gradient.
        /// </summary>
        public Color Fill
        {
            get
            {
                if (headerStyle == HeaderStyles.Fill)
                    return Color.LightGray;
                if (headerStyle == HeaderStyles.Gradient)
                    return Color.DimGray;
                return Color.Transparent;
            }
        }

        public PrintText Text(string text, float width = 0, double margin = 0.5f, StringAlignment alignment = StringAlignment.Near, bool wordWrap = true, FontStyle font = FontStyle.Regular, int size = 8)
        {
            return new PrintText(Printer, text, width, (float)margin, alignment, wordWrap, fontFamily, font, Scale(size));
        }

        public PrintText BoldText(string text, float width = 0)
        {
            return Text(text, width, 0.5f, StringAlignment.Near, true, FontStyle.Bold, 8);
        }

        public PrintText LargeText(string text, float width = 0)
        {
            return Text(text, width, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 12);
        }

        public PrintText HeaderLarge(string text, float width = 100)
        {
            return Text(text, width, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 12);
        }

        public PrintText HeaderSmall(string text, float width = 100)
        {
            return Text(text, width, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8);
        }

        /// <summary>
        /// An empty line of the default size; it is narrow, so in a table it takes the width of
        /// its column and widens none.
        /// </summary>
        public PrintText Space()
        {
            return Text("");
        }

        /// <summary>
        /// A caption in regular type followed by its value in bold, side by side within the width. A
        /// colon is added to a caption that has none. The caption takes at most half the width and
        /// the value wraps in the rest; Far pushes the pair to the right edge and Center to the
        /// middle.
        /// </summary>
        public PrintObject DoubleText(string caption, string text, float width, StringAlignment alignment = StringAlignment.Near, int size = 8, bool wordWrap = true)
        {
            string label = caption.TrimEnd();
            if (label.Length > 0 && !label.EndsWith(":"))
                label += ":";

            PrintTable table = Cross();
            table.NewRow();
            if (text == null || text.Length == 0)
            {
                table.Add(Text(label, width, 0.5f, alignment, wordWrap, FontStyle.Regular, size));
                table.Close();
                return table;
            }

            float labelWidth = Text(label, 0, 0.5f, StringAlignment.Near, true, FontStyle.Regular, size).Width;
            if (labelWidth > width / 2)
                labelWidth = width / 2;
            float textWidth = Text(text, 0, 0.5f, StringAlignment.Near, wordWrap, FontStyle.Bold, size).Width;
            if (textWidth > width - labelWidth)
                textWidth = width - labelWidth;

            if (alignment == StringAlignment.Far)
            {
                table.Add(Text(label, width - textWidth, 0.5f, StringAlignment.Far, true, FontStyle.Regular, size));
                table.Add(Text(text, textWidth, 0.5f, StringAlignment.Far, wordWrap, FontStyle.Bold, size));
            }
            else if (alignment == StringAlignment.Center)
            {
                float padding = (width - labelWidth - textWidth) / 2;
                table.Add(Text(label, labelWidth + padding, 0.5f, StringAlignment.Far, true, FontStyle.Regular, size));
                table.Add(Text(text, textWidth + padding, 0.5f, StringAlignment.Near, wordWrap, FontStyle.Bold, size));
            }
            else
            {
                table.Add(Text(label, labelWidth, 0.5f, StringAlignment.Near, true, FontStyle.Regular, size));
                table.Add(Text(text, width - labelWidth, 0.5f, StringAlignment.Near, wordWrap, FontStyle.Bold, size));
            }
            table.Close();
            return table;
        }

        /// <summary>
        /// A table with borders in the configured style: bold borders are drawn twice as thick.
        /// </summary>
        public PrintTable Table()
        {
            return new PrintTable(Printer, borderStyle == BorderStyles.BoldBorder ? 2 : 1);
        }

        /// <summary>
        /// A layout table without borders, for placing blocks side by side.
        /// </summary>
        public PrintTable Cross()
        {
            return new PrintTable(Printer, 0);
        }

        public PrintSum Sum(string columnName, object value, float width = 0, float margin = 0.5f, FontStyle font = FontStyle.Regular, int size = 8)
        {
            return new PrintSum(Printer, columnName, value, width, margin, fontFamily, font, Scale(size));
        }

        public PrintPageSum PageSum(string columnName, float width = 0, float margin = 0.5f, FontStyle font = FontStyle.Regular, int size = 8)
        {
            return new PrintPageSum(Printer, columnName, width, margin, fontFamily, font, Scale(size));
        }

        public PrintTotalSum TotalSum(string columnName, float width = 0, float margin = 0.5f, FontStyle font = FontStyle.Regular, int size = 8)
        {
            return new PrintTotalSum(Printer, columnName, width, margin, fontFamily, font, Scale(size));
        }

        public PrintLastTotalSum LastTotalSum(string columnName, float width = 0, float margin = 0.5f, FontStyle font = FontStyle.Regular, int size = 8)
        {
            return new PrintLastTotalSum(Printer, columnName, width, margin, fontFamily, font, Scale(size));
        }
    }
}
