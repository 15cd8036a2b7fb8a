/*
 * Declares the private nested types that the form's other partial parts use: direction and filter
 * enums, field-only holders for a control's saved placement, parameter-group counts,
 * receiving-group state and a labeled value, plus a double-buffered panel subclass.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Net.Http;
using System.Windows.Forms;

namespace LANLENOR
{
    public partial class frmConfiguracaoReader : Form, Class.IFormularioTraduzivel
    {
        private enum Seta4X
        {
            Baixo,
            Direita,
            Esquerda
        }

        /// <summary>
        /// Holds a control's placement: its parent, its position in the parent's control
        /// collection, its docking, anchoring and bounds.
        /// </summary>
        private sealed class PosicaoOriginal4X
        {
            public Control Controle;
            public Control Pai;
            public int Indice;
            public DockStyle Dock;
            public AnchorStyles Anchor;
            public Rectangle Limites;
        }

        private sealed class PainelDesenhado4X : Panel
        {
            public PainelDesenhado4X()
            {
                // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer puts all drawing
                // into one buffered paint pass, and ResizeRedraw repaints the whole surface on
                // each resize rather than only the newly exposed strip.
                SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
                Tag = "keep-font";
            }
        }

        /// <summary>
        /// Total and Alterados are kept as two counts, so a group can report how many of its
        /// parameters changed out of how many it holds.
        /// </summary>
        private sealed class GrupoParametros4X
        {
            public int Id;
            public string Nome;
            public int Total;
            public int Alterados;
        }

        private enum FiltroParametros4X
        {
            Todos,
            Alterados,
            Perigosos,
            SoEscrita
        }

        private sealed class GrupoRecebendo4X
        {
            public GrupoCatalogo Grupo;
            public int Campos;
            /// <summary>
            /// Nullable, so besides true and false it can also hold no value at all.
            /// </summary>
            public bool? AbertoPeloUsuario;
            public Rectangle AreaLigar;
        }

        private enum FiltroRecebendo4X
        {
            Todas,
            Chegando,
            NaoChegando,
            Alarmes
        }

        private sealed class DadoVinculo4X
        {
            public string Rotulo;
            public string Curto;
            public string Valor;
        }
    }
}
