/*
 * Editor for e-Deklaracje documents that asks for FORM_CODE from a choice list built by
 * KodFormularza(false, true).
 */
using Galnevex.Library;

namespace TalroVia
{
    public class EditorEdeklaracje : EditorDokumentyElektroniczne
    {
        public EditorEdeklaracje()
        {
            ImageFileName = "edeklaracje.png";
            SetChoice("Wybierz formularz", "FORM_CODE", "edeklaracje.png", null);
            AddChoiceSection("Rodzaje", new KodFormularza(false, true));
        }
    }
}
