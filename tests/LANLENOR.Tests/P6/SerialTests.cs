using System;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P6
{
    public class SerialTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public SerialTests(SessaoTeste sessao) { mSessao = sessao; }

        /// <summary>
        /// The registration screen finds the receiver's port by what it sends, lists the reader it
        /// hears with RSSI/SNR, links it to the record (Enter on the row) and sends a typed command.
        /// </summary>
        [Fact]
        public void EncontraOReceptorListaOLeitorVinculaEEnviaComando()
        {
            mSessao.Aplicar();
            using (var dispositivo = new DispositivoUsb())
            {
                frmCadastroNovoDispositivo tela = null;
                DataGridView disponiveis = null;
                DataGridViewRow linha = null;
                Roteiro.Rodar(() => CadastroDispositivoTests.Abrir(() => new frmCadastroNovoDispositivo()),
                    () => (tela = Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && tela.Visible,
                    () =>
                    {
                        disponiveis = Roteiro.Campo<DataGridView>(tela, "dgvDispositivosDisponiveis");
                        linha = disponiveis.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => Equals(r.Cells["device_id"].Value, "1001"));
                        return linha != null;
                    },
                    () =>
                    {
                        Assert.Equal(dispositivo.Porta, tela.PortaAtual);
                        Assert.Equal("-71", linha.Cells["rssi_dbm"].Value);
                        disponiveis.CurrentCell = linha.Cells["device_id"];
                        Roteiro.Chamar(tela, "DgvDispositivosDisponiveis_KeyDownConecta", disponiveis, new KeyEventArgs(Keys.Return));
                        Assert.Equal("1001", Roteiro.Campo<TextBox>(tela, "txtIdDispositivo").Text);
                        Roteiro.Campo<TextBox>(tela, "txtComandoSerial").Text = "SENSORES_LISTA";
                        Roteiro.Campo<Button>(tela, "btnEnviaComandoSerial").PerformClick();
                        return true;
                    },
                    () => Roteiro.Campo<TextBox>(tela, "txtComando").Text.Contains("SENSORES_LISTA")
                        && Roteiro.Campo<TextBox>(tela, "txtRecebeInfoCOM").Text.Contains("\"sensores_lista\""),
                    () =>
                    {
                        // The available-devices menu opens the gateway screen on this screen's port.
                        Roteiro.Campo<ToolStripMenuItem>(tela, "_mnuConfigurarGateway").PerformClick();
                        return true;
                    },
                    () => Roteiro.Janela<frmConfiguracaoGateway>() != null && Roteiro.Campo<int>(tela, "_sessoesConfiguracaoAbertas") == 1,
                    () => { Roteiro.Janela<frmConfiguracaoGateway>().Close(); return true; },
                    () => Roteiro.Campo<int>(tela, "_sessoesConfiguracaoAbertas") == 0,
                    () =>
                    {
                        // A double click on the calibration box opens the reader screen of the device on the record.
                        TextBox calibracao = Roteiro.Campo<TextBox>(tela, "txtCalibracao4X");
                        typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                            .Invoke(calibracao, new object[] { EventArgs.Empty });
                        return true;
                    },
                    () => Roteiro.Janela<frmConfiguracaoReader>() != null,
                    () => { Roteiro.Janela<frmConfiguracaoReader>().Close(); return true; },
                    () => { tela.Close(); return true; });
                Assert.Equal(0, Roteiro.SemResposta);
            }
        }

        /// <summary>
        /// "Guardar setup" on the gateway screen (opened from the registration screen's menu) saves
        /// the parameters read from the device under a name; "Usar setup" picks it in the setups window
        /// and previews it.
        /// </summary>
        [Fact]
        public void GuardaEUsaUmSetupDoGateway()
        {
            mSessao.Aplicar();
            string nome = "GW " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            int previas = 0;
            using (var dispositivo = new DispositivoUsb())
            {
                frmCadastroNovoDispositivo tela = null;
                frmConfiguracaoGateway gateway = null;
                ToolStripButton guardar = null, usar = null;
                Roteiro.Rodar(() => CadastroDispositivoTests.Abrir(() => new frmCadastroNovoDispositivo()),
                    () => (tela = Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && tela.PortaAberta,
                    () => { Roteiro.Campo<ToolStripMenuItem>(tela, "_mnuConfigurarGateway").PerformClick(); return true; },
                    () =>
                    {
                        gateway = Roteiro.Janela<frmConfiguracaoGateway>();
                        if (gateway == null) return false;
                        AcoesSetup4X acoes = Roteiro.Campo<AcoesSetup4X>(gateway, "mSetup4X");
                        guardar = acoes.BotaoGuardar;
                        usar = acoes.BotaoUsar;
                        return guardar.Enabled && guardar.Visible && !Roteiro.Campo<bool>(gateway, "_ocupado");
                    },
                    () =>
                    {
                        // The screen has read every parameter on opening: the setup is named straight away.
                        Roteiro.Responder((Func<Form, bool>)(dlg =>
                        {
                            if (!(dlg is dlgGuardarSetup)) return false;
                            Roteiro.Campo<TextBox>(dlg, "txtNome").Text = nome;
                            Roteiro.Campo<Button>(dlg, "btnConfirmar").PerformClick();
                            return true;
                        }));
                        guardar.PerformClick();
                        return true;
                    },
                    () => Roteiro.Valor("SELECT id_setup_dispositivo FROM setup_dispositivo WHERE sd_nome = @p0", nome) != null,
                    () =>
                    {
                        Roteiro.Responder((Func<Form, bool>)(setups => EscolherSetup(setups, nome)),
                            (Func<Form, bool>)(previa => { if (!(previa is dlgUsarSetup)) return false; previas++; previa.Close(); return true; }));
                        usar.PerformClick();
                        return true;
                    },
                    () => { gateway.Close(); tela.Close(); return true; });
            }
            Assert.Equal(1, previas);
            Assert.Equal((short)SetupDispositivo.TipoGateway, Roteiro.Valor("SELECT sd_tipo FROM setup_dispositivo WHERE sd_nome = @p0", nome));
            Assert.True(Convert.ToInt64(Roteiro.Valor("SELECT COUNT(*) FROM setup_dispositivo_item i JOIN setup_dispositivo s ON s.id_setup_dispositivo = i.sdi_fk_id_setup_dispositivo WHERE s.sd_nome = @p0", nome)) > 0);
        }

        /// <summary>Double-clicks the setup's row in the setups window opened as a picker.</summary>
        private static bool EscolherSetup(Form setups, string nome)
        {
            if (!(setups is frmSetupDispositivo)) return false;
            DataGridView lista = Roteiro.Campo<DataGridView>(setups, "dgvDatos");
            DataGridViewRow linha = lista.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag is SetupDispositivo s && s.Nome == nome);
            if (linha == null) return false;
            lista.CurrentCell = linha.Cells[0];
            Roteiro.Chamar(lista, "OnCellDoubleClick", new DataGridViewCellEventArgs(0, linha.Index));
            return true;
        }
    }
}