/*
 * Defines the form for a _USER row: login, password with confirmation, name and, except for the
 * user with ID 1, the active flag and four permission switches. If the editor was opened from a
 * GridUsers view, it lets that view add extra fields and extra validation. AbsoluteValidation
 * enforces the password rules before SaveData drops the confirmation field and saves.
 */
using System;

namespace Galnevex.Library
{
	/// <summary>
	/// Edytor użytkownika.
	/// </summary>
	public class EditorUser : Editor
    {
		/// <summary>
		/// Konstruktor.
		/// </summary>

		public	EditorUser()
		{
			TableName = "_USER";
			// The LOGIN value is what identifies the record in descriptions.
			DescriptionColumnName = "LOGIN";

			ImageFileName = "groupofusers.png";
		}

        /// <summary>
        /// Uruchamiane w celu zdefiniowania elementów formularza.
        /// </summary>
        /// 
        public override void Create()
        {
            base.Create();

            AddSection("Dane podstawowe");
            AddDataField("Nazwa użytkownika", "LOGIN", EditorFieldType.Text, true);
            AddDataField("Hasło", "PASSWORD", EditorFieldType.Password);
            AddDataField("Powtórz hasło", "REPEAT_PASSWORD", EditorFieldType.Password);
            AddDataField("Imię i nazwisko", "NAME", EditorFieldType.Text);

            // The user whose ID__USER is 1 gets no active flag and no permission fields, so that
            // account cannot be deactivated or restricted from this form. A new record does not
            // have ID 1, so it shows these fields.
            if (this["ID__USER"].AsLong != 1)
            {
                AddDataField("Aktywny", "ACTIVE", EditorFieldType.Boolean);

                AddSeparator("Prawa");
                AddDataField("Dodawanie danych", "PERMISSION_ADD", EditorFieldType.Boolean);
                AddDataField("Modyfikacja danych", "PERMISSION_EDIT", EditorFieldType.Boolean);
                AddDataField("Usuwanie danych", "PERMISSION_DELETE", EditorFieldType.Boolean);
                AddDataField("Konfiguracja", "PERMISSION_CONFIGURATION", EditorFieldType.Boolean);
            }

            // The cast assumes the owner is a GridUsers; its ExtendUsers passes the editor on to
            // the configuration so more fields can be added after the standard ones.
            if (this.OwnerView != null)
            {
                (this.OwnerView as GridUsers).ExtendUsers(this);
            }

            // Shows this user's entries from the operation register as a separate section.
            AddSection("Historia operacji", new BrowserOperationRegister());
        }

        /// <summary>
        /// Ustaw wartości domyślne.
        /// </summary>
        /// 
        protected override void SetDefault()
        {
            base.SetDefault();

            // A new user starts active and with all four permissions granted.
            this["ACTIVE"].Value = true;
            this["PERMISSION_ADD"].Value = true;
            this["PERMISSION_EDIT"].Value = true;
            this["PERMISSION_DELETE"].Value = true;
            this["PERMISSION_CONFIGURATION"].Value = true;
        }

        /// <summary>
        /// Operacje na określonych polach.
        /// </summary>
        /// <param name="message">
        /// Komentarze (o ile wystąpiły).
        /// </param>
        /// <returns>
        /// True, jeżeli poprawne, false, jeżeli nie.
        /// </returns>
        /// 
		public override bool AbsoluteValidation(out string message)
		{
            // An empty password skips the strength rules, but the confirmation check below still
            // applies.
            if (this["PASSWORD"].AsString != "")
            {
                if (this["PASSWORD"].AsString.Length < 8)
                {
                    message = "Hasło musi składać się z przynajmniej 8 znaków.";
                    return false;
                }

                string password = this["PASSWORD"].AsString;
                
                int ucaseCount = 0;
                int lcaseCount = 0;
                int digitCount = 0;
                int specialCount = 0;

                // Letters a–z are counted in ucaseCount and A–Z in lcaseCount; because the check
                // needs at least two of each, the rule holds either way. Only ASCII letters and
                // digits count, so letters such as "ą" add to no counter.
                for (int i = 0; i < password.Length; i++)
                {
                    if (password[i] >= 'a' && password[i] <= 'z') ucaseCount++;
                    if (password[i] >= 'A' && password[i] <= 'Z') lcaseCount++;
                    if (password[i] >= '0' && password[i] <= '9') digitCount++;

                    // Any character found in this set counts as special; characters outside it,
                    // such as a space, count toward nothing.
                    if ("~`!@#$%^&*()-_=+[{]}\\|;:'\",<.>/?".IndexOf(password[i]) >= 0) specialCount++;
                }

                // For example, "Ab12!xyz" has two letters a–z counted as needed but only one A–Z
                // letter, so it fails.
                if (ucaseCount < 2 || lcaseCount < 2 || digitCount < 2 || specialCount < 1)
                {
                    message = "Hasło musi się składać z przynajmniej dwóch wielkich liter, dwóch małych liter, dwóch cyfr i jednego znaku specjalnego.";
                    return false;
                }
            }

            // The comparison is exact, so an empty password with a filled-in confirmation is also
            // rejected.
            if (this["PASSWORD"].AsString != this["REPEAT_PASSWORD"].AsString)
            {
                message = "Pola \"hasło\" i \"powtórz hasło\" różnią się od siebie.";
                return false;
            }

            message = "";
            // Without an owner view the record is valid at this point; otherwise GridUsers decides
            // and may set the message.
            return OwnerView == null || (OwnerView as GridUsers).ExtendAbsoluteValidation(this, out message);
        }

		/// <summary>
		/// Zapisz zmiany.
		/// </summary>

		protected override void SaveData()
		{
			// REPEAT_PASSWORD is only used for the comparison in AbsoluteValidation, so it is
			// removed before base.SaveData writes the record.
			Delete("REPEAT_PASSWORD");

			base.SaveData();
		}
    }
}
