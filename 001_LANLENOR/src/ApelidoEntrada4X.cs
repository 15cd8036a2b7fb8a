using System.Drawing;
using System.Windows.Forms;
using Npgsql;

namespace LANLENOR
{
    /// <summary>
    /// O apelido de uma entrada do aparelho (dispositivo_entrada), pedido e gravado fora do cadastro
    /// de dispositivo: a mesma caixa e o mesmo upsert de frmCadastroNovoDispositivo (PedirTexto4X,
    /// GravarApelido4X).
    /// </summary>
    internal static class ApelidoEntrada4X
    {
        private const int LIMITE_APELIDO = 60;

        /// <summary>O texto digitado, ou null se o usuário cancelou.</summary>
        public static string Pedir(IWin32Window dono, string titulo, string pergunta, string valor, string ok, string cancelar)
        {
            using (Form janela = new Form())
            using (Label rotulo = new Label())
            using (TextBox campo = new TextBox())
            using (Button confirmar = new Button())
            using (Button cancela = new Button())
            {
                janela.Text = titulo;
                janela.FormBorderStyle = FormBorderStyle.FixedDialog;
                janela.MinimizeBox = false;
                janela.MaximizeBox = false;
                janela.ShowInTaskbar = false;
                janela.StartPosition = FormStartPosition.CenterParent;
                janela.BackColor = LANLENOR.Class.Tema4X.Fundo;
                janela.ClientSize = new Size(420, 150);
                rotulo.Text = pergunta;
                rotulo.ForeColor = LANLENOR.Class.Tema4X.Texto;
                rotulo.SetBounds(16, 14, 388, 44);
                campo.Text = valor;
                campo.MaxLength = LIMITE_APELIDO;
                campo.SetBounds(16, 62, 388, 26);
                confirmar.Text = ok;
                confirmar.DialogResult = DialogResult.OK;
                confirmar.FlatStyle = FlatStyle.Flat;
                confirmar.BackColor = LANLENOR.Class.Tema4X.Acento;
                confirmar.ForeColor = Color.White;
                confirmar.FlatAppearance.BorderSize = 0;
                confirmar.SetBounds(304, 106, 100, 30);
                cancela.Text = cancelar;
                cancela.DialogResult = DialogResult.Cancel;
                cancela.FlatStyle = FlatStyle.Flat;
                cancela.SetBounds(196, 106, 100, 30);
                janela.Controls.AddRange(new Control[] { rotulo, campo, confirmar, cancela });
                janela.AcceptButton = confirmar;
                janela.CancelButton = cancela;
                return janela.ShowDialog(dono) == DialogResult.OK ? campo.Text : null;
            }
        }

        /// <summary>
        /// Grava (ou, vazio, apaga) o apelido da entrada do aparelho da empresa logada.
        /// 0 = gravado, 2 = apelido repetido, 3 = aparelho não é da empresa, -1 = falha.
        /// </summary>
        public static int Gravar(string chip, short numero, string apelido)
        {
            LANLENOR.BD.ConexionNpgsqlPostgreSQL conn = null;
            try
            {
                conn = new LANLENOR.BD.ConexionNpgsqlPostgreSQL();
                NpgsqlCommand cmd = new NpgsqlCommand(apelido.Length == 0
                    ? @"DELETE FROM dispositivo_entrada
                         WHERE LOWER(de_fk_id_dispositivo) = LOWER(@chip) AND de_numero_entrada = @numero
                           AND de_fk_id_company = @empresa"
                    : @"INSERT INTO dispositivo_entrada (de_fk_id_dispositivo, de_numero_entrada, de_apelido, de_id_usuario, de_fk_id_company)
                        SELECT d.id_dispositivo, @numero, @apelido, @usuario, @empresa FROM dispositivo d
                         WHERE LOWER(d.id_dispositivo) = LOWER(@chip) AND d.di_fk_id_company = @empresa
                        ON CONFLICT (de_fk_id_dispositivo, de_numero_entrada)
                        DO UPDATE SET de_apelido = EXCLUDED.de_apelido, de_id_usuario = EXCLUDED.de_id_usuario, de_timestamp = now()",
                    conn.getConexionPostgreSQL());
                using (cmd)
                {
                    cmd.Parameters.AddWithValue("@chip", chip);
                    cmd.Parameters.Add(new NpgsqlParameter("@numero", NpgsqlTypes.NpgsqlDbType.Smallint) { Value = numero });
                    cmd.Parameters.AddWithValue("@apelido", apelido);
                    cmd.Parameters.AddWithValue("@usuario", gv.GlobalVariables.g_IdLoginPassword);
                    cmd.Parameters.AddWithValue("@empresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    int linhas = cmd.ExecuteNonQuery();
                    return apelido.Length > 0 && linhas == 0 ? 3 : 0;
                }
            }
            catch (PostgresException ex) when (ex.SqlState == "23505")
            {
                return 2;
            }
            catch (System.Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "ApelidoEntrada4X.Gravar");
                return -1;
            }
            finally
            {
                conn?.closeConexionPostgreSQL();
            }
        }
    }
}
