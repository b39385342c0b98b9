namespace Galnevex.WinForms
{
    /// <summary>
    /// Fiscal printer driver. A receipt is Otworz, Start with the number of lines, one Linia per
    /// line, FormaPlatnosci, Stop and Zamknij; a driver throws on any device error, so the caller
    /// marks the document printed only when all went through.
    /// </summary>
    public abstract class DrukarkaFiskalna
    {
        public abstract void Otworz();
        public abstract void Start(string numer, string nip, int liczbaLinii);
        public abstract void Linia(int lp, string nazwa, float ilosc, string jm, string ptu, decimal cena, decimal wartosc, decimal rabat, int precyzjaJM);
        public abstract void FormaPlatnosci(string forma, decimal kwota);
        public abstract void Stop(decimal suma, decimal wplata);
        public abstract void Zamknij();
    }
}
