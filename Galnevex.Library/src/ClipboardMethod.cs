/*
 * Names the two clipboard actions, copying and cutting, as 0 and 1.
 */
namespace Galnevex.Library
{	
	public enum ClipboardMethod
	{
		Copy = 0,

		Cut = 1
	}
}
