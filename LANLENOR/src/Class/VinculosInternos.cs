using System.Collections.Generic;

namespace LANLENOR.Class
{
    // ---- Objetos de dados do recurso "vínculos internos" ----

    // Um "vínculo interno": toda tabela/ponto na qual a entidade aparece em coluna com FK para ela.
    public class VinculoInternoDef
    {
        public string Rotulo { get; private set; }                 // rótulo legível
        public string Tabela { get; private set; }                 // tabela onde a entidade aparece
        public string Coluna { get; private set; }                 // coluna que aponta para a entidade
        public string ChaveConsultaEspecial { get; private set; }  // não-nulo quando o vínculo não é "tabela+coluna" simples

        /// <summary>
        /// True only for entries built by Especial; Direto leaves the key null, so Tabela and
        /// Coluna are null on special entries instead.
        /// </summary>
        public bool EhEspecial
        {
            get { return ChaveConsultaEspecial != null; }
        }

        /// <summary>
        /// Private constructor forces creation through Direto or Especial, so each entry is either
        /// table plus column or a special lookup key.
        /// </summary>
        private VinculoInternoDef() { }

        public static VinculoInternoDef Direto(string rotulo, string tabela, string coluna)
        {
            return new VinculoInternoDef { Rotulo = rotulo, Tabela = tabela, Coluna = coluna };
        }

        public static VinculoInternoDef Especial(string rotulo, string chaveConsultaEspecial)
        {
            return new VinculoInternoDef { Rotulo = rotulo, ChaveConsultaEspecial = chaveConsultaEspecial };
        }
    }

    // Associação/registro relacionado que deve ser excluído junto com a entidade.
    public class AssociacaoExclusaoDef
    {
        public string Tabela { get; private set; }                 // tabela do registro relacionado
        public string Coluna { get; private set; }                 // coluna FK na tabela relacionada

        private AssociacaoExclusaoDef() { }

        /// <summary>
        /// Both values come straight from the caller; nothing here checks them for null or empty.
        /// </summary>
        public static AssociacaoExclusaoDef Por(string tabela, string coluna)
        {
            return new AssociacaoExclusaoDef { Tabela = tabela, Coluna = coluna };
        }
    }

    // Objetos de dados do recurso de exclusão permanente

    public class ResultadoExclusaoPermanente
    {
        public StatusExclusaoPermanente Status { get; set; }
        public List<VinculoInternoEncontrado> Vinculos { get; set; }

        /// <summary>
        /// Vinculos starts as an empty list, so callers can iterate or add without a null check.
        /// </summary>
        public ResultadoExclusaoPermanente()
        {
            Vinculos = new List<VinculoInternoEncontrado>();
        }
    }
}
