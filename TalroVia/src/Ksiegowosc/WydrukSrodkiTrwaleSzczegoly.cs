using Galnevex.Library;
using System.Data;
using System.Drawing;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Klasa drukuje szczegóły Ewidencji Środków Trwałych wraz z sumami stron i przeniesieniami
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
        /// <param name="printManager">Obiekt PrintManager drukowania Ewidencji Środków Trwałych</param>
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
        /// <remarks>Przygotowuje zawartość dokumentu, którego tytułem/nazwą jest Ewidencja Środków Trwałych i produkuje go wykorzystująć obiekt <c>Galnevex.Library.PrintManager</c></remarks>
        public override void CreatePrint()
        {
            // ustawienie PrintManager
            this.PrintManager.Landscape = true;

            // główne zmienne
            if (okres == OkresKsiegowy.Miesieczny) this.PrintManager.Title = "Ewidencja środków trwałych za " + Utils.ToMonthString(miesiac) + " " + rok;
            else this.PrintManager.Title = "Ewidencja środków trwałych za " + Utils.ToQuarterString(kwartal) + " " + rok;

            // tworzenie tabeli naglowkow
            PrintTable tabela_naglowek_1 = PrintFunctions.Table();
            tabela_naglowek_1.NewRow();
            tabela_naglowek_1.Add(PrintFunctions.Text("\n\nLp.", 4, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nOkreślenie środka trwałego lub wartości\nniematerialnej i prawnej", 34, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nData\nnabycia", 10, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nStawka\n[%]", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nWartość\npoczątkowa [zł]", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nWartość\numorzenia [zł]", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nKwota odpisu\nza rok [zł]", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nKwota odpisu\nza miesiąc [zł]", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Close();

            // tworzenie tabelki liczb
            PrintTable tabela_naglowek_3 = PrintFunctions.Table();
            tabela_naglowek_3.NewRow();
            tabela_naglowek_3.Add(PrintFunctions.Text("-1-", 4, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-2-", 34, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-3-", 10, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-4-", 8, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-5-", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-6-", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-7-", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Add(PrintFunctions.Text("-8-", 11, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_3.Close();

            // tworzenie tabelki danych; kwoty pod nazwami ich kolumn, z sumami w stopce
            string[] kolumny = { "NOWA_WARTOSC_POCZATKOWA", "WARTOSC_UMORZENIA_DO_DNIA", "ZA_ROK", "ZA_MIESIAC" };
            PrintTable tabela_dane = PrintFunctions.Table();

            // wypełnienie tabeli danymi z bazy danych
            foreach (DataRow row in dane.Rows)
            {
                tabela_dane.NewRow();
                // Each data row follows the header column order, the columns the list shows by
                // default. Widths match the numbered header row (4, 34, 10, 8, 4×11), so changing
                // one means changing both.
                tabela_dane.Add(PrintFunctions.Text(row["LP"] + ".", 4, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(row["NAZWA"].ToString(), 34, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(Utils.ToDateString(row["DATA_NABYCIA"]), 10, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(Utils.ToCurrencyString(row["STAWKA"]), 8, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                // Sum registers the value under its column's name, and the footer's PageSum,
                // LastTotalSum and TotalSum look the amount up by that same key (kolumny).
                foreach (string kolumna in kolumny)
                    tabela_dane.Add(PrintFunctions.Sum(kolumna, row[kolumna], 11));
            }
            tabela_dane.Close();

            // ramki podsumowania
            PrintTable ramka_lewa = PrintFunctions.Cross();
            ramka_lewa.NewRow();
            // Width 56 equals Lp., name, date and rate (4+34+10+8), so the labels line up with
            // the sums to their right.
            ramka_lewa.Add(PrintFunctions.Text("Suma strony:", 56, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.NewRow();
            ramka_lewa.Add(PrintFunctions.Text("Przeniesienie z poprzedniej strony:", 56, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.NewRow();
            ramka_lewa.Add(PrintFunctions.Text("Razem:", 56, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.Close();
            PrintTable ramka_prawa = PrintFunctions.Table();
            ramka_prawa.NewRow();
            // Row order here must match the label order in ramka_lewa: page sum, then carried over
            // from the previous page, then the total so far.
            foreach (string kolumna in kolumny)
                ramka_prawa.Add(PrintFunctions.PageSum(kolumna, 11));
            ramka_prawa.NewRow();
            // LastTotalSum shows the running total carried over from earlier pages, so on the
            // first page this row carries over nothing from within this print.
            foreach (string kolumna in kolumny)
                ramka_prawa.Add(PrintFunctions.LastTotalSum(kolumna, 11));
            ramka_prawa.NewRow();
            foreach (string kolumna in kolumny)
                ramka_prawa.Add(PrintFunctions.TotalSum(kolumna, 11));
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
