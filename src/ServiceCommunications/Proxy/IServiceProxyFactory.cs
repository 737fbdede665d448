using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.Net.Mail;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using RestSharp;
using RestSharp.Authenticators;
using System.Windows.Forms;
using EVTAVAN.ARC.Engine.Configuration;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.BusinessObjects.EmailXml;
using EVTAVAN.ARC.Engine.BusinessObjects.MohXml2013;
using EVTAVAN.ARC.Engine.Models;

namespace EVTAVAN.ARC.Engine.ServiceCommunications.Proxy
{
    /// <summary>
    /// Defines the interface IServiceProxyFactory.
    /// </summary>
    public interface IServiceProxyFactory
	{
		/// <summary>
		/// Creates a proxy to call the specified service contract (T).
		/// </summary>
		T Create<T>(string userName, string password, string serverCertificateThumbprint, string clientCertificateThumbprint);

		/// <summary>
		/// Creates a proxy to call the specified service contract (T).
		/// </summary>
		T Create<T>(string serverCertificateThumbprint, string clientCertificateThumbprint, string userName, string password, string endpointName, string pendpointAddress, string pdnsIdentity);

		/// <summary>
		/// Invokes an operation (returns a value) on the specified service proxy within a 
		/// header context that includes the specified message, replyTo URL and correlationId.
		/// </summary>
		TR InvokeProxyOperationWithinContext<T, TR>(Func<T, TR> operation, object proxy, T emvsMessage, String replyToUrl, String correlationId);

		/// <summary>
		/// Invokes an operation (no return value) on the specified service proxy within a 
		/// header context that includes the specified message, replyTo URL and correlationId.
		/// </summary>
		void InvokeProxyOperationWithinContext<T>(Action<T> operation, object proxy, T emvsMessage, String replyToUrl, String correlationId);
	}
}
