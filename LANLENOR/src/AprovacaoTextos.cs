/*
 * Translates the approval-flow enums to the upper-case text stored in the database and back, and
 * normalizes hash and revision strings before comparison. Each De overload maps one enum through a
 * switch and returns an empty string for any value it does not list. Each Para method first passes
 * the text through Normalizar, so case and surrounding spaces do not matter, and falls back to a
 * fixed default for unknown text. Because that fallback equals a real state
 * (AguardandoArmazenamento, Aguardando or NovaRevisao), an unknown stored value cannot be told
 * apart from that state after reading. HashValido checks the normalized form produced by
 * NormalizarHash.
 */
using System;

namespace LANLENOR
{
    /// <summary>
    /// Conversao entre identificadores estaveis do fluxo e os textos persistidos.
    /// Helper puro: sem acesso a banco, arquivo, rede, interface ou log.
    /// </summary>
    public static class AprovacaoTextos
    {
        /// <summary>
        /// Retorna o texto persistido correspondente ao estado do processo.
        /// </summary>
        public static string De(EstadoProcessoAprovacao estado)
        {
            // Process and cycle states share the texts AGUARDANDO_ARMAZENAMENTO, OBSERVADO,
            // APROVADO and CANCELADO, so the column the text came from decides which Para method
            // applies.
            switch (estado)
            {
                case EstadoProcessoAprovacao.AguardandoArmazenamento: return "AGUARDANDO_ARMAZENAMENTO";
                case EstadoProcessoAprovacao.EmRevisao: return "EM_REVISAO";
                case EstadoProcessoAprovacao.Observado: return "OBSERVADO";
                case EstadoProcessoAprovacao.EmCorrecao: return "EM_CORRECAO";
                case EstadoProcessoAprovacao.Aprovado: return "APROVADO";
                case EstadoProcessoAprovacao.Cancelado: return "CANCELADO";
                // An enum value missing from this switch, such as one cast from an out-of-range
                // integer, yields an empty string. ParaProcesso turns that back into
                // AguardandoArmazenamento, not into the original value.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Retorna o texto persistido correspondente ao estado da revisao.
        /// </summary>
        public static string De(EstadoCicloAprovacao estado)
        {
            switch (estado)
            {
                // The cycle enum has PREPARADO and ATIVO where the process enum has EM_REVISAO and
                // EM_CORRECAO, so the two text sets are not interchangeable.
                case EstadoCicloAprovacao.AguardandoArmazenamento: return "AGUARDANDO_ARMAZENAMENTO";
                case EstadoCicloAprovacao.Preparado: return "PREPARADO";
                case EstadoCicloAprovacao.Ativo: return "ATIVO";
                case EstadoCicloAprovacao.Observado: return "OBSERVADO";
                case EstadoCicloAprovacao.Aprovado: return "APROVADO";
                case EstadoCicloAprovacao.Cancelado: return "CANCELADO";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Retorna o texto persistido correspondente ao estado do grupo.
        /// </summary>
        public static string De(EstadoGrupoAprovacao estado)
        {
            // Group texts use the forms APROVADO and OBSERVADO, while responsibility texts use
            // APROVADA and OBSERVADA. Passing one to the other's Para method falls back to
            // Aguardando for those words.
            switch (estado)
            {
                case EstadoGrupoAprovacao.Aguardando: return "AGUARDANDO";
                case EstadoGrupoAprovacao.EmAndamento: return "EM_ANDAMENTO";
                case EstadoGrupoAprovacao.Aprovado: return "APROVADO";
                case EstadoGrupoAprovacao.Observado: return "OBSERVADO";
                case EstadoGrupoAprovacao.Cancelado: return "CANCELADO";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Retorna o texto persistido correspondente ao estado da responsabilidade.
        /// </summary>
        public static string De(EstadoResponsabilidadeAprovacao estado)
        {
            switch (estado)
            {
                case EstadoResponsabilidadeAprovacao.Aguardando: return "AGUARDANDO";
                case EstadoResponsabilidadeAprovacao.Disponivel: return "DISPONIVEL";
                case EstadoResponsabilidadeAprovacao.Aprovada: return "APROVADA";
                case EstadoResponsabilidadeAprovacao.Observada: return "OBSERVADA";
                case EstadoResponsabilidadeAprovacao.Cancelada: return "CANCELADA";
                case EstadoResponsabilidadeAprovacao.Substituida: return "SUBSTITUIDA";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Retorna o texto persistido correspondente ao estado de liberacao.
        /// </summary>
        public static string De(EstadoLiberacaoArquivo estado)
        {
            // Only Liberado maps to LIBERADO; every other value, including one cast from an
            // integer, is written as BLOQUEADO. LIBERADO is the text
            // AprovacaoFiltroSql.PredicadoLiberacao compares against, and this class has no
            // matching Para method.
            return estado == EstadoLiberacaoArquivo.Liberado ? "LIBERADO" : "BLOQUEADO";
        }

        /// <summary>
        /// Retorna o texto persistido correspondente ao tipo de interacao.
        /// </summary>
        public static string De(TipoInteracaoAprovacao tipo)
        {
            // Thirteen interaction types are listed, and ParaInteracao accepts the same thirteen
            // texts, so these pairs round-trip.
            switch (tipo)
            {
                case TipoInteracaoAprovacao.NovaRevisao: return "NOVA_REVISAO";
                case TipoInteracaoAprovacao.ArmazenamentoConfirmado: return "ARMAZENAMENTO_CONFIRMADO";
                case TipoInteracaoAprovacao.EnvioRevisao: return "ENVIO_REVISAO";
                case TipoInteracaoAprovacao.Aprovacao: return "APROVACAO";
                case TipoInteracaoAprovacao.Observacao: return "OBSERVACAO";
                case TipoInteracaoAprovacao.InicioCorrecao: return "INICIO_CORRECAO";
                case TipoInteracaoAprovacao.Resposta: return "RESPOSTA";
                case TipoInteracaoAprovacao.Cancelamento: return "CANCELAMENTO";
                case TipoInteracaoAprovacao.Substituicao: return "SUBSTITUICAO";
                case TipoInteracaoAprovacao.Liberacao: return "LIBERACAO";
                case TipoInteracaoAprovacao.RemocaoGrupo: return "REMOCAO_GRUPO";
                case TipoInteracaoAprovacao.AdicaoGrupo: return "ADICAO_GRUPO";
                case TipoInteracaoAprovacao.ReadicaoGrupo: return "READICAO_GRUPO";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Converte o texto persistido em estado de processo.
        /// Valor desconhecido retorna a preparacao inicial.
        /// </summary>
        public static EstadoProcessoAprovacao ParaProcesso(string texto)
        {
            // Example: " em_revisao " is trimmed and upper-cased to EM_REVISAO and returns
            // EmRevisao. Null becomes empty and, like any unknown text, returns
            // AguardandoArmazenamento.
            switch (Normalizar(texto))
            {
                case "AGUARDANDO_ARMAZENAMENTO": return EstadoProcessoAprovacao.AguardandoArmazenamento;
                case "EM_REVISAO": return EstadoProcessoAprovacao.EmRevisao;
                case "OBSERVADO": return EstadoProcessoAprovacao.Observado;
                case "EM_CORRECAO": return EstadoProcessoAprovacao.EmCorrecao;
                case "APROVADO": return EstadoProcessoAprovacao.Aprovado;
                case "CANCELADO": return EstadoProcessoAprovacao.Cancelado;
                default: return EstadoProcessoAprovacao.AguardandoArmazenamento;
            }
        }

        /// <summary>
        /// Converte o texto persistido em estado de revisao.
        /// Valor desconhecido retorna a preparacao inicial.
        /// </summary>
        public static EstadoCicloAprovacao ParaCiclo(string texto)
        {
            // ParaCiclo("EM_REVISAO") is unknown here and returns AguardandoArmazenamento, because
            // that text belongs only to the process enum.
            switch (Normalizar(texto))
            {
                case "AGUARDANDO_ARMAZENAMENTO": return EstadoCicloAprovacao.AguardandoArmazenamento;
                case "PREPARADO": return EstadoCicloAprovacao.Preparado;
                case "ATIVO": return EstadoCicloAprovacao.Ativo;
                case "OBSERVADO": return EstadoCicloAprovacao.Observado;
                case "APROVADO": return EstadoCicloAprovacao.Aprovado;
                case "CANCELADO": return EstadoCicloAprovacao.Cancelado;
                default: return EstadoCicloAprovacao.AguardandoArmazenamento;
            }
        }

        /// <summary>
        /// Converte o texto persistido em estado de grupo.
        /// Valor desconhecido retorna aguardando.
        /// </summary>
        public static EstadoGrupoAprovacao ParaGrupo(string texto)
        {
            switch (Normalizar(texto))
            {
                case "AGUARDANDO": return EstadoGrupoAprovacao.Aguardando;
                case "EM_ANDAMENTO": return EstadoGrupoAprovacao.EmAndamento;
                case "APROVADO": return EstadoGrupoAprovacao.Aprovado;
                case "OBSERVADO": return EstadoGrupoAprovacao.Observado;
                case "CANCELADO": return EstadoGrupoAprovacao.Cancelado;
                default: return EstadoGrupoAprovacao.Aguardando;
            }
        }

        /// <summary>
        /// Converte o texto persistido em estado de responsabilidade.
        /// Valor desconhecido retorna aguardando.
        /// </summary>
        public static EstadoResponsabilidadeAprovacao ParaResponsabilidade(string texto)
        {
            // A null or unknown value returns Aguardando, the same result as an explicit
            // AGUARDANDO, so an unrecognized row reads as still waiting.
            switch (Normalizar(texto))
            {
                case "AGUARDANDO": return EstadoResponsabilidadeAprovacao.Aguardando;
                case "DISPONIVEL": return EstadoResponsabilidadeAprovacao.Disponivel;
                case "APROVADA": return EstadoResponsabilidadeAprovacao.Aprovada;
                case "OBSERVADA": return EstadoResponsabilidadeAprovacao.Observada;
                case "CANCELADA": return EstadoResponsabilidadeAprovacao.Cancelada;
                case "SUBSTITUIDA": return EstadoResponsabilidadeAprovacao.Substituida;
                default: return EstadoResponsabilidadeAprovacao.Aguardando;
            }
        }

        /// <summary>
        /// Converte o texto persistido em tipo de interacao.
        /// Valor desconhecido retorna nova revisao.
        /// </summary>
        public static TipoInteracaoAprovacao ParaInteracao(string texto)
        {
            // Unknown text becomes NovaRevisao, so a trail built with this method shows
            // unrecognized entries as new revisions.
            switch (Normalizar(texto))
            {
                case "NOVA_REVISAO": return TipoInteracaoAprovacao.NovaRevisao;
                case "ARMAZENAMENTO_CONFIRMADO": return TipoInteracaoAprovacao.ArmazenamentoConfirmado;
                case "ENVIO_REVISAO": return TipoInteracaoAprovacao.EnvioRevisao;
                case "APROVACAO": return TipoInteracaoAprovacao.Aprovacao;
                case "OBSERVACAO": return TipoInteracaoAprovacao.Observacao;
                case "INICIO_CORRECAO": return TipoInteracaoAprovacao.InicioCorrecao;
                case "RESPOSTA": return TipoInteracaoAprovacao.Resposta;
                case "CANCELAMENTO": return TipoInteracaoAprovacao.Cancelamento;
                case "SUBSTITUICAO": return TipoInteracaoAprovacao.Substituicao;
                case "LIBERACAO": return TipoInteracaoAprovacao.Liberacao;
                case "REMOCAO_GRUPO": return TipoInteracaoAprovacao.RemocaoGrupo;
                case "ADICAO_GRUPO": return TipoInteracaoAprovacao.AdicaoGrupo;
                case "READICAO_GRUPO": return TipoInteracaoAprovacao.ReadicaoGrupo;
                default: return TipoInteracaoAprovacao.NovaRevisao;
            }
        }

        /// <summary>
        /// Normaliza um hash SHA-256 antes da comparacao.
        /// Nunca lanca excecao; entrada nula resulta em texto vazio.
        /// </summary>
        public static string NormalizarHash(string hash)
        {
            // IsNullOrEmpty catches null and empty input. A whitespace-only hash passes this test
            // but becomes empty after the Trim below.
            if (string.IsNullOrEmpty(hash))
            {
                return string.Empty;
            }
            // Lower-casing makes hex printed in upper case compare equal to lower-case hex.
            // Example: " ABCD " becomes "abcd".
            return hash.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Indica se o texto informado possui formato de SHA-256.
        /// </summary>
        public static bool HashValido(string hash)
        {
            // Validation runs on the normalized form, so upper-case hex and surrounding spaces are
            // accepted. A raw string that passes here can still differ from a stored hash until
            // both are normalized.
            string normalizado = NormalizarHash(hash);
            // 64 hex characters encode the 32 bytes of a SHA-256 digest. Null, empty or any other
            // length fails here, before the character loop.
            if (normalizado.Length != 64)
            {
                return false;
            }
            foreach (char caractere in normalizado)
            {
                bool digito = caractere >= '0' && caractere <= '9';
                // Only lower-case a-f is checked because NormalizarHash already lower-cased the
                // text. A letter such as 'g' or an inner space fails.
                bool hexaMinusculo = caractere >= 'a' && caractere <= 'f';
                if (!digito && !hexaMinusculo)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Normaliza a letra de revisao, sem espacos e em maiusculas.
        /// </summary>
        public static string NormalizarRevisao(string revisao)
        {
            // Unlike NormalizarHash, this tests only for null; an empty or blank string reaches
            // Trim and also ends empty. Example: " b " becomes "B".
            if (revisao == null)
            {
                return string.Empty;
            }
            return revisao.Trim().ToUpperInvariant();
        }

        private static string Normalizar(string texto)
        {
            // This is the same trim-and-upper-case rule as NormalizarRevisao, and every Para
            // method depends on it for case-insensitive matching.
            return texto == null ? string.Empty : texto.Trim().ToUpperInvariant();
        }
    }
}
