using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Port szeregowy drukarki fiskalnej (DrukarkaFiskalna.Port)
    /// </summary>
    public class DrukarkaFiskalnaPort : Collection<DataFieldListItem>
    {
        /// <summary>
        /// The key is the port name itself, COM1 to COM8, ready to be opened by the driver.
        /// </summary>
        public DrukarkaFiskalnaPort()
        {
            for (int i = 1; i <= 8; i++)
                Add(new DataFieldListItem("COM" + i));
        }
    }
}
