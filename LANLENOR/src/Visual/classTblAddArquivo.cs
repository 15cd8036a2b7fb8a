/*
 * Reads and writes the arquivo table and its companion tables in PostgreSQL for the company of the
 * logged-in user, which each query reads from gv.GlobalVariables. Each database method takes a
 * connection from mConexion, runs one or more commands, and closes the connection in a finally
 * block. The transactional insert and update methods also write functional-group links, a
 * versioned file list and a release notification together with the file row. The notification row
 * then moves through marcarNotificacaoPreparada, tomarNotificacaoParaProcessamento and
 * atualizarStatusNotificacaoLiberacao, in that order. Other methods run paged searches, check
 * storage quota and duplicates, send mail and fill grid rows. Instance fields keep search state
 * between calls: the last filter values, the approval/correction id chain and the paged command
 * that is currently running.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Net;
using System.Net.Mail;
using System.Timers;
using Timer = System.Timers.Timer;
using LANLENOR.Class;

namespace LANLENOR.Visual
{
    /// <summary>
    /// One instance carries its own connection helpers and search caches, so values such as the
    /// last filter, the page number copy and the id chain belong to the caller that holds the
    /// instance and are not shared between instances.
    /// </summary>
    class classTblAddArquivo
    {
        #region variaveis
        /// <summary>
        /// Main connection helper. Every method that reads or writes arquivo data gets its
        /// connection through getConexionPostgreSQL and releases it with closeConexionPostgreSQL in
        /// a finally block. The exceptions are GravarListaDeArquivosNaTransacao, which runs on the
        /// caller's connection and transaction, and ObterPosicaoRanking, which closes the
        /// connection object directly.
        /// </summary>
        ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result buffer for consultaAsync. It is cleared at the start of each call and the same
        /// instance is returned in the tuple, so a list obtained from one call is emptied and
        /// refilled by the next call on this object.
        /// </summary>
        List<GetSetGlobal> vGetSetG;
        /// <summary>
        /// Replaced with a new list on every call of consultaListaStatusStopDownloadArquivo, so a
        /// list returned earlier is not changed by later calls.
        /// </summary>
        List<GetSetGlobal> vGetSetConsultaStopUpload;
        /// <summary>
        /// Replaced with a new list on every call of consultaUsuario; earlier results handed to
        /// callers stay as they were.
        /// </summary>
        List<GetSetGlobal> vGetSetConsultaUsuario;
        /// <summary>
        /// Second connection helper for the control database. Only
        /// consultaConsumoGBFTPEmpresaServer uses it, to read the contracted storage in GB, and it
        /// is closed through closeConexionPostgreControle.
        /// </summary>
        ConexionNpgsqlPostgreControle mConexionSIAControle;
        /// <summary>
        /// Row count from the last COUNT query of consultaAsync. It is kept in the field, so it is
        /// also what the tuple reports and what the page arithmetic uses in the same call.
        /// </summary>
        int totalRegistros;
        // Filtro de cadeia de aprovação/correção do menu Correções x Aprovações.
        // Quando informado, substitui o filtro padrão de liberados por ter dt.id_arquivo na cadeia.
        int[] mIdsArquivoCadeia = null;
        /// <summary>
        /// Copy of gv.GlobalVariables.numeroPaginaAtualArquivo taken during consultaAsync. When the
        /// requested page turns out to have no rows, the global page number is set to this copy
        /// minus one, stepping the caller back to the previous page.
        /// </summary>
        int aux_numeroPaginaAtualArquivo;

        // Comando da consulta paginada em curso; usado para abortar query pesada no servidor
        volatile Npgsql.NpgsqlCommand _comandoPaginadoAtual = null;

        internal void DefinirCadeiaCorretiva(int[] ids)
        {
            mIdsArquivoCadeia = AprovacaoCorrecaoCalculos.NormalizarCadeia(ids);
        }

        internal void LimparCadeiaCorretiva()
        {
            mIdsArquivoCadeia = null;
        }

        // Parâmetros nomeados @cad0..@cadN compartilham a lista numérica — sem concatenação de texto.
        private void AdicionarParametrosCadeia(Npgsql.NpgsqlCommand mCommand)
        {
            // A null or empty chain binds nothing, so callers can run this on every command
            // without checking whether a chain is active.
            if (mIdsArquivoCadeia == null || mIdsArquivoCadeia.Length == 0) return;
            for (int i = 0; i < mIdsArquivoCadeia.Length; i++)
            {
                // Parameter i takes element i. For a chain of 12 and 15 this binds @cad0 = 12 and
                // @cad1 = 15, and the predicate built from the same array must reference exactly
                // those names.
                mCommand.Parameters.AddWithValue("@cad" + i, mIdsArquivoCadeia[i]);
            }
        }

        /// <summary>
        /// Last filter values seen by consultaAsync. A change in any of them marks a new search,
        /// which resets the result to the first page. They stay in the instance between calls and
        /// are only updated in the branch that handles that kind of search.
        /// </summary>
        string aux_filtro = "";
        string aux_BuscaCodProdFabricante = "";
        string aux_BuscaCodDesenho = "";
        string aux_BuscaCodProdFabricanteSec = "";
        string aux_BuscaCodProdCliente = "";
        string aux_BuscaCliente = "";
        string aux_BuscaDescricao = "";
        string aux_BuscaMaterial = "";
        string aux_BuscaTipoDesenho = "";
        string aux_BuscaRevisao = "";
        string aux_BuscaDescRevisao = "";
        string aux_BuscaFamiliaProd = "";
        string aux_BuscaAutor = "";
        #endregion variaveis
        #region construtor
        /// <summary>
        /// Only builds the connection helpers and the empty lists. The database is reached later,
        /// inside each method, through the helpers' get methods.
        /// </summary>
        public classTblAddArquivo()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            vGetSetG = new List<GetSetGlobal>();
            vGetSetConsultaStopUpload = new List<GetSetGlobal>();
            vGetSetConsultaUsuario = new List<GetSetGlobal>();
            mConexionSIAControle = new ConexionNpgsqlPostgreControle();
        }
        #endregion construtor
        #region metodos
        /// <summary>
        /// Inserts one arquivo row outside any transaction and returns true when the server reports
        /// at least one inserted row. Unlike agregarComGruposFuncionais it writes no groups, list
        /// or notification and does not return the new id.
        /// </summary>
        public bool agregar(GetSetGlobal elementList)
        {
            // New rows always start with arquivo_stop_download = 0, arquivo_excluir = 0 and
            // arquivo_contador_alteracao = 0. The other methods of this class treat 0 in
            // arquivo_excluir as "not deleted" when they read.
            int fActive = 0;//0 == FILE STATUS ACTIVE
            int fDelete = 0;//0 == FILE NOT DELETED IS ACTIVE
            int contadorAlteracaoArquivo = 0;//contator alteracao inicia em 0
            bool retorno = false;
            // The revision date goes through CAST(... AS DATE), so the parameter is sent as the
            // value held in elementList and the server converts it. Company, registering user and
            // upload crypto value are not taken from elementList but from gv.GlobalVariables.
            var SQL = $"INSERT INTO arquivo (" +
                $"arquivo_descricao_produto," +
                $"arquivo_codigo_arquivo," +
                $"arquivo_revisao," +
                $"arquivo_revisao_produto," +
                $"arquivo_data_revisao," +
                $"arquivo_revisao_descricao," +
                $"arquivo_comentario," +
                $"arquivo_peso_produto_kg," +
                $"arquivo_ativo," +
                $"arquivo_excluir," +
                $"arquivo_full_path_arquivo," +
                $"arquivo_nome_arquivo," +
                $"arquivo_tamanho_arquivo," +
                $"arquivo_fk_id_cliente," +
                $"arquivo_fk_id_tipo_arquivo," +
                $"arquivo_fk_id_codigo_produto," +
                $"arquivo_fk_id_tipo_maquina," +
                $"arquivo_fk_id_familia_produto," +
                $"arquivo_fk_id_material_produto_fabricante," +
                $"arquivo_fk_id_autor," +
                $"arquivo_fk_id_revisado_por," +
                $"arquivo_fk_id_aprovado_por," +
                $"arquivo_fk_id_company," +
                $"arquivo_fk_id_login_senha," +
                $"arquivo_upload_crypto," +
                $"arquivo_codigo_produto_fabricante," +
                $"arquivo_codigo_produto_cliente," +
                $"arquivo_fk_id_familia_maquina," +
                $"arquivo_stop_download," +
                $"arquivo_contador_alteracao" +
                $") values (" +
                $"@arquivo_descricao_produto," +
                $"@arquivo_codigo_arquivo," +
                $"@arquivo_revisao," +
                $"@arquivo_revisao_produto," +
                $"CAST(@arquivo_data_revisao AS DATE)," +
                $"@arquivo_revisao_descricao," +
                $"@arquivo_comentario," +
                $"@arquivo_peso_produto_kg," +
                $"@arquivo_ativo," +
                $"@arquivo_excluir," +
                $"@arquivo_full_path_arquivo," +
                $"@arquivo_nome_arquivo," +
                $"@arquivo_tamanho_arquivo," +
                $"@arquivo_fk_id_cliente," +
                $"@arquivo_fk_id_tipo_arquivo," +
                $"@arquivo_fk_id_codigo_produto," +
                $"@arquivo_fk_id_tipo_maquina," +
                $"@arquivo_fk_id_familia_produto," +
                $"@arquivo_fk_id_material_produto_fabricante," +
                $"@arquivo_fk_id_autor," +
                $"@arquivo_fk_id_revisado_por," +
                $"@arquivo_fk_id_aprovado_por," +
                $"@arquivo_fk_id_company," +
                $"@arquivo_fk_id_login_senha," +
                $"@arquivo_upload_crypto," +
                $"@arquivo_codigo_produto_fabricante," +
                $"@arquivo_codigo_produto_cliente," +
                $"@arquivo_fk_id_familia_maquina," +
                $"@arquivo_stop_download," +
                $"@arquivo_contador_alteracao" +
                $")";
            try
            {
                // Parameters are bound by name, so their order in the initializer does not need to
                // match the column order. Optional revision fields fall back to DBNull.Value so
                // that a null property is stored as SQL NULL instead of failing to bind.
                NpgsqlCommand sqlComand = new NpgsqlCommand(SQL, mConexion.getConexionPostgreSQL())
                {
                    Parameters = {
                        new NpgsqlParameter("@arquivo_fk_id_cliente", elementList.arquivo_fk_id_cliente),
                        new NpgsqlParameter("@arquivo_fk_id_codigo_produto", elementList.arquivo_fk_id_codigo_produto),
                        new NpgsqlParameter("@arquivo_codigo_produto_fabricante", elementList.arquivo_codigo_produto_fabricante),
                        new NpgsqlParameter("@arquivo_codigo_produto_cliente", elementList.arquivo_codigo_produto_cliente),
                        new NpgsqlParameter("@arquivo_fk_id_familia_produto", elementList.arquivo_fk_id_familia_produto),
                        new NpgsqlParameter("@arquivo_fk_id_material_produto_fabricante", elementList.arquivo_fk_id_material_produto_fabricante),
                        new NpgsqlParameter("@arquivo_fk_id_tipo_maquina", elementList.arquivo_fk_id_tipo_maquina),
                        new NpgsqlParameter("@arquivo_descricao_produto", elementList.arquivo_descricao_produto),
                        new NpgsqlParameter("@arquivo_codigo_arquivo", elementList.arquivo_codigo_arquivo),
                        new NpgsqlParameter("@arquivo_revisao", elementList.arquivo_revisao),
                        new NpgsqlParameter("@arquivo_revisao_produto", elementList.arquivo_revisao_produto ?? (object)DBNull.Value),
                        new NpgsqlParameter("@arquivo_data_revisao", (object)elementList.arquivo_data_revisao ?? DBNull.Value),
                        new NpgsqlParameter("@arquivo_revisao_descricao", elementList.arquivo_revisao_descricao),
                        new NpgsqlParameter("@arquivo_comentario", elementList.arquivo_comentario),
                        new NpgsqlParameter("@arquivo_peso_produto_kg", elementList.arquivo_peso_produto_kg),
                        new NpgsqlParameter("@arquivo_ativo", elementList.arquivo_ativo_bd),
                        new NpgsqlParameter("@arquivo_fk_id_tipo_arquivo", elementList.arquivo_fk_id_tipo_arquivo),
                        new NpgsqlParameter("@arquivo_fk_id_autor", elementList.arquivo_fk_id_autor),
                        new NpgsqlParameter("@arquivo_fk_id_revisado_por", elementList.arquivo_fk_id_revisado_por),
                        new NpgsqlParameter("@arquivo_fk_id_aprovado_por", elementList.arquivo_fk_id_aprovado_por),
                        new NpgsqlParameter("@arquivo_full_path_arquivo", elementList.arquivo_full_path_arquivo),
                        new NpgsqlParameter("@arquivo_nome_arquivo", elementList.arquivo_nome_arquivo),
                        new NpgsqlParameter("@arquivo_tamanho_arquivo", elementList.arquivo_tamanho_arquivo),
                        new NpgsqlParameter("@arquivo_excluir", fDelete),
                        new NpgsqlParameter("@arquivo_fk_id_familia_maquina", elementList.arquivo_fk_id_familia_maquina),
                        new NpgsqlParameter("@arquivo_stop_download", fActive),
                        new NpgsqlParameter("@arquivo_contador_alteracao", contadorAlteracaoArquivo),
                        new NpgsqlParameter("@arquivo_fk_id_login_senha", gv.GlobalVariables.idUsuarioLogado),
                        new NpgsqlParameter("@arquivo_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado),
                        new NpgsqlParameter("@arquivo_upload_crypto", gv.GlobalVariables.g_getCurrentServerTimeCryptography),
                    }
                };
                // ExecuteNonQuery returns the affected row count; a plain INSERT that succeeds
                // yields 1, so the result is true.
                retorno = sqlComand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                // A database error is passed to ErroHelper.Mostrar and the method returns false;
                // the finally block below still runs and releases the connection.
                ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs on success and on failure, so every call leaves the shared helper closed
                // for the next method.
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }


        /// <summary>
        /// Versão transacional de agregar() que, além do INSERT em arquivo,
        /// grava os grupos funcionais do arquivo em arquivo_grupo_funcional e,
        /// com grupos preenchidos, registra arquivo_notificacao (AguardandoArmazenamento).
        /// Retorna o ID do arquivo inserido; -1 em caso de erro (transação revertida).
        /// </summary>
        public int agregarComGruposFuncionais(GetSetGlobal elementList, List<int> idsGrupos)
        {
            // Passing 0 and null as list arguments makes GravarListaDeArquivosNaTransacao return
            // at its guard, so this overload writes only the row, the groups and, when groups
            // exist, the notification.
            return agregarComGruposFuncionais(elementList, idsGrupos, 0, null);
        }

        /// <summary>Inserção de arquivo com a lista de arquivos versionada gravada na mesma transação.</summary>
        public int agregarComGruposFuncionais(GetSetGlobal elementList, List<int> idsGrupos, int idListaArquivo, List<ItemArquivoParaGravar> itensDaLista)
        {
            // Starts at -1 so every failure path, including the rollback in the catch block, hands
            // -1 to the caller; only a committed transaction leaves the real id here.
            int novoIdArquivo = -1;
            int fActive = 0;
            int fDelete = 0;
            int contadorAlteracaoArquivo = 0;

            // Declared outside the try block so the catch block can roll back the transaction and
            // the finally block can close the connection even if an early step fails.
            NpgsqlConnection conexao = null;
            NpgsqlTransaction transacao = null;

            // Normaliza os grupos (evita chave primária duplicada na junção)
            List<int> gruposUnicos = (idsGrupos != null) ? System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(idsGrupos)) : new List<int>();

            // Same columns as agregar, plus RETURNING id_arquivo, which gives the generated key to
            // ExecuteScalar so that the group, list and notification rows written later in the
            // transaction can reference the new row.
            string SQLInsert = "INSERT INTO arquivo (" +
                "arquivo_descricao_produto," +
                "arquivo_codigo_arquivo," +
                "arquivo_revisao," +
                "arquivo_revisao_produto," +
                "arquivo_data_revisao," +
                "arquivo_revisao_descricao," +
                "arquivo_comentario," +
                "arquivo_peso_produto_kg," +
                "arquivo_ativo," +
                "arquivo_excluir," +
                "arquivo_full_path_arquivo," +
                "arquivo_nome_arquivo," +
                "arquivo_tamanho_arquivo," +
                "arquivo_fk_id_cliente," +
                "arquivo_fk_id_tipo_arquivo," +
                "arquivo_fk_id_codigo_produto," +
                "arquivo_fk_id_tipo_maquina," +
                "arquivo_fk_id_familia_produto," +
                "arquivo_fk_id_material_produto_fabricante," +
                "arquivo_fk_id_autor," +
                "arquivo_fk_id_revisado_por," +
                "arquivo_fk_id_aprovado_por," +
                "arquivo_fk_id_company," +
                "arquivo_fk_id_login_senha," +
                "arquivo_upload_crypto," +
                "arquivo_codigo_produto_fabricante," +
                "arquivo_codigo_produto_cliente," +
                "arquivo_fk_id_familia_maquina," +
                "arquivo_stop_download," +
                "arquivo_contador_alteracao" +
                ") values (" +
                "@arquivo_descricao_produto," +
                "@arquivo_codigo_arquivo," +
                "@arquivo_revisao," +
                "@arquivo_revisao_produto," +
                "CAST(@arquivo_data_revisao AS DATE)," +
                "@arquivo_revisao_descricao," +
                "@arquivo_comentario," +
                "@arquivo_peso_produto_kg," +
                "@arquivo_ativo," +
                "@arquivo_excluir," +
                "@arquivo_full_path_arquivo," +
                "@arquivo_nome_arquivo," +
                "@arquivo_tamanho_arquivo," +
                "@arquivo_fk_id_cliente," +
                "@arquivo_fk_id_tipo_arquivo," +
                "@arquivo_fk_id_codigo_produto," +
                "@arquivo_fk_id_tipo_maquina," +
                "@arquivo_fk_id_familia_produto," +
                "@arquivo_fk_id_material_produto_fabricante," +
                "@arquivo_fk_id_autor," +
                "@arquivo_fk_id_revisado_por," +
                "@arquivo_fk_id_aprovado_por," +
                "@arquivo_fk_id_company," +
                "@arquivo_fk_id_login_senha," +
                "@arquivo_upload_crypto," +
                "@arquivo_codigo_produto_fabricante," +
                "@arquivo_codigo_produto_cliente," +
                "@arquivo_fk_id_familia_maquina," +
                "@arquivo_stop_download," +
                "@arquivo_contador_alteracao" +
                ") RETURNING id_arquivo;";

            try
            {
                // All commands in this method share this one connection; the transaction opened
                // next only covers commands that have their Transaction property set to it.
                conexao = mConexion.getConexionPostgreSQL();
                // From here until Commit, nothing becomes visible to other sessions; a failure in
                // any later step rolls the file row back together with its links.
                transacao = conexao.BeginTransaction();

                using (NpgsqlCommand sqlComandInsert = new NpgsqlCommand(SQLInsert, conexao))
                {
                    // Each command must be bound to the open transaction explicitly; the same
                    // assignment appears on every command below.
                    sqlComandInsert.Transaction = transacao;
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_cliente", elementList.arquivo_fk_id_cliente));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_codigo_produto", elementList.arquivo_fk_id_codigo_produto));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_codigo_produto_fabricante", elementList.arquivo_codigo_produto_fabricante));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_codigo_produto_cliente", elementList.arquivo_codigo_produto_cliente));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_familia_produto", elementList.arquivo_fk_id_familia_produto));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_material_produto_fabricante", elementList.arquivo_fk_id_material_produto_fabricante));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_tipo_maquina", elementList.arquivo_fk_id_tipo_maquina));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_descricao_produto", elementList.arquivo_descricao_produto));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_codigo_arquivo", elementList.arquivo_codigo_arquivo));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_revisao", elementList.arquivo_revisao));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_revisao_produto", elementList.arquivo_revisao_produto ?? (object)DBNull.Value));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_data_revisao", (object)elementList.arquivo_data_revisao ?? DBNull.Value));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_revisao_descricao", elementList.arquivo_revisao_descricao));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_comentario", elementList.arquivo_comentario));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_peso_produto_kg", elementList.arquivo_peso_produto_kg));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_ativo", elementList.arquivo_ativo_bd));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_tipo_arquivo", elementList.arquivo_fk_id_tipo_arquivo));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_autor", elementList.arquivo_fk_id_autor));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_revisado_por", elementList.arquivo_fk_id_revisado_por));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_aprovado_por", elementList.arquivo_fk_id_aprovado_por));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_full_path_arquivo", elementList.arquivo_full_path_arquivo));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_nome_arquivo", elementList.arquivo_nome_arquivo));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_tamanho_arquivo", elementList.arquivo_tamanho_arquivo));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_excluir", fDelete));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_familia_maquina", elementList.arquivo_fk_id_familia_maquina));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_stop_download", fActive));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_contador_alteracao", contadorAlteracaoArquivo));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_login_senha", gv.GlobalVariables.idUsuarioLogado));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado));
                    sqlComandInsert.Parameters.Add(new NpgsqlParameter("@arquivo_upload_crypto", gv.GlobalVariables.g_getCurrentServerTimeCryptography));

                    // ExecuteScalar reads the RETURNING column of the single inserted row.
                    // Convert.ToInt32 turns the boxed value into the id used by all following
                    // steps.
                    novoIdArquivo = Convert.ToInt32(sqlComandInsert.ExecuteScalar());
                }

                // Grava a lista de arquivos versionada na mesma transação
                GravarListaDeArquivosNaTransacao(conexao, transacao, novoIdArquivo, idListaArquivo, itensDaLista);

                // Grava os grupos funcionais do arquivo na junção
                if (gruposUnicos.Count > 0)
                {
                    // Writes one junction row per distinct group, tagged with the user who saved
                    // it. The group list was passed through Distinct first, because repeating a
                    // pair of file and group would hit the junction's primary key and abort the
                    // transaction.
                    string SQLGrupo = "INSERT INTO arquivo_grupo_funcional " +
                        "(agf_fk_id_arquivo, agf_fk_id_grupo_funcional, agf_fk_id_usuario) " +
                        "VALUES (@idArquivo, @idGrupo, @idGravador);";

                    // For a selection of 3, 5 and 3, Distinct leaves 3 and 5, so two junction rows
                    // are written.
                    foreach (int idGrupo in gruposUnicos)
                    {
                        using (NpgsqlCommand sqlComandGrupo = new NpgsqlCommand(SQLGrupo, conexao))
                        {
                            sqlComandGrupo.Transaction = transacao;
                            sqlComandGrupo.Parameters.AddWithValue("@idArquivo", novoIdArquivo);
                            sqlComandGrupo.Parameters.AddWithValue("@idGrupo", idGrupo);
                            sqlComandGrupo.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                            sqlComandGrupo.ExecuteNonQuery();
                        }
                    }

                    // Sem grupos o arquivo segue liberado sem notificação.
                    using (NpgsqlCommand sqlComandNotificacao = new NpgsqlCommand(
                        "INSERT INTO arquivo_notificacao " +
                        "(an_fk_id_arquivo, an_tipo_evento, an_status, an_fk_id_usuario) " +
                        "VALUES (@idArquivo, 'LIBERACAO', 'AguardandoArmazenamento', @idGravador);", conexao))
                    {
                        // The notification row starts in AguardandoArmazenamento with event type
                        // LIBERACAO. After the physical file is stored, marcarNotificacaoPreparada
                        // moves it on; a file saved without groups never gets this row, so that
                        // later step finds nothing to update.
                        sqlComandNotificacao.Transaction = transacao;
                        sqlComandNotificacao.Parameters.AddWithValue("@idArquivo", novoIdArquivo);
                        sqlComandNotificacao.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                        sqlComandNotificacao.ExecuteNonQuery();
                    }
                }

                // Commit makes the file row, list pointer, list items, group links and
                // notification visible together.
                transacao.Commit();
            }
            catch (NpgsqlException ex)
            {
                // The id is reset before anything else, so a failure after the INSERT already
                // produced an id still reports -1.
                novoIdArquivo = -1;
                ErroHelper.Mostrar(ex, "Erro ao gravar el archivo y sus grupos funcionales");
                if (transacao != null)
                {
                    // A failed rollback is reported separately and not rethrown, so the method
                    // still reaches finally and returns -1.
                    try { transacao.Rollback(); } catch (NpgsqlException exRb) { ErroHelper.Mostrar(exRb, "Erro ao reverter transacao"); }
                }
            }
            finally
            {
                // Closing here also ends any transaction that was neither committed nor rolled
                // back.
                mConexion.closeConexionPostgreSQL();
            }

            // Only NpgsqlException is caught above; other exception types leave the method after
            // finally has run, without reaching this return.
            return novoIdArquivo;
        }


        /// <summary>
        /// Versão transacional de alterar() que sincroniza os grupos funcionais:
        /// insere os grupos novos e remove os que foram retirados da junção arquivo_grupo_funcional.
        /// </summary>
        public bool alterarComGruposFuncionais(GetSetGlobal elementList, int inputParametersCount, int valorContadorAlteracaoArquivo, List<int> idsGrupos)
        {
            // Passing 0 and null skips the list step in GravarListaDeArquivosNaTransacao; the row
            // update and group sync run as in the full overload.
            return alterarComGruposFuncionais(elementList, inputParametersCount, valorContadorAlteracaoArquivo, idsGrupos, 0, null);
        }

        /// <summary>Alteração de arquivo com a lista de arquivos versionada gravada na mesma transação.</summary>
        public bool alterarComGruposFuncionais(GetSetGlobal elementList, int inputParametersCount, int valorContadorAlteracaoArquivo, List<int> idsGrupos, int idListaArquivo, List<ItemArquivoParaGravar> itensDaLista)
        {
            // Returns true only if the UPDATE matched a row of the logged-in company and the
            // transaction committed; any NpgsqlException rolls everything back and returns false.
            bool retorno = false;
            NpgsqlConnection conexao = null;
            NpgsqlTransaction transacao = null;

            // The caller passes the counter it read earlier, and the stored value becomes that
            // plus one: a row saved with 4 is written back as 5. This only takes effect in the
            // branch that also replaces the file columns.
            int contadorAlteracaoArquivo = valorContadorAlteracaoArquivo + 1;
            List<int> gruposUnicos = (idsGrupos != null) ? System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(idsGrupos)) : new List<int>();

            string SQL = "";
            // inputParametersCount > 0 selects the statement that also replaces the stored file's
            // path, name, size, upload crypto value and change counter. Otherwise only the
            // descriptive metadata changes and those columns keep their values.
            if (inputParametersCount > 0)
            {
                SQL = $" UPDATE arquivo SET " +
                    $"arquivo_fk_id_cliente = @arquivo_fk_id_cliente," +
                    $"arquivo_fk_id_tipo_arquivo = @arquivo_fk_id_tipo_arquivo," +
                    $"arquivo_fk_id_codigo_produto = @arquivo_fk_id_codigo_produto," +
                    $"arquivo_fk_id_tipo_maquina = @arquivo_fk_id_tipo_maquina," +
                    $"arquivo_fk_id_familia_produto = @arquivo_fk_id_familia_produto," +
                    $"arquivo_fk_id_material_produto_fabricante = @arquivo_fk_id_material_produto_fabricante," +
                    $"arquivo_fk_id_autor = @arquivo_fk_id_autor," +
                    $"arquivo_fk_id_revisado_por = @arquivo_fk_id_revisado_por," +
                    $"arquivo_fk_id_aprovado_por = @arquivo_fk_id_aprovado_por," +
                    $"arquivo_fk_id_familia_maquina = @arquivo_fk_id_familia_maquina," +
                    $"arquivo_descricao_produto = @arquivo_descricao_produto," +
                    $"arquivo_codigo_arquivo = @arquivo_codigo_arquivo," +
                    $"arquivo_revisao = @arquivo_revisao," +
                    $"arquivo_revisao_produto = @arquivo_revisao_produto," +
                    $"arquivo_data_revisao = CAST(@arquivo_data_revisao AS DATE)," +
                    $"arquivo_revisao_descricao = @arquivo_revisao_descricao," +
                    $"arquivo_comentario = @arquivo_comentario," +
                    $"arquivo_peso_produto_kg = @arquivo_peso_produto_kg," +
                    $"arquivo_ativo = @arquivo_ativo," +
                    $"arquivo_full_path_arquivo = @arquivo_full_path_arquivo," +
                    $"arquivo_nome_arquivo = @arquivo_nome_arquivo," +
                    $"arquivo_tamanho_arquivo = @arquivo_tamanho_arquivo," +
                    $"arquivo_upload_crypto = @arquivo_upload_crypto," +
                    $"arquivo_contador_alteracao = @arquivo_contador_alteracao " +
                    $"WHERE id_arquivo = @id_arquivo " +
                    $"AND arquivo_fk_id_company = @idEmpresaLogada";
            }
            else
            {
                // Metadata-only update. It leaves path, name, size, upload crypto and counter
                // untouched, which is why the parameters for those columns are added only in the
                // other branch below.
                SQL = $" UPDATE arquivo SET " +
                    $"arquivo_fk_id_cliente = @arquivo_fk_id_cliente," +
                    $"arquivo_fk_id_tipo_arquivo = @arquivo_fk_id_tipo_arquivo," +
                    $"arquivo_fk_id_codigo_produto = @arquivo_fk_id_codigo_produto," +
                    $"arquivo_fk_id_tipo_maquina = @arquivo_fk_id_tipo_maquina," +
                    $"arquivo_fk_id_familia_produto = @arquivo_fk_id_familia_produto," +
                    $"arquivo_fk_id_material_produto_fabricante = @arquivo_fk_id_material_produto_fabricante," +
                    $"arquivo_fk_id_autor = @arquivo_fk_id_autor," +
                    $"arquivo_fk_id_revisado_por = @arquivo_fk_id_revisado_por," +
                    $"arquivo_fk_id_aprovado_por = @arquivo_fk_id_aprovado_por," +
                    $"arquivo_fk_id_familia_maquina = @arquivo_fk_id_familia_maquina," +
                    $"arquivo_descricao_produto = @arquivo_descricao_produto," +
                    $"arquivo_codigo_arquivo = @arquivo_codigo_arquivo," +
                    $"arquivo_revisao = @arquivo_revisao," +
                    $"arquivo_revisao_produto = @arquivo_revisao_produto," +
                    $"arquivo_data_revisao = CAST(@arquivo_data_revisao AS DATE)," +
                    $"arquivo_revisao_descricao = @arquivo_revisao_descricao," +
                    $"arquivo_comentario = @arquivo_comentario," +
                    $"arquivo_peso_produto_kg = @arquivo_peso_produto_kg," +
                    $"arquivo_ativo = @arquivo_ativo " +
                    $"WHERE id_arquivo = @id_arquivo " +
                    $"AND arquivo_fk_id_company = @idEmpresaLogada";
            }

            try
            {
                // One connection carries the UPDATE, the group sync and the list write, so all of
                // them can share the transaction opened next.
                conexao = mConexion.getConexionPostgreSQL();
                transacao = conexao.BeginTransaction();

                using (NpgsqlCommand sqlComand = new NpgsqlCommand(SQL, conexao))
                {
                    sqlComand.Transaction = transacao;
                    // Both statements are limited to the logged-in company through
                    // @idEmpresaLogada, so an id belonging to another company matches no row and
                    // the method returns false.
                    sqlComand.Parameters.Add(new NpgsqlParameter("@id_arquivo", elementList.id_arquivo));
                    sqlComand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_cliente", elementList.arquivo_fk_id_cliente));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_tipo_arquivo", elementList.arquivo_fk_id_tipo_arquivo));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_codigo_produto", elementList.arquivo_fk_id_codigo_produto));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_tipo_maquina", elementList.arquivo_fk_id_tipo_maquina));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_familia_produto", elementList.arquivo_fk_id_familia_produto));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_material_produto_fabricante", elementList.arquivo_fk_id_material_produto_fabricante));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_autor", elementList.arquivo_fk_id_autor));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_revisado_por", elementList.arquivo_fk_id_revisado_por));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_aprovado_por", elementList.arquivo_fk_id_aprovado_por));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_familia_maquina", elementList.arquivo_fk_id_familia_maquina));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_descricao_produto", elementList.arquivo_descricao_produto));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_codigo_arquivo", elementList.arquivo_codigo_arquivo));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_revisao", elementList.arquivo_revisao));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_revisao_produto", elementList.arquivo_revisao_produto ?? (object)DBNull.Value));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_data_revisao", (object)elementList.arquivo_data_revisao ?? DBNull.Value));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_revisao_descricao", elementList.arquivo_revisao_descricao));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_comentario", elementList.arquivo_comentario));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_peso_produto_kg", elementList.arquivo_peso_produto_kg));
                    sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_ativo", elementList.arquivo_ativo_bd));
                    // These five parameters match the placeholders present only in the longer
                    // statement, so both checks must use the same inputParametersCount condition.
                    if (inputParametersCount > 0)
                    {
                        sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_full_path_arquivo", elementList.arquivo_full_path_arquivo));
                        sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_nome_arquivo", elementList.arquivo_nome_arquivo));
                        sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_tamanho_arquivo", elementList.arquivo_tamanho_arquivo));
                        sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_contador_alteracao", contadorAlteracaoArquivo));
                        sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_upload_crypto", gv.GlobalVariables.g_getCurrentServerTimeCryptography));
                    }

                    // If no row matched, the group sync below is skipped, but the list step after
                    // it still runs before the commit.
                    retorno = sqlComand.ExecuteNonQuery() > 0;
                }

                // Sincroniza os grupos: lê os existentes, insere os novos e remove os retirados
                if (retorno)
                {
                    // The current links are read first so that only differences are written; rows
                    // that stay selected are neither deleted nor re-inserted and keep their
                    // original data.
                    List<int> gruposExistentes = new List<int>();
                    using (NpgsqlCommand sqlComandExistentes = new NpgsqlCommand(
                        "SELECT agf_fk_id_grupo_funcional " +
                        "FROM arquivo_grupo_funcional " +
                        "WHERE agf_fk_id_arquivo = @idArquivo " +
                        "AND agf_fk_id_company = @idEmpresaLogada", conexao))
                    {
                        sqlComandExistentes.Transaction = transacao;
                        sqlComandExistentes.Parameters.AddWithValue("@idArquivo", elementList.id_arquivo);
                        sqlComandExistentes.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                        // The reader is disposed before the next command runs on the same
                        // connection, because Npgsql allows only one open reader or command per
                        // connection at a time.
                        using (NpgsqlDataReader SQLDRGruposExistentes = sqlComandExistentes.ExecuteReader())
                        {
                            while (SQLDRGruposExistentes.Read())
                            {
                                gruposExistentes.Add(SQLDRGruposExistentes.GetInt32(0));
                            }
                        }
                    }

                    // Insere apenas os grupos que ainda não existem na junção
                    string SQLInserir = "INSERT INTO arquivo_grupo_funcional " +
                        "(agf_fk_id_arquivo, agf_fk_id_grupo_funcional, agf_fk_id_usuario) " +
                        "VALUES (@idArquivo, @idGrupo, @idGravador);";
                    // Adds the selected groups not yet linked. With linked groups 1, 2 and 3 and a
                    // selection of 2 and 4, only group 4 is inserted.
                    foreach (int idGrupo in gruposUnicos)
                    {
                        if (!gruposExistentes.Contains(idGrupo))
                        {
                            using (NpgsqlCommand sqlComandInserir = new NpgsqlCommand(SQLInserir, conexao))
                            {
                                sqlComandInserir.Transaction = transacao;
                                sqlComandInserir.Parameters.AddWithValue("@idArquivo", elementList.id_arquivo);
                                sqlComandInserir.Parameters.AddWithValue("@idGrupo", idGrupo);
                                sqlComandInserir.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                                sqlComandInserir.ExecuteNonQuery();
                            }
                        }
                    }

                    // Remove apenas os grupos que saíram da seleção
                    string SQLRemover = "DELETE FROM arquivo_grupo_funcional " +
                        "WHERE agf_fk_id_arquivo = @idArquivo " +
                        "AND agf_fk_id_grupo_funcional = @idGrupo " +
                        "AND agf_fk_id_company = @idEmpresaLogada;";
                    // Removes links that are no longer selected. In the same example, groups 1 and
                    // 3 are deleted and group 2 stays as it is.
                    foreach (int idGrupoExistente in gruposExistentes)
                    {
                        if (!gruposUnicos.Contains(idGrupoExistente))
                        {
                            using (NpgsqlCommand sqlComandRemover = new NpgsqlCommand(SQLRemover, conexao))
                            {
                                sqlComandRemover.Transaction = transacao;
                                sqlComandRemover.Parameters.AddWithValue("@idArquivo", elementList.id_arquivo);
                                sqlComandRemover.Parameters.AddWithValue("@idGrupo", idGrupoExistente);
                                sqlComandRemover.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                                sqlComandRemover.ExecuteNonQuery();
                            }
                        }
                    }
                }

                // Grava a lista de arquivos versionada na mesma transação
                GravarListaDeArquivosNaTransacao(conexao, transacao, elementList.id_arquivo, idListaArquivo, itensDaLista);

                // The row update, the group differences and the list write become visible together
                // only here.
                transacao.Commit();
            }
            catch (NpgsqlException ex)
            {
                // Forces false even if the UPDATE had already succeeded, since its effect is
                // undone by the rollback below.
                retorno = false;
                ErroHelper.Mostrar(ex, "Erro ao alterar el archivo y sus grupos funcionales");
                if (transacao != null)
                {
                    try { transacao.Rollback(); } catch (NpgsqlException exRb) { ErroHelper.Mostrar(exRb, "Erro ao reverter transacao"); }
                }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }

        // Grava a lista de arquivos versionada dentro da transação de metadados+itens.
        // idArquivo ou idListaArquivo <= 0: nada a gravar (caminho sem lista).
        void GravarListaDeArquivosNaTransacao(NpgsqlConnection conexao, NpgsqlTransaction transacao,
            int idArquivo, int idListaArquivo, List<ItemArquivoParaGravar> itensDaLista)
        {
            // Both ids must be positive. The overloads that pass 0 for the list, and the insert
            // path when it got no id, return here without any write.
            if (idArquivo <= 0 || idListaArquivo <= 0) return;

            // Atualiza ponteiro HEAD da lista válida.
            using (NpgsqlCommand sqlComandPonteiro = new NpgsqlCommand(
                "UPDATE arquivo " +
                "SET arquivo_fk_id_lista_arquivo = @idLista " +
                "WHERE id_arquivo = @idArquivo " +
                "  AND arquivo_fk_id_company = @idEmpresaLogada;", conexao))
            {
                // Points the arquivo row at the list version being saved. This runs even when no
                // items follow, so the pointer can change without item rows being written.
                sqlComandPonteiro.Transaction = transacao;
                sqlComandPonteiro.Parameters.AddWithValue("@idLista", idListaArquivo);
                sqlComandPonteiro.Parameters.AddWithValue("@idArquivo", idArquivo);
                sqlComandPonteiro.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                sqlComandPonteiro.ExecuteNonQuery();
            }

            // With a null or empty item list only the pointer changes; existing arquivo_lista_item
            // rows are neither removed nor updated.
            if (itensDaLista == null || itensDaLista.Count == 0) return;

            // Regravação: ON CONFLICT atualiza os metadados do item.
            string SQLItem = "INSERT INTO arquivo_lista_item " +
                "(ali_fk_id_arquivo, ali_fk_id_lista_arquivo_item, ali_nome_arquivo, " +
                "ali_full_path_arquivo, ali_tamanho_arquivo, ali_upload_crypto, " +
                "ali_hash_sha256, ali_fk_id_usuario) " +
                "VALUES (@idArquivo, @idItem, @nome, @fullPath, @tamanho, @crypto, @hash, @idGravador) " +
                "ON CONFLICT ON CONSTRAINT uq_arquivo_lista_item " +
                "DO UPDATE SET " +
                "    ali_nome_arquivo      = EXCLUDED.ali_nome_arquivo, " +
                "    ali_full_path_arquivo = EXCLUDED.ali_full_path_arquivo, " +
                "    ali_tamanho_arquivo   = EXCLUDED.ali_tamanho_arquivo, " +
                "    ali_upload_crypto     = EXCLUDED.ali_upload_crypto, " +
                "    ali_hash_sha256       = EXCLUDED.ali_hash_sha256, " +
                "    ali_fk_id_usuario     = EXCLUDED.ali_fk_id_usuario " +
                "WHERE arquivo_lista_item.ali_fk_id_company = @idEmpresaLogada;";

            // Each item is an upsert. A new item inserts a row; an item that violates
            // uq_arquivo_lista_item updates the existing row instead, but the WHERE on the
            // conflict branch only allows that when the existing row belongs to the logged-in
            // company.
            foreach (ItemArquivoParaGravar item in itensDaLista)
            {
                using (NpgsqlCommand sqlComandItem = new NpgsqlCommand(SQLItem, conexao))
                {
                    sqlComandItem.Transaction = transacao;
                    sqlComandItem.Parameters.AddWithValue("@idArquivo", idArquivo);
                    sqlComandItem.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    sqlComandItem.Parameters.AddWithValue("@idItem", item.IdListaArquivoItem);
                    // Null name, path and crypto values are stored as empty strings rather than
                    // NULL.
                    sqlComandItem.Parameters.AddWithValue("@nome", item.NomeArquivo ?? "");
                    sqlComandItem.Parameters.AddWithValue("@fullPath", item.CaminhoLocal ?? "");
                    sqlComandItem.Parameters.AddWithValue("@tamanho", item.TamanhoMb);
                    sqlComandItem.Parameters.AddWithValue("@crypto", item.UploadCrypto ?? "");
                    // An empty or missing hash is stored as NULL, so a blank string never ends up
                    // in ali_hash_sha256.
                    sqlComandItem.Parameters.AddWithValue("@hash", string.IsNullOrEmpty(item.HashSha256) ? (object)DBNull.Value : item.HashSha256);
                    sqlComandItem.Parameters.AddWithValue("@idGravador", gv.GlobalVariables.idUsuarioLogado);
                    sqlComandItem.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the item id, name and upload crypto value of every list item saved for the file
        /// within the logged-in company. On a database error the list holds whatever was read
        /// before the failure.
        /// </summary>
        public List<ItemArquivoParaGravar> consultaItensGravadosDoArquivo(int idArquivo)
        {
            List<ItemArquivoParaGravar> listItens = new List<ItemArquivoParaGravar>();
            string SQL = "SELECT ali_fk_id_lista_arquivo_item, ali_nome_arquivo, ali_upload_crypto " +
                "FROM arquivo_lista_item " +
                "WHERE ali_fk_id_arquivo = @idArquivo " +
                "  AND ali_fk_id_company = @idEmpresaLogada";
            NpgsqlDataReader SQLDR = null;
            try
            {
                // The connection is set through the object initializer; the parameters that follow
                // restrict the rows to one file and the current company.
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                SQLDR = comando.ExecuteReader();
                while (SQLDR.Read())
                {
                    ItemArquivoParaGravar item = new ItemArquivoParaGravar();
                    // Ordinals are looked up by column name on each row, so a change in the SELECT
                    // column order does not affect the mapping.
                    item.IdListaArquivoItem = SQLDR.GetInt32(SQLDR.GetOrdinal("ali_fk_id_lista_arquivo_item"));
                    item.NomeArquivo = SQLDR.GetString(SQLDR.GetOrdinal("ali_nome_arquivo"));
                    item.UploadCrypto = SQLDR.GetString(SQLDR.GetOrdinal("ali_upload_crypto"));
                    listItens.Add(item);
                }
                // The reader is closed before finally closes the connection.
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                // A database error is shown through ErroHelper.Mostrar and the method still
                // returns the list, which may be empty or partial.
                ErroHelper.Mostrar(ex, "Erro ao consultar los archivos por item de la lista");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return listItens;
        }

        /// <summary>Itens gravados com caminho local e tamanho (replay do mapa ao abrir arquivo antigo).</summary>
        public List<ItemArquivoParaGravar> consultaItensGravadosCompletosDoArquivo(int idArquivo)
        {
            // The list is created before the guard, so an id of 0 or less returns an empty list
            // without touching the database.
            List<ItemArquivoParaGravar> listItens = new List<ItemArquivoParaGravar>();
            if (idArquivo <= 0) return listItens;

            string SQL = "SELECT ali_fk_id_lista_arquivo_item, ali_nome_arquivo," +
                "       ali_full_path_arquivo, ali_tamanho_arquivo," +
                "       ali_upload_crypto, ali_hash_sha256 " +
                "FROM arquivo_lista_item " +
                "WHERE ali_fk_id_arquivo = @idArquivo " +
                "  AND ali_fk_id_company = @idEmpresaLogada";
            NpgsqlDataReader SQLDR = null;
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                SQLDR = comando.ExecuteReader();
                while (SQLDR.Read())
                {
                    ItemArquivoParaGravar item = new ItemArquivoParaGravar();
                    item.IdListaArquivoItem = SQLDR.GetInt32(SQLDR.GetOrdinal("ali_fk_id_lista_arquivo_item"));
                    item.NomeArquivo = SQLDR.GetString(SQLDR.GetOrdinal("ali_nome_arquivo"));
                    // Nullable columns are read with IsDBNull checks: path and hash become empty
                    // strings and size becomes 0, so a replayed item never carries null for these
                    // fields.
                    item.CaminhoLocal = SQLDR.IsDBNull(SQLDR.GetOrdinal("ali_full_path_arquivo"))
                        ? string.Empty
                        : SQLDR.GetString(SQLDR.GetOrdinal("ali_full_path_arquivo"));
                    item.TamanhoMb = SQLDR.IsDBNull(SQLDR.GetOrdinal("ali_tamanho_arquivo"))
                        ? 0
                        : Convert.ToDouble(SQLDR.GetValue(SQLDR.GetOrdinal("ali_tamanho_arquivo")));
                    item.UploadCrypto = SQLDR.GetString(SQLDR.GetOrdinal("ali_upload_crypto"));
                    item.HashSha256 = SQLDR.IsDBNull(SQLDR.GetOrdinal("ali_hash_sha256"))
                        ? string.Empty
                        : SQLDR.GetString(SQLDR.GetOrdinal("ali_hash_sha256"));
                    listItens.Add(item);
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar los archivos por item de la lista");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return listItens;
        }

        /// <summary>
        /// Returns the list version the file currently points to, or 0 when there is none; every
        /// failure path also ends in 0.
        /// </summary>
        public int consultaListaDoArquivo(int idArquivo)
        {
            int idLista = 0;
            // Ids of 0 or less return 0 before any query runs.
            if (idArquivo <= 0) return 0;
            // COALESCE turns an unset pointer into 0 on the server, so a file without a list and a
            // missing file both end up as 0.
            string SQL = "SELECT COALESCE(arquivo_fk_id_lista_arquivo, 0) " +
                "FROM arquivo " +
                "WHERE id_arquivo = @idArquivo " +
                "  AND arquivo_fk_id_company = @idEmpresaLogada";
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // ExecuteScalar yields null when no row matches, for example when the id belongs
                // to another company; that case keeps the initial 0.
                object resultado = comando.ExecuteScalar();
                if (resultado != null && resultado != DBNull.Value)
                {
                    idLista = Convert.ToInt32(resultado);
                }
            }
            catch (NpgsqlException ex)
            {
                // Failures here go to ErroHelper.Registrar, not to ErroHelper.Mostrar as in the
                // insert methods, and the result is forced to 0.
                ErroHelper.Registrar(ex, "Erro ao consultar a lista do arquivo");
                idLista = 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return idLista;
        }

        /// <summary>
        /// Retorna os grupos funcionais vinculados a um arquivo via junção arquivo_grupo_funcional.
        /// </summary>
        public List<GetSetGlobal> consultaGruposDoArquivo(int idArquivo)
        {
            // Joins the junction to grupo_funcional so the caller gets names and objectives
            // instead of bare ids, sorted by group name in ascending order.
            List<GetSetGlobal> listGrupos = new List<GetSetGlobal>();
            string SQL = "SELECT " +
                "grupo_funcional.id_grupo_funcional, " +
                "grupo_funcional.gf_nome_grupo_funcional, " +
                "grupo_funcional.gf_objetivo " +
                "FROM arquivo_grupo_funcional " +
                "  INNER JOIN grupo_funcional ON grupo_funcional.id_grupo_funcional = arquivo_grupo_funcional.agf_fk_id_grupo_funcional " +
                "WHERE arquivo_grupo_funcional.agf_fk_id_arquivo = @idArquivo " +
                "  AND arquivo_grupo_funcional.agf_fk_id_company = @idEmpresaLogada" +
                " ORDER BY grupo_funcional.gf_nome_grupo_funcional ASC";
            NpgsqlDataReader SQLDR = null;
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                SQLDR = comando.ExecuteReader();
                while (SQLDR.Read())
                {
                    GetSetGlobal grupo = new GetSetGlobal();
                    grupo.id_grupo_funcional = SQLDR.GetInt32(SQLDR.GetOrdinal("id_grupo_funcional"));
                    grupo.gf_nome_grupo_funcional = SQLDR.GetString(SQLDR.GetOrdinal("gf_nome_grupo_funcional"));
                    // A null objective becomes an empty string, so the caller can use gf_objetivo
                    // without a null check.
                    grupo.gf_objetivo = SQLDR.IsDBNull(SQLDR.GetOrdinal("gf_objetivo")) ? "" : SQLDR.GetString(SQLDR.GetOrdinal("gf_objetivo"));
                    listGrupos.Add(grupo);
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar los grupos del archivo");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return listGrupos;
        }

        /// <summary>
        /// Consulta os e-mails dos destinatários da liberação de um arquivo pelos grupos
        /// funcionais vinculados, limitados à empresa logada e a usuários ativos, não
        /// excluídos e com e-mail preenchido.
        /// </summary>
        public List<string> consultaDestinatariosLiberacao(int idArquivo)
        {
            // The two numbers are the flags compared with lp_ativar and lp_excluir: only users
            // with lp_ativar = 1 and lp_excluir = 0 are returned.
            List<string> listEmails = new List<string>();
            int usuarioAtivoExcluido = 0;
            int usuarioAtivo = 1;
            // Walks from the file's groups to group members, their logins, their person records
            // and their company link. DISTINCT keeps one entry per address, so a user who is a
            // member of two of the file's groups is mailed once. Blank or whitespace-only
            // addresses are filtered out on the server.
            string SQL = "SELECT DISTINCT pessoa.pessoa_email " +
                "FROM arquivo_grupo_funcional " +
                "  INNER JOIN grupo_funcional_usuario " +
                "    ON grupo_funcional_usuario.gfu_fk_id_grupo_funcional = arquivo_grupo_funcional.agf_fk_id_grupo_funcional " +
                "  INNER JOIN login_password " +
                "    ON login_password.id_login_password = grupo_funcional_usuario.gfu_fk_id_login_password " +
                "  INNER JOIN pessoa " +
                "    ON pessoa.fk_pessoa_id_login_password = login_password.id_login_password " +
                "  INNER JOIN login_empresa " +
                "    ON login_password.lp_fk_id_company = login_empresa.logemp_fk_id_empresa " +
                "    AND login_password.id_login_password = login_empresa.logemp_fk_id_login_password " +
                "WHERE arquivo_grupo_funcional.agf_fk_id_arquivo = @idArquivo " +
                "  AND login_password.lp_fk_id_company = @idEmpresa " +
                "  AND login_password.lp_ativar = @ativar " +
                "  AND login_password.lp_excluir = @excluir " +
                "  AND COALESCE(TRIM(pessoa.pessoa_email), '') <> ''";
            NpgsqlDataReader SQLDR = null;
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                comando.Parameters.AddWithValue("@ativar", usuarioAtivo);
                comando.Parameters.AddWithValue("@excluir", usuarioAtivoExcluido);
                SQLDR = comando.ExecuteReader();
                while (SQLDR.Read())
                {
                    // The SQL already excludes NULL addresses; the IsDBNull check only guards the
                    // GetString call on the reader.
                    if (!SQLDR.IsDBNull(0))
                    {
                        listEmails.Add(SQLDR.GetString(0));
                    }
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                // Unlike most readers in this class, an error is rethrown after being recorded and
                // the partial list cleared, so the caller can tell a failed lookup apart from a
                // file with no recipients.
                ErroHelper.Registrar(ex, "Erro ao consultar destinatarios de la liberacion");
                listEmails.Clear();
                throw;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return listEmails;
        }

        /// <summary>
        /// Exclui o registro recém-inserido cujo arquivo físico falhou no upload
        /// (compensação do registro órfão).
        /// </summary>
        public bool excluirArquivoCompensatorioPosFalhaUpload(int idArquivo)
        {
            // Physically deletes the row, limited to the logged-in company, and returns true only
            // if a row was removed. It is the undo step for a row whose file did not reach
            // storage.
            string SQL = "DELETE FROM arquivo WHERE id_arquivo = @id_arquivo AND arquivo_fk_id_company = @idEmpresa";
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@id_arquivo", idArquivo),
                        new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado)
                    }
                };
                return comando.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                // An error is recorded and reported as false; the caller then cannot tell an error
                // apart from "no row matched".
                ErroHelper.Registrar(ex, "Erro na exclusao compensatoria do arquivo pos-falha de upload");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Marca a notificação de liberação AguardandoArmazenamento -> Preparada depois
        /// que o arquivo foi armazenado. Só transiciona se o status atual for
        /// 'AguardandoArmazenamento', evitando regressão de uma linha já em processamento.
        /// </summary>
        public bool marcarNotificacaoPreparada(int idArquivo)
        {
            // The status test in the WHERE clause makes the update conditional: a row that is
            // already Preparada or further along is not touched, and CURRENT_TIMESTAMP records
            // when the move happened.
            string SQL = "UPDATE arquivo_notificacao " +
                "SET an_status = 'Preparada', an_status_timestamp = CURRENT_TIMESTAMP " +
                "WHERE an_fk_id_arquivo = @idArquivo " +
                "  AND an_fk_id_company = @idEmpresaLogada " +
                "  AND an_tipo_evento = 'LIBERACAO' " +
                "  AND an_status = 'AguardandoArmazenamento'";
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // True only when exactly one notification row moved; 0 means the file has no
                // waiting LIBERACAO notification, which is also the case for a file saved without
                // groups.
                return comando.ExecuteNonQuery() == 1;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Registrar(ex, "Erro ao marcar notificacao como Preparada");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Tomada atômica de uma notificação para processamento: transiciona
        /// Preparada -> EmProcessamento. Retorna true se esta chamada moveu a linha;
        /// false se ela já não estava 'Preparada' (outra estação a tomou).
        /// </summary>
        public bool tomarNotificacaoParaProcessamento(int idArquivo)
        {
            // Claim step between Preparada and sending. Because the status test is part of the
            // UPDATE, two stations racing for the same file cannot both see a row come back: the
            // first moves it to EmProcessamento and the second updates nothing.
            string SQL = "UPDATE arquivo_notificacao " +
                "SET an_status = 'EmProcessamento', an_status_timestamp = CURRENT_TIMESTAMP " +
                "WHERE an_fk_id_arquivo = @idArquivo " +
                "  AND an_fk_id_company = @idEmpresaLogada " +
                "  AND an_tipo_evento = 'LIBERACAO' " +
                "  AND an_status = 'Preparada' " +
                "RETURNING id_arquivo_notificacao";
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // With RETURNING, ExecuteScalar yields the notification id when a row moved and
                // null when none did; that null is what reports a lost race.
                object resultado = comando.ExecuteScalar();
                return resultado != null && resultado != DBNull.Value;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Registrar(ex, "Erro na tomada atomica da notificacao");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Atualiza o status da notificação de liberação após o envio (ou a falha do envio).
        /// qtdDestinatarios: >=0 para fixar; -1 para conservar o valor já existente na linha.
        /// </summary>
        public bool atualizarStatusNotificacaoLiberacao(int idArquivo, string status, int qtdDestinatarios)
        {
            // Sets any status given by the caller and refreshes the timestamp. The recipient count
            // goes through COALESCE, so binding NULL keeps the value already stored.
            string SQL = "UPDATE arquivo_notificacao " +
                "SET an_status = @status, " +
                "    an_status_timestamp = CURRENT_TIMESTAMP, " +
                "    an_qtd_destinatarios = COALESCE(@qtd, an_qtd_destinatarios) " +
                "WHERE an_fk_id_arquivo = @idArquivo " +
                "  AND an_fk_id_company = @idEmpresaLogada " +
                "  AND an_tipo_evento = 'LIBERACAO'";
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@idArquivo", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                comando.Parameters.AddWithValue("@status", status);
                NpgsqlParameter pQtd = new NpgsqlParameter("@qtd", NpgsqlDbType.Integer);
                // For a count of 7 the column becomes 7; for -1 the parameter is NULL and the
                // stored count stays as it was. The parameter type is set to Integer explicitly,
                // so a NULL value still has a known type.
                pQtd.Value = qtdDestinatarios >= 0 ? (object)qtdDestinatarios : DBNull.Value;
                comando.Parameters.Add(pQtd);
                // Returns true only when exactly one LIBERACAO row of this file and company was
                // updated.
                return comando.ExecuteNonQuery() == 1;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Registrar(ex, "Erro ao atualizar status de la notificacion (" + status + ")");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Sets arquivo_stop_download to 1 for one file of the logged-in company; nothing in this
        /// class sets it back to 0 apart from new rows, which start at 0.
        /// </summary>
        public bool updateStopDownload(GetSetGlobal elementList)
        {
            bool retorno = false;
            int fActive = 1;//1 == STOP UPLOAD IS ACTIVE
            var SQL = " UPDATE arquivo SET " +
                    $"arquivo_stop_download = @arquivo_stop_download" +
                    $" WHERE id_arquivo = @id_arquivo AND  arquivo_fk_id_company = @idEmpresa";
            try
            {
                NpgsqlCommand sqlComand = new NpgsqlCommand(SQL, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                    {
                        new NpgsqlParameter("@id_arquivo", elementList.id_arquivo),
                        new NpgsqlParameter("@arquivo_stop_download", fActive),
                        new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado)
                    }
                };
                // A database error is shown and leaves retorno false; no match also gives false.
                retorno = sqlComand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        public bool alteraStatusArquivo(int idArquivo, bool valorStatus)
        {
            // Rewrites only arquivo_ativo. The bool is stored as 1 or 0, the same values the
            // readers below turn back into Active and Inactive.
            string SQL = "UPDATE arquivo SET arquivo_ativo = @valorStatus WHERE id_arquivo = @id_arquivo AND arquivo_fk_id_company = @idEmpresa";
            try
            {
                NpgsqlCommand sqlComand = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                    {
                        new NpgsqlParameter("@valorStatus",valorStatus ? 1 : 0),
                        new NpgsqlParameter("@id_arquivo", idArquivo),
                        new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado)
                    }
                };
                // Returns true when the file exists in the logged-in company; errors are shown and
                // reported as false.
                return sqlComand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Non-transactional update with the same two statement shapes as
        /// alterarComGruposFuncionais, chosen by inputParametersCount. It touches neither groups
        /// nor the file list.
        /// </summary>
        public bool alterar(GetSetGlobal elementList, int inputParametersCount, int valorContadorAlteracaoArquivo)
        {

            // The stored counter becomes the caller's value plus one, so 4 is written as 5; only
            // the statement chosen when inputParametersCount > 0 writes it.
            int contadorAlteracaoArquivo = valorContadorAlteracaoArquivo + 1;
            string SQL = "";
            if (inputParametersCount > 0)
            {
                SQL = $" UPDATE arquivo SET " +
                    $"arquivo_fk_id_cliente = @arquivo_fk_id_cliente," +
                    $"arquivo_fk_id_tipo_arquivo = @arquivo_fk_id_tipo_arquivo," +
                    $"arquivo_fk_id_codigo_produto = @arquivo_fk_id_codigo_produto," +
                    $"arquivo_fk_id_tipo_maquina = @arquivo_fk_id_tipo_maquina," +
                    $"arquivo_fk_id_familia_produto = @arquivo_fk_id_familia_produto," +
                    $"arquivo_fk_id_material_produto_fabricante = @arquivo_fk_id_material_produto_fabricante," +
                    $"arquivo_fk_id_autor = @arquivo_fk_id_autor," +
                    $"arquivo_fk_id_revisado_por = @arquivo_fk_id_revisado_por," +
                    $"arquivo_fk_id_aprovado_por = @arquivo_fk_id_aprovado_por," +
                    $"arquivo_fk_id_familia_maquina = @arquivo_fk_id_familia_maquina," +
                    $"arquivo_descricao_produto = @arquivo_descricao_produto," +
                    $"arquivo_codigo_arquivo = @arquivo_codigo_arquivo," +
                    $"arquivo_revisao = @arquivo_revisao," +
                    $"arquivo_revisao_produto = @arquivo_revisao_produto," +
                    $"arquivo_data_revisao = CAST(@arquivo_data_revisao AS DATE)," +
                    $"arquivo_revisao_descricao = @arquivo_revisao_descricao," +
                    $"arquivo_comentario = @arquivo_comentario," +
                    $"arquivo_peso_produto_kg = @arquivo_peso_produto_kg," +
                    $"arquivo_ativo = @arquivo_ativo," +
                    $"arquivo_full_path_arquivo = @arquivo_full_path_arquivo," +
                    $"arquivo_nome_arquivo = @arquivo_nome_arquivo," +
                    $"arquivo_tamanho_arquivo = @arquivo_tamanho_arquivo," +
                    $"arquivo_upload_crypto = @arquivo_upload_crypto," +
                    $"arquivo_contador_alteracao = @arquivo_contador_alteracao " +
                    $"WHERE id_arquivo = @id_arquivo";

            }
            else
            {
                SQL = $" UPDATE arquivo SET " +
                    $"arquivo_fk_id_cliente = @arquivo_fk_id_cliente," +
                    $"arquivo_fk_id_tipo_arquivo = @arquivo_fk_id_tipo_arquivo," +
                    $"arquivo_fk_id_codigo_produto = @arquivo_fk_id_codigo_produto," +
                    $"arquivo_fk_id_tipo_maquina = @arquivo_fk_id_tipo_maquina," +
                    $"arquivo_fk_id_familia_produto = @arquivo_fk_id_familia_produto," +
                    $"arquivo_fk_id_material_produto_fabricante = @arquivo_fk_id_material_produto_fabricante," +
                    $"arquivo_fk_id_autor = @arquivo_fk_id_autor," +
                    $"arquivo_fk_id_revisado_por = @arquivo_fk_id_revisado_por," +
                    $"arquivo_fk_id_aprovado_por = @arquivo_fk_id_aprovado_por," +
                    $"arquivo_fk_id_familia_maquina = @arquivo_fk_id_familia_maquina," +
                    $"arquivo_descricao_produto = @arquivo_descricao_produto," +
                    $"arquivo_codigo_arquivo = @arquivo_codigo_arquivo," +
                    $"arquivo_revisao = @arquivo_revisao," +
                    $"arquivo_revisao_produto = @arquivo_revisao_produto," +
                    $"arquivo_data_revisao = CAST(@arquivo_data_revisao AS DATE)," +
                    $"arquivo_revisao_descricao = @arquivo_revisao_descricao," +
                    $"arquivo_comentario = @arquivo_comentario," +
                    $"arquivo_peso_produto_kg = @arquivo_peso_produto_kg," +
                    $"arquivo_ativo = @arquivo_ativo " +
                    $"WHERE id_arquivo = @id_arquivo";
            }
            // The command is built before the try block, so a failure while creating it escapes
            // without reaching the finally below.
            NpgsqlCommand sqlComand = new NpgsqlCommand(SQL, mConexion.getConexionPostgreSQL());
            sqlComand.Parameters.Add(new NpgsqlParameter("@id_arquivo", elementList.id_arquivo));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_cliente", elementList.arquivo_fk_id_cliente));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_tipo_arquivo", elementList.arquivo_fk_id_tipo_arquivo));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_codigo_produto", elementList.arquivo_fk_id_codigo_produto));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_tipo_maquina", elementList.arquivo_fk_id_tipo_maquina));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_familia_produto", elementList.arquivo_fk_id_familia_produto));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_material_produto_fabricante", elementList.arquivo_fk_id_material_produto_fabricante));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_autor", elementList.arquivo_fk_id_autor));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_revisado_por", elementList.arquivo_fk_id_revisado_por));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_aprovado_por", elementList.arquivo_fk_id_aprovado_por));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_fk_id_familia_maquina", elementList.arquivo_fk_id_familia_maquina));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_codigo_produto_fabricante", elementList.arquivo_codigo_produto_fabricante));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_codigo_produto_cliente", elementList.arquivo_codigo_produto_cliente));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_descricao_produto", elementList.arquivo_descricao_produto));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_codigo_arquivo", elementList.arquivo_codigo_arquivo));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_revisao", elementList.arquivo_revisao));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_revisao_produto", elementList.arquivo_revisao_produto ?? (object)DBNull.Value));
            // Same null handling as the other methods: a null revision date binds DBNull.Value, so
            // the column is set to NULL.
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_data_revisao", elementList.arquivo_data_revisao ?? (object)DBNull.Value));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_revisao_descricao", elementList.arquivo_revisao_descricao));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_comentario", elementList.arquivo_comentario));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_peso_produto_kg", elementList.arquivo_peso_produto_kg));
            sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_ativo", elementList.arquivo_ativo_bd));
            // The file columns and counter are bound only when the longer statement with their
            // placeholders was chosen.
            if (inputParametersCount > 0)
            {
                sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_full_path_arquivo", elementList.arquivo_full_path_arquivo));
                sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_nome_arquivo", elementList.arquivo_nome_arquivo));
                sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_tamanho_arquivo", elementList.arquivo_tamanho_arquivo));
                sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_contador_alteracao", contadorAlteracaoArquivo));
                sqlComand.Parameters.Add(new NpgsqlParameter("@arquivo_upload_crypto", gv.GlobalVariables.g_getCurrentServerTimeCryptography));
            }   
            // There is no catch here, so any database error goes to the caller; finally still
            // closes the connection.
            try
            {
                return sqlComand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Physical DELETE restricted to the logged-in company; excluir below only flags the row
        /// and keeps it.
        /// </summary>
        public bool excluirPermanente(GetSetGlobal elementList)
        {
            bool retorno = false;
            string SQL = "DELETE FROM arquivo WHERE id_arquivo = @id_arquivo AND arquivo_fk_id_company = @idEmpresa";
            try
            {
                NpgsqlCommand sqlComand = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = {
                        new NpgsqlParameter("@id_arquivo", elementList.id_arquivo),
                        new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado)
                    }
                };
                retorno = sqlComand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Soft delete: sets arquivo_excluir to 1 and keeps the row. The readers that filter on
        /// arquivo_excluir = 0 stop seeing it, and recuperarExcluidoArquivo sets the flag back to
        /// 0.
        /// </summary>
        public bool excluir(GetSetGlobal elementList)
        {
            bool retorno = false;
            int aux_excluir = 1; //1 == Excluido
            string SQL = "UPDATE arquivo SET arquivo_excluir = @excluir WHERE id_arquivo = @id_arquivo AND arquivo_fk_id_company = @idEmpresa";
            try
            {
                NpgsqlCommand sqlComand = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = {
                        new NpgsqlParameter("@excluir", aux_excluir),
                        new NpgsqlParameter("@id_arquivo", elementList.id_arquivo),
                        new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado)
                    }
                };
                retorno = sqlComand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Busca um arquivo pelo ID sem criar registro de acesso no log.
        /// Usado para verificar o status de exclusão antes de decidir qual ícone mostrar.
        /// </summary>
        public GetSetGlobal consultarArquivoPorId(int idArquivo)
        {
            // Returns null both when the id is not found in the logged-in company and when the
            // query fails. It does not filter on arquivo_excluir, so soft-deleted rows come back
            // too, which lets the caller read their flag.
            GetSetGlobal resultado = null;
            string SQL = @"SELECT
                                  dt.id_arquivo,
                                  dt.arquivo_ativo,
                                  dt.arquivo_excluir
                                FROM arquivo dt
                                WHERE dt.id_arquivo = @id
                                  AND dt.arquivo_fk_id_company = @idEmpresa";
            NpgsqlDataReader SQLDR = null;
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL) { Connection = mConexion.getConexionPostgreSQL() };
                comando.Parameters.AddWithValue("@id", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                SQLDR = comando.ExecuteReader();
                if (SQLDR.Read())
                {
                    resultado = new GetSetGlobal();
                    resultado.id_arquivo            = SQLDR.GetInt32(SQLDR.GetOrdinal("id_arquivo"));
                    // Convert.ToInt32 over GetValue accepts the flag columns whatever integer
                    // width they use, and NULL becomes 0.
                    resultado.arquivo_ativo_bd      = SQLDR.IsDBNull(SQLDR.GetOrdinal("arquivo_ativo"))  ? 0 : Convert.ToInt32(SQLDR.GetValue(SQLDR.GetOrdinal("arquivo_ativo")));
                    resultado.arquivo_excluir       = SQLDR.IsDBNull(SQLDR.GetOrdinal("arquivo_excluir")) ? 0 : Convert.ToInt32(SQLDR.GetValue(SQLDR.GetOrdinal("arquivo_excluir")));
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar arquivo");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }
        /// <summary>
        /// Undoes excluir by setting arquivo_excluir back to 0; true only when a row of the
        /// logged-in company matched.
        /// </summary>
        public bool recuperarExcluidoArquivo(int idArquivo)
        {
            bool retorno = false;
             
            string SQL =
                @"UPDATE arquivo
                              SET arquivo_excluir = 0
                              WHERE id_arquivo = @id
                                AND arquivo_fk_id_company = @idEmpresa;";
            try
            {
                NpgsqlCommand comando = new NpgsqlCommand(SQL, mConexion.getConexionPostgreSQL());
                comando.Parameters.AddWithValue("@id", idArquivo);
                comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                retorno = comando.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar arquivo excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Returns the stored change counter of a file that is not soft-deleted, or 0 when the file
        /// is missing, deleted, in another company, or the query fails.
        /// </summary>
        public int consultaContadorAlteracaoArquivo(int idArquivo)
        {
            int retorno = 0;
            int fExclui = 0;

            string SQL =
                $"SELECT  dt.arquivo_contador_alteracao" +
                $" FROM arquivo dt " +
                $" WHERE  dt.id_arquivo = @idArquivo AND dt.arquivo_excluir = @excluir " +
                $" AND dt.arquivo_fk_id_company = @idEmpresa";
            NpgsqlDataReader SQLDR = null;
            try
            {
                SQLDR = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                       {
                           new NpgsqlParameter("@idArquivo", idArquivo),
                           new NpgsqlParameter("@excluir", fExclui),
                           new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                       }
                }.ExecuteReader();

                // GetOrdinal works on the result schema before the first Read, so the index is
                // looked up once.
                int arquivo_contador_alteracao = SQLDR.GetOrdinal("arquivo_contador_alteracao");

                // At most one row is expected for one id; if several came back, the last one read
                // would win.
                while (SQLDR.Read())
                {
                    retorno = SQLDR.GetInt32(arquivo_contador_alteracao);
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return retorno;
        }

        /// <summary>
        /// Lists stop flag, stored file name and timestamp for a non-deleted file of the logged-in
        /// company. A new list is created on each call, and an error leaves it empty or partial.
        /// </summary>
        public List<GetSetGlobal> consultaListaStatusStopDownloadArquivo(int idArquivo)
        {
            int fExclui = 0;
            vGetSetConsultaStopUpload = new List<GetSetGlobal>();
            string SQL = $"SELECT  dt.arquivo_stop_download, dt.arquivo_nome_arquivo, dt.arquivo_timestamp FROM arquivo dt " +
                $" WHERE  dt.id_arquivo = @idArquivo AND dt.arquivo_excluir = @excluir " +
                $"AND dt.arquivo_fk_id_company = @idEmpresa";
            NpgsqlDataReader SQLDR = null;
            try
            {
                SQLDR = new NpgsqlCommand(SQL, mConexion.getConexionPostgreSQL())
                {
                    Parameters =
                       {
                           new NpgsqlParameter("@idArquivo", idArquivo),
                           new NpgsqlParameter("@excluir", fExclui),
                           new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                       }
                }.ExecuteReader();
                GetSetGlobal vGetSetConsultaStopUploadItem;
                int arquivo_stop_download_ = SQLDR.GetOrdinal("arquivo_stop_download");
                int arquivo_nome_arquivo_ = SQLDR.GetOrdinal("arquivo_nome_arquivo");
                int arquivo_timestamp_ = SQLDR.GetOrdinal("arquivo_timestamp");
                while (SQLDR.Read())
                {
                    vGetSetConsultaStopUploadItem = new GetSetGlobal();
                    // The flag is read with GetInt16, the same getter every reader of this column
                    // uses in this class.
                    vGetSetConsultaStopUploadItem.arquivo_stop_download = SQLDR.GetInt16(arquivo_stop_download_);
                    vGetSetConsultaStopUploadItem.arquivo_nome_arquivo = SQLDR.GetString(arquivo_nome_arquivo_);
                    // The timestamp is turned into text as yyyy-MM-dd HH:mm:ss, a fixed pattern,
                    // so the string does not vary with the machine's culture.
                    vGetSetConsultaStopUploadItem.arquivo_timestamp = SQLDR.GetDateTime(arquivo_timestamp_).ToString("yyyy-MM-dd HH:mm:ss");

                    vGetSetConsultaStopUpload.Add(vGetSetConsultaStopUploadItem);

                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro 1 ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetConsultaStopUpload;
        }
        /// <summary>
        /// Returns the stop flag of a non-deleted file of the logged-in company; a missing row, a
        /// deleted row or an error all return 0.
        /// </summary>
        public int consultaStatusStopDownloadArquivo(int idArquivo)
        {
            int retorno = 0;
            int fExclui = 0;

            string SQL =
                $"SELECT  dt.arquivo_stop_download" +
                $" FROM arquivo dt " +
                $" WHERE  dt.id_arquivo = @idArquivo AND dt.arquivo_excluir = @excluir " +
                $"AND dt.arquivo_fk_id_company = @idEmpresa";
            NpgsqlDataReader SQLDR = null;
            try
            {
                SQLDR = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                       {
                           new NpgsqlParameter("@idArquivo", idArquivo),
                           new NpgsqlParameter("@excluir", fExclui),
                           new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                       }
                }.ExecuteReader();

                int arquivo_stop_download = SQLDR.GetOrdinal("arquivo_stop_download");

                while (SQLDR.Read())
                {
                    // The smallint value is widened to int on assignment.
                    retorno = SQLDR.GetInt16(arquivo_stop_download);
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return retorno;
        }
        /// <summary>
        /// True when arquivo_ativo is non-zero for a non-deleted file of the company; a missing
        /// file or an error gives false.
        /// </summary>
        public bool consultaStatusArquivo(int idArquivo)
        {
            int retorno = 0;
            bool bretorno = false;
            int fExclui = 0;

            string SQL =
                $"SELECT  dt.arquivo_ativo" +
                $" FROM arquivo dt " +
                $" WHERE  dt.id_arquivo = @idArquivo AND dt.arquivo_excluir = @excluir " +
                $"AND dt.arquivo_fk_id_company = @idEmpresa";
            NpgsqlDataReader SQLDR = null;
            try
            {
                SQLDR = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                       {
                           new NpgsqlParameter("@idArquivo", idArquivo),
                           new NpgsqlParameter("@excluir", fExclui),
                           new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                       }
                }.ExecuteReader();

                int arquivo_ativo = SQLDR.GetOrdinal("arquivo_ativo");

                while (SQLDR.Read())
                {
                    retorno = SQLDR.GetInt16(arquivo_ativo);
                    // Any non-zero value counts as active, so both 1 and, for example, 2 return
                    // true.
                    bretorno = retorno == 0 ? false : true;
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return bretorno;
        }
        /// <summary>
        /// Async paged search on the shared connection. It first runs a COUNT with the same FROM
        /// and WHERE, then computes how many rows the page can hold and where it starts, and only
        /// then reads that slice. It returns the rows, the total count and the number of rows asked
        /// for. There is no catch block: a database error reaches the caller after finally has
        /// closed the connection.
        /// </summary>
        public async Task<(List<GetSetGlobal> Dados, int TotalRegistros, int QuantidadeRetornada)> consultaAsync(string filtro, string BuscaCodProdFabricante, string BuscaCodDesenho, string BuscaCodProdFabricanteSec, string BuscaCodProdCliente, string BuscaCliente, string BuscaDescricao, string BuscaMaterial, string BuscaTipoDesenho, string BuscaRevisao, string BuscaDescRevisao, string BuscaFamiliaProd, string BuscaAutor, int pagina, int tamanhoPagina)
        {
            // Clears the shared buffer that the tuple returns, so the previous result of this
            // object is emptied as well.
            vGetSetG.Clear();
            int qnt = 0;

            // Campos já referenciados nos JOINs (cp, lp para filtro, lp1, lp2)
            string CONSULTA = "SELECT " +
                " dt.id_arquivo, " +
                " cli.cli_nome, " +
                " tide.tide_nome, " +
                " tima.tima_nome, " +
                " fprod.fprod_nome, " +
                " mp.mp_nome, " +
                " dt.arquivo_fk_id_company, " +
                " dt.arquivo_descricao_produto, " +
                " dt.arquivo_codigo_arquivo, " +
                " dt.arquivo_revisao, " +
                " dt.arquivo_revisao_produto, " +
                " dt.arquivo_data_revisao, " +
                " dt.arquivo_revisao_descricao, " +
                " dt.arquivo_comentario, " +
                " dt.arquivo_peso_produto_kg, " +
                " p.pessoa_nome AS autorNome, " +
                " p.pessoa_sobrenome AS autorSobrenome, " +
                " p1.pessoa_nome AS revisadoNome, " +
                " p1.pessoa_sobrenome AS revisadoSobrenome, " +
                " p2.pessoa_nome AS aprovadoNome, " +
                " p2.pessoa_sobrenome AS aprovadoSobrenome, " +
                " p3.pessoa_nome AS nomeRegistrador, " +
                " p3.pessoa_sobrenome AS sobrenomeRegistrador, " +
                " p3.pessoa_email AS emailRegistrador, " +
                " dt.arquivo_full_path_arquivo, " +
                " dt.arquivo_nome_arquivo, " +
                " dt.arquivo_tamanho_arquivo, " +
                " dt.arquivo_fk_id_cliente, " +
                " dt.arquivo_fk_id_tipo_arquivo, " +
                " dt.arquivo_fk_id_codigo_produto, " +
                " dt.arquivo_fk_id_tipo_maquina, " +
                " dt.arquivo_fk_id_familia_produto, " +
                " dt.arquivo_fk_id_material_produto_fabricante, " +
                " dt.arquivo_fk_id_autor, " +
                " dt.arquivo_fk_id_revisado_por, " +
                " dt.arquivo_fk_id_aprovado_por, " +
                " dt.arquivo_ativo, " +
                " dt.arquivo_excluir, " +
                " dt.arquivo_upload_crypto, " +
                " dt.arquivo_fk_id_login_senha AS idRegistradorArquivo, " +
                " dt.arquivo_stop_download, " +
                " dt.arquivo_contador_alteracao, " +
                " dt.arquivo_timestamp, " +
                " cp.cp_codigo_produto_1, " +
                " cp.cp_codigo_produto_3, " +
                " cp.cp_codigo_produto_4, " +
                " cp.cp_codigo_produto_5, " +
                " cp.cp_codigo_produto_2, " +
                " dt.arquivo_fk_id_login_senha, " +
                " rpp.rpp_id_area_acesso, " +
                " aa.aa_nome, " +
                " rpp.rpp_id_posto_acesso, " +
                " pa.pa_nome, " +
                " fm.id_familia_maquina, " +
                " fm.fmaq_nome ";

            // FROM and JOIN text shared by the COUNT and by the row query, which keeps both
            // counting the same rows. All joins are LEFT, so a file with missing lookups still
            // counts and shows, with empty names.
            string CONTADOR =
                " FROM arquivo dt " +
                " LEFT JOIN client cli " +
                "   ON dt.arquivo_fk_id_cliente = cli.cli_id_client " +
                " LEFT JOIN tipo_desenho tide " +
                "   ON dt.arquivo_fk_id_tipo_arquivo = tide.id_tipo_desenho " +
                " LEFT JOIN tipo_maquina tima " +
                "   ON dt.arquivo_fk_id_tipo_maquina = tima.id_tipo_maquina " +
                " LEFT JOIN familia_produto fprod " +
                "   ON dt.arquivo_fk_id_familia_produto = fprod.id_familia_produto " +
                " LEFT JOIN material_produto_fabricante mp " +
                "   ON dt.arquivo_fk_id_material_produto_fabricante = mp.id_material_produto_fabricante " +
                " LEFT JOIN login_password lp " +
                "   ON lp.id_login_password = dt.arquivo_fk_id_autor " +
                " LEFT JOIN pessoa p " +
                "   ON lp.id_login_password = p.fk_pessoa_id_login_password " +
                " LEFT JOIN login_password lp1 " +
                "   ON dt.arquivo_fk_id_revisado_por = lp1.id_login_password " +
                " LEFT JOIN pessoa p1 " +
                "   ON lp1.id_login_password = p1.fk_pessoa_id_login_password " +
                " LEFT JOIN login_password lp2 " +
                "   ON dt.arquivo_fk_id_aprovado_por = lp2.id_login_password " +
                " LEFT JOIN pessoa p2 " +
                "   ON lp2.id_login_password = p2.fk_pessoa_id_login_password " +
                " LEFT JOIN codigo_produto cp " +
                "   ON dt.arquivo_fk_id_codigo_produto = cp.cp_id_codigo_produto " +
                " LEFT JOIN login_password lp3 " +
                "   ON lp3.id_login_password = dt.arquivo_fk_id_login_senha " +
                " LEFT JOIN posto_acesso pa " +
                "   ON lp3.lp_fk_id_posto_acesso = pa.id_posto_acesso " +
                " LEFT JOIN area_acesso aa " +
                "   ON lp3.lp_fk_id_area_acesso = aa.id_area_acesso " +
                " LEFT JOIN role_permissao_posto rpp " +
                "   ON aa.id_area_acesso = rpp.rpp_id_area_acesso " +
                "   AND pa.id_posto_acesso = rpp.rpp_id_posto_acesso " +
                " LEFT JOIN familia_maquina fm " +
                "   ON dt.arquivo_fk_id_familia_maquina = fm.id_familia_maquina " +
                " LEFT JOIN pessoa p3 " +
                "   ON dt.arquivo_fk_id_login_senha = p3.fk_pessoa_id_login_password ";

            // Conditions are collected in a list and joined with AND, so each search field adds
            // its own clause without tracking where the WHERE keyword goes.
            List<string> condicoesWhere = new List<string>();
            // The company condition is always the first entry, so the list is never empty and
            // every query is limited to the logged-in company.
            condicoesWhere.Add(" dt.arquivo_fk_id_company = @IdEmpresaUsuarioLogado ");

            string CONSULTA3 = "";

            // keyBusca becomes true when the filter text differs from the previous call of this
            // object; it then resets the page to 1 further down.
            bool keyBusca = false;
            if (!string.IsNullOrEmpty(filtro))
            {
                // A repeat of the same filter on another page leaves keyBusca false, so paging
                // through one search is not sent back to page 1.
                if (aux_filtro != filtro) // apenas pesquisa uma vez a qnt de registros onde o valor for diferente
                {
                    aux_filtro = filtro;  // insere o novo valor aux
                    keyBusca = true;
                }
                // The free-text filter is wrapped with % on the server by CONCAT, so @Filtro is
                // bound as the raw text. This differs from MontarWhereConsultaAddArquivo, which
                // binds it with the % signs already added.
                string condicaoFiltro =
                " (dt.arquivo_codigo_arquivo LIKE CONCAT('%', @Filtro, '%') " +
                " OR cp.cp_codigo_produto_1 LIKE CONCAT('%', @Filtro, '%') " +
                " OR cp.cp_codigo_produto_2 LIKE CONCAT('%', @Filtro, '%') " +
                " OR cp.cp_codigo_produto_3 LIKE CONCAT('%', @Filtro, '%') " +
                " OR cp.cp_codigo_produto_4 LIKE CONCAT('%', @Filtro, '%') " +
                " OR cp.cp_codigo_produto_5 LIKE CONCAT('%', @Filtro, '%') " +
                " OR cli.cli_nome LIKE CONCAT('%', @Filtro, '%') " +
                " OR dt.arquivo_descricao_produto LIKE CONCAT('%', @Filtro, '%') " +
                " OR mp.mp_nome LIKE CONCAT('%', @Filtro, '%') " +
                " OR tide.tide_nome LIKE CONCAT('%', @Filtro, '%') " +
                " OR dt.arquivo_revisao LIKE CONCAT('%', @Filtro, '%') " +
                " OR dt.arquivo_revisao_descricao LIKE CONCAT('%', @Filtro, '%') " +
                " OR fprod.fprod_nome LIKE CONCAT('%', @Filtro, '%') " +
                " OR CAST(dt.arquivo_fk_id_autor AS TEXT) LIKE CONCAT('%', @Filtro, '%'))";
                // The free-text search takes precedence: when filtro is set, the per-field
                // searches in the else branch are ignored entirely.
                condicoesWhere.Add(condicaoFiltro);
            }
            else if (!string.IsNullOrEmpty(BuscaCodDesenho) || !string.IsNullOrEmpty(BuscaCodProdFabricante) || !string.IsNullOrEmpty(BuscaCodProdFabricanteSec) || !string.IsNullOrEmpty(BuscaCodProdCliente) || !string.IsNullOrEmpty(BuscaCliente) || !string.IsNullOrEmpty(BuscaDescricao) || !string.IsNullOrEmpty(BuscaMaterial) || !string.IsNullOrEmpty(BuscaTipoDesenho) || !string.IsNullOrEmpty(BuscaRevisao) || !string.IsNullOrEmpty(BuscaDescRevisao) || !string.IsNullOrEmpty(BuscaFamiliaProd) || !string.IsNullOrEmpty(BuscaAutor))
            {
                // Any per-field value that differs from the previous call marks a new search; all
                // twelve cached values are updated in the same pass.
                if (aux_BuscaCodProdFabricante != BuscaCodProdFabricante)
                {
                    aux_BuscaCodProdFabricante = BuscaCodProdFabricante;
                    keyBusca = true;
                }
                if (aux_BuscaCodDesenho != BuscaCodDesenho)
                {
                    aux_BuscaCodDesenho = BuscaCodDesenho;
                    keyBusca = true;
                }
                if (aux_BuscaCodProdFabricanteSec != BuscaCodProdFabricanteSec)
                {
                    aux_BuscaCodProdFabricanteSec = BuscaCodProdFabricanteSec;
                    keyBusca = true;
                }
                if (aux_BuscaCodProdCliente != BuscaCodProdCliente)
                {
                    aux_BuscaCodProdCliente = BuscaCodProdCliente;
                    keyBusca = true;
                }
                if (aux_BuscaCliente != BuscaCliente)
                {
                    aux_BuscaCliente = BuscaCliente;
                    keyBusca = true;
                }
                if (aux_BuscaDescricao != BuscaDescricao)
                {
                    aux_BuscaDescricao = BuscaDescricao;
                    keyBusca = true;
                }
                if (aux_BuscaMaterial != BuscaMaterial)
                {
                    aux_BuscaMaterial = BuscaMaterial;
                    keyBusca = true;
                }
                if (aux_BuscaTipoDesenho != BuscaTipoDesenho)
                {
                    aux_BuscaTipoDesenho = BuscaTipoDesenho;
                    keyBusca = true;
                }
                if (aux_BuscaRevisao != BuscaRevisao)
                {
                    aux_BuscaRevisao = BuscaRevisao;
                    keyBusca = true;
                }
                if (aux_BuscaDescRevisao != BuscaDescRevisao)
                {
                    aux_BuscaDescRevisao = BuscaDescRevisao;
                    keyBusca = true;
                }
                if (aux_BuscaFamiliaProd != BuscaFamiliaProd)
                {
                    aux_BuscaFamiliaProd = BuscaFamiliaProd;
                    keyBusca = true;
                }
                if (aux_BuscaAutor != BuscaAutor)
                {
                    aux_BuscaAutor = BuscaAutor;
                    keyBusca = true;
                }

                // Each non-empty field adds its own AND clause. Their parameters are bound with %
                // on both sides, so every field is a substring match.
                if (!string.IsNullOrEmpty(BuscaCodProdFabricante))
                {
                    condicoesWhere.Add(" cp.cp_codigo_produto_1 LIKE @BuscaCodProdFabricante ");
                }
                if (!string.IsNullOrEmpty(BuscaCodDesenho))
                {
                    condicoesWhere.Add(" dt.arquivo_codigo_arquivo LIKE @BuscaCodDesenho ");
                }
                if (!string.IsNullOrEmpty(BuscaCodProdFabricanteSec))
                {
                    condicoesWhere.Add(" cp.cp_codigo_produto_3 LIKE @BuscaCodProdFabricanteSec ");
                }
                if (!string.IsNullOrEmpty(BuscaCodProdCliente))
                {
                    condicoesWhere.Add(" cp.cp_codigo_produto_2 LIKE @BuscaCodProdCliente ");
                }
                if (!string.IsNullOrEmpty(BuscaCliente))
                {
                    condicoesWhere.Add(" cli.cli_nome LIKE @BuscaCliente ");
                }
                if (!string.IsNullOrEmpty(BuscaDescricao))
                {
                    condicoesWhere.Add(" dt.arquivo_descricao_produto LIKE @BuscaDescricao ");
                }
                if (!string.IsNullOrEmpty(BuscaMaterial))
                {
                    condicoesWhere.Add(" mp.mp_nome LIKE @BuscaMaterial ");
                }
                if (!string.IsNullOrEmpty(BuscaTipoDesenho))
                {
                    condicoesWhere.Add(" tide.tide_nome LIKE @BuscaTipoDesenho ");
                }
                if (!string.IsNullOrEmpty(BuscaRevisao))
                {
                    condicoesWhere.Add(" dt.arquivo_revisao LIKE @BuscaRevisao ");
                }
                if (!string.IsNullOrEmpty(BuscaDescRevisao))
                {
                    condicoesWhere.Add(" dt.arquivo_revisao_descricao LIKE @BuscaDescRevisao ");
                }
                if (!string.IsNullOrEmpty(BuscaFamiliaProd))
                {
                    condicoesWhere.Add(" fprod.fprod_nome LIKE @BuscaFamiliaProd ");
                }
                if (!string.IsNullOrEmpty(BuscaAutor))
                {
                    // Observação: filtra pelo nome do autor. Para filtrar por nome+sobrenome, ajuste aqui.
                    condicoesWhere.Add(" p.pessoa_nome LIKE @BuscaAutor ");
                }
            }

            // Cadeia corretiva: reduz a tela ao conjunto da aprovação/correção selecionada.
            string clausulaCadeia = AprovacaoCorrecaoCalculos.MontarClausulaCadeia(
                mIdsArquivoCadeia, "dt", "@cad");
            // The chain clause is added only when MontarClausulaCadeia returns text, and its @cad
            // parameters are bound by AdicionarParametrosCadeia on both commands below.
            if (!string.IsNullOrEmpty(clausulaCadeia))
            {
                condicoesWhere.Add(" " + clausulaCadeia + " ");
            }

            // Always true because of the company condition, so both the COUNT text and the row
            // query text get a WHERE.
            if (condicoesWhere.Any())
            {
                CONSULTA3 = "SELECT COUNT(*) " + CONTADOR + " WHERE " + string.Join(" AND ", condicoesWhere);
                CONSULTA = CONSULTA + CONTADOR + " WHERE " + string.Join(" AND ", condicoesWhere);
            }

            // The connection is fetched before the try block and opened asynchronously only if it
            // is not already open.
            NpgsqlConnection conn = mConexion.getConexionPostgreSQL();
            try
            {
            if (conn.State != ConnectionState.Open)
            {
                await conn.OpenAsync();
            }
            // The COUNT runs first because the page size and offset computed next depend on its
            // result.
            using (NpgsqlCommand cmdTotal = new NpgsqlCommand(CONSULTA3, conn))
            {
                cmdTotal.Parameters.AddWithValue("@IdEmpresaUsuarioLogado", gv.GlobalVariables.id_empresaUsuarioLogado);
                AdicionarParametrosCadeia(cmdTotal);
                if (!string.IsNullOrEmpty(filtro))
                {
                    // @Filtro is bound only when a filter exists, matching the only case in which
                    // the SQL references it.
                    cmdTotal.Parameters.AddWithValue("@Filtro", filtro);
                }
                // All twelve search parameters are bound even when their clause is absent from the
                // SQL; each is wrapped in %, so an empty field binds "%%".
                cmdTotal.Parameters.AddWithValue("@BuscaCodProdFabricante", $"%{BuscaCodProdFabricante}%");
                cmdTotal.Parameters.AddWithValue("@BuscaCodDesenho", $"%{BuscaCodDesenho}%");
                cmdTotal.Parameters.AddWithValue("@BuscaCodProdFabricanteSec", $"%{BuscaCodProdFabricanteSec}%");
                cmdTotal.Parameters.AddWithValue("@BuscaCodProdCliente", $"%{BuscaCodProdCliente}%");
                cmdTotal.Parameters.AddWithValue("@BuscaCliente", $"%{BuscaCliente}%");
                cmdTotal.Parameters.AddWithValue("@BuscaDescricao", $"%{BuscaDescricao}%");
                cmdTotal.Parameters.AddWithValue("@BuscaMaterial", $"%{BuscaMaterial}%");
                cmdTotal.Parameters.AddWithValue("@BuscaTipoDesenho", $"%{BuscaTipoDesenho}%");
                cmdTotal.Parameters.AddWithValue("@BuscaRevisao", $"%{BuscaRevisao}%");
                cmdTotal.Parameters.AddWithValue("@BuscaDescRevisao", $"%{BuscaDescRevisao}%");
                cmdTotal.Parameters.AddWithValue("@BuscaFamiliaProd", $"%{BuscaFamiliaProd}%");
                cmdTotal.Parameters.AddWithValue("@BuscaAutor", $"%{BuscaAutor}%");

                // The count is stored in the field so it is returned in the tuple and used by the
                // page arithmetic that follows.
                totalRegistros = Convert.ToInt32(await cmdTotal.ExecuteScalarAsync());
            }

            // Rows left from the start of this page onward. With 45 rows, page size 20 and page 3:
            // 45 - 40 = 5, so the page can show 5 rows. For page 4 the result is -15.
            int qntTotalRestandoParaExibir = totalRegistros - ((pagina - 1) * tamanhoPagina);
            int quantidadeExibir = Math.Min(qntTotalRestandoParaExibir, tamanhoPagina);

            // Rows are ordered by id descending, so the newest files come first and a given offset
            // always selects the same slice as long as the data does not change.
            CONSULTA += " ORDER BY dt.id_arquivo DESC LIMIT @PageSize OFFSET @Offset";

            // A new search starts from page 1 and publishes that to the global page number.
            // quantidadeExibir is set to the full total, and the next step caps it at the page
            // size: with 45 matches and size 20, the page reads 20 rows from offset 0.
            if (keyBusca) //verifica se ouve busca por alguma palavra
            {
                qnt = totalRegistros;
                pagina = 1; // Resetando a página para 1 para mostar a primeira pagina com o item buscado
                gv.GlobalVariables.numeroPaginaAtualArquivo = pagina;
                quantidadeExibir = totalRegistros;
                keyBusca = false;
            }

            // The page size caps the row count and both values are clamped at 0. In the page-4
            // example, -15 becomes 0 while the offset is 60.
            qnt = Math.Min(quantidadeExibir, tamanhoPagina);
            int offset = (pagina - 1) * tamanhoPagina;
            qnt = Math.Max(qnt, 0);
            offset = Math.Max(offset, 0);

            // Takes the global page number into the field before the empty-page check below uses
            // it.
            if (aux_numeroPaginaAtualArquivo != gv.GlobalVariables.numeroPaginaAtualArquivo)
            {
                aux_numeroPaginaAtualArquivo = gv.GlobalVariables.numeroPaginaAtualArquivo;
            }

            // An empty page moves the global page number back by one: a request for page 4 of 45
            // rows at size 20 leaves the caller on page 3.
            if (qnt == 0) // Não valida mais a quantidade de registros de vGetSetG, pois a aplicação estava excedendo o limite de pesquisa de registros atingindo um fluxo indesejado.
            {
                gv.GlobalVariables.numeroPaginaAtualArquivo = aux_numeroPaginaAtualArquivo - 1;
            }

            // The row query runs only when there is at least one row to read; otherwise the buffer
            // stays empty and the tuple reports qnt 0.
            if (qnt > 0)
            {
                using (NpgsqlCommand cmdTotal = new NpgsqlCommand(CONSULTA, conn))
                {
                    cmdTotal.Parameters.AddWithValue("@IdEmpresaUsuarioLogado", gv.GlobalVariables.id_empresaUsuarioLogado);
                    AdicionarParametrosCadeia(cmdTotal);
                    if (!string.IsNullOrEmpty(filtro))
                    {
                        cmdTotal.Parameters.AddWithValue("@Filtro", filtro);
                    }
                    cmdTotal.Parameters.AddWithValue("@BuscaCodProdFabricante", $"%{BuscaCodProdFabricante}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaCodDesenho", $"%{BuscaCodDesenho}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaCodProdFabricanteSec", $"%{BuscaCodProdFabricanteSec}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaCodProdCliente", $"%{BuscaCodProdCliente}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaCliente", $"%{BuscaCliente}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaDescricao", $"%{BuscaDescricao}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaMaterial", $"%{BuscaMaterial}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaTipoDesenho", $"%{BuscaTipoDesenho}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaRevisao", $"%{BuscaRevisao}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaDescRevisao", $"%{BuscaDescRevisao}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaFamiliaProd", $"%{BuscaFamiliaProd}%");
                    cmdTotal.Parameters.AddWithValue("@BuscaAutor", $"%{BuscaAutor}%");
                    // @PageSize and @Offset bind the values computed above: for page 3 of the
                    // first example, LIMIT 5 OFFSET 40.
                    cmdTotal.Parameters.AddWithValue("@PageSize", qnt);
                    cmdTotal.Parameters.AddWithValue("@Offset", offset);

                    using (NpgsqlDataReader SQLDR = await cmdTotal.ExecuteReaderAsync())
                    {
                        // Índices ordinais resolvidos uma única vez, fora do loop.
                        int ordIdArquivo = SQLDR.GetOrdinal("id_arquivo");
                        int ordCliNome = SQLDR.GetOrdinal("cli_nome");
                        int ordTideNome = SQLDR.GetOrdinal("tide_nome");
                        int ordTimaNome = SQLDR.GetOrdinal("tima_nome");
                        int ordFprodNome = SQLDR.GetOrdinal("fprod_nome");
                        int ordMpNome = SQLDR.GetOrdinal("mp_nome");
                        int ordFkIdCompany = SQLDR.GetOrdinal("arquivo_fk_id_company");
                        int ordDescricaoProduto = SQLDR.GetOrdinal("arquivo_descricao_produto");
                        int ordCodigoArquivo = SQLDR.GetOrdinal("arquivo_codigo_arquivo");
                        int ordRevisao = SQLDR.GetOrdinal("arquivo_revisao");
                        int ordRevisaoProduto = SQLDR.GetOrdinal("arquivo_revisao_produto");
                        int ordDataRevisao = SQLDR.GetOrdinal("arquivo_data_revisao");
                        int ordRevisaoDescricao = SQLDR.GetOrdinal("arquivo_revisao_descricao");
                        int ordComentario = SQLDR.GetOrdinal("arquivo_comentario");
                        int ordPesoProdutoKg = SQLDR.GetOrdinal("arquivo_peso_produto_kg");
                        int ordAutorNome = SQLDR.GetOrdinal("autorNome");
                        int ordAutorSobrenome = SQLDR.GetOrdinal("autorSobrenome");
                        int ordRevisadoNome = SQLDR.GetOrdinal("revisadoNome");
                        int ordRevisadoSobrenome = SQLDR.GetOrdinal("revisadoSobrenome");
                        int ordAprovadoNome = SQLDR.GetOrdinal("aprovadoNome");
                        int ordAprovadoSobrenome = SQLDR.GetOrdinal("aprovadoSobrenome");
                        int ordFullPathArquivo = SQLDR.GetOrdinal("arquivo_full_path_arquivo");
                        int ordNomeArquivoPag = SQLDR.GetOrdinal("arquivo_nome_arquivo");
                        int ordTamanhoArquivo = SQLDR.GetOrdinal("arquivo_tamanho_arquivo");
                        int ordFkIdCliente = SQLDR.GetOrdinal("arquivo_fk_id_cliente");
                        int ordFkIdTipoArquivo = SQLDR.GetOrdinal("arquivo_fk_id_tipo_arquivo");
                        int ordFkIdCodigoProduto = SQLDR.GetOrdinal("arquivo_fk_id_codigo_produto");
                        int ordTimestampPag = SQLDR.GetOrdinal("arquivo_timestamp");
                        int ordCp1 = SQLDR.GetOrdinal("cp_codigo_produto_1");
                        int ordCp2 = SQLDR.GetOrdinal("cp_codigo_produto_2");
                        int ordCp3 = SQLDR.GetOrdinal("cp_codigo_produto_3");
                        int ordCp4 = SQLDR.GetOrdinal("cp_codigo_produto_4");
                        int ordCp5 = SQLDR.GetOrdinal("cp_codigo_produto_5");
                        int ordFkIdTipoMaquina = SQLDR.GetOrdinal("arquivo_fk_id_tipo_maquina");
                        int ordFkIdFamiliaProduto = SQLDR.GetOrdinal("arquivo_fk_id_familia_produto");
                        int ordFkIdMaterialProdFab = SQLDR.GetOrdinal("arquivo_fk_id_material_produto_fabricante");
                        int ordFkIdAutor = SQLDR.GetOrdinal("arquivo_fk_id_autor");
                        int ordFkIdRevisadoPor = SQLDR.GetOrdinal("arquivo_fk_id_revisado_por");
                        int ordFkIdAprovadoPor = SQLDR.GetOrdinal("arquivo_fk_id_aprovado_por");
                        int ordIdFamiliaMaquina = SQLDR.GetOrdinal("id_familia_maquina");
                        int ordFmaqNome = SQLDR.GetOrdinal("fmaq_nome");
                        int ordIdRegistradorArquivo = SQLDR.GetOrdinal("idRegistradorArquivo");
                        int ordAaNome = SQLDR.GetOrdinal("aa_nome");
                        int ordPaNome = SQLDR.GetOrdinal("pa_nome");
                        int ordRppIdAreaAcesso = SQLDR.GetOrdinal("rpp_id_area_acesso");
                        int ordRppIdPostoAcesso = SQLDR.GetOrdinal("rpp_id_posto_acesso");
                        int ordNomeRegistrador = SQLDR.GetOrdinal("nomeRegistrador");
                        int ordSobrenomeRegistrador = SQLDR.GetOrdinal("sobrenomeRegistrador");
                        int ordEmailRegistrador = SQLDR.GetOrdinal("emailRegistrador");
                        int ordAtivoPag = SQLDR.GetOrdinal("arquivo_ativo");
                        int ordExcluirPag = SQLDR.GetOrdinal("arquivo_excluir");
                        int ordUploadCrypto = SQLDR.GetOrdinal("arquivo_upload_crypto");
                        int ordStopDownloadPag = SQLDR.GetOrdinal("arquivo_stop_download");
                        int ordContadorAlteracaoPag = SQLDR.GetOrdinal("arquivo_contador_alteracao");

                        while (await SQLDR.ReadAsync())
                        {
                            GetSetGlobal vGetSetGItem = new GetSetGlobal();
                            // Every column is null-checked, because the LEFT JOINs can return NULL
                            // for any joined field; text becomes "" and numbers become 0.
                            vGetSetGItem.id_arquivo = SQLDR.IsDBNull(ordIdArquivo) ? 0 : SQLDR.GetInt32(ordIdArquivo);
                            vGetSetGItem.cli_nome = SQLDR.IsDBNull(ordCliNome) ? "" : SQLDR.GetString(ordCliNome);
                            vGetSetGItem.tide_nome = SQLDR.IsDBNull(ordTideNome) ? "" : SQLDR.GetString(ordTideNome);
                            vGetSetGItem.tima_nome = SQLDR.IsDBNull(ordTimaNome) ? "" : SQLDR.GetString(ordTimaNome);
                            vGetSetGItem.fprod_nome = SQLDR.IsDBNull(ordFprodNome) ? "" : SQLDR.GetString(ordFprodNome);
                            vGetSetGItem.mp_nome = SQLDR.IsDBNull(ordMpNome) ? "" : SQLDR.GetString(ordMpNome);
                            vGetSetGItem.arquivo_fk_id_company = SQLDR.IsDBNull(ordFkIdCompany) ? 0 : SQLDR.GetInt32(ordFkIdCompany);
                            vGetSetGItem.arquivo_descricao_produto = SQLDR.IsDBNull(ordDescricaoProduto) ? "" : SQLDR.GetString(ordDescricaoProduto);
                            vGetSetGItem.arquivo_codigo_arquivo = SQLDR.IsDBNull(ordCodigoArquivo) ? "" : SQLDR.GetString(ordCodigoArquivo);
                            vGetSetGItem.arquivo_revisao = SQLDR.IsDBNull(ordRevisao) ? "" : SQLDR.GetString(ordRevisao);
                            vGetSetGItem.arquivo_revisao_produto = SQLDR.IsDBNull(ordRevisaoProduto) ? "" : SQLDR.GetString(ordRevisaoProduto);
                            // A NULL revision date becomes an empty string; otherwise the date is
                            // shown in dd/MM/yyyy form.
                            if (SQLDR.IsDBNull(ordDataRevisao))
                            {
                                vGetSetGItem.arquivo_data_revisao = "";
                            }
                            else
                            {
                                // Formata para dd/MM/yyyy para a exibição na grid.
                                vGetSetGItem.arquivo_data_revisao = SQLDR.GetDateTime(ordDataRevisao).ToString("dd/MM/yyyy");
                            }
                            vGetSetGItem.arquivo_revisao_descricao = SQLDR.IsDBNull(ordRevisaoDescricao) ? "" : SQLDR.GetString(ordRevisaoDescricao);
                            vGetSetGItem.arquivo_comentario = SQLDR.IsDBNull(ordComentario) ? "" : SQLDR.GetString(ordComentario);
                            // Weight and file size are read with GetFloat, so the columns are read
                            // as single-precision values.
                            vGetSetGItem.arquivo_peso_produto_kg = SQLDR.IsDBNull(ordPesoProdutoKg) ? 0 : SQLDR.GetFloat(ordPesoProdutoKg);
                            vGetSetGItem.autorNome = SQLDR.IsDBNull(ordAutorNome) ? "" : SQLDR.GetString(ordAutorNome);
                            vGetSetGItem.autorSobrenome = SQLDR.IsDBNull(ordAutorSobrenome) ? "" : SQLDR.GetString(ordAutorSobrenome);
                            vGetSetGItem.revisadoNome = SQLDR.IsDBNull(ordRevisadoNome) ? "" : SQLDR.GetString(ordRevisadoNome);
                            vGetSetGItem.revisadoSobrenome = SQLDR.IsDBNull(ordRevisadoSobrenome) ? "" : SQLDR.GetString(ordRevisadoSobrenome);
                            vGetSetGItem.aprovadoNome = SQLDR.IsDBNull(ordAprovadoNome) ? "" : SQLDR.GetString(ordAprovadoNome);
                            vGetSetGItem.aprovadoSobrenome = SQLDR.IsDBNull(ordAprovadoSobrenome) ? "" : SQLDR.GetString(ordAprovadoSobrenome);
                            vGetSetGItem.arquivo_full_path_arquivo = SQLDR.IsDBNull(ordFullPathArquivo) ? "" : SQLDR.GetString(ordFullPathArquivo);
                            vGetSetGItem.arquivo_nome_arquivo = SQLDR.IsDBNull(ordNomeArquivoPag) ? "" : SQLDR.GetString(ordNomeArquivoPag);
                            vGetSetGItem.arquivo_tamanho_arquivo = SQLDR.IsDBNull(ordTamanhoArquivo) ? 0 : SQLDR.GetFloat(ordTamanhoArquivo);
                            vGetSetGItem.arquivo_fk_id_cliente = SQLDR.IsDBNull(ordFkIdCliente) ? 0 : SQLDR.GetInt32(ordFkIdCliente);
                            vGetSetGItem.arquivo_fk_id_tipo_arquivo = SQLDR.IsDBNull(ordFkIdTipoArquivo) ? 0 : SQLDR.GetInt32(ordFkIdTipoArquivo);
                            vGetSetGItem.arquivo_fk_id_codigo_produto = SQLDR.IsDBNull(ordFkIdCodigoProduto) ? 0 : SQLDR.GetInt32(ordFkIdCodigoProduto);
                            // Formato yyyy-MM-dd HH:mm:ss.
                            vGetSetGItem.arquivo_timestamp = SQLDR.IsDBNull(ordTimestampPag) ? "" : SQLDR.GetDateTime(ordTimestampPag).ToString("yyyy-MM-dd HH:mm:ss");
                            vGetSetGItem.cp_codigo_produto_1 = SQLDR.IsDBNull(ordCp1) ? "" : SQLDR.GetString(ordCp1);
                            vGetSetGItem.cp_codigo_produto_2 = SQLDR.IsDBNull(ordCp2) ? "" : SQLDR.GetString(ordCp2);
                            vGetSetGItem.cp_codigo_produto_3 = SQLDR.IsDBNull(ordCp3) ? "" : SQLDR.GetString(ordCp3);
                            vGetSetGItem.cp_codigo_produto_4 = SQLDR.IsDBNull(ordCp4) ? "" : SQLDR.GetString(ordCp4);
                            vGetSetGItem.cp_codigo_produto_5 = SQLDR.IsDBNull(ordCp5) ? "" : SQLDR.GetString(ordCp5);
                            vGetSetGItem.arquivo_fk_id_tipo_maquina = SQLDR.IsDBNull(ordFkIdTipoMaquina) ? 0 : SQLDR.GetInt32(ordFkIdTipoMaquina);
                            vGetSetGItem.arquivo_fk_id_familia_produto = SQLDR.IsDBNull(ordFkIdFamiliaProduto) ? 0 : SQLDR.GetInt32(ordFkIdFamiliaProduto);
                            vGetSetGItem.arquivo_fk_id_material_produto_fabricante = SQLDR.IsDBNull(ordFkIdMaterialProdFab) ? 0 : SQLDR.GetInt32(ordFkIdMaterialProdFab);
                            vGetSetGItem.arquivo_fk_id_autor = SQLDR.IsDBNull(ordFkIdAutor) ? 0 : SQLDR.GetInt32(ordFkIdAutor);
                            vGetSetGItem.arquivo_fk_id_revisado_por = SQLDR.IsDBNull(ordFkIdRevisadoPor) ? 0 : SQLDR.GetInt32(ordFkIdRevisadoPor);
                            vGetSetGItem.arquivo_fk_id_aprovado_por = SQLDR.IsDBNull(ordFkIdAprovadoPor) ? 0 : SQLDR.GetInt32(ordFkIdAprovadoPor);
                            vGetSetGItem.id_familia_maquina = SQLDR.IsDBNull(ordIdFamiliaMaquina) ? 0 : SQLDR.GetInt32(ordIdFamiliaMaquina);
                            vGetSetGItem.fmaq_nome = SQLDR.IsDBNull(ordFmaqNome) ? "" : SQLDR.GetString(ordFmaqNome);
                            vGetSetGItem.idRegistradorArquivo = SQLDR.IsDBNull(ordIdRegistradorArquivo) ? 0 : SQLDR.GetInt32(ordIdRegistradorArquivo);
                            vGetSetGItem.aa_nome = SQLDR.IsDBNull(ordAaNome) ? "" : SQLDR.GetString(ordAaNome);
                            vGetSetGItem.pa_nome = SQLDR.IsDBNull(ordPaNome) ? "" : SQLDR.GetString(ordPaNome);
                            vGetSetGItem.rpp_id_area_acesso = SQLDR.IsDBNull(ordRppIdAreaAcesso) ? 0 : SQLDR.GetInt32(ordRppIdAreaAcesso);
                            vGetSetGItem.rpp_id_posto_acesso = SQLDR.IsDBNull(ordRppIdPostoAcesso) ? 0 : SQLDR.GetInt32(ordRppIdPostoAcesso);
                            vGetSetGItem.nomeRegistrador = SQLDR.IsDBNull(ordNomeRegistrador) ? "" : SQLDR.GetString(ordNomeRegistrador);
                            vGetSetGItem.sobrenomeRegistrador = SQLDR.IsDBNull(ordSobrenomeRegistrador) ? "" : SQLDR.GetString(ordSobrenomeRegistrador);
                            vGetSetGItem.emailRegistrador = SQLDR.IsDBNull(ordEmailRegistrador) ? "" : SQLDR.GetString(ordEmailRegistrador);
                            // Converte o valor bruto do BD no rótulo de exibição.
                            if (!SQLDR.IsDBNull(ordAtivoPag))
                            {
                                // Only 1 is shown as Active; 0 or any other value becomes Inactive
                                // with arquivo_ativo_bd set to 0.
                                if (SQLDR.GetInt16(ordAtivoPag) == 1)
                                {
                                    vGetSetGItem.arquivo_ativo = "Active";
                                    vGetSetGItem.arquivo_ativo_bd = 1;
                                }
                                else
                                {
                                    vGetSetGItem.arquivo_ativo = "Inactive";
                                    vGetSetGItem.arquivo_ativo_bd = 0;
                                }
                            }
                            else
                            {
                                // A NULL flag gets the label Indefinido and leaves
                                // arquivo_ativo_bd at whatever default GetSetGlobal gives it.
                                vGetSetGItem.arquivo_ativo = "Indefinido";
                            }
                            vGetSetGItem.arquivo_excluir = SQLDR.IsDBNull(ordExcluirPag) ? 0 : SQLDR.GetInt16(ordExcluirPag);
                            vGetSetGItem.arquivo_upload_crypto = !SQLDR.IsDBNull(ordUploadCrypto) ? SQLDR.GetString(ordUploadCrypto) : "";
                            vGetSetGItem.arquivo_stop_download = SQLDR.IsDBNull(ordStopDownloadPag) ? 0 : SQLDR.GetInt16(ordStopDownloadPag);
                            vGetSetGItem.arquivo_contador_alteracao = !SQLDR.IsDBNull(ordContadorAlteracaoPag) ? SQLDR.GetInt32(ordContadorAlteracaoPag) : 0;

                            // Rows are appended in reader order, so the buffer keeps the
                            // newest-first order of the SQL.
                            vGetSetG.Add(vGetSetGItem);
                        }
                        SQLDR.Close();
                    }
                } // fim do using do cmdTotal
            }
            }
            finally
            {
                // Runs whether the method returns or throws, so the shared connection is closed in
                // both cases.
                mConexion.closeConexionPostgreSQL();
            }
            // The list in the tuple is the vGetSetG field itself, and qnt is the number of rows
            // requested for the page, which can exceed the rows actually read if data changed
            // between the two queries.
            return (vGetSetG, totalRegistros, qnt);
        }
        // ------------------------------------------------------------------------
        // Helpers da consulta paginada de arquivo: JOINs, WHERE e parâmetros
        // compartilhados pela contagem e pela leitura paginada.
        // ------------------------------------------------------------------------

        private string MontarJoinsConsultaAddArquivo()
        {
            // FROM and JOIN text shared by consultaAddArquivoCount and consultaAddArquivoPaginado.
            // It joins the same tables and aliases as consultaAsync, so the WHERE text built next
            // can reference cp, cli, mp, tide, fprod and p.
            return " FROM arquivo dt " +
                " LEFT JOIN client cli " +
                "   ON dt.arquivo_fk_id_cliente = cli.cli_id_client " +
                " LEFT JOIN tipo_desenho tide " +
                "   ON dt.arquivo_fk_id_tipo_arquivo = tide.id_tipo_desenho " +
                " LEFT JOIN tipo_maquina tima " +
                "   ON dt.arquivo_fk_id_tipo_maquina = tima.id_tipo_maquina " +
                " LEFT JOIN familia_produto fprod " +
                "   ON dt.arquivo_fk_id_familia_produto = fprod.id_familia_produto " +
                " LEFT JOIN material_produto_fabricante mp " +
                "   ON dt.arquivo_fk_id_material_produto_fabricante = mp.id_material_produto_fabricante " +
                " LEFT JOIN login_password lp " +
                "   ON lp.id_login_password = dt.arquivo_fk_id_autor " +
                " LEFT JOIN pessoa p " +
                "   ON lp.id_login_password = p.fk_pessoa_id_login_password " +
                " LEFT JOIN login_password lp1 " +
                "   ON dt.arquivo_fk_id_revisado_por = lp1.id_login_password " +
                " LEFT JOIN pessoa p1 " +
                "   ON lp1.id_login_password = p1.fk_pessoa_id_login_password " +
                " LEFT JOIN login_password lp2 " +
                "   ON dt.arquivo_fk_id_aprovado_por = lp2.id_login_password " +
                " LEFT JOIN pessoa p2 " +
                "   ON lp2.id_login_password = p2.fk_pessoa_id_login_password " +
                " LEFT JOIN codigo_produto cp " +
                "   ON dt.arquivo_fk_id_codigo_produto = cp.cp_id_codigo_produto " +
                " LEFT JOIN login_password lp3 " +
                "   ON lp3.id_login_password = dt.arquivo_fk_id_login_senha " +
                " LEFT JOIN posto_acesso pa " +
                "   ON lp3.lp_fk_id_posto_acesso = pa.id_posto_acesso " +
                " LEFT JOIN area_acesso aa " +
                "   ON lp3.lp_fk_id_area_acesso = aa.id_area_acesso " +
                " LEFT JOIN role_permissao_posto rpp " +
                "   ON aa.id_area_acesso = rpp.rpp_id_area_acesso " +
                "   AND pa.id_posto_acesso = rpp.rpp_id_posto_acesso " +
                " LEFT JOIN familia_maquina fm " +
                "   ON dt.arquivo_fk_id_familia_maquina = fm.id_familia_maquina " +
                " LEFT JOIN pessoa p3 " +
                "   ON dt.arquivo_fk_id_login_senha = p3.fk_pessoa_id_login_password ";
        }

        /// <summary>
        /// Builds WHERE text with the company condition, then either the chain predicate or the
        /// release predicate, then the search clauses. Count and page queries both call it with the
        /// same arguments, so their totals and rows agree.
        /// </summary>
        private string MontarWhereConsultaAddArquivo(string filtro, string BuscaCodProdFabricante, string BuscaCodDesenho, string BuscaCodProdFabricanteSec, string BuscaCodProdCliente, string BuscaCliente, string BuscaDescricao, string BuscaMaterial, string BuscaTipoDesenho, string BuscaRevisao, string BuscaDescRevisao, string BuscaFamiliaProd, string BuscaAutor, int buscaIdTipoArquivo = 0)
        {
            // A cadeia de aprovação/correção, quando ativa, substitui o filtro padrão de liberação.
            string CONSULTA3 = " WHERE dt.arquivo_fk_id_company = @IdEmpresaUsuarioLogado ";
            // Only null switches to the release predicate; a non-null chain, even after
            // normalization, always goes to MontarPredicadoCadeia.
            if (mIdsArquivoCadeia != null)
            {
                CONSULTA3 += AprovacaoCorrecaoCalculos.MontarPredicadoCadeia(mIdsArquivoCadeia, "dt", "@cad");
            }
            else
            {
                CONSULTA3 += AprovacaoFiltroSql.PredicadoLiberacao("dt");
            }

            // Busca genérica: um único filtro aplicado com OR sobre os campos de texto.
            if (!string.IsNullOrEmpty(filtro))
            {
                // The free-text search compares the same fields as consultaAsync, with the same
                // precedence over the per-field search; here @Filtro already carries the % signs,
                // added in AdicionarParametrosConsultaAddArquivo.
                CONSULTA3 += $" AND (dt.arquivo_codigo_arquivo LIKE @Filtro " +
                    $"OR cp.cp_codigo_produto_1 LIKE @Filtro " +
                    $"OR cp.cp_codigo_produto_2 LIKE @Filtro " +
                    $"OR cp.cp_codigo_produto_3 LIKE @Filtro " +
                    $"OR cp.cp_codigo_produto_4 LIKE @Filtro " +
                    $"OR cp.cp_codigo_produto_5 LIKE @Filtro " +
                    $"OR cli.cli_nome LIKE @Filtro " +
                    $"OR dt.arquivo_descricao_produto LIKE @Filtro " +
                    $"OR mp.mp_nome LIKE @Filtro " +
                    $"OR tide.tide_nome LIKE @Filtro " +
                    $"OR dt.arquivo_revisao LIKE @Filtro " +
                    $"OR dt.arquivo_revisao_descricao LIKE @Filtro " +
                    $"OR fprod.fprod_nome LIKE @Filtro " +
                    $"OR CAST(dt.arquivo_fk_id_autor AS TEXT) LIKE @Filtro)";
            }
            // Pesquisa avançada: filtros combinados com AND. buscaIdTipoArquivo > 0 filtra pelo
            // tipo de arquivo exato no lugar do nome do tipo de desenho; 0 não altera nada.
            else if (buscaIdTipoArquivo > 0
                || !string.IsNullOrEmpty(BuscaCodDesenho) || !string.IsNullOrEmpty(BuscaCodProdFabricante)
                || !string.IsNullOrEmpty(BuscaCodProdFabricanteSec) || !string.IsNullOrEmpty(BuscaCodProdCliente)
                || !string.IsNullOrEmpty(BuscaCliente) || !string.IsNullOrEmpty(BuscaDescricao)
                || !string.IsNullOrEmpty(BuscaMaterial) || !string.IsNullOrEmpty(BuscaTipoDesenho)
                || !string.IsNullOrEmpty(BuscaRevisao) || !string.IsNullOrEmpty(BuscaDescRevisao)
                || !string.IsNullOrEmpty(BuscaFamiliaProd) || !string.IsNullOrEmpty(BuscaAutor))
            {
                // Each filled field appends one AND clause; empty fields add nothing, so their
                // bound parameters are simply not referenced.
                if (!string.IsNullOrEmpty(BuscaCodProdFabricante)) { CONSULTA3 += " AND cp.cp_codigo_produto_1 LIKE @BuscaCodProdFabricante"; }
                if (!string.IsNullOrEmpty(BuscaCodDesenho)) { CONSULTA3 += " AND dt.arquivo_codigo_arquivo LIKE @BuscaCodDesenho"; }
                if (!string.IsNullOrEmpty(BuscaCodProdFabricanteSec)) { CONSULTA3 += " AND cp.cp_codigo_produto_3 LIKE @BuscaCodProdFabricanteSec"; }
                if (!string.IsNullOrEmpty(BuscaCodProdCliente)) { CONSULTA3 += " AND cp.cp_codigo_produto_2 LIKE @BuscaCodProdCliente"; }
                if (!string.IsNullOrEmpty(BuscaCliente)) { CONSULTA3 += " AND cli.cli_nome LIKE @BuscaCliente"; }
                if (!string.IsNullOrEmpty(BuscaDescricao)) { CONSULTA3 += " AND dt.arquivo_descricao_produto LIKE @BuscaDescricao"; }
                if (!string.IsNullOrEmpty(BuscaMaterial)) { CONSULTA3 += " AND mp.mp_nome LIKE @BuscaMaterial"; }
                // A positive type id is compared exactly and suppresses the tipo_desenho name
                // search; only without an id does BuscaTipoDesenho take effect.
                if (buscaIdTipoArquivo > 0) { CONSULTA3 += " AND dt.arquivo_fk_id_tipo_arquivo = @BuscaIdTipoArquivo"; }
                else if (!string.IsNullOrEmpty(BuscaTipoDesenho)) { CONSULTA3 += " AND tide.tide_nome LIKE @BuscaTipoDesenho"; }
                if (!string.IsNullOrEmpty(BuscaRevisao)) { CONSULTA3 += " AND dt.arquivo_revisao LIKE @BuscaRevisao"; }
                if (!string.IsNullOrEmpty(BuscaDescRevisao)) { CONSULTA3 += " AND dt.arquivo_revisao_descricao LIKE @BuscaDescRevisao"; }
                if (!string.IsNullOrEmpty(BuscaFamiliaProd)) { CONSULTA3 += " AND fprod.fprod_nome LIKE @BuscaFamiliaProd"; }
                if (!string.IsNullOrEmpty(BuscaAutor)) { CONSULTA3 += " AND p.pessoa_nome LIKE @BuscaAutor"; }
            }
            return CONSULTA3;
        }

        /// <summary>
        /// Binds every parameter that MontarWhereConsultaAddArquivo could reference, whether or not
        /// the WHERE text uses it, so the two methods only need to agree on names, not on which
        /// branch was taken.
        /// </summary>
        private void AdicionarParametrosConsultaAddArquivo(NpgsqlCommand mCommand, string filtro, string BuscaCodProdFabricante, string BuscaCodDesenho, string BuscaCodProdFabricanteSec, string BuscaCodProdCliente, string BuscaCliente, string BuscaDescricao, string BuscaMaterial, string BuscaTipoDesenho, string BuscaRevisao, string BuscaDescRevisao, string BuscaFamiliaProd, string BuscaAutor, int buscaIdTipoArquivo = 0)
        {
            AdicionarParametrosCadeia(mCommand);
            // Bound even when it is 0, in which case the WHERE text does not reference it.
            mCommand.Parameters.AddWithValue("@BuscaIdTipoArquivo", buscaIdTipoArquivo);
            mCommand.Parameters.AddWithValue("@IdEmpresaUsuarioLogado", gv.GlobalVariables.id_empresaUsuarioLogado);
            // The % signs are added here, so a search for AB binds %AB% and matches any value
            // containing AB; an empty or null filter binds %%.
            mCommand.Parameters.AddWithValue("@Filtro", $"%{filtro}%");
            mCommand.Parameters.AddWithValue("@BuscaCodProdFabricante", $"%{BuscaCodProdFabricante}%");
            mCommand.Parameters.AddWithValue("@BuscaCodDesenho", $"%{BuscaCodDesenho}%");
            mCommand.Parameters.AddWithValue("@BuscaCodProdFabricanteSec", $"%{BuscaCodProdFabricanteSec}%");
            mCommand.Parameters.AddWithValue("@BuscaCodProdCliente", $"%{BuscaCodProdCliente}%");
            mCommand.Parameters.AddWithValue("@BuscaCliente", $"%{BuscaCliente}%");
            mCommand.Parameters.AddWithValue("@BuscaDescricao", $"%{BuscaDescricao}%");
            mCommand.Parameters.AddWithValue("@BuscaMaterial", $"%{BuscaMaterial}%");
            mCommand.Parameters.AddWithValue("@BuscaTipoDesenho", $"%{BuscaTipoDesenho}%");
            mCommand.Parameters.AddWithValue("@BuscaRevisao", $"%{BuscaRevisao}%");
            mCommand.Parameters.AddWithValue("@BuscaDescRevisao", $"%{BuscaDescRevisao}%");
            mCommand.Parameters.AddWithValue("@BuscaFamiliaProd", $"%{BuscaFamiliaProd}%");
            mCommand.Parameters.AddWithValue("@BuscaAutor", $"%{BuscaAutor}%");
        }

        // Conta o total de registros da consulta paginada (mesmos JOINs e WHERE da lista).
        public int consultaAddArquivoCount(string filtro, string BuscaCodProdFabricante, string BuscaCodDesenho, string BuscaCodProdFabricanteSec, string BuscaCodProdCliente, string BuscaCliente, string BuscaDescricao, string BuscaMaterial, string BuscaTipoDesenho, string BuscaRevisao, string BuscaDescRevisao, string BuscaFamiliaProd, string BuscaAutor, int buscaIdTipoArquivo = 0)
        {
            // Returns 0 when the query fails or returns nothing; callers therefore see an error
            // and an empty result as the same count.
            int qnt = 0;
            string CONSULTA = "SELECT COUNT(*) "
                + MontarJoinsConsultaAddArquivo()
                + MontarWhereConsultaAddArquivo(filtro, BuscaCodProdFabricante, BuscaCodDesenho, BuscaCodProdFabricanteSec, BuscaCodProdCliente, BuscaCliente, BuscaDescricao, BuscaMaterial, BuscaTipoDesenho, BuscaRevisao, BuscaDescRevisao, BuscaFamiliaProd, BuscaAutor, buscaIdTipoArquivo);

            try
            {
                NpgsqlCommand cmdTotal = new NpgsqlCommand(CONSULTA);
                cmdTotal.Connection = mConexion.getConexionPostgreSQL();
                AdicionarParametrosConsultaAddArquivo(cmdTotal, filtro, BuscaCodProdFabricante, BuscaCodDesenho, BuscaCodProdFabricanteSec, BuscaCodProdCliente, BuscaCliente, BuscaDescricao, BuscaMaterial, BuscaTipoDesenho, BuscaRevisao, BuscaDescRevisao, BuscaFamiliaProd, BuscaAutor, buscaIdTipoArquivo);
                object scalar = cmdTotal.ExecuteScalar();
                // COUNT(*) always returns one row, but the null and DBNull checks keep the default
                // 0 if no value comes back.
                if (scalar != null && scalar != DBNull.Value) qnt = Convert.ToInt32(scalar);
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return qnt;
        }

        // Cancela no servidor a consulta paginada em andamento (exposta em _comandoPaginadoAtual),
        // para que uma troca de página ou de filtro não deixe a consulta anterior rodando.
        public void CancelarConsultaPaginadaAtual()
        {
            // Called from outside the running query to stop it, so that a page or filter change
            // does not wait for the previous read to finish.
            try
            {
                // The volatile field is copied once into a local, so the null check and the Cancel
                // call use the same command even if the query's finally clears the field in
                // between.
                Npgsql.NpgsqlCommand cmd = _comandoPaginadoAtual;
                if (cmd != null)
                {
                    // If no query is running the field is null and nothing happens; failures while
                    // cancelling are only written to the console.
                    cmd.Cancel(); // dispara o CancelRequest ao servidor (seguro de qualquer thread)
                }
            }
            catch (Exception ex)
            {
                // Cancelamento é best-effort: se a query já concluiu ou a conexão sumiu, ignora.
                System.Console.WriteLine("Falha ao cancelar consulta paginada de arquivo: " + ex.Message);
            }
        }

        // Lê do servidor apenas as linhas da página pedida (LIMIT/OFFSET).
        public List<GetSetGlobal> consultaAddArquivoPaginado(int offset, int limit, string filtro, string BuscaCodProdFabricante, string BuscaCodDesenho, string BuscaCodProdFabricanteSec, string BuscaCodProdCliente, string BuscaCliente, string BuscaDescricao, string BuscaMaterial, string BuscaTipoDesenho, string BuscaRevisao, string BuscaDescRevisao, string BuscaFamiliaProd, string BuscaAutor, int buscaIdTipoArquivo = 0)
        {
            // Reads one page with the shared JOIN and WHERE text, ordered by id descending. With
            // offset 40 and limit 20 it returns rows 41 to 60 of the sorted result.
            List<GetSetGlobal> resultado = new List<GetSetGlobal>();
            // The column list matches what consultaAsync reads, except for
            // dt.arquivo_fk_id_login_senha, which is selected here only under the alias
            // idRegistradorArquivo.
            string CONSULTA = "SELECT "
                + " dt.id_arquivo, cli.cli_nome, tide.tide_nome, tima.tima_nome, fprod.fprod_nome, mp.mp_nome, "
                + " dt.arquivo_fk_id_company, dt.arquivo_descricao_produto, dt.arquivo_codigo_arquivo, dt.arquivo_revisao, "
                + " dt.arquivo_revisao_produto, "
                + " dt.arquivo_data_revisao, dt.arquivo_revisao_descricao, dt.arquivo_comentario, dt.arquivo_peso_produto_kg, "
                + " p.pessoa_nome AS autorNome, p.pessoa_sobrenome AS autorSobrenome, "
                + " p1.pessoa_nome AS revisadoNome, p1.pessoa_sobrenome AS revisadoSobrenome, "
                + " p2.pessoa_nome AS aprovadoNome, p2.pessoa_sobrenome AS aprovadoSobrenome, "
                + " p3.pessoa_nome AS nomeRegistrador, p3.pessoa_sobrenome AS sobrenomeRegistrador, p3.pessoa_email AS emailRegistrador, "
                + " dt.arquivo_full_path_arquivo, dt.arquivo_nome_arquivo, dt.arquivo_tamanho_arquivo, "
                + " dt.arquivo_fk_id_cliente, dt.arquivo_fk_id_tipo_arquivo, dt.arquivo_fk_id_codigo_produto, "
                + " dt.arquivo_fk_id_tipo_maquina, dt.arquivo_fk_id_familia_produto, dt.arquivo_fk_id_material_produto_fabricante, "
                + " dt.arquivo_fk_id_autor, dt.arquivo_fk_id_revisado_por, dt.arquivo_fk_id_aprovado_por, "
                + " dt.arquivo_ativo, dt.arquivo_excluir, dt.arquivo_upload_crypto, "
                + " dt.arquivo_fk_id_login_senha AS idRegistradorArquivo, dt.arquivo_stop_download, dt.arquivo_contador_alteracao, dt.arquivo_timestamp, "
                + " cp.cp_codigo_produto_1, cp.cp_codigo_produto_3, cp.cp_codigo_produto_4, cp.cp_codigo_produto_5, cp.cp_codigo_produto_2, "
                + " rpp.rpp_id_area_acesso, aa.aa_nome, rpp.rpp_id_posto_acesso, pa.pa_nome, "
                + " fm.id_familia_maquina, fm.fmaq_nome "
                + MontarJoinsConsultaAddArquivo()
                + MontarWhereConsultaAddArquivo(filtro, BuscaCodProdFabricante, BuscaCodDesenho, BuscaCodProdFabricanteSec, BuscaCodProdCliente, BuscaCliente, BuscaDescricao, BuscaMaterial, BuscaTipoDesenho, BuscaRevisao, BuscaDescRevisao, BuscaFamiliaProd, BuscaAutor, buscaIdTipoArquivo)
                + " ORDER BY dt.id_arquivo DESC LIMIT @limit OFFSET @offset ";

            NpgsqlDataReader SQLDR = null;
            try
            {
                NpgsqlCommand sqlComand = new NpgsqlCommand(CONSULTA);
                sqlComand.Connection = mConexion.getConexionPostgreSQL();
                AdicionarParametrosConsultaAddArquivo(sqlComand, filtro, BuscaCodProdFabricante, BuscaCodDesenho, BuscaCodProdFabricanteSec, BuscaCodProdCliente, BuscaCliente, BuscaDescricao, BuscaMaterial, BuscaTipoDesenho, BuscaRevisao, BuscaDescRevisao, BuscaFamiliaProd, BuscaAutor, buscaIdTipoArquivo);
                sqlComand.Parameters.AddWithValue("@limit", limit);
                sqlComand.Parameters.AddWithValue("@offset", offset);
                // The command is published before ExecuteReader, so CancelarConsultaPaginadaAtual
                // can reach it while the server is still working.
                _comandoPaginadoAtual = sqlComand; // expõe para CancelarConsultaPaginadaAtual() abortar no servidor
                // A cancelled query ends here or during Read with the PostgresException handled
                // below, leaving the list empty or partial.
                SQLDR = sqlComand.ExecuteReader();

                int id_arquivo_ = SQLDR.GetOrdinal("id_arquivo");
                int cli_nome_ = SQLDR.GetOrdinal("cli_nome");
                int tide_nome_ = SQLDR.GetOrdinal("tide_nome");
                int tima_nome_ = SQLDR.GetOrdinal("tima_nome");
                int fprod_nome_ = SQLDR.GetOrdinal("fprod_nome");
                int mp_nome_ = SQLDR.GetOrdinal("mp_nome");
                int arquivo_fk_id_company_ = SQLDR.GetOrdinal("arquivo_fk_id_company");
                int arquivo_descricao_produto_ = SQLDR.GetOrdinal("arquivo_descricao_produto");
                int arquivo_codigo_arquivo_ = SQLDR.GetOrdinal("arquivo_codigo_arquivo");
                int arquivo_revisao_ = SQLDR.GetOrdinal("arquivo_revisao");
                int arquivo_revisao_produto_ = SQLDR.GetOrdinal("arquivo_revisao_produto");
                int arquivo_data_revisao_ = SQLDR.GetOrdinal("arquivo_data_revisao");
                int arquivo_revisao_descricao_ = SQLDR.GetOrdinal("arquivo_revisao_descricao");
                int arquivo_comentario_ = SQLDR.GetOrdinal("arquivo_comentario");
                int arquivo_peso_produto_kg_ = SQLDR.GetOrdinal("arquivo_peso_produto_kg");
                int autorNome_ = SQLDR.GetOrdinal("autorNome");
                int autorSobrenome_ = SQLDR.GetOrdinal("autorSobrenome");
                int revisadoNome_ = SQLDR.GetOrdinal("revisadoNome");
                int revisadoSobrenome_ = SQLDR.GetOrdinal("revisadoSobrenome");
                int aprovadoNome_ = SQLDR.GetOrdinal("aprovadoNome");
                int aprovadoSobrenome_ = SQLDR.GetOrdinal("aprovadoSobrenome");
                int nomeRegistrador_ = SQLDR.GetOrdinal("nomeRegistrador");
                int sobrenomeRegistrador_ = SQLDR.GetOrdinal("sobrenomeRegistrador");
                int emailRegistrador_ = SQLDR.GetOrdinal("emailRegistrador");
                int arquivo_full_path_arquivo_ = SQLDR.GetOrdinal("arquivo_full_path_arquivo");
                int arquivo_nome_arquivo_ = SQLDR.GetOrdinal("arquivo_nome_arquivo");
                int arquivo_tamanho_arquivo_ = SQLDR.GetOrdinal("arquivo_tamanho_arquivo");
                int arquivo_fk_id_cliente_ = SQLDR.GetOrdinal("arquivo_fk_id_cliente");
                int arquivo_fk_id_tipo_arquivo_ = SQLDR.GetOrdinal("arquivo_fk_id_tipo_arquivo");
                int arquivo_fk_id_codigo_produto_ = SQLDR.GetOrdinal("arquivo_fk_id_codigo_produto");
                int arquivo_fk_id_tipo_maquina_ = SQLDR.GetOrdinal("arquivo_fk_id_tipo_maquina");
                int arquivo_fk_id_familia_produto_ = SQLDR.GetOrdinal("arquivo_fk_id_familia_produto");
                int arquivo_fk_id_material_produto_fabricante_ = SQLDR.GetOrdinal("arquivo_fk_id_material_produto_fabricante");
                int arquivo_fk_id_autor_ = SQLDR.GetOrdinal("arquivo_fk_id_autor");
                int arquivo_fk_id_revisado_por_ = SQLDR.GetOrdinal("arquivo_fk_id_revisado_por");
                int arquivo_fk_id_aprovado_por_ = SQLDR.GetOrdinal("arquivo_fk_id_aprovado_por");
                int arquivo_ativo_ = SQLDR.GetOrdinal("arquivo_ativo");
                int arquivo_excluir_ = SQLDR.GetOrdinal("arquivo_excluir");
                int arquivo_upload_crypto_ = SQLDR.GetOrdinal("arquivo_upload_crypto");
                int idRegistradorArquivo_ = SQLDR.GetOrdinal("idRegistradorArquivo");
                int arquivo_stop_download_ = SQLDR.GetOrdinal("arquivo_stop_download");
                int arquivo_contador_alteracao_ = SQLDR.GetOrdinal("arquivo_contador_alteracao");
                int arquivo_timestamp_ = SQLDR.GetOrdinal("arquivo_timestamp");
                int cp_codigo_produto_1_ = SQLDR.GetOrdinal("cp_codigo_produto_1");
                int cp_codigo_produto_2_ = SQLDR.GetOrdinal("cp_codigo_produto_2");
                int cp_codigo_produto_3_ = SQLDR.GetOrdinal("cp_codigo_produto_3");
                int cp_codigo_produto_4_ = SQLDR.GetOrdinal("cp_codigo_produto_4");
                int cp_codigo_produto_5_ = SQLDR.GetOrdinal("cp_codigo_produto_5");
                int rpp_id_area_acesso_ = SQLDR.GetOrdinal("rpp_id_area_acesso");
                int aa_nome_ = SQLDR.GetOrdinal("aa_nome");
                int rpp_id_posto_acesso_ = SQLDR.GetOrdinal("rpp_id_posto_acesso");
                int pa_nome_ = SQLDR.GetOrdinal("pa_nome");
                int id_familia_maquina_ = SQLDR.GetOrdinal("id_familia_maquina");
                int fmaq_nome_ = SQLDR.GetOrdinal("fmaq_nome");

                // Same null handling and Active/Inactive mapping as consultaAsync, so both search
                // paths give the grid the same values for the same row.
                while (SQLDR.Read())
                {
                    GetSetGlobal item = new GetSetGlobal();
                    item.id_arquivo = SQLDR.IsDBNull(id_arquivo_) ? 0 : SQLDR.GetInt32(id_arquivo_);
                    item.cli_nome = SQLDR.IsDBNull(cli_nome_) ? "" : SQLDR.GetString(cli_nome_);
                    item.tide_nome = SQLDR.IsDBNull(tide_nome_) ? "" : SQLDR.GetString(tide_nome_);
                    item.tima_nome = SQLDR.IsDBNull(tima_nome_) ? "" : SQLDR.GetString(tima_nome_);
                    item.fprod_nome = SQLDR.IsDBNull(fprod_nome_) ? "" : SQLDR.GetString(fprod_nome_);
                    item.mp_nome = SQLDR.IsDBNull(mp_nome_) ? "" : SQLDR.GetString(mp_nome_);
                    item.arquivo_fk_id_company = SQLDR.IsDBNull(arquivo_fk_id_company_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_company_);
                    item.arquivo_descricao_produto = SQLDR.IsDBNull(arquivo_descricao_produto_) ? "" : SQLDR.GetString(arquivo_descricao_produto_);
                    item.arquivo_codigo_arquivo = SQLDR.IsDBNull(arquivo_codigo_arquivo_) ? "" : SQLDR.GetString(arquivo_codigo_arquivo_);
                    item.arquivo_revisao = SQLDR.IsDBNull(arquivo_revisao_) ? "" : SQLDR.GetString(arquivo_revisao_);
                    item.arquivo_revisao_produto = SQLDR.IsDBNull(arquivo_revisao_produto_) ? "" : SQLDR.GetString(arquivo_revisao_produto_);
                    if (!SQLDR.IsDBNull(arquivo_data_revisao_)) { item.arquivo_data_revisao = SQLDR.GetDateTime(arquivo_data_revisao_).ToString("dd/MM/yyyy"); } else { item.arquivo_data_revisao = ""; }
                    item.arquivo_revisao_descricao = SQLDR.IsDBNull(arquivo_revisao_descricao_) ? "" : SQLDR.GetString(arquivo_revisao_descricao_);
                    item.arquivo_comentario = SQLDR.IsDBNull(arquivo_comentario_) ? "" : SQLDR.GetString(arquivo_comentario_);
                    item.arquivo_peso_produto_kg = SQLDR.IsDBNull(arquivo_peso_produto_kg_) ? 0 : SQLDR.GetFloat(arquivo_peso_produto_kg_);
                    item.autorNome = SQLDR.IsDBNull(autorNome_) ? "" : SQLDR.GetString(autorNome_);
                    item.autorSobrenome = SQLDR.IsDBNull(autorSobrenome_) ? "" : SQLDR.GetString(autorSobrenome_);
                    item.revisadoNome = SQLDR.IsDBNull(revisadoNome_) ? "" : SQLDR.GetString(revisadoNome_);
                    item.revisadoSobrenome = SQLDR.IsDBNull(revisadoSobrenome_) ? "" : SQLDR.GetString(revisadoSobrenome_);
                    item.aprovadoNome = SQLDR.IsDBNull(aprovadoNome_) ? "" : SQLDR.GetString(aprovadoNome_);
                    item.aprovadoSobrenome = SQLDR.IsDBNull(aprovadoSobrenome_) ? "" : SQLDR.GetString(aprovadoSobrenome_);
                    item.nomeRegistrador = SQLDR.IsDBNull(nomeRegistrador_) ? "" : SQLDR.GetString(nomeRegistrador_);
                    item.sobrenomeRegistrador = SQLDR.IsDBNull(sobrenomeRegistrador_) ? "" : SQLDR.GetString(sobrenomeRegistrador_);
                    item.emailRegistrador = SQLDR.IsDBNull(emailRegistrador_) ? "" : SQLDR.GetString(emailRegistrador_);
                    item.arquivo_full_path_arquivo = SQLDR.IsDBNull(arquivo_full_path_arquivo_) ? "" : SQLDR.GetString(arquivo_full_path_arquivo_);
                    item.arquivo_nome_arquivo = SQLDR.IsDBNull(arquivo_nome_arquivo_) ? "" : SQLDR.GetString(arquivo_nome_arquivo_);
                    item.arquivo_tamanho_arquivo = SQLDR.IsDBNull(arquivo_tamanho_arquivo_) ? 0 : SQLDR.GetFloat(arquivo_tamanho_arquivo_);
                    item.arquivo_fk_id_cliente = SQLDR.IsDBNull(arquivo_fk_id_cliente_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_cliente_);
                    item.arquivo_fk_id_tipo_arquivo = SQLDR.IsDBNull(arquivo_fk_id_tipo_arquivo_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_tipo_arquivo_);
                    item.arquivo_fk_id_codigo_produto = SQLDR.IsDBNull(arquivo_fk_id_codigo_produto_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_codigo_produto_);
                    item.arquivo_fk_id_tipo_maquina = SQLDR.IsDBNull(arquivo_fk_id_tipo_maquina_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_tipo_maquina_);
                    item.arquivo_fk_id_familia_produto = SQLDR.IsDBNull(arquivo_fk_id_familia_produto_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_familia_produto_);
                    item.arquivo_fk_id_material_produto_fabricante = SQLDR.IsDBNull(arquivo_fk_id_material_produto_fabricante_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_material_produto_fabricante_);
                    item.arquivo_fk_id_autor = SQLDR.IsDBNull(arquivo_fk_id_autor_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_autor_);
                    item.arquivo_fk_id_revisado_por = SQLDR.IsDBNull(arquivo_fk_id_revisado_por_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_revisado_por_);
                    item.arquivo_fk_id_aprovado_por = SQLDR.IsDBNull(arquivo_fk_id_aprovado_por_) ? 0 : SQLDR.GetInt32(arquivo_fk_id_aprovado_por_);
                    if (!SQLDR.IsDBNull(arquivo_ativo_))
                    {
                        if (SQLDR.GetInt16(arquivo_ativo_) == 1)
                        {
                            item.arquivo_ativo = "Active";
                            item.arquivo_ativo_bd = 1;
                        }
                        else
                        {
                            item.arquivo_ativo = "Inactive";
                            item.arquivo_ativo_bd = 0;
                        }
                    }
                    else { item.arquivo_ativo = "Indefinido"; }
                    item.arquivo_excluir = SQLDR.IsDBNull(arquivo_excluir_) ? 0 : SQLDR.GetInt16(arquivo_excluir_);
                    item.arquivo_upload_crypto = !SQLDR.IsDBNull(arquivo_upload_crypto_) ? SQLDR.GetString(arquivo_upload_crypto_) : "";
                    item.idRegistradorArquivo = SQLDR.IsDBNull(idRegistradorArquivo_) ? 0 : SQLDR.GetInt32(idRegistradorArquivo_);
                    item.arquivo_stop_download = SQLDR.IsDBNull(arquivo_stop_download_) ? 0 : SQLDR.GetInt16(arquivo_stop_download_);
                    item.arquivo_contador_alteracao = !SQLDR.IsDBNull(arquivo_contador_alteracao_) ? SQLDR.GetInt32(arquivo_contador_alteracao_) : 0;
                    item.arquivo_timestamp = SQLDR.IsDBNull(arquivo_timestamp_) ? "" : SQLDR.GetDateTime(arquivo_timestamp_).ToString("yyyy-MM-dd HH:mm:ss");
                    item.cp_codigo_produto_1 = SQLDR.IsDBNull(cp_codigo_produto_1_) ? "" : SQLDR.GetString(cp_codigo_produto_1_);
                    item.cp_codigo_produto_2 = SQLDR.IsDBNull(cp_codigo_produto_2_) ? "" : SQLDR.GetString(cp_codigo_produto_2_);
                    item.cp_codigo_produto_3 = SQLDR.IsDBNull(cp_codigo_produto_3_) ? "" : SQLDR.GetString(cp_codigo_produto_3_);
                    item.cp_codigo_produto_4 = SQLDR.IsDBNull(cp_codigo_produto_4_) ? "" : SQLDR.GetString(cp_codigo_produto_4_);
                    item.cp_codigo_produto_5 = SQLDR.IsDBNull(cp_codigo_produto_5_) ? "" : SQLDR.GetString(cp_codigo_produto_5_);
                    item.rpp_id_area_acesso = SQLDR.IsDBNull(rpp_id_area_acesso_) ? 0 : SQLDR.GetInt32(rpp_id_area_acesso_);
                    item.aa_nome = SQLDR.IsDBNull(aa_nome_) ? "" : SQLDR.GetString(aa_nome_);
                    item.rpp_id_posto_acesso = SQLDR.IsDBNull(rpp_id_posto_acesso_) ? 0 : SQLDR.GetInt32(rpp_id_posto_acesso_);
                    item.pa_nome = SQLDR.IsDBNull(pa_nome_) ? "" : SQLDR.GetString(pa_nome_);
                    item.id_familia_maquina = SQLDR.IsDBNull(id_familia_maquina_) ? 0 : SQLDR.GetInt32(id_familia_maquina_);
                    item.fmaq_nome = SQLDR.IsDBNull(fmaq_nome_) ? "" : SQLDR.GetString(fmaq_nome_);

                    resultado.Add(item);
                }
                // The reader is closed before finally releases the connection.
                SQLDR.Close();
            }
            catch (PostgresException ex)
            {
                // Cancelamento deliberado (troca de página/filtro com a consulta anterior em
                // andamento): o servidor abortou a query já defasada. A página vazia que isso
                // gera é descartada pelo chamador; não é erro.
                if (ex.SqlState == "57014")
                {
                    // This SqlState is the one the cancellation path produces, so it is written to
                    // the console instead of being shown to the user; any other server error is
                    // shown.
                    System.Console.WriteLine("Consulta paginada de arquivo cancelada (carga obsoleta).");
                }
                else
                {
                    ErroHelper.Mostrar(ex);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                // Cleared in finally so that a later cancel request cannot reach a command that
                // has already finished.
                _comandoPaginadoAtual = null;
                mConexion.closeConexionPostgreSQL();
            }
            return resultado;
        }

        /// <summary>
        /// Lists active, non-deleted users of the logged-in company with their access group, area
        /// and post, sorted by first name. The INNER JOINs drop users who lack any of these
        /// records.
        /// </summary>
        public List<GetSetGlobal> consultaUsuario(string filtro)
        {
            int fExclui = 0;
            vGetSetConsultaUsuario = new List<GetSetGlobal>();
            int fAtivar = 1;
            // The base statement ends without a WHERE; the branch below appends the rest,
            // including the company, active and deleted filters.
            string SQL =
                        $"SELECT login_password.id_login_password, " +
                        $"login_password.lp_login, " +
                        $"login_password.lp_password, " +
                        $"pessoa.pessoa_nome, " +
                        $"pessoa.pessoa_sobrenome, " +
                        $"pessoa.pessoa_email, " +
                        $"grupo_acesso.id_grupo_acesso, " +
                        $"grupo_acesso.ga_nome, " +
                        $"grupo_acesso.ga_comentario, " +
                        $"login_password.lp_tipo_usuario, " +
                        $"area_acesso.id_area_acesso, " +
                        $"area_acesso.aa_nome, " +
                        $"area_acesso.aa_comentario, " +
                        $"posto_acesso.id_posto_acesso, " +
                        $"posto_acesso.pa_nome, " +
                        $"posto_acesso.pa_comentario, " +
                        $"login_password.lp_ts_salve, " +
                        $"login_password.lp_ativar, " +
                        $"login_password.lp_excluir, " +
                        $"login_password.lp_fk_id_company " +
                        $"FROM login_password " +
                        $"INNER JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso " +
                        $"INNER JOIN pessoa ON login_password.id_login_password = pessoa.fk_pessoa_id_login_password " +
                        $"INNER JOIN login_empresa ON login_password.lp_fk_id_company = login_empresa.logemp_fk_id_empresa AND login_password.id_login_password = login_empresa.logemp_fk_id_login_password " +
                        $"INNER JOIN area_acesso ON area_acesso.id_area_acesso = login_password.lp_fk_id_area_acesso " +
                        $"INNER JOIN posto_acesso ON posto_acesso.id_posto_acesso = login_password.lp_fk_id_posto_acesso " +
                       $"";
            NpgsqlDataReader SQLDR = null;
            try
            {
                // With a filter, one OR group over id, login, names, e-mail, group, area and post
                // is combined with AND with the company and status conditions.
                if (filtro != "")
                {
                    SQL += " WHERE " +
                        $" (CAST(login_password.id_login_password AS TEXT) LIKE @Filtro OR " +
                        $"login_password.lp_login LIKE @Filtro OR " +
                        $"pessoa.pessoa_nome LIKE @Filtro OR " +
                        $"pessoa.pessoa_sobrenome LIKE @Filtro OR " +
                        $"pessoa.pessoa_email LIKE @Filtro OR " +
                        $"grupo_acesso.ga_nome LIKE @Filtro OR " +
                        $"area_acesso.aa_nome LIKE @Filtro OR " +
                        $"posto_acesso.pa_nome LIKE @Filtro) " +
                        $"AND login_password.lp_fk_id_company = @idEmpresa " +
                        $"AND login_password.lp_ativar = @ativar " +
                        $" AND login_password.lp_excluir = @excluir " +
                        $" ORDER BY pessoa.pessoa_nome ASC";
                }
                else
                {
                    // Without a filter only the company and status conditions apply; @Filtro is
                    // still bound below but not referenced.
                    SQL += $"WHERE " +
                        $"login_password.lp_fk_id_company = @idEmpresa " +
                                        $"AND login_password.lp_ativar = @ativar " +
                                        $"AND login_password.lp_excluir = @excluir " +
                        $"ORDER BY pessoa.pessoa_nome ASC";
                }
                // @Filtro is bound as % + filter + %, so every search is a substring match.
                SQLDR = new NpgsqlCommand(SQL)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                       {
                            new NpgsqlParameter("@excluir", fExclui),
                            new NpgsqlParameter("@ativar", fAtivar),
                            new NpgsqlParameter("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                            new NpgsqlParameter("@Filtro", "%" + filtro + "%")
                       }
                }.ExecuteReader();

                GetSetGlobal vGetSetItens;

                int id_login_password_ = SQLDR.GetOrdinal("id_login_password");
                int lp_login_ = SQLDR.GetOrdinal("lp_login");
                int lp_password_ = SQLDR.GetOrdinal("lp_password");
                int pessoa_nome_ = SQLDR.GetOrdinal("pessoa_nome");
                int pessoa_sobrenome_ = SQLDR.GetOrdinal("pessoa_sobrenome");
                int pessoa_email_ = SQLDR.GetOrdinal("pessoa_email");
                int id_grupo_acesso_ = SQLDR.GetOrdinal("id_grupo_acesso");
                int ga_nome_ = SQLDR.GetOrdinal("ga_nome");
                int ga_comentario_ = SQLDR.GetOrdinal("ga_comentario");
                int lp_tipo_usuario_ = SQLDR.GetOrdinal("lp_tipo_usuario");
                int id_area_acesso_ = SQLDR.GetOrdinal("id_area_acesso");
                int aa_nome_ = SQLDR.GetOrdinal("aa_nome");
                int aa_comentario_ = SQLDR.GetOrdinal("aa_comentario");
                int id_posto_acesso_ = SQLDR.GetOrdinal("id_posto_acesso");
                int pa_nome_ = SQLDR.GetOrdinal("pa_nome");
                int pa_comentario_ = SQLDR.GetOrdinal("pa_comentario");
                int lp_ts_salve_ = SQLDR.GetOrdinal("lp_ts_salve");

                while (SQLDR.Read())
                {
                    vGetSetItens = new GetSetGlobal();
                    vGetSetItens.id_login_password = SQLDR.GetInt32(id_login_password_);
                    vGetSetItens.lp_login = SQLDR.GetString(lp_login_);
                    vGetSetItens.lp_password = SQLDR.GetString(lp_password_);
                    vGetSetItens.pessoa_nome = SQLDR.GetString(pessoa_nome_);
                    vGetSetItens.pessoa_sobrenome = SQLDR.GetString(pessoa_sobrenome_);
                    vGetSetItens.pessoa_email = SQLDR.GetString(pessoa_email_);
                    vGetSetItens.id_grupo_acesso = SQLDR.GetInt32(id_grupo_acesso_);
                    vGetSetItens.ga_nome = SQLDR.GetString(ga_nome_);
                    vGetSetItens.ga_comentario = SQLDR.GetString(ga_comentario_);
                    vGetSetItens.lp_tipo_usuario = SQLDR.GetInt32(lp_tipo_usuario_);
                    vGetSetItens.id_area_acesso = SQLDR.GetInt32(id_area_acesso_);
                    vGetSetItens.aa_nome = SQLDR.GetString(aa_nome_);
                    vGetSetItens.aa_comentario = SQLDR.GetString(aa_comentario_);
                    vGetSetItens.id_posto_acesso = SQLDR.GetInt32(id_posto_acesso_);
                    vGetSetItens.pa_nome = SQLDR.GetString(pa_nome_);
                    vGetSetItens.pa_comentario = SQLDR.GetString(pa_comentario_);
                    // The save timestamp is passed through Convert.ToString, so its text follows
                    // the current culture's date format.
                    vGetSetItens.lp_ts_salve = Convert.ToString(SQLDR.GetValue(lp_ts_salve_));

                    vGetSetConsultaUsuario.Add(vGetSetItens);

                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return vGetSetConsultaUsuario;
        }

        /// <summary>
        /// Sums the stored file sizes of every arquivo row of the company, including soft-deleted
        /// ones, since there is no filter on arquivo_excluir. The sum is treated as MB and returned
        /// in GB.
        /// </summary>
        public float consultaConsumoGBFTPEmpresa(int idEmpresa)
        {
            float total = 0;

            // SUM returns NULL when the company has no files; the check below keeps the total at 0
            // in that case.
            string SQL = "SELECT SUM(arquivo_tamanho_arquivo) FROM arquivo WHERE arquivo_fk_id_company = @idEmpresa";
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(SQL, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", idEmpresa);

                object scalar = cmd.ExecuteScalar();
                if (scalar != null && scalar != DBNull.Value)
                {
                    total = Convert.ToSingle(scalar);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao somar registros");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Divides by 1000, not 1024: 2500 MB is reported as 2.5 GB.
            return total / 1000; //Somando valor gerado pela consulta e dividido por 1000 para converter MB para GB
        }

        /// <summary>
        /// Reads the contracted storage in GB from the control database; with no matching row the
        /// SUM is NULL and 0 is returned.
        /// </summary>
        public float consultaConsumoGBFTPEmpresaServer(int idEmpresa)
        {
            float total = 0;

            // Sobre o banco siacontrole
            string SQL = "SELECT SUM(sca_armazenamento_gb_ftp) FROM sia_controle_acesso WHERE sca_id_empresa = @idEmpresa";
            try
            {
                // The command is disposed by the using block, and finally closes the control
                // connection even on error.
                using (NpgsqlCommand cmd = new NpgsqlCommand(SQL, mConexionSIAControle.getConexionPostgreControle()))
                {
                    cmd.Parameters.AddWithValue("@idEmpresa", idEmpresa);

                    object scalar = cmd.ExecuteScalar();
                    if (scalar != null && scalar != DBNull.Value)
                    {
                        total = Convert.ToSingle(scalar);
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao somar registros");
            }
            finally
            {
                mConexionSIAControle.closeConexionPostgreControle();
            }

            return total;
        }
        // Sobre o banco siaarquivo
        public float consultaConsumoGBFTPAnexosObservacao(int idEmpresa)
        {
            // Returns the GB of observation attachments computed by
            // AprovacaoConsumoFtp.SomaGbAnexos on this class's connection; an error is shown and
            // leaves 0.
            float total = 0f;

            // GB dos anexos de observação, calculado pela função compartilhada
            // AprovacaoConsumoFtp.SomaGbAnexos.
            try
            {
                // The null argument is passed in the position the other methods use for a
                // transaction, so no transaction is involved here; the double result is narrowed
                // to float.
                total = (float)AprovacaoConsumoFtp.SomaGbAnexos(mConexion.getConexionPostgreSQL(), null, idEmpresa);
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao somar o consumo dos anexos de observacao");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        /// <summary>
        /// Each of the three lookups opens and closes its own connection, so the check runs three
        /// separate queries. If a lookup fails it contributes 0.
        /// </summary>
        public bool verificaArmazenamentoGravarArquivoFTP(float arquivoGB)
        {
            // Consumo dos arquivos da empresa (tabela arquivo), em GB.
            float consumoGBFTPEmpresaDataBase = consultaConsumoGBFTPEmpresa(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            // Armazenamento contratado no servidor: sca_armazenamento_gb_ftp.
            float consumoGBFTPEmpresaDataBaseServer = consultaConsumoGBFTPEmpresaServer(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            // GB dos anexos de observação.
            float consumoGBAnexoObservacao = consultaConsumoGBFTPAnexosObservacao(gv.GlobalVariables.g_LoginPasswordIdEmpresa);

            // The upload is allowed when the contracted GB are at least files + attachments + the
            // new file. With 4.5 GB of files, 0.3 GB of attachments and a 0.2 GB file the total is
            // 5.0, so a 5 GB contract still allows it, because the comparison is >=.
            bool retorno = false;

            // Total = arquivos + anexos + arquivo atual, tudo em GB.
            float comparaTamanhoArquivo = consumoGBFTPEmpresaDataBase + consumoGBAnexoObservacao + arquivoGB;

            // Se o armazenamento do servidor for maior ou igual ao total com o que está sendo enviado
            if (consumoGBFTPEmpresaDataBaseServer >= comparaTamanhoArquivo)
            {
                retorno = true;
            }
            else
            {
                retorno = false;
            }
            return retorno;
        }


        /// <summary>
        /// Builds the storage usage text from the same three lookups as
        /// verificaArmazenamentoGravarArquivoFTP, combining files and attachments into one
        /// consumption figure.
        /// </summary>
        public string calculaArmazenamentoFTP()
        {
            // Consumo dos arquivos da empresa (tabela arquivo), em GB.
            float consumoGBFTPEmpresaDataBase = consultaConsumoGBFTPEmpresa(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            // Armazenamento contratado no servidor: sca_armazenamento_gb_ftp.
            float consumoGBFTPEmpresaDataBaseServer = consultaConsumoGBFTPEmpresaServer(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            // GB dos anexos de observação.
            float consumoGBAnexoObservacao = consultaConsumoGBFTPAnexosObservacao(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            // Consumo total = arquivos + anexos.
            consumoGBFTPEmpresaDataBase = consumoGBFTPEmpresaDataBase + consumoGBAnexoObservacao;

            //calcula a porcentagem utilizada do armazenamento
            float calculaPorcentoEmPagamento = (consumoGBFTPEmpresaDataBase / consumoGBFTPEmpresaDataBaseServer) * 100;
            // The percentage is computed before rounding, from the unrounded values. With 2.4456
            // GB used out of 10 GB it is 24.456, shown as 24.5, with usage shown as 2.446 and the
            // contract as 10.
            consumoGBFTPEmpresaDataBase = (float)Math.Round(consumoGBFTPEmpresaDataBase, 3);
            consumoGBFTPEmpresaDataBaseServer = (float)Math.Round(consumoGBFTPEmpresaDataBaseServer, 1);
            calculaPorcentoEmPagamento = (float)Math.Round(calculaPorcentoEmPagamento, 1);
            // Formats the localized template frmAddArquivo_almacenamiento_fmt with percentage,
            // used GB and contracted GB as arguments 0, 1 and 2.
            return string.Format(LanguageManager.T("frmAddArquivo_almacenamiento_fmt"), calculaPorcentoEmPagamento, consumoGBFTPEmpresaDataBase, consumoGBFTPEmpresaDataBaseServer);
        }

        // Consulta de arquivos duplicados em alteração

        public bool fa_ConsultaArquivoDuplicadoEnAlteracao(int id_company, string revisao, int idDesenho, int idTipoDesenho, string codigoProdutoFabricante, string codigoProdutoCliente, string codigoProduto_3, string codigoProduto_4, string codigoProduto_5)
        {
            // Counts other files of the company with the same revision, file type and all five
            // product codes; the id_arquivo != check leaves out the file being edited, so it does
            // not count as its own duplicate.
            bool retorno = false;
            int contadorDesenhoDuplicado = 0;

            // The command is created and its parameters bound before the try block; only the
            // execution is covered by the error handling.
            NpgsqlCommand sqlComand = new NpgsqlCommand("SELECT COUNT(*) FROM codigo_produto cp " +
                                                "INNER JOIN arquivo dt ON cp.cp_id_codigo_produto = dt.arquivo_fk_id_codigo_produto " +
                                                "WHERE dt.arquivo_fk_id_company = @id_company AND dt.arquivo_revisao = @revisao " +
                                                "AND dt.id_arquivo != @idDesenho AND dt.arquivo_fk_id_tipo_arquivo = @idTipoDesenho AND cp.cp_codigo_produto_1 = @codigoProdutoFabricante " +
                                                "AND cp.cp_codigo_produto_2 = @codigoProdutoCliente AND cp.cp_codigo_produto_3 = @codigoProduto_3 AND cp.cp_codigo_produto_4 = @codigoProduto_4 " +
                                                "AND cp.cp_codigo_produto_5 = @codigoProduto_5", mConexion.getConexionPostgreSQL());
            sqlComand.Parameters.AddWithValue("@id_company", id_company);
            sqlComand.Parameters.AddWithValue("@revisao", revisao);
            sqlComand.Parameters.AddWithValue("@idDesenho", idDesenho);
            sqlComand.Parameters.AddWithValue("@idTipoDesenho", idTipoDesenho);
            sqlComand.Parameters.AddWithValue("@codigoProdutoFabricante", codigoProdutoFabricante);
            sqlComand.Parameters.AddWithValue("@codigoProdutoCliente", codigoProdutoCliente);
            sqlComand.Parameters.AddWithValue("@codigoProduto_3", codigoProduto_3);
            sqlComand.Parameters.AddWithValue("@codigoProduto_4", codigoProduto_4);
            sqlComand.Parameters.AddWithValue("@codigoProduto_5", codigoProduto_5);
            try
            {
                contadorDesenhoDuplicado = Convert.ToInt32(sqlComand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro 2 ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Any count above 0 means a duplicate. A failed query leaves the count at 0 and
            // therefore reports no duplicate.
            if (contadorDesenhoDuplicado > 0)
            {
                retorno = true;
            }
            return retorno;
        }

        public bool fa_ConsultaArquivoDuplicadoEnAdicao(int id_company, string revisao, int idTipoDesenho, string codigoProdutoFabricante, string codigoProdutoCliente)
        {
            // Insert-time check: compares only revision, file type and the first two product
            // codes, so it matches more widely than the edit check, which also compares codes 3 to
            // 5.
            bool retorno = false;
            int contadorDesenhoDuplicado = 0;

            NpgsqlCommand sqlComand = new NpgsqlCommand("SELECT COUNT(*) FROM codigo_produto cp " +
                                                "INNER JOIN arquivo dt ON cp.cp_id_codigo_produto = dt.arquivo_fk_id_codigo_produto " +
                                                "WHERE dt.arquivo_fk_id_company = @id_company AND dt.arquivo_revisao = @revisao " +
                                                "AND dt.arquivo_fk_id_tipo_arquivo = @idTipoDesenho AND cp.cp_codigo_produto_1 = @codigoProdutoFabricante " +
                                                "AND cp.cp_codigo_produto_2 = @codigoProdutoCliente ", mConexion.getConexionPostgreSQL());
            sqlComand.Parameters.AddWithValue("@id_company", id_company);
            sqlComand.Parameters.AddWithValue("@revisao", revisao);
            sqlComand.Parameters.AddWithValue("@idTipoDesenho", idTipoDesenho);
            sqlComand.Parameters.AddWithValue("@codigoProdutoFabricante", codigoProdutoFabricante);
            sqlComand.Parameters.AddWithValue("@codigoProdutoCliente", codigoProdutoCliente);
            try
            {
                contadorDesenhoDuplicado = Convert.ToInt32(sqlComand.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro 3 ao verificar valor no banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Like the edit check, an error leaves the count at 0 and the method returns false.
            if (contadorDesenhoDuplicado > 0)
            {
                retorno = true;
            }
            return retorno;
        }

        /// <summary>
        /// Sends one plain-text message to a single address. The SMTP host comes from the SmtpHost
        /// entry of the application settings, the sender address doubles as the login name, and SSL
        /// is always on.
        /// </summary>
        public async Task enviaEmailIndividualAsync(int port, string from, string toAddress, string subject, string content, string password)
        {
            try
            {
                MailMessage mail = new MailMessage();
                // Neither the message nor the client is disposed in this method.
                SmtpClient smtpClient = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"]);

                mail.From = new MailAddress(from);
                mail.To.Add(toAddress);
                mail.Subject = subject;
                mail.Body = content;

                smtpClient.Port = port;
                smtpClient.Credentials = new NetworkCredential(from, password);
                smtpClient.EnableSsl = true;
                await smtpClient.SendMailAsync(mail);
                // Success is confirmed with a message box, so this method expects a UI context;
                // failures of any type are shown through ErroHelper.Mostrar and not rethrown.
                MessageBox.Show(LanguageManager.T("Email Sent Successfully"));
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex);
            }
        }

        /// <summary>
        /// Sends one message to all recipients with the same host, port and SSL setup as the
        /// single-address method; message and client are disposed by the using blocks.
        /// </summary>
        public async Task enviaEmailMultiploAsync(int port, string from, List<string> toAddresses, string subject, string content, string password)
        {
            try
            {
                using (MailMessage mm = new MailMessage())
                using (SmtpClient sc = new SmtpClient(System.Configuration.ConfigurationManager.AppSettings["SmtpHost"]))
                {
                    mm.From = new MailAddress(from);

                    // Every address goes into the To header of one message, so each recipient sees
                    // the whole list. An invalid address makes To.Add throw, and nothing is sent.
                    foreach (string toAddress in toAddresses)
                    {
                        mm.To.Add(toAddress);
                    }

                    mm.Subject = subject;
                    mm.Body = content;

                    sc.Port = port;
                    sc.Credentials = new NetworkCredential(from, password);
                    sc.EnableSsl = true;

                    await sc.SendMailAsync(mm);
                    // The confirmation appears once for the whole batch, after SendMailAsync
                    // completes.
                    MessageBox.Show(LanguageManager.T("Email Sent Successfully"));
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex);
            }
        }

        /// <summary>
        /// Adds one grid row for a file item. The object array must follow the grid's column order
        /// exactly, because values are placed by position and not by column name.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgv, GetSetGlobal vGetSetGItem)
        {
            // A call from another thread is marshalled to the grid's UI thread with Invoke, and
            // the early return keeps the row from being added twice.
            if (dgv.InvokeRequired)
            {
                dgv.Invoke(new Action(() => AdicionarLinhaAoDataGridView(dgv, vGetSetGItem)));
                return;
            }

            // Converte a data de revisão de yyyy-MM-dd para dd-MM-yyyy;
            // outros formatos seguem como estão.
            string stringFormatada = "";
            DateTime dataFormatada;
            // Only text in exact yyyy-MM-dd form is rewritten as dd-MM-yyyy, with the same day,
            // month and year. Values from consultaAsync and consultaAddArquivoPaginado are already
            // dd/MM/yyyy, fail this parse, and pass through unchanged.
            if (DateTime.TryParseExact(vGetSetGItem.arquivo_data_revisao, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dataFormatada))
            {
                // Converta a data para o formato desejado
                stringFormatada = dataFormatada.ToString("dd-MM-yyyy");
            }
            else
            {
                // Lida com o formato inválido ou outra situação de erro
                stringFormatada = vGetSetGItem.arquivo_data_revisao;
            }

            // The formatted date sits in the twentieth position, between arquivo_revisao and
            // arquivo_timestamp; moving a grid column requires moving its value here too.
            dgv.Rows.Add(new object[] {
                vGetSetGItem.tide_nome, vGetSetGItem.cp_codigo_produto_1, vGetSetGItem.cp_codigo_produto_2, vGetSetGItem.cp_codigo_produto_3, vGetSetGItem.cp_codigo_produto_4, vGetSetGItem.cp_codigo_produto_5,
                vGetSetGItem.arquivo_codigo_arquivo, vGetSetGItem.id_arquivo, vGetSetGItem.arquivo_fk_id_cliente, vGetSetGItem.cli_nome, vGetSetGItem.arquivo_fk_id_codigo_produto, vGetSetGItem.arquivo_fk_id_familia_produto, vGetSetGItem.fprod_nome,
                vGetSetGItem.arquivo_fk_id_material_produto_fabricante, vGetSetGItem.mp_nome, vGetSetGItem.arquivo_fk_id_tipo_maquina, vGetSetGItem.tima_nome, vGetSetGItem.arquivo_descricao_produto,
                vGetSetGItem.arquivo_revisao, stringFormatada,
                vGetSetGItem.arquivo_timestamp, vGetSetGItem.arquivo_revisao_descricao, vGetSetGItem.arquivo_comentario, vGetSetGItem.arquivo_peso_produto_kg, vGetSetGItem.arquivo_ativo,
                vGetSetGItem.arquivo_fk_id_tipo_arquivo, vGetSetGItem.fmaq_nome, vGetSetGItem.arquivo_fk_id_autor, vGetSetGItem.autorNome, vGetSetGItem.arquivo_fk_id_revisado_por, vGetSetGItem.revisadoNome,
                vGetSetGItem.arquivo_fk_id_aprovado_por, vGetSetGItem.aprovadoNome, vGetSetGItem.arquivo_full_path_arquivo, vGetSetGItem.arquivo_nome_arquivo, vGetSetGItem.arquivo_tamanho_arquivo,
                vGetSetGItem.arquivo_upload_crypto, vGetSetGItem.id_familia_maquina, vGetSetGItem.idRegistradorArquivo,
                vGetSetGItem.nomeRegistrador, vGetSetGItem.sobrenomeRegistrador, vGetSetGItem.emailRegistrador,
                vGetSetGItem.rpp_id_area_acesso, vGetSetGItem.aa_nome, vGetSetGItem.rpp_id_posto_acesso, vGetSetGItem.pa_nome,
                vGetSetGItem.arquivo_stop_download, vGetSetGItem.arquivo_contador_alteracao,
                vGetSetGItem.arquivo_ativo_bd, vGetSetGItem.arquivo_excluir,
                vGetSetGItem.arquivo_revisao_produto
            });

        }

        /// <summary>
        /// Returns the access area ids of the company in ascending order; on a database error it
        /// writes to the console and returns what was read, possibly nothing.
        /// </summary>
        public List<int> ObterListaRankingAreasAcesso()
        {
            List<int> listaRanking = new List<int>();
            // The company comes from g_LoginPasswordIdEmpresa, the same global used by the storage
            // checks, not from id_empresaUsuarioLogado as in the arquivo queries.
            string RODESQL = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";

            NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
            using (NpgsqlCommand command = new NpgsqlCommand(RODESQL, connection))
            {
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                try
                {
                    using (NpgsqlDataReader SQLDR = command.ExecuteReader())
                    {
                        // Cache do ordinal fora do loop: evita GetOrdinal por linha.
                        int ordIdArea = SQLDR.GetOrdinal("id_area_acesso");
                        while (SQLDR.Read())
                        {
                            listaRanking.Add(SQLDR.GetInt32(ordIdArea));
                        }
                    }
                }
                catch (NpgsqlException ex)
                {
                    Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }

            return listaRanking;
        }

        /// <summary>
        /// Returns the zero-based position of an area id in the ascending list of the company's
        /// areas, or -1 when it is not found or the query fails. For ids 4, 7 and 9, asking for 7
        /// returns 1.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1;
            string RODESQL = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
            NpgsqlCommand command = new NpgsqlCommand(RODESQL, connection);
            command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            try
            {
                NpgsqlDataReader SQLDR = command.ExecuteReader();
                int ordIdArea = SQLDR.GetOrdinal("id_area_acesso");
                int contador = 0;

                while (SQLDR.Read())
                {
                    // The loop stops at the first match, so the rows after it are not read.
                    if (SQLDR.GetInt32(ordIdArea) == id)
                    {
                        posicao = contador;
                        break;
                    }
                    contador++;
                }
                SQLDR.Close();
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // This method closes the connection object itself, and only if it is open, instead
                // of going through closeConexionPostgreSQL like the other methods.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            return posicao;
        }

        #endregion metodos
    }

}
