/*
 * Defines the change callback for editor fields and the numbered kinds of editor field, then alias
 * names that each take the value of one numbered kind. Because aliases share values, Enum.Parse of
 * an alias name returns the base value, and ToString of a shared value may give any of its names,
 * so only the number identifies a type reliably.
 */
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
		/// <summary>
		/// Hidden is 0, the default of any unset EditorFieldType field and of a cast of 0.
		/// </summary>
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

		/// <summary>
		/// Float0 to Float8 are the nine consecutive values 40 to 48, so Float0 plus n gives FloatN
		/// for n from 0 to 8: Float0 + 3 = 43, which is Float3; a sum above 48 names no member.
		/// Since 40 has its low three bits clear, ORing in 0 to 7 gives the same as adding (40 | 5
		/// = 45, Float5).
		/// </summary>
		Float0 = 40,

		Float1 = 41,

		Float2 = 42,

		Float3 = 43,

		Float4 = 44,

		Float5 = 45,

		Float6 = 46,

		Float7 = 47,

		Float8 = 48,

		// Other names used by the TalroVia modules and the WinForms programs, each with the value of
		// the member for the same kind of data. Decimal1 and FloatNotZero are Float0 because their
		// callers add or OR in the number of decimal places.
		Money = Currency,
		MONEY = Currency,
		CURRENCY = Currency,
		MoneyPLN = Currency,
		Price = Currency,
		CurrencyNonZero = Currency,
		NaturalNumberDecimals = Currency,
		Wartosc = Currency,
		Decimal = Currency,
		DecimalBox = Currency,

		Double = Float,
		Real = Float,
		Ilosc = Float,

		Decimal1 = Float0,
		FloatNotZero = Float0,

		Decimal2 = Float2,
		Number2 = Float2,
		NonNegativeRealNumber2 = Float2,
		Percent = Float2,
		Percent2 = Float2,
		PercentageDecimal = Float2,
		Procent = Float2,
		TaxPercent = Float2,
		Wypadkowe = Float2,
		RateBox = Float2,

		Quantity = Float4,
		NumericExchangeRate = Float4,

		Int = Integer,
		BigInt = Integer,
		Counter = Integer,
		DayOfMonth = Integer,
		Long = Integer,
		/// <summary>
		/// LongId and Id take Hidden, not Integer like the names around them.
		/// </summary>
		LongId = Hidden,
		Id = Hidden,
		Natural = Integer,
		NumericInteger = Integer,
		WHOLENUMBER = Integer,
		Year = Integer,
		Select = Integer,
		Schedule = Integer,
		Number = Integer,

		NumericBox = Numeric,

		String = Text,
		STRING = Text,
		TEXT = Text,
		TEXTBOX = Text,
		TextBox = Text,
		VarChar = Text,
		EditorText = Text,
		MultipleText = Text,
		Single = Text,
		ntString = Text,
		Identifier = Text,
		Informational = Text,
		Surname = Text,
		NoEmptyString = Text,
		TextNotEmpty = Text,
		HyperText = Text,
		Company = Text,
		TextBoxList = Text,

		Memo = LongText,
		MemoEdit = LongText,
		MultilineString = LongText,
		MultilineText = LongText,
		Description = LongText,
		BigTextBox = LongText,
		TextBreak = LongText,
		EditorTextMulti = LongText,
		LongNazwa = LongText,
		M = LongText,
		Token = LongText,

		Bool = Boolean,
		BOOL = Boolean,
		BOOLLIST = Boolean,
		CheckBox = Boolean,
		checkbox = Boolean,
		Check = Boolean,
		BoolCheckBox = Boolean,
		YesNo = Boolean,
		YesCheckBox = Boolean,
		Logic = Boolean,
		Logical = Boolean,
		EditorCheck = Boolean,
		GrayOut = Boolean,
		/// <summary>
		/// DropDownList shares Boolean's value 16, so once stored it reads back as the Boolean
		/// kind.
		/// </summary>
		DropDownList = Boolean,

		DATE = Date,
		DateBox = Date,
		DateEmpty = Date,
		CalendarOnly = Date,

		Email = EMail,
		EditorTextEmail = EMail,

		EditorTextEmails = EMails,

		KodPocztowy = PostCode,
		ZipCode = PostCode,
		Postal = PostCode,
		ComboPostalCode = PostCode,
		EditorTextMaskPostCode = PostCode,
		Code = PostCode,

		Miasto = City,
		Miejscowosc = City,
		/// <summary>
		/// Combo and Subordinate share City's value 22, so once stored they cannot be told apart
		/// from City.
		/// </summary>
		Combo = City,
		ComboCity = City,
		EditorTextMaskCity = City,
		Subordinate = City,

		Nip = NIP,
		PolishNIP = NIP,
		EditorTextMaskNIP = NIP,
		TextWithNIPPZPOSSHint = NIP,
		ThisCompanyNIP = NIP,
		Tax = NIP,
		TwoFields = NIP,
		Receiver = NIP,

		Regon = REGON,
		PolishREGON = REGON,
		EditorTextMaskREGON = REGON,

		Pesel = PESEL,
		TextWithPESELHint = PESEL,

		Iban = IBAN,
		Account = IBAN,
		EditorTextMaskBankAccountNumber = IBAN,
		TextWithIBANHint = IBAN,

		LoadFile = File,

		Attachment = FileOpen,

		LoadFromFile = Input,
		FileToOpenButton = Input,
		LargeTextImport = Input,

		SaveToFile = Output,
		FileToSaveButton = Output,
		SaveFile = Output,
	}
}
