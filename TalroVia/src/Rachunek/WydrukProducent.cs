using System;
using System.ComponentModel;
using System.Data;

using Galnevex.Library;
using TalroVia.Faktura;

namespace TalroVia.Rachunek
{
    // Definicja kolumn
    internal class BrowserKolumny : Browser
    {
        /// <summary>
        /// Print column list; row order follows PRIORYTET and can only be changed with the move
        /// options.
        /// </summary>
        public BrowserKolumny() : base()
        {
            TableName = "WYDRUK";
            Title = "Kolumny na wydruku";

            SortColumn = "PRIORYTET";
            // Locked sorting keeps the grid in print order, which the move commands depend on.
            SortLocked = true;

            IsInsert = false;
            IsDelete = false;
            IsSettings = false;
            IsPaste = false;
            IsSelectAll = false;

            ImageFileName = @"print.png";
            Editor = typeof(EditorKolumna);

            AddColumn("Identyfikator", "TYTUL", GridColumnType.Description);
            AddColumn("Szerokość [%]", "SZEROKOSC", GridColumnType.Percent);
            AddColumn("Widoczność", "WIDOCZNOSC", GridColumnType.Logic);

            // PRIORYTET is loaded but has no caption; Przesun reads it from the current row.
            AddColumn("PRIORYTET");

            AddOption(new EventHandler(DoGory), "", @"arrowup.png", "Przesuń o jedno w górę", "Control, Up", "", false);
            AddOption(new EventHandler(NaDol), "", @"arrowdown.png", "Przesuń o jedno w dół", "Control, Down", "", false);
        }

        /// <summary>
        /// Swaps the current column's priority with the nearest lower (direction below 0) or higher
        /// one; at either end nothing changes.
        /// </summary>
        private void Przesun(int direction)
        {
            int prioryt = Utils.ToInt(Row["PRIORYTET"]);

            DataRow odczyt;
            if (direction < 0)
            {
                odczyt = DataBase.TopSelect("*", "WYDRUK", "PRIORYTET < " + prioryt.ToString(), "PRIORYTET DESC", "");
            }
            else
            {
                odczyt = DataBase.TopSelect("*", "WYDRUK", "PRIORYTET > " + prioryt.ToString(), "PRIORYTET", "");
            }

            if (odczyt != null)
            {
                int nowyprioryt = Utils.ToInt(odczyt["PRIORYTET"]);
                // The two updates swap values, so priorities stay distinct only if they were
                // distinct before.
                DataBase.Command("UPDATE WYDRUK SET PRIORYTET = " + nowyprioryt.ToString() + " WHERE ID_WYDRUK = " + Id.ToString());
                DataBase.Command("UPDATE WYDRUK SET PRIORYTET = " + prioryt.ToString() + " WHERE ID_WYDRUK = " + odczyt["ID_WYDRUK"]?.ToString());

                // Reopens so the grid shows the new order.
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

    // Edytor kolumny
    public class EditorKolumna : Editor
    {
        public EditorKolumna() : base()
        {
            TableName = "WYDRUK";
            DescriptionColumnName = "TYTUL";
            ImageFileName = @"print.png";
        }

        public override void Create()
        {
            AddSection("Ustawienia");

            // The column named NAZWA offers no width field.
            if (this["NAZWA"].AsString != "NAZWA")
            {
                AddDataField("Szerokość [%]", "SZEROKOSC", EditorFieldType.Decimal, true);
            }

            AddDataField("Widoczność", "WIDOCZNOSC", EditorFieldType.Logic, false);
        }

        public override bool AbsoluteValidation(out string message)
        {
            // The width must lie between 3 and 12 inclusive; this also applies where the width
            // field is not shown.
            if (this["SZEROKOSC"].AsFloat < 3 || this["SZEROKOSC"].AsFloat > 12)
            {
                message = "Szerokość musi mieścić się w zakresie od 3% do 12%.";
                return false;
            }
            else
            {
                message = "";
                return true;
            }
        }
    }
}
