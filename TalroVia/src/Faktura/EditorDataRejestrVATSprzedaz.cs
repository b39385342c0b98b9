/*
 * Reuses the VAT-register date editor but refuses to open it when a stored document setting
 * matches either of two values.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    public class EditorDataRejestrVATSprzedaz : EditorDataRejestrVAT
    {
        public EditorDataRejestrVATSprzedaz()
        {
            // A missing setting reads as 0, matches neither value, and leaves the editor usable.
            if (Settings.ReadLong("RejestrVATSprzedaz", "Dokument", 0) == 10000 ||
                Settings.ReadLong("RejestrVATSprzedaz", "Dokument", 0) == 10010)
            {
                Controller.Warning("Nie można zmienić daty raportu fiskalnego.");
                // Abort follows the warning, so the user sees why the editor closed.
                Abort();
            }
        }
    }
}
