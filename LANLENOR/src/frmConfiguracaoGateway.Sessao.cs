/*
 * The core of the configuration form: session lifetime, catalog loading, reading and sending
 * parameter values, and the read-only readers and command-queue grids. The constructor that takes
 * a channel wires events, prepares the grids and the 4X layout. Load checks permissions, applies
 * the language, opens a session with a ConversaGateway over a measured channel, loads the catalog
 * and only then reads all values. _ocupado serializes the longer device operations: they set it
 * through DefinirOcupado, which also refreshes every button, and their entry points return while
 * it is set. After each await, TelaAtiva is checked again, because the form may have closed. The
 * readers grid also gets a column listing each reader's registered inputs from the database,
 * cached for one minute.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using LANLENOR.Class;
using LANLENOR.Properties;

namespace LANLENOR
{
    public partial class frmConfiguracaoGateway : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// These names are the JSON keys in the device's "sensores" items and also the grid column
        /// names. The nine widths in ConfigurarGridReaders follow this order.
        /// </summary>
        private static readonly string[] ColunasReaders = { "device_id", "apelido", "recebidos", "perdidos", "perda_pct", "duplicados", "rssi_dbm", "snr_db", "visto_ha_s" };
        /// <summary>
        /// These are the keys of the queue's "itens" items. They pair with the five widths in
        /// ConfigurarGridFila.
        /// </summary>
        private static readonly string[] ColunasFila = { "dst", "comando", "tentativas", "idade_s", "origem" };

        public frmConfiguracaoGateway()
        {
            // This constructor only builds the designer controls. It wires no events, and _canal
            // and _gridParametros stay unset.
            InitializeComponent();
        }

        public frmConfiguracaoGateway(ICanalConfiguracaoDispositivo canal) : this()
        {
            // A null channel throws at once, because the session, the port text and the connection
            // indicator all depend on it.
            _canal = canal ?? throw new ArgumentNullException("canal");
            // The order matters: events first, then the grids and initial texts, then the 4X
            // layout, which moves the controls that already exist.
            ConfigurarEventos();
            InicializarComponentesVisuais();
            PrepararVisual4X();
        }

        private void ConfigurarEventos()
        {
            Load += FrmConfiguracaoGateway_Load;
            FormClosing += FrmConfiguracaoGateway_FormClosing;
            tsbSair.Click += TsbSair_Click;
            tsbAtualizar.Click += TsbAtualizar_Click;
            tsbSendUpload.Click += TsbSendUpload_Click;
            tsbGuardar.Click += TsbGuardar_Click;
            tsbSalvarEnviar.Click += TsbSalvarEnviar_Click;
            tsbClear.Click += TsbClear_Click;
            btnLimparFila.Click += BtnLimparFila_Click;
            txt_frmConfiguracaoGateway_buscar.TextChanged += Filtro_Alterado;
            cboCategoria.SelectedIndexChanged += Filtro_Alterado;
            tabControl2.SelectedIndexChanged += TabControl2_SelectedIndexChanged;
            timerTela.Tick += TimerTela_Tick;
            // The export, restart and import partials attach their own buttons here, so each of
            // them is wired exactly once.
            ConfigurarExportacao();
            ConfigurarReinicio();
            ConfigurarImportacao();
        }

        /// <summary>Prepara a grade dos parametros, as abas dos readers/fila e o texto inicial</summary>
        private void InicializarComponentesVisuais()
        {
            // The parameters grid must exist before its columns are widened and before any catalog
            // is loaded into it.
            _gridParametros = new GridParametros(dgvParametros, false);
            AjustarLargurasColunasParametros();
            AplicarSelecaoLinhaParametros();
            ConfigurarGridReaders();
            ConfigurarGridFila();
            // The port is shown from the channel before any session is opened.
            txtPorta.Text = _canal.PortaAtual;
            lblAviso.Text = string.Empty;
            tslTotalResultado.Text = string.Empty;
            // With no catalog yet, this disables every catalog-dependent button.
            AtualizarBotoes();
        }

        /// <summary>
        /// This is an async void handler, so the try/catch keeps any failure in the load sequence
        /// from escaping to the UI context.
        /// </summary>
        private async void FrmConfiguracaoGateway_Load(object sender, EventArgs e)
        {
            try
            {
                // Permissions are read first, so the send and save buttons are already hidden when
                // the device starts answering.
                cargarBotao();
                AplicarIdioma();
                // The session must open before the catalog loads, because it creates _conversa.
                AbrirSessao();
                // Values are read only when the catalog loaded, since the grid and the header need
                // its parameter definitions.
                if (await CarregarCatalogoAsync())
                {
                    await LerConfiguracaoAsync();
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "frmConfiguracaoGateway.Load", this);
            }
        }

        private void AbrirSessao()
        {
            // The conversation runs over the measured wrapper, so the toolbar can show how long
            // the device took to answer.
            _conversa = new ConversaGateway(CanalDaSessao4X());
            _canal.IniciarSessaoConfiguracao();
            _sessaoAberta = true;
            // The timer ticks every 5000 ms, the interval set in the designer, and drives the
            // periodic readers refresh.
            timerTela.Start();
        }

        private void FecharSessao()
        {
            // The flag makes closing idempotent. It is cleared first, so a second call does
            // nothing even if the first one throws.
            if (!_sessaoAberta)
            {
                return;
            }
            _sessaoAberta = false;
            // The finally block ends the channel's configuration session even when stopping the
            // timer or disposing the conversation throws.
            try
            {
                timerTela.Stop();
                _conversa.Dispose();
            }
            finally
            {
                _canal.EncerrarSessaoConfiguracao();
            }
        }

        private void FrmConfiguracaoGateway_FormClosing(object sender, FormClosingEventArgs e)
        {
            // _fechando is set first, so pending async continuations see TelaAtiva as false and
            // stop touching controls.
            _fechando = true;
            try
            {
                FecharSessao();
            }
            catch (Exception erro)
            {
                // A failure while closing is only logged, and the form still closes.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.FormClosing");
            }
        }

        /// <summary>Para o trabalho de fundo, que nao se cancela e continua batendo na janela fechada</summary>
        private bool TelaAtiva
        {
            // The form counts as active only while it is not closing and not disposed. Code after
            // an await checks this before touching controls.
            get { return !_fechando && !IsDisposed; }
        }

        private void DefinirOcupado(bool ocupado)
        {
            // The flag is updated even when the form is gone, so a late finally block still leaves
            // it consistent.
            _ocupado = ocupado;
            if (!TelaAtiva)
            {
                return;
            }
            // The cursor and button states are refreshed only while the form is still active.
            Cursor = ocupado ? Cursors.AppStarting : Cursors.Default;
            AtualizarBotoes();
        }

        private void AtualizarBotoes()
        {
            // Catalog actions need a loaded catalog and no operation in progress.
            bool pronto = !_ocupado && _catalogo != null;
            tsbAtualizar.Enabled = pronto;
            tsbSendUpload.Enabled = pronto;
            tsbGuardar.Enabled = pronto;
            tsbSalvarEnviar.Enabled = pronto;
            tsbClear.Enabled = pronto;
            // Clearing the queue does not need a catalog, only that no other operation is running.
            btnLimparFila.Enabled = !_ocupado;
            // The export, restart and import partials refresh their own buttons from the same
            // state.
            AtualizarBotoesExportacao(pronto);
            AtualizarBotaoReinicio();
            AtualizarBotoesImportacao(pronto);
        }

        private void Filtro_Alterado(object sender, EventArgs e)
        {
            // Filtering uses the selected category and the search text together. Both controls
            // share this handler.
            _gridParametros.Filtrar(ConfiguracaoDispositivoTela.CategoriaSelecionada(cboCategoria), txt_frmConfiguracaoGateway_buscar.Text);
        }

        /// <summary>Alarga as colunas (Categoria, Parametro e Descricao) para caber o conteudo</summary>
        private void AjustarLargurasColunasParametros()
        {
            // The widths come from the designer and are multiplied here. For example, a 100-pixel
            // description column becomes 190 pixels.
            AumentarLarguraColunaParametros("colCategoria", 1.10);
            AumentarLarguraColunaParametros("colParametro", 1.05);
            AumentarLarguraColunaParametros("colDescricao", 1.90);
        }

        /// <summary>Aumenta uma coluna pelo fator informado (valor arredondado)</summary>
        private void AumentarLarguraColunaParametros(string nomeColuna, double fator)
        {
            DataGridViewColumn coluna = dgvParametros.Columns[nomeColuna];
            // A column missing from the grid is skipped instead of throwing.
            if (coluna == null)
            {
                return;
            }
            // Rounding goes away from zero. For example, 105 × 1.10 = 115.5 becomes 116.
            coluna.Width = (int)Math.Round(coluna.Width * fator, MidpointRounding.AwayFromZero);
        }

        /// <summary>Seleciona a linha inteira com tom violeta</summary>
        private void AplicarSelecaoLinhaParametros()
        {
            dgvParametros.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // The HTML colour string is converted to the selection background, with white text.
            dgvParametros.DefaultCellStyle.SelectionBackColor = ColorTranslator.FromHtml("#362634");
            dgvParametros.DefaultCellStyle.SelectionForeColor = Color.White;
        }

        private void TsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>O papel do aparelho no cabo: sem catalogo, vale o de gateway</summary>
        private string PapelLocal
        {
            // Any nonzero Papel counts as gateway, and only 0 counts as reader. Without a catalog,
            // gateway is assumed.
            get { return _catalogo == null || _catalogo.Papel != 0 ? "gateway" : "reader"; }
        }

        /// <summary>So entram na grade os parametros locais do papel atual; os tecnicos so com permissao</summary>
        private bool IncluirNoGrid(ParametroCatalogo p)
        {
            // A parameter appears only if it is local, serves the current role, and is either
            // non-technical or the user has the technical-data permission.
            return p.Local && p.ServeParaPapel(PapelLocal) && (!p.Tecnico || PermissaoDadosTecnicos4X.Pode());
        }

        private async System.Threading.Tasks.Task<bool> CarregarCatalogoAsync()
        {
            DefinirOcupado(true);
            try
            {
                // This status text stays visible during the download and is replaced by the result
                // below.
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Status_Catalogo");
                // The catalog is requested in the language mapped from the application's current
                // language. AplicarIdioma later compares against that same mapping.
                CatalogoDispositivo catalogo = await _conversa.CarregarCatalogoAsync(
                    ConversaGateway.IdiomaCatalogo(LanguageManager.IdiomaAtual));
                if (!TelaAtiva)
                {
                    return false;
                }
                // Returning false stops Load and the post-restart path before they try to read
                // values.
                if (catalogo == null)
                {
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_SemCatalogo");
                    return false;
                }
                MontarComCatalogo(catalogo);
                // A device that is not a gateway still loads and returns true. The warning bar
                // just says so.
                lblAviso.Text = catalogo.EhGateway
                    ? string.Empty
                    : LanguageManager.T("ConfigDispositivo_Aviso_UsbNaoGatewayLocal");
                return true;
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        private void MontarComCatalogo(CatalogoDispositivo cat)
        {
            // _catalogo must be assigned before the grid is built, because IncluirNoGrid reads it
            // through PapelLocal.
            _catalogo = cat;
            _gridParametros.Montar(cat, IncluirNoGrid);
            // The category list is built from the same filter as the grid, so it offers only
            // categories that have visible rows.
            List<ParametroCatalogo> visiveis = new List<ParametroCatalogo>();
            foreach (ParametroCatalogo p in cat.Parametros)
            {
                if (IncluirNoGrid(p))
                {
                    visiveis.Add(p);
                }
            }
            ConfiguracaoDispositivoTela.PreencherCategorias(cboCategoria, cat, visiveis);
            ConfiguracaoDispositivoTela.MostrarTotal(tslTotalResultado, _gridParametros.Total);
            // The invariant format keeps the device id free of culture-specific group separators.
            txtDeviceId.Text = cat.DeviceId.ToString(CultureInfo.InvariantCulture);
            txtFirmware.Text = cat.Firmware;
        }

        /// <summary>Le todos os valores do aparelho, depois os readers ouvidos e a fila</summary>
        private async System.Threading.Tasks.Task LerConfiguracaoAsync()
        {
            // Reading needs the catalog to place values, and it never overlaps another device
            // operation.
            if (_catalogo == null || _ocupado)
            {
                return;
            }
            DefinirOcupado(true);
            try
            {
                // The progress bar has three steps: parameter values, then the readers list, then
                // the queue.
                ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel, 3);
                Dictionary<string, JToken> valores = await _conversa.LerLocalTodosAsync();
                if (!TelaAtiva)
                {
                    return;
                }
                // A null result means the device did not answer. The grid keeps its previous
                // values.
                if (valores == null)
                {
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_SemResposta");
                    return;
                }
                // Each value goes into the grid, and a few keys also update the header text boxes.
                foreach (KeyValuePair<string, JToken> item in valores)
                {
                    _gridParametros.DefinirValorDispositivo(item.Key, item.Value);
                    AtualizarCabecalhoComValor(item.Key, item.Value);
                }
                ConfiguracaoDispositivoTela.AvancarProgresso(toolStripProgressBar, toolStripLabel, 1);
                // The readers and queue refreshes run after the values, inside the same busy
                // period.
                await AtualizarReadersAsync();
                ConfiguracaoDispositivoTela.AvancarProgresso(toolStripProgressBar, toolStripLabel, 2);
                await AtualizarFilaAsync();
                ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        /// <summary>Os parametros que aparecem no cabecalho seguem o valor lido ou confirmado</summary>
        private void AtualizarCabecalhoComValor(string chave, JToken valor)
        {
            // Nothing happens after closing, for a null value, or without a catalog to format
            // with.
            if (!TelaAtiva || valor == null || _catalogo == null)
            {
                return;
            }
            // The parameter definition is looked up once for the formatted cases below. Keys not
            // listed in the switch leave the header unchanged.
            ParametroCatalogo parametro = _catalogo.ParametroPorChave(chave);
            switch (chave)
            {
                case "apelido":
                    // The nickname is shown as raw text. Profile, Wi-Fi and server mode are
                    // formatted through the catalog definition.
                    txtApelido.Text = valor.ToString();
                    break;
                case "profile":
                    txtPerfil.Text = FormatoValorCatalogo.Exibir(parametro, valor);
                    break;
                case "wifi":
                    txtWifi.Text = FormatoValorCatalogo.Exibir(parametro, valor);
                    break;
                case "uplink_modo":
                    txtServidor.Text = FormatoValorCatalogo.Exibir(parametro, valor);
                    break;
            }
        }

        private async void TsbAtualizar_Click(object sender, EventArgs e)
        {
            // Before re-reading, the user is asked whether to drop unsent edits. Answering No
            // cancels the refresh.
            if (!PodeDescartarAlteracoes())
            {
                return;
            }
            // The wrapper shows any exception, because this handler is async void.
            await ExecutarComTratamentoAsync(LerConfiguracaoAsync, "frmConfiguracaoGateway.Atualizar");
        }

        private async void TsbSendUpload_Click(object sender, EventArgs e)
        {
            // Passing false sends the changes only, without the save step.
            await ExecutarComTratamentoAsync(() => EnviarAlteracoesAsync(false), "frmConfiguracaoGateway.Enviar");
        }

        private async void TsbSalvarEnviar_Click(object sender, EventArgs e)
        {
            // Passing true sends the changes and then saves them to the device's memory, even when
            // no parameter changed.
            await ExecutarComTratamentoAsync(() => EnviarAlteracoesAsync(true), "frmConfiguracaoGateway.EnviarGravar");
        }

        private async void TsbGuardar_Click(object sender, EventArgs e)
        {
            await ExecutarComTratamentoAsync(GravarTudoAsync, "frmConfiguracaoGateway.Gravar");
        }

        private void TsbClear_Click(object sender, EventArgs e)
        {
            // This only reverts the grid locally. Nothing is sent to the device.
            _gridParametros.DesfazerAlteracoes();
        }

        /// <summary>
        /// This is the one place where exceptions from the async toolbar actions are shown to the
        /// user, tagged with their context.
        /// </summary>
        private async System.Threading.Tasks.Task ExecutarComTratamentoAsync(Func<System.Threading.Tasks.Task> acao, string contexto)
        {
            try
            {
                await acao();
            }
            catch (Exception erro)
            {
                ErroHelper.Mostrar(erro, contexto, this);
            }
        }

        /// <summary>Envia uma a uma as alteracoes da grade; as perigosas e as de radio pedem confirmacao antes</summary>
        private async System.Threading.Tasks.Task EnviarAlteracoesAsync(bool gravarDepois)
        {
            // Sending also requires the Agregar permission read by cargarBotao.
            if (_catalogo == null || _ocupado || !PodeAgregarNoGateway())
            {
                return;
            }
            List<AlteracaoParametro> alteracoes = _gridParametros.ObterAlteracoes();
            // With gravarDepois, an empty change list still continues, so the send-and-save button
            // can save values that were sent earlier.
            if (alteracoes.Count == 0 && !gravarDepois)
            {
                ConfiguracaoDispositivoTela.Informar(this, "ConfigDispositivo_Info_NadaAlterado");
                return;
            }
            // Dangerous or radio changes need confirmation. Changes that already carry a
            // validation error are left out, because they will not be sent.
            List<AlteracaoParametro> perigosas = new List<AlteracaoParametro>();
            foreach (AlteracaoParametro alteracao in alteracoes)
            {
                if (alteracao.ErroChave == null && (alteracao.Parametro.Perigoso || alteracao.Parametro.Radio))
                {
                    perigosas.Add(alteracao);
                }
            }
            // If the user declines the confirmation, nothing is sent, not even the harmless
            // changes.
            if (perigosas.Count > 0
                && !ConfiguracaoDispositivoTela.ConfirmarPerigosos(this, perigosas, "ConfigDispositivo_Confirmar_PerigosoGateway"))
            {
                return;
            }
            DefinirOcupado(true);
            try
            {
                // The step count includes the save. For example, 3 changes plus saving gives 4
                // steps.
                ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel,
                    alteracoes.Count + (gravarDepois ? 1 : 0));
                int feitos = 0;
                bool mudouRadio = false;
                // Changes are sent one at a time, in grid order, each awaiting the device's
                // answer.
                foreach (AlteracaoParametro alteracao in alteracoes)
                {
                    // A radio reapply is requested only if at least one radio parameter was
                    // actually accepted.
                    if (await EnviarUmaAsync(alteracao) && alteracao.Parametro.Radio)
                    {
                        mudouRadio = true;
                    }
                    // If the form closed, sending stops. The finally block still clears the busy
                    // flag.
                    if (!TelaAtiva)
                    {
                        return;
                    }
                    feitos++;
                    ConfiguracaoDispositivoTela.AvancarProgresso(toolStripProgressBar, toolStripLabel, feitos);
                }
                // The save runs after all sends, even when some were rejected. It stores what the
                // device accepted.
                if (gravarDepois)
                {
                    await GravarNoDispositivoAsync();
                }
                // The radio settings are applied last, after the save when there is one.
                if (mudouRadio)
                {
                    await _conversa.AplicarRadioLocalAsync();
                }
                ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        private async System.Threading.Tasks.Task<bool> EnviarUmaAsync(AlteracaoParametro alteracao)
        {
            string chave = alteracao.Parametro.Chave;
            // A change with a validation error is marked as rejected, with its translated text,
            // and is never sent.
            if (alteracao.ErroChave != null)
            {
                _gridParametros.DefinirEstado(chave, EstadoParametro.Recusado, LanguageManager.T(alteracao.ErroChave));
                return false;
            }
            // The row shows the sending state while the device's answer is awaited.
            _gridParametros.DefinirEstado(chave, EstadoParametro.Enviando, null);
            // The edited value is converted to the serial text format before it is sent.
            RespostaDispositivo resposta = await _conversa.AlterarLocalAsync(chave, ConversaGateway.TextoParaSerial(alteracao.Valor));
            if (!TelaAtiva)
            {
                return false;
            }
            // On rejection, the row's state and message come from the device's answer.
            if (!resposta.Ok)
            {
                _gridParametros.DefinirEstado(chave, ConfiguracaoDispositivoTela.EstadoDoErro(resposta),
                    ConfiguracaoDispositivoTela.TextoErro(resposta));
                return false;
            }
            // An accepted value becomes the device value in the grid and also updates the header
            // field, if the parameter has one.
            _gridParametros.ConfirmarValor(chave, alteracao.Valor);
            AtualizarCabecalhoComValor(chave, alteracao.Valor);
            // Parameters that only take effect after a restart keep the Confirmado state, with a
            // note saying a restart is needed.
            if (alteracao.Parametro.Reinicio)
            {
                _gridParametros.DefinirEstado(chave, EstadoParametro.Confirmado,
                    LanguageManager.T("ConfigDispositivo_Nota_Reinicio"));
            }
            return true;
        }

        /// <summary>Grava na memoria do aparelho o que ja foi enviado; com alteracao pendente, avisa e nao grava</summary>
        private async System.Threading.Tasks.Task GravarTudoAsync()
        {
            // The same guard as sending: a catalog is needed, no other operation may run, and the
            // Agregar permission is required.
            if (_catalogo == null || _ocupado || !PodeAgregarNoGateway())
            {
                return;
            }
            // Saving only stores what was already sent, so pending edits must be sent first.
            if (_gridParametros.ObterAlteracoes().Count > 0)
            {
                ConfiguracaoDispositivoTela.Informar(this, "ConfigDispositivo_Info_AlteracoesNaoEnviadas");
                return;
            }
            DefinirOcupado(true);
            try
            {
                // A single progress step covers the save.
                ConfiguracaoDispositivoTela.IniciarProgresso(toolStripProgressBar, toolStripLabel, 1);
                await GravarNoDispositivoAsync();
                ConfiguracaoDispositivoTela.ConcluirProgresso(toolStripProgressBar, toolStripLabel);
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        private async System.Threading.Tasks.Task GravarNoDispositivoAsync()
        {
            RespostaDispositivo resposta = await _conversa.GravarLocalAsync();
            if (!TelaAtiva)
            {
                return;
            }
            // A successful save marks the confirmed rows as saved, so they no longer count as sent
            // without saving.
            if (resposta.Ok)
            {
                _gridParametros.MarcarConfirmadosComoGravados();
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Status_Gravado");
            }
            else
            {
                // A failed save appends the device's error text to the fixed message.
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_Status_GravarFalhou") + " "
                    + ConfiguracaoDispositivoTela.TextoErro(resposta);
            }
        }

        private void ConfigurarGridReaders()
        {
            // Nine widths, in ColunasReaders order.
            ConfigurarGridSoLeitura(dgvReaders, ColunasReaders, new[] { 120, 200, 100, 100, 90, 100, 100, 90, 100 });
        }

        private void ConfigurarGridFila()
        {
            // Five widths, in ColunasFila order. The second one is the wide command column.
            ConfigurarGridSoLeitura(dgvFila, ColunasFila, new[] { 120, 640, 100, 100, 120 });
        }

        private static void ConfigurarGridSoLeitura(DataGridView dgv, string[] colunas, int[] larguras)
        {
            // Columns are created by hand and sorting is off, so rows keep the order the device
            // sent them in.
            dgv.AutoGenerateColumns = false;
            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.AllowUserToResizeRows = false;
            dgv.ReadOnly = true;
            dgv.RowHeadersVisible = false;
            dgv.MultiSelect = false;
            dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Existing columns are cleared first, so calling this again does not duplicate them.
            dgv.Columns.Clear();
            for (int i = 0; i < colunas.Length; i++)
            {
                dgv.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = colunas[i],
                    Width = larguras[i],
                    SortMode = DataGridViewColumnSortMode.NotSortable
                });
            }
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgv);
        }

        private void AplicarTitulosGridsExtras()
        {
            // Header keys are a prefix plus the column name. For example, rssi_dbm reads
            // "ConfigDispositivo_ColReader_rssi_dbm".
            foreach (string coluna in ColunasReaders)
            {
                dgvReaders.Columns[coluna].HeaderText = LanguageManager.T("ConfigDispositivo_ColReader_" + coluna);
            }
            foreach (string coluna in ColunasFila)
            {
                dgvFila.Columns[coluna].HeaderText = LanguageManager.T("ConfigDispositivo_ColFila_" + coluna);
            }
        }

        private async System.Threading.Tasks.Task AtualizarReadersAsync()
        {
            JObject resposta = await _conversa.SensoresListaAsync();
            if (!TelaAtiva || resposta == null)
            {
                return;
            }
            // A missing "sensores" array clears the grid. The database inputs column is filled
            // after every refresh.
            PreencherGrid(dgvReaders, resposta["sensores"] as JArray, ColunasReaders);
            PreencherEntradasDosReaders4X();
        }

        private async System.Threading.Tasks.Task AtualizarFilaAsync()
        {
            JObject resposta = await _conversa.FilaStatusAsync();
            if (!TelaAtiva || resposta == null)
            {
                return;
            }
            // A missing "itens" array leaves the queue grid empty.
            PreencherGrid(dgvFila, resposta["itens"] as JArray, ColunasFila);
        }

        /// <summary>Refaz as linhas da grade a partir do JSON, guardando e devolvendo a posicao</summary>
        private static void PreencherGrid(DataGridView dgv, JArray itens, string[] colunas)
        {
            // The scroll and selection position is saved before the rows are cleared, so a
            // periodic refresh does not move the user's view.
            PosicaoDaGrade posicao = PosicaoDaGrade.Guardar(dgv);
            dgv.Rows.Clear();
            // With no items, the grid stays empty and the saved position is not restored.
            if (itens == null)
            {
                return;
            }
            foreach (JToken item in itens)
            {
                // Items that are not objects are skipped.
                JObject objeto = item as JObject;
                if (objeto == null)
                {
                    continue;
                }
                object[] valores = new object[colunas.Length];
                for (int i = 0; i < colunas.Length; i++)
                {
                    JToken valor = objeto[colunas[i]];
                    // A missing key becomes empty text, and a string is used without its JSON
                    // quotes. For example, an integer -72 is shown as "-72".
                    valores[i] = valor == null
                        ? string.Empty
                        : valor.Type == JTokenType.String ? (string)valor : valor.ToString();
                }
                dgv.Rows.Add(valores);
            }
            // The saved position is restored once all rows have been added.
            posicao.Devolver(dgv);
        }

        private async void BtnLimparFila_Click(object sender, EventArgs e)
        {
            try
            {
                // The handler returns while another operation is running. Because it is async
                // void, all work stays inside the try.
                if (_ocupado)
                {
                    return;
                }
                // The default answer is No, so pressing Enter does not clear the queue.
                if (MessageBox.Show(this,
                        LanguageManager.T("ConfigDispositivo_Confirmar_LimparFila"),
                        LanguageManager.T("ConfigDispositivo_Titulo_Aviso"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }
                DefinirOcupado(true);
                try
                {
                    // The queue is cleared, then read again, so the grid shows what the device
                    // really has left.
                    await _conversa.FilaLimparAsync();
                    await AtualizarFilaAsync();
                }
                finally
                {
                    DefinirOcupado(false);
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Mostrar(erro, "frmConfiguracaoGateway.LimparFila", this);
            }
        }

        private async void TabControl2_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Switching tabs refreshes only the list that just became visible. This refresh
                // does not set the busy flag.
                if (_ocupado || _catalogo == null)
                {
                    return;
                }
                if (tabControl2.SelectedTab == tabReaders)
                {
                    await AtualizarReadersAsync();
                    return;
                }
                if (tabControl2.SelectedTab == tabFila)
                {
                    await AtualizarFilaAsync();
                }
            }
            catch (Exception erro)
            {
                // A failed refresh on a tab switch is only logged.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.TrocaDeAba");
            }
        }

        private async void TimerTela_Tick(object sender, EventArgs e)
        {
            try
            {
                // Every 5 seconds the readers list is refreshed, but only while the readers tab is
                // showing and nothing else is running.
                if (_ocupado || _catalogo == null || tabControl2.SelectedTab != tabReaders)
                {
                    return;
                }
                await AtualizarReadersAsync();
            }
            catch (Exception erro)
            {
                // A timer failure is only logged, so it cannot raise a dialog every few seconds.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.TimerTela");
            }
        }

        /// <summary>Acrescenta na grade dos readers a coluna com as entradas cadastradas de cada aparelho</summary>
        private void PreencherEntradasDosReaders4X()
        {
            try
            {
                // The column is added once, on the first fill. Its header text is refreshed every
                // time, so it follows a language change.
                if (dgvReaders.Columns[COLUNA_ENTRADAS4X] == null)
                {
                    dgvReaders.Columns.Add(new DataGridViewTextBoxColumn
                    {
                        Name = COLUNA_ENTRADAS4X,
                        Width = 320,
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                        HeaderText = LanguageManager.T("ConfigDispositivo_ColReader_entradas_4x")
                    });
                }
                dgvReaders.Columns[COLUNA_ENTRADAS4X].HeaderText = LanguageManager.T("ConfigDispositivo_ColReader_entradas_4x");
                foreach (DataGridViewRow linha in dgvReaders.Rows)
                {
                    // The reader id is read from the cell as text. A blank id gets an empty inputs
                    // cell without any database query.
                    string chip = Convert.ToString(linha.Cells["device_id"].Value, CultureInfo.InvariantCulture);
                    linha.Cells[COLUNA_ENTRADAS4X].Value = string.IsNullOrWhiteSpace(chip)
                        ? string.Empty
                        : EntradasDoReader4X(chip.Trim());
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.PreencherEntradasDosReaders4X");
            }
        }

        /// <summary>Guarda por um minuto o texto de cada reader, para nao ir ao banco a cada atualizacao</summary>
        private string EntradasDoReader4X(string chip)
        {
            Tuple<DateTime, string> guardado;
            // Cached text is reused for 60 seconds. For example, text read at t = 0 is reused at t
            // = 45 s and read again at t = 60 s. The cache key ignores case.
            if (mEntradasDosReaders4X.TryGetValue(chip, out guardado)
                && DateTime.Now - guardado.Item1 < TimeSpan.FromSeconds(60))
            {
                return guardado.Item2;
            }
            // An empty result from a failed query is also cached for a minute.
            string texto = LerEntradasDoBanco4X(chip);
            mEntradasDosReaders4X[chip] = Tuple.Create(DateTime.Now, texto);
            return texto;
        }

        private static string LerEntradasDoBanco4X(string chip)
        {
            LANLENOR.BD.ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                // The candidate input numbers are 1 up to the reader model's input count (none
                // when the device is not found), plus numbers registered in dispositivo_entrada or
                // in non-deleted registro_dispositivo rows. Every match ignores case and is
                // limited to the user's company. UNION removes duplicates. Each number is then
                // joined to its nickname and to the probe name of the lowest-id record.
                using (NpgsqlCommand comando = new NpgsqlCommand(@"
                    SELECT s.n, de.de_apelido, rd.rd_nome_sonda
                      FROM (SELECT generate_series(1, COALESCE((SELECT md.md_quantidade_entradas FROM dispositivo d
                                                                  JOIN modelo_dispositivo md ON md.id_modelo_dispositivo = d.di_fk_id_modelo_dispositivo
                                                                 WHERE LOWER(d.id_dispositivo) = LOWER(@chip)
                                                                   AND d.di_fk_id_company = @empresa), 0)) AS n
                            UNION
                            SELECT de_numero_entrada FROM dispositivo_entrada WHERE LOWER(de_fk_id_dispositivo) = LOWER(@chip)
                               AND de_fk_id_company = @empresa
                            UNION
                            SELECT rd_numero_entrada FROM registro_dispositivo
                             WHERE LOWER(BTRIM(rd_id_dispositivo)) = LOWER(@chip) AND rd_numero_entrada IS NOT NULL AND rd_excluir = false
                               AND rd_id_empresa = @empresa) s
                      LEFT JOIN dispositivo_entrada de ON LOWER(de.de_fk_id_dispositivo) = LOWER(@chip) AND de.de_numero_entrada = s.n
                                                    AND de.de_fk_id_company = @empresa
                      LEFT JOIN LATERAL (SELECT r.rd_nome_sonda FROM registro_dispositivo r
                                          WHERE LOWER(BTRIM(r.rd_id_dispositivo)) = LOWER(@chip) AND r.rd_numero_entrada = s.n AND r.rd_excluir = false
                                            AND r.rd_id_empresa = @empresa
                                          ORDER BY r.rd_id_registro_dispositivo LIMIT 1) rd ON TRUE
                     WHERE s.n IS NOT NULL
                     ORDER BY s.n", conexao.getConexionPostgreSQL()))
                {
                    // The chip and the company are passed as command parameters, and the query
                    // text refers to them by name.
                    comando.Parameters.AddWithValue("@chip", chip);
                    comando.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    StringBuilder texto = new StringBuilder();
                    using (NpgsqlDataReader leitor = comando.ExecuteReader())
                    {
                        // Each input reads as the translated "input N", then the nickname in
                        // parentheses if there is one, then "· probe name" or the translated free
                        // label. Inputs are separated by three spaces.
                        while (leitor.Read())
                        {
                            if (texto.Length > 0)
                            {
                                texto.Append("   ");
                            }
                            texto.Append(string.Format(CultureInfo.CurrentCulture,
                                LanguageManager.T("ConfigDispositivo_EntradaN"),
                                Convert.ToInt32(leitor.GetValue(0), CultureInfo.InvariantCulture)));
                            if (!leitor.IsDBNull(1))
                            {
                                texto.Append(" (").Append(leitor.GetString(1)).Append(')');
                            }
                            texto.Append(" · ").Append(leitor.IsDBNull(2)
                                ? LanguageManager.T("ConfigDispositivo_EntradaLivre")
                                : leitor.GetString(2));
                        }
                    }
                    return texto.ToString();
                }
            }
            catch (Exception erro)
            {
                // Query errors are logged, and the reader's cell is left empty.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.LerEntradasDoBanco4X");
                return string.Empty;
            }
            finally
            {
                // The connection is closed on every path, including after a failed query.
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }
    }
}
