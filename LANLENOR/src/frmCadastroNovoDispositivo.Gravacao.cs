/*
 * Backs the device-registration form's save, edit and delete actions against the PostgreSQL table
 * registro_dispositivo, and lets a grid double-click hand a chosen row back to a caller. Each
 * toolbar handler runs a chain of validations that stop at the first failure, asks for
 * confirmation, builds one parameter dictionary from the form boxes and passes it to a database
 * helper. Every helper opens its own connection and closes it in a finally block. Errors are
 * reported through ErroHelper and returned as -1 or false rather than thrown. After a successful
 * write the grid is refreshed, the fields are cleared and the 4X link is synchronized, reopened or
 * closed.
 */
using System;
using System.Collections.Generic;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : System.Windows.Forms.Form, IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        /// <summary>
        /// Double-click handler for the grid. It passes the clicked row's id, probe id and probe
        /// name to the CodigoSelecionado callback and closes the form.
        /// </summary>
        private void dgvDatos_CellDoubleClick(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            // Header clicks arrive with RowIndex -1, so only data rows are handled.
            if (e.RowIndex >= 0)
            {
                // The click is ignored only when no callback is attached, ChildFormOpacity is zero
                // or less and HidePanel is false. If any of these conditions fails the form
                // closes, even when there is no callback to invoke.
                if (CodigoSelecionado == null && ChildFormOpacity <= 0 && !HidePanel)
                    return;

                // The row is read from the cached list rather than from the grid cells. A null
                // result means that index has no cached item, and nothing happens.
                var linha = ObterItemCachePorLinha(e.RowIndex);
                if (linha == null)
                    return;

                // Each value falls back to an empty string, so the callback always receives three
                // non-null strings.
                string IdRegistro = linha.rd_id_registro_dispositivo?.ToString() ?? "";
                string IdSonda = linha.rd_id_sonda ?? "";
                string NomeSonda = linha.rd_nome_sonda ?? "";

                // The null-conditional call lets the form close even when it was opened without a
                // callback.
                CodigoSelecionado?.Invoke(IdRegistro, IdSonda, NomeSonda);
                Close();
            }
        }

        /// <summary>
        /// Insert handler. Each check below returns early on failure, and all database writes
        /// happen only after the user confirms the Yes/No prompt.
        /// </summary>
        private void tsbAdicinar_Click(object sender, EventArgs e)
        {
            // Validações de campos obrigatórios
            if (!ValidarCamposInsercaoDispositivo())
                return;

            // Thickness rules are checked before any database query runs, so invalid input never
            // costs a round trip.
            if (!ValidarEspessuraParaSalvar())
                return;

            // Counts active rows that share file, model, probe, purchase order, product, version
            // and serial. No current id is passed, because nothing exists yet to exclude.
            int quantidadeArquivoSonda = ObterQuantidadeRegistrosPorArquivoSonda();
            if (quantidadeArquivoSonda < 0)
                return;

            // A negative count means the query failed and ErroHelper already showed the error, so
            // the handler stops without a second message. Any positive count, for example 1, means
            // an identical active record exists. The warning then lists the count and the seven
            // field values that matched.
            if (quantidadeArquivoSonda > 0)
            {
                // The text is built by concatenation around translated fragments, so the count
                // appears between the first two fragments, followed by one line per field.
                System.Windows.Forms.MessageBox.Show(
                    LanguageManager.T("v.1046")
                    + quantidadeArquivoSonda.ToString()
                    + LanguageManager.T("mb_3cfe9742ef")
                    + Environment.NewLine
                    + " - " + LanguageManager.T("v.1045") + ": '" + txtIdArquivo.Text.Trim() + "'"
                    + Environment.NewLine
                    + " - " + LanguageManager.T("v.1046") + ": '" + txtIdModelo.Text.Trim() + "'"
                    + Environment.NewLine
                    + " - " + LanguageManager.T("mb_798ab4311a") + ": '" + txtIdSonda.Text.Trim() + "'"
                    + Environment.NewLine
                    + " - " + LanguageManager.T("mb_fab1848a14") + ": '" + txtIdOrdemCompra.Text.Trim() + "'"
                    + Environment.NewLine
                    + " - " + LanguageManager.T("v.455") + ": '" + txtIdProduto.Text.Trim() + "'"
                    + Environment.NewLine
                    + " - " + LanguageManager.T("mb_4baaa4978f") + ": '" + txtVersionProducto.Text.Trim() + "'"
                    + Environment.NewLine
                    + " - " + LanguageManager.T("v.443") + ": '" + txtNumeroSerie.Text.Trim() + "'"
                    + Environment.NewLine
                    + LanguageManager.T("v.1026"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }   

            // Passes 0 as the record id, whereas the edit path passes the selected record's id.
            if (!ValidarEntrada4X(0))
                return;

            if (!ValidarDispositivoUnicoFormulario(0))
                return;

            // Verificar quantidade de registros do projeto
            if (TotalSondasProjeto > 0)
            {
                // The project limit applies only when TotalSondasProjeto is positive. Active rows
                // for the current file and model are counted, and -1 signals a query error that
                // was already reported.
                int quantidadeExistente = ObterQuantidadeSondasCadastrados();
                if (quantidadeExistente < 0)
                    return;

                // The limit is inclusive. With TotalSondasProjeto = 8, an existing count of 8
                // blocks the insert and shows both numbers, while 7 lets it continue.
                if (quantidadeExistente >= TotalSondasProjeto)
                {
                    System.Windows.Forms.MessageBox.Show(
                        string.Format(
                            LanguageManager.T("mb_d79b266549"),
                            quantidadeExistente, TotalSondasProjeto),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }
            }

            // Confirmar inserção
            if (System.Windows.Forms.MessageBox.Show(
                LanguageManager.T("mb_83294bee82"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question,
                System.Windows.Forms.MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            // The dictionary is built after confirmation, so it reflects the boxes exactly as the
            // user approved them.
            var parametros = ColetarDadosFormularioDispositivo();

            // Verificar duplicidade antes de inserir
            if (VerificarDuplicidadeRegistroDispositivo(parametros))
            {
                // Reached when the duplicate check counted at least one active row with the same
                // probe, purchase order, product, version and serial. If that check's query fails,
                // it returns false and the flow continues to the insert.
                System.Windows.Forms.MessageBox.Show(
                    LanguageManager.T("mb_51cf81263a"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            // The insert also synchronizes the 4X link for the new id. A false result covers both
            // a database error, which ErroHelper has already shown, and an insert that returned no
            // id.
            if (ExecutarInsercaoRegistroDispositivo(parametros))
            {
                // The grid is refreshed before the fields are cleared, so the new row is visible
                // when the form resets.
                AtualizarDataGridView();
                limpaTodosCampos();
                // Runs after the fields are cleared and passes 0, the same id value used by the
                // insert-side 4X validation.
                ReabrirRegistroGravado4X(0);
            }
            else
            {
                // A generic failure message follows any detailed error ErroHelper already
                // displayed.
                System.Windows.Forms.MessageBox.Show(LanguageManager.T("mb_e01c604963"),
                    gv.GlobalVariables.g_TextoGeralMensagem, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        // =====================================================================
        // MÉTODOS AUXILIARES (Validação e Banco de Dados para Inserir)
        // =====================================================================

        /// <summary>
        /// Conta os registros de dispositivo ativos do arquivo e modelo informados.
        /// </summary>
        private int ObterQuantidadeSondasCadastrados()
        {
            // Declared outside the try so the finally block can close it. It stays null if the
            // constructor throws, which is why the close uses ?..
            ConexionNpgsqlPostgreSQL conex = null;
            try
            {
                // Each call gets its own connection object and releases it in finally, so nothing
                // is shared between these helpers.
                conex = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conex.getConexionPostgreSQL();

                // Only rows with rd_excluir = false count, so logically deleted records do not use
                // up the project limit. The company filter keeps each company's counts separate.
                string query = @"SELECT COUNT(*) FROM registro_dispositivo
                               WHERE rd_id_arquivo = @rd_id_arquivo
                                 AND rd_id_modelo = @rd_id_modelo
                                 AND rd_id_empresa = @rd_id_empresa
                                 AND rd_excluir = false";

                // The command is disposed by the using block. The connection is closed separately
                // in finally.
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@rd_id_arquivo", txtIdArquivo.Text.Trim());
                    cmd.Parameters.AddWithValue("@rd_id_modelo", txtIdModelo.Text.Trim());
                    cmd.Parameters.AddWithValue("@rd_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                    // COUNT(*) returns a 64-bit value, which is narrowed here to int. The method
                    // returns -1 only from the catch blocks, so callers treat any negative value
                    // as "error already reported".
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao verificar quantidade de sondas no banco de dados");
                // The sentinel -1 cannot occur as a real count, so callers can tell a failure
                // apart from zero rows.
                return -1;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao verificar quantidade de sondas");
                return -1;
            }
            finally
            {
                // Runs on success, on either catch path, and after the return inside the using
                // block.
                conex?.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Returns how many active rows match the form's full combination. When idRegistroAtual is
        /// given, that record is left out so an edit is not counted against itself. The method
        /// returns -1 after reporting an error.
        /// </summary>
        private int ObterQuantidadeRegistrosPorArquivoSonda(long? idRegistroAtual = null)
        {
            ConexionNpgsqlPostgreSQL conex = null;
            try
            {
                conex = new ConexionNpgsqlPostgreSQL();
                // The opened connection is used only for the single command below.
                NpgsqlConnection conn = conex.getConexionPostgreSQL();

                // Regra de negócio: mesma sonda no mesmo arquivo (OC) não pode estar
                // cadastrada mais de uma vez na mesma versão, mesmo serial e mesmo produto.
                string query = @"SELECT COUNT(*) FROM registro_dispositivo
                               WHERE rd_id_arquivo = @rd_id_arquivo
                                 AND rd_id_modelo = @rd_id_modelo
                                 AND rd_id_sonda = @rd_id_sonda
                                 AND rd_id_ordem_compra IS NOT DISTINCT FROM @rd_id_ordem_compra
                                 AND rd_id_codigo_produto IS NOT DISTINCT FROM @rd_id_codigo_produto
                                 AND rd_versao_produto IS NOT DISTINCT FROM @rd_versao_produto
                                 AND rd_numero_serie IS NOT DISTINCT FROM @rd_numero_serie
                                 AND rd_id_empresa = @rd_id_empresa
                                 AND rd_excluir = false";
                // Ao alterar, o próprio registro não conta.
                if (idRegistroAtual.HasValue)
                    query += " AND rd_id_registro_dispositivo <> @id";

                // The query text is final at this point. The optional clause was appended before
                // the command was created.
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    // When idRegistroAtual is null, the bound value is 0 and the clause that would
                    // use it is absent from the query.
                    cmd.Parameters.AddWithValue("@id", idRegistroAtual ?? 0);
                    cmd.Parameters.AddWithValue("@rd_id_arquivo", txtIdArquivo.Text.Trim());
                    cmd.Parameters.AddWithValue("@rd_id_modelo", txtIdModelo.Text.Trim());
                    cmd.Parameters.AddWithValue("@rd_id_sonda", txtIdSonda.Text.Trim());
                    // Blank or non-numeric purchase order and product values become DBNull.
                    // Because the query uses IS NOT DISTINCT FROM, DBNull matches rows where the
                    // column is NULL. For example, an empty purchase-order box matches stored rows
                    // that have no purchase order.
                    cmd.Parameters.AddWithValue("@rd_id_ordem_compra", ObterValorInteiroOuNull(txtIdOrdemCompra.Text));
                    cmd.Parameters.AddWithValue("@rd_id_codigo_produto", ObterValorInteiroOuNull(txtIdProduto.Text));
                    // Version and serial are bound as trimmed strings, so an empty box compares as
                    // an empty string, not as NULL. A stored NULL therefore does not match an
                    // empty box.
                    cmd.Parameters.AddWithValue("@rd_versao_produto", txtVersionProducto.Text.Trim());
                    cmd.Parameters.AddWithValue("@rd_numero_serie", txtNumeroSerie.Text.Trim());
                    cmd.Parameters.AddWithValue("@rd_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                    // The count includes only rows with rd_excluir = false. Example: two active
                    // identical rows, and the one being edited is excluded, so the result is 1.
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao verificar combinacao arquivo/sonda no banco de dados");
                // Returns -1 so the insert and edit paths stop without showing a second message.
                return -1;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao verificar combinacao arquivo/sonda");
                return -1;
            }
            finally
            {
                conex?.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Valida os campos obrigatórios do formulário de dispositivo.
        /// </summary>
        private bool ValidarCamposInsercaoDispositivo()
        {
            // Checks file, model and probe id in that order. The first blank one shows an
            // information message, moves focus and returns false, so at most one message appears
            // per click.
            if (string.IsNullOrWhiteSpace(txtIdArquivo.Text))
            {
                System.Windows.Forms.MessageBox.Show(LanguageManager.T("mb_0b789b49e4"),
                    gv.GlobalVariables.g_TextoGeralMensagem, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                txtIdArquivo.Focus();
                return false;
            }

            // Whitespace-only text counts as blank here, matching the trimming applied when values
            // are stored.
            if (string.IsNullOrWhiteSpace(txtIdModelo.Text))
            {
                System.Windows.Forms.MessageBox.Show(LanguageManager.T("mb_aba8424107"),
                    gv.GlobalVariables.g_TextoGeralMensagem, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                txtIdModelo.Focus();
                return false;
            }

            // This check reads the probe id box, but the focus moves to the probe name box.
            if (string.IsNullOrWhiteSpace(txtIdSonda.Text))
            {
                System.Windows.Forms.MessageBox.Show(LanguageManager.T("mb_8743219be8"),
                    gv.GlobalVariables.g_TextoGeralMensagem, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                txtNomeSonda.Focus();
                return false;
            }

            // True only when all three required values contain non-whitespace text. The other
            // fields are optional at this stage.
            return true;
        }

        /// <summary>
        /// Coleta os dados do formulário para inserção no banco.
        /// </summary>
        private Dictionary<string, object> ColetarDadosFormularioDispositivo()
        {
            // Each key matches a parameter name used by the insert, update, duplicate and delete
            // helpers, which index this dictionary directly. A missing key would throw
            // KeyNotFoundException inside their try blocks and be reported as an unexpected error.
            // The record id parses to DBNull when the id box is empty, as for a new record.
            // Company, login and access ids come from the global session values rather than from
            // the form.
            return new Dictionary<string, object>
            {
                ["rd_id_registro_dispositivo"] = ObterValorInteiroOuNull(txtIdRegistro.Text.Trim()),
                ["rd_id_arquivo"] = txtIdArquivo.Text.Trim(),
                ["rd_id_modelo"] = txtIdModelo.Text.Trim(),
                ["rd_id_sonda"] = txtIdSonda.Text.Trim(),
                ["rd_nome_sonda"] = txtNomeSonda.Text.Trim(),
                ["rd_id_tipo_sensor"] = ObterValorInteiroOuNull(txtIdTipoDispositivo.Text),
                ["rd_id_modelo_sensor"] = ObterValorInteiroOuNull(txtIdModeloDispositivo.Text),
                ["rd_id_dispositivo"] = txtIdDispositivo.Text.Trim(),
                ["rd_id_ordem_compra"] = ObterValorInteiroOuNull(txtIdOrdemCompra.Text),
                ["rd_id_codigo_produto"] = ObterValorInteiroOuNull(txtIdProduto.Text),
                ["rd_versao_produto"] = txtVersionProducto.Text.Trim(),
                ["rd_numero_serie"] = txtNumeroSerie.Text.Trim(),
                ["rd_espessura_maxima_mm"] = ObterValorDecimalOuNull(txtEspessuraMaxima.Text),
                ["rd_espessura_nominal_mm"] = EspessuraNominalParaGravar(),
                ["rd_espessura_minima_mm"] = ObterValorDecimalOuNull(txtEspessuraMinima.Text),
                ["rd_desgaste_maximo_mm"] = ObterValorDecimalOuNull(txtDegasteMaximoMM.Text),
                ["rd_desgaste_maximo_percentual"] = ObterValorDecimalOuNull(txtDegasteMaximoPerc.Text),
                ["rd_comentario"] = txtComentario.Text.Trim(),
                ["rd_id_perfil_alerta"] = PerfilAlertaParaGravar(),
                ["rd_numero_entrada"] = EntradaParaGravar4X(),
                ["rd_id_empresa"] = gv.GlobalVariables.id_empresaUsuarioLogado,
                ["rd_id_login"] = gv.GlobalVariables.g_IdLoginPassword,
                ["rd_id_area_acesso"] = gv.GlobalVariables.g_IdAreaAcesso,
                ["rd_id_posto_acesso"] = gv.GlobalVariables.g_IdPostoAcesso,
                ["rd_id_grupo_acesso"] = gv.GlobalVariables.g_IdGrupoAcesso
            };
        }

        /// <summary>
        /// Converte texto para inteiro ou retorna DBNull se vazio/inválido.
        /// </summary>
        private object ObterValorInteiroOuNull(string texto)
        {
            // Null, empty or whitespace input returns DBNull.Value, so it can be bound straight to
            // a parameter as SQL NULL.
            if (string.IsNullOrWhiteSpace(texto))
                return DBNull.Value;

            // Surrounding spaces are trimmed first, so " 42 " becomes 42. Values like "4.2" or
            // "abc", or anything beyond the int range, fail TryParse.
            if (int.TryParse(texto.Trim(), out int valor))
                return valor;

            return DBNull.Value;
        }

        /// <summary>
        /// Converte texto para decimal ou retorna DBNull se vazio/inválido.
        /// </summary>
        private object ObterValorDecimalOuNull(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return DBNull.Value;

            // A comma is turned into a dot and the text is parsed with the invariant culture. For
            // example, "12,5" and "12.5" both give 12.5. Text that holds a dot and a comma, such
            // as "1,234.5", becomes "1.234.5" and fails, so the result is DBNull.
            if (decimal.TryParse(texto.Trim().Replace(',', '.'),
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out decimal valor))
                return valor;

            return DBNull.Value;
        }

        /// <summary>
        /// Verifica se já existe um registro com a mesma combinação única (sonda + OC + produto + versão + serial).
        /// </summary>
        private bool VerificarDuplicidadeRegistroDispositivo(Dictionary<string, object> parametros)
        {
            // Returns true when at least one active row of the same company has the same probe,
            // purchase order, product, version and serial. Unlike the arquivo/sonda count, it does
            // not filter by file or model.
            ConexionNpgsqlPostgreSQL conex = null;
            try
            {
                // The conditions are a fixed string joined into the query. All values still travel
                // as parameters.
                var condicoes = "rd_id_sonda = @rd_id_sonda AND rd_id_ordem_compra = @rd_id_ordem_compra " +
                                "AND rd_id_codigo_produto = @rd_id_codigo_produto " +
                                "AND rd_versao_produto = @rd_versao_produto " +
                                "AND rd_numero_serie = @rd_numero_serie";

                conex = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conex.getConexionPostgreSQL();

                string query = $@"SELECT COUNT(*) FROM registro_dispositivo
                               WHERE {condicoes}
                                 AND rd_id_empresa = @rd_id_empresa
                                 AND rd_excluir = false";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    // TryGetValue fallbacks mean a dictionary without these keys still runs.
                    // Missing text keys bind as empty strings, and missing numeric keys bind as
                    // DBNull.
                    cmd.Parameters.AddWithValue("@rd_id_sonda", parametros.TryGetValue("rd_id_sonda", out var v1) ? v1 : "");
                    cmd.Parameters.AddWithValue("@rd_id_ordem_compra", parametros.TryGetValue("rd_id_ordem_compra", out var v2) ? v2 : (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@rd_id_codigo_produto", parametros.TryGetValue("rd_id_codigo_produto", out var v3) ? v3 : (object)DBNull.Value);
                    cmd.Parameters.AddWithValue("@rd_versao_produto", parametros.TryGetValue("rd_versao_produto", out var v4) ? v4 : "");
                    cmd.Parameters.AddWithValue("@rd_numero_serie", parametros.TryGetValue("rd_numero_serie", out var v5) ? v5 : "");
                    cmd.Parameters.AddWithValue("@rd_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                    // COUNT(*) is read as a 64-bit value, and any positive count counts as a
                    // duplicate.
                    long count = Convert.ToInt64(cmd.ExecuteScalar());
                    return count > 0;
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao verificar duplicidade no banco de dados");
                // On an error, the method reports "no duplicate" after showing the message, so the
                // caller's insert continues.
                return false;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao verificar duplicidade");
                return false;
            }
            finally
            {
                conex?.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Atualiza os dados do registro de dispositivo no banco conforme o ID do registro.
        /// </summary>
        private bool ExecutarAtualizacaoRegistroDispositivo(Dictionary<string, object> parametros)
        {
            // Updates the record identified by rd_id_registro_dispositivo and, only when a row
            // changed, synchronizes the 4X link with the same dictionary.
            ConexionNpgsqlPostgreSQL conex = null;
            try
            {
                conex = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conex.getConexionPostgreSQL();

                // File, model, probe id, company and the access columns are not in the SET list,
                // so an edit keeps the values they had when the record was inserted.
                string query = @"UPDATE registro_dispositivo SET
                                    rd_nome_sonda = @rd_nome_sonda,
                                    rd_id_dispositivo = @rd_id_dispositivo,
                                    rd_id_ordem_compra = @rd_id_ordem_compra,
                                    rd_id_codigo_produto = @rd_id_codigo_produto,
                                    rd_versao_produto = @rd_versao_produto,
                                    rd_numero_serie = @rd_numero_serie,
                                    rd_espessura_maxima_mm = @rd_espessura_maxima_mm,
                                    rd_espessura_nominal_mm = @rd_espessura_nominal_mm,
                                    rd_espessura_minima_mm = @rd_espessura_minima_mm,
                                    rd_desgaste_maximo_mm = @rd_desgaste_maximo_mm,
                                    rd_desgaste_maximo_percentual = @rd_desgaste_maximo_percentual,
                                    rd_comentario = @rd_comentario,
                                    rd_id_perfil_alerta = @rd_id_perfil_alerta,
                                    rd_numero_entrada = @rd_numero_entrada
                                WHERE rd_id_registro_dispositivo = @rd_id_registro_dispositivo";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@rd_nome_sonda", parametros["rd_nome_sonda"]);
                    cmd.Parameters.AddWithValue("@rd_id_dispositivo", parametros["rd_id_dispositivo"]);
                    cmd.Parameters.AddWithValue("@rd_id_ordem_compra", parametros["rd_id_ordem_compra"]);
                    cmd.Parameters.AddWithValue("@rd_id_codigo_produto", parametros["rd_id_codigo_produto"]);
                    cmd.Parameters.AddWithValue("@rd_versao_produto", parametros["rd_versao_produto"]);
                    cmd.Parameters.AddWithValue("@rd_numero_serie", parametros["rd_numero_serie"]);
                    cmd.Parameters.AddWithValue("@rd_espessura_maxima_mm", parametros["rd_espessura_maxima_mm"]);
                    cmd.Parameters.AddWithValue("@rd_espessura_minima_mm", parametros["rd_espessura_minima_mm"]);
                    cmd.Parameters.AddWithValue("@rd_desgaste_maximo_mm", parametros["rd_desgaste_maximo_mm"]);
                    cmd.Parameters.AddWithValue("@rd_desgaste_maximo_percentual", parametros["rd_desgaste_maximo_percentual"]);
                    cmd.Parameters.AddWithValue("@rd_comentario", parametros["rd_comentario"]);
                    cmd.Parameters.AddWithValue("@rd_espessura_nominal_mm", parametros["rd_espessura_nominal_mm"]);
                    cmd.Parameters.AddWithValue("@rd_id_perfil_alerta", parametros["rd_id_perfil_alerta"]);
                    cmd.Parameters.AddWithValue("@rd_id_registro_dispositivo", parametros["rd_id_registro_dispositivo"]);
                    // The entry number is added with an explicit Smallint type, unlike the other
                    // parameters, whose types are inferred from the boxed value.
                    cmd.Parameters.Add(new NpgsqlParameter("@rd_numero_entrada", NpgsqlTypes.NpgsqlDbType.Smallint)
                        { Value = parametros["rd_numero_entrada"] });

                    // When the id in the dictionary is DBNull, the WHERE clause compares with NULL
                    // and matches no row, so the count is 0.
                    var linhasAfetadas = cmd.ExecuteNonQuery();
                    // The sync runs only when at least one row was updated. Its id comes from the
                    // same dictionary value used in the WHERE clause.
                    if (linhasAfetadas > 0)
                        SincronizarVinculo4X(Convert.ToInt64(parametros["rd_id_registro_dispositivo"]), parametros);
                    return linhasAfetadas > 0;
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao atualizar dispositivo no banco de dados");
                return false;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao atualizar dispositivo");
                return false;
            }
            finally
            {
                conex?.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Insere um novo registro de dispositivo no banco de dados.
        /// </summary>
        private bool ExecutarInsercaoRegistroDispositivo(Dictionary<string, object> parametros)
        {
            // Inserts a new row, reads back its generated id through RETURNING and passes that id
            // to the 4X link sync.
            ConexionNpgsqlPostgreSQL conex = null;
            try
            {
                conex = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conex.getConexionPostgreSQL();

                // rd_id_registro_dispositivo is not in the column list, so the database assigns it
                // and the dictionary's record id is ignored here. rd_excluir is left to the
                // table's own value.
                string query = @"INSERT INTO registro_dispositivo (
                                    rd_id_arquivo,
                                    rd_id_modelo,
                                    rd_id_sonda,
                                    rd_nome_sonda,
                                    rd_id_dispositivo,
                                    rd_id_ordem_compra,
                                    rd_id_codigo_produto,
                                    rd_versao_produto,
                                    rd_numero_serie,
                                    rd_espessura_maxima_mm,
                                    rd_espessura_minima_mm,
                                    rd_desgaste_maximo_mm,
                                    rd_desgaste_maximo_percentual,
                                    rd_comentario,
                                    rd_id_empresa,
                                    rd_id_login,
                                    rd_id_area_acesso,
                                    rd_id_posto_acesso,
                                    rd_id_grupo_acesso,
                                    rd_espessura_nominal_mm,
                                    rd_id_perfil_alerta,
                                    rd_numero_entrada
                                ) VALUES (
                                    @rd_id_arquivo,
                                    @rd_id_modelo,
                                    @rd_id_sonda,
                                    @rd_nome_sonda,
                                    @rd_id_dispositivo,
                                    @rd_id_ordem_compra,
                                    @rd_id_codigo_produto,
                                    @rd_versao_produto,
                                    @rd_numero_serie,
                                    @rd_espessura_maxima_mm,
                                    @rd_espessura_minima_mm,
                                    @rd_desgaste_maximo_mm,
                                    @rd_desgaste_maximo_percentual,
                                    @rd_comentario,
                                    @rd_id_empresa,
                                    @rd_id_login,
                                    @rd_id_area_acesso,
                                    @rd_id_posto_acesso,
                                    @rd_id_grupo_acesso,
                                    @rd_espessura_nominal_mm,
                                    @rd_id_perfil_alerta,
                                    @rd_numero_entrada
                                ) RETURNING rd_id_registro_dispositivo";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@rd_id_arquivo", parametros["rd_id_arquivo"]);
                    cmd.Parameters.AddWithValue("@rd_id_modelo", parametros["rd_id_modelo"]);
                    cmd.Parameters.AddWithValue("@rd_id_sonda", parametros["rd_id_sonda"]);
                    cmd.Parameters.AddWithValue("@rd_nome_sonda", parametros["rd_nome_sonda"]);
                    cmd.Parameters.AddWithValue("@rd_id_dispositivo", parametros["rd_id_dispositivo"]);
                    cmd.Parameters.AddWithValue("@rd_id_ordem_compra", parametros["rd_id_ordem_compra"]);
                    cmd.Parameters.AddWithValue("@rd_id_codigo_produto", parametros["rd_id_codigo_produto"]);
                    cmd.Parameters.AddWithValue("@rd_versao_produto", parametros["rd_versao_produto"]);
                    cmd.Parameters.AddWithValue("@rd_numero_serie", parametros["rd_numero_serie"]);
                    cmd.Parameters.AddWithValue("@rd_espessura_maxima_mm", parametros["rd_espessura_maxima_mm"]);
                    cmd.Parameters.AddWithValue("@rd_espessura_minima_mm", parametros["rd_espessura_minima_mm"]);
                    cmd.Parameters.AddWithValue("@rd_desgaste_maximo_mm", parametros["rd_desgaste_maximo_mm"]);
                    cmd.Parameters.AddWithValue("@rd_desgaste_maximo_percentual", parametros["rd_desgaste_maximo_percentual"]);
                    cmd.Parameters.AddWithValue("@rd_comentario", parametros["rd_comentario"]);
                    cmd.Parameters.AddWithValue("@rd_id_empresa", parametros["rd_id_empresa"]);
                    cmd.Parameters.AddWithValue("@rd_id_login", parametros["rd_id_login"]);
                    cmd.Parameters.AddWithValue("@rd_id_area_acesso", parametros["rd_id_area_acesso"]);
                    cmd.Parameters.AddWithValue("@rd_id_posto_acesso", parametros["rd_id_posto_acesso"]);
                    cmd.Parameters.AddWithValue("@rd_id_grupo_acesso", parametros["rd_id_grupo_acesso"]);
                    cmd.Parameters.AddWithValue("@rd_espessura_nominal_mm", parametros["rd_espessura_nominal_mm"]);
                    cmd.Parameters.AddWithValue("@rd_id_perfil_alerta", parametros["rd_id_perfil_alerta"]);
                    // The entry number goes in as Smallint, the same way as in the update.
                    cmd.Parameters.Add(new NpgsqlParameter("@rd_numero_entrada", NpgsqlTypes.NpgsqlDbType.Smallint)
                        { Value = parametros["rd_numero_entrada"] });

                    // With RETURNING, ExecuteScalar yields the new row's id. A null or DBNull
                    // result is treated as a failed insert, and no sync is attempted.
                    var retorno = cmd.ExecuteScalar();
                    if (retorno == null || retorno == DBNull.Value)
                        return false;

                    // The sync runs inside the same try block after the INSERT has executed. An
                    // exception from the sync is therefore reported and the method returns false.
                    SincronizarVinculo4X(Convert.ToInt64(retorno), parametros);
                    return true;
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao inserir dispositivo no banco de dados");
                return false;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao registrar dispositivo");
                return false;
            }
            finally
            {
                conex?.closeConexionPostgreSQL();
            }
        }

        // =====================================================================
        // EVENTO DO BOTÃO ALTERAR
        // =====================================================================
        private void tsbAlterar_Click(object sender, EventArgs e)
        {
            // Validar se o registro está selecionado
            if (!ValidarRegistroSelecionadoDispositivo(out long idRegistroDispositivo))
                return;

            // Validações de campos obrigatórios
            if (!ValidarCamposInsercaoDispositivo())
                return;

            // Edit handler. It reads the selected record id first and runs the same required-field
            // and thickness checks as the insert, then the entry, single-device and combination
            // checks, all with that id.
            if (!ValidarEspessuraParaSalvar())
                return;

            // Passing the real id, rather than the 0 used by insert, lets these checks account for
            // the record being edited.
            if (!ValidarEntrada4X(idRegistroDispositivo))
                return;

            if (!ValidarDispositivoUnicoFormulario(idRegistroDispositivo))
                return;

            // This step takes the place of the insert path's separate count and duplicate checks.
            // Its behavior is defined elsewhere in the class.
            if (!ValidarCombinacaoUnicaAlteracao(idRegistroDispositivo))
                return;

            // Confirmar alteração
            if (System.Windows.Forms.MessageBox.Show(
                LanguageManager.T("mb_bde7ecb9ed"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question,
                System.Windows.Forms.MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            // Collected after confirmation. The update reads the record id from the id box, not
            // from the value returned by the selection check.
            var parametros = ColetarDadosFormularioDispositivo();

            if (ExecutarAtualizacaoRegistroDispositivo(parametros))
            {
                AtualizarDataGridView();
                limpaTodosCampos();
                // The fields are cleared first, then the saved record is reopened by the id taken
                // from the selection check.
                ReabrirRegistroGravado4X(idRegistroDispositivo);
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(LanguageManager.T("mb_e01c604963"),
                    gv.GlobalVariables.g_TextoGeralMensagem, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        // =====================================================================
        // EVENTO DO BOTÃO EXCLUIR
        // =====================================================================
        private void tsbExcluir_Click(object sender, EventArgs e)
        {
            // Validar se o registro está selecionado
            if (!ValidarRegistroSelecionadoDispositivo(out long idRegistroDispositivo))
                return;

            // Verificar se campos foram preenchidos
            if (!ValidarCamposInsercaoDispositivo())
                return;

            // Confirmar exclusão
            if (System.Windows.Forms.MessageBox.Show(
                LanguageManager.T("mb_2ba138ccea"),
                gv.GlobalVariables.g_TextoGeralMensagem,
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question,
                System.Windows.Forms.MessageBoxDefaultButton.Button2) != System.Windows.Forms.DialogResult.Yes)
                return;

            // Delete handler. It requires a selected record and the three required fields before
            // it asks for confirmation. The dictionary supplies only the record id, which the
            // logical delete uses.
            var parametros = ColetarDadosFormularioDispositivo();

            // Executar exclusão lógica (rd_excluir = true)
            if (ExecutarExclusaoLogicaRegistroDispositivo(parametros))
            {
                // The 4X link is closed only after the database flag is set, using the id from the
                // selection check.
                FecharVinculo4X(idRegistroDispositivo);
                AtualizarDataGridView();
                limpaTodosCampos();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show(LanguageManager.T("mb_e48567a377"),
                    gv.GlobalVariables.g_TextoGeralMensagem, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Executa exclusão lógica do registro de dispositivo (campo rd_excluir = true).
        /// </summary>
        private bool ExecutarExclusaoLogicaRegistroDispositivo(Dictionary<string, object> parametros)
        {
            // Sets rd_excluir to true instead of removing the row. Every count query in this file
            // filters on rd_excluir = false, so a deleted record stops counting toward duplicates
            // and the project limit.
            ConexionNpgsqlPostgreSQL conex = null;
            try
            {
                conex = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conex.getConexionPostgreSQL();

                // No company filter is applied. The row is selected by its id alone.
                string query = @"UPDATE registro_dispositivo SET
                                    rd_excluir = true
                                WHERE rd_id_registro_dispositivo = @rd_id_registro_dispositivo";

                using (NpgsqlCommand cmd = new NpgsqlCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@rd_id_registro_dispositivo", parametros["rd_id_registro_dispositivo"]);

                    // Returns true when at least one row was flagged. An id bound as DBNull
                    // matches nothing and returns false.
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao excluir dispositivo no banco de dados");
                return false;
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro inesperado ao excluir dispositivo");
                return false;
            }
            finally
            {
                conex?.closeConexionPostgreSQL();
            }
        }
    }
}
