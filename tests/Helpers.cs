using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Answers the message boxes that a piece of the program shows and returns their texts.</summary>
    static class Dialogs
    {
        public static List<string> Answer(DialogResult answer, Action action)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                    {
                        texts.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                        f.DialogResult = answer;
                    }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }
    }

    /// <summary>The MariaDB server that scripts/mariadb.sh starts on 127.0.0.1.</summary>
    static class MariaDb
    {
        /// <summary>The repository's folder: the one above this source file's, wherever the tests are built.</summary>
        public static string Root => RootOf();

        static string RootOf([System.Runtime.CompilerServices.CallerFilePath] string file = "") =>
            Path.GetDirectoryName(Path.GetDirectoryName(file));

        /// <summary>
        /// Closes the database the program's classes have open, with the Settings cache of it, so
        /// that the next test's database starts clean.
        /// </summary>
        public static void CloseProgramDataBase()
        {
            if (Galnevex.Library.DataBase.DataBaseDriver == null)
                return;
            if (Galnevex.Library.DataBase.Active)
            {
                Galnevex.Library.Settings.Close();
                Galnevex.Library.DataBase.Close();
            }
            else
                typeof(Galnevex.Library.Settings).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>
        /// An empty database with the schema script loaded (none when null: the program makes its
        /// schema), and connection.xml beside the program pointing at it.
        /// </summary>
        public static void Prepare(string db, string schema)
        {
            CloseProgramDataBase();
            // The earlier tests' databases keep no idle connections, so the server's limit is not reached.
            MySql.Data.MySqlClient.MySqlConnection.ClearAllPools();
            Ensure(db, db, db);
            var tables = Scalar(db, db, db, "SELECT GROUP_CONCAT(TABLE_NAME) FROM information_schema.TABLES WHERE TABLE_SCHEMA = '" + db + "'");
            if (tables is string names)
                Command(db, db, db, "DROP TABLE " + string.Join(", ", names.Split(',').Select(n => "`" + n + "`")));
            if (schema != null)
            {
                var p = Process.Start(new ProcessStartInfo("sh", string.Format("-c \"mysql -h 127.0.0.1 -P 3306 -u {0} -p{0} {0} < {1}\"", db, schema))
                { WorkingDirectory = Root, UseShellExecute = false });
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
            File.WriteAllText(Path.Combine(Galnevex.Library.Utils.CurrentPath, "connection.xml"), ConnectionXml(db));
        }

        /// <summary>connection.xml as ConnectionConfig writes it for the database db (its user and password named alike).</summary>
        public static string ConnectionXml(string db) => string.Format(
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ConnectionConfig>\n  <Method>Remote</Method>\n  <Remote>\n    <Server>127.0.0.1</Server>\n" +
            "    <Port>3306</Port>\n    <Database>{0}</Database>\n    <Uid>{0}</Uid>\n    <Pwd>{0}</Pwd>\n  </Remote>\n</ConnectionConfig>\n", db);

        /// <summary>
        /// The database of connection.xml opened for the program as FormMain opens it (driver, Connect,
        /// the user logged in automatically, company data filled in), without the main window.
        /// </summary>
        public static T Open<T>(Func<T> program) where T : Galnevex.Library.Main
        {
            Galnevex.WinForms.FormController.Initialize();
            T main = program();
            Galnevex.Library.License.Initialize();
            Galnevex.Library.DataBaseManager.DetectDataBaseEngine();
            Galnevex.Library.DataBase.DataBaseDriver = new Galnevex.Library.DataBaseProviderMySQL();
            Galnevex.Library.DataBase.Open(Galnevex.Library.DataBaseManager.SingleDataBaseName);
            main.Connect();
            CompanyData();
            return main;
        }

        /// <summary>The test company's data, as the first start asks for it.</summary>
        public static void CompanyData()
        {
            Galnevex.Library.Settings.WriteString("DaneFirmy", "NazwaFirmy", "Firma Testowa");
            Galnevex.Library.Settings.WriteString("DaneFirmy", "NIP", "5260250274");
            Galnevex.Library.Settings.WriteString("DaneFirmy", "Adres", "Prosta 1");
            Galnevex.Library.Settings.WriteString("DaneFirmy", "Kod", "00-001");
            Galnevex.Library.Settings.WriteString("DaneFirmy", "Miejscowosc", "Warszawa");
        }

        /// <summary>Starts the server if needed and creates the database and its user.</summary>
        public static void Ensure(string database, string user, string password)
        {
            var p = Process.Start(new ProcessStartInfo("sh", string.Format("scripts/mariadb.sh {0} {1} {2}", database, user, password))
            { WorkingDirectory = Root, UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        public static void Command(string database, string user, string password, string sql)
        {
            using (var c = new MySql.Data.MySqlClient.MySqlConnection(string.Format("Server=127.0.0.1;Database={0};Uid={1};Pwd={2};Port=3306", database, user, password)))
            {
                c.Open();
                using (var cmd = new MySql.Data.MySqlClient.MySqlCommand(sql, c))
                    cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(string database, string user, string password, string sql)
        {
            using (var c = new MySql.Data.MySqlClient.MySqlConnection(string.Format("Server=127.0.0.1;Database={0};Uid={1};Pwd={2};Port=3306", database, user, password)))
            {
                c.Open();
                using (var cmd = new MySql.Data.MySqlClient.MySqlCommand(sql, c))
                    return cmd.ExecuteScalar();
            }
        }
    }

    static class Private
    {
        public static object Get(object o, string name) =>
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        public static object Call(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(o, args);
    }

    static class PdfFile
    {
        /// <summary>The text of a PDF file as pdftotext gives it (with -layout in the page's columns); the file is deleted.</summary>
        public static string Text(string file, bool layout)
        {
            Process process = Process.Start(new ProcessStartInfo("pdftotext", "-enc UTF-8 " + (layout ? "-layout " : "") + "\"" + file + "\" -")
            { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 });
            string text = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            File.Delete(file);
            return text;
        }

        /// <summary>The PDF's text as above, its words joined by single spaces.</summary>
        public static string Words(string file, bool layout) =>
            string.Join(" ", Text(file, layout).Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// A one-message SMTP receiver on a free local port: answers as a server without
    /// authentication and keeps what it was sent.
    /// </summary>
    class SmtpSink
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly System.Threading.Thread thread;
        public readonly List<string> Recipients = new List<string>();
        public string Data;

        public SmtpSink()
        {
            listener.Start();
            thread = new System.Threading.Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        void Serve()
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.ToUpperInvariant();
                    if (command.StartsWith("EHLO"))
                        writer.WriteLine("250 localhost");
                    else if (command.StartsWith("RCPT TO:"))
                    {
                        Recipients.Add(line.Substring(8).Trim('<', '>', ' '));
                        writer.WriteLine("250 OK");
                    }
                    else if (command == "DATA")
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        StringBuilder data = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.AppendLine(line);
                        Data = data.ToString();
                        writer.WriteLine("250 OK");
                    }
                    else if (command == "QUIT")
                    {
                        writer.WriteLine("221 Bye");
                        break;
                    }
                    else
                        writer.WriteLine("250 OK");
                }
            }
            listener.Stop();
        }

        public void Wait() => thread.Join(10000);

        /// <summary>The PDF attached to the message, written to a file.</summary>
        public string Attachment()
        {
            string[] lines = Data.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            int start = Array.FindIndex(lines, l => l.ToLowerInvariant().StartsWith("content-type: application/pdf"));
            start = Array.IndexOf(lines, "", start) + 1;
            string attachment = string.Concat(lines.Skip(start).TakeWhile(l => l.Length > 0 && !l.StartsWith("--")));
            string fileName = Path.Combine(Path.GetTempPath(), "h-" + Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllBytes(fileName, Convert.FromBase64String(attachment));
            return fileName;
        }
    }

    /// <summary>Driving the program's windows: their controls, their forms run step by step, fields set as typed.</summary>
    static class Forms
    {
        public static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        /// <summary>
        /// Runs the call (Controller.Insert or Update, which show the program's form for the
        /// editor); once the form shows, each step runs and "Zapisz" is clicked after it. Returns
        /// the messages shown. A form still open after the steps is closed unsaved.
        /// </summary>
        public static List<string> Formularz(Action call, params Action[] steps)
        {
            bool done = false;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Galnevex.WinForms.FormEditor form = Application.OpenForms.OfType<Galnevex.WinForms.FormEditor>().FirstOrDefault(f => f.Visible);
                if (done || form == null)
                    return;
                done = true;
                foreach (Action step in steps)
                {
                    step();
                    All(form).OfType<Button>().First(b => b.Text == (form.Editor.ButtonText ?? "&Zapisz")).PerformClick();
                }
                if (!form.IsDisposed && form.Visible)
                {
                    typeof(Galnevex.WinForms.FormEditor).GetField("closed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(form, true);
                    form.Close();
                }
            };
            timer.Start();
            try { return Dialogs.Answer(DialogResult.OK, call); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        /// <summary>Sets fields as typed, without the online look-ups their changes start.</summary>
        public static void Wpisz(Galnevex.Library.Editor editor, params (string Column, object Value)[] values)
        {
            editor.LockNotify();
            foreach (var v in values)
                editor[v.Column].Value = v.Value;
            editor.UnlockNotify();
        }

        /// <summary>
        /// Runs an action that opens the program's windows: each window that comes up is handled
        /// by the first unused step that takes it (a step returns false to leave a window), the
        /// printout offered after a save is closed, and message boxes are answered. Returns the
        /// messages shown. A step runs from the window's message queue, not from the timer's tick,
        /// so that the windows it opens are handled too (Mono does not re-enter a busy timer).
        /// </summary>
        public static List<string> Prowadz(Action action, params Func<Form, bool>[] kroki) => Prowadz(DialogResult.OK, action, kroki);

        /// <summary>As above, the message boxes answered with the answer.</summary>
        public static List<string> Prowadz(DialogResult odpowiedz, Action action, params Func<Form, bool>[] kroki)
        {
            var uzyte = new HashSet<int>();
            var obsluzone = new HashSet<Form>();
            Exception blad = null;
            void Obsluz(Form form)
            {
                for (int i = 0; i < kroki.Length; i++)
                {
                    if (uzyte.Contains(i))
                        continue;
                    uzyte.Add(i);
                    try
                    {
                        if (kroki[i](form))
                            return;
                    }
                    catch (Exception ex)
                    {
                        // A failed step leaves its window: it is closed so that the action ends and the failure is reported.
                        blad = blad ?? ex;
                        if (form is Galnevex.WinForms.FormEditor editor)
                            typeof(Galnevex.WinForms.FormEditor).GetField("closed", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(editor, true);
                        form.Close();
                        return;
                    }
                    uzyte.Remove(i);
                }
                obsluzone.Remove(form);
            }
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !obsluzone.Contains(f)).ToList())
                {
                    obsluzone.Add(form);
                    if (form is Galnevex.WinForms.FormPrint)
                        form.Close();
                    else
                        form.BeginInvoke((Action)(() => Obsluz(form)));
                }
            };
            timer.Start();
            List<string> messages;
            try { messages = Dialogs.Answer(odpowiedz, action); }
            finally { timer.Stop(); timer.Dispose(); }
            if (blad != null)
                throw new Exception("A step failed; messages: " + string.Join(" | ", messages), blad);
            return messages;
        }

        /// <summary>A list as the main window makes it (the program's form when it has one), shown.</summary>
        public static Galnevex.WinForms.FormBrowser Lista(Type browser)
        {
            var form = (Galnevex.WinForms.FormBrowser)Galnevex.WinForms.FormController.CreateViewForm(browser);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>The form's button with the text, clicked as the user clicks it.</summary>
        public static void Kliknij(Control form, string text) => All(form).OfType<Button>().First(b => b.Text == text).PerformClick();

        /// <summary>The editor's save button clicked.</summary>
        public static void Zapisz(Galnevex.WinForms.FormEditor form) => Kliknij(form, form.Editor.ButtonText);

        /// <summary>An option of the list's tool bar, clicked as the user clicks it.</summary>
        public static void Opcja(Galnevex.WinForms.FormBrowser form, string text) =>
            All(form).OfType<ToolStrip>().Where(t => !(t is MenuStrip)).SelectMany(t => t.Items.OfType<ToolStripItem>()).First(i => i.Text == text).PerformClick();

        /// <summary>
        /// Clicks every entry of the main window's menu: a window of its own (a dictionary, the
        /// reports, the configuration) is closed once it is shown, a list stays inside the main
        /// window. Returns the messages shown, each after its entry's text.
        /// </summary>
        public static List<string> KazdaPozycjaMenu(Galnevex.WinForms.FormMain form)
        {
            var messages = new List<string>();
            foreach (var entry in Entries(form.MainMenuStrip.Items).ToList())
            {
                var closer = new Timer { Interval = 500 };
                closer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        if (f != form && f.Visible && f.TopLevel && f.GetType().FullName != "System.Windows.Forms.MessageBox+MessageBoxForm")
                            f.Close();
                };
                closer.Start();
                var texts = Dialogs.Answer(DialogResult.OK, () => { entry.PerformClick(); Application.DoEvents(); });
                closer.Stop();
                closer.Dispose();
                messages.AddRange(texts.Select(t => entry.Text + ": " + t));
            }
            return messages;
        }

        /// <summary>The menu's entries that open something (no submenu of their own), at every level.</summary>
        public static IEnumerable<ToolStripMenuItem> Entries(ToolStripItemCollection items)
        {
            foreach (var item in items.OfType<ToolStripMenuItem>())
            {
                if (item.DropDownItems.Count == 0)
                    yield return item;
                foreach (var entry in Entries(item.DropDownItems))
                    yield return entry;
            }
        }

        public static Func<Form, bool> Krok<T>(Action<T> act) where T : Form => f =>
        {
            if (!(f is T t))
                return false;
            act(t);
            return true;
        };
    }

    /// <summary>
    /// The program's controller, except that the save box answers with Path and keeps the name
    /// proposed, and the open box answers with OpenPath when one is given.
    /// </summary>
    class SaveAs : Galnevex.Library.IController
    {
        readonly Galnevex.WinForms.FormController form = new Galnevex.WinForms.FormController();
        public string Path;
        public string OpenPath;
        public string Proposed;
        public Galnevex.Library.Result Show(string message, Galnevex.Library.MessageType type) => form.Show(message, type);
        public Galnevex.Library.Result Input(string text, out object output, object value = null) => form.Input(text, out output, value);
        public string SaveFileBox(string title, string filter, string defaultExt, string fileName = "") { Proposed = fileName; return Path; }
        public string OpenFileBox(string title, string filter, string defaultExt, string fileName = "") => OpenPath ?? form.OpenFileBox(title, filter, defaultExt, fileName);
        public long Insert(Galnevex.Library.Editor editor) => form.Insert(editor);
        public bool Open(Galnevex.Library.Editor editor) => form.Open(editor);
        public bool Update(Galnevex.Library.Editor editor, long id) => form.Update(editor, id);
        public long Choice(Galnevex.Library.Choice choice) => form.Choice(choice);
        public void Reports(Galnevex.Library.Reports reports) => form.Reports(reports);
        public bool BrowserOpen(Galnevex.Library.Browser browser, bool isDialog) => form.BrowserOpen(browser, isDialog);
        public bool ViewOpen(Galnevex.Library.View view, bool isDialog) => form.ViewOpen(view, isDialog);
        public void WebBrowser(string url) => form.WebBrowser(url);
        public void WebBrowser2(string url) => form.WebBrowser2(url);
        public void GoToWebsite(string url) => form.GoToWebsite(url);
        public void Thread(System.Threading.ThreadStart thread) => form.Thread(thread);
    }
    /// <summary>
    /// The stand-in of the outside services (stubs/Services), started once on a free port for the tests that need it,
    /// with TALROVIA_SERVICES pointing the program's classes at it.
    /// </summary>
    static class OutsideServices
    {
        static Services.Server server;

        public static string Start()
        {
            if (server == null)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                int port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
                server = new Services.Server(port);
                server.Start();
            }
            Environment.SetEnvironmentVariable("TALROVIA_SERVICES", server.Address);
            return server.Address;
        }

        /// <summary>The next tests run without the stand-in, as a machine without the outside parties.</summary>
        public static void Stop()
        {
            Environment.SetEnvironmentVariable("TALROVIA_SERVICES", null);
            Environment.SetEnvironmentVariable("TALROVIA_SERVICES_SMTP", null);
        }
    }
}
