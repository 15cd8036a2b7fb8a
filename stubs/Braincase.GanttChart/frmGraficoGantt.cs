// Stand-in for the chart window of the program's own build of Braincase.GanttChart, which can't be
// had. A plain schedule window over the host services (ServicosGantt.Atual): pick the purchase order
// and its product, list the saved schedule versions, open one and show its tasks as bars on a time
// axis (days), add tasks from the task catalogue, assign people, and save, publish, hide or show a
// version. Times are kept as ticks from the project start, as the host stores them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Braincase.GanttChart
{
    public class frmGraficoGantt : Form
    {
        private const int ALTURA_CABECALHO = 34;
        private const int ALTURA_LINHA = 24;
        private const float PIXELS_POR_DIA_PADRAO = 24f;

        private readonly IServicosHospedeiroGantt mServicos;
        private OrdemCompraGantt mOrdem;
        private ProdutoOrdemCompraGantt mProduto;
        private IList<CronogramaVersaoResumoGantt> mVersoes = new List<CronogramaVersaoResumoGantt>();
        /// <summary>The schedule on screen; IdCronogramaVersao is 0 until it is saved.</summary>
        private CronogramaVersaoGantt mVersao;
        private CronogramaVersaoResumoGantt mResumo;
        private float mPixelsPorDia = PIXELS_POR_DIA_PADRAO;
        private bool mPreenchendo;

        private readonly ToolStrip tsBarra = new ToolStrip();
        private readonly ToolStripButton tsbOrdemCompra = new ToolStripButton();
        private readonly ToolStripButton tsbProduto = new ToolStripButton();
        private readonly ToolStripButton tsbNovaVersao = new ToolStripButton();
        private readonly ToolStripButton tsbTarefa = new ToolStripButton();
        private readonly ToolStripButton tsbResponsaveis = new ToolStripButton();
        private readonly ToolStripButton tsbGravar = new ToolStripButton();
        private readonly ToolStripButton tsbPublicar = new ToolStripButton();
        private readonly ToolStripButton tsbVisibilidade = new ToolStripButton();
        private readonly Label lblParametros = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Label lblComentario = new Label { AutoSize = true, Location = new Point(4, 6) };
        private readonly TextBox txtComentario = new TextBox { Location = new Point(110, 3), Width = 600 };
        private readonly SplitContainer divisor = new SplitContainer { Dock = DockStyle.Fill };
        private readonly SplitContainer divisorTarefas = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        private readonly DataGridView dgvVersoes = NovaGrade();
        private readonly DataGridView dgvTarefas = NovaGrade();
        private readonly PainelBarras pnlBarras = new PainelBarras { Dock = DockStyle.Fill, BackColor = Color.White, AutoScroll = true };

        public frmGraficoGantt()
        {
            mServicos = ServicosGantt.Atual;
            Size = new Size(1100, 700);
            StartPosition = FormStartPosition.CenterScreen;

            tsBarra.Items.AddRange(new ToolStripItem[] { tsbOrdemCompra, tsbProduto, new ToolStripSeparator(), tsbNovaVersao, tsbTarefa,
                tsbResponsaveis, new ToolStripSeparator(), tsbGravar, tsbPublicar, tsbVisibilidade });
            Panel pnlComentario = new Panel { Dock = DockStyle.Top, Height = 28 };
            pnlComentario.Controls.Add(lblComentario);
            pnlComentario.Controls.Add(txtComentario);

            dgvVersoes.Columns.Add("colNumero", "");
            dgvVersoes.Columns.Add("colData", "");
            dgvVersoes.Columns.Add("colUsuario", "");
            dgvVersoes.Columns.Add("colComentarioVersao", "");
            dgvVersoes.Columns.Add(new DataGridViewCheckBoxColumn { Name = "colPublicada" });
            dgvVersoes.Columns.Add(new DataGridViewCheckBoxColumn { Name = "colVisivel" });
            dgvVersoes.ReadOnly = true;
            dgvVersoes.SelectionChanged += (s, e) => Executar(AbrirVersaoSelecionada, "frmGraficoGantt_erro_abrir", "Falha ao abrir a versao do cronograma.");

            dgvTarefas.Columns.Add(new DataGridViewTextBoxColumn { Name = "colTarefa", Width = 220 });
            dgvTarefas.Columns.Add(new DataGridViewTextBoxColumn { Name = "colInicio", Width = 90 });
            dgvTarefas.Columns.Add(new DataGridViewTextBoxColumn { Name = "colDuracao", Width = 70 });
            dgvTarefas.Columns.Add(new DataGridViewTextBoxColumn { Name = "colConcluido", Width = 70 });
            dgvTarefas.Columns.Add(new DataGridViewTextBoxColumn { Name = "colResponsaveis", Width = 220 });
            dgvTarefas.ReadOnly = true;

            divisorTarefas.Panel1.Controls.Add(dgvTarefas);
            divisorTarefas.Panel2.Controls.Add(pnlBarras);
            divisor.Panel1.Controls.Add(dgvVersoes);
            divisor.Panel2.Controls.Add(divisorTarefas);
            Controls.Add(divisor);
            Controls.Add(pnlComentario);
            Controls.Add(lblParametros);
            Controls.Add(tsBarra);
            divisor.SplitterDistance = 330;
            divisorTarefas.SplitterDistance = 220;

            tsbOrdemCompra.Click += (s, e) => Executar(EscolherOrdemCompra, "frmGraficoGantt_erro_ordem", "Falha ao escolher a ordem de compra.");
            tsbProduto.Click += (s, e) => Executar(EscolherProduto, "frmGraficoGantt_erro_produto", "Falha ao escolher o produto.");
            tsbNovaVersao.Click += (s, e) => Executar(NovaVersao, "frmGraficoGantt_erro_nova", "Falha ao iniciar o cronograma.");
            tsbTarefa.Click += (s, e) => Executar(AdicionarTarefa, "frmGraficoGantt_erro_tarefa", "Falha ao incluir a tarefa.");
            tsbResponsaveis.Click += (s, e) => Executar(DefinirResponsaveis, "frmGraficoGantt_erro_responsaveis", "Falha ao escolher os responsaveis.");
            tsbGravar.Click += (s, e) => Executar(Gravar, "frmGraficoGantt_erro_gravar", "Falha ao gravar o cronograma.");
            tsbPublicar.Click += (s, e) => Executar(Publicar, "frmGraficoGantt_erro_publicar", "Falha ao publicar a versao.");
            tsbVisibilidade.Click += (s, e) => Executar(AlternarVisibilidade, "frmGraficoGantt_erro_visibilidade", "Falha ao alterar a visibilidade.");
            pnlBarras.Paint += PnlBarras_Paint;
            pnlBarras.Scroll += (s, e) => pnlBarras.Invalidate();

            ServicosGantt.IdiomaAlterado += AoTrocarIdioma;
            FormClosed += (s, e) => ServicosGantt.IdiomaAlterado -= AoTrocarIdioma;
            AplicarTextos();
            AtualizarEstado();
        }

        private static DataGridView NovaGrade()
        {
            return new DataGridView
            {
                Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, RowTemplate = { Height = ALTURA_LINHA }
            };
        }

        private string T(string chave, string padrao) => mServicos.Traduzir(chave, padrao);

        private void AoTrocarIdioma(object remetente, EventArgs e)
        {
            if (IsHandleCreated && InvokeRequired)
                BeginInvoke(new MethodInvoker(AplicarTextos));
            else
                AplicarTextos();
        }

        private void AplicarTextos()
        {
            Text = T("frmGraficoGantt_Text", "Cronograma (Gantt)");
            tsbOrdemCompra.Text = T("frmGraficoGantt_tsbOrdemCompra", "Ordem de compra...");
            tsbProduto.Text = T("frmGraficoGantt_tsbProduto", "Produto...");
            tsbNovaVersao.Text = T("frmGraficoGantt_tsbNovaVersao", "Novo cronograma");
            tsbTarefa.Text = T("frmGraficoGantt_tsbTarefa", "Incluir tarefa...");
            tsbResponsaveis.Text = T("frmGraficoGantt_tsbResponsaveis", "Responsaveis...");
            tsbGravar.Text = T("frmGraficoGantt_tsbGravar", "Gravar versao");
            tsbPublicar.Text = T("frmGraficoGantt_tsbPublicar", "Publicar");
            lblComentario.Text = T("frmGraficoGantt_lblComentario", "Comentario:");
            dgvVersoes.Columns["colNumero"].HeaderText = T("frmGraficoGantt_colNumero", "Versao");
            dgvVersoes.Columns["colData"].HeaderText = T("frmGraficoGantt_colData", "Gravada em");
            dgvVersoes.Columns["colUsuario"].HeaderText = T("frmGraficoGantt_colUsuario", "Usuario");
            dgvVersoes.Columns["colComentarioVersao"].HeaderText = T("frmGraficoGantt_colComentario", "Comentario");
            dgvVersoes.Columns["colPublicada"].HeaderText = T("frmGraficoGantt_colPublicada", "Publicada");
            dgvVersoes.Columns["colVisivel"].HeaderText = T("frmGraficoGantt_colVisivel", "Visivel");
            dgvTarefas.Columns["colTarefa"].HeaderText = T("frmGraficoGantt_colTarefa", "Tarefa");
            dgvTarefas.Columns["colInicio"].HeaderText = T("frmGraficoGantt_colInicio", "Inicio");
            dgvTarefas.Columns["colDuracao"].HeaderText = T("frmGraficoGantt_colDuracao", "Dias");
            dgvTarefas.Columns["colConcluido"].HeaderText = T("frmGraficoGantt_colConcluido", "% feito");
            dgvTarefas.Columns["colResponsaveis"].HeaderText = T("frmGraficoGantt_colResponsaveis", "Responsaveis");
            AtualizarEstado();
        }

        /// <summary>Runs a user action; an error goes to the host's error display.</summary>
        private void Executar(Action acao, string chaveContexto, string contextoPadrao)
        {
            if (mPreenchendo)
                return;
            try
            {
                acao();
            }
            catch (Exception ex)
            {
                mServicos.MostrarErro(ex, T(chaveContexto, contextoPadrao), this);
            }
            AtualizarEstado();
        }

        private bool VersaoPropriaEmRascunho => mVersao != null && mVersao.IdCronogramaVersao > 0 && mResumo != null && mResumo.EhAutor && !mResumo.Publicado;

        private void AtualizarEstado()
        {
            tsbProduto.Enabled = mOrdem != null;
            tsbNovaVersao.Enabled = mProduto != null;
            tsbTarefa.Enabled = tsbResponsaveis.Enabled = mVersao != null;
            tsbGravar.Enabled = mVersao != null && mVersao.Tarefas.Count > 0;
            tsbPublicar.Enabled = VersaoPropriaEmRascunho;
            tsbVisibilidade.Enabled = mResumo != null && mResumo.PodeAlterarVisibilidade;
            tsbVisibilidade.Text = mResumo != null && !mResumo.Ativo
                ? T("frmGraficoGantt_tsbMostrar", "Mostrar versao") : T("frmGraficoGantt_tsbOcultar", "Ocultar versao");
            string parametros = "";
            if (mOrdem != null)
                parametros = T("frmGraficoGantt_lblOrdem", "Ordem de compra") + ": " + mOrdem.NumeroOrdemCompra + "  |  " + mOrdem.ClienteNome;
            if (mProduto != null)
                parametros += "  |  " + mServicos.RotuloCodigoProduto1() + ": " + mProduto.CodigoProduto1 + " - " + mProduto.NomeProduto +
                              "  (" + mProduto.QuantidadeProduto + " " + mProduto.NomeMaterialProduto + ")";
            lblParametros.Text = parametros;
        }

        private void EscolherOrdemCompra()
        {
            OrdemCompraGantt ordem = mServicos.SelecionarOrdemCompra(this);
            if (ordem == null)
                return;
            mOrdem = ordem;
            mProduto = null;
            LimparVersao();
            CarregarVersoes();
            if (mServicos.ContarProdutosDaOrdemCompra(ordem.IdOrdemCompra) == 0)
            {
                MessageBox.Show(this, T("frmGraficoGantt_sem_produtos", "Esta ordem de compra nao tem produtos ativos."), Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            EscolherProduto();
        }

        private void EscolherProduto()
        {
            ProdutoOrdemCompraGantt produto = mServicos.SelecionarProdutoDaOrdemCompra(this, mOrdem.IdOrdemCompra);
            if (produto == null)
                return;
            mProduto = produto;
            LimparVersao();
            CarregarVersoes();
        }

        private void LimparVersao()
        {
            mVersao = null;
            mResumo = null;
            txtComentario.Text = "";
            PreencherTarefas();
        }

        /// <summary>Lists the versions of the chosen order and product; selects the given number when asked.</summary>
        private void CarregarVersoes(int numeroSelecionar = 0)
        {
            mVersoes = mProduto == null ? new List<CronogramaVersaoResumoGantt>()
                : mServicos.ListarVersoesCronograma(mOrdem.IdOrdemCompra, mProduto.IdProdutoOrdemCompra);
            mPreenchendo = true;
            try
            {
                dgvVersoes.Rows.Clear();
                foreach (CronogramaVersaoResumoGantt v in mVersoes)
                    dgvVersoes.Rows.Add(v.NumeroVersao, v.DataGravacao.ToString("g"), v.UsuarioLogin, v.Comentario, v.Publicado, v.Ativo);
                dgvVersoes.ClearSelection();
            }
            finally
            {
                mPreenchendo = false;
            }
            int linha = mVersoes.ToList().FindIndex(v => v.NumeroVersao == numeroSelecionar);
            if (linha >= 0)
                dgvVersoes.Rows[linha].Selected = true;
        }

        private void AbrirVersaoSelecionada()
        {
            if (dgvVersoes.SelectedRows.Count == 0 || dgvVersoes.SelectedRows[0].Index >= mVersoes.Count)
                return;
            CronogramaVersaoResumoGantt resumo = mVersoes[dgvVersoes.SelectedRows[0].Index];
            CronogramaVersaoGantt versao = mServicos.CarregarVersaoCronograma(resumo.IdCronogramaVersao);
            if (versao == null)
                return;
            mVersao = versao;
            mResumo = resumo;
            ProdutoOrdemCompraGantt produto = mServicos.ObterProdutoDaOrdemCompra(versao.IdProdutoOrdemCompra);
            if (produto != null)
                mProduto = produto;
            txtComentario.Text = versao.Comentario;
            if (versao.Visual != null)
            {
                mPixelsPorDia = versao.Visual.Zoom > 0 ? versao.Visual.Zoom : PIXELS_POR_DIA_PADRAO;
                foreach (ColunaGridGantt coluna in versao.Visual.Colunas)
                    if (dgvTarefas.Columns.Contains(coluna.Nome) && coluna.Largura > 0)
                        dgvTarefas.Columns[coluna.Nome].Width = coluna.Largura;
            }
            PreencherTarefas();
        }

        private void NovaVersao()
        {
            DateTime inicio = mOrdem.DataRecebimento.HasValue ? mOrdem.DataRecebimento.Value.Date : DateTime.Today;
            mVersao = new CronogramaVersaoGantt
            {
                IdOrdemCompra = mOrdem.IdOrdemCompra,
                IdProdutoOrdemCompra = mProduto.IdProdutoOrdemCompra,
                DataInicioProjeto = inicio
            };
            mResumo = null;
            dgvVersoes.ClearSelection();
            txtComentario.Text = "";
            PreencherTarefas();
        }

        /// <summary>A catalogue task goes at the end, one day long, after the last task (which precedes it).</summary>
        private void AdicionarTarefa()
        {
            TarefaCronogramaGantt escolhida = mServicos.SelecionarTarefaCronograma(this);
            if (escolhida == null)
                return;
            TarefaVersaoGantt anterior = mVersao.Tarefas.LastOrDefault();
            int indice = mVersao.Tarefas.Count == 0 ? 0 : mVersao.Tarefas.Max(t => t.IndiceLocal) + 1;
            long inicio = anterior == null ? 0 : anterior.FimTicks;
            mVersao.Tarefas.Add(new TarefaVersaoGantt
            {
                IndiceLocal = indice, Nome = escolhida.Nome, IdTarefaCronograma = escolhida.IdTarefaCronograma,
                InicioTicks = inicio, DuracaoTicks = TimeSpan.TicksPerDay, FimTicks = inicio + TimeSpan.TicksPerDay
            });
            if (anterior != null)
                mVersao.Precedentes.Add(new PrecedenteVersaoGantt { IndicePrecedente = anterior.IndiceLocal, IndiceDependente = indice });
            PreencherTarefas();
            dgvTarefas.Rows[dgvTarefas.Rows.Count - 1].Selected = true;
        }

        private TarefaVersaoGantt TarefaSelecionada()
        {
            if (dgvTarefas.SelectedRows.Count == 0)
                return null;
            return mVersao.Tarefas[dgvTarefas.SelectedRows[0].Index];
        }

        private void DefinirResponsaveis()
        {
            TarefaVersaoGantt tarefa = TarefaSelecionada();
            if (tarefa == null)
                return;
            IList<ResponsavelGantt> pessoas = mServicos.SelecionarResponsaveis(this);
            if (pessoas.Count == 0)
                return;
            mVersao.Recursos.RemoveAll(r => r.IndiceTarefa == tarefa.IndiceLocal);
            int ordem = 0;
            foreach (ResponsavelGantt pessoa in pessoas.GroupBy(p => p.IdLoginPassword).Select(g => g.First()))
            {
                mVersao.Recursos.Add(new RecursoVersaoGantt
                {
                    IndiceTarefa = tarefa.IndiceLocal, Ordem = ordem++, IdLoginPassword = pessoa.IdLoginPassword,
                    Nome = (pessoa.PessoaNome + " " + pessoa.PessoaSobrenome).Trim()
                });
            }
            PreencherTarefas();
        }

        private void PreencherTarefas()
        {
            mPreenchendo = true;
            try
            {
                dgvTarefas.Rows.Clear();
                if (mVersao != null)
                {
                    foreach (TarefaVersaoGantt t in mVersao.Tarefas)
                    {
                        string responsaveis = string.Join(", ", mVersao.Recursos.Where(r => r.IndiceTarefa == t.IndiceLocal).OrderBy(r => r.Ordem).Select(r => r.Nome));
                        dgvTarefas.Rows.Add(t.Nome, mVersao.DataInicioProjeto.AddTicks(t.InicioTicks).ToShortDateString(),
                            (t.DuracaoTicks / (double)TimeSpan.TicksPerDay).ToString("0.##"), t.PercentualConcluido.ToString("0"), responsaveis);
                    }
                }
            }
            finally
            {
                mPreenchendo = false;
            }
            int dias = DiasDoProjeto();
            pnlBarras.AutoScrollMinSize = new Size((int)(dias * mPixelsPorDia) + 20, ALTURA_CABECALHO + (mVersao == null ? 0 : mVersao.Tarefas.Count) * ALTURA_LINHA + 10);
            pnlBarras.Invalidate();
        }

        /// <summary>The screen as a version: the host stores it, with the order, product and window layout.</summary>
        private CronogramaVersaoGantt MontarVersao()
        {
            mVersao.Comentario = txtComentario.Text;
            mVersao.AgoraTicks = (DateTime.Now - mVersao.DataInicioProjeto).Ticks;
            mVersao.Visual = new ConfiguracaoVisualGantt
            {
                ParametrosIdOrdemCompra = mOrdem.IdOrdemCompra,
                ParametrosNumeroOrdemCompra = mOrdem.NumeroOrdemCompra,
                ParametrosClienteNome = mOrdem.ClienteNome,
                ParametrosDataRecebimentoOrdemCompra = mOrdem.DataRecebimento,
                ParametrosIdProdutoOrdemCompra = mProduto.IdProdutoOrdemCompra,
                ParametrosIdCodigoProduto = mProduto.IdCodigoProduto,
                ParametrosCodigoProduto1 = mProduto.CodigoProduto1,
                ParametrosNomeProduto = mProduto.NomeProduto,
                ParametrosQuantidadeProduto = mProduto.QuantidadeProduto,
                ParametrosNomeMaterialProduto = mProduto.NomeMaterialProduto,
                JanelaEsquerda = Left, JanelaTopo = Top, JanelaLargura = Width, JanelaAltura = Height,
                JanelaEstado = (int)WindowState,
                DistanciaDivisor = divisor.SplitterDistance,
                Zoom = mPixelsPorDia,
                Colunas = dgvTarefas.Columns.Cast<DataGridViewColumn>()
                    .Select(c => new ColunaGridGantt { Nome = c.Name, Largura = c.Width, OrdemExibicao = c.DisplayIndex }).ToList()
            };
            return mVersao;
        }

        /// <summary>An own draft is saved over itself; anything else becomes the next version number.</summary>
        private void Gravar()
        {
            dgvTarefas.EndEdit();
            CronogramaVersaoGantt versao = MontarVersao();
            int numero;
            if (VersaoPropriaEmRascunho)
            {
                numero = mServicos.AlterarVersaoCronograma(versao) ? versao.NumeroVersao : 0;
            }
            else
            {
                versao.IdCronogramaVersao = 0;
                numero = mServicos.GravarVersaoCronograma(versao);
            }
            if (numero <= 0)
            {
                MessageBox.Show(this, T("frmGraficoGantt_nao_gravado", "O cronograma nao foi gravado."), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CarregarVersoes(numero);
        }

        private void Publicar()
        {
            if (!mServicos.PublicarVersaoCronograma(mResumo.IdCronogramaVersao))
            {
                MessageBox.Show(this, T("frmGraficoGantt_nao_publicado", "A versao nao foi publicada."), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CarregarVersoes(mResumo.NumeroVersao);
        }

        private void AlternarVisibilidade()
        {
            if (mServicos.DefinirVisibilidadeVersaoCronograma(mResumo.IdCronogramaVersao, !mResumo.Ativo))
                CarregarVersoes(mResumo.NumeroVersao);
        }

        private int DiasDoProjeto()
        {
            long fim = mVersao == null || mVersao.Tarefas.Count == 0 ? 0 : mVersao.Tarefas.Max(t => t.FimTicks);
            return Math.Max(14, (int)Math.Ceiling(fim / (double)TimeSpan.TicksPerDay) + 3);
        }

        private void PnlBarras_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.White);
            if (mVersao == null)
                return;
            g.TranslateTransform(pnlBarras.AutoScrollPosition.X, pnlBarras.AutoScrollPosition.Y);
            int dias = DiasDoProjeto();
            int altura = ALTURA_CABECALHO + mVersao.Tarefas.Count * ALTURA_LINHA;
            int passo = Math.Max(1, (int)Math.Ceiling(70 / mPixelsPorDia));
            using (Font fonte = new Font(Font.FontFamily, 8f))
            {
                for (int d = 0; d <= dias; d++)
                {
                    float x = d * mPixelsPorDia;
                    g.DrawLine(Pens.Gainsboro, x, ALTURA_CABECALHO - 6, x, altura);
                    if (d % passo == 0)
                        g.DrawString(mVersao.DataInicioProjeto.AddDays(d).ToString("dd/MM"), fonte, Brushes.DimGray, x + 2, 4);
                }
                g.DrawLine(Pens.Gray, 0, ALTURA_CABECALHO - 6, dias * mPixelsPorDia, ALTURA_CABECALHO - 6);

                Dictionary<int, RectangleF> barras = new Dictionary<int, RectangleF>();
                for (int i = 0; i < mVersao.Tarefas.Count; i++)
                {
                    TarefaVersaoGantt t = mVersao.Tarefas[i];
                    RectangleF barra = new RectangleF(t.InicioTicks / (float)TimeSpan.TicksPerDay * mPixelsPorDia, ALTURA_CABECALHO + i * ALTURA_LINHA + 4,
                        Math.Max(2f, t.DuracaoTicks / (float)TimeSpan.TicksPerDay * mPixelsPorDia), ALTURA_LINHA - 8);
                    barras[t.IndiceLocal] = barra;
                    g.FillRectangle(Brushes.LightSteelBlue, barra);
                    g.FillRectangle(Brushes.SteelBlue, barra.X, barra.Y, barra.Width * Math.Min(100f, t.PercentualConcluido) / 100f, barra.Height);
                    g.DrawRectangle(Pens.SteelBlue, barra.X, barra.Y, barra.Width, barra.Height);
                    g.DrawString(t.Nome, fonte, Brushes.Black, barra.Right + 4, barra.Y);
                }
                foreach (PrecedenteVersaoGantt p in mVersao.Precedentes)
                {
                    if (!barras.TryGetValue(p.IndicePrecedente, out RectangleF de) || !barras.TryGetValue(p.IndiceDependente, out RectangleF ate))
                        continue;
                    float meio = de.Y + de.Height / 2;
                    g.DrawLines(Pens.DarkOrange, new[] { new PointF(de.Right, meio), new PointF(de.Right + 6, meio), new PointF(de.Right + 6, ate.Y + ate.Height / 2), new PointF(ate.X, ate.Y + ate.Height / 2) });
                }
            }
            float hoje = (float)((DateTime.Today - mVersao.DataInicioProjeto.Date).TotalDays * mPixelsPorDia);
            if (hoje >= 0)
                g.DrawLine(Pens.Red, hoje, ALTURA_CABECALHO - 6, hoje, altura);
        }

        /// <summary>Panel that paints without flicker.</summary>
        private sealed class PainelBarras : Panel
        {
            public PainelBarras()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
            }
        }
    }
}
