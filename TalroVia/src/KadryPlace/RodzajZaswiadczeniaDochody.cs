/*
 * Builds the list of income certificate periods with values 1 to 5. The constructor flag decides
 * whether the single chosen month option, value 1, leads the list or is left out.
 */
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
	public class RodzajZaswiadczeniaDochody : Collection<DataFieldListItem>
	{
		public const int ZaWybrany = 1;
		public const int Miesieczne = 2;
		public const int Kwartalne = 3;
		public const int Polroczne = 4;
		public const int Roczne = 5;

		public RodzajZaswiadczeniaDochody(bool zaWybrany)
		{
			if (zaWybrany)
			{
				Add(new DataFieldListItem(ZaWybrany, "Za wybrany miesiąc"));
			}
			
			Add(new DataFieldListItem(Miesieczne, "Miesięczne"));
			Add(new DataFieldListItem(Kwartalne, "Kwartalne"));
			Add(new DataFieldListItem(Polroczne, "Półroczne"));
			Add(new DataFieldListItem(Roczne, "Roczne"));
		}
	}
}
