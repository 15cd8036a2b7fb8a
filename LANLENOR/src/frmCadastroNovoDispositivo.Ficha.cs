/*
 * Reads, rounds and formats blade-thickness numbers. It also runs the alert-profile field of the
 * record form and fills or clears the record's fields. Thickness text may use a comma or a dot, is
 * parsed with the invariant culture, is rounded to CASAS_ESPESSURA places away from zero, and is
 * written back with that many places. The profile id and title live in _idPerfilAlerta and
 * _tituloPerfilAlerta. Each change to them goes through MostrarPerfilAlerta4X, which shows them
 * and hands the matching profile to both cuts of the board, loading it off the UI thread when it
 * is not cached. Values meant for saving come back boxed, or as DBNull.Value when absent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Forms;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo
    {
        #region Espessura da lâmina — números

        /// <summary>Número com vírgula ou ponto; vazio ou inválido dá null.</summary>
        private static decimal? LerDecimal(string texto)
        {
            // Null, empty or whitespace-only text gives null before any parsing is tried.
            if (string.IsNullOrWhiteSpace(texto))
            {
                return null;
            }
            decimal valor;
            // Trimming and turning every comma into a dot lets both "2,35" and "2.35" parse to
            // 2.35 under the invariant culture. Text that still fails, such as "abc", yields null
            // instead of throwing.
            return decimal.TryParse(texto.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out valor)
                ? valor : (decimal?)null;
        }

        private static decimal? Arredondar(decimal? valor)
        {
            // AwayFromZero rounds a midpoint up in size. If CASAS_ESPESSURA were 2, 1.005 would
            // become 1.01, where the default banker's rounding would give 1.00. Null passes
            // through as null.
            return valor.HasValue ? Math.Round(valor.Value, CASAS_ESPESSURA, MidpointRounding.AwayFromZero) : (decimal?)null;
        }

        /// <summary>Duas casas com ponto; sem valor, vazio.</summary>
        internal static string FormatarMm(decimal? valor)
        {
            // The "F" format with the place count always prints exactly that many decimals with a
            // dot, whatever the user's culture. With 2 places, 3 prints as "3.00".
            return valor.HasValue
                ? valor.Value.ToString("F" + CASAS_ESPESSURA.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)
                : string.Empty;
        }

        /// <summary>A espessura real digitada e inválida, ou a que vale fora das regras, barra a gravação.</summary>
        private bool ValidarEspessuraParaSalvar()
        {
            // The error text stays null unless one of the two checks below sets it. A null error
            // means saving may go on.
            string erro = null;
            // An invalid typed real thickness takes precedence. Its text is run through
            // DefinirEspessuraReal again only to get the message back in erro. Otherwise the
            // effective thickness, if any, is checked against the rules.
            if (mRealInvalida4X && txtEspessuraReal4X != null)
            {
                DefinirEspessuraReal(txtEspessuraReal4X.Text, out erro);
            }
            else if (EspessuraQueVale.HasValue)
            {
                erro = ErroDaEspessura(EspessuraQueVale);
            }
            if (erro == null)
            {
                return true;
            }
            // The warning is owned by this form. Returning false tells the caller to stop the
            // save.
            MessageBox.Show(this, erro, gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return false;
        }

        private object EspessuraNominalParaGravar()
        {
            // Boxing gives the ternary a common type with DBNull.Value, so a missing nominal
            // thickness is stored as a database NULL.
            return _espessuraNominal.HasValue ? (object)_espessuraNominal.Value : DBNull.Value;
        }

        #endregion

        #region Perfil de alerta

        /// <summary>O campo do perfil na ficha: título com o id na pílula, e a lupa que abre os perfis.</summary>
        private CampoFicha4X CriarCampoPerfilAlerta4X()
        {
            txtPerfilAlerta4X = NovaCaixa4X("txtPerfilAlerta4X", true);
            txtIdPerfilAlerta4X = NovaCaixa4X("txtIdPerfilAlerta4X", true);
            // The id pill is only a display beside the title, so Tab skips it.
            txtIdPerfilAlerta4X.TabStop = false;
            btnPerfilAlerta4X = NovaLupa4X("btnPerfilAlerta4X", "alerta", AbrirPerfisAlerta4X);
            // Double-clicking the title opens the same profile dialog as the magnifier, run
            // through the shell under its own name.
            txtPerfilAlerta4X.DoubleClick += delegate { mCasca4X.Executar(AbrirPerfisAlerta4X, "AbrirPerfisAlerta4X"); };
            CampoFicha4X campo = Campo4X(txtPerfilAlerta4X, "perfilAlerta", null, btnPerfilAlerta4X);
            mMolduraFicha4X.DefinirPilula(txtPerfilAlerta4X, txtIdPerfilAlerta4X, mEstilo4X.FonteCodigo);
            // Showing the current state right away means a new field never starts blank, and the
            // board's cuts get a profile from the start.
            MostrarPerfilAlerta4X();
            return campo;
        }

        private void AbrirPerfisAlerta4X()
        {
            // PerfilAtual hands the dialog the current id. The using block disposes the dialog
            // once the modal call returns.
            using (var perfis = new frmPerfilAlerta { ChildFormOpacity = 1.0, PerfilAtual = _idPerfilAlerta })
            {
                // Only a selection changes the id and title. Closing the dialog without choosing
                // leaves them as they were.
                perfis.ClientSelected += (_, ev) =>
                {
                    _idPerfilAlerta = ev.IdPerfil;
                    _tituloPerfilAlerta = ev.Titulo;
                    MostrarPerfilAlerta4X();
                };
                perfis.ShowDialog(this);
            }
        }

        private void CarregarPerfilDoRegistro(GetSetGlobal item)
        {
            _idPerfilAlerta = item.rd_id_perfil_alerta;
            // A null title from the record becomes empty, so the field never shows null.
            _tituloPerfilAlerta = item.pa_titulo_perfil_alerta ?? string.Empty;
            MostrarPerfilAlerta4X();
        }

        private object PerfilAlertaParaGravar()
        {
            return _idPerfilAlerta.HasValue ? (object)_idPerfilAlerta.Value : DBNull.Value;
        }

        /// <summary>
        /// Mostra o perfil na ficha e o passa aos cortes do quadro; sem perfil, vale o Standard. Os perfis
        /// são lidos fora da tela e guardados; só a leitura mais nova é aplicada.
        /// </summary>
        private void MostrarPerfilAlerta4X()
        {
            // Before the field exists there is nothing to show, and in that case the cuts are not
            // updated either.
            if (txtPerfilAlerta4X == null)
            {
                return;
            }
            // Without an id, the Standard profile's title is shown and the id pill is left empty.
            txtPerfilAlerta4X.Text = _idPerfilAlerta.HasValue ? _tituloPerfilAlerta ?? string.Empty : PerfilAlerta4X.Standard().Titulo;
            txtIdPerfilAlerta4X.Text = _idPerfilAlerta.HasValue ? _idPerfilAlerta.Value.ToString(CultureInfo.InvariantCulture) : string.Empty;
            // Each call bumps the generation, and an async result is applied only if it still
            // matches. For example, a call for id 5 takes generation 7, and a later call for a
            // cached id 9 takes 8. When 5 arrives it is cached but not applied.
            int geracao = ++mGeracaoPerfil4X;
            // The id is copied so the background lambdas use the value from the time of this call.
            int? id = _idPerfilAlerta;
            if (!id.HasValue)
            {
                AplicarPerfilNosCortes4X(PerfilAlerta4X.Standard());
                return;
            }
            PerfilAlerta4X guardado;
            // A cached profile is applied synchronously, with no database read.
            if (mPerfisDosCortes4X.TryGetValue(id.Value, out guardado))
            {
                AplicarPerfilNosCortes4X(guardado);
                return;
            }
            // The read runs on the thread pool. Its continuation drops the result if the load
            // failed or the form is gone or has no handle, since BeginInvoke needs one.
            Task.Run(() => new classTblPerfilAlerta().Carregar(new[] { id.Value })).ContinueWith(t =>
            {
                if (t.IsFaulted || IsDisposed || !IsHandleCreated)
                {
                    return;
                }
                // The cache and the cuts are touched only on the UI thread.
                BeginInvoke((Action)(() =>
                {
                    PerfilAlerta4X lido;
                    // If the id is missing from the result, lido stays null. The Standard profile
                    // is applied and the cache is left alone, so the next call reads again.
                    if (t.Result.TryGetValue(id.Value, out lido))
                    {
                        mPerfisDosCortes4X[id.Value] = lido;
                    }
                    if (geracao == mGeracaoPerfil4X)
                    {
                        AplicarPerfilNosCortes4X(lido ?? PerfilAlerta4X.Standard());
                    }
                }));
            });
        }

        private void AplicarPerfilNosCortes4X(PerfilAlerta4X perfil)
        {
            if (mQuadro4X == null)
            {
                return;
            }
            // Cut A and cut B always get the same profile instance.
            mQuadro4X.CorteA.Perfil = perfil;
            mQuadro4X.CorteB.Perfil = perfil;
        }

        #endregion

        #region Ficha do registro

        /// <summary>Os nomes que a grade não traz: tipo e modelo do dispositivo, código da ordem e do produto.</summary>
        private void CarregarNomesDoRegistro(GetSetGlobal item)
        {
            // The model is looked up only when the record has one. With none, both the type box
            // and the model box are emptied.
            AparelhoNoCatalogo4X modelo = item.rd_id_modelo_sensor.HasValue ? LerModelo4X(item.rd_id_modelo_sensor.Value) : null;
            txtTipoDispositivo.Text = modelo != null ? modelo.NomeTipo : string.Empty;
            txtModeloDispositivo.Text = modelo != null ? modelo.NomeModelo : string.Empty;
            // Consultar4X takes the SQL, a parameter binder, a reader mapper and a fallback. A
            // missing row or a NULL code gives an empty box.
            txtOrdemCompra.Text = item.rd_id_ordem_compra.HasValue
                ? Consultar4X("SELECT oc_codigo FROM ordem_compra WHERE id_ordem_compra = @id",
                    cmd => cmd.Parameters.AddWithValue("@id", item.rd_id_ordem_compra.Value),
                    r => r.Read() && !r.IsDBNull(0) ? r.GetString(0) : string.Empty, string.Empty)
                : string.Empty;
            // The product code goes through the order's product line to its first product-code
            // column.
            txtCodigoProduto.Text = item.rd_id_codigo_produto.HasValue
                ? Consultar4X(@"SELECT cp.cp_codigo_produto_1 FROM produto_ordem_compra poc
                                  JOIN codigo_produto cp ON cp.cp_id_codigo_produto = poc.poc_fk_id_codigo_produto
                                 WHERE poc.id_produto_ordem_compra = @id",
                    cmd => cmd.Parameters.AddWithValue("@id", item.rd_id_codigo_produto.Value),
                    r => r.Read() && !r.IsDBNull(0) ? r.GetString(0) : string.Empty, string.Empty)
                : string.Empty;
        }

        /// <summary>O contrário do clique na grade: a ficha volta vazia, com a sonda de quem abriu a tela.</summary>
        private void LimparCamposRegistroDispositivo()
        {
            // These plain boxes are blanked directly.
            foreach (TextBox caixa in new[] { txtIdRegistro, txtIdArquivo, txtIdModelo, txtIdSonda, txtIdModeloDispositivo,
                txtModeloDispositivo, txtIdDispositivo, txtIdOrdemCompra, txtOrdemCompra, txtIdProduto, txtCodigoProduto,
                txtVersionProducto, txtNumeroSerie })
            {
                caixa.Text = string.Empty;
            }
            // The flag is raised while the four wear boxes are cleared. Its previous value is
            // restored in finally, so an outer caller that already set it keeps it even if a
            // handler throws.
            bool desgasteAnterior = _atualizandoDesgaste;
            _atualizandoDesgaste = true;
            try
            {
                txtEspessuraMaxima.Text = string.Empty;
                txtEspessuraMinima.Text = string.Empty;
                txtDegasteMaximoMM.Text = string.Empty;
                txtDegasteMaximoPerc.Text = string.Empty;
            }
            finally
            {
                _atualizandoDesgaste = desgasteAnterior;
            }
            // Resetting to no profile makes the field show Standard, and Standard is applied to
            // the cuts.
            _idPerfilAlerta = null;
            _tituloPerfilAlerta = string.Empty;
            MostrarPerfilAlerta4X();
            // This runs last so the values it fills in are not wiped by the clearing above.
            PreencherCamposExternos();
        }

        #endregion
    }
}
