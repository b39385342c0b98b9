/*
 * Overrides the document hook of BrowserKartoteki to add a way of creating documents from the
 * selected item. In the flag mode, this is one grouped option holding five editor types in three
 * separated groups. Otherwise it is a single option opening EditorDokumentKartoteka.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Przeglądarka kartotek towarów i usług, która umożliwia wystawienie dokumentu na podstawie towaru.
    /// </summary>
    public class BrowserKartotekiDokument : BrowserKartoteki
    {
        protected override void DodajPrzyciskDokumentu()
        {

            if (Faktura.JestSprzedazMagazyn)
            {
                // The entries are collected in a separate Options list and passed to AddOption as
                // one option, with no shortcut of its own.
                Options OptionsList = new Options();
                OptionsList.Add(typeof(EditorDokumentKartotekaZamowieniaOdOdbiorcow), OptionActions.FileNew, "Zamówienia od odbiorców", "dokumenty.png", "Zamówienia od odbiorców...");
                OptionsList.Add(typeof(EditorDokumentKartotekaSprzedaz), OptionActions.FileNew, "Dokumenty sprzedaży", "dokumenty.png", "Dokumenty sprzedaży...");
                OptionsList.AddSeparator();
                OptionsList.Add(typeof(EditorDokumentKartotekaZamowieniaDoDostawcow), OptionActions.FileNew, "Zamówienia do dostawców", "dokumenty.png", "Zamówienia do dostawców...");
                OptionsList.Add(typeof(EditorDokumentKartotekaZakup), OptionActions.FileNew, "Dokumenty zakupu", "dokumenty.png", "Dokumenty zakupu...");
                OptionsList.AddSeparator();
                OptionsList.Add(typeof(EditorDokumentKartotekaMagazyn), OptionActions.FileNew, "Dokumenty magazynowe", "dokumenty.png", "Dokumenty magazynowe...");

                AddOption(OptionsList, "Dokument", "dokumenty.png", "Utwórz dokument z towarem lub usługą...", "", "Kliknij, aby utworzyć dokument z zaznaczonym towarem lub usługą...");
            }
            else
            {
                // Ctrl+D is used only in this branch. In the flag mode the base constructor gives
                // Ctrl+D to the delivery history option.
                AddOption(typeof(EditorDokumentKartoteka), OptionActions.FileNew, "Dokument", "dokumenty.png", "Utwórz dokument z towarem lub usługą...", "D,Control", "Kliknij, aby utworzyć dokument z zaznaczonym towarem lub usługą...");
            }

        }
    }
}
