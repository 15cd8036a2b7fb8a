namespace LANLENOR.Visual.graficoSonda
{
    using System.Windows.Forms;
    using Npgsql;
    using LANLENOR.BD;
    using LANLENOR.Class;

    // "Apagar os dados da sonda": as leituras da sonda observada, na empresa do gráfico.
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        // A sonda observada: a escolhida no gráfico; antes da escolha, a primeira do filtro.
        private string SondaObservada()
        {
            if (!string.IsNullOrEmpty(mSondaEscolhido4X)) return mSondaEscolhido4X;
            return _filtroIdSondas != null && _filtroIdSondas.Count > 0 ? _filtroIdSondas[0] : null;
        }

        private bool TemSondaObservado()
        {
            return SondaObservada() != null;
        }

        private void ApagarDadosDaSondaObservado()
        {
            string sonda = SondaObservada();
            // No sonda chosen and none in the filter: nothing is deleted.
            if (sonda == null) return;
            // "No" is the default button, so Enter alone does not delete.
            if (MessageBox.Show(this, Texto4X("confirmaApagarDadosSonda", NomeDaSonda4X(sonda)), Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;

            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();
                // Both deletes run in one transaction, limited to the sonda and the chart's
                // company. If ExecuteNonQuery throws, the transaction is disposed without Commit
                // and rolled back. The exception then propagates, and the reload below never runs.
                using (NpgsqlTransaction transacao = conn.BeginTransaction())
                using (NpgsqlCommand cmd = new NpgsqlCommand(
                    "DELETE FROM leitura_sonda ls USING registro_dispositivo rd " +
                    " WHERE rd.rd_id_registro_dispositivo = ls.ls_fk_id_registro_dispositivo AND rd.rd_id_sonda = @sonda AND ls.ls_id_empresa = @empresa; " +
                    "DELETE FROM \"pacoteInfoDesgaste\" WHERE pid_id_sensor_software = @sonda AND pid_id_empresa = @empresa", conn, transacao))
                {
                    cmd.Parameters.AddWithValue("@sonda", sonda);
                    cmd.Parameters.AddWithValue("@empresa", _filtroIdEmpresa);
                    cmd.ExecuteNonQuery();
                    transacao.Commit();
                }
            }
            finally
            {
                if (conexao != null) conexao.closeConexionPostgreSQL();
            }
            // O gráfico, as linhas e o grid voltam sem as leituras apagadas.
            CarregarEmSegundoPlano4X();
        }
    }
}
