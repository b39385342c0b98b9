/*
 * Data contract for a submission status: a numeric Code starting at 0, plus Description, Upo,
 * Details and Timestamp as empty text.
 */
using System.Runtime.Serialization;

namespace Galnevex.Library
{
	[DataContract]
	public class JPKStatus
	{	
		[DataMember]
		public int Code = 0;

		[DataMember]
		public string Description = "";

		[DataMember]
		public string Upo = "";
		
		[DataMember]
		public string Details = "";
		
		[DataMember]
		public string Timestamp = "";
	}
}
