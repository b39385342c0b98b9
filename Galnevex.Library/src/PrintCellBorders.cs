namespace Galnevex.Library
{
	public enum PrintCellBorders
	{
		None = 0,

		Top = 1,

		Right = 2,

		Bottom = 4,

		Left = 8,

		All = 15,

		// Other names used by the TalroVia prints. BottomFull | RightHalf is the left, bottom and right
		// edge, as the same cells of the Rachunek receipt are drawn.
		Box = All,
		Double = All,
		BottomFull = Left | Bottom | Right,
		RightHalf = Right
	}
}
