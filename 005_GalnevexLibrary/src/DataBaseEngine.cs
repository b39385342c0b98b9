namespace Galnevex.Library
{	
    public enum DataBaseEngine
    {
        Access = 0,
        SQLite = 1,
        MySQL = 2
    }
}
