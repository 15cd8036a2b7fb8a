namespace LANLENOR.Visual
{
    /// <summary>
    /// Each public method gets a connection from mConexion and calls closeConexionPostgreSQL in its
    /// finally block. The private helpers take the caller's connection and transaction and never
    /// open, commit or close anything. Some queries filter by the idEmpresa argument and others by
    /// the global id_empresaUsuarioLogado value, so a caller that passes a different company gets
    /// checks that disagree with each other.
    /// </summary>
    internal class classTblAprovacaoArquivo
    {
        /// <summary>
        /// This is the only instance state. It is created once in the constructor and reused by
        /// every call, so each public method opens and closes through the same helper object.
        /// </summary>
        private readonly LANLENOR.BD.ConexionNpgsqlPostgreSQL mConexion;

        public classTblAprovacaoArquivo()
        {
            mConexion = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
        }

        /// <summary>
        /// Called from catch blocks only. A null transaction means getConexionPostgreSQL or
        /// BeginTransaction threw before the variable was assigned, so there is nothing to undo.
        /// </summary>
        private static void ReverterTransacaoComSeguranca(Npgsql.NpgsqlTransaction transacao)
        {
            if (transacao == null)
            {
                return;
            }

            // A failed rollback is logged and swallowed so it cannot replace the original
            // exception. The caller still returns its own Falha result.
            try
            {
                transacao.Rollback();
            }
            catch (System.Exception rollbackException)
            {
                LANLENOR.Class.ErroHelper.Registrar(
                    rollbackException,
                    "Erro ao reverter a transacao da gravacao com aprovacao");
            }
        }

        /// <summary>
        /// Bloqueia e revalida os registros que governam a revisao corretiva.
        /// Todas as verificacoes vem do PostgreSQL.
        /// </summary>
        private void ValidarEBloquearContextoCorretivo(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, AprovacaoNovaRevisaoContexto contexto, int idUsuario, int idEmpresa)
        {
            // The process, cycle and file rows are locked in that order, inside the caller's
            // transaction. The locks stay held until agregarComAprovacao commits or rolls back, so
            // the state checked below cannot change before the new cycle is written. Locals are
            // copied out of each reader before the next command runs, because the reader must be
            // closed before the connection can run another query.
            int idEmpresaProcesso;
            int idUsuarioProcesso;
            string estadoProcesso;
            // The company filter is in the WHERE clause. A process of another company therefore
            // looks exactly like a missing one and is reported as RegistroInexistente, not as a
            // company mismatch.
            using (Npgsql.NpgsqlCommand comandoProcesso = new Npgsql.NpgsqlCommand(
                @" SELECT aap_fk_id_company, aap_fk_id_solicitante, aap_estado
                   FROM public.arquivo_aprovacao_processo
                  WHERE id_arquivo_aprovacao_processo = @idProcesso
                    AND aap_fk_id_company = @idEmpresaLogada
                    FOR UPDATE", conexao))
            {
                comandoProcesso.Transaction = transacao;
                comandoProcesso.Parameters.Add(new Npgsql.NpgsqlParameter("@idProcesso", contexto.IdProcesso));
                comandoProcesso.Parameters.AddWithValue("@idEmpresaLogada", idEmpresa);
                using (Npgsql.NpgsqlDataReader reader = comandoProcesso.ExecuteReader())
                {
                    // Read() returning false means no row matched the id together with the
                    // company. The exception type carries a failure code that agregarComAprovacao
                    // turns into its return value.
                    if (!reader.Read())
                    {
                        throw new ContextoCorretivoInvalidoException(
                            FalhaContextoCorretivo.RegistroInexistente,
                            "Processo " + contexto.IdProcesso + " nao encontrado.");
                    }

                    idEmpresaProcesso = reader.GetInt32(reader.GetOrdinal("aap_fk_id_company"));
                    idUsuarioProcesso = reader.GetInt32(reader.GetOrdinal("aap_fk_id_solicitante"));
                    estadoProcesso = reader.GetString(reader.GetOrdinal("aap_estado"));
                }
            }

            int idProcessoCiclo;
            int idArquivoCiclo;
            string estadoCiclo;
            // Unlike the other two lookups, this one has no company filter. The cycle is tied back
            // to the request later by comparing aac_fk_id_processo and aac_fk_id_arquivo with the
            // context ids.
            using (Npgsql.NpgsqlCommand comandoCiclo = new Npgsql.NpgsqlCommand(
                @" SELECT aac_fk_id_processo, aac_fk_id_arquivo, aac_estado
                   FROM public.arquivo_aprovacao_ciclo
                  WHERE id_arquivo_aprovacao_ciclo = @idCiclo
                    FOR UPDATE", conexao))
            {
                comandoCiclo.Transaction = transacao;
                comandoCiclo.Parameters.Add(new Npgsql.NpgsqlParameter("@idCiclo", contexto.IdCicloObservado));
                using (Npgsql.NpgsqlDataReader reader = comandoCiclo.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new ContextoCorretivoInvalidoException(
                            FalhaContextoCorretivo.RegistroInexistente,
                            "Ciclo " + contexto.IdCicloObservado + " nao encontrado.");
                    }

                    idProcessoCiclo = reader.GetInt32(reader.GetOrdinal("aac_fk_id_processo"));
                    idArquivoCiclo = reader.GetInt32(reader.GetOrdinal("aac_fk_id_arquivo"));
                    estadoCiclo = reader.GetString(reader.GetOrdinal("aac_estado"));
                }
            }

            int idEmpresaArquivo;
            int excluido;
            string estadoAprovacao;
            string estadoLiberacao;
            int obsoleto;
            // GetInt32 and GetString are used without IsDBNull checks, so a NULL in any of these
            // five columns throws a plain exception. agregarComAprovacao then reports that as
            // FalhaTecnica rather than as a context code.
            using (Npgsql.NpgsqlCommand comandoArquivo = new Npgsql.NpgsqlCommand(
                @" SELECT arquivo_fk_id_company, arquivo_excluir, arquivo_estado_aprovacao,
                         arquivo_estado_liberacao, arquivo_revisao_obsoleta
                   FROM public.arquivo
                  WHERE id_arquivo = @idArquivo
                    AND arquivo_fk_id_company = @idEmpresaLogada
                    FOR UPDATE", conexao))
            {
                comandoArquivo.Transaction = transacao;
                comandoArquivo.Parameters.Add(new Npgsql.NpgsqlParameter("@idArquivo", contexto.IdArquivoObservado));
                comandoArquivo.Parameters.AddWithValue("@idEmpresaLogada", idEmpresa);
                using (Npgsql.NpgsqlDataReader reader = comandoArquivo.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new ContextoCorretivoInvalidoException(
                            FalhaContextoCorretivo.RegistroInexistente,
                            "Arquivo " + contexto.IdArquivoObservado + " nao encontrado.");
                    }

                    idEmpresaArquivo = reader.GetInt32(reader.GetOrdinal("arquivo_fk_id_company"));
                    excluido = reader.GetInt32(reader.GetOrdinal("arquivo_excluir"));
                    estadoAprovacao = reader.GetString(reader.GetOrdinal("arquivo_estado_aprovacao"));
                    estadoLiberacao = reader.GetString(reader.GetOrdinal("arquivo_estado_liberacao"));
                    obsoleto = reader.GetInt32(reader.GetOrdinal("arquivo_revisao_obsoleta"));
                }
            }

            // O processo nao pode ter ciclo pendente e o ciclo observado nao pode ter filho.
            bool cicloTemPendente = ExisteRegistro(conexao, transacao,
                @" SELECT 1 FROM public.arquivo_aprovacao_ciclo
                   WHERE aac_fk_id_processo = @id
                     AND aac_estado IN ('AGUARDANDO_ARMAZENAMENTO','PREPARADO','ATIVO')",
                "@id", contexto.IdProcesso);
            // InserirCiclo stores the observed cycle in aac_fk_id_ciclo_anterior of every
            // corrective cycle it writes. Any row pointing back at the observed cycle therefore
            // means a revision was already written from it. This flag goes to the classifier on
            // its own, not inside contextoCorretivoValido.
            bool cicloJaFoiRecusado = ExisteRegistro(conexao, transacao,
                @" SELECT 1 FROM public.arquivo_aprovacao_ciclo
                   WHERE aac_fk_id_ciclo_anterior = @id",
                "@id", contexto.IdCicloObservado);

            // All nine conditions must hold, and each string is compared exactly and
            // case-sensitively. Example: process EM_CORRECAO, cycle OBSERVADO and matching ids,
            // but a file whose arquivo_revisao_obsoleta is 0. The result is false, and so is any
            // pending cycle still in AGUARDANDO_ARMAZENAMENTO, PREPARADO or ATIVO.
            bool contextoCorretivoValido =
                string.Equals(estadoProcesso, "EM_CORRECAO", System.StringComparison.Ordinal) &&
                string.Equals(estadoCiclo, "OBSERVADO", System.StringComparison.Ordinal) &&
                idProcessoCiclo == contexto.IdProcesso &&
                idArquivoCiclo == contexto.IdArquivoObservado &&
                excluido == 0 &&
                string.Equals(estadoAprovacao, "OBSERVADO", System.StringComparison.Ordinal) &&
                string.Equals(estadoLiberacao, "BLOQUEADO", System.StringComparison.Ordinal) &&
                obsoleto == 1 &&
                !cicloTemPendente;

            // Both the process and the file must belong to the caller's company, and only the user
            // who requested the process may submit the correction.
            bool usuarioECompanyCoerentes =
                idEmpresaProcesso == idEmpresa &&
                idEmpresaArquivo == idEmpresa &&
                idUsuarioProcesso == idUsuario;

            // The three checks are folded into one code by AprovacaoCorrecaoCalculos, with a
            // literal true as the first argument. Any result other than Nenhuma aborts the write.
            FalhaContextoCorretivo falha = AprovacaoCorrecaoCalculos.ClassificarFalhaCorretiva(
                true,
                usuarioECompanyCoerentes,
                contextoCorretivoValido,
                cicloJaFoiRecusado);

            // The exception carries the code, and agregarComAprovacao returns it through
            // AprovacaoGravacaoInicial.Falha. The message text is only for the log.
            if (falha != FalhaContextoCorretivo.Nenhuma)
            {
                throw new ContextoCorretivoInvalidoException(
                    falha,
                    "Contexto corretivo recusado. Processo=" + contexto.IdProcesso +
                    ", Ciclo=" + contexto.IdCicloObservado +
                    ", Arquivo=" + contexto.IdArquivoObservado +
                    ", Codigo=" + falha);
            }
        }

        /// <summary>
        /// Returns true as soon as the query yields one row; only the first row is read. The
        /// command is bound to the transaction, so it also sees rows this transaction has already
        /// written.
        /// </summary>
        private static bool ExisteRegistro(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, string sql, string nomeParametro, int valor)
        {
            using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new Npgsql.NpgsqlParameter(nomeParametro, valor));
                using (Npgsql.NpgsqlDataReader reader = comando.ExecuteReader())
                {
                    return reader.Read();
                }
            }
        }

        /// <summary>
        /// Grava arquivo + processo + ciclo + grupos em UMA transação.
        /// Se qualquer INSERT falhar, a transação faz rollback.
        /// </summary>
        public AprovacaoGravacaoInicial agregarComAprovacao(
            LANLENOR.GetSetManagement.GetSetGlobal elementList,
            System.Collections.Generic.List<int> idsGrupos,
            string hash,
            AprovacaoNovaRevisaoContexto contextoRevisao,
            AprovacaoNovoProcessoContexto contextoProcesso,
            int idUsuario,
            int idEmpresa)
        {
            // Passing 0 as idListaArquivo makes InserirArquivosDaLista return at its first check.
            // A submission through this overload is therefore never linked to a file list.
            return agregarComAprovacao(
                elementList, idsGrupos, hash, contextoRevisao, contextoProcesso, idUsuario, idEmpresa,
                0, null);
        }

        /// <summary>
        /// Links the new file row to a list and then writes one arquivo_lista_item row per item.
        /// Both steps run in the caller's transaction, so a failure here also undoes the file
        /// insert.
        /// </summary>
        private void InserirArquivosDaLista(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, int idArquivo, int idListaArquivo, System.Collections.Generic.List<ItemArquivoParaGravar> itensDaLista, int idUsuario)
        {
            // A non-positive id skips everything, including the list link. With idArquivo 15 and
            // idListaArquivo 0, nothing is written.
            if (idArquivo <= 0 || idListaArquivo <= 0)
            {
                return;
            }
            // The company filter of this UPDATE comes from the global id_empresaUsuarioLogado
            // value, not from the idEmpresa that agregarComAprovacao received. The row count is
            // not checked.
            using (Npgsql.NpgsqlCommand comandoVinculo = new Npgsql.NpgsqlCommand(
                @" UPDATE public.arquivo
                      SET arquivo_fk_id_lista_arquivo = @idLista
                    WHERE id_arquivo = @idArquivo
                      AND arquivo_fk_id_company = @idEmpresaLogada", conexao))
            {
                comandoVinculo.Transaction = transacao;
                comandoVinculo.Parameters.AddWithValue("@idLista", idListaArquivo);
                comandoVinculo.Parameters.AddWithValue("@idArquivo", idArquivo);
                comandoVinculo.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                comandoVinculo.ExecuteNonQuery();
            }
            // With a null or empty item list, the file keeps its list link but gets no item rows.
            if (itensDaLista == null || itensDaLista.Count == 0)
            {
                return;
            }
            foreach (LANLENOR.Visual.ItemArquivoParaGravar itemLista in itensDaLista)
            {
                // An item that hits uq_arquivo_lista_item updates the existing row instead of
                // failing. If the same item appears twice in itensDaLista, the values of the later
                // one are what remain.
                using (Npgsql.NpgsqlCommand comandoLista = new Npgsql.NpgsqlCommand(
                    @" INSERT INTO public.arquivo_lista_item
                         (ali_fk_id_arquivo, ali_fk_id_lista_arquivo_item, ali_nome_arquivo,
                          ali_full_path_arquivo, ali_tamanho_arquivo, ali_upload_crypto,
                          ali_hash_sha256, ali_fk_id_usuario)
                       VALUES (@idArquivo, @idItem, @nome, @fullPath, @tamanho, @crypto, @hash, @idGravador)
                       ON CONFLICT ON CONSTRAINT uq_arquivo_lista_item
                       DO UPDATE SET
                         ali_nome_arquivo      = EXCLUDED.ali_nome_arquivo,
                         ali_full_path_arquivo = EXCLUDED.ali_full_path_arquivo,
                         ali_tamanho_arquivo   = EXCLUDED.ali_tamanho_arquivo,
                         ali_upload_crypto     = EXCLUDED.ali_upload_crypto,
                         ali_hash_sha256       = EXCLUDED.ali_hash_sha256,
                         ali_fk_id_usuario     = EXCLUDED.ali_fk_id_usuario", conexao))
                {
                    comandoLista.Transaction = transacao;
                    comandoLista.Parameters.AddWithValue("@idArquivo", idArquivo);
                    comandoLista.Parameters.AddWithValue("@idItem", itemLista.IdListaArquivoItem);
                    // Null text fields are stored as empty strings. The hash is the exception:
                    // null or empty becomes SQL NULL, so a missing hash is not stored as an empty
                    // string.
                    comandoLista.Parameters.AddWithValue("@nome", itemLista.NomeArquivo ?? "");
                    comandoLista.Parameters.AddWithValue("@fullPath", itemLista.CaminhoLocal ?? "");
                    comandoLista.Parameters.AddWithValue("@tamanho", itemLista.TamanhoMb);
                    comandoLista.Parameters.AddWithValue("@crypto", itemLista.UploadCrypto ?? "");
                    comandoLista.Parameters.AddWithValue("@hash",
                        string.IsNullOrEmpty(itemLista.HashSha256) ? (object)System.DBNull.Value : itemLista.HashSha256);
                    comandoLista.Parameters.AddWithValue("@idGravador", idUsuario);
                    comandoLista.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The steps run in a fixed order inside one transaction: validate the submitter and
        /// groups, lock and revalidate the corrective context, insert the file, list and group
        /// links, resolve or create the process, insert the cycle, then create groups and
        /// responsibilities. Nothing becomes visible to other sessions until the single Commit.
        /// </summary>
        public AprovacaoGravacaoInicial agregarComAprovacao(
            LANLENOR.GetSetManagement.GetSetGlobal elementList,
            System.Collections.Generic.List<int> idsGrupos,
            string hash,
            AprovacaoNovaRevisaoContexto contextoRevisao,
            AprovacaoNovoProcessoContexto contextoProcesso,
            int idUsuario,
            int idEmpresa,
            int idListaArquivo,
            System.Collections.Generic.List<ItemArquivoParaGravar> itensDaLista)
        {
            AprovacaoGravacaoInicial resultado = new AprovacaoGravacaoInicial();
            // Duplicates are removed before any use. Example: [3, 3, 5] becomes [3, 5].
            // ValidarContextoDaSubmissao compares a COUNT(*) of distinct rows with the list
            // length, so a list of [3, 3] would count 1 against 2 and be rejected.
            System.Collections.Generic.List<int> grupos = idsGrupos != null
                ? System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(idsGrupos))
                : new System.Collections.Generic.List<int>();

            Npgsql.NpgsqlConnection conexao = null;
            Npgsql.NpgsqlTransaction transacao = null;
            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                // Every later step is bound to this transaction, and the finally block disposes it
                // on every path.
                transacao = conexao.BeginTransaction();

                // Runs before any insert, so a rejected user, company or group throws before the
                // first row is written.
                ValidarContextoDaSubmissao(conexao, transacao, grupos, idUsuario, idEmpresa);
                if (contextoRevisao != null)
                {
                    // Only corrective revisions take this path. It locks the process, observed
                    // cycle and file, which ResolverProcesso later relies on when it computes the
                    // next cycle number.
                    ValidarEBloquearContextoCorretivo(conexao, transacao, contextoRevisao, idUsuario, idEmpresa);
                }

                int idArquivo = InserirArquivo(conexao, transacao, elementList, hash, idUsuario, idEmpresa);
                // idArquivo here is the id returned by InserirArquivo's RETURNING clause.
                InserirArquivosDaLista(conexao, transacao, idArquivo, idListaArquivo, itensDaLista, idUsuario);
                // Em revisao corretiva os grupos sao derivados do ciclo anterior, nao dos checkboxes.
                if (contextoRevisao == null)
                {
                    // For a new submission, the file is linked to the selected groups right away.
                    // For a revision, the link waits until the groups copied from the previous
                    // cycle are known.
                    InserirAssociacoesDeGrupo(conexao, transacao, idArquivo, grupos, idUsuario);
                }

                int idProcesso;
                int numeroCiclo;
                int idCicloAnterior;
                bool processoCriadoAgora;
                // Fills four values. In a revision the process is the one in the context, with the
                // next free cycle number. Otherwise a new process row is inserted with cycle 1 and
                // no predecessor.
                ResolverProcesso(conexao, transacao, contextoRevisao, contextoProcesso, idUsuario, idEmpresa,
                    out idProcesso, out numeroCiclo, out idCicloAnterior, out processoCriadoAgora);

                int idCiclo = InserirCiclo(conexao, transacao, idProcesso, idArquivo, idCicloAnterior,
                    numeroCiclo, elementList, hash, idUsuario);
                // In a revision this returns the functional group ids copied from the observed
                // cycle. For a new submission it returns a copy of the deduplicated selection.
                System.Collections.Generic.List<int> identificadoresDosGrupos = InserirGruposEResponsabilidades(
                    conexao, transacao, idCiclo, grupos, contextoRevisao, idEmpresa);

                if (contextoRevisao != null)
                {
                    // In a revision, the file's group links come from the groups actually copied,
                    // not from the checkboxes the caller sent.
                    InserirAssociacoesDeGrupo(conexao, transacao, idArquivo, identificadoresDosGrupos, idUsuario);
                }

                // The result is filled only after Commit, so Sucesso true means every row in the
                // sequence was committed.
                transacao.Commit();

                resultado.Sucesso = true;
                resultado.IdArquivo = idArquivo;
                resultado.IdProcesso = idProcesso;
                resultado.IdCiclo = idCiclo;
                resultado.NumeroCiclo = numeroCiclo;
                resultado.ProcessoCriadoAgora = processoCriadoAgora;
                return resultado;
            }
            catch (ContextoCorretivoInvalidoException ex)
            {
                // Context rejections are logged through Registrar, not Mostrar, and the specific
                // failure code goes back to the caller.
                LANLENOR.Class.ErroHelper.Registrar(ex, "Contexto da revisao corretiva invalido");
                ReverterTransacaoComSeguranca(transacao);
                return AprovacaoGravacaoInicial.Falha(ex.Codigo);
            }
            catch (System.Exception ex)
            {
                // Any other exception lands here, including the InvalidOperationException thrown
                // by the validators. Revisions collapse it to FalhaTecnica; new submissions go
                // through Mostrar and return the parameterless Falha().
                if (contextoRevisao != null)
                {
                    LANLENOR.Class.ErroHelper.Registrar(ex, "Erro tecnico ao gravar a revisao corretiva");
                    ReverterTransacaoComSeguranca(transacao);
                    return AprovacaoGravacaoInicial.Falha(FalhaContextoCorretivo.FalhaTecnica);
                }
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao gravar el archivo con aprobacion");
                ReverterTransacaoComSeguranca(transacao);
                return AprovacaoGravacaoInicial.Falha();
            }
            finally
            {
                // Runs after Commit, after a rollback and after a return, so the transaction is
                // always disposed and the connection always closed.
                if (transacao != null)
                {
                    transacao.Dispose();
                }
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Inserts the file with fixed workflow values: excluded 0, download stop 0, change counter
        /// 0, approval required 1, approval state AGUARDANDO_ARMAZENAMENTO, release BLOQUEADO, not
        /// obsolete. The company and login columns come from the arguments, not from elementList.
        /// The new id comes back through RETURNING.
        /// </summary>
        private int InserirArquivo(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, LANLENOR.GetSetManagement.GetSetGlobal elementList, string hash, int idUsuario, int idEmpresa)
        {
            string sql = @" INSERT INTO public.arquivo
 (arquivo_descricao_produto, arquivo_codigo_arquivo, arquivo_revisao, arquivo_revisao_produto, arquivo_data_revisao,
  arquivo_revisao_descricao, arquivo_comentario, arquivo_peso_produto_kg, arquivo_ativo,
  arquivo_excluir, arquivo_full_path_arquivo, arquivo_nome_arquivo, arquivo_tamanho_arquivo,
  arquivo_fk_id_cliente, arquivo_fk_id_tipo_arquivo, arquivo_fk_id_codigo_produto,
  arquivo_fk_id_tipo_maquina, arquivo_fk_id_familia_produto,
  arquivo_fk_id_material_produto_fabricante, arquivo_fk_id_autor, arquivo_fk_id_revisado_por,
  arquivo_fk_id_aprovado_por, arquivo_fk_id_company, arquivo_fk_id_login_senha,
  arquivo_upload_crypto, arquivo_codigo_produto_fabricante, arquivo_codigo_produto_cliente,
  arquivo_fk_id_familia_maquina, arquivo_stop_download, arquivo_contador_alteracao,
  arquivo_necessita_aprovacao, arquivo_estado_aprovacao, arquivo_estado_liberacao,
  arquivo_revisao_obsoleta, arquivo_hash_sha256)
VALUES
 (@descricao, @codigo, @revisao, @revisaoProduto, CAST(@dataRevisao AS DATE), @revisaoDescricao,
  @comentario, @peso, @ativo, 0, @fullPath, @nomeArquivo, @tamanho, @cliente, @tipoArquivo,
  @codigoProduto, @tipoMaquina, @familiaProduto, @material, @autor, @revisadoPor, @aprovadoPor,
  @empresa, @loginSenha, @crypto, @codProdFabricante, @codProdCliente, @familiaMaquina, 0, 0,
  1, 'AGUARDANDO_ARMAZENAMENTO', 'BLOQUEADO', 0, @hash)
RETURNING id_arquivo";

            using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
            {
                comando.Transaction = transacao;

                // Reference-typed fields map null to DBNull. The numeric and id fields are passed
                // through as they are, so whatever value elementList holds is stored.
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@descricao", elementList.arquivo_descricao_produto ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@codigo", elementList.arquivo_codigo_arquivo ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@revisao", elementList.arquivo_revisao ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@revisaoProduto", elementList.arquivo_revisao_produto ?? (object)System.DBNull.Value));
                // The value goes to the server as sent and is turned into a date by CAST in the
                // SQL. A null becomes DBNull, and CAST(NULL AS DATE) stays NULL.
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@dataRevisao", elementList.arquivo_data_revisao ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@revisaoDescricao", elementList.arquivo_revisao_descricao ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@comentario", elementList.arquivo_comentario ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@peso", elementList.arquivo_peso_produto_kg));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@ativo", elementList.arquivo_ativo_bd));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@fullPath", elementList.arquivo_full_path_arquivo ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@nomeArquivo", elementList.arquivo_nome_arquivo ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@tamanho", elementList.arquivo_tamanho_arquivo));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@cliente", elementList.arquivo_fk_id_cliente));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@tipoArquivo", elementList.arquivo_fk_id_tipo_arquivo));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@codigoProduto", elementList.arquivo_fk_id_codigo_produto));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@tipoMaquina", elementList.arquivo_fk_id_tipo_maquina));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@familiaProduto", elementList.arquivo_fk_id_familia_produto));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@material", elementList.arquivo_fk_id_material_produto_fabricante));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@autor", elementList.arquivo_fk_id_autor));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@revisadoPor", elementList.arquivo_fk_id_revisado_por));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@aprovadoPor", elementList.arquivo_fk_id_aprovado_por));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@empresa", idEmpresa));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@loginSenha", idUsuario));
                // This column is filled from a global value, not from elementList.
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@crypto", gv.GlobalVariables.g_getCurrentServerTimeCryptography ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@codProdFabricante", elementList.arquivo_codigo_produto_fabricante ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@codProdCliente", elementList.arquivo_codigo_produto_cliente ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@familiaMaquina", elementList.arquivo_fk_id_familia_maquina));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@hash", hash));

                // ExecuteScalar returns the id_arquivo produced by RETURNING.
                return System.Convert.ToInt32(comando.ExecuteScalar());
            }
        }

        /// <summary>
        /// Checks the submitting user and the selected groups against the database inside the same
        /// transaction, so the insert that follows cannot run for a user or group that failed these
        /// tests.
        /// </summary>
        private void ValidarContextoDaSubmissao(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, System.Collections.Generic.List<int> idsGrupos, int idUsuario, int idEmpresa)
        {
            // O solicitante e o grupo vem do backend. O cliente aponta IDs, nunca confia neles.
            int idEmpresaReal;
            int ativoReal;
            int excluidoReal;
            // COALESCE turns a NULL flag into 0. A user whose lp_ativar is NULL is therefore
            // treated as inactive and rejected.
            using (Npgsql.NpgsqlCommand comandoUsuario = new Npgsql.NpgsqlCommand(
                @" SELECT lp.lp_fk_id_company, COALESCE(lp.lp_ativar, 0), COALESCE(lp.lp_excluir, 0)
                   FROM public.login_password lp
                   WHERE lp.id_login_password = @idUsuario", conexao))
            {
                comandoUsuario.Transaction = transacao;
                comandoUsuario.Parameters.Add(new Npgsql.NpgsqlParameter("@idUsuario", idUsuario));
                using (Npgsql.NpgsqlDataReader reader = comandoUsuario.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new System.InvalidOperationException("El usuario solicitante no fue encontrado.");
                    }
                    // A NULL company reads as 0, which fails the comparison below unless the
                    // caller passed idEmpresa 0.
                    idEmpresaReal = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                    ativoReal = reader.GetInt32(1);
                    excluidoReal = reader.GetInt32(2);
                }
            }
            // The user must have lp_ativar exactly 1 and lp_excluir exactly 0. Any other pair,
            // such as 1 and 1, throws.
            if (ativoReal != 1 || excluidoReal != 0)
            {
                throw new System.InvalidOperationException("El usuario solicitante no está activo.");
            }
            if (idEmpresaReal != idEmpresa)
            {
                throw new System.InvalidOperationException("La empresa informada no corresponde a la empresa del usuario conectado.");
            }

            // With no groups, only the user checks apply. This is the normal case for a revision
            // whose caller selected nothing.
            if (idsGrupos == null || idsGrupos.Count == 0)
            {
                return;
            }

            // O backend recusa um ID de grupo inativo, excluido ou de outra empresa.
            // O criador do grupo funcional tambem deve pertencer a mesma empresa do solicitante.
            using (Npgsql.NpgsqlCommand comandoGrupos = new Npgsql.NpgsqlCommand(
                @" SELECT COUNT(*)
                   FROM public.grupo_funcional gf
                   JOIN public.login_password criador
                     ON criador.id_login_password = gf.gf_id_usuario
                   WHERE gf.id_grupo_funcional IN " + PlaceholdersDeInteiros("@g", idsGrupos.Count) + @"
                     AND gf.gf_ativar = 1
                     AND gf.gf_excluir = 0
                     AND criador.lp_fk_id_company = @idEmpresa", conexao))
            {
                // Placeholders and parameters are built from the same list with the same prefix.
                // Example: [4, 9] yields "IN (@g0, @g1)" with @g0 = 4 and @g1 = 9.
                comandoGrupos.Transaction = transacao;
                AdicionarInteiros(comandoGrupos, "@g", idsGrupos);
                comandoGrupos.Parameters.Add(new Npgsql.NpgsqlParameter("@idEmpresa", idEmpresa));

                // The count equals the list length only if every id passes. A group whose creator
                // has no login_password row drops out of the inner JOIN and makes the counts
                // differ.
                int gruposValidos = System.Convert.ToInt32(comandoGrupos.ExecuteScalar());
                if (gruposValidos != idsGrupos.Count)
                {
                    throw new System.InvalidOperationException(
                        "Alguno de los grupos funcionales seleccionados está inactivo, excluido o pertenece a otra empresa.");
                }
            }
        }

        /// <summary>
        /// Writes one arquivo_grupo_funcional row per id with no deduplication of its own. It
        /// relies on the list it gets: the Distinct selection, or the ids returned by the copy.
        /// </summary>
        private void InserirAssociacoesDeGrupo(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, int idArquivo, System.Collections.Generic.List<int> idsGrupos, int idUsuario)
        {
            foreach (int idGrupoFuncional in idsGrupos)
            {
                string sql = @" INSERT INTO public.arquivo_grupo_funcional
 (agf_fk_id_arquivo, agf_fk_id_grupo_funcional, agf_fk_id_usuario)
VALUES (@idArquivo, @idGrupo, @idUsuario)";
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
                {
                    comando.Transaction = transacao;
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idArquivo", idArquivo));
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idGrupo", idGrupoFuncional));
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idUsuario", idUsuario));
                    comando.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Every out parameter is assigned on both branches. processoCriadoAgora is what tells
        /// compensarGravacaoComAprovacao whether it may delete the process.
        /// </summary>
        private void ResolverProcesso(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, AprovacaoNovaRevisaoContexto contextoRevisao, AprovacaoNovoProcessoContexto contextoProcesso, int idUsuario, int idEmpresa, out int idProcesso, out int numeroCiclo, out int idCicloAnterior, out bool processoCriadoAgora)
        {
            if (contextoRevisao != null)
            {
                // The process id comes from the corrective context, which
                // ValidarEBloquearContextoCorretivo has already checked and locked in this
                // transaction.
                idProcesso = contextoRevisao.IdProcesso;
                processoCriadoAgora = false;

                // Trava o processo antes de calcular o proximo numero: duas gravacoes nao podem
                // ler o mesmo MAX e gravar o mesmo aac_numero_ciclo.
                using (Npgsql.NpgsqlCommand comandoTravaProcesso = new Npgsql.NpgsqlCommand(
                    @" SELECT 1 FROM public.arquivo_aprovacao_processo
                        WHERE id_arquivo_aprovacao_processo = @id
                          AND aap_fk_id_company = @idEmpresaLogada
                        FOR UPDATE", conexao))
                {
                    comandoTravaProcesso.Transaction = transacao;
                    comandoTravaProcesso.Parameters.Add(new Npgsql.NpgsqlParameter("@id", idProcesso));
                    comandoTravaProcesso.Parameters.AddWithValue("@idEmpresaLogada", idEmpresa);
                    // Executed only to take the row lock; the returned row is ignored. Locking a
                    // row again in the transaction that already holds it does not block in
                    // PostgreSQL.
                    comandoTravaProcesso.ExecuteNonQuery();
                }

                // Numero do ciclo = maior existente + 1, atribuido pelo backend.
                using (Npgsql.NpgsqlCommand comandoCiclo = new Npgsql.NpgsqlCommand(
                    " SELECT COALESCE(MAX(aac_numero_ciclo), 0) + 1 " +
                    "   FROM public.arquivo_aprovacao_ciclo WHERE aac_fk_id_processo = @id", conexao))
                {
                    // Example: a process with cycles 1 and 2 gets 3. A process with no cycles gets
                    // COALESCE(NULL, 0) + 1 = 1.
                    comandoCiclo.Transaction = transacao;
                    comandoCiclo.Parameters.Add(new Npgsql.NpgsqlParameter("@id", idProcesso));
                    numeroCiclo = System.Convert.ToInt32(comandoCiclo.ExecuteScalar());
                }
                // O anterior vem do contexto revalidado e travado no banco.
                idCicloAnterior = contextoRevisao.IdCicloObservado;
            }
            else
            {
                // A new process always starts at cycle 1. The predecessor 0 becomes NULL in
                // InserirCiclo.
                numeroCiclo = 1;
                idCicloAnterior = 0;
                processoCriadoAgora = true;

                // Without a contextoProcesso, aap_fk_id_processo_origem is stored as NULL. With
                // one, the origin must pass every check in ValidarEBloquearProcessoDeOrigem or the
                // whole submission rolls back.
                System.Nullable<int> idOrigemValidado = null;
                if (contextoProcesso != null)
                {
                    idOrigemValidado = ValidarEBloquearProcessoDeOrigem(
                        conexao, transacao, contextoProcesso.IdProcessoOrigem, idUsuario, idEmpresa);
                }

                // The snapshot name falls back to the login id cast to text when the user has no
                // pessoa row. The email snapshot may then be NULL. The process starts in
                // AGUARDANDO_ARMAZENAMENTO, as its first cycle does.
                string sql = @" INSERT INTO public.arquivo_aprovacao_processo
 (aap_fk_id_company, aap_fk_id_solicitante, aap_solicitante_nome_snapshot,
  aap_solicitante_email_snapshot, aap_estado, aap_fk_id_processo_origem)
SELECT @idEmpresa, @idUsuario,
       COALESCE(pe.pessoa_nome, CAST(lp.id_login_password AS VARCHAR)), pe.pessoa_email,
       'AGUARDANDO_ARMAZENAMENTO', @idOrigem
  FROM public.login_password lp
  LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = lp.id_login_password
 WHERE lp.id_login_password = @idUsuario
RETURNING id_arquivo_aprovacao_processo";
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
                {
                    comando.Transaction = transacao;
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idEmpresa", idEmpresa));
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idUsuario", idUsuario));
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idOrigem", idOrigemValidado.HasValue ? (object)idOrigemValidado.Value : System.DBNull.Value));
                    // If the SELECT found no login row, no process would be inserted,
                    // ExecuteScalar would return null, and Convert.ToInt32(null) gives 0.
                    // ValidarContextoDaSubmissao has already required the user row to exist.
                    idProcesso = System.Convert.ToInt32(comando.ExecuteScalar());
                }
            }
        }

        /// <summary>
        /// Valida e trava o processo cancelado antes de ligar o novo processo a ele.
        /// </summary>
        private int ValidarEBloquearProcessoDeOrigem(
            Npgsql.NpgsqlConnection conexao,
            Npgsql.NpgsqlTransaction transacao,
            int idOrigem,
            int idUsuario,
            int idEmpresa)
        {
            string estado;
            int empresa;
            int solicitante;
            int sucessores;

            // FOR UPDATE OF p locks only the origin row, not the successor rows counted in the
            // subquery. A second transaction locking the same origin waits until this one ends.
            // The company filter makes an origin from another company read as not found.
            using (Npgsql.NpgsqlCommand comandoOrigem = new Npgsql.NpgsqlCommand(@"
                SELECT p.aap_estado, p.aap_fk_id_company, p.aap_fk_id_solicitante,
                       (SELECT COUNT(*) FROM public.arquivo_aprovacao_processo s
                         WHERE s.aap_fk_id_processo_origem = p.id_arquivo_aprovacao_processo) AS sucessores
                  FROM public.arquivo_aprovacao_processo p
                 WHERE p.id_arquivo_aprovacao_processo = @id
                   AND p.aap_fk_id_company = @idEmpresaLogada
                   FOR UPDATE OF p", conexao))
            {
                comandoOrigem.Transaction = transacao;
                comandoOrigem.Parameters.Add(new Npgsql.NpgsqlParameter("@id", idOrigem));
                comandoOrigem.Parameters.AddWithValue("@idEmpresaLogada", idEmpresa);
                using (Npgsql.NpgsqlDataReader reader = comandoOrigem.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        throw new System.InvalidOperationException("El proceso de origen no fue encontrado.");
                    }
                    estado = reader.GetString(reader.GetOrdinal("aap_estado"));
                    empresa = reader.GetInt32(reader.GetOrdinal("aap_fk_id_company"));
                    solicitante = reader.GetInt32(reader.GetOrdinal("aap_fk_id_solicitante"));
                    // COUNT(*) comes back as a bigint, so it is converted with Convert.ToInt32
                    // instead of GetInt32.
                    sucessores = System.Convert.ToInt32(reader.GetValue(reader.GetOrdinal("sucessores")));
                }
            }

            // The checks run in order, and the first one that fails supplies the message. Example:
            // a CANCELADO origin of the same company and requester that already has one successor
            // fails only the last check.
            if (!string.Equals(estado, "CANCELADO", System.StringComparison.Ordinal))
            {
                throw new System.InvalidOperationException("El proceso de origen no está cancelado.");
            }
            if (empresa != idEmpresa)
            {
                throw new System.InvalidOperationException("El proceso de origen pertenece a otra empresa.");
            }
            if (solicitante != idUsuario)
            {
                throw new System.InvalidOperationException("Solo el solicitante puede crear el proceso siguiente.");
            }
            if (sucessores > 0)
            {
                throw new System.InvalidOperationException("El proceso cancelado ya tiene un sucesor.");
            }
            // The id comes back unchanged and is stored as aap_fk_id_processo_origem on the new
            // process.
            return idOrigem;
        }

        /// <summary>
        /// Creates the cycle row with aac_obsoleto 0. It snapshots the revision text, the local
        /// file name and the hash given to agregarComAprovacao, and returns the new id through
        /// RETURNING.
        /// </summary>
        private int InserirCiclo(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, int idProcesso, int idArquivo, int idCicloAnterior, int numeroCiclo, LANLENOR.GetSetManagement.GetSetGlobal elementList, string hash, int idUsuario)
        {
            // O ciclo nasce em AGUARDANDO_ARMAZENAMENTO.
            string sql = @" INSERT INTO public.arquivo_aprovacao_ciclo
 (aac_fk_id_processo, aac_fk_id_arquivo, aac_fk_id_ciclo_anterior, aac_numero_ciclo,
  aac_estado, aac_obsoleto, aac_revisao_snapshot, aac_nome_local_snapshot,
  aac_hash_sha256, aac_fk_id_criador)
VALUES (@idProcesso, @idArquivo, @idAnterior, @numero, 'AGUARDANDO_ARMAZENAMENTO', 0,
        @revisao, @nomeLocal, @hash, @idCriador)
RETURNING id_arquivo_aprovacao_ciclo";
            using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
            {
                comando.Transaction = transacao;
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idProcesso", idProcesso));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idArquivo", idArquivo));
                // Only a positive predecessor is stored. The 0 used for new processes becomes
                // NULL, so a first cycle has no aac_fk_id_ciclo_anterior.
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idAnterior", idCicloAnterior > 0 ? (object)idCicloAnterior : System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@numero", numeroCiclo));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@revisao", elementList.arquivo_revisao ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@nomeLocal", elementList.arquivo_nome_arquivo ?? (object)System.DBNull.Value));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@hash", hash));
                comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idCriador", idUsuario));
                return System.Convert.ToInt32(comando.ExecuteScalar());
            }
        }

        /// <summary>
        /// Cria os grupos do ciclo. Cada grupo recebe o snapshot dos usuarios que
        /// estao nele naquele instante — depois a tabela de grupo muda, o ciclo nao.
        /// </summary>
        private System.Collections.Generic.List<int> InserirGruposEResponsabilidades(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, int idCiclo, System.Collections.Generic.List<int> idsGrupos, AprovacaoNovaRevisaoContexto contextoRevisao, int idEmpresa)
        {
            // Em revisao corretiva as responsabilidades efetivas sao copiadas do ciclo anterior,
            // sem as responsabilidades substituidas.
            if (contextoRevisao != null)
            {
                // In a revision, idsGrupos is ignored and the returned list is whatever the copy
                // found on the observed cycle.
                return CopiarGruposEResponsabilidadesEfetivas(
                    conexao,
                    transacao,
                    idCiclo,
                    contextoRevisao.IdCicloObservado);
            }

            // Each selected group gets an arquivo_aprovacao_grupo row in AGUARDANDO, with its
            // current name copied into the snapshot column. The ids were already checked by
            // ValidarContextoDaSubmissao in this transaction.
            foreach (int idGrupoFuncional in idsGrupos)
            {
                int idGrupoCiclo;
                string sqlGrupo = @" INSERT INTO public.arquivo_aprovacao_grupo
 (aag_fk_id_ciclo, aag_fk_id_grupo_funcional, aag_grupo_nome_snapshot, aag_estado)
SELECT @idCiclo, gf.id_grupo_funcional, gf.gf_nome_grupo_funcional, 'AGUARDANDO'
  FROM public.grupo_funcional gf
 WHERE gf.id_grupo_funcional = @idGrupo
RETURNING id_arquivo_aprovacao_grupo";
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sqlGrupo, conexao))
                {
                    comando.Transaction = transacao;
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idCiclo", idCiclo));
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idGrupo", idGrupoFuncional));
                    idGrupoCiclo = System.Convert.ToInt32(comando.ExecuteScalar());
                }

                // Only members who are active, not excluded, in the same company and with
                // gfu_nivel of 0 or more become responsibilities. Each one's level and name are
                // copied now, so later changes to the group do not reach this cycle.
                string sqlResp = @" INSERT INTO public.arquivo_aprovacao_responsabilidade
 (aar_fk_id_grupo, aar_fk_id_usuario, aar_usuario_nome_snapshot, aar_usuario_email_snapshot,
  aar_nivel, aar_estado)
SELECT @idGrupoCiclo, lp.id_login_password,
       COALESCE(pe.pessoa_nome, CAST(lp.id_login_password AS VARCHAR)), pe.pessoa_email,
       gfu.gfu_nivel, 'AGUARDANDO'
  FROM public.grupo_funcional_usuario gfu
  JOIN public.login_password lp ON lp.id_login_password = gfu.gfu_fk_id_login_password
  LEFT JOIN public.pessoa pe ON pe.fk_pessoa_id_login_password = lp.id_login_password
 WHERE gfu.gfu_fk_id_grupo_funcional = @idGrupoFuncional
   AND COALESCE(lp.lp_excluir, 0) = 0
   AND COALESCE(lp.lp_ativar, 0) = 1
   AND lp.lp_fk_id_company = @idEmpresa
   AND gfu.gfu_nivel >= 0";
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sqlResp, conexao))
                {
                    comando.Transaction = transacao;
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idGrupoCiclo", idGrupoCiclo));
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idGrupoFuncional", idGrupoFuncional));
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idEmpresa", idEmpresa));
                    int quantidade = comando.ExecuteNonQuery();
                    // A group that yields no approver aborts the whole transaction. Example: a
                    // group whose only member has lp_ativar 0 inserts zero rows and throws,
                    // undoing the file, process and cycle already written.
                    if (quantidade == 0)
                    {
                        throw new System.InvalidOperationException(
                            "El grupo funcional " + idGrupoFuncional + " no tiene aprobadores válidos.");
                    }
                }
            }
            // Returns a copy, so the caller's later use cannot alter the list passed in.
            return new System.Collections.Generic.List<int>(idsGrupos);
        }

        private System.Collections.Generic.List<int> CopiarGruposEResponsabilidadesEfetivas(
            Npgsql.NpgsqlConnection conexao,
            Npgsql.NpgsqlTransaction transacao,
            int idCicloNovo,
            int idCicloAnterior)
        {
            // The three lists are filled in the same loop and read by the same index.
            // gruposAnteriores[i] holds the old group row id and the functional group id,
            // nomesDosGrupos[i] the name, and identificadoresDosGrupos[i] the functional group id
            // again.
            System.Collections.Generic.List<int[]> gruposAnteriores = new System.Collections.Generic.List<int[]>();
            System.Collections.Generic.List<string> nomesDosGrupos = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<int> identificadoresDosGrupos = new System.Collections.Generic.List<int>();

            // Only groups of the previous cycle whose functional group is still linked to that
            // cycle's file in arquivo_grupo_funcional are copied. The ORDER BY makes the new group
            // rows follow the old creation order.
            const string sqlGrupos = @"
SELECT g.id_arquivo_aprovacao_grupo, g.aag_fk_id_grupo_funcional,
       g.aag_grupo_nome_snapshot
  FROM public.arquivo_aprovacao_grupo g
  JOIN public.arquivo_aprovacao_ciclo c
    ON c.id_arquivo_aprovacao_ciclo = g.aag_fk_id_ciclo
 WHERE g.aag_fk_id_ciclo = @idCiclo
   AND EXISTS (SELECT 1 FROM public.arquivo_grupo_funcional agf
                WHERE agf.agf_fk_id_arquivo = c.aac_fk_id_arquivo
                  AND agf.agf_fk_id_grupo_funcional = g.aag_fk_id_grupo_funcional)
 ORDER BY g.id_arquivo_aprovacao_grupo";
            using (Npgsql.NpgsqlCommand comandoGrupos = new Npgsql.NpgsqlCommand(sqlGrupos, conexao))
            {
                comandoGrupos.Transaction = transacao;
                comandoGrupos.Parameters.Add(new Npgsql.NpgsqlParameter("@idCiclo", idCicloAnterior));
                using (Npgsql.NpgsqlDataReader reader = comandoGrupos.ExecuteReader())
                {
                    // The ordinals are looked up once, before the loop. The rows are buffered into
                    // lists because the reader must be closed before the same connection can run
                    // the inserts below.
                    int ordinalId = reader.GetOrdinal("id_arquivo_aprovacao_grupo");
                    int ordinalGrupo = reader.GetOrdinal("aag_fk_id_grupo_funcional");
                    int ordinalNome = reader.GetOrdinal("aag_grupo_nome_snapshot");
                    while (reader.Read())
                    {
                        gruposAnteriores.Add(new[] { reader.GetInt32(ordinalId), reader.GetInt32(ordinalGrupo) });
                        identificadoresDosGrupos.Add(reader.GetInt32(ordinalGrupo));
                        // A NULL name snapshot is copied as an empty string, not as NULL.
                        nomesDosGrupos.Add(reader.IsDBNull(ordinalNome) ? string.Empty : reader.GetString(ordinalNome));
                    }
                }
            }
            // A previous cycle with no effective group throws, so a revision cannot create a cycle
            // with nobody to approve it.
            if (gruposAnteriores.Count == 0)
            {
                throw new System.InvalidOperationException(
                    "El ciclo anterior no tiene grupos efectivos para copiar.");
            }

            for (int indice = 0; indice < gruposAnteriores.Count; indice++)
            {
                int idGrupoNovo;
                const string sqlNovoGrupo = @"
INSERT INTO public.arquivo_aprovacao_grupo
 (aag_fk_id_ciclo, aag_fk_id_grupo_funcional, aag_grupo_nome_snapshot, aag_estado)
VALUES (@idCiclo, @idGrupoFuncional, @nome, 'AGUARDANDO')
RETURNING id_arquivo_aprovacao_grupo";
                // The new group keeps the old functional group id and the old name snapshot. The
                // name is not read again from grupo_funcional.
                using (Npgsql.NpgsqlCommand comandoNovoGrupo = new Npgsql.NpgsqlCommand(sqlNovoGrupo, conexao))
                {
                    comandoNovoGrupo.Transaction = transacao;
                    comandoNovoGrupo.Parameters.Add(new Npgsql.NpgsqlParameter("@idCiclo", idCicloNovo));
                    comandoNovoGrupo.Parameters.Add(new Npgsql.NpgsqlParameter("@idGrupoFuncional", gruposAnteriores[indice][1]));
                    comandoNovoGrupo.Parameters.Add(new Npgsql.NpgsqlParameter("@nome", nomesDosGrupos[indice]));
                    idGrupoNovo = System.Convert.ToInt32(comandoNovoGrupo.ExecuteScalar());
                }

                // Every responsibility except SUBSTITUIDA ones is copied with the state reset to
                // AGUARDANDO. User, level and snapshots come from the old rows, so current
                // membership in grupo_funcional_usuario plays no part.
                const string sqlCopiaResponsabilidade = @"
INSERT INTO public.arquivo_aprovacao_responsabilidade
 (aar_fk_id_grupo, aar_fk_id_usuario, aar_usuario_nome_snapshot,
  aar_usuario_email_snapshot, aar_nivel, aar_estado)
SELECT @idGrupoNovo, r.aar_fk_id_usuario, r.aar_usuario_nome_snapshot,
       r.aar_usuario_email_snapshot, r.aar_nivel, 'AGUARDANDO'
  FROM public.arquivo_aprovacao_responsabilidade r
 WHERE r.aar_fk_id_grupo = @idGrupoAnterior
   AND r.aar_estado <> 'SUBSTITUIDA'";
                using (Npgsql.NpgsqlCommand comandoCopia = new Npgsql.NpgsqlCommand(sqlCopiaResponsabilidade, conexao))
                {
                    comandoCopia.Transaction = transacao;
                    comandoCopia.Parameters.Add(new Npgsql.NpgsqlParameter("@idGrupoNovo", idGrupoNovo));
                    comandoCopia.Parameters.Add(new Npgsql.NpgsqlParameter("@idGrupoAnterior", gruposAnteriores[indice][0]));
                    // A group whose responsibilities were all SUBSTITUIDA copies zero rows and
                    // aborts the transaction.
                    if (comandoCopia.ExecuteNonQuery() == 0)
                    {
                        throw new System.InvalidOperationException(
                            "El grupo del ciclo anterior no tiene responsabilidades efectivas para copiar.");
                    }
                }
            }

            // These ids drive the file's group links in agregarComAprovacao.
            return identificadoresDosGrupos;
        }

        /// <summary>
        /// Devolve o nome do primeiro grupo sem aprovador valido,
        /// ou null se todos tem aprovador valido.
        /// </summary>
        public string localizarGrupoSemAprovadorValido(System.Collections.Generic.List<int> idsGrupos, int idEmpresa)
        {
            Npgsql.NpgsqlConnection conexao = null;
            try
            {
                // This runs outside any transaction, so the answer reflects committed data at the
                // moment of the query.
                conexao = mConexion.getConexionPostgreSQL();

                // The company filter here is the group's own gf_fk_id_company, and an id belonging
                // to another company is simply not reported. With a null or empty list, IN (NULL)
                // matches no row, so the method returns null. LIMIT 1 has no ORDER BY, so when
                // several groups qualify, which name comes back is not fixed.
                string sql = @" SELECT gf.gf_nome_grupo_funcional
                   FROM public.grupo_funcional gf
                   WHERE gf.id_grupo_funcional IN " + PlaceholdersDeInteiros("@id", idsGrupos == null ? 0 : idsGrupos.Count) + @"
                     AND gf.gf_fk_id_company = @idEmpresa
                     AND NOT EXISTS (SELECT 1
                                       FROM public.grupo_funcional_usuario gfu
                                       JOIN public.login_password lp
                                         ON lp.id_login_password = gfu.gfu_fk_id_login_password
                                      WHERE gfu.gfu_fk_id_grupo_funcional = gf.id_grupo_funcional
                                        AND COALESCE(lp.lp_excluir, 0) = 0
                                        AND COALESCE(lp.lp_ativar, 0) = 1
                                        AND lp.lp_fk_id_company = @idEmpresa
                                        AND gfu.gfu_nivel >= 0)
                   LIMIT 1";

                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
                {
                    // @id0..@idN
                    AdicionarInteiros(comando, "@id", idsGrupos);
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idEmpresa", idEmpresa));
                    object resultado = comando.ExecuteScalar();
                    // ExecuteScalar gives null when no row matched. Both null and DBNull map to a
                    // null return, meaning no group was found without an approver.
                    return (resultado == null || resultado == System.DBNull.Value) ? null : System.Convert.ToString(resultado);
                }
            }
            catch (System.Exception ex)
            {
                // Falhar fechado: se a consulta quebrar, recusa a aprovacao em vez de liberar.
                LANLENOR.Class.ErroHelper.Registrar(ex, "Erro ao validar os aprovadores dos grupos funcionais");
                // "?" is not a group name. It only makes the result non-null, so a caller testing
                // for null treats the failure as a blocking group.
                return "?";
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Revalida os grupos reais no backend antes deste usuario decidir.
        /// </summary>
        public string localizarGrupoInvalidoParaAprovacao(System.Collections.Generic.List<int> idsGrupos, int idEmpresa)
        {
            // With nothing to check, there is no query and the answer is null.
            if (idsGrupos == null || idsGrupos.Count == 0)
            {
                return null;
            }

            Npgsql.NpgsqlConnection conexao = null;
            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                // O criador do grupo deve pertencer a mesma empresa do solicitante.
                string sql = @" SELECT gf.gf_nome_grupo_funcional
                   FROM public.grupo_funcional gf
                   LEFT JOIN public.login_password criador
                     ON criador.id_login_password = gf.gf_id_usuario
                   WHERE gf.id_grupo_funcional IN " + PlaceholdersDeInteiros("@id", idsGrupos.Count) + @"
                     AND (gf.gf_ativar <> 1
                          OR gf.gf_excluir <> 0
                          OR criador.lp_fk_id_company IS NULL
                          OR criador.lp_fk_id_company <> @idEmpresa)
                   LIMIT 1";
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
                {
                    AdicionarInteiros(comando, "@id", idsGrupos);
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idEmpresa", idEmpresa));
                    object resultado = comando.ExecuteScalar();
                    // Null means every listed group passed. Otherwise the name of one failing
                    // group is returned.
                    return (resultado == null || resultado == System.DBNull.Value) ? null : System.Convert.ToString(resultado);
                }
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "Erro ao validar o estado dos grupos funcionais");
                // As in the method above, "?" is a non-null marker for a failed query, not a group
                // name.
                return "?";
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>Regra do dominio: um processo nao tem duas revisoes com a mesma chave.</summary>
        public bool revisaoJaUsadaNoProcesso(int idProcesso, string revisao)
        {
            Npgsql.NpgsqlConnection conexao = null;
            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                // The comparison trims both sides and ignores case. Example: a stored " a1 "
                // matches the argument "A1". A null argument becomes an empty string, which
                // matches a snapshot that trims to empty. The company comes from the global
                // id_empresaUsuarioLogado value.
                string sql = @" SELECT COUNT(*) FROM public.arquivo_aprovacao_ciclo
                                WHERE aac_fk_id_processo = @idProcesso
                                  AND aac_fk_id_company = @idEmpresaLogada
                                  AND UPPER(BTRIM(aac_revisao_snapshot)) = UPPER(BTRIM(@revisao))";
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
                {
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idProcesso", idProcesso));
                    comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@revisao", revisao ?? string.Empty));
                    // Any count above zero means the revision text is already used in this
                    // process.
                    return System.Convert.ToInt32(comando.ExecuteScalar()) > 0;
                }
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "Erro ao validar a revisao dentro do processo");
                // Em duvida, recusa: e melhor pedir outra revisao do que duplicar chave no dominio.
                return true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Compensa a gravacao de aprovacao: desfaz responsabilidades, grupos, o ciclo
        /// pendente, os vinculos do arquivo e — se foi a propria chamada que criou o
        /// processo — o processo, e por fim o arquivo.
        /// </summary>
        public bool compensarGravacaoComAprovacao(int idCiclo, int idProcesso, int idArquivo, bool processoCriadoAgora)
        {
            // The arguments line up with IdCiclo, IdProcesso, IdArquivo and ProcessoCriadoAgora of
            // AprovacaoGravacaoInicial. Every delete runs in one transaction, so either all of
            // them apply or none do.
            Npgsql.NpgsqlConnection conexao = null;
            Npgsql.NpgsqlTransaction transacao = null;
            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                transacao = conexao.BeginTransaction();

                // Ordem dos FKs: responsabilidade -> grupo -> ciclo -> vinculos -> arquivo.
                Executar(conexao, transacao,
                    @" DELETE FROM public.arquivo_aprovacao_responsabilidade
                       WHERE aar_fk_id_grupo IN (SELECT id_arquivo_aprovacao_grupo
                                                   FROM public.arquivo_aprovacao_grupo
                                                  WHERE aag_fk_id_ciclo = @idCiclo)
                         AND aar_fk_id_company = @idEmpresaLogada",
                    new Npgsql.NpgsqlParameter("@idCiclo", idCiclo),
                    new Npgsql.NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));
                Executar(conexao, transacao,
                    "DELETE FROM public.arquivo_aprovacao_grupo WHERE aag_fk_id_ciclo = @idCiclo AND aag_fk_id_company = @idEmpresaLogada",
                    new Npgsql.NpgsqlParameter("@idCiclo", idCiclo),
                    new Npgsql.NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));

                // The state condition makes the delete succeed only while the cycle is still in
                // AGUARDANDO_ARMAZENAMENTO. The count returned by Executar tells whether that was
                // the case.
                int removido = Executar(conexao, transacao,
                    @" DELETE FROM public.arquivo_aprovacao_ciclo
                       WHERE id_arquivo_aprovacao_ciclo = @idCiclo
                         AND aac_fk_id_company = @idEmpresaLogada
                         AND aac_estado = 'AGUARDANDO_ARMAZENAMENTO'",
                    new Npgsql.NpgsqlParameter("@idCiclo", idCiclo),
                    new Npgsql.NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));
                // The throw rolls back the responsibility and group deletes already made in this
                // transaction, so nothing is removed when the cycle has moved on.
                if (removido != 1)
                {
                    // Se alguem ja promoveu o ciclo, nao compense por cima.
                    throw new System.InvalidOperationException(
                        "El ciclo ya no está en AGUARDANDO_ARMAZENAMENTO: la compensación fue abortada.");
                }

                // Removes every group link of the file, whether it came from the checkboxes or
                // from a copied revision.
                Executar(conexao, transacao,
                    "DELETE FROM public.arquivo_grupo_funcional WHERE agf_fk_id_arquivo = @idArquivo AND agf_fk_id_company = @idEmpresaLogada",
                    new Npgsql.NpgsqlParameter("@idArquivo", idArquivo),
                    new Npgsql.NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));

                // A process that existed before the call is never touched. For a new one, the NOT
                // EXISTS guards keep it whenever any cycle or interaction still refers to it.
                // Deleting zero rows here is not treated as an error.
                if (processoCriadoAgora)
                {
                    Executar(conexao, transacao,
                        @" DELETE FROM public.arquivo_aprovacao_processo p
                           WHERE p.id_arquivo_aprovacao_processo = @idProcesso
                             AND p.aap_fk_id_company = @idEmpresaLogada
                             AND NOT EXISTS (SELECT 1 FROM public.arquivo_aprovacao_ciclo c
                                              WHERE c.aac_fk_id_processo = p.id_arquivo_aprovacao_processo)
                             AND NOT EXISTS (SELECT 1 FROM public.arquivo_aprovacao_interacao i
                                              WHERE i.aai_fk_id_processo = p.id_arquivo_aprovacao_processo)",
                        new Npgsql.NpgsqlParameter("@idProcesso", idProcesso),
                        new Npgsql.NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));
                }

                // The file row goes last, after every row that referred to it. Its row count is
                // not checked.
                Executar(conexao, transacao,
                    " DELETE FROM public.arquivo WHERE id_arquivo = @idArquivo AND arquivo_fk_id_company = @idEmpresaLogada",
                    new Npgsql.NpgsqlParameter("@idArquivo", idArquivo),
                    new Npgsql.NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));

                // true means the whole compensation committed. Any exception, including the state
                // guard above, ends in the catch and returns false.
                transacao.Commit();
                return true;
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "Erro na compensacao da gravacao com aprovacao");
                if (transacao != null)
                {
                    try
                    {
                        // A failed rollback is only logged, and the method still returns false.
                        transacao.Rollback();
                    }
                    catch (System.Exception rollbackEx)
                    {
                        LANLENOR.Class.ErroHelper.Registrar(rollbackEx, "Erro ao reverter a compensacao da aprovacao");
                    }
                }
                return false;
            }
            finally
            {
                if (transacao != null)
                {
                    transacao.Dispose();
                }
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Revalidacao imediatamente antes da alteracao fisica: indica se o arquivo
        /// ja possui ciclo de aprovacao. Em caso de erro, responde que possui.
        /// </summary>
        public bool arquivoPossuiCiclo(int idArquivo)
        {
            // Counts cycles of this file in any state, with no company filter. Any error answers
            // true, so a failed check is treated as if the file already had a cycle.
            Npgsql.NpgsqlConnection conexao = null;
            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(
                    "SELECT COUNT(*) FROM public.arquivo_aprovacao_ciclo WHERE aac_fk_id_arquivo = @idArquivo",
                    conexao))
                {
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idArquivo", idArquivo));
                    return System.Convert.ToInt32(comando.ExecuteScalar()) > 0;
                }
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "Erro ao revalidar a imutabilidade do arquivo");
                return true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Antes de baixar uma versao exata, confirma a liberacao da propria linha do arquivo.
        /// </summary>
        public bool arquivoLiberadoParaDownload(int idArquivo)
        {
            // Only a file in LIBERADO state that is not obsolete counts. A row just written by
            // InserirArquivo, which starts BLOQUEADO with obsoleta 0, returns false. Any error
            // also returns false.
            Npgsql.NpgsqlConnection conexao = null;
            try
            {
                conexao = mConexion.getConexionPostgreSQL();
                using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(
                    @" SELECT COUNT(*) FROM public.arquivo
                        WHERE id_arquivo = @idArquivo
                          AND arquivo_fk_id_company = @idEmpresaLogada
                          AND arquivo_estado_liberacao = 'LIBERADO'
                          AND arquivo_revisao_obsoleta = 0",
                    conexao))
                {
                    comando.Parameters.Add(new Npgsql.NpgsqlParameter("@idArquivo", idArquivo));
                    comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    return System.Convert.ToInt32(comando.ExecuteScalar()) > 0;
                }
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "Erro ao validar a liberacao do arquivo para download");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        private static string PlaceholdersDeInteiros(string prefixo, int quantidade)
        {
            if (quantidade <= 0)
            {
                return "(NULL)";
            }
            System.Text.StringBuilder retorno = new System.Text.StringBuilder("(");
            for (int indice = 0; indice < quantidade; indice++)
            {
                retorno.Append(indice > 0 ? ", " : string.Empty);
                retorno.Append(prefixo + indice);
            }
            retorno.Append(")");
            return retorno.ToString();
        }

        /// <summary>
        /// Adds one parameter per value, named prefix plus index, in list order, which is the order
        /// of the placeholders. A null list adds nothing, which matches the "(NULL)" produced for a
        /// count of 0.
        /// </summary>
        private static void AdicionarInteiros(Npgsql.NpgsqlCommand comando, string prefixo, System.Collections.Generic.List<int> valores)
        {
            if (valores == null)
            {
                return;
            }
            for (int indice = 0; indice < valores.Count; indice++)
            {
                comando.Parameters.Add(new Npgsql.NpgsqlParameter(prefixo + indice, valores[indice]));
            }
        }

        /// <summary>
        /// Returns the affected row count from ExecuteNonQuery. compensarGravacaoComAprovacao
        /// relies on this for its cycle guard. A null parameter array adds no parameters.
        /// </summary>
        private static int Executar(Npgsql.NpgsqlConnection conexao, Npgsql.NpgsqlTransaction transacao, string sql, params Npgsql.NpgsqlParameter[] parametros)
        {
            using (Npgsql.NpgsqlCommand comando = new Npgsql.NpgsqlCommand(sql, conexao))
            {
                comando.Transaction = transacao;
                if (parametros != null)
                {
                    comando.Parameters.AddRange(parametros);
                }
                return comando.ExecuteNonQuery();
            }
        }
    }
}
