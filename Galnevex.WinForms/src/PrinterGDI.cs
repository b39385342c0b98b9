using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Printer that draws onto a GDI+ Graphics: a page of the preview or of a PrintDocument. The
    /// sheet is A4 at 100 DPI, so a device unit is 1/100 inch; the caller sets Graphics (and
    /// GraphicsScale) before each page is prepared, its origin at the corner of the sheet.
    /// </summary>
    public class PrinterGDI : Printer
    {
        public const int Dpi = 100;

        private Graphics graphics;
        private float graphicsScale = 1;
        private float fontScale;
        private Graphics measureGraphics;
        private Dictionary<string, Font> fonts = new Dictionary<string, Font>();
        private StringFormat stringFormat;

        public PrinterGDI()
            : base(595.28f / 72 * Dpi, 841.89f / 72 * Dpi, Dpi, Dpi)
        {
            stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            Bitmap bitmap = new Bitmap(1, 1);
            bitmap.SetResolution(Dpi, Dpi);
            measureGraphics = Graphics.FromImage(bitmap);
            measureGraphics.PageUnit = GraphicsUnit.Pixel;
            measureGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        /// <summary>
        /// The surface of the page being prepared.
        /// </summary>
        public Graphics Graphics
        {
            get { return graphics; }
            set
            {
                graphics = value;
                fontScale = 0;
            }
        }

        /// <summary>
        /// Units of Graphics per device unit, by which positions and sizes are multiplied; fonts
        /// keep their size in points. A printer's Graphics is used in points (0.72 per 1/100 inch),
        /// the unit in which Mono places text whatever the page unit.
        /// </summary>
        public float GraphicsScale
        {
            get { return graphicsScale; }
            set
            {
                graphicsScale = value;
                fontScale = 0;
            }
        }

        /// <summary>
        /// Fonts are drawn at the size that measures on Graphics as the text measured when it was
        /// laid out: Mono's printing draws a font in points 100/72 too large.
        /// </summary>
        private float FontScale()
        {
            if (fontScale == 0)
            {
                const string sample = "Zażółć gęślą jaźń 0123456789";
                using (Font font = new Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Point))
                {
                    float laidOut = measureGraphics.MeasureString(sample, font, PointF.Empty, stringFormat).Width * graphicsScale;
                    float drawn = graphics.MeasureString(sample, font, PointF.Empty, stringFormat).Width;
                    fontScale = laidOut > 0 && drawn > 0 ? laidOut / drawn : 1;
                }
            }
            return fontScale;
        }

        /// <summary>
        /// Draws one page of the print manager (whose printer this is) on a new bitmap of the sheet
        /// scaled by zoom.
        /// </summary>
        public Bitmap PreparePage(PrintManager printManager, int pageNumber, float zoom)
        {
            Bitmap bitmap = new Bitmap(Math.Max(1, (int)(OriginalWidth * zoom)), Math.Max(1, (int)(OriginalHeight * zoom)));
            bitmap.SetResolution(Dpi, Dpi);
            using (Graphics pageGraphics = Graphics.FromImage(bitmap))
            {
                pageGraphics.PageUnit = GraphicsUnit.Pixel;
                pageGraphics.ScaleTransform(zoom, zoom);
                pageGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                pageGraphics.SmoothingMode = SmoothingMode.AntiAlias;
                pageGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                pageGraphics.Clear(Color.White);
                graphics = pageGraphics;
                try
                {
                    printManager.Prepare(pageNumber);
                }
                finally
                {
                    graphics = null;
                }
            }
            return bitmap;
        }

        public override void Clear()
        {
            if (graphics != null)
                graphics.Clear(Color.White);
        }

        /// <summary>
        /// Pen widths are taken as half points, as in the PDF: a table's 1 is a thin 0.5 pt line.
        /// </summary>
        private Pen Pen()
        {
            return new Pen(PenColor, PenWidth / 2f / 72f * Dpi * graphicsScale);
        }

        /// <summary>
        /// The current font, scaled by the given factor.
        /// </summary>
        private Font Font(float scale)
        {
            string key = FontFamily + "|" + FontSize + "|" + (int)FontStyle + "|" + scale;
            if (!fonts.TryGetValue(key, out Font font))
            {
                font = new Font(string.IsNullOrEmpty(FontFamily) ? "Arial" : FontFamily, FontSize * scale, FontStyle, GraphicsUnit.Point);
                fonts.Add(key, font);
            }
            return font;
        }

        protected override void HorizontalLineR(float left, float right, float top)
        {
            if (graphics == null)
                return;
            using (Pen pen = Pen())
                graphics.DrawLine(pen, left * graphicsScale, top * graphicsScale, right * graphicsScale, top * graphicsScale);
        }

        protected override void VerticalLineR(float left, float top, float bottom)
        {
            if (graphics == null)
                return;
            using (Pen pen = Pen())
                graphics.DrawLine(pen, left * graphicsScale, top * graphicsScale, left * graphicsScale, bottom * graphicsScale);
        }

        /// <summary>
        /// Fills the rectangle with the brush colour; a transparent brush draws nothing. Borders are
        /// drawn as lines by the callers.
        /// </summary>
        protected override void RectangleR(float left, float top, float width, float height)
        {
            if (graphics == null || BrushColor.A == 0)
                return;
            using (SolidBrush brush = new SolidBrush(BrushColor))
                graphics.FillRectangle(brush, left * graphicsScale, top * graphicsScale, width * graphicsScale, height * graphicsScale);
        }

        /// <summary>
        /// Draws one line of text with its top left corner at the point; DrawString has already
        /// applied the alignment.
        /// </summary>
        protected override void TextOutR(float left, float top, string text, float width, StringAlignment textAligmnent)
        {
            if (graphics == null)
                return;
            text = text.Replace("\r", "");
            if (text.Length == 0 || FontSize <= 0)
                return;
            using (SolidBrush brush = new SolidBrush(PenColor))
                graphics.DrawString(text, Font(FontScale()), brush, left * graphicsScale, top * graphicsScale, stringFormat);
        }

        /// <summary>
        /// The image is one made by the PrintImageDriver of this layer, a System.Drawing image.
        /// </summary>
        protected override void DrawImageR(float left, float top, object image, float width, float height)
        {
            if (graphics == null || !(image is Image))
                return;
            graphics.DrawImage((Image)image, left * graphicsScale, top * graphicsScale, width * graphicsScale, height * graphicsScale);
        }

        /// <summary>
        /// Width of the widest line in the current font. Like the measuring of the base printer, a
        /// positive maxWidth caps the result.
        /// </summary>
        public override float TextWidth(string text, float maxWidth = 100)
        {
            if (string.IsNullOrEmpty(text) || FontSize <= 0)
                return 0;
            Font font = Font(1);
            float width = 0;
            foreach (string line in text.Replace("\r", "").Split('\n'))
            {
                if (line.Length > 0)
                    width = Math.Max(width, measureGraphics.MeasureString(line, font, PointF.Empty, stringFormat).Width);
            }
            float result = ToVirtualWidth(width);
            if (maxWidth > 0 && result > maxWidth)
                result = maxWidth;
            return result;
        }
    }
}
