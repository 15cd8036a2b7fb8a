/*
 * Runs the device registration window end to end through Roteiro. Its calls reach the form's
 * fields and handlers by name and answer the dialogs and windows the form opens. Each test applies
 * the session itself, creates catalog rows with CatalogoTests helpers, and opens the window
 * through the same static entry the main menu uses. It then passes Roteiro.Rodar a chain of steps.
 * Steps that return a bool act as conditions: record lookups and grid clicks return false until
 * the data is there. Variables such as tela and id are set by one step and read by later ones.
 * Results are checked straight in registro_dispositivo, dispositivo, dispositivo_entrada and
 * historico_vinculo.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;

namespace LANLENOR.Tests.P6
{
    public class CadastroDispositivoTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste mSessao;

        /// <summary>
        /// Unlike the P5 classes, the constructor does not apply the session; each test calls
        /// mSessao.Aplicar as its first step.
        /// </summary>
        public CadastroDispositivoTests(SessaoTeste sessao) { mSessao = sessao; }

        /// <summary>The registration window as the main menu opens it (JanelasDispositivo.AbrirRegistro).</summary>
        internal static void Abrir(Func<frmCadastroNovoDispositivo> criar)
        {
            // The type and method are named as strings. criar lets each test choose the
            // constructor the window is built with.
            Roteiro.Estatico("LANLENOR.Class.JanelasDispositivo", "AbrirRegistro", string.Empty, criar);
        }

        private static void Escrever(Form tela, string caixa, string texto) => Roteiro.Campo<TextBox>(tela, caixa).Text = texto;

        /// <summary>Clicks the grid row of the record, once the list has loaded it.</summary>
        private static bool ClicarRegistro(Form tela, long id)
        {
            // The grid draws from _cacheVirtualMode, so a row index is also a list index. The loop
            // stops at the shorter of the two while the grid is still filling.
            var cache = Roteiro.Campo<IList>(tela, "_cacheVirtualMode");
            DataGridView grade = Roteiro.Campo<DataGridView>(tela, "dgvDatos");
            for (int i = 0; i < cache.Count && i < grade.RowCount; i++)
            {
                // The id is read from the cached item by reflection; a null id becomes 0 and is
                // skipped.
                if (Convert.ToInt64(cache[i].GetType().GetProperty("rd_id_registro_dispositivo").GetValue(cache[i]) ?? 0) != id) continue;
                grade.ClearSelection();
                grade.Rows[i].Selected = true;
                // Selecting the row alone does not load it into the form, so dgvDatos_CellClick is
                // called directly with column 0 of that row.
                Roteiro.Chamar(tela, "dgvDatos_CellClick", grade, new DataGridViewCellEventArgs(0, i));
                return true;
            }
            // False means the record is not listed yet.
            return false;
        }

        /// <summary>Enter on the profile's row, once the profiles window has listed it.</summary>
        private static bool EscolherPerfil(Form perfis, string titulo)
        {
            // Any other window gets false, so this handler only acts on the profiles list.
            if (!(perfis is frmPerfilAlerta)) return false;
            IList visiveis = Roteiro.Campo<IList>(perfis, "mVisiveis");
            DataGridView lista = Roteiro.Campo<DataGridView>(perfis, "dgvDatos");
            for (int i = 0; i < visiveis.Count && i < lista.RowCount; i++)
            {
                object item = visiveis[i];
                // Each visible item holds a Perfil field, and that field's Titulo is compared to
                // the wanted title.
                object perfil = item.GetType().GetField("Perfil").GetValue(item);
                if (!Equals(perfil.GetType().GetProperty("Titulo").GetValue(perfil), titulo)) continue;
                // The current cell is set first, so the Enter handler sees this row as current.
                lista.CurrentCell = lista.Rows[i].Cells[0];
                Roteiro.Chamar(perfis, "AoTeclarNaLista", lista, new KeyEventArgs(Keys.Return));
                return true;
            }
            return false;
        }

        /// <summary>
        /// The column name is spliced into the SQL text. Probe and company go as parameters, so the
        /// same probe name under another company is not found.
        /// </summary>
        private static object Registro(string coluna, string sonda, int empresa) =>
            Roteiro.Valor("SELECT " + coluna + " FROM registro_dispositivo WHERE rd_id_sonda = @p0 AND rd_id_empresa = @p1", sonda, empresa);

        [Fact]
        public void RegistraAlteraExcluiRecuperaEApagaUmaSonda()
        {
            mSessao.Aplicar();
            // Eight hex characters of a Guid keep this run's names apart from earlier runs.
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            int tipo = CatalogoTests.NovoTipo("Tipo " + marca);
            int modelo = CatalogoTests.NovoModelo("Modelo " + marca, tipo, 2);
            string chip = "CHIP" + marca, sonda = "S-" + marca, perfil = "Perfil " + marca;
            // The profile belongs to the session's company and user.
            int idPerfil = CatalogoTests.Inserir("INSERT INTO perfil_alerta (pa_titulo, pa_fk_id_company, pa_id_usuario) VALUES (@p0, @p1, @p2) RETURNING id_perfil_alerta",
                perfil, mSessao.IdEmpresa, mSessao.IdLoginPassword);
            // A profile has at least two bands.
            Roteiro.Valor("INSERT INTO perfil_alerta_nivel (pan_fk_id_perfil_alerta, pan_ordem, pan_nome, pan_inicio_percentual, pan_cor) " +
                "VALUES (@p0, 1, 'Normal', 0, '#1F9D63'), (@p0, 2, 'Alerta', 80, '#E8590C')", idPerfil);
            // Set by the steps below and read by the later ones.
            long id = 0;
            frmCadastroNovoDispositivo tela = null;
            // The first step opens the window, and the next keeps looking for it until it is
            // visible.
            Roteiro.Rodar(() => Abrir(() => new frmCadastroNovoDispositivo()),
                () => (tela = Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && tela.Visible,
                () =>
                {
                    Escrever(tela, "txtIdArquivo", "ARQ-" + marca);
                    Escrever(tela, "txtIdModelo", "VOL-1");
                    Escrever(tela, "txtIdSonda", sonda);
                    Escrever(tela, "txtNomeSonda", "sonda " + marca);
                    Escrever(tela, "txtIdTipoDispositivo", tipo.ToString());
                    Escrever(tela, "txtIdModeloDispositivo", modelo.ToString());
                    Escrever(tela, "txtIdDispositivo", chip);
                    // The input is picked from the device's input menu.
                    Roteiro.Chamar(tela, "EscolherEntrada4X", chip, null);
                    // The menu item is found by Tag and compared with (short)2, because a boxed
                    // short never equals a boxed int 2.
                    Roteiro.Campo<ContextMenuStrip>(tela, "mMenuEntradas4X").Items.OfType<ToolStripMenuItem>()
                        .First(m => Equals(m.Tag, (short)2)).PerformClick();
                    // The menu is closed after the pick so it does not stay open over the form.
                    Roteiro.Campo<ContextMenuStrip>(tela, "mMenuEntradas4X").Close();
                    // The alert profile is picked in the profiles window the magnifier opens.
                    Roteiro.Responder((Func<Form, bool>)(perfis => EscolherPerfil(perfis, perfil)));
                    Roteiro.Campo<Button>(tela, "btnPerfilAlerta4X").PerformClick();
                    // The Yes returned here answers the confirmation of the Add click in the next
                    // step.
                    return Roteiro.Responder(DialogResult.Yes);
                },
                () => { Roteiro.Campo<ToolStripButton>(tela, "tsbAdicinar").PerformClick(); return true; },
                () => (id = Convert.ToInt64(Registro("rd_id_registro_dispositivo", sonda, mSessao.IdEmpresa) ?? 0L)) > 0,
                () => ClicarRegistro(tela, id),
                () =>
                {
                    // Clicking the record loads the chip back into the form, together with the
                    // model name from the catalog.
                    Assert.Equal(chip, Roteiro.Campo<TextBox>(tela, "txtIdDispositivo").Text);
                    Assert.Equal("Modelo " + marca, Roteiro.Campo<TextBox>(tela, "txtModeloDispositivo").Text);
                    Escrever(tela, "txtNumeroSerie", "SN-" + marca);
                    // The Yes is registered before the click that asks for it, as are the ones
                    // that follow.
                    Roteiro.Responder(DialogResult.Yes);
                    Roteiro.Campo<ToolStripButton>(tela, "tsbAlterar").PerformClick();
                    return true;
                },
                () => ClicarRegistro(tela, id),
                () => { Roteiro.Responder(DialogResult.Yes); Roteiro.Campo<ToolStripButton>(tela, "tsbExcluir").PerformClick(); return true; },
                () => Equals(Registro("rd_excluir", sonda, mSessao.IdEmpresa), true),
                () => ClicarRegistro(tela, id),
                () => { Roteiro.Responder(DialogResult.Yes); Roteiro.Campo<ToolStripButton>(tela, "tsbRecuperarExcluido").PerformClick(); return true; },
                () => Equals(Registro("rd_excluir", sonda, mSessao.IdEmpresa), false),
                () =>
                {
                    Assert.Equal("SN-" + marca, Registro("rd_numero_serie", sonda, mSessao.IdEmpresa));
                    // Input 2, picked from the menu, is stored as a short.
                    Assert.Equal((short)2, Registro("rd_numero_entrada", sonda, mSessao.IdEmpresa));
                    Assert.Equal(idPerfil, Registro("rd_id_perfil_alerta", sonda, mSessao.IdEmpresa));
                    // Saving also set the chip's model in the dispositivo table.
                    Assert.Equal(modelo, Roteiro.Valor("SELECT di_fk_id_modelo_dispositivo FROM dispositivo WHERE id_dispositivo = @p0", chip));
                    // The link opened on saving was closed by the soft delete.
                    Assert.Equal(1L, Roteiro.Valor("SELECT COUNT(*) FROM historico_vinculo WHERE hv_fk_id_registro_dispositivo = @p0 AND hv_fim IS NOT NULL AND hv_numero_entrada = 2", (int)id));
                    return ClicarRegistro(tela, id);
                },
                () => { Roteiro.Responder(DialogResult.Yes); Roteiro.Campo<ToolStripButton>(tela, "tsbExcluirPerm").PerformClick(); return true; },
                () => Registro("rd_id_registro_dispositivo", sonda, mSessao.IdEmpresa) == null,
                () => { tela.Close(); return true; });
            Assert.Equal(0, Roteiro.SemResposta);
        }

        /// <summary>A deleted record of the same probe, order, product, version and serial does not block a new one.</summary>
        [Fact]
        public void RegistraDeNovoUmaSondaExcluida()
        {
            mSessao.Aplicar();
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            string sonda = "S-" + marca;
            // A soft-deleted record with the same probe, order 7, product 8, version V1 and serial
            // that the form fills in below.
            Roteiro.Valor("INSERT INTO registro_dispositivo (rd_id_arquivo, rd_id_modelo, rd_id_sonda, rd_id_ordem_compra, rd_id_codigo_produto, " +
                "rd_versao_produto, rd_numero_serie, rd_id_empresa, rd_excluir) VALUES ('ARQ-ANTIGO', 'VOL-1', @p0, 7, 8, 'V1', @p1, @p2, true)",
                sonda, "SN-" + marca, mSessao.IdEmpresa);
            frmCadastroNovoDispositivo tela = null;
            Roteiro.Rodar(() => Abrir(() => new frmCadastroNovoDispositivo()),
                () => (tela = Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && tela.Visible,
                () =>
                {
                    Escrever(tela, "txtIdArquivo", "ARQ-" + marca);
                    Escrever(tela, "txtIdModelo", "VOL-1");
                    Escrever(tela, "txtIdSonda", sonda);
                    Escrever(tela, "txtNomeSonda", "sonda " + marca);
                    Escrever(tela, "txtIdOrdemCompra", "7");
                    Escrever(tela, "txtIdProduto", "8");
                    Escrever(tela, "txtVersionProducto", "V1");
                    Escrever(tela, "txtNumeroSerie", "SN-" + marca);
                    Roteiro.Responder(DialogResult.Yes);
                    Roteiro.Campo<ToolStripButton>(tela, "tsbAdicinar").PerformClick();
                    return true;
                },
                () => { tela.Close(); return true; });
            // Exactly one live record must exist for the probe after the Add.
            Assert.Equal(1L, Roteiro.Valor("SELECT COUNT(*) FROM registro_dispositivo WHERE rd_id_sonda = @p0 AND rd_excluir = false", sonda));
            Assert.Equal(0, Roteiro.SemResposta);
        }

        [Fact]
        public void RenomeiaOApelidoDeUmaEntradaDoDispositivo()
        {
            mSessao.Aplicar();
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            int tipo = CatalogoTests.NovoTipo("Tipo " + marca);
            int modelo = CatalogoTests.NovoModelo("Modelo " + marca, tipo, 2);
            string chip = "CHIP" + marca;
            frmCadastroNovoDispositivo tela = null;
            Roteiro.Rodar(() => Abrir(() => new frmCadastroNovoDispositivo()),
                () => (tela = Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && tela.Visible,
                () =>
                {
                    Escrever(tela, "txtIdTipoDispositivo", tipo.ToString());
                    Escrever(tela, "txtIdModeloDispositivo", modelo.ToString());
                    Escrever(tela, "txtIdDispositivo", chip);
                    // The input menu for the chip is built here; the existing comment below
                    // explains which item renames input 2.
                    Roteiro.Chamar(tela, "EscolherEntrada4X", chip, null);
                    ContextMenuStrip menu = Roteiro.Campo<ContextMenuStrip>(tela, "mMenuEntradas4X");
                    // The rename items follow the input items: the last one renames input 2.
                    ToolStripMenuItem renomear = menu.Items.OfType<ToolStripMenuItem>().Last();
                    // The menu is closed before the click. The text reply is registered first and
                    // becomes the new nickname.
                    menu.Close();
                    Roteiro.Responder("Lado esquerdo");
                    renomear.PerformClick();
                    return true;
                },
                () => { tela.Close(); return true; });
            Assert.Equal("Lado esquerdo", Roteiro.Valor("SELECT de_apelido FROM dispositivo_entrada WHERE de_fk_id_dispositivo = @p0 AND de_numero_entrada = 2", chip));
            // The nickname row is stored under the session's company.
            Assert.Equal(mSessao.IdEmpresa, Roteiro.Valor("SELECT de_fk_id_company FROM dispositivo_entrada WHERE de_fk_id_dispositivo = @p0", chip));
            Assert.Equal(0, Roteiro.SemResposta);
        }

        /// <summary>
        /// Opened for a probe of a part (as the 4XCAD helper asks): the plane distance is the
        /// thickness; wear in mm gives the percentage and the minimum, and a real thickness below
        /// the wear blocks the save.
        /// </summary>
        [Fact]
        public void DesgasteEmMmDaPercentualEMinimaEEspessuraMenorBarraGravacao()
        {
            mSessao.Aplicar();
            string sonda = "S-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            frmCadastroNovoDispositivo tela = null;
            // Commas become dots and the text is parsed with the invariant culture, so the checks
            // do not depend on the machine's decimal separator.
            Func<string, decimal> numero = c => decimal.Parse(Roteiro.Campo<TextBox>(tela, c).Text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            // The four-string constructor opens the window for a given probe, with
            // DistanciaSondaPlano set to 10.
            Roteiro.Rodar(() => Abrir(() => new frmCadastroNovoDispositivo("ARQ-1", "VOL-1", sonda, "sonda") { DistanciaSondaPlano = "10" }),
                () => (tela = Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && tela.Visible,
                () =>
                {
                    Assert.Equal(10m, tela.EspessuraQueVale);
                    // With a thickness of 10, a wear of 2.5 mm gives 2.5 / 10 = 25% and a minimum
                    // of 10 - 2.5 = 7.5.
                    Escrever(tela, "txtDegasteMaximoMM", "2.5");
                    Assert.Equal(25m, numero("txtDegasteMaximoPerc"));
                    Assert.Equal(7.5m, numero("txtEspessuraMinima"));
                    // A real thickness of 2 is below the 2.5 mm of wear. The notice is answered
                    // with OK and the Add saves nothing.
                    Escrever(tela, "txtEspessuraReal4X", "2");
                    Roteiro.Responder(DialogResult.OK);
                    Roteiro.Campo<ToolStripButton>(tela, "tsbAdicinar").PerformClick();
                    // One registration window at a time: asking for another probe points at this one.
                    Roteiro.Responder(DialogResult.OK);
                    Abrir(() => new frmCadastroNovoDispositivo("ARQ-2", "VOL-1", "outra", "outra"));
                    // The second Abrir leaves a single registration window open.
                    Assert.Single(Application.OpenForms.OfType<frmCadastroNovoDispositivo>());
                    return true;
                },
                () => { tela.Close(); return true; });
            // No record exists for the probe after the blocked save.
            Assert.Null(Roteiro.Valor("SELECT rd_id_registro_dispositivo FROM registro_dispositivo WHERE rd_id_sonda = @p0", sonda));
            Assert.Equal(0, Roteiro.SemResposta);
        }

        /// <summary>Type and model come from the catalog windows the magnifiers open; the model list follows the type.</summary>
        [Fact]
        public void EscolheTipoEModeloPelasLupasDaFicha()
        {
            mSessao.Aplicar();
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            int tipo = CatalogoTests.NovoTipo("Tipo " + marca);
            int modelo = CatalogoTests.NovoModelo("Modelo " + marca, tipo, 3);
            // A second model with the same prefix sits under another type. The search "Modelo "
            // plus marca matches both names, so only a list filtered by the chosen type shows one
            // row.
            CatalogoTests.NovoModelo("Modelo " + marca + " de outro tipo", CatalogoTests.NovoTipo("Outro " + marca), 1);
            frmCadastroNovoDispositivo tela = null;
            Roteiro.Rodar(() => Abrir(() => new frmCadastroNovoDispositivo()),
                () => (tela = Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && tela.Visible,
                () =>
                {
                    // Each handler is registered before its magnifier click. Type goes first
                    // because the model list follows it.
                    Roteiro.Responder((Func<Form, bool>)(janela => EscolherNoCatalogo(janela, "Tipo " + marca, "Tipo " + marca)));
                    Roteiro.Campo<Button>(tela, "btnTipoDispositivo4X").PerformClick();
                    Roteiro.Responder((Func<Form, bool>)(janela => EscolherNoCatalogo(janela, "Modelo " + marca, "Modelo " + marca)));
                    Roteiro.Campo<Button>(tela, "btnModeloDispositivo4X").PerformClick();
                    return true;
                },
                () => { tela.Close(); return true; });
            // Read after the window closes: the ids came back from the catalog picks, and the
            // model name was filled in.
            Assert.Equal(tipo.ToString(), Roteiro.Campo<TextBox>(tela, "txtIdTipoDispositivo").Text);
            Assert.Equal(modelo.ToString(), Roteiro.Campo<TextBox>(tela, "txtIdModeloDispositivo").Text);
            Assert.Equal("Modelo " + marca, Roteiro.Campo<TextBox>(tela, "txtModeloDispositivo").Text);
        }

        /// <summary>Searches the catalog window and presses Enter once the only row left is the wanted one.</summary>
        private static bool EscolherNoCatalogo(Form janela, string busca, string nome)
        {
            // Other windows get false and are left alone.
            if (!(janela is JanelaCatalogo4X)) return false;
            DataGridView grade = Roteiro.Campo<DataGridView>(janela, "dgvDatos");
            TextBox caixa = Roteiro.Campo<TextBox>(janela, "txt_buscar");
            // The search text is set only when it differs, so repeated calls just wait for the
            // grid.
            if (caixa.Text != busca) caixa.Text = busca;
            // Stays false until the grid has narrowed to one row whose first cell is the wanted
            // name.
            if (grade.RowCount != 1 || !Equals(grade.Rows[0].Cells[0].Value, nome)) return false;
            grade.CurrentCell = grade.Rows[0].Cells[0];
            // Pressing Enter on that row through AoTeclarNaLista makes the pick.
            Roteiro.Chamar(janela, "AoTeclarNaLista", grade, new KeyEventArgs(Keys.Return));
            return true;
        }
    }
}
