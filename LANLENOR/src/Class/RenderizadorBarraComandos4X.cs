/*
 * Paints ToolStrip command bars in a flat style: a solid background, one line along the top, short
 * vertical separators and rounded button backgrounds. One item given to the constructor is the
 * highlighted action and gets an accent-colored fill in every state; other buttons get a fill only
 * on hover or press. CorDoFundo picks the fill color and OnRenderButtonBackground draws it as a
 * rounded shape. Item text is drawn by the base renderer after its color is forced to
 * Tema4X.Texto2.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Repinta as barras de comandos no estilo flat do 4X.
    /// </summary>
    internal sealed class RenderizadorBarraComandos4X : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Corner radius, so each corner arc has an 8 px diameter.
        /// </summary>
        private const int RAIO = 4;

        /// <summary>
        /// Compared by reference in CorDoFundo; null means no item is highlighted.
        /// </summary>
        private readonly ToolStripItem mDestaque;

        public RenderizadorBarraComandos4X( ToolStripItem destaque )
            : base( new CoresClaras4X() )
        {
            mDestaque = destaque;

            /// Sem cantos arredondados na barra.
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBackground( ToolStripRenderEventArgs e )
        {
            using ( var pincel = new SolidBrush( Tema4X.Fundo ) )
            {
                e.Graphics.FillRectangle( pincel, e.AffectedBounds );
            }
        }

        protected override void OnRenderToolStripBorder( ToolStripRenderEventArgs e )
        {
            /// Linha fina no topo da barra.
            using ( var borda = new Pen( Tema4X.Borda ) )
            {
                e.Graphics.DrawLine( borda, 0, 0, e.ToolStrip.Width, 0 );
            }
        }

        protected override void OnRenderButtonBackground( ToolStripItemRenderEventArgs e )
        {
            try
            {
                var item = e.Item;
                var cor = CorDoFundo( item );

                if ( cor == null )
                {
                    // With no color the button paints nothing, leaving the bar background visible.
                    return;
                }

                /// 1 px de margem para o arredondamento respirar dentro da altura da barra.
                var area = new Rectangle( 1, 1, item.Width - 3, item.Height - 3 );
                // The graphics state is saved and restored so antialiasing does not carry into the
                // base renderer's later drawing; for a 60×30 button the area is (1, 1, 57, 27).
                var estado = e.Graphics.Save();

                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                using ( var caminho = RetanguloArredondado( area, RAIO ) )
                using ( var pincel = new SolidBrush( cor.Value ) )
                {
                    e.Graphics.FillPath( pincel, caminho );
                }

                e.Graphics.Restore( estado );
            }
            catch ( Exception ex )
            {
                // On failure the error is logged and the button is left without a background.
                ErroHelper.Registrar( ex, "RenderizadorBarraComandos4X.OnRenderButtonBackground" );
            }
        }

        protected override void OnRenderSeparator( ToolStripSeparatorRenderEventArgs e )
        {
            /// Separador vertical curto.
            var x = e.Item.Width / 2;

            using ( var pincel = new Pen( Tema4X.Borda ) )
            {
                // Runs from 8 px below the top to 8 px above the bottom, e.g. y 8 to 22 on a 30 px
                // item; on items shorter than 16 px it collapses to the single point y 8.
                e.Graphics.DrawLine( pincel, x, 8, x, Math.Max( 8, e.Item.Height - 8 ) );
            }
        }

        protected override void OnRenderItemText( ToolStripItemTextRenderEventArgs e )
        {
            // Every item, including the highlighted one, gets this text color.
            e.TextColor = Tema4X.Texto2;
            base.OnRenderItemText( e );
        }

        /// <summary>
        /// O item de destaque usa a cor de destaque; os demais só ganham fundo ao passar o
        /// mouse ou ao serem pressionados.
        /// </summary>
        private Color? CorDoFundo( ToolStripItem item )
        {
            if ( item == mDestaque )
            {
                // The highlight checks run in order: disabled (accent at alpha 150), then pressed,
                // then hover, then plain accent.
                if ( !item.Enabled )
                {
                    return Color.FromArgb( 150, Tema4X.Acento );
                }

                if ( item.Pressed )
                {
                    return Tema4X.AcentoPressionado;
                }

                return item.Selected ? Tema4X.AcentoSobMouse : Tema4X.Acento;
            }

            // Other buttons use the border color when pressed and the hover color when selected;
            // otherwise they get null, meaning no fill.
            if ( item.Pressed )
            {
                return Tema4X.Borda;
            }

            return item.Selected ? Tema4X.BotaoJanelaSobMouse : (Color?)null;
        }

        private static GraphicsPath RetanguloArredondado( Rectangle area, int raio )
        {
            // The diameter is twice the radius, 8 px with RAIO, and the arcs are laid out as in
            // the navigation panel's helper.
            var diametro = raio * 2;
            var caminho = new GraphicsPath();

            caminho.AddArc( area.Left, area.Top, diametro, diametro, 180, 90 );
            caminho.AddArc( area.Right - diametro, area.Top, diametro, diametro, 270, 90 );
            caminho.AddArc( area.Right - diametro, area.Bottom - diametro, diametro, diametro, 0, 90 );
            caminho.AddArc( area.Left, area.Bottom - diametro, diametro, diametro, 90, 90 );
            caminho.CloseFigure();

            return caminho;
        }
    }
}
