/*
 * Holds settings for a parameter grid: a filter fixed at construction from a text key and a
 * predicate over ParametroCatalogo, and an options object bundling grid, controls, filters and
 * callbacks.
 */
namespace LANLENOR
{
    internal sealed class FiltroGrade4X
    {
        /// <summary>
        /// Values can be set only here because the setters are private; ehAlterados is false unless
        /// passed.
        /// </summary>
        public FiltroGrade4X(string chaveTexto, System.Func<ParametroCatalogo, bool> passa, bool ehAlterados = false)
        {
            ChaveTexto = chaveTexto;
            Passa = passa;
            EhAlterados = ehAlterados;
        }

        public string ChaveTexto { get; private set; }

        public System.Func<ParametroCatalogo, bool> Passa { get; private set; }

        public bool EhAlterados { get; private set; }
    }

    /// <summary>
    /// Public fields with no checks, so any control, array or delegate left unset stays null.
    /// </summary>
    internal sealed class OpcoesGrade4X
    {
        public LANLENOR.Class.Estilo4X Estilo;

        public GridParametros Grid;

        public System.Windows.Forms.DataGridView Dgv;

        public System.Windows.Forms.Control Cartao;

        public System.Windows.Forms.Control PainelBusca;

        public System.Windows.Forms.TextBox Busca;

        public System.Windows.Forms.ComboBox Categoria;

        public System.Windows.Forms.Control[] Esconder;

        public FiltroGrade4X[] Filtros;

        public System.Action Filtrar;

        public System.Func<bool> TelaAtiva;

        public System.Windows.Forms.ToolTip Dica;

        public bool SoLeitura;
    }
}
