/*
 * Keeps a read-only grid with one row per catalogue field and fills it from incoming JSON packets.
 * Montar resets all state and builds the rows, filtered by IncluirCampo and ordered by group.
 * AtualizarPacote marks the groups listed in "grupos_envio" as arriving and stamps their time,
 * then copies each field's value from dados.grupo_<id>[chave] into the last-value column. After
 * that it repaints the rows and rewrites the "há" column. Filtrar and LinhasParaExportar only walk
 * the rows Montar built, so a packet applied before Montar updates nothing and returns true.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LANLENOR
{
    /// <summary>
    /// Aba "Recebendo agora" do reader: uma linha por campo do catálogo (CampoCatalogo no Tag),
    /// agrupada por grupo. Cada pacote traz em "grupos_envio" os grupos que o reader está mandando
    /// e, em dados.grupo_&lt;id&gt;, os valores desses grupos pela chave do campo.
    /// </summary>
    public sealed class GridRecebendoAgora
    {
        /// <summary>
        /// These names are also the keys for cell lookups, and the part after "col" builds the
        /// translation key. Their order must match larguras and the values Montar passes to
        /// Rows.Add.
        /// </summary>
        private static readonly string[] Colunas =
            { "colGrupoId", "colGrupo", "colInformacao", "colUltimoValor", "colUnidadeRecebida", "colHa" };

        private readonly DataGridView _dgv;
        /// <summary>
        /// Only the field rows, in display order; each one's Tag is its CampoCatalogo.
        /// </summary>
        private readonly List<DataGridViewRow> _linhas = new List<DataGridViewRow>();
        /// <summary>
        /// Last raw token received, keyed by the field object from the row Tag.
        /// </summary>
        private readonly Dictionary<CampoCatalogo, JToken> _valores = new Dictionary<CampoCatalogo, JToken>();
        /// <summary>
        /// UTC time each group last appeared in "grupos_envio". Packets that omit a group keep its
        /// entry, so its "há" keeps growing.
        /// </summary>
        private readonly Dictionary<int, DateTime> _vistoEm = new Dictionary<int, DateTime>();
        /// <summary>
        /// Only the groups of the latest packet; it is cleared at the start of every
        /// AtualizarPacote.
        /// </summary>
        private readonly HashSet<int> _chegando = new HashSet<int>();

        public GridRecebendoAgora(DataGridView dgv)
        {
            _dgv = dgv;
            _dgv.AutoGenerateColumns = false;
            _dgv.AllowUserToAddRows = false;
            _dgv.AllowUserToDeleteRows = false;
            _dgv.RowHeadersVisible = false;
            _dgv.ReadOnly = true;
            _dgv.Columns.Clear();
            int[] larguras = { 45, 150, 230, 140, 60, 80 };
            for (int i = 0; i < Colunas.Length; i++)
            {
                // Sorting is off so the row order stays the group order built by Montar.
                _dgv.Columns.Add(new DataGridViewTextBoxColumn
                {
                    Name = Colunas[i],
                    Width = larguras[i],
                    ReadOnly = true,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                });
            }
            AplicarTitulos();
        }

        public event EventHandler Montado;
        public event EventHandler PacoteAplicado;
        public event EventHandler Filtrado;

        /// <summary>Linhas dos campos (sem as linhas que a tela insere entre elas).</summary>
        public IEnumerable<DataGridViewRow> Linhas => _linhas;

        /// <summary>Texto do valor de um campo que ainda não chegou.</summary>
        public string TextoAusente { get; set; } = string.Empty;

        /// <summary>Fundo das linhas dos grupos que estão chegando.</summary>
        public Color CorLinhaChegando { get; set; } = ColorTranslator.FromHtml("#DFF2DF");

        /// <summary>
        /// ANDed with the group and text conditions in Filtrar. Null adds no restriction, and a
        /// change only takes effect on the next Filtrar call.
        /// </summary>
        public Func<CampoCatalogo, bool> FiltroExtra { get; set; }

        /// <summary>Quais campos do catálogo viram linha.</summary>
        public Func<CampoCatalogo, bool> IncluirCampo { get; set; }

        public void AplicarTitulos()
        {
            foreach (string nome in Colunas)
            {
                // Substring(3) drops "col", so "colHa" reads the key
                // "ConfigDispositivo_ColRecebendo_Ha".
                _dgv.Columns[nome].HeaderText = Class.LanguageManager.T("ConfigDispositivo_ColRecebendo_" + nome.Substring(3));
            }
        }

        /// <summary>Uma linha por campo, na ordem dos grupos; valores e chegadas recomeçam.</summary>
        public void Montar(CatalogoDispositivo cat)
        {
            _dgv.CurrentCell = null;
            _dgv.Rows.Clear();
            _linhas.Clear();
            // Values, times and arrivals of the previous catalogue are dropped, so nothing shows
            // until a new packet arrives.
            _valores.Clear();
            _vistoEm.Clear();
            _chegando.Clear();
            List<CampoCatalogo> campos = new List<CampoCatalogo>();
            foreach (CampoCatalogo c in cat.Campos)
            {
                // A null IncluirCampo keeps every field.
                if (IncluirCampo == null || IncluirCampo(c)) campos.Add(c);
            }
            // Stable by group: fields of one group stay in catalogue order.
            campos = new List<CampoCatalogo>(System.Linq.Enumerable.OrderBy(campos, c => c.Grupo));
            foreach (CampoCatalogo c in campos)
            {
                // Cells in column order: group id, group name, field name, the TextoAusente
                // placeholder, unit and an empty "há".
                int i = _dgv.Rows.Add(c.Grupo, NomeGrupo(cat, c.Grupo), c.Nome, TextoAusente, c.Unidade, string.Empty);
                DataGridViewRow linha = _dgv.Rows[i];
                // Every later pass reads the field back from this Tag.
                linha.Tag = c;
                _linhas.Add(linha);
            }
            // _chegando is empty here, so every row starts grey on the default background.
            PintarChegada();
            Montado?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Linear search where the first match wins. An unknown id falls back to its invariant
        /// text, e.g. 7 gives "7".
        /// </summary>
        private static string NomeGrupo(CatalogoDispositivo cat, int id)
        {
            foreach (GrupoCatalogo g in cat.Grupos)
            {
                if (g.Id == id) return g.Nome;
            }
            return id.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Aplica um pacote. False quando o pacote não traz nenhum dos grupos que a grade mostra
        /// (gateway antigo, que não repassa os grupos).
        /// </summary>
        public bool AtualizarPacote(JObject pacote)
        {
            // When "dados" is missing or not an object, no value is read, but the arrival marks
            // below still apply.
            JObject dados = pacote["dados"] as JObject;
            DateTime agora = DateTime.UtcNow;
            // A packet without "grupos_envio" leaves no group marked as arriving, though the older
            // times stay.
            _chegando.Clear();
            if (pacote["grupos_envio"] is JArray grupos)
            {
                foreach (JToken g in grupos)
                {
                    // Entries that are not integers are skipped.
                    if (g.Type != JTokenType.Integer) continue;
                    _chegando.Add((int)g);
                    _vistoEm[(int)g] = agora;
                }
            }
            // With no rows there is nothing to miss, so an empty grid always reports success.
            bool trouxe = _linhas.Count == 0;
            foreach (DataGridViewRow linha in _linhas)
            {
                CampoCatalogo c = (CampoCatalogo)linha.Tag;
                // For group 5 and key "temp" this reads dados["grupo_5"]["temp"]. A missing group
                // object or key gives null.
                JToken v = (dados?["grupo_" + c.Grupo.ToString(CultureInfo.InvariantCulture)] as JObject)?[c.Chave];
                // Fields absent from this packet keep the text from earlier packets.
                if (v == null) continue;
                trouxe = true;
                _valores[c] = v;
                linha.Cells["colUltimoValor"].Value = Exibir(c, v);
            }
            PintarChegada();
            AtualizarTempos();
            PacoteAplicado?.Invoke(this, EventArgs.Empty);
            return trouxe;
        }

        /// <summary>
        /// Booleans become the translated yes/no text, and integers go through TextoOpcao with the
        /// field. Floats use the current culture, e.g. 3.5 shows as "3,5" under a comma-decimal
        /// culture. Strings show as they are, and any other token shows as compact JSON.
        /// </summary>
        private static string Exibir(CampoCatalogo c, JToken v)
        {
            switch (v.Type)
            {
                case JTokenType.Boolean:
                    return Class.LanguageManager.T((bool)v ? "ConfigDispositivo_Sim" : "ConfigDispositivo_Nao");
                case JTokenType.Integer:
                    return FormatoValorCatalogo.TextoOpcao(c, (long)v);
                case JTokenType.Float:
                    return ((double)v).ToString(CultureInfo.CurrentCulture);
                case JTokenType.String:
                    return (string)v;
                default:
                    return v.ToString(Formatting.None);
            }
        }

        /// <summary>
        /// Arriving rows get CorLinhaChegando with the default text colour; the other rows get the
        /// default background with grey text.
        /// </summary>
        private void PintarChegada()
        {
            foreach (DataGridViewRow linha in _linhas)
            {
                bool chegando = EstaChegando(((CampoCatalogo)linha.Tag).Grupo);
                linha.DefaultCellStyle.BackColor = chegando ? CorLinhaChegando : Color.Empty;
                linha.DefaultCellStyle.ForeColor = chegando ? Color.Empty : SystemColors.GrayText;
            }
        }

        /// <summary>Reescreve a coluna "há" (segundos desde que o grupo chegou pela última vez).</summary>
        public void AtualizarTempos()
        {
            foreach (DataGridViewRow linha in _linhas)
            {
                linha.Cells["colHa"].Value = TextoHa(HaSegundos(((CampoCatalogo)linha.Tag).Grupo));
            }
        }

        /// <summary>
        /// Null when the group has not been seen since the last Montar. The difference is clamped
        /// at zero and truncated, e.g. 12.9 s gives 12.
        /// </summary>
        private int? HaSegundos(int grupo)
        {
            if (!_vistoEm.TryGetValue(grupo, out DateTime em)) return null;
            return (int)Math.Max(0, (DateTime.UtcNow - em).TotalSeconds);
        }

        /// <summary>
        /// No time gives an empty cell; otherwise the seconds go into the translated pattern.
        /// </summary>
        private static string TextoHa(int? segundos)
        {
            return segundos.HasValue ? string.Format(CultureInfo.CurrentCulture,
                Class.LanguageManager.T("ConfigDispositivo_Ha_Segundos"), segundos.Value) : string.Empty;
        }

        public JToken ValorRecebido(CampoCatalogo campo)
        {
            // Null for a null field or for a field that has not received a value since Montar.
            return campo != null && _valores.TryGetValue(campo, out JToken v) ? v : null;
        }

        /// <summary>O grupo veio em "grupos_envio" do último pacote.</summary>
        public bool EstaChegando(int grupo) => _chegando.Contains(grupo);

        /// <summary>Grupo 0 = todos; a busca olha nome e chave do campo.</summary>
        public void Filtrar(int grupo, string busca)
        {
            // A null or blank search turns off the text condition.
            string b = (busca ?? string.Empty).Trim();
            _dgv.CurrentCell = null;
            foreach (DataGridViewRow linha in _linhas)
            {
                CampoCatalogo c = (CampoCatalogo)linha.Tag;
                // A row shows only when all three conditions hold. For example, grupo 2 with busca
                // "temp" shows the group-2 rows whose name or key contains "temp"; grupo 0 or
                // below accepts every group.
                linha.Visible = (grupo <= 0 || c.Grupo == grupo)
                    && (b.Length == 0 || Contem(c.Nome, b) || Contem(c.Chave, b))
                    && (FiltroExtra == null || FiltroExtra(c));
            }
            Filtrado?.Invoke(this, EventArgs.Empty);
        }

        private static bool Contem(string texto, string parte)
        {
            // Case and diacritics are ignored under the current culture, so "agua" matches "Água".
            // A null text never matches.
            return texto != null && CultureInfo.CurrentCulture.CompareInfo.IndexOf(
                texto, parte, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }

        /// <summary>
        /// One entry per field row, hidden ones included. The group name and shown value come from
        /// the cells, the raw value from _valores, and the "há" value is computed at call time.
        /// </summary>
        public List<LinhaExportacaoRecebendo> LinhasParaExportar()
        {
            List<LinhaExportacaoRecebendo> lista = new List<LinhaExportacaoRecebendo>();
            foreach (DataGridViewRow linha in _linhas)
            {
                CampoCatalogo c = (CampoCatalogo)linha.Tag;
                int? ha = HaSegundos(c.Grupo);
                lista.Add(new LinhaExportacaoRecebendo
                {
                    GrupoId = c.Grupo,
                    Grupo = Convert.ToString(linha.Cells["colGrupo"].Value, CultureInfo.CurrentCulture),
                    Campo = c,
                    Valor = ValorRecebido(c),
                    ValorExibido = Convert.ToString(linha.Cells["colUltimoValor"].Value, CultureInfo.CurrentCulture),
                    HaTexto = TextoHa(ha),
                    HaSegundos = ha,
                    Chegando = EstaChegando(c.Grupo)
                });
            }
            return lista;
        }
    }
}
