/*
 * Lists rows of the _JPK_REGISTER table, newest DATE_CREATE first, and prints the selected
 * documents. The constructor fixes the table and the sort order. Create defines the grid columns,
 * two print actions and the columns shown at start, then hands over to the base browser; the
 * derived browsers narrow the rows by DOCUMENT_TYPE and add their own options after this.
 * DrukujDokument picks a print class from the current row's FORM_CODE and passes it every selected
 * row.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class BrowserDokumentyElektroniczne : Browser
    {
        public BrowserDokumentyElektroniczne()
        {
            TableName = "_JPK_REGISTER";
            SortColumn = "DATE_CREATE";
            SortDescending = true;
        }

        protected override void Create()
        {
            AddColumn("Data utworzenia", "DATE_CREATE", GridColumnType.DateTimeSeconds);
            AddColumn("Typ dokumentu", "FORM_CODE", new KodFormularza(true));
            AddColumn("Okres", "PERIOD");
            AddColumn("Cel złożenia", "PURPOSE_SUBMITTING", new CelZlozenia());
            AddColumn("Data wysyłki", "DATE_SEND", GridColumnType.DateTimeSeconds);
            AddColumn("Metoda autoryzacji", "AUTHORIZATION2", new MetodaAutoryzacjiJPK());
            AddColumn("Numer referencyjny", "REFERENCE_NUMBER");
            AddColumn("Status", "STATUS");
            AddColumn("Komunikat", "MESSAGE", GridColumnType.Bin);
            AddColumn("Data dostarczenia", "DATE_DELIVERY", GridColumnType.DateTimeSeconds);
            AddColumn("Wysłany", "DELIVERED", GridColumnType.Bool);
            AddColumn("Doręczony", "IS_UPO", GridColumnType.Bool);
            AddColumn("Data weryfikacji", "DATE_UPDATE", GridColumnType.DateTimeSeconds);
            AddPrint("Drukuj dokument", DrukujDokument, true, false);
            AddPrint("Drukuj urzędowe poświadczenie odbioru (UPO)", typeof(WydrukUPO), false, false);
            // Only these six columns start visible; STATUS, REFERENCE_NUMBER and the other
            // remaining columns start hidden.
            SetDefaultVisible("FORM_CODE, PERIOD, DATE_SEND, DATE_DELIVERY, MESSAGE, IS_UPO");
            base.Create();
        }

        private void DrukujDokument(PrintManager printManager)
        {
            WydrukFormularza printForm = null;
            // The form code is read from the current row only, yet all SelectedRows go to the
            // chosen print class. Codes 3001, 4001, 5001 and 6001 share one class that also
            // receives the code. 1004 has its own class. The ranges 11123-11129, 10406-10413
            // (without 10407) and 12115-12118 each share one class.
            switch (Utils.ToInt(Row["FORM_CODE"]))
            {
                case 3001:
                    printForm = new WydrukJPKV7x2(printManager, SelectedRows, 3001);
                    break;
                case 4001:
                    printForm = new WydrukJPKV7x2(printManager, SelectedRows, 4001);
                    break;
                case 5001:
                    printForm = new WydrukJPKV7x2(printManager, SelectedRows, 5001);
                    break;
                case 6001:
                    printForm = new WydrukJPKV7x2(printManager, SelectedRows, 6001);
                    break;
                case 1004:
                    printForm = new WydrukJPKFA4(printManager, SelectedRows);
                    break;
                case 11123:
                case 11124:
                case 11125:
                case 11126:
                case 11127:
                case 11128:
                case 11129:
                    printForm = new WydrukPIT_11_29(printManager, SelectedRows);
                    break;
                case 10406:
                case 10408:
                case 10409:
                case 10410:
                case 10411:
                case 10412:
                case 10413:
                    printForm = new WydrukPIT_4R_13(printManager, SelectedRows);
                    break;
                case 12115:
                case 12116:
                case 12117:
                case 12118:
                    printForm = new WydrukIFT_1(printManager, SelectedRows);
                    break;
            }
            // For any code not listed, printForm stays null and nothing is printed.
            printForm?.CreatePrint();
        }
    }
}
