using System.Data.Common;

using System.Drawing.Imaging;
using Ionic.Zlib;

namespace Galnevex.Library
{	
	/// <summary>
	/// Callback that adds content to a PrintManager.
	/// </summary>
	public delegate void CreatePrintDelegate(PrintManager printManager);
	
	public delegate void EventDelegate();
	
	/// <summary>
	/// Font size chosen for the user interface.
	/// </summary>
	public enum FontScale
	{
		Small = 0,

		Normal = 1,

		Large = 2,

		// Other names used by the TalroVia prints for the standard size.
		Document = Normal,
		Size10 = Normal
	}
}
