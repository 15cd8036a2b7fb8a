/*
 * Validates attachment files and builds their remote names. A file name or extension is reduced to
 * a lowercase extension without the dot, and that extension is checked against a fixed allow-list.
 * Size and original-name checks are separate predicates. MontarNomeRemoto reuses the same
 * normalization, so the stored name ends with the extension the allow-list saw.
 */
using System;
using System.IO;

namespace LANLENOR
{
    /// <summary>Limites de anexo compartilhados por preparação e download.</summary>
    public static class AprovacaoAnexoLimites
    {
        /// <summary>
        /// Inclusive upper bound used by TamanhoPermitido, so a file of exactly this many bytes
        /// passes.
        /// </summary>
        public const long TamanhoMaximoBytes = 20971520L;

        private static readonly string[] ExtensoesPermitidas = new string[]
        {
            "pdf", "png", "jpg", "jpeg", "gif", "bmp", "tif", "tiff",
            "doc", "docx", "xls", "xlsx", "ppt", "pptx", "txt", "csv",
            "zip", "rar", "7z", "dwg", "dxf"
        };

        public static string ExtensaoNormalizada(string nomeOuExtensao)
        {
            if (string.IsNullOrEmpty(nomeOuExtensao)) return string.Empty;
            // Path.GetExtension keeps only the part after the last dot, so "Relatorio.Final.PDF"
            // gives "pdf". A bare "pdf" has no dot and gives empty, while ".pdf" works.
            string extensao = Path.GetExtension(nomeOuExtensao);
            if (string.IsNullOrEmpty(extensao)) return string.Empty;
            return extensao.TrimStart('.').ToLowerInvariant();
        }

        public static bool ExtensaoPermitida(string nomeOuExtensao)
        {
            string extensao = ExtensaoNormalizada(nomeOuExtensao);
            // Empty extensions are rejected before the scan. The comparison can be ordinal because
            // the value was already lowercased.
            if (extensao.Length == 0) return false;
            foreach (string permitida in ExtensoesPermitidas)
            {
                if (string.Equals(extensao, permitida, StringComparison.Ordinal)) return true;
            }
            return false;
        }

        public static bool TamanhoPermitido(long bytes)
        {
            // Zero and negative sizes are rejected along with oversized ones.
            return bytes > 0 && bytes <= TamanhoMaximoBytes;
        }

        public static bool NomeOriginalValido(string nome)
        {
            if (string.IsNullOrEmpty(nome)) return false;
            string aparado = nome.Trim();
            // Length is measured after trimming. Any slash or backslash rejects the name.
            return aparado.Length > 0 && aparado.Length <= 300 &&
                aparado.IndexOf('/') < 0 && aparado.IndexOf('\\') < 0;
        }

        public static string MontarNomeRemoto(string crypto, string nomeOriginal)
        {
            string extensao = ExtensaoNormalizada(nomeOriginal);
            string prefixo = (crypto ?? string.Empty).Trim();
            // The "N" format gives 32 hex digits without hyphens, so each call yields a new name
            // even for the same inputs. An original without an extension produces a name ending in
            // a bare dot.
            string identificador = Guid.NewGuid().ToString("N");
            return prefixo + "_" + identificador + "." + extensao;
        }
    }
}
