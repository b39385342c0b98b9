namespace TalroVia
{
	/// <summary>
	/// Signed declaration sent to the gateway.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", IsNullable=false)]
	public partial class sendDocument
	{
		
		private byte[] documentField;
		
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
	}
}
