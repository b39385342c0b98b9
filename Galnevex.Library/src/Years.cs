using System;
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
    /// <summary>
    /// Choice list of years, each keyed by the year itself. It runs from the earliest year found
    /// in the date column of the table to the current year, or to a later year found there; an
    /// empty table gives the current year alone.
    /// </summary>
    public class Years : Collection<DataFieldListItem>
    {
        public Years(string column, string table)
        {
            int first = Utils.ToInt(DataBase.SimpleSelect("MIN(YEAR(" + column + "))", table, "", "", ""));
            int last = Utils.ToInt(DataBase.SimpleSelect("MAX(YEAR(" + column + "))", table, "", "", ""));
            if (first == 0 || first > DateTime.Now.Year)
                first = DateTime.Now.Year;
            if (last < DateTime.Now.Year)
                last = DateTime.Now.Year;

            for (int year = first; year <= last; year++)
                this.Add(new DataFieldListItem(year));
        }
    }
}
