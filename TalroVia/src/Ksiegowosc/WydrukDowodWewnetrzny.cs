/*
 * Prints one internal voucher. CreatePrint reads the DOWODWEWNETRZNY row for Id and the company
 * data from the DaneFirmy settings. It assembles the issuer block, title block, item table, total
 * and signature lines as separate print tables, then adds them to PrintManager in page order
 * between BeginDocument and EndDocument. The voucher prints as a single item numbered "1.", and
 * the value, total and amount in words all come from the stored WARTOSC rather than a new
 * calculation.
 */
using Galnevex.Library;
using System.Data;
using System.Collections.ObjectModel;
using System.Drawing;

namespace TalroVia.Ksiegowosc
{
    public class WydrukDowodWewnetrzny : PrintModule
    {
        public WydrukDowodWewnetrzny(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        protected override void LoadData()
        {
            FileNamePattern = "Dowód wewnętrzny nr %NUMER%";
        }

        public override void CreatePrint()
        {
            // The row is read by Id, so the printout shows stored values, including the WARTOSC
            // set by EditorDowodWewnetrzny.SaveData.
            DataRow dowodWewnetrzny = DataBase.TopSelect("*", "DOWODWEWNETRZNY", string.Format("ID_DOWODWEWNETRZNY = {0}", Id));

            PrintTable sprzedawca = PrintFunctions.Cross();
            sprzedawca.NewRow();
            sprzedawca.Add(PrintFunctions.Text("Wystawca noty:", 0, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            sprzedawca.NewRow();
            sprzedawca.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "NazwaFirmy"), 50));
            sprzedawca.NewRow();
            sprzedawca.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Adres")));
            sprzedawca.NewRow();
            sprzedawca.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc")));
            // The NIP row is added only when that setting is non-empty.
            if (Settings.ReadString("DaneFirmy", "NIP") != "")
            {
                sprzedawca.NewRow();
                sprzedawca.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP"), 50));
            }
            sprzedawca.Close();

            // Right-hand header block: voucher number in bold, a blank spacer row, then place of
            // issue (the company town) and the issue date.
            PrintTable nota = PrintFunctions.Cross();
            nota.NewRow();
            nota.Add(PrintFunctions.Text("Dowód wewnętrzny nr " + dowodWewnetrzny["NUMER"]?.ToString(), 50, 0.5f, StringAlignment.Far, false, FontStyle.Bold, 12));
            nota.NewRow();
            nota.Add(PrintFunctions.Text("", 0, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            nota.NewRow();
            nota.Add(PrintFunctions.DoubleText("Miejsce wystawienia", Settings.ReadString("DaneFirmy", "Miejscowosc"), 50, StringAlignment.Far));
            nota.NewRow();
            nota.Add(PrintFunctions.DoubleText("Data wystawienia", Utils.ToDateString(dowodWewnetrzny["DATA_WYSTAWIENIA"]), 50, StringAlignment.Far));
            nota.Close();

            // Widths in the header and the item row add up to 100 (5 + 55 + 4 × 10), matching the
            // 90 + 10 split of the total row so the total sits under the value column.
            PrintTable pozycje = PrintFunctions.Table();
            pozycje.NewRow();
            pozycje.Add(PrintFunctions.HeaderSmall("Lp", 5), PrintFunctions.Borders, PrintFunctions.Fill);
            // The description header follows RODZAJ, in the same way as the POZYCJA label in the
            // editor.
            if (Utils.ToInt(dowodWewnetrzny["RODZAJ"]) == RodzajDowoduWewnetrznego.PRZYCHODOWY)
                pozycje.Add(PrintFunctions.HeaderSmall("Nazwa towaru, opłaty lub tytuł i źródło przychodu", 55), PrintFunctions.Borders, PrintFunctions.Fill);
            else
                pozycje.Add(PrintFunctions.HeaderSmall("Nazwa towaru, opłaty lub tytuł i cel wydatku", 55), PrintFunctions.Borders, PrintFunctions.Fill);
            pozycje.Add(PrintFunctions.HeaderSmall("Ilość", 10), PrintFunctions.Borders, PrintFunctions.Fill);
            pozycje.Add(PrintFunctions.HeaderSmall("Jednostka miary", 10), PrintFunctions.Borders, PrintFunctions.Fill);
            pozycje.Add(PrintFunctions.HeaderSmall("Cena jednostkowa [zł]", 10), PrintFunctions.Borders, PrintFunctions.Fill);
            pozycje.Add(PrintFunctions.HeaderSmall("Wartość [zł]", 10), PrintFunctions.Borders, PrintFunctions.Fill);
            pozycje.NewRow();
            // Only one item row exists, so the value in it and the Razem total below are the same
            // WARTOSC.
            pozycje.Add(PrintFunctions.Text("1.", 5, 0.5f, StringAlignment.Far));
            pozycje.Add(PrintFunctions.Text(dowodWewnetrzny["POZYCJA"].ToString(), 55, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            pozycje.Add(PrintFunctions.Text(Utils.ToCurrencyString(dowodWewnetrzny["ILOSC"], 2), 10, 0.5f, StringAlignment.Far));
            pozycje.Add(PrintFunctions.Text(dowodWewnetrzny["JM"].ToString(), 10, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            pozycje.Add(PrintFunctions.Text(Utils.ToCurrencyString(dowodWewnetrzny["CENA"], 2), 10, 0.5f, StringAlignment.Far));
            pozycje.Add(PrintFunctions.Text(Utils.ToCurrencyString(dowodWewnetrzny["WARTOSC"], 2), 10, 0.5f, StringAlignment.Far));
            pozycje.Close();

            PrintTable razem = PrintFunctions.Table();
            razem.NewRow();
            // The "Razem:" cell has no borders, so only the amount cell is framed.
            razem.Add(PrintFunctions.Text("Razem:", 90, 0.5f, StringAlignment.Far), PrintCellBorders.None);
            razem.Add(PrintFunctions.Text(Utils.ToCurrencyString(dowodWewnetrzny["WARTOSC"], 2), 10, 0.5f, StringAlignment.Far));
            razem.Close();

            // Issuer and title blocks sit side by side in one row of a cross table.
            PrintTable tabela = PrintFunctions.Cross();
            tabela.NewRow();
            tabela.Add(sprzedawca);
            tabela.Add(nota);
            tabela.Close();
            PrintTable podpisy = PrintFunctions.Cross();
            podpisy.NewRow();
            // Two signature blanks, each half the page width, each with two line breaks between
            // its label and the line.
            podpisy.Add(PrintFunctions.Text("Sporządził:" + "\r\n\r\n" + "________________________________", 50, 0.5f, StringAlignment.Center, false));
            podpisy.Add(PrintFunctions.Text("Zatwierdził:" + "\r\n\r\n" + "________________________________", 50, 0.5f, StringAlignment.Center, false));
            podpisy.Close();

            // All tables are built first; content is added only between BeginDocument and
            // EndDocument, and the order of the Add calls is the order on the page.
            BeginDocument();
            PrintManager.Add(tabela);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(pozycje);
            PrintManager.Add(razem);
            // After two spacers the amount in words follows, generated from WARTOSC with currency
            // PLN.
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            // Zapis słowny
            PrintManager.Add(PrintFunctions.DoubleText("Kowta słownie: ", Utils.ToAmountInWords(Utils.ToDecimal(dowodWewnetrzny["WARTOSC"]), "PLN", true), 100));
            // The ledger entry number prints as a labelled blank with an empty value.
            PrintManager.Add(PrintFunctions.DoubleText("Numer pozycji w księdze: ", "", 100));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(podpisy);

            EndDocument();
        }

    }
}
