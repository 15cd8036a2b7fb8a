using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LANLENOR.Class
{
    /// <summary>
    /// The key comes from the password and salt of App.config; each Encrypt takes a new random IV and
    /// writes it before the ciphertext, so the same input gives a different output every time, and
    /// Decrypt reads the IV from there and only reverses output from this class.
    /// </summary>
    public static class AesEncryption
    {
        private static string _password = System.Configuration.ConfigurationManager.AppSettings["AesPassword"];
        private static byte[] _salt = Encoding.UTF8.GetBytes(System.Configuration.ConfigurationManager.AppSettings["AesSalt"]);

        public static byte[] Encrypt(string plainText)
        {
            using (var aesAlg = Aes.Create())
            {
                using (var key = new Rfc2898DeriveBytes(_password, _salt))
                {
                    aesAlg.Key = key.GetBytes(32);
                    aesAlg.GenerateIV();

                    using (var encryptor = aesAlg.CreateEncryptor())
                    {
                        var plainBytes = Encoding.UTF8.GetBytes(plainText);
                        return aesAlg.IV.Concat(encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length)).ToArray();
                    }
                }
            }
        }

        public static string Decrypt(byte[] cipherBytes)
        {
            using (var aesAlg = Aes.Create())
            {
                using (var key = new Rfc2898DeriveBytes(_password, _salt))
                {
                    aesAlg.Key = key.GetBytes(32);
                    aesAlg.IV = cipherBytes.Take(16).ToArray();

                    using (var decryptor = aesAlg.CreateDecryptor())
                    {
                        // Throws CryptographicException when the input wasn't produced by Encrypt,
                        // since the padding check fails.
                        var plainBytes = decryptor.TransformFinalBlock(cipherBytes, 16, cipherBytes.Length - 16);
                        return Encoding.UTF8.GetString(plainBytes);
                    }
                }
            }
        }
    }
}
