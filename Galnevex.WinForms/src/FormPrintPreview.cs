/*
 * Shows the pages of one print item as images and prints them again through the printer's
 * Graphics. Build lays the print out on a fresh print manager with a PrinterGDI, and every later
 * step (showing pages, printing, the last-page button) works on that manager, so it must succeed
 * before the rest is used. ShowPage asks the printer for one page image at the current zoom and
 * swaps it into the picture box. Printing reuses the same printer and manager by pointing the
 * printer at the print Graphics for each page. Saving to PDF, mailing and module actions are
 * followed by a new Build.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Preview of a print item: its pages drawn through PrinterGDI, page by page and zoomed, with
    /// printing, saving to PDF, sending by e-mail and the extra actions of the print module.
    /// </summary>
    public class FormPrintPreview : Form
    {
        /// <summary>
        /// The only zoom levels offered, in percent; the saved zoom and the combo index both have
        /// to map onto one of them.
        /// </summary>
        private static readonly int[] zooms = { 50, 75, 100, 125, 150, 200, 300 };

        private PrintItem printItem;
        private PrintManager printManager;
        /// <summary>
        /// Shared by preview and printing: ShowPage draws through it into images, PrintPage points
        /// it at the printer's Graphics for the time of one page.
        /// </summary>
        private PrinterGDI printer;
        /// <summary>
        /// Settings from the last print dialog that was accepted; null until then. They are reused
        /// by later print documents and passed on to the PDF export.
        /// </summary>
        private PrinterSettings printerSettings;
        private int pageNumber;
        private float zoom;
        /// <summary>
        /// Next page to print and last page to print, set by BeginPrint and advanced by PrintPage
        /// while a document is printing.
        /// </summary>
        private int printPageNumber;
        private int printLastPage;

        private ToolStrip toolStrip;
        private ToolStripButton buttonFirst;
        private ToolStripButton buttonPrevious;
        private ToolStripLabel labelPage;
        private ToolStripButton buttonNext;
        private ToolStripButton buttonLast;
        private ToolStripComboBox comboZoom;
        private Panel panelPage;
        private PictureBox pictureBox;

        public FormPrintPreview(PrintItem printItem)
        {
            this.printItem = printItem;
            Name = "FormPrintPreview";
            // The setting is a whole percent; for example a stored 150 gives 1.5.
            zoom = Settings.ReadInt(Name, "Zoom", 100) / 100f;
            // A value that is not in the list, such as a stored 110, falls back to 100%, so the
            // combo index taken from it below is always a valid entry.
            if (Array.IndexOf(zooms, (int)Math.Round(zoom * 100)) < 0)
                zoom = 1;

            Text = "Podgląd wydruku";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;
            Width = Settings.ReadInt(Name, "Width", Schemas.Scale(900));
            Height = Settings.ReadInt(Name, "Height", Schemas.Scale(700));
            MinimumSize = new Size(Schemas.Scale(400), Schemas.Scale(300));

            toolStrip = new ToolStrip();
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip.ImageScalingSize = new Size(Schemas.Scale(16), Schemas.Scale(16));
            AddButton("Drukuj", "print.png", PrintClick);
            AddButton("PDF", "pdf.png", PdfClick);
            ToolStripButton buttonMail = AddButton("E-mail", "mailsend.png", MailClick);
            buttonMail.Enabled = printItem.PrintModule == null || printItem.PrintModule.IsMailPossible;
            if (printItem.PrintModule != null && printItem.PrintModule.Actions.Count > 0)
            {
                string caption = printItem.PrintModule.ActionsCaption;
                ToolStripDropDownButton actions = new ToolStripDropDownButton(caption.Length > 0 ? caption : "Akcje");
                foreach (PrintModuleAction action in printItem.PrintModule.Actions)
                {
                    // Each handler captures its own action, so every menu item runs the action it
                    // was built from.
                    PrintModuleAction current = action;
                    actions.DropDownItems.Add(current.Caption, null, (sender, e) => ActionClick(current, sender, e));
                }
                toolStrip.Items.Add(actions);
            }
            toolStrip.Items.Add(new ToolStripSeparator());
            // The navigation buttons pass possibly out-of-range numbers; ShowPage clamps them to
            // the pages that exist.
            buttonFirst = AddButton("|<", "", (sender, e) => ShowPage(1));
            buttonPrevious = AddButton("<", "", (sender, e) => ShowPage(pageNumber - 1));
            labelPage = new ToolStripLabel();
            toolStrip.Items.Add(labelPage);
            buttonNext = AddButton(">", "", (sender, e) => ShowPage(pageNumber + 1));
            buttonLast = AddButton(">|", "", (sender, e) => ShowPage(printManager.PageCount));
            toolStrip.Items.Add(new ToolStripSeparator());
            comboZoom = new ToolStripComboBox();
            comboZoom.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (int value in zooms)
                comboZoom.Items.Add(value + "%");
            comboZoom.SelectedIndex = Array.IndexOf(zooms, (int)Math.Round(zoom * 100));
            // The handler is attached only after the first selection is set, so building the
            // window neither redraws nor resets the scroll position.
            comboZoom.SelectedIndexChanged += ZoomChanged;
            toolStrip.Items.Add(comboZoom);
            toolStrip.Items.Add(new ToolStripSeparator());
            AddButton("Zamknij", "", (sender, e) => Close());

            panelPage = new Panel();
            panelPage.Dock = DockStyle.Fill;
            panelPage.AutoScroll = true;
            panelPage.BackColor = Color.Gray;
            pictureBox = new PictureBox();
            pictureBox.SizeMode = PictureBoxSizeMode.Normal;
            pictureBox.Location = new Point(Schemas.Scale(10), Schemas.Scale(10));
            panelPage.Controls.Add(pictureBox);
            // Re-centres on every panel resize, so the page stays in the middle when the window is
            // widened.
            panelPage.Resize += (sender, e) => CenterPage();

            // The fill panel is added before the tool strip so the strip takes the top edge and
            // the panel fills the rest.
            Controls.Add(panelPage);
            Controls.Add(toolStrip);

            KeyDown += FormKeyDown;
            FormClosed += FormClosedHandler;
        }

        private ToolStripButton AddButton(string text, string imageFileName, EventHandler onClick)
        {
            ToolStripButton button = new ToolStripButton(text);
            // An empty file name gives a text-only button, as used for navigation and Zamknij.
            if (imageFileName.Length > 0)
            {
                button.Image = Schemas.Image(imageFileName, 16, 16);
                button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            }
            button.Click += onClick;
            toolStrip.Items.Add(button);
            return button;
        }

        /// <summary>
        /// The print manager holding the laid-out print; null until Build succeeds.
        /// </summary>
        public PrintManager PrintManager
        {
            get { return printManager; }
        }

        public int PageNumber
        {
            get { return pageNumber; }
        }

        /// <summary>
        /// Lays the print out on a new print manager with the GDI printer. False when the print
        /// module refused; its message has then been shown.
        /// </summary>
        public bool Build()
        {
            printer = new PrinterGDI();
            printManager = new PrintManager();
            printManager.Printer = printer;
            // The orientation has to be set before CreatePrint lays out the pages.
            printManager.Landscape = printItem.Landscape;
            printItem.CreatePrint(printManager);
            if (printItem.PrintModule != null && printItem.PrintModule.Aborted)
            {
                if (!string.IsNullOrEmpty(printItem.PrintModule.AbortMessage))
                    Controller.Warning(printItem.PrintModule.AbortMessage);
                // Clearing the manager makes ShowPage do nothing, and FormPrint then skips showing
                // the window.
                printManager = null;
                return false;
            }
            Text = "Podgląd wydruku - " + printManager.Title;
            // On the first Build the page number is still 0, so it gives page 1; on a rebuild the
            // current page is kept within the new count, for example page 5 of a print that now
            // has 3 pages becomes page 3.
            ShowPage(Math.Max(1, Math.Min(pageNumber, printManager.PageCount)));
            return true;
        }

        /// <summary>
        /// Draws the page at the current zoom.
        /// </summary>
        public void ShowPage(int number)
        {
            if (printManager == null)
                return;
            int pageCount = printManager.PageCount;
            // Clamped to 1..pageCount; with zero pages the result is still 1.
            pageNumber = Math.Max(1, Math.Min(number, pageCount));
            Image old = pictureBox.Image;
            // The new image is assigned before the old one is disposed, so the picture box never
            // holds a disposed image.
            pictureBox.Image = printer.PreparePage(printManager, pageNumber, zoom);
            // Sizing the box to the image lets the auto-scrolling panel offer scroll bars for
            // pages larger than the window.
            pictureBox.Size = pictureBox.Image.Size;
            if (old != null)
                old.Dispose();
            labelPage.Text = "Strona " + pageNumber + " / " + pageCount;
            // At the first page the back buttons are off; at the last page the forward buttons are
            // off.
            buttonFirst.Enabled = buttonPrevious.Enabled = pageNumber > 1;
            buttonNext.Enabled = buttonLast.Enabled = pageNumber < pageCount;
            CenterPage();
        }

        /// <summary>
        /// Keeps a page narrower than the window in the middle.
        /// </summary>
        private void CenterPage()
        {
            int margin = Schemas.Scale(10);
            // With a client width of 800 and a page 600 wide the page starts at 100; a page wider
            // than the client would give a negative offset, so the margin is used and the panel
            // scrolls instead.
            int left = Math.Max(margin, (panelPage.ClientSize.Width - pictureBox.Width) / 2);
            // AutoScrollPosition is zero or negative once scrolled, so adding it places the box in
            // the scrolled coordinates the panel uses for its children.
            pictureBox.Location = new Point(left + panelPage.AutoScrollPosition.X, margin + panelPage.AutoScrollPosition.Y);
        }

        private void ZoomChanged(object sender, EventArgs e)
        {
            zoom = zooms[comboZoom.SelectedIndex] / 100f;
            // The old scroll offset would not fit the new page size, so the view returns to the
            // top-left corner.
            panelPage.AutoScrollPosition = new Point(0, 0);
            ShowPage(pageNumber);
        }

        private void FormKeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see these keys before the focused tool-strip control does.
            if (e.KeyCode == Keys.Escape)
                Close();
            else if (e.KeyCode == Keys.PageDown)
                ShowPage(pageNumber + 1);
            else if (e.KeyCode == Keys.PageUp)
                ShowPage(pageNumber - 1);
            else if (e.KeyCode == Keys.Home && e.Control)
                ShowPage(1);
            else if (e.KeyCode == Keys.End && e.Control)
                ShowPage(printManager == null ? 1 : printManager.PageCount);
            else
                return;
            // Reached only for the keys handled above; any other key has already returned without
            // being marked as handled.
            e.Handled = true;
        }

        /// <summary>
        /// Saving and mailing lay the print out again on their own print manager, which clears the
        /// shared page sums, so the preview is laid out anew after them.
        /// </summary>
        private void Rebuild()
        {
            if (!Build())
                Close();
        }

        private void PrintClick(object sender, EventArgs e)
        {
            PrintDocument document = CreatePrintDocument();
            using (PrintDialog dialog = new PrintDialog())
            {
                // The dialog edits this document's PrinterSettings, including the page range read
                // later by BeginPrint.
                dialog.Document = document;
                dialog.UseEXDialog = true;
                // Lets the user enter a page range within MinimumPage and MaximumPage set by
                // CreatePrintDocument.
                dialog.AllowSomePages = true;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            try
            {
                document.Print();
            }
            catch (Exception exception)
            {
                Controller.Error(exception.Message);
            }
            // Keeps the printer, copies and range that were chosen for the next print and for PDF
            // export.
            printerSettings = document.PrinterSettings;
            // Printing ran Prepare on the same manager and printer for other pages, so the preview
            // page is drawn again.
            ShowPage(pageNumber);
        }

        /// <summary>
        /// A document that prints the pages of the print manager, in the print's orientation, with
        /// the printer settings last chosen.
        /// </summary>
        public PrintDocument CreatePrintDocument()
        {
            // Needs a successful Build, because it reads the title, orientation and page count
            // from the print manager.
            PrintDocument document = new PrintDocument();
            if (printerSettings != null)
                document.PrinterSettings = printerSettings;
            document.DocumentName = printManager.Title ?? "";
            document.DefaultPageSettings.Landscape = printManager.Landscape;
            // These limits bound the range the print dialog accepts, and the default range covers
            // every page.
            document.PrinterSettings.MinimumPage = 1;
            document.PrinterSettings.MaximumPage = printManager.PageCount;
            document.PrinterSettings.FromPage = 1;
            document.PrinterSettings.ToPage = printManager.PageCount;
            document.BeginPrint += BeginPrint;
            document.PrintPage += PrintPage;
            return document;
        }

        private void BeginPrint(object sender, PrintEventArgs e)
        {
            PrinterSettings settings = (sender as PrintDocument).PrinterSettings;
            printPageNumber = 1;
            // Any range other than the two below, including all pages, prints from 1 to the page
            // count.
            printLastPage = printManager.PageCount;
            if (settings.PrintRange == PrintRange.SomePages)
            {
                printPageNumber = Math.Max(1, settings.FromPage);
                // For example From 2 and To 10 on a 5-page print gives pages 2 to 5.
                printLastPage = Math.Min(printLastPage, settings.ToPage);
            }
            else if (settings.PrintRange == PrintRange.CurrentPage)
            {
                // Printing the current page uses the page shown in the preview.
                printPageNumber = pageNumber;
                printLastPage = pageNumber;
            }
        }

        /// <summary>
        /// The page is drawn in points from the corner of the sheet, where the print manager
        /// measures from; the printer's Graphics starts at its printable area.
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            e.Graphics.PageUnit = GraphicsUnit.Point;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            // Hard margins are in hundredths of an inch, and one hundredth of an inch is 0.72
            // point; a margin of 25 moves the drawing back by 18 points.
            e.Graphics.TranslateTransform(-e.PageSettings.HardMarginX * 0.72f, -e.PageSettings.HardMarginY * 0.72f);
            printer.Graphics = e.Graphics;
            // Converts the printer's drawing units at PrinterGDI.Dpi into the points set as
            // PageUnit above.
            printer.GraphicsScale = 72f / PrinterGDI.Dpi;
            try
            {
                printManager.Prepare(printPageNumber);
            }
            finally
            {
                // Restoring the printer in finally means that later preview pages draw into images
                // again even when Prepare throws.
                printer.Graphics = null;
                printer.GraphicsScale = 1;
            }
            printPageNumber++;
            // With the range 2..3, printing page 2 leaves 3, so more pages follow; after page 3
            // the counter is 4 and printing stops.
            e.HasMorePages = printPageNumber <= printLastPage;
        }

        private void PdfClick(object sender, EventArgs e)
        {
            FormController.SaveToPDF(printItem, printerSettings);
            Rebuild();
        }

        private void MailClick(object sender, EventArgs e)
        {
            FormSendMail.OpenSendMail(printItem);
            Rebuild();
        }

        private void ActionClick(PrintModuleAction action, object sender, EventArgs e)
        {
            action.Execute(sender, e);
            Rebuild();
        }

        private void FormClosedHandler(object sender, FormClosedEventArgs e)
        {
            // The zoom is stored as a whole percent so that the constructor can check it against
            // the list.
            Settings.WriteInt(Name, "Zoom", (int)Math.Round(zoom * 100));
            // The size is saved only for a normal window, so a maximised or minimised size is
            // never stored.
            if (WindowState == FormWindowState.Normal)
            {
                Settings.WriteInt(Name, "Width", Width);
                Settings.WriteInt(Name, "Height", Height);
            }
            // The last page image is disposed here because ShowPage disposes only the images it
            // replaces.
            if (pictureBox.Image != null)
                pictureBox.Image.Dispose();
        }
    }
}
