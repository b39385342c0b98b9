/*
 * Base browser for bookkeeping registers that shows only the records of one period of a date
 * column. The period kind (month, quarter or whole year) is read from the settings section in
 * sekcjaUstawienOkresu. UstawDane and the other setters must run before Create, which reads the
 * date column, sum flag and section to build the year/period menu and the sums. The chosen period
 * lives in rok and okres and is saved per period kind by ZapiszOkres. BeforeOpen turns it into the
 * grid filter and the open/closed status kept in Okresy, and after a paste into an LP-numbered
 * table, Numerator renumbers the affected period.
 */
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Klasa do zarządzania koejnymi okresami w module księgowym.
    /// </summary>
    public class WidokKsiegowy : Galnevex.Library.Browser
    {
        /// <summary>
        /// Name of the date column: it feeds the period condition, the year range of the menu and
        /// the date handed to Numerator.
        /// </summary>
        private string filtr;

        private string sortowanie;

        private int rodzajNumeracji;

        private bool lp;

        private bool suma;

        private int rok;

        /// <summary>
        /// Period within rok: month 1–12, quarter 1–4, or always 1 in yearly mode.
        /// </summary>
        private int okres;

        /// <summary>
        /// Kind of period passed to Okresy when checking or changing the open state; stays 1 unless
        /// UstawRodzajPodatkuOkresu changes it.
        /// </summary>
        private int rodzajPodatkuOkresu = 1;

        private string sekcjaUstawienOkresu = "Ksiega";

        private OkresKsiegowy okresKsiegowy;

        private string warunekSumy = "";

        /// <summary>
        /// Year menu; each year holds one option per period whose Tag is year*100 + period.
        /// </summary>
        private Galnevex.Library.Options lata;

        private Okresy okresy;

        /// <summary>
        /// Open/close option whose caption and icon BeforeOpen flips to match the current state.
        /// </summary>
        private Galnevex.Library.Option okresPrzycisk;

        /// <summary>
        /// Monthly mode and any unlisted OkresKsiegowy value fall to the default of 12 periods.
        /// </summary>
        private int LiczbaOkresow
        {
            get
            {
                switch (okresKsiegowy)
                {
                    case OkresKsiegowy.Kwartalny:
                        return 4;
                    case OkresKsiegowy.Roczny:
                        return 1;
                    default:
                        return 12;
                }
            }
        }

        private string NazwaOkresu
        {
            get
            {
                switch (okresKsiegowy)
                {
                    case OkresKsiegowy.Kwartalny:
                        return "kwartał";
                    case OkresKsiegowy.Roczny:
                        return "rok";
                    default:
                        return "miesiąc";
                }
            }
        }

        private string NazwaOkresuZDuzymZnakiem
        {
            // Capitalises only the first letter, e.g. "kwartał" becomes "Kwartał", for the
            // information panel label.
            get { return NazwaOkresu.Substring(0, 1).ToUpper() + NazwaOkresu.Substring(1); }
        }

        private string MiesiaceKwartalu(int kwartal)
        {
            int pierwszyMiesiacKwartalu = ((kwartal - 1) * 3) + 1;
            return string.Format("{0}, {1}, {2}", pierwszyMiesiacKwartalu, pierwszyMiesiacKwartalu + 1, pierwszyMiesiacKwartalu + 2);
        }
        /// <summary>
        /// Ostatni miesiąc okresu.
        /// </summary>
        protected int OstatniMiesiacOkresu
        {
            // Quarter 2 ends in month 6, yearly mode always ends in 12, and monthly mode returns
            // the month itself.
            get
            {
                if (okresKsiegowy == OkresKsiegowy.Kwartalny)
                    return okres * 3;
                else if (okresKsiegowy == OkresKsiegowy.Roczny)
                    return 12;
                else
                    return okres;
            }
        }

        /// <summary>
        /// Wyznacza warunek okresu na podstawie ustalonych wcześniej stanu.
        /// </summary>
        /// <param name="poleDaty">Pole daty dla, którego ma być zadany warunek.</param>
        /// <param name="rok">Rok.</param>
        /// <param name="okres">Kwartał lub miesiąc.</param>
        /// <returns>Warunek.</returns>
        protected string WarunekOkresu(string poleDaty, int rok, int okres)
        {
            // Uses the okres parameter, not the field. For quarter 2 on column D in quarterly
            // mode, the result is YEAR(D) = rok combined with MONTH(D) IN (4, 5, 6).
            string warunek = string.Format("YEAR({0}) = {1}", poleDaty, rok);

            if (okresKsiegowy == OkresKsiegowy.Kwartalny)
                return DataFunctions.And(warunek, "MONTH(" + poleDaty + ") IN (" + MiesiaceKwartalu(okres) + ")");
            else if (okresKsiegowy == OkresKsiegowy.Roczny)
                return warunek;
            else
                return DataFunctions.And(warunek, string.Format("MONTH({0}) = {1}", poleDaty, okres));
        }
        /// <summary>
        /// Zwraca stan okresu dla danego miesiąca.
        /// </summary>
        /// <param name="rodzaj">Rodzaj okresu (sprzedaży, zakupu, VAT miesięczny lub VAT kwartalny).</param>
        /// <param name="data">Data.</param>
        /// <returns>True gdy okres otwarty, False gdy okres zamknięty.</returns>
        protected bool OkresOtwarty(int rodzaj, System.DateTime data)
        {
            // Yearly mode counts every date as open; otherwise the date is mapped to its quarter
            // or month and checked in Okresy.
            if (okresKsiegowy == OkresKsiegowy.Kwartalny)
                return okresy.KwartalOtwarty(rodzaj, data.Year, Utils.MonthToQuarter(data.Month));
            else if (okresKsiegowy == OkresKsiegowy.Roczny)
                return true;
            else
                return okresy.MiesiacOtwarty(rodzaj, data.Year, data.Month);
        }

        protected bool BiezacyOkresOtwarty(int rodzaj)
        {
            if (okresKsiegowy == OkresKsiegowy.Kwartalny)
                return okresy.KwartalOtwarty(rodzaj, rok, okres);
            else if (okresKsiegowy == OkresKsiegowy.Roczny)
                return true;
            else
                return okresy.MiesiacOtwarty(rodzaj, rok, okres);
        }

        private void ZmienStanOkresu(int rodzaj, bool zamkniety)
        {
            // Yearly mode has no branch, so opening or closing in that mode leaves Okresy
            // unchanged.
            if (okresKsiegowy == OkresKsiegowy.Kwartalny)
                okresy.ZmienStanKwartalu(rodzaj, rok, okres, zamkniety);
            else if (okresKsiegowy == OkresKsiegowy.Miesieczny)
                okresy.ZmienStanMiesiaca(rodzaj, rok, okres, zamkniety);
        }
        /// <summary>
        /// Ustawia okres na podstawie podanej daty.
        /// </summary>
        protected void UstawOkres(System.DateTime data)
        {
            rok = data.Year;
            okres = okresKsiegowy == OkresKsiegowy.Kwartalny ? Utils.MonthToQuarter(data.Month) : data.Month;
            // Yearly mode has a single period, so the month just assigned is replaced by 1.
            if (okresKsiegowy == OkresKsiegowy.Roczny)
                okres = 1;
            // Saving also refreshes the check marks in the year menu.
            ZapiszOkres();
        }

        private string OpisOkresu(int okres)
        {
            switch (okresKsiegowy)
            {
                case OkresKsiegowy.Kwartalny:
                    return Utils.ToQuarterString(okres);
                case OkresKsiegowy.Roczny:
                    return "Cały rok";
                default:
                    return Utils.ToMonthString(okres);
            }
        }
        /// <summary>
        /// Metoda określająca nazwy kolumn, które mają się wyświetlać w przeglądarce danych i sposób ich ułożenia (wywoływana jest automatycznie przez program).
        /// </summary>
        protected override void Create()
        {
            // The simplified view skips all period setup, so lata, okresy and okresPrzycisk stay
            // unset; BeforeOpen skips the same work for it.
            if (JestWidokUproszczony)
                return;

            okresy = new Okresy();
            // The stored year and period default to the current date. The keys include the period
            // kind's name, so each kind remembers its own position.
            okresKsiegowy = (OkresKsiegowy) Settings.ReadInt(sekcjaUstawienOkresu, "Rodzaj");
            rok = Settings.ReadInt("VAT", "Rok" + okresKsiegowy.ToString(), System.DateTime.Now.Year);
            okres = Settings.ReadInt("VAT", "Okres" + okresKsiegowy.ToString(), okresKsiegowy == OkresKsiegowy.Kwartalny ? (int)Utils.MonthToQuarter(System.DateTime.Now.Month) : System.DateTime.Now.Month);
            // A quarterly okres above 4 is treated as a month and converted to its quarter.
            if (okresKsiegowy == OkresKsiegowy.Kwartalny && okres > 4)
                okres = Utils.MonthToQuarter(okres);
            if (okresKsiegowy == OkresKsiegowy.Roczny)
                okres = 1;

            // Sums cover only the currency columns already present in GridColumns at this point,
            // each filtered by WarunekSumy, which therefore must be set beforehand.
            if (suma)
            {
                foreach (GridColumn gridColumn in this.GridColumns)
                {
                    if (gridColumn.GridColumnType == GridColumnType.Currency ||
                        gridColumn.GridColumnType == GridColumnType.TwoDigitsCurrency)
                    {
                        this.AddSum(gridColumn.Caption, gridColumn.ColumnName, "zł", WarunekSumy);
                    }
                }
            }
            //ostatnie lata:
            System.Data.DataRow dataRow = null;
            // The menu spans the earliest to the latest year found in the whole table. With no
            // date column, an empty table or NULL results, it holds only the current year.
            if (!string.IsNullOrEmpty(filtr))
                dataRow = DataBase.TopSelect("YEAR(MIN(" + filtr + ")) AS ROK_OD, YEAR(MAX(" + filtr + ")) AS ROK_DO", TableName);
            int rokOd;
            int rokDo;
            rokOd = System.DateTime.Now.Year;
            rokDo = System.DateTime.Now.Year;
            if (dataRow != null && !(dataRow["ROK_OD"] is System.DBNull) && !(dataRow["ROK_DO"] is System.DBNull))
            {
                rokOd = Utils.ToInt(dataRow["ROK_OD"]);
                rokDo = Utils.ToInt(dataRow["ROK_DO"]);
            }
            lata = new Galnevex.Library.Options();
            for (int i = rokOd; i <= rokDo; i++)
            {
                Galnevex.Library.Options miesiace = new Galnevex.Library.Options();
                for (int j = 1; j <= LiczbaOkresow; j++)
                    miesiace.Add(UstawOkresClick, OpisOkresu(j), "", "", "", "", false).Tag = i * 100 + j;
                lata.Add(miesiace, i.ToString(), "", "", "", "", false);
            }
            ZaznaczOkres();
            this.AddOption(PoprzedniClick, "", "back.png", "Poprzedni okres", "Control,Left");
            this.AddOption(lata, "Zmień " + NazwaOkresu, "calendar.png");
            this.AddOption(NastepnyClick, "", "forward.png", "Kolejny okres", "Control,Right");
            this.AddOptionSeparator();
            // This caption is provisional; BeforeOpen replaces it according to the period's state.
            okresPrzycisk = this.AddOption(OtworzZamknijClick, "Otwórz " + NazwaOkresu, "lock.png");
        }

        private void ZaznaczOkres()
        {
            foreach (Galnevex.Library.Option rok in lata)
            {
                // Checks the year whose caption equals rok and, only inside that year, the period
                // whose Tag % 100 equals okres.
                rok.Check = this.rok == Utils.ToInt(rok.Caption);
                foreach (Galnevex.Library.Option okres in rok.Options)
                    okres.Check = (this.okres == Utils.ToInt(okres.Tag) % 100) &&
                        this.rok == Utils.ToInt(rok.Caption);
            }
        }

        private void ZapiszOkres()
        {
            ZaznaczOkres();
            // These keys are the ones Create reads, so the next Create restores this position.
            Settings.WriteInt("VAT", "Rok" + okresKsiegowy.ToString(), rok);
            Settings.WriteInt("VAT", "Okres" + okresKsiegowy.ToString(), okres);
        }
        /// <summary>
        /// Sposób obsługi zdarzenia - naciśnięcia opcji poprzedni (Nowy stan wyliczany jest na podstawie bieżącego).
        /// </summary>
        protected void PoprzedniClick(object sender, System.EventArgs e)
        {
            // Stepping back from period 1 wraps to the last period of the previous year; in yearly
            // mode this just moves one year back.
            okres--;

            if (okres == 0)
            {
                switch (okresKsiegowy)
                {
                    case OkresKsiegowy.Miesieczny:
                        okres = 12;
                        break;
                    case OkresKsiegowy.Kwartalny:
                        okres = 4;
                        break;
                    case OkresKsiegowy.Roczny:
                        okres = 1;
                        break;
                }
                rok--;
            }

            ZapiszOkres();
            this.Open();
        }
        /// <summary>
        /// Sposób obsługi zdarzenia - naciśnięcia opcji następny (Nowy stan wyliczany jest na podstawie bieżącego).
        /// </summary>
        protected void NastepnyClick(object sender, System.EventArgs e)
        {
            okres++;

            // The bounds 13, 5 and 2 are one past the last period of each mode; reaching them
            // wraps to period 1 of the next year.
            if ((okresKsiegowy == OkresKsiegowy.Miesieczny && okres == 13) || 
                (okresKsiegowy == OkresKsiegowy.Kwartalny && okres == 5) ||
                (okresKsiegowy == OkresKsiegowy.Roczny && okres == 2))
            {
                okres = 1;
                rok++;
            }

            ZapiszOkres();
            this.Open();
        }

        protected void UstawOkresClick(object sender, System.EventArgs e)
        {
            // The sender is a period option from Create's menu, whose Tag holds the packed
            // year*100 + period value.
            Galnevex.Library.Option option = sender as Galnevex.Library.Option;
            option.Check = true;
            rok = (int)option.Tag / 100;
            okres = (int)option.Tag % 100;
            ZapiszOkres();
            this.Open();
        }

        protected void OtworzZamknijClick(object sender, System.EventArgs e)
        {
            bool okresOtwarty = BiezacyOkresOtwarty(rodzajPodatkuOkresu);
            string akcja = okresOtwarty ? "zamknąć" : "otworzyć";
            // Declining the confirmation returns with the period state untouched.
            if (!Controller.QuestionYesNo(string.Format("Czy chcesz {0} {1} {2} {3}?", akcja, NazwaOkresu, OpisOkresu(okres), rok)))
                return;

            // The current state is inverted: an open period is closed and a closed one is
            // reopened.
            if (okresOtwarty)
                ZmienStanOkresu(rodzajPodatkuOkresu, true);
            else
                ZmienStanOkresu(rodzajPodatkuOkresu, false);
            this.Open();
        }
        /// <summary>
        /// Ustawia warunki filtrowania i sortowania i numeracji danych (wywoływana automatycznie przez program).
        /// </summary>
        protected void UstawDane(string tabela, string filtr, string sortowanie, int rodzajNumeracji, bool lp, bool suma)
        {
            // With LP numbering the grid is locked to sort by LP, while sortowanie is still stored
            // so Numerator can order rows when renumbering.
            if (lp)
            {
                this.SortColumn = "LP";
                this.SortLocked = true;
            }
            else
                this.SortColumn = sortowanie;
            this.TableName = tabela;
            this.sortowanie = sortowanie;
            this.filtr = filtr;
            this.rodzajNumeracji = rodzajNumeracji;
            this.lp = lp;
            this.suma = suma;
        }

        protected void UstawRodzajPodatkuOkresu(int rodzajPodatku)
        {
            rodzajPodatkuOkresu = rodzajPodatku;
        }

        protected void UstawSekcjeUstawienOkresu(string sekcja)
        {
            sekcjaUstawienOkresu = sekcja;
        }

        public override void BeforeOpen()
        {
            if (!JestWidokUproszczony)
            {
                // Where-slot 10 carries the period filter and is cleared when no date column was
                // given.
                if (!string.IsNullOrEmpty(filtr))
                    this.SetWhere(10, WarunekOkresu(filtr, rok, okres));
                else
                    this.SetWhere(10, "");

                this.SetInformation("Rok", rok.ToString(), "calendar.png");
                this.SetInformation(NazwaOkresuZDuzymZnakiem, OpisOkresu(okres), "");

                // The button offers the opposite action to the current state, and the information
                // panel shows the state itself.
                if (BiezacyOkresOtwarty(rodzajPodatkuOkresu))
                {
                    okresPrzycisk.Caption = "Zamknij " + NazwaOkresu;
                    okresPrzycisk.ImageFileName = "lock.png";
                    this.SetInformation("Stan", "Otwarty", "unlock.png");
                }
                else
                {
                    okresPrzycisk.Caption = "Otwórz " + NazwaOkresu;
                    okresPrzycisk.ImageFileName = "unlock.png";
                    this.SetInformation("Stan", "Zamknięty", "lock.png");
                }
            }

            base.BeforeOpen();
        }

        public override void AfterPaste(System.Collections.ObjectModel.Collection<long> identities)
        {
            if (lp)
            {
                Numerator numerator = new Numerator();
                // The first pasted record's date selects the period to renumber, or the current
                // grid row's date if nothing was pasted; only that one period is renumbered.
                var dataRow = identities.Count > 0 ? DataBase.TopSelect("*", TableName, DataFunctions.WhereIdentity(TableName, identities[0])): null;

                System.DateTime data = dataRow != null ? Utils.ToDateTime(dataRow[filtr]) : Utils.ToDateTime(this.Row[filtr]);
                numerator.Przenumeruj(TableName, rodzajNumeracji, filtr, sortowanie, data);
            }
            base.AfterPaste(identities);
        }

        protected string WarunekSumy
        {
            get { return warunekSumy; }
            set { warunekSumy = value; }
        }

        protected int Rok
        {
            get { return rok; }
        }

        protected int Miesiac
        {
            // Returns okres unchanged, so in quarterly mode this is the quarter number and in
            // yearly mode 1.
            get { return okres; }
        }

        protected int Kwartal
        {
            // In quarterly mode okres already is the quarter; otherwise it is converted as a month
            // with Utils.MonthToQuarter.
            get { return okresKsiegowy == OkresKsiegowy.Kwartalny ? okres : Utils.MonthToQuarter(okres); }
        }

        protected OkresKsiegowy OkresKsiegowy
        {
            get { return okresKsiegowy; }
        }

        protected bool JestWidokUproszczony
        {
            // A runtime type check, so any subclass of WidokUproszczony also counts as simplified.
            get { return this is WidokUproszczony; }
        }
    }
}
