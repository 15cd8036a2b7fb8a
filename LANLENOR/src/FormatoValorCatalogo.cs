/*
 * Converts catalog parameter values between the device's JSON form and what a settings grid shows
 * and edits. Exibir builds display text and ValorCelula builds the cell value from a JToken, both
 * choosing first by EhTextual and then by Tipo. Converter goes the other way: it checks an edited
 * cell and returns either a JToken for the device or a LanguageManager error key. Decimal and
 * LerDecimal share the rule that a "dec" value is an integer scaled by Escala, and Faixa shows the
 * Min and Max bounds in that same scaled form.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Exibição, entrada válida, faixa e célula de um valor de parâmetro.
    /// Uma regra por tipo, em cima do catálogo — a tela não conhece cada bit.
    /// </summary>
    public static class FormatoValorCatalogo
    {
        public static string Exibir(ParametroCatalogo p, JToken v)
        {
            if (p == null || v == null || v.Type == JTokenType.Null) return string.Empty;

            // Text-like parameters show the raw value, and a number sent for a text parameter is
            // shown as its JSON text.
            if (p.EhTextual) return v.Type == JTokenType.String ? (string)v : v.ToString();

            // Values that are not integers, booleans or integer strings are shown as their raw
            // JSON text instead of failing.
            if (!TentarInteiro(v, out long n)) return v.ToString();

            switch (p.Tipo)
            {
                case "bool":
                    // Any non-zero value reads as yes, so 2 shows the same as 1.
                    return n == 0 ? LanguageManager.T("ConfigDispositivo_Nao") : LanguageManager.T("ConfigDispositivo_Sim");

                case "lista":
                    return TextoOpcao(p, n);

                case "dec":
                    return Decimal(p, n);

                default:
                    // int, acao and unknown types show the plain number in the current culture.
                    return n.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>O que a célula guarda: número para editar e ordenar, texto para exibir.</summary>
        public static object ValorCelula(ParametroCatalogo p, JToken v)
        {
            if (p == null || v == null || v.Type == JTokenType.Null) return null;
            if (p.EhTextual) return v.Type == JTokenType.String ? (string)v : v.ToString();
            // Values that cannot be read as integers give null, which leaves the cell empty.
            if (!TentarInteiro(v, out long n)) return null;

            switch (p.Tipo)
            {
                // bool cells hold a real bool and lista cells the raw long, while dec cells hold
                // the formatted text and other types the number as text.
                case "bool": return n != 0;
                case "lista": return n;
                case "dec": return Decimal(p, n);
                default: return n.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Transforma a célula editada no valor que o dispositivo aceita.
        /// </summary>
        public static bool Converter(ParametroCatalogo p, object celula, int maxTexto,
            out JToken valor, out string erroChave)
        {
            valor = null;
            erroChave = null;
            if (p == null) { erroChave = "ConfigDispositivo_Erro_ValorInvalido"; return false; }

            if (p.AcaoSemArgumento)
            {
                // The action has one allowed value, Min, and it is sent whatever the cell holds.
                valor = p.Min ?? 1;
                return true;
            }

            if (p.EhTextual)
            {
                // A null cell becomes an empty string, which passes only when PermiteVazio is set.
                string s = Convert.ToString(celula, CultureInfo.InvariantCulture) ?? string.Empty;
                if (s.Length == 0 && !p.PermiteVazio)
                { erroChave = "ConfigDispositivo_Erro_TextoVazio"; return false; }
                // The limit comes from the maxTexto argument, and zero or less turns the length
                // check off.
                if (maxTexto > 0 && s.Length > maxTexto)
                { erroChave = "ConfigDispositivo_Erro_TextoLongo"; return false; }
                valor = s;
                return true;
            }

            long n;
            switch (p.Tipo)
            {
                case "bool":
                    // Only a boxed true gives 1; anything else, including the string "true", sends
                    // 0.
                    valor = celula is bool b && b ? 1L : 0L;
                    return true;

                case "lista":
                    if (celula == null) { erroChave = "ConfigDispositivo_Erro_ValorInvalido"; return false; }
                    try { n = Convert.ToInt64(celula, CultureInfo.InvariantCulture); }
                    catch (Exception ex) when (ex is FormatException || ex is OverflowException)
                    { erroChave = "ConfigDispositivo_Erro_ValorInvalido"; return false; }
                    // The value must be one of the listed options, and lista values return here,
                    // so they skip the Min and Max check below.
                    if (!ExisteOpcao(p, n)) { erroChave = "ConfigDispositivo_Erro_ValorInvalido"; return false; }
                    valor = n;
                    return true;

                case "dec":
                    // The cell text is read in the current culture and scaled by Escala, so "1,5"
                    // with Escala 10 gives 15. That scaled value is then checked against Min and
                    // Max.
                    if (!LerDecimal(Convert.ToString(celula, CultureInfo.CurrentCulture), p.Escala, out n))
                    { erroChave = "ConfigDispositivo_Erro_ValorInvalido"; return false; }
                    break;

                default:
                    string txt = Convert.ToString(celula, CultureInfo.CurrentCulture)?.Trim() ?? string.Empty;
                    // Only an optional sign and digits are accepted, so "1.000" or "1e3" are
                    // rejected.
                    if (!long.TryParse(txt, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
                    { erroChave = "ConfigDispositivo_Erro_ValorInvalido"; return false; }
                    break;
            }

            // Bounds are inclusive: with Min 0 and Max 100, 100 passes and 101 returns the
            // out-of-range key.
            if ((p.Min.HasValue && n < p.Min.Value) || (p.Max.HasValue && n > p.Max.Value))
            { erroChave = "ConfigDispositivo_Erro_ForaDaFaixa"; return false; }
            valor = n;
            return true;
        }

        public static string Faixa(ParametroCatalogo p, int maxTexto)
        {
            if (p == null) return string.Empty;
            if (p.EhTextual)
                return maxTexto > 0 ? string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Faixa_Texto"), maxTexto) : string.Empty;
            // A range is shown only when both bounds exist, and never for single-value actions
            // whose Min equals Max.
            if ((p.Tipo == "int" || p.Tipo == "dec" || (p.Tipo == "acao" && !p.AcaoSemArgumento))
                && p.Min.HasValue && p.Max.HasValue)
            {
                // dec bounds are shown scaled, so Min 0 and Max 1000 with Escala 10 and Casas 1
                // show as 0.0 and 100.0 in the current culture.
                string mn = p.Tipo == "dec" ? Decimal(p, p.Min.Value) : p.Min.Value.ToString(CultureInfo.CurrentCulture);
                string mx = p.Tipo == "dec" ? Decimal(p, p.Max.Value) : p.Max.Value.ToString(CultureInfo.CurrentCulture);
                return string.Format(CultureInfo.CurrentCulture, LanguageManager.T("ConfigDispositivo_Faixa_Numero"), mn, mx);
            }
            return string.Empty;
        }

        public static string TextoOpcao(ParametroCatalogo p, long n)
        {
            foreach (OpcaoCatalogo o in p.Opcoes)
            {
                if (o.Valor == n) return o.Texto;
            }
            return n.ToString(CultureInfo.CurrentCulture);
        }

        public static string TextoOpcao(CampoCatalogo c, long n)
        {
            foreach (OpcaoCatalogo o in c.Opcoes)
            {
                if (o.Valor == n) return o.Texto;
            }
            return n.ToString(CultureInfo.CurrentCulture);
        }

        // ----- internos -----

        private static bool ExisteOpcao(ParametroCatalogo p, long n)
        {
            foreach (OpcaoCatalogo o in p.Opcoes)
            {
                if (o.Valor == n) return true;
            }
            return false;
        }

        private static string Decimal(ParametroCatalogo p, long n)
        {
            // Divides in decimal rather than floating point, so 1234 with Escala 100 and Casas 2
            // gives 12.34. This relies on the builder keeping Escala at 1 or more, and negative
            // Casas are treated as zero.
            decimal d = (decimal)n / p.Escala;
            return d.ToString("F" + Math.Max(0, p.Casas).ToString(CultureInfo.InvariantCulture),
                CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Aceita o que o usuário digitou em qualquer cultura: remove o separador
        /// de milhar e troca a vírgula decimal por ponto.
        /// </summary>
        private static bool LerDecimal(string texto, long escala, out long valorRadio)
        {
            valorRadio = 0;
            if (string.IsNullOrWhiteSpace(texto)) return false;

            string t = texto.Trim();
            t = t.Replace(" ", string.Empty);

            int ultimoVirg = t.LastIndexOf(',');
            int ultimoPonto = t.LastIndexOf('.');
            // When both separators appear, the later one is the decimal point: "1.234,5" drops the
            // dots and "1,234.5" drops the commas, both giving 1234.5. With only commas, each one
            // becomes a dot, so "1,234" reads as 1.234, not 1234.
            if (ultimoVirg >= 0 && ultimoPonto >= 0)
            {
                if (ultimoVirg > ultimoPonto)
                    t = t.Replace(".", string.Empty).Replace(',', '.');
                else
                    t = t.Replace(",", string.Empty);
            }
            else
            {
                t = t.Replace(',', '.');
            }

            NumberStyles estilo = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
            if (!decimal.TryParse(t, estilo, CultureInfo.InvariantCulture, out decimal d))
                return false;
            // Rounds half away from zero after scaling, so "2.25" with Escala 10 gives 22.5 and
            // then 23.
            valorRadio = (long)Math.Round(d * escala, MidpointRounding.AwayFromZero);
            return true;
        }

        private static bool TentarInteiro(JToken v, out long n)
        {
            n = 0;
            // Accepts integers, floats rounded half to even (2.5 gives 2), booleans as 1 or 0, and
            // integer strings in invariant culture.
            if (v.Type == JTokenType.Integer) { n = (long)v; return true; }
            if (v.Type == JTokenType.Float) { n = (long)Math.Round((double)v); return true; }
            if (v.Type == JTokenType.Boolean) { n = (bool)v ? 1 : 0; return true; }
            return v.Type == JTokenType.String && long.TryParse((string)v, NumberStyles.AllowLeadingSign,
                CultureInfo.InvariantCulture, out n);
        }
    }
}
