/*
 * Builds and runs a gating-system calculator form: it reads the poured weight, the liquid density,
 * the fill time and the mould geometry, then derives flow rates, the number of ingates, sprue
 * velocities and diameters, and the minimum ladle metal height. The constructor adds extra input
 * and result controls next to the designer layout, builds the two help tabs, and wires every
 * input's TextChanged to CalcularPesoTotal, so each keystroke recomputes all result labels. OnLoad
 * then applies the translated texts through LanguageManager. The toolbar also holds a MySQL
 * connection test, a status reset, and a self-update that downloads and unpacks an archive,
 * launches its installer and exits the application.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using MySql.Data.MySqlClient; // Biblioteca para se conectar ao MySQL
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Calculadora LANLENOR de sistema de colada (canales de alimentación).
    ///
    /// METODOLOGÍA:
    /// 1. Se toman el tiempo de llenado, la densidad del acero LÍQUIDO y el peso total.
    /// 2. Con la fórmula clásica Q = A·V se calcula la cantidad de entradas y el diámetro
    ///    del canal de bajada (choke) en el punto más crítico.
    /// 3. Con el diámetro crítico se obtiene la conicidad anti-aspiración del canal de bajada.
    /// 4. Se evalúan: número de entradas real, relación choke/ataques, velocidad en el canal
    ///    de bajada y velocidad en la boca de entrada a los canales.
    /// </summary>
    public partial class frmCalculoCanal : Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Aplica el idioma sin reinstanciar el formulario.
        /// </summary>
        public void AplicarIdioma()
        {
            // Both text refreshes share one try, so a failure in the first skips the help texts.
            // The error is logged through ErroHelper.Registrar and not shown, so a missing key
            // never stops the form from opening.
            try
            {
                // The general texts must run first because they also assign textBox6, and
                // Idioma_AtualizarTextosAyuda then replaces that value with its
                // line-break-normalized version.
                Idioma_AtualizarTextos();
                Idioma_AtualizarTextosAyuda();
            }
            catch (Exception erro)
            {
                LANLENOR.Class.ErroHelper.Registrar(erro, "frmCalculoCanal.AplicarIdioma");
            }
        }

        /// <summary>
        /// Sets each toolbar item, caption, group box, tab and the window title from
        /// LanguageManager.T keys built as form name, control name and property. It runs on every
        /// language change, after the constructor has already set some of these texts in code.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbSair_Text");
            tsbInstalAtualizaSoftware.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbInstalAtualizaSoftware_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbAdicinar_Text");
            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbAlterar_ToolTipText");
            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbExcluir_ToolTipText");
            tsbConectar.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbConectar_Text");
            tsbTestarConexao.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbTestarConexao_Text");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbSendUpload_Text");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbClearUpload_Text");
            tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tslStatusConexao_Text");
            tsbAtualizarSoftware.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbAtualizarSoftware_Text");
            label14.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label14_Text");
            label13.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label13_Text");
            label18.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label18_Text");
            label17.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label17_Text");
            label19.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label19_Text");
            label4.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label4_Text");
            label5.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label5_Text");
            label6.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label6_Text");
            groupBox3.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_groupBox3_Text");
            label16.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label16_Text");
            label11.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label11_Text");
            label12.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label12_Text");
            // Runs after ConfigurarCamposExtras, so the translated caption replaces the "Densidad
            // Líquida:" text assigned there whenever AplicarIdioma runs.
            label3.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label3_Text");
            label2.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label2_Text");
            label10.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label10_Text");
            label9.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label9_Text");
            label8.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label8_Text");
            label1.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_label1_Text");
            groupBox2.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_groupBox2_Text");
            groupBox1.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_groupBox1_Text");
            tabPage1.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tabPage1_Text");
            // This value is overwritten straight away by Idioma_AtualizarTextosAyuda with the same
            // key after line-break normalization.
            textBox6.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_textBox6_Text");
            tabPage2.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tabPage2_Text");
            // Overrides the "Manual de Instrucciones" title that ConfigurarAbasAyuda gives this
            // tab.
            tabPage3.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tabPage3_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_Form_Text");
        }

        /// <summary>
        /// Replaces both help viewers with their translated texts, converting line breaks so the
        /// multi-line boxes wrap lines as the help tables expect. The legend and manual strings
        /// assigned in ConfigurarAbasAyuda are therefore replaced by the translated text each time
        /// the language is applied.
        /// </summary>
        private void Idioma_AtualizarTextosAyuda()
        {
            textBox6.Text = NormalizarQuebrasDeLinha(LANLENOR.Class.LanguageManager.T("frmCalculoCanal_textBox6_Text"));
            // txtManualUso is only created in ConfigurarAbasAyuda, so the check keeps this method
            // usable if it ever runs before that box exists.
            if (txtManualUso != null)
                txtManualUso.Text = NormalizarQuebrasDeLinha(LANLENOR.Class.LanguageManager.T("frmCalculoCanal_txtManualUso_Text"));
        }

        /// <summary>
        /// base.OnLoad raises the Load event first, so frmCalculoCanal_Load puts the "Ø " prefixes
        /// in place before the translated texts are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        /// <summary>
        /// The order matters: the designer controls must exist before ConfigurarCamposExtras reads
        /// their positions, and the extra text boxes must exist before their TextChanged events are
        /// hooked below.
        /// </summary>
        public frmCalculoCanal()
        {
            InitializeComponent();

            // Also stores corPadraoResultado, the default colour that CalcularPesoTotal restores
            // on the ingate-velocity label.
            ConfigurarCamposExtras();

            // Builds the legend in textBox6 and creates the manual viewer in tabPage3, assigning
            // txtManualUso.
            ConfigurarAbasAyuda();

            // Hooked only after ConfigurarCamposExtras has preset the density to 7000, so that
            // preset does not trigger a calculation. The designer already hooks txtPesoPeca and
            // txtPesoCanal to the same handler, so together every input recalculates on each
            // change.
            txtDensidade.TextChanged += CalcularPesoTotal;
            txtLarguraCanalAtaque.TextChanged += CalcularPesoTotal;
            txtAlturaCanalAtaque.TextChanged += CalcularPesoTotal;
            txtAlturaQuedaAteFunil.TextChanged += CalcularPesoTotal;
            txtTempoEnchimento.TextChanged += CalcularPesoTotal;
            txtAlturaQuedaMaxCanal.TextChanged += CalcularPesoTotal;
            txtDiamInferiorSaidaMetalPanela.TextChanged += CalcularPesoTotal;
            txtVelocidadeObjetivoCanalEntrada.TextChanged += CalcularPesoTotal;
            // These four boxes are created in code by ConfigurarCamposExtras; hooking them before
            // that call would dereference null.
            txtCoefDescarga.TextChanged += CalcularPesoTotal;
            txtFatorTempoEnchimento.TextChanged += CalcularPesoTotal;
            txtAlturaPecaAcimaAtaque.TextChanged += CalcularPesoTotal;
            txtAlturaTotalPeca.TextChanged += CalcularPesoTotal;
        }

        /// <summary>
        /// Acrescenta os campos extras sem alterar o layout do formulário original:
        /// coeficiente de descarga, fator de completação do enchimento e a geometria real
        /// da peça sobre o canal de ataque (Heine), com dicas (tooltips).
        /// </summary>
        private void ConfigurarCamposExtras()
        {
            // Os extras reaproveitam o passo entre as filas existentes.
            int filaAltura = txtVelocidadeObjetivoCanalEntrada.Top - txtTempoEnchimento.Top;
            // All placements are taken from existing controls, so the new rows follow the designer
            // layout: labels align with label16, boxes with the velocity box, units with label12.
            // offsetTexto keeps the designer's vertical shift between a caption and its box.
            int colunaRotulo = label16.Left;
            int colunaCaixa = txtVelocidadeObjetivoCanalEntrada.Left;
            int larguraCaixa = txtVelocidadeObjetivoCanalEntrada.Width;
            int colunaUnidade = label12.Left;
            int offsetTexto = label16.Top - txtVelocidadeObjetivoCanalEntrada.Top;
            // The velocity box is treated as the last input row; the extras go one, two and three
            // row pitches below it. With rows at Top 100 and 126 the pitch is 26 and the extras
            // land at 126+26, 126+52 and 126+78.
            int ultimaFila = txtVelocidadeObjetivoCanalEntrada.Top;

            // One ToolTip instance serves every hint added in this method.
            var ayuda = new ToolTip();

            // label3 reutilizado: passa a ser a densidade do metal LÍQUIDO (acero ≈ 7000
            // kg/m³). 7850 é o sólido: usá-lo subestima o caudal ~12%.
            // Caixa pré-preenchida em 7000.
            label3.Text = "Densidad Líquida:";
            // The preset takes effect before any TextChanged handler is attached, so the first
            // calculation happens on the user's first edit.
            txtDensidade.Text = "7000";
            ayuda.SetToolTip(txtDensidade, LANLENOR.Class.LanguageManager.T("tip_densidade_liquida"));

            // Coeficiente de descarga (pérdidas por fricción, contracción en embudo y
            // bajada). Teórico puro (Cd = 1) infla el caudal y queda subdimensionado;
            // valores contemplados: 0.70–0.88, recomendación 0.80.
            txtCoefDescarga = CriarTextBoxParametro(colunaCaixa, ultimaFila + filaAltura, larguraCaixa, "0.80");
            // Preset 0.80; CalcularPesoTotal falls back to 1.0 when the box is empty, zero,
            // negative or above 1.
            groupBox2.Controls.Add(txtCoefDescarga);
            // Each caption is placed at the row's Top plus the designer's caption offset, so it
            // lines up with its box.
            groupBox2.Controls.Add(CriarLabel(colunaRotulo, ultimaFila + filaAltura + offsetTexto, LANLENOR.Class.LanguageManager.T("tx_3eeee7da7a")));
            ayuda.SetToolTip(txtCoefDescarga, LANLENOR.Class.LanguageManager.T("tip_coeficiente_descarga"));

            // Factor empírico de la fórmula de llenado clásica: t = k·√P
            // (acero ≈ 1.2–2.0 según el espesor dominante); 1.40 por defecto.
            txtFatorTempoEnchimento = CriarTextBoxParametro(colunaCaixa, ultimaFila + (2 * filaAltura), larguraCaixa, "1.40");
            // Preset 1.40; only used when the fill-time box is empty or not positive, and a
            // non-positive value falls back to 1.0.
            groupBox2.Controls.Add(txtFatorTempoEnchimento);
            groupBox2.Controls.Add(CriarLabel(colunaRotulo, ultimaFila + (2 * filaAltura) + offsetTexto, LANLENOR.Class.LanguageManager.T("label_fator_k_enchimento")));
            ayuda.SetToolTip(txtFatorTempoEnchimento, LANLENOR.Class.LanguageManager.T("tx_01e640255c"));

            // Geometría de la pieza sobre el ataque (Heine). Dos cajitas en la misma
            // fila: altura que llena ARRIBA del ataque (a) y altura total de la pieza (c),
            // para la corrección H.ef = H.tot − a²/(2·c). Opcionales:
            // vacías → pieza entera bajo el ataque, sin corrección.
            int anchoPar = (larguraCaixa - 4) / 2;
            // The row is split into two boxes with a 4-pixel gap: a width of 80 gives (80−4)/2 =
            // 38 pixels each, the second starting at colunaCaixa+42. Both start empty, which
            // leaves the effective-height correction off.
            txtAlturaPecaAcimaAtaque = CriarTextBoxParametro(colunaCaixa, ultimaFila + (3 * filaAltura), anchoPar, "");
            txtAlturaTotalPeca = CriarTextBoxParametro(colunaCaixa + anchoPar + 4, ultimaFila + (3 * filaAltura), anchoPar, "");
            groupBox2.Controls.Add(txtAlturaPecaAcimaAtaque);
            groupBox2.Controls.Add(txtAlturaTotalPeca);
            groupBox2.Controls.Add(CriarLabel(colunaRotulo, ultimaFila + (3 * filaAltura) + offsetTexto, LANLENOR.Class.LanguageManager.T("label_altura_peca_ataque")));
            // One "mm" unit label serves both boxes of the pair.
            groupBox2.Controls.Add(CriarLabel(colunaUnidade, ultimaFila + (3 * filaAltura) + offsetTexto, "mm"));
            ayuda.SetToolTip(txtAlturaPecaAcimaAtaque, LANLENOR.Class.LanguageManager.T("tip_altura_peca_ataque"));
            ayuda.SetToolTip(txtAlturaTotalPeca, LANLENOR.Class.LanguageManager.T("tip_altura_total_peca"));

            // Con estas 3 filas extras el recuadro de datos de entrada se alarga
            // y el bloque de resultados se corre detrás.
            int ajusteAltura = 3 * filaAltura;
            // The input box grows by the three added rows and the results box moves down by the
            // same amount and shrinks by it, so its bottom edge stays where the designer placed
            // it.
            groupBox2.Height += ajusteAltura;
            groupBox3.Top += ajusteAltura;
            groupBox3.Height -= ajusteAltura;

            // Bloque informativo añadido al final del recuadro de resultados.
            int filaRes = label18.Top - label17.Top;        // separación entre filas de resultados
            // Result rows use the pitch between label17 and label18 and the columns of label18
            // (captions) and lblDiametroCanalDescida (values).
            int colunaResRotulo = label18.Left;             // columna del rótulo del resultado
            int colunaResValor = lblDiametroCanalDescida.Left; // columna de los valores
            int ultimaFilaRes = lblQntCanalEntradaTeste.Top;   // última fila existente
            // Saved so CalcularPesoTotal can switch the ingate-velocity label back from red to
            // this colour.
            corPadraoResultado = lblQntCanalEntradaTeste.ForeColor; // ink for no-problem results

            // Caption on the same row as lblQntCanalEntradaTeste; the next three rows below it
            // hold the new results.
            groupBox3.Controls.Add(CriarLabel(colunaResRotulo, ultimaFilaRes, LANLENOR.Class.LanguageManager.T("tx_f385c89124")));
            // Estos rótulos pasan a ser visibles como parte normal del recuadro de resultados.
            lblQntCanalEntradaTeste.Visible = true;   // V real ataque
            // These existing result labels and captions are made visible because CalcularPesoTotal
            // now writes real values into them.
            label13.Visible = true;
            lblVazaoCanalDescida.Visible = true;      // Vcd
            label14.Visible = true;
            lblDiamAreaTotalCanalDeEntradaCircularizada.Visible = true; // Ø eq. total ataques

            groupBox3.Controls.Add(CriarLabel(colunaResRotulo, ultimaFilaRes + filaRes, LANLENOR.Class.LanguageManager.T("label_diametro_topo_slant_funnel")));
            // Value labels start with "—" until a calculation writes a number.
            lblDiamTopoDescida = CriarLabel(colunaResValor, ultimaFilaRes + filaRes, "—");
            groupBox3.Controls.Add(lblDiamTopoDescida);

            groupBox3.Controls.Add(CriarLabel(colunaResRotulo, ultimaFilaRes + (2 * filaRes), LANLENOR.Class.LanguageManager.T("label_relacao_choco_pours")));
            lblRelacaoChokeAtaques = CriarLabel(colunaResValor, ultimaFilaRes + (2 * filaRes), "—");
            groupBox3.Controls.Add(lblRelacaoChokeAtaques);

            groupBox3.Controls.Add(CriarLabel(colunaResRotulo, ultimaFilaRes + (3 * filaRes), LANLENOR.Class.LanguageManager.T("label_altura_minima_metal")));
            lblAlturaMinMetalPanela = CriarLabel(colunaResValor, ultimaFilaRes + (3 * filaRes), "—");
            groupBox3.Controls.Add(lblAlturaMinMetalPanela);
            // Hint attached to the value label itself, not its caption.
            ayuda.SetToolTip(lblAlturaMinMetalPanela, LANLENOR.Class.LanguageManager.T("tx_50015abf80"));
        }

        /// <summary>
        /// AutoSize lets the caption take whatever width the translated text needs.
        /// </summary>
        private static Label CriarLabel(int x, int y, string texto)
        {
            return new Label { AutoSize = true, Left = x, Top = y, Text = texto };
        }

        /// <summary>
        /// Right alignment matches how the numeric inputs are displayed; width and initial text
        /// come from the caller.
        /// </summary>
        private static TextBox CriarTextBoxParametro(int x, int y, int largura, string textoInicial)
        {
            return new TextBox { Left = x, Top = y, Width = largura, Text = textoInicial, TextAlign = HorizontalAlignment.Right };
        }

        /// <summary>
        /// Lee un número aceptando tanto punto como coma decimal, sin cambiar la cultura del sistema.
        /// </summary>
        private static double ParseDoubleFlex(string texto)
        {
            // Empty or blank input counts as 0, which the calculation treats as "not provided".
            if (string.IsNullOrWhiteSpace(texto)) return 0;
            double valor;
            // Strips the "Ø " prefix used by the diameter boxes and turns a comma into a point, so
            // "Ø 100" reads 100 and "0,80" reads 0.80. Invariant culture keeps the result
            // independent of the system locale. A failed parse leaves 0, so "1.234,5" becomes
            // "1.234.5" and reads as 0.
            double.TryParse(texto.Replace("Ø", "").Trim().Replace(',', '.'),
                NumberStyles.Float, CultureInfo.InvariantCulture, out valor);
            // The TryParse result is ignored; valor is 0 whenever parsing failed.
            return valor;
        }

        private static string NormalizarQuebrasDeLinha(string texto)
        {
            // Null or empty text is returned unchanged.
            if (string.IsNullOrEmpty(texto)) return texto;
            // Collapses CR LF and lone CR into LF first, then turns every LF into
            // Environment.NewLine, so a CR LF never becomes a doubled break. The standard
            // multi-line TextBox breaks lines only at CR LF, so a bare LF would not start a new
            // line.
            return texto.Replace("\r\n", "\n")
                        .Replace("\r", "\n")
                        .Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// Convierte textBox6 en visor de ayuda (y tabPage3 en visor del manual de uso):
        /// solo lectura, con barra de desplazamiento y fuente monoespaciada para que las
        /// columnas alineadas y las tablas en ASCII se lean correctamente.
        /// </summary>
        private void ConfigurarAbasAyuda()
        {
            // Read-only keeps the legend as display text; the window background cancels the grey
            // that read-only boxes get by default.
            textBox6.ReadOnly = true;
            textBox6.ScrollBars = ScrollBars.Vertical;
            textBox6.BackColor = SystemColors.Window;
            textBox6.Font = new Font("Consolas", 9.75f);
            // The "keep-font" tag marks this box's font as one to preserve; no code that reads the
            // tag appears here.
            textBox6.Tag = "keep-font"; // se preservan las fuentes monoespaciadas del visor (Consolas)
            // Leyenda de variables: ρ densidad del líquido, Cd coeficiente de descarga,
            // k factor del llenado, H.tot / H.ef caída total y metalostática efectiva,
            // V real velocidad real en cada ataque y Vcd velocidad real en la bajada.
            textBox6.Text =
                "LEYENDA DE VARIABLES\n"
              + "════════════════════\n"
              + "\n"
              + "PARÁMETROS DE ENTRADA (panel derecho de la pestaña General)\n"
              + "───────────────────────────────────────────────────────────\n"
              + "Peso de pieza        P.pieza  [kg]     Peso neto de la pieza fundida.\n"
              + "Peso de Canales      P.can    [kg]     Peso del sistema de canales (bajada, distribuidor,\n"
              + "                                       ataques y mazarotas, si aplica).\n"
              + "Densidad Líquida     ρ        [kg/m³]  Densidad del metal LÍQUIDO a la temperatura de vaciado.\n"
              + "                                       Acero ≈ 6900–7100 kg/m³ (¡no usar 7850, que es el sólido!).\n"
              + "T. de Llenado        t        [s]      Tiempo objetivo de llenado. Si queda vacío, se estima\n"
              + "                                       con la fórmula empírica t = k·√P.\n"
              + "Vel. Canal Entrada   Vce      [m/s]    Velocidad OBJETIVO en los canales de ataque.\n"
              + "                                       Criterio de Campbell: ≤ 0.5 m/s para no arrastrar óxidos.\n"
              + "Coef. descarga       Cd       [–]      Pérdidas por fricción y contracción en embudo + bajada.\n"
              + "                                       Típico 0.70–0.88. Con 1.00 se calcula el ideal (Torricelli)\n"
              + "                                       y el canal queda SUBDIMENSIONADO.\n"
              + "k llenado            k        [–]      Factor de la fórmula t = k·√P. Acero: k ≈ 1.2–2.0\n"
              + "                                       según el espesor dominante de la pieza.\n"
              + "Alt. pieza  a | c    a, c     [mm]     a = altura de la pieza que llena ARRIBA del ataque;\n"
              + "                                       c = altura total de la pieza. Opcionales: vacíos = pieza\n"
              + "                                       entera debajo del ataque (sin corrección de Heine).\n"
              + "\n"
              + "GEOMETRÍA (cuadros de texto sobre el dibujo)\n"
              + "────────────────────────────────────────────\n"
              + "Caída hasta embudo   h1       [mm]     Caída libre desde el labio/salida de la panela hasta\n"
              + "                                       el embudo (400 en el ejemplo).\n"
              + "Altura de bajada     h2       [mm]     Altura del canal de bajada, del embudo al pie\n"
              + "                                       (750 en el ejemplo).\n"
              + "Ancho × alto ataque  b × e    [mm]     Sección de UN canal de ataque (170 × 25 en el ejemplo).\n"
              + "Ø salida panela      d.p      [mm]     Diámetro del orificio inferior de la panela (buza).\n"
              + "\n"
              + "RESULTADOS\n"
              + "──────────\n"
              + "Peso Total           P  = P.pieza + P.can                     [kg]\n"
              + "Tiempo de llenado    t  informado, o t = k·√P                 [s]\n"
              + "ṁ  (caudal másico)   ṁ  = P / t                               [kg/s]\n"
              + "Q total              Q  = ṁ / ρ                               [m³/s]  Caudal volumétrico líquido.\n"
              + "Q / entrada          Q1 = Vce · Aun                           [m³/s]  Caudal admisible por ataque.\n"
              + "Nce                  Nce = Q / Q1  →  redondeado hacia arriba [un]    p. ej. \"7.52 → 8 un\".\n"
              + "V real ataque        V  = Q / (Nce.adoptado · Aun)            [m/s]   Queda ≤ Vce; se muestra en\n"
              + "                                                                      ROJO si la excede.\n"
              + "Vcd                  Vcd = Cd · √(2·g·H.ef)                   [m/s]   Velocidad real sostenida en\n"
              + "                                                                      el pie de la bajada.\n"
              + "Dcd min.             D  = √( 4·Q / (π·Vcd) )                  [mm]    Ø mínimo del pie (choke).\n"
              + "Ø sup. bajada        D.sup = D · (H.tot / h1)^0.25            [mm]    Ø superior del cono\n"
              + "                                                                      anti-aspiración.\n"
              + "Dcd Ac               Ø equivalente del área total de ataques  [mm]\n"
              + "Choke : ataques      1 : (A.ataques / A.choke)                [–]     > 1 ⇒ sistema despresurizado\n"
              + "                                                                      (la velocidad la fija el choke).\n"
              + "h mín. panela        h = ( Q / (Cd·A.p) )² / (2·g)            [mm]    Altura mínima de metal en la\n"
              + "                                                                      panela para sostener Q.\n"
              + "Vemb                 √(2·g·h1)                                [m/s]   Velocidad al llegar al embudo.\n"
              + "Vmax                 √(2·g·H.tot)                             [m/s]   Velocidad teórica máxima en el pie.\n"
              + "Aun / Atotal         b·e  /  Nce.adoptado · Aun               [m²]    Área de un ataque / total.\n"
              + "\n"
              + "ALTURAS AUXILIARES\n"
              + "──────────────────\n"
              + "H.tot                H.tot = h1 + h2                          [m]     Altura total de caída.\n"
              + "H.ef  (Heine)        H.ef = H.tot − a²/(2·c)                  [m]     Altura metalostática EFECTIVA\n"
              + "                                                                      cuando la pieza llena arriba\n"
              + "                                                                      del ataque.\n"
              + "g                    9.80665                                  [m/s²]  Aceleración de la gravedad.";

            // Manual de uso: pestaña completa (tabPage3) con un TextBox multilinea solo
            // lectura. No toca el diseñador: se crea y acopla en código.
            var caixaManual = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BackColor = SystemColors.Window,
                Dock = DockStyle.Fill,
                Font = new Font("Segoe UI", 9.75f),
                Tag = "keep-font",
                Text =
                    "MANUAL DE USO — CÁLCULO DE CANALES DE LLENADO (SISTEMA DE COLADA)\n"
                  + "══════════════════════════════════════════════════════════════════\n"
                  + "\n"
                  + "1. OBJETIVO\n"
                  + "───────────\n"
                  + "Esta pantalla dimensiona el sistema de colada de una pieza fundida por gravedad:\n"
                  + "cuántos canales de ataque se necesitan, el diámetro del canal de bajada (choke),\n"
                  + "su conicidad anti-aspiración y la condición mínima de la panela. El cálculo parte\n"
                  + "del peso a vaciar y del tiempo de llenado, y aplica continuidad (Q = A·V) y\n"
                  + "Torricelli (V = Cd·√(2·g·H)) con las correcciones prácticas de fundición.\n"
                  + "\n"
                  + "2. PASO A PASO\n"
                  + "──────────────\n"
                  + "  1) Peso de pieza y Peso de Canales [kg]: la suma es el peso total a vaciar.\n"
                  + "  2) Densidad Líquida [kg/m³]: use la del metal LÍQUIDO a temperatura de vaciado\n"
                  + "     (acero ≈ 7000). Usar la densidad del sólido subestima el caudal ~12 %.\n"
                  + "  3) T. de Llenado [s]: informe el tiempo deseado. Si lo deja vacío, el sistema\n"
                  + "     estima t = k·√P con el factor k (acero: 1.2–2.0 según espesor dominante).\n"
                  + "  4) En el dibujo: caída hasta el embudo (h1) y altura de la bajada (h2), en mm.\n"
                  + "  5) Sección del canal de ataque: ancho × alto en mm (un solo ataque).\n"
                  + "  6) Vel. Canal Entrada: velocidad objetivo en los ataques. Mantenga 0.5 m/s\n"
                  + "     salvo justificación (criterio de Campbell contra arrastre de óxidos).\n"
                  + "  7) Coef. descarga Cd: 0.80 es un valor razonable para embudo + bajada rectos.\n"
                  + "     Sistemas con muchos cambios de dirección: 0.70. Muy pulidos/cortos: 0.88.\n"
                  + "  8) Alt. pieza a | c (opcional): si parte de la pieza llena ARRIBA del canal de\n"
                  + "     ataque, informe a (altura sobre el ataque) y c (altura total de la pieza).\n"
                  + "     El sistema corrige la altura efectiva: H.ef = H.tot − a²/(2·c)  (Heine).\n"
                  + "  9) Ø salida panela (opcional): con él se calcula la altura mínima de metal\n"
                  + "     dentro de la panela para sostener el caudal total.\n"
                  + "  Los resultados se recalculan automáticamente con cada tecla.\n"
                  + "\n"
                  + "3. CÓMO LEER LOS RESULTADOS\n"
                  + "───────────────────────────\n"
                  + "  • Nce \"7.52 → 8 un\": se necesitan 7.52 ataques teóricos; adopte 8.\n"
                  + "  • V real ataque: velocidad recalculada con el número adoptado. Debe quedar\n"
                  + "    ≤ a la velocidad objetivo; si aparece en ROJO, revise sección o cantidad.\n"
                  + "  • Dcd min.: diámetro MÍNIMO del pie de la bajada (choke). Redondee siempre\n"
                  + "    HACIA ARRIBA al diámetro comercial/manguito disponible, nunca hacia abajo.\n"
                  + "  • Ø sup. bajada: diámetro superior del cono. La bajada debe ser cónica\n"
                  + "    (mayor arriba, menor abajo) para evitar aspiración de aire y escoria.\n"
                  + "  • Choke : ataques: relación de áreas. Mayor que 1 (p. ej. 1 : 8) = sistema\n"
                  + "    DESPRESURIZADO: el choke controla el caudal y los ataques quedan lentos,\n"
                  + "    que es lo buscado con el criterio de 0.5 m/s.\n"
                  + "  • h mín. panela: si la altura de metal en la panela cae por debajo de este\n"
                  + "    valor, el caudal real será menor y el tiempo de llenado se alargará.\n"
                  + "  • Vemb / Vmax / Vcd (en el dibujo y en la lista): velocidades al llegar al\n"
                  + "    embudo, teórica máxima en el pie y real sostenida (con Cd y H.ef).\n"
                  + "\n"
                  + "4. CRITERIOS DE INGENIERÍA APLICADOS\n"
                  + "────────────────────────────────────\n"
                  + "  • Continuidad: Q = A·V en cada sección del sistema.\n"
                  + "  • Torricelli con coeficiente de descarga: V = Cd·√(2·g·H). Con Cd = 1.00 el\n"
                  + "    cálculo es ideal y el canal queda subdimensionado (~12 % en Ø con Cd 0.80).\n"
                  + "  • Altura metalostática efectiva (Heine): cuando la pieza llena por encima\n"
                  + "    del ataque, la presión útil promedio disminuye: H.ef = H.tot − a²/(2·c).\n"
                  + "  • Velocidad crítica de 0.5 m/s en los ataques (Campbell): por encima, la\n"
                  + "    superficie libre se pliega y arrastra películas de óxido (bifilms).\n"
                  + "  • Bajada cónica anti-aspiración: D.sup = D.pie·(H.tot/h1)^0.25, derivado de\n"
                  + "    continuidad entre la velocidad en la parte superior e inferior.\n"
                  + "  • Tiempo empírico t = k·√P: forma clásica para acero; ajuste k a su aleación\n"
                  + "    y espesor con datos históricos de su taller.\n"
                  + "\n"
                  + "5. EJEMPLO (valores por defecto de la pantalla)\n"
                  + "───────────────────────────────────────────────\n"
                  + "  Pieza 3490 kg + canales 2104 kg = 5594 kg; ρ = 7000 kg/m³; t = 50 s;\n"
                  + "  h1 = 400 mm; h2 = 750 mm; ataque 170 × 25 mm; Vce = 0.5 m/s; Cd = 0.80.\n"
                  + "  → ṁ = 111.88 kg/s;  Q = 0.01598 m³/s;  Nce = 7.52 → 8 un;\n"
                  + "    V real = 0.47 m/s;  Vcd = 3.80 m/s;  Dcd min ≈ 73.2 mm;\n"
                  + "    Ø sup. bajada ≈ 95.3 mm;  Choke : ataques ≈ 1 : 8.1.\n"
                  + "\n"
                  + "6. LIMITACIONES Y ADVERTENCIAS\n"
                  + "──────────────────────────────\n"
                  + "  • El modelo es unidimensional y estacionario: no sustituye una simulación de\n"
                  + "    llenado (CFD) para piezas críticas; úselo como dimensionamiento inicial.\n"
                  + "  • No calcula el canal distribuidor (runner) ni mazarotas: dimensiónelos con\n"
                  + "    la relación de áreas de su práctica (p. ej. 1 : 2 : 2 o 1 : 4 : 4).\n"
                  + "  • Verifique además la velocidad de subida del metal en el molde (mm/s) para\n"
                  + "    evitar uniones frías en piezas altas y delgadas.\n"
                  + "  • Los valores aceptan coma o punto decimal indistintamente.\n"
                  + "  • Datos de entrada en mm, kg, s y m/s según se indica; resultados en las\n"
                  + "    unidades mostradas en cada línea."
            };
            // This title is later replaced by the translated tabPage3 text when AplicarIdioma
            // runs.
            tabPage3.Text = "Manual de Instrucciones";
            tabPage3.Padding = new Padding(3);
            tabPage3.Controls.Add(caixaManual);
            // With wrapping off, wide table rows stay on one line, and the horizontal scroll bar
            // set next lets the user reach their right end.
            textBox6.WordWrap = false; // la leyenda ASCII incluye tablas de columnas alineadas
            textBox6.ScrollBars = ScrollBars.Both;
            // Stored in a field so Idioma_AtualizarTextosAyuda can later replace the manual with
            // its translated text.
            txtManualUso = caixaManual;
            // Garantiza el salto de línea visual en ambos visores.
            textBox6.Text = NormalizarQuebrasDeLinha(textBox6.Text);
            // Both literals are written with bare LF breaks, so normalizing here is what makes
            // them show on separate lines.
            txtManualUso.Text = NormalizarQuebrasDeLinha(txtManualUso.Text);
        }

        /// <summary>
        /// Re-executa o cálculo a cada tecla. O cálculo é puro e só atualiza os rótulos de resultado.
        /// </summary>
        private void CalcularPesoTotal(object sender, EventArgs e)
        {
            // Every input is read with ParseDoubleFlex, so a blank or unreadable box counts as 0
            // and the checks below decide which results can be shown.
            double pesoPeca = ParseDoubleFlex(txtPesoPeca.Text);
            double pesoCanal = ParseDoubleFlex(txtPesoCanal.Text);
            double densidade = ParseDoubleFlex(txtDensidade.Text);
            double alturaAtaque = ParseDoubleFlex(txtAlturaCanalAtaque.Text);
            double larguraAtaque = ParseDoubleFlex(txtLarguraCanalAtaque.Text);
            double alturaAteFunil = ParseDoubleFlex(txtAlturaQuedaAteFunil.Text);
            double alturaMaxCanal = ParseDoubleFlex(txtAlturaQuedaMaxCanal.Text);
            double tempoImformadoS = ParseDoubleFlex(txtTempoEnchimento.Text);
            double diametroPanelaM = ParseDoubleFlex(txtDiamInferiorSaidaMetalPanela.Text);
            double velocidadeObjetivo = ParseDoubleFlex(txtVelocidadeObjetivoCanalEntrada.Text);
            // Cd and k are validated right after reading; the geometry and weights are not, and
            // are only tested for being positive where each is used.
            double coefDescarga = ParseDoubleFlex(txtCoefDescarga.Text);
            double fatorEnchimento = ParseDoubleFlex(txtFatorTempoEnchimento.Text);
            double pecaAcima = ParseDoubleFlex(txtAlturaPecaAcimaAtaque.Text);
            double pecaTotal = ParseDoubleFlex(txtAlturaTotalPeca.Text);

            // Valores inválidos ou vazios voltam para 1.0, que reproduz a fórmula original
            // (Torricelli teórica pura).
            if (coefDescarga <= 0 || coefDescarga > 1) coefDescarga = 1.0;
            // A non-positive k would give a zero or negative estimated time, so it falls back to
            // 1.0 like Cd.
            if (fatorEnchimento <= 0) fatorEnchimento = 1.0;

            // Peso Total is always shown, even when the remaining inputs are not filled yet.
            double pesoTotalKg = pesoPeca + pesoCanal;
            // A positive typed time wins; otherwise t = k·√P. With k = 1.40 and P = 5594 kg, √5594
            // ≈ 74.79, giving t ≈ 104.71 s.
            double tempoS = tempoImformadoS > 0
                ? tempoImformadoS
                : fatorEnchimento * Math.Sqrt(pesoTotalKg);

            // Weight and time labels update on every keystroke, before the guard below.
            lblPesoTotal.Text = pesoTotalKg.ToString("F3") + " kg";
            lblTempoEnchimentoMedio.Text = tempoS.ToString("F3") + " s";

            // Without density, drop height h1 or time the flow and velocity formulas would divide
            // by zero or take a root of nothing useful, so the method stops here and the remaining
            // labels keep their previous values.
            if (densidade <= 0 || alturaAteFunil <= 0 || tempoS <= 0)
                return;

            // Vazão mássica, kg/s
            double vazaoMassica = pesoTotalKg / tempoS;
            // Vazão volumétrica, m³/s
            double vazaoVolumetrica = vazaoMassica / densidade;

            // For 5594 kg over 50 s the mass flow is 111.880 kg/s, and with 7000 kg/m³ the volume
            // flow is 0.01598 m³/s.
            lblVazaoMassica.Text = vazaoMassica.ToString("F3") + " kg/s";
            lblVazaoVolumetrica.Text = vazaoVolumetrica.ToString("F5") + " m³/s";

            // Área da entrada do canal de ataque
            double areaEntradaCanalAtaque = (alturaAtaque * larguraAtaque) / 1e6; // mm² -> m²
            // A 170 × 25 mm ingate gives 4250 mm², divided by 10⁶ this is 0.00425 m².
            lblAreaCanalAtaque.Text = "Aun = " + areaEntradaCanalAtaque.ToString("F5") + " m²";

            // Quantidade de canais de ataque necessários
            double velocidadeRealEntrada = 0;      // V real com o número REAL de entradas

            // Stays 0 when the ingate branch is skipped, which later makes the choke ratio show
            // "—".
            double areaTotalCanalDeAtaque = 0;
            // All three must be positive or the ingate count would divide by zero; otherwise the
            // ingate results are reset to "—" in the else branch.
            if (areaEntradaCanalAtaque > 0 && velocidadeObjetivo > 0 && vazaoVolumetrica > 0)
            {
                // Flow one ingate carries at the target velocity: 0.5 m/s × 0.00425 m² = 0.002125
                // m³/s.
                double vazaoPorEntrada = velocidadeObjetivo * areaEntradaCanalAtaque;                // Q1 = V1.A1
                // Theoretical ingate count: 0.01598 / 0.002125 ≈ 7.52.
                double qntCanaisCalculado = vazaoVolumetrica / vazaoPorEntrada;                      // Q = Q1.n

                // Número REAL de entradas = arredondado para cima
                int qntCanaisAdotado = Math.Max(1, (int)Math.Ceiling(qntCanaisCalculado - 1e-9));

                // Velocidade real decorrente de usar o número real de entradas (V = Q/(n·A))
                velocidadeRealEntrada = vazaoVolumetrica / (qntCanaisAdotado * areaEntradaCanalAtaque);
                // Total ingate area: 8 × 0.00425 = 0.034 m², reused for the equivalent diameter
                // and the choke ratio.
                areaTotalCanalDeAtaque = qntCanaisAdotado * areaEntradaCanalAtaque;

                // Diâmetro equivalente da área total dos canais de ataque (referência)
                double diamTotalEntrada = Math.Sqrt((areaTotalCanalDeAtaque * 4) / Math.PI) * 1000;  // mm

                // Subtracting 1e-9 before rounding up keeps floating-point noise such as
                // 7.0000000001 from becoming 8, and Math.Max guarantees at least one ingate when
                // the count is tiny. With 7.52 the adopted count is 8, and the real velocity is
                // 0.01598 / (8 × 0.00425) ≈ 0.470 m/s, below the 0.5 target.
                lblVazaoVolumetricaUmaEntrada.Text = vazaoPorEntrada.ToString("F5") + " m³/s";
                // Shows both values, for example "7.52 → 8 un".
                lblQntCanalEntrada.Text = qntCanaisCalculado.ToString("F2") + " → " + qntCanaisAdotado + " un";
                lblDiamAreaTotalCanalDeEntradaCircularizada.Text = diamTotalEntrada.ToString("F2") + " mm";
                // The real velocity turns Firebrick only when it exceeds the target by more than
                // 0.1%: with a 0.5 m/s target the threshold is 0.5005 m/s, otherwise the saved
                // default colour is restored.
                lblAreaTotalCanalEntrada.Text = "Atotal = " + areaTotalCanalDeAtaque.ToString("F4") + " m²";

                // Velocidad real con el número REAL de entradas.
                lblQntCanalEntradaTeste.Text = velocidadeRealEntrada.ToString("F3") + " m/s";

                // En rojo si la velocidad real supera la velocidad objetivo.
                lblQntCanalEntradaTeste.ForeColor = velocidadeRealEntrada > velocidadeObjetivo * 1.001
                    ? Color.Firebrick
                    : corPadraoResultado;
            }
            else
            {
                // Clears every ingate-dependent label and restores the default colour, so no stale
                // red value remains after an input is emptied.
                lblVazaoVolumetricaUmaEntrada.Text = "—";
                lblQntCanalEntrada.Text = "—";
                lblDiamAreaTotalCanalDeEntradaCircularizada.Text = "—";
                lblAreaTotalCanalEntrada.Text = "Atotal = —";
                lblQntCanalEntradaTeste.Text = "—";
                lblQntCanalEntradaTeste.ForeColor = corPadraoResultado;
            }

            // Alturas
            double alturaAteFunilM = alturaAteFunil / 1000.0;                 // m
            // Millimetres become metres: h1 = 400 and h2 = 750 give 0.4 m to the funnel and 1.15 m
            // of total drop.
            double alturaAteCanalM = (alturaAteFunil + alturaMaxCanal) / 1000.0;  // m (caída total)

            // Altura efectiva (Heine) cuando una porción de la pieza llena ARRIBA del ataque:
            // H.ef = H.tot − a²/(2·c). Si los opcionales están vacíos, H.ef queda igual
            // a H.tot (pieza entera bajo el ataque).
            double alturaTotalM = alturaAteCanalM;
            // The correction applies only when both optional heights are positive; otherwise the
            // effective height equals the total drop.
            if (pecaAcima > 0 && pecaTotal > 0)
            {
                double llenarM = pecaAcima / 1000.0;
                double pezaM = pecaTotal / 1000.0;
                // With H.tot = 1.15 m, a = 200 mm and c = 400 mm: 0.2² / (2 × 0.4) = 0.05, so H.ef
                // = 1.10 m. The 0.001 m floor keeps the height positive when a is large, so the
                // square root and the later division by the sprue velocity stay defined.
                alturaTotalM = Math.Max(alturaAteCanalM - (llenarM * llenarM) / (2 * pezaM), 0.001);
            }

            // Velocidades sobre la base de Torricelli (v = raíz de 2·g·h).
            // En la boca del embudo la caída es h1.
            double velocidadeNoFunil = Math.Sqrt(2 * 9.80665 * alturaAteFunilM);
            // V máx: misma raíz sobre la caída total H.tot.
            double velocidadeMaximaDescida = Math.Sqrt(2 * 9.80665 * alturaAteCanalM);
            // Velocidad real sostenida con pérdidas de descarga (V = Cd·√(2·g·H.ef)).
            double velocidadeRealDescida = coefDescarga * Math.Sqrt(2 * 9.80665 * alturaTotalM);

            // With h1 = 0.4 m, √(2 × 9.80665 × 0.4) ≈ 2.80 m/s; with H.tot = 1.15 m the maximum is
            // ≈ 4.75 m/s. The sustained sprue velocity with Cd = 0.80 on 1.15 m is 0.80 × 4.749 ≈
            // 3.80 m/s.
            lblVelocidadeFunil.Text = "Vemb = " + velocidadeNoFunil.ToString("F2") + " m/s";
            lblVelocidadeMaxCanalDescida.Text = "Vmax = " + velocidadeMaximaDescida.ToString("F2") + " m/s";
            // The funnel and maximum velocities use the uncorrected drops, while this sustained
            // value is the only one that uses Cd and the effective height.
            lblVazaoCanalDescida.Text = velocidadeRealDescida.ToString("F2") + " m/s";

            // Diâmetro mínimo do canal de descida (choke), dimensionado com a velocidade real
            // sustentada por Cd: D_min = sqrt(4·Q / (π·V_cd)).
            double diametroDescidaMm = Math.Sqrt(4 * vazaoVolumetrica / (Math.PI * velocidadeRealDescida)) * 1000;
            // D_sup = D_min·(H_tot/H_1)^0.25 — diâmetro superior do cone anti-aspiração
            // derivado da equação da continuidade entre os estados do topo e da base.
            double diametroSuperiorMm = diametroDescidaMm * Math.Pow((alturaAteCanalM / alturaAteFunilM), 0.25);

            // D = √(4 × 0.01598 / (π × 3.80)) ≈ 0.0732 m = 73.2 mm. The top diameter scales it by
            // (1.15 / 0.4)^0.25 ≈ 1.302, giving ≈ 95.3 mm. When the flow is 0 both diameters show
            // 0.
            lblDiametroCanalDescida.Text = diametroDescidaMm.ToString("F2") + " mm";
            lblDiametroCanalDescida_2.Text = "Ø " + diametroDescidaMm.ToString("F2") + " mm";
            // lblDiamTopoDescida exists only because ConfigurarCamposExtras created it, so this
            // line depends on the constructor having run it.
            lblDiamTopoDescida.Text = "Ø " + diametroSuperiorMm.ToString("F2") + " mm";

            // Razão choke : (soma das entradas).
            double areaDescida = (Math.PI * Math.Pow(diametroDescidaMm / 1000.0, 2)) / 4.0;
            // Choke area for 73.2 mm is π × 0.0732² / 4 ≈ 0.004207 m², so 0.034 / 0.004207 ≈ 8.1
            // shows "1 : 8.1". Without ingates the total area is 0 and "—" is shown.
            lblRelacaoChokeAtaques.Text = areaTotalCanalDeAtaque > 0
                ? "1 : " + (areaTotalCanalDeAtaque / areaDescida).ToString("F1")
                : "—";

            // Diâmetro da saída da panela.
            lblDiametroSaidaMetalPanela.Text = "Ø " + diametroPanelaM.ToString("F2") + " mm";

            // Altura mínima de metal na panela para sustentar Q (h = (Q/(Cd·A))² / 2g).
            if (diametroPanelaM > 0 && vazaoVolumetrica > 0)
            {
                // A 100 mm outlet gives π × 0.1² / 4 ≈ 0.007854 m².
                double areaAberturaPanela = Math.PI * Math.Pow(diametroPanelaM / 1000.0, 2) / 4.0;
                // h = (Q / A / Cd)² / (2g): 0.01598 / 0.007854 ≈ 2.035, divided by 0.80 ≈ 2.544,
                // squared ≈ 6.47, divided by 19.613 ≈ 0.330 m, shown as 330 mm. Cd is never 0 here
                // because of the fallback to 1.0.
                double alturaMinimaMetalPanela = Math.Pow(vazaoVolumetrica / areaAberturaPanela / coefDescarga, 2) / (2 * 9.80665);
                lblAlturaMinMetalPanela.Text = (alturaMinimaMetalPanela * 1000.0).ToString("F0") + " mm";
            }
            else
            {
                // The "Ø " preset alone parses to 0, so this branch shows "—" until a diameter is
                // typed.
                lblAlturaMinMetalPanela.Text = "—";
            }
        }

        /// <summary>
        /// Closing only this form; the application keeps running.
        /// </summary>
        private void tsbSair_Click(object sender, EventArgs e)
        {
            Close();
        }


        /// <summary>
        /// Resets the connection status label and icon to their neutral state, undoing what
        /// tsbTestarConexao_Click shows.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tslStatusConexao_Text");
            tsbImgStatusConexao.Image = LANLENOR.Properties.Resources.icons8_circulo_25;
        }

        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsLower(e.KeyChar))
            {
                e.KeyChar = char.ToUpper(e.KeyChar);
            }
        }


        private async void tsbTestarConexao_Click(object sender, EventArgs e)
        {
            // Testa conexão com o banco de dados (MySql)
            string serverTest = "";
            int portTest = 0;
            string databaseTest = "";
            string userTest = "";
            string passwordTest = "";

            // The first, synchronous test on the UI thread decides which branch runs and which
            // status icon appears; the branch then tests again on a worker thread while the
            // marquee bar animates.
            if (TestConnection(serverTest, portTest, databaseTest, userTest, passwordTest))
            {
                // Mensagem de conexão
                tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tslStatusConexao_Text");
                tsbImgStatusConexao.Image = LANLENOR.Properties.Resources.icons8_de_acuerdo_25;
                toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
                toolStripProgressBar1.MarqueeAnimationSpeed = 30;

                // Realizar a conexão
                bool isConnected = false;
                // Task.Run keeps the second attempt off the UI thread so the marquee keeps moving;
                // the await resumes on the form's thread, so the progress bar can be touched
                // directly afterwards.
                await Task.Run(() =>
                {
                    isConnected = TestConnection(serverTest, portTest, databaseTest, userTest, passwordTest);
                });


                // The bar goes back to block style before the result is shown; it is filled only
                // when the second test agrees with the first.
                toolStripProgressBar1.Style = ProgressBarStyle.Blocks;
                toolStripProgressBar1.MarqueeAnimationSpeed = 0;

                if (isConnected)
                {
                    toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                }

                MySqlConnection cnsiatst = new MySqlConnection(
                                    String.Format("server={0};port={1};database={2};uid={3};pwd={4};",
                                    serverTest,
                                    portTest,
                                    databaseTest,
                                    userTest,
                                    passwordTest));
                cnsiatst.Close();
                serverTest = "";
                portTest = 0;
                databaseTest = "";
                userTest = "";
                passwordTest = "";
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmCalculoCanal_toolStripLabel.Text"), LANLENOR.Class.LanguageManager.T("mb_4059b0251f"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                // Mensagem de conexão
                tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tslStatusConexao_Text");
                tsbImgStatusConexao.Image = LANLENOR.Properties.Resources.icons8_cancelar_25;
                toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
                toolStripProgressBar1.MarqueeAnimationSpeed = 30;

                // Realizar a conexão
                bool isConnected = false;
                await Task.Run(() =>
                {
                    isConnected = TestConnection(serverTest, portTest, databaseTest, userTest, passwordTest);
                });


                toolStripProgressBar1.Style = ProgressBarStyle.Blocks;
                toolStripProgressBar1.MarqueeAnimationSpeed = 0;

                if (!isConnected)
                {
                    toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                }

                MySqlConnection cnsiatst = new MySqlConnection(
                    String.Format("server={0};port={1};database={2};uid={3};pwd={4};",
                    serverTest,
                    portTest,
                    databaseTest,
                    userTest,
                    passwordTest));
                cnsiatst.Close();
                serverTest = "";
                portTest = 0;
                databaseTest = "";
                userTest = "";
                passwordTest = "";
                MessageBox.Show(LANLENOR.Class.LanguageManager.T("frmCalculoCanal_toolStripLabel.Text"), LANLENOR.Class.LanguageManager.T("mb_4059b0251f"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Returns true only if Open succeeds with a connection string built from the five
        /// arguments; any exception, whether from a bad string or a refused connection, yields
        /// false. The using block disposes the connection on both paths, including right after a
        /// successful open.
        /// </summary>
        public bool TestConnection(string serverTest, int portTest, string databaseTest, string userTest, string passwordTest)
        {
            // Teste de conexão com o banco de dados MySQL
            using (MySqlConnection cnsiatst = new MySqlConnection(
                    String.Format("server={0};port={1};database={2};uid={3};pwd={4};",
                    serverTest,
                    portTest,
                    databaseTest,
                    userTest,
                    passwordTest)))
            {
                try
                {
                    // Open blocks the calling thread until it connects or fails, which is why the
                    // caller runs a second attempt through Task.Run.
                    cnsiatst.Open(); // Tenta abrir a conexão

                    return true;
                }
                catch (Exception)
                {
                    cnsiatst.Close();
                    return false;
                }
            }
        }


        /// <summary>
        /// Downloads an update archive into a fixed folder, streams it to disk while moving the
        /// given progress bar in percent, extracts it in place and, if a setup.exe was extracted,
        /// starts it without waiting. Every failure is shown through ErroHelper.Mostrar and not
        /// rethrown, so the caller always resumes afterwards.
        /// </summary>
        private async Task InstalarAtualizacaoAsync(ToolStripProgressBar toolStripProgressBar)
        {

            // Defina o caminho onde o arquivo ZIP será baixado e onde os arquivos serão extraídos
            string pastaDestino = @"C:\Downloads\install-lanlenor";
            // The archive and the installer both live inside the destination folder, so extraction
            // writes next to the downloaded zip.
            string caminhoDoZip = Path.Combine(pastaDestino, "lanlenor.zip");
            string caminhoDaAtualizacao = Path.Combine(pastaDestino, "setup.exe");
            string urlDaAtualizacao = "https://updates.example/download/software/lanlenor.zip"; // URL para o arquivo ZIP

            try
            {
                // Garante que o diretório de destino está limpo
                if (Directory.Exists(pastaDestino))
                {
                    // Recursive delete removes any earlier download and extraction; a file still
                    // in use makes this throw, which lands in the general catch.
                    Directory.Delete(pastaDestino, true);
                }
                // Recreated empty so the extraction finds no leftover files.
                Directory.CreateDirectory(pastaDestino);

                using (HttpClient httpClient = new HttpClient())
                {
                    // ResponseHeadersRead returns as soon as the headers arrive, so the body is
                    // streamed in chunks instead of being buffered in memory first.
                    using (HttpResponseMessage response = await httpClient.GetAsync(urlDaAtualizacao, HttpCompletionOption.ResponseHeadersRead))
                    {
                        // A non-success status throws here, skipping the download and reaching the
                        // general catch.
                        response.EnsureSuccessStatusCode(); // Valida se o request foi bem-sucedido, caso contrário lança exceção.

                        // A missing Content-Length gives 0, which disables the percentage updates
                        // below while the download still completes.
                        long totalBytes = response.Content.Headers.ContentLength.GetValueOrDefault();
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            using (var fileStream = new FileStream(caminhoDoZip, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                long totalRead = 0;
                                // The loop reads up to 81920 bytes per pass and writes only the
                                // count actually read, ending when a read returns 0.
                                byte[] buffer = new byte[81920];
                                bool isMoreToRead = true;

                                do
                                {
                                    int read = await stream.ReadAsync(buffer, 0, buffer.Length);
                                    if (read == 0)
                                    {
                                        isMoreToRead = false;
                                    }
                                    else
                                    {
                                        await fileStream.WriteAsync(buffer, 0, read);
                                        totalRead += read;

                                        // Atualiza a barra de progresso
                                        if (totalBytes > 0)
                                        {
                                            // Computed in long to avoid overflow: 40 MB read of 80
                                            // MB gives 4,000,000,000 / 80,000,000 = 50.
                                            int progress = (int)((totalRead * 100) / totalBytes);
                                            // BeginInvoke queues the update on the form's thread
                                            // without waiting for it to run.
                                            this.BeginInvoke((MethodInvoker)(() => toolStripProgressBar.Value = progress));
                                        }
                                    }
                                }
                                while (isMoreToRead);
                            }
                        }
                    }
                }

                // Extrai o conteúdo do arquivo ZIP para a pasta de destino
                System.IO.Compression.ZipFile.ExtractToDirectory(caminhoDoZip, pastaDestino);

                // Executa o arquivo de atualização (instalador ou executável)
                if (System.IO.File.Exists(caminhoDaAtualizacao))
                {
                    // Console output shows only when a console is attached; a windowed run prints
                    // nothing visible.
                    Console.WriteLine("Arquivo de atualização encontrado. Iniciando a instalação...");
                    // Process.Start returns at once; the caller then exits the application so the
                    // installer can replace the program's files.
                    var procInstalador = System.Diagnostics.Process.Start(caminhoDaAtualizacao);
                    // Não aguarda o instalador: ao retornar, tsbAtualizarSoftware_Click fecha o programa e libera os arquivos que ele substitui
                    Console.WriteLine($"Instalador iniciado (processo {procInstalador.Id}); o programa será fechado para a instalação.");
                }
                else
                {
                    Console.WriteLine($"Arquivo de atualização não encontrado no caminho: {caminhoDaAtualizacao}");
                }
            }
            catch (WebException webEx)
            {
                // Este bloco captura exceções relacionadas à rede (como problemas de proxy)
                ErroHelper.Mostrar(webEx, "Erro na solicitação de rede");
            }
            catch (Exception ex)
            {
                // Catches everything else, including IO, HTTP and extraction errors, so the
                // awaiting click handler continues to Application.Exit.
                ErroHelper.Mostrar(ex, "Erro ao tentar executar o atualizador");
            }

        }


        /// <summary>
        /// Presets both diameter boxes with the two-character "Ø " prefix that the KeyPress and
        /// Click handlers protect, and puts the caret after it.
        /// </summary>
        private void frmCalculoCanal_Load(object sender, EventArgs e)
        {
            txtDiamInternoPanela.Text = "Ø ";
            // Without moving the caret, typing would start before the prefix.
            txtDiamInternoPanela.SelectionStart = txtDiamInternoPanela.Text.Length;

            txtDiamInferiorSaidaMetalPanela.Text = "Ø ";
            txtDiamInferiorSaidaMetalPanela.SelectionStart = txtDiamInferiorSaidaMetalPanela.Text.Length;

        }


        /// <summary>
        /// Asks for confirmation, downloads and starts the update, then exits the application; the
        /// exit runs even when the update failed, because InstalarAtualizacaoAsync handles its own
        /// errors.
        /// </summary>
        private async void tsbAtualizarSoftware_Click(object sender, EventArgs e)
        {
            // MessageBoxDefaultButton.Button2 makes No the default, so pressing Enter cancels.
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_4de796039a"), LANLENOR.Class.LanguageManager.T("frmCalculoCanal_tsbInstalAtualizaSoftware_Text"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                // Maximum 100 matches the percentage computed during the download.
                toolStripProgressBar1.Maximum = 100;
                toolStripProgressBar1.Value = 0;

                // Aciona a função de atualização
                tsbAtualizarSoftware.Enabled = false;

                // The button stays disabled while awaiting, so a second click cannot start another
                // download into the same folder.
                await InstalarAtualizacaoAsync(toolStripProgressBar1); // Chamada para a função assíncrona

                // Fecha o software
                Application.Exit();
            }
        }


        /// <summary>
        /// Shows the folder of the running assembly in a message box.
        /// </summary>
        private void aux_1_Click(object sender, EventArgs e)
        {
            string diretorioInstalacao = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            MessageBox.Show("diretorioInstalacao: " + diretorioInstalacao);
        }


        private void lblVazaoMassica_Click(object sender, EventArgs e)
        {
            // Não faz nada.
        }

        /// <summary>
        /// Only digits and control keys get through, so the box accepts whole millimetres only; a
        /// decimal point or comma is rejected.
        /// </summary>
        private void txtDiamInternoPanela_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                // Impede a entrada de caracteres que não sejam números
                e.Handled = true;
            }

            // "Ø " occupies positions 0 and 1, so a Backspace with the caret at 2 or before would
            // delete part of the prefix and is swallowed.
            if (txtDiamInternoPanela.SelectionStart <= 2 && e.KeyChar == (char)Keys.Back)
            {
                // Impede a exclusão dos caracteres fixos "Ø "
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clicking inside the prefix moves the caret to position 2, just after "Ø ".
        /// </summary>
        private void txtDiamInternoPanela_Click(object sender, EventArgs e)
        {
            // Garante que o cursor fique depois dos caracteres fixos ao clicar
            if (txtDiamInternoPanela.SelectionStart < 2)
            {
                txtDiamInternoPanela.SelectionStart = 2;
            }
        }

        /// <summary>
        /// Same digit-only filter as the inner ladle diameter box; the digits typed here feed the
        /// minimum metal height, after ParseDoubleFlex strips the "Ø".
        /// </summary>
        private void txtDiamInferiorSaidaMetalPanela_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                // Impede a entrada de caracteres que não sejam números
                e.Handled = true;
            }

            if (txtDiamInferiorSaidaMetalPanela.SelectionStart <= 2 && e.KeyChar == (char)Keys.Back)
            {
                // Impede a exclusão dos caracteres fixos "Ø "
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same caret rule as the inner diameter box, keeping typed digits after the "Ø " prefix.
        /// </summary>
        private void txtDiamInferiorSaidaMetalPanela_Click(object sender, EventArgs e)
        {
            // Garante que o cursor fique depois dos caracteres fixos ao clicar
            if (txtDiamInferiorSaidaMetalPanela.SelectionStart < 2)
            {
                txtDiamInferiorSaidaMetalPanela.SelectionStart = 2;
            }
        }


    }
}
