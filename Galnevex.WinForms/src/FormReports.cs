/*
 * Lets the user pick a report, its period and sort order, then draws the report's chart into a
 * bitmap the size of the window, with its sum below. Every choice is written into the shared
 * Reports object, and OpenReport reads the report again and redraws; the Load event sets the first
 * selections and then fills the sort list, the dates and the chart in that order. The refreshing
 * flag is raised while code sets the controls, so change handlers ignore those changes and react
 * only to the user. The chart is redrawn on resize and scrolling, and the scroll bar follows the
 * limits the report gives.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// Reports window: the choice of report, period (with dates for "Inny"), sort and direction, the
    /// chart of the chosen report with its sum, and its print. The choices are kept in Settings when
    /// the window closes.
    /// </summary>
    public class FormReports : Form
    {
        /// <summary>
        /// Index of the period entry with user-chosen dates; it is compared both with the combo
        /// index and with reports.Period.
        /// </summary>
        private const int PeriodOther = 13;

        private Reports reports;
        /// <summary>
        /// Raised while code sets combos, pickers or the scroll bar, so their change handlers
        /// return at once; it is always lowered in finally.
        /// </summary>
        private bool refreshing;
        /// <summary>
        /// The image now shown in the chart, kept so it can be disposed when the next one replaces
        /// it.
        /// </summary>
        private Bitmap bitmap;

        private ComboBox comboReports;
        private ComboBox comboPeriod;
        private DateTimePicker pickerBegin;
        private DateTimePicker pickerEnd;
        private ComboBox comboSort;
        private ComboBox comboDirection;
        private PictureBox pictureChart;
        private HScrollBar scrollBar;
        private Label labelSum;

        public FormReports(Reports reports)
        {
            this.reports = reports;

            Name = "FormReports";
            Text = reports.Title;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;
            Width = Settings.ReadInt(Name, "Width", Schemas.Scale(900));
            Height = Settings.ReadInt(Name, "Height", Schemas.Scale(600));
            MinimumSize = new Size(Schemas.Scale(600), Schemas.Scale(400));

            int space = Schemas.Scale(8);
            int rowHeight = Schemas.Scale(28);
            int labelWidth = Schemas.Scale(100);

            Panel panelTop = new Panel();
            panelTop.Dock = DockStyle.Top;
            panelTop.Width = ClientSize.Width;
            // Three rows of controls and a gap above and below them.
            panelTop.Height = 3 * rowHeight + 2 * space;

            comboReports = AddCombo(panelTop, "Zestawienie:", space, space, labelWidth, Schemas.Scale(500));
            comboReports.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            // Stretches the report combo to the right edge; the right anchor keeps it stretched
            // when the window is resized.
            comboReports.Width = ClientSize.Width - comboReports.Left - space;
            comboReports.Items.AddRange(reports.ReportsList);

            comboPeriod = AddCombo(panelTop, "Okres:", space, space + rowHeight, labelWidth, Schemas.Scale(180));
            comboPeriod.Items.AddRange(reports.PeriodList);
            pickerBegin = AddDatePicker(panelTop, "od", comboPeriod.Right + space, space + rowHeight);
            pickerEnd = AddDatePicker(panelTop, "do", pickerBegin.Right + space, space + rowHeight);

            comboSort = AddCombo(panelTop, "Sortuj według:", space, space + 2 * rowHeight, labelWidth, Schemas.Scale(180));
            comboDirection = AddCombo(panelTop, "Kierunek:", comboSort.Right + space, space + 2 * rowHeight, Schemas.Scale(70), Schemas.Scale(120));
            comboDirection.Items.AddRange(reports.DirectionList);

            Panel panelBottom = new Panel();
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Width = ClientSize.Width;
            panelBottom.Height = Schemas.Scale(40);

            labelSum = new Label();
            labelSum.AutoSize = true;
            labelSum.Location = new Point(space, Schemas.Scale(12));
            labelSum.Font = new Font(Font, FontStyle.Bold);
            panelBottom.Controls.Add(labelSum);

            Button buttonClose = new Button();
            buttonClose.Text = "Zamknij";
            buttonClose.Size = new Size(Schemas.Scale(100), Schemas.Scale(26));
            buttonClose.Location = new Point(ClientSize.Width - buttonClose.Width - space, Schemas.Scale(7));
            buttonClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonClose.Click += (sender, e) => Close();
            panelBottom.Controls.Add(buttonClose);
            CancelButton = buttonClose;

            Button buttonPrint = new Button();
            buttonPrint.Text = "Drukuj";
            buttonPrint.Image = Schemas.Image("print.png", 16, 16);
            buttonPrint.TextImageRelation = TextImageRelation.ImageBeforeText;
            buttonPrint.Size = buttonClose.Size;
            buttonPrint.Location = new Point(buttonClose.Left - buttonPrint.Width - space, buttonClose.Top);
            buttonPrint.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonPrint.Click += PrintClick;
            panelBottom.Controls.Add(buttonPrint);

            scrollBar = new HScrollBar();
            scrollBar.Dock = DockStyle.Bottom;
            // With LargeChange 1 the user can scroll up to Maximum itself, because a scroll bar
            // stops at Maximum - LargeChange + 1.
            scrollBar.SmallChange = 1;
            scrollBar.LargeChange = 1;
            scrollBar.Visible = false;
            scrollBar.ValueChanged += ScrollChanged;

            pictureChart = new PictureBox();
            pictureChart.Dock = DockStyle.Fill;
            pictureChart.BackColor = Color.White;
            pictureChart.Resize += (sender, e) => DrawChart();

            // Docking takes the controls in reverse order, so the top and bottom panels get their
            // edges first, then the scroll bar above the bottom panel, and the chart fills what is
            // left.
            Controls.Add(pictureChart);
            Controls.Add(scrollBar);
            Controls.Add(panelBottom);
            Controls.Add(panelTop);

            // Handlers are attached only after the controls are built, and the first values are
            // set in FormLoad under the refreshing flag.
            comboReports.SelectedIndexChanged += ReportChanged;
            comboPeriod.SelectedIndexChanged += PeriodChanged;
            pickerBegin.ValueChanged += DateChanged;
            pickerEnd.ValueChanged += DateChanged;
            comboSort.SelectedIndexChanged += SortChanged;
            comboDirection.SelectedIndexChanged += SortChanged;
            Load += FormLoad;
            FormClosed += FormClosedHandler;
        }

        private ComboBox AddCombo(Control parent, string caption, int left, int top, int labelWidth, int width)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = false;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.SetBounds(left, top, labelWidth, Schemas.Scale(23));
            parent.Controls.Add(label);
            ComboBox combo = new ComboBox();
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.SetBounds(left + labelWidth, top, width, Schemas.Scale(23));
            parent.Controls.Add(combo);
            return combo;
        }

        private DateTimePicker AddDatePicker(Control parent, string caption, int left, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = false;
            label.TextAlign = ContentAlignment.MiddleRight;
            label.SetBounds(left, top, Schemas.Scale(25), Schemas.Scale(23));
            parent.Controls.Add(label);
            DateTimePicker picker = new DateTimePicker();
            picker.Format = DateTimePickerFormat.Short;
            picker.SetBounds(label.Right + Schemas.Scale(4), top, Schemas.Scale(120), Schemas.Scale(23));
            parent.Controls.Add(picker);
            return picker;
        }

        private void FormLoad(object sender, EventArgs e)
        {
            // A stored index outside the list, for example 7 with five reports, falls back to the
            // first report.
            if (reports.CurrentReportIndex < 0 || reports.CurrentReportIndex >= comboReports.Items.Count)
                reports.CurrentReportIndex = 0;
            refreshing = true;
            try
            {
                if (comboReports.Items.Count > 0)
                    comboReports.SelectedIndex = reports.CurrentReportIndex;
                // Stored indices are clamped to the list; a period of 20 with 14 entries becomes
                // 13.
                comboPeriod.SelectedIndex = Math.Max(0, Math.Min(reports.Period, comboPeriod.Items.Count - 1));
                comboDirection.SelectedIndex = Math.Max(0, Math.Min(reports.Direction, comboDirection.Items.Count - 1));
            }
            finally
            {
                refreshing = false;
            }
            // The sort list comes after the report selection because it depends on the current
            // report, and the dates are shown before the report is opened.
            FillSort();
            ShowDates();
            OpenReport();
        }

        /// <summary>
        /// The sort choices name the columns of the current report.
        /// </summary>
        private void FillSort()
        {
            if (comboReports.Items.Count == 0)
                return;
            refreshing = true;
            try
            {
                comboSort.Items.Clear();
                // Changing report replaces the list completely, and the stored sort index is
                // clamped to the new number of columns.
                comboSort.Items.AddRange(reports.SortList);
                comboSort.SelectedIndex = Math.Max(0, Math.Min(reports.Sort, comboSort.Items.Count - 1));
            }
            finally
            {
                refreshing = false;
            }
        }

        /// <summary>
        /// The dates of the period; they can be changed for "Inny" only.
        /// </summary>
        private void ShowDates()
        {
            refreshing = true;
            try
            {
                pickerBegin.Value = reports.BeginDate;
                // The end picker gets the date alone, without its time of day.
                pickerEnd.Value = reports.EndDate.Date;
                pickerBegin.Enabled = pickerEnd.Enabled = reports.Period == PeriodOther;
            }
            finally
            {
                refreshing = false;
            }
        }

        private void ReportChanged(object sender, EventArgs e)
        {
            if (refreshing)
                return;
            reports.CurrentReportIndex = comboReports.SelectedIndex;
            FillSort();
            OpenReport();
        }

        private void PeriodChanged(object sender, EventArgs e)
        {
            if (refreshing)
                return;
            // For the user-chosen entry the dates already in the pickers are handed to reports;
            // any other entry is stored as the period, and ShowDates then reads back the dates
            // from reports.
            if (comboPeriod.SelectedIndex == PeriodOther)
            {
                reports.BeginDate = pickerBegin.Value;
                reports.EndDate = pickerEnd.Value;
            }
            else
            {
                reports.Period = comboPeriod.SelectedIndex;
            }
            ShowDates();
            OpenReport();
        }

        private void DateChanged(object sender, EventArgs e)
        {
            if (refreshing)
                return;
            // Both dates are passed each time, whichever picker changed.
            reports.BeginDate = pickerBegin.Value;
            reports.EndDate = pickerEnd.Value;
            OpenReport();
        }

        private void SortChanged(object sender, EventArgs e)
        {
            if (refreshing)
                return;
            // Shared by the sort and direction combos, so both indices are stored whichever one
            // changed.
            reports.Sort = comboSort.SelectedIndex;
            reports.Direction = comboDirection.SelectedIndex;
            OpenReport();
        }

        /// <summary>
        /// Reads the current report for the chosen period and shows its chart and sum.
        /// </summary>
        private void OpenReport()
        {
            if (comboReports.Items.Count == 0)
                return;
            try
            {
                Cursor = Cursors.WaitCursor;
                // A failed read shows its message, and the sum and chart below are still updated
                // from what reports holds.
                reports.Open();
            }
            catch (Exception exception)
            {
                Controller.Error(exception.Message);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // The unit is added only when there is one; an empty unit leaves just the sum.
            labelSum.Text = "Suma: " + reports.Sum.ToCurrencyString() + (reports.Unit.Length > 0 ? " " + reports.Unit : "");
            DrawChart();
        }

        /// <summary>
        /// Draws the chart of the current report at the size of the window, and sets the scroll bar
        /// the report asks for.
        /// </summary>
        private void DrawChart()
        {
            // Creating a bitmap with a zero width or height throws, so nothing is drawn while the
            // chart has no area.
            if (comboReports.Items.Count == 0 || pictureChart.ClientSize.Width <= 0 || pictureChart.ClientSize.Height <= 0)
                return;
            Galnevex.Library.Report report = reports.Report;
            Bitmap image = new Bitmap(pictureChart.ClientSize.Width, pictureChart.ClientSize.Height);
            report.PrepareChart(image, image.Width, image.Height);
            // The new image is shown before the old one is disposed, so the picture box never
            // holds a disposed bitmap.
            pictureChart.Image = image;
            if (bitmap != null)
                bitmap.Dispose();
            bitmap = image;

            refreshing = true;
            try
            {
                scrollBar.Minimum = report.ScrollMin;
                // Maximum is raised to ScrollMin when needed, so Minimum never exceeds it; the
                // value is then clamped, for example 15 with limits 0 to 10 becomes 10.
                scrollBar.Maximum = Math.Max(report.ScrollMin, report.ScrollMax);
                scrollBar.Value = Math.Max(scrollBar.Minimum, Math.Min(report.ScrollValue, scrollBar.Maximum));
                scrollBar.Visible = report.ScrollVisible;
            }
            finally
            {
                refreshing = false;
            }
        }

        private void ScrollChanged(object sender, EventArgs e)
        {
            if (refreshing || comboReports.Items.Count == 0)
                return;
            // The new position is given to the report first, because DrawChart reads it back
            // through ScrollValue.
            reports.Report.ScrollValue = scrollBar.Value;
            DrawChart();
        }

        private void PrintClick(object sender, EventArgs e)
        {
            if (comboReports.Items.Count == 0)
                return;
            // Prints the report that is currently selected, through the print window with its
            // parameters.
            new FormPrint(reports.PrintItem).Open();
        }

        private void FormClosedHandler(object sender, FormClosedEventArgs e)
        {
            // Saves the report, period, sort and direction choices kept in reports; the window
            // size is saved only for a normal window.
            reports.SaveSettings();
            if (WindowState == FormWindowState.Normal)
            {
                Settings.WriteInt(Name, "Width", Width);
                Settings.WriteInt(Name, "Height", Height);
            }
        }
    }
}
