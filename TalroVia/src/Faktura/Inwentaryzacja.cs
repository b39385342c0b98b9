/*
 * Builds and edits a stock-count document: a header row in INWENTARYZACJA_NAGLOWEK and one
 * position per stock card in INWENTARYZACJA_POZYCJA. When a new document is created, or its DATA
 * field changes, PrzepiszKartoteki takes the stock state on that date, prices each card through
 * PodajCene according to RODZAJ_CEN, writes or updates the positions and fills the header totals.
 * On MySQL this is one batched upsert plus follow-up UPDATEs; on other engines it posts row by
 * row. The positions grid reads the header's UKRYJ_ZEROWE and SORTOWANIE fields through the editor
 * it holds. It renumbers LP with Przenumeruj whenever sort order, the zero filter or the row set
 * changes, and it recomputes the header totals with ObliczPodsumowanie after imports, deletes and
 * pastes. A closed document (ZAMKNIETA) is refused for editing.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Transactions;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Edytor inwentaryzacji.
    /// </summary>
    public class EditorInwentaryzacja : Galnevex.Library.Editor
    {
        /// <summary>
        /// Positions grid embedded in the editor; it stays null until Create builds it, so the
        /// insert-mode rebuild that runs earlier in Create skips renumbering.
        /// </summary>
        private BrowserInwentaryzacjaPozycja inwentaryzacjaPozycje;

        /// <summary>
        /// Tworzy instancję edytora.
        /// </summary>
        public EditorInwentaryzacja()
        {
            // Tabela danych
            TableName = "INWENTARYZACJA_NAGLOWEK";

            // Kolumna opisu
            DescriptionColumnName = "DATA";

            // Nazwa pliku z obrazem reprezentującym edytor
            ImageFileName = "inwentaryzacja.png";

            // Kolumny, które zmienia edytor
            SetSaveFields("RODZAJ, SPOSOB, PRZEDMIOT, OSOBA");

            // Rodzaj inwentaryzacji
            SetChoice("Wybierz", "RODZAJ_CEN", "inwentaryzacja.png");

            // The entry picked here fills RODZAJ_CEN, which PodajCene and PrzepiszKartoteki read
            // to choose where each position's price comes from.
            AddChoiceSection("Rodzaje cen do inwentaryzacji", new RodzajeInwentaryzacji());
        }

        /// <summary>
        /// Wywoływana w celu utworzenia edytora.
        /// </summary>
        public override void Create()
        {
            // In insert mode the positions are generated before any section exists, with counted
            // quantities taken from the book quantities (zerujSpisane = true).
            if (EditorMode == Galnevex.Library.EditorMode.Insert)
                PrzepiszKartoteki(true);

            // --- Podstawowe dane ---
            AddSection("Dane inwentaryzacji");
            AddDataField("Data inwentaryzacji", "DATA", Galnevex.Library.EditorFieldType.Date);
            AddDataField("Rodzaj inwentaryzacji", "RODZAJ", Galnevex.Library.EditorFieldType.Text);
            AddDataField("Sposób przeprowadzenia", "SPOSOB", Galnevex.Library.EditorFieldType.Text);
            AddDataField("Przedmiot spisu", "PRZEDMIOT", Galnevex.Library.EditorFieldType.Text);
            AddDataField("Osoba odpowiedzialna materialnie", "OSOBA", Galnevex.Library.EditorFieldType.Text);

            // --- Pozycje ---
            inwentaryzacjaPozycje = new BrowserInwentaryzacjaPozycja(this);
            // The grid is bound to this editor, so it can read UKRYJ_ZEROWE and SORTOWANIE and
            // call ObliczPodsumowanie on it.
            AddSection("Pozycje", inwentaryzacjaPozycje, false);

            // --- Podsumowanie ---
            AddSection("Podsumowanie");
            // These three totals are written by PrzepiszKartoteki and ObliczPodsumowanie, not
            // typed in; ROZNICA is counted value minus book value.
            AddDataField("Podsumowanie wartości księgowej [zł]", "WARTOSC_KSIEGOWA", Galnevex.Library.EditorFieldType.Money);
            AddDataField("Podsumowanie wartości stwierdzonej [zł]", "WARTOSC_SPISANA", Galnevex.Library.EditorFieldType.Money);
            AddDataField("Różnica pomiędzy wartością stwierdzoną, a księgową [zł]", "ROZNICA", Galnevex.Library.EditorFieldType.Money);
        }

        /// <summary>
        /// Wywoływana podczas edycji dokumentu.
        /// </summary>
        /// <param name="identity">Indentyfikator dokumentu</param>
        public override void Update(long identity)
        {
            // The base call loads the record first, so ZAMKNIETA is read from the document being
            // opened; Abort then stops editing a closed count.
            base.Update(identity);

            // Sprawdzenie czy dokument nie jest podpisany
            if (this["ZAMKNIETA"].AsBoolean)
                Abort(@"Nie można edytować tej inwentaryzacji ponieważ jest zamknięta. Jeśli chcesz dokonać zmian otwórz najpierw inwentaryzację.");
        }

        /// <summary>
        /// Zwraca cenę z kartoteki na podstawie ustawienia rodzaju cen.
        /// </summary>
        /// <param name="stan">Magazyn</param>
        /// <param name="kartoteka">Towar</param>
        /// <param name="poprzednie">Ostatnia zamknięta inwentaryzacja</param>
        private decimal PodajCene(Kartoteka stan, DataRow kartoteka, DataTable poprzednie)
        {
            // Określenie ceny towaru
            if (this["RODZAJ_CEN"].AsInt == 4)
                return Galnevex.Library.Utils.Round2(stan.OstatniaNetto);
            else if (this["RODZAJ_CEN"].AsInt == 5)
                return Galnevex.Library.Utils.Round2(stan.SredniaNetto);
            else if (this["RODZAJ_CEN"].AsInt == 6)
                return Galnevex.Library.Utils.Round2(stan.SredniaDostawNetto);
            else if (this["RODZAJ_CEN"].AsInt == 11)
                return Galnevex.Library.Utils.Round2(stan.OstatniaBrutto);
            else if (this["RODZAJ_CEN"].AsInt == 12)
                return Galnevex.Library.Utils.Round2(stan.SredniaBrutto);
            else if (this["RODZAJ_CEN"].AsInt == 13)
                return Galnevex.Library.Utils.Round2(stan.SredniaDostawBrutto);
            else
            {
                // Codes 4, 5, 6, 11, 12 and 13 take the price from the stock state on the count
                // date. Codes 0–3 and 7–10 read the card's CENA1..CENA4 or
                // CENA_BRUTTO1..CENA_BRUTTO4 columns. Code 14 reuses the CENA stored for the same
                // card in an earlier closed count. Every result except code 14 goes through
                // Round2.
                if (this["RODZAJ_CEN"].AsInt == 0)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA1"]);
                else if (this["RODZAJ_CEN"].AsInt == 1)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA2"]);
                else if (this["RODZAJ_CEN"].AsInt == 2)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA3"]);
                else if (this["RODZAJ_CEN"].AsInt == 3)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA4"]);
                else if (this["RODZAJ_CEN"].AsInt == 7)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA_BRUTTO1"]);
                else if (this["RODZAJ_CEN"].AsInt == 8)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA_BRUTTO2"]);
                else if (this["RODZAJ_CEN"].AsInt == 9)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA_BRUTTO3"]);
                else if (this["RODZAJ_CEN"].AsInt == 10)
                    return Galnevex.Library.Utils.Round2(kartoteka["CENA_BRUTTO4"]);
                else if (this["RODZAJ_CEN"].AsInt == 14)
                {
                    // The poprzednie table is only loaded when RODZAJ_CEN is 14, which is the only
                    // code that reaches this line, so it is filled here. The first matching row is
                    // used; the table was fetched ordered by N.DATA descending.
                    DataRow[] cena = poprzednie.Select("ID_KARTOTEKA = " + kartoteka["ID_KARTOTEKA"]?.ToString());
                    if (cena.Length > 0)
                        return Galnevex.Library.Utils.ToDecimal(cena[0]["CENA"]);
                }
            }
            // Reached for any code outside 0–14, and for code 14 when the card has no row in a
            // closed count; the position then gets price 0.
            return 0;
        }

        /// <summary>
        /// Przepisuje kartoteki do inwentaryzacji.
        /// </summary>
        /// <param name="zerujSpisane">True, jeśli nalezy wyzerować spisane ilości</param>
        private void PrzepiszKartoteki(bool zerujSpisane)
        {
            // Running totals of counted and book value, summed from per-row values already rounded
            // to two decimals so they match the stored WARTOSC columns.
            decimal wartoscSpisana;
            decimal wartoscKsiegowa;
            // Next LP number; it only advances for rows that are visible under UKRYJ_ZEROWE.
            int licznik;

            // Utworzenie danych
            licznik = 0;
            wartoscSpisana = 0;
            wartoscKsiegowa = 0;

            // Pobieranie liczby miejsc po przecinku
            int precyzja = Galnevex.Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0);

            // Ostatnia zamknięta inwentaryzacja
            DataTable poprzednie = null;
            // Positions of all closed counts, newest first, used as the price source for code 14.
            if (this["RODZAJ_CEN"].AsInt == 14)
                poprzednie = Galnevex.Library.DataBase.Select("P.ID_KARTOTEKA, P.CENA", "INWENTARYZACJA_POZYCJA P LEFT OUTER JOIN INWENTARYZACJA_NAGLOWEK N ON P.ID_INWENTARYZACJA_NAGLOWEK = N.ID_INWENTARYZACJA_NAGLOWEK", "N.ZAMKNIETA = TRUE", "N.DATA DESC", "", 0, 0);

            // Kartoteka
            DataTable kartoteki = Galnevex.Library.DataBase.Select("K.*, V.IDENTYFIKATOR AS VAT_IDENTYFIKATOR, V.STAWKA AS VAT_STAWKA, J.IDENTYFIKATOR AS JM_IDENTYFIKATOR, KK.IDENTYFIKATOR AS KATEGORIA",
                "(((KARTOTEKA K LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM) LEFT OUTER JOIN VAT V ON V.ID_VAT = K.ID_VAT) LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA)", "K.USLUGA <> TRUE AND K.SKLADNIKI <> TRUE", "K.NAZWA", "", 0, 0);

            // Istniejąca inwentaryzacja do policzenia ilości
            DataTable pozycje = Galnevex.Library.DataBase.Select("*", "INWENTARYZACJA_POZYCJA", "ID_INWENTARYZACJA_NAGLOWEK = " + Id.ToString(), "", "", 0, 0);

            // Pobieranie stanu na wskazany dzień
            MagazynNaDzien stan = new MagazynNaDzien(this["DATA"].AsDateTime, null, 0, Id);

            // Do kolejnych wierszy kartoteki
            StringBuilder zapytanie = new StringBuilder();
            // On MySQL the positions are collected into a single multi-row INSERT ... ON DUPLICATE
            // KEY UPDATE built in the string builder, and are then adjusted with set-based UPDATEs
            // below.
            if (Galnevex.Library.DataBase.DataBaseEngine == Galnevex.Library.DataBaseEngine.MySQL)
            {
                // ILOSC_SPISANA and WARTOSC_SPISANA are not in this column list, so an upsert
                // never overwrites counted quantities already stored on existing rows.
                zapytanie.AppendLine("INSERT INTO INWENTARYZACJA_POZYCJA (");
                zapytanie.AppendLine("ID_INWENTARYZACJA_NAGLOWEK,");
                zapytanie.AppendLine("ID_KARTOTEKA,");
                zapytanie.AppendLine("LP,");
                zapytanie.AppendLine("KOD,");
                zapytanie.AppendLine("EAN,");
                zapytanie.AppendLine("GTIN,");
                zapytanie.AppendLine("NAZWA,");
                zapytanie.AppendLine("KATEGORIA,");
                zapytanie.AppendLine("CENA,");
                zapytanie.AppendLine("JM_IDENTYFIKATOR,");
                zapytanie.AppendLine("ILOSC_KSIEGOWA,");
                zapytanie.AppendLine("WARTOSC_KSIEGOWA,");
                // INDEKS gets a per-row value derived from the header id and the card id; see its
                // formula in the VALUES tuple.
                zapytanie.AppendLine("INDEKS");
                zapytanie.AppendLine(") VALUES ");

                // Dodaję kolejne pozycje
                foreach (DataRow kartoteka in kartoteki.Rows)
                {
                    // A card with no entry in the stock state for the date gets no position at
                    // all, and the counter does not advance for it.
                    Kartoteka magazyn = stan.Kartoteka(Galnevex.Library.Utils.ToLong(kartoteka["ID_KARTOTEKA"]));
                    if (magazyn != null)
                    {
                        // Sprawdzenie czy ma wyświetlać pozycje z zerową ilością
                        if (!this["UKRYJ_ZEROWE"].AsBoolean || (this["UKRYJ_ZEROWE"].AsBoolean && Math.Round(magazyn.Ilosc, precyzja) > 0))
                            licznik++;

                        // Decimal Math.Round rounds halves to even; with precyzja 0 a stock of 2.5
                        // becomes 2 and 3.5 becomes 4.
                        decimal ilosc = Math.Round(magazyn.Ilosc, precyzja);
                        decimal cena = PodajCene(magazyn, kartoteka, poprzednie);
                        // Text values are escaped for MySQL literals: backslashes are doubled
                        // before quotes are doubled, so a name like O'Neil\X becomes O''Neil\\X.
                        // Numbers are written with a dot separator. INDEKS is Id × 2^32 + card id;
                        // for header 3 and card 17 that is 12884901888 + 17 = 12884901905.
                        zapytanie.AppendFormat("({0}, {1}, {2}, '{3}', '{4}', '{5}', '{6}', '{7}', {8}, '{9}', {10}, {11}, {12}),",
                            Id,
                            kartoteka["ID_KARTOTEKA"],
                            licznik,
                            kartoteka["KOD"].ToString().Replace("\\", "\\\\").Replace("'", "''"),
                            kartoteka["EAN"].ToString().Replace("\\", "\\\\").Replace("'", "''"),
                            kartoteka["GTIN"].ToString().Replace("\\", "\\\\").Replace("'", "''"),
                            kartoteka["NAZWA"].ToString().Replace("\\", "\\\\").Replace("'", "''"),
                            kartoteka["KATEGORIA"].ToString().Replace("\\", "\\\\").Replace("'", "''"),
                            Galnevex.Library.Utils.ToDoubleStringDot(cena, 2),
                            kartoteka["JM_IDENTYFIKATOR"].ToString().Replace("\\", "\\\\").Replace("'", "''"),
                            Galnevex.Library.Utils.ToDoubleStringDot(ilosc, precyzja),
                            Galnevex.Library.Utils.ToDoubleStringDot(ilosc * cena, 2),
                            ((Id * 4294967296) + Galnevex.Library.Utils.ToLong(kartoteka["ID_KARTOTEKA"])));
                        // Only the book total is accumulated here; the counted total is read back
                        // from the database after the UPDATEs below.
                        wartoscKsiegowa += Galnevex.Library.Utils.Round2(ilosc * cena);
                    }
                }
            }
            else
            {
                // Other engines post each position separately. InsertUpdateIfExists finds the
                // existing row for this header and card in the pozycje table or creates one, and
                // the delegate fills it.
                foreach (DataRow kartoteka in kartoteki.Rows)
                {
                    Kartoteka magazyn = stan.Kartoteka(Galnevex.Library.Utils.ToLong(kartoteka["ID_KARTOTEKA"]));
                    if (magazyn != null)
                    {
                        // Sprawdzenie czy ma wyświetlać pozycje z zerową ilością
                        if (!this["UKRYJ_ZEROWE"].AsBoolean || (this["UKRYJ_ZEROWE"].AsBoolean && Math.Round(magazyn.Ilosc, precyzja) > 0))
                            licznik++;

                        // The filter string matches on header and card, so rebuilding the same
                        // count updates its rows instead of duplicating them.
                        Galnevex.Library.DataBase.Post(Galnevex.Library.DataFunctions.InsertUpdateIfExists(pozycje,
                            String.Format("ID_INWENTARYZACJA_NAGLOWEK = {0} AND ID_KARTOTEKA = {1}", Id, kartoteka["ID_KARTOTEKA"]),
                                delegate(DataRow pozycja)
                                {
                                    // Kolumny spoza klucza głównego
                                    pozycja["ID_INWENTARYZACJA_NAGLOWEK"] = Id;
                                    pozycja["ID_KARTOTEKA"] = kartoteka["ID_KARTOTEKA"];
                                    // LP takes the counter's current value; rows hidden under
                                    // UKRYJ_ZEROWE share the number of the last visible row.
                                    pozycja["LP"] = licznik;
                                    pozycja["KOD"] = kartoteka["KOD"];
                                    pozycja["EAN"] = kartoteka["EAN"];
                                    pozycja["GTIN"] = kartoteka["GTIN"];
                                    pozycja["NAZWA"] = kartoteka["NAZWA"];
                                    pozycja["KATEGORIA"] = kartoteka["KATEGORIA"];
                                    // The price is recalculated on every rebuild, so changing
                                    // RODZAJ_CEN and rebuilding reprices existing positions.
                                    pozycja["CENA"] = PodajCene(magazyn, kartoteka, poprzednie);
                                    pozycja["JM_IDENTYFIKATOR"] = kartoteka["JM_IDENTYFIKATOR"];
                                    pozycja["ILOSC_KSIEGOWA"] = Math.Round(magazyn.Ilosc, precyzja);
                                    // When overwriting, the counted quantity equals the book
                                    // quantity, with negatives clamped to zero: book −3 gives
                                    // counted 0, book 4.5 gives counted 4.5. The MySQL branch
                                    // reaches the same result with two UPDATEs.
                                    if (zerujSpisane)
                                    {
                                        if (Math.Round(magazyn.Ilosc, precyzja) > 0)
                                            pozycja["ILOSC_SPISANA"] = Math.Round(magazyn.Ilosc, precyzja);
                                        else
                                            pozycja["ILOSC_SPISANA"] = 0;
                                    }
                                    else
                                    {
                                        // A Detached row has not yet been added to a table; here
                                        // that is a freshly created position, which starts with
                                        // counted 0, while existing rows keep what was counted.
                                        if (pozycja.RowState == DataRowState.Detached)
                                            pozycja["ILOSC_SPISANA"] = 0;
                                    }
                                    // Both values are recalculated from the current price, so a
                                    // repriced row gets consistent values; for example, price
                                    // 12.50 × counted 3 gives 37.50.
                                    pozycja["WARTOSC_SPISANA"] = Galnevex.Library.Utils.Round2(Galnevex.Library.Utils.ToDecimal(pozycja["CENA"]) * Galnevex.Library.Utils.ToDecimal(pozycja["ILOSC_SPISANA"]));
                                    pozycja["WARTOSC_KSIEGOWA"] = Galnevex.Library.Utils.Round2(Galnevex.Library.Utils.ToDecimal(pozycja["CENA"]) * Galnevex.Library.Utils.ToDecimal(pozycja["ILOSC_KSIEGOWA"]));
                                    // Totals are summed from the stored, already rounded row
                                    // values, so the header matches the sum of its rows.
                                    wartoscSpisana += Galnevex.Library.Utils.ToDecimal(pozycja["WARTOSC_SPISANA"]);
                                    wartoscKsiegowa += Galnevex.Library.Utils.ToDecimal(pozycja["WARTOSC_KSIEGOWA"]);
                                }
                            )
                        );
                    }
                }
            }

            // Dla MySQL - aktualizacja istniejących pozycji i zapisanie zapytania
            if (Galnevex.Library.DataBase.DataBaseEngine == Galnevex.Library.DataBaseEngine.MySQL)
            {
                // Drops the comma appended after the last VALUES tuple so the ON DUPLICATE KEY
                // UPDATE clause can follow.
                zapytanie.Length -= 1;
                // On a duplicate key the row is refreshed from the new values. The counted columns
                // are left out, so previously counted quantities survive a rebuild.
                zapytanie.AppendLine("ON DUPLICATE KEY UPDATE");
                zapytanie.AppendLine("ID_INWENTARYZACJA_NAGLOWEK = VALUES(ID_INWENTARYZACJA_NAGLOWEK),");
                zapytanie.AppendLine("ID_KARTOTEKA = VALUES(ID_KARTOTEKA),");
                zapytanie.AppendLine("LP = VALUES(LP),");
                zapytanie.AppendLine("KOD = VALUES(KOD),");
                zapytanie.AppendLine("EAN = VALUES(EAN),");
                zapytanie.AppendLine("GTIN = VALUES(GTIN),");
                zapytanie.AppendLine("NAZWA = VALUES(NAZWA),");
                zapytanie.AppendLine("KATEGORIA = VALUES(KATEGORIA),");
                zapytanie.AppendLine("CENA = VALUES(CENA),");
                zapytanie.AppendLine("JM_IDENTYFIKATOR = VALUES(JM_IDENTYFIKATOR),");
                zapytanie.AppendLine("ILOSC_KSIEGOWA = VALUES(ILOSC_KSIEGOWA),");
                zapytanie.AppendLine("WARTOSC_KSIEGOWA = VALUES(WARTOSC_KSIEGOWA),");
                zapytanie.AppendLine("INDEKS = VALUES(INDEKS)");

                // Zapisanie danych
                Galnevex.Library.DataBase.Command(zapytanie.ToString());

                // Przepisanie wartości spisanej jeśli jest pusta
                Galnevex.Library.DataBase.Command(String.Format("UPDATE INWENTARYZACJA_POZYCJA SET ILOSC_SPISANA = ILOSC_KSIEGOWA, WARTOSC_SPISANA = WARTOSC_KSIEGOWA WHERE ILOSC_SPISANA IS NULL AND WARTOSC_SPISANA IS NULL AND ID_INWENTARYZACJA_NAGLOWEK = {0}", Id));

                // Użytkownik chce wyzerować spisane ilości
                if (zerujSpisane)
                {
                    // Overwrite mode copies book into counted for every row of this header, then
                    // the next statement zeroes negatives, matching the clamp used in the other
                    // branch.
                    Galnevex.Library.DataBase.Command(String.Format("UPDATE INWENTARYZACJA_POZYCJA SET ILOSC_SPISANA = ILOSC_KSIEGOWA WHERE ID_INWENTARYZACJA_NAGLOWEK = {0}", Id));
                    Galnevex.Library.DataBase.Command(String.Format("UPDATE INWENTARYZACJA_POZYCJA SET ILOSC_SPISANA = 0 WHERE ILOSC_SPISANA < 0 AND ID_INWENTARYZACJA_NAGLOWEK = {0}", Id));
                }

                // Przeliczanie wartości
                Galnevex.Library.DataBase.Command(String.Format("UPDATE INWENTARYZACJA_POZYCJA SET WARTOSC_SPISANA = ROUND(ILOSC_SPISANA * CENA, 2) WHERE ID_INWENTARYZACJA_NAGLOWEK = {0}", Id));
                // Counted values were just recomputed in SQL as ROUND(ILOSC_SPISANA * CENA, 2), so
                // the counted total is summed from the database rather than tracked in the loop.
                wartoscSpisana = Galnevex.Library.Utils.ToDecimal(Galnevex.Library.DataFunctions.Sum("WARTOSC_SPISANA", "INWENTARYZACJA_POZYCJA", String.Format("ID_INWENTARYZACJA_NAGLOWEK = {0}", Id)));
               
                // Numeracja, jeśli podlista pozycji została już utworzona
                if (inwentaryzacjaPozycje != null)
                    inwentaryzacjaPozycje.Przenumeruj(Sortowanie());
            }

            // Writing the totals to the editor fields updates the summary section; ROZNICA is
            // counted minus book, for example 950.00 − 1000.00 = −50.00.
            this["WARTOSC_KSIEGOWA"].Value = wartoscKsiegowa;
            this["WARTOSC_SPISANA"].Value = wartoscSpisana;
            this["ROZNICA"].Value = this["WARTOSC_SPISANA"].AsDecimal - this["WARTOSC_KSIEGOWA"].AsDecimal;
        }

        /// <summary>
        /// Ustawia wartości domyślnych dla dokumentu lub sortowania dla podlisty
        /// </summary>
        protected override void SetDefault()
        {
            // The default date is whatever Dokument.KolejnaData returns for today for this
            // document; ValueChanged applies the same adjustment to a date typed by the user.
            this["DATA"].Value = Dokument.KolejnaData("DATA_SPRZEDAZY", DateTime.Now, 0, Id);
            // New counts are numbered by name until the user sorts by another column; UKRYJ_ZEROWE
            // and ZMIENIONO start false, so all rows show and no question is asked on the first
            // date change.
            this["SORTOWANIE"].Value = "NAZWA";
            this["UKRYJ_ZEROWE"].Value = false;
            this["ZMIENIONO"].Value = false;
        }

        /// <summary>
        /// Wywoływana w momencie zmiany wartości pola edytora.
        /// </summary>
        /// <param name="editorField">Pole edytora, które zmieniło wartość</param>
        protected override void ValueChanged(Galnevex.Library.EditorField editorField)
        {
            // The base handler runs first. Only a change of DATA triggers regeneration; other
            // fields are handled entirely by the base class.
            base.ValueChanged(editorField);

            // Zmiana daty otwierającej inwentaryzację
            if (editorField.ColumnName == "DATA")
            {
                // Ustalenie kolejnej dopuszczalnej daty
                this["DATA"].Value = Dokument.KolejnaData("DATA_SPRZEDAZY", editorField.AsDateTime, 0, Id);

                // Rozpoczęcie nowej inwentaryzacji
                if (this["ZMIENIONO"].AsBoolean && (!Galnevex.Library.Controller.QuestionYesNo("Wykryto zmiany w inwentaryzacji. Czy nadpisać ilości spisane ilościami księgowymi z dnia inwentaryzacji?")))
                    PrzepiszKartoteki(false);
                else
                    PrzepiszKartoteki(true);

                // Odświeżenie podlisty
                inwentaryzacjaPozycje.Open();
            }
        }

        /// <summary>
        /// Oblicza wartość księgową i stwierdzoną oraz różnicę.
        /// </summary>
        public void ObliczPodsumowanie()
        {
            // Sumowanie wartości
            DataRow suma = Galnevex.Library.DataBase.TopSelect("SUM(WARTOSC_KSIEGOWA) AS WARTOSCKSIEGOWA, SUM(WARTOSC_SPISANA) AS WARTOSCSPISANA", "INWENTARYZACJA_POZYCJA", "ID_INWENTARYZACJA_NAGLOWEK = " + Id.ToString(), "", "");
            // The sums are stored as currency strings with two decimals; ROZNICA then reads them
            // back through AsDecimal, so the difference is computed from the rounded totals.
            this["WARTOSC_KSIEGOWA"].Value = Galnevex.Library.Utils.ToCurrencyString(suma["WARTOSCKSIEGOWA"], 2);
            this["WARTOSC_SPISANA"].Value = Galnevex.Library.Utils.ToCurrencyString(suma["WARTOSCSPISANA"], 2);
            this["ROZNICA"].Value = Galnevex.Library.Utils.ToCurrencyString(this["WARTOSC_SPISANA"].AsDecimal - this["WARTOSC_KSIEGOWA"].AsDecimal, 2);
        }

        /// <summary>
        /// Odczytuje string sortowania dla inwentaryzacji.
        /// </summary>
        public string Sortowanie()
        {
            // An empty SORTOWANIE falls back to NAZWA, the same default that Przenumeruj uses for
            // an empty column.
            return (this["SORTOWANIE"].AsString.Length > 0 ? this["SORTOWANIE"].AsString : "NAZWA");
        }
    }

    /// <summary>
    /// Browser pozycji inwentaryzacji.
    /// </summary>
    public class BrowserInwentaryzacjaPozycja : Galnevex.Library.Browser
    {
        /// <summary>
        /// Owning editor; null means the grid shows a document outside an editor. In that case it
        /// is read-only, lacks the zero-filter and collector options, and takes UKRYJ_ZEROWE from
        /// the database instead.
        /// </summary>
        private EditorInwentaryzacja inwentaryzacja;
        /// <summary>
        /// Menu option whose check mark mirrors the header's UKRYJ_ZEROWE; StatusZerowychClick
        /// keeps the two in step.
        /// </summary>
        private Galnevex.Library.Option statusZerowych;
        /// <summary>
        /// Last sort expression used by BeforeSort, either a column name or a name followed by
        /// DESC; empty at start, so the first sort is ascending.
        /// </summary>
        private string poprzedniaKolumna;

        /// <summary>
        /// Tworzy instancję klasy browsera.
        /// </summary>
        /// <param name="inwentaryzacja">Wartość edytora</param>
        public BrowserInwentaryzacjaPozycja(EditorInwentaryzacja inwentaryzacja)
        {
            // Tabela danych
            TableName = "INWENTARYZACJA_POZYCJA";

            Title = "Pozycje";

            ImageFileName = "inwentaryzacja.png";

            // Typ edytora
            Editor = typeof(EditorInwentaryzacjaPozycja);

            // Kolumny domyślnie sortowane
            SortColumn = "LP";

            // Zablokowanie zmiany sortowania
            SortLocked = true;

            // The editor is kept so that options, filtering and renumbering act on the header
            // being edited.
            this.inwentaryzacja = inwentaryzacja;

            poprzedniaKolumna = "";

            // --- Kolumny ---
            AddColumn("ID_KARTOTEKA");
            // LP is the locked sort column, so the row order on screen is whatever order
            // Przenumeruj last wrote into LP.
            AddColumn("Lp", "LP", Galnevex.Library.GridColumnType.Integer);
            AddColumn("GTIN", "GTIN", Galnevex.Library.GridColumnType.Text);
            AddColumn("Kod kreskowy", "EAN", Galnevex.Library.GridColumnType.Text);
            // The column header text for KOD comes from the Cecha setting, with an empty string as
            // the default.
            AddColumn(Galnevex.Library.Settings.ReadString("Ogolne", "Cecha", ""), "KOD", Galnevex.Library.GridColumnType.Text);
            AddColumn("Kategoria", "KATEGORIA", Galnevex.Library.GridColumnType.Text);
            AddColumn("Nazwa towaru", "NAZWA", Galnevex.Library.GridColumnType.Text2);
            AddColumn("JM", "JM_IDENTYFIKATOR", Galnevex.Library.GridColumnType.Text);
            // The quantity column type is the Float0 value shifted by the PrecyzjaJM setting, so
            // quantities show with the same decimal count used for rounding in PrzepiszKartoteki.
            AddColumn("Ilość księgowa", "ILOSC_KSIEGOWA", (Galnevex.Library.GridColumnType)(Galnevex.Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + Galnevex.Library.GridColumnType.Float0));
            AddColumn("Ilość stwierdzona", "ILOSC_SPISANA", (Galnevex.Library.GridColumnType)(Galnevex.Library.Settings.ReadInt("Ogolne", "PrecyzjaJM", 0) + Galnevex.Library.GridColumnType.Float0));
            AddColumn("Cena [zł]", "CENA", Galnevex.Library.GridColumnType.Money);
            AddColumn("Wartość księgowa [zł]", "WARTOSC_KSIEGOWA", Galnevex.Library.GridColumnType.Money);
            AddColumn("Wartość stwierdzona [zł]", "WARTOSC_SPISANA", Galnevex.Library.GridColumnType.Money);

            // --- Opcje ---
            if (!(inwentaryzacja == null))
            {
                // The zero-filter and collector options exist only when an editor is attached,
                // because their handlers read and change that editor.
                statusZerowych = AddOption(StatusZerowychClick, "Ukrywaj zerowe ilości", "ukryjzerowe.png", "", "", "", false);
                AddOptionSeparator();
                statusZerowych.Check = inwentaryzacja["UKRYJ_ZEROWE"].AsBoolean;

                AddOption(KolektorClick, "POBIERZ_KOLEKTOR", "kolektor.png", "Pobierz ilości z kolektora danych...", "", "", false);

                AddOptionSeparator();
            }
            // The history options are added for every grid, editor or not, and both open a view
            // for the card of the current row.
            AddOption(HistoriaObrotowClick, "HISTORIA_OBROTOW", "historiaobrotow.png", "Historia obrotu towarem...", "H,Control", "", true);
            AddOption(HistoriaDostawClick, "HISTORIA_DOSTAW", "historiadostaw.png", "Historia ostatnich dostaw...", "D,Control", "", true);

            // --- Właściwości ---

            // Browser jest tylko do odczytu jeśli nie ma inwentaryzacji
            IsReadOnly = (inwentaryzacja == null);

            // Udostępnienie wydruku
            IsPrint = false;

            // Kolumny dla użytkownika
            SetDefaultVisible("LP, NAZWA, ILOSC_KSIEGOWA, ILOSC_SPISANA, JM_IDENTYFIKATOR, CENA, WARTOSC_SPISANA, WARTOSC_KSIEGOWA");
        }

        /// <summary>
        /// Wywoływane, gdy dane są ładowane do wiersza.
        /// </summary>
        /// <param name="dataRow">Wiersz, który jest ładowany</param>
        /// <param name="backColor">Kolor tła wiersza</param>
        /// <param name="foreColor">Kolor tekstu wiersza</param>
        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor)
        {
            // Green marks a surplus with a positive count, and red marks a shortfall. For example,
            // book 5 and counted 7 gives green; book 5 and counted 3 gives red; book −2 and
            // counted −1 gives no colour, because the count is not positive.
            if (Galnevex.Library.Utils.ToFloat(dataRow["ILOSC_KSIEGOWA"]) < Galnevex.Library.Utils.ToFloat(dataRow["ILOSC_SPISANA"]) && Galnevex.Library.Utils.ToFloat(dataRow["ILOSC_SPISANA"]) > 0)
                foreColor = "green";
            else if (Galnevex.Library.Utils.ToFloat(dataRow["ILOSC_KSIEGOWA"]) > Galnevex.Library.Utils.ToFloat(dataRow["ILOSC_SPISANA"]))
                foreColor = "red";
            else
                foreColor = "";

            // Row background is left unchanged in every case.
            backColor = "";
        }

        /// <summary>
        /// Ponowna numeracja pozycji dokumentu.
        /// </summary>
        /// <param name="kolumna">Kolumna dokumentu według której należy sortować</param>
        public void Przenumeruj(string kolumna = "")
        {
            // Without an editor there is no header id to renumber.
            if (inwentaryzacja == null)
                return;

            // An empty column means renumbering by name, which is what StatusZerowychClick,
            // AfterDelete and AfterPaste get by calling with no argument.
            if (kolumna == "")
                kolumna = "NAZWA";

            // Numeracja pozycji w SQL
            if (Galnevex.Library.DataBase.DataBaseEngine == Galnevex.Library.DataBaseEngine.MySQL)
            {
                // Zastosowanie dla MySQL, ponieważ proste zapytanie jest zbyt wolne
                StringBuilder zapytanie = new StringBuilder();
                // One UPDATE joined to a numbered subquery. The kolumna text is placed after ORDER
                // BY as given, so an expression like NAZWA DESC numbers rows in descending order.
                zapytanie.AppendLine("UPDATE INWENTARYZACJA_POZYCJA P");
                zapytanie.AppendLine("JOIN (");
                zapytanie.AppendLine("SELECT");
                zapytanie.AppendLine("ID_INWENTARYZACJA_POZYCJA,");
                zapytanie.AppendLine("(@rownum := @rownum + 1) AS LP2");
                zapytanie.AppendLine("FROM INWENTARYZACJA_POZYCJA");
                zapytanie.AppendLine("WHERE ID_INWENTARYZACJA_NAGLOWEK = " + inwentaryzacja.Id);
                // With zeros hidden, only rows where either quantity is non-zero get new numbers;
                // hidden rows keep their previous LP.
                if (inwentaryzacja["UKRYJ_ZEROWE"].AsBoolean)
                    zapytanie.AppendLine("AND (ILOSC_SPISANA <> 0 OR ILOSC_KSIEGOWA <> 0)");
                zapytanie.AppendLine("ORDER BY " + kolumna);
                zapytanie.AppendLine(") T ON P.ID_INWENTARYZACJA_POZYCJA = T.ID_INWENTARYZACJA_POZYCJA");
                zapytanie.AppendLine("SET P.LP = T.LP2");

                // Wywołanie algorytmu szybkiej numeracji
                Galnevex.Library.DataBase.Command("SET @rownum := 0");
                // The session variable must be reset by the preceding command before this one
                // runs, otherwise numbering continues from the previous run's last value.
                Galnevex.Library.DataBase.Command(zapytanie.ToString());
            }
            else
            {
                // All posts of the loop go inside one transaction, committed after the last row.
                Galnevex.Library.DataBase.BeginTransaction();

                // Numbering starts at 1 and follows the order of the SELECT below, which is sorted
                // by kolumna.
                int licznik = 1;

                // Numeruje kolejne wiersze dokumentu
                foreach (DataRow pozycja in Galnevex.Library.DataBase.Select("*", "INWENTARYZACJA_POZYCJA", "ID_INWENTARYZACJA_NAGLOWEK = " + inwentaryzacja.Id.ToString(), kolumna, "", 0, 0).Rows)
                {
                    // Numerowane są tylko widoczne pozycje
                    pozycja.BeginEdit();
                    // A row gets the next number when zeros are not hidden, or when at least one
                    // of its two quantities is non-zero; every row is posted either way.
                    if ((inwentaryzacja["UKRYJ_ZEROWE"].AsBoolean && !(Galnevex.Library.Utils.ToDecimal(pozycja["ILOSC_SPISANA"]) == 0 && Galnevex.Library.Utils.ToDecimal(pozycja["ILOSC_KSIEGOWA"]) == 0)) || (!inwentaryzacja["UKRYJ_ZEROWE"].AsBoolean))
                        pozycja["LP"] = licznik++;
                    Galnevex.Library.DataBase.Post(pozycja);
                }

                Galnevex.Library.DataBase.Commit();
            }
        }

        /// <summary>
        /// Wywoływana przed sortowaniem danych według kolumny.
        /// </summary>
        /// <param name="columnName">Nazwa kolumny, według której będą sortowane dane</param>
        public override void BeforeSort(string columnName)
        {
            // Outside an editor the grid sorts the normal way, with no renumbering.
            if (inwentaryzacja == null)
            {
                base.BeforeSort(columnName);
                return;
            }

            // Sortowanie malejące po tej samej kolumnie
            if (columnName == poprzedniaKolumna)
                poprzedniaKolumna = columnName + " DESC";
            else
                poprzedniaKolumna = columnName;

            // Utrwalenie na dokumencie gdyż sortujemy od nowa
            inwentaryzacja["SORTOWANIE"].Value = poprzedniaKolumna;

            // Sorting is done by rewriting LP in the database and reopening, since display order
            // is locked to LP.
            Przenumeruj(poprzedniaKolumna);

            // Otwarcie - przecież kolejność wierszy się zmieniła
            Open();
        }

        private void StatusZerowychClick(object sender, EventArgs e)
        {
            // The header flag is changed in the editor and read from there by Open and
            // Przenumeruj.
            inwentaryzacja["UKRYJ_ZEROWE"].Value = !inwentaryzacja["UKRYJ_ZEROWE"].AsBoolean;
            statusZerowych.Check = inwentaryzacja["UKRYJ_ZEROWE"].AsBoolean;

            // Poprzenumerowanie
            Przenumeruj();

            // Reopening applies the new filter set by Open from UKRYJ_ZEROWE.
            Open();
        }

        private void HistoriaObrotowClick(object sender, EventArgs e)
        {
            // With nothing selected there is no current row to read a card id from.
            if (SelectedCount == 0)
                return;

            Galnevex.Library.Controller.Update(new EditorHistoriaObrotow() { OwnerView = this }, Galnevex.Library.Utils.ToLong(Row["ID_KARTOTEKA"]));
        }
        private void HistoriaDostawClick(object sender, EventArgs e)
        {
            if (SelectedCount == 0)
                return;

            Galnevex.Library.Controller.Update(new EditorHistoriaDostaw() { OwnerView = this }, Galnevex.Library.Utils.ToLong(Row["ID_KARTOTEKA"]));
        }
        private void KolektorClick(object sender, EventArgs e)
        {
            // An empty or null file name ends the import with no change.
            string nazwa = Galnevex.Library.Controller.OpenFileBox("Otwórz plik z kolektora", "Pliki tekstowe (*.txt)|*.txt|Pliki CSV (*.csv)|*.csv|Wszystkie pliki (*.*)|*.*", "csv", "");
            if (!String.IsNullOrEmpty(nazwa))
            {
                // Licznik zmian
                int liczba = 0;

                // Wczytanie pliku
                string[] plik = System.IO.File.ReadAllLines(nazwa);

                // Dane
                DataTable pozycje = Galnevex.Library.DataBase.Select("*", "INWENTARYZACJA_POZYCJA", String.Format("ID_INWENTARYZACJA_NAGLOWEK = {0}", inwentaryzacja.Id), "", "", 0, 0);
                // Each line is handled on its own; the separator is chosen per line, testing tab,
                // then semicolon, then comma. The first column is matched against EAN and the
                // second is read as the counted quantity, so "ABC;12" sets 12 on every position
                // whose EAN is ABC. Further columns are ignored.
                foreach (string linia in plik)
                {
                    string[] kolumna;

                    // Pomijanie pustych linii
                    if (linia.Trim().Length == 0)
                        continue;

                    // Format kolumn
                    char[] separator;
                    // A line with none of the three separators ends the import with an error. Rows
                    // already posted stay saved, and the refresh and totals below are skipped.
                    if (linia.IndexOf("\t") >= 0)
                        separator = new char[] { '\t' };
                    else if (linia.IndexOf(";") >= 0)
                        separator = new char[] { ';' };
                    else if (linia.IndexOf(",") >= 0)
                        separator = new char[] { ',' };
                    else
                    {
                        Galnevex.Library.Controller.Error("Nierozpoznany format pliku.");
                        return;
                    }

                    // Rozpoznanie kolumn
                    kolumna = linia.Split(separator);
                    // A separator present but fewer than two fields also ends the import with an
                    // error.
                    if (kolumna.Length < 2)
                    {
                        Galnevex.Library.Controller.Error("Nierozpoznany format pliku.");
                        return;
                    }

                    // Szukanie w pozycjach
                    DataRow[] wiersze = pozycje.Select("EAN = '" + kolumna[0].Replace("'", "''") + "'");
                    // Several positions with the same EAN all receive the same quantity; an EAN
                    // with no position is skipped without notice.
                    if (wiersze.Length > 0)
                        foreach(DataRow pozycja in wiersze)
                        {
                            // Aktualizacja ilości w zapisanych danych
                            pozycja.BeginEdit();
                            // The counted quantity is stored and WARTOSC_SPISANA is recomputed
                            // from it.
                            pozycja["ILOSC_SPISANA"] = Galnevex.Library.Utils.ToDecimal(kolumna[1]);
                            // The new value is rounded to two decimals from the stored price, like
                            // the values set in PrzepiszKartoteki.
                            pozycja["WARTOSC_SPISANA"] = Galnevex.Library.Utils.Round2(Galnevex.Library.Utils.ToDecimal(pozycja["CENA"]) * Galnevex.Library.Utils.ToDecimal(pozycja["ILOSC_SPISANA"]));
                            Galnevex.Library.DataBase.Post(pozycja);

                            liczba++;
                        }
                }

                // Odświeżenie edytora i przeliczenie wartości
                Open();
                // Header totals are recalculated from the database after all lines are posted.
                inwentaryzacja.ObliczPodsumowanie();

                Galnevex.Library.Controller.Information("Dane zostały zsynchronizowane.");
            }
        }

        /// <summary>
        /// Otwiera dane.
        /// </summary>
        public override void Open()
        {
            // Utworzenie danych
            if ((inwentaryzacja != null && inwentaryzacja["UKRYJ_ZEROWE"].AsBoolean) || (inwentaryzacja == null && Galnevex.Library.Utils.ToBool(Galnevex.Library.DataBase.SimpleSelect("UKRYJ_ZEROWE", "INWENTARYZACJA_NAGLOWEK", "ID_INWENTARYZACJA_NAGLOWEK = " + FilterId.ToString(), "", ""))))
                SetWhere(10, "(ILOSC_SPISANA <> 0 OR ILOSC_KSIEGOWA <> 0)");
            else
                SetWhere(10, "");

            // Slot 10 of the filters carries the zero-row condition; setting it to empty clears
            // any filter left from an earlier open.
            base.Open();
        }

        /// <summary>
        /// Kasuje wiersz.
        /// </summary>
        public override void AfterDelete()
        {
            // After a row is removed, totals and numbering are rebuilt so LP stays continuous and
            // the header matches the remaining rows.
            base.AfterDelete();

            // Ponowne obliczenie wartości inwentaryzacji
            Inwentaryzacja.ObliczPodsumowanie();

            // Ponowna numeracja
            Przenumeruj();
        }

        /// <summary>
        /// Wklej pozycję z innego dokumentu.
        /// </summary>
        /// <param name="identities">Oryginalne indentyfikatory w schowku</param>
        public override void AfterPaste(Collection<long> identities)
        {
            // Pasted positions are added by the base class; totals are then recomputed and LP
            // renumbered by name.
            base.AfterPaste(identities);

            // Ponowne obliczenie wartości inwentaryzacji
            Inwentaryzacja.ObliczPodsumowanie();

            // Ponowna numeracja
            Przenumeruj();
        }

        /// <summary>
        /// Zwraca inwentaryzację zawierającą te pozycje.
        /// </summary>
        public EditorInwentaryzacja Inwentaryzacja
        {
            // Gives read access to the owning editor; null when the grid runs without one.
            get { return inwentaryzacja; }
        }
    }
}
