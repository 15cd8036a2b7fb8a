using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using gv;
using System.Text;

namespace LANLENOR
{
    //============================================================
    //Classe: classTblOrdemCompra
    //Finalidade:
    //    Encapsulamento das operacoes de banco de dados (CRUD) para ordens de compra.
    //============================================================
    internal class classTblOrdemCompra
    {
        private ConexionNpgsqlPostgreSQL mConexion;
        private List<GetSetGlobal> mGetSetGlobal;

        public classTblOrdemCompra()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        //Metodo:
        //agregarInfoBancoDados
        //Finalidade:
        //    Esse metodo tem como finalidade MONTAGEM do comado e de INCLUIR retorna TRUE* em caso de sucesso senao FALSO*.
        //Origem:
        //Data: 12/07/2025    
        public bool agregarInfoBancoDados(GetSetGlobal elementList)
        {
            string sqlComando =
            "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";

            try
            {
                //cria uma conexão com o banco de dados PostgreSQL
                NpgsqlCommand cmd = new NpgsqlCommand(sqlComando, mConexion.getConexionPostgreSQL());

                //adiciona os parâmetros da query SQL e atribui os valores
                cmd.Parameters.AddWithValue("@cli_nome", elementList.cli_nome);
                cmd.Parameters.AddWithValue("@cli_unidade", elementList.cli_unidade);
                cmd.Parameters.AddWithValue("@cli_ativo", 1);
                cmd.Parameters.AddWithValue("@cli_excluir", 0);
                cmd.Parameters.AddWithValue("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@cli_fk_id_login_password", GlobalVariables.idUsuarioLogado);
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        public bool agregarInfoBancoDados__(GetSetGlobal elementList)
        {
            //Comando para inserir cliente na tabela cliente
            string sqlComando = "INSERT INTO client (cli_nome, cli_unidade, cli_ativo, cli_excluir, cli_fk_empresa, cli_fk_id_login_password) values (@cli_nome, @cli_unidade, @cli_ativo, @cli_excluir, @cli_fk_empresa, @cli_fk_id_login_password);";

            //cria uma conexão com o banco de dados PostgreSQL
            NpgsqlCommand cmd = new NpgsqlCommand(sqlComando, mConexion.getConexionPostgreSQL())
            {
                Parameters = {
                            new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                            new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                            new NpgsqlParameter("@cli_ativo", 1),
                            new NpgsqlParameter("@cli_excluir", (object)0),
                            new NpgsqlParameter("@cli_fk_empresa", GlobalVariables.id_empresaUsuarioLogado),
                            new NpgsqlParameter("@cli_fk_id_login_password", GlobalVariables.idUsuarioLogado)
                        }
            };
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        // UPDATE: Atualizar um cliente existente no banco de dados
        public bool alteraCliente(GetSetGlobal elementList)
        {
            string sqlComando = " UPDATE client SET cli_nome = @cli_nome, cli_unidade = @cli_unidade WHERE cli_id_client = @cli_id_client";
            //cria uma conexão com o banco de dados PostgreSQL
            NpgsqlCommand cmd = new NpgsqlCommand(sqlComando, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@cli_nome", elementList.cli_nome),
                    new NpgsqlParameter("@cli_unidade", elementList.cli_unidade),
                    new NpgsqlParameter("@cli_id_client", elementList.cli_id_client)
                }
            };
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        public bool excluirCliente(GetSetGlobal elementList)
        {
            int excluir = 1;
            string sqlComando = " UPDATE client SET cli_excluir = @excluirCliente WHERE cli_id_client = @cli_id_client";
            //cria uma conexão com o banco de dados PostgreSQL
            NpgsqlCommand cmd = new NpgsqlCommand(sqlComando, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirCliente", excluir),
                    new NpgsqlParameter("@cli_id_client", elementList.cli_id_client)
                }
            };
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        //Metodo:
        //consultaGetSetGlobal
        //Finalidade:
        //    Esse metodo tem como finalidade MONTAGEM do comado de PESQUISA, retorno uma TABELA.
        //Origem:
        //Data: 12/07/2025    
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro, int limite = 5, int offset = 0)
        {
            int excluirOrdem = 0;
            int intFKIDEmpresaLogada = GlobalVariables.id_empresaUsuarioLogado;

            // Consulta SQL - Retorna sempre todas as colunas. As linhas sem arquivo vinculado
            // retornam valores nulos nas colunas de arquivo.
            string query = $@"SELECT
                                ordem_compra.id_ordem_compra,
                                ordem_compra.oc_codigo,
                                ordem_compra.oc_status_percent,
                                ordem_compra.oc_data_ordem_compra,
                                ordem_compra.oc_data_recebimento,
                                ordem_compra.oc_data_divulgacao_interna,
                                ordem_compra.oc_data_entrega_cliente,
                                ordem_compra.oc_data_entrega_proveedor,
                                ordem_compra.oc_comentario,
                                ordem_compra.oc_status_ordem_compra,
                                ordem_compra.oc_id_arquivo,
                                ordem_compra.oc_id_cliente,
                                ordem_compra.oc_id_login_password,
                                ordem_compra.oc_excluir,
                                ordem_compra.oc_ativo,
                                ordem_compra.oc_timestamp,

                                client.cli_nome,
                                client.cli_unidade,

                                login_password.lp_fk_id_grupo_acesso,
                                login_password.lp_fk_id_area_acesso,
                                login_password.lp_fk_id_posto_acesso,
                                login_password.lp_fk_id_company,
                                
                                area_acesso.id_area_acesso,
                                area_acesso.aa_nome,

                                grupo_acesso.id_grupo_acesso,
                                grupo_acesso.ga_nome,

                                posto_acesso.id_posto_acesso,
                                posto_acesso.pa_nome,                            

                                arquivo.arquivo_codigo_arquivo,
                                arquivo.arquivo_nome_arquivo,
                                arquivo.arquivo_revisao,
                                arquivo.arquivo_data_revisao,
                                arquivo.arquivo_revisao_descricao,
                                arquivo.arquivo_comentario,
                                arquivo.arquivo_tamanho_arquivo,
                                arquivo.arquivo_timestamp,
                                arquivo.arquivo_peso_produto_kg,
                                arquivo.id_arquivo,

                                ordem_compra.oc_fk_id_empresa
                            FROM ordem_compra
                            INNER JOIN client
                                ON ordem_compra.oc_id_cliente = client.cli_id_client
                                AND client.cli_fk_empresa = ordem_compra.oc_fk_id_empresa
                            INNER JOIN login_password
                                ON ordem_compra.oc_id_login_password = login_password.id_login_password
                            LEFT OUTER JOIN arquivo
                                ON ordem_compra.oc_id_arquivo = arquivo.id_arquivo {AprovacaoFiltroSql.PredicadoLiberacao("arquivo")}
                            INNER JOIN area_acesso
                                ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso
                            INNER JOIN grupo_acesso
                                ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                            INNER JOIN posto_acesso
                                ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso";

            // Condições de filtro
            if (!string.IsNullOrEmpty(filtro))
            {
                query += " WHERE ((CAST(ordem_compra.id_ordem_compra AS TEXT) LIKE @filtro OR ordem_compra.oc_codigo ILIKE @filtro OR client.cli_nome ILIKE @filtro OR client.cli_unidade ILIKE @filtro) AND ordem_compra.oc_fk_id_empresa = @idEmpresaUsuarioLogado )";
            }
            else
            {
                query += " WHERE ordem_compra.oc_fk_id_empresa = @idEmpresaUsuarioLogado ";
            }



            // Ordenacao por ordem de compra (mais recentes primeiro)
            query += " ORDER BY ordem_compra.id_ordem_compra DESC";

            // Adicionar LIMIT e OFFSET para paginação
            query += " LIMIT @limite OFFSET @offset";

            // Cria a lista de objetos GetSetGlobal
            List<GetSetGlobal> GetSetGlobalList = new List<GetSetGlobal>();

            try
            {
            using (NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL()))
            {
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                cmd.Parameters.AddWithValue("@idEmpresaUsuarioLogado", intFKIDEmpresaLogada);
                cmd.Parameters.AddWithValue("@excluirOrdem", excluirOrdem);
                cmd.Parameters.AddWithValue("@limite", limite);
                cmd.Parameters.AddWithValue("@offset", offset);

                using (NpgsqlDataReader dr = cmd.ExecuteReader(System.Data.CommandBehavior.Default))
                {
                    while (dr.Read())
                    {
                        GetSetGlobal GetSetGlobalItem = new GetSetGlobal
                        {
                            id_ordem_compra = dr.GetInt32(dr.GetOrdinal("id_ordem_compra")),
                            oc_codigo = dr.IsDBNull(dr.GetOrdinal("oc_codigo")) ? "" : dr.GetString(dr.GetOrdinal("oc_codigo")),
                            oc_status_percent = dr.IsDBNull(dr.GetOrdinal("oc_status_percent")) ? 0f : dr.GetFloat(dr.GetOrdinal("oc_status_percent")),
                            oc_data_ordem_compra = dr.IsDBNull(dr.GetOrdinal("oc_data_ordem_compra")) ? (DateTime?)null : dr.GetDateTime(dr.GetOrdinal("oc_data_ordem_compra")),
                            oc_data_recebimento = dr.IsDBNull(dr.GetOrdinal("oc_data_recebimento")) ? (DateTime?)null : dr.GetDateTime(dr.GetOrdinal("oc_data_recebimento")),
                            oc_data_divulgacao_interna = dr.IsDBNull(dr.GetOrdinal("oc_data_divulgacao_interna")) ? (DateTime?)null : dr.GetDateTime(dr.GetOrdinal("oc_data_divulgacao_interna")),
                            oc_data_entrega_cliente = dr.IsDBNull(dr.GetOrdinal("oc_data_entrega_cliente")) ? (DateTime?)null : dr.GetDateTime(dr.GetOrdinal("oc_data_entrega_cliente")),
                            oc_data_entrega_proveedor = dr.IsDBNull(dr.GetOrdinal("oc_data_entrega_proveedor")) ? (DateTime?)null : dr.GetDateTime(dr.GetOrdinal("oc_data_entrega_proveedor")),
                            oc_comentario = dr.IsDBNull(dr.GetOrdinal("oc_comentario")) ? "" : dr.GetString(dr.GetOrdinal("oc_comentario")),
                            oc_status_ordem_compra = dr.IsDBNull(dr.GetOrdinal("oc_status_ordem_compra")) ? "" : dr.GetString(dr.GetOrdinal("oc_status_ordem_compra")),
                            oc_id_arquivo = dr.IsDBNull(dr.GetOrdinal("oc_id_arquivo")) ? 0 : dr.GetInt32(dr.GetOrdinal("oc_id_arquivo")),

                            // Caminhos e versoes para os arquivos; quando a linha possuir registro em arquivo
                            arquivo_codigo_arquivo = dr.IsDBNull(dr.GetOrdinal("arquivo_codigo_arquivo")) ? "" : dr.GetString(dr.GetOrdinal("arquivo_codigo_arquivo")),
                            arquivo_revisao = dr.IsDBNull(dr.GetOrdinal("arquivo_revisao")) ? "" : dr.GetString(dr.GetOrdinal("arquivo_revisao")),

                            oc_id_cliente = dr.GetInt32(dr.GetOrdinal("oc_id_cliente")),
                            oc_id_login_password = dr.GetInt32(dr.GetOrdinal("oc_id_login_password")),

                            oc_excluir = dr.GetInt32(dr.GetOrdinal("oc_excluir")),
                            oc_ativo = dr.GetInt32(dr.GetOrdinal("oc_ativo")),
                            oc_timestamp = dr.IsDBNull(dr.GetOrdinal("oc_timestamp")) ? DateTime.MinValue : dr.GetDateTime(dr.GetOrdinal("oc_timestamp")),
                            cli_nome = dr.IsDBNull(dr.GetOrdinal("cli_nome")) ? "" : dr.GetString(dr.GetOrdinal("cli_nome")),
                            cli_unidade = dr.IsDBNull(dr.GetOrdinal("cli_unidade")) ? "" : dr.GetString(dr.GetOrdinal("cli_unidade")),
                            lp_fk_id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("lp_fk_id_grupo_acesso")),
                            lp_fk_id_area_acesso = dr.GetInt32(dr.GetOrdinal("lp_fk_id_area_acesso")),
                            lp_fk_id_posto_acesso = dr.GetInt32(dr.GetOrdinal("lp_fk_id_posto_acesso")),
                            aa_nome = dr.IsDBNull(dr.GetOrdinal("aa_nome")) ? "" : dr.GetString(dr.GetOrdinal("aa_nome")),
                            id_area_acesso = dr.GetInt32(dr.GetOrdinal("id_area_acesso")),
                            ga_nome = dr.IsDBNull(dr.GetOrdinal("ga_nome")) ? "" : dr.GetString(dr.GetOrdinal("ga_nome")),
                            pa_nome = dr.IsDBNull(dr.GetOrdinal("pa_nome")) ? "" : dr.GetString(dr.GetOrdinal("pa_nome")),
                            id_grupo_acesso = dr.GetInt32(dr.GetOrdinal("id_grupo_acesso")),
                            id_posto_acesso = dr.GetInt32(dr.GetOrdinal("id_posto_acesso")),
                            oc_fk_id_empresa = dr.GetInt32(dr.GetOrdinal("oc_fk_id_empresa"))
                        };

                        GetSetGlobalList.Add(GetSetGlobalItem);
                    }
                }
            }

            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return GetSetGlobalList;



        }

        public int ConsultarTotalRegistrosGrid(string filtro)
        {
            int total = 0;
            int excluirOrdem = 0;
            int intFKIDEmpresaLogada = GlobalVariables.id_empresaUsuarioLogado;

            // Consulta SQL básica   
            string query = $@"SELECT COUNT(*)
                                FROM ordem_compra
                                INNER JOIN client
                                    ON ordem_compra.oc_id_cliente = client.cli_id_client
                                    AND client.cli_fk_empresa = ordem_compra.oc_fk_id_empresa";

            // Condições de filtro
            if (!string.IsNullOrEmpty(filtro))
            {
                query += " WHERE ((CAST(ordem_compra.id_ordem_compra AS TEXT) LIKE @filtro OR ordem_compra.oc_codigo ILIKE @filtro OR client.cli_nome ILIKE @filtro OR client.cli_unidade ILIKE @filtro) AND ordem_compra.oc_fk_id_empresa = @idEmpresaUsuarioLogado )";
            }
            else
            {
                query += " WHERE ordem_compra.oc_fk_id_empresa = @idEmpresaUsuarioLogado ";
            }

            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL()))
                {
                    cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                    cmd.Parameters.AddWithValue("@idEmpresaUsuarioLogado", intFKIDEmpresaLogada);
                    cmd.Parameters.AddWithValue("@excluirOrdem", excluirOrdem);
                    object result = cmd.ExecuteScalar();
                    if (result != null && result != DBNull.Value)
                    {
                        total = Convert.ToInt32(result);
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                Console.WriteLine("ConsultarTotalRegistrosGrid: " + ex.Message);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        //Metodo:
        //fa_EntidadeExiste
        //Finalidade:
        //    Esse metodo tem como função VALIDAR a existência de um valor em um campo de uma tabela.
        //Origem_C#:
        //Data: 04/02/2026
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Monta a query SQL
            string sql = $"SELECT COUNT(*) FROM {tabela} WHERE {campo} = @valor";

            // Prepara o comando SQL para a busca
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                sql += $" AND {condicaoAdicional} = @valorCondicaoAdicional";
            }

            //Declara e instancia o valor que vai retornar
            int count = 0;

            // Executa o comando SQL
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valor", valor);
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        public bool fa_ClienteExiste(string nomeCliente)
        {
            // Monta a query SQL
            string sql = "SELECT COUNT(*) FROM client WHERE cli_nome = @cli_nome AND cli_fk_empresa = @idEmpresa";

            //Declara e instancia o valor que vai retornar
            int count = 0;

            // Executa o comando SQL
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@cli_nome", nomeCliente);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Normaliza o valor a ser comparado (removendo espaços e convertendo para minúsculas)
            string valorNormalizado = normalizarDado(valor);

            // Monta a query SQL
            string sql = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";

            // Executa o comando SQL
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                // Executa o SELECT e obtém um DataReader
                NpgsqlDataReader reader = cmd.ExecuteReader();

                // Itera pelos registros retornados
                while (reader.Read())
                {
                    // Obtém o valor atual da coluna
                    string valorAtual = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));

                    // Compara o valor do banco com o valor original
                    if (valoresSimilares(valorNormalizado, valorAtual))
                    {
                        reader.Close();
                        return true;  // Se encontrou um valor similar, retorna true
                    }
                }

                reader.Close(); // Fecha o DataReader
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false;  // Retorna false se nenhum valor similar foi encontrado
        }

        public bool fa_ClienteExisteTesteLevenshtein(string nomeCliente)
        {
            // Normaliza o valor a ser comparado (removendo espaços e convertendo para minúsculas)
            string nomeClienteNormalizado = normalizarDado(nomeCliente);

            // Monta a query SQL
            string sql = "SELECT cli_nome FROM client WHERE cli_fk_empresa = @idEmpresa";

            // Executa o comando SQL
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                // Executa o SELECT e obtém um DataReader
                NpgsqlDataReader reader = cmd.ExecuteReader();

                // Itera pelos registros retornados
                while (reader.Read())
                {
                    // Obtém o valor atual da coluna
                    string valorAtual = normalizarDado(reader.GetString(reader.GetOrdinal("cli_nome")));

                    // Compara o valor do banco com o valor original
                    if (valoresSimilares(nomeClienteNormalizado, valorAtual))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;  // Se encontrou um valor similar, retorna true
                    }
                }

                reader.Close(); // Fecha o DataReader
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false; // Retorna false se nenhum valor similar foi encontrado
        }

        private bool valoresSimilares(string nome1, string nome2)
        {
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);
            double limite = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein; // Tolerância configurável  
            return distancia < limite;
        }

        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }

        private string normalizarDado(string nome)
        {
            return nome.Trim().ToLowerInvariant();
        }

        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            if (n == 0) return m;
            if (m == 0) return n;

            for (int i = 0; i <= n; d[i, 0] = i++) ;
            for (int j = 0; j <= m; d[0, j] = j++) ;

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }

            return d[n, m];
        }

        public bool fa_ClienteUnidadeExiste(string cli_unidade)
        {
            // Monta a query SQL
            string sql = "SELECT COUNT(*) FROM client WHERE cli_unidade = @cli_unidade AND cli_fk_empresa = @idEmpresa";

            //Declara e instancia o valor que vai retornar
            int count = 0;

            // Executa o comando SQL
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@cli_unidade", cli_unidade);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        public bool fa_ClienteExisteUnidadeTesteLevenshtein(string nomeCliente)
        {
            // Normaliza o valor a ser comparado (removendo espaços e convertendo para minúsculas)
            string nomeClienteNormalizado = normalizarDado(nomeCliente);

            // Monta a query SQL
            string sql = "SELECT cli_unidade FROM client WHERE cli_fk_empresa = @idEmpresa";

            // Executa o comando SQL
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(sql, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                // Executa o SELECT e obtém um DataReader
                NpgsqlDataReader reader = cmd.ExecuteReader();

                // Itera pelos registros retornados
                while (reader.Read())
                {
                    // Obtém o valor atual da coluna
                    string valorAtual = normalizarDado(reader.GetString(reader.GetOrdinal("cli_unidade")));

                    // Compara o valor do banco com o valor original
                    if (valoresSimilares(nomeClienteNormalizado, valorAtual))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;  // Se encontrou um valor similar, retorna true
                    }
                }

                reader.Close(); // Fecha o DataReader
            }
            catch (NpgsqlException e)
            {
                ErroHelper.Mostrar(e, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false; // Retorna false se nenhum valor similar foi encontrado
        }

        //Operación: ObterPosicaoRanking
        //Función: Este método obtenie la posición del área em búsqueda. Devuelve la posición basada em su ID.
        public int ObterPosicaoRanking(int id)
        {
            int posicaoRanking = -1;

            string query = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            NpgsqlConnection con = mConexion.getConexionPostgreSQL();
            NpgsqlCommand cmd = new NpgsqlCommand(query, con);
            cmd.Parameters.AddWithValue("@idEmpresa", GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader();
                int count = 0;

                while (reader.Read())
                {
                    if (reader.GetInt32(reader.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicaoRanking = count;
                        break;
                    }

                    count++;
                }
            }
            catch (NpgsqlException e)
            {
                Console.WriteLine("Erro ao acessar o banco de dados: " + e.Message);
            }
            finally
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }

            return posicaoRanking;
        }

        public void AdicionarLinhaAoDataGridView(System.Windows.Forms.DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(
                        vGetSetGItem.id_ordem_compra,
                        vGetSetGItem.oc_codigo,
                        vGetSetGItem.cli_nome,
                        vGetSetGItem.oc_status_percent,
                        vGetSetGItem.oc_data_ordem_compra,
                        vGetSetGItem.oc_data_recebimento,
                        vGetSetGItem.oc_data_divulgacao_interna,
                        vGetSetGItem.oc_data_entrega_cliente,
                        vGetSetGItem.oc_data_entrega_proveedor,
                        vGetSetGItem.oc_timestamp,
                        vGetSetGItem.oc_comentario,
                        vGetSetGItem.oc_status_ordem_compra,
                        vGetSetGItem.oc_id_cliente,
                        vGetSetGItem.cli_unidade,
                        vGetSetGItem.oc_id_arquivo,
                        vGetSetGItem.arquivo_codigo_arquivo,
                        vGetSetGItem.arquivo_revisao,
                        vGetSetGItem.lp_fk_id_area_acesso,
                        vGetSetGItem.lp_fk_id_posto_acesso,
                        vGetSetGItem.lp_fk_id_grupo_acesso
                        );
        }

        // Método para excluir fisicamente um cliente pelo ID
        public bool excluirPermanente(int id)
        {
            bool sucesso = false;
            NpgsqlConnection cnn = null;

            string sql = "DELETE FROM client WHERE cli_id_client = @cli_id_client AND cli_fk_empresa = @idEmpresaLogada";

            try
            {
                cnn = mConexion.getConexionPostgreSQL();

                using (var cmd = new NpgsqlCommand(sql, cnn))
                {
                    cmd.Parameters.Add(new NpgsqlParameter("@cli_id_client", id));
                    cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    sucesso = cmd.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                if (cnn != null)
                {
                    cnn.Close();
                }
            }

            return sucesso;
        }

        //Metodo:
        //consultarOrdemCompraPorId
        //Finalidade:
        //    Retorna id, oc_codigo, oc_id_cliente, oc_ativo e oc_excluir de uma ordem de compra pelo ID
        //    na empresa logada; retorna null se nao encontrada.
        public GetSetGlobal consultarOrdemCompraPorId(int idOrdemCompra)
        {
            GetSetGlobal resultado = null;

            string query = @"SELECT
                                  ordem_compra.id_ordem_compra,
                                  ordem_compra.oc_codigo,
                                  ordem_compra.oc_id_cliente,
                                  ordem_compra.oc_ativo,
                                  ordem_compra.oc_excluir
                                FROM ordem_compra
                                WHERE ordem_compra.id_ordem_compra = @id
                                  AND ordem_compra.oc_fk_id_empresa = @idEmpresaLogada";

            NpgsqlDataReader dr = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@id", idOrdemCompra);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                dr = cmd.ExecuteReader();

                if (dr.Read())
                {
                    resultado = new GetSetGlobal();
                    resultado.id_ordem_compra = dr.GetInt32(dr.GetOrdinal("id_ordem_compra"));
                    resultado.oc_codigo = dr.IsDBNull(dr.GetOrdinal("oc_codigo")) ? "" : dr.GetString(dr.GetOrdinal("oc_codigo"));
                    resultado.oc_id_cliente = dr.GetInt32(dr.GetOrdinal("oc_id_cliente"));
                    resultado.oc_ativo = dr.GetInt32(dr.GetOrdinal("oc_ativo"));
                    resultado.oc_excluir = dr.GetInt32(dr.GetOrdinal("oc_excluir"));
                }

                dr.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar ordem de compra");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return resultado;
        }

        //Metodo:
        //fa_VerificaDuplicadoOrdemCompraAtivo
        //Finalidade:
        //    Verifica se ja existe uma ordem de compra ATIVA (oc_excluir = 0) com o mesmo
        //    codigo (oc_codigo) para o mesmo cliente (oc_id_cliente) na empresa logada.
        //    Parametro idOrdemCompraIgnorar: id a excluir da verificacao (usado em edicao
        //    para nao considerar o proprio registro como duplicado; passar 0 no cadastro).
        public bool fa_VerificaDuplicadoOrdemCompraAtivo(int idOrdemCompraIgnorar, string codigo, int idCliente)
        {
            bool existe = false;

            string query = @"SELECT COUNT(*)
                                FROM ordem_compra
                                WHERE f_norm_texto(ordem_compra.oc_codigo) = f_norm_texto(@codigo)
                                  AND ordem_compra.oc_id_cliente = @idCliente
                                  AND ordem_compra.oc_fk_id_empresa = @idEmpresa
                                  AND ordem_compra.oc_excluir = 0";

            if (idOrdemCompraIgnorar > 0)
            {
                query += " AND ordem_compra.id_ordem_compra != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@codigo", codigo);
                cmd.Parameters.AddWithValue("@idCliente", idCliente);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                if (idOrdemCompraIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idOrdemCompraIgnorar);
                }
                existe = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade de la orden de compra");
                existe = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return existe;
        }
    }
}
