/*
 * Keeps a warning label tidy and shows it as a strip the user can close. AvisosTemporarios4X
 * listens to the label's TextChanged event and splits the text on " | ". It classifies each part
 * by matching it against translated message templates and drops parts the user already closed. It
 * removes result parts on a timer, and removes waiting parts once the device answers. FaixaAviso4X
 * owns the panel that paints the label text, icon and close button, sizes it to at most three
 * lines, and hides it while the text is empty. The filtering handler is attached to TextChanged
 * before the strip's own handler, so the strip is sized from the text after filtering.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    // Avisos temporários do Ajuste do Dispositivo. Ficam num rótulo só: cada mensagem
    // é uma parte, separada das outras por uma barra. As de resultado saem depois do
    // tempo de ler; as de espera saem quando o aparelho responde, se já passaram desse
    // tempo. O "x" tira todas e lembra as que foram fechadas.
    internal sealed class AvisosTemporarios4X : IDisposable
    {
        /// <summary>
        /// Milliseconds a message stays before it may go: the interval of the result timer, and the
        /// minimum age before AparelhoRespondeu removes waiting messages.
        /// </summary>
        public const int TempoParaLerMs = 5000;

        /// <summary>
        /// Used both to join parts when rewriting and to split them when reading; the spaces belong
        /// to the separator, so a bare "|" inside a message does not split it.
        /// </summary>
        private const string SEPARADOR = " | ";

        private readonly Label mRotulo;
        /// <summary>
        /// Maps a language key to a message type; each key is translated again on every
        /// classification, so the templates follow the current language.
        /// </summary>
        private readonly IDictionary<string, TipoAviso4X> mTipos;
        /// <summary>
        /// Tells whether a device operation is running, which decides whether closed messages are
        /// remembered only for that operation.
        /// </summary>
        private readonly Func<bool> mOcupado;
        private readonly Timer mTempo;
        /// <summary>
        /// Parts currently shown, keyed by their exact text, with the type found for each; rebuilt
        /// on every outside text change and trimmed by TirarPartes.
        /// </summary>
        private readonly Dictionary<string, TipoAviso4X> mAtuais = new Dictionary<string, TipoAviso4X>();
        /// <summary>
        /// Condition messages closed by the user; they stay hidden for the lifetime of this object,
        /// busy or not.
        /// </summary>
        private readonly HashSet<string> mCondicoesFechadas = new HashSet<string>();
        /// <summary>
        /// Any message closed while an operation was running; emptied at the first text change seen
        /// while idle.
        /// </summary>
        private readonly HashSet<string> mFechadosNaOperacao = new HashSet<string>();
        /// <summary>
        /// Time of the last outside text change; AparelhoRespondeu measures the age of waiting
        /// messages from it.
        /// </summary>
        private DateTime mDesdeUtc;
        /// <summary>
        /// True while Escrever sets the label text, so AoMudarTexto ignores the change it caused
        /// and mAtuais is not rebuilt.
        /// </summary>
        private bool mAjustando;

        public AvisosTemporarios4X(Label rotulo, IDictionary<string, TipoAviso4X> tipos, Func<bool> ocupado)
        {
            mRotulo = rotulo;
            mTipos = tipos;
            mOcupado = ocupado;
            // A Windows Forms timer, so Tick runs on the UI thread and can touch the label
            // directly.
            mTempo = new Timer { Interval = TempoParaLerMs };
            mTempo.Tick += AoPassarTempo;
            mRotulo.TextChanged += AoMudarTexto;
        }

        /// <summary>O "x": derruba todas as mensagens, também as que já sairiam sozinhas.</summary>
        public void FecharPeloUsuario()
        {
            // What is being closed is recorded before clearing, because clearing the text fires
            // AoMudarTexto, which empties mAtuais.
            foreach (KeyValuePair<string, TipoAviso4X> parte in mAtuais)
            {
                if (parte.Value == TipoAviso4X.Condicao)
                    mCondicoesFechadas.Add(parte.Key);
                if (mOcupado())
                    mFechadosNaOperacao.Add(parte.Key);
            }
            mRotulo.Text = string.Empty;
        }

        /// <summary>O aparelho respondeu: sai a de espera, se ela já passou do tempo de ler.</summary>
        public void AparelhoRespondeu()
        {
            // Age is measured from the last outside text change, not from when each part appeared;
            // a response arriving sooner leaves the waiting message for a later response.
            if ((DateTime.UtcNow - mDesdeUtc).TotalMilliseconds >= TempoParaLerMs)
                TirarPartes(TipoAviso4X.EsperaResposta);
        }

        private void AoMudarTexto(object sender, EventArgs e)
        {
            // Changes made by Escrever are skipped; otherwise each rewrite would restart the timer
            // and the clock.
            if (mAjustando) { return; }
            // Fora da operação, os avisos fechados nela podem voltar a aparecer.
            if (!mOcupado())
                mFechadosNaOperacao.Clear();

            // Each new text restarts the cycle: the timer is stopped here and started again below
            // only if result parts remain, so results get a full TempoParaLerMs from this change.
            mTempo.Stop();
            mAtuais.Clear();
            mDesdeUtc = DateTime.UtcNow;
            List<string> partes = Partes(mRotulo.Text);
            List<string> ficam = new List<string>();
            foreach (string parte in partes)
            {
                TipoAviso4X tipo = TipoDe(parte);
                // A closed condition message stays hidden; other types stay hidden only while the
                // operation in which they were closed is still running.
                bool fechado = mFechadosNaOperacao.Contains(parte)
                    || (tipo == TipoAviso4X.Condicao && mCondicoesFechadas.Contains(parte));
                if (fechado) { continue; }
                ficam.Add(parte);
                mAtuais[parte] = tipo;
            }
            // Suprime o reescrever que não mudou nada.
            if (ficam.Count != partes.Count)
                Escrever(ficam);

            // Example: "Saved | Waiting for device" with "Saved" classified as Resultado starts
            // the timer; after 5000 ms only "Waiting for device" remains.
            if (mAtuais.ContainsValue(TipoAviso4X.Resultado))
                mTempo.Start();
        }

        private void AoPassarTempo(object sender, EventArgs e)
        {
            // Stopped at once so Tick fires only once per text change.
            mTempo.Stop();
            if (!mRotulo.IsDisposed)
                TirarPartes(TipoAviso4X.Resultado);
        }

        /// <summary>Sai do rótulo o que era do tipo, e fica o que for de outros.</summary>
        private void TirarPartes(TipoAviso4X tipo)
        {
            // Nothing of that type is shown, so the label is not rewritten and no TextChanged is
            // raised.
            if (!mAtuais.ContainsValue(tipo)) { return; }
            List<string> ficam = new List<string>();
            // Reads the current label text so the remaining parts keep their order, including
            // parts of other types and unclassified ones.
            foreach (string parte in Partes(mRotulo.Text))
            {
                TipoAviso4X t;
                if (mAtuais.TryGetValue(parte, out t) && t == tipo)
                    mAtuais.Remove(parte);
                else
                    ficam.Add(parte);
            }
            // Goes through Escrever, so the removals in mAtuais are kept and the map is not
            // rebuilt from the new text.
            Escrever(ficam);
        }

        private void Escrever(List<string> partes)
        {
            mAjustando = true;
            // The finally clears the flag even if a TextChanged handler throws; otherwise every
            // later change would be ignored.
            try { mRotulo.Text = string.Join(SEPARADOR, partes); }
            finally { mAjustando = false; }
        }

        private static List<string> Partes(string texto)
        {
            List<string> partes = new List<string>();
            // Parts are not trimmed, so their keys keep their spaces; whitespace-only parts are
            // dropped. Example: "A | B | " gives ["A", "B"].
            foreach (string parte in (texto ?? string.Empty).Split(new[] { SEPARADOR }, StringSplitOptions.RemoveEmptyEntries))
                if (parte.Trim().Length > 0)
                    partes.Add(parte);
            return partes;
        }

        private TipoAviso4X TipoDe(string parte)
        {
            // The first matching entry in enumeration order wins; a text that matches no template
            // is Fica, which neither the timer nor a response removes.
            foreach (KeyValuePair<string, TipoAviso4X> chaveDoTipo in mTipos)
                if (EhDoModelo(parte, LanguageManager.T(chaveDoTipo.Key)))
                    return chaveDoTipo.Value;
            return TipoAviso4X.Fica;
        }

        /// <summary>Se o texto foi a mensagem de um modelo, os mesmos textos com outros números.</summary>
        private static bool EhDoModelo(string texto, string modelo)
        {
            // Splits the template on placeholders such as {0}; only the text before the first
            // placeholder and after the last one is compared, and the literals in between are not
            // checked.
            string[] partes = Regex.Split(modelo, @"\{\d+\}");
            if (partes.Length == 1)
                return texto == modelo;
            string inicio = partes[0];
            string fim = partes[partes.Length - 1];
            // The length check keeps the head and tail from overlapping. Example: template "Copy
            // {0} of {1}" gives head "Copy " and an empty tail, so both "Copy 3 of 5" and "Copy x"
            // match.
            return texto.Length >= inicio.Length + fim.Length
                && texto.StartsWith(inicio, StringComparison.Ordinal)
                && texto.EndsWith(fim, StringComparison.Ordinal);
        }

        public void Dispose()
        {
            // Unhooks from the label first, so a later text change does not reach a disposed
            // timer.
            mRotulo.TextChanged -= AoMudarTexto;
            mTempo.Stop();
            mTempo.Dispose();
        }
    }

    // A própria faixa: os textos quebram em até três linhas; os que não cabem,
    // terminam em "…". Some quando não tem texto, e reaparece ao chegar um.
    internal sealed class FaixaAviso4X
    {
        /// <summary>
        /// Most lines the panel grows to; longer text is cut with an ellipsis when painted.
        /// </summary>
        private const int LINHAS = 3;
        /// <summary>
        /// Gap in unscaled pixels above the warning box inside the panel.
        /// </summary>
        private const int FOLGA = 8;

        private readonly Label mRotulo;
        private readonly Estilo4X mEstilo;
        private readonly ToolTip mDica;
        private readonly Image mIcone;
        private readonly BotaoFecharAviso4X mFechar;
        private readonly PainelEstilo4X mPainel;

        public FaixaAviso4X(Label rotulo, Estilo4X estilo, ToolTip dica, IDictionary<string, TipoAviso4X> tipos, Func<bool> ocupado)
        {
            mRotulo = rotulo;
            mEstilo = estilo;
            mDica = dica;
            mIcone = estilo.Icone("alerta-triangulo", 16, Color.FromArgb(180, 83, 9), Tema4X.Fundo);

            mPainel = Estilo4X.NovoPainel("pnlAviso4X", Estilo4X.FundoArea, DockStyle.Top);
            // Starts collapsed and hidden until Ajustar sees text.
            mPainel.Height = 0;
            mPainel.Visible = false;
            mPainel.Paint += Desenhar;
            // A width change rewraps the text, so the height is recomputed on every resize.
            mPainel.Resize += (s, e) => Ajustar();

            Avisos = estilo.Guardar(new AvisosTemporarios4X(rotulo, tipos, ocupado));
            // The tooltip shows the close hint while the pointer is over the x and the full text
            // elsewhere, because the painted text may be cut.
            mFechar = estilo.Guardar(new BotaoFecharAviso4X(
                mPainel, estilo.Escala, Estilo4X.TextoAviso, Estilo4X.FundoAviso,
                AreaDoAviso, Avisos.FecharPeloUsuario,
                sobre => mDica.SetToolTip(mPainel, sobre ? LanguageManager.T("ConfigDispositivo_FecharAviso") : mRotulo.Text.Trim())));

            mRotulo.TextChanged += (s, e) => Ajustar();
        }

        public Control Painel { get { return mPainel; } }
        public AvisosTemporarios4X Avisos { get; private set; }

        /// <summary>Onde sai o "x" do aviso.</summary>
        public Rectangle AreaDoX { get { return mFechar.Area; } }

        public void Ajustar()
        {
            try
            {
                string texto = mRotulo.Text.Trim();
                bool ha = texto.Length > 0;
                // Without a parent there is no width to measure; the height is kept and only
                // visibility is updated.
                Control pai = mPainel.Parent;
                if (ha && pai != null)
                {
                    // Width left for text: parent client width minus padding, the E(40) left area
                    // and the space reserved for the x, never below E(100).
                    int largura = Math.Max(mEstilo.E(100), pai.ClientSize.Width - pai.Padding.Horizontal - mEstilo.E(40) - mFechar.ReservaDireita);
                    // Height of one line in the text font, used for the three-line cap.
                    int linha = TextRenderer.MeasureText("Ag", mEstilo.FonteTexto).Height;
                    int usada = TextRenderer.MeasureText(texto, mEstilo.FonteTexto, new Size(largura, 0), TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak).Height;
                    // Example at scale 1 with 15-pixel lines: text that wraps to five lines uses
                    // 75, capped at 45, so the height is 8 + 45 + 12 = 65.
                    int altura = mEstilo.E(FOLGA) + Math.Min(usada, linha * LINHAS) + mEstilo.E(12);
                    // A height change raises Resize, which runs Ajustar once more; that pass
                    // computes the same height and stops here.
                    if (mPainel.Height != altura)
                        mPainel.Height = altura;
                    mDica.SetToolTip(mPainel, texto);
                }
                if (mPainel.Visible != ha)
                    mPainel.Visible = ha;
                // Repaints even when size and visibility are unchanged, since the text itself may
                // have changed.
                mPainel.Invalidate();
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "FaixaAviso4X.Ajustar"); }
        }

        private Rectangle AreaDoAviso()
        {
            int margem = mEstilo.E(FOLGA);
            // Width and height lose one pixel because DrawRectangle paints one pixel past the
            // right and bottom edges.
            return new Rectangle(0, margem, mPainel.Width - 1, mPainel.Height - margem - 1);
        }

        private void Desenhar(object sender, PaintEventArgs e)
        {
            try
            {
                Rectangle area = AreaDoAviso();
                // While the panel is collapsed the box has no height and nothing is painted.
                if (area.Height <= 0) { return; }
                using (SolidBrush fundo = new SolidBrush(Estilo4X.FundoAviso))
                using (Pen borda = new Pen(Estilo4X.BordaAviso))
                {
                    e.Graphics.FillRectangle(fundo, area);
                    e.Graphics.DrawRectangle(borda, area);
                }
                e.Graphics.DrawImage(mIcone, mEstilo.E(14), area.Top + mEstilo.E(6), mIcone.Width, mIcone.Height);
                // Text starts to the right of the icon and stops before the area kept for the x;
                // EndEllipsis marks text that overflows the capped height.
                Rectangle texto = new Rectangle(mEstilo.E(38), area.Top + mEstilo.E(5), mPainel.Width - mEstilo.E(40) - mFechar.ReservaDireita, area.Height - mEstilo.E(8));
                TextRenderer.DrawText(e.Graphics, mRotulo.Text.Trim(), mEstilo.FonteTexto, texto,
                    Estilo4X.TextoAviso, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
                mFechar.Desenhar(e.Graphics);
            }
            catch (Exception ex) { ErroHelper.Registrar(ex, "FaixaAviso4X.Desenhar"); }
        }
    }
}
