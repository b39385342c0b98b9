using Galnevex.Library;
using System.Data;
using System.Drawing;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Klasa drukuje zbiorczą ewidencję środków trwałych
    /// </summary>
    public class WydrukSrodkiTrwaleZbiorczy : PrintModule
    {
        private int rok;
        /// <summary>
        /// Konstruktor klasy WydrukSrodkiTrwaleZbiorczy
        /// </summary>
        /// <param name="printManager">Obiekt PrintManager drukowania Ewidencji Środków Trwałych</param>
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
            this.PrintManager.Title = "Zbiorcza ewidencja środków trwałych za " + rok + " rok";

            // tworzenie tabeli naglowkow
            PrintTable tabela_naglowek_1 = PrintFunctions.Table();
            tabela_naglowek_1.NewRow();
            tabela_naglowek_1.Add(PrintFunctions.Text("\nLp.", 5, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nOkreślenie środka trwałego", 35, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("\nData przyjęcia", 12, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("Wartość\npoczątkowa [zł]", 16, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("Kwota odpisu\nza rok [zł]", 16, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Add(PrintFunctions.Text("Wartość\numorzenia [zł]", 16, 0.5f, StringAlignment.Center, true, FontStyle.Bold, 8), PrintFunctions.Fill);
            tabela_naglowek_1.Close();

            // tworzenie tabeli danych; kwoty pod nazwami ich kolumn, z sumami w stopce
            string[] kolumny = { "NOWA_WARTOSC_POCZATKOWA", "ZA_ROK", "WARTOSC_UMORZENIA_DO_DNIA" };
            PrintTable tabela_dane = PrintFunctions.Table();

            // wypelnianie tabeli danych: środki przyjęte do końca roku, w kolejności LP, z kwotami,
            // które przeglądarka policzyła i zapisała
            foreach (DataRow srodekTrwaly in DataBase.Select("*", "SRODKI_TRWALE", "", "DATA_PRZYJECIA, ID_SRODKI_TRWALE", "", 0, 0).Rows)
            {
                if (Utils.ToDate(srodekTrwaly["DATA_PRZYJECIA"]).Year > rok)
                    continue;

                tabela_dane.NewRow();
                tabela_dane.Add(PrintFunctions.Text(srodekTrwaly["LP"] + ".", 5, 0.5f, StringAlignment.Far, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(srodekTrwaly["NAZWA"].ToString(), 35, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                tabela_dane.Add(PrintFunctions.Text(Utils.ToDateString(srodekTrwaly["DATA_PRZYJECIA"]), 12, 0.5f, StringAlignment.Near, true, FontStyle.Regular, 8));
                foreach (string kolumna in kolumny)
                    tabela_dane.Add(PrintFunctions.Sum(kolumna, srodekTrwaly[kolumna], 16));
            }
            tabela_dane.Close();

            // ramki podsumowania
            PrintTable ramka_lewa = PrintFunctions.Cross();
            ramka_lewa.NewRow();
            // Width 52 matches Lp., name and date (5+35+12), so the sums line up with their
            // columns.
            ramka_lewa.Add(PrintFunctions.Text("Razem:", 52, 0.5f, StringAlignment.Far, true, FontStyle.Bold, 8));
            ramka_lewa.Close();
            PrintTable ramka_prawa = PrintFunctions.Table();
            ramka_prawa.NewRow();
            // The total so far: on the last page it is the sum of all the assets printed.
            foreach (string kolumna in kolumny)
                ramka_prawa.Add(PrintFunctions.TotalSum(kolumna, 16));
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
