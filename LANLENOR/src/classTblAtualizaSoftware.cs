/*
 * Stores and reads database connection setups (host, port, database name, user, password,
 * connection name, environment category, comment) in the setup_banco_dados table for the logged-in
 * company. Each method runs a single Npgsql command on the connection from mConexion and closes it
 * in a finally block, so the methods can be called in any order. Insert, update, trash and
 * permanent delete take the company id from gv.GlobalVariables, and consulta lists the company's
 * rows that are not in the trash. Two counting methods give a company's permitted quantity from a
 * separate control database and the number of setup rows it has.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using Npgsql;
using LANLENOR.Class;

namespace LANLENOR
{
  class classTblAtualizaSoftware
  {
    /// <summary>
    /// Main database wrapper; every method that uses it ends by calling closeConexionPostgreSQL in
    /// its finally block.
    /// </summary>
    ConexionNpgsqlPostgreSQL mConexion;
    /// <summary>
    /// Result list for consulta, which replaces it with a new list on each call.
    /// </summary>
    List<GetSetGlobal> vGetSetG;
    /// <summary>
    /// Control database wrapper, used only by consultaQuantidadeBancoDados.
    /// </summary>
    ConexionNpgsqlPostgreControle mConexionSIAControle;

    public classTblAtualizaSoftware()
    {
      mConexion = new ConexionNpgsqlPostgreSQL();
      vGetSetG = new List<GetSetGlobal>();

      mConexionSIAControle = new ConexionNpgsqlPostgreControle();
    }

    /// <summary>
    /// Returns true when any row already has a connection name that matches valor after
    /// f_norm_texto is applied to both sides. For example, a COUNT of 2 gives true and a COUNT of 0
    /// gives false.
    /// </summary>
    public bool fa_verificaDuplicadoNomeConexao(string valor)
    {
      bool existe = false;

      // The match has no company or sbd_excluir condition, so rows of other companies and rows in
      // the trash also count as duplicates.
      string queryContar = "SELECT COUNT(*) FROM setup_banco_dados " +
                           "WHERE f_norm_texto(sbd_nome_conexao) = f_norm_texto(@valor)";

      var cmd = new NpgsqlCommand(queryContar, mConexion.getConexionPostgreSQL());
      cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));

      try
      {
        // COUNT(*) comes back as a 64-bit value, and Convert.ToInt32 narrows it for the
        // comparison.
        int count = Convert.ToInt32(cmd.ExecuteScalar());
        if (count > 0) existe = true;
      }
      catch (NpgsqlException ex)
      {
        // After the error is shown, existe is still false, so a failed query reports "not a
        // duplicate".
        ErroHelper.Mostrar(ex, "Erro ao verificar valor");
      }
      finally
      {
        mConexion.closeConexionPostgreSQL();
      }

      return existe;
    }

    /// <summary>
    /// Same check as fa_verificaDuplicadoNomeConexao, but against sbd_nome_banco_dados, with the
    /// same lack of company and trash conditions.
    /// </summary>
    public bool fa_verificaDuplicadoNomeBancoDados(string valor)
    {
      bool existe = false;

      string queryContar = "SELECT COUNT(*) FROM setup_banco_dados " +
                           "WHERE f_norm_texto(sbd_nome_banco_dados) = f_norm_texto(@valor)";

      var cmd = new NpgsqlCommand(queryContar, mConexion.getConexionPostgreSQL());
      cmd.Parameters.Add(new NpgsqlParameter("@valor", valor));

      try
      {
        int count = Convert.ToInt32(cmd.ExecuteScalar());
        if (count > 0) existe = true;
      }
      catch (NpgsqlException ex)
      {
        ErroHelper.Mostrar(ex, "Erro ao verificar valor");
      }
      finally
      {
        mConexion.closeConexionPostgreSQL();
      }

      return existe;
    }

    /// <summary>
    /// Agrega uma configuração de banco de dados da empresa logada
    /// </summary>
    /// <param name="elementList">Elemento da lista de setup BD</param>
    /// <returns>Retorma o true o false conforme execução</returns>
    public bool agregar(GetSetGlobal elementList)
    {
      // New rows start active (1) and not in the trash (0), so consulta, which filters on
      // sbd_excluir = 0, lists them at once.
      int excluir = 0;
      int ativar = 1;

      NpgsqlCommand cmd = new NpgsqlCommand("INSERT INTO setup_banco_dados " +
                                            "( sbd_host, sbd_porta, sbd_nome_banco_dados, sbd_usuario, sbd_senha, " +
                                              " sbd_ativar, sbd_excluir, sbd_nome_conexao, sbd_categoria_ambiente, sbd_comentario,sbd_fk_id_login_password, sbd_fk_id_company) " +
                                            "values " +
                                            "(@sbd_host, @sbd_porta, @sbd_nome_banco_dados, @sbd_usuario, @sbd_senha, " +
                                            "  @sbd_ativar, @sbd_excluir, @sbd_nome_conexao, @sbd_categoria_ambiente, @sbd_comentario,@sbd_fk_id_login_password, @sbd_fk_id_company)", mConexion.getConexionPostgreSQL());


      cmd.Parameters.Add(new NpgsqlParameter("@sbd_host", elementList.sbd_host));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_porta", elementList.sbd_porta));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_nome_banco_dados", elementList.sbd_nome_banco_dados));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_usuario", elementList.sbd_usuario));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_senha", elementList.sbd_senha));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_ativar", ativar));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_excluir", excluir));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_nome_conexao", elementList.sbd_nome_conexao));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_categoria_ambiente", elementList.sbd_categoria_ambiente));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_comentario", elementList.sbd_comentario));
      // The owning user and company come from the global session values, not from elementList, so
      // callers cannot set them.
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado));
      // There is no catch here, so an NpgsqlException reaches the caller, and the connection is
      // still closed. The method returns true when at least one row was inserted.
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
    /// Método para alterar conexão
    /// </summary>
    /// <param name="elementList">Id da conexão</param>
    public bool alterar(GetSetGlobal elementList)
    {
      // The update matches both the row id and the logged-in company, so an id that belongs to
      // another company changes nothing and the method returns false. sbd_excluir and the owner
      // columns are not changed here.
      NpgsqlCommand cmd = new NpgsqlCommand(" UPDATE setup_banco_dados " +
                                             "SET sbd_nome_conexao = @sbd_nome_conexao, sbd_categoria_ambiente = @sbd_categoria_ambiente, sbd_host = @sbd_host, sbd_porta = @sbd_porta, sbd_nome_banco_dados = @sbd_nome_banco_dados, " +
                                             "    sbd_usuario = @sbd_usuario, sbd_senha = @sbd_senha, sbd_comentario = @sbd_comentario, sbd_ativar = @sbd_ativar " +
                                             "WHERE id_setup_banco_dados = @id_setup_banco_dados " +
                                             "AND sbd_fk_id_company = @idEmpresaLogada", mConexion.getConexionPostgreSQL());
      cmd.Parameters.Add(new NpgsqlParameter("@id_setup_banco_dados", elementList.id_setup_banco_dados));
      cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

      cmd.Parameters.Add(new NpgsqlParameter("@sbd_nome_conexao", elementList.sbd_nome_conexao));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_categoria_ambiente", elementList.sbd_categoria_ambiente));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_host", elementList.sbd_host));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_porta", elementList.sbd_porta));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_nome_banco_dados", elementList.sbd_nome_banco_dados));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_usuario", elementList.sbd_usuario));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_senha", elementList.sbd_senha));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_comentario", elementList.sbd_comentario));
      // The active flag is stored as an integer; with Convert.ToInt32 a value of true gives 1 and
      // false gives 0.
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_ativar", Convert.ToInt32(elementList.sbd_ativar_bd)));

      // As in agregar, database errors reach the caller, and the connection is closed either way.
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
    /// Move para a lixeira a configuração de banco de dados da empresa logada
    /// </summary>
    /// <param name="elementList">Id da configuração de banco de dados</param>
    public bool excluir(GetSetGlobal elementList)
    {
      // Moves the row to the trash by setting sbd_excluir to 1. consulta then hides it, but the
      // row stays in the table and still counts for the duplicate checks and
      // consultaQuantidadeLoginLogado.
      int excluir = 1;

      // The translated message is shown before the update runs and blocks until the user closes
      // it, whether or not the update later succeeds.
      MessageBox.Show(LanguageManager.T("mb_79194a921a"));

      NpgsqlCommand cmd = new NpgsqlCommand(" UPDATE setup_banco_dados SET " +
                                            "     sbd_excluir = @sbd_excluir" +
                                            " WHERE" +
                                            "     id_setup_banco_dados = @id_setup_banco_dados" +
                                            " AND sbd_fk_id_company = @sbd_fk_id_company", mConexion.getConexionPostgreSQL());

      cmd.Parameters.Add(new NpgsqlParameter("@sbd_excluir", excluir));
      cmd.Parameters.Add(new NpgsqlParameter("@id_setup_banco_dados", elementList.id_setup_banco_dados));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado));

      try
      {
        // Returns false when no row matches the id for the logged-in company.
        return cmd.ExecuteNonQuery() > 0;
      }
      finally
      {
        mConexion.closeConexionPostgreSQL();
      }
    }

    /// <summary>
    /// Exclui permanentemente uma configuração de banco de dados
    /// </summary>
    /// <returns>Retorma o true o false conforme execução</returns>
    public bool excluirPermanente(GetSetGlobal elementList)
    {
      // Removes the row outright instead of flagging it, so a later query cannot bring it back by
      // resetting sbd_excluir.
      int excluir = 1;

      // The same message as in excluir is shown, again before the command runs.
      MessageBox.Show(LanguageManager.T("mb_79194a921a"));

      // The delete is limited to the logged-in company's row with that id; zero deleted rows
      // returns false and any exception reaches the caller.
      NpgsqlCommand cmd = new NpgsqlCommand(" DELETE FROM setup_banco_dados " +
                                            " WHERE" +
                                            "     id_setup_banco_dados = @id_setup_banco_dados" +
                                            " AND sbd_fk_id_company = @sbd_fk_id_company", mConexion.getConexionPostgreSQL());

      cmd.Parameters.Add(new NpgsqlParameter("@sbd_excluir", excluir));
      cmd.Parameters.Add(new NpgsqlParameter("@id_setup_banco_dados", elementList.id_setup_banco_dados));
      cmd.Parameters.Add(new NpgsqlParameter("@sbd_fk_id_company", gv.GlobalVariables.id_empresaUsuarioLogado));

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
    /// Consulta todos setups a partir com ou sem filtro
    /// </summary>
    /// <param name="filtro">Filtro a ser aplicado na consulta</param>
    public List<GetSetGlobal> consulta(String filtro)
    {
      // Starts a new list so that results from earlier calls are not mixed in.
      vGetSetG = new List<GetSetGlobal>();
      int excluir = 0;
      int ativar = 1;

      string strSelect = "SELECT setup_banco_dados.id_setup_banco_dados, setup_banco_dados.sbd_nome_conexao, setup_banco_dados.sbd_categoria_ambiente, setup_banco_dados.sbd_host, setup_banco_dados.sbd_porta, " +
                         "       setup_banco_dados.sbd_nome_banco_dados, setup_banco_dados.sbd_usuario, setup_banco_dados.sbd_senha, setup_banco_dados.sbd_comentario, setup_banco_dados.sbd_timestamp, " +
                         "       setup_banco_dados.sbd_ativar, setup_banco_dados.sbd_excluir, setup_banco_dados.sbd_fk_id_company FROM setup_banco_dados " +
                         "";

      NpgsqlDataReader dr = null;

      try
      {
        // A non-empty filtro is matched as a substring in six text columns; for example, "db"
        // becomes "%db%" and matches a connection named "prod_db1". A null filtro also takes this
        // branch and becomes "%%", which matches any row where at least one of those columns is
        // not null.
        if (filtro != "")
        {
          strSelect = strSelect +
                       " WHERE (setup_banco_dados.sbd_nome_conexao LIKE @filtro OR setup_banco_dados.sbd_categoria_ambiente LIKE @filtro OR setup_banco_dados.sbd_host LIKE @filtro " +
                       "    OR setup_banco_dados.sbd_porta LIKE @filtro OR setup_banco_dados.sbd_nome_banco_dados LIKE @filtro OR setup_banco_dados.sbd_usuario LIKE @filtro) " +
                       "   AND setup_banco_dados.sbd_excluir = @excluir " +
                       " AND setup_banco_dados.sbd_fk_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'";

        }
        else
        {
          // An empty filtro returns every row of the company that is not in the trash.
          strSelect = strSelect +
                      " WHERE setup_banco_dados.sbd_excluir = @excluir " +
                      " AND setup_banco_dados.sbd_fk_id_company = '" + gv.GlobalVariables.id_empresaUsuarioLogado.ToString() + "'";
        }

        NpgsqlCommand comando = new NpgsqlCommand(strSelect)
        {
          Connection = mConexion.getConexionPostgreSQL(),
          Parameters = {
                                 new NpgsqlParameter("@excluir", excluir),
                                 new NpgsqlParameter("@ativar", ativar),
                                 new NpgsqlParameter("@filtro", "%" + filtro + "%")
                             }
        };
        // Columns are read by name through GetOrdinal, so the column order in the SELECT does not
        // matter.
        dr = comando.ExecuteReader();

        while (dr.Read())
        {
          var ConsultaSetupBancoDados = new GetSetGlobal();
          {
            ConsultaSetupBancoDados.id_setup_banco_dados = dr.GetInt32(dr.GetOrdinal("id_setup_banco_dados"));
            ConsultaSetupBancoDados.sbd_nome_conexao = dr.GetString(dr.GetOrdinal("sbd_nome_conexao"));
            ConsultaSetupBancoDados.sbd_categoria_ambiente = dr.GetString(dr.GetOrdinal("sbd_categoria_ambiente"));
            ConsultaSetupBancoDados.sbd_host = dr.GetString(dr.GetOrdinal("sbd_host"));
            ConsultaSetupBancoDados.sbd_porta = dr.GetString(dr.GetOrdinal("sbd_porta"));
            ConsultaSetupBancoDados.sbd_nome_banco_dados = dr.GetString(dr.GetOrdinal("sbd_nome_banco_dados"));
            ConsultaSetupBancoDados.sbd_usuario = dr.GetString(dr.GetOrdinal("sbd_usuario"));
            ConsultaSetupBancoDados.sbd_senha = dr.GetString(dr.GetOrdinal("sbd_senha"));
            ConsultaSetupBancoDados.sbd_comentario = dr.GetString(dr.GetOrdinal("sbd_comentario"));
            ConsultaSetupBancoDados.sbd_timestamp = dr.GetString(dr.GetOrdinal("sbd_timestamp"));

            // sbd_ativar is read as a byte and turned into display text; a value other than 0 or 1
            // leaves sbd_ativar unset on the item.
            Byte Ativar = dr.GetByte(dr.GetOrdinal("sbd_ativar"));
            if (Ativar == 1) ConsultaSetupBancoDados.sbd_ativar = "Activo"; else if (Ativar == 0) ConsultaSetupBancoDados.sbd_ativar = "No Activo";

          };
          // Rows are added to the list held in the field, which each call starts anew, so a
          // second call on the same instance returns only its own rows.
          vGetSetG.Add(ConsultaSetupBancoDados);

        }
        // The reader is closed before the finally block closes the connection.
        dr.Close();
      }
      catch (NpgsqlException e)
      {
        // After an error, the method returns the rows read up to that point, or an empty list if
        // none were read.
        ErroHelper.Mostrar(e);
      }
      finally
      {
        mConexion.closeConexionPostgreSQL();
      }

      return vGetSetG;
    }

    /// <summary>
    /// Reads sca_quantidade_banco_dados from the control database for the company's active,
    /// non-trashed access record. With no matching record or on an error the result is 0, and with
    /// several matches the last row read wins.
    /// </summary>
    public int consultaQuantidadeBancoDados(int idEmpresa)
    {
      int excluir = 0;
      int ativar = 1;

      int queryQuantidadeBd = 0;

      string strSelect = "SELECT sia_controle_acesso.sca_quantidade_banco_dados " +
                         "FROM sia_controle_acesso " +
                         "WHERE " +
                         "  sia_controle_acesso.sca_id_empresa = @idEmpresa " +
                         "  AND sia_controle_acesso.sca_ativa = @ativar " +
                         "  AND sia_controle_acesso.sca_excluir = @excluir ";

      NpgsqlDataReader dr = null;

      try
      {

        NpgsqlCommand comando = new NpgsqlCommand(strSelect)
        {
          Connection = mConexionSIAControle.getConexionPostgreControle(),
          Parameters = {
                                 new NpgsqlParameter("@excluir", excluir),
                                 new NpgsqlParameter("@ativar", ativar),
                                 new NpgsqlParameter("@idEmpresa", idEmpresa)
                             }
        };
        dr = comando.ExecuteReader();

        while (dr.Read())
        {
          queryQuantidadeBd = dr.GetInt32(dr.GetOrdinal("sca_quantidade_banco_dados"));
        }
        dr.Close();
      }
      catch (NpgsqlException e)
      {
        ErroHelper.Mostrar(e);
      }
      finally
      {
        // Here the connection is closed by calling Close on the object returned by
        // getConexionPostgreControle, instead of through a close method on the wrapper.
        mConexionSIAControle.getConexionPostgreControle().Close();
      }

      return queryQuantidadeBd;
    }
    /// <summary>
    /// Counts every setup row of the company, including rows in the trash, because there is no
    /// sbd_excluir condition. For example, three active rows plus one in the trash give 4. An error
    /// leaves the result at 0.
    /// </summary>
    public int consultaQuantidadeLoginLogado(int idEmpresa)
    {
      int idQtdLogin = 0;

      string queryConsulta = "SELECT COUNT(id_setup_banco_dados) FROM setup_banco_dados WHERE sbd_fk_id_company = '" + idEmpresa.ToString() + "'";
        
      try
      {
        idQtdLogin = (Convert.ToInt32(new NpgsqlCommand(queryConsulta, mConexion.getConexionPostgreSQL()).ExecuteScalar()));
        // The count is shown in a blocking message box before it is returned.
        MessageBox.Show("consultaQuantidadeLoginLogado: " + idQtdLogin.ToString());
      }
      catch (NpgsqlException ex)
      {
        ErroHelper.Mostrar(ex, "Erro ao contar registros");
      }
      finally
      {
        mConexion.closeConexionPostgreSQL();
      }

      return idQtdLogin;
    }



    /*fim da classe*/
  }
}
