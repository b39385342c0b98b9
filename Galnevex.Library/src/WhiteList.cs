/*
 * Data contract whose result holds three text fields, each empty by default; the result field
 * itself stays null until set.
 */
using System.Runtime.Serialization;

namespace Galnevex.Library
{
	[DataContract]
	public class WhiteList
	{
		[DataMember]
		public result1 result;

		public class result1
		{
			[DataMember]
			public string requestDateTime = "";
			
			[DataMember]
			public string requestId = "";
			
			[DataMember]
			public string accountAssigned = "";
		}
	}
}
