/*
 * Imports parameter values from a file that a gateway or a reader previously exported, choosing
 * the source by the button used. The user picks the file, and ImportacaoDispositivo reads it and
 * checks that its type matches that button. It then builds a plan that sorts the file's entries
 * against the grid into values that change, values that are equal and entries that are ignored.
 * After the user confirms a summary, the changed values are placed in the grid as pending new
 * values; nothing is sent to the device, so the usual send buttons still decide what reaches it.
 * Import, disk and permission errors become message boxes, and other exceptions go to
 * ErroHelper.Mostrar.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmConfiguracaoGateway
    {
        /// <summary>Liga os dois botoes de importacao: cada um aceita o arquivo exportado do seu tipo de aparelho.</summary>
        private void ConfigurarImportacao()
        {
            // The string passed to each import matches the JSON "tipo" this screen writes on
            // export, as "parametros_gateway" is in CabecalhoJson.
            tsbImportarDeReader.Click += (s, e) => ImportarParametros("parametros_reader");
            tsbImportarDeGateway.Click += (s, e) => ImportarParametros("parametros_gateway");
        }

        /// <summary>
        /// AtualizarBotoes calls this method, which also enables or disables the setup buttons
        /// along with the import buttons.
        /// </summary>
        private void AtualizarBotoesImportacao(bool pronto)
        {
            tsbImportarDeReader.Enabled = pronto;
            tsbImportarDeGateway.Enabled = pronto;
            AtualizarBotoesSetup4X(pronto);
        }

        private void ImportarParametros(string tipoOrigem)
        {
            // Without a catalog there is no grid to compare against, so the import does nothing.
            // It also does nothing while another operation holds _ocupado.
            if (_catalogo == null || _ocupado)
            {
                return;
            }
            string caminho = PerguntarArquivoImportacao(tipoOrigem);
            if (caminho == null)
            {
                return;
            }
            // A null result means LerArquivoImportacao has already shown the reason.
            ArquivoImportado arquivo = LerArquivoImportacao(caminho, "frmConfiguracaoGateway.ImportarParametros");
            if (arquivo == null)
            {
                return;
            }
            // The check returns a language key describing the mismatch, or null when the file's
            // type fits the chosen button.
            string erroTipo = ImportacaoDispositivo.ConferirTipo(arquivo, tipoOrigem);
            if (erroTipo != null)
            {
                MostrarAvisoImportacao(TextoErroTipoImportacao(erroTipo, tipoOrigem, caminho), MessageBoxIcon.Warning);
                return;
            }
            // Planejar receives the file, its expected source, this screen's own type, this
            // device's id and catalog language, and three lookups into the grid: parameter by key,
            // maximum text length, and current device values.
            PlanoImportacao plano = ImportacaoDispositivo.Planejar(arquivo, tipoOrigem, "parametros_gateway",
                DeviceIdExportacao, _catalogo.Idioma,
                chave => _gridParametros.ParametroPorChave(chave),
                p => _gridParametros.MaxTextoDe(p),
                _gridParametros.ValoresDispositivo());
            AplicarPlanoImportacao(plano, caminho, tipoOrigem);
        }

        private string TextoErroTipoImportacao(string chave, string tipoOrigem, string caminho)
        {
            // A file that holds no parameters gets its file name in the message. Any other
            // mismatch names the button used and then the other button, so the user can see which
            // one fits.
            if (chave == "ConfigDispositivo_Imp_NaoEhParametros")
            {
                return string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T(chave), Path.GetFileName(caminho));
            }
            bool gateway = tipoOrigem == "parametros_gateway";
            string destino = gateway ? tsbImportarDeGateway.Text : tsbImportarDeReader.Text;
            string outro = gateway ? tsbImportarDeReader.Text : tsbImportarDeGateway.Text;
            return string.Format(CultureInfo.CurrentCulture,
                LanguageManager.T(chave), destino, outro);
        }

        private string PerguntarArquivoImportacao(string tipoOrigem)
        {
            using (OpenFileDialog dialogo = new OpenFileDialog())
            {
                dialogo.Title = LanguageManager.T(tipoOrigem == "parametros_gateway"
                    ? "ConfigDispositivo_Imp_TituloGateway" : "ConfigDispositivo_Imp_TituloReader");
                // Filter index 1 shows both .xlsx and .json files together.
                dialogo.Filter = "Excel / JSON (*.xlsx;*.json)|*.xlsx;*.json|Excel (*.xlsx)|*.xlsx|JSON (*.json)|*.json";
                dialogo.FilterIndex = 1;
                dialogo.CheckFileExists = true;
                // CheckFileExists makes the dialog reject a typed name that does not exist. A
                // cancelled dialog returns null.
                return dialogo.ShowDialog(this) == System.Windows.Forms.DialogResult.OK ? dialogo.FileName : null;
            }
        }

        /// <summary>Falha de Excel e de JSON nao e bug da tela: mostra o porque ao usuario.
        /// Falha de disco cai no mesmo tratamento; o resto continua sendo erro inesperado</summary>
        private ArquivoImportado LerArquivoImportacao(string caminho, string contexto)
        {
            try
            {
                return ImportacaoDispositivo.Ler(caminho);
            }
            catch (ExcecaoImportacao erro)
            {
                // ExcecaoImportacao carries a language key and a detail. The detail is placed into
                // the translated message and shown as a warning.
                MostrarAvisoImportacao(string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T(erro.Chave), erro.Detalhe), MessageBoxIcon.Warning);
            }
            catch (Exception erro) when (erro is IOException || erro is UnauthorizedAccessException)
            {
                // Disk and permission failures are logged and also shown as a warning with the
                // system message.
                ErroHelper.Registrar(erro, contexto);
                MostrarAvisoImportacao(string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T("ConfigDispositivo_Imp_Falhou"), erro.Message), MessageBoxIcon.Warning);
            }
            catch (Exception erro)
            {
                ErroHelper.Mostrar(erro, contexto, this);
            }
            // Every failure path reaches this return after informing the user, so callers only
            // need to check for null.
            return null;
        }

        /// <summary>Mostra o resumo do que muda e, confirmado, poe os valores novos na grade, sem enviar</summary>
        private void AplicarPlanoImportacao(PlanoImportacao plano, string caminho, string tipoOrigem)
        {
            string arquivo = Path.GetFileName(caminho);
            // When nothing changes, the message depends on whether anything matched. For example,
            // 12 equal values and 3 ignored entries give the "nothing changes" text, while 0 equal
            // values give "nothing found".
            if (plano.Mudam.Count == 0)
            {
                string chave = plano.Iguais.Count == 0
                    ? "ConfigDispositivo_Imp_NadaEncontrado" : "ConfigDispositivo_Imp_NadaMuda";
                MostrarAvisoImportacao(string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T(chave),
                    plano.Iguais.Count, plano.Ignorados.Count));
                return;
            }
            // The summary shows each device value in the grid's display form next to the value
            // from the file.
            string resumo = ImportacaoDispositivo.Resumo(plano, arquivo, tipoOrigem,
                p => _gridParametros.TextoValorDispositivo(p));
            // The user must confirm with OK. Cancel leaves the grid untouched.
            if (MessageBox.Show(this, resumo, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Titulo"),
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1)
                != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            // The count includes only items the grid accepted, so it can be lower than
            // plano.Mudam.Count.
            int aplicados = 0;
            foreach (ItemImportacao item in plano.Mudam)
            {
                // Nao manda nada ao aparelho: o valor fica pendente na grade, para Enviar.
                if (_gridParametros.DefinirNovoValorImportado(item.Parametro.Chave, item.Celula))
                {
                    aplicados++;
                }
            }
            // The warning bar reports how many values are now pending and which file they came
            // from.
            lblAviso.Text = string.Format(CultureInfo.CurrentCulture,
                LanguageManager.T("ConfigDispositivo_Imp_Aplicado"), aplicados, arquivo);
        }

        private void MostrarAvisoImportacao(string texto)
        {
            // This shorter overload shows an information icon, which AplicarPlanoImportacao uses
            // for the nothing-to-change case.
            MostrarAvisoImportacao(texto, MessageBoxIcon.Information);
        }

        private void MostrarAvisoImportacao(string texto, MessageBoxIcon icone)
        {
            MessageBox.Show(this, texto, LanguageManager.T("ConfigDispositivo_Imp_Resumo_Titulo"),
                MessageBoxButtons.OK, icone);
        }
    }
}
