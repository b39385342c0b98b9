/*
 * Lets the user choose one of three database connection methods (local file, remote server, cloud
 * account), enter its parameters, test the connection and save the settings. On load, values are
 * read from connection.xml in the process's current directory into the controls; if reading fails,
 * defaults for the local file are filled in instead. Save and Test both call Connect, which opens
 * a DataBase for whichever radio button is checked. Save first checks that the chosen method's
 * fields are filled, and writes connection.xml only after a successful connection. Test can also
 * offer to copy a local database into an empty remote or cloud target through FormConverter.
 */
namespace ConnectionConfig
{

    using System;
    using System.Windows.Forms;
    using MySql.Data.MySqlClient;
    using System.Xml.Linq;
    using System.Xml;

    public class FormMain : Form
    {

        private System.ComponentModel.IContainer components;
        private GroupBox groupBoxSource;
        private Label labelSrcFile;
        private TextBox textBoxSrcFile;
        private Button buttonSave;
        private Button buttonTest;
        private Button buttonClose;
        private RadioButton radioButtonSrcLocal;
        private RadioButton radioButtonSrcRemote;
        private Label labelSrcPasswd;
        private TextBox textBoxSrcUserName;
        private Label labelSrcUserName;
        private TextBox textBoxSrcDataBase;
        private Label labelSrcDataBase;
        private TextBox textBoxSrcHost;
        private Label labelSrcHost;
        private TextBox textBoxSrcCloudPasswd;
        private Label labelSrcCloudPasswd;
        private TextBox textBoxSrcCloudLogin;
        private Label labelSrcCloudLogin;
        private RadioButton radioButtonSrcCloud;
        private Button buttonOpen;
        /// <summary>
        /// Used by buttonOpen_Click to fill the local file path, and by buttonTest_Click to pick
        /// the source file for a transfer.
        /// </summary>
        private OpenFileDialog openFileDialog;
        private SaveFileDialog saveFileDialog;
        private Label labelSrcPort;
        /// <summary>
        /// Holds the remote port; InitializeComponent limits it to 0–65535 and starts it at 3306.
        /// </summary>
        private NumericUpDown numericUpDownSrcPort;
        private PictureBox pictureBoxSrc;
        private TextBox textBoxSrcPasswd;
        private Label labelSrcDriver;
        private ComboBox comboBoxSrcDriver;

        public FormMain()
        {

            this.InitializeComponent();

        }

        /// <summary>
        /// Saving is a three-step gate: required fields for the checked method, then a real
        /// connection through Connect, and only then the XML write. The first failing check shows
        /// an error and returns, so nothing is written.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {

            // The field checks run only while the group box is visible; otherwise the connection
            // attempt alone decides whether to save.
            if (this.groupBoxSource.Visible)
            {

                if (this.radioButtonSrcLocal.Checked)
                {

                    if (this.textBoxSrcFile.Text.Length == 0)
                    {

                        MessageBox.Show("Nie wskazano pliku lokalnej bazy danych.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                    // A relative path is resolved against the current directory, the same
                    // directory the XML file is written to.
                    if (!System.IO.File.Exists(this.textBoxSrcFile.Text))
                    {

                        MessageBox.Show("Wskazany plik bazy danych nie istnieje.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                }
                else if (this.radioButtonSrcRemote.Checked)
                {

                    if (this.textBoxSrcHost.Text.Length == 0)
                    {

                        MessageBox.Show("Nie wskazano adresu serwera zdalnej bazy danych.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                    if (this.textBoxSrcDataBase.Text.Length == 0)
                    {

                        MessageBox.Show("Nie wskazano nazwy zdalnej bazy danych.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                    if (this.textBoxSrcUserName.Text.Length == 0)
                    {

                        MessageBox.Show("Nie wskazano użytkownika do zdalnej bazy danych.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                    if (this.textBoxSrcPasswd.Text.Length == 0)
                    {

                        MessageBox.Show("Nie wskazano hasła do zdalnej bazy danych.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                }
                else if (this.radioButtonSrcCloud.Checked)
                {

                    if (this.textBoxSrcCloudLogin.Text.Length == 0)
                    {

                        MessageBox.Show("Nie wskazano loginu do chmury.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                    if (this.textBoxSrcCloudPasswd.Text.Length == 0)
                    {

                        MessageBox.Show("Nie wskazano hasła do chmury.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;

                    }

                }

            }

            bool Connected, Empty;

            // Only the Connected flag is used here; the empty-database case matters only to
            // buttonTest_Click.
            this.Connect(out Connected, out Empty);

            if (Connected)
            {

                // This stays null if no radio button is checked; XElement skips null content, so
                // the saved file then has no Method element.
                XElement Method = null;

                if (this.radioButtonSrcLocal.Checked)
                {

                    Method = new XElement("Method", "Local");

                }
                else if (this.radioButtonSrcRemote.Checked)
                {

                    Method = new XElement("Method", "Remote");

                }
                else if (this.radioButtonSrcCloud.Checked)
                {

                    Method = new XElement("Method", "Cloud");

                }

                // All three sections are written whatever method is chosen, so values typed for
                // inactive methods survive a save and reload.
                XElement Local = new XElement("Local",
                    new XElement("FileName", this.textBoxSrcFile.Text),
                    new XElement("Driver", this.comboBoxSrcDriver.Text)
                );

                XElement Remote = new XElement("Remote",
                    new XElement("Server", this.textBoxSrcHost.Text),
                    new XElement("Port", this.numericUpDownSrcPort.Text),
                    new XElement("Database", this.textBoxSrcDataBase.Text),
                    new XElement("Uid", this.textBoxSrcUserName.Text),
                    new XElement("Pwd", this.textBoxSrcPasswd.Text)
                );

                XElement Cloud = new XElement("Cloud",
                    new XElement("Login", this.textBoxSrcCloudLogin.Text),
                    new XElement("Password", this.textBoxSrcCloudPasswd.Text)
                );

                XElement ConnectionConfig = new XElement("ConnectionConfig", Method, Local, Remote, Cloud);

                // A bare file name, so the file lands in the current directory, which is where
                // FormMain_Load looks for it.
                ConnectionConfig.Save("connection.xml");

                MessageBox.Show("Dane konfiguracyjne zostały zapisane.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

            }
            else
            {

                MessageBox.Show("Nie można nawiązać połączenia z bazą danych dla zadanych parametrów.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

        }

        /// <summary>
        /// textBoxSrcFile is read-only, so this dialog is the only way the user can change the
        /// local path.
        /// </summary>
        private void buttonOpen_Click(object sender, EventArgs e)
        {

            if (this.openFileDialog.ShowDialog() == DialogResult.OK)
            {

                this.textBoxSrcFile.Text = this.openFileDialog.FileName;

            }

        }

        /// <summary>
        /// All three radio buttons share this handler, and it recomputes every control group from
        /// all three Checked flags. Which button raised the event therefore does not matter. A
        /// switch raises it twice, once for the button losing the check and once for the button
        /// gaining it, and both calls leave the same final state.
        /// </summary>
        private void radioButtonSrc_CheckedChanged(object sender, EventArgs e)
        {

            // Źródło lokalne

            this.labelSrcFile.Enabled = this.radioButtonSrcLocal.Checked;
            this.textBoxSrcFile.Enabled = this.radioButtonSrcLocal.Checked;
            this.labelSrcDriver.Enabled = this.radioButtonSrcLocal.Checked;
            this.comboBoxSrcDriver.Enabled = this.radioButtonSrcLocal.Checked;
            this.buttonOpen.Enabled = this.radioButtonSrcLocal.Checked;

            // Źródło zdalne

            this.labelSrcHost.Enabled = this.radioButtonSrcRemote.Checked;
            this.textBoxSrcHost.Enabled = this.radioButtonSrcRemote.Checked;
            this.labelSrcPort.Enabled = this.radioButtonSrcRemote.Checked;
            this.numericUpDownSrcPort.Enabled = this.radioButtonSrcRemote.Checked;
            this.labelSrcDataBase.Enabled = this.radioButtonSrcRemote.Checked;
            this.textBoxSrcDataBase.Enabled = this.radioButtonSrcRemote.Checked;
            this.labelSrcUserName.Enabled = this.radioButtonSrcRemote.Checked;
            this.textBoxSrcUserName.Enabled = this.radioButtonSrcRemote.Checked;
            this.labelSrcPasswd.Enabled = this.radioButtonSrcRemote.Checked;
            this.textBoxSrcPasswd.Enabled = this.radioButtonSrcRemote.Checked;

            // Źródło w chmurze

            this.labelSrcCloudLogin.Enabled = this.radioButtonSrcCloud.Checked;
            this.textBoxSrcCloudLogin.Enabled = this.radioButtonSrcCloud.Checked;
            this.labelSrcCloudPasswd.Enabled = this.radioButtonSrcCloud.Checked;
            this.textBoxSrcCloudPasswd.Enabled = this.radioButtonSrcCloud.Checked;

        }

        /// <summary>
        /// Any failure while reading (missing file, bad XML, or a missing element that yields null
        /// and then a NullReferenceException) lands in the catch. Values already assigned before
        /// the failing line are kept.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {

            try
            {

                // - Read

                XmlDocument document = new XmlDocument();

                document.Load("connection.xml");

                XmlElement ConnectionConfig = document["ConnectionConfig"];

                XmlElement Method = ConnectionConfig["Method"];
                XmlElement Local = ConnectionConfig["Local"];
                XmlElement Remote = ConnectionConfig["Remote"];
                XmlElement Cloud = ConnectionConfig["Cloud"];

                // Each button is set from its own comparison. If the stored text matches none of
                // the three, all end up unchecked, and Connect then attempts nothing and reports
                // no connection.
                this.radioButtonSrcLocal.Checked = Method.InnerText == "Local";
                this.radioButtonSrcRemote.Checked = Method.InnerText == "Remote";
                this.radioButtonSrcCloud.Checked = Method.InnerText == "Cloud";

                this.textBoxSrcFile.Text = Local["FileName"].InnerText;
                this.comboBoxSrcDriver.Text = Local["Driver"].InnerText;

                this.textBoxSrcHost.Text = Remote["Server"].InnerText;
                this.numericUpDownSrcPort.Text = Remote["Port"].InnerText;
                this.textBoxSrcDataBase.Text = Remote["Database"].InnerText;
                this.textBoxSrcUserName.Text = Remote["Uid"].InnerText;
                this.textBoxSrcPasswd.Text = Remote["Pwd"].InnerText;

                this.textBoxSrcCloudLogin.Text = Cloud["Login"].InnerText;
                this.textBoxSrcCloudPasswd.Text = Cloud["Password"].InnerText;

            }
            catch (Exception)
            {

                // Only the file name and driver get defaults; the other fields keep the state
                // InitializeComponent gave them, including Local checked and port 3306. "ODBC"
                // matches one of the combo box items.
                this.textBoxSrcFile.Text = "database.mdb";
                this.comboBoxSrcDriver.Text = "ODBC";

            }

            // Called directly because CheckedChanged does not fire when the loaded method is
            // Local, which is already checked at start. Without this call, the enabled state of
            // the other groups would not match the selection.
            this.radioButtonSrc_CheckedChanged(sender, e);

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {

            this.Close();

        }

        /// <summary>
        /// Opens a DataBase in OpenWrite mode for the checked method and reports through the out
        /// flags whether it connected and whether the target is empty. With the ACE OLEDB driver,
        /// TestACE runs first; if it fails, the method returns null with both flags false.
        /// Otherwise the caller gets the DataBase back even when the connection failed.
        /// </summary>
        private DataBase Connect(out bool Connected, out bool Empty)
        {

            Connected = false;

            DataBase dataBase = new DataBase();

            // - Ustawienia dla bazy docelowej

            if (this.radioButtonSrcLocal.Checked)
            {

                // The comparison is against the exact combo item text, so ODBC skips this
                // pre-check.
                if (this.comboBoxSrcDriver.Text == "ACE OLEDB")
                {

                    if (!dataBase.TestACE(this.textBoxSrcFile.Text))
                    {

                        Empty = false;
                        return null;

                    }

                }

                Connected = dataBase.Connect(this.textBoxSrcFile.Text, DataBaseMode.OpenWrite);

            }
            else if (this.radioButtonSrcRemote.Checked)
            {

                // The port is cast from decimal to int; the control's 0–65535 range guarantees the
                // value fits.
                Connected = dataBase.Connect(this.textBoxSrcHost.Text, this.textBoxSrcDataBase.Text, this.textBoxSrcUserName.Text, this.textBoxSrcPasswd.Text, (int)this.numericUpDownSrcPort.Value, DataBaseMode.OpenWrite);

            }
            else if (this.radioButtonSrcCloud.Checked)
            {

                Connected = dataBase.Connect(this.textBoxSrcCloudLogin.Text, this.textBoxSrcCloudPasswd.Text, DataBaseMode.OpenWrite);

            }

            if (Connected)
            {

                // IsEmpty is read only after a successful connection. When the connection fails,
                // Empty is false, so callers never offer a transfer for it.
                Empty = dataBase.IsEmpty;

            }
            else
            {

                Empty = false;

            }

            return dataBase;

        }

        /// <summary>
        /// Tests the current settings. If the target is reachable, empty and not a local file, it
        /// offers to copy a chosen local database into it through FormConverter. FormConverter is
        /// shown modally, so both DataBase objects stay open until it closes. The source is closed
        /// after that, and the target is closed last.
        /// </summary>
        private void buttonTest_Click(object sender, EventArgs e)
        {

            bool Connected, Empty;

            DataBase dataBase = this.Connect(out Connected, out Empty);

            if (Connected)
            {

                // If the user answers No to the transfer question, no further message is shown.
                if (Empty && !this.radioButtonSrcLocal.Checked)
                {

                    if (MessageBox.Show("Połączenie z bazą danych zostało nawiązane. Docelowa baza danych jest w tej chwili pusta. Czy chcesz przetransferować dotychczasową lokalną bazę danych wraz z danymi do wskazanej bazy danych?", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {

                        DataBase Source = new DataBase();

                        // The source file is picked with the same dialog used by buttonOpen_Click,
                        // so it opens with that dialog's filter and last location.
                        if (this.openFileDialog.ShowDialog() == DialogResult.OK)
                        {

                            Source.Connect(this.openFileDialog.FileName, DataBaseMode.OpenWrite);

                            FormConverter formConverter = new FormConverter();

                            formConverter.SetSource(Source);
                            formConverter.SetDest(dataBase);

                            formConverter.ShowDialog();

                        }

                        Source.Close();

                    }

                }
                else
                {

                    MessageBox.Show("Połączenie z bazą danych zostało nawiązane.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

                }

            }
            else
            {

                MessageBox.Show("Nie można nawiązać połączenia z bazą danych.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

            // The DataBase is null when the ACE pre-check failed inside Connect, so there is
            // nothing to close.
            if (dataBase != null)
            {

                dataBase.Close();

            }

        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the components container, if present, before the base Form cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (disposing && (this.components != null))
            {

                this.components.Dispose();

            }

            base.Dispose(disposing);
            
        }

        /// <summary>
        /// Builds and lays out the controls and wires every event used above. Key settings: the
        /// file box is read-only, the driver list allows only ODBC or ACE OLEDB, the port spans
        /// 0–65535 with 3306 preset, Local starts checked, and the close button calls
        /// buttonCancel_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.groupBoxSource = new System.Windows.Forms.GroupBox();
            this.pictureBoxSrc = new System.Windows.Forms.PictureBox();
            this.labelSrcPort = new System.Windows.Forms.Label();
            this.numericUpDownSrcPort = new System.Windows.Forms.NumericUpDown();
            this.textBoxSrcPasswd = new System.Windows.Forms.TextBox();
            this.labelSrcPasswd = new System.Windows.Forms.Label();
            this.textBoxSrcUserName = new System.Windows.Forms.TextBox();
            this.labelSrcUserName = new System.Windows.Forms.Label();
            this.textBoxSrcDataBase = new System.Windows.Forms.TextBox();
            this.labelSrcDataBase = new System.Windows.Forms.Label();
            this.textBoxSrcHost = new System.Windows.Forms.TextBox();
            this.labelSrcHost = new System.Windows.Forms.Label();
            this.textBoxSrcCloudPasswd = new System.Windows.Forms.TextBox();
            this.labelSrcCloudPasswd = new System.Windows.Forms.Label();
            this.textBoxSrcCloudLogin = new System.Windows.Forms.TextBox();
            this.labelSrcCloudLogin = new System.Windows.Forms.Label();
            this.buttonOpen = new System.Windows.Forms.Button();
            this.textBoxSrcFile = new System.Windows.Forms.TextBox();
            this.labelSrcFile = new System.Windows.Forms.Label();
            this.radioButtonSrcCloud = new System.Windows.Forms.RadioButton();
            this.radioButtonSrcRemote = new System.Windows.Forms.RadioButton();
            this.radioButtonSrcLocal = new System.Windows.Forms.RadioButton();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonTest = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.labelSrcDriver = new System.Windows.Forms.Label();
            this.comboBoxSrcDriver = new System.Windows.Forms.ComboBox();
            this.groupBoxSource.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSrc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSrcPort)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxSource
            // 
            this.groupBoxSource.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSource.Controls.Add(this.comboBoxSrcDriver);
            this.groupBoxSource.Controls.Add(this.labelSrcDriver);
            this.groupBoxSource.Controls.Add(this.pictureBoxSrc);
            this.groupBoxSource.Controls.Add(this.labelSrcPort);
            this.groupBoxSource.Controls.Add(this.numericUpDownSrcPort);
            this.groupBoxSource.Controls.Add(this.textBoxSrcPasswd);
            this.groupBoxSource.Controls.Add(this.labelSrcPasswd);
            this.groupBoxSource.Controls.Add(this.textBoxSrcUserName);
            this.groupBoxSource.Controls.Add(this.labelSrcUserName);
            this.groupBoxSource.Controls.Add(this.textBoxSrcDataBase);
            this.groupBoxSource.Controls.Add(this.labelSrcDataBase);
            this.groupBoxSource.Controls.Add(this.textBoxSrcHost);
            this.groupBoxSource.Controls.Add(this.labelSrcHost);
            this.groupBoxSource.Controls.Add(this.textBoxSrcCloudPasswd);
            this.groupBoxSource.Controls.Add(this.labelSrcCloudPasswd);
            this.groupBoxSource.Controls.Add(this.textBoxSrcCloudLogin);
            this.groupBoxSource.Controls.Add(this.labelSrcCloudLogin);
            this.groupBoxSource.Controls.Add(this.buttonOpen);
            this.groupBoxSource.Controls.Add(this.textBoxSrcFile);
            this.groupBoxSource.Controls.Add(this.labelSrcFile);
            this.groupBoxSource.Controls.Add(this.radioButtonSrcCloud);
            this.groupBoxSource.Controls.Add(this.radioButtonSrcRemote);
            this.groupBoxSource.Controls.Add(this.radioButtonSrcLocal);
            this.groupBoxSource.Location = new System.Drawing.Point(12, 13);
            this.groupBoxSource.Name = "groupBoxSource";
            this.groupBoxSource.Size = new System.Drawing.Size(545, 496);
            this.groupBoxSource.TabIndex = 0;
            this.groupBoxSource.TabStop = false;
            this.groupBoxSource.Text = " Źródło danych ";
            // 
            // pictureBoxSrc
            // 
            this.pictureBoxSrc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBoxSrc.ErrorImage = null;
            this.pictureBoxSrc.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxSrc.Image")));
            this.pictureBoxSrc.InitialImage = null;
            this.pictureBoxSrc.Location = new System.Drawing.Point(402, 352);
            this.pictureBoxSrc.Name = "pictureBoxSrc";
            this.pictureBoxSrc.Size = new System.Drawing.Size(128, 128);
            this.pictureBoxSrc.TabIndex = 27;
            this.pictureBoxSrc.TabStop = false;
            // 
            // labelSrcPort
            // 
            this.labelSrcPort.Location = new System.Drawing.Point(30, 235);
            this.labelSrcPort.Name = "labelSrcPort";
            this.labelSrcPort.Size = new System.Drawing.Size(100, 17);
            this.labelSrcPort.TabIndex = 25;
            this.labelSrcPort.Text = "Port";
            this.labelSrcPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // numericUpDownSrcPort
            // 
            this.numericUpDownSrcPort.Location = new System.Drawing.Point(142, 233);
            this.numericUpDownSrcPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownSrcPort.Name = "numericUpDownSrcPort";
            this.numericUpDownSrcPort.Size = new System.Drawing.Size(100, 25);
            this.numericUpDownSrcPort.TabIndex = 5;
            this.numericUpDownSrcPort.Value = new decimal(new int[] {
            3306,
            0,
            0,
            0});
            // 
            // textBoxSrcPasswd
            // 
            this.textBoxSrcPasswd.Location = new System.Drawing.Point(142, 323);
            this.textBoxSrcPasswd.Name = "textBoxSrcPasswd";
            this.textBoxSrcPasswd.PasswordChar = '*';
            this.textBoxSrcPasswd.Size = new System.Drawing.Size(100, 25);
            this.textBoxSrcPasswd.TabIndex = 8;
            // 
            // labelSrcPasswd
            // 
            this.labelSrcPasswd.Location = new System.Drawing.Point(30, 326);
            this.labelSrcPasswd.Name = "labelSrcPasswd";
            this.labelSrcPasswd.Size = new System.Drawing.Size(100, 17);
            this.labelSrcPasswd.TabIndex = 22;
            this.labelSrcPasswd.Text = "Hasło";
            this.labelSrcPasswd.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxSrcUserName
            // 
            this.textBoxSrcUserName.Location = new System.Drawing.Point(142, 293);
            this.textBoxSrcUserName.Name = "textBoxSrcUserName";
            this.textBoxSrcUserName.Size = new System.Drawing.Size(100, 25);
            this.textBoxSrcUserName.TabIndex = 7;
            // 
            // labelSrcUserName
            // 
            this.labelSrcUserName.Location = new System.Drawing.Point(30, 296);
            this.labelSrcUserName.Name = "labelSrcUserName";
            this.labelSrcUserName.Size = new System.Drawing.Size(100, 17);
            this.labelSrcUserName.TabIndex = 20;
            this.labelSrcUserName.Text = "Użytkownik";
            this.labelSrcUserName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxSrcDataBase
            // 
            this.textBoxSrcDataBase.Location = new System.Drawing.Point(142, 263);
            this.textBoxSrcDataBase.Name = "textBoxSrcDataBase";
            this.textBoxSrcDataBase.Size = new System.Drawing.Size(100, 25);
            this.textBoxSrcDataBase.TabIndex = 6;
            // 
            // labelSrcDataBase
            // 
            this.labelSrcDataBase.Location = new System.Drawing.Point(30, 266);
            this.labelSrcDataBase.Name = "labelSrcDataBase";
            this.labelSrcDataBase.Size = new System.Drawing.Size(100, 17);
            this.labelSrcDataBase.TabIndex = 18;
            this.labelSrcDataBase.Text = "Baza danych";
            this.labelSrcDataBase.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxSrcHost
            // 
            this.textBoxSrcHost.Location = new System.Drawing.Point(142, 203);
            this.textBoxSrcHost.Name = "textBoxSrcHost";
            this.textBoxSrcHost.Size = new System.Drawing.Size(220, 25);
            this.textBoxSrcHost.TabIndex = 4;
            // 
            // labelSrcHost
            // 
            this.labelSrcHost.Location = new System.Drawing.Point(30, 206);
            this.labelSrcHost.Name = "labelSrcHost";
            this.labelSrcHost.Size = new System.Drawing.Size(100, 17);
            this.labelSrcHost.TabIndex = 16;
            this.labelSrcHost.Text = "Host";
            this.labelSrcHost.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxSrcCloudPasswd
            // 
            this.textBoxSrcCloudPasswd.Location = new System.Drawing.Point(142, 443);
            this.textBoxSrcCloudPasswd.Name = "textBoxSrcCloudPasswd";
            this.textBoxSrcCloudPasswd.PasswordChar = '*';
            this.textBoxSrcCloudPasswd.Size = new System.Drawing.Size(100, 25);
            this.textBoxSrcCloudPasswd.TabIndex = 11;
            // 
            // labelSrcCloudPasswd
            // 
            this.labelSrcCloudPasswd.Location = new System.Drawing.Point(30, 446);
            this.labelSrcCloudPasswd.Name = "labelSrcCloudPasswd";
            this.labelSrcCloudPasswd.Size = new System.Drawing.Size(100, 17);
            this.labelSrcCloudPasswd.TabIndex = 14;
            this.labelSrcCloudPasswd.Text = "Hasło";
            this.labelSrcCloudPasswd.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxSrcCloudLogin
            // 
            this.textBoxSrcCloudLogin.Location = new System.Drawing.Point(142, 413);
            this.textBoxSrcCloudLogin.Name = "textBoxSrcCloudLogin";
            this.textBoxSrcCloudLogin.Size = new System.Drawing.Size(100, 25);
            this.textBoxSrcCloudLogin.TabIndex = 10;
            // 
            // labelSrcCloudLogin
            // 
            this.labelSrcCloudLogin.Location = new System.Drawing.Point(30, 416);
            this.labelSrcCloudLogin.Name = "labelSrcCloudLogin";
            this.labelSrcCloudLogin.Size = new System.Drawing.Size(100, 17);
            this.labelSrcCloudLogin.TabIndex = 12;
            this.labelSrcCloudLogin.Text = "Login";
            this.labelSrcCloudLogin.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // buttonOpen
            // 
            this.buttonOpen.Location = new System.Drawing.Point(371, 81);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(150, 25);
            this.buttonOpen.TabIndex = 2;
            this.buttonOpen.Text = "Wybierz plik...";
            this.buttonOpen.UseVisualStyleBackColor = true;
            this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
            // 
            // textBoxSrcFile
            // 
            this.textBoxSrcFile.Location = new System.Drawing.Point(142, 80);
            this.textBoxSrcFile.Name = "textBoxSrcFile";
            this.textBoxSrcFile.ReadOnly = true;
            this.textBoxSrcFile.Size = new System.Drawing.Size(220, 25);
            this.textBoxSrcFile.TabIndex = 1;
            // 
            // labelSrcFile
            // 
            this.labelSrcFile.Location = new System.Drawing.Point(30, 84);
            this.labelSrcFile.Name = "labelSrcFile";
            this.labelSrcFile.Size = new System.Drawing.Size(100, 17);
            this.labelSrcFile.TabIndex = 9;
            this.labelSrcFile.Text = "Baza danych";
            this.labelSrcFile.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // radioButtonSrcCloud
            // 
            this.radioButtonSrcCloud.AutoSize = true;
            this.radioButtonSrcCloud.Location = new System.Drawing.Point(20, 373);
            this.radioButtonSrcCloud.Name = "radioButtonSrcCloud";
            this.radioButtonSrcCloud.Size = new System.Drawing.Size(82, 21);
            this.radioButtonSrcCloud.TabIndex = 9;
            this.radioButtonSrcCloud.Text = "Chmura";
            this.radioButtonSrcCloud.UseVisualStyleBackColor = true;
            this.radioButtonSrcCloud.CheckedChanged += new System.EventHandler(this.radioButtonSrc_CheckedChanged);
            // 
            // radioButtonSrcRemote
            // 
            this.radioButtonSrcRemote.AutoSize = true;
            this.radioButtonSrcRemote.Location = new System.Drawing.Point(20, 163);
            this.radioButtonSrcRemote.Name = "radioButtonSrcRemote";
            this.radioButtonSrcRemote.Size = new System.Drawing.Size(122, 21);
            this.radioButtonSrcRemote.TabIndex = 3;
            this.radioButtonSrcRemote.Text = "Serwer zdalny";
            this.radioButtonSrcRemote.UseVisualStyleBackColor = true;
            this.radioButtonSrcRemote.CheckedChanged += new System.EventHandler(this.radioButtonSrc_CheckedChanged);
            // 
            // radioButtonSrcLocal
            // 
            this.radioButtonSrcLocal.AutoSize = true;
            this.radioButtonSrcLocal.Checked = true;
            this.radioButtonSrcLocal.Location = new System.Drawing.Point(20, 40);
            this.radioButtonSrcLocal.Name = "radioButtonSrcLocal";
            this.radioButtonSrcLocal.Size = new System.Drawing.Size(174, 21);
            this.radioButtonSrcLocal.TabIndex = 0;
            this.radioButtonSrcLocal.TabStop = true;
            this.radioButtonSrcLocal.Text = "Lokalne źródło danych";
            this.radioButtonSrcLocal.UseVisualStyleBackColor = true;
            this.radioButtonSrcLocal.CheckedChanged += new System.EventHandler(this.radioButtonSrc_CheckedChanged);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSave.Location = new System.Drawing.Point(12, 515);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(100, 30);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "&Zapisz";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonTest
            // 
            this.buttonTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTest.Location = new System.Drawing.Point(457, 515);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(100, 30);
            this.buttonTest.TabIndex = 2;
            this.buttonTest.Text = "&Test";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonClose.Location = new System.Drawing.Point(118, 515);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(100, 30);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "&Zamknij";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "Microsoft DataBase Engine (*.mdb)|*.mdb|SQLite (*.db)|*.db|Wszystkie pliki (*.*)|*" +
    ".*";
            this.openFileDialog.Title = "Wskaż plik źródłowej bazy danych";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.Filter = "Microsoft DataBase Engine (*.mdb)|*.mdb|SQLite (*.db)|*.db|Wszystkie pliki (*.*)|*" +
    ".*";
            this.saveFileDialog.Title = "Wskaż plik docelowej bazy danych";
            // 
            // labelSrcDriver
            // 
            this.labelSrcDriver.AutoSize = true;
            this.labelSrcDriver.Location = new System.Drawing.Point(25, 114);
            this.labelSrcDriver.Name = "labelSrcDriver";
            this.labelSrcDriver.Size = new System.Drawing.Size(105, 17);
            this.labelSrcDriver.TabIndex = 28;
            this.labelSrcDriver.Text = "Typ sterownika";
            this.labelSrcDriver.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxSrcDriver
            // 
            this.comboBoxSrcDriver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSrcDriver.FormattingEnabled = true;
            this.comboBoxSrcDriver.Items.AddRange(new object[] {
            "ODBC",
            "ACE OLEDB"});
            this.comboBoxSrcDriver.Location = new System.Drawing.Point(142, 111);
            this.comboBoxSrcDriver.Name = "comboBoxSrcDriver";
            this.comboBoxSrcDriver.Size = new System.Drawing.Size(220, 25);
            this.comboBoxSrcDriver.TabIndex = 3;
            // 
            // FormMain
            // 
            this.ClientSize = new System.Drawing.Size(569, 557);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonTest);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.groupBoxSource);
            this.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Konfigurator połączenia";
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.groupBoxSource.ResumeLayout(false);
            this.groupBoxSource.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxSrc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSrcPort)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }

}
