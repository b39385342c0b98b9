/*
 * Builds a single "Realizuj" option under "Korekty" from Dokument.ZwrocKorekte, applied to the
 * ID_DOKUMENT of the NAGLOWEK row that IdLink selects.
 */
using Galnevex.Library;

namespace TalroVia.Faktura {

public class EditorDokumentKoryguj : EditorDokument {

  public override void CreateChoice() {

    long id_dokument = Utils.ToLong(DataBase.SimpleSelect("ID_DOKUMENT", "NAGLOWEK", "ID_NAGLOWEK = " + IdLink, "", "")); 

    SetChoice("Realizuj", "ID_DOKUMENT", "dokumenty.png");

    AddChoiceSection("Korekty");
    AddChoiceOption(Dokument.ZwrocKorekte(id_dokument));
  }
}
}
