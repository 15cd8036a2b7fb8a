using System;
using System.Collections.Generic;

namespace LANLENOR.Class
{
    // Uma opcao candidata na comparacao de nomes. Id liga a escolha do usuario de volta ao registro.
    public class Coincidencia
    {
        public int Id { get; set; }

        public string Texto { get; set; }

        // 0 a 1, usado apenas para desempate entre opcoes do mesmo nivel
        public double Pontuacao { get; set; }

        public NivelCoincidencia Nivel { get; set; }
    }

    public static class SimilaridadeTexto
    {
        // Quanto do nome tem que bater para o sistema falar que parece o mesmo.
        public const double LIMIAR_PARECIDA = 0.45;

        public const double LIMIAR_ESCRITA_DIFERENTE = 0.8;

        // Tamanho minimo para que um prefixo ou um texto contido no outro conte
        private const int MINIMO_PREFIXO = 3;

        private const int MINIMO_ERRO_DIGITACAO = 4;

        // Pontua duas cadeias de 0 a 1 (1 = identicas). E o que decide se o texto digitado bateu
        // com o que ja existe no banco ou se e um nome novo, entao o limiar do chamador importa
        // mais que o exato desta conta.
        public static double Pontuar(string a, string b)
        {
            string normalizadoA = IndiceBuscaSistema.Normalizar(a);
            string normalizadoB = IndiceBuscaSistema.Normalizar(b);

            // An empty input after normalization never matches anything, not even another empty
            // input.
            if (normalizadoA.Length == 0 || normalizadoB.Length == 0)
            {
                return 0;
            }

            if (string.Equals(normalizadoA, normalizadoB, StringComparison.Ordinal))
            {
                return 1;
            }

            bool haPalavraOrfa;
            double pontuacao = _PontuarPorPalavras(normalizadoA, normalizadoB, out haPalavraOrfa);
            double textoInteiro = _PontuarPorTextoInteiro(normalizadoA, normalizadoB);
            double contencao = _PontuarPorContencao(normalizadoA, normalizadoB);

            if (textoInteiro > pontuacao)
            {
                pontuacao = textoInteiro;
            }

            if (contencao > pontuacao)
            {
                pontuacao = contencao;
            }

            // Palavra a mais ou a menos afasta o resultado de "textos iguais" e cai na faixa
            // "escrita de outra maneira". Quem consegue bater sem palavra sobrando ou faltando,
            // como erro de letra no meio de um nome longo, pode continuar acima do limiar.
            if (haPalavraOrfa && pontuacao >= LIMIAR_ESCRITA_DIFERENTE)
            {
                // Just below LIMIAR_ESCRITA_DIFERENTE, so a name with an extra or missing word is
                // at most EscritaDiferente's lower neighbour, Parecida.
                pontuacao = 0.79;
            }

            return pontuacao;
        }

        public static NivelCoincidencia Classificar(string a, string b)
        {
            string normalizadoA = IndiceBuscaSistema.Normalizar(a);
            string normalizadoB = IndiceBuscaSistema.Normalizar(b);

            if (normalizadoA.Length == 0 || normalizadoB.Length == 0)
            {
                return NivelCoincidencia.Nenhuma;
            }

            if (string.Equals(normalizadoA, normalizadoB, StringComparison.Ordinal))
            {
                return NivelCoincidencia.MesmoNome;
            }

            // Normalized equality is checked first, so MesmoNome never depends on the score.
            return _NivelDaPontuacao(Pontuar(a, b));
        }

        // Melhores candidatos de um universo, do mais parecido para o menos, ja marcados com o nivel
        // que cada um chega perto. O universo entra pronto (ID e texto) para que quem chama possa ligar
        // a escolha do usuario de volta ao registro que ela representa.
        public static List<Coincidencia> Ranquear(string consulta, IEnumerable<Coincidencia> universo, int maximo)
        {
            List<Coincidencia> ranking = new List<Coincidencia>();

            // Returns an empty list for a null universe, maximo <= 0, or a query that is empty
            // after normalization. Null candidates and candidates without text are skipped.
            if (universo == null || maximo <= 0 || IndiceBuscaSistema.Normalizar(consulta).Length == 0)
            {
                return ranking;
            }

            foreach (Coincidencia candidato in universo)
            {
                if (candidato == null || string.IsNullOrEmpty(candidato.Texto))
                {
                    continue;
                }

                double pontuacao = Pontuar(consulta, candidato.Texto);
                NivelCoincidencia nivel = _NivelDaPontuacao(pontuacao);

                // Mesmo depois de normalizado (acento, hifen, caixa alta) o nome continua sendo o
                // mesmo, e vira "Mesmo nome".
                if (string.Equals(
                        IndiceBuscaSistema.Normalizar(consulta),
                        IndiceBuscaSistema.Normalizar(candidato.Texto),
                        StringComparison.Ordinal))
                {
                    nivel = NivelCoincidencia.MesmoNome;
                }

                if (nivel == NivelCoincidencia.Nenhuma)
                {
                    continue;
                }

                Coincidencia encontrado = new Coincidencia
                {
                    Id = candidato.Id,
                    Texto = candidato.Texto,
                    Pontuacao = pontuacao,
                    Nivel = nivel
                };

                ranking.Add(encontrado);
            }

            // Sorting happens before the cut, so the top maximo entries are the best ones and not
            // the first found.
            ranking.Sort(_CompararCoincidencias);

            if (ranking.Count > maximo)
            {
                ranking.RemoveRange(maximo, ranking.Count - maximo);
            }

            return ranking;
        }

        // Cada palavra do texto digitado procura o melhor par no candidato sem repetir palavra de
        // nenhum lado, e a nota e a soma desses pares dividida pela media do numero de palavras.
        // Palavra que fica sem par em qualquer dos lados marca haPalavraOrfa.
        private static double _PontuarPorPalavras(string normalizadoA, string normalizadoB, out bool haPalavraOrfa)
        {
            haPalavraOrfa = false;
            List<string> palavrasA = _SepararPalavras(normalizadoA);
            List<string> palavrasB = _SepararPalavras(normalizadoB);

            // Reachable only for text made entirely of separators, which counts as an orphan.
            if (palavrasA.Count == 0 || palavrasB.Count == 0)
            {
                haPalavraOrfa = true;
                return 0;
            }

            bool[] usada = new bool[palavrasB.Count];
            double somaMelhoresPares = 0;

            for (int i = 0; i < palavrasA.Count; i++)
            {
                int melhorIndice = -1;
                double melhorSimilaridade = 0;

                for (int j = 0; j < palavrasB.Count; j++)
                {
                    if (usada[j])
                    {
                        continue;
                    }

                    double similaridade = _PesoDoCasamento(palavrasA[i], palavrasB[j]);
                    if (similaridade > melhorSimilaridade)
                    {
                        melhorSimilaridade = similaridade;
                        melhorIndice = j;
                    }
                }

                if (melhorIndice < 0)
                {
                    haPalavraOrfa = true;
                    continue;
                }

                usada[melhorIndice] = true;
                somaMelhoresPares += melhorSimilaridade;
            }

            for (int k = 0; k < palavrasB.Count; k++)
            {
                if (!usada[k])
                {
                    haPalavraOrfa = true;
                    break;
                }
            }

            // The divisor is the sum of both word counts, so unmatched words on either side lower
            // the score.
            return (2.0 * somaMelhoresPares) / (palavrasA.Count + palavrasB.Count);
        }

        private static double _PesoDoCasamento(string palavraA, string palavraB)
        {
            if (string.Equals(palavraA, palavraB, StringComparison.Ordinal))
            {
                return 1;
            }

            // Variacao de plural nao reflete erro de digitacao: "rua" e "ruas" caem aqui, assim
            // como os plurais do portugues em que o singular muda o fim da palavra
            // ("coes"->"cao", "aes"->"ao", "ins"->"im"), onde o prefixo sozinho erraria.
            if (string.Equals(_Radical(palavraA), _Radical(palavraB), StringComparison.Ordinal))
            {
                return 1;
            }

            // So a partir de 4 letras, porque em palavras curtas quase tudo bateria como erro de uma letra.
            if (palavraA.Length >= MINIMO_ERRO_DIGITACAO
                && palavraB.Length >= MINIMO_ERRO_DIGITACAO
                && _DistanciaDeEdicao(palavraA, palavraB) <= 1)
            {
                return 0.9;
            }

            int menorTamanho = palavraA.Length < palavraB.Length ? palavraA.Length : palavraB.Length;
            int maiorTamanho = palavraA.Length > palavraB.Length ? palavraA.Length : palavraB.Length;

            if (menorTamanho >= MINIMO_PREFIXO
                && (palavraB.StartsWith(palavraA, StringComparison.Ordinal) || palavraA.StartsWith(palavraB, StringComparison.Ordinal)))
            {
                // The score grows with how much of the longer word the prefix covers. "sens"
                // against "sensor" gives 0.6+0.4*4/6=0.867.
                return 0.6 + (0.4 * ((double)menorTamanho / maiorTamanho));
            }

            return 0;
        }

        // Radical para comparar sem o sufixo do plural: "oes"/"aes" viram "ao", "ns" vira "m",
        // e "es" ou "s" no fim saem.
        private static string _Radical(string palavra)
        {
            if (palavra.Length > 4 && palavra.EndsWith("oes", StringComparison.Ordinal))
            {
                return palavra.Substring(0, palavra.Length - 3) + "ao";
            }

            if (palavra.Length > 3 && palavra.EndsWith("aes", StringComparison.Ordinal))
            {
                return palavra.Substring(0, palavra.Length - 3) + "ao";
            }

            if (palavra.Length > 3 && palavra.EndsWith("ns", StringComparison.Ordinal))
            {
                return palavra.Substring(0, palavra.Length - 2) + "m";
            }

            if (palavra.Length > 4 && palavra.EndsWith("es", StringComparison.Ordinal))
            {
                return palavra.Substring(0, palavra.Length - 2);
            }

            if (palavra.Length > 3 && palavra.EndsWith("s", StringComparison.Ordinal))
            {
                return palavra.Substring(0, palavra.Length - 1);
            }

            return palavra;
        }

        private static double _PontuarPorTextoInteiro(string normalizadoA, string normalizadoB)
        {
            int maiorTamanho = normalizadoA.Length > normalizadoB.Length ? normalizadoA.Length : normalizadoB.Length;

            if (maiorTamanho == 0)
            {
                return 0;
            }

            int distancia = _DistanciaDeEdicao(normalizadoA, normalizadoB);

            // 1 minus edits per character of the longer text. "bomba" against "bomba central"
            // gives 1-8/13=0.385.
            return 1.0 - ((double)distancia / maiorTamanho);
        }

        // Um contem o outro. A nota cresce com a fracao contida, mas fica sempre abaixo de
        // "escrita de outra maneira": completar um nome mais longo nao o torna o mesmo nome.
        private static double _PontuarPorContencao(string normalizadoA, string normalizadoB)
        {
            int menorTamanho = normalizadoA.Length < normalizadoB.Length ? normalizadoA.Length : normalizadoB.Length;
            int maiorTamanho = normalizadoA.Length > normalizadoB.Length ? normalizadoA.Length : normalizadoB.Length;

            if (menorTamanho < MINIMO_PREFIXO)
            {
                return 0;
            }

            bool umContemOOutro = normalizadoA.IndexOf(normalizadoB, StringComparison.Ordinal) >= 0
                || normalizadoB.IndexOf(normalizadoA, StringComparison.Ordinal) >= 0;

            if (!umContemOOutro)
            {
                return 0;
            }

            double fracaoContida = (double)menorTamanho / maiorTamanho;
            double pontuacao = LIMIAR_PARECIDA + ((LIMIAR_ESCRITA_DIFERENTE - LIMIAR_PARECIDA) * fracaoContida);

            // Even a full fraction is held to 0.79, so containment alone never reaches
            // EscritaDiferente.
            return pontuacao < LIMIAR_ESCRITA_DIFERENTE ? pontuacao : 0.79;
        }

        private static NivelCoincidencia _NivelDaPontuacao(double pontuacao)
        {
            if (pontuacao >= LIMIAR_ESCRITA_DIFERENTE)
            {
                return NivelCoincidencia.EscritaDiferente;
            }

            if (pontuacao >= LIMIAR_PARECIDA)
            {
                return NivelCoincidencia.Parecida;
            }

            return NivelCoincidencia.Nenhuma;
        }

        private static List<string> _SepararPalavras(string normalizado)
        {
            List<string> palavras = new List<string>();
            // Splitting on punctuation as well as spaces makes "rua-a" and "rua a" give the same
            // words.
            string[] pedacos = normalizado.Split(_cSeparadores, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < pedacos.Length; i++)
            {
                palavras.Add(pedacos[i]);
            }

            // Preposicao e artigo no meio nao contam como palavra distinta.
            List<string> semVazias = new List<string>();
            for (int i = 0; i < palavras.Count; i++)
            {
                if (!_EhPalavraVazia(palavras[i]))
                {
                    semVazias.Add(palavras[i]);
                }
            }

            // Nome feito so de preposicoes (caso raro) fica com as palavras originais
            return semVazias.Count > 0 ? semVazias : palavras;
        }

        private static bool _EhPalavraVazia(string palavra)
        {
            for (int i = 0; i < _cPalavrasVazias.Length; i++)
            {
                if (string.Equals(palavra, _cPalavrasVazias[i], StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Levenshtein distance kept in two rows, so memory grows with b's length only. After the
        /// last swap the finished row is in anterior.
        /// </summary>
        private static int _DistanciaDeEdicao(string a, string b)
        {
            if (a.Length == 0)
            {
                return b.Length;
            }

            if (b.Length == 0)
            {
                return a.Length;
            }

            int[] anterior = new int[b.Length + 1];
            int[] atual = new int[b.Length + 1];

            for (int j = 0; j <= b.Length; j++)
            {
                anterior[j] = j;
            }

            for (int i = 1; i <= a.Length; i++)
            {
                atual[0] = i;

                for (int j = 1; j <= b.Length; j++)
                {
                    int custo = a[i - 1] == b[j - 1] ? 0 : 1;
                    int remover = anterior[j] + 1;
                    int inserir = atual[j - 1] + 1;
                    int substituir = anterior[j - 1] + custo;

                    int menor = remover < inserir ? remover : inserir;
                    atual[j] = menor < substituir ? menor : substituir;
                }

                int[] troca = anterior;
                anterior = atual;
                atual = troca;
            }

            return anterior[b.Length];
        }

        /// <summary>
        /// Higher Nivel comes first. Within a level, scores that differ by at most 0.0001 are
        /// treated as equal, and the tie is broken by text, alphabetically and without regard to
        /// case.
        /// </summary>
        private static int _CompararCoincidencias(Coincidencia a, Coincidencia b)
        {
            if (a.Nivel != b.Nivel)
            {
                return b.Nivel.CompareTo(a.Nivel);
            }

            if (Math.Abs(a.Pontuacao - b.Pontuacao) > 0.0001)
            {
                return b.Pontuacao.CompareTo(a.Pontuacao);
            }

            return string.Compare(a.Texto, b.Texto, StringComparison.CurrentCultureIgnoreCase);
        }

        private static readonly string[] _cPalavrasVazias = new string[]
        {
            "de", "da", "do", "das", "dos", "e", "em", "com", "para", "por", "no", "na", "nos", "nas",
            "a", "o", "as", "os", "um", "uma", "ao", "aos"
        };

        private static readonly char[] _cSeparadores = new char[]
        {
            ' ', '\t', '-', '_', '.', ',', ';', ':', '/', '\\', '(', ')', '[', ']', '{', '}', '"', '\'',
            '|', '+', '*', '?', '!', '@', '#'
        };
    }
}
