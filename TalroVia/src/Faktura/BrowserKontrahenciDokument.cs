/*
 * Adds a "Dokument" option (Ctrl+D) to the contractor browser that opens a document editor for the
 * selected contractor. It first runs the inherited browser setup, then adds a separator. When
 * warehouse sales are enabled it offers a submenu of five document editors; otherwise it offers a
 * single editor.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// <para>
    /// Okno śledzące "Kontrahenci" z opcją "Dokument".
    /// Za pomocą tego śledzącego można przejść do tworzenia nowego dokumentu ze wskazanym kontrahentem.
    /// </para>
    /// </summary>
    public class BrowserKontrahenciDokument : BrowserKontrahenci
    {
        protected override void Create()
        {
            // Runs first, so the separator and the "Dokument" option are added after everything
            // the base browser sets up.
            base.Create();

            AddOptionSeparator();

            if (Faktura.JestSprzedazMagazyn)
            {
                Options dokumenty = new Options();

                dokumenty.Add(typeof(EditorDokumentKontrahentZamowieniaOdOdbiorcow), OptionActions.Nothing, "Zamówienia od odbiorców", "dokumenty.png", "Zamówienia od odbiorców...", "", "", true);
                dokumenty.Add(typeof(EditorDokumentKontrahentSprzedaz), OptionActions.Nothing, "Dokumenty sprzedaży", "dokumenty.png", "Dokumenty sprzedaży...", "", "", true);
                // Separators split the submenu into sales, purchase and warehouse groups.
                dokumenty.AddSeparator();
                dokumenty.Add(typeof(EditorDokumentKontrahentZamowieniaDoDostawcow), OptionActions.Nothing, "Zamówienia do dostawców", "dokumenty.png", "Zamówienia do dostawców...", "", "", true);
                dokumenty.Add(typeof(EditorDokumentKontrahentZakup), OptionActions.Nothing, "Dokumenty zakupu", "dokumenty.png", "Dokumenty zakupu...", "", "", true);
                dokumenty.AddSeparator();
                dokumenty.Add(typeof(EditorDokumentKontrahentMagazyn), OptionActions.Nothing, "Dokumenty magazynowe", "dokumenty.png", "Dokumenty magazynowe...", "", "", true);

                AddOption(dokumenty, "Dokument", "dokumenty.png", "Utwórz dokument z towarem lub usługą...", "D,Control", "Kliknij, aby utworzyć dokument dla zaznaczonego kontrahenta...", true);
                // Returning here stops the single-editor option below from also being added, so
                // each mode gets exactly one "Dokument" option.
                return;
            }

            AddOption(typeof(EditorDokumentKontrahent), OptionActions.Nothing, "Dokument", "dokumenty.png", "Utwórz dokument dla kontrahenta...", "D,Control", "Kliknij, aby utworzyć dokument dla zaznaczonego kontrahenta...", true);
        }
    }
}
