/*
 * Provides the record editors opened from the grids: cash/bank operations, cars, routes, mileage
 * entries, vehicle costs, cost descriptions and owners. Each editor sets its table, description
 * column and icon and declares its fields, either in the constructor or in Create. It overrides
 * SetDefault, LoadData, ValueChanged or SaveData only where values depend on each other. The two
 * mileage editors share a settings key that remembers the last vehicle, so a new entry starts with
 * it. The mileage editor also keeps distance and value derived from the counters and the vehicle's
 * rate.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia
{
    namespace Ksiegowosc
    {
        /// <summary>
        /// Editor for one cash or bank operation. The operation type decides which of the two
        /// amounts can be filled in.
        /// </summary>
        public class EditorKasaBank : Editor
        {
            public EditorKasaBank()
            {
                TableName = "KASABANK";
                DescriptionColumnName = "IDENTYFIKATOR";
                ImageFileName = "ksiega.png";
            }

            public override void Create()
            {
                AddSection("Operacja");
                AddDataField("Rodzaj operacji", "RODZAJ", new RodzajOperacjiKasaBank(), true);
                AddDataField("Data operacji", "DATA_OPERACJI", EditorFieldType.Date, true);
                AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String);
                AddDataField("Skrót", "SKROT", EditorFieldType.String);
                AddDataField("Nadawca / odbiorca", "NADAWCA", EditorFieldType.MultilineString);
                AddDataField("Adres", "ADRES", EditorFieldType.MultilineString);
                AddDataField("Tytuł", "TYTUL", EditorFieldType.MultilineString, true);

                AddSeparator("Kwoty");
                AddDataField("Winien [zł]", "KWOTA_WN", EditorFieldType.Decimal);
                AddDataField("Ma [zł]", "KWOTA_MA", EditorFieldType.Decimal);
            }

            /// <summary>
            /// New operations start dated today with type 1, and the amount fields are enabled to
            /// match that type straight away.
            /// </summary>
            protected override void SetDefault()
            {
                this["DATA_OPERACJI"].Value = DateTime.Now.Date;
                this["RODZAJ"].Value = 1;
                UstawDostepnoscKwot();
            }

            /// <summary>
            /// Changing the type re-enables the matching amount. Other fields get only the base
            /// handling.
            /// </summary>
            protected override void ValueChanged(EditorField editorField)
            {
                base.ValueChanged(editorField);
                if (editorField.ColumnName == "RODZAJ")
                {
                    UstawDostepnoscKwot();
                }
            }

            /// <summary>
            /// A loaded record gets the same enabled side as a new one with that type.
            /// </summary>
            protected override void LoadData()
            {
                base.LoadData();
                UstawDostepnoscKwot();
            }

            /// <summary>
            /// Deposit types leave only KWOTA_MA editable and all other types leave only KWOTA_WN
            /// editable. This runs from SetDefault, LoadData and ValueChanged.
            /// </summary>
            private void UstawDostepnoscKwot()
            {
                bool wplata = RodzajOperacjiKasaBank.JestWplata(this["RODZAJ"].AsInt);
                this["KWOTA_MA"].Enabled = wplata;
                this["KWOTA_WN"].Enabled = !wplata;
            }

            /// <summary>
            /// A value typed before the type changed can remain in the now-disabled field, so the
            /// unused side is zeroed before saving. Each saved row then has one non-zero side, and
            /// the grid's Ma minus Wn balance counts it once.
            /// </summary>
            protected override void SaveData()
            {
                if (RodzajOperacjiKasaBank.JestWplata(this["RODZAJ"].AsInt))
                {
                    this["KWOTA_WN"].Value = 0;
                }
                else
                {
                    this["KWOTA_MA"].Value = 0;
                }
                base.SaveData();
            }
        }

        public class EditorPojazd : Editor
        {
            public EditorPojazd()
            {
                TableName = "POJAZD";
                DescriptionColumnName = "IDENTYFIKATOR";
                ImageFileName = "ksiega.png";

                AddSection("Dane pojazdu");
                AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
                AddDataField("Marka", "MARKA", EditorFieldType.String, true);
                AddDataField("Nr rejestracyjny", "REJESTRACJA", EditorFieldType.String, true);
                AddDataField("Pojemność silnika [cm3]", "POJEMNOSC", EditorFieldType.Number, true);
                AddDataField("Stawka za 1 km [zł]", "STAWKA", EditorFieldType.Decimal);
                AddDataField("Odliczaj VAT od kosztów eksploatacji", "ODLICZ_VAT", EditorFieldType.YesCheckBox);
                AddDataField("Cena zakupu [zł]", "CENA_ZAKUPU", EditorFieldType.Decimal);
            }

            /// <summary>
            /// A blank or whitespace-only IDENTYFIKATOR is replaced by MARKA. For example, an empty
            /// identifier with make X is saved as X.
            /// </summary>
            protected override void SaveData()
            {
                if (this["IDENTYFIKATOR"].AsString.Trim().Length == 0)
                {
                    this["IDENTYFIKATOR"].Value = this["MARKA"].AsString;
                }
                base.SaveData();
            }
        }

        /// <summary>
        /// Route editor. Its rows feed the Trasa lookup in EditorKilometrowka.
        /// </summary>
        public class EditorTrasa : Editor
        {
            public EditorTrasa()
            {
                TableName = "TRASA";
                DescriptionColumnName = "IDENTYFIKATOR";
                ImageFileName = "ksiega.png";

                AddSection("Dane podstawowe");
                AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
                AddDataField("Trasa", "TRASA", EditorFieldType.String, true);
                AddDataField("Cel wyjazdu", "CEL", EditorFieldType.MultilineString, true);
                AddDataField("Droga [km]", "DROGA", EditorFieldType.NonNegativeRealNumber2, true);
            }
        }

        /// <summary>
        /// Mileage log editor. DROGA and WARTOSC are derived here from the counters, the distance
        /// and the vehicle's rate.
        /// </summary>
        public class EditorKilometrowka : Editor
        {
            public EditorKilometrowka()
            {
                TableName = "KILOMETROWKA";
                DescriptionColumnName = "TRASA";
                ImageFileName = "ksiega.png";
            }

            public override void Create()
            {
                AddSection("Przejazd");
                AddDataField("LP", "LP", EditorFieldType.Number, false);
                AddDataField("Data", "DATA", EditorFieldType.Date, true);
                // Vehicle lookup into POJAZD by ID_POJAZD, showing IDENTYFIKATOR and using
                // BrowserPojazdy for picking.
                AddDataField("Pojazd", "ID_POJAZD", "ID_POJAZD", "IDENTYFIKATOR", "POJAZD", "", "IDENTYFIKATOR", true, typeof(BrowserPojazdy), "ID_POJAZD", false);
                // Trasa takes its text from the TRASA table through BrowserTrasy.
                AddDataField("Trasa", "TRASA", "TRASA", "TRASA", "TRASA", "", "TRASA", true, typeof(BrowserTrasy), "TRASA", true);
                AddDataField("Cel wyjazdu", "CEL", EditorFieldType.MultilineString, true);
                AddDataField("Kierowca", "NAZWISKO", EditorFieldType.String, true);

                AddSeparator("Przebieg");
                AddDataField("Licznik początek", "LICZNIK_POCZATEK", EditorFieldType.Number, true);
                AddDataField("Licznik koniec", "LICZNIK_KONIEC", EditorFieldType.Number, true);
                AddDataField("Droga [km]", "DROGA", EditorFieldType.NonNegativeRealNumber2, true);
                AddDataField("Stawka [zł/km]", "STAWKA", EditorFieldType.Decimal, true);
                AddDataField("Wartość [zł]", "WARTOSC", EditorFieldType.Decimal);
                AddDataField("Uwagi", "UWAGI", EditorFieldType.MultilineString);
            }

            /// <summary>
            /// A new entry gets the accounting date, then the last saved vehicle from settings, or
            /// else the first vehicle by IDENTYFIKATOR. If there is no vehicle at all, the field
            /// stays empty and no rate is fetched.
            /// </summary>
            protected override void SetDefault()
            {
                this["DATA"].Value = DomyslneWartosciKsiegowe.DataKsiegowa();
                long idPojazd = Settings.ReadLong("Kilometrowka", "Pojazd");
                if (idPojazd == 0)
                {
                    DataRow wiersz = DataBase.TopSelect("ID_POJAZD", "POJAZD", "", "IDENTYFIKATOR");
                    // An empty POJAZD table gives a null row, which is handled here before
                    // indexing.
                    idPojazd = Utils.ToLong(wiersz != null ? wiersz["ID_POJAZD"] : null);
                }
                if (idPojazd > 0)
                {
                    this["ID_POJAZD"].Value = idPojazd;
                    UstawStawkePojazdu();
                }
            }

            /// <summary>
            /// Order matters here. The vehicle rate or the counter distance is updated first, so
            /// PrzeliczWartosc multiplies the fresh DROGA and STAWKA.
            /// </summary>
            protected override void ValueChanged(EditorField editorField)
            {
                base.ValueChanged(editorField);
                if (editorField.ColumnName == "ID_POJAZD")
                {
                    UstawStawkePojazdu();
                }
                else if (editorField.ColumnName == "LICZNIK_POCZATEK" || editorField.ColumnName == "LICZNIK_KONIEC")
                {
                    PrzeliczDrogeZLicznika();
                }
                // This also runs for counter changes, because those may just have rewritten DROGA.
                if (editorField.ColumnName == "DROGA" || editorField.ColumnName == "STAWKA" || editorField.ColumnName == "LICZNIK_POCZATEK" || editorField.ColumnName == "LICZNIK_KONIEC")
                {
                    PrzeliczWartosc();
                }
            }

            /// <summary>
            /// The value is recomputed before saving so that WARTOSC matches DROGA times STAWKA. A
            /// valid vehicle is remembered for the next new entry, and EditorKilometrowkaKoszt
            /// reads the same setting.
            /// </summary>
            protected override void SaveData()
            {
                PrzeliczWartosc();
                if (this["ID_POJAZD"].AsLong > 0)
                {
                    Settings.WriteLong("Kilometrowka", "Pojazd", this["ID_POJAZD"].AsLong);
                }
                base.SaveData();
            }

            /// <summary>
            /// Copies the chosen car's STAWKA into the entry. With no vehicle, or no matching row,
            /// the current rate is kept.
            /// </summary>
            private void UstawStawkePojazdu()
            {
                if (this["ID_POJAZD"].AsLong <= 0)
                {
                    return;
                }
                DataRow wiersz = DataBase.TopSelect("STAWKA", "POJAZD", "ID_POJAZD = " + this["ID_POJAZD"].AsLong);
                if (wiersz != null)
                {
                    this["STAWKA"].Value = Utils.ToDecimal(wiersz["STAWKA"]);
                }
            }

            /// <summary>
            /// Distance is set only when the end counter is positive and not below the start. For
            /// example, 12000 to 12150 gives 150, while an end of 0 or 11900 leaves DROGA as typed.
            /// </summary>
            private void PrzeliczDrogeZLicznika()
            {
                int poczatek = this["LICZNIK_POCZATEK"].AsInt;
                int koniec = this["LICZNIK_KONIEC"].AsInt;
                if (koniec >= poczatek && koniec > 0)
                {
                    this["DROGA"].Value = koniec - poczatek;
                }
            }

            /// <summary>
            /// The product goes through Utils.Round2 before it is stored. For example, DROGA 150
            /// and STAWKA 0.8358 give 125.37.
            /// </summary>
            private void PrzeliczWartosc()
            {
                this["WARTOSC"].Value = Utils.Round2(this["DROGA"].AsDecimal * this["STAWKA"].AsDecimal);
            }
        }

        /// <summary>
        /// Vehicle cost editor. It shares the remembered vehicle with the mileage editor but has no
        /// derived values.
        /// </summary>
        public class EditorKilometrowkaKoszt : Editor
        {
            public EditorKilometrowkaKoszt()
            {
                TableName = "KILOMETROWKA_KOSZTY";
                DescriptionColumnName = "NUMER";
                ImageFileName = "ksiega.png";

                AddSection("Koszt");
                AddDataField("LP", "LP", EditorFieldType.Number, false);
                AddDataField("Data", "DATA", EditorFieldType.Date, true);
                AddDataField("Pojazd", "ID_POJAZD", "ID_POJAZD", "IDENTYFIKATOR", "POJAZD", "", "IDENTYFIKATOR", true, typeof(BrowserPojazdy), "ID_POJAZD", false);
                AddDataField("Numer dokumentu", "NUMER", EditorFieldType.String, true);
                // The Opis lookup reads KILOMETROWKA_KOSZTY_OPIS through
                // BrowserKilometrowkaKosztyOpisy, the dictionary that EditorKilometrowkaKosztOpis
                // maintains.
                AddDataField("Opis", "OPIS", "OPIS", "OPIS", "KILOMETROWKA_KOSZTY_OPIS", "", "OPIS", true, typeof(BrowserKilometrowkaKosztyOpisy), "OPIS", true);
                AddDataField("Wartość [zł]", "WARTOSC", EditorFieldType.Decimal, true);
                AddDataField("ID rejestru VAT", "ID_REJESTRVAT", EditorFieldType.Number);
            }

            /// <summary>
            /// Uses the same vehicle defaulting as EditorKilometrowka, without fetching a rate.
            /// </summary>
            protected override void SetDefault()
            {
                this["DATA"].Value = DomyslneWartosciKsiegowe.DataKsiegowa();
                long idPojazd = Settings.ReadLong("Kilometrowka", "Pojazd");
                if (idPojazd == 0)
                {
                    DataRow wiersz = DataBase.TopSelect("ID_POJAZD", "POJAZD", "", "IDENTYFIKATOR");
                    idPojazd = Utils.ToLong(wiersz != null ? wiersz["ID_POJAZD"] : null);
                }
                if (idPojazd > 0)
                {
                    this["ID_POJAZD"].Value = idPojazd;
                }
            }

            /// <summary>
            /// Saving with a positive vehicle ID updates the shared Kilometrowka/Pojazd setting.
            /// </summary>
            protected override void SaveData()
            {
                if (this["ID_POJAZD"].AsLong > 0)
                {
                    Settings.WriteLong("Kilometrowka", "Pojazd", this["ID_POJAZD"].AsLong);
                }
                base.SaveData();
            }
        }

        public class EditorKilometrowkaKosztOpis : Editor
        {
            public EditorKilometrowkaKosztOpis()
            {
                TableName = "KILOMETROWKA_KOSZTY_OPIS";
                DescriptionColumnName = "OPIS";
                ImageFileName = "ksiega.png";

                AddSection("Dane podstawowe");
                AddDataField("Opis", "OPIS", EditorFieldType.MultilineString, true);
            }
        }

        /// <summary>
        /// Owner editor. NIP, PESEL, address, postal code, city and share each use a dedicated
        /// field type.
        /// </summary>
        public class EditorWspolnik : Editor
        {
            public EditorWspolnik()
            {
                // Wymagane
                TableName = "WLASCICIEL";
                DescriptionColumnName = "NAZWISKOIMIE";
                ImageFileName = "groupofusers.png";

                AddSection("Dane podstawowe");
                AddDataField("NIP", "NIP", EditorFieldType.Nip);
                AddDataField("PESEL", "PESEL", EditorFieldType.Pesel);
                AddDataField("Data urodzenia", "DATA_URODZENIA", EditorFieldType.Date, true);
                AddDataField("Nazwisko i imię", "NAZWISKOIMIE", EditorFieldType.String, true);
                AddDataField("Ulica, nr budynku, nr lokalu", "ADRES", EditorFieldType.Address, true);
                AddDataField("Kod pocztowy", "KOD", EditorFieldType.ZipCode, true);
                AddDataField("Miejscowość", "MIEJSCOWOSC", EditorFieldType.City, true);
                AddDataField("Udziały [%]", "UDZIALY", EditorFieldType.PercentageDecimal, true);
            }
        }
    }
}
