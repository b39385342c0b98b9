namespace Galnevex.Library
{
	public enum EditorMode
	{
		Insert = 0,

		InsertLink = 1,

		Update = 2,

		View = 3,

		Open = 4,

		Commited = 5,

		Rollbacked = 6,

		Closed = 7
	}
}
