/*
 * Exports either the parameter grid or the list of heard readers to an .xlsx or JSON file that the
 * user picks in a save dialog. Both buttons do nothing while no catalog is loaded or another
 * device operation holds _ocupado. The readers export first asks the device for a fresh list,
 * which also refreshes dgvReaders, and only then asks for the file. ExecutarExportacao runs the
 * writer: disk and access errors become a message in lblAviso, remembered in _avisoFalhaExportacao
 * so that only that message is cleared later, and any other exception goes to ErroHelper.Mostrar.
 * Both formats carry a header built from the read-only gateway fields, and password-type
 * parameters never have their value written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LANLENOR.Class;

namespace LANLENOR
{
    public partial class frmConfiguracaoGateway
    {
        /// <summary>Liga os botoes de exportacao dos parametros e dos readers ouvidos; o arquivo
        /// vem do "Salvar como"</summary>
        private void ConfigurarExportacao()
        {
            // ConfigurarEventos calls this once. Calling it again would add a second handler, and
            // each click would then export twice.
            tsbExportarParametros.Click += TsbExportarParametros_Click;
            tsbExportarReaders.Click += TsbExportarReaders_Click;
        }

        /// <summary>So libera com o catalogo em maos: sem ele nao ha grade para exportar nem DeviceId para nomear o arquivo</summary>
        private void AtualizarBotoesExportacao(bool pronto)
        {
            // AtualizarBotoes computes pronto as !_ocupado && _catalogo != null, so exporting is
            // blocked during any operation that sets the busy flag.
            tsbExportarParametros.Enabled = pronto;
            tsbExportarReaders.Enabled = pronto;
        }

        /// <summary>
        /// Returns 0 when no catalog is loaded. The value is used in the suggested file name and in
        /// the JSON "device_id" field.
        /// </summary>
        private long DeviceIdExportacao
        {
            get { return _catalogo != null ? _catalogo.DeviceId : 0; }
        }

        private void TsbExportarParametros_Click(object sender, EventArgs e)
        {
            // The condition that disables the button is checked again here, so an export never
            // starts without a catalog or while another device operation is running.
            if (_catalogo == null || _ocupado)
            {
                return;
            }
            // A cancelled dialog returns null, and nothing else happens.
            string caminho = PerguntarArquivoExportacao(
                "ConfigDispositivo_Exp_TituloParametros", TipoArquivoParametros);
            if (caminho == null)
            {
                return;
            }
            // The method group is run inside ExecutarExportacao, so the grid is read only after a
            // path has been chosen.
            ExecutarExportacao(caminho, ExportarParametros, "frmConfiguracaoGateway.ExportarParametros");
        }

        /// <summary>
        /// This is an async void event handler, so any exception that is not caught inside it would
        /// be raised on the UI context. For that reason the whole body sits inside the try.
        /// </summary>
        private async void TsbExportarReaders_Click(object sender, EventArgs e)
        {
            try
            {
                if (_catalogo == null || _ocupado)
                {
                    return;
                }
                // The list is read again from the device before the dialog opens. The file
                // therefore holds the current list rather than the last one the timer showed.
                JArray readers = await LerReadersParaExportarAsync();
                // The form may have closed during the await. In that case nothing more touches its
                // controls.
                if (!TelaAtiva)
                {
                    return;
                }
                // A null result means the device did not answer. The user sees the no-response
                // message and no dialog opens.
                if (readers == null)
                {
                    lblAviso.Text = LanguageManager.T("ConfigDispositivo_Aviso_SemResposta");
                    return;
                }
                string caminho = PerguntarArquivoExportacao(
                    "ConfigDispositivo_Exp_TituloReaders", TipoArquivoReaders);
                if (caminho == null)
                {
                    return;
                }
                // The lambda captures the array that was just read, so the file and the refreshed
                // readers tab contain the same rows.
                ExecutarExportacao(caminho, c => ExportarReaders(c, readers),
                    "frmConfiguracaoGateway.ExportarReaders");
            }
            catch (Exception erro)
            {
                ErroHelper.Mostrar(erro, "frmConfiguracaoGateway.ExportarReaders", this);
            }
        }

        /// <summary>Le a lista de readers agora, atualiza a aba e a devolve para exportar</summary>
        private async System.Threading.Tasks.Task<JArray> LerReadersParaExportarAsync()
        {
            // Busy is set for the duration of the device call, which disables the buttons. The
            // finally block releases it even when the call throws.
            DefinirOcupado(true);
            try
            {
                JObject resposta = await _conversa.SensoresListaAsync();
                if (!TelaAtiva || resposta == null)
                {
                    return null;
                }
                // A missing or non-array "sensores" field becomes an empty array. The export then
                // still writes a header, with total 0 in JSON.
                JArray readers = resposta["sensores"] as JArray ?? new JArray();
                // The readers tab is refreshed with the same array, using the same column list as
                // the timer refresh.
                PreencherGrid(dgvReaders, readers, ColunasReaders);
                return readers;
            }
            finally
            {
                DefinirOcupado(false);
            }
        }

        private string PerguntarArquivoExportacao(string chaveTitulo, string tipo)
        {
            using (SaveFileDialog dialogo = new SaveFileDialog())
            {
                dialogo.Title = LanguageManager.T(chaveTitulo);
                // Filter index 1 is .xlsx and index 2 is JSON. Index 1 is preselected.
                dialogo.Filter = "Excel (*.xlsx)|*.xlsx|JSON (*.json)|*.json";
                dialogo.FilterIndex = 1;
                dialogo.AddExtension = true;
                dialogo.OverwritePrompt = true;
                // The suggested name is built from the nickname on screen, the device id (0
                // without a catalog), the file kind and the current time.
                dialogo.FileName = ExportacaoDispositivo.NomeSugerido(
                    txtApelido.Text, DeviceIdExportacao, tipo, DateTime.Now);
                if (dialogo.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
                {
                    return null;
                }
                // The typed name and the chosen filter index go to AjustarExtensao. Later code
                // picks JSON or Excel from the returned path through EhJson.
                return ExportacaoDispositivo.AjustarExtensao(dialogo.FileName, dialogo.FilterIndex);
            }
        }

        /// <summary>Falha de disco nao e bug da tela: volta para a barra, para outra pasta;
        /// qualquer outra excecao continua sendo tratada como erro inesperado</summary>
        private void ExecutarExportacao(string caminho, Action<string> exportar, string contexto)
        {
            try
            {
                // The writer may throw while creating or writing the file. The two catch blocks
                // below split those failures by type.
                exportar(caminho);
                // A successful export removes an earlier export-failure message, but only if that
                // message is still the one shown.
                LimparAvisoFalhaExportacao();
            }
            catch (Exception erro) when (erro is IOException || erro is UnauthorizedAccessException)
            {
                // Disk and permission failures are logged and shown in the warning bar with the
                // system message, so the user can pick another folder. No error dialog appears.
                ErroHelper.Registrar(erro, contexto);
                _avisoFalhaExportacao = string.Format(CultureInfo.CurrentCulture,
                    LanguageManager.T("ConfigDispositivo_Exp_Falhou"), erro.Message);
                lblAviso.Text = _avisoFalhaExportacao;
            }
            catch (Exception erro)
            {
                // Any other exception is treated as unexpected and shown through
                // ErroHelper.Mostrar.
                ErroHelper.Mostrar(erro, contexto, this);
            }
        }

        /// <summary>Tira o aviso da falha ao exportar, se ainda for ele que esta na barra</summary>
        private void LimparAvisoFalhaExportacao()
        {
            // The text is compared with the remembered failure message, so a newer warning from
            // another operation is not erased. The stored message is forgotten either way.
            if (!string.IsNullOrEmpty(_avisoFalhaExportacao) && lblAviso.Text == _avisoFalhaExportacao)
            {
                lblAviso.Text = string.Empty;
            }
            _avisoFalhaExportacao = null;
        }

        /// <summary>Os rotulos sao os da tela, que ja seguem o idioma atual</summary>
        private List<string[]> CabecalhoGateway()
        {
            // Each row is a label/value pair, and the labels come from the screen in the current
            // language. The last row holds the export time from DataHoraLocal.
            List<string[]> linhas = new List<string[]>();
            linhas.Add(new[] { lblDeviceId.Text, txtDeviceId.Text });
            linhas.Add(new[] { lblApelido.Text, txtApelido.Text });
            linhas.Add(new[] { lblFirmware.Text, txtFirmware.Text });
            linhas.Add(new[] { lblPerfil.Text, txtPerfil.Text });
            linhas.Add(new[] { lblPorta.Text, txtPorta.Text });
            linhas.Add(new[] { lblWifi.Text, txtWifi.Text });
            linhas.Add(new[] { lblServidor.Text, txtServidor.Text });
            linhas.Add(new[] { LanguageManager.T("ConfigDispositivo_Exp_ExportadoEm"), ExportacaoDispositivo.DataHoraLocal() });
            return linhas;
        }

        private void ExportarParametros(string caminho)
        {
            // The grid supplies the rows to export. Both the JSON branch and the Excel branch use
            // this same list.
            List<LinhaExportacaoParametro> linhas = _gridParametros.LinhasParaExportar();
            // The format is decided only by the path returned from the dialog.
            if (ExportacaoDispositivo.EhJson(caminho))
            {
                ExportacaoDispositivo.SalvarJson(caminho, JsonParametros(linhas));
            }
            else
            {
                // The worksheet is named after the parameters tab text, and it has the same
                // gateway header rows as the readers export.
                ExportacaoDispositivo.SalvarExcel(caminho, tabParametros.Text, CabecalhoGateway(),
                    TitulosParametros(), LinhasExcelParametros(linhas));
            }
        }

        /// <summary>Os mesmos titulos que o usuario ve no grid, com a Chave logo depois da Categoria</summary>
        private List<string> TitulosParametros()
        {
            // These ten titles must stay in the same order as the ten values built in
            // LinhasExcelParametros. The key column has no grid column, so its title comes from
            // the language file.
            return new List<string>
            {
                dgvParametros.Columns["colCatId"].HeaderText,
                dgvParametros.Columns["colCategoria"].HeaderText,
                LanguageManager.T("ConfigDispositivo_Exp_Col_Chave"),
                dgvParametros.Columns["colParametro"].HeaderText,
                dgvParametros.Columns["colDescricao"].HeaderText,
                dgvParametros.Columns["colValor"].HeaderText,
                dgvParametros.Columns["colNovo"].HeaderText,
                dgvParametros.Columns["colUnidade"].HeaderText,
                dgvParametros.Columns["colFaixa"].HeaderText,
                dgvParametros.Columns["colEstado"].HeaderText
            };
        }

        private static bool EhSenha(ParametroCatalogo p)
        {
            // The comparison ignores case, so a type of "Senha" or "SENHA" is also treated as a
            // password.
            return string.Equals(p.Tipo, "senha", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>O valor de uma senha nao vai para o arquivo: sai vazio</summary>
        private static List<object[]> LinhasExcelParametros(List<LinhaExportacaoParametro> linhas)
        {
            // Each object[] is one spreadsheet row in TitulosParametros order: category id,
            // category name, key, name, description, value, new value, unit, range, state.
            List<object[]> colunas = new List<object[]>();
            foreach (LinhaExportacaoParametro linha in linhas)
            {
                ParametroCatalogo p = linha.Parametro;
                // For a password parameter the current value is written as an empty string. The
                // pending new value and the other columns are still written.
                colunas.Add(new object[]
                {
                    p.Categoria,
                    linha.Categoria,
                    p.Chave,
                    p.Nome,
                    p.Descricao,
                    EhSenha(p) ? string.Empty : linha.ValorExibido,
                    linha.NovoValor,
                    p.Unidade,
                    linha.Faixa,
                    linha.EstadoTexto
                });
            }
            return colunas;
        }

        private JObject JsonParametros(List<LinhaExportacaoParametro> linhas)
        {
            // Each parameter becomes one JSON object. Its fields mirror the spreadsheet, plus the
            // raw device value, the type and the state as an enum name.
            JArray array = new JArray();
            foreach (LinhaExportacaoParametro linha in linhas)
            {
                ParametroCatalogo p = linha.Parametro;
                bool senha = EhSenha(p);
                // For passwords, "valor" is JSON null and "valor_exibido" is empty. Other values
                // are deep-cloned, so the exported tree shares no tokens with the grid's data.
                array.Add(new JObject
                {
                    ["chave"] = p.Chave,
                    ["categoria"] = p.Categoria,
                    ["categoria_nome"] = linha.Categoria,
                    ["nome"] = p.Nome,
                    ["descricao"] = p.Descricao,
                    ["tipo"] = p.Tipo,
                    ["valor"] = senha ? JValue.CreateNull() : ValorJson(linha.ValorDispositivo),
                    ["valor_exibido"] = senha ? string.Empty : linha.ValorExibido,
                    ["novo_valor"] = linha.NovoValor,
                    ["unidade"] = p.Unidade,
                    ["faixa"] = linha.Faixa,
                    ["estado"] = linha.Estado.ToString(),
                    ["estado_texto"] = linha.EstadoTexto
                });
            }
            // The root keys appear in this order: tipo "parametros_gateway", exported-at time,
            // device_id, nickname, language, the gateway fields, total, and finally the array
            // under "parametros".
            JObject raiz = CabecalhoJson("parametros_gateway");
            AcrescentarDadosGatewayJson(raiz);
            raiz["total"] = linhas.Count;
            raiz[TipoArquivoParametros] = array;
            return raiz;
        }

        private void ExportarReaders(string caminho, JArray readers)
        {
            // This is the same JSON/Excel switch as the parameter export, based only on the chosen
            // path.
            if (ExportacaoDispositivo.EhJson(caminho))
            {
                ExportacaoDispositivo.SalvarJson(caminho, JsonReaders(readers));
            }
            else
            {
                ExportacaoDispositivo.SalvarExcel(caminho, tabReaders.Text, CabecalhoGateway(),
                    TitulosReaders(), LinhasExcelReaders(readers));
            }
        }

        private List<string> TitulosReaders()
        {
            // Titles follow ColunasReaders, which is the order LinhasExcelReaders uses for the
            // values. The extra database-inputs column is not in that list, so it is never
            // exported.
            List<string> titulos = new List<string>();
            foreach (string coluna in ColunasReaders)
            {
                titulos.Add(dgvReaders.Columns[coluna].HeaderText);
            }
            return titulos;
        }

        private static List<object[]> LinhasExcelReaders(JArray readers)
        {
            List<object[]> colunas = new List<object[]>();
            foreach (JToken item in readers)
            {
                // Array items that are not objects are skipped, as the grid fill does.
                JObject sensor = item as JObject;
                if (sensor == null)
                {
                    continue;
                }
                object[] valores = new object[ColunasReaders.Length];
                for (int i = 0; i < ColunasReaders.Length; i++)
                {
                    // A key missing from a sensor object gives a null token, which
                    // ValorCelulaExcel turns into an empty cell.
                    valores[i] = ValorCelulaExcel(sensor[ColunasReaders[i]]);
                }
                colunas.Add(valores);
            }
            return colunas;
        }

        private static object ValorCelulaExcel(JToken valor)
        {
            // The mapping is: null or missing becomes an empty string; numbers and booleans stay
            // raw; strings stay as text; arrays and objects become compact JSON text, such as
            // [1,2].
            if (valor == null || valor.Type == JTokenType.Null)
            {
                return string.Empty;
            }
            if (valor.Type == JTokenType.Integer || valor.Type == JTokenType.Float || valor.Type == JTokenType.Boolean)
            {
                // A celula vira numero do Excel e ordena como numero, nao como o texto que chega no grid
                return ((JValue)valor).Value;
            }
            if (valor.Type == JTokenType.String)
            {
                // The cast yields the string content without the JSON quotes.
                return (string)valor;
            }
            // This branch handles the remaining token types, such as arrays, objects and dates.
            return valor.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>Os readers saem como o aparelho mandou, um objeto por aparelho</summary>
        private JObject JsonReaders(JArray readers)
        {
            // The readers are written as the device sent them, including fields the grid does not
            // show. DeepClone keeps the file's tree separate from the array used for the grid.
            JObject raiz = CabecalhoJson("readers_gateway");
            AcrescentarDadosGatewayJson(raiz);
            raiz["total"] = readers.Count;
            raiz[TipoArquivoReaders] = readers.DeepClone();
            return raiz;
        }

        private JObject CabecalhoJson(string tipo)
        {
            // "idioma" is empty when there is no catalog or when the catalog language is null.
            return new JObject
            {
                ["tipo"] = tipo,
                ["exportado_em"] = ExportacaoDispositivo.DataHoraJson(DateTime.Now),
                ["device_id"] = DeviceIdExportacao,
                ["apelido"] = txtApelido.Text,
                ["idioma"] = _catalogo != null ? _catalogo.Idioma ?? string.Empty : string.Empty
            };
        }

        private void AcrescentarDadosGatewayJson(JObject raiz)
        {
            // These values are copied from the header text boxes as currently shown, so they are
            // whatever the last read or confirmed send put there.
            raiz["firmware"] = txtFirmware.Text;
            raiz["perfil"] = txtPerfil.Text;
            raiz["porta"] = txtPorta.Text;
            raiz["wifi"] = txtWifi.Text;
            raiz["envio_servidor"] = txtServidor.Text;
        }

        private static JToken ValorJson(JToken valor)
        {
            // A missing device value becomes an explicit JSON null instead of an omitted field.
            return valor != null ? valor.DeepClone() : JValue.CreateNull();
        }
    }
}
