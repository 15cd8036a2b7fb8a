using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANLENOR.Class
{
	// Cores claras do 4X para ToolStrip: fundo da janela, borda, separadores e botão sob o mouse.
	internal sealed class CoresClaras4X : ProfessionalColorTable
	{
		public override Color ToolStripGradientBegin { get { return Tema4X.Janela; } }
		public override Color ToolStripGradientMiddle { get { return Tema4X.Janela; } }
		public override Color ToolStripGradientEnd { get { return Tema4X.Janela; } }
		public override Color ToolStripBorder { get { return Tema4X.Borda; } }
		public override Color SeparatorDark { get { return Tema4X.Borda; } }
		public override Color SeparatorLight { get { return Tema4X.Janela; } }
		public override Color ButtonSelectedHighlight { get { return Tema4X.BotaoJanelaSobMouse; } }
		public override Color ButtonSelectedGradientBegin { get { return Tema4X.BotaoJanelaSobMouse; } }
		public override Color ButtonSelectedGradientMiddle { get { return Tema4X.BotaoJanelaSobMouse; } }
		public override Color ButtonSelectedGradientEnd { get { return Tema4X.BotaoJanelaSobMouse; } }
		public override Color ButtonSelectedBorder { get { return Tema4X.Borda; } }
	}

	// Renderizador da barra clara: filete no topo e texto dos itens em cinza.
	internal sealed class RenderizadorClaro4X : ToolStripProfessionalRenderer
	{
		public RenderizadorClaro4X() : base(new CoresClaras4X())
		{
			// Square corners, so the toolbar edges match the straight top line drawn below.
			RoundedEdges = false;
		}

		// $note: só o filete do topo é desenhado.
		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			using (Pen pincel = new Pen(Tema4X.Borda))
			{
				// Replaces the full border with a single line across the top.
				e.Graphics.DrawLine(pincel, 0, 0, e.ToolStrip.Width, 0);
			}
		}

		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			e.TextColor = Tema4X.Texto2;
			base.OnRenderItemText(e);
		}
	}
}
