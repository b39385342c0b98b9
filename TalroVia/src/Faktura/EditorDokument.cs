/*
 * Edits a document header row in the NAGLOWEK table. When opened with IdLink zero, CreateChoice
 * builds a chooser of document types grouped into sections. The sections depend on
 * sales-with-warehouse mode and the "TypyOsobno" setting. After a type is picked, AfterChoice
 * marks five header fields for saving when Dokument.DokumentProgram accepts the chosen id.
 */
using Galnevex.Library;
using TalroVia.Classes;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace TalroVia.Faktura
{
    public partial class EditorDokument : Editor
    {
        private BrowserPozycje browserPozycje;
        private BrowserZestawienieVAT browserZestawienieVAT;
        private BrowserZestawienieVAT browserZestawienieVATPLN;
        private DataRow dokument;
        private decimal kursKartoteka;
        private int idRealizowanyRodzaj;
        private KalkulatorCen kalkulatorCen;
        private string konto;
        private string bank;
        private string swift;
        /// <summary>
        /// Static, so every editor instance shares this one reference.
        /// </summary>
        private static BrowserWaluty browserWaluty;
        private bool blokadaKomunikatow;
        private bool bylRozliczony;

        public EditorDokument()
        {
            TableName = "NAGLOWEK";
            ImageFileName = "dokumenty.png";
            kalkulatorCen = new KalkulatorCen();
            // Assigning the static field here clears it for all instances each time any editor is
            // constructed.
            browserWaluty = null;
            InsertLinkExludedTables = "POZYCJA, SPLATA, ROZRACHUNKI";
            blokadaKomunikatow = false;
            bylRozliczony = false;
        }

        public override void CreateChoice()
        {
            // Choices are built only when IdLink is zero; any other value leaves the chooser
            // without entries from this method.
            if (IdLink == 0L)
            {
                // A "more documents" entry that opens BrowserUstawieniaDokumentow and returns an
                // ID_DOKUMENT.
                SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", typeof(BrowserUstawieniaDokumentow), "Więcej dokumentów");

                if (Faktura.JestSprzedazMagazyn)
                {
                    // With "TypyOsobno" on (default off), only sections matching the owning
                    // browser's type are added. If OwnerView is none of the five browsers, only
                    // the entry above remains.
                    if (Settings.ReadBool("Dokumenty", "TypyOsobno", false))
                    {
                        bool sprzedaz = OwnerView is BrowserDokumentySprzedazy;
                        bool zakup = OwnerView is BrowserDokumentyZakupu;
                        bool magazynowe = OwnerView is BrowserDokumentyMagazynowe;
                        bool zamowienieOdbiorca = OwnerView is BrowserDokumentyZamowieniaOdOdbiorcow;
                        bool zamowienieDostawca = OwnerView is BrowserDokumentyZamowieniaDoDostawcow;
                        if (sprzedaz)
                        {
                            // Every section filter restricts ids to DokumentyObslugiwane, requires
                            // the PoleDostepny column to be TRUE, and sorts by PRIORYTET. Here
                            // RODZAJ 1 alone is used, so order kinds (4) do not appear under
                            // sales.
                            AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                        }
                        if (zakup)
                        {
                            AddChoiceSection("Dokumenty zakupu", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 2 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                        }
                        if (magazynowe)
                        {
                            AddChoiceSection("Dokumenty magazynowe", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 3 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                        }
                        if (zamowienieOdbiorca)
                        {
                            AddChoiceSection("Zamówienia od odbiorców", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 4 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                        }
                        if (zamowienieDostawca)
                        {
                            AddChoiceSection("Zamówienia do dostawców", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 5 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                        }
                    }
                    else
                    {
                        // Combined mode folds order kinds into their parents: RODZAJ 1 and 4 go
                        // under sales, 2 and 5 under purchase. Ids listed by DokumentyRealizowane
                        // are excluded, so a RODZAJ 4 type is hidden if its id is in that list.
                        AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyRealizowane() + ") AND RODZAJ IN (1, 4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                        AddChoiceSection("Dokumenty zakupu", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyRealizowane() + ") AND RODZAJ IN (2, 5) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                        AddChoiceSection("Dokumenty magazynowe", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN(" + Dokument.DokumentyObslugiwane() + ") AND NOT ID_DOKUMENT IN (" + Dokument.DokumentyRealizowane() + ") AND RODZAJ = 3 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                    }
                }
                else
                {
                    // Without warehouse mode, there is no warehouse section, purchase covers only
                    // RODZAJ 2, and no DokumentyRealizowane exclusion is applied.
                    AddChoiceSection("Dokumenty sprzedaży", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ IN (1, 4) AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                    AddChoiceSection("Dokumenty zakupu", "ID_DOKUMENT, NAZWA", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ") AND RODZAJ = 2 AND " + Dokument.PoleDostepny() + " = TRUE", "PRIORYTET");
                }
            }
        }

        public override void AfterChoice()
        {
            // Choice.Id is the ID_DOKUMENT picked in the chooser built above.
            if (Dokument.DokumentProgram(Choice.Id))
            {
                // The five columns are passed as one comma-separated string.
                SetSaveFields("MIEJSCE_WYSTAWIENIA, PLATNOSC_IDENTYFIKATOR, ZAPLACONO, OSOBA_WYSTAWIAJACA, DNI_TERMIN");
            }
        }
    }
}
