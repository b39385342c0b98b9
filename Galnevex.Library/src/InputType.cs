/*
 * Four kinds of value, numbered 0 to 3: integer, decimal, date and text.
 */
using System;

namespace Galnevex.Library
{
	public enum InputType
	{
		Integer = 0,

		Decimal = 1,

		Date = 2,

		String = 3
	}
}
