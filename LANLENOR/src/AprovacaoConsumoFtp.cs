using Npgsql;
using System;

namespace LANLENOR
{
    /// <summary>
    /// Calcula o consumo FTP global da empresa,
    /// somando os tres canais independentes de armazenamento remoto:
    /// arquivos diretos, anexos de interacao e anexos de orcamento.
    /// </summary>
    internal static class AprovacaoConsumoFtp
    {
        private const double BYTES_PARA_GB = 1024d * 1024d * 1000d;

        /// <summary>
        /// Soma o consumo de arquivos diretos da empresa, em gigabytes.
        /// </summary>
        public static double SomaGbArquivos(NpgsqlConnection conexao,
                                            NpgsqlTransaction transacao,
                                            int idEmpresa)
        {
            const string sql = @" SELECT COALESCE(SUM(arquivo_tamanho_arquivo), 0)
                                  FROM public.arquivo
                                  WHERE arquivo_fk_id_company = @idEmpresa";
            return ExecutarSoma(conexao, transacao, sql, idEmpresa) / 1000.0;
        }

        /// <summary>
        /// Soma o consumo de anexos de interacao da empresa, em gigabytes.
        /// Exclui os anexos cuja remocao do armazenamento remoto ja foi
        /// registrada.
        /// </summary>
        public static double SomaGbAnexos(NpgsqlConnection conexao,
                                          NpgsqlTransaction transacao,
                                          int idEmpresa)
        {
            const string sql = @" SELECT COALESCE(SUM(x.aaia_tamanho_bytes), 0)
                                  FROM public.arquivo_aprovacao_interacao_anexo x
                                  JOIN public.arquivo_aprovacao_ciclo c
                                    ON c.id_arquivo_aprovacao_ciclo = x.aaia_fk_id_ciclo
                                  JOIN public.arquivo_aprovacao_processo p
                                    ON p.id_arquivo_aprovacao_processo = c.aac_fk_id_processo
                                 WHERE p.aap_fk_id_company = @idEmpresa
                                   AND x.aaia_data_remocao_remoto IS NULL";
            return ExecutarSoma(conexao, transacao, sql, idEmpresa) / BYTES_PARA_GB;
        }

        /// <summary>
        /// Soma o consumo de anexos de orcamento da empresa, em gigabytes.
        /// Considera apenas anexos com nome remoto e cuja remocao do
        /// armazenamento remoto nao foi registrada.
        /// </summary>
        public static double SomaGbAnexosOrcamento(NpgsqlConnection conexao,
                                                   NpgsqlTransaction transacao,
                                                   int idEmpresa)
        {
            const string sql = @" SELECT COALESCE(SUM(i.ori_tamanho_arquivo_mb), 0)
                                  FROM public.orcamento_item i
                                  JOIN public.orcamento o
                                    ON o.id_orcamento = i.ori_fk_id_orcamento
                                 WHERE o.orc_fk_id_empresa = @idEmpresa
                                   AND i.ori_nome_remoto IS NOT NULL
                                   AND i.ori_data_remocao_remoto IS NULL";
            return ExecutarSoma(conexao, transacao, sql, idEmpresa) / 1000.0;
        }

        /// <summary>
        /// Soma o consumo FTP total da empresa, em gigabytes,
        /// somando os tres canais de armazenamento remoto.
        /// </summary>
        public static double SomaGbTotal(NpgsqlConnection conexao,
                                         NpgsqlTransaction transacao,
                                         int idEmpresa)
        {
            return SomaGbArquivos(conexao, transacao, idEmpresa)
                 + SomaGbAnexos(conexao, transacao, idEmpresa)
                 + SomaGbAnexosOrcamento(conexao, transacao, idEmpresa);
        }

        private static double ExecutarSoma(NpgsqlConnection conexao,
                                           NpgsqlTransaction transacao,
                                           string sql,
                                           int idEmpresa)
        {
            using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao))
            {
                if (transacao != null)
                {
                    comando.Transaction = transacao;
                }
                comando.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));

                object valor = comando.ExecuteScalar();
                if (valor == null || valor == DBNull.Value)
                {
                    return 0;
                }
                return Convert.ToDouble(valor);
            }
        }
    }
}
