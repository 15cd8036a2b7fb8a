using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// A grade de parâmetros da configuração do leitor na sua apresentação
    /// atual: a busca com a etiqueta flutuante, as pílulas de filtro e de categoria, o
    /// cabeçalho e as linhas de cada grupo com a contagem dos alterados, as colunas, o
    /// rodapé com o total e as legendas dos estados — tudo em <see cref="LANLENOR.Class.Tema4X"/>.
    /// </summary>
    internal sealed class GradeParametros4X
    {
        #region Medidas
        private const int ALTURA_BUSCA = 42;
        private const int ALTURA_CAMPO = 26;
        private const int LARGURA_BUSCA = 280;

        private const int ALTURA_LINHA = 28;
        private const int ALTURA_TITULOS = 30;
        private const int ALTURA_RODAPE = 28;
        // Quantas pílulas de categoria aparecem a vista antes do "Mais categorias".
        private const int CATEGORIAS_A_VISTA = 5;
        // Abaixo de tanto de largura a descrição deixa a coluna e vira uma linha à parte.
        private const int DESCRICAO_MINIMA = 220;

        private const string ATALHO_BUSCA = "Ctrl+F";
        private const string PILULA_CATEGORIA = "cat:";
        private const string PILULA_FILTRO = "filtro:";
        private const string PILULA_MAIS = "mais";
        private const string PREFIXO_TEXTO = "frmConfiguracaoReader_V4X_";
        #endregion

        private readonly OpcoesGrade4X o;
        private readonly Estilo4X mEstilo;
        private readonly MolduraCampos4X mMoldura;
        private readonly FaixaPilulas4X mPilulas;
        private readonly ContextMenuStrip mMenuCategorias;
        private readonly MenuLista4X mListaCategorias;
        private readonly PainelEstilo4X mLinhaDescricao;
        private readonly PainelEstilo4X mRodape;
        private readonly Image mIconeAlerta;
        private readonly HashSet<int> mRecolhidas = new HashSet<int>();
        private readonly List<DataGridViewRow> mLinhasGrupo = new List<DataGridViewRow>();

        private FiltroGrade4X mFiltro;
        private int mLarguraParametro;
        private bool mDescricaoEscondida;
        private bool mContagemAgendada;
        private bool mDispondo;
        private Dictionary<int, int> mContagemCategorias =
            new Dictionary<int, int>();

        // ------------------------------------------------------------

        public GradeParametros4X(OpcoesGrade4X opcoes)
        {
            o = opcoes;
            mEstilo = opcoes.Estilo;
            // The first filter is the default, which the code requires to be present. The same
            // element resets the category in AcionarPilula.
            mFiltro = opcoes.Filtros[0];
            mIconeAlerta = mEstilo.Icone("alerta-triangulo", 16,
                Color.FromArgb(180, 83, 9), Tema4X.Fundo);

            mRodape = Estilo4X.NovoPainel("pnlRodapeGrade4X", Estilo4X.FundoRodape,
                DockStyle.Bottom);
            mRodape.Height = mEstilo.E(ALTURA_RODAPE);
            mRodape.Paint += DesenharRodape;

            mLinhaDescricao = Estilo4X.NovoPainel("pnlDescricaoGrade4X",
                Color.FromArgb(251, 251, 253), DockStyle.Bottom);
            mLinhaDescricao.Height = mEstilo.E(ALTURA_LINHA);
            mLinhaDescricao.Visible = false;
            mLinhaDescricao.Paint += DesenharDescricao;

            o.Cartao.Controls.Add(mLinhaDescricao);
            o.Cartao.Controls.Add(mRodape);

            // Guardar registers objects with the style. What it does with them is left to
            // Estilo4X.
            mMoldura = mEstilo.Guardar(new MolduraCampos4X(o.PainelBusca, mEstilo.Escala));
            mPilulas = new FaixaPilulas4X(mEstilo.Escala);
            mMenuCategorias = mEstilo.Guardar(new ContextMenuStrip());
            mListaCategorias = mEstilo.Guardar(new MenuLista4X(mMenuCategorias, mEstilo.Escala));
            OrdenarCartao();
            EstilizarBusca();
            EstilizarGrade();
            Ligar();
        }

        // ------------------------------------------------------------
        // A montagem
        // ------------------------------------------------------------

        /// <summary>Quantos parâmetros estão alterados e ainda não foram gravados.</summary>
        public int TotalAlterados
        {
            get;
            private set;
        }

        /// <summary>Quantos grupos a grade está mostrando hoje.</summary>
        public int TotalGrupos => mLinhasGrupo.Count;

        /// <summary>Traduz uma chave interna desta apresentação.</summary>
        public static string Texto(string chave) => LanguageManager.T(PREFIXO_TEXTO + chave);

        /// <summary>Escolhe o texto do singular ou do plural e preenche o número.</summary>
        public static string TextoPlural(string chaveUm, string chaveVarios, int n)
        {
            return string.Format(CultureInfo.CurrentCulture,
                Texto(n == 1 ? chaveUm : chaveVarios), n);
        }

        /// <summary>
        /// O rodapé da grade, com o total de parâmetros, os não enviados e as legendas
        /// dos estados.
        /// </summary>
        public Control Rodape => mRodape;

        private void OrdenarCartao()
        {
            Control.ControlCollection cartao = o.Cartao.Controls;
            // Docking is laid out from the highest child index down to 0. So the footer (3) takes
            // the very bottom first, the description strip (2) sits above it, the search panel
            // comes next, and the grid at 0 gets what remains. Changing this order reorders the
            // stacked strips.
            cartao.SetChildIndex(o.Dgv, 0);
            cartao.SetChildIndex(o.PainelBusca, 1);
            cartao.SetChildIndex(mLinhaDescricao, 2);
            cartao.SetChildIndex(mRodape, 3);
        }

        // ------------------------------------------------------------
        // A busca e as pílulas
        // ------------------------------------------------------------

        private void EstilizarBusca()
        {
            Estilo4X.AtivarBufferDuplo(o.PainelBusca);
            o.PainelBusca.BackColor = Tema4X.Fundo;
            o.PainelBusca.Height = mEstilo.E(ALTURA_BUSCA);
            // O combo das categorias some; as pílulas assumem o filtro.
            o.Categoria.Visible = false;
            foreach (Control campo in o.Esconder)
            {
                campo.Visible = false;
            }

            o.PainelBusca.Paint += Estilo4X.DesenharLinhaDeBaixo;

            mMoldura.Registrar(o.Busca, mEstilo.Icone("pesquisar", 16, Tema4X.Texto3, Tema4X.Fundo),
                ATALHO_BUSCA);
            // The cue text is applied again each time the handle is created. The call that follows
            // covers a handle that already exists.
            o.Busca.HandleCreated += (s, e) => Estilo4X.DicaDaCaixa(o.Busca,
                Texto("buscarParametros"));
            Estilo4X.DicaDaCaixa(o.Busca, Texto("buscarParametros"));

            mPilulas.Name = "pilulasGrade4X";
            // The pills follow the search box in tab order.
            mPilulas.TabIndex = o.Busca.TabIndex + 1;
            mPilulas.PilulaAcionada += (s, e) => Executar(() => AcionarPilula(e.Pilula),
                "AcionarPilula");
            o.PainelBusca.Controls.Add(mPilulas);
            o.PainelBusca.Resize += (s, e) => Executar(DisporBusca, "DisporBusca");
            DisporBusca();
        }

        /// <summary>
        /// Dispõe a caixa de busca e a faixa de pílulas. Quando as pílulas cabem do lado
        /// da caixa, ficam ali, numa linha só. Quando não cabem, o painel ganha uma faixa
        /// de baixo e as pílulas ocupam a largura inteira, acompanhando o redimensionamento.
        /// </summary>
        private void DisporBusca()
        {
            // Setting PainelBusca.Height below raises Resize, which calls this method again.
            // mDispondo stops that nested call. A zero-width panel, such as one not yet laid out,
            // is skipped because there would be no room to measure the pills against.
            if (mDispondo || o.PainelBusca.ClientSize.Width <= 0)
            {
                return;
            }
            mDispondo = true;
            try
            {
                int margem = mEstilo.E(11);
                int altura = mEstilo.E(ALTURA_CAMPO);
                int topo = mEstilo.E(ALTURA_BUSCA);
                // The field is centred vertically in the top strip, and the strip's bottom line is
                // left out. For example, with E as identity: (42 - 1 - 26) / 2 = 7 from the top.
                Rectangle area = new Rectangle(margem, (topo - 1 - altura) / 2,
                    mEstilo.E(LARGURA_BUSCA), altura);
                int lado = area.Right + mEstilo.E(12);
                // The pills get whatever lies right of the search box plus a 12-unit gap, less the
                // right margin. This is clamped at 0 so a narrow panel never gives a negative
                // width.
                int sobra = Math.Max(0, o.PainelBusca.ClientSize.Width - lado - margem);
                // The width is set before DefinirPilulas because AcrescentarCategorias uses
                // mPilulas.Width to decide how many category pills fit.
                mPilulas.Width = sobra;
                DefinirPilulas();

                // If everything fits beside the box, the panel stays one strip tall. Otherwise it
                // grows by the height the pills need at full width, plus an 8-unit bottom gap.
                if (mPilulas.LarguraTotal <= sobra)
                {
                    o.PainelBusca.Height = topo;
                    mPilulas.Bounds = new Rectangle(lado, 0, sobra, topo - 1);
                }
                else
                {
                    int largura = Math.Max(0, o.PainelBusca.ClientSize.Width - margem * 2);
                    // In the two-row layout the search box may widen to the full inner width. It
                    // never shrinks below LARGURA_BUSCA.
                    area.Width = Math.Max(area.Width, largura);
                    int altPilulas = mPilulas.AlturaPara(largura);
                    o.PainelBusca.Height = topo + altPilulas + mEstilo.E(8);
                    // The second row starts one unit above the strip's bottom line, so it overlaps
                    // that line rather than leaving a gap.
                    mPilulas.Bounds = new Rectangle(margem, topo - mEstilo.E(1), largura,
                        altPilulas);
                }
                mMoldura.DefinirArea(o.Busca, area);
                o.PainelBusca.Invalidate();
            }
            finally
            {
                mDispondo = false;
            }
        }

        // ------------------------------------------------------------
        // A grade
        // ------------------------------------------------------------

        private void EstilizarGrade()
        {
            DataGridView g = o.Dgv;
            mEstilo.EstilizarGrade(g, ALTURA_LINHA, ALTURA_TITULOS);

            // A categoria aparece no cabeçalho do grupo.
            g.Columns["colCatId"].Visible = false;
            g.Columns["colCategoria"].Visible = false;
            g.Columns["colParametro"].Width = mEstilo.E(236);
            g.Columns["colParametro"].MinimumWidth = mEstilo.E(150);
            g.Columns["colDescricao"].MinimumWidth = mEstilo.E(160);
            g.Columns["colDescricao"].DefaultCellStyle.ForeColor = Tema4X.Texto2;
            g.Columns["colValor"].Width = mEstilo.E(o.SoLeitura ? 190 : 150);
            g.Columns["colValor"].DefaultCellStyle.Font = mEstilo.FonteCodigo;
            g.Columns["colValor"].DefaultCellStyle.ForeColor = o.SoLeitura ? Tema4X.Texto : Tema4X.Texto2;
            g.Columns["colNovo"].Width = mEstilo.E(172);
            // In read-only mode the new-value column is hidden and the current value gets the
            // width.
            g.Columns["colNovo"].Visible = !o.SoLeitura;
            g.Columns["colUnidade"].Width = mEstilo.E(62);
            g.Columns["colUnidade"].DefaultCellStyle.ForeColor = Tema4X.Texto3;
            g.Columns["colFaixa"].Width = mEstilo.E(124);
            g.Columns["colFaixa"].DefaultCellStyle.ForeColor = Tema4X.Texto3;
            g.Columns["colEstado"].Width = mEstilo.E(112);
            // The starting width is saved so the column can be restored if it begins in Fill mode.
            mLarguraParametro = g.Columns["colParametro"].Width;
            AplicarColunas();

            g.SizeChanged += (s, e) => Executar(AplicarColunas, "AplicarColunas");
            g.CellPainting += AoPintarCelula;
            g.CellFormatting += AoFormatarCelula;
            g.RowPrePaint += AoPintarLinhaGrupo;
            g.CellMouseClick += AoClicarGrupo;
            g.CellMouseEnter += (s, e) => g.Cursor = GrupoDaLinha(e.RowIndex) != null
                ? Cursors.Hand
                : Cursors.Default;
            g.KeyDown += AoTeclarGrupo;
            g.EditingControlShowing += AoMostrarEditor;
            g.SelectionChanged += (s, e) => AtualizarDescricao();
            g.CurrentCellChanged += (s, e) => AtualizarDescricao();
        }

        private void Ligar()
        {
            o.Grid.FiltroExtra = PassaNoFiltro;
            o.Grid.Montado += (s, e) => AoMontar();
            o.Grid.Filtrado += (s, e) => Executar(AplicarRecolhidas, "AplicarRecolhidas");
            o.Grid.EstadoMudou += AoMudarEstado;
            // Changing the category rebuilds the pills so the marked one and the "more" text
            // follow it.
            o.Categoria.SelectedIndexChanged += (s, e) => DefinirPilulas();

            // Se os parâmetros já estavam na grade, os cabeçalhos dos grupos entram agora.
            if (o.Grid.Total > 0)
            {
                AoMontar();
            }
        }

        private void AoMontar()
        {
            Executar(InserirLinhasDeGrupo, "InserirLinhasDeGrupo");
            Executar(AtualizarContagens, "AtualizarContagens");
        }

        /// <summary>
        /// Uma linha de grupo antes de cada bloco de parâmetros da mesma categoria.
        /// A grade já manda os parâmetros em ordem de categoria e de ordem; o que falta é
        /// marcar onde cada uma começa, e isso entra como uma linha de cabeçalho só para
        /// esse fim, só de leitura (não aceita texto digitado).
        /// </summary>
        private void InserirLinhasDeGrupo()
        {
            // Each assembly rebuilds the headers from scratch, so old entries are dropped first.
            mLinhasGrupo.Clear();
            int? catAtual = null;
            GrupoGrade4X grupo = null;
            o.Dgv.SuspendLayout();
            try
            {
                for (int i = 0; i < o.Dgv.Rows.Count; i++)
                {
                    // Rows without a catalog parameter, including headers, are skipped and not
                    // counted.
                    if (!(o.Dgv.Rows[i].Tag is ParametroCatalogo p))
                    {
                        continue;
                    }
                    // Group rows follow the grid's order. A category that appears again further
                    // down would get a second header.
                    if (catAtual != p.Categoria)
                    {
                        catAtual = p.Categoria;
                        grupo = new GrupoGrade4X()
                        {
                            Id = p.Categoria,
                            Nome = o.Grid.Catalogo.NomeCategoria(p.Categoria),
                        };
                        InserirLinhaDeGrupo(i, grupo);
                        // Inserting the group row pushes the current parameter to i + 1. The index
                        // is advanced so that the Total count and PrepararLinha below act on the
                        // parameter and not on the new header row.
                        i++;
                    }
                    grupo.Total++;
                    PrepararLinha(o.Dgv.Rows[i]);
                }
            }
            finally
            {
                o.Dgv.ResumeLayout();
            }
        }

        private void InserirLinhaDeGrupo(int indice, GrupoGrade4X grupo)
        {
            DataGridViewRow linha = new DataGridViewRow();
            linha.CreateCells(o.Dgv);
            linha.Tag = grupo;
            linha.Height = mEstilo.E(ALTURA_LINHA);
            o.Dgv.Rows.Insert(indice, linha);
            DataGridViewRow no = o.Dgv.Rows[indice];
            // The header is read-only so typing on it cannot enter a value. The instance taken
            // from Rows is kept because that is the one the grid uses.
            no.ReadOnly = true;
            mLinhasGrupo.Add(no);
        }

        /// <summary>
        /// Ajusta uma linha de parâmetro ao padrão da tela: altura, cor do nome, célula do
        /// novo valor com a fonte de código e as margens do campo, caixa de marcar
        /// alinhada à esquerda. Usada na montagem.
        /// </summary>
        private void PrepararLinha(DataGridViewRow linha)
        {
            linha.Height = mEstilo.E(ALTURA_LINHA);
            linha.Cells["colParametro"].Style.ForeColor = Tema4X.Texto;
            DataGridViewCell novo = linha.Cells["colNovo"];
            // Checkbox cells only get a left indent. Text cells get the code font and the field's
            // inner margins.
            if (novo is DataGridViewCheckBoxCell)
            {
                novo.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                novo.Style.Padding = new Padding(mEstilo.E(7), 0, 0, 0);
                return;
            }
            novo.Style.Font = mEstilo.FonteCodigo;
            novo.Style.Padding = new Padding(mEstilo.E(12), mEstilo.E(5), mEstilo.E(10), mEstilo.E(5));
        }

        /// <summary>
        /// Recolhe ou expande um grupo. O que fica recolhido é escondido por linha depois
        /// do filtro; a edição em curso é encerrada antes.
        /// </summary>
        private void AlternarGrupo(GrupoGrade4X grupo)
        {
            // Remove returns false when the id was not collapsed, so a single set works as a
            // toggle. Collapsed means the id is in mRecolhidas.
            if (!mRecolhidas.Remove(grupo.Id))
            {
                mRecolhidas.Add(grupo.Id);
            }
            // The edit is committed before refiltering, so the cell being edited is not hidden
            // while still in edit mode.
            TerminarEdicao();
            o.Filtrar();
        }

        private void TerminarEdicao()
        {
            if (o.Dgv.IsCurrentCellInEditMode)
            {
                o.Dgv.EndEdit();
            }
        }

        /// <summary>
        /// Mostra ou esconde por grupo, não por linha: o filtro só olha o parâmetro, e um
        /// grupo cujos parâmetros todos sumiram não pode sobrar como uma linha solta.
        /// </summary>
        private void AplicarRecolhidas()
        {
            HashSet<int> temQuePassam = new HashSet<int>();
            foreach (DataGridViewRow linha in o.Grid.Linhas)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                // Rows already hidden by the grid's filter are left as they are. Only filtered-in
                // rows of a collapsed group are hidden here.
                if (!linha.Visible)
                {
                    continue;
                }
                // The category is marked as having rows that passed before the collapse check.
                // This keeps the header of a collapsed group visible so it can be expanded again.
                // A header is hidden only when the filter let none of its parameters through.
                temQuePassam.Add(p.Categoria);
                if (mRecolhidas.Contains(p.Categoria))
                {
                    linha.Visible = false;
                }
            }
            foreach (DataGridViewRow no in mLinhasGrupo)
            {
                GrupoGrade4X grupo = (GrupoGrade4X)no.Tag;
                no.Visible = temQuePassam.Contains(grupo.Id);
            }
        }

        /// <summary>
        /// O filtro extra da grade: a pílula de filtro escolhida. A dos alterados olha o
        /// estado do parâmetro; as outras, o seu próprio teste.
        /// </summary>
        private bool PassaNoFiltro(ParametroCatalogo p)
        {
            // The "changed" filter uses the live state, because its rule depends on the state and
            // not on the parameter's data.
            if (mFiltro.EhAlterados)
            {
                return o.Grid.Estado(p.Chave) == EstadoParametro.Alterado;
            }
            // A filter without a test lets everything through.
            return mFiltro.Passa == null || mFiltro.Passa(p);
        }

        private GrupoGrade4X GrupoDaLinha(int indice)
        {
            if (indice < 0 || indice >= o.Dgv.Rows.Count)
            {
                return null;
            }
            return o.Dgv.Rows[indice].Tag as GrupoGrade4X;
        }

        private void AoClicarGrupo(object sender, DataGridViewCellMouseEventArgs e)
        {
            GrupoGrade4X g = GrupoDaLinha(e.RowIndex);
            // Only the left button toggles. Other buttons are left for the grid.
            if (g != null && e.Button == MouseButtons.Left)
            {
                Executar(() => AlternarGrupo(g), "AlternarGrupo");
            }
        }

        private void AoTeclarGrupo(object sender, KeyEventArgs e)
        {
            // Only Space or Enter without modifiers toggles a group. Other keys and combinations
            // keep the grid's own behaviour.
            if (o.Dgv.CurrentCell == null || (e.KeyCode != Keys.Space && e.KeyCode != Keys.Return)
                || e.Modifiers != Keys.None)
            {
                return;
            }
            GrupoGrade4X grupo = GrupoDaLinha(o.Dgv.CurrentCell.RowIndex);
            if (grupo != null)
            {
                // The key is consumed on headers only, so Enter and Space still act normally on
                // parameter rows.
                e.Handled = true;
                e.SuppressKeyPress = true;
                Executar(() => AlternarGrupo(grupo), "AlternarGrupo");
            }
        }

        // ------------------------------------------------------------
        // Os contadores
        // ------------------------------------------------------------

        /// <summary>
        /// O que mudou num parâmetro a partir do mapa do estado. As contagens dos grupos
        /// e o total do rodapé partem dele. Uma leitura faz muitos eventos destes seguidos;
        /// por isso a contagem é agendada uma só vez para depois, no laço de mensagens da
        /// grade, em vez de refazer as contagens e o rodapé uma vez por resposta.
        /// </summary>
        private void AoMudarEstado(string chave, EstadoParametro estado)
        {
            // One reading can raise this event for many parameters in a row. Only the first one
            // schedules a recount; the rest return while it is pending. No recount is scheduled if
            // the screen is inactive or the grid has no handle, because BeginInvoke needs a
            // handle.
            if (mContagemAgendada || !o.TelaAtiva() || !o.Dgv.IsHandleCreated)
            {
                return;
            }
            mContagemAgendada = true;
            o.Dgv.BeginInvoke((Action)(() =>
            {
                // The flag is cleared before the recount runs. A state change raised during or
                // after the recount can then schedule a new one instead of being lost.
                mContagemAgendada = false;
                // The screen is checked again because it may have become inactive between
                // scheduling and running.
                if (o.TelaAtiva())
                {
                    Executar(AtualizarContagens, "AtualizarContagens");
                }
            }));
        }

        /// <summary>
        /// Soma quantos parâmetros estão alterados por categoria, passa a cada título de
        /// grupo o número da sua, e atualiza as pílulas e o rodapé.
        /// Linhas cujo grupo continua igual não são retocadas, para não redesenhar à toa.
        /// </summary>
        private void AtualizarContagens()
        {
            Dictionary<int, int> porCategoria = new Dictionary<int, int>();
            TotalAlterados = 0;
            foreach (DataGridViewRow linha in o.Grid.Linhas)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                if (o.Grid.Estado(p.Chave) != EstadoParametro.Alterado)
                {
                    continue;
                }
                TotalAlterados++;
                porCategoria[p.Categoria] = ContagemDe(porCategoria, p.Categoria) + 1;
            }
            foreach (DataGridViewRow no in mLinhasGrupo)
            {
                GrupoGrade4X grupo = (GrupoGrade4X)no.Tag;
                int alterados = ContagemDe(porCategoria, grupo.Id);
                // A row is repainted only when its own count changed. A recount after a single
                // edit then redraws one header, not all of them.
                if (grupo.Alterados != alterados)
                {
                    grupo.Alterados = alterados;
                    // A group row removed from the grid has Index -1. It still gets its count, but
                    // there is no row to invalidate.
                    if (no.Index >= 0)
                    {
                        o.Dgv.InvalidateRow(no.Index);
                    }
                }
            }
            DefinirPilulas();
            mRodape.Invalidate();
            // The handler is copied to a local so that an unsubscribe between the check and the
            // call cannot cause a null invocation.
            EventHandler ouvinte = AlteradosMudou;
            if (ouvinte != null)
            {
                ouvinte(this, EventArgs.Empty);
            }
        }

        /// <summary>O número guardado para uma categoria, ou zero se ela não aparece.</summary>
        private static int ContagemDe(Dictionary<int, int> porCategoria, int id)
        {
            return porCategoria.TryGetValue(id, out int total) ? total : 0;
        }

        /// <summary>
        /// Acontece a cada recontagem dos parâmetros alterados: a tela atualiza os botões
        /// e o título a partir disso.
        /// </summary>
        public event EventHandler AlteradosMudou;

        // ------------------------------------------------------------
        // As pílulas de filtro e de categoria
        // ------------------------------------------------------------

        private void DefinirPilulas()
        {
            Dictionary<int, int> porCategoria = new Dictionary<int, int>();
            int[] porFiltro = new int[o.Filtros.Length];
            foreach (DataGridViewRow linha in o.Grid.Linhas)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                porCategoria[p.Categoria] = ContagemDe(porCategoria, p.Categoria) + 1;
                for (int i = 0; i < porFiltro.Length; i++)
                {
                    // The "changed" filter is not counted per row here, because it depends on the
                    // parameter state and not on Passa. Its pill uses TotalAlterados from the last
                    // AtualizarContagens instead. A Passa of null counts every row.
                    if (!o.Filtros[i].EhAlterados && (o.Filtros[i].Passa == null || o.Filtros[i].Passa(p)))
                    {
                        porFiltro[i]++;
                    }
                }
            }

            List<Pilula4X> pilulas = new List<Pilula4X>();
            for (int i = 0; i < o.Filtros.Length; i++)
            {
                pilulas.Add(new Pilula4X()
                {
                    Chave = PILULA_FILTRO + o.Filtros[i].ChaveTexto,
                    Texto = Texto(o.Filtros[i].ChaveTexto),
                    Contagem = o.Filtros[i].EhAlterados ? TotalAlterados : porFiltro[i],
                    Marcada = mFiltro == o.Filtros[i],
                    Dados = o.Filtros[i],
                });
            }
            // The category counts are kept so the "more categories" menu can show them without
            // scanning the rows again.
            mContagemCategorias = porCategoria;
            AcrescentarCategorias(pilulas, porCategoria);
            mPilulas.Definir(pilulas);
        }

        /// <summary>
        /// As pastas viram pílulas depois das de filtro: até cinco, e só as que a largura
        /// da faixa aguenta. O que não cabe vira a pílula "Mais categorias…", que abre a
        /// lista das outras com o mesmo visual. Só a pasta escolhida é marcada.
        /// </summary>
        private void AcrescentarCategorias(List<Pilula4X> pilulas,
            Dictionary<int, int> porCategoria)
        {
            // Item 0 of the category combo is the "all" entry. Only items 1 and up count as
            // categories, so a combo holding only "all" gives 0 and adds no category pills.
            int total = o.Categoria.Items.Count - 1;
            if (o.Grid.Catalogo == null)
            {
                return;
            }
            if (total <= 0)
            {
                return;
            }
            pilulas.Add(new Pilula4X() { Separador = true });
            ItemCategoria escolhida = o.Categoria.SelectedItem as ItemCategoria;
            int largura = 0;
            foreach (Pilula4X p in pilulas)
            {
                largura += mPilulas.LarguraDe(p);
            }
            int mostradas = 0;
            for (; mostradas < total && mostradas < CATEGORIAS_A_VISTA; mostradas++)
            {
                ItemCategoria item = (ItemCategoria)o.Categoria.Items[mostradas + 1];
                Pilula4X pilula = new Pilula4X()
                {
                    Chave = PILULA_CATEGORIA + item.Id.ToString(CultureInfo.InvariantCulture),
                    Texto = o.Grid.Catalogo.NomeCategoria(item.Id),
                    Contagem = ContagemDe(porCategoria, item.Id),
                    Marcada = escolhida != null && escolhida.Id == item.Id && item.Id > 0,
                    Dados = mostradas + 1,
                };
                int largCategoria = mPilulas.LarguraDe(pilula);
                // Room for the "more" pill is reserved unless this category is the last one.
                // Example: with total 8, after the 3rd category (mostradas = 2), the reserve is
                // for a "more" pill holding 8 - 2 - 1 = 5.
                int largMais = mostradas + 1 < total ? mPilulas.LarguraDe(PilulaMais(total - mostradas - 1, null)) : 0;
                if (largura + largCategoria + largMais > mPilulas.Width)
                {
                    break;
                }
                pilulas.Add(pilula);
                largura += largCategoria;
            }
            if (mostradas < total)
            {
                // Se a pílula do resto não cabe, as categorias mostradas saem pela ponta
                // até ela caber.
                Pilula4X mais = MaisCategorias(total, mostradas, escolhida);
                // The "more" pill's text changes with how many categories it holds and with the
                // chosen name. Its width is therefore re-measured after each category is dropped.
                // The loop stops at zero shown categories even if it still does not fit.
                while (!CabeNaLinha(pilulas, mais) && mostradas > 0)
                {
                    pilulas.RemoveAt(pilulas.Count - 1);
                    mostradas--;
                    mais = MaisCategorias(total, mostradas, escolhida);
                }
                pilulas.Add(mais);
            }
        }

        /// <summary>
        /// A pílula "Mais categorias…": o total que sobrou das mostradas e, quando a
        /// escolhida mora num desses que somem, o nome dela no lugar do padrão — é o jeito
        /// de ver na linha de cima onde o filtro está.
        /// </summary>
        private Pilula4X MaisCategorias(int total, int mostradas, ItemCategoria escolhida)
        {
            // Combo indexes 1 through mostradas are shown as pills. A selection above mostradas is
            // hidden inside "more", so its name replaces the default text and the pill is marked.
            bool voltaPara = escolhida != null && escolhida.Id > 0 && o.Categoria.SelectedIndex > mostradas;
            Pilula4X pilula = PilulaMais(total - mostradas, voltaPara ? o.Grid.Catalogo.NomeCategoria(escolhida.Id) : null);
            // The menu list starts at combo index mostradas + 1, which is the first category with
            // no pill of its own.
            pilula.Dados = mostradas + 1;
            return pilula;
        }

        /// <summary>
        /// Confere se uma pílula ainda cabe na linha junto com as que já estão ali; a
        /// faixa pode encurtá-la para caber.
        /// </summary>
        private bool CabeNaLinha(List<Pilula4X> pilulas, Pilula4X pilula)
        {
            int largura = 0;
            foreach (Pilula4X p in pilulas)
            {
                largura += mPilulas.LarguraDe(p);
            }
            // EncurtarParaCaber may shorten the pill to the width left on the line. The 8 is
            // passed as given.
            return mPilulas.EncurtarParaCaber(pilula, mPilulas.Width - largura, 8);
        }

        private static Pilula4X PilulaMais(int quantas, string escolhida)
        {
            return new Pilula4X()
            {
                Chave = PILULA_MAIS,
                Texto = escolhida ?? string.Format(CultureInfo.CurrentCulture, Texto("maisCategorias"), quantas),
                Marcada = escolhida != null,
                Seta = true,
            };
        }

        private void AcionarPilula(Pilula4X pilula)
        {
            TerminarEdicao();
            if (pilula.Dados is FiltroGrade4X filtro)
            {
                mFiltro = filtro;
                // The default filter also clears the category. Setting SelectedIndex raises
                // SelectedIndexChanged, which calls DefinirPilulas through the handler wired in
                // Ligar. The return skips the Filtrar and DefinirPilulas calls below.
                if (filtro == o.Filtros[0] && o.Categoria.SelectedIndex > 0)
                {
                    // Voltar ao padrão limpa as pastas também.
                    o.Categoria.SelectedIndex = 0;
                    return;
                }
                o.Filtrar();
                DefinirPilulas();
            }
            else if (pilula.Chave == PILULA_MAIS)
            {
                AbrirMenuCategorias(pilula);
            }
            else
            {
                // Clicar de novo na pasta já escolhida desmarca e volta a todas.
                int indice = (int)pilula.Dados;
                // SelectedIndex 0 is "all". Clicking the pill that is already chosen goes back to
                // it.
                o.Categoria.SelectedIndex = o.Categoria.SelectedIndex == indice ? 0 : indice;
            }
        }

        private void AbrirMenuCategorias(Pilula4X pilula)
        {
            mMenuCategorias.Items.Clear();
            // A partir de qual pasta começa a lista: a que a pílula da conta diz. As que
            // aparecem nas pílulas ficam de fora porque estão bem ali.
            int primeira = pilula.Dados is int ? (int)pilula.Dados : 1;
            // The "all" entry and a separator are offered only when a category is chosen, because
            // with index 0 there is nothing to go back to.
            if (o.Categoria.SelectedIndex > 0)
            {
                AcrescentarItemMenu(0);
                mMenuCategorias.Items.Add(new ToolStripSeparator());
            }
            for (int i = primeira; i < o.Categoria.Items.Count; i++)
            {
                AcrescentarItemMenu(i);
            }
            Pilula4X alvo = mPilulas.Buscar(PILULA_MAIS);
            // If the "more" pill is not in the strip, Rectangle.Empty places the menu at the
            // strip's top-left corner, 3 units down.
            Rectangle area = alvo != null ? mPilulas.AreaDe(alvo) : Rectangle.Empty;
            mMenuCategorias.Show(mPilulas, new Point(area.Left, area.Bottom + mEstilo.E(3)));
        }

        private void AcrescentarItemMenu(int indice)
        {
            ItemCategoria item = (ItemCategoria)o.Categoria.Items[indice];
            bool todas = indice == 0;
            string texto = todas ? item.Nome : o.Grid.Catalogo.NomeCategoria(item.Id);
            // The "all" entry shows the sum over every category in the last count, which equals
            // the number of rows counted.
            int contagem = todas ? SomaContagens(mContagemCategorias) : ContagemDe(mContagemCategorias, item.Id);
            bool marcada = o.Categoria.SelectedIndex == indice && indice > 0;
            mListaCategorias.Acrescentar(texto, todas ? ICONE_TODAS : IconeCategoria(item.Id),
                contagem, marcada,
                (s, e) => o.Categoria.SelectedIndex = indice);
        }

        private const int LETRAS_MINIMAS_CATEGORIA = 8;
        private const string ICONE_TODAS = "modulos";

        /// <summary>Qual ícone da biblioteca cada pasta mostra na lista que se abre.</summary>
        public static string IconeCategoria(int id)
        {
            // Ids outside 1 to 15 fall back to the generic "configuracao" icon.
            switch (id)
            {
                case 1:
                    return "envio-recepcao";
                case 2:
                    return "pacote";
                case 3:
                    return "permissao-funcao";
                case 4:
                    return "mqtt";
                case 5:
                    return "bateria";
                case 6:
                    return "teste";
                case 7:
                    return "energia";
                case 8:
                    return "entrega-confirmada";
                case 9:
                    return "rede";
                case 10:
                    return "seguranca";
                case 11:
                    return "historico";
                case 12:
                    return "iot";
                case 13:
                    return "importar-reader";
                case 14:
                    return "enviar-upload";
                case 15:
                    return "baixar-nuvem";
                default:
                    return "configuracao";
            }
        }

        private static int SomaContagens(Dictionary<int, int> porCategoria)
        {
            int total = 0;
            foreach (int n in porCategoria.Values)
            {
                total += n;
            }
            return total;
        }

        // ------------------------------------------------------------
        // As colunas
        // ------------------------------------------------------------

        /// <summary>
        /// Com folga, a descrição é a coluna que preenche a largura que sobra. Quando a
        /// grade encolhe e ela não cabe mais com a largura mínima, a coluna some e o
        /// parâmetro preenche no lugar; a descrição vai então para a linha de baixo.
        /// </summary>
        private void AplicarColunas()
        {
            DataGridViewColumn parametro = o.Dgv.Columns["colParametro"];
            DataGridViewColumn descricao = o.Dgv.Columns["colDescricao"];
            bool encurtar = !CabeDescricao(parametro);

            // Ao esconder a descrição, a largura do parâmetro é guardada para voltar
            // depois; se a célula atual está na descrição, ela passa antes ao parâmetro.
            if (encurtar && parametro.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
            {
                mLarguraParametro = parametro.Width;
                DataGridViewCell atual = o.Dgv.CurrentCell;
                if (atual != null && atual.ColumnIndex == descricao.Index)
                {
                    // The current cell is moved off the description column before that column is
                    // hidden. The selection stays on the same row.
                    o.Dgv.CurrentCell = o.Dgv.Rows[atual.RowIndex].Cells[parametro.Index];
                }
                descricao.Visible = false;
                parametro.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            else if (!encurtar && parametro.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
            {
                // NotSet takes back the grid's default sizing before the saved width is restored.
                // A Fill column would ignore the Width.
                parametro.AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
                parametro.Width = mLarguraParametro;
                descricao.Visible = true;
            }
            if (!encurtar)
            {
                // While the description is shown, it is the column that takes the spare width.
                descricao.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            MostrarLinhaDescricao(encurtar);
        }

        private bool CabeDescricao(DataGridViewColumn nome)
        {
            // The vertical scrollbar width is always subtracted, whether or not the bar is
            // visible. The decision therefore does not flip when the bar appears or disappears.
            int disponivel = o.Dgv.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            foreach (DataGridViewColumn coluna in o.Dgv.Columns)
            {
                if (coluna.Name == "colParametro")
                {
                    // While the parameter column fills, its current width is whatever is left
                    // over. The width saved before filling is used instead, so the test measures
                    // the layout it would go back to.
                    disponivel -= nome.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill
                        ? mLarguraParametro
                        : nome.Width;
                }
                else if (coluna.Visible && coluna.Name != "colDescricao")
                {
                    disponivel -= coluna.Width;
                }
            }
            // Example at scale 1: the description needs at least 220 units after every other
            // visible column. If it has less, the column is hidden and the strip below the grid is
            // shown.
            return disponivel >= mEstilo.E(DESCRICAO_MINIMA);
        }

        /// <summary>
        /// Mostra ou esconde a faixa das descrições só quando o estado dela muda, e
        /// refaz a ordem do cartão.
        /// </summary>
        private void MostrarLinhaDescricao(bool mostrar)
        {
            // mDescricaoEscondida is true when the description has left the column, which is when
            // the strip is shown. The name refers to the column, not the strip.
            if (mDescricaoEscondida == mostrar)
            {
                return;
            }
            mDescricaoEscondida = mostrar;
            mLinhaDescricao.Visible = mostrar;
            // The strip's visibility changes which docked controls take space, so the child order
            // is set again.
            OrdenarCartao();
            AtualizarDescricao();
        }

        private void AoFormatarCelula(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || o.Dgv.Columns[e.ColumnIndex].Name != "colFaixa")
            {
                return;
            }
            ParametroCatalogo p = o.Dgv.Rows[e.RowIndex].Tag as ParametroCatalogo;
            // Only numeric entries ("int" and actions that take an argument) with both limits set
            // get a formatted range. Other rows keep the cell's own value.
            if (p == null || p.EhTextual || p.AcaoSemArgumento ||
                (p.Tipo != "int" && p.Tipo != "acao") || !p.Min.HasValue || !p.Max.HasValue)
            {
                return;
            }
            e.Value = string.Format(CultureInfo.CurrentCulture,
                LanguageManager.T("ConfigDispositivo_Faixa_Numero"),
                p.Min.Value.ToString("N0", CultureInfo.CurrentCulture),
                p.Max.Value.ToString("N0", CultureInfo.CurrentCulture));
            e.FormattingApplied = true;
        }

        private static void AoMostrarEditor(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            e.CellStyle.BackColor = Tema4X.Fundo;
            e.CellStyle.ForeColor = Tema4X.Texto;
        }

        // ------------------------------------------------------------
        // Desenhos próprios
        // ------------------------------------------------------------

        private void AoPintarLinhaGrupo(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            GrupoGrade4X g = GrupoDaLinha(e.RowIndex);
            if (g == null)
            {
                return;
            }
            try
            {
                Graphics gr = e.Graphics;
                Rectangle linha = new Rectangle(0, e.RowBounds.Top, o.Dgv.ClientSize.Width,
                    e.RowBounds.Height);
                using (SolidBrush fundo = new SolidBrush(Estilo4X.FundoGrupo))
                {
                    gr.FillRectangle(fundo, linha);
                }
                using (Pen pen = new Pen(Tema4X.Borda))
                {
                    gr.DrawLine(pen, linha.Left, linha.Bottom - 1, linha.Right, linha.Bottom - 1);
                }
                int lado = mEstilo.E(14);
                // The arrow points right when the group is collapsed and down when it is expanded.
                mEstilo.Seta(gr, new Rectangle(linha.Left + mEstilo.E(8), linha.Top + (linha.Height - lado) / 2,
                    lado, lado), mRecolhidas.Contains(g.Id) ? SentidoSeta4X.Direita : SentidoSeta4X.Baixo,
                    Tema4X.Texto2);
                int x = linha.Left + mEstilo.E(28);
                x += Estilo4X.Escrever(gr, g.Nome, mEstilo.FonteNegrito, Tema4X.Texto, x,
                    linha.Top, linha.Width - x, linha.Height - 1) + mEstilo.E(9);
                string total = string.Format(CultureInfo.CurrentCulture, Texto("totalParametros"), g.Total);
                x += Estilo4X.Escrever(gr, total, mEstilo.FontePequena, Tema4X.Texto3, x, linha.Top,
                    linha.Width - x, linha.Height - 1);
                if (g.Alterados > 0)
                {
                    string alterados = "· " + TextoPlural("alteradoUm", "alteradoVarios", g.Alterados);
                    Estilo4X.Escrever(gr, alterados, mEstilo.FonteNegrito, Estilo4X.TextoAviso, x + mEstilo.E(5),
                        linha.Top, linha.Width - x, linha.Height - 1);
                }
                // A focused grid marks its current group header with an accent bar at the left,
                // since the header has no cell highlight of its own.
                if (o.Dgv.Focused && o.Dgv.CurrentCell != null && o.Dgv.CurrentCell.RowIndex == e.RowIndex)
                {
                    using (SolidBrush acento = new SolidBrush(Tema4X.Acento))
                    {
                        gr.FillRectangle(acento, linha.Left, linha.Top, mEstilo.E(3), linha.Height - 1);
                    }
                }
                // Handled covers the whole row, so the grid paints no cells over the group header.
                e.Handled = true;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "GradeParametros4X.AoPintarLinhaGrupo");
            }
        }

        /// <summary>
        /// Os títulos de coluna saem pela <see cref="Estilo4X.PintarTituloDeColuna"/>; nas
        /// linhas de parâmetro, o novo valor, o estado e o nome dos perigosos são
        /// desenhados à mão.
        /// </summary>
        private void AoPintarCelula(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.ColumnIndex < 0)
            {
                return;
            }
            if (e.RowIndex < 0)
            {
                Estilo4X.PintarTituloDeColuna(e);
                return;
            }
            if (!(o.Dgv.Rows[e.RowIndex].Tag is ParametroCatalogo p))
            {
                return;
            }
            try
            {
                switch (o.Dgv.Columns[e.ColumnIndex].Name)
                {
                    case "colNovo":
                        PintarNovoValor(e, p);
                        break;
                    case "colEstado":
                        PintarEstado(e, p);
                        break;
                    case "colParametro":
                        PintarNomePerigoso(e, p);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "GradeParametros4X.AoPintarCelula");
            }
        }

        private static bool Selecionada(DataGridViewCellPaintingEventArgs e)
        {
            return (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
        }

        private void PintarNomePerigoso(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p)
        {
            if (!p.Perigoso)
            {
                return;
            }
            bool selecionada = Selecionada(e);
            // Parameters that are not dangerous return before this and keep the default paint of
            // the name.
            e.PaintBackground(e.CellBounds, selecionada);
            Color cor = selecionada ? e.CellStyle.SelectionForeColor : Tema4X.Texto;
            int x = e.CellBounds.Left + e.CellStyle.Padding.Left + mEstilo.E(3);
            // Space is kept at the right for the alert icon, so a long name is cut before the icon
            // and not under it.
            int fim = e.CellBounds.Right - mIconeAlerta.Width - mEstilo.E(10);
            x += Estilo4X.Escrever(e.Graphics, p.Nome, e.CellStyle.Font, cor, x, e.CellBounds.Top,
                fim - x, e.CellBounds.Height - 1);
            e.Graphics.DrawImage(mIconeAlerta, x + mEstilo.E(6),
                e.CellBounds.Top + (e.CellBounds.Height - mIconeAlerta.Height) / 2,
                mIconeAlerta.Width, mIconeAlerta.Height);
            e.Handled = true;
        }

        private void PintarEstado(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p)
        {
            EstadoParametro estado = o.Grid.Estado(p.Chave);
            bool selecionada = Selecionada(e);
            e.PaintBackground(e.CellBounds, selecionada);
            e.Handled = true;
            string texto = Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture);
            // Read and pending states show an empty cell with only the background. An empty
            // formatted text also draws nothing.
            if (estado == EstadoParametro.Lido || estado == EstadoParametro.Pendente || string.IsNullOrEmpty(texto))
            {
                return;
            }
            Color cor = selecionada ? e.CellStyle.SelectionForeColor : CorTextoEstado(estado);
            int x = e.CellBounds.Left + mEstilo.E(6);
            // Write-only shows plain text without the coloured dot. The other states get the dot
            // and bold text.
            if (estado != EstadoParametro.SoEscrita)
            {
                Estilo4X.Ponto(e.Graphics, x + mEstilo.E(4), e.CellBounds.Top + e.CellBounds.Height / 2,
                    mEstilo.E(7), cor);
                x += mEstilo.E(13);
            }
            Estilo4X.Escrever(e.Graphics, texto,
                estado == EstadoParametro.SoEscrita ? mEstilo.FonteTexto : mEstilo.FonteNegrito, cor, x,
                e.CellBounds.Top, e.CellBounds.Right - x - mEstilo.E(3), e.CellBounds.Height - 1);
        }

        private static Color CorTextoEstado(EstadoParametro estado)
        {
            switch (estado)
            {
                case EstadoParametro.Alterado:
                    return Estilo4X.TextoAviso;
                case EstadoParametro.Confirmado:
                case EstadoParametro.Gravado:
                    return Color.FromArgb(20, 122, 76);
                case EstadoParametro.Recusado:
                case EstadoParametro.SemResposta:
                    return Estilo4X.Erro;
                case EstadoParametro.SoEscrita:
                    return Tema4X.Texto3;
            }
            // Any state not listed above draws in the info colour.
            return Estilo4X.Info;
        }

        private void PintarNovoValor(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p)
        {
            // Parameters that cannot be edited fall through to the grid's default painting.
            if (!p.Editavel)
            {
                return;
            }
            DataGridViewCell celula = o.Dgv.Rows[e.RowIndex].Cells[e.ColumnIndex];
            // The row's selection is used, not the cell's. The whole row then shows the same
            // highlight.
            bool selecionada = o.Dgv.Rows[e.RowIndex].Selected;
            e.PaintBackground(e.CellBounds, selecionada);
            if (selecionada)
            {
                using (SolidBrush pincel = new SolidBrush(e.CellStyle.SelectionBackColor))
                {
                    // The bottom pixel is left unfilled so the row's divider line stays visible.
                    e.Graphics.FillRectangle(pincel, e.CellBounds.Left, e.CellBounds.Top,
                        e.CellBounds.Width, e.CellBounds.Height - 1);
                }
            }
            e.Handled = true;
            if (celula is DataGridViewCheckBoxCell)
            {
                PintarCaixa(e, p, celula, selecionada);
                return;
            }
            Rectangle area = new Rectangle(e.CellBounds.Left + mEstilo.E(5), e.CellBounds.Top + mEstilo.E(2),
                e.CellBounds.Width - mEstilo.E(11), e.CellBounds.Height - mEstilo.E(5) - 1);
            mEstilo.Campo(e.Graphics, area, o.Dgv.CurrentCell == celula);
            bool combo = celula is DataGridViewComboBoxCell;
            int x = area.Left + mEstilo.E(7);
            string valor = Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture);
            Estilo4X.Escrever(e.Graphics, valor, mEstilo.FonteCodigo, Tema4X.Texto, x, area.Top,
                area.Right - x - mEstilo.E(combo ? 20 : 6), area.Height);
            if (combo)
            {
                mEstilo.Seta(e.Graphics, new Rectangle(area.Right - mEstilo.E(18), area.Top, mEstilo.E(12),
                    area.Height), SentidoSeta4X.Baixo, Tema4X.Texto2);
            }
        }

        private void PintarCaixa(DataGridViewCellPaintingEventArgs e, ParametroCatalogo p,
            DataGridViewCell celula, bool selecionada)
        {
            // On the current cell the edited value is shown. A checkbox toggled but not yet
            // committed then draws with its new state.
            object atual = o.Dgv.CurrentCell == celula ? celula.EditedFormattedValue : e.FormattedValue;
            // Any value that is not a bool, such as null or DBNull, draws as unchecked.
            bool marcado = atual is bool && (bool)atual;
            int lado = mEstilo.E(15);
            Rectangle caixa = new Rectangle(e.CellBounds.Left + mEstilo.E(8),
                e.CellBounds.Top + (e.CellBounds.Height - 1 - lado) / 2, lado, lado);
            mEstilo.Caixa(e.Graphics, caixa, marcado);
            string texto = p.AcaoSemArgumento
                ? Texto("executar")
                : LanguageManager.T(marcado ? "ConfigDispositivo_Sim" : "ConfigDispositivo_Nao");
            Color cor = selecionada ? e.CellStyle.SelectionForeColor : Tema4X.Texto;
            int x = caixa.Right + mEstilo.E(8);
            Estilo4X.Escrever(e.Graphics, texto, mEstilo.FonteTexto, cor, x, e.CellBounds.Top,
                e.CellBounds.Right - x, e.CellBounds.Height - 1);
        }

        // ------------------------------------------------------------
        // A descrição do parâmetro atual
        // ------------------------------------------------------------

        private ParametroCatalogo ParametroSelecionado()
        {
            // When there is no current row, the first selected row is used.
            DataGridViewRow linha = o.Dgv.CurrentRow ??
                (o.Dgv.SelectedRows.Count > 0 ? o.Dgv.SelectedRows[0] : null);
            return linha != null ? linha.Tag as ParametroCatalogo : null;
        }

        private void AtualizarDescricao()
        {
            // Só mexe no que aparece: com a descrição morando na coluna o painel está
            // escondido e não há o que escrever no tooltip dele.
            if (!mDescricaoEscondida)
            {
                return;
            }
            ParametroCatalogo p = ParametroSelecionado();
            // No parameter row is selected on a group header, so the tooltip is cleared there.
            o.Dica.SetToolTip(mLinhaDescricao, p == null ? string.Empty : p.Descricao);
            mLinhaDescricao.Invalidate();
        }

        private void DesenharDescricao(object sender, PaintEventArgs e)
        {
            try
            {
                Estilo4X.DesenharLinhaDeCima(e.Graphics, mLinhaDescricao.Width);
                ParametroCatalogo p = ParametroSelecionado();
                if (p == null)
                {
                    return;
                }
                int x = mEstilo.E(14);
                int direita = mLinhaDescricao.Width - mEstilo.E(10);
                x += Estilo4X.Escrever(e.Graphics, p.Nome, mEstilo.FonteNegrito, Tema4X.Texto, x, 1,
                    (direita - x) / 2, mLinhaDescricao.Height - 1) + mEstilo.E(8);
                Estilo4X.Escrever(e.Graphics, p.Descricao, mEstilo.FontePequena, Tema4X.Texto2, x, 1,
                    direita - x, mLinhaDescricao.Height - 1);
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "GradeParametros4X.DesenharDescricao");
            }
        }

        // ------------------------------------------------------------
        // O rodapé: legendas e contagem
        // ------------------------------------------------------------

        private void DesenharRodape(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics gr = e.Graphics;
                int alto = mRodape.Height;
                Estilo4X.DesenharLinhaDeCima(gr, mRodape.Width);
                int direita = mRodape.Width - mEstilo.E(14);
                if (!o.SoLeitura)
                {
                    // Legends are laid out right to left. Each call returns its left edge, which
                    // becomes the right limit for the next legend. In read-only mode no legends
                    // are drawn.
                    direita = mEstilo.Legenda(gr, Texto("legendaRecusado"), Color.FromArgb(255, 180, 180), direita, alto) - mEstilo.E(14);
                    direita = mEstilo.Legenda(gr, Texto("legendaConfirmado"), Color.FromArgb(223, 242, 223), direita, alto) - mEstilo.E(14);
                    direita = mEstilo.Legenda(gr, Texto("legendaAlterado"), Color.FromArgb(255, 244, 194), direita, alto) - mEstilo.E(14);
                }
                // With no parameters the footer shows only the legends.
                if (o.Grid.Total == 0)
                {
                    return;
                }
                int x = mEstilo.E(14);
                string total = string.Format(CultureInfo.CurrentCulture, Texto("rodapeTotal"), o.Grid.Total,
                    mLinhasGrupo.Count);
                x += Estilo4X.Escrever(gr, total, mEstilo.FontePequena, Tema4X.Texto2, x, 1,
                    direita - x, alto - 1) + mEstilo.E(16);
                if (TotalAlterados > 0)
                {
                    Estilo4X.Escrever(gr, TextoPlural("naoEnviadoUm", "naoEnviadoVarios", TotalAlterados),
                        mEstilo.FonteNegrito, Estilo4X.TextoAviso, x, 1, direita - x, alto - 1);
                }
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "GradeParametros4X.DesenharRodape");
            }
        }

        // ------------------------------------------------------------
        // Serviços que a tela pede
        // ------------------------------------------------------------

        /// <summary>O cursor na busca e tudo selecionado, pronto para digitar.</summary>
        public void FocarBusca()
        {
            o.Busca.Focus();
            o.Busca.SelectAll();
        }

        /// <summary>
        /// Refaz toda a aparência que se escreve à mão — a dica da busca, as pílulas, os
        /// grupos, a legenda e a contagem — e a posição das pílulas.
        /// </summary>
        public void AtualizarTextos()
        {
            Estilo4X.DicaDaCaixa(o.Busca, Texto("buscarParametros"));
            Executar(AtualizarContagens, "AtualizarContagens");
            Executar(DisporBusca, "DisporBusca");
            mLinhaDescricao.Invalidate();
            o.Dgv.Invalidate();
        }
        #region Falhas

        /// <summary>
        /// Each step runs on its own. An exception is logged under the step name and the caller
        /// goes on, so one failing step does not stop the ones after it.
        /// </summary>
        private static void Executar(Action passo, string nome)
        {
            try
            {
                passo();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "GradeParametros4X." + nome);
            }
        }
        #endregion


        /// <summary>
        /// Estado de um cabeçalho de grupo: a categoria e o que ela agrupa. O total é
        /// contado na montagem; os alterados são contados a cada atualização.
        /// </summary>
        private sealed class GrupoGrade4X
        {
            public int Id;
            public string Nome;
            public int Total;
            public int Alterados;
        }
    }
}
