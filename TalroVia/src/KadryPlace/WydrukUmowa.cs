/*
 * Builds one printable contract for a single contract record: an employment contract, an annex to
 * one, a mandate contract or a contract for specific work, chosen by the record's employment type.
 * CreatePrint loads the record named by Id into the dane field between BeginDocument and
 * EndDocument, then hands control to one of four builders. Each builder sets Title, assembles
 * PrintTable blocks from company settings and the record's columns, and appends them to
 * PrintManager in page order. The annex builder also reads the directly annexed contract and walks
 * its chain of annexes back to the first contract, then prints numbered items only for the fields
 * that differ from the annexed contract. Small comparison and row helpers keep that comparison and
 * the item numbering consistent.
 */
using TalroVia.KadryPlace;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    /// <summary>
    /// Print module that produces one contract document per run. The dane field carries the record
    /// from CreatePrint to whichever builder it calls, so no builder can run before CreatePrint has
    /// assigned it.
    /// </summary>
    public class WydrukUmowa : PrintModule
    {
        /// <summary>
        /// The contract row loaded by CreatePrint. Every builder reads its columns directly, and
        /// AneksUmowaPraca compares it field by field against the contract it annexes.
        /// </summary>
        DataRow dane;

        /// <summary>
        /// Hands the print manager and rows to the base module and keeps no state of its own; dane
        /// stays null until CreatePrint runs.
        /// </summary>
        public WydrukUmowa(PrintManager printManager, System.Collections.ObjectModel.Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// Only sets the inherited SaveParameters flag; this module declares no parameters of its
        /// own here.
        /// </summary>
        protected override void CreateParameters()
        {
            SaveParameters = true;
        }

        /// <summary>
        /// Loads one contract by id, joined with the employee, employment type, department and
        /// position names, and returns the single row from TopSelect. AneksUmowaPraca uses it for
        /// the annexed contract, and PobierzUmowePierwotna uses it for each ancestor in the chain.
        /// </summary>
        private DataRow PobierzUmowe(long idUmowa)
        {
            // A zero or negative id means there is no linked contract, so null is returned without
            // querying. This null is what sends AneksUmowaPraca back to printing a plain contract
            // when ID_UMOWA_ANEKSOWANA is empty.
            if (idUmowa <= 0)
            {
                return null;
            }

            // U.* brings every UMOWA column, so the Rozne helpers can read the same field names
            // from this row and from dane. The filter is built from a long, so only digits reach
            // the condition text.
            return DataBase.TopSelect("U.*, P.NAZWISKO, P.IMIE, P.IMIE2, Z.NAZWA AS ZATRUDNIENIE, D.NAZWA AS DZIAL_NAZWA, S.NAZWA AS STANOWISKO_NAZWA",
                "(((UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK) LEFT OUTER JOIN ZATRUDNIENIE Z ON Z.ID_ZATRUDNIENIE = U.ID_ZATRUDNIENIE) LEFT OUTER JOIN DZIAL D ON D.ID_DZIAL = U.ID_DZIAL) LEFT OUTER JOIN STANOWISKO S ON S.ID_STANOWISKO = U.ID_STANOWISKO",
                $"U.ID_UMOWA = {idUmowa}", "", "");
        }

        /// <summary>
        /// Walks the ID_UMOWA_ANEKSOWANA links back from the annexed contract to the first
        /// contract, whose date the annex prints as the date the original agreement was made.
        /// Example: C annexes B, and B annexes A, which has ANEKS false and no link; starting from
        /// B, the loop loads A, sees no further link and returns A. If the starting row has no
        /// link, it is returned unchanged.
        /// </summary>
        private DataRow PobierzUmowePierwotna(DataRow umowaAneksowana)
        {
            DataRow pierwotna = umowaAneksowana;
            // The starting row counts as the answer until an older ancestor is actually found, so
            // a missing link yields the annexed contract itself.
            long idPrzodek = Utils.ToLong(umowaAneksowana["ID_UMOWA_ANEKSOWANA"]);
            while (idPrzodek > 0)
            {
                DataRow przodek = PobierzUmowe(idPrzodek);
                // A link that points to a missing row ends the walk. The last row that was found
                // is returned rather than null, so callers can always index the result.
                if (przodek == null)
                {
                    break;
                }
                pierwotna = przodek;
                idPrzodek = Utils.ToLong(pierwotna["ID_UMOWA_ANEKSOWANA"]);
                // Stops once a row that is not itself an annex and has no predecessor is reached;
                // that row is the first contract in the chain.
                if (!Utils.ToBool(pierwotna["ANEKS"]) && idPrzodek == 0)
                {
                    break;
                }
            }
            return pierwotna;
        }

        /// <summary>
        /// Compares two rows on one column by its string form. Used for free-text fields such as
        /// RODZAJ, MIEJSCE and the two long text fields.
        /// </summary>
        private static bool Rozne(DataRow pierwsza, DataRow druga, string pole)
        {
            return Utils.ToString(pierwsza[pole]) != Utils.ToString(druga[pole]);
        }

        /// <summary>
        /// Compares a money column as decimals, so 1000 and 1000.00 count as equal where a string
        /// comparison might not.
        /// </summary>
        private static bool RozneDecimal(DataRow pierwsza, DataRow druga, string pole)
        {
            return Utils.ToDecimal(pierwsza[pole]) != Utils.ToDecimal(druga[pole]);
        }

        /// <summary>
        /// Compares an id or count column after integer conversion. Used for employment type, the
        /// two hours fields and the wage kind.
        /// </summary>
        private static bool RozneInt(DataRow pierwsza, DataRow druga, string pole)
        {
            return Utils.ToInt(pierwsza[pole]) != Utils.ToInt(druga[pole]);
        }

        /// <summary>
        /// Compares only the calendar day through .Date, so two timestamps on the same day count as
        /// unchanged and no expiry-date item is printed for them.
        /// </summary>
        private static bool RozneDaty(DataRow pierwsza, DataRow druga, string pole)
        {
            return Utils.ToDate(pierwsza[pole]).Date != Utils.ToDate(druga[pole]).Date;
        }

        /// <summary>
        /// Describes working hours for the annex. Equal ETAT and ETAT_PRZEZ mean full time and
        /// print "1 etat"; otherwise the raw values form a fraction, for example 3 and 4 give "3 /
        /// 4 etatu". UmowaPraca prints ETATOZN instead of building this fraction.
        /// </summary>
        private static string OpisEtatu(DataRow umowa)
        {
            if (Utils.ToInt(umowa["ETAT"]) == Utils.ToInt(umowa["ETAT_PRZEZ"]))
            {
                return "1 etat";
            }
            return umowa["ETAT"] + " / " + umowa["ETAT_PRZEZ"] + " etatu";
        }

        /// <summary>
        /// Adds one numbered annex item to the two-column table. lp is passed by ref so every item
        /// advances the caller's counter: with lp at 2 the label prints as "3) ..." and the caller
        /// sees 3 afterwards.
        /// </summary>
        private void DodajWierszAneksu(PrintTable tabela, ref int lp, string etykieta, string wartosc, string podpis = "")
        {
            lp++;
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text($"{lp}) {etykieta}", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            tabela.Add(PrintFunctions.Text(wartosc, 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            // The optional caption goes on its own row in small type under the value, with an
            // empty left cell so it lines up under the value column.
            if (!string.IsNullOrEmpty(podpis))
            {
                tabela.NewRow();
                tabela.Add(PrintFunctions.Text(" ", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                tabela.Add(PrintFunctions.Text(podpis, 60, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
            }
        }

        /// <summary>
        /// Adds an unnumbered row under the current item: a blank left cell keeps the indentation,
        /// and the label and value pair fills the value column. It does not touch lp.
        /// </summary>
        private void DodajPodwierszAneksu(PrintTable tabela, string etykieta, string wartosc)
        {
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text(" ", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            tabela.Add(PrintFunctions.DoubleText(etykieta, wartosc, 60, StringAlignment.Near, 8));
        }

        /// <summary>
        /// Wraps a long free-text field in its own closed table, indented by a blank narrow cell.
        /// The annex uses it for other terms and other provisions, so that text is not squeezed
        /// into the value column of the item table.
        /// </summary>
        private PrintTable BlokTekstuAneksu(string tekst)
        {
            PrintTable tabela = PrintFunctions.Cross();
            tabela.NewRow();
            tabela.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // The trailing line break leaves a blank line after the text before the next block.
            tabela.Add(PrintFunctions.Text(tekst + "\r\n", 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            tabela.Close();
            return tabela;
        }

        /// <summary>
        /// Prints an annex to an employment contract. The employer header and the parties block
        /// come first, then one numbered item for each field group whose value in dane differs from
        /// the directly annexed contract, then the signature blocks. Numbering follows only the
        /// changed items, so if only MIEJSCE and the hours changed they print as "1)" and "2)".
        /// </summary>
        private void AneksUmowaPraca()
        {
            // dane is the annex row; its ID_UMOWA_ANEKSOWANA names the contract being amended. The
            // comparisons below use that row, not the first contract in the chain.
            DataRow umowaAneksowana = PobierzUmowe(Utils.ToLong(dane["ID_UMOWA_ANEKSOWANA"]));
            // Without a contract to compare against no difference list can be built, so the full
            // employment contract is printed instead and the annex layout is skipped.
            if (umowaAneksowana == null)
            {
                UmowaPraca();
                return;
            }
            // The first contract in the chain supplies only the date printed as the date the
            // agreement was made; every field comparison still uses umowaAneksowana.
            DataRow umowaPierwotna = PobierzUmowePierwotna(umowaAneksowana);

            // With a multi-database licence the title also carries the company name, which tells
            // apart documents from different company databases.
            if (License.IsMultiDataBase)
            {
                Title = $"Aneks do umowy o pracę - {dane["NAZWISKO"]} {dane["IMIE"]} - {Settings.ReadString("DaneFirmy", "NazwaFirmy")}";
            }
            else
            {
                Title = $"Aneks do umowy o pracę - {dane["NAZWISKO"]} {dane["IMIE"]}";
            }

            // Employer header: name, address and NIP on the left, place and the annex's own
            // DATA_UMOWY on the right. Unlike UmowaPraca, the NIP row is printed even when the
            // setting is empty.
            PrintTable cross1 = PrintFunctions.Cross();
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy").Trim(), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc") + " dnia " + Utils.ToDateString(dane["DATA_UMOWY"]), 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP"), 50, StringAlignment.Near, 8, false));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.Close();

            PrintTable cross2 = PrintFunctions.Cross();
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("zawartej w dniu", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // The original agreement's date comes from the start of the chain, while the header
            // above shows the date of the annex itself.
            cross2.Add(PrintFunctions.Text(Utils.ToDateString(umowaPierwotna["DATA_UMOWY"]) + "\r\n", 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("pomiędzy", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy") + "\r\n" + Settings.ReadString("DaneFirmy", "Adres") + "\r\n" + Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc") + "\r\n", 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("a", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(dane["NAZWISKO"] + " " + dane["IMIE"], 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("zamieszkałym", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(dane["ADRES"] + "\r\n" + dane["KOD_POCZTOWY"] + " " + dane["MIEJSCOWOSC"] + "\r\n", 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.Close();

            // lp counts the printed items in page order. It keeps counting past kolumna so that
            // other provisions, printed outside that table, take the next number.
            int lp = 0;
            PrintTable kolumna = PrintFunctions.Cross();
            PrintTable blokInne;
            int lpPostanowienia;

            // A changed employment type prints the new type name, with the end date added when the
            // new type is fixed-term.
            if (RozneInt(dane, umowaAneksowana, "ID_ZATRUDNIENIE"))
            {
                string czasZmiany = Umowa.CzasOkreslony(dane["ID_ZATRUDNIENIE"]) ? " (do dnia " + Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + ")" : "";
                DodajWierszAneksu(kolumna, ref lp, "Rodzaj umowy o pracę:", dane["ZATRUDNIENIE"] + czasZmiany + "\r\n");
            }
            // The expiry date gets its own item only when the type is unchanged, since a type
            // change already prints the date above. It is also limited to types that are neither
            // indefinite nor a collaborating person, so a date change on an indefinite contract
            // prints nothing.
            if (!RozneInt(dane, umowaAneksowana, "ID_ZATRUDNIENIE") && RozneDaty(dane, umowaAneksowana, "DATA_WYGASNIECIA") && Utils.ToInt(dane["ID_ZATRUDNIENIE"]) != RodzajZatrudnienia.CzasNieokreslony && !Umowa.OsobaWspolpracujaca(dane["ID_ZATRUDNIENIE"]))
            {
                DodajWierszAneksu(kolumna, ref lp, "Data wygaśnięcia umowy:", Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + "\r\n");
            }
            // Position or duties changed; the small caption below the value names what this field
            // covers.
            if (Rozne(dane, umowaAneksowana, "RODZAJ"))
            {
                DodajWierszAneksu(kolumna, ref lp, "Rodzaj umówionej pracy", Utils.ToString(dane["RODZAJ"]), "(stanowisko, funkcja, zawód, specjalność)");
            }
            if (Rozne(dane, umowaAneksowana, "MIEJSCE"))
            {
                DodajWierszAneksu(kolumna, ref lp, "Miejsce wykonywania pracy", Utils.ToString(dane["MIEJSCE"]) + "\r\n");
            }
            // A change in either the numerator or the denominator of the hours counts, and
            // OpisEtatu then prints the new value as a whole.
            if (RozneInt(dane, umowaAneksowana, "ETAT") || RozneInt(dane, umowaAneksowana, "ETAT_PRZEZ"))
            {
                DodajWierszAneksu(kolumna, ref lp, "Wymiar czasu pracy", OpisEtatu(dane) + "\r\n");
            }

            // Any change in the four money components, the hourly rate or the wage kind opens the
            // single Wynagrodzenie item. Inside it only the changed components are listed,
            // followed by the amount in words.
            if (RozneDecimal(dane, umowaAneksowana, "PLACA_PODSTAWOWA") || RozneDecimal(dane, umowaAneksowana, "DODATEK1") || RozneDecimal(dane, umowaAneksowana, "DODATEK2") || RozneDecimal(dane, umowaAneksowana, "DODATEK3") || RozneDecimal(dane, umowaAneksowana, "STAWKA_GODZINOWA") || RozneInt(dane, umowaAneksowana, "RODZAJ_WYNAGRODZENIA"))
            {
                lp++;
                kolumna.NewRow();
                kolumna.Add(PrintFunctions.Text($"{lp}) Wynagrodzenie", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                // For hourly pay the rate is printed next to the label and none of the component
                // sub-rows are built.
                if (Utils.ToInt(dane["RODZAJ_WYNAGRODZENIA"]) == RodzajWynagrodzenia.Godzinowe)
                {
                    kolumna.Add(PrintFunctions.DoubleText("Płaca podstawowa brutto za jedną godzinę pracy: ", Utils.ToCurrencyString(Utils.ToDecimal(dane["STAWKA_GODZINOWA"]), 2) + " zł", 60, StringAlignment.Near, 8));
                }
                else
                {
                    // For monthly pay the value cell of the label row is left blank, and the
                    // changed components follow as sub-rows.
                    kolumna.Add(PrintFunctions.Text(" ", 60, 0, StringAlignment.Near, true, FontStyle.Regular, 8));

                    // Counts the component sub-rows printed, so a total is added only when it adds
                    // information.
                    int podwierszy = 0;
                    if (RozneDecimal(dane, umowaAneksowana, "PLACA_PODSTAWOWA"))
                    {
                        DodajPodwierszAneksu(kolumna, "Płaca podstawowa brutto: ", Utils.ToCurrencyString(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), 2) + " zł");
                        podwierszy++;
                    }
                    if (RozneDecimal(dane, umowaAneksowana, "DODATEK1"))
                    {
                        // The three allowance labels come from user preferences, with the built-in
                        // names as defaults, so the printout uses whatever names the company
                        // configured.
                        DodajPodwierszAneksu(kolumna, Settings.ReadString("Preferencje", "Dodatek1", "Dodatek funkcyjny") + " brutto: ", Utils.ToCurrencyString(Utils.ToDecimal(dane["DODATEK1"]), 2) + " zł");
                        podwierszy++;
                    }
                    if (RozneDecimal(dane, umowaAneksowana, "DODATEK2"))
                    {
                        DodajPodwierszAneksu(kolumna, Settings.ReadString("Preferencje", "Dodatek2", "Dodatek stażowy") + " brutto: ", Utils.ToCurrencyString(Utils.ToDecimal(dane["DODATEK2"]), 2) + " zł");
                        podwierszy++;
                    }
                    if (RozneDecimal(dane, umowaAneksowana, "DODATEK3"))
                    {
                        DodajPodwierszAneksu(kolumna, Settings.ReadString("Preferencje", "Dodatek3", "Premia uznaniowa") + " brutto: ", Utils.ToCurrencyString(Utils.ToDecimal(dane["DODATEK3"]), 2) + " zł");
                        podwierszy++;
                    }
                    // A total is shown only when two or more components changed. Example: base pay
                    // and DODATEK1 changed gives podwierszy 2, and BRUTTO is printed as the total;
                    // with only base pay changed the single line already shows the amount.
                    if (podwierszy > 1)
                    {
                        kolumna.NewRow();
                        kolumna.Add(PrintFunctions.Text(" ", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                        kolumna.Add(PrintFunctions.Text(" ", 60, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                        DodajPodwierszAneksu(kolumna, "Razem brutto: ", Utils.ToCurrencyString(Utils.ToDecimal(dane["BRUTTO"]), 2) + " zł");
                    }
                }
                // The amount in words follows the wage kind: the hourly rate for hourly pay,
                // otherwise BRUTTO. This holds even when only one component changed, so it spells
                // out the full gross amount.
                DodajPodwierszAneksu(kolumna, "Słownie: ", Utils.ToAmountInWords(Utils.ToDecimal(Utils.ToInt(dane["RODZAJ_WYNAGRODZENIA"]) == RodzajWynagrodzenia.Godzinowe ? dane["STAWKA_GODZINOWA"] : dane["BRUTTO"]), "PLN", true));
                kolumna.NewRow();
                kolumna.Add(PrintFunctions.Text(" ", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                kolumna.Add(PrintFunctions.Text("(składniki wynagrodzenia i ich wysokość oraz podstawa prawna ich ustalenia)", 60, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
            }

            // Stays null unless other terms changed, and is printed only when it was built.
            PrintTable blokWarunkow = null;
            if (Rozne(dane, umowaAneksowana, "INNE_WARUNKI"))
            {
                lp++;
                kolumna.NewRow();
                // The item label sits in kolumna with a blank value cell; the text itself goes
                // into a separate full-width block printed right after the table.
                kolumna.Add(PrintFunctions.Text($"{lp}) Inne warunki zatrudnienia:\r\n", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                kolumna.Add(PrintFunctions.Text(" ", 60, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                blokWarunkow = BlokTekstuAneksu(Utils.ToString(dane["INNE_WARUNKI"]));
            }
            // kolumna must be closed before it is added to PrintManager; anything numbered after
            // this point is printed outside the table.
            kolumna.Close();

            blokInne = null;
            lpPostanowienia = 0;
            // Other provisions reserve the next number now. The heading is printed later as
            // standalone text in front of the block, so lpPostanowienia keeps the number. Example:
            // three items plus changed other terms give 4, so other provisions become "5)".
            if (Rozne(dane, umowaAneksowana, "INNE_POSTANOWIENIA"))
            {
                lp++;
                lpPostanowienia = lp;
                blokInne = BlokTekstuAneksu(Utils.ToString(dane["INNE_POSTANOWIENIA"]));
            }

            // Employer signature block on the right half, with a dotted line and the legal
            // caption.
            PrintTable przedPracodawca = PrintFunctions.Cross();
            przedPracodawca.NewRow();
            przedPracodawca.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            przedPracodawca.Add(PrintFunctions.Text("......................................................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            przedPracodawca.NewRow();
            przedPracodawca.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            przedPracodawca.Add(PrintFunctions.Text($"podpis pracodawcy lub osoby reprezentującej pracodawcę albo osoby\r\nupoważnionej do składania oświadczeń w imieniu pracodawcy", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
            przedPracodawca.Close();

            // Employee signature block on the left half, mirroring the employer block.
            PrintTable przedPracownik = PrintFunctions.Cross();
            przedPracownik.NewRow();
            przedPracownik.Add(PrintFunctions.Text($"......................................................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            przedPracownik.Add(PrintFunctions.Text($" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            przedPracownik.NewRow();
            przedPracownik.Add(PrintFunctions.Text($"data i podpis pracownika", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
            przedPracownik.Add(PrintFunctions.Text($" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            przedPracownik.Close();

            // Page assembly order: header, title, parties, the effective-date sentence, the
            // changed items, the optional text blocks, the unchanged-terms sentence, then employer
            // and employee signatures with the acceptance statement between them.
            PrintManager.Add(cross1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text($"ANEKS DO UMOWY O PRACĘ", 100, 0, StringAlignment.Center, false, FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(cross2);
            PrintManager.Add(PrintFunctions.Space());
            // The annex takes effect from the annex row's DATA_ZATRUDNIENIA, not from its
            // DATA_UMOWY.
            PrintManager.Add(PrintFunctions.Text($"Z dniem {Utils.ToDateString(dane["DATA_ZATRUDNIENIA"])} wprowadzone zostają zmiany do brzmienia umowy w następujących kwestiach:\r\n", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(kolumna);
            // The other-terms text follows directly under kolumna, so it lands beneath its own
            // numbered label, which is the last row of that table.
            if (blokWarunkow != null)
            {
                PrintManager.Add(blokWarunkow);
            }
            if (blokInne != null)
            {
                PrintManager.Add(PrintFunctions.Text($"{lpPostanowienia}) Inne postanowienia szczegółowe:\r\n", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                PrintManager.Add(blokInne);
            }
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text($"Pozostałe postanowienia umowy pozostają niezmienione.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(przedPracodawca);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text($"Oświadczam, że egzemplarz niniejszej umowy otrzymałem(am) i po zapoznaniu się z jej treścią zaproponowane mi warunki pracy\r\ni wynagrodzenia przyjmuję bez zastrzeżeń. ", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(przedPracownik);
            PrintManager.Add(PrintFunctions.Text($"\r\n", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text($"*) Dotyczy umowy o pracę z pracownikiem zatrudnionym w niepełnym wymiarze czasu pracy.", 100, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
        }

        /// <summary>
        /// Prints a full employment contract. Items 1 to 11 carry fixed numbers in printed text,
        /// and items that do not apply print "NIE DOTYCZY" or "-" rather than being dropped, so the
        /// numbering never shifts. The reasons section follows, then the optional other provisions
        /// and the signatures.
        /// </summary>
        private void UmowaPraca()
        {
            if (License.IsMultiDataBase)
            {
                Title = $"Umowa o pracę - {dane["NAZWISKO"]} {dane["IMIE"]} - {Settings.ReadString("DaneFirmy", "NazwaFirmy")}";
            }
            else
            {
                Title = $"Umowa o pracę - {dane["NAZWISKO"]} {dane["IMIE"]}";
            }

            PrintTable cross1 = PrintFunctions.Cross();
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy").Trim(), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc") + " dnia " + Utils.ToDateString(dane["DATA_UMOWY"]), 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            // REGON and PKD rows, and here also NIP, appear only when the setting is non-empty, so
            // the header has three to six rows.
            if (Settings.ReadString("DaneFirmy", "NIP") != "")
            {
                cross1.NewRow();
                cross1.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP"), 50, StringAlignment.Near, 8, false));
                cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            }
            if (Settings.ReadString("DaneFirmy", "REGON") != "")
            {
                cross1.NewRow();
                cross1.Add(PrintFunctions.DoubleText("REGON", Settings.ReadString("DaneFirmy", "REGON"), 50, StringAlignment.Near, 8, false));
                cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            }
            if (Settings.ReadString("DaneFirmy", "PKD") != "")
            {
                cross1.NewRow();
                cross1.Add(PrintFunctions.DoubleText("PKD", Settings.ReadString("DaneFirmy", "PKD"), 50, StringAlignment.Near, 8, false));
                cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            }
            cross1.Close();

            PrintTable cross2 = PrintFunctions.Cross();
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("zawarta w dniu", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(Utils.ToDateString(dane["DATA_UMOWY"]) + "\r\n", 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("pomiędzy", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy") + "\r\n" + Settings.ReadString("DaneFirmy", "Adres") + "\r\n" + Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc") + "\r\n", 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("a", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(dane["NAZWISKO"] + " " + dane["IMIE"], 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("zamieszkałym", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(dane["ADRES"] + "\r\n" + dane["KOD_POCZTOWY"] + " " + dane["MIEJSCOWOSC"] + "\r\n", 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            // The "na" row names the employment type and adds the end date only for fixed-term
            // types.
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("na", 20, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            string czas = "";
            if (Umowa.CzasOkreslony(dane["ID_ZATRUDNIENIE"]))
            {
                czas = " (do dnia " + Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + ")";
            }
            cross2.Add(PrintFunctions.Text(dane["ZATRUDNIENIE"] + czas + "\r\n", 70, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.Close();

            // Items 1 to 5 share one table, with a blank narrow first column for indentation and
            // small-print captions on their own rows beneath the values.
            PrintTable z1 = PrintFunctions.Cross();
            z1.NewRow();
            z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text("1) Rodzaj umówionej pracy", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            if (dane["RODZAJ"].ToString().IndexOf("\r\n") >= 0)
            {
                z1.Add(PrintFunctions.Text(dane["RODZAJ"].ToString(), 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            }
            else
            {
                z1.Add(PrintFunctions.Text(dane["RODZAJ"].ToString(), 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            }
            z1.NewRow();
            z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text("(stanowisko, funkcja, zawód, specjalność albo opis czynności)", 60, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
            z1.NewRow();
            z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text("2) Miejsce wykonywania pracy", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text(dane["MIEJSCE"].ToString(), 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            z1.NewRow();
            z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text("(adres/adresy lub obszar geograficzny)", 60, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
            z1.NewRow();
            z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text("3) Wymiar czasu pracy", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Equal ETAT and ETAT_PRZEZ print "1 etat"; otherwise the stored ETATOZN text is
            // printed.
            if (Utils.ToInt(dane["ETAT"]) == Utils.ToInt(dane["ETAT_PRZEZ"]))
            {
                z1.Add(PrintFunctions.Text("1 etat\r\n", 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            }
            else
            {
                z1.Add(PrintFunctions.Text(dane["ETATOZN"] + " etatu\r\n", 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            }
            // Hourly pay shows the rate and the rate in words; monthly pay shows base pay, each
            // allowance above zero and BRUTTO in words.
            if (Utils.ToInt(dane["RODZAJ_WYNAGRODZENIA"]) == RodzajWynagrodzenia.Godzinowe)
            {
                z1.NewRow();
                z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                z1.Add(PrintFunctions.Text("4) Wynagrodzenie", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                z1.Add(PrintFunctions.DoubleText("Płaca podstawowa brutto za jedną godzinę pracy", Utils.ToCurrencyString(Utils.ToDecimal(dane["STAWKA_GODZINOWA"]), 2) + " zł", 60, StringAlignment.Near, 8));
                z1.NewRow();
                z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                z1.Add(PrintFunctions.DoubleText("Słownie", Utils.ToAmountInWords(Utils.ToDecimal(dane["STAWKA_GODZINOWA"]), "PLN", true), 60, StringAlignment.Near, 8));
            }
            else
            {
                z1.NewRow();
                z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                z1.Add(PrintFunctions.Text("4) Wynagrodzenie", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                z1.Add(PrintFunctions.DoubleText("Płaca podstawowa brutto", Utils.ToCurrencyString(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), 2) + " zł", 60, StringAlignment.Near, 8));
                // An allowance of zero or less is left out entirely rather than printed as 0,00
                // zł.
                if (Utils.ToDecimal(dane["DODATEK1"]) > 0)
                {
                    z1.NewRow();
                    z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    z1.Add(PrintFunctions.DoubleText(Settings.ReadString("Preferencje", "Dodatek1", "Dodatek funkcyjny") + " (brutto)", Utils.ToCurrencyString(Utils.ToDecimal(dane["DODATEK1"]), 2) + " zł", 60, StringAlignment.Near, 8));
                }
                if (Utils.ToDecimal(dane["DODATEK2"]) > 0)
                {
                    z1.NewRow();
                    z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    z1.Add(PrintFunctions.DoubleText(Settings.ReadString("Preferencje", "Dodatek2", "Dodatek stażowy") + " (brutto)", Utils.ToCurrencyString(Utils.ToDecimal(dane["DODATEK2"]), 2) + " zł", 60, StringAlignment.Near, 8));
                }
                if (Utils.ToDecimal(dane["DODATEK3"]) > 0)
                {
                    z1.NewRow();
                    z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    z1.Add(PrintFunctions.DoubleText(Settings.ReadString("Preferencje", "Dodatek3", "Premia uznaniowa") + " (brutto)", Utils.ToCurrencyString(Utils.ToDecimal(dane["DODATEK3"]), 2) + " zł", 60, StringAlignment.Near, 8));
                }
                z1.NewRow();
                z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                // The amount in words is BRUTTO, which can differ from the base pay printed above
                // when allowances are present.
                z1.Add(PrintFunctions.DoubleText("Słownie", Utils.ToAmountInWords(Utils.ToDecimal(dane["BRUTTO"]), "PLN", true), 60, StringAlignment.Near, 8));
            }
            z1.NewRow();
            z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text("(wynagrodzenie za pracę odpowiadające rodzajowi pracy, ze wskazaniem składników wynagrodzenia)", 60, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
            // The "5)" heading is printed even when INNE_WARUNKI is empty; the text table z2 under
            // it is added only when there is text.
            z1.NewRow();
            z1.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text("5) Inne warunki zatrudnienia:\r\n", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Add(PrintFunctions.Text(" ", 60, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z1.Close();

            // Full-width block for the other-terms text, printed right after z1 so it falls under
            // the item 5 heading.
            PrintTable z2 = PrintFunctions.Cross();
            z2.NewRow();
            z2.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z2.Add(PrintFunctions.Text(dane["INNE_WARUNKI"] + "\r\n", 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            z2.Close();

            PrintTable z3 = PrintFunctions.Cross();
            z3.NewRow();
            z3.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z3.Add(PrintFunctions.DoubleText("6) Dzień rozpoczęcia pracy", Utils.ToDateString(dane["DATA_ZATRUDNIENIA"]) + "\r\n", 35, StringAlignment.Near, 8));
            z3.Add(PrintFunctions.Text(" ", 60, 0, StringAlignment.Near, true, FontStyle.Regular, 8));

            z3.NewRow();
            z3.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Item 7 shows an end date only for probation contracts and a dash otherwise.
            if (Umowa.OkresProbny(dane["ID_ZATRUDNIENIE"]))
            {
                z3.Add(PrintFunctions.DoubleText("7) Czas trwania umowy o pracę na okres próbny lub dzień jej zakończenia", Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + "\r\n", 35, StringAlignment.Near, 8));
            }
            else
            {
                z3.Add(PrintFunctions.DoubleText("7) Czas trwania umowy o pracę na okres próbny lub dzień jej zakończenia", "-\r\n", 35, StringAlignment.Near, 8));
            }
            z3.Add(PrintFunctions.Text(" ", 60, 0, StringAlignment.Near, true, FontStyle.Regular, 8));

            z3.NewRow();
            z3.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z3.Add(PrintFunctions.Text(" ", 35, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z3.Add(PrintFunctions.Text("(podstawowy okres próbny oraz przedłużony okres próbny)", 60, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
            z3.Close();

            // Items 8 to 10: each prints its label and either a value or "NIE DOTYCZY".
            PrintTable z4 = PrintFunctions.Cross();
            z4.NewRow();
            z4.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z4.Add(PrintFunctions.DoubleText("8) Przedłużenie umowy o pracę na okres próbny", "\r\n", 95, StringAlignment.Near, 8));
            z4.NewRow();
            z4.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // An extension sub-item is left without a value only when the contract is a probation
            // contract and its flag is set; all other cases print "NIE DOTYCZY".
            if (Umowa.OkresProbny(dane["ID_ZATRUDNIENIE"]) && Utils.ToBool(dane["PRZEDLUZENIE_MIESIAC"]))
            {
                z4.Add(PrintFunctions.DoubleText("          a) o 1 miesiąc na podstawie art. 25 § 2(3) Kodeksu pracy", "\r\n", 95, StringAlignment.Near, 8));
            }
            else
            {
                z4.Add(PrintFunctions.DoubleText("          a) o 1 miesiąc na podstawie art. 25 § 2(3) Kodeksu pracy", "NIE DOTYCZY\r\n", 95, StringAlignment.Near, 8));
            }
            z4.NewRow();
            z4.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            if (Umowa.OkresProbny(dane["ID_ZATRUDNIENIE"]) && Utils.ToBool(dane["PRZEDLUZENIE_URLOP"]))
            {
                z4.Add(PrintFunctions.DoubleText("          b) o urlop wypoczynkowy o inne usprawiedliwione nieobecności występujące w okresie próbnym", "\r\n", 95, StringAlignment.Near, 8));
            }
            else
            {
                z4.Add(PrintFunctions.DoubleText("          b) o urlop wypoczynkowy o inne usprawiedliwione nieobecności występujące w okresie próbnym", "NIE DOTYCZY\r\n", 95, StringAlignment.Near, 8));
            }

            z4.NewRow();
            z4.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // For probation contracts, OKRES_PO_PROBIE is printed as a number of months, for
            // example 6 gives "6 miesięcy".
            if (Umowa.OkresProbny(dane["ID_ZATRUDNIENIE"]))
            {
                z4.Add(PrintFunctions.DoubleText("9) Okres, na który strony mają zamiar zawrzeć umowę na czas określony po umowie na okres próbny", Utils.ToInt(dane["OKRES_PO_PROBIE"]) + " miesięcy\r\n", 95, StringAlignment.Near, 8));
            }
            else
            {
                z4.Add(PrintFunctions.DoubleText("9) Okres, na który strony mają zamiar zawrzeć umowę na czas określony po umowie na okres próbny", "NIE DOTYCZY\r\n", 95, StringAlignment.Near, 8));
            }

            z4.NewRow();
            z4.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // The fixed-term end date uses the same DATA_WYGASNIECIA as item 7; which item shows
            // it depends on whether the type is fixed-term or probation.
            if (Umowa.CzasOkreslony(dane["ID_ZATRUDNIENIE"]))
            {
                z4.Add(PrintFunctions.DoubleText("10) Czas trwania umowy o pracę na czas określony lub dzień jej zakończenia", Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + "\r\n", 95, StringAlignment.Near, 8));
            }
            else
            {
                z4.Add(PrintFunctions.DoubleText("10) Czas trwania umowy o pracę na czas określony lub dzień jej zakończenia", "NIE DOTYCZY\r\n", 95, StringAlignment.Near, 8));
            }

            // Item 11 lists the allowed hours above the agreed working time, printed only when
            // MAKSYMALNA_ILOSC_GODZIN is above zero, with a legal caption in small type beneath.
            PrintTable z5 = PrintFunctions.Cross();
            z5.NewRow();
            z5.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z5.Add(PrintFunctions.Text("11)", 2, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            if (Utils.ToInt(dane["MAKSYMALNA_ILOSC_GODZIN"]) > 0)
            {
                z5.Add(PrintFunctions.Text($" {dane["MAKSYMALNA_ILOSC_GODZIN"]} godzin", 83, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            }
            z5.Add(PrintFunctions.Text("", 83, 0, StringAlignment.Near, true, FontStyle.Bold, 8));

            z5.NewRow();
            z5.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z5.Add(PrintFunctions.Text(" ", 2, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            z5.Add(PrintFunctions.Text("(dopuszczalna liczba godzin pracy ponad określony w umowie wymiar czasu pracy, których przekroczenie uprawnia pracownika,\r\noprócz normalnego wynagrodzenia, do dodatku do wynagrodzenia,o którym mowa w art. 151(1) § 1 Kodeksu Pracy *) )", 83, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
            z5.Close();

            // Other provisions are rendered line by line, so each stored line break becomes its
            // own row.
            PrintTable z6 = PrintFunctions.Cross();
            z6.NewRow();
            z6.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Splitting on '\n' alone leaves a trailing '\r' on lines stored with CRLF, and the
            // Trim below removes it. Example: "a\r\nb" splits into "a\r" and "b", which print as
            // "a" and "b".
            string[] linie = dane["INNE_POSTANOWIENIA"].ToString().Split('\n');
            for (int i = 0; i < linie.Length; i++)
            {
                z6.NewRow();
                // An exactly empty entry is printed as a single space, so a blank line still takes
                // a row of height.
                if (linie[i] == "")
                {
                    z6.Add(PrintFunctions.Text(" ", 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
                }
                else
                {
                    z6.Add(PrintFunctions.Text(linie[i].Trim(), 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
                }
            }
            z6.Add(PrintFunctions.Text("\r\n", 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            z6.Close();

            // Reasons for the contract use the same line-by-line rendering as z6, reusing the
            // linie array.
            PrintTable z7 = PrintFunctions.Cross();
            z7.NewRow();
            z7.Add(PrintFunctions.Text(" ", 5, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            linie = dane["PRZYCZYNY"].ToString().Split('\n');
            for (int i = 0; i < linie.Length; i++)
            {
                z7.NewRow();
                if (linie[i] == "")
                {
                    z7.Add(PrintFunctions.Text(" ", 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
                }
                else
                {
                    z7.Add(PrintFunctions.Text(linie[i].Trim(), 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
                }
            }
            z7.Add(PrintFunctions.Text("\r\n", 85, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            z7.Close();

            // Signature block: employee on the left, employer on the right with the legal caption.
            PrintTable z8 = PrintFunctions.Cross();
            z8.NewRow();
            z8.Add(PrintFunctions.Text("......................................................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            z8.Add(PrintFunctions.Text("......................................................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            z8.NewRow();
            z8.Add(PrintFunctions.Text("data i podpis pracownika", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            z8.Add(PrintFunctions.Text($"podpis pracodawcy lub osoby reprezentującej pracodawcę albo osoby\r\nupoważnionej do składania oświadczeń w imieniu pracodawcy", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
            z8.Close();

            // Page assembly order: header, title, parties, section 1 with items 1 to 11, section 2
            // with reasons, the optional section 3, signatures, then the footnotes that the "*)"
            // and "**)" markers refer to.
            PrintManager.Add(cross1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text("UMOWA O PRACĘ", 100, 0, StringAlignment.Center, false, FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(cross2);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text("1. Strony ustalają następujące warunki zatrudnienia:\r\n", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(z1);
            // z2 is built whether or not there is text, but it is added only when INNE_WARUNKI is
            // non-empty.
            if (dane["INNE_WARUNKI"].ToString() != "")
            {
                PrintManager.Add(z2);
            }
            PrintManager.Add(z3);
            PrintManager.Add(z4);
            PrintManager.Add(z5);
            PrintManager.Add(PrintFunctions.Space());
            // The reasons section is printed even when PRZYCZYNY is empty, together with its legal
            // caption.
            PrintManager.Add(PrintFunctions.Text("2. Przyczyny uzasadniające zawarcie umowy:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(z7);
            PrintManager.Add(PrintFunctions.Text("(informacja, o której mowa w art. 29 § l(1) Kodeksu pracy, o obiektywnych przyczynach uzasadniających zawarcie umowy o pracę na czas określony **)", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            // The other provisions follow as the third point, only when they are filled in.
            if (dane["INNE_POSTANOWIENIA"].ToString() != "")
            {
                PrintManager.Add(PrintFunctions.Space());
                PrintManager.Add(PrintFunctions.Text("3. Inne postanowienia szczegółowe:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                PrintManager.Add(z6);
            }
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(z8);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text($"*) Dotyczy umowy o pracę z pracownikiem zatrudnionym w niepełnym wymiarze czasu pracy.", 100, 0, StringAlignment.Near, false, FontStyle.Regular, 6));
            PrintManager.Add(PrintFunctions.Text($" ", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
            PrintManager.Add(PrintFunctions.Text($"**) Dotyczy umowy o pracę z pracownikiem zatrudnianym na podstawie umowy o pracę na czas określony w celu, o którym mowa w art. 25(1) § 4 pkt 1-3 Kodeksu pracy, lub w przypadku, o którym mowa w art. 25(1) § 4 pkt 4 Kodeksu pracy.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 6));
        }

        /// <summary>
        /// Prints a mandate contract as consecutive § paragraphs. lp is incremented before each
        /// heading, so an optional paragraph shifts the number of every paragraph after it.
        /// </summary>
        private void UmowaZlecenie()
        {
            if (License.IsMultiDataBase)
            {
                Title = $"Umowa zlecenia - {dane["NAZWISKO"]} {dane["IMIE"]} - {Settings.ReadString("DaneFirmy", "NazwaFirmy")}";
            }
            else
            {
                Title = $"Umowa zlecenia - {dane["NAZWISKO"]} {dane["IMIE"]}";
            }

            // Same employer header as the annex, including the NIP row even when that setting is
            // empty.
            PrintTable cross1 = PrintFunctions.Cross();
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc") + " dnia " + Utils.ToDateString(dane["DATA_UMOWY"]), 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP"), 50, StringAlignment.Near, 8, false));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.Close();

            PrintTable cross2 = PrintFunctions.Cross();
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("Zawarta w dniu", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(Utils.ToDateString(dane["DATA_UMOWY"]) + "\r\n", 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("pomiędzy", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy") + "\r\n" + Settings.ReadString("DaneFirmy", "Adres") + "\r\n" + Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc") + "\r\n", 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            // Each party block ends with a "zwanym dalej" row that names the party's role in the
            // contract text.
            cross2.Add(PrintFunctions.DoubleText("zwanym dalej ", "Zleceniodawcą,", 25, StringAlignment.Near, 8, false));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("\r\na", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text("\r\n" + dane["NAZWISKO"] + " " + dane["IMIE"], 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("zamieszkałym", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(dane["ADRES"] + "\r\n" + dane["KOD_POCZTOWY"] + " " + dane["MIEJSCOWOSC"] + "\r\n", 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.DoubleText("zwanym dalej ", "Zleceniobiorcą.", 25, StringAlignment.Near, 8, false));

            PrintTable cross3 = PrintFunctions.Cross();
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text(".........................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            cross3.Add(PrintFunctions.Text("...............................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text("Zleceniodawca", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            cross3.Add(PrintFunctions.Text("Zleceniobiorca", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));

            PrintManager.Add(cross1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text("UMOWA ZLECENIA", 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(cross2);
            PrintManager.Add(PrintFunctions.Space());
            // Numbering example: without other provisions the paragraphs run §1 to §10; with them
            // the provisions take §10 and the closing paragraph on the copies becomes §11.
            int lp = 0;
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            // A zero-width, half-height text element serves as a small vertical gap between
            // paragraph parts.
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Na podstawie niniejszej umowy Zleceniodawca zleca Zleceniobiorcy wykonanie w sposób samodzielny następujących prac: ", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            // The description of the work is printed only when RODZAJ is non-empty, yet §1 with
            // its lead sentence is printed either way.
            if (dane["RODZAJ"].ToString() != "")
            {
                PrintManager.Add(PrintFunctions.Text(dane["RODZAJ"].ToString(), 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Zleceniobiorca będzie wykonywać zlecenie w okresie od dnia " + Utils.ToDateString(dane["DATA_ZATRUDNIENIA"]) + " r. do dnia " + Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + " r.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Hourly pay prints the rate per hour and the monthly payment rule; otherwise
            // PLACA_PODSTAWOWA is printed as a lump sum paid after the work is done.
            if (Utils.ToInt(dane["RODZAJ_WYNAGRODZENIA"]) == RodzajWynagrodzenia.Godzinowe)
            {
                PrintManager.Add(PrintFunctions.Text("Za wykonanie czynności, o których mowa w § 1 niniejszej umowy, Zleceniobiorca otrzyma wynagrodzenie w kwocie " + Utils.ToCurrencyString(Utils.ToDecimal(dane["STAWKA_GODZINOWA"]), 2) + " zł brutto (słownie: " + Utils.ToAmountInWords(Utils.ToDecimal(dane["STAWKA_GODZINOWA"]), "PLN", true) + ") za każdą godzinę wykonania zlecenia. Wynagrodzenie płatne jest co najmniej jeden raz w miesiącu.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            else
            {
                PrintManager.Add(PrintFunctions.Text("Za wykonanie prac określonych w § 1 Zleceniobiorca otrzyma po ich wykonaniu wynagrodzenie brutto w wysokości " + Utils.ToCurrencyString(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), 2) + " zł, słownie: " + Utils.ToAmountInWords(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), "PLN", true) + ".", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Zleceniobiorca może powierzyć wykonanie zlecenia osobie trzeciej tylko za zgodą Zleceniodawcy. W takim wypadku obowiązany jest zawiadomić niezwłocznie Zleceniodawcę o osobie i miejscu zamieszkania swego zastępcy. W razie zawiadomienia i zgody Zleceniodawcy odpowiedzialny będzie tylko za brak należytej staranności w wyborze zastępcy.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("1. Zleceniobiorca zobowiązany jest do prowadzenia ewidencji ilości godzin wykonywanego zlecenia, która dokumentować ma faktyczny czas wykonania przez Zleceniobiorcę zlecenia.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("2. Przed przystąpieniem do wykonania zlecenia, Zleceniobiorca poinformuje Zleceniodawcę o planowanej ilości godzin niezbędnej do wykonania zlecenia.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Umowa zostaje zawarta na czas określony do dnia " + Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + ".", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            // How notice is expressed comes from the preference LiczenieWypowiedzeniaUmZlec,
            // defaulting to 1. A value that matches neither enum case prints no point 1, but point
            // 2 below still appears.
            switch (Settings.ReadInt("Preferencje", "LiczenieWypowiedzeniaUmZlec", 1))
            {
                // Weeks mode prints TYGODNIE_WYPOWIEDZENIA, for example 2 gives "2-tygodniowym".
                case (int)Okresy.Tygodnie:
                    PrintManager.Add(PrintFunctions.Text("1. Każda ze stron może niniejszą umowę wypowiedzieć za " + dane["TYGODNIE_WYPOWIEDZENIA"] + "-tygodniowym okresem wypowiedzenia.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    break;
                // Months mode prints OKRES_WYPOWIEDZENIA as the number of months.
                case (int)Okresy.Miesiace:
                    PrintManager.Add(PrintFunctions.Text("1. Każda ze stron może niniejszą umowę wypowiedzieć za " + dane["OKRES_WYPOWIEDZENIA"] + "-miesięcznym okresem wypowiedzenia.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                    break;
            }
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("2. Jeśli Zleceniobiorca wypowie umowę bez ważnego powodu ponosi odpowiedzialność za wynikłą stąd szkodę.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Z tytułu niniejszej umowy Zleceniobiorca nie nabywa żadnych uprawnień pracowniczych.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("W sprawach nieunormowanych niniejszą umową mają zastosowanie przepisy Kodeksu cywilnego o umowie zlecenia.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Other provisions get their own paragraph only when filled in, pushing the closing
            // paragraph one number higher.
            if (dane["INNE_POSTANOWIENIA"].ToString() != "")
            {
                lp++;
                PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
                PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
                PrintManager.Add(PrintFunctions.Text(dane["INNE_POSTANOWIENIA"].ToString(), 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Umowa została sporządzona w dwóch jednobrzmiących egzemplarzach - po jednym dla każdej ze stron.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            // Signature block for principal and contractor closes the document.
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(cross3);
        }

        /// <summary>
        /// Prints a contract for specific work as § paragraphs: subject, dates, delegation,
        /// payment, an optional contractual penalty and withdrawal. The last paragraph is §5
        /// without a penalty and §6 with one.
        /// </summary>
        private void UmowaDzielo()
        {
            if (License.IsMultiDataBase)
            {
                Title = $"Umowa o dzieło - {dane["NAZWISKO"]} {dane["IMIE"]} - {Settings.ReadString("DaneFirmy", "NazwaFirmy")}";
            }
            else
            {
                Title = $"Umowa o dzieło - {dane["NAZWISKO"]} {dane["IMIE"]}";
            }

            PrintTable cross1 = PrintFunctions.Cross();
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Miejscowosc") + " dnia " + Utils.ToDateString(dane["DATA_UMOWY"]), 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc"), 50, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.NewRow();
            cross1.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP"), 50, StringAlignment.Near, 8, false));
            cross1.Add(PrintFunctions.Text("", 50, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            cross1.Close();

            PrintTable cross2 = PrintFunctions.Cross();
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("Zawarta w dniu", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(Utils.ToDateString(dane["DATA_UMOWY"]) + "\r\n", 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("pomiędzy", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy") + "\r\n" + Settings.ReadString("DaneFirmy", "Adres") + "\r\n" + Settings.ReadString("DaneFirmy", "Kod") + " " + Settings.ReadString("DaneFirmy", "Miejscowosc") + "\r\n", 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.DoubleText("zwanym dalej ", "Zamawiającym,", 25, StringAlignment.Near, 8, false));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("\r\na", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text("\r\n" + dane["NAZWISKO"] + " " + dane["IMIE"], 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.Text("zamieszkałym", 25, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            cross2.Add(PrintFunctions.Text(dane["ADRES"] + "\r\n" + dane["KOD_POCZTOWY"] + " " + dane["MIEJSCOWOSC"] + "\r\n", 75, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            cross2.NewRow();
            cross2.Add(PrintFunctions.DoubleText("zwanym dalej ", "Odbierającym.", 25, StringAlignment.Near, 8, false));

            PrintTable cross3 = PrintFunctions.Cross();
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text(".........................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            cross3.Add(PrintFunctions.Text("...............................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            cross3.NewRow();
            cross3.Add(PrintFunctions.Text("Zamawiający", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));
            cross3.Add(PrintFunctions.Text("Wykonawca", 50, 0, StringAlignment.Center, true, FontStyle.Regular, 8));

            PrintManager.Add(cross1);
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Text("UMOWA O DZIEŁO", 100, 0, StringAlignment.Center, true, FontStyle.Bold, 12));
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(cross2);
            PrintManager.Add(PrintFunctions.Space());
            // §2 always holds the start and end dates, which keeps the fixed "§ 2" reference in
            // the withdrawal text correct whether or not the penalty paragraph is present.
            int lp = 0;
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Wykonawca przyjmuje do wykonania zamówienie Zamawiającego polegające na:", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(dane["RODZAJ"].ToString(), 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Zwane dalej dziełem", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Wykonawca przystąpi do wykonywania dzieła w dniu " + Utils.ToDateString(dane["DATA_ZATRUDNIENIA"]) + ". Zakończenie prac nastąpi w dniu " + Utils.ToDateString(dane["DATA_WYGASNIECIA"]) + ".", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("Wykonawca może powierzyć realizację dzieła osobom trzecim tylko za zgodą Zamawiającego wyrażoną na piśmie.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            // The payment form only changes the wording between bank transfer and cash; amount,
            // words and payment term in days are the same in both branches.
            if (Utils.ToInt(dane["ID_PLATNOSC"]) == FormaPlatnosciWynagrodzenia.Przelew)
            {
                PrintManager.Add(PrintFunctions.Text("1. Za wykonanie dzieła Wykonawca otrzyma wynagrodzenie brutto w wysokości " + Utils.ToCurrencyString(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), 2) + " zł, słownie: " + Utils.ToAmountInWords(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), "PLN", true) + " płatne przelewem na podstawie rachunku w terminie " + dane["TERMIN_PLATNOSCI"] + " dni od dnia wykonania dzieła i przyjęcia go przez Zamawiającego.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            else
            {
                PrintManager.Add(PrintFunctions.Text("1. Za wykonanie dzieła Wykonawca otrzyma wynagrodzenie brutto w wysokości " + Utils.ToCurrencyString(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), 2) + " zł, słownie: " + Utils.ToAmountInWords(Utils.ToDecimal(dane["PLACA_PODSTAWOWA"]), "PLN", true) + " płatne gotówką na podstawie rachunku w terminie " + dane["TERMIN_PLATNOSCI"] + " dni od dnia wykonania dzieła i przyjęcia go przez Zamawiającego.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("2. Wykonawca nie może żądać podwyższenia wynagrodzenia, jeżeli wykonał prace dodatkowe bez uzyskania zgody Zamawiającego.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text("3. Wykonawca nie może żądać podwyższenia wynagrodzenia, chociażby w czasie zawarcia umowy nie można było przewidzieć rozmiaru lub kosztów powierzonych prac.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            // A penalty above zero adds its own paragraph before the withdrawal paragraph.
            if (Utils.ToDecimal(dane["KARA_UMOWNA"]) > 0)
            {
                lp++;
                PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
                PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
                PrintManager.Add(PrintFunctions.Text("W razie zwłoki w wykonaniu dzieła Wykonawca zapłaci Zamawiającemu karę umowną w wysokości " + Utils.ToCurrencyString(dane["KARA_UMOWNA"], 2) + " zł.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
                PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            lp++;
            PrintManager.Add(PrintFunctions.Text("§ " + lp.ToString(), 100, 0, StringAlignment.Center, true, FontStyle.Bold, 8));
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            // The withdrawal text mentions penalties only when a penalty paragraph was printed, so
            // both texts stay consistent.
            if (Utils.ToDecimal(dane["KARA_UMOWNA"]) > 0)
            {
                PrintManager.Add(PrintFunctions.Text("W razie niedotrzymania terminu zakończenia prac o którym mowa w § 2, Zamawiający może od umowy odstąpić z zachowaniem prawa do kar umownych i odszkodowania.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            else
            {
                PrintManager.Add(PrintFunctions.Text("W razie niedotrzymania terminu zakończenia prac o którym mowa w § 2, Zamawiający może od umowy odstąpić z zachowaniem prawa do odszkodowania.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            }
            PrintManager.Add(PrintFunctions.Text(" ", 0, 0.5F, StringAlignment.Near, true, FontStyle.Regular, 8));
            PrintManager.Add(cross3);
        }

        /// <summary>
        /// Opens the document, loads the contract named by Id into dane, runs one builder chosen by
        /// employment type, then closes the document. A type matching none of the three checks
        /// leaves the document open and closed with nothing added between.
        /// </summary>
        public override void CreatePrint()
        {
            // BeginDocument must come before any builder adds content, and EndDocument after it;
            // the builders only add to PrintManager and never open or close the document
            // themselves.
            BeginDocument();
            // The row joins the employment type name as ZATRUDNIENIE and the employee data, which
            // the builders read for the title, the parties and the contract terms.
            dane = DataBase.TopSelect(Umowa.Pola(true, false, false, "Z.NAZWA AS ZATRUDNIENIE"),
                     "(UMOWA U LEFT OUTER JOIN ZATRUDNIENIE Z ON Z.ID_ZATRUDNIENIE = U.ID_ZATRUDNIENIE) LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK",
                     $"U.ID_UMOWA = {Id}", "", "");

            if (Umowa.Praca(dane["ID_ZATRUDNIENIE"]))
            {
                // The ANEKS flag chooses between annex and full contract. An annex whose link is
                // empty is still printed as a full contract by AneksUmowaPraca.
                if (Utils.ToBool(dane["ANEKS"]))
                {
                    AneksUmowaPraca();
                }
                else
                {
                    UmowaPraca();
                }
            }
            else if (Umowa.Zlecenia(dane["ID_ZATRUDNIENIE"]))
            {
                UmowaZlecenie();
            }
            else if (Umowa.Dzielo(dane["ID_ZATRUDNIENIE"]))
            {
                UmowaDzielo();
            }
            EndDocument();
        }
    }
}
