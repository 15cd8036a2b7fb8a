/*
 * Carries data for many unrelated record kinds in one flat class of public auto-properties,
 * grouped by shared name prefixes such as cli_, arquivo_, cp_, rps_, rpp_, sca_, oc_, poc_, rd_,
 * orc_, ori_, for_ and cdi_. The class has no constructor, methods or validation. Every property
 * therefore starts at its type's default: 0 for numbers, null for strings and nullable types,
 * false for bools, DateTime.MinValue for DateTime. After that it holds whatever a caller assigns.
 * The groups share no state beyond living on the same instance, so setting one group leaves the
 * others untouched. System supplies DateTime and Nullable, and System.Drawing supplies the one
 * Color property.
 */
using System;
using System.Drawing;

namespace LANLENOR.GetSetManagement
{
    /// <summary>
    /// Because every group lives on one class, a single instance can carry values from several
    /// groups at once. Nothing here clears, checks or links the fields a given use leaves unset.
    /// </summary>
    public class GetSetGlobal
    {
        /// <summary>
        /// Starts at 0 like every int here, so an instance whose id was never set cannot be told
        /// apart from one holding a stored 0.
        /// </summary>
        public int cli_id_client { get; set; }
        public string cli_nome { get; set; }
        public string cli_unidade { get; set; }
        public int lp_fk_id_area_acesso { get; set; }
        public int lp_fk_id_posto_acesso { get; set; }
        public int lp_fk_id_grupo_acesso { get; set; }
        /// <summary>
        /// Flag-like values such as cli_excluir and cli_ativo are plain ints, not bools. No range
        /// is enforced, so 2 or -1 are stored as readily as 0 or 1.
        /// </summary>
        public int cli_excluir { get; set; }
        public int cli_ativo { get; set; }

        /// <summary>
        /// fprod_nome stays null until assigned, so calling a string method on it before then
        /// throws NullReferenceException.
        /// </summary>
        public int id_familia_produto { get; set; }
        public string fprod_nome { get; set; }
        public int fprod_ativo { get; set; }
        public int fprod_excluir { get; set; }

        /// <summary>
        /// Only the flag pairs for the tima_ and tide_ groups sit here. Their id and name
        /// properties appear further down, and nothing links the two places.
        /// </summary>
        public int tima_ativo { get; set; }
        public int tima_excluir { get; set; }

        public int tide_ativo { get; set; }
        public int tide_excluir { get; set; }

        /// <summary>
        /// With mp_id_area_acesso, mp_id_posto_acesso and mp_id_grupo_acesso, this carries four int
        /// references. Nothing checks that they point at matching records.
        /// </summary>
        public int id_material_produto_fabricante { get; set; }
        public string mp_nome { get; set; }
        public string mp_comentario { get; set; }
        public int mp_id_area_acesso { get; set; }
        public int mp_id_posto_acesso { get; set; }
        public int mp_id_grupo_acesso { get; set; }

        public int id_tipo_desenho { get; set; }
        public string tide_nome { get; set; }

        public int id_tipo_maquina { get; set; }
        public string tima_nome { get; set; }

        public string tima_comentario { get; set; }

        public int id_login_empresa { get; set; }
        public int logemp_fk_id_empresa { get; set; }

        public string pessoa_nome { get; set; }
        public string pessoa_sobrenome { get; set; }
        public string pessoa_email { get; set; }

        /// <summary>
        /// Typed object, so it can hold a boxed number, DBNull.Value or null. Reading it back as
        /// int needs an unboxing cast, which throws InvalidCastException if the box holds another
        /// numeric type such as a boxed long.
        /// </summary>
        public object pessoa_fk_id_fornecedor { get; set; }
        /// <summary>
        /// A short holds -32768 to 32767. Assigning an int needs an explicit cast, and in an
        /// unchecked context 40000 wraps to -25536.
        /// </summary>
        public short pessoa_fornecedor_acesso_sistema { get; set; }

        /// <summary>
        /// Not computed from pessoa_nome and pessoa_sobrenome; a caller that changes either name
        /// leaves this value as it was.
        /// </summary>
        public string nome_completo { get; set; }


        /// <summary>
        /// Every arquivo_fk_ reference is a non-nullable int, so a missing reference can only show
        /// up as 0.
        /// </summary>
        public int arquivo_fk_id_company { get; set; }
        public int id_arquivo { get; set; }
        public int arquivo_fk_id_cliente { get; set; }
        public int arquivo_fk_id_codigo_produto { get; set; }
        public int arquivo_fk_id_familia_produto { get; set; }
        public int arquivo_fk_id_material_produto_fabricante { get; set; }
        public int arquivo_fk_id_tipo_maquina { get; set; }
        public string arquivo_descricao_produto { get; set; }
        public string arquivo_codigo_arquivo { get; set; }
        public string arquivo_revisao { get; set; }
        public string arquivo_revisao_produto { get; set; }

        /// <summary>
        /// The revision date is a string, so ordering compares text: ordinal comparison puts
        /// "10/01" before "9/01" because '1' sorts before '9'.
        /// </summary>
        public string arquivo_data_revisao { get; set; }
        public string arquivo_revisao_descricao { get; set; }
        public string arquivo_comentario { get; set; }
        /// <summary>
        /// A float keeps about seven significant digits. 1234567.89 is stored as 1234567.875, and
        /// 0.1 is not exact, so equality tests on this value can fail.
        /// </summary>
        public float arquivo_peso_produto_kg { get; set; }
        /// <summary>
        /// arquivo_ativo_bd (int) and arquivo_ativo (string) are separate properties; setting one
        /// does not update the other.
        /// </summary>
        public int arquivo_ativo_bd { get; set; }
        public string arquivo_ativo { get; set; }
        public int arquivo_excluir { get; set; }
        public int arquivo_fk_id_tipo_arquivo { get; set; }
        public int arquivo_fk_id_autor { get; set; }
        public int arquivo_fk_id_revisado_por { get; set; }
        public int arquivo_fk_id_aprovado_por { get; set; }

        /// <summary>
        /// The full path and the file name are stored independently; nothing checks that the name
        /// matches the end of the path.
        /// </summary>
        public string arquivo_full_path_arquivo { get; set; }
        public string arquivo_nome_arquivo { get; set; }
        /// <summary>
        /// A float like the weight above, so large sizes lose precision: past 16,777,216 not every
        /// whole number can be represented.
        /// </summary>
        public float arquivo_tamanho_arquivo { get; set; }



        public int idRegistradorArquivo { get; set; }

        /// <summary>
        /// These name strings are not tied to arquivo_fk_id_autor, arquivo_fk_id_revisado_por or
        /// arquivo_fk_id_aprovado_por. Changing an id leaves the names as they were.
        /// </summary>
        public string autorNome { get; set; }
        public string autorSobrenome { get; set; }
        public string revisadoNome { get; set; }
        public string revisadoSobrenome { get; set; }
        public string aprovadoNome { get; set; }
        public string aprovadoSobrenome { get; set; }
        public string nomeRegistrador { get; set; }
        public string sobrenomeRegistrador { get; set; }
        public string emailRegistrador { get; set; }


        /// <summary>
        /// A count that starts at 0; nothing here updates it when other properties change.
        /// </summary>
        public int totalDesTecEncontrados { get; set; }
        public string arquivoFTP { get; set; }
        public string arquivo_upload_crypto { get; set; }
        public int arquivo_stop_download { get; set; }
        /// <summary>
        /// arquivo_timestamp is a string, while oc_timestamp further down is a DateTime, so
        /// timestamps in this class do not share one type.
        /// </summary>
        public string arquivo_timestamp { get; set; }
        /// <summary>
        /// Nothing here increments this int. At int.MaxValue (2,147,483,647), an unchecked
        /// increment wraps to -2,147,483,648.
        /// </summary>
        public int arquivo_contador_alteracao { get; set; }
        /// <summary>
        /// The slots cp_codigo_produto_1 to _5, together with the sap, fab_secundario and antigo
        /// codes, are separate strings with no ordering or uniqueness rule among them.
        /// </summary>
        public string cp_codigo_produto_1 { get; set; }
        public int cp_id_codigo_produto { get; set; }
        public string cp_codigo_produto_fab_secundario { get; set; }
        public string cp_codigo_produto_sap { get; set; }

        public string cp_codigo_produto_antigo { get; set; }

        public string cp_codigo_produto_2 { get; set; }
        public string cp_codigo_produto_3 { get; set; }
        public string cp_codigo_produto_4 { get; set; }
        public string cp_codigo_produto_5 { get; set; }


        public string cp_nome_produto { get; set; }
        /// <summary>
        /// An int quantity, so it cannot hold fractions, unlike ori_quantidade further down, which
        /// is a decimal.
        /// </summary>
        public int cp_qnt_produto_maquina { get; set; }
        /// <summary>
        /// Stored as text, so any numeric use needs parsing, and int.Parse throws FormatException
        /// on input such as "12h".
        /// </summary>
        public string cp_vida_util_hora { get; set; }
        public string cp_comentario { get; set; }
        /// <summary>
        /// Creation date, creation time and cp_timestamp are three separate strings; nothing keeps
        /// them consistent.
        /// </summary>
        public string cp_data_criacao { get; set; }
        public string cp_hora_criacao { get; set; }
        public string cp_timestamp { get; set; }
        public int cp_ativo { get; set; }
        public int cp_excluir { get; set; }
        public int cp_fk_id_cliente { get; set; }
        public int cp_fk_id_familia_produto { get; set; }
        public int cp_fk_id_tipo_maquina { get; set; }
        public int cp_fk_id_familia_maquina { get; set; }
        public int cp_fk_id_login_password { get; set; }
        public int cp_fk_id_company { get; set; }

        public int id_familia_maquina { get; set; }
        public string fmaq_nome { get; set; }
        public string fmaq_comentario { get; set; }
        public int fmaq_id_client { get; set; }
        public int fmaq_excluir { get; set; }
        public int fmaq_ativo { get; set; }



        public int id_grupo_funcional { get; set; }
        public string gf_nome_grupo_funcional { get; set; }
        public string gf_objetivo { get; set; }
        /// <summary>
        /// gf_nivel holds any int; no range or order among levels is enforced here.
        /// </summary>
        public int gf_nivel { get; set; }
        public int gf_ativar { get; set; }
        public int gf_excluir { get; set; }
        public string gf_timestamp { get; set; }

        /// <summary>
        /// The gfu_ name, email and area name strings sit beside their ids as separate values, so
        /// they do not change when the ids do.
        /// </summary>
        public int gf_id_usuario { get; set; }
        public int gfu_id_login_password { get; set; }
        public string gfu_pessoa_nome { get; set; }
        public string gfu_pessoa_sobrenome { get; set; }
        public string gfu_pessoa_email { get; set; }
        public int gfu_id_area_acesso { get; set; }
        public string gfu_aa_nome { get; set; }
        public int gfu_nivel { get; set; }

        public int id_lista_arquivo { get; set; }
        public string la_nome_lista_arquivo { get; set; }
        public string la_comentario { get; set; }
        public int la_fk_id_tipo_desenho { get; set; }
        /// <summary>
        /// la_tide_nome is its own string beside la_fk_id_tipo_desenho; the class does not look one
        /// up from the other.
        /// </summary>
        public string la_tide_nome { get; set; }
        public int la_ativar { get; set; }
        public int la_excluir { get; set; }
        public string la_timestamp { get; set; }
        public int la_id_usuario { get; set; }

        public int id_lista_arquivo_item { get; set; }
        /// <summary>
        /// An int with no uniqueness or gap check, so two instances may carry the same sequence
        /// value.
        /// </summary>
        public int lai_sequencia { get; set; }
        public string lai_nome_arquivo { get; set; }
        public string lai_comentario { get; set; }

        public string desenho_codigo_produto_fab_secundario { get; set; }


        /// <summary>
        /// These strings are separate from the cp_ code fields above; nothing copies values between
        /// them.
        /// </summary>
        public string arquivo_codigo_produto_fabricante { get; set; }
        public string arquivo_codigo_produto_cliente { get; set; }

        public int arquivo_fk_id_familia_maquina { get; set; }





        /// <summary>
        /// The ga_, pa_ and aa_ blocks each start with an id followed by name and comment strings.
        /// Their flags default to 0.
        /// </summary>
        public int id_grupo_acesso { get; set; }
        public string ga_nome { get; set; }
        public string ga_comentario { get; set; }
        public int ga_excluir { get; set; }
        public int ga_ativo { get; set; }
        public int ga_fk_id_company { get; set; }

        public int id_posto_acesso { get; set; }
        public string pa_nome { get; set; }
        public string pa_comentario { get; set; }
        public int pa_excluir { get; set; }
        public int pa_ativo { get; set; }
        public int pa_fk_id_company { get; set; }

        /// <summary>
        /// rps_r_parte_sistema and rps_r_grupo_acesso are text held next to the ids
        /// rps_id_parte_sistema and rps_id_grupo_acesso, and nothing keeps the pairs in step.
        /// </summary>
        public int id_role_permissao_sistema { get; set; }
        public string rps_r_parte_sistema { get; set; }
        public string rps_r_grupo_acesso { get; set; }
        /// <summary>
        /// The seven values from rps_acessar to rps_recuperar are ints, not bools. A caller testing
        /// them chooses between == 1 and != 0, and the two tests differ for a value such as 2.
        /// </summary>
        public int rps_acessar { get; set; }
        public int rps_somente_leitura { get; set; }
        public int rps_agregar { get; set; }
        public int rps_alterar { get; set; }
        public int rps_excluir { get; set; }
        public int rps_excluir_permanente { get; set; }
        public int rps_recuperar { get; set; }
        public int rps_id_parte_sistema { get; set; }
        public int rps_id_grupo_acesso { get; set; }
        public int rps_id_company { get; set; }
        public string rps_ponto_acesso { get; set; }
        public string rps_tipo { get; set; }

        /// <summary>
        /// The nine int values from rpp_acessar to rpp_recuperar follow the same int-as-flag
        /// pattern as the rps_ block, adding two _arq_nao_ativo values.
        /// </summary>
        public int id_role_permissao_posto { get; set; }
        public string rpp_ponto_acesso { get; set; }
        public string rpp_r_area_acesso { get; set; }
        public string rpp_r_posto_acesso { get; set; }
        public string rpp_tipo { get; set; }
        public int rpp_acessar { get; set; }
        public int rpp_somente_leitura { get; set; }
        public int rpp_agregar { get; set; }
        public int rpp_alterar { get; set; }
        public int rpp_excluir { get; set; }
        public int rpp_excluir_permanente { get; set; }
        public int rpp_acessar_arq_nao_ativo { get; set; }
        public int rpp_somente_leitura_arq_nao_ativo { get; set; }
        public int rpp_recuperar { get; set; }
        public int rpp_id_area_acesso { get; set; }
        public int rpp_id_posto_acesso { get; set; }
        /// <summary>
        /// A second post id beside rpp_id_posto_acesso. The two are independent properties and can
        /// hold different values.
        /// </summary>
        public int idPostoAcesso { get; set; }
        public int rpp_id_company { get; set; }
        public int rpp_id_grupo_acesso { get; set; }

        public int id_area_acesso { get; set; }
        public string aa_nome { get; set; }
        public string aa_comentario { get; set; }

        public int id_sia_parte_sistema { get; set; }
        public string sps_nome { get; set; }
        public string sps_comentario { get; set; }

        /// <summary>
        /// The lp_fk_id_area_acesso, lp_fk_id_posto_acesso and lp_fk_id_grupo_acesso references sit
        /// near the top of the class, apart from this block. lp_ts_salve is a string, not a
        /// DateTime.
        /// </summary>
        public int id_login_password { get; set; }
        public string lp_login { get; set; }
        public string lp_password { get; set; }
        public int lp_tipo_usuario { get; set; }
        public int lp_fk_id_role { get; set; }
        public string lp_ts_salve { get; set; }
        public int lp_ativar { get; set; }
        public int lp_excluir { get; set; }

        public string pessoa_data { get; set; }
        public string pessoa_hora { get; set; }
        /// <summary>
        /// pessoa_id_login_senha and fk_pessoa_id_login_password are two ints with no rule that
        /// they match.
        /// </summary>
        public int pessoa_id_login_senha { get; set; }
        public int pessoa_id_empresa { get; set; }
        public int pessoa_ativar { get; set; }
        public int pessoa_excluir { get; set; }
        public int fk_pessoa_id_login_password { get; set; }

        /// <summary>
        /// data_criacao and hora_criacao carry no group prefix, so any group that fills them uses
        /// the same two slots on an instance.
        /// </summary>
        public string data_criacao { get; set; }
        public string hora_criacao { get; set; }
        public string logemp_data { get; set; }
        public string logemp_hora { get; set; }
        public int logemp_ativar { get; set; }
        public int logemp_excluir { get; set; }
        public int logemp_fk_id_login_password { get; set; }
        /// <summary>
        /// A string, not a bool, so callers compare text, and string == compares ordinally and
        /// case-sensitively.
        /// </summary>
        public string existeLoginPassword { get; set; }


        /// <summary>
        /// All sbd_ connection settings are strings, including sbd_porta. Turning the port into a
        /// number needs parsing, and a value above 65535 is not rejected here.
        /// </summary>
        public int id_setup_banco_dados { get; set; }
        public string sbd_nome_conexao { get; set; }
        public string sbd_categoria_ambiente { get; set; }
        public string sbd_host { get; set; }
        public string sbd_porta { get; set; }
        public string sbd_nome_banco_dados { get; set; }
        public string sbd_usuario { get; set; }
        public string sbd_senha { get; set; }
        public string sbd_comentario { get; set; }
        public string sbd_timestamp { get; set; }
        /// <summary>
        /// sbd_ativar_bd (int) and sbd_ativar (string) are independent; the same pair pattern
        /// recurs in sftp_ativar_bd and sftp_ativar.
        /// </summary>
        public int sbd_ativar_bd { get; set; }
        public string sbd_ativar { get; set; }
        public int sbd_excluir { get; set; }

        public int id_sia_controle_acesso { get; set; }
        public string sca_key { get; set; }
        public int sca_id_empresa { get; set; }
        public string sca_nome_empresa { get; set; }
        public int sca_id_login_password { get; set; }
        public string sca_nome_pessoa { get; set; }
        public string sca_sobrenome_pessoa { get; set; }
        public int sca_ativa { get; set; }
        public int sca_excluir { get; set; }
        /// <summary>
        /// These quantities are ints that default to 0, so an unset limit reads as zero rather than
        /// as absent.
        /// </summary>
        public int sca_quantidade_licenca { get; set; }
        public int sca_quantidade_banco_dados { get; set; }
        public int sca_quantidade_ftp { get; set; }
        /// <summary>
        /// A float like arquivo_tamanho_arquivo, with the same limit of about seven significant
        /// digits.
        /// </summary>
        public float sca_armazenamento_gb_ftp { get; set; }
        public int sca_conecta_ftp_servidor_app { get; set; }
        public string sca_timestamp { get; set; }
        public string sca_tipo_software { get; set; }
        public string sca_tipoSaaS { get; set; }
        public string sca_origem_bd { get; set; }

        public string sca_email_gestor_auxiliar { get; set; }
        public string sca_senha_email_gestor_auxiliar { get; set; }
        /// <summary>
        /// An int port, while sbd_porta and sftp_porta are strings; port types differ across
        /// groups.
        /// </summary>
        public int sca_port_email_gestor_auxiliar { get; set; }

        /// <summary>
        /// The kas_ ids are long, while sca_id_empresa and most other ids are int. Copying a long
        /// into an int needs a cast, and unchecked, 2,147,483,648 becomes -2,147,483,648.
        /// </summary>
        public long id_key_ativa_software { get; set; }
        public string kas_key { get; set; }
        public long kas_id_empresa { get; set; }
        public long kas_id_login_password { get; set; }
        public int kas_ativar { get; set; }
        public int kas_excluir { get; set; }
        public string kas_timestamp { get; set; }

        public int id_setup_ftp { get; set; }
        public string sftp_nome_conexao { get; set; }
        public string sftp_categoria_ambiente { get; set; }
        public string sftp_host { get; set; }
        public string sftp_porta { get; set; }
        public string sftp_usuario { get; set; }
        public string sftp_senha { get; set; }
        public string sftp_modo_transferencia { get; set; }
        public string sftp_local_download { get; set; }
        public string sftp_comentario { get; set; }
        public string sftp_timestamp { get; set; }
        public int sftp_ativar_bd { get; set; }
        public string sftp_ativar { get; set; }
        public int sftp_excluir { get; set; }

        /// <summary>
        /// Versions here are strings, so comparing them as text misorders: ordinal comparison puts
        /// "1.10" before "1.9". Note that scg_ftp_porta and scg_bd_porta are ints, unlike the sbd_
        /// and sftp_ ports.
        /// </summary>
        public int id_sia_controle_geral { get; set; }
        public string scg_versao_estavel { get; set; }
        public string scg_versao_beta { get; set; }
        public string scg_versao_minima { get; set; }
        public string scg_ativar_atualizacao { get; set; }
        public string scg_descricao_atualizacao { get; set; }
        public string scg_nota_abertura { get; set; }
        public string scg_ftp_host { get; set; }
        public int scg_ftp_porta { get; set; }
        public string scg_ftp_usuario { get; set; }
        public string scg_bd_senha { get; set; }
        public string scg_ftp_senha { get; set; }
        public string scg_ftp_modo_transferencia { get; set; }
        public string scg_ftp_local_download { get; set; }
        public string scg_bd_host { get; set; }
        public int scg_bd_porta { get; set; }
        public string scg_bd_nome_banco_dados { get; set; }
        public string scg_bd_usuario { get; set; }

        /// <summary>
        /// Four more connection strings with a DC suffix. Nothing relates them to the sbd_ or
        /// scg_bd_ fields, so each set is filled on its own.
        /// </summary>
        public string txtserverDC { get; set; }
        public string txtdatabaseDC { get; set; }
        public string txtuserDC { get; set; }
        public string txtpasswordDC { get; set; }


        public int id_sia_controle_versao { get; set; }
        public int scv_atualizacao_obrigatoria { get; set; }
        /// <summary>
        /// An int, while scg_ativar_atualizacao above is a string; the two are unrelated
        /// properties.
        /// </summary>
        public int scv_ativar_atualizacao { get; set; }
        public int scv_ativar_video { get; set; }
        public string scv_url_video { get; set; }
        /// <summary>
        /// The five version parts are separate ints, each 0 by default, and the class forms no
        /// combined version. To order two versions a caller compares parts numerically: 10 &gt; 9
        /// puts minor 10 after minor 9.
        /// </summary>
        public int scv_versao_principal { get; set; }
        public int scv_versao_menor { get; set; }
        public int scv_versao_parche { get; set; }
        public int scv_versao_build { get; set; }
        public int scv_versao_revisao { get; set; }
        public string scv_nota_abertura { get; set; }
        public string scv_data_lancamento { get; set; }
        public string scv_descricao_atualizacao { get; set; }
        public string scv_descricao_reduzida_atualizacao { get; set; }
        public string scv_estado_desenvolvimento { get; set; }

        public int id_nome_label_codigo { get; set; }

        /// <summary>
        /// Six label slots, nlc_nome_1 to nlc_nome_6; unset ones are null.
        /// </summary>
        public string nlc_nome_1 { get; set; }
        public string nlc_nome_2 { get; set; }
        public string nlc_nome_3 { get; set; }
        public string nlc_nome_4 { get; set; }
        public string nlc_nome_5 { get; set; }
        public string nlc_nome_6 { get; set; }
        public string nlc_comentario { get; set; }
        public int nlc_ativo { get; set; }
        public int nlc_excluir { get; set; }

        public int nlc_fk_id_login_password { get; set; }
        public int nlc_fk_id_company { get; set; }
        /// <summary>
        /// A plain int that nothing here computes; it does not track how many of the six names are
        /// set.
        /// </summary>
        public int nlc_count { get; set; }

        /// <summary>
        /// Name, id and bool result held together. resultadoAgregarAreaAcesso starts false, so an
        /// unset result reads the same as false.
        /// </summary>
        public string nomeAreaAcessoAgregar { get; set; }
        public int IdAreaAcessoAgregar { get; set; }
        public bool resultadoAgregarAreaAcesso { get; set; }


        /// <summary>
        /// These five bool values start false, and the class changes none of them, so each stays
        /// false until a caller assigns true.
        /// </summary>
        public bool visibilidadeTSBbAdicinar { get; set; }
        public bool visibilidadeTSBAlterar { get; set; }
        public bool visibilidadeTSBExcluir { get; set; }
        public bool visibilidadeTSBExcluirPerm { get; set; }
        public bool visibilidadeTSBRecuperarExcluido { get; set; }
        /// <summary>
        /// An int, not a bool like the five above, so it can hold more than two states.
        /// </summary>
        public int visibilidadeLinhaDataGrid { get; set; }

        /// <summary>
        /// An int with no set of allowed values here. statusLinhaColor is a System.Drawing.Color
        /// struct whose default has IsEmpty true.
        /// </summary>
        public int statusElemento { get; set; }
        public Color statusLinhaColor { get; set; }

        // ===================== Ordens de Compra (OC) =====================
        // OC (tabela ordens_compra)
        public int id_ordem_compra { get; set; }
        public string oc_codigo { get; set; }
        public int oc_excluir { get; set; }
        public int oc_ativo { get; set; }
        /// <summary>
        /// Nullable, so null means no value, distinct from 0; no 0 to 100 range is enforced.
        /// </summary>
        public float? oc_status_percent { get; set; }
        public string oc_local_entrega { get; set; }

        /// <summary>
        /// A string next to the DateTime? oc_data_ordem_compra; setting one leaves the other
        /// unchanged.
        /// </summary>
        public string oc_data_ordem_compra2 { get; set; }
        /// <summary>
        /// These five dates are DateTime?, so null marks a missing date, unlike the non-nullable
        /// oc_timestamp.
        /// </summary>
        public DateTime? oc_data_ordem_compra { get; set; }
        public DateTime? oc_data_recebimento { get; set; }
        public DateTime? oc_data_divulgacao_interna { get; set; }
        public DateTime? oc_data_entrega_cliente { get; set; }
        public DateTime? oc_data_entrega_proveedor { get; set; }

        public string oc_comentario { get; set; }
        /// <summary>
        /// Non-nullable, so an unset value is DateTime.MinValue rather than null, and a check for a
        /// missing timestamp has to test against that.
        /// </summary>
        public DateTime oc_timestamp { get; set; }
        public string oc_status_ordem_compra { get; set; }
        public int oc_id_cliente { get; set; }
        public int oc_id_login_password { get; set; }
        public int oc_fk_id_empresa { get; set; }
        /// <summary>
        /// Nullable, while the client, login and company ids beside it are plain ints that default
        /// to 0.
        /// </summary>
        public int? oc_id_arquivo { get; set; }

        // Produto da OC (tabela produtos_ordens_compra)
        public int id_produto_ordem_compra { get; set; }
        /// <summary>
        /// An int quantity with no lower bound; 0 and negative values are accepted.
        /// </summary>
        public int poc_quantidade_produto { get; set; }
        public string poc_comentario { get; set; }
        public string poc_timestamp { get; set; }

        public int poc_ativar_produto { get; set; }
        public int poc_exluir_produto { get; set; }

        public int poc_fk_id_ordem_compra { get; set; }
        public int poc_fk_id_codigo_produto { get; set; }
        public int poc_fk_id_material_produto_fabricante { get; set; }
        public int poc_fk_id_fornecedor { get; set; }

        /// <summary>
        /// poc_id_arquivo_geral and poc_id_arquivo_individual are plain ints, so an instance
        /// without those references reads 0, not null.
        /// </summary>
        public int poc_id_arquivo_geral { get; set; }
        public int poc_id_arquivo_individual { get; set; }

        public int poc_fk_id_company { get; set; }
        public int poc_fk_id_login_password { get; set; }

        // colunas de desenho auxiliares usadas em leituras compostas
        public string codigo_arquivo_geral { get; set; }
        /// <summary>
        /// Code and revision are strings here, matching the string arquivo_revisao rather than the
        /// int orc_revisao further down.
        /// </summary>
        public string revisao_arquivo_geral { get; set; }

        // ===================== Registros de Dispositivo (RD) =====================
        public int? rd_id_registro_dispositivo { get; set; }
        /// <summary>
        /// rd_id_arquivo, rd_id_modelo, rd_id_sonda and rd_id_dispositivo are strings. Ordinal
        /// comparison sorts "10" before "9", so numeric order needs parsing first.
        /// </summary>
        public string rd_id_arquivo { get; set; }
        public string rd_id_modelo { get; set; }
        public string rd_id_sonda { get; set; }
        public string rd_nome_sonda { get; set; }
        /// <summary>
        /// These nullable ints can be null, unlike rd_id_empresa and rd_id_login below, which
        /// default to 0.
        /// </summary>
        public int? rd_id_tipo_sensor { get; set; }
        public int? rd_id_modelo_sensor { get; set; }
        public string rd_id_dispositivo { get; set; }

        public int? rd_id_ordem_compra { get; set; }
        public int? rd_id_codigo_produto { get; set; }
        public string rd_versao_produto { get; set; }
        public string rd_numero_serie { get; set; }
        /// <summary>
        /// decimal? holds base-10 values such as 0.1 exactly. Nothing checks that the minimum stays
        /// below the nominal or the maximum.
        /// </summary>
        public decimal? rd_espessura_maxima_mm { get; set; }
        public decimal? rd_espessura_nominal_mm { get; set; }
        public decimal? rd_espessura_minima_mm { get; set; }
        public decimal? rd_desgaste_maximo_mm { get; set; }
        public decimal? rd_desgaste_maximo_percentual { get; set; }

        public int? rd_id_perfil_alerta { get; set; }
        /// <summary>
        /// Shares the pa_ prefix with pa_nome and pa_comentario but is a separate property with no
        /// link to them.
        /// </summary>
        public string pa_titulo_perfil_alerta { get; set; }
        public int? rd_numero_entrada { get; set; }

        public string rd_comentario { get; set; }
        public DateTime? rd_timestamp_utc { get; set; }

        public int rd_id_empresa { get; set; }
        public int rd_id_login { get; set; }
        public int rd_ativo { get; set; }
        public int rd_excluir { get; set; }

        // ===================== Orçamentos (OR) =====================
        public int id_orcamento { get; set; }
        /// <summary>
        /// orc_revisao is an int, while arquivo_revisao is a string. orc_fk_id_orcamento below is
        /// int?, so it can be null while orc_fk_id_client cannot.
        /// </summary>
        public string orc_codigo { get; set; }
        public int orc_revisao { get; set; }
        public int? orc_fk_id_orcamento { get; set; }
        public int orc_fk_id_client { get; set; }
        /// <summary>
        /// orc_cliente_nome and orc_vendedor_login are strings held beside their int ids and not
        /// derived from them.
        /// </summary>
        public string orc_cliente_nome { get; set; }
        public int orc_fk_id_login_password { get; set; }
        public string orc_vendedor_login { get; set; }
        public string orc_referencia_cliente { get; set; }
        public string orc_contato_nome { get; set; }
        public string orc_contato_email { get; set; }
        public string orc_contato_telefone { get; set; }
        public DateTime? orc_data_emissao { get; set; }
        public DateTime? orc_data_validade { get; set; }
        public DateTime? orc_data_envio { get; set; }
        public DateTime? orc_data_resposta_cliente { get; set; }
        /// <summary>
        /// orc_moeda and orc_incoterm are text, while orc_fk_id_moeda and orc_fk_id_incoterm
        /// further down are nullable ids; nothing keeps text and id in agreement.
        /// </summary>
        public string orc_moeda { get; set; }
        public decimal? orc_taxa_cambio { get; set; }
        public string orc_condicao_pagamento { get; set; }
        public string orc_incoterm { get; set; }
        public int? orc_prazo_entrega_dias { get; set; }
        public string orc_local_entrega { get; set; }
        public string orc_garantia { get; set; }
        /// <summary>
        /// The five amounts are non-nullable decimals starting at 0. The class does not compute
        /// orc_valor_total from the others, so it changes only when assigned.
        /// </summary>
        public decimal orc_subtotal { get; set; }
        public decimal orc_desconto { get; set; }
        public decimal orc_impostos { get; set; }
        public decimal orc_frete { get; set; }
        public decimal orc_valor_total { get; set; }
        /// <summary>
        /// Cost and margin are decimal?, so null means not given, unlike the amounts above, where
        /// unset reads as 0.
        /// </summary>
        public decimal? orc_custo_estimado { get; set; }
        public decimal? orc_margem_percentual { get; set; }
        public string orc_situacao { get; set; }
        /// <summary>
        /// No 0 to 100 range is enforced on this nullable int.
        /// </summary>
        public int? orc_probabilidade_fechamento { get; set; }
        public string orc_motivo_perda { get; set; }
        public string orc_concorrente_vencedor { get; set; }
        public decimal? orc_valor_final_negociado { get; set; }
        public string orc_comentario { get; set; }
        public int orc_ativar { get; set; }
        public int orc_excluir { get; set; }

        // ===================== Itens do Orçamento (OR) =====================
        public int id_orcamento_item { get; set; }
        /// <summary>
        /// Non-nullable, so an unlinked item carries 0, while ori_fk_id_codigo_produto is nullable
        /// and can be null.
        /// </summary>
        public int ori_fk_id_orcamento { get; set; }
        public int? ori_fk_id_codigo_produto { get; set; }
        public string ori_codigo_produto { get; set; }
        public int ori_ordem { get; set; }
        public string ori_descricao { get; set; }
        public string ori_referencia_cliente { get; set; }
        /// <summary>
        /// A decimal, so fractional quantities such as 2.5 are kept exactly.
        /// </summary>
        public decimal ori_quantidade { get; set; }
        public decimal? ori_medida_unitaria { get; set; }
        public string ori_unidade { get; set; }
        public int? ori_fk_id_unidade { get; set; }
        public decimal ori_preco_unitario { get; set; }
        /// <summary>
        /// No range is enforced. The three _marcado and _marcada values below are int flags rather
        /// than bools.
        /// </summary>
        public decimal ori_desconto_percentual { get; set; }
        public int ori_desconto_marcado { get; set; }
        public int orc_desconto_marcado { get; set; }
        public int orc_margem_marcada { get; set; }
        /// <summary>
        /// Stored, not computed from quantity, unit price and discount, so changing those leaves it
        /// at its assigned value.
        /// </summary>
        public decimal ori_preco_total { get; set; }
        public int? ori_prazo_fabricacao_dias { get; set; }
        public int? ori_fk_id_mat_interno { get; set; }
        public string ori_material_descricao { get; set; }
        public string ori_revisao { get; set; }

        // Anexo técnico (item)
        public string ori_nome_arquivo { get; set; }
        /// <summary>
        /// decimal? here, while arquivo_tamanho_arquivo is a float; the two size fields differ in
        /// type.
        /// </summary>
        public decimal? ori_tamanho_arquivo_mb { get; set; }
        public string ori_nome_remoto { get; set; }
        public string ori_anexo_estado { get; set; }
        /// <summary>
        /// ori_anexo_estado and ori_anexo_hash are free strings; no fixed set of states or hash
        /// format is enforced.
        /// </summary>
        public string ori_anexo_hash { get; set; }
        /// <summary>
        /// Both dates are nullable, so null means no date has been recorded.
        /// </summary>
        public DateTime? ori_data_armazenamento { get; set; }
        public DateTime? ori_data_remocao_remoto { get; set; }


        // ===================== Moedas (MO) =====================
        public int id_moeda { get; set; }
        public string mo_codigo { get; set; }
        public string mo_nome { get; set; }
        public string mo_simbolo { get; set; }
        public string mo_comentario { get; set; }
        public int mo_ativo { get; set; }
        public int mo_excluir { get; set; }

        // ===================== Cliente Info Auxiliar (CIA) =====================
        public int id_cliente_info_auxiliar { get; set; }
        /// <summary>
        /// cia_moeda and cia_incoterm are text next to the nullable ids cia_fk_id_moeda and
        /// cia_fk_id_incoterm; as with orc_, nothing syncs the pairs.
        /// </summary>
        public int cia_fk_id_client { get; set; }
        public string cia_contato_nome { get; set; }
        public string cia_contato_email { get; set; }
        public string cia_contato_telefone { get; set; }
        public string cia_referencia_cliente { get; set; }
        public string cia_local_entrega { get; set; }
        public string cia_garantia { get; set; }
        public int? cia_prazo_entrega_dias { get; set; }
        public int? cia_fk_id_moeda { get; set; }
        public string cia_moeda { get; set; }
        /// <summary>
        /// The same decimal? type as orc_taxa_cambio, so a value copies across without conversion.
        /// </summary>
        public decimal? cia_taxa_cambio { get; set; }
        public string cia_condicao_pagamento { get; set; }
        public int? cia_fk_id_incoterm { get; set; }
        public string cia_incoterm { get; set; }


        // ===================== Unidades (UN) =====================
        public int id_unidade { get; set; }
        public string uni_simbolo { get; set; }
        public string uni_nome { get; set; }
        public string uni_grandeza { get; set; }
        public string uni_comentario { get; set; }
        public int uni_ativo { get; set; }
        public int uni_excluir { get; set; }

        // ===================== Tarefas do Cronograma (TCR) =====================
        public int id_tarefa_cronograma { get; set; }
        public string tcr_nome { get; set; }

        // EditorCronograma (Atividade/Etapa)
        public string tcr_etapa { get; set; }
        /// <summary>
        /// A plain int with no uniqueness check, so two instances may share the same value.
        /// </summary>
        public int tcr_ordem_exibicao { get; set; }

        public string tcr_comentario { get; set; }
        public int tcr_ativo { get; set; }
        public int tcr_excluir { get; set; }
        public int tcr_fk_id_empresa { get; set; }

        /// <summary>
        /// mo_fk_id_empresa, inc_fk_id_empresa and uni_fk_id_empresa sit here, apart from the mo_,
        /// inc_ and uni_ blocks; each is an int that defaults to 0.
        /// </summary>
        public int mo_fk_id_empresa { get; set; }
        public int inc_fk_id_empresa { get; set; }
        public int uni_fk_id_empresa { get; set; }


        // ===================== Incoterms (INC) =====================
        public int id_incoterm { get; set; }
        public string inc_sigla { get; set; }
        public string inc_nome { get; set; }
        public string inc_modal { get; set; }
        public string inc_comentario { get; set; }
        public int inc_ativo { get; set; }
        public int inc_excluir { get; set; }
        /// <summary>
        /// By prefix these four belong with the orc_ fields but sit in this block.
        /// Nullable&lt;int&gt; is the same type as int?.
        /// </summary>
        public string orc_referencia { get; set; }
        public string orc_descricao { get; set; }
        public Nullable<int> orc_fk_id_moeda { get; set; }
        public Nullable<int> orc_fk_id_incoterm { get; set; }

        // ===================== Países (PAIS) =====================
        public int id_pais { get; set; }
        /// <summary>
        /// These codes are strings, so a numeric code keeps leading zeros such as "004" that an int
        /// would drop.
        /// </summary>
        public string pai_iso2 { get; set; }
        public string pai_iso3 { get; set; }
        public string pai_codigo_numerico { get; set; }
        public string pai_nome { get; set; }
        public string pai_comentario { get; set; }

        public int pai_fk_id_empresa { get; set; }
        public int pai_ativo { get; set; }
        public int pai_excluir { get; set; }
        /// <summary>
        /// Separate from pai_nome; the class does not build one from the other.
        /// </summary>
        public string pai_nome_exibicao { get; set; }
        // ===================== Fornecedores (FOR) =====================
        public int id_fornecedor { get; set; }
        public string for_codigo { get; set; }
        public string for_razao_social { get; set; }
        public string for_nome_comercial { get; set; }
        public string for_tipo { get; set; }
        public string for_situacao { get; set; }
        /// <summary>
        /// An int flag, while for_fk_id_pais_constituicao and the other Nullable&lt;int&gt;
        /// references here can be null.
        /// </summary>
        public int for_cadastro_provisorio { get; set; }
        public Nullable<int> for_fk_id_pais_constituicao { get; set; }
        public string for_tipo_identificacao_fiscal { get; set; }
        public string for_identificacao_fiscal { get; set; }
        public string for_identificacao_fiscal_outro { get; set; }
        public string for_site { get; set; }
        public string for_idioma { get; set; }
        public string for_observacao { get; set; }
        public string for_categoria { get; set; }
        public string for_descricao_fornecimento { get; set; }
        public string for_condicao_pagamento { get; set; }
        public Nullable<int> for_fk_id_moeda { get; set; }
        public string for_tipo_documento_fiscal { get; set; }
        public Nullable<int> for_prazo_medio_dias { get; set; }
        public Nullable<int> for_fk_id_incoterm { get; set; }
        public string for_observacao_comercial { get; set; }
        public int for_fk_id_empresa { get; set; }
        public int for_ativo { get; set; }
        public int for_excluir { get; set; }
        public string for_origem { get; set; }
        /// <summary>
        /// for_pais_nome, for_moeda_codigo and for_incoterm_sigla are separate text beside the
        /// nullable ids above; changing an id leaves them as they were.
        /// </summary>
        public string for_pais_nome { get; set; }
        public string for_endereco_fiscal { get; set; }
        public string for_moeda_codigo { get; set; }
        public string for_incoterm_sigla { get; set; }

        // ===================== Endereços do Fornecedor (FEN) =====================
        public int id_fornecedor_endereco { get; set; }
        /// <summary>
        /// A plain int, so an unlinked address reads 0, while fen_fk_id_pais is nullable.
        /// </summary>
        public int fen_fk_id_fornecedor { get; set; }
        public string fen_tipo { get; set; }
        public string fen_endereco { get; set; }
        public string fen_complemento { get; set; }
        public string fen_cidade { get; set; }
        public string fen_estado { get; set; }
        public string fen_distrito { get; set; }
        public string fen_codigo_postal { get; set; }
        public Nullable<int> fen_fk_id_pais { get; set; }
        /// <summary>
        /// An int; nothing here stops two instances with the same fen_fk_id_fornecedor from both
        /// holding 1.
        /// </summary>
        public int fen_principal { get; set; }
        public string fen_observacao { get; set; }
        public int fen_fk_id_empresa { get; set; }
        public int fen_ativo { get; set; }
        public int fen_excluir { get; set; }
        public string fen_pais_nome { get; set; }

        // ===================== Datos bancarios del fornecedor (FBA) =====================
        public int id_fornecedor_banco { get; set; }
        public int fba_fk_id_fornecedor { get; set; }
        public string fba_titular { get; set; }
        public string fba_banco_nome { get; set; }
        public Nullable<int> fba_fk_id_pais_banco { get; set; }
        public string fba_agencia { get; set; }
        public string fba_tipo_conta { get; set; }
        public string fba_numero_conta { get; set; }
        /// <summary>
        /// Non-nullable, unlike for_fk_id_moeda, so a missing currency shows as 0 here rather than
        /// null.
        /// </summary>
        public int fba_fk_id_moeda { get; set; }
        public string fba_codigo_banco { get; set; }
        public string fba_codigo_interbancario { get; set; }
        public string fba_swift_bic { get; set; }
        public string fba_iban { get; set; }
        public string fba_aba_routing { get; set; }
        public string fba_banco_intermediario { get; set; }
        public string fba_conta_detracao { get; set; }
        /// <summary>
        /// As with fen_principal, no rule limits how many instances with the same
        /// fba_fk_id_fornecedor carry 1.
        /// </summary>
        public int fba_principal { get; set; }
        public string fba_verificacao_situacao { get; set; }
        public Nullable<int> fba_verificado_por { get; set; }
        /// <summary>
        /// fba_verificado_em and fba_verificado_por are both nullable and set independently;
        /// nothing requires both to be null or both set.
        /// </summary>
        public Nullable<System.DateTime> fba_verificado_em { get; set; }
        public string fba_verificacao_origem { get; set; }
        public string fba_observacao { get; set; }
        public int fba_fk_id_empresa { get; set; }
        public int fba_ativo { get; set; }
        public int fba_excluir { get; set; }
        public string fba_moeda_codigo { get; set; }
        public string fba_pais_nome { get; set; }

        // ===================== Certificaciones del proveedor (FCE) =====================
        public int id_fornecedor_certificacao { get; set; }
        public int fce_fk_id_fornecedor { get; set; }
        public string fce_tipo { get; set; }
        public string fce_numero { get; set; }
        public string fce_entidade_emissora { get; set; }
        public Nullable<int> fce_fk_id_pais_emissao { get; set; }
        /// <summary>
        /// Issue and expiry dates are nullable, with no check that one precedes the other.
        /// </summary>
        public Nullable<System.DateTime> fce_data_emissao { get; set; }
        public Nullable<System.DateTime> fce_data_validade { get; set; }
        public string fce_situacao { get; set; }
        public string fce_observacao { get; set; }
        public int fce_fk_id_empresa { get; set; }
        public int fce_ativo { get; set; }
        public int fce_excluir { get; set; }
        public string fce_pais_nome { get; set; }
        /// <summary>
        /// A separate string that the class does not compute from fce_data_validade.
        /// </summary>
        public string fce_estado_validade { get; set; }



        // ===================== Cotizacion em Diario (CDI) =====================
        public int id_cotizacao_diario { get; set; }
        /// <summary>
        /// Nullable. Every cdi_fk_ reference except company and login is Nullable&lt;int&gt;, so an
        /// instance may hold any subset of those references.
        /// </summary>
        public Nullable<System.DateTime> cdi_data_hora { get; set; }
        public string cdi_descricao { get; set; }
        public Nullable<int> cdi_fk_id_tarefa_cronograma { get; set; }
        public string cdi_etapa { get; set; }
        public Nullable<int> cdi_fk_id_ordem_compra { get; set; }
        public Nullable<int> cdi_fk_id_produto_ordem_compra { get; set; }
        public Nullable<int> cdi_fk_id_codigo_produto { get; set; }
        public Nullable<int> cdi_fk_id_cliente { get; set; }
        public int cdi_fk_id_empresa { get; set; }
        public int cdi_fk_id_login_password { get; set; }
        public int cdi_ativo { get; set; }
        public int cdi_excluir { get; set; }
        /// <summary>
        /// cdi_oc_codigo, cdi_produto_codigo and cdi_usuario_nome are text held beside the ids and
        /// not looked up from them.
        /// </summary>
        public string cdi_oc_codigo { get; set; }
        public string cdi_produto_codigo { get; set; }
        public string cdi_usuario_nome { get; set; }
    }
}
