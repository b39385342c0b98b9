/*
 * Lists a worker's daily attendance records from OBECNOSC_DZIEN in date order. Each hours/minutes
 * pair is shown as a single minute total, next to the absence symbol from NIEOBECNOSC. Rows are
 * changed through EditorDzien, which calls Przelicz after saving so the attendance totals held by
 * EditorObecnosci are recomputed. When an EditorObecnosci is passed in, recalculation works on
 * that shared instance and leaves committing to its owner. Otherwise a temporary one is loaded,
 * recalculated and committed at once.
 */
using System.Data;
using Galnevex.Library;

namespace TalroVia.KadryPlace {
    public class BrowserEwidencjaCzasuPracy : BrowserWidokOkresow {
        /// <summary>
        /// Editor for the parent attendance record. It may be null, in which case Przelicz builds
        /// its own short-lived instance on every call.
        /// </summary>
        private EditorObecnosci editorObecnosci;

        public BrowserEwidencjaCzasuPracy(EditorObecnosci editorObecnosci) {
            this.editorObecnosci = editorObecnosci;
        }

        protected override void Create() {
            TableName = "OBECNOSC_DZIEN";
            Title = "Ewidencja czasu pracy";
            ImageFileName = "czas.png";
            Editor = typeof(EditorDzien);
            SortColumn = "DATA";
            SortDescending = false;
            // Sorting is fixed on DATA ascending so the days always stay in calendar order.
            SortLocked = true;
            // Each _G/_M pair is folded into minutes so one grid column can show it. For example,
            // GODZINY_START_G 7 and GODZINY_START_M 30 give 7 * 60 + 30 = 450. The LEFT OUTER JOIN
            // keeps days with no ID_NIEOBECNOSC, whose SYMBOL is then null.
            SQL.AppendLine("SELECT");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".*,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".GODZINY_START_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".GODZINY_START_M AS GODZINY_START,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".GODZINY_KONIEC_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".GODZINY_KONIEC_M AS GODZINY_KONIEC,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".ILOSC_FAKTYCZNA_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".ILOSC_FAKTYCZNA_M AS ILOSC_FAKTYCZNA,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".NADGODZINY50_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".NADGODZINY50_M AS NADGODZINY50,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".NADGODZINY100_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".NADGODZINY100_M AS NADGODZINY100,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".SWIETA_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".SWIETA_M AS SWIETA,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".DNI_WOLNE_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".DNI_WOLNE_M AS DNI_WOLNE,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".NOCKI_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".NOCKI_M AS NOCKI,");
            // The stored DUZYR pair is exposed under the alias DYZUR, which is the name the Dyżur
            // grid column reads.
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".DUZYR_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".DUZYR_M AS DYZUR,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".MLODOCIANY_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".MLODOCIANY_M AS MLODOCIANY,");
            SQL.AppendLine(DataFunctions.Alias("OBECNOSC_DZIEN") + ".INNE_G * 60 + " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".INNE_M AS INNE,");
            SQL.AppendLine("N.SYMBOL");
            SQL.AppendLine("FROM OBECNOSC_DZIEN " + DataFunctions.Alias("OBECNOSC_DZIEN"));
            SQL.AppendLine("LEFT OUTER JOIN NIEOBECNOSC N ON N.ID_NIEOBECNOSC = " + DataFunctions.Alias("OBECNOSC_DZIEN") + ".ID_NIEOBECNOSC");
            AddColumn("Dzień", "DZIEN", GridColumnType.S);
            AddColumn("Data", "DATA", GridColumnType.TD);
            AddColumn("Rodzaj", "SYMBOL", GridColumnType.X);
            AddColumn("Godzina rozpoczęcia pracy", "GODZINY_START", GridColumnType.TTDT);
            AddColumn("Godzina zakończenia pracy", "GODZINY_KONIEC", GridColumnType.TTDT);
            AddColumn("Całkowity czas pracy", "ILOSC_FAKTYCZNA", GridColumnType.TTDT);
            AddColumn("W nadgodzinach 150%", "NADGODZINY50", GridColumnType.TTDT);
            AddColumn("W nadgodzinach 200%", "NADGODZINY100", GridColumnType.TTDT);
            AddColumn("W święta", "SWIETA", GridColumnType.TTDT);
            AddColumn("W dni wolne", "DNI_WOLNE", GridColumnType.TTDT);
            AddColumn("W nocy", "NOCKI", GridColumnType.TTDT);
            AddColumn("Dyżur", "DYZUR", GridColumnType.TTDT);
            AddColumn("Młodociany", "MLODOCIANY", GridColumnType.TTDT);
            AddColumn("Inne", "INNE", GridColumnType.TTDT);
            AddColumn("Bezpłatna przerwa", "PRZERWA", GridColumnType.TTDT);
            AddColumn("Komentarz", "KOMENTARZ", GridColumnType.A);
            // Days can only be edited here; rows cannot be inserted, deleted or pasted.
            IsInsert = false;
            IsDelete = false;
            IsPaste = false;
        }

        /// <summary>
        /// With no shared editor, it loads the parent attendance record identified by FilterId,
        /// recalculates it and commits right away, then clears the field so the next call repeats
        /// the same steps. With a shared editor, it only recalculates, and the owner of that editor
        /// must commit.
        /// </summary>
        public void Przelicz() {
            if (editorObecnosci == null) {
                editorObecnosci = new EditorObecnosci();
                editorObecnosci.Update(FilterId);
                editorObecnosci.Przelicz();
                editorObecnosci.Commit();
                editorObecnosci = null;
            }
            else {
                editorObecnosci.Przelicz();
            }
        }

        /// <summary>
        /// Keeps a white background and greys the text of rows whose DATA falls on a day off
        /// according to KalendarzPracy; all other rows get black text.
        /// </summary>
        public override void SetRowColor(DataRow dataRow, out string backColor, out string foreColor) {
            backColor = "White";
            if (KalendarzPracy.DzienWolny(Utils.ToDate(dataRow["DATA"]))) {
                foreColor = "Gray";
            }
            else {
                foreColor = "Black";
            }
        }
    }
}
