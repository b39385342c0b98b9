/*
 * Authorization editor variant with two buttons: one saves the data to sign to a file, and the
 * other loads the signed data back.
 */
namespace TalroVia.KSeF
{
    public class EditorKSeFAutoryzacjaProfilZaufany : EditorKSeFAutoryzacja
    {
        public override void Create()
        {
            AddSection("Dane autoryzacyjne");
            AddDataField("Pobierz dane do podpisu", "DANE_DO_PODPISU", Galnevex.Library.EditorFieldType.FileToSaveButton, true, 0, "", DaneDoPodpisu);
            AddDataField("Wczytaj podpisane dane", "DANE_PODPISANE", Galnevex.Library.EditorFieldType.FileToOpenButton);
            ButtonText = "&Zapisz";
        }
    }
}
