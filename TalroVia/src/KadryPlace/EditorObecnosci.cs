/*
 * Edits one employee's monthly attendance record (an OBECNOSC row) and keeps its monthly totals in
 * step with its per-day OBECNOSC_DZIEN rows. When the month is marked closed in MIESIAC, Create
 * calls Abort and adds no sections. Otherwise it titles the form with the employee's names and
 * adds three sections, and the day browser is given this editor. On every save Przelicz runs first
 * and rebuilds the totals, the per-type day counters, the norm and the sick-day count from the day
 * rows; only then does the base save write the record.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.KadryPlace
{
	public class EditorObecnosci : Editor
	{
		public EditorObecnosci()
		{
			SetDefaultSize(1024, 768, true);
			TableName = "OBECNOSC";
			ImageFileName = "obecnosci.png";
		}

		public override void Create()
		{
            // The MIESIAC row for the record's year and month is read first. When its ZAMKNIETY
            // value converts to true, the editor aborts and returns before any section is added.
            if (Utils.ToBool(DataBase.SimpleSelect("ZAMKNIETY", "MIESIAC", string.Format("MIESIAC = {0} AND ROK = {1}", this["MIESIAC"].AsInt, this["ROK"].AsInt), "", "")))
            {
                Abort("Nie można zmienić obecności ponieważ miesiąc został zamknięty. Jeśli chcesz dokonać zmian otwórz najpierw miesiąc.");
                return;
            }
            DataRow pra = DataBase.TopSelect("*", "PRACOWNIK", string.Format("ID_PRACOWNIK = {0}", this["ID_PRACOWNIK"].AsLong), "", "");
            // Trim runs before the closing quote is appended, so an empty second name leaves no
            // trailing space inside the quotes.
            Title = string.Format("Edycja: \"{0} {1} {2}", pra["NAZWISKO"], pra["IMIE"], pra["IMIE2"]).Trim() + "\"";

            AddSection("Ewidencja czasu pracy", new BrowserEwidencjaCzasuPracy(this), false);

            AddSection("Podsumowanie ewidencji czasu pracy", new GridPodsumowanieGodzinPracy(), false);
			AddSection("Podsumowanie nieobecności i urlopów", new GridPodsumowanieNieobecnosci(), false);
		}

        /// <summary>
        /// Field edits recalculate nothing here; totals are rebuilt only by Przelicz during
        /// SaveData.
        /// </summary>
        protected override void ValueChanged(EditorField editorField)
        {
        }

		public void Przelicz()
		{
            // Each category is summed in minutes over all day rows of this record (hours × 60 +
            // minutes), so minute parts from many days carry over into hours correctly.
            DataRow row = DataBase.TopSelect("SUM(ILOSC_FAKTYCZNA_G * 60 + ILOSC_FAKTYCZNA_M) AS ILOSC_FAKTYCZNA," +
                "SUM(ILOSC_NORMATYWNA_G * 60 + ILOSC_NORMATYWNA_M) AS ILOSC_NORMATYWNA," +
                "SUM(NADGODZINY50_G * 60 + NADGODZINY50_M) AS NADGODZINY50," + 
                "SUM(NADGODZINY100_G * 60 + NADGODZINY100_M) AS NADGODZINY100," +
                "SUM(SWIETA_G * 60 + SWIETA_M) AS SWIETA," +
                "SUM(DNI_WOLNE_G * 60 + DNI_WOLNE_M) AS DNI_WOLNE," +
                "SUM(NOCKI_G * 60 + NOCKI_M) AS NOCKI," +
                "SUM(DUZYR_G * 60 + DUZYR_M) AS DUZYR," +
                "SUM(MLODOCIANY_G * 60 + MLODOCIANY_M) AS MLODOCIANY," +
                "SUM(INNE_G * 60 + INNE_M) AS INNE," +
                "SUM(PRZERWA_G * 60 + PRZERWA_M) AS PRZERWA," +
                "SUM(PLATNA_OPIEKA_DZIECKO_G * 60 + PLATNA_OPIEKA_DZIECKO_M) AS PLATNA_OPIEKA_DZIECKO," +
                "SUM(SILA_WYZSZA_G * 60 + SILA_WYZSZA_M) AS SILA_WYZSZA",
                "OBECNOSC_DZIEN", string.Format("ID_OBECNOSC = {0}", Id), "", "");
            int normatywna = 0;
            // Minutes are split back into hours and minutes: 9615 minutes gives 160 h (9615 / 60)
            // and 15 min (9615 % 60). The total fields below get the same value as the actual
            // time.
            this["ILOSC_FAKTYCZNA_G"].Value = Utils.ToInt(row["ILOSC_FAKTYCZNA"]) / 60;
            this["ILOSC_FAKTYCZNA_M"].Value = Utils.ToInt(row["ILOSC_FAKTYCZNA"]) % 60;
            this["ILOSC_CALKOWITA_G"].Value = Utils.ToInt(row["ILOSC_FAKTYCZNA"]) / 60;
            this["ILOSC_CALKOWITA_M"].Value = Utils.ToInt(row["ILOSC_FAKTYCZNA"]) % 60;
            this["NADGODZINY50_G"].Value = Utils.ToInt(row["NADGODZINY50"]) / 60;
            this["NADGODZINY50_M"].Value = Utils.ToInt(row["NADGODZINY50"]) % 60;
            this["NADGODZINY100_G"].Value = Utils.ToInt(row["NADGODZINY100"]) / 60;
            this["NADGODZINY100_M"].Value = Utils.ToInt(row["NADGODZINY100"]) % 60;
            this["SWIETA_G"].Value = Utils.ToInt(row["SWIETA"]) / 60;
            this["SWIETA_M"].Value = Utils.ToInt(row["SWIETA"]) % 60;
            this["DNI_WOLNE_G"].Value = Utils.ToInt(row["DNI_WOLNE"]) / 60;
            this["DNI_WOLNE_M"].Value = Utils.ToInt(row["DNI_WOLNE"]) % 60;
            this["NOCKI_G"].Value = Utils.ToInt(row["NOCKI"]) / 60;
            this["NOCKI_M"].Value = Utils.ToInt(row["NOCKI"]) % 60;
            this["DUZYR_G"].Value = Utils.ToInt(row["DUZYR"]) / 60;
            this["DUZYR_M"].Value = Utils.ToInt(row["DUZYR"]) % 60;
            this["MLODOCIANY_G"].Value = Utils.ToInt(row["MLODOCIANY"]) / 60;
            this["MLODOCIANY_M"].Value = Utils.ToInt(row["MLODOCIANY"]) % 60;
            this["INNE_G"].Value = Utils.ToInt(row["INNE"]) / 60;
            this["INNE_M"].Value = Utils.ToInt(row["INNE"]) % 60;
            this["PRZERWA_G"].Value = Utils.ToInt(row["PRZERWA"]) / 60;
            this["PRZERWA_M"].Value = Utils.ToInt(row["PRZERWA"]) % 60;
            this["PLATNA_OPIEKA_DZIECKO_G"].Value = Utils.ToInt(row["PLATNA_OPIEKA_DZIECKO"]) / 60;
            this["PLATNA_OPIEKA_DZIECKO_M"].Value = Utils.ToInt(row["PLATNA_OPIEKA_DZIECKO"]) % 60;
            this["SILA_WYZSZA_G"].Value = Utils.ToInt(row["SILA_WYZSZA"]) / 60;
            this["SILA_WYZSZA_M"].Value = Utils.ToInt(row["SILA_WYZSZA"]) % 60;
            // Day rows are joined to NIEOBECNOSC so each row carries up to two counter names,
            // IDENTYFIKATOR and WSPOLNY, and each name is used as a field name on this record.
            DataTable dtNieobecnosc = DataBase.Select("OD.*, N.IDENTYFIKATOR, N.WSPOLNY", "OBECNOSC_DZIEN OD LEFT OUTER JOIN NIEOBECNOSC N ON N.ID_NIEOBECNOSC = OD.ID_NIEOBECNOSC", string.Format("OD.ID_OBECNOSC = {0}", Id), "", "", 0, 0);
            // The first pass zeroes every counter that the second pass will increment, so counting
            // starts from zero and does not add onto totals left by an earlier save. A field named
            // by several rows is simply zeroed again.
            foreach (DataRow dr in dtNieobecnosc.Rows)
            {
                string s = dr["IDENTYFIKATOR"].ToString();
                string t = dr["WSPOLNY"].ToString();
                if (!string.IsNullOrEmpty(s))
                {
                    this[s].Value = 0;
                }
                if (!string.IsNullOrEmpty(t))
                {
                    this[t].Value = 0;
                }
            }
            int chorobowe = 0;
            int dniHarmonogramu = 0;
            DataRow umowa = DataBase.TopSelect("U.*", "OBECNOSC O LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = O.ID_UMOWA", string.Format("O.ID_OBECNOSC = {0}", Id), "", "");
            int urlopWypoczynkowyNaZadanie = 0;

            foreach (DataRow dr in dtNieobecnosc.Rows)
            {
                string s = dr["IDENTYFIKATOR"].ToString();
                string t = dr["WSPOLNY"].ToString();
                if (!string.IsNullOrEmpty(s))
                {
                    this[s].Value = this[s].AsInt + 1;
                }
                if (!string.IsNullOrEmpty(t))
                {
                    this[t].Value = this[t].AsInt + 1;
                }
                // Norm minutes add up only for day types that RodzajNieobecnosci.DzienWolnyOdPracy
                // does not report as days off.
                bool dzienWolny = RodzajNieobecnosci.DzienWolnyOdPracy(dr["ID_NIEOBECNOSC"]);
                if (!dzienWolny)
                {
                    normatywna += (Utils.ToInt(dr["ILOSC_NORMATYWNA_G"]) * 60) + Utils.ToInt(dr["ILOSC_NORMATYWNA_M"]);
                }
                int idKalendarz = 0;
                int idHarmonogram = 0;
                // Without a contract no day counts as a working day, so the offset counter, the
                // schedule days and the sick days all stay at zero.
                bool dzienPracy = umowa != null && KalendarzPracy.DzienRoboczyWedlugHarmonogramu(umowa, Utils.ToDate(dr["DATA"]), out DateTime od, out DateTime _, out idKalendarz, out idHarmonogram);
                if (Utils.ToInt(dr["ID_NIEOBECNOSC"]) == RodzajNieobecnosci.DzienWolnyZaSobote & dzienPracy)
                {
                    urlopWypoczynkowyNaZadanie++;
                }
                if (!dzienWolny & dzienPracy)
                {
                    // A working day that is not a day off counts toward NORMATYWNA_ILOSC_DNI only
                    // when either of the last two out values from the schedule check is above
                    // zero.
                    if (idKalendarz > 0 || idHarmonogram > 0)
                    {
                        dniHarmonogramu++;
                    }
                }
                // Sick days count only rows whose WSPOLNY is exactly CHOROBOWE and that fall on a
                // working day by the schedule.
                if (t == "CHOROBOWE" & dzienPracy)
                {
                    chorobowe++;
                }
            }
            // For contracts accepted by Umowa.Praca, the norm and the day count are cut for the
            // month's Saturday holidays that DzienWolnyZaSobote days have not already offset.
            // Example: a daily norm of 8 h, 2 such holidays and 1 offset day give swieta50 = 1 and
            // korektaGodzin = 8 × 60 × 1 = 480. A norm of 10080 minutes then becomes 9600, and 21
            // days become 20; both results are floored at zero.
            if (umowa != null && Umowa.Praca(umowa["ID_ZATRUDNIENIE"]))
            {
                // The month is taken from the first day row's date, or from ROK and MIESIAC when
                // the record has no day rows.
                DateTime baza = dtNieobecnosc.Rows.Count > 0 ? Utils.ToDate(dtNieobecnosc.Rows[0]["DATA"]) : new DateTime(this["ROK"].AsInt, this["MIESIAC"].AsInt, 1);
                int swieta = KalendarzPracy.LiczbaSwiatWSobote(baza.Year, baza.Month);
                int swieta50 = Math.Max(0, swieta - urlopWypoczynkowyNaZadanie);
                int korektaGodzin = (int)Math.Round(KalendarzPracy.NormatywnaLiczbaGodzinCzasuPracy(umowa) * 60M * swieta50, MidpointRounding.AwayFromZero);
                normatywna = Math.Max(0, normatywna - korektaGodzin);
                dniHarmonogramu = Math.Max(0, dniHarmonogramu - swieta50);
            }
            this["ILOSC_NORMATYWNA_G"].Value = normatywna / 60;
            this["ILOSC_NORMATYWNA_M"].Value = normatywna % 60;
            this["NORMATYWNA_ILOSC_DNI"].Value = dniHarmonogramu;
            this["NIEZDOLNOSC_ROBOCZE"].Value = chorobowe;
        }

        protected override void SaveData()
        {
            // Recalculating first makes the saved totals match the day rows as they stand at the
            // moment of saving.
            Przelicz();
            base.SaveData();
        }
	}
}
