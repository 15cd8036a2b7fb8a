/*
 * Runs the login. It looks up the typed credentials on a background task; when none exist, it
 * falls back to the control-table admin, provisions or re-syncs that admin locally and looks up
 * again. On success it copies the login's identity, group and area into GlobalVariables, may
 * auto-activate the software for an administrator, and loads the role matrices. It then checks
 * activation, the control key and the licence count, loads FTP and update settings, and opens
 * frmPrincipal modally. The order matters because later calls read globals set earlier, such as
 * the company id in g_LoginPasswordIdEmpresa. The checked failure branches show a message, hide
 * pgbLogin and stop without opening the main form.
 */
using Newtonsoft.Json;
using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR.Visual
{
    public partial class FormLogin4 : Form, IFormularioTraduzivel
    {
        // Lógica principal de login = tudo que fica dentro da função ExecutarLoginAsync()
        private async Task ExecutarLoginAsync()
        {
            // pgbLogin steps through 0, 10, 30, 50, 70, 90 and 100 as stages complete, and each
            // refusal hides it again.
            pgbLogin.Visible = true;
            pgbLogin.Value = 0;

            classAuxLogin.LoginInfo loginInfo = null;

            //PBar
            pgbLogin.Value = 10;
                
            // qtdLog is filled only after the key check, where it is compared with the licence
            // count.
            int qtdLog = 0;

            string emailDigitado = txtuser.Text;
            // The typed user name is saved before any database work, so it is kept even when the
            // login then fails.
            SalvarUsernameEmArquivoBat(emailDigitado);

            // Busca no banco
            await Task.Run(() =>
            {
                // The lookup runs on a thread-pool task; the await resumes on the UI thread before
                // the progress bar is touched again.
                loginInfo = mclassAuxLogin.existeLoginPassword(txtuser.Text, txtpass.Text);
            }); 

            pgbLogin.Value = 30;

            // Se credencial não existe no sensor_login_password, tenta autenticar como admin
            // digitado em LANLENOR.CONTROLE.EMAIL + sca_senha (tabela lanlenor_controle_acesso). Quando
            // bem sucedido, provisiona o login admin no banco do cliente e refaz o login normal
            // usando o sca_email como login.
            //
            // Além do caminho acima (primeira tentativa do cliente), também reautentica quando:
            //   1) Já existe em sensor_login_password um login sem vínculo Pessoa (usuário criado
            //      manualmente pela administração do cliente) e a senha digitada casa com a master
            //      password do LANLENOR.CONTROLE. Nesse caso usamos o email do admin como login válido.
            //   2) O admin provisionado já existe localmente, mas a senha foi trocada em
            //      LANLENOR.CONTROLE.EMAIL.SCA_SENHA — mantemos o sensor_login_password sincronizado.
            if (!loginInfo.existeLoginPassword)
            {
                // These locals are assigned inside Task.Run lambdas and read only after the
                // corresponding await has finished the task.
                classAuxLogin.AdminSIAControlInfo adminInfo = null;
                bool loginJaExisteNoSoftware = false;
                string loginAdminProvisionado = null;
                bool refazerAutenticacao = false;
                string loginParaReautenticar = null;

                await Task.Run(() =>
                {
                    // A login already known locally is checked only for being a provisioned admin,
                    // and the control-table admin is fetched just in that case; an unknown login
                    // goes straight to the control table.
                    loginJaExisteNoSoftware = mclassAuxLogin.f_ExisteLoginNoSensorPlatform(txtuser.Text);
                    if (!loginJaExisteNoSoftware)
                    {
                        adminInfo = mclassAuxLogin.f_BuscaAdminSIAControl(txtuser.Text);
                    }
                    else
                    {
                        loginAdminProvisionado = mclassAuxLogin.f_BuscaLoginAdminProvisionado(txtuser.Text);
                        if (loginAdminProvisionado != null)
                        {
                            adminInfo = mclassAuxLogin.f_BuscaAdminSIAControl(txtuser.Text);
                        }
                    }
                });

                // An admin is recognized only when the control lookup ran and set encontrado.
                bool emailEhAdminLANLENORControl = (adminInfo != null && adminInfo.encontrado);
                // The stored admin password must be non-empty and equal to the typed one, so an
                // empty stored password never matches, not even an empty typed password.
                bool senhaCasaComAdminLanlenor = emailEhAdminLANLENORControl
                    && !string.IsNullOrEmpty(adminInfo.senha)
                    && adminInfo.senha == txtpass.Text;

                // If the login is unknown locally and is a control admin, the flow provisions it
                // or shows a wrong-password message. A provisioned local admin with a matching
                // password gets a password sync. Any other local login is refused. An unknown
                // login that is not a control admin falls through with existeLoginPassword still
                // false, reaching the final "not found" message.
                if (!loginJaExisteNoSoftware && emailEhAdminLANLENORControl)
                {
                    if (senhaCasaComAdminLanlenor)
                    {
                        int novoIdLoginPassword = 0;
                        await Task.Run(() =>
                        {
                            // Provisioning returns the new login_password id, and only a positive
                            // id is written back to the control record.
                            novoIdLoginPassword = mclassAuxLogin.f_ProvisionarAdminNoSensorPlatform(adminInfo, txtpass.Text);
                            if (novoIdLoginPassword > 0)
                            {
                                mclassAuxLogin.f_AtualizaScaIdLoginPassword(adminInfo.id_sia_controle_acesso, novoIdLoginPassword);
                            }
                        });

                        // A zero or negative id means no local login was produced, so the attempt
                        // stops here.
                        if (novoIdLoginPassword <= 0)
                        {
                            MessageBox.Show(
                                LanguageManager.T("mb_08535aeb39"),
                                gv.GlobalVariables.g_TextoGeralMensagem,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
                            pgbLogin.Visible = false;
                            return;
                        }

                        refazerAutenticacao = true;
                        // The second lookup uses the admin's control email rather than the typed
                        // text, since that is the login just provisioned.
                        loginParaReautenticar = adminInfo.sca_email_admin;
                    }
                    else
                    {
                        // The admin exists in the control table but the typed password differs
                        // from senha.
                        MessageBox.Show(
                            LanguageManager.T("mb_ef765af576"),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        pgbLogin.Visible = false;
                        return;
                    }
                }
                else if (loginJaExisteNoSoftware && loginAdminProvisionado != null && senhaCasaComAdminLanlenor)
                {
                    // If the sync returns false, refazerAutenticacao stays false, loginInfo keeps
                    // the failed lookup, and the flow ends at the final "not found" message.
                    bool senhaSincronizada = false;
                    await Task.Run(() =>
                    {
                        // The company id from the control record goes along with the provisioned
                        // login and the typed password.
                        senhaSincronizada = mclassAuxLogin.f_AtualizaSenhaAdminLocal(
                            loginAdminProvisionado,
                            txtpass.Text,
                            adminInfo.sca_id_empresa);
                    });

                    if (senhaSincronizada)
                    {
                        refazerAutenticacao = true;
                        loginParaReautenticar = loginAdminProvisionado;
                    }
                }
                else if (loginJaExisteNoSoftware)
                {
                    // A provisioned admin that reaches this branch typed a non-matching password,
                    // so it gets the same wrong-password message as the provisioning path.
                    if (loginAdminProvisionado != null)
                    {
                        MessageBox.Show(
                            LanguageManager.T("mb_ef765af576"),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    else
                    {
                        // Login já existe no sensor_login_password, mas o email digitado não é a
                        // master password do LANLENOR.CONTROLE. Pode ser tanto uma senha errada quanto
                        // um login criado manualmente pela administração do cliente. Mensagem
                        // neutra evita confundir o usuário final.
                        MessageBox.Show(
                            LanguageManager.T("mb_62969472a0"),
                            gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }
                    pgbLogin.Visible = false;
                    return;
                }

                if (refazerAutenticacao)
                {
                    await Task.Run(() =>
                    {
                        // loginInfo is replaced by the lookup for the re-authentication login and
                        // then goes through the same active/not-deleted check as a normal login.
                        loginInfo = mclassAuxLogin.existeLoginPassword(loginParaReautenticar, txtpass.Text);
                    });
                }
            }

            // Verifica se foi encontrado o login no banco
            if (loginInfo.existeLoginPassword && loginInfo.lp_ativar == 1 && (loginInfo.lp_excluir == 0))
            {
                //PBar
                pgbLogin.Value = 50;

                // Variáveis
                String keyControle = null, keyControleUsuario = null;

                // Carregar dados
                // Idenfificação do Login
                gv.GlobalVariables.g_IdLoginPassword  = loginInfo.id_login_password;
                // Reached only when the lookup found the login with lp_ativar 1 and lp_excluir 0;
                // from here on, later steps read these globals rather than loginInfo.
                gv.GlobalVariables.g_LoginPasswordLogin = loginInfo.lp_login;
                gv.GlobalVariables.g_LoginPasswordSenha = txtpass.Text;
                gv.GlobalVariables.g_LoginPasswordTipoUsuario = loginInfo.lp_tipo_usuario;
                gv.GlobalVariables.g_LoginPasswordAtivar = loginInfo.lp_ativar;
                gv.GlobalVariables.g_LoginPasswordExcluir = loginInfo.lp_excluir;

                // Grupo + Permissões
                gv.GlobalVariables.g_LoginPasswordIdEmpresa = loginInfo.lp_fk_id_company;
                gv.GlobalVariables.g_PessoaNome = loginInfo.pessoa_nome;
                gv.GlobalVariables.g_PessoaSobrenome = loginInfo.pessoa_sobrenome;
                gv.GlobalVariables.g_PessoaEmail = loginInfo.pessoa_email;
                gv.GlobalVariables.g_IdGrupoAcesso = loginInfo.lp_fk_id_grupo_acesso;
                gv.GlobalVariables.g_GrupoAcessoNome = loginInfo.ga_nome;
                gv.GlobalVariables.g_GrupoAcessoComentario = loginInfo.ga_comentario;

                // Caso alguma tela esteja verificando o Role de acesso
                gv.GlobalVariables.g_IdAreaAcesso = loginInfo.id_area_acesso;
                gv.GlobalVariables.g_AreaAcessoNome = loginInfo.aa_nome;
                gv.GlobalVariables.g_AreaAcessocomentario = loginInfo.aa_comentario;
                gv.GlobalVariables.g_IdPostoAcesso = loginInfo.lp_fk_id_posto_acesso;
 
                // idUsuarioLogado and id_empresaUsuarioLogado are what
                // alterarCadastroInicialPessoa, agregarLoginEmpresa and consulta read when they
                // stamp or scope rows.
                gv.GlobalVariables.idUsuarioLogado = loginInfo.id_login_password;
                gv.GlobalVariables.nomeUsuarioLogado = loginInfo.pessoa_nome;
                gv.GlobalVariables.sobrenomeUsuarioLogado = loginInfo.pessoa_sobrenome;
                gv.GlobalVariables.emailUsuarioLogado = loginInfo.pessoa_email;
                gv.GlobalVariables.id_empresaUsuarioLogado = loginInfo.lp_fk_id_company;
                // This lookup runs synchronously on the UI thread, unlike the calls wrapped in
                // Task.Run.
                gv.GlobalVariables.paisIso2EmpresaUsuarioLogado = mclassAuxLogin.consultaPaisIso2Empresa(loginInfo.lp_fk_id_company);

                // Caso alguma outra tela esteja utilizando para mostrar textos de forma universal
                gv.GlobalVariables.g_TextoGeralMensagem = "LANLENOR";

                // Admin antes da matriz para usar fopencombinador em lanlenor_controle_acesso se sensor_pj_company estiver vazio
                bool usuarioAdminPreMatriz = false;
                await Task.Run(() =>
                {
                    // Group 1 counts as administrator outright, and the || short-circuits so
                    // f_EhLoginAdministrador is queried only for other groups.
                    usuarioAdminPreMatriz = gv.GlobalVariables.g_IdGrupoAcesso == 1
                        || mclassAuxLogin.f_EhLoginAdministrador(gv.GlobalVariables.g_IdLoginPassword);
                });
                if (usuarioAdminPreMatriz)
                {
                    await Task.Run(() =>
                    {
                        // Automatic activation is tried only when the company is not yet active,
                        // and the login's links are reloaded only when that activation reports
                        // success.
                        bool softwareJaAtivo = mclassAuxLogin.validaAtivacaoAtivaSoftware(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                        if (!softwareJaAtivo)
                        {
                            var tblAtivaSoftware = new classTblAtivaSoftware();
                            if (tblAtivaSoftware.ExecutarAtivacaoAutomatica(
                                gv.GlobalVariables.g_LoginPasswordIdEmpresa,
                                gv.GlobalVariables.g_IdLoginPassword))
                            {
                                mclassAuxLogin.f_RecarregarVinculosLogin(gv.GlobalVariables.g_IdLoginPassword);
                            }
                        }
                    });
                }

                // Recebe a Matriz de Controles de acesso
                gv.GlobalVariables.g_MatrizRole = mclassAuxLogin.getRolePermissaoSistema(gv.GlobalVariables.g_LoginPasswordIdEmpresa, gv.GlobalVariables.g_IdGrupoAcesso);
                // Both matrices are built from the company id and the group or post id set above,
                // after any automatic activation has run.
                gv.GlobalVariables.g_MatrizRolePermissaoPosto = mclassAuxLogin.getRolePermissaoPosto(gv.GlobalVariables.g_LoginPasswordIdEmpresa, gv.GlobalVariables.g_IdPostoAcesso);

                // Controle de recurso da empresa
                mclassAuxLogin.aplicarControleRecursoEmpresa(gv.GlobalVariables.g_LoginPasswordIdEmpresa);

                // Activation is read again because the administrator block above may have just
                // activated the company.
                bool softwareAtivado = false;
                await Task.Run(() =>
                {
                    softwareAtivado = mclassAuxLogin.validaAtivacaoAtivaSoftware(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                });

                gv.GlobalVariables.g_SoftwareAtivado = softwareAtivado;
                // Same administrator rule as above, now kept globally for other screens.
                gv.GlobalVariables.g_UsuarioAdministrador = gv.GlobalVariables.g_IdGrupoAcesso == 1
                    || mclassAuxLogin.f_EhLoginAdministrador(gv.GlobalVariables.g_IdLoginPassword);

                // Inactive software blocks only non-administrators; an administrator continues to
                // the key and licence checks.
                if (!softwareAtivado && !gv.GlobalVariables.g_UsuarioAdministrador)
                {
                    MessageBox.Show(
                        LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    pgbLogin.Visible = false;
                    return;
                }

                // Controle de acesso do sistema - Carregar variáveis
                await Task.Run(() =>
                {
                    // Both keys are read for the same company, and
                    // carregarVariaveisGlobaisControleAcessoPorEmpresa runs on a separate
                    // classAuxLogin instance created inside the task.
                    keyControle = mclassAuxLogin.consultaKeyControleAcesso(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                    keyControleUsuario = mclassAuxLogin.consultaKeyControleAcessoUsuario(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                    classAuxLogin classAuxLoginAsync = new classAuxLogin();
                    classAuxLoginAsync.carregarVariaveisGlobaisControleAcessoPorEmpresa(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                });

                 // PBar
                pgbLogin.Value = 70;
                // When the software is active or the user is an administrator, the key comparison
                // no longer decides the outcome.
                bool chaveControleValida = gv.GlobalVariables.g_SoftwareAtivado
                    || gv.GlobalVariables.g_UsuarioAdministrador;

                // Passes when the two keys are equal or chaveControleValida is true; for example,
                // different keys still pass for an administrator. Both operands are plain bools,
                // so | gives the same result as ||.
                if ((keyControle == keyControleUsuario) | chaveControleValida)
                {
                   // PBar
                   pgbLogin.Value = 90;

                    // Recebe controles do banco de dados
                    int qtdLicenca = mclassAuxLogin.consultaQuantidadeLicencaControleAcesso(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                    // Example: with 5 licences, a count of 4 lets this login in and records it
                    // through agregarControleLicencaLogin, while a count of 5 refuses it with the
                    // message further down.
                    qtdLog = mclassAuxLogin.consultaQuantidadeLoginLogado(gv.GlobalVariables.g_LoginPasswordIdEmpresa);

                    // Validação da quantidade de licença de acesso
                    if (qtdLicenca > qtdLog)
                    {
                        // Grava login na tabela controle de itens acesso
                        mclassAuxLogin.agregarControleLicencaLogin(gv.GlobalVariables.g_LoginPasswordLogin,
                            gv.GlobalVariables.g_PessoaNome, gv.GlobalVariables.g_PessoaSobrenome, gv.GlobalVariables.g_IdLoginPassword,
                            gv.GlobalVariables.g_LoginPasswordIdEmpresa, gv.GlobalVariables.g_IpLogado);

                        // Tipo de gestão do login
                        String modoLoginAcesso = "cliente";

                        if (modoLoginAcesso == "cliente")
                        {
                            // Carrega informações globais
                            gv.GlobalVariables.g_MatrizFTP = mclassAuxLogin.FTPLoginPassword
                            (gv.GlobalVariables.g_LoginPasswordIdEmpresa); //FTP do cliente definido na tabela loginpassword

                            // Row 0 of the FTP matrix supplies columns 3 to 8; Convert.ToInt32 on
                            // column 4 throws if that cell is not a number.
                            gv.GlobalVariables.g_FTPHost = gv.GlobalVariables.g_MatrizFTP[0, 3];
                            gv.GlobalVariables.g_FTPPorta = Convert.ToInt32(gv.GlobalVariables.g_MatrizFTP[0, 4]);
                            gv.GlobalVariables.g_FTPUsuario = gv.GlobalVariables.g_MatrizFTP[0, 5];
                            gv.GlobalVariables.g_FTPSenha = gv.GlobalVariables.g_MatrizFTP[0, 6];
                            gv.GlobalVariables.g_FTPModoTransferencia = gv.GlobalVariables.g_MatrizFTP[0, 7];
                            gv.GlobalVariables.g_FTPLocalDownload = gv.GlobalVariables.g_MatrizFTP[0, 8];

                            // Quando ativo - FTP do software
                            gv.GlobalVariables.g_FTPConectaServidorApp = mclassAuxLogin.consultaConectaFTPServidorApp(gv.GlobalVariables.g_LoginPasswordIdEmpresa);

                            // When the flag is 1, the client FTP values just set are overwritten
                            // by the general control settings, unless that query returns no row.
                            if(gv.GlobalVariables.g_FTPConectaServidorApp == 1)
                            {
                                CarregarFTPServidorApp();
                            }
                        }
                        else if (modoLoginAcesso == "publico")
                        {
                            vGetSetG = mclassAuxLogin.sc_ControleGeral(); ;
                            gv.GlobalVariables.g_FTPHost = vGetSetG[0].scg_ftp_host;
                            gv.GlobalVariables.g_FTPPorta = vGetSetG[0].scg_ftp_porta;
                            gv.GlobalVariables.g_FTPUsuario = vGetSetG[0].scg_ftp_usuario;
                            gv.GlobalVariables.g_FTPSenha = vGetSetG[0].scg_ftp_senha;
                            gv.GlobalVariables.g_FTPModoTransferencia = vGetSetG[0].scg_ftp_modo_transferencia;
                            gv.GlobalVariables.g_FTPLocalDownload = vGetSetG[0].scg_ftp_local_download;
                        }

                        //Controle de atualização do software
                        gv.GlobalVariables.g_HabilitaAtualizacaoGeral = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_ativar_atualizacao);//Isso significa libera o nó para verificação, se 0 nem sobe o soft
                        gv.GlobalVariables.g_HabilitaAtualizacaoObrigatoria = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_atualizacao_obrigatoria);
                        gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_versao_principal);
                        gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_versao_menor);
                        gv.GlobalVariables.g_AtualizaSoftwareVersaoParche = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_versao_parche);
                        gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_versao_build);
                        gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_versao_revisao);
                        
                        // Reads the same column as g_HabilitaAtualizacaoGeral.
                        gv.GlobalVariables.g_HabilitaUltimaVersao = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_ativar_atualizacao);
                        
                        gv.GlobalVariables.g_AtivarVideo = Convert.ToInt32(mclassAuxLogin.sc_ControleVersao()[0].scv_ativar_video);
                        gv.GlobalVariables.g_URLVideo = mclassAuxLogin.sc_ControleVersao()[0].scv_url_video;
                        gv.GlobalVariables.g_DescricaoReduzidaAtualizacao = mclassAuxLogin.sc_ControleVersao()[0].scv_descricao_reduzida_atualizacao.ToCharArray();
                        gv.GlobalVariables.g_scg_descricao_atualizacao = mclassAuxLogin.sc_ControleVersao()[0].scv_descricao_atualizacao;
                        gv.GlobalVariables.g_DataLancamento = mclassAuxLogin.sc_ControleVersao()[0].scv_data_lancamento;
                        gv.GlobalVariables.g_EstadoDesenvolvimento = mclassAuxLogin.sc_ControleVersao()[0].scv_estado_desenvolvimento;

                        // Define a necessidade de atualização
                        if (gv.GlobalVariables.g_HabilitaAtualizacaoGeral == 1)//habilita a o formulario de verificacao de atualizacao
                        {
                            // Faz a verificação de usar ou é a última versão
                            if (gv.GlobalVariables.g_HabilitaUltimaVersao == 1)//coloquei 1 que é a versão mais nova
                            {
                                // The five version parts are compared as tuples, left to right.
                                // Installed (2, 3, 0, 0, 0) against published (2, 4, 0, 0, 0)
                                // compares below zero and turns the update on, while an equal or
                                // newer installed version turns it off.
                                if ((gv.GlobalVariables.g_SoftwareVersaoPrincipal, gv.GlobalVariables.g_SoftwareVersaoMenor, gv.GlobalVariables.g_SoftwareVersaoParche,
                                gv.GlobalVariables.g_SoftwareVersaoBuild, gv.GlobalVariables.g_SoftwareVersaoRevision).CompareTo((gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal,
                                gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor, gv.GlobalVariables.g_AtualizaSoftwareVersaoParche, gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild,
                                gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision)) < 0)
                                    gv.GlobalVariables.g_AtivarAtualizacao = 1;
                                else
                                    gv.GlobalVariables.g_AtivarAtualizacao = 0;
                            }
                            else
                            {
                                gv.GlobalVariables.g_AtivarAtualizacao = 0;
                            }
                        }
                        else
                        {
                            gv.GlobalVariables.g_AtivarAtualizacao = 0;
                        }

                        // For a Velopack installation the in-app update flag is cleared and
                        // updating is left to the background scheduler.
                        if (AtualizacaoAmbiente.EhInstalacaoVelopack)
                        {
                            gv.GlobalVariables.g_AtivarAtualizacao = 0;
                            AtualizacaoAgendador.IniciarEmSegundoPlano();
                        }

                        var nlc_nome_1 = mclassAuxLogin.getBuscaConfiguraNomeLableCodProd(gv.GlobalVariables.g_LoginPasswordIdEmpresa);


                        // Label names are copied only when the lookup returned at least one row;
                        // otherwise the six globals keep their previous values.
                        if (nlc_nome_1 != null && nlc_nome_1.Count > 0)
                        {
                            gv.GlobalVariables.g_nlcNome_1 = nlc_nome_1[0].nlc_nome_1;
                            gv.GlobalVariables.g_nlcNome_2 = nlc_nome_1[0].nlc_nome_2;
                            gv.GlobalVariables.g_nlcNome_3 = nlc_nome_1[0].nlc_nome_3;
                            gv.GlobalVariables.g_nlcNome_4 = nlc_nome_1[0].nlc_nome_4;
                            gv.GlobalVariables.g_nlcNome_5 = nlc_nome_1[0].nlc_nome_5;
                            gv.GlobalVariables.g_nlcNome_6 = nlc_nome_1[0].nlc_nome_6;
                        }

                        // PBar
                        pgbLogin.Value = 100;

                        // The login form hides only once the main form is visible, waits while the
                        // main form is open, and closes when ShowDialog returns.
                        frmPrincipal f2 = new frmPrincipal();

                        f2.Shown += (remetente, argumentos) =>
                        {
                            this.Hide();
                        };

                        f2.ShowDialog();
                        Close();
                    }
                    else
                    {
                        // Reached when the licences are all in use.
                        MessageBox.Show(LanguageManager.T(""), LanguageManager.T(""),
                           MessageBoxButtons.OK, MessageBoxIcon.Warning);

                        pgbLogin.Visible = false;
                    }
                }
                else
                {
                    // Reached when the control keys differ and the user is neither on activated
                    // software nor an administrator.
                    MessageBox.Show(LanguageManager.T(""), gv.GlobalVariables.g_TextoGeralMensagem,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    pgbLogin.Visible = false;
                }
            }
            else
            {
                // Shown when no login matched, or when the match is inactive or marked deleted.
                MessageBox.Show(LanguageManager.T("mb_c52664813e"), gv.GlobalVariables.g_TextoGeralMensagem,
                     MessageBoxButtons.OK, MessageBoxIcon.Warning);

                pgbLogin.Visible = false;
            }
        }

        /// <summary>
        /// Shows g_MatrizRolePermissaoPosto as text, one matrix row per line with tab-separated
        /// cells, or a notice when the matrix has not been set.
        /// </summary>
        public void ImprimirValoresMatrizRolePermissaoPosto()
{
    if (gv.GlobalVariables.g_MatrizRolePermissaoPosto != null)
    {
        int linhas = gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(0);
        int colunas = gv.GlobalVariables.g_MatrizRolePermissaoPosto.GetLength(1);

        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < linhas; i++)
        {
            for (int j = 0; j < colunas; j++)
            {
                sb.Append(gv.GlobalVariables.g_MatrizRolePermissaoPosto[i, j].ToString() + "\t");
            }
            sb.AppendLine();
        }

        MessageBox.Show(sb.ToString(), "Valores da Matriz Role Permissão Posto");
    }
    else
    {
        MessageBox.Show("A matriz está vazia ou não inicializada.", LanguageManager.T(""));
    }
}


        /// <summary>
        /// Static, so it creates its own classAuxLogin. When sc_ControleGeral returns no rows, the
        /// FTP globals keep the client values loaded earlier.
        /// </summary>
        private static void CarregarFTPServidorApp()
        {
            classAuxLogin classAuxLoginAsync = new classAuxLogin();

            List<GetSetManagement.GetSetGlobal> vGetSetG = classAuxLoginAsync.sc_ControleGeral();

            if (vGetSetG.Count == 0)
            {
                return;
            }

            gv.GlobalVariables.g_FTPHost = vGetSetG[0].scg_ftp_host;
            gv.GlobalVariables.g_FTPPorta = vGetSetG[0].scg_ftp_porta;
            gv.GlobalVariables.g_FTPUsuario = vGetSetG[0].scg_ftp_usuario;
            gv.GlobalVariables.g_FTPSenha = vGetSetG[0].scg_ftp_senha;
            gv.GlobalVariables.g_FTPModoTransferencia = vGetSetG[0].scg_ftp_modo_transferencia;
            gv.GlobalVariables.g_FTPLocalDownload = vGetSetG[0].scg_ftp_local_download;
        }

        /// <summary>
        /// The login form stays hidden while registration is open modally and closes once it
        /// returns.
        /// </summary>
        private void lblFazerCadastro_Click(object sender, EventArgs e)
        {
            this.Hide();
            frmCadastroInicial cadastroInicialLANLENOR = new frmCadastroInicial();
            cadastroInicialLANLENOR.ShowDialog();
            Close();
        }

        /// <summary>
        /// Puts the cursor in the password box when the form is first displayed.
        /// </summary>
        private void FormLogin4_Shown(object sender, EventArgs e)
        {
            txtpass.Focus();
        }

        /// <summary>
        /// Opened non-modally, so the login form stays usable while recovery is open.
        /// </summary>
        private void lblRecuperarSenha_Click(object sender, EventArgs e)
        {
            frmRecuperarSenha f2 = new frmRecuperarSenha();
            f2.Show();
        }

        /// <summary>
        /// Releases the designer components container only when disposing, then lets the base form
        /// dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
