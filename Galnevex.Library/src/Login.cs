/*
 * Defines a login form with a required login field and an optional password field; validation
 * passes only when UserContext.LoginTo accepts the pair, otherwise it returns an error message.
 */
namespace Galnevex.Library
{
    public class Login : Editor
    {
        public Login()
        {
            Title = "Logowanie";
            ImageFileName = "login.png";
        }

        public override void Create()
        {
            AddSection("Dane logowania");
            AddDataField("Login", "Login", EditorFieldType.Text, true, 0, "", null);
            AddDataField("Hasło", "Password", EditorFieldType.Password, false, 0, "", null);
            ButtonText = "&Zaloguj";
        }

        public override bool AbsoluteValidation(out string message)
        {
            message = "";
            // The credentials are checked when the form is validated, so a failed login keeps the
            // form open with the message.
            if (!UserContext.LoginTo(this["Login"].AsString, this["Password"].AsString))
            {
                message = "Nieprawidłowy login lub hasło.";
                return false;
            }
            return true;
        }
    }
}
