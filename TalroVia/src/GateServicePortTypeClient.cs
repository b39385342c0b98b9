namespace TalroVia
{
	/// <summary>
	/// Client of the e-Deklaracje gateway. The port, and with it the binding and the address, is
	/// picked by EndpointConfiguration. The message classes also carry XmlRoot with the gateway
	/// namespace, because Mono's serializer takes the body element namespace from there and not
	/// from MessageBodyMember. A call runs on a pool thread: made on the window's thread, Mono's
	/// HTTP channel may post the answer to that thread, which waits for it until the timeout.
	/// </summary>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.0.2")]
	public partial class GateServicePortTypeClient : System.ServiceModel.ClientBase<TalroVia.GateServicePortType>, TalroVia.GateServicePortType
	{
		
		/// <summary>
		/// Implement this partial method to configure the service endpoint.
		/// </summary>
		static partial void ConfigureEndpoint(System.ServiceModel.Description.ServiceEndpoint serviceEndpoint, System.ServiceModel.Description.ClientCredentials clientCredentials);
		
		public GateServicePortTypeClient(EndpointConfiguration endpointConfiguration) : 
				base(GateServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), GateServicePortTypeClient.GetEndpointAddress(endpointConfiguration))
		{
			this.Endpoint.Name = endpointConfiguration.ToString();
			ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
		}
		
		public GateServicePortTypeClient(EndpointConfiguration endpointConfiguration, string remoteAddress) : 
				base(GateServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress))
		{
			this.Endpoint.Name = endpointConfiguration.ToString();
			ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
		}
		
		public GateServicePortTypeClient(EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
				base(GateServicePortTypeClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress)
		{
			this.Endpoint.Name = endpointConfiguration.ToString();
			ConfigureEndpoint(this.Endpoint, this.ClientCredentials);
		}
		
		public GateServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
				base(binding, remoteAddress)
		{
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		TalroVia.sendDocumentResponse1 TalroVia.GateServicePortType.sendDocument(TalroVia.sendDocumentRequest request)
		{
			return System.Threading.Tasks.Task.Run(() => base.Channel.sendDocument(request)).GetAwaiter().GetResult();
		}
		
		public TalroVia.sendDocumentResponse sendDocument(TalroVia.sendDocument sendDocument1)
		{
			TalroVia.sendDocumentRequest inValue = new TalroVia.sendDocumentRequest();
			inValue.sendDocument = sendDocument1;
			TalroVia.sendDocumentResponse1 retVal = ((TalroVia.GateServicePortType)(this)).sendDocument(inValue);
			return retVal.sendDocumentResponse;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		System.Threading.Tasks.Task<TalroVia.sendDocumentResponse1> TalroVia.GateServicePortType.sendDocumentAsync(TalroVia.sendDocumentRequest request)
		{
			return base.Channel.sendDocumentAsync(request);
		}
		
		public System.Threading.Tasks.Task<TalroVia.sendDocumentResponse1> sendDocumentAsync(TalroVia.sendDocument sendDocument)
		{
			TalroVia.sendDocumentRequest inValue = new TalroVia.sendDocumentRequest();
			inValue.sendDocument = sendDocument;
			return ((TalroVia.GateServicePortType)(this)).sendDocumentAsync(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		TalroVia.sendUnsignDocumentResponse1 TalroVia.GateServicePortType.sendUnsignDocument(TalroVia.sendUnsignDocumentRequest request)
		{
			return System.Threading.Tasks.Task.Run(() => base.Channel.sendUnsignDocument(request)).GetAwaiter().GetResult();
		}
		
		public TalroVia.sendUnsignDocumentResponse sendUnsignDocument(TalroVia.sendUnsignDocument sendUnsignDocument1)
		{
			TalroVia.sendUnsignDocumentRequest inValue = new TalroVia.sendUnsignDocumentRequest();
			inValue.sendUnsignDocument = sendUnsignDocument1;
			TalroVia.sendUnsignDocumentResponse1 retVal = ((TalroVia.GateServicePortType)(this)).sendUnsignDocument(inValue);
			return retVal.sendUnsignDocumentResponse;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		System.Threading.Tasks.Task<TalroVia.sendUnsignDocumentResponse1> TalroVia.GateServicePortType.sendUnsignDocumentAsync(TalroVia.sendUnsignDocumentRequest request)
		{
			return base.Channel.sendUnsignDocumentAsync(request);
		}
		
		public System.Threading.Tasks.Task<TalroVia.sendUnsignDocumentResponse1> sendUnsignDocumentAsync(TalroVia.sendUnsignDocument sendUnsignDocument)
		{
			TalroVia.sendUnsignDocumentRequest inValue = new TalroVia.sendUnsignDocumentRequest();
			inValue.sendUnsignDocument = sendUnsignDocument;
			return ((TalroVia.GateServicePortType)(this)).sendUnsignDocumentAsync(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		TalroVia.sendDocumentWithAttachmentResponse1 TalroVia.GateServicePortType.sendDocumentWithAttachment(TalroVia.sendDocumentWithAttachmentRequest request)
		{
			return base.Channel.sendDocumentWithAttachment(request);
		}
		
		public TalroVia.sendDocumentWithAttachmentResponse sendDocumentWithAttachment(TalroVia.sendDocumentWithAttachment sendDocumentWithAttachment1)
		{
			TalroVia.sendDocumentWithAttachmentRequest inValue = new TalroVia.sendDocumentWithAttachmentRequest();
			inValue.sendDocumentWithAttachment = sendDocumentWithAttachment1;
			TalroVia.sendDocumentWithAttachmentResponse1 retVal = ((TalroVia.GateServicePortType)(this)).sendDocumentWithAttachment(inValue);
			return retVal.sendDocumentWithAttachmentResponse;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		System.Threading.Tasks.Task<TalroVia.sendDocumentWithAttachmentResponse1> TalroVia.GateServicePortType.sendDocumentWithAttachmentAsync(TalroVia.sendDocumentWithAttachmentRequest request)
		{
			return base.Channel.sendDocumentWithAttachmentAsync(request);
		}
		
		public System.Threading.Tasks.Task<TalroVia.sendDocumentWithAttachmentResponse1> sendDocumentWithAttachmentAsync(TalroVia.sendDocumentWithAttachment sendDocumentWithAttachment)
		{
			TalroVia.sendDocumentWithAttachmentRequest inValue = new TalroVia.sendDocumentWithAttachmentRequest();
			inValue.sendDocumentWithAttachment = sendDocumentWithAttachment;
			return ((TalroVia.GateServicePortType)(this)).sendDocumentWithAttachmentAsync(inValue);
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		TalroVia.requestUPOResponse1 TalroVia.GateServicePortType.requestUPO(TalroVia.requestUPORequest request)
		{
			return System.Threading.Tasks.Task.Run(() => base.Channel.requestUPO(request)).GetAwaiter().GetResult();
		}
		
		public TalroVia.requestUPOResponse requestUPO(TalroVia.requestUPO requestUPO1)
		{
			TalroVia.requestUPORequest inValue = new TalroVia.requestUPORequest();
			inValue.requestUPO = requestUPO1;
			TalroVia.requestUPOResponse1 retVal = ((TalroVia.GateServicePortType)(this)).requestUPO(inValue);
			return retVal.requestUPOResponse;
		}
		
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		System.Threading.Tasks.Task<TalroVia.requestUPOResponse1> TalroVia.GateServicePortType.requestUPOAsync(TalroVia.requestUPORequest request)
		{
			return base.Channel.requestUPOAsync(request);
		}
		
		public System.Threading.Tasks.Task<TalroVia.requestUPOResponse1> requestUPOAsync(TalroVia.requestUPO requestUPO)
		{
			TalroVia.requestUPORequest inValue = new TalroVia.requestUPORequest();
			inValue.requestUPO = requestUPO;
			return ((TalroVia.GateServicePortType)(this)).requestUPOAsync(inValue);
		}
		
		public virtual System.Threading.Tasks.Task OpenAsync()
		{
			return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
		}
		
		public virtual System.Threading.Tasks.Task CloseAsync()
		{
			return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginClose(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndClose));
		}
		
		private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration)
		{
			if ((endpointConfiguration == EndpointConfiguration.GateServiceSOAP12port))
			{
				System.ServiceModel.Channels.CustomBinding result = new System.ServiceModel.Channels.CustomBinding();
				System.ServiceModel.Channels.TextMessageEncodingBindingElement textBindingElement = new System.ServiceModel.Channels.TextMessageEncodingBindingElement();
				textBindingElement.MessageVersion = System.ServiceModel.Channels.MessageVersion.CreateVersion(System.ServiceModel.EnvelopeVersion.Soap12, System.ServiceModel.Channels.AddressingVersion.None);
				result.Elements.Add(textBindingElement);
				System.ServiceModel.Channels.HttpTransportBindingElement httpsBindingElement = GetEndpointAddress(endpointConfiguration).Uri.Scheme == "https" ? new System.ServiceModel.Channels.HttpsTransportBindingElement() : new System.ServiceModel.Channels.HttpTransportBindingElement();
				httpsBindingElement.AllowCookies = true;
				httpsBindingElement.MaxBufferSize = int.MaxValue;
				httpsBindingElement.MaxReceivedMessageSize = int.MaxValue;
				result.Elements.Add(httpsBindingElement);
				return result;
			}
			if ((endpointConfiguration == EndpointConfiguration.GateServiceSOAP11port))
			{
				System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
				result.MaxBufferSize = int.MaxValue;
				result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
				result.MaxReceivedMessageSize = int.MaxValue;
				result.AllowCookies = true;
				result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
				return result;
			}
			throw new System.InvalidOperationException(string.Format("Nie znaleziono punktu końcowego o nazwie \'{0}\'.", endpointConfiguration));
		}
		
		/// <summary>
		/// The address of the gateway for each port.
		/// </summary>
		private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration)
		{
			if ((endpointConfiguration == EndpointConfiguration.GateServiceSOAP12port))
			{
				return new System.ServiceModel.EndpointAddress(Galnevex.Library.Internet.Address("https://bramka.e-deklaracje.mf.gov.pl/uslugi/dokumenty/"));
			}
			if ((endpointConfiguration == EndpointConfiguration.GateServiceSOAP11port))
			{
				return new System.ServiceModel.EndpointAddress(Galnevex.Library.Internet.Address("https://bramka.e-deklaracje.mf.gov.pl/uslugi/dokumenty/"));
			}
			throw new System.InvalidOperationException(string.Format("Nie znaleziono punktu końcowego o nazwie \'{0}\'.", endpointConfiguration));
		}
	}
}
