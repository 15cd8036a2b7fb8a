using System;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.Class;
using gv;

namespace LANLENOR
{
    partial class frmGrupoAcesso
    {
        /* Eventos client side*/

        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);

        public class ClientSelectedEventArgs : EventArgs
        {
            /* definir todos eventos client side */
            /* o form pai deve reescrever os paramentros para ser acessado no cliente*/

            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }

        /* Eventos server side*/

        /* 1 - rowSelected*/

        /// <summary>
        /// Define the event.
        /// </summary>
        public event ClientSelectedEventHandler rowSelected;

        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            rowSelected?.Invoke(this, e);
        }
    }
}
