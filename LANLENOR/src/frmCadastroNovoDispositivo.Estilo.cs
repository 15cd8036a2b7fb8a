/*
 * Styles and lays out the device-registration data sheet. It builds a card header whose title,
 * subtitle and badge are recomputed from the text boxes each time it is invalidated. It hides the
 * designer controls on tabPage1 and places a chosen set of boxes in three rows, using the wide
 * arrangement only when its first row fits. The TabControl is stretched past its host panel by its
 * own margins, so only its display area shows. Layout reruns on resize and on code changes, behind
 * a reentrancy flag, while painting draws the field labels and a coloured border on the
 * real-thickness box; thickness edits go through DefinirEspessuraReal, and mAtualizandoFicha4X
 * keeps programmatic writes from being read back as typing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo
    {
        /// <summary>
        /// The header reads its text through delegates, so Invalidate is what makes a changed
        /// record show up there before devices and the bar are refreshed.
        /// </summary>
        private void AoMudarRegistro4X()
        {
            mCabecalhoFicha4X.Invalidate();
            ReclassificarDispositivos4X();
            AtualizarBarra4X();
        }

        /// <summary>
        /// The language event can still arrive once the form is disposed; the check skips the
        /// refresh then, and the refresh runs through mCasca4X.Executar under a label naming this
        /// handler.
        /// </summary>
        private void AoTrocarIdioma4X(object sender, EventArgs e)
        {
            if (!IsDisposed)
            {
                mCasca4X.Executar(AtualizarTextos4X, "AoTrocarIdioma4X");
            }
        }

        /// <summary>
        /// Re-reads every localized text: each toolbar item's tooltip is copied from its own Text,
        /// the total and section texts are rebuilt, and the root is invalidated.
        /// </summary>
        private void AtualizarTextos4X()
        {
            AtualizarTituloJanela4X();
            mBarra4X.TextoCarregado(Texto4X("carregado"));
            tsbFolha4X.ToolTipText = Texto4X("folhaInstalacao");
            foreach (ToolStripItem item in new ToolStripItem[] { tsbSair, tsbAdicinar, tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido, tsbAtualizaGrid, tsbClearUpload, tsbResultados })
            {
                item.ToolTipText = item.Text;
            }
            // Calling the total handler directly with empty arguments rebuilds the total text in
            // the new language without any change of count.
            AoMudarTotal4X(this, EventArgs.Empty);
            AtualizarTextosFicha4X();
            AtualizarTextosPeca4X();
            AtualizarTextosDispositivos4X();
            AtualizarTextosEntradas4X();
            AtualizarTextosConversa4X();
            AtualizarBarra4X();
            // Invalidate(true) reaches child controls too, so PintarRotulosFicha4X repaints the
            // field labels through Texto4X in the new language.
            mRaiz4X.Invalidate(true);
        }

        /// <summary>
        /// A count of exactly 1 uses "umaSonda" and any other count, zero included, uses
        /// "variosSondas"; with 3 probes the title becomes the "titulo" text, " · ", then the
        /// plural text formatted with 3.
        /// </summary>
        private void AtualizarTituloJanela4X()
        {
            string titulo = Texto4X("titulo");
            if (mQuadro4X.PecaAtual != null)
            {
                titulo += " · " + Texto4X(
                    mQuadro4X.PecaAtual.Sondas.Count == 1 ? "umaSonda" : "variosSondas",
                    mQuadro4X.PecaAtual.Sondas.Count);
            }

            Text = titulo;
        }

        private void CriarFicha4X()
        {
            // The header gets delegates rather than strings, so the title, subtitle and badge
            // always reflect the boxes' current contents when it paints.
            mCabecalhoFicha4X = new CabecalhoCartao4X(mEstilo4X, mDica4X, "dispositivo");
            mCabecalhoFicha4X.Name = "cabecalhoFicha4X";
            // A blank or whitespace-only probe name falls back to the "semSonda" text, and a
            // non-blank one is shown trimmed.
            mCabecalhoFicha4X.Titulo = delegate { return txtNomeSonda.Text.Trim().Length > 0 ? txtNomeSonda.Text.Trim() : Texto4X("semSonda"); };
            mCabecalhoFicha4X.Subtitulo = SubtituloFicha4X;
            mCabecalhoFicha4X.Selo = SeloFicha4X;
            // SeloOk is true as soon as the device ID box holds any non-whitespace text.
            mCabecalhoFicha4X.SeloOk = delegate { return txtIdDispositivo.Text.Trim().Length > 0; };

            // O host recorta o bloco de campos, que continua hospedado no TabControl.
            mHostFicha4X = Estilo4X.NovoPainel("pnlHostFicha4X", Tema4X.Fundo, DockStyle.Fill);
            // The fill host is added before the header, so both share the card and RecortarFicha4X
            // later fits the TabControl to the host's client size.
            mCartaoFicha4X.Controls.Add(mHostFicha4X);
            mCartaoFicha4X.Controls.Add(mCabecalhoFicha4X);
        }

        private string SubtituloFicha4X()
        {
            // A blank record ID gives the "new record" text, otherwise the ID is formatted in; the
            // second part depends only on whether a current piece is open.
            string id = txtIdRegistro.Text.Trim();
            return (id.Length > 0 ? Texto4X("registroMinusculo", id) : Texto4X("registroNovoMinusculo"))
                + " · " + Texto4X(mQuadro4X.PecaAtual != null ? "abertoPelo4XCad" : "abertoPeloMenu");
        }

        private string SeloFicha4X()
        {
            // With no device ID the badge is just "semDispositivo"; otherwise it is "pareado · ",
            // then the alias or, if that is empty, the ID, then " · " and the input text only when
            // that is non-empty.
            string id = txtIdDispositivo.Text.Trim();
            if (id.Length == 0)
            {
                return Texto4X("semDispositivo");
            }

            string apelido = ApelidoDoDispositivo4X(id);
            string entrada = TextoDaEntrada4X(id, mEntrada4X);
            return Texto4X("pareado") + " · " + (apelido.Length > 0 ? apelido : id) + (entrada.Length > 0 ? " · " + entrada : string.Empty);
        }

        private void MedirOrelhasFicha4X()
        {
            // Anchoring only Top|Left stops the TabControl from resizing with its parent, leaving
            // its bounds to RecortarFicha4X.
            tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            // The margins are the gaps between the TabControl's outer bounds and its
            // DisplayRectangle, that is, the tab strip and borders on each side.
            Rectangle area = tabControl1.DisplayRectangle;
            mOrelhasFicha4X = new Padding(
                area.Left,
                area.Top,
                tabControl1.Width - area.Right,
                tabControl1.Height - area.Bottom);
            // This uses mHostFicha4X, so it must run after CriarFicha4X; both handlers recut the
            // control whenever the host resizes or the tab handle is recreated.
            mHostFicha4X.Resize += delegate { RecortarFicha4X(); };
            tabControl1.HandleCreated += delegate { RecortarFicha4X(); };
        }

        private void RecortarFicha4X()
        {
            Size area = mHostFicha4X.ClientSize;
            // A zero or negative client size (for example while minimized) would give the
            // TabControl a meaningless size, so the cut is skipped.
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }

            // Negative offsets push the tab strip and borders outside the host: with margins 4,
            // 24, 4, 4 and a host of 800x500, the bounds become (-4, -24, 808, 528), so the
            // display area exactly covers the host.
            tabControl1.Bounds = new Rectangle(
                -mOrelhasFicha4X.Left,
                -mOrelhasFicha4X.Top,
                area.Width + mOrelhasFicha4X.Horizontal,
                area.Height + mOrelhasFicha4X.Vertical);
        }

        private void EstilizarFicha4X()
        {
            // O TabControl "pinta" sua área de exibição com a cor de cada aba.
            // A aba segue o fundo da janela.
            tabPage1.UseVisualStyleBackColor = false;
            // A non-visual-style back color is needed for BackColor to be honoured, so the page
            // matches the window background.
            tabPage1.BackColor = Tema4X.Fundo;
            tabPage1.Padding = Padding.Empty;
            tabPage1.AutoScroll = false;
            Estilo4X.AtivarBufferDuplo(tabPage1);

            // Every designer control is hidden; only boxes and buttons passed through Campo4X
            // become visible again, and the captions are painted instead of shown as labels.
            foreach (Control controle in tabPage1.Controls)
            {
                controle.Visible = false;
                // Top|Left anchoring keeps WinForms anchoring from moving controls that
                // DisporFicha4X places by hand.
                controle.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            }

            // The nominal box is read-only and out of the tab order, while the real box is
            // editable and limited to 12 characters.
            txtEspessuraNominal4X = NovaCaixa4X("txtEspessuraNominal4X", true);
            txtEspessuraReal4X = NovaCaixa4X("txtEspessuraReal4X", false);
            txtEspessuraReal4X.MaxLength = 12;

            // The frame must exist before any Campo4X call, because each one registers its box
            // with it.
            mMolduraFicha4X = mEstilo4X.Guardar(new MolduraCampos4X(tabPage1, mEstilo4X.Escala));
            CampoFicha4X arquivo = Campo4X(txtIdArquivo, "arquivo", null, Copiar4X(txtIdArquivo));
            CampoFicha4X modelo = Campo4X(txtIdModelo, "modelo", null, Copiar4X(txtIdModelo));
            CampoFicha4X sonda = Campo4X(txtIdSonda, "sonda", null, Copiar4X(txtIdSonda));
            CampoFicha4X tipo = Campo4X(txtTipoDispositivo, "tipoDispositivo", null, CriarLupaTipo4X());
            CampoFicha4X modeloDispositivo = Campo4X(txtModeloDispositivo, "modeloDispositivo", null, CriarLupaModelo4X());
            CampoFicha4X calibracao = CriarCampoCalibracao4X();
            CampoFicha4X versao = Campo4X(txtVersionProducto, "versao", null, null);
            CampoFicha4X serie = Campo4X(txtNumeroSerie, "serie", null, null);
            CampoFicha4X dispositivo = Campo4X(txtIdDispositivo, "dispositivo", null, Copiar4X(txtIdDispositivo));
            CampoFicha4X ordem = Campo4X(txtOrdemCompra, "ordemCompra", null, btnOpenFrmOrdemCompra);
            CampoFicha4X produto = Campo4X(txtCodigoProduto, "codigoProduto", null, btnOpenFrmProdOrdemCompra);
            CampoFicha4X comentario = Campo4X(txtComentario, "comentario", null, null);
            CampoFicha4X nominal = Campo4X(txtEspessuraNominal4X, "nominal", "mm", null);
            CampoFicha4X real = Campo4X(txtEspessuraReal4X, "realCampo", "mm", null);
            CampoFicha4X desgaste = Campo4X(txtDegasteMaximoMM, "desgasteMax", "mm", null);
            CampoFicha4X desgastePerc = Campo4X(txtDegasteMaximoPerc, "emPercentual", "%", null);
            CampoFicha4X minima = Campo4X(txtEspessuraMinima, "minimaCampo", "mm", null);
            CampoFicha4X perfil = CriarCampoPerfilAlerta4X();
            // The same ID width is used for the three fixed ID columns of the wide first row.
            int larguraId = LarguraDoId4X();

            // Fixo4X gives a fixed width and Peso4X a weighted share of what is left with a
            // minimum; each arrangement has three rows, matching the three row heights reserved in
            // DisporFicha4X.
            mArranjoLargo4X = new[]
            {
                Linha4X(Fixo4X(arquivo, larguraId), Fixo4X(modelo, larguraId), Fixo4X(sonda, larguraId), Peso4X(dispositivo, 1.0, 120)),
                Linha4X(Peso4X(tipo, 1.0, 104), Peso4X(modeloDispositivo, 1.0, 104), Peso4X(ordem, 1.7, 130), Peso4X(produto, 1.6, 130), Peso4X(versao, 0.6, 64), Peso4X(serie, 0.7, 72), Fixo4X(calibracao, 200)),
                Linha4X(Fixo4X(nominal, 84), Fixo4X(real, 84), Fixo4X(desgaste, 88), Fixo4X(desgastePerc, 72), Fixo4X(minima, 84), Fixo4X(perfil, 150), Peso4X(comentario, 1.0, 84))
            };
            mArranjoEstreito4X = new[]
            {
                Linha4X(Peso4X(arquivo, 1.0, 118), Peso4X(modelo, 1.0, 118), Peso4X(sonda, 1.0, 118), Fixo4X(dispositivo, 130)),
                Linha4X(Peso4X(tipo, 1.0, 96), Peso4X(modeloDispositivo, 1.0, 96), Peso4X(ordem, 1.3, 84), Peso4X(produto, 1.3, 84), Peso4X(versao, 0.7, 64), Peso4X(serie, 0.7, 64), Fixo4X(calibracao, 170)),
                Linha4X(Fixo4X(nominal, 84), Fixo4X(real, 84), Fixo4X(desgaste, 88), Fixo4X(desgastePerc, 72), Fixo4X(minima, 84), Fixo4X(perfil, 130), Peso4X(comentario, 1.0, 84))
            };
            // The narrow arrangement is only a starting value; DisporFicha4X chooses between the
            // two on every layout pass.
            mArranjoAtual4X = mArranjoEstreito4X;

            mMolduraFicha4X.DefinirPilula(txtOrdemCompra, txtIdOrdemCompra, mEstilo4X.FonteCodigo);
            mMolduraFicha4X.DefinirPilula(txtCodigoProduto, txtIdProduto, mEstilo4X.FonteCodigo);

            // Tipo e modelo são códigos sem caixa própria: a pílula dos dois.
            foreach (TextBox codigo in new[] { txtIdTipoDispositivo, txtIdModeloDispositivo })
            {
                // The type and model codes are display-only, so they are read-only and skipped by
                // Tab.
                codigo.ReadOnly = true;
                codigo.TabStop = false;
            }

            mMolduraFicha4X.DefinirPilula(txtTipoDispositivo, txtIdTipoDispositivo, mEstilo4X.FonteCodigo);
            mMolduraFicha4X.DefinirPilula(txtModeloDispositivo, txtIdModeloDispositivo, mEstilo4X.FonteCodigo);
            // Any code shown in a pill can change the field's look, so every code change reruns
            // the layout.
            txtIdTipoDispositivo.TextChanged += delegate { DisporFicha4X(); };
            txtIdModeloDispositivo.TextChanged += delegate { DisporFicha4X(); };

            foreach (TextBox caixa in new[] { txtTipoDispositivo, txtModeloDispositivo, txtOrdemCompra, txtCodigoProduto })
            {
                // Each of these four boxes gets a Reticencias4X bound to the shared tooltip,
                // registered through mEstilo4X.Guardar.
                mEstilo4X.Guardar(new Reticencias4X(caixa, mDica4X));
            }

            // Códigos pedem a mesma fonte mono do rodapé: i maiúsculo e l
            // minúsculo viravam a mesma barrinha.
            foreach (TextBox codigo in new[] { txtIdArquivo, txtIdModelo, txtIdSonda, txtIdDispositivo, txtOrdemCompra, txtCodigoProduto })
            {
                codigo.Tag = "keep-font";
                codigo.Font = mEstilo4X.FonteCodigo;
            }

            txtIdOrdemCompra.TextChanged += delegate { DisporFicha4X(); };
            txtIdProduto.TextChanged += delegate { DisporFicha4X(); };

            // Em uma linha só, o campo precisa caber o texto.
            txtComentario.Multiline = false;
            txtComentario.ScrollBars = ScrollBars.None;
            // As a single-line box the comment may be cut off, so its full text is mirrored into
            // the tooltip on every change.
            txtComentario.TextChanged += delegate { mDica4X.SetToolTip(txtComentario, txtComentario.Text); };

            AplicarIconesFicha4X();
            LigarFicha4X();

            // Captions are drawn by the paint handler, and every resize of the page reruns the
            // layout; the final call gives the first layout.
            tabPage1.Paint += PintarRotulosFicha4X;
            tabPage1.Resize += delegate { DisporFicha4X(); };
            DisporFicha4X();
        }

        private int LarguraDoId4X()
        {
            // A scale of zero or below is treated as 1 so the division cannot fail.
            float escala = mEstilo4X.Escala > 0 ? mEstilo4X.Escala : 1;
            // The width of 32 'W' characters in the code font is divided by the scale, returning
            // it in the same units as the other Fixo4X widths, which later go through E4X; for a
            // 300 px measure at scale 1.5, this gives 200, and the result is 246.
            int largura = (int)Math.Ceiling(Estilo4X.Medir(new string('W', 32), mEstilo4X.FonteCodigo).Width / escala);
            return largura + 46;
        }

        private TextBox NovaCaixa4X(string nome, bool soLeitura)
        {
            TextBox caixa = new TextBox();
            caixa.Name = nome;
            caixa.ReadOnly = soLeitura;
            // Read-only boxes are also removed from the tab order; editable ones keep their tab
            // stop.
            caixa.TabStop = !soLeitura;
            tabPage1.Controls.Add(caixa);
            return caixa;
        }

        private static LugarFicha4X Fixo4X(CampoFicha4X campo, int largura)
        {
            // Largura above zero is what marks a place as fixed; Peso4X leaves Largura at 0, so
            // SomarLinha4X and LargurasDaLinha4X treat that place as fluid.
            return new LugarFicha4X { Campo = campo, Largura = largura };
        }

        private static LugarFicha4X Peso4X(CampoFicha4X campo, double peso, int minimo)
        {
            return new LugarFicha4X { Campo = campo, Peso = peso, Minimo = minimo };
        }

        private static List<LugarFicha4X> Linha4X(params LugarFicha4X[] lugares)
        {
            return new List<LugarFicha4X>(lugares);
        }

        private CampoFicha4X Campo4X(TextBox caixa, string rotulo, string unidade, Control botao)
        {
            // Registers the box with the frame and makes it visible; an optional unit label and
            // optional button are attached to the field.
            CampoFicha4X campo = new CampoFicha4X { Caixa = caixa, Rotulo = rotulo, Unidade = unidade, Botao = botao };
            mMolduraFicha4X.Registrar(caixa);
            caixa.Visible = true;

            if (unidade != null)
            {
                // The unit label is right-aligned in the small font; DisporLinhaFicha4X positions
                // it inside the box's right edge.
                campo.Medida = new Label();
                campo.Medida.Name = "lbl" + caixa.Name + "Unidade4X";
                campo.Medida.Text = unidade;
                campo.Medida.AutoSize = false;
                campo.Medida.TextAlign = ContentAlignment.MiddleRight;
                campo.Medida.Tag = "keep-font";
                campo.Medida.Font = mEstilo4X.FontePequena;
                campo.Medida.ForeColor = Tema4X.Texto3;
                campo.Medida.BackColor = caixa.BackColor;
                // The label follows the box's background whenever it changes, and clicking the
                // label focuses the box, so the unit reads as part of the field.
                caixa.BackColorChanged += delegate { campo.Medida.BackColor = caixa.BackColor; };
                campo.Medida.Click += delegate { caixa.Focus(); };
                tabPage1.Controls.Add(campo.Medida);
            }

            if (botao != null)
            {
                botao.Visible = true;
            }

            return campo;
        }

        /// <summary>
        /// Ícone de copiar à direita da caixa, feito com PictureBox e com o
        /// fundo do rodapé.
        /// </summary>
        private Control Copiar4X(TextBox caixa)
        {
            PictureBox icone = new PictureBox();
            icone.Name = "copiar" + caixa.Name + "4X";
            icone.SizeMode = PictureBoxSizeMode.CenterImage;
            icone.Cursor = Cursors.Hand;
            icone.BackColor = Estilo4X.FundoRodape;
            icone.Tag = caixa;
            icone.Click += delegate { CopiarCampo4X(caixa, icone); };
            tabPage1.Controls.Add(icone);
            // Each copy icon is kept in mCopiar4X so AplicarIconesFicha4X can give it its image
            // later; its Tag holds the source box.
            mCopiar4X.Add(icone);
            return icone;
        }

        private void CopiarCampo4X(TextBox caixa, Control perto)
        {
            // Blank text returns early; Clipboard.SetText rejects an empty string, and there would
            // be nothing to copy.
            string texto = caixa.Text.Trim();
            if (texto.Length == 0)
            {
                return;
            }

            try
            {
                Clipboard.SetText(texto);
                // On success, the "copiado" tooltip appears just under the icon for 1500 ms.
                mDica4X.Show(Texto4X("copiado"), perto, 0, perto.Height + E4X(2), 1500);
            }
            catch (System.Runtime.InteropServices.ExternalException excecao)
            {
                // Clipboard.SetText throws ExternalException when the clipboard cannot be opened,
                // for instance while another process holds it; the error is logged, not rethrown.
                ErroHelper.Registrar(excecao, "frmCadastroNovoDispositivo.CopiarCampo4X");
            }
        }

        private void AplicarIconesFicha4X()
        {
            // Before EstilizarFicha4X has built the frame, there is nothing to dress, so the call
            // does nothing.
            if (mMolduraFicha4X == null)
            {
                return;
            }

            // Both lookup buttons become flat, borderless and text-free, showing only the
            // "pesquisar" icon on the window colour.
            foreach (Button botao in new[] { btnOpenFrmOrdemCompra, btnOpenFrmProdOrdemCompra })
            {
                botao.FlatStyle = FlatStyle.Flat;
                botao.FlatAppearance.BorderSize = 0;
                botao.FlatAppearance.MouseOverBackColor = Tema4X.BotaoJanelaSobMouse;
                botao.Text = string.Empty;
                botao.BackgroundImage = null;
                botao.BackColor = Tema4X.Janela;
                botao.Image = mEstilo4X.Icone("pesquisar", 16, Tema4X.Acento, Tema4X.Janela);
                botao.ImageAlign = ContentAlignment.MiddleCenter;
                botao.Padding = Padding.Empty;
            }

            // Copiar4X adds only PictureBoxes to mCopiar4X, which is what the cast relies on.
            foreach (Control icone in mCopiar4X)
            {
                ((PictureBox)icone).Image = mEstilo4X.Icone("colar", 16, Tema4X.Texto2, Estilo4X.FundoRodape);
            }
        }

        private void DisporFicha4X()
        {
            // Setting bounds can raise Resize or TextChanged, which call back here; the flag stops
            // that recursion, and a page with no width is not laid out.
            if (mDispondoFicha4X || mMolduraFicha4X == null || tabPage1.ClientSize.Width <= 0)
            {
                return;
            }

            mDispondoFicha4X = true;
            try
            {
                // Three rows of height E4X(43) are reserved; topo is the leftover height, at least
                // E4X(8); vao is the top offset and atras the gap between rows, each clamped to a
                // quarter of topo.
                int margem = E4X(12);
                int largura = tabPage1.ClientSize.Width - margem * 2;
                int altura = E4X(43);
                int sobra = tabPage1.ClientSize.Height - altura * 3;
                int topo = Math.Max(E4X(8), sobra);
                int vao = Math.Max(E4X(4), Math.Min(E4X(10), topo / 4));
                int atras = Math.Max(E4X(3), Math.Min(E4X(9), topo / 4));
                // With E4X(n) equal to n and a 900x200 page: largura = 876, sobra = 71, vao = 10
                // and atras = 9, so the rows start at y = 10, 62 and 114.
                mArranjoAtual4X = CabeArranjoLargo4X(largura) ? mArranjoLargo4X : mArranjoEstreito4X;

                for (int i = 0; i < mArranjoAtual4X.Length; i++)
                {
                    DisporLinhaFicha4X(mArranjoAtual4X[i], margem, vao + (altura + atras) * i, largura);
                }

                tabPage1.Invalidate();
            }
            finally
            {
                mDispondoFicha4X = false;
            }
        }

        private bool CabeArranjoLargo4X(int largura)
        {
            // Only the first wide row decides: the wide arrangement is used when the width minus
            // the gaps and fixed widths still covers every fluid minimum; for example, three ID
            // columns of 246, a 120 minimum and three gaps of 10 need 888.
            List<LugarFicha4X> lugares = mArranjoLargo4X[0];
            int fixos;
            int minimos;
            SomarLinha4X(lugares, out fixos, out minimos);
            return largura - E4X(10) * (lugares.Count - 1) - fixos >= minimos;
        }

        private void SomarLinha4X(List<LugarFicha4X> lugares, out int fixos, out int minimos)
        {
            fixos = 0;
            minimos = 0;
            foreach (LugarFicha4X lugar in lugares)
            {
                // Fixed places add their scaled width to fixos, and fluid places add their scaled
                // minimum to minimos, so each place counts in exactly one sum.
                fixos += lugar.Largura > 0 ? E4X(lugar.Largura) : 0;
                minimos += lugar.Largura > 0 ? 0 : E4X(lugar.Minimo);
            }
        }

        private int[] LargurasDaLinha4X(List<LugarFicha4X> lugares, int sobra, double fator)
        {
            int[] larguras = new int[lugares.Count];
            List<int> fluidas = new List<int>();
            for (int i = 0; i < lugares.Count; i++)
            {
                if (lugares[i].Largura > 0)
                {
                    // Fixed widths are scaled by fator, which DisporLinhaFicha4X lowers when the
                    // row is too tight.
                    larguras[i] = (int)(E4X(lugares[i].Largura) * fator);
                }
                else
                {
                    fluidas.Add(i);
                }
            }

            int restante = sobra;
            bool fixou = true;
            // Each pass pins the first fluid place whose weighted share falls below its minimum,
            // as long as more than that minimum remains, then recomputes the weights; this stops
            // when no place is pinned or only one fluid place is left.
            while (fixou && fluidas.Count > 1)
            {
                fixou = false;
                double peso = 0;
                foreach (int i in fluidas)
                {
                    peso += lugares[i].Peso;
                }
                foreach (int i in fluidas)
                {
                    int minimo = E4X(lugares[i].Minimo);
                    if (restante * lugares[i].Peso / peso < minimo && restante > minimo)
                    {
                        larguras[i] = minimo;
                        restante -= minimo;
                        // Removing during foreach is allowed here only because the loop breaks
                        // right after.
                        fluidas.Remove(i);
                        fixou = true;
                        break;
                    }
                }
            }

            double total = 0;
            foreach (int i in fluidas)
            {
                total += lugares[i].Peso;
            }
            int somado = 0;
            foreach (int i in fluidas)
            {
                // Each remaining fluid place gets its weighted share with a floor of E4X(40); for
                // two places weighted 1 and 3 with minimum 100 and 300 left, the first is pinned
                // to 100 and the second then gets all 200.
                larguras[i] = Math.Max(E4X(40), (int)(restante * lugares[i].Peso / total));
                somado += larguras[i];
            }
            if (fluidas.Count > 0)
            {
                // Truncation leaves a few pixels; the last fluid place takes whatever remains, and
                // never a negative amount.
                larguras[fluidas[fluidas.Count - 1]] += Math.Max(0, restante - somado);
            }
            return larguras;
        }

        private void DisporLinhaFicha4X(List<LugarFicha4X> lugares, int x, int y, int largura)
        {
            int vao = E4X(10);
            int fixos;
            int minimos;
            SomarLinha4X(lugares, out fixos, out minimos);
            int disponivel = largura - vao * (lugares.Count - 1);
            double fator = 1;
            // When fixed widths plus fluid minimums overflow, the fixed widths shrink, but not
            // below 80%: with 700 available, fixos 600 and minimos 200, fator is about 0.833 and
            // the fluid places share 200.
            if (fixos > 0 && disponivel - fixos < minimos)
            {
                fator = Math.Max(0.8, (double)(disponivel - minimos) / fixos);
            }

            int[] larguras = LargurasDaLinha4X(lugares, Math.Max(0, disponivel - (int)(fixos * fator)), fator);

            for (int i = 0; i < lugares.Count; i++)
            {
                CampoFicha4X campo = lugares[i].Campo;
                int w = larguras[i];
                // The caption rectangle sits above the box area, and both use the column width.
                campo.AreaRotulo = new Rectangle(x, y, w, E4X(V4X_ALTURA_ROTULO));
                Rectangle area = new Rectangle(x, y + E4X(V4X_ALTURA_ROTULO), w, E4X(V4X_ALTURA_CAMPO));
                mMolduraFicha4X.DefinirArea(campo.Caixa, area);
                int direita = area.Right - E4X(2);

                if (campo.Botao != null)
                {
                    int lado = area.Height - E4X(4);
                    // The button is a square inset 2 from the top and right of the box area; the
                    // box is then narrowed so its text does not run under the button.
                    campo.Botao.Bounds = new Rectangle(direita - lado, area.Top + E4X(2), lado, lado);
                    campo.Botao.BackColor = campo.Caixa.BackColor;
                    campo.Botao.BringToFront();
                    EncurtarCaixa4X(campo.Caixa, direita - lado - E4X(2));
                }

                if (campo.Medida != null)
                {
                    int larguraMedida = Estilo4X.Medir(campo.Unidade, mEstilo4X.FontePequena).Width + E4X(8);
                    // The unit label is as wide as its text plus E4X(8), placed E4X(7) inside the
                    // right edge, and the box is narrowed to stop at the label's left side.
                    campo.Medida.Bounds = new Rectangle(area.Right - E4X(7) - larguraMedida, area.Top + E4X(2), larguraMedida, area.Height - E4X(4));
                    campo.Medida.BackColor = campo.Caixa.BackColor;
                    campo.Medida.BringToFront();
                    EncurtarCaixa4X(campo.Caixa, campo.Medida.Left);
                }

                x += w + vao;
            }
        }

        private static void EncurtarCaixa4X(TextBox caixa, int direita)
        {
            // Boxes are only ever narrowed, never widened, and keep a width of at least 1.
            if (caixa.Right > direita)
            {
                caixa.Width = Math.Max(1, direita - caixa.Left);
            }
        }

        private void PintarRotulosFicha4X(object sender, PaintEventArgs e)
        {
            try
            {
                // Captions are looked up through Texto4X at paint time for the arrangement now in
                // use, so a language or arrangement change only needs a repaint.
                foreach (List<LugarFicha4X> linha in mArranjoAtual4X)
                {
                    foreach (LugarFicha4X lugar in linha)
                    {
                        CampoFicha4X campo = lugar.Campo;
                        Estilo4X.Escrever(e.Graphics, Texto4X("campo_" + campo.Rotulo), mEstilo4X.FontePequena, Tema4X.Texto2,
                            campo.AreaRotulo.Left, campo.AreaRotulo.Top, campo.AreaRotulo.Width, campo.AreaRotulo.Height);
                    }
                }

                PintarEstadoDaReal4X(e.Graphics);
            }
            catch (Exception excecao)
            {
                // Any painting error is logged instead of escaping the Paint event.
                ErroHelper.Registrar(excecao, "frmCadastroNovoDispositivo.PintarRotulosFicha4X");
            }
        }

        /// <summary>
        /// A real é a única caixa que se escreve em cima da calculada. Vazia
        /// exibe a nominal — pontilhado, para não parecer digitado — e fora da
        /// faixa ao redor da nominal ela avisa na cor de atenção; inválida, na
        /// cor de erro.
        /// </summary>
        private void PintarEstadoDaReal4X(Graphics g)
        {
            // The box is echoing when it is blank and a nominal exists; with no echo, no warning
            // and no invalid flag, no border is drawn.
            bool ecoando = txtEspessuraReal4X.Text.Trim().Length == 0 && _espessuraNominal.HasValue;
            bool aviso = DiferencaGrande();
            if (!ecoando && !aviso && !mRealInvalida4X)
            {
                return;
            }

            Rectangle area = mMolduraFicha4X.AreaDe(txtEspessuraReal4X);
            GraphicsState estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // The rectangle shrinks by one pixel so the 1.5 px stroke stays within the box area;
            // an invalid value wins over a warning, and a warning wins over the accent colour.
            using (GraphicsPath caminho = Estilo4X.Caminho(new Rectangle(area.X, area.Y, area.Width - 1, area.Height - 1), E4X(4)))
            using (Pen pincel = new Pen(mRealInvalida4X ? Estilo4X.Erro : (aviso ? Tema4X.Atencao : Tema4X.Acento), 1.5f))
            {
                if (ecoando && !mRealInvalida4X)
                {
                    // The dash is used only while echoing a valid value, so the shown nominal does
                    // not look typed.
                    pincel.DashPattern = new[] { 3f, 2.2f };
                }
                g.DrawPath(pincel, caminho);
            }
            // Restoring the saved state keeps the antialiasing from affecting anything drawn later
            // on the page.
            g.Restore(estado);
        }

        private void LigarFicha4X()
        {
            // Thickness changes raised elsewhere are routed through mCasca4X.Executar to
            // MostrarEspessuras4X.
            EspessuraMudou += delegate { mCasca4X.Executar(MostrarEspessuras4X, "MostrarEspessuras4X"); };
            txtEspessuraReal4X.TextChanged += AoDigitarReal4X;
            txtEspessuraReal4X.Leave += AoSairDaReal4X;
            txtEspessuraReal4X.KeyDown += AoTeclarReal4X;
            foreach (TextBox caixa in new[] { txtDegasteMaximoMM, txtDegasteMaximoPerc, txtEspessuraMinima, txtEspessuraMaxima })
            {
                caixa.TextChanged += AoMudarNumero4X;
            }
            foreach (TextBox caixa in new[] { txtDegasteMaximoMM, txtDegasteMaximoPerc })
            {
                // Leaving either wear box normalizes the numbers again.
                caixa.Leave += delegate { NormalizarNumeros4X(); };
            }

            // The first call fills both thickness boxes from the stored values before any event
            // fires.
            MostrarEspessuras4X();
        }

        private void MostrarEspessuras4X()
        {
            // The flag is set while the boxes are written, so AoDigitarReal4X ignores the
            // TextChanged this causes and the value is not parsed back.
            if (mAtualizandoFicha4X)
            {
                return;
            }
            mAtualizandoFicha4X = true;
            try
            {
                // A missing nominal is shown as a dash, not an empty box.
                txtEspessuraNominal4X.Text = _espessuraNominal.HasValue ? FormatarMm(_espessuraNominal) : "–";
                // Com a caixa em foco e o mesmo valor, não reescreve: o cursor
                // iria para o fim no meio da digitação.
                if (!txtEspessuraReal4X.Focused || LerDecimal(txtEspessuraReal4X.Text) != _espessuraReal)
                {
                    txtEspessuraReal4X.Text = FormatarMm(_espessuraReal);
                }
                Estilo4X.DicaDaCaixa(txtEspessuraReal4X, FormatarMm(_espessuraNominal));
                // Rewriting from the stored values always leaves a valid state, so the invalid
                // flag is cleared.
                mRealInvalida4X = false;
                mDica4X.SetToolTip(txtEspessuraReal4X, DicaDaReal4X());
                mDica4X.SetToolTip(txtEspessuraNominal4X, DicaDaNominal4X());
            }
            finally
            {
                mAtualizandoFicha4X = false;
            }

            // These run after the flag is cleared, so their own box changes are handled normally.
            NormalizarNumeros4X();
            AtualizarCotas4X();
            tabPage1.Invalidate();
        }

        private string DicaDaReal4X()
        {
            // With no real value the tooltip says so; a missing or non-positive difference uses
            // "realIgual".
            if (!_espessuraReal.HasValue)
            {
                return Texto4X("realVazia");
            }
            decimal? dif = DiferencaDaNominal();
            if (!dif.HasValue || dif.Value <= 0)
            {
                return Texto4X("realIgual");
            }
            // Otherwise the difference is multiplied by 100 with up to two decimals in the current
            // culture; 0.0523 gives 5.23.
            return Texto4X("realDiferenca", (dif.Value * 100).ToString("0.##", System.Globalization.CultureInfo.CurrentCulture));
        }

        private string DicaDaNominal4X()
        {
            // With no earlier nominal, the tooltip uses "nominalDoStl"; otherwise it names the
            // earlier value.
            if (!_espessuraNominalAnterior.HasValue)
            {
                return Texto4X("nominalDoStl");
            }
            return Texto4X("nominalMudou", FormatarMm(_espessuraNominalAnterior));
        }

        private void AoDigitarReal4X(object sender, EventArgs e)
        {
            if (mAtualizandoFicha4X)
            {
                return;
            }
            // The flag covers DefinirEspessuraReal, so any EspessuraMudou it raises makes
            // MostrarEspessuras4X return early instead of rewriting text under the cursor.
            mAtualizandoFicha4X = true;
            string motivo;
            bool valida;
            try
            {
                valida = DefinirEspessuraReal(txtEspessuraReal4X.Text, out motivo);
            }
            finally
            {
                mAtualizandoFicha4X = false;
            }

            // An invalid entry puts the reason in the tooltip, and the repaint draws the error
            // border.
            mRealInvalida4X = !valida;
            mDica4X.SetToolTip(txtEspessuraReal4X, valida ? DicaDaReal4X() : motivo);
            NormalizarNumeros4X();
            AtualizarCotas4X();
            tabPage1.Invalidate();
        }

        private void AoSairDaReal4X(object sender, EventArgs e)
        {
            // Leaving the box drops the invalid state and rewrites the box from the stored value,
            // discarding any unaccepted text.
            mRealInvalida4X = false;
            MostrarEspessuras4X();
        }

        /// <summary>
        /// ENTER aceita a digitação; inválida, mostra o motivo na dica.
        /// </summary>
        private void AoTeclarReal4X(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
            {
                return;
            }
            // SuppressKeyPress stops Enter from reaching the single-line box.
            e.SuppressKeyPress = true;
            if (mRealInvalida4X)
            {
                // When invalid, the reason already in the tooltip is shown under the box for 4000
                // ms and nothing is rewritten.
                mDica4X.Show(mDica4X.GetToolTip(txtEspessuraReal4X), txtEspessuraReal4X, 0, txtEspessuraReal4X.Height + E4X(6), 4000);
                return;
            }
            // When valid, the box is rewritten in its formatted form and fully selected for the
            // next entry.
            MostrarEspessuras4X();
            txtEspessuraReal4X.SelectAll();
        }

        private void AoMudarNumero4X(object sender, EventArgs e)
        {
            // Changes made while either update flag is set come from code, so they are not
            // normalized or recomputed again.
            if (mAtualizandoFicha4X || _atualizandoDesgaste)
            {
                return;
            }

            NormalizarNumeros4X();
            AtualizarCotas4X();
        }
    }
}
