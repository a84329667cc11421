/*
 * Hashes a file's contents with MD5 and returns the digest as 32 lowercase hex characters without
 * dashes, the form that stored hashes are compared against elsewhere in these classes.
 */
using System;
using System.Security.Cryptography;
using System.IO;

namespace GrasslandUpdate.Business
{
    public class MD5Computation
    {
        public static string ComputeFileHash(string filePath)
        {
            using (var md5 = MD5.Create())
            {
                using (var stream = File.OpenRead(filePath))
                {
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
                }
            }
        }
    }
}
