/*
 * Shows a copy's progress in a fixed window: ProgressDelegate shows the form on its first call,
 * updates the bar and label, pumps pending messages and closes the form once finished is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ImportExport
{
    /// <summary>
    /// Progress window of one copy. Program never shows it, so it shows itself with the first
    /// report and closes when the copy has finished.
    /// </summary>
    public class FormProgress : Form
    {
        private Label label;
        private ProgressBar progressBar;

        public FormProgress()
        {
            InitializeComponent();
        }

        public void ProgressDelegate(int progress, string description, bool connected, bool finished)
        {
            if (!Visible)
                Show();
            // Clamped because the bar only accepts 0 to 100; the label still shows the raw value.
            progressBar.Value = Math.Max(0, Math.Min(100, progress));
            label.Text = string.Format("{0} ({1}%)", description, progress);
            Application.DoEvents();
            if (finished == true)
                Close();
        }

        private void InitializeComponent()
        {
            this.label = new Label();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.AutoSize = true;
            this.label.Location = new Point(12, 9);
            this.label.Name = "label";
            this.label.Size = new Size(0, 17);
            this.label.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar.Location = new Point(12, 38);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(540, 23);
            this.progressBar.TabIndex = 1;
            // 
            // FormProgress
            // 
            this.AutoScaleDimensions = new SizeF(8F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(564, 75);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.label);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgress";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
