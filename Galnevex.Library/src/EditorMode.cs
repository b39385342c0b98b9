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

		Closed = 7,

		// Other names used by the TalroVia modules and the WinForms programs. Append is Update: an
		// edited document keeps its number. Browse and Realize are read after the window is gone,
		// when a saved document is printed.
		Add = Insert,
		AddRecord = Insert,
		None = Insert,
		Edit = Update,
		Modify = Update,
		Append = Update,
		Browse = Commited,
		Realize = Commited
	}
}
