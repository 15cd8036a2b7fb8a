/*
 * Paints the "Recebendo" list, shows the connected device's registration data in the header card,
 * wires the temporary notices and the close buttons of the simulated-data notice, and asks before
 * the form closes with pending parameter edits. Registration data is read on a background task and
 * marshalled back with BeginInvoke, and a generation counter ensures only the most recent load is
 * shown. The registration entries are built once per load into mDadosVinculo4X, which then feeds
 * the tooltip, the copy menu and the card layout. The card layout tries progressively more compact
 * arrangements until one fits. Paint handlers log their exceptions instead of letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Tela do desktop que mostra e ajusta a configuração da Reader.
    /// </summary>
    public partial class frmConfiguracaoReader : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// These delegate fields are internal, static and not readonly, so code in the same
        /// assembly can reassign them. By default they point at the matching *DoBanco4X methods.
        /// </summary>
        internal static Func<string, int, Dictionary<short, VinculoEntrada4X>> LerVinculosCalibracao = LerVinculosDoBanco4X;
        internal static Func<int, Dictionary<string, decimal>> LerValoresModeloSonda = LerValoresModeloDoBanco4X;
        internal static Func<int, Tuple<int, string>> TipoSondaDoCodigo = TipoSondaDoBanco4X;
        internal static Func<int, string> NomeModeloSonda = NomeModeloDoBanco4X;
        internal static Func<CalibracaoParaGravar4X, int> GravarCalibracao = GravarCalibracaoNoBanco4X;
        internal static Func<int, decimal?, bool> ConfirmarInstalacaoNoBanco = ConfirmarInstalacaoDoBanco4X;

        /// <summary>
        /// A parameter passes only if it is remote and serves the "reader" role. Technical
        /// parameters also need PermissaoDadosTecnicos4X.Pode(), which is called again each time
        /// the filter runs.
        /// </summary>
        private static readonly System.Func<ParametroCatalogo, bool> FiltroParametros = p => p.Remoto && p.ServeParaPapel("reader") && (!p.Tecnico || PermissaoDadosTecnicos4X.Pode());
        private static readonly Color V4X_FUNDO_AREA = Color.FromArgb(238, 241, 245);
        private static readonly Color V4X_FUNDO_GRUPO = Color.FromArgb(243, 245, 249);
        private static readonly Color V4X_ACENTO_CLARO = Color.FromArgb(239, 235, 255);
        private static readonly Color V4X_FUNDO_AVISO = Color.FromArgb(255, 248, 230);
        private static readonly Color V4X_BORDA_AVISO = Color.FromArgb(240, 224, 176);
        private static readonly Color V4X_TEXTO_AVISO = Color.FromArgb(148, 98, 0);
        private static readonly Color V4X_OK = Color.FromArgb(31, 157, 99);
        private static readonly Color V4X_INFO = Color.FromArgb(30, 111, 217);
        private static readonly Color V4X_ERRO = Color.FromArgb(196, 43, 28);
        private static readonly Color V4X_CONTAGEM_FUNDO = Color.FromArgb(227, 231, 238);
        /// <summary>
        /// Trend line colours are picked by Math.Abs(grupo) % 5, so groups 0 and 5 share the first
        /// colour and group -2 uses the third.
        /// </summary>
        private static readonly Color[] V4X_CORES_TENDENCIA =
        {
            Color.FromArgb(90, 103, 128),
            Color.FromArgb(30, 111, 217),
            Color.FromArgb(91, 63, 217),
            Color.FromArgb(180, 83, 9),
            Color.FromArgb(31, 157, 99)
        };

        /// <summary>
        /// Maps notice text keys to their notice kind; LigarAvisos4X passes this table to
        /// AvisosTemporarios4X.
        /// </summary>
        private static readonly Dictionary<string, LANLENOR.Class.TipoAviso4X> V4X_TIPOS_AVISO = new Dictionary<string, LANLENOR.Class.TipoAviso4X>
        {
            { "ConfigDispositivo_ReinicioReader_Concluido", LANLENOR.Class.TipoAviso4X.Resultado },
            { "ConfigDispositivo_Status_Gravado", LANLENOR.Class.TipoAviso4X.Resultado },
            { "frmSetupDispositivo_guardado", LANLENOR.Class.TipoAviso4X.Resultado },
            { "ConfigDispositivo_ReinicioReader_SemVolta", LANLENOR.Class.TipoAviso4X.EsperaResposta },
            { "ConfigDispositivo_ReinicioReader_NaFila", LANLENOR.Class.TipoAviso4X.EsperaResposta },
            { "ConfigDispositivo_Aviso_VersaoDiferente", LANLENOR.Class.TipoAviso4X.Condicao },
            { "ConfigDispositivo_Aviso_ReaderAntigo", LANLENOR.Class.TipoAviso4X.Condicao },
            { "ConfigDispositivo_Aviso_UsbNaoGateway", LANLENOR.Class.TipoAviso4X.Condicao },
            { "ConfigDispositivo_Aviso_GatewaySemGrupos", LANLENOR.Class.TipoAviso4X.Condicao }
        };

        /// <summary>
        /// Scans the grid's child controls for a visible VScrollBar and returns its width, or 0
        /// when none is showing.
        /// </summary>
        private static int LarguraBarraRolagem4X(DataGridView grade)
        {
            foreach (Control controle in grade.Controls) { VScrollBar barra = controle as VScrollBar; if (barra != null && barra.Visible) return barra.Width; }
            return 0;
        }

        // ------------------------------------------------------------------
        // Lista "Recebendo"
        // ------------------------------------------------------------------

        private void DesenharSituacao4X(Graphics g, GrupoRecebendo4X grupo, Rectangle area, int limite)
        {
            Color cor;
            bool podeLigar;
            // SituacaoDoGrupo4X supplies the status text, its colour and whether a "ligar" link
            // may be offered.
            string texto = SituacaoDoGrupo4X(grupo.Grupo, out cor, out podeLigar);
            int direita = area.Right - E4X(10);
            // Cleared on every paint so a hit area from an earlier paint does not survive when the
            // link is not drawn this time.
            grupo.AreaLigar = Rectangle.Empty;
            if (podeLigar)
            {
                string ligar = Texto4X("ligar");
                int larguraLigar = MedirTexto4X(g, ligar, mFonteNegrito4X).Width;
                Rectangle areaLigar = new Rectangle(direita - larguraLigar, area.Top, larguraLigar, area.Height - 1);
                // The link is drawn only if its left edge stays right of limite. Otherwise
                // AreaLigar remains empty and the status text uses the full width.
                if (areaLigar.Left > limite)
                {
                    EscreverTexto4X(g, ligar, mFonteNegrito4X, LANLENOR.Class.Tema4X.Acento, areaLigar.Left, areaLigar.Top, areaLigar.Width, areaLigar.Height);
                    // The stored hit area is widened by 4 scaled pixels on each side, so it is
                    // larger than the drawn text.
                    areaLigar.Inflate(E4X(4), 0);
                    grupo.AreaLigar = areaLigar;
                    // The status text is then right-aligned 2 pixels left of the link, with " ·"
                    // appended as a separator.
                    direita = areaLigar.Left - E4X(2);
                    texto += " ·";
                }
            }
            // Status text is bold unless its colour is the muted Texto3.
            Font fonte = cor != LANLENOR.Class.Tema4X.Texto3 ? mFonteNegrito4X : mFontePequena4X;
            // Only the OK colour reserves 12 scaled pixels for a leading dot.
            int recuoPonto = cor == V4X_OK ? E4X(12) : 0;
            // The width is clamped to the space left. For example, direita 300, limite 200 and
            // recuo 12 allow at most 88, so a text measuring 120 is drawn in 88; a negative
            // remainder becomes 0.
            int larguraTexto = Math.Min(MedirTexto4X(g, texto, fonte).Width, Math.Max(0, direita - limite - recuoPonto));
            // Below about 20 scaled pixels nothing is drawn at all, rather than an unreadable
            // fragment.
            if (larguraTexto <= E4X(20)) return;
            int x = direita - larguraTexto;
            if (recuoPonto > 0)
                DesenharPonto4X(g, x - E4X(7), area.Top + area.Height / 2, E4X(6), cor);
            EscreverTexto4X(g, texto, fonte, cor, x, area.Top, larguraTexto, area.Height - 1);
        }

        private void AoPintarCelulaRecebendo4X(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells have index -1 and are left to default painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            CampoCatalogo campo = dgvRecebendo.Rows[e.RowIndex].Tag as CampoCatalogo;
            if (campo == null) return;
            try
            {
                // The simulated field's background turns to the warning colour only while its
                // group is arriving and the origin is simulated. This changes only the cell style,
                // so default painting still uses it.
                if (campo.Chave == V4X_CAMPO_SIMULADO && mOrigemSimulada4X && _gridRecebendo.EstaChegando(campo.Grupo))
                    e.CellStyle.BackColor = V4X_FUNDO_AVISO;
                // Cells outside the trend column return without setting Handled, and the grid
                // paints them normally.
                if (dgvRecebendo.Columns[e.ColumnIndex].Name != V4X_COL_TENDENCIA) return;
                // The background is painted with the row's selection state, and Handled stops the
                // grid drawing its own content over the sparkline.
                e.PaintBackground(e.CellBounds, Selecionada4X(e));
                e.Handled = true;
                DesenharTendencia4X(e.Graphics, campo, e.CellBounds);
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.AoPintarCelulaRecebendo4X");
            }
        }

        private void DesenharTendencia4X(Graphics g, CampoCatalogo campo, Rectangle celula)
        {
            Queue<double> valores;
            // At least two values are required because the x step divides by Count - 1. Nothing is
            // drawn while the group is not arriving.
            if (!_gridRecebendo.EstaChegando(campo.Grupo) || !mTendencias4X.TryGetValue(campo, out valores) || valores.Count < 2) return;

            Rectangle area = new Rectangle(celula.Left + E4X(5), celula.Top + E4X(6), celula.Width - E4X(12), celula.Height - E4X(13));
            double minimo = double.MaxValue;
            double maximo = double.MinValue;
            foreach (double valor in valores)
            {
                minimo = Math.Min(minimo, valor);
                maximo = Math.Max(maximo, valor);
            }
            double faixa = maximo - minimo;
            PointF[] pontos = new PointF[valores.Count];
            int indice = 0;
            foreach (double valor in valores)
            {
                // A flat series (range 0) is drawn at mid-height. Otherwise the minimum maps to
                // the bottom and the maximum to the top. With values 10, 15, 20, Bottom 40 and
                // Height 20, y is 40, 30 and 20.
                float y = faixa <= 0d ? area.Top + area.Height / 2f : (float)(area.Bottom - (valor - minimo) / faixa * area.Height);
                // Points are spread evenly across the width. Three points over width 100 land at
                // Left+0, Left+50 and Left+100.
                pontos[indice] = new PointF(area.Left + (float)(indice * area.Width) / (pontos.Length - 1), y);
                indice++;
            }
            // The graphics state is saved and restored so anti-aliasing does not carry over to the
            // rest of the grid's painting.
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The pen is never thinner than 1.2 and grows with mEscala4X.
            using (Pen caneta = new Pen(V4X_CORES_TENDENCIA[Math.Abs(campo.Grupo) % V4X_CORES_TENDENCIA.Length], Math.Max(1.2f, 1.2f * mEscala4X)))
            {
                caneta.LineJoin = LineJoin.Round;
                g.DrawLines(caneta, pontos);
            }
            g.Restore(estado);
        }

        private void DesenharCabecalhoRecebendo4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                int altura = mCabecalhoRecebendo4X.Height;
                DesenharLinhaDeBaixo4X(sender, e);
                int lado = E4X(26);
                // The arrow button rectangle is recomputed on every paint from the current header
                // width. It is vertically centred over the height minus the bottom line.
                mAreaSetaRecebendo4X = new Rectangle(mCabecalhoRecebendo4X.Width - lado - E4X(7), (altura - 1 - lado) / 2, lado, lado);
                PreencherArredondado4X(g, mAreaSetaRecebendo4X, E4X(6), V4X_FUNDO_GRUPO);
                DesenharSeta4X(g, mAreaSetaRecebendo4X, Seta4X.Direita, LANLENOR.Class.Tema4X.Acento);
                int x = E4X(14);
                // EscreverTexto4X returns the width it drew, so x moves past the title plus a
                // 9-pixel gap before the count badge is placed.
                x += EscreverTexto4X(g, tabRecebendo.Text, mFonteAba4X, LANLENOR.Class.Tema4X.Texto, x, 0, mAreaSetaRecebendo4X.Left - x, altura - 1) + E4X(9);
                DesenharContagem4X(g, TextoContagemRecebendo4X(), x, altura / 2, V4X_ACENTO_CLARO, LANLENOR.Class.Tema4X.Acento);
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharCabecalhoRecebendo4X");
            }
        }

        private void DesenharAvisoSimulada4X(object sender, PaintEventArgs e)
        {
            try
            {
                int altura = mAvisoSimulada4X.Height;
                using (Pen caneta = new Pen(V4X_BORDA_AVISO))
                {
                    e.Graphics.DrawLine(caneta, 0, altura - 1, mAvisoSimulada4X.Width, altura - 1);
                }
                // The icon is centred in the height minus the 1-pixel border line drawn above it.
                e.Graphics.DrawImage(mIconeAlerta4X, E4X(14), (altura - 1 - mIconeAlerta4X.Height) / 2, mIconeAlerta4X.Width, mIconeAlerta4X.Height);
                // The message width leaves out the close button's reserved right margin so the
                // text never runs under it.
                EscreverTexto4X(e.Graphics, Texto4X("medicaoSimulada"), mFontePequena4X, V4X_TEXTO_AVISO, E4X(38), 0, mAvisoSimulada4X.Width - E4X(38) - mFecharSimulada4X.ReservaDireita, altura - 1);
                mFecharSimulada4X.Desenhar(e.Graphics);
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharAvisoSimulada4X");
            }
        }

        private void DesenharFaixaFiltros4X(object sender, PaintEventArgs e)
        {
            try
            {
                DesenharLinhaDeBaixo4X(sender, e);
                // The magnifier background is highlighted only while the filter panel is visible;
                // the icon is always drawn centred in mAreaLupa4X.
                if (pnlFiltroRecebendo.Visible)
                    PreencherArredondado4X(e.Graphics, mAreaLupa4X, E4X(6), V4X_ACENTO_CLARO);
                e.Graphics.DrawImage(mIconeLupaRecebendo4X,
                    mAreaLupa4X.Left + (mAreaLupa4X.Width - mIconeLupaRecebendo4X.Width) / 2,
                    mAreaLupa4X.Top + (mAreaLupa4X.Height - mIconeLupaRecebendo4X.Height) / 2,
                    mIconeLupaRecebendo4X.Width, mIconeLupaRecebendo4X.Height);
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharFaixaFiltros4X");
            }
        }

        private void DesenharTira4X(object sender, PaintEventArgs e)
        {
            try
            {
                Graphics g = e.Graphics;
                int largura = mTira4X.Width;
                int lado = E4X(26);
                Rectangle areaSeta = new Rectangle((largura - lado) / 2, E4X(5), lado, lado);
                PreencherArredondado4X(g, areaSeta, E4X(6), V4X_ACENTO_CLARO);
                DesenharSeta4X(g, areaSeta, Seta4X.Esquerda, LANLENOR.Class.Tema4X.Acento);
                int y = areaSeta.Bottom + E4X(14);
                // The status dot is green only when something was arriving and at least one packet
                // timestamp exists; otherwise it uses the border colour.
                bool chegando = mChegandoAntes4X.Length > 0 && _ultimoPacoteUtc.HasValue;
                DesenharPonto4X(g, largura / 2, y, E4X(8), chegando ? V4X_OK : LANLENOR.Class.Tema4X.Borda);
                y += E4X(14);
                // EscreverVertical4X returns the y just below the rotated title, and the count
                // badge starts 16 scaled pixels further down.
                y = EscreverVertical4X(g, tabRecebendo.Text, mFonteNegrito4X, LANLENOR.Class.Tema4X.Texto, y, Rectangle.Empty) + E4X(16);
                string contagem = TextoContagemRecebendo4X();
                SizeF tamanho = g.MeasureString(contagem, mFonteCodigoNegrito4X);
                // The text is rotated, so the badge height comes from the measured text width plus
                // 8, while the badge width is fixed at 20.
                int alturaSelo = (int)Math.Ceiling((double)tamanho.Width) + E4X(8);
                int larguraSelo = E4X(20);
                Rectangle selo = new Rectangle((largura - larguraSelo) / 2, y, larguraSelo, alturaSelo);
                // The badge is skipped entirely if it would extend past the bottom of the strip.
                if (selo.Bottom < mTira4X.Height)
                {
                    PreencherArredondado4X(g, selo, larguraSelo / 2, V4X_ACENTO_CLARO);
                    EscreverVertical4X(g, contagem, mFonteCodigoNegrito4X, LANLENOR.Class.Tema4X.Acento, y + E4X(4), selo);
                }
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.DesenharTira4X");
            }
        }

        /// <summary>
        /// Draws rotated text centred across either the whole strip (when dentro is
        /// Rectangle.Empty) or the given rectangle. It returns y plus the measured text length plus
        /// 2, and restores the previous rendering hint afterwards.
        /// </summary>
        private int EscreverVertical4X(Graphics g, string texto, Font fonte, Color cor, int y, Rectangle dentro)
        {
            using (StringFormat formato = new StringFormat(StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap))
            using (SolidBrush pincel = new SolidBrush(cor))
            {
                formato.LineAlignment = StringAlignment.Center;
                TextRenderingHint dicaAnterior = g.TextRenderingHint;
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                SizeF tamanho = g.MeasureString(texto, fonte);
                int largura = dentro == Rectangle.Empty ? mTira4X.Width : dentro.Width;
                int esquerda = dentro == Rectangle.Empty ? 0 : dentro.Left;
                int altura = (int)Math.Ceiling((double)tamanho.Width) + E4X(2);
                g.DrawString(texto, fonte, pincel, new RectangleF(esquerda, y, largura, altura), formato);
                g.TextRenderingHint = dicaAnterior;
                return y + altura;
            }
        }

        /// <summary>
        /// Reapplies the translated search hint and the strip tooltip, recounts, and repaints the
        /// notice and the grid so they pick up the new texts.
        /// </summary>
        private void AtualizarTextosRecebendo4X()
        {
            AplicarDica4X(txt_frmConfiguracaoReader_buscarRecebendo, "buscarRecebendo");
            mDica4X.SetToolTip(mTira4X, Texto4X("abrirRecebendo"));
            AtualizarContagensRecebendo4X();
            mAvisoSimulada4X.Invalidate();
            dgvRecebendo.Invalidate();
        }

        // ------------------------------------------------------------------
        // Dados de cadastro do aparelho conectado, no cartão do cabeçalho
        // ------------------------------------------------------------------

        private void LigarVinculo4X()
        {
            mFontePequenaNegrito4X = this.Guardar4X(new Font("Segoe UI Semibold", 8.25f, FontStyle.Regular, GraphicsUnit.Point));
            VinculoDispositivo.Mudou += AoMudarVinculo4X;
            // Unsubscribing on FormClosed stops Mudou from invoking this handler on a closed form.
            FormClosed += (s, e) => VinculoDispositivo.Mudou -= AoMudarVinculo4X;
            CarregarVinculo4X();
        }

        private void AoMudarVinculo4X(object sender, EventArgs e)
        {
            ExecutarAcabamento4X(CarregarVinculo4X, "CarregarVinculo4X");
        }

        private void CarregarVinculo4X()
        {
            // Each load takes a new generation number. The device id is copied so the background
            // query uses the id current at call time.
            int geracao = ++mGeracaoVinculo4X;
            long deviceId = _deviceId;
            Task.Run(() =>
            {
                try
                {
                    VinculoDispositivo vinculo = VinculoDispositivo.Consultar(deviceId);
                    // Results are posted to the UI thread only while the screen is active and has
                    // a window handle.
                    if (TelaAtiva && IsHandleCreated)
                        BeginInvoke(new Action(() => MostrarVinculo4X(vinculo, geracao)));
                }
                catch (InvalidOperationException ex)
                {
                    LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.CarregarVinculo4X.Fechando");
                }
                catch (Exception ex)
                {
                    LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.CarregarVinculo4X");
                }
            });
        }

        private void MostrarVinculo4X(VinculoDispositivo vinculo, int geracao)
        {
            // Stale results are dropped. If loads 3 and 4 overlap and load 3 finishes last, 3 !=
            // 4, so its data is ignored.
            if (!TelaAtiva || geracao != mGeracaoVinculo4X) return;
            mVinculo4X = vinculo;
            AtualizarTextosVinculo4X();
        }

        private void AtualizarTextosVinculo4X()
        {
            // With no registration the list stays empty, so the tooltip is blank and
            // DesenharVinculo4X draws nothing. The order of the eight entries matters to the
            // two-row layout, which places entries 0-3 on the top row and 4-7 on the bottom row.
            mDadosVinculo4X.Clear();
            if (mVinculo4X != null)
            {
                AcrescentarVinculo4X("label7", "vinculoTipo", NumeroComNome4X(mVinculo4X.TipoDispositivo, "frmCadastroNovoDispositivo_txtTipoDispositivo_Text"));
                AcrescentarVinculo4X("label10", "vinculoModelo", NumeroComNome4X(mVinculo4X.ModeloDispositivo, "frmCadastroNovoDispositivo_txtModeloDispositivo_Text"));
                AcrescentarVinculo4X("label30", "vinculoVersao", mVinculo4X.VersaoProduto);
                AcrescentarVinculo4X("label25", "vinculoCodigo", mVinculo4X.CodigoProduto);
                AcrescentarVinculo4X("label26", "vinculoEspessura", Numero4X(mVinculo4X.EspessuraMaximaMm));
                AcrescentarVinculo4X("label31", "vinculoSerie", mVinculo4X.NumeroSerie);
                AcrescentarVinculo4X("label27", "vinculoDesgasteMm", Numero4X(mVinculo4X.DesgasteMaximoMm));
                AcrescentarVinculo4X("label28", "vinculoDesgastePerc", Numero4X(mVinculo4X.DesgasteMaximoPercentual));
            }
            mDica4X.SetToolTip(mCartaoCabecalho4X, DicaVinculo4X());
            mCartaoCabecalho4X.Invalidate();
        }

        private void AcrescentarVinculo4X(string rotuloDoRegistro, string chaveCurta, string valor)
        {
            DadoVinculo4X dado = new DadoVinculo4X();
            // Full labels reuse the registration form's translation keys, for example
            // "frmCadastroNovoDispositivo_label7_Text".
            dado.Rotulo = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_" + rotuloDoRegistro + "_Text");
            dado.Curto = Texto4X(chaveCurta);
            // Missing values show an en dash; AcrescentarCopiasVinculo4X relies on that dash to
            // skip them.
            dado.Valor = string.IsNullOrEmpty(valor) ? "–" : valor;
            mDadosVinculo4X.Add(dado);
        }

        private static string NumeroComNome4X(int? numero, string chaveDoUm)
        {
            if (!numero.HasValue) return string.Empty;
            // Every "1" in the translated text is replaced by the number, so "Tipo 1" with number
            // 3 becomes "Tipo 3".
            return LANLENOR.Class.LanguageManager.T(chaveDoUm).Replace("1", numero.Value.ToString(CultureInfo.InvariantCulture));
        }

        private static string Numero4X(decimal? valor)
        {
            if (!valor.HasValue) return string.Empty;
            // Two decimals in the current culture: 12.5 becomes "12.50" under en-US or "12,50"
            // under pt-BR.
            return valor.Value.ToString("N2", CultureInfo.CurrentCulture);
        }

        private string DicaVinculo4X()
        {
            StringBuilder texto = new StringBuilder();
            foreach (DadoVinculo4X dado in mDadosVinculo4X)
            {
                // One "label: value" line per entry, with no trailing newline.
                if (texto.Length > 0) texto.AppendLine();
                texto.Append(dado.Rotulo).Append(": ").Append(dado.Valor);
            }
            return texto.ToString();
        }

        private void AcrescentarCopiasVinculo4X()
        {
            foreach (DadoVinculo4X dado in mDadosVinculo4X)
            {
                if (dado.Valor == "–") continue;
                string valor = dado.Valor;
                // The translated pattern receives the label as {0} and the value as {1}. Each item
                // captures its own value for copying.
                mMenuCopiar4X.Items.Add(string.Format(CultureInfo.CurrentCulture, Texto4X("copiar"), dado.Rotulo, valor), null, (s, e) => CopiarTexto4X(valor));
            }
        }

        private int DesenharSeloNaLinhaDoNome4X(Graphics g, int x, int meia, int limite)
        {
            string texto = Texto4X("dadosSimulados");
            // The 26 extra pixels cover the dot area (17) plus right padding. A return of 0 tells
            // the caller that nothing was drawn.
            int largura = MedirTexto4X(g, texto, mFontePequenaNegrito4X).Width + E4X(26);
            if (x + largura > limite) return 0;
            int altura = E4X(18);
            Rectangle selo = new Rectangle(x, meia - E4X(11) - altura / 2 + E4X(1), largura, altura);
            PreencherArredondado4X(g, selo, altura / 2, Color.FromArgb(255, 241, 204));
            DesenharPonto4X(g, selo.Left + E4X(10), selo.Top + altura / 2, E4X(6), V4X_TEXTO_AVISO);
            TextRenderer.DrawText(g, texto, mFontePequenaNegrito4X,
                new Rectangle(selo.Left + E4X(17), selo.Top, selo.Width - E4X(17), selo.Height),
                V4X_TEXTO_AVISO,
                TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            return largura;
        }

        /// <summary>
        /// Tries, in order, one row with full labels, then two rows of four with full labels, then
        /// two rows with short labels for 8, 6, 4 and 2 entries. If even two entries do not fit,
        /// nothing is drawn.
        /// </summary>
        private void DesenharVinculo4X(Graphics g, int inicio, int limite)
        {
            if (mDadosVinculo4X.Count == 0) return;
            int xLinha = inicio + E4X(16);
            int x = xLinha + E4X(16);
            int espaco = limite - x;
            if (DesenharVinculoEmUmaLinha4X(g, xLinha, x, espaco)) return;
            if (DesenharVinculoEmDuasLinhas4X(g, xLinha, x, espaco, 8, false)) return;
            // With fewer entries, only the first n are shown. For n = 6 there are 3 columns using
            // entries 0-2 and 3-5, and the last two are dropped.
            for (int n = 8; n >= 2; n -= 2)
            {
                if (DesenharVinculoEmDuasLinhas4X(g, xLinha, x, espaco, n, true)) break;
            }
        }

        private void DesenharLinhaDoVinculo4X(Graphics g, int x)
        {
            using (Pen caneta = new Pen(LANLENOR.Class.Tema4X.Separador))
            {
                g.DrawLine(caneta, x, E4X(12), x, mCartaoCabecalho4X.Height - E4X(12));
            }
        }

        private bool DesenharVinculoEmUmaLinha4X(Graphics g, int xLinha, int x, int espaco)
        {
            int entreColunas = E4X(V4X_VINCULO_ENTRE_COLUNAS);
            int[] larguras = new int[mDadosVinculo4X.Count];
            // Starting at minus one gap counts gaps only between columns. Three 50-pixel columns
            // with 10-pixel gaps total 170.
            int total = -entreColunas;
            for (int i = 0; i < larguras.Length; i++)
            {
                // Each column is as wide as the wider of its label and its value, plus 2.
                larguras[i] = Math.Max(MedirTexto4X(g, mDadosVinculo4X[i].Rotulo, mFontePequena4X).Width,
                                       MedirTexto4X(g, mDadosVinculo4X[i].Valor, mFonteNegrito4X).Width) + E4X(2);
                total += larguras[i] + entreColunas;
            }
            if (total > espaco) return false;
            DesenharLinhaDoVinculo4X(g, xLinha);
            int meio = mCartaoCabecalho4X.Height / 2;
            for (int i = 0; i < larguras.Length; i++)
            {
                EscreverTexto4X(g, mDadosVinculo4X[i].Rotulo, mFontePequena4X, LANLENOR.Class.Tema4X.Texto3, x, meio - E4X(20), larguras[i], E4X(18));
                EscreverTexto4X(g, mDadosVinculo4X[i].Valor, mFonteNegrito4X, LANLENOR.Class.Tema4X.Texto, x, meio, larguras[i], E4X(19));
                x += larguras[i] + entreColunas;
            }
            return true;
        }

        private bool DesenharVinculoEmDuasLinhas4X(Graphics g, int xLinha, int x, int espaco, int n, bool curto)
        {
            int colunas = n / 2;
            int entreColunas = E4X(V4X_VINCULO_ENTRE_COLUNAS);
            int entreRotuloValor = E4X(6);
            int[] larguras = new int[colunas];
            int total = -entreColunas;
            for (int coluna = 0; coluna < colunas; coluna++)
            {
                for (int linha = 0; linha < 2; linha++)
                {
                    DadoVinculo4X dado = mDadosVinculo4X[linha * colunas + coluna];
                    // A cell needs its label, a 6-pixel gap, its value and 2 spare pixels; the
                    // column takes the wider of its two rows.
                    int largura = MedirTexto4X(g, curto ? dado.Curto : dado.Rotulo, mFontePequena4X).Width + entreRotuloValor
                                  + MedirTexto4X(g, dado.Valor, mFonteNegrito4X).Width + E4X(2);
                    larguras[coluna] = Math.Max(larguras[coluna], largura);
                }
                total += larguras[coluna] + entreColunas;
            }
            if (total > espaco) return false;
            DesenharLinhaDoVinculo4X(g, xLinha);
            int meio = mCartaoCabecalho4X.Height / 2;
            for (int coluna = 0; coluna < colunas; coluna++)
            {
                for (int linha = 0; linha < 2; linha++)
                {
                    DadoVinculo4X dado = mDadosVinculo4X[linha * colunas + coluna];
                    int y = linha == 0 ? meio - E4X(20) : meio;
                    // The value starts right after the label's actual drawn width, not after the
                    // column's widest label.
                    int larguraRotulo = EscreverTexto4X(g, curto ? dado.Curto : dado.Rotulo, mFontePequena4X, LANLENOR.Class.Tema4X.Texto3, x, y, larguras[coluna], E4X(19));
                    EscreverTexto4X(g, dado.Valor, mFonteNegrito4X, LANLENOR.Class.Tema4X.Texto, x + larguraRotulo + entreRotuloValor, y, larguras[coluna] - larguraRotulo - entreRotuloValor, E4X(19));
                }
                x += larguras[coluna] + entreColunas;
            }
            return true;
        }

        // ------------------------------------------------------------------
        // Avisos temporários e aviso de medição simulada
        // ------------------------------------------------------------------

        private void LigarAvisos4X()
        {
            // The notices read the busy flag through the lambda. Any change in the packet text box
            // counts as the device having answered.
            mAvisos4X = this.Guardar4X(new LANLENOR.Class.AvisosTemporarios4X(lblAviso, V4X_TIPOS_AVISO, () => _ocupado));
            txtPacotes.TextChanged += (s, e) => ExecutarAcabamento4X(mAvisos4X.AparelhoRespondeu, "AparelhoRespondeu");
            // While the pointer is over the close button, the tooltip shows the close text;
            // otherwise it shows the current notice text.
            mFecharAviso4X = this.Guardar4X(new LANLENOR.Class.BotaoFecharAviso4X(mFaixaAviso4X, mEscala4X, V4X_TEXTO_AVISO, V4X_FUNDO_AVISO,
                AreaDoAviso4X,
                mAvisos4X.FecharPeloUsuario,
                sobre => mDica4X.SetToolTip(mFaixaAviso4X, sobre ? TextoFecharAviso4X() : lblAviso.Text.Trim())));
        }

        private void LigarAvisoSimulada4X()
        {
            mFecharSimulada4X = this.Guardar4X(new LANLENOR.Class.BotaoFecharAviso4X(mAvisoSimulada4X, mEscala4X, V4X_TEXTO_AVISO, V4X_FUNDO_AVISO,
                () => new Rectangle(0, 0, mAvisoSimulada4X.Width, mAvisoSimulada4X.Height - 1),
                FecharSimulada4X,
                sobre => mDica4X.SetToolTip(mAvisoSimulada4X, sobre ? TextoFecharAviso4X() : string.Empty)));
        }

        private static string TextoFecharAviso4X()
        {
            return LANLENOR.Class.LanguageManager.T("ConfigDispositivo_FecharAviso");
        }

        private Rectangle AreaDoAviso4X()
        {
            int topo = E4X(8);
            return new Rectangle(0, topo, mFaixaAviso4X.Width - 1, mFaixaAviso4X.Height - topo - 1);
        }

        private void FecharSimulada4X()
        {
            // The dismissal lasts only while the origin stays simulated; MostrarSimulada4X clears
            // it once the origin is real.
            mSimuladaFechada4X = true;
            ExecutarAcabamento4X(AtualizarAvisoSimulada4X, "AtualizarAvisoSimulada4X");
        }

        private bool MostrarSimulada4X()
        {
            // Resetting here makes the notice reappear the next time simulated data starts.
            if (!mOrigemSimulada4X) mSimuladaFechada4X = false;
            return mOrigemSimulada4X && !mSimuladaFechada4X;
        }

        // ------------------------------------------------------------------
        // Saída com alterações pendentes
        // ------------------------------------------------------------------

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The prompt appears only when the 4X visual is applied, no earlier handler has
            // cancelled, and the close reason is not a system or programmatic exit. Cancelling
            // returns before the base call, so FormClosing subscribers are not raised.
            if (mVisual4XAplicado && !e.Cancel && PerguntaAoSair4X(e.CloseReason) && !ConfirmarSaida4X())
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Windows shutdown, Task Manager and Application.Exit close without asking; every other
        /// reason asks.
        /// </summary>
        private static bool PerguntaAoSair4X(CloseReason motivo)
        {
            switch (motivo)
            {
                case CloseReason.WindowsShutDown:
                case CloseReason.TaskManagerClosing:
                case CloseReason.ApplicationExitCall:
                    return false;
                default:
                    return true;
            }
        }

        private bool ConfirmarSaida4X()
        {
            try
            {
                if (_gridParametros == null || _catalogo == null) return true;
                // Ends an in-progress cell edit so the edit is counted by ObterAlteracoes.
                if (dgvParametros.IsCurrentCellInEditMode) dgvParametros.EndEdit();
                int naoEnviadas = _gridParametros.ObterAlteracoes().Count;
                bool naoGravados = _gridParametros.TemEnviadosNaoGravados();
                // With nothing unsent and nothing sent but unsaved, the form closes silently.
                if (naoEnviadas == 0 && !naoGravados) return true;

                string mensagem = string.Empty;
                if (naoEnviadas > 0)
                    mensagem += TextoPlural4X("sairNaoEnviadaUma", "sairNaoEnviadas", naoEnviadas) + Environment.NewLine + Environment.NewLine;
                if (naoGravados)
                    mensagem += Texto4X("sairNaoGravados") + Environment.NewLine + Environment.NewLine;
                mensagem += Texto4X("sairPergunta");

                // "No" is the default button, so pressing Enter keeps the form open.
                return MessageBox.Show(this, mensagem, LANLENOR.Class.LanguageManager.T("ConfigDispositivo_Confirmar_Titulo"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmConfiguracaoReader.ConfirmarSaida4X");
                // On any error the close is allowed rather than trapping the user.
                return true;
            }
        }
    }
}
