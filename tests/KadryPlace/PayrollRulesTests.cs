using System;
using Galnevex.Library;
using TalroVia.KadryPlace;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the March 2026 pay rests on (paid on 10 April 2026): employee contributions 9.76 +
    /// 1.5 + 2.45%, health 9% of the rest, the tax base rounded to złoty, 12% advance less the
    /// monthly tax-free share, rounded; employer 9.76 + 6.5 + 1.67% accident + 2.45% labour fund +
    /// 0.1% guaranteed benefits fund.
    /// </summary>
    public class PayrollRulesTests
    {
        static readonly string[] Kolumny = { "BRUTTO", "SUMA_UBEZPIECZEN_SPOLECZNYCH", "SKLADKA_UBEZPIECZENIA_ZDROWOTNEGO", "KOSZT_UZYSKANIA", "PODSTAWA_OPODATKOWANIA",
            "KWOTA_ZMNIEJSZAJACA_ZALICZKE", "POBRANA_ZALICZKA", "WYPLATA", "SUMA_SKLADEK_PRACODAWCY", "CALKOWITY_KOSZT" };

        static long Pracownik(string nazwisko, long urzad) => Place.Pracownik(nazwisko, "Jan", "", "", urzad);

        /// <summary>
        /// Employment contracts of 6000 zł: the standard case; raised costs (300 zł) with the tax-free
        /// share split between two payers (150 zł); and a start on 16 March, paid for its 12 of the
        /// month's 22 working days.
        /// </summary>
        [Fact]
        public void EmploymentContractPaysContributionsAndTheAdvanceOnItsCostsAndTaxFreeShare()
        {
            KadryPlaceDb.Open(Place.Db);
            try
            {
                long urzad = KadryPlaceDb.UrzadSkarbowy();
                Place.Umowa(Pracownik("Standard", urzad), 3, null, 6000m, false);
                Place.Umowa(Pracownik("Podwyzszone", urzad), 3, null, 6000m, false, null,
                    ("ID_KOSZT_UZYSKANIA", KosztUzyskania.PowiekszoneDojazdy), ("KWOTA_ZMNIEJSZAJACA_PODATEK", KwotaZmniejszajacaPodatek.Przez24));
                Place.Umowa(Pracownik("Polowa", urzad), 3, null, 6000m, false, new DateTime(2026, 3, 16));
                BrowserPlace lista = Place.Miesiac(2026, 3);

                Assert.Equal(new[] { 6000m, 822.60m, 465.97m, 250m, 4927m, 300m, 291m, 4420.43m, 1228.80m, 7228.80m }, Place.Kwoty(Place.Wyplata(lista, "Standard"), Kolumny));
                Assert.Equal(new[] { 6000m, 822.60m, 465.97m, 300m, 4877m, 150m, 435m, 4276.43m, 1228.80m, 7228.80m }, Place.Kwoty(Place.Wyplata(lista, "Podwyzszone"), Kolumny));
                Assert.Equal(new[] { 3272.73m, 448.69m, 254.16m, 250m, 2574m, 300m, 9m, 2560.88m, 670.25m, 3942.98m }, Place.Kwoty(Place.Wyplata(lista, "Polowa"), Kolumny));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }

        /// <summary>
        /// Contracts of mandate of 3000 zł: no sickness insurance and no tax-free share by default,
        /// costs 20% of the pay less its contributions; with the voluntary sickness insurance the
        /// contractor pays 2.45% more, the employer the same.
        /// </summary>
        [Fact]
        public void MandatePaysTwentyPercentCostsAndSicknessInsuranceOnlyWhenChosen()
        {
            KadryPlaceDb.Open(Place.Db);
            try
            {
                long urzad = KadryPlaceDb.UrzadSkarbowy();
                Place.Umowa(Pracownik("Zlecenie", urzad), 5, new DateTime(2026, 12, 31), 3000m, false);
                Place.Umowa(Pracownik("Chorobowe", urzad), 5, new DateTime(2026, 12, 31), 3000m, false, null, ("UWZGLEDNIJ_CHOROBOWE", true));
                BrowserPlace lista = Place.Miesiac(2026, 3);

                Assert.Equal(new[] { 3000m, 337.80m, 239.60m, 532.44m, 2130m, 0m, 256m, 2166.60m, 614.40m, 3614.40m }, Place.Kwoty(Place.Wyplata(lista, "Zlecenie"), Kolumny));
                Assert.Equal(new[] { 3000m, 411.30m, 232.98m, 517.74m, 2071m, 0m, 249m, 2106.72m, 614.40m, 3614.40m }, Place.Kwoty(Place.Wyplata(lista, "Chorobowe"), Kolumny));
            }
            finally { MariaDb.CloseProgramDataBase(); }
        }
    }
}
