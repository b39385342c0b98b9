using System;

namespace Galnevex.Library
{
    /// <summary>
    /// Służy do rejestrowania operacji wykonywanych przez użytkownika.
    /// </summary>
    public class OperationRegister
    {
        /// <summary>
        /// Dodaj rekord do rejestru operacji.
        /// </summary>
        /// <param name="operation">
        /// Nazwa wykonywanej operacji.
        /// </param>
        /// <param name="window">
        /// Nazwa okna, z którego użytkownik wykonał operację.
        /// </param>        
        /// <param name="tableName">
        /// Nazwa edytowanej tabeli.
        /// </param>
        /// <param name="identity">
        /// Identyfikator edytowanego wiersza (jeżeli ==0, nie jest zapisany).
        /// </param>
        /// <param name="details">
        /// Dodatkowe informacje.
        /// </param>
        /// 
        public static void PutRegister(string operation, string window = "", string tableName = "", long identity = 0, string details = "")
        {
            // Nothing is written when the database is inactive or the OperationsRegister setting
            // is off.
            if (DataBase.Active && Settings.ReadBool("Program", "OperationsRegister"))
            {
                DataBase.Insert("_REGISTER", (register) => 
                {
                    // Before anyone logs in, UserId is 0, so ID__USER is left unset instead of
                    // holding 0.
                    if (UserContext.UserId != 0)
                    {
                        register["ID__USER"] = UserContext.UserId;
                    }

                    register["DT"] = DateTime.Now;
                    // The window name is cut to 32 characters. The other text fields are stored as
                    // given.
                    register["WINDOW"] = Utils.Substring(window, 32);
                    register["OPERATION"] = operation;
                    register["TABLE_NAME"] = tableName;

                    // An identity of 0 means "no row", so the IDENTITY column is left unset.
                    if (identity != 0)
                    {
                        register["IDENTITY"] = identity;
                    }

                    register["DETAILS"] = details;
                });
            }
        }
    }
}
