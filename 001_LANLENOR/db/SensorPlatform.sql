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

-- == P4 ==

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

-- == P6 ==

-- == P7 ==

-- == P8 ==
