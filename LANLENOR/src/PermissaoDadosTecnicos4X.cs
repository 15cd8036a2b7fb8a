namespace LANLENOR
{
    /// <summary>Permissao de dados técnicos nas variaveis estaticas da matriz das regras — não abre consulta ao banco.</summary>
    internal static class PermissaoDadosTecnicos4X
    {
        /// <summary>
        /// Row of the role matrix that holds the technical data permission.
        /// </summary>
        public const int PosicaoMatrizParteSistema = 48;

        private const int COLUNA_ACESSAR = 0;

        public static bool Pode()
        {
            return Regra();
        }

        private static bool LerDaMatriz()
        {
            // Access needs the matrix present, large enough for row 48 and column 0, and that cell
            // equal to 1; anything else denies.
            int[,] matriz = gv.GlobalVariables.g_MatrizRole;
            return matriz != null
                && matriz.GetLength(0) > PosicaoMatrizParteSistema
                && matriz.GetLength(1) > 0
                && matriz[PosicaoMatrizParteSistema, COLUNA_ACESSAR] == 1;
        }

        /// <summary>
        /// Replaceable rule, so the check can be swapped without the global matrix.
        /// </summary>
        internal static System.Func<bool> Regra = LerDaMatriz;
    }
}
