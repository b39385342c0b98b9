/*
 * Checks that contract templates in KadryPlace carry their terms into new contracts. Both tests
 * open the kp2_templates database and close it in finally. The first test works through the
 * program's lists: it adds a kind-5 template, whose first save without a name fails, then makes a
 * contract for Kowalski from that template and reads the UMOWA row. The second test inserts kind-2
 * and kind-6 templates straight into WZOR_UMOWY with Wzor, then builds a contract from each with
 * the local Nowa and checks the terms of each kind.
 */
using System;
using System.Data;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.KadryPlace;
using Xunit;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The KadryPlace program: a contract template (Wzorce umów) made and used by a new
    /// contract; then what a template of each kind gives the contract made from it.
    /// </summary>
    public class ContractTemplateTests
    {
        const string Db = "kp2_templates";

        [Fact]
        public void TemplateOfAContractOfMandateIsMadeAndANewContractTakesItsTermsAndTheKindsDefaults()
        {
            KadryPlaceDb.Open(Db);
            FormBrowser wzorce = Lista(typeof(BrowserWzorceUmow));
            FormBrowser umowy = Lista(typeof(BrowserUmowy));
            try
            {
                // Nowak's id is not kept here; the contract below is made for Kowalski.
                Umowy.Pracownik("Nowak", "Anna", "85121616255", new DateTime(1985, 12, 16));
                long kowalski = Umowy.Pracownik("Kowalski", "Jan", "44051401359", new DateTime(1944, 5, 14));

                // Wzorce umów ▸ Dodaj: the kind, then the terms; saved first without a name.
                var messages = Prowadz(() => Opcja(wzorce, "Dodaj"),
                    Krok<FormChoice>(f => Umowy.Wybierz(f, 5)),
                    Umowy.Edytor<EditorWzorzecUmowy>(f =>
                    {
                        f.Editor["RODZAJ"].Value = "Obsługa kadrowa biura";
                        f.Editor["PLACA_PODSTAWOWA"].Value = 3500m;
                        Zapisz(f);
                        f.Editor["IDENTYFIKATOR"].Value = "Zlecenie kadrowe";
                        Zapisz(f);
                    }));
                // Only the first save, made before IDENTYFIKATOR is set, gives a message, so the
                // second save goes through.
                Assert.Equal(new[] { "Pole \"Nazwa wzorca\" jest wymagane." }, messages);
                // The new template's id is read back by its name, because the editor's id is not
                // returned here.
                long wzor = Utils.ToLong(DataBase.SimpleSelect("ID_WZOR_UMOWY", "WZOR_UMOWY", "IDENTYFIKATOR = 'Zlecenie kadrowe'"));

                // Umowy ▸ Dodaj offers the templates first: the one picked gives the contract its
                // kind and terms, and the kind its insurance title, contributions and end date.
                Prowadz(() => Opcja(umowy, "Dodaj"),
                    Umowy.Wybor<BrowserWzorceUmow>(wzor),
                    Umowy.Wybor<BrowserPracownicy>(kowalski),
                    Umowy.Edytor<EditorUmowaNowa>(f => Zapisz(f), f => !f.Editor["ID_PRACOWNIK"].IsNull));
                // Kowalski has only this one contract in the database, so selecting by employee
                // finds it.
                DataRow kontrakt = DataBase.TopSelect("*", "UMOWA", "ID_PRACOWNIK = " + kowalski);
                Assert.Equal((5L, "Obsługa kadrowa biura", 3500m), (Utils.ToLong(kontrakt["ID_ZATRUDNIENIE"]), (string)kontrakt["RODZAJ"], Convert.ToDecimal(kontrakt["BRUTTO"])));
                Assert.Equal(("041100", false, true), ((string)kontrakt["KOD_UBEZPIECZENIA"], Utils.ToBool(kontrakt["UWZGLEDNIJ_CHOROBOWE"]), Utils.ToBool(kontrakt["UWZGLEDNIJ_EMERYTALNE"])));
                // The end date comes from the start date: a start of 2025-03-01 gives 2026-02-28,
                // one year less a day.
                Assert.Equal(((DateTime)kontrakt["DATA_ZATRUDNIENIA"]).AddYears(1).AddDays(-1), kontrakt["DATA_WYGASNIECIA"]);
            }
            finally
            {
                // The lists and the database are closed even when an assertion fails, so the next
                // test can open the database again.
                umowy.Close();
                wzorce.Close();
                MariaDb.CloseProgramDataBase();
            }
        }

        [Fact]
        public void TemplatesOfAnEmploymentAndOfSpecificWorkGiveTheContractTheTermsOfTheirKind()
        {
            KadryPlaceDb.Open(Db);
            try
            {
                long nowak = Umowy.Pracownik("Nowak", "Anna", "85121616255", new DateTime(1985, 12, 16));
                long praca = Wzor("Kadrowa na rok", 2, r =>
                {
                    r["MIEJSCE"] = "Płock, Tumska 3";
                    r["RODZAJ_WYNAGRODZENIA"] = 1;
                    r["PLACA_PODSTAWOWA"] = 6000m;
                    r["DODATEK1"] = 500m;
                    r["PRZYCZYNY"] = "Zastępstwo na czas urlopu";
                });
                long dzielo = Wzor("Regulamin", 6, r =>
                {
                    r["PLACA_PODSTAWOWA"] = 2000m;
                    r["TERMIN_PLATNOSCI"] = 14;
                    r["KARA_UMOWNA"] = 200m;
                });

                DataRow Nowa(long wzor)
                {
                    long id = 0;
                    // Nowa runs twice for the same employee, so it keeps the id from
                    // Controller.Insert and selects the row by ID_UMOWA rather than by employee.
                    Prowadz(() => id = Controller.Insert(new EditorUmowaNowa(nowak)),
                        Umowy.Wybor<BrowserWzorceUmow>(wzor),
                        Umowy.Edytor<EditorUmowaNowa>(f => Zapisz(f)));
                    return DataBase.TopSelect("*", "UMOWA", "ID_UMOWA = " + id);
                }

                DataRow umowa = Nowa(praca);
                // BRUTTO is checked against 6500, which is PLACA_PODSTAWOWA 6000 plus DODATEK1 500
                // from the kind-2 template.
                Assert.Equal(("Płock, Tumska 3", 6500m, "Zastępstwo na czas urlopu", "011000", true), ((string)umowa["MIEJSCE"], Convert.ToDecimal(umowa["BRUTTO"]), (string)umowa["PRZYCZYNY"], (string)umowa["KOD_UBEZPIECZENIA"], Utils.ToBool(umowa["UWZGLEDNIJ_CHOROBOWE"])));
                umowa = Nowa(dzielo);
                // The kind-6 template's pay, payment term and penalty appear on the contract
                // unchanged.
                Assert.Equal((6L, 2000m, 14, 200m), (Utils.ToLong(umowa["ID_ZATRUDNIENIE"]), Convert.ToDecimal(umowa["BRUTTO"]), Utils.ToInt(umowa["TERMIN_PLATNOSCI"]), Convert.ToDecimal(umowa["KARA_UMOWNA"])));
                Assert.Equal((false, false), (Utils.ToBool(umowa["UWZGLEDNIJ_ZDROWOTNE"]), Utils.ToBool(umowa["UWZGLEDNIJ_EMERYTALNE"])));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// Inserts a template row with a fixed RODZAJ and lets the caller's action fill in the
        /// kind's terms; it returns the new row's ID_WZOR_UMOWY.
        /// </summary>
        static long Wzor(string nazwa, int rodzaj, Action<DataRow> warunki) =>
            Utils.ToLong(DataBase.Insert("WZOR_UMOWY", r =>
            {
                r["IDENTYFIKATOR"] = nazwa;
                r["ID_ZATRUDNIENIE"] = rodzaj;
                r["RODZAJ"] = "Specjalista do spraw kadr";
                warunki(r);
            })["ID_WZOR_UMOWY"]);
    }
}
