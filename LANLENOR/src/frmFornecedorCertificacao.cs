/*
 * Lists and edits the certifications of one supplier, whose id and name are given to the
 * constructor. The constructor ties the table class to that supplier, builds a panel with text
 * boxes, a country picker and two optional dates, and registers eight grid columns. A grid click
 * reloads the whole record by id into the fields. CargarDatosFornecedorCertificacao copies the
 * fields back into the shared elementList before add, alter or delete, turning an unticked date or
 * no country into null. Gravou is overridden so that any successful write sets HouveAlteracao for
 * the caller. The certification type acts as the name for duplicate checks and restore conflicts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Certificações de um fornecedor (tabela fornecedor_certificacao, classTblFornecedorCertificacaoCad),
    /// aberto por frmFornecedor sobre o fornecedor do painel, como frmFornecedorEndereco.
    /// </summary>
    public class frmFornecedorCertificacao : frmCadastroSimples4X<GetSetGlobal>
    {
        /// <summary>
        /// An empty map: no linked table is checked before a certification is deleted for good.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosFornecedorCertificacao = new VinculoInternoDef[0];

        /// <summary>
        /// Fixed for the life of the form and written into every record saved from it.
        /// </summary>
        private readonly int _idFornecedor;
        /// <summary>
        /// A null name becomes empty, which makes AplicarIdioma skip the title suffix.
        /// </summary>
        private readonly string _rotuloFornecedor;
        /// <summary>
        /// 0 means no country. It is set by the picker or a row click and reset by limparDatos.
        /// </summary>
        private int _idPais;
        private readonly classTblFornecedorCertificacaoCad mclassTblFornecedorCertificacao = new classTblFornecedorCertificacaoCad();
        private readonly GetSetGlobal elementList = new GetSetGlobal();
        private TextBox txtIdFornecedorCertificacao, txtTipo, txtNumero, txtEntidade, txtPais, txtSituacao, txtObservacao;
        private DateTimePicker dtpEmissao, dtpValidade;

        /// <summary>
        /// Becomes true on the first successful write and stays true for this form, because a later
        /// failure does not clear it.
        /// </summary>
        public bool HouveAlteracao { get; private set; }

        // Sem linha própria na matriz: as certificações seguem o módulo de fornecedores (39).
        public frmFornecedorCertificacao(int idFornecedor, string razaoSocial) : base(39)
        {
            _idFornecedor = idFornecedor;
            _rotuloFornecedor = razaoSocial ?? string.Empty;
            // Set in the constructor, before any handler of this form uses the table class.
            mclassTblFornecedorCertificacao._idFornecedorDono = idFornecedor;

            var pnlEdicaoFornecedorCertificacao = new Panel { Dock = DockStyle.Top, Height = 150, Name = "pnlEdicaoFornecedorCertificacao" };
            txtIdFornecedorCertificacao = new TextBox { Name = "txtIdFornecedorCertificacao", Location = new Point(8, 28), Width = 50, ReadOnly = true };
            txtTipo = new TextBox { Name = "txtTipo", Location = new Point(66, 28), Width = 160, CharacterCasing = CharacterCasing.Upper };
            txtNumero = new TextBox { Name = "txtNumero", Location = new Point(234, 28), Width = 140 };
            txtEntidade = new TextBox { Name = "txtEntidade", Location = new Point(382, 28), Width = 200 };
            // Read-only, so the country can change only through btnPais.
            txtPais = new TextBox { Name = "txtPais", Location = new Point(8, 76), Width = 180, ReadOnly = true };
            var btnPais = new Button { Name = "btnPais", Location = new Point(192, 75), Size = new Size(30, 23), Text = "..." };
            btnPais.Click += btnPais_Click;
            // A ticked box means a date is set. Both pickers start unticked, which means no date.
            dtpEmissao = new DateTimePicker { Name = "dtpEmissao", Location = new Point(230, 76), Width = 140, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
            dtpValidade = new DateTimePicker { Name = "dtpValidade", Location = new Point(378, 76), Width = 140, Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false };
            txtSituacao = new TextBox { Name = "txtSituacao", Location = new Point(526, 76), Width = 100 };
            txtObservacao = new TextBox { Name = "txtObservacao", Location = new Point(8, 122), Width = 618 };
            pnlEdicaoFornecedorCertificacao.Controls.AddRange(new Control[] { txtIdFornecedorCertificacao, Rotulo("lblTipo", 66, 8), txtTipo, Rotulo("lblNumero", 234, 8), txtNumero,
                Rotulo("lblEntidade", 382, 8), txtEntidade, Rotulo("lblPais", 8, 56), txtPais, btnPais, Rotulo("lblEmissao", 230, 56), dtpEmissao,
                Rotulo("lblValidade", 378, 56), dtpValidade, Rotulo("lblSituacao", 526, 56), txtSituacao, Rotulo("lblObservacao", 8, 104), txtObservacao });
            // Eight headers, which match the eight cells that cargar builds for each row.
            Montar(pnlEdicaoFornecedorCertificacao, new Size(640, 480), "Id", "fce_tipo", "fce_numero", "fce_entidade_emissora", "fce_pais_nome",
                "fce_data_validade", "fce_estado_validade", "fce_situacao");
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>Texto do estado de validade calculado pela consulta (sem_validade, vencida, a_vencer, vigente).</summary>
        public static string RotuloEstadoValidade(string estado)
        {
            // A null or empty state gives "" with no lookup. Otherwise the state becomes part of
            // the key, for example vencida gives "frmFornecedorCertificacao_validade_vencida".
            return string.IsNullOrEmpty(estado) ? "" : LanguageManager.T("frmFornecedorCertificacao_validade_" + estado);
        }

        public override void AplicarIdioma()
        {
            base.AplicarIdioma();
            // base.AplicarIdioma sets the translated title first, and the supplier name is then
            // added as "Title  —  Name".
            if (_rotuloFornecedor != "") Text += "  —  " + _rotuloFornecedor;
        }

        protected override void cargar(string filtro = "")
        {
            // A missing validity date gives an empty cell, and the computed validity state is
            // shown translated.
            Listar(offset => mclassTblFornecedorCertificacao.consultaGetSetGlobalPaginado(filtro, _pageSize, offset), c => c.id_area_acesso, c => c.fce_excluir, c => c.fce_ativo,
                c => new object[] { c.id_fornecedor_certificacao, c.fce_tipo, c.fce_numero, c.fce_entidade_emissora, c.fce_pais_nome,
                    c.fce_data_validade.HasValue ? c.fce_data_validade.Value.ToShortDateString() : "", RotuloEstadoValidade(c.fce_estado_validade), c.fce_situacao });
        }

        protected override void dgvDatos_CellClick(int linha)
        {
            // The grid row gives only the id and the access area. All field values come from a
            // fresh read by id.
            GetSetGlobal c = mclassTblFornecedorCertificacao.consultarFornecedorCertificacaoPorId(_linhas[linha].id_fornecedor_certificacao);
            // The rights are applied before the null check, so they follow the clicked row even
            // when the record can no longer be read.
            AplicarPermissao(_linhas[linha].id_area_acesso);
            if (c == null)
            {
                limparDatos();
                return;
            }
            txtIdFornecedorCertificacao.Text = c.id_fornecedor_certificacao.ToString();
            txtTipo.Text = c.fce_tipo ?? "";
            txtNumero.Text = c.fce_numero ?? "";
            txtEntidade.Text = c.fce_entidade_emissora ?? "";
            // A null country becomes 0, the same value as "no country".
            _idPais = c.fce_fk_id_pais_emissao ?? 0;
            txtPais.Text = c.fce_pais_nome ?? "";
            Data(dtpEmissao, c.fce_data_emissao);
            Data(dtpValidade, c.fce_data_validade);
            txtSituacao.Text = c.fce_situacao ?? "";
            txtObservacao.Text = c.fce_observacao ?? "";
        }

        private static void Data(DateTimePicker campo, DateTime? valor)
        {
            // Value is set only when a date exists, and for null only the tick box is cleared.
            campo.Checked = valor.HasValue;
            if (valor.HasValue) campo.Value = valor.Value;
        }

        private void CargarDatosFornecedorCertificacao()
        {
            // The id is parsed only when the box has text, and since the box is read-only it comes
            // only from a row click.
            if (txtIdFornecedorCertificacao.Text.Trim() != "")
                elementList.id_fornecedor_certificacao = int.Parse(txtIdFornecedorCertificacao.Text.Trim());
            elementList.fce_fk_id_fornecedor = _idFornecedor;
            elementList.fce_tipo = txtTipo.Text.Trim();
            elementList.fce_numero = txtNumero.Text.Trim();
            elementList.fce_entidade_emissora = txtEntidade.Text.Trim();
            // 0 is stored as null, not as country 0.
            elementList.fce_fk_id_pais_emissao = _idPais > 0 ? (int?)_idPais : null;
            // .Date drops the time, so a picker at 14:30 stores the date at midnight.
            elementList.fce_data_emissao = dtpEmissao.Checked ? (DateTime?)dtpEmissao.Value.Date : null;
            elementList.fce_data_validade = dtpValidade.Checked ? (DateTime?)dtpValidade.Value.Date : null;
            elementList.fce_situacao = txtSituacao.Text.Trim();
            elementList.fce_observacao = txtObservacao.Text.Trim();
        }

        protected override void limparDatos()
        {
            foreach (TextBox campo in new[] { txtIdFornecedorCertificacao, txtTipo, txtNumero, txtEntidade, txtPais, txtSituacao, txtObservacao })
                campo.Text = "";
            dtpEmissao.Checked = false;
            dtpValidade.Checked = false;
            // Clearing the country id keeps an add that follows from using the country of the
            // record shown before.
            _idPais = 0;
        }

        private void btnPais_Click(object sender, EventArgs e)
        {
            // Opens the country list as a picker, with its edit panel and action buttons hidden.
            frmPais f = new frmPais { ChildFormOpacity = 0.90, PanelEditVisible = false, PanelToolStripVisible = true, OcultarBotoesAcao = true };
            frmPais.ClientSelectedEventHandler handler = (s, ev) =>
            {
                // The chosen country's id arrives as a string and is parsed, and the name goes
                // straight into the read-only box.
                if (int.TryParse(ev.ClientId, out int idPais)) _idPais = idPais;
                txtPais.Text = ev.ClientName;
            };
            f.ClientSelected += handler;
            // ShowDialog blocks until the picker closes, so the handler can be removed right after
            // it.
            f.ShowDialog(this);
            f.ClientSelected -= handler;
        }

        protected override void Gravou(bool gravou)
        {
            // The |= keeps a true value from an earlier write.
            HouveAlteracao |= gravou;
            base.Gravou(gravou);
        }

        protected override void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // The type is required, and the duplicate check by type uses id 0 for the new record.
            if (!DadosInformados(txtTipo.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_19dbfdaab8"))) return;
            CargarDatosFornecedorCertificacao();
            if (!Repetido(mclassTblFornecedorCertificacao.fa_VerificaDuplicadoFornecedorCertificacaoAtivo(0, elementList.fce_tipo)))
                Gravou(mclassTblFornecedorCertificacao.agregarFornecedorCertificacao(elementList));
        }

        protected override void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (txtIdFornecedorCertificacao.Text == "" || !DadosInformados(txtTipo.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_6682612c56"))) return;
            CargarDatosFornecedorCertificacao();
            // Passes the certification's own id in place of the 0 used when adding.
            if (!Repetido(mclassTblFornecedorCertificacao.fa_VerificaDuplicadoFornecedorCertificacaoAtivo(elementList.id_fornecedor_certificacao, elementList.fce_tipo)))
                Gravou(mclassTblFornecedorCertificacao.alteraFornecedorCertificacao(elementList));
        }

        protected override void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Needs a selected certification and a confirmation.
            if (txtIdFornecedorCertificacao.Text == "" || !Confirmar(LanguageManager.T(ChaveTraducao.Fornecedor.PerguntaExcluir))) return;
            CargarDatosFornecedorCertificacao();
            Gravou(mclassTblFornecedorCertificacao.excluirFornecedorCertificacao(elementList));
        }

        /// <summary>Recupera a certificação excluída; com o mesmo tipo ativo pede outro tipo ou exclui de vez.</summary>
        protected override void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            if (txtIdFornecedorCertificacao.Text == "") return;
            int id = int.Parse(txtIdFornecedorCertificacao.Text);
            GetSetGlobal atual = mclassTblFornecedorCertificacao.consultarFornecedorCertificacaoPorId(id);
            // A missing or not-deleted certification returns without any message.
            if (atual == null || atual.fce_excluir != 1) return;
            // Recuperar gets the type as the name, the conflict message and the callbacks for the
            // duplicate check, a plain restore, a restore under a new type and a permanent delete
            // with the empty map.
            Recuperar(atual.fce_tipo, LanguageManager.T(ChaveTraducao.Generico.ConflitoRecuperar) + atual.fce_tipo + "'.\n" + LanguageManager.T("mb_ebe060e3fe")
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarAlterarNomeFazer) + LanguageManager.T(ChaveTraducao.Generico.RecuperarDeletarRegistro)
                    + LanguageManager.T(ChaveTraducao.Generico.RecuperarCancelarOperacao),
                tipo => mclassTblFornecedorCertificacao.fa_VerificaDuplicadoFornecedorCertificacaoAtivo(id, tipo),
                () => mclassTblFornecedorCertificacao.recuperarExcluidoFornecedorCertificacao(id),
                tipo => mclassTblFornecedorCertificacao.recuperarExcluidoComNovoNomeFornecedorCertificacao(id, tipo),
                () => ExcluirDeVez("fornecedor_certificacao", "id_fornecedor_certificacao", id, _mapaVinculosInternosFornecedorCertificacao));
        }

        protected override void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Does nothing when no certification is selected.
            if (txtIdFornecedorCertificacao.Text != "")
                ExcluirDeVez("fornecedor_certificacao", "id_fornecedor_certificacao", int.Parse(txtIdFornecedorCertificacao.Text), _mapaVinculosInternosFornecedorCertificacao);
        }
    }
}
