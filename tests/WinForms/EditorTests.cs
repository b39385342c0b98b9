/*
 * These tests drive a real FormEditor dialog over a PROBA table. Open recreates PROBA and
 * _SETTING, opens the program's connection and installs FormController. Each test sets a
 * FormProba's Steps and calls Insert inside Dialogs.Answer, which answers message boxes with the
 * given result and returns their texts. The Steps run once the dialog is shown, and any exception
 * they throw is kept in Failure, so the test checks it after Insert returns.
 */
using System;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using Xunit;

namespace Tests
{
    /// <summary>FormEditor over a table of the MariaDB that scripts/mariadb.sh starts.</summary>
    public class EditorTests
    {
        const string Database = "tests_editor";
        const string Connection = "Server=127.0.0.1;Port=3306;Database=tests_editor;Uid=tests_editor;Pwd=tests_editor";

        /// <summary>
        /// A minimal editor over PROBA. NAZWA is added with true, and the required-field test shows
        /// an empty NAZWA is refused.
        /// </summary>
        class EditorProba : Editor
        {
            public EditorProba()
            {
                TableName = "PROBA";
                DescriptionColumnName = "NAZWA";
            }

            public override void Create()
            {
                AddSection("Dane");
                AddDataField("Nazwa", "NAZWA", EditorFieldType.Text, true);
                AddDataField("Ilość", "ILOSC", EditorFieldType.Float2);
                AddDataField("Cena", "CENA", EditorFieldType.Currency);
                AddDataField("Wartość", "WARTOSC", EditorFieldType.Currency);
            }

            protected override void ValueChanged(EditorField editorField)
            {
                // The base handling runs first. WARTOSC is recomputed whenever ILOSC or CENA
                // changes, so 3 × 2.5 gives 7.5.
                base.ValueChanged(editorField);
                if (editorField.ColumnName == "ILOSC" || editorField.ColumnName == "CENA")
                    this["WARTOSC"].Value = this["ILOSC"].AsDecimal * this["CENA"].AsDecimal;
            }
        }

        /// <summary>Runs the test's steps once the dialog is on the screen.</summary>
        class FormProba : FormEditor
        {
            /// <summary>
            /// Must be set before Insert, because FormShown calls it without checking for null.
            /// </summary>
            public Action<FormProba> Steps;
            public Exception Failure;
            public bool Posted;

            public FormProba()
            {
                Editor = new EditorProba();
            }

            protected override void FormShown(object sender, EventArgs e)
            {
                base.FormShown(sender, e);
                // BeginInvoke queues the steps on the dialog's message loop, so they run after the
                // Shown handling has finished.
                BeginInvoke((Action)(() =>
                {
                    try
                    {
                        Steps(this);
                    }
                    catch (Exception exception)
                    {
                        // Kept for the test, so that a fault fails it instead of leaving the dialog open.
                        Failure = exception;
                        Close();
                    }
                }));
            }

            public Control Field(string name) => GetControl(name);

            /// <summary>Types into a field and leaves it, as the user does.</summary>
            public void Type(string name, string text, string next)
            {
                Field(name).Focus();
                Field(name).Text = text;
                // Moving focus to next makes the field leave, which hands its text to the editor.
                // DoEvents then processes the pending messages, so any recomputed field is shown
                // before it is read.
                Field(next).Focus();
                Application.DoEvents();
            }

            /// <summary>
            /// Post's result is kept in Posted so the test can assert on it after the dialog has
            /// closed.
            /// </summary>
            public bool Save() => Posted = Post();

            /// <summary>
            /// Saves through the button as a user would; the save test then returns from Insert
            /// without calling Close.
            /// </summary>
            public void SaveClick() => buttonSave.PerformClick();
        }

        static void Open()
        {
            MariaDb.Ensure(Database, Database, Database);
            // Dropping and recreating both tables gives every test empty ones.
            MariaDb.Command(Database, Database, Database,
                "DROP TABLE IF EXISTS PROBA; DROP TABLE IF EXISTS _SETTING;" +
                "CREATE TABLE PROBA (ID_PROBA BIGINT PRIMARY KEY, NAZWA VARCHAR(100), ILOSC DECIMAL(19,4), CENA DECIMAL(19,4), WARTOSC DECIMAL(19,4));" +
                "CREATE TABLE _SETTING (ID__SETTING BIGINT PRIMARY KEY, PATH VARCHAR(255), VAL MEDIUMTEXT, ID__USER INT)");
            // A connection left open by an earlier test is closed before a new one is opened.
            if (DataBase.DataBaseDriver != null && DataBase.Active)
            {
                Settings.Close();
                DataBase.Close();
            }
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open(Connection);
            DataBase.CreateDataSet();
            Controller.IController = new FormController();
        }

        static void Close()
        {
            Settings.Close();
            DataBase.Close();
        }

        static long Count(string where)
        {
            return Convert.ToInt64(MariaDb.Scalar(Database, Database, Database, "SELECT COUNT(*) FROM PROBA WHERE " + where));
        }

        [Fact]
        public void FieldEditReachesTheEditorAndTheComputedFieldComesBack()
        {
            Open();
            string wartosc = null;
            FormProba form = new FormProba();
            form.Steps = f =>
            {
                f.Type("ILOSC", "3", "CENA");
                f.Type("CENA", "2.5", "NAZWA");
                wartosc = f.Field("WARTOSC").Text;
                f.Close();
            };
            // No answers any question asked while the dialog closes. Afterwards the editor still
            // holds the typed ILOSC, and the captured WARTOSC text is 7.5 formatted with F2 in the
            // current culture.
            Dialogs.Answer(DialogResult.No, () => form.Insert());
            Assert.Null(form.Failure);
            Assert.Equal(3m, form.Editor["ILOSC"].AsDecimal);
            Assert.Equal(7.5m.ToString("F2"), wartosc);
            Close();
        }

        [Fact]
        public void RequiredEmptyFieldIsRefusedWithTheProgramsMessage()
        {
            Open();
            string focused = null;
            FormProba form = new FormProba();
            form.Steps = f =>
            {
                f.Type("ILOSC", "1", "CENA");
                // Saving with NAZWA empty makes Post return false, shows the program's message and
                // moves focus to NAZWA.
                f.Save();
                focused = f.ActiveControl == null ? null : f.ActiveControl.Name;
                f.Close();
            };
            var texts = Dialogs.Answer(DialogResult.No, () => form.Insert());
            Assert.Null(form.Failure);
            Assert.False(form.Posted);
            Assert.Contains("Pole \"Nazwa\" jest wymagane.", texts);
            Assert.Equal("NAZWA", focused);
            Close();
        }

        [Fact]
        public void SaveCommitsAndCancelRollsBack()
        {
            Open();
            FormProba saved = new FormProba();
            saved.Steps = f =>
            {
                f.Type("NAZWA", "Zapisany", "ILOSC");
                f.SaveClick();
            };
            long id = 0;
            Dialogs.Answer(DialogResult.No, () => id = saved.Insert());
            Assert.Null(saved.Failure);
            Assert.True(id > 0);
            Assert.Equal(1L, Count("ID_PROBA = " + id + " AND NAZWA = 'Zapisany'"));

            long cancelledId = 0;
            FormProba cancelled = new FormProba();
            cancelled.Steps = f =>
            {
                // The editor already has its Id while the dialog is open. After the save question
                // is answered No, Insert returns 0, no row with that Id exists and no transaction
                // remains open.
                cancelledId = f.Editor.Id;
                f.Type("NAZWA", "Porzucony", "ILOSC");
                f.Close();
            };
            long result = -1;
            var texts = Dialogs.Answer(DialogResult.No, () => result = cancelled.Insert());
            Assert.Null(cancelled.Failure);
            Assert.Equal(0L, result);
            Assert.Contains("Czy zapisać wprowadzone zmiany?", texts);
            Assert.True(cancelledId > 0);
            Assert.Equal(0L, Count("ID_PROBA = " + cancelledId));
            Assert.False(DataBase.IsTransaction());
            Close();
        }
    }
}
