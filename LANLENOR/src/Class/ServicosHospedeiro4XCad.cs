/*
 * Implements the host services that the 4XCAD component calls into. It opens the device
 * registration form and the probe results chart, deletes a probe, logs and imports saved project
 * files, and reports the status of every probe registered in a project file. Device status is read
 * on a connection opened and closed per call. It first tries the per-input query, and on a
 * database that lacks those objects it falls back to the single-probe query. Database reads are
 * filtered by the logged-in user's company from the global variables. Windows opened for the CAD
 * are owned by the CAD window when its handle is still valid.
 */
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using _4XCAD;
using LANLENOR.BD;
using LANLENOR.Visual.graficoSonda;

namespace LANLENOR.Class
{
    public class ServicosHospedeiro4XCad : I4XCadHospedeiro, I4XCadConsultaDispositivos, I4XCadGuardarArquivo
    {
        /// <summary>
        /// Returns one row per non-excluded probe of the file and company. The lateral join picks
        /// the newest package by timestamp, with pid_id breaking ties, so a probe with no package
        /// still appears, with null reading columns.
        /// </summary>
        private const string SqlSituacaoDispositivos = @"
            SELECT rd.rd_id_sonda, rd.rd_nome_sonda, rd.rd_id_dispositivo, rd.rd_numero_serie,
                   rd.rd_espessura_maxima_mm, rd.rd_espessura_minima_mm,
                   rd.rd_desgaste_maximo_mm, rd.rd_desgaste_maximo_percentual,
                   ult.pid_dado_atual, ult.pid_timestamp_utc, ult.pid_status, ult.pid_vida_bateria
              FROM registro_dispositivo rd
              LEFT JOIN LATERAL (
                   SELECT p.pid_dado_atual, p.pid_timestamp_utc, p.pid_status, p.pid_vida_bateria
                     FROM ""pacoteInfoDesgaste"" p
                    WHERE p.pid_id_sensor_software = rd.rd_id_sonda
                      AND p.pid_id_empresa = @id_empresa
                    ORDER BY p.pid_timestamp_utc DESC, p.pid_id DESC
                    LIMIT 1) ult ON TRUE
             WHERE rd.rd_id_arquivo = @rd_id_arquivo
               AND rd.rd_id_empresa = @id_empresa
               AND rd.rd_excluir = false
             ORDER BY rd.rd_id_sonda";

        // a entrada da sonda e a ligacao sonda -> entrada (rd_numero_entrada em registro_dispositivo)
        // e o dado atual da sonda sai do ultimo pacote que carregou prova dela (leitura_sonda)
        private const string SqlSituacaoDispositivosPorEntrada = @"
            SELECT rd.rd_id_sonda, rd.rd_nome_sonda, rd.rd_id_dispositivo, rd.rd_numero_serie,
                   rd.rd_espessura_maxima_mm, rd.rd_espessura_minima_mm,
                   rd.rd_desgaste_maximo_mm, rd.rd_desgaste_maximo_percentual,
                   -- a maior das entradas (pid_dado_atual) saiu do pacote; o valor e so o da entrada da sonda
                   uls.ls_valor AS pid_dado_atual,
                   COALESCE(uls.pid_timestamp_utc, ult.pid_timestamp_utc) AS pid_timestamp_utc,
                   -- o estado do pacote e do aparelho inteiro; com leitura por sonda o alerta de desgaste
                   -- vem da porcentagem de cada sonda e do pacote fica so o aviso de bateria
                   CASE WHEN uls.pid_timestamp_utc IS NOT NULL
                        THEN CASE WHEN uls.pid_status ILIKE '%BATERIA%' THEN 'BATERIA' END
                        ELSE ult.pid_status END AS pid_status,
                   CASE WHEN uls.pid_timestamp_utc IS NOT NULL THEN uls.pid_vida_bateria ELSE ult.pid_vida_bateria END AS pid_vida_bateria,
                   rd.rd_numero_entrada, de.de_apelido
              FROM registro_dispositivo rd
              LEFT JOIN dispositivo_entrada de
                     ON LOWER(de.de_fk_id_dispositivo) = LOWER(BTRIM(rd.rd_id_dispositivo)) AND de.de_numero_entrada = rd.rd_numero_entrada
                    AND de.de_fk_id_company = rd.rd_id_empresa
              LEFT JOIN LATERAL (
                   SELECT ls.ls_valor, p.pid_timestamp_utc, p.pid_status, p.pid_vida_bateria
                     FROM leitura_sonda ls
                     JOIN ""pacoteInfoDesgaste"" p ON p.pid_id = ls.ls_fk_pid_id
                    WHERE ls.ls_fk_id_registro_dispositivo = rd.rd_id_registro_dispositivo
                      AND ls.ls_id_empresa = rd.rd_id_empresa
                    ORDER BY p.pid_timestamp_utc DESC, p.pid_id DESC
                    LIMIT 1) uls ON TRUE
              LEFT JOIN LATERAL (
                   SELECT p.pid_timestamp_utc, p.pid_status, p.pid_vida_bateria
                     FROM ""pacoteInfoDesgaste"" p
                    WHERE p.pid_id_sensor_software = rd.rd_id_sonda
                      AND p.pid_id_empresa = @id_empresa
                    ORDER BY p.pid_timestamp_utc DESC, p.pid_id DESC
                    LIMIT 1) ult ON TRUE
             WHERE rd.rd_id_arquivo = @rd_id_arquivo
               AND rd.rd_id_empresa = @id_empresa
               AND rd.rd_excluir = false
             ORDER BY rd.rd_id_sonda";

        /// <summary>
        /// Used by DonoDaJanelaCad to check that the handle received from the CAD still refers to
        /// an existing window before it becomes an owner.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool IsWindow(IntPtr hWnd);

        public void CadastrarDispositivo(DispositivoSonda4XCad sonda)
        {
            if (sonda == null)
            {
                return;
            }

            // AbrirRegistro only invokes the factory when no registration form is open. Otherwise
            // it focuses the open one and warns if that form was opened for a different probe, so
            // at most one form exists. A null plane distance becomes an empty string.
            JanelasDispositivo.AbrirRegistro(sonda.SondaId, () => new frmCadastroNovoDispositivo(sonda.FileId, sonda.ModelId, sonda.SondaId, sonda.Nome)
            {
                DistanciaSondaPlano = sonda.DistanciaPlano ?? "",
                TotalSondasProjeto = sonda.TotalSondas
            });
        }

        public void MostrarResultados(DispositivoSonda4XCad sonda)
        {
            // The chart is built from a list of probe ids, so an empty id means there is nothing
            // to show.
            if (sonda == null || string.IsNullOrEmpty(sonda.SondaId))
            {
                return;
            }

            List<string> sondasParaGrafico = new List<string>();
            sondasParaGrafico.Add(sonda.SondaId);
            graficoSonda grafico = new graficoSonda(sondasParaGrafico, gv.GlobalVariables.id_empresaUsuarioLogado)
            {
                AbertoPeloCad4X = true,
                ArquivoCad4X = sonda.FileId
            };
            // The owner may be null when the CAD gave no handle or the window is gone, and the
            // chart then opens without an owner.
            grafico.Show(DonoDaJanelaCad(sonda));
        }

        /// <summary>
        /// JanelaCad carries the raw window handle as a number, and 0 means the CAD sent none.
        /// </summary>
        private static IWin32Window DonoDaJanelaCad(DispositivoSonda4XCad sonda)
        {
            if (sonda == null || sonda.JanelaCad == 0)
            {
                return null;
            }

            IntPtr handle = new IntPtr(sonda.JanelaCad);
            if (!IsWindow(handle))
            {
                return null;
            }

            return new JanelaExterna(handle);
        }

        public int ExcluirDispositivo(string fileId, string sondaId)
        {
            // Empty ids return 0 without touching the database. Otherwise the result of the
            // permanent delete is passed back unchanged.
            if (string.IsNullOrEmpty(fileId) || string.IsNullOrEmpty(sondaId))
            {
                return 0;
            }

            return frmCadastroNovoDispositivo.ExcluirDispositivoPermanentePorSondaId(fileId, sondaId, gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        public void ArquivoGuardado(string caminho, string fileId)
        {
            // Only logs. Importing the file into the system goes through AdicionarArquivoNoSia.
            ErroHelper.RegistrarInfo("4XCAD", "projeto guardado: " + caminho + " (FileId " + fileId + ")");
        }

        public List<SituacaoDispositivo4XCad> ConsultarDispositivos(string fileId)
        {
            List<SituacaoDispositivo4XCad> lista = new List<SituacaoDispositivo4XCad>();
            // An empty fileId yields an empty list, never null.
            if (string.IsNullOrEmpty(fileId))
            {
                return lista;
            }

            // Usa conexao propria e fecha ao terminar
            ConexionNpgsqlPostgreSQL banco = null;
            // The finally block closes the connection on success, after the fallback, and on
            // error. Errors are logged and rethrown so the CAD sees the failure.
            try
            {
                banco = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection connDispositivos = banco.getConexionPostgreSQL();

                // SQLSTATE 42703 is an undefined column and 42P01 an undefined table, which is
                // what the per-input query raises when leitura_sonda or dispositivo_entrada is
                // absent.
                try
                {
                    LerSituacoes(connDispositivos, SqlSituacaoDispositivosPorEntrada, fileId, lista);
                }
                catch (PostgresException ex) when (ex.SqlState == "42703" || ex.SqlState == "42P01")
                {
                    // Banco ainda sem leitura_sonda/dispositivo_entrada: ler pelo modelo de sonda unica
                    ErroHelper.Registrar(ex, "4XCAD ConsultarDispositivos (sem entrada: rodar sql\\DDL_SONDAS_N.sql)");
                    // Discards any rows the first attempt added before failing, so the fallback
                    // does not produce duplicates.
                    lista.Clear();
                    LerSituacoes(connDispositivos, SqlSituacaoDispositivos, fileId, lista);
                }
                return lista;
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "4XCAD ConsultarDispositivos (FileId " + fileId + ")");
                throw;
            }
            finally
            {
                if (banco != null)
                {
                    banco.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Both queries take the same two parameters. Only the per-input query selects
        /// rd_numero_entrada, so the column check lets one loop serve both queries. With the
        /// single-probe query, NumeroEntrada and ApelidoEntrada stay unset.
        /// </summary>
        private static void LerSituacoes(NpgsqlConnection conn, string sql, string fileId, List<SituacaoDispositivo4XCad> lista)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("@rd_id_arquivo", fileId);
                cmd.Parameters.AddWithValue("@id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                using (NpgsqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        SituacaoDispositivo4XCad item = LerSituacaoDispositivo(reader);
                        // de_apelido is read only inside this check because it exists only
                        // alongside rd_numero_entrada.
                        if (TemColuna(reader, "rd_numero_entrada"))
                        {
                            item.NumeroEntrada = TextoDaColuna(reader, "rd_numero_entrada");
                            item.ApelidoEntrada = TextoDaColuna(reader, "de_apelido");
                        }
                        lista.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Linear, case-insensitive scan of the result's column names. It runs once per row, which
        /// is cheap for the few columns returned.
        /// </summary>
        private static bool TemColuna(NpgsqlDataReader reader, string coluna)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), coluna, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every column read here is selected by both queries, which is what allows the fallback to
        /// reuse this mapping.
        /// </summary>
        private static SituacaoDispositivo4XCad LerSituacaoDispositivo(NpgsqlDataReader reader)
        {
            SituacaoDispositivo4XCad item = new SituacaoDispositivo4XCad();
            item.SondaId = TextoDaColuna(reader, "rd_id_sonda");
            item.NomeSonda = TextoDaColuna(reader, "rd_nome_sonda");
            item.IdDispositivo = TextoDaColuna(reader, "rd_id_dispositivo");
            item.NumeroSerie = TextoDaColuna(reader, "rd_numero_serie");
            item.EspessuraMaximaMm = TextoDaColuna(reader, "rd_espessura_maxima_mm");
            item.EspessuraMinimaMm = TextoDaColuna(reader, "rd_espessura_minima_mm");
            item.DesgasteMaximoMm = TextoDaColuna(reader, "rd_desgaste_maximo_mm");
            item.DesgasteMaximoPercentual = TextoDaColuna(reader, "rd_desgaste_maximo_percentual");
            item.UltimoDado = TextoDaColuna(reader, "pid_dado_atual");
            item.UltimoDadoUtc = TextoDaColuna(reader, "pid_timestamp_utc");
            item.Status = TextoDaColuna(reader, "pid_status");
            item.VidaBateria = TextoDaColuna(reader, "pid_vida_bateria");
            return item;
        }

        /// <summary>
        /// Every value reaches the CAD as text. Database null becomes null, timestamps use the
        /// round-trip "o" format, and numbers use the invariant culture, so 12.5 stays "12.5" even
        /// under a comma-decimal culture.
        /// </summary>
        private static string TextoDaColuna(NpgsqlDataReader reader, string coluna)
        {
            int indice = reader.GetOrdinal(coluna);
            if (reader.IsDBNull(indice))
            {
                return null;
            }

            object valor = reader.GetValue(indice);
            if (valor is DateTime)
            {
                return ((DateTime)valor).ToString("o", CultureInfo.InvariantCulture);
            }

            return Convert.ToString(valor, CultureInfo.InvariantCulture);
        }

        public void AdicionarArquivoNoSia(string caminho, string fileId, long janelaCad)
        {
            // A missing or empty path is only logged, and no window opens.
            if (string.IsNullOrEmpty(caminho) || !File.Exists(caminho))
            {
                ErroHelper.RegistrarInfo("4XCAD", "guardar no SIA: arquivo nao encontrado: " + caminho);
                return;
            }

            ErroHelper.RegistrarInfo("4XCAD", "guardar no SIA: " + caminho + " (FileId " + fileId + ")");

            LANLENOR.Visual.frmAddArquivo janela = new LANLENOR.Visual.frmAddArquivo();
            // File preparation waits until the Shown event so that it runs after the form is
            // displayed.
            janela.Shown += delegate { janela.PrepararNovoArquivo4XCad(caminho); };
            // A throwaway probe object carries the handle only so that DonoDaJanelaCad can be
            // reused for the window check.
            janela.Show(DonoDaJanelaCad(new DispositivoSonda4XCad { JanelaCad = janelaCad }));
        }

        public string IdiomaAtual
        {
            get { return LanguageManager.IdiomaAtual; }
        }

        public string TemaAtual
        {
            // Always reports the light theme, whatever the application's own setting.
            get { return "claro"; }
        }

        public string NomeUsuario
        {
            // Falls back to the operating system user name when no logged-in name is set.
            get { return gv.GlobalVariables.nomeUsuarioLogado ?? Environment.UserName; }
        }

        public void RegistrarErro(Exception erro, string contexto)
        {
            ErroHelper.Registrar(erro, contexto);
        }

        // Janela de outro processo (o CAD), so para servir de dono aos dialogos que este processo abrir
        private sealed class JanelaExterna : IWin32Window
        {
            /// <summary>
            /// Only records the handle. The wrapper neither owns nor releases the CAD's window.
            /// </summary>
            public JanelaExterna(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
