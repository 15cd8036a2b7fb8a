/*
 * Modal dialog that names and saves a SetupDispositivo built by the caller. The constructor builds
 * the header text, registers three text boxes with a MolduraCampos4X and lays everything out once
 * in Dispor. The header, warnings, labels and error line are painted on Corpo, not placed as
 * controls. Confirm validates the name, copies name and comment into the setup and saves it on a
 * pool thread through classTblSetupDispositivo. While that runs, Ocupar locks the form and
 * OnFormClosing refuses user closes. On success the setup gets its new Id and the dialog closes
 * with OK; on failure the message appears in the error line and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Guarda os valores lidos como um setup, com nome e comentário.
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    internal sealed class dlgGuardarSetup : DialogoSetup
    {
        private const int LARGURA = 520;
        private const int ALTURA_CAMPO = 28;
        private const int LARGURA_TIPO = 116;

        /// <summary>
        /// Changed in place: Nome, Comentario and Id are written here and seen by the caller after
        /// OK.
        /// </summary>
        private readonly SetupDispositivo mSetup;
        private readonly string mTextoQuadro;
        private readonly IList<string> mAvisos;
        private readonly MolduraCampos4X mMoldura;

        private Rectangle mAreaQuadro;
        private Rectangle mAreaAvisos;
        private Rectangle mAreaErro;

        private bool mGravando;

        private readonly TextBox txtTipo = new TextBox();
        private readonly TextBox txtNome = new TextBox();
        private readonly TextBox txtComentario = new TextBox();
        /// <summary>
        /// An empty string means no error line is shown.
        /// </summary>
        private string mErro = string.Empty;

        public dlgGuardarSetup(SetupDispositivo setup, DateTime? lidoEm, IList<string> avisos)
        {
            mSetup = setup;
            mAvisos = avisos;

            Text = TextosSetup.T("guardarSetup");
            DefinirIcone("setup-guardar");

            btnConfirmar.Text = TextosSetup.T("guardar");
            btnConfirmar.Click += async (s, e) => await GuardarAsync();
            // Enter triggers save through the confirm button.
            AcceptButton = btnConfirmar;

            mTextoQuadro = TextoDoQuadro(lidoEm);

            mMoldura = Estilo.Guardar(new MolduraCampos4X(Corpo, Estilo.Escala));
            PrepararCampo(txtTipo, "txtTipo", 0);
            // The maximum lengths are 120 for the name and 1000 for the comment; 0 leaves the type
            // box at its default.
            PrepararCampo(txtNome, "txtNome", 120);
            PrepararCampo(txtComentario, "txtComentario", 1000);

            txtTipo.ReadOnly = true;
            txtTipo.TabStop = false;
            txtTipo.Text = SetupDispositivo.NomeDoTipo(setup.Tipo);
            txtNome.CharacterCasing = CharacterCasing.Upper;
            // Any edit to the name clears the current error.
            txtNome.TextChanged += (s, e) => MostrarErro(string.Empty);
            Corpo.Paint += Desenhar;

            // Runs once, after the header text and warnings are known, because the heights depend
            // on them.
            Dispor();
        }

        private void PrepararCampo(TextBox campo, string nome, int maximo)
        {
            campo.Name = nome;
            if (maximo > 0) campo.MaxLength = maximo;
            Corpo.Controls.Add(campo);
            mMoldura.Registrar(campo);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Enquanto a caixa está vazia, mostra que o comentário é opcional.
            Estilo4X.DicaDaCaixa(txtComentario, TextosSetup.T("opcional"));

            txtNome.Focus();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // GuardarAsync calls Ocupar(false) before its own Close, so only closes during the
            // save are refused.
            if (mGravando && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        // --- Textos ---

        private string TextoDoQuadro(DateTime? lidoEm)
        {
            // Uses the alias, or the origin when there is none, cleaned by Limpar before it enters
            // rich text.
            string nomeDoAparelho = TextoRico4X.Limpar(string.IsNullOrEmpty(mSetup.Apelido) ? mSetup.Origem : mSetup.Apelido);
            string total = mSetup.TotalParametros.ToString();

            return (lidoEm.HasValue
                    ? TextosSetup.Formatar("guardaLidoHa", nomeDoAparelho, total, Duracao(DateTime.Now - lidoEm.Value))
                    : TextosSetup.Formatar("guardaAgora", nomeDoAparelho, total))
                 + "\n" + TextosSetup.T("semSenhas");
        }

        private static string Duracao(TimeSpan tempo)
        {
            // 45 s gives "45 s", 130 s gives "2 min", 3 h 10 min gives "3 h"; a negative span
            // shows "0 s".
            if (tempo.TotalSeconds < 60) return ((int)Math.Max(0, tempo.TotalSeconds)) + " s";
            if (tempo.TotalMinutes < 60) return ((int)tempo.TotalMinutes) + " min";
            return ((int)tempo.TotalHours) + " h";
        }

        // --- Guardar ---

        private async Task GuardarAsync()
        {
            // Blocks a second save while one is running, for example from a repeated Enter.
            if (mGravando) return;

            if (txtNome.Text.Trim().Length == 0)
            {
                MostrarErro(TextosSetup.T("digiteNome"));
                txtNome.Focus();
                return;
            }

            mSetup.Nome = txtNome.Text.Trim();
            mSetup.Comentario = txtComentario.Text.Trim();

            string erro = null;
            Ocupar(true);
            try
            {
                var fonte = classTblSetupDispositivo.Criar();
                // The store runs off the UI thread; the returned id becomes the setup's Id.
                int id = await Task.Run(() => fonte.Guardar(mSetup));
                mSetup.Id = id;
            }
            catch (ExcecaoNomeDeSetup)
            {
                // A repeated name is reported using the setup type's name.
                erro = TextosSetup.Formatar("nomeRepetido", SetupDispositivo.NomeDoTipo(mSetup.Tipo));
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "dlgGuardarSetup.GuardarAsync");
                erro = TextosSetup.Formatar("naoGuardou", ex.Message);
            }

            // If the form was disposed while awaiting, no control is touched.
            if (IsDisposed) return;

            Ocupar(false);
            if (erro != null)
            {
                MostrarErro(erro);
                txtNome.Focus();
                return;
            }

            // Setting OK before Close is what the caller checks.
            DialogResult = DialogResult.OK;
            Close();
        }

        // Enquanto grava, os botões ficam desligados e o X não fecha a janela.
        private void Ocupar(bool gravando)
        {
            mGravando = gravando;
            btnConfirmar.Enabled = !gravando;
            btnCancelar.Enabled = !gravando;
            txtNome.ReadOnly = gravando;
            txtComentario.ReadOnly = gravando;
            Cursor = gravando ? Cursors.AppStarting : Cursors.Default;
        }

        private void MostrarErro(string texto)
        {
            // Skipping an unchanged text avoids a repaint on every keystroke.
            if (mErro == texto) return;

            mErro = texto;
            Corpo.Invalidate();
        }

        // --- Layout e desenho ---

        private void Dispor()
        {
            int largura = E(LARGURA);
            int margem = E(MARGEM);
            int larguraConteudo = largura - margem * 2;

            // At scale 1: width 520, margin 18, content width 484.
            int y = E(MARGEM);
            mAreaQuadro = new Rectangle(margem, y, larguraConteudo, AlturaDoQuadro(mTextoQuadro, larguraConteudo));

            y = mAreaQuadro.Bottom + E(ESPACO);
            mAreaAvisos = new Rectangle(margem, y, larguraConteudo, AlturaDosAvisos(mAvisos, larguraConteudo));

            // The warnings gap is added only when warnings exist, since their area then has height
            // 0.
            if (mAvisos.Count > 0) y = mAreaAvisos.Bottom + E(ESPACO);

            // The extra 18 leaves room for the labels, which are painted 18 above each field.
            y += E(MARGEM);
            mMoldura.DefinirArea(txtTipo, new Rectangle(margem, y, E(LARGURA_TIPO), E(ALTURA_CAMPO)));

            // The name box starts at 18 + 128 = 146 and is 356 wide, ending at the content's right
            // edge.
            int esquerdaNome = margem + E(LARGURA_TIPO + ESPACO);
            mMoldura.DefinirArea(txtNome, new Rectangle(esquerdaNome, y, margem + larguraConteudo - esquerdaNome, E(ALTURA_CAMPO)));

            y += E(58);
            mMoldura.DefinirArea(txtComentario, new Rectangle(margem, y, larguraConteudo, E(ALTURA_CAMPO)));

            y += E(34);
            mAreaErro = new Rectangle(margem, y, larguraConteudo, E(18));

            // The footer goes 24 below the top of the error line, which is 18 high.
            DisporRodape(largura, y + E(24));
        }

        private void Desenhar(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            DesenharQuadro(g, mAreaQuadro, mTextoQuadro);

            if (mAvisos.Count > 0)
                DesenharAvisos(g, mAreaAvisos, mAvisos);

            RotuloDe(g, txtTipo, TextosSetup.T("tipo"), false);
            RotuloDe(g, txtNome, TextosSetup.T("nomeSetup"), true);
            RotuloDe(g, txtComentario, TextosSetup.T("comentario"), false);

            Estilo4X.Escrever(g, mErro, Estilo.FontePequenaNegrito, Estilo4X.Erro,
                mAreaErro.Left, mAreaErro.Top, mAreaErro.Width, mAreaErro.Height);
        }

        private void RotuloDe(Graphics g, TextBox campo, string texto, bool obrigatorio)
        {
            Rectangle area = mMoldura.AreaDe(campo);
            // Labels sit 18 pixels above their field, inside the gap Dispor reserved.
            Rotulo(g, texto, area.Left, area.Top - E(18), area.Width, obrigatorio);
        }
    }
}
