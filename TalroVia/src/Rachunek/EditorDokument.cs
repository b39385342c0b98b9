/*
 * Edits one sales document header in the NAGLOWEK table together with its items in POZYCJA. Create
 * builds the form from settings and from the document kind held in ID_DOKUMENT. A new document is
 * filled by SetDefault, while SetDefaultLink derives a correction or a realized document from the
 * linked header IdLink. ValueChanged reacts to each edited field: it moves dates, renumbers, fills
 * party data from contractors, earlier headers or REST lookups, and updates exchange rates and
 * item amounts. AbsoluteValidation and ConditionalValidation gate saving, and SaveData sums the
 * items into the header before storing it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using Galnevex.Library;
using TypSkutkuKorekty = TalroVia.Faktura.TypSkutkuKorekty;
using Waluta = TalroVia.Faktura.Waluta;

namespace TalroVia.Rachunek
{
	/// <summary>
	/// Several methods share the state in the fields below. Create sets up the grid and the catalog
	/// rate, which ValueChanged, BarcodeRead and the two conversion methods then use.
	/// </summary>
	public class EditorDokument : Editor
	{
		/// <summary>
		/// Item grid, created in Create and null until then. ValueChanged checks it for null before
		/// use, while AbsoluteValidation and BarcodeRead use it directly.
		/// </summary>
		private BrowserPozycje browserPozycje;
		/// <summary>
		/// Mid rate of the catalog currency taken from NBP table A in Create, or 1 when the catalog
		/// currency setting is 0 or no rate comes back. PrzeliczKwote, PrzeliczKwoteWaluta and the
		/// WALUTA_KURS branch of ValueChanged read it.
		/// </summary>
		private decimal kursKartoteka;
		/// <summary>
		/// Catalog currency code from Ogolne/Waluta, where 0 means catalog prices are already in
		/// złoty. Waluta.IdentyfikatorWaluty turns it into the identifier that is compared with
		/// WALUTA_IDENTYFIKATOR.
		/// </summary>
		private int walutaKartotek;
		/// <summary>
		/// Document kind of the source header, captured in SetDefaultLink before ID_DOKUMENT is
		/// replaced. SaveData checks it to decide whether the source gets REALIZOWANY set.
		/// </summary>
		private int idRealizowanyRodzaj;

		public EditorDokument()
		{
			TableName = "NAGLOWEK";
			DescriptionColumnName = "NUMER";
			ImageFileName = "dokumenty.png";
			SetSaveFields("MIEJSCE_WYSTAWIENIA, PLATNOSC_IDENTYFIKATOR, ZAPLACONO, OSOBA_WYSTAWIAJACA, KONTO, BANK, SWIFT, DNI_TERMIN");
			// The setting is read once per editor instance, so a later change of the catalog
			// currency affects only editors created afterwards.
			walutaKartotek = Settings.ReadInt("Ogolne", "Waluta", 0);
		}

		/// <summary>
		/// The kind choice is offered only when the editor has no link (IdLink 0). Linked editors
		/// take their kind from the source header in SetDefaultLink instead.
		/// </summary>
		public override void CreateChoice()
		{
			if (IdLink == 0)
			{
				SetChoice("Dodaj", "ID_DOKUMENT", "dokumenty.png", null, "");
				AddChoiceSection("Rodzaje dokumentów", new Dokument(true));
			}
		}

		/// <summary>
		/// Fields are added in display order, and several depend on Dokument checks of ID_DOKUMENT.
		/// ID_DOKUMENT must therefore already hold the chosen kind when this runs.
		/// </summary>
		public override void Create()
		{
			AddSection("Dokument");
			AddDataField("Numer", "NUMER", EditorFieldType.String, true, 0, "", null);
			// The extra number field appears only when a label is configured. Its caption is
			// "Dotyczy " plus that label in lower case.
			if (Settings.ReadString("Dokumenty", "NumerDodatkowy", "") != "")
			{
				AddDataField("Dotyczy " + Settings.ReadString("Dokumenty", "NumerDodatkowy", "").ToLower(), "NUMER_DODATKOWY", EditorFieldType.String, false, 0, "", null);
			}
			AddDataField("Data wystawienia", "DATA_WYSTAWIENIA", EditorFieldType.DateTime, false, 0, "", null);
			// Both branches add the sale date. Correction kinds also get a reason picked through
			// BrowserPowodKorekty and a correction effect type.
			if (!Dokument.Korekta(this["ID_DOKUMENT"].AsInt))
			{
				AddDataField("Data sprzedaży", "DATA_SPRZEDAZY", EditorFieldType.DateTime, false, 0, "", null);
			}
			else
			{
				AddDataField("Data sprzedaży", "DATA_SPRZEDAZY", EditorFieldType.DateTime, false, 0, "", null);
				AddDataField("Powód korekty", "POWOD_KOREKTY", "UWAGI", "UWAGI", "POWOD_KOREKTY", "", "", true, typeof(BrowserPowodKorekty), "UWAGI", true);
				AddDataField("Typ skutku korekty", "TYP_KOREKTY", new TypSkutkuKorekty(), true);
			}
			AddDataField("Miejsce wystawienia", "MIEJSCE_WYSTAWIENIA", EditorFieldType.String, true, 0, "", null);
			AddDataField("Osoba wystawiająca", "OSOBA_WYSTAWIAJACA", EditorFieldType.String, false, 0, "", null);
			AddSection("Ustawienia");
			AddDataField("Jednostka samorządu terytorialnego", "JST", EditorFieldType.Bool, false, 0, "", null);
			// The section title comes from the print settings, so it is empty when none is
			// configured.
			AddSection(Settings.ReadString("Wydruk", "NazwaOdbiorcy", ""));
			AddDataField("Kontrahent", "ID_KONTRAHENT", EditorFieldType.LongId, false, 0, "", null);
			if (Utils.IsCocoa)
			{
				// The button writes the picked contractor ID into ID_KONTRAHENT and redraws the
				// form. The other payer fields are filled by the ID_KONTRAHENT branch of
				// ValueChanged.
				AddButton("Wybierz kontrahenta z listy", "kontrahenci.png", delegate
				{
					BrowserKontrahenci browserKontrahenci = new BrowserKontrahenci();
					if (Controller.BrowserOpen(browserKontrahenci, true))
					{
						this["ID_KONTRAHENT"].Value = browserKontrahenci.Row["ID_KONTRAHENT"];
						Refresh();
					}
				});
			}
			// Payer name, address, postcode and town become required only when
			// Ogolne/KontrahentWymagany is set. NIP and PESEL stay optional either way.
			bool kontrahentWymagany = Settings.ReadBool("Ogolne", "KontrahentWymagany", false);
			AddDataField("NIP", "PLATNIK_NIP", EditorFieldType.NIP, false, 0, "", null);
			AddDataField("PESEL", "PLATNIK_PESEL", EditorFieldType.PESEL, false, 0, "", null);
			AddDataField("Pełna nazwa", "PLATNIK_NAZWA", EditorFieldType.String, kontrahentWymagany, 0, "", null);
			AddDataField("Ulica, nr budynku, nr lokalu", "PLATNIK_ADRES", EditorFieldType.String, kontrahentWymagany, 0, "", null);
			AddDataField("Kod pocztowy", "PLATNIK_KOD", EditorFieldType.PostCode, kontrahentWymagany, 0, "", null);
			AddDataField("Miejscowość", "PLATNIK_MIEJSCOWOSC", EditorFieldType.Miejscowosc, kontrahentWymagany, 0, "", null);
			// The payer country is shown for currency documents or when KrajNaKrajowych is on. The
			// addressee country further down depends on the currency kind alone.
			if (Dokument.Walutowy(this["ID_DOKUMENT"].AsInt) || Settings.ReadBool("Ogolne", "KrajNaKrajowych", false))
			{
				AddDataField("Kraj", "PLATNIK_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA");
			}
			AddSection(Settings.ReadString("Wydruk", "NazwaPodmiot3", ""));
			AddDataField("Podmiot3", "ID_PODMIOT3", EditorFieldType.LongId, false, 0, "", null);
			if (Utils.IsCocoa)
			{
				AddButton("Wybierz odbiorcę z listy", "kontrahenci.png", delegate
				{
					BrowserKontrahenci browserKontrahenci = new BrowserKontrahenci();
					if (Controller.BrowserOpen(browserKontrahenci, true))
					{
						this["ID_PODMIOT3"].Value = browserKontrahenci.Row["ID_KONTRAHENT"];
						Refresh();
					}
				});
			}
			AddDataField("NIP", "PODMIOT3_NIP", EditorFieldType.String, false, 0, "", null);
			AddDataField("Pełna nazwa", "PODMIOT3_NAZWA", EditorFieldType.String, false, 0, "", null);
			AddDataField("Ulica, nr budynku, nr lokalu", "PODMIOT3_ADRES", EditorFieldType.String, false, 0, "", null);
			AddDataField("Kod pocztowy", "PODMIOT3_KOD", EditorFieldType.PostCode, false, 0, "", null);
			AddDataField("Miejscowość", "PODMIOT3_MIEJSCOWOSC", EditorFieldType.Miejscowosc, false, 0, "", null);
			if (Dokument.Walutowy(this["ID_DOKUMENT"].AsLong) || Settings.ReadBool("Ogolne", "KrajNaKrajowych", false))
			{
				AddDataField("Kraj", "PODMIOT3_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA");
			}
			// The role is an enumerated field, and AbsoluteValidation requires a nonzero value
			// whenever a third-party name is filled.
			AddDataField("Rola", "PODMIOT3_ROLA", new Podmiot3Rola());
			AddSection(Settings.ReadString("Wydruk", "NazwaKoresp", ""));
			AddDataField("Adresat", "ID_ADRESAT", EditorFieldType.LongId, false, 0, "", null);
			AddDataField("Pełna nazwa", "ADRESAT_NAZWA", EditorFieldType.String, false, 0, "", null);
			AddDataField("Ulica, nr budynku, nr lokalu", "ADRESAT_ADRES", EditorFieldType.String, false, 0, "", null);
			AddDataField("Kod pocztowy", "ADRESAT_KOD", EditorFieldType.PostCode, false, 0, "", null);
			AddDataField("Miejscowość", "ADRESAT_MIEJSCOWOSC", EditorFieldType.Miejscowosc, false, 0, "", null);
			if (Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
			{
				AddDataField("Kraj", "ADRESAT_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA");
			}
			AddDataField("E-mail", "ADRESAT_EMAIL", EditorFieldType.EMail, false, 0, "", null);
			AddDataField("Osoba odbierająca", "OSOBA_ODBIERAJACA", EditorFieldType.String, false, 0, "", null);
			// The grid gets this editor, and the same instance is used for the item count check,
			// barcode inserts and currency relabelling.
			browserPozycje = new BrowserPozycje(this);
			AddSection("Pozycje", browserPozycje, false);
			AddSection("Płatność");
			AddDataField("Forma płatności", "PLATNOSC_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "PLATNOSC", "", "IDENTYFIKATOR", true, typeof(BrowserFormyPlatnosci), "IDENTYFIKATOR");
			// Pro-forma kinds have no paid flag in the form, and SaveData also forces ZAPLACONO to
			// false for them.
			if (!Dokument.Proforma(this["ID_DOKUMENT"].AsInt))
			{
				AddDataField("Zapłacono", "ZAPLACONO", EditorFieldType.Bool, false, 0, "", null);
			}
			AddDataField("Termin płatności", "DATA_TERMIN", EditorFieldType.DateTime, false, 0, "", null);
			AddDataField("Liczba dni terminu", "DNI_TERMIN", EditorFieldType.Int, false, 0, "", null);
			AddDataField("Konto", "KONTO", new NumeryKont(), false, null, true);
			if (Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
			{
				AddSection("Waluta");
				// On currency documents the currency picker is filtered to exclude PLN. The date,
				// table number and rate are required and are normally filled by the ValueChanged
				// currency branch.
				AddDataField("Waluta", "WALUTA_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "WALUTA", "IDENTYFIKATOR <> 'PLN'", "", true, typeof(BrowserWaluty), "IDENTYFIKATOR");
				AddDataField("Data kursu", "WALUTA_DATA", EditorFieldType.DateTime, true, 0, "", null);
				AddDataField("Numer tabeli kursowej", "WALUTA_TABELA", EditorFieldType.String, true, 0, "", null);
				AddDataField("Kurs [zł]", "WALUTA_KURS", EditorFieldType.Currency, true, 0, "", null);
			}
			AddSection("Uwagi");
			AddDataField("Treść", "UWAGI", EditorFieldType.Memo, false, 0, "", null);
			AddSection("Notatki");
			AddDataField("Treść", "NOTATKI", EditorFieldType.Memo, false, 0, "", null);
			// With AutoKontrahenci on and no contractor linked yet, ID_KONTRAHENT gets the
			// contractor browser as its dictionary and becomes the editor's auto action field.
			if (this["ID_KONTRAHENT"].AsLong == 0 && Settings.ReadBool("Ogolne", "AutoKontrahenci", false))
			{
				this["ID_KONTRAHENT"].Dictionary = typeof(BrowserKontrahenci);
				this["ID_KONTRAHENT"].DictionaryField = "ID_KONTRAHENT";
				AutoActionFieldName = "ID_KONTRAHENT";
			}
			// For a nonzero catalog currency, the rate is the mid value for the date
			// Utils.BeforeWorkingDay derives from WALUTA_DATA. For example, a returned Mid of 4.30
			// makes kursKartoteka 4.30, and a null result falls back to 1.
			if (Settings.ReadInt("Ogolne", "Waluta", 0) != 0)
			{
				RateA rateA = new REST().NBPA(Utils.BeforeWorkingDay(this["WALUTA_DATA"].AsDateTime), Waluta.IdentyfikatorWaluty(Settings.ReadInt("Ogolne", "Waluta", 0)));
				if (rateA != null)
				{
					kursKartoteka = rateA.Mid;
				}
				else
				{
					kursKartoteka = 1m;
				}
			}
			else
			{
				kursKartoteka = 1m;
			}
			// Due date and day count stay editable unless the document is paid. Pro-forma kinds
			// keep them editable regardless, and the ZAPLACONO branch of ValueChanged applies the
			// same rule after each change.
			this["DATA_TERMIN"].Enabled = (!this["ZAPLACONO"].AsBoolean || Dokument.Proforma(this["ID_DOKUMENT"].AsInt));
			this["DNI_TERMIN"].Enabled = (!this["ZAPLACONO"].AsBoolean || Dokument.Proforma(this["ID_DOKUMENT"].AsInt));
		}

		/// <summary>
		/// Checks run in order, and the first failing one sets message and returns false, so only
		/// one problem is reported per attempt. A non-empty KSeF reference number blocks every
		/// save.
		/// </summary>
		public override bool AbsoluteValidation(out string message)
		{
			message = "";
			if (this["KSEF_REFERENCE_NUMBER"].AsString != "")
			{
				message = "Nie można zapisać zmian ponieważ dokument był wysłany do KSeF.";
				return false;
			}
			else if (!this["ZAPLACONO"].AsBoolean && this["KONTO"].IsNull && this["PLATNOSC_IDENTYFIKATOR"].AsString.ToUpper() == "PRZELEW")
			{
				// Applies only to an unpaid document whose payment form is "PRZELEW", compared in
				// upper case, when the account is empty.
				message = "W przypadku płatności na konto z odroczonym terminem pole \"" + this["KONTO"].Caption + "\" jest wymagane.";
				return false;
			}
			else if (!this["KONTO"].IsNull && !Utils.IsIBAN(this["KONTO"].AsString))
			{
				// Any non-empty account must pass Utils.IsIBAN, whatever the payment form.
				message = "Nieprawidłowy numer rachunku bankowego w polu \"" + this["KONTO"].Caption + "\".";
				return false;
			}
			else if (this["PODMIOT3_NAZWA"].AsString != "" && this["PODMIOT3_ROLA"].AsInt == 0)
			{
				// A third party with a name must have a nonzero role.
				message = "Pole \"Rola\" w zakładce \"" + Settings.ReadString("Wydruk", "NazwaPodmiot3", "") + "\" jest wymagane w przypadku wystąpienia podmiotu trzeciego.";
				return false;
			}
			else if ((this["PODMIOT3_KRAJ"].AsString.ToUpper() == "POLSKA" || this["PODMIOT3_KRAJ"].AsString == "") && this["PODMIOT3_NIP"].AsString != "" && !Utils.IsNIPIdWew(this["PODMIOT3_NIP"].AsString))
			{
				// The NIP check covers only a third party whose country is "POLSKA" in any letter
				// case, or empty. NIPs of other countries are not checked.
				message = "Nieprawidłowy NIP w polu \"NIP\" na zakładce \"" + Settings.ReadString("Wydruk", "NazwaPodmiot3", "") + "\"";
				return false;
			}
			else if (browserPozycje.Count == 0)
			{
				// A document needs at least one item. The count comes from browserPozycje, so
				// Create must have run before validation.
				message = "Brak pozycji w dokumencie.";
				return false;
			}
			return true;
		}

		/// <summary>
		/// GeneratorNumeru works from the header id, the document kind and the issue date. The text
		/// number and its day, month and year parts are all stored, so this must run after the kind
		/// and issue date are final.
		/// </summary>
		private void NadajNumer()
		{
			GeneratorNumeru generatorNumeru = new GeneratorNumeru();
			generatorNumeru.Generuj(Id, this["ID_DOKUMENT"].AsLong, this["DATA_WYSTAWIENIA"].AsDateTime);
			this["NUMER"].Value = generatorNumeru.Numer;
			this["NUMER_DZIEN"].Value = generatorNumeru.Dzien;
			this["NUMER_MIESIAC"].Value = generatorNumeru.Miesiac;
			this["NUMER_ROK"].Value = generatorNumeru.Rok;
		}

		/// <summary>
		/// Returns one second after the latest value of column pole among headers on the same
		/// calendar day as data, leaving out header idNaglowek. The time in data itself is used
		/// only when no other header falls on that day. For example, an existing 14:05:10 gives
		/// 14:05:11, and with no other header 09:00:00 gives 09:00:01.
		/// </summary>
		private DateTime KolejnaData(string pole, DateTime data, long idNaglowek, long idInwentaryzacjaNaglowek)
		{
			object dataDokumentu;
			if (idNaglowek != 0)
			{
				// Rows are matched by YEAR, MONTH and DAY of the column, so their time of day is
				// ignored when selecting. Excluding the current header keeps it from counting
				// itself.
				dataDokumentu = DataBase.SimpleSelect("MAX(" + pole + ")", "NAGLOWEK", "ID_NAGLOWEK <> " + idNaglowek.ToString() + " AND YEAR(" + pole + ") = " + data.Year.ToString() + " AND MONTH(" + pole + ") = " + data.Month.ToString() + " AND DAY(" + pole + ") = " + data.Day.ToString());
			}
			else
			{
				dataDokumentu = DataBase.SimpleSelect("MAX(" + pole + ")", "NAGLOWEK", "YEAR(" + pole + ") = " + data.Year.ToString() + " AND MONTH(" + pole + ") = " + data.Month.ToString() + " AND DAY(" + pole + ") = " + data.Day.ToString());
			}
			DateTime dataNajwieksza;
			// MAX returns DBNull when no row matches.
			if (dataDokumentu != DBNull.Value)
			{
				dataNajwieksza = Utils.ToDateTime(dataDokumentu);
			}
			else
			{
				dataNajwieksza = data;
			}
			return dataNajwieksza.AddSeconds(1.0);
		}

		protected override void SetDefault()
		{
			// Outside WinForms, when NAGLOWEK has no rows yet, the numbering choice editor must be
			// confirmed, otherwise Abort is called.
			if (!Utils.IsWinForms && DataFunctions.Count("NAGLOWEK", "") == 0L && !Controller.Update(new EditorWyborNumeracji(), 0L))
			{
				Abort("");
			}
			this["DATA_WYSTAWIENIA"].Value = Now;
			this["DATA_SPRZEDAZY"].Value = Now;
			// ZAPLACONO and DNI_TERMIN may already hold values here. A paid document is due now
			// with 0 days, otherwise the due date is DNI_TERMIN days from now, so 14 gives two
			// weeks ahead.
			if (this["ZAPLACONO"].AsBoolean)
			{
				this["DATA_TERMIN"].Value = Now;
				this["DNI_TERMIN"].Value = 0;
			}
			else
			{
				this["DATA_TERMIN"].Value = DateTime.Now.AddDays(this["DNI_TERMIN"].AsInt);
			}
			// Numbering follows the date assignment because the generator takes DATA_WYSTAWIENIA.
			NadajNumer();
			if (this["MIEJSCE_WYSTAWIENIA"].IsNull)
			{
				this["MIEJSCE_WYSTAWIENIA"].Value = Settings.ReadString("DaneFirmy", "Miejscowosc", "");
			}
			// Domestic kinds are fixed to PLN at rate 1. Currency kinds reuse the identifier
			// SaveData last stored, defaulting to EUR, set the rate date from the sale date, and
			// call ValueChanged directly so the rate and table are fetched.
			if (!Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
			{
				this["WALUTA_SYMBOL"].Value = "zł";
				this["WALUTA_IDENTYFIKATOR"].Value = "PLN";
				this["WALUTA_KURS"].Value = 1.0;
			}
			else
			{
				this["WALUTA_IDENTYFIKATOR"].Value = Settings.ReadString("EditorDokument", "WALUTA_IDENTYFIKATOR", "EUR");
				this["WALUTA_DATA"].Value = Utils.BeforeWorkingDay(this["DATA_SPRZEDAZY"].AsDateTime);
				ValueChanged(this["WALUTA_IDENTYFIKATOR"]);
			}
			// The header multiplier is -1, as are the items from BarcodeRead. SaveData multiplies
			// both into the sums, so -1 times -1 gives a positive total: an item worth 100
			// contributes +100.
			this["MNOZNIK"].Value = -1;
			// An empty account takes company account 1 with its bank and SWIFT. Otherwise bank and
			// SWIFT come from whichever configured slot 1 to 4 matches the account exactly as a
			// string. A non-matching account keeps its current bank data.
			if (this["KONTO"].IsNull)
			{
				this["KONTO"].Value = Settings.ReadString("DaneFirmy", "Konto1", "");
				this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank1", "");
				this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT1", "");
			}
			else if (this["KONTO"].AsString == Settings.ReadString("DaneFirmy", "Konto1", ""))
			{
				this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank1", "");
				this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT1", "");
			}
			else if (this["KONTO"].AsString == Settings.ReadString("DaneFirmy", "Konto2", ""))
			{
				this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank2", "");
				this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT2", "");
			}
			else if (this["KONTO"].AsString == Settings.ReadString("DaneFirmy", "Konto3", ""))
			{
				this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank3", "");
				this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT3", "");
			}
			else if (this["KONTO"].AsString == Settings.ReadString("DaneFirmy", "Konto4", ""))
			{
				this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank4", "");
				this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT4", "");
			}
			// The settlement payment form starts equal to the payment form. ValueChanged keeps it
			// in step until the document is settled.
			this["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].Value = this["PLATNOSC_IDENTYFIKATOR"].Value;
		}

		/// <summary>
		/// The Dokument checks below read ID_DOKUMENT before replacing it, so they test the kind
		/// the editor holds on entry. The source row is loaded by IdLink for the reference fields.
		/// </summary>
		protected override void SetDefaultLink()
		{
			DataRow dataRow = DataBase.TopSelect("*", "NAGLOWEK", "ID_NAGLOWEK = " + IdLink.ToString());
			// Stored before ID_DOKUMENT is overwritten, so SaveData can still tell whether the
			// source was a pro-forma.
			idRealizowanyRodzaj = Utils.ToInt(dataRow["ID_DOKUMENT"]);
			this["DATA_WYSTAWIENIA"].Value = Now;
			this["DATA_SPRZEDAZY"].Value = Now;
			// The source's issue date, sale date and number become the reference data of the new
			// document, and ID_NAGLOWEK_POWIAZANY links the two.
			this["DATA_KOREKTY"].Value = dataRow["DATA_WYSTAWIENIA"];
			this["DATA_SPRZEDAZY_KOREKTY"].Value = dataRow["DATA_SPRZEDAZY"];
			this["NUMER_KOREKTY"].Value = dataRow["NUMER"];
			this["ID_NAGLOWEK_POWIAZANY"].Value = IdLink;
			this["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].Value = this["PLATNOSC_IDENTYFIKATOR"].AsString;
			// All KSeF identifiers and the status are cleared, because AbsoluteValidation blocks
			// saving while KSEF_REFERENCE_NUMBER is set. The source's reference is kept in
			// KSEF_KORYGOWANA.
			this["KSEF_REFERENCE_NUMBER"].Value = DBNull.Value;
			this["KSEF_KORYGOWANA"].Value = dataRow["KSEF_REFERENCE_NUMBER"];
			this["ELEMENT_REFERENCE_NUMBER"].Value = DBNull.Value;
			this["STATUS_KSEF"].Value = DBNull.Value;
			this["WYSLANY_DO_KSEF"].Value = false;
			this["KSEF_HASH"].Value = DBNull.Value;
			this["SESSION_REFERENCE_NUMBER"].Value = DBNull.Value;
			// Only the two derived editor types are handled. Any other subtype aborts with a
			// message.
			if (this is EditorDokumentKoryguj)
			{
				// Only standard kinds can be corrected. The kind is switched to the matching
				// correction kind before renumbering, so the number comes from the correction
				// series.
				if (!Dokument.Standardowy(this["ID_DOKUMENT"].AsInt))
				{
					Abort("Tego dokumentu nie można korygować.");
					return;
				}
				this["ID_DOKUMENT"].Value = Dokument.ZwrocKorekte(this["ID_DOKUMENT"].AsInt);
				NadajNumer();
				// Totals are zeroed here and recomputed from the items in SaveData.
				this["WARTOSC"].Value = 0;
				this["WARTOSC_WALUTA"].Value = 0;
				// Each item of header Id is inserted again as a differential row with the opposite
				// MNOZNIK and ROZNICOWA set. For example, an item with multiplier -1 and value 100
				// gets a copy with multiplier 1, so the pair nets to zero until the user edits the
				// rest.
				foreach (DataRow wiersz in DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Id.ToString()).Rows)
				{
					// The local copy gives each insert delegate its own row to read from.
					DataRow pozycja = wiersz;
					DataBase.Insert("POZYCJA", delegate(DataRow roznicowa)
					{
						roznicowa["ID_NAGLOWEK"] = pozycja["ID_NAGLOWEK"];
						roznicowa["ID_KARTOTEKA"] = pozycja["ID_KARTOTEKA"];
						roznicowa["LP"] = pozycja["LP"];
						roznicowa["MNOZNIK"] = -Utils.ToInt(pozycja["MNOZNIK"]);
						roznicowa["KOD"] = pozycja["KOD"];
						roznicowa["PKWIU"] = pozycja["PKWIU"];
						roznicowa["NAZWA"] = pozycja["NAZWA"];
						roznicowa["CENA"] = pozycja["CENA"];
						roznicowa["CENA_WALUTA"] = pozycja["CENA_WALUTA"];
						roznicowa["RABAT"] = pozycja["RABAT"];
						roznicowa["ILOSC"] = pozycja["ILOSC"];
						roznicowa["JM_IDENTYFIKATOR"] = pozycja["JM_IDENTYFIKATOR"];
						roznicowa["WARTOSC"] = pozycja["WARTOSC"];
						roznicowa["WARTOSC_WALUTA"] = pozycja["WARTOSC_WALUTA"];
						roznicowa["ROZNICOWA"] = true;
					});
				}
			}
			else if (this is EditorDokumentRealizuj)
			{
				// Realization starts only from a pro-forma that is not yet realized. The new kind
				// comes from Dokument.ZwrocDoRealizacji and is renumbered, then the document is
				// marked paid and settled; SaveData later sets REALIZOWANY on the source.
				if (!Dokument.Proforma(this["ID_DOKUMENT"].AsInt))
				{
					Abort("Tego dokumentu nie można realizować");
					return;
				}
				if (this["REALIZOWANY"].AsBoolean)
				{
					Abort("Ten dokument został już zrealizowany.");
					return;
				}
				this["ID_DOKUMENT"].Value = Dokument.ZwrocDoRealizacji(this["ID_DOKUMENT"].AsInt);
				NadajNumer();
				this["ZAPLACONO"].Value = true;
				this["ROZLICZONY"].Value = true;
			}
			else
			{
				Abort("Ten dokument nie podlega przekształceniu.");
			}
		}

		/// <summary>
		/// The base handler runs first, then one branch for the changed column applies. Lookups by
		/// NIP run through Controller.Thread and call Refresh when done, while the other branches
		/// update fields directly.
		/// </summary>
		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);
			if (editorField.ColumnName == "DATA_WYSTAWIENIA")
			{
				// The issue date is moved by KolejnaData, the sale date copies it, and the due
				// date is the issue date plus DNI_TERMIN days, so 30 days gives a month-long term.
				// Renumbering follows only in Insert or Update mode.
				this["DATA_WYSTAWIENIA"].Value = KolejnaData("DATA_WYSTAWIENIA", this["DATA_WYSTAWIENIA"].AsDateTime, Id, 0);
				this["DATA_SPRZEDAZY"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;
				this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime.AddDays(this["DNI_TERMIN"].AsInt);
				if (EditorMode == EditorMode.Insert || EditorMode == EditorMode.Update)
				{
					NadajNumer();
				}
			}
			else if (editorField.ColumnName == "ID_KONTRAHENT" && editorField.AsLong > 0)
			{
				// A picked contractor fills payer, JST and addressee fields from its KONTRAHENT
				// row. Country names are looked up in KRAJ by ID_KRAJ and ID_ADRESAT_KRAJ. IDs of
				// zero or less skip the branch.
				DataRow dataRow = DataBase.TopSelect("*", "KONTRAHENT", "ID_KONTRAHENT = " + editorField.AsString);
				if (dataRow != null)
				{
					LockNotify();
					this["PLATNIK_NIP"].Value = dataRow["NIP"];
					this["PLATNIK_PESEL"].Value = dataRow["PESEL"];
					this["PLATNIK_NAZWA"].Value = dataRow["NAZWA"];
					this["PLATNIK_ADRES"].Value = dataRow["ADRES"];
					this["PLATNIK_KOD"].Value = dataRow["KOD"];
					this["PLATNIK_MIEJSCOWOSC"].Value = dataRow["MIEJSCOWOSC"];
					this["PLATNIK_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(dataRow["ID_KRAJ"]).ToString()));
					this["JST"].Value = dataRow["JST"];
					this["ADRESAT_NAZWA"].Value = dataRow["ADRESAT_NAZWA"];
					this["ADRESAT_ADRES"].Value = dataRow["ADRESAT_ADRES"];
					this["ADRESAT_KOD"].Value = dataRow["ADRESAT_KOD"];
					this["ADRESAT_MIEJSCOWOSC"].Value = dataRow["ADRESAT_MIEJSCOWOSC"];
					this["ADRESAT_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(dataRow["ID_ADRESAT_KRAJ"]).ToString()));
					this["ADRESAT_EMAIL"].Value = dataRow["EMAIL"];
					// With SprawdzajKontrah on, registry data for the NIP is fetched in the
					// background. Name, address, postcode and town are compared
					// case-insensitively; on any difference the user is asked twice, first to
					// update the document and then the contractor row.
					if (Settings.ReadBool("Ogolne", "SprawdzajKontrah", false) && this["PLATNIK_NIP"].AsString != "")
					{
						Controller.Thread(delegate
						{
							Company company = new REST().Company(this["PLATNIK_NIP"].AsString);
							if (company != null && company.Status == 0 && (this["PLATNIK_NAZWA"].AsString.ToLower() != Utils.ToString(company.Nazwa).ToLower() || this["PLATNIK_ADRES"].AsString.ToLower() != Utils.ToString(company.Adres).ToLower() || this["PLATNIK_KOD"].AsString.ToLower() != Utils.ToString(company.KodPocztowy).ToLower() || this["PLATNIK_MIEJSCOWOSC"].AsString.ToLower() != Utils.ToString(company.Miejscowosc).ToLower()) && Controller.QuestionYesNo("Dane kontrahenta zapisane w bazie różnią się od danych widniejących w bazie REGON. Czy chcesz zaktualizować dane kontrahenta?"))
							{
								this["PLATNIK_NAZWA"].Value = company.Nazwa;
								this["PLATNIK_ADRES"].Value = company.Adres;
								this["PLATNIK_KOD"].Value = company.KodPocztowy;
								this["PLATNIK_MIEJSCOWOSC"].Value = company.Miejscowosc;
								Refresh();
								if (Controller.QuestionYesNo("Czy chcesz zaktualizować dane kontrahenta w bazie?"))
								{
									dataRow.BeginEdit();
									dataRow["NAZWA"] = company.Nazwa;
									dataRow["ADRES"] = company.Adres;
									dataRow["KOD"] = company.KodPocztowy;
									dataRow["MIEJSCOWOSC"] = company.Miejscowosc;
									DataBase.Post(dataRow);
								}
							}
						});
					}
					UnlockNotify();
					return;
				}
			}
			else if (editorField.ColumnName == "ID_ADRESAT" && editorField.AsLong > 0)
			{
				// The addressee pick copies only the ADRESAT fields, leaving the payer untouched.
				DataRow adresat = DataBase.TopSelect("*", "KONTRAHENT", "ID_KONTRAHENT = " + editorField.AsString);
				if (adresat != null)
				{
					LockNotify();
					this["ADRESAT_NAZWA"].Value = adresat["NAZWA"];
					this["ADRESAT_ADRES"].Value = adresat["ADRES"];
					this["ADRESAT_KOD"].Value = adresat["KOD"];
					this["ADRESAT_MIEJSCOWOSC"].Value = adresat["MIEJSCOWOSC"];
					this["ADRESAT_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(adresat["ID_KRAJ"]).ToString()));
					this["ADRESAT_EMAIL"].Value = adresat["EMAIL"];
					UnlockNotify();
					return;
				}
			}
			else if (editorField.ColumnName == "ID_PODMIOT3" && editorField.AsLong > 0)
			{
				// The third party is filled like the payer, but without JST, e-mail or addressee
				// fields, and gets the same optional registry comparison.
				DataRow podmiot3 = DataBase.TopSelect("*", "KONTRAHENT", "ID_KONTRAHENT = " + editorField.AsString);
				if (podmiot3 != null)
				{
					LockNotify();
					this["PODMIOT3_NIP"].Value = podmiot3["NIP"];
					this["PODMIOT3_PESEL"].Value = podmiot3["PESEL"];
					this["PODMIOT3_NAZWA"].Value = podmiot3["NAZWA"];
					this["PODMIOT3_ADRES"].Value = podmiot3["ADRES"];
					this["PODMIOT3_KOD"].Value = podmiot3["KOD"];
					this["PODMIOT3_MIEJSCOWOSC"].Value = podmiot3["MIEJSCOWOSC"];
					this["PODMIOT3_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(podmiot3["ID_KRAJ"]).ToString()));
					if (Settings.ReadBool("Ogolne", "SprawdzajKontrah", false) && this["PODMIOT3_NIP"].AsString != "")
					{
						Controller.Thread(delegate
						{
							Company company = new REST().Company(this["PODMIOT3_NIP"].AsString);
							if (company != null && company.Status == 0 && (this["PODMIOT3_NAZWA"].AsString.ToLower() != Utils.ToString(company.Nazwa).ToLower() || this["PODMIOT3_ADRES"].AsString.ToLower() != Utils.ToString(company.Adres).ToLower() || this["PODMIOT3_KOD"].AsString.ToLower() != Utils.ToString(company.KodPocztowy).ToLower() || this["PODMIOT3_MIEJSCOWOSC"].AsString.ToLower() != Utils.ToString(company.Miejscowosc).ToLower()) && Controller.QuestionYesNo("Dane kontrahenta zapisane w bazie różnią się od danych widniejących w bazie REGON. Czy chcesz zaktualizować dane kontrahenta?"))
							{
								this["PODMIOT3_NAZWA"].Value = company.Nazwa;
								this["PODMIOT3_ADRES"].Value = company.Adres;
								this["PODMIOT3_KOD"].Value = company.KodPocztowy;
								this["PODMIOT3_MIEJSCOWOSC"].Value = company.Miejscowosc;
								Refresh();
								if (Controller.QuestionYesNo("Czy chcesz zaktualizować dane kontrahenta w bazie?"))
								{
									podmiot3.BeginEdit();
									podmiot3["NAZWA"] = company.Nazwa;
									podmiot3["ADRES"] = company.Adres;
									podmiot3["KOD"] = company.KodPocztowy;
									podmiot3["MIEJSCOWOSC"] = company.Miejscowosc;
									DataBase.Post(podmiot3);
								}
							}
						});
					}
					UnlockNotify();
					return;
				}
			}
			else
			{
				// Lookup order for the payer NIP: registry data when Status is not -1, then a
				// contractor with that NIP, then an earlier header with that payer NIP. With no
				// match, only the country is set, from Utils.GetCountry through KRAJ.SKROT. A
				// registry hit sets the country to "Polska" and links any contractor with that
				// NIP.
				if (editorField.ColumnName == "PLATNIK_NIP" && editorField.AsString != "")
				{
					Controller.Thread(delegate
					{
						bool odswiez = false;
						Company company = new REST().Company(editorField.Value.ToString());
						if (company != null && company.Status != -1)
						{
							LockNotify();
							this["ID_KONTRAHENT"].Value = DataBase.SimpleSelect("ID_KONTRAHENT", "KONTRAHENT", DataFunctions.WhereEquals("NIP", this["PLATNIK_NIP"].AsString));
							this["PLATNIK_NAZWA"].Value = company.Nazwa;
							this["PLATNIK_ADRES"].Value = company.Adres;
							this["PLATNIK_KOD"].Value = company.KodPocztowy;
							this["PLATNIK_MIEJSCOWOSC"].Value = company.Miejscowosc;
							this["PLATNIK_KRAJ"].Value = "Polska";
							this["ADRESAT_EMAIL"].Value = company.Email;
							UnlockNotify();
							odswiez = true;
						}
						else
						{
							DataRow kontrahent = DataBase.TopSelect("*", "KONTRAHENT", DataFunctions.WhereEquals("NIP", this["PLATNIK_NIP"].AsString));
							if (kontrahent != null)
							{
								LockNotify();
								this["ID_KONTRAHENT"].Value = kontrahent["ID_KONTRAHENT"];
								this["PLATNIK_NAZWA"].Value = kontrahent["NAZWA"];
								this["PLATNIK_ADRES"].Value = kontrahent["ADRES"];
								this["PLATNIK_KOD"].Value = kontrahent["KOD"];
								this["PLATNIK_MIEJSCOWOSC"].Value = kontrahent["MIEJSCOWOSC"];
								this["PLATNIK_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(kontrahent["ID_KRAJ"]).ToString()));
								this["ADRESAT_EMAIL"].Value = kontrahent["EMAIL"];
								UnlockNotify();
								odswiez = true;
							}
							else
							{
								DataRow naglowek = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("PLATNIK_NIP", this["PLATNIK_NIP"].AsString));
								if (naglowek != null)
								{
									LockNotify();
									this["ID_KONTRAHENT"].Value = naglowek["ID_KONTRAHENT"];
									this["PLATNIK_NAZWA"].Value = naglowek["PLATNIK_NAZWA"];
									this["PLATNIK_ADRES"].Value = naglowek["PLATNIK_ADRES"];
									this["PLATNIK_KOD"].Value = naglowek["PLATNIK_KOD"];
									this["PLATNIK_MIEJSCOWOSC"].Value = naglowek["PLATNIK_MIEJSCOWOSC"];
									this["PLATNIK_KRAJ"].Value = naglowek["PLATNIK_KRAJ"];
									this["ADRESAT_NAZWA"].Value = naglowek["ADRESAT_NAZWA"];
									this["ADRESAT_ADRES"].Value = naglowek["ADRESAT_ADRES"];
									this["ADRESAT_KOD"].Value = naglowek["ADRESAT_KOD"];
									this["ADRESAT_MIEJSCOWOSC"].Value = naglowek["ADRESAT_MIEJSCOWOSC"];
									this["ADRESAT_KRAJ"].Value = naglowek["ADRESAT_KRAJ"];
									this["ADRESAT_EMAIL"].Value = naglowek["ADRESAT_EMAIL"];
									this["JST"].Value = naglowek["JST"];
									UnlockNotify();
									odswiez = true;
								}
								else
								{
									this["PLATNIK_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", DataFunctions.WhereEquals("SKROT", Utils.GetCountry(this["PLATNIK_NIP"].AsString))));
									odswiez = true;
								}
							}
						}
						if (odswiez)
						{
							Refresh();
						}
					});
					return;
				}
				// The third-party NIP follows the payer's lookup order, filling only PODMIOT3
				// fields and ID_PODMIOT3.
				if (editorField.ColumnName == "PODMIOT3_NIP" && editorField.AsString != "")
				{
					Controller.Thread(delegate
					{
						bool odswiez = false;
						Company company = new REST().Company(editorField.Value.ToString());
						if (company != null && company.Status != -1)
						{
							LockNotify();
							this["ID_PODMIOT3"].Value = DataBase.SimpleSelect("ID_KONTRAHENT", "KONTRAHENT", DataFunctions.WhereEquals("NIP", this["PODMIOT3_NIP"].AsString));
							this["PODMIOT3_NAZWA"].Value = company.Nazwa;
							this["PODMIOT3_ADRES"].Value = company.Adres;
							this["PODMIOT3_KOD"].Value = company.KodPocztowy;
							this["PODMIOT3_MIEJSCOWOSC"].Value = company.Miejscowosc;
							this["PODMIOT3_KRAJ"].Value = "Polska";
							UnlockNotify();
							odswiez = true;
						}
						else
						{
							DataRow kontrahent = DataBase.TopSelect("*", "KONTRAHENT", DataFunctions.WhereEquals("NIP", this["PODMIOT3_NIP"].AsString));
							if (kontrahent != null)
							{
								LockNotify();
								this["ID_PODMIOT3"].Value = kontrahent["ID_KONTRAHENT"];
								this["PODMIOT3_NAZWA"].Value = kontrahent["NAZWA"];
								this["PODMIOT3_ADRES"].Value = kontrahent["ADRES"];
								this["PODMIOT3_KOD"].Value = kontrahent["KOD"];
								this["PODMIOT3_MIEJSCOWOSC"].Value = kontrahent["MIEJSCOWOSC"];
								this["PODMIOT3_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", "ID_KRAJ = " + Utils.ToLong(kontrahent["ID_KRAJ"]).ToString()));
								UnlockNotify();
								odswiez = true;
							}
							else
							{
								DataRow naglowek = DataBase.TopSelect("*", "NAGLOWEK", DataFunctions.WhereEquals("PODMIOT3_NIP", this["PODMIOT3_NIP"].AsString));
								if (naglowek != null)
								{
									LockNotify();
									this["ID_PODMIOT3"].Value = naglowek["ID_PODMIOT3"];
									this["PODMIOT3_NAZWA"].Value = naglowek["PODMIOT3_NAZWA"];
									this["PODMIOT3_ADRES"].Value = naglowek["PODMIOT3_ADRES"];
									this["PODMIOT3_KOD"].Value = naglowek["PODMIOT3_KOD"];
									this["PODMIOT3_MIEJSCOWOSC"].Value = naglowek["PODMIOT3_MIEJSCOWOSC"];
									this["PODMIOT3_KRAJ"].Value = naglowek["PODMIOT3_KRAJ"];
									UnlockNotify();
									odswiez = true;
								}
								else
								{
									this["PODMIOT3_KRAJ"].Value = Utils.ToDBValue(DataBase.SimpleSelect("NAZWA", "KRAJ", DataFunctions.WhereEquals("SKROT", Utils.GetCountry(this["PODMIOT3_NIP"].AsString))));
									odswiez = true;
								}
							}
						}
						if (odswiez)
						{
							Refresh();
						}
					});
					return;
				}
				// A postcode lookup fills the town and sets the country to "Polska" only when the
				// service returns a non-empty city. Otherwise no field changes.
				if (editorField.ColumnName == "PLATNIK_KOD")
				{
					PostCode postcode = new REST().PostCode(editorField.Value.ToString());
					if (postcode != null && Utils.ToString(postcode.City) != "")
					{
						this["PLATNIK_MIEJSCOWOSC"].Value = postcode.City;
						this["PLATNIK_KRAJ"].Value = "Polska";
						return;
					}
				}
				else if (editorField.ColumnName == "ADRESAT_KOD")
				{
					PostCode postcode2 = new REST().PostCode(editorField.Value.ToString());
					if (postcode2 != null && Utils.ToString(postcode2.City) != "")
					{
						this["ADRESAT_MIEJSCOWOSC"].Value = postcode2.City;
						this["ADRESAT_KRAJ"].Value = "Polska";
						return;
					}
				}
				else if (editorField.ColumnName == "PODMIOT3_KOD")
				{
					PostCode postcode3 = new REST().PostCode(editorField.Value.ToString());
					if (postcode3 != null && Utils.ToString(postcode3.City) != "")
					{
						this["PODMIOT3_MIEJSCOWOSC"].Value = postcode3.City;
						this["PODMIOT3_KRAJ"].Value = "Polska";
						return;
					}
				}
				else
				{
					// Recomputes editability with the same rule Create uses.
					if (editorField.ColumnName == "ZAPLACONO")
					{
						this["DATA_TERMIN"].Enabled = (!this["ZAPLACONO"].AsBoolean || Dokument.Proforma(this["ID_DOKUMENT"].AsInt));
						this["DNI_TERMIN"].Enabled = (!this["ZAPLACONO"].AsBoolean || Dokument.Proforma(this["ID_DOKUMENT"].AsInt));
						return;
					}
					// For non-pro-forma kinds, the paid flag takes the ZAPLACONO default stored
					// for that payment form in PLATNOSC. The settlement form follows the payment
					// form only while ROZLICZONY is false.
					if (editorField.ColumnName == "PLATNOSC_IDENTYFIKATOR")
					{
						if (!Dokument.Proforma(this["ID_DOKUMENT"].AsInt))
						{
							this["ZAPLACONO"].Value = DataBase.SimpleSelect("ZAPLACONO", "PLATNOSC", DataFunctions.WhereEquals("IDENTYFIKATOR", this["PLATNOSC_IDENTYFIKATOR"].AsString));
						}
						if (!this["ROZLICZONY"].AsBoolean)
						{
							this["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].Value = this["PLATNOSC_IDENTYFIKATOR"].AsString;
							return;
						}
					}
					else if (editorField.ColumnName == "KONTO")
					{
						// The account is reformatted first, then compared digit-by-digit with
						// company accounts 1 to 4. The loop does not stop at a match, so a later
						// matching slot overwrites bank and SWIFT. Without a match, bank and SWIFT
						// come from the REST IBAN lookup when it returns data.
						this["KONTO"].Value = Utils.FormatIBAN(this["KONTO"].AsString);
						bool kontoFirmy = false;
						for (int i = 1; i <= 4; i++)
						{
							if (Utils.OnlyNumbers(Settings.ReadString("DaneFirmy", "Konto" + i.ToString(), "")) == Utils.OnlyNumbers(editorField.AsString))
							{
								kontoFirmy = true;
								this["BANK"].Value = Settings.ReadString("DaneFirmy", "Bank" + i.ToString(), "");
								this["SWIFT"].Value = Settings.ReadString("DaneFirmy", "SWIFT" + i.ToString(), "");
							}
						}
						if (!kontoFirmy)
						{
							IBAN iban = new REST().IBAN(editorField.AsString);
							if (iban != null)
							{
								this["BANK"].Value = iban.Bank;
								this["SWIFT"].Value = iban.SWIFT;
								return;
							}
						}
					}
					else if (editorField.ColumnName == "WALUTA_IDENTYFIKATOR" || editorField.ColumnName == "WALUTA_DATA")
					{
						// The whole NBP table A for WALUTA_DATA is fetched, and the first rate
						// whose code equals the currency supplies the rate, table number and the
						// table's effective date. The symbol and grid captions update even when no
						// table is returned, so a symbol X gives "Cena [X]".
						ExchangeRatesTableA exchangeRatesTableA = new REST().NBPA(this["WALUTA_DATA"].AsDateTime);
						if (exchangeRatesTableA != null)
						{
							foreach (RateA rateA in exchangeRatesTableA.rates)
							{
								if (rateA.Code == this["WALUTA_IDENTYFIKATOR"].AsString)
								{
									this["WALUTA_KURS"].Value = rateA.Mid;
									this["WALUTA_TABELA"].Value = exchangeRatesTableA.no;
									this["WALUTA_DATA"].Value = exchangeRatesTableA.effectiveDate;
									break;
								}
							}
						}
						this["WALUTA_SYMBOL"].Value = DataBase.SimpleSelect("SYMBOL", "WALUTA", DataFunctions.WhereEquals("IDENTYFIKATOR", this["WALUTA_IDENTYFIKATOR"].AsString));
						if (browserPozycje != null)
						{
							browserPozycje.GridSums[0].Unit = this["WALUTA_SYMBOL"].AsString;
							browserPozycje.GridColumns["CENA_WALUTA"].Caption = "Cena [" + this["WALUTA_SYMBOL"].AsString + "]";
							browserPozycje.GridColumns["WARTOSC_WALUTA"].Caption = "Wartość [" + this["WALUTA_SYMBOL"].AsString + "]";
							browserPozycje.Open();
							return;
						}
					}
					else
					{
						// A rate change on a currency document rewrites every stored item's złoty
						// price and value as the currency amount times the new rate, posting each
						// row. For example, CENA_WALUTA 10 at rate 4.25 becomes CENA 42.50.
						if (editorField.ColumnName == "WALUTA_KURS" && Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
						{
							foreach (DataRow pozycja in DataBase.Select("*", "POZYCJA", "ID_NAGLOWEK = " + Id.ToString()).Rows)
							{
								pozycja.BeginEdit();
								if (kursKartoteka != 0m)
								{
									pozycja["CENA"] = Utils.ToDecimal(Utils.ToDecimal(pozycja["CENA_WALUTA"]) * this["WALUTA_KURS"].AsDecimal);
									pozycja["WARTOSC"] = Utils.ToDecimal(Utils.ToDecimal(pozycja["WARTOSC_WALUTA"]) * this["WALUTA_KURS"].AsDecimal);
								}
								else
								{
									pozycja["CENA"] = 0;
									pozycja["WARTOSC"] = 0;
								}
								DataBase.Post(pozycja);
							}
							if (browserPozycje != null)
							{
								browserPozycje.Open();
							}
							return;
						}
						if (editorField.ColumnName == "DNI_TERMIN")
						{
							// The due date is the issue date plus the given days.
							this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime.AddDays(editorField.AsInt);
							return;
						}
						if (editorField.ColumnName == "DATA_TERMIN")
						{
							// TimeSpan.Days keeps whole days only. An issue at 10:00 with a due
							// time of 09:00 the next day gives 0, because only 23 hours lie
							// between them.
							this["DNI_TERMIN"].Value = (this["DATA_TERMIN"].AsDateTime - this["DATA_WYSTAWIENIA"].AsDateTime).Days;
							return;
						}
						if (editorField.ColumnName == "DATA_SPRZEDAZY")
						{
							// The sale date is moved by KolejnaData, and on currency documents the
							// rate date follows it, which in turn triggers the rate lookup branch.
							this["DATA_SPRZEDAZY"].Value = KolejnaData("DATA_SPRZEDAZY", this["DATA_SPRZEDAZY"].AsDateTime, Id, 0);
							if (Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
							{
								this["WALUTA_DATA"].Value = Utils.BeforeWorkingDay(this["DATA_SPRZEDAZY"].AsDateTime);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// An item is looked up by EAN together with its unit identifier. When found, one line is
		/// added with quantity 1, multiplier -1, the next LP (max plus one, so 1 on an empty
		/// document) and prices converted from CENA1. Value equals price because the quantity is 1.
		/// Returns false when no EAN matches.
		/// </summary>
		public override bool BarcodeRead(string code)
		{
			DataRow kartoteka = DataBase.TopSelect("K.*, J.IDENTYFIKATOR AS JM", "KARTOTEKA K LEFT OUTER JOIN JM J ON K.ID_JM = J.ID_JM", DataFunctions.WhereEquals("EAN", code));
			if (kartoteka != null)
			{
				DataBase.Insert("POZYCJA", delegate(DataRow pozycja)
				{
					pozycja["ID_NAGLOWEK"] = Id;
					pozycja["ID_KARTOTEKA"] = kartoteka["ID_KARTOTEKA"];
					pozycja["LP"] = Utils.ToInt(DataFunctions.Max("LP", "POZYCJA", "ID_NAGLOWEK = " + Id.ToString())) + 1;
					pozycja["NAZWA"] = kartoteka["NAZWA"];
					pozycja["PKWIU"] = kartoteka["PKWIU"];
					pozycja["KOD"] = kartoteka["KOD"];
					pozycja["JM_IDENTYFIKATOR"] = kartoteka["JM"];
					pozycja["ILOSC"] = 1;
					pozycja["MNOZNIK"] = -1;
					pozycja["CENA"] = PrzeliczKwote(Utils.ToDecimal(kartoteka["CENA1"]));
					pozycja["WARTOSC"] = PrzeliczKwote(Utils.ToDecimal(kartoteka["CENA1"]));
					pozycja["CENA_WALUTA"] = PrzeliczKwoteWaluta(Utils.ToDecimal(kartoteka["CENA1"]));
					pozycja["WARTOSC_WALUTA"] = PrzeliczKwoteWaluta(Utils.ToDecimal(kartoteka["CENA1"]));
					pozycja["RYCZALT_KOLUMNA"] = kartoteka["RYCZALT_KOLUMNA"];
					pozycja["RYCZALT_UWAGI"] = kartoteka["RYCZALT_UWAGI"];
					pozycja["KSIEGA_KOLUMNA"] = kartoteka["KSIEGA_KOLUMNA"];
					pozycja["KSIEGA_OPIS"] = kartoteka["KSIEGA_OPIS"];
				});
				browserPozycje.Open();
				return true;
			}
			return false;
		}

		public bool KontrahentDoZapisu()
		{
			// True only when ZapisKontrah is set, no contractor is linked, and the payer name is
			// non-blank after trimming.
			return Settings.ReadBool("Ogolne", "ZapisKontrah", false) && this["ID_KONTRAHENT"].IsNull && this["PLATNIK_NAZWA"].AsString.Trim().Length > 0;
		}

		public void ZapiszKontrahenta()
		{
			// The new contractor takes the payer and addressee data, with country names mapped
			// back to KRAJ ids and a fixed category id set in code. It is posted first so its ID
			// exists before the header's own row is updated with it and posted.
			DataRow dataRow = DataBase.Insert("KONTRAHENT", delegate(DataRow kontrahent)
			{
				kontrahent["ID_KONTRAHENT_KATEGORIA"] = 1000;
				kontrahent["PESEL"] = this["PLATNIK_PESEL"].Value;
				kontrahent["NIP"] = this["PLATNIK_NIP"].Value;
				kontrahent["NAZWA"] = this["PLATNIK_NAZWA"].Value;
				kontrahent["ADRES"] = this["PLATNIK_ADRES"].Value;
				kontrahent["KOD"] = this["PLATNIK_KOD"].Value;
				kontrahent["MIEJSCOWOSC"] = this["PLATNIK_MIEJSCOWOSC"].Value;
				kontrahent["ID_KRAJ"] = Utils.ToDBValue(DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.WhereEquals("NAZWA", this["PLATNIK_KRAJ"].AsString)));
				kontrahent["ADRESAT_NAZWA"] = this["ADRESAT_NAZWA"].Value;
				kontrahent["ADRESAT_ADRES"] = this["ADRESAT_ADRES"].Value;
				kontrahent["ADRESAT_KOD"] = this["ADRESAT_KOD"].Value;
				kontrahent["ADRESAT_MIEJSCOWOSC"] = this["ADRESAT_MIEJSCOWOSC"].Value;
				kontrahent["ID_ADRESAT_KRAJ"] = Utils.ToDBValue(DataBase.SimpleSelect("ID_KRAJ", "KRAJ", DataFunctions.WhereEquals("NAZWA", this["ADRESAT_KRAJ"].AsString)));
				kontrahent["EMAIL"] = this["ADRESAT_EMAIL"].Value;
				kontrahent["JST"] = this["JST"].Value;
			});
			DataBase.Post(dataRow);
			DataRow.BeginEdit();
			DataRow["ID_KONTRAHENT"] = dataRow["ID_KONTRAHENT"];
			DataBase.Post(DataRow);
		}

		/// <summary>
		/// Each failing check returns false with a message phrased as a yes/no question. The number
		/// check looks for another header with the same NUMER among the kinds
		/// Dokument.InneDokumenty lists, excluding this one. The date check rejects due dates after
		/// the KSeF limit written in the code.
		/// </summary>
		public override bool ConditionalValidation(out string message)
		{
			message = "";
			if (Utils.ToString(DataBase.SimpleSelect("NUMER", "NAGLOWEK", string.Format("ID_NAGLOWEK <> {0} AND ID_DOKUMENT IN ({1}) AND {2}", Id, Dokument.InneDokumenty(this["ID_DOKUMENT"].AsLong), DataFunctions.WhereEquals("NUMER", this["NUMER"].AsString)), "", "")) == this["NUMER"].AsString)
			{
				message = "Dokument o numerze " + this["NUMER"].AsString + " już istnieje. Czy mimo to chcesz zapisać ten dokument?";
				return false;
			}
			else if (this["DATA_TERMIN"].AsDateTime > new DateTime(2050, 1, 1))
			{
				message = "Maksymalny dopuszczalny termin płatności dla KSeF to 1 stycznia 2050. Czy mimo to chcesz zapisać ten dokument?";
				return false;
			}
			return true;
		}

		protected override void SaveData()
		{
			// Totals are sums of WARTOSC times item MNOZNIK times header MNOZNIK over the stored
			// items, in złoty and in currency. An empty document gives DBNull sums, which are
			// converted to decimals here.
			DataRow dataRow = DataBase.TopSelect("SUM(P.WARTOSC * P.MNOZNIK * N.MNOZNIK) AS SUMA, SUM(P.WARTOSC_WALUTA * P.MNOZNIK * N.MNOZNIK) AS SUMA_WALUTA", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK", "P.ID_NAGLOWEK = " + Id.ToString());
			this["WARTOSC"].Value = Utils.ToDecimal(dataRow["SUMA"]);
			this["WARTOSC_WALUTA"].Value = Utils.ToDecimal(dataRow["SUMA_WALUTA"]);
			// For corrections, SUMA_PRZED is the negated sum of differential rows and SUMA_PO the
			// sum of the rest. With header multiplier -1, a copied 100 item (multiplier 1) gives
			// SUMA_PRZED 100, and an edited 80 item (multiplier -1) gives SUMA_PO 80, for WARTOSC
			// -20.
			if (Dokument.Korekta(this["ID_DOKUMENT"].AsInt))
			{
				DataRow sumaRoznicowych = DataBase.TopSelect("SUM(P.WARTOSC * P.MNOZNIK * N.MNOZNIK) AS SUMA, SUM(P.WARTOSC_WALUTA * P.MNOZNIK * N.MNOZNIK) AS SUMA_WALUTA", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK", "P.ROZNICOWA = TRUE AND P.ID_NAGLOWEK = " + Id.ToString());
				DataRow sumaPozostalych = DataBase.TopSelect("SUM(P.WARTOSC * P.MNOZNIK * N.MNOZNIK) AS SUMA, SUM(P.WARTOSC_WALUTA * P.MNOZNIK * N.MNOZNIK) AS SUMA_WALUTA", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK", "P.ROZNICOWA <> TRUE AND P.ID_NAGLOWEK = " + Id.ToString());
				this["SUMA_PRZED"].Value = -Utils.ToDecimal(sumaRoznicowych["SUMA"]);
				this["SUMA_PRZED_WALUTA"].Value = -Utils.ToDecimal(sumaRoznicowych["SUMA_WALUTA"]);
				this["SUMA_PO"].Value = Utils.ToDecimal(sumaPozostalych["SUMA"]);
				this["SUMA_PO_WALUTA"].Value = Utils.ToDecimal(sumaPozostalych["SUMA_WALUTA"]);
			}
			if (Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
			{
				// Remembers the currency so the next SetDefault proposes it.
				Settings.WriteString("EditorDokument", "WALUTA_IDENTYFIKATOR", this["WALUTA_IDENTYFIKATOR"].AsString);
			}
			// A pro-forma is always stored unpaid and unsettled. A paid document is settled, due
			// on its issue date with 0 days, and gets settlement date and form.
			if (Dokument.Proforma(this["ID_DOKUMENT"].AsInt))
			{
				this["ZAPLACONO"].Value = false;
				this["ROZLICZONY"].Value = false;
			}
			if (this["ZAPLACONO"].AsBoolean)
			{
				this["ROZLICZONY"].Value = true;
				this["DATA_TERMIN"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;
				this["DNI_TERMIN"].Value = 0;
				this["ROZLICZENIE_DATA"].Value = this["DATA_WYSTAWIENIA"].AsDateTime;
				this["ROZLICZENIE_PLATNOSC_IDENTYFIKATOR"].Value = this["PLATNOSC_IDENTYFIKATOR"].AsString;
			}
			base.SaveData();
			// After the header is saved, the currency is marked as used, and the header is posted
			// to the books when automatic posting is enabled.
			DataBase.Command("UPDATE WALUTA SET WALUTA_UZYTA = TRUE WHERE " + DataFunctions.WhereEquals("IDENTYFIKATOR", this["WALUTA_IDENTYFIKATOR"].AsString));
			if (Settings.ReadBool("Ksiegowanie", "AutomatycznaKsiegowanie", false))
			{
				Ksiegowanie.Zaksieguj(Id);
			}
			// Only a document inserted from a pro-forma (InsertLink) marks its source as realized.
			// Editing the result later leaves the source untouched.
			if (EditorMode == EditorMode.InsertLink && Dokument.Proforma(idRealizowanyRodzaj))
			{
				DataBase.Command("UPDATE NAGLOWEK SET REALIZOWANY = TRUE WHERE ID_NAGLOWEK = " + IdLink.ToString());
			}
		}

		/// <summary>
		/// Converts a catalog price to złoty. A złoty catalog leaves it unchanged, and a domestic
		/// document multiplies by kursKartoteka. A currency document in the catalog's currency uses
		/// the document's own rate, and any other uses kursKartoteka. For example, 10 with
		/// kursKartoteka 4.30 on a domestic document gives 43.00.
		/// </summary>
		public decimal PrzeliczKwote(decimal kwota)
		{
			if (walutaKartotek == 0)
			{
				Dokument.Walutowy(this["ID_DOKUMENT"].AsInt);
				return kwota;
			}
			if (!Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
			{
				return kwota * kursKartoteka;
			}
			if (Waluta.IdentyfikatorWaluty(walutaKartotek) == this["WALUTA_IDENTYFIKATOR"].AsString)
			{
				return kwota * this["WALUTA_KURS"].AsDecimal;
			}
			return kwota * kursKartoteka;
		}

		/// <summary>
		/// Converts a catalog price to the document currency. A złoty catalog divides by the
		/// document rate on currency documents and returns 0 when that rate is 0. A foreign catalog
		/// multiplies by kursKartoteka on domestic documents, returns the price unchanged in the
		/// same currency, or goes through złoty otherwise. For example, 10 at 4.30 over a rate of
		/// 4.00 gives 10.75.
		/// </summary>
		public decimal PrzeliczKwoteWaluta(decimal kwota)
		{
			if (walutaKartotek == 0)
			{
				if (Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
				{
					if (this["WALUTA_KURS"].AsDecimal != 0m)
					{
						return kwota / this["WALUTA_KURS"].AsDecimal;
					}
					return 0m;
				}
				return kwota;
			}
			else
			{
				if (!Dokument.Walutowy(this["ID_DOKUMENT"].AsInt))
				{
					return kwota * kursKartoteka;
				}
				if (Waluta.IdentyfikatorWaluty(walutaKartotek) == this["WALUTA_IDENTYFIKATOR"].AsString)
				{
					return kwota;
				}
				if (this["WALUTA_KURS"].AsDecimal != 0m)
				{
					return kwota * kursKartoteka / this["WALUTA_KURS"].AsDecimal;
				}
				return 0m;
			}
		}

		/// <summary>
		/// Exposes the item grid, which is null until Create has run.
		/// </summary>
		public BrowserPozycje BrowserPozycje
		{
			get
			{
				return browserPozycje;
			}
		}
	}
}
