/*
 * Defines the entry kinds of the flat-rate register and keeps a linked sales VAT register row in
 * step with such an entry. Synchronizuj checks VAT status, entry kind and that VATSPRZEDAZ is
 * loaded. It then inserts a row after the user confirms, or edits the linked row, fills it from
 * the editor and stores its id in ID_REJESTRVAT. UsunPowiazanyVat removes the linked row on
 * request. Writes go through Ustaw, which skips columns the table lacks.
 */
using System;
using System.Collections.ObjectModel;
using Galnevex.Library;
using TalroVia.Faktura;

namespace TalroVia.Ksiegowosc
{
    /// <summary>
    /// Rodzaj wpisu w rejestrze ryczałtu
    /// </summary>
    public class RodzajWpisuRyczaltu : Collection<DataFieldListItem>
    {
        /// <summary>
        /// Zwykły wpis, the only kind counted as income.
        /// </summary>
        public const int Ewidencja = 1;

        /// <summary>
        /// Rodzaj wpisu w rejestrze ryczałtu
        /// </summary>
        public RodzajWpisuRyczaltu()
        {
            // Value 1 is listed first and matches Ewidencja; the two stock-taking kinds use 0 and
            // 2.
            Add(new DataFieldListItem(1, "Zwykły"));
            Add(new DataFieldListItem(0, "Remanent początkowy"));
            Add(new DataFieldListItem(2, "Remanent końcowy"));
        }
    }

    internal static class RyczaltVat
    {
        private static bool TabelaIstnieje(string tabela)
        {
            return DataBase.DataSet != null && DataBase.DataSet.Tables.Contains(tabela);
        }

        private static void Ustaw(System.Data.DataRow wiersz, string kolumna, object wartosc)
        {
            // A null row or a missing column is ignored without error, and a null value is stored
            // as DBNull.
            if (wiersz == null || !wiersz.Table.Columns.Contains(kolumna))
                return;

            wiersz[kolumna] = wartosc ?? DBNull.Value;
        }

        private static bool Vatowiec()
        {
            // The VAT key wins. If it is absent, the Vatowiec key is read, and if both are absent
            // the company counts as a VAT payer.
            return Settings.ReadBool("DaneFirmy", "VAT", Settings.ReadBool("DaneFirmy", "Vatowiec", true));
        }

        private static bool OkresVatOtwarty(DateTime data)
        {
            // Rodzaj 1 checks the quarter holding the date, and any other value checks its month.
            // For example, a date in May with Rodzaj 1 checks the quarter from
            // Utils.MonthToQuarter(5), and otherwise month 5.
            int rodzaj = Settings.ReadInt("VAT", "Rodzaj", 0);
            Okresy okresy = new Okresy();

            return rodzaj == 1 ?
                okresy.KwartalOtwarty(2, data.Year, Utils.MonthToQuarter(data.Month)) :
                okresy.MiesiacOtwarty(2, data.Year, data.Month);
        }

        private static void WyczyscKwoty(System.Data.DataRow vat, params string[] kolumny)
        {
            foreach (string kolumna in kolumny)
                Ustaw(vat, kolumna, 0.00m);
        }

        private static void UstawKwotySprzedazy(System.Data.DataRow vat, decimal brutto, int domyslnaStawka)
        {
            KalkulatorCen kalkulator = new KalkulatorCen();
            // Every amount column is zeroed first, so that changing the rate on an existing row
            // leaves no amount from the previous rate behind.
            WyczyscKwoty(vat,
                "SPRZEDAZ_BRUTTO", "BRUTTO23", "NETTO23", "VAT23", "BRUTTO8", "NETTO8", "VAT8",
                "BRUTTO5", "NETTO5", "VAT5", "KRAJOWA0", "EKSPORT0", "WDT", "WSU", "ODWROTNE_OBCIAZENIE",
                "SPRZEDAZ_ZWOLNIONA", "PODATEK_NALEZNY");

            Ustaw(vat, "SPRZEDAZ_BRUTTO", brutto);

            // Code 1 and any unknown code fall to the default branch and book the whole gross
            // amount at 23%.
            switch (domyslnaStawka)
            {
                case 2:
                    Ustaw(vat, "BRUTTO8", brutto);
                    Ustaw(vat, "NETTO8", kalkulator.ObliczNettoOdBrutto(brutto, 8, 2));
                    Ustaw(vat, "VAT8", kalkulator.ObliczVATOdBrutto(brutto, 8, 2));
                    break;
                case 3:
                    Ustaw(vat, "BRUTTO5", brutto);
                    Ustaw(vat, "NETTO5", kalkulator.ObliczNettoOdBrutto(brutto, 5, 2));
                    Ustaw(vat, "VAT5", kalkulator.ObliczVATOdBrutto(brutto, 5, 2));
                    break;
                case 4:
                    Ustaw(vat, "KRAJOWA0", brutto);
                    break;
                case 5:
                    Ustaw(vat, "EKSPORT0", brutto);
                    break;
                case 6:
                    Ustaw(vat, "WDT", brutto);
                    break;
                case 7:
                    Ustaw(vat, "WSU", brutto);
                    break;
                case 8:
                    Ustaw(vat, "ODWROTNE_OBCIAZENIE", brutto);
                    break;
                case 9:
                    Ustaw(vat, "SPRZEDAZ_ZWOLNIONA", brutto);
                    break;
                default:
                    Ustaw(vat, "BRUTTO23", brutto);
                    Ustaw(vat, "NETTO23", kalkulator.ObliczNettoOdBrutto(brutto, 23, 2));
                    Ustaw(vat, "VAT23", kalkulator.ObliczVATOdBrutto(brutto, 23, 2));
                    break;
            }

            // Output tax sums only the 23, 8 and 5 per cent VAT columns. With code 4 the gross
            // goes to KRAJOWA0 and PODATEK_NALEZNY is 0 + 0 + 0 = 0, since those columns were
            // zeroed above.
            Ustaw(vat, "PODATEK_NALEZNY",
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT23") ? vat["VAT23"] : 0) +
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT8") ? vat["VAT8"] : 0) +
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT5") ? vat["VAT5"] : 0));
        }

        public static void Synchronizuj(EditorRyczalt editor)
        {
            // Only ordinary entries of a VAT payer are mirrored, and only when VATSPRZEDAZ is in
            // the loaded data set.
            if (!Vatowiec() || editor["RODZAJ_WPISU"].AsInt != RodzajWpisuRyczaltu.Ewidencja || !TabelaIstnieje("VATSPRZEDAZ"))
                return;

            long idVat = editor["ID_REJESTRVAT"].AsLong;
            System.Data.DataRow vat = idVat > 0 ?
                DataBase.TopSelect("*", "VATSPRZEDAZ", DataFunctions.WhereIdentity("VATSPRZEDAZ", idVat)) :
                null;
            bool nowy = vat == null;
            decimal brutto = editor["RAZEM"].AsDecimal;

            if (nowy)
            {
                // A zero total creates nothing. An already linked row is still updated and its
                // amounts set to zero.
                if (brutto == 0.00m)
                    return;

                if (!OkresVatOtwarty(editor["DATA_PRZYCHODU"].AsDateTime))
                {
                    Controller.Warning("Okres VAT dla tego wpisu jest zamknięty. Wpis w rejestrze VAT sprzedaży nie został utworzony.");
                    return;
                }
                else if (!Controller.QuestionYesNo("Czy chcesz dodać dokument \"" + editor["NUMER"].AsString + "\" do rejestru VAT sprzedaży?"))
                    return;

                vat = DataBase.Insert("VATSPRZEDAZ");
            }
            else
            {
                vat.BeginEdit();
            }

            Ustaw(vat, "ID_VATSPRZEDAZ_RODZAJ", 2);
            Ustaw(vat, "NUMER", editor["NUMER"].Value);
            Ustaw(vat, "KSEF", editor["KSEF"].Value);
            Ustaw(vat, "NIP", editor["NIP"].Value);
            // FIRMA and ADRES are blanked on every sync. Except for the due date, all the dates
            // come from DATA_PRZYCHODU.
            Ustaw(vat, "FIRMA", "");
            Ustaw(vat, "ADRES", "");
            Ustaw(vat, "ID_RYCZALT", editor.Id);
            Ustaw(vat, "ZAPLACONO", editor["ZAPLACONO"].AsBoolean);
            Ustaw(vat, "DATA_TERMIN", editor["DATA_TERMIN"].AsDateTime);
            Ustaw(vat, "DATA_UJECIA", editor["DATA_PRZYCHODU"].AsDateTime);
            Ustaw(vat, "DATA_SPRZEDAZY", editor["DATA_PRZYCHODU"].AsDateTime);
            Ustaw(vat, "DATA_WYSTAWIENIA", editor["DATA_PRZYCHODU"].AsDateTime);

            UstawKwotySprzedazy(vat, brutto, Settings.ReadInt("VAT", "DomyslnyVATSprzedaz", 1));

            DataBase.Post(vat);

            // The posted row's first column is written back as the link, so the next call finds
            // and edits this row instead of inserting another.
            editor["ID_REJESTRVAT"].Value = Utils.ToLong(vat[0]);
        }

        public static void UsunPowiazanyVat(long idRejestru)
        {
            if (idRejestru <= 0 || !TabelaIstnieje("VATSPRZEDAZ"))
                return;

            System.Data.DataRow vat = DataBase.TopSelect("*", "VATSPRZEDAZ", DataFunctions.WhereIdentity("VATSPRZEDAZ", idRejestru));
            if (vat == null)
                return;

            // Without the user's consent the linked row stays in place.
            if (Controller.QuestionYesNo("Czy usunąć powiązany wpis w rejestrze VAT sprzedaży?"))
                DataBase.DeleteCascade("VATSPRZEDAZ", idRejestru);
        }
    }
}
