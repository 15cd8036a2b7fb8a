/*
 * Reads and writes alert profiles, each a header row in perfil_alerta plus its ordered levels in
 * perfil_alerta_nivel, always scoped to the logged-in user's company. Every public operation goes
 * through Executar, which opens a connection, adds @empresa to the command, runs a callback and
 * closes the connection even when the callback throws. Levels travel as four parallel arrays,
 * built by AcrescentarNiveis on the way in and split apart by LerNiveis on the way out. Colours
 * are stored as #RRGGBB text and converted by TentarCor and TextoDaCor. A unique-title violation
 * becomes ExcecaoTituloDePerfil, but only for calls that pass a title to Executar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using Npgsql;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Um perfil de alerta como aparece na grade: o cabecalho, os niveis e os dados
    /// da linha que o SQL ja entrega prontos. A data fica guardada como DateTime local.
    /// </summary>
    internal sealed class PerfilAlertaGravado
    {
        public int Id { get; set; }
        public string Titulo { get; set; }
        public List<NivelAlerta4X> Niveis { get; set; }
        public int Sondas { get; set; }
        public int Usos { get; set; }
        public bool Ativo { get; set; }
        public bool Excluido { get; set; }
        public int IdAreaAcesso { get; set; }
        public string GravadoPor { get; set; }
        /// <summary>
        /// Converted by HoraLocal, so a database value with no kind is taken as UTC and shown in
        /// local time.
        /// </summary>
        public DateTime GravadoEm { get; set; }
        /// <summary>Titulo em maiusculas: a chave da paginacao.</summary>
        public string ChaveDaPagina { get; set; }

        public PerfilAlerta4X Perfil()
        {
            return new PerfilAlerta4X(Id, Titulo, Niveis);
        }
    }

    /// <summary>Titulo de perfil repetido: o indice unico do banco recusou a gravacao.</summary>
    public sealed class ExcecaoTituloDePerfil : Exception
    {
        public ExcecaoTituloDePerfil(string titulo, Exception interna) : base(titulo, interna) { }
    }

    /// <summary>A fonte dos perfis que a tela frmPerfilAlerta usa (classTblPerfilAlerta.Criar).</summary>
    internal interface IFontePerfilAlerta
    {
        List<PerfilAlertaGravado> Pagina(string depoisDoTitulo, int depoisDoId, int tamanho);
        int Adicionar(string titulo, IList<NivelAlerta4X> niveis);
        bool Alterar(int id, string titulo, IList<NivelAlerta4X> niveis);
        bool Excluir(int id);
        bool Recuperar(int id);
        int ExcluirPermanente(int id);
    }

    /// <summary>
    /// Acesso as tabelas perfil_alerta e perfil_alerta_nivel. Toda consulta vai
    /// parametrizada e filtrada pela empresa do usuario logado.
    /// </summary>
    internal sealed class classTblPerfilAlerta : IFontePerfilAlerta
    {
        /// <summary>
        /// Executar matches this name against PostgresException.ConstraintName, so it must stay
        /// equal to the database index name for duplicate titles to be reported as
        /// ExcecaoTituloDePerfil.
        /// </summary>
        private const string INDICE_DO_TITULO = "uq_perfil_alerta_titulo";

        /// <summary>
        /// Keyset paging: rows come ordered by (upper-case title, id), and the row comparison
        /// starts strictly after the pair given. Passing the last row's ChaveDaPagina and Id gets
        /// the next page with no skipped or repeated rows, even when titles differ only in case.
        /// Columns 9 to 11 are the level arrays read by LerNiveis, and column 12 is the key.
        /// </summary>
        private const string SQL_PAGINA = @"
            SELECT pa.id_perfil_alerta, pa.pa_titulo, pa.pa_ativar, pa.pa_excluir, pa.pa_timestamp,
                   lp.lp_login, lp.lp_fk_id_area_acesso,
                   (SELECT COUNT(*) FROM registro_dispositivo rd
                     WHERE rd.rd_id_perfil_alerta = pa.id_perfil_alerta AND rd.rd_excluir = false) AS sondas,
                   (SELECT COUNT(*) FROM registro_dispositivo rd
                     WHERE rd.rd_id_perfil_alerta = pa.id_perfil_alerta) AS usos,
                   n.nomes, n.inicios, n.cores, UPPER(pa.pa_titulo) AS chave
              FROM perfil_alerta pa
              JOIN login_password lp ON lp.id_login_password = pa.pa_id_usuario
              LEFT JOIN LATERAL (
                   SELECT array_agg(pan_nome ORDER BY pan_ordem) AS nomes,
                          array_agg(pan_inicio_percentual ORDER BY pan_ordem) AS inicios,
                          array_agg(pan_cor ORDER BY pan_ordem) AS cores
                     FROM perfil_alerta_nivel WHERE pan_fk_id_perfil_alerta = pa.id_perfil_alerta) n ON TRUE
             WHERE pa.pa_fk_id_company = @empresa
               AND (UPPER(pa.pa_titulo), pa.id_perfil_alerta) > (@depois_titulo, @depois_id)
             ORDER BY UPPER(pa.pa_titulo), pa.id_perfil_alerta
             LIMIT @tamanho";

        /// <summary>
        /// The empresa test is true only for a positive company id, so with no company set this
        /// returns no rows.
        /// </summary>
        private const string SQL_CARREGAR = @"
            SELECT pa.id_perfil_alerta, pa.pa_titulo, n.nomes, n.inicios, n.cores
              FROM perfil_alerta pa
              LEFT JOIN LATERAL (
                   SELECT array_agg(pan_nome ORDER BY pan_ordem) AS nomes,
                          array_agg(pan_inicio_percentual ORDER BY pan_ordem) AS inicios,
                          array_agg(pan_cor ORDER BY pan_ordem) AS cores
                     FROM perfil_alerta_nivel WHERE pan_fk_id_perfil_alerta = pa.id_perfil_alerta) n ON TRUE
             WHERE pa.id_perfil_alerta = ANY(@ids)
               AND (@empresa > 0 AND pa.pa_fk_id_company = @empresa)";

        // O perfil e os niveis num so comando; a contagem dos niveis confere a gravacao.
        private const string SQL_ADICIONAR = @"
            WITH novo AS (
                INSERT INTO perfil_alerta (pa_titulo, pa_fk_id_company, pa_id_usuario)
                VALUES (@titulo, @empresa, @usuario)
                RETURNING id_perfil_alerta
            ), niveis AS (
                INSERT INTO perfil_alerta_nivel (pan_fk_id_perfil_alerta, pan_ordem, pan_nome, pan_inicio_percentual, pan_cor)
                SELECT novo.id_perfil_alerta, s.ordem, s.nome, s.inicio, s.cor
                  FROM novo, unnest(@ordens, @nomes, @inicios, @cores) AS s(ordem, nome, inicio, cor)
                RETURNING 1
            )
            SELECT (SELECT id_perfil_alerta FROM novo), (SELECT COUNT(*) FROM niveis)";

        /// <summary>
        /// Touches only a profile that is not soft-deleted, so Alterar sees zero rows and returns
        /// false for a deleted or foreign profile.
        /// </summary>
        private const string SQL_ALTERAR_TITULO = @"
            UPDATE perfil_alerta SET pa_titulo = @titulo
             WHERE id_perfil_alerta = @id AND pa_fk_id_company = @empresa AND pa_excluir = 0";

        private const string SQL_APAGAR_NIVEIS = @"
            DELETE FROM perfil_alerta_nivel WHERE pan_fk_id_perfil_alerta = @id";

        private const string SQL_INSERIR_NIVEIS = @"
            INSERT INTO perfil_alerta_nivel (pan_fk_id_perfil_alerta, pan_ordem, pan_nome, pan_inicio_percentual, pan_cor)
            SELECT @id, s.ordem, s.nome, s.inicio, s.cor
              FROM unnest(@ordens, @nomes, @inicios, @cores) AS s(ordem, nome, inicio, cor)";

        /// <summary>
        /// The pa_excluir test makes a second delete of the same profile affect zero rows, so
        /// Excluir returns false.
        /// </summary>
        private const string SQL_EXCLUIR = @"
            UPDATE perfil_alerta SET pa_excluir = 1
             WHERE id_perfil_alerta = @id AND pa_fk_id_company = @empresa AND pa_excluir = 0";

        private const string SQL_RECUPERAR = @"
            UPDATE perfil_alerta SET pa_excluir = 0
             WHERE id_perfil_alerta = @id AND pa_fk_id_company = @empresa AND pa_excluir = 1";

        // Os usos e o apagado na mesma instrucao: um SELECT separado antes do DELETE
        // deixaria a conta valer pelo instante, e a sonda poderia ter entrado nesse meio tempo.
        private const string SQL_EXCLUIR_PERMANENTE = @"
            WITH usos AS (
                SELECT COUNT(*) AS n FROM registro_dispositivo WHERE rd_id_perfil_alerta = @id
            ), apagado AS (
                DELETE FROM perfil_alerta
                 WHERE id_perfil_alerta = @id AND pa_fk_id_company = @empresa AND (SELECT n FROM usos) = 0
                RETURNING 1
            )
            SELECT (SELECT n FROM usos), (SELECT COUNT(*) FROM apagado),
                   (SELECT COUNT(*) FROM perfil_alerta WHERE id_perfil_alerta = @id AND pa_fk_id_company = @empresa)";

        /// <summary>
        /// To start from the first row, pass the lowest key. A null title is sent as empty text, so
        /// the row comparison always has a non-null value.
        /// </summary>
        public List<PerfilAlertaGravado> Pagina(string depoisDoTitulo, int depoisDoId, int tamanho)
        {
            return Executar(SQL_PAGINA, cmd =>
            {
                cmd.Parameters.AddWithValue("@depois_titulo", NpgsqlTypes.NpgsqlDbType.Text, depoisDoTitulo ?? string.Empty);
                cmd.Parameters.AddWithValue("@depois_id", depoisDoId);
                cmd.Parameters.AddWithValue("@tamanho", tamanho);
                var resultado = new List<PerfilAlertaGravado>();
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                        resultado.Add(new PerfilAlertaGravado
                        {
                            Id = r.GetInt32(0),
                            Titulo = Texto(r, 1),
                            Ativo = r.GetInt32(2) == 1,
                            Excluido = r.GetInt32(3) == 1,
                            GravadoEm = HoraLocal(r.GetDateTime(4)),
                            GravadoPor = Texto(r, 5),
                            IdAreaAcesso = r.IsDBNull(6) ? 0 : Convert.ToInt32(r.GetValue(6), CultureInfo.InvariantCulture),
                            Sondas = Convert.ToInt32(r.GetValue(7), CultureInfo.InvariantCulture),
                            Usos = Convert.ToInt32(r.GetValue(8), CultureInfo.InvariantCulture),
                            Niveis = LerNiveis(r, 9),
                            ChaveDaPagina = Texto(r, 12)
                        });
                }
                return resultado;
            });
        }

        /// <summary>
        /// Returns only profiles found for this company that have at least two levels, keyed by id,
        /// so callers must handle missing ids.
        /// </summary>
        public Dictionary<int, PerfilAlerta4X> Carregar(IEnumerable<int> ids)
        {
            // A null sequence counts as empty, and an empty list returns before any connection is
            // opened.
            var lista = new List<int>(ids ?? new int[0]);
            var perfis = new Dictionary<int, PerfilAlerta4X>();
            if (lista.Count == 0)
                return perfis;
            return Executar(SQL_CARREGAR, cmd =>
            {
                // Sent as one integer array so the whole id set is matched with ANY in a single
                // query.
                cmd.Parameters.AddWithValue("@ids", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Integer, lista.ToArray());
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        int id = r.GetInt32(0);
                        // Com menos de dois niveis nao e um perfil completo: fica de fora.
                        var niveis = LerNiveis(r, 2);
                        if (niveis.Count >= 2)
                            perfis[id] = new PerfilAlerta4X(id, Texto(r, 1), niveis);
                    }
                }
                return perfis;
            });
        }

        /// <summary>
        /// Niveis das tres colunas de arrays, pareados pelo indice. Se os arrays vierem
        /// de tamanhos diferentes, as sobras do mais longo ficam de fora.
        /// </summary>
        internal static List<NivelAlerta4X> LerNiveis(NpgsqlDataReader r, int coluna)
        {
            var niveis = new List<NivelAlerta4X>();
            // array_agg over zero level rows yields NULL, so a profile with no levels, or a
            // missing array, gives an empty list.
            if (r.IsDBNull(coluna) || r.IsDBNull(coluna + 1) || r.IsDBNull(coluna + 2))
                return niveis;
            var nomes = (string[])r.GetValue(coluna);
            var inicios = (decimal[])r.GetValue(coluna + 1);
            var cores = (string[])r.GetValue(coluna + 2);
            // Example: three names, three starts and two colours give two levels.
            int parear = Math.Min(nomes.Length, Math.Min(inicios.Length, cores.Length));
            for (int i = 0; i < parear; i++)
                niveis.Add(new NivelAlerta4X(nomes[i], (double)inicios[i], CorDoTexto(cores[i])));
            return niveis;
        }

        /// <summary>Do texto do banco o Color que pinta; cinza quando o texto nao e uma cor valida.</summary>
        public static Color CorDoTexto(string texto)
        {
            Color cor;
            return TentarCor(texto, out cor) ? cor : Color.Gray;
        }

        /// <summary>Le o RGB do texto do banco: seis digitos hexadecimais, com ou sem #.</summary>
        public static bool TentarCor(string texto, out Color cor)
        {
            // Cor stays Color.Empty whenever the method returns false.
            cor = Color.Empty;
            string escrito = (texto ?? string.Empty).Trim();
            // HexNumber parsing rejects a leading '#', so it is removed first. After trimming,
            // exactly six digits must remain.
            if (escrito.StartsWith("#", StringComparison.Ordinal))
                escrito = escrito.Substring(1);
            int valor;
            if (escrito.Length != 6 || !int.TryParse(escrito,
                    NumberStyles.HexNumber, CultureInfo.InvariantCulture, out valor))
                return false;
            // Example: "#1E6FD9" parses to 0x1E6FD9, giving R 30, G 111 and B 217. Alpha is left
            // at full opacity.
            cor = Color.FromArgb((valor >> 16) & 0xFF, (valor >> 8) & 0xFF, valor & 0xFF);
            return true;
        }

        /// <summary>Do Color para o texto gravado no banco: #RRGGBB em maiusculas.</summary>
        public static string TextoDaCor(Color cor)
        {
            // Alpha is dropped. Color.FromArgb(30, 111, 217) becomes "#1E6FD9", which TentarCor
            // reads back to the same RGB.
            return "#" + cor.R.ToString("X2", CultureInfo.InvariantCulture)
                       + cor.G.ToString("X2", CultureInfo.InvariantCulture)
                       + cor.B.ToString("X2", CultureInfo.InvariantCulture);
        }

        static DateTime HoraLocal(DateTime data)
        {
            // Unspecified is assumed to be UTC before converting. A Local value passes through
            // ToLocalTime unchanged.
            return data.Kind == DateTimeKind.Unspecified
                ? DateTime.SpecifyKind(data, DateTimeKind.Utc).ToLocalTime()
                : data.ToLocalTime();
        }

        static string Texto(NpgsqlDataReader r, int coluna)
        {
            return r.IsDBNull(coluna) ? string.Empty : r.GetString(coluna);
        }

        public int Adicionar(string titulo, IList<NivelAlerta4X> niveis)
        {
            return Executar(SQL_ADICIONAR, cmd =>
            {
                // Parameters are added before the transaction begins. The transaction is attached
                // to the command just before it runs.
                cmd.Parameters.AddWithValue("@titulo", NpgsqlTypes.NpgsqlDbType.Varchar, titulo.Trim());
                cmd.Parameters.AddWithValue("@usuario", gv.GlobalVariables.idUsuarioLogado);
                AcrescentarNiveis(cmd, niveis);
                using (NpgsqlTransaction transacao = cmd.Connection.BeginTransaction())
                {
                    cmd.Transaction = transacao;
                    int novoId;
                    long gravados;
                    using (NpgsqlDataReader r = cmd.ExecuteReader())
                    {
                        // The statement always returns exactly one row, holding the new id and the
                        // number of levels inserted.
                        r.Read();
                        novoId = r.GetInt32(0);
                        gravados = r.GetInt64(1);
                    }
                    // A count mismatch throws before Commit, and disposing the uncommitted
                    // transaction leaves neither the header nor its levels saved.
                    ConferirNiveis(gravados, niveis.Count);
                    transacao.Commit();
                    return novoId;
                }
            }, titulo);
        }

        /// <summary>Cabecalho e niveis, na mesma transacao: nunca fica so metade do perfil.</summary>
        public bool Alterar(int id, string titulo, IList<NivelAlerta4X> niveis)
        {
            return Executar(SQL_ALTERAR_TITULO, cmd =>
            {
                using (NpgsqlTransaction transacao = cmd.Connection.BeginTransaction())
                {
                    cmd.Transaction = transacao;
                    cmd.Parameters.AddWithValue("@id", id);
                    cmd.Parameters.AddWithValue("@titulo", NpgsqlTypes.NpgsqlDbType.Varchar, titulo.Trim());
                    // Zero rows means the profile is missing, deleted or belongs to another
                    // company. Returning without Commit leaves the uncommitted transaction to be
                    // discarded on dispose.
                    if (cmd.ExecuteNonQuery() != 1)
                        return false;
                    // Levels are replaced wholesale: all old rows are deleted and the new list is
                    // inserted with fresh 1-based order numbers.
                    using (var apagar = new NpgsqlCommand(SQL_APAGAR_NIVEIS, cmd.Connection, transacao))
                    {
                        apagar.Parameters.AddWithValue("@id", id);
                        apagar.ExecuteNonQuery();
                    }
                    using (var inserir = new NpgsqlCommand(SQL_INSERIR_NIVEIS, cmd.Connection, transacao))
                    {
                        inserir.Parameters.AddWithValue("@id", id);
                        AcrescentarNiveis(inserir, niveis);
                        // Inserting fewer levels than requested throws here, and nothing from this
                        // call is committed.
                        ConferirNiveis(inserir.ExecuteNonQuery(), niveis.Count);
                    }
                    transacao.Commit();
                    return true;
                }
            }, titulo);
        }

        /// <summary>A quantidade gravada tem de ser a pedida, ou falhou no meio.</summary>
        static void ConferirNiveis(long gravados, int esperados)
        {
            // Example: 2 stored out of 3 requested throws "Perfil incompleto: 2 de 3 niveis."
            if (gravados != esperados)
                throw new InvalidOperationException("Perfil incompleto: " + gravados.ToString(CultureInfo.InvariantCulture)
                    + " de " + esperados.ToString(CultureInfo.InvariantCulture) + " niveis.");
        }

        static void AcrescentarNiveis(NpgsqlCommand cmd, IList<NivelAlerta4X> niveis)
        {
            int total = niveis.Count;
            var ordens = new short[total];
            var nomes = new string[total];
            var inicios = new decimal[total];
            var cores = new string[total];
            for (int i = 0; i < total; i++)
            {
                // The order comes from the list position, so level 0 of the list is stored as
                // order 1. SQL_PAGINA and SQL_CARREGAR read levels back in this order.
                ordens[i] = (short)(i + 1);
                nomes[i] = niveis[i].Nome.Trim();
                // O percentual vai com duas casas decimais.
                inicios[i] = Math.Round((decimal)niveis[i].InicioPercentual, 2);
                cores[i] = TextoDaCor(niveis[i].Cor);
            }
            cmd.Parameters.AddWithValue("@ordens", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Smallint, ordens);
            cmd.Parameters.AddWithValue("@nomes", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Varchar, nomes);
            cmd.Parameters.AddWithValue("@inicios", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Numeric, inicios);
            cmd.Parameters.AddWithValue("@cores", NpgsqlTypes.NpgsqlDbType.Array | NpgsqlTypes.NpgsqlDbType.Varchar, cores);
        }

        public bool Excluir(int id)
        {
            // A null title turns off the duplicate-title translation in Executar.
            return ExecutarPorId(SQL_EXCLUIR, id, null);
        }

        public bool Recuperar(int id)
        {
            // A non-null title turns on the duplicate-title translation: restoring a profile whose
            // title is now taken surfaces as ExcecaoTituloDePerfil.
            return ExecutarPorId(SQL_RECUPERAR, id, string.Empty);
        }

        public int ExcluirPermanente(int id)
        {
            try
            {
                // Returns 0 when the profile was deleted, -1 when it no longer exists, and a
                // positive use count when it is still in use.
                return ExcluirPermanenteSemTratar(id);
            }
            catch (PostgresException erro) when (erro.SqlState == "23503")
            {
                // Chegou uso novo entre a contagem e o DELETE. Recusa; a
                // tela reconta ao trazer os dados e diz, em vez de repetir sozinha.
                return 1;
            }
        }

        static int ExcluirPermanenteSemTratar(int id)
        {
            // Counting and deleting share one statement, so the DELETE runs only when the count it
            // saw was zero.
            return Executar(SQL_EXCLUIR_PERMANENTE, cmd =>
            {
                cmd.Parameters.AddWithValue("@id", id);
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    r.Read();
                    long usos = r.GetInt64(0);
                    long apagados = r.GetInt64(1);
                    long restantes = r.GetInt64(2);
                    // In PostgreSQL the final subquery sees the table as it was before the DELETE
                    // in the same statement, so restantes can be 1 even after a delete. That is
                    // why apagados is checked first. Example: usos 3, apagados 0, restantes 1
                    // returns 3. If usos is 0 but nothing was deleted, Math.Max still returns 1,
                    // so the result is never read as success.
                    if (apagados == 1)
                        return 0;
                    // Sumiu de outro lugar: que a lista seja recarregada.
                    return restantes == 0 ? -1 : (int)Math.Max(1L, usos);
                }
            });
        }

        static bool ExecutarPorId(string sql, int id, string titulo)
        {
            return Executar(sql, cmd =>
            {
                cmd.Parameters.AddWithValue("@id", id);
                return cmd.ExecuteNonQuery() == 1;
            }, titulo);
        }

        /// <summary>
        /// One connection per call: the command, its transaction and any extra commands made in the
        /// callback must finish inside acao.
        /// </summary>
        static T Executar<T>(string sql, Func<NpgsqlCommand, T> acao, string titulo = null)
        {
            LANLENOR.BD.ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    // Every command gets this parameter, including commands whose SQL does not use
                    // it. Only the main command gets it; the extra commands in Alterar do not.
                    cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    return acao(cmd);
                }
            }
            catch (PostgresException erro) when (titulo != null
                && erro.SqlState == "23505" && erro.ConstraintName == INDICE_DO_TITULO)
            {
                // The original PostgresException is kept as the inner exception. The title becomes
                // the exception's message.
                throw new ExcecaoTituloDePerfil(titulo, erro);
            }
            finally
            {
                // Null when the constructor itself threw, so closing is skipped in that case.
                if (conexao != null)
                    conexao.closeConexionPostgreSQL();
            }
        }

        /// <summary>Fabrica da fonte de perfis de alerta.</summary>
        internal static Func<IFontePerfilAlerta> Criar = () => new classTblPerfilAlerta();
    }
}
