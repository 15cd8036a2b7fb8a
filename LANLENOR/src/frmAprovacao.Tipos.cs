/*
 * Declares the nested data types the approval form uses for attachments waiting to be sent, for
 * the results of discarding them, for resuming an interrupted batch upload and for approval status
 * entries. A pending attachment carries its local file, idempotency key, prepared remote ID and a
 * local state that can block it from sending. Discard results are kept per item, and the aggregate
 * decides whether the whole discard succeeded. The status entry shows translated text for its
 * language key.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using LANLENOR.Class;
using static LANLENOR.Class.LanguageManager;
using MySql.Data.MySqlClient;

namespace LANLENOR {
    public partial class frmAprovacao : Form, IFormularioTraduzivel {
        private sealed class AnexoPendente {
            public string CaminhoLocal { get; set; }
            public string NomeOriginal { get; set; }
            public Guid ChaveIdempotencia { get; set; }
            public string Nota { get; set; }
            public int IdAnexoPreparado { get; set; }
            public string NomeRemotoPista { get; set; }
            public EstadoLocalAnexo EstadoLocal { get; set; }

            /// <summary>
            /// True for any state other than Normal, so both blocked states hold the attachment
            /// back from sending.
            /// </summary>
            public bool BloqueadoParaEnvio => EstadoLocal != EstadoLocalAnexo.Normal;
        }

        private enum EstadoLocalAnexo {
            /// <summary>
            /// Normal is 0, so a newly created AnexoPendente, whose EstadoLocal is the enum
            /// default, is not blocked.
            /// </summary>
            Normal = 0,
            BloqueadoConsultaIndisponivel = 1,
            BloqueadoEstadoInconsistente = 2
        }

        private sealed class ResultadoDescarteItem {
            public AnexoPendente Pendente { get; set; }
            public EstadoDescarteItem Estado { get; set; }
        }

        private enum EstadoDescarteItem {
            CancelamentoConfirmado,
            LimpezaRemotaPendente,
            VinculadoReconciliado,
            CanceladoPorOutro,
            NaoAutorizadoOuInexistente,
            ConsultaIndisponivel,
            FalhaCancelamento
        }

        private sealed class ResultadoDescarte {
            /// <summary>
            /// Readonly keeps the list instance fixed; callers add results to it rather than
            /// replacing it.
            /// </summary>
            public readonly List<ResultadoDescarteItem> Itens = new List<ResultadoDescarteItem>();
            public bool CanceladoPeloUsuario { get; set; }
            /// <summary>
            /// False if the user cancelled or any item ended as ConsultaIndisponivel or
            /// FalhaCancelamento; every other state, including LimpezaRemotaPendente and
            /// CanceladoPorOutro, still counts as discarded. For example, items
            /// CancelamentoConfirmado and LimpezaRemotaPendente give true, and adding one
            /// FalhaCancelamento gives false. An empty list that was not cancelled gives true.
            /// </summary>
            public bool TudoDescartado => !CanceladoPeloUsuario && !Itens.Exists(x =>
                x.Estado == EstadoDescarteItem.ConsultaIndisponivel ||
                x.Estado == EstadoDescarteItem.FalhaCancelamento);
        }

        private sealed class ArrastePendentesAnexo {
            public Guid Token { get; set; }
            public int IdCiclo { get; set; }
            public int IdResponsabilidade { get; set; }
            public List<AnexoPendente> Itens { get; set; }
        }
        private sealed class ProgressoEnvio {
            public bool Indeterminado { get; set; }
            public int Percentual { get; set; }
        }
        private sealed class ContextoRepinturaAnexos {
            public int IdCiclo { get; set; }
            public int IdResponsabilidade { get; set; }
            public int Geracao { get; set; }
        }
        private sealed class SnapshotReconciliacaoAnexo {
            public AnexoPendente Pendente { get; set; }
            public int IdAnexo { get; set; }
        }
        /// <summary>
        /// Holds what is needed to pick up a batch upload where it stopped: the batch, the current
        /// index and confirmed IDs, the current attachment's ID, hash and size, byte counters, and
        /// the context IDs and generation.
        /// </summary>
        private sealed class ContinuacaoEnvioAnexos {
            public List<AnexoPendente> Lote { get; set; }
            public List<long> TamanhosSnapshot { get; set; }
            public int IndiceAtual { get; set; }
            public List<int> IdsConfirmados { get; set; }
            public int IdAnexoAtual { get; set; }
            public string HashAtual { get; set; }
            public long TamanhoAtual { get; set; }
            public string ObservacaoTexto { get; set; }
            public int IdResponsabilidade { get; set; }
            public int IdProcesso { get; set; }
            public int IdCiclo { get; set; }
            public int IdSolicitante { get; set; }
            public long BytesConcluidos { get; set; }
            public long TotalBytes { get; set; }
            public int GeracaoContexto { get; set; }
        }
        private sealed class ResultadoEnvioAnexos {
            public bool Sucesso { get; set; }
            public string Mensagem { get; set; }
            public AprovacaoResultado ResultadoObservacao { get; set; }
            public MotivoInterrupcaoEnvio MotivoInterrupcao { get; set; }
            public ContinuacaoEnvioAnexos Continuacao { get; set; }
            public AnexoPendente AnexoReconciliadoRemover { get; set; }
        }
        private enum MotivoInterrupcaoEnvio {
            Nenhum,
            ConfirmacaoPendente,
            VinculadoOutraInstancia,
            Falha
        }
        private class ItemSituacaoAprovacao {
            public string ChaveIdioma { get; set; }
            public string CodigoEstado { get; set; }
            public bool EhObsoleta { get; set; }

            /// <summary>
            /// Returns T(ChaveIdioma), the text for that key in the current language, so
            /// CodigoEstado and EhObsoleta never appear in the displayed label.
            /// </summary>
            public override string ToString() {
                return T(ChaveIdioma);
            }
        }
    }
}
