/*
 * Lists and edits contract templates stored in the WZOR_UMOWY table. BrowserWzorceUmow builds the
 * grid columns and names EditorWzorzecUmowy as its editor. The editor's constructor first asks for
 * ID_ZATRUDNIENIE, and Create then reads that value to decide which fields to add. Umowa.Praca,
 * Umowa.Zlecenia and Umowa.Dzielo are tested in that order, and the first match adds its fields.
 * Inside the Umowa.Praca layout, ValueChanged enables or disables the pay fields according to
 * RODZAJ_WYNAGRODZENIA.
 */
namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Grid view of the templates, whose columns cover the fields of every contract layout, so some
    /// columns stay empty for a given template.
    /// </summary>
    public class BrowserWzorceUmow : Galnevex.Library.Browser
    {
        protected override void Create()
        {
            TableName = "WZOR_UMOWY";
            Title = "Wzorce umów";
            ImageFileName = "wzorceumow.png";
            Editor = typeof(EditorWzorzecUmowy);
            AddColumn("Nazwa wzorca", "IDENTYFIKATOR", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Forma zatrudnienia", "ID_ZATRUDNIENIE", new RodzajZatrudnienia());
            // The department and position columns appear only when the matching preference is set.
            // When the setting is absent, ReadBool's default of false hides them.
            if (Galnevex.Library.Settings.ReadBool("Preferencje", "StosujDzialy", false))
            {
                AddColumn("Dział lub jednostka organizacyjna", "NAZWA", "DZIAL", Galnevex.Library.GridColumnType.TEXT);
            }
            if (Galnevex.Library.Settings.ReadBool("Preferencje", "StosujStanowiskaSluzbowe", false))
            {
                AddColumn("Stanowisko służbowe", "NAZWA", "STANOWISKO", Galnevex.Library.GridColumnType.TEXT);
            }
            AddColumn("Rodzaj umówionej pracy", "RODZAJ", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Miejsce wykonywania pracy", "MIEJSCE", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Inne warunki zatrudnienia", "INNE_WARUNKI", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Inne postanowienia szczegółowe", "INNE_POSTANOWIENIA", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Rodzaj wynagrodzenia", "RODZAJ_WYNAGRODZENIA", new RodzajWynagrodzenia());
            AddColumn("Płaca podstawowa [zł]", "PLACA_PODSTAWOWA", Galnevex.Library.GridColumnType.NUMBER);
            // The three allowance headers take the allowance names stored in preferences and
            // append the currency unit. The editor labels its fields the same way.
            AddColumn(Galnevex.Library.Settings.ReadString("Preferencje", "Dodatek1", "") + " [zł]", "DODATEK1", Galnevex.Library.GridColumnType.NUMBER);
            AddColumn(Galnevex.Library.Settings.ReadString("Preferencje", "Dodatek2", "") + " [zł]", "DODATEK2", Galnevex.Library.GridColumnType.NUMBER);
            AddColumn(Galnevex.Library.Settings.ReadString("Preferencje", "Dodatek3", "") + " [zł]", "DODATEK3", Galnevex.Library.GridColumnType.NUMBER);
            AddColumn("Stawka godzinowa [zł]", "STAWKA_GODZINOWA", Galnevex.Library.GridColumnType.NUMBER);
            AddColumn("Kara umowna [zł]", "KARA_UMOWNA", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Okres wypowiedzenia [miesiące]", "OKRES_WYPOWIEDZENIA", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Okres wypowiedzenia [tygodnie]", "TYGODNIE_WYPOWIEDZENIA", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Forma płatności wynagrodzenia", "ID_PLATNOSC", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Liczba dni terminu płatności", "TERMIN_PLATNOSCI", Galnevex.Library.GridColumnType.WHOLENUMBER);
            AddColumn("Maksymalna tygodniowa liczba godzin pracy", "MAKSYMALNA_ILOSC_GODZIN", Galnevex.Library.GridColumnType.TEXT);
            AddColumn("Przyczyny uzasadniające zawarcie umowy", "PRZYCZYNY", Galnevex.Library.GridColumnType.TEXT);
            // Only these four columns are visible by default. The rest are registered but stay
            // hidden until the user shows them.
            SetDefaultVisible("IDENTYFIKATOR, ID_ZATRUDNIENIE, RODZAJ, RODZAJ_WYNAGRODZENIA");
        }
    }
    public class EditorWzorzecUmowy : Galnevex.Library.Editor
    {
        public EditorWzorzecUmowy()
        {
            TableName = "WZOR_UMOWY";
            ImageFileName = "wzorceumow.png";
            // The employment type is chosen from RodzajZatrudnienia before the fields are built,
            // because Create branches on this value.
            SetChoice("Wybierz", "ID_ZATRUDNIENIE", "pracownicy.png", null, "");
            AddChoiceSection("Rodzaje zatrudnienia", new RodzajZatrudnienia());
        }
        public override void Create()
        {
            AddSection("Warunki umowy");
            AddDataField("Nazwa wzorca", "IDENTYFIKATOR", Galnevex.Library.EditorFieldType.TEXT, true);
            // Exactly one layout is built. Each branch that matches returns, so a value accepted
            // by none of the three checks leaves only the template name field.
            if (Umowa.Praca(this["ID_ZATRUDNIENIE"].AsInt))
            {
                AddDataField("1.1. Rodzaj umówionej pracy", "RODZAJ",  Galnevex.Library.EditorFieldType.TEXTBOX, true);
                AddDataField("1.2. Miejsce wykonywania pracy", "MIEJSCE", Galnevex.Library.EditorFieldType.TEXT, true);
                AddSeparator("1.4. Wynagrodzenie brutto");
                AddDataField("Rodzaj wynagrodzenia", "RODZAJ_WYNAGRODZENIA", new RodzajWynagrodzenia(), false);
                AddDataField("Płaca podstawowa [zł]", "PLACA_PODSTAWOWA", Galnevex.Library.EditorFieldType.CURRENCY, true);
                AddDataField(Galnevex.Library.Settings.ReadString("Preferencje", "Dodatek1", "") + " [zł]", "DODATEK1", Galnevex.Library.EditorFieldType.CURRENCY);
                AddDataField(Galnevex.Library.Settings.ReadString("Preferencje", "Dodatek2", "") + " [zł]", "DODATEK2", Galnevex.Library.EditorFieldType.CURRENCY);
                AddDataField(Galnevex.Library.Settings.ReadString("Preferencje", "Dodatek3", "") + " [zł]", "DODATEK3", Galnevex.Library.EditorFieldType.CURRENCY);
                AddDataField("Stawka godzinowa [zł]", "STAWKA_GODZINOWA", Galnevex.Library.EditorFieldType.CURRENCY);
                AddDataField("1.5. Inne warunki zatrudnienia", "INNE_WARUNKI", Galnevex.Library.EditorFieldType.TEXT, true);
                AddDataField("2. Cel lub przyczyny uzasadniające zawarcie umowy", "PRZYCZYNY", Galnevex.Library.EditorFieldType.TEXT);
                // Called once after the fields exist, so the enabled state of the pay fields
                // matches the loaded wage type from the start, not only after the user changes it.
                ValueChanged(this["RODZAJ_WYNAGRODZENIA"]);
                return;
            }
            // This layout keeps RODZAJ and PLACA_PODSTAWOWA but labels them as the subject and the
            // gross fee, and it adds notice periods in months and in weeks.
            if (Umowa.Zlecenia(this["ID_ZATRUDNIENIE"].AsInt))
            {
                AddDataField("1. Przedmiot zlecenia", "RODZAJ", Galnevex.Library.EditorFieldType.TEXTBOX, true);
                AddDataField("2. Wynagrodzenie brutto [zł]", "PLACA_PODSTAWOWA", Galnevex.Library.EditorFieldType.CURRENCY, true);
                AddDataField("6. Liczba miesięcy wypowiedzenia", "OKRES_WYPOWIEDZENIA", Galnevex.Library.EditorFieldType.WHOLENUMBER);
                AddDataField("6. Liczba tygodni wypowiedzenia", "TYGODNIE_WYPOWIEDZENIA", Galnevex.Library.EditorFieldType.WHOLENUMBER);
                
                return;
            }
            // This is the last check, so no return is needed. Payment term and contractual penalty
            // appear only in this layout.
            if (Umowa.Dzielo(this["ID_ZATRUDNIENIE"].AsInt))
            {
                AddDataField("1. Przedmiot umowy o dzieło", "RODZAJ", Galnevex.Library.EditorFieldType.TEXTBOX, true);
                AddDataField("4. Liczba dni terminu płatności", "TERMIN_PLATNOSCI", Galnevex.Library.EditorFieldType.WHOLENUMBER);
                AddDataField("5. Kara umowna [zł]", "KARA_UMOWNA", Galnevex.Library.EditorFieldType.CURRENCY);
            }
        }
        protected override void SetDefault()
        {
            // The default place of work is the company's town and address from the DaneFirmy
            // settings, joined by a comma and a space.
            base["MIEJSCE"].Value = Galnevex.Library.Settings.ReadString("DaneFirmy", "Miejscowosc", "") + ", " + Galnevex.Library.Settings.ReadString("DaneFirmy", "Adres", "");
        }

        /// <summary>
        /// Reacts only to RODZAJ_WYNAGRODZENIA, and that field is added only in the Umowa.Praca
        /// layout.
        /// </summary>
        protected override void ValueChanged(Galnevex.Library.EditorField editorField)
        {
            if (editorField.ColumnName == "RODZAJ_WYNAGRODZENIA")
            {
                // Wage type 1 enables the base pay and the three allowances, and wage type 2
                // enables only the hourly rate. Any other value disables all five fields. For
                // example, a value of 2 greys out PLACA_PODSTAWOWA and DODATEK1 to DODATEK3 but
                // leaves STAWKA_GODZINOWA editable.
                base["PLACA_PODSTAWOWA"].Enabled = editorField.AsInt == 1;
                base["DODATEK1"].Enabled = editorField.AsInt == 1;
                base["DODATEK2"].Enabled = editorField.AsInt == 1;
                base["DODATEK3"].Enabled = editorField.AsInt == 1;
                base["STAWKA_GODZINOWA"].Enabled = editorField.AsInt == 2;
            }
        }
    }
}
