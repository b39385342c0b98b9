/*
 * Keeps one year's opening book values in Settings and edits them through a form. The constructor
 * fixes the year and the window title. Create declares the fields, and LoadData and SaveData copy
 * them from and to Settings. Per-year values live in the section "Ksiega." plus the year, but the
 * start date sits in the plain "Ksiega" section. The keys given to AddDataField are the same
 * strings LoadData and SaveData index with, so a key renamed in one place must be renamed in all
 * three.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Ksiegowosc
{
    public class EditorWartosciPoczatkoweKsiega : Configuration
    {
        /// <summary>
        /// Year being edited; it picks the settings section and the default start date.
        /// </summary>
        private int rok;

        public EditorWartosciPoczatkoweKsiega(int rok)
        {
            this.rok = rok;

            Title = "Wartości początkowe księgi";
            ImageFileName = "ksiega.png";
            IsTabs = false;
        }

        public override void Create()
        {
            AddSection("Wartości początkowe", "ksiega.png");
            AddDataField("Data rozpoczęcia prowadzenia księgi w programie", "Data", EditorFieldType.Date, false);
            AddDataField("Ostatni numer LP przed rozpoczęciem pracy w programie", "LP", EditorFieldType.Integer);
            AddDataField("Wartość sprzedanych towarów i usług [zł]", "WartoscSprzedanychTowarowUslug", EditorFieldType.Currency);
            AddDataField("Pozostałe przychody [zł]", "PozostalePrzychody", EditorFieldType.Currency);
            AddDataField("Zakup towarów handlowych i materiałów wg cen zakupu [zł]", "ZakupTowarowHandlowychMaterialowWgCenZakupu", EditorFieldType.Currency);
            AddDataField("Koszty uboczne zakupu [zł]", "KosztyUboczneZakupu", EditorFieldType.Currency);
            AddDataField("Wynagrodzenia w gotówce i naturze [zł]", "WynagrodzeniaGotowceNaturze", EditorFieldType.Currency);
            AddDataField("Pozostałe wydatki [zł]", "PozostaleWydatki", EditorFieldType.Currency);
            // The label says Kolumna 15, but the value is stored under WydatkiInne. The printout
            // reads the heading for its column 15 separately, from the PKPiR/Kolumna15 setting.
            AddDataField("Kolumna 15 [zł]", "WydatkiInne", EditorFieldType.Currency);
            AddDataField("Koszt działalności badawczo-rozwojowej [zł]", "BadaniaKoszt", EditorFieldType.Currency);
        }

        protected override void LoadData()
        {
            // For rok 2024 this gives the section "Ksiega.2024".
            var sekcja = "Ksiega." + rok.ToString();

            // Read from the year-independent "Ksiega" section. When nothing is stored, the default
            // is 1 January of rok, e.g. 2024-01-01.
            this["Data"].Value = Settings.ReadDate("Ksiega", "Data", new DateTime(rok, 1, 1));
            this["LP"].Value = Settings.ReadInt(sekcja, "LP", 0);
            // Currency amounts are kept as strings, default to "0" when the key is missing, and
            // are written back in their string form.
            this["WartoscSprzedanychTowarowUslug"].Value = Settings.ReadString(sekcja, "WartoscSprzedanychTowarowUslug", "0");
            this["PozostalePrzychody"].Value = Settings.ReadString(sekcja, "PozostalePrzychody", "0");
            this["ZakupTowarowHandlowychMaterialowWgCenZakupu"].Value = Settings.ReadString(sekcja, "ZakupTowarowHandlowychMaterialowWgCenZakupu", "0");
            this["KosztyUboczneZakupu"].Value = Settings.ReadString(sekcja, "KosztyUboczneZakupu", "0");
            this["WynagrodzeniaGotowceNaturze"].Value = Settings.ReadString(sekcja, "WynagrodzeniaGotowceNaturze", "0");
            this["PozostaleWydatki"].Value = Settings.ReadString(sekcja, "PozostaleWydatki", "0");
            this["WydatkiInne"].Value = Settings.ReadString(sekcja, "WydatkiInne", "0");
            this["BadaniaKoszt"].Value = Settings.ReadString(sekcja, "BadaniaKoszt", "0");
        }

        protected override void SaveData()
        {
            var sekcja = "Ksiega." + rok.ToString();

            // This writes the single start date that every year reads, not one tied to rok.
            Settings.WriteDate("Ksiega", "Data", this["Data"].AsDateTime);
            Settings.WriteInt(sekcja, "LP", this["LP"].AsInt);
            Settings.WriteString(sekcja, "WartoscSprzedanychTowarowUslug", this["WartoscSprzedanychTowarowUslug"].AsString);
            Settings.WriteString(sekcja, "PozostalePrzychody", this["PozostalePrzychody"].AsString);
            Settings.WriteString(sekcja, "ZakupTowarowHandlowychMaterialowWgCenZakupu", this["ZakupTowarowHandlowychMaterialowWgCenZakupu"].AsString);
            Settings.WriteString(sekcja, "KosztyUboczneZakupu", this["KosztyUboczneZakupu"].AsString);
            Settings.WriteString(sekcja, "WynagrodzeniaGotowceNaturze", this["WynagrodzeniaGotowceNaturze"].AsString);
            Settings.WriteString(sekcja, "PozostaleWydatki", this["PozostaleWydatki"].AsString);
            Settings.WriteString(sekcja, "WydatkiInne", this["WydatkiInne"].AsString);
            Settings.WriteString(sekcja, "BadaniaKoszt", this["BadaniaKoszt"].AsString);
        }
    }
}
