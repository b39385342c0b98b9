using Galnevex.Library.Properties;

namespace Galnevex.Library
{
	/// <summary>
	/// Returns whether restoring from the named file succeeded.
	/// </summary>
	public delegate bool RestoreDelegate(string fileName);
	
	/// <summary>
	/// Callback that hands back a file name through its out parameter.
	/// </summary>
	public delegate void ReplaceMethodDelegate(out string fileName);
}
