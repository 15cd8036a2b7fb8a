using System;

namespace LANLENOR
{
    /// <summary>Resultado da gravacao de um arquivo com o seu processo, ciclo e grupos.</summary>
    internal class AprovacaoGravacaoInicial
    {
        public bool Sucesso { get; set; }
        public int IdArquivo { get; set; }
        public int IdProcesso { get; set; }
        public int IdCiclo { get; set; }
        public int NumeroCiclo { get; set; }
        public bool ProcessoCriadoAgora { get; set; }
        /// <summary>Why a corrective revision was refused; Nenhuma for any other failure.</summary>
        public FalhaContextoCorretivo Codigo { get; set; }

        public static AprovacaoGravacaoInicial Falha()
        {
            return Falha(FalhaContextoCorretivo.Nenhuma);
        }

        public static AprovacaoGravacaoInicial Falha(FalhaContextoCorretivo codigo)
        {
            return new AprovacaoGravacaoInicial
            {
                Sucesso = false,
                Codigo = codigo
            };
        }
    }

    /// <summary>A revisao corretiva pedida nao vale mais; Codigo diz por que.</summary>
    internal class ContextoCorretivoInvalidoException : Exception
    {
        public FalhaContextoCorretivo Codigo { get; private set; }

        public ContextoCorretivoInvalidoException(FalhaContextoCorretivo codigo, string mensagem)
            : base(mensagem)
        {
            Codigo = codigo;
        }
    }
}
