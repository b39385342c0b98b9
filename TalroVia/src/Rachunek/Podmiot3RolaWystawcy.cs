namespace TalroVia.Rachunek
{
    /// <summary>
    /// Role innego wystawcy faktury (ustawienie Wystawca.Rola): tylko role wystawcy z
    /// Podmiot3Rola, pod tymi samymi kodami.
    /// </summary>
    public class Podmiot3RolaWystawcy : Podmiot3Rola
    {
        public Podmiot3RolaWystawcy()
            : base(WystawcaFaktury, JSTWystawca, CzlonekGrupyVATWystawca)
        {
        }
    }
}
