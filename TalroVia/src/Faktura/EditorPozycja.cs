/*
 * Edits one invoice line, a POZYCJA row, inside a document whose header editor is reached through
 * Naglowek. Create builds the form for the document kind and Update loads an existing line.
 * ValueChanged keeps net, gross, VAT and markup fields consistent when a field changes, the two
 * validation methods check input, and SaveData computes stored totals and writes the row. For
 * correction documents the editor holds two rows: the main fields are the values after correction,
 * and KOREKTA_-prefixed fields mirror the paired row before correction, which SaveData writes
 * separately. State set in Update (pozycjaKorygowana, blokujKorekte) and in Create or ValueChanged
 * (wybranoKartoteke, dostepnaIlosc, cenaZakupu) feeds the later validation and save steps.
 */
using Galnevex.Library;
using System;
using System.Collections.ObjectModel;
using System.Data;
using TalroVia.Ksiegowosc;

namespace TalroVia.Faktura
{
	/// <summary>
	/// Editor for table POZYCJA whose visible fields depend on the document kind, read from the
	/// header's ID_DOKUMENT through the Dokument helpers; methods re-read those flags from the
	/// header each time instead of caching them.
	/// </summary>
	public class EditorPozycja : Editor
	{
		/// <summary>
		/// Net price suggestions filled by DodajCeneNetto from the catalogue card's four price
		/// columns; passed as the value list of the CENA and KOREKTA_CENA fields and cleared
		/// whenever a new card is chosen.
		/// </summary>
		private Collection<DataFieldListItem> cenyNetto;
		/// <summary>
		/// Gross counterpart of cenyNetto, filled by DodajCeneBrutto and passed to the CENA_BRUTTO
		/// and KOREKTA_CENA_BRUTTO fields.
		/// </summary>
		private Collection<DataFieldListItem> cenyBrutto;

		/// <summary>
		/// One calculator instance serves both the live net/gross conversions in ValueChanged and
		/// the stored line totals in SaveData.
		/// </summary>
		private KalkulatorCen kalkulatorCen;

		/// <summary>
		/// In a correction, the POZYCJA row holding the values before correction; chosen by Update
		/// and, on modify, its ID_POZYCJA decides which row SaveData overwrites.
		/// </summary>
		private DataRow pozycjaKorygowana;

		/// <summary>
		/// Header editor assigned through the Naglowek setter; while null, Naglowek falls back to
		/// the owning browser's header.
		/// </summary>
		private EditorDokument editorDokument;

		/// <summary>
		/// Set once a card is known in a warehouse sale; ConditionalValidation runs the below-cost
		/// and stock checks only while it is true.
		/// </summary>
		private bool wybranoKartoteke;

		/// <summary>
		/// Quantity available for the chosen card. When modifying, Create adds the line's own
		/// quantity back to current stock, e.g. stock 3 and line quantity 5 give 8, so the line may
		/// keep what it already took.
		/// </summary>
		private float dostepnaIlosc;

		/// <summary>
		/// Net average purchase price in PLN used by the below-cost warning; while it is 0 the
		/// warning can only fire for a negative discounted price.
		/// </summary>
		private decimal cenaZakupu;

		/// <summary>
		/// True when SetDefault used the rate remembered for this document kind; SaveData then
		/// writes the chosen rate back as the new default. Choosing a card resets it to false.
		/// </summary>
		private bool zapiszStawke;

		/// <summary>
		/// Set by Update when a correction line has no partner row with the same LP; it makes
		/// Korekta false so the line is edited as a plain one.
		/// </summary>
		private bool blokujKorekte;

		/// <summary>
		/// The constructor registers the unit and both VAT fields with SetSaveFields; SetDefault
		/// replaces that list for the special document kinds it tests.
		/// </summary>
		public EditorPozycja()
		{
			TableName = "POZYCJA";
			DescriptionColumnName = "NAZWA";
			ImageFileName = "kartoteki.png";

			cenyNetto = new Collection<DataFieldListItem>();
			cenyBrutto = new Collection<DataFieldListItem>();

			kalkulatorCen = new KalkulatorCen();

			editorDokument = null;

			wybranoKartoteke = false;
			dostepnaIlosc = 0;

			cenaZakupu = 0;

			zapiszStawke = false;

			blokujKorekte = false;

			SetSaveFields("JM_IDENTYFIKATOR, VAT_STAWKA, VAT_IDENTYFIKATOR");
		}

		/// <summary>
		/// Adds a VAT picker bound to column pole, listing rates from table VAT whose KRAJ is
		/// Polska or empty. For documents flagged by Dokument.Walutowy, rates of the payer's
		/// country are offered too; single quotes in the country are doubled so the name stays
		/// inside the SQL string literal.
		/// </summary>
		private void DodajPoleStawkiVAT(string pole)
		{
			if (!Dokument.Walutowy((Naglowek["ID_DOKUMENT"].AsLong)))
			{
				AddDataField("Stawka VAT", pole, "IDENTYFIKATOR", "IDENTYFIKATOR",
					"VAT",
					"KRAJ = 'Polska' OR KRAJ IS NULL OR KRAJ = ''",
					"",
					true, null, "", false);
			}
			else
			{
				AddDataField("Stawka VAT", pole, "IDENTYFIKATOR", "IDENTYFIKATOR",
					"VAT",
					"KRAJ = 'Polska' OR KRAJ IS NULL OR KRAJ = '' OR KRAJ = '" + Naglowek["PLATNIK_KRAJ"].AsString.Replace("'", "''") + "'",
					"",
					true, null, "", false);
			}
		}

		/// <summary>
		/// Builds the form. Debit notes (NotaObciazeniowa) get only a card, title and amount; other
		/// kinds get identity, unit and quantity, optional markup fields and a price block whose
		/// primary field depends on the kind. Corrections add a mirrored before-correction section,
		/// then marking and bookkeeping sections follow. On modify, stored prices are formatted and
		/// the card's price lists are reloaded so the price drop-downs are filled.
		/// </summary>
		public override void Create()
		{
			if (!Dokument.NotaObciazeniowa(Naglowek["ID_DOKUMENT"].AsLong))
			{
				if (!Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddSection("Dane towaru lub usługi");
				}
				else
				{
					AddSection("Dane po korekcie");
				}

				AddDataField("Kartoteka", "ID_KARTOTEKA", EditorFieldType.Integer);

				// The pick-from-list button is added only when Utils.IsCocoa; it writes the chosen
				// card id into ID_KARTOTEKA and calls Refresh.
				if (Utils.IsCocoa)
				{
					AddButton("Wybierz z listy", "kartoteki.png", delegate (object sender, EventArgs e)
					{
						BrowserKartoteki browserKartoteki = new BrowserKartoteki();

						if (Controller.BrowserOpen(browserKartoteki))
						{
							this["ID_KARTOTEKA"].Value = browserKartoteki.Row["ID_KARTOTEKA"];
							Refresh();
						}
					});
				}

				AddDataField("Nazwa towaru lub usługi", "NAZWA", EditorFieldType.Text, true);
				AddDataField("GTIN", "GTIN", EditorFieldType.String);
				AddDataField("Kod kreskowy", "EAN", EditorFieldType.String);
				// The caption of the KOD field comes from the Ogolne/Cecha setting.
				AddDataField(Settings.ReadString("Ogolne", "Cecha", ""), "KOD", EditorFieldType.String);
				AddDataField("PKWiU / CN", "PKWIU", EditorFieldType.String);
				AddDataField("PKOB", "PKOB", EditorFieldType.String);

				if (!Korekta)
				{
					AddSeparator("Miara i ilość");
				}
				else
				{
					AddSeparator("Miara i ilość po korekcie");
				}

				AddDataField("JM", "JM_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR",
					"JM", "", "IDENTYFIKATOR", false, typeof(BrowserJM), "IDENTYFIKATOR",
					!Dokument.DokumentProgram(Naglowek["ID_DOKUMENT"].AsLong));

				// The field type is offset from Decimal1 by the PrecyzjaJM setting, so PrecyzjaJM
				// 2 selects the type two positions after Decimal1 and the quantity precision
				// follows the configured decimals.
				AddDataField("Ilość", "ILOSC", (EditorFieldType)((int)EditorFieldType.Decimal1 +
					Settings.ReadInt("Ogolne", "PrecyzjaJM", 0)), true);

				// Markup fields appear when adding a line (JestWyliczanieMarzy) or modifying a
				// resale line (JestOdsprzedaz); both need warehouse sales, the AutoMarza setting,
				// an outgoing document and no correction.
				if (JestWyliczanieMarzy() || JestOdsprzedaz())
				{
					AddSeparator("Narzuty");
					AddDataField("Średnia cena z ostatnich dostaw [zł]", "SREDNIA_CENA_DOSTAW", IloscMiejscCena.EditorFieldType);
					AddDataField("Narzut [%]", "NARZUT_PROCENT", EditorFieldType.Currency);
					AddDataField("Narzut [zł]", "NARZUT_KWOTA", EditorFieldType.Currency);
					AddDataField("Marża [%]", "MARZA", EditorFieldType.Currency);
				}

				if (!Korekta)
				{
					AddSeparator("Ceny");
				}
				else
				{
					AddSeparator("Ceny po korekcie");
				}

				// For VAT-summary documents, WYLICZANIE 1 makes net the primary price and any
				// other value makes gross primary; the second price field appears only with the
				// NettoBrutto setting. Margin documents get a PLN purchase price plus a gross sale
				// price, reverse charge only net, and every other kind only gross.
				if (Dokument.JestZestawienieVAT(Naglowek["ID_DOKUMENT"].AsLong))
				{
					if (Naglowek["WYLICZANIE"].AsInt == 1)
					{
						AddDataField("Cena netto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
							"CENA", cenyNetto, true, null, true);
						DodajPoleStawkiVAT("VAT_IDENTYFIKATOR");

						if (Settings.ReadBool("Dokumenty", "NettoBrutto", false))
						{
							AddDataField("Cena brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
								"CENA_BRUTTO", cenyBrutto, true, null, true);
						}
					}
					else
					{
						AddDataField("Cena brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
							"CENA_BRUTTO", cenyBrutto, true, null, true);
						DodajPoleStawkiVAT("VAT_IDENTYFIKATOR");

						if (Settings.ReadBool("Dokumenty", "NettoBrutto", false))
						{
							AddDataField("Cena netto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
								"CENA", cenyNetto, true, null, true);
						}
					}
				}
				else if (Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddDataField("Cena zakupu brutto [zł]", "CENA_ZAKUPU", EditorFieldType.Currency);
					DodajPoleStawkiVAT("VAT_IDENTYFIKATOR");
					AddDataField("Cena sprzedaży brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]", "CENA_BRUTTO",
						cenyBrutto, true, null, true);
				}
				else if (Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddDataField("Cena netto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
						"CENA", cenyNetto, true, null, true);
				}
				else
				{
					AddDataField("Cena brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
						"CENA_BRUTTO", cenyBrutto, true, null, true);
				}

				AddDataField("Rabat [%]", "RABAT", EditorFieldType.Currency);

				if (Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddDataField("Fundusz promocji produktów rolno-spożywczych", "ID_POTRACENIE",
						"ID_POTRACENIE", "NAZWA", "POTRACENIE", "ID_NAGLOWEK = " + Naglowek.Id, "", false, null, "", false);
				}

				// Prices start empty rather than showing 0 when not modifying or when both stored
				// prices are 0; otherwise they are reformatted to IloscMiejscCena.LiczbaMiejsc
				// decimals.
				if (EditorMode != EditorMode.Modify || (this["CENA"].AsDecimal == 0 && this["CENA_BRUTTO"].AsDecimal == 0))
				{
					this["CENA"].Clear();
					this["CENA_BRUTTO"].Clear();
				}
				else
				{
					this["CENA"].Value = Utils.ToCurrencyString(this["CENA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
					this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(this["CENA_BRUTTO"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
				}

				if (Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
				{
					// The purchase price follows the same rule: empty on add or when 0, otherwise
					// reformatted.
					if (EditorMode != EditorMode.Modify || this["CENA_ZAKUPU"].AsDecimal == 0)
					{
						this["CENA_ZAKUPU"].Clear();
					}
					else
					{
						this["CENA_ZAKUPU"].Value = Utils.ToCurrencyString(this["CENA_ZAKUPU"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
					}
				}
			}
			else
			{
				// Debit notes show only a card, a title and an amount stored in CENA_BRUTTO.
				AddSection("Dane obciążenia");

				AddDataField("Kartoteka", "ID_KARTOTEKA", EditorFieldType.Integer);
				AddDataField("Tytuł obciążenia", "NAZWA", EditorFieldType.Text, true);
				AddDataField("Kwota obciążenia [" + Naglowek["WALUTA_SYMBOL"].AsString + "]", "CENA_BRUTTO",
					cenyBrutto, true, null, true);

				// Unlike the branch above, the amount is always formatted, so a new debit note
				// shows a formatted zero instead of an empty field.
				this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(this["CENA_BRUTTO"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
			}

			// The before-correction section mirrors the main fields with a KOREKTA_ prefix; Update
			// fills them by prefixing each column name of the paired row.
			if (Korekta)
			{
				AddSection("Dane przed korektą");

				AddDataField("Nazwa towaru lub usługi", "KOREKTA_NAZWA", EditorFieldType.Text, true);
				AddDataField("GTIN", "KOREKTA_GTIN", EditorFieldType.String);
				AddDataField("Kod kreskowy", "KOREKTA_EAN", EditorFieldType.String);
				AddDataField(Settings.ReadString("Ogolne", "Cecha", ""), "KOREKTA_KOD", EditorFieldType.String);
				AddDataField("PKWiU / CN", "KOREKTA_PKWIU", EditorFieldType.String);
				AddDataField("PKOB", "KOREKTA_PKOB", EditorFieldType.String);

				AddSeparator("Miara i ilość przed korektą");

				AddDataField("JM", "KOREKTA_JM_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR",
					"JM", "", "IDENTYFIKATOR", false, typeof(BrowserJM), "IDENTYFIKATOR", true);

				// The quantity before correction uses a plain Float field, not the precision-based
				// type of ILOSC.
				AddDataField("Ilość", "KOREKTA_ILOSC", EditorFieldType.Float, true);

				AddSeparator("Ceny przed korektą");

				// Here both net and gross fields are always shown for VAT-summary documents,
				// whatever NettoBrutto says; only their order follows WYLICZANIE.
				if (Dokument.JestZestawienieVAT(Naglowek["ID_DOKUMENT"].AsLong))
				{
					if (Naglowek["WYLICZANIE"].AsInt == 1)
					{
						AddDataField("Cena netto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
							"KOREKTA_CENA", cenyNetto, true, null, true);
						DodajPoleStawkiVAT("KOREKTA_VAT_IDENTYFIKATOR");
						AddDataField("Cena brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
							"KOREKTA_CENA_BRUTTO", cenyBrutto, true, null, true);
					}
					else
					{
						AddDataField("Cena brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
							"KOREKTA_CENA_BRUTTO", cenyBrutto, true, null, true);
						DodajPoleStawkiVAT("KOREKTA_VAT_IDENTYFIKATOR");
						AddDataField("Cena netto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
							"KOREKTA_CENA", cenyNetto, true, null, true);
					}
				}
				else if (Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddDataField("Cena zakupu brutto [zł]", "KOREKTA_CENA_ZAKUPU", EditorFieldType.Currency);
					DodajPoleStawkiVAT("KOREKTA_VAT_IDENTYFIKATOR");
					AddDataField("Cena sprzedaży brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
						"KOREKTA_CENA_BRUTTO", cenyBrutto, true, null, true);
				}
				else if (Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddDataField("Cena netto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
						"KOREKTA_CENA", cenyNetto, true, null, true);
				}
				else
				{
					AddDataField("Cena brutto [" + Naglowek["WALUTA_SYMBOL"].AsString + "]",
						"KOREKTA_CENA_BRUTTO", cenyBrutto, true, null, true);
				}

				AddDataField("Rabat [%]", "KOREKTA_RABAT", EditorFieldType.Currency);

				if (Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddDataField("Fundusz promocji produktów rolno-spożywczych", "KOREKTA_ID_POTRACENIE",
						"ID_POTRACENIE", "NAZWA", "POTRACENIE", "ID_NAGLOWEK = " + Naglowek.Id, "", false, null, "", false);
				}
			}

			AddSection("Oznaczenia");

			AddDataField("GTU", "GTU", new GTU(true), false);
			AddDataField("Procedura", "PROCEDURA", new Procedura(true), false);

			// The bookkeeping section is skipped only when JestPolaczenie and JestRyczalt are both
			// true and the document is not a sale; every other combination shows it.
			if ((Dokument.Sprzedaz(Naglowek["ID_DOKUMENT"].AsLong) && Ksiegowanie.JestRyczalt()) ||
			    !Ksiegowanie.JestRyczalt() || !Ksiegowanie.JestPolaczenie)
			{
				AddSection("Księgowanie");
			}

			// Lump-sum fields appear on sales when lump-sum mode is on or no connection exists;
			// their separator title is added only without a connection.
			if (Dokument.Sprzedaz(Naglowek["ID_DOKUMENT"].AsLong))
			{
				if (Ksiegowanie.JestRyczalt() || !Ksiegowanie.JestPolaczenie)
				{
					if (!Ksiegowanie.JestPolaczenie)
					{
						AddSeparator("Księgowanie do Ryczałtu");
					}

					AddDataField("Stawka ryczałtu", "RYCZALT_KOLUMNA", new StawkaRyczaltu(), false);
					AddDataField("Uwagi", "RYCZALT_UWAGI", EditorFieldType.String);
				}
			}

			// Ledger fields are shown when ledger mode is on or no connection exists: income
			// fields for sales, cost fields for purchase and margin documents.
			if (Ksiegowanie.JestKsiega() || !Ksiegowanie.JestPolaczenie)
			{
				if (Dokument.Sprzedaz(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddSeparator("Księgowanie przychodu do Księgi");
					AddDataField("Kolumna", "KSIEGA_KOLUMNA_PRZYCHOD", new KolumnaPrzychoduKsiega(), false);
					AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS_PRZYCHOD", EditorFieldType.String);
					AddDataField("Uwagi", "KSIEGA_UWAGI_PRZYCHOD", EditorFieldType.String);
				}

				if (Dokument.Zakup(Naglowek["ID_DOKUMENT"].AsLong) || Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
				{
					AddSeparator("Księgowanie kosztów do Księgi");
					AddDataField("Kolumna", "KSIEGA_KOLUMNA_ROZCHOD", new KolumnaRozchoduKsiega(), false);
					AddDataField("Opis zdarzenia gospodarczego", "KSIEGA_OPIS_ROZCHOD", EditorFieldType.String);
					AddDataField("Uwagi", "KSIEGA_UWAGI_ROZCHOD", EditorFieldType.String);
					AddDataField("Opis kosztu działalności bad.-rozw.", "KSIEGA_BADANIA_OPIS", EditorFieldType.String);
				}
			}

			// Outside corrections, the card field becomes a BrowserKartoteki dictionary lookup and
			// the auto-action field when AutoKartoteki is set or the warehouse-sale module is on.
			if (!Korekta)
			{
				if (Settings.ReadBool("Dokumenty", "AutoKartoteki", false) || Faktura.JestSprzedazMagazyn)
				{
					this["ID_KARTOTEKA"].Dictionary = typeof(BrowserKartoteki);
					this["ID_KARTOTEKA"].DictionaryField = "ID_KARTOTEKA";
					AutoActionFieldName = "ID_KARTOTEKA";
				}
			}

			// When modifying a warehouse-sale line with a card, available stock is current stock
			// plus this line's quantity and the purchase price is the card's last average net
			// purchase price; both feed ConditionalValidation.
			if (Faktura.JestSprzedazMagazyn && EditorMode == EditorMode.Modify && this["ID_KARTOTEKA"].AsLong != 0)
			{
				wybranoKartoteke = true;

				DataRow kartoteka = DataBase.TopSelect("*", "KARTOTEKA", "ID_KARTOTEKA = " +
					this["ID_KARTOTEKA"].AsLong, "", "");
				if (kartoteka != null)
				{
					dostepnaIlosc = Utils.ToFloat(kartoteka["STAN_AKTUALNY"]) + this["ILOSC"].AsFloat;
					cenaZakupu = Utils.ToDecimal(kartoteka["CENA_ZAKUPU_SREDNIA_OSTATNIA_NETTO"]);
				}
			}

			// On modify, rebuild the price lists from the card so the drop-downs show its four
			// levels. Conversion applies when the document currency differs from the home currency
			// configured in Ogolne/Waluta.
			if (EditorMode == EditorMode.Modify && this["ID_KARTOTEKA"].AsLong != 0)
			{
				DataRow kartoteka = DataBase.TopSelect("*", "KARTOTEKA", "ID_KARTOTEKA = " + this["ID_KARTOTEKA"].AsLong + "", "", "");
				if (kartoteka != null)
				{
					var przeliczajenieGdyPLN = (Waluta.IdentyfikatorWaluty(Settings.ReadInt("Ogolne", "Waluta", 0)) != Naglowek["WALUTA_IDENTYFIKATOR"].AsString);

					DodajCeneNetto(kartoteka["CENA1"], przeliczajenieGdyPLN);
					DodajCeneNetto(kartoteka["CENA2"], przeliczajenieGdyPLN);
					DodajCeneNetto(kartoteka["CENA3"], przeliczajenieGdyPLN);
					DodajCeneNetto(kartoteka["CENA4"], przeliczajenieGdyPLN);

					// For export, intra-community supply and reverse charge, the gross list is
					// filled from the net columns CENA1-4; other kinds use CENA_BRUTTO1-4.
					if (Dokument.Eksport(Naglowek["ID_DOKUMENT"].AsLong) ||
						Dokument.DostawaWewnatrzwspolnotowa(Naglowek["ID_DOKUMENT"].AsLong) ||
						Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong))
					{
						DodajCeneBrutto(kartoteka["CENA1"], przeliczajenieGdyPLN);
						DodajCeneBrutto(kartoteka["CENA2"], przeliczajenieGdyPLN);
						DodajCeneBrutto(kartoteka["CENA3"], przeliczajenieGdyPLN);
						DodajCeneBrutto(kartoteka["CENA4"], przeliczajenieGdyPLN);
					}
					else
					{
						DodajCeneBrutto(kartoteka["CENA_BRUTTO1"], przeliczajenieGdyPLN);
						DodajCeneBrutto(kartoteka["CENA_BRUTTO2"], przeliczajenieGdyPLN);
						DodajCeneBrutto(kartoteka["CENA_BRUTTO3"], przeliczajenieGdyPLN);
						DodajCeneBrutto(kartoteka["CENA_BRUTTO4"], przeliczajenieGdyPLN);
					}
				}
			}
		}

		/// <summary>
		/// Runs after an existing line is loaded outside correction mode. A line flagged
		/// DOTYCZY_DOKUMENTU aborts editing with a message. For resale, the delivery-price field is
		/// relabelled as the purchase price and set to this line's primary price times the header
		/// rate, e.g. net 10 at rate 4.5 gives 45 PLN. The ValueChanged call then recomputes markup
		/// from price and cost, which are equal, so markup and margin start at zero.
		/// </summary>
		private void AfterUpdate(long identity)
		{
			if (this["DOTYCZY_DOKUMENTU"].AsBoolean)
			{
				Abort("Nie można modyfikować dokumentu z poziomu edycji innego dokumentu.");
				return;
			}

			if (JestOdsprzedaz())
			{
				if (Naglowek["WYLICZANIE"].AsInt == 1)
				{
					this["SREDNIA_CENA_DOSTAW"].Caption = "Cena zakupu netto [zł]";
					this["SREDNIA_CENA_DOSTAW"].Value = this["CENA"].AsDecimal * Naglowek["WALUTA_KURS"].AsDecimal;
				}
				else
				{
					this["SREDNIA_CENA_DOSTAW"].Caption = "Cena zakupu brutto [zł]";
					this["SREDNIA_CENA_DOSTAW"].Value = this["CENA_BRUTTO"].AsDecimal * Naglowek["WALUTA_KURS"].AsDecimal;
				}

				ValueChanged(this["SREDNIA_CENA_DOSTAW"]);
			}
		}

		/// <summary>
		/// In a correction, a line is two POZYCJA rows sharing LP within the header. If the partner
		/// k is not ROZNICOWA, the requested row p is edited and k becomes the before-correction
		/// row; otherwise the roles swap. With no partner, blokujKorekte switches this editor to
		/// plain editing and AfterUpdate runs as for a normal line.
		/// </summary>
		public override void Update(long identity)
		{
			if (Korekta)
			{
				var p = DataBase.TopSelect("*", "POZYCJA", "ID_POZYCJA = " + identity, "", "");
				var k = DataBase.TopSelect("*", "POZYCJA", "ID_POZYCJA <> " + identity + " AND ID_NAGLOWEK = " + Naglowek.Id + " AND LP = " + Utils.ToInt(p["LP"]), "", "");

				if (k == null)
				{
					blokujKorekte = true;
					base.Update(identity);
					AfterUpdate(identity);
					return;
				}
				else if (!Utils.ToBool(k["ROZNICOWA"]))
				{
					pozycjaKorygowana = k;
					base.Update(Utils.ToLong(p["ID_POZYCJA"]));
				}
				else
				{
					pozycjaKorygowana = p;
					base.Update(Utils.ToLong(k["ID_POZYCJA"]));
				}

				// The copy and formatting run between LockNotify and UnlockNotify, the same
				// bracket ValueChanged places around its own writes.
				LockNotify();

				// Each column of the paired row goes to the field named KOREKTA_ plus that column
				// name, e.g. CENA to KOREKTA_CENA; both prices are then reformatted to the
				// configured decimals.
				foreach (DataColumn column in pozycjaKorygowana.Table.Columns)
				{
					this["KOREKTA_" + column.ColumnName].Value = pozycjaKorygowana[column.ColumnName];
				}

				this["KOREKTA_CENA"].Value = Utils.ToCurrencyString(this["KOREKTA_CENA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
				this["KOREKTA_CENA_BRUTTO"].Value = Utils.ToCurrencyString(this["KOREKTA_CENA_BRUTTO"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);

				UnlockNotify();
			}
			else
			{
				base.Update(identity);
				AfterUpdate(identity);
			}
		}

		/// <summary>
		/// For a sale that is neither intra-community nor reverse charge, to a payer whose country
		/// is not empty and not Polska (compared in upper case), looks up that country's basic
		/// (PODSTAWOWA) VAT rate and applies it. Returns true only when such a rate was found, so
		/// callers can fall back to their own default.
		/// </summary>
		private bool UstawStawkeVATKraju()
		{
			if (!Dokument.DostawaWewnatrzwspolnotowa(Naglowek["ID_DOKUMENT"].AsLong) &&
				!Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong) &&
				Dokument.Sprzedaz(Naglowek["ID_DOKUMENT"].AsLong) &&
				Naglowek["PLATNIK_KRAJ"].AsString.ToUpper() != "POLSKA" &&
				Naglowek["PLATNIK_KRAJ"].AsString.ToUpper() != "")
			{
				var stawka = DataBase.TopSelect("*", "VAT",
					"PODSTAWOWA = TRUE AND KRAJ LIKE '" + Naglowek["PLATNIK_KRAJ"].AsString.Replace("'", "''") + "'",
					"", "");

				if (stawka != null)
				{
					this["VAT_IDENTYFIKATOR"].Value = stawka["IDENTYFIKATOR"];
					this["VAT_STAWKA"].Value = stawka["STAWKA"];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Fills a new line: next LP, header multiplier, zero prices, payer discount, quantity 1
		/// and timestamp, then picks VAT by document kind.
		/// </summary>
		protected override void SetDefault()
		{
			// LP is one more than the highest LP among non-component lines of this header, so
			// component lines (SKLADNIK true) use no numbers; e.g. lines numbered 1 to 3 give 4.
			this["LP"].Value = (Utils.ToInt(DataFunctions.Max("LP", "POZYCJA",
				"(SKLADNIK = FALSE OR SKLADNIK IS NULL) AND ID_NAGLOWEK = " + this["ID_NAGLOWEK"].AsLong)) + 1);
			this["MNOZNIK"].Value = Naglowek["MNOZNIK"].AsInt;
			this["ROZNICOWA"].Value = false;
			// DODANY and NIEUWZGLEDNIANY both take the Dokument.Koncowa flag of the document kind.
			this["DODANY"].Value = Dokument.Koncowa(Naglowek["ID_DOKUMENT"].AsLong);
			this["CENA"].Value = Utils.ToCurrencyString(0, IloscMiejscCena.LiczbaMiejsc);
			this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(0, IloscMiejscCena.LiczbaMiejsc);

			// The payer's discount is copied only when it is positive.
			if (Naglowek["PLATNIK_RABAT"].AsFloat > 0)
			{
				this["RABAT"].Value = Naglowek["PLATNIK_RABAT"].AsFloat;
			}

			this["ILOSC"].Value = Utils.ToFloatString(1, Settings.ReadInt("Ogolne", "PrecyzjaJM", 0));
			this["CZAS_DODANIA"].Value = Now;
			this["NIEUWZGLEDNIANY"].Value = Dokument.Koncowa(Naglowek["ID_DOKUMENT"].AsLong);

			// Document kinds are tested in order and the first match wins. Each special kind
			// narrows SetSaveFields to JM_IDENTYFIKATOR, or to nothing for debit notes, dropping
			// the VAT fields the constructor listed. UstawVAT tries three spellings of an
			// identifier and falls back to the first one with the given rate.
			if (Dokument.Eksport(Naglowek["ID_DOKUMENT"].AsLong))
			{
				SetSaveFields("JM_IDENTYFIKATOR");
				UstawVAT("0 EX", "0 ex", "0% exp", 0);
			}
			else if (Dokument.DostawaWewnatrzwspolnotowa(Naglowek["ID_DOKUMENT"].AsLong))
			{
				SetSaveFields("JM_IDENTYFIKATOR");
				// Intra-community supply reuses the rate that SaveData remembered in the
				// EditorPozycja settings.
				this["VAT_IDENTYFIKATOR"].Value = Settings.ReadString("EditorPozycja", "WDT_VAT_IDENTYFIKATOR", "");
				this["VAT_STAWKA"].Value = Settings.ReadFloat("EditorPozycja", "WDT_VAT_STAWKA", 0);
			}
			else if (Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong))
			{
				SetSaveFields("JM_IDENTYFIKATOR");
				UstawVAT("o.o.", "oo.", "oo", 0);
			}
			else if (Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong))
			{
				SetSaveFields("JM_IDENTYFIKATOR");
				// The RR rate comes from Dokument.StawkaVATRR in three spellings; the fallback
				// numeric rate is that same value converted to decimal.
				UstawVAT(Dokument.StawkaVATRR() + "%", Dokument.StawkaVATRR() + " %", Dokument.StawkaVATRR(), Utils.ToDecimal(Dokument.StawkaVATRR()));
			}
			else if (Dokument.NotaObciazeniowa(Naglowek["ID_DOKUMENT"].AsLong))
			{
				SetSaveFields("");
				UstawVAT("n.p.", "np.", "np", 0);
				// Debit notes have no unit, so JM_IDENTYFIKATOR is set to a database null.
				this["JM_IDENTYFIKATOR"].Value = DBNull.Value;
			}
			else if (Dokument.Rachunek(Naglowek["ID_DOKUMENT"].AsLong))
			{
				SetSaveFields("JM_IDENTYFIKATOR");
				UstawVAT("z.w.", "zw.", "zw", 0);
			}
			else
			{
				// Ordinary kinds take the payer-country rate if found, otherwise the rate last
				// saved for this kind under VAT_IDENTYFIKATOR.<ID_DOKUMENT>, defaulting to 23%;
				// zapiszStawke then makes SaveData update that stored default.
				if (!UstawStawkeVATKraju())
				{
					this["VAT_IDENTYFIKATOR"].Value = Settings.ReadString("EditorDokument", "VAT_IDENTYFIKATOR." +
						Naglowek["ID_DOKUMENT"].AsLong.ToString(), "23%");
					this["VAT_STAWKA"].Value = Settings.ReadFloat("EditorDokument", "VAT_STAWKA." +
						Naglowek["ID_DOKUMENT"].AsLong.ToString(), 23);
					zapiszStawke = true;
				}
			}
		}

		/// <summary>
		/// Formats one card price, appends it to cenyNetto unless cena is null, and returns the
		/// text so ValueChanged can pick one price level. With conversion the price is rescaled as
		/// price * KursKartoteka / WALUTA_KURS, e.g. 100 * 1 / 4 = 25.00; if either rate is 0 the
		/// result is a formatted zero.
		/// </summary>
		private string DodajCeneNetto(object cena, bool przeliczaj)
		{
			string wartosc;

			if (przeliczaj)
			{
				if (Naglowek["WALUTA_KURS"].AsDecimal != 0 && Naglowek.KursKartoteka != 0)
				{
					wartosc = Utils.ToCurrencyString(Utils.ToDecimal(cena) * Naglowek.KursKartoteka /
						Naglowek["WALUTA_KURS"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
				}
				else
				{
					wartosc = Utils.ToCurrencyString(0, IloscMiejscCena.LiczbaMiejsc);
				}
			}
			else
			{
				wartosc = Utils.ToCurrencyString(cena, IloscMiejscCena.LiczbaMiejsc);
			}

			if (cena != null)
			{
				cenyNetto.Add(new DataFieldListItem(wartosc, wartosc));
			}

			return wartosc;
		}

		/// <summary>
		/// Gross twin of DodajCeneNetto: same conversion and zero-rate rule, but the item goes to
		/// cenyBrutto.
		/// </summary>
		private string DodajCeneBrutto(object cena, bool przeliczaj)
		{
			string wartosc;

			if (przeliczaj)
			{
				if (Naglowek["WALUTA_KURS"].AsDecimal != 0 && Naglowek.KursKartoteka != 0)
				{
					wartosc = Utils.ToCurrencyString(Utils.ToDecimal(cena) * Naglowek.KursKartoteka /
						Naglowek["WALUTA_KURS"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
				}
				else
				{
					wartosc = Utils.ToCurrencyString(0, IloscMiejscCena.LiczbaMiejsc);
				}
			}
			else
			{
				wartosc = Utils.ToCurrencyString(cena, IloscMiejscCena.LiczbaMiejsc);
			}

			if (cena != null)
			{
				cenyBrutto.Add(new DataFieldListItem(wartosc, wartosc));
			}

			return wartosc;
		}

		/// <summary>
		/// Selects a VAT row matching the given identifiers and copies its rate and identifier;
		/// when none is found it uses stawka and id1. The identifiers go into the SQL text
		/// unescaped, and callers pass fixed literals or the RR rate.
		/// </summary>
		private void UstawVAT(string id1, string id2, string id3, decimal stawka)
		{
			DataRow vat = DataBase.TopSelect("*", "VAT", "STAWKA = 0 AND IDENTYFIKATOR = '" + id1 +
				"' OR IDENTYFIKATOR = '" + id2 + "' OR IDENTYFIKATOR = '" + id3 + "'", "", "");
			
			if (vat != null)
			{
				this["VAT_STAWKA"].Value = vat["STAWKA"];
				this["VAT_IDENTYFIKATOR"].Value = vat["IDENTYFIKATOR"];
			}
			else
			{
				this["VAT_STAWKA"].Value = stawka;
				this["VAT_IDENTYFIKATOR"].Value = id1;
			}
		}

		/// <summary>
		/// Runs after the base handler for one changed field. Choosing a card fills VAT, prices,
		/// descriptive and bookkeeping fields and, for warehouse sales, stock and cost data; a VAT
		/// or price edit recomputes the opposite price; correction mode does the same for the
		/// KOREKTA_ fields. Last, when markup fields exist, a markup or margin edit sets the price,
		/// and all three markup values are recomputed from price and cost.
		/// </summary>
		protected override void ValueChanged(EditorField editorField)
		{
			base.ValueChanged(editorField);

			if (editorField.ColumnName == "ID_KARTOTEKA" && editorField.AsLong != 0)
			{
				DataRow info = null, historiaWarunkow = null;

				// Looking up earlier prices requires a counterparty on the header.
				if (Naglowek["ID_KONTRAHENT"].AsLong != 0)
				{
					// In a warehouse sale on an outgoing document, stored terms (WARUNKI) for this
					// counterparty and card take priority over prices from earlier documents.
					if (Faktura.JestSprzedazMagazyn && Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong))
					{
						historiaWarunkow = DataBase.TopSelect("*", "WARUNKI",
							"ID_KONTRAHENT = " + Naglowek["ID_KONTRAHENT"].AsLong +
								" AND ID_KARTOTEKA = " + this["ID_KARTOTEKA"].AsLong, "", "");
					}

					if (historiaWarunkow == null)
					{
						// dokumentyZakupu collects a comma-separated list of ID_DOKUMENT values to
						// search for the last price. The warehouse branch runs only if the
						// VAT-invoice branch left it empty; there, an incoming document with
						// OstatniaCenaZakupu overwrites the outgoing choice.
						string dokumentyZakupu = "";

						if (Faktura.JestFakturaVAT)
						{
							if (Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong) || Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong))
							{
								if (Settings.ReadBool("Dokumenty", "OstatniaCenaSprzedazy", false))
								{
									dokumentyZakupu = Dokument.DokumentySprzedazy() + ", 24, 60, 16";
								}
							}
						}
						if (Faktura.JestSprzedazMagazyn && dokumentyZakupu == "")
						{
							if (Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong) && Settings.ReadBool("Dokumenty", "OstatniaCenaSprzedazy", false))
							{
								dokumentyZakupu = Dokument.DokumentySprzedazy() + ", 24, 60";
							}
							if (Dokument.Przychod(Naglowek["ID_DOKUMENT"].AsLong) && Settings.ReadBool("Dokumenty", "OstatniaCenaZakupu", false))
							{
								dokumentyZakupu = Dokument.DokumentyZakupu() + ", 25, 70";
							}
						}
						if (!string.IsNullOrEmpty(dokumentyZakupu))
						{
							// Newest line, ordered by the header's DATA_SPRZEDAZY descending, for
							// the same card and currency, on another header where the counterparty
							// is buyer or payer, skipping component lines.
							info = DataBase.TopSelect("P.*", "POZYCJA P LEFT OUTER JOIN NAGLOWEK N ON N.ID_NAGLOWEK = P.ID_NAGLOWEK",
								"(P.SKLADNIK = FALSE OR P.SKLADNIK IS NULL) AND N.WALUTA_IDENTYFIKATOR = '" + Naglowek["WALUTA_IDENTYFIKATOR"].AsString.Replace("'", "''") + "' AND (N.ID_KONTRAHENT = " +
								Naglowek["ID_KONTRAHENT"].AsLong + " OR N.ID_PLATNIK = " + Naglowek["ID_KONTRAHENT"].AsLong + ") AND P.ID_KARTOTEKA = " +
								this["ID_KARTOTEKA"].AsLong + " AND N.ID_DOKUMENT IN (" + dokumentyZakupu + ") AND N.ID_NAGLOWEK <> " +
								Naglowek["ID_NAGLOWEK"].AsLong, "N.DATA_SPRZEDAZY DESC", "");
						}
					}
				}

				// Card row joined to its unit and VAT identifiers; if the card id does not exist,
				// nothing below runs.
				DataRow kartoteka = DataBase.TopSelect("K.*, J.IDENTYFIKATOR AS JM, V.STAWKA, V.IDENTYFIKATOR AS VAT_IDENTYFIKATOR",
					"(KARTOTEKA K LEFT OUTER JOIN JM J ON J.ID_JM = K.ID_JM) LEFT OUTER JOIN VAT V ON V.ID_VAT = K.ID_VAT",
					"K.ID_KARTOTEKA = " + editorField.AsLong, "", "");

				if (kartoteka != null)
				{
					// The lists are rebuilt for the new card so prices of the previous card are no
					// longer offered.
					cenyNetto.Clear();
					cenyBrutto.Clear();

					bool przeliczajenieGdyPLN = (Waluta.IdentyfikatorWaluty(Settings.ReadInt("Ogolne", "Waluta", 0))
						!= Naglowek["WALUTA_IDENTYFIKATOR"].AsString);

					if (Dokument.Eksport(Naglowek["ID_DOKUMENT"].AsLong))
					{
						SetSaveFields("JM_IDENTYFIKATOR");
						UstawVAT("0 EX", "0 ex", "0% exp", 0);
					}
					else if (Dokument.DostawaWewnatrzwspolnotowa(Naglowek["ID_DOKUMENT"].AsLong))
					{
						// Intra-community: cards with ID_KARTOTEKA_KATEGORIA 2 or flagged USLUGA
						// get the np II rate, the others the 0 WDT spellings.
						if (Utils.ToLong(kartoteka["ID_KARTOTEKA_KATEGORIA"]) == 2 || Utils.ToBool(kartoteka["USLUGA"]))
							UstawVAT("np II", "np II", "np II", 0);
						else
							UstawVAT("0 WDT", "0 wdt", "0% wdt", 0);
					}
					else if (Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong))
					{
						UstawVAT("o.o.", "oo.", "oo", 0);
					}
					else if (Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong))
					{
						// The card's VAT identifier gets a trailing % if it lacks one, e.g. 7
						// becomes 7%, then is compared with the three RR spellings. On a mismatch
						// the user decides whether to keep the card's rate or apply the RR rate;
						// on a match nothing is set here, so the RR rate from SetDefault stays.
						string vatKartoteka = kartoteka["VAT_IDENTYFIKATOR"].ToString();
						if (vatKartoteka.Length > 0 && vatKartoteka[vatKartoteka.Length - 1] != '%')
							vatKartoteka += '%';
						if (vatKartoteka != Dokument.StawkaVATRR() + "%" && vatKartoteka != Dokument.StawkaVATRR() + " %" && vatKartoteka != Dokument.StawkaVATRR())
						{
							if (Controller.QuestionYesNo("Wybrano towar ze stawką VAT " + vatKartoteka + ". Obowiązującą stawką na fakturach VAT-RR jest " + Dokument.StawkaVATRR() + "%. Czy na pewno zastosować stawkę " + vatKartoteka + "?"))
							{
								this["VAT_STAWKA"].Value = kartoteka["STAWKA"];
								this["VAT_IDENTYFIKATOR"].Value = kartoteka["VAT_IDENTYFIKATOR"];
							}
							else
								UstawVAT(Dokument.StawkaVATRR() + "%", Dokument.StawkaVATRR() + " %", Dokument.StawkaVATRR(), Utils.ToDecimal(Dokument.StawkaVATRR()));
						}
					}
					else if (Dokument.Rachunek(Naglowek["ID_DOKUMENT"].AsLong))
					{
						UstawVAT("z.w.", "zw.", "zw", 0);
					}
					else if (Dokument.NotaObciazeniowa(Naglowek["ID_DOKUMENT"].AsLong))
					{
						UstawVAT("n.p.", "np.", "np", 0);
					}
					else
					{
						// Ordinary kinds take the card's VAT first; a basic rate of the payer's
						// country may then override it.
						this["VAT_STAWKA"].Value = kartoteka["STAWKA"];
						this["VAT_IDENTYFIKATOR"].Value = kartoteka["VAT_IDENTYFIKATOR"];

						UstawStawkeVATKraju();
					}
					// A rate taken from a card is never saved back as the kind's default.
					zapiszStawke = false;

					var cena1 = DodajCeneNetto(kartoteka["CENA1"], przeliczajenieGdyPLN);
					var cena2 = DodajCeneNetto(kartoteka["CENA2"], przeliczajenieGdyPLN);
					var cena3 = DodajCeneNetto(kartoteka["CENA3"], przeliczajenieGdyPLN);
					var cena4 = DodajCeneNetto(kartoteka["CENA4"], przeliczajenieGdyPLN);

					string cenaBrutto1, cenaBrutto2, cenaBrutto3, cenaBrutto4;

					if (Dokument.Eksport(Naglowek["ID_DOKUMENT"].AsLong) ||
						Dokument.DostawaWewnatrzwspolnotowa(Naglowek["ID_DOKUMENT"].AsLong) ||
						Dokument.OdwrotneObciazenie(Naglowek["ID_DOKUMENT"].AsLong))
					{
						cenaBrutto1 = DodajCeneBrutto(kartoteka["CENA1"], przeliczajenieGdyPLN);
						cenaBrutto2 = DodajCeneBrutto(kartoteka["CENA2"], przeliczajenieGdyPLN);
						cenaBrutto3 = DodajCeneBrutto(kartoteka["CENA3"], przeliczajenieGdyPLN);
						cenaBrutto4 = DodajCeneBrutto(kartoteka["CENA4"], przeliczajenieGdyPLN);
					}
					else
					{
						cenaBrutto1 = DodajCeneBrutto(kartoteka["CENA_BRUTTO1"], przeliczajenieGdyPLN);
						cenaBrutto2 = DodajCeneBrutto(kartoteka["CENA_BRUTTO2"], przeliczajenieGdyPLN);
						cenaBrutto3 = DodajCeneBrutto(kartoteka["CENA_BRUTTO3"], przeliczajenieGdyPLN);
						cenaBrutto4 = DodajCeneBrutto(kartoteka["CENA_BRUTTO4"], przeliczajenieGdyPLN);
					}

					string cena, cenaBrutto;

					// PLATNIK_CENA picks the payer's price level 1 to 4, and any other value falls
					// back to level 1; e.g. 3 picks cena3 and cenaBrutto3.
					switch (Naglowek["PLATNIK_CENA"].AsInt)
					{
						case 1:
							cena = cena1;
							cenaBrutto = cenaBrutto1;
							break;
						case 2:
							cena = cena2;
							cenaBrutto = cenaBrutto2;
							break;
						case 3:
							cena = cena3;
							cenaBrutto = cenaBrutto3;
							break;
						case 4:
							cena = cena4;
							cenaBrutto = cenaBrutto4;
							break;
						default:
							cena = cena1;
							cenaBrutto = cenaBrutto1;
							break;
					}

					// Priority: stored terms, then the last document price, then the card level
					// for outgoing documents; other documents start with empty prices. Stored
					// terms set only the primary price given by WYLICZANIE. A last price sets the
					// primary price, derives the other with the current VAT rate and copies the
					// discount.
					if (historiaWarunkow != null)
					{
						if (Naglowek["WYLICZANIE"].AsInt == 1)
						{
							this["CENA"].Value = Utils.ToCurrencyString(historiaWarunkow["CENA_NETTO"], IloscMiejscCena.LiczbaMiejsc);
						}
						else
						{
							this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(historiaWarunkow["CENA_BRUTTO"], IloscMiejscCena.LiczbaMiejsc);
						}
					}
					else if (info != null)
					{
						if (Naglowek["WYLICZANIE"].AsInt == 1)
						{
							this["CENA"].Value = Utils.ToCurrencyString(info["CENA"], IloscMiejscCena.LiczbaMiejsc);
							this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(kalkulatorCen.ObliczBruttoOdNetto(this["CENA"].AsDecimal,
								this["VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc), IloscMiejscCena.LiczbaMiejsc);
						}
						else
						{
							this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(info["CENA_BRUTTO"], IloscMiejscCena.LiczbaMiejsc);
							this["CENA"].Value = Utils.ToCurrencyString(kalkulatorCen.ObliczNettoOdBrutto(this["CENA_BRUTTO"].AsDecimal,
								this["VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc), IloscMiejscCena.LiczbaMiejsc);
						}
						
						this["RABAT"].Value = info["RABAT"];
					}
					else if (Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong))
					{
						this["CENA"].Value = cena;
						this["CENA_BRUTTO"].Value = cenaBrutto;
					}
					else
					{
						this["CENA"].Value = "";
						this["CENA_BRUTTO"].Value = "";
					}

					// Descriptive and marking fields are copied for every kind except debit notes;
					// bookkeeping fields, USLUGA and SKLADNIKI are always copied.
					this["NAZWA"].Value = kartoteka["NAZWA"];

					if (!Dokument.NotaObciazeniowa(Naglowek["ID_DOKUMENT"].AsLong))
					{
						this["GTIN"].Value = kartoteka["GTIN"];
						this["KOD"].Value = kartoteka["KOD"];
						this["EAN"].Value = kartoteka["EAN"];
						this["PKWIU"].Value = kartoteka["PKWIU"];
						this["PKOB"].Value = kartoteka["PKOB"];
						this["JM_IDENTYFIKATOR"].Value = kartoteka["JM"];
						this["GTU"].Value = kartoteka["GTU"];
						this["PROCEDURA"].Value = kartoteka["PROCEDURA"];
					}

					this["RYCZALT_KOLUMNA"].Value = kartoteka["RYCZALT_KOLUMNA"];
					this["RYCZALT_UWAGI"].Value = kartoteka["RYCZALT_UWAGI"];
					this["KSIEGA_KOLUMNA_PRZYCHOD"].Value = kartoteka["KSIEGA_KOLUMNA_PRZYCHOD"];
					this["KSIEGA_OPIS_PRZYCHOD"].Value = kartoteka["KSIEGA_OPIS_PRZYCHOD"];
					this["KSIEGA_UWAGI_PRZYCHOD"].Value = kartoteka["KSIEGA_UWAGI_PRZYCHOD"];
					this["KSIEGA_KOLUMNA_ROZCHOD"].Value = kartoteka["KSIEGA_KOLUMNA_ROZCHOD"];
					this["KSIEGA_OPIS_ROZCHOD"].Value = kartoteka["KSIEGA_OPIS_ROZCHOD"];
					this["KSIEGA_UWAGI_ROZCHOD"].Value = kartoteka["KSIEGA_UWAGI_ROZCHOD"];
					this["KSIEGA_BADANIA_OPIS"].Value = kartoteka["KSIEGA_BADANIA_OPIS"];
					this["USLUGA"].Value = kartoteka["USLUGA"];
					this["SKLADNIKI"].Value = kartoteka["SKLADNIKI"];

					// For RR invoices, a card linked to a fund gets the deduction (POTRACENIE) of
					// this header whose name matches that fund's name.
					if (Dokument.FakturaRR(Naglowek["ID_DOKUMENT"].AsLong) && Utils.ToLong(kartoteka["ID_FUNDUSZ"]) != 0)
					{
						this["ID_POTRACENIE"].Value = DataBase.SimpleSelect("P.ID_POTRACENIE", "POTRACENIE P LEFT OUTER JOIN FUNDUSZ F ON P.NAZWA = F.NAZWA",
							DataFunctions.And(DataFunctions.WhereEquals("F.ID_FUNDUSZ", Utils.ToLong(kartoteka["ID_FUNDUSZ"])),
							DataFunctions.WhereEquals("P.ID_NAGLOWEK", this["ID_NAGLOWEK"].AsLong)));
					}

					// In a warehouse sale on an outgoing document, current stock is recorded.
					// Outside corrections, cost data for goods that are neither service nor
					// composite come from MagazynNaDzien, computed for the header's sale date with
					// the card and header ids.
					if (Faktura.JestSprzedazMagazyn && Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong))
					{
						wybranoKartoteke = true;
						dostepnaIlosc = Utils.ToFloat(kartoteka["STAN_AKTUALNY"]);
						if (!Korekta)
						{
							bool wyliczyc = false;
							if (!this["USLUGA"].AsBoolean && !this["SKLADNIKI"].AsBoolean)
							{
								MagazynNaDzien magazynNaDzien = new MagazynNaDzien();
								Kartoteka kartotekaWMagazynie = magazynNaDzien.Oblicz(Naglowek["DATA_SPRZEDAZY"].AsDateTime,
									this["ID_KARTOTEKA"].AsLong, Naglowek.Id);
								if (kartotekaWMagazynie != null)
								{
									// SREDNIA_CENA_DOSTAW takes the net or gross delivery average
									// as WYLICZANIE says, while cenaZakupu always takes the net
									// one. The quantity caption shows dostepnaIlosc formatted to
									// PrecyzjaJM decimals.
									if (Naglowek["WYLICZANIE"].AsInt == 1)
										this["SREDNIA_CENA_DOSTAW"].Value = kartotekaWMagazynie.SredniaDostawNetto;
									else
										this["SREDNIA_CENA_DOSTAW"].Value = kartotekaWMagazynie.SredniaDostawBrutto;
									cenaZakupu = kartotekaWMagazynie.SredniaDostawNetto;
									this["ILOSC"].Caption = "Ilość (maks. " + Utils.ToCurrencyString(dostepnaIlosc,
										Settings.ReadInt("Ogolne", "PrecyzjaJM", 0)) + ")";
									// Markup can only be calculated when BylPrzychod reports an
									// earlier receipt.
									wyliczyc = kartotekaWMagazynie.BylPrzychod;
								}
							}
							// Without a cost basis the markup fields are cleared, the caption
							// reset and cenaZakupu zeroed, which keeps the below-cost warning from
							// firing for non-negative prices.
							if (!wyliczyc)
							{
								LockNotify();
								this["SREDNIA_CENA_DOSTAW"].Clear();
								this["NARZUT_PROCENT"].Clear();
								this["NARZUT_KWOTA"].Clear();
								this["MARZA"].Clear();
								this["ILOSC"].Caption = "Ilość";
								UnlockNotify();
								cenaZakupu = 0;
							}
							else if (info == null && historiaWarunkow == null && Utils.ToDecimal(kartoteka["NARZUT"]) > 0)
							{
								this["NARZUT_PROCENT"].Value = kartoteka["NARZUT"];
							}

							// The markup fields are enabled only when a cost basis exists.
							this["SREDNIA_CENA_DOSTAW"].Enabled = wyliczyc;
							this["NARZUT_PROCENT"].Enabled = wyliczyc;
							this["NARZUT_KWOTA"].Enabled = wyliczyc;
							this["MARZA"].Enabled = wyliczyc;
						}
					}
				}
			}
			else if (editorField.ColumnName == "VAT_IDENTYFIKATOR")
			{
				// The rate is read by identifier; re-running the handler for the primary price
				// field then makes the other price follow the new rate.
				this["VAT_STAWKA"].Value = DataBase.SimpleSelect("STAWKA", "VAT",
					DataFunctions.WhereEquals("IDENTYFIKATOR", this["VAT_IDENTYFIKATOR"].AsString));
				if (Naglowek["WYLICZANIE"].AsInt == 1)
				{
					ValueChanged(this["CENA"]);
				}
				else
				{
					ValueChanged(this["CENA_BRUTTO"]);
				}
			}
			else if (editorField.ColumnName == "CENA")
			{
				// Net edited: it is reformatted and gross is derived from it with the current
				// rate; both writes sit between LockNotify and UnlockNotify.
				LockNotify();
				this["CENA"].Value = Utils.ToCurrencyString(this["CENA"].Value, IloscMiejscCena.LiczbaMiejsc);
				this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(kalkulatorCen.ObliczBruttoOdNetto(this["CENA"].AsDecimal,
					this["VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc), IloscMiejscCena.LiczbaMiejsc);
				UnlockNotify();
			}
			else if (editorField.ColumnName == "CENA_BRUTTO")
			{
				// Gross edited: the mirror of the net case, deriving net from gross.
				LockNotify();
				this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(this["CENA_BRUTTO"].Value, IloscMiejscCena.LiczbaMiejsc);
				this["CENA"].Value = Utils.ToCurrencyString(kalkulatorCen.ObliczNettoOdBrutto(this["CENA_BRUTTO"].AsDecimal,
					this["VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc), IloscMiejscCena.LiczbaMiejsc);
				UnlockNotify();
			}
			else if (Korekta)
			{
				// Correction mode repeats the VAT and price handling for the before-correction
				// fields.
				if (editorField.ColumnName == "KOREKTA_VAT_IDENTYFIKATOR")
				{
					this["KOREKTA_VAT_STAWKA"].Value = DataBase.SimpleSelect("STAWKA", "VAT",
						DataFunctions.WhereEquals("IDENTYFIKATOR", this["KOREKTA_VAT_IDENTYFIKATOR"].AsString));

					if (Naglowek["WYLICZANIE"].AsInt == 1)
					{
						ValueChanged(this["KOREKTA_CENA"]);
					}
					else
					{
						ValueChanged(this["KOREKTA_CENA_BRUTTO"]);
					}
				}
				else if (editorField.ColumnName == "KOREKTA_CENA")
				{
					LockNotify();
					this["KOREKTA_CENA"].Value = Utils.ToCurrencyString(this["KOREKTA_CENA"].Value, IloscMiejscCena.LiczbaMiejsc);
					this["KOREKTA_CENA_BRUTTO"].Value = Utils.ToCurrencyString(kalkulatorCen.ObliczBruttoOdNetto(this["KOREKTA_CENA"].AsDecimal,
						this["KOREKTA_VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc), IloscMiejscCena.LiczbaMiejsc);
					UnlockNotify();
				}
				else if (editorField.ColumnName == "KOREKTA_CENA_BRUTTO")
				{
					LockNotify();
					this["KOREKTA_CENA_BRUTTO"].Value = Utils.ToCurrencyString(this["KOREKTA_CENA_BRUTTO"].Value, IloscMiejscCena.LiczbaMiejsc);
					
					// For margin documents the before-correction net is computed from gross minus
					// the purchase price; e.g. gross 150 and purchase 100 pass 50 to the
					// calculator.
					if (Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
					{
						this["KOREKTA_CENA"].Value = Utils.ToCurrencyString(kalkulatorCen.ObliczNettoOdBrutto(this["KOREKTA_CENA_BRUTTO"].AsDecimal -
							this["KOREKTA_CENA_ZAKUPU"].AsDecimal, this["KOREKTA_VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc), IloscMiejscCena.LiczbaMiejsc);
					}
					else
					{
						this["KOREKTA_CENA"].Value = Utils.ToCurrencyString(kalkulatorCen.ObliczNettoOdBrutto(this["KOREKTA_CENA_BRUTTO"].AsDecimal,
							this["KOREKTA_VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc), IloscMiejscCena.LiczbaMiejsc);
					}

					UnlockNotify();
				}
			}

			if (JestWyliczanieMarzy() || JestOdsprzedaz())
			{
				// A zero header rate is treated as 1 to avoid division by zero. The delivery
				// average is in PLN while prices are in the document currency, hence the division
				// by kurs.
				decimal kurs = Naglowek["WALUTA_KURS"].AsDecimal;

				if (kurs == 0)
				{
					kurs = 1;
				}

				// Markup percent: price = cost / kurs * (1 + p / 100); e.g. cost 80, kurs 1 and
				// 25% give 100.00.
				if (editorField.ColumnName == "NARZUT_PROCENT")
				{
					if (Naglowek["WYLICZANIE"].AsInt == 1)
					{
						this["CENA"].Value = Utils.ToCurrencyString(this["SREDNIA_CENA_DOSTAW"].AsDecimal / kurs *
							(1 + this["NARZUT_PROCENT"].AsDecimal / 100), IloscMiejscCena.LiczbaMiejsc);
					}
					else
					{
						this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(this["SREDNIA_CENA_DOSTAW"].AsDecimal / kurs *
							(1 + this["NARZUT_PROCENT"].AsDecimal / 100), IloscMiejscCena.LiczbaMiejsc);
					}
				}
				else if (editorField.ColumnName == "NARZUT_KWOTA")
				{
					// Markup amount: price = (cost + amount) / kurs; e.g. cost 80 plus 20 at kurs
					// 4 gives 25.00.
					if (Naglowek["WYLICZANIE"].AsInt == 1)
					{
						this["CENA"].Value = Utils.ToCurrencyString((this["SREDNIA_CENA_DOSTAW"].AsDecimal + this["NARZUT_KWOTA"].AsDecimal)
							/ kurs, IloscMiejscCena.LiczbaMiejsc);
					}
					else
					{
						this["CENA_BRUTTO"].Value = Utils.ToCurrencyString((this["SREDNIA_CENA_DOSTAW"].AsDecimal + this["NARZUT_KWOTA"].AsDecimal)
							/ kurs, IloscMiejscCena.LiczbaMiejsc);
					}
				}
				else if (editorField.ColumnName == "MARZA")
				{
					// Margin is capped at 99.99 so the divisor 1 - m / 100 never reaches zero or
					// turns negative; price = cost / kurs / (1 - m / 100), e.g. cost 80 and 20%
					// give 100.00.
					decimal marzaW = this["MARZA"].AsDecimal;
					if (marzaW >= 100)
					{
						marzaW = 99.99M;
					}

					if (Naglowek["WYLICZANIE"].AsInt == 1)
					{
						this["CENA"].Value = Utils.ToCurrencyString(this["SREDNIA_CENA_DOSTAW"].AsDecimal / kurs /
							(1 - marzaW / 100), IloscMiejscCena.LiczbaMiejsc);
					}
					else
					{
						this["CENA_BRUTTO"].Value = Utils.ToCurrencyString(this["SREDNIA_CENA_DOSTAW"].AsDecimal / kurs /
							(1 - marzaW / 100), IloscMiejscCena.LiczbaMiejsc);
					}
				}

				LockNotify();

				// The three markup values are recomputed from the primary price converted to PLN;
				// e.g. price 100, kurs 1 and cost 80 give amount 20, markup 25% and margin 20%.
				// The guard tests CENA_BRUTTO and cost for zero, and when either is zero all three
				// values are cleared.
				if (this["CENA_BRUTTO"].AsDecimal != 0 && this["SREDNIA_CENA_DOSTAW"].AsDecimal != 0)
				{
					if (Naglowek["WYLICZANIE"].AsInt == 1)
					{
						this["NARZUT_KWOTA"].Value = this["CENA"].AsDecimal * kurs - this["SREDNIA_CENA_DOSTAW"].AsDecimal;
						this["NARZUT_PROCENT"].Value = (this["CENA"].AsDecimal * kurs - this["SREDNIA_CENA_DOSTAW"].AsDecimal) * 100 / this["SREDNIA_CENA_DOSTAW"].AsDecimal;
						this["MARZA"].Value = (this["CENA"].AsDecimal * kurs - this["SREDNIA_CENA_DOSTAW"].AsDecimal) * 100 / (this["CENA"].AsDecimal * kurs);
					}
					else
					{
						this["NARZUT_KWOTA"].Value = this["CENA_BRUTTO"].AsDecimal * kurs - this["SREDNIA_CENA_DOSTAW"].AsDecimal;
						this["NARZUT_PROCENT"].Value = (this["CENA_BRUTTO"].AsDecimal * kurs - this["SREDNIA_CENA_DOSTAW"].AsDecimal) * 100 / this["SREDNIA_CENA_DOSTAW"].AsDecimal;
						this["MARZA"].Value = (this["CENA_BRUTTO"].AsDecimal * kurs - this["SREDNIA_CENA_DOSTAW"].AsDecimal) * 100 / (this["CENA_BRUTTO"].AsDecimal * kurs);
					}
				}
				else
				{
					this["NARZUT_KWOTA"].Clear();
					this["NARZUT_PROCENT"].Clear();
					this["MARZA"].Clear();
				}

				UnlockNotify();
			}
		}

		/// <summary>
		/// Soft checks: when any check fails, returns false with a message that ends in a yes/no
		/// question. Each problem starts with #, used below to decide the layout.
		/// </summary>
		public override bool ConditionalValidation(out string message)
		{
			bool wynik = true;
			message = "";

			if (Faktura.JestSprzedazMagazyn && Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong))
			{
				if (Dokument.Handlowy(Naglowek["ID_DOKUMENT"].AsLong) || Dokument.Magazyn(Naglowek["ID_DOKUMENT"].AsLong))
				{
					if (wybranoKartoteke && !this["USLUGA"].AsBoolean && !this["SKLADNIKI"].AsBoolean)
					{
						// Below-cost test: the discounted net price in PLN is net * (1 - RABAT /
						// 100) * WALUTA_KURS; e.g. cost 50, net 60, 20% discount and kurs 1 give
						// 48, and 50 - 48 > 0 raises the warning.
						if (Settings.ReadBool("Dokumenty", "NiePozwalajPonizejCeny", false) &&
							cenaZakupu - (this["CENA"].AsDecimal - this["RABAT"].AsDecimal * this["CENA"].AsDecimal / 100) *
								Naglowek["WALUTA_KURS"].AsDecimal > 0)
						{
							message += "#Próbujesz dokonać sprzedaży poniżej ceny zakupu.";
							wynik = false;
						}

						// Warns when the quantity exceeds dostepnaIlosc, which on modify already
						// includes this line's own quantity.
						if (Settings.ReadBool("Dokumenty", "NiePozwalajNaMinus", false) && this["ILOSC"].AsFloat > dostepnaIlosc)
						{
							if (message != "")
							{
								message += "\r\n";
							}

							message += "#Wprowadzona ilość spowoduje przekroczenie dostępnego stanu magazynowego.";
							wynik = false;
						}
					}
				}
			}

			// Duplicate check for new lines only: the same card already on this header, or,
			// failing that, a line with the same trimmed name.
			if (Settings.ReadBool("Dokumenty", "OstrzegajPrzedPonownymDodaniem", false) && EditorMode == EditorMode.Add)
			{
				if (this["ID_KARTOTEKA"].AsLong != 0 && Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA", "POZYCJA",
					DataFunctions.And(DataFunctions.WhereIdentity("KARTOTEKA", this["ID_KARTOTEKA"].AsLong), DataFunctions.WhereIdentity("NAGLOWEK", Naglowek.Id)))) == this["ID_KARTOTEKA"].AsLong)
				{
					if (message != "")
					{
						message += "\r\n";
					}

					message += "#Wybrany towar lub usługa znajduje się już na dokumencie.";
					wynik = false;
				}
				else if (DataBase.SimpleSelect("NAZWA", "POZYCJA",
					DataFunctions.And(DataFunctions.WhereEquals("TRIM(NAZWA)", this["NAZWA"].AsString.Trim()),
					DataFunctions.WhereIdentity("NAGLOWEK", Naglowek.Id))) != null)
				{
					if (message != "")
					{
						message += "\r\n";
					}

					message += "#Towar lub usługa o wprowadzonej nazwie znajduje się już na dokumencie.";
					wynik = false;
				}
			}

			if (!wynik)
			{
				message = "Uwaga!\r\n" + message;
				message += "\r\n\r\nCzy na pewno chcesz dodać towar lub usługę?";

				// One # means a single problem: the markers are removed and line breaks flattened
				// into one sentence. Several problems become a list, with each # turned into a new
				// line and a dash.
				if (message.IndexOf('#') == message.LastIndexOf('#'))
				{
					message = message.Replace("#", "");
					message = message.Replace("\r\n", " ");
					message = message.Replace("  ", " ");
				}
				else
				{
					message = message.Replace("#", "\r\n- ");
				}
			}

			return wynik;
		}

		/// <summary>
		/// Hard checks that block saving. Outside margin documents the primary price (per
		/// WYLICZANIE) must parse as a decimal and, with NiePozwalajZeroZlotych, be non-zero except
		/// on warehouse documents and corrections. Gross must always parse, the discount must lie
		/// in [0, 100), and in corrections the primary price before correction must parse.
		/// </summary>
		public override bool AbsoluteValidation(out string message)
		{
			if (!Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
			{
				if (Naglowek["WYLICZANIE"].AsInt == 1)
				{
					if (!Utils.IsDecimal(this["CENA"].Value))
					{
						message = "Nieprawidłowy format kwoty w polu \"" + this["CENA"].Caption + "\".";
						return false;
					}

					if (Settings.ReadBool("Dokumenty", "NiePozwalajZeroZlotych", false) && this["CENA"].AsDecimal == 0
							&& !Dokument.Magazyn(Naglowek["ID_DOKUMENT"].AsLong) && !Korekta)
					{
						message = "Kwota w polu \"" + this["CENA"].Caption + "\" nie może być zerowa.";
						return false;
					}
				}
				else
				{
					if (!Utils.IsDecimal(this["CENA_BRUTTO"].Value))
					{
						message = "Nieprawidłowy format kwoty w polu \"" + this["CENA_BRUTTO"].Caption + "\".";
						return false;
					}

					if (Settings.ReadBool("Dokumenty", "NiePozwalajZeroZlotych", false)
						&& this["CENA_BRUTTO"].AsDecimal == 0 && !Dokument.Magazyn(Naglowek["ID_DOKUMENT"].AsLong) && !Korekta)
					{
						message = "Kwota w polu \"" + this["CENA_BRUTTO"].Caption + "\" nie może być zerowa.";
						return false;
					}
				}
			}

			if (!Utils.IsDecimal(this["CENA_BRUTTO"].Value))
			{
				message = "Nieprawidłowy format kwoty w polu \"" + this["CENA_BRUTTO"].Caption + "\".";
				return false;
			}

			// A discount of 0 passes; negatives and 100 or more are rejected.
			if (this["RABAT"].AsDecimal < 0 || this["RABAT"].AsDecimal >= 100)
			{
				message = "Wartość w polu \"Rabat [%]\" musi być większa od 0% i mniejsza od 100%.";
				return false;
			}

			if (Korekta)
			{
				if (Naglowek["WYLICZANIE"].AsInt == 1)
				{
					if (!Utils.IsDecimal(this["KOREKTA_CENA"].Value))
					{
						message = "Nieprawidłowy format kwoty w polu \"" + this["KOREKTA_CENA"].Caption + "\".";
						return false;
					}
				}
				else
				{
					if (!Utils.IsDecimal(this["KOREKTA_CENA_BRUTTO"].Value))
					{
						message = "Nieprawidłowy format kwoty w polu \"" + this["KOREKTA_CENA_BRUTTO"].Caption + "\".";
						return false;
					}
				}
			}

			message = "";

			return true;
		}

		protected override void SaveData()
		{
			// The mode is captured before saving; it later decides between creating and rescaling
			// component lines.
			bool wModyfikacji = (EditorMode == EditorMode.Modify);

			if (Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
			{
				// Margin documents derive net from the PLN margin: gross * WALUTA_KURS minus the
				// purchase price, e.g. gross 150 at kurs 1 with purchase 100 passes 50 to the
				// calculator.
				this["CENA"].Value = kalkulatorCen.ObliczNettoOdBrutto(this["CENA_BRUTTO"].AsDecimal * Naglowek["WALUTA_KURS"].AsDecimal
					- this["CENA_ZAKUPU"].AsDecimal, this["VAT_STAWKA"].AsDecimal, IloscMiejscCena.LiczbaMiejsc);
			}

			decimal cenaNettoRabat, cenaBruttoRabat, wartoscNetto, wartoscVAT, wartoscBrutto,
				wartoscNettoPLN, wartoscVATPLN, wartoscBruttoPLN;

			// One call yields discounted unit prices and line values in the document currency and
			// in PLN from the header's WYLICZANIE, discount-on-value flag and rate.
			kalkulatorCen.ObliczWartosci(Naglowek["WYLICZANIE"].AsInt, Naglowek["RABAT_OD_WARTOSCI"].AsBoolean,
				this["CENA_ZAKUPU"].AsDecimal, this["CENA"].AsDecimal, this["CENA_BRUTTO"].AsDecimal, this["RABAT"].AsDecimal, this["ILOSC"].AsDecimal,
				this["VAT_STAWKA"].AsDecimal, out cenaNettoRabat, out cenaBruttoRabat, out wartoscNetto, out wartoscVAT, out wartoscBrutto,
				out wartoscNettoPLN, out wartoscVATPLN, out wartoscBruttoPLN, Naglowek["WALUTA_KURS"].AsDecimal, Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong), Korekta);

			this["CENA_NETTO_RABAT"].Value = cenaNettoRabat;
			this["CENA_BRUTTO_RABAT"].Value = cenaBruttoRabat;
			this["WARTOSC_NETTO"].Value = wartoscNetto;
			this["WARTOSC_VAT"].Value = wartoscVAT;
			this["WARTOSC_BRUTTO"].Value = wartoscBrutto;
			this["WARTOSC_NETTO_PLN"].Value = wartoscNettoPLN;
			this["WARTOSC_VAT_PLN"].Value = wartoscVATPLN;
			this["WARTOSC_BRUTTO_PLN"].Value = wartoscBruttoPLN;

			if (Korekta)
			{
				// The after-correction row is stored with ROZNICOWA true and its partner below
				// with false, which is how Update tells the two apart.
				this["ROZNICOWA"].Value = true;
			}

			// The intra-community VAT chosen here becomes the default that SetDefault offers next
			// time.
			if (Dokument.DostawaWewnatrzwspolnotowa(Naglowek["ID_DOKUMENT"].AsLong))
			{
				Settings.WriteString("EditorPozycja", "WDT_VAT_IDENTYFIKATOR", this["VAT_IDENTYFIKATOR"].AsString);
				Settings.WriteFloat("EditorPozycja", "WDT_VAT_STAWKA", this["VAT_STAWKA"].AsFloat);
			}

			if (Faktura.JestSprzedazMagazyn && !Korekta)
			{
				// Outside corrections, the markup helper fields are named to Delete before the
				// base save.
				Delete("SREDNIA_CENA_DOSTAW, NARZUT_PROCENT, NARZUT_KWOTA, MARZA");
			}

			if (zapiszStawke)
			{
				Settings.WriteString("EditorDokument", "VAT_IDENTYFIKATOR." + Naglowek["ID_DOKUMENT"].AsLong.ToString(), this["VAT_IDENTYFIKATOR"].AsString);
				Settings.WriteFloat("EditorDokument", "VAT_STAWKA." + Naglowek["ID_DOKUMENT"].AsLong.ToString(), this["VAT_STAWKA"].AsFloat);
			}

			base.SaveData();

			// The before-correction row is computed with the correction rate WALUTA_KURS_KOREKTA
			// and written with condition ID_POZYCJA = 0 on add, or the id of pozycjaKorygowana on
			// modify. It shares LP, which Update uses to find the pair, and its multiplier is the
			// negated MNOZNIK, e.g. 1 becomes -1.
			if (Korekta)
			{
				kalkulatorCen.ObliczWartosci(Naglowek["WYLICZANIE"].AsInt, Naglowek["RABAT_OD_WARTOSCI"].AsBoolean,
					this["KOREKTA_CENA_ZAKUPU"].AsDecimal, this["KOREKTA_CENA"].AsDecimal, this["KOREKTA_CENA_BRUTTO"].AsDecimal,
					this["KOREKTA_RABAT"].AsDecimal, this["KOREKTA_ILOSC"].AsDecimal, this["KOREKTA_VAT_STAWKA"].AsDecimal,
					out cenaNettoRabat, out cenaBruttoRabat, out wartoscNetto, out wartoscVAT, out wartoscBrutto,
					out wartoscNettoPLN, out wartoscVATPLN, out wartoscBruttoPLN, Naglowek["WALUTA_KURS_KOREKTA"].AsDecimal,
					Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong), Korekta);

				long id = 0;
				if (EditorMode == EditorMode.Modify)
				{
					id = Utils.ToLong(pozycjaKorygowana["ID_POZYCJA"]);
				}

				DataBase.Post(DataFunctions.InsertUpdateIfExists("POZYCJA", "ID_POZYCJA = " + id, delegate (DataRow korygowana)
				{
					korygowana["ID_NAGLOWEK"] = Naglowek.Id;
					korygowana["LP"] = this["LP"].AsInt;
					korygowana["MNOZNIK"] = (0 - this["MNOZNIK"].AsInt);
					korygowana["GTIN"] = this["KOREKTA_GTIN"].Value;
					korygowana["KOD"] = this["KOREKTA_KOD"].Value;
					korygowana["EAN"] = this["KOREKTA_EAN"].Value;
					korygowana["PKWIU"] = this["KOREKTA_PKWIU"].Value;
					korygowana["PKOB"] = this["KOREKTA_PKOB"].Value;
					korygowana["NAZWA"] = this["KOREKTA_NAZWA"].Value;
					korygowana["ILOSC"] = this["KOREKTA_ILOSC"].Value;
					korygowana["JM_IDENTYFIKATOR"] = this["KOREKTA_JM_IDENTYFIKATOR"].Value;
					korygowana["VAT_IDENTYFIKATOR"] = this["KOREKTA_VAT_IDENTYFIKATOR"].Value;
					korygowana["VAT_STAWKA"] = this["KOREKTA_VAT_STAWKA"].Value;
					korygowana["CENA"] = this["KOREKTA_CENA"].AsDecimal;
					korygowana["CENA_BRUTTO"] = this["KOREKTA_CENA_BRUTTO"].AsDecimal;
					korygowana["CENA_NETTO_RABAT"] = cenaNettoRabat;
					korygowana["CENA_BRUTTO_RABAT"] = cenaBruttoRabat;
					korygowana["RABAT"] = this["KOREKTA_RABAT"].Value;
					korygowana["WARTOSC_NETTO"] = wartoscNetto;
					korygowana["WARTOSC_VAT"] = wartoscVAT;
					korygowana["WARTOSC_BRUTTO"] = wartoscBrutto;
					korygowana["WARTOSC_NETTO_PLN"] = wartoscNettoPLN;
					korygowana["WARTOSC_VAT_PLN"] = wartoscVATPLN;
					korygowana["WARTOSC_BRUTTO_PLN"] = wartoscBruttoPLN;
					korygowana["RYCZALT_KOLUMNA"] = this["RYCZALT_KOLUMNA"].Value;
					korygowana["RYCZALT_UWAGI"] = this["RYCZALT_UWAGI"].Value;
					korygowana["KSIEGA_KOLUMNA_PRZYCHOD"] = this["KSIEGA_KOLUMNA_PRZYCHOD"].Value;
					korygowana["KSIEGA_OPIS_PRZYCHOD"] = this["KSIEGA_OPIS_PRZYCHOD"].Value;
					korygowana["KSIEGA_UWAGI_PRZYCHOD"] = this["KSIEGA_UWAGI_PRZYCHOD"].Value;
					korygowana["KSIEGA_KOLUMNA_ROZCHOD"] = this["KSIEGA_KOLUMNA_ROZCHOD"].Value;
					korygowana["KSIEGA_OPIS_ROZCHOD"] = this["KSIEGA_OPIS_ROZCHOD"].Value;
					korygowana["KSIEGA_UWAGI_ROZCHOD"] = this["KSIEGA_UWAGI_ROZCHOD"].Value;
					korygowana["KSIEGA_BADANIA_OPIS"] = this["KSIEGA_BADANIA_OPIS"].Value;
					korygowana["CZAS_DODANIA"] = this["CZAS_DODANIA"].Value;
					korygowana["ROZNICOWA"] = false;
				}));
			}

			// For a composite card, adding creates one component line per KARTOTEKA_SKLADNIK row
			// through a nested editor, with quantity = component quantity times this line's
			// quantity (e.g. 2 per set * 3 = 6), flagged SKLADNIK and linked by
			// ID_POZYCJA_DOTYCZY. Modifying finds those linked lines and only rescales their
			// quantities.
			if (Faktura.JestSprzedazMagazyn && this["SKLADNIKI"].AsBoolean)
			{
				if (!wModyfikacji)
				{
					foreach (DataRow row in DataBase.Select("*", "KARTOTEKA_SKLADNIK", "ID_KARTOTEKA = " +
						this["ID_KARTOTEKA"].AsLong, "", "", 0, 0).Rows)
					{
						EditorPozycja editor = new EditorPozycja();
						editor.Naglowek = Naglowek;
						editor["ID_NAGLOWEK"].Value = Naglowek.Id;
						editor.Insert();
						editor["ID_KARTOTEKA"].Value = row["ID_SKLADNIK"];
						editor["ILOSC"].Value = Utils.ToFloat(row["ILOSC"]) * this["ILOSC"].AsFloat;
						editor["SKLADNIK"].Value = true;
						editor["ID_POZYCJA_DOTYCZY"].Value = Id;

						// CENA is set to 0 if it is still null after the component's card is
						// assigned.
						if (editor["CENA"].IsNull)
						{
							editor["CENA"].Value = 0;
						}

						editor.Commit();
					}
				}
				else
				{
					foreach (DataRow row in DataBase.Select("KS.*, P.ID_POZYCJA", "POZYCJA P LEFT OUTER JOIN KARTOTEKA_SKLADNIK KS ON KS.ID_SKLADNIK = P.ID_KARTOTEKA",
						"KS.ID_KARTOTEKA = " + this["ID_KARTOTEKA"].AsLong + " AND P.ID_NAGLOWEK = " + Naglowek.Id +
						" AND P.ID_POZYCJA_DOTYCZY = " + this["ID_POZYCJA"].AsLong, "", "", 0, 0).Rows)
					{
						EditorPozycja editor = new EditorPozycja();
						editor.Naglowek = Naglowek;
						editor.Update(Utils.ToLong(row["ID_POZYCJA"]));
						editor["ILOSC"].Value = Utils.ToFloat(row["ILOSC"]) * this["ILOSC"].AsFloat;
						editor.Commit();
					}
				}
			}

			// After every save, the header's FPPRS and VAT summary are recalculated and the card's
			// stock is recomputed.
			Naglowek.ObliczFPPRS();
			Naglowek.ObliczZestawienieVAT(false);

			Magazyn.PrzeliczStanMagazynowy(this["ID_KARTOTEKA"].AsLong, false, 0, DateTime.Now);
		}

		public bool KartotekaDoZapisu()
		{
			// True when the ZapisTowaru setting is on and no card is linked to the line.
			return Settings.ReadBool("Dokumenty", "ZapisTowaru", false) && this["ID_KARTOTEKA"].IsNull;
		}

		public bool JestWyliczanieMarzy()
		{
			// Differs from JestOdsprzedaz only in requiring Add mode instead of Modify, and in not
			// checking the header's IdRealizowanyRodzaj.
			return Faktura.JestSprzedazMagazyn && EditorMode == EditorMode.Add && Settings.ReadBool("Dokumenty", "AutoMarza", false) &&
				Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong) && !Korekta;
		}

		public bool JestOdsprzedaz()
		{
			return Faktura.JestSprzedazMagazyn && EditorMode == EditorMode.Modify && Settings.ReadBool("Dokumenty", "AutoMarza", false) &&
				Dokument.Rozchod(Naglowek["ID_DOKUMENT"].AsLong) && Dokument.Przychod(Naglowek.IdRealizowanyRodzaj) && !Korekta;
		}

		/// <summary>
		/// Creates a KARTOTEKA row from this line and then links the line to it. The card date is
		/// one second before the sale date, IDENTYFIKATOR is the name cut to 250 characters, and
		/// the category is the value SimpleSelect returns when ordered by ID_KARTOTEKA_KATEGORIA.
		/// </summary>
		public void ZapiszKartoteke()
		{
			DataRow nowaKartoteka = DataBase.Insert("KARTOTEKA", delegate (DataRow kartoteka)
			{
				kartoteka["ID_KARTOTEKA_KATEGORIA"] = DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA",
					"KARTOTEKA_KATEGORIA", "", "ID_KARTOTEKA_KATEGORIA", "");
				kartoteka["DATA"] = Naglowek["DATA_SPRZEDAZY"].AsDateTime.AddSeconds(-1);
				kartoteka["IDENTYFIKATOR"] = Utils.Substring(this["NAZWA"].AsString, 250);
				kartoteka["NAZWA"] = this["NAZWA"].AsString;
				kartoteka["GTIN"] = this["GTIN"].Value;
				kartoteka["KOD"] = this["KOD"].Value;
				kartoteka["EAN"] = this["EAN"].Value;
				kartoteka["PKWIU"] = this["PKWIU"].Value;
				kartoteka["PKOB"] = this["PKOB"].Value;

				// Margin documents compute net with the calculator overload that takes the VAT
				// identifier; others store the entered net. KolumnaCeny 0 to 3 picks price level 1
				// to 4, and any other value level 1.
				decimal cenaNetto, cenaBrutto = this["CENA_BRUTTO"].AsDecimal;

				if (Dokument.Marza(Naglowek["ID_DOKUMENT"].AsLong))
				{
					cenaNetto = kalkulatorCen.ObliczNettoOdBrutto(cenaBrutto,
						this["VAT_IDENTYFIKATOR"].AsString, IloscMiejscCena.LiczbaMiejsc);
				}
				else
				{
					cenaNetto = this["CENA"].AsDecimal;
				}

				switch (Settings.ReadInt("Dokumenty", "KolumnaCeny", 0))
				{
					case 0:
						kartoteka["CENA1"] = cenaNetto;
						kartoteka["CENA_BRUTTO1"] = cenaBrutto;
						break;
					case 1:
						kartoteka["CENA2"] = cenaNetto;
						kartoteka["CENA_BRUTTO2"] = cenaBrutto;
						break;
					case 2:
						kartoteka["CENA3"] = cenaNetto;
						kartoteka["CENA_BRUTTO3"] = cenaBrutto;
						break;
					case 3:
						kartoteka["CENA4"] = cenaNetto;
						kartoteka["CENA_BRUTTO4"] = cenaBrutto;
						break;
					default:
						kartoteka["CENA1"] = cenaNetto;
						kartoteka["CENA_BRUTTO1"] = cenaBrutto;
						break;
				}

				// Unit and VAT ids are looked up by trimmed identifier, and only when that
				// identifier is non-empty.
				if (this["JM_IDENTYFIKATOR"].AsString.Length > 0)
				{
					kartoteka["ID_JM"] = Utils.ToDBValue(DataBase.SimpleSelect("ID_JM",
						"JM", DataFunctions.WhereEquals("IDENTYFIKATOR", this["JM_IDENTYFIKATOR"].AsString.Trim())));
				}

				if (this["VAT_IDENTYFIKATOR"].AsString.Length > 0)
				{
					kartoteka["ID_VAT"] = Utils.ToDBValue(DataBase.SimpleSelect("ID_VAT",
						"VAT", DataFunctions.WhereEquals("IDENTYFIKATOR", this["VAT_IDENTYFIKATOR"].AsString.Trim())));
				}
			});

			DataBase.Post(nowaKartoteka);

			// Once the card is posted, the edited row itself receives the new card id and is
			// posted directly.
			DataRow.BeginEdit();
			DataRow["ID_KARTOTEKA"] = nowaKartoteka["ID_KARTOTEKA"];
			DataBase.Post(DataRow);
		}

		/// <summary>
		/// Nested editors created in SaveData get the header assigned; otherwise it comes from the
		/// owning BrowserPozycje, so the editor must either be opened from that view or be given a
		/// header.
		/// </summary>
		public EditorDokument Naglowek
		{
			get
			{
				if (editorDokument != null)
				{
					return editorDokument;
				}
				else
				{
					return (OwnerView as BrowserPozycje).Naglowek;
				}
			}
			set { editorDokument = value; }
		}

		protected bool Korekta
		{
			// True for correction documents unless Update found no partner row and set
			// blokujKorekte.
			get { return Dokument.Korekta(Naglowek["ID_DOKUMENT"].AsLong) && !blokujKorekte; }
		}
	}
}
