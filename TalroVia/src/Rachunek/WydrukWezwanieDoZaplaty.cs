/*
 * Prints a payment demand letter for a NAGLOWEK document using the WydrukPismo template machinery.
 * The constructor loads the row and calls Abort for documents that are paid or not yet overdue.
 * CreateParameters defines the demand kind, the day count and the signer. Create then writes the
 * tagged text, sets the title and fills the amount tags itself.
 */
namespace TalroVia.Rachunek
{
	using System;
	using System.Data;
	using System.Collections.ObjectModel;
	using Galnevex.Library;

	/// <summary>
	/// Choice list for the Rodzaj parameter; the item ids match the constants Zwykle and
	/// Przedsadowne.
	/// </summary>
	public class WydrukWezwanieDoZaplatyRodzaj : Collection<DataFieldListItem>
	{
		public const int Zwykle = 1;
		public const int Przedsadowne = 2;

		public WydrukWezwanieDoZaplatyRodzaj()
		{
			Add(new DataFieldListItem(1, "Zwykłe"));
			Add(new DataFieldListItem(2, "Przedsądowne"));
		}
	}

	public class WydrukWezwanieDoZaplaty : WydrukPismo
	{
		public WydrukWezwanieDoZaplaty(PrintManager printManager, Collection<DataRow> dataRows)
			: base(printManager, dataRows)
		{
			TableName = "NAGLOWEK";

			// A document due today passes, because only a due date later than today's date is
			// refused.
			if (Utils.ToBool(Data["ZAPLACONO"]))
				Abort("Wezwanie do zapłaty można wydrukować tylko dla"
					+ " dokumentów z odroczonym terminem płatności.");
			else if (Utils.ToDate(Data["DATA_TERMIN"]) > DateTime.Now.Date)
				Abort("Wezwanie do zapłaty można wydrukować tylko dla "
					+ "dokumentów dla których upłynął termin płatności.");

			Recipient = Data["ADRESAT_EMAIL"].ToString();
			Message = DefaultMails.GetContent(400, Data);
			Message = Message.Replace("%DOKUMENT_NAZWA%", Settings.ReadString("Wydruk", "Nazwa", ""));

			FileNamePattern = "%RODZAJ_WEZWANIA% dla %NAZWA_DLUZNIKA%";
		}

		/// <summary>
		/// Ustawia nazwę pliku docelowego
		/// </summary>
		protected override void Replace(out string fileName)
		{
			// Title and OdbiorcaNazwa are set in Create, so this file name depends on Create
			// having run first.
			fileName = PrintManager.FileNamePattern.Replace("%RODZAJ_WEZWANIA%", Title);
			fileName = fileName.Replace("%NAZWA_DLUZNIKA%", OdbiorcaNazwa);
		}

		/// <summary>
		/// Tworzy parametry dla wydruku
		/// </summary>
		protected override void CreateParameters()
		{
			// Parameter values are saved. The defaults are the ordinary demand kind and 7 days.
			SaveParameters = true;

			AddParameter("Rodzaj wezwania", "WezwanieDoZaplaty", "Rodzaj", new WydrukWezwanieDoZaplatyRodzaj(), WydrukWezwanieDoZaplatyRodzaj.Zwykle, true);
			AddParameter("Ilość dni terminu", "WezwanieDoZaplaty", "IloscDni", EditorFieldType.NumericInteger, 7, true);
			AddParameter("Osoba wystawiająca", "WezwanieDoZaplaty", "PodpisWierzyciela", EditorFieldType.String, "", false);
		}

		public override void ParameterChanged(EditorField editorField)
		{
			base.ParameterChanged(editorField);
		}

		protected override void Create()
		{
			// Same value as WydrukWezwanieDoZaplatyRodzaj.Przedsadowne.
			const int Przedsadowne = 2;

			OdbiorcaNazwa = Data["PLATNIK_NAZWA"].ToString();
			OdbiorcaAdres = Data["PLATNIK_ADRES"].ToString();
			OdbiorcaKodPocztowy = Data["PLATNIK_KOD"].ToString();
			OdbiorcaMiejscowosc = Data["PLATNIK_MIEJSCOWOSC"].ToString();
			OdbiorcaNIP = Data["PLATNIK_NIP"].ToString();

			// Tags other than @WARTOSC and @SLOWNIE are left in the text for InsertValues in
			// CreatePrint to fill.
			Write("W związku z brakiem wpłaty za dokument @Wydruk.Nazwa nr "
				+ "@NUMER z dnia @DATA_WYSTAWIENIA na kwotę @WARTOSC @WALUTA_SYMBOL "
				+ "(słownie: @SLOWNIE) wzywamy do zapłaty powyższej kwoty w "
				+ "nieprzekraczalnym terminie @WezwanieDoZaplaty.IloscDni dni "
				+ "od daty otrzymania niniejszego wezwania. Wpłaty "
				+ "należy dokonać na rachunek bankowy @KONTO.");

			if (GetParameter("WezwanieDoZaplaty", "Rodzaj").AsInt == Przedsadowne)
			{
				Write(" Nieuregulowanie należności wskazanej w niniejszym wezwaniu terminie "
					+ "spowoduje przekazanie sprawy na drogę postępowania sądowego.");

				Title = "Przedsądowne wezwanie do zapłaty";
			}
			else
			{
				Title = "Wezwanie do zapłaty";
			}

			// These tags are filled here, before InsertValues runs, so these values take the place
			// of the WARTOSC column's own tag. Foreign-currency documents use WARTOSC_WALUTA
			// instead.
			if (Dokument.Walutowy(Data["ID_DOKUMENT"]))
			{
				InsertValue("@WARTOSC", Utils.ToCurrencyString(Data["WARTOSC_WALUTA"], 2));
				InsertValue("@SLOWNIE", Utils.ToAmountInWords(Utils.ToDecimal(Data["WARTOSC_WALUTA"]), Data["WALUTA_IDENTYFIKATOR"].ToString(), true));
			}
			else
			{
				InsertValue("@WARTOSC", Utils.ToCurrencyString(Data["WARTOSC"], 2));
				InsertValue("@SLOWNIE", Utils.ToAmountInWords(Utils.ToDecimal(Data["WARTOSC"]), Data["WALUTA_IDENTYFIKATOR"].ToString(), true));
			}

			OpisWystawcy = "Podpis wierzyciela";
			OsobaWystawiajaca = GetParameter("WezwanieDoZaplaty", "PodpisWierzyciela").AsString;
		}
	}
}
