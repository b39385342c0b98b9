/*
 * Defines six numbered document kinds as selectable items and sorts any document id into standard,
 * currency, pro forma and correction groups. The group tests first turn the id, given as an
 * object, into a number with Utils.ToLong. The constructor fills the collection in a fixed order
 * and, when wybor is true, leaves out both correction kinds. Static helpers return comma-separated
 * id lists for each group and map an id to its correction or to the document a pro forma turns
 * into.
 */
using Galnevex.Library;
namespace TalroVia.Rachunek
{
    public class Dokument : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        /// <summary>
        /// Ids 1 to 6 are the stored values, and every group test and id list below compares
        /// against these constants, so changing one value changes all of them.
        /// </summary>
        public const int Rachunek = 1;
        public const int RachunekKorekta = 2;
        public const int RachunekWalutowy = 3;
        public const int RachunekWalutowyKorekta = 4;
        public const int RachunekProforma = 5;
        public const int RachunekProformaWalutowa = 6;
        /// <summary>
        /// With wybor true the collection holds four items with ids 1, 3, 5 and 6; with false it
        /// holds all six, in id order.
        /// </summary>
        public Dokument(bool wybor)
        {
            Add(new DataFieldListItem(Rachunek, "Rachunek"));
            if (!wybor)
            {
                Add(new DataFieldListItem(RachunekKorekta, "Rachunek korekta"));
            }
            Add(new DataFieldListItem(RachunekWalutowy, "Rachunek w walucie"));
            if (!wybor)
            {
                Add(new DataFieldListItem(RachunekWalutowyKorekta, "Rachunek korekta w walucie"));
            }
            Add(new DataFieldListItem(RachunekProforma, "Rachunek proforma"));
            Add(new DataFieldListItem(RachunekProformaWalutowa, "Rachunek proforma w walucie"));
        }
        /// <summary>
        /// Accepts ids 1 and 3 only, the same set that PodlegaFiskalizacji accepts.
        /// </summary>
        public static bool Standardowy(object idDokument)
        {
            long value = Utils.ToLong(idDokument);
            return value == Rachunek || value == RachunekWalutowy;
        }
        public static bool Walutowy(object idDokument)
        {
            long value = Utils.ToLong(idDokument);
            return value == RachunekWalutowy || value == RachunekWalutowyKorekta ||
                   value == RachunekProformaWalutowa;
        }
        public static bool Proforma(object idDokument)
        {
            long value = Utils.ToLong(idDokument);
            return value == RachunekProforma || value == RachunekProformaWalutowa;
        }
        public static bool Korekta(object idDokument)
        {
            long value = Utils.ToLong(idDokument);
            return value == RachunekKorekta || value == RachunekWalutowyKorekta;
        }
        public static bool PodlegaFiskalizacji(object idDokument)
        {
            long value = Utils.ToLong(idDokument);
            return value == Rachunek || value == RachunekWalutowy;
        }
        /// <summary>
        /// True for ids 1 to 4, meaning the standard pair plus the correction pair; pro formas 5
        /// and 6 give false.
        /// </summary>
        public static bool PodlegaKsiegowaniu(object idDokument)
        {
            return Standardowy(idDokument) || Korekta(idDokument);
        }
        /// <summary>
        /// Concatenates the constants into text, giving "1, 3"; Korekty gives "2, 4" and Proformy
        /// gives "5, 6".
        /// </summary>
        public static string Standardowe()
        {
            return Rachunek + ", " + RachunekWalutowy;
        }
        public static string Proformy()
        {
            return RachunekProforma + ", " + RachunekProformaWalutowa;
        }
        public static string Korekty()
        {
            return RachunekKorekta + ", " + RachunekWalutowyKorekta;
        }
        /// <summary>
        /// Only a boxed int matches here: 1 maps to 2 and 3 maps to 4. Any other int, and also a
        /// boxed long, a string or null, returns 0, because this method does not go through
        /// Utils.ToLong as the group tests do.
        /// </summary>
        public static int ZwrocKorekte(object idDokument)
        {
            if (idDokument is int)
            {
        	    switch ((int)idDokument)
        	    {
        		    case TalroVia.Rachunek.Dokument.Rachunek:
        			    return TalroVia.Rachunek.Dokument.RachunekKorekta;
        		    case TalroVia.Rachunek.Dokument.RachunekWalutowy:
        			    return TalroVia.Rachunek.Dokument.RachunekWalutowyKorekta;
                }
            }
    	    return 0;
        }
        /// <summary>
        /// Follows the same int-only rule: 5 gives 1, 6 gives 3, and anything else gives 0.
        /// </summary>
        public static int ZwrocDoRealizacji(object idDokument)
        {
         	if (idDokument is int)
            {
                switch ((int)idDokument)
                {
                    case TalroVia.Rachunek.Dokument.RachunekProforma:
                        return TalroVia.Rachunek.Dokument.Rachunek;
                    case TalroVia.Rachunek.Dokument.RachunekProformaWalutowa:
                        return TalroVia.Rachunek.Dokument.RachunekWalutowy;
               }
            }
            return 0;
        }
        /// <summary>
        /// Returns the id list of the group the id belongs to, checked in the order standard,
        /// correction, pro forma. For example, 4 yields "2, 4", while an id outside 1 to 6 yields
        /// an empty string.
        /// </summary>
        public static string InneDokumenty(object idDokument)
        {
    	    if (Standardowy(idDokument))
    	    {
    		    return TalroVia.Rachunek.Dokument.Standardowe();
    	    }
    	    if (Korekta(idDokument))
    	    {
    		    return TalroVia.Rachunek.Dokument.Korekty();
    	    }
            if (Proforma(idDokument))
            {
                return TalroVia.Rachunek.Dokument.Proformy();
            }
    	    return "";
        }
    }
}
