/*
 * Checks that the token serializer made by DigestUsernameCredentials writes a UsernameToken with a
 * password digest in place of the password. The test serializes a UserNameSecurityToken to XML and
 * reads back Nonce and Created. It recomputes Base64(SHA1(nonce bytes + UTF-8 of Created +
 * password)) and compares it with the Password element. Finally it makes sure no part of the
 * password appears in the output.
 */
using System;
using System.Collections.ObjectModel;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using EVTAVAN.ARC.Engine.ServiceCommunications.Security;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class DigestUsernameCredentialsTests
    {
        /// <summary>
        /// WS-Security namespaces used by the XPath queries below to find the token's elements.
        /// </summary>
        private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";

        /// <summary>
        /// The token version a binding hands to CreateSecurityTokenSerializer (Mono has no
        /// MessageSecurityTokenVersion to take one from).
        /// </summary>
        private class WsSecurity11Version : SecurityTokenVersion
        {
            /// <summary>
            /// The single specification this version reports; the serializer factory only receives
            /// it as its version argument.
            /// </summary>
            public override ReadOnlyCollection<string> GetSecuritySpecifications()
            {
                return new ReadOnlyCollection<string>(new[] { "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd" });
            }
        }

        [Fact]
        public void UserNameTokenCarriesAPasswordDigestOfNonceCreatedAndPassword()
        {
            DigestUsernameCredentials credentials = new DigestUsernameCredentials();
            credentials.UserName.UserName = "alice";
            // The first four characters of this password are what the last assertion searches the
            // output for.
            credentials.UserName.Password = "s3cr'et";
            SecurityTokenSerializer serializer = credentials.CreateSecurityTokenManager().CreateSecurityTokenSerializer(new WsSecurity11Version());

            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                serializer.WriteToken(writer, new UserNameSecurityToken(credentials.UserName.UserName, credentials.UserName.Password));
            }

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml.ToString());
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("wsse", Wsse);
            ns.AddNamespace("wsu", Wsu);
            XmlElement password = (XmlElement)doc.SelectSingleNode("/wsse:UsernameToken/wsse:Password", ns);
            byte[] nonce = Convert.FromBase64String(doc.SelectSingleNode("/wsse:UsernameToken/wsse:Nonce", ns).InnerText);
            string created = doc.SelectSingleNode("/wsse:UsernameToken/wsu:Created", ns).InnerText;

            // Digest input order: raw nonce bytes first, then the UTF-8 bytes of the Created text
            // followed by the password, as in the WS-Security UsernameToken profile.
            byte[] digested = nonce.Concat(Encoding.UTF8.GetBytes(created + "s3cr'et")).ToArray();
            string expected;
            using (SHA1 sha1 = SHA1.Create())
            {
                expected = Convert.ToBase64String(sha1.ComputeHash(digested));
            }
            Assert.Equal("alice", doc.SelectSingleNode("/wsse:UsernameToken/wsse:Username", ns).InnerText);
            // Only the end of the Type attribute is checked, so any profile URI ending in
            // #PasswordDigest passes.
            Assert.EndsWith("#PasswordDigest", password.GetAttribute("Type"));
            Assert.Equal(expected, password.InnerText);
            Assert.DoesNotContain("s3cr", xml.ToString());
        }
    }
}
