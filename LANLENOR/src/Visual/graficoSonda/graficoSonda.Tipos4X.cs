/*
 * Holds the shared constants, static switches and nested types that the form's 4X probe view
 * builds on: field-name lists, colors, number tables, timestamp layouts, and plain holders for
 * readings, probe rows, cached series and loaded ranges. It also holds two owner-drawn popup
 * controls. PainelVazio4X edits a copy of one probe's RegraVazio4X. On Confirmar it stores that
 * copy in the form's mRegrasSonda4X and hands a call to AoMudarRegras4X to ExecutarPasso4XDaTela.
 * PainelColunas4X lists column indices in collapsible groups and passes each new selection to
 * DefinirColunas4X. Both controls build their clickable rectangles while painting and scale every
 * design pixel through the form's E4X.
 */
using Npgsql;
using LANLENOR.Class;
using LANLENOR.Visual;
using ScottPlot.WinForms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Windows.Forms;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        #region MQTT 4X sonda

        /// <summary>
        /// Twenty-five names: seven per-probe fields for sonda1, the same seven for sonda2, then
        /// eleven fields that carry no probe number. The last group in PainelColunas4X also spans
        /// twenty-five indices, 25 through 49.
        /// </summary>
        private static readonly string[] _campos4XMQTT = new string[]
        {
            "pid_sonda1_desgaste_mm", "pid_sonda1_estado", "pid_sonda1_estagio",
            "pid_sonda1_rt_ohm", "pid_sonda1_modelo", "pid_sonda1_tipo",
            "pid_sonda1_estado_id",
            "pid_sonda2_desgaste_mm", "pid_sonda2_estado", "pid_sonda2_estagio",
            "pid_sonda2_rt_ohm", "pid_sonda2_modelo", "pid_sonda2_tipo",
            "pid_sonda2_estado_id",
            "pid_snr_db", "pid_id_gateway", "pid_apelido_dispositivo",
            "pid_simulado", "pid_autenticado", "pid_versao_pacote",
            "pid_motivo_tx", "pid_placa_rev", "pid_flags",
            "pid_origem", "pid_chave_pacote"
        };

        /// <summary>
        /// Static delegate shared by every instance of the form; it stays null until some code
        /// assigns it.
        /// </summary>
        internal static System.Action<string, long> MedidorDePassos4X;
        private static readonly Color V4X_FUNDO_ESCOLHIDA =
            Color.FromArgb(249, 247, 255);
        private static readonly Color V4X_FUNDO_SEM_ESTADO =
            LANLENOR.Class.Estilo4X.FundoContagem;
        private static readonly double[] V4X_PASSOS_BONITOS = { 1, 2, 2.5, 4, 5 };
        private static readonly Color V4X_COR_LINHA =
            LANLENOR.Class.Tema4X.Acento;
        private static readonly Color V4X_COR_HACHURA =
            Color.FromArgb(226, 230, 237);
        private static readonly Color V4X_COR_LIMITE =
            LANLENOR.Class.Estilo4X.Erro;
        private static readonly Color V4X_COR_GRADE = Color.FromArgb(240, 242, 246);
        /// <summary>
        /// Column indices that the column menu's restore-default link applies. Index 0 is included,
        /// and that menu always draws index 0 as checked.
        /// </summary>
        private static readonly int[] V4X_COLUNAS_PADRAO = { 0, 2, 4, 6 };

        /// <summary>
        /// Static and writable, so a change here affects every instance of the form.
        /// </summary>
        internal static long LimiteLeiturasCruas4X = 300;

        #endregion

        private static readonly string[] COLUNAS_DA_SONDA4X =
        {
            "pid_id_sensor_software", "pid_nome_sensor_software", "pid_dado_atual"
        };

        private static readonly string[] COLUNAS_QUE_SAIRAM4X =
        {
            "pid_dado_anterior_1", "pid_dado_anterior_2", "pid_dado_anterior_3", "pid_wear_rate_mm_h"
        };

        /// <summary>
        /// Static, so every instance of the form locks on this same object; mTravaBarras4X below is
        /// shared the same way.
        /// </summary>
        private static readonly object mTravaFonte4X = new object();

        private static readonly int[] V4X_RESOLUCOES_BARRA = { 60, 900, 3600, 86400 };

        private static readonly object mTravaBarras4X = new object();

        /// <summary>
        /// Static switch shared by all form instances; it is on by default.
        /// </summary>
        internal static bool UsarBarras4X = true;

        #region Aguarda bancada

        private static readonly Color V4X_COR_COMPANHEIRA =
            Color.FromArgb(148, 163, 184);

        private static readonly Color V4X_FUNDO_INSTALADA =
            Color.FromArgb(230, 244, 234);
        private static readonly Color V4X_TEXTO_INSTALADA =
            Color.FromArgb(30, 123, 60);

        private static readonly Color V4X_FUNDO_BANCADA =
            Color.FromArgb(255, 243, 214);
        private static readonly Color V4X_TEXTO_BANCADA =
            Color.FromArgb(138, 90, 0);

        #endregion

        /// <summary>
        /// Layouts with seven, six or no fraction digits. The first three use a space and a zzz
        /// offset, the next three use a T and K, and the last two use a space and no offset at all.
        /// </summary>
        private static readonly string[] _formatosTimestampUtc =
        {
            "yyyy-MM-dd HH:mm:ss.fffffffzzz", "yyyy-MM-dd HH:mm:ss.ffffffzzz",
            "yyyy-MM-dd HH:mm:sszzz", "yyyy-MM-ddTHH:mm:ss.fffffffK",
            "yyyy-MM-ddTHH:mm:ss.ffffffK", "yyyy-MM-ddTHH:mm:ssK",
            "yyyy-MM-dd HH:mm:ss.ffffff", "yyyy-MM-dd HH:mm:ss"
        };

        /// <summary>
        /// Plain holder for one reading: its PidId, Timestamp, Desgaste value, probe id and name,
        /// and the LinhaGrid string array.
        /// </summary>
        private sealed class LeituraAoVivo
        {
            public long PidId;
            public DateTime Timestamp;
            public double Desgaste;
            public string IdSonda;
            public string NomeSonda;
            public string[] LinhaGrid;
        }

        /// <summary>
        /// Settings record for one probe. LimiteMm and Entrada are nullable, so a missing value
        /// stays distinct from zero.
        /// </summary>
        private sealed class RegistroSonda4X
        {
            public string IdSonda;
            public string Nome;
            public string NumeroSerie;
            public string IdArquivo;
            public double? LimiteMm;
            public PerfilAlerta4X Perfil;
            public short? Entrada;
            public string Calibracao;
            public string IdDispositivo;
            public string ApelidoEntrada;
        }

        /// <summary>
        /// State kept for one probe row: the panels and FormsPlot it draws into, the probe's name,
        /// serial and limit, a reading count, the nullable last time, value and percentage, the
        /// alert level and profile, and an X range with its text.
        /// </summary>
        private sealed class LinhaSonda4X
        {
            public string IdSonda;
            public PainelEstilo4X Painel;
            public PainelEstilo4X AreaGrafico;
            public FormsPlot Grafico;
            public string Nome;
            public string NumeroSerie;
            public double? LimiteMm;
            public int Leituras;
            public DateTime? Ultima;
            public double? UltimoValor;
            public double? Percentual;
            public NivelAlerta4X Nivel;
            public PerfilAlerta4X Perfil;
            public bool PeriodoProprio;
            public double XMin;
            public double XMax;
            public string TextoPeriodo;
            public Rectangle AreaRelogio;
        }

        /// <summary>
        /// Cache entry that pairs a list of DateTime values and a count with two double arrays.
        /// </summary>
        private sealed class SerieCache4X
        {
            public List<DateTime> Origem;
            public int Contagem;
            public double[] Xs;
            public double[] Ys;
        }

        /// <summary>
        /// Per-probe rule edited by PainelVazio4X. The field defaults are own limit on, 1200
        /// seconds and Eliminar off. The panel replaces UsaPropria and the seconds when a probe has
        /// no stored rule.
        /// </summary>
        internal sealed class RegraVazio4X
        {
            public bool Eliminar;
            public bool UsaPropria = true;
            public int LimiteSegundos = 1200;

            /// <summary>
            /// Copies each field, so the panel can edit freely and the stored rule changes only
            /// when Confirmar puts the copy in its place.
            /// </summary>
            public RegraVazio4X Copia()
            {
                return new RegraVazio4X
                {
                    UsaPropria = UsaPropria,
                    LimiteSegundos = LimiteSegundos,
                    Eliminar = Eliminar
                };
            }
        }

        /// <summary>
        /// Owner-drawn popup with two option rows (general limit, own limit with a text box), an
        /// Eliminar check row, and a footer row that queues AbrirJanelaVazios4X.
        /// </summary>
        private sealed class PainelVazio4X : Control
        {
            private const int LARGURA = 300;
            private readonly graficoSonda mTela;
            private readonly LinhaSonda4X mLinha;
            private readonly TextBox mCampo;
            private readonly RegraVazio4X mRegra;
            private readonly bool mTinhaRegra;
            /// <summary>
            /// One-shot flag. Once Confirmar or the Escape key sets it, later Confirmar calls do
            /// nothing.
            /// </summary>
            private bool mConfirmado;
            /// <summary>
            /// Hit rectangles rebuilt in OnPaint. They stay empty until the first paint, so clicks
            /// made before it hit no row.
            /// </summary>
            private Rectangle mAreaGeral;
            private Rectangle mAreaPropria;
            private Rectangle mAreaEliminar;
            private Rectangle mAreaTodos;

            public PainelVazio4X(graficoSonda tela, LinhaSonda4X linha)
            {
                mTela = tela;
                mLinha = linha;
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                         ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                Tag = "keep-font";
                BackColor = Tema4X.Fundo;
                Font = tela.mEstilo4X.FonteTexto;

                // With no stored rule the panel starts from the general limit, not the class
                // defaults. The general option shows as chosen and the box is prefilled with the
                // general seconds.
                RegraVazio4X regraAtual = tela.RegraDaSonda4X(linha.IdSonda);
                mTinhaRegra = regraAtual != null;
                RegraVazio4X regra;
                if (regraAtual == null)
                {
                    regra = new RegraVazio4X();
                    regra.UsaPropria = false;
                    regra.LimiteSegundos = tela.LimiteGeralSegundos4X();
                }
                else
                {
                    regra = regraAtual.Copia();
                }
                mRegra = regra;

                Size = new Size(E(LARGURA), E(206));
                // The box sits inside the own-limit row (rows start at 48, 86 and 124 design
                // pixels). Its width matches the right-hand slot where OnPaint draws the general
                // limit value.
                mCampo = new TextBox
                {
                    Name = "txtVazioProprio4X",
                    BorderStyle = BorderStyle.FixedSingle,
                    Font = tela.mEstilo4X.FonteCodigo,
                    TextAlign = HorizontalAlignment.Center,
                    Text = MinutosSegundos4X(mRegra.LimiteSegundos),
                    Bounds = new Rectangle(E(208), E(92), E(76), E(24))
                };
                mCampo.KeyDown += AoTeclarNoCampo;
                // Leaving the box parses it, so a typed value is kept even without Enter; an
                // unreadable value only turns the text red.
                mCampo.Leave += (s, e) => LerCampo();
                Controls.Add(mCampo);
                // Enables or greys out the box to match the starting choice.
                AtualizarCampo();
            }

            /// <summary>
            /// All layout numbers are design pixels scaled through the form's E4X.
            /// </summary>
            private int E(int px)
            {
                return mTela.E4X(px);
            }

            public void FocarCampo()
            {
                // Focuses only when the own-limit option is chosen, so the box never takes focus
                // while it is disabled.
                if (mRegra.UsaPropria && mCampo.Enabled)
                {
                    mCampo.Focus();
                    mCampo.SelectAll();
                }
            }

            private void AtualizarCampo()
            {
                mCampo.Enabled = mRegra.UsaPropria;
                mCampo.BackColor = mRegra.UsaPropria ? Tema4X.Fundo : Tema4X.Janela;
            }

            private void AoTeclarNoCampo(object sender, KeyEventArgs e)
            {
                // Enter keeps the edit. It parses the box and calls FecharMenuVazio4X without
                // setting mConfirmado, which leaves Confirmar free to store the rule.
                if (e.KeyCode == Keys.Return)
                {
                    e.SuppressKeyPress = true;
                    LerCampo();
                    mTela.FecharMenuVazio4X();
                    return;
                }
                // Escape sets mConfirmado first, so any later Confirmar returns at once and the
                // edited copy is dropped.
                if (e.KeyCode == Keys.Escape)
                {
                    e.SuppressKeyPress = true;
                    mConfirmado = true;
                    mTela.FecharMenuVazio4X();
                }
            }

            /// <summary>
            /// On success the parsed seconds go into the working copy. On failure the previous
            /// seconds stay and the text turns Estilo4X.Erro.
            /// </summary>
            private bool LerCampo()
            {
                int segundos;
                if (LerMinutosSegundos4X(mCampo.Text, out segundos))
                {
                    mRegra.LimiteSegundos = segundos;
                    mCampo.ForeColor = Tema4X.Texto;
                    return true;
                }
                mCampo.ForeColor = Estilo4X.Erro;
                return false;
            }

            public void Confirmar()
            {
                // Runs once per panel. The flag is set before the box is checked, so an unreadable
                // own limit drops the whole edit instead of being retried on a later call.
                if (mConfirmado || mTela.IsDisposed)
                    return;
                mConfirmado = true;
                if (mRegra.UsaPropria && !LerCampo())
                    return;

                RegraVazio4X regraAtual = mTela.RegraDaSonda4X(mLinha.IdSonda);
                // With no stored rule, a copy that uses the general limit and leaves Eliminar off
                // is the same as having no rule, so nothing is saved; ticking only Eliminar does
                // count as a change. With a stored rule, any difference in the three fields
                // counts.
                bool mudou = regraAtual == null
                    ? mRegra.UsaPropria || mRegra.Eliminar
                    : regraAtual.UsaPropria != mRegra.UsaPropria
                      || regraAtual.LimiteSegundos != mRegra.LimiteSegundos
                      || regraAtual.Eliminar != mRegra.Eliminar;
                if (!mudou)
                    return;

                // The working copy itself becomes the stored rule. Then a call to AoMudarRegras4X
                // with a one-item list for this probe is handed to ExecutarPasso4XDaTela under the
                // name regraSonda.
                mTela.mRegrasSonda4X[mLinha.IdSonda] = mRegra;
                mTela.ExecutarPasso4XDaTela(new Action(() =>
                    mTela.AoMudarRegras4X(new List<KeyValuePair<string, RegraVazio4X>>
                    {
                        new KeyValuePair<string, RegraVazio4X>(mLinha.IdSonda, mRegra)
                    })), "regraSonda");
            }

            /// <summary>
            /// Draws the frame, separators at 44 and 164 design pixels, the title with the probe
            /// name, and the rows. It records each row's rectangle for the mouse handlers.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics g = e.Graphics;
                Estilo4X estilo = mTela.mEstilo4X;

                using (Pen caneta = new Pen(Tema4X.Borda))
                {
                    g.DrawRectangle(caneta, 0, 0, Width - 1, Height - 1);
                    g.DrawLine(caneta, 1, E(44), Width - 2, E(44));
                    g.DrawLine(caneta, 1, E(164), Width - 2, E(164));
                }

                Estilo4X.Escrever(g, Texto4X("vaziosTitulo", new object[] { mLinha.Nome }), estilo.FonteNegrito,
                    Tema4X.Texto, E(14), 0, Width - E(28), E(44));

                mAreaGeral = new Rectangle(1, E(48), Width - 2, E(36));
                mAreaPropria = new Rectangle(1, E(86), Width - 2, E(36));
                mAreaEliminar = new Rectangle(1, E(124), Width - 2, E(36));
                mAreaTodos = new Rectangle(1, E(166), Width - 2, E(38));

                Opcao(g, mAreaGeral, !mRegra.UsaPropria, Texto4X("regraGeral"));
                // The general limit is read from the form on every paint and drawn at the right
                // end of its row.
                TextRenderer.DrawText(g, MinutosSegundos4X(mTela.LimiteGeralSegundos4X()), estilo.FonteCodigo,
                    new Rectangle(mAreaGeral.Right - E(92), mAreaGeral.Top, E(76), mAreaGeral.Height),
                    Tema4X.Texto3,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine |
                    TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);

                Opcao(g, mAreaPropria, mRegra.UsaPropria, Texto4X("regraPropria"));

                // Eliminar is drawn as a check box, not an option circle, because it toggles on
                // its own, apart from the two options.
                int lado = E(16);
                estilo.Caixa(g, new Rectangle(E(14),
                    mAreaEliminar.Top + (mAreaEliminar.Height - lado) / 2, lado - 1, lado - 1), mRegra.Eliminar);
                Estilo4X.Escrever(g, Texto4X("eliminarNeste"), estilo.FonteTexto, Tema4X.Texto,
                    E(40), mAreaEliminar.Top, Width - E(54), mAreaEliminar.Height);

                Estilo4X.Escrever(g, Texto4X("regrasTodos"), estilo.FonteTexto, Tema4X.Acento,
                    E(14), mAreaTodos.Top, Width - E(28), mAreaTodos.Height);
            }

            /// <summary>
            /// Draws an option circle, with an inner dot of 8 design pixels when chosen, then its
            /// label. The label width leaves 150 design pixels free on the right for the value or
            /// the text box.
            /// </summary>
            private void Opcao(Graphics g, Rectangle area, bool escolhida, string texto)
            {
                int lado = E(16);
                Rectangle circulo = new Rectangle(E(14), area.Top + (area.Height - lado) / 2,
                    lado - 1, lado - 1);
                // Anti-aliasing is on only for the circles; the saved state is restored before the
                // label is drawn.
                GraphicsState estado = g.Save();
                g.SmoothingMode = SmoothingMode.AntiAlias;
                using (Pen caneta = new Pen(escolhida ? Tema4X.Acento : Tema4X.BordaCampo, escolhida ? 1.6f : 1f))
                {
                    g.FillEllipse(Brushes.White, circulo);
                    g.DrawEllipse(caneta, circulo);
                }
                if (escolhida)
                {
                    int miolo = E(8);
                    using (SolidBrush pincel = new SolidBrush(Tema4X.Acento))
                    {
                        g.FillEllipse(pincel,
                            circulo.Left + (circulo.Width - miolo) / 2f + 0.5f,
                            circulo.Top + (circulo.Height - miolo) / 2f + 0.5f,
                            miolo, miolo);
                    }
                }
                g.Restore(estado);
                Estilo4X.Escrever(g, texto, mTela.mEstilo4X.FonteTexto, Tema4X.Texto,
                    E(40), area.Top, area.Width - E(150), area.Height);
            }

            /// <summary>
            /// Shows a hand cursor over any of the four hit rectangles.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                Cursor = mAreaGeral.Contains(e.Location) || mAreaPropria.Contains(e.Location) ||
                         mAreaEliminar.Contains(e.Location) || mAreaTodos.Contains(e.Location)
                    ? Cursors.Hand
                    : Cursors.Default;
            }

            /// <summary>
            /// Acts on left clicks only. The two option rows set UsaPropria and the Eliminar row
            /// flips Eliminar. Each of these then refreshes the box, focuses it when the own limit
            /// is chosen, and repaints.
            /// </summary>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (e.Button != MouseButtons.Left)
                    return;

                if (mAreaGeral.Contains(e.Location))
                {
                    mRegra.UsaPropria = false;
                }
                else if (mAreaPropria.Contains(e.Location))
                {
                    mRegra.UsaPropria = true;
                }
                else if (mAreaEliminar.Contains(e.Location))
                {
                    mRegra.Eliminar = !mRegra.Eliminar;
                }
                else
                {
                    // The footer row confirms the current edit first, then calls FecharMenuVazio4X
                    // and queues AbrirJanelaVazios4X. Clicks outside every row return without a
                    // repaint.
                    if (mAreaTodos.Contains(e.Location))
                    {
                        Confirmar();
                        mTela.FecharMenuVazio4X();
                        mTela.ExecutarPasso4XDaTela(new Action(mTela.AbrirJanelaVazios4X), "janelaVazios");
                    }
                    return;
                }
                AtualizarCampo();
                FocarCampo();
                Invalidate();
            }
        }

        /// <summary>
        /// Owner-drawn column chooser: a scrollable list of group headers and column check rows,
        /// above a fixed footer with two links.
        /// </summary>
        private sealed class PainelColunas4X : Control
        {
            private const int LARGURA = 300;
            private const int ALTURA_MAXIMA = 470;
            private const int ALTURA_LINHA = 30;
            private readonly graficoSonda mTela;
            private readonly VScrollBar mBarra;
            private int mAlturaConteudo;
            /// <summary>
            /// Groups 0 and 1 start open. They are drawn as plain headings with no click area, so
            /// they can never be closed; the other groups start closed.
            /// </summary>
            private readonly HashSet<int> mGruposAbertos = new HashSet<int> { 0, 1 };
            /// <summary>
            /// Click targets rebuilt on each paint. Each holds a rectangle, an action kind (0 group
            /// toggle, 1 column toggle, 2 restore default, 3 show all) and a group or column index.
            /// </summary>
            private readonly List<Tuple<Rectangle, int, int>> mAreas = new List<Tuple<Rectangle, int, int>>();

            public PainelColunas4X(graficoSonda tela)
            {
                mTela = tela;
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw |
                         ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                Tag = "keep-font";
                BackColor = Tema4X.Fundo;
                mBarra = new VScrollBar { Visible = false, SmallChange = E(ALTURA_LINHA) };
                mBarra.ValueChanged += (s, e) => Invalidate();
                Controls.Add(mBarra);
                Recalcular();
            }

            private int E(int px)
            {
                return mTela.E4X(px);
            }

            /// <summary>
            /// Sizes the control from the rows of the open groups. With only groups 0 and 1 open at
            /// scale 1, the rows are 1+6, 1+6 and three closed headers, 17 in all. That gives
            /// 17*30+8 = 518 content, plus 40 footer = 558, capped at 470. The list then gets 430,
            /// so the scroll bar shows with Maximum 517 and LargeChange 430.
            /// </summary>
            private void Recalcular()
            {
                int linhas = 0;
                for (int grupo = 0; grupo < GRUPOS.Length; grupo++)
                    linhas += 1 + (mGruposAbertos.Contains(grupo) ? GRUPOS[grupo].Length : 0);

                mAlturaConteudo = linhas * E(ALTURA_LINHA) + E(8);
                int alturaRodape = E(40);
                int altura = Math.Min(E(ALTURA_MAXIMA), mAlturaConteudo + alturaRodape);
                Size = new Size(E(LARGURA), altura);
                int alturaLista = altura - alturaRodape;
                bool rolar = mAlturaConteudo > alturaLista;
                mBarra.Visible = rolar;
                if (rolar)
                {
                    int larguraBarra = SystemInformation.VerticalScrollBarWidth;
                    mBarra.SetBounds(Width - larguraBarra - 1, 1, larguraBarra, alturaLista - 1);
                    mBarra.Maximum = mAlturaConteudo - 1;
                    mBarra.LargeChange = alturaLista;
                }
                else
                {
                    // With no scrolling the offset is reset, so the list is not drawn shifted.
                    mBarra.Value = 0;
                }
                Invalidate();
            }

            /// <summary>
            /// Paints the list clipped to the area above the footer and shifted up by the scroll
            /// value, then restores the previous clip to paint the footer.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Graphics g = e.Graphics;
                Estilo4X estilo = mTela.mEstilo4X;
                mAreas.Clear();

                int alturaRodape = E(40);
                int topoRodape = Height - alturaRodape;
                int largura = mBarra.Visible ? Width - mBarra.Width - 2 : Width - 2;
                Region clipAnterior = g.Clip;
                Rectangle areaLista = new Rectangle(1, 1, largura, topoRodape - 1);
                g.SetClip(areaLista);

                int y = E(4) - mBarra.Value;
                for (int grupo = 0; grupo < GRUPOS.Length; grupo++)
                {
                    Rectangle areaGrupo = new Rectangle(1, y, largura, E(ALTURA_LINHA));
                    if (grupo < 2)
                    {
                        // Headings for groups 0 and 1 are upper-cased and get no hit rectangle.
                        EscreverRecortado4X(g,
                            Texto4X(TITULOS_GRUPOS[grupo]).ToUpper(CultureInfo.CurrentCulture),
                            estilo.FontePequenaNegrito, Tema4X.Texto3, E(14), areaGrupo.Top,
                            largura - E(28), areaGrupo.Height);
                    }
                    else
                    {
                        bool aberto = mGruposAbertos.Contains(grupo);
                        estilo.Seta(g, new Rectangle(E(V4X_ESPACO),
                                areaGrupo.Top + (areaGrupo.Height - E(14)) / 2,
                                E(14), E(14)),
                            aberto ? SentidoSeta4X.Baixo : SentidoSeta4X.Direita, Tema4X.Texto3);
                        EscreverRecortado4X(g, Texto4X(TITULOS_GRUPOS[grupo]), estilo.FonteTexto, Tema4X.Texto2,
                            E(28), areaGrupo.Top, largura - E(70), areaGrupo.Height);
                        int quantidade = GRUPOS[grupo].Length;
                        TextRenderer.DrawText(g, quantidade.ToString(CultureInfo.CurrentCulture), estilo.FontePequena,
                            new Rectangle(largura - E(40), areaGrupo.Top, E(28), areaGrupo.Height),
                            Tema4X.Texto3,
                            TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine |
                            TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                            TextFormatFlags.NoPadding);
                        // The hit rectangle is cut to the visible list, so a row partly scrolled
                        // out of view answers clicks only where it can be seen.
                        mAreas.Add(Tuple.Create(Rectangle.Intersect(areaGrupo, areaLista), 0, grupo));
                    }
                    y += E(ALTURA_LINHA);

                    if (mGruposAbertos.Contains(grupo))
                    {
                        foreach (int coluna in GRUPOS[grupo])
                        {
                            Rectangle areaColuna = new Rectangle(1, y, largura, E(ALTURA_LINHA));
                            bool marcada = mTela.mColunas4X.Contains(coluna);
                            int lado = E(16);
                            // Index 0 is always drawn checked and greyed, with the sempre label
                            // and no hit rectangle, so it cannot be unchecked here.
                            estilo.Caixa(g, new Rectangle(E(14),
                                    areaColuna.Top + (areaColuna.Height - lado) / 2, lado - 1, lado - 1),
                                marcada || coluna == 0);
                            EscreverRecortado4X(g, mTela.RotuloNoMenu4X(coluna), estilo.FonteTexto,
                                coluna == 0 ? Tema4X.Texto3 : Tema4X.Texto, E(40), areaColuna.Top,
                                largura - E(100), areaColuna.Height);
                            if (coluna == 0)
                            {
                                TextRenderer.DrawText(g, Texto4X("sempre"), estilo.FontePequena,
                                    new Rectangle(largura - E(70), areaColuna.Top, E(58), areaColuna.Height),
                                    Tema4X.Texto3,
                                    TextFormatFlags.NoPrefix | TextFormatFlags.Right | TextFormatFlags.SingleLine |
                                    TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping |
                                    TextFormatFlags.NoPadding);
                            }
                            else
                            {
                                mAreas.Add(Tuple.Create(Rectangle.Intersect(areaColuna, areaLista), 1, coluna));
                            }
                            y += E(ALTURA_LINHA);
                        }
                    }
                }

                g.Clip = clipAnterior;
                using (SolidBrush pincel = new SolidBrush(Tema4X.Fundo))
                {
                    g.FillRectangle(pincel, 1, topoRodape, Width - 2, alturaRodape - 1);
                }
                using (Pen caneta = new Pen(Tema4X.Borda))
                {
                    g.DrawRectangle(caneta, 0, 0, Width - 1, Height - 1);
                    g.DrawLine(caneta, 1, topoRodape, Width - 2, topoRodape);
                }

                // Each footer link is sized to its measured text plus 4 design pixels: restore on
                // the left, show all on the right.
                string textoRestaurar = Texto4X("restaurarPadrao");
                string textoTodas = Texto4X("mostrarTodas");
                Rectangle areaRestaurar = new Rectangle(E(14), topoRodape,
                    Estilo4X.Medir(g, textoRestaurar, estilo.FonteTexto).Width + E(4), alturaRodape);
                int larguraTodas = Estilo4X.Medir(g, textoTodas, estilo.FonteTexto).Width + E(4);
                Rectangle areaTodas = new Rectangle(Width - E(14) - larguraTodas, topoRodape,
                    larguraTodas, alturaRodape);
                EscreverRecortado4X(g, textoRestaurar, estilo.FonteTexto, Tema4X.Acento,
                    areaRestaurar.Left, areaRestaurar.Top, areaRestaurar.Width, areaRestaurar.Height);
                EscreverRecortado4X(g, textoTodas, estilo.FonteTexto, Tema4X.Acento,
                    areaTodas.Left, areaTodas.Top, areaTodas.Width, areaTodas.Height);
                mAreas.Add(Tuple.Create(areaRestaurar, 2, 0));
                mAreas.Add(Tuple.Create(areaTodas, 3, 0));
            }

            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                Cursor = mAreas.Any(area => area.Item1.Contains(e.Location)) ? Cursors.Hand : Cursors.Default;
            }

            /// <summary>
            /// Scrolls three rows per wheel step in the wheel's direction. The value is clamped to
            /// 0 through Maximum-LargeChange+1, the highest value a scroll bar reaches; with the
            /// numbers above that is 517-430+1 = 88.
            /// </summary>
            protected override void OnMouseWheel(MouseEventArgs e)
            {
                base.OnMouseWheel(e);
                if (mBarra.Visible)
                {
                    int maximo = Math.Max(0, mBarra.Maximum - mBarra.LargeChange + 1);
                    mBarra.Value = Math.Max(0,
                        Math.Min(maximo, mBarra.Value - Math.Sign(e.Delta) * E(ALTURA_LINHA) * 3));
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (e.Button != MouseButtons.Left)
                    return;

                // The first rectangle that holds the point wins; a click in no rectangle does
                // nothing.
                Tuple<Rectangle, int, int> area = mAreas.FirstOrDefault(item => item.Item1.Contains(e.Location));
                if (area == null)
                    return;

                switch (area.Item2)
                {
                    // Toggles the group: Remove fails when the group is closed, so it is added
                    // instead. Recalcular resizes and repaints and the host menu is resized to
                    // match, so the shared Invalidate is skipped.
                    case 0:
                        if (!mGruposAbertos.Remove(area.Item3))
                            mGruposAbertos.Add(area.Item3);
                        Recalcular();
                        AjustarHospedeiro();
                        return;
                    case 1:
                        // Works on a copy of the form's list, toggles the one index, and hands the
                        // whole new list to DefinirColunas4X.
                        List<int> colunas = new List<int>(mTela.mColunas4X);
                        if (!colunas.Remove(area.Item3))
                            colunas.Add(area.Item3);
                        mTela.DefinirColunas4X(colunas);
                        break;
                    case 2:
                        mTela.DefinirColunas4X(V4X_COLUNAS_PADRAO);
                        break;
                    case 3:
                        // Indices 0 through 49, which covers every index listed in GRUPOS.
                        mTela.DefinirColunas4X(Enumerable.Range(0, 50));
                        break;
                }
                Invalidate();
            }

            /// <summary>
            /// Gives the dropdown's first item this control's size and the dropdown that size plus
            /// its padding. It does nothing when the menu is missing or has no items.
            /// </summary>
            private void AjustarHospedeiro()
            {
                ToolStripDropDown menu = mTela.mMenuColunas4X;
                if (menu == null || menu.Items.Count == 0)
                    return;
                menu.Items[0].Size = Size;
                menu.Size = new Size(Width + menu.Padding.Horizontal, Height + menu.Padding.Vertical);
            }

            /// <summary>
            /// Column indices per group, in display order. GRUPOS and TITULOS_GRUPOS must keep the
            /// same length and order, because the paint loop indexes both by group.
            /// </summary>
            private static readonly int[][] GRUPOS =
            {
                new[] { 0, 2, 1, 3, 10, 11 },
                new[] { 4, 5, 6, 7, 8, 9 },
                new[] { 12, 13, 14, 15, 16, 17 },
                new[] { 18, 19, 20, 21, 22, 23, 24 },
                Enumerable.Range(25, 25).ToArray()
            };

            private static readonly string[] TITULOS_GRUPOS =
            {
                "grupoLeitura", "grupoBateria", "grupoPeca", "grupoIds", "grupo4XMQTT"
            };
        }

        /// <summary>
        /// Summary of a run of readings: the first and last times with their values, the minimum
        /// and maximum, and the count.
        /// </summary>
        private sealed class FaixaLeitura4X
        {
            public DateTime Primeira;
            public DateTime Ultima;
            public double ValorPrimeira;
            public double ValorUltima;
            public double Minimo;
            public double Maximo;
            public long Quantidade;
        }

        /// <summary>
        /// Result of one load: the Agregada flag, counts, step, first time and overall lists. Its
        /// three dictionaries use ordinal string keys, so keys match only on the exact same
        /// characters.
        /// </summary>
        private sealed class CargaLeituras4X
        {
            public bool Agregada;
            public long Leituras;
            public TimeSpan Passo;
            public int Milissegundos;
            public DateTime? PrimeiraLeitura;
            public readonly List<DateTime> Tempos = new List<DateTime>();
            public readonly List<double> Desgastes = new List<double>();
            public readonly Dictionary<string, Tuple<string, List<DateTime>, List<double>>> PorSonda =
                new Dictionary<string, Tuple<string, List<DateTime>, List<double>>>(StringComparer.Ordinal);
            public readonly Dictionary<string, List<FaixaLeitura4X>> Faixas =
                new Dictionary<string, List<FaixaLeitura4X>>(StringComparer.Ordinal);
            public readonly Dictionary<string, long> Totais =
                new Dictionary<string, long>(StringComparer.Ordinal);
        }

        private sealed class DetalheLeituras4X
        {
            public DateTime De;
            public DateTime Ate;
            public List<DateTime> Tempos;
            public List<double> Valores;
        }

        /// <summary>
        /// Describes one detail request: a probe id, a key, the Cru flag, a step, and a De to Ate
        /// time window.
        /// </summary>
        private sealed class PedidoDetalhe4X
        {
            public string IdSonda;
            public string Chave;
            public bool Cru;
            public TimeSpan Passo;
            public DateTime De;
            public DateTime Ate;
        }

        private sealed partial class RegraLimitesDoGrafico4X : ScottPlot.IAxisRule
        {
            /// <summary>
            /// The ScottPlot axis rule keeps the form it was built for in this field.
            /// </summary>
            private readonly graficoSonda mTela;

            public RegraLimitesDoGrafico4X(graficoSonda tela)
            {
                mTela = tela;
            }
        }
    }
}
