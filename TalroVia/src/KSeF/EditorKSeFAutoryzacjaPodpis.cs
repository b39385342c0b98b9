/*
 * Authorization editor variant that asks the user to choose a certificate, preselecting the one
 * saved under KSeF/Certyfikat in settings.
 */
namespace TalroVia.KSeF
{
    public class EditorKSeFAutoryzacjaPodpis : EditorKSeFAutoryzacja
    {
        public override void Create()
        {
            AddSection("Lista certyfikatów");
            AddDataField("Certyfikat", "CERTYFIKAT", new ListaCertyfikatow(), true, Galnevex.Library.Settings.ReadString("KSeF", "Certyfikat"), false);
            ButtonText = "&Wybierz";
        }
    }
}
