-- SensorPlatform: the customer's database (BD/ConexionNpgsqlPostgreSQL).
-- Plain SQL made from the queries in the code: only the tables and columns they use.
-- Loaded into an empty database by .ci/setup. One section per part.

-- == P1 ==
-- Start, login, main window, shared classes.

-- Duplicate checks compare names through this function on both sides (about 30 files):
-- lower case, accents dropped, outer blanks trimmed, as IndiceBuscaSistema.Normalizar does in C#.
CREATE FUNCTION f_norm_texto(texto text) RETURNS text
LANGUAGE sql IMMUTABLE AS $$
    SELECT btrim(lower(translate(texto,
        'ÀÁÂÃÄÅÇÈÉÊËÌÍÎÏÑÒÓÔÕÖÙÚÛÜÝàáâãäåçèéêëìíîïñòóôõöùúûüýÿĀāĂăĄąĆćĈĉĊċČčĎďĒēĔĕĖėĘęĚěĜĝĞğĠġĢģĤĥĨĩĪīĬĭĮįİĴĵĶķĹĺĻļĽľŃńŅņŇňŌōŎŏŐőŔŕŖŗŘřŚśŜŝŞşŠšŢţŤťŨũŪūŬŭŮůŰűŲųŴŵŶŷŸŹźŻżŽž',
        'AAAAAACEEEEIIIINOOOOOUUUUYaaaaaaceeeeiiiinooooouuuuyyAaAaAaCcCcCcCcDdEeEeEeEeEeGgGgGgGgHhIiIiIiIiIJjKkLlLlLlNnNnNnOoOoOoRrRrRrSsSsSsSsTtTtUuUuUuUuUuUuWwYyYZzZzZz')))
$$;

CREATE TABLE company (
    id_company serial PRIMARY KEY,
    fk_cpn_id_login_password integer
);

CREATE TABLE login_password (
    id_login_password serial PRIMARY KEY,
    lp_login text,
    lp_password text,
    lp_ativar integer,
    lp_excluir integer,
    lp_tipo_usuario integer,
    lp_is_administrador integer,
    lp_fk_id_grupo_acesso integer,
    lp_fk_id_area_acesso integer,
    lp_fk_id_posto_acesso integer,
    lp_fk_id_company integer,
    lp_ts_salve timestamp DEFAULT now()
);

-- pessoa_data/pessoa_hora are written both as DateTime and as "yyyy/MM/dd" / "HH:mm:ss" text
-- and never read back, so they are text.
CREATE TABLE pessoa (
    id_pessoa serial PRIMARY KEY,
    fk_pessoa_id_login_password integer,
    pessoa_nome text,
    pessoa_sobrenome text,
    pessoa_email text,
    pessoa_data text,
    pessoa_hora text,
    pessoa_id_login_senha integer,
    pessoa_id_empresa integer,
    pessoa_ativar integer,
    pessoa_excluir integer,
    pessoa_fk_id_fornecedor integer,
    pessoa_fornecedor_acesso_sistema smallint DEFAULT 0,
    pessoa_foto_url text
);

-- No code inserts into pessoa: every path inserts login_password and then UPDATEs the pessoa row
-- of that login (FormLogin4.Class.cs, classTblUsuarioSimples.cs, classAuxCadastro.cs), so the
-- row is made here.
CREATE FUNCTION f_login_password_cria_pessoa() RETURNS trigger
LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO pessoa (fk_pessoa_id_login_password, pessoa_id_empresa, pessoa_ativar, pessoa_excluir)
    VALUES (NEW.id_login_password, NEW.lp_fk_id_company, NEW.lp_ativar, NEW.lp_excluir);
    RETURN NEW;
END
$$;

CREATE TRIGGER tg_login_password_cria_pessoa AFTER INSERT ON login_password
    FOR EACH ROW EXECUTE FUNCTION f_login_password_cria_pessoa();

CREATE TABLE login_empresa (
    id_login_empresa serial PRIMARY KEY,
    logemp_data text,
    logemp_hora text,
    logemp_ativar integer,
    logemp_excluir integer,
    logemp_fk_id_login_password integer,
    logemp_fk_id_empresa integer
);

-- classAuxCadastro (sign-up) writes id_login_empresa itself, with 0 when it has none, as MySQL
-- (where the code came from) takes 0 in an auto-increment column: the next id is given here.
CREATE FUNCTION f_login_empresa_id_zero() RETURNS trigger
LANGUAGE plpgsql AS $$
BEGIN
    IF NEW.id_login_empresa = 0 THEN
        NEW.id_login_empresa := nextval(pg_get_serial_sequence('login_empresa', 'id_login_empresa'));
    END IF;
    RETURN NEW;
END
$$;

CREATE TRIGGER tg_login_empresa_id_zero BEFORE INSERT ON login_empresa
    FOR EACH ROW EXECUTE FUNCTION f_login_empresa_id_zero();

-- Read on this connection by the login (FormLogin4.ControleAcesso.cs consultaKeyControleAcessoUsuario) and by
-- the user link guard (complexClass whitelist). No rows are shipped.
CREATE TABLE sia_controle_acesso_usuario (
    id_sia_controle_acesso_usuario serial PRIMARY KEY,
    sca_key text,
    sca_id_empresa integer,
    sca_id_login_password integer,
    sca_ativa integer,
    sca_excluir integer
);

-- Activation records (classTblAtivaSoftware): ids read with GetInt64, flags with GetBoolean.
-- No rows are shipped.
CREATE TABLE ativa_software (
    id_key_ativa_software bigserial PRIMARY KEY,
    kas_key text,
    kas_id_empresa bigint,
    kas_id_login_password bigint,
    kas_ativar boolean,
    kas_excluir boolean,
    kas_timestamp timestamp DEFAULT now()
);

CREATE TABLE nome_label_codigo (
    id_nome_label_codigo serial PRIMARY KEY,
    nlc_nome_1 text,
    nlc_nome_2 text,
    nlc_nome_3 text,
    nlc_nome_4 text,
    nlc_nome_5 text,
    nlc_nome_6 text,
    nlc_comentario text,
    nlc_ativo integer,
    nlc_excluir integer,
    nlc_fk_id_login_password integer,
    nlc_fk_id_company integer
);

-- == P2 ==
-- Access control and connection setup.

CREATE TABLE grupo_acesso (
    id_grupo_acesso serial PRIMARY KEY,
    ga_nome text,
    ga_comentario text,
    ga_ativo integer,
    ga_excluir integer,
    ga_fk_id_login_password integer,
    ga_fk_id_company integer,
    ga_ref_admin integer
);

CREATE TABLE area_acesso (
    id_area_acesso serial PRIMARY KEY,
    aa_nome text,
    aa_comentario text,
    aa_ativo integer,
    aa_excluir integer,
    aa_fk_id_login_password integer,
    aa_fk_id_company integer,
    aa_ref_admin integer
);

CREATE TABLE posto_acesso (
    id_posto_acesso serial PRIMARY KEY,
    pa_nome text,
    pa_comentario text,
    pa_ativo integer,
    pa_excluir integer,
    pa_fk_id_login_password integer,
    pa_fk_id_company integer,
    pa_ref_admin integer
);

-- rps_id_parte_sistema points at sia_parte_sistema in the control database.
CREATE TABLE role_permissao_sistema (
    id_role_permissao_sistema serial PRIMARY KEY,
    rps_r_parte_sistema text,
    rps_r_grupo_acesso text,
    rps_ponto_acesso text,
    rps_tipo text,
    rps_acessar integer,
    rps_somente_leitura integer,
    rps_agregar integer,
    rps_alterar integer,
    rps_excluir integer,
    rps_excluir_permanente integer,
    rps_recuperar integer,
    rps_ativar_role integer,
    rps_excluir_role integer,
    rps_id_parte_sistema integer,
    rps_id_grupo_acesso integer,
    rps_id_login_password integer,
    rps_id_company integer
);

CREATE TABLE role_permissao_posto (
    id_role_permissao_posto serial PRIMARY KEY,
    rpp_r_area_acesso text,
    rpp_r_posto_acesso text,
    rpp_acessar integer,
    rpp_somente_leitura integer,
    rpp_agregar integer,
    rpp_alterar integer,
    rpp_excluir integer,
    rpp_excluir_permanente integer,
    rpp_recuperar integer,
    rpp_acessar_arq_nao_ativo integer,
    rpp_somente_leitura_arq_nao_ativo integer,
    rpp_ativar_role integer,
    rpp_excluir_role integer,
    rpp_id_area_acesso integer,
    rpp_id_posto_acesso integer,
    rpp_id_login_password integer,
    rpp_id_company integer
);

CREATE TABLE setup_ftp (
    id_setup_ftp serial PRIMARY KEY,
    sftp_nome_conexao text,
    sftp_categoria_ambiente text,
    sftp_host text,
    sftp_porta integer,
    sftp_usuario text,
    sftp_senha text,
    sftp_modo_transferencia text,
    sftp_local_download text,
    sftp_comentario text,
    sftp_timestamp timestamp DEFAULT now(),
    sftp_ativar integer,
    sftp_excluir integer,
    sftp_fk_id_login_password integer,
    sftp_fk_id_company integer
);

CREATE TABLE setup_banco_dados (
    id_setup_banco_dados serial PRIMARY KEY,
    sbd_nome_conexao text,
    sbd_categoria_ambiente text,
    sbd_host text,
    sbd_porta integer,
    sbd_nome_banco_dados text,
    sbd_usuario text,
    sbd_senha text,
    sbd_comentario text,
    sbd_timestamp timestamp DEFAULT now(),
    sbd_ativar integer,
    sbd_excluir integer,
    sbd_fk_id_login_password integer,
    sbd_fk_id_company integer
);

-- Functional groups and their member users (classTblGrupoFuncional); the level is per member.
CREATE TABLE grupo_funcional (
    id_grupo_funcional serial PRIMARY KEY,
    gf_nome_grupo_funcional text,
    gf_objetivo text,
    gf_ativar integer,
    gf_excluir integer,
    gf_id_usuario integer,
    gf_fk_id_company integer
);

CREATE TABLE grupo_funcional_usuario (
    id_grupo_funcional_usuario serial PRIMARY KEY,
    gfu_fk_id_grupo_funcional integer,
    gfu_fk_id_login_password integer,
    gfu_id_usuario integer,
    gfu_nivel integer,
    gfu_fk_id_company integer
);

-- Password reset requests of a login; removed with the user (classTblUsuarioSimples).
CREATE TABLE login_password_reset_senha (
    id_login_password_reset_senha serial PRIMARY KEY,
    lprs_fk_id_login_password integer,
    lprs_fk_id_company integer
);

-- == P3 ==
-- Registries: clients, countries, currencies, incoterms, units, suppliers, product families,
-- materials, machine families/types, file types, product codes, file lists and files.
-- Rows with company 0 are shared templates that every company sees (the queries say so); none
-- are shipped.

-- Child rows of files and file lists are inserted without their company column (classTblAddArquivo,
-- classTblListaArquivos), yet every read filters on it: it is the company of the user who wrote the
-- row. TG_ARGV: company column, user column.
CREATE FUNCTION f_empresa_do_usuario() RETURNS trigger
LANGUAGE plpgsql AS $$
DECLARE
    linha jsonb := to_jsonb(NEW);
BEGIN
    IF linha ->> TG_ARGV[0] IS NULL THEN
        NEW := jsonb_populate_record(NEW, jsonb_build_object(TG_ARGV[0],
            (SELECT lp_fk_id_company FROM login_password
              WHERE id_login_password = (linha ->> TG_ARGV[1])::integer)));
    END IF;
    RETURN NEW;
END
$$;

CREATE TABLE client (
    cli_id_client serial PRIMARY KEY,
    cli_nome text,
    cli_unidade text,
    cli_ativo integer,
    cli_excluir integer,
    cli_timestamp timestamp DEFAULT now(),
    cli_fk_empresa integer,
    cli_fk_id_login_password integer
);

CREATE TABLE cliente_info_auxiliar (
    id_cliente_info_auxiliar serial PRIMARY KEY,
    cia_fk_id_client integer,
    cia_contato_nome text,
    cia_contato_email text,
    cia_contato_telefone text,
    cia_referencia_cliente text,
    cia_local_entrega text,
    cia_garantia text,
    cia_prazo_entrega_dias integer,
    cia_fk_id_moeda integer,
    cia_moeda text,
    cia_taxa_cambio numeric,
    cia_condicao_pagamento text,
    cia_fk_id_incoterm integer,
    cia_incoterm text,
    cia_ativo integer,
    cia_excluir integer,
    cia_timestamp timestamp DEFAULT now(),
    cia_fk_id_empresa integer,
    cia_fk_id_login_password integer
);

CREATE TABLE pais (
    id_pais serial PRIMARY KEY,
    pai_nome text,
    pai_iso2 text,
    pai_iso3 text,
    pai_codigo_numerico text,
    pai_comentario text,
    pai_ativo integer,
    pai_excluir integer,
    pai_timestamp timestamp DEFAULT now(),
    pai_fk_id_empresa integer,
    pai_fk_id_login_password integer
);

-- Localized country names, read only (by culture "pt-BR", then language "pt").
CREATE TABLE pais_traducao (
    ptr_fk_id_pais integer,
    ptr_cultura text,
    ptr_nome text,
    ptr_excluir integer DEFAULT 0,
    ptr_fk_id_empresa integer
);

CREATE TABLE moeda (
    id_moeda serial PRIMARY KEY,
    mo_codigo text,
    mo_nome text,
    mo_simbolo text,
    mo_ativo integer,
    mo_excluir integer,
    mo_timestamp timestamp DEFAULT now(),
    mo_fk_id_empresa integer,
    mo_fk_id_login_password integer
);

CREATE TABLE incoterm (
    id_incoterm serial PRIMARY KEY,
    inc_sigla text,
    inc_nome text,
    inc_ativo integer,
    inc_excluir integer,
    inc_timestamp timestamp DEFAULT now(),
    inc_fk_id_empresa integer,
    inc_fk_id_login_password integer
);

CREATE TABLE unidade (
    id_unidade serial PRIMARY KEY,
    uni_simbolo text,
    uni_nome text,
    uni_ativo integer,
    uni_excluir integer,
    uni_fk_id_empresa integer,
    uni_fk_id_login_password integer
);

CREATE TABLE fornecedor (
    id_fornecedor serial PRIMARY KEY,
    for_codigo text,
    for_razao_social text,
    for_nome_comercial text,
    for_tipo text,
    for_situacao text,
    for_cadastro_provisorio integer,
    for_fk_id_pais_constituicao integer,
    for_tipo_identificacao_fiscal text,
    for_identificacao_fiscal text,
    for_identificacao_fiscal_outro text,
    for_site text,
    for_idioma text,
    for_observacao text,
    for_categoria text,
    for_descricao_fornecimento text,
    for_condicao_pagamento text,
    for_fk_id_moeda integer,
    for_tipo_documento_fiscal text,
    for_prazo_medio_dias integer,
    for_fk_id_incoterm integer,
    for_observacao_comercial text,
    for_ativo integer,
    for_excluir integer,
    for_timestamp timestamp DEFAULT now(),
    for_fk_id_empresa integer,
    for_fk_id_login_password integer
);

CREATE TABLE fornecedor_endereco (
    id_fornecedor_endereco serial PRIMARY KEY,
    fen_fk_id_fornecedor integer,
    fen_tipo text,
    fen_endereco text,
    fen_complemento text,
    fen_distrito text,
    fen_cidade text,
    fen_estado text,
    fen_codigo_postal text,
    fen_fk_id_pais integer,
    fen_principal integer,
    fen_observacao text,
    fen_ativo integer,
    fen_excluir integer,
    fen_timestamp timestamp DEFAULT now(),
    fen_fk_id_empresa integer,
    fen_fk_id_login_password integer
);

CREATE TABLE fornecedor_banco (
    id_fornecedor_banco serial PRIMARY KEY,
    fba_fk_id_fornecedor integer,
    fba_banco_nome text,
    fba_titular text,
    fba_fk_id_pais_banco integer,
    fba_agencia text,
    fba_tipo_conta text,
    fba_numero_conta text,
    fba_fk_id_moeda integer,
    fba_codigo_banco text,
    fba_codigo_interbancario text,
    fba_swift_bic text,
    fba_iban text,
    fba_aba_routing text,
    fba_banco_intermediario text,
    fba_conta_detracao text,
    fba_principal integer,
    fba_verificacao_situacao text,
    fba_verificado_por integer,
    fba_verificado_em timestamp,
    fba_verificacao_origem text,
    fba_observacao text,
    fba_ativo integer,
    fba_excluir integer,
    fba_timestamp timestamp DEFAULT now(),
    fba_fk_id_empresa integer,
    fba_fk_id_login_password integer
);

CREATE TABLE fornecedor_certificacao (
    id_fornecedor_certificacao serial PRIMARY KEY,
    fce_fk_id_fornecedor integer,
    fce_tipo text,
    fce_numero text,
    fce_entidade_emissora text,
    fce_fk_id_pais_emissao integer,
    fce_data_emissao date,
    fce_data_validade date,
    fce_situacao text,
    fce_observacao text,
    fce_ativo integer,
    fce_excluir integer,
    fce_timestamp timestamp DEFAULT now(),
    fce_fk_id_empresa integer,
    fce_fk_id_login_password integer
);

-- Product families and materials keep their flags as text: they are written as '1'/'0' characters
-- and compared with '0' literals (classTablesFamiliaProduto, classTablesMatInterno).
CREATE TABLE familia_produto (
    id_familia_produto serial PRIMARY KEY,
    fprod_nome text,
    fprod_ativo text,
    fprod_excluir text,
    fprod_id_login_senha integer,
    fprod_fk_id_empresa integer
);

CREATE TABLE material_produto_fabricante (
    id_material_produto_fabricante serial PRIMARY KEY,
    mp_nome text,
    mp_comentario text,
    mp_ativo text,
    mp_excluir text,
    mp_timestamp timestamp DEFAULT now(),
    mp_id_login_senha integer,
    mp_fk_id_empresa integer
);

CREATE TABLE familia_maquina (
    id_familia_maquina serial PRIMARY KEY,
    fmaq_nome text,
    fmaq_comentario text,
    fmaq_ativo integer,
    fmaq_excluir integer,
    fmaq_fk_id_login_password integer,
    fmaq_fk_id_company integer
);

CREATE TABLE tipo_maquina (
    id_tipo_maquina serial PRIMARY KEY,
    tima_nome text,
    tima_comentario text,
    tima_ativo integer,
    tima_excluir integer,
    tima_fk_id_login_senha integer,
    tima_fk_id_company integer
);

-- File types (frmTipoDesenho); tide_id_client holds the user who wrote the row.
CREATE TABLE tipo_desenho (
    id_tipo_desenho serial PRIMARY KEY,
    tide_nome text,
    tide_comentario text,
    tide_ativo integer,
    tide_excluir integer,
    tide_id_client integer,
    tide_fk_id_company integer
);

-- cp_ativo/cp_excluir are read with GetInt16 (ClienteMovimentoRecente4X, classTblCodProd).
CREATE TABLE codigo_produto (
    cp_id_codigo_produto serial PRIMARY KEY,
    cp_codigo_produto_1 text,
    cp_codigo_produto_2 text,
    cp_codigo_produto_3 text,
    cp_codigo_produto_4 text,
    cp_codigo_produto_5 text,
    cp_codigo_produto_fab_secundario text,
    cp_nome_produto text,
    cp_qnt_produto_maquina integer,
    cp_vida_util_hora text,
    cp_comentario text,
    cp_data_criacao date,
    cp_hora_criacao time,
    cp_ativo smallint,
    cp_excluir smallint,
    cp_fk_id_cliente integer,
    cp_fk_id_familia_produto integer,
    cp_fk_id_tipo_maquina integer,
    cp_fk_id_familia_maquina integer,
    cp_fk_id_login_password integer,
    cp_fk_id_company integer
);

CREATE TABLE lista_arquivo (
    id_lista_arquivo serial PRIMARY KEY,
    la_nome_lista_arquivo text,
    la_comentario text,
    la_fk_id_tipo_desenho integer,
    la_ativar integer,
    la_excluir integer,
    la_id_usuario integer,
    la_fk_id_company integer
);
CREATE TRIGGER tg_lista_arquivo_empresa BEFORE INSERT ON lista_arquivo
    FOR EACH ROW EXECUTE FUNCTION f_empresa_do_usuario('la_fk_id_company', 'la_id_usuario');

CREATE TABLE lista_arquivo_item (
    id_lista_arquivo_item serial PRIMARY KEY,
    lai_fk_id_lista_arquivo integer,
    lai_sequencia integer,
    lai_nome_arquivo text,
    lai_comentario text,
    lai_id_usuario integer,
    lai_fk_id_company integer
);
CREATE TRIGGER tg_lista_arquivo_item_empresa BEFORE INSERT ON lista_arquivo_item
    FOR EACH ROW EXECUTE FUNCTION f_empresa_do_usuario('lai_fk_id_company', 'lai_id_usuario');

-- Files. arquivo_ativo/arquivo_excluir/arquivo_stop_download are read with GetInt16. The approval columns
-- (estado, liberacao, obsoleta, hash) are written by the approval flow (P4); a file saved
-- without an approval process is released as it is saved.
CREATE TABLE arquivo (
    id_arquivo serial PRIMARY KEY,
    arquivo_descricao_produto text,
    arquivo_codigo_arquivo text,
    arquivo_revisao text,
    arquivo_revisao_produto text,
    arquivo_data_revisao date,
    arquivo_revisao_descricao text,
    arquivo_comentario text,
    arquivo_peso_produto_kg real,
    arquivo_ativo smallint,
    arquivo_excluir smallint,
    arquivo_full_path_arquivo text,
    arquivo_nome_arquivo text,
    arquivo_tamanho_arquivo real,
    arquivo_fk_id_cliente integer,
    arquivo_fk_id_tipo_arquivo integer,
    arquivo_fk_id_codigo_produto integer,
    arquivo_fk_id_tipo_maquina integer,
    arquivo_fk_id_familia_produto integer,
    arquivo_fk_id_material_produto_fabricante integer,
    arquivo_fk_id_familia_maquina integer,
    arquivo_fk_id_lista_arquivo integer,
    arquivo_fk_id_autor integer,
    arquivo_fk_id_revisado_por integer,
    arquivo_fk_id_aprovado_por integer,
    arquivo_fk_id_company integer,
    arquivo_fk_id_login_senha integer,
    arquivo_upload_crypto text,
    arquivo_codigo_produto_fabricante text,
    arquivo_codigo_produto_cliente text,
    arquivo_stop_download smallint,
    arquivo_contador_alteracao integer,
    arquivo_necessita_aprovacao integer DEFAULT 0,
    arquivo_estado_aprovacao text,
    arquivo_estado_liberacao text DEFAULT 'LIBERADO',
    arquivo_revisao_obsoleta integer DEFAULT 0,
    arquivo_data_liberacao timestamp,
    arquivo_hash_sha256 text,
    arquivo_timestamp timestamp DEFAULT now()
);

-- The files stored for each item of the file's list (one row per item: upsert on the pair).
CREATE TABLE arquivo_lista_item (
    id_arquivo_lista_item serial PRIMARY KEY,
    ali_fk_id_arquivo integer,
    ali_fk_id_lista_arquivo_item integer,
    ali_nome_arquivo text,
    ali_full_path_arquivo text,
    ali_tamanho_arquivo real,
    ali_upload_crypto text,
    ali_hash_sha256 text,
    ali_fk_id_usuario integer,
    ali_fk_id_company integer,
    ali_timestamp timestamp DEFAULT now(),
    CONSTRAINT uq_arquivo_lista_item UNIQUE (ali_fk_id_arquivo, ali_fk_id_lista_arquivo_item)
);
CREATE TRIGGER tg_arquivo_lista_item_empresa BEFORE INSERT ON arquivo_lista_item
    FOR EACH ROW EXECUTE FUNCTION f_empresa_do_usuario('ali_fk_id_company', 'ali_fk_id_usuario');

CREATE TABLE arquivo_grupo_funcional (
    agf_fk_id_arquivo integer,
    agf_fk_id_grupo_funcional integer,
    agf_fk_id_usuario integer,
    agf_fk_id_company integer
);
CREATE TRIGGER tg_arquivo_grupo_funcional_empresa BEFORE INSERT ON arquivo_grupo_funcional
    FOR EACH ROW EXECUTE FUNCTION f_empresa_do_usuario('agf_fk_id_company', 'agf_fk_id_usuario');

-- Release notices: AguardandoArmazenamento -> Preparada -> EmProcessamento -> final status.
CREATE TABLE arquivo_notificacao (
    id_arquivo_notificacao serial PRIMARY KEY,
    an_fk_id_arquivo integer,
    an_tipo_evento text,
    an_status text,
    an_status_timestamp timestamp DEFAULT now(),
    an_qtd_destinatarios integer,
    an_fk_id_usuario integer,
    an_fk_id_company integer
);
CREATE TRIGGER tg_arquivo_notificacao_empresa BEFORE INSERT ON arquivo_notificacao
    FOR EACH ROW EXECUTE FUNCTION f_empresa_do_usuario('an_fk_id_company', 'an_fk_id_usuario');

-- Technical drawings and parts: no screen writes them; the registries count their links.
CREATE TABLE desenho_tecnico (
    desenho_fk_id_cliente integer,
    desenho_fk_id_codigo_produto integer,
    desenho_fk_id_tipo_desenho integer,
    desenho_fk_id_tipo_maquina integer,
    desenho_fk_id_familia_maquina integer,
    desenho_fk_id_familia_produto integer,
    desenho_fk_id_material_produto_fabricante integer,
    desenho_fk_id_autor integer,
    desenho_fk_id_revisado_por integer,
    desenho_fk_id_aprovado_por integer,
    desenho_fk_id_login_senha integer,
    desenho_fk_id_company integer
);

CREATE TABLE produto (
    pdt_id_cliente integer,
    pdt_id_material_produto_fabricante integer,
    pdt_fk_id_company integer
);

-- A second purchase-order table that the client's link guard and card count (frmCliente, frmMQTT,
-- complexClass whitelist); nothing writes it.
CREATE TABLE ordem_compra2 (
    oc_id_cliente integer,
    oc_id_login_password integer,
    oc_fk_id_empresa integer
);

-- == P4 ==
-- File approval workflow (AprovacaoServicoNpgsql, classTblAprovacaoArquivo): a process per file
-- chain, a cycle per revision, the functional groups of a cycle and their approvers, the trail of
-- interactions and the attachments of observations. States are the texts of AprovacaoTextos.

CREATE TABLE arquivo_aprovacao_processo (
    id_arquivo_aprovacao_processo serial PRIMARY KEY,
    aap_fk_id_company integer,
    aap_fk_id_solicitante integer,
    aap_solicitante_nome_snapshot text,
    aap_solicitante_email_snapshot text,
    aap_estado varchar(30),
    aap_fk_id_processo_origem integer,
    aap_data_estado timestamp,
    aap_data_conclusao timestamp,
    aap_data_cancelamento timestamp,
    aap_fk_id_executor_cancelamento integer,
    aap_justificativa_cancelamento text
);

CREATE TABLE arquivo_aprovacao_ciclo (
    id_arquivo_aprovacao_ciclo serial PRIMARY KEY,
    aac_fk_id_processo integer,
    aac_fk_id_arquivo integer,
    aac_fk_id_ciclo_anterior integer,
    aac_fk_id_company integer,
    aac_fk_id_criador integer,
    aac_numero_ciclo integer,
    aac_estado varchar(30),
    aac_obsoleto smallint DEFAULT 0,
    aac_revisao_snapshot text,
    aac_nome_local_snapshot text,
    aac_nome_remoto_snapshot text,
    aac_hash_sha256 text,
    aac_resposta text,
    aac_data_criacao timestamp DEFAULT now(),
    aac_data_armazenamento timestamp,
    aac_data_ativacao timestamp,
    aac_data_conclusao timestamp
);

CREATE TABLE arquivo_aprovacao_grupo (
    id_arquivo_aprovacao_grupo serial PRIMARY KEY,
    aag_fk_id_ciclo integer,
    aag_fk_id_grupo_funcional integer,
    aag_fk_id_company integer,
    aag_grupo_nome_snapshot text,
    aag_estado varchar(30),
    aag_nivel_ativo integer,
    aag_data_estado timestamp
);

CREATE TABLE arquivo_aprovacao_responsabilidade (
    id_arquivo_aprovacao_responsabilidade serial PRIMARY KEY,
    aar_fk_id_grupo integer,
    aar_fk_id_usuario integer,
    aar_fk_id_company integer,
    aar_usuario_nome_snapshot text,
    aar_usuario_email_snapshot text,
    aar_nivel integer,
    aar_estado varchar(30),
    aar_texto_decisao text,
    aar_data_disponibilizacao timestamp,
    aar_data_decisao timestamp,
    aar_fk_id_responsabilidade_substituta integer,
    aar_fk_id_executor_substituicao integer,
    aar_justificativa_substituicao text
);

CREATE TABLE arquivo_aprovacao_interacao (
    id_arquivo_aprovacao_interacao serial PRIMARY KEY,
    aai_fk_id_processo integer,
    aai_fk_id_ciclo integer,
    aai_fk_id_grupo integer,
    aai_fk_id_responsabilidade integer,
    aai_fk_id_usuario integer,
    aai_fk_id_company integer,
    aai_tipo varchar(30),
    aai_texto text,
    aai_data timestamp DEFAULT now()
);

CREATE TABLE arquivo_aprovacao_interacao_anexo (
    id_arquivo_aprovacao_interacao_anexo serial PRIMARY KEY,
    aaia_chave_idempotencia uuid CONSTRAINT uq_aaia_chave_idempotencia UNIQUE,
    aaia_fk_id_ciclo integer,
    aaia_fk_id_responsabilidade integer,
    aaia_fk_id_interacao integer,
    aaia_fk_id_usuario integer,
    aaia_fk_id_company integer,
    aaia_estado varchar(30),
    aaia_nome_remoto text,
    aaia_nome_original text,
    aaia_extensao text,
    aaia_hash_sha256 text,
    aaia_tamanho_bytes bigint,
    aaia_nota text,
    aaia_ordem integer,
    aaia_data_criacao timestamp DEFAULT now(),
    aaia_data_armazenamento timestamp,
    aaia_data_vinculo timestamp,
    aaia_data_cancelamento timestamp,
    aaia_data_remocao_remoto timestamp,
    aaia_fk_id_executor_cancelamento integer,
    aaia_motivo_cancelamento text
);

-- Only the process is inserted with its company; the queries filter the child rows by their own
-- company column too, so each child takes the company of the row it belongs to.
CREATE FUNCTION f_aprovacao_empresa_do_pai() RETURNS trigger
LANGUAGE plpgsql AS $$
BEGIN
    IF TG_TABLE_NAME = 'arquivo_aprovacao_ciclo' THEN
        NEW.aac_fk_id_company := COALESCE(NEW.aac_fk_id_company, (SELECT aap_fk_id_company
            FROM arquivo_aprovacao_processo WHERE id_arquivo_aprovacao_processo = NEW.aac_fk_id_processo));
    ELSIF TG_TABLE_NAME = 'arquivo_aprovacao_grupo' THEN
        NEW.aag_fk_id_company := COALESCE(NEW.aag_fk_id_company, (SELECT aac_fk_id_company
            FROM arquivo_aprovacao_ciclo WHERE id_arquivo_aprovacao_ciclo = NEW.aag_fk_id_ciclo));
    ELSIF TG_TABLE_NAME = 'arquivo_aprovacao_responsabilidade' THEN
        NEW.aar_fk_id_company := COALESCE(NEW.aar_fk_id_company, (SELECT aag_fk_id_company
            FROM arquivo_aprovacao_grupo WHERE id_arquivo_aprovacao_grupo = NEW.aar_fk_id_grupo));
    ELSIF TG_TABLE_NAME = 'arquivo_aprovacao_interacao' THEN
        NEW.aai_fk_id_company := COALESCE(NEW.aai_fk_id_company, (SELECT aap_fk_id_company
            FROM arquivo_aprovacao_processo WHERE id_arquivo_aprovacao_processo = NEW.aai_fk_id_processo));
    ELSE
        NEW.aaia_fk_id_company := COALESCE(NEW.aaia_fk_id_company, (SELECT aac_fk_id_company
            FROM arquivo_aprovacao_ciclo WHERE id_arquivo_aprovacao_ciclo = NEW.aaia_fk_id_ciclo));
    END IF;
    RETURN NEW;
END
$$;

CREATE TRIGGER tg_aac_empresa BEFORE INSERT ON arquivo_aprovacao_ciclo
    FOR EACH ROW EXECUTE FUNCTION f_aprovacao_empresa_do_pai();
CREATE TRIGGER tg_aag_empresa BEFORE INSERT ON arquivo_aprovacao_grupo
    FOR EACH ROW EXECUTE FUNCTION f_aprovacao_empresa_do_pai();
CREATE TRIGGER tg_aar_empresa BEFORE INSERT ON arquivo_aprovacao_responsabilidade
    FOR EACH ROW EXECUTE FUNCTION f_aprovacao_empresa_do_pai();
CREATE TRIGGER tg_aai_empresa BEFORE INSERT ON arquivo_aprovacao_interacao
    FOR EACH ROW EXECUTE FUNCTION f_aprovacao_empresa_do_pai();
CREATE TRIGGER tg_aaia_empresa BEFORE INSERT ON arquivo_aprovacao_interacao_anexo
    FOR EACH ROW EXECUTE FUNCTION f_aprovacao_empresa_do_pai();

-- == P5 ==
-- Purchase orders, their products, budgets, schedule tasks and schedule versions (Gantt).

-- Schedule tasks (classTblTarefaCronogramaCad). Rows with tcr_fk_id_empresa <= 0 are public to
-- every company. tcr_ordem_exibicao is 0 when no sequence was typed.
CREATE TABLE tarefa_cronograma (
    id_tarefa_cronograma serial PRIMARY KEY,
    tcr_nome text,
    tcr_etapa text,
    tcr_ordem_exibicao integer NOT NULL DEFAULT 0,
    tcr_comentario text,
    tcr_ativo integer NOT NULL DEFAULT 1,
    tcr_excluir integer NOT NULL DEFAULT 0,
    tcr_fk_id_empresa integer,
    tcr_fk_id_login_password integer
);

-- Purchase orders (frmOrdemCompra, classTblOrdemCompra). The dates are written and read as timestamps.
CREATE TABLE ordem_compra (
    id_ordem_compra serial PRIMARY KEY,
    oc_codigo text,
    oc_status_percent real,
    oc_local_entrega text,
    oc_data_ordem_compra timestamp,
    oc_data_recebimento timestamp,
    oc_data_divulgacao_interna timestamp,
    oc_data_entrega_cliente timestamp,
    oc_data_entrega_proveedor timestamp,
    oc_status_ordem_compra text,
    oc_comentario text,
    oc_id_arquivo integer,
    oc_id_cliente integer,
    oc_id_login_password integer,
    oc_ativo integer NOT NULL DEFAULT 1,
    oc_excluir integer NOT NULL DEFAULT 0,
    oc_fk_id_empresa integer,
    oc_timestamp timestamp DEFAULT now()
);

-- Products of a purchase order (frmProdutoOrdemCompra). The "exluir" spelling is the code's.
CREATE TABLE produto_ordem_compra (
    id_produto_ordem_compra serial PRIMARY KEY,
    poc_fk_id_ordem_compra integer,
    poc_fk_id_codigo_produto integer,
    poc_fk_id_material_produto_fabricante integer,
    poc_fk_id_fornecedor integer,
    poc_quantidade_produto integer,
    poc_comentario text,
    poc_id_arquivo_geral integer,
    poc_id_arquivo_individual integer,
    poc_ativar_produto integer NOT NULL DEFAULT 1,
    poc_exluir_produto integer NOT NULL DEFAULT 0,
    poc_fk_id_login_password integer,
    poc_fk_id_company integer,
    poc_timestamp timestamp DEFAULT now()
);

-- Quotation diary: only checked for links to orders and their products.
CREATE TABLE cotizacao_diario (
    id_cotizacao_diario serial PRIMARY KEY,
    cdi_fk_id_ordem_compra integer,
    cdi_fk_id_produto_ordem_compra integer,
    cdi_fk_id_empresa integer
);

-- Schedules of a product of an order and their saved versions (ServicosHospedeiroGantt).
-- Times are ticks (100 ns) from the project start.
CREATE TABLE cronograma (
    id_cronograma serial PRIMARY KEY,
    crg_fk_id_empresa integer,
    crg_fk_id_ordem_compra integer,
    crg_fk_id_produto_ordem_compra integer,
    crg_excluir integer NOT NULL DEFAULT 0
);

CREATE TABLE cronograma_versao (
    id_cronograma_versao serial PRIMARY KEY,
    crv_fk_id_cronograma integer NOT NULL,
    crv_numero_versao integer NOT NULL,
    crv_fk_id_versao_anterior integer,
    crv_comentario text,
    crv_fk_id_login_password integer,
    crv_data_inicio_projeto timestamp NOT NULL,
    crv_agora_ticks bigint NOT NULL DEFAULT 0,
    crv_oc_numero text,
    crv_oc_cliente_nome text,
    crv_oc_data_recebimento timestamp,
    crv_fk_id_codigo_produto integer,
    crv_produto_codigo text,
    crv_produto_nome text,
    crv_produto_quantidade integer,
    crv_produto_material text,
    crv_janela_esquerda integer,
    crv_janela_topo integer,
    crv_janela_largura integer,
    crv_janela_altura integer,
    crv_janela_estado integer,
    crv_distancia_divisor integer,
    crv_aba_selecionada integer,
    crv_versao_layout_abas integer,
    crv_resolucao_tempo integer,
    crv_zoom double precision,
    crv_largura_menor integer,
    crv_largura_maior integer,
    crv_mostrar_relacoes integer,
    crv_mostrar_folga integer,
    crv_mostrar_instrucoes integer,
    crv_cor_tarefa_rotulo integer,
    crv_cor_tarefa_borda integer,
    crv_cor_tarefa_fundo integer,
    crv_cor_tarefa_progresso integer,
    crv_cor_tarefa_folga integer,
    crv_cor_critica_rotulo integer,
    crv_cor_critica_borda integer,
    crv_cor_critica_fundo integer,
    crv_cor_critica_progresso integer,
    crv_cor_critica_folga integer,
    crv_cor_cabecalho_texto integer,
    crv_cor_cabecalho_borda integer,
    crv_cor_cabecalho_claro integer,
    crv_cor_cabecalho_escuro integer,
    crv_snapshot_binario bytea,
    crv_snapshot_hash text,
    crv_snapshot_tamanho integer,
    crv_snapshot_formato text,
    crv_ativo integer NOT NULL DEFAULT 1,
    crv_publicado integer NOT NULL DEFAULT 0,
    crv_data_publicacao timestamp,
    crv_excluir integer NOT NULL DEFAULT 0,
    crv_timestamp timestamp NOT NULL DEFAULT now(),
    crv_fk_id_company integer
);

CREATE TABLE cronograma_versao_tarefa (
    id_cronograma_versao_tarefa serial PRIMARY KEY,
    cvt_fk_id_cronograma_versao integer NOT NULL,
    cvt_indice_local integer NOT NULL,
    cvt_nome text,
    cvt_fk_id_tarefa_cronograma integer,
    cvt_inicio_ticks bigint NOT NULL,
    cvt_fim_ticks bigint NOT NULL,
    cvt_duracao_ticks bigint NOT NULL,
    cvt_duracao_trabalho_ticks bigint,
    cvt_percentual_concluido double precision,
    cvt_colapsada integer,
    cvt_trabalha_sabado integer,
    cvt_trabalha_domingo integer,
    cvt_inicio_real_ticks bigint,
    cvt_fim_real_ticks bigint,
    cvt_entrega integer,
    cvt_indice_grupo integer,
    cvt_indice_split integer,
    cvt_ordem_parte integer,
    cvt_fk_id_company integer
);

CREATE TABLE cronograma_versao_precedente (
    id_cronograma_versao_precedente serial PRIMARY KEY,
    cvp_fk_id_cronograma_versao integer NOT NULL,
    cvp_indice_precedente integer NOT NULL,
    cvp_indice_dependente integer NOT NULL,
    cvp_paralelo numeric,
    cvp_fk_id_company integer
);

CREATE TABLE cronograma_versao_recurso (
    id_cronograma_versao_recurso serial PRIMARY KEY,
    cvr_fk_id_cronograma_versao integer NOT NULL,
    cvr_indice_tarefa integer NOT NULL,
    cvr_ordem integer NOT NULL,
    cvr_fk_id_login_password integer,
    cvr_nome text,
    cvr_fk_id_company integer
);

CREATE TABLE cronograma_versao_coluna (
    id_cronograma_versao_coluna serial PRIMARY KEY,
    cvc_fk_id_cronograma_versao integer NOT NULL,
    cvc_nome text,
    cvc_largura integer,
    cvc_ordem_exibicao integer,
    cvc_fk_id_company integer
);

-- The version INSERTs do not write the company column that every reader filters on: a version
-- takes the company of its schedule, and its rows take the company of their version.
CREATE FUNCTION f_cronograma_versao_empresa() RETURNS trigger
LANGUAGE plpgsql AS $$
BEGIN
    IF NEW.crv_fk_id_company IS NULL THEN
        SELECT crg_fk_id_empresa INTO NEW.crv_fk_id_company FROM cronograma WHERE id_cronograma = NEW.crv_fk_id_cronograma;
    END IF;
    RETURN NEW;
END
$$;

CREATE TRIGGER tg_cronograma_versao_empresa BEFORE INSERT ON cronograma_versao
    FOR EACH ROW EXECUTE FUNCTION f_cronograma_versao_empresa();

-- Arguments: the row's version column and its company column.
CREATE FUNCTION f_cronograma_versao_filha_empresa() RETURNS trigger
LANGUAGE plpgsql AS $$
DECLARE
    empresa integer;
BEGIN
    SELECT crv_fk_id_company INTO empresa FROM cronograma_versao
     WHERE id_cronograma_versao = (to_jsonb(NEW) ->> TG_ARGV[0])::integer;
    RETURN jsonb_populate_record(NEW, jsonb_build_object(TG_ARGV[1], empresa));
END
$$;

CREATE TRIGGER tg_cronograma_versao_tarefa_empresa BEFORE INSERT ON cronograma_versao_tarefa
    FOR EACH ROW EXECUTE FUNCTION f_cronograma_versao_filha_empresa('cvt_fk_id_cronograma_versao', 'cvt_fk_id_company');
CREATE TRIGGER tg_cronograma_versao_precedente_empresa BEFORE INSERT ON cronograma_versao_precedente
    FOR EACH ROW EXECUTE FUNCTION f_cronograma_versao_filha_empresa('cvp_fk_id_cronograma_versao', 'cvp_fk_id_company');
CREATE TRIGGER tg_cronograma_versao_recurso_empresa BEFORE INSERT ON cronograma_versao_recurso
    FOR EACH ROW EXECUTE FUNCTION f_cronograma_versao_filha_empresa('cvr_fk_id_cronograma_versao', 'cvr_fk_id_company');
CREATE TRIGGER tg_cronograma_versao_coluna_empresa BEFORE INSERT ON cronograma_versao_coluna
    FOR EACH ROW EXECUTE FUNCTION f_cronograma_versao_filha_empresa('cvc_fk_id_cronograma_versao', 'cvc_fk_id_company');

-- Budgets (classTblOrcamentoDados). orc_codigo is "n/year", numbered per company and year;
-- orc_fk_id_orcamento points a revision at the budget it revises. Money columns are numeric.
CREATE TABLE orcamento (
    id_orcamento serial PRIMARY KEY,
    orc_codigo text,
    orc_revisao integer NOT NULL DEFAULT 1,
    orc_fk_id_orcamento integer,
    orc_fk_id_client integer NOT NULL,
    orc_fk_id_login_password integer NOT NULL,
    orc_referencia text,
    orc_referencia_cliente text,
    orc_descricao text,
    orc_contato_nome text,
    orc_contato_email text,
    orc_contato_telefone text,
    orc_data_emissao timestamp,
    orc_data_validade timestamp,
    orc_data_envio timestamp,
    orc_data_resposta_cliente timestamp,
    orc_moeda text,
    orc_fk_id_moeda integer,
    orc_taxa_cambio numeric,
    orc_condicao_pagamento text,
    orc_incoterm text,
    orc_fk_id_incoterm integer,
    orc_prazo_entrega_dias integer,
    orc_local_entrega text,
    orc_garantia text,
    orc_subtotal numeric NOT NULL DEFAULT 0,
    orc_desconto numeric NOT NULL DEFAULT 0,
    orc_desconto_marcado integer NOT NULL DEFAULT 0,
    orc_impostos numeric NOT NULL DEFAULT 0,
    orc_frete numeric NOT NULL DEFAULT 0,
    orc_valor_total numeric NOT NULL DEFAULT 0,
    orc_custo_estimado numeric,
    orc_margem_percentual numeric,
    orc_margem_marcada integer NOT NULL DEFAULT 0,
    orc_situacao text,
    orc_probabilidade_fechamento integer,
    orc_motivo_perda text,
    orc_concorrente_vencedor text,
    orc_valor_final_negociado numeric,
    orc_comentario text,
    orc_ativar integer NOT NULL DEFAULT 1,
    orc_excluir integer NOT NULL DEFAULT 0,
    orc_fk_id_empresa integer
);

CREATE TABLE orcamento_item (
    id_orcamento_item serial PRIMARY KEY,
    ori_fk_id_orcamento integer NOT NULL,
    ori_fk_id_codigo_produto integer,
    ori_ordem integer,
    ori_descricao text,
    ori_referencia_cliente text,
    ori_quantidade numeric NOT NULL DEFAULT 0,
    ori_medida_unitaria numeric,
    ori_unidade text,
    ori_fk_id_unidade integer,
    ori_preco_unitario numeric NOT NULL DEFAULT 0,
    ori_desconto_percentual numeric NOT NULL DEFAULT 0,
    ori_desconto_marcado integer NOT NULL DEFAULT 0,
    ori_preco_total numeric NOT NULL DEFAULT 0,
    ori_prazo_fabricacao_dias integer,
    ori_fk_id_mat_interno integer,
    ori_material_descricao text,
    ori_revisao text,
    ori_nome_arquivo text,
    ori_tamanho_arquivo_mb numeric,
    ori_nome_remoto text,
    ori_anexo_estado text,
    ori_anexo_hash text,
    ori_data_armazenamento timestamp,
    ori_data_remocao_remoto timestamp,
    ori_ativar integer NOT NULL DEFAULT 1,
    ori_excluir integer NOT NULL DEFAULT 0,
    ori_fk_id_company integer
);

-- The item INSERT does not write ori_fk_id_company, which the item read and the DELETE before a
-- rewrite filter on: an item takes the company of its budget.
CREATE FUNCTION f_orcamento_item_empresa() RETURNS trigger
LANGUAGE plpgsql AS $$
BEGIN
    IF NEW.ori_fk_id_company IS NULL THEN
        SELECT orc_fk_id_empresa INTO NEW.ori_fk_id_company FROM orcamento WHERE id_orcamento = NEW.ori_fk_id_orcamento;
    END IF;
    RETURN NEW;
END
$$;

CREATE TRIGGER tg_orcamento_item_empresa BEFORE INSERT ON orcamento_item
    FOR EACH ROW EXECUTE FUNCTION f_orcamento_item_empresa();

-- A budget saves its contact and terms as the client's (classTblClienteInfoAuxiliar.gravarOuAtualizar):
-- the upsert's ON CONFLICT names this key, one live row per client and company.
CREATE UNIQUE INDEX uq_cliente_info_auxiliar_cliente ON cliente_info_auxiliar (cia_fk_id_client, cia_fk_id_empresa) WHERE cia_excluir = 0;

-- == P6 ==
-- Device registration, device and probe catalog, device setups.

-- Catalog (read-only pickers: CatalogoDados4X; models and inputs: frmCadastroNovoDispositivo.Aparelhos.cs).
CREATE TABLE tipo_dispositivo (
    id_tipo_dispositivo serial PRIMARY KEY,
    td_nome text,
    td_ativar integer DEFAULT 1,
    td_excluir integer DEFAULT 0
);

CREATE TABLE modelo_dispositivo (
    id_modelo_dispositivo serial PRIMARY KEY,
    md_nome text,
    md_fk_id_tipo_dispositivo integer,
    md_quantidade_entradas smallint,
    md_ativar integer DEFAULT 1,
    md_excluir integer DEFAULT 0
);

CREATE TABLE grandeza (
    id_grandeza serial PRIMARY KEY,
    gr_nome text
);

CREATE TABLE modelo_dispositivo_entrada (
    mde_fk_id_modelo_dispositivo integer,
    mde_numero smallint,
    mde_nome text,
    mde_fk_id_grandeza integer
);

-- ts_codigo_firmware: the probe type code the reader reports (frmConfiguracaoReader.SessaoBanco.cs).
CREATE TABLE tipo_sonda (
    id_tipo_sonda serial PRIMARY KEY,
    ts_nome text,
    ts_codigo_firmware smallint
);

CREATE TABLE modelo_sonda (
    id_modelo_sonda serial PRIMARY KEY,
    ms_nome text,
    ms_resumo text,
    ms_fk_id_tipo_sonda integer,
    ms_ativar integer DEFAULT 1,
    ms_excluir integer DEFAULT 0
);

-- The physical device (its chip id, compared without case) and its inputs' nicknames.
CREATE TABLE dispositivo (
    id_dispositivo text PRIMARY KEY,
    di_fk_id_tipo_dispositivo integer,
    di_fk_id_modelo_dispositivo integer,
    di_fk_id_company integer,
    di_id_usuario integer
);

CREATE TABLE dispositivo_entrada (
    de_fk_id_dispositivo text,
    de_numero_entrada smallint,
    de_apelido text,
    de_fk_id_company integer,
    de_id_usuario integer,
    de_timestamp timestamp DEFAULT now(),
    UNIQUE (de_fk_id_dispositivo, de_numero_entrada)
);

-- The nickname insert names no company: the input takes its device's company.
CREATE FUNCTION f_dispositivo_entrada_empresa() RETURNS trigger
LANGUAGE plpgsql AS $$
BEGIN
    IF NEW.de_fk_id_company IS NULL THEN
        SELECT di_fk_id_company INTO NEW.de_fk_id_company FROM dispositivo WHERE id_dispositivo = NEW.de_fk_id_dispositivo;
    END IF;
    RETURN NEW;
END $$;

CREATE TRIGGER tg_dispositivo_entrada_empresa BEFORE INSERT ON dispositivo_entrada
    FOR EACH ROW EXECUTE FUNCTION f_dispositivo_entrada_empresa();

-- A probe registration (rd_ativo/rd_excluir are booleans; thickness in mm).
CREATE TABLE registro_dispositivo (
    rd_id_registro_dispositivo serial PRIMARY KEY,
    rd_id_arquivo text,
    rd_id_modelo text,
    rd_id_sonda text,
    rd_nome_sonda text,
    rd_id_dispositivo text,
    rd_numero_entrada smallint,
    rd_id_ordem_compra integer,
    rd_id_codigo_produto integer,
    rd_versao_produto text,
    rd_numero_serie text,
    rd_espessura_nominal_mm numeric,
    rd_espessura_maxima_mm numeric,
    rd_espessura_minima_mm numeric,
    rd_desgaste_maximo_mm numeric,
    rd_desgaste_maximo_percentual numeric,
    rd_comentario text,
    rd_id_perfil_alerta integer,
    rd_timestamp_utc timestamp DEFAULT (now() AT TIME ZONE 'utc'),
    rd_id_empresa integer,
    rd_id_login integer,
    rd_id_area_acesso integer,
    rd_id_posto_acesso integer,
    rd_id_grupo_acesso integer,
    rd_ativo boolean DEFAULT true,
    rd_excluir boolean DEFAULT false
);

-- Which device input a registration used, and when (hv_fim NULL = still linked).
CREATE TABLE historico_vinculo (
    hv_fk_id_registro_dispositivo integer,
    hv_fk_id_dispositivo text,
    hv_numero_entrada smallint,
    hv_id_usuario_inicio integer,
    hv_fim timestamp,
    hv_id_usuario_fim integer
);

-- Probe calibration: written by the reader screen (frmConfiguracaoReader.SessaoBanco.cs), closed by the registration.
CREATE TABLE calibracao (
    id_calibracao serial PRIMARY KEY,
    ca_fk_id_registro_dispositivo integer,
    ca_fk_id_dispositivo text,
    ca_numero_entrada smallint,
    ca_fk_id_tipo_sonda integer,
    ca_fk_id_modelo_sonda integer,
    ca_resultado smallint,
    ca_situacao text,
    ca_bancada_id_usuario integer,
    ca_campo_em timestamp,
    ca_campo_id_usuario integer,
    ca_campo_leitura numeric,
    ca_fim_em timestamp,
    ca_fk_id_company integer
);

-- Device setups (classTblSetupDispositivo): a named copy of a device's parameters.
CREATE TABLE setup_dispositivo (
    id_setup_dispositivo serial PRIMARY KEY,
    sd_tipo smallint,
    sd_nome text,
    sd_comentario text,
    sd_device_id bigint,
    sd_apelido text,
    sd_firmware text,
    sd_perfil text,
    sd_idioma text,
    sd_ativar integer DEFAULT 1,
    sd_excluir integer DEFAULT 0,
    sd_timestamp timestamptz DEFAULT now(),
    sd_fk_id_company integer,
    sd_id_usuario integer
);

-- One name per company and device kind (reader/gateway).
CREATE UNIQUE INDEX uq_setup_dispositivo_nome ON setup_dispositivo (sd_fk_id_company, sd_tipo, sd_nome);

CREATE TABLE setup_dispositivo_item (
    id_setup_dispositivo_item serial PRIMARY KEY,
    sdi_fk_id_setup_dispositivo integer REFERENCES setup_dispositivo ON DELETE CASCADE,
    sdi_sequencia integer,
    sdi_chave text,
    sdi_valor text,
    sdi_texto text,
    sdi_id_categoria integer,
    sdi_categoria text,
    sdi_definicao text
);

-- == P7 ==
-- Technical values of each probe model (read by the reader screen when a model is picked) and the
-- values kept with each approved calibration (one per key).
CREATE TABLE modelo_sonda_valor (
    msv_fk_id_modelo_sonda integer,
    msv_chave text,
    msv_valor numeric
);

CREATE TABLE calibracao_valor (
    cv_fk_id_calibracao integer,
    cv_chave text,
    cv_papel text,
    cv_valor numeric,
    UNIQUE (cv_fk_id_calibracao, cv_chave)
);

-- == P8 ==
-- Probe charts, alert profiles, thickness cuts, CAD link.

-- Alert profiles (classTblPerfilAlerta): flags read with GetInt32; pa_timestamp is read as UTC
-- (HoraLocal). A title is unique per company among the profiles not deleted: Adicionar, Alterar
-- and Recuperar turn a clash on uq_perfil_alerta_titulo into ExcecaoTituloDePerfil.
CREATE TABLE perfil_alerta (
    id_perfil_alerta serial PRIMARY KEY,
    pa_titulo varchar,
    pa_ativar integer DEFAULT 1,
    pa_excluir integer DEFAULT 0,
    pa_timestamp timestamp DEFAULT (now() AT TIME ZONE 'utc'),
    pa_id_usuario integer,
    pa_fk_id_company integer
);

CREATE UNIQUE INDEX uq_perfil_alerta_titulo ON perfil_alerta (pa_fk_id_company, pa_titulo) WHERE pa_excluir = 0;

-- The levels go with their profile (a permanent delete removes only perfil_alerta).
CREATE TABLE perfil_alerta_nivel (
    id_perfil_alerta_nivel serial PRIMARY KEY,
    pan_fk_id_perfil_alerta integer NOT NULL REFERENCES perfil_alerta (id_perfil_alerta) ON DELETE CASCADE,
    pan_ordem smallint,
    pan_nome varchar,
    pan_inicio_percentual numeric(5,2),
    pan_cor varchar(7),
    pan_fk_id_company integer
);

-- A profile in use by a registration (P6's registro_dispositivo) can't be deleted
-- (ExcluirPermanente, SqlState 23503).
ALTER TABLE registro_dispositivo ADD CONSTRAINT fk_registro_dispositivo_perfil_alerta
    FOREIGN KEY (rd_id_perfil_alerta) REFERENCES perfil_alerta (id_perfil_alerta);

-- The packets the devices send (written by the gateway service, read by the probe charts and the
-- CAD link). The probe's own columns (pid_id_sensor_software, pid_nome_sensor_software,
-- pid_dado_atual) hold a one-probe packet; a packet of several probes has one leitura_sonda row
-- per probe. The pid_sonda*_ ... pid_chave_pacote columns are the 4XMQTT fields.
CREATE TABLE "pacoteInfoDesgaste" (
    pid_id bigserial PRIMARY KEY,
    pid_timestamp_utc timestamptz DEFAULT now(),
    pid_id_empresa integer,
    pid_id_sensor_software varchar,
    pid_nome_sensor_software varchar,
    pid_dado_atual double precision,
    pid_dado_anterior_1 double precision,
    pid_dado_anterior_2 double precision,
    pid_dado_anterior_3 double precision,
    pid_wear_rate_mm_h double precision,
    pid_status varchar,
    pid_id_arquivo_projeto_software varchar,
    pid_id_modelo_3d_software varchar,
    pid_id_dispositivo_hardware varchar,
    pid_codigo_produto varchar,
    pid_revisao_produto varchar,
    pid_numero_ordem_compra varchar,
    pid_rssi_intensidade_sinal_recebido double precision,
    pid_contador_numero_pacote bigint,
    pid_vida_bateria double precision,
    pid_battery_voltage double precision,
    pid_packet_loss_pct double precision,
    pid_latency_ms double precision,
    pid_temperature_sensor double precision,
    pid_alert_flag varchar,
    pid_raw_payload_json text,
    pid_desvio_desgaste_vs_esperado_pct double precision,
    pid_quantidade_medicoes_sugerida_restante integer,
    pid_intervalo_medicao_sugerido_horas double precision,
    pid_modo_otimizacao_bateria varchar,
    pid_sonda1_desgaste_mm double precision,
    pid_sonda1_estado varchar,
    pid_sonda1_estagio varchar,
    pid_sonda1_rt_ohm double precision,
    pid_sonda1_modelo varchar,
    pid_sonda1_tipo varchar,
    pid_sonda1_estado_id integer,
    pid_sonda2_desgaste_mm double precision,
    pid_sonda2_estado varchar,
    pid_sonda2_estagio varchar,
    pid_sonda2_rt_ohm double precision,
    pid_sonda2_modelo varchar,
    pid_sonda2_tipo varchar,
    pid_sonda2_estado_id integer,
    pid_snr_db double precision,
    pid_id_gateway varchar,
    pid_apelido_dispositivo varchar,
    pid_simulado boolean,
    pid_autenticado boolean,
    pid_versao_pacote varchar,
    pid_motivo_tx varchar,
    pid_placa_rev varchar,
    pid_flags varchar,
    pid_origem varchar,
    pid_chave_pacote varchar
);

-- One reading of one registered probe, out of a packet.
CREATE TABLE leitura_sonda (
    id_leitura_sonda bigserial PRIMARY KEY,
    ls_fk_pid_id bigint REFERENCES "pacoteInfoDesgaste" (pid_id) ON DELETE CASCADE,
    ls_fk_id_registro_dispositivo integer,
    ls_id_empresa integer,
    ls_timestamp_utc timestamptz,
    ls_valor numeric
);

CREATE INDEX ix_leitura_sonda_registro ON leitura_sonda (ls_fk_id_registro_dispositivo, ls_timestamp_utc);

-- Per-probe summary and time bars (60 s, 15 min, 1 h, 1 day) of leitura_sonda, read by the chart
-- instead of the raw readings when there are many: views over the readings.
CREATE VIEW leitura_sonda_resumo AS
SELECT ls_fk_id_registro_dispositivo AS lsr_fk_id_registro_dispositivo, ls_id_empresa AS lsr_id_empresa,
       COUNT(*) AS lsr_quantidade, MIN(ls_timestamp_utc) AS lsr_primeira_em, MAX(ls_timestamp_utc) AS lsr_ultima_em,
       (array_agg(id_leitura_sonda ORDER BY ls_timestamp_utc DESC, ls_fk_pid_id DESC))[1] AS lsr_id_leitura_ultima
  FROM leitura_sonda
 WHERE ls_valor IS NOT NULL
 GROUP BY ls_fk_id_registro_dispositivo, ls_id_empresa;

CREATE VIEW leitura_sonda_barra AS
SELECT r.segundos AS lsb_resolucao_s, ls_fk_id_registro_dispositivo AS lsb_fk_id_registro_dispositivo, ls_id_empresa AS lsb_id_empresa,
       date_bin(make_interval(secs => r.segundos), ls_timestamp_utc, timestamptz '2000-01-01 00:00:00+00') AS lsb_inicio,
       MIN(ls_timestamp_utc) AS lsb_primeira_em, MAX(ls_timestamp_utc) AS lsb_ultima_em,
       (array_agg(ls_valor ORDER BY ls_timestamp_utc, ls_fk_pid_id))[1] AS lsb_valor_primeira,
       (array_agg(ls_fk_pid_id ORDER BY ls_timestamp_utc, ls_fk_pid_id))[1] AS lsb_id_primeira,
       (array_agg(ls_valor ORDER BY ls_timestamp_utc DESC, ls_fk_pid_id DESC))[1] AS lsb_valor_ultima,
       (array_agg(ls_fk_pid_id ORDER BY ls_timestamp_utc DESC, ls_fk_pid_id DESC))[1] AS lsb_id_ultima,
       MIN(ls_valor) AS lsb_minimo, MAX(ls_valor) AS lsb_maximo, COUNT(*) AS lsb_quantidade
  FROM leitura_sonda CROSS JOIN (VALUES (60), (900), (3600), (86400)) AS r (segundos)
 WHERE ls_valor IS NOT NULL
 GROUP BY 1, 2, 3, 4;

-- The chart's gap rules per company and user: one general row (no probe) and one per probe.
CREATE TABLE grafico_regra_vazio (
    id_grafico_regra_vazio serial PRIMARY KEY,
    grv_id_empresa integer,
    grv_id_usuario integer,
    grv_id_sonda text,
    grv_usa_propria boolean,
    grv_limite_segundos integer,
    grv_eliminar_vazios boolean,
    grv_alterado_em timestamptz
);

CREATE UNIQUE INDEX uq_grafico_regra_vazio ON grafico_regra_vazio (grv_id_empresa, grv_id_usuario, (coalesce(grv_id_sonda, '')));
