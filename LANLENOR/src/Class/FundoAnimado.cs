namespace LANLENOR.Class
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Controle do fundo animado renderizado por <see cref="MotorFundoAnimado"/>.
    /// O temporizador dedicado alimenta os quadros e é pausado sempre que a janela
    /// perde o foco, é minimizada ou fica oculta, e ao retomar a animação um passo
    /// de tempo acima de 250 ms é trocado por um quadro padrão para evitar saltos.
    /// </summary>
    public class FundoAnimado : Control
    {
        /// <summary>
        /// 40 ms gives about 25 ticks per second; the real elapsed time still drives the motion.
        /// </summary>
        private const int INTERVALO_QUADRO_MS = 40;

        private readonly Timer _temporizador;
        private readonly Stopwatch _relogio = new Stopwatch();
        private MotorFundoAnimado _motor;
        private double _instanteUltimoQuadro;
        private bool _pausadoPorFoco;

        public FundoAnimado()
        {
            // Double buffering, together with the empty background paint, avoids flicker because
            // the motor draws the whole scene.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = false;
            BackColor = Color.FromArgb(5, 7, 13);

            _temporizador = new Timer();
            _temporizador.Interval = INTERVALO_QUADRO_MS;
            _temporizador.Tick += Temporizador_Tick;
        }

        /// <summary>
        /// Retângulo da marca central em coordenadas do controle.
        /// </summary>
        public Rectangle RetanguloMarca
        {
            get
            {
                GarantirMotor();
                return _motor.RetanguloMarca;
            }
        }

        /// <summary>
        /// Repassa o estado visual da caixa de busca ao motor de desenho e solicita
        /// um redesenho.
        /// </summary>
        public void DefinirCaixaBusca(Rectangle campo, bool comFoco, Rectangle painelResultado)
        {
            GarantirMotor();
            _motor.DefinirCaixaBusca(campo, comFoco, painelResultado);
            Invalidate();
        }

        /// <summary>
        /// Repassa o estado visual do botão de atualização ao motor de desenho e
        /// solicita um redesenho.
        /// </summary>
        public void DefinirBotaoAtualizacao(Rectangle area, bool comHover, string titulo, string versao, Image icone)
        {
            GarantirMotor();
            _motor.DefinirBotaoAtualizacao(area, comHover, titulo, versao, icone);
            Invalidate();
        }

        /// <summary>
        /// Informa a largura ideal do botão de atualização com o fundo animado.
        /// </summary>
        public int MedirLarguraBotaoAtualizacao(string titulo, string versao)
        {
            GarantirMotor();
            return _motor.MedirLarguraBotaoAtualizacao(titulo, versao);
        }

        /// <summary>
        /// Informa se a janela proprietária está ativa para pausar a animação fora de foco.
        /// </summary>
        public void DefinirJanelaAtiva(bool ativa)
        {
            // Only focus is stored; visibility, size and minimized state are checked again on
            // every evaluation.
            _pausadoPorFoco = !ativa;
            AvaliarAnimacao();
        }

        private void AvaliarAnimacao()
        {
            // Any failing condition stops the timer, including a zero width or height, so an empty
            // or hidden area never advances frames.
            if (Visible && !_pausadoPorFoco && !IsDisposed && Width > 0 && Height > 0 && !JanelaMinimizada())
            {
                Iniciar();
            }
            else
            {
                Parar();
            }
        }

        private bool JanelaMinimizada()
        {
            Form formularioPai = FindForm();
            // A control without a parent form counts as not minimized.
            return formularioPai != null && formularioPai.WindowState == FormWindowState.Minimized;
        }

        private void Iniciar()
        {
            // Returning early keeps repeated calls from resetting the frame clock while the
            // animation is already running.
            if (_temporizador.Enabled)
            {
                return;
            }
            if (!_relogio.IsRunning)
            {
                _relogio.Start();
            }
            // Resetting the last-frame instant here keeps the whole paused interval out of the
            // next step, because the stopwatch keeps running while the timer is stopped.
            _instanteUltimoQuadro = _relogio.Elapsed.TotalSeconds;
            _temporizador.Start();
        }

        private void Parar()
        {
            if (!_temporizador.Enabled)
            {
                return;
            }
            _temporizador.Stop();
        }

        private void Temporizador_Tick(object sender, EventArgs e)
        {
            double agora = _relogio.Elapsed.TotalSeconds;
            double transcorrido = agora - _instanteUltimoQuadro;
            _instanteUltimoQuadro = agora;
            // A step longer than 0.25 s, for example after a stall of 2 s, is replaced by 1/30 s
            // (about 0.033 s), so the scene advances one normal frame instead of jumping.
            if (transcorrido > 0.25)
            {
                transcorrido = 1.0 / 30.0;
            }
            GarantirMotor();
            _motor.AvancarQuadro(transcorrido);
            Invalidate();
        }

        private void GarantirMotor()
        {
            if (_motor == null)
            {
                // The motor is created on first use with the current client size; later size
                // changes reach it through OnResize.
                _motor = new MotorFundoAnimado(ClientSize);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            GarantirMotor();
            _motor.Desenhar(e.Graphics, ClientSize);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // A cena inteira é composta pelo motor do fundo animado; deixar
            // o Windows repintar o fundo padrão apenas cintilaria ao redimensionar.
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Starting is deferred until a handle exists, so the parent form and size can be
            // checked.
            AvaliarAnimacao();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            AvaliarAnimacao();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Before the motor exists there is nothing to resize, since it will take the client
            // size when it is created.
            if (_motor != null)
            {
                _motor.AtualizarArea(ClientSize);
            }
            AvaliarAnimacao();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_temporizador != null)
                {
                    // The timer is stopped and unhooked before the motor is disposed, so no tick
                    // can advance or paint a disposed motor.
                    _temporizador.Stop();
                    _temporizador.Tick -= Temporizador_Tick;
                    _temporizador.Dispose();
                }
                if (_relogio.IsRunning)
                {
                    _relogio.Stop();
                }
                if (_motor != null)
                {
                    _motor.Dispose();
                    _motor = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
