/*
 * Restores and permanently deletes device registration rows in the PostgreSQL table
 * registro_dispositivo, keeps three wear fields in step with the maximum thickness, and listens on
 * the serial ports to find the one a device is sending on. The toolbar handlers validate the id in
 * txtIdRegistro, confirm with the user, run a single parameterized command on a fresh connection,
 * then refresh the grid and clear the form. The wear handlers share the _atualizandoDesgaste flag
 * so that writing one box from another's TextChanged does not start an endless chain of updates.
 * Serial detection opens every available port into _portasCOMCandidatas under _lockPortaCOM, keeps
 * the first one that delivers data as _portaCOMAtiva, and sends text to the UI through
 * AnexarTextoRecebido. The remaining handlers open the purchase order pickers and adjust the child
 * form's layout after it is shown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using MySqlX.XDevAPI;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using gv;
using LANLENOR.GetSetManagement;
using LANLENOR.Visual;
using LANLENOR.Visual.dispositivoDisponivel;
using LANLENOR.Visual.graficoSonda;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, LANLENOR.Class.IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        // =====================================================================
        // NOVOS CONTROLES DE DESGASTE - APENAS PARA VISUALIZAÇÃO E CÁLCULO
        // =====================================================================
        // Controle de loop infinito entre os campos
        private bool _atualizandoDesgaste = false;

        /// <summary>
        /// Restoring runs through a fixed chain of checks: a positive numeric id, a row that exists
        /// and is flagged as excluded, the uniqueness check, and the user's confirmation. Only
        /// after all of them pass is the flag cleared. Any failed step shows its message and stops,
        /// so nothing is written to the database.
        /// </summary>
        private void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            // Input such as "12a", "0" or "-5" is rejected here before any query runs; surrounding
            // spaces are trimmed, so " 7 " is accepted as 7.
            int idRegistroRecuperar;
            if (string.IsNullOrWhiteSpace(txtIdRegistro.Text) ||
                !int.TryParse(txtIdRegistro.Text.Trim(), out idRegistroRecuperar) || idRegistroRecuperar <= 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_7f73249675"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // A value of -1 means either a database error or no row with that id; both cases show
            // the same error message.
            int statusRecuperacao = ConsultarRdExcluirPorId(idRegistroRecuperar);
            if (statusRecuperacao < 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Status 0 means the row is active, so there is nothing to restore.
            if (statusRecuperacao != 1)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // ValidarDispositivoUnicoRecuperacao shows its own feedback, so this handler simply
            // returns when it fails.
            if (!ValidarDispositivoUnicoRecuperacao(idRegistroRecuperar))
                return;

            // Button2 makes "No" the default, so pressing Enter does not restore the record by
            // accident.
            var dialog = MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_a324da4876"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dialog != DialogResult.Yes)
                return;

            // The grid is reloaded before the fields are cleared, so it shows the restored row
            // with its new flag.
            if (ExecutarRecuperacaoLogicaRegistroDispositivo(idRegistroRecuperar))
            {
                AtualizarDataGridView();
                limpaTodosCampos();
            }
            else
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_81793b09cf"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        //─────────────────────────────────────────────────────────────────────────────
        // CONSULTA POR ID VIA HELPER
        // Retorna: -1 = erro, 0 = registro ativo (não excluído), 1 = excluído
        //─────────────────────────────────────────────────────────────────────────────
        private int ConsultarRdExcluirPorId(int idRegistro)
        {
            // The connection is held in a variable outside the try block so that the finally block
            // can close it on every path, including the early returns and the catches.
            ConexionNpgsqlPostgreSQL cnn = null;
            try
            {
                cnn = new ConexionNpgsqlPostgreSQL();
                var con = cnn.getConexionPostgreSQL();

                // Only the rd_excluir flag is read; the id is passed as a parameter rather than
                // concatenated into the SQL text.
                using (var cmd = new NpgsqlCommand(
                    "SELECT rd_excluir FROM registro_dispositivo\n" +
                    "                               WHERE rd_id_registro_dispositivo = @id", con))
                {
                    cmd.Parameters.AddWithValue("@id", idRegistro);

                    var result = cmd.ExecuteScalar();

                    // ExecuteScalar returns null when no row matches and DBNull when the column is
                    // null; both cases are reported as -1, the error value.
                    if (result == null || result == DBNull.Value) return -1;
                    // A true flag maps to 1 (excluded) and false maps to 0 (active), matching the
                    // codes the caller checks.
                    return Convert.ToBoolean(result) ? 1 : 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao consultar dispositivo no banco de dados");
                return -1;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro inesperado ao consultar dispositivo");
                return -1;
            }
            finally
            {
                // The null-conditional call covers the case where the constructor itself threw
                // before cnn was assigned.
                cnn?.closeConexionPostgreSQL();
            }
        }

        //─────────────────────────────────────────────────────────────────────────────
        // OPERAÇÃO DE UPDATE VIA HELPER
        //─────────────────────────────────────────────────────────────────────────────
        private bool ExecutarRecuperacaoLogicaRegistroDispositivo(int idRegistro)
        {
            // Restoring only sets rd_excluir back to false; no other column of the row is touched.
            ConexionNpgsqlPostgreSQL cnn = null;
            try
            {
                cnn = new ConexionNpgsqlPostgreSQL();
                var con = cnn.getConexionPostgreSQL();

                using (var cmd = new NpgsqlCommand(
                    "UPDATE registro_dispositivo SET\n" +
                    "                                    rd_excluir = false\n" +
                    "                                WHERE rd_id_registro_dispositivo = @rd_id_registro_dispositivo", con))
                {
                    cmd.Parameters.AddWithValue("@rd_id_registro_dispositivo", idRegistro);

                    // If the id no longer exists, zero rows are affected and the method returns
                    // false, so the caller shows the error message.
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao recuperar dispositivo no banco de dados");
                return false;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro inesperado ao recuperar dispositivo");
                return false;
            }
            finally
            {
                cnn?.closeConexionPostgreSQL();
            }
        }


        // Botao：「Deletar registro por id 」
        //─────────────────────────────────────────────────────────────────────────────
        // EVENTO: tsbExcluirPerm_Click
        //─────────────────────────────────────────────────────────────────────────────
        private void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // The id text is only checked for being non-empty here; the value actually deleted
            // comes from the dictionary built by ColetarDadosFormularioDispositivo.
            if (string.IsNullOrWhiteSpace(txtIdRegistro.Text))
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_7f73249675"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Defaults to "No" because the DELETE below cannot be undone.
            var dialog = MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (dialog != DialogResult.Yes) return;

            // The dictionary must contain the key "rd_id_registro_dispositivo". If it is missing,
            // the lookup throws inside the delete method's try block, and the error is reported as
            // a failed delete.
            var registroDispositivo = ColetarDadosFormularioDispositivo();

            // The grid and the fields are refreshed only on success; on failure the form keeps its
            // values so the user can try again.
            if (ExecutarExclusaoPermanenteRegistroDispositivo(registroDispositivo))
            {
                AtualizarDataGridView();
                limpaTodosCampos();
            }
            else
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_406759a901"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //序================================================================================================

        private bool validaDados()
        {
            // An id_ordem_compra of zero is treated as "no purchase order chosen" and blocks the
            // operation.
            if (elementList.id_ordem_compra == 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_7f73249675"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return false;
            }

            return true;
        }
        private void carregarDadosFormularioParaVariavelElementList()
        {
            // An empty or non-numeric type id stores null rather than 0, so the two cases stay
            // distinct.
            if (int.TryParse(txtIdTipoDispositivo.Text, out var num))
            {
                elementList.oc_id_arquivo = new int?(num);
            }
            else
            {
                elementList.oc_id_arquivo = null;
            }

            elementList.oc_codigo = txtNomeSonda.Text;
            elementList.oc_comentario = txtComentario.Text;
            elementList.oc_id_cliente = elementList.oc_id_cliente;
        }

        /// <summary>
        /// The four text boxes are cleared first, then the two helpers reset the registration and
        /// 4X fields; every handler that finishes an operation calls this method.
        /// </summary>
        private void limpaTodosCampos()
        {
            txtIdTipoDispositivo.Text = "";
            txtTipoDispositivo.Text = "";
            txtNomeSonda.Text = "";
            txtComentario.Text = "";
            LimparCamposRegistroDispositivo();
            LimparEntrada4X();
        }



        // ✅ BOTÃO DE ATUALIZAÇÃO
        private void tsbAtualizaGrid_Click(object sender, EventArgs e)
        {
            // Reloads the grid before clearing the fields, the same order used after a restore or
            // a delete.
            AtualizarDataGridView();
            limpaTodosCampos();
        }

        private void txt_frmCadastroNovoDispositivo_buscar_VisibleChanged(object sender, EventArgs e)
        {

        }

        // Converter texto para uppercase durante digitação
        private void Txt_frmCadastroNovoDispositivo_Descricao_TextChanged(object sender, EventArgs e)
        {
            // Replacing Text moves the caret to the start, so the next line puts it back at the
            // end and typing can continue naturally.
            txtNomeSonda.Text = txtNomeSonda.Text.ToUpper();
            txtNomeSonda.SelectionStart = txtNomeSonda.Text.Length;
        }

        private void TxtfrmCadastroNovoDispositivoComentario_TextChanged(object sender, EventArgs e)
        {
            // The comment box uses the same uppercase-and-restore-caret pattern as the probe name
            // box.
            txtComentario.Text = txtComentario.Text.ToUpper();
            txtComentario.SelectionStart = txtComentario.Text.Length;
        }

        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            limpaTodosCampos();
        }

        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }



        private void tsbResultados_Click(object sender, EventArgs e)
        {
            // Gathers the distinct probe ids of the selected rows and opens the chart for all of
            // them together.
            var idsSondas = new List<string>();

            if (dgvDatos.SelectedRows.Count == 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_0b85582143"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            foreach (DataGridViewRow row in dgvDatos.SelectedRows)
            {
                // The placeholder "new row" at the bottom of the grid has no data and is skipped.
                if (row.IsNewRow) continue;

                // The data comes from the cache by row index, not from the cell values; rows with
                // no cached item are ignored.
                GetSetGlobal item = ObterItemCachePorLinha(row.Index);
                if (item == null) continue;

                bool rdAtivo = item.rd_ativo == 1;
                bool rdExcluido = item.rd_excluir == 1;

                // Only rows with rd_ativo == 1 and rd_excluir != 1 count. For example, selecting
                // an active row, an excluded row and an inactive row yields at most one probe id.
                if (rdAtivo && !rdExcluido)
                {
                    string sondaId = item.rd_id_sonda ?? "";
                    // Blank ids are skipped, and List.Contains drops duplicates, so two rows for
                    // the same probe add it only once.
                    if (!string.IsNullOrWhiteSpace(sondaId) && !idsSondas.Contains(sondaId))
                        idsSondas.Add(sondaId);
                }
            }

            if (idsSondas.Count == 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_753744d6ad"), GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The chart is scoped to the logged-in user's company, passed together with the probe
            // ids.
            int empresaId = GlobalVariables.id_empresaUsuarioLogado;
            graficoSonda chartForm = new graficoSonda(idsSondas, empresaId)
            {
                ArquivoPeca4X = ArquivoDaPecaParaResultados4X()
            };
            // ShowDialog blocks this form until the chart window closes.
            chartForm.ShowDialog();
        }








        private void txtTipoDispositivo_TextChanged(object sender, EventArgs e)
        {
            // Both the type and the model handlers rebuild the root token from both boxes, so
            // editing either one keeps txtTokenRaiz current.
            txtTokenRaiz.Text = GerarTokenRaiz(txtTipoDispositivo.Text, txtModeloDispositivo.Text);
        }

        private void txtModeloDispositivo_TextChanged(object sender, EventArgs e)
        {
            txtTokenRaiz.Text = GerarTokenRaiz(txtTipoDispositivo.Text, txtModeloDispositivo.Text);
        }

        private void btnConectaDispMQTT_Click(object sender, EventArgs e)
        {
            // Only swaps the status picture to a resource image.
            pbxStatus.Image = Properties.Resources.icons8_de_acuerdo_25;
        }


        //╔══════════════════════════════════════════════╗
        //║ CONFIGURAR EVENTOS DO DESGASTE              
        //╚══════════════════════════════════════════════╝
        private void ConfigurarEventosDesgaste()
        {
            // Eventos para os campos de desgaste
            txtDegasteMaximoMM.TextChanged += txtDegasteMaximoMM_TextChanged;
            // Each += adds another subscription, so this method must run once; calling it twice
            // would make every edit run its handler twice.
            txtDegasteMaximoPerc.TextChanged += txtDegasteMaximoPerc_TextChanged;
            txtEspessuraMaxima.TextChanged += txtEspessuraMaxima_TextChanged_Desgaste;
        }

        //╔══════════════════════════════════════════════╗
        //║ EVENTOS DE ATUALIZAÇÃO DO DESGASTE          
        //╚══════════════════════════════════════════════╝
        private void txtDegasteMaximoMM_TextChanged(object sender, EventArgs e)
        {
            // Each handler writes into the other wear boxes, which raises their TextChanged
            // events. While the flag is set, those nested calls return at once instead of
            // recomputing in a loop.
            if (_atualizandoDesgaste) return;

            _atualizandoDesgaste = true;
            try
            {
                // Example: thickness 10 and wear 2 mm give a percentage of 20.00 and a minimum
                // thickness of 8.00.
                decimal espessuraMaxima = ObterValorDecimal(txtEspessuraMaxima.Text);
                decimal desgasteMM = ObterValorDecimal(txtDegasteMaximoMM.Text);

                decimal desgastePercentual = CalcularDesgastePercentual(espessuraMaxima, desgasteMM);
                // The F2 format with the invariant culture always writes a dot and two decimals, a
                // form that ObterValorDecimal reads back unchanged.
                txtDegasteMaximoPerc.Text = desgastePercentual.ToString("F2", CultureInfo.InvariantCulture);

                decimal espessuraMinima = CalcularEspessuraMinima(espessuraMaxima, desgasteMM);
                // Minimum thickness is always recomputed from the millimetre wear, never from the
                // percentage.
                txtEspessuraMinima.Text = espessuraMinima.ToString("F2", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Ignorar erros de conversão durante digitação
            }
            finally
            {
                _atualizandoDesgaste = false;
            }
        }

        private void txtDegasteMaximoPerc_TextChanged(object sender, EventArgs e)
        {
            if (_atualizandoDesgaste) return;

            _atualizandoDesgaste = true;
            try
            {
                decimal espessuraMaxima = ObterValorDecimal(txtEspessuraMaxima.Text);
                decimal desgastePercentual = ObterValorDecimal(txtDegasteMaximoPerc.Text);

                // Example: thickness 10 and 25 percent give 2.50 mm of wear and a minimum
                // thickness of 7.50.
                decimal desgasteMM = CalcularDesgasteMM(espessuraMaxima, desgastePercentual);
                txtDegasteMaximoMM.Text = desgasteMM.ToString("F2", CultureInfo.InvariantCulture);

                decimal espessuraMinima = CalcularEspessuraMinima(espessuraMaxima, desgasteMM);
                txtEspessuraMinima.Text = espessuraMinima.ToString("F2", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Ignorar erros de conversão durante digitação
            }
            finally
            {
                _atualizandoDesgaste = false;
            }
        }

        private void txtEspessuraMaxima_TextChanged_Desgaste(object sender, EventArgs e)
        {
            if (_atualizandoDesgaste) return;

            _atualizandoDesgaste = true;
            try
            {
                // The millimetre value is held fixed while the thickness changes. For example,
                // changing the thickness from 10 to 8 with 2 mm of wear changes the percentage
                // from 20.00 to 25.00 and the minimum from 8.00 to 6.00.
                decimal espessuraMaxima = ObterValorDecimal(txtEspessuraMaxima.Text);
                decimal desgasteMM = ObterValorDecimal(txtDegasteMaximoMM.Text);

                // Manter o desgaste em MM e recalcular o percentual quando a espessura muda
                decimal desgastePercentual = CalcularDesgastePercentual(espessuraMaxima, desgasteMM);
                txtDegasteMaximoPerc.Text = desgastePercentual.ToString("F2", CultureInfo.InvariantCulture);

                // Recalcular espessura mínima
                decimal espessuraMinima = CalcularEspessuraMinima(espessuraMaxima, desgasteMM);
                txtEspessuraMinima.Text = espessuraMinima.ToString("F2", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // Ignorar erros de conversão durante digitação
            }
            finally
            {
                _atualizandoDesgaste = false;
            }
        }

        //╔══════════════════════════════════════════════╗
        //║ MÉTODOS DE CÁLCULO DE DESGASTE              
        //╚══════════════════════════════════════════════╝
        private decimal ObterValorDecimal(string texto)
        {
            // Empty, blank or unparsable text all become 0, so half-typed input yields zeros
            // instead of exceptions.
            if (string.IsNullOrWhiteSpace(texto))
                return 0m;

            // Commas are turned into dots before parsing, so "2,5" reads as 2.5. Text such as
            // "1.234,5" becomes "1.234.5", which fails to parse and returns 0.
            if (decimal.TryParse(texto.Replace(',', '.'), NumberStyles.Any,
                               CultureInfo.InvariantCulture, out decimal valor))
            {
                return valor;
            }

            return 0m;
        }

        private decimal CalcularEspessuraMinima(decimal espessuraMaxima, decimal desgasteMM)
        {
            // No clamping is applied: 12 mm of wear on a thickness of 10 gives -2.
            return espessuraMaxima - desgasteMM;
        }

        private decimal CalcularDesgastePercentual(decimal espessuraMaxima, decimal desgasteMM)
        {
            // A zero thickness returns 0 percent instead of throwing a DivideByZeroException on
            // the decimal division.
            if (espessuraMaxima == 0) return 0m;
            return (desgasteMM / espessuraMaxima) * 100m;
        }

        private decimal CalcularDesgasteMM(decimal espessuraMaxima, decimal percentual)
        {
            // No guard is needed because only multiplication and division by the constant 100
            // occur.
            return espessuraMaxima * (percentual / 100m);
        }
        /// <summary>
        /// The id lookup in the dictionary happens inside the try block, so a missing key ends up
        /// as false along with a message from ErroHelper.
        /// </summary>
        private bool ExecutarExclusaoPermanenteRegistroDispositivo(Dictionary<string, object> parametros)
        {
            ConexionNpgsqlPostgreSQL cnn = null;
            try
            {
                cnn = new ConexionNpgsqlPostgreSQL();
                var con = cnn.getConexionPostgreSQL();

                using (var cmd = new NpgsqlCommand(
                    "DELETE FROM registro_dispositivo\n" +
                    "                                WHERE rd_id_registro_dispositivo = @rd_id_registro_dispositivo", con))
                {
                    cmd.Parameters.AddWithValue("@rd_id_registro_dispositivo", parametros["rd_id_registro_dispositivo"]);

                    // If no row matched, the result is false and the caller shows its
                    // delete-failed message.
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao excluir dispositivo no banco de dados");
                return false;
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro inesperado ao excluir dispositivo");
                return false;
            }
            finally
            {
                cnn?.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Exclui todos os registros DEFINITIVAMENTE do banco de dados que correspondem a idArquivo E idSonda.
        /// </summary>
        /// <returns>
        /// &gt; 0 = número de registros removidos
        /// 0  = nenhum registro encontrado
        /// -1 = ERRO ao excluir
        /// </returns>
        public static int ExcluirDispositivoPermanentePorSondaId(string idArquivo, string idSonda, int idEmpresa)
        {
            // Blank identifiers return 0 ("nothing found") without opening a connection.
            if (string.IsNullOrWhiteSpace(idArquivo) || string.IsNullOrWhiteSpace(idSonda))
                return 0;

            ConexionNpgsqlPostgreSQL localCn = null;
            try
            {
                localCn = new ConexionNpgsqlPostgreSQL();
                var con = localCn.getConexionPostgreSQL();

                int count;
                // Counting first lets the method return 0 without running a DELETE or sending the
                // change notice when nothing matches.
                using (var cmdCount = new NpgsqlCommand(
                    "SELECT COUNT(*) FROM registro_dispositivo\n" +
                    "                                    WHERE rd_id_arquivo = @rd_id_arquivo\n" +
                    "                                      AND rd_id_sonda = @rd_id_sonda\n" +
                    "                                      AND rd_id_empresa = @rd_id_empresa", con))
                {
                    cmdCount.Parameters.AddWithValue("@rd_id_arquivo", idArquivo);
                    cmdCount.Parameters.AddWithValue("@rd_id_sonda", idSonda);
                    cmdCount.Parameters.AddWithValue("@rd_id_empresa", idEmpresa);
                    count = Convert.ToInt32(cmdCount.ExecuteScalar());
                }

                // The same three-column filter is used for both the count and the delete, so they
                // target the same rows.
                if (count == 0) return 0;

                using (var cmd = new NpgsqlCommand(
                    "DELETE FROM registro_dispositivo\n" +
                    "                                     WHERE rd_id_arquivo = @rd_id_arquivo\n" +
                    "                                       AND rd_id_sonda = @rd_id_sonda\n" +
                    "                                       AND rd_id_empresa = @rd_id_empresa", con))
                {
                    cmd.Parameters.AddWithValue("@rd_id_arquivo", idArquivo);
                    cmd.Parameters.AddWithValue("@rd_id_sonda", idSonda);
                    cmd.Parameters.AddWithValue("@rd_id_empresa", idEmpresa);
                    // The number returned is the number of rows actually deleted, which can differ
                    // from the earlier count if the table changed in between.
                    int removidos = cmd.ExecuteNonQuery();

                    // Avisa a mudança para as outras telas
                    VinculoDispositivo.AvisarMudanca();

                    // The change notice is sent only when the count was non-zero, after the DELETE
                    // and before returning.
                    return removidos;
                }
            }
            catch (NpgsqlException)
            {
                // Unlike the instance methods, this static method shows no message; the caller
                // learns of any failure only from the -1 result.
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                localCn?.closeConexionPostgreSQL();
            }
        }

        //序 Seção: TEXT BOX RECEBE INFO COM
        private void ConfigurarTextBoxRecebeInfoCOM()
        {
            try
            {
            }
            catch (Exception)
            {
                // Ignora falhas de layout
            }
        }

        // método a partir do qual passa a escutar múltiplas portas simultaneamente.
        private void IniciarDeteccaoPortaCOM()
        {
            // Existing candidates are closed and the active port is reset first, so a new
            // detection starts from a clean state without ports left over from an earlier run.
            try
            {
                EncerrarPortasCOM();

                // ListarPortasCOM never returns null, but the null check also covers any future
                // change to it.
                var portas = ListarPortasCOM();
                if (portas == null || portas.Length == 0)
                {
                    AnexarTextoRecebido("[INFO] Nenhuma porta COM detectada no sistema." + Environment.NewLine);
                    return;
                }

                AnexarTextoRecebido("[INFO] Portas COM detectadas: " + string.Join(", ", portas) + Environment.NewLine);
                AnexarTextoRecebido("[INFO] Aguardando dados em qualquer porta..." + Environment.NewLine);

                // Each port is opened independently; a failure on one port is logged and does not
                // stop the others.
                foreach (var nomePorta in portas)
                {
                    TentarAbrirPortaCOM(nomePorta);
                }
            }
            catch (Exception ex)
            {
                AnexarTextoRecebido("[ERRO] Falha ao iniciar deteccao da porta COM: " + ex.Message + Environment.NewLine);
            }
        }

        private string[] ListarPortasCOM()
        {
            try
            {
                // GetPortNames lists the port names known to the system; any exception it raises
                // becomes an empty array, so the caller follows the "no ports" path.
                return SerialPort.GetPortNames();
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        // Abre as portas com detecção automática.
        private void TentarAbrirPortaCOM(string nomePorta)
        {
            // Blank names are ignored quietly, without logging.
            if (string.IsNullOrWhiteSpace(nomePorta))
                return;

            // When this flag is set, opening is handed to AbrirPortaCOMForaDaTela, and none of the
            // setup below runs.
            if (ABRIR_PORTA_COM_FORA_DA_TELA)
            {
                AbrirPortaCOMForaDaTela(nomePorta);
                return;
            }

            SerialPort sp = null;
            try
            {
                // The port uses the default baud rate, no parity, 8 data bits and one stop bit.
                sp = new SerialPort(
                    nomePorta,
                    COM_BAUD_RATE_PADRAO,
                    Parity.None,
                    8,
                    StopBits.One);

                // The 500 ms timeouts limit how long a blocking read or write can hang;
                // ReadExisting in the data handler does not wait on them.
                sp.ReadTimeout = 500;
                sp.WriteTimeout = 500;
                sp.DtrEnable = true;
                sp.RtsEnable = true;

                // Both the true and false assignments happen before Open is called, so the port
                // opens with the values set last.
                if (ABRIR_PORTA_COM_SEM_RESET)
                {
                    // Em alguns Windows, deixar DTR/RTS iniciais em true pode resetar o ESP32
                    // ao abrir a COM. Forçar false após a abertura evita esse reboot.
                    sp.DtrEnable = false;
                    sp.RtsEnable = false;
                }

                // The handlers are attached before Open so that data arriving right after opening
                // is not missed.
                sp.Encoding = Encoding.UTF8;
                sp.DataReceived += OnSerialDataReceived;
                sp.ErrorReceived += OnSerialErrorReceived;
                sp.Open();

                // The list is shared with OnSerialDataReceived, which runs on serial worker
                // threads, so every access goes through _lockPortaCOM. A port is added only after
                // Open has succeeded.
                lock (_lockPortaCOM)
                {
                    _portasCOMCandidatas.Add(sp);
                }
            }
            catch (Exception ex)
            {
                // A port that failed to open is never added to the list, so disposing it here is
                // its only cleanup.
                AnexarTextoRecebido("[INFO] Porta " + nomePorta + " indisponivel: " + ex.Message + Environment.NewLine);
                try { sp?.Dispose(); } catch { }
            }
        }

        // Recebe bytes de qualquer porta candidata e encaminha ao roteador INFO/resposta.
        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a secondary thread, so the UI is reached only
            // through AnexarTextoRecebido.
            var port = sender as SerialPort;
            if (port == null)
                return;

            try
            {
                // ReadExisting returns whatever is buffered at the moment, so a single message may
                // arrive split across several calls.
                string data = port.ReadExisting();
                if (string.IsNullOrEmpty(data))
                    return;

                // When this flag is set, the port is chosen by ProcessarDadosRecebidosPortaCOM
                // based on the content, and the first-data rule below is skipped.
                if (ELEICAO_PORTA_COM_POR_CONTEUDO)
                {
                    ProcessarDadosRecebidosPortaCOM(port, data);
                    return;
                }

                // Under the first-data rule, the first port that delivers any non-empty text
                // becomes the active one.
                bool venceu = false;
                lock (_lockPortaCOM)
                {
                    // Only the first caller finds _portaCOMAtiva null; data that arrives later
                    // from the winner passes straight through to routing.
                    if (_portaCOMAtiva == null)
                    {
                        _portaCOMAtiva = port;
                        venceu = true;

                        // Desinscreve e fecha as demais portas candidatas.
                        foreach (var sp in _portasCOMCandidatas)
                        {
                            if (!ReferenceEquals(sp, port))
                            {
                                try
                                {
                                    sp.DataReceived -= OnSerialDataReceived;
                                    sp.ErrorReceived -= OnSerialErrorReceived;
                                    BaixarLinhasControleAntesDeFechar(sp);
                                    if (sp.IsOpen) sp.Close();
                                    sp.Dispose();
                                }
                                catch (Exception) { }
                            }
                        }
                        // The list is reduced to the winning port alone, so EncerrarPortasCOM can
                        // still close it later.
                        _portasCOMCandidatas.Clear();
                        _portasCOMCandidatas.Add(port);
                    }
                }

                // The log call happens outside the lock, so the lock is not held while the call is
                // queued to the UI.
                if (venceu)
                {
                    AnexarTextoRecebido("[INFO] Porta ativa identificada: " + port.PortName + Environment.NewLine);
                }

                // Every chunk is routed, including the one that decided the election, so no data
                // is lost.
                RotearConteudoRecebidoSerial(data);
            }
            catch (Exception) { }
        }

        private void OnSerialErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            var port = sender as SerialPort;
            // The name "?" is used when the sender is not a SerialPort.
            string nome = port != null ? port.PortName : "?";
            AnexarTextoRecebido("[ERRO] Porta " + nome + ": " + e.EventType.ToString() + Environment.NewLine);
        }

        // Anexa texto ao textbox "txtRecebeInfoCOM" respeitando Invoke (thread UI).
        private void AnexarTextoRecebido(string texto)
        {
            // Empty text and a missing or disposed text box are ignored, so calls that arrive
            // after the form closes do nothing.
            if (string.IsNullOrEmpty(texto))
                return;
            if (txtRecebeInfoCOM == null)
                return;

            try
            {
                if (txtRecebeInfoCOM.IsDisposed)
                    return;

                // On a background thread, the method re-queues itself on the UI thread with
                // BeginInvoke and returns without waiting; the append then happens in that second
                // call.
                if (txtRecebeInfoCOM.InvokeRequired)
                {
                    txtRecebeInfoCOM.BeginInvoke(new Action<string>(AnexarTextoRecebido), texto);
                }
                else
                {
                    // Appending and forwarding to AoAnexarLinhaSerial4X both happen on the UI
                    // thread, in that order, for each piece of text.
                    txtRecebeInfoCOM.AppendText(texto);
                    // 序 buffer comum para o simulador esp32

                    AoAnexarLinhaSerial4X(
                        TipoConteudoSerial.InfoTelemetria,
                        texto);
                }
            }
            catch (Exception) { }
        }

        // Encerra TODAS as portas candidatas com cleanup de WinForms subscribers.
        // Chamado em FormClosed e antes de nova detecção.
        private void EncerrarPortasCOM()
        {
            // The lock keeps this cleanup from running at the same time as an election in
            // OnSerialDataReceived.
            lock (_lockPortaCOM)
            {
                foreach (var sp in _portasCOMCandidatas)
                {
                    try
                    {
                        if (sp == null) continue;
                        sp.DataReceived -= OnSerialDataReceived;
                        sp.ErrorReceived -= OnSerialErrorReceived;
                        // The handlers are removed before the port is closed, so no event fires on
                        // a port that is being disposed.
                        BaixarLinhasControleAntesDeFechar(sp);
                        if (sp.IsOpen) sp.Close();
                        sp.Dispose();
                    }
                    catch (Exception) { }
                }
                // After cleanup there are no candidates and no active port, which is the state
                // IniciarDeteccaoPortaCOM expects before it opens ports again.
                _portasCOMCandidatas.Clear();
                _portaCOMAtiva = null;
                // EncerrarPortasObservadasCOM runs while _lockPortaCOM is still held.
                EncerrarPortasObservadasCOM();
            }
        }

        private void frmCadastroNovoDispositivo_FormClosed_PortaCOM(object sender, FormClosedEventArgs e)
        {
            // Releases every serial port when the form closes, so they are free for other
            // programs.
            EncerrarPortasCOM();
        }

        // Botao：「DeviceCodificacao」
        private void btnDeviceCodificacao_Click(object sender, EventArgs e)
        {
            try
            {
                // WindowInteropHelper is used because frmDispositivoDisponivel is a WPF window.
                var frm = new frmDispositivoDisponivel();

                // Configura o DialogOwner como o formulário Winforms
                var helper = new System.Windows.Interop.WindowInteropHelper(frm);
                // Setting the owner to this form's handle keeps the WPF dialog in front of this
                // form and tied to it while it is modal.
                helper.Owner = this.Handle; // ← ESTA LINHA É FUNDAMENTAL

                // Abre como WPF Dialog (modal)
                frm.ShowDialog();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao abrir tela de dispositivos disponiveis");
            }
        }


        private void bntClearAllTxtSerial_Click(object sender, EventArgs e)
        {
            // Clears all four text areas of the serial tab.
            LimparCamposTextoTabPage5();
        }

        //序 Seção: LIMPAR CAMPOS TABPAGE5
        /// <summary>
        /// Limpa todos os campos de texto que estão na TabPage5-"textos-COM"
        /// Campos: txtComando, txtRespostaComando, txtRecebeInfoCOMSecundario, txtRecebeInfoCOM
        /// </summary>
        private void LimparCamposTextoTabPage5()
        {
            // Each box is checked for null separately, so one missing control does not prevent the
            // others from being cleared.
            try
            {
                // Campo 1
                if (txtComando != null)
                {
                    txtComando.Clear();
                }

                // Campo 2
                if (txtRespostaComando != null)
                {
                    txtRespostaComando.Clear();
                }

                // Campo 3
                if (txtRecebeInfoCOMSecundario != null)
                {
                    txtRecebeInfoCOMSecundario.Clear();
                }

                // Campo 4 - PRINCIPAL (recebe dados da COM)
                if (txtRecebeInfoCOM != null)
                {
                    txtRecebeInfoCOM.Clear();
                }
            }
            catch (Exception ex)
            {
                // LOG: Erro ao limpar campos
                System.Diagnostics.Debug.WriteLine($"[frmCadastroNovoDispositivo] ERRO ao limpar campos TabPage5: {ex.Message}");
            }
        }

        /// <summary>
        /// Abre o formulário de ordens de compra para seleção
        /// </summary>
        private void btnOpenFrmOrdemCompra_Click(object sender, EventArgs e)
        {
            // LoadingOverlay receives a factory that creates the form, a callback that configures
            // it, and a translated loading caption.
            Class.LoadingOverlay.OpenFormComCarregamento<LANLENOR.frmOrdemCompra>(this,btnOpenFrmOrdemCompra,
                () =>
                {
                    return new frmOrdemCompra
                    {
                        HidePanel = true,

                    };
                },
                frm =>
                {
                    // The selection writes the order id and code into the two boxes; the client
                    // name is not used.
                    frm.CodigoSelecionado += (id, codigo, nomeCliente) =>
                    {
                        txtIdOrdemCompra.Text = id;
                        txtOrdemCompra.Text = codigo;
                    };
                },LANLENOR.Class.LanguageManager.T("tx_9cb1f9399b"));
        }

        private void btnOpenFrmProdOrdemCompra_Click(object sender, EventArgs e)
        {
            // The product list needs a valid purchase order id, so the child form is not created
            // without one.
            if (!ValidarOrdemCompraInformada(out int idOrdemCompraFiltro))
                return;

            Class.LoadingOverlay.OpenFormComCarregamento<LANLENOR.frmProdutoOrdemCompra>(this,btnOpenFrmProdOrdemCompra,
                () => new frmProdutoOrdemCompra
                {
                    ChildFormOpacity = 1.0,
                    PanelEditVisible = false,
                    PanelToolStripVisible = true
                },
                frm =>
                {
                    // The Shown handlers run in the order they are attached: hide the top rows,
                    // hide the toolbar, apply the filter, then set up capture of the selected
                    // product.
                    frm.Shown += (s, ev) => OcultarLinhasSuperioresProdOrdemCompra(frm);
                    frm.Shown += (s, ev) => OcultarToolStripProdOrdemCompra(frm);

                    // The lambda captures a copy of the validated id.
                    int idOCAplicar = idOrdemCompraFiltro;
                    frm.Shown += (s, ev) => AplicarFiltroOrdemCompra(frm, idOCAplicar);
                    frm.Shown += (s, ev) => ConfigurarCapturaProdutoSelecionado(frm);
                },LANLENOR.Class.LanguageManager.T("tx_ed7526d455"));
        }

        private bool ValidarOrdemCompraInformada(out int idOrdemCompra)
        {
            // Failure leaves the out value at 0, or at the parsed non-positive value for input
            // like "-3".
            idOrdemCompra = 0;

            string normalizado = txtIdOrdemCompra != null
                ? txtIdOrdemCompra.Text.Trim()
                : "";

            // Example: " 42 " is accepted as 42, while "", "abc", "0" and "-3" all show the
            // message.
            if (string.IsNullOrWhiteSpace(normalizado) ||
                !int.TryParse(normalizado, NumberStyles.Integer, CultureInfo.InvariantCulture, out idOrdemCompra) ||
                idOrdemCompra <= 0)
            {
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_b687dacf53"),
                    GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Focus goes back to the id box so the user can correct it right away.
                if (txtIdOrdemCompra != null) txtIdOrdemCompra.Focus();
                return false;
            }

            return true;
        }

        private void OcultarToolStripProdOrdemCompra(LANLENOR.frmProdutoOrdemCompra frm)
        {
            try
            {
                // The form may already be closed when a delayed Shown handler runs, so a disposed
                // form is skipped.
                if (frm == null || frm.IsDisposed) return;
                // Find with true searches all nested controls by name and uses the first match; if
                // it is missing or of another type, nothing happens.
                var ctrls = frm.Controls.Find("toolStrip1", true);
                if (ctrls == null || ctrls.Length == 0) return;
                if (!(ctrls[0] is ToolStrip toolStrip)) return;
                toolStrip.Visible = false;
            }
            catch (Exception) { }
        }

        private void AplicarFiltroOrdemCompra(LANLENOR.frmProdutoOrdemCompra frm, int idOrdemCompra)
        {
            try
            {
                if (frm == null || frm.IsDisposed) return;
                if (idOrdemCompra <= 0) return;

                // The id is written into the child form's control named txtId; if no such TextBox
                // exists, the filter is not applied.
                var ctrls = frm.Controls.Find("txtId", true);
                if (ctrls == null || ctrls.Length == 0) return;
                if (!(ctrls[0] is TextBox txtId)) return;

                // The id is formatted with the invariant culture, so it always appears as plain
                // digits.
                txtId.Text = idOrdemCompra.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception) { }
        }

        private void OcultarLinhasSuperioresProdOrdemCompra(LANLENOR.frmProdutoOrdemCompra frm)
        {
            try
            {
                if (frm == null || frm.IsDisposed) return;
                // The layout panel is looked up by its name, so renaming it in the child form
                // would turn this method into a no-op.
                var ctrls = frm.Controls.Find("tableLayoutPanel1", true);
                if (ctrls == null || ctrls.Length == 0) return;
                if (!(ctrls[0] is TableLayoutPanel tlp)) return;

                // Rows 0 and 1 are given absolute height zero, so they take no space; the count
                // checks guard against a layout with fewer rows.
                if (tlp.RowStyles.Count > 0)
                {
                    tlp.RowStyles[0].SizeType = SizeType.Absolute;
                    tlp.RowStyles[0].Height = 0;
                }
                if (tlp.RowStyles.Count > 1)
                {
                    tlp.RowStyles[1].SizeType = SizeType.Absolute;
                    tlp.RowStyles[1].Height = 0;
                }

                // Controls placed in rows 0 or 1 are also hidden, because a zero-height row alone
                // does not stop them from being drawn or focused.
                foreach (Control child in tlp.Controls)
                {
                    int linha = tlp.GetRow(child);
                    if (linha == 0 || linha == 1)
                        child.Visible = false;
                }
            }
            catch (Exception) { }
        }
    }
}
