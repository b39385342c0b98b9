/*
 * Edits one WYPOSAZENIE row and keeps its liquidation fields in line with the ZLIKWIDOWANY flag.
 * UstawLikwidacje enables DATA_LIKWIDACJI and PRZYCZYNA only while the flag is set, and it runs
 * again after defaults are set, after loading and on each change of the flag. SaveData then clears
 * both fields for any row not marked as liquidated.
 */
using System;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorWyposazenie : Editor
    {
        public EditorWyposazenie()
        {
            TableName = "WYPOSAZENIE";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "ksiega.png";
        }

        public override void Create()
        {
            AddSection("Wyposażenie");
            AddDataField("LP", "LP", EditorFieldType.Schedule, false, 0, "", null);
            AddDataField("Data nabycia", "DATA_NABYCIA", EditorFieldType.Date, true, 0, "", null);
            AddDataField("Dokument nabycia", "DOKUMENT", EditorFieldType.String, true, 0, "", null);
            AddDataField("Nazwa", "NAZWA", EditorFieldType.Text, true, 0, "", null);
            AddDataField("Wartość [zł]", "WARTOSC", EditorFieldType.Currency, true, 0, "", null);
            AddDataField("Miejsce użytkowania", "MIEJSCE", EditorFieldType.String, false, 0, "", null);

            AddSection("Likwidacja", "ksiega.png");
            AddDataField("Zlikwidowany", "ZLIKWIDOWANY", EditorFieldType.Logical, false, 0, "", null);
            AddDataField("Data likwidacji", "DATA_LIKWIDACJI", EditorFieldType.Date, false, 0, "", null);
            AddDataField("Przyczyna likwidacji", "PRZYCZYNA", EditorFieldType.Text, false, 0, "", null);
        }

        protected override void SetDefault()
        {
            // The next LP is the value of DataFunctions.Count plus one, so a count of 12 gives 13.
            base["LP"].Value = DataFunctions.Count("WYPOSAZENIE", "") + 1;
            base["DATA_NABYCIA"].Value = DateTime.Now.Date;
            // The liquidation date is prefilled even though the row starts as not liquidated;
            // SaveData drops it unless ZLIKWIDOWANY is set by then.
            base["DATA_LIKWIDACJI"].Value = DateTime.Now.Date;
            base["ZLIKWIDOWANY"].Value = false;

            UstawLikwidacje();
        }

        protected override void LoadData()
        {
            base.LoadData();
            // Applies the loaded flag, so a liquidated row opens with its liquidation fields
            // editable and any other row with them disabled.
            UstawLikwidacje();
        }

        protected override void ValueChanged(EditorField editorField)
        {
            base.ValueChanged(editorField);

            if (editorField.ColumnName == "ZLIKWIDOWANY")
            {
                UstawLikwidacje();
            }
        }

        protected override void SaveData()
        {
            // Rows not liquidated are saved with DATA_LIKWIDACJI null and PRZYCZYNA empty,
            // whatever was typed or prefilled.
            if (base["ZLIKWIDOWANY"].AsBoolean == false)
            {
                base["DATA_LIKWIDACJI"].Value = null;
                base["PRZYCZYNA"].Value = "";
            }

            base.SaveData();
        }

        private void UstawLikwidacje()
        {
            bool zlikwidowany = base["ZLIKWIDOWANY"].AsBoolean;

            base["DATA_LIKWIDACJI"].Enabled = zlikwidowany;
            base["PRZYCZYNA"].Enabled = zlikwidowany;

            // Turning the flag on with no date fills in today's date; turning it off keeps the
            // value until SaveData clears it.
            if (zlikwidowany && base["DATA_LIKWIDACJI"].IsNull)
            {
                base["DATA_LIKWIDACJI"].Value = DateTime.Now.Date;
            }
        }
    }
}
