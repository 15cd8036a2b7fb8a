/*
 * Implements the form's data actions: loading the grid, debounced search, copying a clicked row
 * into the edit fields, and adding, editing, soft-deleting, recovering and permanently deleting
 * access groups through classTblGrupoAcesso and complexClass. Each write reads the edit fields
 * into elementList via cargarDatos and calls the table methods; on success it reloads the grid and
 * clears the fields. Recovery handles a name clash with an active group by offering a rename or a
 * permanent deletion. Permanent deletion relies on two static maps: tables whose rows block it and
 * tables whose rows are deleted with the group.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.Class;
using gv;
using Microsoft.VisualBasic;

namespace LANLENOR
{
    public partial class frmGrupoAcesso : Form , IFormularioTraduzivel
    {
        /// <summary>
        /// Altura das linhas do DataGridView.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// Linked tables checked before a permanent delete; each entry names a table and the column
        /// holding the group id. The array is static readonly, so its labels are translated once,
        /// when the class is first used.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosGrupoAcesso = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("mb_c9b5a676f8"), "login_password", "lp_fk_id_grupo_acesso"),
            VinculoInternoDef.Direto(LanguageManager.T("tx_f584fec3fb"), "registro_dispositivo", "rd_id_grupo_acesso"),
        };

        /// <summary>
        /// Passed to the permanent delete as the group's associations, matched by
        /// rps_id_grupo_acesso.
        /// </summary>
        private static readonly AssociacaoExclusaoDef[] _associacoesExclusaoGrupoAcesso = new AssociacaoExclusaoDef[]
        {
            AssociacaoExclusaoDef.Por("role_permissao_sistema", "rps_id_grupo_acesso"),
        };

        /// <summary>
        /// cargar.
        /// </summary>
        /// <param name="filtro"></param>
        private void cargar(string filtro = "")
        {
            // Virtual mode and paging are both on by default, so loading normally goes through
            // cargarVirtualGrupoAcesso. The code below runs only when paging is off.
            if (DeveUsarCargaPaginadaVirtual())
            {
                cargarVirtualGrupoAcesso(filtro);
                return;
            }

            if (_virtualModoAtivo)
            {
                PrepararCacheGridGrupoAcessoSeAtivo();
            }
            else
            {
                dgvDatos.Rows.Clear();
            }

            dgvDatos.Refresh();

            /* limpar sempre */
            vGetSetG.Clear();
            // Loads all matching records in one query. Unlike the paged path, no visibility check
            // is applied, and every record becomes a grid row.
            vGetSetG = mclassTblGrupoAcesso.consulta(filtro);

            for (int i = 0; i < vGetSetG.Count(); i++)
            {
                dgvDatos.RowTemplate.Height = ROW_HEIGTH;

                if (_virtualModoAtivo)
                {
                    // Color.Empty leaves each row on the grid's default color, because this path
                    // has no visibility result.
                    AdicionarLinhaAoCacheGrupoAcesso(MontarLinhaCacheGrupoAcesso(vGetSetG[i]), Color.Empty);
                }
                else
                {
                    dgvDatos.Rows.Add(new object[]
                    {
                        vGetSetG[i].id_grupo_acesso,
                        vGetSetG[i].ga_nome,
                        vGetSetG[i].ga_comentario
                    });
                }
            }

            /* Finaliza aplicacao do cache no grid virtual */
            AplicarCacheNoGridSeAtivo();

        }

        /// <summary>
        /// txt_buscar_TextChanged.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_buscar_TextChanged(object sender, EventArgs e)
        {
            // The text is trimmed, so leading and trailing spaces never reach the query. When the
            // timer exists, the load waits until it fires.
            _debounceUltimoTexto = txt_buscar.Text.Trim();

            if (_debounceBuscaTimer == null)
            {
                cargar(_debounceUltimoTexto);
                return;
            }

            _debounceBuscaTimer.Stop();
            // Stop followed by Start restarts the 300 ms countdown, so each keystroke postpones
            // the search.
            _debounceBuscaTimer.Start();
        }

        /// <summary>
        /// dgvDatos_CellClick.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvDatos_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            /* edicao */
            if (e.RowIndex >= 0)
            {
                // Cells are read by column name, and Convert.ToString turns a null cell into empty
                // text instead of throwing.
                DataGridViewRow linha = dgvDatos.Rows[e.RowIndex];
                txt_Id.Text = Convert.ToString(linha.Cells["Col1"].Value);
                txt_Descricao.Text = Convert.ToString(linha.Cells["Col2"].Value);
                txt_Comentario.Text = Convert.ToString(linha.Cells["Col3"].Value);
            }

        }

        /// <summary>
        /// tsbAdicinar_Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // The default button is No, so pressing Enter does not add. The record is built from
            // the edit fields, including any id left in txt_Id by a clicked row.
            if (MessageBox.Show(LanguageManager.T("mb_19dbfdaab8"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();

                /* Como o campo possui restrição de valor único no banco de dados, é necessário uma validação manual do formulario para que não ocorra erros no sistema.*/
                String duplicadoInstanciaBanco = elementList.ga_nome;

                //pesquisa na base de dados se existe um grupo com o mesmo nome
                if (!mclassTblGrupoAcesso.fa_verificaDuplicadoGrupoAcesso(duplicadoInstanciaBanco))
                {
                    if (mclassTblGrupoAcesso.agregar(elementList))
                    {
                        // cargar() runs with its default filter, not with txt_buscar's text.
                        this.cargar();
                        this.limparDatos();
                    }
                    else
                    {
                        MessageBox.Show(LanguageManager.T("mb_3af0322306"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                }
            }
        }

        /// <summary>
        /// Cargar Datos.
        /// </summary>
        private void cargarDatos()
        {
            //cargar datos para redactar comandoSQL
            if (txt_Id.Text.Trim() != "")
            {
                // int.Parse throws on text that is not a whole number. txt_Id is read-only and
                // filled only from a grid row's id, so it holds either a number or nothing.
                elementList.id_grupo_acesso = int.Parse(this.txt_Id.Text.Trim());
            }
            else
            {
                // A blank id becomes 0.
                elementList.id_grupo_acesso = 0;
            }

            // Trimmed, so surrounding spaces are neither stored nor seen by the duplicate check.
            elementList.ga_nome = this.txt_Descricao.Text.Trim();
            elementList.ga_comentario = this.txt_Comentario.Text.Trim();

        }

        /// <summary>
        /// Limpar Datos.
        /// </summary>
        private void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
            txt_Comentario.Text = "";
        }

        /// <summary>
        /// tsbAtualizar_Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbAtualizar_Click(object sender, EventArgs e)
        {
            // Reloads at once with the current search text, bypassing the debounce timer.
            cargar(txt_buscar.Text.Trim());
        }

        /// <summary>
        /// tsbSair_Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// tsbClearUpload_Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            // Clears the id and the name only; txt_Comentario keeps its text.
            txt_Id.Text = "";
            txt_Descricao.Text = "";
        }

        /// <summary>
        /// tsbAlterar_Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // A name is required, and the confirmation defaults to No.
            if (!validaDados()) { return; };

            if (MessageBox.Show(LanguageManager.T("mb_6682612c56"), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();

                // alterar takes the id from txt_Id, so the row last clicked in the grid is the one
                // updated.
                if (mclassTblGrupoAcesso.alterar(elementList))
                {
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_eda154d78e"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// tsbExcluir_Click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (!validaDados()) { return; };

            if (MessageBox.Show(LanguageManager.T(""), LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                cargarDatos();

                // The id is captured so the permission rows are changed for the same group that
                // excluir receives.
                int idGrupoExcluir = elementList.id_grupo_acesso;

                // The second call runs only if excluir succeeds. If excluir succeeds and the
                // second call fails, the error message is still shown, after excluir has already
                // run.
                if (mclassTblGrupoAcesso.excluir(elementList)
                    && mclassTblGrupoAcesso.AlteraLinhasPorIdGrupoAcessoPermissaoSistemaExcluirRole(idGrupoExcluir))
                {
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
        }

        /// <summary>
        /// Recupera um grupo de acesso marcado como excluido. Se o nome ja estiver
        /// ocupado por outro grupo ativo, oferece renomear e recuperar, ou excluir
        /// o grupo permanentemente.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // A group must be selected; without an id there is nothing to look up.
            if (txt_Id.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T("mb_11286bc617"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            cargarDatos();

            int idGrupoRecuperar = elementList.id_grupo_acesso;

            // Reads the stored record, so the checks below use the database's ga_excluir and name,
            // not the edit fields.
            GetSetManagement.GetSetGlobal grupoExcluido = mclassTblGrupoAcesso.consultarGrupoAcessoPorId(idGrupoRecuperar);

            if (grupoExcluido == null)
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Only a record whose ga_excluir equals 1 can be recovered; any other value stops
            // here.
            if (grupoExcluido.ga_excluir != 1)
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // fa_VerificaDuplicadoGrupoAcessoAtivo returning true means an active group holds the
            // name, which leads to the three-way choice below. Otherwise the group is recovered
            // under its stored name.
            if (!mclassTblGrupoAcesso.fa_VerificaDuplicadoGrupoAcessoAtivo(idGrupoRecuperar, grupoExcluido.ga_nome))
            {
                if (MessageBox.Show(LanguageManager.T("mb_a324da4876"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                {
                    return;
                }

                // Recovering the group and recovering its permission rows must both succeed, and
                // the second runs only after the first does.
                if (mclassTblGrupoAcesso.recuperarExcluidoGrupoAcesso(idGrupoRecuperar)
                    && mclassTblGrupoAcesso.RecuperaLinhasPorIdGrupoAcessoPermissaoSistemaRecuperarRole(idGrupoRecuperar))
                {
                    this.cargar();
                    this.limparDatos();
                }
                else
                {
                    MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return;
            }

            // Yes renames and recovers, No offers permanent deletion, and Cancel, the default
            // button, does nothing.
            DialogResult resposta = MessageBox.Show(LanguageManager.T("mb_a0578b28ae")
                + grupoExcluido.ga_nome + "'.\n"
                + LanguageManager.T("")
                + LanguageManager.T("")
                + LanguageManager.T("")
                + LanguageManager.T(""),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button3);

            if (resposta == DialogResult.Yes)
            {
                RenomearERecuperarGrupoAcesso(idGrupoRecuperar, grupoExcluido.ga_nome);
                return;
            }

            if (resposta == DialogResult.No)
            {
                ExcluirPermanenteGrupoAcessoRecuperacaoBloqueada(idGrupoRecuperar);
            }
        }

        private void RenomearERecuperarGrupoAcesso(int idGrupoAcesso, string nomeAtual)
        {
            string novoNome;
            while (true)
            {
                // InputBox returns an empty string on Cancel. The input is trimmed and uppercased,
                // like names typed in txt_Descricao.
                novoNome = Interaction.InputBox(
                    LanguageManager.T("mb_e80cf7991e"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    nomeAtual, -1, -1).Trim().ToUpper();

                // Blank input, including Cancel, leaves the group deleted and unchanged.
                if (novoNome == "")
                {
                    return;
                }

                // The loop repeats until the name clashes with no active group. For example,
                // entering "vendas 2" checks "VENDAS 2"; if that name is also taken, a warning
                // appears and the box opens again with the original name.
                if (!mclassTblGrupoAcesso.fa_VerificaDuplicadoGrupoAcessoAtivo(idGrupoAcesso, novoNome))
                {
                    break;
                }

                MessageBox.Show(LanguageManager.T("'") + novoNome + LanguageManager.T("'."),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            // Renames and recovers the group in one call, then recovers its permission rows; the
            // second call runs only if the first succeeds.
            if (mclassTblGrupoAcesso.recuperarExcluidoComNovoNomeGrupoAcesso(idGrupoAcesso, novoNome)
                && mclassTblGrupoAcesso.RecuperaLinhasPorIdGrupoAcessoPermissaoSistemaRecuperarRole(idGrupoAcesso))
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T("mb_81793b09cf"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ExcluirPermanenteGrupoAcessoRecuperacaoBloqueada(int idGrupoAcesso)
        {
            // The confirmation defaults to No.
            if (MessageBox.Show(LanguageManager.T(
                ""),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) != DialogResult.Yes)
            {
                return;
            }

            // Any status other than Sucesso, including a block by linked records, shows the same
            // error.
            if (new complexClass().excluirPermanenteComGuardaVinculos("grupo_acesso", "id_grupo_acesso", idGrupoAcesso, _mapaVinculosInternosGrupoAcesso, _associacoesExclusaoGrupoAcesso).Status == StatusExclusaoPermanente.Sucesso)
            {
                this.cargar();
                this.limparDatos();
            }
            else
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// validaDados.
        /// </summary>
        private bool validaDados(){

            // Only the name is required; the id and the comment are not checked.
            if (txt_Descricao.Text.Trim() == "")
            {
                MessageBox.Show(LanguageManager.T(""));
                return false;
            }

            return true;
        }

        /// <summary>
        /// txt_Descricao_KeyPress.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Uppercases each lowercase letter as it is typed. Pasted text raises no KeyPress per
            // character and is left as it is. The designer also attaches this handler to
            // txt_Comentario.
            if (Char.IsLower(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }

        /// <summary>
        /// Exclui definitivamente o grupo de acesso selecionado, mas somente
        /// quando nao existe nenhum vinculo bloqueante cadastrado
        /// (login_password ou registro_dispositivo no mesmo grupo). As linhas
        /// de role_permissao_sistema do grupo sao removidas junto.
        /// </summary>
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (!validaDados()) { return; };

            cargarDatos();

            int idGrupoAcesso = elementList.id_grupo_acesso;

            complexClass _complexClass = new complexClass();

            // Links are checked before the user is asked, so a blocked group never reaches the
            // confirmation prompt.
            ResultadoConsultaVinculos consultaVinculos = _complexClass.consultarVinculosInternos(
                _mapaVinculosInternosGrupoAcesso, idGrupoAcesso);

            // If the link check itself does not succeed, no deletion is attempted.
            if (consultaVinculos.Status != StatusConsultaVinculos.Sucesso)
            {
                MessageBox.Show(
                    LanguageManager.T(""),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }

            if (consultaVinculos.Vinculos.Count > 0)
            {
                MessageBox.Show(
                    LanguageManager.T("")
                        + LanguageManager.T("")
                        + complexClass.FormatarListaVinculos(consultaVinculos.Vinculos),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
                return;
            }

            if (MessageBox.Show(
                    LanguageManager.T(""),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // The delete returns its own status, which can still be BloqueadoPorVinculos, so
                // each outcome is handled below.
                ResultadoExclusaoPermanente resultado = _complexClass.excluirPermanenteComGuardaVinculos(
                    "grupo_acesso",
                    "id_grupo_acesso",
                    idGrupoAcesso,
                    _mapaVinculosInternosGrupoAcesso,
                    _associacoesExclusaoGrupoAcesso);

                if (resultado.Status == StatusExclusaoPermanente.Sucesso)
                {
                    this.cargar();
                    this.limparDatos();
                }
                else if (resultado.Status == StatusExclusaoPermanente.BloqueadoPorVinculos)
                {
                    // Lists the blocking links when the result carries any; otherwise shows a
                    // general message.
                    MessageBox.Show(
                        resultado.Vinculos.Count > 0
                            ? LanguageManager.T("mb_7110f0372c")
                              + complexClass.FormatarListaVinculos(resultado.Vinculos)
                            : LanguageManager.T(""),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                }
                else if (resultado.Status == StatusExclusaoPermanente.FalhaVerificacao)
                {
                    MessageBox.Show(
                        LanguageManager.T(""),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                }
                else
                {
                    MessageBox.Show(
                        LanguageManager.T(""),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
            }
        }
    }
}
