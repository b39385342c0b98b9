/*
 * Data contract for a postal-code lookup: Status starts at -1, and every address part, from Code
 * and City down to Community, starts as empty text.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Galnevex.Library
{
	[DataContract]
	public class PostCode
	{
		[DataMember]
		public int Status = -1;
        
        [DataMember]
        public string Code = "";
        
        [DataMember]
        public string City = "";
        
        [DataMember]
        public string Street = "";
        
        [DataMember]
        public string Voivodeship = "";
        
        [DataMember]
        public string County = "";
        
        [DataMember]
        public string Community = "";
	}
}
