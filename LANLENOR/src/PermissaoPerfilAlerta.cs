using System.Collections.Generic;
using System.Drawing;
using LANLENOR.Class;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Permissoes da tela de Perfil de alerta: a entrada pela matriz de papeis e, por
    /// area de acesso, os botoes do cadastro e a visibilidade das linhas da grade.
    /// Os resultados por area ficam em cache.
    /// </summary>
    internal sealed class PermissaoPerfilAlerta
    {
        /// <summary>
        /// This row of the role matrix belongs to this screen.
        /// </summary>
        public const int PosicaoMatrizParteSistema = 47;

        const int COLUNA_ACESSAR = 0;
        const int COLUNA_LEITURA = 1;

        LANLENOR.Class.complexClass mRegras;

        readonly Dictionary<int, GetSetGlobal> mBotoesPorArea = new Dictionary<int, GetSetGlobal>();
        readonly Dictionary<int, int> mRankingPorArea = new Dictionary<int, int>();
        readonly object mTrava = new object();

        /// <summary>Acesso a tela pela matriz de papeis do usuario logado.</summary>
        public static bool PodeAcessar()
        {
            int[,] matriz = gv.GlobalVariables.g_MatrizRole;
            // A matrix that is missing or too short denies access instead of throwing.
            return matriz != null
                && matriz.GetLength(0) > PosicaoMatrizParteSistema
                && matriz[PosicaoMatrizParteSistema, COLUNA_ACESSAR] == 1;
        }

        public GetSetGlobal Botoes(int idAreaAcesso)
        {
            // The lock protects both caches, which are shared with LinhaVisivel.
            lock (mTrava)
            {
                GetSetGlobal cache;
                if (!mBotoesPorArea.TryGetValue(idAreaAcesso, out cache))
                {
                    cache = ConsultarBotoes(idAreaAcesso);
                    mBotoesPorArea[idAreaAcesso] = cache;
                }
                return cache;
            }
        }

        LANLENOR.Class.complexClass Regras()
        {
            if (mRegras == null)
                mRegras = new LANLENOR.Class.complexClass();
            return mRegras;
        }

        GetSetGlobal ConsultarBotoes(int idAreaAcesso)
        {
            try
            {
                return Regras().getVisibilidadeBotoesCRUDSistema(
                    PosicaoMatrizParteSistema,
                    1,
                    1,
                    idAreaAcesso);
            }
            catch (System.Exception erro)
            {
                // On failure, an empty GetSetGlobal is cached, so this area does not retry until a
                // new instance is created.
                LANLENOR.Class.ErroHelper.Registrar(erro, "PermissaoPerfilAlerta.ConsultarBotoes");
                return new GetSetGlobal();
            }
        }

        /// <summary>
        /// Se a linha do perfil aparece na grade, pelo ranking da area de quem o gravou
        /// e pelo estado (excluido, ativo); devolve tambem a cor do estado.
        /// </summary>
        public bool LinhaVisivel(PerfilAlertaGravado perfil, int indice, out Color cor)
        {
            GetSetGlobal visibilidade;
            // The lock is held because Ranking fills its cache without a lock of its own.
            lock (mTrava)
            {
                visibilidade = Regras().getVisibilidadeLinhaDataGrid(
                    indice,
                    Ranking(perfil.IdAreaAcesso),
                    perfil.Excluido ? 1 : 0,
                    perfil.Ativo ? 1 : 0,
                    indice,
                    PosicaoMatrizParteSistema);
            }
            // With no answer from the rules, the row is hidden and painted white.
            cor = visibilidade == null ? Color.White : visibilidade.statusLinhaColor;
            return visibilidade != null && visibilidade.visibilidadeLinhaDataGrid == 1;
        }

        /// <summary>
        /// This must be called under mTrava.
        /// </summary>
        int Ranking(int idAreaAcesso)
        {
            int ranking;
            if (!mRankingPorArea.TryGetValue(idAreaAcesso, out ranking))
            {
                ranking = Regras().ObterPosicaoRanking(idAreaAcesso);
                mRankingPorArea[idAreaAcesso] = ranking;
            }
            return ranking;
        }
    }
}
