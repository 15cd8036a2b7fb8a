/*
 * Builds two right-aligned toolbar buttons and runs their clicks: one saves the current device's
 * read values as a setup, the other applies a stored setup to the grid. Everything about the
 * screen comes through the shared context `c`: readiness, whether the screen is still active, the
 * parameter grid, the owner window and the status label. The use permission is checked once in the
 * constructor. The save permission is queried in the background afterwards, so the save button
 * stays hidden until that query returns true. Clicks go through Executar/ExecutarAsync, which show
 * any exception under the context name plus the action name.
 */
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Ações dos botões da barra de ferramentas do Setup 4X.
    ///
    /// ContextoSetup4X reúne o que estas ações precisam da tela.
    /// </summary>
    // Só os botões. A tela e os dados chegam num <see cref="ContextoSetup4X"/>.
    internal sealed class AcoesSetup4X
    {
        /// <summary>
        /// Caps applied by Cortar in Montar after trimming; a 70-character alias is stored as its
        /// first 64 characters.
        /// </summary>
        private const int MAXIMO_APELIDO = 64;
        private const int MAXIMO_FIRMWARE = 32;
        private const int MAXIMO_PERFIL = 80;

        private readonly ContextoSetup4X c;

        // Usar exige acesso ao setup; guardar exige uma autorização própria, consultada à parte.
        private readonly bool mPodeUsar;

        /// <summary>
        /// Starts false and is set only by ConsultarPermissaoAsync, so GuardarAsync ignores clicks
        /// made before the query answers.
        /// </summary>
        private bool mPodeGuardar;

        public AcoesSetup4X(ContextoSetup4X contexto)
        {
            c = contexto;
            mPodeUsar = PermissaoSetup.PodeAcessar();

            // The save button starts hidden. The use button is visible only with access, and both
            // start disabled until Habilitar(true).
            BotaoGuardar = NovoBotao("tsbSetupGuardar", false);
            BotaoUsar = NovoBotao("tsbSetupUsar", mPodeUsar);

            // The async lambda is attached to a void event, so every exception must be caught
            // inside ExecutarAsync.
            BotaoGuardar.Click += async (s, e) => await ExecutarAsync(GuardarAsync, "GuardarSetup");
            BotaoUsar.Click += (s, e) => Executar(Usar, "UsarSetup");

            // The save query only runs when use is allowed, so the save button can never be
            // visible without the use button; that is why AlgumVisivel looks at mPodeUsar alone.
            if (mPodeUsar) ConsultarPermissaoAsync();
        }

        // A consulta roda fora da thread da tela; o botão só aparece se a tela ainda estiver ativa.
        private async void ConsultarPermissaoAsync()
        {
            try
            {
                var pode = await Task.Run(() => new PermissaoSetup().PodeGuardar());
                // If the screen closed while the query ran, the result is discarded and the button
                // is left untouched.
                if (!c.TelaAtiva()) return;

                mPodeGuardar = pode;
                BotaoGuardar.Visible = pode;
            }
            catch (Exception ex)
            {
                // A failed query is only logged, not shown, and leaves saving hidden and
                // disallowed.
                ErroHelper.Registrar(ex, c.Contexto + ".ConsultarPermissaoAsync");
            }
        }

        public ToolStripButton BotaoGuardar { get; private set; }
        public ToolStripButton BotaoUsar { get; private set; }

        public bool AlgumVisivel { get { return mPodeUsar; } }

        // O botão nasce desligado e habilitado só quando há aparelho pronto (<see cref="Habilitar"/>).
        private static ToolStripButton NovoBotao(string nome, bool visivel)
        {
            return new ToolStripButton
            {
                Name = nome,
                Alignment = ToolStripItemAlignment.Right,
                Visible = visivel,
                Enabled = false
            };
        }

        public void AtualizarTextos()
        {
            // Text and tooltip share one localized string; the buttons have no text until this is
            // called.
            BotaoGuardar.Text = BotaoGuardar.ToolTipText = TextosSetup.T("dicaGuardar");
            BotaoUsar.Text = BotaoUsar.ToolTipText = TextosSetup.T("dicaUsar");
        }

        /// <summary>
        /// Only enablement follows device readiness; visibility is separate, so a hidden save
        /// button may be enabled but unseen.
        /// </summary>
        public void Habilitar(bool pronto)
        {
            BotaoGuardar.Enabled = pronto;
            BotaoUsar.Enabled = pronto;
        }

        // --- Guardar ---

        // Com parâmetros ainda não lidos, a tela oferece ler os que faltam ou guardar mesmo assim.
        private async Task GuardarAsync()
        {
            if (!mPodeGuardar || !c.Pronto()) return;

            // Commits a cell still being typed so the grid values include it.
            TerminarEdicao();

            // The user is only asked when a legible parameter is still unread; cancel, or a
            // refused discard, aborts the save.
            if (NaoLidos() > 0 && !await OferecerLeituraAsync())
                return;

            // Checked again because reading was awaited and the screen may have closed or the
            // device gone away meanwhile.
            if (!c.TelaAtiva() || !c.Pronto())
                return;

            // With 12 legible and 12 unread there is nothing to save; 0 legible and 0 unread also
            // lands here.
            if (NaoLidos() == Legiveis())
            {
                Informar(TextosSetup.T("nadaLido"));
                return;
            }

            // The dialog gets the setup, the last read time and the warnings; the status text
            // changes only on OK.
            var setup = Montar();
            using (var dlg = new dlgGuardarSetup(setup, c.Grid.UltimaLeitura, Avisos()))
            {
                if (dlg.ShowDialog(c.Dono) == DialogResult.OK)
                    c.Aviso.Text = TextosSetup.Formatar("guardado", setup.Nome, setup.TotalParametros);
            }
        }

        private async Task<bool> OferecerLeituraAsync()
        {
            // The default is No (Button2), so Enter saves without reading. Yes reads the missing
            // ones first; No saves without them.
            var escolha = MessageBox.Show(c.Dono,
                TextosSetup.Plural("faltaLerUm", "faltaLerVarios", NaoLidos()),
                TextosSetup.T("guardarSetup"),
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2);

            if (escolha == DialogResult.Cancel) return false;

            if (escolha == DialogResult.Yes)
            {
                // If the screen won't allow its current values to be discarded, the whole save is
                // dropped.
                if (!c.PodeDescartar()) return false;

                await c.Ler();
            }

            return true;
        }

        // O apelido, o firmware e o perfil vêm da leitura, cortados no tamanho máximo.
        private SetupDispositivo Montar()
        {
            var setup = new SetupDispositivo
            {
                Tipo = c.Tipo(),
                DeviceId = c.DeviceId(),
                Apelido = Cortar(c.Apelido(), MAXIMO_APELIDO),
                Firmware = Cortar(c.Firmware(), MAXIMO_FIRMWARE),
                Perfil = Cortar(c.Perfil(), MAXIMO_PERFIL)
            };

            // The parameter items come from the grid; the header fields above come from the
            // context.
            setup.PreencherItens(c.Grid);

            return setup;
        }

        private static string Cortar(string texto, int maximo)
        {
            // Null becomes empty and the text is trimmed before cutting: "  abcd  " with a maximum
            // of 3 gives "abc".
            string s = (texto ?? string.Empty).Trim();
            return s.Length > maximo ? s.Substring(0, maximo) : s;
        }

        private int Legiveis()
        {
            int n = 0;
            foreach (ParametroCatalogo p in c.Grid.ParametrosLegiveis()) n++;
            return n;
        }

        // O que ainda não foi lido neste aparelho.
        private int NaoLidos()
        {
            int n = 0;
            // A legible parameter counts as unread when the grid has no read value for its key.
            foreach (ParametroCatalogo p in c.Grid.ParametrosLegiveis())
                if (c.Grid.ValorLido(p.Chave) == null) n++;
            return n;
        }

        // O que o setup não leva, em prosa, cada caso num aviso separado.
        private List<string> Avisos()
        {
            var avisos = new List<string>();
            int pendentes = 0;
            // Every row's Tag must be a ParametroCatalogo, or the cast throws.
            foreach (DataGridViewRow p in c.Grid.Linhas)
            {
                var param = (ParametroCatalogo)p.Tag;
                // Counts confirmed values of parameters whose Grava flag is off.
                if (!param.Grava && c.Grid.Estado(param.Chave) == EstadoParametro.Confirmado) pendentes++;
            }
            int editados = c.Grid.ObterAlteracoes().Count;
            int semLeitura = NaoLidos();

            // Each nonzero count adds one singular or plural message; the list may be empty.
            if (pendentes > 0) avisos.Add(TextosSetup.Plural("entraNaoGravadoUm", "entraNaoGravadoVarios", pendentes));
            if (editados > 0) avisos.Add(TextosSetup.Plural("naoEntraUm", "naoEntraVarios", editados));
            if (semLeitura > 0) avisos.Add(TextosSetup.Plural("semLeituraUm", "semLeituraVarios", semLeitura));

            return avisos;
        }

        // --- Usar ---

        private void Usar()
        {
            if (!mPodeUsar || !c.Pronto()) return;

            TerminarEdicao();

            // Returns null when the picker closes without a selection.
            var setup = Escolher();
            // Rechecked because the picker was modal and the screen may have changed while it was
            // open.
            if (setup == null || !c.TelaAtiva() || !c.Pronto()) return;

            // The plan is computed against the current grid and device id; the grid is filled only
            // on OK.
            var plano = PlanoSetup.Planejar(setup, c.Grid, c.DeviceId());
            using (var dlg = new dlgUsarSetup(plano, NomeDoAparelho(), c.Grid.TextoValorDispositivo))
            {
                if (dlg.ShowDialog(c.Dono) == DialogResult.OK)
                    Preencher(plano);
            }
        }

        // A escolha é feita na tela de setups de dispositivo, filtrada pelo tipo do aparelho.
        private SetupDispositivo Escolher()
        {
            SetupDispositivo escolhido = null;
            using (var assistente = new frmSetupDispositivo())
            {
                assistente.ChildFormOpacity = 1.0;
                assistente.FiltroTipo = c.Tipo();
                // The captured variable keeps the last selection reported before the dialog
                // closes.
                assistente.ClientSelected += (s, e) => { escolhido = e.Setup; };
                assistente.ShowDialog(c.Dono);
            }
            return escolhido;
        }

        private string NomeDoAparelho()
        {
            // A throwaway setup is built only to reuse its Origem text for this device.
            return new SetupDispositivo { DeviceId = c.DeviceId(), Apelido = c.Apelido() }.Origem;
        }

        // Entra no grid como valor novo importado, sem gravar.
        private void Preencher(PlanoSetup plano)
        {
            int entraram = 0;
            foreach (var item in plano.Mudam)
                entraram += c.Grid.DefinirNovoValorImportado(item.Parametro.Chave, item.Celula) ? 1 : 0;

            // The singular key is used only when exactly one value went in.
            c.Aviso.Text = TextosSetup.Formatar(entraram == 1 ? "usadoUm" : "usado", plano.Setup.Nome, entraram);
        }

        private void TerminarEdicao()
        {
            if (c.Dgv.IsCurrentCellInEditMode) c.Dgv.EndEdit();
        }

        // --- Mensagens e tratamento de erros ---

        private void Informar(string texto)
        {
            // Uses the save title because only the save path calls this.
            MessageBox.Show(c.Dono, texto, TextosSetup.T("guardarSetup"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void Executar(Action acao, string nome)
        {
            try
            {
                acao();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, c.Contexto + "." + nome, c.Dono);
            }
        }

        private async Task ExecutarAsync(Func<Task> acao, string nome)
        {
            try
            {
                await acao();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, c.Contexto + "." + nome, c.Dono);
            }
        }
    }
}
