/*
 * Protects configuration sections with a hybrid scheme. Encrypt writes the section XML through a
 * fresh 3DES key and IV, wraps that IV and key with an RSA public key, and signs a SHA1 hash of
 * the wrapped blob with the private key of a certificate from the current user's personal store.
 * The result is an EncryptedData element with Data, EncryptedKey and Signature children. Decrypt
 * reverses this: it checks the signature against an embedded public key first, and only then
 * unwraps the IV and key with the embedded application private key and decrypts Data back into
 * XML. The three key strings set in the constructor are the only state shared across calls.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;


namespace Grassland.Security
{
    /// <summary>
    /// Plugs into the configuration system's protected-section mechanism, which calls Encrypt when
    /// saving a section and Decrypt when reading one.
    /// </summary>
    public class GrasslandProtectedConfigurationProvider : ProtectedConfigurationProvider
    {
        /// <summary>
        /// RSA public key in FromXmlString form, used only by Decrypt to verify the Signature
        /// element.
        /// </summary>
        string PublicKey { get; set; }
        /// <summary>
        /// Used only by Encrypt to wrap the 3DES IV and key; decryptKey must hold the matching
        /// private key for the result to be readable.
        /// </summary>
        string ApplicationPublicKey { get; set; }
        /// <summary>
        /// Read by decryptKey through FromXmlString, so it must hold an RSA key in that XML form
        /// including its private parameters.
        /// </summary>
        string ApplicationPrivateKey { get; set; }

        public GrasslandProtectedConfigurationProvider()
        {
            PublicKey = "<RSAKeyValue><Modulus>k5oxIFeT98Nrt+PH3dDuCMmSafUr5HpCieivwJQfGoQt/kFidWASO170n5dPRmXCbaA7E3Mn52Fru6hGrbQzQgCyQwTpsyXPJOV+j1+0CZUkesNS/O39LARU+rVpelYQfayVBczX74WhzItETMkVNlvtQmqj4JcRXnUM8GfxW1k=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            ApplicationPublicKey = "<RSAKeyValue><Modulus>tUmm7Y9TBJDXnp34fRmqhhsT4hI1kFZBVGHQLr9PqjEZRcrqiP0Qoab3dRn2xOebcE4iwidkLW+CfKGDOqaI5Pe7lNCNpZp7bpAVwrv6Q5A/NjTjSzxCTm6WkKKjEolPxhc/cm7uE/oVyruYlw5BorfbT45alqgzTwoF/m/gVg0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            ApplicationPrivateKey = "APPLICATION_PRIVATE_KEY_PLACEHOLDER";
        }
        public override XmlNode Decrypt(XmlNode encryptedNode)
        {
            XmlDocument decryptedXmlDocument = new XmlDocument();
            // Reparsed into LINQ to XML so child elements can be looked up by name.
            XElement encryptedElement = XElement.Parse(encryptedNode.OuterXml);

            var encryptedKeyNode = encryptedElement.Element("EncryptedKey");

            // A section without an EncryptedKey child is treated as not protected by this scheme
            // and handed back as parsed, with no signature check.
            if (encryptedKeyNode == null)
            {
                decryptedXmlDocument.LoadXml(encryptedNode.OuterXml);
                return decryptedXmlDocument;
            }

            #region Retrieve info

            //Retrieve encrypted node parts

            string encryptedKey = encryptedElement.Element("EncryptedKey").Value;

            string signature = encryptedElement.Element("Signature").Value;

            string encryptedValue = encryptedElement.Element("Data").Value;

            #endregion

            // To check sign of encrypted symetric key

            #region Validation

            bool validated = validateSymmetricKey(encryptedKey, signature, PublicKey);

            // The signature is checked before any RSA decryption, so a key blob altered after
            // signing is rejected before it is used.
            if (validated == false)
            {
                throw new ApplicationException("Configuration file has been tampered");
            }

            #endregion

            #region Decrypt Data with 3DES

            // decryptKey returns the IV first and the key second, which is why the tuple items are
            // read in this order.
            var rKey = decryptKey(encryptedKey);
            byte[] key = rKey.Item2;
            byte[] iv = rKey.Item1;

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            // Data holds base64 ciphertext; the CryptoStream decrypts as the reader pulls bytes,
            // using the provider's default mode and padding, the same defaults Encrypt used.
            MemoryStream ms_out = new MemoryStream(Convert.FromBase64String(encryptedValue));

            CryptoStream cs = new CryptoStream(ms_out, tdes.CreateDecryptor(key, iv), CryptoStreamMode.Read);

            StreamReader stmr = new StreamReader(cs);

            string data = stmr.ReadToEnd();

            // The plaintext is the OuterXml written by Encrypt plus a trailing newline from
            // WriteLine, which LoadXml accepts as whitespace.
            decryptedXmlDocument.LoadXml(data);

            return decryptedXmlDocument.DocumentElement;

            #endregion
        }


        public override XmlNode Encrypt(XmlNode node)
        {
            #region Encrypt Data with 3DES
            TripleDESCryptoServiceProvider tDes = new TripleDESCryptoServiceProvider();
            // A new IV and key on every call means each save yields different ciphertext,
            // EncryptedKey and Signature.
            tDes.GenerateIV();
            tDes.GenerateKey();
            string data = String.Empty;
            using (var ms = new MemoryStream())
            {
                // create 3DES cryptostream to encrypt the data
                using (var cs = new CryptoStream(ms, tDes.CreateEncryptor(tDes.Key, tDes.IV), System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    // encrypt the data using 3DES
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        // write section xml into the cryptostream
                        sw.WriteLine(node.OuterXml);
                        // Closing the writer also closes the CryptoStream, which flushes the final
                        // padded block into ms; reading ms earlier would miss that block.
                        // MemoryStream.ToArray still works after the stream is closed.
                        sw.Close();
                        // read encrypted data
                        data = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }

            #endregion
            #region Encrypt 3DES symmetric key with asymmetric public key
            // With the fOAEP flag false, IV and key are each encrypted separately with PKCS#1 v1.5
            // padding, giving one RSA block per value.
            RSACryptoServiceProvider asymetricKey = new RSACryptoServiceProvider();

            // first we will import public key 
            asymetricKey.FromXmlString(ApplicationPublicKey);

            // then we will encrypt symmetric key using public key
            byte[] encryptedSymmetricIV = asymetricKey.Encrypt(tDes.IV, false);

            byte[] encryptedSymmetricKey = asymetricKey.Encrypt(tDes.Key, false);

            // This exact base64 string is what gets hashed, signed, stored and later verified.
            string encryptedSymmetricData = encryptKey(encryptedSymmetricIV, encryptedSymmetricKey);
            #endregion
            #region Create hash for 3DES symmetric key and sign with asymmetric private key.
            string encryptedSymmetricKeyHash = createSymmetricKeyHash(encryptedSymmetricData);

            string encryptedSymmetricKeyHashSigned = signSymmetricKeyHash(encryptedSymmetricKeyHash);
            #endregion

            // Decrypt finds Data, EncryptedKey and Signature by name, so their order here does not
            // matter to it.
            XmlDocument xmlDocument = new XmlDocument();

            // to keep root node name consistent with any kind of protected configuration sections.
            var encryptedDataElement = xmlDocument.CreateElement("EncryptedData");
            // create <Data> node
            var dataElement = xmlDocument.CreateElement("Data");
            // set encrypted data
            dataElement.AppendChild(xmlDocument.CreateTextNode(data));
            // add <Data> node into encrypted section root
            encryptedDataElement.AppendChild(dataElement);
            // create <Key> node
            var keyElement = xmlDocument.CreateElement("EncryptedKey");
            // set encrypted 3DES key
            keyElement.AppendChild(xmlDocument.CreateTextNode(encryptedSymmetricData));
            // add <Key> node into encrypted section root
            encryptedDataElement.AppendChild(keyElement);
            // create <Signature> node
            var signatureElement = xmlDocument.CreateElement("Signature");
            // set signed hash for 3DES key
            signatureElement.AppendChild(xmlDocument.CreateTextNode(encryptedSymmetricKeyHashSigned));
            // add <Signature> node into encrypted section root
            encryptedDataElement.AppendChild(signatureElement);
            // add encrypted seciton root into xmldocument
            xmlDocument.AppendChild(encryptedDataElement);
            return xmlDocument;
        }

        /// <summary>
        /// Hashes the UTF-16 bytes of the base64 text, not the decoded bytes, so Encrypt and
        /// validateSymmetricKey must pass the same string form. SHA1 yields 20 bytes, returned as
        /// 28 base64 characters.
        /// </summary>
        string createSymmetricKeyHash(string input)
        {
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] inputBytes = encoding.GetBytes(input);

            // Create a hash value from the key.  
            var shac = new SHA1Managed();
            return Convert.ToBase64String(shac.ComputeHash(inputBytes));
        }

        string signSymmetricKeyHash(string hash)
        {
            // Sign hash with machine's private key. FindBySubjectName looks for the certificate
            // installed on the machine by its subject name
            var certificateStore = new X509Store(StoreName.My);
            // An X509Store built from only a store name opens the current user's My store.
            certificateStore.Open(OpenFlags.ReadOnly);
            // With validOnly true, only certificates that pass chain validation are kept; the
            // first match is used.
            X509Certificate2 certificate = certificateStore.Certificates.Find(X509FindType.FindBySubjectName, "Grassland", true).OfType<X509Certificate2>().FirstOrDefault();

            if (certificate != null)
            {
                // Load private key from certificate
                RSACryptoServiceProvider privateKey = new RSACryptoServiceProvider();
                // Copies the certificate's key, with private parameters, into a new provider the
                // formatter can sign with.
                privateKey.FromXmlString(certificate.PrivateKey.ToXmlString(true));

                // Sign hash with certificate's private key.
                var formatter = new RSAPKCS1SignatureFormatter(privateKey);
                formatter.SetHashAlgorithm("SHA1");
                // Signs the already computed 20-byte hash rather than the text, so the algorithm
                // name set above must match the one createSymmetricKeyHash uses.
                byte[] signedHashValue = formatter.CreateSignature(Convert.FromBase64String(hash));

                return Convert.ToBase64String(signedHashValue);
            }

            // Reached only when no valid matching certificate exists, so Encrypt produces no
            // output.
            throw new ApplicationException("This machine is not able to modify configuration file");
        }

        bool validateSymmetricKey(string key, string signature, string publicKey)
        {
            // Recomputes the hash from the EncryptedKey text exactly as Encrypt did; a mismatch
            // makes VerifySignature return false rather than throw.
            string keyHash = createSymmetricKeyHash(key);

            // Load public key 
            RSACryptoServiceProvider publicKeyProvider = new RSACryptoServiceProvider();
            publicKeyProvider.FromXmlString(publicKey);

            // Create a signing formatter with the appropriate provider.
            var formatter = new RSAPKCS1SignatureDeformatter(publicKeyProvider);
            formatter.SetHashAlgorithm("SHA1");

            byte[] signedHashValue = Convert.FromBase64String(signature);
            byte[] hashedData = Convert.FromBase64String(keyHash);
            // ValidateSignature the formatted value.
            return formatter.VerifySignature(hashedData, signedHashValue);
        }

        string encryptKey(byte[] encrytedIV, byte[] encrytedKey)
        {
            // Layout is a 4-byte IV length, a 4-byte key length, then the IV blob and key blob.
            // For two 128-byte RSA blocks the array is 8 + 128 + 128 = 264 bytes, with the IV at
            // offset 8 and the key at offset 136.
            byte[] encryptedAllKey = new byte[8 + encrytedIV.Length + encrytedKey.Length];
            // BitConverter uses the machine's byte order, and decryptKey reads the lengths back
            // with the same convention.
            Array.Copy(BitConverter.GetBytes(encrytedIV.Length), 0, encryptedAllKey, 0, 4);
            Array.Copy(BitConverter.GetBytes(encrytedKey.Length), 0, encryptedAllKey, 4, 4);
            Array.Copy(encrytedIV, 0, encryptedAllKey, 8, encrytedIV.Length);
            Array.Copy(encrytedKey, 0, encryptedAllKey, 8 + encrytedIV.Length, encrytedKey.Length);
            return Convert.ToBase64String(encryptedAllKey);

        }

        //Item1: iv | Item2: key
        Tuple<byte[], byte[]> decryptKey(string encryptedKey)
        {
            // Reverses encryptKey: the lengths at offsets 0 and 4 size the arrays, and the blobs
            // are copied from offset 8 and from 8 plus the IV length.
            byte[] allKey = Convert.FromBase64String(encryptedKey);
            byte[] iv = new byte[BitConverter.ToInt32(allKey, 0)];
            byte[] key = new byte[BitConverter.ToInt32(allKey, 4)];
            Array.Copy(allKey, 8, iv, 0, iv.Length);
            Array.Copy(allKey, 8 + iv.Length, key, 0, key.Length);

            // Load private key
            RSACryptoServiceProvider privateKeyProvider = new RSACryptoServiceProvider();
            privateKeyProvider.FromXmlString(ApplicationPrivateKey);

            // Both blobs are decrypted with PKCS#1 v1.5 padding, matching the false flag in
            // Encrypt.
            return new Tuple<byte[], byte[]>(privateKeyProvider.Decrypt(iv, false), privateKeyProvider.Decrypt(key, false));
        }
    }
}
