/*
 * Numbers the kinds of grid column and adds alias names that each equal one numbered kind. The
 * numbers are this enum's own: Currency is 4 here but 12 in EditorFieldType, so a value cannot be
 * cast from one enum to the other.
 */
using System;

namespace Galnevex.Library
{	
	public enum GridColumnType
	{
		Text = 0,

		LongText = 1,

		Integer = 2,
		
		IntegerIfNotZero = 3,

		Currency = 4,
		
		CurrencyIfNotZero = 5,

		Float = 6,
		
		/// <summary>
		/// Float0 to Float9 run from 7 to 16, so Float0 plus n decimal places gives FloatN for n
		/// from 0 to 9: Quant + 2 = 9, which is Float2.
		/// </summary>
		Float0 = 7,

		Float1 = 8,

		Float2 = 9,

		Float3 = 10,

		Float4 = 11,

		Float5 = 12,	

		Float6 = 13,	

		Float7 = 14,	

		Float8 = 15,

		Float9 = 16,

		Date = 17,

		Time = 18,

		DateTime = 19,

		Boolean = 20,

		/// <summary>
		/// CheckBox, 21, is a value apart from Boolean, 20; only Check aliases it, and every other
		/// yes/no name takes Boolean.
		/// </summary>
		CheckBox = 21,
		
		List = 22,

		/// <summary>
		/// Columns is the only alias of Hidden.
		/// </summary>
		Hidden = 23,

		Month = 24,
		
		Quarter = 25,

		Hours = 26,

		// Other names used by the TalroVia modules, each with the value of the member for the same
		// kind of data. Quant, Decimal0 and Number0 are Float0 because callers add the number of
		// decimal places to them; TTDT columns hold minutes, which Hours shows as hh:mm.
		String = Text,
		TYP_STR = Text,
		TEXT = Text,
		AlphaNumeric = Text,
		Left = Text,
		Default = Text,
		TrimmedString = Text,
		Identifier = Text,
		Code = Text,
		AlignLeft = Text,
		DESC = Text,
		NotNull = Text,
		TextBox = Text,
		Message = Text,
		Text2 = Text,
		StringCenter = Text,
		NotRelevant = Text,
		TextList = Text,
		Bin = Text,
		X = Text,
		A = Text,

		Memo = LongText,
		TYP_MEM = LongText,
		TextBreak = LongText,
		MultilineString = LongText,
		Description = LongText,
		TextAutoExpand = LongText,
		MultipleText = LongText,
		LongString = LongText,
		TextMulti = LongText,
		WideText = LongText,

		Int = Integer,
		Key = Integer,
		NaturalNumber = Integer,
		Sequential = Integer,
		SortingSmallNumber = Integer,
		WHOLENUMBER = Integer,
		S = Integer,

		Decimal = Currency,
		Money = Currency,
		VAT = Currency,
		Amount = Currency,
		Ammount = Currency,
		Sum = Currency,
		TYP_VAL = Currency,
		NUMBER = Currency,
		CurrencyPLN = Currency,
		TwoDigitsCurrency = Currency,

		Number = Float,
		Real = Float,
		Numeric = Float,
		RealNumber = Float,
		Double = Float,

		Quant = Float0,
		Decimal0 = Float0,
		Number0 = Float0,

		Number2 = Float2,
		Percent = Float2,
		Percent2 = Float2,
		NumberTax = Float2,

		Decimal3 = Float3,

		Rate = Float4,
		WholeNumbers = Float4,

		TYP_DAT = Date,
		ShortDate = Date,
		TD = Date,

		DateTimeSeconds = DateTime,
		DateTimeOADate = DateTime,

		Logic = Boolean,
		Bool = Boolean,
		YesNo = Boolean,
		BoolText = Boolean,
		Template = Boolean,
		Yes = Boolean,
		Logico = Boolean,
		Status = Boolean,
		StatusInverted = Boolean,
		NegativeCheckBox = Boolean,

		Check = CheckBox,

		Columns = Hidden,

		TTDT = Hours,
	}
}
