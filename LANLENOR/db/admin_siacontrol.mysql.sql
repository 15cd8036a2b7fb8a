-- admin_siacontrol on MySQL/MariaDB (BD/ConexionMySqlSIAControle; App.config MySql* keys).
-- Only the old product-code screen uses it (frmCodigoProduto through classTablesCodigoProduto).
-- Rows are written without cp_ativo/cp_excluir and listed with cp_ativo = 1 and cp_excluir = 0.
CREATE TABLE codigo_produto (
    cp_id_codigo_produto INT AUTO_INCREMENT PRIMARY KEY,
    cp_codigo_produto VARCHAR(255),
    cp_codigo_produto_anterior VARCHAR(255),
    cp_comentario TEXT,
    cp_ativo INT DEFAULT 1,
    cp_excluir INT DEFAULT 0,
    cp_fk_id_login_password INT,
    cp_fk_id_company INT
);
