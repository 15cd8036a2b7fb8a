/*
 * Builds the "4X" look on top of the designer layout. A new root panel with a header card, a
 * warning strip and a tabs card is created, and the existing tab control and toolbar are moved
 * into it. AplicarVisual4X is called from the constructor path, OnCreateControl and OnShown, but
 * it builds at most once. If building or moving fails, Casca4X restores the original layout. Each
 * later styling step is passed separately to mCasca4X.Executar with its name. The file also draws
 * the header, formats the readers and queue grids with units, signal bars and durations, and keeps
 * the counts current. Before the form closes, it asks for confirmation when edits are unsent or
 * were sent but not saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using LANLENOR.Properties;

namespace LANLENOR
{
    public partial class frmConfiguracaoGateway
    {
        /// <summary>
        /// Stays null until AcrescentarBotoesSetup4X runs, so every user checks it for null.
        /// </summary>
        private AcoesSetup4X mSetup4X;

        /// <summary>Tema visual: tudo passa por aqui e por Estilo4X.</summary>
        private Estilo4X mEstilo4X;

        /// <summary>Casca que move os blocos antigos para o layout novo e os devolve se falhar.</summary>
        private Casca4X mCasca4X;

        private ToolTip mDica4X;
        private PainelEstilo4X mRaiz4X;
        private PainelEstilo4X mCartao4X;
        private PainelEstilo4X mHostAbas4X;
        private FaixaAbas4X mAbas4X;
        private FaixaAviso4X mAviso4X;
        private GradeParametros4X mGrade4X;
        private BarraComandos4X mBarra4X;
        private ToolStripLabel mRotuloReaders4X;
        private ToolStripLabel mRotuloFila4X;
        private ToolStripSeparator mSeparadorSair4X;

        /// <summary>Canal da sessao, medido para mostrar o tempo de resposta do aparelho.</summary>
        private CanalMedido4X mCanalMedido4X;
        /// <summary>
        /// A re-entry guard: AoMudarTotal4X writes the label it listens to, which would otherwise
        /// raise TextChanged again.
        /// </summary>
        private bool mAjustandoTotal4X;

        /// <summary>
        /// Sizes are in design pixels. E4X scales them through mEstilo4X.
        /// </summary>
        private const int V4X_ESPACO = 10;
        /// <summary>
        /// The preferred window size, 1440 × 912, and the minimum size, 1180 × 620, passed to
        /// Casca4X.AjustarJanela.
        /// </summary>
        private const int V4X_LARGURA_JANELA = 1440;
        private const int V4X_ALTURA_JANELA = 912;
        private const int V4X_LARGURA_MINIMA = 1180;
        private const int V4X_ALTURA_MINIMA = 620;
        private const string V4X_PREFIXO_TEXTO = "frmConfiguracaoGateway_V4X_";

        /// <summary>Tenta a casca nova uma vez so: se falhar, o resto da tela continua como estava.</summary>
        private bool mVisual4XTentado;
        /// <summary>
        /// Becomes true only after the blocks have moved successfully. The close prompt, Ctrl+F,
        /// the counts and the post-Load adjustment all depend on it.
        /// </summary>
        private bool mVisual4XAplicado;
        /// <summary>Marcado quando o Load dispara durante OnCreateControl.</summary>
        private bool mLoadConcluido4X;

        /// <summary>
        /// Maps warning-bar texts, by their language key, to the alert kind FaixaAviso4X uses to
        /// style them.
        /// </summary>
        private static readonly Dictionary<string, TipoAviso4X> V4X_TIPOS_AVISO = new Dictionary<string, TipoAviso4X>
        {
            { "ConfigDispositivo_Reinicio_Concluido", TipoAviso4X.Resultado },
            { "ConfigDispositivo_Status_Gravado", TipoAviso4X.Resultado },
            { "frmSetupDispositivo_guardado", TipoAviso4X.Resultado },
            { "ConfigDispositivo_Reinicio_SemVolta", TipoAviso4X.EsperaResposta },
            { "ConfigDispositivo_Aviso_SemResposta", TipoAviso4X.EsperaResposta },
            { "ConfigDispositivo_Reinicio_SemResposta", TipoAviso4X.EsperaResposta },
            { "ConfigDispositivo_Aviso_UsbNaoGatewayLocal", TipoAviso4X.Condicao }
        };

        private void AplicarVisual4X()
        {
            // Runs once, and only on the constructor that has a channel.
            if (mVisual4XTentado || _canal == null)
            {
                return;
            }
            // The flag is set before trying, so a failed attempt is never retried from
            // OnCreateControl or OnShown.
            mVisual4XTentado = true;
            try
            {
                // The scale is taken from the form when its handle exists, and from the screen
                // otherwise.
                mEstilo4X = new Estilo4X(IsHandleCreated
                    ? Estilo4X.EscalaDe(this)
                    : Estilo4X.EscalaDaTela());
                mCasca4X = new Casca4X(this, mEstilo4X, "frmConfiguracaoGateway");
                mDica4X = mEstilo4X.Guardar(new ToolTip());
                MontarEstrutura4X();
            }
            catch (Exception erro)
            {
                // If building fails, the new root panel is discarded and the designer layout stays
                // as it was.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.AplicarVisual4X.Montar");
                if (mCasca4X != null)
                {
                    mCasca4X.Descartar(mRaiz4X);
                }
                return;
            }
            // If moving the blocks fails, TrocarBlocos4X has already undone the move, so nothing
            // else here runs.
            if (!TrocarBlocos4X())
            {
                return;
            }
            mVisual4XAplicado = true;
            // The toolbar is restyled first, because the setup buttons and the count labels live
            // in it. Texts are refreshed last, because AtualizarTextos4X uses the bar, the grid
            // and the header built by the earlier steps.
            mCasca4X.Executar(ReestilizarBarra4X, "ReestilizarBarra4X");
            mCasca4X.Executar(LigarCabecalho4X, "LigarCabecalho4X");
            mCasca4X.Executar(CriarGrade4X, "CriarGrade4X");
            mCasca4X.Executar(EstilizarListas4X, "EstilizarListas4X");
            mCasca4X.Executar(LigarEventos4X, "LigarEventos4X");
            mCasca4X.Executar(AtualizarTextos4X, "AtualizarTextos4X");
        }

        // A ordem em que os paineis entram na raiz decide quem encosta em topo e centro.
        private void MontarEstrutura4X()
        {
            // The root panel's padding gives a 10-pixel margin, scaled, around all the cards.
            mRaiz4X = Estilo4X.NovoPainel("pnlRaiz4X", Estilo4X.FundoArea, DockStyle.Fill);
            mRaiz4X.Padding = new Padding(E4X(V4X_ESPACO));
            // Enquanto os blocos ainda estao em tela pelo Designer, a raiz fica escondida.
            mRaiz4X.Visible = false;

            CriarCabecalho4X();

            // The warning strip wraps the existing lblAviso and reads the busy flag through a
            // callback.
            mAviso4X = new FaixaAviso4X(lblAviso, mEstilo4X, mDica4X, V4X_TIPOS_AVISO, () => _ocupado);

            PainelEstilo4X topo = Estilo4X.NovoPainel("pnlEspacoTopo4X", Estilo4X.FundoArea, DockStyle.Top);
            topo.Height = E4X(V4X_ESPACO);

            mCartao4X = Estilo4X.NovoCartao("pnlCartao4X", DockStyle.Fill);
            mHostAbas4X = Estilo4X.NovoPainel("pnlHostAbas4X", Tema4X.Fundo, DockStyle.Fill);
            mAbas4X = new FaixaAbas4X(tabControl2, mEstilo4X);
            mAbas4X.Name = "abas4X";
            mAbas4X.Dock = DockStyle.Top;
            // Windows Forms docks the last added control first. Adding the fill host before the
            // tab strip puts the strip at the top of the card.
            mCartao4X.Controls.Add(mHostAbas4X);
            mCartao4X.Controls.Add(mAbas4X);
            // For the same reason the root stacks, from top to bottom: header, warning strip, a
            // 10-pixel spacer, then the card filling the rest.
            mRaiz4X.Controls.Add(mCartao4X);
            mRaiz4X.Controls.Add(topo);
            mRaiz4X.Controls.Add(mAviso4X.Painel);
            mRaiz4X.Controls.Add(mCabecalho4X);
            Controls.Add(mRaiz4X);
            // Bringing the root to the front makes it cover the designer controls it replaces.
            mRaiz4X.BringToFront();
            // When the form already has a handle, the new panels get theirs now, so the controls
            // moved into them can be created under them.
            if (IsHandleCreated)
            {
                Estilo4X.ForcarHandle(mRaiz4X);
                Estilo4X.ForcarHandle(mCartao4X);
                Estilo4X.ForcarHandle(mHostAbas4X);
            }
        }

        /// <summary>Move o TabControl nativo para o painel novo e mede as orelhas dele para
        /// recorta-las; se falhar, desfaz a troca.</summary>
        private bool TrocarBlocos4X()
        {
            try
            {
                mCasca4X.AjustarJanela(V4X_LARGURA_JANELA, V4X_ALTURA_JANELA, V4X_LARGURA_MINIMA, V4X_ALTURA_MINIMA);
                // The toolbar stays on the form itself, docked at the bottom, outside the root
                // panel.
                mCasca4X.Mover(toolStrip1, this, DockStyle.Bottom);
                // The tab control is placed undocked, so the strip above can crop its native tab
                // headers out of view.
                mCasca4X.Mover(tabControl2, mHostAbas4X, DockStyle.None);
                // The tab headers are measured once, and the crop is redone whenever the host
                // resizes or the tab control gets a new handle.
                mAbas4X.MedirOrelhas();
                mAbas4X.Recortar(mHostAbas4X);
                mHostAbas4X.Resize += (s, e) => mAbas4X.Recortar(mHostAbas4X);
                tabControl2.HandleCreated += (s, e) => mAbas4X.Recortar(mHostAbas4X);
                // The root panel becomes visible only after the move has succeeded.
                mRaiz4X.Visible = true;
                mRaiz4X.BringToFront();
                return true;
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.TrocarBlocos4X");
                // The move is undone first, then the new panels are discarded, with the tab
                // control and toolbar returned to their original place.
                mCasca4X.Desfazer();
                mCasca4X.Descartar(mRaiz4X, tabControl2, toolStrip1);
                return false;
            }
        }

        private void CriarGrade4X()
        {
            // The parameters tab loses its padding and visual-style background, so the grid card
            // fills it with the theme colour.
            tabParametros.UseVisualStyleBackColor = false;
            tabParametros.BackColor = Tema4X.Fundo;
            tabParametros.Padding = Padding.Empty;
            // The four quick filters are all, changed, dangerous and saves-at-once. Only the
            // changed filter sets the flag, and the others filter by a parameter property.
            mGrade4X = new GradeParametros4X(new OpcoesGrade4X
            {
                Estilo = mEstilo4X,
                Grid = _gridParametros,
                Dgv = dgvParametros,
                Cartao = tabParametros,
                PainelBusca = panel1,
                Busca = txt_frmConfiguracaoGateway_buscar,
                Categoria = cboCategoria,
                Esconder = new Control[0],
                Filtros = new[]
                {
                    new FiltroGrade4X("todos", null, false),
                    new FiltroGrade4X("alterados", null, true),
                    new FiltroGrade4X("perigosos", p => p.Perigoso, false),
                    new FiltroGrade4X("gravamNaHora", p => p.Grava, false)
                },
                Filtrar = () => Filtro_Alterado(this, EventArgs.Empty),
                TelaAtiva = () => TelaAtiva,
                Dica = mDica4X
            });
            // Whenever the number of changed rows changes, the send tooltip and the tab strip are
            // updated.
            mGrade4X.AlteradosMudou += (s, e) => AoMudarAlterados4X();
            mAbas4X.Contagem(tabParametros, () => _gridParametros.Total);
            // The right-hand note appears only while the parameters tab is selected.
            mAbas4X.TextoDireita = () => tabControl2.SelectedTab == tabParametros
                ? GradeParametros4X.Texto("pedeConfirmacao")
                : null;
            mAbas4X.IconeDireita = mEstilo4X.Icone("alerta-triangulo", 16,
                Color.FromArgb(180, 83, 9), Tema4X.Fundo);
        }

        private void AoMudarAlterados4X()
        {
            int total = mGrade4X.TotalAlterados;
            // With no changes the standard tooltip is shown. With 3 changes, for example, the
            // plural text is formatted with 3.
            tsbSendUpload.ToolTipText = total == 0
                ? LanguageManager.T("frmConfiguracaoGateway_tsbSendUpload_ToolTipText")
                : string.Format(CultureInfo.CurrentCulture,
                    Texto4X(total == 1 ? "enviarUma" : "enviarVarias"), total);
            mAbas4X.Invalidate();
        }

        private void ReestilizarBarra4X()
        {
            // The existing toolbar is wrapped. Every button then gets its icon key, and
            // send-and-save gets a white icon.
            mBarra4X = new BarraComandos4X(toolStrip1, mEstilo4X, tsbSalvarEnviar);
            mBarra4X.Botao(tsbReiniciar, "reiniciar-dispositivo");
            mBarra4X.Botao(tsbImportarDeReader, "importar-reader");
            mBarra4X.Botao(tsbImportarDeGateway, "importar-gateway");
            mBarra4X.Botao(tsbExportarParametros, "exportar-parametros");
            mBarra4X.Botao(tsbExportarReaders, "exportar-recebendo");
            mBarra4X.Botao(tsbClear, "limpar");
            mBarra4X.Botao(tsbAtualizar, "atualizar");
            mBarra4X.Botao(tsbSendUpload, "enviar-upload");
            mBarra4X.Botao(tsbGuardar, "salvar");
            mBarra4X.Botao(tsbSalvarEnviar, "salvar-enviar", Color.White);
            mBarra4X.Botao(tsbSair, "sair");
            // The send button is moved to the left of the save button.
            mBarra4X.PorAEsquerdaDe(tsbSendUpload, tsbGuardar);
            mSeparadorSair4X = mBarra4X.SeparadorAEsquerdaDe(tsbSair);
            // The separator before Exit shows only with the Agregar permission. cargarBotao sets
            // that permission during Load, after this may already have run, so AjustarAposLoad4X
            // sets it again.
            mSeparadorSair4X.Visible = _permissaoAgregar;
            mBarra4X.SeparadorAEsquerdaDe(tsbSendUpload);
            ToolStripSeparator antesDoDesfazer = mBarra4X.SeparadorAEsquerdaDe(tsbClear);
            // The setup buttons go to the left of the separator placed before Undo.
            mCasca4X.Executar(() => AcrescentarBotoesSetup4X(antesDoDesfazer), "AcrescentarBotoesSetup4X");
            mBarra4X.SeparadorAEsquerdaDe(tsbImportarDeReader);
            mBarra4X.Carga(toolStripProgressBar, toolStripLabel, toolStripLabel);
            // The readers and queue count labels are chained after the total label, followed by
            // the connection indicator.
            mRotuloReaders4X = mBarra4X.TextoDepoisDe(tslTotalResultado, "tslReaders4X");
            mRotuloFila4X = mBarra4X.TextoDepoisDe(mRotuloReaders4X, "tslFila4X");
            mBarra4X.ConexaoDepoisDe(mRotuloFila4X);
            // When the bar reports that an operation finished, the warning strip records that the
            // device answered and the counts are refreshed.
            mBarra4X.Concluiu += (s, e) =>
            {
                mAviso4X.Avisos.AparelhoRespondeu();
                AtualizarContagens4X();
            };
            tslTotalResultado.TextChanged += AoMudarTotal4X;
            // This is a second handler on the same 5-second timer. It refreshes the connection
            // indicator on every tab.
            timerTela.Tick += (s, e) => mCasca4X.Executar(AtualizarConexao4X, "AtualizarConexao4X");
        }

        private void AoMudarTotal4X(object sender, EventArgs e)
        {
            // The guard stops the re-entry caused by setting the label's own text, and skips the
            // update before a grid and catalog exist.
            if (mAjustandoTotal4X || _gridParametros == null || _catalogo == null)
            {
                return;
            }
            // The text is forced to the 4X "total parameters" format, whatever the shared code
            // wrote.
            mAjustandoTotal4X = true;
            try
            {
                // O rotulo mostra sempre o total de parametros da grade.
                tslTotalResultado.Text = string.Format(CultureInfo.CurrentCulture,
                    GradeParametros4X.Texto("totalParametros"), _gridParametros.Total);
            }
            finally
            {
                mAjustandoTotal4X = false;
            }
        }

        private void AtualizarConexao4X()
        {
            if (!TelaAtiva)
            {
                return;
            }
            // There are three states: port closed shows "no connection"; port open with a measured
            // time shows it, for example 42 ms; port open with no measurement yet shows plain
            // "connected".
            bool portaAberta = _canal.PortaAberta;
            int? ultimaRespostaMs = null;
            if (mCanalMedido4X != null)
            {
                ultimaRespostaMs = mCanalMedido4X.UltimaRespostaMs;
            }
            mBarra4X.MostrarConexao(!portaAberta
                ? GradeParametros4X.Texto("semConexao")
                : ultimaRespostaMs.HasValue
                    ? string.Format(CultureInfo.CurrentCulture,
                        GradeParametros4X.Texto("conectadoMs"), ultimaRespostaMs.Value)
                    : GradeParametros4X.Texto("conectado"), portaAberta);
        }

        private void LigarEventos4X()
        {
            // The global language event is unsubscribed on both FormClosed and Disposed. Removing
            // a handler that is already gone does nothing.
            LanguageManager.IdiomaAlterado += AoTrocarIdioma4X;
            FormClosed += (s, e) => LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
            Disposed += (s, e) =>
            {
                LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
                // Disposing the style releases what was stored through mEstilo4X.Guardar, such as
                // the tooltip and menus.
                mEstilo4X.Dispose();
            };
        }

        private void AoTrocarIdioma4X(object sender, EventArgs e)
        {
            // A language change that arrives after disposal is ignored.
            if (!IsDisposed)
            {
                mCasca4X.Executar(AtualizarTextos4X, "AoTrocarIdioma4X");
            }
        }

        private void AtualizarTextos4X()
        {
            AtualizarTituloJanela4X();
            mBarra4X.TextoCarregado(GradeParametros4X.Texto("carregado"));
            // The total label is reformatted in the new language.
            AoMudarTotal4X(this, EventArgs.Empty);
            AtualizarConexao4X();
            AtualizarContagens4X();
            AoMudarAlterados4X();
            // The setup actions exist only if their creation step succeeded.
            if (mSetup4X != null)
            {
                mSetup4X.AtualizarTextos();
            }
            mGrade4X.AtualizarTextos();
            AtualizarTextosListas4X();
            mCabecalho4X.Invalidate();
            mAbas4X.Invalidate();
        }

        /// <summary>O titulo leva a porta em uso, quando ha uma</summary>
        private void AtualizarTituloJanela4X()
        {
            string titulo = LanguageManager.T("frmConfiguracaoGateway_Form_Text");
            // For example, port "COM3" gives "title · COM3". A blank port leaves just the title.
            Text = txtPorta.Text.Trim().Length > 0
                ? titulo + " · " + txtPorta.Text.Trim()
                : titulo;
        }

        // Cabeçalho: identificação do gateway à esquerda, medidas à direita e um menu para copiar os campos.

        private const int V4X_ALTURA_CABECALHO = 60;
        private PainelEstilo4X mCabecalho4X;
        private Image mIconeGateway4X;
        private ContextMenuStrip mMenuCopiar4X;

        private const int V4X_ALTURA_LINHA = 28;
        private const int V4X_ALTURA_TITULOS = 30;
        private const int V4X_ALTURA_RODAPE = 28;
        /// <summary>
        /// Packet loss above 2.0 % is shown in the error colour. Exactly 2.0 % is not.
        /// </summary>
        private const double V4X_PERDA_ALTA = 2d;
        private const int V4X_BARRAS = 4;
        /// <summary>
        /// The signal thresholds in dBm, shared by BarrasDe4X and CorDoSinal4X.
        /// </summary>
        private const double V4X_SINAL_OTIMO = -55d;
        private const double V4X_SINAL_BOM = -70d;
        private const double V4X_SINAL_FRACO = -90d;
        private PainelEstilo4X mRodapeReaders4X;
        private PainelEstilo4X mRodapeFila4X;

        /// <summary>
        /// Columns whose header text is drawn without the unit in parentheses.
        /// </summary>
        private static readonly string[] V4X_COLUNAS_COM_UNIDADE = { "perda_pct", "rssi_dbm", "snr_db", "visto_ha_s", "idade_s" };

        private void CriarCabecalho4X()
        {
            mIconeGateway4X = mEstilo4X.Icone("mqtt", 20, Tema4X.Acento, Estilo4X.AcentoClaro);
            mCabecalho4X = Estilo4X.NovoCartao("pnlCabecalhoGateway4X", DockStyle.Top);
            mCabecalho4X.Height = E4X(V4X_ALTURA_CABECALHO);
            // The header has no child controls. Everything in it is painted by
            // DesenharCabecalho4X.
            mCabecalho4X.Paint += DesenharCabecalho4X;
        }

        /// <summary>Repinta o cabecalho quando um campo muda e liga o menu de copiar</summary>
        private void LigarCabecalho4X()
        {
            // Any change in these text boxes repaints the header, because it draws their values.
            TextBox[] campos = { txtApelido, txtDeviceId, txtFirmware, txtPerfil, txtPorta, txtWifi, txtServidor };
            foreach (TextBox campo in campos)
            {
                campo.TextChanged += (s, e) => mCabecalho4X.Invalidate();
            }
            // A port change also updates the window title.
            txtPorta.TextChanged += (s, e) => mCasca4X.Executar(AtualizarTituloJanela4X, "AtualizarTituloJanela4X");
            mMenuCopiar4X = mEstilo4X.Guardar(new ContextMenuStrip());
            mMenuCopiar4X.Opening += AoAbrirMenuCopiar4X;
            mCabecalho4X.ContextMenuStrip = mMenuCopiar4X;
            // The menu style is stored in mEstilo4X, so it is disposed together with the form's
            // style.
            mEstilo4X.Guardar(new MenuLista4X(mMenuCopiar4X, mEstilo4X.Escala) { IconePadrao = "copiar" });
            mAviso4X.Ajustar();
        }

        private void AoAbrirMenuCopiar4X(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu is rebuilt every time it opens, so it offers the current values. An empty
            // field gets no entry.
            mMenuCopiar4X.Items.Clear();
            AcrescentarCopia4X(lblDeviceId, txtDeviceId);
            AcrescentarCopia4X(lblApelido, txtApelido);
            AcrescentarCopia4X(lblFirmware, txtFirmware);
            AcrescentarCopia4X(lblPerfil, txtPerfil);
            AcrescentarCopia4X(lblPorta, txtPorta);
            AcrescentarCopia4X(lblWifi, txtWifi);
            AcrescentarCopia4X(lblServidor, txtServidor);
            // With every field empty, the menu does not open.
            e.Cancel = mMenuCopiar4X.Items.Count == 0;
        }

        private void AcrescentarCopia4X(Label rotulo, TextBox campo)
        {
            // The trimmed value is captured at opening time, and it is what gets copied, even if
            // the field changes while the menu is open.
            string valor = campo.Text.Trim();
            if (valor.Length == 0)
            {
                return;
            }
            string texto = string.Format(CultureInfo.CurrentCulture,
                GradeParametros4X.Texto("copiar"), rotulo.Text, valor);
            mMenuCopiar4X.Items.Add(texto, null,
                (s, a) => mCasca4X.Executar(() => Clipboard.SetText(valor), "Copiar4X"));
        }

        private void AtualizarContagens4X()
        {
            // Nothing to update before the 4X bar and labels exist.
            if (!mVisual4XAplicado || mRotuloReaders4X == null)
            {
                return;
            }
            mRotuloReaders4X.Text = TextoContagem4X("readersUm", "readersVarios", dgvReaders.Rows.Count);
            mRotuloFila4X.Text = TextoContagem4X("filaUm", "filaVarios", dgvFila.Rows.Count);
            mAbas4X.Invalidate();
            mCabecalho4X.Invalidate();
            InvalidarRodapes4X();
        }

        /// <summary>
        /// Only n == 1 uses the singular key. Zero uses the plural key.
        /// </summary>
        private static string TextoContagem4X(string chaveUm, string chaveVarios, int n)
        {
            return string.Format(CultureInfo.CurrentCulture,
                Texto4X(n == 1 ? chaveUm : chaveVarios), n);
        }

        private void DesenharCabecalho4X(object sender, PaintEventArgs e)
        {
            try
            {
                // The measurements are drawn first, from the right edge leftwards. The
                // identification is then clipped 16 pixels (scaled) before where they end.
                int limite = DesenharMedidas4X(e.Graphics);
                DesenharIdentificacao4X(e.Graphics, limite - E4X(16));
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.DesenharCabecalho4X");
            }
        }

        /// <summary>Caixa de acento com o icone, o nome em cima e o resumo embaixo</summary>
        private void DesenharIdentificacao4X(Graphics g, int limite)
        {
            // The icon box is centred vertically. For example, a 60-pixel header and a 38-pixel
            // box give a top of 11, unscaled.
            int alturaCabecalho = mCabecalho4X.Height;
            int caixa = E4X(38);
            Rectangle area = new Rectangle(E4X(14), (alturaCabecalho - caixa) / 2, caixa, caixa);
            Estilo4X.Preencher(g, area, E4X(7), Estilo4X.AcentoClaro);
            g.DrawImage(mIconeGateway4X,
                area.Left + (caixa - mIconeGateway4X.Width) / 2,
                area.Top + (caixa - mIconeGateway4X.Height) / 2,
                mIconeGateway4X.Width, mIconeGateway4X.Height);

            int esquerda = area.Right + E4X(12);
            int meio = alturaCabecalho / 2;
            string nome = txtApelido.Text.Trim();
            // The nickname is used as the name, and the device id is the fallback when the
            // nickname is blank.
            int noNome = Estilo4X.Escrever(g, nome.Length > 0 ? nome : txtDeviceId.Text,
                mEstilo4X.FonteTitulo, Tema4X.Texto, esquerda, meio - E4X(21), limite - esquerda, E4X(20));
            // The "listening to N" badge appears only when at least one reader is in the grid.
            if (dgvReaders.Rows.Count > 0)
            {
                mEstilo4X.Selo(g, TextoContagem4X("ouvindoUm", "ouvindoVarios", dgvReaders.Rows.Count),
                    esquerda + noNome + E4X(V4X_ESPACO), meio - E4X(10), limite,
                    Estilo4X.FundoOk, Estilo4X.Ok);
            }
            Estilo4X.Escrever(g, Subtitulo4X(), mEstilo4X.FontePequena,
                Tema4X.Texto2, esquerda, meio + E4X(1), limite - esquerda, E4X(18));
        }

        private string Subtitulo4X()
        {
            // Empty parts are skipped, and the via-USB text is always last. For example, device id
            // 1234 and firmware "2.1" give "1234 · firmware 2.1 · via-USB text".
            List<string> partes = new List<string>();
            if (txtDeviceId.Text.Trim().Length > 0)
            {
                partes.Add(txtDeviceId.Text.Trim());
            }
            if (txtFirmware.Text.Trim().Length > 0)
            {
                partes.Add(lblFirmware.Text.ToLower(CultureInfo.CurrentUICulture) + " " + txtFirmware.Text.Trim());
            }
            if (txtPerfil.Text.Trim().Length > 0)
            {
                partes.Add(lblPerfil.Text.ToLower(CultureInfo.CurrentUICulture) + " " + txtPerfil.Text.Trim());
            }
            partes.Add(Texto4X("pelaUsb"));
            return string.Join(" · ", partes);
        }

        /// <summary>Medidas à direita, desenhadas da direita para a esquerda: devolve onde a última terminou</summary>
        private int DesenharMedidas4X(Graphics g)
        {
            int alturaCabecalho = mCabecalho4X.Height;
            int limite = mCabecalho4X.Width - E4X(16);
            // Each measurement returns its own left edge, which becomes the next one's right
            // limit. From right to left the order is readers, queue, server, Wi-Fi, port.
            limite = mEstilo4X.Medida(g, Texto4X(TipoArquivoReaders),
                dgvReaders.Rows.Count.ToString("N0", CultureInfo.CurrentCulture),
                limite, alturaCabecalho);
            limite = mEstilo4X.Medida(g, Texto4X("fila"),
                dgvFila.Rows.Count.ToString("N0", CultureInfo.CurrentCulture),
                limite, alturaCabecalho);
            limite = mEstilo4X.Medida(g, lblServidor.Text, txtServidor.Text.Trim(), limite, alturaCabecalho);
            limite = mEstilo4X.Medida(g, lblWifi.Text, txtWifi.Text.Trim(), limite, alturaCabecalho);
            return mEstilo4X.Medida(g, lblPorta.Text, txtPorta.Text.Trim(), limite, alturaCabecalho);
        }

        // Listas: Readers ouvidos e Fila de comandos.

        private void EstilizarListas4X()
        {
            EstilizarReaders4X();
            EstilizarFila4X();
            mAbas4X.Contagem(tabReaders, () => dgvReaders.Rows.Count);
            mAbas4X.Contagem(tabFila, () => dgvFila.Rows.Count);
            // Every row change only schedules a count update, so refilling a grid row by row leads
            // to one update.
            dgvReaders.RowsAdded += (s, e) => AgendarContagens4X();
            dgvReaders.RowsRemoved += (s, e) => AgendarContagens4X();
            dgvFila.RowsAdded += (s, e) => AgendarContagens4X();
            dgvFila.RowsRemoved += (s, e) => AgendarContagens4X();
        }

        private bool mContagemListasAgendada4X;

        /// <summary>Junta numa so atualizacao as contagens pedidas por varios RowsAdded/RowsRemoved seguidos</summary>
        private void AgendarContagens4X()
        {
            // While an update is already scheduled, further requests are dropped. BeginInvoke
            // needs a window handle, so no update is scheduled without one.
            if (mContagemListasAgendada4X || !TelaAtiva || !IsHandleCreated)
            {
                return;
            }
            mContagemListasAgendada4X = true;
            BeginInvoke((Action)(() =>
            {
                // The flag is cleared before the update runs, so row changes made by the update
                // can schedule a new one.
                mContagemListasAgendada4X = false;
                if (TelaAtiva)
                {
                    mCasca4X.Executar(AtualizarContagens4X, "AtualizarContagens4X");
                }
            }));
        }

        private void PrepararPagina4X(TabPage pagina)
        {
            pagina.UseVisualStyleBackColor = false;
            pagina.BackColor = Tema4X.Fundo;
            pagina.Padding = Padding.Empty;
        }

        private PainelEstilo4X NovoRodape4X(string nome, TabPage pagina, Func<string> texto)
        {
            // The footer is 28 pixels high, scaled, and docked to the bottom of the tab page. It
            // paints its text on each repaint.
            PainelEstilo4X rodape = Estilo4X.NovoPainel(nome, Estilo4X.FundoRodape, DockStyle.Bottom);
            rodape.Height = E4X(28);
            rodape.Paint += (s, e) =>
            {
                Estilo4X.DesenharLinhaDeCima(e.Graphics, rodape.Width);
                Estilo4X.Escrever(e.Graphics, texto(), mEstilo4X.FontePequena, Tema4X.Texto2,
                    E4X(14), 1, rodape.Width - E4X(28), rodape.Height - 1);
            };
            pagina.Controls.Add(rodape);
            return rodape;
        }

        private void InvalidarRodapes4X()
        {
            // Both footers are created together in EstilizarListas4X, so checking one of them is
            // enough.
            if (mRodapeReaders4X != null)
            {
                mRodapeReaders4X.Invalidate();
                mRodapeFila4X.Invalidate();
            }
        }

        private void EstilizarReaders4X()
        {
            PrepararPagina4X(tabReaders);
            mRodapeReaders4X = NovoRodape4X("pnlRodapeReaders4X", tabReaders,
                () => TextoContagem4X("readersUm", "readersVarios", dgvReaders.Rows.Count)
                    + " · " + Texto4X("atualizaReaders"));
            mEstilo4X.EstilizarGrade(dgvReaders, V4X_ALTURA_LINHA, V4X_ALTURA_TITULOS);
            dgvReaders.Dock = DockStyle.Fill;
            dgvReaders.BringToFront();
            // The nickname column absorbs the spare width but never shrinks below 140 pixels,
            // scaled.
            dgvReaders.Columns["apelido"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvReaders.Columns["apelido"].MinimumWidth = E4X(140);
            dgvReaders.Columns["device_id"].DefaultCellStyle.Font = mEstilo4X.FonteCodigo;
            // The seven numeric columns get a fixed width of 116 pixels, scaled, and right
            // alignment.
            string[] numericas = { "recebidos", "perdidos", "perda_pct", "duplicados", "rssi_dbm", "snr_db", "visto_ha_s" };
            foreach (string nome in numericas)
            {
                AlinharADireita4X(dgvReaders.Columns[nome], E4X(116));
            }
            dgvReaders.CellFormatting += AoFormatarReader4X;
            dgvReaders.Columns["apelido"].DefaultCellStyle.Font = mEstilo4X.FonteNegrito;
            dgvReaders.Columns["perda_pct"].DefaultCellStyle.Font = mEstilo4X.FonteCodigoNegrito;
            // Two paint handlers share the event: the first paints only header cells, the second
            // only RSSI data cells.
            dgvReaders.CellPainting += AoPintarTitulo4X;
            dgvReaders.CellPainting += AoPintarSinal4X;
        }

        /// <summary>Coluna numerica: largura fixa, valor e titulo alinhados a direita</summary>
        private void AlinharADireita4X(DataGridViewColumn coluna, int largura)
        {
            coluna.Width = largura;
            coluna.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            coluna.DefaultCellStyle.Font = mEstilo4X.FonteCodigo;
            coluna.DefaultCellStyle.Padding = new Padding(0, 0, E4X(V4X_ESPACO), 0);
            coluna.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            coluna.HeaderCell.Style.Padding = new Padding(0, 0, E4X(V4X_ESPACO), 0);
        }

        /// <summary>Titulo numa linha só, sem a unidade entre parenteses</summary>
        private static void AoPintarTitulo4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Only column headers are handled, not data rows and not the row-header corner.
            if (e.RowIndex >= 0 || e.ColumnIndex < 0)
            {
                return;
            }
            DataGridViewColumn coluna = ((DataGridView)sender).Columns[e.ColumnIndex];
            // Headers without a unit are drawn by the shared header painter.
            if (Array.IndexOf(V4X_COLUNAS_COM_UNIDADE, coluna.Name) < 0)
            {
                Estilo4X.PintarTituloDeColuna(e);
                return;
            }
            e.PaintBackground(e.CellBounds, false);
            // The text box stops at the right padding plus 4 pixels, so the header lines up with
            // the right-aligned values.
            Rectangle caixa = new Rectangle(e.CellBounds.Left, e.CellBounds.Top,
                e.CellBounds.Width - e.CellStyle.Padding.Right - 4, e.CellBounds.Height);
            TextRenderer.DrawText(e.Graphics, SemUnidade4X(coluna.HeaderText), e.CellStyle.Font, caixa,
                e.CellStyle.ForeColor,
                TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.Right
                    | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            Estilo4X.DesenharLinhaDoTitulo(e);
            e.Handled = true;
        }

        /// <summary>Recorta no parêntese, aceitando também o de largura total</summary>
        private static string SemUnidade4X(string titulo)
        {
            // For example, "RSSI (dBm)" becomes "RSSI". A title that starts with a parenthesis is
            // kept whole.
            int abre = titulo.IndexOfAny(new char[] { '(', '（' });
            return abre > 0 ? titulo.Substring(0, abre).TrimEnd() : titulo;
        }

        /// <summary>RSSI mostra as barras de sinal antes do número</summary>
        private void AoPintarSinal4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            double dbm;
            if (e.RowIndex < 0 || e.ColumnIndex < 0
                || dgvReaders.Columns[e.ColumnIndex].Name != "rssi_dbm"
                || !LerNumero4X(e.Value ?? string.Empty, out dbm))
            {
                return;
            }
            // The cell is painted normally first, with its formatted value. The bars are then
            // drawn 8 pixels, scaled, to the left of that text.
            e.Paint(e.CellBounds, DataGridViewPaintParts.All);
            int largura = Estilo4X.Medir(e.Graphics,
                Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture), e.CellStyle.Font).Width;
            int esquerda = e.CellBounds.Right - e.CellStyle.Padding.Right - largura - E4X(8);
            mEstilo4X.BarrasDeSinal(e.Graphics, esquerda, e.CellBounds.Top + e.CellBounds.Height / 2,
                BarrasDe4X(dbm), V4X_BARRAS, CorDoSinal4X(dbm));
            e.Handled = true;
        }

        private static int BarrasDe4X(double dbm)
        {
            // The bounds are inclusive: -50 or -55 gives 4 bars, -60 gives 3, -80 gives 2, and -95
            // gives 1.
            if (dbm >= V4X_SINAL_OTIMO) return 4;
            if (dbm >= V4X_SINAL_BOM) return 3;
            if (dbm >= V4X_SINAL_FRACO) return 2;
            return 1;
        }

        private static Color CorDoSinal4X(double dbm)
        {
            // At -70 dBm or above the colour is OK, down to -90 it is amber, and below that it is
            // the error colour. So -80 gives 2 amber bars.
            if (dbm >= V4X_SINAL_BOM) return Estilo4X.Ok;
            if (dbm >= V4X_SINAL_FRACO) return Color.FromArgb(217, 152, 18);
            return Estilo4X.Erro;
        }

        /// <summary>O valor cru vira texto com a unidade só na exibição</summary>
        private void AoFormatarReader4X(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.Value == null)
            {
                return;
            }
            double numero;
            string coluna = dgvReaders.Columns[e.ColumnIndex].Name;
            // Id and nickname stay as text even when they look numeric, and a value that does not
            // parse as a number is left unformatted.
            if (coluna == "device_id" || coluna == "apelido" || !LerNumero4X(e.Value, out numero))
            {
                return;
            }
            switch (coluna)
            {
                case "perda_pct":
                    // For example, 2.34 becomes "2.3 %" in the current culture. It turns red only
                    // above 2.
                    e.Value = numero.ToString("N1", CultureInfo.CurrentCulture) + " %";
                    if (numero > V4X_PERDA_ALTA)
                    {
                        e.CellStyle.ForeColor = Estilo4X.Erro;
                    }
                    break;
                case "rssi_dbm":
                    e.Value = numero.ToString("N0", CultureInfo.CurrentCulture) + " dBm";
                    break;
                case "snr_db":
                    e.Value = numero.ToString("N1", CultureInfo.CurrentCulture) + " dB";
                    break;
                case "visto_ha_s":
                    e.Value = Duracao4X(numero);
                    break;
                default:
                    // Received, lost and duplicate counts are shown as whole numbers with the
                    // culture's group separator.
                    e.Value = numero.ToString("N0", CultureInfo.CurrentCulture);
                    break;
            }
            e.FormattingApplied = true;
        }

        /// <summary>Lê primeiro na cultura invariante (ponto decimal, como o JSON escreve) e depois
        /// na cultura atual, para não engasgar num valor formatado pela máquina.</summary>
        private static bool LerNumero4X(object valor, out double numero)
        {
            // The invariant culture comes first, so "12.5" reads as 12.5. A value like "12,5"
            // fails that parse and is then read with a comma-decimal current culture.
            string texto = Convert.ToString(valor, CultureInfo.InvariantCulture).Trim();
            return double.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out numero)
                || double.TryParse(texto, NumberStyles.Float, CultureInfo.CurrentCulture, out numero);
        }

        private static string Duracao4X(double segundos)
        {
            // For example, 45 gives "45 s", 125 gives "2 min" and 7300 gives "2 h". Values of 59.5
            // or more but below 60 still read as "60 s", because N0 rounds.
            if (segundos < 60)
            {
                return segundos.ToString("N0", CultureInfo.CurrentCulture) + " s";
            }
            if (segundos < 3600)
            {
                return Math.Floor(segundos / 60).ToString("N0", CultureInfo.CurrentCulture) + " min";
            }
            return Math.Floor(segundos / 3600).ToString("N0", CultureInfo.CurrentCulture) + " h";
        }

        private void EstilizarFila4X()
        {
            PrepararPagina4X(tabFila);
            mRodapeFila4X = NovoRodape4X("pnlRodapeFila4X", tabFila,
                () => TextoContagem4X("filaUm", "filaVarios", dgvFila.Rows.Count));
            mEstilo4X.EstilizarGrade(dgvFila, V4X_ALTURA_LINHA, V4X_ALTURA_TITULOS);
            dgvFila.Dock = DockStyle.Fill;
            dgvFila.BringToFront();
            dgvFila.Columns["dst"].DefaultCellStyle.Font = mEstilo4X.FonteCodigo;
            // The command column fills the remaining width, with a minimum of 200 pixels, scaled.
            dgvFila.Columns["comando"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvFila.Columns["comando"].MinimumWidth = E4X(200);
            AlinharADireita4X(dgvFila.Columns["tentativas"], E4X(120));
            AlinharADireita4X(dgvFila.Columns["idade_s"], E4X(120));
            dgvFila.CellFormatting += AoFormatarFila4X;
            dgvFila.CellPainting += AoPintarTitulo4X;
            // The strip above the queue grid is restyled, double-buffered and painted by hand,
            // with the button kept at its right edge.
            pnlFila.BackColor = Tema4X.Fundo;
            pnlFila.Height = E4X(42);
            Estilo4X.AtivarBufferDuplo(pnlFila);
            pnlFila.Paint += DesenharFaixaDaFila4X;
            btnLimparFila.FlatStyle = FlatStyle.Flat;
            btnLimparFila.FlatAppearance.BorderColor = Tema4X.BordaCampo;
            btnLimparFila.FlatAppearance.MouseOverBackColor = Estilo4X.AcentoClaro;
            btnLimparFila.BackColor = Tema4X.Fundo;
            btnLimparFila.ForeColor = Tema4X.Texto;
            btnLimparFila.Image = mEstilo4X.Icone("limpar", 16, null, Tema4X.Fundo);
            btnLimparFila.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnLimparFila.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            pnlFila.Resize += (s, e) => DisporFaixaDaFila4X();
            DisporFaixaDaFila4X();
        }

        /// <summary>No canto direito, grande o bastante para o texto sem cortar no padding</summary>
        private void DisporFaixaDaFila4X()
        {
            // The width is whichever is larger: 120 pixels or the text width plus 48, both scaled.
            int largura = Math.Max(E4X(120),
                TextRenderer.MeasureText(btnLimparFila.Text, btnLimparFila.Font).Width + E4X(48));
            int altura = E4X(27);
            // The button is right-aligned with an 11-pixel margin, never placed left of 0, and
            // centred vertically above the 1-pixel bottom line.
            btnLimparFila.Bounds = new Rectangle(
                Math.Max(0, pnlFila.ClientSize.Width - largura - E4X(11)),
                (pnlFila.ClientSize.Height - 1 - altura) / 2, largura, altura);
            pnlFila.Invalidate();
        }

        private void DesenharFaixaDaFila4X(object sender, PaintEventArgs e)
        {
            Estilo4X.DesenharLinhaDeBaixo(sender, e);
            // The caption ends 28 pixels, scaled, before the button, so the two never overlap.
            Estilo4X.Escrever(e.Graphics, Texto4X("comandosEsperam"), mEstilo4X.FonteTexto, Tema4X.Texto2,
                E4X(14), 0, btnLimparFila.Left - E4X(28), pnlFila.Height - 1);
        }

        /// <summary>O número cru de segundos vira uma duração legível</summary>
        private void AoFormatarFila4X(object sender, DataGridViewCellFormattingEventArgs e)
        {
            double segundos;
            // Only the age column is turned into a readable duration.
            if (e.RowIndex >= 0 && e.Value != null && dgvFila.Columns[e.ColumnIndex].Name == "idade_s"
                && LerNumero4X(e.Value, out segundos))
            {
                e.Value = Duracao4X(segundos);
                e.FormattingApplied = true;
            }
        }

        private void AtualizarTextosListas4X()
        {
            mDica4X.SetToolTip(mCabecalho4X, Texto4X("dicaConfiguracao"));
            DisporFaixaDaFila4X();
            InvalidarRodapes4X();
        }

        // Saída: pergunta antes de perder alterações, exceto ao desligar o Windows,
        // pelo Gerenciador de Tarefas ou por Application.Exit.

        /// <summary>Só se perde o que foi editado: sem alteração, fechar é só fechar</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The prompt appears only in the 4X layout, when the close was not already cancelled
            // and its reason calls for one. Cancelling returns without calling base, so the
            // FormClosing handlers that close the session do not run.
            if (mVisual4XAplicado && !e.Cancel && PerguntaAoSair4X(e.CloseReason) && !ConfirmarSaida4X())
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        private static bool PerguntaAoSair4X(CloseReason motivo)
        {
            // Windows shutdown, Task Manager and Application.Exit close without asking. Every
            // other reason asks.
            switch (motivo)
            {
                case CloseReason.WindowsShutDown:
                case CloseReason.TaskManagerClosing:
                    return false;
                default:
                    return motivo != CloseReason.ApplicationExitCall;
            }
        }

        /// <summary>
        /// The cache key ignores case, so reader ids that differ only in case share one entry.
        /// </summary>
        private readonly Dictionary<string, Tuple<DateTime, string>> mEntradasDosReaders4X
            = new Dictionary<string, Tuple<DateTime, string>>(StringComparer.OrdinalIgnoreCase);

        private bool ConfirmarSaida4X()
        {
            try
            {
                // Without a catalog or grid there is nothing to lose, so the form closes.
                if (_gridParametros == null || _catalogo == null)
                {
                    return true;
                }
                // A cell still in edit mode is committed first, so a value typed but not yet
                // confirmed counts as a change.
                if (dgvParametros.IsCurrentCellInEditMode)
                {
                    dgvParametros.EndEdit();
                }
                int alterados = _gridParametros.ObterAlteracoes().Count;
                bool gravarIncerto = TemEnviadoSemGravar4X();
                if (alterados == 0 && !gravarIncerto)
                {
                    return true;
                }
                // The message combines up to two paragraphs, unsent edits and sent-but-unsaved
                // values, followed by the question.
                string pergunta = string.Empty;
                if (alterados > 0)
                {
                    pergunta += GradeParametros4X.TextoPlural("sairNaoEnviadaUma",
                        "sairNaoEnviadas", alterados) + Environment.NewLine + Environment.NewLine;
                }
                if (gravarIncerto)
                {
                    // Enviado sem gravar se perde na queda de energia.
                    pergunta += Texto4X("sairNaoGravados") + Environment.NewLine + Environment.NewLine;
                }
                pergunta += GradeParametros4X.Texto("sairPergunta");
                // The default answer is No, so pressing Enter keeps the form open.
                return MessageBox.Show(this, pergunta,
                    LanguageManager.T("ConfigDispositivo_Confirmar_Titulo"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes;
            }
            catch (Exception erro)
            {
                // If building the question fails, the error is logged and the form is allowed to
                // close.
                ErroHelper.Registrar(erro, "frmConfiguracaoGateway.ConfirmarSaida4X");
                return true;
            }
        }

        private bool TemEnviadoSemGravar4X()
        {
            // The row's Tag holds its parameter. A row counts when its parameter does not save at
            // once and its state is still Confirmado, meaning the device accepted the value but it
            // was not saved.
            foreach (DataGridViewRow linha in _gridParametros.Linhas)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                if (!p.Grava && _gridParametros.Estado(p.Chave) == EstadoParametro.Confirmado)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
