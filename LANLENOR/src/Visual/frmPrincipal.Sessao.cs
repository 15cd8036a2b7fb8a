/*
 * Renews the logged-in user's session from the login and password kept in gv.GlobalVariables. It
 * re-fetches the account, role matrices, per-company settings, FTP settings, product label names
 * and version-control data, writes each result into shared static fields, and then reapplies menu
 * permissions. Each lookup runs on a thread-pool task through one classAuxLogin instance and is
 * awaited, so the form stays responsive while the progress bar reports fixed milestones. Later
 * steps read the company, group and post ids written in step 2, so the step order must be kept.
 * The Dispose override releases the designer components before the base form.
 */
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Threading.Tasks;
using System.Windows.Forms;
using static LANLENOR.Visual.FormLogin4.classAuxLogin;

namespace LANLENOR.Visual
{
    public partial class frmPrincipal : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Disposes the designer component container only on the Dispose(true) path. When disposing
        /// is false, only the base class cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Event handlers must be async void. Exceptions thrown after any await are caught by the
        /// handler's own try/catch and shown through ErroHelper.
        /// </summary>
        private async void tsmiRenovarSessao_Click(object sender, EventArgs e)
        {
            // The credentials are not prompted for here; they are the values stored in the globals
            // by the earlier login.
            string login = gv.GlobalVariables.g_LoginPasswordLogin;
            string senha = gv.GlobalVariables.g_LoginPasswordSenha;

            // If either value is null or empty, the method returns before any control state is
            // changed, so there is nothing to restore and the finally block is not involved.
            if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(senha))
            {
                MessageBox.Show(
                    LanguageManager.T("tx_542efb46bf") + LanguageManager.T("tx_966e5888f0"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            // Disabling the menu item stops a second click from starting an overlapping renewal
            // while the awaits are pending. The finally block re-enables it on every path past
            // this point.
            this.tsmiRenovarSessao.Enabled = false;
            this.tspbProgressBarPrincipal.Visible = true;
            this.tslbPercetPrincipal.Visible = true;
            this.Cursor = Cursors.WaitCursor;

            try
            {
                // The progress values are fixed milestones (5, 25, 35, 55, 65, 75, 85, 95, 100),
                // not measured amounts of work.
                f_AtualizarProgressoPrincipal(5, LanguageManager.T("tx_12f5a1eebd"));

                // 1 - Renova os dados do login.
                FormLogin4.classAuxLogin? mclassAuxLogin = null;
                FormLogin4.classAuxLogin.LoginInfo? loginInfo = null;

                // The instance is created inside the task and captured by the closure. Every later
                // task reuses it, so those steps depend on this await having completed.
                await Task.Run(() =>
                {
                    mclassAuxLogin = new FormLogin4.classAuxLogin();
                    loginInfo = mclassAuxLogin.existeLoginPassword(login, senha);
                });

                // Renewal stops if no record comes back, the credentials do not match, lp_ativar
                // is anything but exactly 1, or lp_excluir is anything but 0. For example,
                // lp_ativar 1 with lp_excluir 1 is rejected. The return still runs the finally
                // block.
                if (loginInfo == null ||
                    !loginInfo.existeLoginPassword ||
                    loginInfo.lp_ativar != 1 ||
                    loginInfo.lp_excluir != 0)
                {
                    MessageBox.Show(
                        LanguageManager.T("mb_e959711c1e") + LanguageManager.T("tx_dd935df52d") + LanguageManager.T("tx_ded3b5e42f"),
                        gv.GlobalVariables.g_TextoGeralMensagem,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                f_AtualizarProgressoPrincipal(25, LanguageManager.T("tx_0a5204ab29"));

                // 2 - Atualiza as variáveis globais de login.
                gv.GlobalVariables.g_IdLoginPassword = loginInfo.id_login_password;
                // The session globals are overwritten only after validation has passed. A rejected
                // account therefore leaves the previous session values untouched.
                gv.GlobalVariables.g_LoginPasswordLogin = loginInfo.lp_login;
                gv.GlobalVariables.g_LoginPasswordTipoUsuario = loginInfo.lp_tipo_usuario;
                gv.GlobalVariables.g_LoginPasswordAtivar = loginInfo.lp_ativar;
                gv.GlobalVariables.g_LoginPasswordExcluir = loginInfo.lp_excluir;
                gv.GlobalVariables.g_LoginPasswordIdEmpresa = loginInfo.lp_fk_id_company;

                gv.GlobalVariables.g_PessoaNome = loginInfo.pessoa_nome;
                gv.GlobalVariables.g_PessoaSobrenome = loginInfo.pessoa_sobrenome;
                gv.GlobalVariables.g_PessoaEmail = loginInfo.pessoa_email;

                gv.GlobalVariables.g_IdGrupoAcesso = loginInfo.lp_fk_id_grupo_acesso;
                gv.GlobalVariables.g_GrupoAcessoNome = loginInfo.ga_nome;
                gv.GlobalVariables.g_GrupoAcessoComentario = loginInfo.ga_comentario;

                gv.GlobalVariables.g_IdAreaAcesso = loginInfo.id_area_acesso;
                gv.GlobalVariables.g_AreaAcessoNome = loginInfo.aa_nome;
                gv.GlobalVariables.g_AreaAcessocomentario = loginInfo.aa_comentario;

                gv.GlobalVariables.g_IdPostoAcesso = loginInfo.lp_fk_id_posto_acesso;

                // The UsuarioLogado fields receive the same id, name, surname, email and company
                // as the fields above, under a second set of names. Code reading either set sees
                // the renewed values.
                gv.GlobalVariables.idUsuarioLogado = loginInfo.id_login_password;
                gv.GlobalVariables.nomeUsuarioLogado = loginInfo.pessoa_nome;
                gv.GlobalVariables.sobrenomeUsuarioLogado = loginInfo.pessoa_sobrenome;
                gv.GlobalVariables.emailUsuarioLogado = loginInfo.pessoa_email;
                gv.GlobalVariables.id_empresaUsuarioLogado = loginInfo.lp_fk_id_company;

                f_AtualizarProgressoPrincipal(35, LanguageManager.T("tx_a5699b24dd"));

                // 3 - Atualiza as permissões da tela principal.
                await Task.Run(() =>
                {
                    // Both role lookups read the company, group and post ids from the globals just
                    // written in step 2. Moving this block earlier would query with the old
                    // session's ids.
                    gv.GlobalVariables.g_MatrizRole = mclassAuxLogin.getRolePermissaoSistema(
                        gv.GlobalVariables.g_LoginPasswordIdEmpresa,
                        gv.GlobalVariables.g_IdGrupoAcesso);

                    gv.GlobalVariables.g_MatrizRolePermissaoPosto = mclassAuxLogin.getRolePermissaoPosto(
                        gv.GlobalVariables.g_LoginPasswordIdEmpresa,
                        gv.GlobalVariables.g_IdPostoAcesso);

                    // Runs in the same task after both role matrices have been assigned. The next
                    // step does not start until this whole task finishes.
                    mclassAuxLogin.aplicarControleRecursoEmpresa(
                        gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                });
                f_AtualizarProgressoPrincipal(55, LanguageManager.T("tx_544725240f"));

                await Task.Run(() =>
                {
                    mclassAuxLogin.carregarVariaveisGlobaisControleAcessoPorEmpresa(
                        gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                });

                f_AtualizarProgressoPrincipal(65, LanguageManager.T("tx_83bfaf041b"));

                // 4 - Atualiza as configurações de FTP da empresa do login.
                await Task.Run(() =>
                {
                    gv.GlobalVariables.g_MatrizFTP = mclassAuxLogin.FTPLoginPassword(
                        gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                });

                // Only the first row of the matrix is used: columns 3 to 8 hold host, port, user,
                // password, transfer mode and download location. When the matrix is null or has
                // zero rows, the previous FTP globals remain. A non-numeric port text makes
                // Convert.ToInt32 throw, which lands in the catch.
                if (gv.GlobalVariables.g_MatrizFTP != null && gv.GlobalVariables.g_MatrizFTP.GetLength(0) > 0)
                {
                    gv.GlobalVariables.g_FTPHost = gv.GlobalVariables.g_MatrizFTP[0, 3];
                    gv.GlobalVariables.g_FTPPorta = Convert.ToInt32(gv.GlobalVariables.g_MatrizFTP[0, 4]);
                    gv.GlobalVariables.g_FTPUsuario = gv.GlobalVariables.g_MatrizFTP[0, 5];
                    gv.GlobalVariables.g_FTPSenha = gv.GlobalVariables.g_MatrizFTP[0, 6];
                    gv.GlobalVariables.g_FTPModoTransferencia = gv.GlobalVariables.g_MatrizFTP[0, 7];
                    gv.GlobalVariables.g_FTPLocalDownload = gv.GlobalVariables.g_MatrizFTP[0, 8];
                }

                // 5 - Usa o FTP do servidor da aplicação quando a empresa estiver configurada para isso.
                await Task.Run(() =>
                {
                    // When the company flag equals exactly 1, the company FTP values set above are
                    // replaced by the first row of the general control settings. Any other flag
                    // value, or an empty settings list, keeps the company values.
                    gv.GlobalVariables.g_FTPConectaServidorApp = mclassAuxLogin.consultaConectaFTPServidorApp(
                        gv.GlobalVariables.g_LoginPasswordIdEmpresa);

                    if (gv.GlobalVariables.g_FTPConectaServidorApp == 1)
                    {
                        FormLogin4.classAuxLogin temp = new FormLogin4.classAuxLogin();
                        List<GetSetGlobal> getSetGlobal = temp.sc_ControleGeral();

                        if (getSetGlobal.Count > 0)
                        {
                            gv.GlobalVariables.g_FTPHost = getSetGlobal[0].scg_ftp_host;
                            gv.GlobalVariables.g_FTPPorta = getSetGlobal[0].scg_ftp_porta;
                            gv.GlobalVariables.g_FTPUsuario = getSetGlobal[0].scg_ftp_usuario;
                            gv.GlobalVariables.g_FTPSenha = getSetGlobal[0].scg_ftp_senha;
                            gv.GlobalVariables.g_FTPModoTransferencia = getSetGlobal[0].scg_ftp_modo_transferencia;
                            gv.GlobalVariables.g_FTPLocalDownload = getSetGlobal[0].scg_ftp_local_download;
                        }
                    }
                });

                f_AtualizarProgressoPrincipal(75, LanguageManager.T("tx_ff68eec68a"));

                // The variable is assigned inside the task and read only after the await returns,
                // so the read sees the task's result.
                List<GetSetGlobal>? vNomeLableCodProd = null;

                await Task.Run(() =>
                {
                    vNomeLableCodProd = mclassAuxLogin.getBuscaConfiguraNomeLableCodProd(gv.GlobalVariables.g_LoginPasswordIdEmpresa);
                });

                // The six label names come from the first row. When the result is null or empty,
                // the previous names are kept.
                if (vNomeLableCodProd != null && vNomeLableCodProd.Count > 0)
                {
                    gv.GlobalVariables.g_nlcNome_1 = vNomeLableCodProd[0].nlc_nome_1;
                    gv.GlobalVariables.g_nlcNome_2 = vNomeLableCodProd[0].nlc_nome_2;
                    gv.GlobalVariables.g_nlcNome_3 = vNomeLableCodProd[0].nlc_nome_3;
                    gv.GlobalVariables.g_nlcNome_4 = vNomeLableCodProd[0].nlc_nome_4;
                    gv.GlobalVariables.g_nlcNome_5 = vNomeLableCodProd[0].nlc_nome_5;
                    gv.GlobalVariables.g_nlcNome_6 = vNomeLableCodProd[0].nlc_nome_6;
                }

                f_AtualizarProgressoPrincipal(85, LanguageManager.T("tx_baa35f6295"));

                // 6 - Atualiza informações de versão.
                List<GetSetGlobal>? vControleVersao = null;

                await Task.Run(() =>
                {
                    vControleVersao = mclassAuxLogin.sc_ControleVersao();
                });

                if (vControleVersao != null && vControleVersao.Count > 0)
                {
                    // Each version and flag field passes through Convert.ToInt32, so non-numeric
                    // text throws and ends the renewal in the catch.
                    gv.GlobalVariables.g_HabilitaAtualizacaoGeral = Convert.ToInt32(vControleVersao[0].scv_ativar_atualizacao);
                    gv.GlobalVariables.g_HabilitaAtualizacaoObrigatoria = Convert.ToInt32(vControleVersao[0].scv_atualizacao_obrigatoria);

                    gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal = Convert.ToInt32(vControleVersao[0].scv_versao_principal);
                    gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor = Convert.ToInt32(vControleVersao[0].scv_versao_menor);
                    gv.GlobalVariables.g_AtualizaSoftwareVersaoParche = Convert.ToInt32(vControleVersao[0].scv_versao_parche);
                    gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild = Convert.ToInt32(vControleVersao[0].scv_versao_build);
                    gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision = Convert.ToInt32(vControleVersao[0].scv_versao_revisao);

                    gv.GlobalVariables.g_HabilitaUltimaVersao = Convert.ToInt32(vControleVersao[0].scv_ativar_atualizacao);

                    gv.GlobalVariables.g_AtivarVideo = Convert.ToInt32(vControleVersao[0].scv_ativar_video);
                    gv.GlobalVariables.g_URLVideo = vControleVersao[0].scv_url_video;
                    gv.GlobalVariables.g_scg_descricao_atualizacao = vControleVersao[0].scv_descricao_atualizacao;
                    gv.GlobalVariables.g_DataLancamento = vControleVersao[0].scv_data_lancamento;
                    gv.GlobalVariables.g_EstadoDesenvolvimento = vControleVersao[0].scv_estado_desenvolvimento;

                    // The reduced description is replaced only when the source is non-null.
                    // Otherwise the previous char array stays.
                    if (vControleVersao[0].scv_descricao_reduzida_atualizacao != null)
                    {
                        gv.GlobalVariables.g_DescricaoReduzidaAtualizacao =
                            vControleVersao[0].scv_descricao_reduzida_atualizacao.ToCharArray();
                    }

                    // Marks an update as available only when both flags are 1 and the running
                    // version is lower. Tuple CompareTo compares element by element: running
                    // (2,3,0,10,0) against published (2,3,1,0,0) is decided at the third element,
                    // 0 < 1, so the flag becomes 1. Equal tuples give 0, so the flag becomes 0.
                    if (gv.GlobalVariables.g_HabilitaAtualizacaoGeral == 1 &&
                        gv.GlobalVariables.g_HabilitaUltimaVersao == 1)
                    {
                        if ((gv.GlobalVariables.g_SoftwareVersaoPrincipal,
                            gv.GlobalVariables.g_SoftwareVersaoMenor,
                            gv.GlobalVariables.g_SoftwareVersaoParche,
                            gv.GlobalVariables.g_SoftwareVersaoBuild,
                            gv.GlobalVariables.g_SoftwareVersaoRevision).CompareTo((gv.GlobalVariables.g_AtualizaSoftwareVersaoPrincipal,
                            gv.GlobalVariables.g_AtualizaSoftwareVersaoMenor,
                            gv.GlobalVariables.g_AtualizaSoftwareVersaoParche,
                            gv.GlobalVariables.g_AtualizaSoftwareVersaoBuild,
                            gv.GlobalVariables.g_AtualizaSoftwareVersaoRevision)) < 0)
                        {
                            gv.GlobalVariables.g_AtivarAtualizacao = 1;
                        }
                        else
                        {
                            gv.GlobalVariables.g_AtivarAtualizacao = 0;
                        }
                    }
                    else
                    {
                        // This reset happens only when the version list had a row. With an empty
                        // list, g_AtivarAtualizacao keeps its previous value.
                        gv.GlobalVariables.g_AtivarAtualizacao = 0;
                    }
                }

                f_AtualizarProgressoPrincipal(95, LanguageManager.T("tx_c690ad0bef"));

                // 7 - Reaplica menu e permissões já carregadas.
                f_AplicarPermissoesMenu();

                f_AtualizarProgressoPrincipal(100, LanguageManager.T("tx_7330092df2"));

                // The cursor is reset before the modal confirmation so that the message box is not
                // shown with the wait cursor.
                this.Cursor = Cursors.Default;

                MessageBox.Show(
                    LanguageManager.T("mb_65273b346b"),
                    gv.GlobalVariables.g_TextoGeralMensagem,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                // Values written by steps that finished before the exception stay in the globals,
                // so a failure midway leaves a mix of renewed and previous values.
                ErroHelper.Mostrar(ex, "Error al renovar la sesión");
            }
            finally
            {
                // The finally block runs after success, after an exception, and after the early
                // return for a rejected account, restoring the status bar and menu item in each
                // case.
                this.Cursor = Cursors.Default;

                this.tspbProgressBarPrincipal.Visible = false;
                // Resetting the value lets the next renewal start its progress from zero instead
                // of the last milestone reached.
                this.tspbProgressBarPrincipal.Value = 0;
                this.tslbPercetPrincipal.Visible = false;
                this.tslbPercetPrincipal.Text = "";

                this.tsmiRenovarSessao.Enabled = true;
            }
        }
    }
}
