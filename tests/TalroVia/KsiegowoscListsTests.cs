/*
 * Checks that StawkaRyczaltu.Stawka maps rate text to its code, with a comma or a dot and with or
 * without a spaced percent sign, giving Brak for empty or unlisted rates. Also checks that
 * KolumnaPrzychoduKsiega.Kolumna maps book column numbers to codes.
 */
using TalroVia.Ksiegowosc;
using Xunit;

namespace Tests
{
    public class KsiegowoscListsTests
    {
        [Fact]
        public void StawkaRyczaltuGivesTheCodeOfTheRateText()
        {
            Assert.Equal(StawkaRyczaltu.Stawka85, StawkaRyczaltu.Stawka("8,5%"));
            Assert.Equal(StawkaRyczaltu.Stawka85, StawkaRyczaltu.Stawka("8.5"));
            Assert.Equal(StawkaRyczaltu.Stawka30, StawkaRyczaltu.Stawka("3%"));
            Assert.Equal(StawkaRyczaltu.Stawka120, StawkaRyczaltu.Stawka("12 %"));
            Assert.Equal(StawkaRyczaltu.Brak, StawkaRyczaltu.Stawka(""));
            Assert.Equal(StawkaRyczaltu.Brak, StawkaRyczaltu.Stawka("7%"));
        }

        [Fact]
        public void KolumnaGivesTheCodeOfTheBookColumn()
        {
            Assert.Equal(KolumnaPrzychoduKsiega.WartoscSprzedanychTowarowUslug, KolumnaPrzychoduKsiega.Kolumna(7));
            Assert.Equal(KolumnaPrzychoduKsiega.PozostalePrzychody, KolumnaPrzychoduKsiega.Kolumna(8));
            // For 10 and 16, Kolumna gives KolumnaRozchoduKsiega codes, so it covers expense
            // columns as well; 2 falls back to PozostalePrzychody.
            Assert.Equal(KolumnaRozchoduKsiega.ZakupTowarowHandlowychMaterialow, KolumnaPrzychoduKsiega.Kolumna(10));
            Assert.Equal(KolumnaRozchoduKsiega.WartoscKosztowDzialalnosciBadawczoRozwojowej, KolumnaPrzychoduKsiega.Kolumna(16));
            Assert.Equal(KolumnaPrzychoduKsiega.PozostalePrzychody, KolumnaPrzychoduKsiega.Kolumna(2));
        }
    }
}
