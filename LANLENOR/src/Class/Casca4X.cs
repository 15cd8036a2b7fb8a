/*
 * Temporarily rearranges a form and undoes the changes later. AjustarJanela resizes and centres
 * the window on its screen, Mover moves a control to another parent, and Ocultar hides a control.
 * Each of these records the prior state in this object's fields or lists, and Desfazer restores
 * everything: moved controls in reverse order, then hidden controls, then the window. Executar
 * runs one step and logs any exception under the context passed to the constructor, so a failing
 * step does not abort the rest.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    internal sealed class Casca4X
    {
        /// <summary>
        /// Margin kept free on each screen axis, scaled by Estilo4X.E before it is subtracted from
        /// the working area.
        /// </summary>
        private const int FOLGA_TELA = 40;
        private const int RDW_INVALIDATE = 0x0001;
        private const int RDW_ERASE = 0x0004;
        private const int RDW_ALLCHILDREN = 0x0080;
        private const int RDW_FRAME = 0x0400;

        [DllImport("user32.dll", EntryPoint = "RedrawWindow")]
        private static extern bool RedesenharJanela(IntPtr janela, IntPtr area, IntPtr regiao, int opcoes);

        private readonly Form mForm;
        private readonly Estilo4X mEstilo;
        private readonly string mContexto;
        private readonly List<Posicao> mPosicoes = new List<Posicao>();
        private readonly List<Control> mOcultados = new List<Control>();
        private Rectangle mLimites;
        private FormBorderStyle mBorda;
        private Size mMinimo;
        private bool mMaximizar;
        private FormWindowState mEstado;
        private bool mJanelaAjustada;

        public Casca4X(Form form, Estilo4X estilo, string contexto)
        {
            mForm = form;
            mEstilo = estilo;
            mContexto = contexto;
        }

        public void AjustarJanela(int largura, int altura, int larguraMinima, int alturaMinima)
        {
            // The original bounds, border style, maximize box, window state and minimum size are
            // captured before anything changes, so Desfazer can restore them.
            mLimites = mForm.Bounds;
            mBorda = mForm.FormBorderStyle;
            mMinimo = mForm.MinimumSize;
            mMaximizar = mForm.MaximizeBox;
            mEstado = mForm.WindowState;
            mJanelaAjustada = true;

            // Before the handle exists the form has no screen yet, so the screen under the mouse
            // cursor is used instead.
            Screen tela = mForm.IsHandleCreated ? Screen.FromControl(mForm) : Screen.FromPoint(Cursor.Position);
            Rectangle area = tela.WorkingArea;
            // The requested size is scaled and capped to the working area minus the margin. For
            // example, with a working area 1366 wide, scale 1 and largura 1600, the width is
            // min(1600, 1326) = 1326.
            int larguraFinal = Math.Min(mEstilo.E(largura), area.Width - mEstilo.E(FOLGA_TELA));
            int alturaFinal = Math.Min(mEstilo.E(altura), area.Height - mEstilo.E(FOLGA_TELA));

            mForm.FormBorderStyle = FormBorderStyle.Sizable;
            mForm.MaximizeBox = true;
            // The minimum size is capped to the final size so it never exceeds the size set on the
            // next line.
            mForm.MinimumSize = new Size(Math.Min(mEstilo.E(larguraMinima), larguraFinal), Math.Min(mEstilo.E(alturaMinima), alturaFinal));
            mForm.Size = new Size(larguraFinal, alturaFinal);

            // Without a handle, the default start position could override the Location set below,
            // so Manual is chosen first.
            if (!mForm.IsHandleCreated)
                mForm.StartPosition = FormStartPosition.Manual;
            mForm.Location = new Point(
                area.Left + (area.Width - larguraFinal) / 2,
                area.Top + (area.Height - alturaFinal) / 2);
        }

        /// <summary>
        /// Records parent, z-order index, dock, anchor and bounds before reparenting; a parentless
        /// control is recorded with index 0.
        /// </summary>
        public void Mover(Control bloco, Control destino, DockStyle encaixe)
        {
            Posicao posicao = new Posicao();
            posicao.Controle = bloco;
            posicao.Pai = bloco.Parent;
            posicao.Indice = bloco.Parent != null ? bloco.Parent.Controls.GetChildIndex(bloco) : 0;
            posicao.Dock = bloco.Dock;
            posicao.Anchor = bloco.Anchor;
            posicao.Limites = bloco.Bounds;
            mPosicoes.Add(posicao);

            bloco.Parent = destino;
            bloco.Dock = encaixe;
        }

        public void Ocultar(Control controle)
        {
            controle.Visible = false;
            mOcultados.Add(controle);
        }

        public void Desfazer()
        {
            // Undone newest-first, so a control moved more than once ends up back at its first
            // recorded place.
            for (int i = mPosicoes.Count - 1; i >= 0; i--)
            {
                Posicao posicao = mPosicoes[i];
                Executar(() =>
                {
                    // Dock is cleared first so the recorded Bounds take effect, then the original
                    // Dock is reapplied last.
                    posicao.Controle.Dock = DockStyle.None;
                    posicao.Controle.Parent = posicao.Pai;
                    if (posicao.Pai != null)
                        posicao.Pai.Controls.SetChildIndex(posicao.Controle, posicao.Indice);
                    posicao.Controle.Bounds = posicao.Limites;
                    posicao.Controle.Anchor = posicao.Anchor;
                    posicao.Controle.Dock = posicao.Dock;
                }, "Desfazer");
            }
            mPosicoes.Clear();

            foreach (Control controle in mOcultados)
                controle.Visible = true;
            mOcultados.Clear();

            // Only runs after AjustarJanela, and the flag is reset so a second Desfazer leaves the
            // window alone.
            if (mJanelaAjustada)
            {
                mForm.MinimumSize = mMinimo;
                mForm.FormBorderStyle = mBorda;
                mForm.MaximizeBox = mMaximizar;
                // The form is put in Normal state before Bounds is restored, so the bounds apply
                // to the normal window; the saved state is reapplied afterwards.
                mForm.WindowState = FormWindowState.Normal;
                mForm.Bounds = mLimites;
                mForm.WindowState = mEstado;
                mJanelaAjustada = false;
            }
        }

        public void Descartar(Control raiz, params Control[] blocos)
        {
            if (raiz == null)
                return;

            // If raiz is the control itself or an ancestor of any given bloco, it is only hidden;
            // otherwise it is removed from the form and disposed.
            foreach (Control bloco in blocos)
            {
                for (Control atual = bloco; atual != null; atual = atual.Parent)
                {
                    if (ReferenceEquals(atual, raiz))
                    {
                        raiz.Visible = false;
                        return;
                    }
                }
            }

            mForm.Controls.Remove(raiz);
            raiz.Dispose();
        }

        public void TornarOpaca()
        {
            // Does nothing before the handle exists, while the form is hidden, or when it is
            // already fully opaque.
            if (!mForm.IsHandleCreated || !mForm.Visible || mForm.Opacity >= 1d)
                return;

            Executar(() =>
            {
                mForm.Opacity = 1d;
                // Invalidates and erases the whole window, its children and its frame, so
                // everything repaints after the opacity change.
                RedesenharJanela(mForm.Handle, IntPtr.Zero, IntPtr.Zero, RDW_INVALIDATE | RDW_ALLCHILDREN | RDW_ERASE | RDW_FRAME);
            }, "TornarOpaca");
        }

        public void Executar(Action passo, string nome)
        {
            try
            {
                passo();
            }
            catch (Exception ex)
            {
                // The exception is logged as context.step and swallowed, so callers continue with
                // their next step.
                ErroHelper.Registrar(ex, mContexto + "." + nome);
            }
        }

        /// <summary>
        /// Snapshot taken by Mover and consumed by Desfazer.
        /// </summary>
        private sealed class Posicao
        {
            public Control Controle;
            public Control Pai;
            public int Indice;
            public DockStyle Dock;
            public AnchorStyles Anchor;
            public Rectangle Limites;
        }
    }
}
