/*
 * Lets the operator restart the reader being served and, after confirmation, import reader or
 * gateway parameter files into the parameter grid. It also rebuilds the form into a DPI-scaled
 * card layout. A restart sets the form busy, sends the command and polls for a packet newer than
 * the send. Only when nothing would be lost does it reread the parameters by itself. The layout is
 * built off-screen, then the form's own blocks are moved into it while their old positions are
 * recorded. Any failure puts the blocks and the window back and drops the new structure, so the
 * form keeps working in its plain layout.
 */
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmConfiguracaoReader : Form, IFormularioTraduzivel
    {
        #region Comandos ao reader atendido

        /// <summary>
        /// Reinicia o reader, depois de pedir confirmacao.
        ///
        /// Quando o reader volta e o operador nao mexeu em nada, a tela rele os parametros sozinha.
        /// </summary>
        private async Task ReiniciarReaderAsync()
        {
            // Does nothing while another operation runs or without an open session, so a restart
            // never overlaps a read or a save.
            if (_ocupado || !_sessaoAberta)
            {
                return;
            }
            // Taken before the prompt because it both adds the warning to the confirmation text
            // and later decides whether the completion message asks for a new read.
            bool haNaoGravados = _gridParametros.TemEnviadosNaoGravados();
            if (!ConfirmarReinicio(haNaoGravados))
            {
                return;
            }

            // Stays false on the queued, failed and closed-form paths, so none of them triggers
            // the automatic reread.
            bool voltou = false;
            // The busy state covers the send and the whole wait. The finally clears it on every
            // early return or exception.
            DefinirOcupado(true);
            try
            {
                lblAviso.Text = LanguageManager.T("ConfigDispositivo_ReinicioReader_Enviando");
                RespostaDispositivo retorno = await _conversa.ReiniciarRemotoAsync(_deviceId);
                // The form can be closed while the command is in flight. After that no label may
                // be touched.
                if (!TelaAtiva)
                {
                    return;
                }
                // A queued command has not run yet, so there is no restart to wait for; the
                // message stays and the method ends.
                if (retorno.NaFila)
                {
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_ReinicioReader_NaFila");
                    return;
                }
                if (!retorno.Ok)
                {
                    lblAviso.Text = string.Format(
                        CultureInfo.CurrentCulture,
                        LanguageManager.T("ConfigDispositivo_ReinicioReader_Falhou"),
                        ConfiguracaoDispositivoTela.TextoErro(retorno));
                    return;
                }
                // Waits up to 20 seconds for a sign of life and returns true only if one arrives
                // while the form is still active.
                voltou = await EsperarVoltaDoReaderAsync(haNaoGravados);
            }
            finally
            {
                DefinirOcupado(false);
            }
            // Runs after the busy flag is cleared, because the reread returns at once while the
            // form is marked busy.
            if (voltou && TelaAtiva)
            {
                await RelerDepoisDoReinicioAsync();
            }
        }

        /// <summary>
        /// So le sozinho quando nada se perde: nada foi mexido, o modo de leitura nao e o lento
        /// e o catalogo ja estava aberto. Do contrario so avisa e espera o usuario.
        /// </summary>
        private bool RelerSozinhoDepoisDoReinicio()
        {
            // All three must hold: a catalogue already loaded, a read mode other than the slow
            // one, and no pending edits in the grid. Any of them failing means an automatic read
            // could cost time or overwrite work.
            return _catalogo != null
                && _modoLeitura != ModoLeituraReader.Lento
                && _gridParametros.ObterAlteracoes().Count == 0;
        }

        /// <summary>
        /// Rereads with the current read mode, then puts back the restart message if the read left
        /// the label empty.
        /// </summary>
        private async Task RelerDepoisDoReinicioAsync()
        {
            // Checked again here because the state may have changed between the restart and this
            // call.
            if (_ocupado || !RelerSozinhoDepoisDoReinicio())
            {
                return;
            }
            // Keeps the completion text, which includes the elapsed time, so it can be restored
            // after the read.
            string voltou = lblAviso.Text;
            await Task.Delay(800); // o reader mal acabou o boot
            // The delay lets the user act or close the form, so both conditions are checked again
            // before reading.
            if (!TelaAtiva || _ocupado)
            {
                return;
            }
            await LerConformeModoAsync();
            // Restores the message only when the read cleared the label. Any message the read
            // wrote itself is kept.
            if (TelaAtiva && string.IsNullOrEmpty(lblAviso.Text))
            {
                lblAviso.Text = voltou;
            }
        }

        /// <summary>
        /// Asks for confirmation and returns true only on Yes.
        /// </summary>
        private bool ConfirmarReinicio(bool haNaoGravados)
        {
            // Uses the nickname with the id in parentheses when one is set. For example, nickname
            // "Porta 1" and id 42 give "Porta 1 (42)", and an empty nickname gives "42". The id is
            // always written with the invariant culture.
            string nome = string.IsNullOrEmpty(txtApelido.Text)
                ? _deviceId.ToString(CultureInfo.InvariantCulture)
                : txtApelido.Text + " (" + _deviceId.ToString(CultureInfo.InvariantCulture) + ")";
            string texto = string.Format(
                CultureInfo.CurrentCulture,
                LanguageManager.T("ConfigDispositivo_ReinicioReader_Confirmar"),
                nome);
            if (haNaoGravados)
            {
                texto += Environment.NewLine + Environment.NewLine
                    + LanguageManager.T("ConfigDispositivo_ReinicioReader_AvisoNaoGravados");
            }
            // The second button, No, is the default, so pressing Enter does not restart the
            // reader.
            return MessageBox.Show(
                this,
                texto,
                LanguageManager.T("ConfigDispositivo_Confirmar_Titulo"),
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// Espera o reader voltar: um pacote recebido depois do envio conta como sinal de vida.
        /// Sem sinal em 20 segundos, avisa que ele nao voltou.
        /// </summary>
        private async Task<bool> EsperarVoltaDoReaderAsync(bool haNaoGravados)
        {
            // Reference instant: only a packet time strictly later than this counts as a sign of
            // life. An older packet from before the restart never ends the wait.
            DateTime confirmouUtc = DateTime.UtcNow;
            Stopwatch relogio = Stopwatch.StartNew();
            lblAviso.Text = LanguageManager.T("ConfigDispositivo_ReinicioReader_Aguardando");
            // Polls every 200 ms until 20000 ms of stopwatch time have passed, about 100 checks.
            while (relogio.ElapsedMilliseconds < 20000)
            {
                await Task.Delay(200);
                // Returns false when the form is no longer active, so the caller neither rereads
                // nor touches the label.
                if (!TelaAtiva)
                {
                    return false;
                }
                if (_ultimoPacoteUtc.HasValue && _ultimoPacoteUtc.Value > confirmouUtc)
                {
                    // Seconds with one decimal in the current culture. For example, 12600 ms gives
                    // "12.6", or "12,6" where comma is the decimal separator.
                    string tempo = (relogio.ElapsedMilliseconds / 1000.0).ToString("0.0", CultureInfo.CurrentCulture);
                    string texto = string.Format(
                        CultureInfo.CurrentCulture,
                        LanguageManager.T("ConfigDispositivo_ReinicioReader_Concluido"),
                        tempo);
                    // Adds the ask-to-read-again hint when unsaved sent values existed or the
                    // automatic reread conditions fail.
                    if (haNaoGravados || !RelerSozinhoDepoisDoReinicio())
                    {
                        texto += " " + LanguageManager.T("ConfigDispositivo_ReinicioReader_LerDeNovo");
                    }
                    lblAviso.Text = texto;
                    return true;
                }
            }
            // Reached only when the full 20 seconds pass with no newer packet.
            lblAviso.Text = LanguageManager.T("ConfigDispositivo_ReinicioReader_SemVolta");
            return false;
        }

        #endregion

        #region Importar parametros

        /// <summary>
        /// Liga cada botao de importacao ao tipo de arquivo que ele aceita: parametros de reader
        /// ou de gateway.
        /// </summary>
        private void ConfigurarImportacao()
        {
            // Each button passes its source type. The same string then picks the dialog title, the
            // type check, the planning and the error labels.
            tsbImportarDeReader.Click += (s, e) => ImportarParametros("parametros_reader");
            tsbImportarDeGateway.Click += (s, e) => ImportarParametros("parametros_gateway");
        }

        /// <summary>Os dois botoes andam juntos: so fazem sentido com o catalogo lido do dispositivo.</summary>
        private void AtualizarBotoesImportacao(bool pronto)
        {
            // Both import buttons and the setup buttons follow the same ready flag.
            tsbImportarDeReader.Enabled = pronto;
            tsbImportarDeGateway.Enabled = pronto;
            AtualizarBotoesSetup4X(pronto);
        }

        /// <summary>
        /// Le o arquivo, confere o tipo e planeja o que muda; depois da confirmacao, preenche a
        /// grade com os valores importados para o operador conferir e gravar.
        /// </summary>
        private void ImportarParametros(string tipoOrigem)
        {
            // Import needs the catalogue to match keys and limits, and is blocked during any other
            // operation.
            if (_catalogo == null || _ocupado)
            {
                return;
            }
            string caminho = PerguntarArquivoImportacao(tipoOrigem);
            if (caminho == null)
            {
                return; // cancelou o dialogo
            }
            // Null means the error has already been shown or logged, so nothing more is said here.
            ArquivoImportado arquivo = LerArquivoImportacao(caminho, "frmConfiguracaoReader.ImportarParametros");
            if (arquivo == null)
            {
                return;
            }
            // Returns a text key with the refusal reason, or null when the file matches the chosen
            // button.
            string erroTipo = ImportacaoDispositivo.ConferirTipo(arquivo, tipoOrigem);
            if (erroTipo != null)
            {
                MostrarAvisoImportacao(TextoErroTipoImportacao(erroTipo, tipoOrigem, caminho), MessageBoxIcon.Warning);
                return;
            }
            // The destination is always reader parameters, whatever the source type. The grid
            // supplies key lookup, text limits and the values currently on the device, so the plan
            // can tell changed values from equal ones.
            PlanoImportacao plano = ImportacaoDispositivo.Planejar(
                arquivo,
                tipoOrigem,
                "parametros_reader",
                _deviceId,
                _catalogo.Idioma,
                _gridParametros.ParametroPorChave,
                _gridParametros.MaxTextoDe,
                _gridParametros.ValoresDispositivo());
            AplicarPlanoImportacao(plano, caminho, tipoOrigem);
        }

        /// <summary>
        /// O motivo de recusa e o mesmo nos dois sentidos; so os rotulos trocam.
        /// </summary>
        /// <param name="chave">Chave do texto com o motivo da recusa, devolvida pela importacao.</param>
        private string TextoErroTipoImportacao(string chave, string tipoOrigem, string caminho)
        {
            // The "not a parameters file" key takes only the file name. Every other refusal key
            // takes two labels.
            if (chave == "ConfigDispositivo_Imp_NaoEhParametros")
            {
                return string.Format(
                    CultureInfo.CurrentCulture,
                    LanguageManager.T(chave),
                    Path.GetFileName(caminho));
            }
            // The first label is the button the user clicked and the second is the other one. For
            // example, clicking the gateway import with a reader file gives {0} = gateway button
            // text and {1} = reader button text.
            bool pediu_gateway = tipoOrigem == "parametros_gateway";
            string usado = pediu_gateway ? tsbImportarDeGateway.Text : tsbImportarDeReader.Text;
            string serve = pediu_gateway ? tsbImportarDeReader.Text : tsbImportarDeGateway.Text;
            return string.Format(CultureInfo.CurrentCulture, LanguageManager.T(chave), usado, serve);
        }

        /// <summary>Excel e JSON, escolhidos pelo mesmo dialogo.</summary>
        private string PerguntarArquivoImportacao(string tipoOrigem)
        {
            using (OpenFileDialog dialogo = new OpenFileDialog())
            {
                dialogo.Title = LanguageManager.T(tipoOrigem == "parametros_gateway"
                    ? "ConfigDispositivo_Imp_TituloGateway"
                    : "ConfigDispositivo_Imp_TituloReader");
                // Three filters: both types, Excel only and JSON only. FilterIndex is 1-based, so
                // 1 starts on the combined filter.
                dialogo.Filter = "Excel / JSON (*.xlsx;*.json)|*.xlsx;*.json|Excel (*.xlsx)|*.xlsx|JSON (*.json)|*.json";
                dialogo.FilterIndex = 1;
                dialogo.CheckFileExists = true;
                // Null on cancel, which the caller reads as "stop silently".
                return dialogo.ShowDialog(this) == DialogResult.OK ? dialogo.FileName : null;
            }
        }

        /// <summary>
        /// Em caso de erro no arquivo, avisa o que deu errado; o inesperado vai para o tratamento de erros.
        /// </summary>
        private ArquivoImportado LerArquivoImportacao(string caminho, string contexto)
        {
            try
            {
                // Failures are handled in three tiers: known format errors become a localized
                // warning, I/O and access errors are logged and warned, and anything else goes to
                // the error handler with this form as owner.
                return ImportacaoDispositivo.Ler(caminho);
            }
            catch (ExcecaoImportacao ex)
            {
                // The exception carries its own text key and a detail filled into that text.
                MostrarAvisoImportacao(
                    string.Format(CultureInfo.CurrentCulture, LanguageManager.T(ex.Chave), ex.Detalhe),
                    MessageBoxIcon.Warning);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                ErroHelper.Registrar(ex, contexto);
                MostrarAvisoImportacao(
                    string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Imp_Falhou"), ex.Message),
                    MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, contexto, this);
            }
            // Every failure path ends here with null. A successful read returns from inside the
            // try.
            return null;
        }

        /// <summary>
        /// Mostra o resumo do plano e so aplica depois do OK.
        /// </summary>
        private void AplicarPlanoImportacao(PlanoImportacao plano, string caminho, string tipoOrigem)
        {
            string arquivo = Path.GetFileName(caminho);
            // Nothing to change: when no entries matched, the "nothing found" text is used; when
            // some matched but are equal, the "nothing changes" text is used. Both receive the
            // equal and ignored counts.
            if (plano.Mudam.Count == 0)
            {
                string fim = plano.Iguais.Count == 0
                    ? "ConfigDispositivo_Imp_NadaEncontrado"
                    : "ConfigDispositivo_Imp_NadaMuda";
                MostrarAvisoImportacao(string.Format(
                    CultureInfo.CurrentCulture,
                    LanguageManager.T(fim),
                    plano.Iguais.Count,
                    plano.Ignorados.Count));
                return;
            }
            string resumo = ImportacaoDispositivo.Resumo(plano, arquivo, tipoOrigem, _gridParametros.TextoValorDispositivo);
            // OK is the default here, unlike the restart prompt. Any other result discards the
            // plan.
            if (MessageBox.Show(
                    this,
                    resumo,
                    LanguageManager.T("ConfigDispositivo_Imp_Resumo_Titulo"),
                    MessageBoxButtons.OKCancel,
                    MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1) != DialogResult.OK)
            {
                return;
            }
            // Counts only the cells the grid accepts, so the applied number can be lower than the
            // planned changes. Values only go into the grid; saving is still up to the operator.
            int aplicados = 0;
            foreach (ItemImportacao item in plano.Mudam)
            {
                if (_gridParametros.DefinirNovoValorImportado(item.Parametro.Chave, item.Celula))
                {
                    aplicados++;
                }
            }
            lblAviso.Text = string.Format(
                CultureInfo.CurrentCulture,
                LanguageManager.T("ConfigDispositivo_Imp_Aplicado"),
                aplicados,
                arquivo);
        }

        /// <summary>
        /// Overload with the information icon as the default.
        /// </summary>
        private void MostrarAvisoImportacao(string texto)
        {
            MostrarAvisoImportacao(texto, MessageBoxIcon.Information);
        }

        private void MostrarAvisoImportacao(string texto, MessageBoxIcon icone)
        {
            MessageBox.Show(this, texto, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Titulo"), MessageBoxButtons.OK, icone);
        }
        #endregion

        #region Codigo original da tela

        //Função cargarBotao
        private void cargarBotao()
        {
            // Reads the add permission for this screen. Any exception hides the actions and is
            // logged.
            try
            {
                complexClass classeComplexa = new complexClass();
                int idSistema = 1; //código sistem SIA
                int outraempresa = 1;//verificar se e outra empresa
                GetSetGlobal botao = classeComplexa.getVisibilidadeBotoesCRUDSistema(26, idSistema, outraempresa, gv.GlobalVariables.g_IdAreaAcesso);
                _permissaoAgregar = botao.visibilidadeTSBbAdicinar;
            }
            catch (Exception ex)
            {
                _permissaoAgregar = false;
                ErroHelper.Registrar(ex, "frmConfiguracaoReader.cargarBotao");
            }

            // The send, save and save-and-send buttons all follow the same flag.
            tsbSendUpload.Visible = _permissaoAgregar;
            tsbGuardar.Visible = _permissaoAgregar;
            tsbSalvarEnviar.Visible = _permissaoAgregar;
        }

        /// <summary>
        /// Returns the flag cached by cargarBotao.
        /// </summary>
        private bool PodeAgregarNoReader()
        {
            return _permissaoAgregar;
        }

        #endregion

        #region Visual 4X

        /// <summary>
        /// Registers disposal of both tab controls with the form, sets the icon, then makes the
        /// first attempt at the new layout.
        /// </summary>
        private void PrepararVisual4X()
        {
            Disposed += (s, e) =>
            {
                tabControl1.Dispose();
                tabControl2.Dispose();
            };
            LANLENOR.Class.Icone4X.Aplicar(this);
            AplicarVisual4X();
        }

        /// <summary>
        /// Every text in the new layout shares one key prefix.
        /// </summary>
        private static string Texto4X(string chave)
        {
            return LanguageManager.T(V4X_PREFIXO_TEXTO + chave);
        }

        /// <summary>
        /// Records a disposable resource so AoDescartarForm4X releases it with the form, and
        /// returns it for direct assignment.
        /// </summary>
        private T Guardar4X<T>(T recurso) where T : IDisposable
        {
            mDescartaveis4X.Add(recurso);
            return recurso;
        }

        /// <summary>
        /// The base call is where Load fires during control creation. The temporary handler records
        /// whether that happened, and it is removed in the finally so only this call is observed.
        /// When Load ran, the layout is attempted again and then adjusted.
        /// </summary>
        protected override void OnCreateControl()
        {
            EventHandler quandoCarregar = (s, e) => { mLoadConcluido4X = true; };
            Load += quandoCarregar;
            try
            {
                base.OnCreateControl();
            }
            finally
            {
                Load -= quandoCarregar;
            }
            if (mLoadConcluido4X)
            {
                AplicarVisual4X();
                AjustarAposLoad4X();
            }
        }

        /// <summary>
        /// Only adjusts a layout that was applied. The separator follows the add permission, like
        /// the buttons it precedes.
        /// </summary>
        private void AjustarAposLoad4X()
        {
            if (!mVisual4XAplicado)
            {
                return;
            }
            if (mSeparadorAntesDeEnviar4X != null)
            {
                mSeparadorAntesDeEnviar4X.Visible = _permissaoAgregar;
            }
            ExecutarAcabamento4X(AtualizarTextos4X, nameof(AjustarAposLoad4X));
        }

        /// <summary>
        /// The layout is attempted before showing, which is a no-op if it was already tried.
        /// Opacity is restored only after the base has shown the form.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            AplicarVisual4X();
            base.OnShown(e);
            TornarOpaca4X();
        }

        /// <summary>
        /// Layout shortcuts are handled only once the layout is in place. Otherwise every key goes
        /// straight to the base.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (mVisual4XAplicado && ProcessarAtalho4X(keyData))
            {
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Steps run in order: measure scale, create fonts, build panels off-screen, attach them. A
        /// failure in any of these drops the structure. The layout counts as applied only once the
        /// blocks are moved. With no channel it returns before marking the attempt, so a later call
        /// may still try.
        /// </summary>
        private void AplicarVisual4X()
        {
            // A tentativa uma vez marcada nao e repetida: o Load e o OnShown chamam esta funcao
            // mais de uma vez.
            if (mVisual4XTentado || _canal == null)
            {
                return;
            }
            mVisual4XTentado = true;

            try
            {
                CapturarEstado4X();
                CarregarRecursos4X();
                MontarEstrutura4X();
                AnexarEstrutura4X();
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.AplicarVisual4X.Montar");
                DescartarEstrutura4X();
                return;
            }

            if (!TrocarBlocos4X())
            {
                return;
            }
            mVisual4XAplicado = true;
            AplicarAcabamento4X();
        }

        private void CapturarEstado4X()
        {
            // Scale is DPI over 96, for example 144 DPI gives 1.5. Before the form has a handle,
            // the screen's graphics are measured instead.
            using (Graphics graficos = IsHandleCreated ? CreateGraphics() : Graphics.FromHwnd(IntPtr.Zero))
            {
                mEscala4X = graficos.DpiX > 0 ? graficos.DpiX / 96f : 1f;
            }
        }

        private void CarregarRecursos4X()
        {
            // All fonts are tracked so they are disposed with the form.
            mFonteTitulo4X = Guardar4X(new Font("Segoe UI Semibold", 10.5f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteAba4X = Guardar4X(new Font("Segoe UI Semibold", 9.75f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteTexto4X = Guardar4X(new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point));
            mFontePequena4X = Guardar4X(new Font("Segoe UI", 8.25f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteNegrito4X = Guardar4X(new Font("Segoe UI Semibold", 9f, FontStyle.Regular, GraphicsUnit.Point));
            mFonteCodigo4X = Guardar4X(CriarFonteCodigo4X(FontStyle.Regular));
            mFonteCodigoNegrito4X = Guardar4X(CriarFonteCodigo4X(FontStyle.Bold));
        }

        /// <summary>
        /// The preferred monospace font is checked by name because Windows Forms silently
        /// substitutes a missing font. On a mismatch it is disposed and the fallback monospace font
        /// at 9.25 pt is returned.
        /// </summary>
        private static Font CriarFonteCodigo4X(FontStyle estilo)
        {
            Font fonte = new Font("Cascadia Mono", 8.75f, estilo, GraphicsUnit.Point);
            if (string.Equals(fonte.Name, "Cascadia Mono", StringComparison.OrdinalIgnoreCase))
            {
                return fonte;
            }
            fonte.Dispose();
            return new Font("Consolas", 9.25f, estilo, GraphicsUnit.Point);
        }

        /// <summary>
        /// Scales a design pixel value. For example, 10 px at 1.5 gives 15. 42 px at 1.25 gives
        /// 52.5, which Math.Round rounds to the even 52.
        /// </summary>
        private int E4X(int px)
        {
            return (int)Math.Round(px * mEscala4X);
        }

        /// <summary>
        /// Creates the icon at the scaled size and tracks it for disposal.
        /// </summary>
        private Bitmap Icone4X(string icone, int tamanho, Color? corUnica, Color fundo)
        {
            return Guardar4X(FamiliaIcones4X.Criar(icone, E4X(tamanho), corUnica, fundo));
        }

        /// <summary>
        /// Docked controls added later are laid out first. So the header takes the top edge, then
        /// the warning strip, then the spacer, and the body fills what is left. The root stays
        /// hidden until the blocks are moved.
        /// </summary>
        private void MontarEstrutura4X()
        {
            mRaiz4X = NovoPainel4X("pnlRaiz4X", V4X_FUNDO_AREA, DockStyle.Fill);
            mRaiz4X.Padding = new Padding(E4X(10));
            mRaiz4X.Visible = false;

            CriarCabecalho4X();
            CriarFaixaAviso4X();

            PainelDesenhado4X espacoTopo = NovoPainel4X("pnlEspacoTopo4X", V4X_FUNDO_AREA, DockStyle.Top);
            espacoTopo.Height = E4X(10);
            CriarCorpo4X();
            mRaiz4X.Controls.Add(mCorpo4X); // ocupa o que sobra
            mRaiz4X.Controls.Add(espacoTopo);
            mRaiz4X.Controls.Add(mFaixaAviso4X);
            mRaiz4X.Controls.Add(mCartaoCabecalho4X);
        }

        /// <summary>
        /// Inside the body, the side card is added last, so it takes the right edge first. The
        /// spacer sits left of it and the parameter card fills the rest, with its header docked at
        /// the top.
        /// </summary>
        private void CriarCorpo4X()
        {
            mCorpo4X = NovoPainel4X("pnlCorpo4X", V4X_FUNDO_AREA, DockStyle.Fill);
            mCartaoParametros4X = NovoCartao4X("pnlCartaoParametros4X", DockStyle.Fill);
            mCabecalhoParametros4X = NovoPainel4X("pnlCabecalhoParametros4X", Tema4X.Fundo, DockStyle.Top);
            mCabecalhoParametros4X.Height = E4X(36);
            mCabecalhoParametros4X.Paint += DesenharCabecalhoParametros4X;
            mCartaoParametros4X.Controls.Add(mCabecalhoParametros4X);
            mEspacoLateral4X = NovoPainel4X("pnlEspacoLateral4X", V4X_FUNDO_AREA, DockStyle.Right);
            mEspacoLateral4X.Width = E4X(10);
            mLateral4X = NovoCartao4X("pnlLateral4X", DockStyle.Right);
            mLateral4X.Width = E4X(42);
            mPainelRecebendo4X = NovoPainel4X("pnlRecebendo4X", Tema4X.Fundo, DockStyle.Fill);
            mLateral4X.Controls.Add(mPainelRecebendo4X);
            mCorpo4X.Controls.Add(mCartaoParametros4X);
            mCorpo4X.Controls.Add(mEspacoLateral4X);
            mCorpo4X.Controls.Add(mLateral4X);
        }

        private static PainelDesenhado4X NovoPainel4X(string nome, Color fundo, DockStyle encaixe)
        {
            return new PainelDesenhado4X { Name = nome, BackColor = fundo, Dock = encaixe };
        }

        /// <summary>
        /// The 1 px padding keeps child controls off the edge, so the drawn border stays visible.
        /// </summary>
        private static PainelDesenhado4X NovoCartao4X(string nome, DockStyle encaixe)
        {
            PainelDesenhado4X cartao = NovoPainel4X(nome, Tema4X.Fundo, encaixe);
            cartao.Padding = new Padding(1);
            cartao.Paint += DesenharBordaCartao4X;
            return cartao;
        }

        private static void DesenharBordaCartao4X(object sender, PaintEventArgs e)
        {
            Control cartao = sender as Control;
            if (cartao == null)
            {
                return;
            }
            using (Pen borda = new Pen(Tema4X.Borda))
            {
                // Width and height minus one keep the rectangle inside the client area. Otherwise
                // the right and bottom lines would be clipped.
                e.Graphics.DrawRectangle(borda, 0, 0, cartao.Width - 1, cartao.Height - 1);
            }
        }

        /// <summary>
        /// Attaches the structure and puts it in front. When the form already has a handle, it
        /// forces handles on the main panels so a failure surfaces here, where it is caught and the
        /// structure dropped.
        /// </summary>
        private void AnexarEstrutura4X()
        {
            Controls.Add(mRaiz4X);
            mRaiz4X.BringToFront();

            if (!IsHandleCreated)
            {
                return;
            }
            ForcarHandle4X(mRaiz4X);
            ForcarHandle4X(mCorpo4X);
            ForcarHandle4X(mCartaoParametros4X);
            ForcarHandle4X(mLateral4X);
            ForcarHandle4X(mPainelRecebendo4X);
        }

        /// <summary>
        /// Reading Handle creates it if needed. A zero handle throws, which cancels the layout.
        /// </summary>
        private static void ForcarHandle4X(Control controle)
        {
            if (controle.Handle == IntPtr.Zero)
            {
                throw new InvalidOperationException("Handle nao criado: " + controle.Name);
            }
        }

        /// <summary>
        /// Returns true only when every block was moved.
        /// </summary>
        private bool TrocarBlocos4X()
        {
            try
            {
                // A janela cresce antes de receber os blocos. Se algo falhar, cada bloco volta
                // ao Parent, indice, Dock, Anchor e Bounds que tinha.
                AjustarJanela4X();
                MoverBloco4X(toolStrip1, this, DockStyle.Bottom);
                MoverBloco4X(panel1, mCartaoParametros4X, DockStyle.Top);
                MoverBloco4X(dgvParametros, mCartaoParametros4X, DockStyle.Fill);
                MoverBloco4X(pnlFiltroRecebendo, mPainelRecebendo4X, DockStyle.Top);
                MoverBloco4X(dgvRecebendo, mPainelRecebendo4X, DockStyle.Fill);
                // Index 0 is docked last, so the grid fills the space left below panel1, and the
                // header, at the last index, takes the top first. The same rule puts the filter
                // above the receiving grid.
                mCartaoParametros4X.Controls.SetChildIndex(dgvParametros, 0);
                mCartaoParametros4X.Controls.SetChildIndex(panel1, 1);
                mCartaoParametros4X.Controls.SetChildIndex(mCabecalhoParametros4X, mCartaoParametros4X.Controls.Count - 1);
                mPainelRecebendo4X.Controls.SetChildIndex(dgvRecebendo, 0);
                mPainelRecebendo4X.Controls.SetChildIndex(pnlFiltroRecebendo, 1);
                // The root becomes visible only after all blocks are in place.
                mRaiz4X.Visible = true;
                mRaiz4X.BringToFront();
                return true;
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.TrocarBlocos4X");
                DesfazerTroca4X();
                return false;
            }
        }

        /// <summary>
        /// Saves bounds, border style and minimum size, and sets the flag that tells
        /// DesfazerJanela4X there is something to restore.
        /// </summary>
        private void AjustarJanela4X()
        {
            mLimitesJanelaOriginais4X = Bounds;
            mBordaJanelaOriginal4X = FormBorderStyle;
            mTamanhoMinimoOriginal4X = MinimumSize;
            mJanelaAjustada4X = true;

            // Uses the form's screen once it has a handle, and the screen under the cursor before
            // that.
            Rectangle area = (IsHandleCreated ? Screen.FromControl(this) : Screen.FromPoint(Cursor.Position)).WorkingArea;
            // The scaled target size is capped at the working area minus a margin. The minimum
            // size is capped at the chosen size, so it never exceeds it.
            int largura = Math.Min(E4X(V4X_LARGURA_JANELA), area.Width - E4X(V4X_FOLGA_TELA));
            int altura = Math.Min(E4X(V4X_ALTURA_JANELA), area.Height - E4X(V4X_FOLGA_TELA));

            FormBorderStyle = FormBorderStyle.Sizable;
            MaximizeBox = true;
            MinimumSize = new Size(
                Math.Min(E4X(V4X_LARGURA_MINIMA), largura),
                Math.Min(E4X(V4X_ALTURA_MINIMA), altura));
            Size = new Size(largura, altura);
            // Centers now when the window exists; otherwise the start position centers it when it
            // opens.
            if (IsHandleCreated)
            {
                CenterToScreen();
            }
            else
            {
                StartPosition = FormStartPosition.CenterScreen;
            }
        }

        /// <summary>
        /// Records parent, child index, dock, anchor and bounds before moving, so the move can be
        /// reversed. A block with no parent records index 0.
        /// </summary>
        private void MoverBloco4X(Control bloco, Control destino, DockStyle encaixe)
        {
            PosicaoOriginal4X posicao = new PosicaoOriginal4X();
            posicao.Controle = bloco;
            posicao.Pai = bloco.Parent;
            posicao.Indice = bloco.Parent != null ? bloco.Parent.Controls.GetChildIndex(bloco) : 0;
            posicao.Dock = bloco.Dock;
            posicao.Anchor = bloco.Anchor;
            posicao.Limites = bloco.Bounds;
            mPosicoes4X.Add(posicao);

            bloco.Parent = destino;
            bloco.Dock = encaixe;
        }

        private void DesfazerTroca4X()
        {
            // Restores in reverse order of the moves. Dock is cleared first so the saved bounds
            // take effect before the old dock is set again. Each block has its own try, so one
            // failure does not stop the others.
            for (int i = mPosicoes4X.Count - 1; i >= 0; i--)
            {
                PosicaoOriginal4X posicao = mPosicoes4X[i];
                try
                {
                    posicao.Controle.Dock = DockStyle.None;
                    posicao.Controle.Parent = posicao.Pai;
                    if (posicao.Pai != null)
                    {
                        posicao.Pai.Controls.SetChildIndex(posicao.Controle, posicao.Indice);
                    }
                    posicao.Controle.Bounds = posicao.Limites;
                    posicao.Controle.Anchor = posicao.Anchor;
                    posicao.Controle.Dock = posicao.Dock;
                }
                catch (Exception erro)
                {
                    ErroHelper.Registrar(erro, "frmConfiguracaoReader.DesfazerTroca4X");
                }
            }
            mPosicoes4X.Clear();
            DesfazerJanela4X();
            DescartarEstrutura4X();
        }

        /// <summary>
        /// Puts tabControl2 back filling the form if it has no parent. The window itself is
        /// restored only when AjustarJanela4X saved its state.
        /// </summary>
        private void DesfazerJanela4X()
        {
            try
            {
                if (tabControl2.Parent == null)
                {
                    tabControl2.Dock = DockStyle.Fill;
                    Controls.Add(tabControl2);
                    tabControl2.BringToFront();
                }
                if (!mJanelaAjustada4X)
                {
                    return;
                }
                MinimumSize = mTamanhoMinimoOriginal4X;
                FormBorderStyle = mBordaJanelaOriginal4X;
                Bounds = mLimitesJanelaOriginais4X;
                mJanelaAjustada4X = false;
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.DesfazerJanela4X");
            }
        }

        /// <summary>
        /// Disposing the root would also dispose its children. So when a form block is still
        /// inside, the root is only hidden.
        /// </summary>
        private void DescartarEstrutura4X()
        {
            if (mRaiz4X == null)
            {
                return;
            }
            try
            {
                Control[] blocos = { panel1, dgvParametros, pnlFiltroRecebendo, dgvRecebendo };
                foreach (Control bloco in blocos)
                {
                    if (EstaDentroDe4X(bloco, mRaiz4X))
                    {
                        // Um bloco da tela ainda esta dentro: so esconde, sem descartar.
                        mRaiz4X.Visible = false;
                        return;
                    }
                }
                Controls.Remove(mRaiz4X);
                mRaiz4X.Dispose();
                mRaiz4X = null;
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.DescartarEstrutura4X");
            }
        }

        /// <summary>
        /// Walks up the parent chain, counting the control itself as inside.
        /// </summary>
        private static bool EstaDentroDe4X(Control controle, Control ancestral)
        {
            for (Control atual = controle; atual != null; atual = atual.Parent)
            {
                if (atual == ancestral)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each step is isolated: a failing step is logged and the later ones still run, and the
        /// layout stays marked as applied.
        /// </summary>
        private void AplicarAcabamento4X()
        {
            ExecutarAcabamento4X(ReestilizarBarra4X, nameof(ReestilizarBarra4X));
            ExecutarAcabamento4X(LigarCabecalho4X, nameof(LigarCabecalho4X));
            ExecutarAcabamento4X(EstilizarParametros4X, nameof(EstilizarParametros4X));
            ExecutarAcabamento4X(EstilizarRecebendo4X, nameof(EstilizarRecebendo4X));
            ExecutarAcabamento4X(LigarEventos4X, nameof(LigarEventos4X));
            ExecutarAcabamento4X(AtualizarTextos4X, nameof(AtualizarTextos4X));
        }

        private static void ExecutarAcabamento4X(Action passo, string nome)
        {
            try
            {
                passo();
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader." + nome);
            }
        }

        /// <summary>
        /// The language subscription is removed both on close and on dispose.
        /// </summary>
        private void LigarEventos4X()
        {
            LanguageManager.IdiomaAlterado += AoTrocarIdioma4X;
            FormClosed += AoFecharForm4X;
            Disposed += AoDescartarForm4X;
        }

        /// <summary>
        /// Refreshes every text from the current language and repaints the parameter header, which
        /// draws its own text.
        /// </summary>
        private void AtualizarTextos4X()
        {
            AtualizarTituloJanela4X();
            AtualizarTextosBarra4X();
            AtualizarTextosCabecalho4X();
            AtualizarTextosParametros4X();
            AtualizarTextosRecebendo4X();
            mCabecalhoParametros4X.Invalidate();
        }

        /// <summary>
        /// Titulo da janela, com o apelido do dispositivo quando houver.
        /// </summary>
        private void AtualizarTituloJanela4X()
        {
            // The nickname is trimmed, so a blank one gives the plain title. For example, "Dock 3"
            // gives "title · Dock 3".
            string titulo = LanguageManager.T("frmConfiguracaoReader_Form_Text");
            string apelido = txtApelido.Text.Trim();
            Text = apelido.Length > 0 ? titulo + " · " + apelido : titulo;
        }

        /// <summary>
        /// Acts only on an applied, created and visible form whose opacity is below 1.
        /// </summary>
        private void TornarOpaca4X()
        {
            if (!mVisual4XAplicado || !IsHandleCreated || !Visible || Opacity >= 1)
            {
                return;
            }

            try
            {
                // After full opacity, a native redraw of the frame and all child windows is
                // requested so the window is repainted at once.
                Opacity = 1;
                RedesenharJanelaNativa4X(
                    Handle,
                    IntPtr.Zero,
                    IntPtr.Zero,
                    V4X_RDW_INVALIDATE | V4X_RDW_ERASE | V4X_RDW_FRAME | V4X_RDW_ALLCHILDREN);
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.TornarOpaca4X");
            }
        }

        private void AoTrocarIdioma4X(object sender, EventArgs e)
        {
            // A language change can arrive after disposal, when there is nothing left to update.
            if (IsDisposed)
            {
                return;
            }
            ExecutarAcabamento4X(AtualizarTextos4X, "AoTrocarIdioma4X");
        }

        private void AoFecharForm4X(object sender, FormClosedEventArgs e)
        {
            LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
        }

        /// <summary>
        /// Unsubscribes again in case the form is disposed without closing, then releases every
        /// tracked resource. An exception ends the loop and is logged, which also skips the Clear.
        /// </summary>
        private void AoDescartarForm4X(object sender, EventArgs e)
        {
            LanguageManager.IdiomaAlterado -= AoTrocarIdioma4X;
            try
            {
                foreach (IDisposable descartavel in mDescartaveis4X)
                {
                    descartavel.Dispose();
                }
                mDescartaveis4X.Clear();
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "frmConfiguracaoReader.AoDescartarForm4X");
            }
        }
        #endregion
    }
}
