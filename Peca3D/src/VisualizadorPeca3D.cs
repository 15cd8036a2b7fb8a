using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using HelixToolkit.Wpf;
using CamadaForms = System.Windows.Forms;
using MV3 = System.Windows.Media.Media3D.Vector3D;

namespace Peca3D
{
    /// <summary>
    /// Desenha a peça em 3D com os pontos onde foi sondada, girando com o mouse.
    /// </summary>
    public sealed class VisualizadorPeca3D : CamadaForms.UserControl
    {
        // ----------------------------------------------------------------- estado

        private Peca mPeca;
        private readonly CamadaForms.Integration.ElementHost mHost;
        private readonly HelixViewport3D mVista;
        private readonly ModelVisual3D mPecaVisual = new ModelVisual3D();
        private readonly ModelVisual3D mSondasVisual = new ModelVisual3D();
        private readonly ModelVisual3D mCortesVisual = new ModelVisual3D();
        private readonly Dictionary<string, SphereVisual3D> mEsferas = new Dictionary<string, SphereVisual3D>(StringComparer.Ordinal);
        private readonly List<BillboardTextVisual3D> mLetras = new List<BillboardTextVisual3D>();
        private double mTamanho = 1;
        private V3 mCima = new V3(0, 0, 1);
        private bool mUsuarioMexeu;
        private bool mEnquadrarQuandoAparecer;
        private readonly DirectionalLight mLuzDaCamera = new DirectionalLight(Color.FromRgb(134, 134, 138), new MV3(0, 1, 0));
        private readonly ModelVisual3D mNomesVisual = new ModelVisual3D();
        private bool mEsferasVisiveis = true;
        private System.Windows.Point mAoApertar;
        private bool mApertado;

        public event EventHandler<SondaClicadoEventArgs> SondaClicado;

        // FOLGA_DO_PLANO   distância do plano de corte até o limite da peça, em partes do
        //                  tamanho.
        // RAIO_MINIMO_RELATIVO  sonda nunca aparece menor que isto. O raio real pode ser
        //                       centésimo de milímetro e a esfera sumia do tamanho.
        // CLIQUE_PX        arrastou mais que isto e não foi clique, foi girar.
        // ALCANCE_PX       distância do clique até a esfera, em pixels.
        // FOLGA_DO_QUADRO  a distância da câmera ao enquadrar é multiplicada por isto.
        private const double FOLGA_DO_PLANO = 0.06;
        private const double RAIO_MINIMO_RELATIVO = 0.016;
        private const double CLIQUE_PX = 4;
        private const double ALCANCE_PX = 9;
        private const double FOLGA_DO_QUADRO = 1.22;

        // ----------------------------------------------------------------- montar

        private static readonly Color COR_PECA = Color.FromRgb(185, 192, 203);
        private static readonly Color COR_ESCOLHIDO = Color.FromRgb(91, 63, 217);
        private static readonly Color COR_CADASTRADO = Color.FromRgb(31, 157, 99);
        private static readonly Color COR_SEM_REGISTRO = Color.FromRgb(107, 118, 136);
        private static readonly Color COR_CORTE_A = Color.FromRgb(91, 63, 217);
        private static readonly Color COR_CORTE_B = Color.FromRgb(30, 111, 217);

        public VisualizadorPeca3D()
        {
            mVista = new HelixViewport3D();
            mVista.Background = new LinearGradientBrush(Colors.White, Color.FromRgb(247, 249, 252), 90);
            mVista.ShowViewCube = false;
            mVista.ShowCoordinateSystem = true;        // eixos no canto
            mVista.CoordinateSystemWidth = 64;
            mVista.CoordinateSystemHeight = 64;
            mVista.CoordinateSystemHorizontalPosition = System.Windows.HorizontalAlignment.Left;
            mVista.CoordinateSystemVerticalPosition = System.Windows.VerticalAlignment.Bottom;
            mVista.CoordinateSystemLabelForeground = new SolidColorBrush(Color.FromRgb(26, 31, 43));
            mVista.ShowCameraInfo = false;
            mVista.ShowFrameRate = false;
            mVista.ShowTriangleCountInfo = false;
            mVista.IsHeadLightEnabled = false;
            mVista.ZoomExtentsWhenLoaded = false;
            mVista.ZoomAroundMouseDownPoint = true;   // o zoom vai para onde o mouse está
            mVista.RotateAroundMouseDownPoint = false;
            mVista.ModelUpDirection = new MV3(0, 0, 1); // a peça tem o Z em cima
            mVista.CameraRotationMode = CameraRotationMode.Turntable;   // gira em volta do eixo de cima

            // Inércia ligada: o giro continua um instante depois de soltar. Giro sem fim
            // fica desligado.
            mVista.InfiniteSpin = false;
            mVista.IsInertiaEnabled = true;

            // Giro pelo botão esquerdo; arrasto pelo direito ou pelo do meio.
            mVista.RotateGesture = new MouseGesture(MouseAction.LeftClick);
            mVista.PanGesture = new MouseGesture(MouseAction.RightClick);
            mVista.PanGesture2 = new MouseGesture(MouseAction.MiddleClick);
            // Sem zoom por arrasto, só roda do mouse.
            mVista.ZoomGesture = null;
            mVista.ResetCameraGesture = null;
            mVista.Focusable = true;
            mVista.Children.Add(new ModelVisual3D { Content = new AmbientLight(Color.FromRgb(110, 110, 114)) });
            mVista.Children.Add(new ModelVisual3D { Content = new DirectionalLight(Color.FromRgb(72, 72, 76), new MV3(-0.4, 0.5, -1)) });
            mVista.Children.Add(mPecaVisual);
            mVista.Children.Add(mSondasVisual);
            mVista.Children.Add(mCortesVisual);
            mVista.Lights.Children.Add(mLuzDaCamera);
            mVista.CameraChanged += (s, e) => { AcompanharCamera(); };

            mVista.PreviewMouseLeftButtonDown += AoApertar;
            mVista.PreviewMouseLeftButtonUp += AoSoltar;
            mVista.MouseMove += AoMover;
            mVista.PreviewMouseWheel += (s, e) => mUsuarioMexeu = true;
            mVista.PreviewMouseRightButtonDown += (s, e) => mUsuarioMexeu = true;
            // The view is reframed on resize only until the user rotates, pans or zooms. After
            // that, the camera is kept as it is.
            mVista.SizeChanged += (s, e) => { if (!mUsuarioMexeu) Enquadrar(); };

            mHost = new CamadaForms.Integration.ElementHost();
            mHost.Dock = CamadaForms.DockStyle.Fill;
            mHost.BackColor = System.Drawing.Color.White;
            mHost.Child = mVista;
            Controls.Add(mHost);
            BackColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// Converte a malha do STL em geometria do Helix. A normal de cada triângulo é
        /// calculada dos seus três vértices.
        /// </summary>
        public static MeshGeometry3D Preparar(MalhaStl malha)
        {
            int n = malha.Triangulos.Length;
            Point3DCollection vertices = new Point3DCollection(n);
            Vector3DCollection normais = new Vector3DCollection(n);
            // Triangulos holds three vertex indexes per triangle.
            for (int i = 0; i < n; i += 3)
            {
                V3 a = malha.Vertice(malha.Triangulos[i]);
                V3 b = malha.Vertice(malha.Triangulos[i + 1]);
                V3 c = malha.Vertice(malha.Triangulos[i + 2]);
                // This is a flat normal from the winding a→b→c. Each vertex is emitted separately
                // with no TriangleIndices, so every triangle keeps its own normal and the edges
                // stay sharp.
                V3 normal = V3.Vetorial(b - a, c - a).Unitario();
                MV3 normalWpf = new MV3(normal.X, normal.Y, normal.Z);
                vertices.Add(new Point3D(a.X, a.Y, a.Z));
                vertices.Add(new Point3D(b.X, b.Y, b.Z));
                vertices.Add(new Point3D(c.X, c.Y, c.Z));
                normais.Add(normalWpf);
                normais.Add(normalWpf);
                normais.Add(normalWpf);
            }
            MeshGeometry3D resultado = new MeshGeometry3D { Positions = vertices, Normals = normais };
            // Frozen geometry can be shared between models, and it can be reused by MalhaComCalor
            // without copying.
            resultado.Freeze();
            return resultado;
        }

        /// <summary>
        /// Monta a cena. Cada geometria já vem de Preparar; separado assim, mostrar uma
        /// face a mais não recria as que já existiam.
        /// </summary>
        public void Mostrar(Peca peca, IList<MeshGeometry3D> geometrias, V3 cima)
        {
            mPeca = peca;
            // The up vector is snapped to the closest signed axis. Both LadoMaior and the labels
            // rely on it being exactly an axis.
            mCima = EixoMaisPerto(cima);
            mVista.ModelUpDirection = new MV3(mCima.X, mCima.Y, mCima.Z);
            V3 lados = peca.Maximo - peca.Minimo;
            // The largest side, with a floor of 1 that also covers a flat part. Sides of 0.5, 0.3
            // and 0 give a size of 1, which keeps minimum radii, margins and camera distances
            // above zero.
            mTamanho = Math.Max(Math.Max(lados.X, lados.Y), Math.Max(lados.Z, 1));

            Model3DGroup grupo = new Model3DGroup();
            Material material = MaterialDaPeca();
            foreach (MeshGeometry3D geometria in geometrias)
                grupo.Children.Add(new GeometryModel3D(geometria, material) { BackMaterial = material });
            grupo.Freeze();
            mPecaVisual.Content = grupo;

            MontarSondas();
            mCortesVisual.Children.Clear();
            VistaInicial();
        }

        public void Limpar()
        {
            mPeca = null;
            mPecaVisual.Content = null;
            mSondasVisual.Children.Clear();
            mCortesVisual.Children.Clear();
            // Only the scene is released here. The cached heat groups are dropped later, when
            // MostrarMapaDeCalor finds a different content.
            mEsferas.Clear();
        }

        private static Material MaterialDaPeca()
        {
            MaterialGroup grupo = new MaterialGroup
            {
                Children =
                {
                    new DiffuseMaterial(new SolidColorBrush(COR_PECA)),
                    new SpecularMaterial(new SolidColorBrush(Color.FromRgb(48, 48, 52)), 26),
                },
            };
            grupo.Freeze();
            return grupo;
        }

        private void MontarSondas()
        {
            mSondasVisual.Children.Clear();
            mEsferas.Clear();
            foreach (SondaPeca sonda in mPeca.Sondas)
            {
                SphereVisual3D esfera = new SphereVisual3D();
                esfera.Center = new Point3D(sonda.Centro.X, sonda.Centro.Y, sonda.Centro.Z);
                // The radius has a floor of 1.6% of the part size. On a part of size 200, any
                // sonda is drawn with a radius of at least 3.2.
                esfera.Radius = Math.Max(sonda.Raio, mTamanho * RAIO_MINIMO_RELATIVO);
                esfera.ThetaDiv = 28;
                esfera.PhiDiv = 14;
                // Emissiva além da difusa, esfera nenhuma cai no escuro.
                esfera.Material = MaterialDaSonda(COR_SEM_REGISTRO);
                mSondasVisual.Children.Add(esfera);
                mEsferas[sonda.Id] = esfera;
            }
        }

        /// <summary>
        /// Roxo para a sonda escolhida, verde para a cadastrada, cinza para o resto; a
        /// escolhida aparece maior. Reaproveita as esferas que já existem, sem desenhar a
        /// geometria de novo.
        /// </summary>
        public void PintarSondas(Func<string, EstadoDaSonda> estado)
        {
            foreach (KeyValuePair<string, SphereVisual3D> par in mEsferas)
            {
                EstadoDaSonda e = estado(par.Key);
                par.Value.Material = MaterialDaSonda(
                    e == EstadoDaSonda.Escolhido ? COR_ESCOLHIDO :
                    e == EstadoDaSonda.Cadastrado ? COR_CADASTRADO : COR_SEM_REGISTRO);
                // The radius is recomputed from the sonda rather than read back from the sphere,
                // because that value may already be enlarged from a previous selection.
                double raio = Math.Max(mPeca.Sonda(par.Key).Raio, mTamanho * RAIO_MINIMO_RELATIVO);
                par.Value.Radius = e == EstadoDaSonda.Escolhido ? raio * 1.25 : raio;
            }
        }

        /// <summary>
        /// Pinta cada ponto na cor dada para ele, não na do estado; ponto sem cor fica
        /// cinza. O ponto escolhido aparece maior.
        /// </summary>
        public void PintarSondasComCores(Func<string, System.Drawing.Color?> cor, string escolhido)
        {
            // Without a part, mEsferas is usually empty, and Sonda lookups would have nothing to
            // search.
            if (mPeca == null) return;
            foreach (KeyValuePair<string, SphereVisual3D> par in mEsferas)
            {
                par.Value.Material = MaterialDaSonda(CorWpf(cor(par.Key)));
                double raio = Math.Max(mPeca.Sonda(par.Key).Raio, mTamanho * RAIO_MINIMO_RELATIVO);
                par.Value.Radius = string.Equals(par.Key, escolhido, StringComparison.Ordinal) ? raio * 1.35 : raio;
            }
        }

        /// <summary>
        /// Escreve o nome de cada ponto em cima da esfera, com uma faixa na cor do ponto
        /// à esquerda do nome. Sem cor a faixa é cinza.
        /// </summary>
        public void MostrarNomes(Func<string, System.Drawing.Color?> cor, Func<string, string> extra)
        {
            LimparNomes();
            if (mPeca == null) return;
            // The labels visual is only added to the scene the first time names are shown.
            if (!mVista.Children.Contains(mNomesVisual))
                mVista.Children.Add(mNomesVisual);
            foreach (SondaPeca sonda in mPeca.Sondas)
            {
                string registro = extra == null ? null : extra(sonda.Id);
                double raio = Math.Max(sonda.Raio, mTamanho * RAIO_MINIMO_RELATIVO);
                // Each label sits 1.6 radii above the sphere centre along the up axis, so it
                // clears the sphere even when it is enlarged by 1.35.
                V3 posicao = sonda.Centro + mCima * (raio * 1.6);

                BillboardTextVisual3D texto = new BillboardTextVisual3D();
                texto.Text = string.IsNullOrEmpty(registro) ? sonda.Nome : sonda.Nome + "  " + registro;
                texto.Position = new Point3D(posicao.X, posicao.Y, posicao.Z);
                texto.Foreground = new SolidColorBrush(Color.FromRgb(26, 31, 43));
                texto.Background = Brushes.White;
                texto.BorderBrush = new SolidColorBrush(CorWpf(cor == null ? null : cor(sonda.Id)));
                texto.BorderThickness = new Thickness(3, 0, 0, 0);
                texto.Padding = new Thickness(6, 2, 6, 2);
                texto.FontFamily = new FontFamily("Segoe UI");
                texto.FontSize = 12;
                texto.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                texto.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                mNomesVisual.Children.Add(texto);
            }
        }

        public void LimparNomes()
        {
            mNomesVisual.Children.Clear();
        }

        /// <summary>Como MostrarNomes, deixando só os nomes dos pontos que o filtro aceita.</summary>
        public void MostrarNomes(Func<string, System.Drawing.Color?> cor, Func<string, string> extra, Func<string, bool> mostrar)
        {
            MostrarNomes(cor, extra);
            // This filter removes labels by index. That only lines up when MostrarNomes made
            // exactly one label per sonda, in the order of Sondas, and the count check confirms
            // it. The loop runs backwards so removals do not shift the indexes still to come.
            if (mostrar == null || mPeca == null || mNomesVisual.Children.Count != mPeca.Sondas.Count) return;
            for (int i = mPeca.Sondas.Count - 1; i >= 0; i--)
            {
                if (!mostrar(mPeca.Sondas[i].Id))
                    mNomesVisual.Children.RemoveAt(i);
            }
        }

        public int EtiquetasMostradas
        {
            get { return mNomesVisual.Children.Count; }
        }

        public int SondasMostrados
        {
            get { return mEsferas.Count; }
        }

        private static Color CorWpf(System.Drawing.Color? cor)
        {
            // The alpha of the System.Drawing colour is dropped, so labels and spheres are always
            // opaque.
            return cor.HasValue ? Color.FromRgb(cor.Value.R, cor.Value.G, cor.Value.B) : COR_SEM_REGISTRO;
        }

        private static Material MaterialDaSonda(Color cor)
        {
            MaterialGroup grupo = new MaterialGroup
            {
                Children =
                {
                    new DiffuseMaterial(new SolidColorBrush(Color.FromRgb((byte)(cor.R / 2), (byte)(cor.G / 2), (byte)(cor.B / 2)))),
                    new EmissiveMaterial(new SolidColorBrush(Color.FromRgb((byte)(cor.R * 0.72), (byte)(cor.G * 0.72), (byte)(cor.B * 0.72)))),
                },
            };
            grupo.Freeze();
            return grupo;
        }

        // ------------------------------------------------------------------ cortes

        public void MostrarCortes(AnaliseDoPonto analise)
        {
            mCortesVisual.Children.Clear();
            if (analise == null || mPeca == null) return;
            AcrescentarPlano(analise.A, COR_CORTE_A);
            AcrescentarPlano(analise.B, COR_CORTE_B);
            // The letters are added after both planes and their frames, so they are drawn over the
            // translucent fills. The list is cleared so the next call starts empty.
            foreach (BillboardTextVisual3D letra in mLetras) mCortesVisual.Children.Add(letra);
            mLetras.Clear();
        }

        /// <summary>
        /// Plano do corte do tamanho da caixa da peça projetada nele, com uma folga em
        /// volta, quadro nas arestas e a letra do corte no canto.
        /// </summary>
        private void AcrescentarPlano(CorteDoPonto corte, Color cor)
        {
            // Extensão dos oito cantos da caixa da peça nos eixos do plano.
            double minimoX = double.MaxValue, maximoX = double.MinValue;
            double minimoY = double.MaxValue, maximoY = double.MinValue;
            V3 minimo = mPeca.Minimo, maximo = mPeca.Maximo;
            for (int i = 0; i < 8; i++)
            {
                // The three low bits of i choose min or max on X, Y and Z, which covers all eight
                // corners of the box.
                V3 v = new V3((i & 1) == 0 ? minimo.X : maximo.X, (i & 2) == 0 ? minimo.Y : maximo.Y, (i & 4) == 0 ? minimo.Z : maximo.Z) - corte.Origem;
                double a = V3.Escalar(v, corte.EixoX);
                double b = V3.Escalar(v, corte.EixoY);
                minimoX = Math.Min(minimoX, a);
                maximoX = Math.Max(maximoX, a);
                minimoY = Math.Min(minimoY, b);
                maximoY = Math.Max(maximoY, b);
            }
            // The margin is 6% of the part size on each side. On a part of size 200, the plane
            // reaches 12 past the projected box.
            double folga = mTamanho * FOLGA_DO_PLANO;
            Point3D p1 = NoPlano(corte, minimoX - folga, minimoY - folga);
            Point3D p2 = NoPlano(corte, maximoX + folga, minimoY - folga);
            Point3D p3 = NoPlano(corte, maximoX + folga, maximoY + folga);
            Point3D p4 = NoPlano(corte, minimoX - folga, maximoY + folga);

            MeshGeometry3D malha = new MeshGeometry3D();
            malha.Positions = new Point3DCollection { p1, p2, p3, p4 };
            malha.TriangleIndices = new Int32Collection { 0, 1, 2, 0, 2, 3 };
            malha.Freeze();
            // Alpha 34 of 255, about 13%, leaves the part visible through the plane.
            Material material = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(34, cor.R, cor.G, cor.B)));
            material.Freeze();
            mCortesVisual.Children.Add(new ModelVisual3D
            {
                Content = new GeometryModel3D(malha, material) { BackMaterial = material },
            });

            // As arestas do plano ajudam a ver até onde ele vai.
            LinesVisual3D quadro = new LinesVisual3D();
            quadro.Color = Color.FromArgb(200, cor.R, cor.G, cor.B);
            quadro.Thickness = 1.2;
            quadro.Points = new Point3DCollection { p1, p2, p2, p3, p3, p4, p4, p1 };
            mCortesVisual.Children.Add(quadro);

            mLetras.Add(new BillboardTextVisual3D
            {
                Text = corte.Letra + "-" + corte.Letra,
                Position = NoPlano(corte, maximoX - (maximoX - minimoX) * 0.03, maximoY + folga * 0.55),
                Foreground = new SolidColorBrush(cor),
                FontSize = 12,
                FontWeight = FontWeights.SemiBold,
                DepthOffset = 0.02,
            });
        }

        /// <summary>Ponto do plano nas coordenadas (x, y) dos eixos do corte.</summary>
        private static Point3D NoPlano(CorteDoPonto corte, double x, double y)
        {
            V3 p = corte.Origem + corte.EixoX * x + corte.EixoY * y;
            return new Point3D(p.X, p.Y, p.Z);
        }

        // ------------------------------------------------------------------ câmera

        /// <summary>
        /// Posiciona a câmera para a peça inteira caber.
        /// </summary>
        public void Enquadrar()
        {
            if (mPeca == null) return;
            // Before layout, ActualWidth is 0, and the aspect ratio in Afastar would divide by it.
            if (!mVista.IsLoaded || mVista.ActualWidth < 2)
            {
                // Vista ainda sem tamanho: enquadra quando ela carregar.
                mEnquadrarQuandoAparecer = true;
                // The handler is removed before it is added, so repeated calls attach it only
                // once.
                mVista.Loaded -= AoCarregar;
                mVista.Loaded += AoCarregar;
                return;
            }
            // Reframing undoes any user movement, so resizing reframes again after this.
            mUsuarioMexeu = false;
            Afastar();
        }

        /// <summary>
        /// Mantém a direção em que a câmera olha e a afasta do centro da peça até os oito
        /// cantos da caixa caberem no campo de visão, na largura e na altura do viewport
        /// real, com a folga do quadro.
        /// </summary>
        private void Afastar()
        {
            PerspectiveCamera camera = mVista.Camera as PerspectiveCamera;
            if (camera == null) return;

            // Only the direction is kept from the current camera, so a view the user rotated stays
            // rotated when it is reframed.
            MV3 direcao = camera.LookDirection;
            if (direcao.Length < 1e-9) return;
            direcao.Normalize();

            MV3 lado = MV3.CrossProduct(direcao, camera.UpDirection);
            // This returns when the look direction is parallel to UpDirection, because no image
            // sideways axis exists then.
            if (lado.Length < 1e-9) return;
            lado.Normalize();
            MV3 cimaDaImagem = MV3.CrossProduct(lado, direcao);

            // WPF's FieldOfView is horizontal, so this is the tangent of half the horizontal
            // angle. For 45°, tan(22.5°) = 0.414.
            double metadoFov = Math.Tan(camera.FieldOfView * Math.PI / 360.0);
            // The vertical half-tangent scales with the aspect ratio. On an 800x400 viewport it is
            // 0.414 * 400 / 800 = 0.207, so height usually limits a wide viewport.
            double metadeVertical = metadoFov * mVista.ActualHeight / mVista.ActualWidth;

            V3 minimo = mPeca.Minimo, maximo = mPeca.Maximo;
            V3 centro = (minimo + maximo) * 0.5;

            // This floor keeps the camera from sitting at the centre when every corner lies in
            // front of it.
            double distancia = mTamanho * 0.05;
            for (int i = 0; i < 8; i++)
            {
                V3 v = new V3((i & 1) == 0 ? minimo.X : maximo.X, (i & 2) == 0 ? minimo.Y : maximo.Y, (i & 4) == 0 ? minimo.Z : maximo.Z) - centro;
                MV3 ponto = new MV3(v.X, v.Y, v.Z);
                double emFrente = MV3.DotProduct(ponto, direcao);
                // Here emFrente is subtracted because a corner lying further along the view
                // direction is further from the camera, so it fits at a smaller d.
                distancia = Math.Max(distancia, Math.Abs(MV3.DotProduct(ponto, lado)) / metadoFov - emFrente);
                distancia = Math.Max(distancia, Math.Abs(MV3.DotProduct(ponto, cimaDaImagem)) / metadeVertical - emFrente);
            }
            distancia *= FOLGA_DO_QUADRO;

            // The length of LookDirection is set to the distance, so position + look lands exactly
            // on the centre. The camera controller treats that point as the orbit target.
            camera.LookDirection = direcao * distancia;
            camera.Position = new Point3D(centro.X, centro.Y, centro.Z) - direcao * distancia;
        }

        private void AoCarregar(object remetente, RoutedEventArgs e)
        {
            if (!mEnquadrarQuandoAparecer) return;
            mEnquadrarQuandoAparecer = false;
            Enquadrar();
        }

        private void VistaInicial()
        {
            ProjectionCamera camera = mVista.Camera;
            if (camera == null) return;
            mUsuarioMexeu = false;

            // Olha de cima e de lado, atravessado ao maior lado da peça que não é o de cima.
            V3 centroV = (mPeca.Minimo + mPeca.Maximo) * 0.5;
            V3 lados = mPeca.Maximo - mPeca.Minimo;
            V3 diagonal = LadoMaior(lados, mCima);
            // With Z up and X as the longest side, this is 0.8Y - 0.42X - 0.52Z. It is mostly
            // across the long side and looks downward, so the camera starts above the part.
            V3 direcao = (V3.Vetorial(mCima, diagonal) * 0.8 - diagonal * 0.42 - mCima * 0.52).Unitario();
            V3 olhar = direcao * (mTamanho * 2.2);
            MV3 olharMv = new MV3(olhar.X, olhar.Y, olhar.Z);
            // LookDirection e Position batem um com o outro: a câmera nasce olhando o centro.
            camera.LookDirection = olharMv;
            camera.UpDirection = new MV3(mCima.X, mCima.Y, mCima.Z);
            camera.Position = new Point3D(centroV.X, centroV.Y, centroV.Z) - olharMv;
            // The near plane scales with the part, with a floor of 0.01, so small parts are not
            // clipped near the camera.
            camera.NearPlaneDistance = Math.Max(mTamanho * 0.002, 0.01);
            camera.FarPlaneDistance = double.PositiveInfinity;
            // Only the direction set here survives, because Enquadrar then recomputes the
            // distance.
            Enquadrar();
        }

        private static V3 EixoMaisPerto(V3 d)
        {
            double ax = Math.Abs(d.X), ay = Math.Abs(d.Y), az = Math.Abs(d.Z);
            // Ties favour Z, then Y over X. For example, (0.3, 0.3, 0.9) gives +Z and (0.5, 0.5,
            // 0) gives +Y.
            if (az >= ax && az >= ay) return new V3(0, 0, d.Z < 0 ? -1 : 1);
            if (ax > ay) return new V3(d.X < 0 ? -1 : 1, 0, 0);
            return new V3(0, d.Y < 0 ? -1 : 1, 0);
        }

        private static V3 LadoMaior(V3 lados, V3 cima)
        {
            V3[] eixos = { new V3(1, 0, 0), new V3(0, 1, 0), new V3(0, 0, 1) };
            V3 melhor = eixos[0];
            double tamanho = -1;
            foreach (V3 eixo in eixos)
            {
                double t = Math.Abs(V3.Escalar(lados, eixo));
                // The up axis is the one whose dot product with the snapped up vector is 1. It is
                // never chosen, so the result is the longer of the two horizontal sides. With
                // equal sides, the first in X, Y, Z order wins.
                if (Math.Abs(V3.Escalar(eixo, cima)) < 0.5 && t > tamanho)
                {
                    tamanho = t;
                    melhor = eixo;
                }
            }
            return melhor;
        }

        /// <summary>Gira a vista pelos graus dados na horizontal e na vertical.</summary>
        public void Girar(double grausHorizontal, double grausVertical)
        {
            // The controller's spin state is started at the origin, so the forces that follow
            // rotate the current view.
            mVista.CameraController.StartSpin(new Vector(0, 0), new Point(0, 0), new Point3D());
            mVista.CameraController.AddRotateForce(grausHorizontal, grausVertical);
        }

        public MV3 Olhar
        {
            get
            {
                ProjectionCamera c = mVista.Camera;
                return c != null ? c.LookDirection : new MV3();
            }
        }

        /// <summary>Luz acompanha a direção de visão, senão gira e a peça fica escura de um lado.</summary>
        private void AcompanharCamera()
        {
            ProjectionCamera camera = mVista.Camera;
            if (camera == null) return;
            // A zero-length look direction is skipped, so the light never gets a null direction.
            if (camera.LookDirection.Length > 0) mLuzDaCamera.Direction = camera.LookDirection;
        }

        // ----------------------------------------------------------------- clicar

        private void AoApertar(object remetente, MouseButtonEventArgs e)
        {
            mAoApertar = e.GetPosition(mVista);
            mApertado = true;
        }

        /// <summary>
        /// Clique seleciona o ponto; arrasto continua girando.
        /// </summary>
        private void AoSoltar(object remetente, MouseButtonEventArgs e)
        {
            // A release without a press seen by this view, for example one that started outside,
            // is ignored.
            if (!mApertado) return;
            mApertado = false;
            System.Windows.Point atual = e.GetPosition(mVista);
            // Movement over 4 px on either axis is a rotation, not a click. It also marks the view
            // as moved by the user, so resizing no longer reframes it.
            if (Math.Abs(atual.X - mAoApertar.X) > CLIQUE_PX || Math.Abs(atual.Y - mAoApertar.Y) > CLIQUE_PX)
            {
                mUsuarioMexeu = true;
                return;
            }
            string id = SondaEm(atual);
            EventHandler<SondaClicadoEventArgs> escuta = SondaClicado;
            if (id != null && escuta != null) escuta(this, new SondaClicadoEventArgs(id));
        }

        /// <summary>
        /// Mãozinha e dica do nome só quando o mouse está em cima de uma sonda. Não roda
        /// com o botão esquerdo ou o direito apertado.
        /// </summary>
        private void AoMover(object remetente, System.Windows.Input.MouseEventArgs e)
        {
            // No tooltip or cursor change happens while rotating or panning, and no hit test runs
            // then either.
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed) return;
            string id = SondaEm(e.GetPosition(mVista));
            mVista.Cursor = id == null ? System.Windows.Input.Cursors.Arrow : System.Windows.Input.Cursors.Hand;
            SondaPeca sonda = id == null || mPeca == null ? null : mPeca.Sonda(id);
            mVista.ToolTip = sonda == null ? null : sonda.Nome;
        }

        /// <summary>
        /// Sonda sob o ponto da tela. Primeiro pelo hit-test; se ele não acertar esfera,
        /// vale a esfera cujo centro em tela está mais perto, até ALCANCE_PX, e que não
        /// está encoberta ali.
        /// </summary>
        public string SondaEm(System.Windows.Point p)
        {
            if (mPeca == null) return null;
            string exato = SondaExato(p);
            if (exato != null) return exato;

            double melhor = ALCANCE_PX;
            string id = null;
            foreach (KeyValuePair<string, SphereVisual3D> par in mEsferas)
            {
                // This is the screen projection of each centre, redone on every call, so it
                // follows the current camera.
                System.Windows.Point tela = HelixToolkit.Wpf.Viewport3DHelper.Point3DtoPoint2D(mVista.Viewport, par.Value.Center);
                double distancia = (tela - p).Length;
                // A sphere only counts when the hit test at its own centre on screen returns it. A
                // sphere hidden behind the part, or behind another sphere, is not picked through
                // it.
                if (distancia <= melhor && SondaExato(tela) == par.Key)
                {
                    melhor = distancia;
                    id = par.Key;
                }
            }
            return id;
        }

        /// <summary>
        /// Hit-test preciso: vale a primeira coisa acertada fora dos cortes, se ela for
        /// uma esfera.
        /// </summary>
        private string SondaExato(System.Windows.Point p)
        {
            foreach (HelixToolkit.Wpf.Viewport3DHelper.HitResult resultado in
                     HelixToolkit.Wpf.Viewport3DHelper.FindHits(mVista.Viewport, p))
            {
                // Section planes are skipped, so clicks pass through their translucent fill. The
                // first other hit decides, and if it is the part, no sphere is returned.
                if (EhDosCortes(resultado.Visual)) continue;
                foreach (KeyValuePair<string, SphereVisual3D> par in mEsferas)
                    if (ReferenceEquals(par.Value, resultado.Visual)) return par.Key;
                return null;
            }
            return null;
        }

        private bool EhDosCortes(Visual3D visual)
        {
            return visual != null && mCortesVisual.Children.Contains(visual);
        }

        /// <summary>
        /// Imagem da vista no tamanho atual do controle, sem capturar a tela. null se a
        /// vista ainda não tiver tamanho.
        /// </summary>
        public System.Drawing.Bitmap Foto()
        {
            int largura = (int)mVista.ActualWidth;
            int altura = (int)mVista.ActualHeight;
            if (largura < 2 || altura < 2) return null;
            // The capture is rendered at 96 DPI and matches the view size in device-independent
            // units.
            RenderTargetBitmap render = new RenderTargetBitmap(largura, altura, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
            render.Render(mVista);
            PngBitmapEncoder codificador = new PngBitmapEncoder();
            codificador.Frames.Add(BitmapFrame.Create(render));
            using (MemoryStream memoria = new MemoryStream())
            {
                codificador.Save(memoria);
                using (System.Drawing.Bitmap png = new System.Drawing.Bitmap(memoria))
                    return new System.Drawing.Bitmap(png); // independente do fluxo
            }
        }

        // ------------------------------------------------------------- ciclo de vida

        protected override void Dispose(bool disposing)
        {
            // Solta a cena e o host do WPF junto com o controle.
            if (disposing)
            {
                // The scene is released before the host, and the WPF child is detached before the
                // host is disposed.
                Limpar();
                mVista.Children.Clear();
                mHost.Child = null;
                mHost.Dispose();
            }
            base.Dispose(disposing);
        }

        private static Thread mAquecedor;
        private static readonly object mTravaAquecer = new object();

        /// <summary>
        /// Renderiza uma cena pequena numa thread STA em segundo plano, uma vez só, para
        /// a primeira vista 3D não pagar sozinha a preparação do WPF e do Helix.
        /// </summary>
        public static void Aquecer()
        {
            lock (mTravaAquecer)
            {
                // Only the first call starts the thread, and later calls return, even after it has
                // finished.
                if (mAquecedor != null) return;
                mAquecedor = new Thread(AquecerAgora)
                {
                    IsBackground = true,
                    Name = "Peca3D aquecer",
                    Priority = ThreadPriority.BelowNormal,
                };
                // O WPF só renderiza em thread STA.
                mAquecedor.SetApartmentState(ApartmentState.STA);
                mAquecedor.Start();
            }
        }

        /// <summary>
        /// Espera o aquecimento acabar, no máximo o tempo dado.
        /// </summary>
        public static void EsperarAquecer(int milissegundos)
        {
            Thread aquecedor;
            lock (mTravaAquecer) aquecedor = mAquecedor;
            // The wait happens outside the lock, so Aquecer is never blocked while waiting.
            if (aquecedor != null) aquecedor.Join(milissegundos);
        }

        private static void AquecerAgora()
        {
            try
            {
                // Esfera, linhas e texto, os mesmos tipos da cena de verdade.
                HelixViewport3D vista = new HelixViewport3D { Width = 64, Height = 64 };
                vista.Children.Add(new SphereVisual3D { Radius = 1 });
                vista.Children.Add(new LinesVisual3D { Points = new Point3DCollection { new Point3D(), new Point3D(1, 0, 0) } });
                vista.Children.Add(new BillboardTextVisual3D { Text = "A" });
                // Measure, Arrange and UpdateLayout give the viewport a real size before it is
                // rendered.
                vista.Measure(new Size(64, 64));
                vista.Arrange(new Rect(0, 0, 64, 64));
                vista.UpdateLayout();
                RenderTargetBitmap render = new RenderTargetBitmap(64, 64, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
                render.Render(vista);
            }
            catch (Exception)
            {
                // Aquecer é só otimização; se falhar, a primeira vista real paga o preço.
            }
            finally
            {
                // The rendering created a dispatcher on this thread. Shutting it down lets the
                // thread end even when rendering failed.
                Dispatcher.CurrentDispatcher.InvokeShutdown();
            }
        }

        // ------------------------------------------------------------ teclas e hover

        /// <summary>Avisa quando Escape é apertado na vista.</summary>
        public event EventHandler TeclaEsc
        {
            add
            {
                // The key handler is attached to the view on the first subscription only.
                // Unsubscribing does not detach it.
                if (!mEscLigado)
                {
                    mEscLigado = true;
                    mVista.PreviewKeyDown += (s, e) =>
                    {
                        EventHandler escuta = mTeclaEsc;
                        if (e.Key == Key.Escape && escuta != null) escuta(this, EventArgs.Empty);
                    };
                }
                mTeclaEsc += value;
            }
            remove { mTeclaEsc -= value; }
        }
        private EventHandler mTeclaEsc;
        private bool mEscLigado;

        /// <summary>
        /// Liga o aviso MouseNaPeca. Desligado, o mover do mouse não testa a peça.
        /// </summary>
        public bool AvisarMouseNaPeca { get; set; }

        /// <summary>
        /// Avisa o ponto da peça sob o mouse, ou que o mouse saiu dela. O teste só é
        /// ligado quando alguém assina o evento.
        /// </summary>
        public event EventHandler<MouseNaPecaEventArgs> MouseNaPeca
        {
            add
            {
                // The hover handlers are only attached once someone subscribes. AvisarMouseNaPeca
                // still has to be true for them to do anything.
                if (!mHoverLigado)
                {
                    mHoverLigado = true;
                    mVista.MouseMove += AoMoverSobreAPeca;
                    mVista.MouseLeave += (s, e) => AvisarMouseFora();
                }
                mMouseNaPeca += value;
            }
            remove { mMouseNaPeca -= value; }
        }
        private EventHandler<MouseNaPecaEventArgs> mMouseNaPeca;
        private bool mHoverLigado;
        private System.DateTime mUltimoHover = System.DateTime.MinValue;
        private System.Windows.Point mUltimoPontoHover;
        private bool mForaAvisado = true;

        private const double RAIO_CALOR_RELATIVO = 0.08;   // do tamanho da peça
        private const double QUEDA_CALOR = 1.6;           // quanto o calor desbota com a distância

        public double RaioDoCalor { get { return Math.Max(1e-6, mTamanho * RAIO_CALOR_RELATIVO); } }

        /// <summary>Peso do calor num ponto, gaussiana; 0 além de três raios.</summary>
        public double PesoNoPonto(V3 ponto, V3 centro)
        {
            double raio = RaioDoCalor;
            double dx = ponto.X - centro.X, dy = ponto.Y - centro.Y, dz = ponto.Z - centro.Z;
            double quadrado = dx * dx + dy * dy + dz * dz;
            // The same Gaussian is used as in the texture coordinates. Past three radii the weight
            // is forced to 0 instead of a vanishingly small value, so the map and this weight
            // agree on where the colour stops.
            return quadrado <= raio * raio * 9 ? Math.Exp(-QUEDA_CALOR * quadrado / (raio * raio)) : 0;
        }

        private void AoMoverSobreAPeca(object remetente, System.Windows.Input.MouseEventArgs e)
        {
            EventHandler<MouseNaPecaEventArgs> escuta = mMouseNaPeca;
            if (!AvisarMouseNaPeca || escuta == null || mPeca == null) return;
            if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed || e.MiddleButton == MouseButtonState.Pressed)
            {
                // Arrastando para girar não é hover.
                AvisarMouseFora();
                return;
            }
            System.Windows.Point tela = e.GetPosition(mVista);
            // Menos de 25 ms desde o último teste e menos de 3 px de distância: não testa de novo.
            if ((System.DateTime.UtcNow - mUltimoHover).TotalMilliseconds < 25 &&
                (tela - mUltimoPontoHover).Length < 3)
                return;
            mUltimoHover = System.DateTime.UtcNow;
            mUltimoPontoHover = tela;
            Nullable<Point3D> acertou = PontoDaPecaEm(tela);
            if (acertou == null) { AvisarMouseFora(); return; }

            // Posição do mouse nas coordenadas deste controle.
            System.Windows.Point absoluto = mVista.PointToScreen(tela);
            // The WPF point is converted through screen coordinates into this WinForms control's
            // client coordinates, which is the coordinate space subscribers receive.
            System.Drawing.Point local = PointToClient(new System.Drawing.Point((int)Math.Round(absoluto.X), (int)Math.Round(absoluto.Y)));
            // Setting this flag allows the next "mouse left" notice to be sent.
            mForaAvisado = false;
            escuta(this, new MouseNaPecaEventArgs(true, new V3(acertou.Value.X, acertou.Value.Y, acertou.Value.Z), local));
        }

        /// <summary>
        /// Ponto da PEÇA sob o mouse, ignorando os planos de corte e tudo que não for a peça.
        /// </summary>
        private Nullable<Point3D> PontoDaPecaEm(System.Windows.Point p)
        {
            foreach (HelixToolkit.Wpf.Viewport3DHelper.HitResult resultado in HelixToolkit.Wpf.Viewport3DHelper.FindHits(mVista.Viewport, p))
            {
                if (mCortesVisual.Children.Contains(resultado.Visual)) continue;
                // Only the part counts. A sphere or a label in front of the part stops the hover,
                // and the loop moves on to what lies behind it.
                if (!ReferenceEquals(resultado.Visual, mPecaVisual)) continue;
                return resultado.Position;
            }
            return null;
        }

        private void AvisarMouseFora()
        {
            EventHandler<MouseNaPecaEventArgs> escuta = mMouseNaPeca;
            // The "mouse left" notice is sent once per exit, not on every move outside the part.
            if (mForaAvisado || escuta == null) return;
            mForaAvisado = true;
            escuta(this, new MouseNaPecaEventArgs(false, new V3(0, 0, 0), System.Drawing.Point.Empty));
        }

        // --------------------------------------------------------------- escala

        private static readonly double[] PARADAS = { 0.0, 0.25, 0.375, 0.5, 0.75, 1.0 };
        private static readonly Color[] CORES_ESCALA =
        {
            COR_PECA,                         // cor da peça, sem desvio
            Color.FromRgb(59, 130, 246),      // azul, um leve
            Color.FromRgb(16, 185, 129),      // verde, médio
            Color.FromRgb(234, 179, 8),       // amarelo, médio-forte
            Color.FromRgb(249, 115, 22),      // laranja, forte
            Color.FromRgb(220, 38, 38),       // vermelho, estourou
        };

        /// <summary>Cor da escala para a fração dada, a mesma usada no mapa de calor.</summary>
        public static System.Drawing.Color CorDaEscala(double fracao)
        {
            Color cor = CorWpfDaEscala(fracao);
            return System.Drawing.Color.FromArgb(cor.R, cor.G, cor.B);
        }

        private static Color CorWpfDaEscala(double fracao)
        {
            // NaN and values at or below 0 give the part colour, and 1 or more gives red.
            if (double.IsNaN(fracao) || fracao <= 0) return CORES_ESCALA[0];
            if (fracao >= 1) return CORES_ESCALA[CORES_ESCALA.Length - 1];
            for (int i = 1; i < PARADAS.Length; i++)
            {
                if (fracao <= PARADAS[i])
                {
                    // This is a linear blend between the two stops around the fraction. For 0.3,
                    // which lies between 0.25 and 0.375, t = 0.4 from blue toward green.
                    double t = (fracao - PARADAS[i - 1]) / (PARADAS[i] - PARADAS[i - 1]);
                    return Misturar(CORES_ESCALA[i - 1], CORES_ESCALA[i], t);
                }
            }
            return CORES_ESCALA[CORES_ESCALA.Length - 1];
        }

        private static Color Misturar(Color a, Color b, double t)
        {
            return Color.FromRgb(
                (byte)Math.Round(a.R + (b.R - a.R) * t),
                (byte)Math.Round(a.G + (b.G - a.G) * t),
                (byte)Math.Round(a.B + (b.B - a.B) * t));
        }

        /// <summary>Grupo da peça sem o mapa; null quando o mapa nunca foi montado.</summary>
        private Model3DGroup mGrupoSemCalor;
        private Model3DGroup mGrupoComCalor;
        private string mChaveCalor;

        public bool MapaDeCalorLigado { get { return mGrupoComCalor != null && ReferenceEquals(mPecaVisual.Content, mGrupoComCalor); } }

        // ------------------------------------------------------------- mapa de cor

        private const int TEXTURA_LARGURA = 256;  // escala de cor, da esquerda ao vermelho
        private const int TEXTURA_ALTURA = 32;    // peso do calor, de zero a cheio
        private const double COBERTURA_CALOR = 0.93; // o mapa chega até este peso de 1
        private const int PROFUNDIDADE_MAXIMA = 7;
        private const int VERTICES_MAXIMOS = 3000000;
        private static Material mMaterialCalor;

        public bool EsferasVisiveis
        {
            get { return mEsferasVisiveis; }
            set
            {
                if (mEsferasVisiveis == value) return;
                mEsferasVisiveis = value;
                // The spheres go back right after the part, which keeps them before the section
                // planes. Their translucent fill is drawn in child order and must come after what
                // it covers.
                if (value) { if (!mVista.Children.Contains(mSondasVisual)) { int i = mVista.Children.IndexOf(mPecaVisual) + 1; mVista.Children.Insert(Math.Max(0, Math.Min(i, mVista.Children.Count)), mSondasVisual); } }
                else mVista.Children.Remove(mSondasVisual);
            }
        }

        /// <summary>
        /// Pinta o mapa de cor na peça, só onde tem ponto perto. Troca a malha por outra
        /// com UVs e textura. Sem pontos, deixa a peça sem mapa.
        /// </summary>
        public void MostrarMapaDeCalor(IList<PontoDeCalor> pontos)
        {
            if (mPeca == null || mPecaVisual.Content == null) return;
            // A content that is neither cached group means Mostrar set a new part. The plain group
            // is re-captured from it, so turning the map off returns to the current geometry.
            if (!ReferenceEquals(mPecaVisual.Content, mGrupoComCalor) && !ReferenceEquals(mPecaVisual.Content, mGrupoSemCalor))
            {
                // A geometria mudou por fora; o mapa guardado não vale mais e é refeito
                // sobre a peça atual.
                mGrupoSemCalor = mPecaVisual.Content as Model3DGroup;
                mGrupoComCalor = null;
                mChaveCalor = null;
            }
            if (mGrupoSemCalor == null) return;
            // With an empty or null list, the map is removed but kept cached, so the same points
            // can bring it back without rebuilding.
            if (pontos == null || pontos.Count == 0) { TirarMapaDeCalor(); return; }

            double raio = Math.Max(1e-6, mTamanho * RAIO_CALOR_RELATIVO);
            // The key changes with any point's position, its fraction rounded to 3 decimals, the
            // point order, or the radius. Fractions 0.12341 and 0.12344 give the same key and
            // reuse the map.
            string chave = ChaveDoCalor(pontos, raio);
            // Mesmos pontos e mesmo raio: reaproveita o mapa já montado.
            if (mGrupoComCalor != null && chave == mChaveCalor)
            {
                mPecaVisual.Content = mGrupoComCalor;
                return;
            }
            Material material = MaterialDoCalor();

            // A geometria tem que ser recriada: UVs são propriedade da malha, não do material.
            Model3DGroup resultado = new Model3DGroup();
            foreach (Model3D filho in mGrupoSemCalor.Children)
            {
                GeometryModel3D modelo = filho as GeometryModel3D;
                MeshGeometry3D malha = modelo == null ? null : modelo.Geometry as MeshGeometry3D;
                if (malha == null) continue;
                MeshGeometry3D malhaComCalor = MalhaComCalor(malha, pontos, raio);
                resultado.Children.Add(new GeometryModel3D(malhaComCalor, material) { BackMaterial = material });
            }
            resultado.Freeze();
            mGrupoComCalor = resultado;
            mChaveCalor = chave;
            mPecaVisual.Content = resultado;
        }

        public void TirarMapaDeCalor()
        {
            if (mGrupoSemCalor != null && ReferenceEquals(mPecaVisual.Content, mGrupoComCalor))
                mPecaVisual.Content = mGrupoSemCalor;
        }

        /// <summary>
        /// Chave do mapa: o raio e, de cada ponto, posição e fração.
        /// </summary>
        private static string ChaveDoCalor(IList<PontoDeCalor> pontos, double raio)
        {
            System.Text.StringBuilder texto = new System.Text.StringBuilder(raio.ToString("R", CultureInfo.InvariantCulture));
            foreach (PontoDeCalor p in pontos)
            {
                texto.Append('|').Append(p.Centro.X.ToString("R", CultureInfo.InvariantCulture)).Append(',')
                     .Append(p.Centro.Y.ToString("R", CultureInfo.InvariantCulture)).Append(',')
                     .Append(p.Centro.Z.ToString("R", CultureInfo.InvariantCulture)).Append('=')
                     .Append(Math.Round(p.Fracao, 3).ToString("R", CultureInfo.InvariantCulture));
            }
            return texto.ToString();
        }

        /// <summary>
        /// Malha com as coordenadas de textura do calor. Malha indexada mantém posições,
        /// normais e índices e só ganha um UV por vértice. Malha de triângulos soltos tem
        /// os triângulos perto de algum ponto divididos até o lado alvo, para o mapa não
        /// sair em triângulos grandes de uma cor só, com um teto de vértices.
        /// </summary>
        private static MeshGeometry3D MalhaComCalor(MeshGeometry3D malha, IList<PontoDeCalor> pontos, double raio)
        {
            Point3DCollection vertices = malha.Positions;
            Vector3DCollection normais = malha.Normals;
            // A mesh with indices shares vertices between triangles, so it can only get one UV per
            // existing vertex. Only a non-indexed mesh is subdivided.
            bool compartilhada = malha.TriangleIndices != null && malha.TriangleIndices.Count > 0;
            double alcance = raio * 3.0;         // alcance do peso
            double ladoAlvo = raio / 3.0;
            MontagemCalor m = new MontagemCalor { Pontos = pontos, Raio2 = raio * raio, Alcance = alcance, LadoAlvo2 = ladoAlvo * ladoAlvo, Posicoes = new Point3DCollection(vertices.Count), Normais = new Vector3DCollection(vertices.Count), Coordenadas = new PointCollection(vertices.Count) };
            if (compartilhada)
            {
                foreach (Point3D v in vertices) m.Coordenadas.Add(CoordenadaDoCalor(m, v));
                m.Coordenadas.Freeze();
                // Positions, normals and indices are reused as they stand, and only the texture
                // coordinates are new.
                MeshGeometry3D resultado = new MeshGeometry3D
                {
                    Positions = vertices,
                    Normals = normais,
                    TriangleIndices = malha.TriangleIndices,
                    TextureCoordinates = m.Coordenadas,
                };
                resultado.Freeze();
                return resultado;
            }
            bool temNormais = normais != null && normais.Count == vertices.Count;
            // The loop stops at the last complete triple, so leftover vertices that do not form a
            // triangle are dropped.
            for (int i = 0; i + 2 < vertices.Count; i += 3)
            {
                Point3D a = vertices[i], b = vertices[i + 1], c = vertices[i + 2];
                // Without per-vertex normals, the face normal comes from the cross product of two
                // edges, in the same winding as the triangle.
                Vector3D n = temNormais ? normais[i] : Vector3D.CrossProduct(b - a, c - a);
                // The vertex cap is checked before splitting starts. Once it is reached, the
                // remaining triangles are emitted whole, so the total can still grow past it by
                // three vertices per triangle.
                if (Perto(m, a, b, c) && m.Posicoes.Count < VERTICES_MAXIMOS)
                    Dividir(m, a, b, c, n, 0);
                else
                    Emitir(m, a, b, c, n);
            }
            m.Posicoes.Freeze();
            m.Normais.Freeze();
            m.Coordenadas.Freeze();
            MeshGeometry3D malhaComCalor = new MeshGeometry3D { Positions = m.Posicoes, Normals = m.Normais, TextureCoordinates = m.Coordenadas };
            malhaComCalor.Freeze();
            return malhaComCalor;
        }

        /// <summary>
        /// Divide o triângulo em quatro até o maior lado caber no alvo, até a profundidade
        /// máxima, até o teto de vértices ou até ele sair do alcance dos pontos.
        /// </summary>
        private static void Dividir(MontagemCalor m, Point3D a, Point3D b, Point3D c, Vector3D n, int profundidade)
        {
            // The sides are compared squared against the squared target side, which avoids square
            // roots. With a heat radius of 3 the target side is 1, so a triangle with a side of
            // 1.2 is split again.
            if (Math.Max((b - a).LengthSquared, Math.Max((c - b).LengthSquared, (a - c).LengthSquared)) <= m.LadoAlvo2 ||
                profundidade >= PROFUNDIDADE_MAXIMA || m.Posicoes.Count >= VERTICES_MAXIMOS || !Perto(m, a, b, c))
            {
                Emitir(m, a, b, c, n);
                return;
            }
            Point3D ab = new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
            Point3D bc = new Point3D((b.X + c.X) / 2, (b.Y + c.Y) / 2, (b.Z + c.Z) / 2);
            Point3D ca = new Point3D((c.X + a.X) / 2, (c.Y + a.Y) / 2, (c.Z + a.Z) / 2);
            // The four children are the three corner triangles plus the middle one built from the
            // midpoints. They keep the parent's winding and normal. Each level quarters the area,
            // so depth 7 can turn one triangle into as many as 4^7 = 16384.
            Dividir(m, a, ab, ca, n, profundidade + 1);
            Dividir(m, ab, b, bc, n, profundidade + 1);
            Dividir(m, ca, bc, c, n, profundidade + 1);
            Dividir(m, ab, bc, ca, n, profundidade + 1);
        }

        private static void Emitir(MontagemCalor m, Point3D a, Point3D b, Point3D c, Vector3D n)
        {
            m.Posicoes.Add(a);
            m.Posicoes.Add(b);
            m.Posicoes.Add(c);
            m.Normais.Add(n);
            m.Normais.Add(n);
            m.Normais.Add(n);
            m.Coordenadas.Add(CoordenadaDoCalor(m, a));
            m.Coordenadas.Add(CoordenadaDoCalor(m, b));
            m.Coordenadas.Add(CoordenadaDoCalor(m, c));
        }

        /// <summary>
        /// O triângulo está ao alcance de algum ponto: a distância do centro dele ao ponto,
        /// menos o raio que envolve o triângulo, não passa do alcance.
        /// </summary>
        private static bool Perto(MontagemCalor m, Point3D a, Point3D b, Point3D c)
        {
            // The radius used here is that of the sphere around the centroid that holds all three
            // corners. Subtracting it makes the test err toward "near", so no triangle inside the
            // reach is skipped. Example: a centroid 10 from a point, a circumradius of 4 and a
            // reach of 6 give 10 - 4 = 6, which counts as near.
            Point3D centro = new Point3D((a.X + b.X + c.X) / 3, (a.Y + b.Y + c.Y) / 3, (a.Z + b.Z + c.Z) / 3);
            double raio = Math.Sqrt(Math.Max((a - centro).LengthSquared, Math.Max((b - centro).LengthSquared, (c - centro).LengthSquared)));
            for (int i = 0; i < m.Pontos.Count; i++)
            {
                V3 p = m.Pontos[i].Centro;
                double dx = centro.X - p.X, dy = centro.Y - p.Y, dz = centro.Z - p.Z;
                if (Math.Sqrt(dx * dx + dy * dy + dz * dz) - raio <= m.Alcance) return true;
            }
            return false;
        }

        /// <summary>
        /// Coordenada do vértice na textura: X é a fração do ponto de maior peso ao
        /// alcance, Y é esse peso. As bordas da textura ficam de fora por uma margem.
        /// </summary>
        private static Point CoordenadaDoCalor(MontagemCalor m, Point3D p)
        {
            // Vertices further than three radii from every point keep weight 0 and fraction 0,
            // which samples the first texture row, the plain part colour.
            double alcance2 = m.Alcance * m.Alcance;
            double melhor = 0;
            double fracao = 0;
            for (int i = 0; i < m.Pontos.Count; i++)
            {
                V3 q = m.Pontos[i].Centro;
                double dx = p.X - q.X, dy = p.Y - q.Y, dz = p.Z - q.Z;
                double quadrado = dx * dx + dy * dy + dz * dz;
                if (quadrado > alcance2) continue;
                // The falloff is exp(-1.6 * d² / r²). At d = r it is 0.20, at 2r it is 0.0017, and
                // at the 3r cut it is about 6e-7.
                double peso = Math.Exp(-QUEDA_CALOR * quadrado / m.Raio2);
                // Only the single strongest point decides the colour; overlapping points are not
                // blended. On equal weight, the point earlier in the list wins.
                if (peso > melhor) { melhor = peso; fracao = m.Pontos[i].Fracao; }
            }
            // A NaN fraction or one outside 0..1 is clamped, so it can never index past the colour
            // scale.
            double x = double.IsNaN(fracao) ? 0 : Math.Max(0, Math.Min(1, fracao));
            // Both coordinates map 0..1 onto 0.002..0.998, so sampling never lands on the
            // texture's outer edge. A fraction of 0.5 gives 0.5, and a weight of 1 gives 0.998.
            double posicao = 0.002 + x * 0.996;
            double forca = 0.002 + melhor * 0.996;
            return new Point(posicao, forca);
        }

        /// <summary>
        /// Textura única do mapa, 256x32: na largura a escala de cor, na altura o peso,
        /// de a cor da peça até quase a cor cheia. Montada uma vez e guardada.
        /// </summary>
        private static Material MaterialDoCalor()
        {
            // The material is frozen, so this one shared instance can be used by every view.
            if (mMaterialCalor != null) return mMaterialCalor;
            int largura = TEXTURA_LARGURA, altura = TEXTURA_ALTURA;
            byte[] pixels = new byte[largura * altura * 4];
            for (int y = 0; y < altura; y++)
            {
                // Peso da linha, de zero na primeira até COBERTURA_CALOR na última.
                double peso = (double)y / (altura - 1) * COBERTURA_CALOR;
                for (int x = 0; x < largura; x++)
                {
                    // Column x maps to a scale fraction x/255, matching the U produced by
                    // CoordenadaDoCalor.
                    Color cor = Misturar(COR_PECA, CorWpfDaEscala(x / (double)(largura - 1)), peso);
                    int i = (y * largura + x) * 4;
                    // Bgra32 stores bytes in B, G, R, A order, and alpha is always opaque.
                    pixels[i] = cor.B; pixels[i + 1] = cor.G; pixels[i + 2] = cor.R; pixels[i + 3] = 255;
                }
            }
            BitmapSource fonte = BitmapSource.Create(largura, altura, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, pixels, largura * 4);
            fonte.Freeze();
            ImageBrush pincel = new ImageBrush(fonte)
            {
                // Os UVs vão de 0,0 a 1,1 sobre a textura inteira.
                ViewportUnits = BrushMappingMode.Absolute,
                Viewport = new Rect(0, 0, 1, 1),
                Stretch = Stretch.Fill,
                TileMode = TileMode.None,
            };
            pincel.Freeze();
            MaterialGroup grupo = new MaterialGroup
            {
                Children =
                {
                    new DiffuseMaterial(pincel),
                    new SpecularMaterial(new SolidColorBrush(Color.FromRgb(48, 48, 52)), 26),
                },
            };
            grupo.Freeze();
            mMaterialCalor = grupo;
            return grupo;
        }

        // --------------------------------------------------------------- mapa de calor

        /// <summary>
        /// Estado da montagem de uma malha com calor.
        /// </summary>
        private sealed class MontagemCalor
        {
            public IList<PontoDeCalor> Pontos;
            public double Raio2;
            public double Alcance;
            public double LadoAlvo2;
            public Point3DCollection Posicoes;
            public Vector3DCollection Normais;
            public PointCollection Coordenadas;
        }
    }
}
