/*
 * Drives FormBrowser through its grid against real MariaDB tables. Show recreates TOWAR and
 * _SETTING with four fixed rows and reopens the static DataBase connection with the MySQL
 * provider. It then sets the controller and licence and shows the form. Close disposes the form
 * and closes Settings and DataBase. Show also closes a connection left active by an earlier test,
 * because DataBase and Settings are static and shared between tests. Tests find the grid by the
 * browser's Name, move the current cell or click headers, and answer dialogs through
 * Dialogs.Answer. They then check the displayed names, the browser state or the row counts in the
 * database.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using Xunit;

namespace Tests
{
    /// <summary>FormBrowser over a table of the MariaDB that scripts/mariadb.sh starts.</summary>
    public class BrowserTests
    {
        /// <summary>
        /// These credentials are the ones MariaDb.Ensure creates in Show.
        /// </summary>
        const string Connection = "Server=127.0.0.1;Port=3306;Database=tests_browser;Uid=tests_browser;Pwd=tests_browser";

        /// <summary>
        /// Maps the RODZAJ codes 0 and 1 to display texts, so code 1 shows as "Usługa".
        /// </summary>
        class Rodzaje : Collection<DataFieldListItem>
        {
            public Rodzaje()
            {
                Add(new DataFieldListItem(0, "Towar"));
                Add(new DataFieldListItem(1, "Usługa"));
            }
        }

        class BrowserTowary : Browser
        {
            public BrowserTowary()
            {
                TableName = "TOWAR";
                Title = "Towary";
                AddColumn("Nazwa", "NAZWA", GridColumnType.Text);
                AddColumn("Cena [zł]", "CENA", GridColumnType.Currency);
                AddColumn("Rodzaj", "RODZAJ", new Rodzaje());
                SortColumn = "NAZWA";
            }
        }

        class BrowserCeny : Browser
        {
            public BrowserCeny()
            {
                TableName = "TOWAR";
                Title = "Ceny";
                AddColumn("Nazwa", "NAZWA", GridColumnType.Text);
                // A UNION query. The first SELECT gives Śruba, Montaż and Deska, and the second
                // gives Transport.
                SetQuery("SELECT ID_TOWAR, NAZWA FROM TOWAR WHERE RODZAJ = 0 OR CENA > 100 UNION SELECT ID_TOWAR, NAZWA FROM TOWAR WHERE NAZWA = 'Transport'");
                SortColumn = "NAZWA";
            }
        }

        static FormBrowser Show(Browser browser = null)
        {
            MariaDb.Ensure("tests_browser", "tests_browser", "tests_browser");
            // POZYCJA is dropped first because its foreign key refers to TOWAR. Recreating the
            // tables gives every test the same four rows, with ids 1 to 4.
            MariaDb.Command("tests_browser", "tests_browser", "tests_browser",
                "DROP TABLE IF EXISTS POZYCJA; DROP TABLE IF EXISTS TOWAR; DROP TABLE IF EXISTS _SETTING;" +
                "CREATE TABLE TOWAR (ID_TOWAR BIGINT PRIMARY KEY, NAZWA VARCHAR(100), CENA DECIMAL(19,4), RODZAJ INT);" +
                "CREATE TABLE _SETTING (ID__SETTING BIGINT PRIMARY KEY, PATH VARCHAR(255), VAL MEDIUMTEXT, ID__USER INT);" +
                "INSERT INTO TOWAR VALUES (1, 'Śruba', 0.25, 0), (2, 'Montaż', 150, 1), (3, 'Deska', 32.5, 0), (4, 'Transport', 80, 1)");
            // Settings and DataBase are closed before the driver is replaced, so a connection left
            // open by an earlier test does not linger.
            if (DataBase.DataBaseDriver != null && DataBase.Active)
            {
                Settings.Close();
                DataBase.Close();
            }
            DataBase.DataBaseDriver = new DataBaseProviderMySQL();
            DataBase.Open(Connection);
            DataBase.CreateDataSet();
            Controller.IController = new FormController();
            if (string.IsNullOrEmpty(Main.Subtitle))
                Main.Subtitle = "Testy";
            License.TrialDays = 30;
            License.Initialize();

            FormBrowser form = new FormBrowser { Browser = browser ?? new BrowserTowary() };
            form.Show();
            // Lets the form handle its queued messages before the test reads the grid.
            Application.DoEvents();
            return form;
        }

        static void Close(FormBrowser form)
        {
            // Settings is closed before DataBase, the reverse of the order in which Show opens
            // them.
            form.Close();
            form.Dispose();
            Settings.Close();
            DataBase.Close();
        }

        /// <summary>
        /// Depth-first search through nested controls. It returns the first DataGridView with the
        /// given name, or null.
        /// </summary>
        static DataGridView GridOf(Control control, string name)
        {
            foreach (Control child in control.Controls)
            {
                DataGridView found = child as DataGridView;
                // A child that is not the wanted grid is searched in turn, since the grid can sit
                // inside containers.
                if (found == null || found.Name != name)
                    found = GridOf(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        static string[] Names(DataGridView grid)
        {
            // FormattedValue gives the displayed text in the grid's current row order, so the
            // result follows any sort.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["NAZWA"].FormattedValue).ToArray();
        }

        static void ClickHeader(DataGridView grid, string column)
        {
            // OnColumnHeaderMouseClick is protected, so reflection calls it with row index -1, a
            // header hit, to mimic a left click on the column header.
            typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[]
                { new DataGridViewCellMouseEventArgs(grid.Columns[column].Index, -1, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)) });
        }

        [Fact]
        public void ShowsTheRowsAndColumnsOfTheTable()
        {
            FormBrowser form = Show();
            DataGridView grid = GridOf(form, form.Browser.Name);
            Assert.Equal(new[] { "Nazwa", "Cena [zł]", "Rodzaj" }, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText));
            Assert.Equal("CENA", grid.Columns["CENA"].DataPropertyName);
            // With the rows sorted by NAZWA, Ś falls between M and T.
            Assert.Equal(new[] { "Deska", "Montaż", "Śruba", "Transport" }, Names(grid));
            // Row 1 is Montaż, whose RODZAJ 1 displays as "Usługa".
            Assert.Equal("Usługa", grid.Rows[1].Cells["RODZAJ"].FormattedValue);
            Close(form);
        }

        [Fact]
        public void SelectingARowSetsTheBrowserId()
        {
            FormBrowser form = Show();
            DataGridView grid = GridOf(form, form.Browser.Name);
            // Row 2 in name order is Śruba, which has id 1.
            grid.CurrentCell = grid.Rows[2].Cells["NAZWA"];
            Assert.Equal(1, form.Browser.Id);
            Assert.Equal("Śruba", form.Browser.Row["NAZWA"]);
            Close(form);
        }

        [Fact]
        public void DeleteAsksAndDeletesTheSelectedRow()
        {
            FormBrowser form = Show();
            DataGridView grid = GridOf(form, form.Browser.Name);
            // Row 1 is Montaż, which has id 2.
            grid.CurrentCell = grid.Rows[1].Cells["NAZWA"];
            ToolStripItem delete = grid.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == "Usuń");
            // Answering No must leave all four rows. Answering Yes deletes the row and returns the
            // question text that was shown.
            Dialogs.Answer(DialogResult.No, () => delete.PerformClick());
            Assert.Equal(4L, DataFunctions.Count("TOWAR"));
            var texts = Dialogs.Answer(DialogResult.Yes, () => delete.PerformClick());
            Assert.Equal(new[] { "Czy na pewno usunąć zaznaczony wpis?" }, texts);
            Assert.Equal(0L, DataFunctions.Count("TOWAR", "ID_TOWAR = 2"));
            Assert.Equal(new[] { "Deska", "Śruba", "Transport" }, Names(grid));
            Close(form);
        }

        [Fact]
        public void AFailedDeleteOfSeveralRowsKeepsThemAll()
        {
            FormBrowser form = Show();
            // The POZYCJA row refers to Montaż (id 2), so deleting Montaż violates the foreign
            // key.
            MariaDb.Command("tests_browser", "tests_browser", "tests_browser",
                "CREATE TABLE POZYCJA (ID_POZYCJA BIGINT PRIMARY KEY, ID_TOWAR BIGINT, FOREIGN KEY (ID_TOWAR) REFERENCES TOWAR (ID_TOWAR));" +
                "INSERT INTO POZYCJA VALUES (1, 2)");
            DataGridView grid = GridOf(form, form.Browser.Name);
            // The current cell on Deska plus the selected Montaż row make two selected rows.
            grid.CurrentCell = grid.Rows[0].Cells["NAZWA"];
            grid.Rows[1].Selected = true;
            Assert.Equal(2, form.Browser.SelectedCount);
            var texts = Dialogs.Answer(DialogResult.OK, () => form.Browser.Delete());
            // The transaction state and names are read first so that Rollback and Close still run.
            // The asserts come after Close, so a failing assert leaves no form or connection open.
            bool transaction = DataBase.IsTransaction();
            string[] names = Names(grid);
            if (transaction)
                DataBase.Rollback();
            Close(form);
            Assert.Equal(new[] { "Nie można usunąć wpisu ponieważ jest on powiązany z innymi wpisami." }, texts);
            Assert.False(transaction);
            // All four rows remain, Deska included, even though only Montaż is referenced, so the
            // delete keeps every row when one fails.
            Assert.Equal(new[] { "Deska", "Montaż", "Śruba", "Transport" }, names);
        }

        [Fact]
        public void AFilterHoldsForTheWholeConditionOfEachPartOfAUnion()
        {
            FormBrowser form = Show(new BrowserCeny());
            // Slot 11 adds CENA < 100, and Open runs the query again. Montaż (150) drops out of
            // the first SELECT, while Śruba, Deska and Transport (80) stay.
            form.Browser.SetWhere(11, "CENA < 100");
            form.Browser.Open();
            Assert.Equal(new[] { "Deska", "Śruba", "Transport" }, form.Browser.DataTable.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["NAZWA"]));
            Close(form);
        }

        [Fact]
        public void AHeaderClickSortsAndASecondOneReverses()
        {
            FormBrowser form = Show();
            DataGridView grid = GridOf(form, form.Browser.Name);
            ClickHeader(grid, "CENA");
            // Ascending by CENA, the prices run 0.25, 32.5, 80 and 150. The second click reverses
            // that order and sets SortDescending.
            Assert.Equal(new[] { "Śruba", "Deska", "Transport", "Montaż" }, Names(grid));
            ClickHeader(grid, "CENA");
            Assert.Equal(new[] { "Montaż", "Transport", "Deska", "Śruba" }, Names(grid));
            Assert.True(form.Browser.SortDescending);
            Close(form);
        }
    }
}
