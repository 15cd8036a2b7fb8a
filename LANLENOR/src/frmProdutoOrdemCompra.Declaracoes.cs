/*
 * Holds shared declarations for the purchase-order product form: a row height, a static list of
 * internal links, and event argument types with matching delegates. Each link is built by
 * VinculoInternoDef.Direto from a translated label, a table name and that table's column that
 * refers to a purchase-order product.
 */
using System;
using System.Windows.Forms;
using Velopack;
using FontAwesome.Sharp;
using MQTTnet.Client;
using Mysqlx.Notice;
using Npgsql;
using NpgsqlTypes;
using OfficeOpenXml;
using OfficeOpenXml.FormulaParsing.LexicalAnalysis;
using LANLENOR.Class;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Concurrent;
using static LANLENOR.frmOrdemCompra;
using Collections = System.Collections.Generic;
using Color = System.Drawing.Color;
using LanguageManager = LANLENOR.Class.LanguageManager;

namespace LANLENOR
{
    public partial class frmProdutoOrdemCompra : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Static and not readonly, so any code can change it, and the new value applies to every
        /// instance.
        /// </summary>
        public static int ROW_HEIGTH = 20;

        /// <summary>
        /// The labels are translated once, when the static fields are initialised, so they keep the
        /// language that was active at that moment.
        /// </summary>
        private static readonly LANLENOR.Class.VinculoInternoDef[] _mapaVinculosInternosProdutoOrdemCompra = {
            LANLENOR.Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T("vinculo_cronogramas"), "cronograma", "crg_fk_id_produto_ordem_compra"),
            LANLENOR.Class.VinculoInternoDef.Direto(LANLENOR.Class.LanguageManager.T("vinculo_diario_cotizacao"), "cotizacao_diario", "cdi_fk_id_produto_ordem_compra"),
        };

        public class ClientSelectedEventArgs : EventArgs
        {
            public string ClientName { get; set; }
            public string ClientId { get; set; }

        }
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        /// <summary>
        /// Ids travel as strings, not numbers.
        /// </summary>
        public class ProdutoOrdemCompraSelecionadoEventArgs : EventArgs
        {
            public string IdProdutoOrdemCompra { get; set; }
            public string IdCodigoProduto { get; set; }
            public string CodigoProduto { get; set; }
            public string NomeProduto { get; set; }

        }
        public delegate void ProdutoOrdemCompraSelecionadoEventHandler(object sender, ProdutoOrdemCompraSelecionadoEventArgs e);
    }
}
