namespace TalroVia.Ksiegowosc
{
	using Galnevex.Library;

	public partial class Ksiegowosc : Main
	{
	}
}
