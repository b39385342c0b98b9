using System;

namespace Galnevex.Library
{
	/// <summary>
	/// Raised with the field whose value changed.
	/// </summary>
	public delegate void EditorFieldChanged(EditorField editorField);

	/// <summary>
	/// Numbers are explicit, so stored field types keep their meaning. Float0-Float8 give the
	/// decimal places shown, for example Float3 shows three.
	/// </summary>
	public enum EditorFieldType
	{
		Hidden = 0,

		Button = 1,

		Text = 2,

		ShortText = 3,

		LongText = 4,

		EMail = 5,

		EMails = 6,

		List = 7,

		Integer = 8,

		Numeric = 9,

		Float = 10,

		Password = 11,

		Currency = 12,

		Date = 13,

		Time = 14,

		DateTime = 15,

		Boolean = 16,

		BooleanLongText = 17,

		Address = 18,

		AddressBuildingNo = 19,

		AddressHouseNo = 20,

		PostCode = 21,

		City = 22,

		CountryCode = 23,

		TaxIdentifier = 24,

		IBAN = 25,

		REGON = 26,

		NIP = 27,

		NIPUE = 28,

		PrefixUE = 29,

		PESEL = 30,

		Label = 31,

		File = 32,

		Input = 33,

		InputImage = 34,

		Output = 35,

		FileOpen = 36,

		Path = 37,

		Directory = 38,

		Separator = 39,

		Float0 = 40,

		Float1 = 41,

		Float2 = 42,

		Float3 = 43,

		Float4 = 44,

		Float5 = 45,

		Float6 = 46,

		Float7 = 47,

		Float8 = 48
	}
}
