/*
 * Writes user name tokens as a UsernameToken that carries a SHA-1 digest instead of the password
 * text. The digest covers a fresh random nonce, a UTC creation time and the password, and the
 * nonce and time are written beside it. Every other token type is handed to
 * WSSecurityTokenSerializer. DigestUsernameSecurityTokenManager chooses the security version and
 * BSP flag that the constructor passes to the base.
 */
using System;
using System.IdentityModel.Tokens;
using System.Security.Cryptography;
using System.ServiceModel.Security;
using System.Text;
using System.Xml;

namespace EVTAVAN.ARC.Engine.ServiceCommunications.Security
{
    /// <summary>
    /// Writes a user name token as a WS-Security UsernameToken with a PasswordDigest, a Nonce and a
    /// Created time; every other token is written as WSSecurityTokenSerializer writes it.
    /// </summary>
    internal class DigestUsernameTokenSerializer : WSSecurityTokenSerializer
    {
        private const string WsseNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string WsuNamespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string PasswordDigestType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#PasswordDigest";
        private const string Base64BinaryEncodingType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        public DigestUsernameTokenSerializer(SecurityVersion securityVersion, bool emitBspRequiredAttributes)
            : base(securityVersion, emitBspRequiredAttributes)
        {
        }

        protected override bool CanWriteTokenCore(SecurityToken token)
        {
            // Claims user name tokens even where the base would not, so that they reach
            // WriteTokenCore below.
            return token is UserNameSecurityToken || base.CanWriteTokenCore(token);
        }

        protected override void WriteTokenCore(XmlWriter writer, SecurityToken token)
        {
            UserNameSecurityToken userNameToken = token as UserNameSecurityToken;
            // Tokens that are not user name tokens are written exactly as the base writes them.
            if (userNameToken == null)
            {
                base.WriteTokenCore(writer, token);
                return;
            }

            // A fresh nonce and creation time for every token written, so a digest cannot be
            // replayed as another message's.
            byte[] nonce = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(nonce);
            }
            // Invariant culture and a fixed pattern give a 24-character UTC string with
            // milliseconds and a Z suffix. The same string is hashed and written in Created, so
            // the two always match.
            string created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);

            // The element and attribute namespaces are the fixed 1.0 wsse and wsu constants,
            // whatever security version the constructor received.
            writer.WriteStartElement("wsse", "UsernameToken", WsseNamespace);
            writer.WriteAttributeString("wsu", "Id", WsuNamespace, token.Id);
            writer.WriteElementString("wsse", "Username", WsseNamespace, userNameToken.UserName);
            writer.WriteStartElement("wsse", "Password", WsseNamespace);
            writer.WriteAttributeString("Type", PasswordDigestType);
            // The digest uses the raw nonce bytes and the created string that are written after
            // it.
            writer.WriteString(ComputePasswordDigest(nonce, created, userNameToken.Password));
            writer.WriteEndElement();
            writer.WriteStartElement("wsse", "Nonce", WsseNamespace);
            writer.WriteAttributeString("EncodingType", Base64BinaryEncodingType);
            // The raw 16 nonce bytes are sent as Base64 text; the digest was taken over the bytes,
            // not over this text.
            writer.WriteString(Convert.ToBase64String(nonce));
            writer.WriteEndElement();
            writer.WriteElementString("wsu", "Created", WsuNamespace, created);
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// PasswordDigest = Base64(SHA-1(nonce + created + password)), the created time and the
        /// password taken as UTF-8 text.
        /// </summary>
        internal static string ComputePasswordDigest(byte[] nonce, string created, string password)
        {
            // The digest is taken over the nonce, then the created string, then the password, in
            // that order. For example, a 16-byte nonce, the 24-byte created string and the
            // password "abc" give a 43-byte buffer, which is hashed to 20 bytes and
            // Base64-encoded.
            byte[] createdBytes = Encoding.UTF8.GetBytes(created);
            // A null password is hashed as an empty string, so the digest then covers only the
            // nonce and the created time.
            byte[] passwordBytes = Encoding.UTF8.GetBytes(password ?? string.Empty);
            byte[] buffer = new byte[nonce.Length + createdBytes.Length + passwordBytes.Length];
            Buffer.BlockCopy(nonce, 0, buffer, 0, nonce.Length);
            Buffer.BlockCopy(createdBytes, 0, buffer, nonce.Length, createdBytes.Length);
            Buffer.BlockCopy(passwordBytes, 0, buffer, nonce.Length + createdBytes.Length, passwordBytes.Length);
            using (SHA1 sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(buffer));
            }
        }
    }
}
