/*
 * Data contract for a barcode lookup: Status starts at -1, while Ean and Name start as empty text.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Galnevex.Library
{
    [DataContract]
    public class EAN
    {
        [DataMember]
        public int Status = -1;
        
        [DataMember]
        public string Ean = "";
        
        [DataMember]
        public string Name = "";
    }
}
