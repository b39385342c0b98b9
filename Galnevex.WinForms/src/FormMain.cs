using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galnevex.Library;

namespace Galnevex.WinForms
{
    /// <summary>
    /// The main window of a program. When it loads it runs the start: the licence (a locked copy
    /// gets only the registration window), the database chosen by connection.xml, the connection
    /// of the module, the login, the first-run editor; then it builds the menu and the navigation
    /// bar from the module's options and shows the default window inside itself. A start that
    /// fails ends with the program's own message and closes the window.
    /// </summary>
    public class FormMain : Form
    {
        private readonly Galnevex.Library.Main main;
        private readonly MenuStrip menuStrip;
        private readonly ToolStrip navigation;
        private readonly StatusStrip statusStrip;
        private readonly ToolStripStatusLabel licenseLabel;
        private readonly ToolStripStatusLabel userLabel;
        private readonly Panel panel;
        private readonly Dictionary<Type, Form> windows = new Dictionary<Type, Form>();
        private readonly Dictionary<Type, ToolStripButton> buttons = new Dictionary<Type, ToolStripButton>();
        private static bool errorsShown;
        private bool opened;
        private bool closed;

        public FormMain(Galnevex.Library.Main main)
        {
            FormController.Initialize();
            if (!errorsShown)
            {
                // An error in a window (Mono ends the program on one) is shown and the program goes
                // on.
                Application.ThreadException += (s, e) =>
                {
                    Console.Error.WriteLine(e.Exception);
                    Controller.Error(Message(e.Exception));
                };
                errorsShown = true;
            }

            this.main = main;

            Text = Galnevex.Library.Main.Title + " " + Galnevex.Library.Main.Subtitle;
            Name = "FormMain";
            StartPosition = FormStartPosition.CenterScreen;

            panel = new Panel();
            panel.Dock = DockStyle.Fill;

            navigation = new ToolStrip();
            navigation.Dock = DockStyle.Left;
            navigation.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            navigation.GripStyle = ToolStripGripStyle.Hidden;
            navigation.ImageScalingSize = new Size(Schemas.Scale(32), Schemas.Scale(32));

            statusStrip = new StatusStrip();
            licenseLabel = new ToolStripStatusLabel();
            userLabel = new ToolStripStatusLabel();
            userLabel.Spring = true;
            userLabel.TextAlign = ContentAlignment.MiddleRight;
            statusStrip.Items.Add(licenseLabel);
            statusStrip.Items.Add(userLabel);

            menuStrip = new MenuStrip();
            menuStrip.Dock = DockStyle.Top;
            MainMenuStrip = menuStrip;

            // The control added last is docked first: the menu and the status bar span the whole
            // width, the navigation bar stands between them and the windows fill the rest.
            Controls.Add(panel);
            Controls.Add(navigation);
            Controls.Add(statusStrip);
            Controls.Add(menuStrip);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Start())
            {
                Close();
            }
        }

        #region Start

        /// <summary>
        /// The start in the order the library needs; false when the program is to end.
        /// </summary>
        private bool Start()
        {
            if (!CheckLicense())
            {
                return false;
            }

            string dataBaseName;
            try
            {
                DataBaseManager.DetectDataBaseEngine();
                DataBaseManager.CreateDataBasesList();
                dataBaseName = ChooseDataBase();
            }
            catch (Exception ex)
            {
                Controller.Error("Nie można odczytać ustawień bazy danych.\n" + Message(ex));
                return false;
            }
            if (dataBaseName == null)
            {
                return false;
            }

            try
            {
                if (DataBaseManager.DataBaseEngine == DataBaseEngine.MySQL)
                {
                    DataBase.DataBaseDriver = new DataBaseProviderMySQL();
                }
                else
                {
                    DataBase.DataBaseDriver = new DataBaseProviderAccess();
                }
                DataBase.Open(dataBaseName);
                opened = true;
            }
            catch (Exception ex)
            {
                Controller.Error("Nie można połączyć się z bazą danych.\n" + Message(ex));
                return false;
            }

            try
            {
                main.Connect();
            }
            catch (Exception ex)
            {
                Controller.Error("Nie można otworzyć danych firmy.\n" + Message(ex));
                return false;
            }

            while (!UserContext.IsLogged)
            {
                if (!Controller.Open(new Login()))
                {
                    return false;
                }
            }
            userLabel.Text = UserContext.Name;

            if (main.Configuration != null)
            {
                Controller.Update((Editor)Activator.CreateInstance(main.Configuration), 0);
                main.Refresh();
            }

            Size = new Size(Schemas.Scale(main.Width), Schemas.Scale(main.Height));
            BuildMenu();
            if (main.DefaultOption != null)
            {
                OpenOption(main.DefaultOption);
            }
            // Settings changed while the program runs are posted once ten seconds have passed, but
            // not into an editor's open transaction, whose cancel would take them back.
            var settingsTimer = new System.Windows.Forms.Timer { Interval = 10000 };
            settingsTimer.Tick += (s, e) => { if (!DataBase.IsTransaction()) Settings.Refresh(false); };
            settingsTimer.Start();
            return true;
        }

        /// <summary>
        /// Reads the licence file (a fresh one is a running trial). A locked copy gets the
        /// registration window and goes on only when the registration unlocked it.
        /// </summary>
        private bool CheckLicense()
        {
            try
            {
                License.Initialize();
            }
            catch (Exception ex)
            {
                Controller.Error("Nie można odczytać licencji programu.\n" + Message(ex));
                return false;
            }
            if (License.IsLocked)
            {
                if (!Controller.Open(new RegisterApplication()) || License.IsLocked)
                {
                    return false;
                }
            }
            if (License.IsTrial)
            {
                int days = (int)Math.Ceiling((License.FirstRun.AddDays(License.TrialDays) - DateTime.Now).TotalDays);
                licenseLabel.Text = "Wersja próbna, dni do końca: " + Math.Max(days, 0);
            }
            else
            {
                licenseLabel.Text = "Licencja: " + License.Licensee;
            }
            return true;
        }

        /// <summary>
        /// The connection string (MySQL) or the database file; null when there is none to open.
        /// A licence for several companies chooses among the files, a missing file is made from the
        /// template when there is one.
        /// </summary>
        private static string ChooseDataBase()
        {
            if (DataBaseManager.DataBaseEngine == DataBaseEngine.MySQL)
            {
                string connectionString = DataBaseManager.SingleDataBaseName;
                if (connectionString == "")
                {
                    Controller.Error("Plik connection.xml nie zawiera połączenia z serwerem bazy danych.");
                    return null;
                }
                return connectionString;
            }

            if (License.IsMultiDataBase)
            {
                if (DataBaseManager.Count == 0 && !CopyTemplate())
                {
                    return null;
                }
                EditorChoiceDataBase editorChoiceDataBase = new EditorChoiceDataBase();
                if (!Controller.Open(editorChoiceDataBase))
                {
                    return null;
                }
                return editorChoiceDataBase.DataBase;
            }

            string fileName = DataBaseManager.SingleDataBaseName;
            if (!File.Exists(fileName))
            {
                if (!CopyTemplate())
                {
                    return null;
                }
                fileName = DataBaseManager.DefaultFileName;
            }
            return fileName;
        }

        /// <summary>
        /// Copies the template database to the default database file.
        /// </summary>
        private static bool CopyTemplate()
        {
            if (!File.Exists(DataBaseManager.TemplateFileName))
            {
                Controller.Error("Nie znaleziono bazy danych w folderze programu " + Utils.CurrentPath + ".");
                return false;
            }
            File.Copy(DataBaseManager.TemplateFileName, DataBaseManager.DefaultFileName);
            DataBaseManager.CreateDataBasesList();
            return true;
        }

        #endregion

        #region Menu

        /// <summary>
        /// The menu and the navigation bar from the module's options: groups become submenus,
        /// separators stay, every other option opens its window.
        /// </summary>
        private void BuildMenu()
        {
            menuStrip.Items.Clear();
            navigation.Items.Clear();
            buttons.Clear();
            foreach (Option option in main.Options)
            {
                if (option.IsSeparator)
                {
                    navigation.Items.Add(new ToolStripSeparator());
                    continue;
                }
                ToolStripMenuItem menuItem = NewMenuItem(option);
                menuStrip.Items.Add(menuItem);
                if (option.IsOptions)
                {
                    ToolStripDropDownButton dropDown = new ToolStripDropDownButton(option.Caption, Image(option));
                    AddMenuItems(dropDown.DropDownItems, option.Options);
                    SetNavigationItem(dropDown, option);
                    navigation.Items.Add(dropDown);
                }
                else
                {
                    ToolStripButton button = new ToolStripButton(option.Caption, Image(option), (s, e) => OpenOption(option));
                    SetNavigationItem(button, option);
                    navigation.Items.Add(button);
                    if (option.Type != null && !buttons.ContainsKey(option.Type))
                    {
                        buttons.Add(option.Type, button);
                    }
                }
            }
            CheckButtons();
        }

        private ToolStripMenuItem NewMenuItem(Option option)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(option.Caption, Image(option));
            menuItem.ToolTipText = option.ToolTip;
            if (option.IsOptions)
            {
                AddMenuItems(menuItem.DropDownItems, option.Options);
            }
            else
            {
                menuItem.ShortcutKeys = ViewManager.ParseShortcut(option.ShortCut);
                menuItem.Click += (s, e) => OpenOption(option);
            }
            return menuItem;
        }

        private void AddMenuItems(ToolStripItemCollection items, Options options)
        {
            foreach (Option option in options)
            {
                if (option.IsSeparator)
                {
                    items.Add(new ToolStripSeparator());
                }
                else
                {
                    items.Add(NewMenuItem(option));
                }
            }
        }

        private static void SetNavigationItem(ToolStripItem item, Option option)
        {
            item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            item.TextImageRelation = TextImageRelation.ImageAboveText;
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.ToolTipText = option.ToolTip;
        }

        private static Image Image(Option option)
        {
            return Schemas.Image(option.ImageFileName, 32, 32);
        }

        /// <summary>
        /// Runs an option of the menu. A view given ShowExternal or Open gets a window of its own,
        /// with any other action it is shown inside the main window; an editor is inserted, opened or
        /// updated (id 0) by its action; a Reports type opens its reports.
        /// </summary>
        private void OpenOption(Option option)
        {
            try
            {
                if (option.Type == null)
                {
                    if (option.OnClick != null)
                    {
                        option.OnClick(option, EventArgs.Empty);
                    }
                }
                else if (typeof(Reports).IsAssignableFrom(option.Type))
                {
                    Controller.Reports((Reports)Activator.CreateInstance(option.Type));
                }
                else if (typeof(Galnevex.Library.View).IsAssignableFrom(option.Type))
                {
                    if (option.OptionAction == OptionActions.ShowExternal || option.OptionAction == OptionActions.Open)
                    {
                        Controller.ViewOpen((Galnevex.Library.View)Activator.CreateInstance(option.Type), false);
                    }
                    else
                    {
                        ShowInternal(option.Type);
                    }
                }
                else if (typeof(Editor).IsAssignableFrom(option.Type))
                {
                    OpenEditor(option);
                }
            }
            catch (Exception ex)
            {
                Controller.Error(Message(ex));
            }
        }

        private void OpenEditor(Option option)
        {
            Editor editor = (Editor)Activator.CreateInstance(option.Type);
            if (option.OptionAction == OptionActions.Insert)
            {
                Controller.Insert(editor);
            }
            else if (option.OptionAction == OptionActions.Open)
            {
                Controller.Open(editor);
            }
            else if (Controller.Update(editor, 0) && editor is Galnevex.Library.Configuration configuration)
            {
                // The configuration may change what the menu holds.
                if (configuration.Restart)
                {
                    Controller.Information("Zmiana będzie widoczna po ponownym uruchomieniu programu.");
                }
                main.Refresh();
                BuildMenu();
            }
        }

        /// <summary>
        /// Shows the window of the view type inside the main window, made on first use and kept
        /// while it is open.
        /// </summary>
        private void ShowInternal(Type type)
        {
            if (!windows.TryGetValue(type, out Form form) || form.IsDisposed)
            {
                form = FormController.CreateViewForm(type);
                form.TopLevel = false;
                form.FormBorderStyle = FormBorderStyle.None;
                form.ShowInTaskbar = false;
                form.Dock = DockStyle.Fill;
                form.FormClosed += (s, e) =>
                {
                    windows.Remove(type);
                    CheckButtons();
                };
                windows[type] = form;
                panel.Controls.Add(form);
            }
            foreach (Form other in windows.Values)
            {
                if (other != form)
                {
                    other.Hide();
                }
            }
            form.Show();
            form.BringToFront();
            form.Focus();
            CheckButtons();
        }

        /// <summary>
        /// Marks the navigation button of the window shown inside.
        /// </summary>
        private void CheckButtons()
        {
            foreach (KeyValuePair<Type, ToolStripButton> pair in buttons)
            {
                pair.Value.Checked = windows.TryGetValue(pair.Key, out Form form) && form.Visible;
            }
        }

        #endregion

        #region Closing

        /// <summary>
        /// Refused while the module is processing. The other windows close first (they save their
        /// settings), then the settings, the user and the database are closed.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel || closed || !opened)
            {
                return;
            }
            if (Galnevex.Library.Main.CheckLocked())
            {
                e.Cancel = true;
                return;
            }
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != this && f.TopLevel).ToList())
            {
                form.Close();
                if (!form.IsDisposed && form.Visible)
                {
                    e.Cancel = true;
                    return;
                }
            }
            foreach (Form form in windows.Values.ToList())
            {
                form.Close();
            }
            closed = true;
            try
            {
                Settings.Close();
                if (UserContext.IsLogged)
                {
                    UserContext.Logout();
                }
                DataBase.Close();
            }
            catch (Exception ex)
            {
                Controller.Error(Message(ex));
            }
        }

        #endregion

        /// <summary>
        /// The message of the error, not of the reflection call that carried it.
        /// </summary>
        private static string Message(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex.Message;
        }
    }
}
