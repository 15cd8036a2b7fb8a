/*
 * Handles the device part of the register form. Type and model picker dialogs keep the type and
 * model boxes consistent with each other, and the form shows the record's calibration status and
 * can open the device reader in calibration mode. Before a save, ValidarEntrada4X checks the chip,
 * input number and model against the catalog and existing records, and a false result cancels the
 * save. After the save, SincronizarVinculo4X writes the device row and the link history for the
 * saved record id in one transaction. Writes go through ExecutarComando4X and reads through
 * Consultar4X, each opening and closing its own connection. Reads of devices, inputs and records
 * are filtered by the logged-in company id.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, LANLENOR.Class.IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        /// <summary>
        /// Opens the type picker as a modal dialog, preselecting the current type id when the box
        /// holds an integer, or passing null otherwise. Picking a different type clears the model
        /// fields, so a model chosen under the old type does not stay on screen. Picking the same
        /// type again keeps the model.
        /// </summary>
        private void AbrirTiposDispositivo4X()
        {
            using (var frmTipos = new frmTipoDispositivo { ChildFormOpacity = 1.0 })
            {
                frmTipos.IdAtual = int.TryParse(txtIdTipoDispositivo.Text.Trim(), out var id) ? (int?)id : null;
                frmTipos.ClientSelected += (_, ev) =>
                {
                    // The comparison is made before the id box is overwritten, because afterwards
                    // the two values would always be equal.
                    var mudouTipo = txtIdTipoDispositivo.Text.Trim() != ev.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    txtIdTipoDispositivo.Text = ev.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    txtTipoDispositivo.Text = ev.Nome;
                    if (mudouTipo)
                    {
                        txtIdModeloDispositivo.Text = string.Empty;
                        txtModeloDispositivo.Text = string.Empty;
                    }
                };
                frmTipos.ShowDialog(this);
            }
        }

        /// <summary>
        /// Opens the model picker as a modal dialog. The list is filtered by the current type only
        /// when the type box holds a positive integer, so an empty or zero type shows every model.
        /// </summary>
        private void AbrirModelosDispositivo4X()
        {
            using (var frmModelos = new frmModeloDispositivo { ChildFormOpacity = 1.0 })
            {
                frmModelos.IdAtual = int.TryParse(txtIdModeloDispositivo.Text.Trim(), out var id) ? (int?)id : null;
                if (int.TryParse(txtIdTipoDispositivo.Text.Trim(), out var idTipo) && idTipo > 0)
                {
                    frmModelos.FiltroIdTipo = idTipo;
                    frmModelos.FiltroNomeTipo = txtTipoDispositivo.Text.Trim();
                }
                frmModelos.ClientSelected += (_, ev) =>
                {
                    // The picked model is read again from the database so the type boxes can
                    // follow the model's own type. If that read returns null, the model boxes are
                    // still filled but the type boxes keep their old values.
                    var modelo = LerModelo4X(ev.Id);
                    txtIdModeloDispositivo.Text = ev.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    txtModeloDispositivo.Text = ev.Nome;
                    if (modelo != null)
                    {
                        txtIdTipoDispositivo.Text = modelo.IdTipo.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        txtTipoDispositivo.Text = modelo.NomeTipo;
                    }
                };
                frmModelos.ShowDialog(this);
            }
        }

        // Situação da calibração oficial do registro; sem registro, nenhuma.
        private void CarregarCalibracao4X(long idRegistro)
        {
            // A record id of 0 or less yields an empty status, which MostrarCalibracao4X shows as
            // "no calibration" in the secondary text colour.
            mSituacaoCalibracao4X = idRegistro > 0 ? LerSituacaoCalibracao4X(idRegistro) : string.Empty;
            MostrarCalibracao4X();
        }

        /// <summary>
        /// Renders mSituacaoCalibracao4X. Only "bancada" and "instalada" get their own text keys,
        /// and any other value, including empty, falls back to "calibracaoSem". A non-empty status
        /// of any kind gets the accent colour.
        /// </summary>
        private void MostrarCalibracao4X()
        {
            // Returns early when the label is missing or already disposed, which lets this run
            // safely late in the form's lifetime.
            if (txtCalibracao4X == null || txtCalibracao4X.IsDisposed) return;
            var chave = mSituacaoCalibracao4X == "bancada" ? "calibracaoBancada"
                : mSituacaoCalibracao4X == "instalada" ? "calibracaoInstalada"
                : "calibracaoSem";
            txtCalibracao4X.Text = Texto4X(chave);
            txtCalibracao4X.ForeColor = mSituacaoCalibracao4X.Length > 0 ? Tema4X.Acento : Tema4X.Texto2;
            // Leituras em bancada precisam do aparelho informado.
            var existe = txtIdDispositivo.Text.Trim().Length > 0;
            btnCalibrar4X.Enabled = existe;
        }

        // Calibrar exige o id do aparelho preenchido.
        private void AbrirCalibracao4X()
        {
            // The id is parsed with invariant culture and integer style only. Empty text or text
            // with letters shows the required-input message and stops before anything is opened.
            if (!long.TryParse(txtIdDispositivo.Text.Trim(), System.Globalization.NumberStyles.Integer,
                System.Globalization.CultureInfo.InvariantCulture, out var deviceId))
            {
                MessageBox.Show(this, Texto4X("entradaObrigatoria"), gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // mEntrada4X is passed as it stands, so the reader may receive a null input.
            AbrirReaderNaCalibracao4X(deviceId, mEntrada4X);
        }

        // Abre (ou reaproveita) o leitor do aparelho no painel e entra na calibração
        // com a entrada.
        private void AbrirReaderNaCalibracao4X(long deviceId, System.Nullable<short> entrada)
        {
            // The nickname is looked up once, here, and captured by the factory lambda below.
            var apelido = ApelidoDoDispositivo4X(deviceId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // The key is "reader:" followed by the device id, so device 1234 gets "reader:1234".
            // The factory builds a reader bound to this form, the id and the nickname, and
            // switches it to calibration on the given input before handing it back.
            AbrirConfiguracao(
                "reader:" + deviceId.ToString(System.Globalization.CultureInfo.InvariantCulture),
                () =>
                {
                    var leitor = new frmConfiguracaoReader(this, deviceId, apelido);
                    leitor.AbrirNaCalibracao(entrada);
                    return leitor;
                });
        }

        // Regras do gravar 4X: aparelho novo nasce do tipo/modelo escolhidos e seu chip
        // único valida tudo aqui, antes do banco do save. Retornar false cancela o save;
        // avisos vão por MessageBox.
        private bool ValidarEntrada4X(long idRegistroAtual)
        {
            // With an empty device id there is nothing to check against the catalog, so the save
            // goes ahead.
            var deviceId = txtIdDispositivo.Text.Trim();
            if (deviceId.Length == 0) return true;
            // Each check below returns false at the first failure, after a warning. The order
            // matters: the company check runs first, and the range check needs the model that is
            // read later.
            if (DispositivoDeOutraEmpresa4X(deviceId))
            {
                Avisar4X(Texto4X("dispositivoOutraEmpresa"));
                return false;
            }
            // Both ids must parse as integers. A missing type or model is reported the same way as
            // a model not found in the catalog.
            if (!int.TryParse(txtIdTipoDispositivo.Text.Trim(), out var tipo) ||
                !int.TryParse(txtIdModeloDispositivo.Text.Trim(), out var modelo))
            {
                Avisar4X(Texto4X("semTipoModelo"));
                return false;
            }
            // The input must be filled before mEntrada4X.Value is read on the next line.
            if (EntradaParaGravar4X() is DBNull)
            {
                Avisar4X(Texto4X("entradaObrigatoria"));
                return false;
            }
            var entrada = mEntrada4X.Value;
            var aparelho = LerModelo4X(modelo);
            if (aparelho == null)
            {
                Avisar4X(Texto4X("semTipoModelo"));
                return false;
            }
            // The input must lie within 1 and the model's input count. For example, a model with 4
            // inputs rejects input 0 and input 5.
            if (entrada < 1 || entrada > aparelho.Entradas)
            {
                Avisar4X(Texto4X("entradaForaDoModelo", aparelho.NomeModelo, aparelho.Entradas, entrada));
                return false;
            }
            var empresa = gv.GlobalVariables.id_empresaUsuarioLogado;
            // An input is taken when another live record of the same company uses it on this chip.
            // Rows with IdRegistro 0 have no probe, and the record being edited is skipped, so
            // saving it again passes.
            foreach (var e in LerEntradas4X(deviceId, modelo, empresa))
            {
                if (e.Numero == entrada && e.IdRegistro != 0 && e.IdRegistro != idRegistroAtual)
                {
                    Avisar4X(Texto4X("entradaEmUso", Texto4X("entradaN", entrada), deviceId, e.NomeSonda, e.IdRegistro));
                    return false;
                }
            }
            // A non-zero result is the id of another record of this chip whose volume differs from
            // the one in txtIdModelo.
            var outroVolume = RegistroEmOutroVolume4X(deviceId, txtIdModelo.Text.Trim(), idRegistroAtual, empresa);
            if (outroVolume > 0)
            {
                Avisar4X(Texto4X("entradaOutroVolume", outroVolume));
                return false;
            }
            var existente = LerAparelho4X(deviceId);
            // A device already on file under another type or model asks for confirmation before
            // the change. No is the default button, so pressing Enter keeps the save from going
            // ahead.
            if (existente != null && existente.Existe && (existente.IdModelo != modelo || existente.IdTipo != tipo))
            {
                var msg = Texto4X("trocarModelo", deviceId, existente.NomeModelo, txtModeloDispositivo.Text.Trim());
                if (MessageBox.Show(this, msg, gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Shows a warning box with OK only, under the general message title used across the form.
        /// </summary>
        private void Avisar4X(string texto)
        {
            MessageBox.Show(this, texto, gv.GlobalVariables.g_TextoGeralMensagem,
                MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        // Grava vínculo material + histórico após o registro salvar. Comparação de
        // chip sempre case-insensitive; compará-lo estado a estado decide abrir/
        // fechar/trocar o período. Falha aqui vira aviso, não desfaz o save.
        private void SincronizarVinculo4X(long idRegistro, System.Collections.Generic.Dictionary<string, object> parametros)
        {
            // Nothing is linked for an unsaved record. The chip is trimmed, and the input number
            // is null when the parameter set does not contain it.
            if (idRegistro <= 0) return;
            var chip = System.Convert.ToString(parametros["rd_id_dispositivo"], System.Globalization.CultureInfo.InvariantCulture).Trim();
            var nroEntrada = parametros.ContainsKey("rd_numero_entrada") ? parametros["rd_numero_entrada"] : DBNull.Value;
            var idTipoSensor = parametros["rd_id_tipo_sensor"];
            var idModelo = parametros["rd_id_modelo_sensor"];
            LANLENOR.BD.ConexionNpgsqlPostgreSQL? conn = null;
            try
            {
                conn = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                var c = conn.getConexionPostgreSQL();
                // All three steps share one transaction. If an exception skips Commit, disposing
                // the transaction rolls back the steps already run, and the error is shown.
                using var tx = c.BeginTransaction();
                // 1) aparelho material (só quando há chip), restrito à mesma empresa
                if (chip.Length > 0 && idTipoSensor != DBNull.Value && idModelo != DBNull.Value)
                {
                    // The upsert changes type and model only when the existing row belongs to the
                    // same company. A chip owned by another company is left untouched.
                    using var cmd = new NpgsqlCommand(@"
               INSERT INTO dispositivo (id_dispositivo, di_fk_id_tipo_dispositivo, di_fk_id_modelo_dispositivo, di_fk_id_company, di_id_usuario)
               VALUES (@chip, @tipo, @modelo, @empresa, @usuario)
                               ON CONFLICT (id_dispositivo) DO UPDATE
                                  SET di_fk_id_tipo_dispositivo = EXCLUDED.di_fk_id_tipo_dispositivo,
                                      di_fk_id_modelo_dispositivo = EXCLUDED.di_fk_id_modelo_dispositivo
                                WHERE dispositivo.di_fk_id_company = EXCLUDED.di_fk_id_company", c, tx);
                    ParametrosAparelho4X(cmd, chip, Convert.ToInt32(idTipoSensor, System.Globalization.CultureInfo.InvariantCulture),
                        Convert.ToInt32(idModelo, System.Globalization.CultureInfo.InvariantCulture));
                    cmd.ExecuteNonQuery();
                }
                // 2) fecha o período aberto quando chip/entrada mudou ou a entrada sumiu
                using (var close = new NpgsqlCommand(@"
                           UPDATE historico_vinculo SET hv_fim = now(), hv_id_usuario_fim = @usuario
                            WHERE hv_fk_id_registro_dispositivo = @registro AND hv_fim IS NULL
                              AND (@chip = '' OR @entrada IS NULL OR LOWER(hv_fk_id_dispositivo) <> LOWER(@chip) OR hv_numero_entrada <> @entrada)", c, tx))
                {
                    close.Parameters.AddWithValue("@usuario", gv.GlobalVariables.g_IdLoginPassword);
                    close.Parameters.AddWithValue("@registro", idRegistro);
                    close.Parameters.AddWithValue("@chip", chip);
                    close.Parameters.Add(new NpgsqlParameter("@entrada", NpgsqlTypes.NpgsqlDbType.Smallint) { Value = nroEntrada });
                    // The calibration close runs only when a period was actually closed, so a save
                    // that leaves the link unchanged keeps the open calibration.
                    if (close.ExecuteNonQuery() > 0)
                    {
                        // Trocou o equipamento depois de calibrar — a calibração
                        // em aberto é encerrada.
                        using var encerrar = new NpgsqlCommand(SQL_ENCERRAR_CALIBRACAO, c, tx);
                        encerrar.Parameters.AddWithValue("@registro", idRegistro);
                        encerrar.ExecuteNonQuery();
                    }
                }
                // 3) abre o período se ainda não há em aberto para o registro
                if (chip.Length > 0 && nroEntrada != DBNull.Value)
                {
                    // NOT EXISTS prevents a second open period. After step 2 closed the old one,
                    // this opens the new chip and input. When nothing was closed it inserts
                    // nothing. The join also requires the device row to belong to the logged-in
                    // company.
                    using var open = new NpgsqlCommand(@"
                               INSERT INTO historico_vinculo (hv_fk_id_registro_dispositivo, hv_fk_id_dispositivo, hv_numero_entrada, hv_id_usuario_inicio)
                               SELECT @registro, d.id_dispositivo, @entrada, @usuario
                                 FROM dispositivo d
                                WHERE LOWER(d.id_dispositivo) = LOWER(@chip)
                                  AND d.di_fk_id_company = @empresa
                                  AND NOT EXISTS (SELECT 1 FROM historico_vinculo h
                                                   WHERE h.hv_fk_id_registro_dispositivo = @registro AND h.hv_fim IS NULL)", c, tx);
                    open.Parameters.AddWithValue("@usuario", gv.GlobalVariables.g_IdLoginPassword);
                    open.Parameters.AddWithValue("@registro", idRegistro);
                    open.Parameters.AddWithValue("@chip", chip);
                    open.Parameters.Add(new NpgsqlParameter("@entrada", NpgsqlTypes.NpgsqlDbType.Smallint) { Value = nroEntrada });
                    open.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    open.ExecuteNonQuery();
                }
                tx.Commit();
            }
            catch (System.Exception ex)
            {
                ErroHelper.Mostrar(ex, "frmCadastroNovoDispositivo.SincronizarVinculo4X");
            }
            finally
            {
                conn?.closeConexionPostgreSQL();
            }
        }

        // Desligar um volume termina o vínculo do equipamento e encerra a calibração
        // em aberto do registro.
        private static void FecharVinculo4X(long idRegistro)
        {
            // The two commands run on separate connections and are not in a shared transaction.
            // The calibration close runs even when no period was open.
            if (idRegistro <= 0) return;
            ExecutarComando4X(@"UPDATE historico_vinculo SET hv_fim = now(), hv_id_usuario_fim = @usuario
                                 WHERE hv_fk_id_registro_dispositivo = @registro AND hv_fim IS NULL", cmd =>
            {
                cmd.Parameters.AddWithValue("@usuario", gv.GlobalVariables.g_IdLoginPassword);
                cmd.Parameters.AddWithValue("@registro", idRegistro);
            });
            ExecutarComando4X(SQL_ENCERRAR_CALIBRACAO, cmd => cmd.Parameters.AddWithValue("@registro", idRegistro));
        }

        /// <summary>
        /// Binds the five parameters that both the insert in GarantirAparelho4X and the upsert in
        /// SincronizarVinculo4X expect, filling company and user from the session.
        /// </summary>
        private static void ParametrosAparelho4X(NpgsqlCommand cmd, string chip, int tipo, int modelo)
        {
            cmd.Parameters.AddWithValue("@chip", chip);
            cmd.Parameters.AddWithValue("@tipo", tipo);
            cmd.Parameters.AddWithValue("@modelo", modelo);
            cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
            cmd.Parameters.AddWithValue("@usuario", gv.GlobalVariables.g_IdLoginPassword);
        }

        // Garante o aparelho (tipo + modelo) no chip único, sem atualizar. Existente
        // nunca é alterado por aqui; troca de modelo é decisão explícita do usuário,
        // feita na validação.
        private static bool GarantirAparelho4X(string chip, int tipo, int modelo)
        {
            // ON CONFLICT DO NOTHING leaves an existing chip as it is. Zero affected rows still
            // counts as success, so this returns false only when ExecutarComando4X reports an
            // error (-1).
            var r = ExecutarComando4X(@"
               INSERT INTO dispositivo (id_dispositivo, di_fk_id_tipo_dispositivo, di_fk_id_modelo_dispositivo, di_fk_id_company, di_id_usuario)
               VALUES (@chip, @tipo, @modelo, @empresa, @usuario) ON CONFLICT (id_dispositivo) DO NOTHING",
                cmd => ParametrosAparelho4X(cmd, chip, tipo, modelo));
            return r >= 0;
        }

        // Apelido = descrição da sonda na entrada do equipamento material. Resolve
        // id_dispositivo sem caixa para o registro existente; chip fora da empresa não grava
        // nada. Vazio remove o apelido; 2 = violação de unicidade; -1 = falha.
        internal static int GravarApelido4X(string chip, short numero, string apelido)
        {
            try
            {
                // An empty nickname deletes the company's row for this chip and input. The result
                // is reduced to -1 on error or 0 otherwise.
                if (apelido.Length == 0)
                {
                    return ExecutarComando4X(@"DELETE FROM dispositivo_entrada
                                                WHERE LOWER(de_fk_id_dispositivo) = LOWER(@chip) AND de_numero_entrada = @numero
                                                  AND de_fk_id_company = @empresa", cmd =>
                    {
                        cmd.Parameters.AddWithValue("@chip", chip);
                        cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                        cmd.Parameters.Add(new NpgsqlParameter("@numero", NpgsqlTypes.NpgsqlDbType.Smallint) { Value = numero });
                    }) < 0 ? -1 : 0;
                }
                // The insert selects the chip from the device table filtered by company, so a chip
                // of another company yields no row and nothing is written. An existing nickname
                // for this chip and input gets the new text, user and timestamp.
                var r = ExecutarComando4X(@"INSERT INTO dispositivo_entrada (de_fk_id_dispositivo, de_numero_entrada, de_apelido, de_id_usuario)
                                           SELECT d.id_dispositivo, @numero, @apelido, @usuario FROM dispositivo d WHERE LOWER(d.id_dispositivo) = LOWER(@chip)
                                              AND d.di_fk_id_company = @empresa
                                           ON CONFLICT (de_fk_id_dispositivo, de_numero_entrada)
                                           DO UPDATE SET de_apelido = EXCLUDED.de_apelido, de_id_usuario = EXCLUDED.de_id_usuario, de_timestamp = now()", cmd =>
                {
                    cmd.Parameters.AddWithValue("@chip", chip);
                    cmd.Parameters.Add(new NpgsqlParameter("@numero", NpgsqlTypes.NpgsqlDbType.Smallint) { Value = numero });
                    cmd.Parameters.AddWithValue("@apelido", apelido);
                    cmd.Parameters.AddWithValue("@usuario", gv.GlobalVariables.g_IdLoginPassword);
                    cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                }, avisarUnico: true);
                // A unique violation comes back from ExecutarComando4X as -2 and is reported to
                // the caller as 2.
                return r == -2 ? 2 : 0;
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "frmCadastroNovoDispositivo.GravarApelido4X");
                return -1;
            }
        }

        // Comando de escrita da tela nova do 4x. A conexão DB fica dentro do try:
        // o finally fecha o que abriu mesmo com exceção no meio.
        private static int ExecutarComando4X(string sql, System.Action<NpgsqlCommand> parametros, bool avisarUnico = false)
        {
            LANLENOR.BD.ConexionNpgsqlPostgreSQL? conn = null;
            try
            {
                conn = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                using var cmd = new NpgsqlCommand(sql, conn.getConexionPostgreSQL());
                parametros(cmd);
                // On success the affected row count is returned, which is 0 or more.
                return cmd.ExecuteNonQuery();
            }
            catch (PostgresException ex) when (avisarUnico && ex.SqlState == "23505")
            {
                return -2;
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, "frmCadastroNovoDispositivo.ExecutarComando4X");
                return -1;
            }
            finally
            {
                conn?.closeConexionPostgreSQL();
            }
        }

        // Consulta 4X de leitura (tipo, entradas, linhas de nomes, dono e volumes),
        // mesmo padrão de conexão de ExecutarComando4X. Falha devolve o padrão e
        // vira diagnóstico via ErroHelper.
        private static T Consultar4X<T>(string sql, System.Action<NpgsqlCommand> parametros,
            System.Func<NpgsqlDataReader, T> ler, T padrao)
        {
            LANLENOR.BD.ConexionNpgsqlPostgreSQL? conn = null;
            try
            {
                conn = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                using var cmd = new NpgsqlCommand(sql, conn.getConexionPostgreSQL());
                parametros(cmd);
                // The reader is consumed entirely inside the callback, while the connection is
                // still open. The finally block closes the connection only after the callback
                // returns.
                using var r = cmd.ExecuteReader(CommandBehavior.Default);
                return ler(r);
            }
            catch (System.Exception ex)
            {
                // Read failures go to ErroHelper.Registrar instead of the Mostrar dialog used for
                // writes. The caller gets the padrao value.
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmCadastroNovoDispositivo.Consultar4X");
                return padrao;
            }
            finally
            {
                conn?.closeConexionPostgreSQL();
            }
        }

        // Aparelho pelo chip, restrito à empresa logada: cada conta lê e grava só
        // o que é seu. Chip de outra empresa vira "cadastro novo", e o gravar
        // barra o mesmo chip na validação antes de tocar o banco.
        internal static AparelhoNoCatalogo4X LerAparelho4X(string chip)
        {
            return Consultar4X<AparelhoNoCatalogo4X>(
                @"SELECT d.di_fk_id_tipo_dispositivo, td.td_nome, d.di_fk_id_modelo_dispositivo, md.md_nome, md.md_quantidade_entradas
                                   FROM dispositivo d
                                   JOIN tipo_dispositivo td ON td.id_tipo_dispositivo = d.di_fk_id_tipo_dispositivo
                                   JOIN modelo_dispositivo md ON md.id_modelo_dispositivo = d.di_fk_id_modelo_dispositivo
                                  WHERE LOWER(d.id_dispositivo) = LOWER(@chip)
                                    AND d.di_fk_id_company = @empresa",
                cmd => { cmd.Parameters.AddWithValue("@chip", chip.Trim()); cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado); },
                r =>
                {
                    // A chip with no row for this company returns an object with Existe false,
                    // never null. The input count is read as a 16-bit value.
                    if (!r.Read()) return new AparelhoNoCatalogo4X { Existe = false };
                    return new AparelhoNoCatalogo4X { Existe = true, IdTipo = r.GetInt32(0), NomeTipo = r.GetString(1), IdModelo = r.GetInt32(2), NomeModelo = r.GetString(3), Entradas = r.GetInt16(4) };
                }, null);
        }

        // Capacidade dos aparelhos de uma página da grid, em uma query (sem N+1).
        // Chips minúsculos: o id_dispositivo das tabelas nem sempre tem a caixa do
        // campo digitado. Chip fora da empresa logada simplesmente não volta na lista.
        private static System.Collections.Generic.Dictionary<string, int> ConsultarCapacidades4X(string[] ids)
        {
            // Ids are trimmed, lowercased, stripped of empty entries and de-duplicated. For
            // example, {"AB1 ", "ab1", null} becomes {"ab1"}.
            var minusculas = (ids ?? System.Array.Empty<string>()).Select(i => (i ?? string.Empty).Trim().ToLowerInvariant())
                .Where(i => i.Length > 0).Distinct().ToArray();
            // With nothing left to look up, an empty dictionary is returned without opening a
            // connection.
            if (minusculas.Length == 0)
                return new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
            return Consultar4X<System.Collections.Generic.Dictionary<string, int>>(
                @"SELECT LOWER(d.id_dispositivo), md.md_quantidade_entradas
                                   FROM dispositivo d
                                   JOIN modelo_dispositivo md ON md.id_modelo_dispositivo = d.di_fk_id_modelo_dispositivo
                                  WHERE LOWER(d.id_dispositivo) = ANY(@ids)
                                    AND d.di_fk_id_company = @empresa",
                cmd => { cmd.Parameters.AddWithValue("@ids", minusculas); cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado); },
                r =>
                {
                    // Keys come back lowercased, and the case-insensitive comparer lets callers
                    // look them up with the chip as typed.
                    var lista = new System.Collections.Generic.Dictionary<string, int>(System.StringComparer.OrdinalIgnoreCase);
                    while (r.Read()) lista[r.GetString(0)] = System.Convert.ToInt32(r.GetValue(1), System.Globalization.CultureInfo.InvariantCulture);
                    return lista;
                }, null!);
        }

        /// <summary>
        /// Reads a model straight from the model catalog, without a company filter. Returns null
        /// when the id is not found or when the query fails.
        /// </summary>
        private static AparelhoNoCatalogo4X? LerModelo4X(int idModelo)
        {
            return Consultar4X<AparelhoNoCatalogo4X?>(
                @"SELECT md.md_fk_id_tipo_dispositivo, td.td_nome, md.md_nome, md.md_quantidade_entradas
                                   FROM modelo_dispositivo md
                                   JOIN tipo_dispositivo td ON td.id_tipo_dispositivo = md.md_fk_id_tipo_dispositivo
                                  WHERE md.id_modelo_dispositivo = @modelo",
                cmd => cmd.Parameters.AddWithValue("@modelo", idModelo),
                r => r.Read() ? new AparelhoNoCatalogo4X { Existe = true, IdTipo = r.GetInt32(0), NomeTipo = r.GetString(1), IdModelo = idModelo, NomeModelo = r.GetString(2), Entradas = r.GetInt16(3) } : null, null);
        }

        // Catálogo de entradas de um aparelho que já tem modelo — nomes de fábrica,
        // apelido e sonda vinculada (registro 0 = sem sonda), restrito à empresa.
        private static System.Collections.Generic.List<EntradaDoAparelho4X> LerEntradas4X(string chip, int idModelo, int idEmpresa)
        {
            // generate_series produces one row per input of the model, so a model with 4 inputs
            // always yields inputs 1 to 4, even when none are configured. A missing factory name
            // becomes "Entrada n".
            return Consultar4X<System.Collections.Generic.List<EntradaDoAparelho4X>>(
                @"
                SELECT s.n, COALESCE(mde.mde_nome, 'Entrada ' || s.n), de.de_apelido, rd.rd_id_registro_dispositivo, rd.rd_nome_sonda
                  FROM modelo_dispositivo md
                  CROSS JOIN LATERAL generate_series(1, md.md_quantidade_entradas) AS s(n)
                  LEFT JOIN modelo_dispositivo_entrada mde ON mde.mde_fk_id_modelo_dispositivo = md.id_modelo_dispositivo AND mde.mde_numero = s.n
                  LEFT JOIN dispositivo_entrada de ON LOWER(de.de_fk_id_dispositivo) = LOWER(@chip) AND de.de_numero_entrada = s.n
                                                  AND de.de_fk_id_company = @empresa
                  LEFT JOIN LATERAL (
                       SELECT r.rd_id_registro_dispositivo, r.rd_nome_sonda FROM registro_dispositivo r
                        WHERE LOWER(BTRIM(r.rd_id_dispositivo)) = LOWER(@chip) AND r.rd_numero_entrada = s.n
                          AND r.rd_excluir = false AND r.rd_id_empresa = @empresa
                        ORDER BY r.rd_id_registro_dispositivo LIMIT 1) rd ON TRUE
                 WHERE md.id_modelo_dispositivo = @modelo
                 ORDER BY s.n",
                cmd =>
                {
                    cmd.Parameters.AddWithValue("@chip", chip.Trim());
                    cmd.Parameters.AddWithValue("@modelo", idModelo);
                    cmd.Parameters.AddWithValue("@empresa", idEmpresa);
                },
                r =>
                {
                    var entradas = new System.Collections.Generic.List<EntradaDoAparelho4X>();
                    while (r.Read())
                        entradas.Add(new EntradaDoAparelho4X
                        {
                            Numero = (short)Convert.ToInt32(r.GetValue(0), System.Globalization.CultureInfo.InvariantCulture),
                            NomeFabrica = r.GetString(1),
                            Apelido = r.IsDBNull(2) ? string.Empty : r.GetString(2),
                            IdRegistro = r.IsDBNull(3) ? 0 : Convert.ToInt64(r.GetValue(3), System.Globalization.CultureInfo.InvariantCulture),
                            NomeSonda = r.IsDBNull(4) ? string.Empty : r.GetString(4)
                        });
                    // A failed query returns the empty list given as padrao, so callers can loop
                    // over the result without a null check.
                    return entradas;
                }, new System.Collections.Generic.List<EntradaDoAparelho4X>());
        }

        // Volume deste aparelho registrado por outro registro que não o atual —
        // um registro em edição continua o mesmo e o save legítimo passa. Só conta
        // registros da empresa: aparelho alheio nem entra em jogo aqui.
        private static long RegistroEmOutroVolume4X(string chip, string volume, long idRegistroAtual, int idEmpresa)
        {
            // Returns the lowest matching record id, or 0 when there is none or the query fails. A
            // null volume in the record compares as empty, and a null volume argument is sent as
            // empty.
            return Consultar4X<long>(
                @"SELECT rd_id_registro_dispositivo FROM registro_dispositivo
                                  WHERE LOWER(BTRIM(rd_id_dispositivo)) = LOWER(@chip) AND rd_excluir = false AND rd_id_empresa = @empresa
                                    AND rd_id_registro_dispositivo <> @registro AND COALESCE(rd_id_modelo, '') <> @volume
                                  ORDER BY rd_id_registro_dispositivo LIMIT 1",
                cmd =>
                {
                    cmd.Parameters.AddWithValue("@chip", chip.Trim());
                    cmd.Parameters.AddWithValue("@empresa", idEmpresa);
                    cmd.Parameters.AddWithValue("@registro", idRegistroAtual);
                    cmd.Parameters.AddWithValue("@volume", volume ?? string.Empty);
                },
                r => r.Read() ? Convert.ToInt64(r.GetValue(0), System.Globalization.CultureInfo.InvariantCulture) : 0L, 0L);
        }

    }
}
