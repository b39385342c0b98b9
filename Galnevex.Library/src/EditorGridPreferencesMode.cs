/*
 * Three display modes: a grid, a grid without sorting, and details.
 */
namespace Galnevex.Library
{	
	public enum EditorGridPreferencesMode
	{
		Grid = 0,

        GridWithotSort = 1,

        Details = 2
	}
}
