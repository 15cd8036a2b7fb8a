/*
 * Manages this part of the device registration form: the language texts, the single configuration
 * window opened from it, and the input (entrada) chosen for the device's chip. The entrada lives
 * in two shared fields, mEntrada4X and mChipDaEntrada4X, which pair a number with the chip it was
 * picked for. The load, clear and change-of-chip paths keep that pair in step, and the save path
 * accepts the number only while the pair still matches the chip field. _configuracaoAberta and
 * _chaveConfiguracaoAberta hold at most one open configuration window. AoFecharConfiguracao resets
 * them, and FecharConfiguracaoAberta reads that reset to know whether the window really closed.
 */
namespace LANLENOR
{
    using LANLENOR.Class;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Windows.Forms;

    public partial class frmCadastroNovoDispositivo : Form, LANLENOR.Class.IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        /// <summary>
        /// Refreshes the command conversation panel for the current language. The shortcut pills
        /// are rebuilt from V4X_ATALHOS_COMANDO on every call, and each pill uses the raw command
        /// as both key and label, so shortcuts are not translated. Then come the tooltips, the
        /// empty-box cue and the title.
        /// </summary>
        private void AtualizarTextosConversa4X()
        {
            mConversa4X.AtualizarTextos();
            var atalhos = new System.Collections.Generic.List<LANLENOR.Class.Pilula4X>();
            foreach (var comando in V4X_ATALHOS_COMANDO)
            {
                // The command is the key as well as the label, so two equal commands in
                // V4X_ATALHOS_COMANDO would give two pills with the same key.
                atalhos.Add(new LANLENOR.Class.Pilula4X { Chave = comando, Texto = comando });
            }
            mAtalhos4X.Definir(atalhos);
            AjustarAtalhos4X();
            // The tooltips and the cue text are set again on every call, so a language change
            // replaces the previous texts.
            mDica4X.SetToolTip(btnEnviaComandoSerial, Texto4X("enviarComando"));
            mDica4X.SetToolTip(txtComandoSerial, Texto4X("comandoDica"));
            LANLENOR.Class.Estilo4X.DicaDaCaixa(txtComandoSerial, Texto4X("comandoVazio"));
            AtualizarTituloConversa4X();
        }

        /// <summary>
        /// Gives an empty string instead of null when no external probe id was given, so callers
        /// can compare or test Length without a null check.
        /// </summary>
        internal string IdSondaDaAbertura
        {
            get { return _idSondaExterno ?? string.Empty; }
        }

        /// <summary>
        /// Same null-to-empty rule as IdSondaDaAbertura, for the external probe name.
        /// </summary>
        internal string NomeSondaDaAbertura
        {
            get { return _nomeSondaExterno ?? string.Empty; }
        }

        /// <summary>Abre a tela de configuração (ou traz a já aberta à frente).</summary>
        private void AbrirConfiguracao(string chave, Func<Form> criar)
        {
            // Only one configuration window may be alive at a time. If one is open under a
            // different key, the user is told its title. In every case the existing window is
            // brought forward and criar is never called.
            if (_configuracaoAberta != null && !_configuracaoAberta.IsDisposed)
            {
                if (chave != _chaveConfiguracaoAberta)
                {
                    MessageBox.Show(this,
                        string.Format(System.Globalization.CultureInfo.CurrentCulture,
                            LANLENOR.Class.LanguageManager.T("JanelasDispositivo_ConfiguracaoAberta"),
                            _configuracaoAberta.Text),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                LANLENOR.Class.JanelasDispositivo.TrazerParaFrente(_configuracaoAberta);
                return;
            }

            // The factory runs only when no live window exists. FormClosed is hooked before Show,
            // so the fields are reset however the window later closes.
            var janela = criar();
            janela.FormClosed += new FormClosedEventHandler(AoFecharConfiguracao);
            _configuracaoAberta = janela;
            _chaveConfiguracaoAberta = chave;
            // If Show throws, the slot is released and the window is disposed before the exception
            // goes on. A later call then builds a new window instead of reusing a broken one.
            try
            {
                janela.Show();
            }
            catch
            {
                _configuracaoAberta = null;
                janela.Dispose();
                throw;
            }
            LANLENOR.Class.JanelasDispositivo.TrazerParaFrente(janela);
        }

        /// <summary>
        /// Clearing both fields lets AbrirConfiguracao create a fresh window next time, and tells
        /// FecharConfiguracaoAberta that the close went through. Focus returns to this form only
        /// when the user closed the configuration window and this form is still visible. Closes
        /// started by code or by shutdown leave focus alone.
        /// </summary>
        private void AoFecharConfiguracao(object sender, FormClosedEventArgs e)
        {
            _configuracaoAberta = null;
            _chaveConfiguracaoAberta = null;
            if (!this.IsDisposed && this.Visible
                && e.CloseReason == CloseReason.UserClosing)
            {
                LANLENOR.Class.JanelasDispositivo.TrazerParaFrente(this);
            }
        }

        /// <summary>
        /// Fechar o registro junto fecha a configuração aberta a partir dele.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Does nothing extra if another handler already cancelled. If the open configuration
            // window refuses to close, this form's closing is cancelled as well, so the register
            // never closes while its configuration is still open.
            if (!e.Cancel && !FecharConfiguracaoAberta(e.CloseReason))
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Returns true at once when nothing is open, or when the close is forced by application
        /// exit, Windows shutdown or Task Manager; in those cases the configuration window is not
        /// asked. Otherwise the window is brought forward and asked to close. Success is read back
        /// from _configuracaoAberta, which AoFecharConfiguracao clears only when FormClosed really
        /// fires.
        /// </summary>
        private bool FecharConfiguracaoAberta(CloseReason motivo)
        {
            var janela = _configuracaoAberta;
            if (janela == null || janela.IsDisposed
                || motivo == CloseReason.ApplicationExitCall
                || motivo == CloseReason.WindowsShutDown
                || motivo == CloseReason.TaskManagerClosing)
            {
                return true;
            }
            LANLENOR.Class.JanelasDispositivo.TrazerParaFrente(janela);
            janela.Close();
            // If the configuration window cancelled its own closing, FormClosed never ran, the
            // field is still set and the result is false.
            return _configuracaoAberta == null;
        }

        /// <summary>
        /// _sessoesConfiguracaoAbertas works as a counter: zero lets the caller go on. Any other
        /// value shows the serial-busy message and returns false, and the caller is expected to
        /// stop.
        /// </summary>
        private bool SerialLivreParaComando()
        {
            if (_sessoesConfiguracaoAbertas == 0)
            {
                return true;
            }
            MessageBox.Show(this,
                LANLENOR.Class.LanguageManager.T("JanelasDispositivo_SerialOcupada"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK, MessageBoxIcon.Information);
            return false;
        }

        /// <summary>
        /// Asks JanelasDispositivo for another register window that already owns this registration.
        /// If there is one, it is alerted and this form closes itself. Close is queued with
        /// BeginInvoke instead of called directly, so it runs after the current handler returns. A
        /// true result tells the caller this form is going away.
        /// </summary>
        private bool FecharSeHouverOutroRegistro()
        {
            var dona = LANLENOR.Class.JanelasDispositivo.RegistroAberto(this);
            if (dona == null)
            {
                return false;
            }
            LANLENOR.Class.JanelasDispositivo.AvisarRegistroAberto(dona);
            this.BeginInvoke(new Action(this.Close));
            return true;
        }

        /// <summary>
        /// Reemite o texto desta tela no idioma corrente.
        /// </summary>
        public void AplicarIdioma()
        {
            // A failure while translating is logged and swallowed, so it never reaches whoever
            // called AplicarIdioma.
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.AplicarIdioma");
            }
        }

        /// <summary>
        /// Every key is a literal string made of form name, control name and property. Renaming a
        /// control leaves its key unchanged, and a new control needs its own line and key here.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            rd_id_registro_dispositivo.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_registro_dispositivo_HeaderText");
            rd_id_arquivo.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_arquivo_HeaderText");
            rd_id_modelo.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_modelo_HeaderText");
            rd_id_sonda.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_sonda_HeaderText");
            rd_nome_sonda.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_nome_sonda_HeaderText");
            rd_id_tipo_sensor.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_tipo_sensor_HeaderText");
            rd_id_modelo_sensor.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_modelo_sensor_HeaderText");
            rd_id_dispositivo.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_dispositivo_HeaderText");
            rd_id_ordem_compra.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_ordem_compra_HeaderText");
            rd_id_codigo_produto.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_codigo_produto_HeaderText");
            rd_versao_produto.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_versao_produto_HeaderText");
            rd_numero_serie.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_numero_serie_HeaderText");
            rd_espessura_maxima_mm.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_espessura_maxima_mm_HeaderText");
            rd_espessura_minima_mm.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_espessura_minima_mm_HeaderText");
            rd_desgaste_maximo_mm.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_desgaste_maximo_mm_HeaderText");
            rd_desgaste_maximo_percentual.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_desgaste_maximo_percentual_HeaderText");
            rd_comentario.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_comentario_HeaderText");
            rd_timestamp_utc.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_timestamp_utc_HeaderText");
            rd_id_empresa.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_empresa_HeaderText");
            rd_id_login.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_id_login_HeaderText");
            rd_ativo.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_ativo_HeaderText");
            rd_excluir.HeaderText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_rd_excluir_HeaderText");
            tabPage4.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tabPage4_Text");
            tabPage5.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tabPage5_Text");
            tabPage3.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tabPage3_Text");
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbSair_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbAdicinar_Text");
            tsbSalvarEnviar.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbSalvarEnviar_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbGuardar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbExcluir_ToolTipText");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbClearUpload_Text");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbSendUpload_Text");
            tabPage1.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tabPage1_Text");
            // These two boxes also show catalogue names written by AoMudarDispositivoEntradas4X. A
            // language change replaces whatever they hold with the translated text.
            txtModeloDispositivo.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_txtModeloDispositivo_Text");
            txtTipoDispositivo.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_txtTipoDispositivo_Text");
            tabPage2.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tabPage2_Text");
            groupBox2.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_groupBox2_Text");
            groupBox1.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_groupBox1_Text");
            label24.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label24_Text");
            label23.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label23_Text");
            label3.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label3_Text");
            label18.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label18_Text");
            label14.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label14_Text");
            label5.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label5_Text");
            label19.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label19_Text");
            label16.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label16_Text");
            label13.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label13_Text");
            label4.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label4_Text");
            label15.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label15_Text");
            label9.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label9_Text");
            label6.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_label6_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_Form_Text");
            // Runs only after the base title has been set above, and only when the 4X look is
            // active.
            if (mVisual4XAplicado) { AtualizarTituloJanela4X(); }
            tsbRecuperarExcluido.Text = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbRecuperarExcluido_Text");
            tsbAdicinar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbAdicinar_ToolTipText");
            tsbExcluirPerm.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbExcluirPerm_ToolTipText");
            tsbRecuperarExcluido.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbRecuperarExcluido_ToolTipText");
            tsbAtualizaGrid.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbAtualizaGrid_ToolTipText");
            tsbClearUpload.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCadastroNovoDispositivo_tsbClearUpload_ToolTipText");
            // The total-result label, the serial port titles and the available-devices grid
            // headers are refreshed by their own helpers, not by the fixed list above.
            LANLENOR.Class.complexClass.reemitirTotalResultadoIdioma(tslTotalResultado);
            AtualizarTitulosPortaSerial();
            AplicarCabecalhosDispDisp();
        }
        // ==========================================================
        // ENTRADA DE CADA APARELHO
        // ==========================================================

        /// <summary>
        /// A entrada certa para gravar: só vale a seleção que foi feita para o aparelho da ficha.
        /// </summary>
        private object EntradaParaGravar4X()
        {
            // Gives the entrada only when the chip box is not empty, an entrada is chosen, and the
            // chip matches the one it was chosen for, ignoring case. Otherwise it gives
            // DBNull.Value. Example: entrada 3 picked for "ABC"; the box now says "abc" → boxed
            // short 3; the box says "ABD" → DBNull.
            string chip = txtIdDispositivo.Text.Trim();
            return chip.Length > 0 && this.mEntrada4X.HasValue
                && string.Equals(chip, this.mChipDaEntrada4X, StringComparison.OrdinalIgnoreCase)
                ? (object)this.mEntrada4X.Value : DBNull.Value;
        }

        /// <summary>
        /// Takes the entrada and chip from the loaded record; a record without an entrada gives
        /// null, and the chip is trimmed. The pair is in place before the calibration load and
        /// PedirEntradaSeFaltar4X run. The calibration uses the register id from txtIdRegistro, or
        /// 0 when that text is not a number.
        /// </summary>
        private void CarregarEntradaDoRegistro4X(LANLENOR.GetSetManagement.GetSetGlobal item)
        {
            mEntrada4X = item.rd_numero_entrada.HasValue ? (short?)item.rd_numero_entrada.Value : null;
            mChipDaEntrada4X = (item.rd_id_dispositivo ?? string.Empty).Trim();
            AtualizarEntradaNaTela4X();
            long idRegistroDoGabarito;
            CarregarCalibracao4X(long.TryParse(txtIdRegistro.Text.Trim(), out idRegistroDoGabarito) ? idRegistroDoGabarito : 0L);
            PedirEntradaSeFaltar4X();
        }

        private void LimparEntrada4X()
        {
            mEntrada4X = null;
            mChipDaEntrada4X = string.Empty;
            AtualizarEntradaNaTela4X();
            CarregarCalibracao4X(0L); // sem chip, sem entrada — a calibração não mostra nada
        }

        /// <summary>
        /// Sets the pair without reloading calibration, unlike the load and clear paths. It is
        /// called from the entrada menu clicks. A null chip is stored as an empty string.
        /// </summary>
        private void DefinirEntrada4X(string chip, short? entrada)
        {
            mEntrada4X = entrada;
            mChipDaEntrada4X = (chip ?? string.Empty).Trim();
            AtualizarEntradaNaTela4X();
        }

        /// <summary>
        /// Nothing is recalculated here. The header and the grid are only invalidated so they
        /// repaint, and either one is skipped if it is missing or disposed.
        /// </summary>
        private void AtualizarEntradaNaTela4X()
        {
            if (mCabecalhoFicha4X != null && !mCabecalhoFicha4X.IsDisposed) { mCabecalhoFicha4X.Invalidate(); }
            if (dgvDispositivosDisponiveis != null && !dgvDispositivosDisponiveis.IsDisposed) { dgvDispositivosDisponiveis.Invalidate(); }
        }

        /// <summary>
        /// Empty when no entrada is chosen. Otherwise it is the translated "entradaN" text, with
        /// the nickname in parentheses when one is known. Example: entrada 2 with nickname "Tanque"
        /// → entradaN text for 2 + " (Tanque)".
        /// </summary>
        private string TextoDaEntrada4X(string chip, short? entrada)
        {
            if (!entrada.HasValue) { return string.Empty; }
            string texto = Texto4X("entradaN", entrada.Value);
            string apelido = ApelidoDaEntrada4X(chip, entrada.Value);
            return string.IsNullOrEmpty(apelido) ? texto : texto + " (" + apelido + ")";
        }

        /// <summary>
        /// Two-level lookup in the static mApelidosEntrada4X: first the trimmed chip, then the
        /// entrada number. An empty chip, an unknown chip or an unknown number all give an empty
        /// string.
        /// </summary>
        private static string ApelidoDaEntrada4X(string chip, short entrada)
        {
            if (string.IsNullOrEmpty(chip)) { return string.Empty; }
            Dictionary<short, string> doChip;
            string apelido;
            return mApelidosEntrada4X.TryGetValue(chip.Trim(), out doChip) && doChip.TryGetValue(entrada, out apelido)
                ? apelido : string.Empty;
        }

        /// <summary>Uma entrada escolhida para outro chip não vale para o aparelho da ficha.</summary>
        private void AoMudarDispositivoEntradas4X()
        {
            // Only a real change of chip drops the entrada, because the comparison ignores case.
            // mChipDaEntrada4X is left as it was, so EntradaParaGravar4X keeps refusing the old
            // number. An empty chip stops here, after that reset.
            string chip = txtIdDispositivo.Text.Trim();
            if (!string.Equals(chip, mChipDaEntrada4X, StringComparison.OrdinalIgnoreCase))
            {
                mEntrada4X = null;
            }
            if (chip.Length == 0) { return; }

            // When the chip is in the catalogue, its type and model ids and names replace the
            // form's values. Ids are written with the invariant culture. Nicknames are loaded for
            // the chip whether or not it is catalogued.
            AparelhoNoCatalogo4X apelido = LerAparelho4X(chip);
            if (apelido != null && apelido.Existe)
            {
                // O chip sabe em que modelo está montado — vale sobre o que estava digitado na ficha.
                txtIdTipoDispositivo.Text = apelido.IdTipo.ToString(CultureInfo.InvariantCulture);
                txtTipoDispositivo.Text = apelido.NomeTipo;
                txtIdModeloDispositivo.Text = apelido.IdModelo.ToString(CultureInfo.InvariantCulture);
                txtModeloDispositivo.Text = apelido.NomeModelo;
            }

            CarregarApelidos4X(chip);
        }

        /// <summary>
        /// Needs a non-empty chip, which returns silently if missing, and a positive model id in
        /// the form. A missing, non-numeric or non-positive id shows the semTipoModelo message. The
        /// entradas are read for this chip, this model and the logged-in user's company.
        /// </summary>
        private void EscolherEntrada4X(string chip, Control perto)
        {
            chip = (chip ?? string.Empty).Trim();
            if (chip.Length == 0) { return; }

            int idModelo;
            if (!int.TryParse(txtIdModeloDispositivo.Text.Trim(), out idModelo) || idModelo <= 0)
            {
                MessageBox.Show(this, Texto4X("semTipoModelo"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            AparelhoNoCatalogo4X modelo = LerModelo4X(idModelo);
            List<EntradaDoAparelho4X> entradas = LerEntradas4X(chip, idModelo, gv.GlobalVariables.id_empresaUsuarioLogado);

            // The menu and its styling helper are built once, reused on each call, and disposed
            // together with the form.
            if (mMenuEntradas4X == null)
            {
                mMenuEntradas4X = new ContextMenuStrip();
                mListaEntradas4X = new LANLENOR.Class.MenuLista4X(mMenuEntradas4X, this.mEstilo4X.Escala);
                this.Disposed += delegate { mListaEntradas4X.Dispose(); mMenuEntradas4X.Dispose(); };
            }
            // The menu is emptied each time and then filled with: a disabled title (nickname or
            // chip, model name, or empty if the model is not found, and the entrada count), an
            // optional disabled warning, then a separator.
            mMenuEntradas4X.Items.Clear();
            string titulo = Texto4X("escolherEntradaTitulo", ApelidoOuChip4X(chip), modelo != null ? modelo.NomeModelo : string.Empty, entradas.Count.ToString(CultureInfo.CurrentCulture));
            mMenuEntradas4X.Items.Add(new ToolStripMenuItem(titulo) { Enabled = false });
            if (!string.IsNullOrEmpty(mAvisoDaListaEntradas4X))
            {
                mMenuEntradas4X.Items.Add(new ToolStripMenuItem(mAvisoDaListaEntradas4X)
                {
                    Enabled = false,
                    Image = mListaEntradas4X.Icone("alerta")
                });
            }
            mMenuEntradas4X.Items.Add(new ToolStripSeparator());

            long idRegistro;
            // If the register id is not a number, idRegistro stays 0, so an unsaved register sees
            // no entrada as reserved for it. Example: entrada IdRegistro 0 → enabled; 57 on
            // register 57 → reserved and enabled; 57 on register 12 → disabled.
            long.TryParse(txtIdRegistro.Text.Trim(), out idRegistro);
            mItensAoVivo4X.Clear();
            foreach (EntradaDoAparelho4X entrada in entradas)
            {
                bool reservada = entrada.IdRegistro != 0L && entrada.IdRegistro == idRegistro;
                bool disponivel = entrada.IdRegistro == 0L || reservada;
                ToolStripMenuItem item = new ToolStripMenuItem(TextoDoItemEntrada4X(chip, entrada, idRegistro))
                {
                    Enabled = disponivel,
                    Checked = this.mEntrada4X.HasValue && this.mEntrada4X.Value == entrada.Numero && string.Equals(chip, this.mChipDaEntrada4X, StringComparison.OrdinalIgnoreCase),
                    Tag = entrada.Numero
                };
                // Each click handler keeps its own number and the chip, and runs DefinirEntrada4X
                // through mCasca4X.Executar under a named label.
                short numero = entrada.Numero;
                item.Click += delegate { mCasca4X.Executar(() => { DefinirEntrada4X(chip, numero); }, "DefinirEntrada4X"); };
                mMenuEntradas4X.Items.Add(item);
                EntradaDoAparelho4X ligada = entrada;
                // mItensAoVivo4X was cleared above, so when LigarAtualizacaoAoVivo4X is called it
                // holds only this menu's items, each with its entrada, chip and register id.
                mItensAoVivo4X.Add(System.Tuple.Create(item, ligada, chip, idRegistro));
            }
            mMenuEntradas4X.Items.Add(new ToolStripSeparator());
            // A second pass adds one rename item per entrada, whether or not that entrada is
            // available to pick.
            foreach (EntradaDoAparelho4X entrada in entradas)
            {
                EntradaDoAparelho4X essa = entrada;
                ToolStripMenuItem apelido = new ToolStripMenuItem(Texto4X("renomearApelido", Texto4X("entradaN", entrada.Numero)));
                apelido.Click += delegate { mCasca4X.Executar(() => { RenomearApelido4X(chip, essa); }, "RenomearApelido4X"); };
                apelido.Image = mListaEntradas4X.Icone("editar");
                mMenuEntradas4X.Items.Add(apelido);
            }
            mListaEntradas4X.IconePadrao = "vincular";
            mListaEntradas4X.EstilizarItens();
            LigarAtualizacaoAoVivo4X();
            // Opens just below the bottom-left corner of perto, or at the mouse position when no
            // control is given.
            if (perto != null) { mMenuEntradas4X.Show(perto, new Point(0, perto.Height)); }
            else { mMenuEntradas4X.Show(Cursor.Position); }
        }

        /// <summary>
        /// A nickname wins. Otherwise the factory name is used, unless it is empty or just repeats
        /// a generic label ("Entrada N" or the translated entradaN text, ignoring case); then the
        /// result is empty. Example: entrada 4 with factory name "ENTRADA 4" → empty; "Sonda Sul" →
        /// "Sonda Sul".
        /// </summary>
        private string NomeProprioDaEntrada4X(EntradaDoAparelho4X entrada)
        {
            if (!string.IsNullOrEmpty(entrada.Apelido)) { return entrada.Apelido; }
            string fabrica = (entrada.NomeFabrica ?? string.Empty).Trim();
            string placeholder = "Entrada " + entrada.Numero.ToString(CultureInfo.InvariantCulture);
            return fabrica.Length > 0
                   && !string.Equals(fabrica, placeholder, StringComparison.OrdinalIgnoreCase)
                   && !string.Equals(fabrica, Texto4X("entradaN", entrada.Numero), StringComparison.OrdinalIgnoreCase)
                ? fabrica : string.Empty;
        }

        /// <summary>
        /// Gives "nickname · chip", or the chip alone when the device has no nickname.
        /// </summary>
        private string ApelidoOuChip4X(string chip)
        {
            string apelido = ApelidoDoDispositivo4X(chip);
            return apelido.Length > 0 ? apelido + " · " + chip : chip;
        }

        private void RenomearApelido4X(string chip, EntradaDoAparelho4X entrada)
        {
            // A nickname needs the device in the catalogue. An unknown chip is first registered
            // with the form's type and model ids. If either id is not an integer, a message is
            // shown and nothing happens; if GarantirAparelho4X fails, it stops silently.
            AparelhoNoCatalogo4X aparelho = LerAparelho4X(chip);
            if (aparelho == null || !aparelho.Existe)
            {
                // Aparelho ainda não cadastrado: o tipo e o modelo vêm da ficha aberta.
                int idTipo, idModelo;
                if (!int.TryParse(txtIdTipoDispositivo.Text.Trim(), out idTipo) || !int.TryParse(txtIdModeloDispositivo.Text.Trim(), out idModelo))
                {
                    MessageBox.Show(this, Texto4X("semTipoModelo"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                if (!GarantirAparelho4X(chip, idTipo, idModelo)) { return; }
            }

            // Asks for the new nickname, filled in with the current one and limited to 40
            // characters; null means cancelled. Status 2 from GravarApelido4X shows the duplicate
            // warning and refreshes nothing. Any other status reloads nicknames, repaints, and
            // queries the records again.
            string novo = PedirTexto4X(this, mEstilo4X,
                Texto4X("apelidoTitulo"),
                Texto4X("apelidoTexto", Texto4X("entradaN", entrada.Numero), ApelidoOuChip4X(chip)),
                entrada.Apelido ?? string.Empty, 40, Texto4X("ok"), Texto4X("cancelar"));
            if (novo == null) { return; } // cancelado
            int status = GravarApelido4X(chip, entrada.Numero, novo.Trim());
            if (status == 2)
            {
                MessageBox.Show(this, Texto4X("apelidoRepetido"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            CarregarApelidos4X(chip);
            AtualizarEntradaNaTela4X();
            ConsultarRegistros4X();
        }

        /// <summary>
        /// Uma caixa do programa para pedir um texto, com o tamanho e a cara do resto.
        /// </summary>
        internal static string PedirTexto4X(IWin32Window dono, Estilo4X estilo, string titulo, string pergunta, string valor, int limite, string textoOk, string textoCancelar)
        {
            // Builds a modal prompt and lays it out on a 420×150 base, with every size passed
            // through estilo.E. The using blocks dispose everything once ShowDialog returns.
            using (Form janela = new Form())
            using (Label rotulo = new Label())
            using (TextBox campo = new TextBox())
            using (Button confirmar = new Button())
            using (Button cancelar = new Button())
            {
                janela.Text = titulo;
                janela.FormBorderStyle = FormBorderStyle.FixedDialog;
                janela.MinimizeBox = false;
                janela.MaximizeBox = false;
                janela.ShowInTaskbar = false;
                janela.StartPosition = FormStartPosition.CenterParent;
                janela.BackColor = LANLENOR.Class.Tema4X.Fundo;
                janela.Font = estilo.FonteTexto;
                janela.ClientSize = new Size(estilo.E(420), estilo.E(150));
                LANLENOR.Class.Icone4X.Aplicar(janela);
                rotulo.Text = pergunta;
                rotulo.ForeColor = LANLENOR.Class.Tema4X.Texto;
                rotulo.SetBounds(estilo.E(16), estilo.E(14), estilo.E(388), estilo.E(44));
                campo.Text = valor;
                campo.MaxLength = limite;
                campo.SetBounds(estilo.E(16), estilo.E(62), estilo.E(388), estilo.E(V4X_ALTURA_CAMPO));
                confirmar.Text = textoOk;
                confirmar.DialogResult = DialogResult.OK;
                confirmar.FlatStyle = FlatStyle.Flat;
                confirmar.BackColor = LANLENOR.Class.Tema4X.Acento;
                confirmar.ForeColor = Color.White;
                confirmar.FlatAppearance.BorderSize = 0;
                confirmar.SetBounds(estilo.E(304), estilo.E(106), estilo.E(100), estilo.E(30));
                cancelar.Text = textoCancelar;
                cancelar.DialogResult = DialogResult.Cancel;
                cancelar.FlatStyle = FlatStyle.Flat;
                cancelar.SetBounds(estilo.E(196), estilo.E(106), estilo.E(100), estilo.E(30));
                janela.Controls.AddRange(new Control[] { rotulo, campo, confirmar, cancelar });
                // Enter confirms and Esc cancels. Closing from the title bar also counts as not
                // OK, so it returns null.
                janela.AcceptButton = confirmar;
                janela.CancelButton = cancelar;
                // The text is read before the using blocks dispose the box. Any result other than
                // OK gives null, never an empty string.
                return janela.ShowDialog(dono) == DialogResult.OK ? campo.Text : null;
            }
        }

        /// <summary>
        /// Cria uma lupa sem borda, do jeito do 4X, na aba da ficha.
        /// </summary>
        private Button NovaLupa4X(string nome, string icone, Action clique)
        {
            // Builds a flat, borderless icon button with no text. No position or size is set here.
            // It is added to tabPage1, and its click runs the action through mCasca4X.Executar,
            // using the button name as the label.
            var lupa = new Button
            {
                Name = nome, FlatStyle = FlatStyle.Flat, Text = string.Empty,
                BackColor = LANLENOR.Class.Tema4X.Janela,
                ImageAlign = ContentAlignment.MiddleCenter, Padding = Padding.Empty,
                TabStop = true, Cursor = Cursors.Hand
            };
            lupa.FlatAppearance.BorderSize = 0;
            lupa.FlatAppearance.MouseOverBackColor = LANLENOR.Class.Tema4X.BotaoJanelaSobMouse;
            lupa.Image = mEstilo4X.Icone(icone, 16, LANLENOR.Class.Tema4X.Acento, LANLENOR.Class.Tema4X.Janela);
            lupa.Click += delegate { mCasca4X.Executar(clique, nome); };
            tabPage1.Controls.Add(lupa);
            return lupa;
        }

        /// <summary>
        /// The lookup button and a double-click on the name box both open the type list, and both
        /// go through mCasca4X.Executar.
        /// </summary>
        private Button CriarLupaTipo4X()
        {
            btnTipoDispositivo4X = NovaLupa4X("btnTipoDispositivo4X", "pesquisar", AbrirTiposDispositivo4X);
            txtTipoDispositivo.DoubleClick += delegate { mCasca4X.Executar(AbrirTiposDispositivo4X, "AbrirTiposDispositivo4X"); };
            return btnTipoDispositivo4X;
        }

        /// <summary>
        /// Same pattern as the type lookup, for the model list.
        /// </summary>
        private Button CriarLupaModelo4X()
        {
            btnModeloDispositivo4X = NovaLupa4X("btnModeloDispositivo4X", "pesquisar", AbrirModelosDispositivo4X);
            txtModeloDispositivo.DoubleClick += delegate { mCasca4X.Executar(AbrirModelosDispositivo4X, "AbrirModelosDispositivo4X"); };
            return btnModeloDispositivo4X;
        }

        /// <summary>
        /// Builds the calibration box with its button, and gives double-click the same action. The
        /// pair is wrapped by Campo4X, and MostrarCalibracao4X fills the box at once, before the
        /// field is returned.
        /// </summary>
        private CampoFicha4X CriarCampoCalibracao4X()
        {
            txtCalibracao4X = NovaCaixa4X("txtCalibracao4X", true);
            btnCalibrar4X = NovaLupa4X("btnCalibrar4X", "calibracao", AbrirCalibracao4X);
            // Duplo clique na caixa abre a calibração, como a lupa.
            txtCalibracao4X.DoubleClick += delegate { mCasca4X.Executar(AbrirCalibracao4X, "AbrirCalibracao4X"); };
            CampoFicha4X campo = Campo4X(txtCalibracao4X, "calibracao", null, btnCalibrar4X);
            MostrarCalibracao4X();
            return campo;
        }

        private void AtualizarTextosEntradas4X()
        {
            // Only btnTipoDispositivo4X is checked, but the model and calibration buttons are used
            // under the same test. So all three must exist as soon as the type button does.
            // MostrarCalibracao4X runs either way.
            if (btnTipoDispositivo4X != null)
            {
                mDica4X.SetToolTip(btnTipoDispositivo4X, Texto4X("dicaTipo"));
                mDica4X.SetToolTip(btnModeloDispositivo4X, Texto4X("dicaModelo"));
                mDica4X.SetToolTip(btnCalibrar4X, Texto4X("calibrar"));
            }
            MostrarCalibracao4X();
        }
    }
}
