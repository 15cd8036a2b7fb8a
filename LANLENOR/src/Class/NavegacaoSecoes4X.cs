/*
 * Draws a side navigation panel that lists section items above a footer button that collapses or
 * expands it. Callers hand ItemSecao4X entries to DefinirItens; each entry's text, count and
 * on-state are delegates called on every paint, so they show current data without registering the
 * items again. CalcularItens recomputes the item rectangles from the current width and Escala on
 * each paint, mouse move and click, so drawing and hit testing always agree. A click raises
 * SecaoClicada with the item Id, or AlternarSolicitado for the footer; the panel does not change
 * Selecionado or Expandida itself, so the caller sets them. In collapsed mode only icons and count
 * badges are drawn, and item names move into a tooltip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Uma seção mostrada pelo painel de navegação do 4X.
    /// </summary>
    /// <remarks>
    /// Os dados são fornecidos por funções porque podem mudar enquanto o painel está aberto.
    /// </remarks>
    internal sealed class ItemSecao4X
    {
        public ItemSecao4X()
        {
            // Items start visible, so callers only set Visivel to hide one.
            Visivel = true;
        }

        /// <summary>Tag estável do item, indispensável para o chamador saber o que abrir.</summary>
        public string Id { get; set; }

        /// <summary>
        /// Texto mostrado ao lado do ícone no modo expandido e como dica no modo recolhido.
        /// </summary>
        public Func<string> Texto { get; set; }

        /// <summary>
        /// Count text; null or empty means no count appears, either in the panel or in the
        /// collapsed tooltip.
        /// </summary>
        public Func<string> Contagem { get; set; }

        /// <summary>
        /// When this returns true, the item draws IconeSelecionado if it has one and, unless it is
        /// also selected, draws its text in the accent color.
        /// </summary>
        public Func<bool> Ligado { get; set; }

        /// <summary>
        /// Quando verdadeiro, a contagem aparece como selo: sobre o ícone no modo recolhido
        /// e à direita do texto no modo expandido. Quando falso, aparece como texto simples
        /// à direita, só no modo expandido.
        /// </summary>
        public bool ContagemComoSelo { get; set; }

        /// <summary>
        /// Espaço e linha divisória antes do item.
        /// </summary>
        public bool SeparadorAntes { get; set; }

        /// <summary>
        /// Itens invisíveis não são desenhados nem recebem clique.
        /// </summary>
        public bool Visivel { get; set; }

        /// <summary>
        /// Drawn scaled to TAMANHO_ICONE; the panel disposes it in Dispose.
        /// </summary>
        public Image Icone { get; set; }

        /// <summary>
        /// Versão preenchida do ícone, usada no item selecionado ou ligado.
        /// Quando ausente, o painel usa o ícone normal.
        /// </summary>
        public Image IconeSelecionado { get; set; }
    }

    /// <summary>
    /// Carries the Id of the clicked item, which is null if the caller never set one.
    /// </summary>
    internal sealed class SecaoEventArgs4X : EventArgs
    {
        public SecaoEventArgs4X( string id )
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    /// <summary>
    /// Painel lateral do 4X: navegação fixa no estilo VS Code, recolhível pelo usuário.
    /// </summary>
    /// <remarks>
    /// No modo recolhido o painel vira uma coluna de ícones — é o estilo típico do Visual
    /// Studio Code e libera largura para o restante do formulário.
    /// </remarks>
    internal sealed class NavegacaoSecoes4X : Control
    {
        /// <summary>
        /// Sizes in pixels at scale 1; every use goes through E(), so at Escala 1.5 an item is 54
        /// px tall (36 × 1.5).
        /// </summary>
        private const int ALTURA_ITEM = 36;
        private const int ESPACO_ITEM = 2;
        private const int ALTURA_CABECALHO = 34;
        private const int ALTURA_RODAPE = 46;
        private const int MARGEM = 8;
        private const int LARGURA_ABERTA = 226;
        private const int LARGURA_RECOLHIDA = 56;
        private const int TAMANHO_ICONE = 20;
        private const int TAMANHO_ICONE_ALTERNAR = 16;

        /// <summary>
        /// The items in caller order. Indexes into this list, counting hidden items too, are what
        /// CalcularItens, IndiceEm and mIndiceSobMouse use.
        /// </summary>
        private readonly List<ItemSecao4X> mItens = new List<ItemSecao4X>();
        /// <summary>
        /// Shown only in collapsed mode; AtualizarDica sets empty text in expanded mode.
        /// </summary>
        private readonly ToolTip mDica = new ToolTip();
        private readonly Font mFonteItem;
        private readonly Font mFonteItemSelecionado;
        private readonly Font mFonteCabecalho;
        private readonly Font mFontePequena;

        private float mEscala = 1f;
        private bool mExpandida = true;
        /// <summary>
        /// Id of the highlighted item; it is never null because the setter turns null into empty
        /// text.
        /// </summary>
        private string mSelecionado = string.Empty;
        /// <summary>
        /// The mItens index under the mouse, or -1 for none.
        /// </summary>
        private int mIndiceSobMouse = -1;

        /// <summary>
        /// Ícones do botão de alternar.
        /// </summary>
        private Bitmap mIconeRecolher;
        private Bitmap mIconeExpandir;
        private bool mAlternarSobMouse;

        /// <summary>
        /// Last text given to mDica, so SetToolTip is called only when the text changes.
        /// </summary>
        private string mDicaAtual;
        private static readonly Color COR_SELECAO = Color.FromArgb( 239, 235, 255 );
        private static readonly Color COR_TEXTO_SELECIONADO = Color.FromArgb( 63, 43, 176 );

        public event EventHandler<SecaoEventArgs4X> SecaoClicada;

        /// <summary>
        /// O chamador alterna a propriedade <see cref="Expandida"/>.
        /// </summary>
        public event EventHandler AlternarSolicitado;

        public NavegacaoSecoes4X()
        {
            SetStyle( ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint |
                      ControlStyles.OptimizedDoubleBuffer, true );

            Tag = "keep-font";
            TabStop = false;
            BackColor = Tema4X.Janela;

            // The fonts are created once per panel and disposed in Dispose.
            mFonteItem = new Font( "Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point );
            mFonteItemSelecionado = new Font( "Segoe UI Semibold", 9F, FontStyle.Regular, GraphicsUnit.Point );
            mFonteCabecalho = new Font( "Segoe UI Semibold", 7.5F, FontStyle.Regular, GraphicsUnit.Point );
            mFontePequena = new Font( "Segoe UI", 8F, FontStyle.Regular, GraphicsUnit.Point );

            CriarIconesAlternar();

            // This width is not scaled because mEscala is still 1 here; setting Escala later
            // applies the scaled width.
            Width = LARGURA_ABERTA;
        }

        /// <summary>Texto do cabeçalho, mostrado em maiúsculas no modo expandido.</summary>
        public Func<string> TextoCabecalho { get; set; }

        /// <summary>
        /// Drawn as the footer label in expanded mode.
        /// </summary>
        public Func<string> TextoRecolher { get; set; }

        /// <summary>
        /// Used only as the footer tooltip in collapsed mode.
        /// </summary>
        public Func<string> TextoExpandir { get; set; }

        public float Escala
        {
            get
            {
                return mEscala;
            }
            set
            {
                // A zero or negative scale falls back to 1. The footer icons are rebuilt and the
                // width is set again, so the new scale takes effect at once.
                mEscala = value <= 0 ? 1F : value;
                CriarIconesAlternar();
                Width = mExpandida ? E( LARGURA_ABERTA ) : E( LARGURA_RECOLHIDA );
                Invalidate();
            }
        }

        public bool Expandida
        {
            get
            {
                return mExpandida;
            }
            set
            {
                mExpandida = value;
                // Hover is reset because the item rectangles change width. The tooltip is cleared
                // because expanded mode shows the text instead.
                mIndiceSobMouse = -1;
                Width = value ? E( LARGURA_ABERTA ) : E( LARGURA_RECOLHIDA );
                AtualizarDica( null );
                Invalidate();
            }
        }

        public string Selecionado
        {
            get
            {
                return mSelecionado;
            }
            set
            {
                var id = value ?? string.Empty;

                // Repaints only when the Id actually changes.
                if ( id != mSelecionado )
                {
                    mSelecionado = id;
                    Invalidate();
                }
            }
        }

        public void DefinirItens( IEnumerable<ItemSecao4X> itens )
        {
            // Replaces all items, and null leaves the panel empty. The sequence is copied into
            // mItens, so later changes to the source collection are not seen, but the item objects
            // are shared with the caller.
            mItens.Clear();

            if ( itens != null )
            {
                mItens.AddRange( itens );
            }

            Invalidate();
        }

        public ItemSecao4X ItemPorId( string id )
        {
            // Returns the first item with an equal Id, or null if there is none.
            return mItens.Find( i => i.Id == id );
        }

        private int E( int px )
        {
            // Math.Round rounds halves to even; e.g. MARGEM 8 at 1.25 gives 10, and ESPACO_ITEM 2
            // at 1.25 gives 2.5, which rounds to 2.
            return (int)Math.Round( px * mEscala );
        }

        /// <summary>
        /// Recria os ícones do botão de alternar na escala atual.
        /// </summary>
        private void CriarIconesAlternar()
        {
            // The old bitmaps are disposed only after the new ones are assigned, so the fields
            // never hold a disposed image.
            var anterior = mIconeRecolher;
            var anteriorExpandir = mIconeExpandir;

            mIconeRecolher = FamiliaIcones4X.Criar( "recolher-lateral", E( TAMANHO_ICONE_ALTERNAR ), null, Tema4X.Janela );
            mIconeExpandir = FamiliaIcones4X.Criar( "expandir-lateral", E( TAMANHO_ICONE_ALTERNAR ), null, Tema4X.Janela );

            if ( anterior != null )
            {
                anterior.Dispose();
            }

            if ( anteriorExpandir != null )
            {
                anteriorExpandir.Dispose();
            }
        }

        /// <summary>
        /// Calcula os retângulos dos itens respeitando a escala e os separadores.
        /// </summary>
        private List<KeyValuePair<int, Rectangle>> CalcularItens()
        {
            var lista = new List<KeyValuePair<int, Rectangle>>();
            // Expanded mode leaves room for the header, and collapsed mode starts 10 px down. At
            // scale 1 in expanded mode, the first item starts at y 34 and the second at 72 (34 +
            // 36 + 2); a separator before the third adds 13, so the third starts at 123.
            var y = mExpandida ? E( ALTURA_CABECALHO ) : E( 10 );
            var margem = E( MARGEM );
            // Item width is the panel width minus both margins, but never less than 10 px; at 226
            // px wide that gives 210.
            var largura = Math.Max( 10, Width - E( MARGEM ) * 2 );

            for ( var i = 0; i < mItens.Count; i++ )
            {
                if ( !mItens[i].Visivel )
                {
                    // Hidden items take no vertical space and get no rectangle, so they can be
                    // neither drawn nor clicked.
                    continue;
                }

                if ( mItens[i].SeparadorAntes )
                {
                    y += E( 13 );
                }

                // The key is the index in mItens, not the position among visible items, so
                // mItens[key] always refers to the right item.
                lista.Add( new KeyValuePair<int, Rectangle>( i, new Rectangle( margem,
                                                             y,
                                                             largura,
                                                             E( ALTURA_ITEM ) ) ) );

                y += E( ALTURA_ITEM ) + E( ESPACO_ITEM );
            }

            return lista;
        }

        /// <summary>
        /// Botão no rodapé que recolhe ou expande o painel.
        /// Fica sempre na parte de baixo.
        /// </summary>
        private Rectangle AreaAlternar()
        {
            // Measured from Height so the button stays at the bottom; at scale 1 on a 600 px tall
            // panel it covers y 561 to 593.
            return new Rectangle( E( MARGEM ),
                                  Height - E( ALTURA_RODAPE ) + E( 7 ),
                                  Math.Max( 10, Width - E( MARGEM ) * 2 ),
                                  E( 32 ) );
        }

        private int IndiceEm( Point ponto )
        {
            // Recomputes the layout on every call and returns the first rectangle containing the
            // point; gaps, the header and the footer give -1.
            foreach ( var item in CalcularItens() )
            {
                if ( item.Value.Contains( ponto ) )
                {
                    return item.Key;
                }
            }

            return -1;
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            try
            {
                var g = e.Graphics;

                g.Clear( BackColor );

                using ( var borda = new Pen( Tema4X.Borda ) )
                {
                    // Border line along the right edge, separating the panel from the rest of the
                    // form.
                    g.DrawLine( borda, Width - 1, 0, Width - 1, Height );
                }

                if ( mExpandida && TextoCabecalho != null )
                {
                    // The header text is uppercased and drawn only in expanded mode, which is why
                    // CalcularItens starts lower in that mode.
                    TextRenderer.DrawText( g,
                                           ( TextoCabecalho() ?? string.Empty ).ToUpperInvariant(),
                                           mFonteCabecalho,
                                           new Rectangle( E( MARGEM + 10 ), 0, Width - E( MARGEM + 18 ), E( ALTURA_CABECALHO ) ),
                                           Tema4X.Texto3,
                                           TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding );
                }

                foreach ( var par in CalcularItens() )
                {
                    var item = mItens[par.Key];

                    if ( item.SeparadorAntes )
                    {
                        // The separator line sits 7 px above the item, inside the 13 px gap that
                        // CalcularItens added.
                        var y = par.Value.Top - E( 7 );

                        using ( var sep = new Pen( Tema4X.Borda ) )
                        {
                            g.DrawLine( sep, par.Value.Left + E( 6 ), y, par.Value.Right - E( 6 ), y );
                        }
                    }

                    DesenharItem( g, item, par.Value, par.Key == mIndiceSobMouse );
                }

                DesenharAlternar( g );
            }
            catch ( Exception ex )
            {
                // Exceptions, including those thrown by caller delegates, are logged and end this
                // frame's painting instead of propagating.
                ErroHelper.Registrar( ex, "NavegacaoSecoes4X.OnPaint" );
            }
        }

        private void DesenharItem( Graphics g, ItemSecao4X item, Rectangle area, bool sobMouse )
        {
            // Selection matches by Id equality with mSelecionado.
            var selecionado = item.Id == mSelecionado;
            var ligado = item.Ligado != null && item.Ligado();

            if ( selecionado || sobMouse )
            {
                // The selection color takes precedence over the hover color when both apply.
                PreencherArredondado( g, area, E( 6 ), selecionado ? COR_SELECAO : Tema4X.BotaoJanelaSobMouse );
            }

            if ( selecionado )
            {
                /// Barra violeta na lateral, no padrão do VS Code.
                using ( var pincel = new SolidBrush( Tema4X.Acento ) )
                {
                    // Starts at x 0, outside the item margin, and is 18 px shorter than the item
                    // but at least 4 px tall.
                    g.FillRectangle( pincel,
                                     0,
                                     area.Top + E( 9 ),
                                     E( 3 ),
                                     Math.Max( 4, area.Height - E( 18 ) ) );
                }
            }

            /// Ícone preenchido quando o item está selecionado ou ligado.
            /// Sem versão preenchida, usa o ícone normal.
            var icone = ( selecionado || ligado ) && item.IconeSelecionado != null
                        ? item.IconeSelecionado
                        : item.Icone;

            var tamanhoIcone = E( TAMANHO_ICONE );
            // The count delegate runs on every paint, so counts stay current without calling
            // DefinirItens again.
            var contagemTexto = item.Contagem != null ? item.Contagem() : null;

            if ( !mExpandida )
            {
                /// Ícone centralizado; a contagem, quando marcada, vira um selo no canto superior direito.
                var xGrupo = area.Left + ( area.Width - tamanhoIcone ) / 2;
                // Centers the icon in the item rectangle; at scale 1 a 40×36 item puts a 20 px
                // icon at offset (10, 8).
                var yGrupo = area.Top + ( area.Height - tamanhoIcone ) / 2;

                if ( icone != null )
                {
                    g.DrawImage( icone, xGrupo, yGrupo, tamanhoIcone, tamanhoIcone );
                }

                if ( item.ContagemComoSelo && !string.IsNullOrEmpty( contagemTexto ) )
                {
                    // The badge's left edge sits 4 px inside the icon's right edge and 5 px above
                    // it, so it overlaps the top-right corner.
                    DesenharSelo( g, contagemTexto, xGrupo + tamanhoIcone - E( 4 ), yGrupo - E( 5 ), true );
                }

                // Collapsed mode stops here: no text, and a count that is not a badge is not shown
                // at all.
                return;
            }

            if ( icone != null )
            {
                g.DrawImage( icone,
                             area.Left + E( 10 ),
                             area.Top + ( area.Height - tamanhoIcone ) / 2,
                             tamanhoIcone,
                             tamanhoIcone );
            }

            // Text starts 36 px in, leaving room for the icon drawn at 10 px with a width of 20.
            var textoX = area.Left + E( 36 );
            // The right limit of the text; each count drawn moves it left.
            var direita = area.Right - E( MARGEM );

            if ( !string.IsNullOrEmpty( contagemTexto ) )
            {
                if ( item.ContagemComoSelo )
                {
                    /// Contagem em selo, à direita do texto.
                    direita = DesenharSelo( g,
                                            contagemTexto,
                                            direita,
                                            area.Top + ( area.Height - E( 16 ) ) / 2,
                                            false ) - E( 6 );
                }
                else
                {
                    // Plain counts are measured so they can be right-aligned against the limit,
                    // which then moves left past them plus a 6 px gap.
                    var tamanhoTexto = TextRenderer.MeasureText( g,
                                                                 contagemTexto,
                                                                 mFontePequena,
                                                                 Size.Empty,
                                                                 TextFormatFlags.SingleLine | TextFormatFlags.NoPadding );

                    TextRenderer.DrawText( g,
                                           contagemTexto,
                                           mFontePequena,
                                           new Rectangle( direita - tamanhoTexto.Width, area.Top, tamanhoTexto.Width, area.Height ),
                                           Tema4X.Texto3,
                                           TextFormatFlags.Right | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding );

                    direita -= tamanhoTexto.Width + E( 6 );
                }
            }

            // Falls back to the Id when no text delegate is set.
            var texto = item.Texto != null ? item.Texto() : item.Id;

            // The width is floored at 0 in case the counts pushed the limit past textoX;
            // EndEllipsis shortens long names. The selected color takes precedence over the accent
            // used for on items.
            TextRenderer.DrawText( g,
                                   texto ?? string.Empty,
                                   selecionado ? mFonteItemSelecionado : mFonteItem,
                                   new Rectangle( textoX, area.Top, Math.Max( 0, direita - textoX ), area.Height ),
                                   selecionado ? COR_TEXTO_SELECIONADO : ( ligado ? Tema4X.Acento : Tema4X.Texto ),
                                   TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding );
        }

        /// <summary>
        /// Cápsula na cor de destaque com a contagem em branco.
        /// Retorna o X da esquerda da cápsula, para o texto não invadi-la.
        /// </summary>
        private int DesenharSelo( Graphics g, string texto, int x, int y, bool xEsquerdo )
        {
            var tamanho = TextRenderer.MeasureText( g,
                                                    texto,
                                                    mFontePequena,
                                                    Size.Empty,
                                                    TextFormatFlags.SingleLine | TextFormatFlags.NoPadding );

            var altura = E( 16 );
            // At least as wide as tall, so short counts give a circle: text measuring 4 px gives
            // 16 px, and text measuring 20 px gives 30 px.
            var largura = Math.Max( altura, tamanho.Width + E( 10 ) );

            // With xEsquerdo, x is the left edge; otherwise x is the right edge and the badge
            // grows to the left.
            var area = xEsquerdo
                       ? new Rectangle( x, y, largura, altura )
                       : new Rectangle( x - largura, y, largura, altura );

            // A radius of half the height makes the ends fully round.
            PreencherArredondado( g, area, altura / 2, Tema4X.Acento );

            TextRenderer.DrawText( g,
                                   texto,
                                   mFontePequena,
                                   area,
                                   Color.White,
                                   TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding );

            return area.Left;
        }

        private void DesenharAlternar( Graphics g )
        {
            var area = AreaAlternar();

            // The footer button's fill follows the hover state that OnMouseMove stores in
            // mAlternarSobMouse.
            PreencherArredondado( g, area, E( 5 ), mAlternarSobMouse ? Tema4X.BotaoJanelaSobMouse : Tema4X.Fundo );

            /// Contorno fino em volta do botão.
            var estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // The outline rectangle is 1 px smaller so the 1 px pen stays inside the filled area.
            using ( var caminho = RetanguloArredondado( new Rectangle( area.X, area.Y, area.Width - 1, area.Height - 1 ), E( 5 ) ) )
            using ( var borda = new Pen( Tema4X.Borda ) )
            {
                g.DrawPath( borda, caminho );
            }

            g.Restore( estado );

            var tamanho = E( TAMANHO_ICONE_ALTERNAR );
            // Shows the collapse icon while expanded and the expand icon while collapsed.
            var icone = mExpandida ? mIconeRecolher : mIconeExpandir;

            if ( !mExpandida )
            {
                // In collapsed mode the icon is centered and no label is drawn.
                g.DrawImage( icone, area.Left + ( area.Width - tamanho ) / 2, area.Top + ( area.Height - tamanho ) / 2, tamanho, tamanho );
                return;
            }

            g.DrawImage( icone,
                         area.Left + E( 10 ),
                         area.Top + ( area.Height - tamanho ) / 2,
                         tamanho,
                         tamanho );

            var texto = TextoRecolher != null ? TextoRecolher() : string.Empty;

            TextRenderer.DrawText( g,
                                   texto ?? string.Empty,
                                   mFontePequena,
                                   new Rectangle( area.Left + E( 32 ),
                                                  area.Top,
                                                  area.Width - E( 40 ),
                                                  area.Height ),
                                   Tema4X.Texto2,
                                   TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding );
        }

        private static void PreencherArredondado( Graphics g, Rectangle area, int raio, Color cor )
        {
            // The graphics state is saved and restored so antialiasing does not affect later
            // drawing.
            var estado = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using ( var caminho = RetanguloArredondado( area, raio ) )
            using ( var pincel = new SolidBrush( cor ) )
            {
                g.FillPath( pincel, caminho );
            }

            g.Restore( estado );
        }

        private static GraphicsPath RetanguloArredondado( Rectangle area, int raio )
        {
            // The diameter is twice the radius, limited to the smaller side of the rectangle and
            // to at least 2: radius 6 on a 36 px item gives 12, and radius 8 on a 16 px badge
            // gives 16.
            var diametro = Math.Max( 2, Math.Min( raio * 2, Math.Min( area.Width, area.Height ) ) );
            var caminho = new GraphicsPath();

            // Four quarter arcs going clockwise from the top-left corner; CloseFigure joins them
            // with straight edges.
            caminho.AddArc( area.Left, area.Top, diametro, diametro, 180, 90 );
            caminho.AddArc( area.Right - diametro, area.Top, diametro, diametro, 270, 90 );
            caminho.AddArc( area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0, 90 );
            caminho.AddArc( area.Left, area.Bottom - diametro, diametro, diametro, 90, 90 );
            caminho.CloseFigure();

            return caminho;
        }

        protected override void OnMouseMove( MouseEventArgs e )
        {
            base.OnMouseMove( e );

            try
            {
                var indice = IndiceEm( e.Location );
                var alternarSobMouse = AreaAlternar().Contains( e.Location );

                // Repaints and updates the tooltip only when the hovered item or the footer hover
                // changes, not on every mouse move.
                if ( indice != mIndiceSobMouse || alternarSobMouse != mAlternarSobMouse )
                {
                    mIndiceSobMouse = indice;
                    mAlternarSobMouse = alternarSobMouse;
                    Invalidate();
                    AtualizarDica( TextoDaDica( indice, alternarSobMouse ) );
                }

                Cursor = indice >= 0 || alternarSobMouse ? Cursors.Hand : Cursors.Default;
            }
            catch ( Exception ex )
            {
                ErroHelper.Registrar( ex, "NavegacaoSecoes4X.OnMouseMove" );
            }
        }

        protected override void OnMouseLeave( EventArgs e )
        {
            base.OnMouseLeave( e );

            // Clears hover and tooltip so nothing stays highlighted after the mouse leaves.
            mIndiceSobMouse = -1;
            mAlternarSobMouse = false;
            AtualizarDica( null );
            Invalidate();
        }

        protected override void OnMouseClick( MouseEventArgs e )
        {
            base.OnMouseClick( e );

            // Only left clicks act.
            if ( e.Button != MouseButtons.Left )
            {
                return;
            }

            try
            {
                // The footer is checked first and returns, so an item rectangle reaching into the
                // footer area cannot be clicked there.
                if ( AreaAlternar().Contains( e.Location ) )
                {
                    // The handler is copied to a local so an unsubscription between the check and
                    // the call cannot leave a null.
                    var alternar = AlternarSolicitado;

                    if ( alternar != null )
                    {
                        alternar( this, EventArgs.Empty );
                    }

                    return;
                }

                var indice = IndiceEm( e.Location );
                var evento = SecaoClicada;

                if ( indice >= 0 && evento != null )
                {
                    // IndiceEm returns an index in mItens, so this is the clicked item's Id.
                    evento( this, new SecaoEventArgs4X( mItens[indice].Id ) );
                }
            }
            catch ( Exception ex )
            {
                ErroHelper.Registrar( ex, "NavegacaoSecoes4X.OnMouseClick" );
            }
        }

        /// <summary>
        /// No modo recolhido o ícone precisa do nome do item como dica de ferramenta;
        /// no modo expandido o texto já aparece ao lado do ícone.
        /// </summary>
        private string TextoDaDica( int indice, bool alternar )
        {
            if ( mExpandida )
            {
                return null;
            }

            if ( alternar )
            {
                return TextoExpandir != null ? TextoExpandir() : null;
            }

            if ( indice < 0 )
            {
                return null;
            }

            var item = mItens[indice];
            var texto = item.Texto != null ? item.Texto() : item.Id;
            var contagem = item.Contagem != null ? item.Contagem() : null;

            // Adds the count after a middle dot, e.g. text "Pendências" with count "3" gives
            // "Pendências · 3".
            return string.IsNullOrEmpty( contagem ) ? texto : texto + " · " + contagem;
        }

        private void AtualizarDica( string texto )
        {
            if ( texto == mDicaAtual )
            {
                return;
            }

            mDicaAtual = texto;
            // A null text is passed as empty, which leaves the control without a tooltip.
            mDica.SetToolTip( this, texto ?? string.Empty );
        }

        protected override void Dispose( bool disposing )
        {
            // Also disposes the icons of every item still in the list, so images given through
            // DefinirItens must not be used after the panel is disposed.
            if ( disposing )
            {
                mDica.Dispose();
                mFonteItem.Dispose();
                mFonteItemSelecionado.Dispose();
                mFonteCabecalho.Dispose();
                mFontePequena.Dispose();
                mIconeRecolher.Dispose();
                mIconeExpandir.Dispose();

                foreach ( var item in mItens )
                {
                    if ( item.Icone != null )
                    {
                        item.Icone.Dispose();
                    }

                    if ( item.IconeSelecionado != null )
                    {
                        item.IconeSelecionado.Dispose();
                    }
                }

                mItens.Clear();
            }

            base.Dispose( disposing );
        }
    }
}
