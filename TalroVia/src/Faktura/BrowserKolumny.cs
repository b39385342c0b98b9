/*
 * Lists the rows of the WYDRUK table sorted by PRIORYTET and opens each one for editing in
 * EditorKolumna. Two toolbar options, bound to Ctrl+Up and Ctrl+Down, move the current row one
 * place. Both go through Przesun, which swaps the current row's PRIORYTET with its nearest
 * neighbour's and then reopens the grid to show the new order.
 */
using Galnevex.Library;
using System;
using System.Data;

namespace TalroVia.Faktura
{
    public class BrowserKolumny : Grid
    {
        public BrowserKolumny()
        {
            TableName = "WYDRUK";

            Title = "Kolumny na wydruku";

            SortColumn = "PRIORYTET";
            // Sorting stays locked on PRIORYTET, so the order shown on screen is the same order
            // that Przesun steps through.
            SortLocked = true;

            IsInsert = false;
            IsDelete = false;
            IsSettings = false;
            IsPaste = false;
            IsSelectAll = false;

            ImageFileName = "print.png";

            Editor = typeof(EditorKolumna);

            AddColumn("Identyfikator", "TYTUL", GridColumnType.NotNull);
            AddColumn("Szerokość [%]", "SZEROKOSC", GridColumnType.Percent2);
            AddColumn("Widoczność", "WIDOCZNOSC", GridColumnType.StatusInverted);
            AddColumn("PRIORYTET");

            AddOption(DoGory, "", "arrowup.png", "Przesuń o jedno w górę", "Control, Up", "", false);
            AddOption(NaDol, "", "arrowdown.png", "Przesuń o jedno w dół", "Control, Down", "", false);
        }

        /// <summary>
        /// A negative direction picks the row with the largest PRIORYTET below the current one; any
        /// other value picks the smallest above it. Example: with priorities 10, 20 and 30, the
        /// current row at 20 and direction -1, the neighbour is 10, and the two updates give the
        /// current row 10 and the neighbour 20. At the top or bottom no neighbour is found, so
        /// nothing changes and the grid is not reopened.
        /// </summary>
        private void Przesun(int direction)
        {
            int priorytet = Row["PRIORYTET"].ToInt();

            DataRow row;

            if (direction < 0)
                row = DataBase.TopSelect("*", "WYDRUK", "PRIORYTET < " + priorytet, "PRIORYTET DESC", "");
            else
                row = DataBase.TopSelect("*", "WYDRUK", "PRIORYTET > " + priorytet, "PRIORYTET", "");

            if (row != null)
            {
                int prev = row["PRIORYTET"].ToInt();

                DataBase.Command("UPDATE WYDRUK SET PRIORYTET = " + prev + " WHERE ID_WYDRUK = " + Id);
                DataBase.Command("UPDATE WYDRUK SET PRIORYTET = " + priorytet + " WHERE ID_WYDRUK = " + row["ID_WYDRUK"]);

                // Reloads the grid so the swapped priorities show in their new order.
                Open();
            }
        }

        private void NaDol(object sender, EventArgs e)
        {
            Przesun(1);
        }

        private void DoGory(object sender, EventArgs e)
        {
            Przesun(-1);
        }
    }
}
