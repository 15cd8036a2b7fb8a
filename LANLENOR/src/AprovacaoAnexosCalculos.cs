/*
 * Pure attachment rules: note length, int range checks, the base order for a batch, a progress
 * percentage that never goes back, drag payload matching, and moving a block of items inside a
 * list. Each method reads only its arguments and returns a value or a new list.
 */
using System;
using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>Regras determinísticas de anexos sem Win Forms ou I/O.</summary>
    internal static class AprovacaoAnexosCalculos
    {
        internal static bool NotaValida(string nota)
        {
            // A null note counts as empty. The limit applies to the trimmed length.
            return (nota ?? string.Empty).Trim().Length <= 300;
        }

        internal static bool CabeEmInteiro(long valor)
        {
            return valor >= int.MinValue && valor <= int.MaxValue;
        }

        internal static int CalcularOrdemBase(long maiorOrdem, int quantidade)
        {
            // Checks that the whole batch still fits in an int but returns only the current
            // maximum as the base. For example, maiorOrdem 10 with quantidade 5 checks 15 and
            // returns 10.
            if (maiorOrdem < 0 || quantidade < 0 || !CabeEmInteiro(maiorOrdem + quantidade))
            {
                throw new OverflowException("A ordem dos anexos excedeu o limite suportado.");
            }
            return Convert.ToInt32(maiorOrdem);
        }

        internal static int PercentualGlobal(
            long bytesConcluidos, long bytesArquivoAtual, long totalBytes, int ultimoPercentual)
        {
            // With no known total, the last value is returned, clamped to 0..99.
            if (totalBytes <= 0) return Math.Max(0, Math.Min(99, ultimoPercentual));
            // For example, 300 bytes done plus 100 of the current file, out of 800, gives
            // floor(400*99/800) = 49. Negative inputs count as zero.
            int percentual = Convert.ToInt32(Math.Floor(
                (decimal)(Math.Max(0, bytesConcluidos) + Math.Max(0, bytesArquivoAtual)) * 99m / totalBytes));
            percentual = Math.Max(0, Math.Min(99, percentual));
            // The value is capped at 99 and never drops below ultimoPercentual, so progress does
            // not move backwards.
            return Math.Max(ultimoPercentual, percentual);
        }

        internal static bool ArrastePayloadValido(
            Guid tokenPayload, int cicloPayload, int responsabilidadePayload,
            Guid tokenAtual, int cicloAtual, int responsabilidadeAtual)
        {
            return tokenPayload == tokenAtual &&
                cicloPayload == cicloAtual &&
                responsabilidadePayload == responsabilidadeAtual;
        }

        internal static List<T> ReordenarBloco<T>(
            IList<T> origem, IList<T> bloco, int indiceAlvo)
        {
            List<T> resultado = origem == null
                ? new List<T>()
                : new List<T>(origem);
            if (bloco == null || bloco.Count == 0 ||
                indiceAlvo < 0 || indiceAlvo > resultado.Count)
            {
                return resultado;
            }

            List<T> blocoOrdenado = new List<T>();
            foreach (T item in resultado)
            {
                // Block items are collected in their current list order, not in bloco's order, and
                // each is taken once.
                if (bloco.Contains(item) && !blocoOrdenado.Contains(item))
                    blocoOrdenado.Add(item);
            }
            // If any block item is missing from the list, or bloco repeats an item, the counts
            // differ and an unchanged copy is returned.
            if (blocoOrdenado.Count != bloco.Count) return resultado;

            // indiceAlvo refers to positions before removal, so block items before it shift the
            // target left. For example, list A,B,C,D with block B and target 3: one item is
            // removed before the target, B is inserted at 2, and the result is A,C,B,D.
            int removidosAntes = 0;
            for (int i = 0; i < indiceAlvo; i++)
            {
                if (blocoOrdenado.Contains(resultado[i])) removidosAntes++;
            }

            foreach (T item in blocoOrdenado) resultado.Remove(item);

            int destino = indiceAlvo - removidosAntes;
            destino = Math.Max(0, Math.Min(resultado.Count, destino));
            resultado.InsertRange(destino, blocoOrdenado);
            return resultado;
        }
    }
}
