using Galnevex.Library;
using System.Collections.ObjectModel;

namespace TalroVia.Rachunek
{
    /// <summary>
    /// Rachunki bankowe firmy (DaneFirmy.Konto1 do Konto4) do wyboru na dokumencie
    /// </summary>
    public class NumeryKont : Collection<DataFieldListItem>
    {
        /// <summary>
        /// The key is the account number exactly as set, because the document editors compare
        /// the stored KONTO with these settings to fill in bank and SWIFT. Empty slots are left out.
        /// </summary>
        public NumeryKont()
        {
            for (int i = 1; i <= 4; i++)
            {
                string konto = Settings.ReadString("DaneFirmy", "Konto" + i, "");
                if (konto != "")
                    Add(new DataFieldListItem(konto));
            }
        }
    }
}
