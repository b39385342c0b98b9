/*
 * Modal progress window that copies one database into another. The caller supplies each side
 * either as a connected DataBase or as a file name or MySQL server settings. Copy connects any
 * side not supplied, opening the destination in Create mode, then runs CopyTo and closes both. The
 * copy starts from a timer tick after Load and runs on the UI thread, and the progress callback
 * pumps messages so the bar and label repaint. On completion or on any exception a message box is
 * shown and the window closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectionConfig
{
    public  class FormConverter : Form
    {
        /// <summary>
        /// A DataBase passed in wins over file or server settings, since Copy builds one only when
        /// this is null; among the settings, a file name wins over a host.
        /// </summary>
        private DataBase src;
        private DataBase dest;
        string srcFileName;
        string destFileName;
        string srcHost;
        string destHost;
        string srcDataBase;
        string destDataBase;
        string srcUserName;
        string destUserName;
        string srcPassWord;
        string destPassWord;
        int srcPort;
        int destPort;
        private IContainer components;
        private Label label;
        private ProgressBar progressBar;
        private Button button;
        private Timer timer;

        public FormConverter()
        {
            InitializeComponent();
        }

        public void SetSource(DataBase src)
        {
            this.src = src;
        }

        public void SetSource(string fileName)
        {
            this.srcFileName = fileName;
        }

        public void SetSource(string host, string database, string username, string password, int port)
        {
            this.srcHost = host;
            srcDataBase = database;
            srcUserName = username;
            srcPassWord = password;
            srcPort = port;
        }

        public void SetDest(DataBase dest)
        {
            this.dest = dest;
        }

        public void SetDest(string fileName)
        {
            this.destFileName = fileName;
        }

        public void SetDest(string host, string database, string username, string password, int port)
        {
            this.destHost = host;
            destDataBase = database;
            destUserName = username;
            destPassWord = password;
            destPort = port;
        }

        /// <summary>
        /// A side with neither a file name nor a host stays unconnected, and CopyTo then throws,
        /// which the catch below shows to the user.
        /// </summary>
        public void Copy()
        {
            try
            {
                if (src == null)
                {
                    src = new DataBase();
                    if (!string.IsNullOrEmpty(srcFileName))
                    {
                        src.Connect(srcFileName, DataBaseMode.OpenWrite);
                    }
                    else if (!string.IsNullOrEmpty(srcHost))
                    {
                        src.Connect(DataBaseEngine.MySQL, srcHost, srcDataBase, srcUserName, srcPassWord, srcPort, DataBaseMode.OpenWrite);
                    }
                }
                if (dest == null)
                {
                    dest = new DataBase();
                    if (!string.IsNullOrEmpty(destFileName))
                    {
                        // Create mode replaces any existing .mdb or .db file at that path.
                        dest.Connect(destFileName, DataBaseMode.Create);
                    }
                    else if (!string.IsNullOrEmpty(destHost))
                    {
                        dest.Connect(DataBaseEngine.MySQL, destHost, destDataBase, destUserName, destPassWord, destPort, DataBaseMode.Create);
                    }
                }
                // Only the source reports progress, since CopyTo reads the callback of the
                // instance it runs on.
                src.ProgressDelegate = ProgressDelegate;
                src.CopyTo(dest);
                src.Close();
                dest.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Close();
            }
        }

        /// <summary>
        /// Matches ProgressDelegage; the percentage fits the bar's default range of 0 to 100, and
        /// DoEvents lets the window repaint during the synchronous copy.
        /// </summary>
        private void ProgressDelegate(int progress, string description, bool connected, bool finish)
        {
            progressBar.Value = progress;
            label.Text = string.Format("{0} ({1}%)", description, progress);
            Application.DoEvents();
            // Only a successful CopyTo sends finished; a copy with a failed row throws instead,
            // and the catch in Copy closes the window.
            if (finish == true)
            {
                MessageBox.Show("Baza danych została skopiowana.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
        }

        private void FormConverter_Load(object sender, EventArgs e)
        {
            timer.Start();
        }

        private void button_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stopped first so the copy runs only once; starting it from the tick lets the window
        /// appear before the blocking work begins.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            this.Copy();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.label = new Label();
            this.progressBar = new ProgressBar();
            this.button = new Button();
            this.timer = new Timer(this.components);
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
            // button
            // 
            this.button.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.button.Location = new Point(12, 75);
            this.button.Name = "button";
            this.button.Size = new Size(100, 30);
            this.button.TabIndex = 2;
            this.button.Text = "&Anuluj";
            this.button.UseVisualStyleBackColor = true;
            this.button.Click += new EventHandler(this.button_Click);
            // 
            // timer
            // 
            this.timer.Tick += new EventHandler(this.timer_Tick);
            // 
            // FormConverter
            // 
            this.AutoScaleDimensions = new SizeF(8F, 17F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(564, 117);
            this.Controls.Add(this.button);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.label);
            this.Font = new Font("Arial", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConverter";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Konwersja danych";
            this.Load += new EventHandler(this.FormConverter_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
