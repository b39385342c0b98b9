/*
 * Edits one INWENTARYZACJA_POZYCJA row belonging to an inventory whose editor is reached through
 * the owning BrowserInwentaryzacjaPozycja. SetDefault has the user pick an item from
 * BrowserKartoteki and aborts if the item is already on this inventory. It then copies the item's
 * data and positive stock, and fills CENA according to the inventory's RODZAJ_CEN. SaveData
 * computes both values and sets INDEKS on MySQL, marks the inventory as changed and saves. It then
 * renumbers LP across the inventory in the inventory's sort order and asks the inventory to
 * recompute its summary.
 */
using Galnevex.Library;

namespace TalroVia.Faktura
{
    /// <summary>
    /// Edytor towaru na formularzu inwentaryzacji.
    /// </summary>
    public class EditorInwentaryzacjaPozycja : Editor
    {
        /// <summary>
        /// Konstruktor.
        /// </summary>
        public EditorInwentaryzacjaPozycja()
        {
            TableName = "INWENTARYZACJA_POZYCJA";
            DescriptionColumnName = "NAZWA";
            ImageFileName = "inwentaryzacja.png";
        }

        /// <summary>
        /// Metoda tworzy wygląd edytora i przygotowuje jego pola.
        /// </summary>
        public override void Create()
        {
            AddSection("Dane towaru");
            // SetDefault fills ID_KARTOTEKA from the chosen item. SaveData uses it to build INDEKS
            // on MySQL.
            AddDataField("ID_KARTOTEKA", "ID_KARTOTEKA", EditorFieldType.Integer, false, 0, "", null);

            AddDataField("GTIN", "GTIN", EditorFieldType.Text, false, 0, "", null);
            AddDataField("Kod kreskowy", "EAN", EditorFieldType.Text, false, 0, "", null);
            AddDataField(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", EditorFieldType.Text, false, 0, "", null);
            AddDataField("Kategoria", "KATEGORIA", "IDENTYFIKATOR", "IDENTYFIKATOR", "KARTOTEKA_KATEGORIA", "", "IDENTYFIKATOR", true, typeof(TreeTowaryUslugiKategorie), "IDENTYFIKATOR", false);
            AddDataField("Nazwa towaru", "NAZWA", EditorFieldType.HyperText, false, 0, "", null);

            AddSeparator("Ilości i cena");
            AddDataField("JM", "JM_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "JM", "", "IDENTYFIKATOR", false, typeof(BrowserJM), "IDENTYFIKATOR", false);
            // SaveData multiplies each of these two quantities by CENA to get WARTOSC_KSIEGOWA and
            // WARTOSC_SPISANA.
            AddDataField("Ilość księgowa", "ILOSC_KSIEGOWA", EditorFieldType.Decimal, false, 0, "", null);
            AddDataField("Ilość stwierdzona", "ILOSC_SPISANA", EditorFieldType.Decimal, false, 0, "", null);
            AddDataField("Cena [zł]", "CENA", EditorFieldType.Currency, false, 0, "", null);
        }

        /// <summary>
        /// Metoda wypełnia formatkę pokazywaną, kiedy wstawiamy dokument na podstawie wzorca.
        /// </summary>
        protected override void SetDefault()
        {
            // A plain BrowserKartoteki is used here, not BrowserKartotekiDokument, so the picker
            // gets no document creation button.
            BrowserKartoteki BrowserKartoteki = new BrowserKartoteki();

            // If BrowserOpen returns false, none of the fields are filled.
            if (Controller.BrowserOpen(BrowserKartoteki, true))
            {
                this["ID_KARTOTEKA"].Value = BrowserKartoteki.Id;

                // ID_KARTOTEKA has already been assigned by this point. A duplicate is any
                // existing row with the same item and the same ID_INWENTARYZACJA_NAGLOWEK, and
                // finding one aborts the insert after the warning.
                if (DataFunctions.Count("INWENTARYZACJA_POZYCJA", "ID_KARTOTEKA = " + BrowserKartoteki.Id.ToString() + " AND ID_INWENTARYZACJA_NAGLOWEK = " + this["ID_INWENTARYZACJA_NAGLOWEK"].AsLong.ToString()) > 0)
                {
                    Controller.Warning("Wybrany towar znajduje się już na spisie.");
                    Abort("");
                    return;
                }

                // The left joins keep the item even when it has no category or unit, in which case
                // KATEGORIA or JM comes back null.
                System.Data.DataRow DataRow = DataBase.TopSelect("K.*, KK.IDENTYFIKATOR AS KATEGORIA, J.IDENTYFIKATOR AS JM", "((KARTOTEKA K LEFT OUTER JOIN KARTOTEKA_KATEGORIA KK ON KK.ID_KARTOTEKA_KATEGORIA = K.ID_KARTOTEKA_KATEGORIA) LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM)", "K.ID_KARTOTEKA = " + BrowserKartoteki.Id.ToString(), "", "");

                this["GTIN"].Value = DataRow["GTIN"];
                this["EAN"].Value = DataRow["EAN"];
                this["KATEGORIA"].Value = DataRow["KATEGORIA"];
                this["NAZWA"].Value = DataRow["NAZWA"];
                this["JM_IDENTYFIKATOR"].Value = DataRow["JM"];

                // A stock of 12.5 sets both quantities to 12.5, while a stock of -3 or 0 sets both
                // to 0. Either way, the counted quantity starts equal to the book quantity.
                if (Utils.ToFloat(DataRow["STAN_AKTUALNY"]) > 0)
                {
                    this["ILOSC_KSIEGOWA"].Value = DataRow["STAN_AKTUALNY"];
                    this["ILOSC_SPISANA"].Value = DataRow["STAN_AKTUALNY"];
                }
                else
                {
                    this["ILOSC_KSIEGOWA"].Value = 0;
                    this["ILOSC_SPISANA"].Value = 0;
                }

                EditorInwentaryzacja EditorInwentaryzacja = (OwnerView as BrowserInwentaryzacjaPozycja).Inwentaryzacja;
                decimal CenaNetto = 0, CenaSrednia = 0, CenaSredniaBrutto = 0, CenaOstatnia = 0, CenaOstatniaBrutto = 0, CenaSredniaZOstatnichDostaw = 0, CenaSredniaZOstatnichDostawBrutto = 0;

                // Only these six price kinds need prices computed as of the inventory date. For
                // every other kind, the local prices stay at 0 and are not read.
                if (EditorInwentaryzacja["RODZAJ_CEN"].AsInt == 4 || EditorInwentaryzacja["RODZAJ_CEN"].AsInt == 5 || EditorInwentaryzacja["RODZAJ_CEN"].AsInt == 6 || EditorInwentaryzacja["RODZAJ_CEN"].AsInt == 11 || EditorInwentaryzacja["RODZAJ_CEN"].AsInt == 12 || EditorInwentaryzacja["RODZAJ_CEN"].AsInt == 13)
                    Magazyn.PodajCenyNaDzien(this["ID_KARTOTEKA"].AsLong, EditorInwentaryzacja["DATA"].AsDateTime, out CenaNetto, out CenaSrednia, out CenaSredniaBrutto, out CenaOstatnia, out CenaOstatniaBrutto, out CenaSredniaZOstatnichDostaw, out CenaSredniaZOstatnichDostawBrutto, 0, 0, EditorInwentaryzacja.Id);

                // Codes 0–3 copy CENA1–CENA4 and 7–10 copy CENA_BRUTTO1–CENA_BRUTTO4 as stored.
                // Codes 4–6 and 11–13 take the computed net and gross values, rounded by Round2.
                // Code 14 takes the price from the latest closed inventory. Any other code leaves
                // CENA as it was.
                switch (EditorInwentaryzacja["RODZAJ_CEN"].AsInt)
                {
                    case 0:
                        this["CENA"].Value = DataRow["CENA1"];
                        break;
                    case 1:
                        this["CENA"].Value = DataRow["CENA2"];
                        break;
                    case 2:
                        this["CENA"].Value = DataRow["CENA3"];
                        break;
                    case 3:
                        this["CENA"].Value = DataRow["CENA4"];
                        break;
                    case 4:
                        this["CENA"].Value = Utils.Round2(CenaSrednia);
                        break;
                    case 5:
                        this["CENA"].Value = Utils.Round2(CenaOstatnia);
                        break;
                    case 6:
                        this["CENA"].Value = Utils.Round2(CenaSredniaZOstatnichDostaw);
                        break;
                    case 7:
                        this["CENA"].Value = DataRow["CENA_BRUTTO1"];
                        break;
                    case 8:
                        this["CENA"].Value = DataRow["CENA_BRUTTO2"];
                        break;
                    case 9:
                        this["CENA"].Value = DataRow["CENA_BRUTTO3"];
                        break;
                    case 10:
                        this["CENA"].Value = DataRow["CENA_BRUTTO4"];
                        break;
                    case 11:
                        this["CENA"].Value = Utils.Round2(CenaSredniaBrutto);
                        break;
                    case 12:
                        this["CENA"].Value = Utils.Round2(CenaOstatniaBrutto);
                        break;
                    case 13:
                        this["CENA"].Value = Utils.Round2(CenaSredniaZOstatnichDostawBrutto);
                        break;
                    case 14:
                        // This reads P.CENA from the rows of closed inventories for the same item,
                        // ordered by N.DATA descending, so the row from the most recent date is
                        // used.
                        this["CENA"].Value = Utils.ToDecimal(DataBase.SimpleSelect("P.CENA", "INWENTARYZACJA_POZYCJA P LEFT OUTER JOIN INWENTARYZACJA_NAGLOWEK N ON P.ID_INWENTARYZACJA_NAGLOWEK = N.ID_INWENTARYZACJA_NAGLOWEK", "N.ZAMKNIETA = TRUE AND P.ID_KARTOTEKA = " + this["ID_KARTOTEKA"].AsLong.ToString(), "N.DATA DESC", ""));
                        break;
                }
            }
        }

        /// <summary>
        /// Metoda obsługuje zapis rekordu w tabeli.
        /// </summary>
        protected override void SaveData()
        {
            EditorInwentaryzacja EditorInwentaryzacja = (OwnerView as BrowserInwentaryzacjaPozycja).Inwentaryzacja;

            // With a quantity of 3.5 and a CENA of 12.00, the value is 42.00. Both values are set
            // before base.SaveData so that they are stored with the row.
            this["WARTOSC_KSIEGOWA"].Value = this["ILOSC_KSIEGOWA"].AsDecimal * this["CENA"].AsDecimal;
            this["WARTOSC_SPISANA"].Value = this["ILOSC_SPISANA"].AsDecimal * this["CENA"].AsDecimal;

            if (DataBase.DataBaseEngine == DataBaseEngine.MySql)
            {
                // INDEKS is the header ID times 4294967296 plus the item ID. Header 3 with item 17
                // gives 12884901905. A row without an item gets the negative of its own Id
                // instead, so Id 25 gives -25.
                if (this["ID_KARTOTEKA"].AsLong != 0)
                    this["INDEKS"].Value = (this["ID_INWENTARYZACJA_NAGLOWEK"].AsLong * 4294967296) + this["ID_KARTOTEKA"].AsLong;
                else
                    this["INDEKS"].Value = -Id;
            }

            // ZMIENIONO is set on the owning inventory editor, not on this row.
            EditorInwentaryzacja["ZMIENIONO"].Value = true;
            base.SaveData();

            // The same sort clause drives LP numbering in both database branches.
            string SortQuery = EditorInwentaryzacja.Sortowanie();

            if (DataBase.DataBaseEngine == DataBaseEngine.MySql)
            {
                System.Text.StringBuilder StringBuilder = new System.Text.StringBuilder();
                StringBuilder.AppendLine("UPDATE INWENTARYZACJA_POZYCJA P");
                StringBuilder.AppendLine("JOIN (");
                StringBuilder.AppendLine("SELECT");
                StringBuilder.AppendLine("ID_INWENTARYZACJA_POZYCJA,");
                // The subquery numbers rows through the @rownum variable in ORDER BY order, and
                // the join writes each number into that row's LP.
                StringBuilder.AppendLine("(@rownum := @rownum + 1) AS LP2");
                StringBuilder.AppendLine("FROM INWENTARYZACJA_POZYCJA");
                StringBuilder.AppendLine("WHERE ID_INWENTARYZACJA_NAGLOWEK = " + this["ID_INWENTARYZACJA_NAGLOWEK"].AsLong.ToString());

                // When zero rows are hidden, rows with both quantities at 0 are left out of the
                // numbering and keep their previous LP.
                if (EditorInwentaryzacja["UKRYJ_ZEROWE"].AsBoolean)
                    StringBuilder.AppendLine("AND (ILOSC_SPISANA <> 0 OR ILOSC_KSIEGOWA <> 0)");

                StringBuilder.AppendLine("ORDER BY " + SortQuery);
                StringBuilder.AppendLine(") T ON P.ID_INWENTARYZACJA_POZYCJA = T.ID_INWENTARYZACJA_POZYCJA");
                StringBuilder.AppendLine("SET P.LP = T.LP2");

                // The variable is reset in its own command before the UPDATE. Without the reset,
                // numbering would continue from an earlier value, or stay NULL if the variable was
                // never set.
                DataBase.Command("SET @rownum := 0");
                DataBase.Command(StringBuilder.ToString());
            }
            else
            {
                // Numbering starts at 1 and follows the order of the query. Each row is put into
                // edit mode, given its LP and posted separately.
                int LP = 1;
                System.Data.DataTable DataTable;
                if (EditorInwentaryzacja["UKRYJ_ZEROWE"].AsBoolean)
                    DataTable = DataBase.Select("*", "INWENTARYZACJA_POZYCJA", "ID_INWENTARYZACJA_NAGLOWEK = " + this["ID_INWENTARYZACJA_NAGLOWEK"].AsLong.ToString() + " AND (ILOSC_SPISANA <> 0 OR ILOSC_KSIEGOWA <> 0)", SortQuery, "", 0, 0);
                else
                    DataTable = DataBase.Select("*", "INWENTARYZACJA_POZYCJA", "ID_INWENTARYZACJA_NAGLOWEK = " + this["ID_INWENTARYZACJA_NAGLOWEK"].AsLong.ToString(), SortQuery, "", 0, 0);


                foreach (System.Data.DataRow DataRow in DataTable.Rows)
                {
                    DataRow.BeginEdit();
                    DataRow["LP"] = LP++;
                    DataBase.Post(DataRow);
                }
            }

            (OwnerView as BrowserInwentaryzacjaPozycja).Inwentaryzacja.ObliczPodsumowanie();
        }
    }
}
