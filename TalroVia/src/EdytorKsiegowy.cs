/*
 * Base editor for accounting documents. A subclass calls UstawDane to set its table, the filtr
 * value, the sort order, the numbering kind and whether to renumber. The filtr value is passed to
 * the numerator and is also read as the document's date column during validation. Validation
 * refuses entries dated in a closed month or quarter, and saving can renumber the table after the
 * base save.
 */
using System;
using Galnevex.Library;

namespace TalroVia
{
    namespace Ksiegowosc
    {
        public class EdytorKsiegowy : Editor
        {
            private string filtr;
            private string sortowanie;
            private int rodzajNumeracji;
            private bool lp;

            protected DateTime ZwrocDate
            {
                get
                {
                    return DomyslneWartosciKsiegowe.DataKsiegowa();
                }
            }

            protected void UstawDane(string tabela, string filtr, string sortowanie, int rodzajNumeracji, bool lp)
            {
                TableName = tabela;
                this.filtr = filtr;
                this.sortowanie = sortowanie;
                this.rodzajNumeracji = rodzajNumeracji;
                this.lp = lp;
            }

            /// <summary>
            /// Reads the PelenAdres setting. A value of -1 joins adres + ", " + kod + " " +
            /// miejscowosc, 0 gives only the town, and any other value gives an empty string.
            /// </summary>
            protected string ZwrocAdres(string adres, string kod, string miejscowosc)
            {
                int rodzaj = Settings.ReadInt("Ksiega", "PelenAdres", 0);
                switch (rodzaj)
                {
                    case -1:
                        return adres + ", " + kod + " " + miejscowosc;
                    case 0:
                        return miejscowosc;
                }
                return "";
            }

            protected override void SaveData()
            {
                base.SaveData();
                // Renumbering runs after the base save and takes its date from DATA_UJECIA, so a
                // subclass that sets lp needs that field.
                if (lp)
                {
                    Numerator numerator = new Numerator();
                    numerator.Przenumeruj(TableName, rodzajNumeracji, filtr, sortowanie, this["DATA_UJECIA"].AsDateTime);
                }
            }

            public override bool AbsoluteValidation(out string message)
            {
                message = "";
                Okresy okresy = new Okresy();

                // filtr is read here as the name of the column holding the document date, so
                // UstawDane must have run before validation.
                DateTime dataDokumentu = this[filtr].AsDateTime;

                OkresKsiegowy rodzajOkresu = (OkresKsiegowy)Settings.ReadInt("Ksiega", "Rodzaj", 0);
                bool zamkniety;
                if (rodzajOkresu == OkresKsiegowy.Kwartalny)
                {
                    // Quarterly settlement checks the quarter that Utils.MonthToQuarter derives
                    // from the month. Any other setting value falls back to the monthly check.
                    zamkniety = okresy.KwartalZamkniety(1, dataDokumentu.Year, Utils.MonthToQuarter(dataDokumentu.Month));
                }
                else
                {
                    zamkniety = okresy.MiesiacZamkniety(1, dataDokumentu.Year, dataDokumentu.Month);
                }
                if (zamkniety)
                {
                    message = (rodzajOkresu == OkresKsiegowy.Kwartalny ? "Kwartał" : "Miesiąc") + " do którego chcesz dodać wpis został zamknięty.";
                    return false;
                }
                return true;
            }
        }
    }
}
