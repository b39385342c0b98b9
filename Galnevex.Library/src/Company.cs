/*
 * A serializable record of one company's identifiers, name, address parts, contact details and
 * bank data, marked as a data contract whose every field is a data member. Initializers give the
 * string fields empty text, Status -1 and PodatnikVAT true, but DataContractSerializer builds the
 * object without running them, so a member absent from the input reads as null, 0 or false.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Galnevex.Library
{
    [DataContract]
    public class Company
    {
        [DataMember]
        public bool OsobaPrawna = false;
        
        /// <summary>
        /// -1 is the value of a Company made with new; one read by DataContractSerializer without
        /// this member holds 0.
        /// </summary>
        [DataMember]
        public int Status = -1;

        [DataMember]
        public string NIP = "";

        [DataMember]
        public string REGON = "";

        [DataMember]
        public string KRS = "";

        [DataMember]
        public string Nazwa = "";

        [DataMember]
        public string Adres = "";

        [DataMember]
        public string Ulica = "";
        
        [DataMember]
        public string Budynek = "";
        
        [DataMember]
        public string Lokal = "";
        
        [DataMember]
        public string KodPocztowy = "";
        
        [DataMember]
        public string Poczta = "";
        
        [DataMember]
        public string Miejscowosc = "";
        
        [DataMember]
        public string Powiat = "";
        
        [DataMember]
        public string Gmina = "";
        
        [DataMember]
        public string Wojewodztwo = "";
        
        [DataMember]
        public string Telefon1 = "";
        
        [DataMember]
        public string Telefon2 = "";
        
        [DataMember]
        public string Fax = "";
        
        [DataMember]
        public string Email = "";
        
        [DataMember]
        public string www = "";
        
        [DataMember]
        public string OsobaKontaktowa = "";
        
        [DataMember]
        public string Konto = "";
        
        [DataMember]
        public string Bank = "";
        
        [DataMember]
        public string SWIFT = "";
        
        [DataMember]
        public bool PodatnikVAT = true;
    } 
}
