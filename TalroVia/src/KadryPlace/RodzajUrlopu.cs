/*
 * Supplies the leave types as value and label items for a choice field, filled in the constructor
 * in ascending order from 0 to 8. The public constants are the values stored and compared
 * elsewhere; the leave request print switches on them to pick its wording.
 */
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
	public class RodzajUrlopu : Collection<DataFieldListItem>
	{
		public const int Wypoczynkowy = 0;
		public const int NaZadanie = 1;
		public const int Okolicznosciowy = 2;
		public const int Szkoleniowy = 3;
		public const int Macierzynski = 4;
		public const int Ojcowski = 5;
		public const int Rodzicielski = 6;
		public const int Wychowawczy = 7;
		public const int Bezplatny = 8;

		public RodzajUrlopu()
		{
			Add(new DataFieldListItem(Wypoczynkowy, "Wypoczynkowy"));
			Add(new DataFieldListItem(NaZadanie, "Na żądanie"));
			Add(new DataFieldListItem(Okolicznosciowy, "Okolicznościowy"));
			Add(new DataFieldListItem(Szkoleniowy, "Szkoleniowy"));
			Add(new DataFieldListItem(Macierzynski, "Macierzyński"));
			Add(new DataFieldListItem(Ojcowski, "Ojcowski"));
			Add(new DataFieldListItem(Rodzicielski, "Rodzicielski"));
			Add(new DataFieldListItem(Wychowawczy, "Wychowawczy"));
			Add(new DataFieldListItem(Bezplatny, "Bezpłatny"));
		}
	}
}
