namespace TalroVia
{
	/// <summary>
	/// Asks for the status and the official receipt (UPO) of a sent document.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", IsNullable=false)]
	public partial class requestUPO
	{
		
		private string refIdField;
		
		private requestUPOLanguage languageField;
		
		public requestUPO()
		{
			this.languageField = requestUPOLanguage.pl;
		}
		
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
		public requestUPOLanguage language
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
	}
}
