using System;
using Galnevex.Library;
using Xunit;

namespace Tests
{
    public class UtilsTests
    {
        [Fact]
        public void NIPIsCheckedByItsCheckDigit()
        {
            // Dashes and a PL prefix are ignored. Changing the last digit, the check digit, makes
            // the number fail.
            Assert.True(Utils.IsNIP("123-456-32-18"));
            Assert.True(Utils.IsNIP("PL1234563218"));
            Assert.False(Utils.IsNIP("1234563219"));
            // A NIP followed by a dash and a further part is accepted as well.
            Assert.True(Utils.IsNIPIdWew("1234563218-12345"));
        }

        [Fact]
        public void PESELIsCheckedByItsCheckDigit()
        {
            Assert.True(Utils.IsPESEL("44051401359"));
            Assert.False(Utils.IsPESEL("44051401358"));
        }

        [Fact]
        public void IBANIsCheckedModulo97AndPolishNumberMayLackPrefix()
        {
            Assert.True(Utils.IsIBAN("PL61 1090 1014 0000 0712 1981 2874"));
            // A number of 26 digits without a country is taken as Polish. FormatIBAN keeps the two
            // check digits apart and groups the rest by four.
            Assert.True(Utils.IsIBAN("61109010140000071219812874"));
            Assert.False(Utils.IsIBAN("PL61 1090 1014 0000 0712 1981 2875"));
            Assert.Equal("61 1090 1014 0000 0712 1981 2874", Utils.FormatIBAN("61109010140000071219812874"));
        }

        [Fact]
        public void AmountInWordsIsPolishWithCurrencyAndGrosze()
        {
            // true writes the currency name, false leaves it out, and without the argument it is
            // written. Grosze always come as nn/100.
            Assert.Equal("sto dwadzieścia trzy złote 45/100", Utils.ToAmountInWords(123.45m, "PLN", true));
            Assert.Equal("tysiąc dwieście dwadzieścia jeden złotych 05/100", Utils.ToAmountInWords(1221.05m, "PLN"));
            Assert.Equal("dwa miliony dwanaście 00/100", Utils.ToAmountInWords(2000012m, "PLN", false));
        }

        [Fact]
        public void EasterMondayIsFreeAndNextWorkingDayFollowsIt()
        {
            // Easter Monday 2026 falls on 6 April. Good Friday, 3 April, is a working day, so the
            // working day before 7 April is that Friday.
            DateTime easterMonday = new DateTime(2026, 4, 6);
            Assert.True(Utils.IsFreeDay(easterMonday));
            Assert.False(Utils.IsFreeDay(new DateTime(2026, 4, 3)));
            Assert.Equal(new DateTime(2026, 4, 7), Utils.NextWorkingDay(easterMonday));
            Assert.Equal(new DateTime(2026, 4, 3), Utils.BeforeWorkingDay(new DateTime(2026, 4, 7)));
            Assert.True(Utils.IsFreeDay(new DateTime(2025, 12, 24)));
        }

        [Fact]
        public void NumbersAreReadWithCommaOrDotAndWrittenThePolishWay()
        {
            Assert.Equal(1234.56m, Utils.ToDecimal("1 234,56"));
            Assert.Equal(1234.56m, Utils.ToDecimal("1234.56"));
            Assert.Equal(0m, Utils.ToDecimal(DBNull.Value));
            // 1234.565 goes up to 1 234,57: halves round away from zero, with a space between
            // thousands.
            Assert.Equal("1 234,57", Utils.ToCurrencyString(1234.565m));
            Assert.Equal("1234.50", Utils.ToDoubleStringDot(1234.5));
            Assert.Equal("2024-03-05", Utils.ToDateString(new DateTime(2024, 3, 5, 10, 0, 0)));
        }

        [Fact]
        public void XMLTagIsReadWithAnyPrefixAndDecoded()
        {
            string xml = "<tns:Naglowek><tns:KodFormularza kodSystemowy=\"JPK_V7M (2)\">JPK_VAT</tns:KodFormularza><tns:Rok>2024</tns:Rok><Nazwa>A &amp; B</Nazwa></tns:Naglowek>";
            Assert.Equal("2024", Utils.GetXMLTag(xml, "Rok", true));
            // Without the flag only an unprefixed tag is found, so tns:Rok gives an empty string,
            // as a missing tag does.
            Assert.Equal("", Utils.GetXMLTag(xml, "Rok"));
            Assert.Equal("A & B", Utils.GetXMLTag(xml, "Nazwa"));
            Assert.Equal("", Utils.GetXMLTag(xml, "Miesiac", true));
            Assert.Equal("JPK_V7M (2)", Utils.GetXMLAttribute(xml, "KodFormularza", "kodSystemowy"));
        }
    }
}
