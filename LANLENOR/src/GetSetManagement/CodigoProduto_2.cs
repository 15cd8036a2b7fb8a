/*
 * Plain data holder of auto-properties with no behaviour; nothing here checks values, so any
 * combination, including null strings, can be stored and read back unchanged.
 */
using LANLENOR.GetSetManagement;
using System.Security.Policy;

namespace LANLENOR.GetSetManagement
{
    class CodigoProduto_2
    {
        public int cp_id_codigo_produto { get; set; }
        public string cp_codigo_produto_1 { get; set; }
        public string cp_codigo_produto_secundario { get; set; }
        public string cp_codigo_produto_2 { get; set; }
        public string cp_comentario { get; set; }
        /// <summary>
        /// cp_timestamp is a string, so no date format is parsed or checked here.
        /// </summary>
        public string cp_timestamp { get; set; }
        public int cp_ativo { get; set; }
        public int cp_excluir { get; set; }
        public int cp_fk_id_cliente { get; set; }
        /// <summary>
        /// cp_fk_nome_produto is an int, like the other cp_fk_ properties.
        /// </summary>
        public int cp_fk_nome_produto { get; set; }
        public int cp_fk_id_familia_produto { get; set; }
        public int cp_fk_id_tipo_maquina { get; set; }
        public int cp_fk_id_familia_maquina { get; set; }
        public int cp_fk_id_company { get; set; }
    }
}
