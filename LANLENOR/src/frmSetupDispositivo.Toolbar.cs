/*
 * Builds the bottom command bar and runs the write commands on the selected setup. Each button
 * calls its action through Executar or ExecutarAsync. AtualizarBotoes sets visibility from the
 * user's permissions for the setup's access area, and enables buttons from the setup's state and
 * the busy flag. Alter, delete, permanent delete and recover each ask for confirmation, then go
 * through GravarAsync, which runs the data call on the thread pool with the form locked by Ocupar
 * and reloads the list afterwards. AplicarIdioma retranslates the screen's texts when the language
 * changes.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR {
   public partial class frmSetupDispositivo {
      // rodape: a barra de comandos. No modo de apoio os botoes que gravam saem da barra.
      private void MontarBarra() {
         toolStrip1.Name = "toolStrip1"; toolStrip1.Dock = DockStyle.Bottom;
         toolStripProgressBar.Name = "toolStripProgressBar"; toolStripLabel.Name = "toolStripLabel";
         toolStripSeparator1.Name = "toolStripSeparator1"; toolStripSeparator2.Name = "toolStripSeparator2";
         tslId.Name = "tslId"; tslTotalResultado.Name = "tslTotalResultado";
         toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripProgressBar, toolStripLabel, toolStripSeparator1, tslId, toolStripSeparator2, tslTotalResultado });
         AcrescentarBotao(tsbSair, "tsbSair", () => Close());
         AcrescentarBotao(tsbAlterar, "tsbAlterar", () => ExecutarAsync(AlterarAsync, nameof(AlterarAsync)));
         AcrescentarBotao(tsbExcluir, "tsbExcluir", () => ExecutarAsync(ExcluirAsync, nameof(ExcluirAsync)));
         AcrescentarBotao(tsbExcluirPerm, "tsbExcluirPerm", () => ExecutarAsync(ExcluirPermanenteAsync, nameof(ExcluirPermanenteAsync)));
         AcrescentarBotao(tsbRecuperarExcluido, "tsbRecuperarExcluido", () => ExecutarAsync(RecuperarAsync, nameof(RecuperarAsync)));
         AcrescentarBotao(tsbAtualizar, "tsbAtualizar", () => ExecutarAsync(CarregarAsync, nameof(CarregarAsync)));
         AcrescentarBotao(tsbClear, "tsbClear", () => Executar(LimparTudo, nameof(LimparTudo)));
         mBarra = new BarraComandos4X(toolStrip1, mEstilo, tsbAlterar);
         mBarra.Botao(tsbClear, "limpar");
         mBarra.Botao(tsbAtualizar, "atualizar");
         mBarra.Botao(tsbRecuperarExcluido, "recuperar-excluido");
         mBarra.Botao(tsbExcluirPerm, "excluir-permanente");
         mBarra.Botao(tsbExcluir, "excluir");
         mBarra.Botao(tsbAlterar, "editar", Color.White);
         mBarra.Botao(tsbSair, "sair");
         // mItensQueGravam[0] must be this separator, because AtualizarBotoes shows it by index.
         // The separator to the left of Sair stays in both modes.
         mItensQueGravam.Add(mBarra.SeparadorAEsquerdaDe(tsbExcluirPerm));
         mBarra.SeparadorAEsquerdaDe(tsbSair);
         mItensQueGravam.AddRange(new ToolStripItem[] { tsbAlterar, tsbExcluir, tsbExcluirPerm, tsbRecuperarExcluido });
         mBarra.Carga(toolStripProgressBar, toolStripLabel, toolStripLabel);
      }

      private void AcrescentarBotao(ToolStripButton botao, string nome, Action acao) {
         botao.Name = nome; botao.Alignment = ToolStripItemAlignment.Right;
         botao.Click += (s, e) => acao();
         toolStrip1.Items.Add(botao);
      }
      /// <summary>
      /// Removes the separator and the four write buttons; AplicarModo calls it in ModoApoio.
      /// </summary>
      private void RemoverBotoesQueGravam() { foreach (ToolStripItem item in mItensQueGravam) toolStrip1.Items.Remove(item); }

      private void MostrarProgresso(int percentual) {
         toolStripProgressBar.Value = percentual;
         toolStripLabel.Text = percentual + "%";
      }

      /// <summary>
      /// Until the first load finishes, every write item is hidden. Permissions come from the
      /// chosen setup's access area, or from the global area when nothing is chosen. Edit and
      /// delete need a setup that is not deleted, recover needs a deleted one, and permanent delete
      /// accepts either; nothing here is enabled while busy.
      /// </summary>
      private void AtualizarBotoes() {
         if (ModoApoio) return;
         if (!mPermissaoPronta) { mItensQueGravam.ForEach(x => x.Visible = false); return; }
         bool livre = !mOcupado;
         GetSetGlobal pas = mPermissao.Botoes(mAtual == null ? gv.GlobalVariables.g_IdAreaAcesso : mAtual.IdAreaAcesso);
         tsbAlterar.Visible = pas.visibilidadeTSBAlterar;
         tsbExcluir.Visible = pas.visibilidadeTSBExcluir;
         tsbExcluirPerm.Visible = pas.visibilidadeTSBExcluirPerm;
         tsbRecuperarExcluido.Visible = pas.visibilidadeTSBRecuperarExcluido;
         // The separator shows if any of the three buttons on its right may show.
         mItensQueGravam[0].Visible = pas.visibilidadeTSBAlterar || pas.visibilidadeTSBExcluir || pas.visibilidadeTSBExcluirPerm;
         tsbAlterar.Enabled = livre && mAtual != null && !mAtual.Excluido;
         tsbExcluir.Enabled = livre && mAtual != null && !mAtual.Excluido;
         tsbExcluirPerm.Enabled = livre && mAtual != null;
         tsbRecuperarExcluido.Enabled = livre && mAtual != null && mAtual.Excluido;
         tsbAtualizar.Enabled = livre; tsbClear.Enabled = livre;
      }

      // "Clear": limpa os filtros e a ficha, e devolve a lista a todos os tipos
      private void LimparTudo() {
         txt_buscar.Clear(); txtBuscarParametro.Clear();
         // Clearing a search box that had text already rebuilds the list through its TextChanged
         // handler, so the list is rebuilt here only when a type filter was set.
         if (mTipoFiltrado.HasValue) { mTipoFiltrado = null; PreencherLista(); }
         LimparFicha();
      }

      // as operacoes do modal: correm fora da thread da tela, e cada uma recarrega a lista
      private async Task AlterarAsync() {
         // The setup is captured before the confirmation dialog, so the write targets the setup
         // shown when the button was pressed. Permitido repeats the permission check for that
         // setup's area.
         SetupDispositivo setup = mAtual;
         if (setup == null || !Permitido(x => x.visibilidadeTSBAlterar)) return;
         string nome = txtNome.Text.Trim(), comentario = txtComentario.Text.Trim();
         // An empty name is refused before any confirmation.
         if (nome.Length == 0) { Avisar(TextosSetup.T("digiteNome")); txtNome.Focus(); return; }
         if (Confirmar(TextosSetup.Formatar("confirmaAlterar", setup.Nome), MessageBoxIcon.Question))
            await GravarAsync(() => mFonte.Alterar(setup.Id, nome, comentario), setup);
      }

      private async Task ExcluirAsync() {
         SetupDispositivo setup = mAtual;
         if (setup == null || !Permitido(x => x.visibilidadeTSBExcluir)) return;
         if (Confirmar(TextosSetup.Formatar("confirmaExcluir", setup.Nome), MessageBoxIcon.Question))
            await GravarAsync(() => mFonte.Excluir(setup.Id), setup);
      }

      private async Task ExcluirPermanenteAsync() {
         SetupDispositivo setup = mAtual;
         if (setup == null || !Permitido(x => x.visibilidadeTSBExcluirPerm)) return;
         // Permanent delete uses a warning icon and shows the parameter count in its question.
         if (Confirmar(TextosSetup.Formatar("confirmaExcluirPerm", setup.Nome, setup.TotalParametros), MessageBoxIcon.Warning))
            await GravarAsync(() => mFonte.ExcluirPermanente(setup.Id), setup);
      }

      private async Task RecuperarAsync() {
         SetupDispositivo setup = mAtual;
         if (setup == null || !Permitido(x => x.visibilidadeTSBRecuperarExcluido)) return;
         if (Confirmar(TextosSetup.Formatar("confirmaRecuperar", setup.Nome), MessageBoxIcon.Question))
            await GravarAsync(() => mFonte.Recuperar(setup.Id), setup);
      }

      /// <summary>
      /// Every write also refuses in ModoApoio, while busy, or with nothing chosen, even if its
      /// button was reached some other way.
      /// </summary>
      private bool Permitido(Func<GetSetGlobal, bool> qual) => !ModoApoio && !mOcupado && mAtual != null && qual(mPermissao.Botoes(mAtual.IdAreaAcesso));

      /// <summary>
      /// Runs the data call on the thread pool while the form is locked. A false result means the
      /// row had already changed, and a duplicate-name exception becomes a message naming the type.
      /// Any other exception passes to ExecutarAsync and skips the reload. The form is unlocked and
      /// reloaded only while it is still active.
      /// </summary>
      private async Task GravarAsync(Func<bool> comando, SetupDispositivo setup) {
         string erro = null;
         Ocupar(true);
         try {
            if (!await Task.Run(comando)) erro = TextosSetup.T("jaMudou");
         } catch (ExcecaoNomeDeSetup) {
            erro = TextosSetup.Formatar("nomeRepetido", SetupDispositivo.NomeDoTipo(setup.Tipo));
         } finally { if (TelaAtiva) Ocupar(false); }
         if (!TelaAtiva) return;
         if (erro != null) Avisar(erro);
         await CarregarAsync();
      }

      private void Ocupar(bool ocupado) {
         mOcupado = ocupado;
         Cursor = ocupado ? Cursors.AppStarting : Cursors.Default;
         dgvDatos.Enabled = !ocupado;
         // Keeps the name and comment read-only rule in step with PreencherFicha.
         txtNome.ReadOnly = ocupado || mAtual == null || mAtual.Excluido;
         txtComentario.ReadOnly = txtNome.ReadOnly;
         AtualizarBotoes();
      }

      /// <summary>
      /// No is the default button, so pressing Enter on the dialog cancels.
      /// </summary>
      private bool Confirmar(string texto, MessageBoxIcon icone) =>
         MessageBox.Show(this, texto, TextosSetup.T("titulo"), MessageBoxButtons.YesNo, icone, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
      private void Avisar(string texto) => MessageBox.Show(this, texto, TextosSetup.T("titulo"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

      // idioma: todos os textos deste cadastro trocam na hora, de uma vez
      public void AplicarIdioma() {
         // In ModoApoio with a type filter, the window title names the type.
         Text = ModoApoio && FiltroTipo.HasValue ? TextosSetup.Formatar("tituloApoio", SetupDispositivo.NomeDoTipo(FiltroTipo.Value)) : TextosSetup.T("titulo");
         Dica(tsbClear, "dicaLimpar");
         Dica(tsbAtualizar, "dicaAtualizar");
         Dica(tsbRecuperarExcluido, "dicaRecuperar");
         Dica(tsbExcluirPerm, "dicaExcluirPerm");
         Dica(tsbExcluir, "dicaExcluir");
         Dica(tsbAlterar, "dicaAlterar");
         Dica(tsbSair, "dicaSair");
         Titulo("colId", "colId"); Titulo("colSetup", "colSetup"); Titulo("colTipo", "tipo");
         Titulo("colParametros", "parametros"); Titulo("colOrigem", "colOrigem"); Titulo("colFirmware", "firmware");
         Titulo("colGuardadoEm", "colGuardadoEm"); Titulo("colComentario", "comentario");
         mGrid.AplicarTitulos();
         dgvParametros.Columns["colValor"].HeaderText = TextosSetup.T("colValor");
         mBarra.TextoCarregado(GradeParametros4X.Texto("carregado"));
         tslId.Text = mAtual == null ? string.Empty : TextosSetup.Formatar("id", mAtual.Id);
         tslTotalResultado.Text = TextosSetup.Formatar("total", dgvDatos.Rows.Count);
         Estilo4X.DicaDaCaixa(txt_buscar, TextosSetup.T("filtrarLista"));
         DefinirPilulasDeTipo();
         // MarcarSemValor rewrites the not-stored text in the new language.
         MarcarSemValor();
         mGrade.AtualizarTextos();
         DisporCabecalhoDaLista();
         Invalidate(true);
      }
      /// <summary>
      /// The item's text and its tooltip get the same translated string.
      /// </summary>
      private static void Dica(ToolStripItem item, string chave) => item.Text = item.ToolTipText = TextosSetup.T(chave);
      private void Titulo(string coluna, string chave) => dgvDatos.Columns[coluna].HeaderText = TextosSetup.T(chave);
      /// <summary>
      /// Ignored once the form is closing or disposed.
      /// </summary>
      private void AoTrocarIdioma(object sender, EventArgs e) { if (TelaAtiva) Executar(AplicarIdioma, nameof(AoTrocarIdioma)); }
   }
}
