/*
 * Tests the currency, supplier and supplier sub-record screens, mostly through their forms and in
 * two tests by calling the data classes directly. Each form test shows the form and lets pending
 * work run with Tela.Processar, fills fields found by name, and registers the dialog answer with
 * Responder before pressing a toolbar button. It then checks the database with Tela.Escalar.
 * Nested forms opened by a button (the currency picker and certifications) are handled by an
 * AoAbrir callback, registered before the click that opens them. Seeded rows carry the fixture's
 * company and login.
 */
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P3
{
    public class FornecedorTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public FornecedorTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
        }

        /// <summary>
        /// Inserts an active, non-deleted currency for the fixture's company and login and returns
        /// its id through RETURNING. The supplier test expects the currency picker to list this
        /// currency.
        /// </summary>
        private int NovaMoeda(string codigo)
        {
            return (int)Tela.Escalar("INSERT INTO moeda (mo_codigo, mo_nome, mo_ativo, mo_excluir, mo_fk_id_empresa, mo_fk_id_login_password) " +
                "VALUES (@c, 'Moeda de teste', 1, 0, @e, @u) RETURNING id_moeda", ("@c", codigo), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
        }

        [Fact]
        public void AdicionaMoedaPeloMenuDoSistema()
        {
            using (var tela = new Tela())
            {
                var form = new frmMoeda();
                form.Show();
                Tela.Processar();
                // Removes spaces and cuts the code to its first 10 characters. Substring(0, 10)
                // requires Unico to yield at least 10 non-space characters.
                string codigo = Tela.Unico("M").Replace(" ", "").Substring(0, 10);
                Tela.Campo<TextBox>(form, "txtCodigo").Text = codigo;
                Tela.Campo<TextBox>(form, "txtNome").Text = "Moeda nova";
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                // Scoping the count to the company keeps rows from other companies out of it.
                // Exactly one row proves the add ran once.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM moeda WHERE mo_codigo = @c AND mo_fk_id_empresa = @e", ("@c", codigo), ("@e", mSessao.IdEmpresa)));
                // Assumes the second grid column holds the currency code.
                Assert.Contains(Tela.Campo<DataGridView>(form, "dgvDatos").Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[1].Value == codigo);
            }
        }

        [Fact]
        public void AdicionaFornecedorComMoedaEscolhidaNoSeletorECertificacao()
        {
            // Cut to 8 characters, with the same length requirement as in the test above.
            string codigoMoeda = Tela.Unico("F").Replace(" ", "").Substring(0, 8);
            int idMoeda = NovaMoeda(codigoMoeda);
            string razao = Tela.Unico("FORNECEDOR");
            using (var tela = new Tela())
            {
                var form = new frmFornecedor();
                form.Show();
                Tela.Processar();
                Tela.Campo<TextBox>(form, "txtRazaoSocial").Text = razao;
                Tela.Campo<CheckBox>(form, "chkProvisorio").Checked = true;
                // The callback is registered before btnMoeda is clicked, because the picker opens
                // during that click. Double-clicking the row whose second cell is the new code is
                // how the picker makes its choice.
                tela.AoAbrir<frmMoeda>(seletor =>
                    Tela.DuploClique(Tela.Campo<DataGridView>(seletor, "dgvDatos"), r => (string)r.Cells[1].Value == codigoMoeda));
                Tela.Campo<Button>(form, "btnMoeda").PerformClick();
                Assert.Equal(codigoMoeda, Tela.Campo<TextBox>(form, "txtMoeda").Text);

                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                // Filtering by both name and currency id proves the currency chosen in the picker
                // reached the saved supplier row.
                object idFornecedor = Tela.Escalar("SELECT id_fornecedor FROM fornecedor WHERE for_razao_social = @r AND for_fk_id_moeda = @m", ("@r", razao), ("@m", idMoeda));
                Assert.NotNull(idFornecedor);

                // Certificações do fornecedor escolhido na grade.
                var fornecedores = Tela.Campo<DataGridView>(form, "dgvDatos");
                // Matches the new name in any cell, so the test does not depend on which column
                // shows it.
                System.Func<DataGridViewRow, bool> linhaDoFornecedor = r => r.Cells.Cast<DataGridViewCell>().Any(c => Equals(c.Value, razao));
                // Waits until the grid lists the new supplier, because it may appear only after
                // the grid reloads.
                Tela.Esperar(() => fornecedores.Rows.Cast<DataGridViewRow>().Any(linhaDoFornecedor));
                Tela.ClicarLinha(fornecedores, linhaDoFornecedor);
                tela.AoAbrir<frmFornecedorCertificacao>(cert =>
                {
                    Tela.Campo<TextBox>(cert, "txtTipo").Text = "ISO 9001";
                    Tela.Campo<TextBox>(cert, "txtNumero").Text = "123";
                    var validade = Tela.Campo<DateTimePicker>(cert, "dtpValidade");
                    // Yesterday's date makes the certificate already expired. Checked is set so
                    // the picker's date is taken as filled in.
                    validade.Value = System.DateTime.Today.AddDays(-1);
                    validade.Checked = true;
                    tela.Responder(DialogResult.Yes);
                    Tela.Campo<ToolStripButton>(cert, "tsbAdicinar").PerformClick();
                    // Validade vencida: o estado calculado pela consulta aparece na grade.
                    var grade = Tela.Campo<DataGridView>(cert, "dgvDatos");
                    // The supplier is new, so the certificate just added is the grid's only row
                    // and sits at index 0.
                    Assert.Equal(frmFornecedorCertificacao.RotuloEstadoValidade("vencida"), grade.Rows[0].Cells["fce_estado_validade"].Value);
                    cert.Close();
                });
                Tela.Campo<Button>(form, "btnCertificacoes").PerformClick();
                // Exactly one active ISO 9001 row for this supplier shows the certification form
                // saved once.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM fornecedor_certificacao WHERE fce_fk_id_fornecedor = @f AND fce_tipo = 'ISO 9001' AND fce_situacao = 'ativa'",
                    ("@f", idFornecedor)));
            }
        }

        /// <summary>
        /// Saves a supplier, selects it, clears the fields, types a different name and presses
        /// Alterar. The row chosen before clearing must keep its original name.
        /// </summary>
        [Fact]
        public void ComOsCamposLimposAlterarNaoMudaOFornecedorEscolhidoAntes()
        {
            string razao = Tela.Unico("ESCOLHIDO ANTES");
            using (var tela = new Tela())
            {
                var form = new frmFornecedor();
                form.Show();
                Tela.Processar();
                Tela.Campo<TextBox>(form, "txtRazaoSocial").Text = razao;
                Tela.Campo<CheckBox>(form, "chkProvisorio").Checked = true;
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAdicinar").PerformClick();
                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), r => r.Cells.Cast<DataGridViewCell>().Any(c => Equals(c.Value, razao)));
                Tela.Campo<ToolStripButton>(form, "tsbClearUpload").PerformClick();
                Tela.Campo<TextBox>(form, "txtRazaoSocial").Text = Tela.Unico("DIGITADO");
                Tela.Campo<CheckBox>(form, "chkProvisorio").Checked = true;
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(form, "tsbAlterar").PerformClick();
                // The original name must still be there exactly once; a count of 0 would mean the
                // cleared form overwrote the earlier selection.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM fornecedor WHERE for_razao_social = @r", ("@r", razao)));
            }
        }

        [Fact]
        public void ContaBancariaMostraATraducaoDaEmpresaQuandoOPaisTemTambemATraducaoGlobal()
        {
            string cultura = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            // The invariant culture has an empty Name, so en-US is used instead to give the
            // translation rows a real culture.
            if (string.IsNullOrEmpty(cultura)) cultura = "en-US";
            int idPais = (int)Tela.Escalar("INSERT INTO pais (pai_nome, pai_iso2, pai_ativo, pai_excluir, pai_fk_id_empresa) VALUES ('PAIS BASE', 'ZZ', 1, 0, @e) RETURNING id_pais",
                ("@e", mSessao.IdEmpresa));
            // Adds two translations for the same country and culture: one under company 0 and one
            // under the fixture's company. The asserts expect the company's own row to be shown.
            Tela.Escalar("INSERT INTO pais_traducao (ptr_fk_id_pais, ptr_cultura, ptr_nome, ptr_excluir, ptr_fk_id_empresa) VALUES (@p, @c, 'GLOBAL', 0, 0), (@p, @c, 'DA EMPRESA', 0, @e)",
                ("@p", idPais), ("@c", cultura), ("@e", mSessao.IdEmpresa));
            // The supplier and currency ids are 0. Only the bank's country is used by the lookup
            // under test.
            int idConta = (int)Tela.Escalar("INSERT INTO fornecedor_banco (fba_fk_id_fornecedor, fba_banco_nome, fba_fk_id_pais_banco, fba_fk_id_moeda, fba_principal, fba_ativo, fba_excluir, fba_fk_id_empresa) " +
                "VALUES (0, 'BANCO', @p, 0, 0, 1, 0, @e) RETURNING id_fornecedor_banco", ("@p", idPais), ("@e", mSessao.IdEmpresa));
            using (new Tela())
            {
                var conta = new classTblFornecedorBancoCad().consultarFornecedorBancoPorId(idConta);
                // The null-conditional lets a missing account fail this assert with null instead
                // of throwing.
                Assert.Equal("DA EMPRESA", conta?.fba_pais_nome);
                // Mesma subconsulta no cadastro de países.
                Assert.Contains(new classTblPaisCad().consultaGetSetGlobalPaginado("ZZ", 100, 0), p => p.id_pais == idPais && p.pai_nome_exibicao == "DA EMPRESA");
            }
        }

        [Fact]
        public void EnderecoIgualAoDeOutroFornecedorNaoEhDuplicado()
        {
            string endereco = Tela.Unico("RUA");
            Tela.Escalar("INSERT INTO fornecedor_endereco (fen_fk_id_fornecedor, fen_endereco, fen_ativo, fen_excluir, fen_fk_id_empresa) VALUES (1, @n, 1, 0, @e)",
                ("@n", endereco), ("@e", mSessao.IdEmpresa));
            // The same address text is a duplicate only for the supplier that owns it. It returns
            // true for supplier 1 and false for supplier 2, even though the row is active for the
            // company.
            Assert.True(new classTblFornecedorEnderecoCad { _idFornecedorDono = 1 }.fa_VerificaDuplicadoFornecedorEnderecoAtivo(0, endereco));
            Assert.False(new classTblFornecedorEnderecoCad { _idFornecedorDono = 2 }.fa_VerificaDuplicadoFornecedorEnderecoAtivo(0, endereco));
        }
    }
}
