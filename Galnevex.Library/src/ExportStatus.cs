/*
 * Outcomes of an export: done, canceled, failed, or stopped by a full disk.
 */
namespace Galnevex.Library
{	
	public enum ExportStatus
	{
		Exported = 0,

		Canceled = 1,

		Error = 2,

		DiskFull = 3
	}
}
