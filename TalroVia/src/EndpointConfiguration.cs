/*
 * Two endpoint choices, named after SOAP 1.2 and SOAP 1.1 ports.
 */
namespace TalroVia
{
	public enum EndpointConfiguration
	{
		GateServiceSOAP12port,
		GateServiceSOAP11port,
	}
}
