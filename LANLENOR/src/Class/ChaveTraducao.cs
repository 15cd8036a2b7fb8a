/*
 * Translation keys as string constants, grouped by area. Each value is the lookup key itself,
 * prefixed with its group's name in lowercase. Being const, the values are copied into the calling
 * code when it is compiled.
 */
namespace LANLENOR.Class
{
    /// <summary> Chaves de tradução (LanguageManager.T) comuns a vários cadastros. </summary>
    public static class ChaveTraducao
    {
        public static class Comum
        {
            public const string ErroAplicarAlteracoes = "comum_erro_aplicar_alteracoes";
            public const string RegistroExistente = "comum_registro_existente";
            public const string RegistroNaoExcluido = "comum_registro_nao_excluido";
            public const string TituloMensagemPadrao = "comum_titulo_mensagem_padrao";
        }

        public static class Fornecedor
        {
            public const string PerguntaExcluir = "fornecedor_pergunta_excluir";
        }

        /// <summary>
        /// Keys for the flow that recovers a conflicting record: rename it, delete it or cancel.
        /// </summary>
        public static class Generico
        {
            public const string ConflitoRecuperar = "generico_conflito_recuperar";
            public const string InformeDadosObrigatorios = "generico_informe_dados_obrigatorios";
            public const string PedirNovoNome = "generico_pedir_novo_nome";
            public const string RecuperarAlterarNomeFazer = "generico_recuperar_alterar_nome_fazer";
            public const string RecuperarCancelarOperacao = "generico_recuperar_cancelar_operacao";
            public const string RecuperarDeletarRegistro = "generico_recuperar_deletar_registro";
            public const string RecuperarNovoNomeInvalido1 = "generico_recuperar_novo_nome_invalido_1";
        }
    }
}
