namespace TalroVia
{
	/// <summary>
	/// Gateway answer to sendDocumentWithAttachment.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", IsNullable=false)]
	public partial class sendDocumentWithAttachmentResponse
	{
		
		private string refIdField;
		
		private int statusField;
		
		private string statusOpisField;
		
		[System.Xml.Serialization.XmlElementAttribute(Order=0)]
		public string refId
		{
			get
			{
				return this.refIdField;
			}
			set
			{
				this.refIdField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(Order=1)]
		public int status
		{
			get
			{
				return this.statusField;
			}
			set
			{
				this.statusField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute(Order=2)]
		public string statusOpis
		{
			get
			{
				return this.statusOpisField;
			}
			set
			{
				this.statusOpisField = value;
			}
		}
	}
}
