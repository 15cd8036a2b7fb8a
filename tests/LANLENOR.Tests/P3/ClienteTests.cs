/*
 * Tests the client screen frmCliente: adding and searching, permanent deletion blocked by links,
 * editing after the fields are cleared, recovering a deleted client under a new name, and the
 * client sheet's counts and recent movements. It also tests frmCliente as a picker opened from
 * frmAddDesenho, and that prototype's upload status and progress. Tests seed clients through
 * NovoCliente, open the screen through AbrirPeloMenu, pick rows with Selecionar or by id, queue
 * dialog answers on the Tela, then click toolbar buttons. Results are read back with SQL or from
 * the form's controls and fields.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual;
using Xunit;

namespace LANLENOR.Tests.P3
{
    /// <summary>
    /// xUnit hands the same SessaoTeste instance to every test in this class.
    /// </summary>
    public class ClienteTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public ClienteTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
        }

        /// <summary>
        /// The excluir value goes into cli_excluir. The recovery test passes 1 to seed a client
        /// that is already deleted, and the default 0 gives a live one. Returns cli_id_client.
        /// </summary>
        private int NovoCliente(string nome, int excluir = 0)
        {
            return (int)Tela.Escalar("INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) " +
                "VALUES (@n, 'UN', 1, @x, @e, @u) RETURNING cli_id_client", ("@n", nome), ("@x", excluir), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
        }

        // Como o menu Tecnico > Cliente abre a tela.
        private static frmCliente AbrirPeloMenu()
        {
            // Processar gets a larger argument here than elsewhere before the caller reads the
            // grid.
            var form = new frmCliente { ExecuteCellDoubleClick = false };
            form.Show();
            Tela.Processar(1000);
            return form;
        }

        /// <summary>
        /// Column 1 of the grid holds the client name and column 0 the id. The helper waits until
        /// the named row appears, then clicks it as the user would.
        /// </summary>
        private static void Selecionar(frmCliente form, string nome)
        {
            var grade = Tela.Campo<DataGridView>(form, "dgvDatos");
            Tela.Esperar(() => grade.Rows.Cast<DataGridViewRow>().Any(r => Equals(r.Cells[1].Value, nome)));
            Tela.ClicarLinha(grade, r => Equals(r.Cells[1].Value, nome));
        }

        /// <summary>
        /// Saving with no name must not store a client, so the first check counts rows by the
        /// unique unit. With a name, exactly one live row for the company must exist, and the
        /// search box must narrow the grid to that row alone.
        /// </summary>
        [Fact]
        public void CadastraClienteEEncontraPelaBusca()
        {
            string nome = Tela.Unico("CLIENTE");
            using (var tela = new Tela())
            {
                frmCliente form = AbrirPeloMenu();
                // Sem nome, adicionar nao grava o cliente.
                string unidade = Tela.Unico("UNIDADE");
                Tela.Campo<TextBox>(form, "txtUnidade").Text = unidade;
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                // PostgreSQL returns COUNT(*) as bigint, hence 0L.
                Assert.Equal(0L, Tela.Escalar("SELECT COUNT(*) FROM client WHERE cli_unidade = @u", ("@u", unidade)));

                Tela.Campo<TextBox>(form, "txtDescricao").Text = nome;
                Tela.Campo<TextBox>(form, "txtUnidade").Text = "UNIDADE 1";
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM client WHERE cli_nome = @n AND cli_fk_empresa = @e AND cli_excluir = 0",
                    ("@n", nome), ("@e", mSessao.IdEmpresa)));

                Tela.Campo<TextBox>(form, "txt_frmCliente_buscar").Text = nome;
                var grade = Tela.Campo<DataGridView>(form, "dgvDatos");
                Tela.Esperar(() => grade.Rows.Count == 1 && Equals(grade.Rows[0].Cells[1].Value, nome));
            }
        }

        /// <summary>
        /// While a codigo_produto row points at the client, permanent deletion leaves it in place.
        /// No Yes is queued for that first click. After the link is deleted and Yes is queued, the
        /// client row must be gone.
        /// </summary>
        [Fact]
        public void ExclusaoPermanenteSoPassaSemVinculos()
        {
            string nome = Tela.Unico("VINCULADO");
            int id = NovoCliente(nome);
            Tela.Escalar("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_fk_id_cliente, cp_fk_id_company, cp_ativo, cp_excluir) VALUES ('X', @c, @e, 1, 0)",
                ("@c", id), ("@e", mSessao.IdEmpresa));
            using (var tela = new Tela())
            {
                frmCliente form = AbrirPeloMenu();
                Selecionar(form, nome);
                Tela.Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick();
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM client WHERE cli_id_client = @c", ("@c", id)));

                Tela.Escalar("DELETE FROM codigo_produto WHERE cp_fk_id_cliente = @c", ("@c", id));
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbExcluirPerm").PerformClick();
                Assert.Equal(0L, Tela.Escalar("SELECT COUNT(*) FROM client WHERE cli_id_client = @c", ("@c", id)));
            }
        }

        /// <summary>
        /// Selecting a client, clearing the fields and then typing a new name must not rename the
        /// client chosen earlier when Alterar is clicked.
        /// </summary>
        [Fact]
        public void ComOsCamposLimposAlterarNaoMudaOClienteEscolhidoAntes()
        {
            string nome = Tela.Unico("ESCOLHIDO ANTES");
            int id = NovoCliente(nome);
            using (var tela = new Tela())
            {
                frmCliente form = AbrirPeloMenu();
                Selecionar(form, nome);
                Tela.Campo<ToolStripButton>(form, "tsbClearUpload").PerformClick();
                Tela.Campo<TextBox>(form, "txtDescricao").Text = Tela.Unico("DIGITADO");
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAlterar").PerformClick();
                Assert.Equal(nome, Tela.Escalar("SELECT cli_nome FROM client WHERE cli_id_client = @c", ("@c", id)));
            }
        }

        /// <summary>
        /// Two clients share one name, and the first is soft-deleted. The Yes answer and then the
        /// new name are queued, the name to be typed into the input box that recovery opens. The
        /// recovered id must come back live under the new name.
        /// </summary>
        [Fact]
        public void RecuperarClienteCujoNomeVoltouAUsoPedeOutroNome()
        {
            string nome = Tela.Unico("REPETIDO");
            int excluido = NovoCliente(nome, 1);
            NovoCliente(nome);
            string novoNome = Tela.Unico("RECUPERADO");
            using (var tela = new Tela())
            {
                frmCliente form = AbrirPeloMenu();
                var grade = Tela.Campo<DataGridView>(form, "dgvDatos");
                // Both rows show the same name, so the deleted one is found and clicked by its id
                // in column 0.
                Tela.Esperar(() => grade.Rows.Cast<DataGridViewRow>().Any(r => Equals(r.Cells[0].Value, excluido)));
                Tela.ClicarLinha(grade, r => Equals(r.Cells[0].Value, excluido));
                tela.Responder(DialogResult.Yes, novoNome);
                Tela.Campo<ToolStripButton>(form, "tsbRecuperarExcluido").PerformClick();
                Assert.Equal(novoNome, Tela.Escalar("SELECT cli_nome FROM client WHERE cli_id_client = @c AND cli_excluir = 0", ("@c", excluido)));
            }
        }

        /// <summary>
        /// AoAbrir registers the handler before the button click because frmCliente opens inside
        /// PerformClick. The handler double-clicks the named row, and the drawing screen must then
        /// show that client's name and id.
        /// </summary>
        [Fact]
        public void SeletorDeClienteDevolveOEscolhidoAoPrototipoDeDesenho()
        {
            string nome = Tela.Unico("ESCOLHIDO");
            int id = NovoCliente(nome);
            using (var tela = new Tela())
            {
                var desenho = new frmAddDesenho();
                desenho.Show();
                tela.AoAbrir<frmCliente>(seletor =>
                {
                    var grade = Tela.Campo<DataGridView>(seletor, "dgvDatos");
                    Tela.Esperar(() => grade.Rows.Cast<DataGridViewRow>().Any(r => Equals(r.Cells[1].Value, nome)));
                    Tela.DuploClique(grade, r => Equals(r.Cells[1].Value, nome));
                });
                Tela.Campo<Button>(desenho, "btnOpenFrmCliente").PerformClick();
                Assert.Equal(nome, Tela.Campo<TextBox>(desenho, "txtClientName").Text);
                Assert.Equal(id.ToString(), Tela.Campo<TextBox>(desenho, "txtIdentificadorCliente").Text);
            }
        }

        // Picks the file on the drawing prototype, lets the test change it (delete it), then sends it.
        private static frmAddDesenho EnviarPeloPrototipo(string conteudo, System.Action<string> antesDeEnviar = null)
        {
            string arquivo = Path.Combine(Path.GetTempPath(), Tela.Unico("desenho").Replace(" ", "_") + ".txt");
            File.WriteAllText(arquivo, conteudo);
            var desenho = new frmAddDesenho();
            desenho.Show();
            P5.Tela.Responder(() => Tela.Campo<Button>(desenho, "btnUpload_1").PerformClick(), P5.Tela.EscolherArquivo(arquivo));
            antesDeEnviar?.Invoke(arquivo);
            Tela.Campo<ToolStripButton>(desenho, "toolStrip_btn_send_upload").PerformClick();
            return desenho;
        }

        /// <summary>
        /// File.Delete runs after the file is picked but before it is sent, so the status label
        /// must come to start with "Upload failed".
        /// </summary>
        [Fact]
        public void PrototipoDeDesenhoAvisaQuandoOEnvioFalha()
        {
            using (new Tela())
            {
                var status = Tela.Campo<Label>(EnviarPeloPrototipo("desenho", File.Delete), "lbl_Status");
                Tela.Esperar(() => status.Text.StartsWith("Upload failed"));
            }
        }

        /// <summary>
        /// An empty file must still drive the progress bar to 100.
        /// </summary>
        [Fact]
        public void PrototipoDeDesenhoEnviaArquivoVazioAte100PorCento()
        {
            using (new Tela())
            {
                var barra = Tela.Campo<ProgressBar>(EnviarPeloPrototipo(""), "progressBar");
                Tela.Esperar(() => barra.Value == 100);
            }
        }

        /// <summary>
        /// One product code and one file are linked to the client. After selection, the link counts
        /// must add up to 2 and the movement list must hold both entries.
        /// </summary>
        [Fact]
        public void FichaContaOsVinculosEMostraOsMovimentosRecentesDoCliente()
        {
            string nome = Tela.Unico("FICHA");
            int id = NovoCliente(nome);
            Tela.Escalar("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_nome_produto, cp_fk_id_cliente, cp_fk_id_company, cp_fk_id_login_password, cp_ativo, cp_excluir, cp_data_criacao) " +
                "VALUES ('CP-1', 'PECA', @c, @e, @u, 1, 0, CURRENT_DATE)", ("@c", id), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            Tela.Escalar("INSERT INTO arquivo (arquivo_codigo_arquivo, arquivo_revisao, arquivo_fk_id_cliente, arquivo_ativo, arquivo_excluir, arquivo_stop_download, " +
                "arquivo_fk_id_company, arquivo_fk_id_login_senha) VALUES ('DES-1', 'A', @c, 1, 0, 0, @e, @u)", ("@c", id), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            using (var tela = new Tela())
            {
                frmCliente form = AbrirPeloMenu();
                Selecionar(form, nome);
                // While the counts array is still null, ?.Sum() yields null and null == 2 is
                // false, so Esperar keeps waiting instead of throwing.
                Tela.Esperar(() => Tela.Campo<long[]>(form, "mContagensVinculos4X")?.Sum() == 2
                    && Tela.Campo<System.Collections.Generic.List<MovimentoCliente4X>>(form, "mMovimentos4X").Count == 2);
                var movimentos = Tela.Campo<System.Collections.Generic.List<MovimentoCliente4X>>(form, "mMovimentos4X");
                Assert.Contains(movimentos, m => m.Tipo == TipoMovimentoCliente4X.Arquivo && m.Codigo == "DES-1");
                Assert.Contains(movimentos, m => m.Tipo == TipoMovimentoCliente4X.CodigoProduto && m.Codigo == "CP-1");
            }
        }
    }
}
