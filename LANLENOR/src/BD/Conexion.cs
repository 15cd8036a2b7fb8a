/*
 * Loads the server, database, user and password into protected fields for other code to read. A
 * plain key=value file is read first. Only if it is absent is a second file read: its whole
 * content is Base64 text, decrypted with AES using a key derived by PBKDF2 from g_KeyBD and a
 * fixed salt, then split on '|'. When neither source yields four fields, a localized stop message
 * box is shown and the constructor returns normally with the fields null, so readers must check
 * them. Read and decrypt errors go to the console and become empty or null values.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using static gv.GlobalVariables;

namespace LANLENOR.BD
{
    public class Conexion
    {
        protected string server;
        protected string database;
        protected string user;
        protected string password;
        /// <summary>
        /// Field initializers run before the constructor body, so the passphrase is already copied
        /// from the global g_KeyBD when the files are read.
        /// </summary>
        private string chaveTexto = g_KeyBD;
        public Conexion()
        {
            string filePath1 = @"C:\Downloads\config_1.txt";
            string filePath2 = @"C:\Downloads\config_2.txt";
            // Verificar se o primeiro arquivo existe
            if (File.Exists(filePath1))
            {
                // Each line is matched by prefix and split at the first '=' only, so values may
                // contain '='. For example, txtpassword = "a=b" gives a=b once spaces and quotes
                // are trimmed. A later line with the same prefix overwrites the earlier value, and
                // a key that never appears leaves its field null.
                foreach (string line in File.ReadAllLines(filePath1))
                {
                    if (line.StartsWith("txtserver"))
                    {
                        server = line.Split(new[] { '=' }, 2)[1].Trim().Trim('"');
                    }
                    else if (line.StartsWith("txtdatabase"))
                    {
                        database = line.Split(new[] { '=' }, 2)[1].Trim().Trim('"');
                    }
                    else if (line.StartsWith("txtuser"))
                    {
                        user = line.Split(new[] { '=' }, 2)[1].Trim().Trim('"');
                    }
                    else if (line.StartsWith("txtpassword"))
                    {
                        password = line.Split(new[] { '=' }, 2)[1].Trim().Trim('"');
                    }
                }
            }
            else if (File.Exists(filePath2))
            {
                // A missing or unreadable file gives an empty string here, which Desencriptar
                // turns into null, so it reaches the message below.
                string valorEncriptado = LerValorEncriptadoDoArquivo(filePath2);
                string conexaoInfo = Desencriptar(valorEncriptado, chaveTexto);
                // Besides a null result, too few fields also land here: for example, host|db|user
                // splits into only three.
                if (conexaoInfo == null || conexaoInfo.Split('|').Length < 4) // arquivo ilegível, vazio, corrompido ou chave errada
                {
                    System.Windows.Forms.MessageBox.Show(Class.LanguageManager.T(""), Class.LanguageManager.T("mb_4059b0251f"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    // Returning here leaves all four fields null.
                    return;
                }
                server = ObterServer(conexaoInfo);
                database = ObterDatabase(conexaoInfo);
                user = ObterUser(conexaoInfo);
                password = ObterPassword(conexaoInfo);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(Class.LanguageManager.T(""), Class.LanguageManager.T("mb_4059b0251f"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        } // Conexion()

        /// <summary>
        /// Returns the whole file as one string. If reading fails, it logs to the console and
        /// returns an empty string, since every exception is caught.
        /// </summary>
        public string LerValorEncriptadoDoArquivo(string caminhoArquivo)
        {
            string valorEncriptado = "";

            try
            {
                valorEncriptado = File.ReadAllText(caminhoArquivo);
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine($"Erro: O arquivo {caminhoArquivo} não foi encontrado.");
            }
            catch (IOException ex)
            {
                Console.WriteLine("Erro de I/O: " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro: " + ex.Message);
            }

            return valorEncriptado;
        } // LerValorEncriptadoDoArquivo()

        /// <summary>
        /// Expects Base64 of a 16-byte IV followed by the AES ciphertext. Empty input, a length
        /// that is not a multiple of 4, bad Base64, padding rejected under the derived key, or too
        /// few bytes to hold the IV are all logged and return null, so callers see a single null
        /// case. Example: 64 Base64 characters decode to 48 bytes, which are 16 bytes of IV and 32
        /// bytes forming two cipher blocks.
        /// </summary>
        public string Desencriptar(string valorEncriptado, string chaveTexto)
        {
            if (string.IsNullOrEmpty(valorEncriptado))
            {
                Console.WriteLine("Erro: A string fornecida está vazia ou nula.");
                return null;
            }

            // Base64 text is always a multiple of 4 characters long. ReadAllText does not trim, so
            // a trailing CR LF adds two characters and fails this check for content that is
            // otherwise valid.
            if (valorEncriptado.Length % 4 != 0)
            {
                Console.WriteLine("Erro: O comprimento da string fornecida não é válido para uma string Base64.");
                return null;
            }

            try
            {
                // Converter a string encriptada de Base64 para array de bytes
                byte[] cipherBytes = Convert.FromBase64String(valorEncriptado);

                using (Aes aes = Aes.Create())
                {
                    // The salt and the passphrase must both match the ones used to encrypt the
                    // file, or the derived key differs and the file cannot be decrypted.
                    byte[] salt = ObterSalt();
                    byte[] chave = DerivarChaveAES(chaveTexto, salt);
                    aes.Key = chave;
                    // Obter o IV extraído dos primeiros 16 bytes
                    byte[] iv = new byte[aes.BlockSize / 8];
                    // If the decoded data is shorter than 16 bytes, this copy throws
                    // ArgumentException, which the general handler below turns into null.
                    Array.Copy(cipherBytes, 0, iv, 0, iv.Length);

                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, iv);

                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                        {
                            // Only the bytes after the IV are decrypted. FlushFinalBlock checks
                            // and strips the padding of the last block, which is where a wrong key
                            // most often surfaces as a CryptographicException.
                            cs.Write(cipherBytes, iv.Length, cipherBytes.Length - iv.Length);
                            cs.FlushFinalBlock();
                        }

                        byte[] decryptedBytes = ms.ToArray();
                        // The plaintext is read as UTF-8, so the encrypting side must have used
                        // UTF-8 as well.
                        return Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (FormatException ex)
            {
                Console.WriteLine("Erro: A string fornecida não pôde ser convertida de uma string Base64 - " + ex.Message);
                return null;
            }
            catch (CryptographicException ex)
            {
                Console.WriteLine("Erro de criptografia: " + ex.Message);
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Erro: " + ex.Message);
                return null;
            }
        } // Desencriptar()
        private byte[] ObterSalt()
        {
            string salt = "ExemploDeSalt12345";
            return Encoding.UTF8.GetBytes(salt); // Converter para byte array
        } // ObterSalt()

        /// <summary>
        /// Uses PBKDF2 with 10000 iterations and the HMAC-SHA1 default of this Rfc2898DeriveBytes
        /// constructor, returning 32 bytes for AES-256. The same passphrase and salt always give
        /// the same key.
        /// </summary>
        public static byte[] DerivarChaveAES(string chaveTexto, byte[] salt)
        {
            int keySize = 256;
            int iterations = 10000; // Número de iterações

            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(chaveTexto, salt, iterations))
            {
                return pbkdf2.GetBytes(keySize / 8); // Retorna a chave derivada de 256 bits
            }
        } // DerivarChaveAES() 

        /// <summary>
        /// Each getter splits the string again. The constructor's length check guarantees that
        /// indexes 0 to 3 exist.
        /// </summary>
        private static string ObterServer(string conexaoInfo)
        {
            return conexaoInfo.Split('|')[0]; // Server é o primeiro item
        } // ObterServer()

        private static string ObterDatabase(string conexaoInfo)
        {
            return conexaoInfo.Split('|')[1]; // Database é o segundo item
        } // ObterDatabase()

        private static string ObterUser(string conexaoInfo)
        {
            return conexaoInfo.Split('|')[2]; // User é o terceiro item
        } // ObterUser()

        private static string ObterPassword(string conexaoInfo)
        {
            return conexaoInfo.Split(new[] { '|' }, 4)[3]; // Password é o quarto item (e o resto, que pode conter '|')
        } // ObterPassword()
    } // Conexion class
} // SIA.BD
