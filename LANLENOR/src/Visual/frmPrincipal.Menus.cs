/*
 * Main window form (partial): it decides which menu entries each user sees, keeps the
 * pending-items panel and its button in step with loading state, shows network and MQTT status
 * icons, opens child forms from menu clicks, and runs shutdown tasks when the form closes. The
 * constructor sets menu visibility from the role matrix before applying language and the new
 * visual, and registers Load handlers that start the MQTT connection and a five-second network
 * poll. On Load, AplicarRestricaoMenuAtivacao can override that visibility for software that is
 * not activated. The isClosing flag ends both polling loops, and FormClosing waits for the stored
 * monitor task before deleting this login's license row.
 */
using Newtonsoft.Json;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime;
using System.Security.Policy;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Properties;
using LANLENOR.Visual.comunidade;
using LANLENOR.Visual.help;
using LANLENOR.Visual.videoAtualizacao;
using _4XCAD;

namespace LANLENOR.Visual
{
    public partial class frmPrincipal : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Copies the pending-items state into the panel and its button. There are three mutually
        /// exclusive states: still loading (only the subtitle changes), a known no-access reason
        /// (message only, button hidden), and the normal view with badge, subtitle, footer and
        /// rows.
        /// </summary>
        private void PreencherPainelPendencias4X()
        {
            // The panel may not be built yet, so calls made before it exists change nothing.
            if (mPainelPendencias4X == null)
            {
                return;
            }

            // Rows are retranslated before any early return, so they follow the current language
            // even while loading or when access is missing.
            RetraduzirLinhasPendencias4X();

            // While loading, the badge, rows and button keep whatever the previous fill left on
            // them; only the subtitle says it is loading.
            if (mCarregandoPendencias4X)
            {
                mPainelPendencias4X.Subtitulo = TextoPrincipal4X("carregando");
                return;
            }

            // Sem acesso (ou motivo conhecido): painel só com a mensagem, sem botão.
            if (mChaveMotivoSemPendencias4X != null)
            {
                // Every other field is cleared so no count, footer or subtitle from an earlier
                // successful load stays visible next to the reason message.
                mPainelPendencias4X.Selo = null;
                mPainelPendencias4X.Subtitulo = null;
                mPainelPendencias4X.TextoLinkCabecalho = null;
                mPainelPendencias4X.Rodape = null;
                mPainelPendencias4X.MensagemVazia = TextoPrincipal4X(mChaveMotivoSemPendencias4X);
                // MostrarPendenciasSemAcesso4X has already replaced the rows with an empty list,
                // so this shows only the message.
                mPainelPendencias4X.DefinirLinhas(mLinhasPendencias4X);
                mBtnPendencias4X.Visible = false;
                return;
            }

            // mTotalPendencias4X is -1 for no access or not loaded, 0 for nothing pending, or the
            // server total. Only a positive total gives the badge, the subtitle and the "x of
            // total" prefix in the footer.
            bool temPendencias = mTotalPendencias4X > 0;

            mPainelPendencias4X.Selo = temPendencias ? mTotalPendencias4X.ToString() : null;
            mPainelPendencias4X.Subtitulo = temPendencias ? TextoPrincipal4X("aguardando") : null;
            // The failure flag picks which translated text the panel uses as its empty message.
            mPainelPendencias4X.MensagemVazia = mPendenciasFalharam4X
                ? TextoPrincipal4X("falhaCarregar")
                : TextoPrincipal4X("semPendencias");

            string rodape = null;
            // The footer needs at least one recorded update time. For example, 5 loaded rows out
            // of a total of 12, updated at 14:07, give the translated "deTotal" pattern filled
            // with 5 and 12, then " · ", then "atualizadoAs" filled with "14:07". With no pending
            // items, only the time part remains.
            if (mPendenciasAtualizadasEm4X.HasValue)
            {
                string contagem = temPendencias
                    ? string.Format(TextoPrincipal4X("deTotal"), mLinhasPendencias4X.Count, mTotalPendencias4X) + " · "
                    : string.Empty;
                rodape = contagem + string.Format(TextoPrincipal4X("atualizadoAs"), mPendenciasAtualizadasEm4X.Value.ToString("HH:mm"));
            }
            mPainelPendencias4X.Rodape = rodape;

            mPainelPendencias4X.DefinirLinhas(mLinhasPendencias4X);
            mBtnPendencias4X.Text = temPendencias ? mTotalPendencias4X.ToString() : string.Empty;
            // At total 0 the button is visible with empty text. At -1 it is hidden, which is how a
            // no-access or not-loaded state removes it.
            mBtnPendencias4X.Visible = mTotalPendencias4X >= 0;
        }

        /// <summary>
        /// Switches the panel to the message-only state. It stores the translation key of the
        /// reason, sets the total to -1 and replaces the rows with a new empty list, then refills.
        /// Because the key is now non-null, PreencherPainelPendencias4X takes its no-access branch.
        /// </summary>
        private void MostrarPendenciasSemAcesso4X(string chaveMotivo)
        {
            mChaveMotivoSemPendencias4X = chaveMotivo;
            mTotalPendencias4X = -1;
            mLinhasPendencias4X = new System.Collections.Generic.List<LinhaPainel4X>();
            PreencherPainelPendencias4X();
        }

        /// <summary>
        /// A row whose payload is a menu item selects that item's group in the tree; rows carrying
        /// any other payload are ignored.
        /// </summary>
        private void AoAtivarModulo4X(object sender, LinhaPainel4XEventArgs e)
        {
            if (e.Linha.Dados is ToolStripMenuItem itemMenu)
            {
                SelecionarGrupoNaArvore4X(itemMenu);
            }
        }

        /// <summary>
        /// The payload is cast with "as", so a row whose payload is not a menu item passes null to
        /// AbrirItem4X.
        /// </summary>
        private void AoAtivarItemLocal4X(object sender, LinhaPainel4XEventArgs e)
        {
            AbrirItem4X(e.Linha.Dados as ToolStripMenuItem);
        }

        /// <summary>
        /// Notice rows carry an action string as their payload. Only "reiniciar" and "aprovacao" do
        /// anything, and any other value, including null, is ignored.
        /// </summary>
        private void AoClicarAviso4X(object sender, LinhaPainel4XEventArgs e)
        {
            string acao = e.Linha.Dados as string;
            if (acao == "reiniciar")
            {
                ReiniciarParaAtualizar4X();
                return;
            }
            if (acao == "aprovacao")
            {
                AbrirAprovacao4X();
            }
        }

        #region ── Visual 4X ────────────────────────────────────────────────

        // Índice de busca só é reconstruído quando os menus se renovam.
        private System.Collections.Generic.List<ItemBuscaSistema> mIndice4X
            = new System.Collections.Generic.List<ItemBuscaSistema>();
        private string mAssinaturaIndice4X = string.Empty;

        // Contagem de grupos (para o balão numérico), memorizada por nó:
        // a expansão por sistema pode ser cara e o MDI não pode travar.
        private readonly System.Collections.Generic.Dictionary<TreeNode, int>
            mContagemGrupos4X = new System.Collections.Generic.Dictionary<TreeNode, int>();

        // Nós-raiz de grupo (semáforo do índice é aplicado por grupo).
        private readonly System.Collections.Generic.List<TreeNode> mGruposRaiz4X =
            new System.Collections.Generic.List<TreeNode>();

        // Pendências (assinaturas de orçamento) — itens de 52 p.x no painel.
        private int mTotalPendencias4X = -1;      // -1 = sem acesso / não carregou
        /// <summary>
        /// Rows currently handed to the panel; their Count is the "x" in the footer's "x of total".
        /// </summary>
        private System.Collections.Generic.List<LinhaPainel4X> mLinhasPendencias4X
            = new System.Collections.Generic.List<LinhaPainel4X>();

        #endregion

        /// <summary>
        /// InitializeComponent must run first so the status-bar controls and menus exist. The MQTT
        /// client id is the login id as text, and the broker address comes from the MqttBrokerIp
        /// app setting; a missing key yields null, which is passed on as is. The two async Load
        /// handlers return at their first await, so loading goes on while they run.
        /// </summary>
        public frmPrincipal()
        {
            {
                InitializeComponent();
                tspbProgressBarPrincipal.Visible = false;
                tslbPercetPrincipal.Visible = false;
                this.mConexionSIAControle = new ConexionNpgsqlPostgreControle();
                string brokerIpServerMQTT = System.Configuration.ConfigurationManager.AppSettings["MqttBrokerIp"];
                string idClienteMQTT = string.Format("{0}", gv.GlobalVariables.g_IdLoginPassword);
                this.mqttService = new complexClass.MqttService();
                // The status callback can be raised off the UI thread; UpdateStatusImage marshals
                // it back before touching the icon.
                this.Load += async (sender, e) => await this.mqttService.Start(brokerIpServerMQTT, idClienteMQTT, status => this.UpdateStatusImage(status));
                // Started from Load on the UI thread, this loop resumes there after each delay, so
                // the interface check and the icon update run on the UI thread every 5 seconds
                // until isClosing is set.
                this.Load += async (sender, e) => await this.VerificarConexaoInternetPeriodicamente();
            }

            // Sets per-item visibility from the role matrix. AplicarRestricaoMenuAtivacao, run
            // later on Load, can still hide top-level menus for software that is not activated.
            f_AplicarPermissoesMenu();
            this.AplicarIdioma();

            // Refresca o ícone da barra de tarefas depois que tudo terminou de carregar: no modo
            // MDI o Windows escolhe o pequeno do Icon pelo tamanho físico da janela MDI, e o .ico
            // pode trazer formas erradas nesse tamanho. O handler se remove do Application.Idle
            // na primeira execução, então roda uma única vez.
            System.Windows.Forms.Application.Idle += this.ReafirmarIconeTaskbarAposCarga;

            // Troca o antigo MenuStrip azul pelo Fluent escuro do 4XCAD (visual 4X).
            PrepararVisual4X();
        }

        // Reaplica o Icon da janela (e, com isso, o ícone da barra) no primeiro ocioso após
        // a carga, quando a seleção do .ico já reflete o tamanho final da janela MDI.
        private void ReafirmarIconeTaskbarAposCarga(object sender, EventArgs e)
        {
            // The handler is removed before anything else, so it runs only once even if the code
            // below throws. Application.Idle is a static event, so leaving the handler attached
            // would also keep this form referenced.
            System.Windows.Forms.Application.Idle -= this.ReafirmarIconeTaskbarAposCarga;
            try
            {
                // The form may already be closed, or its window not yet created, by the first
                // idle; in those cases nothing is reassigned.
                if (this.IsDisposed || !this.IsHandleCreated || this.Icon == null)
                {
                    return;
                }

                // Clone + atribuição: nova referência sem mudar pixel algum,
                // o que promove a re-leitura do recurso e refresca o ícone.
                this.Icon = (Icon)this.Icon.Clone();
            }
            catch (System.Exception ex)
            {
                // Failures are only logged; the form keeps working with the icon it already has.
                ErroHelper.Registrar(ex, "frmPrincipal.ReafirmarIconeTaskbarAposCarga");
            }
        }

        /// <summary>
        /// Can be run more than once. It first re-enables the items a previous run hid by cascade,
        /// sets each item's visibility from its row in the role matrix, applies the update flags,
        /// and finally hides parent menus left with no available child.
        /// </summary>
        private void f_AplicarPermissoesMenu()
        {
            // Only cascade-hidden items are restored here; items hidden by permission get their
            // state again from the assignments below.
            foreach (ToolStripMenuItem item in _menusOcultosPorCascata)
            {
                item.Available = true;
            }
            _menusOcultosPorCascata.Clear();

            // Each number is a row index into g_MatrizRole. The indices are not in ascending
            // order, and 43, 45, 46 and 47 appear among the lower ones.
            tsmiCadastroBase.Visible = f_MenuAcessivel(0); // GESTAO_PRODUTOS_CADASTRO_DADOS_BASE
            tecnicoToolStripMenuItem.Visible = f_MenuAcessivel(1); // GESTAO_PRODUTOS_CADASTRO_TECNICOS
            clienteToolStripMenuItem2.Visible = f_MenuAcessivel(2); // GESTAO_PRODUTOS_CADASTRO_CLIENTES
            tsmiFamiliaMaquina.Visible = f_MenuAcessivel(3); // GESTAO_PRODUTOS_CADASTRO_FAMILIA_MAQUINAS
            familiaProductoToolStripMenuItem.Visible = f_MenuAcessivel(4); // GESTAO_PRODUTOS_CADASTRO_FAMILIA_PRODUCTO
            materialInternoToolStripMenuItem1.Visible = f_MenuAcessivel(5); // GESTAO_PRODUTOS_CADASTRO_MATERIAL_INTERNO_VIDROS
            tipoDeMaquinaToolStripMenuItem.Visible = f_MenuAcessivel(6); // GESTAO_PRODUTOS_CADASTRO_TIPO_MAQUINA
            tipoDePlanoToolStripMenuItem.Visible = f_MenuAcessivel(7); // GESTAO_PRODUTOS_CADASTRO_PROJETO_TIPO
            tsmiListaArquivos.Visible = f_MenuAcessivel(43); // GESTAO_PRODUTOS_ENTERPRISE_ARQUIVOS_QUANTIDADE
            tsmiCodigoProducto2.Visible = f_MenuAcessivel(8); // GESTAO_PRODUTOS_CADASTRO_PROJETO_CODIGO_PRODUTO
            planoIndividualToolStripMenuItem.Visible = f_MenuAcessivel(9); // GESTAO_PRODUTOS_ENTERPRISE
            calculosDeCanaisToolStripMenuItem.Visible = f_MenuAcessivel(25); // GESTAO_PRODUTOS_CALCULO_FLUXO_CALCULO_CANAL
            tsmiDispositivo.Visible = f_MenuAcessivel(26); // GESTAO_PRODUTOS_CALCULO_DESENHO_DISPOSITIVO_REAL
            tsmi8SIM.Visible = false; // GESTAO_PRODUTOS_CALCULO_8SIM [DESATIVADO PERMANENTEMENTE: 8SIM é bases de perfis (extrusão de alumínio), N/A neste SIA — o acesso é interruptor local, nunca pelo banco]
            tsmi4XCAD.Visible = f_MenuAcessivel(45); // GESTAO_PRODUTOS_CALCULO_DESENHO_CAD_2D
            tsmiSetupDispositivo.Visible = f_MenuAcessivel(46); // GESTAO_PRODUTOS_ENTERPRISE_ALERTA_AUTOM_SETUP_DISPOSITIVO
            tsmiPerfilAlerta.Visible = f_MenuAcessivel(47); // GESTAO_PRODUTOS_ENTERPRISE_ALERTA_AUTOM_PERFIL_ALERTA

            tsmiComercial.Visible = f_MenuAcessivel(22); // GESTAO_PRODUTOS_MANDADO_PRODUCAO
            tsmiOrdemDeCompra.Visible = f_MenuAcessivel(23); // GESTAO_PRODUTOS_ORDEM_COMPRA_ORDEM_COMPRA
            tsmiProdutosPorOrdemDeCompra.Visible = f_MenuAcessivel(24); // GESTAO_PRODUTOS_ORDEM_COMPRA_RESUMO_PRODUTO_ORDEM_COMPRA
            tsmiOrcamento.Visible = f_MenuAcessivel(32); // GESTAO_PRODUTOS_ORDEM_COMPRA_ORCAMENTO

            sistemaToolStripMenuItem.Visible = f_MenuAcessivel(10); // GESTAO_PRODUTOS_SEGURANCA
            tsmiAreaAcesso.Visible = f_MenuAcessivel(11); // GESTAO_PRODUTOS_SEGURANCA_AREA_ACESSO
            tsmiGrupoAcesso.Visible = f_MenuAcessivel(12); // GESTAO_PRODUTOS_SEGURANCA_GRUPO_ACESSO
            tsmiPostoDeAcesso.Visible = f_MenuAcessivel(13); // GESTAO_PRODUTOS_SEGURANCA_POSTO_ACESSO
            tsmiGrupoFuncional.Visible = f_MenuAcessivel(29); // GESTAO_PRODUTOS_SEGURANCA_GRUPO_DE_FUNCAO
            tsmiRevisaoAprovacao.Visible = f_MenuAcessivel(31); // GESTAO_PRODUTOS_SEGURANCA_REVISAO_APROVACAO
            tsmiAdmistracaoRole.Visible = f_MenuAcessivel(14); // GESTAO_PRODUTOS_SEGURANCA_ADMINISTRACAO_ROLE
            tsmiPermissaoPorFuncao.Visible = f_MenuAcessivel(15); // GESTAO_PRODUTOS_SEGURANCA_PERMISSAO_POR_FUNCAO
            tsmiPermDoSistema.Visible = f_MenuAcessivel(16); // GESTAO_PRODUTOS_SEGURANCA_PERMISSAO_POR_USUARIO
            tsmiUsuario.Visible = f_MenuAcessivel(17); // GESTAO_PRODUTOS_SEGURANCA_USUARIO
            planeamientoToolStripMenuItem.Visible = f_MenuAcessivel(30); // GESTAO_PRODUTOS_PLANEJAMENTO
            tsmiTarefaCronograma.Visible = f_MenuAcessivel(36); // GESTAO_PRODUTOS_PLANEJAMENTO_TAREFA
            tsmiGanttChart.Visible = f_MenuAcessivel(37); // GESTAO_PRODUTOS_PLANEJAMENTO_TAREFA_CRONOGRAMA
            tsmiPais.Visible = f_MenuAcessivel(38); // GESTAO_PRODUTOS_PLANEJAMENTO_PAIS
            tsmiMoeda.Visible = f_MenuAcessivel(33); // GESTAO_PRODUTOS_PLANEJAMENTO_MOEDA
            tsmiIncoterm.Visible = f_MenuAcessivel(34); // GESTAO_PRODUTOS_PLANEJAMENTO_INCOTERM
            tsmiUnidade.Visible = f_MenuAcessivel(35); // GESTAO_PRODUTOS_PLANEJAMENTO_UNIDADE
            tsmiLogistica.Visible = f_MenuAcessivel(42); // GESTAO_PRODUTOS_FERRAMENTAS_LOGISTICA
            tsmiFornecedores.Visible = f_MenuAcessivel(39); // GESTAO_PRODUTOS_PLANEJAMENTO_FORNECEDORES

            tsmiConfiguracao.Visible = f_MenuAcessivel(18); // GESTAO_PRODUTOS_CONFIGURACOES
            tsmiConexion.Visible = f_MenuAcessivel(19); // GESTAO_PRODUTOS_CONFIGURACOES_HOST_EXTERNO
            tsmiBaseDeDado.Visible = f_MenuAcessivel(20); // GESTAO_PRODUTOS_CONFIGURACOES_BANCO_DADOS
            tsmiFTP.Visible = f_MenuAcessivel(21); // GESTAO_PRODUTOS_CONFIGURACOES_LOCAL_DOCUMENTACAO
            // =========================================================================
            // 🚀 7. PLUS E RECURSOS AVANÇADOS (DÉCIMO)
            // =========================================================================
            // ORDEM: ATIVAR PRODUTO
            activarProductoToolStripMenuItem.Visible = f_MenuAcessivel(28); // GESTAO_PRODUTOS_ATIVAR_PRODUTO
            // Administrators always get the activation entry, whatever row 28 says.
            if (gv.GlobalVariables.g_UsuarioAdministrador)
            { activarProductoToolStripMenuItem.Visible = true; }
            // With updates enabled, a zero mandatory flag shows the update entry and the current
            // version. Otherwise a notice is shown and the registration and configuration menus
            // are hidden. The label is a translated prefix plus five numbers joined by dots and a
            // state in parentheses, e.g. 2, 5, 0, 118, 3 and "RC" give "…2.5.0.118.3 (RC)".
            if (gv.GlobalVariables.g_AtivarAtualizacao == 1)
            {
                if (gv.GlobalVariables.g_HabilitaAtualizacaoObrigatoria == 0)
                {
                    this.tsmiNovaAtualizacao2.Visible = true;
                    this.versionSoftwareToolStripMenuItem.Text = LanguageManager.T("comum_version_prefijo") + gv.GlobalVariables.g_SoftwareVersaoPrincipal.ToString() + "."
                        + gv.GlobalVariables.g_SoftwareVersaoMenor.ToString() + "."
                        + gv.GlobalVariables.g_SoftwareVersaoParche.ToString() + "."
                        + gv.GlobalVariables.g_SoftwareVersaoBuild.ToString() + "."
                        + gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision.ToString() + " ("
                        + gv.GlobalVariables.g_SoftwareVersaoEstadoDesenvolvimento.ToString() + ")";
                }
                else
                {
                    // The modal message blocks until dismissed, and only then are the menus
                    // hidden.
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                    // These are hidden after the permission pass, so the cascade below sees them
                    // as unavailable.
                    this.tsmiCadastroBase.Visible = false;
                    this.tsmiConfiguracao.Visible = false;
                    this.tsmiNovaAtualizacao2.Visible = true;

                    this.versionSoftwareToolStripMenuItem.Text = LanguageManager.T("comum_nueva_version_prefijo") + gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal.ToString() + "."
                        + gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor.ToString() + "."
                        + gv.GlobalVariables.g_AtualizaSoftwareVersaoParche.ToString() + "."
                        + gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild.ToString() + "."
                        + gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision.ToString() + " ("
                        + gv.GlobalVariables.g_EstadoDesenvolvimento.ToString() + ")";
                }
            }
            else
            {
                this.tsmiNovaAtualizacao2.Visible = false;
            }
            // The cascade must come after every assignment above, because it reads each child's
            // Available state to decide whether its parent stays.
            foreach (object topItem in menuStrip1.Items)
            {
                if (topItem is ToolStripMenuItem topMenu)
                {
                    f_OcultarMenuSemFilhoDisponivel(topMenu);
                }
            }
        }

        /// <summary>
        /// Clamps the value into the bar's range before assigning it, because ToolStripProgressBar
        /// throws on values outside Minimum..Maximum. For example, 120 with a maximum of 100 shows
        /// 100 and "etapa  (100%)". Refresh repaints at once so progress appears even while the UI
        /// thread stays busy.
        /// </summary>
        private void f_AtualizarProgressoPrincipal(int percentual, string etapa)
        {
            if (percentual < tspbProgressBarPrincipal.Minimum)
                percentual = tspbProgressBarPrincipal.Minimum;

            if (percentual > tspbProgressBarPrincipal.Maximum)
                percentual = tspbProgressBarPrincipal.Maximum;

            tspbProgressBarPrincipal.Value = percentual;
            tslbPercetPrincipal.Text = etapa + "  (" + percentual + "%)";
            toolStrip1.Refresh();
        }

        /// <summary>
        /// True only when row ordemParteSistema exists and its column 0 equals 1. A null matrix, a
        /// negative or too-large index, or a matrix with zero columns all give false, which hides
        /// the item instead of throwing.
        /// </summary>
        private static bool f_MenuAcessivel(int ordemParteSistema)
        {
            return gv.GlobalVariables.g_MatrizRole != null
                && ordemParteSistema >= 0
                && ordemParteSistema < gv.GlobalVariables.g_MatrizRole.GetLength(0)
                && gv.GlobalVariables.g_MatrizRole.GetLength(1) > 0
                && gv.GlobalVariables.g_MatrizRole[ordemParteSistema, 0] == 1;
        }

        /// <summary>
        /// Holds only the items hidden by the cascade, so the next permission pass can undo exactly
        /// those and work out the cascade again from scratch.
        /// </summary>
        private readonly List<ToolStripMenuItem> _menusOcultosPorCascata = new List<ToolStripMenuItem>();

        /// <summary>
        /// Depth-first: each submenu is processed before its parent checks it, so a submenu emptied
        /// by the cascade counts as unavailable one level up. Separators never count as content.
        /// For example, a menu holding a separator and two permission-hidden items becomes
        /// unavailable and is recorded. Available is used instead of Visible because Visible also
        /// depends on whether the parent is displayed.
        /// </summary>
        private void f_OcultarMenuSemFilhoDisponivel(ToolStripMenuItem item)
        {
            // A menu with no drop-down items at all is treated as a command and left as it is.
            if (!item.HasDropDownItems)
                return;

            bool algumFilhoVisivel = false;

            foreach (ToolStripItem child in item.DropDownItems)
            {
                if (child is ToolStripMenuItem childMenu)
                {
                    f_OcultarMenuSemFilhoDisponivel(childMenu);
                }

                if (!(child is ToolStripSeparator) && child.Available)
                    algumFilhoVisivel = true;
            }

            // Only items still available are hidden and recorded; items already hidden by
            // permission are not added, so the next restore does not bring them back.
            if (!algumFilhoVisivel && item.Available)
            {
                item.Available = false;
                _menusOcultosPorCascata.Add(item);
            }
        }

        /// <summary>
        /// Runs the same 5-second check loop on the thread pool and stores the task in
        /// monitoramentoConexao, which FormClosing waits on. The method returns as soon as the task
        /// starts, without awaiting it.
        /// </summary>
        private async Task IniciarVerificacaoConexao()
        {
            monitoramentoConexao = Task.Run(async () =>
            {
                while (!isClosing)
                {
                    bool statusConexao = VerificarConexao();
                    AtualizarStatusInternet(statusConexao);
                    await Task.Delay(5000);
                }
            });
        }

        private void LiberarMemoriaSeNecessario()
        {
            long memoriaTotal = GC.GetTotalMemory(false);
            long limiteMemoriaNecessario = CalcularLimiteMemoriaNecessario();
        }

        /// <summary>
        /// Reads the system "Available Bytes" counter and returns 70% of it, truncated. For
        /// example, 8,000,000,000 available bytes gives 5,600,000,000.
        /// </summary>
        private long CalcularLimiteMemoriaNecessario()
        {
            PerformanceCounter availableMemoryCounter = new PerformanceCounter("Memory", "Available Bytes");
            long memoriaDisponivel = availableMemoryCounter.RawValue;

            double limiteMemoriaNecessario = memoriaDisponivel * 0.7;

            return (long)limiteMemoriaNecessario;
        }

        /// <summary>
        /// The loop checks isClosing only after each 5-second delay, so it can run one more check
        /// after the flag is set.
        /// </summary>
        private async Task VerificarConexaoInternetPeriodicamente()
        {
            while (!isClosing)
            {
                bool statusConexao = VerificarConexao();
                AtualizarStatusInternet(statusConexao);
                await Task.Delay(5000);
            }
        }

        /// <summary>
        /// Returns true as soon as one interface is up and is neither loopback nor tunnel. It
        /// checks only the link state of local adapters and contacts no host.
        /// </summary>
        private bool VerificarConexao()
        {
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.OperationalStatus == OperationalStatus.Up &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                    ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Filled circle for connected, outline circle otherwise; the MQTT indicator uses the same
        /// pair of images.
        /// </summary>
        private void AtualizarStatusInternet(bool isConnected)
        {
            tlsStatusImgInternet.Image = isConnected ? Properties.Resources.icons8_círculo_preenchido_24 : Properties.Resources.icons8_circulo_25;
        }

        /// <summary>
        /// Turns a command label into a JSON payload under the "setupDS1" key and sends it over
        /// MQTT. An unrecognised label shows a translated message and sends nothing. Being async
        /// void, an exception from SendCode is not returned to the caller.
        /// </summary>
        private async void ExecuteCommand(string comando, string idRelay)
        {
            string message = string.Empty;

            switch (comando)
            {
                case "Fazer reset no dispositivo":
                    message = "{\"setupDS1\":{\"reset\":1}}";
                    break;
                case "Colocar o dispositivo em configuração de fabrica":
                    message = "{\"setupDS1\":{\"wifimanager\":1}}";
                    break;
                case "Fazer atualização de Firmware":
                    message = "{\"setupDS1\":{\"update\":1}}";
                    break;
                case "Acionar Relay":
                    message = "{\"setupDS1\":{\"relay\":1}}";
                    break;
                case "Variavel":
                    // idRelay is inserted as raw JSON text, not quoted; e.g. "42" gives
                    // {"setupDS1":{"confVal":42}}, so the caller must pass a valid JSON value.
                    message = $"{{\"setupDS1\":{{\"confVal\":{idRelay}}}}}";
                    break;
                default:
                    MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_2047b00497"));
                    return;
            }

            if (!string.IsNullOrEmpty(message))
                await mqttService.SendCode(message);
        }

        /// <summary>
        /// Only writes the received payload to the console.
        /// </summary>
        private void MessageReceived(string message)
        {
            Console.WriteLine("Received MQTT message 2: " + message);
        }

        /// <summary>
        /// MQTT status callbacks can come from a worker thread. BeginInvoke posts the same call to
        /// the UI thread and returns at once, and there InvokeRequired is false, so the icon is set
        /// exactly once.
        /// </summary>
        private void UpdateStatusImage(bool isConnected)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => UpdateStatusImage(isConnected)));
                return;
            }
            tlsStatusImgMQTT.Image = isConnected ? Properties.Resources.icons8_círculo_preenchido_24 : Properties.Resources.icons8_circulo_25;
        }

        /// <summary>
        /// Opens the quotation request form modally; the menu waits until it is closed.
        /// </summary>
        private void cotizacionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frm_solicitud_cotizacion cliente = new frm_solicitud_cotizacion();
            cliente.ShowDialog();
        }
        private void clienteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCliente cliente = new frmCliente();
            cliente.ShowDialog();
        }

        private void produtoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmProduto cadastroProductos = new frmProduto();
            cadastroProductos.ShowDialog();
        }
        private void solicitacionToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Hosts one form at a time inside panel1, using panel1.Tag to remember which one is
        /// current. The previous form is removed and disposed before the new one is added. The
        /// argument must be a Form: the "as" cast gives null for anything else, and the next line
        /// then throws.
        /// </summary>
        private void AbrirFormEnPanel(object formHijo)
        {
            // Cerrar el formulario anterior si existe
            if (panel1.Tag is Form formAnterior && !formAnterior.IsDisposed)
            {
                panel1.Controls.Remove(formAnterior);
                formAnterior.Dispose();
            }

            Form formNuevo = formHijo as Form;
            // A form cannot be added to another control's Controls while TopLevel is true; it must
            // become a child control first.
            formNuevo.TopLevel = false;
            formNuevo.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            formNuevo.Dock = System.Windows.Forms.DockStyle.Fill;

            panel1.Controls.Add(formNuevo);
            // Tag is updated only after the new form is added, so the next call finds and disposes
            // this one.
            panel1.Tag = formNuevo;

            formNuevo.Show();
        }

        private void clienteAdd2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the quotation request form inside panel1 instead of as a separate window.
            AbrirFormEnPanel(new frm_solicitud_cotizacion());
        }
        private void tsmCadastroPlano_Click(object sender, EventArgs e)
        {
            frmAddDesenho desenho = new frmAddDesenho();
            desenho.ShowDialog();
        }

        private void clienteAddToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Modeless instance; the property is set before Show so it is in effect from the first
        /// display.
        /// </summary>
        private void frmClienteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCliente cliente = new frmCliente();
            cliente.ExecuteCellDoubleClick = false;
            cliente.Show();
        }

        private void clienteToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            frmCliente cliente = new frmCliente();
            cliente.ExecuteCellDoubleClick = false;
            cliente.Show();
        }

        private void codigoDeProductoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both product-code menu entries go through tsmiCodigoProducto2_Click, so they open
            // the same form in the same mode.
            tsmiCodigoProducto2_Click(sender, e);
        }

        private void familiaProdutoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmFamiliaProduto cliente = new frmFamiliaProduto();
            cliente.ExecuteCellDoubleClick = false;
            cliente.Show();
        }

        private void testeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCliente cliente = new frmCliente();
            cliente.ExecuteCellDoubleClick = false;
            cliente.Show();
        }

        private void clienteToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            frmCliente cliente = new frmCliente();
            cliente.ExecuteCellDoubleClick = false;
            cliente.Show();
        }

        private void codigoProdutoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tsmiCodigoProducto2_Click(sender, e);
        }

        private void familiaProductoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmFamiliaProduto cliente = new frmFamiliaProduto();
            cliente.ExecuteCellDoubleClick = false;
            cliente.Show();
        }

        private void formTeste1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _1_testevalidacao.formTeste_1 form = new _1_testevalidacao.formTeste_1();
            form.Show();
        }

        private void planoToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void produtoToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            OpenfrmProduto();
        }

        /// <summary>
        /// Opens the product-code form modally at 0.9 opacity, with the edit panel hidden and the
        /// toolbar shown. Its rowSelected event is wired to ChildFormfrmCodigoProduto, which has no
        /// body.
        /// </summary>
        private void OpenfrmProduto()
        {
            frmCodigoProduto childForm = new frmCodigoProduto
            {
                ChildFormOpacity = 0.9,
                PanelEditVisible = false,
                PanelToolStripVisible = true
            };
            childForm.rowSelected += new frmCodigoProduto.ClientSelectedEventHandler(ChildFormfrmCodigoProduto);
            childForm.ShowDialog();
        }

        private void ChildFormfrmCodigoProduto(object sender, frmCodigoProduto.ClientSelectedEventArgs e)
        {
        }

        private void planoIndividualToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmAddArquivo desenho = new frmAddArquivo();
            desenho.Show();
        }

        /// <summary>
        /// formMode is fixed at 3, so only the last branch runs: a modeless form with
        /// ExecuteCellDoubleClick set to false. isSendCellValues is read only in mode 2. Several
        /// handlers below repeat this three-branch pattern for other forms.
        /// </summary>
        private void materialInternoToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                LANLENOR.frmMatInterno cliente = new LANLENOR.frmMatInterno();
                cliente.Show();
            }
            if (formMode == 2)
            {
                LANLENOR.frmMatInterno cliente = new LANLENOR.frmMatInterno();
                cliente.SendCellValuesToParent = isSendCellValues;
                cliente.Show();
            }
            if (formMode == 3)
            {
                LANLENOR.frmMatInterno cliente = new LANLENOR.frmMatInterno();
                cliente.ExecuteCellDoubleClick = false;
                cliente.Show();
            }
        }

        private void tipoDePlanoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                frmTipoDesenho cliente = new frmTipoDesenho();
                cliente.Show();
            }
            if (formMode == 2)
            {
                frmTipoDesenho cliente = new frmTipoDesenho();
                cliente.SendCellValuesToParent = isSendCellValues;
                cliente.Show();
            }
            if (formMode == 3)
            {
                frmTipoDesenho cliente = new frmTipoDesenho();
                cliente.ExecuteCellDoubleClick = false;
                cliente.Show();
            }
        }

        private void tsmiListaArquivos_Click(object sender, EventArgs e)
        {
            frmListaArquivos lista = new frmListaArquivos();
            lista.Show();
        }

        private void químicaToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        private void tipoDeMaquinaToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                frmTipoMaquina cliente = new frmTipoMaquina();
                cliente.Show();
            }
            if (formMode == 2)
            {
                frmTipoMaquina cliente = new frmTipoMaquina();
                cliente.SendCellValuesToParent = isSendCellValues;
                cliente.Show();
            }
            if (formMode == 3)
            {
                frmTipoMaquina cliente = new frmTipoMaquina();
                cliente.ExecuteCellDoubleClick = false;
                cliente.Show();
            }
        }

        /// <summary>
        /// Shared target of both product-code menu entries; with formMode fixed at 3 it opens a
        /// modeless frmCodigoProduto_2 with ExecuteCellDoubleClick set to false.
        /// </summary>
        private void tsmiCodigoProducto2_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                frmCodigoProduto_2 cliente = new frmCodigoProduto_2();
                cliente.Show();
            }
            if (formMode == 2)
            {
                frmCodigoProduto_2 cliente = new frmCodigoProduto_2();
                cliente.SendCellValuesToParent = isSendCellValues;
                cliente.Show();
            }
            if (formMode == 3)
            {
                frmCodigoProduto_2 cliente = new frmCodigoProduto_2();
                cliente.ExecuteCellDoubleClick = false;
                cliente.Show();
            }
        }

        private void tsmiAutor_Click(object sender, EventArgs e)
        {
            help.frmSobreAutor sobre = new frmSobreAutor();
            sobre.Show();
        }
        private void tsmiComunidade_Click(object sender, EventArgs e)
        {
            LANLENOR.Visual.comunidade.frmComunidade cliente = new LANLENOR.Visual.comunidade.frmComunidade();
            cliente.Show();
        }

        private void tsmiFamiliaMaquina_Click(object sender, EventArgs e)
        {
            frmFamiliaMaquina childform = new frmFamiliaMaquina();
            childform.Show();

        }

        private void tsmiGrupoFuncional_Click(object sender, EventArgs e)
        {
            frmGrupoFuncional childform = new frmGrupoFuncional();
            childform.Show();
        }

        private void tsmiRevisaoAprovacao_Click(object sender, EventArgs e)
        {
            frmAprovacao aprovasion = new frmAprovacao();
            aprovasion.Show();
        }

        private void tsmiGrupoAcesso_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                frmGrupoAcesso childform = new frmGrupoAcesso();
                childform.Show();
            }
            if (formMode == 2)
            {
                frmGrupoAcesso childform = new frmGrupoAcesso();
                childform.SendCellValuesToParent = isSendCellValues;
                childform.Show();
            }
            if (formMode == 3)
            {
                frmGrupoAcesso childform = new frmGrupoAcesso();
                childform.ExecuteCellDoubleClick = false;
                childform.Show();
            }
        }

        private void tsmiNivelAcesso_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                frmNivelAcesso childform = new frmNivelAcesso();
                childform.Show();
            }
            if (formMode == 2)
            {
                frmNivelAcesso childform = new frmNivelAcesso();
                childform.SendCellValuesToParent = isSendCellValues;
                childform.Show();
            }
            if (formMode == 3)
            {
                frmNivelAcesso childform = new frmNivelAcesso();
                childform.ExecuteCellDoubleClick = false;
                childform.Show();
            }
        }

        private void tsmiAreaAcesso_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                frmAreaAcesso childform = new frmAreaAcesso();
                childform.Show();
            }
            if (formMode == 2)
            {
                frmAreaAcesso childform = new frmAreaAcesso();
                childform.SendCellValuesToParent = isSendCellValues;
                childform.Show();
            }
            if (formMode == 3)
            {
                frmAreaAcesso childform = new frmAreaAcesso();
                childform.ExecuteCellDoubleClick = false;
                childform.Show();
            }
        }

        /// <summary>
        /// Same fixed-mode pattern: a modeless activation form with ExecuteCellDoubleClick set to
        /// false.
        /// </summary>
        private void activarProductoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int formMode = 3; //1de add

            bool isSendCellValues = false;
            if (formMode == 1)
            {
                frmAtivaSoftware childform = new frmAtivaSoftware();
                childform.Show();
            }
            if (formMode == 2)
            {
                frmAtivaSoftware childform = new frmAtivaSoftware();
                childform.SendCellValuesToParent = isSendCellValues;
                childform.Show();
            }
            if (formMode == 3)
            {
                frmAtivaSoftware childform = new frmAtivaSoftware();
                childform.ExecuteCellDoubleClick = false;
                childform.Show();
            }
        }

        /// <summary>
        /// The order matters. isClosing is set first so both polling loops end. A failure to close
        /// the external CAD session is logged so shutdown goes on. Wait then blocks the UI thread
        /// until the monitor task finishes its current delay, which can take up to 5 seconds. Only
        /// after that are the license row deleted and the shutdown recorded.
        /// </summary>
        private void frmPrincipal_FormClosing(object sender, FormClosingEventArgs e)
        {
            isClosing = true;

            // Pede ao 4XCAD que feche junto com o SIA (encerra o processo do vendor).
            try { XCadSessao.PedirFechamento(); }
            catch (System.Exception ex) { ErroHelper.Registrar(ex, "4XCAD: fechamento junto com o SIA"); }

            if (monitoramentoConexao != null)
            {
                monitoramentoConexao.Wait();
                monitoramentoConexao.Dispose();
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Removes the license-control row for this login and company, so the session no longer
            // appears as logged in.
            DeleteRecordFromDatabase(gv.GlobalVariables.g_IdLoginPassword, gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            // Marca o encerramento limpo p/ o instalador começar limpo e NÃO relançar o
            // SIA na virada (o que dispararia o diálogo do Installer.exe / 4XCAD).
            LANLENOR.Class.AtualizacaoEncerramento.MarcarEncerramentoReal(e.CloseReason);
        }

        /// <summary>
        /// Parameterized delete against the control database. Npgsql errors are shown to the user;
        /// any other exception leaves the method and reaches FormClosing. The connection is closed
        /// in finally whether or not the delete worked.
        /// </summary>
        private void DeleteRecordFromDatabase(int idLoginPassword, int idEmpresa)
        {
            string query = "DELETE FROM sia_controle_licenca_login WHERE scll_id_login_password = @scll_id_login_password AND scll_id_empresa = @scll_id_empresa";

            try
            {
                using NpgsqlCommand command = new NpgsqlCommand(query, this.mConexionSIAControle.getConexionPostgreControle());
                command.Parameters.AddWithValue("@scll_id_login_password", idLoginPassword);
                command.Parameters.AddWithValue("@scll_id_empresa", idEmpresa);
                command.ExecuteNonQuery();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir registro do banco de dados");
            }
            finally
            {
                this.mConexionSIAControle.getConexionPostgreControle().Close();
            }
        }
        private void tsmiNovaAtualizacao_Click(object sender, EventArgs e)
        {

        }

        private void versionSoftwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens the update form modeless, passing true to its constructor.
            frmAtualizaSoftware childform = new frmAtualizaSoftware(true);
            childform.Show();
        }

        /// <summary>
        /// Runs on the thread pool. It recreates the target folder, downloads the archive, extracts
        /// it and, if setup.exe is present, starts it and waits for it to exit. All errors and
        /// results are only written to the console, so the caller's await never throws.
        /// </summary>
        private async Task InstalarAtualizacaoAsync()
        {


            await Task.Run(async () =>
            {
                string pastaDestino = @"C:\Downloads\install-sia";
                string caminhoDoZip = Path.Combine(pastaDestino, "sia.zip");
                string caminhoDaAtualizacao = Path.Combine(pastaDestino, "setup.exe");
                string url = "https://updates.example/bkp/sia.zip"; // URL do arquivo a ser baixado

                try
                {
                    // Remove a extração anterior: ExtractToDirectory não sobrescreve arquivos existentes
                    if (Directory.Exists(pastaDestino))
                    {
                        Directory.Delete(pastaDestino, true);
                    }
                    if (!Directory.Exists(pastaDestino))
                    {
                        Directory.CreateDirectory(pastaDestino);
                    }

                    using WebClient cliente = new();
                    // Baixa o arquivo
                    await cliente.DownloadFileTaskAsync(new Uri(url), caminhoDoZip);

                    // Descompacta o arquivo
                    System.IO.Compression.ZipFile.ExtractToDirectory(caminhoDoZip, pastaDestino);

                    // The installer runs only if the archive placed setup.exe directly in the
                    // target folder; otherwise only a console message is written.
                    if (File.Exists(caminhoDaAtualizacao))
                    {
                        Console.WriteLine("Arquivo de atualização encontrado. Iniciando a instalação...");
                        using Process processo = Process.Start(caminhoDaAtualizacao);
                        // Espera o programa terminar
                        processo.WaitForExit();

                        Console.WriteLine($"Instalador finalizado com código de saída: {processo.ExitCode}");
                    }
                    else
                    {
                        Console.WriteLine("Arquivo de atualização não encontrado no caminho: " + caminhoDaAtualizacao);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ao tentar executar o atualizador: " + ex.Message);
                }
            });
        }



        // Atualizador
        private Task BaixarEInstalarAtualizacaoAsync()
        {
            // Despite its name, this only looks for setup.exe in the folder
            // InstalarAtualizacaoAsync extracts into; it downloads nothing. It runs setup.exe on
            // the thread pool and waits for it to exit, and failures are only logged to the
            // console.
            return Task.Run(() =>
            {
                string caminhoDaAtualizacao = @"C:\Downloads\install-sia\setup.exe";

                try
                {
                    if (File.Exists(caminhoDaAtualizacao))
                    {
                        Console.WriteLine("Arquivo de atualização encontrado. Iniciando a instalação...");
                        using Process processo = Process.Start(caminhoDaAtualizacao);

                        // Espera o programa terminar
                        processo.WaitForExit();
                        Console.WriteLine($"Instalador finalizado com código de saída: {processo.ExitCode}");
                    }
                    else
                    {
                        Console.WriteLine("Arquivo de atualização não encontrado no caminho: " + caminhoDaAtualizacao);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ao tentar executar o atualizador: " + ex.Message);
                }
            });
        }






        /// <summary>
        /// Fills the latest and current version labels and the user label with name and email. It
        /// opens the update video only when both the video and the update flags equal 1. The
        /// activation restriction runs here, after the constructor's permission pass, so it
        /// overrides that pass.
        /// </summary>
        private void frmPrincipal_Load(object sender, EventArgs e)
        {

            this.lblVersaoSoftware.Text = LANLENOR.Class.generalClass.getUltimaVersaoDisponivel();
            this.tsllblVersaoSoftware.Text = LANLENOR.Class.generalClass.getAtualVersaoDisponivel();
            this.tslUsuario.Text = gv.GlobalVariables.g_PessoaNome + " (" + gv.GlobalVariables.g_PessoaEmail + ")";

            if (gv.GlobalVariables.g_AtivarVideo == 1 && gv.GlobalVariables.g_AtivarAtualizacao == 1)
            {
                frmVideoAtualizacao updateVideo = new frmVideoAtualizacao();
                updateVideo.Show();
            }

            AplicarRestricaoMenuAtivacao();
            this.GarantirSeletorIdiomaDisponivel();
        }

        /// <summary>
        /// Administrators get the activation entry back first. If the software is activated,
        /// nothing else changes. Otherwise every top-level menu except tsmiHelp is hidden. Submenus
        /// are not touched, but they cannot be reached while their top-level parent is hidden.
        /// </summary>
        private void AplicarRestricaoMenuAtivacao()
        {
            if (gv.GlobalVariables.g_UsuarioAdministrador)
            {
                activarProductoToolStripMenuItem.Visible = true;
            }

            if (gv.GlobalVariables.g_SoftwareAtivado)
            {
                return;
            }

            foreach (ToolStripItem item in menuStrip1.Items)
            {
                // Mantém apenas a opção de suporte/ferramentas para cliente não ativado.
                item.Visible = ReferenceEquals(item, tsmiHelp);
            }
        }
    }
}
