/*
 * Builds WCF client channels that use DigestUsernameCredentials, a username and password, and
 * service and client X.509 certificates found by thumbprint in the LocalMachine\My store. It also
 * sends operations through a channel with a ReplyTo header and an optional WS-Addressing
 * MessageID. One shared closeFactory delegate holds the cleanup for the factory from the latest
 * Create call. The seven-argument Create runs any pending cleanup before building a new factory,
 * and Dispose runs whatever cleanup remains.
 */
using EVTAVAN.ARC.Engine.ServiceCommunications.Security;
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace EVTAVAN.ARC.Engine.ServiceCommunications.Proxy
{
    public class ServiceProxyFactory : IServiceProxyFactory, IDisposable
    {
        /// <summary>
        /// Cleanup for the factory from the most recent Create. It is null when nothing is pending,
        /// and each Create overwrites it.
        /// </summary>
        private Action closeFactory = null;

        public ServiceProxyFactory()
        {
        }

        public T Create<T>(string userName, string password, string serverCertificateThumbprint, string clientCertificateThumbprint)
        {
            ChannelFactory<T> factory = null;
            // "*" makes WCF take the first client endpoint in configuration whose contract is T.
            factory = new ChannelFactory<T>("*");
            // Swaps the endpoint's default credentials behavior for DigestUsernameCredentials
            // before the username, password and certificates are assigned.
            factory.Endpoint.Behaviors.Remove<ClientCredentials>();
            factory.Endpoint.Behaviors.Add(new DigestUsernameCredentials());
            factory.Credentials.UserName.UserName = userName;
            factory.Credentials.UserName.Password = password;
            // If no certificate with the given thumbprint exists in LocalMachine\My, this throws.
            factory.Credentials.ServiceCertificate.SetDefaultCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByThumbprint, serverCertificateThumbprint);
            factory.Credentials.ClientCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByThumbprint, clientCertificateThumbprint);

            var proxy = factory.CreateChannel();
            // Captures factory and proxy. Abort is used when either is faulted, because Close on a
            // faulted object throws. Created, Opening and Opened are closed gracefully. Closing
            // and Closed are left untouched.
            closeFactory = () =>
            {
                if (factory.State == CommunicationState.Faulted || ((ICommunicationObject)proxy).State == CommunicationState.Faulted)
                {
                    factory.Abort();
                    factory = null;
                }
                else if (factory.State == CommunicationState.Opened || factory.State == CommunicationState.Opening || factory.State == CommunicationState.Created)
                {
                    factory.Close();
                    factory = null;
                }
            };

            return proxy;
        }

        /// <summary>
        /// Uses the binding configuration named endpointName, but takes the address and expected
        /// DNS identity from the arguments instead of configuration.
        /// </summary>
        public T Create<T>(string serverCertificateThumbprint, string clientCertificateThumbprint, string userName, string password, string endpointName, string pendpointAddress, string pdnsIdentity)
        {
            string endpointAddress = null;
            string dnsEndpointAddress = null;
            // Releases the previous factory first, so at most one factory awaits cleanup.
            if (closeFactory != null)
            {
                closeFactory();
                closeFactory = null;
            }
            endpointAddress = pendpointAddress;
            dnsEndpointAddress = pdnsIdentity;
            // The address must be an absolute URI; a relative or null string throws here.
            EndpointAddress ea = new EndpointAddress(new Uri(endpointAddress, UriKind.Absolute), new DnsEndpointIdentity(dnsEndpointAddress), new AddressHeaderCollection());
            ChannelFactory<T> factory = new ChannelFactory<T>(endpointName, ea);
            if (factory.Credentials == null)
            {
                throw new ArgumentException("ChannelFactory Credentials property is null.");
            }
            factory.Endpoint.Behaviors.Remove<ClientCredentials>();
            factory.Endpoint.Behaviors.Add(new DigestUsernameCredentials());
            factory.Credentials.UserName.UserName = userName;
            factory.Credentials.UserName.Password = password;
            factory.Credentials.ServiceCertificate.SetDefaultCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByThumbprint, serverCertificateThumbprint);
            factory.Credentials.ClientCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindByThumbprint, clientCertificateThumbprint);
            // Opened explicitly, so configuration or credential errors surface before a channel is
            // handed out.
            factory.Open();
            var proxy = factory.CreateChannel();

            closeFactory = () =>
            {
                if (factory.State == CommunicationState.Faulted || ((ICommunicationObject)proxy).State == CommunicationState.Faulted)
                {
                    factory.Abort();
                    factory = null;
                }
                else if (factory.State == CommunicationState.Opened || factory.State == CommunicationState.Opening || factory.State == CommunicationState.Created)
                {
                    factory.Close();
                    factory = null;
                }
            };

            return proxy;
        }

        /// <summary>
        /// The scope ties the outgoing headers to the operation invoked inside it. The proxy must
        /// implement IContextChannel, or the cast throws. The operation's result is returned as is.
        /// </summary>
        public TR InvokeProxyOperationWithinContext<T, TR>(Func<T, TR> operation, object proxy, T emvsMessage, string replyToUrl, string correlationId)
        {
            using (new OperationContextScope((IContextChannel)proxy))
            {
                OperationContext.Current.OutgoingMessageHeaders.ReplyTo = new EndpointAddress(replyToUrl);

                // A null or empty correlationId sends no MessageID, but a whitespace-only value is
                // still sent.
                if (!string.IsNullOrEmpty(correlationId))
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("MessageID", "http://www.w3.org/2005/08/addressing", correlationId));
                }

                return operation(emvsMessage);
            }
        }

        public void InvokeProxyOperationWithinContext<T>(Action<T> operation, object proxy, T emvsMessage, string replyToUrl, string correlationId)
        {
            using (new OperationContextScope((IContextChannel)proxy))
            {
                OperationContext.Current.OutgoingMessageHeaders.ReplyTo = new EndpointAddress(replyToUrl);

                // Unlike the overload that returns a value, a whitespace-only correlationId is
                // skipped here as well.
                if (correlationId != null && correlationId.Trim() != "")
                {
                    OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("MessageID", "http://www.w3.org/2005/08/addressing", correlationId));
                }

                operation(emvsMessage);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed cleanup happens, and only when disposing. Because the delegate is nulled
        /// after it runs, a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (closeFactory != null)
                {
                    closeFactory();
                    closeFactory = null;
                }
            }
        }
    }
}
