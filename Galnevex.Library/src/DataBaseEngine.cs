namespace Galnevex.Library
{	
    public enum DataBaseEngine
    {
        Access = 0,
        SQLite = 1,
        MySQL = 2,

        // Other names the TalroVia modules give the engine their SQL is written for: LAST_DAY,
        // CASE and UNION for MySQL, TOP and the descending ROZNICOWA order (True is -1) for Access.
        MySql = MySQL,
        MSSQLServer = MySQL,
        MsSQL = MySQL,
        MSSQL2008 = MySQL,
        FirebirdSql = MySQL,
        PostgreSql = MySQL,
        SQlite = SQLite,
        SQLite3 = SQLite,
        Jet = Access,
        MSAccess = Access,
        Desktop = Access,
        MSSQL = Access,
        MicrosoftSqlServer = Access
    }
}
