using Npgsql;
using System;
using System.Collections.Generic;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Dados da tabela tarefa_cronograma para frmTarefaCronograma, no mesmo molde de classTblPaisCad.
    /// Linhas com tcr_fk_id_empresa menor ou igual a zero sao publicas do sistema: aparecem para
    /// todas as empresas, mas so a empresa da sessao altera, exclui ou recupera as suas.
    /// </summary>
    class classTblTarefaCronogramaCad
    {
        ConexionNpgsqlPostgreSQL mConexion;
        List<GetSetGlobal> mGetSetGlobal;

        /// <summary>
        /// The column aliases must match the names read in ConsultarLista; renaming one breaks
        /// GetOrdinal there.
        /// </summary>
        private const string SELECT_TAREFA =
            @"SELECT tarefa_cronograma.id_tarefa_cronograma, tarefa_cronograma.tcr_nome, tarefa_cronograma.tcr_etapa,
                     tarefa_cronograma.tcr_ordem_exibicao, tarefa_cronograma.tcr_comentario, tarefa_cronograma.tcr_ativo,
                     tarefa_cronograma.tcr_excluir, COALESCE(tarefa_cronograma.tcr_fk_id_empresa, 0) AS tcr_fk_id_empresa,
                     COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                     COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                     COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso";

        /// <summary>
        /// LEFT JOINs keep tasks that have no login or access rows.
        /// </summary>
        private const string FROM_TAREFA =
            @" FROM tarefa_cronograma
                 LEFT JOIN login_password ON tarefa_cronograma.tcr_fk_id_login_password = login_password.id_login_password
                 LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                 LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                 LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

        public classTblTarefaCronogramaCad()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        // Insere uma nova tarefa, ativa e nao excluida, da empresa e do login da sessao.
        public bool agregarTarefaCronograma(GetSetGlobal elementList)
        {
            string mCommandStr = "INSERT INTO tarefa_cronograma (tcr_nome, tcr_etapa, tcr_ordem_exibicao, tcr_comentario, tcr_ativo, tcr_excluir, tcr_fk_id_empresa, tcr_fk_id_login_password) values (@tcr_nome, @tcr_etapa, @tcr_ordem_exibicao, @tcr_comentario, @tcr_ativo, @tcr_excluir, @tcr_fk_id_empresa, @tcr_fk_id_login_password);";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(mCommandStr, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@tcr_nome", elementList.tcr_nome ?? "");
                mCommand.Parameters.AddWithValue("@tcr_etapa", elementList.tcr_etapa ?? "");
                mCommand.Parameters.AddWithValue("@tcr_ordem_exibicao", elementList.tcr_ordem_exibicao);
                mCommand.Parameters.AddWithValue("@tcr_comentario", elementList.tcr_comentario ?? "");
                // New rows always start active and not excluded.
                mCommand.Parameters.AddWithValue("@tcr_ativo", 1);
                mCommand.Parameters.AddWithValue("@tcr_excluir", 0);
                // The row belongs to the session company, so only that company can later change,
                // exclude or recover it.
                mCommand.Parameters.AddWithValue("@tcr_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                mCommand.Parameters.AddWithValue("@tcr_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);

                return mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException erro)
            {
                // On a database error the message is shown and false is returned; the connection
                // is closed in either case.
                ErroHelper.Mostrar(erro, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        // Altera nome, etapa, sequencia e comentario, apenas em linha da empresa da sessao.
        public bool alteraTarefaCronograma(GetSetGlobal elementList)
        {
            // tcr_ativo and tcr_excluir are left as they are.
            string mCommandStr = " UPDATE tarefa_cronograma SET tcr_nome = @tcr_nome, tcr_etapa = @tcr_etapa, tcr_ordem_exibicao = @tcr_ordem_exibicao, tcr_comentario = @tcr_comentario WHERE id_tarefa_cronograma = @id_tarefa_cronograma AND tcr_fk_id_empresa = @idEmpresaLogada";
            return ExecutarAtualizacao(mCommandStr, "Erro ao alterar tarefa do cronograma",
                new NpgsqlParameter("@tcr_nome", elementList.tcr_nome ?? ""),
                new NpgsqlParameter("@tcr_etapa", elementList.tcr_etapa ?? ""),
                new NpgsqlParameter("@tcr_ordem_exibicao", elementList.tcr_ordem_exibicao),
                new NpgsqlParameter("@tcr_comentario", elementList.tcr_comentario ?? ""),
                new NpgsqlParameter("@id_tarefa_cronograma", elementList.id_tarefa_cronograma));
        }

        // Exclusao logica: marca tcr_excluir = 1 em linha da empresa da sessao.
        public bool excluirTarefaCronograma(GetSetGlobal elementList)
        {
            // The row stays in the table. The list filter does not test tcr_excluir, so it still
            // appears in listings and in the lookup by id.
            return ExecutarAtualizacao(" UPDATE tarefa_cronograma SET tcr_excluir = 1 WHERE id_tarefa_cronograma = @id_tarefa_cronograma AND tcr_fk_id_empresa = @idEmpresaLogada",
                "Erro ao excluir tarefa do cronograma", new NpgsqlParameter("@id_tarefa_cronograma", elementList.id_tarefa_cronograma));
        }

        // Recupera uma tarefa marcada como excluida.
        public bool recuperarExcluidoTarefaCronograma(int idTarefaCronograma)
        {
            return ExecutarAtualizacao("UPDATE tarefa_cronograma SET tcr_excluir = 0 WHERE id_tarefa_cronograma = @id AND tcr_fk_id_empresa = @idEmpresaLogada;",
                "Erro ao recuperar tarefa excluida", new NpgsqlParameter("@id", idTarefaCronograma));
        }

        // Recupera e renomeia num so comando, para a tarefa recuperada nao voltar com nome repetido.
        public bool recuperarExcluidoComNovoNomeTarefaCronograma(int idTarefaCronograma, string novoNome)
        {
            return ExecutarAtualizacao("UPDATE tarefa_cronograma SET tcr_excluir = 0, tcr_nome = @novoNome WHERE id_tarefa_cronograma = @id AND tcr_fk_id_empresa = @idEmpresaLogada;",
                "Erro ao recuperar tarefa com novo nome", new NpgsqlParameter("@novoNome", novoNome), new NpgsqlParameter("@id", idTarefaCronograma));
        }

        private bool ExecutarAtualizacao(string query, string contextoErro, params NpgsqlParameter[] parametros)
        {
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddRange(parametros);
                // Every query passed here has to bind @idEmpresaLogada. The company test in its
                // WHERE means a public row (company zero or less) or another company's id matches
                // nothing, and the method returns false.
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // False covers both zero rows matched and a database error, so the caller cannot
                // tell them apart.
                return command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, contextoErro);
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Null quando o id nao e da empresa da sessao nem publico. Linhas excluidas tambem voltam.
        /// </summary>
        public GetSetGlobal consultarTarefaCronogramaPorId(int idTarefaCronograma)
        {
            string query = SELECT_TAREFA + FROM_TAREFA +
                " WHERE tarefa_cronograma.id_tarefa_cronograma = @id AND (tarefa_cronograma.tcr_fk_id_empresa = @idEmpresaLogada OR tarefa_cronograma.tcr_fk_id_empresa <= 0)";
            List<GetSetGlobal> itens = ConsultarLista(query, new NpgsqlParameter("@id", idTarefaCronograma));
            // Null when no visible row has this id.
            return itens.Count > 0 ? itens[0] : null;
        }

        // Verificacao de duplicidade entre as tarefas ativas da empresa da sessao.
        public bool fa_VerificaDuplicadoTarefaCronogramaAtivo(int idTarefaCronogramaIgnorar, string nomeTarefa)
        {
            string query = @"SELECT COUNT(*) FROM tarefa_cronograma
                              WHERE f_norm_texto(tarefa_cronograma.tcr_nome) = f_norm_texto(@nome)
                                AND tarefa_cronograma.tcr_fk_id_empresa = @idEmpresa
                                AND tarefa_cronograma.tcr_excluir = 0
                                AND tarefa_cronograma.id_tarefa_cronograma != @idIgnorar";
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@nome", nomeTarefa);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                command.Parameters.AddWithValue("@idIgnorar", idTarefaCronogramaIgnorar);
                // COUNT(*) comes back as bigint, hence Convert.ToInt32 rather than a cast.
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao verificar duplicidade da tarefa");
                // Falha na verificacao conta como duplicado: quem chama recusa a gravacao.
                return true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Filtro comum da lista, da contagem e das paginas: tarefas da empresa da sessao e publicas,
        /// e o texto buscado no id, no nome, na etapa ou no comentario.
        /// </summary>
        private static string MontarWhereConsulta(string filtro, List<NpgsqlParameter> parametros)
        {
            // The explicit IS NULL test is needed because comparing NULL with = or <= yields
            // unknown, which would drop rows without a company.
            string where = " WHERE (tarefa_cronograma.tcr_fk_id_empresa = @idEmpresaLogada OR tarefa_cronograma.tcr_fk_id_empresa <= 0 OR tarefa_cronograma.tcr_fk_id_empresa IS NULL)";
            // A null or empty filter adds no text condition, and every row visible to the company
            // comes back.
            if (!string.IsNullOrEmpty(filtro))
            {
                where += @" AND (CAST(tarefa_cronograma.id_tarefa_cronograma AS TEXT) LIKE @filtroLike
                             OR tarefa_cronograma.tcr_nome ILIKE @filtroLike
                             OR tarefa_cronograma.tcr_etapa ILIKE @filtroLike
                             OR tarefa_cronograma.tcr_comentario ILIKE @filtroLike)";
                // Wrapping the text in % makes it a substring search; a % or _ typed by the user
                // still acts as a LIKE wildcard.
                parametros.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            return where;
        }

        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            var parametros = new List<NpgsqlParameter>();
            string query = SELECT_TAREFA + FROM_TAREFA + MontarWhereConsulta(filtro, parametros) + " ORDER BY tarefa_cronograma.id_tarefa_cronograma ASC";
            mGetSetGlobal = ConsultarLista(query, parametros.ToArray());
            return mGetSetGlobal;
        }

        public int consultaGetSetGlobalCount(string filtro)
        {
            var parametros = new List<NpgsqlParameter>();
            // The same FROM and WHERE as the listing keep this count equal to the number of rows
            // the pages can return.
            string query = "SELECT COUNT(*)" + FROM_TAREFA + MontarWhereConsulta(filtro, parametros);
            int total = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddRange(parametros.ToArray());
                // The count runs its own command, so it binds the company id here instead of
                // through ConsultarLista.
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                total = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Registrar(erro, "classTblTarefaCronogramaCad.consultaGetSetGlobalCount");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // On a database error the count stays 0.
            return total;
        }

        // Pagina ordenada por id, para as paginas ficarem estaveis entre chamadas.
        public List<GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            var parametros = new List<NpgsqlParameter>();
            string query = SELECT_TAREFA + FROM_TAREFA + MontarWhereConsulta(filtro, parametros) +
                           " ORDER BY tarefa_cronograma.id_tarefa_cronograma ASC LIMIT @limit OFFSET @offset";
            parametros.Add(new NpgsqlParameter("@limit", limit));
            parametros.Add(new NpgsqlParameter("@offset", offset));
            return ConsultarLista(query, parametros.ToArray());
        }

        /// <summary>
        /// Executa um SELECT de SELECT_TAREFA e monta os itens. Roda tambem fora da thread da tela
        /// (carga virtual), por isso o erro so vai para o log.
        /// </summary>
        private List<GetSetGlobal> ConsultarLista(string query, params NpgsqlParameter[] parametros)
        {
            List<GetSetGlobal> resultados = new List<GetSetGlobal>();
            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddRange(parametros);
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                mReader = mCommand.ExecuteReader(CommandBehavior.Default);
                while (mReader.Read())
                {
                    GetSetGlobal item = new GetSetGlobal();
                    // The id is read without a null check because every row has one.
                    item.id_tarefa_cronograma = mReader.GetInt32(mReader.GetOrdinal("id_tarefa_cronograma"));
                    item.tcr_nome = mReader.IsDBNull(mReader.GetOrdinal("tcr_nome")) ? "" : mReader.GetString(mReader.GetOrdinal("tcr_nome"));
                    item.tcr_etapa = mReader.IsDBNull(mReader.GetOrdinal("tcr_etapa")) ? "" : mReader.GetString(mReader.GetOrdinal("tcr_etapa"));
                    item.tcr_ordem_exibicao = mReader.IsDBNull(mReader.GetOrdinal("tcr_ordem_exibicao")) ? 0 : mReader.GetInt32(mReader.GetOrdinal("tcr_ordem_exibicao"));
                    item.tcr_comentario = mReader.IsDBNull(mReader.GetOrdinal("tcr_comentario")) ? "" : mReader.GetString(mReader.GetOrdinal("tcr_comentario"));
                    item.tcr_ativo = mReader.GetInt32(mReader.GetOrdinal("tcr_ativo"));
                    item.tcr_excluir = mReader.GetInt32(mReader.GetOrdinal("tcr_excluir"));
                    item.tcr_fk_id_empresa = mReader.GetInt32(mReader.GetOrdinal("tcr_fk_id_empresa"));
                    item.id_area_acesso = mReader.GetInt32(mReader.GetOrdinal("id_area_acesso"));
                    item.id_posto_acesso = mReader.GetInt32(mReader.GetOrdinal("id_posto_acesso"));
                    item.id_grupo_acesso = mReader.GetInt32(mReader.GetOrdinal("id_grupo_acesso"));
                    // The grid reads the lp_ fields, so they get the same joined ids; a task with
                    // no login or access row shows 0 in those columns.
                    item.lp_fk_id_area_acesso = item.id_area_acesso;
                    item.lp_fk_id_posto_acesso = item.id_posto_acesso;
                    item.lp_fk_id_grupo_acesso = item.id_grupo_acesso;
                    resultados.Add(item);
                }
                // The reader is closed here on the normal path, before the finally closes the
                // connection.
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Registrar(erro, "classTblTarefaCronogramaCad.ConsultarLista");
            }
            finally
            {
                // After an exception the reader may still be open; it is closed before the
                // connection.
                if (mReader != null && !mReader.IsClosed)
                    mReader.Close();
                mConexion.closeConexionPostgreSQL();
            }
            return resultados;
        }

        /// <summary>Nomes das tarefas ativas (da empresa e publicas) para o alerta de nome parecido.</summary>
        public List<Coincidencia> listarTarefasParaAlertaSimilaridade()
        {
            return ListarParaAlertaSimilaridade("tcr_nome");
        }

        /// <summary>Etapas das tarefas ativas (da empresa e publicas) para o alerta de nome parecido.</summary>
        public List<Coincidencia> listarEtapasParaAlertaSimilaridade()
        {
            return ListarParaAlertaSimilaridade("tcr_etapa");
        }

        private List<Coincidencia> ListarParaAlertaSimilaridade(string coluna)
        {
            List<Coincidencia> universo = new List<Coincidencia>();
            // The column name is concatenated into the SQL, so only the two fixed column names
            // from the wrappers above may be passed.
            string query = "SELECT id_tarefa_cronograma, " + coluna + " AS texto FROM tarefa_cronograma" +
                           " WHERE tcr_excluir = 0 AND COALESCE(" + coluna + ", '') <> ''" +
                           " AND (tcr_fk_id_empresa = @idEmpresaLogada OR tcr_fk_id_empresa <= 0) ORDER BY id_tarefa_cronograma";
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                using (NpgsqlDataReader leitor = command.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        universo.Add(new Coincidencia { Id = leitor.GetInt32(0), Texto = leitor.GetString(1) });
                    }
                }
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Registrar(erro, "classTblTarefaCronogramaCad.ListarParaAlertaSimilaridade");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return universo;
        }

        // A ordem dos valores segue a ordem das colunas do grid.
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(vGetSetGItem.id_tarefa_cronograma,
                              vGetSetGItem.tcr_ordem_exibicao,
                              vGetSetGItem.tcr_nome,
                              vGetSetGItem.tcr_etapa,
                              vGetSetGItem.tcr_comentario,
                              vGetSetGItem.lp_fk_id_area_acesso,
                              vGetSetGItem.lp_fk_id_posto_acesso,
                              vGetSetGItem.lp_fk_id_grupo_acesso);
        }
    }
}
