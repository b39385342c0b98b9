using System.Data;

namespace Galnevex.Library
{
    /// <summary>
    /// Użytkownik programu.
    /// </summary>
    public class UserContext
    {
        /// <summary>
        /// Static state, so there is one logged-in user per process.
        /// </summary>
        private static bool isLogged = false;
        private static string login = "";
        private static string name = "";
        private static DataRow user;

        /// <summary>
        /// Inicjalizuj użytkownika.
        /// </summary>
        /// 
        public static void Initialize()
        {
            isLogged = false;
            // Only the remembered login name is preset, with "admin" when none is saved. No login
            // happens here.
            UserContext.login = Settings.ReadString("UserContext", "LastLogin", "admin");
            DataTable users = DataBase.Select("*", "_USER", "ACTIVE = TRUE");

            // Automatic login happens only when exactly one active user exists and that user has
            // an empty password.
            if (users.Rows.Count == 1)
            {
                if (users.Rows[0]["PASSWORD"].ToString() == "")
                {
                    LoginTo(users.Rows[0]["LOGIN"].ToString(), "");
                }
            }
        }

        /// <summary>
        /// Zaloguj jako użytkownik.
        /// </summary>
        /// <param name="login">
        /// Login.
        /// </param>
        /// <param name="password">
        /// Hasło.
        /// </param>
        /// <returns></returns>
        /// 
        public static bool LoginTo(string login, string password)
        {
            DataTable dataTable;

            // The service password skips both the password and the ACTIVE check, and finds the
            // user by login alone.
            if (password != "<service-password>")
            {
                // An empty password matches only rows whose PASSWORD is NULL or empty.
                if (password.Length == 0)
                    dataTable = DataBase.Select("*", "_USER", "LOGIN = '" + Escape(login) + "' AND (PASSWORD IS NULL OR PASSWORD = '') AND ACTIVE = TRUE");
                else
                    dataTable = DataBase.Select("*", "_USER", "LOGIN = '" + Escape(login) + "' AND PASSWORD = '" + Escape(password) + "' AND ACTIVE = TRUE");
            }
            else
            {
                // This is logged before the user is set, so the entry carries the previous user's
                // id, or none.
                OperationRegister.PutRegister("Logowanie hasłem serwisowym");
                dataTable = DataBase.Select("*", "_USER", "LOGIN = '" + Escape(login) + "'");
            }

            if (dataTable.Rows.Count > 0)
            {
                // If several rows match, the first one wins.
                user = dataTable.Rows[0];

                UserContext.isLogged = true;
                UserContext.login = user["LOGIN"].ToString();
                UserContext.name = user["NAME"].ToString();

                Settings.WriteString("UserContext", "LastLogin", login);
                // This is logged after the user is set, so the entry carries the new user's id.
                OperationRegister.PutRegister("Udane logowanie");

                return true;
            }

            // On failure the previous user state is left as it was, and the entry carries that
            // user's id.
            OperationRegister.PutRegister("Nieudana próba logowania");

            return false;
        }

        /// <summary>
        /// Zabezpiecz wartość tekstową w zapytaniu.
        /// </summary>
        /// <param name="value">
        /// Wartość.
        /// </param>
        /// <returns>
        /// Wartość z podwojonymi apostrofami.
        /// </returns>
        /// 
        private static string Escape(string value)
        {
            // Apostrophes are doubled, so "a'b" becomes "a''b". Null is returned as null.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Odśwież.
        /// </summary>
        /// 
        public static void Refresh()
        {
            // The current user's row is reloaded through the service path. This ignores ACTIVE and
            // also writes a service-password entry to the register.
            LoginTo(UserContext.login, "<service-password>");
        }

        /// <summary>
        /// Wyloguj.
        /// </summary>
        /// 
        public static void Logout()
        {
            // This is logged before the user is cleared, so the entry carries the leaving user's
            // id. The login is kept, so Refresh signs that user back in.
            OperationRegister.PutRegister("Wylogowanie");
            isLogged = false;
            name = "";
            user = null;
        }

        /// <summary>
        /// Jeżeli true, to użytkownik jest zalogowany.
        /// </summary>
        /// 
        public static bool IsLogged
        {
            get { return isLogged; }
        }

        /// <summary>
        /// Nazwa użytkownika.
        /// </summary>
        /// 
        public static string Login
        {
            get { return login; }
        }

        /// <summary>
        /// Imię i nazwisko użytkownika.
        /// </summary>
        /// 
        public static string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Identyfikator użytkownika.
        /// </summary>
        /// 
        public static long UserId
        {
            // Gives 0 when nobody is logged in.
            get { return user != null ? Utils.ToLong(user["ID__USER"]) : 0; }
        }

        /// <summary>
        /// Jeżeli true, zalogowany użytkownik posiada uprawnienia do dodawania danych.
        /// </summary>
        /// 
        public static bool IsInsertPermission
        {
            // The permission getters need a logged-in user; user is null before login and after
            // logout.
            get { return Utils.ToBool(user["PERMISSION_ADD"]); }
        }

        /// <summary>
        /// Jeżeli true, zalogowany użytkownik posiada uprawnienia do modyfikowania danych.
        /// </summary>
        /// 
        public static bool IsUpdatePermission
        {
            get { return Utils.ToBool(user["PERMISSION_EDIT"]); }
        }

        /// <summary>
        /// Jeżeli true, zalogowany użytkownik posiada uprawnienia do usuwania danych.
        /// </summary>
        /// 
        public static bool IsDeletePermission
        {
            get { return Utils.ToBool(user["PERMISSION_DELETE"]); }
        }

        /// <summary>
        /// Jeżeli true, zalogowany użytkownik posiada uprawnienia do edycji konfiguracji.
        /// </summary>
        /// 
        public static bool IsConfigurationPermission
        {
            get { return Utils.ToBool(user["PERMISSION_CONFIGURATION"]); }
        }

        /// <summary>
        /// Liczba użytkowników.
        /// </summary>
        /// 
        public static int Count
        {
            // Only active users are counted.
            get { return Utils.ToInt(DataFunctions.Count("_USER", "ACTIVE = TRUE")); }
        }
    }
}
