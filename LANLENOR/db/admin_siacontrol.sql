-- admin_siacontrol: the control database (BD/ConexionNpgsqlPostgreControle).
-- Plain SQL made from the queries in the code: only the tables and columns they use.
-- Licence, activation and access-key tables ship empty.
-- Loaded into an empty database by .ci/setup. One section per part.

-- == P1 ==
-- Licences per company (read by the login, the setup screens and the FTP quota). No rows.
CREATE TABLE sia_controle_acesso (
    id_sia_controle_acesso serial PRIMARY KEY,
    sca_key text,
    sca_id_empresa integer,
    sca_nome_empresa text,
    sca_id_login_password integer,
    sca_nome_pessoa text,
    sca_sobrenome_pessoa text,
    sca_email_admin text,
    sca_senha_email_admin text,
    sca_ativa integer,
    sca_excluir integer,
    sca_quantidade_licenca integer,
    sca_quantidade_banco_dados integer,
    sca_quantidade_ftp integer,
    sca_armazenamento_gb_ftp real,
    sca_conecta_ftp_servidor_app boolean,
    sca_timestamp timestamp DEFAULT now(),
    sca_tipo_software text,
    sca_tipoSaaS text,
    sca_origem_bd text,
    sca_email_gestor_auxiliar text,
    sca_senha_email_gestor_auxiliar text,
    sca_port_email_gestor_auxiliar integer,
    sca_pais_iso2 text
);

-- classTblAtivaSoftware names the same table lanlenor_controle_acesso and compares its flags with
-- bool parameters, where the other callers compare sca_ativa/sca_excluir with integers.
CREATE VIEW lanlenor_controle_acesso AS
SELECT id_sia_controle_acesso AS id_lanlenor_controle_acesso, sca_key, sca_id_empresa, sca_nome_empresa,
       sca_id_login_password, sca_nome_pessoa, sca_sobrenome_pessoa, sca_email_admin, sca_senha_email_admin,
       sca_ativa = 1 AS sca_ativa, sca_excluir = 1 AS sca_excluir, sca_quantidade_licenca, sca_quantidade_banco_dados, sca_quantidade_ftp,
       sca_armazenamento_gb_ftp, sca_conecta_ftp_servidor_app, sca_timestamp, sca_tipo_software, sca_tipoSaaS,
       sca_origem_bd, sca_email_gestor_auxiliar, sca_senha_email_gestor_auxiliar, sca_port_email_gestor_auxiliar,
       sca_pais_iso2
FROM sia_controle_acesso;

-- One session row per logged-in user; the count is checked against sca_quantidade_licenca.
CREATE TABLE sia_controle_licenca_login (
    id_sia_controle_licenca_login serial PRIMARY KEY,
    scll_lp_login text,
    scll_nome_pessoa text,
    scll_sobrenome_pessoa text,
    scll_id_login_password integer,
    scll_id_empresa integer,
    scll_ip_logado text
);

CREATE TABLE sia_controle_geral (
    id_sia_controle_geral serial PRIMARY KEY,
    scg_versao_estavel text,
    scg_versao_beta text,
    scg_versao_minima text,
    scg_ativar_atualizacao integer,
    scg_descricao_atualizacao text,
    scg_nota_abertura text,
    scg_ftp_host text,
    scg_ftp_porta integer,
    scg_ftp_usuario text,
    scg_ftp_senha text,
    scg_ftp_modo_transferencia text,
    scg_ftp_local_download text,
    scg_bd_host text,
    scg_bd_porta integer,
    scg_bd_nome_banco_dados text,
    scg_bd_usuario text,
    scg_bd_senha text
);

-- Released versions (login flags) and the Velopack update policy (AtualizacaoPolitica).
CREATE TABLE sia_controle_versao (
    id_sia_controle_versao serial PRIMARY KEY,
    scv_atualizacao_obrigatoria integer,
    scv_ativar_atualizacao integer,
    scv_ativar_video integer,
    scv_url_video text,
    scv_versao_principal integer,
    scv_versao_menor integer,
    scv_versao_parche integer,
    scv_versao_build integer,
    scv_versao_revisao integer,
    scv_nota_abertura text,
    scv_data_lancamento date,
    scv_descricao_atualizacao text,
    scv_descricao_reduzida_atualizacao text,
    scv_estado_desenvolvimento text,
    scv_url_feed text,
    scv_versao_alvo text,
    scv_atualizacao_silenciosa integer,
    scv_percentual_rollout integer,
    scv_canal text,
    scv_aplicar_ate_utc timestamptz
);

-- The release in use: the login and "renew session" read the newest row (its text columns with
-- GetString, so they are not null). No update is offered or downloaded from it.
INSERT INTO sia_controle_versao (scv_atualizacao_obrigatoria, scv_ativar_atualizacao, scv_ativar_video, scv_url_video,
    scv_versao_principal, scv_versao_menor, scv_versao_parche, scv_versao_build, scv_versao_revisao, scv_nota_abertura,
    scv_descricao_atualizacao, scv_descricao_reduzida_atualizacao, scv_estado_desenvolvimento,
    scv_atualizacao_silenciosa, scv_percentual_rollout)
VALUES (0, 0, 0, '', 0, 0, 0, 0, 0, '', '', '', 'Beta', 0, 0);

-- The system parts per company. The rows of a company, in sps_sequencia order, are the rows of
-- gv.GlobalVariables.g_MatrizRole; activation copies company 1's rows to a new company.
-- sps_ativo is compared with a bool parameter (classTblPermissaoSistema) and cast to integer elsewhere.
CREATE TABLE sia_parte_sistema (
    id_sia_parte_sistema serial PRIMARY KEY,
    sps_sequencia integer,
    sps_nome text,
    sps_comentario text,
    sps_ativo boolean,
    sps_excluir integer,
    sps_fk_id_login_password integer,
    sps_fk_id_company integer
);

-- classTblAtivaSoftware names the same table lanlenor_parte_sistema (and inserts through it).
CREATE VIEW lanlenor_parte_sistema AS
SELECT id_sia_parte_sistema AS id_lanlenor_parte_sistema, sps_sequencia, sps_nome, sps_comentario, sps_ativo,
       sps_excluir, sps_fk_id_login_password, sps_fk_id_company
FROM sia_parte_sistema;

-- Company 1 holds the catalogue that activation copies: one row per row index of g_MatrizRole
-- that the code reads (frmPrincipal.Menus.cs f_AplicarPermissoesMenu, the screens' _posicaoMatriz*
-- constants, PermissaoSetup/PermissaoPerfilAlerta/PermissaoDadosTecnicos4X). sps_sequencia is
-- the row index + 1 (the activation part is sequence 29, FormLogin4.Pintura.cs). No code reads row 44.
INSERT INTO sia_parte_sistema (sps_sequencia, sps_nome, sps_comentario, sps_ativo, sps_excluir, sps_fk_id_company)
SELECT ordem, nome, '', true, 0, 1
FROM unnest(ARRAY[
    'GESTAO_PRODUTOS_CADASTRO_DADOS_BASE',
    'GESTAO_PRODUTOS_CADASTRO_TECNICOS',
    'GESTAO_PRODUTOS_CADASTRO_CLIENTES',
    'GESTAO_PRODUTOS_CADASTRO_FAMILIA_MAQUINAS',
    'GESTAO_PRODUTOS_CADASTRO_FAMILIA_PRODUCTO',
    'GESTAO_PRODUTOS_CADASTRO_MATERIAL_INTERNO_VIDROS',
    'GESTAO_PRODUTOS_CADASTRO_TIPO_MAQUINA',
    'GESTAO_PRODUTOS_CADASTRO_PROJETO_TIPO',
    'GESTAO_PRODUTOS_CADASTRO_PROJETO_CODIGO_PRODUTO',
    'GESTAO_PRODUTOS_ENTERPRISE',
    'GESTAO_PRODUTOS_SEGURANCA',
    'GESTAO_PRODUTOS_SEGURANCA_AREA_ACESSO',
    'GESTAO_PRODUTOS_SEGURANCA_GRUPO_ACESSO',
    'GESTAO_PRODUTOS_SEGURANCA_POSTO_ACESSO',
    'GESTAO_PRODUTOS_SEGURANCA_ADMINISTRACAO_ROLE',
    'GESTAO_PRODUTOS_SEGURANCA_PERMISSAO_POR_FUNCAO',
    'GESTAO_PRODUTOS_SEGURANCA_PERMISSAO_POR_USUARIO',
    'GESTAO_PRODUTOS_SEGURANCA_USUARIO',
    'GESTAO_PRODUTOS_CONFIGURACOES',
    'GESTAO_PRODUTOS_CONFIGURACOES_HOST_EXTERNO',
    'GESTAO_PRODUTOS_CONFIGURACOES_BANCO_DADOS',
    'GESTAO_PRODUTOS_CONFIGURACOES_LOCAL_DOCUMENTACAO',
    'GESTAO_PRODUTOS_MANDADO_PRODUCAO',
    'GESTAO_PRODUTOS_ORDEM_COMPRA_ORDEM_COMPRA',
    'GESTAO_PRODUTOS_ORDEM_COMPRA_RESUMO_PRODUTO_ORDEM_COMPRA',
    'GESTAO_PRODUTOS_CALCULO_FLUXO_CALCULO_CANAL',
    'GESTAO_PRODUTOS_CALCULO_DESENHO_DISPOSITIVO_REAL',
    'GESTAO_PRODUTOS_CALCULO_8SIM',
    'GESTAO_PRODUTOS_ATIVAR_PRODUTO',
    'GESTAO_PRODUTOS_SEGURANCA_GRUPO_DE_FUNCAO',
    'GESTAO_PRODUTOS_PLANEJAMENTO',
    'GESTAO_PRODUTOS_SEGURANCA_REVISAO_APROVACAO',
    'GESTAO_PRODUTOS_ORDEM_COMPRA_ORCAMENTO',
    'GESTAO_PRODUTOS_PLANEJAMENTO_MOEDA',
    'GESTAO_PRODUTOS_PLANEJAMENTO_INCOTERM',
    'GESTAO_PRODUTOS_PLANEJAMENTO_UNIDADE',
    'GESTAO_PRODUTOS_PLANEJAMENTO_TAREFA',
    'GESTAO_PRODUTOS_PLANEJAMENTO_TAREFA_CRONOGRAMA',
    'GESTAO_PRODUTOS_PLANEJAMENTO_PAIS',
    'GESTAO_PRODUTOS_PLANEJAMENTO_FORNECEDORES',
    'GESTAO_PRODUTOS_PLANEJAMENTO_FORNECEDORES_ENDERECO',
    'GESTAO_PRODUTOS_PLANEJAMENTO_FORNECEDORES_BANCO',
    'GESTAO_PRODUTOS_FERRAMENTAS_LOGISTICA',
    'GESTAO_PRODUTOS_ENTERPRISE_ARQUIVOS_QUANTIDADE',
    'GESTAO_PRODUTOS_PARTE_44',
    'GESTAO_PRODUTOS_CALCULO_DESENHO_CAD_2D',
    'GESTAO_PRODUTOS_ENTERPRISE_ALERTA_AUTOM_SETUP_DISPOSITIVO',
    'GESTAO_PRODUTOS_ENTERPRISE_ALERTA_AUTOM_PERFIL_ALERTA',
    'GESTAO_PRODUTOS_DADOS_TECNICOS'
]) WITH ORDINALITY AS p(nome, ordem);

-- Resource locks by system part: general and per company, and per plan. No rows: nothing locked.
CREATE TABLE sia_controle_recurso_geral (
    id_sia_controle_recurso_geral serial PRIMARY KEY,
    scrg_sequencia_parte_sistema integer,
    scrg_habilitado integer,
    scrg_ativar integer,
    scrg_excluir integer
);

CREATE TABLE sia_controle_recurso (
    id_sia_controle_recurso serial PRIMARY KEY,
    scr_sequencia_parte_sistema integer,
    scr_bloqueado integer,
    scr_id_empresa integer,
    scr_ativar integer,
    scr_excluir integer
);

CREATE TABLE sia_controle_acesso_plano (
    id_scap serial PRIMARY KEY,
    scap_slug text,
    scap_padrao integer,
    scap_ativo integer
);

CREATE TABLE sia_controle_acesso_plano_recurso (
    id_scpr serial PRIMARY KEY,
    scpr_fk_id_scap integer,
    scpr_sequencia_parte_sistema integer,
    scpr_habilitado integer
);

CREATE TABLE sia_controle_acesso_assinatura (
    id_scas serial PRIMARY KEY,
    scas_fk_id_sca integer,
    scas_plano text,
    scas_status text,
    scas_periodo_fim timestamptz
);

-- Extra search terms for the Ctrl+K menu search (ApelidosBuscaSistema).
CREATE TABLE sia_controle_busca_apelido (
    id_sia_controle_busca_apelido serial PRIMARY KEY,
    scba_item_menu text,
    scba_termo text,
    scba_idioma text,
    scba_id_empresa integer,
    scba_ativo boolean,
    scba_excluir boolean
);

-- == P2 ==

-- == P3 ==
-- Community (Visual/comunidade/classTblComunidade): roadmap posts written by the maker, the
-- users' support votes and their feedback. Flags are read with ::text IN ('1','t','true').

CREATE TABLE sia_controle_publicacao (
    id_scp serial PRIMARY KEY,
    scp_titulo text,
    scp_resumo text,
    scp_descricao text,
    scp_tipo text,
    scp_status text,
    scp_versao_alvo text,
    scp_data_prevista date,
    scp_data_entrega date,
    scp_permite_voto boolean DEFAULT true,
    scp_destaque boolean DEFAULT false,
    scp_ordem integer DEFAULT 0,
    scp_publicado boolean DEFAULT false,
    scp_ativo integer DEFAULT 1,
    scp_excluir integer DEFAULT 0,
    scp_id_empresa integer
);

-- One support per post, company and user (the vote is an idempotent INSERT ... WHERE NOT EXISTS).
CREATE TABLE sia_controle_publicacao_voto (
    scv_fk_id_scp integer,
    scv_id_empresa integer,
    scv_id_login_password integer,
    scv_lp_login text,
    scv_nome_pessoa text,
    scv_sobrenome_pessoa text,
    UNIQUE (scv_fk_id_scp, scv_id_empresa, scv_id_login_password)
);

CREATE TABLE sia_controle_feedback (
    id_scf serial PRIMARY KEY,
    scf_tipo text,
    scf_assunto text,
    scf_descricao text,
    scf_permite_publicar boolean,
    scf_id_empresa integer,
    scf_id_login_password integer,
    scf_lp_login text,
    scf_nome_pessoa text,
    scf_sobrenome_pessoa text,
    scf_email_pessoa text,
    scf_ip_logado text,
    scf_versao_sia text,
    scf_maquina text,
    scf_usuario_windows text,
    scf_so text,
    scf_idioma text,
    scf_log_trecho text,
    scf_status text DEFAULT 'recebido',
    scf_fk_id_scp integer,
    scf_excluir integer DEFAULT 0,
    scf_criado_em timestamp DEFAULT now()
);

-- == P4 ==

-- == P5 ==

-- == P6 ==

-- == P7 ==

-- == P8 ==
