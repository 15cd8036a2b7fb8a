namespace LANLENOR.Class
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    // Perfil de alerta: niveis ordenados pelo percentual de inicio, cada um com a sua cor.
    //
    // O perfil Standard tem Id nulo e vive so em memoria.
    internal sealed class PerfilAlerta4X
    {
        public const int NIVEIS_MINIMO = 2;
        public const int NIVEIS_MAXIMO = 20;
        public const int TAMANHO_NOME = 15;

        private static readonly Color CorNormal = Color.FromArgb(0x1F, 0x9D, 0x63);
        private static readonly Color CorAtencao = Color.FromArgb(0xD4, 0x9A, 0x00);
        private static readonly Color CorAlerta = Color.FromArgb(0xE8, 0x59, 0x0C);
        private static readonly Color CorAcima = Color.FromArgb(0xC4, 0x2B, 0x1C);

        private readonly List<NivelAlerta4X> mNiveis;

        public PerfilAlerta4X(int? id, string titulo, IEnumerable<NivelAlerta4X> niveis)
        {
            Id = id;
            Titulo = titulo ?? string.Empty;
            // A null list gives a profile with no levels, and NivelDe then returns null.
            mNiveis = new List<NivelAlerta4X>(niveis ?? new NivelAlerta4X[0]);
            // Sorting on construction keeps NivelDe valid whatever order the caller passes;
            // List.Sort is not stable, so two levels with the same start may swap places.
            mNiveis.Sort((a, b) => a.InicioPercentual.CompareTo(b.InicioPercentual));
        }

        public int? Id { get; private set; }

        public string Titulo { get; private set; }

        public System.Collections.Generic.IList<NivelAlerta4X> Niveis
        {
            get { return mNiveis.AsReadOnly(); }
        }

        public bool EhStandard
        {
            get { return !Id.HasValue; }
        }

        public static PerfilAlerta4X Standard()
        {
            return new PerfilAlerta4X(null, LanguageManager.T("PerfilAlerta4X_Standard"), new[]
            {
                new NivelAlerta4X(LanguageManager.T("PerfilAlerta4X_Normal"), 0, CorNormal),
                new NivelAlerta4X(LanguageManager.T("PerfilAlerta4X_Atencao"), 50, CorAtencao),
                new NivelAlerta4X(LanguageManager.T("PerfilAlerta4X_Alerta"), 80, CorAlerta),
                new NivelAlerta4X(LanguageManager.T("PerfilAlerta4X_AcimaLimite"), 100, CorAcima),
            });
        }

        /// <summary>
        /// Percentage of valor against limite, e.g. 40 of 50 gives 80.0. Returns null for no limit,
        /// a limit of zero or below, or a NaN or infinite value.
        /// </summary>
        public static double? Percentual(double valor, double? limite)
        {
            if (limite == null || limite.Value <= 0 || double.IsNaN(valor) || double.IsInfinity(valor))
            {
                return null;
            }

            return valor / limite.Value * 100.0;
        }

        // Pior nivel cujo limiar o percentual ja alcancou. Os limiares sao intervalos fechados por baixo
        // (Normal >= 0, Atencao >= 50), entao 50,0 ja e Atencao.
        // Exceto nos niveis a partir de 100%: ali o intervalo e aberto por baixo, para que 100% exatos
        // continuem na faixa de aviso e so o que passa do limite entre no nivel "Acima".
        public NivelAlerta4X NivelDe(double percentual)
        {
            // An empty profile has no level to return; callers must handle null.
            if (mNiveis.Count == 0)
            {
                return null;
            }

            // Any percentage below the first start, including negatives, still falls in the lowest
            // level.
            var atual = mNiveis[0];
            for (var i = 1; i < mNiveis.Count; i++)
            {
                var nivel = mNiveis[i];
                // With the Standard levels, 100.0 stays Alerta and 100.01 becomes Acima; 50.0 is
                // already Atencao.
                if (nivel.InicioPercentual >= 100 ? percentual > nivel.InicioPercentual : percentual >= nivel.InicioPercentual)
                {
                    atual = nivel;
                }
            }

            return atual;
        }

        // Mistura duas cores no RGB. quanto entre 0 (so cor) e 1 (so com).
        public static Color Misturar(Color cor, Color com, double quanto)
        {
            // Clamped so a factor outside 0..1 cannot push a channel out of 0..255. Alpha is
            // dropped, so the result is always opaque.
            quanto = Math.Max(0, Math.Min(1, quanto));
            return Color.FromArgb(
                (int)Math.Round(cor.R + (com.R - cor.R) * quanto),
                (int)Math.Round(cor.G + (com.G - cor.G) * quanto),
                (int)Math.Round(cor.B + (com.B - cor.B) * quanto));
        }

        // Escurece cor em passos pequenos ate o contraste contra fundo alcancar contrasteMinimo.
        public static Color EscurecerAteContraste(Color cor, Color fundo, double contrasteMinimo)
        {
            var tentativa = cor;
            // Capped at 20 steps, so an unreachable contrast ends with the darkest
            // attempt instead of looping forever. Each step keeps 88% of every channel.
            for (var passo = 0; passo < 20 && Contraste(tentativa, fundo) < contrasteMinimo; passo++)
            {
                tentativa = Misturar(tentativa, Color.Black, 0.12);
            }

            return tentativa;
        }

        // Relacao de contraste WCAG entre duas cores opacas (1:1 a 21:1).
        public static double Contraste(Color a, Color b)
        {
            var la = Luminancia(a);
            var lb = Luminancia(b);
            // The 0.05 offset keeps black against black at 1:1 rather than dividing by zero.
            return (Math.Max(la, lb) + 0.05) / (Math.Min(la, lb) + 0.05);
        }

        private static double Luminancia(Color c)
        {
            return (0.2126 * Linear(c.R)) + (0.7152 * Linear(c.G)) + (0.0722 * Linear(c.B));
        }

        // Linearizacao sRGB: o canal vai de 8 bits bruto para luz relativa antes de ponderar as tres.
        private static double Linear(int canal)
        {
            var c = canal / 255.0;
            // Channels at or below 0.03928 use the linear part of the sRGB curve, the rest the
            // power curve.
            return c <= 0.03928 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
        }
    }
}
