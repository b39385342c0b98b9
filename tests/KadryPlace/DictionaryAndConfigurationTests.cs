/*
 * Drives the KadryPlace dictionaries, company data and configuration through the same editors and
 * browsers the program opens. Each database test starts from a freshly prepared database, and its
 * finally block closes it. Rows are inserted and updated by letting Formularz fill the form that
 * Controller opens. They are then checked straight in the tables through DataBase and
 * DataFunctions, and settings are read back through Settings. The last test needs no database: it
 * builds the tax and ZUS accounts from one NIP and checks their check digits.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The dictionaries under "Słowniki", company data and "Konfiguracja" of the KadryPlace program.
    /// </summary>
    public class KadryPlaceDictionaryAndConfigurationTests
    {
        const string Db = "kp_dictionary_config";

        [Fact]
        public void EachDictionaryTakesARowChangesAndDeletesItAndTheCodeListsShowTheirFiles()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                // Each entry gives factories for a fresh editor and browser, the table, the column
                // the update overwrites, and the field values the insert fills. The Func fields
                // let every step build a new instance.
                var slowniki = new (Func<Editor> Editor, Func<Browser> Browser, string Table, string Column, (string, object)[] Values)[]
                {
                    (() => new EditorDzial(), () => new BrowserDzialy(), "DZIAL", "NAZWA", new (string, object)[] { ("NAZWA", "Księgowość") }),
                    (() => new EditorStanowisko(), () => new BrowserStanowiska(), "STANOWISKO", "NAZWA", new (string, object)[] { ("NAZWA", "Księgowy") }),
                    (() => new EditorKraje(), () => new BrowserKraje(), "KRAJ", "NAZWA", new (string, object)[] { ("NAZWA", "Norwegia"), ("SKROT", "NO") }),
                    (() => new EditorUrzadSkarbowy(), () => new BrowserUrzedySkarbowe(), "URZAD_SKARBOWY", "NAZWA", new (string, object)[] { ("KOD", 1471), ("NAZWA", "Urząd Skarbowy Warszawa-Śródmieście") }),
                };
                foreach (var s in slowniki)
                {
                    Editor editor = s.Editor();
                    long id = 0;
                    // The empty list means the insert showed no message; id takes the new row's
                    // key for the later steps.
                    Assert.Empty(Formularz(() => id = Controller.Insert(editor), () => Wpisz(editor, s.Values)));
                    editor = s.Editor();
                    Assert.Empty(Formularz(() => Controller.Update(editor, id), () => Wpisz(editor, (s.Column, "Zmieniony"))));
                    // The value is read back by the row's key, so a wrong id or an unsaved update
                    // fails here.
                    Assert.Equal("Zmieniony", DataBase.SimpleSelect(s.Column, s.Table, DataFunctions.WhereIdentity(s.Table, id)));
                    Browser browser = s.Browser();
                    browser.Open();
                    // Setting Id picks the row that Delete acts on; OK answers its confirmation.
                    browser.Id = id;
                    Assert.Empty(Dialogs.Answer(DialogResult.OK, () => browser.Delete()));
                    // A count of 0 for that key proves the row itself is gone.
                    Assert.Equal(0L, DataFunctions.Count(s.Table, DataFunctions.WhereIdentity(s.Table, id)));
                }

                // The two lists read from the program's folder offer no adding.
                var tytuly = new BrowserTytulyUbezpieczen();
                tytuly.Open();
                // The keys in column k2, sorted, must be exactly these four codes.
                Assert.Equal(new[] { "011000", "041100", "051000", "051100" }, tytuly.DataTable.Rows.Cast<DataRow>().Select(r => r["k2"].ToString()).OrderBy(k => k));
                var zawody = new TreeKodyZawodow();
                zawody.Open();
                Assert.False(zawody.IsDelete);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void CompanyDataAndAConfiguredAllowanceNameAreUsedByTheContracts()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                // The company data, as asked at the first start.
                var daneFirmy = new EditorDaneFirmy();
                // These editors are opened with Update and id 0.
                Assert.Empty(Formularz(() => Controller.Update(daneFirmy, 0),
                    () => Wpisz(daneFirmy, ("DaneFirmy.NazwaFirmy", "Nowa Firma"), ("DaneFirmy.Adres", "Polna 2"), ("DaneFirmy.Miejscowosc", "Płock"))));
                // The field named "DaneFirmy.NazwaFirmy" is read back from settings section
                // DaneFirmy, key NazwaFirmy.
                Assert.Equal("Nowa Firma", Settings.ReadString("DaneFirmy", "NazwaFirmy", ""));

                // "Konfiguracja": the first allowance's name heads its column in the contracts.
                var konfiguracja = new ConfigurationKadryPlace();
                Assert.Empty(Formularz(() => Controller.Update(konfiguracja, 0), () => Wpisz(konfiguracja, ("Preferencje.Dodatek1", "Dodatek za znajomość języka"))));
                // A new BrowserUmowy takes the saved name for the DODATEK1 caption and appends "
                // [zł]".
                Assert.Equal("Dodatek za znajomość języka [zł]", new BrowserUmowy()["DODATEK1"].Caption);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TheTaxAndZusAccountsMadeFromTheNipCarryValidCheckDigits()
        {
            var mikrorachunek = new Mikrorachunek();
            // The same NIP is given once with dashes and once plain, and both accounts must pass.
            foreach (string konto in new[] { mikrorachunek.Podatkowy("526-025-02-74"), mikrorachunek.ZUS("5260250274") })
            {
                string cyfry = konto.Replace(" ", "");
                // With spaces dropped, the first two digits are moved behind the rest and a fixed
                // suffix, and the whole number taken mod 97 must give 1, as the IBAN check
                // requires.
                Assert.Equal(1, (int)(System.Numerics.BigInteger.Parse(cyfry.Substring(2) + "2521" + cyfry.Substring(0, 2)) % 97));
            }
        }
    }
}
