using System.IdentityModel.Selectors;
using System.ServiceModel.Description;

namespace EVTAVAN.ARC.Engine.ServiceCommunications.Security
{
    /// <summary>
    /// Client credentials whose user name token carries the password as a WS-Security
    /// PasswordDigest (with Nonce and Created) instead of plain text. User name, password and
    /// certificates are set through the usual ClientCredentials members.
    /// </summary>
    public class DigestUsernameCredentials : ClientCredentials
    {
        public DigestUsernameCredentials()
        {
        }

        protected DigestUsernameCredentials(DigestUsernameCredentials other)
            : base(other)
        {
        }

        protected override ClientCredentials CloneCore()
        {
            return new DigestUsernameCredentials(this);
        }

        public override SecurityTokenManager CreateSecurityTokenManager()
        {
            return new DigestUsernameSecurityTokenManager(this);
        }
    }
}
