/*
 * Builds a printable receipt for one NAGLOWEK row and prepares the e-mail that goes with it. The
 * constructor loads the row and fills the recipient and message. CreateParameters offers the
 * receipt kind. CreatePrint reads that kind, lays out issuer, payer, amount and signature tables,
 * and hands them to the print manager. CreatePrint also stores the kind in a field that Replace
 * puts into the file name, so Replace relies on CreatePrint having run first.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using TalroVia;
using static Galnevex.Library.Settings;

namespace TalroVia.Rachunek
{
    public class WydrukDowodWplaty : PrintModule
    {
        /// <summary>
        /// Loaded once in the constructor by Id; Replace and CreatePrint read all their header data
        /// from its columns.
        /// </summary>
        private DataRow naglowek;
        /// <summary>
        /// Assigned only in CreatePrint, so it is null until that method runs.
        /// </summary>
        private string rodzajDokumentu;
        public WydrukDowodWplaty(PrintManager printManager, Collection<DataRow> dataRows)
            : base(printManager, dataRows)
        {
            naglowek = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + Id, "", "");

            Recipient = naglowek["ADRESAT_EMAIL"].ToString();
            // The template is filled from the header row, then its %DOKUMENT_NAZWA% placeholder
            // gets the Wydruk/Nazwa setting, with "" as the fallback.
            Message = DefaultMails.GetContent(300, naglowek);
            Message = Message.Replace("%DOKUMENT_NAZWA%", ReadString("Wydruk", "Nazwa", ""));
        }
        protected override void CreateParameters()
        {
            SaveParameters = true;
            // CreatePrint reads this choice back twice under the same section and key,
            // nameof(WydrukDowodWplaty) and "Rodzaj", so renaming either here breaks that lookup.
            AddParameter("Rodzaj potwierdzenia", nameof(WydrukDowodWplaty), "Rodzaj", new DowodWplatyRodzaj(), null, true);
        }
        protected override void Replace(out string fileName)
        {
            // Example: with rodzajDokumentu "Dowód wpłaty KP", ROZLICZENIE_NUMER "5" and the
            // pattern "%RODZAJ_DOKUMENTU% nr %NUMER%", the name becomes "Dowód wpłaty KP nr 5".
            fileName = PrintManager.FileNamePattern.Replace("%RODZAJ_DOKUMENTU%", rodzajDokumentu);

            fileName = fileName.Replace("%NUMER%", naglowek["ROZLICZENIE_NUMER"].ToString());
        }
        protected override void LoadData()
        {
            FileNamePattern = "%RODZAJ_DOKUMENTU% nr %NUMER%";
        }

        public override void CreatePrint()
        {
            // Column that holds the amount: WARTOSC, or WARTOSC_WALUTA when Dokument.Walutowy is
            // true for the header's ID_DOKUMENT. Both the figures and the amount in words use this
            // choice.
            string Wartosc = "WARTOSC";
            if (Dokument.Walutowy(naglowek["ID_DOKUMENT"]))
                Wartosc += "_WALUTA";

            String rodzajDowodu = "Dowód wpłaty";
            // Rodzaj 0 appends " KP" and 1 appends " BP". Any other value leaves the plain "Dowód
            // wpłaty".
            if (GetParameter(nameof(WydrukDowodWplaty), "Rodzaj").AsInt == 0)
                rodzajDowodu += " KP";
            else if (GetParameter(nameof(WydrukDowodWplaty), "Rodzaj").AsInt == 1)
                rodzajDowodu += " BP";
            // Stored for Replace, which builds the file name after the print: the receipt type,
            // followed there by " nr " and the number, but not the fallback title.
            rodzajDokumentu = rodzajDowodu;
            
            // The number is added only when ROZLICZENIE_NUMER is not empty, so the header cell
            // below shows, for example, "Dowód wpłaty KP nr 5".
            if (naglowek["ROZLICZENIE_NUMER"].ToString() != "")
                rodzajDowodu += " nr " + naglowek["ROZLICZENIE_NUMER"].ToString();

            Title = rodzajDowodu;

            // Without a ROZLICZENIE_NUMER the title names the source document instead, as "Dowód
            // wpłaty KP do <Nazwa> nr <NUMER>". The printed header cell then carries no number.
            if (naglowek["ROZLICZENIE_NUMER"].ToString() == "")
                Title += " do " + ReadString("Wydruk", "Nazwa", "") + " nr " + naglowek["NUMER"].ToString();

            // Issuer block. Its data comes from the DaneFirmy settings, not from the header row.
            PrintTable tableWystawca = PrintFunctions.Table();
            tableWystawca.NewRow();
            tableWystawca.Add(PrintFunctions.Text("Wystawca", 30.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            tableWystawca.NewRow();
            tableWystawca.Add(PrintFunctions.Text(ReadString("DaneFirmy", "NazwaFirmy", "").Trim() + "\r\n" +
                                                  ReadString("DaneFirmy", "Adres", "") + "\r\n" +
                                                  ReadString("DaneFirmy", "Kod", "") + " " +
                                                  ReadString("DaneFirmy", "Miejscowosc", "") + "\r\n" +
                                                  "NIP: " + ReadString("DaneFirmy", "NIP", ""),
                                                  30.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            tableWystawca.Close();

            PrintTable tableOdKogo = PrintFunctions.Table();
            tableOdKogo.NewRow();
            tableOdKogo.Add(PrintFunctions.Text("Od kogo", 30.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            tableOdKogo.NewRow();
            tableOdKogo.Add(PrintFunctions.Text(naglowek["PLATNIK_NAZWA"].ToString().Trim() + "\r\n" +
                                                naglowek["PLATNIK_ADRES"].ToString() + "\r\n" +
                                                naglowek["PLATNIK_KOD"].ToString() + " " +
                                                naglowek["PLATNIK_MIEJSCOWOSC"].ToString() + "\r\n" +
                                                "NIP: " + naglowek["PLATNIK_NIP"].ToString(),
                                                30.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8), 0);
            tableOdKogo.Close();

            // Box with the receipt kind and issue date. The date is ROZLICZENIE_DATA when
            // ROZLICZONY is true, otherwise the current date, so with ROZLICZONY false each new
            // print shows the day it was made.
            PrintTable table = PrintFunctions.Cross();
            table.NewRow();
            table.Add(PrintFunctions.Text(rodzajDowodu, 40.0f, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 12));
            table.NewRow();
            if (Utils.ToBool(naglowek["ROZLICZONY"]))
                table.Add(PrintFunctions.Text("Data wystawienia: " + Utils.ToDateString(naglowek["ROZLICZENIE_DATA"]), 40.0f, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            else
                table.Add(PrintFunctions.Text("Data wystawienia: " + Utils.ToDateString(DateTime.Now), 40.0f, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
            table.Close();

            // The three blocks share one row, and their widths of 30, 30 and 40 add up to 100.
            PrintTable customer = PrintFunctions.Table();
            customer.NewRow();
            customer.Add(tableWystawca);
            customer.Add(tableOdKogo);
            customer.Add(table);
            customer.Close();

            // Two columns of 60 and 40. The second row gives the document name, number and date
            // with the amount, and the third row spells the amount in words beside it in bold.
            PrintTable dane = PrintFunctions.Table();
            dane.NewRow();
            dane.Add(PrintFunctions.Text("Za co", 60.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            dane.Add(PrintFunctions.Text("Wartość", 40.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            dane.NewRow();
            dane.Add(PrintFunctions.Text(ReadString("Wydruk", "Nazwa", "") + " nr " + naglowek["NUMER"].ToString() + "\r\nZ dnia " + Utils.ToDateString(naglowek["DATA_WYSTAWIENIA"]), 60.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8),
                                                    PrintCellBorders.Left | PrintCellBorders.Right | PrintCellBorders.Bottom);
            // The trailing line break gives the amount cell a second line, matching the two-line
            // description beside it.
            dane.Add(PrintFunctions.Text(Utils.ToCurrencyString(naglowek[Wartosc], 2) + " " + naglowek["WALUTA_SYMBOL"].ToString() + "\r\n ", 40.0f, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8),
                                                    PrintCellBorders.Left | PrintCellBorders.Right | PrintCellBorders.Bottom);
            dane.NewRow();
            dane.Add(PrintFunctions.Text("Słownie: " + Utils.ToAmountInWords(Utils.ToDecimal(naglowek[Wartosc]), naglowek["WALUTA_IDENTYFIKATOR"].ToString(), Dokument.Walutowy(naglowek["ID_DOKUMENT"])), 60.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular,8));
            dane.Add(PrintFunctions.Text(Utils.ToCurrencyString(naglowek[Wartosc], 2) + " " + naglowek["WALUTA_SYMBOL"].ToString(), 40.0f, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 9));
            dane.Close();

            // Signature row with boxes of 20, 20, 20 and 40, which also total 100. Each box gets
            // three blank lines of writing space below its label.
            PrintTable footer = PrintFunctions.Table();
            footer.NewRow();
            footer.Add(PrintFunctions.Text("Wystawił", 20.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            footer.Add(PrintFunctions.Text("Sprawdził", 20.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            footer.Add(PrintFunctions.Text("Zatwierdził", 20.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            footer.Add(PrintFunctions.Text("Kwotę powyższą otrzymałem(am)", 40.0f, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 9), PrintFunctions.Fill);
            footer.NewRow();
            footer.Add(PrintFunctions.Text("\r\n\r\n\r\n", 20.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            footer.Add(PrintFunctions.Text("\r\n\r\n\r\n", 20.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            footer.Add(PrintFunctions.Text("\r\n\r\n\r\n", 20.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            footer.Add(PrintFunctions.Text("\r\n\r\n\r\n", 40.0f, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            footer.Close();

            BeginDocument();
            PrintManager.Add(customer);
            PrintManager.Add(dane);
            PrintManager.Add(footer);
            EndDocument();
        }
    }
}
