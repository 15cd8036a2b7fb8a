/*
 * Sets up the access-group form. The constructors create the table, record and list objects. Load
 * then applies grid tuning, virtual mode, the search debounce, CRUD button visibility and the
 * first load, in that order. Button visibility comes from complexClass and is cached per access
 * area. A positive ChildFormOpacity switches the form to selector mode: panel visibility follows
 * the public properties, the write buttons are removed, and a double-click sends the row's three
 * cells to the parent through rowSelected. Texts are translated after Load through
 * LanguageManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Class;
using gv;
using Microsoft.VisualBasic;

namespace LANLENOR
{
    partial class frmGrupoAcesso
    {
        /// <summary>
        /// Posição MatrizParteSistema deste modulo.
        /// </summary>
        private const int _posicaoMatrizParteSistemaGrupoAcesso = 12;

        // ======================================================================
        // Cache de visibilidade CRUD e ranking por area de acesso: o resultado
        // e cacheado por id_area_acesso e reaproveitado dentro da janela.
        // ======================================================================
        private GetSetManagement.GetSetGlobal ResolverPermissaoCRUDPorAreaAcesso(int posicaoIDFomularioMatrizParteSistema, int posicaoColunaLeituraPermissaoSistema, int posicaoColunaLeituraPostoAcesso, int idAreaAcesso)
        {
            // The cache is keyed only by idAreaAcesso, so a hit is returned even if the other
            // three arguments differ; every call here passes 12, 1 and 1. This code only adds
            // entries, so a result stays for the form's lifetime.
            if (_cachePermissaoCRUDPorAreaAcesso.TryGetValue(idAreaAcesso, out GetSetManagement.GetSetGlobal permissaoEmCache))
            {
                return permissaoEmCache;
            }

            complexClass _complexClass = new complexClass();
            GetSetManagement.GetSetGlobal visibilidadeBotoesCRUD = _complexClass.getVisibilidadeBotoesCRUDSistema(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
            _cachePermissaoCRUDPorAreaAcesso[idAreaAcesso] = visibilidadeBotoesCRUD;
            return visibilidadeBotoesCRUD;
        }

        /// <summary>
        /// Resolves permissions for each distinct area in a list and skips areas already cached, so
        /// 200 rows from two areas make at most two complexClass calls. A null list does nothing.
        /// </summary>
        private void PreaquecerCachePermissaoCRUD(List<GetSetManagement.GetSetGlobal> listaElementos)
        {
            if (listaElementos == null)
            {
                return;
            }

            // Same arguments as cargarBotao, so both share cache entries.
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaGrupoAcesso;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;

            for (int i = 0; i < listaElementos.Count; i++)
            {
                int idAreaAcesso = listaElementos[i].id_area_acesso;
                if (!_cachePermissaoCRUDPorAreaAcesso.ContainsKey(idAreaAcesso))
                {
                    ResolverPermissaoCRUDPorAreaAcesso(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);
                }
            }
        }

        /// <summary>
        /// Same keyed-cache pattern for the ranking position: one ObterPosicaoRanking call per
        /// area.
        /// </summary>
        private int ResolverPosicaoRankingPorAreaAcesso(int idAreaAcesso)
        {
            if (_cachePosicaoRankingPorAreaAcesso.TryGetValue(idAreaAcesso, out int posicaoEmCache))
            {
                return posicaoEmCache;
            }

            complexClass _complexClass = new complexClass();
            int posicao = _complexClass.ObterPosicaoRanking(idAreaAcesso);
            _cachePosicaoRankingPorAreaAcesso[idAreaAcesso] = posicao;
            return posicao;
        }

        /// <summary>
        /// Carrega os botões CRUD e modo de exibição deste form.
        /// </summary>
        private void cargarBotao()
        {
            int posicaoIDFomularioMatrizParteSistema = _posicaoMatrizParteSistemaGrupoAcesso;
            int posicaoColunaLeituraPermissaoSistema = 1;
            int posicaoColunaLeituraPostoAcesso = 1;
            // The area comes from the global g_IdAreaAcesso, not from any grid row.
            int idAreaAcesso = gv.GlobalVariables.g_IdAreaAcesso;

            GetSetManagement.GetSetGlobal visibilidadeBotoesCRUD = ResolverPermissaoCRUDPorAreaAcesso(posicaoIDFomularioMatrizParteSistema, posicaoColunaLeituraPermissaoSistema, posicaoColunaLeituraPostoAcesso, idAreaAcesso);

            // Only these five buttons depend on permissions. Sair, Guardar, SalvarEnviar,
            // Atualizar and the upload buttons keep their designer visibility. In selector mode,
            // RemoverBotoesGravacaoSeletor later removes the write buttons whatever the
            // permissions say.
            tsbAdicinar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBbAdicinar;
            tsbAlterar.Visible = visibilidadeBotoesCRUD.visibilidadeTSBAlterar;
            tsbExcluir.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluir;
            tsbExcluirPerm.Visible = visibilidadeBotoesCRUD.visibilidadeTSBExcluirPerm;
            tsbRecuperarExcluido.Visible = visibilidadeBotoesCRUD.visibilidadeTSBRecuperarExcluido;

        }
        //fim cargarBotao

        private classTblGrupoAcesso mclassTblGrupoAcesso;
        /// <summary>
        /// A single record reused for every write. cargarDatos overwrites its id, name and comment
        /// from the edit fields before each operation.
        /// </summary>
        private GetSetManagement.GetSetGlobal elementList;
        /// <summary>
        /// Records from the last load. The paged path appends every fetched record here, including
        /// those hidden from the grid.
        /// </summary>
        private List<GetSetManagement.GetSetGlobal> vGetSetG;

        /// <summary>
        /// Evita registrar CellValueNeeded/RowPrePaint toda vez que o grid
        /// entra em VirtualMode; registra uma unica vez no ciclo do form.
        /// </summary>
        private bool _virtualModoEventosRegistrados;

        /// <summary>
        /// The default constructor leaves SendCellValuesToParent true, so a double-click both
        /// raises rowSelected and closes the form.
        /// </summary>
        public frmGrupoAcesso()
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);

            /* inicia formulario com eventos basicos*/
            this.txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            // CellDoubleClick is attached here, not in InitializeComponent, so both constructors
            // need this line for selector double-clicks to work.
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);

            /* classes */
            mclassTblGrupoAcesso = new classTblGrupoAcesso();
            elementList = new GetSetManagement.GetSetGlobal();
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
        }

        /// <summary>
        /// Force client to send cell values to parent
        /// </summary>
        public bool SendCellValuesToParent { get; set; } = true;

        /// <summary>
        /// Force client, execute cell double click scroll index
        /// </summary>
        public bool ExecuteCellDoubleClick { get; set; } = true;

        /// <summary>
        /// Same setup as the default constructor. Passing false means a double-click reads the row
        /// but neither raises rowSelected nor closes the form.
        /// </summary>
        public frmGrupoAcesso(bool sendCellValuesToParent)
        {
            InitializeComponent();
            complexClass.aplicarCorSelecaoLinhaDataGrid(dgvDatos);

            /* forca cliente enviar o valor da linha selecionada ao formulario pai*/
            SendCellValuesToParent = sendCellValuesToParent;
            // InitializeComponent also attaches txt_Descricao_KeyPress, so the handler runs twice
            // per key; uppercasing an uppercase character changes nothing.
            this.txt_Descricao.KeyPress += new KeyPressEventHandler(txt_Descricao_KeyPress);
            this.dgvDatos.CellDoubleClick += new DataGridViewCellEventHandler(dgv_CellDoubleClick);
            mclassTblGrupoAcesso = new classTblGrupoAcesso();
            elementList = new GetSetManagement.GetSetGlobal();
            vGetSetG = new List<GetSetManagement.GetSetGlobal>();
        }

        /// <summary>
        /// Opacidade do formulario quando aberto como filho.
        /// </summary>
        public double ChildFormOpacity { get; set; }

        /// <summary>
        /// O Panel edit Visible.
        /// </summary>
        public bool PanelEditVisible { get; set; }
        /// <summary>
        /// O Panel ToolStrip Visible.
        /// </summary>
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// frmGrupoAcesso_Load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmGrupoAcesso_Load(object sender, EventArgs e)
        {
            // Setup is skipped only when the table object is null. The order matters: VirtualMode
            // must be on before cargar, because the rows are served from the cache, and the
            // debounce timer must exist before any search typing.
            if (mclassTblGrupoAcesso != null)
            {
                AplicarOtimizacoesVisuaisDgv();
                ConfigurarVirtualModeSeAtivo();
                InicializarDebounceBusca();
                cargarBotao();
                cargar();
            }

            /* modo de exibicao como formulario filho */
            if (ChildFormOpacity > 0d)
            {
                // A ChildFormOpacity above 0 means selector mode. PanelEditVisible and
                // PanelToolStripVisible default to false, so a caller that sets only the opacity
                // hides both the edit panel and the toolbar.
                Opacity = ChildFormOpacity;
                pnl_edt.Visible = PanelEditVisible;
                pnl_toolStrip.Visible = PanelToolStripVisible;
            }

            RemoverBotoesGravacaoSeletor();
        }

        /// <summary>
        /// Remove os botoes de gravacao quando o form e usado como seletor.
        /// </summary>
        private void RemoverBotoesGravacaoSeletor()
        {
            // Acts only in selector mode. It removes eight items and leaves Sair, Atualizar and
            // ClearUpload with the progress bar, label and separator. The Contains check makes a
            // second call do nothing.
            if (ChildFormOpacity <= 0d)
            {
                return;
            }

            foreach (ToolStripItem botao in new ToolStripItem[] { tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbSalvarEnviar, tsbGuardar, tsbSendUpload })
            {
                if (botao != null && toolStrip1.Items.Contains(botao))
                {
                    toolStrip1.Items.Remove(botao);
                }
            }
        }

        /// <summary>
        /// dgv_CellDoubleClick.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgv_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Setting ExecuteCellDoubleClick to false turns double-click off entirely. Header
            // double-clicks, with row index -1, are ignored as well.
            if (!ExecuteCellDoubleClick)
            {
                return;
            }

            if (e.RowIndex >= 0)
            {
                // In virtual mode these values come from the cache through CellValueNeeded, in id,
                // name, comment order.
                string valorCelula0 = dgvDatos.Rows[e.RowIndex].Cells[0].Value.ToString();
                string valorCelula1 = dgvDatos.Rows[e.RowIndex].Cells[1].Value.ToString();
                string valorCelula2 = dgvDatos.Rows[e.RowIndex].Cells[2].Value.ToString();

                /* envia os valores da linha ao formulario pai */
                if (SendCellValuesToParent)
                {
                    // The event is raised before Close, so subscribers read the values while the
                    // form is still open.
                    OnClientSelected(new ClientSelectedEventArgs() { dgvCell_0 = valorCelula0, dgvCell_1 = valorCelula1, dgvCell_2 = valorCelula2 });
                    this.Close();
                }
            }
        }


        /// <summary>
        /// Idioma.
        /// </summary>
        public void AplicarIdioma()
        {
            // Exceptions during translation are logged and swallowed, so they do not stop the form
            // from opening.
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmGrupoAcesso.AplicarIdioma");
            }
        }

        /// <summary>
        /// Each text is looked up by a key built as frmGrupoAcesso_, the control name, then the
        /// property.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbSair_Text");
            tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbAdicinar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbExcluir_ToolTipText");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbSendUpload_Text");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbClearUpload_Text");
            Col1.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_Col1_HeaderText");
            Col2.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_Col2_HeaderText");
            Col3.HeaderText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_Col3_HeaderText");
            lbl_buscar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_lbl_buscar_Text");
            label1.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_label1_Text");
            lbl_Descripcion.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_lbl_Descripcion_Text");
            lbl_Identificador.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_lbl_Identificador_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_Form_Text");
            tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbRecuperarExcluido_Text");
            tsbAtualizar.Text = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbAtualizar_Text");
            tsbAtualizar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbAtualizar_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbRecuperarExcluido_ToolTipText");
            tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbExcluirPerm_ToolTipText");
            tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbClearUpload_ToolTipText");
            tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmGrupoAcesso_tsbAdicinar_ToolTipText");
        }

        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad raises the Load event, so frmGrupoAcesso_Load, including the first load
            // and the button setup, runs before the texts are translated.
            base.OnLoad(e);
            AplicarIdioma();
        }
}
}
