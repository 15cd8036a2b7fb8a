using System;

namespace _4XCAD
{
    // Servicos que o hospedeiro injeta antes do AbrirOuAtivar.
    public interface I4XCadHospedeiro
    {
        void CadastrarDispositivo(DispositivoSonda4XCad sonda);
        void MostrarResultados(DispositivoSonda4XCad sonda);
        /// <summary>
        /// Returns how many records were deleted. The count is echoed to the helper as "excluidas".
        /// </summary>
        int ExcluirDispositivo(string fileId, string sondaId);

        // Arquivo salvo no SIA: o hospedeiro faz o registro.
        void ArquivoGuardado(string caminho, string fileId);

        // Codigo de idioma do hospedeiro (ex.: "pt-br"); "" = segue o app.
        string IdiomaAtual { get; }

        // Tema ativo do hospedeiro; sem hospedeiro usa "claro".
        string TemaAtual { get; }

        // Nome do usuario; sem hospedeiro usa o login do Windows.
        string NomeUsuario { get; }

        /// <summary>
        /// Also receives errors reported by the helper, with the helper's origem as the context.
        /// </summary>
        void RegistrarErro(Exception erro, string contexto);
    }

    // O mesmo hospedeiro pode consultar a situacao dos dispositivos
    // de um arquivo.
    public interface I4XCadConsultaDispositivos
    {
        /// <summary>
        /// Checked with a type test on the same object as I4XCadHospedeiro. It may return null,
        /// which is treated as no devices.
        /// </summary>
        System.Collections.Generic.List<SituacaoDispositivo4XCad> ConsultarDispositivos(string fileId);
    }

    // Opcional para o hospedeiro cadastrar arquivos no SIA
    // ("arquivo.adicionar").
    public interface I4XCadGuardarArquivo
    {
        /// <summary>
        /// janelaCad is 0 when the helper did not send a window.
        /// </summary>
        void AdicionarArquivoNoSia(string caminho, string fileId, long janelaCad);
    }
}

namespace _4XCAD
{
    // O hospedeiro instalado (frmPrincipal > 4XCAD); null ate o primeiro clique.
    public static class Servicos4XCad
    {
        public static I4XCadHospedeiro Atual { get; set; }
    }
}
