/*
 * A machine-family register built on the generic frmCadastroSimples4X base. The constructor builds
 * the edit panel and passes it to Montar with three grid columns, and cargar pages through the
 * table through Listar. A grid click copies the record into the text boxes, and each toolbar
 * handler reads them back into the shared elementList through cargarDatos before calling the table
 * class. Add and alter first check for an active record with the same name. Restoring a deleted
 * record and permanent deletion go through the base helpers Recuperar and ExcluirDeVez, using the
 * map of linked tables.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Cadastro de famílias de máquina (tabela familia_maquina, classTblFamiliaMaquina), no molde de frmTipoMaquina.
    /// </summary>
    public class frmFamiliaMaquina : frmCadastroSimples4X<GetSetGlobal>
    {
        // Tabelas que referenciam a família de máquina e bloqueiam a exclusão permanente.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosFamiliaMaquina = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "codigo_produto", "cp_fk_id_familia_maquina"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo", "arquivo_fk_id_familia_maquina"),
            VinculoInternoDef.Direto(LanguageManager.T(""), "desenho_tecnico", "desenho_fk_id_familia_maquina")
        };

        private readonly classTblFamiliaMaquina mclassTbl = new classTblFamiliaMaquina();
        /// <summary>
        /// A single instance is filled by cargarDatos and reused by every add, alter and delete on
        /// this form.
        /// </summary>
        private readonly GetSetGlobal elementList = new GetSetGlobal();
        private TextBox txt_Id, txt_Descricao, txt_Comentario;

        public frmFamiliaMaquina() : base(3) // GESTAO_PRODUTOS_CADASTRO_FAMILIA_MAQUINAS
        {
            var pnl_edt = new Panel { Dock = DockStyle.Top, Height = 60, Name = "pnl_edt" };
            txt_Id = new TextBox { Name = "txt_Id", Location = new Point(8, 28), Width = 60, ReadOnly = true };
            // Names are turned into uppercase as they are typed, so they are stored in uppercase.
            txt_Descricao = new TextBox { Name = "txt_Descricao", Location = new Point(76, 28), Width = 220, CharacterCasing = CharacterCasing.Upper };
            txt_Comentario = new TextBox { Name = "txt_Comentario", Location = new Point(304, 28), Width = 260 };
            pnl_edt.Controls.AddRange(new Control[] { Rotulo("lbl_Identificador", 8, 8), txt_Id, Rotulo("lbl_Descripcion", 76, 8), txt_Descricao, Rotulo("label1", 304, 8), txt_Comentario });
            Montar(pnl_edt, new Size(580, 440), "Col1", "Col2", "Col3");
        }

        protected override void cargar(string filtro = "")
        {
            // Listar gets a loader that takes a page offset, selectors for access area, excluded
            // flag and active flag, and the three cells in the order of Col1 to Col3.
            Listar(offset => mclassTbl.consultaPaginada(filtro, _pageSize, offset), f => f.id_area_acesso, f => f.fmaq_excluir, f => f.fmaq_ativo,
                f => new object[] { f.id_familia_maquina, f.fmaq_nome, f.fmaq_comentario });
        }

        protected override void dgvDatos_CellClick(int linha)
        {
            GetSetGlobal f = _linhas[linha];
            txt_Id.Text = f.id_familia_maquina.ToString();
            txt_Descricao.Text = f.fmaq_nome;
            txt_Comentario.Text = f.fmaq_comentario;
            // The toolbar rights follow the access area of the clicked record, not one fixed area.
            AplicarPermissao(f.id_area_acesso);
        }

        private void cargarDatos()
        {
            // The id box is read-only and filled only from the grid, so it is either empty or a
            // number.
            if (txt_Id.Text.Trim() != "") elementList.id_familia_maquina = int.Parse(txt_Id.Text.Trim());
            elementList.fmaq_nome = txt_Descricao.Text.Trim();
            elementList.fmaq_comentario = txt_Comentario.Text.Trim();
        }

        protected override void limparDatos()
        {
            txt_Id.Text = "";
            txt_Descricao.Text = "";
            txt_Comentario.Text = "";
        }

        protected override void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // The order is required description, then confirmation, then the duplicate check,
            // where id 0 is the new record's id.
            if (!DadosInformados(txt_Descricao.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_19dbfdaab8"))) return;
            cargarDatos();
            if (!Repetido(mclassTbl.fa_VerificaDuplicadoFamiliaMaquinaAtivo(0, elementList.fmaq_nome)))
                Gravou(mclassTbl.agregar(elementList));
        }

        protected override void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text == "" || !DadosInformados(txt_Descricao.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_6682612c56"))) return;
            cargarDatos();
            // Passes the edited record's own id in place of the 0 used when adding.
            if (!Repetido(mclassTbl.fa_VerificaDuplicadoFamiliaMaquinaAtivo(elementList.id_familia_maquina, elementList.fmaq_nome)))
                Gravou(mclassTbl.alterar(elementList));
        }

        protected override void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Needs a selected record and a confirmation before the record is passed to excluir.
            if (txt_Id.Text == "" || !Confirmar(mensagens.mensagens.msg11)) return;
            cargarDatos();
            Gravou(mclassTbl.excluir(elementList));
        }

        protected override void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txt_Id.Text == "") return;
            int id = int.Parse(txt_Id.Text);
            GetSetGlobal atual = mclassTbl.consultarFamiliaMaquinaPorId(id);
            // A missing record, or one whose fmaq_excluir is not 1, gets a warning and nothing is
            // restored.
            if (atual == null || atual.fmaq_excluir != 1)
            {
                Avisar(mensagens.mensagens.msgRecupExcluidoJaAtivo);
                return;
            }
            // Recuperar gets the current name, the conflict message and callbacks for the
            // duplicate check, a plain restore, a restore under a new name and a permanent delete,
            // and chooses among them itself.
            Recuperar(atual.fmaq_nome, LanguageManager.T("mb_a0578b28ae") + atual.fmaq_nome + "'.\n" + LanguageManager.T(ChaveTraducao.Generico.RecuperarAlterarNomeFazer)
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarDeletarRegistro) + LanguageManager.T(ChaveTraducao.Generico.RecuperarCancelarOperacao),
                nome => mclassTbl.fa_VerificaDuplicadoFamiliaMaquinaAtivo(id, nome), () => mclassTbl.recuperarExcluidoFamiliaMaquina(id),
                nome => mclassTbl.recuperarExcluidoComNovoNomeFamiliaMaquina(id, nome), () => ExcluirDeVez(id));
        }

        protected override void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Does nothing when no record is selected.
            if (txt_Id.Text != "") ExcluirDeVez(int.Parse(txt_Id.Text));
        }

        private void ExcluirDeVez(int id)
        {
            // The map lists the codigo_produto, arquivo and desenho_tecnico tables and the
            // foreign-key column of each one.
            ExcluirDeVez("familia_maquina", "id_familia_maquina", id, _mapaVinculosInternosFamiliaMaquina);
        }
    }
}
