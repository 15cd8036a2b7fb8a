/*
 * Reads and writes supplier certification rows in the PostgreSQL table fornecedor_certificacao
 * through Npgsql. Almost every query is scoped to the company id in
 * gv.GlobalVariables.id_empresaUsuarioLogado. Listings, inserts and the duplicate check are also
 * scoped to the owner id that the caller must store in _idFornecedorDono beforehand. Most public
 * methods build one command on the connection from mConexion, run it and close the connection in a
 * finally block. Reads splice in the SELECT_PAIS_NOME and SELECT_ESTADO_VALIDADE fragments, which
 * need AdicionarParametrosDerivados, and map columns into GetSetGlobal through Txt, Num, Data and
 * LerCamposCertificacao. Writes share PreencherParametrosCertificacao, and duplicate checks exist
 * both as exact SQL counts and as in-memory Levenshtein scans.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;
using LANLENOR.Properties;

namespace LANLENOR
{
    /// <summary>
    /// Data-Access Layer do cadastro de Certificações de Fornecedor.
    /// Recebe o fornecedor DONO pela propriedade <c>_idFornecedorDono</c> (cadastro
    /// aninhado sob a ficha de Fornecedor) e filtra as consultas por
    /// fce_fk_id_fornecedor = _idFornecedorDono.
    ///
    /// Inclui as colunas fce_entidade_emissora, fce_fk_id_pais_emissao,
    /// fce_data_emissao, fce_data_validade, fce_situacao + o pais_nome pré-resolvido via
    /// SELECT_PAIS_NOME (localização de país via pais_traducao, cultura/idioma).
    ///
    /// Cobre também as verificações aproximadas:
    ///   - fa_EntidadeExisteTesteLevenshtein : equivalente a fa_EntidadeExiste mas a
    ///     comparação usa Distância de Levenshtein (fuzzy).
    ///   - fa_FornecedorCertificacaoExisteTesteLevenshtein : equivalente a
    ///     fa_FornecedorCertificacaoExiste com a mesma estratégia fuzzy.
    ///
    /// Vigência como ESTADO: a coluna pré-calculada fce_estado_validade expressa
    /// o estado da validade no dia em que a consulta roda.
    /// </summary>
    internal class classTblFornecedorCertificacaoCad
    {
        // LEITURA / PARÂMETROS DERIVADOS
        // Resolve o país da emissão conforme a cultura ativa da instalação:
        // procura tradução na cultura ativa, cai para o idioma, e por fim para o nome base.
        // Filtrado pela empresa ativa (ou registros comuns com empresa 0).

        private const string SELECT_PAIS_NOME =
            " COALESCE((" +
            "SELECT COALESCE(" +
            "   (SELECT t1.ptr_nome FROM pais_traducao t1 WHERE t1.ptr_fk_id_pais = pc.id_pais AND t1.ptr_cultura = @cultura AND t1.ptr_excluir = 0 AND (t1.ptr_fk_id_empresa = @idEmpresaDerivados OR t1.ptr_fk_id_empresa = 0) ORDER BY t1.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   (SELECT t2.ptr_nome FROM pais_traducao t2 WHERE t2.ptr_fk_id_pais = pc.id_pais AND t2.ptr_cultura = @idioma  AND t2.ptr_excluir = 0 AND (t2.ptr_fk_id_empresa = @idEmpresaDerivados OR t2.ptr_fk_id_empresa = 0) ORDER BY t2.ptr_fk_id_empresa DESC LIMIT 1)," +
            "   pc.pai_nome) " +
            "FROM pais pc WHERE pc.id_pais = fornecedor_certificacao.fce_fk_id_pais_emissao AND (pc.pai_fk_id_empresa = @idEmpresaDerivados OR pc.pai_fk_id_empresa = 0)), '') AS fce_pais_nome ";

        // LEITURA / ESTADO DE VALIDADE
        // Estado pré-calculado pelo Banco, ancorado em CURRENT_DATE: sem validade /
        // vencida / a vencer (dentro de @diasAlerta dias) / vigente.
        private const string SELECT_ESTADO_VALIDADE =
            " CASE WHEN fornecedor_certificacao.fce_data_validade IS NULL THEN 'sem_validade' " +
            "     WHEN fornecedor_certificacao.fce_data_validade <  CURRENT_DATE THEN 'vencida' " +
            "     WHEN fornecedor_certificacao.fce_data_validade <= CURRENT_DATE + (@diasAlerta * INTERVAL '1 day') " +
            "          THEN 'a_vencer' " +
            "     ELSE 'vigente' END AS fce_estado_validade ";

        /// <summary>
        /// Connection helper shared by the instance's database methods. Each of them obtains its
        /// connection here and closes it in a finally block before returning.
        /// </summary>
        private BD.ConexionNpgsqlPostgreSQL mConexion;
        /// <summary>
        /// Result list of consultaGetSetGlobal, which replaces it with a new list on every call and
        /// returns that list. The empty list created in the constructor is what the field holds
        /// before the first listing.
        /// </summary>
        private List<GetSetGlobal> mGetSetGlobal;

        // Id do fornecedor DONO das certificações (chave de filtro do pai).
        public int _idFornecedorDono;

        // Janela, em dias, a partir da qual uma validade é considerada "a vencer".
        public const int DIAS_ALERTA_VENCIMENTO = 60;

        /// <summary>
        /// Only builds the helpers and does no database work. _idFornecedorDono stays 0 until the
        /// caller assigns the owner, so owner-filtered queries made before that look for owner id
        /// 0.
        /// </summary>
        public classTblFornecedorCertificacaoCad()
        {
            mConexion = new BD.ConexionNpgsqlPostgreSQL();
            mGetSetGlobal = new List<GetSetGlobal>();
        }

        // =================================================================
        // LEITURA / PARÂMETROS DERIVADOS — auxiliares compartilhados
        // =================================================================

        private static void AdicionarParametrosDerivados(NpgsqlCommand mCommand)
        {
            // Parâmetros nomeados alimentam o pais_nome derivado e o estado_validade
            // pré-calculado: @cultura/@idioma resolvem a tradução, @diasAlerta
            // parametriza a janela do estado a_vencer e @idEmpresaDerivados filtra
            // pela empresa ativa.
            string cultura = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            // An empty UI culture name, as with the invariant culture, falls back to en-US so the
            // translation lookup still receives a real culture code.
            if (string.IsNullOrEmpty(cultura))
            {
                cultura = "en-US";
            }
            // The language is the first two characters lowercased: pt-BR gives pt and en-US gives
            // en. SELECT_PAIS_NOME tries the full culture first, then this language, then
            // pais.pai_nome. A culture name shorter than two characters yields en.
            string idioma = cultura.Length >= 2
                ? cultura.Substring(0, 2).ToLowerInvariant()
                : "en";

            // Every query that embeds SELECT_PAIS_NOME or SELECT_ESTADO_VALIDADE must call this
            // method, because those fragments reference @cultura, @idioma, @idEmpresaDerivados and
            // @diasAlerta. consultaGetSetGlobalCount skips it because its SQL uses neither
            // fragment.
            mCommand.Parameters.AddWithValue("@cultura", cultura);
            mCommand.Parameters.AddWithValue("@idioma", idioma);
            // @diasAlerta is DIAS_ALERTA_VENCIMENTO (60). A validity date 60 days from today still
            // counts as a_vencer because the fragment compares with <=. A date 61 days ahead is
            // vigente, and yesterday is vencida.
            mCommand.Parameters.AddWithValue("@diasAlerta", DIAS_ALERTA_VENCIMENTO);
            // In SELECT_PAIS_NOME, candidates with this company id or with company 0 are sorted by
            // company id descending and the first one is taken. For a positive company id, its own
            // translation therefore wins over the shared one with id 0. When no pais row matches,
            // the outer COALESCE yields an empty fce_pais_nome.
            mCommand.Parameters.AddWithValue("@idEmpresaDerivados", gv.GlobalVariables.id_empresaUsuarioLogado);
        }

        // Lê um campo de texto nulável como string ("" quando NULL).
        private static string Txt(NpgsqlDataReader r, string coluna)
        {
            // Looks the column up by name, so the reader must contain it. Convert.ToString also
            // turns non-text values such as numbers into text, and NULL becomes an empty string
            // rather than null.
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? "" : Convert.ToString(r.GetValue(o));
        }

        // Lê um inteiro nulável (null quando o campo for NULL).
        private static int? Num(NpgsqlDataReader r, string coluna)
        {
            // Convert.ToInt32 accepts any numeric column type whose value fits in an int, so a
            // bigint 42 becomes 42. A NULL foreign key such as fce_fk_id_pais_emissao stays null
            // instead of becoming 0.
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? (int?)null : Convert.ToInt32(r.GetValue(o));
        }

        // Lê uma data nullable (null quando o campo for NULL).
        private static DateTime? Data(NpgsqlDataReader r, string coluna)
        {
            // A NULL column yields null, so callers can tell a missing date from a real one.
            int o = r.GetOrdinal(coluna);
            return r.IsDBNull(o) ? (DateTime?)null : r.GetDateTime(o);
        }

        // Popula os campos da Certificação a partir do reader. Usado pelas consultas que
        // selecionam as colunas estruturadas + fce_pais_nome + fce_estado_validade.
        // Não inclui fce_observacao.
        private static void LerCamposCertificacao(NpgsqlDataReader r, GetSetGlobal c)
        {
            // All nine columns are looked up by name, so any query passed here must select every
            // one of them, including the derived fce_pais_nome and fce_estado_validade. A missing
            // column makes GetOrdinal throw.
            c.fce_tipo                = Txt(r, "fce_tipo");
            c.fce_numero              = Txt(r, "fce_numero");
            c.fce_entidade_emissora   = Txt(r, "fce_entidade_emissora");
            c.fce_fk_id_pais_emissao  = Num(r, "fce_fk_id_pais_emissao");
            c.fce_data_emissao        = Data(r, "fce_data_emissao");
            c.fce_data_validade       = Data(r, "fce_data_validade");
            c.fce_situacao            = Txt(r, "fce_situacao");
            c.fce_pais_nome           = Txt(r, "fce_pais_nome");
            c.fce_estado_validade     = Txt(r, "fce_estado_validade");
        }

        // Preenche os parâmetros de escrita (agregar / altera) com os campos da Certificação.
        private void PreencherParametrosCertificacao(NpgsqlCommand cmd, GetSetGlobal c)
        {
            // fce_tipo is passed as given, without trimming, and null becomes an empty string
            // rather than NULL. The optional text fields below go through TextoOuDBNull instead.
            cmd.Parameters.AddWithValue("@fce_tipo",
                c.fce_tipo ?? "");
            cmd.Parameters.AddWithValue("@fce_numero",
                TextoOuDBNull(c.fce_numero));
            cmd.Parameters.AddWithValue("@fce_entidade_emissora",
                TextoOuDBNull(c.fce_entidade_emissora));
            // A null country id is written as NULL, and SELECT_PAIS_NOME later turns that into an
            // empty fce_pais_nome.
            cmd.Parameters.AddWithValue("@fce_fk_id_pais_emissao",
                ValorOuDBNull(c.fce_fk_id_pais_emissao));
            // Dates go through DataOuDBNull, which keeps only the date part: a value carrying
            // 14:30 is stored as midnight of the same day.
            cmd.Parameters.AddWithValue("@fce_data_emissao",
                DataOuDBNull(c.fce_data_emissao));
            cmd.Parameters.AddWithValue("@fce_data_validade",
                DataOuDBNull(c.fce_data_validade));
            // A null or empty situacao is written as ativa; any other string, including
            // whitespace, is written unchanged.
            cmd.Parameters.AddWithValue("@fce_situacao",
                string.IsNullOrEmpty(c.fce_situacao) ? "ativa" : c.fce_situacao);
            // LerCamposCertificacao never reads fce_observacao; only
            // consultarFornecedorCertificacaoPorId reads it back.
            cmd.Parameters.AddWithValue("@fce_observacao",
                TextoOuDBNull(c.fce_observacao));
        }

        private static object TextoOuDBNull(string valor)
        {
            // Null, empty or whitespace-only text becomes NULL, and anything else is trimmed. For
            // example, "  ABC-123 " is stored as "ABC-123" and "   " as NULL.
            return string.IsNullOrWhiteSpace(valor)
                ? (object)DBNull.Value
                : valor.Trim();
        }

        private static object ValorOuDBNull(int? valor)
        {
            // A missing int becomes NULL, while a present value, including 0, is written as that
            // number.
            return valor.HasValue ? (object)valor.Value : DBNull.Value;
        }

        private static object DataOuDBNull(DateTime? valor)
        {
            // Keeps only the date part, so the stored value compares by day against CURRENT_DATE
            // in SELECT_ESTADO_VALIDADE.
            return valor.HasValue ? (object)valor.Value.Date : DBNull.Value;
        }

        /// <summary>
        /// INSERT da certificação aplicando todos os campos:
        /// tipo, número, entidade emissora, país da emissão, datas e situação.
        /// </summary>
        public bool agregarFornecedorCertificacao(GetSetGlobal elementList)
        {
            // Owner, active flag, deletion flag, company and user do not come from elementList.
            // They come from this instance and the gv.GlobalVariables values, so the new row
            // belongs to _idFornecedorDono and the logged-in company.
            string insertQuery = @"INSERT INTO fornecedor_certificacao (
                fce_fk_id_fornecedor,
                fce_tipo,
                fce_numero,
                fce_entidade_emissora,
                fce_fk_id_pais_emissao,
                fce_data_emissao,
                fce_data_validade,
                fce_situacao,
                fce_observacao,
                fce_ativo,
                fce_excluir,
                fce_fk_id_empresa,
                fce_fk_id_login_password
            ) VALUES (
                @fce_fk_id_fornecedor,
                @fce_tipo,
                @fce_numero,
                @fce_entidade_emissora,
                @fce_fk_id_pais_emissao,
                @fce_data_emissao,
                @fce_data_validade,
                @fce_situacao,
                @fce_observacao,
                @fce_ativo,
                @fce_excluir,
                @fce_fk_id_empresa,
                @fce_fk_id_login_password
            );";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(insertQuery, mConexion.getConexionPostgreSQL());
                PreencherParametrosCertificacao(cmd, elementList);
                // _idFornecedorDono must be set before calling. If it is still 0, the row is
                // inserted with owner 0 and will not show in listings filtered by a real owner.
                cmd.Parameters.AddWithValue("@fce_fk_id_fornecedor", _idFornecedorDono);
                // New rows start with fce_ativo 1 and fce_excluir 0. The duplicate check only
                // counts rows with fce_excluir 0, and the soft-delete methods toggle that flag.
                cmd.Parameters.AddWithValue("@fce_ativo", 1);
                cmd.Parameters.AddWithValue("@fce_excluir", 0);
                cmd.Parameters.AddWithValue("@fce_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@fce_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado);
                // A single VALUES row is inserted, so true means the row was written.
                return cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                // Only NpgsqlException is caught: it goes to ErroHelper.Mostrar and the method
                // returns false. Other exception types propagate to the caller after the finally
                // block has closed the connection.
                ErroHelper.Mostrar(ex, "Erro ao inserir no banco de dados");
                return false;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// INSERT legado com apenas tipo e número da certificação.
        /// </summary>
        public bool agregarFornecedorCertificacao__(GetSetGlobal elementList)
        {
            // Writes six columns and has no catch, so any database error reaches the caller. This
            // statement does not supply fce_fk_id_fornecedor or the newer fields.
            NpgsqlCommand cmd = new NpgsqlCommand("INSERT INTO fornecedor_certificacao (fce_tipo, fce_numero, fce_ativo, fce_excluir, fce_fk_id_empresa, fce_fk_id_login_password) values (@fce_tipo, @fce_numero, @fce_ativo, @fce_excluir, @fce_fk_id_empresa, @fce_fk_id_login_password);",
                mConexion.getConexionPostgreSQL());

            cmd.Parameters.Add(new NpgsqlParameter("@fce_tipo", elementList.fce_tipo));
            cmd.Parameters.Add(new NpgsqlParameter("@fce_numero", elementList.fce_numero));
            cmd.Parameters.Add(new NpgsqlParameter("@fce_ativo", 1));
            // The (object) cast makes 0 bind as the parameter value. A bare literal 0 converts
            // implicitly to an enum, so NpgsqlParameter(string, 0) would pick the constructor
            // overload taking an NpgsqlDbType.
            cmd.Parameters.Add(new NpgsqlParameter("@fce_excluir", (object)0));
            cmd.Parameters.Add(new NpgsqlParameter("@fce_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado));
            cmd.Parameters.Add(new NpgsqlParameter("@fce_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado));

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
        /// UPDATE dos campos na certificação aplicando o WHERE por empresa ativa.
        /// </summary>
        public bool alteraFornecedorCertificacao(GetSetGlobal elementList)
        {
            // Only the editable fields change; owner, company, user and the ativo/excluir flags
            // stay as they are. Because of the company condition, an id belonging to another
            // company matches no row and the method returns false.
            string updateQuery = @" UPDATE fornecedor_certificacao SET
                fce_tipo = @fce_tipo,
                fce_numero = @fce_numero,
                fce_entidade_emissora = @fce_entidade_emissora,
                fce_fk_id_pais_emissao = @fce_fk_id_pais_emissao,
                fce_data_emissao = @fce_data_emissao,
                fce_data_validade = @fce_data_validade,
                fce_situacao = @fce_situacao,
                fce_observacao = @fce_observacao
            WHERE id_fornecedor_certificacao = @id_fornecedor_certificacao
                AND fce_fk_id_empresa = @idEmpresaLogada";

            // Unlike agregarFornecedorCertificacao there is no catch here, so an NpgsqlException
            // reaches the caller. The finally block still closes the connection and the using
            // block disposes the command.
            using (NpgsqlCommand cmd = new NpgsqlCommand(updateQuery, mConexion.getConexionPostgreSQL()))
            {
                PreencherParametrosCertificacao(cmd, elementList);
                // The id must come from a previously loaded record; 0 or an unknown id updates
                // nothing and yields false.
                cmd.Parameters.AddWithValue("@id_fornecedor_certificacao", elementList.id_fornecedor_certificacao);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                try
                {
                    return cmd.ExecuteNonQuery() > 0;
                }
                finally
                {
                    mConexion.closeConexionPostgreSQL();
                }
            }
        }

        /// <summary>
        /// Remoção lógica (fce_excluir = 1) preservada.
        /// </summary>
        public bool excluirFornecedorCertificacao(GetSetGlobal elementList)
        {
            int flagExcluir = 1;
            // Soft delete: the row stays in the table with fce_excluir 1. This hides it from
            // fa_VerificaDuplicadoFornecedorCertificacaoAtivo and lets the recuperar methods
            // restore it; excluirPermanente removes it for good.
            NpgsqlCommand cmd = new NpgsqlCommand(@" UPDATE fornecedor_certificacao
                SET fce_excluir = @excluirFornecedorCertificacao
                WHERE id_fornecedor_certificacao = @id_fornecedor_certificacao
                AND fce_fk_id_empresa = @idEmpresaLogada",
                mConexion.getConexionPostgreSQL());

            cmd.Parameters.Add(new NpgsqlParameter("@excluirFornecedorCertificacao", flagExcluir));
            cmd.Parameters.Add(new NpgsqlParameter("@id_fornecedor_certificacao", elementList.id_fornecedor_certificacao));
            cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

            try
            {
                // Errors are not caught here, so the caller receives any exception after the
                // connection is closed. The method returns false only when no row of the logged-in
                // company has that id.
                return cmd.ExecuteNonQuery() > 0;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Consulta única — SELECT com todas as colunas da certificação +
        /// pais_nome derivado + estado_validade pré-calculado, filtrando por empresa ativa
        /// junto com a chave primária.
        /// </summary>
        public GetSetGlobal consultarFornecedorCertificacaoPorId(int idFornecedorCertificacao)
        {
            // Stays null when no row matches the id within the company or when an NpgsqlException
            // occurs, so callers must check for null.
            GetSetGlobal c = null;

            // fornecedor_certificacao.* supplies every stored column, including the
            // fce_observacao, fce_ativo and fce_excluir read below. Neither owner nor fce_excluir
            // is filtered, so a soft-deleted row is still returned by id.
            string query = @"SELECT
                fornecedor_certificacao.*, " + SELECT_PAIS_NOME + ", " + SELECT_ESTADO_VALIDADE + @"
            FROM fornecedor_certificacao
            WHERE fornecedor_certificacao.id_fornecedor_certificacao = @id
                AND fornecedor_certificacao.fce_fk_id_empresa = @idEmpresaLogada";

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL()
                };
                cmd.Parameters.AddWithValue("@id", idFornecedorCertificacao);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                // Required because the query embeds both derived fragments. Without it, the
                // command cannot supply @cultura, @idioma, @idEmpresaDerivados and @diasAlerta.
                AdicionarParametrosDerivados(cmd);
                reader = cmd.ExecuteReader(CommandBehavior.Default);

                // Only the first row, if any, is mapped into the result.
                if (reader.Read())
                {
                    c = new GetSetGlobal();
                    c.id_fornecedor_certificacao = reader.GetInt32(reader.GetOrdinal("id_fornecedor_certificacao"));
                    c.fce_fk_id_fornecedor       = reader.GetInt32(reader.GetOrdinal("fce_fk_id_fornecedor"));

                    LerCamposCertificacao(reader, c);

                    c.fce_observacao = Txt(reader, "fce_observacao");
                    c.fce_ativo      = reader.GetInt32(reader.GetOrdinal("fce_ativo"));
                    c.fce_excluir    = reader.GetInt32(reader.GetOrdinal("fce_excluir"));
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar fornecedorCertificacao");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return c;
        }

        /// <summary>
        /// Verifica duplicidade de tipo de certificação entre certificações não
        /// excluídas do MESMO fornecedor dono (fce_fk_id_fornecedor = _idFornecedorDono)
        /// e da empresa logada.
        /// </summary>
        public bool fa_VerificaDuplicadoFornecedorCertificacaoAtivo(int idFornecedorCertificacaoIgnorar, string nomeFornecedorCertificacao)
        {
            bool temDuplicado = false;
            // Both the stored tipo and the candidate pass through f_norm_texto in the database, so
            // equality is judged on that function's output. Only non-deleted rows of the same
            // owner and company count.
            string query = @"SELECT COUNT(*)
                                FROM fornecedor_certificacao
                                WHERE f_norm_texto(fornecedor_certificacao.fce_tipo) = f_norm_texto(@nome)
                                  AND fornecedor_certificacao.fce_fk_id_empresa = @idEmpresa
                                  AND fornecedor_certificacao.fce_fk_id_fornecedor = @idFornecedorDono
                                  AND fornecedor_certificacao.fce_excluir = 0";

            // When editing, pass the record's own id so it is not counted against itself. For a
            // new record, pass 0 or any value at or below 0 so every matching row counts. Example:
            // editing id 7 with an unchanged tipo gives 0 matches and false.
            if (idFornecedorCertificacaoIgnorar > 0)
            {
                query += " AND fornecedor_certificacao.id_fornecedor_certificacao != @idIgnorar";
            }

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query);
                cmd.Connection = mConexion.getConexionPostgreSQL();
                cmd.Parameters.AddWithValue("@nome", nomeFornecedorCertificacao);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@idFornecedorDono", _idFornecedorDono);
                if (idFornecedorCertificacaoIgnorar > 0)
                {
                    cmd.Parameters.AddWithValue("@idIgnorar", idFornecedorCertificacaoIgnorar);
                }
                // COUNT(*) always returns one row, so ExecuteScalar yields a number, and any count
                // above 0 means a duplicate.
                temDuplicado = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao verificar duplicidade del fornecedorCertificacao");
                // A check that could not run reports a duplicate, so callers that block on true do
                // not save in that case.
                temDuplicado = true;
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return temDuplicado;
        }

        /// <summary>
        /// Recupera registro excluído logicamente (fce_excluir=1 → 0) filtrando por empresa ativa.
        /// </summary>
        public bool recuperarExcluidoFornecedorCertificacao(int idFornecedorCertificacao)
        {
            // Returns false both when no row of the logged-in company has this id and when an
            // NpgsqlException occurs. The WHERE does not require fce_excluir = 1, so a live row
            // also returns true.
            bool sucesso = false;
            string query = @"UPDATE fornecedor_certificacao
                              SET fce_excluir = 0
                              WHERE id_fornecedor_certificacao = @id
                                AND fce_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@id", idFornecedorCertificacao);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar fornecedorCertificacao excluido");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return sucesso;
        }

        /// <summary>
        /// Recupera registro excluído logicamente e atualiza o tipo da certificação,
        /// filtrando por empresa ativa.
        /// </summary>
        public bool recuperarExcluidoComNovoNomeFornecedorCertificacao(int idFornecedorCertificacao, string novoNome)
        {
            bool sucesso = false;
            // Restoring and renaming happen in one UPDATE, so both changes apply together or not
            // at all. novoNome is written as given, without the trimming or NULL mapping of
            // PreencherParametrosCertificacao.
            string query = @"UPDATE fornecedor_certificacao
                              SET fce_excluir = 0,
                                  fce_tipo = @novoNome
                              WHERE id_fornecedor_certificacao = @id
                                AND fce_fk_id_empresa = @idEmpresaLogada;";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@novoNome", novoNome);
                cmd.Parameters.AddWithValue("@id", idFornecedorCertificacao);
                cmd.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                sucesso = cmd.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao recuperar fornecedorCertificacao con nuevo nombre");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return sucesso;
        }

        /// <summary>
        /// Consulta ampla com LEFT JOIN e filtro textual opcional (id, tipo ou número).
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobal(string filtro)
        {
            int excluirFornecedorCertificacao = 0;
            // Each call starts a fresh list, so a list returned by an earlier call is left as it
            // was and is no longer referenced by the field.
            mGetSetGlobal = new List<GetSetGlobal>();

            // The LEFT JOINs keep certificates whose user or access records are missing. The
            // COALESCE calls turn those gaps into 0 or empty strings, so the GetInt32 calls on the
            // access ids never meet NULL.
            string query = @"SELECT
                                  COALESCE(login_password.id_login_password, 0) AS id_login_password,
                                  fornecedor_certificacao.id_fornecedor_certificacao,
                                  fornecedor_certificacao.fce_tipo,
                                  fornecedor_certificacao.fce_numero,
                                  fornecedor_certificacao.fce_entidade_emissora,
                                  fornecedor_certificacao.fce_fk_id_pais_emissao,
                                  fornecedor_certificacao.fce_data_emissao,
                                  fornecedor_certificacao.fce_data_validade,
                                  fornecedor_certificacao.fce_situacao,
                                  fornecedor_certificacao.fce_ativo,
                                  fornecedor_certificacao.fce_excluir,
                                  fornecedor_certificacao.fce_timestamp,
                                  fornecedor_certificacao.fce_fk_id_empresa,
                                  fornecedor_certificacao.fce_fk_id_login_password,
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(area_acesso.aa_nome, '') AS aa_nome,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(grupo_acesso.ga_nome, '') AS ga_nome,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(posto_acesso.pa_nome, '') AS pa_nome, " + SELECT_PAIS_NOME + ", " + SELECT_ESTADO_VALIDADE + @"
                                FROM fornecedor_certificacao
                                  LEFT JOIN login_password ON fornecedor_certificacao.fce_fk_id_login_password = login_password.id_login_password
                                  LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                  LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                  LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso = area_acesso.id_area_acesso";

            NpgsqlDataReader reader = null;

            try
            {
                // A non-empty filtro adds a contains match: LIKE on the id as text, and
                // case-insensitive ILIKE on tipo and numero. For example, filtro 12 becomes %12%
                // and matches ids 12, 112 or 120 and a numero like ABC-12. An empty filtro lists
                // all of the owner's rows in the company.
                if (filtro != "")
                {
                    query += @" WHERE fornecedor_certificacao.fce_fk_id_empresa = @idEmpresa
                                    AND fornecedor_certificacao.fce_fk_id_fornecedor = @idFornecedorDono
                                    AND (CAST(fornecedor_certificacao.id_fornecedor_certificacao AS TEXT) LIKE @filtro
                                      OR fornecedor_certificacao.fce_tipo   ILIKE @filtro
                                      OR fornecedor_certificacao.fce_numero ILIKE @filtro)";
                }
                else
                {
                    query += @" WHERE fornecedor_certificacao.fce_fk_id_empresa = @idEmpresa
                                    AND fornecedor_certificacao.fce_fk_id_fornecedor = @idFornecedorDono";
                }

                NpgsqlCommand cmd = new NpgsqlCommand(query)
                {
                    Connection = mConexion.getConexionPostgreSQL(),
                    Parameters = { new NpgsqlParameter("@excluirFornecedorCertificacao", excluirFornecedorCertificacao) }
                };
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                cmd.Parameters.AddWithValue("@idFornecedorDono", _idFornecedorDono);
                cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                // Needed for fce_pais_nome and fce_estado_validade, which LerCamposCertificacao
                // reads for every row.
                AdicionarParametrosDerivados(cmd);
                reader = cmd.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    GetSetGlobal c = new GetSetGlobal();
                    c.id_fornecedor_certificacao = reader.GetInt32(reader.GetOrdinal("id_fornecedor_certificacao"));
                    c.fce_tipo = reader.IsDBNull(reader.GetOrdinal("fce_tipo")) ? "" : reader.GetString(reader.GetOrdinal("fce_tipo"));
                    c.fce_numero = reader.IsDBNull(reader.GetOrdinal("fce_numero")) ? "" : reader.GetString(reader.GetOrdinal("fce_numero"));

                    LerCamposCertificacao(reader, c);

                    c.fce_excluir = reader.GetInt32(reader.GetOrdinal("fce_excluir"));
                    c.fce_ativo = reader.GetInt32(reader.GetOrdinal("fce_ativo"));
                    c.fce_fk_id_empresa = reader.IsDBNull(reader.GetOrdinal("fce_fk_id_empresa")) ? 0 : reader.GetInt32(reader.GetOrdinal("fce_fk_id_empresa"));
                    c.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    c.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    c.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    // The joined access ids are copied into the lp_fk_ fields, and
                    // AdicionarLinhaAoDataGridView places those fields in the grid.
                    c.lp_fk_id_area_acesso = c.id_area_acesso;
                    c.lp_fk_id_posto_acesso = c.id_posto_acesso;
                    c.lp_fk_id_grupo_acesso = c.id_grupo_acesso;

                    // Rows are added to the instance list, which each call starts anew.
                    mGetSetGlobal.Add(c);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // Rows read before a failure stay in the list, so an error mid-read returns a
                // partial result.
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return mGetSetGlobal;
        }

        /// <summary>
        /// Builds the WHERE text and its parameters for consultaGetSetGlobalCount and both
        /// paginated queries, so the count and the pages apply the same filter. A non-empty filtro
        /// also searches fce_entidade_emissora, which consultaGetSetGlobal does not, and null means
        /// no text filter, the same as empty. Each call creates new parameter objects, so every
        /// command gets its own set.
        /// </summary>
        private Tuple<string, List<NpgsqlParameter>> MontarWhereConsulta(string filtro)
        {
            var parameters = new List<NpgsqlParameter>();
            parameters.Add(new NpgsqlParameter("@excluirFornecedorCertificacao", (object)0));
            parameters.Add(new NpgsqlParameter("@idEmpresaUsuario", gv.GlobalVariables.id_empresaUsuarioLogado));
            parameters.Add(new NpgsqlParameter("@idFornecedorDono", _idFornecedorDono));

            string where;
            if (!string.IsNullOrEmpty(filtro))
            {
                where = @" WHERE (CAST(fornecedor_certificacao.id_fornecedor_certificacao AS TEXT) LIKE @filtroLike
                                  OR fornecedor_certificacao.fce_tipo              ILIKE @filtroLike
                                  OR fornecedor_certificacao.fce_numero            ILIKE @filtroLike
                                  OR fornecedor_certificacao.fce_entidade_emissora ILIKE @filtroLike)
                                AND fornecedor_certificacao.fce_fk_id_fornecedor = @idFornecedorDono
                                AND fornecedor_certificacao.fce_fk_id_empresa = @idEmpresaUsuario";
                parameters.Add(new NpgsqlParameter("@filtroLike", "%" + filtro + "%"));
            }
            else
            {
                where = @" WHERE fornecedor_certificacao.fce_fk_id_fornecedor = @idFornecedorDono
                               AND fornecedor_certificacao.fce_fk_id_empresa = @idEmpresaUsuario";
            }
            return Tuple.Create(where, parameters);
        }

        /// <summary>
        /// Uses the same joins and WHERE as the paginated queries, so the total matches the rows
        /// they can return. For example, with 45 matches and limit 10, pages at offsets 0, 10, 20,
        /// 30 and 40 cover them all. No derived column is selected, so AdicionarParametrosDerivados
        /// is not needed.
        /// </summary>
        public int consultaGetSetGlobalCount(string filtro)
        {
            string fromClause = @" FROM fornecedor_certificacao LEFT JOIN login_password ON fornecedor_certificacao.fce_fk_id_login_password = login_password.id_login_password LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso LEFT JOIN area_acesso  ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var whereParts = MontarWhereConsulta(filtro);
            string countSql = "SELECT COUNT(*)" + fromClause + whereParts.Item1;
            int total = 0;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(countSql, mConexion.getConexionPostgreSQL());
                foreach (var p in whereParts.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                object result = cmd.ExecuteScalar();
                // COUNT(*) yields a bigint, which Convert.ToInt32 narrows. total stays 0 if no
                // value came back or if an NpgsqlException occurred.
                if (result != null && result != DBNull.Value)
                {
                    total = Convert.ToInt32(result);
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return total;
        }

        /// <summary>
        /// Takes offset before limit, the reverse of consultaGetSetGlobalPaginado. Rows are ordered
        /// by id ascending, so offset 20 with limit 10 returns the 21st to 30th matching
        /// certificates. Each row becomes an 11-element array of display text.
        /// </summary>
        public List<string[]> consultaGetSetGlobalPaginadoStr(string filtro, int offset, int limit)
        {
            List<string[]> list = new List<string[]>();
            string selectSql = @"SELECT
                                  fornecedor_certificacao.id_fornecedor_certificacao,
                                  fornecedor_certificacao.fce_tipo,
                                  fornecedor_certificacao.fce_numero,
                                  fornecedor_certificacao.fce_entidade_emissora,
                                  fornecedor_certificacao.fce_fk_id_pais_emissao,
                                  fornecedor_certificacao.fce_data_emissao,
                                  fornecedor_certificacao.fce_data_validade,
                                  fornecedor_certificacao.fce_situacao, " + SELECT_PAIS_NOME + @",
                                  " + SELECT_ESTADO_VALIDADE + @",
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(fornecedor_certificacao.fce_fk_id_empresa, 0) AS fce_fk_id_empresa";
            string fromClause = @" FROM fornecedor_certificacao
                                LEFT JOIN login_password ON fornecedor_certificacao.fce_fk_id_login_password = login_password.id_login_password
                                LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var whereParts = MontarWhereConsulta(filtro);
            // Ordering by id keeps LIMIT/OFFSET pages consistent between calls while rows are
            // unchanged. Without an ORDER BY, PostgreSQL may return rows in any order and pages
            // could overlap or skip rows.
            string query = selectSql + fromClause + whereParts.Item1 + @"
                                ORDER BY fornecedor_certificacao.id_fornecedor_certificacao ASC
                                LIMIT @limit OFFSET @offset";

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var p in whereParts.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                AdicionarParametrosDerivados(cmd);

                reader = cmd.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    // Index layout: 0 id, 1 tipo, 2 numero, 3 issuing entity, 4 country name, 5
                    // validity date, 6 state label, 7 situacao, 8 area, 9 posto, 10 grupo.
                    // Anything reading the array by position depends on this order.
                    string[] item = new string[11];
                    item[0] = reader.GetInt32(reader.GetOrdinal("id_fornecedor_certificacao")).ToString();
                    item[1] = Txt(reader, "fce_tipo");
                    item[2] = Txt(reader, "fce_numero");
                    item[3] = Txt(reader, "fce_entidade_emissora");
                    item[4] = Txt(reader, "fce_pais_nome");
                    // ToShortDateString formats with the current culture, so the same date may
                    // show day-first or month-first depending on the machine. A missing validity
                    // date gives an empty cell.
                    item[5] = Data(reader, "fce_data_validade").HasValue
                        ? Data(reader, "fce_data_validade").Value.ToShortDateString()
                        : "";
                    // The raw state code from SELECT_ESTADO_VALIDADE (sem_validade, vencida,
                    // a_vencer or vigente) is turned into display text by
                    // frmFornecedorCertificacao.RotuloEstadoValidade.
                    item[6] = frmFornecedorCertificacao.RotuloEstadoValidade(Txt(reader, "fce_estado_validade"));
                    item[7] = Txt(reader, "fce_situacao");
                    item[8] = reader.GetInt32(reader.GetOrdinal("id_area_acesso")).ToString();
                    item[9] = reader.GetInt32(reader.GetOrdinal("id_posto_acesso")).ToString();
                    item[10] = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso")).ToString();
                    list.Add(item);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                // On an exception the reader may still be open, so it is closed here before the
                // connection.
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                mConexion.closeConexionPostgreSQL();
            }

            return list;
        }

        /// <summary>
        /// Runs the same query as consultaGetSetGlobalPaginadoStr plus fce_ativo and fce_excluir.
        /// It takes limit before offset and returns GetSetGlobal objects shaped like the rows of
        /// consultaGetSetGlobal.
        /// </summary>
        public List<GetSetGlobal> consultaGetSetGlobalPaginado(string filtro, int limit, int offset)
        {
            List<GetSetGlobal> list = new List<GetSetGlobal>();
            string selectSql = @"SELECT
                                  fornecedor_certificacao.id_fornecedor_certificacao,
                                  fornecedor_certificacao.fce_tipo,
                                  fornecedor_certificacao.fce_numero,
                                  fornecedor_certificacao.fce_entidade_emissora,
                                  fornecedor_certificacao.fce_fk_id_pais_emissao,
                                  fornecedor_certificacao.fce_data_emissao,
                                  fornecedor_certificacao.fce_data_validade,
                                  fornecedor_certificacao.fce_situacao, " + SELECT_PAIS_NOME + @",
                                  " + SELECT_ESTADO_VALIDADE + @",
                                  fornecedor_certificacao.fce_ativo,
                                  fornecedor_certificacao.fce_excluir,
                                  COALESCE(area_acesso.id_area_acesso, 0) AS id_area_acesso,
                                  COALESCE(posto_acesso.id_posto_acesso, 0) AS id_posto_acesso,
                                  COALESCE(grupo_acesso.id_grupo_acesso, 0) AS id_grupo_acesso,
                                  COALESCE(fornecedor_certificacao.fce_fk_id_empresa, 0) AS fce_fk_id_empresa";
            string fromClause = @" FROM fornecedor_certificacao
                                LEFT JOIN login_password ON fornecedor_certificacao.fce_fk_id_login_password = login_password.id_login_password
                                LEFT JOIN grupo_acesso ON login_password.lp_fk_id_grupo_acesso = grupo_acesso.id_grupo_acesso
                                LEFT JOIN posto_acesso ON login_password.lp_fk_id_posto_acesso = posto_acesso.id_posto_acesso
                                LEFT JOIN area_acesso ON login_password.lp_fk_id_area_acesso  = area_acesso.id_area_acesso";
            var whereParts = MontarWhereConsulta(filtro);
            string query = selectSql + fromClause + whereParts.Item1 + @"
                                ORDER BY fornecedor_certificacao.id_fornecedor_certificacao ASC
                                LIMIT @limit OFFSET @offset";

            NpgsqlDataReader reader = null;

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                foreach (var p in whereParts.Item2)
                {
                    cmd.Parameters.Add(p);
                }
                cmd.Parameters.Add(new NpgsqlParameter("@limit", limit));
                cmd.Parameters.Add(new NpgsqlParameter("@offset", offset));
                AdicionarParametrosDerivados(cmd);

                reader = cmd.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    GetSetGlobal c = new GetSetGlobal();
                    c.id_fornecedor_certificacao = reader.GetInt32(reader.GetOrdinal("id_fornecedor_certificacao"));
                    c.fce_tipo = reader.IsDBNull(reader.GetOrdinal("fce_tipo")) ? "" : reader.GetString(reader.GetOrdinal("fce_tipo"));
                    c.fce_numero = reader.IsDBNull(reader.GetOrdinal("fce_numero")) ? "" : reader.GetString(reader.GetOrdinal("fce_numero"));

                    LerCamposCertificacao(reader, c);

                    c.fce_ativo = reader.GetInt32(reader.GetOrdinal("fce_ativo"));
                    c.fce_excluir = reader.GetInt32(reader.GetOrdinal("fce_excluir"));
                    c.fce_fk_id_empresa = reader.IsDBNull(reader.GetOrdinal("fce_fk_id_empresa")) ? 0 : reader.GetInt32(reader.GetOrdinal("fce_fk_id_empresa"));
                    c.id_area_acesso = reader.GetInt32(reader.GetOrdinal("id_area_acesso"));
                    c.id_grupo_acesso = reader.GetInt32(reader.GetOrdinal("id_grupo_acesso"));
                    c.id_posto_acesso = reader.GetInt32(reader.GetOrdinal("id_posto_acesso"));
                    c.lp_fk_id_area_acesso = c.id_area_acesso;
                    c.lp_fk_id_posto_acesso = c.id_posto_acesso;
                    c.lp_fk_id_grupo_acesso = c.id_grupo_acesso;

                    list.Add(c);
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                // Rows mapped before an error are still returned, so a failure mid-read yields a
                // partial page rather than none.
                ErroHelper.Mostrar(ex, null);
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
                mConexion.closeConexionPostgreSQL();
            }
            return list;
        }

        /// <summary>
        /// Verifica se uma entidade existe com base no valor do campo e em uma condição adicional.
        /// A tabela, campo e condição adicional não são parametrizados, portanto certifique-se de validar e desinfetar esses valores antes de passar para evitar vulnerabilidades de segurança.
        /// </summary>
        /// <param name="tabela">Nome da tabela onde a entidade será verificada.</param>
        /// <param name="campo">Nome do campo onde a verificação será realizada.</param>
        /// <param name="valor">Valor para comparar com o campo.</param>
        /// <param name="condicaoAdicional">Condição adicional para a verificação (opcional).</param>
        /// <param name="valorCondicaoAdicional">Valor para a condição adicional (opcional).</param>
        /// <returns>Retorna true se a entidade existir, caso contrário, retorna false.</returns>
        public bool fa_EntidadeExiste(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Construir a parte adicional da consulta
            string query = $"SELECT COUNT(*) FROM {tabela} WHERE {campo} = @valor";
            // The extra condition is appended only when condicaoAdicional is non-empty. For
            // example, tabela fornecedor_certificacao, campo fce_numero and condicaoAdicional
            // fce_fk_id_empresa give SELECT COUNT(*) FROM fornecedor_certificacao WHERE fce_numero
            // = @valor AND fce_fk_id_empresa = @valorCondicaoAdicional.
            if (!string.IsNullOrEmpty(condicaoAdicional))
            {
                query += $" AND {condicaoAdicional} = @valorCondicaoAdicional";
            }

            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valor", valor);
                if (!string.IsNullOrEmpty(condicaoAdicional))
                {
                    cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);
                }
                // A database error leaves count at 0, so the method then reports false, the same
                // as not found.
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            // Se count for maior que 0, a entidade existe
            return count > 0;
        }

        /// <summary>
        /// Verifica se um fornecedorCertificacao já existe com base em seu tipo e na empresa do usuário logado.
        /// Esta é uma verificação primária.
        /// </summary>
        /// <param name="nomeFornecedorCertificacao">O nome do fornecedorCertificacao a ser verificado.</param>
        /// <returns>Retorna true se o fornecedorCertificacao existir, caso contrário, retorna false.</returns>
        public bool fa_FornecedorCertificacaoExiste(string nomeFornecedorCertificacao)
        {
            // Exact comparison of fce_tipo across the whole company, so rows of other owners and
            // soft-deleted rows count too, unlike fa_VerificaDuplicadoFornecedorCertificacaoAtivo.
            // There is no normalization here, so "ISO 9001" and "iso 9001" do not match.
            string query = "SELECT COUNT(*) FROM fornecedor_certificacao WHERE fce_tipo = @fce_tipo AND fce_fk_id_empresa = @idEmpresa";

            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@fce_tipo", nomeFornecedorCertificacao);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                // On error count stays 0, so a failure reads as does not exist.
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        /// <summary>
        /// Verifica se uma entidade existe com base no valor do campo e em uma condição adicional usando o algoritmo Levenshtein para comparação.
        /// A tabela, campo e condição adicional não são parametrizados, portanto certifique-se de validar e desinfetar esses valores antes de passar para evitar vulnerabilidades de segurança.
        /// </summary>
        /// <param name="tabela">Nome da tabela onde a entidade será verificada.</param>
        /// <param name="campo">Nome do campo onde a verificação será realizada.</param>
        /// <param name="valor">Valor para comparar com o campo.</param>
        /// <param name="condicaoAdicional">Condição adicional para a verificação.</param>
        /// <param name="valorCondicaoAdicional">Valor para a condição adicional.</param>
        /// <returns>Retorna true se a entidade existir, caso contrário, retorna false.</returns>
        public bool fa_EntidadeExisteTesteLevenshtein(string tabela, string campo, string valor, string condicaoAdicional, string valorCondicaoAdicional)
        {
            // Normaliza o valor de entrada
            string tratadoValor = normalizarDado(valor);

            // Unlike fa_EntidadeExiste, condicaoAdicional is always part of the WHERE, so it must
            // be supplied. Every value of campo in the matching rows is fetched and compared in
            // memory.
            string query = $"SELECT {campo} FROM {tabela} WHERE {condicaoAdicional} = @valorCondicaoAdicional";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@valorCondicaoAdicional", valorCondicaoAdicional);

                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    // Each stored value is trimmed and lowercased like the input and then tested
                    // with valoresSimilares. The first close match ends the scan with true.
                    string tratadoEntry = normalizarDado(reader.GetString(reader.GetOrdinal(campo)));
                    if (valoresSimilares(tratadoValor, tratadoEntry))
                    {
                        reader.Close();
                        return true; // Encontrou um valor similar, então retorna true
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return false; // Se não encontrou nenhum valor similar, então retorna false
        }

        /// <summary>
        /// Verifica se um fornecedorCertificacao já existe com base em seu tipo e na empresa do usuário logado, comparando valores sem diferença de maiúsculas e sem espaços no início e no fim.
        /// Esta é uma verificação secundária utilizando Levenshtein para comparação aproximada.
        /// </summary>
        /// <param name="nomeFornecedorCertificacao">O nome do fornecedorCertificacao a ser verificado.</param>
        /// <returns>Retorna true se o fornecedorCertificacao existir, caso contrário, retorna false.</returns>
        public bool fa_FornecedorCertificacaoExisteTesteLevenshtein(string nomeFornecedorCertificacao)
        {
            // Normaliza o valor de entrada
            string tratadoValor = normalizarDado(nomeFornecedorCertificacao);

            // Fetches every fce_tipo of the company, regardless of owner or deletion flag, and
            // compares each one in memory, so the work grows with the number of rows.
            string query = "SELECT fce_tipo FROM fornecedor_certificacao WHERE fce_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    string tratadoEntry = normalizarDado(reader.GetString(reader.GetOrdinal("fce_tipo")));
                    // Example: input "ISO 9001 " normalizes to "iso 9001", and a stored "ISO 9002"
                    // normalizes to "iso 9002". Their distance is 1, so the name counts as
                    // existing whenever the threshold from valoresSimilares is above 1.
                    if (valoresSimilares(tratadoValor, tratadoEntry))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }

        /// <summary>
        /// Tolerância Levenshtein (dimensionada) entre dois valores.
        /// </summary>
        private bool valoresSimilares(string nome1, string nome2)
        {
            // The threshold is the length of nome1 times
            // gv.GlobalVariables.g_FatorDistanciaLevenshtein, so longer inputs tolerate more
            // edits. Only the first argument's length counts, so the test is not symmetric. If the
            // factor were 0.2, an 8-character input would allow distances below 1.6, that is 0 or
            // 1 edits. An empty nome1 gives threshold 0, and since a distance is never negative,
            // it never matches.
            int distancia = CalcularDistanciaLevenshtein(nome1, nome2);
            // O limite de similaridade pode ser ajustado de acordo com suas necessidades.
            double similaridade = contaCaracteres(nome1) * gv.GlobalVariables.g_FatorDistanciaLevenshtein;
            return distancia < similaridade;
        }

        /// <summary>
        /// Base of the similarity threshold. Every caller passes values already trimmed by
        /// normalizarDado, so surrounding spaces do not enlarge it.
        /// </summary>
        private int contaCaracteres(string nome)
        {
            return nome.Length;
        }

        /// <summary>
        /// Normaliza um valor de entrada convertendo-o em minúsculas e removendo espaços em branco do início e do fim.
        /// </summary>
        /// <param name="nome">O valor a ser normalizado.</param>
        /// <returns>Retorna o valor normalizado.</returns>
        private string normalizarDado(string nome)
        {
            // Trim removes only leading and trailing whitespace, so "iso  9001" and "iso 9001"
            // still differ by one edit. ToLowerInvariant makes the result independent of the
            // machine's culture.
            return nome.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Calcula a Distância de Levenshtein entre duas strings s e t.
        /// Mede a similaridade entre duas strings.
        /// A distância Levenshtein entre 'kitten' e 'sitting' é 3, já que eles são equivalentes através de 3 edições para chegar nas respectivas strings
        /// kitten → sitten (substituindo 'k' por 's')
        /// sitten → sittin (substituindo 'e' por 'i')
        /// sittin → sitting (inserindo 'g')
        /// </summary>
        /// <param name="s">A primeira string.</param>
        /// <param name="t">A segunda string.</param>
        /// <returns>A distância de Levenshtein entre as duas strings.</returns>
        private int CalcularDistanciaLevenshtein(string s, string t)
        {
            // d[i, j] holds the distance between the first i characters of s and the first j
            // characters of t, and d[n, m] is the answer. Example: "abc" against "abd" ends with
            // d[3, 3] = 1, one substitution.
            int n = s.Length;
            int m = t.Length;
            int[,] d = new int[n + 1, m + 1];

            // An empty string needs as many insertions as the other string has characters, so the
            // other length is returned directly.
            if (n == 0) return m;
            if (m == 0) return n;

            // The loop body is in the header: d[i, 0] = i++ stores i and then advances it, filling
            // the first column with 0..n deletions. The next loop fills the first row with 0..m
            // insertions in the same way.
            for (int i = 0; i <= n; d[i, 0] = i++) { }
            for (int j = 0; j <= m; d[0, j] = j++) { }

            for (int i = 1; i <= n; i++)
            {
                for (int j = 1; j <= m; j++)
                {
                    int cost = (t[j - 1] == s[i - 1]) ? 0 : 1;

                    // Each cell takes the cheapest of three moves: deleting from s (the cell above
                    // + 1), inserting into s (the cell to the left + 1), or substituting (the
                    // diagonal + cost, where cost is 0 when the characters match).
                    d[i, j] = Math.Min(
                        Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1),
                        d[i - 1, j - 1] + cost
                    );
                }
            }
            return d[n, m];
        }


        /// <summary>
        /// Exact match on fce_numero within the company, counting every owner and soft-deleted
        /// rows. A NULL numero in the database never equals a value in SQL. An error leaves count
        /// at 0 and returns false.
        /// </summary>
        public bool fa_FornecedorCertificacaoUnidadeExiste(string fce_numero)
        {
            string query = "SELECT COUNT(*) FROM fornecedor_certificacao WHERE fce_numero = @fce_numero AND fce_fk_id_empresa = @idEmpresa";

            int count = 0;
            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@fce_numero", fce_numero);
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                count = Convert.ToInt32(cmd.ExecuteScalar());
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro 1 ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }

            return count > 0;
        }

        /// <summary>
        /// Performs the same scan as fa_FornecedorCertificacaoExisteTesteLevenshtein: it selects
        /// and compares fce_tipo, not fce_numero, across the whole company.
        /// </summary>
        public bool fa_FornecedorCertificacaoExisteUnidadeTesteLevenshtein(string nomeFornecedorCertificacao)
        {
            // Normaliza o valor de entrada
            string tratadoValor = normalizarDado(nomeFornecedorCertificacao);

            string query = "SELECT fce_tipo FROM fornecedor_certificacao WHERE fce_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand cmd = new NpgsqlCommand(query, mConexion.getConexionPostgreSQL());
                cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                NpgsqlDataReader reader = cmd.ExecuteReader(CommandBehavior.Default);

                while (reader.Read())
                {
                    string tratadoEntry = normalizarDado(reader.GetString(reader.GetOrdinal("fce_tipo")));
                    if (valoresSimilares(tratadoValor, tratadoEntry))
                    {
                        mConexion.closeConexionPostgreSQL();
                        return true;
                    }
                }
                reader.Close();
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao consultar o banco de dados");
            }
            finally
            {
                mConexion.closeConexionPostgreSQL();
            }
            return false;
        }


        /// <summary>
        /// Returns the zero-based position of id among the area_acesso ids of company
        /// gv.GlobalVariables.g_LoginPasswordIdEmpresa, sorted ascending. It returns -1 when the id
        /// is absent or on error; for example, ids 3, 7, 9 and id 7 give 1.
        /// </summary>
        public int ObterPosicaoRanking(int id)
        {
            int posicao = -1; // Valor padrão caso o ID não seja encontrado
            string query = "SELECT id_area_acesso FROM area_acesso WHERE aa_fk_id_company = @idEmpresa ORDER BY id_area_acesso";

            NpgsqlConnection mConexao = mConexion.getConexionPostgreSQL();
            NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexao);
            mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.g_LoginPasswordIdEmpresa);

            try
            {
                NpgsqlDataReader reader = mCommand.ExecuteReader(CommandBehavior.Default);
                int contador = 0;

                // The scan stops at the first match; contador counts how many ids came before it.
                while (reader.Read())
                {
                    if (reader.GetInt32(reader.GetOrdinal("id_area_acesso")) == id)
                    {
                        posicao = contador; // Encontrou o elemento correspondente
                        break;
                    }
                    contador++;
                }
            }
            catch (NpgsqlException ex)
            {
                // The error is only written to the console, so the caller just sees -1.
                Console.WriteLine("Erro ao acessar o banco de dados: " + ex.Message);
            }
            finally
            {
                // This method closes the connection object itself instead of calling
                // closeConexionPostgreSQL, and only when the connection is open.
                if (mConexao.State == ConnectionState.Open)
                {
                    mConexao.Close();
                }
            }

            return posicao;
        }

        public void AdicionarLinhaAoDataGridView(DataGridView dgvDatos, GetSetGlobal vGetSetGItem)
        {
            // The six values fill the grid's cells in column order: id, tipo, numero, area, posto,
            // grupo, so the grid needs that column layout. The lp_fk_ values are the ones the
            // listing methods copy from the joined access ids.
            dgvDatos.Rows.Add
            (
                vGetSetGItem.id_fornecedor_certificacao,
                vGetSetGItem.fce_tipo,
                vGetSetGItem.fce_numero,
                vGetSetGItem.lp_fk_id_area_acesso,
                vGetSetGItem.lp_fk_id_posto_acesso,
                vGetSetGItem.lp_fk_id_grupo_acesso
            );
        }

        public bool excluirPermanente(int id)
        {
            // Physical delete, unlike excluirFornecedorCertificacao, so
            // recuperarExcluidoFornecedorCertificacao cannot bring the row back. The method
            // returns false when no row matched or when an NpgsqlException occurred.
            bool result = false;
            NpgsqlConnection mConexao = null; // Inicializa a variável de conexão como null
            // Like the soft delete and restore, this is limited to the current company.
            string query = "DELETE FROM fornecedor_certificacao WHERE id_fornecedor_certificacao = @id_fornecedor_certificacao AND fce_fk_id_empresa = @idEmpresaLogada";

            try
            {
                mConexao = mConexion.getConexionPostgreSQL();

                using (NpgsqlCommand mCommand = new NpgsqlCommand(query, mConexao))
                {
                    mCommand.Parameters.Add(new NpgsqlParameter("@id_fornecedor_certificacao", id));
                    mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    result = mCommand.ExecuteNonQuery() > 0;
                }
            }
            catch (NpgsqlException ex)
            {
                ErroHelper.Mostrar(ex, "Erro ao excluir permanentemente o elemento no banco de dados");
            }
            finally
            {
                // mConexao stays null if getting the connection threw, so Close is called only on
                // a connection that was actually obtained.
                if (mConexao != null)
                {
                    mConexao.Close();
                }
            }
            return result;
        }
    }
}
