/*
 * Three tree kinds, numbered 0 to 2: category, list and date.
 */
namespace Galnevex.Library
{
	public enum TreeType
	{
		TreeCategory = 0,

		TreeList = 1,

		TreeDate = 2
	}
}
