using System.Collections.ObjectModel;

namespace Galnevex.Library
{
    /// <summary>
    /// Choice list of the quarters of a year. The keys are the quarter numbers 1 to 4, as the
    /// KWARTAL columns and quarter parameters store them.
    /// </summary>
    public class Quarters : Collection<DataFieldListItem>
    {
        public Quarters()
        {
            for (int quarter = 1; quarter <= 4; quarter++)
                this.Add(new DataFieldListItem(quarter, Utils.ToQuarterString(quarter)));
        }
    }
}
