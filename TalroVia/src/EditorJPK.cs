/*
 * Editor for JPK documents. The default constructor offers FORM_CODE choices from
 * KodFormularza(false), and the other constructor takes the code directly. When the form has both
 * #DataOd and #DataDo, saving writes them into PERIOD as 'from - to'.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class EditorJPK : EditorDokumentyElektroniczne
    {
        public EditorJPK()
        {
            ImageFileName = "jpk.png";
            SetChoice("Wybierz rodzaj JPK", "FORM_CODE", "jpk.png", null);
            AddChoiceSection("Rodzaje", new KodFormularza(false));
        }

        public EditorJPK(long kodFormularza)
        {
            ImageFileName = "jpk.png";
            this["FORM_CODE"].Value = kodFormularza;
        }

        protected override void SaveData()
        {
            if (FieldExist("#DataOd") && FieldExist("#DataDo"))
                this["PERIOD"].Value = Utils.ToDateString(this["#DataOd"].Value) + " - " + Utils.ToDateString(this["#DataDo"].Value);
            base.SaveData();
        }
    }
}
