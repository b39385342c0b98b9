
/*
 * Two editor subclasses that differ only in the Sekcja value they set: "Offline" or "Uzytkownik".
 */
namespace TalroVia.KSeF {
    public class EditorLadowanieCertyfikatuOffline : EditorLadowanieCertyfikatu {
        public EditorLadowanieCertyfikatuOffline() {
            Sekcja = "Offline";
        }
    }

    public class EditorLadowanieCertyfikatuUzytkownika : EditorLadowanieCertyfikatu {
        public EditorLadowanieCertyfikatuUzytkownika() {
            Sekcja = "Uzytkownik";
        }
    }
}
