/*
 * Data contract for a connection check result; Status starts at -1.
 */
using System.Runtime.Serialization;

namespace Galnevex.Library
{
    [DataContract]
    public class NetCheck
    {
        [DataMember]
        public int Response;

        [DataMember]
        public int Status = -1;
    }
}
