/*
 * Defines the list views (grids) for the accounting module: cash and bank operations, passenger
 * cars, routes, the vehicle mileage log, monthly vehicle running costs, cost descriptions and
 * owners. Each constructor sets the source table, sort order, title, icon and the editor type the
 * grid opens. It then registers columns, sum rows and the default visible columns, and for some
 * views a date tree and a list tree on the left for filtering. Only the cash/bank view overrides
 * loading, so that it can compute its three totals itself after the base class fills DataTable.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia
{
    namespace Ksiegowosc
    {
        /// <summary>
        /// Grid over KASABANK, newest operation first. Rows open in EditorKasaBank, which on save
        /// zeroes whichever amount the operation type does not use.
        /// </summary>
        public class BrowserKasaBank : Browser
        {
            public BrowserKasaBank()
            {
                // Wymagane
                TableName = "KASABANK";
                Title = "Kasa i bank";
                ImageFileName = "ksiega.png";
                SortColumn = "DATA_OPERACJI";
                SortDescending = true;

                Editor = typeof(EditorKasaBank);

                // Kolumny danych
                AddColumn("Rodzaj operacji", "RODZAJ", new RodzajOperacjiKasaBank());
                AddColumn("Data operacji", "DATA_OPERACJI", GridColumnType.Date);
                AddColumn("Identyfikator", "IDENTYFIKATOR", GridColumnType.String);
                AddColumn("Skrót", "SKROT", GridColumnType.String);
                AddColumn("Nadawca / odbiorca", "NADAWCA", GridColumnType.TrimmedString);
                AddColumn("Adres", "ADRES", GridColumnType.TrimmedString);
                AddColumn("Tytuł", "TYTUL", GridColumnType.TrimmedString);
                AddColumn("Winien [zł]", "KWOTA_WN", GridColumnType.Currency);
                AddColumn("Ma [zł]", "KWOTA_MA", GridColumnType.Currency);

                // Podsumowania
                AddSum("Saldo", "", "zł");
                AddSum("Suma Wn", "KWOTA_WN", "zł");
                AddSum("Suma Ma", "KWOTA_MA", "zł");

                // Domyślny wybór kolumn
                SetDefaultVisible("RODZAJ, DATA_OPERACJI, IDENTYFIKATOR, NADAWCA, TYTUL, KWOTA_WN, KWOTA_MA");

                // Kontrolki filtrów w drzewku
                SetLeftTopTreeDate("Daty operacji", "DATA_OPERACJI", "KASABANK");
                SetLeftBottomTreeList("Rodzaje operacji", "RODZAJ", "KASABANK");
            }

            /// <summary>
            /// Recomputes the three sums from the rows base.OpenGrid loaded, replacing whatever
            /// values the sum rows held before.
            /// </summary>
            public override void OpenGrid()
            {
                base.OpenGrid();
                // With no table loaded there is nothing to total, and the sums are left as they
                // were.
                if (DataTable == null)
                {
                    return;
                }
                decimal wn = 0;
                decimal ma = 0;
                // Both sides are accumulated in decimal across every loaded row.
                foreach (DataRow wiersz in DataTable.Rows)
                {
                    wn += Utils.ToDecimal(wiersz["KWOTA_WN"]);
                    ma += Utils.ToDecimal(wiersz["KWOTA_MA"]);
                }
                // Balance is Ma minus Wn. For rows totalling Wn 100.00 and Ma 250.00, Saldo is
                // 150.00, Suma Wn is 100.00 and Suma Ma is 250.00.
                GridSums[0].Value = ma - wn;
                GridSums[1].Value = wn;
                GridSums[2].Value = ma;
            }
        }

        /// <summary>
        /// Grid of cars in POJAZD, ordered by IDENTYFIKATOR. EditorKilometrowka and
        /// EditorKilometrowkaKoszt open it to pick a vehicle.
        /// </summary>
        public class BrowserPojazdy : Browser
        {
            public BrowserPojazdy()
            {
                TableName = "POJAZD";
                SortColumn = "IDENTYFIKATOR";
                Title = "Samochody osobowe";
                ImageFileName = "ksiega.png";

                Editor = typeof(EditorPojazd);

                AddColumn("Identyfikator", "IDENTYFIKATOR");
                AddColumn("Marka", "MARKA");
                AddColumn("Nr rejestracyjny", "REJESTRACJA");
                AddColumn("Pojemność [cm3]", "POJEMNOSC", GridColumnType.Number);
                AddColumn("Stawka [zł/km]", "STAWKA", GridColumnType.Decimal);
                AddColumn("Odliczaj VAT", "ODLICZ_VAT", GridColumnType.Yes);
                // CENA_ZAKUPU is available but is left out of the default visible set below.
                AddColumn("Cena zakupu [zł]", "CENA_ZAKUPU", GridColumnType.Decimal);

                SetDefaultVisible("IDENTYFIKATOR, MARKA, REJESTRACJA, POJEMNOSC, STAWKA, ODLICZ_VAT");
            }
        }

        /// <summary>
        /// Grid of saved routes in TRASA, which EditorKilometrowka uses as the lookup for its Trasa
        /// field.
        /// </summary>
        public class BrowserTrasy : Browser
        {
            public BrowserTrasy()
            {
                TableName = "TRASA";
                SortColumn = "IDENTYFIKATOR";
                Title = "Trasy";
                ImageFileName = "ksiega.png";

                Editor = typeof(EditorTrasa);

                AddColumn("Identyfikator", "IDENTYFIKATOR");
                AddColumn("Trasa", "TRASA");
                AddColumn("Cel wyjazdu", "CEL", GridColumnType.TrimmedString);
                AddColumn("Droga [km]", "DROGA", GridColumnType.RealNumber);

                SetDefaultVisible("IDENTYFIKATOR, TRASA, CEL, DROGA");
            }
        }

        /// <summary>
        /// Mileage log grid, newest trip first, with totals for distance and value.
        /// </summary>
        public class BrowserKilometrowka : Browser
        {
            public BrowserKilometrowka()
            {
                TableName = "KILOMETROWKA";
                SortColumn = "DATA";
                SortDescending = true;
                Title = "Ewidencja przebiegu pojazdu osobowego";
                ImageFileName = "ksiega.png";

                Editor = typeof(EditorKilometrowka);

                AddColumn("LP", "LP", GridColumnType.Number);
                AddColumn("Data", "DATA", GridColumnType.Date);
                // This column is taken from the POJAZD table rather than KILOMETROWKA. The default
                // list below names it POJAZD_IDENTYFIKATOR, so keep the two in step.
                AddColumn("Pojazd", "IDENTYFIKATOR", "POJAZD", GridColumnType.String);
                AddColumn("Trasa", "TRASA", GridColumnType.String);
                AddColumn("Cel wyjazdu", "CEL", GridColumnType.TrimmedString);
                AddColumn("Kierowca", "NAZWISKO", GridColumnType.String);
                AddColumn("Licznik początek", "LICZNIK_POCZATEK", GridColumnType.Number);
                AddColumn("Licznik koniec", "LICZNIK_KONIEC", GridColumnType.Number);
                AddColumn("Droga [km]", "DROGA", GridColumnType.RealNumber);
                AddColumn("Stawka [zł/km]", "STAWKA", GridColumnType.Decimal);
                AddColumn("Wartość [zł]", "WARTOSC", GridColumnType.Decimal);
                AddColumn("Uwagi", "UWAGI", GridColumnType.TrimmedString);

                // These sums name their source columns and OpenGrid is not overridden here, so the
                // totals come from the base class.
                AddSum("Razem km", "DROGA", "km");
                AddSum("Razem wartość", "WARTOSC", "zł");

                SetDefaultVisible("LP, DATA, POJAZD_IDENTYFIKATOR, TRASA, CEL, DROGA, STAWKA, WARTOSC");

                SetLeftTopTreeDate("Daty przejazdów", "DATA", "KILOMETROWKA");
                // The vehicle list tree reads POJAZD and is tied to EditorPojazd, the same editor
                // BrowserPojazdy opens.
                SetLeftBottomTreeList("Pojazdy", "IDENTYFIKATOR", "POJAZD", "", "", "ksiega.png", typeof(EditorPojazd));
            }
        }

        /// <summary>
        /// Grid of vehicle running costs in KILOMETROWKA_KOSZTY, newest first. The vehicle column
        /// is joined from POJAZD in the same way as in the mileage grid.
        /// </summary>
        public class BrowserKilometrowkaKoszty : Browser
        {
            public BrowserKilometrowkaKoszty()
            {
                TableName = "KILOMETROWKA_KOSZTY";
                SortColumn = "DATA";
                SortDescending = true;
                Title = "Miesięczne zestawienie kosztów eksploatacji pojazdu osobowego";
                ImageFileName = "ksiega.png";

                Editor = typeof(EditorKilometrowkaKoszt);

                AddColumn("LP", "LP", GridColumnType.Number);
                AddColumn("Data", "DATA", GridColumnType.Date);
                AddColumn("Pojazd", "IDENTYFIKATOR", "POJAZD", GridColumnType.String);
                AddColumn("Numer dokumentu", "NUMER", GridColumnType.String);
                AddColumn("Opis", "OPIS", GridColumnType.TrimmedString);
                AddColumn("Wartość [zł]", "WARTOSC", GridColumnType.Decimal);
                // ID_REJESTRVAT is listed but is not part of the default visible set.
                AddColumn("ID rejestru VAT", "ID_REJESTRVAT", GridColumnType.Integer);

                AddSum("Razem koszty", "WARTOSC", "zł");

                SetDefaultVisible("LP, DATA, POJAZD_IDENTYFIKATOR, NUMER, OPIS, WARTOSC");

                SetLeftTopTreeDate("Daty kosztów", "DATA", "KILOMETROWKA_KOSZTY");
                SetLeftBottomTreeList("Pojazdy", "IDENTYFIKATOR", "POJAZD", "", "", "ksiega.png", typeof(EditorPojazd));
            }
        }

        /// <summary>
        /// Dictionary of cost descriptions that EditorKilometrowkaKoszt offers in its Opis lookup.
        /// </summary>
        public class BrowserKilometrowkaKosztyOpisy : Browser
        {
            public BrowserKilometrowkaKosztyOpisy()
            {
                TableName = "KILOMETROWKA_KOSZTY_OPIS";
                SortColumn = "OPIS";
                Title = "Rodzaje kosztów eksploatacji pojazdu";
                ImageFileName = "ksiega.png";

                Editor = typeof(EditorKilometrowkaKosztOpis);

                AddColumn("Opis", "OPIS", GridColumnType.TrimmedString);
            }
        }

        /// <summary>
        /// Grid of owners in WLASCICIEL, ordered by name.
        /// </summary>
        public class BrowserWspolnicy : Browser
        {
            public BrowserWspolnicy()
            {
                // Wymagane
                TableName = "WLASCICIEL";
                Title = "Właściciele";
                ImageFileName = "groupofusers.png";
                SortColumn = "NAZWISKOIMIE";
                Editor = typeof(EditorWspolnik);
                // Kolumny danych
                AddColumn("NIP", "NIP", GridColumnType.String);
                AddColumn("PESEL", "PESEL", GridColumnType.String);
                AddColumn("Data urodzenia", "DATA_URODZENIA", GridColumnType.Date);
                AddColumn("Nazwisko i imię", "NAZWISKOIMIE", GridColumnType.String);
                AddColumn("Ulica, nr budynku, nr lokalu", "ADRES", GridColumnType.String);
                AddColumn("Kod pocztowy", "KOD", GridColumnType.String);
                AddColumn("Miejscowość", "MIEJSCOWOSC", GridColumnType.String);
                // UDZIALY is shown as a real number, matching the percentage field in
                // EditorWspolnik.
                AddColumn("Udziały [%]", "UDZIALY", GridColumnType.RealNumber);

                // Domyślny wybór kolumn
                SetDefaultVisible("NAZWISKOIMIE, UDZIALY");
            }
        }
    }
}
