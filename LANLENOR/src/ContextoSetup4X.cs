using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using FontAwesome.Sharp;

namespace LANLENOR {
    /// <summary>
    /// O que a tela do dispositivo entrega ao setup: a grade, o aviso e como ler e
    /// identificar o dispositivo conectado.
    /// </summary>
    internal sealed class ContextoSetup4X {
        public Form Dono;                 // a tela dona; as mensagens saem como filhas dela
        public GridParametros Grid;       // a grade da tela
        public DataGridView Dgv;          // a grade propria da tela
        public Label Aviso;               // a linha de aviso da tela
        /// <summary>
        /// Consulted before building anything in the grid.
        /// </summary>
        public Func<bool> Pronto;         // a tela esta pronta para montar
        public Func<bool> TelaAtiva;      // a linha pertence a tela de hoje
        /// <summary>
        /// Called after asking the user; true lets the built grid be thrown away.
        /// </summary>
        public Func<bool> PodeDescartar;  // depois de perguntar, o que for montado no grid pode ir
        public Func<Task> Ler;            // ler do dispositivo o que ele guarda
        public Func<int> Tipo;            // gateway ou reader
        public Func<long> DeviceId;
        public Func<string> Apelido;
        public Func<string> Firmware;
        public Func<string> Perfil;
        /// <summary>
        /// Name recorded in the exception log to tell where the failure came from.
        /// </summary>
        public string Contexto;           // o nome da tela, para o log de exceções
    }
}
