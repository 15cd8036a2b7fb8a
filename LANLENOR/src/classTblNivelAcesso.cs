using gv;
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Data access for the permission rows of access groups. Every method runs its SQL on the
    /// connection held by mConexion.
    /// </summary>
    class classTblNivelAcesso
    {
        private ConexionNpgsqlPostgreSQL mConexion;  // Variável declarada para instanciar o método de conexão com o Postgre
        private List<GetSetGlobal> vGetSetG; // Lista declarada para coletar os dados das permissões de acesso (getset Global)

        // Método construtor. Cria o método que será processado ao chamar a tela. Nesse caso, será instanciado o método de conexão.
        public classTblNivelAcesso()
        {
            // One connection wrapper per instance, shared by all methods of this class.
            mConexion = new ConexionNpgsqlPostgreSQL();  // Instancia o método de conexão com o Postgre

            vGetSetG = new List<GetSetGlobal>();  // Instancia a lista para coletar os dados das permissões de acesso
        }
        /// <summary>
        /// Insere as linhas do datagridview (view) no banco de dados (tabela -" role_permissao_sistema")
        /// </summary>  
        /// <param name="elementList">passar o Objeto colentList do tipo GetSetGlobal com os valores a serem gravados no banco</param>       
        /// <param name="dgvDatos">DataGridView com as linhas a serem gravadas no banco</param>       
        /// <returns>Retorna "true" para sucesso, ao contrário retorna "false"</returns>  
        public bool agregar(GetSetGlobal elementList, System.Windows.Forms.DataGridView dgvDatos)
        {
            // Flag values written with every inserted row: active = 1, excluded = 0.
            int agregar = 1;
            int excluir = 0;
            bool sucessoAgregar = false;

            // Each row is inserted on its own command with no transaction, so a failure partway
            // leaves the earlier rows already saved.
            try
            {
            foreach (DataGridViewRow row in dgvDatos.Rows)
            {
                // Ignora a linha se ela for a linha de novo registro (linha vazia no final)
                if (!row.IsNewRow)
                {
                    // A null cell in either text column throws here, because ToString is called on
                    // the cell value directly.
                    string rps_ponto_acesso = row.Cells["descripcionPontoAcesso"].Value.ToString(); // campo ponto de acesso
                    string rps_tipo = row.Cells["tipo"].Value.ToString(); // campo tipo
                    // Convert.ToInt32 turns a null cell into 0 and a checked check-box cell (true)
                    // into 1, so flags are stored as 0 or 1.
                    int rps_acessar = Convert.ToInt32(row.Cells["acessar"].Value); // campo acessar
                    int rps_somente_leitura = Convert.ToInt32(row.Cells["leitura"].Value); // campo somente leitura
                    int rps_agregar = Convert.ToInt32(row.Cells["agregarGrupoAcesso"].Value); // campo agregar
                    int rps_alterar = Convert.ToInt32(row.Cells["alterarGrupoAcesso"].Value); // campo alterar
                    int rps_excluir = Convert.ToInt32(row.Cells["excluirGrupoAcesso"].Value); // campo excluir
                    int rps_excluir_permanente = Convert.ToInt32(row.Cells["excluirPermGrupoAcesso"].Value); // campo excluir permanente
                    int rps_id_grupo_acesso = Convert.ToInt32(row.Cells["idGrupoAcesso"].Value); // campo id do grupo de acesso


                    // Cria o comando de inserção de dado no banco
                    using (NpgsqlCommand cmd = new NpgsqlCommand("INSERT INTO role_permissao_sistema ( rps_ponto_acesso, rps_tipo, rps_acessar, rps_somente_leitura, rps_agregar, rps_alterar, rps_excluir, rps_excluir_permanente, rps_ativar_role, rps_excluir_role, rps_id_grupo_acesso, rps_id_login_password, rps_id_company ) values (@rps_ponto_acesso, @rps_tipo, @rps_acessar, @rps_somente_leitura, @rps_agregar, @rps_alterar, @rps_excluir, @rps_excluir_permanente, @rps_ativar_role, @rps_excluir_role, @rps_id_grupo_acesso, @rps_id_login_password, @rps_id_company)",
                        mConexion.getConexionPostgreSQL()))
                    {
                        // Adiciona os parâmetros com os valores desejados
                        cmd.Parameters.AddWithValue("@rps_ponto_acesso", rps_ponto_acesso);
                        cmd.Parameters.AddWithValue("@rps_tipo", rps_tipo);
                        cmd.Parameters.AddWithValue("@rps_acessar", rps_acessar);
                        cmd.Parameters.AddWithValue("@rps_somente_leitura", rps_somente_leitura);
                        cmd.Parameters.AddWithValue("@rps_agregar", rps_agregar);
                        cmd.Parameters.AddWithValue("@rps_alterar", rps_alterar);
                        cmd.Parameters.AddWithValue("@rps_excluir", rps_excluir);
                        cmd.Parameters.AddWithValue("@rps_excluir_permanente", rps_excluir_permanente);
                        // Every new row is written as active (1) and not excluded (0). This
                        // matches the values consulta filters on, so saved rows show up there.
                        cmd.Parameters.AddWithValue("@rps_ativar_role", agregar);
                        cmd.Parameters.AddWithValue("@rps_excluir_role", excluir);
                        cmd.Parameters.AddWithValue("@rps_id_grupo_acesso", rps_id_grupo_acesso);
                        // Rows are stamped with the logged-in user and their company. consulta
                        // only returns rows whose company matches the current user's company.
                        cmd.Parameters.AddWithValue("@rps_id_login_password", GlobalVariables.idUsuarioLogado);
                        cmd.Parameters.AddWithValue("@rps_id_company", GlobalVariables.id_empresaUsuarioLogado);

                        // Executa o comando de inserção de dado no banco
                        sucessoAgregar = cmd.ExecuteNonQuery() > 0;
                    }
                }
            }
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // Holds only the outcome of the last insert executed, since each row overwrites it. An
            // empty grid, or one holding only the new-record row, returns false without touching
            // the database.
            return sucessoAgregar;
        }



        /// <summary>
        /// Altera a tabela (tabela - role_permissao_sistema) com os dados da tela caso o ID esteja igual
        /// </summary>  
        /// <param name="elementList">passar o Objeto colentList do tipo GetSetGlobal com os valores a serem gravados no banco</param>     
        /// <returns>Retorna "true" para sucesso, ao contrário retorna "false"</returns>  
        public bool alterar(GetSetGlobal elementList)
        {
            // The connection returned here is closed in finally once the update has run.
            NpgsqlCommand cmd = new NpgsqlCommand("UPDATE role_permissao_sistema " +
                "SET rps_ponto_acesso = @rps_ponto_acesso, rps_tipo = @rps_tipo, rps_acessar = @rps_acessar, rps_somente_leitura = @rps_somente_leitura, rps_agregar = @rps_agregar, " +
                "rps_alterar = @rps_alterar, rps_excluir = @rps_excluir, rps_excluir_permanente = @rps_excluir_permanente WHERE id_role_permissao_sistema = @id_role_permissao_sistema", mConexion.getConexionPostgreSQL());
            cmd.Parameters.AddWithValue("@rps_ponto_acesso", elementList.rps_ponto_acesso);
            cmd.Parameters.AddWithValue("@rps_tipo", elementList.rps_tipo);
            cmd.Parameters.AddWithValue("@rps_acessar", elementList.rps_acessar);
            cmd.Parameters.AddWithValue("@rps_somente_leitura", elementList.rps_somente_leitura);
            cmd.Parameters.AddWithValue("@rps_agregar", elementList.rps_agregar);
            cmd.Parameters.AddWithValue("@rps_alterar", elementList.rps_alterar);
            cmd.Parameters.AddWithValue("@rps_excluir", elementList.rps_excluir);
            cmd.Parameters.AddWithValue("@rps_excluir_permanente", elementList.rps_excluir_permanente);
            cmd.Parameters.AddWithValue("@id_role_permissao_sistema", elementList.id_role_permissao_sistema);
            // Returns false when no row has the given id, which happens for an id of 0 or one
            // already removed.
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Exclui a linha (tabela - role_permissao_sistema) com os dados da tela caso o ID esteja igual
        /// (tabela - role_permissao_sistema) campo rps_excluir_role recebe (1) para excluido
        /// </summary>   
        /// <param name="elementList">passar o Objeto colentList do tipo GetSetGlobal com os valores a serem gravados no banco</param>        
        /// <returns>Retorna "true" para sucesso, ao contrário retorna "false"</returns>         
        public bool excluir(GetSetGlobal elementList)
        {
            // Soft delete: the row stays and only its exclusion flag is set to 1.
            int excluir = 1;
            // The message is shown before the update runs, so it appears even if the update then
            // affects no row.
            MessageBox.Show(Class.LanguageManager.T("mb_79194a921a"));
            NpgsqlCommand cmd = new NpgsqlCommand(" UPDATE role_permissao_sistema " +
                "SET rps_excluir_role = @excluir WHERE id_role_permissao_sistema = @id_role_permissao_sistema", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                        {
                            new NpgsqlParameter("@excluir", excluir),
                            new NpgsqlParameter("@id_role_permissao_sistema", elementList.id_role_permissao_sistema),
                        }
            };
            // True only when a row with that id was found and flagged.
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
       
        /// <summary>
        /// Deletes the rows for good instead of flagging them. Returns false when the group had no
        /// rows, which is not an error.
        /// </summary>
        public bool ExcluirLinhasPorIdGrupoAcesso(int idGrupoAcesso)
        {
            // Comando SQL DELETE para excluir as linhas cuja coluna "rps_id_grupo_acesso" seja igual ao grupo informado
            NpgsqlCommand cmd = new NpgsqlCommand("DELETE FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @idGrupoAcesso", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@idGrupoAcesso", idGrupoAcesso),
                }
            };

            // Executa o comando e verifica se pelo menos uma linha foi afetada
            try
            {
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }
        /// <summary>
        /// Returns true when at least one permission row exists for the group id given in valor.
        /// </summary>
        public bool fa_verificaDuplicadoIdGrupoAcesso(int valor)
        {
            bool duplicado = false; // Inicializando como falso
            // Counts rows for the group in every company, since there is no company condition
            // here.
            NpgsqlCommand cmd = new NpgsqlCommand("SELECT COUNT(*) FROM role_permissao_sistema WHERE rps_id_grupo_acesso = @valor", mConexion.getConexionPostgreSQL());
            cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));

            try
            {
                // COUNT(*) comes back as a 64-bit value; Convert.ToInt32 narrows it, where a
                // direct cast of the boxed value would throw.
                int count = Convert.ToInt32(cmd.ExecuteScalar()); // Usando Convert.ToInt32 para evitar possível exceção de conversão

                // Se o valor count for maior que 0, significa que o valor está duplicado
                if (count > 0)
                {
                    duplicado = true;
                }
            }
            catch (NpgsqlException ex) // Certificando que NpgsqlException é o tipo esperado para erros de PostgreSQL
            {
                // After a database error the method falls through and returns false, so a failed
                // check reads the same as "group has no rows".
                LANLENOR.Class.ErroHelper.Mostrar(ex, "Erro ao verificar valor no banco de dados");

            }
            finally
            {
                mConexion.closeConexionPostgreSQL(); // Certificando que a conexão é fechada, independentemente de haver erro ou não
            }

            return duplicado;
        }
        /// <summary>
        ///  Filtra os dados da tabela role_permissao_sistema (junto com grupo_acesso) na base de dados, e coleta para carregar o datagriview
        ///  A tabela tem que ter os mesmos campos da propriedades declarada no GetSet, 
        /// </summary>  
        /// <param name="filtro">Recebe o id do grupo de acesso a ser filtrado</param>
        /// <returns>Retorna a variável do tipo List "vGetSetG" com os dados filtrados</returns>  
        public List<GetSetGlobal> consulta(int idGrupoAcessoVarAux, string GrupoAcessoVarAux, string filtro, TextBox txtIdGrupoAcesso, TextBox txtGrupoAcesso)
        {
            // The text boxes are filled only when both an id other than zero and a non-empty name
            // arrive; otherwise they keep what they already show.
            if (idGrupoAcessoVarAux != 0 && GrupoAcessoVarAux != "")
            {
                txtIdGrupoAcesso.Text = idGrupoAcessoVarAux.ToString();
                txtGrupoAcesso.Text = GrupoAcessoVarAux.ToString();
            }

            // These two values restrict the result to rows that are active (1) and not excluded
            // (0).
            int excluir = 0;  // Declara a variável como 0
            int ativar = 1;  // Declara a variável como 1
            vGetSetG = new List<GetSetGlobal>();

            string select = "SELECT " +
                "role_permissao_sistema.id_role_permissao_sistema, role_permissao_sistema.rps_ponto_acesso, role_permissao_sistema.rps_tipo, role_permissao_sistema.rps_acessar, " +
                "role_permissao_sistema.rps_somente_leitura, role_permissao_sistema.rps_agregar, role_permissao_sistema.rps_alterar, role_permissao_sistema.rps_excluir, " +
                "role_permissao_sistema.rps_excluir_permanente, role_permissao_sistema.rps_ativar_role, role_permissao_sistema.rps_excluir_role, role_permissao_sistema.rps_id_grupo_acesso, " +
                "grupo_acesso.ga_nome, role_permissao_sistema.rps_id_company " +
                "FROM " +
                "role_permissao_sistema " +
                "INNER JOIN " +
                "grupo_acesso ON role_permissao_sistema.rps_id_grupo_acesso = grupo_acesso.id_grupo_acesso ";

            // Declared outside the try so the reader stays reachable after the query; when Read
            // throws, it is left for the connection close in finally.
            NpgsqlDataReader ldr = null;  // Variável que recebe os dados do banco

            try
            {
                // Only rows written by this screen carry an access point and type; the per-module rows
                // of the system permission screen (and of activation) leave them empty and are skipped.
                // Verifica se o filtro está vazio
                if (filtro != "")
                {
                    // Adiciona ao select o filtro com o id coletado na tela 
                    select += " WHERE  role_permissao_sistema.rps_id_grupo_acesso = @filtro AND " +
                                    "role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir " +
                                    "AND role_permissao_sistema.rps_id_company = @idCompany AND role_permissao_sistema.rps_ponto_acesso IS NOT NULL";

                }
                else
                {
                    // Adiciona ao select o filtro
                    select += " WHERE  " +
                                  "role_permissao_sistema.rps_ativar_role = @ativar AND role_permissao_sistema.rps_excluir_role = @excluir " +
                                    "AND role_permissao_sistema.rps_id_company = @idCompany AND role_permissao_sistema.rps_ponto_acesso IS NOT NULL";


                }

                // Adicionado comandos ao select para adicionar o dado ao datagridview 
                ldr = new NpgsqlCommand(select)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters =
                        {
                            new NpgsqlParameter("@excluir", excluir),
                            new NpgsqlParameter("@ativar", ativar),
                            new NpgsqlParameter("@filtro", NpgsqlDbType.Unknown) { Value = filtro ?? "" },
                            new NpgsqlParameter("@idCompany", NpgsqlDbType.Unknown) { Value = GlobalVariables.id_empresaUsuarioLogado.ToString() }
                        }
                }.ExecuteReader(CommandBehavior.Default);  // Adicionado comandos ao select para adicionar o dado ao datagridview 

                while (ldr.Read())
                {
                    // Insere os dados coletados do banco no getset
                    GetSetGlobal getset = new GetSetGlobal();
                    // Each numeric column is read with GetInt16, so these columns must come back
                    // as 16-bit integers; a wider column type makes the read throw instead of
                    // converting.
                    getset.id_role_permissao_sistema = ldr.GetInt16(ldr.GetOrdinal("id_role_permissao_sistema"));
                    getset.rps_ponto_acesso = ldr.GetString(ldr.GetOrdinal("rps_ponto_acesso"));
                    getset.rps_tipo = ldr.GetString(ldr.GetOrdinal("rps_tipo"));
                    getset.rps_acessar = ldr.GetInt16(ldr.GetOrdinal("rps_acessar"));
                    getset.rps_somente_leitura = ldr.GetInt16(ldr.GetOrdinal("rps_somente_leitura"));
                    getset.rps_agregar = ldr.GetInt16(ldr.GetOrdinal("rps_agregar"));
                    getset.rps_alterar = ldr.GetInt16(ldr.GetOrdinal("rps_alterar"));
                    getset.rps_excluir = ldr.GetInt16(ldr.GetOrdinal("rps_excluir"));
                    getset.rps_excluir_permanente = ldr.GetInt16(ldr.GetOrdinal("rps_excluir_permanente"));
                    getset.rps_id_company = ldr.GetInt16(ldr.GetOrdinal("rps_id_company"));
                    getset.rps_id_grupo_acesso = ldr.GetInt16(ldr.GetOrdinal("rps_id_grupo_acesso"));
                    getset.ga_nome = ldr.GetString(ldr.GetOrdinal("ga_nome"));

                    // Adiciona os dados em vGetSetG varável que contém o modelo da tabela
                    vGetSetG.Add(getset);
                }

                // Closed before the finally closes the connection, so the reader is finished
                // first.
                ldr.Close();  // Fecha a variável que recebe os dados do banco
            }
            catch (NpgsqlException ex)  // Caso dê erro realiza a exceção e mostra uma messagem
            {
                LANLENOR.Class.ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                // Runs on success and on NpgsqlException alike. Other exception types still close
                // the connection here but propagate to the caller.
                mConexion.closeConexionPostgreSQL();  // Fecha a conexão com o banco
            }

            // vGetSetG is started anew on each call, so only this call's rows are returned.
            return vGetSetG;  // Retorna os dados
        }
    }
}
