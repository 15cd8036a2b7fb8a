/*
 * Holds the 4X visual identity and per-user navigation state: fixed palette colors, a logo drawn
 * from polygons in a 134 by 80 design space and scaled to any width, and an icon loaded once from
 * an embedded resource. A WinForms timer repeatedly re-applies that icon to the thread's open
 * windows. Recents and favorites are kept in memory, loaded once by Carregar, and rewritten in
 * full to a per-user tab-separated file after every change.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace LANLENOR.Class
{
	// Paleta de cores do 4X.
	public static class Tema4X
	{
		public static readonly Color Janela = Color.FromArgb(247, 248, 250);          //F7F8FA — painéis
		public static readonly Color Fundo = Color.FromArgb(255, 255, 255);           //FFFFFF — branco base

		public static readonly Color Borda = Color.FromArgb(217, 222, 230);           //D9DEE6
		public static readonly Color BordaCampo = Color.FromArgb(201, 209, 220);
		public static readonly Color Separador = Color.FromArgb(236, 239, 243);

		public static readonly Color Acento = Color.FromArgb(91, 63, 217);            //5B3FD9
		public static readonly Color AcentoSobMouse = Color.FromArgb(77, 51, 196);    //4D33C4
		public static readonly Color AcentoPressionado = Color.FromArgb(63, 43, 176); //3F2BB0
		/// <summary>
		/// The first argument is alpha 64 of 255, so the focus ring is a translucent version of
		/// Acento.
		/// </summary>
		public static readonly Color AnelFoco = Color.FromArgb(64, 91, 63, 217);      //405B3FD9
		public static readonly Color DicaFundo = Color.FromArgb(246, 243, 255);       //F6F3FF
		public static readonly Color DicaBorda = Color.FromArgb(220, 212, 255);       //DCD4FF

		public static readonly Color Texto = Color.FromArgb(26, 31, 43);              //1A1F2B
		public static readonly Color Texto2 = Color.FromArgb(90, 103, 128);           //5A6780
		public static readonly Color Texto3 = Color.FromArgb(143, 156, 181);          //8F9CB5
		public static readonly Color Atencao = Color.FromArgb(168, 106, 0);           //A86A00

		public static readonly Color BotaoJanelaSobMouse = Color.FromArgb(233, 236, 241);  //E9ECF1
		public static readonly Color FecharSobMouse = Color.FromArgb(196, 43, 28);         //C42B1C
	}

	// Logo 4X: o 4 e a barra descendente do X na cor principal, a barra ascendente na cor de destaque.
	// Toda em floats.
	public static class Marca4X
	{
		/// <summary>
		/// Every polygon coordinate below is in this 134 by 80 design space; Desenhar maps it to
		/// the requested width.
		/// </summary>
		private const float LARGURA_DESENHO = 134f;
		private const float ALTURA_DESENHO = 80f;

		private static readonly PointF[][] mPoligonosQuatro = new PointF[][]
		{
			new[] { Ponto(41f, 6f), Ponto(56f, 6f), Ponto(25f, 60f), Ponto(10f, 60f) },
			new[] { Ponto(44f, 6f), Ponto(56f, 6f), Ponto(56f, 74f), Ponto(44f, 74f) },
			new[] { Ponto(10f, 48f), Ponto(62f, 48f), Ponto(62f, 60f), Ponto(10f, 60f) }
		};
		private static readonly PointF[] mBarraDescendenteX = { Ponto(70f, 6f), Ponto(85f, 6f), Ponto(124f, 74f), Ponto(109f, 74f) };
		private static readonly PointF[] mBarraAscendenteX = { Ponto(109f, 6f), Ponto(124f, 6f), Ponto(85f, 74f), Ponto(70f, 74f) };

		public static float AlturaParaLargura(float largura)
		{
			// Keeps the design's aspect ratio: a width of 67 gives 67 * 80 / 134 = 40.
			return largura * ALTURA_DESENHO / LARGURA_DESENHO;
		}

		public static void Desenhar(Graphics g, float x, float y, float largura, Color corPrincipal, Color corDestaque)
		{
			// The same factor scales both axes, so the height follows AlturaParaLargura; a width
			// of 67 gives 0.5.
			float escala = largura / LARGURA_DESENHO;
			// Saving and restoring the state in finally keeps the translation, scale and smoothing
			// changes from leaking into the caller's Graphics, even if a fill throws.
			GraphicsState estado = g.Save();
			try
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;
				g.TranslateTransform(x, y);
				g.ScaleTransform(escala, escala);
				using (SolidBrush pincel = new SolidBrush(corPrincipal))
				{
					for (int i = 0; i < mPoligonosQuatro.Length; i++)
					{
						g.FillPolygon(pincel, mPoligonosQuatro[i]);
					}
					// The descending X bar shares the main brush with the 4, so only the ascending
					// bar takes the accent color.
					g.FillPolygon(pincel, mBarraDescendenteX);
				}
				using (SolidBrush pincel = new SolidBrush(corDestaque))
				{
					g.FillPolygon(pincel, mBarraAscendenteX);
				}
			}
			finally
			{
				g.Restore(estado);
			}
		}

		private static PointF Ponto(float x, float y)
		{
			return new PointF(x, y);
		}
	}

	// Ícone do 4X, lido do recurso incorporado e aplicado às janelas abertas da thread.
	internal static class Icone4X
	{
		private const string NOME_RECURSO = "SIA.Recursos4X.icone4x.ico";
		private const int INTERVALO_VARREDURA_MS = 400;

		private static System.Drawing.Icon mIcone;
		private static System.Drawing.Icon mIconePadraoWindows;
		private static bool mCarregamentoTentado;
		private static System.Windows.Forms.Timer mTimer;

		public static System.Drawing.Icon Obter()
		{
			// The flag is set before the load attempt, so a missing resource or a failed load is
			// not retried, and every later call returns null.
			if (mCarregamentoTentado)
			{
				return mIcone;
			}
			mCarregamentoTentado = true;
			try
			{
				using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(NOME_RECURSO))
				{
					if (stream != null)
					{
						mIcone = new System.Drawing.Icon(stream);
					}
				}
			}
			catch (System.Exception excecao)
			{
				ErroHelper.Registrar(excecao, "Icone4X.Obter");
			}
			return mIcone;
		}

		public static void Iniciar()
		{
			// Calling this again is harmless: the timer exists only once, and nothing starts when
			// no icon could be loaded.
			if (mTimer != null || Obter() == null)
			{
				return;
			}
			try
			{
				// A throwaway Form supplies the default icon reference; DeveReceberIcone compares
				// against it by reference to spot windows whose icon was never set.
				using (System.Windows.Forms.Form janela = new System.Windows.Forms.Form())
				{
					mIconePadraoWindows = janela.Icon;
				}
				mTimer = new System.Windows.Forms.Timer();
				mTimer.Interval = INTERVALO_VARREDURA_MS;
				mTimer.Tick += AoVarrerJanelas;
				mTimer.Start();
				// The first sweep runs immediately, so windows already open do not wait 400 ms for
				// the icon.
				AoVarrerJanelas(null, System.EventArgs.Empty);
			}
			catch (System.Exception excecao)
			{
				ErroHelper.Registrar(excecao, "Icone4X.Iniciar");
			}
		}

		public static void Aplicar(System.Windows.Forms.Form janela)
		{
			System.Drawing.Icon icone = Obter();
			if (janela == null || janela.IsDisposed || icone == null)
			{
				return;
			}
			// Reassigning only when the reference differs skips a redundant Icon set on each call.
			if (!ReferenceEquals(janela.Icon, icone))
			{
				janela.Icon = icone;
			}
		}

		private static void AoVarrerJanelas(object sender, System.EventArgs e)
		{
			try
			{
				foreach (System.Windows.Forms.Form janela in FormsAbertosHelper.ObterFormsDaThreadAtual())
				{
					if (DeveReceberIcone(janela))
					{
						// mIcone cannot be null here, because the timer only starts after Obter
						// has returned a loaded icon.
						janela.Icon = mIcone;
					}
				}
			}
			catch (System.Exception excecao)
			{
				ErroHelper.Registrar(excecao, "Icone4X.AoVarrerJanelas");
			}
		}

		// Só são tocadas as janelas com o ícone padrão do Windows e as da lista de logo antigo.
		private static bool DeveReceberIcone(System.Windows.Forms.Form janela)
		{
			System.Drawing.Icon atual = janela.Icon;
			if (ReferenceEquals(atual, mIcone))
			{
				return false;
			}
			// Matching uses the form type's short Name with ordinal comparison, so namespace and
			// case must match the set entries exactly.
			return ReferenceEquals(atual, mIconePadraoWindows) || mJanelasComLogoAntigo.Contains(janela.GetType().Name);
		}

		// Janelas que recebem o ícone mesmo tendo outro definido no designer.
		private static readonly System.Collections.Generic.HashSet<string> mJanelasComLogoAntigo =
			new System.Collections.Generic.HashSet<string>(System.StringComparer.Ordinal)
			{
				"frmPrincipal", "FormLogin4", "FormLogin3", "frmCadastroInicial",
				"frmCadastroNovoDispositivo", "filtroGenericoBD", "graficoSonda", "frmRecuperarSenha"
			};
	}

	// Uma abertura recente de item do menu.
	internal sealed class RegistroRecente4X
	{
		public string NomeItem { get; set; }
		public System.DateTime Quando { get; set; }
	}

	// Recentes e favoritos por usuário, gravados em %AppData%\SIA\4x como texto UTF-8 sem BOM,
	// com os campos separados por tabulação.
	internal sealed class Navegacao4X
	{
		/// <summary>
		/// Both limits are enforced on load as well as on change, so a hand-edited file cannot
		/// exceed them.
		/// </summary>
		public const int MAXIMO_RECENTES = 12;
		public const int MAXIMO_FAVORITOS = 9;

		/// <summary>
		/// Invariant culture with second precision; sub-second parts of DateTime.Now are lost on
		/// the round trip through the file.
		/// </summary>
		private const string FORMATO_DATA = "yyyy-MM-ddTHH:mm:ss";

		private readonly string mArquivo;
		private readonly System.Collections.Generic.List<RegistroRecente4X> mRecentes = new System.Collections.Generic.List<RegistroRecente4X>();
		private readonly System.Collections.Generic.List<string> mFavoritos = new System.Collections.Generic.List<string>();

		private Navegacao4X(string arquivo)
		{
			mArquivo = arquivo;
		}

		public System.Collections.Generic.IReadOnlyList<RegistroRecente4X> Recentes { get { return mRecentes; } }
		public System.Collections.Generic.IReadOnlyList<string> Favoritos { get { return mFavoritos; } }

		public static Navegacao4X Carregar(int idUsuario)
		{
			// Path.Combine is nested pairwise; the result is the 4x folder under the user's
			// roaming application data, with one file per user id.
			string pasta = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(
				System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "SIA"), "4x"));
			Navegacao4X navegacao = new Navegacao4X(System.IO.Path.Combine(pasta,
				"navegacao-" + idUsuario.ToString(System.Globalization.CultureInfo.InvariantCulture) + ".txt"));
			navegacao.LerArquivo();
			return navegacao;
		}

		public void RegistrarAbertura(string nomeItem)
		{
			if (string.IsNullOrEmpty(nomeItem))
			{
				return;
			}
			// Removing before inserting moves a reopened item to the front instead of duplicating
			// it; with 12 entries and a new name the list reaches 13, and RemoveRange drops index
			// 12.
			mRecentes.RemoveAll((RegistroRecente4X r) => r.NomeItem == nomeItem);
			mRecentes.Insert(0, new RegistroRecente4X { NomeItem = nomeItem, Quando = System.DateTime.Now });
			if (mRecentes.Count > MAXIMO_RECENTES)
			{
				mRecentes.RemoveRange(MAXIMO_RECENTES, mRecentes.Count - MAXIMO_RECENTES);
			}
			// Each change rewrites the whole file, favorites first, then recents in newest-first
			// order.
			GravarArquivo();
		}

		public bool EhFavorito(string nomeItem)
		{
			return mFavoritos.Contains(nomeItem);
		}

		// Devolve False quando o limite de favoritos já bate — o chamador avisa em vez de sumir em silêncio.
		public bool AlternarFavorito(string nomeItem)
		{
			if (string.IsNullOrEmpty(nomeItem))
			{
				return false;
			}
			// An existing favorite is removed and the method reports success, so this path never
			// hits the limit.
			if (mFavoritos.Remove(nomeItem))
			{
				GravarArquivo();
				return true;
			}
			// At 9 favorites, adding fails without touching the list or the file.
			if (mFavoritos.Count >= MAXIMO_FAVORITOS)
			{
				return false;
			}
			mFavoritos.Add(nomeItem);
			GravarArquivo();
			return true;
		}

		private void LerArquivo()
		{
			try
			{
				if (!System.IO.File.Exists(mArquivo))
				{
					return;
				}
				// Lines are interpreted in file order, so the recents keep the newest-first order
				// that GravarArquivo wrote; read errors are logged, leaving whatever lines were
				// already parsed.
				string[] linhas = System.IO.File.ReadAllLines(mArquivo, System.Text.Encoding.UTF8);
				for (int i = 0; i < linhas.Length; i++)
				{
					InterpretarLinha(linhas[i]);
				}
			}
			catch (System.Exception excecao)
			{
				ErroHelper.Registrar(excecao, "Navegacao4X.LerArquivo");
			}
		}

		// $note: nomes de item não contêm tab.
		private void InterpretarLinha(string linha)
		{
			// Splitting on tab gives the kind, the item name, and, for recents, the timestamp.
			string[] campos = (linha ?? string.Empty).Split((char)0x09);
			if (campos.Length < 2 || string.IsNullOrEmpty(campos[1]))
			{
				return;
			}
			// Duplicate favorites and any beyond the ninth are dropped silently.
			if (campos[0] == "F" && !mFavoritos.Contains(campos[1]) && mFavoritos.Count < MAXIMO_FAVORITOS)
			{
				mFavoritos.Add(campos[1]);
				return;
			}
			System.DateTime quando;
			// A recent line is kept only with a third field in exactly FORMATO_DATA; other kinds,
			// malformed dates and entries past the twelfth are ignored.
			if (campos[0] == "R" && campos.Length >= 3 && mRecentes.Count < MAXIMO_RECENTES
				&& System.DateTime.TryParseExact(campos[2], FORMATO_DATA, System.Globalization.CultureInfo.InvariantCulture,
					System.Globalization.DateTimeStyles.None, out quando))
			{
				mRecentes.Add(new RegistroRecente4X { NomeItem = campos[1], Quando = quando });
			}
		}

		private void GravarArquivo()
		{
			try
			{
				// CreateDirectory does nothing when the folder already exists.
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(mArquivo));
				System.Collections.Generic.List<string> linhas = new System.Collections.Generic.List<string>();
				foreach (string nomeItem in mFavoritos)
				{
					linhas.Add("F" + (char)0x09 + nomeItem);
				}
				foreach (RegistroRecente4X registro in mRecentes)
				{
					linhas.Add("R" + (char)0x09 + registro.NomeItem + (char)0x09
						+ registro.Quando.ToString(FORMATO_DATA, System.Globalization.CultureInfo.InvariantCulture));
				}
				// UTF8Encoding(false) writes no BOM. Failures are only logged, so the in-memory
				// lists keep the change even when the disk copy does not.
				System.IO.File.WriteAllLines(mArquivo, linhas, new System.Text.UTF8Encoding(false));
			}
			catch (System.Exception excecao)
			{
				ErroHelper.Registrar(excecao, "Navegacao4X.GravarArquivo");
			}
		}
	}
}
