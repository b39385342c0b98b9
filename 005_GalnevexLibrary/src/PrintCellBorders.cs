namespace Galnevex.Library
{
	public enum PrintCellBorders
	{
		None = 0,

		Top = 1,

		Right = 2,

		Bottom = 4,

		Left = 8,

		All = 15
	}
}
