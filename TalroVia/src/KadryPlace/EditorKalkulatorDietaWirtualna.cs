/*
 * Dialog that turns a daily allowance in euros and an exchange rate into a zloty amount. Opening
 * the dialog and any field change recompute the result field KOSZT through
 * OperacjeObecnosci.PoliczDieteWirtualna.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorKalkulatorDietaWirtualna : Editor
    {
        /// <summary>
        /// Starting value of the DIETA field, taken from the constructor; 0 when none is given.
        /// </summary>
        private readonly decimal dietaDomyslna;

        public EditorKalkulatorDietaWirtualna(decimal dieta = 0)
        {
            ImageFileName = "czas.png";
            Title = "Kalkulator wirtualnej diety";
            ButtonText = "&Zapisz";

            dietaDomyslna = dieta;
        }

        public override void Create()
        {
            AddSection("Dieta");
            AddDataField("Wysokość diety za dobę w kraju przejazdu [EUR]", "DIETA", EditorFieldType.Money, false, 0, "", dietaDomyslna);
            AddDataField("Kurs waluty [zł]", "KURS", EditorFieldType.Money);

            AddDataField("Wirtualna dieta za jedną dobę [zł]", "KOSZT", EditorFieldType.Money);
        }

        public override void Open()
        {
            base.Open();
            Przelicz();
        }

        protected override void ValueChanged(EditorField editorField)
        {
            Przelicz();
        }

        private void Przelicz()
        {
            // Notifications are paused around the write to KOSZT so the write does not come back
            // through ValueChanged and call Przelicz again.
            LockNotify();

            this["KOSZT"].Value = OperacjeObecnosci.PoliczDieteWirtualna(this["DIETA"].AsDecimal, this["KURS"].AsDecimal);

            UnlockNotify();
        }
    }
}
