using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.BookTests;
using static Tests.Forms;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: the income tax (PIT) advance from the book and the
    /// lump-sum advance from the register, computed for a month; the rules they rest on.
    /// </summary>
    public class BookTaxAdvanceTests
    {
        /// <summary>A book entry of the kind (1 income, 2 costs) saved through the book's editor.</summary>
        static void Wpis(int rodzaj, DateTime data, params (string Column, object Value)[] kwoty)
        {
            var editor = new EditorKsiega();
            editor.CreateChoice();
            editor.Choice.Id = rodzaj;
            editor.Insert();
            Wpisz(editor, ("DATA", data), ("DATA_UJECIA", data), ("NUMER", "D " + data.ToString("MMdd")), ("FIRMA", "Anna Nowak"), ("ADRES", "Radom"), ("OPIS", "Usługa"));
            Wpisz(editor, kwoty);
            editor.Commit();
        }

        /// <summary>A lump-sum register entry saved through its editor (no VAT register asked for).</summary>
        static void Przychod(DateTime data, int rodzajWpisu, params (string Column, object Value)[] stawki)
        {
            var editor = new EditorRyczalt();
            editor.Insert();
            Wpisz(editor, ("RODZAJ_WPISU", rodzajWpisu), ("DATA_WPISU", data), ("DATA_PRZYCHODU", data), ("NUMER", "R " + data.ToString("MMdd")));
            Wpisz(editor, stawki);
            editor.Commit();
        }

        /// <summary>The owner of the whole company, saved through the owners' editor.</summary>
        static void Wlasciciel()
        {
            var editor = new EditorWspolnik();
            editor.Insert();
            Wpisz(editor, ("NAZWISKOIMIE", "Kowalski Jan"), ("DATA_URODZENIA", new DateTime(1980, 5, 1)), ("ADRES", "Prosta 1"), ("KOD", "00-001"), ("MIEJSCOWOSC", "Warszawa"), ("UDZIALY", 100m));
            editor.Commit();
        }

        /// <summary>The ZUS contributions of a month, paid on its 10th, saved through their editor (the owner's).</summary>
        static void Zus(int miesiac, decimal spoleczne, decimal zdrowotne)
        {
            var editor = new EditorSkladkaZUS();
            editor.Insert();
            Wpisz(editor, ("ROK", 2025), ("MIESIAC", miesiac), ("SPOLECZNE", spoleczne), ("ZDROWOTNE", zdrowotne), ("ZAPLACONE", true), ("DATA", new DateTime(2025, miesiac, 10)));
            editor.Commit();
        }

        /// <summary>The advance of the month computed and saved by its editor; its row.</summary>
        static DataRow Zaliczka(Editor editor, int miesiac, bool zaplacony = false)
        {
            editor.Insert();
            Wpisz(editor, ("ROK", 2025), ("MIESIAC", miesiac), ("ZAPLACONY", zaplacony));
            editor.Commit();
            return DataBase.TopSelect("*", "PODATEK_DOCHODOWY", DataFunctions.WhereIdentity("PODATEK_DOCHODOWY", editor.Id));
        }

        /// <summary>The list's "Rok" option with the year typed in its box; the messages shown.</summary>
        static System.Collections.Generic.List<string> Rok(Browser zaliczki, string rok) => Prowadz(() => Opcja(zaliczki, "Rok").OnClick(null, EventArgs.Empty), Krok<FormInput>(f =>
        {
            All(f).OfType<TextBox>().Single().Text = rok;
            Kliknij(f, "OK");
        }));

        static decimal[] Kwoty(DataRow row, params string[] columns) => columns.Select(c => Utils.ToDecimal(row[c])).ToArray();

        [Fact]
        public void ThePitAdvanceOfAMonthIsComputedFromTheBookAndListedByYear()
        {
            Open("ks1_pit");
            try
            {
                Wpis(1, new DateTime(2025, 3, 10), ("SPRZEDAZ", 50000m));
                Wpis(2, new DateTime(2025, 3, 12), ("ZAKUP", 10000m));
                var zaliczki = new BrowserZaliczkiPIT();
                zaliczki.Open();
                Assert.Empty(Rok(zaliczki, "2025"));
                Assert.Equal("2025", Informacja(zaliczki, "Rok"));
                Assert.Empty(Prowadz(() => Dodaj(zaliczki), Zapisz(("ROK", 2025), ("MIESIAC", 3))));
                // The same month again: the program refuses it; April is taken.
                var messages = Prowadz(() => Dodaj(zaliczki), Krok<FormEditor>(f =>
                {
                    Wpisz(f.Editor, ("ROK", 2025), ("MIESIAC", 3));
                    Kliknij(f, "&Zapisz");
                    Wpisz(f.Editor, ("MIESIAC", 4));
                    Kliknij(f, "&Zapisz");
                }));
                Assert.Equal(new[] { "Zaliczka podatku dochodowego dla okresu marzec 2025 już istnieje." }, messages);
                // Income 50000, costs 10000: 40000 at 12% less the 3600 reducing amount.
                Assert.Equal(new[] { "2025 4 50000 10000 40000 1200", "2025 3 50000 10000 40000 1200" }, zaliczki.DataTable.Rows.Cast<DataRow>()
                    .Select(r => string.Join(" ", r["ROK"], r["MIESIAC"], Utils.ToDecimal(r["PRZYCHOD"]).ToString("0.##"), Utils.ToDecimal(r["KOSZTY"]).ToString("0.##"),
                        Utils.ToDecimal(r["PODSTAWA_OPODATKOWANIA"]).ToString("0.##"), Utils.ToDecimal(r["KWOTA"]).ToString("0.##"))));
                Assert.Equal(Utils.ToCurrencyString(2400m, 2) + " zł", Informacja(zaliczki, "Suma zaliczek"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TheLumpSumAdvanceOfAMonthIsComputedFromTheRegister()
        {
            Open("ks1_ppe", Aplikacja.Ryczalt);
            try
            {
                Settings.WriteBool("DaneFirmy", "VAT", false);
                Przychod(new DateTime(2025, 3, 3), 1, ("STAWKA170", 1000m));
                Przychod(new DateTime(2025, 3, 20), 1, ("STAWKA85", 2000m), ("STAWKA30", 500m));
                var zaliczki = new BrowserZaliczkiPPE();
                zaliczki.Open();
                Assert.Empty(Rok(zaliczki, "2025"));
                Assert.Empty(Prowadz(() => Dodaj(zaliczki), Zapisz(("ROK", 2025), ("MIESIAC", 3))));
                // 1000 at 17% + 2000 at 8,5% + 500 at 3%.
                Assert.Equal(new[] { "3 3500 3500 355" }, zaliczki.DataTable.Rows.Cast<DataRow>().Select(r => string.Join(" ", r["MIESIAC"],
                    Utils.ToDecimal(r["PRZYCHOD"]).ToString("0.##"), Utils.ToDecimal(r["PODSTAWA_OPODATKOWANIA"]).ToString("0.##"), Utils.ToDecimal(r["KWOTA"]).ToString("0.##"))));
                Assert.Equal(Utils.ToCurrencyString(355m, 2) + " zł", Informacja(zaliczki, "Suma ryczałtu"));

                // A year that cannot be: the program says so and keeps its year.
                Assert.Equal(new[] { "Podano nieprawidłowy rok." }, Rok(zaliczki, "1800"));
                Assert.Equal("2025", Informacja(zaliczki, "Rok"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// March 2025 from the opening values (income 10000), February's income 40000, March's
        /// income (the given sales + 2000 other) and costs (purchase 8000, its costs 500, wages
        /// 3000, other 1500), and the owner's 1500 of social and 400 of health contributions paid
        /// each month; February's advance is paid. The health contribution is no deduction from
        /// the tax; on the linear tax it is a cost. Progressive, February: 50000 - 3000 = 47000,
        /// 5640 - 3600 = 2040; linear: 50000 - 3000 - 800 = 46200, x 19% = 8778. March: income
        /// 52000 + sales, costs 13000, social contributions 4500.
        /// </summary>
        [Theory]
        [InlineData(0, 30000, 47000, 2040, 82000, 0, 64500, 2100)]      // 64500 x 12% = 7740 - 2040 - 3600
        [InlineData(1, 30000, 46200, 8778, 82000, 1200, 63300, 3249)]   // 63300 x 19% = 12027 - 8778
        [InlineData(0, 115500, 47000, 2040, 167500, 0, 150000, 18360)]  // (150000 - 120000) x 32% + 10800 - 2040
        public void ThePitAdvanceIsTheTaxOnTheYearsIncomeLessTheAdvancesPaid(int rodzajPodatku, int sprzedaz, int podstawaLuty, int zaplacone, int przychod, int zdrowotne, int podstawa, int kwota)
        {
            Open("ks1_pit_rules");
            try
            {
                Settings.WriteInt("Ksiega", "RodzajPodatku", rodzajPodatku);
                Settings.WriteString("Ksiega.2025", "WartoscSprzedanychTowarowUslug", "10000");
                Wpis(1, new DateTime(2025, 2, 14), ("SPRZEDAZ", 40000m));
                Wpis(1, new DateTime(2025, 3, 10), ("SPRZEDAZ", (decimal)sprzedaz), ("SPRZEDAZ_INNE", 2000m));
                Wpis(2, new DateTime(2025, 3, 12), ("ZAKUP", 8000m), ("ZAKUP_KOSZTY", 500m), ("WYNAGRODZENIA", 3000m), ("WYDATKI", 1500m));
                Wpis(1, new DateTime(2025, 4, 1), ("SPRZEDAZ", 9999m));
                Wlasciciel();
                for (int miesiac = 1; miesiac <= 4; miesiac++)
                    Zus(miesiac, 1500m, 400m);
                Assert.Equal(new decimal[] { 50000, 0, podstawaLuty, zaplacone }, Kwoty(Zaliczka(new EditorZaliczkaPIT(), 2, true), "PRZYCHOD", "KOSZTY", "PODSTAWA_OPODATKOWANIA", "KWOTA"));
                Assert.Equal(new decimal[] { przychod, 13000, 4500, zdrowotne, 0, zaplacone, podstawa, kwota }, Kwoty(Zaliczka(new EditorZaliczkaPIT(), 3),
                    "PRZYCHOD", "KOSZTY", "ODLICZENIE_ZUS", "ZDROWOTNE_KOSZTY", "ODLICZENIE_ZDROWOTNEJ", "SUMA_ZALICZEK", "PODSTAWA_OPODATKOWANIA", "KWOTA"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// Before June 2022 the scale was 17% with 5100 off: a base of 150000 in March 2022 gives
        /// (150000 - 120000) x 32% + 120000 x 17% - 5100 = 9600 + 15300.
        /// </summary>
        [Fact]
        public void BeforeJune2022TheAdvanceAboveTheThresholdRestsOnThe17PercentScale()
        {
            Open("ks1_pit_2022");
            try
            {
                Wpis(1, new DateTime(2022, 3, 10), ("SPRZEDAZ", 150000m));
                var editor = new EditorZaliczkaPIT();
                editor.Insert();
                Wpisz(editor, ("ROK", 2022), ("MIESIAC", 3));
                editor.Commit();
                DataRow row = DataBase.TopSelect("*", "PODATEK_DOCHODOWY", DataFunctions.WhereIdentity("PODATEK_DOCHODOWY", editor.Id));
                Assert.Equal(new decimal[] { 150000, 24900 }, Kwoty(row, "PODSTAWA_OPODATKOWANIA", "KWOTA"));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// March: 1000 at 17%, 2000 at 8,5%, 500 at 3% (an opening stock entry of 700 and
        /// February's 999 left out), the owner's contributions 700 and half of the health 400 off
        /// the base: 2600 x 355 / 3500 = 263,71, paid as 264. April: 500 less 700 and 200 leaves
        /// 400 to carry and nothing to pay. May: 3000 at 17% less April's 400: 2600 x 17% = 442.
        /// </summary>
        [Fact]
        public void TheLumpSumIsEachRatesShareOfTheBaseAndAShortBaseIsCarriedToTheNextMonth()
        {
            Open("ks1_ppe_rules", Aplikacja.Ryczalt);
            try
            {
                Settings.WriteBool("DaneFirmy", "VAT", false);
                Przychod(new DateTime(2025, 2, 27), 1, ("STAWKA170", 999m));
                Przychod(new DateTime(2025, 3, 1), 0, ("STAWKA170", 700m));
                Przychod(new DateTime(2025, 3, 3), 1, ("STAWKA170", 1000m));
                Przychod(new DateTime(2025, 3, 20), 1, ("STAWKA85", 2000m), ("STAWKA30", 500m));
                Przychod(new DateTime(2025, 4, 8), 1, ("STAWKA85", 500m));
                Przychod(new DateTime(2025, 5, 6), 1, ("STAWKA170", 3000m));
                Wlasciciel();
                Zus(3, 700m, 400m);
                Zus(4, 700m, 400m);
                string[] kolumny = { "PRZYCHOD", "KOSZTY", "ZDROWOTNE_KOSZTY", "PRZENIESIENIE_PODSTAWY_Z_POPRZEDNIEGO", "PODSTAWA_OPODATKOWANIA", "KWOTA", "PRZENIESIENIE_PODSTAWY_NA_NASTEPNY" };
                Assert.Equal(new decimal[] { 3500, 700, 200, 0, 2600, 264, 0 }, Kwoty(Zaliczka(new EditorZaliczkaPPE(), 3, true), kolumny));
                Assert.Equal(new decimal[] { 500, 700, 200, 0, 0, 0, 400 }, Kwoty(Zaliczka(new EditorZaliczkaPPE(), 4, true), kolumny));
                Assert.Equal(new decimal[] { 3000, 0, 0, 400, 2600, 442, 0 }, Kwoty(Zaliczka(new EditorZaliczkaPPE(), 5), kolumny));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
