/*
 * Checks e-mail addresses and builds or reads provider logins that place an eight-digit key just
 * before the e-mail's domain. GerarChaveOitoDigitos makes the key and MontarLoginProveedor inserts
 * it as prefix-key@domain. ExtrairChaveDoLogin reverses that, returning the key only when removing
 * it gives back the registered e-mail.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace LANLENOR
{
    /// <summary>
    /// Validação e geração de chave em QUASAREX como login do provedor.
    /// </summary>
    internal static class LoginProveedorUtil
    {
        public const int MaxTentativasChave = 10;
        private const int TamanhoMaximoEmail = 254;
        private const int TamanhoChave = 8;

        public static bool EmailValido(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            string e = email.Trim();
            if (e.Length > TamanhoMaximoEmail)
                return false;
            if (e.IndexOf(' ') >= 0)
                return false;

            // Exactly one '@' is required, since splitting must give two parts.
            string[] partes = e.Split('@');
            if (partes.Length != 2)
                return false;

            int arroba = e.IndexOf('@');
            string parteLocal = e.Substring(0, arroba);
            string dominio = e.Substring(arroba + 1);
            if (parteLocal.Length == 0 || dominio.Length == 0)
                return false;

            int ponto = dominio.IndexOf('.');
            // The domain needs a dot that is not its first character and must not end with a dot,
            // so "b.c" passes while ".c" and "b." fail.
            if (ponto <= 0 || dominio.EndsWith("."))
                return false;

            try
            {
                var addr = new System.Net.Mail.MailAddress(e);
                // The parsed address must equal the trimmed input exactly, so anything MailAddress
                // accepts only by rewriting it is rejected, and its parse exceptions also mean
                // invalid.
                return string.Equals(addr.Address, e, StringComparison.Ordinal);
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>Oito dígitos decimais uniformes (0–99999999), sem viés do módulo.</summary>
        public static string GerarChaveOitoDigitos()
        {
            // 4199999999 is the last of 4,200,000,000 values, an exact multiple of 100000000, so
            // redrawing anything above it keeps the remainder below uniform.
            const uint maximo = 4199999999u;
            byte[] b = new byte[4];
            uint val;
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                do
                {
                    rng.GetBytes(b);
                    val = BitConverter.ToUInt32(b, 0);
                }
                while (val > maximo);
            }

            uint numero = val % 100000000u;
            // Left-padded to eight digits, so 42 becomes "00000042".
            return numero.ToString("D" + TamanhoChave.ToString(), CultureInfo.InvariantCulture);
        }

        /// <summary>Monta login QUASAREX: prefixo + hífen + chave + domínio do e-mail.</summary>
        public static string MontarLoginProveedor(string email, string chave)
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(chave))
                return "";

            string e = email.Trim();
            int arroba = e.LastIndexOf('@');
            if (arroba <= 0)
                return "";

            string prefixo = e.Substring(0, arroba);
            string dominio = e.Substring(arroba);
            return prefixo + "-" + chave.Trim() + dominio;
        }

        /// <summary>
        /// Extrai os 8 dígitos da chave se o login corresponder ao e-mail cadastrado.
        /// Retorna vazio se inválido.
        /// </summary>
        public static string ExtrairChaveDoLogin(string login, string emailCadastrado)
        {
            if (string.IsNullOrWhiteSpace(login) || string.IsNullOrWhiteSpace(emailCadastrado))
                return "";

            string l = login.Trim();
            string e = emailCadastrado.Trim();
            int arroba = l.LastIndexOf('@');
            if (arroba <= 0)
                return "";

            string comDominioPrefixo = l.Substring(0, arroba);
            string dominio = l.Substring(arroba);
            // At least one prefix character, a hyphen and eight digits are required, which makes
            // ten characters.
            if (comDominioPrefixo.Length < 10)
                return "";
            // The hyphen must sit just before the last eight characters.
            if (comDominioPrefixo[comDominioPrefixo.Length - TamanhoChave - 1] != '-')
                return "";

            string chave = comDominioPrefixo.Substring(comDominioPrefixo.Length - TamanhoChave);
            for (int i = 0; i < chave.Length; i++)
            {
                if (chave[i] < '0' || chave[i] > '9')
                    return "";
            }

            string prefixo = comDominioPrefixo.Substring(0, comDominioPrefixo.Length - TamanhoChave - 1);
            string reconstruido = prefixo + dominio;
            if (!string.Equals(reconstruido, e, StringComparison.OrdinalIgnoreCase))
                return "";

            return chave;
        }
    }
}
