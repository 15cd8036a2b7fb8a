/*
 * Tests the setups screen on setup rows inserted straight into the database. One test takes a
 * setup through rename, soft delete, recovery and permanent deletion, reading the row's columns
 * after each write. The other opens the screen as a dialog and checks that Enter on a setup
 * without parameters hands that setup to the ClientSelected event. All steps run under
 * Roteiro.Rodar, and each toolbar button's confirmation is answered Yes by queueing the answer
 * just before the click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P6
{
    public class SetupDispositivoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public SetupDispositivoTests(SessaoTeste sessao) { mSessao = sessao; }

        /// <summary>
        /// Doubled braces are literal braces for string.Format. {0} is the parameter id and {1}
        /// fills both "p" and "nome"; for example, (2, "param_2") gives {"id":2,"p":"param_2",...}.
        /// </summary>
        private const string Definicao =
            "{{\"id\":{0},\"p\":\"{1}\",\"cat\":5,\"nome\":\"{1}\",\"tipo\":\"int\",\"acesso\":\"rw\",\"papel\":\"reader\",\"remoto\":true}}";

        /// <summary>A setup as the reader screen's "Guardar setup" leaves it: header and (two unless told) parameters.</summary>
        private int NovoSetup(string nome, int parametros = 2)
        {
            // RETURNING makes ExecuteScalar yield the new header id. The values bind to @p0, @p1
            // and @p2 in the order given: the name, the session's company and its user.
            int id = Convert.ToInt32(Roteiro.Valor(
                "INSERT INTO setup_dispositivo (sd_tipo, sd_nome, sd_device_id, sd_apelido, sd_firmware, sd_perfil, sd_idioma, sd_fk_id_company, sd_id_usuario) " +
                "VALUES (0, @p0, 1001, 'Leitor', '4X 2.3.0', 'reader', 'pt', @p1, @p2) RETURNING id_setup_dispositivo",
                nome, mSessao.IdEmpresa, mSessao.IdLoginPassword));
            // Items are numbered 1..parametros in sdi_sequencia, each with key param_i. Passing
            // parametros 0 inserts none.
            for (int i = 1; i <= parametros; i++)
                Roteiro.Valor("INSERT INTO setup_dispositivo_item (sdi_fk_id_setup_dispositivo, sdi_sequencia, sdi_chave, sdi_valor, sdi_texto, sdi_id_categoria, sdi_categoria, sdi_definicao) " +
                    "VALUES (@p0, @p1, @p2, '3', '3', 5, 'Envio', @p3)", id, i, "param_" + i, string.Format(Definicao, i, "param_" + i));
            return id;
        }

        /// <summary>
        /// Returns false until the grid has loaded the row, so as a step it polls. When it finds
        /// the row it makes that row current.
        /// </summary>
        private static bool Selecionar(Form tela, int id)
        {
            DataGridView lista = Roteiro.Campo<DataGridView>(tela, "dgvDatos");
            DataGridViewRow linha = lista.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => r.Tag is SetupDispositivo s && s.Id == id);
            if (linha == null) return false;
            lista.CurrentCell = linha.Cells[0];
            return true;
        }

        /// <summary>Clicks the button once the screen has finished its last write and enabled it.</summary>
        private static bool Clicar(Form tela, string botao)
        {
            ToolStripButton item = Roteiro.Campo<ToolStripButton>(tela, botao);
            // A disabled button returns false, so the step retries until the screen has finished
            // its last write.
            if (!item.Enabled) return false;
            // Yes is queued before the click so that Roteiro answers the confirmation the click
            // opens.
            Roteiro.Responder(DialogResult.Yes);
            item.PerformClick();
            return true;
        }

        [Fact]
        public void ListaMostraParametrosRenomeiaExcluiRecuperaEApaga()
        {
            mSessao.Aplicar();
            string nome = "Setup " + Guid.NewGuid().ToString("N").Substring(0, 8);
            int id = NovoSetup(nome);
            frmSetupDispositivo tela = null;
            // Reads one column of this setup's row. It yields null once the row is gone, because
            // ExecuteScalar returns null when there are no rows.
            Func<string, object> coluna = c => Roteiro.Valor("SELECT " + c + " FROM setup_dispositivo WHERE id_setup_dispositivo = @p0", id);
            Roteiro.Rodar(() => { tela = new frmSetupDispositivo(); tela.Show(); },
                () => Selecionar(tela, id),
                () => Roteiro.Campo<DataGridView>(tela, "dgvParametros").Rows.Cast<DataGridViewRow>().Count(r => r.Tag is ParametroCatalogo) == 2,
                () => { Roteiro.Campo<TextBox>(tela, "txtNome").Text = nome + " novo"; return Clicar(tela, "tsbAlterar"); },
                () => Equals(coluna("sd_nome"), nome + " novo") && Selecionar(tela, id),
                () => Clicar(tela, "tsbExcluir"),
                () => Equals(coluna("sd_excluir"), 1) && Selecionar(tela, id),
                () => Clicar(tela, "tsbRecuperarExcluido"),
                () => Equals(coluna("sd_excluir"), 0) && Selecionar(tela, id),
                () => Clicar(tela, "tsbExcluirPerm"),
                () => coluna("sd_nome") == null,
                () => { tela.Close(); return true; });
            // The permanent delete must also remove the items. COUNT(*) is 64-bit, hence 0L.
            Assert.Equal(0L, Roteiro.Valor("SELECT COUNT(*) FROM setup_dispositivo_item WHERE sdi_fk_id_setup_dispositivo = @p0", id));
            Assert.Equal(0, Roteiro.SemResposta);
        }

        [Fact]
        public void ApoioDevolveSetupSemParametrosJaCarregado()
        {
            mSessao.Aplicar();
            int id = NovoSetup("Setup " + Guid.NewGuid().ToString("N").Substring(0, 8), 0);
            SetupDispositivo escolhido = null;
            // FiltroTipo 0 matches the sd_tipo 0 that NovoSetup inserts.
            using (var tela = new frmSetupDispositivo { ChildFormOpacity = 1.0, FiltroTipo = 0 })
            {
                tela.ClientSelected += (s, e) => escolhido = e.Setup;
                DataGridView lista = Roteiro.Campo<DataGridView>(tela, "dgvDatos");
                // ShowDialog blocks inside the opener. Rodar's timers keep firing in its modal
                // loop, so the steps run while the dialog is open.
                Roteiro.Rodar(() => tela.ShowDialog(),
                    () => Selecionar(tela, id),
                    () => Roteiro.Campo<Dictionary<int, List<ItemSetupDispositivo>>>(tela, "mItensPorSetup").ContainsKey(id),
                    () => true,
                    () => { Roteiro.Chamar(tela, "AoTeclarNaLista", lista, new KeyEventArgs(Keys.Return)); return true; },
                    () => !tela.Visible);
            }
            // If the event never fired, escolhido is null and Equal compares id with null, so the
            // test fails.
            Assert.Equal(id, escolhido?.Id);
        }
    }
}
