using System.Runtime.CompilerServices;
using gv;
using LANLENOR.Class;

namespace LANLENOR
{
	internal class AutorizacaoComposicaoGruposMatriz : IAutorizacaoComposicaoGrupos
	{
		/// <summary>
		/// Row and column indices into g_MatrizRole; Resolver uses these same values as literals.
		/// </summary>
		private const int LINHA_ARCHIVO = 9;

		private const int COLUNA_LEITURA_SISTEMA = 1;

		private const int COLUNA_AGREGAR = 2;

		private const int COLUNA_ALTERAR = 3;

		public bool PermiteAlterarComposicao(int posicaoRankingAreaAcesso)
		{
			return AutorizacaoComposicaoGruposMatriz.Resolver(posicaoRankingAreaAcesso, 3);
		}

		public bool PermiteIncluirComposicao(int posicaoRankingAreaAcesso)
		{
			return AutorizacaoComposicaoGruposMatriz.Resolver(posicaoRankingAreaAcesso, 2);
		}

		/// <summary>
		/// Grants access only when three cells are all nonzero: the row-9, column-1 cell of
		/// g_MatrizRole, the posto cell for this ranking and column, and the row-9 cell for the
		/// column.
		/// </summary>
		private static bool Resolver(int posicaoRankingAreaAcesso, int coluna)
		{
			int[,] gMatrizRole = GlobalVariables.g_MatrizRole;
			int[,] gMatrizRolePermissaoPosto = GlobalVariables.g_MatrizRolePermissaoPosto;
			// If either global matrix is missing, access is denied.
			if (gMatrizRole == null || gMatrizRolePermissaoPosto == null)
			{
				return false;
			}
			// Indices are checked up front, so bad input is logged and denied instead of throwing
			// IndexOutOfRangeException.
			if (posicaoRankingAreaAcesso < 0 || 
                posicaoRankingAreaAcesso >= gMatrizRolePermissaoPosto.GetLength(0) || 
                coluna < 0 || 
                coluna >= gMatrizRolePermissaoPosto.GetLength(1) ||
                9 >= gMatrizRole.GetLength(0) || 
                coluna >= gMatrizRole.GetLength(1) || 
                1 >= gMatrizRole.GetLength(1))
			{
				ErroHelper.RegistrarInfo("Composicao de grupos: indice fora da matriz", "ranking=" + posicaoRankingAreaAcesso + " coluna=" + coluna + " linhasPosto=" + gMatrizRolePermissaoPosto.GetLength(0) + " colunasPosto=" + gMatrizRolePermissaoPosto.GetLength(1));
				return false;
			}
			// A zero here denies both inclusion and alteration, whatever the posto matrix says.
			if (gMatrizRole[9, 1] == 0)
			{
				return false;
			}
			// For example, ranking 4 and column 2 need posto[4,2] != 0 and role[9,2] != 0.
			return gMatrizRolePermissaoPosto[posicaoRankingAreaAcesso, coluna] != 0 && gMatrizRole[9, coluna] != 0;
		}
	}
}
