/*
 * Edits the tipo_desenho records on frmCadastroSimples4X, which supplies the grid, paging,
 * permission and confirmation helpers called here. The constructor builds an edit panel with a
 * read-only id and an upper-case description. cargar feeds mclassTbl's paged query into Listar,
 * and a row click copies the record back into the fields. Add and alter reject names already used
 * by an active record; recovery and permanent deletion go through the base class's Recuperar and
 * ExcluirDeVez, using the reference map below.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Cadastro de tipos de arquivo (tabela tipo_desenho, mclassTblTipoDesenho), no molde de frmTipoMaquina; tide_id_client guarda o usuário que gravou.
    /// </summary>
    public class frmTipoDesenho : frmCadastroSimples4X<GetSetGlobal>
    {
        // Tabelas que referenciam o tipo de arquivo e bloqueiam a exclusão permanente.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosTipoDesenho = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo", "arquivo_fk_id_tipo_arquivo"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "desenho_tecnico", "desenho_fk_id_tipo_desenho")
        };

        private readonly mclassTblTipoDesenho mclassTbl = new mclassTblTipoDesenho();
        /// <summary>
        /// Single instance reused across operations; cargarDatos writes into it before each data
        /// call.
        /// </summary>
        private readonly GetSetGlobal elementList = new GetSetGlobal();
        private TextBox txt_Id, txt_Descricao;

        public bool SendCellValuesToParent { get; set; } = true;
        public bool ExecuteCellDoubleClick { get; set; } = true;

        public frmTipoDesenho() : base(7) // GESTAO_PRODUTOS_CADASTRO_PROJETO_TIPO
        {
            var pnl_edt = new Panel { Dock = DockStyle.Top, Height = 60, Name = "pnl_edt" };
            txt_Id = new TextBox { Name = "txt_Id", Location = new Point(8, 28), Width = 60, ReadOnly = true };
            // Upper-case casing means the description is entered, and therefore saved, in
            // capitals.
            txt_Descricao = new TextBox { Name = "txt_Descricao", Location = new Point(76, 28), Width = 220, CharacterCasing = CharacterCasing.Upper };
            pnl_edt.Controls.AddRange(new Control[] { Rotulo("lbl_Identificador", 8, 8), txt_Id, Rotulo("lbl_Descripcion", 76, 8), txt_Descricao });
            // The panel sits above a grid with two columns: id and name.
            Montar(pnl_edt, new Size(580, 440), "Col1", "Col2");
        }

        protected override void cargar(string filtro = "")
        {
            // Listar receives a page fetcher by offset, selectors for the access area and the
            // excluded and active flags used for row visibility, and the cells shown for each row.
            Listar(offset => mclassTbl.consultaPaginada(filtro, _pageSize, offset), t => t.id_area_acesso, t => t.tide_excluir, t => t.tide_ativo,
                t => new object[] { t.id_tipo_desenho, t.tide_nome });
        }

        protected override void dgvDatos_CellClick(int linha)
        {
            GetSetGlobal t = _linhas[linha];
            txt_Id.Text = t.id_tipo_desenho.ToString();
            txt_Descricao.Text = t.tide_nome;
            // Adjusts the toolbar to the access area of the user who saved the row.
            AplicarPermissao(t.id_area_acesso);
        }

        private void cargarDatos()
        {
            // With an empty id field, elementList keeps whatever id it already had.
            if (txt_Id.Text.Trim() != "") elementList.id_tipo_desenho = int.Parse(txt_Id.Text.Trim());
            elementList.tide_nome = txt_Descricao.Text.Trim();
        }

        protected override void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
        }

        protected override void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Returns at the first failed check: a missing description, then a declined
            // confirmation.
            if (!DadosInformados(txt_Descricao.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_19dbfdaab8"))) return;
            cargarDatos();
            // Passing 0 as the id to ignore makes every active record with this name count as a
            // duplicate.
            if (!Repetido(mclassTbl.fa_VerificaDuplicadoTipoDesenhoAtivo(0, elementList.tide_nome)))
                Gravou(mclassTbl.agregar(elementList));
        }

        protected override void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text == "" || !DadosInformados(txt_Descricao.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_6682612c56"))) return;
            cargarDatos();
            // The record's own id is excluded, so saving it with an unchanged name is not a
            // duplicate.
            if (!Repetido(mclassTbl.fa_VerificaDuplicadoTipoDesenhoAtivo(elementList.id_tipo_desenho, elementList.tide_nome)))
                Gravou(mclassTbl.alterar(elementList));
        }

        protected override void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text == "" || !Confirmar(mensagens.mensagens.msg11)) return;
            cargarDatos();
            Gravou(mclassTbl.excluir(elementList));
        }

        protected override void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text == "") return;
            int id = int.Parse(txt_Id.Text);
            GetSetGlobal atual = mclassTbl.consultarTipoDesenhoPorId(id);
            // Re-read from the database; only a record flagged tide_excluir 1 can be recovered.
            if (atual == null || atual.tide_excluir != 1)
            {
                Avisar(mensagens.mensagens.msgRecupExcluidoJaAtivo);
                return;
            }
            // Recuperar gets the current name, the prompt text, a duplicate test that ignores this
            // id, a plain restore, a restore under a new name, and permanent deletion as the
            // remaining choice.
            Recuperar(atual.tide_nome, LanguageManager.T("mb_a0578b28ae") + atual.tide_nome + "'.\n" + LanguageManager.T(ChaveTraducao.Generico.RecuperarAlterarNomeFazer)
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarDeletarRegistro) + LanguageManager.T(ChaveTraducao.Generico.RecuperarCancelarOperacao),
                nome => mclassTbl.fa_VerificaDuplicadoTipoDesenhoAtivo(id, nome), () => mclassTbl.recuperarExcluidoTipoDesenho(id),
                nome => mclassTbl.recuperarExcluidoComNovoNomeTipoDesenho(id, nome), () => ExcluirDeVez(id));
        }

        protected override void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // No confirmation here; the base ExcluirDeVez handles the rest.
            if (txt_Id.Text != "") ExcluirDeVez(int.Parse(txt_Id.Text));
        }

        private void ExcluirDeVez(int id)
        {
            // Table name, key column, id and the links that block deletion.
            ExcluirDeVez("tipo_desenho", "id_tipo_desenho", id, _mapaVinculosInternosTipoDesenho);
        }
    }
}
