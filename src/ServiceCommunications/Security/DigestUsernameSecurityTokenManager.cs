/*
 * Builds the token serializer for DigestUsernameCredentials. It reads the security specifications
 * listed by the requested token version to choose the WS-Security version and whether BSP-required
 * attributes are emitted, then passes both choices to a new DigestUsernameTokenSerializer.
 */
using System.IdentityModel.Selectors;
using System.ServiceModel;
using System.ServiceModel.Security;

namespace EVTAVAN.ARC.Engine.ServiceCommunications.Security
{
    /// <summary>
    /// Token manager of DigestUsernameCredentials: tokens are written by DigestUsernameTokenSerializer.
    /// </summary>
    internal class DigestUsernameSecurityTokenManager : ClientCredentialsSecurityTokenManager
    {
        /// <summary>
        /// Compared by exact string against the listed specifications; when it is present, the
        /// serializer is built for WS-Security 1.1.
        /// </summary>
        private const string WSSecurity11Specification = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
        /// <summary>
        /// When it is present, the serializer emits BSP-required attributes.
        /// </summary>
        private const string BasicSecurityProfileSpecification = "http://ws-i.org/profiles/basic-security/core/1.0";

        public DigestUsernameSecurityTokenManager(DigestUsernameCredentials credentials)
            : base(credentials)
        {
        }

        /// <summary>
        /// The WS-Security version and BSP attributes follow the specifications the binding asks
        /// for (WS-Security 1.0 unless 1.1 is listed).
        /// </summary>
        public override SecurityTokenSerializer CreateSecurityTokenSerializer(SecurityTokenVersion version)
        {
            SecurityVersion securityVersion = SecurityVersion.WSSecurity10;
            bool emitBspRequiredAttributes = false;
            // A null version keeps WS-Security 1.0 without BSP attributes. The 1.1 check and the
            // BSP check are independent, so either can be set without the other.
            if (version != null)
            {
                if (version.GetSecuritySpecifications().Contains(WSSecurity11Specification))
                    securityVersion = SecurityVersion.WSSecurity11;
                emitBspRequiredAttributes = version.GetSecuritySpecifications().Contains(BasicSecurityProfileSpecification);
            }
            return new DigestUsernameTokenSerializer(securityVersion, emitBspRequiredAttributes);
        }
    }
}
