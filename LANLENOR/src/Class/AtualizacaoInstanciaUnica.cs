using System;
using System.Diagnostics;
using System.Threading;

namespace LANLENOR.Class
{
    /// <summary>
    /// Detecta outros processos do SIA-ERP nesta instalacao e outras janelas
    /// do SIA, e espera a instalacao ficar livre apos o fechamento.
    /// </summary>
    public static class AtualizacaoInstanciaUnica
    {
        /// <summary>
        /// True enquanto houver outro processo desta mesma instalacao.
        /// Compara o caminho COMPLETO do executavel de cada processo com a
        /// raiz da instalacao, nunca o nome do programa, e ignora este
        /// processo pela Id. Na duvida, retorna true (adiar).
        /// </summary>
        public static bool ExisteOutroProcessoNaInstalacao()
        {
            string instalacao;
            try
            {
                // RaizEstadoLocal serves as the installation root. If it cannot be resolved, the
                // update is deferred.
                instalacao = System.IO.Path.GetFullPath(AtualizacaoAmbiente.RaizEstadoLocal);
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("nao foi possivel resolver a raiz de instalacao; adiando", ex);
                return true;
            }

            Process atual = null;
            Process[] todos = null;
            try
            {
                atual = Process.GetCurrentProcess();
                todos = Process.GetProcesses();
                for (int i = 0; i < todos.Length; i++)
                {
                    Process p = todos[i];
                    try
                    {
                        // This process is skipped by Id, so the caller itself never counts as
                        // another instance.
                        if (p.Id == atual.Id)
                        {
                            continue;
                        }
                        string caminho = CaminhoDoExecutavel(p);
                        if (string.IsNullOrEmpty(caminho))
                        {
                            // Outro usuario ou processo de sistema: nao bloqueia a
                            // manutencao deste usuario.
                            continue;
                        }
                        // This is a case-insensitive prefix match on the full executable path, so
                        // any executable under the root counts as a process of this installation.
                        if (caminho.StartsWith(instalacao, StringComparison.OrdinalIgnoreCase))
                        {
                            AtualizacaoLog.Registrar(string.Format(
                                "processo ativo na instalacao: {0} (pid {1})", p.ProcessName, p.Id));
                            return true;
                        }
                    }
                    catch
                    {
                        // Processo sem permissao de consulta: continua a varredura sem bloquear.
                    }
                }
                // Reaching here means no process under the root was found among those whose path
                // could be read.
                return false;
            }
            catch (Exception ex)
            {
                // Leitura incerta nao autoriza aplicar sobre um SIA que pode estar aberto.
                AtualizacaoLog.Registrar("falha ao varrer processos; adiando por seguranca", ex);
                return true;
            }
            finally
            {
                // Every Process returned is disposed to release its handle, including those that
                // were skipped or threw.
                if (todos != null)
                {
                    for (int i = 0; i < todos.Length; i++)
                    {
                        try { todos[i].Dispose(); }
                        catch { }
                    }
                }
                if (atual != null)
                {
                    try { atual.Dispose(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// True quando ja existe outro processo do SIA (mesmo nome de
        /// processo e Id diferente).
        /// </summary>
        public static bool ExisteOutraJanelaDoSia()
        {
            Process atual = null;
            Process[] mesmos = null;
            try
            {
                atual = Process.GetCurrentProcess();
                // Processes are matched by name only, so a copy run from another folder also
                // counts.
                mesmos = Process.GetProcessesByName(atual.ProcessName);
                for (int i = 0; i < mesmos.Length; i++)
                {
                    if (mesmos[i].Id != atual.Id)
                    {
                        AtualizacaoLog.Registrar(string.Format(
                            "outra janela do SIA aberta: pid {0}", mesmos[i].Id));
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao procurar outra janela do SIA", ex);
                // Unlike the installation scan, a failure here returns false and does not report
                // another window.
                return false;
            }
            finally
            {
                if (mesmos != null)
                {
                    for (int i = 0; i < mesmos.Length; i++)
                    {
                        try { mesmos[i].Dispose(); }
                        catch { }
                    }
                }
                if (atual != null)
                {
                    try { atual.Dispose(); }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Espera a instalacao ficar livre, fazendo polling no mesmo
        /// criterio de ExisteOutroProcessoNaInstalacao. Retorna true se liberou,
        /// false se esgotou o tempo.
        /// </summary>
        public static bool AguardarLiberacaoDaInstalacao(int timeoutMs)
        {
            try
            {
                Stopwatch sw = Stopwatch.StartNew();
                while (true)
                {
                    // The check runs before the timeout test, so at least one scan happens even
                    // when timeoutMs is 0.
                    if (!ExisteOutroProcessoNaInstalacao())
                    {
                        AtualizacaoLog.Registrar(string.Format(
                            "instalacao livre apos {0} ms de espera", sw.ElapsedMilliseconds));
                        return true;
                    }
                    // A failed scan returns true, so errors keep this loop waiting until the
                    // timeout.
                    if (sw.ElapsedMilliseconds >= timeoutMs)
                    {
                        AtualizacaoLog.Registrar(string.Format(
                            "instalacao ainda ocupada apos {0} ms; desistindo da espera", timeoutMs));
                        return false;
                    }
                    // The loop polls every 250 ms. With 6000 ms that is about 24 scans, plus the
                    // time each scan takes.
                    Thread.Sleep(250);
                }
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao aguardar a liberacao da instalacao", ex);
                return false;
            }
        }

        private static string CaminhoDoExecutavel(Process p)
        {
            try
            {
                ProcessModule mod = p.MainModule;
                if (mod == null)
                {
                    return null;
                }
                // A null path makes the caller skip the process instead of deferring the update.
                return System.IO.Path.GetFullPath(mod.FileName);
            }
            catch
            {
                // Sem permissao para ler o modulo: ignora este processo na varredura.
                return null;
            }
        }
    }
}
