using System.Security.Cryptography;
using System.Text;

namespace LANLENOR.Class
{
    /// <summary>
    /// Key and IV both come from the same fixed password and salt, so the same input always gives
    /// the same output, and Decrypt only reverses output from this class.
    /// </summary>
    public static class AesEncryption
    {
        private static string _password = "SuaSenhaAqui";
        private static byte[] _salt = Encoding.UTF8.GetBytes("UmSaltAleatorioAqui");

        public static byte[] Encrypt(string plainText)
        {
            using (var aesAlg = Aes.Create())
            {
                using (var key = new Rfc2898DeriveBytes(_password, _salt))
                {
                    // The key and IV must be taken in this order, 32 bytes then 16, because each
                    // GetBytes call continues the derived stream; Decrypt has to do the same.
                    aesAlg.Key = key.GetBytes(32);
                    aesAlg.IV = key.GetBytes(16);

                    using (var encryptor = aesAlg.CreateEncryptor())
                    {
                        var plainBytes = Encoding.UTF8.GetBytes(plainText);
                        return encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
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
                    aesAlg.IV = key.GetBytes(16);

                    using (var decryptor = aesAlg.CreateDecryptor())
                    {
                        // Throws CryptographicException when the input wasn't produced by Encrypt,
                        // since the padding check fails.
                        var plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
                        return Encoding.UTF8.GetString(plainBytes);
                    }
                }
            }
        }
    }
}
