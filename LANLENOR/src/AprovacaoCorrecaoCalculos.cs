/*
 * Deterministic helpers for the corrective flow: normalizing a chain of file ids, building a
 * parameterized IN clause over them, ranking why a corrective context fails, and resolving a local
 * download path that stays inside an allowed folder. The SQL text contains only an approved alias,
 * an approved prefix and index numbers. The ids themselves never enter the text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LANLENOR
{
    /// <summary>Regras determinísticas do fluxo corretivo.</summary>
    internal static class AprovacaoCorrecaoCalculos
    {
        /// <summary>
        /// ExigirIdentificadorHomologado accepts only these exact strings, compared ordinally, so
        /// letter case matters.
        /// </summary>
        private static readonly string[] AliasesHomologados = new string[] { "dt", "arquivo" };
        private static readonly string[] PrefixosHomologados = new string[] { "@cad" };

        internal static int[] NormalizarCadeia(int[] ids)
        {
            // Null passes through as null, which later means no filter. Non-positive ids and
            // repeats are dropped, keeping first-seen order, e.g. {3,0,3,-1,5} becomes {3,5}.
            if (ids == null) return null;
            List<int> normalizados = new List<int>();
            foreach (int id in ids)
            {
                if (id > 0 && !normalizados.Contains(id))
                    normalizados.Add(id);
            }
            return normalizados.ToArray();
        }

        internal static string MontarPredicadoCadeia(int[] ids, string alias, string prefixo)
        {
            string clausula = MontarClausulaCadeia(ids, alias, prefixo);
            // A non-empty clause gets a leading AND and surrounding spaces so it can be appended
            // to an existing WHERE.
            if (clausula.Length != 0) return " AND " + clausula + " ";
            return string.Empty;
        }

        internal static string MontarClausulaCadeia(int[] ids, string alias, string prefixo)
        {
            // Identifiers are checked before the ids, so a bad alias or prefix throws even when
            // ids is null.
            ExigirIdentificadorHomologado(alias, AliasesHomologados, "alias");
            ExigirIdentificadorHomologado(prefixo, PrefixosHomologados, "prefixo");
            // Null ids mean no restriction and produce empty text. An empty array produces 1=0, so
            // the query matches nothing.
            if (ids == null) return string.Empty;
            if (ids.Length == 0) return "1=0";

            StringBuilder clausula = new StringBuilder();
            clausula.Append(alias).Append(".id_arquivo IN (");
            for (int i = 0; i < ids.Length; i++)
            {
                if (i > 0) clausula.Append(", ");
                // Parameters are named by index: three ids with alias dt and prefix @cad give
                // dt.id_arquivo IN (@cad0, @cad1, @cad2). One parameter must therefore be bound
                // per id under these names, in array order.
                clausula.Append(prefixo).Append(i);
            }
            clausula.Append(")");
            return clausula.ToString();
        }

        private static void ExigirIdentificadorHomologado(string valor, string[] homologados, string nomeParametro)
        {
            foreach (string homologado in homologados)
            {
                if (string.Equals(valor, homologado, StringComparison.Ordinal)) return;
            }
            throw new ArgumentException(
                "Identificador nao homologado para o filtro da cadeia: " + (valor ?? "<nulo>"), nomeParametro);
        }

        internal static FalhaContextoCorretivo ClassificarFalhaCorretiva(
            bool registroEncontrado, bool empresaESolicitanteConferem,
            bool estadosCoerentes, bool sucessorExistente)
        {
            // Checks run in fixed priority: missing record, then company or requester mismatch,
            // then an existing successor cycle, and only then incoherent states. A context with a
            // successor reports that even if its states are also stale.
            if (!registroEncontrado) return FalhaContextoCorretivo.RegistroInexistente;
            if (!empresaESolicitanteConferem) return FalhaContextoCorretivo.NaoAutorizado;
            if (sucessorExistente) return FalhaContextoCorretivo.CicloSucessorExistente;
            if (!estadosCoerentes) return FalhaContextoCorretivo.ContextoExpirado;
            return FalhaContextoCorretivo.Nenhuma;
        }

        internal static ResultadoDestinoLocal ResolverNomeDestinoSeguro(
            string nomeSugerido, string pastaAutorizada, out string destinoFinal)
        {
            destinoFinal = null;
            // The suggested name must be a bare file name. An empty name, separators or invalid
            // file-name characters give NomeInvalido before the disk is touched.
            string nome = nomeSugerido == null ? string.Empty : nomeSugerido.Trim();
            if (nome.Length == 0 ||
                nome.IndexOf(Path.DirectorySeparatorChar) >= 0 ||
                nome.IndexOf(Path.AltDirectorySeparatorChar) >= 0 ||
                nome.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return ResultadoDestinoLocal.NomeInvalido;
            }

            try
            {
                // Rejects rooted names and any name that Path.GetFileName would change.
                if (Path.IsPathRooted(nome) ||
                    !string.Equals(Path.GetFileName(nome), nome, StringComparison.Ordinal))
                {
                    return ResultadoDestinoLocal.NomeInvalido;
                }
                if (string.IsNullOrEmpty(pastaAutorizada) || !Directory.Exists(pastaAutorizada))
                {
                    return ResultadoDestinoLocal.DiretorioInexistente;
                }

                string raiz = Path.GetFullPath(pastaAutorizada);
                // Ending the root with a separator makes the prefix test exact, so a sibling
                // folder such as C:\Docs2 does not count as inside C:\Docs.
                if (!raiz.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    raiz = raiz + Path.DirectorySeparatorChar.ToString();
                }

                string destino = Path.GetFullPath(Path.Combine(raiz, nome));
                if (!EstaDentroDaRaiz(destino, raiz))
                {
                    return ResultadoDestinoLocal.ForaDaPastaAutorizada;
                }

                destino = ResolverColisao(destino);
                // The temporary ".part" file next to the chosen name must also resolve inside the
                // root.
                if (!EstaDentroDaRaiz(Path.GetFullPath(destino + ".part"), raiz))
                {
                    return ResultadoDestinoLocal.ForaDaPastaAutorizada;
                }

                destinoFinal = destino;
                return ResultadoDestinoLocal.Ok;
            }
            catch (ArgumentException)
            {
                // Path API errors map to ErroDeCaminho instead of propagating to the caller.
                return ResultadoDestinoLocal.ErroDeCaminho;
            }
            catch (NotSupportedException)
            {
                return ResultadoDestinoLocal.ErroDeCaminho;
            }
            catch (PathTooLongException)
            {
                return ResultadoDestinoLocal.ErroDeCaminho;
            }
            catch (IOException)
            {
                return ResultadoDestinoLocal.ErroDeCaminho;
            }
        }

        private static bool EstaDentroDaRaiz(string caminhoCompleto, string raizComSeparador)
        {
            // The prefix match ignores letter case, so paths that differ only in case count as
            // inside.
            return caminhoCompleto.StartsWith(raizComSeparador, StringComparison.OrdinalIgnoreCase);
        }

        private static string ResolverColisao(string candidato)
        {
            // A name is free only when neither it nor its ".part" sibling exists. Otherwise the
            // loop tries "name (1).ext" up to "name (999).ext".
            if (!File.Exists(candidato) && !File.Exists(candidato + ".part")) return candidato;

            string pasta = Path.GetDirectoryName(candidato);
            string nomeBase = Path.GetFileNameWithoutExtension(candidato);
            string extensao = Path.GetExtension(candidato);
            for (int i = 1; i < 1000; i++)
            {
                string alternativo = Path.Combine(pasta, nomeBase + " (" + i.ToString() + ")" + extensao);
                if (!File.Exists(alternativo) && !File.Exists(alternativo + ".part")) return alternativo;
            }
            // When all 999 alternatives are taken, the original candidate is returned even though
            // it exists.
            return candidato;
        }
    }
}
