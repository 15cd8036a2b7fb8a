/*
 * End-to-end tests of the approval screen. Each test builds its data with CenarioAprovacao against
 * the database and FTP server, then switches the logged-in user with Entrar. It opens frmAprovacao
 * through TelaAprovacao's helpers and reads the results back with SQL. Every screen session is
 * wrapped in a Dialogos created before the form, so its timer answers the message and input boxes
 * the buttons raise; where a button asks for text, the texts are queued in that Dialogos. Most
 * state checks run after the using block, once the form is disposed; some run inside it to catch
 * an intermediate state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANLENOR.Tests.Infra;
using Xunit;
using static LANLENOR.Tests.P4.CenarioAprovacao;
using static LANLENOR.Tests.P4.TelaAprovacao;

namespace LANLENOR.Tests.P4
{
    /// <summary>
    /// xUnit shares one SessaoTeste across the class but builds a new class instance per test, so
    /// each test gets its own CenarioAprovacao and its own random Marca.
    /// </summary>
    public class AprovacaoTelaTests : IClassFixture<SessaoTeste>
    {
        private readonly CenarioAprovacao mCenario;

        public AprovacaoTelaTests(SessaoTeste sessao)
        {
            mCenario = new CenarioAprovacao(sessao);
        }

        [Fact]
        public void PendientesMostramAPendenciaDoAprovadorComDetalhe()
        {
            // Creates a fresh approver in a group of its own, sends a stored file to that group
            // and activates the cycle, so the request is waiting for that approver.
            EnvioAprovacao envio = mCenario.EnvioAtivo("pendiente", out int aprovador);

            mCenario.Entrar(aprovador);
            using (new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                // Selecionar returns false when no grid row carries this process id, so this also
                // proves the request is listed for the approver.
                Assert.True(Selecionar(tela, envio.IdProcesso));
                var detalhe = Controle<DataGridView>(tela, "dgvDetObservaciones");
                // CriarUsuario names the approver "aprovador <Marca>", so the detail grid's second
                // column must mention that approver on some row.
                Assert.Contains(detalhe.Rows.Cast<DataGridViewRow>(), l => Assert.IsType<string>(l.Cells[1].Value).Contains("aprovador " + mCenario.Marca));
                Assert.True(Controle<Button>(tela, "btnAprobar").Enabled);
            }

            // The requester's own view lists the request under "my requests", not as a pending approval.
            mCenario.Entrar(mCenario.Solicitante);
            using (new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                // The pending tab is the default, so the requester has to switch tabs before the
                // row can be found.
                Aba(tela, "tabHistorial");
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Assert.False(Controle<Button>(tela, "btnAprobar").Enabled);
            }
        }

        [Fact]
        public void BuscaPorTextoFiltraACaixaELimparDesfazOFiltro()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("busca", out int aprovador);
            // A second request goes to a new group with the same approver at level 0. Because the
            // approver is new to this test, its grid should hold exactly these two rows.
            EnvioAprovacao outro = mCenario.Enviar("outro", new List<int> { mCenario.CriarGrupoFuncional("Outro", aprovador, 0) });
            mCenario.Ativar(outro);

            mCenario.Entrar(aprovador);
            using (new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                var grade = Controle<DataGridView>(tela, "dgvAprovacoes");
                Assert.Equal(2, grade.RowCount);
                // Enviar names files "<nome>-<Marca>.pdf", so "busca-<Marca>" matches the first
                // file only and not "outro-<Marca>.pdf".
                Controle<TextBox>(tela, "txt_buscar").Text = "busca-" + mCenario.Marca;
                // Pumps messages for up to 5000 ms until the filter has been applied to the grid.
                Assert.True(Bombear(() => grade.RowCount == 1, 5000));
                Assert.True(Selecionar(tela, envio.IdProcesso));

                // "Clear" drops every filter and lists both again.
                Controle<ToolStrip>(tela, "toolStrip1").Items["tsbLimpar"].PerformClick();
                Assert.Equal(string.Empty, Controle<TextBox>(tela, "txt_buscar").Text);
                Assert.Equal(2, grade.RowCount);
            }
        }

        [Fact]
        public void AprovarPelaTelaConcluiOCicloELiberaOArquivo()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("aprovar", out int aprovador);

            mCenario.Entrar(aprovador);
            using (new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Clicar(tela, "btnAprobar");
            }

            // The approver's responsibility in the active cycle; the cycle, the process and the
            // file's release state are then checked in turn.
            Assert.Equal("APROVADA", Texto("SELECT aar_estado FROM arquivo_aprovacao_responsabilidade WHERE id_arquivo_aprovacao_responsabilidade = @id",
                P("id", mCenario.ResponsabilidadeDe(envio.IdCiclo, aprovador))));
            Assert.Equal("APROVADO", EstadoCiclo(envio.IdCiclo));
            Assert.Equal("APROVADO", EstadoProcesso(envio));
            Assert.Equal("LIBERADO", Texto("SELECT arquivo_estado_liberacao FROM arquivo WHERE id_arquivo = @id", P("id", envio.IdArquivo)));
        }

        [Fact]
        public void ObservarPelaTelaEIniciarCorrecaoPeloSolicitante()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("observar", out int aprovador);

            mCenario.Entrar(aprovador);
            // The Dialogos is kept in a variable so its captured message texts can be read.
            using (var dialogos = new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Assert.True(Selecionar(tela, envio.IdProcesso));
                // The first click has no observation text and must be refused with a message box,
                // leaving the process in review.
                Clicar(tela, "btnRechazar");
                Assert.Contains("frmAprovacao_observacion_obligatoria", dialogos.Mensagens);
                Assert.Equal("EM_REVISAO", EstadoProcesso(envio));

                Controle<TextBox>(tela, "txtObservacionRevisor").Text = "Falta la cota";
                Clicar(tela, "btnRechazar");
            }
            // Checked after the form is closed: an observed request blocks the file's release.
            Assert.Equal("OBSERVADO", EstadoProcesso(envio));
            Assert.Equal("BLOQUEADO", Texto("SELECT arquivo_estado_liberacao FROM arquivo WHERE id_arquivo = @id", P("id", envio.IdArquivo)));

            // The observed request comes back to the requester's pending tab.
            mCenario.Entrar(mCenario.Solicitante);
            using (new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Assert.True(Selecionar(tela, envio.IdProcesso));
                // Starting the correction moves the process from OBSERVADO to EM_CORRECAO.
                Clicar(tela, "btnIniciarCorrecao");
            }
            Assert.Equal("EM_CORRECAO", EstadoProcesso(envio));
        }

        [Fact]
        public void EnviarCorrecaoExigeRespostaEAtivaANovaRevisao()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("correcao", out int aprovador);
            // The observation and the start of the correction go straight through the service, so
            // only the sending of the correction is driven through the screen.
            var servico = new AprovacaoServicoNpgsql();
            Assert.True(servico.Observar(mCenario.ResponsabilidadeDe(envio.IdCiclo, aprovador), aprovador, "Corregir").Sucesso);
            Assert.True(servico.IniciarCorrecao(envio.IdProcesso, mCenario.Solicitante).Sucesso);
            // Sends revision "B" for the same process with no groups, stored but not activated.
            // Its cycle therefore stays PREPARADO until the requester sends the correction.
            EnvioAprovacao revisao = mCenario.Enviar("correcao", null, true, new AprovacaoNovaRevisaoContexto
            {
                IdProcesso = envio.IdProcesso, IdCicloObservado = envio.IdCiclo, IdArquivoObservado = envio.IdArquivo
            });

            mCenario.Entrar(mCenario.Solicitante);
            using (var dialogos = new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Aba(tela, "tabHistorial");
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Clicar(tela, "btnEnviarCorreccion");
                // Without a response the send is refused, and the new cycle must still be
                // PREPARADO.
                Assert.Contains("frmAprovacao_respuesta_obligatoria", dialogos.Mensagens);
                Assert.Equal("PREPARADO", EstadoCiclo(revisao.IdCiclo));

                Controle<TextBox>(tela, "txtRespuestaSolicitante").Text = "Cota agregada";
                Clicar(tela, "btnEnviarCorreccion");
            }
            // With the response, the new cycle is active and keeps the response text. The test
            // expects the same approver to have an open responsibility in it, although no groups
            // were passed.
            Assert.Equal("ATIVO", EstadoCiclo(revisao.IdCiclo));
            Assert.Equal("Cota agregada", Texto("SELECT aac_resposta FROM arquivo_aprovacao_ciclo WHERE id_arquivo_aprovacao_ciclo = @id", P("id", revisao.IdCiclo)));
            Assert.Equal("DISPONIVEL", Texto("SELECT aar_estado FROM arquivo_aprovacao_responsabilidade WHERE id_arquivo_aprovacao_responsabilidade = @id",
                P("id", mCenario.ResponsabilidadeDe(revisao.IdCiclo, aprovador))));
        }

        /// <summary>Opens "new revision/new process" and returns the file window it showed.</summary>
        private static Form AbrirCadastroDoArquivo(frmAprovacao tela, Dialogos dialogos, System.Func<Form, bool> modo)
        {
            // Stays null unless Dialogos sees a modal window that is neither a message box nor an
            // input box, and modo accepts it. Dialogos cancels such windows after handing them
            // over, so the file window closes again.
            Form cadastro = null;
            // Replaces any earlier callback, so each call looks only for its own kind of window.
            dialogos.AoAbrirJanela = janela => { if (modo(janela)) cadastro = janela; };
            Clicar(tela, "btnCrearNuevaRevision");
            // Waits up to the default 10 s; if no matching window appeared, the method returns
            // null and the caller's NotNull fails.
            Bombear(() => cadastro != null);
            return cadastro;
        }

        [Fact]
        public void NovaRevisaoCorretivaENovoProcessoAbremOCadastroDoArquivo()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("nova", out int aprovador);
            var servico = new AprovacaoServicoNpgsql();
            Assert.True(servico.Observar(mCenario.ResponsabilidadeDe(envio.IdCiclo, aprovador), aprovador, "Cambiar la escala").Sucesso);
            Assert.True(servico.IniciarCorrecao(envio.IdProcesso, mCenario.Solicitante).Sucesso);

            mCenario.Entrar(mCenario.Solicitante);
            using (var dialogos = new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Aba(tela, "tabHistorial");
                Assert.True(Selecionar(tela, envio.IdProcesso));
                // In correction the file window shows the observation that asked for the new revision.
                Assert.NotNull(AbrirCadastroDoArquivo(tela, dialogos, janela => Controle<TextBox>(janela, "txtObservacaoCorrecao").Text.Contains("Cambiar la escala")));

                // A cancelled process is followed by a new process, with approval required from the start.
                Assert.True(servico.Cancelar(envio.IdProcesso, mCenario.Solicitante, "Otro proyecto").Sucesso);
                // The refresh reloads the grid so it shows the cancelled state, and the row is
                // then selected again.
                Controle<ToolStrip>(tela, "toolStrip1").Items["tsbAtualizar"].PerformClick();
                Assert.True(Selecionar(tela, envio.IdProcesso));
                // For a new process the window hides the correction observation and starts with
                // approval required.
                Assert.NotNull(AbrirCadastroDoArquivo(tela, dialogos, janela => !Controle<TextBox>(janela, "txtObservacaoCorrecao").Visible
                    && Controle<CheckBox>(janela, "chkNecessitaAprovacao").Checked));
            }
        }

        [Fact]
        public void CancelarProcessoPeloSolicitanteComJustificativa()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("cancelar", out int aprovador);
            // Only the requester or an administrator may cancel.
            Assert.False(new AprovacaoServicoNpgsql().Cancelar(envio.IdProcesso, aprovador, "no").Sucesso);

            mCenario.Entrar(mCenario.Solicitante);
            // The queued text answers the input box the cancel button opens for the justification;
            // message boxes are answered "Yes".
            using (new Dialogos("Proyecto suspendido"))
            using (frmAprovacao tela = Abrir())
            {
                Aba(tela, "tabHistorial");
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Clicar(tela, "btnCancelarProceso");
            }
            // The justification from the input box is stored on the process, and the approver's
            // responsibility ends as CANCELADA.
            Assert.Equal("CANCELADO", EstadoProcesso(envio));
            Assert.Equal("Proyecto suspendido", Texto("SELECT aap_justificativa_cancelamento FROM arquivo_aprovacao_processo WHERE id_arquivo_aprovacao_processo = @id", P("id", envio.IdProcesso)));
            Assert.Equal("CANCELADA", Texto("SELECT aar_estado FROM arquivo_aprovacao_responsabilidade WHERE id_arquivo_aprovacao_responsabilidade = @id",
                P("id", mCenario.ResponsabilidadeDe(envio.IdCiclo, aprovador))));
        }

        [Fact]
        public void AdministradorSubstituiAprovador()
        {
            // The administrator (also the requester) is an approver of the group and hands the turn over.
            int substituto = mCenario.CriarUsuario("substituto");
            // The requester is the only approver of the group, at level 0.
            EnvioAprovacao envio = mCenario.Enviar("substituir", new List<int> { mCenario.CriarGrupoFuncional("Direccion", mCenario.Solicitante, 0) });
            mCenario.Ativar(envio);
            // The requester's responsibility id is taken before the substitution, so its state can
            // be checked afterwards.
            int original = mCenario.ResponsabilidadeDe(envio.IdCiclo, mCenario.Solicitante);

            mCenario.Entrar(mCenario.Solicitante);
            // The input boxes are answered in order: the first gets the substitute's user id as
            // text, the second the reason.
            using (new Dialogos(substituto.ToString(), "Vacaciones"))
            using (frmAprovacao tela = Abrir())
            {
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Clicar(tela, "btnSustituirAprobador");
            }
            Assert.Equal("SUBSTITUIDA", Texto("SELECT aar_estado FROM arquivo_aprovacao_responsabilidade WHERE id_arquivo_aprovacao_responsabilidade = @id", P("id", original)));
            Assert.Equal("DISPONIVEL", Texto("SELECT aar_estado FROM arquivo_aprovacao_responsabilidade WHERE id_arquivo_aprovacao_responsabilidade = @id",
                P("id", mCenario.ResponsabilidadeDe(envio.IdCiclo, substituto))));
        }

        /// <summary>A preparation whose storage was never confirmed, created an hour ago.</summary>
        private EnvioAprovacao PreparacaoAbandonada(string nome, bool arquivoNoFtp)
        {
            // armazenar is false, so the cycle is saved but its storage is never confirmed.
            EnvioAprovacao envio = mCenario.Enviar(nome, new List<int> { mCenario.CriarGrupoFuncional("Rec", mCenario.CriarUsuario("rec"), 0) }, false);
            if (arquivoNoFtp)
                EnviarAoFtp(envio.NomeRemoto, envio.Conteudo);
            // Backdates the cycle's creation by one hour, so the recovery sees it as a preparation
            // left behind.
            Escalar("UPDATE arquivo_aprovacao_ciclo SET aac_data_criacao = now() - interval '1 hour' WHERE id_arquivo_aprovacao_ciclo = @id", P("id", envio.IdCiclo));
            return envio;
        }

        private void Recuperar(EnvioAprovacao envio)
        {
            // Recovery is driven by the requester, from the history tab.
            mCenario.Entrar(mCenario.Solicitante);
            using (new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Aba(tela, "tabHistorial");
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Clicar(tela, "btnRecuperarPreparacion");
            }
        }

        [Fact]
        public void RecuperacaoConfirmaArmazenamentoQuandoOArquivoEstaNoFtp()
        {
            EnvioAprovacao envio = PreparacaoAbandonada("recuperar", true);
            Recuperar(envio);
            // The file is found on the FTP server, so recovery confirms storage and the cycle
            // reaches PREPARADO.
            Assert.Equal("PREPARADO", EstadoCiclo(envio.IdCiclo));
        }

        [Fact]
        public void RecuperacaoCompensaAPreparacaoSemArquivoNoFtp()
        {
            EnvioAprovacao envio = PreparacaoAbandonada("compensar", false);
            Recuperar(envio);
            // With nothing on the FTP server, recovery deletes the cycle and the arquivo row.
            // COUNT(*) comes back as bigint, hence the comparison with 0L.
            Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM arquivo_aprovacao_ciclo WHERE id_arquivo_aprovacao_ciclo = @id", P("id", envio.IdCiclo)));
            Assert.Equal(0L, Escalar("SELECT COUNT(*) FROM arquivo WHERE id_arquivo = @id", P("id", envio.IdArquivo)));
        }

        [Fact]
        public void VerArquivoBaixaARevisaoConferidaERecusaArquivoAlterado()
        {
            EnvioAprovacao envio = mCenario.EnvioAtivo("ver", out int aprovador);
            // The download goes to the local download folder under the file's own name, not under
            // the timestamped remote name.
            string destino = Path.Combine(gv.GlobalVariables.g_FTPLocalDownload, envio.Nome);

            mCenario.Entrar(aprovador);
            using (var dialogos = new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Clicar(tela, "btnVerArchivo");
                Assert.Equal(envio.Conteudo, File.ReadAllBytes(destino));
                // The file is deleted so that the later existence check shows whether the second
                // click downloaded anything.
                File.Delete(destino);

                // Overwrites the remote revision with other bytes, so its SHA-256 no longer
                // matches the hash recorded when it was sent.
                EnviarAoFtp(envio.NomeRemoto, System.Text.Encoding.UTF8.GetBytes("alterado"));
                Clicar(tela, "btnVerArchivo");
                Assert.Contains("frmAprovacao_hash_divergente", dialogos.Mensagens);
                // A file whose hash does not match is not written to the local folder.
                Assert.False(File.Exists(destino));
            }
        }

        [Fact]
        public void VerArquivoDeUmaListaMostraOsArquivosDaListaNosAdjuntos()
        {
            int aprovador = mCenario.CriarUsuario("lista");
            // An active list owned by the requester, with one item added below.
            int idLista = System.Convert.ToInt32(Escalar("INSERT INTO lista_arquivo (la_nome_lista_arquivo, la_ativar, la_excluir, la_id_usuario) " +
                "VALUES (@nome, 1, 0, @usuario) RETURNING id_lista_arquivo", P("nome", "Lista " + mCenario.Marca), P("usuario", mCenario.Solicitante)));
            int idItem = System.Convert.ToInt32(Escalar("INSERT INTO lista_arquivo_item (lai_fk_id_lista_arquivo, lai_sequencia, lai_nome_arquivo, lai_id_usuario) " +
                "VALUES (@lista, 1, 'Memoria de calculo', @usuario) RETURNING id_lista_arquivo_item", P("lista", idLista), P("usuario", mCenario.Solicitante)));
            // The revision is sent with the list and one item to save, whose file name carries
            // Marca; the cycle is then activated.
            EnvioAprovacao envio = mCenario.Enviar("lista", new List<int> { mCenario.CriarGrupoFuncional("Lista", aprovador, 0) }, true, null, idLista,
                new List<LANLENOR.Visual.ItemArquivoParaGravar> { new LANLENOR.Visual.ItemArquivoParaGravar { IdListaArquivoItem = idItem, NomeArquivo = "memoria-" + mCenario.Marca + ".pdf", UploadCrypto = mCenario.Marca } });
            mCenario.Ativar(envio);

            mCenario.Entrar(aprovador);
            using (new Dialogos())
            using (frmAprovacao tela = Abrir())
            {
                Assert.True(Selecionar(tela, envio.IdProcesso));
                Clicar(tela, "btnVerArchivo");
                var adjuntos = Controle<DataGridView>(tela, "dgvAdjuntos");
                // The item's file name must appear in the attachments grid.
                Assert.Contains(adjuntos.Rows.Cast<DataGridViewRow>(), l => (string)l.Cells["colAdjNombre"].Value == "memoria-" + mCenario.Marca + ".pdf");
            }
            // The list is shown instead of downloading the revision itself.
            Assert.False(File.Exists(Path.Combine(gv.GlobalVariables.g_FTPLocalDownload, envio.Nome)));
        }
    }
}
