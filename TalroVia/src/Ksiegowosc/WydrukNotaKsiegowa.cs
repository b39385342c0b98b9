/*
 * Prints an accounting note for the NOTAKSIEGOWA row with the module's Id, with the issuer taken
 * from company settings. LoadData only sets the file name pattern. CreatePrint first builds and
 * closes every table: issuer, note header, one-item list, total and signature footer. It then
 * opens the document and adds the tables in page order with spacing, the amount in words and an
 * empty ledger-number line, and ends the document. The issuer and header tables are nested side by
 * side in one cross table.
 */
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Moduł wydruku noty księgowej
    /// </summary>
    public class WydrukNotaKsiegowa : PrintModule
    {
        /// <summary>
        /// Moduł wydruku noty księgowej
        /// </summary>
        /// <param name="printManager"></param>
        /// <param name="dataRows"></param>
        public WydrukNotaKsiegowa(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Ładuje dane dokumentu
        /// </summary>
        protected override void LoadData()
        {
            //ustawiamy prefix nazwy
            FileNamePattern = "Nota księgowa nr %NUMER%";
        }

        /// <summary>
        /// Utwórz dokument
        /// </summary>
        public override void CreatePrint()
        {
            //pobieramy dane edytowanej noty księgowej
            DataRow notaKsiegowa = DataBase.TopSelect("*", "NOTAKSIEGOWA", $"ID_NOTAKSIEGOWA = {Id}");
            //tworzymy tabelę dokumentu
            PrintTable printNota = PrintFunctions.Cross();
            //wystawca
            //rekord 1
            printNota.NewRow();
            // The issuer block is a stack of rows: label, company name, address, and postcode with
            // town.
            printNota.Add(PrintFunctions.Text("Wystawca noty:", 0, 0, StringAlignment.Near, true));
            printNota.NewRow();
            printNota.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "NazwaFirmy", ""), 50));
            //rekord 2
            printNota.NewRow();
            printNota.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Adres", "")));
            //rekord 3
            printNota.NewRow();
            printNota.Add(PrintFunctions.BoldText(Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", "")));
            //rekord 4
            if (Settings.ReadString("DaneFirmy", "NIP", "") != "")
            {
                // The NIP row is added only when the setting is not empty, so the block has three
                // or four data rows under the label.
                printNota.NewRow();
                printNota.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 50, StringAlignment.Near, 8, false));
            }
            //zamykamy wystawce
            printNota.Close();

            //tworzymy tabelę z metryczką
            PrintTable metryka = PrintFunctions.Cross();
            //rekord 1
            metryka.NewRow();
            // The header block holds the note number, an empty spacer row, the place of issue and
            // the issue date.
            metryka.Add(PrintFunctions.Text("Nota księgowa nr " + notaKsiegowa["NUMER"]?.ToString(), 50, .5f, StringAlignment.Far, false, FontStyle.Bold, 12));
            //rekord2
            metryka.NewRow();
            metryka.Add(PrintFunctions.Text("", 0, .5f, StringAlignment.Near, true));
            //rekord 3
            metryka.NewRow();
            metryka.Add(PrintFunctions.DoubleText("Miejsce wystawienia", Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 50, StringAlignment.Far));
            //rekord 4
            metryka.NewRow();
            // The place of issue is the company town from settings, while the date comes from the
            // note row.
            metryka.Add(PrintFunctions.DoubleText("Data wystawienia", Utils.ToDateString(notaKsiegowa["DATA_WYSTAWIENIA"]), 50, StringAlignment.Far));
            //zamykamy metryczkę
            metryka.Close();

            //towary i opłaty
            //tworzymy nagłówek tabeli
            PrintTable naglowek = PrintFunctions.Table();
            naglowek.NewRow();
            naglowek.Add(PrintFunctions.HeaderSmall("Lp", 5), PrintFunctions.Borders, PrintFunctions.Fill);
            // A RODZAJ equal to RodzajNotyKsiegowej.Uznanie prints the income wording in the name
            // column, and any other value prints the expense wording.
            if (Utils.ToInt(notaKsiegowa["RODZAJ"]) == RodzajNotyKsiegowej.Uznanie)
            {
                //dla przychodu
                naglowek.Add(PrintFunctions.HeaderSmall("Nazwa towaru, opłaty lub tytuł i źródło przychodu", 55), PrintFunctions.Borders, PrintFunctions.Fill);
            }
            else
            {
                //dla wydatku
                naglowek.Add(PrintFunctions.HeaderSmall("Nazwa towaru, opłaty lub tytuł i cel wydatku", 55), PrintFunctions.Borders, PrintFunctions.Fill);

            }
            // The column widths are 5, 55 and four times 10, which add up to 100.
            naglowek.Add(PrintFunctions.HeaderSmall("Ilość", 10), PrintFunctions.Borders, PrintFunctions.Fill);
            naglowek.Add(PrintFunctions.HeaderSmall("Jednostka miary", 10), PrintFunctions.Borders, PrintFunctions.Fill);
            naglowek.Add(PrintFunctions.HeaderSmall("Cena jednostkowa [zł]", 10), PrintFunctions.Borders, PrintFunctions.Fill);
            naglowek.Add(PrintFunctions.HeaderSmall("Wartość [zł]", 10), PrintFunctions.Borders, PrintFunctions.Fill);

            //dane pierwszego wiersza
            naglowek.NewRow();
            // The note has a single item, so its number is fixed at "1." and its value row goes
            // into the header table itself.
            naglowek.Add(PrintFunctions.Text("1.", 5, .5f, StringAlignment.Far, true));
            naglowek.Add(PrintFunctions.Text(notaKsiegowa["POZYCJA"].ToString(), 55, .5f, StringAlignment.Near, true));
            // Quantity, price and value are formatted with two decimals, while name and unit are
            // printed with ToString.
            naglowek.Add(PrintFunctions.Text(Utils.ToCurrencyString(notaKsiegowa["ILOSC"], 2), 10, .5f, StringAlignment.Far, true));
            naglowek.Add(PrintFunctions.Text(notaKsiegowa["JM"].ToString(), 10, .5f, StringAlignment.Near, true));
            naglowek.Add(PrintFunctions.Text(Utils.ToCurrencyString(notaKsiegowa["CENA"], 2), 10, .5f, StringAlignment.Far, true));
            naglowek.Add(PrintFunctions.Text(Utils.ToCurrencyString(notaKsiegowa["WARTOSC"], 2), 10, .5f, StringAlignment.Far, true));

            //zamykamy nagłówek tabeli
            naglowek.Close();

            //suma
            //tworzymy nagłówek tabeli
            PrintTable suma = PrintFunctions.Table();
            //wiersz z wartościami
            suma.NewRow();
            // The label cell spans 90, the width of the first five columns, so the total lines up
            // under the value column. It repeats WARTOSC because there is only one item.
            suma.Add(PrintFunctions.Text("Razem:", 90, .5f, StringAlignment.Far, true), PrintCellBorders.None);
            suma.Add(PrintFunctions.Text(Utils.ToCurrencyString(notaKsiegowa["WARTOSC"], 2), 10, .5f, StringAlignment.Far, true));

            //zamykamy obszar sumy
            suma.Close();

            //wystawca i metryczka obok siebie
            PrintTable wystawcaMetryka = PrintFunctions.Cross();
            // Issuer and header tables become the two cells of one row, which places them side by
            // side.
            wystawcaMetryka.NewRow();
            wystawcaMetryka.Add(printNota);
            wystawcaMetryka.Add(metryka);
            wystawcaMetryka.Close();

            //stopka
            //tworzymy tabele
            PrintTable stopka = PrintFunctions.Cross();
            stopka.NewRow();
            // Two halves of width 50 give room for the signatures of whoever drew up and whoever
            // approved the note.
            stopka.Add(PrintFunctions.Text("Sporządził:\r\n\r\n________________________________", 50, .5f, StringAlignment.Center));
            stopka.Add(PrintFunctions.Text("Zatwierdził:\r\n\r\n________________________________", 50, .5f, StringAlignment.Center));
            stopka.Close();

            //rozpoczynamy dokument
            BeginDocument();

            //dodajemy do dokumentu wystawce i metryczkę
            PrintManager.Add(wystawcaMetryka);

            //wolna przestrzeń
            PrintManager.Add(PrintFunctions.Space());
            //wolna przestrzeń
            PrintManager.Add(PrintFunctions.Space());

            //dodajemy listę pozycji
            PrintManager.Add(naglowek);

            //dodajemy sumę
            PrintManager.Add(suma);

            //wolna przestrzeń
            PrintManager.Add(PrintFunctions.Space());
            //wolna przestrzeń
            PrintManager.Add(PrintFunctions.Space());

            //suma słownie
            PrintManager.Add(PrintFunctions.DoubleText("Kowta słownie: ", Utils.ToAmountInWords(Utils.ToDecimal(notaKsiegowa["WARTOSC"]), "PLN", true), 100));

            //miejsce na numer księgi
            PrintManager.Add(PrintFunctions.DoubleText("Numer pozycji w księdze: ", "", 100));

            //wolna przestrzeń
            PrintManager.Add(PrintFunctions.Space());
            //wolna przestrzeń
            PrintManager.Add(PrintFunctions.Space());

            //stopka dokumentu
            PrintManager.Add(stopka);

            //zamykamy wydruk
            EndDocument();
        }

    }
}
