using System;
using System.Data.Common;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR.Class
{
    /// <summary>
    /// Exibe mensagens amigáveis para o usuário (sem expor SqlState/stack trace) e
    /// registra o erro técnico em log (arquivo + console). Use nos catch para que o
    /// usuário veja uma instrução clara e o comando original fique no log para o dev.
    /// </summary>
    internal static class ErroHelper
    {
        private const string TituloPadrao = "SIA";

        /// <summary>
        /// The same lock serves both writers, so INFO and error entries in one daily file never
        /// interleave inside this process.
        /// </summary>
        private static readonly object _lockLog = new object();

        /// <summary>
        /// Tradutor injetado pelo ponto de entrada do app.
        /// Recebe a chave de tradução e devolve o texto do idioma atual; quando a
        /// chave não existe, o helper usa o texto fixo de fallback.
        /// </summary>
        internal static Func<string, string> Tradutor { get; set; }

        /// <summary>Mostra uma mensagem amigável e registra o erro técnico.</summary>
        public static void Mostrar(Exception ex, string contexto = null)
        {
            EscreverLog(ex, contexto);
            MessageBox.Show(
                MensagemAmigavel(ex, contexto),
                TituloPadrao,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        /// <summary>Variante que recebe o dono da janela (form pai).</summary>
        public static void Mostrar(Exception ex, string contexto, IWin32Window owner)
        {
            EscreverLog(ex, contexto);
            MessageBox.Show(
                owner,
                MensagemAmigavel(ex, contexto),
                TituloPadrao,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Registra o erro técnico em log sem abrir nenhum popup — para falhas repetitivas
        /// (ex.: polling de dashboard) que não precisam interromper o usuário.
        /// </summary>
        public static void Registrar(Exception ex, string contexto = null)
        {
            EscreverLog(ex, contexto);
        }

        /// <summary>Registra uma mensagem informativa (sem erro) no mesmo log do sistema.</summary>
        public static void RegistrarInfo(string contexto, string mensagem)
        {
            try
            {
                // INFO and error entries share the daily file erros-yyyyMMdd.log, with the same
                // 80-dash separator after each entry.
                string linha = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] nivel=INFO contexto=\"{contexto ?? "(sem contexto)"}\" msg=\"{mensagem ?? string.Empty}\"";
                Console.WriteLine(linha);

                string pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), TituloPadrao, "logs");
                Directory.CreateDirectory(pasta);
                string arquivo = Path.Combine(pasta, $"erros-{DateTime.Now:yyyyMMdd}.log");

                string conteudo = linha + Environment.NewLine + new string('-', 80) + Environment.NewLine;
                lock (_lockLog)
                {
                    File.AppendAllText(arquivo, conteudo);
                }
            }
            catch
            {
                // Log informativo nunca pode quebrar a aplicação.
            }
        }

        /// <summary>
        /// The user text has one of three base details (connection, database or general); a company
        /// refusal replaces it, and the translated context, when given, goes in front of it.
        /// </summary>
        private static string MensagemAmigavel(Exception ex, string contexto)
        {
            string detalhe;
            if (EhErroDeConexao(ex))
            {
                detalhe = "Falha de comunicacao com o servidor. Verifique sua conexao e tente novamente.";
                detalhe = Traduzir("ErroHelper_detalhe_conexao", detalhe);
            }
            else if (ex is DbException)
            {
                detalhe = "Nao foi possivel concluir a operacao no banco de dados. Tente novamente; se o problema persistir, contate o suporte.";
                detalhe = Traduzir("ErroHelper_detalhe_banco", detalhe);
            }
            else
            {
                detalhe = "Ocorreu um erro ao processar a operacao.";
                detalhe = Traduzir("ErroHelper_detalhe_geral", detalhe);
            }

            // Se o servidor recusou por multiempresa, explica na tela
            // (o log técnico continua com a mensagem original).
            string recusa = MensagemRecusaEmpresa(ex);
            if (recusa != null)
            {
                detalhe = recusa;
            }

            if (!string.IsNullOrWhiteSpace(contexto))
            {
                // Traduz o contexto e junta o detalhe depois dele.
                string ctx = TraduzirContexto(contexto.Trim());
                // An empty translated context counts as ending in '.', so it falls to the plain
                // period branch.
                char ultimo = ctx.Length > 0 ? ctx[ctx.Length - 1] : '.';
                // Não duplica a pontuação já incluída pelo chamador, e escolhe o delimitador
                // certo ao idioma: ideográfico (。) para CJK, devanagari (।) para
                // devanágari e ponto comum (.) no resto.
                if (!ctx.EndsWith(".") && !ctx.EndsWith("!") && !ctx.EndsWith(":")
                    && !ctx.EndsWith("。") && !ctx.EndsWith("！") && !ctx.EndsWith("：") && !ctx.EndsWith("।"))
                {
                    if (EhEscritaCjk(ultimo))
                        ctx += "。";
                    else if (EhDevanagari(ultimo))
                        ctx += "।";
                    else
                        ctx += ".";
                }
                // After a full-width CJK mark there is no space; otherwise a single space
                // separates context and detail.
                return ctx + ((ctx.EndsWith("。") || ctx.EndsWith("！") || ctx.EndsWith("：")) ? "" : " ") + detalhe;
            }
            return detalhe;
        }

        /// <summary>
        /// Detecta o prefixo que o servidor coloca nas recusas de multiempresa
        /// (marcador "4X-EMPRESA:") e devolve o texto explicativo para o usuário,
        /// ou null se não for recusa de empresa. Percorre causas internas (InnerException).
        /// </summary>
        private static string MensagemRecusaEmpresa(Exception ex)
        {
            // The first exception in the chain that carries the marker decides the result; keyword
            // matches ignore case, but the marker must match exactly.
            for (Exception atual = ex; atual != null; atual = atual.InnerException)
            {
                string msg = atual.Message ?? string.Empty;
                const string prefixo = "4X-EMPRESA:";
                int i = msg.IndexOf(prefixo, StringComparison.Ordinal);
                if (i >= 0)
                {
                    if (msg.IndexOf("perfil de alerta", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return Traduzir("ErroHelper_detalhe_empresa_perfil", "O perfil de alerta escolhido nao e desta empresa.");
                    }
                    if (msg.IndexOf("dispositivo", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return Traduzir("ErroHelper_detalhe_empresa_dispositivo", "Este dispositivo ja esta cadastrado em outra empresa e nao pode ser usado aqui.");
                    }
                    return Traduzir("ErroHelper_detalhe_empresa_geral", "Este dado pertence a outra empresa e nao pode ser usado aqui.");
                }
            }
            return null;
        }

        /// <summary>Detecta se o caractere pertence a uma escrita CJK (sem espaço separador).</summary>
        private static bool EhEscritaCjk(char c)
        {
            // Only BMP ranges are checked, since a single char can't hold a surrogate pair.
            return (c >= 0x3040 && c <= 0x30FF)   // Hiragana / Katakana
                || (c >= 0x3400 && c <= 0x9FFF)   // CJK Unificado
                || (c >= 0xF900 && c <= 0xFAFF);  // CJK Compatibilidade
        }

        /// <summary>Detecta se o caractere pertence a escrita devanagari (Hindi).</summary>
        private static bool EhDevanagari(char c)
        {
            return c >= 0x0900 && c <= 0x097F;
        }

        /// <summary>Traduz usando a chave; quando o tradutor não está registrado ou a chave não existe, devolve o texto original.</summary>
        private static string Traduzir(string chave, string textoOriginal)
        {
            string traduzido = TraduzirSeExistir(chave);
            return traduzido ?? textoOriginal;
        }

        /// <summary>Chama o tradutor por chave e devolve null quando não há tradução disponível (vazia ou idêntica à chave).</summary>
        private static string TraduzirSeExistir(string chave)
        {
            // Copied to a local so a concurrent reset between the null check and the call can't
            // throw.
            var tradutor = Tradutor;
            if (tradutor == null)
            {
                return null;
            }

            try
            {
                string valor = tradutor(chave);
                // A própria chave de volta indica que não há tradução.
                if (string.IsNullOrEmpty(valor) || string.Equals(valor, chave, StringComparison.Ordinal))
                {
                    return null;
                }
                return valor;
            }
            catch (Exception)
            {
                // Falha na busca de tradução não pode quebrar a exibição da mensagem.
                return null;
            }
        }

        /// <summary>Chave estável para o texto de contexto: "erro_" + primeiros 5 bytes (hex minúsculo) do MD5 UTF-8.</summary>
        internal static string ChaveContexto(string texto)
        {
            // Hashing and key format must match the keys in the translation files: for example
            // "erro_" followed by 10 hex characters.
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(texto ?? string.Empty));
                StringBuilder sb = new StringBuilder("erro_");
                for (int i = 0; i < 5; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>Traduz o contexto pela chave erro_…; quando não existe, tenta as partes antes de cada espaço, do fim para o início; senão devolve o original.</summary>
        private static string TraduzirContexto(string ctx)
        {
            if (Tradutor == null)
            {
                return ctx;
            }

            string chave = ChaveContexto(ctx);
            string traduzido = TraduzirSeExistir(chave);
            if (traduzido != null)
            {
                return traduzido;
            }

            // Compatibilidade: chamadores antigos com sufixo dinâmico tipo "Erro: Roboto.ttf".
            for (int i = ctx.Length - 1; i > 0; i--)
            {
                if (char.IsWhiteSpace(ctx[i]))
                {
                    string prefixo = ctx.Substring(0, i).TrimEnd();
                    if (prefixo.Length == 0)
                    {
                        break;
                    }

                    string chavePrefixo = ChaveContexto(prefixo);
                    string traduzidoPrefixo = TraduzirSeExistir(chavePrefixo);
                    if (traduzidoPrefixo != null)
                    {
                        return traduzidoPrefixo + ctx.Substring(i);
                    }
                }
            }

            return ctx;
        }

        /// <summary>Detecta falha de comunicação com o servidor, percorrendo as causas internas.</summary>
        private static bool EhErroDeConexao(Exception ex)
        {
            for (Exception atual = ex; atual != null; atual = atual.InnerException)
            {
                // Any IOException counts as a connection failure, including local file errors.
                if (atual is TimeoutException || atual is SocketException || atual is IOException)
                {
                    return true;
                }

                string msg = atual.Message ?? string.Empty;
                // && binds tighter than ||: this matches "reading from stream", or both
                // "connection" and "closed".
                if (msg.IndexOf("Exception while reading from stream", StringComparison.OrdinalIgnoreCase) >= 0
                    || msg.IndexOf("connection", StringComparison.OrdinalIgnoreCase) >= 0
                        && msg.IndexOf("closed", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Grava uma linha com o erro completo (tipo/SqlState/stack) e também no console.</summary>
        private static void EscreverLog(Exception ex, string contexto)
        {
            try
            {
                string tipo = ex != null ? ex.GetType().FullName : "(sem excecao)";
                string sqlState = ObterSqlState(ex);

                // The message goes in quotes unescaped, so a message with quotes or line breaks
                // can break the one-line format.
                string linha = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] contexto=\"{contexto ?? "(sem contexto)"}\" tipo={tipo}{(sqlState != null ? $" sqlstate={sqlState}" : string.Empty)} msg=\"{ex?.Message}\"";

                Console.WriteLine(linha);
                if (ex != null)
                {
                    Console.WriteLine(ex.ToString());
                }

                // Arquivo de log no perfil do usuário (gravável; o app roda em PC de cliente).
                string pasta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), TituloPadrao, "logs");
                Directory.CreateDirectory(pasta);
                string arquivo = Path.Combine(pasta, $"erros-{DateTime.Now:yyyyMMdd}.log");

                string conteudo = linha + Environment.NewLine
                                + (ex != null ? ex.ToString() + Environment.NewLine : string.Empty)
                                + new string('-', 80) + Environment.NewLine;

                lock (_lockLog)
                {
                    File.AppendAllText(arquivo, conteudo);
                }
            }
            catch
            {
                // O log nunca pode quebrar a aplicação.
            }
        }

        private static string ObterSqlState(Exception ex)
        {
            for (Exception atual = ex; atual != null; atual = atual.InnerException)
            {
                // Found by reflection, so any exception type with a non-null SqlState property
                // qualifies, not only Npgsql types.
                var prop = atual.GetType().GetProperty("SqlState");
                if (prop != null)
                {
                    object valor = prop.GetValue(atual, null);
                    if (valor != null)
                    {
                        return valor.ToString();
                    }
                }
            }
            return null;
        }
    }
}
