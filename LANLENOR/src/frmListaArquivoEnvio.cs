/*
 * Lets the user attach one local file to each required item of a file list, showing the items in a
 * grid with their chosen file and status. On Load the items of list IdListaArquivo are read and,
 * when IdArquivoEmEdicao is positive, merged with the files already recorded for that record,
 * matched by item id. Row i of the grid always stands for _itens[i], so choosing or removing a
 * file edits the item, then redraws its row and the summary. Confirm hands the items that have a
 * newly chosen local file to the caller through ArquivosSelecionados. The caller must set the
 * public properties before showing the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmListaArquivoEnvio : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Aplica textos traduzidos ou padres aos controles do formulario.
        /// </summary>
        public void AplicarIdioma()
        {
            // Any exception while setting texts is logged and swallowed, so the form still opens.
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmListaArquivoEnvio.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            Text = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_Form_Text");
            btnSelecionar.Text = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_btnSelecionar_Text");
            btnQuitar.Text = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_btnQuitar_Text");
            btnConfirmar.Text = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_btnConfirmar_Text");
            btnCancelar.Text = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_btnCancelar_Text");
            sequencia_env.HeaderText = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_sequencia_env_HeaderText");
            item_env.HeaderText = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_item_env_HeaderText");
            arquivo_env.HeaderText = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_arquivo_env_HeaderText");
            situacao_env.HeaderText = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_situacao_env_HeaderText");

            // A null NomeListaArquivo concatenates as an empty string, leaving just the prefix and
            // a space.
            lblLista.Text = LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_lblLista_Prefixo") + " " + NomeListaArquivo;
        }

        /// <summary>
        /// base.OnLoad raises the Load event, so the grid is filled by frmListaArquivoEnvio_Load
        /// before the translated texts are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        public int IdListaArquivo { get; set; }
        public string NomeListaArquivo { get; set; }
        /// <summary>
        /// Zero or negative means nothing has been recorded yet, so no recorded files are looked up
        /// and every item starts as pending.
        /// </summary>
        public int IdArquivoEmEdicao { get; set; }
        public bool ModoSubstituicao { get; set; }

        /// <summary>
        /// Empty after Cancel; after Confirm it holds the same item objects as _itens, not copies.
        /// </summary>
        public List<ArquivoDeItemInfo> ArquivosSelecionados { get; private set; }

        private readonly classTblListaArquivoEnvio mclassTblListaArquivoEnvio = new classTblListaArquivoEnvio();
        /// <summary>
        /// Kept in step with the grid rows by index; PintarSituacao, AtualizarLinha and
        /// IndiceDaLinhaCorrente all rely on row i matching item i.
        /// </summary>
        private readonly List<ArquivoDeItemInfo> _itens = new List<ArquivoDeItemInfo>();

        public frmListaArquivoEnvio()
        {
            InitializeComponent();
            ArquivosSelecionados = new List<ArquivoDeItemInfo>();
            LANLENOR.Class.complexClass.aplicarCorSelecaoLinhaDataGrid(dgvItens);
        }

        private void frmListaArquivoEnvio_Load(object sender, EventArgs e)
        {
            try
            {
                CarregarItensDaLista();
                MontarGrade();
                AtualizarResumo();
            }
            catch (Exception ex)
            {
                // A failure here is shown to the user and the form stays open, possibly with an
                // empty or partial grid.
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao abrir o envio de arquivos da lista");
            }
        }

        private void CarregarItensDaLista()
        {
            _itens.Clear();
            List<ArquivoDeItemInfo> itensLista = mclassTblListaArquivoEnvio.consultaItensDaLista(IdListaArquivo);
            // Recorded files are keyed by list item id for the lookup below.
            Dictionary<int, ArquivoDeItemInfo> arquivosGravados = IdArquivoEmEdicao > 0
                ? mclassTblListaArquivoEnvio.consultaArquivosEnviados(IdArquivoEmEdicao)
                : new Dictionary<int, ArquivoDeItemInfo>();

            foreach (ArquivoDeItemInfo item in itensLista)
            {
                ArquivoDeItemInfo gravado;
                // For example, if item id 7 has a recorded file, it takes that file's name and
                // size and is flagged JaGravado; items with no match keep an empty file name.
                if (arquivosGravados.TryGetValue(item.IdListaArquivoItem, out gravado))
                {
                    item.NomeArquivo = gravado.NomeArquivo;
                    item.TamanhoMb = gravado.TamanhoMb;
                    item.JaGravado = true;
                }
                _itens.Add(item);
            }
        }

        private void MontarGrade()
        {
            dgvItens.Rows.Clear();
            foreach (ArquivoDeItemInfo item in _itens)
            {
                // Values follow the column order: hidden id, sequence, required item, selected
                // file name, status.
                dgvItens.Rows.Add(new object[]
                {
                    item.IdListaArquivoItem,
                    item.Sequencia,
                    item.NomeItem,
                    item.NomeArquivo ?? "",
                    TextoSituacao(item)
                });
            }
            PintarSituacao();
        }

        /// <summary>
        /// Four states: new local file over a recorded one is replaced, new file only is informed,
        /// recorded only is recorded, neither is pending.
        /// </summary>
        private string TextoSituacao(ArquivoDeItemInfo item)
        {
            if (!string.IsNullOrEmpty(item.CaminhoLocal))
                return item.JaGravado ? LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_situacao_Substituido") : LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_situacao_Informado");
            return item.JaGravado ? LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_situacao_Gravado") : LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_situacao_Pendente");
        }

        private void PintarSituacao()
        {
            // Bounded by both counts so a mismatch between grid and list cannot index past either.
            for (int i = 0; i < dgvItens.Rows.Count && i < _itens.Count; i++)
            {
                ArquivoDeItemInfo item = _itens[i];
                // Green marks a newly chosen file, yellow a still pending item, and recorded items
                // get the grid's default colour back.
                if (!string.IsNullOrEmpty(item.CaminhoLocal))
                    dgvItens.Rows[i].DefaultCellStyle.BackColor = Color.FromArgb(216, 245, 216);
                else if (!item.JaGravado)
                    dgvItens.Rows[i].DefaultCellStyle.BackColor = Color.Yellow;
                else
                    dgvItens.Rows[i].DefaultCellStyle.BackColor = dgvItens.DefaultCellStyle.BackColor;
            }
        }

        private void AtualizarResumo()
        {
            // An item counts as filled if recorded or newly chosen; with 5 items, 2 recorded and 1
            // chosen, the label starts with "3 / 5".
            int preenchidos = 0;
            foreach (ArquivoDeItemInfo item in _itens)
                if (item.JaGravado || !string.IsNullOrEmpty(item.CaminhoLocal))
                    preenchidos++;
            lblResumo.Text = preenchidos.ToString() + " / " + _itens.Count.ToString() + " " + LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_lblResumo_Sufixo");
        }

        private void dgvItens_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicking a column header gives RowIndex -1 and is ignored.
            if (e.RowIndex < 0) return;
            SelecionarArquivoDaLinhaCorrente();
        }

        private void btnSelecionar_Click(object sender, EventArgs e)
        {
            SelecionarArquivoDaLinhaCorrente();
        }

        private void SelecionarArquivoDaLinhaCorrente()
        {
            int indice = IndiceDaLinhaCorrente();
            if (indice < 0) return;

            // In replacement mode only one item may carry a new file; picking again for the same
            // row is allowed because its own index is skipped.
            if (ModoSubstituicao && ExisteOutroItemTrocado(indice))
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_msg_UmItemPorVez"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (OpenFileDialog dialogo = new OpenFileDialog
            {
                Multiselect = false,
                ValidateNames = true,
                Filter = LANLENOR.Class.LanguageManager.T("tx_991716a5fe") + "|*.*"
            })
            {
                // Cancelling the dialog leaves the item unchanged.
                if (dialogo.ShowDialog() != DialogResult.OK)
                    return;

                FileInfo info = new FileInfo(dialogo.FileName);
                _itens[indice].CaminhoLocal = dialogo.FileName;
                _itens[indice].NomeArquivo = Path.GetFileName(dialogo.FileName);
                // Size in MB is bytes divided by 1048576, rounded to 6 places; 3145728 bytes gives
                // 3.0.
                _itens[indice].TamanhoMb = Math.Round(info.Length / 1048576.0, 6);
            }

            AtualizarLinha(indice);
            AtualizarResumo();
        }

        private void btnQuitar_Click(object sender, EventArgs e)
        {
            int indice = IndiceDaLinhaCorrente();
            if (indice < 0) return;

            // Removing the local path reverts the item: a recorded item reloads its stored file
            // name from the database, any other goes back to empty.
            _itens[indice].CaminhoLocal = "";
            if (_itens[indice].JaGravado)
            {
                _itens[indice].NomeArquivo = mclassTblListaArquivoEnvio.nomeArquivoGravado(IdArquivoEmEdicao, _itens[indice].IdListaArquivoItem);
            }
            else
            {
                _itens[indice].NomeArquivo = "";
            }
            AtualizarLinha(indice);
            AtualizarResumo();
        }

        private void btnConfirmar_Click(object sender, EventArgs e)
        {
            // Rebuilt on every click; items that are only recorded, with no new local file, are
            // left out.
            ArquivosSelecionados = new List<ArquivoDeItemInfo>();
            foreach (ArquivoDeItemInfo item in _itens)
            {
                if (!string.IsNullOrEmpty(item.CaminhoLocal))
                    ArquivosSelecionados.Add(item);
            }

            if (ArquivosSelecionados.Count == 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmListaArquivoEnvio_msg_NadaSelecionado"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Setting DialogResult to OK is what tells the caller to read ArquivosSelecionados.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            // Cleared so a caller reading the list after Cancel gets nothing.
            ArquivosSelecionados = new List<ArquivoDeItemInfo>();
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private int IndiceDaLinhaCorrente()
        {
            // Returns -1 when no row is current or the row has no matching item, and every caller
            // stops on -1.
            if (dgvItens.CurrentRow == null || dgvItens.CurrentRow.Index < 0)
                return -1;
            int indice = dgvItens.CurrentRow.Index;
            if (indice >= _itens.Count) return -1;
            return indice;
        }

        /// <summary>
        /// True when any item other than the given one already has a new local file.
        /// </summary>
        private bool ExisteOutroItemTrocado(int indiceAtual)
        {
            for (int i = 0; i < _itens.Count; i++)
                if (i != indiceAtual && !string.IsNullOrEmpty(_itens[i].CaminhoLocal))
                    return true;
            return false;
        }

        private void AtualizarLinha(int indice)
        {
            // Only this row's cells are rewritten, but the colours of all rows are repainted.
            dgvItens.Rows[indice].Cells["arquivo_env"].Value = _itens[indice].NomeArquivo ?? "";
            dgvItens.Rows[indice].Cells["situacao_env"].Value = TextoSituacao(_itens[indice]);
            PintarSituacao();
        }

        /// <summary>
        /// One required item of the list: its identity and order, the file currently shown for it,
        /// the new local path if one was chosen, and whether a file for it is already recorded.
        /// </summary>
        public class ArquivoDeItemInfo
        {
            public int IdListaArquivoItem { get; set; }
            public int Sequencia { get; set; }
            public string NomeItem { get; set; }
            public string NomeArquivo { get; set; }
            public string CaminhoLocal { get; set; }
            public double TamanhoMb { get; set; }
            public bool JaGravado { get; set; }
            public string HashSha256 { get; set; }
        }
    }
}
