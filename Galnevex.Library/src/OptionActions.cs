namespace Galnevex.Library
{
	/// <summary>
	/// What an option with a type does. A view (browser, grid, tree) given ShowExternal or Open gets
	/// a window of its own and with any other action is shown inside the main window. An editor
	/// given Insert, InsertLink (of the selected row) or Open is run that way and with any other
	/// action is updated (the selected row, or 0 from the main menu). A Reports type opens its
	/// reports whatever the action.
	/// </summary>
	public enum OptionActions
	{
		Click = 0,

		Insert = 1,

		InsertLink = 2,

		Update = 3,

		Open = 4,

		ShowInternal = 5,

		ShowExternal = 6,

		// The menus combine these names with |: Show | Print | CreateReport and
		// Configuration | Language give ShowInternal, Show | Create and Configuration | Dialog give
		// ShowExternal (the dictionaries open in their own window). Dialog alone is InsertLink.
		Show = Open,
		Print = Click,
		CreateReport = ShowInternal,
		Create = InsertLink,
		Configuration = Open,
		Language = ShowInternal,
		Dialog = InsertLink,

		// Names used alone, by the main menus and by the options of browsers.
		View = Open,
		AddDelete = ShowExternal,
		Edit = Update,
		EditCopy = Update,
		EditNew = Update,
		BrowserEdit = Update,
		List = Update,
		Settlement = Update,
		DialogAfterSelect = Update,
		New = InsertLink,
		EditMessage = InsertLink,
		Execute = InsertLink,
		FileNew = Insert,
		NewDocument = Insert,
		Nothing = Insert,
		AddFile = Open,
		AddAndBrowserRefresh = Open,
		SendMail = Open
	}
}
