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

-- Read on this connection by the login (FormLogin4.4.cs consultaKeyControleAcessoUsuario) and by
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
    id_pais_traducao serial PRIMARY KEY,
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
    uni_timestamp timestamp DEFAULT now(),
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

CREATE TABLE familia_produto (
    id_familia_produto serial PRIMARY KEY,
    fprod_nome text,
    fprod_ativo integer,
    fprod_excluir integer,
    fprod_id_login_senha integer,
    fprod_fk_id_empresa integer
);

CREATE TABLE material_produto_fabricante (
    id_material_produto_fabricante serial PRIMARY KEY,
    mp_nome text,
    mp_comentario text,
    mp_ativo integer,
    mp_excluir integer,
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

-- Files. arquivo_ativo/arquivo_stop_download are read with GetInt16. The approval columns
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
    arquivo_excluir integer,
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
    id_arquivo_grupo_funcional serial PRIMARY KEY,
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
    id_desenho_tecnico serial PRIMARY KEY,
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
    id_produto serial PRIMARY KEY,
    pdt_id_cliente integer,
    pdt_id_material_produto_fabricante integer,
    pdt_fk_id_company integer
);

-- == P4 ==

-- == P5 ==

-- == P6 ==

-- == P7 ==

-- == P8 ==
