using System;
using System.IO;

namespace LANLENOR.Class
{
    /// <summary>
    /// Identificador local ANÔNIMO desta instalação. O ID nasce e fica somente
    /// nesta máquina, no arquivo 'instalacao.id' na RaizEstadoLocal, criado
    /// com um UUID onde não existir.
    /// </summary>
    public static class AtualizacaoInstalacaoId
    {
        private const string NomeArquivo = "instalacao.id";

        /// <summary>
        /// Devolve o ID desta instalação, criando o arquivo na primeira
        /// execução. Nunca lança para o chamador: qualquer falha gera log e
        /// devolve null.
        /// </summary>
        public static string Obter()
        {
            lock (_lock)
            {
                // Only a valid ID is cached, so after a failure each call retries the file.
                if (_cache != null)
                {
                    return _cache;
                }
                try
                {
                    string pasta = AtualizacaoAmbiente.RaizEstadoLocal;
                    string caminho = Path.Combine(pasta, NomeArquivo);
                    if (File.Exists(caminho))
                    {
                        _cache = LerValido(caminho);
                        if (_cache != null)
                        {
                            return _cache;
                        }
                    }
                    Directory.CreateDirectory(pasta);
                    string novoId = Guid.NewGuid().ToString("D");
                    // The ID is written to a uniquely named temp file and then moved, so another
                    // process never reads a half-written ID.
                    string temporario = Path.Combine(
                        pasta,
                        NomeArquivo + "." + Guid.NewGuid().ToString("N") + ".tmp");
                    File.WriteAllText(temporario, novoId);
                    try
                    {
                        // File.Move does not overwrite, so an ID already on disk wins over this
                        // one.
                        File.Move(temporario, caminho);
                        _cache = novoId;
                        AtualizacaoLog.Registrar("instalacao.id criado");
                    }
                    catch (IOException)
                    {
                        // Outro processo criou o arquivo entre o NOT exists e o Move:
                        // lê o que ficou no disco e apaga o temporário que sobrou.
                        TentarApagar(temporario);
                        // If the file left on disk is still not a valid GUID, _cache stays null
                        // and null is returned; the next call tries again.
                        _cache = LerValido(caminho);
                    }
                    return _cache;
                }
                catch (Exception ex)
                {
                    AtualizacaoLog.Registrar("falha ao obter instalacao.id", ex);
                    return null;
                }
            }
        }

        private static string LerValido(string caminho)
        {
            try
            {
                string conteudo = File.ReadAllText(caminho).Trim();
                Guid guid;
                // Any format accepted by Guid.TryParse passes, and the trimmed text is returned as
                // written.
                if (Guid.TryParse(conteudo, out guid))
                {
                    return conteudo;
                }
                AtualizacaoLog.Registrar("instalacao.id com conteudo invalido; sera regravado");
                return null;
            }
            catch (Exception ex)
            {
                AtualizacaoLog.Registrar("falha ao ler instalacao.id", ex);
                return null;
            }
        }

        private static void TentarApagar(string caminho)
        {
            try
            {
                if (File.Exists(caminho))
                {
                    File.Delete(caminho);
                }
            }
            catch
            {
            }
        }

        private static readonly object _lock = new object();
        private static string _cache = null;
    }
}
