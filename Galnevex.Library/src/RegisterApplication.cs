/*
 * Activation form with one text field, pre-filled with the current License.Code. Submitting calls
 * License.Register with the entered key and blocks with a message if the key is rejected; once the
 * key is accepted, SaveData runs the base save and shows a confirmation.
 */
namespace Galnevex.Library
{
    /// <summary>
    /// Formularz aktywacji aplikacji.
    /// </summary>

    public class RegisterApplication : Editor
    {
        // Metoda tworząca obiekt

        public RegisterApplication()
        {
            ImageFileName = "register.png";
            Title         = "Aktywacja programu";

            AddSection("Licencja");
            AddDataField("Klucz aktywacyjny", "Code", EditorFieldType.Text, true, 0, "", License.Code);

            ButtonText = "Aktywuj";
        }

        // Metoda wywoływana podczas próby przesłania formularza

        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            string code = this["Code"].AsString;
            // Registration happens during validation, so SaveData and its confirmation run only
            // after License.Register has accepted the key.
            if (!License.Register(code))
            {
                message = "Niepoprawny klucz aktywacyjny.";
                return false;
            }

            return true;
        }

        // Metoda wywoływana podczas zatwierdzenia formularza

        protected override void SaveData()
        {
            base.SaveData();
            Controller.Information("Twój program został aktywowany.");
        }
    }
}
