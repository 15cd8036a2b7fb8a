using System;
using System.Windows.Forms;

namespace LANLENOR
{
    /// <summary>
    /// Guarda onde o operador estava — a linha posicionada e o topo da parte
    /// visível — para recolocá-lo ali depois de um recarregamento que
    /// recria as linhas.
    /// </summary>
    /// <remarks>
    /// Linha e coluna só não bastam. Linha é um número efêmero: redesenha-se a
    /// grade e a mesma linha lógica passa a ocupar outro índice. A referência da
    /// linha deixa de valer quando a grade é recriada.
    /// </remarks>
    internal sealed class PosicaoDaGrade
    {
        // Quantas colunas compõem a identidade de uma linha na grade.
        private const int COLUNAS_DA_CHAVE = 2;

        private readonly string mChave;
        private readonly int mIndice;
        private readonly int mPrimeira;

        private PosicaoDaGrade(string chave, int indice, int primeira)
        {
            mChave = chave;
            mIndice = indice;
            mPrimeira = primeira;
        }

        /// <summary>Captura a posição antes de a grade ser recarregada.</summary>
        public static PosicaoDaGrade Guardar(DataGridView grade)
        {
            DataGridViewRow linha = grade.CurrentRow;

            // FirstDisplayedScrollingRowIndex may be -1 when no row is shown. Devolver skips the
            // scroll in that case.
            return new PosicaoDaGrade(
                linha == null ? null : ChaveDa(linha),
                linha == null ? -1 : linha.Index,
                grade.FirstDisplayedScrollingRowIndex);
        }

        /// <summary>
        /// Recoloca a posição na grade recém-carregada: a mesma linha lógica, se
        /// ainda existir; senão a linha de índice equivalente, senão a última.
        /// </summary>
        public void Devolver(DataGridView grade)
        {
            // Nothing is restored when no row was current at capture time or the new grid is
            // empty.
            if (grade.Rows.Count == 0 || mChave == null)
            {
                return;
            }

            // Fallback when the key is gone: the saved index, clamped to the last row. Example:
            // saved index 7 with 5 rows gives 4. mIndice is never -1 here, because a missing row
            // also leaves mChave null.
            int indice = Math.Min(mIndice, grade.Rows.Count - 1);

            foreach (DataGridViewRow linha in grade.Rows)
            {
                // With duplicate keys, the first matching row wins.
                if (ChaveDa(linha) == mChave)
                {
                    indice = linha.Index;
                    break;
                }
            }

            // Célula atual é o que o teclado enxerga.
            DataGridViewCell celula = PrimeiraVisivel(grade.Rows[indice]);

            // If the row has no visible cell, the current cell stays as the reload left it.
            if (celula != null)
            {
                grade.CurrentCell = celula;
            }

            // O scroll só é movido com a grade já com janela criada e com
            // linhas exibidas.
            if (mPrimeira >= 0 && mPrimeira < grade.Rows.Count && grade.IsHandleCreated
                && grade.DisplayedRowCount(includePartialRow: true) > 0)
            {
                // This runs after CurrentCell is set, because setting CurrentCell can scroll the
                // grid. Doing it in this order keeps the saved top row.
                grade.FirstDisplayedScrollingRowIndex = mPrimeira;
            }
        }

        private static string ChaveDa(DataGridViewRow linha)
        {
            string chave = string.Empty;

            for (int i = 0; i < COLUNAS_DA_CHAVE && i < linha.Cells.Count; i++)
            {
                // The separator keeps ("ab","c") and ("a","bc") as different keys. A null cell
                // value adds only the separator.
                chave += Convert.ToString(linha.Cells[i].Value) + '\u001F';
            }

            return chave;
        }

        private static DataGridViewCell PrimeiraVisivel(DataGridViewRow linha)
        {
            foreach (DataGridViewCell celula in linha.Cells)
            {
                if (celula.Visible)
                {
                    return celula;
                }
            }

            return null;
        }
    }
}
