/*
 * Turns text into a 64-character lower-case hex SHA-256 digest of its UTF-8 bytes, so equal inputs
 * always give equal output.
 */
using System.Security.Cryptography;
using System.Text;

namespace BelroVik
{
    public static class Encryption
    {
        // One-way hash of a password (SHA-256, lower-case hex)
        public static string Encrypt(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Null is hashed as the empty string, so null and "" give the same digest.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
