using System;
using System.IO;
using Velopack.Logging;

namespace LANLENOR.Class
{
    /// <summary>
    /// Log em arquivo do updater (atualizacao.log) com rotacao por tamanho:
    /// ao passar de 1 MB o arquivo atual vira .log.1 e os demais sobem de 1
    /// ate 4; o mais antigo (.log.4) e removido. Mantido como IVelopackLogger
    /// para ser plugado em UpdateOptions.Logger - assim toda a chamada nativa
    /// do Velopack cai no mesmo arquivo.
    /// </summary>
    public sealed class AtualizacaoLog : IVelopackLogger
    {
        /// <summary>
        /// 1048576 bytes is 1 MB.
        /// </summary>
        private const long TamanhoMaximoBytes = 1048576; // 1 MB
        private const int QuantidadeMaximaArquivos = 5;

        /// <summary>
        /// This single instance is meant for UpdateOptions.Logger. The static Registrar methods
        /// write to the same file without it.
        /// </summary>
        public static readonly AtualizacaoLog Instancia = new AtualizacaoLog();

        /// <summary>
        /// Chamada do IVelopackLogger: roteia o texto da biblioteca nativa
        /// para o mesmo arquivo (atualizacao.log) com o nivel original traduzido.
        /// </summary>
        public void Log(VelopackLogLevel logLevel, string message, Exception exception)
        {
            Escrever(logLevel.ToString().ToUpperInvariant(), message, exception);
        }

        /// <summary>Registra informacao do updater em atualizacao.log.</summary>
        public static void Registrar(string mensagem)
        {
            Escrever("INFORMATION", mensagem, null);
        }

        /// <summary>Registra erro do updater com detalhe da excecao visivel no log.</summary>
        public static void Registrar(string mensagem, Exception excecao)
        {
            Escrever("ERROR", mensagem, excecao);
        }

        private static void Escrever(string nivel, string mensagem, Exception excecao)
        {
            try
            {
                string linha = string.Format(
                    "[{0:yyyy-MM-dd HH:mm:ss}] nivel={1} msg=\"{2}\"",
                    DateTime.Now, nivel, mensagem ?? string.Empty);
                if (excecao != null)
                {
                    // Only the exception's type name and message are written, never the stack
                    // trace.
                    linha += string.Format(" excecao=\"{0}: {1}\"", excecao.GetType().Name, excecao.Message);
                }

                string pasta = AtualizacaoAmbiente.PastaLog;
                string arquivo = Path.Combine(pasta, "atualizacao.log");
                // The lock is per process; it serializes rotation and append only among threads of
                // this process.
                lock (_lockArquivo)
                {
                    Directory.CreateDirectory(pasta);
                    // Size is checked before appending, so the file may exceed 1 MB by the last
                    // line written.
                    RotacionarSeNecessario(arquivo);
                    File.AppendAllText(arquivo, linha + Environment.NewLine);
                }
            }
            catch
            {
                // Log nunca pode quebrar o updater nem o sistema.
            }
        }

        private static void RotacionarSeNecessario(string arquivo)
        {
            try
            {
                if (!File.Exists(arquivo))
                {
                    return;
                }
                if (new FileInfo(arquivo).Length < TamanhoMaximoBytes)
                {
                    return;
                }
                // Apaga o mais antigo e sobe os demais (.log.3 vira .log.4, etc).
                string maisAntigo = arquivo + "." + (QuantidadeMaximaArquivos - 1).ToString();
                // With QuantidadeMaximaArquivos at 5, the oldest file is .log.4: the current file
                // plus .log.1 to .log.4.
                if (File.Exists(maisAntigo))
                {
                    File.Delete(maisAntigo);
                }
                // Files move from the highest index down (.3 to .4, then .2 to .3, then .1 to .2),
                // so no target already exists when a file is moved.
                for (int i = QuantidadeMaximaArquivos - 2; i >= 1; i--)
                {
                    string origem = arquivo + "." + i.ToString();
                    if (File.Exists(origem))
                    {
                        string destino = arquivo + "." + (i + 1).ToString();
                        File.Move(origem, destino);
                    }
                }
                // If rotation fails partway, it stops, and the append still goes to the current
                // file.
                File.Move(arquivo, arquivo + ".1");
            }
            catch
            {
                // Falha de rotacao segue sem lancar.
            }
        }

        private static readonly object _lockArquivo = new object();
    }
}
