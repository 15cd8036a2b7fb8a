using System;
using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>
    /// Representa um grupo selecionavel para filtrar a caixa de aprovacao.
    /// </summary>
    public class AprovacaoGrupoResumo
    {
        public int IdGrupo { get; set; }       //< Identificador do grupo.
        public string Nome { get; set; }       //< Nome exibido do grupo.

        public override string ToString()
        {
            return Nome;
        }
    }

    /// <summary>
    /// Modelo de uma linha da caixa de aprovacao.
    /// </summary>
    public class AprovacaoItem
    {
        public int IdResponsabilidade { get; set; }             //< Identificador da atribuicao de aprovacao do usuario.
        public int IdArquivo { get; set; }                      //< Identificador do arquivo.
        public string NomeArquivo { get; set; }                 //< Nome do arquivo aguardando aprovacao.
        public string Versao { get; set; }                      //< Versao/revisao do arquivo.
        public string Descricao { get; set; }                   //< Descricao do arquivo.
        public string Grupo { get; set; }                       //< Nome do grupo de aprovacao.
        public int Nivel { get; set; }                          //< Nivel do grupo.
        public string Solicitante { get; set; }                 //< Usuario que solicitou a aprovacao.
        public DateTime? DataSolicitacao { get; set; }          //< Data em que a aprovacao foi solicitada.
        public DateTime? Prazo { get; set; }                    //< Prazo para aprovacao.
        public EstadoResponsabilidadeAprovacao Situacao { get; set; }         //< Situacao atual da responsabilidade.
        public int IdUsuarioResponsavel { get; set; }           //< Identificador do usuario responsavel pela atribuicao.
        public bool AguardandoNivelAnterior { get; set; }       //< Indica se ainda aguarda aprovacao de nivel anterior.
    }

    /// <summary>
    /// Detalhe de uma aprovacao: observacoes e historico.
    /// </summary>
    public class AprovacaoDetalhe
    {
        public int IdResponsabilidade { get; set; }   //< Identificador da responsabilidade.
        public string Observacoes { get; set; }       //< Observacoes registradas na aprovacao.
        public string HistoricoResumido { get; set; } //< Resumo textual do historico de aprovacao.
    }

    /// <summary>
    /// Filtros aplicados a consulta da caixa de aprovacao.
    /// </summary>
    public class AprovacaoFiltro
    {
        public AprovacaoFiltro()
        {
            Situacoes = new List<EstadoResponsabilidadeAprovacao>();
        }

        public int IdUsuario { get; set; }                      //< Usuario que abriu a caixa.
        public int IdEmpresa { get; set; }                      //< Empresa atual.
        public string Texto { get; set; }                       //< Busca textual livre.
        public int? IdGrupo { get; set; }                       //< Grupo selecionado, ou nulo para todos.
        public List<EstadoResponsabilidadeAprovacao> Situacoes { get; set; }  //< Situacoes a incluir na listagem.
        public DateTime? PeriodoInicio { get; set; }            //< Inicio do periodo de solicitacao.
        public DateTime? PeriodoFim { get; set; }               //< Fim do periodo de solicitacao.
    }

    /// <summary>
    /// Resultado de uma operacao da caixa de aprovacao.
    /// </summary>
    public class AprovacaoResultado
    {
        public bool Sucesso { get; set; }    //< Indica se a operacao foi concluida.
        public string Mensagem { get; set; } //< Mensagem para o usuario.

        public static AprovacaoResultado Ok(string mensagem)
        {
            return new AprovacaoResultado { Sucesso = true, Mensagem = mensagem };
        }

        public static AprovacaoResultado Erro(string mensagem)
        {
            return new AprovacaoResultado { Sucesso = false, Mensagem = mensagem };
        }
    }
}
