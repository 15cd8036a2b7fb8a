using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;
using LANLENOR.Properties;

namespace LANLENOR
{
    /// <summary>
    /// Tela de configuracao do gateway pelo cabo USB. Le e grava os parametros, mostra os readers
    /// ouvidos e a fila de comandos; do banco so le as entradas cadastradas de cada reader.
    /// </summary>
    public partial class frmConfiguracaoGateway : Form, IFormularioTraduzivel
    {
        /// <summary>Posicao desta tela na matriz das areas do sistema (usada so para os botoes).</summary>
        private const int _posicaoMatrizParteSistemaDispositivo = 26;

        private bool _permissaoAgregar;

        private readonly ICanalConfiguracaoDispositivo _canal;
        private ConversaGateway _conversa;
        private GridParametros _gridParametros;
        private CatalogoDispositivo _catalogo;

        /// <summary>Enquanto for true, nao aceita outro comando: fica tudo travado.</summary>
        private bool _ocupado;
        private bool _fechando;
        private bool _sessaoAberta;

        /// <summary>Coluna extra da grade de readers com as entradas cadastradas de cada um.</summary>
        private const string COLUNA_ENTRADAS4X = "entradas_4x";

        /// <summary>Tipo simbolico do arquivo de parametros, conferido na importacao.</summary>
        private const string TipoArquivoParametros = "parametros";

        /// <summary>Tipo simbolico do arquivo de readers ouvidos, conferido na importacao.</summary>
        private const string TipoArquivoReaders = "readers";

        /// <summary>Aviso de uma falha ao exportar, para nao sumir quando o grid recarregar.</summary>
        private string _avisoFalhaExportacao;

        /// <summary>Acrescenta na barra os botoes de setup (guardar e usar), a esquerda do separador informado.</summary>
        private void AcrescentarBotoesSetup4X(ToolStripSeparator separador)
        {
            // The lambdas read _ocupado and _catalogo when called, so the setup buttons follow the
            // screen state without being rebuilt; Tipo and DeviceId assume the catalog is already
            // loaded, which Pronto checks first.
            mSetup4X = new AcoesSetup4X(new ContextoSetup4X
            {
                Dono = this,
                Grid = _gridParametros,
                Dgv = dgvParametros,
                Aviso = lblAviso,
                Pronto = () => !_ocupado && _catalogo != null,
                TelaAtiva = () => TelaAtiva,
                PodeDescartar = PodeDescartarAlteracoes,
                Ler = LerConfiguracaoAsync,
                Tipo = () => _catalogo.EhGateway ? 1 : 0,
                DeviceId = () => _catalogo.DeviceId,
                Apelido = () => txtApelido.Text,
                Firmware = () => txtFirmware.Text,
                Perfil = () => txtPerfil.Text,
                Contexto = "frmConfiguracaoGateway"
            });
            mBarra4X.Botao(mSetup4X.BotaoGuardar, "setup-guardar");
            mBarra4X.Botao(mSetup4X.BotaoUsar, "setup-usar");
            // Each call places a button to the left of an anchor, so the usar button goes in next
            // to the separator before guardar goes in next to usar; swapping the two calls changes
            // their order on the bar.
            mBarra4X.PorAEsquerdaDe(mSetup4X.BotaoUsar, separador);
            mBarra4X.PorAEsquerdaDe(mSetup4X.BotaoGuardar, mSetup4X.BotaoUsar);
            // The separator shows only when at least one setup button is visible, so an empty
            // group leaves no stray divider.
            mBarra4X.SeparadorAEsquerdaDe(mSetup4X.BotaoGuardar).Visible = mSetup4X.AlgumVisivel;
            // The buttons can be added after the catalog has loaded, so they take the current
            // ready state here instead of waiting for the next AtualizarBotoes.
            AtualizarBotoesSetup4X(!_ocupado && _catalogo != null);
            mSetup4X.AtualizarTextos();
        }

        /// <summary>Habilita os botoes de setup, quando ja existem.</summary>
        private void AtualizarBotoesSetup4X(bool pronto)
        {
            // This is also called from AtualizarBotoes before the reworked bar exists, or when it
            // could not be built, so a null here is normal.
            if (mSetup4X != null)
            {
                mSetup4X.Habilitar(pronto);
            }
        }

        /// <summary>Busca a permissao de gravar (opcao Agregar) da tela para o usuario logado,
        /// na mesma matriz dos dispositivos</summary>
        private void cargarBotao()
        {
            // If the permission lookup fails, the user loses write access rather than getting it:
            // the catch sets false and the buttons below hide.
            try
            {
                var class_ = new LANLENOR.Class.complexClass();
                int _indice = 1;
                int _idMenu = 1;
                LANLENOR.GetSetManagement.GetSetGlobal objBotoesSistema =
                    class_.getVisibilidadeBotoesCRUDSistema(
                        _posicaoMatrizParteSistemaDispositivo,
                        _indice,
                        _idMenu,
                        gv.GlobalVariables.g_IdAreaAcesso);
                // Only the add option of the shared CRUD matrix is read; it gates sending, saving
                // and save-and-send alike.
                _permissaoAgregar = objBotoesSistema.visibilidadeTSBbAdicinar;
            }
            catch (Exception ex)
            {
                _permissaoAgregar = false;
                ErroHelper.Registrar(ex, "frmConfiguracaoGateway.cargarBotao");
            }

            // This runs after the try/catch so the visibility of the three buttons matches the
            // permission even when the lookup threw.
            tsbSendUpload.Visible = _permissaoAgregar;
            tsbGuardar.Visible = _permissaoAgregar;
            tsbSalvarEnviar.Visible = _permissaoAgregar;
        }

        /// <summary>Pode o usuario gravar/enviar alteracao no gateway?</summary>
        private bool PodeAgregarNoGateway()
        {
            return _permissaoAgregar;
        }

        /// <summary>Pede confirmação antes de descartar edições locais ainda não enviadas.</summary>
        private bool PodeDescartarAlteracoes()
        {
            // O texto digitado so vira mudanca quando o grid comete a edicao.
            if (dgvParametros.IsCurrentCellInEditMode)
            {
                // Without EndEdit, a value still being typed would not count as a change and would
                // be discarded without asking.
                dgvParametros.EndEdit();
            }

            // With no catalog or no grid there is nothing to lose, so the call goes through
            // without a dialog.
            if (_catalogo == null || _gridParametros == null || _gridParametros.ObterAlteracoes().Count == 0)
            {
                return true;
            }

            // The default button is No, so pressing Enter keeps the edits.
            return MessageBox.Show(this,
                LanguageManager.T("ConfigDispositivo_Confirmar_Descartar"),
                LanguageManager.T("ConfigDispositivo_Titulo_Aviso"),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        // Tema visual 4X: casca, barra, grade de parametros, abas e rodapes.

        /// <summary>Prepara e aplica a casca visual nova. Qualquer falha cai na tela original.</summary>
        private void PrepararVisual4X()
        {
            // tabControl1 is never added to the form's controls, so the form's own disposal does
            // not reach it; this handler frees it.
            Disposed += (s, e) => tabControl1.Dispose();
            Icone4X.Aplicar(this);
            AplicarVisual4X();
        }

        /// <summary>Os textos sao proprios desta tela no arquivo publico do idioma.</summary>
        private static string Texto4X(string chave)
        {
            // Example: the key "fila" becomes "frmConfiguracaoGateway_V4X_fila".
            return LanguageManager.T("frmConfiguracaoGateway_V4X_" + chave);
        }

        private int E4X(int px)
        {
            return mEstilo4X.E(px);
        }

        /// <summary>Embrulha o canal num medidor, para a barra saber quanto o aparelho levou para responder</summary>
        private ICanalConfiguracaoDispositivo CanalDaSessao4X()
        {
            // Every call makes a new wrapper, and the bar reads the response time from the latest
            // one, so this should be called once per session.
            mCanalMedido4X = new CanalMedido4X(_canal);
            return mCanalMedido4X;
        }

        /// <summary>Se o Load disparar durante a criacao do controle, o tema e ajustado aqui mesmo.</summary>
        protected override void OnCreateControl()
        {
            // Load can fire inside base.OnCreateControl; this temporary handler records that so
            // the theme work that normally follows Load still runs.
            EventHandler apareceu = (s, e) => mLoadConcluido4X = true;
            Load += apareceu;
            // The handler is removed in finally, so a later Load never sets the flag again.
            try { base.OnCreateControl(); }
            finally { Load -= apareceu; }
            // The theme is applied only when Load fired during creation; otherwise OnShown does
            // it.
            if (mLoadConcluido4X)
            {
                AplicarVisual4X();
                AjustarAposLoad4X();
            }
        }

        private void AjustarAposLoad4X()
        {
            // If the new shell failed or was never tried, the controls it would adjust do not
            // exist.
            if (!mVisual4XAplicado)
            {
                return;
            }
            // Vive na barra reestilizada: conferir aqui, como o resto da tela.
            if (mSeparadorSair4X != null)
            {
                // The separator before Sair is visible only with write permission, because the
                // buttons it divides are hidden without it.
                mSeparadorSair4X.Visible = _permissaoAgregar;
            }
            mCasca4X.Executar(AtualizarTextos4X, "AjustarAposLoad4X");
        }

        /// <summary>Depois de mostrada a janela, a casca nova fica opaca.</summary>
        protected override void OnShown(EventArgs e)
        {
            // AplicarVisual4X returns at once after its first try, so calling it here is harmless
            // when OnCreateControl already applied it.
            AplicarVisual4X();
            base.OnShown(e);
            if (mVisual4XAplicado)
            {
                // The shell turns opaque only after the window is shown, to avoid painting a
                // half-moved layout.
                mCasca4X.TornarOpaca();
            }
        }

        /// <summary>Ctrl+F leva para a aba de parametros e poe o foco na busca da grade.</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Without the new grid there is no search box to focus, so Ctrl+F falls through to the
            // normal key handling.
            if (mVisual4XAplicado
                && keyData == (Keys.F | Keys.Control))
            {
                tabControl2.SelectedTab = tabParametros;
                mGrade4X.FocarBusca();
                // Returning true consumes the key so the grid does not also act on Ctrl+F.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
