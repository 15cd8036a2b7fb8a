using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LANLENOR.Class
{
	// Menu suspenso do 4X: fundo branco, item destacado com cantos arredondados e itens marcados em lilás.
	// TODAS as medidas passam por E(), que aplica a escala do monitor.
	internal sealed class RenderizadorMenu4X : ToolStripProfessionalRenderer
	{
		private static readonly Color FUNDO_MARCADO = Color.FromArgb(239, 235, 255);    //EFEBFF
		private static readonly Color BORDA_MARCADO = Color.FromArgb(201, 189, 246);    //C9BDF6
		private static readonly Color TEXTO_MARCADO = Color.FromArgb(63, 43, 176);      //3F2BB0

		private readonly float mEscala;
		private readonly Font mFonteContagem;

		public RenderizadorMenu4X(float escala, Font fonteContagem) : base(new CoresClaras4X())
		{
			mEscala = escala;
			mFonteContagem = fonteContagem;
			RoundedEdges = false;
		}

		public bool BordaPeloSistema { get; set; }

		private int E(int px)
		{
			// Example: at 150% scale, E(6) gives 9 px; values are rounded to the nearest integer.
			return (int)Math.Round(px * mEscala);
		}

		protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
		{
			using (SolidBrush pincel = new SolidBrush(Tema4X.Fundo))
			{
				e.Graphics.FillRectangle(pincel, e.AffectedBounds);
			}
		}

		// Não pinta a faixa de ícones à esquerda.
		protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
		{
		}

		protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
		{
			if (BordaPeloSistema)
			{
				return;
			}
			using (Pen pincel = new Pen(Tema4X.BordaCampo))
			{
				e.Graphics.DrawRectangle(pincel, 0, 0, e.ToolStrip.Width - 1, e.ToolStrip.Height - 1);
			}
		}

		// Marcado por código como estado: item com Checked e sem CheckOnClick.
		private static bool Escolhido(ToolStripItem item)
		{
			ToolStripMenuItem itemDeMenu = item as ToolStripMenuItem;
			return itemDeMenu != null && itemDeMenu.Checked && !itemDeMenu.CheckOnClick;
		}

		protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
		{
			bool escolhido = Escolhido(e.Item);
			bool destacado = e.Item.Selected && e.Item.Enabled;
			if (!escolhido && !destacado)
			{
				return;
			}
			// Inset by 4 px on each side and 1 px top and bottom, scaled. The extra -1 keeps the
			// outline from being cut off at the right and bottom edges.
			Rectangle retangulo = new Rectangle(E(4), E(1), e.Item.Width - E(8) - 1, e.Item.Height - E(2) - 1);
			Graphics g = e.Graphics;
			SmoothingMode modoAnterior = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using (GraphicsPath caminho = Estilo4X.Caminho(retangulo, E(6)))
			using (SolidBrush pincel = new SolidBrush(escolhido ? FUNDO_MARCADO : Tema4X.BotaoJanelaSobMouse))
			{
				g.FillPath(pincel, caminho);
				if (escolhido)
				{
					using (Pen lapis = new Pen(BORDA_MARCADO))
					{
						g.DrawPath(lapis, caminho);
					}
				}
			}
			// The smoothing mode is restored so text and separators drawn later are not
			// antialiased.
			g.SmoothingMode = modoAnterior;
		}

		// A marca de seleção não é desenhada: o fundo já indica o item escolhido.
		protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
		{
		}

		// Imagens de itens habilitados são desenhadas direto; as demais seguem a base.
		protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
		{
			if (e.Image == null || !e.Item.Enabled)
			{
				base.OnRenderItemImage(e);
				return;
			}
			e.Graphics.DrawImage(e.Image, e.ImageRectangle);
		}

		// O texto do atalho sai em cinza (ou na cor de destaque, se escolhido) e com a fonte de contagem.
		protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
		{
			ToolStripMenuItem itemDeMenu = e.Item as ToolStripMenuItem;
			bool escolhido = Escolhido(e.Item);
			// The item text and the shortcut text are rendered through separate calls to this
			// method. The shortcut is recognized by its string, and it is not treated as a
			// shortcut when it equals the label.
			bool atalho = itemDeMenu != null && !string.IsNullOrEmpty(itemDeMenu.ShortcutKeyDisplayString)
				&& e.Text == itemDeMenu.ShortcutKeyDisplayString && e.Text != itemDeMenu.Text;
			if (!e.Item.Enabled)
			{
				e.TextColor = Tema4X.Texto3;
			}
			else if (atalho)
			{
				e.TextColor = escolhido ? Tema4X.Acento : Tema4X.Texto3;
				e.TextFont = mFonteContagem;
			}
			else
			{
				e.TextColor = escolhido ? TEXTO_MARCADO : Tema4X.Texto;
			}
			base.OnRenderItemText(e);
		}

		protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
		{
			int y = e.Item.Height / 2;
			using (Pen pincel = new Pen(Tema4X.Borda))
			{
				// A horizontal line across the middle, inset 10 px (scaled) at each end.
				e.Graphics.DrawLine(pincel, E(10), y, e.Item.Width - E(10), y);
			}
		}
	}
}
