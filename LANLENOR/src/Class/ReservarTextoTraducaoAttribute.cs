using System;

namespace LANLENOR.Class
{
    /// <summary>
    /// Marca no formulário uma chave de tradução e o texto de origem que ela guarda, para que a
    /// chave fique reservada mesmo quando o texto só é aplicado em tempo de execução.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ReservarTextoTraducaoAttribute : Attribute
    {
        public ReservarTextoTraducaoAttribute(string chave, string texto)
        {
            Chave = chave;
            Texto = texto;
        }

        public string Chave { get; }

        public string Texto { get; }
    }
}
