/*
 * Renders the PrintManager's drawing calls into an in-memory PDF document and hands the finished
 * bytes out as a file or a stream. Each drawing override first calls EnsurePage, which opens a PDF
 * page whenever NextPage, EndDocument or the start has left one pending, and then converts device
 * units to points before drawing through PDFsharp. Fonts and images are created once and reused
 * through per-printer caches; text is measured on a separate context that no page owns. The nested
 * FontResolver is registered globally on first construction, scans the system's TrueType files and
 * chooses a face, or a substitute, for each family PDFsharp asks for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Galnevex.Library
{
    /// <summary>
    /// Printer that writes a PDF document with PDFsharp. The sheet is A4 at 72 DPI, so device
    /// units are PDF points. A page is added on the first drawing after the start, after NextPage
    /// and after the end of a document, so no empty page trails the last one. Fonts are taken from
    /// the TrueType files of the system.
    /// </summary>
    public class PrinterPDF : Printer
    {
        private PdfDocument document;
        /// <summary>
        /// Drawing context of the open page; it is disposed and replaced on each new page and set
        /// to null once the PDF bytes are produced.
        /// </summary>
        private XGraphics graphics;
        /// <summary>
        /// Created lazily by TextWidth so that measuring never adds a page to the document.
        /// </summary>
        private XGraphics measureGraphics;
        private bool newPage;
        /// <summary>
        /// Cached output of Content; once set, later saves return these same bytes.
        /// </summary>
        private byte[] content;
        /// <summary>
        /// Keyed by family, size and style, so each distinct combination creates one XFont per
        /// printer.
        /// </summary>
        private Dictionary<string, XFont> fonts;
        /// <summary>
        /// Keyed by the image object the caller passes, so drawing the same object again reuses the
        /// decoded XImage.
        /// </summary>
        private Dictionary<object, XImage> images;

        public PrinterPDF()
            : base(595.28f, 841.89f, 72, 72)
        {
            // Runs before the document is created, so PDFsharp has a resolver before any font is
            // used.
            FontResolver.Register();
            document = new PdfDocument();
            newPage = true;
            fonts = new Dictionary<string, XFont>();
            images = new Dictionary<object, XImage>();
        }

        #region Pages
        /// <summary>
        /// Adds the pending page, in the orientation the printer has now.
        /// </summary>
        private void EnsurePage()
        {
            // Returns while a page is open and no new one is pending; a null graphics, as after
            // Content, always adds a page.
            if (!newPage && graphics != null)
                return;
            if (graphics != null)
                graphics.Dispose();
            PdfPage page = document.AddPage();
            // Converts the sheet size to points; at 72 DPI the value passes through unchanged.
            page.Width = XUnit.FromPoint(ToPoints(OriginalWidth, DpiX));
            page.Height = XUnit.FromPoint(ToPoints(OriginalHeight, DpiY));
            graphics = XGraphics.FromPdfPage(page);
            newPage = false;
        }

        public override void Clear()
        {
            // Opens the pending page even when nothing is drawn on it afterwards, so a cleared
            // page appears in the PDF.
            EnsurePage();
        }

        public override void NextPage()
        {
            newPage = true;
        }

        /// <summary>
        /// The document's pages stay in the one PDF; the next drawing starts a new page.
        /// </summary>
        public override void EndDocument(string fileName)
        {
            newPage = true;
        }
        #endregion Pages

        #region Drawing
        /// <summary>
        /// Linear scaling, so it converts sizes as well as positions; 300 units at 150 DPI give 300
        /// * 72 / 150 = 144 points.
        /// </summary>
        private static double ToPoints(float value, float dpi)
        {
            return value * 72.0 / dpi;
        }

        private double X(float value)
        {
            return ToPoints(value, DpiX);
        }

        private double Y(float value)
        {
            return ToPoints(value, DpiY);
        }

        private static XColor ToXColor(System.Drawing.Color color)
        {
            return XColor.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Pen widths are taken as half points: a table's 1 is a thin 0.5 pt line.
        /// </summary>
        private XPen Pen()
        {
            return new XPen(ToXColor(PenColor), PenWidth / 2.0);
        }

        private XFont Font()
        {
            // For family "Arial", size 10 and style 1 the key is "Arial|10|1".
            string key = FontFamily + "|" + FontSize + "|" + (int)FontStyle;
            if (!fonts.TryGetValue(key, out XFont font))
            {
                // XFontStyleEx has the same flag values as System.Drawing.FontStyle.
                font = new XFont(string.IsNullOrEmpty(FontFamily) ? "Arial" : FontFamily, FontSize, (XFontStyleEx)(int)FontStyle);
                fonts.Add(key, font);
            }
            return font;
        }

        protected override void HorizontalLineR(float left, float right, float top)
        {
            EnsurePage();
            graphics.DrawLine(Pen(), X(left), Y(top), X(right), Y(top));
        }

        protected override void VerticalLineR(float left, float top, float bottom)
        {
            EnsurePage();
            graphics.DrawLine(Pen(), X(left), Y(top), X(left), Y(bottom));
        }

        /// <summary>
        /// Fills the rectangle with the brush colour; a transparent brush draws nothing. Borders are
        /// drawn as lines by the callers.
        /// </summary>
        protected override void RectangleR(float left, float top, float width, float height)
        {
            EnsurePage();
            if (BrushColor.A == 0)
                return;
            // X and Y are applied to the width and height too, which works because the conversion
            // is a plain scale with no offset.
            graphics.DrawRectangle(new XSolidBrush(ToXColor(BrushColor)), X(left), Y(top), X(width), Y(height));
        }

        /// <summary>
        /// Draws one line of text with its top left corner at the point; DrawString has already
        /// applied the alignment.
        /// </summary>
        protected override void TextOutR(float left, float top, string text, float width, System.Drawing.StringAlignment textAligmnent)
        {
            // The page is opened before the empty-text check, so even skipped text leaves its page
            // in the document.
            EnsurePage();
            text = text.Replace("\r", "");
            if (text.Length == 0 || FontSize <= 0)
                return;
            // Text is filled with the pen colour; there is no separate text colour.
            graphics.DrawString(text, Font(), new XSolidBrush(ToXColor(PenColor)), X(left), Y(top), XStringFormats.TopLeft);
        }

        /// <summary>
        /// The image comes from PrintImageDriver; its pixels are handed to PDFsharp as a 24-bit
        /// bitmap, transparent parts laid on white.
        /// </summary>
        protected override void DrawImageR(float left, float top, object image, float width, float height)
        {
            EnsurePage();
            // Without an image or a registered driver nothing is drawn, though the page is already
            // open.
            if (image == null || PrintImageDriver.Instance == null)
                return;
            if (!images.TryGetValue(image, out XImage xImage))
            {
                // The raw tuple carries width, height, stride, bytes per pixel and the pixel
                // bytes; it is turned into a BMP stream because XImage reads it from a stream.
                xImage = XImage.FromStream(ToBitmap(PrintImageDriver.Instance.GetRawBytes(image)));
                images.Add(image, xImage);
            }
            graphics.DrawImage(xImage, X(left), Y(top), X(width), Y(height));
        }

        private static Stream ToBitmap((int width, int height, int stride, int pixelSize, byte[] bts) raw)
        {
            // Each BMP row is padded to a multiple of 4 bytes; a width of 5 gives 15 bytes,
            // rounded up to 18.
            int rowSize = (raw.width * 3 + 3) / 4 * 4;
            int imageSize = rowSize * raw.height;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // BITMAPFILEHEADER and BITMAPINFOHEADER, 24 bits, no compression, rows bottom-up.
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            // File size: the 54 header bytes (14 file header plus 40 info header) plus the pixel
            // data.
            writer.Write(54 + imageSize);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(raw.width);
            // A positive height in the header marks the rows as stored bottom-up, which is why the
            // loop below starts at the last source row.
            writer.Write(raw.height);
            writer.Write((short)1);
            writer.Write((short)24);
            writer.Write(0);
            writer.Write(imageSize);
            // Horizontal and vertical resolution fields of the info header.
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(0);
            writer.Write(0);
            byte[] line = new byte[rowSize];
            for (int y = raw.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < raw.width; x++)
                {
                    // Rows are located by stride, not by width times pixel size, so padded source
                    // rows are read correctly.
                    int index = y * raw.stride + x * raw.pixelSize;
                    int blue, green, red, alpha = 255;
                    if (raw.pixelSize >= 3)
                    {
                        blue = raw.bts[index];
                        green = raw.bts[index + 1];
                        red = raw.bts[index + 2];
                        if (raw.pixelSize >= 4)
                            alpha = raw.bts[index + 3];
                    }
                    else
                    {
                        // With fewer than 3 bytes per pixel the first byte is taken as a grey
                        // level and repeated in all three channels.
                        blue = green = red = raw.bts[index];
                    }
                    // Blends each channel over white by alpha; blue 0 with alpha 128 gives (0 +
                    // 255 * 127) / 255 = 127, and alpha 255 keeps the value unchanged.
                    line[x * 3] = (byte)((blue * alpha + 255 * (255 - alpha)) / 255);
                    line[x * 3 + 1] = (byte)((green * alpha + 255 * (255 - alpha)) / 255);
                    line[x * 3 + 2] = (byte)((red * alpha + 255 * (255 - alpha)) / 255);
                }
                // The padding bytes of line stay zero, since only the first width * 3 bytes are
                // ever written.
                writer.Write(line);
            }
            writer.Flush();
            // Rewound so XImage reads from the first header byte; the writer is not disposed,
            // which leaves the stream open.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Width of the widest line in the current font. Like the measuring of the base printer, a
        /// positive maxWidth caps the result.
        /// </summary>
        public override float TextWidth(string text, float maxWidth = 100)
        {
            if (string.IsNullOrEmpty(text) || FontSize <= 0)
                return 0;
            // The context is sized to the sheet in points and measures downwards like the page
            // graphics.
            if (measureGraphics == null)
                measureGraphics = XGraphics.CreateMeasureContext(new XSize(ToPoints(OriginalWidth, DpiX), ToPoints(OriginalHeight, DpiY)), XGraphicsUnit.Point, XPageDirection.Downwards);
            XFont font = Font();
            double width = 0;
            // Carriage returns are dropped and each newline-separated line is measured on its own;
            // empty lines add nothing.
            foreach (string line in text.Replace("\r", "").Split('\n'))
            {
                if (line.Length > 0)
                    width = Math.Max(width, measureGraphics.MeasureString(line, font).Width);
            }
            // The point width is turned back into device units before conversion to virtual units;
            // at 72 DPI 100 points stay 100 device units.
            float result = ToVirtualWidth((float)(width * DpiX / 72.0));
            if (maxWidth > 0 && result > maxWidth)
                result = maxWidth;
            return result;
        }
        #endregion Drawing

        #region Saving
        /// <summary>
        /// The PDF is made once, on the first save; an empty print still gives one blank page.
        /// </summary>
        private byte[] Content()
        {
            if (content == null)
            {
                // Guarantees at least one page, so the saved PDF is never an empty document.
                if (document.PageCount == 0)
                    EnsurePage();
                if (graphics != null)
                {
                    // Disposing the last page's graphics before Save completes the drawing on that
                    // page.
                    graphics.Dispose();
                    graphics = null;
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    // The false argument keeps PDFsharp from closing the stream; the using block
                    // disposes it after the bytes are copied.
                    document.Save(stream, false);
                    content = stream.ToArray();
                }
            }
            return content;
        }

        public override void SaveToFile(string fileName)
        {
            File.WriteAllBytes(fileName, Content());
        }

        /// <summary>
        /// Writes the PDF at the stream's position and leaves the stream open.
        /// </summary>
        public override void SaveToStream(Stream stream)
        {
            byte[] bytes = Content();
            // The stream is neither rewound nor flushed, so the caller controls both.
            stream.Write(bytes, 0, bytes.Length);
        }
        #endregion Saving

        /// <summary>
        /// Finds fonts for PDFsharp among the TrueType files of the system (the Windows font folder,
        /// /usr/share/fonts and the like) by the family name in each file. A missing family is
        /// replaced by a similar one (Arial by Liberation Sans or DejaVu Sans, Times New Roman by a
        /// serif, Courier New by a monospace font); a missing bold or italic face is simulated.
        /// </summary>
        private class FontResolver : IFontResolver
        {
            /// <summary>
            /// Guards both the one-time registration and the shared file cache, since a single
            /// resolver instance serves the whole process.
            /// </summary>
            private static readonly object syncRoot = new object();
            private static readonly string[] sansFamilies = { "arial", "liberation sans", "arimo", "dejavu sans", "noto sans", "freesans", "verdana", "tahoma" };
            private static readonly string[] serifFamilies = { "times new roman", "liberation serif", "tinos", "dejavu serif", "noto serif", "freeserif" };
            private static readonly string[] monoFamilies = { "courier new", "liberation mono", "cousine", "dejavu sans mono", "noto sans mono", "noto mono", "freemono" };

            // Path of each face by "family|bold|italic", family in lower case.
            private Dictionary<string, string> faces;
            /// <summary>
            /// Font file bytes keyed by path, loaded on first request in GetFont.
            /// </summary>
            private Dictionary<string, byte[]> files;

            public static void Register()
            {
                lock (syncRoot)
                {
                    // Registered only once per process, so the first PrinterPDF's scan of the font
                    // folders serves all later printers.
                    if (GlobalFontSettings.FontResolver == null)
                        GlobalFontSettings.FontResolver = new FontResolver();
                }
            }

            private FontResolver()
            {
                faces = new Dictionary<string, string>();
                files = new Dictionary<string, byte[]>();
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string[] directories =
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                    Path.Combine(Environment.GetEnvironmentVariable("WINDIR") ?? "", "Fonts"),
                    "/usr/share/fonts",
                    "/usr/local/share/fonts",
                    Path.Combine(home, ".fonts"),
                    Path.Combine(home, ".local/share/fonts"),
                    "/Library/Fonts",
                    "/System/Library/Fonts"
                };
                foreach (string directory in directories)
                {
                    // GetFolderPath returns an empty string for a folder that does not exist on
                    // the platform.
                    if (directory.Length == 0 || !Directory.Exists(directory))
                        continue;
                    string[] fileNames;
                    try
                    {
                        // Only .ttf files are scanned, including subfolders; a directory that
                        // cannot be listed is skipped whole.
                        fileNames = Directory.GetFiles(directory, "*.ttf", SearchOption.AllDirectories);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    // Sorting makes the choice between two files with the same family and style
                    // repeatable: within a directory the first path in ordinal order wins, and
                    // across directories the earlier directory in the list wins.
                    Array.Sort(fileNames, StringComparer.Ordinal);
                    foreach (string fileName in fileNames)
                    {
                        if (ReadFace(fileName, out string family, out bool bold, out bool italic))
                        {
                            string key = Key(family, bold, italic);
                            if (!faces.ContainsKey(key))
                                faces.Add(key, fileName);
                        }
                    }
                }
            }

            private static string Key(string family, bool bold, bool italic)
            {
                // Booleans format as "True" or "False", so Arial Bold gives "arial|True|False".
                return family.ToLowerInvariant() + "|" + bold + "|" + italic;
            }

            /// <summary>
            /// Reads the family name (name ID 1) and the bold and italic bits of the head table's
            /// macStyle from a TrueType file.
            /// </summary>
            private static bool ReadFace(string fileName, out string family, out bool bold, out bool italic)
            {
                family = null;
                bold = false;
                italic = false;
                try
                {
                    using (FileStream stream = File.OpenRead(fileName))
                    {
                        byte[] header = Read(stream, 0, 12);
                        // The table directory starts at byte 12; its table count sits at offset 4
                        // and each record is 16 bytes, with the table offset at byte 8 of the
                        // record.
                        int tableCount = UInt16(header, 4);
                        byte[] records = Read(stream, 12, tableCount * 16);
                        long nameOffset = -1, headOffset = -1;
                        for (int index = 0; index < tableCount; index++)
                        {
                            string tag = Encoding.ASCII.GetString(records, index * 16, 4);
                            long offset = UInt32(records, index * 16 + 8);
                            if (tag == "name")
                                nameOffset = offset;
                            else if (tag == "head")
                                headOffset = offset;
                        }
                        if (nameOffset < 0 || headOffset < 0)
                            return false;

                        // macStyle sits 44 bytes into the head table; bit 0 marks bold and bit 1
                        // italic.
                        int macStyle = UInt16(Read(stream, headOffset + 44, 2), 0);
                        bold = (macStyle & 1) != 0;
                        italic = (macStyle & 2) != 0;

                        // The name table header holds the record count at offset 2 and the offset
                        // of string storage at offset 4; string offsets are relative to that
                        // storage.
                        byte[] name = Read(stream, nameOffset, 6);
                        int count = UInt16(name, 2);
                        long storage = nameOffset + UInt16(name, 4);
                        byte[] nameRecords = Read(stream, nameOffset + 6, count * 12);
                        string macFamily = null;
                        for (int index = 0; index < count; index++)
                        {
                            int record = index * 12;
                            int platform = UInt16(nameRecords, record);
                            int language = UInt16(nameRecords, record + 4);
                            int nameId = UInt16(nameRecords, record + 6);
                            int length = UInt16(nameRecords, record + 8);
                            int offset = UInt16(nameRecords, record + 10);
                            if (nameId != 1)
                                continue;
                            // Windows-platform names are UTF-16 big-endian; the first one is
                            // taken, and a later US English (0x409) record replaces it.
                            if (platform == 3 && (family == null || language == 0x409))
                                family = Encoding.BigEndianUnicode.GetString(Read(stream, storage + offset, length));
                            else if (platform == 1 && macFamily == null)
                                macFamily = Encoding.ASCII.GetString(Read(stream, storage + offset, length));
                        }
                        if (family == null)
                            family = macFamily;
                        return !string.IsNullOrEmpty(family);
                    }
                }
                catch (Exception)
                {
                    // A truncated or unreadable file, or one that is not a font, is skipped rather
                    // than stopping the scan.
                    return false;
                }
            }

            private static byte[] Read(Stream stream, long offset, int length)
            {
                byte[] buffer = new byte[length];
                stream.Position = offset;
                int read = 0;
                while (read < length)
                {
                    // A single Read may return fewer bytes than asked, so reading repeats until
                    // the buffer is full; a premature end throws, which ReadFace catches.
                    int count = stream.Read(buffer, read, length - read);
                    if (count <= 0)
                        throw new EndOfStreamException();
                    read += count;
                }
                return buffer;
            }

            private static int UInt16(byte[] buffer, int index)
            {
                // Font files are big-endian; the bytes 0x01 0x02 give 258.
                return (buffer[index] << 8) | buffer[index + 1];
            }

            private static long UInt32(byte[] buffer, int index)
            {
                return ((long)buffer[index] << 24) | ((long)buffer[index + 1] << 16) | ((long)buffer[index + 2] << 8) | buffer[index + 3];
            }

            private FontResolverInfo Find(string family, bool bold, bool italic)
            {
                // An exact face needs no simulation.
                if (faces.TryGetValue(Key(family, bold, italic), out string path))
                    return new FontResolverInfo(path);
                // The regular face stands in for a missing bold or italic one.
                if (faces.TryGetValue(Key(family, false, false), out path))
                    return new FontResolverInfo(path, bold, italic);
                // For bold italic with no regular face, the bold face is used and only italic is
                // simulated.
                if (bold && italic && faces.TryGetValue(Key(family, true, false), out path))
                    return new FontResolverInfo(path, false, true);
                return null;
            }

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // Lower-cased to match the keys built in the constructor.
                string family = (familyName ?? "").ToLowerInvariant();
                FontResolverInfo info = Find(family, isBold, isItalic);
                if (info != null)
                    return info;

                string[] similar = sansFamilies;
                // && binds tighter than ||, so a name containing "serif" counts as serif only when
                // it does not also contain "sans"; "DejaVu Sans Mono" therefore falls through to
                // the monospace list.
                if (Array.IndexOf(serifFamilies, family) >= 0 || family.Contains("times") || family.Contains("antiqua") || family.Contains("serif") && !family.Contains("sans"))
                    similar = serifFamilies;
                else if (Array.IndexOf(monoFamilies, family) >= 0 || family.Contains("courier") || family.Contains("mono") || family.Contains("console"))
                    similar = monoFamilies;
                foreach (string candidate in similar)
                {
                    info = Find(candidate, isBold, isItalic);
                    if (info != null)
                        return info;
                }
                // If the similar list finds nothing, the sans list is tried as a general fallback;
                // for a sans request this repeats the same search.
                foreach (string candidate in sansFamilies)
                {
                    info = Find(candidate, isBold, isItalic);
                    if (info != null)
                        return info;
                }
                // Any font at all is better than none.
                foreach (string path in faces.Values)
                    return new FontResolverInfo(path, isBold, isItalic);
                // Reached only when no font file was found at all.
                return null;
            }

            public byte[] GetFont(string faceName)
            {
                lock (syncRoot)
                {
                    // faceName is the file path passed to FontResolverInfo, so it doubles as the
                    // cache key and the path to read.
                    if (!files.TryGetValue(faceName, out byte[] bytes))
                    {
                        bytes = File.ReadAllBytes(faceName);
                        files.Add(faceName, bytes);
                    }
                    return bytes;
                }
            }
        }
    }
}
