/*
 * Edits a named list of file names tied to one file type: a header (name, type, comment) plus an
 * ordered grid of items. Clicking a row in the listing re-reads that list and its items by id into
 * the editor. Add and Alter build the header with DadosDaLista and the items with ItensDaLista,
 * reject a repeated name, then save header and items in one call. The read-only id box, read
 * through IdSelecionado, is the shared state that picks which record Alter, Delete, Recover and
 * permanent delete act on; 0 means nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Listas de arquivos (lista_arquivo e seus itens lista_arquivo_item, classTblListaArquivos): cada lista
    /// pertence a um tipo de arquivo e diz quais arquivos um registro daquele tipo leva (frmListaArquivoEnvio).
    /// </summary>
    public class frmListaArquivos : frmCadastroSimples4X<GetSetGlobal>
    {
        // Arquivos gravados com a lista impedem a exclusão permanente; os itens saem junto com ela.
        internal static readonly VinculoInternoDef[] _mapaVinculosInternosListaArquivos = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T(""), "arquivo", "arquivo_fk_id_lista_arquivo")
        };
        /// <summary>
        /// Pairs the item table with the column that points each item at its list.
        /// </summary>
        internal static readonly AssociacaoExclusaoDef[] _associacoesExclusaoListaArquivos = new AssociacaoExclusaoDef[]
        {
            AssociacaoExclusaoDef.Por("lista_arquivo_item", "lai_fk_id_lista_arquivo")
        };

        /// <summary>
        /// Single data-access instance behind every query and write on this form.
        /// </summary>
        private readonly classTblListaArquivos mclassTblListaArquivos = new classTblListaArquivos();
        private DataGridView dgvItens;
        private TextBox txt_Id, txt_Nome, txt_Comentario;
        private ComboBox cboTipoArquivo;

        public frmListaArquivos() : base(9) // arquivos (ClienteMovimentoRecente4X.ORDEM_MODULO_ARQUIVO)
        {
            // Labels sit at y=8 above their fields at y=28; the item grid starts below the
            // "lbl_Itens" label at y=56.
            var pnl_edt = new Panel { Dock = DockStyle.Top, Height = 220, Name = "pnl_edt" };
            txt_Id = new TextBox { Name = "txt_Id", Location = new Point(8, 28), Width = 50, ReadOnly = true };
            txt_Nome = new TextBox { Name = "txt_Nome", Location = new Point(66, 28), Width = 220 };
            cboTipoArquivo = new ComboBox { Name = "cboTipoArquivo", Location = new Point(294, 28), Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
            txt_Comentario = new TextBox { Name = "txt_Comentario", Location = new Point(462, 28), Width = 200 };
            // AllowUserToAddRows adds a blank trailing row for typing new items; ItensDaLista
            // skips it through IsNewRow.
            dgvItens = new DataGridView
            {
                Name = "dgvItens", Location = new Point(8, 74), Size = new Size(654, 140), RowHeadersVisible = false,
                AllowUserToAddRows = true, BackgroundColor = SystemColors.Window
            };
            // The hidden first column holds a loaded item's stored id; rows the user types in
            // leave it empty, which ItensDaLista reads as 0.
            dgvItens.Columns.AddRange(new DataGridViewColumn[]
            {
                new DataGridViewTextBoxColumn { Name = "id_lista_arquivo_item", Visible = false },
                new DataGridViewTextBoxColumn { Name = "lai_nome_arquivo", Width = 300 },
                new DataGridViewTextBoxColumn { Name = "lai_comentario", Width = 330 }
            });
            pnl_edt.Controls.AddRange(new Control[] { txt_Id, Rotulo("lbl_Nome", 66, 8), txt_Nome, Rotulo("lbl_Tipo", 294, 8), cboTipoArquivo,
                Rotulo("lbl_Comentario", 462, 8), txt_Comentario, Rotulo("lbl_Itens", 8, 56), dgvItens });
            // The four headers line up with the four values per row that cargar projects: id,
            // name, type name and comment.
            Montar(pnl_edt, new Size(680, 540), "Col1", "Col2", "Col3", "Col4");
            Load += frmListaArquivos_Load;
        }

        /// <summary>
        /// Only the first 1000 types returned are offered, and of those only rows with tide_excluir
        /// equal to 0.
        /// </summary>
        private void frmListaArquivos_Load(object sender, EventArgs e)
        {
            cboTipoArquivo.DisplayMember = "tide_nome";
            cboTipoArquivo.ValueMember = "id_tipo_desenho";
            cboTipoArquivo.DataSource = new mclassTblTipoDesenho().consultaPaginada("", 1000, 0).Where(t => t.tide_excluir == 0).ToList();
            // Clearing the selection after binding leaves no type chosen, so validaDados fails
            // until the user picks one.
            cboTipoArquivo.SelectedIndex = -1;
        }

        protected override void cargar(string filtro = "")
        {
            // The page loader closes over the filter; the other selectors hand the base the access
            // area, deleted flag, active flag and the four display values.
            Listar(offset => mclassTblListaArquivos.consultaPaginadaListaArquivos(filtro, _pageSize, offset), l => l.id_area_acesso, l => l.la_excluir, l => l.la_ativar,
                l => new object[] { l.id_lista_arquivo, l.la_nome_lista_arquivo, l.la_tide_nome, l.la_comentario });
        }

        protected override void dgvDatos_CellClick(int linha)
        {
            // Re-reads the list by id instead of using the cached row; a null result leaves the
            // editor as it was and skips the permission step.
            GetSetGlobal lista = mclassTblListaArquivos.consultarListaArquivosPorId(_linhas[linha].id_lista_arquivo);
            if (lista == null) return;
            txt_Id.Text = lista.id_lista_arquivo.ToString();
            txt_Nome.Text = lista.la_nome_lista_arquivo;
            txt_Comentario.Text = lista.la_comentario;
            cboTipoArquivo.SelectedValue = lista.la_fk_id_tipo_desenho;
            // Clearing first keeps items of the previously shown list from mixing with this one.
            dgvItens.Rows.Clear();
            foreach (GetSetGlobal item in mclassTblListaArquivos.consultaArquivosDaLista(lista.id_lista_arquivo))
                dgvItens.Rows.Add(item.id_lista_arquivo_item, item.lai_nome_arquivo, item.lai_comentario);
            AplicarPermissao(_linhas[linha].id_area_acesso);
        }

        /// <summary>
        /// Empty or non-numeric text gives 0, for example after limparDatos, and the handlers treat
        /// 0 as no selection.
        /// </summary>
        private int IdSelecionado => int.TryParse(txt_Id.Text.Trim(), out int id) ? id : 0;

        private GetSetGlobal DadosDaLista()
        {
            // A missing type becomes 0 here; Add and Alter only reach this after validaDados has
            // required an int value.
            return new GetSetGlobal
            {
                id_lista_arquivo = IdSelecionado,
                la_nome_lista_arquivo = txt_Nome.Text.Trim(),
                la_comentario = txt_Comentario.Text.Trim(),
                la_fk_id_tipo_desenho = cboTipoArquivo.SelectedValue is int tipo ? tipo : 0
            };
        }

        // Itens na ordem da grade: a sequência é a posição.
        private List<GetSetGlobal> ItensDaLista()
        {
            // Convert.ToString of an empty cell gives "", so Trim never runs on null.
            var itens = new List<GetSetGlobal>();
            foreach (DataGridViewRow linha in dgvItens.Rows)
            {
                string nome = Convert.ToString(linha.Cells["lai_nome_arquivo"].Value).Trim();
                // Rows whose name is blank are dropped even if they carry a comment.
                if (linha.IsNewRow || nome == "") continue;
                // Sequence follows kept rows only: grid rows "A", blank, "B" give A=1 and B=2. The
                // comment is not trimmed, unlike the name.
                itens.Add(new GetSetGlobal
                {
                    id_lista_arquivo_item = int.TryParse(Convert.ToString(linha.Cells["id_lista_arquivo_item"].Value), out int id) ? id : 0,
                    lai_sequencia = itens.Count + 1,
                    lai_nome_arquivo = nome,
                    lai_comentario = Convert.ToString(linha.Cells["lai_comentario"].Value)
                });
            }
            return itens;
        }

        protected override void limparDatos()
        {
            txt_Id.Text = "";
            txt_Nome.Text = "";
            txt_Comentario.Text = "";
            cboTipoArquivo.SelectedIndex = -1;
            dgvItens.Rows.Clear();
        }

        /// <summary>
        /// Requires a non-blank name and a selected type whose value is an int.
        /// </summary>
        private bool validaDados() => DadosInformados(txt_Nome.Text.Trim() != "" && cboTipoArquivo.SelectedValue is int);

        protected override void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Duplicate check passes id 0; a positive result from agregarListaArquivos counts as
            // saved.
            if (!validaDados() || !Confirmar(LanguageManager.T("mb_19dbfdaab8"))) return;
            GetSetGlobal lista = DadosDaLista();
            if (!Repetido(mclassTblListaArquivos.fa_VerificaDuplicadoListaArquivos(0, lista.la_nome_lista_arquivo)))
                Gravou(mclassTblListaArquivos.agregarListaArquivos(lista, ItensDaLista()) > 0);
        }

        protected override void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Unlike Add, the duplicate check receives this list's own id.
            if (IdSelecionado == 0 || !validaDados() || !Confirmar(LanguageManager.T("mb_6682612c56"))) return;
            GetSetGlobal lista = DadosDaLista();
            if (!Repetido(mclassTblListaArquivos.fa_VerificaDuplicadoListaArquivos(lista.id_lista_arquivo, lista.la_nome_lista_arquivo)))
                Gravou(mclassTblListaArquivos.alterarListaArquivos(lista, ItensDaLista()));
        }

        protected override void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (IdSelecionado != 0 && Confirmar(mensagens.mensagens.msg11))
                Gravou(mclassTblListaArquivos.excluirListaArquivos(IdSelecionado));
        }

        protected override void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // The id is copied once so every callback below acts on the same record even if the id
            // box changes while Recuperar runs.
            int id = IdSelecionado;
            GetSetGlobal atual = id == 0 ? null : mclassTblListaArquivos.consultarListaArquivosPorId(id);
            // Recovery goes ahead only when the record exists and la_excluir is 1; otherwise the
            // already-active message is shown.
            if (atual == null || atual.la_excluir != 1)
            {
                Avisar(mensagens.mensagens.msgRecupExcluidoJaAtivo);
                return;
            }
            // Recuperar receives the current name, the prompt, a duplicate check, plain recovery,
            // recovery under a new name and permanent deletion.
            Recuperar(atual.la_nome_lista_arquivo, LanguageManager.T("mb_a0578b28ae") + atual.la_nome_lista_arquivo + "'.\n" + LanguageManager.T(ChaveTraducao.Generico.RecuperarAlterarNomeFazer)
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarDeletarRegistro) + LanguageManager.T(ChaveTraducao.Generico.RecuperarCancelarOperacao),
                nome => mclassTblListaArquivos.fa_VerificaDuplicadoListaArquivos(id, nome), () => mclassTblListaArquivos.recuperarExcluidoListaArquivos(id),
                nome => mclassTblListaArquivos.recuperarExcluidoComNovoNomeListaArquivos(id, nome), () => ExcluirDeVez(id));
        }

        protected override void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            if (IdSelecionado != 0) ExcluirDeVez(IdSelecionado);
        }

        // Os itens saem junto com a lista (classTblListaArquivos.excluirPermanenteListaArquivos).
        private void ExcluirDeVez(int id)
        {
            // A false result shows a warning instead of calling Gravou(false).
            if (!Confirmar(mensagens.mensagens.msg12)) return;
            if (mclassTblListaArquivos.excluirPermanenteListaArquivos(id))
                Gravou(true);
            else
                Avisar(LanguageManager.T("mb_7110f0372c"), MessageBoxIcon.Warning);
        }
    }
}
