using System.Security.Cryptography.X509Certificates;

namespace EVTAVAN.ARC.Engine.Models
{
	/// <summary>
	/// Connection settings that RestSharpRequestHandler sends a request with. Timeout is in
	/// milliseconds (RestClient.Timeout); 0 keeps RestSharp's default.
	/// </summary>
	public class RestSharpConnectionModel : IClientConnectionModel
	{
		public string Url { get; set; }
		public string UserID { get; set; }
		public string Password { get; set; }
		public X509Certificate2Collection ClientCertificateCollection { get; set; }
		public int Timeout { get; set; }
	}
}
