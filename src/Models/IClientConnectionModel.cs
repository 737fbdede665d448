/*
 * Connection settings for a client endpoint: a URL, user credentials, X.509 client certificates
 * and an integer timeout.
 */
using System.Security.Cryptography.X509Certificates;

namespace EVTAVAN.ARC.Engine.Models
{
    public interface IClientConnectionModel
    {
        string Url { get; set; }
        string UserID { get; set; }
        string Password { get; set; }
        X509Certificate2Collection ClientCertificateCollection { get; set; }
        int Timeout { get; set; }
    }
}
