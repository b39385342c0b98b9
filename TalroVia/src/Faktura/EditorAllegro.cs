/*
 * Defines the form for editing one ALLEGRO order row, which BrowserAllegro opens and describes by
 * its LOGIN. Create lays out the sections in display order: order data, buyer data, shipping data,
 * the ordered items grid and remarks. Payment form and currency are lookups into PLATNOSC and
 * WALUTA, each with a browser to pick from. Both country fields look up KRAJ without a browser.
 */
namespace TalroVia.Faktura
{
	using Galnevex.Library;
	using System;

	public class EditorAllegro : Editor
	{
		public EditorAllegro()
		{
			this.TableName = "ALLEGRO";
			this.DescriptionColumnName = "LOGIN";
			this.ImageFileName = "allegro.png";
		}

		public override void Create()
		{
			AddSection("Zamówienie");
			AddDataField("Data sprzedaży", "DATA_SPRZEDAZY", EditorFieldType.DateTime, false, 0, "", null);
			AddDataField("Forma płatności", "PLATNOSC_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "PLATNOSC", "", "IDENTYFIKATOR", true, typeof(BrowserFormyPlatnosci), "IDENTYFIKATOR");
			AddDataField("Suma brutto", "WARTOSC_BRUTTO", EditorFieldType.Numeric, false, 0, "", null);
			AddDataField("Koszt dostawy", "KOSZT_DOSTAWY", EditorFieldType.Numeric, false, 0, "", null);
			// BrowserAllegro refuses to create documents while this currency is empty.
			AddDataField("Waluta", "WALUTA_IDENTYFIKATOR", "IDENTYFIKATOR", "IDENTYFIKATOR", "WALUTA", "", "", true, typeof(BrowserWaluty), "IDENTYFIKATOR");
			AddDataField("Faktura", "JEST_FAKTURA", EditorFieldType.GrayOut, false, 0, "", null);
			AddDataField("Transakcja anulowana", "ANULOWANY", EditorFieldType.GrayOut, false, 0, "", null);

			AddSection("Dane zamawiającego");
			AddDataField("Użytkownik", "LOGIN", EditorFieldType.TextBox, false, 0, "", null);
			AddDataField("Imię i nazwisko lub nazwa firmy", "PLATNIK_NAZWA", EditorFieldType.TextBoxList, false, 0, "", null);
			AddDataField("NIP (jeśli firma)", "PLATNIK_NIP", EditorFieldType.TextBox, false, 0, "", null);
			AddDataField("Ulica, nr budynku, nr lokalu", "PLATNIK_ADRES", EditorFieldType.TextBox, false, 0, "", null);
			// Postal code and town are two fields under one label, here for the buyer and again
			// for the shipping address.
			AddDataField("Kod pocztowy i miejscowość", "PLATNIK_KOD", EditorFieldType.PostCode, false, 0, "", null);
			AddDataField("Kod pocztowy i miejscowość", "PLATNIK_MIEJSCOWOSC", EditorFieldType.City, false, 0, "", null);
			AddDataField("E-mail", "EMAIL", EditorFieldType.EMail, false, 0, "", null);
			AddDataField("Kraj", "PLATNIK_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA", false, null, "");

			AddSection("Dane do wysyłki");
			AddDataField("Nazwa", "ADRESAT_NAZWA", EditorFieldType.TextBoxList, false, 0, "", null);
			AddDataField("Ulica, nr budynku, nr lokalu", "ADRESAT_ADRES", EditorFieldType.TextBox, false, 0, "", null);
			AddDataField("Kod pocztowy i miejscowość", "ADRESAT_KOD", EditorFieldType.PostCode, false, 0, "", null);
			AddDataField("Kod pocztowy i miejscowość", "ADRESAT_MIEJSCOWOSC", EditorFieldType.City, false, 0, "", null);
			AddDataField("Kraj", "ADRESAT_KRAJ", "NAZWA", "NAZWA", "KRAJ", "", "NAZWA", false, null, "");

			// The order's line items appear as a section of their own through GridAllegroPozycje.
			AddSection("Zamówione przedmioty", new GridAllegroPozycje(), false);

			AddSection("Uwagi");
			AddDataField("Uwagi", "UWAGI", EditorFieldType.TextBoxList, false, 0, "", null);
		}

		/// <summary>
		/// The body is empty and does not call the base, so no defaults are filled in for a new
		/// order.
		/// </summary>
		protected override void SetDefault()
		{
		}
	}
}
