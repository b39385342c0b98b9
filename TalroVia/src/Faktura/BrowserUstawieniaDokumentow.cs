/*
 * Shows the supported document types from the DOKUMENT table as a read-only list that can only be
 * edited, reordered or switched on and off. Rows are always sorted by PRIORYTET, and the user
 * cannot change that sort. The up and down options renumber priorities, shift one row and renumber
 * again, all in one transaction. When Faktura.JestSprzedazMagazyn is set, the list also gets a
 * type column and a tree on the left that filters documents by their parent entry.
 */
using Galnevex.Library;
using System;
using System.Data;
using System.Linq;

namespace TalroVia.Faktura
{
    public class BrowserUstawieniaDokumentow : Browser
    {
        public BrowserUstawieniaDokumentow()
        {
            this.TableName = "DOKUMENT";
            this.Title = "Ustawienia dokumentów";
            this.ImageFileName = "dokumenty.png";
            this.Editor = typeof(EditorUstawieniaDokumentow);
            // The sort is locked to PRIORYTET so the row order on screen is the same order that
            // Przesun changes.
            this.SortColumn = "PRIORYTET";
            this.SortLocked = true;
            // Only IDs returned by Dokument.DokumentyObslugiwane are listed, the same set that
            // UstawPriorytety renumbers.
            this.SetWhere(10, "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ")");
            if (Faktura.JestSprzedazMagazyn)
            {
                this.AddColumn("Typ dokumentu", "RODZAJ", new DokumentTyp());
            }
            this.AddColumn("Nazwa dokumentu", "NAZWA", GridColumnType.Description);
            this.AddColumn("Nazwa na wydruku", "NAZWA_WYDRUK", GridColumnType.Text);
            this.AddColumn("Grupa numeracji", "IDENTYFIKATOR", "GRUPA", GridColumnType.Text);
            this.AddColumn("Rodzaj numeracji", "NUMERACJA", new RodzajNumeracji(true));
            this.AddColumn("Schemat numeracji", "MASKA", GridColumnType.Text);
            this.AddColumn("Dodatkowa numeracja", "NUMER_DODATKOWY", GridColumnType.Text);
            this.AddColumn("Sposób wyliczania cen", "WYLICZANIE", new WyliczanieCen());
            this.AddColumn("Dodatkowa informacja wymagana przepisami", "INFORMACJA", GridColumnType.Text);
            this.AddColumn("Podstawa prawna w przypadku wystąpienia zwolnienia z VAT", "ZWOLNIENIE", GridColumnType.Text);
            this.AddColumn("Dodatkowe uwagi na dokumencie", "UWAGI", GridColumnType.Text);
            this.AddColumn("Dokument dostępny", Dokument.PoleDostepny(), GridColumnType.YesNo);
            this.AddOption(new EventHandler(this.NaDolClick), "W dół", "arrowdown.png", "Przesuń w dół", "Control,Down", "Kliknij, aby przesunąć dokument na dół");
            this.AddOption(new EventHandler(this.DoGoryClick), "Do góry", "arrowup.png", "Przesuń do góry", "Control,Up", "Kliknij, aby przesunąć dokument do góry");
            this.AddOption(new EventHandler(this.UkryjClick), "Dostępność", "check.png", "Wyłącz dokument", "", "Kliknij, aby wyłączyć dostępność dokumentu");
            if (Faktura.JestSprzedazMagazyn)
            {
                // The tree lists top-level rows (ID_DOKUMENT_ID = 0). Selecting nodes filters the
                // grid by ID_DOKUMENT_ID and also limits which rows UstawPriorytety renumbers.
                this.SetLeftTopTreeList("Typy dokumentów", "NAZWA", "DOKUMENT", "ID_DOKUMENT_ID = 0");
                this.TreeLeftTop.FilterColumnName = "ID_DOKUMENT_ID";
                this.SetDefaultVisible("RODZAJ, NAZWA, NAZWA_WYDRUK, NUMERACJA, WYLICZANIE, " + Dokument.PoleDostepny());
            }
            else
            {
                this.SetDefaultVisible("NAZWA, NAZWA_WYDRUK, NUMERACJA, WYLICZANIE, DOSTEPNY");
            }
            // New document types cannot be added, deleted or pasted here; existing rows can only
            // be edited, moved or toggled.
            this.IsInsert = false;
            this.IsDelete = false;
            this.IsPaste = false;
        }

        /// <summary>
        /// Rewrites PRIORYTET as 0, 2, 4, … in the current priority order, so gaps always stay two
        /// apart. With a tree selection, only the documents under the selected nodes are
        /// renumbered. Otherwise all supported documents are renumbered, with ties broken by
        /// ID_DOKUMENT.
        /// </summary>
        private void UstawPriorytety()
        {
            int priorytet = 0;
            DataTable table;
            if (Faktura.JestSprzedazMagazyn && this.TreeLeftTop != null && this.TreeLeftTop.SelectedCount > 0)
            {
                table = DataBase.Select("*", "DOKUMENT", "ID_DOKUMENT_ID IN (" + this.TreeLeftTop.SelectedRowsIds + ") AND ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ")", "PRIORYTET");
            }
            else
            {
                table = DataBase.Select("*", "DOKUMENT", "ID_DOKUMENT IN (" + Dokument.DokumentyObslugiwane() + ")", "PRIORYTET, ID_DOKUMENT");
            }
            foreach (DataRow row in table.Rows)
            {
                row.BeginEdit();
                row["PRIORYTET"] = priorytet;
                DataBase.Post(row);
                priorytet = priorytet + 2;
            }
        }

        private void Przesun(int kierunek)
        {
            // Renumbering, the shift and the second renumbering either all commit or all roll
            // back, so priorities are never left half-rewritten. The exception is rethrown, and
            // the grid is reopened only on success.
            DataBase.BeginTransaction();
            try
            {
                this.UstawPriorytety();
                // A shift of three steps past exactly one neighbour, because the rows are two
                // apart. Example: A=0, B=2, C=4; moving B down gives B=5, and renumbering yields
                // A=0, C=2, B=4. Moving B up gives B=-1, which lands before A. Moving the last row
                // down leaves the order unchanged.
                DataBase.Command(string.Format("UPDATE DOKUMENT SET PRIORYTET = PRIORYTET + {0} WHERE ID_DOKUMENT = {1}", kierunek * 3, this.Row["ID_DOKUMENT"]));
                this.UstawPriorytety();
                DataBase.Commit();
            }
            catch
            {
                DataBase.Rollback();
                throw;
            }
            this.Open();
        }

        private void NaDolClick(object sender, EventArgs e)
        {
            // Direction 1 raises the priority value, so the row moves toward the end of the list.
            this.Przesun(1);
        }

        private void DoGoryClick(object sender, EventArgs e)
        {
            // Direction -1 lowers the priority value, so the row moves toward the start of the
            // list.
            this.Przesun(-1);
        }

        private void UkryjClick(object sender, EventArgs e)
        {
            // Flips the availability column of the current row with NOT, outside any transaction,
            // then reloads the grid.
            DataBase.Command(string.Format("UPDATE DOKUMENT SET {0} = NOT {1} WHERE ID_DOKUMENT = {2}", Dokument.PoleDostepny(), Dokument.PoleDostepny(), this.Row["ID_DOKUMENT"]));
            this.Open();
        }
    }
}
