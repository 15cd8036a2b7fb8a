/*
 * Turns a parameter file exported from a device into a plan of what to apply, and builds the
 * confirmation text. The file is either a JSON document or the Excel sheet. Ler chooses the reader
 * through ExportacaoDispositivo.EhJson, and both readers yield the same list of keys with raw,
 * displayed and edited values. For each entry, Planejar checks the catalog entry (MotivoFora),
 * picks a cell (CelulaDoItem), validates it with FormatoValorCatalogo.Converter and compares it
 * with the device's current values. The entry then lands in exactly one of three lists: changing,
 * equal or ignored. Resumo renders that plan as text. Read failures surface as ExcecaoImportacao
 * carrying a text key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Lê um arquivo que veio de outro aparelho e decide o que aplicar no bloco de
    /// execução. Recebe o Excel do formulário ou o JSON da biblioteca.
    /// </summary>
    public sealed class ParametroImportado
    {
        /// <summary>
        /// Looked up in the catalog through the buscar callback in Planejar.
        /// </summary>
        public string Chave { get; set; }

        /// <summary>Valor cru do JSON. Null quando a célula veio vazia.</summary>
        public JToken Valor { get; set; }

        /// <summary>Texto exibido (idioma de quem exportou).</summary>
        public string TextoValor { get; set; }

        /// <summary>Valor editado na célula Valor Novo, como texto digitado.</summary>
        public string TextoNovo { get; set; }
    }

    public sealed class ArquivoImportado
    {
        public bool EhJson { get; set; }
        public string Tipo { get; set; }
        public long DeviceId { get; set; }
        public string Apelido { get; set; }
        public string Idioma { get; set; }
        /// <summary>
        /// Kept in file order without removing duplicates, so a repeated key is planned once per
        /// occurrence.
        /// </summary>
        public List<ParametroImportado> Parametros { get; } = new List<ParametroImportado>();
    }

    public sealed class ItemImportacao
    {
        public ParametroCatalogo Parametro { get; set; }
        public string Chave { get; set; }

        /// <summary>Célula que vai para o bloco de execução. Null nos ignorados.</summary>
        public object Celula { get; set; }

        public JToken Valor { get; set; }

        /// <summary>Chave de texto do motivo, nos ignorados.</summary>
        public string MotivoChave { get; set; }
    }

    public sealed class PlanoImportacao
    {
        public ArquivoImportado Arquivo { get; set; }
        /// <summary>
        /// Planejar adds each imported entry to exactly one of Mudam, Iguais and Ignorados.
        /// </summary>
        public List<ItemImportacao> Mudam { get; } = new List<ItemImportacao>();
        public List<ItemImportacao> Iguais { get; } = new List<ItemImportacao>();
        public List<ItemImportacao> Ignorados { get; } = new List<ItemImportacao>();
        /// <summary>
        /// Comes from comparing the origin and destination types passed to Planejar, not from the
        /// file's own type field.
        /// </summary>
        public bool OutroTipo { get; set; }
        /// <summary>
        /// False whenever either id is zero, so a file or device with no id never counts as another
        /// device.
        /// </summary>
        public bool OutroDispositivo { get; set; }
    }

    /// <summary>
    /// Falha de leitura. O formulário mostra a chave traduzida.
    /// </summary>
    public sealed class ExcecaoImportacao : Exception
    {
        /// <summary>
        /// The message is the untranslated key; the form translates Chave and shows Detalhe beside
        /// it.
        /// </summary>
        public ExcecaoImportacao(string chave, string detalhe) : base(chave)
        {
            Chave = chave;
            Detalhe = detalhe ?? string.Empty;
        }

        public string Chave { get; private set; }
        public string Detalhe { get; private set; }
    }

    public static class ImportacaoDispositivo
    {
        public const string TipoReader = "parametros_reader";
        public const string TipoGateway = "parametros_gateway";

        public const string FiltroArquivos =
            "Excel / JSON (*.xlsx;*.json)|*.xlsx;*.json|Excel (*.xlsx)|*.xlsx|JSON (*.json)|*.json";

        public const string ChaveArquivoDeReader = "ConfigDispositivo_Imp_ArquivoDeReader";
        public const string ChaveArquivoDeGateway = "ConfigDispositivo_Imp_ArquivoDeGateway";
        public const string ChaveNaoEhParametros = "ConfigDispositivo_Imp_NaoEhParametros";

        /// <summary>
        /// Resumo lists at most this many lines per list, then adds one line with the remaining
        /// count.
        /// </summary>
        private const int MaximoLinhasPorLista = 12;

        /// <summary>Mesmas colunas do modelo.</summary>
        private const int ColunaChaveExcel = 3;
        /// <summary>
        /// Column holding the displayed value at export time.
        /// </summary>
        private const int ColunaValorExcel = 6;
        /// <summary>
        /// Column the user fills with a new value.
        /// </summary>
        private const int ColunaNovoExcel = 7;

        public static ArquivoImportado Ler(string caminho)
        {
            if (!ExportacaoDispositivo.EhJson(caminho))
            {
                return LerExcel(caminho);
            }
            return LerJson(caminho);
        }

        private static ArquivoImportado LerJson(string caminho)
        {
            JObject raiz;
            try
            {
                // A file that is not a JSON object fails parsing and becomes ArquivoInvalido. File
                // access errors are not caught here.
                raiz = JObject.Parse(File.ReadAllText(caminho, Encoding.UTF8));
            }
            catch (JsonException ex)
            {
                throw new ExcecaoImportacao("ConfigDispositivo_Imp_ArquivoInvalido", ex.Message);
            }

            // A missing header field becomes an empty string, and a missing or non-integer device
            // id becomes 0.
            ArquivoImportado arq = new ArquivoImportado
            {
                EhJson = true,
                Tipo = (string)raiz["tipo"] ?? string.Empty,
                DeviceId = LongOuZero(raiz["device_id"]),
                Apelido = (string)raiz["apelido"] ?? string.Empty,
                Idioma = (string)raiz["idioma"] ?? string.Empty,
            };

            JArray parametros = raiz["parametros"] as JArray;
            if (parametros == null)
            {
                // Without a parametros array, the file is rejected as not being a parameter file.
                throw new ExcecaoImportacao(ChaveNaoEhParametros, Path.GetFileName(caminho));
            }
            foreach (JToken t in parametros)
            {
                JObject obj = t as JObject;
                string chave = obj == null ? null : (string)obj["chave"];
                // Entries that are not objects, or that have no key, are skipped silently.
                if (string.IsNullOrEmpty(chave)) continue;

                JToken valor = obj["valor"];
                arq.Parametros.Add(new ParametroImportado
                {
                    Chave = chave,
                    Valor = valor == null || valor.Type == JTokenType.Null ? null : valor,
                    TextoValor = (string)obj["valor_exibido"] ?? string.Empty,
                    TextoNovo = (string)obj["novo_valor"] ?? string.Empty,
                });
            }
            return arq;
        }

        private static ArquivoImportado LerExcel(string caminho)
        {
            ArquivoImportado arq = new ArquivoImportado { EhJson = false, Tipo = string.Empty, Idioma = string.Empty };

            // ReadWrite sharing lets the file be read while another process still has it open.
            using (FileStream stream = File.Open(caminho, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (ExcelPackage excel = new ExcelPackage(stream))
            {
                if (excel.Workbook.Worksheets.Count == 0)
                {
                    throw new ExcecaoImportacao("ConfigDispositivo_Imp_ArquivoInvalido", Path.GetFileName(caminho));
                }

                ExcelWorksheet aba = null;
                // Only the first worksheet is read.
                foreach (ExcelWorksheet w in excel.Workbook.Worksheets) { aba = w; break; }
                if (aba == null || aba.Dimension == null)
                {
                    throw new ExcecaoImportacao("ConfigDispositivo_Imp_ArquivoInvalido", Path.GetFileName(caminho));
                }

                // The header holds the device id in B1 and the nickname in B2. A non-numeric id
                // becomes 0, which turns off the other-device check.
                arq.DeviceId = LongOuZero(TextoExcel(aba.Cells[1, 2].Value));
                arq.Apelido = TextoExcel(aba.Cells[2, 2].Value);

                int ultimaLinha = aba.Dimension.End.Row;
                int linhaTitulos = LinhaTitulos(aba, ultimaLinha);
                if (linhaTitulos < 0)
                {
                    throw new ExcecaoImportacao(ChaveNaoEhParametros, Path.GetFileName(caminho));
                }

                // Every row after the title row with a non-blank key in column 3 becomes a
                // parameter. Blank rows are skipped rather than ending the scan.
                for (int r = linhaTitulos + 1; r <= ultimaLinha; r++)
                {
                    string chave = TextoExcel(aba.Cells[r, ColunaChaveExcel].Value).Trim();
                    if (chave.Length == 0) continue;

                    arq.Parametros.Add(new ParametroImportado
                    {
                        Chave = chave,
                        TextoValor = TextoExcel(aba.Cells[r, ColunaValorExcel].Value),
                        TextoNovo = TextoExcel(aba.Cells[r, ColunaNovoExcel].Value),
                    });
                }
            }
            return arq;
        }

        /// <summary>Linha do título das tabelas: a que vem logo depois da primeira linha com as três primeiras colunas em branco.</summary>
        private static int LinhaTitulos(ExcelWorksheet aba, int ultima)
        {
            // The scan stops before the last row, so the returned title row is always inside the
            // used range. For example, a blank row 3 gives titles at row 4 and data from row 5. If
            // no blank row is found, the result is -1.
            for (int r = 2; r < ultima; r++)
            {
                bool codigoVazio = TextoExcel(aba.Cells[r, 1].Value).Length == 0;
                bool tagVazia = TextoExcel(aba.Cells[r, 2].Value).Length == 0;
                bool parametroVazio = TextoExcel(aba.Cells[r, 3].Value).Length == 0;
                if (codigoVazio && tagVazia && parametroVazio)
                {
                    return r + 1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Texto da célula sem o formato do Excel. Em número devolve o valor cru em
        /// invariante, então 1.5 vira "1.5" na cultura de quem importa.
        /// </summary>
        private static string TextoExcel(object valor)
        {
            if (valor == null) return string.Empty;
            // Whole numbers lose their fraction: 5.0 gives "5", and 2.0000000001 is within 1e-9 so
            // it also gives "5"-style output, here "2". Values at or above 1e15 keep double
            // formatting.
            if (valor is double dbl)
            {
                double arredondado = Math.Round(dbl);
                if (Math.Abs(dbl - arredondado) < 1e-9 && Math.Abs(dbl) < 1e15)
                {
                    return ((long)arredondado).ToString(CultureInfo.InvariantCulture);
                }
                return dbl.ToString(CultureInfo.InvariantCulture);
            }
            return Convert.ToString(valor, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        private static long LongOuZero(object valor)
        {
            if (valor == null) return 0;
            // Tokens are read through their text, so "42" and " 42 " both give 42, while "4.2" or
            // "abc" give 0.
            string texto = valor is JToken jt ? jt.ToString() : Convert.ToString(valor, CultureInfo.InvariantCulture);
            if (texto == null) texto = string.Empty;
            long n;
            return long.TryParse(texto.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
        }

        /// <summary>
        /// Chave de aviso quando o tipo do arquivo não bate com a tela aberta. Excel não
        /// avisa: o cabeçalho do dispositivo não guarda o tipo, só o id e o apelido.
        /// </summary>
        public static string ConferirTipo(ArquivoImportado arq, string tipoOrigem)
        {
            // Excel files never warn, because their type is left empty.
            if (!arq.EhJson) return null;
            if (string.Equals(arq.Tipo, tipoOrigem, StringComparison.OrdinalIgnoreCase)) return null;

            if (string.Equals(arq.Tipo, TipoReader, StringComparison.OrdinalIgnoreCase)) return ChaveArquivoDeReader;
            if (string.Equals(arq.Tipo, TipoGateway, StringComparison.OrdinalIgnoreCase)) return ChaveArquivoDeGateway;
            // Any other type, including an empty one, is treated as not being a parameter file.
            return ChaveNaoEhParametros;
        }

        public static string NomeTipo(string tipo)
        {
            // Any value other than the gateway type, null included, is named Reader.
            return string.Equals(tipo, TipoGateway, StringComparison.OrdinalIgnoreCase) ? "Gateway" : "Reader";
        }

        /// <summary>
        /// Separa o arquivo em mudam, iguais e ignorados. Não aplica nada e não consulta o banco.
        /// </summary>
        public static PlanoImportacao Planejar(ArquivoImportado arq, string tipoOrigem, string tipoDestino,
            long deviceIdDestino, string idiomaDestino,
            Func<string, ParametroCatalogo> buscar, Func<ParametroCatalogo, int> maxTexto,
            IDictionary<string, JToken> valoresDispositivo)
        {
            PlanoImportacao plano = new PlanoImportacao
            {
                Arquivo = arq,
                OutroTipo = !string.Equals(tipoOrigem, tipoDestino, StringComparison.OrdinalIgnoreCase),
                OutroDispositivo = arq.DeviceId != 0 && deviceIdDestino != 0 && arq.DeviceId != deviceIdDestino,
            };

            // Texto exibido só vale quando o arquivo é do mesmo idioma de quem importa.
            bool mesmoIdioma = !string.IsNullOrEmpty(arq.Idioma)
                && string.Equals(arq.Idioma, idiomaDestino ?? string.Empty, StringComparison.OrdinalIgnoreCase);

            foreach (ParametroImportado item in arq.Parametros)
            {
                // buscar returns null for keys the catalog lacks, and MotivoFora files those
                // entries as NaoExiste.
                ParametroCatalogo p = buscar(item.Chave);
                ItemImportacao ii = new ItemImportacao { Parametro = p, Chave = item.Chave };

                string motivo = MotivoFora(p, item.Chave, plano);
                if (motivo != null)
                {
                    ii.MotivoChave = motivo;
                    plano.Ignorados.Add(ii);
                    continue;
                }

                object celula = CelulaDoItem(p, item, arq.EhJson, mesmoIdioma);
                // Null means no value could be found. The sentinel means text was present but did
                // not resolve, which earns a different reason.
                if (celula == null || ReferenceEquals(celula, CelulaInvalida))
                {
                    ii.MotivoChave = celula == null ? "ConfigDispositivo_Imp_Motivo_SemValor" : "ConfigDispositivo_Erro_ValorInvalido";
                    plano.Ignorados.Add(ii);
                    continue;
                }

                JToken normalizado;
                string motivoConversao;
                if (!FormatoValorCatalogo.Converter(p, celula, maxTexto(p), out normalizado, out motivoConversao))
                {
                    // Valor que o formulário não aceitaria ao digitar: fora. Só fica entre
                    // os iguais quando bate exatamente com o dispositivo.
                    if (IgualAoDispositivo(p, celula, valoresDispositivo))
                    {
                        ii.Celula = celula;
                        plano.Iguais.Add(ii);
                        continue;
                    }
                    ii.MotivoChave = motivoConversao ?? "ConfigDispositivo_Erro_ValorInvalido";
                    plano.Ignorados.Add(ii);
                    continue;
                }

                // Keeps the original cell when the normalized value has no cell form.
                ii.Celula = FormatoValorCatalogo.ValorCelula(p, normalizado) ?? celula;
                ii.Valor = normalizado;

                JToken atual;
                // Both sides are normalized, so a device value of true and a file value of 1 both
                // become "1" and count as equal. A key missing from the device values always lands
                // in Mudam.
                bool igual = valoresDispositivo != null
                    && valoresDispositivo.TryGetValue(p.Chave, out atual)
                    && atual != null
                    && JToken.DeepEquals(Normalizar(atual), Normalizar(normalizado));

                (igual ? plano.Iguais : plano.Mudam).Add(ii);
            }

            return plano;
        }

        private static bool IgualAoDispositivo(ParametroCatalogo p, object celula, IDictionary<string, JToken> valores)
        {
            JToken atual;
            // Returns false when there are no device values, the key is absent or the value is
            // null.
            if (valores == null || !valores.TryGetValue(p.Chave, out atual) || atual == null) return false;

            object exibido = FormatoValorCatalogo.ValorCelula(p, atual);
            if (exibido == null) return false;

            string texto = Convert.ToString(celula, CultureInfo.CurrentCulture) ?? string.Empty;
            string textoAtual = Convert.ToString(exibido, CultureInfo.CurrentCulture) ?? string.Empty;
            // For non-text parameters the comparison trims both sides and turns commas into dots,
            // so "1,5" equals "1.5". Text parameters must match exactly.
            if (!p.EhTextual)
            {
                texto = texto.Trim().Replace(',', '.');
                textoAtual = textoAtual.Trim().Replace(',', '.');
            }
            return string.Equals(texto, textoAtual, StringComparison.Ordinal);
        }

        /// <summary>
        /// These keys are always ignored, with their own reason, before any other check.
        /// </summary>
        private static readonly Dictionary<string, string> SempreFora = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "role", "ConfigDispositivo_Imp_Motivo_Papel" },
            { "profile", "ConfigDispositivo_Imp_Motivo_Perfil" },
        };

        /// <summary>
        /// These keys are ignored only when the file comes from a different device.
        /// </summary>
        private static readonly HashSet<string> ProprioDoDispositivo = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "apelido",
            "id_sensor",
            "sim",
        };

        private static string MotivoFora(ParametroCatalogo p, string chave, PlanoImportacao plano)
        {
            // The order of the checks decides which reason is reported: not found, fixed
            // exclusion, not editable, other type, then device-specific.
            if (p == null) return "ConfigDispositivo_Imp_Motivo_NaoExiste";

            string fixo;
            if (SempreFora.TryGetValue(chave, out fixo)) return fixo;

            if (!p.Editavel || p.Tipo == "senha" || p.Tipo == "acao" || p.AcaoSemArgumento)
            {
                return "ConfigDispositivo_Imp_Motivo_NaoEditavel";
            }
            // Across device types, only parameters whose Papel is "ambos" can be imported.
            if (plano.OutroTipo && !string.Equals(p.Papel, "ambos", StringComparison.OrdinalIgnoreCase))
            {
                return "ConfigDispositivo_Imp_Motivo_SoDoOutroTipo";
            }
            if (plano.OutroDispositivo && ProprioDoDispositivo.Contains(chave))
            {
                return "ConfigDispositivo_Imp_Motivo_Proprio";
            }
            return null;
        }

        /// <summary>
        /// Para o JSON, o texto editado ganha quando o idioma bate; senão entra o valor cru,
        /// e sem ele o texto novo só vale no mesmo idioma. Para o Excel só o texto: o Valor
        /// Novo, quando preenchido, senão o Valor.
        /// </summary>
        private static object CelulaDoItem(ParametroCatalogo p, ParametroImportado item, bool ehJson, bool mesmoIdioma)
        {
            // JSON example: in the same language, with valor_exibido "Sim" and novo_valor "Não",
            // the edited text wins. If novo_valor equals valor_exibido, the raw valor is used
            // instead.
            if (ehJson)
            {
                bool editado = mesmoIdioma
                    && !string.IsNullOrEmpty(item.TextoNovo)
                    && !string.Equals(item.TextoNovo, item.TextoValor, StringComparison.Ordinal);
                if (editado)
                {
                    return CelulaDoTexto(p, item.TextoNovo) ?? CelulaInvalida;
                }
                if (item.Valor != null)
                {
                    return FormatoValorCatalogo.ValorCelula(p, item.Valor);
                }
                // With no raw value, the edited text is used only when the languages match.
                // Otherwise the result is null, which means no value.
                return mesmoIdioma ? CelulaDoTexto(p, item.TextoNovo) : null;
            }

            // A whitespace-only new value falls back to the Valor column. A new value that does
            // not resolve becomes the sentinel, while an unresolved Valor column gives null.
            if (!string.IsNullOrWhiteSpace(item.TextoNovo))
            {
                return CelulaDoTexto(p, item.TextoNovo) ?? CelulaInvalida;
            }
            return CelulaDoTexto(p, item.TextoValor);
        }

        /// <summary>
        /// Texto puro fica como veio (pode ser de propósito). Booleano e lista precisam
        /// virar o que a célula aceita; o resto sai sem espaços nas pontas. Texto que não
        /// resolve volta null.
        /// </summary>
        public static object CelulaDoTexto(ParametroCatalogo p, string texto)
        {
            if (texto == null) return null;
            string sem = texto.Trim();
            // Text parameters keep the original text untrimmed, even when it is empty. They still
            // go on to Converter.
            if (p.EhTextual) return texto;
            if (sem.Length == 0) return null;

            if (p.Tipo == "bool")
            {
                bool b;
                return LerBool(sem, out b) ? (object)b : null;
            }
            if (p.Tipo == "lista")
            {
                // Options are matched by trimmed display text, ignoring case under the current
                // culture. When nothing matches, the text is parsed as an integer, so "3" becomes
                // 3L.
                foreach (OpcaoCatalogo op in p.Opcoes)
                {
                    if (string.Equals((op.Texto ?? string.Empty).Trim(), sem, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return op.Valor;
                    }
                }
                long n;
                return long.TryParse(sem, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? (object)n : null;
            }
            // Every other type returns the trimmed text for Converter to validate.
            return sem;
        }

        private static bool LerBool(string t, out bool valor)
        {
            valor = false;
            string s = t.Trim();

            // The translated yes and no words are tried before the fixed list.
            if (string.Equals(s, LanguageManager.T("ConfigDispositivo_Sim"), StringComparison.CurrentCultureIgnoreCase))
            {
                valor = true;
                return true;
            }
            if (string.Equals(s, LanguageManager.T("ConfigDispositivo_Nao"), StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            switch (s.ToLowerInvariant())
            {
                // "x" also counts as true.
                case "true": case "verdadeiro": case "sim": case "yes": case "si": case "sí": case "1": case "x":
                    valor = true;
                    return true;
                case "false": case "falso": case "nao": case "não": case "no": case "0": case "":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Bool vira "1"/"0" e número vira texto, para a igualdade bater entre fontes diferentes.</summary>
        private static JToken Normalizar(JToken t)
        {
            // Null becomes a JSON null token, so DeepEquals can still compare it.
            if (t == null) return JValue.CreateNull();
            if (t.Type == JTokenType.Boolean)
            {
                return new JValue((bool)t ? "1" : "0");
            }
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                // Numbers become invariant text, so integer 1 and float 1.0 both become "1".
                return new JValue(Convert.ToString(((JValue)t).Value, CultureInfo.InvariantCulture));
            }
            return t;
        }

        /// <summary>
        /// Texto do aviso antes de aplicar. Cada lista mostra no máximo MaximoLinhasPorLista linhas.
        /// </summary>
        public static string Resumo(PlanoImportacao plano, string nomeArquivo, string tipoOrigem,
            Func<ParametroCatalogo, string> textoAtual)
        {
            StringBuilder sb = new StringBuilder();
            ArquivoImportado arq = plano.Arquivo;

            // For example, a gateway file from device 42 nicknamed P1 reads "Gateway 42 (P1)". The
            // id and nickname are left out when they are empty.
            string dispositivo = NomeTipo(tipoOrigem);
            if (arq.DeviceId != 0)
            {
                dispositivo += " " + arq.DeviceId.ToString(CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(arq.Apelido))
            {
                dispositivo += " (" + arq.Apelido + ")";
            }

            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Arquivo"), nomeArquivo, dispositivo));

            if (plano.OutroTipo)
            {
                sb.AppendLine(LanguageManager.T("ConfigDispositivo_Imp_Resumo_OutroTipo"));
            }
            if (plano.OutroDispositivo)
            {
                sb.AppendLine(LanguageManager.T("ConfigDispositivo_Imp_Resumo_OutroDispositivo"));
            }

            sb.AppendLine();
            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Mudam"), plano.Mudam.Count));
            int n = 0;
            foreach (ItemImportacao m in plano.Mudam)
            {
                // The check runs before each item is written. With 15 items, 12 lines are shown
                // followed by "3 more". With exactly 12 items, no extra line is added.
                if (n++ == MaximoLinhasPorLista)
                {
                    sb.AppendLine("   " + string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Mais"), plano.Mudam.Count - MaximoLinhasPorLista));
                    break;
                }
                string novo = FormatoValorCatalogo.Exibir(m.Parametro, m.Valor);
                // When the current text is empty, only the new value is shown, with no arrow.
                string atual = textoAtual(m.Parametro) ?? string.Empty;
                sb.AppendLine("   - " + m.Parametro.Nome + ": " + (atual.Length == 0 ? novo : atual + "  ->  " + novo));
            }

            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Iguais"), plano.Iguais.Count));

            // Os motivos esperados (não existe, não editável, só do outro tipo, sem valor)
            // ficam só no total de ignorados.
            List<ItemImportacao> comMotivo = new List<ItemImportacao>();
            // Counts every expected reason, not only missing values, and is passed as the second
            // format argument.
            int semValor = 0;
            foreach (ItemImportacao i in plano.Ignorados)
            {
                if (i.MotivoChave == "ConfigDispositivo_Imp_Motivo_NaoExiste"
                    || i.MotivoChave == "ConfigDispositivo_Imp_Motivo_NaoEditavel"
                    || i.MotivoChave == "ConfigDispositivo_Imp_Motivo_SoDoOutroTipo"
                    || i.MotivoChave == "ConfigDispositivo_Imp_Motivo_SemValor")
                {
                    semValor++;
                    continue;
                }
                comMotivo.Add(i);
            }

            sb.AppendLine(string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Ignorados"), plano.Ignorados.Count, semValor));
            n = 0;
            // Only unexpected reasons are listed one by one, with the same line limit.
            foreach (ItemImportacao i in comMotivo)
            {
                if (n++ == MaximoLinhasPorLista)
                {
                    sb.AppendLine("   " + string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Mais"), comMotivo.Count - MaximoLinhasPorLista));
                    break;
                }
                string nome = i.Parametro != null ? i.Parametro.Nome : i.Chave;
                sb.AppendLine("   - " + nome + ": " + LanguageManager.T(i.MotivoChave));
            }

            sb.AppendLine();
            sb.Append(LanguageManager.T("ConfigDispositivo_Imp_Resumo_Rodape"));
            return sb.ToString();
        }

        // Célula que nunca é um valor válido, para o item ir direto a ignorado com o motivo.
        private static readonly object CelulaInvalida = new object();
    }
}
