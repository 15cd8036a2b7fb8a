/*
 * Exercises the registry screens against the database. Each test seeds rows with Tela.Escalar,
 * using names from Tela.Unico, then drives a form through its text boxes, grid rows and toolbar
 * buttons, and checks the resulting rows with further queries. Answers to the form's prompts are
 * set with Responder before the click that raises them. A handler for a selector form is
 * registered with AoAbrir before the button or ShowDialog that opens that selector. The shared
 * SessaoTeste fixture supplies the company and login ids used in the inserts and filters.
 */
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P3
{
    /// <summary>Countries, supplier addresses and bank accounts, product families, materials, machine types and families, file types, units.</summary>
    public class RegistrosTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so Aplicar runs on the shared
        /// session before every test here.
        /// </summary>
        public RegistrosTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
        }

        /// <summary>
        /// Creates the form with its parameterless constructor, shows it and lets Tela.Processar
        /// run before the form is returned. Tests use it for screens that need no constructor
        /// arguments or property setup.
        /// </summary>
        private static T Abrir<T>() where T : Form, new()
        {
            var form = new T();
            form.Show();
            Tela.Processar(800);
            return form;
        }

        /// <summary>
        /// Builds a row predicate that compares the cell's text with the value's text, so values of
        /// different numeric types still match. For example, an int 42 cell and a long 42 id both
        /// become "42". Convert.ToString turns a null cell into an empty string.
        /// </summary>
        private static System.Func<DataGridViewRow, bool> Com(string coluna, object valor) =>
            r => System.Convert.ToString(r.Cells[coluna].Value) == System.Convert.ToString(valor);

        /// <summary>
        /// Seeds an active, non-deleted supplier under the session's company and login, with a
        /// unique corporate name. The (int) cast unboxes the returned id, so the scalar must come
        /// back as an Int32 or the cast throws InvalidCastException.
        /// </summary>
        private int NovoFornecedor()
        {
            return (int)Tela.Escalar("INSERT INTO fornecedor (for_razao_social, for_ativo, for_excluir, for_fk_id_empresa, for_fk_id_login_password) " +
                "VALUES (@r, 1, 0, @e, @u) RETURNING id_fornecedor", ("@r", Tela.Unico("FORN")), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
        }

        /// <summary>
        /// Finds the toolbar button by its control name and raises its click.
        /// </summary>
        private void Clicar(Form form, string botao) => Tela.Campo<ToolStripButton>(form, botao).PerformClick();

        [Fact]
        public void PaisCadastradoPeloMenuEhEscolhidoNoEnderecoDoFornecedor()
        {
            string pais = Tela.Unico("PAIS");
            int idFornecedor = NovoFornecedor();
            using (var tela = new Tela())
            {
                frmPais paises = Abrir<frmPais>();
                Tela.Campo<TextBox>(paises, "txtNome").Text = pais;
                Tela.Campo<TextBox>(paises, "txtIso2").Text = "ZZ";
                // The Yes answer is registered ahead of the click that needs it. Every later
                // Responder call in these tests likewise precedes its own click.
                tela.Responder(DialogResult.Yes);
                Clicar(paises, "tsbAdicinar");
                // The new country's id is read back by name and company so the address step can
                // pick that exact row from the selector.
                object idPais = Tela.Escalar("SELECT id_pais FROM pais WHERE pai_nome = @n AND pai_fk_id_empresa = @e", ("@n", pais), ("@e", mSessao.IdEmpresa));
                Assert.NotNull(idPais);

                var endereco = new frmFornecedorEndereco(idFornecedor, "FORN");
                endereco.Show();
                Tela.Processar(800);
                Tela.Campo<TextBox>(endereco, "txtEndereco").Text = "RUA UM 10";
                Tela.Campo<TextBox>(endereco, "txtCidade").Text = "CIDADE";
                // The assertion below expects fen_tipo 'fiscal', so index 0 of cboTipo has to
                // produce that type.
                Tela.Campo<ComboBox>(endereco, "cboTipo").SelectedIndex = 0;
                // The handler is registered before btnPais is clicked. When frmPais opens as a
                // selector, the handler double-clicks the row whose Id matches idPais, and that is
                // how the country reaches the address.
                tela.AoAbrir<frmPais>(seletor => Tela.DuploClique(Tela.Campo<DataGridView>(seletor, "dgvDatos"),
                    Com("Id", idPais)));
                Tela.Campo<Button>(endereco, "btnPais").PerformClick();
                tela.Responder(DialogResult.Yes);
                Clicar(endereco, "tsbAdicinar");
                // COUNT(*) is compared as a long (1L), so the expected value must be a long to be
                // equal.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM fornecedor_endereco WHERE fen_fk_id_fornecedor = @f AND fen_fk_id_pais = @p AND fen_tipo = 'fiscal'",
                    ("@f", idFornecedor), ("@p", idPais)));
                // After a successful add, the address form reports HouveAlteracao as true.
                Assert.True(endereco.HouveAlteracao);
            }
        }

        [Fact]
        public void ContaBancariaUsaAMoedaDoSeletorEFicaMascaradaSemPermissaoDeAlterar()
        {
            int idFornecedor = NovoFornecedor();
            // Spaces are removed and the text is cut to eight characters. Unico's result without
            // spaces must be at least eight characters long, or Substring throws.
            string codigoMoeda = Tela.Unico("B").Replace(" ", "").Substring(0, 8);
            int idMoeda = (int)Tela.Escalar("INSERT INTO moeda (mo_codigo, mo_nome, mo_ativo, mo_excluir, mo_fk_id_empresa, mo_fk_id_login_password) " +
                "VALUES (@c, 'M', 1, 0, @e, @u) RETURNING id_moeda", ("@c", codigoMoeda), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            using (var tela = new Tela())
            {
                var banco = new frmFornecedorBanco(idFornecedor, "FORN");
                banco.Show();
                Tela.Processar(800);
                Tela.Campo<TextBox>(banco, "txtBancoNome").Text = "BANCO TESTE";
                Tela.Campo<TextBox>(banco, "txtNumeroConta").Text = "123456789";
                // The currency row is matched on the text in its second cell. The direct string
                // cast needs that cell to hold a string or null.
                tela.AoAbrir<frmMoeda>(seletor => Tela.DuploClique(Tela.Campo<DataGridView>(seletor, "dgvDatos"), r => (string)r.Cells[1].Value == codigoMoeda));
                Tela.Campo<Button>(banco, "btnMoeda").PerformClick();
                tela.Responder(DialogResult.Yes);
                Clicar(banco, "tsbAdicinar");
                // Confirms the account was saved for this supplier with the currency id chosen in
                // the selector.
                object idConta = Tela.Escalar("SELECT id_fornecedor_banco FROM fornecedor_banco WHERE fba_fk_id_fornecedor = @f AND fba_fk_id_moeda = @m AND fba_numero_conta = '123456789'",
                    ("@f", idFornecedor), ("@m", idMoeda));
                Assert.NotNull(idConta);
                // The first form is closed before a second one is opened under reduced
                // permissions.
                banco.Close();

                // Sem a permissão de alterar do módulo (linha 41, coluna 3) o número aparece mascarado.
                int[,] matriz = (int[,])gv.GlobalVariables.g_MatrizRole.Clone();
                // Cloning first leaves the previous array untouched. Only the copy assigned back
                // has the entry at [41, 3] cleared.
                matriz[41, 3] = 0;
                gv.GlobalVariables.g_MatrizRole = matriz;
                var semPermissao = new frmFornecedorBanco(idFornecedor, "FORN");
                semPermissao.Show();
                // Selecting the saved row loads its account number into txtNumeroConta.
                Tela.ClicarLinha(Tela.Campo<DataGridView>(semPermissao, "dgvDatos"), Com("Id", idConta));
                Tela.Processar(200);
                // The stored number "123456789" is shown with its last four digits, 6789, after
                // four mask characters.
                Assert.Equal("••••6789", Tela.Campo<TextBox>(semPermissao, "txtNumeroConta").Text);
            }
        }

        [Fact]
        public void FamiliaDeProdutoEMaterialInternoSaoCadastradosEOMaterialEhEscolhidoNoSeletor()
        {
            string familia = Tela.Unico("FAMILIA");
            string material = Tela.Unico("MATERIAL");
            using (var tela = new Tela())
            {
                var familias = new frmFamiliaProduto { ExecuteCellDoubleClick = false };
                familias.Show();
                Tela.Processar(800);
                Tela.Campo<TextBox>(familias, "txt_Descricao").Text = familia;
                tela.Responder(DialogResult.Yes);
                Clicar(familias, "tsbAdicinar");
                // Exactly one family with this unique name must exist for the session's company.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM familia_produto WHERE fprod_nome = @n AND fprod_fk_id_empresa = @e", ("@n", familia), ("@e", mSessao.IdEmpresa)));

                frmMatInterno materiais = Abrir<frmMatInterno>();
                Tela.Campo<TextBox>(materiais, "txt_Descricao").Text = material;
                tela.Responder(DialogResult.Yes);
                Clicar(materiais, "tsbAdicinar");
                // The material is looked up by name only. Uniqueness comes from Tela.Unico.
                object idMaterial = Tela.Escalar("SELECT id_material_produto_fabricante FROM material_produto_fabricante WHERE mp_nome = @n", ("@n", material));
                Assert.NotNull(idMaterial);

                // Como frmProdutoOrdemCompra escolhe o material.
                string[] escolhido = null;
                var seletor = new frmMatInterno();
                // The handler receives the id and name as strings and keeps them so the assertion
                // can check what the selector returned.
                seletor.MaterialSelecionado += (id, nome) => escolhido = new[] { id, nome };
                // ShowDialog blocks until the selector closes, so the double-click has to come
                // from this handler, registered before the dialog opens.
                tela.AoAbrir<frmMatInterno>(f => Tela.DuploClique(Tela.Campo<DataGridView>(f, "dgvDatos"), Com("Col1", idMaterial)));
                seletor.ShowDialog();
                // The id is compared through ToString because the event hands back text.
                Assert.Equal(new[] { idMaterial.ToString(), material }, escolhido);
            }
        }

        [Fact]
        public void FamiliaDeProdutoSemNomeNaoEhAdicionada()
        {
            using (var tela = new Tela())
            {
                var familias = new frmFamiliaProduto { ExecuteCellDoubleClick = false };
                familias.Show();
                Tela.Processar(800);
                // A Yes is given to the add click even though no name was typed.
                tela.Responder(DialogResult.Yes);
                Clicar(familias, "tsbAdicinar");
            }
            // This check runs after the Tela scope has ended. No family with an empty name may
            // exist for this company.
            Assert.Equal(0L, Tela.Escalar("SELECT COUNT(*) FROM familia_produto WHERE fprod_nome = '' AND fprod_fk_id_empresa = @e", ("@e", mSessao.IdEmpresa)));
        }

        /// <summary>Picks the row and saves it unchanged (the form clears itself), fills the panel again and deletes: with the id box empty nothing may be deleted.</summary>
        private void SalvarPreencherEExcluir(Tela tela, Form form, string coluna, object id, System.Action preencher)
        {
            Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), Com(coluna, id));
            tela.Responder(DialogResult.Yes);
            // Alterar saves the selected row unchanged. The step after it relies on the panel
            // being emptied by that save.
            Clicar(form, "tsbAlterar");
            // The panel is refilled after the save, so it holds typed data but no record id.
            preencher();
            tela.Responder(DialogResult.Yes);
            // Excluir is confirmed with the id box empty. The callers then assert that the saved
            // row's deletion flag stayed 0.
            Clicar(form, "tsbExcluir");
        }

        [Fact]
        public void DepoisDeSalvarExcluirComOIdVazioNaoApagaOCadastroSalvo()
        {
            // The family and material rows store their active and deleted flags as text ('1',
            // '0'), while tipo_maquina stores integers. That is why the final checks expect "0"
            // for the first two and 0 for the last.
            object familia = Tela.Escalar("INSERT INTO familia_produto (fprod_nome, fprod_ativo, fprod_excluir, fprod_id_login_senha, fprod_fk_id_empresa) VALUES (@n, '1', '0', @u, @e) RETURNING id_familia_produto",
                ("@n", Tela.Unico("FAMILIA")), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            object material = Tela.Escalar("INSERT INTO material_produto_fabricante (mp_nome, mp_comentario, mp_ativo, mp_excluir, mp_id_login_senha, mp_fk_id_empresa) VALUES (@n, '', '1', '0', @u, @e) RETURNING id_material_produto_fabricante",
                ("@n", Tela.Unico("MATERIAL")), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            object tipo = Tela.Escalar("INSERT INTO tipo_maquina (tima_nome, tima_comentario, tima_ativo, tima_excluir, tima_fk_id_login_senha, tima_fk_id_company) VALUES (@n, '', 1, 0, @u, @e) RETURNING id_tipo_maquina",
                ("@n", Tela.Unico("TIPO MAQ")), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            using (var tela = new Tela())
            {
                var familias = new frmFamiliaProduto { ExecuteCellDoubleClick = false };
                familias.Show();
                // The family grid keys its rows by an "Id" column, whereas the material and
                // machine-type grids use "Col1".
                SalvarPreencherEExcluir(tela, familias, "Id", familia, () => Tela.Campo<TextBox>(familias, "txt_Descricao").Text = Tela.Unico("DIGITADA"));
                frmMatInterno materiais = Abrir<frmMatInterno>();
                SalvarPreencherEExcluir(tela, materiais, "Col1", material, () => Tela.Campo<TextBox>(materiais, "txt_Descricao").Text = Tela.Unico("DIGITADO"));
                var tipos = new frmTipoMaquina { ExecuteCellDoubleClick = false };
                tipos.Show();
                SalvarPreencherEExcluir(tela, tipos, "Col1", tipo, () => Tela.Campo<TextBox>(tipos, "txt_Descricao").Text = Tela.Unico("DIGITADO"));
            }
            // Each seeded row must still be flagged as not deleted after the save-fill-delete
            // sequence.
            Assert.Equal("0", Tela.Escalar("SELECT fprod_excluir FROM familia_produto WHERE id_familia_produto = @i", ("@i", familia)));
            Assert.Equal("0", Tela.Escalar("SELECT mp_excluir FROM material_produto_fabricante WHERE id_material_produto_fabricante = @i", ("@i", material)));
            Assert.Equal(0, Tela.Escalar("SELECT tima_excluir FROM tipo_maquina WHERE id_tipo_maquina = @i", ("@i", tipo)));
        }

        [Fact]
        public void DepoisDeSalvarExcluirComOIdVazioNaoApagaOEnderecoNemAContaSalvos()
        {
            int idFornecedor = NovoFornecedor();
            string codigoMoeda = Tela.Unico("B").Replace(" ", "").Substring(0, 8);
            object idMoeda = Tela.Escalar("INSERT INTO moeda (mo_codigo, mo_nome, mo_ativo, mo_excluir, mo_fk_id_empresa, mo_fk_id_login_password) " +
                "VALUES (@c, 'M', 1, 0, @e, @u) RETURNING id_moeda", ("@c", codigoMoeda), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            // The address and the account are seeded directly, with deletion flag 0, so the form
            // only has to select them.
            object endereco = Tela.Escalar("INSERT INTO fornecedor_endereco (fen_fk_id_fornecedor, fen_tipo, fen_endereco, fen_cidade, fen_principal, fen_ativo, fen_excluir, fen_fk_id_empresa, fen_fk_id_login_password) " +
                "VALUES (@f, 'fiscal', 'RUA ANTES 1', 'CIDADE', 0, 1, 0, @e, @u) RETURNING id_fornecedor_endereco", ("@f", idFornecedor), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            object conta = Tela.Escalar("INSERT INTO fornecedor_banco (fba_fk_id_fornecedor, fba_banco_nome, fba_numero_conta, fba_fk_id_moeda, fba_principal, fba_ativo, fba_excluir, fba_fk_id_empresa, fba_fk_id_login_password) " +
                "VALUES (@f, 'BANCO ANTES', '111', @m, 0, 1, 0, @e, @u) RETURNING id_fornecedor_banco", ("@f", idFornecedor), ("@m", idMoeda), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
            using (var tela = new Tela())
            {
                var enderecos = new frmFornecedorEndereco(idFornecedor, "FORN");
                enderecos.Show();
                SalvarPreencherEExcluir(tela, enderecos, "Id", endereco, () =>
                {
                    Tela.Campo<TextBox>(enderecos, "txtEndereco").Text = "RUA DIGITADA 2";
                    Tela.Campo<ComboBox>(enderecos, "cboTipo").SelectedIndex = 0;
                });
                var banco = new frmFornecedorBanco(idFornecedor, "FORN");
                banco.Show();
                SalvarPreencherEExcluir(tela, banco, "Id", conta, () =>
                {
                    Tela.Campo<TextBox>(banco, "txtBancoNome").Text = "BANCO DIGITADO";
                    Tela.Campo<TextBox>(banco, "txtNumeroConta").Text = "222";
                    // The currency is picked inside the fill step, so the bank panel is complete
                    // before Excluir is clicked.
                    tela.AoAbrir<frmMoeda>(seletor => Tela.DuploClique(Tela.Campo<DataGridView>(seletor, "dgvDatos"), r => (string)r.Cells[1].Value == codigoMoeda));
                    Tela.Campo<Button>(banco, "btnMoeda").PerformClick();
                });
            }
            // Both flags are compared with an int 0, matching the integer values inserted into
            // fen_excluir and fba_excluir.
            Assert.Equal(0, Tela.Escalar("SELECT fen_excluir FROM fornecedor_endereco WHERE id_fornecedor_endereco = @i", ("@i", endereco)));
            Assert.Equal(0, Tela.Escalar("SELECT fba_excluir FROM fornecedor_banco WHERE id_fornecedor_banco = @i", ("@i", conta)));
        }

        [Fact]
        public void SeletorDeMaterialDoConstrutorComSinalDevolveALinhaDoDuploClique()
        {
            object material = Tela.Escalar("INSERT INTO material_produto_fabricante (mp_nome, mp_comentario, mp_ativo, mp_excluir, mp_id_login_senha, mp_fk_id_empresa) VALUES (@n, '', '1', '0', @u, @e) RETURNING id_material_produto_fabricante",
                ("@n", Tela.Unico("MATERIAL")), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            string escolhido = null;
            // This selector is built through the constructor taking true and reports the chosen
            // row through rowSelected.
            var seletor = new frmMatInterno(true);
            // The handler keeps the event's dgvCell_0 text, which the assertion expects to be the
            // double-clicked material's id.
            seletor.rowSelected += (s, e) => escolhido = e.dgvCell_0;
            using (var tela = new Tela())
            {
                tela.AoAbrir<frmMatInterno>(f => Tela.DuploClique(Tela.Campo<DataGridView>(f, "dgvDatos"), Com("Col1", material)));
                seletor.ShowDialog();
            }
            Assert.Equal(material.ToString(), escolhido);
        }

        [Fact]
        public void ConsultaDeTiposDeArquivoRepetidaNaoDuplicaAsLinhas()
        {
            string nome = Tela.Unico("TIPO ARQ");
            Tela.Escalar("INSERT INTO tipo_desenho (tide_nome, tide_comentario, tide_ativo, tide_excluir, tide_id_client, tide_fk_id_company) VALUES (@n, '', 1, 0, @u, @e)",
                ("@n", nome), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            var tipos = new mclassTblTipoDesenho();
            // The first query's result is discarded. The second call on the same instance must
            // still return one row, so repeating the query does not keep the earlier rows.
            tipos.consulta(nome);
            Assert.Single(tipos.consulta(nome));
        }

        [Fact]
        public void TipoDeMaquinaSoEhExcluidoDeVezSemCodigoDeProdutoQueOUse()
        {
            string tipo = Tela.Unico("TIPO MAQ");
            int id = (int)Tela.Escalar("INSERT INTO tipo_maquina (tima_nome, tima_comentario, tima_ativo, tima_excluir, tima_fk_id_login_senha, tima_fk_id_company) " +
                "VALUES (@n, '', 1, 0, @u, @e) RETURNING id_tipo_maquina", ("@n", tipo), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            // A product code pointing at the machine type blocks its permanent deletion.
            Tela.Escalar("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_fk_id_tipo_maquina, cp_fk_id_company, cp_ativo, cp_excluir) VALUES ('T', @t, @e, 1, 0)",
                ("@t", id), ("@e", mSessao.IdEmpresa));
            using (var tela = new Tela())
            {
                var form = new frmTipoMaquina { ExecuteCellDoubleClick = false };
                form.Show();
                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), Com("Col1", id));
                // No answer is registered for this click, and the row must survive because the
                // product code still uses it.
                Clicar(form, "tsbExcluirPerm");
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM tipo_maquina WHERE id_tipo_maquina = @t", ("@t", id)));

                // Once the link is removed, a confirmed permanent delete must remove the row.
                Tela.Escalar("DELETE FROM codigo_produto WHERE cp_fk_id_tipo_maquina = @t", ("@t", id));
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbExcluirPerm");
                Assert.Equal(0L, Tela.Escalar("SELECT COUNT(*) FROM tipo_maquina WHERE id_tipo_maquina = @t", ("@t", id)));
            }
        }

        [Fact]
        public void FamiliaDeMaquinaCadastradaPeloMenuEAlterada()
        {
            string familia = Tela.Unico("FAM MAQ");
            using (var tela = new Tela())
            {
                frmFamiliaMaquina form = Abrir<frmFamiliaMaquina>();
                Tela.Campo<TextBox>(form, "txt_Descricao").Text = familia;
                Tela.Campo<TextBox>(form, "txt_Comentario").Text = "primeira";
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbAdicinar");
                // The new family's id is read back by name and company so the grid row can be
                // selected.
                object id = Tela.Escalar("SELECT id_familia_maquina FROM familia_maquina WHERE fmaq_nome = @n AND fmaq_fk_id_company = @e", ("@n", familia), ("@e", mSessao.IdEmpresa));
                Assert.NotNull(id);

                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), Com("Col1", id));
                Tela.Campo<TextBox>(form, "txt_Comentario").Text = "alterada";
                // Two answers are given, in the order the Alterar click asks for them.
                tela.Responder(DialogResult.Yes, DialogResult.OK);
                Clicar(form, "tsbAlterar");
                // The comment typed after selecting the row must be saved on that same id.
                Assert.Equal("alterada", Tela.Escalar("SELECT fmaq_comentario FROM familia_maquina WHERE id_familia_maquina = @i", ("@i", id)));
            }
        }

        [Fact]
        public void TipoDeArquivoExcluidoComNomeEmUsoEhRecuperadoComOutroNome()
        {
            string nome = Tela.Unico("TIPO ARQ");
            string novoNome = Tela.Unico("TIPO NOVO");
            using (var tela = new Tela())
            {
                frmTipoDesenho form = Abrir<frmTipoDesenho>();
                Tela.Campo<TextBox>(form, "txt_Descricao").Text = nome;
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbAdicinar");
                object id = Tela.Escalar("SELECT id_tipo_desenho FROM tipo_desenho WHERE tide_nome = @n AND tide_fk_id_company = @e", ("@n", nome), ("@e", mSessao.IdEmpresa));
                Assert.NotNull(id);

                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), Com("Col1", id));
                tela.Responder(DialogResult.Yes, DialogResult.OK);
                Clicar(form, "tsbExcluir");
                // Excluir flags the row as deleted (tide_excluir 1) and does not remove it.
                Assert.Equal(1, System.Convert.ToInt32(Tela.Escalar("SELECT tide_excluir FROM tipo_desenho WHERE id_tipo_desenho = @i", ("@i", id))));

                // Outro tipo ativo com o mesmo nome: a recuperação pede um nome novo.
                Tela.Escalar("INSERT INTO tipo_desenho (tide_nome, tide_comentario, tide_ativo, tide_excluir, tide_id_client, tide_fk_id_company) VALUES (@n, '', 1, 0, @u, @e)",
                    ("@n", nome), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
                // Refreshes the grid after the direct insert, before the deleted row is selected
                // again.
                Clicar(form, "tsbAtualizar");
                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), Com("Col1", id));
                // Yes is followed by novoNome, the text given when recovery asks for a different
                // name.
                tela.Responder(DialogResult.Yes, novoNome);
                Clicar(form, "tsbRecuperarExcluido");
                // The recovered row must be active again under the new name, on the same id.
                Assert.Equal(novoNome, Tela.Escalar("SELECT tide_nome FROM tipo_desenho WHERE id_tipo_desenho = @i AND tide_excluir = 0", ("@i", id)));
            }
        }

        [Fact]
        public void FamiliaEMaterialExcluidosComNomeEmUsoNaoSaoApagadosDeVezComVinculos()
        {
            string familia = Tela.Unico("FAMILIA");
            string material = Tela.Unico("MATERIAL");
            object idFamilia = null, idMaterial = null;
            // The first pass (excluir 1) inserts a deleted row and the second (excluir 0) an
            // active row with the same name. This makes the deleted row's name already in use.
            for (int excluir = 1; excluir >= 0; excluir--)
            {
                object f = Tela.Escalar("INSERT INTO familia_produto (fprod_nome, fprod_ativo, fprod_excluir, fprod_id_login_senha, fprod_fk_id_empresa) VALUES (@n, '1', @x, @u, @e) RETURNING id_familia_produto",
                    ("@n", familia), ("@x", excluir.ToString()), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
                object m = Tela.Escalar("INSERT INTO material_produto_fabricante (mp_nome, mp_comentario, mp_ativo, mp_excluir, mp_id_login_senha, mp_fk_id_empresa) VALUES (@n, '', '1', @x, @u, @e) RETURNING id_material_produto_fabricante",
                    ("@n", material), ("@x", excluir.ToString()), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
                // ?? keeps the first id, so idFamilia and idMaterial refer to the deleted rows,
                // not the active ones.
                idFamilia = idFamilia ?? f;
                idMaterial = idMaterial ?? m;
            }
            // The deleted family gets a product code and the deleted material a purchase-order
            // product, so each has a link that must block permanent deletion.
            Tela.Escalar("INSERT INTO codigo_produto (cp_codigo_produto_1, cp_fk_id_familia_produto, cp_fk_id_company, cp_ativo, cp_excluir) VALUES ('F', @f, @e, 1, 0)", ("@f", idFamilia), ("@e", mSessao.IdEmpresa));
            Tela.Escalar("INSERT INTO produto_ordem_compra (poc_fk_id_material_produto_fabricante) VALUES (@m)", ("@m", idMaterial));
            using (var tela = new Tela())
            {
                var familias = new frmFamiliaProduto { ExecuteCellDoubleClick = false };
                familias.Show();
                Tela.ClicarLinha(Tela.Campo<DataGridView>(familias, "dgvDatos"), Com("Id", idFamilia));
                // Não recuperar com outro nome; excluir de vez.
                tela.Responder(DialogResult.No, DialogResult.Yes);
                Clicar(familias, "tsbRecuperarExcluido");
                frmMatInterno materiais = Abrir<frmMatInterno>();
                Tela.ClicarLinha(Tela.Campo<DataGridView>(materiais, "dgvDatos"), Com("Col1", idMaterial));
                tela.Responder(DialogResult.No, DialogResult.Yes);
                Clicar(materiais, "tsbRecuperarExcluido");
            }
            // Each deleted row must still exist after the refused permanent delete.
            Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM familia_produto WHERE id_familia_produto = @i", ("@i", idFamilia)));
            Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM material_produto_fabricante WHERE id_material_produto_fabricante = @i", ("@i", idMaterial)));
        }

        [Fact]
        public void ClientePaisTipoDeMaquinaEIncotermExcluidosComNomeEmUsoNaoSaoApagadosDeVezComVinculos()
        {
            // Table, id column, insert of a row named @n (@x: deleted), a row that points at @i, the screen.
            var casos = new (string Tabela, string Id, string Linha, string Vinculo, System.Func<Form> Abrir)[]
            {
                ("client", "cli_id_client", "(cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) VALUES (@n, 'U', 1, @x, @e, @u)",
                    "INSERT INTO codigo_produto (cp_codigo_produto_1, cp_fk_id_cliente, cp_fk_id_company, cp_ativo, cp_excluir) VALUES ('C', @i, @e, 1, 0)",
                    () => new frmCliente { ExecuteCellDoubleClick = false }),
                ("pais", "id_pais", "(pai_nome, pai_iso2, pai_ativo, pai_excluir, pai_fk_id_empresa, pai_fk_id_login_password) VALUES (@n, 'ZZ', 1, @x, @e, @u)",
                    "INSERT INTO pais_traducao (ptr_fk_id_pais, ptr_cultura, ptr_nome, ptr_excluir, ptr_fk_id_empresa) VALUES (@i, 'xx', 'P', 0, @e)",
                    () => new frmPais { ExecuteCellDoubleClick = false }),
                ("tipo_maquina", "id_tipo_maquina", "(tima_nome, tima_comentario, tima_ativo, tima_excluir, tima_fk_id_login_senha, tima_fk_id_company) VALUES (@n, '', 1, @x, @u, @e)",
                    "INSERT INTO codigo_produto (cp_codigo_produto_1, cp_fk_id_tipo_maquina, cp_fk_id_company, cp_ativo, cp_excluir) VALUES ('T', @i, @e, 1, 0)",
                    () => new frmTipoMaquina { ExecuteCellDoubleClick = false }),
                ("incoterm", "id_incoterm", "(inc_sigla, inc_nome, inc_ativo, inc_excluir, inc_fk_id_empresa, inc_fk_id_login_password) VALUES (@n, 'I', 1, @x, @e, @u)",
                    "INSERT INTO cliente_info_auxiliar (cia_fk_id_incoterm, cia_fk_id_empresa) VALUES (@i, @e)",
                    () => new frmIncoterm { ExecuteCellDoubleClick = false }),
            };
            // Each case repeats the previous test's pattern for another table: a deleted row and
            // an active row share a name, and the deleted one gets a linking row before recovery
            // is refused.
            foreach (var caso in casos)
            {
                string nome = Tela.Unico("REG");
                object id = null;
                for (int excluir = 1; excluir >= 0; excluir--)
                {
                    // Here @x is passed as an int, because these tables take integer flags,
                    // whereas the family and material inserts pass it as text.
                    object novo = Tela.Escalar("INSERT INTO " + caso.Tabela + " " + caso.Linha + " RETURNING " + caso.Id,
                        ("@n", nome), ("@x", excluir), ("@e", mSessao.IdEmpresa), ("@u", mSessao.IdLoginPassword));
                    id = id ?? novo;
                }
                // The link is written against the first, deleted row's id.
                Tela.Escalar(caso.Vinculo, ("@i", id), ("@e", mSessao.IdEmpresa));
                using (var tela = new Tela())
                {
                    Form form = caso.Abrir();
                    form.Show();
                    // The row is matched on the first cell rather than a named column, because the
                    // column names differ between these screens.
                    Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), r => System.Convert.ToString(r.Cells[0].Value) == id.ToString());
                    // Não recuperar com outro nome; excluir de vez.
                    tela.Responder(DialogResult.No, DialogResult.Yes);
                    Clicar(form, "tsbRecuperarExcluido");
                }
                // The deleted row must still be in its table after the refused permanent delete.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM " + caso.Tabela + " WHERE " + caso.Id + " = @i", ("@i", id)));
            }
        }

        [Fact]
        public void UnidadeCadastradaPeloMenuRecusaSimboloRepetidoEAUnidadeComumNaoSeAltera()
        {
            // The symbol is cut to eight characters. Unico's result without spaces must be at
            // least that long, or Substring throws.
            string simbolo = Tela.Unico("U").Replace(" ", "").Substring(0, 8);
            // The comum unit is written with company id 0, outside the session's company, and with
            // no login column.
            object comum = Tela.Escalar("INSERT INTO unidade (uni_simbolo, uni_nome, uni_ativo, uni_excluir, uni_fk_id_empresa) VALUES (@s, 'comum', 1, 0, 0) RETURNING id_unidade",
                ("@s", Tela.Unico("C").Replace(" ", "").Substring(0, 8)));
            using (var tela = new Tela())
            {
                frmUnidade form = Abrir<frmUnidade>();
                Tela.Campo<TextBox>(form, "txtSimbolo").Text = simbolo;
                Tela.Campo<TextBox>(form, "txtNome").Text = "Unidade de teste";
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbAdicinar");
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM unidade WHERE uni_simbolo = @s AND uni_fk_id_empresa = @e", ("@s", simbolo), ("@e", mSessao.IdEmpresa)));

                // The same symbol is typed again for a second add, which must be refused.
                Tela.Campo<TextBox>(form, "txtSimbolo").Text = simbolo;
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbAdicinar");
                // Still exactly one unit with this symbol for the company after the repeated add.
                Assert.Equal(1L, Tela.Escalar("SELECT COUNT(*) FROM unidade WHERE uni_simbolo = @s AND uni_fk_id_empresa = @e", ("@s", simbolo), ("@e", mSessao.IdEmpresa)));

                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), Com("Id", comum));
                // Selecting the comum unit hides the Alterar button.
                Assert.False(Tela.Campo<ToolStripButton>(form, "tsbAlterar").Visible);
            }
        }
    }
}
