/*
 * Shows a dialog where the user picks a start date and time and an end date and time, and exposes
 * the choice through read-only properties once the filter button is pressed. The constructor first
 * builds the four entry fields, then PrepararVisual4X moves them onto a custom-painted card panel,
 * adds a footer with Cancel and Filter buttons, and lays everything out in pixels scaled through
 * Estilo4X. The card paints its own frames, labels and shortcut chips, and records each chip's
 * rectangle while painting so the mouse handlers can hit-test against it. Clicking a chip fills
 * all four fields from the current UTC time; editing any field by hand clears the highlighted
 * chip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR.Visual.formFiltroGenericoBD
{
    public class filtroGenericoBD : System.Windows.Forms.Form, LANLENOR.Class.IFormularioTraduzivel
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The four entry fields start as direct children of the form. MontarCartao4X later moves
        /// them onto the card panel and Dispor4X replaces their positions.
        /// </summary>
        private DateTimePicker dtpDataInicio;
        private MaskedTextBox txtHoraInicio;
        private DateTimePicker dtpDataFim;
        private MaskedTextBox txtHoraFim;

        /// <summary>
        /// The order matters: PrepararVisual4X styles and re-parents the controls that
        /// InitializeComponent creates, so it must run second.
        /// </summary>
        public filtroGenericoBD()
        {
            InitializeComponent();
            PrepararVisual4X();
        }

        /// <summary>
        /// Failures while translating are logged instead of thrown, so a missing or bad text key
        /// cannot stop the form from loading.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "filtroGenericoBD.AplicarIdioma");
            }
        }

        private void Idioma_AtualizarTextos()
        {
            this.Text = LANLENOR.Class.LanguageManager.T("filtroGenericoBD_Form_Text");
            AplicarIdioma4X();
        }

        /// <summary>
        /// base.OnLoad raises Load, which runs AoAbrir4X through the handler added in
        /// PrepararVisual4X. The texts are therefore applied after it, and AplicarIdioma4X then
        /// lays out the controls again with the translated button widths.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        /// <summary>
        /// These filter values are set only by tsbFiltro_Click. After Cancel, Esc or closing the
        /// window, FiltroAplicado stays false and the other values keep their defaults. The dates
        /// hold only the day part, and the times are the masked text as shown.
        /// </summary>
        public DateTime FiltroDataInicio { get; private set; }
        public DateTime FiltroDataFim { get; private set; }
        public string FiltroHoraInicio { get; private set; }
        public string FiltroHoraFim { get; private set; }
        public bool FiltroAplicado { get; private set; }
        /// <summary>
        /// If this is null when the chips are painted, the "tudo" chip is neither drawn nor
        /// clickable. When set, that chip runs from this moment, cut to whole seconds, to the end
        /// of the current UTC day.
        /// </summary>
        public DateTime? InicioDoPeriodoInteiro { get; set; }

        /// <summary>
        /// The ToolTip and the Estilo4X instance are not held in components. They are released by
        /// the Disposed handler added in MontarJanela4X.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Positions, sizes and the client height set here are provisional. Dispor4X recalculates
        /// all of them from the scaled constants once the custom layout is built.
        /// </summary>
        private void InitializeComponent()
        {
            dtpDataInicio = new DateTimePicker();
            txtHoraInicio = new MaskedTextBox();
            dtpDataFim = new DateTimePicker();
            txtHoraFim = new MaskedTextBox();
            this.SuspendLayout();
            //
            // dtpDataInicio
            //
            dtpDataInicio.Format = DateTimePickerFormat.Custom;
            dtpDataInicio.Location = new Point(20, 120);
            dtpDataInicio.Name = "dtpDataInicio";
            dtpDataInicio.Size = new Size(180, 23);
            dtpDataInicio.TabIndex = 0;
            //
            // txtHoraInicio
            //
            txtHoraInicio.BorderStyle = BorderStyle.None;
            txtHoraInicio.Location = new Point(20, 175);
            txtHoraInicio.Mask = "00:00:00";
            txtHoraInicio.Name = "txtHoraInicio";
            txtHoraInicio.Size = new Size(150, 16);
            txtHoraInicio.TabIndex = 1;
            txtHoraInicio.Text = "000000";
            //
            // dtpDataFim
            //
            dtpDataFim.Format = DateTimePickerFormat.Custom;
            dtpDataFim.Location = new Point(230, 120);
            dtpDataFim.Name = "dtpDataFim";
            dtpDataFim.Size = new Size(180, 23);
            dtpDataFim.TabIndex = 2;
            //
            // txtHoraFim
            //
            txtHoraFim.BorderStyle = BorderStyle.None;
            txtHoraFim.Location = new Point(230, 175);
            txtHoraFim.Mask = "00:00:00";
            txtHoraFim.Name = "txtHoraFim";
            txtHoraFim.Size = new Size(150, 16);
            txtHoraFim.TabIndex = 3;
            txtHoraFim.Text = "235959";
            //
            // filtroGenericoBD
            //
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(247, 248, 250);
            ClientSize = new Size(LARGURA4X, 380);
            this.Controls.Add(dtpDataInicio);
            this.Controls.Add(txtHoraInicio);
            this.Controls.Add(dtpDataFim);
            this.Controls.Add(txtHoraFim);
            this.Font = new Font("Segoe UI", 9f);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "filtroGenericoBD";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            this.Text = "Filtro";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Visual v4X

        /// <summary>
        /// Every text the custom layout uses is looked up under this prefix by T4X, so "cancelar"
        /// becomes the key filtroGenericoBD_V4X_cancelar.
        /// </summary>
        private const string PREFIXO4X = "filtroGenericoBD_V4X_";

        /// <summary>
        /// Layout sizes are unscaled pixels at scale 1 and always pass through E before use. At
        /// scale 1 the client area is 470 wide and 14+264+14+56 = 348 high.
        /// </summary>
        private const int LARGURA4X = 470;
        private const int MARGEM4X = 14;
        private const int RECUO4X = 16;
        private const int ESPACO_COLUNAS4X = 18;

        private const int ALTURA_CARTAO4X = 264;

        private const int ALTURA_RODAPE4X = 56;
        private const int ALTURA_CAMPO4X = 30;
        private const int LARGURA_ICONE4X = 30;

        /// <summary>
        /// The list order is the left-to-right order of the chips on the card.
        /// </summary>
        private readonly List<Atalho4X> mAtalhos4X = new List<Atalho4X>();
        /// <summary>
        /// One shortcut chip. The delegate returns null when the chip does not apply. Area is
        /// written by DesenharAtalhos4X on each paint and stays empty while the chip is not drawn,
        /// so the mouse handlers ignore it.
        /// </summary>
        private sealed class Atalho4X
        {
            public string Chave;
            public Func<DateTime, Tuple<DateTime, DateTime>> Intervalo; // (agora) -> (início, fim)
            public Rectangle Area;
        }
        /// <summary>
        /// Vertical positions inside the card at scale 1: chip row, column headings, date frames,
        /// time frames and the hint text. The hint ends at 222+36 = 258, inside the 264-high card.
        /// </summary>
        private const int Y_ATALHOS4X = 50;
        private const int Y_COLUNAS4X = 88;
        private const int Y_DATA4X = 128;
        private const int Y_HORA4X = 182;
        private const int Y_DICA4X = 222;

        /// <summary>
        /// Win32 messages for the date picker control, counted from the 0x1000 base of its message
        /// range.
        /// </summary>
        private const int DTM_GETMONTHCAL = 0x1000 + 8;
        private const int DTM_GETDATETIMEPICKERINFO = 0x1000 + 14;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_KEYDOWN = 0x0100;
        private const int VK_F4 = 0x73;

        /// <summary>
        /// Must match the native layout of the date picker info structure. cbSize is filled with
        /// this struct's marshalled size before each query.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DATETIMEPICKERINFO4X
        {
            public int cbSize;
            public RECT4X rcCheck;
            public int stateCheck;
            public RECT4X rcButton;
            public int stateButton;
            public IntPtr hwndEdit;
            public IntPtr hwndUD;
            public IntPtr hwndDropDown;
        }
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT4X { public int Left, Top, Right, Bottom; }
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessageInfo4X(IntPtr hWnd, int msg, IntPtr wParam, ref DATETIMEPICKERINFO4X lParam);
        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage4X(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Makes PrepararVisual4X run once. AplicarIdioma4X also checks it, so translated texts are
        /// not applied to controls that do not exist yet.
        /// </summary>
        private bool mMontado4X;

        private Estilo4X mEstilo4X;
        private PainelEstilo4X mCartao4X;
        private PainelEstilo4X mRodape4X;
        private Button mCancelar4X;
        private Button mFiltrar4X;
        private ToolTip mDica4X;
        private Image mIconePeriodo4X;
        private Image mIconeDia4X;
        private Image mIconeRelogio4X;
        private Image mIconeFiltrar4X;
        /// <summary>
        /// Key of the chip shown as selected, or null. It is set by AplicarAtalho4X or by
        /// AoAbrir4X, and cleared by AoMudarCampo4X.
        /// </summary>
        private string mAtalhoEscolhido4X;
        /// <summary>
        /// Set only while AplicarAtalho4X writes the fields, so the change events it raises are not
        /// taken as manual edits.
        /// </summary>
        private bool mAplicandoAtalho4X;
        private Atalho4X mAtalhoSob4X;
        /// <summary>
        /// The four frame rectangles are in card coordinates. Dispor4X computes them and they are
        /// used by painting, control placement and hit-testing alike.
        /// </summary>
        private Rectangle mMolduraDataInicio4X;
        private Rectangle mMolduraHoraInicio4X;
        private Rectangle mMolduraDataFim4X;
        private Rectangle mMolduraHoraFim4X;

        /// <summary>
        /// Each step is wrapped in a single try, so if one step throws, the steps after it are
        /// skipped and the error is logged. mMontado4X is set before the attempt, so a failed build
        /// is never retried.
        /// </summary>
        private void PrepararVisual4X()
        {
            if (mMontado4X)
            {
                return;
            }

            mMontado4X = true;
            try
            {
                MontarJanela4X();
                MontarCartao4X();
                MontarRodape4X();
                Dispor4X();
                Load += (s, e) => ExecutarPasso4X(AoAbrir4X, "abrir");
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "filtroGenericoBD.PrepararVisual4X");
            }
        }

        /// <summary>
        /// The button sizes are updated before Dispor4X because Dispor4X places the buttons from
        /// their widths.
        /// </summary>
        private void AplicarIdioma4X()
        {
            if (!mMontado4X || mEstilo4X == null || mCartao4X == null)
            {
                return;
            }

            AtualizarTextosBotoes4X();
            Dispor4X();
            mCartao4X.Invalidate();
            mRodape4X.Invalidate();
        }

        /// <summary>
        /// Runs an action from an event handler and logs any exception under the given name instead
        /// of letting it escape the handler.
        /// </summary>
        private void ExecutarPasso4X(Action passo, string nome)
        {
            try
            {
                passo();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "filtroGenericoBD." + nome);
            }
        }

        /// <summary>
        /// Scales a design pixel count to screen pixels. It needs mEstilo4X, so it cannot be used
        /// before MontarJanela4X runs.
        /// </summary>
        private int E(int px) { return mEstilo4X.E(px); }

        private static string T4X(string chave) { return LanguageManager.T(PREFIXO4X + chave); }

        private void MontarJanela4X()
        {
            mEstilo4X = new Estilo4X(Estilo4X.EscalaDaTela());
            mDica4X = new ToolTip();
            // The tooltip and style objects are created here rather than in the designer
            // container, so this handler is what releases them.
            Disposed += (s, e) =>
            {
                mDica4X.Dispose();
                mEstilo4X.Dispose();
            };

            BackColor = Tema4X.Janela;
            Opacity = 1.0;
            Icone4X.Aplicar(this);

            mIconePeriodo4X = mEstilo4X.Icone("dia", 20, Tema4X.Acento, Tema4X.Fundo);
            mIconeDia4X = mEstilo4X.Icone("dia", 16, null, Tema4X.Fundo);
            mIconeRelogio4X = mEstilo4X.Icone("relogio", 16, null, Tema4X.Fundo);
            mIconeFiltrar4X = mEstilo4X.Icone("filtrar", 16, Color.White, Tema4X.Acento);
        }

        /// <summary>
        /// The fields are added to the card before the card is added to the form. Because they are
        /// children of the card, the card receives mouse events only over its painted areas between
        /// them.
        /// </summary>
        private void MontarCartao4X()
        {
            mCartao4X = Estilo4X.NovoCartao("pnlPeriodo4X", DockStyle.None);
            mCartao4X.Paint += DesenharCartao4X;
            mCartao4X.MouseMove += AoMoverCartao4X;
            mCartao4X.MouseLeave += (s, e) => MarcarAtalhoSob4X(null);
            mCartao4X.MouseUp += AoClicarCartao4X;

            Control[] campos = { dtpDataInicio, txtHoraInicio, dtpDataFim, txtHoraFim };
            foreach (Control campo in campos)
            {
                mCartao4X.Controls.Add(campo);
                // The focus ring is painted by the card, not by the fields, so the card must be
                // redrawn whenever a field gains or loses focus.
                campo.Enter += (s, e) => mCartao4X.Invalidate();
                campo.Leave += (s, e) => mCartao4X.Invalidate();
            }

            dtpDataInicio.Font = mEstilo4X.FonteTexto;
            dtpDataFim.Font = mEstilo4X.FonteTexto;
            MaskedTextBox[] horas = { txtHoraInicio, txtHoraFim };
            foreach (MaskedTextBox hora in horas)
            {
                hora.BorderStyle = BorderStyle.None;
                hora.Font = mEstilo4X.FonteCodigo;
                hora.BackColor = Tema4X.Fundo;
                hora.ForeColor = Tema4X.Texto;

                // O atalho marcado se perde quando uma data ou uma hora muda pela mão.
                hora.TextChanged += AoMudarCampo4X;
            }
            dtpDataInicio.ValueChanged += AoMudarCampo4X;
            dtpDataFim.ValueChanged += AoMudarCampo4X;

            AcrescentarAtalhos4X();
            Controls.Add(mCartao4X);
        }

        /// <summary>
        /// Docked at the bottom with a fixed height set in Dispor4X. The card is placed above it at
        /// absolute coordinates.
        /// </summary>
        private void MontarRodape4X()
        {
            mRodape4X = Estilo4X.NovoPainel("pnlRodapeFiltro4X", Tema4X.Fundo, DockStyle.Bottom);
            mRodape4X.Paint += DesenharRodape4X;

            mCancelar4X = NovoBotao4X("btnCancelar4X", false);
            mCancelar4X.Click += (s, e) =>
            {
                DialogResult = DialogResult.Cancel;
                Close();
            };

            mFiltrar4X = NovoBotao4X("btnFiltrar4X", true);
            mFiltrar4X.Image = mIconeFiltrar4X;
            mFiltrar4X.TextImageRelation = TextImageRelation.ImageBeforeText;
            mFiltrar4X.Click += tsbFiltro_Click;

            mRodape4X.Controls.Add(mCancelar4X);
            mRodape4X.Controls.Add(mFiltrar4X);
            Controls.Add(mRodape4X);

            // With these set, Enter triggers the filter and Esc triggers cancel, which is what the
            // footer's key hints describe.
            AcceptButton = mFiltrar4X;
            CancelButton = mCancelar4X;

            AtualizarTextosBotoes4X();
        }

        /// <summary>
        /// TabIndex 4 and 5 put the buttons after the four fields (0 to 3), with Cancel before
        /// Filter.
        /// </summary>
        private Button NovoBotao4X(string nome, bool principal)
        {
            return new Button
            {
                Name = nome,
                FlatStyle = FlatStyle.Flat,
                Font = mEstilo4X.FonteNegrito,
                BackColor = principal ? Tema4X.Acento : Tema4X.Fundo,
                ForeColor = principal ? Color.White : Tema4X.Texto,
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                TabIndex = principal ? 5 : 4,
                FlatAppearance =
                {
                    BorderColor = principal ? Tema4X.Acento : Tema4X.BordaCampo,
                    MouseOverBackColor = principal ? Tema4X.AcentoSobMouse : Tema4X.BotaoJanelaSobMouse,
                    MouseDownBackColor = principal ? Tema4X.AcentoPressionado : Tema4X.Separador
                }
            };
        }

        /// <summary>
        /// Each button is at least 104 scaled pixels wide and grows with its translated text: text
        /// + 28 for Cancel, and text + icon + 36 for Filter, which leaves room for the image. Both
        /// are 32 high.
        /// </summary>
        private void AtualizarTextosBotoes4X()
        {
            mCancelar4X.Text = T4X("cancelar");
            mFiltrar4X.Text = T4X("filtrar");
            int altura = E(32);
            mCancelar4X.Size = new Size(Math.Max(E(104),
                Estilo4X.Medir(mCancelar4X.Text, mCancelar4X.Font).Width + E(28)), altura);
            mFiltrar4X.Size = new Size(Math.Max(E(104),
                Estilo4X.Medir(mFiltrar4X.Text, mFiltrar4X.Font).Width + mIconeFiltrar4X.Width + E(36)), altura);
        }

        /// <summary>
        /// The dates keep only their day part, and the times are copied as masked text, so callers
        /// must combine and parse the two themselves.
        /// </summary>
        private void tsbFiltro_Click(object sender, EventArgs e)
        {
            FiltroDataInicio = dtpDataInicio.Value.Date;
            FiltroDataFim = dtpDataFim.Value.Date;
            FiltroHoraInicio = txtHoraInicio.Text;
            FiltroHoraFim = txtHoraFim.Text;
            FiltroAplicado = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        #region Atalhos

        /// <summary>
        /// Each delegate receives the current UTC time. For example, if now is day D at 14:30:15.7,
        /// "hoje" gives D 00:00:00 to D 23:59:59, "dias7" gives D-6 00:00:00 to D 23:59:59, and
        /// "h24" gives D-1 14:30:15 to D 14:30:15.
        /// </summary>
        private void AcrescentarAtalhos4X()
        {
            AcrescentarAtalho4X("hoje", agora => DiasInteiros4X(agora.Date, agora.Date));
            AcrescentarAtalho4X("ontem", agora => DiasInteiros4X(agora.Date.AddDays(-1), agora.Date.AddDays(-1)));
            AcrescentarAtalho4X("h24", agora => Tuple.Create(NoSegundo4X(agora.AddHours(-24)), NoSegundo4X(agora)));
            AcrescentarAtalho4X("dias7", agora => DiasInteiros4X(agora.Date.AddDays(-6), agora.Date));
            AcrescentarAtalho4X("dias30", agora => DiasInteiros4X(agora.Date.AddDays(-29), agora.Date));
            AcrescentarAtalho4X("tudo", agora =>
            {
                if (!InicioDoPeriodoInteiro.HasValue)
                {
                    return null;
                }

                return Tuple.Create(NoSegundo4X(InicioDoPeriodoInteiro.Value),
                    agora.Date.AddDays(1).AddSeconds(-1));
            });
        }

        private void AcrescentarAtalho4X(string chave, Func<DateTime, Tuple<DateTime, DateTime>> intervalo)
        {
            mAtalhos4X.Add(new Atalho4X { Chave = chave, Intervalo = intervalo });
        }

        /// <summary>
        /// Expands a span of days to whole days: the first day at midnight through one second
        /// before midnight after the last day. This is the last value HHmmss can show for that day.
        /// </summary>
        private static Tuple<DateTime, DateTime> DiasInteiros4X(DateTime primeiroDia, DateTime ultimoDia)
        {
            return Tuple.Create(primeiroDia, ultimoDia.AddDays(1).AddSeconds(-1));
        }

        /// <summary>
        /// Drops the fractional seconds, so the time written into the HHmmss mask matches the value
        /// exactly.
        /// </summary>
        private static DateTime NoSegundo4X(DateTime t)
        {
            return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        }

        /// <summary>
        /// The dates are assigned as Date and the times as six-digit text without colons. The mask
        /// inserts the separators, so 09:05:00 is written as "090500".
        /// </summary>
        private void AplicarAtalho4X(Atalho4X atalho)
        {
            // A null interval, which comes only from "tudo" when InicioDoPeriodoInteiro is unset,
            // leaves the fields and the selected chip unchanged.
            Tuple<DateTime, DateTime> intervalo = atalho.Intervalo(DateTime.UtcNow);
            if (intervalo == null)
            {
                return;
            }

            mAplicandoAtalho4X = true;
            try
            {
                dtpDataInicio.Value = intervalo.Item1.Date;
                txtHoraInicio.Text = intervalo.Item1.ToString("HHmmss", CultureInfo.InvariantCulture);
                dtpDataFim.Value = intervalo.Item2.Date;
                txtHoraFim.Text = intervalo.Item2.ToString("HHmmss", CultureInfo.InvariantCulture);
            }
            finally
            {
                // The flag is cleared in finally, so an exception from a setter cannot leave later
                // manual edits ignored.
                mAplicandoAtalho4X = false;
            }

            mAtalhoEscolhido4X = atalho.Chave;
            mCartao4X.Invalidate();
        }

        /// <summary>
        /// Shared by the text and value change events of all four fields. It redraws only when a
        /// chip was actually selected.
        /// </summary>
        private void AoMudarCampo4X(object sender, EventArgs e)
        {
            if (mAplicandoAtalho4X || mAtalhoEscolhido4X == null)
            {
                return;
            }

            mAtalhoEscolhido4X = null;
            mCartao4X.Invalidate();
        }

        #endregion

        /// <summary>
        /// Runs on Load. If the fields already cover today in UTC from 00:00:00 to 23:59:59, the
        /// "hoje" chip is shown as selected. The time comparison uses the masked text with its
        /// colons.
        /// </summary>
        private void AoAbrir4X()
        {
            Tuple<DateTime, DateTime> hoje = DiasInteiros4X(DateTime.UtcNow.Date, DateTime.UtcNow.Date);
            bool igualAoHoje = dtpDataInicio.Value.Date == hoje.Item1.Date
                && txtHoraInicio.Text == "00:00:00"
                && dtpDataFim.Value.Date == hoje.Item2.Date
                && txtHoraFim.Text == "23:59:59";
            if (igualAoHoje)
            {
                mAtalhoEscolhido4X = "hoje";
            }

            Dispor4X();
            // The layout is repeated here because the form is now about to be shown, and date
            // pickers need a real window handle before their button can be measured.
            ActiveControl = dtpDataInicio;
            mCartao4X.Invalidate();
        }

        #region Disposição

        /// <summary>
        /// Example at scale 1: interno = 470 - 28 = 442, and each column is (442 - 32 - 18) / 2 =
        /// 196 wide. The columns start at x = 16 and x = 16 + 196 + 18 = 230, and the date and time
        /// frames sit at y = 128 and y = 182, 30 high.
        /// </summary>
        private void Dispor4X()
        {
            int largura = E(LARGURA4X);
            int interno = largura - 2 * E(MARGEM4X);

            mRodape4X.Height = E(ALTURA_RODAPE4X);
            ClientSize = new Size(largura,
                E(MARGEM4X) + E(ALTURA_CARTAO4X) + E(MARGEM4X) + E(ALTURA_RODAPE4X));

            mCartao4X.SetBounds(E(MARGEM4X), E(MARGEM4X), interno, E(ALTURA_CARTAO4X));

            int coluna = (interno - 2 * E(RECUO4X) - E(ESPACO_COLUNAS4X)) / 2;
            int x1 = E(RECUO4X);
            int x2 = x1 + coluna + E(ESPACO_COLUNAS4X);

            mMolduraDataInicio4X = new Rectangle(x1, E(Y_DATA4X), coluna, E(ALTURA_CAMPO4X));
            mMolduraHoraInicio4X = new Rectangle(x1, E(Y_HORA4X), coluna, E(ALTURA_CAMPO4X));
            mMolduraDataFim4X = new Rectangle(x2, E(Y_DATA4X), coluna, E(ALTURA_CAMPO4X));
            mMolduraHoraFim4X = new Rectangle(x2, E(Y_HORA4X), coluna, E(ALTURA_CAMPO4X));

            PorDataNaMoldura4X(dtpDataInicio, mMolduraDataInicio4X);
            PorDataNaMoldura4X(dtpDataFim, mMolduraDataFim4X);
            PorHoraNaMoldura4X(txtHoraInicio, mMolduraHoraInicio4X);
            PorHoraNaMoldura4X(txtHoraFim, mMolduraHoraFim4X);

            // The Filter button is right-aligned at the margin, Cancel sits 10 scaled pixels to
            // its left, and both are centred vertically in the footer.
            int yRodape = (E(ALTURA_RODAPE4X) - mFiltrar4X.Height) / 2;
            mFiltrar4X.Location = new Point(largura - E(MARGEM4X) - mFiltrar4X.Width, yRodape);
            mCancelar4X.Location = new Point(mFiltrar4X.Left - E(10) - mCancelar4X.Width, yRodape);
        }

        /// <summary>
        /// The borderless text box is centred vertically in its frame, starts 9 pixels in, and
        /// stops before the 30-pixel icon zone. With a 196-wide frame its width is 196 - 9 - 30 =
        /// 157.
        /// </summary>
        private void PorHoraNaMoldura4X(MaskedTextBox hora, Rectangle moldura)
        {
            int altura = hora.PreferredHeight;
            hora.Bounds = new Rectangle(
                moldura.X + E(9),
                moldura.Y + (moldura.Height - altura) / 2,
                Math.Max(E(40), moldura.Width - E(9) - E(30)),
                altura);
        }

        #region Janela do calendário

        /// <summary>
        /// The picker is made wider than its frame. It is then widened until its native drop-down
        /// button begins exactly at the frame's icon zone, and a clip region hides the button, so
        /// the painted icon shows there instead. With a 196 frame at scale 1, the button is aimed
        /// at 161 pixels from the picker's left edge.
        /// </summary>
        private void PorDataNaMoldura4X(DateTimePicker data, Rectangle moldura)
        {
            // A window handle is required for the button query, and BotaoDaData4X returns empty
            // without one.
            Estilo4X.ForcarHandle(data);
            int altura = data.Height;
            int y = moldura.Y + (moldura.Height - altura) / 2;
            int x = moldura.X + E(5);
            int alinhado = moldura.Right - E(30) - x;

            data.Bounds = new Rectangle(x, y, alinhado + E(40), altura);

            Rectangle botao = BotaoDaData4X(data);
            // If the button cannot be measured, the picker simply ends 3 pixels inside the frame
            // and is clipped just short of its own right edge.
            if (botao.IsEmpty)
            {
                data.Width = moldura.Right - E(3) - x;
                RecortarData4X(data, data.Width - 2);
                return;
            }

            // Shifts the right edge by the gap between the button's current left and the target,
            // then measures again, because the button moves with the width.
            data.Width += alinhado - botao.Left;
            botao = BotaoDaData4X(data);
            RecortarData4X(data, botao.IsEmpty ? data.Width - 2 : Math.Min(botao.Left, data.Width - 2));
        }

        /// <summary>
        /// The visible area is inset 2 pixels on every side and at least 1 by 1. The old region is
        /// disposed only after the new one is assigned, so the control never points at a disposed
        /// region.
        /// </summary>
        private static void RecortarData4X(System.Windows.Forms.DateTimePicker data, int direita)
        {
            Region antigo = data.Region;
            int margem = 2;
            data.Region = new Region(new Rectangle(margem, margem,
                Math.Max(1, direita - margem), Math.Max(1, data.Height - 2 * margem)));
            if (antigo != null)
            {
                antigo.Dispose();
            }
        }

        /// <summary>
        /// Queries the native picker for its drop-down button rectangle in the picker's own
        /// coordinates. Empty means there is no handle or the reported rectangle has no area.
        /// </summary>
        private static Rectangle BotaoDaData4X(System.Windows.Forms.DateTimePicker data)
        {
            if (!data.IsHandleCreated)
            {
                return Rectangle.Empty;
            }

            DATETIMEPICKERINFO4X info = new DATETIMEPICKERINFO4X();
            info.cbSize = Marshal.SizeOf(typeof(DATETIMEPICKERINFO4X));
            SendMessageInfo4X(data.Handle, DTM_GETDATETIMEPICKERINFO, IntPtr.Zero, ref info);

            Rectangle botao = Rectangle.FromLTRB(
                info.rcButton.Left, info.rcButton.Top, info.rcButton.Right, info.rcButton.Bottom);
            if (botao.Width <= 0 || botao.Height <= 0)
            {
                return Rectangle.Empty;
            }

            return botao;
        }

        /// <summary>
        /// Focusing first lets the drop-down open in the active field. Without a measurable button
        /// it sends F4, the picker's drop-down key.
        /// </summary>
        private void AbrirCalendario4X(System.Windows.Forms.DateTimePicker data)
        {
            data.Focus();

            Rectangle botao = BotaoDaData4X(data);
            if (botao.IsEmpty)
            {
                SendMessage4X(data.Handle, WM_KEYDOWN, (IntPtr)VK_F4, IntPtr.Zero);
                return;
            }

            Point centro = new Point(botao.Left + botao.Width / 2, botao.Top + botao.Height / 2);
            // Mouse messages pack the point as y in the high word and x in the low word. A centre
            // of (180, 11) becomes (11 << 16) | 180. The wParam of 1 marks the left button as held
            // for the down message.
            IntPtr lParam = (IntPtr)((centro.Y << 16) | (centro.X & 0xFFFF));
            SendMessage4X(data.Handle, WM_LBUTTONDOWN, (IntPtr)1, lParam);
            SendMessage4X(data.Handle, WM_LBUTTONUP, IntPtr.Zero, lParam);
        }

        /// <summary>
        /// The picker returns a month calendar handle only while its drop-down is open, so a
        /// non-zero result means open.
        /// </summary>
        private static bool CalendarioAberto4X(System.Windows.Forms.DateTimePicker data)
        {
            return data.IsHandleCreated
                && SendMessage4X(data.Handle, DTM_GETMONTHCAL, IntPtr.Zero, IntPtr.Zero) != IntPtr.Zero;
        }

        #endregion

        #endregion

        #region Pintura

        /// <summary>
        /// Everything is drawn relative to the card's current size and the frames stored by
        /// Dispor4X. The "Start" heading gets a filled dot and the "End" heading an outlined ring,
        /// both at the same height.
        /// </summary>
        private void DesenharCartao4X(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int largura = mCartao4X.Width;
            int recuo = E(RECUO4X);

            g.DrawImage(mIconePeriodo4X, recuo, E(MARGEM4X), mIconePeriodo4X.Width, mIconePeriodo4X.Height);
            int tituloX = recuo + mIconePeriodo4X.Width + E(10);
            string titulo = T4X("periodo");
            int tituloLargura = Estilo4X.Medir(g, titulo, mEstilo4X.FonteTitulo).Width;
            Estilo4X.Escrever(g, titulo, mEstilo4X.FonteTitulo, Tema4X.Texto,
                tituloX, E(10), tituloLargura + E(4), E(28));

            int subX = tituloX + tituloLargura + E(10);
            Estilo4X.Escrever(g, T4X("subtitulo"), mEstilo4X.FontePequena, Tema4X.Texto3,
                subX, E(10), largura - subX - recuo, E(28));

            // This call also rewrites each chip's hit area, so chip clicks always follow the
            // latest paint.
            DesenharAtalhos4X(g, recuo, largura);

            int molduraFimX = mMolduraDataFim4X.X;
            int yNarrativa = E(Y_COLUNAS4X) + E(10);
            Estilo4X.Ponto(g, recuo + E(4), yNarrativa, E(8), Tema4X.Acento);
            Estilo4X.Escrever(g, T4X("inicio"), mEstilo4X.FonteNegrito, Tema4X.Texto,
                recuo + E(MARGEM4X), E(Y_COLUNAS4X), mMolduraDataInicio4X.Width - E(MARGEM4X), E(20));
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (Pen pen = new Pen(Tema4X.Acento, Math.Max(1.5f, E(2))))
            {
                g.DrawEllipse(pen, molduraFimX, yNarrativa - E(4), E(8), E(8));
            }
            Estilo4X.Escrever(g, T4X("fim"), mEstilo4X.FonteNegrito, Tema4X.Texto,
                molduraFimX + E(MARGEM4X), E(Y_COLUNAS4X), mMolduraDataFim4X.Width - E(MARGEM4X), E(20));

            // The "data" and "hora" labels are drawn 18 scaled pixels above each column's frames.
            // Both columns reuse the start frame's width, since all four frames are the same size.
            int[] colunas = { recuo, molduraFimX };
            foreach (int x in colunas)
            {
                Estilo4X.Escrever(g, T4X("data"), mEstilo4X.FontePequena, Tema4X.Texto2,
                    x, E(Y_DATA4X) - E(18), mMolduraDataInicio4X.Width, E(16));
                Estilo4X.Escrever(g, T4X("hora"), mEstilo4X.FontePequena, Tema4X.Texto2,
                    x, E(Y_HORA4X) - E(18), mMolduraDataInicio4X.Width, E(16));
            }

            DesenharMoldura4X(g, mMolduraDataInicio4X, dtpDataInicio.ContainsFocus, mIconeDia4X);
            DesenharMoldura4X(g, mMolduraHoraInicio4X, txtHoraInicio.ContainsFocus, mIconeRelogio4X);
            DesenharMoldura4X(g, mMolduraDataFim4X, dtpDataFim.ContainsFocus, mIconeDia4X);
            DesenharMoldura4X(g, mMolduraHoraFim4X, txtHoraFim.ContainsFocus, mIconeRelogio4X);

            Rectangle dica = new Rectangle(recuo, E(Y_DICA4X), largura - 2 * recuo, E(36));
            TextRenderer.DrawText(g, T4X("dica"), mEstilo4X.FontePequena, dica, Tema4X.Texto3,
                TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
        }

        /// <summary>
        /// Chips run left to right after the title, each as wide as its text plus 20, with 6
        /// between them. Chips that do not apply are skipped, and the row stops at the first chip
        /// that would pass the right indent. Chips that are not drawn keep an empty Area and cannot
        /// be clicked.
        /// </summary>
        private void DesenharAtalhos4X(Graphics g, int x, int largura)
        {
            int y = E(Y_ATALHOS4X);
            int altura = E(24);

            string titulo = T4X("atalhos");
            int tituloLargura = Estilo4X.Medir(g, titulo, mEstilo4X.FontePequena).Width;
            Estilo4X.Escrever(g, titulo, mEstilo4X.FontePequena, Tema4X.Texto2,
                x, y, tituloLargura + E(4), altura);

            int ate = x + tituloLargura + E(10);
            DateTime agora = DateTime.UtcNow;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            foreach (Atalho4X atalho in mAtalhos4X)
            {
                atalho.Area = Rectangle.Empty;
                if (atalho.Intervalo(agora) == null)
                {
                    continue;
                }

                // A selected chip is drawn bold in the accent color. A hovered chip gets the hover
                // background. All others use the plain background.
                bool marcado = atalho.Chave == mAtalhoEscolhido4X;
                Font fonte = marcado ? mEstilo4X.FontePequenaNegrito : mEstilo4X.FontePequena;
                string texto = T4X(atalho.Chave);
                int pilulaLargura = Estilo4X.Medir(g, texto, fonte).Width + E(20);
                if (ate + pilulaLargura > largura - E(RECUO4X))
                {
                    // Se não cabe, não desenha parcialmente: um atalho pela metade aperta errado.
                    break;
                }

                Rectangle area = new Rectangle(ate, y, pilulaLargura, altura);
                atalho.Area = area;
                Color fundo = marcado ? Estilo4X.AcentoClaro
                    : ReferenceEquals(atalho, mAtalhoSob4X) ? Tema4X.BotaoJanelaSobMouse : Tema4X.Fundo;
                Estilo4X.Preencher(g, area, altura / 2, fundo);

                using (System.Drawing.Drawing2D.GraphicsPath caminho = Estilo4X.Caminho(
                    new Rectangle(area.X, area.Y, area.Width - 1, area.Height - 1), altura / 2))
                using (Pen pen = new Pen(marcado ? Tema4X.DicaBorda : Tema4X.Borda))
                {
                    g.DrawPath(pen, caminho);
                }

                TextRenderer.DrawText(g, texto, fonte, area,
                    marcado ? Tema4X.Acento : Tema4X.Texto2,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix
                    | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                ate = area.Right + E(6);
            }
        }

        /// <summary>
        /// A focused field gets a wider rounded ring painted underneath, 3 pixels outside the
        /// frame, and an accent border. The icon is drawn 8 pixels from the frame's right edge,
        /// inside the zone IconeDa4X hit-tests.
        /// </summary>
        private void DesenharMoldura4X(Graphics g, Rectangle moldura, bool foco, Image icone)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            if (foco)
            {
                Rectangle anel = Rectangle.Inflate(moldura, E(3), E(3));
                Estilo4X.Preencher(g, anel, E(8), Tema4X.AnelFoco);
            }

            Estilo4X.Preencher(g, moldura, E(5), Tema4X.Fundo);
            using (System.Drawing.Drawing2D.GraphicsPath caminho = Estilo4X.Caminho(
                new Rectangle(moldura.X, moldura.Y, moldura.Width - 1, moldura.Height - 1), E(5)))
            using (Pen pen = new Pen(foco ? Tema4X.Acento : Tema4X.BordaCampo))
            {
                g.DrawPath(pen, caminho);
            }

            g.DrawImage(icone, moldura.Right - E(8) - icone.Width, moldura.Y + (moldura.Height - icone.Height) / 2,
                icone.Width, icone.Height);
        }

        /// <summary>
        /// Draws a top line, then the hint row "Enter filters · Esc closes", with each piece
        /// starting where the previous one ended.
        /// </summary>
        private void DesenharRodape4X(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Estilo4X.DesenharLinhaDeCima(g, mRodape4X.Width);

            int x = E(MARGEM4X);
            int meio = mRodape4X.Height / 2;
            x = DesenharTecla4X(g, "Enter", x, meio);
            x = EscreverRodape4X(g, " " + T4X("teclaFiltra") + "  ·  ", x, meio);
            x = DesenharTecla4X(g, "Esc", x, meio);
            EscreverRodape4X(g, " " + T4X("teclaFecha"), x, meio);
        }

        /// <summary>
        /// Draws a key name as a small rounded keycap centred on the footer's middle line and
        /// returns its right edge for the next piece.
        /// </summary>
        private int DesenharTecla4X(Graphics g, string tecla, int x, int meio)
        {
            Size medida = Estilo4X.Medir(g, tecla, mEstilo4X.FontePequena);
            Rectangle area = new Rectangle(x, meio - E(10), medida.Width + E(10), E(20));
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Estilo4X.Preencher(g, area, E(4), Tema4X.Janela);
            using (System.Drawing.Drawing2D.GraphicsPath caminho = Estilo4X.Caminho(
                new Rectangle(area.X, area.Y, area.Width - 1, area.Height - 1), E(4)))
            using (Pen pen = new Pen(Tema4X.Borda))
            {
                g.DrawPath(pen, caminho);
            }

            TextRenderer.DrawText(g, tecla, mEstilo4X.FontePequena, area, Tema4X.Texto2,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix
                | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            return area.Right;
        }

        private int EscreverRodape4X(Graphics g, string texto, int x, int meio)
        {
            Size medida = Estilo4X.Medir(g, texto, mEstilo4X.FontePequena);
            Rectangle area = new Rectangle(x, meio - E(10), medida.Width + E(2), E(20));
            TextRenderer.DrawText(g, texto, mEstilo4X.FontePequena, area, Tema4X.Texto3,
                TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            return area.Right;
        }

        /// <summary>
        /// The clickable icon zone is the rightmost 30 scaled pixels of a frame, full height. For
        /// date frames this is the area the hidden native button leaves uncovered.
        /// </summary>
        private Rectangle IconeDa4X(Rectangle moldura)
        {
            int largura = E(30);
            return new Rectangle(moldura.Right - largura, moldura.Y, largura, moldura.Height);
        }

        /// <summary>
        /// The chip under the pointer is redrawn as hovered. The hand cursor covers chips and all
        /// four icon zones, and the tooltip appears only over the two date icons. The tooltip is
        /// replaced only when its text changes, so it is not reset on every move.
        /// </summary>
        private void AoMoverCartao4X(object sender, MouseEventArgs e)
        {
            Atalho4X sob = null;
            foreach (Atalho4X atalho in mAtalhos4X)
            {
                if (!atalho.Area.IsEmpty && atalho.Area.Contains(e.Location))
                {
                    sob = atalho;
                    break;
                }
            }
            MarcarAtalhoSob4X(sob);

            bool botao = IconeDa4X(mMolduraDataInicio4X).Contains(e.Location)
                || IconeDa4X(mMolduraDataFim4X).Contains(e.Location)
                || IconeDa4X(mMolduraHoraInicio4X).Contains(e.Location)
                || IconeDa4X(mMolduraHoraFim4X).Contains(e.Location);
            mCartao4X.Cursor = sob != null || botao ? Cursors.Hand : Cursors.Default;

            string dica = IconeDa4X(mMolduraDataInicio4X).Contains(e.Location)
                || IconeDa4X(mMolduraDataFim4X).Contains(e.Location)
                ? T4X("dicaCalendario") : string.Empty;
            if (mDica4X.GetToolTip(mCartao4X) != dica)
            {
                mDica4X.SetToolTip(mCartao4X, dica);
            }
        }

        /// <summary>
        /// Repaints only when the hovered chip changes, so mouse moves within one chip do not cause
        /// redraws.
        /// </summary>
        private void MarcarAtalhoSob4X(Atalho4X sob)
        {
            if (!ReferenceEquals(sob, mAtalhoSob4X))
            {
                mAtalhoSob4X = sob;
                mCartao4X.Invalidate();
            }
        }

        /// <summary>
        /// Only left clicks are handled. The order of checks is chips, then date icons, then time
        /// frames. Time frames count as a whole, because the card only receives clicks on the parts
        /// of a frame that the text box does not cover.
        /// </summary>
        private void AoClicarCartao4X(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            foreach (Atalho4X atalho in mAtalhos4X)
            {
                if (!atalho.Area.IsEmpty && atalho.Area.Contains(e.Location))
                {
                    ExecutarPasso4X(() => AplicarAtalho4X(atalho), "atalho");
                    return;
                }
            }

            if (IconeDa4X(mMolduraDataInicio4X).Contains(e.Location))
            {
                ExecutarPasso4X(() => AbrirCalendario4X(dtpDataInicio), "calendario");
                return;
            }
            if (IconeDa4X(mMolduraDataFim4X).Contains(e.Location))
            {
                ExecutarPasso4X(() => AbrirCalendario4X(dtpDataFim), "calendario");
                return;
            }
            if (IconeDa4X(mMolduraHoraInicio4X).Contains(e.Location) || mMolduraHoraInicio4X.Contains(e.Location))
            {
                FocarHora4X(txtHoraInicio);
                return;
            }
            if (IconeDa4X(mMolduraHoraFim4X).Contains(e.Location) || mMolduraHoraFim4X.Contains(e.Location))
            {
                FocarHora4X(txtHoraFim);
            }
        }

        /// <summary>
        /// Selecting all lets the next typed digits replace the whole time instead of inserting
        /// into the mask.
        /// </summary>
        private static void FocarHora4X(MaskedTextBox hora)
        {
            hora.Focus();
            hora.SelectAll();
        }

        #endregion

        #endregion
    }
}
