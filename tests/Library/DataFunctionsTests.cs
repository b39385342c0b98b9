using Galnevex.Library;
using Xunit;

namespace Tests
{
    public class DataFunctionsTests
    {
        [Fact]
        public void WinFormsAliasIsTheOneTheProgramsQueriesName()
        {
            bool winForms = Utils.IsWinForms;
            Utils.IsWinForms = true;
            try
            {
                // BrowserNaleznosci and BrowserDokumentyKSeF write these aliases out.
                Assert.Equal("T730393937", DataFunctions.Alias("NAGLOWEK"));
                Assert.Equal("T1321367715", DataFunctions.Alias("KONTRAHENT"));
                Assert.Equal("T746367966", DataFunctions.Alias("_KSEF_DOCUMENT_TYPE"));
            }
            finally
            {
                Utils.IsWinForms = winForms;
            }
        }
    }
}
