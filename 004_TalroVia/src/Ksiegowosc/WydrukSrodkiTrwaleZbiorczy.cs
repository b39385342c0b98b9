using Galnevex.Library;
using System.Data;
using System.Drawing;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Klasa drukuje zbiorczą ewidencję przychodów ryczałtowych
    /// </summary>
    public class WydrukSrodkiTrwaleZbiorczy : PrintModule
    {
        private int rok;
        /// <summary>
        /// Konstruktor klasy WydrukSrodkiTrwaleZbiorczy
        /// </summary>
        /// <param name="printManager">Obiekt PrintManager drukowania Ewidencji Przychodów</param>
        /// <param name="rok">Rok obrotu liczby naturalnej</param>
        public WydrukSrodkiTrwaleZbiorczy(PrintManager printManager, int rok)
            : base(printManager, null)
        {
            this.rok = rok;
        }
        /// <summary>
        /// Tworzenie PrintManager<c>Galnevex.Library.PrintManager</c>
        /// </summary>
        public override void CreatePrint()
        {
            // glowne zmienne
            this.PrintManager.Title = "Zbiorcza ewidencja przychodów za " + rok + " rok";

            // tworzenie tabelki stawek
            PrintTable stawki = PrintFunctions.Table();
            stawki.NewRow();
            // Seven rate columns of 10 give the 70 width units of the summary layout. This does
            // not match the 49 given to the heading above them in this print.
            stawki.Add(PrintFunctions.Text("17%", 10, 0.75f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("15%", 10, 0.75f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("12,5%", 10, 0.75f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("10%", 10, 0.75f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("8,5%", 10, 0.75f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("5,5%", 10, 0.75f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Add(PrintFunctions.Text("3%", 10, 0.75f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            stawki.Close();

            // tworzenie tabelki naglowku 2
            PrintTable tabela_naglowek_2 = PrintFunctions.Table();
            tabela_naglowek_2.NewRow();
            tabela_naglowek_2.Add(PrintFunctions.Text("Przychody opodatkowane ryczałtem od przychodów\newidencjonowanych według stawki", 49, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_2.NewRow();
            tabela_naglowek_2.Add(stawki);
            tabela_naglowek_2.Close();

            // tworzenie tabeli naglowkow
            PrintTable tabela_naglowek_1 = PrintFunctions.Table();
            tabela_naglowek_1.NewRow();
            // The month column and the total column are 15 wide each, and the rate columns sit
            // between them as in the detailed register.
            tabela_naglowek_1.Add(PrintFunctions.Text("\nMiesiąc", 15, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(tabela_naglowek_2);
            tabela_naglowek_1.Add(PrintFunctions.Text("Ogółem\nprzychody\n(5+6+7+8+9\n+10+11)", 15, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Close();

            // tworzenie tabeli danych
            PrintTable tabela_dane = PrintFunctions.Table();

            // wypelnianie tabeli danych
            for (int i = 1; i <= 12; i++)
            {
                // pobieranie danych dla miesiaca
                DataRow dataRow_suma_stawki = DataBase.TopSelect(
                    "SUM(STAWKA200) AS _STAWKA200, " +
                    "SUM(STAWKA170) AS _STAWKA170, " +
                    "SUM(STAWKA150) AS _STAWKA150, " +
                    "SUM(STAWKA125) AS _STAWKA125, " +
                    "SUM(STAWKA100) AS _STAWKA100, " +
                    "SUM(STAWKA85) AS _STAWKA85, " +
                    "SUM(STAWKA55) AS _STAWKA55, " +
                    "SUM(STAWKA30) AS _STAWKA30, " +
                    "SUM(RAZEM) AS _RAZEM",
                    "RYCZALT", DataFunctions.And(
                    DataFunctions.WhereEquals("MONTH(DATA_PRZYCHODU)", i),
                    DataFunctions.WhereEquals("YEAR(DATA_PRZYCHODU)", rok)), "", "");

                tabela_dane.NewRow();
                // With no entries in a month, SQL SUM yields NULL, so the Sum cells receive DBNull
                // for that month.
                tabela_dane.Add(PrintFunctions.Text(Utils.ToMonthString(i), 15, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                // Keys match the rate names in the detailed print, but the values are read from
                // the underscore-prefixed aliases of the query.
                tabela_dane.Add(PrintFunctions.Sum("STAWKA170", dataRow_suma_stawki["_STAWKA170"], 10));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA150", dataRow_suma_stawki["_STAWKA150"], 10));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA125", dataRow_suma_stawki["_STAWKA125"], 10));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA100", dataRow_suma_stawki["_STAWKA100"], 10));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA85", dataRow_suma_stawki["_STAWKA85"], 10));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA55", dataRow_suma_stawki["_STAWKA55"], 10));
                tabela_dane.Add(PrintFunctions.Sum("STAWKA30", dataRow_suma_stawki["_STAWKA30"], 10));
                // The monthly RAZEM is the sum of the stored totals, not of the seven rate sums on
                // this row.
                tabela_dane.Add(PrintFunctions.Sum("RAZEM", dataRow_suma_stawki["_RAZEM"], 15));
            }
            tabela_dane.Close();

            // ramki podsumowania
            PrintTable ramka_lewa = PrintFunctions.Cross();
            ramka_lewa.NewRow();
            // Width 15 matches the Miesiąc column, so "Suma:" sits under the month names and the
            // sums line up with their columns.
            ramka_lewa.Add(PrintFunctions.Text("Suma:", 15, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.Close();
            PrintTable ramka_prawa = PrintFunctions.Table();
            ramka_prawa.NewRow();
            // Only page sums are used; twelve month rows are expected to fit on one page, so this
            // sum is the year total. If the table breaks across pages, each page shows just its
            // own months.
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA170", 10));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA150", 10));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA125", 10));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA100", 10));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA85", 10));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA55", 10));
            ramka_prawa.Add(PrintFunctions.PageSum("STAWKA30", 10));
            ramka_prawa.Add(PrintFunctions.PageSum("RAZEM", 15));
            ramka_prawa.Close();
            PrintTable ramka_zewnetrzna = PrintFunctions.Cross();
            ramka_zewnetrzna.NewRow();
            ramka_zewnetrzna.Add(ramka_lewa);
            ramka_zewnetrzna.Add(ramka_prawa);
            ramka_zewnetrzna.Close();

            // dodanie tabel do dokumentu naglowek
            this.PrintManager.AddHeader(PrintFunctions.HeaderLarge(this.PrintManager.Title, 100));
            this.PrintManager.AddHeader(PrintFunctions.HeaderSmall(Settings.ReadString("DaneFirmy", "NazwaFirmy", "") + ", " + Settings.ReadString("DaneFirmy", "Adres", "") + " " + Settings.ReadString("DaneFirmy", "Kod", "") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc", ""), 100));
            this.PrintManager.AddHeader(PrintFunctions.Space());
            this.PrintManager.AddHeader(tabela_naglowek_1);

            // dodanie tabel do dokumentu srodek
            this.PrintManager.Add(tabela_dane);

            // dodanie tabel do dokumentu stopka
            this.PrintManager.AddFooter(ramka_zewnetrzna);
        }
    }
}
