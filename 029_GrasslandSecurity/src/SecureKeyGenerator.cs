/*
 * Issues and checks passkeys that carry an expiry time. GenerateKey formats the expiry as
 * yyyyMMddHHmm and encrypts it with a fresh TripleDES key and IV. It then encrypts that key and IV
 * with the application RSA public key, packs them into a length-prefixed blob, and signs the
 * blob's SHA1 hash with a certificate from the current user's store. It returns "blob signature"
 * together with the ciphertext. VerifyKey reverses the steps: it checks the signature against
 * PublicKey, unwraps the TripleDES key and IV with ApplicationPrivateKey, then decrypts and parses
 * the expiry. Issuing and verifying only interoperate when the signing certificate matches
 * PublicKey and the two application keys form one pair.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Grassland.Security
{
    /// <summary>
    /// Secure key generator
    /// </summary>
    public class SecureKeyGenerator
    {
        /// <summary>
        /// Gets or sets RSA Public key
        /// </summary>
        private string PublicKey { get; set; }

        /// <summary>
        /// Gets or sets RSA Application Public Key
        /// </summary>
        private string ApplicationPublicKey { get; set; }

        /// <summary>
        /// Gets or sets RSA Application Private Key
        /// </summary>
        private string ApplicationPrivateKey { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="SecureKeyGenerator"/> class
        /// </summary>
        public SecureKeyGenerator()
        {
            this.PublicKey = "<RSAKeyValue><Modulus>k5oxIFeT98Nrt+PH3dDuCMmSafUr5HpCieivwJQfGoQt/kFidWASO170n5dPRmXCbaA7E3Mn52Fru6hGrbQzQgCyQwTpsyXPJOV+j1+0CZUkesNS/O39LARU+rVpelYQfayVBczX74WhzItETMkVNlvtQmqj4JcRXnUM8GfxW1k=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            this.ApplicationPublicKey = "<RSAKeyValue><Modulus>tUmm7Y9TBJDXnp34fRmqhhsT4hI1kFZBVGHQLr9PqjEZRcrqiP0Qoab3dRn2xOebcE4iwidkLW+CfKGDOqaI5Pe7lNCNpZp7bpAVwrv6Q5A/NjTjSzxCTm6WkKKjEolPxhc/cm7uE/oVyruYlw5BorfbT45alqgzTwoF/m/gVg0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            this.ApplicationPrivateKey = "<RSAKeyValue>APPLICATION_PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>";
        }

        /// <summary>
        /// Verify signature for input
        /// </summary>
        /// <param name="passkey">passkey</param>
        /// <returns>True if the signature is valid</returns>
        public bool VerifySignature(string passkey)
        {
            // The passkey format is the blob and its signature separated by one space. Base64
            // contains no spaces, so a well-formed passkey splits into exactly two parts. A
            // passkey with no space throws IndexOutOfRangeException here, and unlike VerifyKey
            // this method does not catch it.
            string[] splitResult = passkey.Split(new string[] { " " }, StringSplitOptions.None);
            string key = splitResult[0];
            string signature = splitResult[1];

            // Only the signature is checked and the blob is not decrypted, so this step needs no
            // private key.
            bool result = this.validateSymmetricKey(key, signature, this.PublicKey);
            return result;
        }

        /// <summary>
        /// Verify key imported
        /// </summary>
        /// <param name="passkey">Passkey for encryption</param>
        /// <param name="encrypted">Encrypted passkey</param>
        /// <returns>Expiry date, or DateTime.MinValue if key can't be verified</returns>
        public DateTime VerifyKey(string passkey, string encrypted)
        {
            // Every failure becomes DateTime.MinValue: a malformed passkey, bad Base64, a wrong
            // signature, a decryption error or a parse error. Callers must compare the result with
            // MinValue rather than catch exceptions.
            try
            {
                string[] splitResult = passkey.Split(new string[] { " " }, StringSplitOptions.None);
                string key = splitResult[0];
                string signature = splitResult[1];
                string crypto = encrypted;

                // firstly verify passkey
                bool result = this.validateSymmetricKey(key, signature, this.PublicKey);
                // The signature is checked before any decryption, so an altered blob never reaches
                // RSA decryption.
                if (!result)
                    return DateTime.MinValue;

                // decrypted key
                var decryptedKeyResult = this.decryptKey(key);
                byte[] decryptedIV = decryptedKeyResult.Item1;
                byte[] decryptedKey = decryptedKeyResult.Item2;

                // decrypt actual input
                var tripleDES = new TripleDESCryptoServiceProvider();
                MemoryStream ms = new MemoryStream(Convert.FromBase64String(crypto));
                CryptoStream cryptoStream = new CryptoStream(ms, tripleDES.CreateDecryptor(decryptedKey, decryptedIV), CryptoStreamMode.Read);
                StreamReader reader = new StreamReader(cryptoStream);
                string decryptedDateTime = reader.ReadToEnd();
                // GenerateKey writes with WriteLine, so the plaintext ends in a newline. Stripping
                // it leaves the exact 12 digits ParseExact expects: four for the year, then two
                // each for month, day, hour and minute.
                decryptedDateTime = decryptedDateTime.Replace(Environment.NewLine, string.Empty);
                // Seconds are dropped when the key is generated, so the recovered expiry has
                // minute precision.
                return DateTime.ParseExact(decryptedDateTime, "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gernerate key containing specified info
        /// </summary>
        /// <param name="expiry">Expiry date</param>
        /// <returns>Generated Key</returns>
        public Tuple<string, string> GenerateKey(DateTime expiry)
        {
            // convert expiry to string
            string datetime = expiry.ToString("yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);

            // create tripledes service
            var tripleDES = new TripleDESCryptoServiceProvider();
            // A fresh random key and IV are made on every call, so two keys for the same expiry
            // differ completely.
            tripleDES.GenerateIV();
            tripleDES.GenerateKey();

            string cryptoString = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(ms, tripleDES.CreateEncryptor(tripleDES.Key, tripleDES.IV), CryptoStreamMode.Write))
                {
                    using (StreamWriter sw = new StreamWriter(cryptoStream))
                    {
                        sw.WriteLine(datetime);
                        sw.Close();
                        // Closing the writer also closes the CryptoStream, which flushes the final
                        // padded block into ms. ToArray still works on the closed MemoryStream, so
                        // reading it here captures the complete ciphertext.
                        cryptoString = Convert.ToBase64String(ms.ToArray());
                    }
                }
            }

            // create RSA service
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            // The wrapped key can only be unwrapped by whoever holds the matching
            // ApplicationPrivateKey, which decryptKey uses.
            rsa.FromXmlString(this.ApplicationPublicKey);

            // encrypt IV with RSA
            byte[] encryptedIV = rsa.Encrypt(tripleDES.IV, false);
            byte[] encryptedKey = rsa.Encrypt(tripleDES.Key, false);

            string key = this.encryptKey(encryptedIV, encryptedKey);
            // The hash covers the UTF-16 bytes of the Base64 text, not the raw blob, and
            // validateSymmetricKey must hash the text in the same way.
            string keyHash = this.createSymmetricKeyHash(key);
            // Signing throws ApplicationException when no usable certificate exists, and that
            // exception propagates out of GenerateKey.
            string keySignature = this.signSymmetricKeyHash(keyHash);

            // Item1 is the passkey and Item2 is the ciphertext, which are exactly the two
            // arguments VerifyKey takes.
            return new Tuple<string, string>(key + " " + keySignature, cryptoString);
        }

        /// <summary>
        /// Create hash for string
        /// </summary>
        /// <param name="input">Input string</param>
        /// <returns>Hash string</returns>
        private string createSymmetricKeyHash(string input)
        {
            UnicodeEncoding uniEncoding = new UnicodeEncoding();
            byte[] mbHashData = uniEncoding.GetBytes(input);

            SHA1Managed sha = new SHA1Managed();
            // The Base64 string encodes the 20-byte SHA1 digest, which both signing and checking
            // decode back to bytes.
            return Convert.ToBase64String(sha.ComputeHash(mbHashData));
        }

        /// <summary>
        /// Sign symmetric key hash
        /// </summary>
        /// <param name="hash">Hash to be signed</param>
        /// <returns>Signed hash</returns>
        private string signSymmetricKeyHash(string hash)
        {
            // StoreName.My without a location opens the current user's personal store.
            X509Store store = new X509Store(StoreName.My);
            store.Open(OpenFlags.ReadOnly);
            // FindBySubjectName matches any subject that contains the text. With validOnly set to
            // true, only certificates that pass chain validation are returned, and the first of
            // them is used.
            var cert = store.Certificates.Find(
                  X509FindType.FindBySubjectName,
                  "Grassland",
                  true).OfType<X509Certificate2>().FirstOrDefault();

            if (cert != null)
            {
                RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
                // Copying the key through ToXmlString(true) requires the certificate's private key
                // to be exportable.
                csp.FromXmlString(cert.PrivateKey.ToXmlString(true));

                RSAPKCS1SignatureFormatter RSAFormatter = new RSAPKCS1SignatureFormatter(csp);

                // set the hash algotirhm to SHA1
                RSAFormatter.SetHashAlgorithm("SHA1");

                // create signature for hashValue
                byte[] SignedHashValue = RSAFormatter.CreateSignature(Convert.FromBase64String(hash));
                // The signing formatter and the deformatter in validateSymmetricKey must both use
                // SHA1, or the signature will not verify.
                return Convert.ToBase64String(SignedHashValue);
            }
            else
            {
                // Reached when no valid certificate matches the subject name.
                throw new ApplicationException("This machine is not able to generate secure key");
            }
        }

        /// <summary>
        /// Validate key with signature
        /// </summary>
        /// <param name="key">Key</param>
        /// <param name="signature">Signature</param>
        /// <param name="publicKey">Public key</param>
        /// <returns>True when validate successfully</returns>
        private bool validateSymmetricKey(string key, string signature, string publicKey)
        {
            // The hash is recomputed from the received blob in the same way as at generation, so
            // any change to the blob changes the hash.
            string keyHash = this.createSymmetricKeyHash(key);

            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(publicKey);
            RSAPKCS1SignatureDeformatter dsaDeformatter = new RSAPKCS1SignatureDeformatter(rsa);
            // set the hash algotirhm to SHA1
            dsaDeformatter.SetHashAlgorithm("SHA1");

            byte[] signed = Convert.FromBase64String(signature);
            byte[] calculatedHash = Convert.FromBase64String(keyHash);

            // Returns true only when the signature was made over this exact hash by the private
            // key that matches publicKey.
            return dsaDeformatter.VerifySignature(calculatedHash, signed);
        }

        /// <summary>
        /// Encrypt key with encrypted IV and encrypted key
        /// </summary>
        /// <param name="encrytedIV">Encrypted IV</param>
        /// <param name="encrytedKey">Encrypted key</param>
        /// <returns>Combined encrypted key</returns>
        private string encryptKey(byte[] encrytedIV, byte[] encrytedKey)
        {
            // Blob layout: a 4-byte IV-ciphertext length, a 4-byte key-ciphertext length, the IV
            // ciphertext, then the key ciphertext. For example, two 128-byte ciphertexts give 8 +
            // 128 + 128 = 264 bytes.
            byte[] keyBlob = new byte[8 + encrytedIV.Length + encrytedKey.Length];
            // BitConverter uses the machine's byte order, and decryptKey reads the lengths back
            // with the same order.
            Array.Copy(BitConverter.GetBytes(encrytedIV.Length), 0, keyBlob, 0, 4);
            Array.Copy(BitConverter.GetBytes(encrytedKey.Length), 0, keyBlob, 4, 4);
            Array.Copy(encrytedIV, 0, keyBlob, 8, encrytedIV.Length);
            Array.Copy(encrytedKey, 0, keyBlob, 8 + encrytedIV.Length, encrytedKey.Length);
            return Convert.ToBase64String(keyBlob);
        }

        /// <summary>
        /// Decrypt key with RSA decryption private key
        /// </summary>
        /// <param name="encryptedKey">Encrypted key</param>
        /// <returns>Decrypted IV and Key</returns>
        private Tuple<byte[], byte[]> decryptKey(string encryptedKey)
        {
            byte[] keyBlob = Convert.FromBase64String(encryptedKey);

            // The lengths come from the blob itself. If a blob is shorter than its lengths claim,
            // Array.Copy throws, and VerifyKey turns that into MinValue.
            byte[] encryptedIV = new byte[BitConverter.ToInt32(keyBlob, 0)];
            byte[] encryptedKeyBytes = new byte[BitConverter.ToInt32(keyBlob, 4)];
            Array.Copy(keyBlob, 8, encryptedIV, 0, encryptedIV.Length);
            Array.Copy(keyBlob, 8 + encryptedIV.Length, encryptedKeyBytes, 0, encryptedKeyBytes.Length);

            // Create RSA decrypter based on private key
            RSACryptoServiceProvider decrypter = new RSACryptoServiceProvider();
            decrypter.FromXmlString(this.ApplicationPrivateKey);

            // decrypt IV and key
            return new Tuple<byte[], byte[]>(decrypter.Decrypt(encryptedIV, false), decrypter.Decrypt(encryptedKeyBytes, false));
        }
    }
}
