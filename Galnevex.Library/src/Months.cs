using System.Collections.ObjectModel;

namespace Galnevex.Library
{
    /// <summary>
    /// Choice list of the months of a year. The keys are the month numbers 1 to 12, as the
    /// MIESIAC columns and month parameters store them.
    /// </summary>
    public class Months : Collection<DataFieldListItem>
    {
        public Months()
        {
            for (int month = 1; month <= 12; month++)
                this.Add(new DataFieldListItem(month, Utils.ToMonthString(month)));
        }
    }
}
