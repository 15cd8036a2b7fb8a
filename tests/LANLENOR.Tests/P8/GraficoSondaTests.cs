/*
 * Tests the probe chart graficoSonda, one graficoSensor case and the standalone ListaLeituras4X,
 * using rows inserted straight into registro_dispositivo, pacoteInfoDesgaste and leitura_sonda.
 * Registrar creates a probe, and Ler writes one packet plus its reading. SondaComLeituras combines
 * them into hourly readings, and Abrir shows the chart and waits until its single line is loaded.
 * Tests then read private fields through Tela, drive buttons and dialogs, and wait on either the
 * screen or the database. The database tests call _sessao.Aplicar first, and the last test builds
 * its own form without the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using LANLENOR.Tests.Infra;
using LANLENOR.Visual.graficoSonda;
using Xunit;

namespace LANLENOR.Tests.P8
{
    public class GraficoSondaTests : IClassFixture<SessaoTeste>
    {
        private readonly SessaoTeste _sessao;

        public GraficoSondaTests(SessaoTeste sessao)
        {
            _sessao = sessao;
        }

        // A registered probe of the session's company, as the registration screen leaves it.
        private int Registrar(string sonda, decimal limite)
        {
            // The probe's code serves as both its id and its name, the limit goes into the
            // maximum-wear column, and the new record's id is returned.
            return Convert.ToInt32(Tela.Valor(
                "INSERT INTO registro_dispositivo (rd_id_arquivo, rd_id_sonda, rd_nome_sonda, rd_desgaste_maximo_mm, rd_id_empresa) " +
                "VALUES ('arquivo-p8', @s, @s, @l, @e) RETURNING rd_id_registro_dispositivo",
                ("s", sonda), ("l", limite), ("e", _sessao.IdEmpresa)));
        }

        // A packet the gateway writes, with the probe's reading.
        private long Ler(int registro, DateTime quando, double valor)
        {
            // The packet is inserted first because the reading points at it through ls_fk_pid_id.
            // Both rows carry the same timestamp, and the value is cast to decimal for the insert.
            long pid = Convert.ToInt64(Tela.Valor(
                "INSERT INTO \"pacoteInfoDesgaste\" (pid_timestamp_utc, pid_id_empresa, pid_status) VALUES (@t, @e, 'OK') RETURNING pid_id",
                ("t", quando), ("e", _sessao.IdEmpresa)));
            Tela.Valor("INSERT INTO leitura_sonda (ls_fk_pid_id, ls_fk_id_registro_dispositivo, ls_id_empresa, ls_timestamp_utc, ls_valor) " +
                "VALUES (@p, @r, @e, @t, @v)", ("p", pid), ("r", registro), ("e", _sessao.IdEmpresa), ("t", quando), ("v", (decimal)valor));
            return pid;
        }

        // The chart as the registration screen's "Resultados" and the CAD's "dispositivo.resultados"
        // open it, for one probe with a few readings, once its data is in.
        private Tela Abrir(string sonda, out graficoSonda grafico)
        {
            grafico = new graficoSonda(new List<string> { sonda }, _sessao.IdEmpresa);
            var tela = new Tela(grafico);
            grafico.Show();
            // Waits for the load flag and for exactly one line, the one probe passed in the list.
            tela.Esperar(() => tela.Campo<bool>("mDadosCarregados4X") && tela.Campo<IList>("mLinhas4X").Count == 1, "carga");
            return tela;
        }

        private string SondaComLeituras(int quantas, out int registro)
        {
            string sonda = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            registro = Registrar(sonda, 10m);
            // Reading i is stamped i hours after a start that lies quantas hours ago, with value 1
            // + i. For example, quantas = 5 gives values 1 to 5, the last one an hour before now.
            DateTime inicio = DateTime.UtcNow.AddHours(-quantas);
            for (int i = 0; i < quantas; i++) Ler(registro, inicio.AddHours(i), 1 + i);
            return sonda;
        }

        // Under Mono this is also the order that once broke it: the registration screen's thickness
        // board loads first, then the chart class (both hold Peca3D's WPF viewer in a field).
        [Fact]
        public void ResultadosDoCadastroAbreOGraficoDaSondaEscolhida()
        {
            _sessao.Aplicar();
            string sonda = SondaComLeituras(3, out int registro);
            // Fills the probe's login and access area, post and group columns with the session's
            // ids before the registration screen is opened.
            Tela.Valor("UPDATE registro_dispositivo SET rd_id_login = @u, rd_id_area_acesso = @a, rd_id_posto_acesso = @p, rd_id_grupo_acesso = @g " +
                "WHERE rd_id_registro_dispositivo = @r", ("u", _sessao.IdLoginPassword), ("a", _sessao.IdAreaAcesso), ("p", _sessao.IdPostoAcesso),
                ("g", _sessao.IdGrupoAcesso), ("r", registro));
            frmCadastroNovoDispositivo cadastro = null;
            int? leituras = null;
            // The script's steps are lambdas: open the screen, wait until it is visible, select
            // the probe's row and press Resultados, then close the screen.
            P6.Roteiro.Rodar(() => P6.CadastroDispositivoTests.Abrir(() => new frmCadastroNovoDispositivo()),
                () => (cadastro = P6.Roteiro.Janela<frmCadastroNovoDispositivo>()) != null && cadastro.Visible,
                () =>
                {
                    var cache = P6.Roteiro.Campo<IList>(cadastro, "_cacheVirtualMode");
                    DataGridView grade = P6.Roteiro.Campo<DataGridView>(cadastro, "dgvDatos");
                    // Searches only indexes present in both the virtual-mode cache and the grid.
                    // DefaultIfEmpty(-1) turns "not loaded yet" into -1, and the step then returns
                    // false.
                    int linha = Enumerable.Range(0, Math.Min(cache.Count, grade.RowCount))
                        .Where(i => Convert.ToInt32(Tela.Membro(cache[i], "rd_id_registro_dispositivo")) == registro).DefaultIfEmpty(-1).First();
                    if (linha < 0) return false;
                    grade.ClearSelection();
                    grade.Rows[linha].Selected = true;
                    // The chart opens modal; it is read once its data is in, then closed.
                    P6.Roteiro.Responder((Func<Form, bool>)(janela =>
                    {
                        var grafico = janela as graficoSonda;
                        IList linhas = grafico == null ? null : (IList)Tela.Membro(grafico, "mLinhas4X");
                        if (linhas == null || !(bool)Tela.Membro(grafico, "mDadosCarregados4X") || linhas.Count != 1) return false;
                        leituras = (int)Tela.Membro(linhas[0], "Leituras");
                        grafico.Close();
                        return true;
                    }));
                    P6.Roteiro.Campo<ToolStripButton>(cadastro, "tsbResultados").PerformClick();
                    return true;
                },
                () => { cadastro.Close(); return true; });
            // Three readings were written, so the chart's line must count 3.
            Assert.Equal(3, leituras);
        }

        [Fact]
        public void MostraODesgasteDaSondaEAcrescentaAsLeiturasQueChegam()
        {
            _sessao.Aplicar();
            string sonda = SondaComLeituras(5, out int registro);
            using (Tela tela = Abrir(sonda, out graficoSonda grafico))
            {
                object linha = tela.Campo<IList>("mLinhas4X")[0];
                // The readings are 1 to 5, so the last value is 5; against the limit of 10 that is
                // 50 percent.
                Assert.Equal(5.0, (double?)Tela.Membro(linha, "UltimoValor"));
                Assert.Equal(50.0, (double?)Tela.Membro(linha, "Percentual"));

                // A new reading of 7 arrives while the chart is open. It waits in
                // _aoVivoPendentesGrid while the line already shows 7 as its last value.
                Ler(registro, DateTime.UtcNow, 7);
                tela.Esperar(() => tela.Campo<IList>("_aoVivoPendentesGrid").Count == 1, "ao vivo");
                tela.Esperar(() => Equals(Tela.Membro(tela.Campo<IList>("mLinhas4X")[0], "UltimoValor"), 7.0), "linha");
                int antes = tela.Campo<DataGridView>("dgvDatosDesgasteTempo").RowCount;
                // Clicking the new-readings label moves the pending reading into the time grid,
                // adding exactly one row. No dialog may be left unanswered.
                tela.Campo<ToolStripItem>("_tslLeiturasNovas").PerformClick();
                Assert.Equal(antes + 1, tela.Campo<DataGridView>("dgvDatosDesgasteTempo").RowCount);
                Assert.Equal(0, tela.DialogosSemResposta);
            }
        }
    

        [Fact]
        public void RegraDeVaziosGravaUmaLinhaGeralPorUsuarioEAtualizaNaSegunda()
        {
            _sessao.Aplicar();
            string sonda = SondaComLeituras(3, out int registro);
            using (Tela tela = Abrir(sonda, out graficoSonda grafico))
            {
                // Saves the rule twice, for 7 and for 8 minutes plus 30 seconds each time.
                foreach (string minutos in new[] { "7", "8" })
                {
                    tela.Dialogo = janela =>
                    {
                        ((TextBox)Tela.Membro(janela, "mMinutos")).Text = minutos;
                        ((TextBox)Tela.Membro(janela, "mSegundos")).Text = "30";
                        Assert.True(((dlgVaziosGrafico4X)janela).Salvar());
                    };
                    tela.Clicar("mVazios4X");
                    // For example, "7" gives 7 * 60 + 30 = 450 seconds and "8" gives 510, which
                    // the largest stored limit must reach.
                    int esperado = int.Parse(minutos) * 60 + 30;
                    tela.Esperar(() => Equals(Tela.Valor("SELECT max(grv_limite_segundos) FROM grafico_regra_vazio WHERE grv_id_empresa = @e AND grv_id_usuario = @u",
                        ("e", _sessao.IdEmpresa), ("u", _sessao.IdLoginPassword)), esperado), "regra " + minutos);
                }
                // One general row, with no probe, after both saves shows that the second save
                // updated the user's row instead of adding one.
                Assert.Equal(1L, Tela.Valor("SELECT count(*) FROM grafico_regra_vazio WHERE grv_id_empresa = @e AND grv_id_usuario = @u AND grv_id_sonda IS NULL",
                    ("e", _sessao.IdEmpresa), ("u", _sessao.IdLoginPassword)));
            }
        }

        [Fact]
        public void ApagarDadosDaSondaTiraAsLeiturasDelaEAsDasOutrasFicam()
        {
            _sessao.Aplicar();
            string sonda = SondaComLeituras(3, out int registro);
            SondaComLeituras(2, out int outra);
            using (Tela tela = Abrir(sonda, out graficoSonda grafico))
            {
                // The delete button is visible only once the chart has granted the permission, so
                // the test waits for it before clicking.
                tela.Esperar(() => tela.Campo<ToolStripItem>("_tsbApagarDadosSonda").Visible, "permissao");
                // Yes answers the delete confirmation.
                tela.Clicar("_tsbApagarDadosSonda", DialogResult.Yes);
                Assert.Equal(0L, Tela.Valor("SELECT count(*) FROM leitura_sonda WHERE ls_fk_id_registro_dispositivo = @r", ("r", registro)));
                // The other probe's two readings must survive the delete.
                Assert.Equal(2L, Tela.Valor("SELECT count(*) FROM leitura_sonda WHERE ls_fk_id_registro_dispositivo = @r", ("r", outra)));
                tela.Esperar(() => (int)Tela.Membro(tela.Campo<IList>("mLinhas4X")[0], "Leituras") == 0, "recarga");
            }
        }
    

        [Fact]
        public void MaximizarOQuadroDaPecaEscondeOsOutrosCartoesEEscRestaura()
        {
            _sessao.Aplicar();
            string sonda = SondaComLeituras(2, out int registro);
            using (Tela tela = Abrir(sonda, out graficoSonda grafico))
            {
                var maximizar = tela.Campo<AcaoCartao4X>("mAcaoMaximizar4X");
                // Calls the action's click handler directly, with the action itself as sender.
                maximizar.Clique(maximizar, EventArgs.Empty);
                Assert.False(tela.Campo<Control>("mCartaoDesgaste4X").Visible);
                Assert.Same(tela.Campo<object>("mIconeRestaurar4X"), maximizar.Icone);

                // Escape is sent through ProcessCmdKey, as a key press would be, to restore the
                // cards.
                tela.Invocar("ProcessCmdKey", new Message(), Keys.Escape);
                Assert.True(tela.Campo<Control>("mCartaoDesgaste4X").Visible);
                Assert.Same(tela.Campo<object>("mIconeMaximizar4X"), maximizar.Icone);
            }
        }
    

        [Fact]
        public void FiltroDeDatasDeixaNoGraficoENoGridSoAsLeiturasDoPeriodo()
        {
            _sessao.Aplicar();
            string sonda = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int registro = Registrar(sonda, 10m);
            // The day is midnight UTC ten days ago.
            DateTime dia = DateTime.UtcNow.Date.AddDays(-10);
            for (int d = 0; d < 3; d++)
                for (int h = 10; h < 13 + d; h++) Ler(registro, dia.AddDays(d).AddHours(h), d + h / 100.0);
            using (Tela tela = Abrir(sonda, out graficoSonda grafico))
            {
                tela.Dialogo = janela =>
                {
                    ((DateTimePicker)Tela.Membro(janela, "dtpDataInicio")).Value = dia.AddDays(1);
                    ((DateTimePicker)Tela.Membro(janela, "dtpDataFim")).Value = dia.AddDays(1);
                    ((MaskedTextBox)Tela.Membro(janela, "txtHoraInicio")).Text = "00:00:00";
                    ((MaskedTextBox)Tela.Membro(janela, "txtHoraFim")).Text = "23:59:59";
                    // The dialog's own filter handler is invoked directly once the dates and times
                    // are set.
                    janela.GetType().GetMethod("tsbFiltro_Click", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(janela, new object[] { null, EventArgs.Empty });
                };
                tela.Clicar("tsbFiltro");
                // A filter on day 1, covering the whole day, leaves its 4 readings on both the
                // chart line and the grid.
                tela.Esperar(() => (int)Tela.Membro(tela.Campo<IList>("mLinhas4X")[0], "Leituras") == 4
                    && tela.Campo<DataGridView>("dgvDatosDesgasteTempo").RowCount == 4, "filtro");
            }
        }

        // Over 5000 readings are drawn as one fast series; a reading after a gap still sits at its own time.
        [Fact]
        public void GraficoDoSensorComMaisDe5000LeiturasPoeCadaLeituraNaSuaHora()
        {
            _sessao.Aplicar();
            string sensor = "S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Writes 5001 packets, for i = 0 to 5000, one minute apart from the start of 2001 UTC,
            // with pid_dado_atual = i. Packets from i = 1000 on are pushed 30 days later, leaving
            // a gap.
            Tela.Valor("INSERT INTO \"pacoteInfoDesgaste\" (pid_timestamp_utc, pid_id_empresa, pid_id_sensor_software, pid_nome_sensor_software, pid_dado_atual, pid_status) " +
                "SELECT @t + make_interval(mins => i) + CASE WHEN i >= 1000 THEN interval '30 days' ELSE interval '0' END, @e, @s, @s, i, 'OK' " +
                "FROM generate_series(0, 5000) i", ("t", new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc)), ("e", _sessao.IdEmpresa), ("s", sensor));
            try
            {
                // The timestamp of reading 3000 falls after the gap: the start plus 3000 minutes
                // plus 30 days.
                var quando = (DateTime)Tela.Valor("SELECT pid_timestamp_utc FROM \"pacoteInfoDesgaste\" WHERE pid_id_sensor_software = @s AND pid_dado_atual = 3000", ("s", sensor));
                using (var tela = new Tela(new LANLENOR.Visual.graficoSensor.graficoSensor()))
                {
                    ScottPlot.Plot plot = tela.Campo<ScottPlot.WinForms.FormsPlot>("gspDesgasteTempo").Plot;
                    // Renders once at 800 by 600, so LastRender exists for the nearest-point
                    // search.
                    plot.GetImage(800, 600);
                    // Expects exactly one plottable. The point nearest the real time of reading
                    // 3000 must have Y = 3000, which holds only if x follows the actual times
                    // across the gap.
                    ScottPlot.DataPoint ponto = plot.GetPlottables().OfType<ScottPlot.IGetNearest>().Single()
                        .GetNearestX(new ScottPlot.Coordinates(quando.ToOADate(), 3000), plot.RenderManager.LastRender, 800);
                    Assert.Equal(3000.0, ponto.Y);

                    // A grid page whose query fails (here cancelled while it waits) shows the error once,
                    // and asking for its cells again does not run the query again.
                    DataGridView grade = tela.Campo<DataGridView>("dgvDatosDesgasteTempo");
                    // Waits for the first page load to finish, so the next page request starts
                    // from an empty loading set.
                    tela.Esperar(() => tela.Campo<HashSet<int>>("_paginasEmCarregamento").Count == 0, "pagina 0");
                    using (var bloqueio = new Npgsql.NpgsqlConnection(Infra.SessaoTeste.ConexaoPrincipal))
                    {
                        bloqueio.Open();
                        using (var transacao = bloqueio.BeginTransaction())
                        {
                            // LOCK TABLE holds the lock until the transaction ends, so the grid's
                            // page query on this table blocks. Reading the last row's cell
                            // requests that page, and meanwhile the cell shows an empty string.
                            new Npgsql.NpgsqlCommand("LOCK TABLE \"pacoteInfoDesgaste\"", bloqueio, transacao).ExecuteNonQuery();
                            Assert.Equal(string.Empty, grade.Rows[grade.RowCount - 1].Cells[0].Value);
                            long canceladas = 0;
                            // Cancels every backend blocked by the lock holder, adding up the
                            // count across polls until one query has been cancelled.
                            tela.Esperar(() => (canceladas += (long)Tela.Valor("SELECT count(pg_cancel_backend(pid)) FROM pg_stat_activity " +
                                "WHERE @eu = ANY(pg_blocking_pids(pid))", ("eu", bloqueio.ProcessID))) == 1, "consulta da pagina");
                        }
                    }
                    // The failed page shows exactly one error text.
                    tela.Esperar(() => tela.Textos.Count == 1, "erro da pagina");
                    // Reading the cell again gives an empty string without adding a load, and the
                    // loading set stays empty.
                    Assert.Equal(string.Empty, grade.Rows[grade.RowCount - 1].Cells[0].Value);
                    Assert.Empty(tela.Campo<HashSet<int>>("_paginasEmCarregamento"));
                }
            }
            finally
            {
                // The sensor's packets are deleted even when an assert fails.
                Tela.Valor("DELETE FROM \"pacoteInfoDesgaste\" WHERE pid_id_sensor_software = @s", ("s", sensor));
            }
        }

        // The column picker opens with a list long enough to scroll; its footer link "show all" does what it says.
        [Fact]
        public void RodapeDoSeletorDeColunasMostraTodasComAListaRolavel()
        {
            _sessao.Aplicar();
            string sonda = SondaComLeituras(2, out int registro);
            using (Tela tela = Abrir(sonda, out graficoSonda grafico))
            {
                // The column choice is stored under this key; the saved value is written back in
                // the finally block, so the test leaves the stored choice as it found it.
                string chave = (string)tela.Invocar("ChaveColunas4X");
                string guardada = LANLENOR.Class.Interruptor4X.Ler(chave, string.Empty);
                try
                {
                    tela.Invocar("AbrirMenuColunas4X");
                    Control painel = ((ToolStripControlHost)tela.Campo<ToolStripDropDown>("mMenuColunas4X").Items[0]).Control;
                    const System.Reflection.BindingFlags protegido = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                    // Paints the panel once into an off-screen bitmap before the click is sent.
                    using (var imagem = new System.Drawing.Bitmap(painel.Width, painel.Height))
                    using (var g = System.Drawing.Graphics.FromImage(imagem))
                        painel.GetType().GetMethod("OnPaint", protegido).Invoke(painel, new object[] { new PaintEventArgs(g, painel.ClientRectangle) });
                    // A left click 20 pixels in from the bottom-right corner lands on the footer's
                    // show-all link.
                    painel.GetType().GetMethod("OnMouseUp", protegido).Invoke(painel,
                        new object[] { new MouseEventArgs(MouseButtons.Left, 1, painel.Width - 20, painel.Height - 20, 0) });
                    // Every one of the 50 columns, indexes 0 to 49, must now be chosen.
                    Assert.Equal(Enumerable.Range(0, 50), tela.Campo<List<int>>("mColunas4X").OrderBy(c => c));
                }
                finally
                {
                    LANLENOR.Class.Interruptor4X.Gravar(chave, guardada);
                }
            }
        }

        // Moving the list's own scrollbar (drag or arrows) carries the open probe's region bar along with its rows.
        [Fact]
        public void BarraDaRegiaoAbertaAcompanhaARolagemDaLista()
        {
            using (var estilo = new LANLENOR.Class.Estilo4X(1f))
            using (var janela = new Form { ClientSize = new System.Drawing.Size(600, 300) })
            {
                // The list is used without any chart, in a 600 by 300 window.
                var lista = new ListaLeituras4X(estilo) { Dock = DockStyle.Fill };
                janela.Controls.Add(lista);
                janela.Show();
                // Ten probes with ten readings each make the list taller than the window, so it
                // scrolls.
                for (int i = 0; i < 10; i++)
                {
                    var leituras = new SondaLeituras4X { Id = "S" + i, Nome = "S" + i, Total = 10, Fim = true };
                    for (int j = 0; j < 10; j++) leituras.Leituras.Add(new LeituraLista4X { Horario = DateTime.Today.AddHours(j), Celulas = new string[8] });
                    lista.Sondas.Add(leituras);
                }
                // Opening S0 shows its region bar next to that probe's rows.
                lista.Aberto = "S0";
                ScrollBar barra = (ScrollBar)Tela.Membro(lista, "mBarra"), regiao = (ScrollBar)Tela.Membro(lista, "mBarraRegiao");
                Assert.True(barra.Visible && regiao.Visible);
                int topo = regiao.Top;
                // Moving the main bar to 100 must move the region bar up by exactly 100 pixels
                // from where it was.
                barra.Value = 100;
                Assert.Equal(topo - 100, regiao.Top);
            }
        }
    }
}
