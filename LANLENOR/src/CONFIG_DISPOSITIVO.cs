/*
 * Holds a device's parameter catalog and builds it from JSON lines that arrive one at a time.
 * MontadorCatalogo.AdicionarLinha takes each line whose cmd is "catalogo", dispatches on its item
 * field and fills one shared CatalogoDispositivo. An "inicio" line sets the header, "categoria",
 * "grupo" and "campo" lines append to their lists, and "param" lines go through Indexar so each is
 * both listed and findable by key. A "fim" line completes the build only if an "inicio" came
 * first, and a line with ok set to false ends the build with an error. The static readers Texto,
 * Inteiro, Longo and Booleano turn missing or mistyped fields into null, zero or false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace LANLENOR
{
    /// <summary>
    /// Catálogo de parâmetros de um dispositivo.
    /// </summary>
    public sealed class CatalogoDispositivo
    {
        public int Versao { get; set; }

        public string Firmware { get; set; }
        public string Idioma { get; set; }

        /// <summary>1 = gateway.</summary>
        public int Papel { get; set; }
        public string PapelNome { get; set; }
        /// <summary>
        /// Zero when the inicio line lacks device_id or it cannot be read as an integer.
        /// </summary>
        public long DeviceId { get; set; }

        /// <summary>
        /// True when the inicio line's rapido field reads as an integer above zero.
        /// </summary>
        public bool Rapido { get; set; }

        public List<CategoriaCatalogo> Categorias { get; } = new List<CategoriaCatalogo>();
        public List<GrupoCatalogo> Grupos { get; } = new List<GrupoCatalogo>();
        public List<CampoCatalogo> Campos { get; } = new List<CampoCatalogo>();
        /// <summary>
        /// Keeps every param in arrival order, including repeated keys, while the key lookup keeps
        /// only the last one indexed.
        /// </summary>
        public List<ParametroCatalogo> Parametros { get; } = new List<ParametroCatalogo>();

        /// <summary>
        /// Key lookup ignores case, so "Modo" and "modo" name the same parameter, and a later param
        /// with the same key replaces the earlier one here.
        /// </summary>
        private readonly Dictionary<string, ParametroCatalogo> _porChave =
            new Dictionary<string, ParametroCatalogo>(StringComparer.OrdinalIgnoreCase);

        public bool EhGateway => Papel == 1;

        /// <summary>null para chave desconhecida.</summary>
        public ParametroCatalogo ParametroPorChave(string chave)
        {
            // Dictionary lookups throw on a null key, so a null chave is answered with null before
            // the lookup is tried.
            return chave != null && _porChave.TryGetValue(chave, out ParametroCatalogo p) ? p : null;
        }

        public string NomeCategoria(int id)
        {
            // Linear search in which the first category with the id wins. With no match the id
            // itself is returned as invariant text, for example 7 gives "7", so callers always get
            // a label.
            foreach (CategoriaCatalogo c in Categorias)
            {
                if (c.Id == id) return c.Nome;
            }
            return id.ToString(CultureInfo.InvariantCulture);
        }

        internal void Indexar(ParametroCatalogo p)
        {
            // Chave must be non-null, since it becomes the dictionary key.
            Parametros.Add(p);
            _porChave[p.Chave] = p;
        }
    }

    public sealed class CategoriaCatalogo
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }

    public sealed class GrupoCatalogo
    {
        public int Id { get; set; }
        public string Chave { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public string Modo { get; set; }
        public string Param { get; set; }
    }

    public sealed class CampoCatalogo
    {
        public int Grupo { get; set; }
        public string Chave { get; set; }
        public string Nome { get; set; }
        public string Unidade { get; set; }
        public bool Tecnico { get; set; }
        public List<OpcaoCatalogo> Opcoes { get; } = new List<OpcaoCatalogo>();
    }

    public sealed class ParametroCatalogo
    {
        public int Id { get; set; }
        public string Chave { get; set; }
        public int Categoria { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }

        /// <summary>
        /// "bool" | "int" | "lista" | "texto" | "senha" | "dec" | "acao".
        /// </summary>
        public string Tipo { get; set; }
        /// <summary>"ro" lê · "rw" lê e altera · "wo" só executa.</summary>
        public string Acesso { get; set; }

        /// <summary>
        /// Role name compared by ServeParaPapel; the builder fills in "ambos" when the line has
        /// none.
        /// </summary>
        public string Papel { get; set; }

        /// <summary>
        /// Bounds in the device's integer notation, before dividing by Escala; null means no bound
        /// on that side.
        /// </summary>
        public long? Min { get; set; }
        public long? Max { get; set; }

        /// <summary>Divisor da notação inteira do rádio.</summary>
        public long Escala { get; set; } = 1;

        /// <summary>Casas depois da virgula.</summary>
        public int Casas { get; set; }
        public List<OpcaoCatalogo> Opcoes { get; } = new List<OpcaoCatalogo>();

        public string Unidade { get; set; }

        /// <summary>
        /// MaxTexto also makes an acao parameter textual through EhTextual, but the length check in
        /// FormatoValorCatalogo.Converter uses its own maxTexto argument instead.
        /// </summary>
        public int MaxTexto { get; set; }
        public int MaxRemoto { get; set; }
        public bool PermiteVazio { get; set; }

        public bool Remoto { get; set; }
        public bool Local { get; set; }
        public bool Perigoso { get; set; }
        public bool Grava { get; set; }
        public bool Radio { get; set; }
        public bool Reinicio { get; set; }
        public bool PosAck { get; set; }

        /// <summary>
        /// True only when the line carries lote as the JSON boolean false; a missing or true lote
        /// leaves it false.
        /// </summary>
        public bool ForaDoLote { get; set; }

        public int Entrada { get; set; }

        public string PapelCal { get; set; }

        public bool Tecnico { get; set; }
        public string Catalogo4X { get; set; }
        public int TipoSonda { get; set; }

        /// <summary>
        /// Needs both an input number above zero and a non-empty cal role; either one alone does
        /// not mark the parameter as calibration.
        /// </summary>
        public bool EhCalibracao => Entrada > 0 && !string.IsNullOrEmpty(PapelCal);

        /// <summary>
        /// An acao with a max_texto above zero takes a text argument, so it is edited and checked
        /// like texto and senha.
        /// </summary>
        public bool EhTextual => Tipo == "texto" || Tipo == "senha"
            || (Tipo == "acao" && MaxTexto > 0);

        /// <summary>
        /// Write-only entries, actions and passwords are never read back for display.
        /// </summary>
        public bool Legivel => Acesso != "wo" && Tipo != "acao" && Tipo != "senha";
        /// <summary>
        /// Only "ro" blocks editing, so "wo" and any unknown access string count as editable.
        /// </summary>
        public bool Editavel => Acesso != "ro";
        /// <summary>
        /// An action whose Min equals Max has a single possible value, for example min 1 and max 1,
        /// so Converter sends that value without asking for input.
        /// </summary>
        public bool AcaoSemArgumento => Tipo == "acao" && !EhTextual
            && Min.HasValue && Max.HasValue && Min.Value == Max.Value;

        public bool ServeParaPapel(string papel)
        {
            // "ambos" matches any role; otherwise the names must match ignoring case, so "Gateway"
            // serves "gateway".
            return Papel == "ambos" || string.Equals(Papel, papel, StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class OpcaoCatalogo
    {
        public long Valor { get; set; }
        public string Texto { get; set; }
        /// <summary>
        /// Falls back to the number when the option has no text, so value 3 shows as "3".
        /// </summary>
        public override string ToString() => Texto ?? Valor.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Monta o catálogo a partir das linhas do stream.
    /// </summary>
    public sealed class MontadorCatalogo
    {
        /// <summary>
        /// Filled in place by every accepted line, and nothing resets it, so each catalog needs a
        /// new builder.
        /// </summary>
        private readonly CatalogoDispositivo _cat = new CatalogoDispositivo();

        public bool Iniciado { get; private set; }
        public bool Concluido { get; private set; }
        public string Erro { get; private set; }
        /// <summary>
        /// Gives the catalog once Concluido is set, which also happens after an ok=false line, so
        /// callers should check Erro before using it.
        /// </summary>
        public CatalogoDispositivo Resultado => Concluido ? _cat : null;

        public bool AdicionarLinha(JObject o)
        {
            // Lines for other commands return false so the caller can route them elsewhere; the
            // cmd match ignores case.
            if (o == null || !string.Equals(Texto(o, "cmd"), "catalogo", StringComparison.OrdinalIgnoreCase))
                return false;

            // Only a JSON boolean false counts as failure, so a missing ok, or an ok given as text
            // or a number, is treated as a normal line. The err text, or "erro" when absent,
            // becomes Erro and the build ends.
            if (o["ok"] != null && o["ok"].Type == JTokenType.Boolean && !(bool)o["ok"])
            {
                Erro = Texto(o, "err") ?? "erro";
                Concluido = true;
                return true;
            }

            // Unknown or missing item values are ignored but still reported as handled by
            // returning true below.
            switch (Texto(o, "item"))
            {
                case "inicio":
                    LerInicio(o);
                    Iniciado = true;
                    break;

                case "categoria":
                    _cat.Categorias.Add(new CategoriaCatalogo
                    {
                        Id = Inteiro(o, "id"),
                        Nome = Texto(o, "nome"),
                    });
                    break;

                case "grupo":
                    _cat.Grupos.Add(LerGrupo(o));
                    break;

                case "campo":
                    _cat.Campos.Add(LerCampo(o));
                    break;

                case "param":
                    _cat.Indexar(LerParametro(o));
                    break;

                case "fim":
                    // A fim without a prior inicio leaves Concluido false, so Resultado stays null
                    // and Erro explains why.
                    Concluido = Iniciado;
                    if (!Iniciado) Erro = "catalogo_incompleto";
                    break;
            }

            return true;
        }

        private void LerInicio(JObject o)
        {
            _cat.Versao = Inteiro(o, "versao");
            _cat.Firmware = Texto(o, "fw");
            _cat.Idioma = Texto(o, "idioma");
            _cat.Papel = Inteiro(o, "papel");
            _cat.PapelNome = Texto(o, "papel_nome");
            _cat.DeviceId = Longo(o, "device_id") ?? 0;
            _cat.Rapido = Inteiro(o, "rapido") > 0;
        }

        private static GrupoCatalogo LerGrupo(JObject o)
        {
            return new GrupoCatalogo
            {
                Id = Inteiro(o, "id"),
                Chave = Texto(o, "chave"),
                Nome = Texto(o, "nome"),
                Descricao = Texto(o, "desc"),
                Modo = Texto(o, "modo"),
                Param = Texto(o, "param"),
            };
        }

        private static CampoCatalogo LerCampo(JObject o)
        {
            var campo = new CampoCatalogo
            {
                Grupo = Inteiro(o, "grupo"),
                Chave = Texto(o, "chave"),
                Nome = Texto(o, "nome"),
                Unidade = Texto(o, "un") ?? string.Empty,
                Tecnico = Booleano(o, "tecnico"),
            };
            LerOpcoes(o, campo.Opcoes);
            return campo;
        }

        private static ParametroCatalogo LerParametro(JObject o)
        {
            var p = new ParametroCatalogo
            {
                Id = Inteiro(o, "id"),
                Chave = Texto(o, "p"),
                Categoria = Inteiro(o, "cat"),
                Nome = Texto(o, "nome"),
                Descricao = Texto(o, "desc"),
                Tipo = Texto(o, "tipo") ?? "texto",
                Acesso = Texto(o, "acesso") ?? "rw",
                Papel = Texto(o, "papel") ?? "ambos",
                Min = Longo(o, "min"),
                Max = Longo(o, "max"),
                Escala = Longo(o, "escala") ?? 1,
                Casas = Inteiro(o, "casas"),
                Unidade = Texto(o, "un") ?? string.Empty,
                MaxTexto = Inteiro(o, "max_texto"),
                MaxRemoto = Inteiro(o, "max_remoto"),
                PermiteVazio = Booleano(o, "vazio"),
                Remoto = Booleano(o, "remoto"),
                Local = Booleano(o, "local"),
                Perigoso = Booleano(o, "perigoso"),
                Grava = Booleano(o, "grava"),
                Radio = Booleano(o, "radio"),
                Reinicio = Booleano(o, "reinicio"),
                PosAck = Booleano(o, "pos_ack"),
            };
            // Escala is the divisor in FormatoValorCatalogo.Decimal, so zero or negative values
            // are forced to 1; for example, escala 0 becomes 1, which avoids dividing by zero.
            if (p.Escala < 1) p.Escala = 1;
            p.ForaDoLote = o["lote"] is JValue v
                && v.Type == JTokenType.Boolean && !(bool)v;
            p.Entrada = Inteiro(o, "entrada");
            p.PapelCal = Texto(o, "cal");
            p.Tecnico = Booleano(o, "tecnico");
            p.Catalogo4X = Texto(o, "catalogo_4x");
            p.TipoSonda = Inteiro(o, "tipo_sonda");
            LerOpcoes(o, p.Opcoes);
            return p;
        }

        private static void LerOpcoes(JObject o, List<OpcaoCatalogo> destino)
        {
            // A missing ops field, or one that is not an array, leaves the list empty. Entries
            // that are not objects are skipped, and an option without v gets value 0.
            if (!(o["ops"] is JArray ops)) return;
            foreach (JToken item in ops)
            {
                if (!(item is JObject op)) continue;
                destino.Add(new OpcaoCatalogo
                {
                    Valor = Longo(op, "v") ?? 0,
                    Texto = Texto(op, "t"),
                });
            }
        }

        // Campo ausente vira null/0.
        internal static string Texto(JObject o, string nome)
        {
            // Tokens that are not strings are rendered with ToString, so the number 5 becomes "5",
            // while JSON null and a missing field both give null.
            JToken v = o[nome];
            if (v == null || v.Type == JTokenType.Null) return null;
            return v.Type == JTokenType.String ? (string)v : v.ToString();
        }

        /// <summary>
        /// Missing or unreadable fields become 0.
        /// </summary>
        internal static int Inteiro(JObject o, string nome) => (int)(Longo(o, nome) ?? 0);

        internal static long? Longo(JObject o, string nome)
        {
            JToken v = o[nome];
            if (v == null) return null;
            if (v.Type == JTokenType.Integer) return (long)v;
            // Floats are rounded with Math.Round's default round-half-to-even rule, so 2.5 gives 2
            // and 3.5 gives 4.
            if (v.Type == JTokenType.Float) return (long)Math.Round((double)v);
            // Strings must be plain integers in invariant culture, so "12" gives 12 while "1.5"
            // falls through to null.
            if (v.Type == JTokenType.String && long.TryParse((string)v, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n))
                return n;
            return null;
        }

        internal static bool Booleano(JObject o, string nome)
        {
            JToken v = o[nome];
            // Only a JSON true counts; the string "true" or the number 1 read as false.
            return v != null && v.Type == JTokenType.Boolean && (bool)v;
        }
    }
}
