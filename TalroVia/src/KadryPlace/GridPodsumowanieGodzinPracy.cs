/*
 * Builds a read-only summary of one attendance list's hours. It titles the grid with the
 * employee's name and sums each hours-and-minutes category over all OBECNOSC_DZIEN rows of the
 * list given by FilterId. Each positive total is written as a SUMA element into an XML stream that
 * is assigned before base.Open runs. Insert, delete, update and paste are switched off; printing
 * stays on.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class GridPodsumowanieGodzinPracy : Grid
    {
        public GridPodsumowanieGodzinPracy()
        {
            TableName = "SUMA";
            Title = "Podsumowanie ewidencji czasu pracy";
            ImageFileName = "obecnosci.png";
            SortLocked = true;
            AddColumn("Opis", "OPIS", GridColumnType.Text);
            AddColumn("Liczba godzin", "ILOSC", GridColumnType.Time);
            IsInsert = false;
            IsDelete = false;
            IsUpdate = false;
            IsPaste = false;
            IsPrint = true;
            IsViewSummary = false;
        }

        /// <summary>
        /// Converts the summed value to whole minutes and writes one OPIS and ILOSC entry. Totals
        /// of zero or below are skipped, so a category with no time produces no row.
        /// </summary>
        private void DodajSkladnik(XMLBuilder xml, string opis, object ilosc)
        {
            int minuty = Utils.ToInt(ilosc);

            if (minuty <= 0)
                return;

            xml.Open("SUMA");
            xml.Add("OPIS", opis);
            xml.Add("ILOSC", minuty);
            xml.Close("SUMA");
        }

        public override void Open()
        {
            // The title gets the employee's name only when this lookup returns a row.
            System.Data.DataRow insertAdres = DataBase.TopSelect("P.NAZWISKO, P.IMIE", "(OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK", "O.ID_OBECNOSC = " + FilterId);

            if (insertAdres != null)
                Title = "Podsumowanie ewidencji czasu pracy - " + insertAdres["NAZWISKO"] + " " + insertAdres["IMIE"];

            // Each SUM adds hours times 60 plus minutes over the day rows, e.g. 8 h 15 m on each
            // of 20 days gives 20 * 495 = 9900 minutes.
            System.Data.DataRow row = DataBase.TopSelect("SUM(ILOSC_FAKTYCZNA_G * 60 + ILOSC_FAKTYCZNA_M) AS ILOSC_FAKTYCZNA,SUM(ILOSC_NORMATYWNA_G * 60 + ILOSC_NORMATYWNA_M) AS ILOSC_NORMATYWNA,SUM(NADGODZINY50_G * 60 + NADGODZINY50_M) AS NADGODZINY50,SUM(NADGODZINY100_G * 60 + NADGODZINY100_M) AS NADGODZINY100,SUM(SWIETA_G * 60 + SWIETA_M) AS SWIETA,SUM(DNI_WOLNE_G * 60 + DNI_WOLNE_M) AS DNI_WOLNE,SUM(NOCKI_G * 60 + NOCKI_M) AS NOCKI,SUM(DUZYR_G * 60 + DUZYR_M) AS DUZYR,SUM(MLODOCIANY_G * 60 + MLODOCIANY_M) AS MLODOCIANY,SUM(INNE_G * 60 + INNE_M) AS INNE,SUM(PRZERWA_G * 60 + PRZERWA_M) AS PRZERWA", "OBECNOSC_DZIEN", "ID_OBECNOSC = " + FilterId);

            XMLBuilder xml = new XMLBuilder();
            xml.Open("SUMY");
            DodajSkladnik(xml, "Faktyczna liczba godzin pracy", row["ILOSC_FAKTYCZNA"]);
            DodajSkladnik(xml, "Nadgodziny płatne 150%", row["NADGODZINY50"]);
            DodajSkladnik(xml, "Nadgodziny płatne 200%", row["NADGODZINY100"]);
            DodajSkladnik(xml, "W święta", row["SWIETA"]);
            DodajSkladnik(xml, "Dni wolne", row["DNI_WOLNE"]);
            DodajSkladnik(xml, "Nocki", row["NOCKI"]);
            DodajSkladnik(xml, "Dyżur", row["DUZYR"]);
            DodajSkladnik(xml, "Młodociany", row["MLODOCIANY"]);
            DodajSkladnik(xml, "Inne", row["INNE"]);
            DodajSkladnik(xml, "Bezpłatna przerwa", row["PRZERWA"]);
            DodajSkladnik(xml, "Normatywna liczba godzin", row["ILOSC_NORMATYWNA"]);
            xml.Close("SUMY");

            Stream = xml.ToStream();
            base.Open();
        }
    }
}
