/*
 * Outcomes of an import: done, canceled, or failed.
 */
namespace Galnevex.Library
{	
	public enum ImportStatus
	{
		Imported = 0,

		Canceled = 1,

		Error = 2
	}
}
