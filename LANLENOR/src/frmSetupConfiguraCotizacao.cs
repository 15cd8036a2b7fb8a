using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.GetSetManagement;

namespace LANLENOR
{
    /// <summary>
    /// Configuracao de um produto da ordem de compra como elemento de cotizacao, aberta pelo menu de
    /// contexto de frmProdutoOrdemCompra com o elemento, a ordem, o cliente e o codigo do produto ja
    /// preenchidos. ConfigurarTabs monta a aba com os produtos da mesma ordem (classTblSetupConfiguraCotizacao).
    /// </summary>
    public partial class frmSetupConfiguraCotizacao : Form
    {
        private readonly classTblSetupConfiguraCotizacao mclassTblSetupConfiguraCotizacao = new classTblSetupConfiguraCotizacao();

        public frmSetupConfiguraCotizacao()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lista os produtos da ordem de compra informada e seleciona o do elemento; sem ordem, a aba sai.
        /// </summary>
        public void ConfigurarTabs()
        {
            dgvProdutosOrdem.Rows.Clear();
            if (!int.TryParse(txtIdOrdenDeCompra.Text, out int idOrdemCompra) || idOrdemCompra <= 0)
            {
                tabConfiguracao.TabPages.Remove(tpProdutosOrdem);
                return;
            }

            int total = mclassTblSetupConfiguraCotizacao.consultaGetSetGlobalCount("", idOrdemCompra);
            List<GetSetGlobal> produtos = mclassTblSetupConfiguraCotizacao.consultaGetSetGlobal("", Math.Max(total, 1), 0, idOrdemCompra);
            foreach (GetSetGlobal produto in produtos)
            {
                int linha = dgvProdutosOrdem.Rows.Add(produto.id_produto_ordem_compra, produto.cp_codigo_produto_1, produto.cp_nome_produto,
                    produto.poc_quantidade_produto, produto.mp_nome, produto.poc_comentario);
                if (produto.cp_id_codigo_produto.ToString() == txtIdCodProduto.Text)
                {
                    dgvProdutosOrdem.Rows[linha].Selected = true;
                }
            }
        }

        private void btnSair_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
