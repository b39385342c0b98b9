using Galnevex.Library;
using System.Data;
using System.Drawing;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Klasa drukuje szczegóły Ewidencji Przychodów wraz z sumami stron, przeniesieniami i sumami od początku roku
    /// </summary>
    public class WydrukSrodkiTrwaleSzczegoly : PrintModule
    {
        private DataTable dane;
        private int rok;
        private int miesiac;
        private int kwartal;
        private OkresKsiegowy okres;
        /// <summary>
        /// Konstruktor klasy WydrukSrodkiTrwaleSzczegoly
        /// </summary>
        /// <param name="printManager">Obiekt PrintManager drukowania Ewidencji Przychodów</param>
        /// <param name="dane">Obiekt DataTable z danymi do wydruku</param>
        /// <param name="rok">Rok obrotowy Liczby naturalnej</param>
        /// <param name="miesiac">Miesiąc w Liczby naturalnej</param>
        /// <param name="kwartal">Kwartał w Liczby naturalnej</param>
        /// <param name="okres">Okres obrotowy, według którego trwa dokonywanie zapisów w księgach rachunkowych <c>TalroVia.Ksiegowosc.OkresKsiegowy</c></param>
        public WydrukSrodkiTrwaleSzczegoly(PrintManager printManager, DataTable dane, int rok, int miesiac, int kwartal, OkresKsiegowy okres)
            : base(printManager, null)
        {
            this.dane = dane;
            this.rok = rok;
            this.miesiac = miesiac;
            this.kwartal = kwartal;
            this.okres = okres;
        }
        /// <summary>
        /// Metoda przygotowuje zawartość dokumentu WydrukSrodkiTrwaleSzczegoly
        /// </summary>
        /// <remarks>Przygotowuje zawartość dokumentu, którego tytułem/nazwą jest Ewidencja Przychodów i produkuje go wykorzystująć obiekt <c>Galnevex.Library.PrintManager</c></remarks>
        public override void CreatePrint()
        {
            // ustawienie PrintManager
            this.PrintManager.Landscape = true;

            // główne zmienne
            if (okres == OkresKsiegowy.Miesieczny) this.PrintManager.Title = "Ewidencja przychodów za " + Utils.ToMonthString(miesiac) + " " + rok;
            else this.PrintManager.Title = "Ewidencja przychodów za " + Utils.ToQuarterString(kwartal) + " " + rok;

            // tworzenie tabelki stawek
            PrintTable stawki = PrintFunctions.Table();
            stawki.NewRow();
            // The seven rate headers run from 17% down to 3% and must stay in the same order as
            // the STAWKA data columns and footer sums below. Their widths of 7 add up to the 49 of
            // the heading above them.
            stawki.Add(PrintFunctions.Text("17%", 7, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("15%", 7, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("12,5%", 7, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("10%", 7, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("8,5%", 7, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("5,5%", 7, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("3%", 7, 1, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Close();

            // tworzenie tabelki naglowku 2
            PrintTable tabela_naglowek_2 = PrintFunctions.Table();
            tabela_naglowek_2.NewRow();
            // Width 49 equals the seven rate columns of 7 each, so this heading spans exactly the
            // rate cells of the stawki row.
            tabela_naglowek_2.Add(PrintFunctions.Text("\nPrzychody opodatkowane ryczałtem od przychodów\newidencjonowanych według stawki\n", 49, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_2.NewRow();
            tabela_naglowek_2.Add(stawki);
            tabela_naglowek_2.Close();

            // tworzenie tabeli naglowkow
            PrintTable tabela_naglowek_1 = PrintFunctions.Table();
            tabela_naglowek_1.NewRow();
            tabela_naglowek_1.Add(PrintFunctions.Text("\n\nLp.", 3, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\n\nData\nwpisu", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nData\nuzyskania\nprzychodu", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("Numer\ndowodu na\npodstawie\nktórego\ndokonano\nwpisu", 10, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            // The nested rate header sits between the document number column and the total column,
            // matching columns 5 to 11 of the numbered row.
            tabela_naglowek_1.Add(tabela_naglowek_2);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nOgółem\nprzychody\n(5+6+7+8+9\n+10+11)", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\n\nUwagi (*)", 14, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Close();

            // tworzenie tabelki liczb
            PrintTable tabela_naglowek_3 = PrintFunctions.Table();
            tabela_naglowek_3.NewRow();
            tabela_naglowek_3.Add(PrintFunctions.Text("-1-", 3, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-2-", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-3-", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-4-", 10, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-5-", 7, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-6-", 7, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-7-", 7, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-8-", 7, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-9-", 7, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-10-", 7, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-11-", 7, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-12-", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-13-", 14, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Close();

            // tworzenie tabelki danych
            PrintTable tabela_dane = PrintFunctions.Table();

            // wypełnienie tabeli danymi z bazy danych
            foreach (DataRow row in dane.Rows)
            {
                tabela_dane.NewRow();
                // Each data row follows the header column order: Lp., entry date, income date,
                // document number, seven rate columns, the total, then remarks. Widths match the
                // numbered header row (3, 8, 8, 10, 7×7, 8, 14), so changing one means changing
                // both.
                tabela_dane.Add(PrintFunctions.Text(row["LP"] + ".", 3, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(row["DATA_WPISU"].ToString(), 8, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(row["DATA_PRZYCHODU"].ToString(), 8, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(row["NUMER"].ToString(), 10, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                // Sum registers the value under the key "STAWKA170", and the footer's PageSum,
                // LastTotalSum and TotalSum look the amount up by that same key. Renaming a key on
                // one side alone leaves that footer cell without its value.
                tabela_dane.Add(PrintFunctions.Sum("STAWKA170", row["STAWKA170"], 7));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA150", row["STAWKA150"], 7));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA125", row["STAWKA125"], 7));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA100", row["STAWKA100"], 7));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA85", row["STAWKA85"], 7));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA55", row["STAWKA55"], 7));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA30", row["STAWKA30"], 7));
                // RAZEM is printed as stored in the row and is not recomputed here from the seven
                // rate columns, so the "5+6+7+8+9+10+11" header holds only if the data already
                // agrees.
                tabela_dane.Add(PrintFunctions.Sum("RAZEM", row["RAZEM"], 8));
                tabela_dane.Add(PrintFunctions.Text(row["UWAGI"].ToString(), 14, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            tabela_dane.Close();

            // ramki podsumowania
            PrintTable ramka_lewa = PrintFunctions.Cross();
            ramka_lewa.NewRow();
            // Width 29 equals Lp. + two dates + document number (3+8+8+10), so the labels line up
            // with the rate sums to their right.
            ramka_lewa.Add(PrintFunctions.Text("Suma strony:", 29, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.NewRow();
            ramka_lewa.Add(PrintFunctions.Text("Przeniesienie z poprzedniej strony:", 29, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.NewRow();
            ramka_lewa.Add(PrintFunctions.Text("Razem od początku roku:", 29, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.Close();
            PrintTable ramka_prawa = PrintFunctions.Table();
            ramka_prawa.NewRow();
            // Row order here must match the label order in ramka_lewa: page sum, then carried over
            // from the previous page, then year-to-date total.
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA170", 7));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA150", 7));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA125", 7));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA100", 7));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA85", 7));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA55", 7));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA30", 7));
            ramka_prawa.Add(PrintFunctions.PageSum("RAZEM", 8));
            ramka_prawa.NewRow();
            // LastTotalSum shows the running total carried over from earlier pages, so on the
            // first page this row carries over nothing from within this print.
            ramka_prawa.Add(PrintFunctions.LastTotalSum("STAWKA170", 7));
            ramka_prawa.Add(PrintFunctions.LastTotalSum("STAWKA150", 7));
            ramka_prawa.Add(PrintFunctions.LastTotalSum("STAWKA125", 7));
            ramka_prawa.Add(PrintFunctions.LastTotalSum("STAWKA100", 7));
            ramka_prawa.Add(PrintFunctions.LastTotalSum("STAWKA85", 7));
            ramka_prawa.Add(PrintFunctions.LastTotalSum("STAWKA55", 7));
            ramka_prawa.Add(PrintFunctions.LastTotalSum("STAWKA30", 7));
            ramka_prawa.Add(PrintFunctions.LastTotalSum("RAZEM", 8));
            ramka_prawa.NewRow();
            ramka_prawa.Add(PrintFunctions.TotalSum("STAWKA170", 7));
            ramka_prawa.Add(PrintFunctions.TotalSum("STAWKA150", 7));
            ramka_prawa.Add(PrintFunctions.TotalSum("STAWKA125", 7));
            ramka_prawa.Add(PrintFunctions.TotalSum("STAWKA100", 7));
            ramka_prawa.Add(PrintFunctions.TotalSum("STAWKA85", 7));
            ramka_prawa.Add(PrintFunctions.TotalSum("STAWKA55", 7));
            ramka_prawa.Add(PrintFunctions.TotalSum("STAWKA30", 7));
            ramka_prawa.Add(PrintFunctions.TotalSum("RAZEM", 8));
            ramka_prawa.Close();
            // The summary frame goes in as a footer, so the three total rows are repeated on every
            // page rather than printed once at the end.
            PrintTable ramka_zewnetrzna = PrintFunctions.Cross();
            ramka_zewnetrzna.NewRow();
            ramka_zewnetrzna.Add(ramka_lewa);
            ramka_zewnetrzna.Add(ramka_prawa);
            ramka_zewnetrzna.Close();

            // dodanie tabel do dokumentu naglowek
            this.PrintManager.AddHeader(PrintFunctions.HeaderLarge(this.PrintManager.Title, 100));
            // Missing company settings fall back to empty text, so the line can print as just ", "
            // and spaces.
            this.PrintManager.AddHeader(PrintFunctions.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + " " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
            this.PrintManager.AddHeader(PrintFunctions.Space());
            // The header tables are added in order: title, company line, space, column captions,
            // then column numbers, and they repeat on each page.
            this.PrintManager.AddHeader(tabela_naglowek_1);
            this.PrintManager.AddHeader(tabela_naglowek_3);

            // dodanie tabel do dokumentu srodek
            this.PrintManager.Add(tabela_dane);

            // dodanie tabel do dokumentu stopka
            this.PrintManager.AddFooter(ramka_zewnetrzna);
        }
    }
}
