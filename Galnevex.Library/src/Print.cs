/*
 * Lays out and renders paged printouts. Printer holds page size, DPI, pen and font state. It
 * converts virtual coordinates, 0 to 100 across the printable width and height, into device units,
 * forwards drawing to overridable R methods, and wraps and measures text. PrintManager collects
 * header, body and footer PrintObjects and splits the body into pages by summing heights in
 * virtual units. For each page it has the objects prepare themselves at computed positions, then
 * draws the footer rule and the page number. Print is an editor that creates a print module from a
 * PrintItem by reflection and shows that module's parameter fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;

namespace Galnevex.Library
{
    /// <summary>
    /// Offers the two orientation choices, one item each; the item values equal the Portrait and
    /// Landscape constants.
    /// </summary>
    public class PrintOrientation : Collection<DataFieldListItem>
    {
        public const int Portrait = 0;
        public const int Landscape = 1;

        public PrintOrientation()
        {
            this.Add(new DataFieldListItem(PrintOrientation.Portrait, "Pionowa"));
            this.Add(new DataFieldListItem(PrintOrientation.Landscape, "Pozioma"));
        }
    }
    /// <summary>
    /// Shows a print module's parameters; the constructor adds the single section that Parameters
    /// returns.
    /// </summary>
    public class Print : Editor
    {
        PrintItem printItem;

        public Print(PrintItem printItem)
            : base()
        {
            this.Title = "Drukuj";
            this.ImageFileName = "print.png";
            this.ButtonText = "&Drukuj";
            this.printItem = printItem;
            AddSection("Parametry wydruku");
        }

        public override void Create()
        {
            base.Create();

            if (this.printItem != null && this.printItem.PrintModuleType != null)
            {
                // Reflection needs a public constructor taking (PrintManager,
                // Collection<DataRow>). The manager argument is passed as null, and the item's
                // rows are handed over.
                PrintModule printModule = this.printItem.PrintModuleType.GetConstructor(new[] { typeof(PrintManager), typeof(Collection<DataRow>) }).Invoke(new object[] { null, this.printItem.Rows }) as PrintModule;
                printModule.RefreshView = this.printItem.RefreshView;
                this.printItem.PrintModule = printModule;

                // On abort the editor is aborted and the return skips the final EditorMode
                // assignment.
                if (printModule.Aborted)
                {
                    Abort(printModule.AbortMessage);
                    return;
                }
                else
                {
                    // The module's own EditorField objects become this editor's fields, so user
                    // edits land in the fields the module defined.
                    foreach (EditorField field in printModule.Parameters.Fields)
                        this.AddDataField(field);
                }
            }

            EditorMode = EditorMode.Insert;
        }

        /// <summary>
        /// Parameter edits never count as unsaved changes: Modified is forced back to false after
        /// the base handler runs.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);
            this.Modified = false;
        }

        public override void Open()
        {
            base.Open();

            // When the layout holds exactly two fields and the one at [0, 1] is a separator, that
            // separator is deleted by its column name.
            if (this.Fields.Count == 2 && this[0, 1].IsSeparator)
                this.Delete(this[0, 1].ColumnName);

            // Each field's ValueChanged is replaced with the module's ParameterChanged, so the
            // module sees every parameter edit.
            foreach (EditorField field in this.Fields)
            {
                if (this.printItem.PrintModule != null)
                    field.ValueChanged = printItem.PrintModule.ParameterChanged;
            }
        }

        /// <summary>
        /// Left empty, so confirming the editor stores nothing.
        /// </summary>
        protected override void SaveData()
        {
        }

        public EditorSection Parameters
        {
            get { return this.Sections[0]; }
        }
    }

    /// <summary>
    /// Callers draw in virtual units, 0 to 100 of the printable Width and Height. The public
    /// drawing methods convert these units to device units and then call the protected R methods,
    /// which do nothing here and are meant for concrete printers to override.
    /// </summary>
    public class Printer
    {
        float width;
        /// <summary>
        /// Size as first given. Landscape swaps it together with Width and Height, and
        /// PrintManager.Landscape reads it to rebuild the full page size.
        /// </summary>
        float originalWidth;
        float height;
        float originalHeight;

        float dpiX;
        float dpiY;

        System.Drawing.Color penColor;
        float penWidth;
        System.Drawing.Color brushColor;

        string fontFamily;
        float fontSize;
        System.Drawing.FontStyle fontStyle;

        /// <summary>
        /// Used only to measure text. It stays null unless both DPI values are positive and
        /// Utils.IsWinForms holds, and then TextWidth uses its per-character estimate.
        /// </summary>
        System.Drawing.Graphics graphics;

        public Printer(float width, float height, int dpiX, int dpiY)
        {
            this.fontFamily = "Arial";
            this.fontSize = 8;
            this.fontStyle = System.Drawing.FontStyle.Regular;
            this.penColor = System.Drawing.Color.Black;
            this.penWidth = 1;
            this.brushColor = System.Drawing.Color.Transparent;
            this.Width = width;
            this.Height = height;
            this.originalWidth = width;
            this.originalHeight = height;
            // Each DPI setter rebuilds graphics. After DpiX alone, dpiY is still 0, so graphics
            // appears only once DpiY is set too.
            this.DpiX = dpiX;
            this.DpiY = dpiY;
            CreateGraphics();
        }

        /// <summary>
        /// A 1x1 bitmap set to the target resolution yields a Graphics whose measurements match the
        /// printer's DPI, without anything being drawn.
        /// </summary>
        void CreateGraphics()
        {
            if (this.DpiX > 0 && this.DpiY > 0 && Utils.IsWinForms)
            {
                var bitmap = new System.Drawing.Bitmap(1, 1);
                bitmap.SetResolution(this.DpiX, this.DpiY);
                graphics = System.Drawing.Graphics.FromImage(bitmap);
            }
        }

        public virtual void Clear()
        {
        }

        public virtual void BeginDocument()
        {
        }

        public virtual void NextPage()
        {
        }

        public virtual void EndDocument(string fileName)
        {
        }

        public virtual float DpiX
        {
            get
            {
                return dpiX;
            }
            set
            {
                dpiX = value;
                CreateGraphics();
            }
        }

        public virtual float DpiY
        {
            get
            {
                return dpiY;
            }
            set
            {
                dpiY = value;
                CreateGraphics();
            }
        }

        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        public float OriginalWidth
        {
            get { return originalWidth; }
            set { originalWidth = value; }
        }

        public float OriginalHeight
        {
            get { return originalHeight; }
            set { originalHeight = value; }
        }

        public System.Drawing.Color PenColor
        {
            get { return penColor; }
            set { penColor = value; }
        }

        public float PenWidth
        {
            get { return penWidth; }
            set { penWidth = value; }
        }

        public System.Drawing.Color BrushColor
        {
            get { return brushColor; }
            set { brushColor = value; }
        }

        public string FontFamily
        {
            get { return fontFamily; }
            set { fontFamily = value; }
        }

        public float FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        public System.Drawing.FontStyle FontStyle
        {
            get { return fontStyle; }
            set { fontStyle = value; }
        }

        /// <summary>
        /// Setting swaps width and height, and the original sizes, only when the orientation
        /// actually changes. A 2000x3000 area set to true becomes 3000x2000. Setting true again, or
        /// any value on a square area, swaps nothing and skips OnChangeLandscape.
        /// </summary>
        public bool Landscape
        {
            get
            {
                return (this.width > this.height);
            }
            set
            {
                if ((value && this.width < this.height) || (!value && this.width > this.height))
                {
                    // swap sizes
                    float swap = this.width;
                    this.width = this.height;
                    this.height = swap;

                    // swap original sizes
                    swap = this.originalWidth;
                    this.originalWidth = this.originalHeight;
                    this.originalHeight = swap;

                    // notify
                    this.OnChangeLandscape();
                }
            }
        }

        /// <summary>
        /// Called after every swap; empty here, and subclasses may override it.
        /// </summary>
        protected virtual void OnChangeLandscape()
        {
        }

        #region Protected drawing methods
        /// <summary>
        /// The R methods receive device coordinates that the public methods below have already
        /// converted.
        /// </summary>
        protected virtual void HorizontalLineR(float left, float right, float top)
        {
        }

        protected virtual void VerticalLineR(float left, float top, float bottom)
        {
        }

        protected virtual void RectangleR(float left, float top, float width, float height)
        {
        }

        protected virtual void TextOutR(float left, float top, string text, float width, System.Drawing.StringAlignment textAligmnent)
        {
        }

        protected virtual void DrawImageR(float left, float top, object image, float width, float height)
        {
        }
        #endregion Protected drawing methods

        #region Public drawing methods
        public virtual void SaveToFile(string fileName)
        {
        }

        public virtual void SaveToStream(System.IO.Stream stream)
        {
        }

        /// <summary>
        /// Left and right use the width scale, top uses the height scale. On a 2000-wide, 3000-high
        /// area, (10, 60, 50) becomes (200, 1200, 1500).
        /// </summary>
        public void HorizontalLine(float left, float right, float top)
        {
            this.HorizontalLineR(ToRealWidth(left), ToRealWidth(right), ToRealHeight(top));
        }

        public void VerticalLine(float left, float top, float bottom)
        {
            this.VerticalLineR(ToRealWidth(left), ToRealHeight(top), ToRealHeight(bottom));
        }

        public void Rectangle(float left, float top, float width, float height)
        {
            this.RectangleR(ToRealWidth(left), ToRealHeight(top), ToRealWidth(width), ToRealHeight(height));
        }

        public void TextOut(float left, float top, string text, float width, System.Drawing.StringAlignment textAligmnent)
        {
            // Only the position is converted; width reaches TextOutR in virtual units as given.
            this.TextOutR(ToRealWidth(left), ToRealHeight(top), text, width, textAligmnent);
        }

        public void DrawImage(float left, float top, object image, float width, float height)
        {
            this.DrawImageR(ToRealWidth(left), ToRealHeight(top), image, ToRealWidth(width), ToRealHeight(height));
        }

        /// <summary>
        /// Breaks a single word with no spaces into equal chunks, trying 2, 3, ... parts until it
        /// fits. For example, 10 letters with part 2 gives letters = 6, so a newline goes before
        /// the sixth letter. If nothing fits, the last attempt is returned anyway. A word that fits
        /// is compared rounded to 2 decimals, as in WrapLine, so float noise does not split it.
        /// </summary>
        public string WrapWord(string text, float maxWidth)
        {
            if (Utils.Round2(TextWidth(text)) <= Utils.Round2(maxWidth))
                return text;
            string newText = text;
            // With part 3 on "abcdefghij", letters is 4, so newlines go before indexes 3 and 7,
            // giving the lines abc, defg and hij. The loop ends at Length / 2, so words under four
            // letters are never split.
            for (int part = 2; part <= text.Length / 2; part++)
            {
                newText = "";
                int letters = text.Length / part + 1;
                for (int index = 0; index < text.Length; index++)
                {
                    if ((index + 1) % letters == 0)
                        newText += "\n";
                    newText += text[index];
                }

                if (TextWidth(newText) <= maxWidth)
                    return newText;
            }
            return newText;
        }

        /// <summary>
        /// Wraps greedily: words collect in word, the current line, while that line plus the next
        /// word still fits maxWidth rounded to 2 decimals. With 6 units per letter and maxWidth 60,
        /// "aaaa bbbb" is 54 and fits, but adding " cccc" makes 84, so the result is aaaa bbbb,
        /// then cccc on a new line.
        /// </summary>
        public string WrapLine(string text, float maxWidth)
        {
            string[] words = text.Split(' ');
            string newText = "";
            string word = "";
            for (int index = 0; index < words.Length; index++)
            {
                float width;
                if (word.Length > 0)
                    width = TextWidth(word + " " + words[index], 0);
                else
                    width = TextWidth(words[index], 0);

                if (Utils.Round2(width) > Utils.Round2(maxWidth))
                {
                    if (word.Length > 0)
                        newText += word + "\n";
                    // A word that overflows starts a new line and goes through WrapWord, so an
                    // overlong single word gets broken. Later words that fit are appended after
                    // its last chunk.
                    word = WrapWord(words[index], maxWidth);
                }
                else
                {
                    if (word.Length > 0)
                        word += " ";
                    word += words[index];
                }
            }

            // The last line is added only here, also through WrapWord. An empty text comes back as
            // an empty string.
            newText += WrapWord(word, maxWidth);
            return newText;
        }

        /// <summary>
        /// Draws line by line from top, advancing one line height per line. With wordWrap, each
        /// explicit line is first wrapped to maxWidth. Near starts at left, Far at the right end of
        /// maxWidth, and Center halfway between.
        /// </summary>
        public void DrawString(float left, float top, string text, float maxWidth = 0, System.Drawing.StringAlignment textAligmnent = System.Drawing.StringAlignment.Near, bool wordWrap = true)
        {
            if (wordWrap)
            {
                string[] words = text.Split('\n');
                for (int index = 0; index < words.Length; index++)
                {
                    var v=WrapLine(words[index], maxWidth).Split('\n');
                    foreach (var lines in v)
                    {
                        float newLeft = 0;

                        if (textAligmnent == System.Drawing.StringAlignment.Far)
                            newLeft = maxWidth - TextWidth(lines, maxWidth);
                        else if (textAligmnent == System.Drawing.StringAlignment.Center)
                            newLeft = (maxWidth - TextWidth(lines, maxWidth)) / 2;

                        TextOut(left + newLeft, top, lines, maxWidth, textAligmnent);
                        // The advance is FontSize * 1.5 * dpiY / 96 device units, turned into
                        // virtual height. FontSize 8 at 300 dpi gives 37.5, which is 1.25 on a
                        // printable height of 3000.
                        top += this.ToVirtualHeight(this.FontSize * 1.5f * dpiY / 96);
                    }
                }
            }
            else
            {
                string[] words = text.Split('\n');

                for (int index = 0; index < words.Length; index++)
                {
                    float newLeft = 0;

                    if (textAligmnent == System.Drawing.StringAlignment.Far)
                        newLeft = maxWidth - TextWidth(words[index]);
                    else if (textAligmnent == System.Drawing.StringAlignment.Center)
                        newLeft = (maxWidth - TextWidth(words[index])) / 2;

                    TextOut(left + newLeft, top, words[index], 100, textAligmnent);
                    top += this.ToVirtualHeight(this.FontSize * 1.5f * dpiY / 96);
                }
            }
        }

        /// <summary>
        /// Measures with the current font family, size and style. The layout width maxWidth is
        /// converted to device units, and the measured width is converted back to virtual units.
        /// </summary>
        public virtual float TextWidth(string text, float maxWidth = 100)
        {
            if (graphics != null)
                return ToVirtualWidth(graphics.MeasureString(text, new System.Drawing.Font(this.fontFamily, this.fontSize, this.fontStyle), new System.Drawing.SizeF(ToRealWidth(maxWidth), 0)).Width);
            // Without graphics the width is estimated at 6 per character, so "abc" gives 18
            // whatever the font.
            return text.Length * 6;
        }

        /// <summary>
        /// Counts lines after splitting on newlines and wrapping each part, then multiplies by one
        /// line height. Two lines at FontSize 8 and 300 dpi give 75 device units, which is 2.5 on a
        /// printable height of 3000.
        /// </summary>
        public virtual float TextHeight(string text, float maxWidth = 0)
        {
            float height = 0;
            string[] words = text.Split('\n');

            for (int index = 0; index < words.Length; index++)
            {
                string[] lines = WrapLine(words[index], maxWidth).Split('\n');
                for (int count = 0; count < lines.Length; count++)
                    height += this.FontSize * 1.5f * dpiY / 96;
            }
            return ToVirtualHeight(height);
        }
        #endregion Public drawing methods

        #region Conversions
        /// <summary>
        /// Converts virtual units to device units: 25 on a Width of 2000 gives 500. The ToVirtual
        /// methods invert this.
        /// </summary>
        public float ToRealWidth(float width)
        {
            return width / 100 * this.Width;
        }

        public float ToRealHeight(float height)
        {
            return height / 100 * this.Height;
        }

        public float ToVirtualWidth(float width)
        {
            return width * 100 / this.Width;
        }

        public float ToVirtualHeight(float height)
        {
            return height * 100 / this.Height;
        }
        #endregion Conversions
    }

    /// <summary>
    /// Layout positions are virtual units of the printer's printable area. Header and footer
    /// objects repeat on every page, and body objects are split by height. Marker objects for
    /// document start, document end, next page and numbering reset steer the page breaks and the
    /// numbering.
    /// </summary>
    public class PrintManager
    {
        Printer printer;
        float width;
        float height;
        float marginTop;
        float marginBottom;
        float marginLeft;
        float marginRight;
        float headerHeight;
        float footerHeight;
        Collection<PrintObject> header;
        Collection<PrintObject> objects;
        Collection<PrintObject> footer;
        int pageCount;
        /// <summary>
        /// Page count and page number within the current document, shown in the footer in
        /// multi-document mode.
        /// </summary>
        int virtualPageCount;
        int virtualPageNumber;
        /// <summary>
        /// After Calculate, pageMaps[i] is the index in objects of the first object on page i + 1,
        /// and entry 0 is 0.
        /// </summary>
        Collection<int> pageMaps;
        /// <summary>
        /// Margins in millimetres; each starts at 5 until SetMargins is called.
        /// </summary>
        float marginTopMilimeters = 5;
        float marginBottomMilimeters = 5;
        float marginLeftMilimeters = 5;
        float marginRightMilimeters = 5;
        bool printFooter = true;
        /// <summary>
        /// Makes the first Calculate run; Reset sets it again so the pages are rebuilt.
        /// </summary>
        bool firstCalculate = true;
        string title;
        string fileName = "";
        string fileNamePattern = "";
        bool isMultiDocument;
        bool isMail;
        string recipient = "";
        string message = "";
        /// <summary>
        /// Set when the last prepared page ended at a document end; Prepare() then skips
        /// printer.NextPage before the following page.
        /// </summary>
        bool isNext;
        bool isNextDocument;
        int documentsCount;
        bool disableFootDescriptions;

        public PrintManager()
        {
            this.header = new Collection<PrintObject>();
            this.objects = new Collection<PrintObject>();
            this.footer = new Collection<PrintObject>();
            this.pageMaps = new Collection<int>();
        }

        /// <summary>
        /// Takes margins in millimetres in top, right, bottom, left order. The bottom margin is
        /// raised to at least 2.8, so 1 becomes 2.8. Printer must already be set, because
        /// CalculateSizes applies the margins to it at once.
        /// </summary>
        public void SetMargins(float top, float right, float bottom, float left, bool printFooter)
        {
            this.marginTopMilimeters = top;
            this.marginRightMilimeters = right;

            if (bottom > 2.8f)
                this.marginBottomMilimeters = bottom;
            else
                this.marginBottomMilimeters = 2.8f;

            this.marginLeftMilimeters = left;
            this.printFooter = printFooter;
            this.CalculateSizes();
        }

        private void CalculateSizes()
        {
            // On Cocoa only the printable width is reduced here, and the printer keeps its current
            // height.
            if (Utils.IsCocoa)
            {
                this.printer.Width = this.width - (this.printer.DpiX / 25.4f * (this.marginLeftMilimeters + this.marginRightMilimeters));
            }
            else
            {
                this.printer.Width = this.width - (this.printer.DpiX / 25.4f * (this.marginLeftMilimeters + this.marginRightMilimeters));
                this.printer.Height = this.height - (this.printer.DpiY / 25.4f * (this.marginTopMilimeters + this.marginBottomMilimeters));
            }

            // Margins become virtual units of the printable area. At 300 dpi a 5 mm margin is 300
            // * 5 / 25.4, about 59.1 device units, which is about 2.5 on a printable width of
            // 2361.9.
            this.marginLeft = this.printer.ToVirtualWidth(this.printer.DpiX * this.marginLeftMilimeters / 25.4f);
            this.marginRight = this.printer.ToVirtualWidth(this.printer.DpiX * this.marginRightMilimeters / 25.4f);
            this.marginTop = this.printer.ToVirtualHeight(this.printer.DpiY * this.marginTopMilimeters / 25.4f);
            this.marginBottom = this.printer.ToVirtualHeight(this.printer.DpiY * this.marginBottomMilimeters / 25.4f);
        }

        public void AddHeader(PrintObject printObject)
        {
            if (printObject != null)
                header.Add(printObject);
        }

        public void Add(PrintObject printObject)
        {
            if (printObject != null)
                objects.Add(printObject);
        }

        /// <summary>
        /// A table is flattened: each row is appended as its own body object, so rows can fall on
        /// different pages.
        /// </summary>
        public void Add(PrintTable printTable)
        {
            if (printTable == null)
                return;
            foreach (PrintObject printObject in printTable.Rows)
                objects.Add(printObject);
        }

        public void AddFooter(PrintObject printObject)
        {
            if (printObject != null)
                footer.Add(printObject);
        }

        /// <summary>
        /// Returns the title of the first document start at or after the page's first object, or a
        /// page label with the number if there is none. pageNumber must run from 1 to PageCount,
        /// because pageMaps is indexed with pageNumber - 1.
        /// </summary>
        public string GetTitle(int pageNumber)
        {
            this.Calculate(0);
            for (int index = this.pageMaps[pageNumber - 1]; index < this.objects.Count; index++)
            {
                if (this.objects[index] is PrintBeginDocument)
                    return (this.objects[index] as PrintBeginDocument).Title;
            }
            return "Strona " + pageNumber.ToString();
        }

        /// <summary>
        /// Splits body objects into pages and records page starts in pageMaps. The result is
        /// computed once and reused, except in multi-document mode, where every call recomputes
        /// because the per-document numbers depend on pageNumber. Passing 0 refreshes pageCount and
        /// pageMaps only.
        /// </summary>
        void Calculate(int pageNumber)
        {
            if (!this.firstCalculate && !this.isMultiDocument)
                return;
            this.firstCalculate = false;

            this.headerHeight = 0;
            foreach (PrintObject printObject in this.header)
                this.headerHeight += printObject.Height;

            // Starting at 2 keeps 2 virtual units free on every page beyond the footer objects'
            // own heights.
            this.footerHeight = 2;
            foreach (PrintObject printObject in this.footer)
                this.footerHeight += printObject.Height;

            float height = this.marginTop + this.headerHeight;
            if (pageNumber > 0)
                this.virtualPageCount = 0;
            this.pageCount = 1;
            int newPageNumber = 1;
            int newPageCount = 1;
            bool isPage = false;
            bool isPageCount = false;
            this.pageMaps.Clear();
            this.pageMaps.Add(0);

            // Every object is measured, including the last, so each one can trigger a new page.
            for (int index = 0; index < objects.Count; index++)
            {
                float objectHeight = objects[index].Height;

                // A break comes before an object when header, objects so far, the object and the
                // footer reach 100, or after a next-page or document-end marker. With a header of
                // 10, 70 units already used and a footer of 8, an object of 12 gives 100 and opens
                // a new page.
                if (height - marginTop + objectHeight + footerHeight >= 100 || (index > 0 && (this.objects[index - 1] is PrintNextPage || this.objects[index - 1] is PrintEndDocument)))
                {
                    this.pageMaps.Add(index);
                    height = this.marginTop + this.headerHeight;

                    if (index > 0)
                    {
                        // Before the target page is reached, a reset or document end drops both
                        // counters to 0, and the increments below bring them back to 1. A boundary
                        // at or after the target page sets isPageCount, which freezes the count.
                        // With document A on pages 1-2, B on pages 3-5 and pageNumber 4, the
                        // result is number 2 and count 3.
                        if (this.objects[index - 1] is PrintResetNumberPage || this.objects[index - 1] is PrintEndDocument)
                        {
                            if (this.pageCount >= pageNumber)
                                isPageCount = true;
                            if (!isPage && this.pageCount < pageNumber)
                            {
                                newPageNumber = 0;
                                if (!isPageCount)
                                    newPageCount = 0;
                            }
                        }
                    }

                    // Set on the break that ends the target page, so newPageNumber stops advancing
                    // there.
                    if (this.pageCount == pageNumber)
                        isPage = true;

                    if (!isPage)
                        newPageNumber += 1;

                    if (!isPageCount)
                        newPageCount += 1;

                    this.pageCount += 1;
                }

                height += objectHeight;
            }

            if (pageNumber > 0 && this.isMultiDocument)
            {
                this.virtualPageNumber = newPageNumber;
                this.virtualPageCount = newPageCount;
            }
        }

        public int DocumentsCount
        {
            get { return this.documentsCount; }            
        }

        public void BeginDocument(string title, string recipient, string message)
        {
            Add(new PrintBeginDocument(this.printer, title, recipient, message));
        }

        public void BeginDocument(string title)
        {
            Add(new PrintBeginDocument(this.printer, title, "", ""));
        }

        public void BeginDocument()
        {
            BeginDocument(this.Title, this.Recipient, this.Message);
        }

        public void NextPage()
        {
            Add(new PrintNextPage(this.printer));
        }

        /// <summary>
        /// Each document end switches to multi-document mode, which makes Calculate recompute on
        /// every call and the footer show per-document page numbers.
        /// </summary>
        public void EndDocument(ReplaceMethodDelegate replaceMethod)
        {
            Add(new PrintEndDocument(this.printer, replaceMethod, this.Title, this.Recipient, this.Message));
            this.isMultiDocument = true;
            this.documentsCount++;
        }

        public void EndDocument()
        {            
            this.EndDocument(null);
        }

        /// <summary>
        /// Only marks a numbering restart; unlike a document end, it does not force a page break by
        /// itself.
        /// </summary>
        public void ResetNumberPage()
        {
            Add(new PrintResetNumberPage(this.printer));
            this.isMultiDocument = true;
        }

        /// <summary>
        /// Empties all content so the next Calculate rebuilds the pages; PrintSum.Clear resets
        /// class-wide PrintSum state.
        /// </summary>
        public void Reset()
        {
            this.header.Clear();
            this.objects.Clear();
            this.footer.Clear();
            this.pageMaps.Clear();
            PrintSum.Clear();
            this.firstCalculate = true;
            this.isMultiDocument = false;
        }

        /// <summary>
        /// Reading this runs Calculate(0), which rebuilds pageMaps each time in multi-document
        /// mode.
        /// </summary>
        public int PageCount
        {
            get
            {
                this.Calculate(0);
                return this.pageCount;
            }
        }

        public int VirtualPageCount
        {
            get
            {
                this.Calculate(0);
                return this.virtualPageCount;
            }
        }

        public bool IsNextDocument
        {
            get { return this.isNextDocument; }
        }

        /// <summary>
        /// Prepares every page in order, re-reading PageCount on each pass. printer.NextPage is
        /// skipped after a page whose document end set isNext.
        /// </summary>
        public void Prepare()
        {
            for (int pageNumber = 1; pageNumber <= PageCount; pageNumber++)
            {
                if (pageNumber > 1 && !this.isNext)
                    this.printer.NextPage();
                this.Prepare(pageNumber);
            }
        }

        /// <summary>
        /// Lays out one page: header objects from marginTop down, then body objects from pageMaps,
        /// then footer objects, then the footer rule and the page number. After Calculate, page
        /// numbers outside 1 to PageCount are ignored. isNextDocument is set again only when the
        /// page ends at a document end.
        /// </summary>
        public void Prepare(int pageNumber)
        {
            isNextDocument = false;
            this.Calculate(pageNumber);
            if (pageNumber < 1 || pageNumber > PageCount)
                return;

            this.printer.Clear();
            PrintSum.ResetPageSum();

            float left = 0;
            float height = this.marginTop;
            foreach (PrintObject printObject in this.header)
            {
                printObject.Prepare(this.marginLeft + left, height);
                height += printObject.Height;
            }

            // Sums are reset on every call. If any sum is active, each PrintSum and PrintRow
            // before this page's first object replays CalculateLastSum before this page's objects
            // are prepared.
            PrintSum.ResetTotalSum();
            if (PrintSum.IsSum)
            {
                for (int index = 0; index < this.pageMaps[pageNumber - 1]; index++)
                {
                    if (objects[index] is PrintSum)
                        (objects[index] as PrintSum).CalculateLastSum();
                    else if (objects[index] is PrintRow)
                        (objects[index] as PrintRow).CalculateLastSum();
                }
            }

            int index2 = -1;
            for (int index = this.pageMaps[pageNumber - 1]; index < this.objects.Count; index++)
            {
                float objectHeight = objects[index].Height;
                // A document start updates title, recipient and message, so Title, Recipient,
                // Message and FileNamePattern report the latest document start reached.
                if (objects[index] is PrintBeginDocument)
                {
                    PrintBeginDocument printBeginDocument = objects[index] as PrintBeginDocument;
                    this.title = printBeginDocument.Title;
                    this.recipient = printBeginDocument.Recipient;
                    this.message = printBeginDocument.Message;
                }

                // The page's first object is drawn even when it is taller than the page, rather than lost.
                if (index > this.pageMaps[pageNumber - 1] && height - marginTop + objectHeight + footerHeight >= 100 || objects[index] is PrintNextPage || objects[index] is PrintEndDocument)
                {
                    // && binds tighter than ||, so the height test applies only after the page's
                    // first object, while either marker always ends the page. A document end is
                    // not prepared here; index2 remembers it instead.
                    if (!(objects[index] is PrintEndDocument))
                        break;
                    index2 = index;
                    this.isNextDocument = true;
                    break;
                }

                objects[index].Prepare(this.marginLeft + left, height);
                height += objectHeight;
            }

            foreach (PrintObject printObject in this.footer)
            {
                printObject.Prepare(this.marginLeft + left, height);
                height += printObject.Height;
            }


            this.printer.FontFamily = Settings.ReadString("Printer", "Font.Name", "");
            this.printer.FontStyle = System.Drawing.FontStyle.Regular;
            this.printer.FontSize = 6;
            this.printer.PenWidth = 0.1f;
            // The rule spans the printable width and sits marginBottom above the full page height,
            // converted to virtual units.
            this.printer.HorizontalLine(this.marginLeft, this.marginLeft + 100, this.printer.ToVirtualHeight(this.height) - this.marginBottom);

            // DisableFootDescriptions drops the prefix words from the footer texts. In
            // multi-document mode the right-hand label shows the page within the current document,
            // as Calculate computed it.
            if (this.DisableFootDescriptions)
            {
                if (this.printFooter)
                    this.printer.DrawString(this.marginLeft, this.printer.ToVirtualHeight(this.height) - this.marginBottom, "www.printsuite.example", 100, System.Drawing.StringAlignment.Near, true);
                if (!this.isMultiDocument)
                    this.printer.DrawString(this.marginLeft, this.printer.ToVirtualHeight(this.height) - this.marginBottom, pageNumber.ToString() + " / " + PageCount.ToString(), 100, System.Drawing.StringAlignment.Far, true);
                else
                    this.printer.DrawString(this.marginLeft, this.printer.ToVirtualHeight(this.height) - this.marginBottom, this.virtualPageNumber.ToString() + " / " + this.virtualPageCount.ToString(), 100, System.Drawing.StringAlignment.Far, true);
            }
            else
            {
                if (this.printFooter)
                    this.printer.DrawString(this.marginLeft, this.printer.ToVirtualHeight(this.height) - this.marginBottom, "wydruk: www.printsuite.example", 100, System.Drawing.StringAlignment.Near, true);
                if (!this.isMultiDocument)
                    this.printer.DrawString(this.marginLeft, this.printer.ToVirtualHeight(this.height) - this.marginBottom, "strona " + pageNumber.ToString() + " / " + PageCount.ToString(), 100, System.Drawing.StringAlignment.Far, true);
                else
                    this.printer.DrawString(this.marginLeft, this.printer.ToVirtualHeight(this.height) - this.marginBottom, "strona " + this.virtualPageNumber.ToString() + " / " + this.virtualPageCount.ToString(), 100, System.Drawing.StringAlignment.Far, true);
            }

            this.isNext = false;
            // A page ending at a document end prepares that marker after the footer, then copies
            // its FileName and sets isNext.
            if (index2 >= 0)
            {
                objects[index2].Prepare(this.marginLeft + left, height);
                // The document end learns its file name while it is prepared.
                this.fileName = (objects[index2] as PrintEndDocument).FileName;
                this.isNext = true;
            }
        }

        public void SaveToFile(string fileName)
        {
            this.printer.SaveToFile(fileName);
        }

        public void SaveToStream(Stream stream)
        {
            this.printer.SaveToStream(stream);
        }

        public bool DisableFootDescriptions
        {
            get { return disableFootDescriptions; }
            set { disableFootDescriptions = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Falls back to the current title when no pattern is set; both null and empty count as
        /// unset.
        /// </summary>
        public string FileNamePattern
        {
            get { 
                if( !String.IsNullOrEmpty(this.fileNamePattern) ) return fileNamePattern;
                return title; 
            }
            set { fileNamePattern = value; }
        }

        public string FileName
        {
            get { return fileName; }
            set { this.fileName = value; }
        }

        public string Recipient
        {
            get { return recipient; }
            set { recipient = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public bool IsMail
        {
            get { return isMail; }
            set { isMail = value; }
        }

        /// <summary>
        /// Assigning a printer discards all queued content, takes the printer's current Width and
        /// Height as the full page size, then overwrites them with the area inside the margins.
        /// With a page 2480 wide at 300 dpi and 5 mm side margins, about 2361.9 remains.
        /// </summary>
        public Printer Printer
        {
            get { return this.printer; }

            set
            {
                Reset();
                this.printer = value;
                this.width = this.printer.Width;
                this.height = this.printer.Height;
                this.CalculateSizes();
            }
        }

        /// <summary>
        /// The full page size is rebuilt from the printer's original, unswapped size before
        /// printer.Landscape swaps it, then the margins are subtracted again. Setting the current
        /// orientation leaves the size unchanged but still recalculates.
        /// </summary>
        public bool Landscape
        {
            get
            {
                return (this.width > this.height);
            }
            set
            {
                if ((value && this.width < this.height) || (!value && this.width > this.height))
                {
                    this.width = this.printer.OriginalHeight;
                    this.height = this.printer.OriginalWidth;
                }

                printer.Landscape = value;
                this.CalculateSizes();
            }
        }
    }
}
