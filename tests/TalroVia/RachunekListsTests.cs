/*
 * RodzajNumeracji lists the keys "0" to "2", and adds "3" only when it is built with true.
 */
using System.Linq;
using TalroVia.Rachunek;
using Xunit;

namespace Tests
{
    public class RachunekListsTests
    {
        [Fact]
        public void RodzajNumeracjiOffersTheSchemaOnlyWhenAsked()
        {
            Assert.Equal(new[] { "0", "1", "2", "3" }, new RodzajNumeracji(true).Select(i => i.Key));
            Assert.Equal(new[] { "0", "1", "2" }, new RodzajNumeracji(false).Select(i => i.Key));
        }
    }
}
