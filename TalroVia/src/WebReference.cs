namespace TalroVia {
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Xml.Serialization;

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class sendDocumentRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.sendDocument sendDocument;
        
        public sendDocumentRequest() {
        }
        
        public sendDocumentRequest(TalroVia.sendDocument sendDocument) {
            this.sendDocument = sendDocument;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class sendDocumentResponse1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.sendDocumentResponse sendDocumentResponse;
        
        public sendDocumentResponse1() {
        }
        
        public sendDocumentResponse1(TalroVia.sendDocumentResponse sendDocumentResponse) {
            this.sendDocumentResponse = sendDocumentResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class sendUnsignDocumentRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.sendUnsignDocument sendUnsignDocument;
        
        public sendUnsignDocumentRequest() {
        }
        
        public sendUnsignDocumentRequest(TalroVia.sendUnsignDocument sendUnsignDocument) {
            this.sendUnsignDocument = sendUnsignDocument;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class sendUnsignDocumentResponse1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.sendUnsignDocumentResponse sendUnsignDocumentResponse;
        
        public sendUnsignDocumentResponse1() {
        }
        
        public sendUnsignDocumentResponse1(TalroVia.sendUnsignDocumentResponse sendUnsignDocumentResponse) {
            this.sendUnsignDocumentResponse = sendUnsignDocumentResponse;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class sendDocumentWithAttachmentRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.sendDocumentWithAttachment sendDocumentWithAttachment;
        
        public sendDocumentWithAttachmentRequest() {
        }
        
        public sendDocumentWithAttachmentRequest(TalroVia.sendDocumentWithAttachment sendDocumentWithAttachment) {
            this.sendDocumentWithAttachment = sendDocumentWithAttachment;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class sendDocumentWithAttachmentResponse1 {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", Order=0)]
        public TalroVia.sendDocumentWithAttachmentResponse sendDocumentWithAttachmentResponse;
        
        public sendDocumentWithAttachmentResponse1() {
        }
        
        public sendDocumentWithAttachmentResponse1(TalroVia.sendDocumentWithAttachmentResponse sendDocumentWithAttachmentResponse) {
            this.sendDocumentWithAttachmentResponse = sendDocumentWithAttachmentResponse;
        }
    }
}
