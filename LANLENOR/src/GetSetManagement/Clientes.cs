/*
 * Plain mutable data holder: every value is an auto-property with no validation, so callers set
 * and read it freely.
 */
namespace LANLENOR.GetSetManagement
{
    class Clientes
    {
        public int cli_id_client { get; set; }
        public string cli_nome { get; set; }
        public string cli_unidade { get; set; }
        public int lp_fk_id_area_acesso { get; set; }
        public int lp_fk_id_posto_acesso { get; set; }
        public int lp_fk_id_grupo_acesso { get; set; }
        /// <summary>
        /// cli_excluir and cli_ativo are ints, so no range is enforced here.
        /// </summary>
        public int cli_excluir { get; set; }
        public int cli_ativo { get; set; }
    }
}
