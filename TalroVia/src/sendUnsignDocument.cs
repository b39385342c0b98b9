namespace TalroVia
{
	/// <summary>
	/// Unsigned declaration, authorised by the income data inside it.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", IsNullable=false)]
	public partial class sendUnsignDocument
	{
		
		private byte[] documentField;
		
		private sendUnsignDocumentLanguage languageField;
		
		private sendUnsignDocumentSignatureType signatureTypeField;
		
		public sendUnsignDocument()
		{
			this.languageField = sendUnsignDocumentLanguage.pl;
			this.signatureTypeField = sendUnsignDocumentSignatureType.PIT;
		}
		
		[System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary", Order=0)]
		public byte[] document
		{
			get
			{
				return this.documentField;
			}
			set
			{
				this.documentField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(Order=1)]
		public sendUnsignDocumentLanguage language
		{
			get
			{
				return this.languageField;
			}
			set
			{
				this.languageField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(Order=2)]
		public sendUnsignDocumentSignatureType signatureType
		{
			get
			{
				return this.signatureTypeField;
			}
			set
			{
				this.signatureTypeField = value;
			}
		}
	}
}
