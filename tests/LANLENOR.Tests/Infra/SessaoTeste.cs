using System;
using System.Collections.Generic;
using System.Configuration;
using Npgsql;

// The session lives in the static gv.GlobalVariables and the screens are WinForms: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LANLENOR.Tests.Infra
{
    /// <summary>
    /// Test session: creates, in the databases that .ci/setup loads, a company and an administrator with
    /// full rights (group, area, station, system and station permissions, an FTP record for the local
    /// server), then fills gv.GlobalVariables the way FormLogin4.ExecutarLoginAsync leaves them after a
    /// successful login, so a test can open a screen behind the login. It writes no licence or activation
    /// row: the test begins behind that check. Use it as an xunit class fixture and call Aplicar() at the
    /// start of each test, since another fixture may have filled the globals in between.
    /// </summary>
    public sealed class SessaoTeste
    {
        /// <summary>
        /// The model company: CriarNoBanco copies its active, non-deleted system parts to the new
        /// company.
        /// </summary>
        public const int IdEmpresaModelo = 1;

        public int IdEmpresa { get; private set; }
        public int IdLoginPassword { get; private set; }
        public int IdGrupoAcesso { get; private set; }
        public int IdAreaAcesso { get; private set; }
        public int IdPostoAcesso { get; private set; }
        public string Login { get; private set; }
        public string Senha { get; private set; }
        public string Nome { get; private set; }
        public string Sobrenome { get; private set; }
        public string GrupoAcessoNome { get; private set; }
        public string AreaAcessoNome { get; private set; }

        public SessaoTeste()
        {
            // Mono binds set_signal on the first serial port the process opens, and any screen test may
            // open the ports (the registration screen opens all it finds): the pseudo-terminal mapping of
            // the serial stand-in goes in before that.
            Stubs.Dispositivo.PortaSerialPty.Permitir();
            // Eight hex characters of a new GUID; for example "3f2a9c1b" gives the group name
            // "Grupo 3f2a9c1b". The login, password, surname and the group, area and station names
            // therefore differ on each run, so fixtures can share one database.
            string marca = Guid.NewGuid().ToString("N").Substring(0, 8);
            Login = "teste." + marca + "@lanlenor.local";
            Senha = "senha-" + marca;
            Nome = "Teste";
            Sobrenome = marca;
            GrupoAcessoNome = "Grupo " + marca;
            AreaAcessoNome = "Area " + marca;
            // The rows must exist before Aplicar, which reads the permission matrices and the FTP
            // record back from them. The station name is only passed in and is not kept in a
            // property.
            CriarNoBanco("Posto " + marca);
            Aplicar();
        }

        /// <summary>Connection string of the main ("SensorPlatform") database, from App.config.</summary>
        public static string ConexaoPrincipal => Conexao("DbNameSensorPlatform");

        /// <summary>Connection string of the control ("admin_siacontrol") database, from App.config.</summary>
        public static string ConexaoControle => Conexao("DbNameControle");

        /// <summary>
        /// Builds an Npgsql connection string from App.config. Host, user and password are shared,
        /// and chaveBanco names the setting that holds the database name. Pooling is off, so each
        /// disposed connection ends its server session instead of returning to a pool.
        /// </summary>
        private static string Conexao(string chaveBanco)
        {
            var ajustes = ConfigurationManager.AppSettings;
            // Only DbHost is tested, as the sign that the settings file was found.
            if (ajustes["DbHost"] == null)
                throw new InvalidOperationException("App.config with the Db* settings is not beside the test assembly.");
            return new NpgsqlConnectionStringBuilder
            {
                Host = ajustes["DbHost"],
                Database = ajustes[chaveBanco],
                Username = ajustes["DbUser"],
                Password = ajustes["DbPassword"],
                Pooling = false
            }.ConnectionString;
        }

        /// <summary>
        /// Writes every row of the session in the order the references require. First the company,
        /// then the group, area and station that point to it, then the login row that points to all
        /// four, and only then the back-references from those rows to the login. Role rows need
        /// part ids that exist only after the control-database copy, so that copy runs in the
        /// middle.
        /// </summary>
        private void CriarNoBanco(string postoNome)
        {
            var ajustes = ConfigurationManager.AppSettings;
            using (var principal = new NpgsqlConnection(ConexaoPrincipal))
            {
                principal.Open();
                // The main-database writes commit together at the end, so a failure before Commit
                // leaves none of them. The control-database copy below runs on its own connection
                // and is not part of this transaction.
                using (var transacao = principal.BeginTransaction())
                {
                    // DEFAULT VALUES lets every company column take its default; only the
                    // generated id is returned and kept.
                    IdEmpresa = Escalar(principal, "INSERT INTO company DEFAULT VALUES RETURNING id_company");
                    // One parameter object is reused across many statements. Comando adds a clone
                    // each time, so this object itself never joins any command.
                    var empresa = P("empresa", IdEmpresa);

                    IdGrupoAcesso = Escalar(principal,
                        "INSERT INTO grupo_acesso (ga_nome, ga_comentario, ga_ativo, ga_excluir, ga_fk_id_company, ga_ref_admin) " +
                        "VALUES (@nome, '', 1, 0, @empresa, 1) RETURNING id_grupo_acesso", P("nome", GrupoAcessoNome), empresa);
                    IdAreaAcesso = Escalar(principal,
                        "INSERT INTO area_acesso (aa_nome, aa_comentario, aa_ativo, aa_excluir, aa_fk_id_company, aa_ref_admin) " +
                        "VALUES (@nome, '', 1, 0, @empresa, 1) RETURNING id_area_acesso", P("nome", AreaAcessoNome), empresa);
                    IdPostoAcesso = Escalar(principal,
                        "INSERT INTO posto_acesso (pa_nome, pa_comentario, pa_ativo, pa_excluir, pa_fk_id_company, pa_ref_admin) " +
                        "VALUES (@nome, '', 1, 0, @empresa, 1) RETURNING id_posto_acesso", P("nome", postoNome), empresa);

                    // As classTblUsuarioSimples does: the login row, then the pessoa row the schema made for it.
                    IdLoginPassword = Escalar(principal,
                        "INSERT INTO login_password (lp_login, lp_password, lp_ativar, lp_excluir, lp_tipo_usuario, lp_is_administrador, " +
                        "lp_fk_id_grupo_acesso, lp_fk_id_area_acesso, lp_fk_id_posto_acesso, lp_fk_id_company) " +
                        "VALUES (@login, @senha, 1, 0, 1, 1, @grupo, @area, @posto, @empresa) RETURNING id_login_password",
                        P("login", Login), P("senha", Senha), P("grupo", IdGrupoAcesso), P("area", IdAreaAcesso),
                        P("posto", IdPostoAcesso), empresa);
                    var usuario = P("usuario", IdLoginPassword);
                    // Finds the pessoa row by its link to the new login. The date is today's and
                    // the hour is stored as text such as "14:05:09". If no such row exists, the
                    // update changes nothing and raises no error.
                    Executar(principal,
                        "UPDATE pessoa SET pessoa_nome = @nome, pessoa_sobrenome = @sobrenome, pessoa_email = @login, " +
                        "pessoa_data = @data, pessoa_hora = @hora, pessoa_id_login_senha = @usuario, pessoa_id_empresa = @empresa, " +
                        "pessoa_ativar = 1, pessoa_excluir = 0 WHERE fk_pessoa_id_login_password = @usuario",
                        P("nome", Nome), P("sobrenome", Sobrenome), P("login", Login), P("data", DateTime.Today),
                        P("hora", DateTime.Now.ToString("HH:mm:ss")), usuario, empresa);
                    Executar(principal,
                        "INSERT INTO login_empresa (logemp_data, logemp_hora, logemp_ativar, logemp_excluir, " +
                        "logemp_fk_id_login_password, logemp_fk_id_empresa) VALUES (@data, @hora, 1, 0, @usuario, @empresa)",
                        P("data", DateTime.Today), P("hora", DateTime.Now.ToString("HH:mm:ss")), usuario, empresa);
                    // These four columns name the login row as owner. That row did not exist when
                    // the company, group, area and station were inserted, so the columns are
                    // filled here in one multi-statement command.
                    Executar(principal,
                        "UPDATE company SET fk_cpn_id_login_password = @usuario WHERE id_company = @empresa; " +
                        "UPDATE grupo_acesso SET ga_fk_id_login_password = @usuario WHERE id_grupo_acesso = @grupo; " +
                        "UPDATE area_acesso SET aa_fk_id_login_password = @usuario WHERE id_area_acesso = @area; " +
                        "UPDATE posto_acesso SET pa_fk_id_login_password = @usuario WHERE id_posto_acesso = @posto",
                        usuario, empresa, P("grupo", IdGrupoAcesso), P("area", IdAreaAcesso), P("posto", IdPostoAcesso));

                    // The company's system parts, copied from the model company as activation does.
                    var partes = new List<KeyValuePair<int, string>>();
                    using (var controle = new NpgsqlConnection(ConexaoControle))
                    {
                        controle.Open();
                        // Copies each active, non-deleted part of the model company to the new
                        // one, with the new user as owner. NOT EXISTS skips any sequence number
                        // the new company already has, so the copy adds no duplicate for any
                        // sequence.
                        Executar(controle,
                            "INSERT INTO sia_parte_sistema (sps_sequencia, sps_nome, sps_comentario, sps_ativo, sps_excluir, " +
                            "sps_fk_id_login_password, sps_fk_id_company) " +
                            "SELECT m.sps_sequencia, m.sps_nome, m.sps_comentario, m.sps_ativo, m.sps_excluir, @usuario, @empresa " +
                            "FROM sia_parte_sistema m WHERE m.sps_fk_id_company = @modelo AND CAST(m.sps_ativo AS INTEGER) = 1 " +
                            "AND m.sps_excluir = 0 AND NOT EXISTS (SELECT 1 FROM sia_parte_sistema d " +
                            "WHERE d.sps_fk_id_company = @empresa AND d.sps_sequencia = m.sps_sequencia)",
                            usuario, empresa, P("modelo", IdEmpresaModelo));
                        // Reads back the id and name of the company's active parts in sequence
                        // order. The ids come from the control database and are written as plain
                        // values into the main database's role rows below.
                        using (var comando = Comando(controle,
                            "SELECT id_sia_parte_sistema, sps_nome FROM sia_parte_sistema WHERE sps_fk_id_company = @empresa " +
                            "AND CAST(sps_ativo AS INTEGER) = 1 AND CAST(sps_excluir AS INTEGER) = 0 ORDER BY sps_sequencia", empresa))
                        using (var leitor = comando.ExecuteReader())
                        {
                            while (leitor.Read())
                                partes.Add(new KeyValuePair<int, string>(leitor.GetInt32(0), leitor.GetString(1)));
                        }
                    }

                    // Writes one system-role row per part for the new group. All seven rights and
                    // rps_ativar_role are 1 and rps_excluir_role is 0, which matches the filter in
                    // LerMatrizRole's query, so each part's matrix row comes out all ones.
                    foreach (var parte in partes)
                    {
                        Executar(principal,
                            "INSERT INTO role_permissao_sistema (rps_r_parte_sistema, rps_r_grupo_acesso, rps_acessar, rps_somente_leitura, " +
                            "rps_agregar, rps_alterar, rps_excluir, rps_excluir_permanente, rps_recuperar, rps_ativar_role, rps_excluir_role, " +
                            "rps_id_parte_sistema, rps_id_grupo_acesso, rps_id_login_password, rps_id_company) " +
                            "VALUES (@parteNome, @grupoNome, 1, 1, 1, 1, 1, 1, 1, 1, 0, @parte, @grupo, @usuario, @empresa)",
                            P("parteNome", parte.Value), P("grupoNome", GrupoAcessoNome), P("parte", parte.Key),
                            P("grupo", IdGrupoAcesso), usuario, empresa);
                    }

                    // Writes one station-role row for the new area and station. Every right,
                    // including the two for non-active files, and rpp_ativar_role are 1, and
                    // rpp_excluir_role is 0.
                    Executar(principal,
                        "INSERT INTO role_permissao_posto (rpp_r_area_acesso, rpp_r_posto_acesso, rpp_acessar, rpp_somente_leitura, " +
                        "rpp_agregar, rpp_alterar, rpp_excluir, rpp_excluir_permanente, rpp_recuperar, rpp_acessar_arq_nao_ativo, " +
                        "rpp_somente_leitura_arq_nao_ativo, rpp_ativar_role, rpp_excluir_role, rpp_id_area_acesso, rpp_id_posto_acesso, " +
                        "rpp_id_login_password, rpp_id_company) " +
                        "VALUES (@areaNome, @postoNome, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, @area, @posto, @usuario, @empresa)",
                        P("areaNome", AreaAcessoNome), P("postoNome", postoNome), P("area", IdAreaAcesso),
                        P("posto", IdPostoAcesso), usuario, empresa);

                    // The company's FTP record, as a user enters it in the FTP screen: the local server.
                    Executar(principal,
                        "INSERT INTO setup_ftp (sftp_nome_conexao, sftp_categoria_ambiente, sftp_host, sftp_porta, sftp_usuario, " +
                        "sftp_senha, sftp_modo_transferencia, sftp_local_download, sftp_comentario, sftp_ativar, sftp_excluir, " +
                        "sftp_fk_id_login_password, sftp_fk_id_company) " +
                        "VALUES ('FTP local', 'Teste', @host, @porta, @ftpUsuario, @ftpSenha, 'Passivo', @pasta, '', 1, 0, @usuario, @empresa)",
                        P("host", ajustes["FtpServer"] + ":" + ajustes["FtpPort"] + "/"), P("porta", int.Parse(ajustes["FtpPort"])),
                        P("ftpUsuario", ajustes["FtpUser"]), P("ftpSenha", ajustes["FtpPassword"]),
                        P("pasta", System.IO.Path.GetTempPath()), usuario, empresa);

                    // Commit is the last step; disposing the transaction without reaching it rolls
                    // back the main-database rows.
                    transacao.Commit();
                }
            }
        }

        /// <summary>
        /// Fills gv.GlobalVariables as the login does for this user (FormLogin4.cs ExecutarLoginAsync),
        /// matrices read from the rows, for a company whose licence and activation are in order.
        /// </summary>
        public void Aplicar()
        {
            // The login identity and its flags (user type 1, active 1, excluded 0) match the
            // values the login row was inserted with.
            gv.GlobalVariables.g_IdLoginPassword = IdLoginPassword;
            gv.GlobalVariables.g_LoginPasswordLogin = Login;
            gv.GlobalVariables.g_LoginPasswordSenha = Senha;
            gv.GlobalVariables.g_LoginPasswordTipoUsuario = 1;
            gv.GlobalVariables.g_LoginPasswordAtivar = 1;
            gv.GlobalVariables.g_LoginPasswordExcluir = 0;

            // The company, person and access fields repeat the names chosen in the constructor,
            // and the comments are left empty as in the inserted rows.
            gv.GlobalVariables.g_LoginPasswordIdEmpresa = IdEmpresa;
            gv.GlobalVariables.g_PessoaNome = Nome;
            gv.GlobalVariables.g_PessoaSobrenome = Sobrenome;
            gv.GlobalVariables.g_PessoaEmail = Login;
            gv.GlobalVariables.g_IdGrupoAcesso = IdGrupoAcesso;
            gv.GlobalVariables.g_GrupoAcessoNome = GrupoAcessoNome;
            gv.GlobalVariables.g_GrupoAcessoComentario = "";

            gv.GlobalVariables.g_IdAreaAcesso = IdAreaAcesso;
            gv.GlobalVariables.g_AreaAcessoNome = AreaAcessoNome;
            gv.GlobalVariables.g_AreaAcessocomentario = "";
            gv.GlobalVariables.g_IdPostoAcesso = IdPostoAcesso;

            // The second set of user globals holds the same user under other names; the company's
            // country code is left empty.
            gv.GlobalVariables.idUsuarioLogado = IdLoginPassword;
            gv.GlobalVariables.nomeUsuarioLogado = Nome;
            gv.GlobalVariables.sobrenomeUsuarioLogado = Sobrenome;
            gv.GlobalVariables.emailUsuarioLogado = Login;
            gv.GlobalVariables.id_empresaUsuarioLogado = IdEmpresa;
            gv.GlobalVariables.paisIso2EmpresaUsuarioLogado = "";
            gv.GlobalVariables.g_TextoGeralMensagem = "LANLENOR";

            // The matrices and the FTP record come from the login's own readers.
            var login = new LANLENOR.Visual.FormLogin4.classAuxLogin();
            // These reads query the rows CriarNoBanco committed, so Aplicar must not run before
            // it.
            gv.GlobalVariables.g_MatrizRole = login.getRolePermissaoSistema(IdEmpresa, IdGrupoAcesso);
            gv.GlobalVariables.g_MatrizRolePermissaoPosto = login.getRolePermissaoPosto(IdEmpresa, IdPostoAcesso);
            // Set directly because the session writes no activation row; the flag marks that check
            // as already passed.
            gv.GlobalVariables.g_SoftwareAtivado = true;
            gv.GlobalVariables.g_UsuarioAdministrador = true;

            // Only the first row of the returned matrix is used. It exists because CriarNoBanco
            // inserted one FTP record for the company; without that row, these array indexes would
            // throw.
            string[,] ftp = login.FTPLoginPassword(IdEmpresa);
            gv.GlobalVariables.g_MatrizFTP = ftp;
            // The host as CriarNoBanco wrote it: FtpServer, a colon, FtpPort and a slash. For
            // example, server "ftp" and port 2121 give "ftp:2121/", while column 4 holds 2121 on
            // its own.
            gv.GlobalVariables.g_FTPHost = ftp[0, 3];
            gv.GlobalVariables.g_FTPPorta = Convert.ToInt32(ftp[0, 4]);
            gv.GlobalVariables.g_FTPUsuario = ftp[0, 5];
            gv.GlobalVariables.g_FTPSenha = ftp[0, 6];
            gv.GlobalVariables.g_FTPModoTransferencia = ftp[0, 7];
            gv.GlobalVariables.g_FTPLocalDownload = ftp[0, 8];
            gv.GlobalVariables.g_FTPConectaServidorApp = 0;

            // Installed under Velopack or not, the login leaves no update pending for the main window.
            gv.GlobalVariables.g_HabilitaAtualizacaoGeral = 0;
            gv.GlobalVariables.g_HabilitaAtualizacaoObrigatoria = 0;
            gv.GlobalVariables.g_AtivarAtualizacao = 0;
            gv.GlobalVariables.g_AtivarVideo = 0;
        }

        /// <summary>
        /// The g_MatrizRole the login tests expect, read here without the login's code: one row per active
        /// system part of the company in sps_sequencia order, columns acessar, somente_leitura, agregar,
        /// alterar, excluir, excluir_permanente, recuperar. The resource locks the login then applies come
        /// from control tables that ship empty.
        /// </summary>
        public int[,] LerMatrizRole()
        {
            // Part ids in sequence order, from the same query the constructor used but reading ids
            // only, so matrix row i belongs to the i-th part.
            var partes = new List<int>();
            using (var controle = new NpgsqlConnection(ConexaoControle))
            {
                controle.Open();
                using (var comando = Comando(controle,
                    "SELECT id_sia_parte_sistema FROM sia_parte_sistema WHERE CAST(sps_ativo AS INTEGER) = 1 " +
                    "AND CAST(sps_excluir AS INTEGER) = 0 AND sps_fk_id_company = @empresa ORDER BY sps_sequencia",
                    P("empresa", IdEmpresa)))
                using (var leitor = comando.ExecuteReader())
                {
                    while (leitor.Read())
                        partes.Add(leitor.GetInt32(0));
                }
            }
            // @filtro is the group id and @linha is each part id in turn. With three parts, for
            // example, the result is int[3,7]; for this session every cell is 1 because of the
            // role rows CriarNoBanco wrote.
            return LerMatriz(partes, 7,
                "SELECT rps_acessar, rps_somente_leitura, rps_agregar, rps_alterar, rps_excluir, rps_excluir_permanente, " +
                "rps_recuperar FROM role_permissao_sistema WHERE rps_id_company = @empresa AND rps_id_grupo_acesso = @filtro " +
                "AND rps_ativar_role = 1 AND rps_excluir_role = 0 AND rps_id_parte_sistema = @linha " +
                "ORDER BY id_role_permissao_sistema", IdGrupoAcesso);
        }

        private int[,] LerMatriz(List<int> linhas, int colunas, string sql, int filtro)
        {
            var matriz = new int[linhas.Count, colunas];
            using (var principal = new NpgsqlConnection(ConexaoPrincipal))
            {
                principal.Open();
                for (int linha = 0; linha < linhas.Count; linha++)
                {
                    using (var comando = Comando(principal, sql, P("empresa", IdEmpresa), P("filtro", filtro), P("linha", linhas[linha])))
                    using (var leitor = comando.ExecuteReader())
                    {
                        while (leitor.Read())
                            for (int coluna = 0; coluna < colunas; coluna++)
                                matriz[linha, coluna] = leitor.GetInt32(coluna);
                    }
                }
            }
            return matriz;
        }

        private static NpgsqlParameter P(string nome, object valor) => new NpgsqlParameter(nome, valor);

        /// <summary>
        /// Adds clones of the given parameters, so the caller's P(...) objects never join a
        /// collection themselves and can be passed to several commands, as empresa and usuario are.
        /// </summary>
        private static NpgsqlCommand Comando(NpgsqlConnection conexao, string sql, params NpgsqlParameter[] parametros)
        {
            var comando = new NpgsqlCommand(sql, conexao);
            foreach (var parametro in parametros)
                comando.Parameters.Add(parametro.Clone());
            return comando;
        }

        /// <summary>
        /// Returns the first column of the first row as an int, here the RETURNING id. A statement
        /// that yields no row gives null, which Convert.ToInt32 turns into 0.
        /// </summary>
        private static int Escalar(NpgsqlConnection conexao, string sql, params NpgsqlParameter[] parametros)
        {
            using (var comando = Comando(conexao, sql, parametros))
                return Convert.ToInt32(comando.ExecuteScalar());
        }

        private static void Executar(NpgsqlConnection conexao, string sql, params NpgsqlParameter[] parametros)
        {
            using (var comando = Comando(conexao, sql, parametros))
                comando.ExecuteNonQuery();
        }
    }
}
