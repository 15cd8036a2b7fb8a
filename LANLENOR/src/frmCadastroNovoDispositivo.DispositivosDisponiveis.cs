using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmCadastroNovoDispositivo : Form, LANLENOR.Class.IFormularioTraduzivel, ICanalConfiguracaoDispositivo
    {
        /// <summary>
        /// OnLayout como rede passiva de seguranca.
        /// Garante que os hooks de diagnostico estejam registrados mesmo se OnShown nao for chamado antes.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            try
            {
                if (_diagDispDispHooksRegistrados)
                {
                    return;
                }
                GarantirHooksDiagnosticoDispDisp();
                IniciarTimerSnapshotDiagnosticoDispDisp();
                LogDiag("Diagnostico ativo. Snapshot a cada " + 500 + " ms.");
            }
            catch (Exception)
            {
                // Diagnostico nunca pode quebrar o form.
            }
        }

        /// <summary>
        /// Registra hooks do dgvDispositivosDisponiveis SOMENTE uma vez.
        /// Pattern obrigatorio do projeto: flag _diagDispDispHooksRegistrados + try/catch silencioso
        /// (mesmo padrao de txtRecebeInfoCOM_TextChanged_DispDisp).
        /// </summary>
        private void GarantirHooksDiagnosticoDispDisp()
        {
            if (_diagDispDispHooksRegistrados)
            {
                return;
            }
            if (this.dgvDispositivosDisponiveis == null)
            {
                return;
            }

            try
            {
                this.dgvDispositivosDisponiveis.RowsAdded += DiagDispDisp_RowsAdded;
                this.dgvDispositivosDisponiveis.RowsRemoved += DiagDispDisp_RowsRemoved;
                _diagDispDispHooksRegistrados = true;
            }
            catch (Exception)
            {
                // Se falhar, tenta novamente na proxima ativacao.
            }
        }

        /// <summary>
        /// Timer de snapshot - registra via LogDiag as device_ids atuais do grid.
        /// Usado pra confirmar se a linha fisica sumiu ou se e so a remocao logica que mudou.
        /// </summary>
        private void IniciarTimerSnapshotDiagnosticoDispDisp()
        {
            if (this._diagDispDispTimerSnapshot != null)
            {
                return;
            }
            this._diagDispDispTimerSnapshot = new Timer();
            this._diagDispDispTimerSnapshot.Interval = 500;
            this._diagDispDispTimerSnapshot.Tick += DiagDispDisp_TimerSnapshot_Tick;
            this._diagDispDispTimerSnapshot.Start();
        }

        /// <summary>
        /// Tick do snapshot - compara grid atual com _diagDispDispDeviceIdsVisiveis
        /// e registra adicoes/remocoes. So registra diferenca - mas com resumo periodico caso nao aconteca nada
        /// (a cada 5s) pra confirmar que o timer esta vivo.
        /// </summary>
        private void DiagDispDisp_TimerSnapshot_Tick(object sender, EventArgs e)
        {
            try
            {
                if (dgvDispositivosDisponiveis == null)
                {
                    return;
                }
                if (dgvDispositivosDisponiveis.IsDisposed)
                {
                    return;
                }

                HashSet<string> atuais = ColetarDeviceIdsAtuaisDiagDispDisp();

                lock (_lockDiagDispDisp)
                {
                    // 1) Detecta remocoes - device_id sumiu do grid em relacao ao snapshot anterior.
                    foreach (string id in _diagDispDispDeviceIdsVisiveis)
                    {
                        if (!atuais.Contains(id))
                        {
                            LogDiag("device_id SUMIU do grid: " + id + " | total atual=" + atuais.Count);
                        }
                    }
                    // 2) Detecta adicoes - device_id que nao estava antes.
                    foreach (string id in atuais)
                    {
                        if (!_diagDispDispDeviceIdsVisiveis.Contains(id))
                        {
                            LogDiag("device_id APARECEU no grid: " + id + " | total atual=" + atuais.Count);
                        }
                    }

                    _diagDispDispDeviceIdsVisiveis.Clear();
                    foreach (string id in atuais)
                    {
                        _diagDispDispDeviceIdsVisiveis.Add(id);
                    }
                }

                // Resumo periodico a cada 5 segundos pra confirmar que esta vivo.
                if (DateTime.UtcNow.Second % 5 == 0)
                {
                    // Filtro simples pra nao logar varias vezes no mesmo segundo - usa milissegundos.
                    if (DateTime.UtcNow.Millisecond < 500)
                    {
                        LogDiag("snapshot grid | total=" + atuais.Count + " | ids=[" + string.Join(",", new List<string>(atuais).ToArray()) + "]");
                    }
                }
            }
            catch (Exception)
            {
                // Diagnostico nunca pode quebrar nada: silencioso.
            }
        }

        /// <summary>
        /// Coleta a lista de device_id ATUAIS do dgvDispositivosDisponiveis.
        /// </summary>
        private HashSet<string> ColetarDeviceIdsAtuaisDiagDispDisp()
        {
            HashSet<string> ids = new HashSet<string>(StringComparer.Ordinal);
            try
            {
                if (this.dgvDispositivosDisponiveis == null)
                {
                    return ids;
                }
                if (this.dgvDispositivosDisponiveis.IsDisposed)
                {
                    return ids;
                }
                if (!this.dgvDispositivosDisponiveis.Columns.Contains(ColunaDeviceIdConectaIdDevice))
                {
                    return ids;
                }

                for (int i = 0; i < this.dgvDispositivosDisponiveis.Rows.Count; i++)
                {
                    DataGridViewRow linha = this.dgvDispositivosDisponiveis.Rows[i];
                    if (linha.IsNewRow)
                    {
                        continue;
                    }
                    object val = linha.Cells[ColunaDeviceIdConectaIdDevice].Value;
                    if (val == null)
                    {
                        continue;
                    }
                    string deviceId = val.ToString();
                    if (!string.IsNullOrEmpty(deviceId))
                    {
                        ids.Add(deviceId);
                    }
                }
            }
            catch (Exception)
            {
                // Falha na leitura: apenas retorna snapshot parcial.
            }
            return ids;
        }

        /// <summary>
        /// Evento RowsAdded - registra start, count e os device_ids adicionados.
        /// </summary>
        private void DiagDispDisp_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            try
            {
                int count = e.RowCount;
                int start = e.RowIndex;
                StringBuilder sb = new StringBuilder();
                sb.Append("RowsAdded start=").Append(start).Append(" count=").Append(count);

                for (int i = 0; i < count; i++)
                {
                    int idx = start + i;
                    if (idx < 0)
                    {
                        continue;
                    }
                    if (idx >= this.dgvDispositivosDisponiveis.Rows.Count)
                    {
                        continue;
                    }
                    DataGridViewRow linha = this.dgvDispositivosDisponiveis.Rows[idx];
                    if (linha.IsNewRow)
                    {
                        continue;
                    }
                    if (!this.dgvDispositivosDisponiveis.Columns.Contains(ColunaDeviceIdConectaIdDevice))
                    {
                        continue;
                    }
                    object val = linha.Cells[ColunaDeviceIdConectaIdDevice].Value;
                    sb.Append(" | row[").Append(idx).Append("]=").Append(val != null ? val.ToString() : "<null>");
                }

                LogDiag(sb.ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Evento RowsRemoved - registra start, count e total atual.
        /// Quando isso coincide com a remocao do device_id, aponta o momento exato da remocao.
        /// </summary>
        private void DiagDispDisp_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            try
            {
                LogDiag("RowsRemoved start=" + e.RowIndex + " count=" + e.RowCount + " | total apos=" + dgvDispositivosDisponiveis.Rows.Count);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Monta uma linha de diagnostico com timestamp HH:mm:ss.fff.
        /// </summary>
        private void LogDiag(string mensagem)
        {
            try
            {
                string linha = DateTime.UtcNow.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + mensagem;
            }
            catch
            {
            }
        }

        /// <summary>
        /// OnShown: ultima oportunidade pra registrar hooks/timers
        /// antes do form aparecer. A expiracao por tempo e feita pelo timer do form, fora do evento RowsRemoved.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            try
            {
                GarantirHooksDispositivosDisponiveis();
                ConfigurarColunasDispDispSeNecessario();
                IniciarTimerExpiracaoDispDisp();
                IniciarTimerMonitorCOM();
                IniciarLeituraPortasCOM();
            }
            catch (Exception)
            {
                // Notificacao nunca pode quebrar o form.
            }
        }

        /// <summary>
        /// Para o timer do form no fechamento - evita timer rodando em form ja disposed.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            try
            {
                PararTimerExpiracaoDispDisp();
                PararTimerMonitorCOM();
            }
            catch (Exception)
            {
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Cria e inicia o timer que verifica a expiracao por presenca de
        /// cada device_id do JSON.
        /// </summary>
        private void IniciarTimerExpiracaoDispDisp()
        {
            if (_timerExpiracaoDispDisp != null)
            {
                return;
            }
            _timerExpiracaoDispDisp = new Timer();
            _timerExpiracaoDispDisp.Interval = 500;
            _timerExpiracaoDispDisp.Tick += TimerExpiracaoDispDisp_Tick;
            _timerExpiracaoDispDisp.Start();
        }

        /// <summary>
        /// Para e libera o timer de expiracao por presenca.
        /// </summary>
        private void PararTimerExpiracaoDispDisp()
        {
            if (_timerExpiracaoDispDisp == null)
            {
                return;
            }
            try
            {
                _timerExpiracaoDispDisp.Stop();
                _timerExpiracaoDispDisp.Tick -= TimerExpiracaoDispDisp_Tick;
                _timerExpiracaoDispDisp.Dispose();
            }
            catch (Exception)
            {
                // Nunca quebra o form na hora de fechar.
            }
            finally
            {
                _timerExpiracaoDispDisp = null;
            }
        }

        /// <summary>
        /// Tick - remove linhas dos device_ids que pararam de chegar pelo tempo
        /// combinado entre a frequencia medida por eles e o instante desde o ultimo JSON recebido.
        /// </summary>
        private void TimerExpiracaoDispDisp_Tick(object sender, EventArgs e)
        {
            try
            {
                List<string> expirados = new List<string>();
                DateTime agora = DateTime.UtcNow;
                List<KeyValuePair<string, double>> percentuais = new List<KeyValuePair<string, double>>();

                lock (_lockEstadoDispDisp)
                {
                    foreach (KeyValuePair<string, EstadoDispositivoDispDisp> par in _estadoDispositivosDispDisp)
                    {
                        EstadoDispositivoDispDisp estado = par.Value;
                        if (estado == null)
                        {
                            continue;
                        }
                        if (estado.IntervaloMs <= 0L)
                        {
                            continue; // sem intervalo conhecido, nao comeca a contar ainda.
                        }
                        double tempoSemSinalMs = (agora - estado.LastSeenUtc).TotalMilliseconds;
                        double percentualVidaUsado = tempoSemSinalMs / estado.IntervaloMs;
                        percentuais.Add(new KeyValuePair<string, double>(par.Key, percentualVidaUsado));
                        // 8x do intervalo medido = 800% do tempo previsto.
                        if (tempoSemSinalMs > 8.0 * estado.IntervaloMs)
                        {
                            expirados.Add(par.Key);
                        }
                    }
                }

                // Aviso visual pela fracao do intervalo medido decorrida desde o ultimo JSON recebido;
                // remocao acima de 800%.
                foreach (KeyValuePair<string, double> item in percentuais)
                {
                    AplicarCoresAvisoDispDisp(item.Key, item.Value);
                }

                foreach (string deviceId in expirados)
                {
                    RemoverLinhaDispDispPorDeviceId(deviceId);
                }
            }
            catch (Exception)
            {
                // Nunca quebra o form com falha do timer.
            }
        }

        /// <summary>
        /// Remove a linha do dgvDispositivosDisponiveis cujo device_id coincide.
        /// Usa BeginInvoke se chamado fora da UI thread.
        /// </summary>
        private void RemoverLinhaDispDispPorDeviceId(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return;
            }
            if (dgvDispositivosDisponiveis == null)
            {
                return;
            }

            try
            {
                if (dgvDispositivosDisponiveis.IsDisposed)
                {
                    return;
                }
                if (dgvDispositivosDisponiveis.InvokeRequired)
                {
                    dgvDispositivosDisponiveis.BeginInvoke(new Action<string>(RemoverLinhaDispDispPorDeviceId), deviceId);
                    return;
                }

                int indiceLinha = LocalizarLinhaPorDeviceIdDispDisp(deviceId);
                if (indiceLinha >= 0)
                {
                    dgvDispositivosDisponiveis.Rows.RemoveAt(indiceLinha);
                }
            }
            catch (Exception)
            {
                // Falha isolada - proximo tick do timer tenta de novo.
            }
        }

        /// <summary>
        /// Registra hooks do txtRecebeInfoCOM (parse JSON + monitor COM) SOMENTE uma vez.
        /// Pattern obrigatorio do projeto.
        /// </summary>
        private void GarantirHooksDispositivosDisponiveis()
        {
            if (_hooksDispDispRegistrados)
            {
                return;
            }
            if (this.txtRecebeInfoCOM == null)
            {
                return;
            }

            try
            {
                this.txtRecebeInfoCOM.TextChanged += TxtRecebeInfoCOM_TextChanged_DispDisp;
                // Monitor COM independente do parse do grid. Dois handlers no mesmo TextChanged sao seguros.
                this.txtRecebeInfoCOM.TextChanged += TxtRecebeInfoCOM_TextChanged_MonitorCOM;
                _hooksDispDispRegistrados = true;
            }
            catch (Exception)
            {
                // Se falhar, tenta novamente na proxima ativacao.
            }
        }

        /// <summary>
        /// Handler dedicado: atualiza _ultimoDadoCOMUtc sempre que chegar dado na porta.
        /// Independe do parse do grid - usa pra detectar cabo desconectado/inativo.
        /// </summary>
        private void TxtRecebeInfoCOM_TextChanged_MonitorCOM(object sender, EventArgs e)
        {
            _ultimoDadoCOMUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Timer que verifica saude da porta COM a cada 2s.
        /// Quando detecta cabo desconectado (porta sem leitura ha mais que LIMITE_INATIVIDADE_COM_MS)
        /// OU porta fechada de sistema, dispara redeteccao automatica.
        /// </summary>
        private void IniciarTimerMonitorCOM()
        {
            if (_timerMonitorCOM != null)
            {
                return;
            }
            _ultimoDadoCOMUtc = DateTime.UtcNow;
            _timerMonitorCOM = new Timer();
            _timerMonitorCOM.Interval = TIMER_MONITOR_COM_INTERVALO_MS;
            _timerMonitorCOM.Tick += TimerMonitorCOM_Tick;
            _timerMonitorCOM.Start();
        }

        /// <summary>
        /// Para o timer de monitoramento ao fechar o form.
        /// </summary>
        private void PararTimerMonitorCOM()
        {
            if (_timerMonitorCOM == null)
            {
                return;
            }
            try
            {
                _timerMonitorCOM.Stop();
                _timerMonitorCOM.Tick -= TimerMonitorCOM_Tick;
                _timerMonitorCOM.Dispose();
            }
            catch (Exception)
            {
                // Nunca quebra o form.
            }
            finally
            {
                _timerMonitorCOM = null;
            }
        }

        /// <summary>
        /// Tick - verifica se a porta ativa (ou, sem ela, alguma candidata) esta saudavel.
        /// Se nao estiver (sem porta, porta fechada OU inatividade alem do limite), dispara IniciarDeteccaoPortaCOM().
        /// Caso contrario, verifica portas ligadas/desligadas.
        /// </summary>
        private void TimerMonitorCOM_Tick(object sender, EventArgs e)
        {
            if (_redetectandoCOM)
            {
                return;
            }
            if (AberturaCOMEmAndamento())
            {
                return;
            }

            try
            {
                bool precisaRedetectar = false;
                string motivo = string.Empty;

                // Sem porta ativa, falha SOMENTE se TODAS as candidatas estiverem fechadas.
                lock (_lockPortaCOM)
                {
                    if (_portaCOMAtiva == null)
                    {
                        if (_portasCOMCandidatas == null || _portasCOMCandidatas.Count == 0)
                        {
                            precisaRedetectar = true;
                            motivo = "sem portas candidatas";
                        }
                        else
                        {
                            bool algumaAberta = false;
                            foreach (SerialPort candidato in _portasCOMCandidatas)
                            {
                                if (candidato != null && candidato.IsOpen)
                                {
                                    algumaAberta = true;
                                    break;
                                }
                            }
                            if (!algumaAberta)
                            {
                                precisaRedetectar = true;
                                motivo = "todas candidatas fechadas";
                            }
                        }
                    }
                    else
                    {
                        bool abertaAtiva = false;
                        try
                        {
                            abertaAtiva = _portaCOMAtiva.IsOpen;
                        }
                        catch
                        {
                            abertaAtiva = false;
                        }

                        if (!abertaAtiva)
                        {
                            precisaRedetectar = true;
                            motivo = "porta ativa nao esta mais aberta";
                        }
                        else if ((DateTime.UtcNow - _ultimoDadoCOMUtc).TotalMilliseconds > LIMITE_INATIVIDADE_COM_MS)
                        {
                            // Porta aberta mas inativa.
                            precisaRedetectar = true;
                            motivo = "inatividade > " + LIMITE_INATIVIDADE_COM_MS + " ms";
                        }
                    }
                }

                if (precisaRedetectar)
                {
                    _redetectandoCOM = true;
                    try
                    {
                        AnexarTextoRecebido("[INFO] Reconectando portas COM (" + motivo + ")..." + Environment.NewLine);
                        IniciarDeteccaoPortaCOM();
                        // Apos redeteccao, reseta o relogio de inatividade pra dar tempo da nova porta receber dados.
                        _ultimoDadoCOMUtc = DateTime.UtcNow;
                    }
                    finally
                    {
                        _redetectandoCOM = false;
                    }
                }

                // Sem redeteccao total, verifica as candidatas e marca receptores Ligados/Desligados.
                if (!precisaRedetectar)
                {
                    VerificarPortasLigadasDesligadasCOM();
                }
            }
            catch (Exception)
            {
                _redetectandoCOM = false;
            }
        }

        /// <summary>
        /// Garante que colunas do grid estejam criadas (device_id, apelido, porta_serial,
        /// rssi_dbm, snr_db). Chamado do OnShown, de TxtRecebeInfoCOM_TextChanged_DispDisp e de
        /// AdicionarOuAtualizarLinhaDispDisp pra ser resiliente.
        /// </summary>
        private void ConfigurarColunasDispDispSeNecessario()
        {
            if (_colunasDispDispConfiguradas)
            {
                return;
            }
            if (this.dgvDispositivosDisponiveis == null)
            {
                return;
            }

            try
            {
                if (this.dgvDispositivosDisponiveis.Columns.Count == 0)
                {
                    this.dgvDispositivosDisponiveis.AllowUserToAddRows = false;
                    this.dgvDispositivosDisponiveis.AllowUserToDeleteRows = false;
                    this.dgvDispositivosDisponiveis.ReadOnly = true;
                    this.dgvDispositivosDisponiveis.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                    AdicionarColunaDispDisp(ColunaDeviceIdConectaIdDevice, LanguageManager.T("device_id"));
                    AdicionarColunaDispDisp("apelido", LanguageManager.T("Apelido"));
                    AdicionarColunaDispDisp("porta_serial", LanguageManager.T("porta_serial"));
                    AdicionarColunaDispDisp("rssi_dbm", LanguageManager.T("rssi_dbm"));
                    AdicionarColunaDispDisp("snr_db", LanguageManager.T("snr_db"));

                    AjustarLargurasColunasDispDisp();
                    ConfigurarColunasReceptorDispDisp();
                }
                _colunasDispDispConfiguradas = true;
            }
            catch (Exception)
            {
                // Diagnostico/colunas nunca pode quebrar o form.
            }
        }

        /// <summary>
        /// Helper local pra adicionar coluna somente leitura ao grid.
        /// </summary>
        private void AdicionarColunaDispDisp(string nome, string cabecalho)
        {
            DataGridViewTextBoxColumn coluna = new DataGridViewTextBoxColumn();
            coluna.Name = nome;
            coluna.HeaderText = cabecalho;
            coluna.ReadOnly = true;
            this.dgvDispositivosDisponiveis.Columns.Add(coluna);
        }

        /// <summary>
        /// Ajusta larguras das colunas do grid.
        /// </summary>
        private void AjustarLargurasColunasDispDisp()
        {
            AumentarLarguraColunaDispDisp(ColunaDeviceIdConectaIdDevice, 1.5);
            AumentarLarguraColunaDispDisp("apelido", 2.1);
            AumentarLarguraColunaDispDisp("porta_serial", 1.4);
            AumentarLarguraColunaDispDisp("rssi_dbm", 1.4);
            AumentarLarguraColunaDispDisp("snr_db", 1.4);
        }

        /// <summary>
        /// Multiplica a largura da coluna pelo fator informado.
        /// </summary>
        private void AumentarLarguraColunaDispDisp(string nomeColuna, double fator)
        {
            DataGridViewColumn coluna = this.dgvDispositivosDisponiveis.Columns[nomeColuna];
            if (coluna == null)
            {
                return;
            }
            coluna.Width = (int)Math.Round(coluna.Width * fator, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Handler TextChanged do txtRecebeInfoCOM.
        /// Concatena o fragmento novo no buffer interno e tenta extrair JSONs completos com contagem
        /// de chaves balanceadas (pra nao depender de '}' vir na mesma chamada TextChanged).
        /// </summary>
        private void TxtRecebeInfoCOM_TextChanged_DispDisp(object sender, EventArgs e)
        {
            try
            {
                // Garante que o grid tem colunas mesmo se a aba foi aberta sem antes clicar em Detectar.
                ConfigurarColunasDispDispSeNecessario();

                string textoAtual = (this.txtRecebeInfoCOM == null) ? string.Empty : (this.txtRecebeInfoCOM.Text ?? string.Empty);

                // Descobre o fragmento NOVO (apenas o que chegou desde o ultimo TextChanged).
                string fragmento;
                if (textoAtual.Length >= _ultimoTextoCOMProcessado.Length && textoAtual.StartsWith(_ultimoTextoCOMProcessado, StringComparison.Ordinal))
                {
                    fragmento = textoAtual.Substring(_ultimoTextoCOMProcessado.Length);
                }
                else
                {
                    // txtRecebeInfoCOM foi limpo ou alterado de forma externa: reseta pra evitar reprocessar.
                    fragmento = textoAtual;
                    lock (_lockBufferJsonDispDisp)
                    {
                        _bufferJsonDispDisp.Clear();
                    }
                }
                _ultimoTextoCOMProcessado = textoAtual;

                if (string.IsNullOrEmpty(fragmento))
                {
                    return;
                }

                ProcessarFragmentoJsonDispDisp(fragmento);
            }
            catch (Exception)
            {
                // Nunca quebrar o TextChanged do Console Operacional por causa do parse.
            }
        }

        /// <summary>
        /// Processa fragmento recebido da COM extraindo JSONs.
        /// Acumula no buffer (pode chegar fragmentado entre varias chamadas TextChanged).
        /// Cada JSON completo tambem passa por GuardarLeiturasDasEntradas4X.
        /// </summary>
        private void ProcessarFragmentoJsonDispDisp(string fragmento)
        {
            if (string.IsNullOrEmpty(fragmento))
            {
                return;
            }

            try
            {
                List<string> jsonsCompletos = new List<string>();

                lock (_lockBufferJsonDispDisp)
                {
                    _bufferJsonDispDisp.Append(fragmento);

                    // Proteção contra buffer runaway: se ficar muito grande e sem chaves válidas, descarta o lixo antigo.
                    if (_bufferJsonDispDisp.Length > 32768)
                    {
                        string conteudo = _bufferJsonDispDisp.ToString();
                        int ultimaAbertura = conteudo.LastIndexOf('{');
                        _bufferJsonDispDisp.Clear();
                        if (ultimaAbertura >= 0)
                        {
                            _bufferJsonDispDisp.Append(conteudo.Substring(ultimaAbertura));
                        }
                    }

                    ExtrairJsonsBalanceadosDispDisp(_bufferJsonDispDisp, jsonsCompletos);
                }

                foreach (string jsonCompleto in jsonsCompletos)
                {
                    DispositivoDisponivelInfo info = ExtrairCamposJsonDispositivoDispDisp(jsonCompleto);
                    GuardarLeiturasDasEntradas4X(jsonCompleto);
                    // So entra no grid JSON com device_id e pulso completo
                    // (device_id + rssi_dbm + snr_db) - JSONs de aviso/erro nao contaminam o grid.
                    if (info != null && !string.IsNullOrWhiteSpace(info.DeviceId) && EhJsonCompletoDispDisp(info))
                    {
                        // Porta no formato "COM " + numero.
                        info.PortaSerial = ObterPortaSerialAtivaFormatadaDispDisp();
                        AdicionarOuAtualizarLinhaDispDisp(info);
                    }
                }
            }
            catch (Exception)
            {
                // Parse nunca bloqueia - proximo fragmento tenta de novo.
            }
        }

        /// <summary>
        /// Extrai em fatias balanceadas todos os JSONs completos do buffer
        /// (pode acumular varios pendurados). Objetos nao fechados ficam no buffer pra proxima chamada.
        /// </summary>
        private void ExtrairJsonsBalanceadosDispDisp(StringBuilder buffer, List<string> jsonsCompletos)
        {
            if (buffer == null || buffer.Length == 0)
            {
                return;
            }

            string conteudo = buffer.ToString();
            int posicao = 0;
            int ultimoCorteValido = 0;

            while (posicao < conteudo.Length)
            {
                int iniJson = conteudo.IndexOf('{', posicao);
                if (iniJson < 0)
                {
                    break;
                }

                int profundidade = 0;
                int fim = -1;
                bool dentroDeString = false;
                bool escape = false;

                for (int i = iniJson; i < conteudo.Length; i++)
                {
                    char c = conteudo[i];

                    if (escape)
                    {
                        escape = false;
                        continue;
                    }
                    if (c == '\\')
                    {
                        escape = true;
                        continue;
                    }
                    if (c == '"')
                    {
                        dentroDeString = !dentroDeString;
                        continue;
                    }
                    if (dentroDeString)
                    {
                        continue;
                    }

                    if (c == '{')
                    {
                        profundidade++;
                        continue;
                    }
                    if (c == '}')
                    {
                        profundidade--;
                        if (profundidade == 0)
                        {
                            fim = i;
                            break;
                        }
                    }
                }

                if (fim < 0)
                {
                    break;
                }

                string jsonCompleto = conteudo.Substring(iniJson, fim - iniJson + 1);
                jsonsCompletos.Add(jsonCompleto);
                posicao = fim + 1;
                ultimoCorteValido = posicao;
            }

            if (ultimoCorteValido > 0)
            {
                buffer.Remove(0, ultimoCorteValido);
            }
        }

        /// <summary>
        /// Extrai os campos de interesse do JSON via regex.
        /// Campos opcionais: suportam valor num ou string.
        /// Intervalo de envio e controlado pelo gateway.
        /// Se o JSON trouxer o campo intervalo_desde_envio_anterior_ms, ele e a verdade da cadencia visual/expiracao.
        /// </summary>
        private DispositivoDisponivelInfo ExtrairCamposJsonDispositivoDispDisp(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            try
            {
                DispositivoDisponivelInfo info = new DispositivoDisponivelInfo();
                info.DeviceId = ExtrairValorCampoJsonDispDisp(json, ColunaDeviceIdConectaIdDevice);
                info.Apelido = ExtrairValorCampoJsonDispDisp(json, "apelido");
                info.RssiDbm = ExtrairValorCampoJsonDispDisp(json, "rssi_dbm");
                info.SnrDb = ExtrairValorCampoJsonDispDisp(json, "snr_db");
                // TRES camadas de fallback pra intervalo:
                //   1) campo oficial do gateway (caminho feliz)
                //   2) campo legado (intervalo_medido_ms)
                //   3) NULL (fallback observado por tempo de chegada fica em AtualizarEstadoPresencaDispDisp)
                string campoIntervalo = ExtrairValorCampoJsonDispDisp(json, "intervalo_desde_envio_anterior_ms");
                if (!string.IsNullOrWhiteSpace(campoIntervalo))
                {
                    string textoIntervalo = campoIntervalo.Replace(',', '.');
                    long intervaloInteiro;
                    if (long.TryParse(textoIntervalo, NumberStyles.Integer, CultureInfo.InvariantCulture, out intervaloInteiro))
                    {
                        info.IntervaloMs = intervaloInteiro;
                    }
                    else
                    {
                        double intervaloDecimal;
                        if (double.TryParse(textoIntervalo, NumberStyles.Float, CultureInfo.InvariantCulture, out intervaloDecimal))
                        {
                            info.IntervaloMs = (long)intervaloDecimal;
                        }
                    }
                }
                if (!info.IntervaloMs.HasValue)
                {
                    info.IntervaloMs = LerIntervaloJsonDispDisp(json, CHAVE_INTERVALO_MEDIDO_GATEWAY_DISP_DISP);
                }

                // Exige ao menos device_id OU algum dos 3 campos - se trouxer so lixo, descarta.
                if (string.IsNullOrWhiteSpace(info.DeviceId) &&
                    string.IsNullOrWhiteSpace(info.Apelido) &&
                    string.IsNullOrWhiteSpace(info.RssiDbm) &&
                    string.IsNullOrWhiteSpace(info.SnrDb))
                {
                    return null;
                }
                return info;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Le um campo de milissegundos enviado pelo dispositivo/gateway.
        /// Aceita valor numerico e texto com ponto ou virgula decimal.
        /// </summary>
        private long? LerIntervaloJsonDispDisp(string json, string nomeCampo)
        {
            string valor = ExtrairValorCampoJsonDispDisp(json, nomeCampo);
            if (string.IsNullOrWhiteSpace(valor))
            {
                return null;
            }

            string texto = valor.Replace(',', '.');
            long inteiro;
            if (long.TryParse(texto, NumberStyles.Integer, CultureInfo.InvariantCulture, out inteiro))
            {
                return inteiro > 0 ? inteiro : (long?)null;
            }

            double decimalMs;
            if (double.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalMs) && decimalMs >= 1.0)
            {
                return (long)decimalMs;
            }
            return null;
        }

        /// <summary>
        /// Le valor do campo via regex
        /// ("device_id" isolado). Captura tanto string quoted quanto numero
        /// simples, retornando o texto bruto (sem aspas).
        /// </summary>
        private string ExtrairValorCampoJsonDispDisp(string json, string nomeCampo)
        {
            if (string.IsNullOrEmpty(json) || string.IsNullOrEmpty(nomeCampo))
            {
                return null;
            }

            string escapedNome = Regex.Escape(nomeCampo);
            string padrao = "\"" + escapedNome + "\"" + "\\s*:\\s*" + "(\"(?<valTexto>(?:\\\\.|[^\"\\\\])*)\"|(?<valNum>-?\\d+(?:\\.\\d+)?))";

            Match match = Regex.Match(json, padrao);
            if (!match.Success)
            {
                return null;
            }

            if (match.Groups["valNum"].Success && match.Groups["valNum"].Length > 0)
            {
                return match.Groups["valNum"].Value;
            }
            return match.Groups["valTexto"].Value;
        }

        /// <summary>
        /// Insere nova linha ou atualiza existente
        /// no dgvDispositivosDisponiveis - chave primaria = device_id em string
        /// (irrelevante se numerico ou alfanumerico).
        /// </summary>
        private void AdicionarOuAtualizarLinhaDispDisp(DispositivoDisponivelInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (dgvDispositivosDisponiveis == null)
            {
                return;
            }

            try
            {
                if (dgvDispositivosDisponiveis.IsDisposed)
                {
                    return;
                }
                if (dgvDispositivosDisponiveis.InvokeRequired)
                {
                    dgvDispositivosDisponiveis.BeginInvoke(new Action<DispositivoDisponivelInfo>(AdicionarOuAtualizarLinhaDispDisp), info);
                    return;
                }

                // Garante colunas mesmo se o caminho de entrada foi outro.
                ConfigurarColunasDispDispSeNecessario();
                // Atualiza estado de presenca antes de mexer no grid -
                // se JSON chegou, device esta vivo.
                AtualizarEstadoPresencaDispDisp(info);

                int indiceLinha = LocalizarLinhaPorDeviceIdDispDisp(info.DeviceId);
                if (indiceLinha >= 0)
                {
                    DataGridViewRow linha = dgvDispositivosDisponiveis.Rows[indiceLinha];
                    linha.Cells[ColunaDeviceIdConectaIdDevice].Value = info.DeviceId;
                    linha.Cells["apelido"].Value = info.Apelido;
                    if (dgvDispositivosDisponiveis.Columns.Contains("porta_serial"))
                    {
                        linha.Cells["porta_serial"].Value = info.PortaSerial;
                    }
                    linha.Cells["rssi_dbm"].Value = info.RssiDbm;
                    linha.Cells["snr_db"].Value = info.SnrDb;
                }
                else
                {
                    dgvDispositivosDisponiveis.Rows.Add(new object[] { info.DeviceId, info.Apelido, info.PortaSerial, info.RssiDbm, info.SnrDb });
                }

                // APOS adicionar/atualizar, reseta as cores de aviso da linha e atualiza o receptor.
                ResetCoresLinhaDispDisp(info.DeviceId);
                AtualizarReceptorLinhaDispDisp(info.DeviceId);
            }
            catch (Exception)
            {
                // Parse nunca bloqueia o Console Operacional.
            }
        }

        /// <summary>
        /// Atualiza o estado de presenca do device_id - chamado quando JSON chega.
        /// Usa o intervalo enviado pelo emissor; sem ele, usa o intervalo observado entre chegadas.
        /// </summary>
        private void AtualizarEstadoPresencaDispDisp(DispositivoDisponivelInfo info)
        {
            if (info == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(info.DeviceId))
            {
                return;
            }
            try
            {
                lock (_lockEstadoDispDisp)
                {
                    EstadoDispositivoDispDisp estado;
                    bool estadoJaExistia = true;
                    if (!_estadoDispositivosDispDisp.TryGetValue(info.DeviceId, out estado) || estado == null)
                    {
                        estado = new EstadoDispositivoDispDisp();
                        _estadoDispositivosDispDisp[info.DeviceId] = estado;
                        estadoJaExistia = false;
                    }
                    DateTime agora = DateTime.UtcNow;
                    DateTime anteriorLastSeenUtc = estado.LastSeenUtc;
                    estado.LastSeenUtc = agora;
                    if (info.IntervaloMs.HasValue && info.IntervaloMs.Value > 0)
                    {
                        estado.IntervaloMs = info.IntervaloMs.Value;
                    }
                    else if (estadoJaExistia)
                    {
                        long intervaloObservado = (long)(agora - anteriorLastSeenUtc).TotalMilliseconds;
                        if (intervaloObservado >= INTERVALO_MEDIDO_MINIMO_DISP_DISP_MS)
                        {
                            estado.IntervaloMs = intervaloObservado;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Atualizar estado nunca quebra o parse.
            }
        }

        /// <summary>
        /// Localiza linha do grid pelo device_id (string - sem cast numerico).
        /// Retorna -1 se nao existir (caller decide adicionar ou ignorar).
        /// </summary>
        private int LocalizarLinhaPorDeviceIdDispDisp(string deviceId)
        {
            if (string.IsNullOrEmpty(deviceId))
            {
                return -1;
            }
            if (dgvDispositivosDisponiveis == null)
            {
                return -1;
            }
            if (!dgvDispositivosDisponiveis.Columns.Contains(ColunaDeviceIdConectaIdDevice))
            {
                return -1;
            }

            for (int i = 0; i < dgvDispositivosDisponiveis.Rows.Count; i++)
            {
                DataGridViewRow linha = dgvDispositivosDisponiveis.Rows[i];
                if (linha.IsNewRow)
                {
                    continue;
                }
                object val = linha.Cells[ColunaDeviceIdConectaIdDevice].Value;
                if (val != null && val.ToString() == deviceId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Porta serial no formato "COM " + digitos extraidos do nome da porta.
        /// Ex.: porta "COM3" vira "COM 3" (com espaco). Retorna "" se nao houver porta ativa.
        /// </summary>
        private string ObterPortaSerialAtivaFormatadaDispDisp()
        {
            try
            {
                string portName = null;
                lock (_lockPortaCOM)
                {
                    if (_portaCOMAtiva != null)
                    {
                        portName = _portaCOMAtiva.PortName;
                    }
                }
                if (string.IsNullOrWhiteSpace(portName))
                {
                    return string.Empty;
                }

                StringBuilder numero = new StringBuilder();
                foreach (char c in portName)
                {
                    if (char.IsDigit(c))
                    {
                        numero.Append(c);
                    }
                }

                if (numero.Length == 0)
                {
                    return portName; // porta sem digito no nome (raro) - usa o proprio nome
                }
                return "COM " + numero.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 09-10-2026: so considera PULSO COMPLETO o JSON que traz device_id E rssi_dbm E snr_db nao vazios.
        /// Avisos (ex.: {"device_id":"1","Aviso de Sensor desligado":...}) nao trazem rssi_dbm/snr_db e ficam de fora.
        /// </summary>
        private bool EhJsonCompletoDispDisp(DispositivoDisponivelInfo info)
        {
            if (info == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(info.DeviceId))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(info.RssiDbm))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(info.SnrDb))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Registra o hook do botao de envio de comando serial assim que o handle do form e criado.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            try
            {
                GarantirHookEnvioComandoSerial();
            }
            catch (Exception)
            {
                // Hook nunca pode quebrar o form.
            }
        }

        /// <summary>
        /// Registra o Click do btnEnviaComandoSerial SOMENTE uma vez.
        /// </summary>
        private void GarantirHookEnvioComandoSerial()
        {
            if (_hookEnvioComandoSerialRegistrado)
            {
                return;
            }
            if (this.btnEnviaComandoSerial == null)
            {
                return;
            }

            try
            {
                this.btnEnviaComandoSerial.Click += BtnEnviaComandoSerial_Click;
                _hookEnvioComandoSerialRegistrado = true;
            }
            catch (Exception)
            {
                // Se falhar, tenta novamente na proxima ativacao.
            }
        }

        /// <summary>
        /// Envia o texto digitado em txtComandoSerial pela porta COM ativa, ecoa na interface e limpa o campo.
        /// </summary>
        private void BtnEnviaComandoSerial_Click(object sender, EventArgs e)
        {
            try
            {
                if (!ValidarEnvioComandoSerial())
                {
                    return;
                }

                string textoUsuario = txtComandoSerial.Text;
                string payload = MontarPayloadComandoSerial(textoUsuario);
                if (!EnviarComandoSerialPortaAtiva(payload))
                {
                    return;
                }

                EcoarComandoEnviadoNaInterface(payload);
                LimparCampoComandoSerial();
            }
            catch (Exception ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao enviar comando");
            }
        }

        /// <summary>
        /// Confere serial livre, comando preenchido, dispositivo selecionado no grid e porta ativa aberta.
        /// </summary>
        private bool ValidarEnvioComandoSerial()
        {
            if (!SerialLivreParaComando())
            {
                return false;
            }

            if (txtComandoSerial == null || string.IsNullOrWhiteSpace(txtComandoSerial.Text))
            {
                MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                if (txtComandoSerial != null)
                {
                    txtComandoSerial.Focus();
                }
                return false;
            }

            if (dgvDispositivosDisponiveis == null || dgvDispositivosDisponiveis.SelectedRows == null || dgvDispositivosDisponiveis.SelectedRows.Count == 0)
            {
                MessageBox.Show(LanguageManager.T("mb_e55747f79a"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            bool portaAberta = false;
            lock (_lockPortaCOM)
            {
                if (_portaCOMAtiva != null)
                {
                    try
                    {
                        portaAberta = _portaCOMAtiva.IsOpen;
                    }
                    catch
                    {
                        portaAberta = false;
                    }
                }
            }

            if (!portaAberta)
            {
                MessageBox.Show(LanguageManager.T("mb_9822eeac01"), gv.GlobalVariables.g_TextoGeralMensagem, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Monta o payload enviado pela serial - hoje o proprio texto digitado.
        /// </summary>
        private string MontarPayloadComandoSerial(string textoUsuario)
        {
            return textoUsuario ?? string.Empty;
        }
    }
}
