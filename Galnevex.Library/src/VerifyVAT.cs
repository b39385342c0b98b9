/*
 * Data contract holding a Code and a Description, both empty text by default.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galnevex.Library
{
	[DataContract]
	public class VerifyVAT
	{
		[DataMember]
		public string Code = "";
		
		[DataMember]
		public string Description = "";
	}
}
