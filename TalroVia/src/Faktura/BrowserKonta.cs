/*
 * Lists bank accounts from the KONTO table and opens each one in EditorKonto. Of the six columns,
 * only bank, account number, currency and the active flag are shown by default.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class BrowserKonta : Grid
    {
        public BrowserKonta()
        {
            TableName = "KONTO";

            Title = "Konta bankowe";

            ImageFileName = "konta.png";

            Editor = typeof(EditorKonto);

            AddColumn("Identyfikator", "IDENTYFIKATOR");
            AddColumn("Numer konta", "KONTO", GridColumnType.NotNull);
            AddColumn("Kod SWIFT", "SWIFT");
            AddColumn("Bank", "BANK", GridColumnType.NotNull);
            AddColumn("Waluta", "WALUTA");
            AddColumn("Aktywne", "AKTYWNE", GridColumnType.Status);

            SetDefaultVisible("BANK, KONTO, WALUTA, AKTYWNE");
        }
    }
}
