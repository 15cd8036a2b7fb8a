using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>Um item do combo de categorias: o Id da categoria (0 = todas) e o texto mostrado.</summary>
    public sealed class ItemCategoria
    {
        public int Id { get; set; }
        public string Nome { get; set; }

        public override string ToString() { return Nome; }
    }

    /// <summary>
    /// O que as telas de configuração (gateway, reader, setups) fazem igual: combo de categorias,
    /// total, barra de progresso, avisos, confirmação dos perigosos e o texto dos erros do dispositivo.
    /// </summary>
    internal static class ConfiguracaoDispositivoTela
    {
        /// <summary>Id da categoria escolhida; 0 quando é "todas" ou nada está escolhido.</summary>
        public static int CategoriaSelecionada(ComboBox combo)
        {
            ItemCategoria item = combo.SelectedItem as ItemCategoria;
            return item == null ? 0 : item.Id;
        }

        /// <summary>
        /// "Todas" e depois só as categorias que têm parâmetros na lista, pelo número; a escolhida
        /// antes fica escolhida se ainda existir.
        /// </summary>
        public static void PreencherCategorias(ComboBox combo, CatalogoDispositivo cat, IEnumerable<ParametroCatalogo> parametros)
        {
            int selecionada = CategoriaSelecionada(combo);
            SortedSet<int> ids = new SortedSet<int>();
            foreach (ParametroCatalogo p in parametros)
                ids.Add(p.Categoria);

            combo.BeginUpdate();
            try
            {
                combo.Items.Clear();
                combo.Items.Add(new ItemCategoria { Id = 0, Nome = LanguageManager.T("ConfigDispositivo_Todas") });
                int indice = 0;
                foreach (int id in ids)
                {
                    int i = combo.Items.Add(new ItemCategoria
                    {
                        Id = id,
                        Nome = id.ToString(CultureInfo.InvariantCulture) + " - " + cat.NomeCategoria(id)
                    });
                    if (id == selecionada)
                        indice = i;
                }
                combo.SelectedIndex = indice;
            }
            finally
            {
                combo.EndUpdate();
            }
        }

        public static void MostrarTotal(ToolStripLabel rotulo, int total)
        {
            rotulo.Text = LanguageManager.T("comum_total_prefijo") + total.ToString(CultureInfo.CurrentCulture);
        }

        public static void IniciarProgresso(ToolStripProgressBar barra, ToolStripLabel rotulo, int total)
        {
            barra.Maximum = Math.Max(total, 1);
            barra.Value = 0;
            barra.Visible = true;
            MostrarProgresso(barra, rotulo, 0);
        }

        public static void AvancarProgresso(ToolStripProgressBar barra, ToolStripLabel rotulo, int feitos)
        {
            barra.Value = Math.Max(0, Math.Min(feitos, barra.Maximum));
            MostrarProgresso(barra, rotulo, barra.Value);
        }

        public static void ConcluirProgresso(ToolStripProgressBar barra, ToolStripLabel rotulo)
        {
            barra.Value = barra.Maximum;
            rotulo.Text = string.Empty;
        }

        private static void MostrarProgresso(ToolStripProgressBar barra, ToolStripLabel rotulo, int feitos)
        {
            rotulo.Text = feitos.ToString(CultureInfo.CurrentCulture) + "/" + barra.Maximum.ToString(CultureInfo.CurrentCulture);
        }

        public static void Informar(Form dono, string chave)
        {
            MessageBox.Show(dono, LanguageManager.T(chave), LanguageManager.T("ConfigDispositivo_Titulo_Aviso"),
                MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>A mensagem da chave e, uma por linha, os parâmetros perigosos com o valor novo; Sim segue.</summary>
        public static bool ConfirmarPerigosos(Form dono, List<AlteracaoParametro> perigosos, string chave)
        {
            StringBuilder texto = new StringBuilder(LanguageManager.T(chave));
            texto.AppendLine();
            foreach (AlteracaoParametro a in perigosos)
            {
                texto.AppendLine();
                texto.Append("- " + a.Parametro.Nome + ": " + FormatoValorCatalogo.Exibir(a.Parametro, a.Valor));
            }
            return MessageBox.Show(dono, texto.ToString(), LanguageManager.T("ConfigDispositivo_Confirmar_Titulo"),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>Sem resposta, na fila do gateway ou recusado pelo dispositivo.</summary>
        public static EstadoParametro EstadoDoErro(RespostaDispositivo resposta)
        {
            if (resposta == null || resposta.Erro == "sem_resposta")
                return EstadoParametro.SemResposta;
            if (resposta.NaFila)
                return EstadoParametro.NaFila;
            return EstadoParametro.Recusado;
        }

        /// <summary>O texto do erro que o dispositivo mandou (chave ConfigDispositivo_Erro_&lt;erro&gt;).</summary>
        public static string TextoErro(RespostaDispositivo resposta)
        {
            string erro = resposta == null ? "sem_resposta" : resposta.Erro;
            if (string.IsNullOrEmpty(erro))
                return string.Empty;
            return LanguageManager.T("ConfigDispositivo_Erro_" + erro);
        }
    }
}
