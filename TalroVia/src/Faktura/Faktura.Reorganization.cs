/*
 * One-off reorganization routines that bring an existing invoicing database and its settings up to
 * a newer layout or repair stored values. Most routines read rows through DataBase.Select,
 * TopSelect or SimpleSelect, change fields between BeginEdit and DataBase.Post, or send raw UPDATE
 * and INSERT text through DataBase.Command. Others only read and write values through Settings. No
 * routine calls another; they share only the database connection and the settings store. Several
 * routines guard themselves with a filter or a stored flag, so a second run finds nothing left to
 * change.
 */
using Galnevex.Library;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
namespace TalroVia.Faktura
{
    public partial class Faktura : Main
    {
        /// <summary>
        /// Marks a WALUTA row as used for every header that names it; a currency on many headers is
        /// updated once per header, which leaves the same result because the update only sets TRUE.
        /// </summary>
        private void UstawWalute()
        {
            DataTable dt = DataBase.Select("WALUTA_IDENTYFIKATOR", "NAGLOWEK", "", "", "WALUTA_IDENTYFIKATOR");

            foreach(DataRow row in dt.Rows)
            {
                DataBase.Command("UPDATE WALUTA SET WALUTA_UZYTA = TRUE WHERE " + DataFunctions.WhereEquals("IDENTYFIKATOR", row["WALUTA_IDENTYFIKATOR"].ToString()));
            }
        }

        /// <summary>
        /// Same pattern as the currency pass: every document type that appears on at least one
        /// header gets DOKUMENT_UZYTY set; types on no header keep their current flag.
        /// </summary>
        private void UstawDokumentyUzyte()
        {
            DataTable dt = DataBase.Select("ID_DOKUMENT", "NAGLOWEK", "", "", "ID_DOKUMENT");

            foreach (DataRow row in dt.Rows)
            {
                DataBase.Command($"UPDATE DOKUMENT SET DOKUMENT_UZYTY = TRUE WHERE ID_DOKUMENT = {row["ID_DOKUMENT"]}");
            }
        }

        private void UstawDatyInwentaryzacji()
        {
        }

        private void UstawOstatnieDatyUzyciaKartotek()
        {
            // Multiplier -1 lines count as sales and +1 lines as purchases. The latest document
            // date of each kind is copied onto the item. An item whose lines have no matching
            // header gets no date (NULL).
            DataTable dt = DataBase.Select("P.ID_KARTOTEKA, MAX(N.DATA_SPRZEDAZY) AS DS", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK", "P.MNOZNIK = -1 AND NOT P.ID_KARTOTEKA IS NULL GROUP BY P.ID_KARTOTEKA");
            // An item with no sale lines is absent from the grouped result, so its existing
            // DATA_SPRZEDAZY stays untouched; only items that are present get overwritten, with
            // the literal NULL when DS is DBNull.
            foreach (DataRow d in dt.Rows)
            {
                DataBase.Command("UPDATE KARTOTEKA SET DATA_SPRZEDAZY = " + (d["DS"] is DBNull ? "NULL" : Utils.ToOADateString(d["DS"])) + " WHERE ID_KARTOTEKA = " + d["ID_KARTOTEKA"]?.ToString());
            }

            // Same grouping for purchase lines, but the result goes to DATA_ZAKUPU; for example,
            // item 7 with purchase lines on headers dated the 3rd and the 10th gets the 10th.
            dt = DataBase.Select("P.ID_KARTOTEKA, MAX(N.DATA_SPRZEDAZY) AS DZ", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK", "P.MNOZNIK = 1 AND NOT P.ID_KARTOTEKA IS NULL GROUP BY P.ID_KARTOTEKA");
            foreach (DataRow d in dt.Rows)
            {
                DataBase.Command("UPDATE KARTOTEKA SET DATA_ZAKUPU = " + (d["DZ"] is DBNull ? "NULL" : Utils.ToOADateString(d["DZ"])) + " WHERE ID_KARTOTEKA = " + d["ID_KARTOTEKA"]?.ToString());
            }
        }

        /// <summary>
        /// Aktulizacja systemu: tworzy tabelę rozrachunków na podstawie tabeli splat
        /// </summary>
        private void UtworzRozrachunki()
        {
            // Every settlement this routine creates is inserted with UKRYTY = TRUE, so clearing
            // those rows first keeps a rerun from doubling them.
            DataBase.Command("DELETE FROM ROZRACHUNKI WHERE UKRYTY = TRUE");
            // The left join keeps payments whose header is gone; for those the N.* columns come
            // back as DBNull and ToString turns them into empty strings before padding.
            DataTable dtSplaty = DataBase.Select("S.*, N.*", "SPLATA S LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = S.ID_NAGLOWEK");
            foreach (DataRow splata in dtSplaty.Rows)
            {
                // An exception while inserting or posting skips that payment silently and the loop
                // carries on with the next one.
                try
                {
                    // Insert fills the new row through the callback and returns it; its generated
                    // ID_ROZRACHUNKI is written back onto the payment further down.
                    DataRow dr = DataBase.Insert("ROZRACHUNKI", rozrachunki =>
                    {
                        rozrachunki["DATA"] = splata["DATA"];
                        // PadRight only lengthens the text to the fixed width; a longer value is
                        // not cut.
                        rozrachunki["NUMER"] = splata["NUMER"].ToString().PadRight(32);
                        rozrachunki["POZOSTALO"] = 0;
                        rozrachunki["POZOSTALO_PLN"] = 0;
                        // Sale documents book the amount as income with kind 1 for "Gotówka" and 3
                        // otherwise; all other documents book it as expense with kind 2 or 4, and
                        // the column for the other direction is left unset.
                        if (Dokument.Sprzedaz(splata["ID_DOKUMENT"]))
                        {
                            if (splata["PLATNOSC_IDENTYFIKATOR"].ToString() == "Gotówka") rozrachunki["ID_ROZRACHUNKI_RODZAJ"] = 1L;
                            else rozrachunki["ID_ROZRACHUNKI_RODZAJ"] = 3L;
                            rozrachunki["PRZYCHOD"] = splata["KWOTA"];
                            rozrachunki["PRZYCHOD_PLN"] = splata["KWOTA_PLN"];
                        }
                        else
                        {
                            if (splata["PLATNOSC_IDENTYFIKATOR"].ToString() == "Gotówka") rozrachunki["ID_ROZRACHUNKI_RODZAJ"] = 2L;
                            else rozrachunki["ID_ROZRACHUNKI_RODZAJ"] = 4L;
                            rozrachunki["ROZCHOD"] = splata["KWOTA"];
                            rozrachunki["ROZCHOD_PLN"] = splata["KWOTA_PLN"];
                        }
                        rozrachunki["SUMA_SPLAT"] = splata["KWOTA"];
                        rozrachunki["SUMA_SPLAT_PLN"] = splata["KWOTA_PLN"];
                        rozrachunki["ID_KONTRAHENT"] = splata["ID_PLATNIK"];
                        rozrachunki["KONTRAHENT_NAZWA"] = splata["PLATNIK_NAZWA"].ToString().PadRight(250);
                        rozrachunki["KONTRAHENT_NIP"] = splata["PLATNIK_NIP"].ToString().PadRight(20);
                        rozrachunki["KONTRAHENT_ADRES"] = splata["PLATNIK_ADRES"].ToString().PadRight(50);
                        rozrachunki["KONTRAHENT_KOD"] = splata["PLATNIK_KOD"].ToString().PadRight(10);
                        rozrachunki["KONTRAHENT_MIEJSCOWOSC"] = splata["PLATNIK_MIEJSCOWOSC"].ToString().PadRight(50);
                        // The new row is fully paid (zero remaining, payment sum equal to the
                        // amount) and hidden, which is also the mark the delete above relies on.
                        rozrachunki["ROZLICZONY"] = true;
                        rozrachunki["UKRYTY"] = true;
                    });
                    // Links the source payment to its generated settlement row.
                    splata.BeginEdit();
                    splata["ID_ROZRACHUNKI"] = dr["ID_ROZRACHUNKI"];
                    DataBase.Post(splata);
                }
                catch (Exception)
                {
                }
            }
        }

        private void PoprawDokumentyAllegro()
        {
            // Picks headers whose net total differs from the PLN net total even though the rate is
            // 1.
            DataTable naglowki = DataBase.Select("*", "NAGLOWEK", "SUMA_NETTO <> SUMA_NETTO_PLN AND WALUTA_KURS = 1");
            foreach(DataRow naglowek in naglowki.Rows)
            {
                // The header's VAT summary rows are removed, then the header is posted with no
                // field changed, so whatever DataBase.Post does on saving a header runs again for
                // it.
                DataBase.Delete("ZESTAWIENIE_VAT", "ID_NAGLOWEK = " + naglowek["ID_NAGLOWEK"]?.ToString());
                naglowek.BeginEdit();
                DataBase.Post(naglowek);
            }
        }

        private void PoprawMPP()
        {
            // Without any header still marked 'MPP' there is nothing to convert; because the
            // marker is cleared at the end, a rerun also stops here.
            if(DataFunctions.Count("NAGLOWEK", "OZNACZENIE_SPRZEDAZY = 'MPP'")==0) return;
            DataTable pozycje = DataBase.Select("*", "JPKVDEK_POZ");
            // Every JPKVDEK_POZ row is rewritten, not only MPP ones; rows without either tag are
            // posted with the same text.
            foreach (DataRow pozycja in pozycje.Rows)
            {
                pozycja.BeginEdit();
                pozycja["DANE"] = pozycja["DANE"].ToString().Replace("<TypDokumentu>MPP</TypDokumentu>", "<MPP>1</MPP>");
                pozycja["DANE"] = pozycja["DANE"].ToString().Replace("<DokumentZakupu>MPP</DokumentZakupu>", "<MPP>1</MPP>");
                DataBase.Post(pozycja);
            }
            // Clearing the marker must follow the XML rewrite, since the count above is the only
            // thing that decides whether the rewrite runs.
            DataBase.Command("UPDATE NAGLOWEK SET OZNACZENIE_SPRZEDAZY = '' WHERE OZNACZENIE_SPRZEDAZY = 'MPP'");
        }

        /// <summary>
        /// Aktualizacja wprowadza pole data rozliczenia do dokumentów
        /// </summary>
        private void UstawDatyRozliczenia()
        {
            var headers = DataBase.Select("*", "NAGLOWEK", "ROZLICZONY = TRUE");
            foreach (DataRow header in headers.Rows)
            {
                // COUNT always yields one row, so r exists even when the header has no payments;
                // for payments dated the 3rd and 9th the settlement date becomes the 9th.
                DataRow r = DataBase.TopSelect("COUNT(*) AS ILOSC, MAX(DATA) AS DATA_ROZLICZENIA", "SPLATA", "ID_NAGLOWEK = " + header["ID_NAGLOWEK"]?.ToString());
                header.BeginEdit();
                
                if (Utils.ToInt(r["ILOSC"]) > 0)
                {
                    header["DATA_ROZLICZENIA"] = r["DATA_ROZLICZENIA"];
                }
                else
                {
                    // A settled header with no payment rows takes its sale date as the settlement
                    // date.
                    header["DATA_ROZLICZENIA"] = header["DATA_SPRZEDAZY"];
                }

                DataBase.Post(header);
            }
        }

        private void UstawDatyRozliczenia2()
        {
            // Only settled headers still lacking a settlement date are visited.
            var headers = DataBase.Select("*", "NAGLOWEK", "ROZLICZONY = TRUE AND DATA_ROZLICZENIA IS NULL");
            foreach (DataRow header in headers.Rows)
            {
                var data = DataBase.SimpleSelect("MAX(DATA)", "SPLATA", $"ID_NAGLOWEK = {header["ID_NAGLOWEK"]}");
                // MAX over no payments gives null or DBNull, and such headers keep a null date,
                // unlike the pass above, which falls back to the sale date.
                if (data != null && data != DBNull.Value)
                {
                    header.BeginEdit();
                    header["DATA_ROZLICZENIA"] = data;
                    DataBase.Post(header);
                }
            }
        }

        private void UstawGTUProcedury()
        {
            // Headers having at least one position with a nonzero GTU or procedure code.
            DataTable headers = DataBase.Select("*", "NAGLOWEK", "ID_NAGLOWEK IN (SELECT DISTINCT P.ID_NAGLOWEK FROM POZYCJA P WHERE P.GTU <> 0 OR P.PROCEDURA <> 0)");
            foreach (DataRow header in headers.Rows)
            {
                int gtu = 0;
                int procedura = 0;
                DataTable positions = DataBase.Select("ID_POZYCJA, GTU, PROCEDURA", "POZYCJA", "(GTU <> 0 OR PROCEDURA <> 0) AND ID_NAGLOWEK = " + header["ID_NAGLOWEK"]?.ToString());
                foreach (DataRow position in positions.Rows)
                {
                    // Each code sets one bit: positions with GTU 2 and 5 give (1 << 2) | (1 << 5)
                    // = 4 + 32 = 36. A position selected only for its procedure has GTU 0 and so
                    // sets bit 0 of gtu, and the same holds for procedura the other way round.
                    gtu |= 1 << Utils.ToInt(position["GTU"]);
                    procedura |= 1 << Utils.ToInt(position["PROCEDURA"]);
                }
                header.BeginEdit();
                header["GTU"] = gtu;
                header["PROCEDURA"] = procedura;
                DataBase.Post(header);
            }
        }

        private void NaprawDoZaplaty()
        {
            // Headers with a nonzero payment whose amount due differs from the gross total,
            // excluding document types 16 and 90; both currencies' amounts due are reset to the
            // gross totals.
            DataTable headers = DataBase.Select("*", "NAGLOWEK", "SUMA_BRUTTO_PLN <> DO_ZAPLATY_PLN AND WPLATA_PLN <> 0 AND NOT ID_DOKUMENT IN (16, 90)");
            foreach (DataRow header in headers.Rows)
            {
                header.BeginEdit();
                header["DO_ZAPLATY"] = header["SUMA_BRUTTO"];
                header["DO_ZAPLATY_PLN"] = header["SUMA_BRUTTO_PLN"];
                DataBase.Post(header);
            }
        }

        private void UtworzRejestrWysylek()
        {
            // Rebuilds the register's summary columns from the XML stored with each entry.
            DataTable headers = DataBase.Select("*", "_JPK_REGISTER");
            foreach (DataRow header in headers.Rows)
            {
                string x = header["XML"].ToString();
                header.BeginEdit();
                // The purpose is taken from CelZlozenia only when it parses to a positive number.
                if(Utils.ToInt(Utils.GetXMLTag(x, "CelZlozenia", true)) > 0)
                {
                    header["PURPOSE_SUBMITTING"] = Utils.GetXMLTag(x, "CelZlozenia", true);
                }
                else
                {
                    header["PURPOSE_SUBMITTING"] = 1; //generalnie błąd, ale ponownie wysłanie naprawi
                }
                // Period text is the year, then " / " and either a two-digit month (Miesiac "3"
                // becomes "03") or the quarter text from ToQuarterString; with no year, PERIOD is
                // not written here.
                string rok = Utils.GetXMLTag(x, "Rok", true);
                string miesiac = Utils.GetXMLTag(x, "Miesiac", true);
                string kwartal = Utils.GetXMLTag(x, "Kwartal", true);
                string period = "";
                if(rok != "")
                {
                    period = rok;
                    if(miesiac != "")
                    {
                        if (miesiac.Length == 1) miesiac = "0" + miesiac;
                        period += " / " + miesiac;
                    }
                    else if(kwartal != "")
                    {
                        period += " / " + Utils.ToQuarterString(Utils.ToInt(kwartal));
                    }
                    header["PERIOD"] = period;
                }
                // JPK_FA, JPK_FA_RR, JPK_WB, JPK_ST
                string dataOd = Utils.GetXMLTag(x, "DataOd", true);
                string dataDo = Utils.GetXMLTag(x, "DataDo", true);
                // When both range dates exist, "DataOd - DataDo" replaces any year-based period
                // built above.
                if(dataOd != "" && dataDo != "")
                {
                    period = dataOd + " - " + dataDo;
                    header["PERIOD"] = period;
                }
                // The form code comes from the kodSystemowy attribute of the KodFormularza
                // element.
                header["FORM_CODE"] = KodFormularza.ZwrocKodFormularza(Utils.GetXMLAttribute(x, "KodFormularza", "kodSystemowy"));
                // Entries with status 200 and no delivery date take their update date; entries
                // with no create date take their send date.
                if(Utils.ToInt(header["STATUS"]) == 200 && header["DATE_DELIVERY"] == DBNull.Value)
                {
                    header["DATE_DELIVERY"] = header["DATE_UPDATE"];
                }
                if(header["DATE_CREATE"] == DBNull.Value)
                {
                    header["DATE_CREATE"] = header["DATE_SEND"];
                }
                DataBase.Post(header);
            }
        }

        private void PoprawSzablonMaila()
        {
            // Only the template with ID 100 is edited; when it is missing nothing happens.
            DataRow mail = DataBase.TopSelect("*", "EMAIL", "ID_EMAIL = 100");
            if (mail != null)
            {
                mail.BeginEdit();
                // Renames the %NAZWA% placeholder to %DOKUMENT_NAZWA% in both body and subject.
                mail["CONTENT"] = (mail["CONTENT"].ToString().Replace("%NAZWA%", "%DOKUMENT_NAZWA%"));
                mail["SUBJECT"] = (mail["SUBJECT"].ToString().Replace("%NAZWA%", "%DOKUMENT_NAZWA%"));
                DataBase.Post(mail);
            }
        }

        private void NaprawDatyWystawienia()
        {
            // Headers of one fixed month, taken in ID order so the seconds handed out below follow
            // that order.
            DataTable headers = DataBase.Select("*", "NAGLOWEK", "YEAR(DATA_WYSTAWIENIA) = 2025 AND MONTH(DATA_WYSTAWIENIA) = 5", "ID_NAGLOWEK");
            foreach (DataRow header in headers.Rows)
            {
                // Latest issue timestamp already stored for the same calendar day as this header.
                DateTime dt = Utils.ToDateTime(DataBase.SimpleSelect("MAX(DATA_WYSTAWIENIA)", "NAGLOWEK", $"YEAR(DATA_WYSTAWIENIA) = {Utils.ToDateTime(header["DATA_WYSTAWIENIA"]).Year} " +
                    $"AND MONTH(DATA_WYSTAWIENIA) = {Utils.ToDateTime(header["DATA_WYSTAWIENIA"]).Month}"+
                    $" AND DAY(DATA_WYSTAWIENIA) = {Utils.ToDateTime(header["DATA_WYSTAWIENIA"]).Day}"));
                // One second is added only when it stays on the same day; once each header is
                // posted it becomes the new maximum, so headers of one day get 10:00:01, 10:00:02
                // and so on after a maximum of 10:00:00, while at 23:59:59 the second is not added
                // and the headers share that time.
                if (dt.AddSeconds(1).Date < dt.AddDays(1).Date) dt = dt.AddSeconds(1);
                header.BeginEdit();
                header["DATA_WYSTAWIENIA"] = dt;
                DataBase.Post(header);

            }
        }

        private void PrzepiszKonta()
        {
            // Settings slots 1 to 4 become KONTO rows with ID equal to the slot number; empty
            // slots are skipped, so IDs can have gaps.
            for (int i = 1; i <= 4; i++)
            {
                // The account string fills both IDENTYFIKATOR and KONTO; quotes are doubled for
                // the SQL literal, and currency PLN and active are fixed.
                if (Settings.ReadString("DaneFirmy", "Konto" + i, "") != "")
                    DataBase.Command($"INSERT INTO KONTO (ID_KONTO, IDENTYFIKATOR, KONTO, BANK, SWIFT, WALUTA, AKTYWNE) VALUES ({i}, " +
                        $"'{Settings.ReadString("DaneFirmy", "Konto" + i, "").Replace("'", "''")}', '{Settings.ReadString("DaneFirmy", "Konto" + i, "").Replace("'", "''")}', '{Settings.ReadString("DaneFirmy", "Bank" + i, "").Replace("'", "''")}', " +
                        $"'{Settings.ReadString("DaneFirmy", "SWIFT" + i, "").Replace("'", "''")}', 'PLN', TRUE)");
            }
        }

        private void WylaczSumowanie()
        {
            // With warehouse sales present, proformas are no longer counted in document totals.
            if (JestSprzedazMagazyn)
            {
                Settings.WriteBool("Dokumenty", "UwzglednijProformy", false);
            }
        }

        private void UtworzIndeksInwentaryzacji()
        {
            if(DataBase.DataBaseEngine == DataBaseEngine.MySql)
            {
                // The stored flag makes this MySQL migration run once; it is written only after
                // every step below has run.
                if(Settings.ReadBool("DataBase", "MySQL.Reorg1", false) == false)
                {
                    // INDEKS is UNIQUE, so every non-null value set below must differ from all
                    // others.
                    Reorganization("ALTER TABLE INWENTARYZACJA_POZYCJA ADD INDEKS BIGINT UNIQUE");
                    Reorganization("UPDATE INWENTARYZACJA_POZYCJA SET INDEKS = NULL");
                    // Positions without an item get their own ID negated, which cannot equal any
                    // positive value assigned later.
                    Reorganization("UPDATE INWENTARYZACJA_POZYCJA SET INDEKS = -ID_INWENTARYZACJA_POZYCJA WHERE ID_KARTOTEKA IS NULL OR ID_KARTOTEKA = 0");
                    // Each header and item pair that occurs more than once.
                    DataTable dtGrouping = DataBase.Select("SELECT ID_INWENTARYZACJA_NAGLOWEK, ID_KARTOTEKA FROM INWENTARYZACJA_POZYCJA GROUP BY ID_INWENTARYZACJA_NAGLOWEK, ID_KARTOTEKA HAVING COUNT(*) > 1");
                    foreach (DataRow rowGrouping in dtGrouping.Rows)
                    {
                        // Groups whose item converts to 0 already got negative indexes above.
                        if (Utils.ToLong(rowGrouping["ID_KARTOTEKA"]) != 0)
                        {
                            DataTable dt = DataBase.Select("*", "INWENTARYZACJA_POZYCJA", $"ID_INWENTARYZACJA_NAGLOWEK = {rowGrouping["ID_INWENTARYZACJA_NAGLOWEK"]} AND ID_KARTOTEKA = {rowGrouping["ID_KARTOTEKA"]}");
                            // The first row of each duplicate group (n = 0) keeps a null index and
                            // gets the combined value at the end; the rest get their own ID. Which
                            // row counts as first depends on the unordered Select.
                            for(int n=1; n<dt.Rows.Count; n++)
                            {
                                Reorganization($"UPDATE INWENTARYZACJA_POZYCJA SET INDEKS = ID_INWENTARYZACJA_POZYCJA WHERE ID_INWENTARYZACJA_POZYCJA = {dt.Rows[n]["ID_INWENTARYZACJA_POZYCJA"]}");
                            }
                        }
                    }
                    // Header ID times 2^32 plus item ID; header 3 with item 5 gives 3 * 4294967296
                    // + 5 = 12884901893.
                    Reorganization("UPDATE INWENTARYZACJA_POZYCJA SET INDEKS = ID_INWENTARYZACJA_NAGLOWEK * 4294967296 + ID_KARTOTEKA WHERE INDEKS IS NULL AND NOT ID_KARTOTEKA IS NULL");
                    Settings.WriteBool("DataBase", "MySQL.Reorg1", true);
                }
            }
        }

        /// <summary>
        /// Writes, without running it, an SQL script that empties the table and reinserts every row
        /// with ID_&lt;tabela&gt; renumbered from 1 in the order Select returns them.
        /// </summary>
        private void NadajNoweID(string tabela)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"DELETE FROM {tabela};");
            DataTable dtT = DataBase.Select("*", tabela);
            long i = 1;
            foreach (DataRow row in dtT.Rows)
            {
                string pn = "";
                string pv = "";
                foreach(DataColumn c in row.Table.Columns)
                {
                    if (pn.Length > 0) pn += ", ";
                    if (pv.Length > 0) pv += ", ";
                    pn += c.ColumnName;
                    // The key column is recognized only by the exact name ID_ plus the table name;
                    // if no column matches, the old IDs are copied unchanged.
                    if(c.ColumnName == $"ID_{tabela}")
                    {
                        pv += i.ToString();
                    }
                    else if(row[c.ColumnName] == DBNull.Value)
                    {
                        pv += "NULL";
                    }
                    else if(c.DataType.Name == "Int32" || c.DataType.Name == "Int64")
                    {
                        pv += $"{row[c.ColumnName]}";
                    }
                    else
                    {
                        string strValue = row[c.ColumnName].ToString();
                        strValue = strValue.Replace("'", "''");
                        pv += "'" + strValue + "'";
                    }
                }
                sb.AppendLine($"INSERT INTO {tabela} ({pn}) VALUES ({pv});");
                i++;
            }
            // The relative path puts the file in the process's current working directory,
            // overwriting any earlier one.
            System.IO.File.WriteAllText("newrowid.txt", sb.ToString());
        }


        private void PrzepiszKonto()
        {
            // Copies the saved account, bank and SWIFT defaults into the PLN-specific section.
            Settings.WriteString("SaveFields.NAGLOWEK.PLN", "KONTO", Settings.ReadString("SaveFields.NAGLOWEK", "KONTO", ""));
            Settings.WriteString("SaveFields.NAGLOWEK.PLN", "BANK", Settings.ReadString("SaveFields.NAGLOWEK", "BANK", ""));
            Settings.WriteString("SaveFields.NAGLOWEK.PLN", "SWIFT", Settings.ReadString("SaveFields.NAGLOWEK", "SWIFT", ""));

            // Any Mail.Way value other than '0', '1' or '2' is reset to '0'.
            DataBase.Command($"UPDATE _SETTING SET VAL = '0' WHERE PATH = 'Mail.Way' AND VAL <> '0' AND VAL <> '1' AND VAL <> '2'");
        }

        private void UtworzGTIN()
        {
            // GTIN gets the priority just after the NAZWA print column.
            int priority = Utils.ToInt(DataBase.SimpleSelect("PRIORYTET", "WYDRUK", "NAZWA = 'NAZWA'")) + 1;
            DataBase.Command($"INSERT INTO WYDRUK (ID_WYDRUK, ID_DOKUMENT, NAZWA, TYTUL, SZEROKOSC, WIDOCZNOSC, PRIORYTET) VALUES (19, 1, 'GTIN', 'GTIN', 8, TRUE, {priority})");
            // Renumbers all priorities from 0 in priority then ID order; with NAZWA at 2 and a
            // column ID 5 at 3, GTIN (ID 19) also gets 3 and sorts after ID 5, ending at 4.
            DataTable dtT = DataBase.Select("*", "WYDRUK", "", "PRIORYTET, ID_WYDRUK");
            priority = 0;
            foreach (DataRow row in dtT.Rows)
            {
                DataBase.Command($"UPDATE WYDRUK SET PRIORYTET = {priority} WHERE ID_WYDRUK = {row["ID_WYDRUK"]}");
                priority++;
            }
        }

        private void UtworzPKOB()
        {
            // PKOB takes the priority just before GTU, which ties with whatever column already
            // holds that value.
            int priority = Utils.ToInt(DataBase.SimpleSelect("PRIORYTET", "WYDRUK", "NAZWA = 'GTU'")) - 1;
            DataBase.Command($"INSERT INTO WYDRUK (ID_WYDRUK, ID_DOKUMENT, NAZWA, TYTUL, SZEROKOSC, WIDOCZNOSC, PRIORYTET) VALUES (20, 1, 'PKOB', 'PKOB', 8, TRUE, {priority})");
            // The same renumbering as for GTIN; a tie at one priority is settled by ID, so PKOB
            // (ID 20) lands after a lower-ID column in that slot.
            DataTable dtT = DataBase.Select("*", "WYDRUK", "", "PRIORYTET, ID_WYDRUK");
            priority = 0;
            foreach (DataRow row in dtT.Rows)
            {
                DataBase.Command($"UPDATE WYDRUK SET PRIORYTET = {priority} WHERE ID_WYDRUK = {row["ID_WYDRUK"]}");
                priority++;
            }
        }

        private void PrzepiszTokeny()
        {
            string token = Settings.ReadString("KSeF", "Token", "").Trim();
            // Only a trimmed token of exactly 116 characters is moved from Token to Token2, and
            // Token is cleared.
            if(token.Length == 116)
            {
                Settings.WriteString("KSeF", "Token", "");
                Settings.WriteString("KSeF", "Token2", token);
            }
        }

        private void ZamienOznaczenia()
        {
            string odbiorca = Settings.ReadString("Wydruk", "OznaczenieOdbiorca", "");
            // A custom recipient label is copied to the addressee label; empty or default
            // "Odbiorca" values are left alone.
            if (odbiorca != "" && odbiorca != "Odbiorca") Settings.WriteString("Wydruk", "OznaczenieAdresat", odbiorca);
        }

        private void ResetSesji()
        {
            // Clearing the stored refresh token forces a new session on next use.
            Settings.WriteString("KSeF", "RefreshToken", "");
        }

        private void NaprawStatusy440()
        {
            // Headers in status 440 that have a matching KSeF document record are switched to
            // status 200, flagged as sent and given that record's hash; unmatched ones stay at
            // 440.
            var lista = DataBase.Select("*", "NAGLOWEK", "STATUS_KSEF = 440");
            foreach(DataRow row in lista.Rows)
            {
                DataRow ksef = DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", row["KSEF_REFERENCE_NUMBER"].ToString()));
                if(ksef != null)
                {
                    row.BeginEdit();
                    row["STATUS_KSEF"] = 200;
                    row["WYSLANY_DO_KSEF"] = true;
                    row["KSEF_HASH"] = ksef["INVOICE_HASH"];
                    DataBase.Post(row);
                }
            }
        }

        private void PrzypiszStatusy()
        {
            var lista = DataBase.Select("*", "_KSEF_DOCUMENT", "DOCUMENT_TYPE = 1"); //dla faktur
            foreach(DataRow row in lista.Rows)
            {
                // Matches by invoice number, only among headers without a reference yet; TopSelect
                // takes one match, so a rerun skips headers already filled.
                DataRow k = DataBase.TopSelect("*", "NAGLOWEK", "(KSEF_REFERENCE_NUMBER IS NULL OR KSEF_REFERENCE_NUMBER = '') AND " + DataFunctions.WhereEquals("NUMER", row["INVOICE_NUMBER"].ToString()));
                if(k != null)
                {
                    k.BeginEdit();
                    k["STATUS_KSEF"] = 200;
                    k["WYSLANY_DO_KSEF"] = true;
                    k["KSEF_REFERENCE_NUMBER"] = row["KSEF_NUMBER"];
                    k["KSEF_HASH"] = row["INVOICE_HASH"];
                    DataBase.Post(k);
                }
            }
        }

        private void UstalOdciskiPalcow()
        {
            Org.BouncyCastle.X509.X509Certificate cert;

            // The certificate is read as PEM from Store; when the text holds no PEM object,
            // ReadObject returns null and the fingerprint is left as it was.
            using (var sr = new System.IO.StringReader(Store.ReadString("KSeF.Certyfikat.Certyfikat")))
            {
                var pemReader = new Org.BouncyCastle.OpenSsl.PemReader(sr);
                cert = (Org.BouncyCastle.X509.X509Certificate)pemReader.ReadObject();
            }

            if (cert != null)
            {
                byte[] certDer = cert.GetEncoded();
                // SHA-256 of the DER encoding, written as lowercase hex without dashes: bytes AB
                // 01 become "AB-01", then "ab01"; a full digest gives 64 characters.
                byte[] digest = Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA-256", certDer);
                Settings.WriteString("KSeF.Certyfikat", "OdciskPalca", BitConverter.ToString(digest).Replace("-", "").ToLower());
            }

            // The offline certificate goes through the same steps, reusing cert, and stores its
            // own fingerprint.
            using (var sr2 = new System.IO.StringReader(Store.ReadString("KSeF.CertyfikatOffline.Certyfikat")))
            {
                var pemReader = new Org.BouncyCastle.OpenSsl.PemReader(sr2);
                cert = (Org.BouncyCastle.X509.X509Certificate)pemReader.ReadObject();
            }

            if (cert != null)
            {
                byte[] certDer = cert.GetEncoded();
                byte[] digest = Org.BouncyCastle.Security.DigestUtilities.CalculateDigest("SHA-256", certDer);
                Settings.WriteString("KSeF.CertyfikatOffline", "OdciskPalca", BitConverter.ToString(digest).Replace("-", "").ToLower());
            }
        }

        private void NormalizujDatySqlite()
        {
            // Only SQLite databases are touched.
            if (DataBase.DataBaseEngine != DataBaseEngine.SQLite3)
                return;

            var ksefs = DataBase.Select("*", "_KSEF_DOCUMENT");
            foreach (DataRow row in ksefs.Rows)
            {
                // Each of the four date columns is rewritten through ToDateTimeString, so all
                // stored values share that function's text format.
                row.BeginEdit();
                row["ISSUE_DATE"] = Utils.ToDateTimeString(row["ISSUE_DATE"]);
                row["INVOICING_DATE"] = Utils.ToDateTimeString(row["INVOICING_DATE"]);
                row["ACQUISITION_DATE"] = Utils.ToDateTimeString(row["ACQUISITION_DATE"]);
                row["PERMANENT_STORAGE_DATE"] = Utils.ToDateTimeString(row["PERMANENT_STORAGE_DATE"]);
                DataBase.Post(row);
            }
        }
        private void WlaczRachunki()
        {
            // With VAT invoicing, or warehouse sales for a VAT payer, document type 1 is made
            // unavailable in both availability flags.
            if(JestFakturaVAT || (JestSprzedazMagazyn && Settings.ReadBool("DaneFirmy", "VAT", false)))
            {
                DataBase.Command($"UPDATE DOKUMENT SET DOSTEPNY_LACZNIE = FALSE, DOSTEPNY = FALSE WHERE ID_DOKUMENT = 1");
            }
        }

        private void OznaczSplatyKSeF()
        {
            // Settled headers that carry a KSeF reference.
            var lista = DataBase.Select("*", "NAGLOWEK", "NOT KSEF_REFERENCE_NUMBER IS NULL AND KSEF_REFERENCE_NUMBER <> '' AND ROZLICZONY = TRUE");
            foreach(DataRow row in lista.Rows)
            {
                // The matching KSeF record is marked paid with the header's settlement date;
                // headers without a matching record are skipped.
                DataRow ksef = DataBase.TopSelect("*", "_KSEF_DOCUMENT", DataFunctions.WhereEquals("KSEF_NUMBER", row["KSEF_REFERENCE_NUMBER"].ToString()));
                if(ksef != null)
                {
                    ksef.BeginEdit();
                    ksef["PAID"] = true;
                    ksef["DATE_PAID"] = row["DATA_ROZLICZENIA"];
                    DataBase.Post(ksef);
                }
            }
        }

        private void UstawWydrukiKSeF()
        {
            // Turns off original/copy marking and its label on printouts.
            Settings.WriteBool("Wydruk", "OryginalKopia", false);
            Settings.WriteBool("Wydruk", "DrukujEtykieteOryginalKopia", false);
        }
    }
}
