namespace Galnevex.Library
{
	public enum OptionActions
	{
		Click = 0,

		Insert = 1,

		InsertLink = 2,

		Update = 3,

		Open = 4,

		ShowInternal = 5,

		ShowExternal = 6
	}
}
