/*
 * Document editors whose new documents take ID_KONTRAHENT from the owning view's current id. Each
 * subclass narrows the "Dodaj" choice to one RODZAJ group. The base class offers the sales,
 * purchase and warehouse groups together. Every group is filtered by
 * Dokument.DokumentyObslugiwane() and by the Dokument.PoleDostepny() column being TRUE, and
 * ordered by PRIORYTET.
 */
using Galnevex.Library;

namespace TalroVia.Faktura {

/// <summary>
/// Offers only RODZAJ 4 documents.
/// </summary>
public class EditorDokumentKontrahentZamowieniaOdOdbiorcow : EditorDokumentKontrahent {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Zamówienia od odbiorców", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

public class EditorDokumentKontrahentSprzedaz : EditorDokumentKontrahent {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");

    // With Faktura.JestFakturaVAT set, RODZAJ 4 joins the sales group; otherwise only RODZAJ 1 is
    // offered.
    if (Faktura.JestFakturaVAT)
      AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1, 4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
    else
      AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

/// <summary>
/// Offers only RODZAJ 2 documents.
/// </summary>
public class EditorDokumentKontrahentZakup : EditorDokumentKontrahent {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Dokumenty zakupu", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 2 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

/// <summary>
/// Offers only RODZAJ 5 documents.
/// </summary>
public class EditorDokumentKontrahentZamowieniaDoDostawcow : EditorDokumentKontrahent {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Zamówienia do dostawców", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 5 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

/// <summary>
/// Offers only RODZAJ 3 documents.
/// </summary>
public class EditorDokumentKontrahentMagazyn : EditorDokumentKontrahent {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Dokumenty magazynowe", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 3 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

/// <summary>
/// Subclasses change only the choice list, so the SetDefault below applies to every one of them.
/// </summary>
public class EditorDokumentKontrahent : EditorDokument {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");

    AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1, 4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
    AddChoiceSection("Dokumenty zakupu"  , "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 2 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
    AddChoiceSection("Dokumenty magazynowe" , "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 3 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }


  protected override void SetDefault() {
    // base.SetDefault runs first, then the owner view's Id becomes ID_KONTRAHENT.
    base.SetDefault();

    this["ID_KONTRAHENT"].Value = OwnerView.Id;

    // ValueChanged is called explicitly with the ID_KONTRAHENT field right after the assignment,
    // so the change handling for that field also runs for this default value.
    ValueChanged(this["ID_KONTRAHENT"]);
  }
}
}
