/*
 * Reads and writes saved device setups and their items in PostgreSQL, always limited to the
 * logged-in company. Every public operation goes through Executar, which opens a new connection,
 * binds @empresa, runs a callback on the command and closes the connection even after an error.
 * Guardar stores the header and all items in a single statement. It commits only when the number
 * of items inserted matches the number sent. Alterar, Excluir and Recuperar change a row only in
 * an allowed state, while ExcluirPermanente deletes the row whatever its state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Npgsql;
using NpgsqlTypes;
using LANLENOR.BD;

namespace LANLENOR {
    internal sealed class classTblSetupDispositivo : IFonteSetupDispositivo {
        /// <summary>
        /// A settable factory: assigning another delegate changes what Criar returns, without
        /// touching this class.
        /// </summary>
        internal static Func<IFonteSetupDispositivo> Criar = () => new classTblSetupDispositivo();

        /// <summary>
        /// Lists every setup of the company, deleted ones included, newest id first. The subquery
        /// fills column 14 with the item count. The inner join with login_password adds the login
        /// and access area of the user who saved it, so a setup whose user row is missing does not
        /// appear.
        /// </summary>
        private const string SQL_LISTAR = @"
            SELECT sd.id_setup_dispositivo, sd.sd_tipo, sd.sd_nome, sd.sd_comentario, sd.sd_device_id, sd.sd_apelido,
                   sd.sd_firmware, sd.sd_perfil, sd.sd_idioma, sd.sd_ativar, sd.sd_excluir, sd.sd_timestamp,
                   lp.lp_login, lp.lp_fk_id_area_acesso,
                   (SELECT COUNT(*) FROM setup_dispositivo_item sdi
                     WHERE sdi.sdi_fk_id_setup_dispositivo = sd.id_setup_dispositivo) AS total
              FROM setup_dispositivo sd
              JOIN login_password lp ON lp.id_login_password = sd.sd_id_usuario
             WHERE sd.sd_fk_id_company = @empresa
             ORDER BY sd.id_setup_dispositivo DESC";

        /// <summary>
        /// Also filters by company, so an id belonging to another company returns an empty list.
        /// Ties on sdi_sequencia keep insertion order through the item id.
        /// </summary>
        private const string SQL_ITENS = @"
            SELECT sdi.sdi_sequencia, sdi.sdi_chave, sdi.sdi_valor, sdi.sdi_texto, sdi.sdi_id_categoria, sdi.sdi_categoria, sdi.sdi_definicao
              FROM setup_dispositivo_item sdi
              JOIN setup_dispositivo sd ON sd.id_setup_dispositivo = sdi.sdi_fk_id_setup_dispositivo
             WHERE sd.id_setup_dispositivo = @id
               AND sd.sd_fk_id_company = @empresa
             ORDER BY sdi.sdi_sequencia, sdi.id_setup_dispositivo_item";

        /// <summary>
        /// Only a unique violation on this index is turned into ExcecaoNomeDeSetup by Executar.
        /// </summary>
        private const string INDICE_DO_NOME = "uq_setup_dispositivo_nome";

        /// <summary>
        /// The CTE novo inserts the header and returns its id. The CTE itens turns the seven
        /// parallel arrays into one row per index i, each linked to that id. The final SELECT
        /// returns the new id and the count of inserted items.
        /// </summary>
        private const string SQL_GUARDAR = @"
            WITH novo AS (
                INSERT INTO setup_dispositivo
                    (sd_tipo, sd_nome, sd_comentario, sd_device_id, sd_apelido, sd_firmware, sd_perfil, sd_idioma, sd_fk_id_company, sd_id_usuario)
                VALUES (@tipo, @nome, @comentario, @device_id, @apelido, @firmware, @perfil, @idioma, @empresa, @usuario)
                RETURNING id_setup_dispositivo
            ), itens AS (
                INSERT INTO setup_dispositivo_item
                    (sdi_fk_id_setup_dispositivo, sdi_sequencia, sdi_chave, sdi_valor, sdi_texto, sdi_id_categoria, sdi_categoria, sdi_definicao)
                SELECT novo.id_setup_dispositivo, s.sequencia, s.chave, s.valor, s.texto, s.id_categoria, s.categoria, s.definicao
                  FROM novo, unnest(@sequencias, @chaves, @valores, @textos, @ids_categoria, @categorias, @definicoes)
                       AS s(sequencia, chave, valor, texto, id_categoria, categoria, definicao)
                RETURNING 1
            )
            SELECT (SELECT id_setup_dispositivo FROM novo), (SELECT COUNT(*) FROM itens)";

        /// <summary>
        /// Only non-deleted rows can be renamed. Zero rows affected means a missing id, a row of
        /// another company, or a deleted setup.
        /// </summary>
        private const string SQL_ALTERAR = @"
            UPDATE setup_dispositivo SET sd_nome = @nome, sd_comentario = @comentario
             WHERE id_setup_dispositivo = @id AND sd_fk_id_company = @empresa AND sd_excluir = 0";

        /// <summary>
        /// Moves sd_excluir only from 0 to 1, so deleting twice affects zero rows the second time.
        /// </summary>
        private const string SQL_EXCLUIR = @"
            UPDATE setup_dispositivo SET sd_excluir = 1
             WHERE id_setup_dispositivo = @id AND sd_fk_id_company = @empresa AND sd_excluir = 0";

        /// <summary>
        /// The reverse move, 1 to 0; recovering a setup that is not deleted affects zero rows.
        /// </summary>
        private const string SQL_RECUPERAR = @"
            UPDATE setup_dispositivo SET sd_excluir = 0
             WHERE id_setup_dispositivo = @id AND sd_fk_id_company = @empresa AND sd_excluir = 1";

        /// <summary>
        /// Has no sd_excluir condition, so it removes the row whether or not it was deleted.
        /// </summary>
        private const string SQL_EXCLUIR_PERMANENTE = @"
            DELETE FROM setup_dispositivo
             WHERE id_setup_dispositivo = @id AND sd_fk_id_company = @empresa";

        public System.Collections.Generic.List<SetupDispositivo> Listar() {
            return Executar(SQL_LISTAR, cmd => {
                var lista = new System.Collections.Generic.List<SetupDispositivo>();
                using (var r = cmd.ExecuteReader()) {
                    while (r.Read()) {
                        lista.Add(LerSetup(r));
                    }
                }
                return lista;
            });
        }

        /// <summary>
        /// The column indexes follow the SELECT order of SQL_LISTAR; reordering that list requires
        /// changing these. A null access area becomes 0. The count in column 14 goes through
        /// Convert, so its numeric type does not need to be Int32.
        /// </summary>
        private static SetupDispositivo LerSetup(NpgsqlDataReader r) {
            return new SetupDispositivo {
                Id = r.GetInt32(0),
                Tipo = r.GetInt16(1),
                Nome = Texto(r, 2),
                Comentario = Texto(r, 3),
                DeviceId = r.GetInt64(4),
                Apelido = Texto(r, 5),
                Firmware = Texto(r, 6),
                Perfil = Texto(r, 7),
                Idioma = Texto(r, 8),
                Ativo = r.GetInt32(9) == 1,
                Excluido = r.GetInt32(10) == 1,
                GuardadoEm = HoraLocal(r.GetDateTime(11)),
                GuardadoPor = Texto(r, 12),
                IdAreaAcesso = r.IsDBNull(13) ? 0 : Convert.ToInt32(r.GetValue(13), CultureInfo.InvariantCulture),
                TotalParametros = Convert.ToInt32(r.GetValue(14), CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Utc and Local values go through ToLocalTime, which leaves Local ones unchanged. An
        /// Unspecified value is first treated as UTC: for example, 12:00 Unspecified on a UTC-3
        /// machine becomes 09:00.
        /// </summary>
        private static DateTime HoraLocal(DateTime data) {
            if (data.Kind != DateTimeKind.Unspecified) {
                return data.ToLocalTime();
            }
            return DateTime.SpecifyKind(data, DateTimeKind.Utc).ToLocalTime();
        }

        /// <summary>
        /// A NULL text column becomes an empty string instead of null.
        /// </summary>
        private static string Texto(NpgsqlDataReader r, int coluna) {
            return r.IsDBNull(coluna) ? string.Empty : r.GetString(coluna);
        }

        /// <summary>
        /// A NULL Valor stays null, and any other is rebuilt by SetupDispositivo.ValorDoTexto.
        /// Definicao is parsed with JObject.Parse, which throws if the stored text is not a JSON
        /// object.
        /// </summary>
        public System.Collections.Generic.List<ItemSetupDispositivo> Itens(int idSetup) {
            return Executar(SQL_ITENS, cmd => {
                cmd.Parameters.AddWithValue("@id", idSetup);
                var lista = new System.Collections.Generic.List<ItemSetupDispositivo>();
                using (var r = cmd.ExecuteReader()) {
                    while (r.Read()) {
                        lista.Add(new ItemSetupDispositivo {
                            Sequencia = r.GetInt32(0),
                            Chave = r.GetString(1),
                            Valor = r.IsDBNull(2) ? null : SetupDispositivo.ValorDoTexto(r.GetString(2)),
                            Texto = r.IsDBNull(3) ? null : r.GetString(3),
                            IdCategoria = r.GetInt32(4),
                            Categoria = Texto(r, 5),
                            Definicao = JObject.Parse(r.GetString(6))
                        });
                    }
                }
                return lista;
            });
        }

        /// <summary>
        /// setup.Nome is passed to Executar, so saving a name that already exists ends as
        /// ExcecaoNomeDeSetup. The saving user comes from the global logged-in user, not from the
        /// setup.
        /// </summary>
        public int Guardar(SetupDispositivo setup) {
            return Executar(SQL_GUARDAR, cmd => {
                cmd.Parameters.AddWithValue("@tipo", NpgsqlDbType.Smallint, (short)setup.Tipo);
                Acrescentar(cmd, "@nome", setup.Nome);
                Acrescentar(cmd, "@comentario", setup.Comentario);
                cmd.Parameters.AddWithValue("@device_id", NpgsqlDbType.Bigint, setup.DeviceId);
                Acrescentar(cmd, "@apelido", setup.Apelido);
                Acrescentar(cmd, "@firmware", setup.Firmware);
                Acrescentar(cmd, "@perfil", setup.Perfil);
                Acrescentar(cmd, "@idioma", setup.Idioma);
                cmd.Parameters.AddWithValue("@usuario", gv.GlobalVariables.idUsuarioLogado);
                AcrescentarItens(cmd, setup.Itens);
                return GuardarEmTransacao(cmd, setup.Itens.Count);
            }, setup.Nome);
        }

        /// <summary>
        /// The transaction is opened on the command's own connection before execution. If the check
        /// fails, the throw disposes the transaction without Commit, which undoes both the header
        /// and the items. For example, 40 items sent and 38 inserted gives "Setup incompleto: 38 de
        /// 40 parametros."
        /// </summary>
        private static int GuardarEmTransacao(NpgsqlCommand cmd, int esperados) {
            using (var transacao = cmd.Connection.BeginTransaction()) {
                cmd.Transaction = transacao;
                int id;
                long guardados;
                using (var r = cmd.ExecuteReader()) {
                    r.Read();
                    id = r.GetInt32(0);
                    guardados = r.GetInt64(1);
                }
                if (guardados != esperados) {
                    throw new InvalidOperationException("Setup incompleto: " + guardados.ToString(CultureInfo.InvariantCulture) +
                        " de " + esperados.ToString(CultureInfo.InvariantCulture) + " parametros.");
                }
                transacao.Commit();
                return id;
            }
        }

        /// <summary>
        /// Blank or whitespace-only text is stored as NULL; any other text is trimmed, so "  abc "
        /// is stored as "abc".
        /// </summary>
        private static void Acrescentar(NpgsqlCommand cmd, string nome, string texto) {
            cmd.Parameters.AddWithValue(nome, NpgsqlDbType.Text,
                string.IsNullOrWhiteSpace(texto) ? (object)DBNull.Value : texto.Trim());
        }

        /// <summary>
        /// Builds one array per column, where index i of every array describes item i; unnest in
        /// SQL_GUARDAR depends on this alignment. Valor is serialized by
        /// SetupDispositivo.TextoDoValor and Definicao as compact JSON.
        /// </summary>
        private static void AcrescentarItens(NpgsqlCommand cmd, System.Collections.Generic.List<ItemSetupDispositivo> itens) {
            int n = itens.Count;
            var sequencias = new int[n];
            var idsCategoria = new int[n];
            var chaves = new string[n];
            var valores = new string[n];
            var textos = new string[n];
            var categorias = new string[n];
            var definicoes = new string[n];
            for (int i = 0; i < n; i++) {
                sequencias[i] = itens[i].Sequencia;
                idsCategoria[i] = itens[i].IdCategoria;
                chaves[i] = itens[i].Chave;
                valores[i] = SetupDispositivo.TextoDoValor(itens[i].Valor);
                textos[i] = itens[i].Texto;
                categorias[i] = itens[i].Categoria;
                definicoes[i] = itens[i].Definicao.ToString(Newtonsoft.Json.Formatting.None);
            }
            cmd.Parameters.AddWithValue("@sequencias", NpgsqlDbType.Integer | NpgsqlDbType.Array, sequencias);
            cmd.Parameters.AddWithValue("@ids_categoria", NpgsqlDbType.Integer | NpgsqlDbType.Array, idsCategoria);
            cmd.Parameters.AddWithValue("@chaves", NpgsqlDbType.Text | NpgsqlDbType.Array, chaves);
            cmd.Parameters.AddWithValue("@valores", NpgsqlDbType.Text | NpgsqlDbType.Array, valores);
            cmd.Parameters.AddWithValue("@textos", NpgsqlDbType.Text | NpgsqlDbType.Array, textos);
            cmd.Parameters.AddWithValue("@categorias", NpgsqlDbType.Text | NpgsqlDbType.Array, categorias);
            cmd.Parameters.AddWithValue("@definicoes", NpgsqlDbType.Text | NpgsqlDbType.Array, definicoes);
        }

        /// <summary>
        /// Returns true only when exactly one row changed. The name is passed to Executar, so
        /// renaming to an existing name raises ExcecaoNomeDeSetup.
        /// </summary>
        public bool Alterar(int idSetup, string nome, string comentario) {
            return Executar(SQL_ALTERAR, cmd => {
                cmd.Parameters.AddWithValue("@id", idSetup);
                Acrescentar(cmd, "@nome", nome);
                Acrescentar(cmd, "@comentario", comentario);
                return cmd.ExecuteNonQuery() == 1;
            }, nome);
        }

        public bool Excluir(int idSetup) {
            return ExecutarPorId(SQL_EXCLUIR, idSetup);
        }

        public bool Recuperar(int idSetup) {
            return ExecutarPorId(SQL_RECUPERAR, idSetup);
        }

        public bool ExcluirPermanente(int idSetup) {
            return ExecutarPorId(SQL_EXCLUIR_PERMANENTE, idSetup);
        }

        /// <summary>
        /// Returns true only when exactly one row was affected; a repeated or out-of-state call
        /// returns false. The empty name is not null, so the unique-name translation in Executar
        /// also applies here.
        /// </summary>
        private static bool ExecutarPorId(string sql, int idSetup) {
            return Executar(sql, cmd => {
                cmd.Parameters.AddWithValue("@id", idSetup);
                return cmd.ExecuteNonQuery() == 1;
            }, string.Empty);
        }

        /// <summary>
        /// With nome left null, any PostgresException passes through unchanged. Only SQLSTATE
        /// 23505, a unique violation, on INDICE_DO_NOME is wrapped. conexao stays null if its
        /// constructor throws, which is why finally checks it before closing.
        /// </summary>
        private static T Executar<T>(string sql, Func<NpgsqlCommand, T> acao, string nome = null) {
            ConexionNpgsqlPostgreSQL conexao = null;
            try {
                conexao = new ConexionNpgsqlPostgreSQL();
                using (var cmd = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL())) {
                    // Bound for every statement: in the SELECTs and UPDATEs it limits rows to the
                    // company, and in SQL_GUARDAR it is the company stored with the new setup.
                    cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    return acao(cmd);
                }
            } catch (PostgresException erro) when (nome != null && erro.SqlState == "23505" && erro.ConstraintName == INDICE_DO_NOME) {
                throw new ExcecaoNomeDeSetup(nome, erro);
            } finally {
                if (conexao != null) {
                    conexao.closeConexionPostgreSQL();
                }
            }
        }
    }
}
