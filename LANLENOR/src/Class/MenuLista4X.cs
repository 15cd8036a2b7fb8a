using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Veste um ContextMenuStrip como a lista suspensa do 4X: RenderizadorMenu4X, fonte do kit,
    /// ícones da FamiliaIcones4X e, nos itens sem imagem, o ícone padrão. Os ícones e as fontes
    /// criados aqui são descartados em Dispose; o menu continua do chamador.
    /// </summary>
    internal sealed class MenuLista4X : IDisposable
    {
        private const int TAMANHO_ICONE = 16;

        private readonly ContextMenuStrip mMenu;
        private readonly float mEscala;
        private readonly Font mFonteTexto;
        private readonly Font mFonteContagem;
        private readonly Dictionary<string, Bitmap> mIcones = new Dictionary<string, Bitmap>(StringComparer.Ordinal);

        public MenuLista4X(ContextMenuStrip menu, float escala)
        {
            mMenu = menu;
            mEscala = escala > 0 ? escala : 1f;
            mFonteTexto = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point);
            mFonteContagem = new Font("Segoe UI Semibold", 8.25f, FontStyle.Regular, GraphicsUnit.Point);
            menu.Renderer = new RenderizadorMenu4X(mEscala, mFonteContagem);
            menu.Font = mFonteTexto;
            menu.BackColor = Tema4X.Fundo;
            menu.ShowCheckMargin = false;
            menu.ShowImageMargin = true;
            menu.ImageScalingSize = new Size(E(TAMANHO_ICONE), E(TAMANHO_ICONE));
            menu.Padding = new Padding(0, E(4), 0, E(4));
            // Menus rebuilt in their own Opening handler are styled after it, since this handler
            // is added later.
            menu.Opening += AoAbrir;
            EstilizarItens();
        }

        /// <summary>
        /// Ícone dado aos itens sem imagem quando o menu abre (ou em EstilizarItens).
        /// </summary>
        public string IconePadrao { get; set; }

        private int E(int px)
        {
            return (int)Math.Round(px * mEscala);
        }

        /// <summary>
        /// O ícone id no tamanho do menu. Um só bitmap por id, dono esta lista: não o descarte.
        /// </summary>
        public Image Icone(string id)
        {
            Bitmap icone;
            if (!mIcones.TryGetValue(id, out icone))
            {
                icone = FamiliaIcones4X.Criar(id, E(TAMANHO_ICONE), null, Tema4X.Fundo);
                mIcones[id] = icone;
            }
            return icone;
        }

        /// <summary>
        /// Acrescenta um item com ícone e, à direita, a contagem (no lugar do atalho, que o
        /// renderizador escreve com a fonte de contagem). Marcada é o estado escolhido, sem
        /// marcar ao clicar.
        /// </summary>
        public void Acrescentar(string texto, string icone, int contagem, bool marcada, EventHandler aoClicar)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(texto, string.IsNullOrEmpty(icone) ? null : Icone(icone), aoClicar);
            item.ShortcutKeyDisplayString = contagem.ToString("N0", CultureInfo.CurrentCulture);
            item.Checked = marcada;
            mMenu.Items.Add(item);
            Estilizar(item);
        }

        public void EstilizarItens()
        {
            foreach (ToolStripItem item in mMenu.Items)
            {
                ToolStripMenuItem itemDeMenu = item as ToolStripMenuItem;
                if (itemDeMenu != null)
                    Estilizar(itemDeMenu);
            }
        }

        private void Estilizar(ToolStripMenuItem item)
        {
            if (item.Image == null && !string.IsNullOrEmpty(IconePadrao))
                item.Image = Icone(IconePadrao);
            item.Padding = new Padding(0, E(2), 0, E(2));
        }

        private void AoAbrir(object sender, System.ComponentModel.CancelEventArgs e)
        {
            EstilizarItens();
        }

        public void Dispose()
        {
            mMenu.Opening -= AoAbrir;
            foreach (Bitmap icone in mIcones.Values)
                icone.Dispose();
            mIcones.Clear();
            mFonteTexto.Dispose();
            mFonteContagem.Dispose();
        }
    }
}
