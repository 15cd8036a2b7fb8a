/*
 * Keeps the paged wear-readings grid in step with live readings and adds the optional extra
 * columns to it. The grid is filled in pages of 200 rows, tracked through _linhasMaterializadas
 * and _paginasCarregadas. Live readings inserted at the top shift those row indices.
 * RecarregarGridEmSegundoPlano counts rows up to a pid limit on a pool thread and hands the result
 * back through ExecutarNaTelaAoVivo to AplicarResultadoContagemGrid, which drops any result whose
 * generation is stale. For the extra fields, the table schema is checked once per form and cached;
 * fields that are missing are selected as NULL so the reader can always look them up by name.
 */
namespace LANLENOR.Visual.graficoSonda
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Npgsql;
    using LANLENOR.BD;
    using LANLENOR.Class;
    using ScottPlot;
    using ScottPlot.Plottables;
    using ScottPlot.WinForms;

    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Called after n live rows are placed at the top. Existing indices move down by n, and
        /// rows 0 to n-1 are marked as loaded, taking their timestamps from the first n pending
        /// readings. This needs at least n items in _aoVivoPendentesGrid, in top-down order.
        /// Example with n = 2: row 5 becomes 7, and new rows 0 and 1 are added.
        /// </summary>
        private void DeslocarIndicesGrid(int n)
        {
            List<int> antigos = new List<int>(_linhasMaterializadas);
            _linhasMaterializadas.Clear();
            foreach (int idx in antigos)
                _linhasMaterializadas.Add(idx + n);
            for (int i = 0; i < n; i++)
                _linhasMaterializadas.Add(i);

            lock (_lockCacheTimestampUtc)
            {
                // The dictionary is copied and cleared before re-adding because shifting keys in
                // place would overwrite entries: moving key 3 to 5 would erase the old 5 before it
                // was moved.
                List<KeyValuePair<int, DateTime>> antigosTs = new List<KeyValuePair<int, DateTime>>(_cacheTimestampUtcPorLinha);
                _cacheTimestampUtcPorLinha.Clear();
                foreach (KeyValuePair<int, DateTime> par in antigosTs)
                    _cacheTimestampUtcPorLinha[par.Key + n] = par.Value;
                for (int i = 0; i < n; i++)
                    _cacheTimestampUtcPorLinha[i] = _aoVivoPendentesGrid[i].Timestamp;
            }

            if (_selecaoPendenteRowIndex >= 0)
                _selecaoPendenteRowIndex += n;
        }

        private void RecalcularPaginasCarregadas()
        {
            lock (_lockPaginas)
            {
                _paginasCarregadas.Clear();
                // Rounds the page count up. Example: 450 rows give 3 pages, and the last page
                // covers rows 400 to 449.
                int totalPaginas = (_totalRowCountDesgaste + 200 - 1) / 200;
                for (int p = 0; p < totalPaginas; p++)
                {
                    int primeira = p * 200;
                    int ultima = Math.Min(primeira + 200, _totalRowCountDesgaste) - 1;
                    // A page counts as loaded only if every row in it is materialized, so a partly
                    // filled last page is included once all of its rows are present.
                    bool completa = true;
                    for (int linha = primeira; linha <= ultima; linha++)
                    {
                        if (!_linhasMaterializadas.Contains(linha))
                        {
                            completa = false;
                            break;
                        }
                    }
                    if (completa)
                        _paginasCarregadas.Add(p);
                }
            }
        }

        private void RecarregarGridEmSegundoPlano()
        {
            // The limit is raised to the highest pid among the pending live readings, so the count
            // includes rows already received but not yet shown. Those rows are then dropped from
            // the pending list when the result is applied.
            long novoLimite = ObterPidLimiteGrid();
            foreach (LeituraAoVivo l in _aoVivoPendentesGrid)
            {
                if (l.PidId > novoLimite)
                    novoLimite = l.PidId;
            }

            NpgsqlCommand cmdContagem = MontarComandoContagemGrid(novoLimite);
            // The command and the generation are taken on the UI thread. The generation lets
            // AplicarResultadoContagemGrid ignore the reply if the live state was reset while the
            // query was running.
            int geracao = _aoVivoGeracao;
            _aoVivoRecargaGridEmAndamento = true;

            Task.Run(delegate
            {
                // total stays -1 when the count throws; the error is passed along instead, and the
                // result is discarded without being applied.
                int total = -1;
                Exception erroDeFundo = null;
                try
                {
                    total = ExecutarContagemGrid(cmdContagem);
                }
                catch (Exception excecaoDeFundo)
                {
                    erroDeFundo = excecaoDeFundo;
                }

                ExecutarNaTelaAoVivo(delegate
                {
                    AplicarResultadoContagemGrid(geracao, total, novoLimite, erroDeFundo);
                });
            });
        }

        private NpgsqlCommand MontarComandoContagemGrid(long limite)
        {
            List<string> wheres = MontarWheresAtualizacaoAutomatica();
            // Capping at the pid limit gives a count that matches a fixed snapshot, so rows that
            // arrive after the limit was taken stay pending.
            wheres.Add("pid_id <= @limiteContagem");
            NpgsqlCommand cmd = new NpgsqlCommand(PorSonda4X("SELECT COUNT(*) FROM \"pacoteInfoDesgaste\" WHERE " + String.Join(" AND ", wheres.ToArray())));
            AdicionarParametrosAtualizacaoAutomatica(cmd);
            cmd.Parameters.AddWithValue("@limiteContagem", limite);
            return cmd;
        }

        /// <summary>
        /// Opens its own connection because it runs off the UI thread. The command is disposed and
        /// the connection closed whether or not the query throws. A null result gives 0, and a
        /// count above int range throws, which reaches the caller as the error.
        /// </summary>
        private int ExecutarContagemGrid(NpgsqlCommand cmd)
        {
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                cmd.Connection = conexao.getConexionPostgreSQL();
                object resultado = cmd.ExecuteScalar();
                if (resultado == null || resultado == DBNull.Value)
                    return 0;
                return Convert.ToInt32(resultado);
            }
            finally
            {
                cmd.Dispose();
                if (conexao != null)
                    conexao.closeConexionPostgreSQL();
            }
        }

        private void AplicarResultadoContagemGrid(int geracao, int total, long novoLimite, Exception erro)
        {
            // The in-progress flag is cleared before the generation check, so a stale reply still
            // ends the reload state.
            _aoVivoRecargaGridEmAndamento = false;

            if (geracao != _aoVivoGeracao)
                return;

            if (erro != null)
            {
                ErroHelper.Registrar(erro, "graficoSonda.RecarregarGridEmSegundoPlano");
                return;
            }

            // While a page is loading, the result is dropped with no changes, and pending readings
            // stay as they are.
            if (PaginaGridEmCarregamento())
                return;

            DefinirPidLimiteGrid(novoLimite);
            ResetarEstadoIncremental();
            _totalRowCountDesgaste = total;

            if (total > 0)
            {
                // Placeholders are filled before RowCount is set, so the virtual grid has cache
                // entries for every row it may ask for. With total 0, the row count and the page
                // load are skipped.
                PreencherCachePlaceholder(total);
                dgvDatosDesgasteTempo.RowCount = total;
                CarregarPaginaGrid(0);
            }

            // Only readings at or below the new limit are removed, because the fresh count already
            // includes them.
            _aoVivoPendentesGrid.RemoveAll(delegate (LeituraAoVivo leitura)
            {
                return leitura.PidId <= novoLimite;
            });
            AtualizarAvisoLeiturasNovas();
            SelecionarPrimeiraLinhaGrid();
        }

        private void SelecionarPrimeiraLinhaGrid()
        {
            if (dgvDatosDesgasteTempo.RowCount == 0)
                return;

            try
            {
                // CurrentCell is set first because setting it selects a cell. The selection is
                // then cleared so that exactly row 0 is selected, and the grid scrolls back to the
                // top.
                DataGridViewColumn primeiraVisivel = dgvDatosDesgasteTempo.Columns.GetFirstColumn(DataGridViewElementStates.Visible);
                if (primeiraVisivel != null)
                    dgvDatosDesgasteTempo.CurrentCell = dgvDatosDesgasteTempo.Rows[0].Cells[primeiraVisivel.Index];
                dgvDatosDesgasteTempo.ClearSelection();
                dgvDatosDesgasteTempo.Rows[0].Selected = true;
                dgvDatosDesgasteTempo.FirstDisplayedScrollingRowIndex = 0;
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "graficoSonda.SelecionarPrimeiraLinhaGrid");
            }
        }

        private void AtualizarAvisoLeiturasNovas()
        {
            if (_tslLeiturasNovas == null)
                return;

            // The notice is hidden when nothing is pending. Otherwise the translated template is
            // filled with the count.
            int qtd = _aoVivoPendentesGrid.Count;
            if (qtd == 0)
            {
                _tslLeiturasNovas.Visible = false;
                return;
            }

            string modelo = LanguageManager.T("graficoSonda_tslLeiturasNovas_Text");
            string texto;
            try
            {
                texto = string.Format(modelo, qtd);
            }
            catch (FormatException)
            {
                // A template with broken placeholders throws FormatException, so the count is put
                // in front of the raw text instead. A template with no placeholder formats without
                // error and shows no number.
                texto = qtd + " " + modelo;
            }
            _tslLeiturasNovas.Text = texto;
            _tslLeiturasNovas.Visible = true;
        }

        private void CriarColunasGrid4XMQTT()
        {
            // Columns are created once; a later call returns while the list is non-empty.
            if (_colunasGrid4XMQTT.Count > 0)
                return;

            foreach (string campo in _campos4XMQTT)
            {
                DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                col.Name = MontarNomeColuna4XMQTT(campo);
                col.HeaderText = campo;
                col.ReadOnly = true;
                // The packet-key field gets a fixed 320 px width, and every other field uses
                // V4X_ALTURA_PECA_MINIMA. The header starts as the raw field name and is replaced
                // by the translation below.
                col.Width = campo == "pid_chave_pacote" ? 320 : V4X_ALTURA_PECA_MINIMA;
                _colunasGrid4XMQTT.Add(col);
            }
            dgvDatosDesgasteTempo.Columns.AddRange(_colunasGrid4XMQTT.ToArray());
            Idioma_AtualizarColunas4XMQTT();
        }

        /// <summary>
        /// Turns a snake_case field into a column name, for example "pid_chave_pacote" into
        /// "colPidChavePacote". Empty parts from doubled or edge underscores are skipped.
        /// </summary>
        private static string MontarNomeColuna4XMQTT(string campo)
        {
            StringBuilder nome = new StringBuilder("col");
            foreach (string parte in campo.Split(new char[] { '_' }))
            {
                if (parte.Length == 0)
                    continue;
                nome.Append(char.ToUpperInvariant(parte[0]));
                nome.Append(parte.Substring(1));
            }
            return nome.ToString();
        }

        private void Idioma_AtualizarColunas4XMQTT()
        {
            foreach (DataGridViewTextBoxColumn col in _colunasGrid4XMQTT)
                col.HeaderText = LanguageManager.T("graficoSonda_" + col.Name + "_HeaderText");
        }

        /// <summary>
        /// The result is cached in a nullable field, so information_schema is queried at most once
        /// per form. It is true only when the number of matching columns equals the field count. An
        /// error caches false and is not retried.
        /// </summary>
        private bool VerificarColunas4XMQTTNoBanco(NpgsqlConnection conn)
        {
            if (_colunas4XMQTTNoBanco.HasValue)
                return _colunas4XMQTTNoBanco.Value;
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT COUNT(*) FROM information_schema.columns\r\n                                      WHERE table_schema = 'public' AND table_name = 'pacoteInfoDesgaste'\r\n                                        AND column_name = ANY(@nomes)", conn))
                {
                    cmd.Parameters.AddWithValue("@nomes", _campos4XMQTT);
                    long qtd = Convert.ToInt64(cmd.ExecuteScalar());
                    _colunas4XMQTTNoBanco = qtd == _campos4XMQTT.Length;
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "graficoSonda.VerificarColunas4XMQTTNoBanco");
                _colunas4XMQTTNoBanco = false;
            }
            return _colunas4XMQTTNoBanco.Value;
        }

        private HashSet<string> ColunasExistentes4XMQTT(NpgsqlConnection conn)
        {
            // The set is cached even after an error, so a failed lookup leaves an empty or partial
            // set and every field missing from it is selected as NULL.
            if (_colunasExistentes4XMQTT != null)
                return _colunasExistentes4XMQTT;

            HashSet<string> existentes = new HashSet<string>(StringComparer.Ordinal);
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT column_name FROM information_schema.columns\r\n                                      WHERE table_schema = 'public' AND table_name = 'pacoteInfoDesgaste'\r\n                                        AND column_name = ANY(@nomes)", conn))
                {
                    cmd.Parameters.AddWithValue("@nomes", _campos4XMQTT);
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                            existentes.Add(reader.GetString(0));
                    }
                }
            }
            catch (Exception erro)
            {
                ErroHelper.Registrar(erro, "graficoSonda.ColunasExistentes4XMQTT");
            }
            _colunasExistentes4XMQTT = existentes;
            return existentes;
        }

        /// <summary>
        /// Inserts the extra fields just before the first ordinal match of FROM
        /// "pacoteInfoDesgaste", and returns the query unchanged if there is no match. Example:
        /// "SELECT a FROM ..." becomes "SELECT a, f1, NULL AS f2 FROM ..." when f2 is not in the
        /// table.
        /// </summary>
        private string InserirColunas4XMQTTNaConsulta(string sql, NpgsqlConnection conn)
        {
            int indiceFrom = sql.IndexOf("FROM \"pacoteInfoDesgaste\"", StringComparison.Ordinal);
            if (indiceFrom < 0)
                return sql;

            bool existemTodas = VerificarColunas4XMQTTNoBanco(conn);
            HashSet<string> existentes = existemTodas ? null : ColunasExistentes4XMQTT(conn);

            StringBuilder selecao = new StringBuilder();
            foreach (string campo in _campos4XMQTT)
            {
                selecao.Append(", ");
                selecao.Append(existemTodas || existentes.Contains(campo) ? campo : "NULL AS " + campo);
            }
            selecao.Append(' ');

            return sql.Substring(0, indiceFrom) + selecao.ToString() + sql.Substring(indiceFrom);
        }

        private string[] AnexarColunas4XMQTT(string[] linhaBase, NpgsqlDataReader reader)
        {
            // Keeps the base values and appends COLUNAS_GRID_4XMQTT extra values in _campos4XMQTT
            // order. This requires that array to have at least that many entries.
            string[] linha = new string[linhaBase.Length + COLUNAS_GRID_4XMQTT];
            Array.Copy(linhaBase, linha, linhaBase.Length);
            for (int i = 0; i < COLUNAS_GRID_4XMQTT; i++)
                linha[linhaBase.Length + i] = LerCampo4XMQTT(reader, _campos4XMQTT[i]);
            return linha;
        }

        private string LerCampo4XMQTT(NpgsqlDataReader reader, string campo)
        {
            // A field missing from the result makes GetOrdinal throw IndexOutOfRangeException
            // here. Both that case and a NULL give an empty string; other values use ToString with
            // the current culture.
            int idx;
            try
            {
                idx = reader.GetOrdinal(campo);
            }
            catch (IndexOutOfRangeException)
            {
                return string.Empty;
            }
            if (reader.IsDBNull(idx))
                return string.Empty;
            return reader.GetValue(idx).ToString();
        }
    }
}
