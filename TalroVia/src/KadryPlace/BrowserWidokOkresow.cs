/*
 * Shows a data browser filtered to one year and month, with buttons to step to the previous or
 * next month, a year-and-month menu and a button that flips the month's closed flag. Create builds
 * the menu and toolbar and then calls UstawOkres. Each click handler changes Rok and Miesiac or
 * the database, then calls UstawOkres and Open. UstawOkres keeps the menu checks, the row filter,
 * the status display and the saved settings in step with the current period.
 */
using System;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class BrowserWidokOkresow : Browser
    {
        private int rok;
        private int miesiac;
        private bool status;
        private Options lata;
        /// <summary>
        /// Settings section holding the remembered period; one subtitle uses Wyplaty and every
        /// other uses Okres, so each keeps its own period.
        /// </summary>
        private string sekcja;
        private Option otworzZamknij;

        protected override void Create()
        {
            if (Main.Subtitle == "Kadry i płace")
                sekcja = "Wyplaty";
            else
                sekcja = "Okres";

            // Restores the period saved by UstawOkres; when nothing is saved, the current month
            // and year are used.
            Miesiac = Settings.ReadInt(sekcja, "Miesiac", DateTime.Now.Month);
            Rok = Settings.ReadInt(sekcja, "Rok", DateTime.Now.Year);

            // The menu starts at the earliest DATA_ZATRUDNIENIA year in UMOWA; a result converting
            // to 0 falls back to the current year, so at least one year appears.
            int min = Utils.ToInt(DataBase.SimpleSelect("MIN(YEAR(DATA_ZATRUDNIENIA))", "UMOWA", "", "", ""));
            if (min == 0)
                min = DateTime.Now.Year;
            int max = DateTime.Now.Year;

            lata = new Options();
            for (int i = min; i <= max; i++)
            {
                Options miesiace = new Options();
                for (int j = 1; j <= 12; j++)
                {
                    if (i >= DateTime.Now.Year && i != DateTime.Now.Year)
                        continue;
                    // Months after today's month in the current year are skipped: with today in
                    // June 2024, the 2024 submenu ends at June.
                    if (i >= DateTime.Now.Year && j > DateTime.Now.Month)
                        continue;

                    Option option = miesiace.Add(new EventHandler(SkoczDoClick), Utils.ToMonthString(j));
                    // Packs the period as year*100+month, e.g. 2024 and 3 give 202403, which
                    // SkoczDoClick splits back apart.
                    option.Tag = i * 100 + j;
                    option.OnClick = new EventHandler(SkoczDoClick);
                }
                lata.Add(miesiace, i.ToString()).Tag = i;
            }

            AddOption(new EventHandler(PoprzedniClick), "", "poprzedni.png", "Poprzedni miesiąc", "Control,Left", "Kliknij, aby przejść do poprzedniego miesiąca");
            AddOption(lata, "Zmień miesiąc", "calendar.png");
            AddOption(new EventHandler(NastepnyClick), "", "nastepny.png", "Następny miesiąc", "Control,Right", "Kliknij, aby przejść do następnego miesiąca");
            AddOptionSeparator();
            // Must be set before the UstawOkres call below, which rewrites this button's caption
            // and icon.
            otworzZamknij = AddOption(new EventHandler(OtworzZamknijClick), "Zamknij miesiąc", "lock.png", "", "Kliknij, aby zamknąć miesiąc");

            UstawOkres();

            IsInsert = false;
            IsDelete = false;
            IsPaste = false;
        }

        private void UstawOkres()
        {
            // Checks the year whose Tag equals Rok and, only under it, the month whose Tag % 100
            // equals Miesiac.
            foreach (Option o1 in lata)
            {
                o1.Check = Utils.ToInt(o1.Tag) == Rok;
                foreach (Option o2 in o1.Options)
                    o2.Check = o1.Check && Utils.ToInt(o2.Tag) % 100 == Miesiac;
            }

            SetWhere(10, string.Format("ROK = {0} AND MIESIAC = {1}", Rok, Miesiac));
            // A false result from AktywujMiesiac is shown as a closed month, with the button
            // offering to open it.
            status = !Wynagrodzenia.AktywujMiesiac(Rok, Miesiac);

            if (status)
            {
                SetInformation("Status", "Zamknięty", "lock.png");
                otworzZamknij.Caption = "Otwórz miesiąc";
                otworzZamknij.ImageFileName = "unlock.png";
                otworzZamknij.Description = "Kliknij, aby otworzyć miesiąc";
            }
            else
            {
                SetInformation("Status", "Otwarty", "unlock.png");
                otworzZamknij.Caption = "Zamknij miesiąc";
                otworzZamknij.ImageFileName = "lock.png";
                otworzZamknij.Description = "Kliknij, aby zamknąć miesiąc";
            }
            SetInformation("Rok", Rok.ToString(), "calendar.png");
            SetInformation("Miesiąc", Utils.ToMonthString(Miesiac), "");

            Settings.WriteInt(sekcja, "Miesiac", Miesiac);
            Settings.WriteInt(sekcja, "Rok", Rok);
        }
        private void PoprzedniClick(object sender, EventArgs e)
        {
            // January wraps to December of the previous year; there is no lower limit.
            if (Miesiac == 1)
            {
                Rok--;
                Miesiac = 12;
            }
            else
                Miesiac--;
            UstawOkres();
            Open();
        }

        private void NastepnyClick(object sender, EventArgs e)
        {
            // December always goes on to January of the next year. Because && binds before ||, any
            // other month advances only when it is before today's month: with today in June 2024,
            // May 2024 moves to June but June 2024 stays.
            if (Miesiac == 12)
            {
                Rok++;
                Miesiac = 1;
            }
            else
                if (Miesiac < DateTime.Now.Month && Rok == DateTime.Now.Year || Rok < DateTime.Now.Year)
                Miesiac++;

            UstawOkres();
            Open();
        }

        private void SkoczDoClick(object sender, EventArgs e)
        {
            Option o = sender as Option;
            // Splits the option Tag: 202403 gives month 3 and year 2024.
            miesiac = Utils.ToInt(o.Tag) % 100;
            rok = Utils.ToInt(o.Tag) / 100;
            UstawOkres();
            Open();
        }

        private void OtworzZamknijClick(object sender, EventArgs e)
        {
            // Flips ZAMKNIETY in the database; UstawOkres then recomputes the status shown.
            DataBase.Command(string.Format("UPDATE MIESIAC SET ZAMKNIETY = NOT ZAMKNIETY WHERE ROK = {0} AND MIESIAC = {1}", Rok, Miesiac));
            UstawOkres();
            Open();
        }

        protected int Rok
        {
            get { return rok; }
            set { rok = value; }
        }

        protected int Miesiac
        {
            get { return miesiac; }
            set { miesiac = value; }
        }
    }
}
