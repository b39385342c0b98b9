/*
 * Shows a contract's weekly working-time schedule as seven rows, one per weekday, built from the
 * hour and minute fields of an EditorUmowa. Open converts each day's fields to minute counts
 * through DodajSkladnik, adds up the daily durations in czas and shows the total as a sum. Without
 * a contract passed in, Open loads one by FilterId only for the build and then rolls it back. With
 * a contract, the Zmień option edits a day through EditorHarmonogramCzasuPracy, writes the result
 * into the contract and rebuilds the grid.
 */
using Galnevex.Library;
using TalroVia.KadryPlace;

namespace TalroVia.Classes.KadryPlace
{
    public class GridHarmonogramCzasuPracy : Grid
    {
        /// <summary>
        /// Null means display only: no Zmień option is added, and Open loads a temporary contract
        /// each time.
        /// </summary>
        private EditorUmowa umowa;
        /// <summary>
        /// Running total of the daily durations in minutes; Open resets it and DodajSkladnik adds
        /// to it.
        /// </summary>
        private int czas;

        public GridHarmonogramCzasuPracy(EditorUmowa umowa)
        {
            this.umowa = umowa;
            TableName = "DZIEN";
            Title = "Harmonogram czasu pracy";
            ImageFileName = "czas.png";
            SortLocked = true;
            AddColumn("Dzień tygodnia", "DZIEN_TYGODNIA", GridColumnType.String);
            AddColumn("Godzina rozpoczęcia pracy", "ROZPOCZECIE", GridColumnType.Time);
            AddColumn("Godzina zakończenia pracy", "ZAKONCZENIE", GridColumnType.Time);
            AddColumn("Liczba godzin czasu pracy", "LICZBA_GODZIN", GridColumnType.Time);
            if (umowa != null)
                AddOption(ZmienClick, "Zmień", "update.png", "", "F2");
            AddSum("Suma godzin", "LICZBA_GODZIN", "h", "");
            IsInsert = false;
            IsDelete = false;
            IsUpdate = false;
            IsPaste = false;
            IsPrint = true;
            IsViewSummary = false;
        }

        protected override void Create()
        {
            base.Create();
        }

        private void DodajSkladnik(XMLBuilder xml, string dzien)
        {
            // The day name, without Polish characters and upper-cased, forms the contract field
            // names. It is stored as POLE so that ZmienClick can build the same names for the
            // selected row.
            string pole =
                Utils.RemovePolishCharacters(dzien).ToUpper();
            xml.Open("DZIEN");
            xml.Add("POLE", pole);
            xml.Add("DZIEN_TYGODNIA", dzien);
            // Each time is stored as minutes since midnight, so hour 7 and minute 30 give 450.
            xml.Add("ROZPOCZECIE",
                    (umowa["GODZINY_" + pole + "_START_G"].AsInt * 60) + umowa["GODZINY_" + pole + "_START_M"].AsInt);
            xml.Add("ZAKONCZENIE",
                    (umowa["GODZINY_" + pole + "_KONIEC_G"].AsInt * 60) + umowa["GODZINY_" + pole + "_KONIEC_M"].AsInt);
            xml.Add("LICZBA_GODZIN",
                    (umowa["HARMONOGRAM_" + pole + "_G"].AsInt * 60) + umowa["HARMONOGRAM_" + pole + "_M"].AsInt);
            xml.Close("DZIEN");
            czas += (umowa["HARMONOGRAM_" + pole + "_G"].AsInt * 60) + umowa["HARMONOGRAM_" + pole + "_M"].AsInt;
        }

        public override void Open()
        {
            bool restore = false;
            if (umowa == null)
            {
                umowa = new EditorUmowa();
                umowa.Update(FilterId);
                restore = true;
            }
            czas = 0;
            XMLBuilder data = new XMLBuilder();
            data.Open("HARMONOGRAM");
            DodajSkladnik(data, "Poniedziałek");
            DodajSkladnik(data, "Wtorek");
            DodajSkladnik(data, "Środa");
            DodajSkladnik(data, "Czwartek");
            DodajSkladnik(data, "Piątek");
            DodajSkladnik(data, "Sobota");
            DodajSkladnik(data, "Niedziela");
            data.Close("HARMONOGRAM");
            Stream = data.ToStream();
            // The total is written as hours plus minutes over 100, not as a fraction of an hour:
            // 2430 minutes gives 40 + 30/100 = 40.30, read as 40 h 30 min.
            GridSums["LICZBA_GODZIN"].Value = (czas / 60) + ((czas % 60) / 100m);
            base.Open();
            // The temporary contract is rolled back and dropped so the grid stays display-only and
            // the next Open loads it again.
            if (restore)
            {
                umowa.Rollback();
                umowa = null;
            }
        }

        private void ZmienClick(object sender, System.EventArgs e)
        {
            EditorHarmonogramCzasuPracy editor = new EditorHarmonogramCzasuPracy();
            editor.OwnerView = this;
            // Changes go only into the contract held by this grid; Open then rebuilds the rows and
            // the sum from it.
            if (Controller.Open(editor))
            {
                umowa["GODZINY_" + Row["POLE"] + "_START_G"].Value = editor["ROZPOCZECIE"].AsDateTime.Hour;
                umowa["GODZINY_" + Row["POLE"] + "_START_M"].Value = editor["ROZPOCZECIE"].AsDateTime.Minute;
                umowa["GODZINY_" + Row["POLE"] + "_KONIEC_G"].Value = editor["ZAKONCZENIE"].AsDateTime.Hour;
                umowa["GODZINY_" + Row["POLE"] + "_KONIEC_M"].Value = editor["ZAKONCZENIE"].AsDateTime.Minute;
                umowa["HARMONOGRAM_" + Row["POLE"] + "_G"].Value = editor["LICZBA_GODZIN"].AsDateTime.Hour;
                umowa["HARMONOGRAM_" + Row["POLE"] + "_M"].Value = editor["LICZBA_GODZIN"].AsDateTime.Minute;
                Open();
            }
        }
    }
}
