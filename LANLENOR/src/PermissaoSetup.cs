using System;
using System.Collections.Generic;
using System.Drawing;
using LANLENOR.BD;

namespace LANLENOR {
    /// <summary>
    /// O acesso a tela do setup e o que o usuario logado pode fazer com cada linha,
    /// pelas regras de perfil do Sistema. O estado da linha, ativo ou excluido, e lido
    /// a cada pergunta, para uma recuperacao valer ja na proxima pintura da grade.
    ///
    /// Uma instancia por tela: as respostas ficam guardadas por perfil, e a regra e
    /// criada so na primeira pergunta.
    /// </summary>
    internal sealed class PermissaoSetup {
        /// <summary>a linha da parte na matriz de perfis e as colunas dela</summary>
        public const int PosicaoMatrizParteSistema = 46;
        /// <summary>
        /// Column 0 of the profile matrix holds access to the part.
        /// </summary>
        private const int COLUNA_ACESSAR = 0;
        private const int COLUNA_LEITURA = 1;

        private readonly Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal> mBotoesPorArea =
            new Dictionary<int, LANLENOR.GetSetManagement.GetSetGlobal>();
        private readonly Dictionary<int, int> mRankingPorArea = new Dictionary<int, int>();
        private readonly object mTrava = new object();
        private LANLENOR.Class.complexClass mRegras;

        /// <summary>a tela do setup atende quem pode acessar a parte 46 da matriz de perfis</summary>
        public static bool PodeAcessar() {
            int[,] matriz = gv.GlobalVariables.g_MatrizRole;
            // A missing matrix or one with too few rows denies access instead of throwing.
            return matriz != null && matriz.GetLength(0) > PosicaoMatrizParteSistema &&
                   matriz[PosicaoMatrizParteSistema, COLUNA_ACESSAR] == 1;
        }

        /// <summary>guardar usa o botao Adicionar, como o resto do Sistema</summary>
        public bool PodeGuardar() {
            return PodeAcessar() && Botoes(gv.GlobalVariables.g_IdAreaAcesso).visibilidadeTSBbAdicinar;
        }

        /// <summary>as visibilidades do CRUD para um perfil, guardadas por perfil</summary>
        public LANLENOR.GetSetManagement.GetSetGlobal Botoes(int idAreaAcesso) {
            // The lock keeps the cache and the lazily created rules object consistent.
            lock (mTrava) {
                LANLENOR.GetSetManagement.GetSetGlobal resposta;
                if (!mBotoesPorArea.TryGetValue(idAreaAcesso, out resposta)) {
                    resposta = ConsultarBotoes(idAreaAcesso);
                    mBotoesPorArea[idAreaAcesso] = resposta;
                }
                return resposta;
            }
        }

        private LANLENOR.Class.complexClass Regras() {
            if (mRegras == null) {
                mRegras = new LANLENOR.Class.complexClass();
            }
            return mRegras;
        }

        private LANLENOR.GetSetManagement.GetSetGlobal ConsultarBotoes(int idAreaAcesso) {
            try {
                return Regras().getVisibilidadeBotoesCRUDSistema(PosicaoMatrizParteSistema, 1, 1, idAreaAcesso);
            } catch (Exception erro) {
                LANLENOR.Class.ErroHelper.Registrar(erro, "PermissaoSetup.ConsultarBotoes");
                return new LANLENOR.GetSetManagement.GetSetGlobal();
            }
        }

        /// <summary>
        /// Se o usuario pode mexer nesta linha e qual cor ela tem, conforme o perfil de quem
        /// guardou o setup e o estado dele.
        /// </summary>
        public bool LinhaVisivel(SetupDispositivo setup, int indice, out Color cor) {
            LANLENOR.GetSetManagement.GetSetGlobal resposta;
            // The lock shares the same rules object used by Botoes.
            lock (mTrava) {
                resposta = Regras().getVisibilidadeLinhaDataGrid(indice,
                    Ranking(setup.IdAreaAcesso), setup.Excluido ? 1 : 0, setup.Ativo ? 1 : 0,
                    indice, PosicaoMatrizParteSistema);
            }
            // With no answer the row is white and hidden.
            cor = resposta == null ? Color.White : resposta.statusLinhaColor;
            return resposta != null && resposta.visibilidadeLinhaDataGrid == 1;
        }

        /// <summary>
        /// Called only inside the lock of LinhaVisivel, which protects this cache.
        /// </summary>
        private int Ranking(int idAreaAcesso) {
            int ja;
            if (!mRankingPorArea.TryGetValue(idAreaAcesso, out ja)) {
                ja = Regras().ObterPosicaoRanking(idAreaAcesso);
                mRankingPorArea[idAreaAcesso] = ja;
            }
            return ja;
        }
    }
}
