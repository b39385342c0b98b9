namespace TalroVia
{
	public enum WydrukFormularzaTypPola {
		
		Edycja,
		
		TylkoDoOdczytu,
		
		Opis,
		
		Naglowek,
	}
}
namespace TalroVia
{
	using System.CodeDom.Compiler;
	using System.ServiceModel;
	using System.Xml.Serialization;
	using System.Threading.Tasks;
	using System;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public enum requestUPOLanguage {
		
		de,
		
		en,
		
		pl,
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public enum sendUnsignDocumentSignatureType {
		
		PIT,
		
		MPO,
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	public enum sendUnsignDocumentLanguage {
		
		de,
		
		en,
		
		pl,
	}
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.ServiceModel.ServiceContractAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/", ConfigurationName="TalroVia.GateSe" +
		"rvicePortType")]
	public interface GateServicePortType {
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:sendDocument", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		TalroVia.sendDocumentResponse1 sendDocument(TalroVia.sendDocumentRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:sendDocument", ReplyAction="*")]
		System.Threading.Tasks.Task<TalroVia.sendDocumentResponse1> sendDocumentAsync(TalroVia.sendDocumentRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:sendUnsignDocument", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		TalroVia.sendUnsignDocumentResponse1 sendUnsignDocument(TalroVia.sendUnsignDocumentRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:sendUnsignDocument", ReplyAction="*")]
		System.Threading.Tasks.Task<TalroVia.sendUnsignDocumentResponse1> sendUnsignDocumentAsync(TalroVia.sendUnsignDocumentRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:sendDocumentWithAttachment", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		TalroVia.sendDocumentWithAttachmentResponse1 sendDocumentWithAttachment(TalroVia.sendDocumentWithAttachmentRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:sendDocumentWithAttachment", ReplyAction="*")]
		System.Threading.Tasks.Task<TalroVia.sendDocumentWithAttachmentResponse1> sendDocumentWithAttachmentAsync(TalroVia.sendDocumentWithAttachmentRequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:requestUPO", ReplyAction="*")]
		[System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
		TalroVia.requestUPOResponse1 requestUPO(TalroVia.requestUPORequest request);
		
		[System.ServiceModel.OperationContractAttribute(Action="urn:requestUPO", ReplyAction="*")]
		System.Threading.Tasks.Task<TalroVia.requestUPOResponse1> requestUPOAsync(TalroVia.requestUPORequest request);
	}
}
