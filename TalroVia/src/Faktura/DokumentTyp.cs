/*
 * Supplies fixed id-and-label lists as choices for document-related fields: document types, VAT
 * statement kinds and correction effect dates. Each class fills itself in its constructor. The
 * public constants are the item ids, so a constant and its list entry must change together.
 * DokumentTypOdRodzaj builds its list differently, by asking Dokument which group each numeric
 * kind belongs to.
 */
namespace TalroVia.Faktura
{
	using Galnevex.Library;
	using System.Collections.ObjectModel;

	/// <summary>
	/// Kolekcja typów dokumentu.
	/// </summary>
	public class DokumentTyp : Collection<DataFieldListItem>
	{
		/// <summary>
		/// These values serve as the item ids of the entries below and must stay unique.
		/// </summary>
		public const int Sprzedaz = 1;
		public const int Zakup = 2;
		public const int Magazyn = 3;
		public const int ZamowienieSprzedaz = 4;
		public const int ZamowienieZakup = 5;

		public DokumentTyp()
		{
			Add(new DataFieldListItem(DokumentTyp.Sprzedaz, "Sprzedaż"));
			Add(new DataFieldListItem(DokumentTyp.Zakup, "Zakup"));
			Add(new DataFieldListItem(DokumentTyp.Magazyn, "Magazyn"));
			Add(new DataFieldListItem(DokumentTyp.ZamowienieSprzedaz, "Zamówienie od odbiorcy"));
			Add(new DataFieldListItem(DokumentTyp.ZamowienieZakup, "Zamówienie do dostawcy"));
		}
	}

	public class DokumentTypOdRodzaj : Collection<DataFieldListItem>
	{
		public DokumentTypOdRodzaj()
		{
			// Kinds 0 to 319 are scanned and each gets its group label. The first matching test
			// wins, so the order of the checks decides the label for a kind that matches several
			// groups. Kinds that match none are left out, and many ids can share one label.
			for (int i = 0; i < 320; i++)
			{
				if (Dokument.Sprzedaz(i))
					Add(new DataFieldListItem(i, "Sprzedaż"));
				else if (Dokument.Zakup(i))
					Add(new DataFieldListItem(i, "Zakup"));
				else if (Dokument.Magazyn(i))
					Add(new DataFieldListItem(i, "Magazyn"));
				else if (Dokument.ZamowienieDoDostawcy(i))
					Add(new DataFieldListItem(i, "Zamówienie do dostawcy"));
				else if (Dokument.ZamowienieOdOdbiorcy(i))
					Add(new DataFieldListItem(i, "Zamówienie od odbiorcy"));
			}
		}
	}

	/// <summary>
	/// Kolekcja rodzajów zestawień VAT.
	/// </summary>
	public class RodzajZestawieniaVAT : Collection<DataFieldListItem>
	{
		public const int Ogolne = 1;
		public const int PrzedKorekta = 2;
		public const int PoKorekcie = 3;
		public const int PrzedZaliczka = 4;
		public const int Nieuwzgledniane = 5;

		public RodzajZestawieniaVAT()
		{
			Add(new DataFieldListItem(RodzajZestawieniaVAT.Ogolne, "Zestawienie VAT"));
			Add(new DataFieldListItem(RodzajZestawieniaVAT.PrzedKorekta, "Przed korektą"));
			Add(new DataFieldListItem(RodzajZestawieniaVAT.PoKorekcie, "Po korekcie"));
			Add(new DataFieldListItem(RodzajZestawieniaVAT.PrzedZaliczka, "Całościowe"));
			Add(new DataFieldListItem(RodzajZestawieniaVAT.Nieuwzgledniane, "Nieuwzględniane"));
		}
	}

	/// <summary>
	/// Kolekcja typów skutków korekt.
	/// </summary>
	public class TypSkutkuKorekty : Collection<DataFieldListItem>
	{
		public const int DataPierwotna = 1;
		public const int DataKorekty = 2;
		public const int DataInna = 3;

		public TypSkutkuKorekty()
		{
			Add(new DataFieldListItem(TypSkutkuKorekty.DataPierwotna, "Skutkująca w dacie faktury pierwotnej"));
			Add(new DataFieldListItem(TypSkutkuKorekty.DataKorekty, "Skutkująca w dacie faktury korygującej"));
			Add(new DataFieldListItem(TypSkutkuKorekty.DataInna, "Skutkująca w dacie innej"));
		}
	}
}
