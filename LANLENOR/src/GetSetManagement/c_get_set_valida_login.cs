/*
 * Mutable carrier of login and person values as auto-properties; it does no checking or
 * transformation itself.
 */
namespace LANLENOR.GetSetManagement
{
    class c_get_set_valida_login
    {
        public int id_login_password { get; set; }
        public string lp_login { get; set; }
        /// <summary>
        /// Held as a string exactly as assigned; nothing here alters it.
        /// </summary>
        public string lp_password { get; set; }
        public string pessoa_nome { get; set; }
        public string pessoa_sobrenome { get; set; }
        public string pessoa_email { get; set; }
        public int pessoa_id_empresa { get; set; }
        public string pessoa_foto_url { get; set; }
    }
}
