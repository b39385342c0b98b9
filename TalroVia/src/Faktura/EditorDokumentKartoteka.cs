/*
 * Document editors whose positions come from the selected rows of the owning view, read as
 * KARTOTEKA ids. Each subclass narrows the "Dodaj" choice to one group of document types by
 * RODZAJ. The base class offers the sales, purchase and warehouse groups together. Every group is
 * limited to ids in Dokument.DokumentyObslugiwane() with the Dokument.PoleDostepny() column TRUE,
 * ordered by PRIORYTET. Saving returns a question whenever any position has a zero price.
 */
using Galnevex.Library;
using System.Data;

namespace TalroVia.Faktura {
/// <summary>
/// Offers only RODZAJ 4 documents.
/// </summary>
public class EditorDokumentKartotekaZamowieniaOdOdbiorcow : EditorDokumentKartoteka {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Zamówienia od odbiorców", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

public class EditorDokumentKartotekaSprzedaz : EditorDokumentKartoteka {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");

    // With Faktura.JestFakturaVAT set, the sales group also includes RODZAJ 4; otherwise it holds
    // RODZAJ 1 only.
    if (Faktura.JestFakturaVAT)
      AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1, 4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
    else
      AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

public class EditorDokumentKartotekaZakup : EditorDokumentKartoteka {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Dokumenty zakupu", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 2 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

public class EditorDokumentKartotekaZamowieniaDoDostawcow : EditorDokumentKartoteka {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Zamówienia do dostawców", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 5 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

public class EditorDokumentKartotekaMagazyn : EditorDokumentKartoteka {

  public override void CreateChoice() {

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");
    AddChoiceSection("Dokumenty magazynowe", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 3 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }
}

/// <summary>
/// Subclasses override only CreateChoice, so the position-adding Create and the price check below
/// apply to all five of them.
/// </summary>
public class EditorDokumentKartoteka : EditorDokument {

  public override void CreateChoice() {  

    SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");

    AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1, 4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
    AddChoiceSection("Dokumenty zakupu"  , "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 2 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
    AddChoiceSection("Dokumenty magazynowe" , "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 3 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
  }


  public override void Create() {
    // With no selected rows, nothing is added and the VAT summary is not recomputed.
    base.Create();

    // dodaje pozycje z kartoteki

    if (OwnerView.SelectedCount == 0)
      return;

    // Left outer joins to JM and VAT keep items without a unit or rate in the result. The selected
    // ids are inlined into the IN clause.
    foreach (DataRow row in DataBase.Select("K.*, J.IDENTYFIKATOR AS JM, V.IDENTYFIKATOR AS VAT_IDENTYFIKATOR, V.STAWKA AS VAT_STAWKA", "((KARTOTEKA K LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM) LEFT OUTER JOIN VAT V ON V.ID_VAT = K.ID_VAT)", "K.ID_KARTOTEKA IN (" + OwnerView.SelectedRowsIds  +")", "", "", 0, 0).Rows) {            

      EditorPozycja editorPozycja = new EditorPozycja();

      // Naglowek and ID_NAGLOWEK are set before Insert and ID_KARTOTEKA after it. CENA is checked
      // only after that, so a price already present is kept and only a null one becomes 0.
      editorPozycja.Naglowek = this;
      editorPozycja["ID_NAGLOWEK"].Value = Id;
      editorPozycja.Insert();
      editorPozycja["ID_KARTOTEKA"].Value = row["ID_KARTOTEKA"];
      editorPozycja["ILOSC"].Value = 1;

      if (editorPozycja["CENA"].IsNull)
        editorPozycja["CENA"].Value = 0;

      editorPozycja.Commit();
    }

    // The VAT summary is recomputed once, after all positions are committed.
    ObliczZestawienieVAT(true);
  }

  public override bool ConditionalValidation(out string message) {
    
    foreach (DataRow row in BrowserPozycje.DataTable.Rows) {

      // The first zero CENA stops the loop and returns false with the question; the base check
      // runs only when every price is non-zero. For prices 10, 0, 5 it stops at the second row.
      // Positions added above with a null price (set to 0) trigger this.
      if (Utils.ToDecimal(row["CENA"]) == 0) {
        message = "Nie dla wszystkich pozycji dokumentu określono ceny. Czy na pewno zapisać dokument?";
        return false;
      }
    }

    return base.ConditionalValidation(out message);
  }
}
}
