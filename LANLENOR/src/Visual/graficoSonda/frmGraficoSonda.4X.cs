using LANLENOR.Class;
using LANLENOR.BD;
using Peca3D;
using _4XCAD;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LANLENOR.Visual.graficoSonda
{
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        // ==============================================================================
        // V4X_PLANOS: os dois planos da escolhida, na peça
        // ==============================================================================
        // A conta só é refeita quando a sonda da etiqueta muda, e roda em
        // segundo plano; só a resposta da geração mais nova chega à tela.
        private void AtualizarPlanos4X()
        {
            if (mVisualizador4X == null || mPecaCad4X == null)
            {
                return;
            }

            if (!mPlanos4X)
            {
                // Só joga fora quando ainda houver o que tirar. A geração
                // sobe para que um retorno atrasado não pinte os planos
                // depois de a vista ter sido desligada.
                if (!mPlanosEmDia4X || mSondaDosPlanos4X != null)
                {
                    // Raising the generation invalidates any calculation still running for the old
                    // sonda.
                    mGeracaoPlanos4X++;
                    mSondaDosPlanos4X = null;
                    mVisualizador4X.MostrarCortes(null);
                }
                mPlanosEmDia4X = true;
                return;
            }

            string id = SondaDaEtiqueta4X();
            // Ordinal comparison, so a null id equals a null previous id. An up-to-date view with
            // no sonda then does no work.
            if (mPlanosEmDia4X && string.Equals(id, mSondaDosPlanos4X, System.StringComparison.Ordinal))
            {
                return;
            }
            mPlanosEmDia4X = true;
            mSondaDosPlanos4X = id;
            // Each new calculation gets a higher number. Its callback compares against the current
            // value to know whether it is still the newest.
            int geracao = ++mGeracaoPlanos4X;

            Peca peca = mPecaCad4X;
            SondaPeca sonda = string.IsNullOrEmpty(id) ? null : peca.Sonda(id);
            if (sonda == null || !sonda.Normal.HasValue)
            {
                mVisualizador4X.MostrarCortes(null);
                return;
            }
            // Uma mudança de escolha enquanto a conta corre a torna
            // desatualizada: quem manda na tela é a geração de agora.
            Task.Run(() =>
            {
                AnaliseDoPonto analise = null;
                try
                {
                    analise = AnaliseDoPonto.Calcular(peca, sonda, ParDePlanos.Sonda);
                }
                catch (System.Exception ex)
                {
                    ErroHelper.Registrar(ex, "graficoSonda.AtualizarPlanos4X");
                }
                NaTela4X(() =>
                {
                    // The result reaches the screen only if no newer request started, the planes
                    // view is still on, the viewer still exists and the same part object is
                    // loaded. Otherwise it is discarded silently.
                    if (geracao != mGeracaoPlanos4X || !mPlanos4X ||
                        mVisualizador4X == null || !object.ReferenceEquals(peca, mPecaCad4X))
                    {
                        return;
                    }
                    mVisualizador4X.MostrarCortes(analise);
                });
            });
        }

        /// <summary>Rola a lista até a linha da sonda, quando a lista tem barra.</summary>
        private void MostrarLinhaDaSonda4X(string id)
        {
            LinhaSonda4X linha = LinhaDe4X(id);
            // Scrolling happens only when the list shows a vertical bar, so a list that fits is
            // never moved.
            if (linha != null && linha.Painel != null && mListaLinhas4X != null && mListaLinhas4X.VerticalScroll.Visible)
            {
                mListaLinhas4X.ScrollControlIntoView(linha.Painel);
            }
        }

        private void EnquadrarPeca4X()
        {
            if (mVisualizador4X != null && mPecaCad4X != null)
            {
                mVisualizador4X.Enquadrar();
            }
        }

        private void MostrarBotaoEnquadrar4X(bool mostrar)
        {
            if (mAcaoEnquadrar4X == null || mAcaoEnquadrar4X.Visivel == mostrar)
            {
                return;
            }
            mAcaoEnquadrar4X.Visivel = mostrar;
            // Os botões das etiquetas e o de escolher planos seguem este.
            if (mAcaoEtiquetasTodas4X != null && mAcaoEtiquetaEscolhida4X != null)
            {
                mAcaoEtiquetasTodas4X.Visivel = mostrar;
                mAcaoEtiquetaEscolhida4X.Visivel = mostrar;
            }
            if (mAcaoPlanos4X != null)
            {
                mAcaoPlanos4X.Visivel = mostrar;
            }
            if (mCabecalhoPeca4X != null)
            {
                mCabecalhoPeca4X.Invalidate();
            }
        }

        // ==============================================================================
        // A peça, do CAD, e o quadro vazio com o aviso por cima
        // ==============================================================================
        // Enquanto falta a peça, fica o quadro vazio com o aviso por cima.
        private void IniciarPeca4X()
        {
            string arquivo = AbertoPeloCad4X ? ArquivoCad4X : ArquivoPeca4X;
            // Nothing is requested when there is no file, or when a request was already started
            // for this form.
            if (string.IsNullOrEmpty(arquivo) || mPecaLigada4X)
            {
                return;
            }
            XCadSessao sessao = XCadSessao.Atual;
            if (sessao == null || !sessao.Conectado)
            {
                MostrarSemPeca4X(Texto4X("pecaCadFechado"));
                return;
            }
            // The handler is attached once and mPecaLigada4X records it, so DescartarPeca4X can
            // detach it exactly once.
            XCadSessao.PecaPronta += AoChegarPeca4X;
            mPecaLigada4X = true;
            // After 5 s with no accepted reply, the "took too long" notice is shown. A reply that
            // arrives later is still accepted.
            mTempoPeca4X = new System.Windows.Forms.Timer { Interval = 5000 };
            mTempoPeca4X.Tick += delegate
            {
                ExecutarPasso4X(AoDemorarPeca4X, "pecaDemorou");
            };
            // O CAD grava o STL nesta pasta e nós apagamos tudo depois do uso.
            string pasta = frmCadastroNovoDispositivo.PastaDasPecas4X();
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(pasta);
            // O aquecimento é pedido aqui, bem cedo, antes de o CAD entregar
            // as malhas.
            Peca3D.VisualizadorPeca3D.Aquecer();
            // A fresh id per request lets replies to earlier requests be told apart and ignored.
            mPedidoPeca4X = Guid.NewGuid().ToString("N");
            // If the CAD refuses the request, the id is cleared so no reply can be accepted, and
            // the timer is never started.
            if (!sessao.PedirPeca(arquivo, mPedidoPeca4X, pasta))
            {
                mPedidoPeca4X = null;
                MostrarSemPeca4X(Texto4X("pecaFalhouCad"));
                return;
            }
            mTempoPeca4X.Start();
        }

        private void AoDemorarPeca4X()
        {
            mTempoPeca4X.Stop();
            // The timeout message appears only while a request is still pending and no part has
            // been shown.
            if (mPedidoPeca4X != null && mPecaCad4X == null)
            {
                MostrarSemPeca4X(Texto4X("pecaDemorou"));
            }
        }

        private void MostrarSemPeca4X(string titulo)
        {
            EsconderCortes4X();
            mTituloPeca4X = titulo;
            mDetalhePeca4X = Texto4X("pecaDetalheCad");
            mCorpoPeca4X.Invalidate();
        }

        private void AoChegarPeca4X(object sender, PecaXCadEventArgs e)
        {
            string pedido = mPedidoPeca4X;
            // mPedidoPeca4X é nulo depois que a peça é aceita; sem ele uma
            // resposta velha levaria a malha da primeira peça para cima da outra.
            if (this.IsDisposed || string.IsNullOrEmpty(pedido) || e.Peca == null || e.Peca.Pedido != pedido)
            {
                return;
            }
            PecaXCad resposta = e.Peca;
            // An error reply still owns mesh files in the folder, so they are deleted before the
            // message is shown.
            if (resposta.Erro.Length > 0)
            {
                ApagarMalhasDoPedido4X(resposta);
                NaTela4X(() =>
                {
                    mTempoPeca4X.Stop();
                    mPedidoPeca4X = null;
                    // Known CAD error codes get their own messages. Any other non-empty code falls
                    // back to the generic CAD failure text.
                    MostrarSemPeca4X(resposta.Erro == "documento-fechado"
                        ? Texto4X("pecaProjetoFechado")
                        : resposta.Erro == "sem-malha"
                            ? Texto4X("pecaSemMalha")
                            : Texto4X("pecaFalhouCad"));
                });
                return;
            }
            string pasta = frmCadastroNovoDispositivo.PastaDasPecas4X();
            // A leitura do STL fica em segundo plano.
            Task.Run(() => CarregarPecaCad4X(resposta, pasta, pedido));
        }

        /// <summary>Leva uma parte para a thread da tela.</summary>
        private void NaTela4X(Action acao)
        {
            if (this.IsDisposed || !this.IsHandleCreated)
            {
                return;
            }
            try
            {
                // BeginInvoke queues the action without blocking the background thread. The action
                // checks disposal again because the form may close before it runs.
                this.BeginInvoke((MethodInvoker)(() =>
                {
                    // Errors inside the action go through ExecutePasso4X under the "peca" tag
                    // instead of escaping on the UI thread.
                    if (!this.IsDisposed) { ExecutarPasso4X(acao, "peca"); }
                }));
            }
            catch (InvalidOperationException)
            {
                // A janela estava fechando entre a checagem e o BeginInvoke: não há mais parte esperando.
            }
        }

        private void CarregarPecaCad4X(PecaXCad resposta, string pasta, string pedido)
        {
            Peca3D.Peca peca = new Peca3D.Peca();
            List<System.Windows.Media.Media3D.MeshGeometry3D> geometrias = new List<System.Windows.Media.Media3D.MeshGeometry3D>();
            try
            {
                foreach (MalhaXCad malha in resposta.Malhas)
                {
                    Peca3D.MalhaStl stl = Peca3D.MalhaStl.Ler(CaminhoDaMalhaDoPedido4X(pasta, pedido, malha.Arquivo));
                    stl.ModelId = malha.ModelId;
                    stl.Nome = malha.Nome;
                    peca.Malhas.Add(stl);
                    geometrias.Add(Peca3D.VisualizadorPeca3D.Preparar(stl));
                }
                foreach (SondaXCad s in resposta.Sondas)
                {
                    // O Normal chega inteiro, ou não chega.
                    peca.Sondas.Add(new Peca3D.SondaPeca
                    {
                        Id = s.Id,
                        Nome = s.Nome,
                        Centro = Peca3D.V3.De(s.Centro),
                        Raio = s.Raio,
                        Normal = s.Normal == null ? (Peca3D.V3?)null : Peca3D.V3.De(s.Normal),
                        ModelId = s.ModelId,
                        MalhaVinculada = s.MalhaVinculada
                    });
                }
                // The meshes may be ready before the 3D engine has warmed up. This waits at most
                // V4X_ESPERA_AQUECER_MS before handing the part to the screen.
                Peca3D.VisualizadorPeca3D.EsperarAquecer(V4X_ESPERA_AQUECER_MS);
            }
            catch (System.Exception ex)
            {
                ErroHelper.Registrar(ex, "graficoSonda.CarregarPecaCad4X");
                // A failed load hands null to the screen side, which shows the CAD failure
                // message.
                peca = null;
            }
            finally
            {
                // The STL files are deleted whether loading worked or not. The folder keeps no
                // meshes after a reply.
                ApagarMalhasDoPedido4X(resposta);
            }
            NaTela4X(() => AplicarPecaCad4X(peca, geometrias, pedido));
        }

        /// <summary>Caminho de uma malha devolvida por um pedido: o nome tem que
        /// ser do pedido, terminar em .stl e ficar dentro da pasta.</summary>
        private static string CaminhoDaMalhaDoPedido4X(string pasta, string pedido, string arquivo)
        {
            // A mesh file name is accepted only when it has no directory part, starts with the
            // request id plus "-" and ends in .stl in any case. For request "abc", "abc-1.stl"
            // passes, while "..\x.stl" and "other-1.stl" throw.
            if (Path.GetFileName(arquivo) != arquivo
                || !arquivo.StartsWith(pedido + "-", StringComparison.Ordinal)
                || !arquivo.EndsWith(".stl", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException("arquivo de malha inesperado: " + arquivo);
            }
            return Path.Combine(pasta, arquivo);
        }

        private static void ApagarMalhasDoPedido4X(PecaXCad resposta)
        {
            foreach (MalhaXCad stl in resposta.Malhas)
            {
                try
                {
                    File.Delete(CaminhoDaMalhaDoPedido4X(frmCadastroNovoDispositivo.PastaDasPecas4X(), resposta.Pedido, stl.Arquivo));
                }
                catch (System.Exception ex)
                {
                    ErroHelper.Registrar(ex, "graficoSonda.ApagarMalhasDoPedido4X");
                }
            }
        }

        private void AplicarPecaCad4X(Peca3D.Peca peca, IList<System.Windows.Media.Media3D.MeshGeometry3D> geometrias, string pedido)
        {
            // Só a resposta do último pedido vale; e, depois de aceita, ela
            // zera o pedido para um repetido não entrar de novo.
            if (pedido != mPedidoPeca4X)
            {
                return;
            }
            mPedidoPeca4X = null;
            if (mTempoPeca4X != null)
            {
                mTempoPeca4X.Stop();
            }
            if (peca == null)
            {
                MostrarSemPeca4X(Texto4X("pecaFalhouCad"));
                return;
            }
            if (!CriarVisualizador4X())
            {
                MostrarSemPeca4X(Texto4X("pecaSem3D"));
                return;
            }

            mPecaCad4X = peca;
            mTituloPeca4X = null;
            mVisualizador4X.Mostrar(peca, geometrias, LadoDeForaDasSondas4X(peca));
            mVisualizador4X.Visible = true;
            MostrarBotaoEnquadrar4X(true);
            // Peça nova: os planos ainda não foram calculados nela.
            mPlanosEmDia4X = false;
            PintarPeca4X();
            AtualizarTextos4X();
            if (mRodapeDesgaste4X != null) { mRodapeDesgaste4X.Invalidate(); }
        }

        private bool CriarVisualizador4X()
        {
            if (mVisualizador4X != null)
            {
                return true;
            }
            try
            {
                mVisualizador4X = new VisualizadorPeca3D
                {
                    Name = "visualizadorPeca3D4X",
                    Dock = DockStyle.Fill,
                };
                mVisualizador4X.SondaClicado += (s, e) => ExecutarPasso4X(() => AoClicarSondaNaPeca4X(e.Id), "sondaNaPeca");
                mCorpoPeca4X.Controls.Add(mVisualizador4X);
                return true;
            }
            catch (System.Exception ex)
            {
                // Sem o 3D a peça fica só com o aviso, em vez de a tela
                // inteira cair na abertura.
                ErroHelper.Registrar(ex, "graficoSonda.CriarVisualizador4X");
                mVisualizador4X = null;
                return false;
            }
        }

        // O lado de fora: o contrário de "para dentro" da espessura medida na
        // sonda; sem espessura medida, o normal da sonda.
        private Peca3D.V3 LadoDeForaDasSondas4X(Peca3D.Peca peca)
        {
            Peca3D.SondaPeca sonda = peca.Sonda(mSondaEscolhido4X);
            if (sonda == null || !sonda.Normal.HasValue)
            {
                // When the chosen sonda has no normal, the first sonda that has one is used
                // instead.
                sonda = peca.Sondas.Find(s => s.Normal.HasValue);
            }
            if (sonda == null)
            {
                // With no sonda that has a normal, +Z is used as the outward direction.
                return new Peca3D.V3(0, 0, 1);
            }
            // The outward side points against the measured inward thickness direction. The sonda
            // normal is used only when no thickness could be measured.
            Peca3D.EspessuraPeca espessura = Peca3D.EspessuraPeca.Medir(sonda.Centro, sonda.Normal.Value, peca.MalhasDe(sonda));
            return espessura.Existe ? espessura.ParaDentro * -1 : sonda.Normal.Value;
        }

        /// <summary>V4X_CORES — cada sonda na malha com a cor do nível da sua
        /// linha; sem nível, sem cor.</summary>
        private void PintarPeca4X()
        {
            if (mVisualizador4X == null || mPecaCad4X == null)
            {
                return;
            }
            mVisualizador4X.PintarSondasComCores(id =>
            {
                LinhaSonda4X linha = LinhaDe4X(id);
                return linha == null || linha.Nivel == null ? (Color?)null : linha.Nivel.Cor;
            }, mSondaEscolhido4X);
            MostrarEtiquetas4X(id =>
            {
                LinhaSonda4X linha = LinhaDe4X(id);
                return linha == null || linha.Nivel == null ? (Color?)null : linha.Nivel.Cor;
            });
            // E os planos e os cortes, depois de pintar.
            AtualizarPlanos4X();
            AtualizarCortes4X();
        }

        private void AoClicarSondaNaPeca4X(string id)
        {
            // Only a sonda that has a row in the list is selected and scrolled to. The label and
            // repaint still follow the click on any sonda.
            if (LinhaDe4X(id) != null)
            {
                SelecionarSonda4X(id, true);
                MostrarLinhaDaSonda4X(id);
            }
            mSondaDaEtiqueta4X = id;
            // Records which sonda was chosen when the label was clicked.
            mEscolhidaNoCliqueDaEtiqueta4X = mSondaEscolhido4X;
            PintarPeca4X();
        }

        private List<Peca3D.SondaPeca> SondasSemDispositivo4X()
        {
            return mPecaCad4X == null
                ? new List<Peca3D.SondaPeca>()
                : mPecaCad4X.Sondas.Where(s => LinhaDe4X(s.Id) == null).ToList();
        }

        /// <summary>
        /// Os dois avisos da régua em uma frase só (ou nenhum): sonda da peça
        /// sem linha na tela, e sonda sem desgaste máximo cadastrado.
        /// O segundo aviso só vale depois que a base chegou.
        /// </summary>
        private string AvisoDoRodapeDesgaste4X()
        {
            List<string> avisos = new List<string>();
            List<Peca3D.SondaPeca> sem = SondasSemDispositivo4X();
            // A single sonda is named in the message. Several are reported only by count.
            if (sem.Count == 1)
            {
                avisos.Add(Texto4X("rodapeSemDispositivoUm", sem[0].Nome));
            }
            else if (sem.Count > 1)
            {
                avisos.Add(Texto4X("rodapeSemDispositivoVarios", sem.Count));
            }
            List<LinhaSonda4X> semLimite = mLinhas4X.Where(l => !l.LimiteMm.HasValue).ToList();
            // Before the data arrives every row lacks a limit, so this notice is held back until
            // then.
            if (mDadosCarregados4X && semLimite.Count == 1)
            {
                avisos.Add(Texto4X("rodapeSemLimiteUm", semLimite[0].Nome));
            }
            else if (mDadosCarregados4X && semLimite.Count > 1)
            {
                avisos.Add(Texto4X("rodapeSemLimiteVarios", semLimite.Count));
            }
            // With no notices, the result is the empty string.
            return string.Join(" · ", avisos);
        }

        private void DescartarPeca4X()
        {
            if (mPecaLigada4X)
            {
                // Detaches the static event so the closed form is no longer kept alive or called.
                XCadSessao.PecaPronta -= AoChegarPeca4X;
                mPecaLigada4X = false;
            }
            mPedidoPeca4X = null;
            if (mTempoPeca4X != null)
            {
                mTempoPeca4X.Stop();
                mTempoPeca4X.Dispose();
                mTempoPeca4X = null;
            }
        }

        // A vista da peça é guardada por usuário.
        private static string ChaveVista4X()
        {
            // The user id is formatted with invariant culture so the key is the same under any
            // regional setting.
            return V4X_PREFERENCIA_VISTA + gv.GlobalVariables.idUsuarioLogado.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        // ==============================================================================
        // As vistas da peça: 3D e os cortes A-A e B-B
        // ==============================================================================
        private void AcrescentarVistas4X(CabecalhoCartao4X cabecalho)
        {
            string guardada = Interruptor4X.Ler(ChaveVista4X(), "3d");
            // Any stored value other than "a" or "b" opens the 3D view.
            mVistaPeca4X = guardada == "a" ? VistaPeca4X.CorteA : guardada == "b" ? VistaPeca4X.CorteB : VistaPeca4X.Tres;
            // Acrescentados ao contrário, já que cada um vira a ponta esquerda.
            mAcaoVistaB4X = cabecalho.Acrescentar(NovaAcaoVista4X("B-B", "dicaVistaCorteB", VistaPeca4X.CorteB));
            mAcaoVistaA4X = cabecalho.Acrescentar(NovaAcaoVista4X("A-A", "dicaVistaCorteA", VistaPeca4X.CorteA));
            mAcaoVista3D4X = cabecalho.Acrescentar(NovaAcaoVista4X("3D", "dicaVista3D", VistaPeca4X.Tres));
            AcrescentarMapaCalor4X(cabecalho);
            // V4X_MAXIMIZAR: entra depois de todos os outros.
            AcrescentarMaximizar4X(cabecalho);
        }

        private AcaoCartao4X NovaAcaoVista4X(string texto, string dica, VistaPeca4X vista)
        {
            return new AcaoCartao4X
            {
                Texto = () => texto,
                Dica = () => Texto4X(dica),
                Escolhida = () => mVistaPeca4X == vista,
                // Nasce escondida: AtualizarCortes4X mostra as três quando há peça.
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(() => EscolherVista4X(vista), "vistaPeca"),
            };
        }

        private void EscolherVista4X(VistaPeca4X vista)
        {
            if (mVistaPeca4X == vista)
            {
                return;
            }
            mVistaPeca4X = vista;
            // The choice is saved per user with the same codes read at startup: "a", "b" or "3d".
            Interruptor4X.Gravar(ChaveVista4X(), vista == VistaPeca4X.CorteB ? "b" : vista == VistaPeca4X.CorteA ? "a" : "3d");
            if (mCabecalhoPeca4X != null)
            {
                mCabecalhoPeca4X.Invalidate();
            }
            // The saved analysis is redrawn for the other cut without recalculating.
            if (mCorte4X != null && mAnaliseCortes4X != null)
            {
                MostrarCorteDaVista4X();
            }
            AtualizarCortes4X();
        }

        /// <summary>Os botões das vistas aparecem só com a peça na tela; depois
        /// mostra a vista escolhida, o 3D ou o corte. Roda do lado da tela.</summary>
        private void AtualizarCortes4X()
        {
            if (mAcaoVista3D4X == null || this.IsDisposed)
            {
                return;
            }
            bool comPeca = mVisualizador4X != null && mPecaCad4X != null;
            if (mAcaoVista3D4X.Visivel != comPeca)
            {
                mAcaoVista3D4X.Visivel = comPeca;
                mAcaoVistaA4X.Visivel = comPeca;
                mAcaoVistaB4X.Visivel = comPeca;
                if (mCabecalhoPeca4X != null)
                {
                    mCabecalhoPeca4X.Invalidate();
                }
            }
            // Without a part, the 3D view is always forced even when a cut was chosen, and the cut
            // panel stays hidden.
            if (!comPeca || mVistaPeca4X == VistaPeca4X.Tres)
            {
                MostrarVista3D4X();
                AtualizarMapaCalor4X();
                return;
            }
            // The cut panel is created only the first time a cut view is needed.
            GarantirCorte4X();
            if (!mCorte4X.Visible)
            {
                mCorte4X.Visible = true;
                mCorte4X.BringToFront();
            }
            if (mVisualizador4X.Visible)
            {
                mVisualizador4X.Visible = false;
            }
            // A conta só é refeita quando muda a sonda escolhida ou a peça;
            // passar de uma vista para outra não calcula de novo.
            string id = mSondaEscolhido4X;
            // Switching between A-A and B-B reuses the stored analysis. Only a new sonda or a
            // different part object triggers a new calculation.
            if (!mCortesEmDia4X || !string.Equals(id, mSondaDosCortes4X, System.StringComparison.Ordinal)
                || !object.ReferenceEquals(mPecaCad4X, mPecaDosCortes4X))
            {
                CalcularCortes4X(id);
            }
            AplicarDadosDoCorte4X(id);
            AtualizarMapaCalor4X();
        }

        private void MostrarVista3D4X()
        {
            if (mCorte4X != null && mCorte4X.Visible)
            {
                mCorte4X.Visible = false;
            }
            if (mVisualizador4X != null && mPecaCad4X != null && !mVisualizador4X.Visible)
            {
                mVisualizador4X.Visible = true;
            }
        }

        /// <summary>Esconde a régua e o corte quando a peça sai da tela.</summary>
        private void EsconderCortes4X()
        {
            AtualizarRegua4X(false);
            if (mCorte4X != null)
            {
                mCorte4X.Visible = false;
            }
        }

        private void GarantirCorte4X()
        {
            if (mCorte4X != null)
            {
                return;
            }
            mCorte4X = new CorteEspessura4X(mEstilo4X, mDica4X, TextoDoCorte4X)
            {
                Name = "corteResultados4X",
                Dock = DockStyle.Fill,
                Visible = false,
            };
            // The scale depends on the drawing height, so a resize redraws the cut.
            mCorte4X.Resize += (s, e) => ExecutarPasso4X(MostrarCorteDaVista4X, "corteResize");
            mCorpoPeca4X.Controls.Add(mCorte4X);
        }

        private static string TextoDoCorte4X(string chave)
        {
            return Class.LanguageManager.T("frmCadastroNovoDispositivo_V4X_" + chave);
        }

        /// <summary>A conta do corte, em segundo plano; só a resposta da geração
        /// mais nova chega à tela.</summary>
        private void CalcularCortes4X(string id)
        {
            int geracao = ++mGeracaoCortes4X;
            Peca3D.Peca peca = mPecaCad4X;
            mSondaDosCortes4X = id;
            mPecaDosCortes4X = peca;
            mCortesEmDia4X = true;
            mAnaliseCortes4X = null;
            Peca3D.SondaPeca sonda = string.IsNullOrEmpty(id) || peca == null ? null : peca.Sonda(id);
            // No sonda, or a sonda without a normal, leaves the analysis null. The message then
            // replaces the old walls.
            if (sonda == null || !sonda.Normal.HasValue)
            {
                // Sem dados novos para não mostrar as paredes antigas.
                mCorte4X.MostrarMensagem(Texto4X("corteSemPlano"));
                return;
            }
            mCorte4X.MostrarMensagem(Texto4X("corteCalculando"));
            Task.Run(() =>
            {
                Peca3D.AnaliseDoPonto analise = null;
                try
                {
                    analise = Peca3D.AnaliseDoPonto.Calcular(peca, sonda, ParDePlanos.Sonda);
                }
                catch (System.Exception ex)
                {
                    ErroHelper.Registrar(ex, "graficoSonda.CalcularCortes4X");
                }
                NaTela4X(() =>
                {
                    // A newer calculation makes this reply stale. Only the latest generation
                    // writes the analysis and the drawing.
                    if (geracao != mGeracaoCortes4X || mCorte4X == null)
                    {
                        return;
                    }
                    mAnaliseCortes4X = analise;
                    if (analise == null || analise.Espessura == null || !(analise.Espessura.Valor > 0))
                    {
                        mCorte4X.MostrarMensagem(Texto4X("corteSemEspessura"));
                        return;
                    }
                    MostrarCorteDaVista4X();
                    AplicarDadosDoCorte4X(id);
                });
            });
        }

        private void MostrarCorteDaVista4X()
        {
            AnaliseDoPonto analise = mAnaliseCortes4X;
            // `!(x > 0)` also rejects NaN. Zero, negative or NaN thickness draws nothing.
            if (mCorte4X == null || analise == null || analise.Espessura == null || !(analise.Espessura.Valor > 0))
            {
                return;
            }
            CorteDoPonto corte = mVistaPeca4X == VistaPeca4X.CorteB ? analise.B : analise.A;
            if (corte == null)
            {
                mCorte4X.MostrarMensagem(Texto4X("corteSemEspessura"));
                return;
            }
            double espessura = analise.Espessura.Valor;
            // A espessura ocupa uma fração fixa da altura do desenho.
            double escalaPorMm = (V4X_ESPESSURA_NA_ALTURA * mCorte4X.AlturaDoDesenho) / espessura;
            mCorte4X.Mostrar(corte, espessura, escalaPorMm);
        }

        /// <summary>Os números da régua da sonda escolhida: os do banco e, onde
        /// faltam, a espessura calculada e o limite da linha.</summary>
        private void AplicarDadosDoCorte4X(string id)
        {
            if (mCorte4X == null || string.IsNullOrEmpty(id))
            {
                return;
            }
            LinhaSonda4X linha = LinhaDe4X(id);
            decimal?[] lidas;
            // When thicknesses are not cached, the query is started and empty values are shown for
            // now. The reply calls this method again if the sonda is still chosen.
            if (!mEspessuras4X.TryGetValue(id, out lidas))
            {
                LerEspessuraDaSonda4X(id);
                lidas = new decimal?[3];
            }
            // Sem a nominal do banco, vale a espessura calculada.
            decimal? real = lidas[1];
            if (!real.HasValue && mAnaliseCortes4X != null && mAnaliseCortes4X.Espessura != null
                && mAnaliseCortes4X.Espessura.Valor > 0)
            {
                real = Math.Round((decimal)mAnaliseCortes4X.Espessura.Valor, 2);
            }
            decimal? desgaste = lidas[2];
            // A missing maximum wear in the database falls back to the row's limit, converted from
            // double.
            if (!desgaste.HasValue && linha != null && linha.LimiteMm.HasValue)
            {
                desgaste = (decimal)linha.LimiteMm.Value;
            }
            mCorte4X.MostrarDados(new DadosCotas4X
            {
                Nominal = real,
                Real = lidas[0],
                Desgaste = desgaste,
                PodeEditar = false,
            });
            mCorte4X.Perfil = linha != null && linha.Perfil != null && !linha.Perfil.EhStandard
                ? linha.Perfil : null;
            // O desgaste de agora: a leitura destacada na lista, ou o último
            // valor da linha.
            double? agora = DesgasteDeAgora4X(id, linha);
            // The current wear is shown to one decimal place, so 3.46 becomes 3.5.
            mCorte4X.DesgasteAtual = agora.HasValue ? Math.Round((decimal)agora.Value, 1) : (decimal?)null;
        }

        private double? DesgasteDeAgora4X(string id, LinhaSonda4X linha)
        {
            double desgaste;
            // The highlighted list reading is used only when it is the reading shown in the cut,
            // belongs to this sonda, and has a third cell that parses as an invariant-culture
            // number.
            if (mDestaqueLista4X != null && object.ReferenceEquals(mDestaqueLista4X, mLeituraDoCorte4X)
                && string.Equals(mDestaqueListaSonda4X, id, System.StringComparison.Ordinal)
                && mDestaqueLista4X.Celulas != null && mDestaqueLista4X.Celulas.Length > 2
                && TryLerDoubleInvariant(mDestaqueLista4X.Celulas[2], out desgaste))
            {
                return desgaste;
            }
            // Otherwise the row's last value is used, or null when the sonda has no row.
            return linha == null ? (double?)null : linha.UltimoValor;
        }

        /// <summary>Pergunta ao banco, uma vez por sonda, as espessuras gravadas;
        /// falta do banco deixa os três valores vazios.</summary>
        private void LerEspessuraDaSonda4X(string id)
        {
            // HashSet.Add returns false for a sonda already queued. This keeps it to one database
            // query per sonda, even while the first is still running.
            if (!mEspessurasPedidas4X.Add(id))
            {
                return;
            }
            int empresa = _filtroIdEmpresa;
            Task.Run(() => ConsultarEspessura4X(id, empresa)).ContinueWith(t =>
            {
                // A faulted or cancelled query gives three empty values. The sonda is still marked
                // as done, so it is never asked again.
                decimal?[] lido = t.Status == TaskStatus.RanToCompletion ? t.Result : new decimal?[3];
                NaTela4X(() =>
                {
                    mEspessuras4X[id] = lido;
                    if (mVistaPeca4X != VistaPeca4X.Tres && string.Equals(id, mSondaEscolhido4X, System.StringComparison.Ordinal))
                    {
                        AplicarDadosDoCorte4X(id);
                    }
                    AtualizarMapaCalor4X();
                });
            });
        }

        // O último registro da sonda na empresa: espessura máxima, nominal e
        // desgaste máximo, nessa ordem.
        private static decimal?[] ConsultarEspessura4X(string id, int empresa)
        {
            decimal?[] lido = new decimal?[3];
            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                const string sql = @"
                    SELECT rd_espessura_maxima_mm, rd_espessura_nominal_mm, rd_desgaste_maximo_mm
                      FROM registro_dispositivo
                     WHERE rd_excluir = false AND rd_id_sonda = @sonda AND (@empresa > 0 AND rd_id_empresa = @empresa)
                     ORDER BY rd_id_registro_dispositivo DESC
                     LIMIT 1";
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conexao.getConexionPostgreSQL()))
                {
                    cmd.Parameters.AddWithValue("@sonda", id);
                    cmd.Parameters.AddWithValue("@empresa", empresa);
                    using (NpgsqlDataReader leitor = cmd.ExecuteReader())
                    {
                        if (leitor.Read())
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                // Columns 0, 1 and 2 map to maximum, nominal and maximum wear. A
                                // NULL column stays null.
                                lido[i] = leitor.IsDBNull(i)
                                    ? (decimal?)null
                                    : Convert.ToDecimal(leitor.GetValue(i), CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any database failure is logged and returns the array as filled so far, often all
                // null.
                ErroHelper.Registrar(ex, "graficoSonda.ConsultarEspessura4X");
            }
            finally
            {
                if (conexao != null)
                {
                    conexao.closeConexionPostgreSQL();
                }
            }
            return lido;
        }

        private static string ChaveUsuarioCalor4X(string prefixo)
        {
            return prefixo + gv.GlobalVariables.idUsuarioLogado.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
