namespace TalroVia.KSeF
{
	/// <summary>
	/// Lista typów dokumentu KSeF
	/// </summary>
	public class DokumentKSeFTyp : System.Collections.ObjectModel.Collection<Galnevex.Library.DataFieldListItem>
	{
		/// <summary>
		/// Sprzedaż
		/// </summary>
		public static int Sprzedaz = 1;

		/// <summary>
		/// Zakup
		/// </summary>
		public static int Zakup = 2;

		/// <summary>
		/// Powiązane
		/// </summary>
		public static int Powiazane = 3;

		/// <summary>
		/// Konstruktor
		/// </summary>
		public DokumentKSeFTyp()
		{
			// These items pair each static type value with its display text. The order of the Add
			// calls is the order of the list.
			Add(new Galnevex.Library.DataFieldListItem(Sprzedaz, "Sprzedaż"));
			Add(new Galnevex.Library.DataFieldListItem(Zakup, "Zakup"));
			Add(new Galnevex.Library.DataFieldListItem(Powiazane, "Powiązane"));
		}
	}
}
