/*
 * String extensions that hash the UTF-8 bytes with SHA-256 and render the digest as 64 uppercase
 * hex characters, plus a variant that hashes twice.
 */
using System.Security.Cryptography;
using System.Text;

namespace Solmenix
{
    public static class ClsCrypExt
    {

        public static string DoubleHashString(this string inputString)
        {
            // The second pass hashes the 64-character hex text of the first hash, not the raw
            // digest bytes.
            return inputString.GetHashString().GetHashString();
        }

        public static string GetHashString(this string inputString)
        {            
            StringBuilder sb = new StringBuilder();
            foreach (byte b in inputString.GetHash())
                sb.Append(b.ToString("X2"));

            return sb.ToString();
        }

        public static byte[] GetHash(this string inputString)
        {
            using (HashAlgorithm algorithm = SHA256.Create())
            {
                return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            }
        }
    }
}
