/*
 * Builds the data for the approval tests. It creates users and functional groups, saves a file
 * through classTblAprovacaoArquivo.agregarComAprovacao, uploads the revision to the FTP server and
 * confirms its storage, then activates the cycle. Everything runs against the PostgreSQL database
 * at SessaoTeste.ConexaoPrincipal. An EnvioAprovacao carries the ids, names and bytes of one send,
 * and tests pass them back to the state queries. Names carry Marca, so rows from different
 * scenarios stay apart. Methods that call application classes reapply the fixture session first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using LANLENOR.GetSetManagement;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual;
using Npgsql;

namespace LANLENOR.Tests.P4
{
    /// <summary>
    /// One file sent for approval by the fixture's administrator (the requester): the arquivo row,
    /// its process and cycle as classTblAprovacaoArquivo writes them, the revision file on the local
    /// FTP server and the storage confirmation that the file screen gives after its upload.
    /// </summary>
    internal sealed class EnvioAprovacao
    {
        public int IdArquivo;
        public int IdProcesso;
        public int IdCiclo;
        public string Nome;
        /// <summary>
        /// The name on the FTP server: the server-time token, an underscore, then Nome.
        /// </summary>
        public string NomeRemoto;
        /// <summary>
        /// UTF-8 bytes of "revision " plus a new GUID, so every send has its own hash.
        /// </summary>
        public byte[] Conteudo;
    }

    /// <summary>Users, functional groups and files of the approval tests.</summary>
    internal sealed class CenarioAprovacao
    {
        private readonly SessaoTeste mSessao;
        /// <summary>
        /// The first eight hex digits of a new GUID; the "N" format has no hyphens.
        /// </summary>
        public readonly string Marca = Guid.NewGuid().ToString("N").Substring(0, 8);

        public CenarioAprovacao(SessaoTeste sessao)
        {
            mSessao = sessao;
            // The session is applied once at construction and again before each call into
            // application classes.
            mSessao.Aplicar();
        }

        public int Solicitante => mSessao.IdLoginPassword;

        /// <summary>A plain, non-administrator user of the fixture's company (login row, then its pessoa row).</summary>
        public int CriarUsuario(string nome)
        {
            // Inserts an active, non-administrator login in the fixture's area, post and company,
            // with a login of "<nome>.<Marca>@lanlenor.local".
            int id = Convert.ToInt32(Escalar(
                "INSERT INTO login_password (lp_login, lp_password, lp_ativar, lp_excluir, lp_tipo_usuario, lp_is_administrador, " +
                "lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_company) VALUES (@login, 'x', 1, 0, 1, 0, @area, @posto, @empresa) " +
                "RETURNING id_login_password",
                P("login", nome + "." + Marca + "@lanlenor.local"), P("area", mSessao.IdAreaAcesso), P("posto", mSessao.IdPostoAcesso),
                P("empresa", mSessao.IdEmpresa)));
            // This updates rather than inserts: a pessoa row for the new login must already exist.
            // Without one, nothing changes and no error is raised.
            Escalar("UPDATE pessoa SET pessoa_nome = @nome, pessoa_email = @email, pessoa_id_empresa = @empresa " +
                "WHERE fk_pessoa_id_login_password = @id",
                P("nome", nome + " " + Marca), P("email", nome + "." + Marca + "@lanlenor.local"), P("empresa", mSessao.IdEmpresa), P("id", id));
            return id;
        }

        /// <summary>A functional group saved by its own data class: approver id and level, in pairs.</summary>
        public int CriarGrupoFuncional(string nome, params int[] usuarioENivel)
        {
            mSessao.Aplicar();
            var niveis = new Dictionary<int, int>();
            // Reads the arguments in pairs: (aprovador, 0) gives {aprovador: 0}. An odd count runs
            // past the array end, and a repeated user makes Dictionary.Add throw.
            for (int i = 0; i < usuarioENivel.Length; i += 2)
                niveis.Add(usuarioENivel[i], usuarioENivel[i + 1]);
            return new classTblGrupoFuncional().agregarGrupoFuncional(
                new GetSetGlobal { gf_nome_grupo_funcional = nome + " " + Marca, gf_objetivo = "" }, niveis);
        }

        /// <summary>
        /// Saves the file with its approval process (cycle waiting for storage), as the file screen
        /// does; with armazenar, uploads the revision to the FTP server and confirms its storage.
        /// </summary>
        public EnvioAprovacao Enviar(string nome, List<int> grupos, bool armazenar = true, AprovacaoNovaRevisaoContexto correcao = null,
            int idLista = 0, List<ItemArquivoParaGravar> itensDaLista = null)
        {
            mSessao.Aplicar();
            var envio = new EnvioAprovacao { Nome = nome + "-" + Marca + ".pdf", Conteudo = System.Text.Encoding.UTF8.GetBytes("revision " + Guid.NewGuid()) };
            // The same hash goes both into the saved record and into the storage confirmation.
            string hash = Hash(envio.Conteudo);
            // Refreshed here because its value is used later to build the remote name.
            gv.GlobalVariables.g_getCurrentServerTimeCryptography = LANLENOR.Class.getServerTime.GetCurrentServerTimeCryptography();
            var dados = new GetSetGlobal
            {
                arquivo_nome_arquivo = envio.Nome,
                arquivo_codigo_arquivo = "COD-" + nome + "-" + Marca,
                arquivo_revisao = correcao == null ? "A" : "B",
                arquivo_descricao_produto = "Plano " + nome,
                arquivo_ativo_bd = 1
            };
            AprovacaoGravacaoInicial gravacao = new classTblAprovacaoArquivo().agregarComAprovacao(
                dados, grupos, hash, correcao, null, mSessao.IdLoginPassword, mSessao.IdEmpresa, idLista, itensDaLista);
            // A failed save throws with its code, so the test stops during setup instead of at an
            // assertion.
            if (!gravacao.Sucesso)
                throw new InvalidOperationException("agregarComAprovacao failed: " + gravacao.Codigo);
            envio.IdArquivo = gravacao.IdArquivo;
            envio.IdProcesso = gravacao.IdProcesso;
            envio.IdCiclo = gravacao.IdCiclo;
            envio.NomeRemoto = gv.GlobalVariables.g_getCurrentServerTimeCryptography + "_" + envio.Nome;
            // Without armazenar, nothing is uploaded and the cycle keeps waiting for storage
            // confirmation.
            if (armazenar)
            {
                EnviarAoFtp(envio.NomeRemoto, envio.Conteudo);
                AprovacaoPreparacaoResultado confirmacao = new AprovacaoServicoNpgsql().ConfirmarArmazenamento(
                    envio.IdCiclo, mSessao.IdLoginPassword, envio.NomeRemoto, hash);
                if (!confirmacao.Sucesso)
                    throw new InvalidOperationException("ConfirmarArmazenamento failed: " + confirmacao.Mensagem);
            }
            return envio;
        }

        /// <summary>Approver in a group of its own; the file is sent and active (waiting for that approver).</summary>
        public EnvioAprovacao EnvioAtivo(string nome, out int aprovador)
        {
            aprovador = CriarUsuario("aprovador");
            int grupo = CriarGrupoFuncional("Calidad", aprovador, 0);
            EnvioAprovacao envio = Enviar(nome, new List<int> { grupo });
            Ativar(envio);
            return envio;
        }

        public static string EstadoProcesso(EnvioAprovacao envio) =>
            Texto("SELECT aap_estado FROM arquivo_aprovacao_processo WHERE id_arquivo_aprovacao_processo = @id", P("id", envio.IdProcesso));

        public static string EstadoCiclo(int idCiclo) =>
            Texto("SELECT aac_estado FROM arquivo_aprovacao_ciclo WHERE id_arquivo_aprovacao_ciclo = @id", P("id", idCiclo));

        /// <summary>Sends the prepared revision to its approvers, as the requester's "send" does.</summary>
        public void Ativar(EnvioAprovacao envio)
        {
            AprovacaoResultado resultado = new AprovacaoServicoNpgsql().AtivarCicloPreparado(envio.IdCiclo, mSessao.IdLoginPassword, "");
            if (!resultado.Sucesso)
                throw new InvalidOperationException("AtivarCicloPreparado failed: " + resultado.Mensagem);
        }

        /// <summary>Fills the session globals for another user of the company, as the login does.</summary>
        public void Entrar(int idUsuario)
        {
            mSessao.Aplicar();
            // Both user-id globals get the same id; the rest of the session comes from the
            // fixture.
            gv.GlobalVariables.g_IdLoginPassword = idUsuario;
            gv.GlobalVariables.idUsuarioLogado = idUsuario;
        }

        public int ResponsabilidadeDe(int idCiclo, int idUsuario)
        {
            // ORDER BY 1 DESC picks the highest responsibility id the user holds in the cycle.
            // With no row, ExecuteScalar gives null and Convert.ToInt32 turns it into 0.
            return Convert.ToInt32(Escalar(
                "SELECT r.id_arquivo_aprovacao_responsabilidade FROM arquivo_aprovacao_responsabilidade r " +
                "JOIN arquivo_aprovacao_grupo g ON g.id_arquivo_aprovacao_grupo = r.aar_fk_id_grupo " +
                "WHERE g.aag_fk_id_ciclo = @ciclo AND r.aar_fk_id_usuario = @usuario ORDER BY 1 DESC LIMIT 1",
                P("ciclo", idCiclo), P("usuario", idUsuario)));
        }

        public static string Hash(byte[] conteudo)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(conteudo)).Replace("-", string.Empty).ToLowerInvariant();
        }

        public static void EnviarAoFtp(string nomeRemoto, byte[] conteudo)
        {
            // Host and name are joined directly, so g_FTPHost must already hold the ftp scheme and
            // a trailing slash.
            var request = (FtpWebRequest)WebRequest.Create(gv.GlobalVariables.g_FTPHost + nomeRemoto);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(gv.GlobalVariables.g_FTPUsuario, gv.GlobalVariables.g_FTPSenha);
            request.UseBinary = true;
            using (Stream destino = request.GetRequestStream())
                destino.Write(conteudo, 0, conteudo.Length);
            // The upload completes when the response is fetched; the response is disposed at once.
            using (request.GetResponse()) { }
        }

        public static object Escalar(string sql, params NpgsqlParameter[] parametros)
        {
            // Each call opens its own connection with no transaction, so every statement commits
            // on its own.
            using (var conexao = new NpgsqlConnection(SessaoTeste.ConexaoPrincipal))
            {
                conexao.Open();
                using (var comando = new NpgsqlCommand(sql, conexao))
                {
                    comando.Parameters.AddRange(parametros);
                    // Returns the first column of the first row, or null when the statement yields
                    // no rows, as an UPDATE does.
                    return comando.ExecuteScalar();
                }
            }
        }

        public static string Texto(string sql, params NpgsqlParameter[] parametros)
        {
            // A null or DBNull result becomes an empty string, so missing rows compare as "".
            return Convert.ToString(Escalar(sql, parametros));
        }

        public static NpgsqlParameter P(string nome, object valor) => new NpgsqlParameter(nome, valor);
    }
}
