// Stand-in for the exchange rate tables of Narodowy Bank Polski (api.nbp.pl/api/exchangerates/tables/{A|B|C}/[date/]),
// which Galnevex.Library.REST.NBPA, NBPB and NBPC read as XML (the only format served). A table for a date is the last
// one published on or before it (none before the first), without a date the latest; the tables are the made-up ones of
// Data/nbp-kursy.csv, the currency names those of Data/nbp-waluty.csv. None of it is the real service.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Services
{
    public class Nbp : Party
    {
        public override string[] Hosts => new[] { "api.nbp.pl" };

        public override void Serve(Call call)
        {
            string[] parts = call.Path.Trim('/').Split('/');
            DateTime date = DateTime.Today;
            if (parts.Length < 4 || parts.Length > 5 || parts[0] != "api" || parts[1] != "exchangerates" || parts[2] != "tables" || !"ABC".Contains(parts[3].ToUpper()) || parts[3].Length != 1
                || (parts.Length == 5 && !DateTime.TryParseExact(parts[4], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
            {
                call.Answer(400, "text/plain", "400 BadRequest - Błędny zakres dat / Invalid date range");
                return;
            }
            string table = parts[3].ToUpper();
            string[] row = Register.Rows("nbp-kursy.csv").Where(r => r[0] == table && DateTime.Parse(r[2], CultureInfo.InvariantCulture) <= date)
                .OrderBy(r => r[2]).LastOrDefault();
            if (row == null)
            {
                call.Answer(404, "text/plain", "404 NotFound - Not Found - Brak danych");
                return;
            }

            // REST reads the elements by position: the declaration, then the root with the table first; in it Table, No,
            // [TradingDate,] EffectiveDate, Rates; each Rate Currency, Code, then Mid (A, B) or Bid and Ask (C).
            DateTime effective = DateTime.Parse(row[2], CultureInfo.InvariantCulture);
            XElement rates = new XElement("Rates");
            foreach (string rate in row[3].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string code = rate.Split('=')[0];
                string[] values = rate.Split('=')[1].Split('/');
                string name = Register.Rows("nbp-waluty.csv").First(w => w[0] == table && w[1] == code)[2];
                rates.Add(table == "C"
                    ? new XElement("Rate", new XElement("Currency", name), new XElement("Code", code), new XElement("Bid", values[0]), new XElement("Ask", values[1]))
                    : new XElement("Rate", new XElement("Currency", name), new XElement("Code", code), new XElement("Mid", values[0])));
            }
            XElement exchangeRatesTable = new XElement("ExchangeRatesTable", new XElement("Table", table), new XElement("No", row[1]));
            if (table == "C")
            {
                DateTime trading = effective.AddDays(-1);
                while (trading.DayOfWeek == DayOfWeek.Saturday || trading.DayOfWeek == DayOfWeek.Sunday)
                    trading = trading.AddDays(-1);
                exchangeRatesTable.Add(new XElement("TradingDate", trading.ToString("yyyy-MM-dd")));
            }
            exchangeRatesTable.Add(new XElement("EffectiveDate", row[2]), rates);
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            XElement root = new XElement("ArrayOfExchangeRatesTable", new XAttribute(XNamespace.Xmlns + "xsi", xsi), exchangeRatesTable);
            call.Answer(200, "application/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting));
        }
    }
}
