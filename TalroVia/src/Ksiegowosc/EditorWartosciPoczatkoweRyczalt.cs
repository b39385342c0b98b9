/*
 * Lets the user enter the opening values of a lump-sum income register: a start date, the last
 * entry number used before, and one opening revenue amount for each of ten tax rates. Create
 * registers the fields, LoadData fills them from Settings and SaveData writes them back, all three
 * using the same string keys, so a key renamed in one place must change in all three. Only the
 * entry number is stored per year; the date and the amounts sit in a shared section.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    public class EditorWartosciPoczatkoweRyczalt : Configuration
    {
        /// <summary>
        /// Year that names the per-year section, "Ryczalt." followed by the year, where the entry
        /// number is stored; its first of January is also the default start date.
        /// </summary>
        private readonly int rok;

        public EditorWartosciPoczatkoweRyczalt(int rok)
        {
            this.rok = rok;

            Title = "Wartości początkowe ryczałtu";
            ImageFileName = "ksiega.png";
            IsTabs = false;
        }

        public override void Create()
        {
            AddSection("Wartości początkowe", "ksiega.png");

            AddDataField("Data rozpoczęcia prowadzenia ewidencji w programie", "Data", EditorFieldType.Date);
            AddDataField("Ostatni numer LP przed rozpoczęciem pracy w programie", "LP", EditorFieldType.Int);
            // The amount keys write the rate without its comma, so 12,5% becomes Stawka125 and 3%
            // becomes Stawka30; LoadData and SaveData use exactly these keys.
            AddDataField("Przychód wg stawki 20% [zł]", "Stawka200", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 17% [zł]", "Stawka170", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 15% [zł]", "Stawka150", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 14% [zł]", "Stawka140", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 12,5% [zł]", "Stawka125", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 12% [zł]", "Stawka120", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 10% [zł]", "Stawka100", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 8,5% [zł]", "Stawka85", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 5,5% [zł]", "Stawka55", EditorFieldType.Currency);
            AddDataField("Przychód wg stawki 3% [zł]", "Stawka30", EditorFieldType.Currency);
        }

        #region LoadData
        protected override void LoadData()
        {
            string section = "Ryczalt." + rok;

            this["Data"].Value = Settings.ReadDate("Ryczalt", "Data", new System.DateTime(rok, 1, 1));
            // The per-year value is read first, falling back to the shared value and then to 1.
            // For example, if only a shared LP of 40 is stored, a year with no value of its own
            // shows 40.
            this["LP"].Value = Settings.ReadInt(section, "LP", Settings.ReadInt("Ryczalt", "LP", 1));
            // Amounts are kept as text with "0" as the default and are read from the shared
            // section whatever the year, so every year loads the same opening amounts.
            this["Stawka200"].Value = Settings.ReadString("Ryczalt", "Stawka200", "0");
            this["Stawka170"].Value = Settings.ReadString("Ryczalt", "Stawka170", "0");
            this["Stawka150"].Value = Settings.ReadString("Ryczalt", "Stawka150", "0");
            this["Stawka140"].Value = Settings.ReadString("Ryczalt", "Stawka140", "0");
            this["Stawka125"].Value = Settings.ReadString("Ryczalt", "Stawka125", "0");
            this["Stawka120"].Value = Settings.ReadString("Ryczalt", "Stawka120", "0");
            this["Stawka100"].Value = Settings.ReadString("Ryczalt", "Stawka100", "0");
            this["Stawka85"].Value = Settings.ReadString("Ryczalt", "Stawka85", "0");
            this["Stawka55"].Value = Settings.ReadString("Ryczalt", "Stawka55", "0");
            this["Stawka30"].Value = Settings.ReadString("Ryczalt", "Stawka30", "0");
       }
        #endregion
        #region SaveData
        protected override void SaveData()
        {
            string section = "Ryczalt." + rok;

            // Marks the opening values as set; nothing in this class reads that flag back.
            Settings.WriteBool("Ryczalt", "Ustalone", true);
            Settings.WriteDate("Ryczalt", "Data", this["Data"].AsDateTime);
            Settings.WriteInt("Ryczalt", "LP", this["LP"].AsInt);
            // Writing to both sections makes the shared value the fallback that LoadData uses for
            // any year with no value of its own.
            Settings.WriteInt(section, "LP", this["LP"].AsInt);
            Settings.WriteString("Ryczalt", "Stawka200", this["Stawka200"].AsString);
            Settings.WriteString("Ryczalt", "Stawka170", this["Stawka170"].AsString);
            Settings.WriteString("Ryczalt", "Stawka150", this["Stawka150"].AsString);
            Settings.WriteString("Ryczalt", "Stawka140", this["Stawka140"].AsString);
            Settings.WriteString("Ryczalt", "Stawka125", this["Stawka125"].AsString);
            Settings.WriteString("Ryczalt", "Stawka120", this["Stawka120"].AsString);
            Settings.WriteString("Ryczalt", "Stawka100", this["Stawka100"].AsString);
            Settings.WriteString("Ryczalt", "Stawka85", this["Stawka85"].AsString);
            Settings.WriteString("Ryczalt", "Stawka55", this["Stawka55"].AsString);
            Settings.WriteString("Ryczalt", "Stawka30", this["Stawka30"].AsString);
        }
        #endregion
    }
}
