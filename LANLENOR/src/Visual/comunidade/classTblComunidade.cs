/*
 * Reads and writes the community data kept in the control database: published roadmap items with
 * their support and request counts, one support vote per company and login, and feedback
 * submissions that the sender can later list and open. Every public method takes the connection
 * from the shared mConexion, runs one parameterized statement, and closes the connection in its
 * finally block. Calls therefore carry no state between them and can be made in any order. The two
 * SELECT templates are shared by the list and single-item readers, and the private Ler* helpers
 * map rows into the nested info classes. Writes take the company and login from
 * gv.GlobalVariables, while reads receive them as parameters, so callers must pass the same
 * identity for meu_voto and the envio lists to match.
 */
using Npgsql;
using LANLENOR.BD;
using System;
using System.Collections.Generic;

namespace LANLENOR.Visual.comunidade
{
    /// <summary>
    /// Acesso ao controle_postgre — roadmap (sia_controle_publicacao),
    /// apoios/votos (sia_controle_publicacao_voto) e feedback
    /// (sia_controle_feedback).
    /// </summary>
    internal class classTblComunidade
    {
        /// <summary>
        /// Shared by every method here. Each method closes it in finally, so no method leaves the
        /// connection open for the next call.
        /// </summary>
        private readonly ConexionNpgsqlPostgreControle mConexion = new ConexionNpgsqlPostgreControle();

        // =============================================================
        // Roadmap
        // =============================================================
        internal class PublicacaoInfo
        {
            public int id_scp;
            public string scp_titulo;
            public string scp_resumo;
            public string scp_descricao;
            public string scp_tipo;
            public string scp_status;
            public string scp_versao_alvo;
            /// <summary>
            /// Shows the delivery date when set, otherwise the planned date, as YYYY-MM-DD. It is
            /// an empty string when both dates are null, so callers test for "" rather than null.
            /// </summary>
            public string data_exibida;
            public bool scp_permite_voto;
            /// <summary>
            /// Counts votes from every company and login, not only the current one.
            /// </summary>
            public int apoios;
            /// <summary>
            /// Counts the feedback rows whose scf_fk_id_scp points at this item.
            /// </summary>
            public int solicitacoes;
            /// <summary>
            /// True when the empresa and login passed to the query have at least one vote row for
            /// this item.
            /// </summary>
            public bool meu_voto;
        }

        // Lista o que está ativo para a empresa atual — globais (sem empresa)
        // e da própria empresa. "Meu apoio" é por empresa e login.
        private const string SELECT_ROADMAP =
        "SELECT p.id_scp, p.scp_titulo, COALESCE(p.scp_resumo,'') AS scp_resumo, " +
        "COALESCE(p.scp_descricao,'') AS scp_descricao, p.scp_tipo, p.scp_status, " +
        "COALESCE(p.scp_versao_alvo,'') AS scp_versao_alvo, " +
        "COALESCE(to_char(COALESCE(p.scp_data_entrega, p.scp_data_prevista),'YYYY-MM-DD'),'') AS data_exibida, " +
        "CASE WHEN p.scp_permite_voto::text IN ('1','t','true') THEN 1 ELSE 0 END AS permite_voto_int, " +
        "(SELECT COUNT(*) FROM sia_controle_publicacao_voto v WHERE v.scv_fk_id_scp = p.id_scp) AS apoios, " +
        "(SELECT COUNT(*) FROM sia_controle_feedback f WHERE f.scf_fk_id_scp = p.id_scp) AS solicitacoes, " +
        "(SELECT COUNT(*) FROM sia_controle_publicacao_voto mv " +
        "  WHERE mv.scv_fk_id_scp = p.id_scp " +
        "    AND mv.scv_id_empresa = @empresa " +
        "    AND mv.scv_id_login_password = @login) AS meu_voto_int " +
        "FROM sia_controle_publicacao p " +
        "WHERE p.scp_publicado::text IN ('1','t','true') " +
        "  AND p.scp_excluir::text   IN ('0','f','false') " +
        "  AND p.scp_ativo::text     IN ('1','t','true') " +
        "  AND (p.scp_id_empresa IS NULL OR p.scp_id_empresa = @empresa) ";

        /// <summary>
        /// Returns global items (scp_id_empresa null) plus the company's own items that are
        /// published, not deleted and active. Highlighted items come first, then ascending
        /// scp_ordem, then the newest id. On an NpgsqlException the list keeps whatever rows were
        /// read before the failure, and it may be empty.
        /// </summary>
        public List<PublicacaoInfo> consultaRoadmap(int idEmpresa, int idLoginPassword)
        {
            List<PublicacaoInfo> lista = new List<PublicacaoInfo>();
            // SELECT_ROADMAP ends in a space, so ORDER BY can be appended directly; removing that
            // space would fuse the tokens into invalid SQL.
            string strConsulta = SELECT_ROADMAP + "ORDER BY p.scp_destaque DESC, p.scp_ordem, p.id_scp DESC";

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strConsulta, mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@empresa", idEmpresa),
                        new NpgsqlParameter("@login",   idLoginPassword)
                    }
                };

                NpgsqlDataReader mReader = mComando.ExecuteReader(System.Data.CommandBehavior.Default);
                // Fills the same list instance that is returned, which is why a failure mid-read
                // still returns the earlier rows.
                LerRoadmap(mReader, lista);
                mReader.Close();
            }
            catch (NpgsqlException f)
            {
                LANLENOR.Class.ErroHelper.Mostrar(f, "Erro ao carregar as novidades");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            return lista;
        }

        /// <summary>
        /// Applies the same visibility filters as the list. An id that is unpublished, deleted,
        /// inactive or owned by another company yields null, just like a missing id.
        /// </summary>
        public PublicacaoInfo consultaPublicacao(int idScp, int idEmpresa, int idLoginPassword)
        {
            List<PublicacaoInfo> lista = new List<PublicacaoInfo>();
            // The leading spaces and AND extend the WHERE clause of the template, which ends in a
            // space.
            string strConsulta = SELECT_ROADMAP + "  AND p.id_scp = @idScp";

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strConsulta, mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@empresa", idEmpresa),
                        new NpgsqlParameter("@login",   idLoginPassword),
                        new NpgsqlParameter("@idScp",   idScp)
                    }
                };

                NpgsqlDataReader mReader = mComando.ExecuteReader(System.Data.CommandBehavior.Default);
                LerRoadmap(mReader, lista);
                mReader.Close();
            }
            catch (NpgsqlException f)
            {
                LANLENOR.Class.ErroHelper.Mostrar(f, "Erro ao carregar a novidade");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            // Returns the first row if the query returned any, and null when there were no rows or
            // the query failed.
            return lista.Count > 0 ? lista[0] : null;
        }

        /// <summary>
        /// Ordinals are resolved once by alias name before the loop. Each name here must match an
        /// alias in SELECT_ROADMAP.
        /// </summary>
        private static void LerRoadmap(NpgsqlDataReader mReader, List<PublicacaoInfo> lista)
        {
            int iId = mReader.GetOrdinal("id_scp");
            int iTitulo = mReader.GetOrdinal("scp_titulo");
            int iResumo = mReader.GetOrdinal("scp_resumo");
            int iDescricao = mReader.GetOrdinal("scp_descricao");
            int iTipo = mReader.GetOrdinal("scp_tipo");
            int iStatus = mReader.GetOrdinal("scp_status");
            int iVersaoAlvo = mReader.GetOrdinal("scp_versao_alvo");
            int iData = mReader.GetOrdinal("data_exibida");
            int iPermiteVoto = mReader.GetOrdinal("permite_voto_int");
            int iApoios = mReader.GetOrdinal("apoios");
            int iSolicitacoes = mReader.GetOrdinal("solicitacoes");
            int iMeuVoto = mReader.GetOrdinal("meu_voto_int");

            while (mReader.Read())
            {
                PublicacaoInfo p = new PublicacaoInfo();
                // The value is read through GetValue and Convert instead of a typed getter, so the
                // column's integer width does not matter.
                p.id_scp = Convert.ToInt32(mReader.GetValue(iId));
                p.scp_titulo = mReader.GetString(iTitulo);
                // resumo, descricao and versao_alvo are coalesced to '' in the SQL, so GetString
                // does not meet a NULL for them.
                p.scp_resumo = mReader.GetString(iResumo);
                p.scp_descricao = mReader.GetString(iDescricao);
                p.scp_tipo = mReader.GetString(iTipo);
                p.scp_status = mReader.GetString(iStatus);
                p.scp_versao_alvo = mReader.GetString(iVersaoAlvo);
                p.data_exibida = mReader.GetString(iData);
                // The SQL turns scp_permite_voto into 1 or 0 by comparing its text form with '1',
                // 't' or 'true'. This works whether the column is stored as boolean, number or
                // text.
                p.scp_permite_voto = Convert.ToInt32(mReader.GetValue(iPermiteVoto)) == 1;
                // COUNT(*) is bigint in PostgreSQL, which arrives as Int64. Convert.ToInt32
                // narrows it, for example 42L becomes 42.
                p.apoios = Convert.ToInt32(mReader.GetValue(iApoios));
                p.solicitacoes = Convert.ToInt32(mReader.GetValue(iSolicitacoes));
                // Uses > 0 rather than == 1, so the flag is still true if more than one matching
                // vote row exists.
                p.meu_voto = Convert.ToInt32(mReader.GetValue(iMeuVoto)) > 0;

                lista.Add(p);
            }
        }

        // =============================================================
        // Apoio / voto
        // Idempotente (chave única scv_fk_id_scp + empresa + login): um
        // apoio repetido — duplo clique, reenvio — não falha nem duplica.
        // =============================================================
        public bool apoiar(int idScp)
        {
            // The INSERT ... SELECT ... WHERE NOT EXISTS form inserts zero rows when the vote
            // already exists, and the method still reports true. Two concurrent calls can both
            // pass NOT EXISTS, and the unique key then rejects the second, which is handled below.
            bool bln_resultado = false;
            string strComando =
            "INSERT INTO sia_controle_publicacao_voto (scv_fk_id_scp, scv_id_empresa, scv_id_login_password, " +
            " scv_lp_login, scv_nome_pessoa, scv_sobrenome_pessoa) " +
            "SELECT @idScp, @empresa, @login, @lpLogin, @nome, @sobrenome " +
            "WHERE NOT EXISTS (SELECT 1 FROM sia_controle_publicacao_voto v " +
            "                   WHERE v.scv_fk_id_scp = @idScp " +
            "                     AND v.scv_id_empresa = @empresa " +
            "                     AND v.scv_id_login_password = @login);";

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strComando, mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@idScp",     idScp),
                        new NpgsqlParameter("@empresa",   gv.GlobalVariables.id_empresaUsuarioLogado),
                        new NpgsqlParameter("@login",     gv.GlobalVariables.g_IdLoginPassword),
                        new NpgsqlParameter("@lpLogin",   Cortar(gv.GlobalVariables.g_LoginPasswordLogin, 100)),
                        new NpgsqlParameter("@nome",      Cortar(gv.GlobalVariables.g_PessoaNome, 100)),
                        new NpgsqlParameter("@sobrenome", Cortar(gv.GlobalVariables.g_PessoaSobrenome, 100))
                    }
                };

                mComando.ExecuteNonQuery();
                bln_resultado = true;
            }
            catch (PostgresException f) when (f.SqlState == "23505")
            {
                // Apoio já existia.
                bln_resultado = true;
            }
            catch (NpgsqlException f)
            {
                LANLENOR.Class.ErroHelper.Mostrar(f, "Erro ao registrar o apoio");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            return bln_resultado;
        }

        /// <summary>
        /// Deletes only the current company and login's vote. When no such vote exists, zero rows
        /// are affected and the method still returns true; it returns false only on an
        /// NpgsqlException.
        /// </summary>
        public bool retirarApoio(int idScp)
        {
            bool bln_resultado = false;
            string strComando =
            "DELETE FROM sia_controle_publicacao_voto " +
            "WHERE scv_fk_id_scp = @idScp AND scv_id_empresa = @empresa AND scv_id_login_password = @login;";

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strComando, mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@idScp",   idScp),
                        new NpgsqlParameter("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                        new NpgsqlParameter("@login",   gv.GlobalVariables.g_IdLoginPassword)
                    }
                };

                mComando.ExecuteNonQuery();
                bln_resultado = true;
            }
            catch (NpgsqlException f)
            {
                LANLENOR.Class.ErroHelper.Mostrar(f, "Erro ao retirar o apoio");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            return bln_resultado;
        }

        // =============================================================
        // Feedback / solicitação
        // =============================================================
        internal class EnvioInfo
        {
            public string tipo;
            public string assunto;
            public string descricao;
            public bool permitePublicar;
            public string versaoSia;
            public string maquina;
            public string usuarioWindows;
            public string so;
            public string idioma;
            public string logTrecho;
        }

        /// <summary>
        /// Inserts one feedback row, combining the caller's fields in envio with the sender
        /// identity, e-mail and IP from the globals. It returns true only when the INSERT reports
        /// at least one affected row. It returns false after an NpgsqlException, which is shown
        /// through ErroHelper.Mostrar.
        /// </summary>
        public bool enviar(EnvioInfo envio)
        {
            bool bln_resultado = false;

            // scf_fk_id_scp is not in the column list, so rows inserted here have no linked
            // publication.
            string strComando =
            "INSERT INTO sia_controle_feedback (scf_tipo, scf_assunto, scf_descricao, scf_permite_publicar, " +
            " scf_id_empresa, scf_id_login_password, scf_lp_login, scf_nome_pessoa, " +
            " scf_sobrenome_pessoa, scf_email_pessoa, scf_ip_logado, " +
            " scf_versao_sia, scf_maquina, scf_usuario_windows, scf_so, scf_idioma, scf_log_trecho) VALUES " +
            "(@tipo, @assunto, @descricao, @permitePublicar, " +
            " @empresa, @login, @lpLogin, @nome, @sobrenome, @email, @ip, " +
            " @versao, @maquina, @usuarioWindows, @so, @idioma, NULLIF(@log,''));";

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strComando, mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@tipo",           envio.tipo),
                        new NpgsqlParameter("@assunto",        Cortar(envio.assunto, 150)),
                        new NpgsqlParameter("@descricao",      Cortar(envio.descricao, 4000)),
                        new NpgsqlParameter("@permitePublicar", envio.permitePublicar),
                        new NpgsqlParameter("@empresa",        gv.GlobalVariables.id_empresaUsuarioLogado),
                        new NpgsqlParameter("@login",          gv.GlobalVariables.g_IdLoginPassword),
                        new NpgsqlParameter("@lpLogin",        Cortar(gv.GlobalVariables.g_LoginPasswordLogin, 100)),
                        new NpgsqlParameter("@nome",           Cortar(gv.GlobalVariables.g_PessoaNome, 100)),
                        new NpgsqlParameter("@sobrenome",      Cortar(gv.GlobalVariables.g_PessoaSobrenome, 100)),
                        new NpgsqlParameter("@email",          Cortar(gv.GlobalVariables.g_PessoaEmail, 150)),
                        new NpgsqlParameter("@ip",             Cortar(gv.GlobalVariables.g_IpLogado, 45)),
                        new NpgsqlParameter("@versao",         Cortar(envio.versaoSia, 40)),
                        new NpgsqlParameter("@maquina",        Cortar(envio.maquina, 100)),
                        new NpgsqlParameter("@usuarioWindows", Cortar(envio.usuarioWindows, 100)),
                        new NpgsqlParameter("@so",             Cortar(envio.so, 120)),
                        new NpgsqlParameter("@idioma",         Cortar(envio.idioma, 10)),
                        new NpgsqlParameter("@log",            Cortar(envio.logTrecho, 8000))
                    }
                };

                bln_resultado = mComando.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException f)
            {
                LANLENOR.Class.ErroHelper.Mostrar(f, "Erro ao enviar o feedback");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            return bln_resultado;
        }

        /// <summary>Quantos envios o usuário da empresa fez nas últimas 24 horas.</summary>
        public int contarEnvios24h(int idEmpresa, int idLoginPassword)
        {
            // The 24-hour window uses the database server's NOW(), not the client clock. A send
            // made 23 hours ago by this company and login counts; one made 25 hours ago does not.
            int iqtde = 0;
            string strConsulta =
                "SELECT COUNT(*) FROM sia_controle_feedback " +
                "WHERE scf_id_empresa = @empresa AND scf_id_login_password = @login " +
                "AND scf_criado_em >= NOW() - INTERVAL '24 hours';";

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strConsulta, mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@empresa", idEmpresa),
                        new NpgsqlParameter("@login",   idLoginPassword)
                    }
                };

                // ExecuteScalar returns the bigint COUNT, and Convert narrows it to int.
                iqtde = Convert.ToInt32(mComando.ExecuteScalar());
            }
            catch (NpgsqlException f)
            {
                // Failures here go to ErroHelper.Registrar instead of Mostrar, and the method then
                // returns 0.
                LANLENOR.Class.ErroHelper.Registrar(f, "classTblComunidade.contarEnvios24h");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            return iqtde;
        }

        // =============================================================
        // Meus envios — feedbacks/solicitações da própria empresa e do próprio
        // usuário logado. O critério é o mesmo do cadastro (scf_id_empresa +
        // scf_id_login_password): ninguém enxerga o envio do outro.
        // =============================================================
        internal class EnvioLido
        {
            public int id_scf;
            /// <summary>
            /// Preformatted in SQL as YYYY-MM-DD HH24:MI, or "" when the creation time is null.
            /// </summary>
            public string criado_em;
            public string tipo;
            public string assunto;
            public string descricao;
            public string status;
            public int? id_scp;            // publicação ligada (LEFT JOIN pode vir nulo)
            /// <summary>
            /// This is "" when no publication matched the join, including a link to an item that is
            /// unpublished or deleted.
            /// </summary>
            public string titulo_publicacao;
        }

        // LEFT JOIN: a publicação pode ser nula — feedback direto, ou a
        // publicação da solicitação que foi apagada depois. Não pode virar
        // INNER JOIN, senão o feedback sumiria da lista.
        private const string SELECT_MEUS_ENVIOS =
        "SELECT f.id_scf, COALESCE(to_char(f.scf_criado_em,'YYYY-MM-DD HH24:MI'),'') AS criado_em, " +
        "f.scf_tipo, f.scf_assunto, COALESCE(f.scf_descricao,'') AS scf_descricao, f.scf_status, " +
        "f.scf_fk_id_scp, COALESCE(p.scp_titulo,'') AS titulo_publicacao " +
        "FROM sia_controle_feedback f " +
        "LEFT JOIN sia_controle_publicacao p " +
        "  ON p.id_scp = f.scf_fk_id_scp " +
        " AND p.scp_publicado::text IN ('1','t','true') " +
        " AND p.scp_excluir::text   IN ('0','f','false') " +
        "WHERE f.scf_id_empresa = @empresa " +
        "  AND f.scf_id_login_password = @login " +
        "  AND f.scf_excluir::text IN ('0','f','false') ";

        /// <summary>
        /// Lists the caller's non-deleted feedback, newest id first. On an NpgsqlException it
        /// returns the rows read so far, possibly none.
        /// </summary>
        public List<EnvioLido> consultaMeusEnvios(int idEmpresa, int idLoginPassword)
        {
            List<EnvioLido> lista = new List<EnvioLido>();

            // ORDER BY is appended in the command below, relying on the trailing space of the
            // template.
            string strConsulta = SELECT_MEUS_ENVIOS;

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strConsulta + "ORDER BY f.id_scf DESC", mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@empresa", idEmpresa),
                        new NpgsqlParameter("@login",   idLoginPassword)
                    }
                };

                NpgsqlDataReader mReader = mComando.ExecuteReader(System.Data.CommandBehavior.Default);
                LerMeusEnvios(mReader, lista);
                mReader.Close();
            }
            catch (NpgsqlException f)
            {
                LANLENOR.Class.ErroHelper.Mostrar(f, "Erro ao carregar os seus envios");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            return lista;
        }

        /// <summary>
        /// Returns null both for an unknown id and for an id owned by another company or login, so
        /// callers cannot tell the two cases apart.
        /// </summary>
        public EnvioLido consultaMeuEnvio(int idScf, int idEmpresa, int idLoginPassword)
        {
            List<EnvioLido> lista = new List<EnvioLido>();

            // Mesmo filtro de empresa + login da listagem: abrir o detalhe de
            // um envio não pode permitir chegar no envio de outro usuário.
            string strConsulta = SELECT_MEUS_ENVIOS + "  AND f.id_scf = @idScf";

            try
            {
                NpgsqlCommand mComando = new NpgsqlCommand(strConsulta, mConexion.getConexionPostgreControle())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@empresa", idEmpresa),
                        new NpgsqlParameter("@login",   idLoginPassword),
                        new NpgsqlParameter("@idScf",   idScf)
                    }
                };

                NpgsqlDataReader mReader = mComando.ExecuteReader(System.Data.CommandBehavior.Default);
                LerMeusEnvios(mReader, lista);
                mReader.Close();
            }
            catch (NpgsqlException f)
            {
                LANLENOR.Class.ErroHelper.Mostrar(f, "Erro ao carregar o seu envio");
            }
            finally
            {
                mConexion.closeConexionPostgreControle();
            }

            // Returns the first row if there is one, otherwise null, including after a failed
            // query.
            return lista.Count > 0 ? lista[0] : null;
        }

        /// <summary>
        /// Column names must match the aliases and columns in SELECT_MEUS_ENVIOS. scf_tipo,
        /// scf_assunto and scf_status are read with GetString without being coalesced in the SQL.
        /// </summary>
        private static void LerMeusEnvios(NpgsqlDataReader mReader, List<EnvioLido> lista)
        {
            int iId = mReader.GetOrdinal("id_scf");
            int iCriado = mReader.GetOrdinal("criado_em");
            int iTipo = mReader.GetOrdinal("scf_tipo");
            int iAssunto = mReader.GetOrdinal("scf_assunto");
            int iDescricao = mReader.GetOrdinal("scf_descricao");
            int iStatus = mReader.GetOrdinal("scf_status");
            int iFkScp = mReader.GetOrdinal("scf_fk_id_scp");
            int iTituloPub = mReader.GetOrdinal("titulo_publicacao");

            while (mReader.Read())
            {
                EnvioLido e = new EnvioLido();
                e.id_scf = Convert.ToInt32(mReader.GetValue(iId));
                e.criado_em = mReader.GetString(iCriado);
                e.tipo = mReader.GetString(iTipo);
                e.assunto = mReader.GetString(iAssunto);
                e.descricao = mReader.GetString(iDescricao);
                e.status = mReader.GetString(iStatus);
                // scf_fk_id_scp is not coalesced, so IsDBNull decides between null and the
                // converted id. A non-null id can still come with an empty titulo_publicacao when
                // the linked item is hidden.
                e.id_scp = mReader.IsDBNull(iFkScp) ? (int?)null : Convert.ToInt32(mReader.GetValue(iFkScp));
                e.titulo_publicacao = mReader.GetString(iTituloPub);

                lista.Add(e);
            }
        }

        /// <summary>
        /// Returns "" for null input, and returns the text unchanged when limite is 0 or negative
        /// or when the text already fits. For example, Cortar("abcdef", 4) returns "abcd", and
        /// Cortar("abc", 4) returns "abc".
        /// </summary>
        private static string Cortar(string texto, int limite)
        {
            if (texto == null) return "";
            // Length and Substring count UTF-16 code units, so a character outside the Basic
            // Multilingual Plane at the cut point can be split in half.
            return (limite > 0 && texto.Length > limite) ? texto.Substring(0, limite) : texto;
        }
    }
}
