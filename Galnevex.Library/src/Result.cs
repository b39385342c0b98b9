/*
 * Answer results; OK and Successful equal Ok, 0.
 */
namespace Galnevex.Library
{
	public enum Result
	{
		Ok = 0,

		Yes = 1,

		No = 2,

		Cancel = 3,

		OK = Ok,
		Successful = Ok
	}
}
