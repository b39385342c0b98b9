/*
 * Same shape as VerifyVAT: a Code and a Description, both empty by default.
 */
using System.Runtime.Serialization;

namespace Galnevex.Library
{
	[DataContract]
	public class VerifyVATUE
	{
		[DataMember]
		public string Code = "";
		
		[DataMember]
		public string Description = "";
	}
}
