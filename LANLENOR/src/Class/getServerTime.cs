/*
 * Reads the local machine clock and returns it as a DateTime, as formatted date and time strings,
 * or as an opaque hex token. The token is made by encrypting the timestamp with AesEncryption and
 * hashing the Base64 result.
 */
using System;


namespace LANLENOR.Class
{
    public class getServerTime
    {
        public static DateTime GetCurrentServerTime()
        {
            return DateTime.Now; // Retorna a hora local
        }


        public static string GetLocalData()
        {
            // In a custom format, "/" is replaced by the current culture's date separator. Under a
            // culture whose separator is "." or "-", the output uses that character instead.
            return DateTime.Now.ToString("yyyy/MM/dd");
        }

        public static string GetLocalHora()
        {
            // "HH" is a 24-hour clock. The ":" follows the culture's time separator.
            return DateTime.Now.ToString("HH:mm:ss");
        }






        public static String GetCurrentServerTimeCryptography()
        {

            // Because Encrypt draws a new IV on each call, two calls at the same instant still
            // give different tokens. Since the result is a hash, the time cannot be read back from
            // it.
            var encryptedBytes = AesEncryption.Encrypt(DateTime.Now.ToString("o"));                
            var matricula = Convert.ToBase64String(encryptedBytes);
            var senhaPessoaHash = GenerateSHA256Hash(matricula);

            return senhaPessoaHash;
        }

        /// <summary>
        /// The result is always 64 lowercase hex characters: 32 hash bytes written as two
        /// characters each.
        /// </summary>
        public static string GenerateSHA256Hash(string input)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                var bytes = System.Text.Encoding.UTF8.GetBytes(input);
                var hash = sha256.ComputeHash(bytes);

                var builder = new System.Text.StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    builder.Append(hash[i].ToString("x2"));
                }

                return builder.ToString();
            }
        }



    }
}
