/*
 * Builds the "Realizuj" choice from the sales, purchase and warehouse groups. Each group is
 * limited to the ids Dokument.DokumentyDoRealizacji returns for the ID_DOKUMENT of the NAGLOWEK
 * row given by IdLink.
 */
using Galnevex.Library;

namespace TalroVia.Faktura {

public class EditorDokumentRealizuj : EditorDokument {

  public override void CreateChoice() {

    long id_dokument = Utils.ToLong(DataBase.SimpleSelect("ID_DOKUMENT", "NAGLOWEK", "ID_NAGLOWEK = " + IdLink, "", "")); 

    SetChoice("Realizuj", "ID_DOKUMENT", "dokumenty.png");

    // Unlike the "Dodaj" editors, these groups apply no PoleDostepny filter; both id lists are
    // inlined into the SQL text.
    AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND ID_DOKUMENT IN (" + Dokument.DokumentyDoRealizacji(id_dokument) + ") AND RODZAJ IN (1, 4)", "PRIORYTET");
    AddChoiceSection("Dokumenty zakupu", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND ID_DOKUMENT IN (" + Dokument.DokumentyDoRealizacji(id_dokument) + ") AND RODZAJ = 2", "PRIORYTET");
    AddChoiceSection("Dokumenty magazynowe", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ")  AND ID_DOKUMENT IN (" + Dokument.DokumentyDoRealizacji(id_dokument) + ") AND RODZAJ = 3", "PRIORYTET");
  }
}
}
