/*
 * Registers currencies and also serves as a currency picker for other forms. Listing rows come
 * from cargar; a click copies the cached row into the code and name boxes, and rows of company 0
 * or below become read-only. Add, Alter and Delete first copy the boxes into the shared
 * elementList through CargarDatosMoeda, then call the data class. As a picker, the caller sets
 * ChildFormOpacity, the panel flags and OcultarBotoesAcao before Load runs; a double click raises
 * ClientSelected with the row's id and code, then closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Cadastro de moedas (tabela moeda, classTblMoedaCad). Também é o seletor de moeda de
    /// frmFornecedor e frmFornecedorBanco (ChildFormOpacity, OcultarBotoesAcao, ClientSelected).
    /// </summary>
    public class frmMoeda : frmCadastroSimples4X<GetSetGlobal>
    {
        // Tabelas que apontam para a moeda e bloqueiam a exclusão permanente.
        private static readonly VinculoInternoDef[] _mapaVinculosInternosMoeda = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_orcamentos"), "orcamento", "orc_fk_id_moeda"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_info_cliente"), "cliente_info_auxiliar", "cia_fk_id_moeda"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_fornecedores"), "fornecedor", "for_fk_id_moeda"),
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_fornecedores_banco"), "fornecedor_banco", "fba_fk_id_moeda")
        };

        private readonly classTblMoedaCad mclassTblMoeda = new classTblMoedaCad();
        /// <summary>
        /// One instance reused by every save action; CargarDatosMoeda overwrites its fields before
        /// each call.
        /// </summary>
        private readonly GetSetGlobal elementList = new GetSetGlobal();
        private Panel pnlEdicaoMoeda;
        private TextBox txtIdMoeda, txtCodigo, txtNome;

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        public event ClientSelectedEventHandler ClientSelected;
        /// <summary>
        /// Any value above 0 switches Load into picker layout; the default 0 leaves the normal
        /// form.
        /// </summary>
        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }
        public bool OcultarBotoesAcao { get; set; } = false;

        /// <summary>
        /// ClientId carries id_moeda as text and ClientName carries mo_codigo, not mo_nome.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }
        }

        public frmMoeda() : base(33) // GESTAO_PRODUTOS_PLANEJAMENTO_MOEDA
        {
            pnlEdicaoMoeda = new Panel { Dock = DockStyle.Top, Height = 60, Name = "pnlEdicaoMoeda" };
            txtIdMoeda = new TextBox { Name = "txtIdMoeda", Location = new Point(8, 28), Width = 60, ReadOnly = true };
            // Codes are limited to 10 characters and stored upper-case.
            txtCodigo = new TextBox { Name = "txtCodigo", Location = new Point(76, 28), Width = 90, MaxLength = 10, CharacterCasing = CharacterCasing.Upper };
            txtNome = new TextBox { Name = "txtNome", Location = new Point(174, 28), Width = 300 };
            pnlEdicaoMoeda.Controls.AddRange(new Control[] { Rotulo("lblIdentificadorMoeda", 8, 8), txtIdMoeda, Rotulo("lblCodigoMoeda", 76, 8), txtCodigo, Rotulo("lblNomeMoeda", 174, 8), txtNome });
            // Three headers match the three values per row projected in cargar.
            Montar(pnlEdicaoMoeda, new Size(580, 440), "Id", "mo_codigo", "mo_nome");
            dgvDatos.CellDoubleClick += dgvDatos_CellDoubleClick;
            Load += frmMoeda_Load;
        }

        private void frmMoeda_Load(object sender, EventArgs e)
        {
            // The panel flags only apply in picker layout and default to false, so a picker hides
            // both panels unless the caller sets them true.
            if (ChildFormOpacity > 0)
            {
                Opacity = ChildFormOpacity;
                pnlEdicaoMoeda.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }
            if (OcultarBotoesAcao)
            {
                // Walks backward because RemoveAt shifts later items; separators and labels are
                // not ToolStripButtons and stay.
                for (int i = toolStrip1.Items.Count - 1; i >= 0; i--)
                    if (toolStrip1.Items[i] is ToolStripButton) toolStrip1.Items.RemoveAt(i);
            }
        }

        // Linhas da empresa 0 são o catálogo público: só consulta.
        private static bool EhLinhaPublicaDoSistema(int idEmpresaDaLinha)
        {
            // Negative company ids count as public too.
            return idEmpresaDaLinha <= 0;
        }

        protected override void cargar(string filtro = "")
        {
            // The fifth selector hands the base the public-row test for each listed currency.
            Listar(offset => mclassTblMoeda.consultaGetSetGlobalPaginado(filtro, _pageSize, offset), m => m.id_area_acesso, m => m.mo_excluir, m => m.mo_ativo,
                m => new object[] { m.id_moeda, m.mo_codigo, m.mo_nome }, m => EhLinhaPublicaDoSistema(m.mo_fk_id_empresa));
        }

        protected override void dgvDatos_CellClick(int linha)
        {
            // Reads the cached row, so no database call is made on click.
            GetSetGlobal m = _linhas[linha];
            txtIdMoeda.Text = m.id_moeda.ToString();
            txtCodigo.Text = m.mo_codigo;
            txtNome.Text = m.mo_nome;
            AplicarPermissao(m.id_area_acesso);
            // SomenteConsulta runs after AplicarPermissao, so it is applied last on public rows.
            if (EhLinhaPublicaDoSistema(m.mo_fk_id_empresa)) SomenteConsulta();
        }

        // Duplo clique devolve a moeda ao chamador (seletor).
        private void dgvDatos_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, which is ignored.
            if (e.RowIndex < 0) return;
            // With no subscriber the form still closes without returning anything.
            ClientSelected?.Invoke(this, new ClientSelectedEventArgs { ClientId = _linhas[e.RowIndex].id_moeda.ToString(), ClientName = _linhas[e.RowIndex].mo_codigo });
            Close();
        }

        private void CargarDatosMoeda()
        {
            // The id box is read-only and filled only from id_moeda, so int.Parse holds on any
            // text it contains.
            if (txtIdMoeda.Text.Trim() != "")
                elementList.id_moeda = int.Parse(txtIdMoeda.Text.Trim());
            elementList.mo_codigo = txtCodigo.Text.Trim();
            elementList.mo_nome = txtNome.Text.Trim();
        }

        protected override void limparDatos()
        {
            txtIdMoeda.Text = "";
            txtCodigo.Text = "";
            txtNome.Text = "";
        }

        protected override void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!DadosInformados(txtCodigo.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_19dbfdaab8"))) return;
            CargarDatosMoeda();
            // Passes 0 so every active currency with this code counts as a duplicate.
            if (!Repetido(mclassTblMoeda.fa_VerificaDuplicadoMoedaAtivo(0, elementList.mo_codigo)))
                Gravou(mclassTblMoeda.agregarMoeda(elementList));
        }

        protected override void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (txtIdMoeda.Text == "" || !DadosInformados(txtCodigo.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_6682612c56"))) return;
            CargarDatosMoeda();
            if (!Repetido(mclassTblMoeda.fa_VerificaDuplicadoMoedaAtivo(elementList.id_moeda, elementList.mo_codigo)))
                Gravou(mclassTblMoeda.alteraMoeda(elementList));
        }

        protected override void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (txtIdMoeda.Text == "" || !Confirmar(mensagens.mensagens.msg11)) return;
            // Called to load the selected id into elementList before deletion.
            CargarDatosMoeda();
            Gravou(mclassTblMoeda.excluirMoeda(elementList));
        }

        /// <summary>Recupera moeda excluída logicamente; com código ativo repetido pede novo código ou exclui de vez.</summary>
        protected override void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Without a selected id this returns silently, with no warning.
            if (txtIdMoeda.Text == "") return;
            int idMoeda = int.Parse(txtIdMoeda.Text);
            GetSetGlobal atual = mclassTblMoeda.consultarMoedaPorId(idMoeda);
            if (atual == null || atual.mo_excluir != 1)
            {
                Avisar(mensagens.mensagens.msgRecupExcluidoJaAtivo);
                return;
            }
            // Callbacks capture idMoeda; the new-name path checks the entered code against active
            // currencies other than this one.
            Recuperar(atual.mo_codigo, mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo1 + atual.mo_codigo + "'.\n" + LanguageManager.T("mb_ebe060e3fe")
                    + mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo2 + mensagens.mensagens.msgRecupExcluidoDuplicadoAtivo3,
                codigo => mclassTblMoeda.fa_VerificaDuplicadoMoedaAtivo(idMoeda, codigo), () => mclassTblMoeda.recuperarExcluidoMoeda(idMoeda),
                codigo => mclassTblMoeda.recuperarExcluidoComNovoNomeMoeda(idMoeda, codigo),
                () => ExcluirDeVez("moeda", "id_moeda", idMoeda, _mapaVinculosInternosMoeda));
        }

        protected override void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // Permanent deletion goes through the shared routine with table, key column, id and
            // the four linked tables that point at a currency.
            if (txtIdMoeda.Text != "") ExcluirDeVez("moeda", "id_moeda", int.Parse(txtIdMoeda.Text), _mapaVinculosInternosMoeda);
        }
    }
}
