/*
 * Dialog for a business trip's cost per day, built from the daily allowance, the meals provided,
 * and travel and lodging costs. Opening the dialog and every field change recompute KOSZT through
 * OperacjeObecnosci.PoliczKosztPodrozy, with notifications paused during the write as in the
 * virtual allowance calculator.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class EditorKalkulatorPodrozy : Editor
    {
        private readonly decimal dietaDomyslna;

        public EditorKalkulatorPodrozy(decimal koszt = 0)
        {
            ImageFileName = "czas.png";
            Title = "Kalkulator podróży służbowej";
            ButtonText = "&Zapisz";

            // Only a positive amount is kept. Zero, which is the default, or a negative value
            // falls back to 45: koszt 30 gives 30, koszt -5 gives 45.
            dietaDomyslna = (koszt>0) ? koszt : 45;
        }

        public override void Create()
        {
            AddSection("Dieta");
            AddDataField("Wysokość diety za dobę podróży [zł]", "DIETA", EditorFieldType.Money, true, 0, "", dietaDomyslna);
            AddDataField("Zapewnione śniadanie", "SNIADANIE", EditorFieldType.CheckBox);
            AddDataField("Zapewniony obiad", "OBIAD", EditorFieldType.CheckBox);
            AddDataField("Zapewniona kolacja", "KOLACJA", EditorFieldType.CheckBox);
            AddDataField("Koszty przejazdów [zł]", "PRZEJAZDY", EditorFieldType.Money);
            AddDataField("Koszt noclegu za dobę [zł]", "NOCLEG", EditorFieldType.Money);

            AddDataField("Koszt delegacji za dobę [zł]", "KOSZT", EditorFieldType.Money);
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
            LockNotify();

            // All six inputs are read afresh each time, so the result follows the current state of
            // every field, not only the one that changed.
            this["KOSZT"].Value = OperacjeObecnosci.PoliczKosztPodrozy(this["DIETA"].AsDecimal, this["SNIADANIE"].AsBoolean, this["OBIAD"].AsBoolean, this["KOLACJA"].AsBoolean, this["PRZEJAZDY"].AsDecimal, this["NOCLEG"].AsDecimal);

            UnlockNotify();
        }
    }
}
