/*
 * Backs the Gantt chart with host dialogs and PostgreSQL data. Modal forms let the user pick
 * users, schedule tasks, purchase orders and order products, and queries then read the order and
 * product details. Schedules are versioned per order and product: each version is a header row
 * with view settings and an optional binary snapshot, plus child rows for tasks, precedents,
 * resources and columns. Saving takes a transaction advisory lock, finds or creates the schedule,
 * numbers the version one past the latest, then writes the header and its children; editing
 * rewrites an unpublished header and replaces its children. Queries on its tables filter by the
 * logged-in company.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Npgsql;
using Braincase.GanttChart;
using LANLENOR.BD;

namespace LANLENOR.Class
{
    /// <summary>
    /// Holds no instance fields, so each call works on its own. The only shared state is the static
    /// language-bridge pair below and the logged-in user and company values read from
    /// GlobalVariables on every call.
    /// </summary>
    public class ServicosHospedeiroGantt : IServicosHospedeiroGantt
    {
        const String FILTRO_PRODUTO_ESCOLHIVEL = " FROM produto_ordem_compra\n" +
                                                 "               INNER JOIN codigo_produto\n" +
                                                 "                   ON produto_ordem_compra.poc_fk_id_codigo_produto = codigo_produto.cp_id_codigo_produto\n" +
                                                 "                   AND codigo_produto.cp_fk_id_company = produto_ordem_compra.poc_fk_id_company\n" +
                                                 "               LEFT OUTER JOIN material_produto_fabricante\n" +
                                                 "                   ON material_produto_fabricante.id_material_produto_fabricante = produto_ordem_compra.poc_fk_id_material_produto_fabricante\n" +
                                                 "                   AND material_produto_fabricante.mp_fk_id_empresa = produto_ordem_compra.poc_fk_id_company\n" +
                                                 "               WHERE produto_ordem_compra.poc_fk_id_company = @idEmpresa\n" +
                                                 "                 AND produto_ordem_compra.poc_ativar_produto = 1\n" +
                                                 "                 AND produto_ordem_compra.poc_exluir_produto = 0\n" +
                                                 "                 AND codigo_produto.cp_ativo = 1\n" +
                                                 "                 AND codigo_produto.cp_excluir = 0";

        /// <summary>
        /// First key of the two-integer pg_advisory_xact_lock taken before a version is numbered;
        /// the second key is the company id. Only code that passes this same value contends for the
        /// lock.
        /// </summary>
        const Int32 CHAVE_TRAVA_VERSAO_CRONOGRAMA = 730025;
        
        public ServicosHospedeiroGantt()
        {
            // Every instance calls this, but the static flag lets only the first call in the
            // process subscribe. Opening many Gantt forms therefore does not run the language
            // handler once per form.
            GarantirPonteIdioma();
        }

        /// <summary>Liga a troca de idioma do SIA ao DLL do Gantt, uma vez
        /// por processo, independentemente de quantas instâncias do
        /// formulário o usuário abrir (estado de classe, não de instância).
        /// </summary>
        private static readonly Object mTravaPonteIdioma = new Object();
        private static Boolean mPonteIdiomaLigada = false;

        private static void GarantirPonteIdioma()
        {
            // The lock makes the flag check and the subscription a single step. Two instances
            // built at the same moment on different threads cannot both see false and add the
            // handler twice, which would call NotificarIdiomaAlterado twice per change. The
            // handler is never removed, so it lives for the whole process.
            lock (mTravaPonteIdioma)
            {
                if (mPonteIdiomaLigada)
                {
                    return;
                }
                LanguageManager.IdiomaAlterado += AoTrocarIdiomaDoSIA;
                mPonteIdiomaLigada = true;
            }
        }

        /// <summary>
        /// Static and free of instance state, so it stays valid after the form that triggered the
        /// subscription is disposed. It ignores the sender and the arguments and only tells the
        /// Gantt library's ServicosGantt that the language changed.
        /// </summary>
        private static void AoTrocarIdiomaDoSIA(Object remetente, EventArgs e)
        {
            Braincase.GanttChart.ServicosGantt.NotificarIdiomaAlterado();
        }

        /// <summary>Cai de volta no texto original quando nao ha traducao:
        /// devolver vazio ou nulo faria a propriedade nascer em branco em tela.
        /// </summary>
        public String Traduzir(String chave, String textoPadrao)
        {
            // Three cases return textoPadrao: a null or empty key, a null or empty translation,
            // and a translation equal to the key, which is treated as "not found". Example: key
            // "lblInicio" with T returning "lblInicio" yields textoPadrao, while T returning
            // "Start" yields "Start". textoPadrao is returned as given, so a null default comes
            // back null.
            if (String.IsNullOrEmpty(chave))
            {
                return textoPadrao;
            }
            String traducao = LanguageManager.T(chave);
            if (String.IsNullOrEmpty(traducao) || traducao == chave)
            {
                return textoPadrao;
            }
            return traducao;
        }
        
        public IList<ResponsavelGantt> SelecionarResponsaveis(IWin32Window owner)
        {
            // Users arrive through the form's usuariosSelecionados event while the modal dialog is
            // open, so the handler fills this list rather than the result of ShowDialog. The event
            // may fire several times, and each call appends with no check for repeats. If the user
            // closes without choosing, an empty list is returned, never null.
            List<ResponsavelGantt> selecionados = new List<ResponsavelGantt>();
            using (frmUsuarioSimples formularioUsuarios = new frmUsuarioSimples())
            {
                formularioUsuarios.ModoSelecaoMultipla = true;
                formularioUsuarios.ExecuteCellDoubleClick = false;
                formularioUsuarios.ChildFormOpacity = 0.9;
                formularioUsuarios.PanelEditVisible = false;
                formularioUsuarios.PanelToolStripVisible = true;
                formularioUsuarios.ManterSomenteBotaoSair = true;
                EventHandler<frmUsuarioSimples.UsuariosSelecionadosEventArgs> aoClicar =
                    (remetente, e) => _AcumularSelecao(e, selecionados);
                // The handler is attached just before the modal call and detached right after it
                // returns, so the closure over selecionados does not stay on the form's event. The
                // using block then disposes the form.
                formularioUsuarios.usuariosSelecionados += aoClicar;
                formularioUsuarios.ShowDialog(owner);
                formularioUsuarios.usuariosSelecionados -= aoClicar;
            }
            return selecionados;
        }

        /// <summary>
        /// Copies the four identity fields of each non-null entry into a new ResponsavelGantt and
        /// appends it to destino. A null event argument or a null Usuarios list adds nothing.
        /// Example: an event carrying [userA, null, userB] adds two entries.
        /// </summary>
        private static void _AcumularSelecao(frmUsuarioSimples.UsuariosSelecionadosEventArgs e, List<ResponsavelGantt> destino)
        {
            if (e == null || e.Usuarios == null)
            {
                return;
            }
            foreach (frmUsuarioSimples.UsuarioSelecionadoInfo usuario in e.Usuarios)
            {
                if (usuario == null)
                {
                    continue;
                }
                destino.Add(new ResponsavelGantt()
                {
                    IdLoginPassword = usuario.IdLoginPassword,
                    PessoaNome = usuario.PessoaNome,
                    PessoaSobrenome = usuario.PessoaSobrenome,
                    PessoaEmail = usuario.PessoaEmail
                });
            }
        }
        
        public TarefaCronogramaGantt SelecionarTarefaCronograma(IWin32Window owner)
        {
            // Each ClientSelected event overwrites selecionada with the translated task, so the
            // last event wins. If that last event has an unusable id, the result goes back to null
            // even after an earlier valid pick. With no event at all the method returns null.
            TarefaCronogramaGantt selecionada = null;
            using (frmTarefaCronograma formularioTarefas = new frmTarefaCronograma())
            {
                formularioTarefas.ChildFormOpacity = 0.9;
                formularioTarefas.PanelEditVisible = false;
                formularioTarefas.PanelToolStripVisible = true;
                formularioTarefas.ConfirmarSelecaoComEnter = true;
                formularioTarefas.ManterSomenteBotaoSair = true;
                formularioTarefas.OcultarColunaSequencia = true;
                frmTarefaCronograma.ClientSelectedEventHandler aoSelecionar =
                    (remetente, e) => selecionada = _TraduzirTarefaCronograma(e);
                formularioTarefas.ClientSelected += aoSelecionar;
                formularioTarefas.ShowDialog(owner);
                formularioTarefas.ClientSelected -= aoSelecionar;
            }
            return selecionada;
        }

        private static TarefaCronogramaGantt _TraduzirTarefaCronograma(frmTarefaCronograma.ClientSelectedEventArgs e)
        {
            if (e == null)
            {
                return null;
            }
            Int32 idTarefaCronograma;
            // ClientId arrives as text and must parse as a positive Int32. Example: "42" gives id
            // 42 with ClientName as the name, while "0", "-3", "" or "abc" give null.
            if (!Int32.TryParse(e.ClientId, out idTarefaCronograma) || idTarefaCronograma <= 0)
            {
                return null;
            }
            return new TarefaCronogramaGantt()
            {
                IdTarefaCronograma = idTarefaCronograma,
                Nome = e.ClientName
            };
        }
        
        public OrdemCompraGantt SelecionarOrdemCompra(IWin32Window owner)
        {
            // The work happens in two steps: the dialog yields only an id, then
            // _ConsultarOrdemCompra reads the order from the database. A value of zero means there
            // was no valid pick, and the method returns null without a query. The second step also
            // returns null when the order is outside the logged-in company or the query fails.
            Int32 idOrdemCompra = _EscolherIdOrdemCompra(owner);
            if (idOrdemCompra <= 0)
            {
                return null;
            }
            return _ConsultarOrdemCompra(idOrdemCompra);
        }

        private static Int32 _EscolherIdOrdemCompra(IWin32Window owner)
        {
            Int32 idEscolhido = 0;
            using (frmOrdemCompra formularioOrdemCompra = new frmOrdemCompra())
            {
                formularioOrdemCompra.ChildFormOpacity = 0.9;
                formularioOrdemCompra.HidePanel = true;
                formularioOrdemCompra.PanelToolStripVisible = true;
                formularioOrdemCompra.ManterSomenteBotaoSair = true;
                // Unlike the task picker, an invalid id here leaves the earlier value alone. Only
                // a positive parsed id overwrites idEscolhido, so the last valid pick wins: picks
                // "15" then "" return 15. The code and client-name arguments are ignored.
                Action<String, String, String> aoSelecionar = (id, codigo, nomeCliente) =>
                {
                    Int32 valor;
                    if (Int32.TryParse(id, out valor) && valor > 0)
                    {
                        idEscolhido = valor;
                    }
                };
                formularioOrdemCompra.CodigoSelecionado += aoSelecionar;
                formularioOrdemCompra.ShowDialog(owner);
                formularioOrdemCompra.CodigoSelecionado -= aoSelecionar;
            }
            return idEscolhido;
        }

        private static OrdemCompraGantt _ConsultarOrdemCompra(Int32 idOrdemCompra)
        {
            OrdemCompraGantt ordemCompra = null;
            // Each call builds its own connection wrapper and closes it in finally, on success and
            // failure alike. Every database method in this class follows the same pattern, and
            // none keeps a connection between calls.
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                // Because of the INNER JOIN to client, an order whose client row is missing or
                // belongs to another company is not found at all. The order itself must also
                // belong to the logged-in company.
                String sql = "SELECT ordem_compra.id_ordem_compra,\n" +
                             "                                             ordem_compra.oc_codigo,\n" +
                             "                                             client.cli_nome,\n" +
                             "                                             ordem_compra.oc_data_recebimento\n" +
                             "                                      FROM ordem_compra\n" +
                             "                                      INNER JOIN client\n" +
                             "                                          ON ordem_compra.oc_id_cliente = client.cli_id_client\n" +
                             "                                          AND client.cli_fk_empresa = ordem_compra.oc_fk_id_empresa\n" +
                             "                                      WHERE ordem_compra.id_ordem_compra = @idOrdemCompra\n" +
                             "                                        AND ordem_compra.oc_fk_id_empresa = @idEmpresa";
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idOrdemCompra", idOrdemCompra);
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        // Only the first row is used. A NULL code or client name becomes an empty
                        // string and a NULL receipt date becomes a null DateTime?, so callers
                        // never see DBNull.
                        if (leitor.Read())
                        {
                            ordemCompra = new OrdemCompraGantt();
                            ordemCompra.IdOrdemCompra = leitor.GetInt32(leitor.GetOrdinal("id_ordem_compra"));
                            ordemCompra.NumeroOrdemCompra = leitor.IsDBNull(leitor.GetOrdinal("oc_codigo")) ? String.Empty : leitor.GetString(leitor.GetOrdinal("oc_codigo"));
                            ordemCompra.ClienteNome = leitor.IsDBNull(leitor.GetOrdinal("cli_nome")) ? String.Empty : leitor.GetString(leitor.GetOrdinal("cli_nome"));
                            ordemCompra.DataRecebimento = leitor.IsDBNull(leitor.GetOrdinal("oc_data_recebimento")) ? (DateTime?)null : leitor.GetDateTime(leitor.GetOrdinal("oc_data_recebimento"));
                        }
                    }
                }
            }
            catch (Exception erro)
            {
                // Errors are only handed to ErroHelper.Registrar under this method name and become
                // a null result. That is the same value as "not found", so callers cannot tell the
                // two cases apart.
                ErroHelper.Registrar(erro, "ServicosHospedeiroGantt._ConsultarOrdemCompra");
                ordemCompra = null;
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return ordemCompra;
        }
        
        public Int32 ContarProdutosDaOrdemCompra(Int32 idOrdemCompra)
        {
            // A non-positive id returns 0 without touching the database.
            if (idOrdemCompra <= 0)
            {
                return 0;
            }
            // Uses the same filter as the single-product lookup, so it counts exactly the lines
            // that ObterProdutoDaOrdemCompra could return for this order. Example: an order with
            // five lines, one deactivated and one whose product code is excluded, counts 3.
            String sql = "SELECT COUNT(*)" + FILTRO_PRODUTO_ESCOLHIVEL + " AND produto_ordem_compra.poc_fk_id_ordem_compra = @idOrdemCompra";
            Int32 quantidade = 0;
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idOrdemCompra", idOrdemCompra);
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // Convert.ToInt32 turns the bigint that COUNT(*) returns in PostgreSQL into
                    // Int32. A null or DBNull result leaves the count at 0. Errors are recorded
                    // and also return 0, the same value as an order with no pickable products.
                    object resultado = comando.ExecuteScalar();
                    if (resultado != null && resultado != DBNull.Value)
                    {
                        quantidade = Convert.ToInt32(resultado);
                    }
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "ServicosHospedeiroGantt.ContarProdutosDaOrdemCompra");
                quantidade = 0;
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return quantidade;
        }

        public ProdutoOrdemCompraGantt SelecionarProdutoDaOrdemCompra(IWin32Window owner, Int32 idOrdemCompra)
        {
            if (idOrdemCompra <= 0)
            {
                return null;
            }
            // Works like SelecionarOrdemCompra: a picker first, then a fresh query.
            // FiltroIdOrdemCompra limits the form to the given order. The chosen line is then read
            // again through ObterProdutoDaOrdemCompra, which applies the company and active
            // filters whatever the form showed, so it may still return null.
            Int32 idEscolhido = _EscolherIdProdutoDaOrdemCompra(owner, idOrdemCompra);
            if (idEscolhido <= 0)
            {
                return null;
            }
            return ObterProdutoDaOrdemCompra(idEscolhido);
        }

        private static Int32 _EscolherIdProdutoDaOrdemCompra(IWin32Window owner, Int32 idOrdemCompra)
        {
            Int32 idEscolhido = 0;
            using (frmProdutoOrdemCompra formularioProduto = new frmProdutoOrdemCompra())
            {
                formularioProduto.ChildFormOpacity = 0.9;
                formularioProduto.PanelEditVisible = false;
                formularioProduto.PanelToolStripVisible = true;
                formularioProduto.FiltroIdOrdemCompra = idOrdemCompra;
                formularioProduto.ManterSomenteBotaoSair = true;
                // A null argument or an id that does not parse to a positive Int32 is ignored. The
                // last valid selection wins, and 0 is returned if there was none.
                frmProdutoOrdemCompra.ClientSelectedEventHandler aoSelecionar = (remetente, e) =>
                {
                    if (e == null)
                    {
                        return;
                    }
                    Int32 valor;
                    if (Int32.TryParse(e.ClientId, out valor) && valor > 0)
                    {
                        idEscolhido = valor;
                    }
                };
                formularioProduto.ClientSelected += aoSelecionar;
                formularioProduto.ShowDialog(owner);
                formularioProduto.ClientSelected -= aoSelecionar;
            }
            return idEscolhido;
        }

        public ProdutoOrdemCompraGantt ObterProdutoDaOrdemCompra(Int32 idProdutoOrdemCompra)
        {
            if (idProdutoOrdemCompra <= 0)
            {
                return null;
            }
            // The column list goes in front of FILTRO_PRODUTO_ESCOLHIVEL, then the result is
            // narrowed to one order line by its id. mp_nome comes through the LEFT JOIN, so it is
            // NULL when the line has no manufacturer material and is then read as an empty string.
            String sql = "SELECT produto_ordem_compra.id_produto_ordem_compra,\n" +
                         "                                       codigo_produto.cp_id_codigo_produto,\n" +
                         "                                       codigo_produto.cp_codigo_produto_1,\n" +
                         "                                       codigo_produto.cp_nome_produto,\n" +
                         "                                       produto_ordem_compra.poc_quantidade_produto,\n" +
                         "                                       material_produto_fabricante.mp_nome" + FILTRO_PRODUTO_ESCOLHIVEL + " AND produto_ordem_compra.id_produto_ordem_compra = @idProdutoOrdemCompra";
            ProdutoOrdemCompraGantt produto = null;
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idProdutoOrdemCompra", idProdutoOrdemCompra);
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        if (leitor.Read())
                        {
                            produto = new ProdutoOrdemCompraGantt();
                            produto.IdProdutoOrdemCompra = leitor.GetInt32(leitor.GetOrdinal("id_produto_ordem_compra"));
                            produto.IdCodigoProduto = leitor.GetInt32(leitor.GetOrdinal("cp_id_codigo_produto"));
                            // cp_codigo_produto_1 is fetched with GetValue and Convert.ToString
                            // instead of GetString, so it becomes text whatever type the column
                            // holds. The other text columns use GetString, which needs a text
                            // column.
                            produto.CodigoProduto1 = leitor.IsDBNull(leitor.GetOrdinal("cp_codigo_produto_1")) ? String.Empty : Convert.ToString(leitor.GetValue(leitor.GetOrdinal("cp_codigo_produto_1")));
                            produto.NomeProduto = leitor.IsDBNull(leitor.GetOrdinal("cp_nome_produto")) ? String.Empty : leitor.GetString(leitor.GetOrdinal("cp_nome_produto"));
                            // A NULL quantity becomes 0. GetInt32 expects an integer column here.
                            produto.QuantidadeProduto = leitor.IsDBNull(leitor.GetOrdinal("poc_quantidade_produto")) ? 0 : leitor.GetInt32(leitor.GetOrdinal("poc_quantidade_produto"));
                            produto.NomeMaterialProduto = leitor.IsDBNull(leitor.GetOrdinal("mp_nome")) ? String.Empty : leitor.GetString(leitor.GetOrdinal("mp_nome"));
                        }
                    }
                }
            }
            catch (Exception erro)
            {
                // As in the order lookup, an error is recorded and turned into null, which the
                // caller cannot tell apart from "line not pickable".
                ErroHelper.Registrar(erro, "ServicosHospedeiroGantt.ObterProdutoDaOrdemCompra");
                produto = null;
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return produto;
        }
        
        public String RotuloCodigoProduto1()
        {
            // Returns the label text held in GlobalVariables.g_nlcNome_1, or an empty string when
            // that is null, so the caller can assign it to a caption without a null check.
            return gv.GlobalVariables.g_nlcNome_1 ?? String.Empty;
        }
        
        public void MostrarErro(Exception ex, String contexto, IWin32Window owner)
        {
            ErroHelper.Mostrar(ex, contexto, owner);
        }
        
        // ------------------------------------------------------------------
        // Versoes do cronograma
        //
        // O cabecalho da versao guarda a configuracao visual e o binario do
        // cronograma. Tarefas, precedentes, recursos e larguras de coluna
        // sao linhas proprias.
        // ------------------------------------------------------------------
        public Boolean DefinirVisibilidadeVersaoCronograma(Int32 idCronogramaVersao, Boolean visivel)
        {
            // Sets crv_ativo to 1 or 0. The UPDATE ... FROM joins the schedule, so the row changes
            // only when the version belongs to the logged-in user, its schedule is in the
            // logged-in company, and neither is marked deleted. The method returns true only if a
            // row changed. Another author's version, or an id that matches nothing, returns false
            // with no message. The flag matters to other users because the list and load queries
            // show non-authors only versions that are both published and active.
            if (idCronogramaVersao <= 0)
            {
                return false;
            }
            Boolean atualizado = false;
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                String sql = "UPDATE cronograma_versao\n" +
                             "                                         SET crv_ativo = @ativo\n" +
                             "                                       FROM cronograma\n" +
                             "                                      WHERE cronograma_versao.crv_fk_id_cronograma = cronograma.id_cronograma\n" +
                             "                                        AND cronograma_versao.id_cronograma_versao = @idVersao\n" +
                             "                                        AND cronograma_versao.crv_fk_id_login_password = @idUsuario\n" +
                             "                                        AND cronograma.crg_fk_id_empresa = @idEmpresa\n" +
                             "                                        AND cronograma.crg_excluir = 0\n" +
                             "                                        AND cronograma_versao.crv_excluir = 0";
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@ativo", visivel ? 1 : 0);
                    comando.Parameters.AddWithValue("@idVersao", idCronogramaVersao);
                    comando.Parameters.AddWithValue("@idUsuario", gv.GlobalVariables.idUsuarioLogado);
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    atualizado = comando.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception erro)
            {
                // Unlike the read methods, a failure here goes to ErroHelper.Mostrar with a fixed
                // message and no owner window, and the method returns false.
                ErroHelper.Mostrar(erro, "Falha ao alterar a visibilidade da versao do cronograma.");
                atualizado = false;
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return atualizado;
        }

        public IList<CronogramaVersaoResumoGantt> ListarVersoesCronograma(Int32 idOrdemCompra, Int32 idProdutoOrdemCompra)
        {
            List<CronogramaVersaoResumoGantt> resultado = new List<CronogramaVersaoResumoGantt>();
            // Both ids must be positive; otherwise the empty list is returned without a query.
            if (idOrdemCompra <= 0 || idProdutoOrdemCompra <= 0)
            {
                return resultado;
            }
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                // A version is listed when its schedule matches the order, product and company,
                // neither is deleted, and either it is published and active or the logged-in user
                // wrote it. Example with user 7: user 3's published and active version is listed,
                // user 3's draft or hidden version is not, and every undeleted version by user 7
                // is listed. The newest number comes first. The LEFT JOIN keeps versions whose
                // author has no login row, showing an empty login.
                String sql = "SELECT cronograma_versao.id_cronograma_versao,\n" +
                             "                                             cronograma_versao.crv_numero_versao,\n" +
                             "                                             cronograma_versao.crv_timestamp,\n" +
                             "                                             cronograma_versao.crv_comentario,\n" +
                             "                                             cronograma_versao.crv_ativo,\n" +
                             "                                             cronograma_versao.crv_publicado,\n" +
                             "                                             cronograma_versao.crv_fk_id_login_password,\n" +
                             "                                             login_password.lp_login\n" +
                             "                                      FROM cronograma_versao\n" +
                             "                                      INNER JOIN cronograma\n" +
                             "                                          ON cronograma_versao.crv_fk_id_cronograma = cronograma.id_cronograma\n" +
                             "                                      LEFT OUTER JOIN login_password\n" +
                             "                                          ON cronograma_versao.crv_fk_id_login_password = login_password.id_login_password\n" +
                             "                                      WHERE cronograma.crg_fk_id_empresa = @idEmpresa\n" +
                             "                                        AND cronograma.crg_fk_id_ordem_compra = @idOrdemCompra\n" +
                             "                                        AND cronograma.crg_fk_id_produto_ordem_compra = @idProdutoOrdemCompra\n" +
                             "                                        AND cronograma.crg_excluir = 0\n" +
                             "                                        AND cronograma_versao.crv_excluir = 0\n" +
                             "                                        AND ((cronograma_versao.crv_publicado = 1\n" +
                             "                                              AND cronograma_versao.crv_ativo = 1)\n" +
                             "                                             OR cronograma_versao.crv_fk_id_login_password = @idUsuario)\n" +
                             "                                      ORDER BY cronograma_versao.crv_numero_versao DESC";
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    comando.Parameters.AddWithValue("@idOrdemCompra", idOrdemCompra);
                    comando.Parameters.AddWithValue("@idProdutoOrdemCompra", idProdutoOrdemCompra);
                    comando.Parameters.AddWithValue("@idUsuario", gv.GlobalVariables.idUsuarioLogado);
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        while (leitor.Read())
                        {
                            // A NULL author reads as 0, and the > 0 test stops such a version from
                            // matching a logged-in id of 0. PodeAlterarVisibilidade needs both
                            // authorship and publication, so the author's own drafts are listed
                            // but not offered for hiding.
                            Int32 idUsuario = _LerInteiro(leitor, "crv_fk_id_login_password");
                            Boolean ehAutor = idUsuario > 0 && idUsuario == gv.GlobalVariables.idUsuarioLogado;
                            Boolean publicado = _LerInteiro(leitor, "crv_publicado") == 1;
                            resultado.Add(new CronogramaVersaoResumoGantt()
                            {
                                IdCronogramaVersao = leitor.GetInt32(leitor.GetOrdinal("id_cronograma_versao")),
                                NumeroVersao = leitor.GetInt32(leitor.GetOrdinal("crv_numero_versao")),
                                DataGravacao = leitor.GetDateTime(leitor.GetOrdinal("crv_timestamp")),
                                Comentario = _LerTexto(leitor, "crv_comentario"),
                                UsuarioLogin = _LerTexto(leitor, "lp_login"),
                                Ativo = _LerInteiro(leitor, "crv_ativo") == 1,
                                Publicado = publicado,
                                EhAutor = ehAutor,
                                PodeAlterarVisibilidade = ehAutor && publicado
                            });
                        }
                    }
                }
            }
            catch (Exception erro)
            {
                // Any error clears the rows already added, so the caller gets an empty list rather
                // than a partial one.
                ErroHelper.Registrar(erro, "ServicosHospedeiroGantt.ListarVersoesCronograma");
                resultado.Clear();
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return resultado;
        }

        public Int32 GravarVersaoCronograma(CronogramaVersaoGantt versao)
        {
            // At least one task is required. Visual must be present because both the header and
            // the column writes read it. Precedents, resources and columns may be null or empty.
            // Rejected input returns 0 without any message.
            if (versao == null || versao.IdOrdemCompra <= 0 || versao.IdProdutoOrdemCompra <= 0 ||
                versao.Visual == null || versao.Tarefas == null || versao.Tarefas.Count == 0)
            {
                return 0;
            }
            Int32 numeroVersaoGravada = 0;
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            NpgsqlTransaction transacao = null;
            try
            {
                NpgsqlConnection cn = conexao.getConexionPostgreSQL();
                // Every insert runs on this one connection inside this transaction. A failure at
                // any step therefore undoes the new schedule row, the header and every child row
                // written so far.
                transacao = cn.BeginTransaction();

                // The lock has to come before the schedule lookup and the numbering. With it, a
                // second save in the same company waits until this transaction commits or rolls
                // back, and then sees the new version. Example: two saves on a schedule whose
                // latest version is 3 get 4 and 5 instead of both getting 4.
                _TravarNumeracaoVersaoCronograma(cn, transacao);
                Int32 idCronograma = _ObterOuCriarCronograma(cn, transacao, versao);
                Int32 numeroVersao;
                Int32? idVersaoAnterior;
                _ProximaVersaoDoCronograma(cn, transacao, idCronograma, out numeroVersao, out idVersaoAnterior);

                // The header id returned by the insert links every child row, so the children can
                // only be written after it exists.
                Int32 idVersao = _InserirCabecalhoVersao(cn, transacao, idCronograma, numeroVersao, idVersaoAnterior, versao);
                _InserirTarefasVersao(cn, transacao, idVersao, versao.Tarefas);
                _InserirPrecedentesVersao(cn, transacao, idVersao, versao.Precedentes);
                _InserirRecursosVersao(cn, transacao, idVersao, versao.Recursos);
                _InserirColunasVersao(cn, transacao, idVersao, versao.Visual.Colunas);

                transacao.Commit();
                // The returned value is the version number shown to the user, not the row id. A
                // return of 0 means nothing was saved.
                numeroVersaoGravada = numeroVersao;
            }
            catch (Exception erro)
            {
                // Rollback is attempted only if the transaction was started. A rollback error is
                // recorded separately, so the original error still reaches ErroHelper.Mostrar.
                if (transacao != null)
                {
                    try { transacao.Rollback(); }
                    catch (Exception erroRollback) { ErroHelper.Registrar(erroRollback, "ServicosHospedeiroGantt.GravarVersaoCronograma.Rollback"); }
                }
                ErroHelper.Mostrar(erro, "Falha ao gravar a versao do cronograma no banco de dados.");
                numeroVersaoGravada = 0;
            }
            finally
            {
                // The transaction is disposed before the connection closes. The advisory lock is
                // transaction-scoped, so it is released when the transaction ends, whether it
                // committed or rolled back.
                if (transacao != null) { transacao.Dispose(); }
                conexao.closeConexionPostgreSQL();
            }
            return numeroVersaoGravada;
        }

        private static void _TravarNumeracaoVersaoCronograma(NpgsqlConnection cn, NpgsqlTransaction transacao)
        {
            // Duas janelas do mesmo cronograma podem gravar quase ao mesmo
            // tempo; sem isto as duas liam a mesma MAX(crv_numero_versao).
            using (NpgsqlCommand comando = new NpgsqlCommand("SELECT pg_advisory_xact_lock(@classe, @idEmpresa)", cn, transacao))
            {
                // pg_advisory_xact_lock waits until the key pair is free and holds it until the
                // transaction ends; there is no explicit unlock. Because the key includes the
                // company id, saves of different schedules in the same company also wait for each
                // other, while saves in different companies do not contend.
                comando.Parameters.AddWithValue("@classe", CHAVE_TRAVA_VERSAO_CRONOGRAMA);
                comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                comando.ExecuteNonQuery();
            }
        }

        private static Int32 _ObterOuCriarCronograma(NpgsqlConnection cn, NpgsqlTransaction transacao, CronogramaVersaoGantt versao)
        {
            // Looks up the non-deleted schedule for this company, order and product, and
            // ExecuteScalar takes the first match. Under the advisory lock taken earlier, two
            // saves cannot both miss the row and insert it twice.
            using (NpgsqlCommand consulta = new NpgsqlCommand(
                "SELECT id_cronograma\n" +
                "                                      FROM cronograma\n" +
                "                                      WHERE crg_fk_id_empresa = @idEmpresa\n" +
                "                                        AND crg_fk_id_ordem_compra = @idOrdemCompra\n" +
                "                                        AND crg_fk_id_produto_ordem_compra = @idProdutoOrdemCompra\n" +
                "                                        AND crg_excluir = 0", cn, transacao))
            {
                consulta.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                consulta.Parameters.AddWithValue("@idOrdemCompra", versao.IdOrdemCompra);
                consulta.Parameters.AddWithValue("@idProdutoOrdemCompra", versao.IdProdutoOrdemCompra);
                object resultado = consulta.ExecuteScalar();
                if (resultado != null && resultado != DBNull.Value)
                {
                    return Convert.ToInt32(resultado);
                }
            }
            // With no match, a schedule row is inserted and its new id read back through
            // RETURNING. It is created inside the caller's transaction, so it disappears if the
            // version save later fails.
            using (NpgsqlCommand inclusao = new NpgsqlCommand(
                "INSERT INTO cronograma\n                                    (crg_fk_id_empresa, crg_fk_id_ordem_compra, crg_fk_id_produto_ordem_compra)\n                                    VALUES (@idEmpresa, @idOrdemCompra, @idProdutoOrdemCompra)\n                                    RETURNING id_cronograma", cn, transacao))
            {
                inclusao.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                inclusao.Parameters.AddWithValue("@idOrdemCompra", versao.IdOrdemCompra);
                inclusao.Parameters.AddWithValue("@idProdutoOrdemCompra", versao.IdProdutoOrdemCompra);
                return Convert.ToInt32(inclusao.ExecuteScalar());
            }
        }

        private static void _ProximaVersaoDoCronograma(NpgsqlConnection cn, NpgsqlTransaction transacao, Int32 idCronograma,
                                                        out Int32 numeroVersao, out Int32? idVersaoAnterior)
        {
            // Defaults for a schedule with no versions yet: number 1 and no previous version.
            numeroVersao = 1;
            idVersaoAnterior = null;
            // The latest version is found by number with no crv_excluir filter, so deleted
            // versions still count and their numbers are not reused. Example: versions 1 to 4 with
            // version 4 deleted give new number 5, with the id of version 4 as the previous one.
            using (NpgsqlCommand consulta = new NpgsqlCommand(
                "SELECT id_cronograma_versao, crv_numero_versao\n" +
                "                                      FROM cronograma_versao\n" +
                "                                      WHERE crv_fk_id_cronograma = @idCronograma\n" +
                "                                        AND crv_fk_id_company = @idEmpresaLogada\n" +
                "                                      ORDER BY crv_numero_versao DESC\n" +
                "                                      LIMIT 1", cn, transacao))
            {
                consulta.Parameters.AddWithValue("@idCronograma", idCronograma);
                consulta.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                using (NpgsqlDataReader leitor = consulta.ExecuteReader())
                {
                    if (leitor.Read())
                    {
                        idVersaoAnterior = leitor.GetInt32(leitor.GetOrdinal("id_cronograma_versao"));
                        numeroVersao = leitor.GetInt32(leitor.GetOrdinal("crv_numero_versao")) + 1;
                    }
                }
            }
        }

        private static Int32 _InserirCabecalhoVersao(NpgsqlConnection cn, NpgsqlTransaction transacao, Int32 idCronograma,
                                                      Int32 numeroVersao, Int32? idVersaoAnterior, CronogramaVersaoGantt versao)
        {
            // Writes every header column in one INSERT, storing the previous version's id or NULL
            // for version 1. Optional values pass through _ValorOuNulo and _TextoOuNulo, so nulls
            // and empty strings are stored as SQL NULL. Booleans are stored as 1 or 0, and Zoom is
            // widened to Double.
            ConfiguracaoVisualGantt v = versao.Visual;
            using (NpgsqlCommand comando = new NpgsqlCommand(
                "INSERT INTO cronograma_versao\n                                    (crv_fk_id_cronograma, crv_numero_versao, crv_fk_id_versao_anterior,\n                                     crv_comentario, crv_fk_id_login_password,\n                                     crv_data_inicio_projeto, crv_agora_ticks,\n                                     crv_oc_numero, crv_oc_cliente_nome, crv_oc_data_recebimento,\n                                     crv_fk_id_codigo_produto, crv_produto_codigo, crv_produto_nome,\n                                     crv_produto_quantidade, crv_produto_material,\n                                     crv_janela_esquerda, crv_janela_topo, crv_janela_largura,\n                                     crv_janela_altura, crv_janela_estado,\n                                     crv_distancia_divisor, crv_aba_selecionada, crv_versao_layout_abas,\n                                     crv_resolucao_tempo, crv_zoom, crv_largura_menor, crv_largura_maior,\n                                     crv_mostrar_relacoes, crv_mostrar_folga, crv_mostrar_instrucoes,\n                                     crv_cor_tarefa_rotulo, crv_cor_tarefa_borda, crv_cor_tarefa_fundo,\n                                     crv_cor_tarefa_progresso, crv_cor_tarefa_folga,\n                                     crv_cor_critica_rotulo, crv_cor_critica_borda, crv_cor_critica_fundo,\n                                     crv_cor_critica_progresso, crv_cor_critica_folga,\n                                     crv_cor_cabecalho_texto, crv_cor_cabecalho_borda,\n                                     crv_cor_cabecalho_claro, crv_cor_cabecalho_escuro,\n                                     crv_snapshot_binario, crv_snapshot_hash,\n                                     crv_snapshot_tamanho, crv_snapshot_formato)\n                                    VALUES\n                                    (@idCronograma, @numeroVersao, @idVersaoAnterior,\n                                     @comentario, @idUsuario,\n                                     @dataInicioProjeto, @agoraTicks,\n                                     @ocNumero, @ocClienteNome, @ocDataRecebimento,\n                                     @idCodigoProduto, @produtoCodigo, @produtoNome,\n                                     @produtoQuantidade, @produtoMaterial,\n                                     @janelaEsquerda, @janelaTopo, @janelaLargura,\n                                     @janelaAltura, @janelaEstado,\n                                     @distanciaDivisor, @abaSelecionada, @versaoLayoutAbas,\n                                     @resolucaoTempo, @zoom, @larguraMenor, @larguraMaior,\n                                     @mostrarRelacoes, @mostrarFolga, @mostrarInstrucoes,\n                                     @corTarefaRotulo, @corTarefaBorda, @corTarefaFundo,\n                                     @corTarefaProgresso, @corTarefaFolga,\n                                     @corCriticaRotulo, @corCriticaBorda, @corCriticaFundo,\n                                     @corCriticaProgresso, @corCriticaFolga,\n                                     @corCabecalhoTexto, @corCabecalhoBorda,\n                                     @corCabecalhoClaro, @corCabecalhoEscuro,\n                                     @snapshotBinario, @snapshotHash,\n                                     @snapshotTamanho, @snapshotFormato)\n                                    RETURNING id_cronograma_versao", cn, transacao))
            {
                comando.Parameters.AddWithValue("@idCronograma", idCronograma);
                comando.Parameters.AddWithValue("@numeroVersao", numeroVersao);
                comando.Parameters.AddWithValue("@idVersaoAnterior", _ValorOuNulo(idVersaoAnterior));
                comando.Parameters.AddWithValue("@comentario", _TextoOuNulo(versao.Comentario));
                comando.Parameters.AddWithValue("@idUsuario", gv.GlobalVariables.idUsuarioLogado);
                comando.Parameters.AddWithValue("@dataInicioProjeto", versao.DataInicioProjeto);
                comando.Parameters.AddWithValue("@agoraTicks", versao.AgoraTicks);
                comando.Parameters.AddWithValue("@ocNumero", _TextoOuNulo(v.ParametrosNumeroOrdemCompra));
                comando.Parameters.AddWithValue("@ocClienteNome", _TextoOuNulo(v.ParametrosClienteNome));
                comando.Parameters.AddWithValue("@ocDataRecebimento", _ValorOuNulo(v.ParametrosDataRecebimentoOrdemCompra));
                comando.Parameters.AddWithValue("@idCodigoProduto", v.ParametrosIdCodigoProduto);
                comando.Parameters.AddWithValue("@produtoCodigo", _TextoOuNulo(v.ParametrosCodigoProduto1));
                comando.Parameters.AddWithValue("@produtoNome", _TextoOuNulo(v.ParametrosNomeProduto));
                comando.Parameters.AddWithValue("@produtoQuantidade", v.ParametrosQuantidadeProduto);
                comando.Parameters.AddWithValue("@produtoMaterial", _TextoOuNulo(v.ParametrosNomeMaterialProduto));
                // Window position, size and state, splitter distance, selected tab, layout and
                // time resolution are plain integers. _LerCabecalhoVersao reads them back with
                // _LerInteiro, so a NULL in the database comes back as 0.
                comando.Parameters.AddWithValue("@janelaEsquerda", v.JanelaEsquerda);
                comando.Parameters.AddWithValue("@janelaTopo", v.JanelaTopo);
                comando.Parameters.AddWithValue("@janelaLargura", v.JanelaLargura);
                comando.Parameters.AddWithValue("@janelaAltura", v.JanelaAltura);
                comando.Parameters.AddWithValue("@janelaEstado", v.JanelaEstado);
                comando.Parameters.AddWithValue("@distanciaDivisor", v.DistanciaDivisor);
                comando.Parameters.AddWithValue("@abaSelecionada", v.AbaSelecionada);
                comando.Parameters.AddWithValue("@versaoLayoutAbas", v.VersaoLayoutAbas);
                comando.Parameters.AddWithValue("@resolucaoTempo", v.ResolucaoTempo);
                comando.Parameters.AddWithValue("@zoom", (Double)v.Zoom);
                comando.Parameters.AddWithValue("@larguraMenor", v.LarguraMenor);
                comando.Parameters.AddWithValue("@larguraMaior", v.LarguraMaior);
                comando.Parameters.AddWithValue("@mostrarRelacoes", v.MostrarRelacoes ? 1 : 0);
                comando.Parameters.AddWithValue("@mostrarFolga", v.MostrarFolga ? 1 : 0);
                comando.Parameters.AddWithValue("@mostrarInstrucoes", v.MostrarInstrucoes ? 1 : 0);
                // Each color is an optional integer. NULL is written when the caller leaves it
                // unset, and _LerInteiroOpcional restores that null on load, which keeps "no
                // custom color" apart from a stored color value of 0.
                comando.Parameters.AddWithValue("@corTarefaRotulo", _ValorOuNulo(v.CorTarefaRotulo));
                comando.Parameters.AddWithValue("@corTarefaBorda", _ValorOuNulo(v.CorTarefaBorda));
                comando.Parameters.AddWithValue("@corTarefaFundo", _ValorOuNulo(v.CorTarefaFundo));
                comando.Parameters.AddWithValue("@corTarefaProgresso", _ValorOuNulo(v.CorTarefaProgresso));
                comando.Parameters.AddWithValue("@corTarefaFolga", _ValorOuNulo(v.CorTarefaFolga));
                comando.Parameters.AddWithValue("@corCriticaRotulo", _ValorOuNulo(v.CorCriticaRotulo));
                comando.Parameters.AddWithValue("@corCriticaBorda", _ValorOuNulo(v.CorCriticaBorda));
                comando.Parameters.AddWithValue("@corCriticaFundo", _ValorOuNulo(v.CorCriticaFundo));
                comando.Parameters.AddWithValue("@corCriticaProgresso", _ValorOuNulo(v.CorCriticaProgresso));
                comando.Parameters.AddWithValue("@corCriticaFolga", _ValorOuNulo(v.CorCriticaFolga));
                comando.Parameters.AddWithValue("@corCabecalhoTexto", _ValorOuNulo(v.CorCabecalhoTexto));
                comando.Parameters.AddWithValue("@corCabecalhoBorda", _ValorOuNulo(v.CorCabecalhoBorda));
                comando.Parameters.AddWithValue("@corCabecalhoClaro", _ValorOuNulo(v.CorCabecalhoClaro));
                comando.Parameters.AddWithValue("@corCabecalhoEscuro", _ValorOuNulo(v.CorCabecalhoEscuro));
                Byte[] binario = versao.SnapshotBinario;
                // The snapshot parameter is typed explicitly as Bytea rather than inferred. A null
                // or empty array is stored as NULL, and the hash, size and format are then NULL as
                // well. Example: a 2048-byte array stores the bytes, their 64-character hex
                // SHA-256, the size 2048, and the format text if it is not empty.
                NpgsqlParameter parametroBinario = new NpgsqlParameter("@snapshotBinario", NpgsqlTypes.NpgsqlDbType.Bytea);
                parametroBinario.Value = (binario != null && binario.Length > 0) ? (Object)binario : DBNull.Value;
                comando.Parameters.Add(parametroBinario);
                comando.Parameters.AddWithValue("@snapshotHash", _TextoOuNulo(_HashSha256(binario)));
                comando.Parameters.AddWithValue("@snapshotTamanho", (binario == null || binario.Length == 0) ? (Object)DBNull.Value : binario.Length);
                comando.Parameters.AddWithValue("@snapshotFormato", (binario == null || binario.Length == 0) ? (Object)DBNull.Value : _TextoOuNulo(versao.SnapshotFormato));
                // RETURNING gives the new header id, and ExecuteScalar hands it back as the
                // method's result.
                return Convert.ToInt32(comando.ExecuteScalar());
            }
        }

        private static void _InserirTarefasVersao(NpgsqlConnection cn, NpgsqlTransaction transacao, Int32 idVersao,
                                                   List<TarefaVersaoGantt> tarefas)
        {
            // One INSERT per task, in list order, inside the caller's transaction, skipping null
            // entries. IndiceLocal is stored as given, so skipping a null entry does not shift the
            // indexes of later tasks.
            foreach (TarefaVersaoGantt tarefa in tarefas)
            {
                if (tarefa == null)
                {
                    continue;
                }
                using (NpgsqlCommand comando = new NpgsqlCommand(
                    "INSERT INTO cronograma_versao_tarefa\n                                    (cvt_fk_id_cronograma_versao, cvt_indice_local, cvt_nome,\n                                     cvt_fk_id_tarefa_cronograma,\n                                     cvt_inicio_ticks, cvt_fim_ticks, cvt_duracao_ticks,\n                                     cvt_duracao_trabalho_ticks, cvt_percentual_concluido,\n                                     cvt_colapsada, cvt_trabalha_sabado, cvt_trabalha_domingo,\n                                     cvt_inicio_real_ticks, cvt_fim_real_ticks, cvt_entrega,\n                                     cvt_indice_grupo, cvt_indice_split, cvt_ordem_parte)\n                                    VALUES\n                                    (@idVersao, @indiceLocal, @nome,\n                                     @idTarefaCronograma,\n                                     @inicioTicks, @fimTicks, @duracaoTicks,\n                                     @duracaoTrabalhoTicks, @percentualConcluido,\n                                     @colapsada, @trabalhaSabado, @trabalhaDomingo,\n                                     @inicioRealTicks, @fimRealTicks, @entrega,\n                                     @indiceGrupo, @indiceSplit, @ordemParte)", cn, transacao))
                {
                    comando.Parameters.AddWithValue("@idVersao", idVersao);
                    comando.Parameters.AddWithValue("@indiceLocal", tarefa.IndiceLocal);
                    comando.Parameters.AddWithValue("@nome", _TextoOuNulo(tarefa.Nome));
                    // Task link, work duration, actual start and end, delivery, group, split and
                    // part order are optional and go to the database as NULL when unset.
                    comando.Parameters.AddWithValue("@idTarefaCronograma", _ValorOuNulo(tarefa.IdTarefaCronograma));
                    comando.Parameters.AddWithValue("@inicioTicks", tarefa.InicioTicks);
                    comando.Parameters.AddWithValue("@fimTicks", tarefa.FimTicks);
                    comando.Parameters.AddWithValue("@duracaoTicks", tarefa.DuracaoTicks);
                    comando.Parameters.AddWithValue("@duracaoTrabalhoTicks", _ValorOuNulo(tarefa.DuracaoTrabalhoTicks));
                    // The Single percentage is widened to Double for the insert. _LerTarefasVersao
                    // reads it back as Double and narrows it to Single.
                    comando.Parameters.AddWithValue("@percentualConcluido", (Double)tarefa.PercentualConcluido);
                    comando.Parameters.AddWithValue("@colapsada", tarefa.Colapsada ? 1 : 0);
                    comando.Parameters.AddWithValue("@trabalhaSabado", tarefa.TrabalhaSabado ? 1 : 0);
                    comando.Parameters.AddWithValue("@trabalhaDomingo", tarefa.TrabalhaDomingo ? 1 : 0);
                    comando.Parameters.AddWithValue("@inicioRealTicks", _ValorOuNulo(tarefa.InicioRealTicks));
                    comando.Parameters.AddWithValue("@fimRealTicks", _ValorOuNulo(tarefa.FimRealTicks));
                    comando.Parameters.AddWithValue("@entrega", _ValorOuNulo(tarefa.Entrega));
                    comando.Parameters.AddWithValue("@indiceGrupo", _ValorOuNulo(tarefa.IndiceGrupo));
                    comando.Parameters.AddWithValue("@indiceSplit", _ValorOuNulo(tarefa.IndiceSplit));
                    comando.Parameters.AddWithValue("@ordemParte", _ValorOuNulo(tarefa.OrdemParte));
                    comando.ExecuteNonQuery();
                }
            }
        }

        private static void _InserirPrecedentesVersao(NpgsqlConnection cn, NpgsqlTransaction transacao, Int32 idVersao,
                                                       List<PrecedenteVersaoGantt> precedentes)
        {
            // A null or empty list inserts nothing, so a version without links is still valid.
            if (precedentes == null || precedentes.Count == 0)
            {
                return;
            }
            foreach (PrecedenteVersaoGantt precedente in precedentes)
            {
                if (precedente == null)
                {
                    continue;
                }
                using (NpgsqlCommand comando = new NpgsqlCommand(
                    "INSERT INTO cronograma_versao_precedente\n                                    (cvp_fk_id_cronograma_versao, cvp_indice_precedente,\n                                     cvp_indice_dependente, cvp_paralelo)\n                                    VALUES (@idVersao, @indicePrecedente, @indiceDependente, @paralelo)", cn, transacao))
                {
                    comando.Parameters.AddWithValue("@idVersao", idVersao);
                    comando.Parameters.AddWithValue("@indicePrecedente", precedente.IndicePrecedente);
                    comando.Parameters.AddWithValue("@indiceDependente", precedente.IndiceDependente);
                    // Paralelo is a nullable Single, sent through the Single? overload of
                    // _ValorOuNulo, which converts it to decimal; _LerFracaoOpcional reads it back
                    // with GetDecimal. Example: 0.25f is stored as 0.25.
                    comando.Parameters.AddWithValue("@paralelo", _ValorOuNulo(precedente.Paralelo));
                    comando.ExecuteNonQuery();
                }
            }
        }

        private static void _InserirRecursosVersao(NpgsqlConnection cn, NpgsqlTransaction transacao, Int32 idVersao,
                                                    List<RecursoVersaoGantt> recursos)
        {
            if (recursos == null || recursos.Count == 0)
            {
                return;
            }
            foreach (RecursoVersaoGantt recurso in recursos)
            {
                if (recurso == null)
                {
                    continue;
                }
                using (NpgsqlCommand comando = new NpgsqlCommand(
                    "INSERT INTO cronograma_versao_recurso\n                                    (cvr_fk_id_cronograma_versao, cvr_indice_tarefa, cvr_ordem,\n                                     cvr_fk_id_login_password, cvr_nome)\n                                    VALUES (@idVersao, @indiceTarefa, @ordem, @idLoginPassword, @nome)", cn, transacao))
                {
                    comando.Parameters.AddWithValue("@idVersao", idVersao);
                    comando.Parameters.AddWithValue("@indiceTarefa", recurso.IndiceTarefa);
                    comando.Parameters.AddWithValue("@ordem", recurso.Ordem);
                    comando.Parameters.AddWithValue("@idLoginPassword", _ValorOuNulo(recurso.IdLoginPassword));
                    // A null name is stored as an empty string, not NULL, unlike the text fields
                    // that go through _TextoOuNulo. IdLoginPassword may be NULL for a resource not
                    // tied to a login.
                    comando.Parameters.AddWithValue("@nome", recurso.Nome ?? String.Empty);
                    comando.ExecuteNonQuery();
                }
            }
        }

        private static void _InserirColunasVersao(NpgsqlConnection cn, NpgsqlTransaction transacao, Int32 idVersao,
                                                   List<ColunaGridGantt> colunas)
        {
            if (colunas == null || colunas.Count == 0)
            {
                return;
            }
            foreach (ColunaGridGantt coluna in colunas)
            {
                // Columns with a null or empty name are skipped, so only named columns keep a
                // stored width and display order.
                if (coluna == null || String.IsNullOrEmpty(coluna.Nome))
                {
                    continue;
                }
                using (NpgsqlCommand comando = new NpgsqlCommand(
                    "INSERT INTO cronograma_versao_coluna\n                                    (cvc_fk_id_cronograma_versao, cvc_nome, cvc_largura, cvc_ordem_exibicao)\n                                    VALUES (@idVersao, @nome, @largura, @ordemExibicao)", cn, transacao))
                {
                    comando.Parameters.AddWithValue("@idVersao", idVersao);
                    comando.Parameters.AddWithValue("@nome", coluna.Nome);
                    comando.Parameters.AddWithValue("@largura", coluna.Largura);
                    comando.Parameters.AddWithValue("@ordemExibicao", coluna.OrdemExibicao);
                    comando.ExecuteNonQuery();
                }
            }
        }

        public Boolean PublicarVersaoCronograma(Int32 idCronogramaVersao)
        {
            if (idCronogramaVersao <= 0)
            {
                return false;
            }
            Boolean atualizado = false;
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                // Marks the version published and stamps crv_data_publicacao with the database
                // clock. The crv_publicado = 0 condition makes this a one-time change: a second
                // call on the same version updates nothing and returns false. Another user's
                // version, another company's version or a deleted one also returns false.
                String sql = "UPDATE cronograma_versao\n" +
                             "                                         SET crv_publicado = 1,\n" +
                             "                                             crv_data_publicacao = CURRENT_TIMESTAMP\n" +
                             "                                        FROM cronograma\n" +
                             "                                       WHERE cronograma_versao.crv_fk_id_cronograma = cronograma.id_cronograma\n" +
                             "                                         AND cronograma_versao.id_cronograma_versao = @idVersao\n" +
                             "                                         AND cronograma_versao.crv_fk_id_login_password = @idUsuario\n" +
                             "                                         AND cronograma_versao.crv_publicado = 0\n" +
                             "                                         AND cronograma.crg_fk_id_empresa = @idEmpresa\n" +
                             "                                         AND cronograma.crg_excluir = 0\n" +
                             "                                         AND cronograma_versao.crv_excluir = 0";
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    comando.Parameters.AddWithValue("@idVersao", idCronogramaVersao);
                    comando.Parameters.AddWithValue("@idUsuario", gv.GlobalVariables.idUsuarioLogado);
                    comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    atualizado = comando.ExecuteNonQuery() > 0;
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Mostrar(erro, "Falha ao publicar a versao do cronograma.");
                atualizado = false;
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return atualizado;
        }

        public Boolean AlterarVersaoCronograma(CronogramaVersaoGantt versao)
        {
            // Needs the existing version id rather than order and product ids. The schedule, the
            // version number and the previous-version link are left as they were.
            if (versao == null || versao.IdCronogramaVersao <= 0 ||
                versao.Visual == null || versao.Tarefas == null || versao.Tarefas.Count == 0)
            {
                return false;
            }
            Boolean atualizado = false;
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            NpgsqlTransaction transacao = null;
            try
            {
                NpgsqlConnection cn = conexao.getConexionPostgreSQL();
                transacao = cn.BeginTransaction();
                // Children are replaced only when the header UPDATE matched, which means the
                // version is the logged-in user's, unpublished and not deleted. If it matched
                // nothing, nothing is deleted, atualizado stays false, and the commit below ends a
                // transaction that changed no rows. Published versions therefore cannot be edited
                // through this method.
                if (_AtualizarCabecalhoVersao(cn, transacao, versao))
                {
                    // Delete, then reinsert: the old tasks, precedents, resources and columns are
                    // removed and the caller's full lists are written. The stored children then
                    // equal the lists passed in, with no merging.
                    _ApagarFilhasDaVersao(cn, transacao, versao.IdCronogramaVersao);
                    _InserirTarefasVersao(cn, transacao, versao.IdCronogramaVersao, versao.Tarefas);
                    _InserirPrecedentesVersao(cn, transacao, versao.IdCronogramaVersao, versao.Precedentes);
                    _InserirRecursosVersao(cn, transacao, versao.IdCronogramaVersao, versao.Recursos);
                    _InserirColunasVersao(cn, transacao, versao.IdCronogramaVersao, versao.Visual.Colunas);
                    atualizado = true;
                }
                transacao.Commit();
            }
            catch (Exception erro)
            {
                if (transacao != null)
                {
                    try { transacao.Rollback(); }
                    catch (Exception erroRollback) { ErroHelper.Registrar(erroRollback, "ServicosHospedeiroGantt.AlterarVersaoCronograma.Rollback"); }
                }
                ErroHelper.Mostrar(erro, "Falha ao alterar a versao do cronograma.");
                atualizado = false;
            }
            finally
            {
                if (transacao != null) { transacao.Dispose(); }
                conexao.closeConexionPostgreSQL();
            }
            return atualizado;
        }

        private static Boolean _AtualizarCabecalhoVersao(NpgsqlConnection cn, NpgsqlTransaction transacao, CronogramaVersaoGantt versao)
        {
            ConfiguracaoVisualGantt g = versao.Visual;
            // Sets the same values with the same conversions as _InserirCabecalhoVersao, except
            // the schedule, number, previous-version and author columns, which are left untouched.
            // The WHERE repeats the author, unpublished, company and deletion checks of
            // PublicarVersaoCronograma, and the return value says whether a row matched.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                "UPDATE cronograma_versao\n                                         SET crv_comentario = @comentario,\n                                             crv_data_inicio_projeto = @dataInicioProjeto,\n                                             crv_agora_ticks = @agoraTicks,\n                                             crv_oc_numero = @ocNumero,\n                                             crv_oc_cliente_nome = @ocClienteNome,\n                                             crv_oc_data_recebimento = @ocDataRecebimento,\n                                             crv_fk_id_codigo_produto = @idCodigoProduto,\n                                             crv_produto_codigo = @produtoCodigo,\n                                             crv_produto_nome = @produtoNome,\n                                             crv_produto_quantidade = @produtoQuantidade,\n                                             crv_produto_material = @produtoMaterial,\n                                             crv_janela_esquerda = @janelaEsquerda,\n                                             crv_janela_topo = @janelaTopo,\n                                             crv_janela_largura = @janelaLargura,\n                                             crv_janela_altura = @janelaAltura,\n                                             crv_janela_estado = @janelaEstado,\n                                             crv_distancia_divisor = @distanciaDivisor,\n                                             crv_aba_selecionada = @abaSelecionada,\n                                             crv_versao_layout_abas = @versaoLayoutAbas,\n                                             crv_resolucao_tempo = @resolucaoTempo,\n                                             crv_zoom = @zoom,\n                                             crv_largura_menor = @larguraMenor,\n                                             crv_largura_maior = @larguraMaior,\n                                             crv_mostrar_relacoes = @mostrarRelacoes,\n                                             crv_mostrar_folga = @mostrarFolga,\n                                             crv_mostrar_instrucoes = @mostrarInstrucoes,\n                                             crv_cor_tarefa_rotulo = @corTarefaRotulo,\n                                             crv_cor_tarefa_borda = @corTarefaBorda,\n                                             crv_cor_tarefa_fundo = @corTarefaFundo,\n                                             crv_cor_tarefa_progresso = @corTarefaProgresso,\n                                             crv_cor_tarefa_folga = @corTarefaFolga,\n                                             crv_cor_critica_rotulo = @corCriticaRotulo,\n                                             crv_cor_critica_borda = @corCriticaBorda,\n                                             crv_cor_critica_fundo = @corCriticaFundo,\n                                             crv_cor_critica_progresso = @corCriticaProgresso,\n                                             crv_cor_critica_folga = @corCriticaFolga,\n                                             crv_cor_cabecalho_texto = @corCabecalhoTexto,\n                                             crv_cor_cabecalho_borda = @corCabecalhoBorda,\n                                             crv_cor_cabecalho_claro = @corCabecalhoClaro,\n                                             crv_cor_cabecalho_escuro = @corCabecalhoEscuro,\n                                             crv_snapshot_binario = @snapshotBinario,\n                                             crv_snapshot_hash = @snapshotHash,\n                                             crv_snapshot_tamanho = @snapshotTamanho,\n                                             crv_snapshot_formato = @snapshotFormato\n                                        FROM cronograma\n                                       WHERE cronograma_versao.crv_fk_id_cronograma = cronograma.id_cronograma\n                                         AND cronograma_versao.id_cronograma_versao = @idVersao\n                                         AND cronograma_versao.crv_fk_id_login_password = @idUsuario\n                                         AND cronograma_versao.crv_publicado = 0\n                                         AND cronograma.crg_fk_id_empresa = @idEmpresa\n                                         AND cronograma.crg_excluir = 0\n                                         AND cronograma_versao.crv_excluir = 0", cn, transacao))
            {
                comando.Parameters.AddWithValue("@idVersao", versao.IdCronogramaVersao);
                comando.Parameters.AddWithValue("@idUsuario", gv.GlobalVariables.idUsuarioLogado);
                comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                comando.Parameters.AddWithValue("@comentario", _TextoOuNulo(versao.Comentario));
                comando.Parameters.AddWithValue("@dataInicioProjeto", versao.DataInicioProjeto);
                comando.Parameters.AddWithValue("@agoraTicks", versao.AgoraTicks);
                comando.Parameters.AddWithValue("@ocNumero", _TextoOuNulo(g.ParametrosNumeroOrdemCompra));
                comando.Parameters.AddWithValue("@ocClienteNome", _TextoOuNulo(g.ParametrosClienteNome));
                comando.Parameters.AddWithValue("@ocDataRecebimento", _ValorOuNulo(g.ParametrosDataRecebimentoOrdemCompra));
                comando.Parameters.AddWithValue("@idCodigoProduto", g.ParametrosIdCodigoProduto);
                comando.Parameters.AddWithValue("@produtoCodigo", _TextoOuNulo(g.ParametrosCodigoProduto1));
                comando.Parameters.AddWithValue("@produtoNome", _TextoOuNulo(g.ParametrosNomeProduto));
                comando.Parameters.AddWithValue("@produtoQuantidade", g.ParametrosQuantidadeProduto);
                comando.Parameters.AddWithValue("@produtoMaterial", _TextoOuNulo(g.ParametrosNomeMaterialProduto));
                comando.Parameters.AddWithValue("@janelaEsquerda", g.JanelaEsquerda);
                comando.Parameters.AddWithValue("@janelaTopo", g.JanelaTopo);
                comando.Parameters.AddWithValue("@janelaLargura", g.JanelaLargura);
                comando.Parameters.AddWithValue("@janelaAltura", g.JanelaAltura);
                comando.Parameters.AddWithValue("@janelaEstado", g.JanelaEstado);
                comando.Parameters.AddWithValue("@distanciaDivisor", g.DistanciaDivisor);
                comando.Parameters.AddWithValue("@abaSelecionada", g.AbaSelecionada);
                comando.Parameters.AddWithValue("@versaoLayoutAbas", g.VersaoLayoutAbas);
                comando.Parameters.AddWithValue("@resolucaoTempo", g.ResolucaoTempo);
                comando.Parameters.AddWithValue("@zoom", (Double)g.Zoom);
                comando.Parameters.AddWithValue("@larguraMenor", g.LarguraMenor);
                comando.Parameters.AddWithValue("@larguraMaior", g.LarguraMaior);
                comando.Parameters.AddWithValue("@mostrarRelacoes", g.MostrarRelacoes ? 1 : 0);
                comando.Parameters.AddWithValue("@mostrarFolga", g.MostrarFolga ? 1 : 0);
                comando.Parameters.AddWithValue("@mostrarInstrucoes", g.MostrarInstrucoes ? 1 : 0);
                comando.Parameters.AddWithValue("@corTarefaRotulo", _ValorOuNulo(g.CorTarefaRotulo));
                comando.Parameters.AddWithValue("@corTarefaBorda", _ValorOuNulo(g.CorTarefaBorda));
                comando.Parameters.AddWithValue("@corTarefaFundo", _ValorOuNulo(g.CorTarefaFundo));
                comando.Parameters.AddWithValue("@corTarefaProgresso", _ValorOuNulo(g.CorTarefaProgresso));
                comando.Parameters.AddWithValue("@corTarefaFolga", _ValorOuNulo(g.CorTarefaFolga));
                comando.Parameters.AddWithValue("@corCriticaRotulo", _ValorOuNulo(g.CorCriticaRotulo));
                comando.Parameters.AddWithValue("@corCriticaBorda", _ValorOuNulo(g.CorCriticaBorda));
                comando.Parameters.AddWithValue("@corCriticaFundo", _ValorOuNulo(g.CorCriticaFundo));
                comando.Parameters.AddWithValue("@corCriticaProgresso", _ValorOuNulo(g.CorCriticaProgresso));
                comando.Parameters.AddWithValue("@corCriticaFolga", _ValorOuNulo(g.CorCriticaFolga));
                comando.Parameters.AddWithValue("@corCabecalhoTexto", _ValorOuNulo(g.CorCabecalhoTexto));
                comando.Parameters.AddWithValue("@corCabecalhoBorda", _ValorOuNulo(g.CorCabecalhoBorda));
                comando.Parameters.AddWithValue("@corCabecalhoClaro", _ValorOuNulo(g.CorCabecalhoClaro));
                comando.Parameters.AddWithValue("@corCabecalhoEscuro", _ValorOuNulo(g.CorCabecalhoEscuro));
                // A null or empty snapshot here clears the stored snapshot, hash, size and format,
                // rather than keeping the old ones.
                Byte[] binario = versao.SnapshotBinario;
                NpgsqlParameter parametroBinario = new NpgsqlParameter("@snapshotBinario", NpgsqlTypes.NpgsqlDbType.Bytea);
                parametroBinario.Value = (binario != null && binario.Length > 0) ? (Object)binario : DBNull.Value;
                comando.Parameters.Add(parametroBinario);
                comando.Parameters.AddWithValue("@snapshotHash", _TextoOuNulo(_HashSha256(binario)));
                comando.Parameters.AddWithValue("@snapshotTamanho", (binario == null || binario.Length == 0) ? (Object)DBNull.Value : binario.Length);
                comando.Parameters.AddWithValue("@snapshotFormato", (binario == null || binario.Length == 0) ? (Object)DBNull.Value : _TextoOuNulo(versao.SnapshotFormato));
                return comando.ExecuteNonQuery() > 0;
            }
        }

        private static void _ApagarFilhasDaVersao(NpgsqlConnection cn, NpgsqlTransaction transacao, Int32 idVersao)
        {
            // Children are removed by version id within the logged-in company, running the
            // statements in array order. Task rows go last, after the precedent, resource and
            // column rows.
            String[] tabelas = new String[]
            {
                "DELETE FROM cronograma_versao_precedente WHERE cvp_fk_id_cronograma_versao = @idVersao AND cvp_fk_id_company = @idEmpresaLogada",
                "DELETE FROM cronograma_versao_recurso    WHERE cvr_fk_id_cronograma_versao = @idVersao AND cvr_fk_id_company = @idEmpresaLogada",
                "DELETE FROM cronograma_versao_coluna     WHERE cvc_fk_id_cronograma_versao = @idVersao AND cvc_fk_id_company = @idEmpresaLogada",
                "DELETE FROM cronograma_versao_tarefa     WHERE cvt_fk_id_cronograma_versao = @idVersao AND cvt_fk_id_company = @idEmpresaLogada"
            };
            foreach (String sql in tabelas)
            {
                using (NpgsqlCommand comando = new NpgsqlCommand(sql, cn, transacao))
                {
                    comando.Parameters.AddWithValue("@idVersao", idVersao);
                    comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    comando.ExecuteNonQuery();
                }
            }
        }

        public CronogramaVersaoGantt CarregarVersaoCronograma(Int32 idCronogramaVersao)
        {
            if (idCronogramaVersao <= 0)
            {
                return null;
            }
            CronogramaVersaoGantt versao = null;
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                // The header query applies the visibility rules. The child reads run only when it
                // returned a version, so an id the user may not see yields null and no further
                // queries. Any error drops the partly built result and returns null.
                NpgsqlConnection cn = conexao.getConexionPostgreSQL();
                versao = _LerCabecalhoVersao(cn, idCronogramaVersao);
                if (versao != null)
                {
                    versao.Tarefas = _LerTarefasVersao(cn, idCronogramaVersao);
                    versao.Precedentes = _LerPrecedentesVersao(cn, idCronogramaVersao);
                    versao.Recursos = _LerRecursosVersao(cn, idCronogramaVersao);
                    // Column widths belong to the view settings, so they go into versao.Visual,
                    // which _LerCabecalhoVersao always creates along with the version.
                    versao.Visual.Colunas = _LerColunasVersao(cn, idCronogramaVersao);
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "ServicosHospedeiroGantt.CarregarVersaoCronograma");
                versao = null;
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            return versao;
        }

        private static CronogramaVersaoGantt _LerCabecalhoVersao(NpgsqlConnection cn, Int32 idCronogramaVersao)
        {
            CronogramaVersaoGantt versao = null;
            // Uses the same visibility rule as ListarVersoesCronograma: published and active, or
            // written by the logged-in user. The order and product ids come from the schedule row
            // through the join.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                "SELECT cronograma_versao.*,\n                                             cronograma.crg_fk_id_ordem_compra,\n                                             cronograma.crg_fk_id_produto_ordem_compra\n                                      FROM cronograma_versao\n                                      INNER JOIN cronograma\n                                          ON cronograma_versao.crv_fk_id_cronograma = cronograma.id_cronograma\n                                      WHERE cronograma_versao.id_cronograma_versao = @idVersao\n                                        AND cronograma.crg_fk_id_empresa = @idEmpresa\n                                        AND cronograma.crg_excluir = 0\n                                        AND cronograma_versao.crv_excluir = 0\n                                        AND ((cronograma_versao.crv_publicado = 1\n                                              AND cronograma_versao.crv_ativo = 1)\n                                             OR cronograma_versao.crv_fk_id_login_password = @idUsuario)", cn))
            {
                comando.Parameters.AddWithValue("@idVersao", idCronogramaVersao);
                comando.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                comando.Parameters.AddWithValue("@idUsuario", gv.GlobalVariables.idUsuarioLogado);
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    if (leitor.Read())
                    {
                        // These ids fill both the version and the Parametros fields of Visual. The
                        // header insert stores the order number, client and product texts but no
                        // order or order-line id, so the schedule row supplies them.
                        Int32 idOrdemCompra = leitor.GetInt32(leitor.GetOrdinal("crg_fk_id_ordem_compra"));
                        Int32 idProdutoOrdemCompra = leitor.GetInt32(leitor.GetOrdinal("crg_fk_id_produto_ordem_compra"));
                        // The id, number, project start date and agora ticks are read with typed
                        // getters that throw on NULL, and the caller turns that into a null
                        // result. The other columns go through helpers that default to 0, empty
                        // text or null.
                        versao = new CronogramaVersaoGantt()
                        {
                            IdCronogramaVersao = leitor.GetInt32(leitor.GetOrdinal("id_cronograma_versao")),
                            NumeroVersao = leitor.GetInt32(leitor.GetOrdinal("crv_numero_versao")),
                            IdOrdemCompra = idOrdemCompra,
                            IdProdutoOrdemCompra = idProdutoOrdemCompra,
                            DataInicioProjeto = leitor.GetDateTime(leitor.GetOrdinal("crv_data_inicio_projeto")),
                            AgoraTicks = leitor.GetInt64(leitor.GetOrdinal("crv_agora_ticks")),
                            Comentario = _LerTexto(leitor, "crv_comentario"),
                            SnapshotBinario = _LerBinarioOpcional(leitor, "crv_snapshot_binario"),
                            SnapshotFormato = _LerTexto(leitor, "crv_snapshot_formato"),
                            Visual = new ConfiguracaoVisualGantt()
                            {
                                ParametrosIdOrdemCompra = idOrdemCompra,
                                ParametrosNumeroOrdemCompra = _LerTexto(leitor, "crv_oc_numero"),
                                ParametrosClienteNome = _LerTexto(leitor, "crv_oc_cliente_nome"),
                                ParametrosDataRecebimentoOrdemCompra = _LerDataOpcional(leitor, "crv_oc_data_recebimento"),
                                ParametrosIdProdutoOrdemCompra = idProdutoOrdemCompra,
                                ParametrosIdCodigoProduto = _LerInteiro(leitor, "crv_fk_id_codigo_produto"),
                                ParametrosCodigoProduto1 = _LerTexto(leitor, "crv_produto_codigo"),
                                ParametrosNomeProduto = _LerTexto(leitor, "crv_produto_nome"),
                                ParametrosQuantidadeProduto = _LerInteiro(leitor, "crv_produto_quantidade"),
                                ParametrosNomeMaterialProduto = _LerTexto(leitor, "crv_produto_material"),
                                JanelaEsquerda = _LerInteiro(leitor, "crv_janela_esquerda"),
                                JanelaTopo = _LerInteiro(leitor, "crv_janela_topo"),
                                JanelaLargura = _LerInteiro(leitor, "crv_janela_largura"),
                                JanelaAltura = _LerInteiro(leitor, "crv_janela_altura"),
                                JanelaEstado = _LerInteiro(leitor, "crv_janela_estado"),
                                DistanciaDivisor = _LerInteiro(leitor, "crv_distancia_divisor"),
                                AbaSelecionada = _LerInteiro(leitor, "crv_aba_selecionada"),
                                VersaoLayoutAbas = _LerInteiro(leitor, "crv_versao_layout_abas"),
                                ResolucaoTempo = _LerInteiro(leitor, "crv_resolucao_tempo"),
                                Zoom = (Single)_LerDouble(leitor, "crv_zoom"),
                                LarguraMenor = _LerInteiro(leitor, "crv_largura_menor"),
                                LarguraMaior = _LerInteiro(leitor, "crv_largura_maior"),
                                MostrarRelacoes = _LerInteiro(leitor, "crv_mostrar_relacoes") == 1,
                                MostrarFolga = _LerInteiro(leitor, "crv_mostrar_folga") == 1,
                                MostrarInstrucoes = _LerInteiro(leitor, "crv_mostrar_instrucoes") == 1,
                                CorTarefaRotulo = _LerInteiroOpcional(leitor, "crv_cor_tarefa_rotulo"),
                                CorTarefaBorda = _LerInteiroOpcional(leitor, "crv_cor_tarefa_borda"),
                                CorTarefaFundo = _LerInteiroOpcional(leitor, "crv_cor_tarefa_fundo"),
                                CorTarefaProgresso = _LerInteiroOpcional(leitor, "crv_cor_tarefa_progresso"),
                                CorTarefaFolga = _LerInteiroOpcional(leitor, "crv_cor_tarefa_folga"),
                                CorCriticaRotulo = _LerInteiroOpcional(leitor, "crv_cor_critica_rotulo"),
                                CorCriticaBorda = _LerInteiroOpcional(leitor, "crv_cor_critica_borda"),
                                CorCriticaFundo = _LerInteiroOpcional(leitor, "crv_cor_critica_fundo"),
                                CorCriticaProgresso = _LerInteiroOpcional(leitor, "crv_cor_critica_progresso"),
                                CorCriticaFolga = _LerInteiroOpcional(leitor, "crv_cor_critica_folga"),
                                CorCabecalhoTexto = _LerInteiroOpcional(leitor, "crv_cor_cabecalho_texto"),
                                CorCabecalhoBorda = _LerInteiroOpcional(leitor, "crv_cor_cabecalho_borda"),
                                CorCabecalhoClaro = _LerInteiroOpcional(leitor, "crv_cor_cabecalho_claro"),
                                CorCabecalhoEscuro = _LerInteiroOpcional(leitor, "crv_cor_cabecalho_escuro")
                            }
                        };
                    }
                }
            }
            return versao;
        }

        private static List<TarefaVersaoGantt> _LerTarefasVersao(NpgsqlConnection cn, Int32 idCronogramaVersao)
        {
            // Tasks come back sorted by cvt_indice_local, whatever order they were inserted in.
            // The start, end and duration ticks are read with GetInt64 and must not be NULL.
            List<TarefaVersaoGantt> tarefas = new List<TarefaVersaoGantt>();
            using (NpgsqlCommand comando = new NpgsqlCommand(
                "SELECT *\n                                      FROM cronograma_versao_tarefa\n                                      WHERE cvt_fk_id_cronograma_versao = @idVersao\n                                        AND cvt_fk_id_company = @idEmpresaLogada\n                                      ORDER BY cvt_indice_local", cn))
            {
                comando.Parameters.AddWithValue("@idVersao", idCronogramaVersao);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        tarefas.Add(new TarefaVersaoGantt()
                        {
                            IndiceLocal = leitor.GetInt32(leitor.GetOrdinal("cvt_indice_local")),
                            Nome = _LerTexto(leitor, "cvt_nome"),
                            IdTarefaCronograma = _LerInteiroOpcional(leitor, "cvt_fk_id_tarefa_cronograma"),
                            InicioTicks = leitor.GetInt64(leitor.GetOrdinal("cvt_inicio_ticks")),
                            FimTicks = leitor.GetInt64(leitor.GetOrdinal("cvt_fim_ticks")),
                            DuracaoTicks = leitor.GetInt64(leitor.GetOrdinal("cvt_duracao_ticks")),
                            DuracaoTrabalhoTicks = _LerLongoOpcional(leitor, "cvt_duracao_trabalho_ticks"),
                            PercentualConcluido = (Single)_LerDouble(leitor, "cvt_percentual_concluido"),
                            Colapsada = _LerInteiro(leitor, "cvt_colapsada") == 1,
                            TrabalhaSabado = _LerInteiro(leitor, "cvt_trabalha_sabado") == 1,
                            TrabalhaDomingo = _LerInteiro(leitor, "cvt_trabalha_domingo") == 1,
                            InicioRealTicks = _LerLongoOpcional(leitor, "cvt_inicio_real_ticks"),
                            FimRealTicks = _LerLongoOpcional(leitor, "cvt_fim_real_ticks"),
                            Entrega = _LerInteiroOpcional(leitor, "cvt_entrega"),
                            IndiceGrupo = _LerInteiroOpcional(leitor, "cvt_indice_grupo"),
                            IndiceSplit = _LerInteiroOpcional(leitor, "cvt_indice_split"),
                            OrdemParte = _LerInteiroOpcional(leitor, "cvt_ordem_parte")
                        });
                    }
                }
            }
            return tarefas;
        }

        private static List<PrecedenteVersaoGantt> _LerPrecedentesVersao(NpgsqlConnection cn, Int32 idCronogramaVersao)
        {
            List<PrecedenteVersaoGantt> precedentes = new List<PrecedenteVersaoGantt>();
            // Precedents are sorted by dependent and then by precedent index, so each dependent's
            // links come back together.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                "SELECT cvp_indice_precedente, cvp_indice_dependente, cvp_paralelo\n                                      FROM cronograma_versao_precedente\n                                      WHERE cvp_fk_id_cronograma_versao = @idVersao\n                                        AND cvp_fk_id_company = @idEmpresaLogada\n                                      ORDER BY cvp_indice_dependente, cvp_indice_precedente", cn))
            {
                comando.Parameters.AddWithValue("@idVersao", idCronogramaVersao);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        precedentes.Add(new PrecedenteVersaoGantt()
                        {
                            IndicePrecedente = leitor.GetInt32(leitor.GetOrdinal("cvp_indice_precedente")),
                            IndiceDependente = leitor.GetInt32(leitor.GetOrdinal("cvp_indice_dependente")),
                            Paralelo = _LerFracaoOpcional(leitor, "cvp_paralelo")
                        });
                    }
                }
            }
            return precedentes;
        }

        private static List<RecursoVersaoGantt> _LerRecursosVersao(NpgsqlConnection cn, Int32 idCronogramaVersao)
        {
            List<RecursoVersaoGantt> recursos = new List<RecursoVersaoGantt>();
            // Resources are sorted by task index and then by ordem, so each task's resources come
            // back grouped in their stored order.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                "SELECT cvr_indice_tarefa, cvr_ordem, cvr_fk_id_login_password, cvr_nome\n                                      FROM cronograma_versao_recurso\n                                      WHERE cvr_fk_id_cronograma_versao = @idVersao\n                                        AND cvr_fk_id_company = @idEmpresaLogada\n                                      ORDER BY cvr_indice_tarefa, cvr_ordem", cn))
            {
                comando.Parameters.AddWithValue("@idVersao", idCronogramaVersao);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        recursos.Add(new RecursoVersaoGantt()
                        {
                            IndiceTarefa = leitor.GetInt32(leitor.GetOrdinal("cvr_indice_tarefa")),
                            Ordem = leitor.GetInt32(leitor.GetOrdinal("cvr_ordem")),
                            IdLoginPassword = _LerInteiroOpcional(leitor, "cvr_fk_id_login_password"),
                            Nome = _LerTexto(leitor, "cvr_nome")
                        });
                    }
                }
            }
            return recursos;
        }

        private static List<ColunaGridGantt> _LerColunasVersao(NpgsqlConnection cn, Int32 idCronogramaVersao)
        {
            List<ColunaGridGantt> colunas = new List<ColunaGridGantt>();
            // Columns come back in display order. Width and order read as 0 if NULL, and a NULL
            // name as empty text.
            using (NpgsqlCommand comando = new NpgsqlCommand(
                "SELECT cvc_nome, cvc_largura, cvc_ordem_exibicao\n                                      FROM cronograma_versao_coluna\n                                      WHERE cvc_fk_id_cronograma_versao = @idVersao\n                                        AND cvc_fk_id_company = @idEmpresaLogada\n                                      ORDER BY cvc_ordem_exibicao", cn))
            {
                comando.Parameters.AddWithValue("@idVersao", idCronogramaVersao);
                comando.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                using (NpgsqlDataReader leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                    {
                        colunas.Add(new ColunaGridGantt()
                        {
                            Nome = _LerTexto(leitor, "cvc_nome"),
                            Largura = _LerInteiro(leitor, "cvc_largura"),
                            OrdemExibicao = _LerInteiro(leitor, "cvc_ordem_exibicao")
                        });
                    }
                }
            }
            return colunas;
        }

        /// <summary>
        /// Each _ValorOuNulo overload turns a missing value into DBNull.Value, so the parameter is
        /// sent as SQL NULL; a present value is boxed unchanged.
        /// </summary>
        private static Object _ValorOuNulo(Int32? valor)
        {
            return valor.HasValue ? (Object)valor.Value : DBNull.Value;
        }

        private static Object _ValorOuNulo(Int64? valor)
        {
            return valor.HasValue ? (Object)valor.Value : DBNull.Value;
        }

        /// <summary>
        /// The Single overload differs from the others: it converts the value to decimal.
        /// Convert.ToDecimal keeps about seven significant digits, so 0.1f is sent as 0.1 rather
        /// than the float's longer binary expansion.
        /// </summary>
        private static Object _ValorOuNulo(Single? valor)
        {
            return valor.HasValue ? (Object)Convert.ToDecimal(valor.Value) : DBNull.Value;
        }

        private static Object _ValorOuNulo(DateTime? valor)
        {
            return valor.HasValue ? (Object)valor.Value : DBNull.Value;
        }

        /// <summary>
        /// Both null and empty strings become NULL, while a string of spaces is kept. Reading back
        /// with _LerTexto then gives an empty string for either case.
        /// </summary>
        private static Object _TextoOuNulo(String valor)
        {
            return String.IsNullOrEmpty(valor) ? (Object)DBNull.Value : valor;
        }

        /// <summary>
        /// Maps NULL to 0, so a NULL column and a stored 0 read the same. The flags compared with
        /// == 1 therefore read NULL as false.
        /// </summary>
        private static Int32 _LerInteiro(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? 0 : leitor.GetInt32(indice);
        }

        /// <summary>
        /// Keeps NULL as null, so an unset optional integer stays apart from 0.
        /// </summary>
        private static Int32? _LerInteiroOpcional(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? (Int32?)null : leitor.GetInt32(indice);
        }

        private static Int64? _LerLongoOpcional(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? (Int64?)null : leitor.GetInt64(indice);
        }

        /// <summary>
        /// Maps NULL to 0.0. Zoom and the completion percentage are then narrowed to Single by
        /// their callers.
        /// </summary>
        private static Double _LerDouble(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? 0.0 : leitor.GetDouble(indice);
        }

        private static String _LerTexto(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? String.Empty : leitor.GetString(indice);
        }

        /// <summary>
        /// A bytea value is fetched through GetValue and cast to Byte[]. NULL becomes null, which
        /// the insert and update treat as having no snapshot.
        /// </summary>
        private static Byte[] _LerBinarioOpcional(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? (Byte[])null : (Byte[])leitor.GetValue(indice);
        }

        /// <summary>
        /// Produces the lowercase hex SHA-256 of the bytes. The 32-byte digest gives 64 characters,
        /// two per byte with a leading zero, so byte 10 becomes "0a". Null or empty input gives an
        /// empty string, which _TextoOuNulo then stores as NULL.
        /// </summary>
        private static String _HashSha256(Byte[] conteudo)
        {
            if (conteudo == null || conteudo.Length == 0)
            {
                return String.Empty;
            }
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            {
                Byte[] digest = sha.ComputeHash(conteudo);
                System.Text.StringBuilder resultado = new System.Text.StringBuilder(digest.Length * 2);
                foreach (Byte b in digest)
                {
                    resultado.Append(b.ToString("x2"));
                }
                return resultado.ToString();
            }
        }

        /// <summary>
        /// Maps NULL to a null DateTime?, as used for the receipt date copied into the version
        /// header.
        /// </summary>
        private static DateTime? _LerDataOpcional(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? (DateTime?)null : leitor.GetDateTime(indice);
        }

        /// <summary>
        /// Reads the stored decimal and narrows it to Single, the reverse of the Single? overload
        /// of _ValorOuNulo. NULL stays null.
        /// </summary>
        private static Single? _LerFracaoOpcional(NpgsqlDataReader leitor, String coluna)
        {
            Int32 indice = leitor.GetOrdinal(coluna);
            return leitor.IsDBNull(indice) ? (Single?)null : (Single)leitor.GetDecimal(indice);
        }
    }
}
