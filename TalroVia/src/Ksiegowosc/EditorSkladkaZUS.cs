/*
 * Edits monthly ZUS contribution rows. Create lays out the fields, SetDefault prefills a new row,
 * and SaveData derives RAZEM_ZUS and DATA_OD before handing over to the base save. Those two
 * derived columns feed BrowserSkladkiZUS, which sorts by DATA_OD and shows RAZEM_ZUS.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorSkladkaZUS : Editor
    {
        public EditorSkladkaZUS()
        {
            TableName = "ZUS";
            ImageFileName = "zus.png";
        }

        public override void Create()
        {
            base.Create();
            AddSection("Składki ZUS");
            AddDataField("Rok", "ROK", EditorFieldType.NumericBox, true, 0, "");
            AddDataField("Miesiąc", "MIESIAC", new Months(), true, null, false);
            AddSeparator("Ubezpieczenie zdrowotne");
            AddDataField("Podstawa wymiaru składki [zł]", "ZDROWOTNE_PODSTAWA", EditorFieldType.DecimalBox, false, 0, "");
            AddDataField("Kwota składki zdrowotnej [zł]", "ZDROWOTNE", EditorFieldType.DecimalBox, false, 0, "");
            AddSeparator("Ubezpieczenia społeczne");
            AddDataField("Podstawa wymiaru składek [zł]", "PODSTAWA", EditorFieldType.DecimalBox, false, 0, "");
            AddDataField("Kwota składek społecznych [zł]", "SPOLECZNE", EditorFieldType.DecimalBox, false, 0, "");
            AddSeparator("Fundusz pracy");
            AddDataField("Kwota składki na fundusz pracy [zł]", "FUNDUSZ", EditorFieldType.DecimalBox, false, 0, "");
            AddDataField("Kwota składki na fundusz emerytur pomostowych [zł]", "FUNDUSZPOMOSTOWY", EditorFieldType.DecimalBox, false, 0, "");
            AddSeparator("Status");
            AddDataField("Opłacono", "ZAPLACONE", EditorFieldType.CheckBox, false, 0, "");
            AddDataField("Data opłacenia", "DATA", EditorFieldType.DateBox, false, 0, "");
        }

        protected override void SetDefault()
        {
            this["ROK"].Value = System.DateTime.Now.Year;
            this["MIESIAC"].Value = System.DateTime.Now.Month;
            this["DATA"].Value = System.DateTime.Now.Date;
            // The owner id is looked up in the WLASCICIEL table rather than entered, since
            // ID_WLASCICIEL has no field on the form.
            this["ID_WLASCICIEL"].Value = DataBase.SimpleSelect("ID_WLASCICIEL", "WLASCICIEL", "", "ID_WLASCICIEL", "");
            // These five flags have no fields on the form, so a new row starts with all of them
            // false.
            this["ZDROWOTNE_OPLACONY"].Value = false;
            this["SPOLECZNE_OPLACONY"].Value = false;
            this["FUNDUSZ_OPLACONY"].Value = false;
            this["FUNDUSZPOMOSTOWY_OPLACONY"].Value = false;
            this["WAKACJE_SKLADKOWE"].Value = false;
        }

        protected override void SaveData()
        {
            // Example: 400.00 health, 1200.00 social, 100.00 labour fund and 10.00 bridging fund
            // give 1710.00. FUNDUSZPOMOSTOWY counts toward the total even though the grid shows no
            // column for it.
            this["RAZEM_ZUS"].Value = this["ZDROWOTNE"].AsDecimal + this["SPOLECZNE"].AsDecimal + this["FUNDUSZ"].AsDecimal + this["FUNDUSZPOMOSTOWY"].AsDecimal;
            // The first day of the month, by which the list puts the newest month first.
            this["DATA_OD"].Value = new System.DateTime(this["ROK"].AsInt, this["MIESIAC"].AsInt, 1);
            // Both derived values are written before the base save, so they are in place when it
            // runs. An out-of-range MIESIAC or ROK makes the DateTime constructor throw first, and
            // then base.SaveData is never reached.
            base.SaveData();
        }
    }
}
