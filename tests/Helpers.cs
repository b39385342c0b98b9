using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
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
}
