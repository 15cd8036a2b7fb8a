/*
 * Keeps the device-registration form in step with the part and probe chosen in the 4X CAD view,
 * and builds the two device grids shown beside it. Choosing a probe copies its id, name, model and
 * thickness into the form's fields. A finished load refreshes the headers and queries the file's
 * saved records on a worker thread; the newest reply is mapped by probe id and may open one of
 * those records in dgvDatos. Work posted back to the UI thread goes through BeginInvoke and
 * mCasca4X.Executar. Generation counters and one-shot flags stop stale replies and repeated
 * openings from being applied. The grid builders must run before the text refresh, which does
 * nothing until the available-devices columns are marked ready.
 */
using _4XCAD;
using LANLENOR.BD;
using LANLENOR.Class;
using Newtonsoft.Json;
using Peca3D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using static gv.GlobalVariables;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        #region 4X CAD — sonda da peça / dispositivo da sonda

        /// <summary>
        /// Takes over the probe with the given id from the part open in the 4X view; when limpar is
        /// true it also wipes the form and refills the default device type.
        /// </summary>
        private void AssumirSonda4X(string idSonda, bool limpar)
        {
            // With no part loaded, or no probe with this id, the method returns and leaves the
            // external probe fields unchanged.
            Peca3D.SondaPeca sondaNova = mQuadro4X.PecaAtual?.Sonda(idSonda);
            if (sondaNova == null) return;

            _idSondaExterno = sondaNova.Id;
            _nomeSondaExterno = sondaNova.Nome;
            // A missing model id becomes an empty string, so later code never sees null here.
            _idModeloExterno = sondaNova.ModelId ?? string.Empty;
            // The thickness is written with invariant culture and up to six decimals, so 2.5
            // becomes "2.5" and 0.1234567 becomes "0.123457"; a null, zero or negative thickness
            // leaves the field empty.
            DistanciaSondaPlano = sondaNova.EspessuraCad.HasValue && sondaNova.EspessuraCad.Value > 0
                                    ? sondaNova.EspessuraCad.Value.ToString("0.######", CultureInfo.InvariantCulture)
                                    : string.Empty;

            if (limpar)
            {
                // The default type is restored after the wipe, because limpaTodosCampos would
                // otherwise leave the type box empty.
                limpaTodosCampos();
                DevolverTipoPadrao4X();
            }

        }

        /// <summary>
        /// Fills the type fields from mIdTipoPadrao4X and mTipoPadrao4X, but only when the user has
        /// left the type id blank, so a type typed in by hand is never overwritten.
        /// </summary>
        private void DevolverTipoPadrao4X()
        {
            if (txtIdTipoDispositivo.Text.Trim().Length == 0
                && !string.IsNullOrEmpty(mIdTipoPadrao4X))
            {
                txtIdTipoDispositivo.Text = mIdTipoPadrao4X;
                txtTipoDispositivo.Text = mTipoPadrao4X;
            }
        }

        /// <summary>
        /// Looks for the record in the rows cached for the current page and opens it by raising the
        /// same cell click the user would make; if the record is not there, it may leave the id
        /// pending for the next load.
        /// </summary>
        private void AbrirRegistro4X(long idRegistro)
        {
            for (int i = 0; i < _cacheVirtualMode.Count; i++)
            {
                // The id is compared as a nullable long, so a cached row without an id never
                // matches.
                long? id = _cacheVirtualMode[i].rd_id_registro_dispositivo == null
                                     ? (long?)null
                                     : (long?)_cacheVirtualMode[i].rd_id_registro_dispositivo;

                if (id == idRegistro)
                {
                    // The pending request is cleared before the click, so a reload triggered by
                    // the click does not open the record a second time.
                    mRegistroPendente4X = null;
                    // Selection is only moved when the cache index also exists as a grid row; the
                    // click handler is called either way with column 0 and that index.
                    if (i < dgvDatos.RowCount)
                    {
                        dgvDatos.ClearSelection();
                        dgvDatos.Rows[i].Selected = true;
                    }
                    dgvDatos_CellClick(dgvDatos, new DataGridViewCellEventArgs(0, i));
                    return;
                }
            }

            // Não está na página em exibição: com filtro, limpa a busca e tenta de
            // novo quando a carga terminar.
            if (txt_frmCadastroNovoDispositivo_buscar.Text.Trim().Length > 0)
            {
                // The id is kept in mRegistroPendente4X so AoConcluirCarga4X can retry it after
                // the search box is cleared.
                mRegistroPendente4X = idRegistro;
                txt_frmCadastroNovoDispositivo_buscar.Text = string.Empty;
                return;
            }
            // The page held rows and none matched, so the request is dropped; with an empty cache
            // the pending id is kept for a later load.
            if (_cacheVirtualMode.Count > 0)
            {
                mRegistroPendente4X = null;
            }
        }

        /// <summary>
        /// Opens the record just saved for a probe, but only for a records reply newer than the
        /// generation noted at save time (mGeracaoAoGravar4X); for example, with a save noted at
        /// generation 4, a reply of generation 4 is ignored and one of generation 5 goes ahead.
        /// </summary>
        private void AbrirRegistroNovo4X(int geracao)
        {
            if (String.IsNullOrEmpty(mSondaDoRegistroNovo4X) || geracao <= mGeracaoAoGravar4X)
                return;

            // The marker is used up here, so a later reply can't reopen the same record even if
            // the checks below fail.
            string sonda = mSondaDoRegistroNovo4X;
            mSondaDoRegistroNovo4X = null;

            RegistroDaSonda4X registro;
            // Opens the record only while the form still shows an unsaved record for that exact
            // probe id (ordinal comparison), and only if the reply holds a record for it.
            if (txtIdRegistro.Text.Trim().Length == 0
                && String.Equals(sonda, txtIdSonda.Text.Trim(), StringComparison.Ordinal)
                && mRegistros4X.TryGetValue(sonda, out registro))
            {
                long idNovo = registro.IdRegistro;
                // The id is copied into a local, so the deferred action opens the record found
                // now, not whatever the map holds when the action runs.
                Action criarAbrir = () => AbrirRegistro4X(idNovo);

                DepoisDasPaginas4X(criarAbrir, "AbrirRegistroNovo4X");
            }
        }

        private void AbrirRegistroPendente4X()
        {
            if (mRegistroPendente4X.HasValue)
            {
                AbrirRegistro4X(mRegistroPendente4X.Value);
            }
        }

        /// <summary>
        /// Runs an action behind whatever is already queued on dgvDatos, so paging work posted
        /// earlier finishes first; without a usable grid handle the action runs right away.
        /// </summary>
        private void DepoisDasPaginas4X(Action acao, string contexto)
        {
            if (!dgvDatos.IsHandleCreated || dgvDatos.IsDisposed)
            {
                mCasca4X.Executar(acao, contexto);
                return;
            }

            // The action is posted through the grid, and is skipped if the form has been disposed
            // by the time it runs.
            dgvDatos.BeginInvoke((MethodInvoker)(() =>
            {
                if (IsDisposed)
                    return;
                mCasca4X.Executar(acao, contexto);
            }));
        }

        /// <summary>
        /// On the first records reply after the form opens, reopens the saved record of the probe
        /// the form came in with; mJaAbriuRegistro4X makes this happen at most once.
        /// </summary>
        private void AbrirRegistroDaAbertura4X()
        {
            RegistroDaSonda4X registro;
            if (mJaAbriuRegistro4X
                || mQuadro4X.PecaAtual == null
                || string.IsNullOrEmpty(_idSondaExterno)
                || !mRegistros4X.TryGetValue(_idSondaExterno, out registro))
                return;

            // The flag is set before the field checks, so a form the user has already filled in is
            // never retried on later replies.
            mJaAbriuRegistro4X = true;

            // Só reabre o que ninguém mexeu.
            if (txtIdRegistro.Text.Trim().Length == 0
                && txtNumeroSerie.Text.Trim().Length == 0
                && txtIdDispositivo.Text.Trim().Length == 0
                && txtComentario.Text.Trim().Length == 0
                && txtIdOrdemCompra.Text.Trim().Length == 0
                && txtIdProduto.Text.Trim().Length == 0)
            {
                AbrirRegistro4X(registro.IdRegistro);
            }
        }

        /// <summary>
        /// Coalesces a burst of probe changes into one deferred AplicarSonda4X; further calls
        /// return while one is still queued, and nothing is queued before the form has a handle.
        /// </summary>
        private void AoMudarSonda4X()
        {
            if (mSondaPendente4X || !IsHandleCreated)
            {
                return;
            }

            mSondaPendente4X = true;
            BeginInvoke((Action)(() =>
            {
                mCasca4X.Executar(new Action(AplicarSonda4X), "AplicarSonda4X");
            }));
        }

        /// <summary>
        /// Sends the current probe id to the probe list and to the 4X view, then repaints the
        /// record card header.
        /// </summary>
        private void AplicarSonda4X()
        {
            // The flag is cleared first, so a change made from here on queues a fresh apply.
            mSondaPendente4X = false;
            if (IsDisposed)
            {
                return;
            }
            // The trimmed text of txtIdSonda is the single source of the probe id for both the
            // list and the view.
            string ficha = txtIdSonda.Text.Trim();
            mLista4X.Marcar(ficha);
            mQuadro4X.EscolherSonda(ficha);
            mCabecalhoFicha4X.Invalidate();
        }

        /// <summary>
        /// Runs when a data load completes: restores the default type, refreshes tabs and card
        /// headers, retries a pending record open, then starts new queries for records and devices
        /// in use.
        /// </summary>
        private void AoConcluirCarga4X()
        {
            DevolverTipoPadrao4X();
            AtualizarAbasLista4X();
            mCabecalhoRegistros4X.Invalidate();
            mRodapeRegistros4X.Invalidate();
            // The pending open is deferred so it runs after the just-loaded rows are in the grid.
            if (mRegistroPendente4X.HasValue)
                DepoisDasPaginas4X(AbrirRegistroPendente4X, "AbrirRegistroPendente4X");
            ConsultarRegistros4X();
            ConsultarEmUso4X();
        }

        /// <summary>
        /// Consulta em segundo plano os registros do arquivo no banco; só a geração
        /// mais recente é aplicada.
        /// </summary>
        private void ConsultarRegistros4X()
        {
            // Each call bumps the generation, and AplicarRegistros4X drops every reply whose
            // number is no longer the latest.
            mGeracaoRegistros4X++;
            int geracao = mGeracaoRegistros4X;
            // The file id and company are read here on the UI thread, before the worker starts.
            string idArquivo = _idArquivoExterno ?? string.Empty;
            int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;

            Task.Run(() =>
            {
                int ms;
                List<RegistroDaSonda4X> lista = ConsultarRegistrosDoArquivo4X(idArquivo, idEmpresa, out ms);
                try
                {
                    // BeginInvoke throws InvalidOperationException once the form's handle is gone,
                    // which the catch below absorbs.
                    BeginInvoke((Action)(() =>
                    {
                        mCasca4X.Executar(new Action(() =>
                        {
                            AplicarRegistros4X(lista, ms, geracao);
                        }), "AplicarRegistros4X");
                    }));
                }
                catch (InvalidOperationException)
                {
                    // O formulário fechou enquanto a consulta rodava.
                }
            });
        }

        /// <summary>
        /// Applies a records reply on the UI thread; a null list means the query failed and keeps
        /// the records already known.
        /// </summary>
        private void AplicarRegistros4X(List<RegistroDaSonda4X> lista, int ms, int geracao)
        {
            if (IsDisposed || geracao != mGeracaoRegistros4X)
            {
                return;
            }
            // A failed query leaves the timing unset, yet the database still counts as consulted,
            // so the status bar can tell failure apart from not having asked.
            mMsBanco4X = lista != null ? (int?)ms : null;
            mConsultouBanco4X = true;
            if (lista != null)
            {
                // The map is rebuilt from scratch, so probes whose records vanished drop out.
                mRegistros4X.Clear();
                foreach (RegistroDaSonda4X r in lista)
                {
                    // With several records for one probe, the last row read wins; because the
                    // query orders by id, records 10 and 12 for the same probe leave 12 in the
                    // map.
                    mRegistros4X[r.IdSonda] = r;
                }
                MostrarSondas4X();
                AbrirRegistroDaAbertura4X();
                AbrirRegistroNovo4X(geracao);
            }
            AtualizarBarra4X();
        }

        /// <summary>
        /// Runs on the worker thread and touches no form state; it returns the active, not-deleted
        /// records of one file and company, or null if anything fails.
        /// </summary>
        private static List<RegistroDaSonda4X> ConsultarRegistrosDoArquivo4X(string idArquivo, int idEmpresa, out int ms)
        {
            List<RegistroDaSonda4X> lista = new List<RegistroDaSonda4X>();
            ms = 0;
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                Npgsql.NpgsqlConnection conn = conexao.getConexionPostgreSQL();
                // Only active records not flagged for deletion are returned, ordered by id so
                // later records overwrite earlier ones when mapped by probe.
                const string sql = @"SELECT rd_id_registro_dispositivo, rd_id_sonda, rd_numero_serie, rd_id_dispositivo, rd_numero_entrada
                                       FROM registro_dispositivo
                                      WHERE rd_id_arquivo = @rd_id_arquivo
                                        AND rd_id_empresa = @rd_id_empresa
                                        AND rd_excluir = false
                                        AND rd_ativo = true
                                      ORDER BY rd_id_registro_dispositivo";
                using (Npgsql.NpgsqlCommand command = new Npgsql.NpgsqlCommand(sql, conn))
                {
                    command.Parameters.AddWithValue("@rd_id_arquivo", idArquivo);
                    command.Parameters.AddWithValue("@rd_id_empresa", idEmpresa);
                    // The timer spans executing the reader and reading every row.
                    Stopwatch cronometro = Stopwatch.StartNew();
                    using (Npgsql.NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            RegistroDaSonda4X registro = new RegistroDaSonda4X();
                            registro.IdRegistro = Convert.ToInt64(reader.GetValue(0), CultureInfo.InvariantCulture);
                            registro.IdSonda = TextoOuVazio4X(reader, 1);
                            registro.Serie = TextoOuVazio4X(reader, 2);
                            registro.IdDispositivo = TextoOuVazio4X(reader, 3);
                            // A null input number stays null; otherwise the value is converted to
                            // int and then narrowed to short.
                            registro.Entrada = reader.IsDBNull(4) ? (short?)null : (short)Convert.ToInt32(reader.GetValue(4), CultureInfo.InvariantCulture);
                            lista.Add(registro);
                        }
                    }
                    // A successful query reports at least 1 ms, so a fast reply is never shown as
                    // zero.
                    ms = Math.Max(1, (int)cronometro.ElapsedMilliseconds);
                }
                return lista;
            }
            catch (Exception exPostgreSQL)
            {
                ErroHelper.Registrar(exPostgreSQL, "frmCadastroNovoDispositivo.ConsultarRegistrosDoArquivo4X");
                // The error is logged and null is returned; the caller reads null as a failed
                // query.
                return null;
            }
            finally
            {
                // The connection is closed on both success and failure.
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Reads a column as text, turning database nulls into an empty string and trimming spaces.
        /// </summary>
        private static string TextoOuVazio4X(Npgsql.NpgsqlDataReader reader, int coluna)
        {
            return reader.IsDBNull(coluna) ? string.Empty : Convert.ToString(reader.GetValue(coluna), CultureInfo.InvariantCulture).Trim();
        }

        /// <summary>
        /// Asks the active CAD session to open the sheet for the current file; the message is shown
        /// when there is no session, no file id, or the session turns the request down.
        /// </summary>
        private void AoPedirFolha4X(object sender, EventArgs e)
        {
            XCadSessao sessao = XCadSessao.Atual;
            if (sessao != null && !String.IsNullOrEmpty(_idArquivoExterno) && sessao.PedirFolha(_idArquivoExterno))
                return;

            MessageBox.Show(this, Texto4X("folhaPrecisaDoCad"),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Refreshes the part-dependent texts after a language change or a part update.
        /// </summary>
        private void AtualizarTextosPeca4X()
        {
            // Empty-state texts apply only when there is no part and no part request in progress;
            // the title then depends on whether the form was opened from 4X CAD.
            if (mQuadro4X.PecaAtual == null && mPedidoPeca4X == null)
            {
                mQuadro4X.SemPeca(Texto4X(mAbriuPelo4XCad4X ? "pecaDemorou" : "abraPelo4XCad"),
                                  Texto4X("abraPelo4XCadTexto"));
                mLista4X.Vazia(Texto4X("semPeca"),
                               Texto4X("semPecaTexto"));
            }
            else
            {
                MostrarSondas4X();
            }
            mQuadro4X.AtualizarTextos();
            DicaDaBusca4X();
        }

        #endregion

        #region Grade dos dispositivos — topo, rodapé e colunas

        /// <summary>
        /// Monta os cartões dos dispositivos disponíveis e dos já em uso: cabeçalho
        /// com título, contagem e subtítulo, a grade e o rodapé.
        /// </summary>
        private void CriarDispositivos4X()
        {
            // Header title, count and subtitle are given as delegates, so the text and the count
            // are read each time the header asks for them rather than fixed here.
            mCabecalhoDisponiveis4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "iot");
            mCabecalhoDisponiveis4X.Titulo = () => Texto4X("dispositivosDisponiveis");
            mCabecalhoDisponiveis4X.Contagem = () => QuantosDisponiveis4X(true);
            mCabecalhoDisponiveis4X.Subtitulo = () => Texto4X("ouvindoAgora");
            // The gateway action carries both a caption and a tooltip; the encoding action below
            // has only an icon and a tooltip, and reuses the existing encoding button's click
            // handler.
            mCabecalhoDisponiveis4X.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("engrenagens", 16, null, Tema4X.Janela),
                Texto = () => Texto4X("configurarGateway"),
                Dica = () => Texto4X("configurarGateway"),
                Clique = (s, e) => ConfigurarGateway4X()
            });
            mCabecalhoDisponiveis4X.Acrescentar(new AcaoCartao4X
            {
                Icone = mEstilo4X.Icone("codificacao", 16, null, Tema4X.Janela),
                Dica = () => Texto4X("codificacaoDispositivo"),
                Clique = (s, e) => btnDeviceCodificacao_Click(btnDeviceCodificacao, EventArgs.Empty)
            });

            // E4X scales the 25-pixel footer to the current display scale.
            mHostGradeDisponiveis4X = Estilo4X.NovoPainel("pnlGradeDisponiveis4X", Tema4X.Fundo, DockStyle.Fill);
            mRodapeDisponiveis4X = Estilo4X.NovoPainel("pnlRodapeDisponiveis4X", Estilo4X.FundoRodape, DockStyle.Bottom);
            mRodapeDisponiveis4X.Height = E4X(25);
            mRodapeDisponiveis4X.Paint += PintarRodapeDisponiveis4X;

            // The fill host is added before the bottom footer and the header, so under WinForms
            // docking order it takes only the space they leave.
            mCartaoDisponiveis4X.Controls.Add(mHostGradeDisponiveis4X);
            mCartaoDisponiveis4X.Controls.Add(mRodapeDisponiveis4X);
            mCartaoDisponiveis4X.Controls.Add(mCabecalhoDisponiveis4X);

            // The in-use card counts the rows of its own grid rather than filtering the available
            // devices.
            mCabecalhoEmUso4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "vincular");
            mCabecalhoEmUso4X.Titulo = () => Texto4X("jaEmUso");
            mCabecalhoEmUso4X.Contagem = () => mGradeEmUso4X.RowCount;
            mCabecalhoEmUso4X.Subtitulo = () => Texto4X("jaEmUsoRegra");

            mRodapeEmUso4X = Estilo4X.NovoPainel("pnlRodapeEmUso4X", Estilo4X.FundoRodape, DockStyle.Bottom);
            mRodapeEmUso4X.Height = E4X(25);
            mRodapeEmUso4X.Paint += PintarRodapeEmUso4X;

            // The in-use grid must exist before its count delegate runs and before
            // EstilizarDispositivos4X hands it a context menu.
            CriarGradeEmUso4X();

            mCartaoEmUso4X.Controls.Add(mGradeEmUso4X);
            mCartaoEmUso4X.Controls.Add(mRodapeEmUso4X);
            mCartaoEmUso4X.Controls.Add(mCabecalhoEmUso4X);
        }

        private void CriarGradeEmUso4X()
        {
            mGradeEmUso4X = new DataGridView();
            mGradeEmUso4X.Name = "dgvEmUso4X";
            // The same keep-font tag is set on the available-devices grid.
            mGradeEmUso4X.Tag = "keep-font";
            mGradeEmUso4X.Dock = DockStyle.Fill;
            mGradeEmUso4X.ReadOnly = true;
            mGradeEmUso4X.AllowUserToAddRows = false;
            mGradeEmUso4X.AllowUserToDeleteRows = false;
            mGradeEmUso4X.AllowUserToResizeRows = false;
            mGradeEmUso4X.MultiSelect = false;
            mGradeEmUso4X.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            mEstilo4X.EstilizarGrade(mGradeEmUso4X, 26, 26);
            mGradeEmUso4X.Font = mEstilo4X.FonteTexto;
            mGradeEmUso4X.DefaultCellStyle.SelectionBackColor = Estilo4X.AcentoClaro;
            mGradeEmUso4X.DefaultCellStyle.SelectionForeColor = Tema4X.Texto;
            mGradeEmUso4X.ScrollBars = ScrollBars.Vertical;

            // Fixed widths are scaled by E4X; only usadoPor and peca carry a fill weight, so they
            // split the leftover width 60 to 100.
            AcrescentarColunaEmUso4X("leitor", 104, 0, false);
            AcrescentarColunaEmUso4X("entrada", 120, 0, false);
            AcrescentarColunaEmUso4X(ColunaDeviceIdConectaIdDevice, 106, 0, true);
            AcrescentarColunaEmUso4X("usadoPor", 150, 60, false);
            AcrescentarColunaEmUso4X("peca", 150, 100, false);
            AcrescentarColunaEmUso4X("rssi_dbm", 84, 0, true);
            AcrescentarColunaEmUso4X("visto", 76, 0, false);
            AcrescentarColunaEmUso4X("acoes", 152, 0, false);

            mGradeEmUso4X.Columns["leitor"].DefaultCellStyle.Font = mEstilo4X.FonteNegrito;

            mGradeEmUso4X.CellPainting += AoPintarEmUso4X;
            mGradeEmUso4X.CellMouseMove += AoMoverEmUso4X;
            mGradeEmUso4X.CellMouseLeave += (s, e) => mGradeEmUso4X.Cursor = Cursors.Default;
            mGradeEmUso4X.CellMouseClick += AoClicarEmUso4X;
            mGradeEmUso4X.CellMouseDown += AoApertarEmUso4X;
            // Selecting a row in the in-use grid drives SelecionarOuvido4X.
            mGradeEmUso4X.SelectionChanged += (s, e) => SelecionarOuvido4X();

            // The menu starts empty here; EstilizarDispositivos4X later gives this grid the
            // available-devices grid's menu.
            mGradeEmUso4X.ContextMenuStrip = null;
        }

        /// <summary>
        /// Acrescenta uma coluna de texto à grade dos dispositivos em uso; com peso,
        /// a coluna preenche o espaço que sobra.
        /// </summary>
        private void AcrescentarColunaEmUso4X(string nome, int largura, int peso, bool codigo)
        {
            // Columns are read-only and not sortable, so row order comes only from how the rows
            // are filled.
            DataGridViewTextBoxColumn coluna = new DataGridViewTextBoxColumn();
            coluna.Name = nome;
            coluna.ReadOnly = true;
            coluna.SortMode = DataGridViewColumnSortMode.NotSortable;
            coluna.Width = E4X(largura);
            // Fill columns also get a scaled minimum of 90, so shrinking the grid can't squeeze
            // them below that.
            if (peso > 0)
            {
                coluna.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                coluna.FillWeight = peso;
                coluna.MinimumWidth = E4X(90);
            }
            if (codigo)
            {
                coluna.DefaultCellStyle.Font = mEstilo4X.FonteCodigo;
            }
            mGradeEmUso4X.Columns.Add(coluna);
        }

        /// <summary>
        /// Styles the available-devices grid, adds the visto and situação columns, which are filled
        /// at format and paint time, fixes column order and widths, and hooks the events.
        /// </summary>
        private void EstilizarDispositivos4X()
        {
            DataGridView grade = dgvDispositivosDisponiveis;
            // The data columns must already exist, since the code below looks them up by name.
            ConfigurarColunasDispDispSeNecessario();

            mEstilo4X.EstilizarGrade(grade, 26, 26);
            grade.Tag = "keep-font";
            grade.Font = mEstilo4X.FonteTexto;
            grade.ScrollBars = ScrollBars.Vertical;

            // These two columns are not bound to data; AoFormatarDisponivel4X and
            // AoPintarDisponivel4X supply what they show.
            grade.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = V4X_COL_VISTO,
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable
            });
            grade.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = V4X_COL_SITUACAO,
                ReadOnly = true,
                SortMode = DataGridViewColumnSortMode.NotSortable
            });

            LargurasDisponiveis4X();

            // DisplayIndex follows this array, so apelido shows first and situação last, whatever
            // order the columns were added in.
            string[] ordem = { "apelido", ColunaDeviceIdConectaIdDevice, COLUNA_RECEPTOR_DISP_DISP,
                               "porta_serial", "rssi_dbm", "snr_db", V4X_COL_VISTO, V4X_COL_SITUACAO };
            for (int i = 0; i < ordem.Length; i++)
            {
                grade.Columns[ordem[i]].DisplayIndex = i;
            }

            // DeviceId e os números pedem a fonte de código; o grosso fica com a UI.
            foreach (string nome in new[] { ColunaDeviceIdConectaIdDevice, "rssi_dbm", "snr_db" })
            {
                grade.Columns[nome].DefaultCellStyle.Font = mEstilo4X.FonteCodigo;
            }
            grade.Columns["apelido"].DefaultCellStyle.Font = mEstilo4X.FonteNegrito;
            grade.Columns["snr_db"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;

            // From here on AtualizarTextosDispositivos4X may set the headers of these columns.
            mColunasDisponiveisProntas4X = true;

            grade.CellFormatting += AoFormatarDisponivel4X;
            grade.CellPainting += AoPintarDisponivel4X;
            grade.CellMouseMove += AoMoverDisponivel4X;
            grade.CellMouseLeave += (s, e) => grade.Cursor = Cursors.Default;
            grade.CellMouseClick += AoClicarDisponivel4X;
            // Adding or removing rows asks for the list to be classified again.
            grade.RowsAdded += (s, e) => PedirReclassificar4X();
            grade.RowsRemoved += (s, e) => PedirReclassificar4X();

            grade.CellValueChanged += AoMudarCelulaDisponivel4X;

            // Both grids share one context menu, so menu actions work from either card.
            mGradeEmUso4X.ContextMenuStrip = grade.ContextMenuStrip;
            IconesMenuDispositivos4X();

            Estilo4X.ForcarHandle(grade);
        }

        /// <summary>
        /// Puts icons on the device menu items; nothing happens when the menu was never created.
        /// </summary>
        private void IconesMenuDispositivos4X()
        {
            if (_cmsDispositivosDisponiveis == null) return;
            MenuLista4X menu = mEstilo4X.Guardar(new MenuLista4X(_cmsDispositivosDisponiveis, mEstilo4X.Escala));
            _mnuConfigurarDispositivo.Image = menu.Icone("dispositivo");
            _mnuVincularSonda.Image = menu.Icone("vincular");
            _mnuConfigurarGateway.Image = menu.Icone("engrenagens");
        }

        /// <summary>
        /// Sets the widths of the available-devices columns; only receptor and situação fill, in a
        /// 100 to 80 ratio.
        /// </summary>
        private void LargurasDisponiveis4X()
        {
            LarguraDisponivel4X("apelido", 118, 0);
            LarguraDisponivel4X(ColunaDeviceIdConectaIdDevice, 118, 0);
            LarguraDisponivel4X(COLUNA_RECEPTOR_DISP_DISP, 130, 100);
            LarguraDisponivel4X("porta_serial", 64, 0);
            LarguraDisponivel4X("rssi_dbm", 92, 0);
            LarguraDisponivel4X("snr_db", 72, 0);
            LarguraDisponivel4X(V4X_COL_VISTO, 78, 0);
            LarguraDisponivel4X(V4X_COL_SITUACAO, 110, 80);
            // These lines replace the 84 minimum set by LarguraDisponivel4X, allowing receptor
            // down to 36 and holding situação at no less than 102.
            dgvDispositivosDisponiveis.Columns[COLUNA_RECEPTOR_DISP_DISP].MinimumWidth = E4X(36);
            dgvDispositivosDisponiveis.Columns[V4X_COL_SITUACAO].MinimumWidth = E4X(102);
        }

        /// <summary>
        /// Fill columns get a scaled minimum of 84, the others 40, before the width is set.
        /// </summary>
        private void LarguraDisponivel4X(string nome, int largura, int peso)
        {
            DataGridViewColumn coluna = dgvDispositivosDisponiveis.Columns[nome];
            coluna.MinimumWidth = E4X(peso > 0 ? 84 : 40);
            coluna.Width = E4X(largura);
            if (peso > 0)
            {
                coluna.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
                coluna.FillWeight = peso;
            }
        }

        /// <summary>
        /// Sets every header of both device grids in the current language, then recomputes the
        /// widths.
        /// </summary>
        private void AtualizarTextosDispositivos4X()
        {
            // Until EstilizarDispositivos4X has run, the added columns don't exist, so the method
            // does nothing.
            if (!mColunasDisponiveisProntas4X)
            {
                return;
            }
            DataGridView grade = dgvDispositivosDisponiveis;
            grade.Columns["apelido"].HeaderText = Texto4X("col_leitor");
            grade.Columns[ColunaDeviceIdConectaIdDevice].HeaderText = Texto4X("col_idEmissor");
            grade.Columns[COLUNA_RECEPTOR_DISP_DISP].HeaderText = Texto4X("col_receptor");
            grade.Columns["porta_serial"].HeaderText = Texto4X("col_porta");
            grade.Columns["rssi_dbm"].HeaderText = Texto4X("col_sinal");
            grade.Columns["snr_db"].HeaderText = Texto4X("col_snr");
            grade.Columns[V4X_COL_VISTO].HeaderText = Texto4X("col_visto");
            grade.Columns[V4X_COL_SITUACAO].HeaderText = Texto4X("col_situacao");
            LargurasDisponiveis4X();

            mGradeEmUso4X.Columns["leitor"].HeaderText = Texto4X("col_leitor");
            mGradeEmUso4X.Columns[ColunaDeviceIdConectaIdDevice].HeaderText = Texto4X("col_idEmissor");
            mGradeEmUso4X.Columns["entrada"].HeaderText = Texto4X("col_entrada");
            mGradeEmUso4X.Columns["usadoPor"].HeaderText = Texto4X("col_usadoPor");
            mGradeEmUso4X.Columns["peca"].HeaderText = Texto4X("col_peca");
            mGradeEmUso4X.Columns["rssi_dbm"].HeaderText = Texto4X("col_sinal");
            mGradeEmUso4X.Columns["visto"].HeaderText = Texto4X("col_visto");
            mGradeEmUso4X.Columns["acoes"].HeaderText = string.Empty;
            Rectangle ver;
            Rectangle liberar;
            // The action areas are laid out in a 10000-pixel-wide trial cell; the distance from
            // the ver area's left edge to the right edge is the width the actions need.
            AreasDasAcoes4X(new Rectangle(0, 0, 10000, 10), out ver, out liberar);
            // For example, if ver starts at 9850, the column gets 150 plus E4X(6), but never less
            // than E4X(152).
            mGradeEmUso4X.Columns["acoes"].Width = Math.Max(E4X(152), 10000 - ver.Left + E4X(6));
            mGradeEmUso4X.Invalidate();
        }

        /// <summary>
        /// Returns a cell's value as trimmed text, with null giving an empty string.
        /// </summary>
        private static string ValorDa4X(DataGridViewRow linha, string coluna)
        {
            object v = linha.Cells[coluna].Value;
            return v == null ? string.Empty : v.ToString().Trim();
        }

        private static string IdDaLinha4X(DataGridViewRow linha)
        {
            return ValorDa4X(linha, ColunaDeviceIdConectaIdDevice);
        }

        /// <summary>
        /// Traduz o vermelho/amarelo de aviso da linha para as cores do tema.
        /// </summary>
        private static Color CorDoAviso4X(DataGridViewRow linha)
        {
            // The comparison uses Color equality, so only colors set as the named Red or Yellow
            // match; the same shade built from ARGB values does not.
            Color cor = linha.DefaultCellStyle.BackColor;
            if (cor == Color.Red) return V4X_LINHA_VERMELHA;
            if (cor == Color.Yellow) return V4X_LINHA_AMARELA;
            return Color.Empty;
        }

        /// <summary>
        /// Replaces the grid's own colors with theme colors, keeping a warning color as the
        /// background even when the row is selected.
        /// </summary>
        private void AoFormatarDisponivel4X(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header rows are left to the header painting.
            if (e.RowIndex < 0)
            {
                return;
            }
            DataGridViewRow linha = dgvDispositivosDisponiveis.Rows[e.RowIndex];
            Color aviso = CorDoAviso4X(linha);
            e.CellStyle.ForeColor = Tema4X.Texto;
            e.CellStyle.SelectionForeColor = Tema4X.Texto;
            e.CellStyle.BackColor = aviso.IsEmpty ? Tema4X.Fundo : aviso;
            e.CellStyle.SelectionBackColor = aviso.IsEmpty ? Estilo4X.AcentoClaro : aviso;

            // The visto column has no stored value; it shows how long ago the row's device id was
            // seen, computed at each format.
            if (dgvDispositivosDisponiveis.Columns[e.ColumnIndex].Name == V4X_COL_VISTO)
            {
                e.Value = VistoHa4X(IdDaLinha4X(linha));
                e.FormattingApplied = true;
            }
        }

        /// <summary>
        /// Paints the column headers with the theme style and draws the signal and situação cells
        /// by hand; other cells are left to the grid.
        /// </summary>
        private void AoPintarDisponivel4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Row-header cells, with column index -1, are not handled here.
            if (e.ColumnIndex < 0)
            {
                return;
            }
            if (e.RowIndex < 0)
            {
                Estilo4X.PintarTituloDeColuna(e);
                return;
            }

            // Columns other than signal and situação return without touching e, so the grid paints
            // them itself.
            string coluna = dgvDispositivosDisponiveis.Columns[e.ColumnIndex].Name;
            if (coluna == "rssi_dbm")
            {
                PintarSinal4X(e);
                return;
            }
            if (coluna == V4X_COL_SITUACAO)
            {
                PintarSituacao4X(e, dgvDispositivosDisponiveis.Rows[e.RowIndex]);
            }
        }

        #endregion

    }
}
