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

		CheckBox = 21,
		
		List = 22,

		Hidden = 23,

		Month = 24,
		
		Quarter = 25,

		Hours = 26
	}
}
