/*
 * Data contract for a bank account lookup: Status starts at -1, while Bank and SWIFT start as
 * empty text.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Galnevex.Library
{
    [DataContract]
    public class IBAN
    {
        [DataMember]
        public int   Status = -1;

        [DataMember]
        public string Bank = "";

        [DataMember]
        public string SWIFT = "";
    }
}
