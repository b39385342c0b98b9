namespace TalroVia.Faktura
{
    /// <summary>
    /// Stan jednej kartoteki na dzień, wyliczony przez MagazynNaDzien. Ceny są w złotych za
    /// jednostkę miary.
    /// </summary>
    public class Kartoteka
    {
        public long Id { get; set; }

        public decimal Ilosc { get; set; }

        /// <summary>
        /// Średnia ważona cena wszystkich dostaw.
        /// </summary>
        public decimal SredniaNetto { get; set; }

        public decimal SredniaBrutto { get; set; }

        /// <summary>
        /// Średnia cena dostaw, z których pochodzi bieżący stan (od najnowszej wstecz).
        /// </summary>
        public decimal SredniaDostawNetto { get; set; }

        public decimal SredniaDostawBrutto { get; set; }

        /// <summary>
        /// Cena ostatniej dostawy.
        /// </summary>
        public decimal OstatniaNetto { get; set; }

        public decimal OstatniaBrutto { get; set; }

        /// <summary>
        /// Czy do dnia wyliczenia była choć jedna dostawa.
        /// </summary>
        public bool BylPrzychod { get; set; }
    }
}
