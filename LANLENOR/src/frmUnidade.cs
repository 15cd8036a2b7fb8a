/*
 * Edits units of measure in the unidade table using direct Npgsql SQL and complexClass's generic
 * write helpers, on the frmCadastroSimples4X base. cargar reads the company's units and those of
 * company 0 in one query and hands them to Listar as a single page of object arrays. Every other
 * member indexes those arrays by column position: 0 id, 1 symbol, 2 name, 3 active, 4 excluded, 5
 * company, 6 access area. Company-0 rows are opened read-only, and alter, hide and restore are
 * filtered by both id and the logged company.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LANLENOR.BD;
using LANLENOR.Class;
using Npgsql;

namespace LANLENOR
{
    /// <summary>
    /// Cadastro de unidades de medida (tabela unidade: símbolo e nome), no molde de frmIncoterm. As linhas da
    /// empresa 0 são o catálogo comum (classTblOrcamentoDados.UnidadeEstaExcluida lê a mesma regra).
    /// Grava pelas operações genéricas de complexClass.
    /// </summary>
    public class frmUnidade : frmCadastroSimples4X<object[]>
    {
        /// <summary>
        /// Only orcamento_item rows referencing the unit block permanent deletion.
        /// </summary>
        private static readonly VinculoInternoDef[] _mapaVinculosInternosUnidade = new VinculoInternoDef[]
        {
            VinculoInternoDef.Direto(LanguageManager.T("vinculo_orcamentos"), "orcamento_item", "ori_fk_id_unidade")
        };

        private TextBox txtIdUnidade, txtSimbolo, txtNome;

        public frmUnidade() : base(35) // GESTAO_PRODUTOS_PLANEJAMENTO_UNIDADE
        {
            var pnlEdicaoUnidade = new Panel { Dock = DockStyle.Top, Height = 60, Name = "pnlEdicaoUnidade" };
            txtIdUnidade = new TextBox { Name = "txtIdUnidade", Location = new Point(8, 28), Width = 60, ReadOnly = true };
            // Symbols are limited to 10 characters.
            txtSimbolo = new TextBox { Name = "txtSimbolo", Location = new Point(76, 28), Width = 90, MaxLength = 10 };
            txtNome = new TextBox { Name = "txtNome", Location = new Point(174, 28), Width = 300 };
            pnlEdicaoUnidade.Controls.AddRange(new Control[] { Rotulo("lblIdentificadorUnidade", 8, 8), txtIdUnidade, Rotulo("lblSimbolo", 76, 8), txtSimbolo, Rotulo("lblNome", 174, 8), txtNome });
            // The three headers match the three cells that cargar shows for each row.
            Montar(pnlEdicaoUnidade, new Size(580, 440), "Id", "uni_simbolo", "uni_nome");
        }

        /// <summary>
        /// Runs one scalar query with named parameters on a new connection and closes it in
        /// finally, even when the command throws; exceptions are not caught here.
        /// </summary>
        private static object Escalar(string sql, params (string nome, object valor)[] parametros)
        {
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    foreach (var p in parametros) cmd.Parameters.AddWithValue(p.nome, p.valor);
                    return cmd.ExecuteScalar();
                }
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
        }

        // As unidades da empresa e as do catálogo comum (empresa 0), com a área de quem gravou, numa página só.
        protected override void cargar(string filtro = "")
        {
            // Company and access area are coalesced to 0. The id is cast to text so digits can
            // also find a unit by id; filter 12, for example, matches ids 12, 112 and 120.
            string sql = @"SELECT unidade.id_unidade, unidade.uni_simbolo, unidade.uni_nome, unidade.uni_ativo, unidade.uni_excluir,
                                  COALESCE(unidade.uni_fk_id_empresa, 0) AS uni_fk_id_empresa,
                                  COALESCE(login_password.lp_fk_id_area_acesso, 0) AS id_area_acesso
                             FROM unidade
                             LEFT JOIN login_password ON unidade.uni_fk_id_login_password = login_password.id_login_password
                            WHERE (unidade.uni_fk_id_empresa = @idEmpresa OR unidade.uni_fk_id_empresa = 0)
                              AND (unidade.uni_simbolo ILIKE @filtro OR unidade.uni_nome ILIKE @filtro OR CAST(unidade.id_unidade AS TEXT) LIKE @filtro)
                            ORDER BY unidade.id_unidade";
            var linhas = new List<object[]>();
            ConexionNpgsqlPostgreSQL conexao = new ConexionNpgsqlPostgreSQL();
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    cmd.Parameters.AddWithValue("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado);
                    // Wrapped in % for a substring match; an empty filter gives %%, which matches
                    // every row through the id cast.
                    cmd.Parameters.AddWithValue("@filtro", "%" + filtro + "%");
                    using (NpgsqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            var linha = new object[dr.FieldCount];
                            // Fills the array in select order, with DBNull for null columns.
                            dr.GetValues(linha);
                            linhas.Add(linha);
                        }
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // On a database error the message is shown, and whatever rows were read so far are
                // still listed.
                ErroHelper.Mostrar(ex, "frmUnidade.cargar");
            }
            finally
            {
                conexao.closeConexionPostgreSQL();
            }
            // All rows are already in memory, so offset 0 returns them and any later offset
            // returns an empty list. A null excluded flag reads as 0, a null active flag as 1, and
            // the last argument marks catalog rows.
            Listar(offset => offset == 0 ? linhas : new List<object[]>(), l => Convert.ToInt32(l[6]), l => l[4] is DBNull ? 0 : Convert.ToInt32(l[4]),
                l => l[3] is DBNull ? 1 : Convert.ToInt32(l[3]), l => new[] { l[0], l[1], l[2] }, EhDoCatalogoComum);
        }

        /// <summary>
        /// Company 0, including a null company coalesced to 0, counts as the shared catalog, as
        /// does any negative value.
        /// </summary>
        private static bool EhDoCatalogoComum(object[] linha) => Convert.ToInt32(linha[5]) <= 0;

        protected override void dgvDatos_CellClick(int linha)
        {
            object[] u = _linhas[linha];
            txtIdUnidade.Text = Convert.ToString(u[0]);
            txtSimbolo.Text = Convert.ToString(u[1]);
            txtNome.Text = Convert.ToString(u[2]);
            AplicarPermissao(Convert.ToInt32(u[6]));
            // Runs after AplicarPermissao so that a catalog row stays read-only whatever the
            // user's area allows.
            if (EhDoCatalogoComum(u)) SomenteConsulta();
        }

        protected override void limparDatos()
        {
            txtIdUnidade.Text = "";
            txtSimbolo.Text = "";
            txtNome.Text = "";
        }

        /// <summary>
        /// 0 when the field is empty or not a number; callers treat 0 as nothing selected.
        /// </summary>
        private int IdSelecionado => int.TryParse(txtIdUnidade.Text.Trim(), out int id) ? id : 0;

        // Símbolo já usado por outra unidade ativa desta empresa.
        private static bool SimboloDuplicado(int idIgnorar, string simbolo)
        {
            // Both sides go through f_norm_texto, so symbols that normalise equal are duplicates.
            // Only non-excluded rows of the logged company count, and idIgnorar skips the record
            // being edited (0 on add).
            return Convert.ToInt32(Escalar(@"SELECT COUNT(*) FROM unidade WHERE f_norm_texto(uni_simbolo) = f_norm_texto(@simbolo)
                AND uni_fk_id_empresa = @idEmpresa AND uni_excluir = 0 AND id_unidade <> @idIgnorar",
                ("@simbolo", simbolo), ("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado), ("@idIgnorar", idIgnorar))) > 0;
        }

        private static List<(string coluna, string operador, object valor)> DaEmpresa(int id)
        {
            // Where-clause pairs restricting a write to this id within the logged company.
            return new List<(string, string, object)> { ("id_unidade", "=", id), ("uni_fk_id_empresa", "=", gv.GlobalVariables.id_empresaUsuarioLogado) };
        }

        protected override void tsbAdicinar_Click(object sender, EventArgs e)
        {
            if (!DadosInformados(txtSimbolo.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_19dbfdaab8"))) return;
            // The duplicate check comes after confirmation, so the user confirms first and may
            // then be told the symbol is taken.
            if (Repetido(SimboloDuplicado(0, txtSimbolo.Text.Trim()))) return;
            // New units start active and not excluded, owned by the logged company and user.
            Gravou(new complexClass().InserirEntidadeDinamica("unidade", new List<(string, object)>
            {
                ("uni_simbolo", txtSimbolo.Text.Trim()), ("uni_nome", txtNome.Text.Trim()), ("uni_ativo", 1), ("uni_excluir", 0),
                ("uni_fk_id_empresa", gv.GlobalVariables.id_empresaUsuarioLogado), ("uni_fk_id_login_password", gv.GlobalVariables.idUsuarioLogado)
            }));
        }

        protected override void tsbAlterar_Click(object sender, EventArgs e)
        {
            if (IdSelecionado == 0 || !DadosInformados(txtSimbolo.Text.Trim() != "") || !Confirmar(LanguageManager.T("mb_6682612c56"))) return;
            if (Repetido(SimboloDuplicado(IdSelecionado, txtSimbolo.Text.Trim()))) return;
            // Only symbol and name are updated.
            Gravou(new complexClass().AtualizarEntidadeDinamica("unidade",
                new List<(string, object)> { ("uni_simbolo", txtSimbolo.Text.Trim()), ("uni_nome", txtNome.Text.Trim()) }, DaEmpresa(IdSelecionado)));
        }

        protected override void tsbExcluir_Click(object sender, EventArgs e)
        {
            if (IdSelecionado == 0 || !Confirmar(mensagens.mensagens.msg11)) return;
            // A soft delete sets uni_excluir to 1 and keeps the row.
            Gravou(new complexClass().OcultarEntidadeDinamica("unidade", new List<(string, object)> { ("uni_excluir", 1) }, DaEmpresa(IdSelecionado)));
        }

        /// <summary>Recupera a unidade excluída; com o símbolo ativo em outra pede um símbolo novo.</summary>
        protected override void tsbRecuperarExcluido_Click(object sender, EventArgs e)
        {
            int id = IdSelecionado;
            if (id == 0) return;
            // MAX with COALESCE gives 0 when no row matches (wrong company or missing id), so only
            // an excluded unit of this company goes on.
            if (Convert.ToInt32(Escalar("SELECT COALESCE(MAX(uni_excluir), 0) FROM unidade WHERE id_unidade = @id AND uni_fk_id_empresa = @idEmpresa",
                    ("@id", id), ("@idEmpresa", gv.GlobalVariables.id_empresaUsuarioLogado))) != 1)
            {
                Avisar(mensagens.mensagens.msgRecupExcluidoJaAtivo);
                return;
            }
            // Starts from the symbol in the field, not from the database.
            string simbolo = txtSimbolo.Text.Trim();
            // Keeps prompting, with the last entry prefilled, until a free symbol is given; an
            // empty or cancelled entry aborts without changes.
            while (SimboloDuplicado(id, simbolo))
            {
                simbolo = Microsoft.VisualBasic.Interaction.InputBox(mensagens.mensagens.msgRecupExcluidoNovaSigla, gv.GlobalVariables.g_TextoGeralMensagem, simbolo).Trim();
                if (simbolo == "") return;
            }
            // Restoring and setting the symbol happen in one update.
            Gravou(new complexClass().AtualizarEntidadeDinamica("unidade",
                new List<(string, object)> { ("uni_excluir", 0), ("uni_simbolo", simbolo) }, DaEmpresa(id)));
        }

        protected override void tsbExcluirPerm_Click(object sender, EventArgs e)
        {
            // No confirmation here; the base ExcluirDeVez receives table, key, id and blocking
            // links.
            if (IdSelecionado != 0) ExcluirDeVez("unidade", "id_unidade", IdSelecionado, _mapaVinculosInternosUnidade);
        }
    }
}
