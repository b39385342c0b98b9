/*
 * Tests of the cash and bank book, the mileage log with its cars and routes, and the cars' running
 * costs, each run against its own newly prepared database. Rows are entered by driving the
 * editors, either straight through Insert, Wpisz and Commit or through Formularz with
 * Controller.Insert, which collects the program's messages. The matching browsers are then opened
 * to check their rows, their GridSums and the text of their PDF print. Each test closes the
 * program database in its finally block, so the next test starts from nothing.
 */
using System;
using System.Data;
using System.Linq;
using Galnevex.Library;
using TalroVia.Ksiegowosc;
using Xunit;
using static Tests.Forms;
using static Tests.VatRegistersTests;

namespace Tests
{
    /// <summary>
    /// The Ksiegowosc program: the cash and bank book, the mileage log of the company's
    /// cars with their routes, and the cars' running costs.
    /// </summary>
    public class CashMileageTests
    {
        /// <summary>
        /// Shared by every test here; KsiegowoscDb.Open prepares it again as an empty database each
        /// time, so no test sees another's rows.
        /// </summary>
        const string Db = "ks3_cash";

        /// <summary>A row of a dictionary saved through its editor.</summary>
        static long Row(Editor editor, params (string Column, object Value)[] values)
        {
            // Insert, then the values, then Commit. Editor.Id is read only after Commit, so the
            // caller gets the saved row's id, which is later compared with the id a trip picks.
            editor.Insert();
            Wpisz(editor, values);
            editor.Commit();
            return editor.Id;
        }

        [Fact]
        public void CashAndBankOperationsAreEnteredWithTheirBalanceAndPrinted()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                var receipt = new EditorKasaBank();
                // Saved first without its title, which the program asks for.
                Assert.Equal(new[] { "Pole \"Tytuł\" jest wymagane." }, Formularz(() => Controller.Insert(receipt),
                    () => Wpisz(receipt, ("DATA_OPERACJI", new DateTime(2025, 3, 10)), ("IDENTYFIKATOR", "WB 1/03"), ("NADAWCA", "Anna Nowak"), ("KWOTA_MA", 1338m)),
                    () => receipt["TYTUL"].Value = "Zapłata FV 1/03/2025"));
                // A payment typed first on the receipts' side keeps only its own amount.
                var payment = new EditorKasaBank();
                Assert.Empty(Formularz(() => Controller.Insert(payment), () =>
                {
                    Wpisz(payment, ("DATA_OPERACJI", new DateTime(2025, 3, 12)), ("IDENTYFIKATOR", "KW 1/03"), ("TYTUL", "Wypłata na zakupy"), ("KWOTA_MA", 50m));
                    // The kind is switched to a cash payment after 50 was typed on the MA side.
                    // The list below shows 0,00 there, so only the 200 of KWOTA_WN is kept.
                    payment["RODZAJ"].Value = RodzajOperacjiKasaBank.WyplataGotowkowa;
                    payment["KWOTA_WN"].Value = 200m;
                }));

                var book = new BrowserKasaBank();
                book.Open();
                // Amounts go through Utils.ToCurrencyString with two places, which writes 1338 as
                // "1 338,00".
                Assert.Equal(new[] { "KW 1/03 200,00 0,00", "WB 1/03 0,00 1 338,00" }, book.DataTable.Rows.Cast<DataRow>()
                    .Select(r => r["IDENTYFIKATOR"] + " " + Utils.ToCurrencyString(r["KWOTA_WN"], 2) + " " + Utils.ToCurrencyString(r["KWOTA_MA"], 2)));
                // GridSums[0] is the balance, 1338 - 200 = 1138. GridSums[1] and GridSums[2] are
                // the WN and MA totals.
                Assert.Equal((1138m, 200m, 1338m), (book.GridSums[0].Value, book.GridSums[1].Value, book.GridSums[2].Value));
                string print = Pdf(book);
                Assert.Contains("Wypłata gotówkowa 2025-03-12 KW 1/03", print);
                // The printed balance is the same 1138 as GridSums[0].
                Assert.Contains("Saldo 1 138,00 zł", print);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        [Fact]
        public void TripsOfTheCarsAreLoggedWithTheirRoutesRatesAndCosts()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                // Only the Skoda's id is kept; the Fiat's id is looked up by its IDENTIFIKATOR
                // later.
                long skoda = Row(new EditorPojazd(), ("IDENTYFIKATOR", "Skoda"), ("MARKA", "Skoda Octavia"), ("REJESTRACJA", "WA 12345"), ("POJEMNOSC", 1598), ("STAWKA", 0.8358m));
                Row(new EditorPojazd(), ("IDENTYFIKATOR", "Fiat"), ("MARKA", "Fiat Panda"), ("REJESTRACJA", "KR 55555"), ("POJEMNOSC", 1242), ("STAWKA", 1.15m));
                Row(new EditorTrasa(), ("IDENTYFIKATOR", "Radom"), ("TRASA", "Warszawa - Radom"), ("CEL", "Spotkanie"), ("DROGA", 105m));
                Row(new EditorTrasa(), ("IDENTYFIKATOR", "Kielce"), ("TRASA", "Warszawa - Kielce"), ("CEL", "Dostawa"), ("DROGA", 180m));

                // The first trip's car is the first by its name, with its rate, until another is
                // chosen; the next trip's is the car of the last one.
                (string Car, decimal Rate) first = default, next = default;
                var trip = new EditorKilometrowka();
                Assert.Empty(Formularz(() => Controller.Insert(trip), () =>
                {
                    // Read before any car is set, so this captures the car and rate the new trip
                    // starts with. "Fiat" sorts before "Skoda".
                    first = (trip["ID_POJAZD"].AsString, trip["STAWKA"].AsDecimal);
                    trip["ID_POJAZD"].Value = skoda;
                    Wpisz(trip, ("DATA", new DateTime(2025, 3, 10)), ("TRASA", "Warszawa - Radom"), ("CEL", "Spotkanie"), ("NAZWISKO", "Jan Testowy"));
                    // The meter readings span 105 km, the same as the Radom route.
                    trip["LICZNIK_POCZATEK"].Value = 12000;
                    trip["LICZNIK_KONIEC"].Value = 12105;
                }));
                trip = new EditorKilometrowka();
                Assert.Empty(Formularz(() => Controller.Insert(trip), () =>
                {
                    // No car is set on this trip, so the car it starts with must come from the
                    // previous saved trip.
                    next = (trip["ID_POJAZD"].AsString, trip["STAWKA"].AsDecimal);
                    Wpisz(trip, ("DATA", new DateTime(2025, 3, 12)), ("TRASA", "Warszawa - Kielce"), ("CEL", "Dostawa"), ("NAZWISKO", "Jan Testowy"));
                    trip["LICZNIK_POCZATEK"].Value = 12105;
                    trip["LICZNIK_KONIEC"].Value = 12285;
                }));
                // Compared as a string because the car was read through AsString.
                Assert.Equal((DataBase.SimpleSelect("ID_POJAZD", "POJAZD", "IDENTYFIKATOR = 'Fiat'").ToString(), 1.15m), first);
                Assert.Equal((skoda.ToString(), 0.8358m), next);

                var log = new BrowserKilometrowka();
                log.Open();
                // Value is distance times the car's rate: 180 x 0.8358 = 150.444, shown as 150,44,
                // and 105 x 0.8358 = 87.759, shown as 87,76.
                Assert.Equal(new[] { "Warszawa - Kielce 180 150,44", "Warszawa - Radom 105 87,76" }, log.DataTable.Rows.Cast<DataRow>()
                    .Select(r => r["TRASA"] + " " + Utils.ToInt(r["DROGA"]) + " " + Utils.ToCurrencyString(r["WARTOSC"], 2)));
                // 105 + 180 = 285 km, and 150.44 + 87.76 = 238.20.
                Assert.Equal((285m, 238.2m), (log.GridSums["DROGA"].Value, log.GridSums["WARTOSC"].Value));
                Assert.Contains("Ewidencja przebiegu pojazdu osobowego", Pdf(log));

                foreach (var cost in new[] { ("PAR 77/03", "Paliwo", 250m), ("FV 9/03/S", "Myjnia", 40m) })
                {
                    var editor = new EditorKilometrowkaKoszt();
                    Assert.Empty(Formularz(() => Controller.Insert(editor), () => Wpisz(editor, ("DATA", new DateTime(2025, 3, 14)), ("NUMER", cost.Item1), ("OPIS", cost.Item2), ("WARTOSC", cost.Item3))));
                }
                var costs = new BrowserKilometrowkaKoszty();
                costs.Open();
                Assert.Equal(new[] { "Skoda", "Skoda" }, costs.DataTable.Rows.Cast<DataRow>().Select(r => r["POJAZD_IDENTYFIKATOR"].ToString()));
                // 250 + 40 = 290.
                Assert.Equal(290m, costs.GridSums["WARTOSC"].Value);
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// A car whose id is past the int range (DataBase.GetId gives such ids from February 2026)
        /// is a new trip's and a new cost's car, with its rate, and is remembered for the next.
        /// </summary>
        [Fact]
        public void ACarWithALargeIdIsTheNewEntrysCarWithItsRate()
        {
            KsiegowoscDb.Open(Db);
            try
            {
                // Inserted by SQL so the id, 4000000001, is above int.MaxValue (2147483647); it
                // can be read only as a long.
                DataBase.Command("INSERT INTO POJAZD (ID_POJAZD, IDENTYFIKATOR, MARKA, STAWKA) VALUES (4000000001, 'Skoda', 'Skoda Octavia', 0.8358)");
                var trip = new EditorKilometrowka();
                trip.Insert();
                // The only car in the table, so the new trip starts with it and its rate.
                Assert.Equal((4000000001L, 0.8358m), (trip["ID_POJAZD"].AsLong, trip["STAWKA"].AsDecimal));
                Wpisz(trip, ("DATA", new DateTime(2025, 3, 10)), ("TRASA", "Warszawa - Radom"), ("CEL", "Spotkanie"), ("NAZWISKO", "Jan Testowy"), ("DROGA", 10m));
                trip.Commit();
                // Committing the trip stores its car under Kilometrowka/Pojazd as the full long
                // value.
                Assert.Equal(4000000001L, Settings.ReadLong("Kilometrowka", "Pojazd"));
                var cost = new EditorKilometrowkaKoszt();
                cost.Insert();
                Assert.Equal(4000000001L, cost["ID_POJAZD"].AsLong);
                // Rollback drops the cost without saving it, once its car has been checked.
                cost.Rollback();
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
