/*
 * Reads and writes country rows in the PostgreSQL table pais through Npgsql: insert, edit, soft
 * delete and restore, permanent delete, single and list reads, a count plus paged reads, and
 * duplicate checks by exact match, database-normalized match and Levenshtein distance. Most
 * database methods get the connection from mConexion, run one command and close the connection in
 * a finally block. Most queries limit rows to the company in
 * gv.GlobalVariables.id_empresaUsuarioLogado, and the list queries also admit shared rows.
 * Localized display names come from the SELECT_NOME_EXIBICAO fragment, which needs the parameters
 * added by AdicionarParametrosCultura. The count and paged methods share MontarWhereConsulta, so a
 * total and its pages use the same filter.
 */
using Npgsql;
using NpgsqlTypes;
using System;
using System.Collections.Generic;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using System.Data;
using System.Windows.Forms;

namespace LANLENOR
{
    class classTblPaisCad
    {
        /// <summary>
        /// Connection holder used by the database methods; each one fetches the connection at its
        /// start and has it closed at its end.
        /// </summary>
        ConexionNpgsqlPostgreSQL mConexion;        
        /// <summary>
        /// Backing list for consultaGetSetGlobal, which replaces it with a new list on every call,
        /// so a list returned earlier is left as it was.
        /// </summary>
        List<GetSetGlobal> mGetSetGlobal;

        // Reutiliza sempre os mesmos parametros para evitar reescrever cultura + idioma em cada SELECT de pais
        private const string SELECT_NOME_EXIBICAO =
            " COALESCE(" +
            "   (SELECT t1.ptr_nome FROM pais_traducao t1 WHERE t1.ptr_fk_id_pais = pais.id_pais AND t1.ptr_cultura = @cultura AND t1.ptr_excluir = 0 AND (t1.ptr_fk_id_empresa = @idEmpresaLogada OR t1.ptr_fk_id_empresa = 0) ORDER BY t1.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   (SELECT t2.ptr_nome FROM pais_traducao t2 WHERE t2.ptr_fk_id_pais = pais.id_pais AND t2.ptr_cultura = @idioma  AND t2.ptr_excluir = 0 AND (t2.ptr_fk_id_empresa = @idEmpresaLogada OR t2.ptr_fk_id_empresa = 0) ORDER BY t2.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   pais.pai_nome) AS pai_nome_exibicao ";

        private static void AdicionarParametrosCultura(NpgsqlCommand mCommand)
        {
            string cultura = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            // The invariant culture has an empty Name, so a thread running under it is treated as
            // en-US.
            if (string.IsNullOrEmpty(cultura)) cultura = "en-US";
            // The language is the first two letters, lower-cased: "pt-BR" gives "pt" and "en-US"
            // gives "en".
            string idioma = cultura.Length >= 2 ? cultura.Substring(0, 2).ToLowerInvariant() : "en";
            mCommand.Parameters.AddWithValue("@cultura", cultura);
            mCommand.Parameters.AddWithValue("@idioma", idioma);
        }

        /// <summary>
        /// Turns optional text into a parameter value. Null, empty or whitespace-only input becomes
        /// DBNull, so the column is stored as SQL NULL rather than as an empty string. Other input
        /// is trimmed and, when maiuscula is true, upper-cased with invariant rules: "  bra "
        /// becomes "BRA". The cast to object lets both branches share one return type.
        /// </summary>
        private static object TextoOuDBNull(string valor, bool maiuscula)
        {
            if (string.IsNullOrWhiteSpace(valor)) return DBNull.Value;
            string texto = valor.Trim();
            return maiuscula ? texto.ToUpperInvariant() : (object)texto;
        }

        public classTblPaisCad()
        {
            mConexion = new ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        // Insere um novo pais (NomePais e ISO2 obrigatorios, restantes opcionais).
        public bool agregarPais(GetSetGlobal elementList)
        {
            // New rows always start active (pai_ativo 1) and not deleted (pai_excluir 0). They are
            // stamped with the session company and user.
            string mCommandStr = "INSERT INTO pais (pai_nome, pai_iso2, pai_iso3, pai_codigo_numerico, pai_comentario, pai_ativo, pai_excluir, pai_fk_id_empresa, pai_fk_id_login_password) values (@pai_nome, @pai_iso2, @pai_iso3, @pai_codigo_numerico, @pai_comentario, @pai_ativo, @pai_excluir, @pai_fk_id_empresa, @pai_fk_id_login_password);";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(mCommandStr, mConexion.getConexionPostgreSQL());
                mCommand.Parameters.AddWithValue("@pai_nome", elementList.pai_nome);
                // A null ISO2 is stored as an empty string, not NULL. "br" is stored as "BR",
                // which matters for the exact comparison in fa_PaisUnidadeExiste.
                mCommand.Parameters.AddWithValue("@pai_iso2", (elementList.pai_iso2 ?? "").ToUpperInvariant());
                // ISO3 is trimmed and upper-cased. Numeric code and comment are only trimmed. All
                // three become NULL when blank.
                mCommand.Parameters.AddWithValue("@pai_iso3", TextoOuDBNull(elementList.pai_iso3, true));
                mCommand.Parameters.AddWithValue("@pai_codigo_numerico", TextoOuDBNull(elementList.pai_codigo_numerico, false));
                mCommand.Parameters.AddWithValue("@pai_comentario", TextoOuDBNull(elementList.pai_comentario, false));
                mCommand.Parameters.AddWithValue("@pai_ativo", 1);
                mCommand.Parameters.AddWithValue("@pai_excluir", 0);
                mCommand.Parameters.AddWithValue("@pai_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                mCommand.Parameters.AddWithValue("@pai_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);

                // True when the INSERT reports at least one row.
                return mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                // Runs on success and on failure, so the connection is closed either way.
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Inserts only name, ISO2, the two flags, company and user. ISO2 is stored exactly as
        /// passed, without the upper-casing that agregarPais applies. There is no catch, so a
        /// database error reaches the caller after the finally block closes the connection.
        /// </summary>
        public bool agregarPais__(GetSetGlobal elementList)
        {
            string mCommandStr = "INSERT INTO pais (pai_nome, pai_iso2, pai_ativo, pai_excluir, pai_fk_id_empresa, pai_fk_id_login_password) values (@pai_nome, @pai_iso2, @pai_ativo, @pai_excluir, @pai_fk_id_empresa, @pai_fk_id_login_password);";

            NpgsqlCommand mCommand = new NpgsqlCommand(mCommandStr, mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@pai_nome", elementList.pai_nome),
                    new NpgsqlParameter("@pai_iso2", elementList.pai_iso2),
                    new NpgsqlParameter("@pai_iso3", TextoOuDBNull(elementList.pai_iso3, true)),
                    new NpgsqlParameter("@pai_codigo_numerico", TextoOuDBNull(elementList.pai_codigo_numerico, false)),
                    new NpgsqlParameter("@pai_comentario", TextoOuDBNull(elementList.pai_comentario, false)),
                    new NpgsqlParameter("@pai_ativo", 1),
                    new NpgsqlParameter("@pai_excluir", (object)0),
                    new NpgsqlParameter("@pai_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado),
                    new NpgsqlParameter("@pai_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
                }
            };

            try
            {
                return mCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Changes only pai_nome and pai_comentario; ISO2 stays as it was. The company condition
        /// means shared rows and rows of other companies match nothing, and the method then returns
        /// false. A blank comment is stored as NULL. There is no catch, so errors reach the caller.
        /// </summary>
        public bool alteraPais(GetSetGlobal elementList)
        {
            NpgsqlCommand mCommand = new NpgsqlCommand(" UPDATE pais SET pai_nome = @pai_nome, pai_comentario = @pai_comentario WHERE id_pais = @id_pais AND pai_fk_id_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@pai_nome", elementList.pai_nome),
                    new NpgsqlParameter("@pai_iso2", elementList.pai_iso2),
                    new NpgsqlParameter("@pai_comentario", TextoOuDBNull(elementList.pai_comentario, false)),
                    new NpgsqlParameter("@id_pais", elementList.id_pais)
                }
            };
            // Bound after the initializer, so the WHERE clause limits the update to the session
            // company.
            mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                return mCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Soft delete: sets pai_excluir to 1 and keeps the row, so recuperarExcluidoPais can undo
        /// it. Returns false when the id is absent or belongs to another company. There is no
        /// catch, so database errors reach the caller.
        /// </summary>
        public bool excluirPais(GetSetGlobal elementList)
        {
            int var_excluir = 1;

            NpgsqlCommand mCommand = new NpgsqlCommand(" UPDATE pais SET pai_excluir = @excluirPais WHERE id_pais = @id_pais AND pai_fk_id_empresa = @idEmpresaLogada", mConexion.getConexionPostgreSQL())
            {
                Parameters =
                {
                    new NpgsqlParameter("@excluirPais", var_excluir),
                    new NpgsqlParameter("@id_pais", elementList.id_pais)
                }
            };
            mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                return mCommand.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Loads one country by id from the session company's rows or from shared company-0 rows.
        /// Rows marked as deleted are returned too, and the caller can check pai_excluir. Only id,
        /// name, ISO2, ativo and excluir are copied into the result. Returns null when nothing
        /// matches or when an NpgsqlException is caught.
        /// </summary>
        public GetSetGlobal consultarPaisPorId(int idPais)
        {
            GetSetGlobal vGetSetGlobalItem = null;

            string str = @"SELECT
                                  pais.id_pais,
                                  pais.pai_nome,
                                  pais.pai_iso2,
                                  pais.pai_iso3,
                                  pais.pai_codigo_numerico,
                                  pais.pai_comentario,
                                  pais.pai_ativo,
                                  pais.pai_excluir
                                FROM pais
                                WHERE pais.id_pais = @id
                                  AND (pais.pai_fk_id_empresa = @idEmpresaLogada OR pais.pai_fk_id_empresa = 0)";

            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(str)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@id", idPais);
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                mReader = mCommand.ExecuteReader(CommandBehavior.Default);

                // Only the first matching row is read.
                if (mReader.Read())
                {
                    vGetSetGlobalItem = new GetSetGlobal();
                    vGetSetGlobalItem.id_pais = mReader.GetInt32(mReader.GetOrdinal("id_pais"));
                    // NULL text columns come back as empty strings.
                    vGetSetGlobalItem.pai_nome = mReader.IsDBNull(mReader.GetOrdinal("pai_nome")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_nome"));
                    vGetSetGlobalItem.pai_iso2 = mReader.IsDBNull(mReader.GetOrdinal("pai_iso2")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_iso2"));
                    vGetSetGlobalItem.pai_ativo = mReader.GetInt32(mReader.GetOrdinal("pai_ativo"));
                    vGetSetGlobalItem.pai_excluir = mReader.GetInt32(mReader.GetOrdinal("pai_excluir"));
                }
                // Closes the reader on the success path before finally closes the connection.
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao consultar pais");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return vGetSetGlobalItem;
        }

        // Verificacao de duplicidade na tabela pais (apenas empresa da sessao).
        public bool fa_VerificaDuplicadoPaisAtivo(int idPaisIgnorar, string nomePais)
        {
            // Duplicate check for name entry. Both sides go through the database function
            // f_norm_texto, so what counts as equal is whatever that function produces. Only
            // non-deleted rows of the session company are counted; shared company-0 rows are not.
            bool duplicado = false;

            string query = @"SELECT COUNT(*)
                                FROM pais
                                WHERE f_norm_texto(pais.pai_nome) = f_norm_texto(@nome)
                                  AND pais.pai_fk_id_empresa = @idEmpresa
                                  AND pais.pai_excluir = 0";

            // A positive id leaves out the row being edited, so saving it under its own name is
            // not a duplicate. Pass 0 or less for a new record.
            if (idPaisIgnorar > 0)
            {
                query += " AND pais.id_pais != @idIgnorar";
            }

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query);
                command.Connection = mConexion.getConexionPostgreSQL();
                command.Parameters.AddWithValue("@nome", nomePais);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The parameter is bound only when its placeholder was appended; the two
                // idPaisIgnorar checks must stay in step.
                if (idPaisIgnorar > 0)
                {
                    command.Parameters.AddWithValue("@idIgnorar", idPaisIgnorar);
                }

                // COUNT(*) returns a bigint, which Convert.ToInt32 accepts as a boxed long.
                duplicado = Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao verificar duplicidade del pais");
                // On a database error the name is reported as a duplicate, so a failed check
                // blocks the save instead of letting it through.
                duplicado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return duplicado;
        }

        // Recupera um registro de pais marcado como Excluir=1, zerando a marca.
        public bool recuperarExcluidoPais(int idPais)
        {
            // Clears the soft-delete flag for a row of the session company. The current flag is
            // not checked, so an active row also matches and gives true. Returns false for an
            // unknown id, another company's row, or a caught NpgsqlException.
            bool recuperado = false;

            string query = @"UPDATE pais
                              SET pai_excluir = 0
                              WHERE id_pais = @id
                                AND pai_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@id", idPais);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                recuperado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao recuperar pais excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return recuperado;
        }

        /// <summary>
        /// Restores a soft-deleted row and renames it in one UPDATE, so both changes apply
        /// together. novoNome is stored as given, without trimming. Rows are limited to the session
        /// company, and the method returns false on no match or error.
        /// </summary>
        public bool recuperarExcluidoComNovoNomePais(int idPais, string novoNome)
        {
            bool recuperado = false;

            string query = @"UPDATE pais
                              SET pai_excluir = 0,
                                  pai_nome = @novoNome
                              WHERE id_pais = @id
                                AND pai_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@novoNome", novoNome);
                command.Parameters.AddWithValue("@id", idPais);
                command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                recuperado = command.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao recuperar pais con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return recuperado;
        }

        // Consulta a lista de paises da empresa da sessao, filtrada opcionalmente.
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            int var_excluir = 0;
            // A new list is built per call; on a database error the caller gets the rows read
            // before the failure.
            mGetSetGlobal = new List<GetSetGlobal>();
            // The LEFT JOINs go from the creating user (login_password) to its access group, post
            // and area. When any of these is missing, COALESCE gives 0 or an empty string, so the
            // integer reads below never meet NULL.
            string str = @"SELECT
                                  COALESCE(login_password.id_login_password, 0) AS id_login_password,
                                  pais.id_pais,
                                  pais.pai_nome,
                                  pais.pai_iso2,
                                  pais.pai_iso3,
                                  pais.pai_codigo_numerico,
                                  pais.pai_comentario,
                                  pais.pai_ativo,
                                  pais.pai_excluir,
                                  pais.pai_timestamp,
                                  pais.pai_fk_id_empresa,
                                  pais.pai_fk_id_login_password,
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(area_acesso.aa_nome, '') AS aa_nome,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(grupo_acesso.ga_nome, '') AS ga_nome,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(posto_acesso.pa_nome, '') AS pa_nome," + SELECT_NOME_EXIBICAO + @"
                                FROM pais
                                  LEFT JOIN login_password ON pais.pai_fk_id_login_password = login_password.id_login_password
                                  LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                  LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

            NpgsqlDataReader mReader = null;

            try
            {
                // Only the empty string skips the filter. A null filtro takes this branch and
                // becomes the pattern "%%", and because the id text is never NULL, every row in
                // scope matches.
                if (filtro != "")
                {
                    // Searches the id as text, plus name, ISO2 and ISO3 case-insensitively, plus
                    // any non-deleted translation the company can see. The scope is rows with NULL
                    // company or the session company; company-0 rows are not admitted here, unlike
                    // MontarWhereConsulta. Soft-deleted rows are not excluded, and pai_excluir is
                    // returned for the caller to check.
                    str += @" WHERE (pais.pai_fk_id_empresa IS NULL OR pais.pai_fk_id_empresa = @idEmpresa)
                                    AND (CAST(pais.id_pais AS TEXT) LIKE @filtro
                                      OR pais.pai_nome ILIKE @filtro
                                      OR pais.pai_iso2 ILIKE @filtro
                                      OR pais.pai_iso3 ILIKE @filtro
                                      OR EXISTS (SELECT 1 FROM pais_traducao tf
                                                  WHERE tf.ptr_fk_id_pais = pais.id_pais
                                                    AND tf.ptr_excluir = 0
                                                    AND (tf.ptr_fk_id_empresa = @idEmpresaLogada OR tf.ptr_fk_id_empresa = 0)
                                                    AND tf.ptr_nome ILIKE @filtro))";
                }
                else
                {
                    str += " WHERE (pais.pai_fk_id_empresa IS NULL OR pais.pai_fk_id_empresa = @idEmpresa)";
                }

                NpgsqlCommand mCommand = new NpgsqlCommand(str)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = { new NpgsqlParameter("@excluirPais", var_excluir) }
                };
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // The pattern wraps the filter in %, so "ar" matches names containing "ar"
                // anywhere.
                mCommand.Parameters.AddWithValue("@filtro", $"%{filtro}%");
                // Required because the SELECT embeds SELECT_NOME_EXIBICAO.
                AdicionarParametrosCultura(mCommand);
                // Used by the display-name fragment and by the translation EXISTS. It holds the
                // same value as @idEmpresa.
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                mReader = mCommand.ExecuteReader(CommandBehavior.Default);

                // The query has no ORDER BY, so row order is whatever the database returns.
                while (mReader.Read())
                {
                    GetSetGlobal vGetSetGlobalItem = new GetSetGlobal();
                    vGetSetGlobalItem.id_pais = mReader.GetInt32(mReader.GetOrdinal("id_pais"));
                    vGetSetGlobalItem.pai_nome = mReader.IsDBNull(mReader.GetOrdinal("pai_nome")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_nome"));
                    vGetSetGlobalItem.pai_iso2 = mReader.IsDBNull(mReader.GetOrdinal("pai_iso2")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_iso2"));
                    vGetSetGlobalItem.pai_iso3 = mReader.IsDBNull(mReader.GetOrdinal("pai_iso3")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_iso3"));
                    vGetSetGlobalItem.pai_codigo_numerico = mReader.IsDBNull(mReader.GetOrdinal("pai_codigo_numerico")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_codigo_numerico"));
                    vGetSetGlobalItem.pai_comentario = mReader.IsDBNull(mReader.GetOrdinal("pai_comentario")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_comentario"));
                    // The COALESCE already falls back to pai_nome, so this is NULL only when
                    // pai_nome is NULL. In that case it takes pai_nome's mapped value, the empty
                    // string.
                    vGetSetGlobalItem.pai_nome_exibicao = mReader.IsDBNull(mReader.GetOrdinal("pai_nome_exibicao")) ? vGetSetGlobalItem.pai_nome : mReader.GetString(mReader.GetOrdinal("pai_nome_exibicao"));
                    vGetSetGlobalItem.pai_excluir = mReader.GetInt32(mReader.GetOrdinal("pai_excluir"));
                    vGetSetGlobalItem.pai_ativo = mReader.GetInt32(mReader.GetOrdinal("pai_ativo"));
                    // A NULL company is mapped to 0.
                    vGetSetGlobalItem.pai_fk_id_empresa = mReader.IsDBNull(mReader.GetOrdinal("pai_fk_id_empresa")) ? 0 : mReader.GetInt32(mReader.GetOrdinal("pai_fk_id_empresa"));
                    vGetSetGlobalItem.id_area_acesso = mReader.GetInt32(mReader.GetOrdinal("id_area_acesso"));
                    vGetSetGlobalItem.id_grupo_acesso = mReader.GetInt32(mReader.GetOrdinal("id_grupo_acesso"));
                    vGetSetGlobalItem.id_posto_acesso = mReader.GetInt32(mReader.GetOrdinal("id_posto_acesso"));
                    // Mantem getter legado funcionando para os forms que ainda usam o nome antigo.
                    vGetSetGlobalItem.lp_fk_id_area_acesso = vGetSetGlobalItem.id_area_acesso;
                    vGetSetGlobalItem.lp_fk_id_posto_acesso = vGetSetGlobalItem.id_posto_acesso;
                    vGetSetGlobalItem.lp_fk_id_grupo_acesso = vGetSetGlobalItem.id_grupo_acesso;
                    mGetSetGlobal.Add(vGetSetGlobalItem);
                }
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return mGetSetGlobal;
        }

        /// <summary>
        /// Builds the WHERE text and its parameters for consultaGetSetGlobalCount and both paged
        /// reads, so totals and pages agree. The scope is company 0, NULL or the session company.
        /// Unlike consultaGetSetGlobal, both null and empty filtro mean no filter. New parameter
        /// objects are created on each call.
        /// </summary>
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            var listaParametros = new List<NpgsqlParameter>();                
            listaParametros.Add(new NpgsqlParameter("@excluirPais", (object)0));
            listaParametros.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));
            listaParametros.Add(new NpgsqlParameter("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado));

            string whereClause;
            if (!string.IsNullOrEmpty(filtro))
            {                    
                // The id is matched as text with case-sensitive LIKE: filter "1" matches ids 1, 10
                // and 21. Name, ISO2, ISO3 and non-deleted visible translations use ILIKE.
                whereClause = @" WHERE (CAST(pais.id_pais AS TEXT) LIKE @filtroLike " +
                               @"   OR pais.pai_nome ILIKE @filtroLike " +
                               @"   OR pais.pai_iso2 ILIKE @filtroLike " +
                               @"   OR pais.pai_iso3 ILIKE @filtroLike " +
                               @"   OR EXISTS (SELECT 1 FROM pais_traducao tf " +
                               @"                WHERE tf.ptr_fk_id_pais = pais.id_pais " +
                               @"                  AND tf.ptr_excluir = 0 " +
                               @"                  AND (tf.ptr_fk_id_empresa = @idEmpresaLogada OR tf.ptr_fk_id_empresa = 0) " +
                               @"                  AND tf.ptr_nome ILIKE @filtroLike)) " +
                               @"AND (pais.pai_fk_id_empresa = 0 OR pais.pai_fk_id_empresa IS NULL OR pais.pai_fk_id_empresa = @idEmpresaUsuario)";
                // filtro "bra" becomes "%bra%", which matches "Brasil" through ILIKE.
                listaParametros.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                whereClause = " WHERE (pais.pai_fk_id_empresa = 0 OR pais.pai_fk_id_empresa IS NULL OR pais.pai_fk_id_empresa = @idEmpresaUsuario)";
            }
            return Tuple.Create(whereClause, listaParametros);
        }

        /// <summary>
        /// Counts the rows the paged methods would list for the same filter, using the same FROM
        /// joins and WHERE. Returns 0 on error.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            string fromClause =
                @" FROM pais " +
                @"LEFT JOIN login_password ON pais.pai_fk_id_login_password = login_password.id_login_password " +
                @"LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso " +
                @"LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso " +
                @"LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var where = MontarWhereConsulta(filtro);
            string countQuery = "SELECT COUNT(*)" + fromClause + where.Item1;

            int total = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(countQuery, mConexion.getConexionPostgreSQL());
                foreach (var p in where.Item2) cmd.Parameters.Add(p);
                object result = cmd.ExecuteScalar();
                // COUNT(*) always yields one value, but null and DBNull are still checked before
                // conversion.
                if (result != null && result != DBNull.Value)
                    total = Convert.ToInt32(result);
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return total;
        }

        /// <summary>
        /// Returns one page of rows as ten strings each: 0 id, 1 display name, 2 ISO2, 3 ISO3, 4
        /// numeric code, 5 comment, 6 stored name, 7 area, 8 post, 9 group. Its arguments are
        /// (offset, limit), the reverse of consultaGetSetGlobalPaginado's (limit, offset).
        /// </summary>
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            List<string[]> resultados = new List<string[]>();

            string selectClause =
                @"SELECT   pais.id_pais,   pais.pai_nome,   pais.pai_iso2,   pais.pai_iso3,   pais.pai_codigo_numerico,   pais.pai_comentario, " + SELECT_NOME_EXIBICAO +
                @",   COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,   COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,   COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, COALESCE(pais.pai_fk_id_empresa, 0) AS pai_fk_id_empresa ";
            string fromClause =
                @" FROM pais LEFT JOIN login_password ON pais.pai_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var where = MontarWhereConsulta(filtro);
            // Ordering by id makes the pages stable: offset 20 with limit 10 returns the 21st to
            // 30th matching rows in id order.
            string query = selectClause + fromClause + where.Item1 +
                           " ORDER BY pais.id_pais ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var p in where.Item2) mCommand.Parameters.Add(p);
                mCommand.Parameters.Add(new NpgsqlParameter("@limit", limit));
                mCommand.Parameters.Add(new NpgsqlParameter("@offset", offset));
                // Required by the SELECT_NOME_EXIBICAO fragment in the select list.
                AdicionarParametrosCultura(mCommand);

                mReader = mCommand.ExecuteReader(CommandBehavior.Default);
                while (mReader.Read())
                {
                    string[] item = new string[10];
                    item[0] = mReader.GetInt32(mReader.GetOrdinal("id_pais")).ToString();
                    // Column 1 holds the localized name; the stored pai_nome goes to column 6.
                    item[1] = mReader.IsDBNull(mReader.GetOrdinal("pai_nome_exibicao")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_nome_exibicao"));
                    item[2] = mReader.IsDBNull(mReader.GetOrdinal("pai_iso2")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_iso2"));
                    item[3] = mReader.IsDBNull(mReader.GetOrdinal("pai_iso3")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_iso3"));
                    item[4] = mReader.IsDBNull(mReader.GetOrdinal("pai_codigo_numerico")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_codigo_numerico"));
                    item[5] = mReader.IsDBNull(mReader.GetOrdinal("pai_comentario")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_comentario"));
                    item[6] = mReader.IsDBNull(mReader.GetOrdinal("pai_nome")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_nome"));
                    item[7] = mReader.GetInt32(mReader.GetOrdinal("id_area_acesso")).ToString();
                    item[8] = mReader.GetInt32(mReader.GetOrdinal("id_posto_acesso")).ToString();
                    item[9] = mReader.GetInt32(mReader.GetOrdinal("id_grupo_acesso")).ToString();
                    resultados.Add(item);
                }
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro);
            }
            finally
            {
                // Closes a reader that an exception left open, before the connection is closed.
                if (mReader != null && !mReader.IsClosed)
                    mReader.Close();
                mConexion.closeConexionPostgreSQL();
            }

            return resultados;
        }

        /// <summary>
        /// The same paged query as consultaGetSetGlobalPaginadoStr, plus ativo and excluir, mapped
        /// to GetSetGlobal objects. Here limit comes before offset. Returns the rows read so far
        /// when an error is caught.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            List<GetSetGlobal> resultados = new List<GetSetGlobal>();

            string selectClause =
                @"SELECT   pais.id_pais,   pais.pai_nome,   pais.pai_iso2,   pais.pai_iso3,   pais.pai_codigo_numerico,   pais.pai_comentario, " + SELECT_NOME_EXIBICAO +
                @",   pais.pai_ativo,   pais.pai_excluir,   COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,   COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,   COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso, COALESCE(pais.pai_fk_id_empresa, 0) AS pai_fk_id_empresa ";
            string fromClause =
                @" FROM pais LEFT JOIN login_password ON pais.pai_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";

            var where = MontarWhereConsulta(filtro);
            string query = selectClause + fromClause + where.Item1 +
                           " ORDER BY pais.id_pais ASC LIMIT @limit OFFSET @offset";

            NpgsqlDataReader mReader = null;
            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var p in where.Item2) mCommand.Parameters.Add(p);
                mCommand.Parameters.Add(new NpgsqlParameter("@limit", limit));
                mCommand.Parameters.Add(new NpgsqlParameter("@offset", offset));
                AdicionarParametrosCultura(mCommand);

                mReader = mCommand.ExecuteReader(CommandBehavior.Default);
                while (mReader.Read())
                {
                    GetSetGlobal item = new GetSetGlobal();
                    item.id_pais = mReader.GetInt32(mReader.GetOrdinal("id_pais"));
                    item.pai_nome = mReader.IsDBNull(mReader.GetOrdinal("pai_nome")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_nome"));
                    item.pai_iso2 = mReader.IsDBNull(mReader.GetOrdinal("pai_iso2")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_iso2"));
                    item.pai_iso3 = mReader.IsDBNull(mReader.GetOrdinal("pai_iso3")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_iso3"));
                    item.pai_codigo_numerico = mReader.IsDBNull(mReader.GetOrdinal("pai_codigo_numerico")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_codigo_numerico"));
                    item.pai_comentario = mReader.IsDBNull(mReader.GetOrdinal("pai_comentario")) ? "" : mReader.GetString(mReader.GetOrdinal("pai_comentario"));
                    // Falls back to the stored name when no display name came back.
                    item.pai_nome_exibicao = mReader.IsDBNull(mReader.GetOrdinal("pai_nome_exibicao")) ? item.pai_nome : mReader.GetString(mReader.GetOrdinal("pai_nome_exibicao"));
                    item.pai_ativo = mReader.GetInt32(mReader.GetOrdinal("pai_ativo"));
                    item.pai_excluir = mReader.GetInt32(mReader.GetOrdinal("pai_excluir"));
                    item.pai_fk_id_empresa = mReader.IsDBNull(mReader.GetOrdinal("pai_fk_id_empresa")) ? 0 : mReader.GetInt32(mReader.GetOrdinal("pai_fk_id_empresa"));
                    item.id_area_acesso = mReader.GetInt32(mReader.GetOrdinal("id_area_acesso"));
                    item.id_grupo_acesso = mReader.GetInt32(mReader.GetOrdinal("id_grupo_acesso"));
                    item.id_posto_acesso = mReader.GetInt32(mReader.GetOrdinal("id_posto_acesso"));
                    // Fills the lp_fk_* copies as consultaGetSetGlobal does, so grid code reading
                    // them works with either source.
                    item.lp_fk_id_area_acesso = item.id_area_acesso;
                    item.lp_fk_id_posto_acesso = item.id_posto_acesso;
                    item.lp_fk_id_grupo_acesso = item.id_grupo_acesso;
                    resultados.Add(item);
                }
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro);
            }
            finally
            {
                if (mReader != null && !mReader.IsClosed)
                    mReader.Close();
                mConexion.closeConexionPostgreSQL();
            }

            return resultados;
        }

        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string query = "SELECT COUNT(*) FROM " + tabela + " WHERE " + campo + " = @valor";
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                query += " AND " + condicaoAdicional + " = @valorCondicaoAdicional";
            }
            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valor", valor);

                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }

                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            // An error leaves count at 0, so failure reads as "does not exist".
            // fa_VerificaDuplicadoPaisAtivo does the opposite.
            return count > 0;
        }

        /// <summary>
        /// Exact, case-sensitive name match within the session company. Soft-deleted rows are
        /// counted, and an error gives false.
        /// </summary>
        public bool fa_PaisExiste(string nomePais)
        {
            string query = "SELECT COUNT(*) FROM pais WHERE pai_nome = @pai_nome AND pai_fk_id_empresa = @idEmpresa";
            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@pai_nome", nomePais);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        /// <summary>
        /// Fuzzy version of fa_EntidadeExiste. It reads every value of campo where
        /// condicaoAdicional equals the given value, normalizes each one, and returns true at the
        /// first that valoresSimilares accepts. Here condicaoAdicional is always placed in the
        /// WHERE clause. Returns false when nothing is similar or an error is caught.
        /// </summary>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            string normalizedValor = normalizarDado(valor);
            string query = "SELECT " + campo + " FROM " + tabela + " WHERE " + condicaoAdicional + " = @valorCondicaoAdicional";
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                NpgsqlDataReader mReader = command.ExecuteReader(CommandBehavior.Default);
                while (mReader.Read())
                {
                    string dadoExistente = normalizarDado(mReader.GetString(mReader.GetOrdinal(campo)));
                    if (valoresSimilares(normalizedValor, dadoExistente))
                    {
                        // Closes the reader before the early return; finally then closes the
                        // connection.
                        mReader.Close();
                        return true;
                    }
                }
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Fuzzy name check against every name of the session company, soft-deleted rows included.
        /// Returns true at the first similar name and false otherwise or on error.
        /// </summary>
        public bool fa_PaisExisteTesteLevenshtein(string nomePais)
        {
            string normalizedPais = normalizarDado(nomePais);
            string query = "SELECT pai_nome FROM pais WHERE pai_fk_id_empresa = @idEmpresa";
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader mReader = command.ExecuteReader(CommandBehavior.Default);
                while (mReader.Read())
                {
                    string existingPai = normalizarDado(mReader.GetString(mReader.GetOrdinal("pai_nome")));
                    if (valoresSimilares(normalizedPais, existingPai))
                    {
                        // Returning inside the try still runs the finally block.
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Similar means the edit distance is strictly below the length of nome1 times
        /// g_FatorDistanciaLevenshtein. Only nome1's length sets the limit, so swapping the
        /// arguments can change the answer. With a factor of 0.2 and nome1 "brasil" (6 characters),
        /// the limit is 1.2: "brazil" at distance 1 is similar, and a distance of 2 is not. An
        /// empty nome1 or a factor of 0 never matches.
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            int distanciaLevenshtein = CalcularDistanciaLevenshtein(nome1, nome2);
            double limiteDistanciaNome = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;
            return distanciaLevenshtein < limiteDistanciaNome;
        }

        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }

        /// <summary>
        /// Trims and lower-cases with invariant rules. Accents are kept, so "perú" and "peru" still
        /// differ by one edit.
        /// </summary>
        private string normalizarDado(string nome)
        {
            return nome.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Levenshtein distance by dynamic programming: d[i, j] is the fewest single-character
        /// insertions, deletions or substitutions that turn the first i characters of s into the
        /// first j of t. Example: "brasil" to "brazil" is 1, a single substitution.
        /// </summary>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            int m = s.Length;
            int n = t.Length;
            int[,] d = new int[m + 1, n + 1];

            // With one string empty, the distance is the other string's length.
            if (m == 0) return n;
            if (n == 0) return m;

            // The first column and row hold the cost of turning a prefix into the empty string:
            // its length. The loop bodies are empty because the assignment sits in the increment
            // clause.
            for (int i = 0; i <= m; d[i, 0] = i++) ;
            for (int j = 0; j <= n; d[0, j] = j++) ;

            for (int i = 1; i <= m; i++)
            {
                for (int j = 1; j <= n; j++)
                {
                    // Matching characters carry over the diagonal value at no cost; differing ones
                    // cost one substitution.
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;
                    d[i, j] = Math.Min(
                        Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                        d[i - 1, j - 1] + cost);
                }
            }
            return d[m, n];
        }

        // Busca por sigla ISO2, com escopo na empresa da sessao.
        public bool fa_PaisUnidadeExiste(string pai_iso2)
        {
            // Exact, case-sensitive ISO2 match within the session company, soft-deleted rows
            // included. agregarPais stores ISO2 upper-cased, so "br" does not find "BR".
            string query = "SELECT COUNT(*) FROM pais WHERE pai_iso2 = @pai_iso2 AND pai_fk_id_empresa = @idEmpresa";
            int count = 0;
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@pai_iso2", pai_iso2);
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(command.ExecuteScalar());
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return count > 0;
        }

        /// <summary>
        /// Same logic as fa_PaisExisteTesteLevenshtein: it compares against pai_nome, not ISO2.
        /// </summary>
        public bool fa_PaisExisteUnidadeTesteLevenshtein(string nomePais)
        {
            string normalizedPais = normalizarDado(nomePais);
            string query = "SELECT pai_nome FROM pais WHERE pai_fk_id_empresa = @idEmpresa";
            try
            {
                NpgsqlCommand command = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                command.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader mReader = command.ExecuteReader(CommandBehavior.Default);
                while (mReader.Read())
                {
                    string existingPai = normalizarDado(mReader.GetString(mReader.GetOrdinal("pai_nome")));
                    if (valoresSimilares(normalizedPais, existingPai))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                mReader.Close();
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Returns the zero-based position of id among the area_acesso ids of a company, in
        /// ascending id order. For ids 4, 7 and 9, id 9 gives 2. Returns -1 when the id is absent
        /// or a database error occurs. Errors go to the console, not to ErroHelper.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1;
            string query = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";
            NpgsqlConnection connection = mConexion.getConexionPostgreSQL();
            NpgsqlCommand cmd = new NpgsqlCommand(query, connection);
            // The company here comes from g_LoginPasswordIdEmpresa, not id_empresaUsuarioLogado as
            // in the other methods.
            cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);
            try
            {
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);
                int index = 0;
                while (reader.Read())
                {
                    if (reader.GetInt32(reader.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = index;
                        break;
                    }
                    index++;
                }
            }
            catch (NpgsqlException erro)
            {
                Console.WriteLine("Erro ao acessar o banco de dados: " + erro.Message);
            }
            finally
            {
                // The connection is closed directly, and only when it is still open.
                if (connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }
            return posicao;
        }

        /// <summary>
        /// Adds one grid row with cells in this order: id, name, ISO2, area, post, group. The
        /// grid's columns must follow that order. The access values come from the lp_fk_* copies
        /// set by the consulta methods.
        /// </summary>
        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            dgvDatos.Rows.Add(vGetSetGItem.id_pais,
                              vGetSetGItem.pai_nome,
                              vGetSetGItem.pai_iso2,
                              vGetSetGItem.lp_fk_id_area_acesso,
                              vGetSetGItem.lp_fk_id_posto_acesso,
                              vGetSetGItem.lp_fk_id_grupo_acesso);
        }

        /// <summary>
        /// Permanent delete, unlike the flag set by excluirPais, limited to the session company's
        /// rows. Returns false when nothing was deleted or an NpgsqlException was caught. The
        /// command is disposed by the using block, and the connection is closed directly rather
        /// than through mConexion.
        /// </summary>
        public bool excluirPermanente(int id)
        {
            bool isDeleted = false;
            NpgsqlConnection connection = null;
            string query = "DELETE FROM pais WHERE id_pais = @id_pais AND pai_fk_id_empresa = @idEmpresaLogada";
            try
            {
                connection = mConexion.getConexionPostgreSQL();
                using (var command = new NpgsqlCommand(query, connection))
                {
                    command.Parameters.Add(new NpgsqlParameter("@id_pais", id));
                    command.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    isDeleted = command.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException erro)
            {
                ErroHelper.Mostrar(erro, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                if (connection != null) connection.Close();
            }
            return isDeleted;
        }
    }
}
