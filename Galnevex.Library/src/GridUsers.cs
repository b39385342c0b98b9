using System;

namespace Galnevex.Library
{
    /// <summary>
    /// Lista użytkowników.
    /// </summary>
    public class GridUsers : Browser
    {
        /// <summary>
        /// Kept so the user editor hooks can be passed on to the program configuration.
        /// </summary>
        private Configuration configuration;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="configuration">
        /// Konfiguracja programu.
        /// </param>

        public GridUsers(Configuration configuration)
        {
            this.configuration = configuration;

			TableName = "_USER";

			Editor = typeof(EditorUser);
			
			Title = "Użytkownicy";
			ImageFileName = "groupofusers.png";

			AddColumn("Nazwa użytkownika", "LOGIN", GridColumnType.Text);
			AddColumn("Imię i nazwisko", "NAME", GridColumnType.LongText);
            AddColumn("Aktywny", "ACTIVE", GridColumnType.Boolean);        
            
            // Pasting is turned off for user rows.
            IsPaste = false;
		}

        /// <summary>
        /// Rozszerz...
        /// </summary>
        /// <param name="user">
        /// Edytor użytkownika.
        /// </param>
        /// 
        public void ExtendUsers(EditorUser user)
        {
            // Lets the configuration add its own fields to the user editor.
            configuration.ExtendUsers(user);
        }

        /// <summary>
        /// Rozszerz...
        /// </summary>
        /// <param name="user">
        /// Edytor użytkownika.
        /// </param>
        /// <param name="message">
        /// Komentarze (o ile wystąpiły).
        /// </param>
        /// <returns>
        /// True, jeżeli poprawne, false, jeżeli nie.
        /// </returns>
        /// 
        public bool ExtendAbsoluteValidation(EditorUser user, out string message)
        {
            // An out parameter must be assigned on every path. The configuration call assigns it
            // again.
            message = "";

            return configuration.ExtendAbsoluteValidation(user, out message);
        }

        /// <summary>
        /// Usuń rekord.
        /// </summary>
        /// 
        public override void Delete()
        {
            // This counts the rows loaded into this grid's DataTable. With exactly one row,
            // deleting is refused with a warning.
            if (this.DataTable.Rows.Count == 1)
            {
                Controller.Warning("Nie można usunąć wszystkich użytkowników. Musi pozostać co najmniej jeden.");
            }
            else
            {
                base.Delete();
            }
        }
    }
}
