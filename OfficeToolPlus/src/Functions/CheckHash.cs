/*
 * Hashes a file with SHA-256, SHA-384 or SHA-512 once, in the constructor, and keeps the digest as
 * lowercase hex. CheckValue compares a given string against that digest and GetHashValue returns
 * it. For any other HashType no hash is computed and the value stays empty.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OfficeToolPlus.Functions
{
    internal class CheckHash
    {
        private readonly string hashValue;

        public CheckHash(string resFile, HashType type)
        {
            hashValue = string.Empty;
            byte[] resCalcFinal = null;

            // FileShare.ReadWrite lets the file be hashed while another process has it open for
            // writing.
            var fs = new FileStream(resFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            switch (type)
            {
                case HashType.SHA256:
                    var sha256Csp = new SHA256CryptoServiceProvider();
                    resCalcFinal = sha256Csp.ComputeHash(fs);
                    sha256Csp.Dispose();
                    break;
                case HashType.SHA384:
                    var sha384Csp = new SHA384CryptoServiceProvider();
                    resCalcFinal = sha384Csp.ComputeHash(fs);
                    sha384Csp.Dispose();
                    break;
                case HashType.SHA512:
                    var sha512Csp = new SHA512CryptoServiceProvider();
                    resCalcFinal = sha512Csp.ComputeHash(fs);
                    sha512Csp.Dispose();
                    break;
                default:
                    break;
            }

            fs.Close();
            if (resCalcFinal != null)
            {
                var stringBuilder = new StringBuilder();
                for (var i = 0; i < resCalcFinal.Length; i++)
                {
                    // "x2" writes two lowercase hex digits per byte, e.g. 0x0A becomes "0a", so
                    // SHA-256 yields 64 characters.
                    stringBuilder.Append(resCalcFinal[i].ToString("x2"));
                }
                hashValue = stringBuilder.ToString();
            }
        }

        public bool CheckValue(string resValue)
        {
            // The comparison is ordinal and case-sensitive, so an uppercase hex string does not
            // match.
            if (hashValue != resValue)
            {
                return false;
            }
            return true;
        }

        public string GetHashValue()
        {
            return hashValue;
        }
    }
}
