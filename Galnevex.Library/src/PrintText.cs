/*
 * A block of text measured when built and drawn on Prepare with its own font, alignment, wrapping
 * and inner margin. Font settings live on the Printer, so they are set both before measuring and
 * before drawing. Width is capped at 100, and Height comes from measuring the text inside the
 * margins.
 */
using System.Drawing;

#nullable disable
namespace Galnevex.Library
{
    public class PrintText : PrintObject
    {
        private string text;
        private StringAlignment stringAlignment;
        private bool wordWrap;
        private string fontFamily;
        private int fontSize;
        private FontStyle fontStyle;
        private float margin;

        public PrintText(Printer printer, string text, float width = 0, float margin = 0.5f, StringAlignment stringAlignment = StringAlignment.Near, bool wordWrap = true, string fontFamily = "Arial", FontStyle fontStyle = FontStyle.Regular, int fontSize = 8)
            : base(printer, 0, 0)
        {
            this.text = text;
            this.stringAlignment = stringAlignment;
            this.wordWrap = wordWrap;
            this.fontStyle = fontStyle;
            this.fontSize = fontSize;
            this.fontFamily = fontFamily;
            this.margin = margin;
            // The Printer font must match this text before TextWidth and TextHeight are called
            // below.
            Printer.FontFamily = fontFamily;
            Printer.FontSize = fontSize;
            Printer.FontStyle = fontStyle;
            // Width 0 means fit the text: with margin 0.5, the text is measured in 99 and 1 is
            // added back. A width of 100 or more becomes 100.
            if (width == 0)
            {
                Width = printer.TextWidth(text, 100 - 2 * margin) + 2 * margin;
            }
            else if (width < 100)
            {
                Width = width;
            }
            else
            {
                Width = 100;
            }

            // Assigning Width already ran the overriding setter; this line then sets Height
            // outright. Without wrapping, the text is measured across 100 minus both margins
            // rather than Width.
            if (wordWrap)
                Height = printer.TextHeight(text, Width - 2 * margin) + 2 * margin;
            else
                Height = printer.TextHeight(text, 100 - 2 * margin) + 2 * margin;
        }

        public override void Prepare(float left, float top)
        {
            // Reapplied because another object may have changed the Printer font since
            // construction.
            Printer.FontFamily = fontFamily;
            Printer.FontSize = fontSize;
            Printer.FontStyle = fontStyle;
            Printer.DrawString(
                left + margin,
                top + margin,
                text,
                Width - 2 * margin,
                stringAlignment,
                wordWrap);
        }

        public override float Width
        {
            get
            {
                return base.Width;
            }

            set
            {
                base.Width = value;
                // A positive width only ever raises Height. A zero or negative width resets Height
                // to the unwrapped measurement.
                if (base.Width > 0)
                {
                    float textHeight;
                    if (wordWrap)
                        textHeight = Printer.TextHeight(text, value - 2 * margin) + 2 * margin;
                    else
                        textHeight = Printer.TextHeight(text, 100 - 2 * margin) + 2 * margin;

                    if (textHeight > Height)
                        Height = textHeight;
                }
                else
                {
                    Height = Printer.TextHeight(text, 100 - 2 * margin) + 2 * margin;
                }
            }
        }

        public string Text
        {
            get { return text; }
            // Changing Text does not re-measure Width or Height.
            set
            {
                text = value;
            }
        }
    }
}
