using System;
using System.ServiceModel;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using Galnevex.Library;
using System.Runtime.Serialization;

namespace TalroVia {
    #region BramaComponents
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class requestUPORequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.requestUPO requestUPO;
        
        public requestUPORequest() {
        }
        
        public requestUPORequest(TalroVia.requestUPO requestUPO) {
            this.requestUPO = requestUPO;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped = false)]
    public class requestUPOResponse1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.requestUPOResponse requestUPOResponse;
        
        public requestUPOResponse1() {
        }
        
        public requestUPOResponse1(TalroVia.requestUPOResponse requestUPOResponse) {
            this.requestUPOResponse = requestUPOResponse;
        }
    }

    #endregion

    #region PPNewServer
    //Wrapper dla dokumentu
    public class WysylkaDokumentu {
        private Editor editor;
        public WysylkaDokumentu(Editor editor) {
            this.editor = editor;
        }
        public virtual void Wyslij() {

        }
        public Editor Editor { get => editor; }
        public virtual void UtworzDaneDoPodpisu() {

        }
        public virtual String DaneDoPodpisu { get => ""; }

        protected virtual String PodpisPrzychodem {
            get {
                XMLBuilder xML = new XMLBuilder();
                xML.Open("podp:DaneAutoryzujace", "xmlns:podp", "http://e-deklaracje.mf.gov.pl/Repozytorium/Definicje/Podpis/");
                xML.Add("podp:NIP", Editor["NIP"].AsString);
                xML.Add("podp:ImiePierwsze", Editor["IMIE"].AsString);
                xML.Add("podp:Nazwisko", Editor["NAZWISKO"].AsString);
                xML.Add("podp:DataUrodzenia", Editor["DATA_URODZENIA"].AsDateTime.ToDateString());
                xML.Add("podp:Kwota", Editor["PRZYCHOD"].AsDecimal);
                xML.Close("podp:DaneAutoryzujace");
                xML.IsHeader = false;
                return xML.ToString();
            }
        }

        protected Stream PodpiszXADESBES(string dane) {
            XadesBes xadesBES = new XadesBes();
            string podpis = xadesBES.Sign(dane, Editor["CERTYFIKAT"].AsString);
            return podpis.ToStream();
        }

    }

    #region PPUpload
    [DataContract]
    internal class HeaderList {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Value { get; set; }
    }

    [DataContract]
    internal class RequestToUploadFile {
        [DataMember]
        public string BlobName { get; set; }
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public string Method { get; set; }
        [DataMember]
        public HeaderList[] HeaderList { get; set; }
    }

    [DataContract]
    internal class InitUploadResponse {
        [DataMember]
        public string ReferenceNumber { get; set; }
        [DataMember]
        public int TimeoutInSec { get; set; }
        [DataMember]
        public RequestToUploadFile[] RequestToUploadFileList { get; set; }
    }

    [DataContract]
    internal class FinishUploadRequest {
        [DataMember]
        public string ReferenceNumber { get; set; }
        [DataMember]
        public string[] AzureBlobNameList { get; set; }
    }

    [DataContract]
    internal class StatusResponse {
        [DataMember]
        public int Code { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Upo { get; set; }
        [DataMember]
        public string Details { get; set; }
        [DataMember]
        public string Timestamp { get; set; }
    }
    #endregion
    #endregion
}
