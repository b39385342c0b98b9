/*
 * Walks one employee through the KadryPlace editor's insert and update, then finds a second
 * employee through the list's filter box and deletes it. Each step is checked in the PRACOWNIK
 * table. The second employee is written straight to the table, so only the search and the delete
 * go through the program's forms.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>The KadryPlace program: employees added, changed, found and deleted.</summary>
    public class EmployeeTests
    {
        const string Db = "kp_employees";

        [Fact]
        public void EmployeeIsAddedWithItsPeselCheckedChangedFoundAndDeleted()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                // The tax office row must exist before the editor can point ID_URZAD_SKARBOWY at
                // it.
                long urzad = KadryPlaceDb.UrzadSkarbowy();

                // Dodaj: in the trial a wrong PESEL is only questioned (answered "no"), the right one
                // gives the birth date; the account number is grouped; no contract is added after.
                var editor = new EditorPracownik();
                long id = 0;
                // The second fill step gives the valid PESEL and the account. messages collects
                // both questions in the order they were asked.
                var messages = Formularz(() => id = Controller.Insert(editor),
                    () =>
                    {
                        Wpisz(editor, ("NAZWISKO", "Kowalski"), ("IMIE", "Jan"), ("IMIE_OJCA", "Adam"), ("IMIE_MATKI", "Maria"), ("ID_URZAD_SKARBOWY", urzad), ("NIP", "5261040828"));
                        editor["PESEL"].Value = "44051401358";
                    },
                    () =>
                    {
                        editor["PESEL"].Value = "44051401359";
                        editor["KONTO"].Value = "61109010140000071219812874";
                    });
                Assert.Equal(new[] { "Nieprawidłowy numer PESEL. Czy mimo to chcesz zapisać pracownika?", "Pracownik nie ma jeszcze żadnych umów. Czy chcesz dodać umowę?" }, messages);
                DataRow row = DataBase.TopSelect("*", "PRACOWNIK", "ID_PRACOWNIK = " + id);
                Assert.Equal("44051401359", row["PESEL"]);
                // The date comes from the PESEL's first six digits: 44 05 14 gives 14 May 1944.
                Assert.Equal(new System.DateTime(1944, 5, 14), row["DATA_URODZENIA"]);
                // The account is stored grouped: two check digits, then six groups of four.
                Assert.Equal("61 1090 1014 0000 0712 1981 2874", row["KONTO"]);
                // The editor never set ID_KRAJ, yet the saved row points to Polska.
                Assert.Equal("Polska", DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + row["ID_KRAJ"]));

                // Popraw.
                editor = new EditorPracownik();
                Formularz(() => Controller.Update(editor, id), () => Wpisz(editor, ("IMIE", "Janusz")));
                Assert.Equal("Janusz", DataBase.SimpleSelect("IMIE", "PRACOWNIK", "ID_PRACOWNIK = " + id));

                // Nowak is written directly, so the search below has a second row to tell apart.
                long nowak = Utils.ToLong(DataBase.Insert("PRACOWNIK", r => { r["NAZWISKO"] = "Nowak"; r["IMIE"] = "Anna"; r["PESEL"] = "85121616255"; })["ID_PRACOWNIK"]);

                // Szukaj: the list's filter box.
                var browser = new BrowserPracownicy();
                using (var form = new FormBrowser { Browser = browser })
                {
                    form.Show();
                    // DoEvents lets the shown form process its pending messages, both before the
                    // filter text is set and again after.
                    Application.DoEvents();
                    ((TextBox)Private.Get(form, "filterTextBox")).Text = "nowak";
                    Application.DoEvents();
                    // The grid is the one named after the browser.
                    DataGridView grid = All(form).OfType<DataGridView>().First(g => g.Name == browser.Name);
                    Assert.Equal(new[] { "Anna" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["IMIE"].FormattedValue));
                    form.Close();
                }

                // Usuń.
                browser.Id = nowak;
                Assert.Empty(Dialogs.Answer(DialogResult.OK, () => browser.Delete()));
                // Only Kowalski is left, so the delete removed exactly one row.
                Assert.Equal(new[] { "Kowalski" }, DataBase.Select("NAZWISKO", "PRACOWNIK", "").Rows.Cast<DataRow>().Select(r => r["NAZWISKO"]));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
