namespace TalroVia
{
	/// <summary>
	/// Status of a sent document; upo holds the receipt XML once status is 200.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="https://bramka.e-deklaracje.mf.gov.pl/xsd", IsNullable=false)]
	public partial class requestUPOResponse
	{
		
		private string upoField;
		
		private int statusField;
		
		private string statusOpisField;
		
		[System.Xml.Serialization.XmlElementAttribute(Order=0)]
		public string upo
		{
			get
			{
				return this.upoField;
			}
			set
			{
				this.upoField = value;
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
