using Galnevex.Library;

namespace Galnevex.WinForms
{
    // SKELETON (helper E replaces the bodies)
    public class FormPrint : FormEditor
    {
        public FormPrint(PrintItem printItem) { }
    }

    public class FormReports : System.Windows.Forms.Form
    {
        public FormReports(Reports reports) { }
    }

    public static class FormSendMail
    {
        public static bool OpenSendMail(PrintItem printItem) { throw new System.NotImplementedException(); }
    }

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
