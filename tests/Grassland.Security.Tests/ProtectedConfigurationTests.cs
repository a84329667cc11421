/*
 * Checks the protected configuration provider's refusals and its pass-through, using sections
 * built from XML strings.
 */
using System;
using System.Xml;
using Xunit;

namespace Grassland.Security.Tests
{
    public class ProtectedConfigurationTests
    {
        /// <summary>
        /// Parses the text and returns its root element, which stands for a configuration section.
        /// </summary>
        private static XmlNode node(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        [Fact]
        public void Decrypt_RefusesASectionWhoseSignatureDoesNotMatch()
        {
            // A section carrying an EncryptedKey and a Signature that does not verify against it.
            var section = node("<EncryptedData><Data>AAAA</Data><EncryptedKey>" + Convert.ToBase64String(new byte[40]) +
                "</EncryptedKey><Signature>" + Convert.ToBase64String(new byte[128]) + "</Signature></EncryptedData>");

            var error = Assert.Throws<ApplicationException>(() => new GrasslandProtectedConfigurationProvider().Decrypt(section));
            Assert.Equal("Configuration file has been tampered", error.Message);
        }

        [Fact]
        public void Decrypt_ReturnsASectionWithoutAKeyAsItIs()
        {
            var section = node("<appSettings><add key=\"a\" value=\"b\" /></appSettings>");

            // Without an EncryptedKey, the section comes back unchanged, compared by its full XML.
            Assert.Equal(section.OuterXml, new GrasslandProtectedConfigurationProvider().Decrypt(section).OuterXml);
        }

        [Fact]
        public void Encrypt_RefusesOnAMachineWithoutTheGrasslandCertificate()
        {
            // The test machine is expected to lack the certificate, so Encrypt refuses with this
            // message.
            var error = Assert.Throws<ApplicationException>(() => new GrasslandProtectedConfigurationProvider().Encrypt(node("<appSettings />")));
            Assert.Equal("This machine is not able to modify configuration file", error.Message);
        }
    }
}
