/*
 * Plain data carriers for the approval inbox (CAIXA) and its detail view. A filter object
 * describes one paged query, and the item and summary classes each hold one row.
 * AprovacaoDetalheFluxo gathers revisions, interactions, groups, attachments and permission flags
 * for one process. None of the classes holds logic beyond default values set in constructors, and
 * the state properties use the enum types that AprovacaoTextos converts to and from their
 * persisted text. Collections exposed with private setters are created once in the constructor, so
 * callers fill them with Add rather than replacing them.
 */
using System;
using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>
    /// Filtros da CAIXA parametrizada por perfil e abrangencia.
    /// </summary>
    public class AprovacaoFiltroFluxo
    {
        /// <summary>
        /// Only TamanhoPagina gets a default here. Every other member starts at the language
        /// default, so PaginaIndex starts at 0 and SituacoesCiclo stays null until a caller assigns
        /// it.
        /// </summary>
        public AprovacaoFiltroFluxo()
        {
            TamanhoPagina = 200;
        }

        public int IdUsuario { get; set; }
        public int IdEmpresa { get; set; }
        public PerfilConsultaAprovacao Perfil { get; set; }
        public string Texto { get; set; }
        /// <summary>
        /// The nullable IdGrupo and period bounds let a caller leave a criterion unset; this class
        /// does not interpret the null itself.
        /// </summary>
        public int? IdGrupo { get; set; }
        public DateTime? PeriodoInicio { get; set; }
        public DateTime? PeriodoFim { get; set; }
        public bool TodosOsProcessos { get; set; }
        /// <summary>
        /// Unlike the lists in the detail classes, this one is not created by the constructor and
        /// has a public setter, so code reading it sees null unless a caller assigned a list.
        /// </summary>
        public List<string> SituacoesCiclo { get; set; }
        public bool IncluirObsoletas { get; set; }
        public int PaginaIndex { get; set; }
        public int TamanhoPagina { get; set; }
        /// <summary>
        /// IdGeracao appears both here and on AprovacaoPagina; these models only carry the value
        /// and do not compare the two.
        /// </summary>
        public long IdGeracao { get; set; }
    }

    /// <summary>
    /// Item da CAIXA: (processo, ciclo, arquivo, vinculo de aprovacao).
    /// </summary>
    public class AprovacaoItemFluxo
    {
        public int IdProcesso { get; set; }
        public int IdCiclo { get; set; }
        public int IdArquivo { get; set; }
        public int IdResponsabilidade { get; set; }
        public string NomeArquivo { get; set; }
        public string Revisao { get; set; }
        public string Descricao { get; set; }
        public string Grupo { get; set; }
        public int Nivel { get; set; }
        public string Solicitante { get; set; }
        public int IdSolicitante { get; set; }
        public EstadoProcessoAprovacao EstadoProcesso { get; set; }
        public EstadoCicloAprovacao EstadoCiclo { get; set; }
        public EstadoResponsabilidadeAprovacao EstadoResponsabilidade { get; set; }
        public bool Obsoleta { get; set; }
        public DateTime? DataHora { get; set; }
        /// <summary>
        /// UsuarioESolicitante is a stored flag, not computed from IdSolicitante inside the class,
        /// so whoever builds the item sets it.
        /// </summary>
        public bool UsuarioESolicitante { get; set; }
        public string TipoArquivo { get; set; }
        public string EmailSolicitante { get; set; }
        public string DescricaoRevisao { get; set; } //< Descricao da revisao do ciclo.
        /// <summary>
        /// DataRevisao is kept as text, unlike the DateTime? dates elsewhere in these models, so
        /// nothing here parses or validates it.
        /// </summary>
        public string DataRevisao { get; set; }      //< Data da revisao do ciclo.
        public string CodigoArquivo { get; set; }    //< Codigo do arquivo.
        public int NumeroCiclo { get; set; }         //< Numero do ciclo.
    }

    /// <summary>
    /// Resumo da revisao (ciclo) no DETALHE.
    /// </summary>
    public class AprovacaoRevisaoResumo
    {
        public int IdCiclo { get; set; }
        public int IdArquivo { get; set; }
        public int NumeroCiclo { get; set; }
        public string Revisao { get; set; }
        public EstadoCicloAprovacao EstadoCiclo { get; set; }
        public bool Obsoleta { get; set; }
        public string NomeLocal { get; set; }
        public string NomeRemoto { get; set; }
        public string HashSha256 { get; set; }
        public string Resposta { get; set; }
        public DateTime? DataArmazenamento { get; set; }
        public DateTime? DataAtivacao { get; set; }
        public DateTime? DataConclusao { get; set; }
    }

    /// <summary>
    /// Interacao do ciclo selecionado (trilha).
    /// </summary>
    public class AprovacaoInteracaoResumo
    {
        public int IdCiclo { get; set; }
        public TipoInteracaoAprovacao Tipo { get; set; }
        public string Texto { get; set; }
        public string Responsavel { get; set; }
        /// <summary>
        /// DataHora here is a non-nullable DateTime, so an interaction whose time was never
        /// assigned reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DataHora { get; set; }
        public int IdGrupo { get; set; }
        public string NomeGrupo { get; set; }
    }

    /// <summary>
    /// Responsabilidade de um aprovador dentro de um grupo (DETALHE).
    /// </summary>
    public class AprovacaoResponsabilidadeResumo
    {
        public int IdResponsabilidade { get; set; }
        public int IdUsuario { get; set; }
        public string Usuario { get; set; }
        public int Nivel { get; set; }
        public EstadoResponsabilidadeAprovacao Estado { get; set; }
        public string TextoDecisao { get; set; }
        public DateTime? DataDecisao { get; set; }
    }

    /// <summary>
    /// Grupo de aprovacao com os aprovadores atribuidos (DETALHE).
    /// </summary>
    public class AprovacaoGrupoDetalhe
    {
        public AprovacaoGrupoDetalhe()
        {
            // The list is created here and exposed through a private setter, so it is never null
            // and callers add approvers to it rather than assigning a new list.
            Responsabilidades = new List<AprovacaoResponsabilidadeResumo>();
        }

        public int IdGrupo { get; set; }
        public string Nome { get; set; }
        public EstadoGrupoAprovacao Estado { get; set; }
        public int? NivelAtivo { get; set; }
        public IList<AprovacaoResponsabilidadeResumo> Responsabilidades { get; private set; }
    }

    /// <summary>
    /// Detalhe completo: revisoes + ciclo selecionado + interacoes + grupos + flags de habilitacao.
    /// </summary>
    public class AprovacaoDetalheFluxo
    {
        public AprovacaoDetalheFluxo()
        {
            // All four lists are created up front, so a detail with no revisions, interactions,
            // groups or attachments still exposes empty lists, not null.
            Revisoes = new List<AprovacaoRevisaoResumo>();
            Interacoes = new List<AprovacaoInteracaoResumo>();
            Grupos = new List<AprovacaoGrupoDetalhe>();
            Anexos = new List<AprovacaoAnexoObservacao>();
        }

        public int IdProcesso { get; set; }
        public int IdCicloSelecionado { get; set; }
        public EstadoProcessoAprovacao EstadoProcesso { get; set; }
        public string Solicitante { get; set; }
        public int? IdProcessoOrigem { get; set; }
        public IList<AprovacaoRevisaoResumo> Revisoes { get; private set; }
        public IList<AprovacaoInteracaoResumo> Interacoes { get; private set; }
        public IList<AprovacaoGrupoDetalhe> Grupos { get; private set; }
        public IList<AprovacaoAnexoObservacao> Anexos { get; private set; }
        /// <summary>
        /// The Pode* flags and RespostaObrigatoria are plain settable booleans with no link to
        /// EstadoProcesso inside this class. They default to false, so any action not explicitly
        /// enabled stays disabled.
        /// </summary>
        public bool PodeAprovar { get; set; }
        public bool PodeObservar { get; set; }
        public bool PodeIniciarCorrecao { get; set; }
        public bool PodeCriarNovaRevisao { get; set; }
        public bool PodeCriarNovoProcesso { get; set; }
        public bool PodeEnviarParaRevisao { get; set; }
        public bool PodeCancelar { get; set; }
        public bool PodeSubstituir { get; set; }
        public bool PodeRecuperarPreparacao { get; set; }
        public bool PodeBaixarRevisao { get; set; }
        public bool PodeCompensarAnexos { get; set; }
        public bool RespostaObrigatoria { get; set; }
    }

    /// <summary>
    /// Pagina de listagem paginada.
    /// </summary>
    public class AprovacaoPagina<T>
    {
        public AprovacaoPagina()
        {
            // Itens starts as an empty list, but its setter is public, so a caller may replace it,
            // including with null.
            Itens = new List<T>();
        }

        /// <summary>
        /// TotalRegistros is set independently of Itens and can exceed Itens.Count when the object
        /// holds one page of a larger result.
        /// </summary>
        public int TotalRegistros { get; set; }
        public IList<T> Itens { get; set; }
        public long IdGeracao { get; set; }
    }
}
