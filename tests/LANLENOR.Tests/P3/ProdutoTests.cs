/*
 * Tests the product-code screens against two databases. The newer codes form, the label names, the
 * spreadsheet import and the file lists go through PostgreSQL with Tela.Escalar. The older codes
 * form goes through MySQL with MySqlEscalar, whose connection string is built from appSettings.
 * Forms are driven as in the other P3 suites. Private methods are called by name with Tela.Chamar
 * where no button is involved, and .xlsx files are generated in the temp folder with OfficeOpenXml
 * for import. The frmProduto tests cover block deletion and the upload status label and progress
 * bar.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using MySql.Data.MySqlClient;
using OfficeOpenXml;
using Xunit;

namespace LANLENOR.Tests.P3
{
    /// <summary>Product codes (frmCodigoProduto_2, the older MySQL frmCodigoProduto), their label names and the file lists.</summary>
    public class ProdutoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        public ProdutoTests(SessaoTeste sessao)
        {
            mSessao = sessao;
            sessao.Aplicar();
        }

        /// <summary>
        /// Builds a row predicate that compares the named cell and the value as strings. An int
        /// cell 42 matches a long 42 because both become "42". A null cell becomes "" through
        /// Convert.ToString.
        /// </summary>
        private static System.Func<DataGridViewRow, bool> Com(string coluna, object valor) =>
            r => System.Convert.ToString(r.Cells[coluna].Value) == System.Convert.ToString(valor);

        private static void Clicar(Form form, string botao) => Tela.Campo<ToolStripButton>(form, botao).PerformClick();

        [Fact]
        public void NomesDosCodigosGravadosViramOsRotulosDoCadastroDeCodigos()
        {
            string nome1 = Tela.Unico("FABRICANTE");
            using (var tela = new Tela())
            {
                var nomes = new frmConfiguraNomeLableCodProd { ExecuteCellDoubleClick = false };
                nomes.Show();
                Tela.Processar();
                // txtNomes is an array of text boxes; index 0 is the first label name.
                Tela.Campo<TextBox[]>(nomes, "txtNomes")[0].Text = nome1;
                Tela.Campo<TextBox[]>(nomes, "txtNomes")[1].Text = "CLIENTE";
                tela.Responder(DialogResult.Yes);
                Tela.Campo<ToolStripButton>(nomes, "tsbGuardar").PerformClick();
                // Reads only the active, non-deleted row for the fixture's company.
                Assert.Equal(nome1, Tela.Escalar("SELECT nlc_nome_1 FROM nome_label_codigo WHERE nlc_fk_id_company = @e AND nlc_ativo = 1 AND nlc_excluir = 0",
                    ("@e", mSessao.IdEmpresa)));
                Assert.Equal(nome1, gv.GlobalVariables.g_nlcNome_1);

                var codigos = new frmCodigoProduto_2();
                codigos.Show();
                Tela.Processar();
                // A codes form opened after saving must use the saved first name as its first code
                // label.
                Assert.Equal(nome1, Tela.Campo<Label[]>(codigos, "lblCodigos")[0].Text);
            }
        }

        [Fact]
        public void CodigoDeProdutoCadastradoEhEscolhidoNoSeletorDaOrdemDeCompra()
        {
            string codigo = Tela.Unico("CP");
            using (var tela = new Tela())
            {
                var form = new frmCodigoProduto_2 { ExecuteCellDoubleClick = false };
                form.Show();
                Tela.Processar();
                Tela.Campo<TextBox[]>(form, "txtCodigos")[0].Text = codigo;
                Tela.Campo<TextBox[]>(form, "txtCodigos")[1].Text = codigo + "-C";
                Tela.Campo<TextBox>(form, "txtNome").Text = "PECA";
                // The quantity is part of the lookup below, so the id is found only if the
                // quantity was stored as 2.
                Tela.Campo<NumericUpDown>(form, "nudQnt").Value = 2;
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbAdicinar");
                object id = Tela.Escalar("SELECT cp_id_codigo_produto FROM codigo_produto WHERE cp_codigo_produto_1 = @c AND cp_fk_id_company = @e AND cp_qnt_produto_maquina = 2",
                    ("@c", codigo), ("@e", mSessao.IdEmpresa));
                Assert.NotNull(id);

                // Como frmProdutoOrdemCompra o abre.
                object[] escolhido = null;
                // A second instance is opened modally. The callback is registered first, because
                // ShowDialog blocks until the form closes.
                var seletor = new frmCodigoProduto_2 { PnlFrmClienteEdt = false };
                // Keeps the id and the first two codes from the event, which is enough to tell the
                // selected row apart.
                seletor.CodigoSelecionado += (i, c1, c2, c3, c4, c5) => escolhido = new object[] { i, c1, c2 };
                tela.AoAbrir<frmCodigoProduto_2>(f => Tela.DuploClique(Tela.Campo<DataGridView>(f, "dgvDatos"), Com("cp_id_codigo_produto", id)));
                seletor.ShowDialog();
                // xUnit compares arrays element by element, so the id must come back with the same
                // type and value as the one read from the table.
                Assert.Equal(new object[] { id, codigo, codigo + "-C" }, escolhido);
            }
        }

        [Fact]
        public void PlanilhaDeCodigosEntraInteiraOuNadaQuandoRepeteCodigo()
        {
            string prefixo = Tela.Unico("XL").Replace(" ", "");
            // Writes a sheet with the 13 column names in row 1 and one row per code from row 2.
            // The other codes are derived by suffix: "XL1" gives "XL1S", "XL1P", "XL1A" and
            // "XL1C". Each call writes a new file name, so sheets do not overwrite each other.
            string Planilha(params string[] codigos)
            {
                string caminho = Path.Combine(Path.GetTempPath(), Tela.Unico("codigos").Replace(" ", "_") + ".xlsx");
                using (var pacote = new ExcelPackage(new FileInfo(caminho)))
                {
                    ExcelWorksheet folha = pacote.Workbook.Worksheets.Add("codigos");
                    string[] colunas = { "codigo_produto_fabricante", "codigo_produto_fab_secundario", "codigo_produto_sap", "codigo_produto_antigo",
                        "codigo_produto_cliente", "nome_produto", "qnt_produto_maquina", "vida_util_hora", "comentario",
                        "id_cliente", "id_familia_produto", "id_tipo_maquina", "id_familia_maquina" };
                    // EPPlus cells are 1-based, hence c + 1 and l + 2.
                    for (int c = 0; c < colunas.Length; c++) folha.Cells[1, c + 1].Value = colunas[c];
                    for (int l = 0; l < codigos.Length; l++)
                    {
                        string[] valores = { codigos[l], codigos[l] + "S", codigos[l] + "P", codigos[l] + "A", codigos[l] + "C", "PECA", "1", "100", "", "0", "0", "0", "0" };
                        for (int c = 0; c < valores.Length; c++) folha.Cells[l + 2, c + 1].Value = valores[c];
                    }
                    pacote.Save();
                }
                return caminho;
            }
            using (var tela = new Tela())
            {
                var form = new frmCodigoProduto_2();
                form.Show();
                Tela.Processar();
                Tela.Chamar(form, "ImportarPlanilha", Planilha(prefixo + "1", prefixo + "2"));
                // The LIKE on the unique prefix counts only this run's rows: both codes were
                // imported.
                Assert.Equal(2L, Tela.Escalar("SELECT COUNT(*) FROM codigo_produto WHERE cp_codigo_produto_1 LIKE @p AND cp_fk_id_company = @e", ("@p", prefixo + "%"), ("@e", mSessao.IdEmpresa)));

                // Um código já gravado recusa a planilha toda.
                Tela.Chamar(form, "ImportarPlanilha", Planilha(prefixo + "3", prefixo + "1"));
                // The count stays at 2. Keeping the new code alone would have made it 3.
                Assert.Equal(2L, Tela.Escalar("SELECT COUNT(*) FROM codigo_produto WHERE cp_codigo_produto_1 LIKE @p AND cp_fk_id_company = @e", ("@p", prefixo + "%"), ("@e", mSessao.IdEmpresa)));
            }
        }

        [Fact]
        public void PlanilhasComCodigosOpcionaisEmBrancoEntramUmaAposAOutra()
        {
            string prefixo = Tela.Unico("XB").Replace(" ", "");
            // Builds a single-row sheet in which only the manufacturer and secondary codes are
            // filled.
            string Planilha(string codigo)
            {
                string caminho = Path.Combine(Path.GetTempPath(), Tela.Unico("codigos").Replace(" ", "_") + ".xlsx");
                using (var pacote = new ExcelPackage(new FileInfo(caminho)))
                {
                    ExcelWorksheet folha = pacote.Workbook.Worksheets.Add("codigos");
                    string[] colunas = { "codigo_produto_fabricante", "codigo_produto_fab_secundario", "codigo_produto_sap", "codigo_produto_antigo",
                        "codigo_produto_cliente", "nome_produto", "qnt_produto_maquina", "vida_util_hora", "comentario",
                        "id_cliente", "id_familia_produto", "id_tipo_maquina", "id_familia_maquina" };
                    // SAP, antigo e cliente em branco.
                    string[] valores = { codigo, codigo + "S", "", "", "", "PECA", "1", "100", "", "0", "0", "0", "0" };
                    for (int c = 0; c < colunas.Length; c++) { folha.Cells[1, c + 1].Value = colunas[c]; folha.Cells[2, c + 1].Value = valores[c]; }
                    pacote.Save();
                }
                return caminho;
            }
            using (var tela = new Tela())
            {
                var form = new frmCodigoProduto_2();
                form.Show();
                Tela.Processar();
                Tela.Chamar(form, "ImportarPlanilha", Planilha(prefixo + "1"));
                Tela.Chamar(form, "ImportarPlanilha", Planilha(prefixo + "2"));
                // Both imports are accepted even though each leaves the same three optional codes
                // empty.
                Assert.Equal(2L, Tela.Escalar("SELECT COUNT(*) FROM codigo_produto WHERE cp_codigo_produto_1 LIKE @p AND cp_fk_id_company = @e", ("@p", prefixo + "%"), ("@e", mSessao.IdEmpresa)));
            }
        }

        [Fact]
        public void CodigoDoCadastroAntigoEhGravadoNoMySqlComAEmpresaDoUsuario()
        {
            string codigo = Tela.Unico("MY");
            using (var tela = new Tela())
            {
                // frmPrincipal abre-o como seletor (Tecnico > Produto); aqui pelo próprio cadastro.
                var form = new frmCodigoProduto();
                form.Show();
                Tela.Processar();
                Tela.Campo<TextBox>(form, "txtDescricaoCodigoProduto").Text = codigo;
                tela.Responder(DialogResult.Yes, DialogResult.OK);
                Clicar(form, "tsbAdicinar");
                // Waits for the grid to show the code in its second cell, because the list may
                // fill in after the click returns.
                Tela.Esperar(() => Tela.Campo<DataGridView>(form, "dgv_frmCliente_ListaCliente").Rows.Cast<DataGridViewRow>().Any(r => Equals(r.Cells[1].Value, codigo)));
            }
            // Checked after the form is disposed. Convert.ToInt32 is used because the MySQL value
            // need not come back as an int.
            Assert.Equal(mSessao.IdEmpresa, System.Convert.ToInt32(MySqlEscalar("SELECT cp_fk_id_company FROM codigo_produto WHERE cp_codigo_produto = @c", ("@c", codigo))));
        }

        /// <summary>
        /// Opens a new MySQL connection on every call and returns the first column of the first
        /// result set. With "INSERT …; SELECT LAST_INSERT_ID()", the INSERT yields no result set,
        /// so the value returned is the new id.
        /// </summary>
        private static object MySqlEscalar(string sql, params (string Nome, object Valor)[] parametros)
        {
            var ajustes = ConfigurationManager.AppSettings;
            using (var conexao = new MySqlConnection($"Server={ajustes["MySqlHost"]};Database={ajustes["MySqlDatabase"]};Uid={ajustes["MySqlUser"]};Pwd={ajustes["MySqlPassword"]}"))
            {
                conexao.Open();
                var comando = new MySqlCommand(sql, conexao);
                foreach (var p in parametros) comando.Parameters.AddWithValue(p.Nome, p.Valor);
                return comando.ExecuteScalar();
            }
        }

        [Fact]
        public void BuscaPeloIdNoCadastroAntigoNaoMostraCodigoExcluido()
        {
            // The returned id need not be an int, so later code compares it through ToString.
            object id = MySqlEscalar("INSERT INTO codigo_produto (cp_codigo_produto, cp_fk_id_company, cp_excluir) VALUES (@c, @e, 1); SELECT LAST_INSERT_ID()",
                ("@c", Tela.Unico("EXCLUIDO")), ("@e", mSessao.IdEmpresa));
            using (var tela = new Tela())
            {
                var form = new frmCodigoProduto();
                form.Show();
                Tela.Processar();
                Tela.Campo<TextBox>(form, "txtBuscarCodigoProduto").Text = id.ToString();
                // Lets the search run on the typed id before the grid is read.
                Tela.Processar();
                // The first cell and the id are compared as strings because their types can
                // differ.
                Assert.DoesNotContain(Tela.Campo<DataGridView>(form, "dgv_frmCliente_ListaCliente").Rows.Cast<DataGridViewRow>(), r => Equals(System.Convert.ToString(r.Cells[0].Value), id.ToString()));
            }
        }

        [Fact]
        public void CadastroAntigoListaCodigoDeIdAcimaDe32767()
        {
            string codigo = Tela.Unico("ALTO");
            // Forces an id above 32767 (the largest 16-bit signed value). If the highest id is
            // 120, GREATEST picks 40000; if it is 50000, the new id is 50001.
            MySqlEscalar("INSERT INTO codigo_produto (cp_id_codigo_produto, cp_codigo_produto, cp_fk_id_company) " +
                "SELECT GREATEST(COALESCE(MAX(cp_id_codigo_produto), 0) + 1, 40000), @c, @e FROM codigo_produto", ("@c", codigo), ("@e", mSessao.IdEmpresa));
            Assert.Contains(new classTablesCodigoProduto().consultaCodigoProduto(codigo), c => c.cp_codigo_produto == codigo);
        }

        [Fact]
        public void NoCadastroAntigoAlterarComOsCamposLimposNaoMudaOCodigoAlteradoAntes()
        {
            string codigo = Tela.Unico("ALTERADO");
            object id = MySqlEscalar("INSERT INTO codigo_produto (cp_codigo_produto, cp_fk_id_company) VALUES (@c, @e); SELECT LAST_INSERT_ID()",
                ("@c", Tela.Unico("ANTES")), ("@e", mSessao.IdEmpresa));
            using (var tela = new Tela())
            {
                var form = new frmCodigoProduto();
                form.Show();
                Tela.Processar();
                // Selects the seeded row by the id in its first cell, compared as text.
                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgv_frmCliente_ListaCliente"), r => Equals(System.Convert.ToString(r.Cells[0].Value), id.ToString()));
                Tela.Campo<TextBox>(form, "txtDescricaoCodigoProduto").Text = codigo;
                tela.Responder(DialogResult.Yes);
                // The first Alterar, made with the row selected, is expected to rename it to
                // codigo.
                Clicar(form, "tsbAlterar");
                Tela.Processar();
                // After clearing, the second Alterar must not touch the row that was selected
                // before.
                Clicar(form, "tsbClearUpload");
                Tela.Campo<TextBox>(form, "txtDescricaoCodigoProduto").Text = Tela.Unico("DIGITADO");
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbAlterar");
                Tela.Processar();
            }
            // Read after the form is disposed: the row keeps the name from the first Alterar.
            Assert.Equal(codigo, MySqlEscalar("SELECT cp_codigo_produto FROM codigo_produto WHERE cp_id_codigo_produto = @i", ("@i", id)));
        }

        [Fact]
        public void ProdutoMostraAoSalvarOBlocoQueFicaAposExcluirOutro()
        {
            using (var tela = new Tela())
            {
                var form = new LANLENOR.Visual.frmProduto();
                form.Show();
                Tela.Processar();
                Clicar(form, "toolStrip_btn_add_info");
                // Index 2 is used below, so after the two clicks the list is expected to hold at
                // least three blocks.
                Clicar(form, "toolStrip_btn_add_info");
                var blocos = Tela.Campo<System.Collections.Generic.List<GroupBox>>(form, "groupBoxes");
                blocos[2].Controls["textBox3"].Text = "bloco restante";
                ((Button)blocos[1].Controls["btnDelete2"]).PerformClick();
                // After the middle block is deleted, saving must still report the text typed in
                // the block that was third.
                Clicar(form, "toolStrip_btn_SalvarEnviar");
                Assert.Contains("bloco restante", tela.Mensagens);
            }
        }

        // Picks the file on the product prototype, lets the test change it (delete it), then sends it.
        private static LANLENOR.Visual.frmProduto EnviarPeloProduto(string conteudo, System.Action<string> antesDeEnviar = null)
        {
            // A unique temp file, so parallel or repeated runs do not share a path.
            string arquivo = Path.Combine(Path.GetTempPath(), Tela.Unico("produto").Replace(" ", "_") + ".txt");
            File.WriteAllText(arquivo, conteudo);
            var form = new LANLENOR.Visual.frmProduto();
            form.Show();
            Tela.Processar();
            // The click is handed over together with the file answer, so the choice is ready while
            // the click runs.
            P5.Tela.Responder(() => Tela.Campo<Button>(form, "btnUpload_1").PerformClick(), P5.Tela.EscolherArquivo(arquivo));
            // Receives the chosen path, so a caller can change the file between choosing and
            // sending.
            antesDeEnviar?.Invoke(arquivo);
            Clicar(form, "toolStrip_btn_send_upload");
            return form;
        }

        [Fact]
        public void ProdutoNaoDizQueOEnvioTerminouQuandoOArquivoNaoPodeSerLido()
        {
            using (new Tela())
            {
                // File.Delete fits Action<string>, so the file is removed after it is chosen and
                // before it is sent.
                var status = Tela.Campo<Label>(EnviarPeloProduto("desenho", File.Delete), "lbl_Status");
                // Waits until the status no longer starts with "Uploaded". The assert then
                // requires that the final text is not the completion message.
                Tela.Esperar(() => !status.Text.StartsWith("Uploaded"));
                Assert.NotEqual("Upload complete!", status.Text);
            }
        }

        [Fact]
        public void ProdutoEnviaArquivoVazioAteOFim()
        {
            using (new Tela())
            {
                var form = EnviarPeloProduto("");
                var status = Tela.Campo<Label>(form, "lbl_Status");
                // "Upload " with its trailing space matches "Upload complete!" but not "Uploaded".
                Tela.Esperar(() => status.Text.StartsWith("Upload "));
                Assert.Equal("Upload complete!", status.Text);
                // An empty file has no bytes to count, yet the bar must still end at 100.
                Assert.Equal(100, Tela.Campo<ProgressBar>(form, "progressBar").Value);
            }
        }

        [Fact]
        public void ListaDeArquivosGravaSeusItensEAoSerExcluidaDeVezLevaOsItens()
        {
            // Seeds a file type of this company and login for the type combo to list.
            object idTipo = Tela.Escalar("INSERT INTO tipo_desenho (tide_nome, tide_comentario, tide_ativo, tide_excluir, tide_id_client, tide_fk_id_company) " +
                "VALUES (@n, '', 1, 0, @u, @e) RETURNING id_tipo_desenho", ("@n", Tela.Unico("TIPO LISTA")), ("@u", mSessao.IdLoginPassword), ("@e", mSessao.IdEmpresa));
            string nome = Tela.Unico("LISTA");
            using (var tela = new Tela())
            {
                var form = new frmListaArquivos();
                form.Show();
                Tela.Processar();
                Tela.Campo<TextBox>(form, "txt_Nome").Text = nome;
                Tela.Campo<ComboBox>(form, "cboTipoArquivo").SelectedValue = idTipo;
                var itens = Tela.Campo<DataGridView>(form, "dgvItens");
                // Rows are added straight to the grid. The save is expected to write one item row
                // for each.
                itens.Rows.Add(null, "desenho.pdf", "");
                itens.Rows.Add(null, "modelo.step", "");
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbAdicinar");
                object idLista = Tela.Escalar("SELECT id_lista_arquivo FROM lista_arquivo WHERE la_nome_lista_arquivo = @n AND la_fk_id_company = @e", ("@n", nome), ("@e", mSessao.IdEmpresa));
                Assert.NotNull(idLista);
                // Two items linked to the new list show both grid rows were saved.
                Assert.Equal(2L, Tela.Escalar("SELECT COUNT(*) FROM lista_arquivo_item WHERE lai_fk_id_lista_arquivo = @l AND lai_fk_id_company = @e", ("@l", idLista), ("@e", mSessao.IdEmpresa)));

                // Col1 holds the list id; Com compares the two as strings.
                Tela.ClicarLinha(Tela.Campo<DataGridView>(form, "dgvDatos"), Com("Col1", idLista));
                // IsNewRow skips the grid's empty entry row, so only the two reloaded items are
                // counted.
                Assert.Equal(2, itens.Rows.Cast<DataGridViewRow>().Count(r => !r.IsNewRow));
                tela.Responder(DialogResult.Yes);
                Clicar(form, "tsbExcluirPerm");
                // The items are checked before the list; both must be gone after the permanent
                // delete.
                Assert.Equal(0L, Tela.Escalar("SELECT COUNT(*) FROM lista_arquivo_item WHERE lai_fk_id_lista_arquivo = @l", ("@l", idLista)));
                Assert.Equal(0L, Tela.Escalar("SELECT COUNT(*) FROM lista_arquivo WHERE id_lista_arquivo = @l", ("@l", idLista)));
            }
        }
    }
}
