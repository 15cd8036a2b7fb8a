/*
 * Mutable record of three auto-properties with no logic or validation.
 */
namespace LANLENOR.GetSetManagement
{
    class CodigoProduto
    {
        public int cp_id_codigo_produto { get; set; }
        public int cp_codigo_produto_anterior { get; set; }
        public string cp_codigo_produto { get; set; }
    }
}
