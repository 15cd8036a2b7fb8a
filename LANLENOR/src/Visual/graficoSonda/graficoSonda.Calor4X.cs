namespace LANLENOR.Visual.graficoSonda
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using LANLENOR.Class;
    using Peca3D;

    // O cartão da peça: mapa de calor (desligado, misto pelo limite, misto em mm ou só a
    // escolhida), a régua da escala, as esferas das sondas, a etiqueta do ponto sob o mouse,
    // o quadro maximizado e os ícones dos botões de etiquetas e de planos.
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        private static string ChaveDoUsuario4X(string preferencia)
        {
            // One stored value per logged-in user. The invariant culture keeps the key the same
            // under any locale.
            return preferencia + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        private void AcrescentarMapaCalor4X(CabecalhoCartao4X cabecalho)
        {
            string modo = Interruptor4X.Ler(ChaveDoUsuario4X(V4X_PREFERENCIA_CALOR), "desligado");
            // Any unknown stored value falls back to off.
            mModoCalor4X = modo == "limite" ? ModoCalor4X.MistoLimite : modo == "mm" ? ModoCalor4X.MistoMm
                : modo == "individual" ? ModoCalor4X.Individual : ModoCalor4X.Desligado;
            mEsferasVisiveis4X = Interruptor4X.Ler(ChaveDoUsuario4X(V4X_PREFERENCIA_ESFERAS), "sim") == "sim";
            mEtiquetaPontoLigada4X = Interruptor4X.Ler(ChaveDoUsuario4X(V4X_PREFERENCIA_ETIQUETA_PONTO), "sim") == "sim";
            // A régua: "fx;fy;minimizada", as frações da posição no quadro.
            string[] regua = Interruptor4X.Ler(ChaveDoUsuario4X(V4X_PREFERENCIA_REGUA), "1;1;nao").Split(';');
            // A value without three parts keeps the current fields. With three parts, a number
            // that fails to parse sets that fraction to 0, because TryParse writes 0 on failure.
            if (regua.Length == 3)
            {
                double.TryParse(regua[0], NumberStyles.Float, CultureInfo.InvariantCulture, out mReguaFx4X);
                double.TryParse(regua[1], NumberStyles.Float, CultureInfo.InvariantCulture, out mReguaFy4X);
                mReguaMinimizada4X = regua[2] == "sim";
            }
            mIconeCalor4X = mEstilo4X.Icone("termometro", 16, Tema4X.Acento, Estilo4X.AcentoClaro);
            mIconeCalorCinza4X = mEstilo4X.Icone("termometro", 16, Tema4X.Texto2, Tema4X.Janela);
            mIconeEsfera4X = mEstilo4X.Icone("esfera", 16, Tema4X.Texto2, Tema4X.Janela);
            mIconeEsferaOculta4X = mEstilo4X.Icone("esfera-oculta", 16, Tema4X.Texto2, Tema4X.Janela);
            mIconeEtiquetaPonto4X = mEstilo4X.Icone("etiqueta-ponto", 16, Tema4X.Acento, Estilo4X.AcentoClaro);
            mIconeEtiquetaPontoCinza4X = mEstilo4X.Icone("etiqueta-ponto", 16, Tema4X.Texto2, Tema4X.Janela);
            // Hidden until a part is shown. AtualizarMapaCalor4X sets their visibility.
            mAcaoEtiquetaPonto4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Dica = () => Texto4X(mEtiquetaPontoLigada4X ? "dicaEsconderEtiquetaPonto" : "dicaEtiquetaPonto"),
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(AlternarEtiquetaPonto4X, "etiquetaPonto")
            });
            mAcaoEsferas4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Dica = () => Texto4X(mEsferasVisiveis4X ? "dicaEsconderEsferas" : "dicaMostrarEsferas"),
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(AlternarEsferas4X, "esferas")
            });
            mAcaoCalor4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Dica = () => Texto4X("dicaMapaCalor"),
                Seta = SentidoSeta4X.Baixo,
                Visivel = false,
                Clique = (s, e) => ExecutarPasso4X(AbrirMenuCalor4X, "menuCalor")
            });
            mMenuCalor4X = mEstilo4X.Guardar(new ContextMenuStrip());
            mListaCalor4X = mEstilo4X.Guardar(new MenuLista4X(mMenuCalor4X, mEstilo4X.Escala));
            AplicarAparenciaCalor4X();
        }

        private void AcrescentarMaximizar4X(CabecalhoCartao4X cabecalho)
        {
            mIconeMaximizar4X = mEstilo4X.Icone("maximizar-quadro", 16, Tema4X.Texto2, Tema4X.Janela);
            mIconeRestaurar4X = mEstilo4X.Icone("restaurar-quadro", 16, Tema4X.Texto2, Tema4X.Janela);
            mAcaoMaximizar4X = cabecalho.Acrescentar(new AcaoCartao4X
            {
                Icone = mIconeMaximizar4X,
                Dica = () => Texto4X(mQuadroMaximizado4X ? "dicaRestaurarQuadro" : "dicaMaximizarQuadro"),
                Clique = (s, e) => ExecutarPasso4X(AlternarMaximizar4X, "maximizar")
            });
        }

        private void AbrirMenuCalor4X()
        {
            // Rebuilt on every open, so the counts and the checked mode match the current lines.
            mMenuCalor4X.Items.Clear();
            AcrescentarModoCalor4X("calorDesligado", ModoCalor4X.Desligado);
            AcrescentarModoCalor4X("calorMistoLimite", ModoCalor4X.MistoLimite);
            AcrescentarModoCalor4X("calorMistoMm", ModoCalor4X.MistoMm);
            AcrescentarModoCalor4X("calorIndividual", ModoCalor4X.Individual);
            Rectangle area = mAcaoCalor4X.Area;
            mMenuCalor4X.Show(mCabecalhoPeca4X, new Point(area.Left, area.Bottom));
        }

        // A contagem de cada modo: quantas sondas da peça entram no mapa.
        private void AcrescentarModoCalor4X(string texto, ModoCalor4X modo)
        {
            // Off always shows 0 without computing points.
            int quantas = modo == ModoCalor4X.Desligado ? 0 : PontosCalor4X(modo).Count;
            mListaCalor4X.Acrescentar(Texto4X(texto), "termometro", quantas, mModoCalor4X == modo,
                (s, e) => ExecutarPasso4X(() => EscolherModoCalor4X(modo), "modoCalor"));
        }

        private void EscolherModoCalor4X(ModoCalor4X modo)
        {
            mModoCalor4X = modo;
            Interruptor4X.Gravar(ChaveDoUsuario4X(V4X_PREFERENCIA_CALOR), modo == ModoCalor4X.MistoLimite ? "limite"
                : modo == ModoCalor4X.MistoMm ? "mm" : modo == ModoCalor4X.Individual ? "individual" : "desligado");
            AtualizarMapaCalor4X();
        }

        private void AlternarEsferas4X()
        {
            mEsferasVisiveis4X = !mEsferasVisiveis4X;
            Interruptor4X.Gravar(ChaveDoUsuario4X(V4X_PREFERENCIA_ESFERAS), mEsferasVisiveis4X ? "sim" : "nao");
            AtualizarMapaCalor4X();
        }

        private void AlternarEtiquetaPonto4X()
        {
            mEtiquetaPontoLigada4X = !mEtiquetaPontoLigada4X;
            Interruptor4X.Gravar(ChaveDoUsuario4X(V4X_PREFERENCIA_ETIQUETA_PONTO), mEtiquetaPontoLigada4X ? "sim" : "nao");
            if (!mEtiquetaPontoLigada4X) EsconderEtiquetaPonto4X();
            AtualizarMapaCalor4X();
        }

        private void GravarRegua4X()
        {
            // Invariant culture, so the '.' and ';' read back in AcrescentarMapaCalor4X. "0.###"
            // keeps up to three decimals.
            Interruptor4X.Gravar(ChaveDoUsuario4X(V4X_PREFERENCIA_REGUA),
                mReguaFx4X.ToString("0.###", CultureInfo.InvariantCulture) + ";"
                + mReguaFy4X.ToString("0.###", CultureInfo.InvariantCulture) + ";" + (mReguaMinimizada4X ? "sim" : "nao"));
        }

        // Cada sonda da peça com linha na tela e valor: a fração do limite (ou da maior
        // espessura, no misto em mm). Só a escolhida no modo individual.
        private List<PontoDeCalor> PontosCalor4X(ModoCalor4X modo)
        {
            List<PontoDeCalor> pontos = new List<PontoDeCalor>();
            if (mPecaCad4X == null || modo == ModoCalor4X.Desligado) return pontos;
            // Computed once per call. In mm the fraction is the last value over the largest
            // thickness, so 3 mm over 12 mm gives 0.25. Otherwise 75% gives 0.75.
            double? maior = modo == ModoCalor4X.MistoMm ? MaiorEspessuraCalor4X() : null;
            foreach (SondaPeca sonda in mPecaCad4X.Sondas)
            {
                LinhaSonda4X linha = LinhaDe4X(sonda.Id);
                if (linha == null) continue;
                if (modo == ModoCalor4X.Individual && !string.Equals(sonda.Id, mSondaEscolhido4X, StringComparison.Ordinal)) continue;
                double? fracao = modo == ModoCalor4X.MistoMm
                    ? (linha.UltimoValor.HasValue && maior.HasValue ? linha.UltimoValor / maior : null)
                    : linha.Percentual / 100d;
                if (fracao.HasValue) pontos.Add(new PontoDeCalor(sonda.Centro, fracao.Value));
            }
            return pontos;
        }

        // A maior espessura entre as sondas da peça que estão na tela: a máxima gravada, a
        // nominal ou a do CAD. As que faltam são pedidas ao banco, e a resposta refaz o mapa.
        private double? MaiorEspessuraCalor4X()
        {
            double? maior = null;
            if (mPecaCad4X == null) return null;
            foreach (SondaPeca sonda in mPecaCad4X.Sondas)
            {
                if (LinhaDe4X(sonda.Id) == null) continue;
                decimal?[] lidas;
                if (!mEspessuras4X.TryGetValue(sonda.Id, out lidas))
                {
                    LerEspessuraDaSonda4X(sonda.Id);
                    // Until the answer arrives, a missing entry counts as empty, so the CAD
                    // thickness is used.
                    lidas = new decimal?[3];
                }
                double? espessura = lidas[0].HasValue ? (double)lidas[0].Value : lidas[1].HasValue ? (double)lidas[1].Value : sonda.EspessuraCad;
                // Null or non-positive thicknesses never become the maximum, because lifted
                // comparisons with null are false.
                if (espessura > 0 && (!maior.HasValue || espessura > maior)) maior = espessura;
            }
            return maior;
        }

        private void AtualizarMapaCalor4X()
        {
            bool comPeca = mVisualizador4X != null && mPecaCad4X != null;
            if (mAcaoCalor4X != null && mAcaoCalor4X.Visivel != comPeca)
            {
                mAcaoCalor4X.Visivel = comPeca;
                mAcaoEsferas4X.Visivel = comPeca;
                mAcaoEtiquetaPonto4X.Visivel = comPeca;
            }
            if (!comPeca)
            {
                AtualizarRegua4X(false);
                AplicarAparenciaCalor4X();
                return;
            }
            // Subscribes once per viewer instance. A new viewer gets its own handler, and the same
            // one is not subscribed twice.
            if (!ReferenceEquals(mVisualizadorDoEsc4X, mVisualizador4X))
            {
                mVisualizadorDoEsc4X = mVisualizador4X;
                mVisualizador4X.TeclaEsc += (s, e) => ExecutarPasso4X(() => { if (mQuadroMaximizado4X) AlternarMaximizar4X(); }, "escNaPeca");
            }
            if (!ReferenceEquals(mVisualizadorDoMouse4X, mVisualizador4X))
            {
                mVisualizadorDoMouse4X = mVisualizador4X;
                mVisualizador4X.MouseNaPeca += (s, e) => ExecutarPasso4X(() => AoMoverNaPeca4X(e), "mouseNaPeca");
            }
            mVisualizador4X.EsferasVisiveis = mEsferasVisiveis4X;
            if (mModoCalor4X == ModoCalor4X.Desligado)
            {
                mPontosCalor4X = new List<PontoDeCalor>();
                mSondaDoCalor4X = null;
                mVisualizador4X.TirarMapaDeCalor();
            }
            else
            {
                mPontosCalor4X = PontosCalor4X(mModoCalor4X);
                mSondaDoCalor4X = mModoCalor4X == ModoCalor4X.Individual ? mSondaEscolhido4X : null;
                mVisualizador4X.MostrarMapaDeCalor(mPontosCalor4X);
            }
            // Mouse notices are asked for only when the label is on and the map has points.
            mVisualizador4X.AvisarMouseNaPeca = mEtiquetaPontoLigada4X && mPontosCalor4X.Count > 0;
            if (!mVisualizador4X.AvisarMouseNaPeca) EsconderEtiquetaPonto4X();
            // The ruler shows only with the map on and the viewer visible.
            AtualizarRegua4X(mModoCalor4X != ModoCalor4X.Desligado && mVisualizador4X.Visible);
            AplicarAparenciaCalor4X();
        }

        private void AplicarAparenciaCalor4X()
        {
            if (mAcaoCalor4X != null)
            {
                mAcaoCalor4X.Icone = mModoCalor4X == ModoCalor4X.Desligado ? mIconeCalorCinza4X : mIconeCalor4X;
                mAcaoEsferas4X.Icone = mEsferasVisiveis4X ? mIconeEsfera4X : mIconeEsferaOculta4X;
                mAcaoEtiquetaPonto4X.Icone = mEtiquetaPontoLigada4X ? mIconeEtiquetaPonto4X : mIconeEtiquetaPontoCinza4X;
                // The label button works only while the map is on.
                mAcaoEtiquetaPonto4X.Ligada = mModoCalor4X != ModoCalor4X.Desligado;
            }
            if (mAcaoMaximizar4X != null) mAcaoMaximizar4X.Icone = mQuadroMaximizado4X ? mIconeRestaurar4X : mIconeMaximizar4X;
            if (mCabecalhoPeca4X != null) mCabecalhoPeca4X.Invalidate();
        }

        // A etiqueta do ponto: o valor e o nome da sonda que pinta o ponto sob o mouse (a de
        // maior peso, como no mapa).
        private void AoMoverNaPeca4X(MouseNaPecaEventArgs e)
        {
            PontoDeCalor melhor = null;
            // Starts at 0, so a sonda with zero weight never wins. With no winner the label is
            // hidden.
            double peso = 0;
            if (e.NaPeca && mVisualizador4X != null)
            {
                foreach (PontoDeCalor ponto in mPontosCalor4X)
                {
                    double p = mVisualizador4X.PesoNoPonto(e.Ponto, ponto.Centro);
                    if (p > peso) { peso = p; melhor = ponto; }
                }
            }
            // Matched by centre. If two sondas share a centre, the first one in the list is used.
            SondaPeca sonda = melhor == null ? null : mPecaCad4X.Sondas.Find(s => s.Centro.Equals(melhor.Centro));
            if (sonda == null)
            {
                EsconderEtiquetaPonto4X();
                return;
            }
            if (mEtiquetaPonto4X == null)
            {
                // Created on first use and then reused.
                mEtiquetaPonto4X = new EtiquetaPonto4X(mEstilo4X) { Name = "etiquetaPonto4X" };
                mCorpoPeca4X.Controls.Add(mEtiquetaPonto4X);
            }
            // Viewer coordinates go through the screen to the body that hosts the label.
            Point local = mCorpoPeca4X.PointToClient(mVisualizador4X.PointToScreen(e.NaTela));
            mEtiquetaPonto4X.Mostrar(ValorDoCalor4X(sonda.Id), NomeDaSonda4X(sonda.Id), VisualizadorPeca3D.CorDaEscala(melhor.Fracao), local);
        }

        private void EsconderEtiquetaPonto4X()
        {
            if (mEtiquetaPonto4X != null && mEtiquetaPonto4X.Visible) mEtiquetaPonto4X.Visible = false;
        }

        // O valor que o mapa mostra para a sonda: % do limite, ou o desgaste em mm no misto em mm.
        private string ValorDoCalor4X(string idSonda)
        {
            LinhaSonda4X linha = LinhaDe4X(idSonda);
            if (linha == null) return null;
            if (mModoCalor4X == ModoCalor4X.MistoMm)
                return linha.UltimoValor.HasValue ? linha.UltimoValor.Value.ToString("0.00", CultureInfo.CurrentCulture) + " mm" : null;
            return linha.Percentual.HasValue ? linha.Percentual.Value.ToString("0", CultureInfo.CurrentCulture) + "%" : null;
        }

        // Com o mapa ligado, a etiqueta da sonda na peça leva também o valor do mapa.
        private string AcrescentarCalorNaEtiqueta4X(string idSonda, string entrada)
        {
            bool noMapa = mModoCalor4X != ModoCalor4X.Desligado
                && (mModoCalor4X != ModoCalor4X.Individual || string.Equals(idSonda, mSondaDoCalor4X, StringComparison.Ordinal));
            string valor = noMapa ? ValorDoCalor4X(idSonda) : null;
            if (string.IsNullOrEmpty(valor)) return entrada;
            return string.IsNullOrEmpty(entrada) ? valor : entrada + " · " + valor;
        }

        private void AtualizarBotoesEtiquetas4X()
        {
            if (mAcaoEtiquetasTodas4X == null) return;
            // Icon slots: 0 and 1 for "Todas" off and on, 2 and 3 for the chosen sonda off and on.
            mAcaoEtiquetasTodas4X.Icone = mIconesEtiquetas4X[mEtiquetasTodas4X ? 1 : 0];
            mAcaoEtiquetaEscolhida4X.Icone = mIconesEtiquetas4X[!mEtiquetasTodas4X && mEtiquetaEscolhida4X ? 3 : 2];
            // Com "Todas" ligada, a escolhida não se alterna.
            mAcaoEtiquetaEscolhida4X.Ligada = !mEtiquetasTodas4X;
            if (mCabecalhoPeca4X != null) mCabecalhoPeca4X.Invalidate();
        }

        private void AtualizarBotaoPlanos4X()
        {
            if (mAcaoPlanos4X == null) return;
            mAcaoPlanos4X.Icone = mIconesPlanos4X[mPlanos4X ? 1 : 0];
            if (mCabecalhoPeca4X != null) mCabecalhoPeca4X.Invalidate();
        }
    }
}
