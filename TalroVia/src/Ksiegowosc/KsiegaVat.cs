/*
 * Copies a book entry held in an EditorKsiega into the sales or purchase VAT register.
 * Synchronizuj is the entry point. It checks the VAT setting, the entry's RODZAJ and that the
 * register table exists, then finds the linked register row through ID_REJESTRVAT. If there is no
 * linked row, it asks the user whether to create one, but only when the amount is nonzero and the
 * VAT period is open. It fills the shared fields and the amounts split by the default rate, posts
 * the row and writes its id back into the editor. Ustaw writes only to columns the row actually
 * has, so the same code works against register tables that lack some columns.
 */
using System;
using System.Data;
using Galnevex.Library;

namespace TalroVia.Ksiegowosc
{
    internal static class KsiegaVat
    {
        /// <summary>
        /// Returns false while no DataSet is loaded, so callers skip synchronisation instead of
        /// querying a missing table.
        /// </summary>
        private static bool TabelaIstnieje(string tabela)
        {
            return DataBase.DataSet != null && DataBase.DataSet.Tables.Contains(tabela);
        }

        /// <summary>
        /// Does nothing for a null row or an absent column, and stores a null value as DBNull.
        /// </summary>
        private static void Ustaw(DataRow wiersz, string kolumna, object wartosc)
        {
            if (wiersz == null || !wiersz.Table.Columns.Contains(kolumna))
                return;

            wiersz[kolumna] = wartosc ?? DBNull.Value;
        }

        private static decimal WartoscPrzychodu(EditorKsiega editor)
        {
            return editor["RAZEM_PRZYCHOD"].AsDecimal;
        }

        /// <summary>
        /// Sums the expense columns and grosses the sum up by PROCENT_KOSZTU. With 50, a sum of 100
        /// becomes 100*100/50 = 200. With 0.5 it becomes 100/0.5 = 200. Zero, negative values and
        /// exactly 1 leave the sum unchanged.
        /// </summary>
        private static decimal WartoscRozchodu(EditorKsiega editor)
        {
            decimal wartosc =
                editor["ZAKUP"].AsDecimal +
                editor["ZAKUP_KOSZTY"].AsDecimal +
                editor["WYNAGRODZENIA"].AsDecimal +
                editor["WYDATKI"].AsDecimal +
                editor["WYDATKI_INNE"].AsDecimal +
                editor["BADANIA_KOSZT"].AsDecimal;

            decimal procent = editor["PROCENT_KOSZTU"].AsDecimal;

            if (procent > 1)
                wartosc = Utils.Round2(wartosc * 100 / procent);
            else if (procent > 0 && procent < 1)
                wartosc = Utils.Round2(wartosc / procent);

            return wartosc;
        }

        private static bool OkresVatOtwarty(DateTime data)
        {
            // A VAT Rodzaj setting of 1 checks the quarter that contains the date, and any other
            // value checks its month.
            int rodzaj = Settings.ReadInt("VAT", "Rodzaj", 0L);
            Okresy okresy = new Okresy();

            if (rodzaj == 1)
                return okresy.KwartalOtwarty(2, data.Year, Utils.MonthToQuarter(data.Month));

            return okresy.MiesiacOtwarty(2, data.Year, data.Month);
        }

        /// <summary>
        /// Zeroing every amount column first keeps amounts from an earlier rate from staying in the
        /// row when an existing entry is synced again with another rate.
        /// </summary>
        private static void WyczyscKwoty(DataRow wiersz, params string[] kolumny)
        {
            foreach (string kolumna in kolumny)
                Ustaw(wiersz, kolumna, 0m);
        }

        /// <summary>
        /// Puts the whole gross into one rate bucket. A default rate of 2 means 8% and 3 means 5%;
        /// both split the gross into net and VAT. Values 4 to 9 put the gross into a zero-rate,
        /// export, WDT, WSU, reverse-charge or exempt column with no tax. Any other value,
        /// including the setting's default of 1, is taxed at 23%.
        /// </summary>
        private static void UstawKwotySprzedazy(DataRow vat, decimal brutto, int domyslnaStawka)
        {
            Faktura.KalkulatorCen kalkulator = new Faktura.KalkulatorCen();

            WyczyscKwoty(vat,
                "SPRZEDAZ_BRUTTO",
                "BRUTTO23", "NETTO23", "VAT23",
                "BRUTTO8", "NETTO8", "VAT8",
                "BRUTTO5", "NETTO5", "VAT5",
                "KRAJOWA0", "EKSPORT0", "WDT", "WSU",
                "ODWROTNE_OBCIAZENIE", "SPRZEDAZ_ZWOLNIONA",
                "PODATEK_NALEZNY");

            Ustaw(vat, "SPRZEDAZ_BRUTTO", brutto);

            switch (domyslnaStawka)
            {
                case 2:
                    Ustaw(vat, "BRUTTO8", brutto);
                    Ustaw(vat, "NETTO8", kalkulator.ObliczNettoOdBrutto(brutto, 8m, 2));
                    Ustaw(vat, "VAT8", kalkulator.ObliczVATOdBrutto(brutto, 8m, 2));
                    break;

                case 3:
                    Ustaw(vat, "BRUTTO5", brutto);
                    Ustaw(vat, "NETTO5", kalkulator.ObliczNettoOdBrutto(brutto, 5m, 2));
                    Ustaw(vat, "VAT5", kalkulator.ObliczVATOdBrutto(brutto, 5m, 2));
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
                    Ustaw(vat, "NETTO23", kalkulator.ObliczNettoOdBrutto(brutto, 23m, 2));
                    Ustaw(vat, "VAT23", kalkulator.ObliczVATOdBrutto(brutto, 23m, 2));
                    break;
            }

            // Absent VAT columns count as 0. At most one of the three is nonzero after the switch,
            // so the tax equals that rate's VAT. For example, a default rate of 6 leaves
            // PODATEK_NALEZNY at 0.
            Ustaw(vat, "PODATEK_NALEZNY",
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT23") ? vat["VAT23"] : 0) +
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT8") ? vat["VAT8"] : 0) +
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT5") ? vat["VAT5"] : 0));
        }

        /// <summary>
        /// Purchases know fewer rates than sales: 2 means 8%, 3 means 5%, 4 puts the gross into
        /// ZAKUPY0, and every other value, including 5 to 9, falls to 23%.
        /// </summary>
        private static void UstawKwotyZakupu(DataRow vat, decimal brutto, int domyslnaStawka)
        {
            Faktura.KalkulatorCen kalkulator = new Faktura.KalkulatorCen();

            WyczyscKwoty(vat,
                "WARTOSC_BRUTTO",
                "BRUTTO23", "NETTO23", "VAT23",
                "BRUTTO8", "NETTO8", "VAT8",
                "BRUTTO5", "NETTO5", "VAT5",
                "BRUTTO23_WPISANE", "NETTO23_WPISANE", "VAT23_WPISANE",
                "BRUTTO8_WPISANE", "NETTO8_WPISANE", "VAT8_WPISANE",
                "BRUTTO5_WPISANE", "NETTO5_WPISANE", "VAT5_WPISANE",
                "ZAKUPY0", "ODLICZENIE");

            Ustaw(vat, "WARTOSC_BRUTTO", brutto);

            switch (domyslnaStawka)
            {
                case 2:
                    UstawZakupStawka(vat, brutto, 8m, "8", kalkulator);
                    break;

                case 3:
                    UstawZakupStawka(vat, brutto, 5m, "5", kalkulator);
                    break;

                case 4:
                    Ustaw(vat, "ZAKUPY0", brutto);
                    break;

                default:
                    UstawZakupStawka(vat, brutto, 23m, "23", kalkulator);
                    break;
            }

            // ODLICZENIE takes the sum of the three VAT columns, exactly like PODATEK_NALEZNY on
            // the sales side.
            Ustaw(vat, "ODLICZENIE",
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT23") ? vat["VAT23"] : 0) +
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT8") ? vat["VAT8"] : 0) +
                Utils.ToDecimal(vat.Table.Columns.Contains("VAT5") ? vat["VAT5"] : 0));
        }

        /// <summary>
        /// Column names are built from identyfikator, so "8" fills BRUTTO8, NETTO8 and VAT8 and
        /// their _WPISANE copies, all with the same values.
        /// </summary>
        private static void UstawZakupStawka(DataRow vat, decimal brutto, decimal stawka, string identyfikator, Faktura.KalkulatorCen kalkulator)
        {
            decimal netto = kalkulator.ObliczNettoOdBrutto(brutto, stawka, 2);
            decimal kwotaVAT = kalkulator.ObliczVATOdBrutto(brutto, stawka, 2);

            Ustaw(vat, "BRUTTO" + identyfikator, brutto);
            Ustaw(vat, "NETTO" + identyfikator, netto);
            Ustaw(vat, "VAT" + identyfikator, kwotaVAT);

            Ustaw(vat, "BRUTTO" + identyfikator + "_WPISANE", brutto);
            Ustaw(vat, "NETTO" + identyfikator + "_WPISANE", netto);
            Ustaw(vat, "VAT" + identyfikator + "_WPISANE", kwotaVAT);
        }

        /// <summary>
        /// ID_KSIEGA ties the register row back to this book entry. Synchronizuj compares it
        /// against editor.Id to avoid overwriting a row that belongs to another entry.
        /// </summary>
        private static void UstawDaneWspolne(DataRow vat, EditorKsiega editor)
        {
            Ustaw(vat, "NUMER", editor["NUMER"].Value);
            Ustaw(vat, "KSEF", editor["KSEF"].Value);
            Ustaw(vat, "NIP", editor["NIP"].Value);
            Ustaw(vat, "FIRMA", editor["FIRMA"].Value);
            Ustaw(vat, "ADRES", editor["ADRES"].Value);
            Ustaw(vat, "ID_KONTRAHENT", editor["ID_KONTRAHENT"].Value);
            Ustaw(vat, "ID_KSIEGA", editor.Id);

            Ustaw(vat, "ZAPLACONO", editor["ZAPLACONO"].AsBoolean);
            Ustaw(vat, "DATA_TERMIN", editor["DATA_TERMIN"].AsDateTime);
        }

        public static void Synchronizuj(EditorKsiega editor)
        {
            // When the company is not set up for VAT, nothing is written.
            if (!Settings.ReadBool("DaneFirmy", "VAT", false))
                return;

            if (editor["INWENTARYZACJA"].AsBoolean)
                return;

            int rodzaj = editor["RODZAJ"].AsInt;

            // Only RODZAJ 1, 2 and 71 are mirrored. RODZAJ 2 goes to purchases, and 1 and 71 go to
            // sales.
            if (rodzaj != 1 && rodzaj != 2 && rodzaj != 71)
                return;

            string tabela = rodzaj == 2 ? "VATZAKUPY" : "VATSPRZEDAZ";

            if (!TabelaIstnieje(tabela))
                return;

            long idVat = editor["ID_REJESTRVAT"].AsLong;
            // A missing or non-positive id, an id whose row no longer exists, or a row linked to
            // another book entry, is handled as a new entry.
            DataRow vat = idVat > 0 ? DataBase.TopSelect("*", tabela, DataFunctions.WhereIdentity(tabela, idVat), "", "") : null;

            if (vat != null && vat.Table.Columns.Contains("ID_KSIEGA") && Utils.ToLong(vat["ID_KSIEGA"]) > 0 && Utils.ToLong(vat["ID_KSIEGA"]) != Utils.ToLong(editor.Id))
                vat = null;

            bool nowy = (vat == null);
            // The amount is computed before branching. A zero amount stops creation of a new row,
            // but an existing row is still updated to zero.
            decimal kwota = rodzaj == 2 ? WartoscRozchodu(editor) : WartoscPrzychodu(editor);

            if (nowy)
            {
                if (kwota == 0m)
                    return;

                // The period check and the confirmation apply only to new rows; an existing linked
                // row is updated without asking.
                if (!OkresVatOtwarty(editor["DATA_UJECIA"].AsDateTime))
                {
                    Controller.Warning("Okres VAT dla tego wpisu jest zamknięty. Wpis w rejestrze VAT nie został utworzony.");
                    return;
                }

                string rodzajTekst = rodzaj == 2 ? "zakupów" : "sprzedaży";

                if (!Controller.QuestionYesNo("Czy chcesz dodać dokument \"" + editor["NUMER"].AsString + "\" do rejestru VAT " + rodzajTekst + "?"))
                    return;

                vat = DataBase.Insert(tabela, null);
            }
            else
                vat.BeginEdit();

            UstawDaneWspolne(vat, editor);

            if (rodzaj == 2)
            {
                Ustaw(vat, "ID_VATZAKUPY_RODZAJ", 10);
                Ustaw(vat, "DATA_UJECIA", editor["DATA_UJECIA"].AsDateTime);
                // The entry's single DATA field fills both the receipt or sale date and the issue
                // date.
                Ustaw(vat, "DATA_OTRZYMANIA", editor["DATA"].AsDateTime);
                Ustaw(vat, "DATA_WYSTAWIENIA", editor["DATA"].AsDateTime);
                UstawKwotyZakupu(vat, kwota, Settings.ReadInt("VAT", "DomyslnyVATZakupy", 1L));
            }
            else
            {
                Ustaw(vat, "ID_VATSPRZEDAZ_RODZAJ", 2);
                Ustaw(vat, "DATA_UJECIA", editor["DATA_UJECIA"].AsDateTime);
                Ustaw(vat, "DATA_SPRZEDAZY", editor["DATA"].AsDateTime);
                Ustaw(vat, "DATA_WYSTAWIENIA", editor["DATA"].AsDateTime);
                UstawKwotySprzedazy(vat, kwota, Settings.ReadInt("VAT", "DomyslnyVATSprzedaz", 1L));
            }

            // After posting, the first column of the row is taken as its id and stored in
            // ID_REJESTRVAT, so the next save finds this row.
            DataBase.Post(vat);

            editor["ID_REJESTRVAT"].Value = Utils.ToLong(vat[0]);

            // A row left in the other register by this entry, after its RODZAJ changed, is offered
            // for removal.
            if (nowy && idVat > 0)
            {
                // This runs only when a new row was created although an id was already stored. The
                // same id is then looked up in the other register, and that row is offered for
                // deletion only if its ID_KSIEGA matches this entry. The kind passed is the
                // opposite one: 1 for a purchase entry and 2 otherwise.
                string innaTabela = rodzaj == 2 ? "VATSPRZEDAZ" : "VATZAKUPY";
                DataRow stary = TabelaIstnieje(innaTabela) ? DataBase.TopSelect("*", innaTabela, DataFunctions.WhereIdentity(innaTabela, idVat), "", "") : null;

                if (stary != null && stary.Table.Columns.Contains("ID_KSIEGA") && Utils.ToLong(stary["ID_KSIEGA"]) == Utils.ToLong(editor.Id))
                    UsunPowiazanyVat(rodzaj == 2 ? 1 : 2, idVat);
            }
        }

        /// <summary>
        /// A RODZAJ of 2 selects purchases and any other value selects sales. A non-positive id, a
        /// missing table or a missing row returns without asking. The cascading delete runs only
        /// after the user confirms.
        /// </summary>
        public static void UsunPowiazanyVat(int rodzaj, long idRejestru)
        {
            if (idRejestru <= 0)
                return;

            string tabela = rodzaj == 2 ? "VATZAKUPY" : "VATSPRZEDAZ";

            if (!TabelaIstnieje(tabela))
                return;

            DataRow vat = DataBase.TopSelect("*", tabela, DataFunctions.WhereIdentity(tabela, idRejestru), "", "");

            if (vat == null)
                return;

            if (Controller.QuestionYesNo("Czy usunąć powiązany wpis w rejestrze VAT?"))
                DataBase.DeleteCascade(tabela, idRejestru);
        }
    }
}
