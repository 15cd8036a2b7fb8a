/*
 * Reads and writes quotes (orcamento) and their items (orcamento_item) in PostgreSQL through
 * Npgsql, scoping most statements to gv.GlobalVariables.id_empresaUsuarioLogado. A grid pairs
 * consultaTotal with consultaPaginada or consulta under the same filter, an edit screen loads
 * consultarCabecalho and consultarItens, and saving goes through agregar or alterar, which hand
 * one transaction to AlocarNumeroDoDocumento and GravarItens. The public methods share the
 * connection wrapper in mConexao and close it in their finally blocks, so calls on one instance
 * run one after another. The Ler* helpers turn database NULL into "", 0 or null, and the
 * ValorOuNulo overloads turn blanks back into NULL.
 */
using Npgsql;
using LANLENOR.BD;
using LANLENOR.GetSetManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace LANLENOR
{
	/// <summary>
	/// Persistência do orçamento e dos seus itens.
	///
	/// Mesmo padrão do restante do SIA: SQL direto em strings concatenadas, com
	/// parâmetros para valores variáveis. Não usa ORM nem consulta preparada.
	///
	/// Cada SELECT carrega TODAS as colunas que depende, de modo que adicionar um
	/// campo exige tocar o SELECT correspondente. Os joins com tabelas de outros
	/// módulos (client, login_password, unidade) trazem os rótulos legíveis em vez
	/// de exigir uma segunda consulta – o projeto evita N+1.
	/// </summary>
	class classTblOrcamentoDados
	{
		//Objeto da classe que controla a conexão com o banco
		ConexionNpgsqlPostgreSQL mConexao;

		// Colunas listadas explicitamente (nunca "SELECT *"): deixa claro o contrato
		// com o GridView e protege contra colunas novas aparecendo no meio.
		private const string SELECT_BASE =
			@"SELECT
                                  orcamento.id_orcamento,
                                  orcamento.orc_codigo,
                                  orcamento.orc_revisao,
                                  orcamento.orc_fk_id_client,
                                  client.cli_nome,
                                  orcamento.orc_fk_id_login_password,
                                  login_password.lp_login,
                                  orcamento.orc_data_emissao,
                                  orcamento.orc_data_validade,
                                  orcamento.orc_moeda,
                                  orcamento.orc_valor_total,
                                  orcamento.orc_situacao,
                                  orcamento.orc_descricao,
                                  orcamento.orc_ativar,
                                  orcamento.orc_excluir,
                                  login_password.lp_fk_id_area_acesso,
                                  login_password.lp_fk_id_posto_acesso,
                                  login_password.lp_fk_id_grupo_acesso
                                FROM orcamento
                                  INNER JOIN client ON orcamento.orc_fk_id_client = client.cli_id_client
                                  INNER JOIN login_password ON orcamento.orc_fk_id_login_password = login_password.id_login_password";

		private const string WHERE_FILTRO =
			@" WHERE
                                 (orcamento.orc_codigo LIKE @filtro
                                  OR client.cli_nome LIKE @filtro
                                  OR orcamento.orc_referencia_cliente LIKE @filtro
                                  OR orcamento.orc_descricao LIKE @filtro
                                  OR CAST(orcamento.id_orcamento AS TEXT) LIKE @filtro)
                                 AND orcamento.orc_fk_id_empresa = @idEmpresa";

		private const string WHERE_SEM_FILTRO =
			" WHERE orcamento.orc_fk_id_empresa = @idEmpresa";

		/// <summary>
		/// Appended after the WHERE part and before any LIMIT/OFFSET, so paging in consultaPaginada
		/// walks the quotes from the highest id downward.
		/// </summary>
		private const string ORDER_BY = " ORDER BY orcamento.id_orcamento DESC";

		// Primeira chave da trava consultiva que serializa a numeração dos orçamentos.
		private const int CHAVE_TRAVA_NUMERACAO = 730024;

        /// <summary>
        /// Returns first name, surname and e-mail of the pessoa row linked to the given login
        /// within the logged company, or null when no row matches or the query raises
        /// NpgsqlException. NULL columns come back as "" through LerTexto, so a non-null result can
        /// still hold empty strings.
        /// </summary>
        public GetSetManagement.GetSetGlobal consultarVendedorPorId(int idLoginPassword)
        {
            GetSetManagement.GetSetGlobal vendedor = null;

            string query = @"SELECT pessoa.pessoa_nome,
                                       pessoa.pessoa_sobrenome,
                                       pessoa.pessoa_email
                                FROM pessoa
                                WHERE pessoa.fk_pessoa_id_login_password = @idLogin
                                  AND pessoa.pessoa_id_empresa = @idEmpresaLogada";

            // Declared outside the try so the finally block can still close a reader that was
            // opened before an exception.
            NpgsqlDataReader mReader = null;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@idLogin", idLoginPassword);
                // Because of this company condition, a login whose pessoa row belongs to another
                // company yields null.
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                mReader = mCommand.ExecuteReader();

                // Only the first row is read; the query has no ORDER BY, so if several pessoa rows
                // share the login, which one is used is not fixed.
                if (mReader.Read())
                {
                    vendedor = new GetSetManagement.GetSetGlobal();
                    vendedor.pessoa_nome = LerTexto(mReader, "pessoa_nome");
                    vendedor.pessoa_sobrenome = LerTexto(mReader, "pessoa_sobrenome");
                    vendedor.pessoa_email = LerTexto(mReader, "pessoa_email");
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consultarVendedorPorId");
            }
            finally
            {
                // On the normal path the reader was already closed inside the try, so IsClosed
                // skips a second Close; after an exception it is closed here before the
                // connection.
                if (mReader != null && !mReader.IsClosed)
                {
                    mReader.Close();
                }
                mConexao.closeConexionPostgreSQL();
            }

            return vendedor;
        }

        /// <summary>
        /// Returns the stored orc_excluir flag of a quote of the logged company, the value
        /// excluirLogico sets to 1 and recuperarLogico sets back to 0. -1 stands for three cases
        /// the caller cannot tell apart: no such id in this company, a NULL flag, or an
        /// NpgsqlException.
        /// </summary>
        public int consultarExclusaoOrcamento(int idOrcamento)
        {
            string query = "SELECT orc_excluir FROM orcamento WHERE id_orcamento = @id AND orc_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@id", idOrcamento);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                object resultado = mCommand.ExecuteScalar();
                if (resultado == null || resultado == DBNull.Value)
                {
                    return -1;
                }

                return Convert.ToInt32(resultado);
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consultarExclusaoOrcamento");
                return -1;
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Clears orc_excluir for the id within the logged company. Returns true when the UPDATE
        /// matched a row, which PostgreSQL counts even if the flag was already 0; false when the id
        /// belongs to another company, does not exist, or the statement failed.
        /// </summary>
        public bool recuperarLogico(int idOrcamento)
        {
            string query = @"UPDATE orcamento SET orc_excluir = 0 WHERE id_orcamento = @id AND orc_fk_id_empresa = @idEmpresa";

            bool recuperado = false;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@id", idOrcamento);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                recuperado = mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.recuperarLogico");
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }

            return recuperado;
        }

        /// <summary>
        /// Answers true whenever the unit cannot be shown to be active: no row visible to this
        /// company, a NULL flag, a non-zero flag, or an NpgsqlException. Only a row with
        /// uni_excluir = 0 gives false. Units owned by company 0 are visible to every company,
        /// alongside the logged company's own units.
        /// </summary>
        public bool UnidadeEstaExcluida(int idUnidade)
        {
            string query = @"SELECT uni_excluir FROM unidade WHERE id_unidade = @idUnidade AND (uni_fk_id_empresa = @idEmpresaLogada OR uni_fk_id_empresa = 0)";

            try
            {
                using (NpgsqlCommand mCommand = new NpgsqlCommand(query))
                {
                    mCommand.Connection = mConexao.getConexionPostgreSQL();
                    mCommand.Parameters.AddWithValue("@idUnidade", idUnidade);
                    mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                    object resultado = mCommand.ExecuteScalar();
                    // ExecuteScalar returns null when no row matches, and the null checks run
                    // first, so a missing row never reaches Convert.ToInt32.
                    return resultado == null || resultado == DBNull.Value || Convert.ToInt32(resultado) != 0;
                }
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.UnidadeEstaExcluida");
                // A database error reports the unit as excluded, so callers treat it as unusable
                // rather than as active.
                return true;
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }
        }

        /// <summary>
        /// Looks up the symbol of an active currency code for the given company, returning "" for a
        /// blank code without touching the database, for no matching row and for an
        /// NpgsqlException, so the caller cannot tell these cases apart.
        /// </summary>
        public string consultarSimboloMoeda(string codigoMoeda, int idEmpresa)
        {
            if (string.IsNullOrWhiteSpace(codigoMoeda))
            {
                return "";
            }

            // Regra do projeto para entidades globais: empresa dona primeiro; o dono 0 só
            // serve de modelo para quem ainda não tem a linha.
            string query = @"SELECT moeda.mo_simbolo
                                FROM moeda
                                WHERE moeda.mo_codigo = @codigo
                                  AND (moeda.mo_fk_id_empresa = 0
                                       OR moeda.mo_fk_id_empresa IS NULL
                                       OR moeda.mo_fk_id_empresa = @idEmpresa)
                                  AND moeda.mo_excluir = 0
                                ORDER BY moeda.mo_fk_id_empresa DESC NULLS LAST
                                LIMIT 1";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@codigo", codigoMoeda);
                mCommand.Parameters.AddWithValue("@idEmpresa", idEmpresa);

                // ORDER BY owner DESC NULLS LAST with LIMIT 1 prefers the company's own row: for
                // code USD with a row owned by 0 showing $ and one owned by company 7 showing US$,
                // a call with idEmpresa 7 returns US$, while company 8 gets $. A row with NULL
                // owner is picked only when no other row matches.
                object resultado = mCommand.ExecuteScalar();
                if (resultado == null || resultado == DBNull.Value)
                {
                    return "";
                }

                return Convert.ToString(resultado);
            }
            catch (NpgsqlException mErro)
            {
                // Failures here go to ErroHelper.Registrar rather than Mostrar, and the method
                // still returns "", so the quote can be handled with a blank symbol.
                Class.ErroHelper.Registrar(mErro, "classTblOrcamentoDados.consultarSimboloMoeda");
                return "";
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }
        }

		/// <summary>
		/// Each instance builds its own connection wrapper; every public method of the instance
		/// reuses it through mConexao, taking the connection per call and closing it in its finally
		/// block.
		/// </summary>
		public classTblOrcamentoDados()
		{
			//Class de conxão ao banco
			mConexao = new ConexionNpgsqlPostgreSQL();
		}

		/// <summary>
		/// Total de orçamentos da empresa que atendem ao filtro.
		/// </summary>
		public int consultaTotal(string filtro)
		{
			// Uses the same two INNER JOINs and WHERE fragments as SELECT_BASE, so the count
			// equals the number of rows consulta returns for the same filter, and a quote whose
			// client or login row is missing is neither counted nor listed. Neither side tests
			// orc_excluir, so logically excluded quotes are counted too. Stays 0 when the query
			// fails.
			int totalRegistros = 0;

			string query =
				@"SELECT COUNT(*)
                                FROM orcamento
                                  INNER JOIN client ON orcamento.orc_fk_id_client = client.cli_id_client
                                  INNER JOIN login_password ON orcamento.orc_fk_id_login_password = login_password.id_login_password";

			// The test is against "" only: a null filter takes WHERE_FILTRO and becomes the
			// pattern %%, which matches every row because the id cast to text is never NULL,
			// giving the same result as no filter.
			query += (filtro != "") ? WHERE_FILTRO : WHERE_SEM_FILTRO;

			try
			{
				NpgsqlCommand mCommand = new NpgsqlCommand(query)
				{
					Connection = mConexao.getConexionPostgreSQL()
				};

				// Added on both branches; with WHERE_SEM_FILTRO the parameter is simply not
				// referenced by the SQL.
				mCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
				mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

				object resultado = mCommand.ExecuteScalar();
				if (resultado != null && resultado != DBNull.Value)
				{
					// COUNT(*) comes back as a 64-bit value and is narrowed here to int.
					totalRegistros = Convert.ToInt32(resultado);
				}
			}
			catch (NpgsqlException mErro)
			{
				Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consultaTotal");
			}
			finally
			{
				mConexao.closeConexionPostgreSQL();
			}

			return totalRegistros;
		}

		/// <summary>
		/// Página do grid: <paramref name="limit"/> registros a partir de
		/// <paramref name="offset"/>. LIMIT/OFFSET em parâmetro (não concatenado) por
		/// serem inteiros calculados – sem dado do usuário no SQL.
		/// </summary>
		public List<GetSetGlobal> consultaPaginada(string filtro, int limit, int offset)
		{
			// Returns one page in ORDER_BY order. For page 3 of 20 rows the caller passes limit 20
			// and offset 40 and gets the 41st to 60th quotes; with consultaTotal reporting 95
			// rows, the last page (offset 80) holds 15. An NpgsqlException leaves whatever rows
			// were already added, usually none.
			List<GetSetGlobal> mLista = new List<GetSetGlobal>();

			string query = SELECT_BASE;
			query += (filtro != "") ? WHERE_FILTRO : WHERE_SEM_FILTRO;
			query += ORDER_BY;
			// The fragments are appended in the order SQL requires: WHERE, then ORDER BY, then
			// LIMIT/OFFSET.
			query += " LIMIT @limit OFFSET @offset";

			NpgsqlDataReader mReader = null;

			try
			{
				NpgsqlCommand mCommand = new NpgsqlCommand(query)
				{
					Connection = mConexao.getConexionPostgreSQL()
				};

				mCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
				mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
				mCommand.Parameters.AddWithValue("@limit", limit);
				mCommand.Parameters.AddWithValue("@offset", offset);

				mReader = mCommand.ExecuteReader();

				// Every row is mapped by LerLinhaDoGrid, the same mapping consulta and
				// consultarCabecalho use.
				while (mReader.Read())
				{
					mLista.Add(LerLinhaDoGrid(mReader));
				}

				mReader.Close();
			}
			catch (NpgsqlException mErro)
			{
				Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consultaPaginada");
			}
			finally
			{
				mConexao.closeConexionPostgreSQL();
			}

			return mLista;
		}

		/// <summary>
		/// Consulta com TODAS as linhas do filtro, sem LIMIT.
		/// </summary>
		public List<GetSetGlobal> consulta(string filtro)
		{
			// Same query as consultaPaginada without LIMIT/OFFSET, so the whole filtered set of
			// the company is loaded into memory at once.
			List<GetSetGlobal> mLista = new List<GetSetGlobal>();

			string query = SELECT_BASE;
			query += (filtro != "") ? WHERE_FILTRO : WHERE_SEM_FILTRO;
			query += ORDER_BY;

			NpgsqlDataReader mReader = null;

			try
			{
				NpgsqlCommand mCommand = new NpgsqlCommand(query)
				{
					Connection = mConexao.getConexionPostgreSQL()
				};

				mCommand.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
				mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

				mReader = mCommand.ExecuteReader();

				while (mReader.Read())
				{
					mLista.Add(LerLinhaDoGrid(mReader));
				}

				mReader.Close();
			}
			catch (NpgsqlException mErro)
			{
				Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consulta");
			}
			finally
			{
				mConexao.closeConexionPostgreSQL();
			}

			return mLista;
		}

		/// <summary>
		/// Lê uma linha produzida por <see cref="SELECT_BASE"/>. Compartilhado entre as
		/// consultas do grid e a do cabeçalho para que mapear coluna nova fique num
		/// lugar só.
		/// </summary>
		private GetSetGlobal LerLinhaDoGrid(NpgsqlDataReader mReader)
		{
			// Expects a reader positioned on a row that carries every column named by SELECT_BASE;
			// GetOrdinal throws when a name is absent, so a column newly read here must also be
			// added to SELECT_BASE, while consultarCabecalho already gets it through orcamento.*.
			GetSetGlobal mItem = new GetSetGlobal();
			// id, revision, client and login use GetInt32 directly, unlike the Ler* helpers, so
			// these four columns must not be NULL in any row read here.
			mItem.id_orcamento = mReader.GetInt32(mReader.GetOrdinal("id_orcamento"));
			mItem.orc_codigo = LerTexto(mReader, "orc_codigo");
			mItem.orc_revisao = mReader.GetInt32(mReader.GetOrdinal("orc_revisao"));
			mItem.orc_fk_id_client = mReader.GetInt32(mReader.GetOrdinal("orc_fk_id_client"));
			mItem.orc_cliente_nome = LerTexto(mReader, "cli_nome");
			mItem.orc_fk_id_login_password = mReader.GetInt32(mReader.GetOrdinal("orc_fk_id_login_password"));
			mItem.orc_vendedor_login = LerTexto(mReader, "lp_login");
			mItem.orc_data_emissao = LerDataOpcional(mReader, "orc_data_emissao");
			mItem.orc_data_validade = LerDataOpcional(mReader, "orc_data_validade");
			mItem.orc_moeda = LerTexto(mReader, "orc_moeda");
			mItem.orc_valor_total = LerDecimal(mReader, "orc_valor_total");
			mItem.orc_situacao = LerTexto(mReader, "orc_situacao");
			mItem.orc_descricao = LerTexto(mReader, "orc_descricao");
			mItem.orc_ativar = LerInteiro(mReader, "orc_ativar");
			mItem.orc_excluir = LerInteiro(mReader, "orc_excluir");

			// Excluído/ativo também nos campos genéricos usados pelas telas de grid.
			mItem.fmaq_excluir = mItem.orc_excluir;
			mItem.fmaq_ativo = mItem.orc_ativar;

			// Acesso do grupo do vendedor, usado pelas proteções.
			mItem.id_area_acesso = LerInteiro(mReader, "lp_fk_id_area_acesso");
			mItem.id_posto_acesso = LerInteiro(mReader, "lp_fk_id_posto_acesso");
			mItem.id_grupo_acesso = LerInteiro(mReader, "lp_fk_id_grupo_acesso");

			return mItem;
		}

		/// <summary>
		/// NULL becomes "", so callers never receive null from text columns read this way.
		/// </summary>
		private string LerTexto(NpgsqlDataReader mReader, string coluna)
		{
			int indice = mReader.GetOrdinal(coluna);
			return mReader.IsDBNull(indice) ? "" : mReader.GetString(indice);
		}

		/// <summary>
		/// NULL becomes 0. GetValue plus Convert.ToInt32 accepts smallint, integer, bigint or
		/// numeric columns; a numeric 2.5 is rounded to even, giving 2, and a value beyond the int
		/// range throws OverflowException.
		/// </summary>
		private int LerInteiro(NpgsqlDataReader mReader, string coluna)
		{
			int indice = mReader.GetOrdinal(coluna);
			return mReader.IsDBNull(indice) ? 0 : Convert.ToInt32(mReader.GetValue(indice));
		}

		/// <summary>
		/// Keeps NULL distinct from 0, for optional foreign keys and counts such as
		/// orc_prazo_entrega_dias.
		/// </summary>
		private int? LerInteiroOpcional(NpgsqlDataReader mReader, string coluna)
		{
			int indice = mReader.GetOrdinal(coluna);
			return mReader.IsDBNull(indice) ? (int?)null : Convert.ToInt32(mReader.GetValue(indice));
		}

		/// <summary>
		/// NULL becomes 0m, so a missing amount reads the same as zero; LerDecimalOpcional is the
		/// variant that keeps the difference.
		/// </summary>
		private decimal LerDecimal(NpgsqlDataReader mReader, string coluna)
		{
			int indice = mReader.GetOrdinal(coluna);
			return mReader.IsDBNull(indice) ? 0m : Convert.ToDecimal(mReader.GetValue(indice));
		}

		/// <summary>
		/// Returns null for NULL, so optional amounts like orc_taxa_cambio can be written back as
		/// NULL by the ValorOuNulo(decimal?) overload.
		/// </summary>
		private decimal? LerDecimalOpcional(NpgsqlDataReader mReader, string coluna)
		{
			int indice = mReader.GetOrdinal(coluna);
			return mReader.IsDBNull(indice) ? (decimal?)null : Convert.ToDecimal(mReader.GetValue(indice));
		}

		/// <summary>
		/// NULL gives null; otherwise the column value is read with GetDateTime.
		/// </summary>
		private DateTime? LerDataOpcional(NpgsqlDataReader mReader, string coluna)
		{
			int indice = mReader.GetOrdinal(coluna);
			return mReader.IsDBNull(indice) ? (DateTime?)null : mReader.GetDateTime(indice);
		}

		/// <summary>
		/// Calcula o próximo número da sequência da empresa, no ano informado, no formato
		/// "n/ano". Usado na ABERTURA da tela, para mostrar ao usuário que número o
		/// orçamento vai receber – e não para gravar, porque entre a abertura e o salvamento
		/// outro usuário pode ter criado o orçamento, conforme já justificado em
		/// AlocarNumeroDoDocumento.
		/// </summary>
		public int ProximoNumeroDoAno(int ano)
		{
			// Starts at 1 so a year without quotes, or a failed query, still offers number 1.
			int proximoNumero = 1;

			string query = @"SELECT COALESCE(MAX(CAST(SPLIT_PART(orc_codigo, '/', 1) AS INTEGER)), 0)
                                FROM orcamento
                                WHERE orc_fk_id_empresa = @idEmpresa
                                  AND orc_codigo ~ '^[0-9]+/[0-9]{4}$'
                                  AND SPLIT_PART(orc_codigo, '/', 2) = @ano";

			try
			{
				NpgsqlCommand mCommand = new NpgsqlCommand(query)
				{
					Connection = mConexao.getConexionPostgreSQL()
				};

				mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
				// The year is sent as invariant-culture text because SPLIT_PART yields text and is
				// compared with it.
				mCommand.Parameters.AddWithValue("@ano", ano.ToString(CultureInfo.InvariantCulture));

				// The regex keeps only codes of the form digits/four digits, so the cast inside
				// MAX never sees text like 'ABC'. Example for ano 2024 with codes 3/2024, 17/2024,
				// 9/2024 and 5/2025: only the first three match, MAX gives 17 and the method
				// returns 18. The prefix is compared as an integer, so 10/2024 ranks above 9/2024,
				// where a text comparison would rank it below.
				object resultado = mCommand.ExecuteScalar();
				if (resultado != null && resultado != DBNull.Value)
				{
					proximoNumero = Convert.ToInt32(resultado) + 1;
				}
			}
			catch (NpgsqlException mErro)
			{
				Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.ProximoNumeroDoAno");
			}
			finally
			{
				mConexao.closeConexionPostgreSQL();
			}

			return proximoNumero;
		}

		/// <summary>
		/// Escolhe número e revisão de um orçamento NOVO, dentro da própria transação e
		/// depois de a trava ser tomada – por isso aqui, e não na tela.
		///
		/// O consecutivo é por empresa e por ano e as revisões ficam associadas ao código
		/// que as une.
		///
		/// A trava consultiva da transação evita que dois usuários calculem o mesmo
		/// "próximo número" antes de um dos dois gravar. Todo caminho que gerar
		/// número/revisão precisa tomar a mesma trava.
		/// </summary>
		private void AlocarNumeroDoDocumento(NpgsqlConnection conexao, NpgsqlTransaction transacao, GetSetGlobal item)
		{
			// Must run on the transaction that will also insert the header: pg_advisory_xact_lock
			// holds the lock until that transaction commits or rolls back, so a second save for
			// the same company blocks at this statement and, once it continues, its MAX query sees
			// the row the first save committed. Saves of different companies use a different
			// second key and do not wait for each other. item.orc_codigo and item.orc_revisao are
			// overwritten on the caller's object.
			int idEmpresa = gv.GlobalVariables.id_empresaUsuarioLogado;

			using (NpgsqlCommand mTrava = new NpgsqlCommand("SELECT pg_advisory_xact_lock(@classe, @idEmpresa)", conexao, transacao))
			{
				mTrava.Parameters.AddWithValue("@classe", CHAVE_TRAVA_NUMERACAO);
				mTrava.Parameters.AddWithValue("@idEmpresa", idEmpresa);
				mTrava.ExecuteNonQuery();
			}

			// Revisão: mesmo código, próxima revisão acima da maior existente.
			if (item.orc_fk_id_orcamento.HasValue && !string.IsNullOrWhiteSpace(item.orc_codigo))
			{
				using (NpgsqlCommand mRevisao = new NpgsqlCommand(
					@"SELECT COALESCE(MAX(orc_revisao), 0) + 1
                        FROM orcamento
                       WHERE orc_fk_id_empresa = @idEmpresa
                         AND orc_codigo = @codigo
                         AND orc_excluir = 0", conexao, transacao))
				{
					mRevisao.Parameters.AddWithValue("@idEmpresa", idEmpresa);
					mRevisao.Parameters.AddWithValue("@codigo", item.orc_codigo);
					item.orc_revisao = Convert.ToInt32(mRevisao.ExecuteScalar());
				}
				// Returns before the numbering query, so the code is kept as supplied.
				return;
			}

			// Orçamento novo: próximo número da SEQUÊNCIA DO ANO. A parte antes da "/" tem
			// um registro por ano e por empresa, e é esse número que desenha o código.
			int anoAtual = System.DateTime.Now.Year;

			using (NpgsqlCommand mNumero = new NpgsqlCommand(
				@"SELECT COALESCE(MAX(CAST(SPLIT_PART(orc_codigo, '/', 1) AS INTEGER)), 0) + 1
                    FROM orcamento
                   WHERE orc_fk_id_empresa = @idEmpresa
                     AND orc_codigo ~ '^[0-9]+/[0-9]{4}$'
                     AND SPLIT_PART(orc_codigo, '/', 2) = @ano", conexao, transacao))
			{
				mNumero.Parameters.AddWithValue("@idEmpresa", idEmpresa);
				mNumero.Parameters.AddWithValue("@ano", anoAtual.ToString(CultureInfo.InvariantCulture));

				// Same query as ProximoNumeroDoAno with the +1 done in SQL, and COALESCE gives 1
				// for the first quote of a year. With 17/2024 as the highest code of 2024, the new
				// quote becomes 18/2024 revision 1; once the clock reaches the next year,
				// numbering restarts at 1/2025.
				int numero = Convert.ToInt32(mNumero.ExecuteScalar());
				item.orc_codigo = numero.ToString(CultureInfo.InvariantCulture) + "/" + anoAtual.ToString(CultureInfo.InvariantCulture);
				item.orc_revisao = 1;
			}
		}

        #region DETAIL – cabeçalho e itens

        /// <summary>
        /// Lê o cabeçalho de um orçamento pelo id, com todas as colunas que a tela precisa.
        /// Joins com client e login_password trazem os rótulos legíveis.
        /// </summary>
        public GetSetGlobal consultarCabecalho(int idOrcamento)
        {
            // Returns null when the id does not exist in the logged company or the query fails.
            GetSetGlobal mItem = null;

            // orcamento.* brings every header column, including those outside SELECT_BASE, and the
            // join columns complete what LerLinhaDoGrid expects by name, so one row serves both
            // the grid mapping and the extra fields read below.
            string query =
                @"SELECT
                                  orcamento.*,
                                  client.cli_nome,
                                  login_password.lp_login,
                                  login_password.lp_fk_id_area_acesso,
                                  login_password.lp_fk_id_posto_acesso,
                                  login_password.lp_fk_id_grupo_acesso
                                FROM orcamento
                                  INNER JOIN client ON orcamento.orc_fk_id_client = client.cli_id_client
                                  INNER JOIN login_password ON orcamento.orc_fk_id_login_password = login_password.id_login_password
                                WHERE orcamento.id_orcamento = @id";

            // The company condition is appended so a quote id from another company yields no row.
            query += " AND orcamento.orc_fk_id_empresa = @idEmpresaLogada";

            NpgsqlDataReader mReader = null;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };

                mCommand.Parameters.AddWithValue("@id", idOrcamento);
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                mReader = mCommand.ExecuteReader();

                if (mReader.Read())
                {
                    // LerLinhaDoGrid fills the grid fields first; the extra header fields are then
                    // read from the same row by column name.
                    mItem = LerLinhaDoGrid(mReader);
                    mItem.orc_referencia_cliente        = LerTexto(mReader, "orc_referencia_cliente");
                    mItem.orc_contato_nome              = LerTexto(mReader, "orc_contato_nome");
                    mItem.orc_contato_email             = LerTexto(mReader, "orc_contato_email");
                    mItem.orc_contato_telefone          = LerTexto(mReader, "orc_contato_telefone");
                    mItem.orc_data_envio                = LerDataOpcional(mReader, "orc_data_envio");
                    mItem.orc_data_resposta_cliente     = LerDataOpcional(mReader, "orc_data_resposta_cliente");
                    mItem.orc_taxa_cambio               = LerDecimalOpcional(mReader, "orc_taxa_cambio");
                    mItem.orc_condicao_pagamento        = LerTexto(mReader, "orc_condicao_pagamento");
                    mItem.orc_incoterm                  = LerTexto(mReader, "orc_incoterm");
                    mItem.orc_prazo_entrega_dias        = LerInteiroOpcional(mReader, "orc_prazo_entrega_dias");
                    mItem.orc_local_entrega             = LerTexto(mReader, "orc_local_entrega");
                    mItem.orc_garantia                  = LerTexto(mReader, "orc_garantia");
                    mItem.orc_subtotal                  = LerDecimal(mReader, "orc_subtotal");
                    mItem.orc_desconto                  = LerDecimal(mReader, "orc_desconto");
                    mItem.orc_desconto_marcado          = LerInteiro(mReader, "orc_desconto_marcado");
                    mItem.orc_impostos                  = LerDecimal(mReader, "orc_impostos");
                    mItem.orc_frete                     = LerDecimal(mReader, "orc_frete");
                    mItem.orc_custo_estimado            = LerDecimalOpcional(mReader, "orc_custo_estimado");
                    mItem.orc_margem_percentual         = LerDecimalOpcional(mReader, "orc_margem_percentual");
                    mItem.orc_margem_marcada            = LerInteiro(mReader, "orc_margem_marcada");
                    mItem.orc_probabilidade_fechamento  = LerInteiroOpcional(mReader, "orc_probabilidade_fechamento");
                    mItem.orc_motivo_perda              = LerTexto(mReader, "orc_motivo_perda");
                    mItem.orc_concorrente_vencedor      = LerTexto(mReader, "orc_concorrente_vencedor");
                    mItem.orc_valor_final_negociado     = LerDecimalOpcional(mReader, "orc_valor_final_negociado");
                    mItem.orc_comentario                = LerTexto(mReader, "orc_comentario");
                    mItem.orc_referencia                = LerTexto(mReader, "orc_referencia");
                    mItem.orc_fk_id_moeda               = LerInteiroOpcional(mReader, "orc_fk_id_moeda");
                    mItem.orc_fk_id_incoterm            = LerInteiroOpcional(mReader, "orc_fk_id_incoterm");
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consultarCabecalho");
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }

            return mItem;
        }

        /// <summary>
        /// Lê os itens de um orçamento. O produto vem da tabela codigo_produto, identificado por
        /// ori_fk_id_codigo_produto; o código vem do join. A descrição gravada no item (ori_descricao)
        /// é a snapshot congelada no momento da escolha.
        /// </summary>
        public List<GetSetGlobal> consultarItens(int idOrcamento)
        {
            // Reads the live items of one quote in the logged company in display order, ori_ordem
            // first with the item id breaking ties. Both joins are LEFT JOINs, so an item without
            // a product or unit still appears, with the joined text read as "" through LerTexto.
            List<GetSetGlobal> mLista = new List<GetSetGlobal>();

            string query =
                @"SELECT
                                  orcamento_item.id_orcamento_item,
                                  orcamento_item.ori_fk_id_orcamento,
                                  orcamento_item.ori_fk_id_codigo_produto,
                                  codigo_produto.cp_codigo_produto_1,
                                  orcamento_item.ori_ordem,
                                  orcamento_item.ori_descricao,
                                  orcamento_item.ori_referencia_cliente,
                                  orcamento_item.ori_quantidade,
                                  orcamento_item.ori_medida_unitaria,
                                  orcamento_item.ori_unidade,
                                  orcamento_item.ori_fk_id_unidade,
                                  unidade.uni_simbolo,
                                  orcamento_item.ori_preco_unitario,
                                  orcamento_item.ori_desconto_percentual,
                                  orcamento_item.ori_desconto_marcado,
                                  orcamento_item.ori_preco_total,
                                  orcamento_item.ori_prazo_fabricacao_dias,
                                  orcamento_item.ori_fk_id_mat_interno,
                                  orcamento_item.ori_material_descricao,
                                  orcamento_item.ori_revisao,
                                  orcamento_item.ori_nome_arquivo,
                                  orcamento_item.ori_tamanho_arquivo_mb,
                                  orcamento_item.ori_nome_remoto,
                                  orcamento_item.ori_anexo_estado,
                                  orcamento_item.ori_anexo_hash,
                                  orcamento_item.ori_data_armazenamento,
                                  orcamento_item.ori_data_remocao_remoto
                                FROM orcamento_item
                                  LEFT JOIN codigo_produto ON orcamento_item.ori_fk_id_codigo_produto = codigo_produto.cp_id_codigo_produto
                                  LEFT JOIN unidade ON orcamento_item.ori_fk_id_unidade = unidade.id_unidade
                                WHERE orcamento_item.ori_fk_id_orcamento = @idOrcamento
                                  AND orcamento_item.ori_excluir = 0
                                  AND orcamento_item.ori_fk_id_company = @idEmpresaLogada
                                ORDER BY orcamento_item.ori_ordem, orcamento_item.id_orcamento_item";

            NpgsqlDataReader mReader = null;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };

                mCommand.Parameters.AddWithValue("@idOrcamento", idOrcamento);
                mCommand.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);

                mReader = mCommand.ExecuteReader();

                while (mReader.Read())
                {
                    GetSetGlobal mItem = new GetSetGlobal();
                    mItem.id_orcamento_item              = mReader.GetInt32(mReader.GetOrdinal("id_orcamento_item"));
                    mItem.ori_fk_id_orcamento            = mReader.GetInt32(mReader.GetOrdinal("ori_fk_id_orcamento"));
                    mItem.ori_fk_id_codigo_produto       = LerInteiroOpcional(mReader, "ori_fk_id_codigo_produto");
                    // Código vem de codigo_produto.
                    mItem.ori_codigo_produto             = LerTexto(mReader, "cp_codigo_produto_1");
                    mItem.ori_ordem                      = LerInteiro(mReader, "ori_ordem");
                    mItem.ori_descricao                  = LerTexto(mReader, "ori_descricao");
                    mItem.ori_referencia_cliente         = LerTexto(mReader, "ori_referencia_cliente");
                    mItem.ori_quantidade                 = LerDecimal(mReader, "ori_quantidade");
                    mItem.ori_medida_unitaria            = LerDecimalOpcional(mReader, "ori_medida_unitaria");
                    mItem.ori_fk_id_unidade              = LerInteiroOpcional(mReader, "ori_fk_id_unidade");
                    // The unit shown depends on ori_fk_id_unidade: when set, the symbol comes from
                    // the unidade row, or "" if no such row joins; when NULL, the free text stored
                    // in ori_unidade is used. GravarItens writes the matching shape, storing NULL
                    // in ori_unidade whenever a unit id is present.
                    mItem.ori_unidade                    = mItem.ori_fk_id_unidade.HasValue ? LerTexto(mReader, "uni_simbolo") : LerTexto(mReader, "ori_unidade");
                    mItem.ori_preco_unitario             = LerDecimal(mReader, "ori_preco_unitario");
                    mItem.ori_desconto_percentual        = LerDecimal(mReader, "ori_desconto_percentual");
                    mItem.ori_desconto_marcado           = LerInteiro(mReader, "ori_desconto_marcado");
                    mItem.ori_preco_total                = LerDecimal(mReader, "ori_preco_total");
                    mItem.ori_prazo_fabricacao_dias      = LerInteiroOpcional(mReader, "ori_prazo_fabricacao_dias");
                    mItem.ori_fk_id_mat_interno          = LerInteiroOpcional(mReader, "ori_fk_id_mat_interno");
                    mItem.ori_material_descricao         = LerTexto(mReader, "ori_material_descricao");
                    mItem.ori_revisao                    = LerTexto(mReader, "ori_revisao");
                    mItem.ori_nome_arquivo               = LerTexto(mReader, "ori_nome_arquivo");
                    mItem.ori_tamanho_arquivo_mb         = LerDecimalOpcional(mReader, "ori_tamanho_arquivo_mb");
                    mItem.ori_nome_remoto                = LerTexto(mReader, "ori_nome_remoto");
                    mItem.ori_anexo_estado               = LerTexto(mReader, "ori_anexo_estado");
                    mItem.ori_anexo_hash                 = LerTexto(mReader, "ori_anexo_hash");
                    mItem.ori_data_armazenamento         = LerDataOpcional(mReader, "ori_data_armazenamento");
                    mItem.ori_data_remocao_remoto        = LerDataOpcional(mReader, "ori_data_remocao_remoto");
                    mLista.Add(mItem);
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consultarItens");
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }

            return mLista;
        }

        #endregion

        #region CRUD – inclusão, alteração e itens

        /// <summary>
        /// Grava um orçamento NOVO com todos os itens, numa única transação.
        /// </summary>
        public int agregar(GetSetGlobal item, List<GetSetGlobal> itens)
        {
            // Steps in order: get the connection, begin the transaction, allocate number and
            // revision under the lock, insert the header and take its id from RETURNING, insert
            // the items, commit. Returns the new id, or 0 when any exception occurs, in which case
            // the header, the items and the lock are all rolled back.
            int idOrcamento = 0;

            NpgsqlTransaction mTransacao = null;
            NpgsqlConnection  conexao    = mConexao.getConexionPostgreSQL();

            try
            {
                // The transaction has to start before AlocarNumeroDoDocumento: outside a
                // transaction the advisory lock would last only for its own statement and would no
                // longer cover the numbering query and the insert.
                mTransacao = conexao.BeginTransaction();

                // Dentro da transação e depois da trava: só aqui o número do documento e a
                // revisão sobem até estes campos. Ver AlocarNumeroDoDocumento.
                AlocarNumeroDoDocumento(conexao, mTransacao, item);

                // orc_ativar and orc_excluir are written as the literals 1 and 0, so a new quote
                // starts active and not excluded whatever the item object holds.
                string insertCabecalho =
                    @"INSERT INTO orcamento (
                                    orc_codigo, orc_revisao, orc_fk_id_client, orc_fk_id_login_password,
                                    orc_referencia_cliente, orc_contato_nome, orc_contato_email, orc_contato_telefone,
                                    orc_data_emissao, orc_data_validade, orc_data_envio, orc_data_resposta_cliente,
                                    orc_moeda, orc_taxa_cambio, orc_condicao_pagamento, orc_incoterm,
                                    orc_prazo_entrega_dias, orc_local_entrega, orc_garantia,
                                    orc_subtotal, orc_desconto, orc_desconto_marcado,
                                    orc_impostos, orc_frete, orc_valor_total,
                                    orc_custo_estimado, orc_margem_percentual, orc_margem_marcada,
                                    orc_situacao, orc_probabilidade_fechamento, orc_motivo_perda,
                                    orc_concorrente_vencedor, orc_valor_final_negociado, orc_comentario,
                                    orc_fk_id_empresa, orc_ativar, orc_excluir,
                                    orc_referencia, orc_fk_id_moeda, orc_fk_id_incoterm,
                                    orc_descricao,
                                    orc_fk_id_orcamento)
                                  VALUES (
                                    @orc_codigo, @orc_revisao, @orc_fk_id_client, @orc_fk_id_login_password,
                                    @orc_referencia_cliente, @orc_contato_nome, @orc_contato_email, @orc_contato_telefone,
                                    @orc_data_emissao, @orc_data_validade, @orc_data_envio, @orc_data_resposta_cliente,
                                    @orc_moeda, @orc_taxa_cambio, @orc_condicao_pagamento, @orc_incoterm,
                                    @orc_prazo_entrega_dias, @orc_local_entrega, @orc_garantia,
                                    @orc_subtotal, @orc_desconto, @orc_desconto_marcado,
                                    @orc_impostos, @orc_frete, @orc_valor_total,
                                    @orc_custo_estimado, @orc_margem_percentual, @orc_margem_marcada,
                                    @orc_situacao, @orc_probabilidade_fechamento, @orc_motivo_perda,
                                    @orc_concorrente_vencedor, @orc_valor_final_negociado, @orc_comentario,
                                    @orc_fk_id_empresa, 1, 0,
                                    @orc_referencia, @orc_fk_id_moeda, @orc_fk_id_incoterm,
                                    @orc_descricao,
                                    @orc_fk_id_orcamento)
                                  RETURNING id_orcamento";

                using (NpgsqlCommand mCommand = new NpgsqlCommand(insertCabecalho, conexao, mTransacao))
                {
                    PreencherParametrosCabecalho(mCommand, item);
                    // orc_fk_id_orcamento is added here and not in PreencherParametrosCabecalho
                    // because only the insert sets it; a null value, meaning no source quote, is
                    // stored as NULL.
                    mCommand.Parameters.AddWithValue("@orc_fk_id_orcamento", ValorOuNulo(item.orc_fk_id_orcamento));

                    idOrcamento = Convert.ToInt32(mCommand.ExecuteScalar());
                }

                // inclusao is true, so GravarItens deletes nothing and clears attachment data of
                // items that already carry an item id.
                GravarItens(conexao, mTransacao, idOrcamento, itens, true);

                mTransacao.Commit();
            }
            catch (Exception mErro)
            {
                if (mTransacao != null)
                {
                    // item.orc_codigo and orc_revisao keep the values AlocarNumeroDoDocumento set
                    // before the failure, even though nothing was stored.
                    mTransacao.Rollback();
                }
                idOrcamento = 0;
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.agregar");
            }
            finally
            {
                if (mTransacao != null)
                {
                    // Disposed in finally whether the save committed or rolled back, before the
                    // connection is closed.
                    mTransacao.Dispose();
                }
                mConexao.closeConexionPostgreSQL();
            }

            return idOrcamento;
        }

        /// <summary>
        /// Altera o cabeçalho e regrava todos os itens (exclui os anteriores e insere os atuais).
        /// Requer transação (UPDATE + DELETE + INSERT).
        /// </summary>
        public bool alterar(GetSetGlobal item, List<GetSetGlobal> itens)
        {
            // Updates the header of a quote of the logged company and replaces its items in one
            // transaction. orc_codigo and orc_revisao are written as the item carries them; no
            // number is allocated here and no advisory lock is taken. Returns false when the id is
            // not found in this company or on any exception.
            bool alterado = false;

            NpgsqlTransaction mTransacao = null;
            NpgsqlConnection  conexao    = mConexao.getConexionPostgreSQL();

            try
            {
                mTransacao = conexao.BeginTransaction();

                string updateCabecalho =
                    @"UPDATE orcamento SET
                                    orc_codigo = @orc_codigo,
                                    orc_revisao = @orc_revisao,
                                    orc_fk_id_client = @orc_fk_id_client,
                                    orc_fk_id_login_password = @orc_fk_id_login_password,
                                    orc_referencia_cliente = @orc_referencia_cliente,
                                    orc_contato_nome = @orc_contato_nome,
                                    orc_contato_email = @orc_contato_email,
                                    orc_contato_telefone = @orc_contato_telefone,
                                    orc_data_emissao = @orc_data_emissao,
                                    orc_data_validade = @orc_data_validade,
                                    orc_data_envio = @orc_data_envio,
                                    orc_data_resposta_cliente = @orc_data_resposta_cliente,
                                    orc_moeda = @orc_moeda,
                                    orc_taxa_cambio = @orc_taxa_cambio,
                                    orc_condicao_pagamento = @orc_condicao_pagamento,
                                    orc_incoterm = @orc_incoterm,
                                    orc_prazo_entrega_dias = @orc_prazo_entrega_dias,
                                    orc_local_entrega = @orc_local_entrega,
                                    orc_garantia = @orc_garantia,
                                    orc_subtotal = @orc_subtotal,
                                    orc_desconto = @orc_desconto,
                                    orc_desconto_marcado = @orc_desconto_marcado,
                                    orc_impostos = @orc_impostos,
                                    orc_frete = @orc_frete,
                                    orc_valor_total = @orc_valor_total,
                                    orc_custo_estimado = @orc_custo_estimado,
                                    orc_margem_percentual = @orc_margem_percentual,
                                    orc_margem_marcada = @orc_margem_marcada,
                                    orc_situacao = @orc_situacao,
                                    orc_probabilidade_fechamento = @orc_probabilidade_fechamento,
                                    orc_motivo_perda = @orc_motivo_perda,
                                    orc_concorrente_vencedor = @orc_concorrente_vencedor,
                                    orc_valor_final_negociado = @orc_valor_final_negociado,
                                    orc_comentario = @orc_comentario,
                                    orc_referencia = @orc_referencia,
                                    orc_descricao = @orc_descricao,
                                    orc_fk_id_moeda = @orc_fk_id_moeda,
                                    orc_fk_id_incoterm = @orc_fk_id_incoterm
                                  WHERE id_orcamento = @id_orcamento
                                    AND orc_fk_id_empresa = @orc_fk_id_empresa";

                using (NpgsqlCommand mCommand = new NpgsqlCommand(updateCabecalho, conexao, mTransacao))
                {
                    PreencherParametrosCabecalho(mCommand, item);
                    mCommand.Parameters.AddWithValue("@id_orcamento", item.id_orcamento);

                    // The WHERE clause includes @orc_fk_id_empresa from
                    // PreencherParametrosCabecalho, so an id belonging to another company matches
                    // no row and gives 0.
                    alterado = mCommand.ExecuteNonQuery() > 0;
                }

                // Items are replaced only when the header matched; otherwise the empty transaction
                // is committed and false is returned without touching orcamento_item.
                if (alterado)
                {
                    GravarItens(conexao, mTransacao, item.id_orcamento, itens, false);
                }

                mTransacao.Commit();
            }
            catch (Exception mErro)
            {
                if (mTransacao != null)
                {
                    mTransacao.Rollback();
                }
                alterado = false;
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.alterar");
            }
            finally
            {
                if (mTransacao != null)
                {
                    mTransacao.Dispose();
                }
                mConexao.closeConexionPostgreSQL();
            }

            return alterado;
        }

        /// <summary>Parâmetros comuns à inclusão e à alteração do cabeçalho (exceto o id).</summary>
        private void PreencherParametrosCabecalho(NpgsqlCommand mCommand, GetSetGlobal item)
        {
            // orc_codigo goes through ?? "" instead of ValorOuNulo, so a null code is stored as
            // empty text rather than NULL.
            mCommand.Parameters.AddWithValue("@orc_codigo", item.orc_codigo ?? "");
            mCommand.Parameters.AddWithValue("@orc_revisao", item.orc_revisao);
            mCommand.Parameters.AddWithValue("@orc_fk_id_client", item.orc_fk_id_client);
            mCommand.Parameters.AddWithValue("@orc_fk_id_login_password", item.orc_fk_id_login_password);
            mCommand.Parameters.AddWithValue("@orc_referencia_cliente", ValorOuNulo(item.orc_referencia_cliente));
            mCommand.Parameters.AddWithValue("@orc_contato_nome", ValorOuNulo(item.orc_contato_nome));
            mCommand.Parameters.AddWithValue("@orc_contato_email", ValorOuNulo(item.orc_contato_email));
            mCommand.Parameters.AddWithValue("@orc_contato_telefone", ValorOuNulo(item.orc_contato_telefone));
            mCommand.Parameters.AddWithValue("@orc_data_emissao", ValorOuNulo(item.orc_data_emissao));
            mCommand.Parameters.AddWithValue("@orc_data_validade", ValorOuNulo(item.orc_data_validade));
            mCommand.Parameters.AddWithValue("@orc_data_envio", ValorOuNulo(item.orc_data_envio));
            mCommand.Parameters.AddWithValue("@orc_data_resposta_cliente", ValorOuNulo(item.orc_data_resposta_cliente));
            mCommand.Parameters.AddWithValue("@orc_moeda", ValorOuNulo(item.orc_moeda));
            mCommand.Parameters.AddWithValue("@orc_taxa_cambio", ValorOuNulo(item.orc_taxa_cambio));
            mCommand.Parameters.AddWithValue("@orc_condicao_pagamento", ValorOuNulo(item.orc_condicao_pagamento));
            mCommand.Parameters.AddWithValue("@orc_incoterm", ValorOuNulo(item.orc_incoterm));
            mCommand.Parameters.AddWithValue("@orc_prazo_entrega_dias", ValorOuNulo(item.orc_prazo_entrega_dias));
            mCommand.Parameters.AddWithValue("@orc_local_entrega", ValorOuNulo(item.orc_local_entrega));
            mCommand.Parameters.AddWithValue("@orc_garantia", ValorOuNulo(item.orc_garantia));
            // Amounts and the two marked flags are non-nullable values sent as they are, so 0 is
            // stored as 0, not NULL.
            mCommand.Parameters.AddWithValue("@orc_subtotal", item.orc_subtotal);
            mCommand.Parameters.AddWithValue("@orc_desconto", item.orc_desconto);
            mCommand.Parameters.AddWithValue("@orc_desconto_marcado", item.orc_desconto_marcado);
            mCommand.Parameters.AddWithValue("@orc_impostos", item.orc_impostos);
            mCommand.Parameters.AddWithValue("@orc_frete", item.orc_frete);
            mCommand.Parameters.AddWithValue("@orc_valor_total", item.orc_valor_total);
            mCommand.Parameters.AddWithValue("@orc_custo_estimado", ValorOuNulo(item.orc_custo_estimado));
            mCommand.Parameters.AddWithValue("@orc_margem_percentual", ValorOuNulo(item.orc_margem_percentual));
            mCommand.Parameters.AddWithValue("@orc_margem_marcada", item.orc_margem_marcada);
            // ?? applies only to null: a null situation is stored as RASCUNHO, while "" is stored
            // as empty text.
            mCommand.Parameters.AddWithValue("@orc_situacao", item.orc_situacao ?? "RASCUNHO");
            mCommand.Parameters.AddWithValue("@orc_probabilidade_fechamento", ValorOuNulo(item.orc_probabilidade_fechamento));
            mCommand.Parameters.AddWithValue("@orc_motivo_perda", ValorOuNulo(item.orc_motivo_perda));
            mCommand.Parameters.AddWithValue("@orc_concorrente_vencedor", ValorOuNulo(item.orc_concorrente_vencedor));
            mCommand.Parameters.AddWithValue("@orc_valor_final_negociado", ValorOuNulo(item.orc_valor_final_negociado));
            mCommand.Parameters.AddWithValue("@orc_comentario", ValorOuNulo(item.orc_comentario));
            // The company always comes from the logged user, never from the item, which keeps
            // inserts in the current company and limits the UPDATE in alterar to it.
            mCommand.Parameters.AddWithValue("@orc_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
            mCommand.Parameters.AddWithValue("@orc_referencia", ValorOuNulo(item.orc_referencia));
            mCommand.Parameters.AddWithValue("@orc_descricao", ValorOuNulo(item.orc_descricao));
            mCommand.Parameters.AddWithValue("@orc_fk_id_moeda", ValorOuNulo(item.orc_fk_id_moeda));
            mCommand.Parameters.AddWithValue("@orc_fk_id_incoterm", ValorOuNulo(item.orc_fk_id_incoterm));
        }

        /// <summary>Converte texto vazio ou nulo em DBNull, para gravar NULL em vez de string vazia.</summary>
        private object ValorOuNulo(string valor)
        {
            // Whitespace-only text also becomes NULL: "   " is stored as NULL, while " abc " is
            // stored untrimmed.
            return string.IsNullOrWhiteSpace(valor) ? (object)DBNull.Value : valor;
        }

        /// <summary>
        /// The overload is chosen by the static type of the argument; for this and the next two
        /// nullable overloads a missing value becomes DBNull and a present one is boxed as its
        /// underlying type.
        /// </summary>
        private object ValorOuNulo(DateTime? valor)
        {
            return valor.HasValue ? (object)valor.Value : DBNull.Value;
        }

        private object ValorOuNulo(decimal? valor)
        {
            return valor.HasValue ? (object)valor.Value : DBNull.Value;
        }

        private object ValorOuNulo(int? valor)
        {
            return valor.HasValue ? (object)valor.Value : DBNull.Value;
        }

        /// <summary>
        /// Regrava os itens de um orçamento. Exclui os itens anteriores (somente em alteração) e insere os atuais.
        /// Todos os valores enviados são parâmetros tipados – nada vira concatenação.
        /// </summary>
        private void GravarItens(NpgsqlConnection conexao, NpgsqlTransaction transacao, int idOrcamento, List<GetSetGlobal> itens, bool inclusao)
        {
            // A non-positive id means no header was saved, so nothing is deleted or inserted.
            if (idOrcamento <= 0)
            {
                return;
            }

            if (!inclusao)
            {
                // In an edit every existing item row of the quote in this company is deleted
                // first, including rows with ori_excluir = 1, and the list passed in is inserted
                // afresh.
                using (NpgsqlCommand mDelete = new NpgsqlCommand("DELETE FROM orcamento_item WHERE ori_fk_id_orcamento = @idOrcamento AND ori_fk_id_company = @idEmpresaLogada", conexao, transacao))
                {
                    mDelete.Parameters.AddWithValue("@idOrcamento", idOrcamento);
                    mDelete.Parameters.AddWithValue("@idEmpresaLogada", gv.GlobalVariables.id_empresaUsuarioLogado);
                    mDelete.ExecuteNonQuery();
                }
            }

            // A null list in an edit leaves the quote with no items, since the delete has already
            // run; an empty list has the same effect.
            if (itens == null)
            {
                return;
            }

            string insertItem =
                @"INSERT INTO orcamento_item (
                                ori_fk_id_orcamento, ori_fk_id_codigo_produto, ori_ordem,
                                ori_descricao, ori_referencia_cliente, ori_quantidade,
                                ori_medida_unitaria, ori_unidade, ori_fk_id_unidade,
                                ori_preco_unitario, ori_desconto_percentual, ori_desconto_marcado,
                                ori_preco_total,
                                ori_prazo_fabricacao_dias, ori_ativar, ori_excluir,
                                ori_fk_id_mat_interno, ori_material_descricao, ori_revisao,
                                ori_nome_arquivo, ori_tamanho_arquivo_mb, ori_nome_remoto,
                                ori_anexo_estado, ori_anexo_hash, ori_data_armazenamento,
                                ori_data_remocao_remoto)
                              VALUES (
                                @ori_fk_id_orcamento, @ori_fk_id_codigo_produto, @ori_ordem,
                                @ori_descricao, @ori_referencia_cliente, @ori_quantidade,
                                @ori_medida_unitaria, @ori_unidade, @ori_fk_id_unidade,
                                @ori_preco_unitario, @ori_desconto_percentual, @ori_desconto_marcado,
                                @ori_preco_total,
                                @ori_prazo_fabricacao_dias, 1, 0,
                                @ori_fk_id_mat_interno, @ori_material_descricao, @ori_revisao,
                                @ori_nome_arquivo, @ori_tamanho_arquivo_mb, @ori_nome_remoto,
                                @ori_anexo_estado, @ori_anexo_hash, @ori_data_armazenamento,
                                @ori_data_remocao_remoto)";

            // Items are inserted in list order, each with its own command on the same transaction,
            // so one failing insert rolls back the whole save in the caller.
            for (int i = 0; i < itens.Count; i++)
            {
                GetSetGlobal mItem = itens[i];

                // Item vindo de outro orçamento numa inclusão: o anexo remoto não é
                // compartilhado com a cópia, então os dados do anexo são limpos.
                if (inclusao && mItem.id_orcamento_item > 0 && !string.IsNullOrEmpty(mItem.ori_nome_remoto))
                {
                    mItem.ori_nome_arquivo = null;
                    mItem.ori_tamanho_arquivo_mb = null;
                    mItem.ori_nome_remoto = null;
                    mItem.ori_anexo_estado = null;
                    mItem.ori_anexo_hash = null;
                    mItem.ori_data_armazenamento = null;
                    mItem.ori_data_remocao_remoto = null;
                }

                using (NpgsqlCommand mCommand = new NpgsqlCommand(insertItem, conexao, transacao))
                {
                    mCommand.Parameters.AddWithValue("@ori_fk_id_orcamento", idOrcamento);
                    mCommand.Parameters.AddWithValue("@ori_fk_id_codigo_produto", ValorOuNulo(mItem.ori_fk_id_codigo_produto));
                    // ori_ordem is renumbered from the list position, ignoring mItem.ori_ordem:
                    // three items are stored as 1, 2 and 3, the order consultarItens returns them
                    // in.
                    mCommand.Parameters.AddWithValue("@ori_ordem", i + 1);
                    mCommand.Parameters.AddWithValue("@ori_descricao", ValorOuNulo(mItem.ori_descricao));
                    mCommand.Parameters.AddWithValue("@ori_referencia_cliente", ValorOuNulo(mItem.ori_referencia_cliente));
                    mCommand.Parameters.AddWithValue("@ori_quantidade", mItem.ori_quantidade);
                    mCommand.Parameters.AddWithValue("@ori_medida_unitaria", ValorOuNulo(mItem.ori_medida_unitaria));
                    // When a unit id is set the free-text unit is stored as NULL, matching how
                    // consultarItens chooses between uni_simbolo and ori_unidade.
                    mCommand.Parameters.AddWithValue("@ori_unidade", mItem.ori_fk_id_unidade.HasValue ? DBNull.Value : (object)ValorOuNulo(mItem.ori_unidade));
                    mCommand.Parameters.AddWithValue("@ori_fk_id_unidade", ValorOuNulo(mItem.ori_fk_id_unidade));
                    mCommand.Parameters.AddWithValue("@ori_preco_unitario", mItem.ori_preco_unitario);
                    mCommand.Parameters.AddWithValue("@ori_desconto_percentual", mItem.ori_desconto_percentual);
                    mCommand.Parameters.AddWithValue("@ori_desconto_marcado", mItem.ori_desconto_marcado);
                    mCommand.Parameters.AddWithValue("@ori_preco_total", mItem.ori_preco_total);
                    mCommand.Parameters.AddWithValue("@ori_prazo_fabricacao_dias", ValorOuNulo(mItem.ori_prazo_fabricacao_dias));
                    mCommand.Parameters.AddWithValue("@ori_fk_id_mat_interno", ValorOuNulo(mItem.ori_fk_id_mat_interno));
                    mCommand.Parameters.AddWithValue("@ori_material_descricao", ValorOuNulo(mItem.ori_material_descricao));
                    mCommand.Parameters.AddWithValue("@ori_revisao", ValorOuNulo(mItem.ori_revisao));
                    mCommand.Parameters.AddWithValue("@ori_nome_arquivo", ValorOuNulo(mItem.ori_nome_arquivo));
                    mCommand.Parameters.AddWithValue("@ori_tamanho_arquivo_mb", ValorOuNulo(mItem.ori_tamanho_arquivo_mb));
                    mCommand.Parameters.AddWithValue("@ori_nome_remoto", ValorOuNulo(mItem.ori_nome_remoto));
                    mCommand.Parameters.AddWithValue("@ori_anexo_estado", ValorOuNulo(mItem.ori_anexo_estado));
                    mCommand.Parameters.AddWithValue("@ori_anexo_hash", ValorOuNulo(mItem.ori_anexo_hash));
                    mCommand.Parameters.AddWithValue("@ori_data_armazenamento", ValorOuNulo(mItem.ori_data_armazenamento));
                    mCommand.Parameters.AddWithValue("@ori_data_remocao_remoto", ValorOuNulo(mItem.ori_data_remocao_remoto));
                    mCommand.ExecuteNonQuery();
                }
            }
        }

        #endregion

        #region Cota de armazenamento FTP da empresa

        /// <summary>
        /// E-mail do vendedor, lido do cadastro pessoa. Vazio quando o login não tem pessoa
        /// ou o id não é válido.
        /// </summary>
        public string consultarEmailDoVendedor(int idLoginPassword)
        {
            // Returns "" for ids of 0 or below without querying. The lookup filters by login only,
            // with no company condition, and LIMIT 1 without ORDER BY takes one matching pessoa
            // row.
            string email = "";

            if (idLoginPassword <= 0)
            {
                return email;
            }
            string query = @"SELECT pessoa.pessoa_email
                                FROM pessoa
                                WHERE pessoa.fk_pessoa_id_login_password = @idLogin
                                LIMIT 1";

            NpgsqlDataReader mReader = null;

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@idLogin", idLoginPassword);

                mReader = mCommand.ExecuteReader();
                if (mReader.Read())
                {
                    email = LerTexto(mReader, "pessoa_email");
                }
                mReader.Close();
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.consultarEmailDoVendedor");
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }

            return email;
        }

        /// <summary>
        /// Verifica se um arquivo de <paramref name="tamanhoMb"/> cabe na cota de armazenamento
        /// da empresa, somando-o ao uso atual.
        /// </summary>
        public bool CabeNaCotaFtp(decimal tamanhoMb)
        {
            // The limit is read first from the control database; without a positive limit the
            // answer is false and usage is never queried.
            double limiteGb;
            if (!TentarLerLimiteArmazenamentoGb(gv.GlobalVariables.id_empresaUsuarioLogado, out limiteGb))
            {
                return false;
            }

            try
            {
                // The call runs on the connection from mConexao, which the finally block closes,
                // with null passed as its second argument.
                double usoAtualGb = AprovacaoConsumoFtp.SomaGbTotal(mConexao.getConexionPostgreSQL(), null, gv.GlobalVariables.id_empresaUsuarioLogado);
                // Megabytes are converted with a factor of 1000. Example: limit 10 GB and usage
                // 9.5 GB; a 500 MB file adds 0.5 and 10.0 <= 10 allows it, while a 750 MB file
                // gives 10.25 and is refused.
                double tamanhoGb = (double)tamanhoMb / 1000.0;
                return usoAtualGb + tamanhoGb <= limiteGb;
            }
            catch (System.Exception mErro)
            {
                // Fail-closed: erro de infra não autoriza upload na dúvida sobre o uso real.
                Class.ErroHelper.Registrar(mErro, "classTblOrcamentoDados.CabeNaCotaFtp (fail-closed)");
                // Any exception, not only NpgsqlException, ends in false and goes to
                // ErroHelper.Registrar.
                return false;
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }
        }

        /// <summary>Limite de armazenamento da empresa, em GB. False quando não tem linha ou vale 0 (sem cota = acesso negado, fail-closed).</summary>
        private bool TentarLerLimiteArmazenamentoGb(int idEmpresa, out double limiteGb)
        {
            // limiteGb is set to 0 first so the out parameter holds a value on every return path.
            // The limit is the SUM over all sia_controle_acesso rows of the company, read through
            // a separate ConexionNpgsqlPostgreControle connection that is closed in finally: rows
            // of 5 and 3 give 8 GB.
            limiteGb = 0;
            ConexionNpgsqlPostgreControle mConexaoControle = new ConexionNpgsqlPostgreControle();
            try
            {
                using (NpgsqlCommand mCommand = new NpgsqlCommand(
                    " SELECT SUM(sca_armazenamento_gb_ftp) FROM public.sia_controle_acesso " +
                    "  WHERE sca_id_empresa = @idEmpresa",
                    mConexaoControle.getConexionPostgreControle()))
                {
                    mCommand.Parameters.Add(new NpgsqlParameter("@idEmpresa", idEmpresa));
                    object valor = mCommand.ExecuteScalar();
                    // SUM over no rows returns NULL, so a company without a control row ends here
                    // with false.
                    if (valor == null || valor == DBNull.Value)
                    {
                        return false;
                    }
                    limiteGb = Convert.ToDouble(valor);
                    // A zero or negative sum is left in limiteGb but reported as false.
                    return limiteGb > 0;
                }
            }
            catch (System.Exception mErro)
            {
                Class.ErroHelper.Registrar(mErro, "classTblOrcamentoDados: erro ao ler o limite de armazenamento (fail-closed)");
                return false;
            }
            finally
            {
                mConexaoControle.closeConexionPostgreControle();
            }
        }

        #endregion

        #region Exclusão lógica

        /// <summary>Exclui logicamente o orçamento informado (marca orc_excluir = 1).</summary>
        public bool excluirLogico(int idOrcamento)
        {
            // Sets orc_excluir to 1 for the id within the logged company; the row stays in the
            // table. Returns true when a row matched, false for another company's id, an unknown
            // id or an NpgsqlException. The listing queries do not filter on orc_excluir, so the
            // quote still appears there; consultarExclusaoOrcamento reads the flag back and
            // recuperarLogico clears it.
            bool excluido = false;

            string query = "UPDATE orcamento SET orc_excluir = 1 WHERE id_orcamento = @id AND orc_fk_id_empresa = @idEmpresa";

            try
            {
                NpgsqlCommand mCommand = new NpgsqlCommand(query)
                {
                    Connection = mConexao.getConexionPostgreSQL()
                };
                mCommand.Parameters.AddWithValue("@id", idOrcamento);
                mCommand.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);

                excluido = mCommand.ExecuteNonQuery() > 0;
            }
            catch (NpgsqlException mErro)
            {
                Class.ErroHelper.Mostrar(mErro, "classTblOrcamentoDados.excluirLogico");
            }
            finally
            {
                mConexao.closeConexionPostgreSQL();
            }

            return excluido;
        }

        #endregion
    }
}
