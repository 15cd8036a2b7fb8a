/*
 * Keeps the main window's interface language current and handles most of its menu commands.
 * AplicarIdioma refreshes every menu text through LanguageManager.T, ticks the language item whose
 * Tag matches LanguageManager.IdiomaAtual, and forwards that language to a running 4XCAD session.
 * Clicking a language item hands the new code to LanguageManager.AplicarIdioma. The other handlers
 * open registration and tool windows, some modeless with Show and some modal with ShowDialog. A
 * few small network helpers send a shutdown word over TCP, probe for a free local port and look up
 * the machine's IPv4 address. Exit and user switching go ahead only after
 * JanelasDispositivo.FecharTudo returns true.
 */
#nullable disable
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

using LANLENOR.Class;
using LANLENOR.Visual;

namespace LANLENOR.Visual
{
	public partial class frmPrincipal : Form, LANLENOR.Class.IFormularioTraduzivel
	{
        /// <summary>
        /// Forces the language menu to be both visible and enabled, overriding whatever state the
        /// designer or earlier code left on it.
        /// </summary>
        private void GarantirSeletorIdiomaDisponivel()
        {
            tsmiIdioma.Visible = true;
            tsmiIdioma.Enabled = true;
        }

        /// <summary>
        /// Runs three steps in a fixed order: texts, then checkmarks, then the 4XCAD notice. If one
        /// step throws, the later steps are skipped. The exception is logged with
        /// ErroHelper.Registrar and not shown to the user, so a failed translation leaves the form
        /// partly updated but still usable.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                AtualizarTextosIdioma();
                MarcarIdiomaSelecionado();
                // Runs after the form's own texts are updated, so a failure here cannot leave this
                // window untranslated.
                AvisarIdioma4XCad();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmPrincipal.AplicarIdioma");
            }
        }

        // Reencaminha o idioma para a sessão ativa do 4XCAD, se houver.
        private void AvisarIdioma4XCad()
        {
            _4XCAD.XCadSessao sessao = _4XCAD.XCadSessao.Atual;
            // A missing session and one whose EmExecucao is false are treated the same way, so
            // AvisarIdioma is only ever called on a session that reports it is running.
            if (sessao == null || !sessao.EmExecucao)
            {
                return;
            }

            sessao.AvisarIdioma(LanguageManager.IdiomaAtual);
        }

        /// <summary>
        /// Each resource key is "frmPrincipal_" followed by the control's field name. A menu item
        /// added in the designer stays in its design-time text until a line and a matching key are
        /// added here.
        /// </summary>
        private void AtualizarTextosIdioma()
        {
            // The window title uses its own key rather than one built from a control name.
            Text = LanguageManager.T("frmPrincipal_V4X_titulo");

            tsmiTrocarUsuario.Text = LanguageManager.T("frmPrincipal_tsmiTrocarUsuario");
            tsmiSairTelaPrincipal.Text = LanguageManager.T("frmPrincipal_tsmiSairTelaPrincipal");

            tsmiCadastroBase.Text = LanguageManager.T("frmPrincipal_tsmiCadastroBase");
            tecnicoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_tecnicoToolStripMenuItem");
            clienteToolStripMenuItem2.Text = LanguageManager.T("frmPrincipal_clienteToolStripMenuItem2");
            tsmiFamiliaMaquina.Text = LanguageManager.T("frmPrincipal_tsmiFamiliaMaquina");
            familiaProductoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_familiaProductoToolStripMenuItem");
            materialInternoToolStripMenuItem1.Text = LanguageManager.T("frmPrincipal_materialInternoToolStripMenuItem1");
            tipoDeMaquinaToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_tipoDeMaquinaToolStripMenuItem");
            tipoDePlanoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_tipoDePlanoToolStripMenuItem");
            tsmiListaArquivos.Text = LanguageManager.T("frmPrincipal_tsmiListaArquivos");
            tsmiCodigoProducto2.Text = LanguageManager.T("frmPrincipal_tsmiCodigoProducto2");
            planoIndividualToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_planoIndividualToolStripMenuItem");
            produtoToolStripMenuItem1.Text = LanguageManager.T("frmPrincipal_produtoToolStripMenuItem1");
            tsmiOrdemDeCompra2.Text = LanguageManager.T("frmPrincipal_tsmiOrdemDeCompra2");
            calculosDeCanaisToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_calculosDeCanaisToolStripMenuItem");

            tsmiComercial.Text = LanguageManager.T("frmPrincipal_tsmiComercial");
            tsmiOrdemDeCompra.Text = LanguageManager.T("frmPrincipal_tsmiOrdemDeCompra");
            tsmiProdutosPorOrdemDeCompra.Text = LanguageManager.T("frmPrincipal_tsmiProdutosPorOrdemDeCompra");
            tsmiOrcamento.Text = LanguageManager.T("frmPrincipal_tsmiOrcamento");
            tipoDeMercadoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_tipoDeMercadoToolStripMenuItem");
            planeamientoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_planeamientoToolStripMenuItem");
            gruposDeEtapasDelProcesoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_gruposDeEtapasDelProcesoToolStripMenuItem");
            etapasDoProcesoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_etapasDoProcesoToolStripMenuItem");
            cronogramaToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_cronogramaToolStripMenuItem");
            tsmiTarefaCronograma.Text = LanguageManager.T("frmPrincipal_tsmiTarefaCronograma");
            tsmiGanttChart.Text = LanguageManager.T("frmPrincipal_tsmiGanttChart");
            tsmiRevisaoAprovacao.Text = LanguageManager.T("frmPrincipal_tsmiRevisaoAprovacao");

            sistemaToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_sistemaToolStripMenuItem");
            tsmiAreaAcesso.Text = LanguageManager.T("frmPrincipal_tsmiAreaAcesso");
            tsmiGrupoAcesso.Text = LanguageManager.T("frmPrincipal_tsmiGrupoAcesso");
            tsmiPostoDeAcesso.Text = LanguageManager.T("frmPrincipal_tsmiPostoDeAcesso");
            tsmiGrupoFuncional.Text = LanguageManager.T("frmPrincipal_tsmiGrupoFuncional");
            tsmiAdmistracaoRole.Text = LanguageManager.T("frmPrincipal_tsmiAdmistracaoRole");
            tsmiPermissaoPorFuncao.Text = LanguageManager.T("frmPrincipal_tsmiPermissaoPorFuncao");
            tsmiPermDoSistema.Text = LanguageManager.T("frmPrincipal_tsmiPermDoSistema");
            tsmiUsuario.Text = LanguageManager.T("frmPrincipal_tsmiUsuario");
            tsmiNomeCodRef.Text = LanguageManager.T("frmPrincipal_tsmiNomeCodRef");
            tsmiMoeda.Text = LanguageManager.T("frmPrincipal_tsmiMoeda");
            tsmiIncoterm.Text = LanguageManager.T("frmPrincipal_tsmiIncoterm");
            tsmiUnidade.Text = LanguageManager.T("frmPrincipal_tsmiUnidade");
            tsmiPais.Text = LanguageManager.T("frmPrincipal_tsmiPais");
            tsmiLogistica.Text = LanguageManager.T("frmPrincipal_tsmiLogistica");
            tsmiFornecedores.Text = LanguageManager.T("frmPrincipal_tsmiFornecedores");

            tsmiDispositivo.Text = LanguageManager.T("frmPrincipal_tsmiDispositivo");
            tsmiNovoDispositivo.Text = LanguageManager.T("frmPrincipal_tsmiNovoDispositivo");
            tsmi8SIM.Text = LanguageManager.T("frmPrincipal_tsmi8SIM");
            tsmi4XCAD.Text = LanguageManager.T("frmPrincipal_tsmi4XCAD");
            tsmiSetupDispositivo.Text = LanguageManager.T("frmPrincipal_tsmiSetupDispositivo");
            tsmiPerfilAlerta.Text = LanguageManager.T("frmPrincipal_tsmiPerfilAlerta");
            ubicarSensoresToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_ubicarSensoresToolStripMenuItem");
            desarrolloToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_desarrolloToolStripMenuItem");
            produtosEnDesarrolloToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_produtosEnDesarrolloToolStripMenuItem");

            tsmiConfiguracao.Text = LanguageManager.T("frmPrincipal_tsmiConfiguracao");
            tsmiConexion.Text = LanguageManager.T("frmPrincipal_tsmiConexion");
            tsmiBaseDeDado.Text = LanguageManager.T("frmPrincipal_tsmiBaseDeDado");
            tsmiFTP.Text = LanguageManager.T("frmPrincipal_tsmiFTP");
            tsmiIdioma.Text = LanguageManager.T("frmPrincipal_tsmiIdioma");

            tsmiHelp.Text = LanguageManager.T("frmPrincipal_tsmiHelp");
            aboutToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_aboutToolStripMenuItem");
            tsmiAutor.Text = LanguageManager.T("frmPrincipal_tsmiAutor");
            activarProductoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_activarProductoToolStripMenuItem");
            introduccionToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_introduccionToolStripMenuItem");
            tsmiActualizacaoVideo.Text = LanguageManager.T("frmPrincipal_tsmiActualizacaoVideo");
            tsmiRenovarSessao.Text = LanguageManager.T("frmPrincipal_tsmiRenovarSessao");
            cambiToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_cambiToolStripMenuItem");
            tsmiComunidade.Text = LanguageManager.T("frmPrincipal_tsmiComunidade");
            tsmiNovaAtualizacao2.Text = LanguageManager.T("frmPrincipal_tsmiNovaAtualizacao2");

            tsmiControle.Text = LanguageManager.T("frmPrincipal_tsmiControle");
            envioDePulsoToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_envioDePulsoToolStripMenuItem");
            tsmiPulsoFecharTodasIntancias.Text = LanguageManager.T("frmPrincipal_tsmiPulsoFecharTodasIntancias");

            ferramentasToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_ferramentasToolStripMenuItem");
            tsmiEncontrarPorta.Text = LanguageManager.T("frmPrincipal_tsmiEncontrarPorta");
            tsmiEncontrarIP.Text = LanguageManager.T("frmPrincipal_tsmiEncontrarIP");
            ioTToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_ioTToolStripMenuItem");
            tsmiNovoDispositivo2.Text = LanguageManager.T("frmPrincipal_tsmiNovoDispositivo2");

            solicitacionToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_solicitacionToolStripMenuItem");
            cotizacionToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_cotizacionToolStripMenuItem");
            cotizacionExternaToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_cotizacionExternaToolStripMenuItem");
            ordenDeCompraToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_ordenDeCompraToolStripMenuItem");
            fabricaccionExternaToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_fabricaccionExternaToolStripMenuItem");
            liberaccionDeModeloToolStripMenuItem.Text = LanguageManager.T("frmPrincipal_liberaccionDeModeloToolStripMenuItem");
            toolStripLabel2.Text = LanguageManager.T("frmPrincipal_toolStripLabel2");

            // The version labels do not come from LanguageManager. They are read again from
            // generalClass on every language change. The status-strip label gets
            // getAtualVersaoDisponivel, while lblVersaoSoftware gets getUltimaVersaoDisponivel.
            tsllblVersaoSoftware.Text = generalClass.getAtualVersaoDisponivel();
            lblVersaoSoftware.Text = generalClass.getUltimaVersaoDisponivel();
        }

        /// <summary>
        /// Each language item carries its language code as a string in Tag. Entries that are not
        /// ToolStripMenuItem, such as separators, fail the as-cast and are left alone. An item
        /// whose Tag is null or not a string compares unequal and is unchecked. Example: with
        /// IdiomaAtual "es" and items tagged "pt", "ES" and "en", only the "ES" item is checked,
        /// because the comparison ignores case.
        /// </summary>
        private void MarcarIdiomaSelecionado()
        {
            foreach (ToolStripItem item in tsmiIdioma.DropDownItems)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem != null)
                {
                    menuItem.Checked = string.Equals(menuItem.Tag as string, LanguageManager.IdiomaAtual, StringComparison.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// One handler is shared by all language items, and the clicked item arrives as sender.
        /// </summary>
        private void tsmiIdioma_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
            {
                return;
            }

            string idioma = menuItem.Tag as string;
            // An empty Tag or the language already in use ends the click with no change. Example:
            // while "pt" is current, clicking an item tagged "PT" does nothing, because the check
            // ignores case as MarcarIdiomaSelecionado does.
            if (string.IsNullOrEmpty(idioma) || string.Equals(idioma, LanguageManager.IdiomaAtual, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // The switch itself is delegated to LanguageManager. This handler does not touch the
            // form's texts or checkmarks directly.
            LanguageManager.AplicarIdioma(idioma);
        }

        /// <summary>
        /// Every click creates a new modeless video window, so repeated clicks open several copies.
        /// </summary>
        private void tsmiActualizacaoVideo_Click(object sender, EventArgs e)
        {
            LANLENOR.Visual.videoAtualizacao.frmVideoAtualizacao tela =
                new LANLENOR.Visual.videoAtualizacao.frmVideoAtualizacao();
            tela.Show();
        }

        /// <summary>
        /// formMode is fixed at 3, so the switch always takes case 3: cell double-click is turned
        /// off and the form opens modeless. The same pattern, with the same fixed value, is
        /// repeated in the permission, access-point, user, database, FTP and label-name handlers
        /// below.
        /// </summary>
        private void tsmiPermissaoDoSistema_Click(object sender, EventArgs e)
        {
            // The value selects the branch: 1 shows the form as it is, 2 first copies
            // isSendCellValues into SendCellValuesToParent, and 3 disables ExecuteCellDoubleClick
            // before showing.
            int formMode = 3;
            bool isSendCellValues = false;
            frmNivelAcesso formCadastro = new frmNivelAcesso();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        private void tsmiPermissaoPorFuncao_Click(object sender, EventArgs e)
        {
            int formMode = 3;
            bool isSendCellValues = false;
            frmPermissaoPorPosto formCadastro = new frmPermissaoPorPosto();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        private void tsmiPostoDeAcesso_Click(object sender, EventArgs e)
        {
            int formMode = 3;
            bool isSendCellValues = false;
            frmPostoAcesso formCadastro = new frmPostoAcesso();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        /// <summary>
        /// If FecharTudo returns false, the application stays open and nothing else happens.
        /// Application.Exit is reached only after the device windows agree to close.
        /// </summary>
        private void tsmiSairTelaPrincipal_Click(object sender, EventArgs e)
        {
            if (!JanelasDispositivo.FecharTudo())
            {
                return;
            }

            Application.Exit();
        }

        /// <summary>
        /// Uses the same FecharTudo check as exit, then Application.Restart shuts the process down
        /// and starts a new instance in its place.
        /// </summary>
        private void tsmiTrocarUsuario_Click(object sender, EventArgs e)
        {
            if (!JanelasDispositivo.FecharTudo())
            {
                return;
            }

            Application.Restart();
        }

        private void tsmiPermDoSistema_Click(object sender, EventArgs e)
        {
            int formMode = 3;
            bool isSendCellValues = false;
            frmPermissaoSistema formCadastro = new frmPermissaoSistema();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        private void tsmiRBAC_Click(object sender, EventArgs e)
        {
        }

        private void tsmiUsuario_Click(object sender, EventArgs e)
        {
            int formMode = 3;
            bool isSendCellValues = false;
            frmUsuarioSimples formCadastro = new frmUsuarioSimples();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        private void tsmiBaseDeDado_Click(object sender, EventArgs e)
        {
            int formMode = 3;
            bool isSendCellValues = false;
            frmSetupBancoDados formCadastro = new frmSetupBancoDados();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        private void tsmiFTP_Click(object sender, EventArgs e)
        {
            int formMode = 3;
            bool isSendCellValues = false;
            frmSetupFTP formCadastro = new frmSetupFTP();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        private void tsmiNomeCodRef_Click(object sender, EventArgs e)
        {
            int formMode = 3;
            bool isSendCellValues = false;
            frmConfiguraNomeLableCodProd formCadastro = new frmConfiguraNomeLableCodProd();

            switch (formMode)
            {
                case 1:
                    formCadastro.Show();
                    break;

                case 2:
                    formCadastro.SendCellValuesToParent = isSendCellValues;
                    formCadastro.Show();
                    break;

                case 3:
                    formCadastro.ExecuteCellDoubleClick = false;
                    formCadastro.Show();
                    break;
            }
        }

        private void tsmiPulsoFecharTodasIntancias_Click(object sender, EventArgs e)
        {
            // The pulse is sent to the control host of the settings (ControleHost) on a fixed
            // port; the menu item takes no input.
            EnviarComandoDeEncerramento(System.Configuration.ConfigurationManager.AppSettings["ControleHost"], 8083);
        }

        /// <summary>
        /// Connects synchronously, so the UI thread waits until the connection succeeds or fails.
        /// It then writes the command, and the using blocks close the stream and the socket. No
        /// reply is read. A missing ControleHost setting gives a null host, and TcpClient rejects
        /// that with an exception. That exception, a refused connection or an out-of-range port all
        /// land in the catch and are shown through ErroHelper.Mostrar.
        /// </summary>
        public void EnviarComandoDeEncerramento(string enderecoIP, int porta)
        {
            try
            {
                using (TcpClient cliente = new TcpClient(enderecoIP, porta))
                using (NetworkStream stream = cliente.GetStream())
                {
                    // ASCII turns the 8-character word into exactly 8 bytes, one per character,
                    // with no terminator or length prefix.
                    byte[] comando = Encoding.ASCII.GetBytes("encerrar");
                    stream.Write(comando, 0, comando.Length);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao enviar comando");
            }
        }

        private void tsmiEncontrarPorta_Click(object sender, EventArgs e)
        {
            EncontrarEabrirPortaDisponivel();
        }

        /// <summary>
        /// Tries ports from 1025 upward, binding a TcpListener on all interfaces. The first port
        /// whose Start succeeds is written to lblPorta. A failure for any reason moves on to the
        /// next number. Example: if 1025 and 1026 are taken, both Start calls throw and the label
        /// shows 1027. The loop stops below 65535, so the highest port tried is 65534. The scan
        /// runs on the UI thread.
        /// </summary>
        private void EncontrarEabrirPortaDisponivel()
        {
            int portaAtual = 1025;
            while (portaAtual < 65535)
            {
                TcpListener listener = null;
                try
                {
                    listener = new TcpListener(System.Net.IPAddress.Any, portaAtual);
                    listener.Start();
                    lblPorta.Text = portaAtual.ToString();
                    // The finally block still runs after this return and stops the listener. The
                    // port is reported but no longer held open once the method ends.
                    return;
                }
                catch
                {
                    portaAtual++;
                }
                finally
                {
                    // listener stays null when the TcpListener constructor itself threw, hence the
                    // null-conditional call.
                    listener?.Stop();
                }
            }
            // Reached only when every port from 1025 to 65534 failed to start.
            lblPorta.Text = "Nenhuma porta disponível encontrada.";
        }

        private void tsmiEncontrarIP_Click(object sender, EventArgs e)
        {
            lblip.Text = ObterEnderecoIPLocal();
        }

        /// <summary>
        /// Resolves this machine's own host name through DNS and returns the first IPv4
        /// (InterNetwork) address in the order the resolver lists them. IPv6 entries are skipped.
        /// If no IPv4 address exists, a fixed English message is returned in place of an address,
        /// so callers always get a string. A DNS failure is not caught here and reaches the caller.
        /// </summary>
        internal static string ObterEnderecoIPLocal()
        {
            foreach (System.Net.IPAddress ip in System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return "Local IP Address Not Found!";
        }

        /// <summary>
        /// Opens the purchase-order form modeless with cell double-click disabled.
        /// tsmiOrdemDeCompra2_Click opens the same form class modally with its default settings.
        /// </summary>
        private void tsmiOrdemDeCompra_Click(object sender, EventArgs e)
        {
            frmOrdemCompra formCadastro = new frmOrdemCompra();
            formCadastro.ExecuteCellDoubleClick = false;
            formCadastro.Show();
        }

        /// <summary>
        /// Both MQTT test handlers do the same thing: each opens a new frmMQTT modally and blocks
        /// the main window until it closes.
        /// </summary>
        private void tsmiFrmMQTT_teste_1_Click(object sender, EventArgs e)
        {
            frmMQTT Broker = new frmMQTT();
            Broker.ShowDialog();
        }

        private void tsmiFrmMQTT_teste_2_Click(object sender, EventArgs e)
        {
            frmMQTT Broker = new frmMQTT();
            Broker.ShowDialog();
        }

        private void tsmiNovoDispositivo_Click(object sender, EventArgs e)
{
    // Passes a factory instead of a ready form, which leaves construction to
    // JanelasDispositivo.AbrirRegistro. An empty string is used as the record key.
    LANLENOR.Class.JanelasDispositivo.AbrirRegistro(string.Empty, () => new frmCadastroNovoDispositivo());
}

        private void tsmiOrdemDeCompra2_Click(object sender, EventArgs e)
        {
            frmOrdemCompra formCadastro = new frmOrdemCompra();
            formCadastro.ShowDialog();
        }

        /// <summary>
        /// Opened with ShowDialog, so the main window is blocked until the channel calculation
        /// window closes. The introduction video below behaves the same way.
        /// </summary>
        private void calculosDeCanaisToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmCalculoCanal formCadastro = new frmCalculoCanal();
            formCadastro.ShowDialog();
        }

        private void introduccionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LANLENOR.Visual.videoPrincipal.frmVideoPrincipal formCadastro = new LANLENOR.Visual.videoPrincipal.frmVideoPrincipal();
            formCadastro.ShowDialog();
        }

        /// <summary>
        /// Same as the purchase-order entry: a new modeless instance with cell double-click turned
        /// off. The budget form follows the same steps.
        /// </summary>
        private void tsmiProdutosPorOrdemDeCompra_Click(object sender, EventArgs e)
        {
            frmProdutoOrdemCompra formCadastro = new frmProdutoOrdemCompra();
            formCadastro.ExecuteCellDoubleClick = false;
            formCadastro.Show();
        }

        private void tsmiOrcamento_Click(object sender, EventArgs e)
        {
            frmOrcamento formCadastro = new frmOrcamento();
            formCadastro.ExecuteCellDoubleClick = false;
            formCadastro.Show();
        }

        /// <summary>
        /// The currency, incoterm, unit, country and supplier forms all open modeless with default
        /// settings, a new instance per click.
        /// </summary>
        private void tsmiMoeda_Click(object sender, EventArgs e)
        {
            frmMoeda formCadastro = new frmMoeda();
            formCadastro.Show();
        }

        private void tsmiIncoterm_Click(object sender, EventArgs e)
        {
            frmIncoterm formCadastro = new frmIncoterm();
            formCadastro.Show();
        }

        private void tsmiUnidade_Click(object sender, EventArgs e)
        {
            frmUnidade formCadastro = new frmUnidade();
            formCadastro.Show();
        }

        private void tsmiPais_Click(object sender, EventArgs e)
        {
            frmPais formCadastro = new frmPais();
            formCadastro.Show();
        }

        private void tsmiFornecedores_Click(object sender, EventArgs e)
        {
            frmFornecedor formCadastro = new frmFornecedor();
            formCadastro.Show();
        }

        /// <summary>
        /// Registers the saved-file compatibility first, then assigns ServicosGantt.Atual, and only
        /// then constructs the chart form. A new host object replaces the previous one on every
        /// click, including for any Gantt windows already open.
        /// </summary>
        private void tsmiGanttChart_Click(object sender, EventArgs e)
        {
            Braincase.GanttChart.CompatibilidadeArquivosSalvos.Registrar();

            Braincase.GanttChart.ServicosGantt.Atual = new LANLENOR.Class.ServicosHospedeiroGantt();

            Braincase.GanttChart.frmGraficoGantt formCadastro = new Braincase.GanttChart.frmGraficoGantt();
            formCadastro.Show();
        }

        private void tsmiTarefaCronograma_Click(object sender, EventArgs e)
        {
            frmTarefaCronograma formCadastro = new frmTarefaCronograma();
            formCadastro.Show();
        }

        private void tsmi8SIM_Click(object sender, EventArgs e)
		{
			try
			{
                // Ensure runs before the WPF window is constructed. Any exception from either step
                // is reported through ErroHelper.Mostrar and does not escape the click.
                LANLENOR.Infrastructure.WpfHost.Ensure();

                _8SIM.MainWindow formCadastro = new _8SIM.MainWindow();
                formCadastro.Show();
            }
			catch (Exception ex)
			{
                ErroHelper.Mostrar(ex, "Falha ao abrir o 8SIM");
            }
        }

        private void tsmi4XCAD_Click(object sender, EventArgs e)
		{
			try
			{
                // The host services are assigned before AbrirOuAtivar is called, and a fresh
                // instance replaces the previous one on each click. The session this opens is the
                // same XCadSessao.Atual that AvisarIdioma4XCad later reads to pass on language
                // changes.
                _4XCAD.Servicos4XCad.Atual = new LANLENOR.Class.ServicosHospedeiro4XCad();
				_4XCAD.XCadSessao.AbrirOuAtivar(null);
            }
			catch (Exception ex)
			{
                ErroHelper.Mostrar(ex, "Falha ao abrir o 4XCAD");
            }
        }
	}
}
