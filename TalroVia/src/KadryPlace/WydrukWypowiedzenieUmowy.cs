/*
 * Prints a notice terminating the employment contract whose key is Id. CreateParameters loads that
 * contract, follows its chain of annexed contracts back to the first one and registers an editable
 * labour court location. CreatePrint reloads the contract together with the employee's details and
 * builds an employer header, an employee address block, the notice text and a signature line. The
 * notice takes the date of conclusion from the first contract in the chain, and the end date and
 * reason from the current one. For that reason CreateParameters must fill umowa and
 * umowaPoczatkowa before CreatePrint runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class WydrukWypowiedzenieUmowy : PrintModule
    {
        /// <summary>
        /// Contract row for Id, loaded in CreateParameters; it supplies DATA_ZWOLNIENIA and
        /// PODSTAWA_ZWOLNIENIA to the notice text.
        /// </summary>
        private DataRow umowa;
        /// <summary>
        /// First contract reached by following annex links from umowa; it supplies DATA_UMOWY, the
        /// date the employment was concluded.
        /// </summary>
        private DataRow umowaPoczatkowa;

        public WydrukWypowiedzenieUmowy(PrintManager printManager, Collection<DataRow> dataRows) : base(printManager, dataRows)
        {
        }

        /// <summary>
        /// A zero or negative id returns null without querying; any other id yields whatever
        /// TopSelect returns for that key.
        /// </summary>
        private static DataRow PobierzUmowe(long idUmowa)
        {
            if (idUmowa <= 0)
            {
                return null;
            }

            return DataBase.TopSelect("*", "UMOWA", $"ID_UMOWA = {idUmowa}");
        }

        /// <summary>
        /// Follows ID_UMOWA_ANEKSOWANA links and returns the last row reached. For example, if C
        /// annexes B, B annexes A, and A's link is 0, the result is A. The starting contract's own
        /// id is not in the set, so in a cycle C to B to A to C, C is loaded once more, its link B
        /// is already in the set, and C is returned.
        /// </summary>
        private static DataRow PobierzUmowePoczatkowa(DataRow umowa)
        {
            DataRow current = umowa;
            HashSet<long> visitedIds = new HashSet<long>();
            long idUmowaAneksowana = Utils.ToLong(current["ID_UMOWA_ANEKSOWANA"]);

            // HashSet.Add returns false for an id already followed, which ends the loop on a
            // repeat instead of looping forever.
            while (idUmowaAneksowana > 0 && visitedIds.Add(idUmowaAneksowana))
            {
                DataRow parentUmowa = PobierzUmowe(idUmowaAneksowana);

                // A link to a contract that cannot be read stops the walk at the last row that was
                // found.
                if (parentUmowa == null)
                {
                    break;
                }

                current = parentUmowa;
                idUmowaAneksowana = Utils.ToLong(current["ID_UMOWA_ANEKSOWANA"]);
            }

            return current;
        }

        protected override void CreateParameters()
        {
            SaveParameters = true;

            umowa = PobierzUmowe(Id);

            // Without a contract the module is aborted and nothing else is set, so the annex chain
            // is never walked.
            if (umowa == null)
            {
                Abort("Nie można odczytać danych umowy do wypowiedzenia.");
                return;
            }

            umowaPoczatkowa = PobierzUmowePoczatkowa(umowa);

            // The court location defaults to the company's town from settings and can be changed
            // before printing.
            AddParameter(
                "Sąd pracy w",
                "WydrukWypowiedzenieUmowy",
                "SAD_PRACY",
                EditorFieldType.String,
                Settings.ReadString("DaneFirmy", "Miejscowosc", ""));
        }

        public override void CreatePrint()
        {
            BeginDocument();

            // The employee columns are aliased with a PRACOWNIK_ prefix, and the rest of this
            // method reads them only under those aliases.
            DataRow zwolnienie = DataBase.TopSelect(
                "U.*, P.NAZWISKO AS PRACOWNIK_NAZWISKO, P.IMIE AS PRACOWNIK_IMIE, P.ADRES AS PRACOWNIK_ADRES, P.KOD_POCZTOWY AS PRACOWNIK_KOD_POCZTOWY, P.MIEJSCOWOSC AS PRACOWNIK_MIEJSCOWOSC",
                "UMOWA U LEFT OUTER JOIN PRACOWNIK P ON P.ID_PRACOWNIK = U.ID_PRACOWNIK",
                $"U.ID_UMOWA = {Id}");

            if (License.IsMultiDataBase)
            {
                Title = $"Wypowiedzenie umowy o pracę - {zwolnienie["PRACOWNIK_NAZWISKO"]} {zwolnienie["PRACOWNIK_IMIE"]} - {Settings.ReadString("DaneFirmy", "NazwaFirmy", "")}";
            }
            else
            {
                Title = $"Wypowiedzenie umowy o pracę - {zwolnienie["PRACOWNIK_NAZWISKO"]} {zwolnienie["PRACOWNIK_IMIE"]}";
            }

            // Header
            PrintTable printTablePracodawca = PrintFunctions.Cross();
            // The employer block uses a 60 and 40 column split. The date on the right is always
            // today, unlike the leave request, where the date is a parameter.
            printTablePracodawca.NewRow();
            printTablePracodawca.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "NazwaFirmy", "").Trim(), 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            printTablePracodawca.Add(PrintFunctions.Text($"{Settings.ReadString("DaneFirmy", "Miejscowosc", "")} dnia {Utils.ToDateString(DateTime.Now)}", 40, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

            printTablePracodawca.NewRow();
            printTablePracodawca.Add(PrintFunctions.Text(Settings.ReadString("DaneFirmy", "Adres", ""), 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            printTablePracodawca.Add(PrintFunctions.Text("", 40, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

            printTablePracodawca.NewRow();
            printTablePracodawca.Add(PrintFunctions.Text($"{Settings.ReadString("DaneFirmy", "Kod", "")} {Settings.ReadString("DaneFirmy", "Miejscowosc", "")}", 60, 0, StringAlignment.Near, true, FontStyle.Bold, 8));
            printTablePracodawca.Add(PrintFunctions.Text("", 40, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

            printTablePracodawca.NewRow();
            // Prints the NIP label and the NIP value from the company settings as a pair in the
            // left column.
            printTablePracodawca.Add(PrintFunctions.DoubleText("NIP", Settings.ReadString("DaneFirmy", "NIP", ""), 60, StringAlignment.Near, 8, false));
            printTablePracodawca.Add(PrintFunctions.Text("", 40, 0, StringAlignment.Far, true, FontStyle.Regular, 8));

            // From this row on the left column is empty, so the employee's name and address stack
            // in the right 40 column as an addressee block.
            printTablePracodawca.NewRow();
            printTablePracodawca.Add(PrintFunctions.Text("", 60, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            printTablePracodawca.Add(PrintFunctions.Text($"{zwolnienie["PRACOWNIK_NAZWISKO"]} {zwolnienie["PRACOWNIK_IMIE"]}", 40, 0, StringAlignment.Near, true, FontStyle.Bold, 8));

            printTablePracodawca.NewRow();
            printTablePracodawca.Add(PrintFunctions.Text("", 60, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            printTablePracodawca.Add(PrintFunctions.Text(zwolnienie["PRACOWNIK_ADRES"].ToString(), 40, 0, StringAlignment.Near, true, FontStyle.Bold, 8));

            printTablePracodawca.NewRow();
            printTablePracodawca.Add(PrintFunctions.Text("", 60, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            printTablePracodawca.Add(PrintFunctions.Text($"{zwolnienie["PRACOWNIK_KOD_POCZTOWY"]} {zwolnienie["PRACOWNIK_MIEJSCOWOSC"]}", 40, 0, StringAlignment.Near, true, FontStyle.Bold, 8));

            // An empty last row adds a blank line below the address block before the table closes.
            printTablePracodawca.NewRow();
            printTablePracodawca.Add(PrintFunctions.Text("", 60, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            printTablePracodawca.Add(PrintFunctions.Text("", 40, 0, StringAlignment.Far, true, FontStyle.Regular, 8));
            printTablePracodawca.Close();

            // Wypowiedzenie
            PrintTable printTableWypowiedzenie = PrintFunctions.Cross();
            printTableWypowiedzenie.NewRow();
            // The double line breaks separate the paragraphs. The conclusion date comes from
            // umowaPoczatkowa, while the end date and reason come from umowa, so an annexed
            // contract still cites the first contract's date.
            printTableWypowiedzenie.Add(PrintFunctions.Text($"Niniejszym wypowiadam umowę o pracę zawartą dnia {Utils.ToDateString(umowaPoczatkowa["DATA_UMOWY"])} w {Settings.ReadString("DaneFirmy", "Miejscowosc", "")} pomiędzy {Settings.ReadString("DaneFirmy", "NazwaFirmy", "")}, a {zwolnienie["PRACOWNIK_NAZWISKO"]} {zwolnienie["PRACOWNIK_IMIE"]}.\r\n\r\nInformuję jednocześnie, że okres wypowiedzenia upływa dnia {Utils.ToDateString(umowa["DATA_ZWOLNIENIA"])}.\r\n\r\nPrzyczyną wypowiedzenia jest {umowa["PODSTAWA_ZWOLNIENIA"]}.\r\n\r\nJednocześnie informuję, że przysługuje Panu/Pani, w terminie 21 dni od dnia otrzymania niniejszego zawiadomienia, prawo do wniesienia odwołania do Sądu Pracy - {GetParameter("WydrukWypowiedzenieUmowy", "SAD_PRACY").AsString}.", 100, 0, StringAlignment.Near, true, FontStyle.Regular, 8));
            printTableWypowiedzenie.Close();

            // Footer
            PrintTable printTable = PrintFunctions.Cross();
            printTable.NewRow();
            // A blank first cell places the employer's signature line in the right half of the
            // page.
            printTable.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            printTable.Add(PrintFunctions.Text("................................................................................................", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            printTable.NewRow();
            printTable.Add(PrintFunctions.Text(" ", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 8));
            printTable.Add(PrintFunctions.Text("podpis pracodawcy", 50, 0, StringAlignment.Center, false, FontStyle.Regular, 6));
            printTable.Close();

            // Blocks appear on the page in the order they are added, with four Space gaps around
            // the title and the notice text.
            PrintManager.Add(printTablePracodawca);

            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());

            // The document title is printed large across the full width.
            PrintManager.Add(PrintFunctions.HeaderLarge("WYPOWIEDZENIE UMOWY O PRACĘ", 100));

            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());

            PrintManager.Add(printTableWypowiedzenie);

            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());
            PrintManager.Add(PrintFunctions.Space());

            PrintManager.Add(printTable);

            // Closes the document opened by BeginDocument once every block has been added.
            EndDocument();
        }
    }
}
