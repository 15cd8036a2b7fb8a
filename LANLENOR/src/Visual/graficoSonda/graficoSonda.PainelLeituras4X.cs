#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Npgsql;
using LANLENOR.Class;

namespace LANLENOR.Visual.graficoSonda;

public partial class graficoSonda : Form, IFormularioTraduzivel
{
    // ------------------------------------------------------------------
    // Menu de leitura vazia — revisão 4X
    // ------------------------------------------------------------------

    private void AbrirMenuVazio4X(LinhaSonda4X linha)
    {
        // Only one empty-reading menu exists at a time. Any previous one is closed, and so
        // confirmed, before the new one is built.
        FecharMenuVazio4X();

        PainelVazio4X painel = new PainelVazio4X(this, linha);
        ToolStripControlHost host = new ToolStripControlHost(painel)
        {
            Margin = Padding.Empty,
            Padding = Padding.Empty,
            AutoSize = false,
            Size = painel.Size
        };

        mMenuVazio4X = new ToolStripDropDown
        {
            Padding = Padding.Empty,
            AutoClose = true,
            DropShadowEnabled = true
        };
        mMenuVazio4X.Items.Add(host);
        // Every way of closing the dropdown confirms the panel: clicking outside, AutoClose, or
        // FecharMenuVazio4X. There is no cancel path here.
        mMenuVazio4X.Closed += (_, _2) => painel.Confirmar();

        // The menu opens just under the clock area of the row, offset by a scaled 4 pixels.
        Point ponto = new Point(linha.AreaRelogio.Left, linha.AreaRelogio.Bottom + E4X(4));
        mMenuVazio4X.Show(linha.Painel, ponto);
        // Focus is set after Show, because the field is not in a shown window until then.
        painel.FocarCampo();
    }

    /// <summary>Fecha o menu de leitura vazia, se houver um aberto.</summary>
    private void FecharMenuVazio4X()
    {
        if (mMenuVazio4X != null)
        {
            // The field is cleared before Close so anything that runs during closing, including
            // the Closed handler, already sees no menu open. A second call to FecharMenuVazio4X
            // then does nothing instead of closing and disposing the same dropdown twice.
            ToolStripDropDown aFechar = mMenuVazio4X;
            mMenuVazio4X = null;

            aFechar.Close();
            aFechar.Dispose();
        }
    }

    private void ExecutarPasso4XDaTela(Action passo, string nome) => ExecutarPasso4X(passo, nome);

    // ------------------------------------------------------------------
    // Janela Vazios de Leitura — revisão 4X
    // ------------------------------------------------------------------

    /// <summary>
    /// Abre a janela Vazios de Leitura a partir do menu da tela ou da alça da barra.
    /// O que foi combinado so é aplicado pelo OK — cancelar a janela nao mexe em nada.
    /// </summary>
    private void AbrirJanelaVazios4X()
    {
        FecharMenuVazio4X();

        List<dlgVaziosGrafico4X.SondaDaJanela> lista = new List<dlgVaziosGrafico4X.SondaDaJanela>();
        foreach (LinhaSonda4X l in mLinhas4X)
        {
            RegraVazio4X propria = RegraDaSonda4X(l.IdSonda);
            lista.Add(new dlgVaziosGrafico4X.SondaDaJanela
            {
                IdSonda = l.IdSonda,
                Nome = l.Nome,
                Cor = l.Nivel != null ? l.Nivel.Cor : Tema4X.Texto3,
                UsaPropria = propria != null && propria.UsaPropria,
                LimiteSegundos = propria != null ? propria.LimiteSegundos : LimiteGeralSegundos4X(),
                Eliminar = propria != null && propria.Eliminar
            });
        }

        using dlgVaziosGrafico4X janela = new dlgVaziosGrafico4X(
            LimiteGeralSegundos4X(),
            mRegraGeral4X != null && mRegraGeral4X.Eliminar,
            1200,
            lista);

        // Cancelling returns before any rule is touched. Nothing below runs unless the user
        // pressed OK.
        if (janela.ShowDialog(this) != DialogResult.OK)
            return;

        List<KeyValuePair<string, RegraVazio4X>> alteradas = new List<KeyValuePair<string, RegraVazio4X>>();

        // A geral é sempre guardada, mesmo sem ter mudado.
        mRegraGeral4X = new RegraVazio4X
        {
            UsaPropria = true,
            LimiteSegundos = janela.LimiteGeralSegundos,
            Eliminar = janela.EliminarTodos
        };
        // A null key marks the general rule in the list passed to AoMudarRegras4X. Per-probe
        // entries use the probe id as the key.
        alteradas.Add(new KeyValuePair<string, RegraVazio4X>(null, mRegraGeral4X));

        foreach (dlgVaziosGrafico4X.SondaDaJanela s in janela.Sondas)
        {
            RegraVazio4X atual = RegraDaSonda4X(s.IdSonda);

            // Só guarda quem tem esperança própria ou eliminar — senão deixa de haver sobrecarga
            // e ela segue o que vale pros demais.
            if (!s.UsaPropria && !s.Eliminar && atual == null)
                continue;

            RegraVazio4X r = new RegraVazio4X
            {
                UsaPropria = s.UsaPropria,
                LimiteSegundos = s.LimiteSegundos,
                Eliminar = s.Eliminar
            };
            mRegrasSonda4X[s.IdSonda] = r;
            alteradas.Add(new KeyValuePair<string, RegraVazio4X>(s.IdSonda, r));
        }

        // Aplica de uma vez só.
        AoMudarRegras4X(alteradas);
    }

    // ------------------------------------------------------------------
    // Painel das leituras do outro lado do gráfico — revisão 4X
    // ------------------------------------------------------------------

    /// <summary>
    /// Monta o painel da Leituras: os botões do topo, a lista por sonda, a grade
    /// e a faixa de leituras novas. Retorna o corpo do cartão.
    /// </summary>
    private PainelEstilo4X MontarLeituras4X()
    {
        LerColunasGuardadas4X();
        mIconeAbrirTodas4X = mEstilo4X.Icone("abrir-todas", 16, Tema4X.Acento, Tema4X.Janela);
        mIconeFecharTodas4X = mEstilo4X.Icone("fechar-todas", 16, Tema4X.Acento, Tema4X.Janela);
        mIconeFecharAviso4X = mEstilo4X.Icone("fechar", 16, Tema4X.Texto2, Tema4X.DicaFundo);

        mAcaoColunas4X = mCabecalhoLeituras4X.Acrescentar(new AcaoCartao4X
        {
            Icone = mEstilo4X.Icone("colunas", 16, Tema4X.Texto2, Tema4X.Janela),
            Texto = () => Texto4X("colunasDe", mColunas4X.Count, 50),
            Dica = () => Texto4X("dicaColunas"),
            Clique = (_, _) => ExecutarPasso4X(AbrirMenuColunas4X, "colunas")
        });

        mAcaoAbrirTodas4X = mCabecalhoLeituras4X.Acrescentar(new AcaoCartao4X
        {
            Icone = mIconeAbrirTodas4X,
            Dica = () => mListaLeituras4X != null && mListaLeituras4X.TodasAbertas
                ? Texto4X("fecharTodas") : Texto4X("abrirTodas"),
            Clique = (_, _) => ExecutarPasso4X(AlternarTodasAbertas4X, "abrirTodas")
        });

        mCabecalhoLeituras4X.Acrescentar(new AcaoCartao4X
        {
            Texto = () => Texto4X("misturado"),
            Dica = () => Texto4X("dicaMisturado"),
            Escolhida = () => mMisturado4X,
            Clique = (_, _) => ExecutarPasso4X(() => EscolherModoLeituras4X(true), "misturado")
        });

        mCabecalhoLeituras4X.Acrescentar(new AcaoCartao4X
        {
            Texto = () => Texto4X("porSondaModo"),
            Dica = () => Texto4X("dicaPorSonda"),
            Escolhida = () => !mMisturado4X,
            Clique = (_, _) => ExecutarPasso4X(() => EscolherModoLeituras4X(false), "porSonda")
        });

        mListaLeituras4X = new ListaLeituras4X(mEstilo4X)
        {
            Name = "lstLeituras4X",
            Dock = DockStyle.Fill,
            Colunas = mColunas4X,
            TituloSonda = Texto4X("colSonda"),
            TituloDaColuna = TituloDaColuna4X,
            TextoDaCelula = TextoDaCelula4X,
            TextoDoTopicoAberto = TextoDoTopicoAberto4X,
            TextoMais = (sonda, quantas) => Texto4X("maisLeituras",
                quantas.ToString("N0", CultureInfo.CurrentCulture), sonda.Nome),
            TextoCarregando = Texto4X("carregandoLeituras"),
            TextoSemLeitura = Texto4X("nenhumaLeituraLista")
        };
        mListaLeituras4X.SondaClicado += id => ExecutarPasso4X(() => AoClicarTopico4X(id), "topico");
        mListaLeituras4X.LeituraClicada += (id, leitura) => ExecutarPasso4X(() =>
        {
            // The clicked reading is stored before handling the click, so the handler already sees
            // it as the current cut point.
            mLeituraDoCorte4X = leitura;
            AoClicarLeituraDaLista4X(id, leitura);
        }, "leitura");
        mListaLeituras4X.PrecisaDePagina += id => ExecutarPasso4X(() => CarregarPaginaSonda4X(id), "pagina");
        mListaLeituras4X.AbrirSondaInteiro += id => ExecutarPasso4X(() => AbrirSondaInteiro4X(id), "maisLeituras");

        mFaixaNovas4X = Estilo4X.NovoPainel("pnlLeiturasNovas4X", Tema4X.DicaFundo, DockStyle.Top);
        mFaixaNovas4X.Height = E4X(30);
        mFaixaNovas4X.Visible = false;
        mFaixaNovas4X.Paint += DesenharFaixaNovas4X;
        mFaixaNovas4X.MouseUp += AoClicarFaixaNovas4X;
        mFaixaNovas4X.MouseMove += (_, e) => mFaixaNovas4X.Cursor = mAreaVerNovas4X.Contains(e.Location) || mAreaFecharNovas4X.Contains(e.Location) ? Cursors.Hand : Cursors.Default;

        dgvDatosDesgasteTempo.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        dgvDatosDesgasteTempo.Margin = Padding.Empty;
        dgvDatosDesgasteTempo.Dock = DockStyle.Fill;
        dgvDatosDesgasteTempo.CellPainting += PintarSondaNaGrade4X;
        AplicarColunasNaGrade4X();

        PainelEstilo4X corpo = Estilo4X.NovoPainel("pnlConteudoLeituras4X", Tema4X.Fundo, DockStyle.Fill);
        corpo.Controls.Add(dgvDatosDesgasteTempo);
        corpo.Controls.Add(mListaLeituras4X);
        corpo.Controls.Add(mFaixaNovas4X);
        // The list is put in front of the grid so that the list, not the grid, is shown by
        // default.
        mListaLeituras4X.BringToFront();
        // Sending the banner to the back makes it dock first, so it claims the top strip before
        // the fill controls size themselves.
        mFaixaNovas4X.SendToBack();
        return corpo;
    }

    /// <summary>
    /// Liga o arrasto da divisória entre o gráfico e as Leituras.
    /// </summary>
    private void PrepararDivisoria4X()
    {
        mDivisoria4X = mColunaDireita4X.Controls["pnlDivisoria4X"];

        // The key carries the user id, so each user keeps their own height. An unreadable or
        // missing value falls through with no change.
        if (int.TryParse(Interruptor4X.Ler(LANLENOR.Visual.graficoSonda.graficoSonda.V4X_PREFERENCIA_LEITURAS
                + UsuarioRegras4X().ToString(CultureInfo.InvariantCulture), string.Empty),
            NumberStyles.Integer, CultureInfo.InvariantCulture, out int alturaGuardada)
            && alturaGuardada >= 200)
        {
            mCartaoLeituras4X.Height = E4X(alturaGuardada);
        }

        if (mDivisoria4X == null)
            return;

        mDivisoria4X.Cursor = Cursors.SizeNS;

        mDivisoria4X.Paint += DesenharDivisoria4X;

        mDivisoria4X.MouseDown += (_, e) =>
        {
            if (e.Button == MouseButtons.Left)
            {
                // Screen coordinates are used rather than e.Location, because the divider itself
                // moves while its height changes, which would make local coordinates drift.
                mArrasteInicioY4X = MousePosition.Y;
                mArrasteAltura4X = mCartaoLeituras4X.Height;
            }
        };

        mDivisoria4X.MouseMove += (_, e) =>
        {
            if (mArrasteInicioY4X >= 0)
                DefinirAlturaLeituras4X(mArrasteAltura4X - (MousePosition.Y - mArrasteInicioY4X));
        };

        mDivisoria4X.MouseUp += (_, e) =>
        {
            // A release without a matching left-button press saves nothing.
            if (mArrasteInicioY4X < 0)
                return;
            mArrasteInicioY4X = -1;

            // The saved height is in unscaled units, so it restores the same at another display
            // scale. For example, 450 pixels at scale 1.5 is saved as 300. The 0.5 floor keeps a
            // tiny or zero scale from inflating the stored value.
            int altura = (int)Math.Round(mCartaoLeituras4X.Height / Math.Max(0.5f, mEstilo4X.Escala));
            Interruptor4X.Gravar(
                LANLENOR.Visual.graficoSonda.graficoSonda.V4X_PREFERENCIA_LEITURAS
                    + UsuarioRegras4X().ToString(CultureInfo.InvariantCulture),
                altura.ToString(CultureInfo.InvariantCulture));
        };
    }

    /// <summary>
    /// Muda a altura do corpo das Leituras respeitando o mínimo e o espaço que a
    /// peça e a própria divisória precisam — sem isso dava para sumir com a peça.
    /// </summary>
    private void DefinirAlturaLeituras4X(int altura)
    {
        // The maximum leaves the minimum piece height plus the divider's own height free in the
        // right column.
        int maximo = mColunaDireita4X.ClientSize.Height - E4X(LANLENOR.Visual.graficoSonda.graficoSonda.V4X_ALTURA_PECA_MINIMA)
            - (mDivisoria4X == null ? 0 : mDivisoria4X.Height);

        // Min is applied before Max, so when the column is too short for both, the 200 minimum
        // wins over the computed maximum.
        int corrigida = Math.Max(E4X(200), Math.Min(maximo, altura));
        if (corrigida != mCartaoLeituras4X.Height)
            mCartaoLeituras4X.Height = corrigida;
    }

    private void DesenharDivisoria4X(object sender, PaintEventArgs e)
    {
        Control faixa = (Control)sender;
        int largura = E4X(40);
        // The grip mark is centred in the divider, with a fixed scaled thickness of 4.
        Rectangle marca = new Rectangle((faixa.Width - largura) / 2, (faixa.Height - E4X(4)) / 2, largura, E4X(4));
        Estilo4X.Preencher(e.Graphics, marca, E4X(2), Tema4X.BordaCampo);
    }

    // ------------------------------------------------------------------
    // Colunas da lista de leituras — revisão 4X
    // ------------------------------------------------------------------

    /// <summary>Chave com que as colunas ficam guardadas para este usuário.</summary>
    private string ChaveColunas4X() => LANLENOR.Visual.graficoSonda.graficoSonda.V4X_PREFERENCIA_COLUNAS + UsuarioRegras4X().ToString(CultureInfo.InvariantCulture);

    /// <summary>Lê as colunas guardadas e vira a padrão da tela quando não há nenhuma.</summary>
    private void LerColunasGuardadas4X()
    {
        mColunas4X.Clear();
        // Column 0 is always present and always first. The filter below rejects values of 0 or
        // less, so it is never duplicated from saved text.
        mColunas4X.Add(0);

        string guardada = Interruptor4X.Ler(ChaveColunas4X(), string.Empty);
        IEnumerable<int> candidatas = guardada.Length > 0
            ? guardada.Split(',').Select(t => int.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : -1)
            : LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNAS_PADRAO;

        foreach (int c in candidatas)
        {
            // Only the indexes 1 to 49 are accepted, and duplicates are dropped. This 50 is the
            // same bound that the header text shows as the maximum.
            if (c <= 0 || c >= 50 || mColunas4X.Contains(c))
                continue;
            mColunas4X.Add(c);
        }
    }

    /// <summary>Aplica um conjunto de colunas, guarda e atualiza tudo que depende do número delas.</summary>
    private void DefinirColunas4X(IEnumerable<int> colunas)
    {
        mColunas4X.Clear();
        mColunas4X.Add(0);
        foreach (int c in colunas)
        {
            if (c <= 0 || c >= 50 || mColunas4X.Contains(c))
                continue;
            mColunas4X.Add(c);
        }

        // Por ordem informativa — o que o usuário escolheu primeiro nunca vira a primeira
        // do lado do relógio só por isso.
        mColunas4X.Sort((a, b) => OrdemDaColuna4X(a).CompareTo(OrdemDaColuna4X(b)));

        // Saving happens on every change, under the per-user key, including column 0.
        Interruptor4X.Gravar(ChaveColunas4X(), string.Join(",", mColunas4X.Select(c => c.ToString(CultureInfo.InvariantCulture))));
        mListaLeituras4X.Colunas = mColunas4X;
        AplicarColunasNaGrade4X();
        mCabecalhoLeituras4X.Invalidate();
    }

    /// <summary>
    /// Posição de cada coluna na ordem informativa.
    /// </summary>
    private static int OrdemDaColuna4X(int coluna)
    {
        int posicao = Array.IndexOf(new[] { 0, 2, 1, 3, 10, 11, 4, 5, 6, 7, 8, 9 }, coluna);
        // Columns not in the fixed order go after all known ones, in numeric order. For example,
        // 20 gets 120 and 15 gets 115, so 15 comes first.
        return posicao < 0 ? 100 + coluna : posicao;
    }

    /// <summary>
    /// Mostra só as colunas escolhidas e dá a cada uma a largura da sua natureza.
    /// </summary>
    private void AplicarColunasNaGrade4X()
    {
        for (int coluna = 0; coluna < dgvDatosDesgasteTempo.Columns.Count; coluna++)
        {
            DataGridViewColumn c = dgvDatosDesgasteTempo.Columns[coluna];
            // The probe name column stays visible even when it is not among the chosen columns.
            c.Visible = coluna == LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNA_NOME_SONDA || mColunas4X.Contains(coluna);
            if (!c.Visible)
                continue;

            c.Width = E4X(coluna == LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNA_NOME_SONDA ? 94
                : coluna == 24 ? 220
                : coluna == 0 ? 118
                : coluna == 2 || coluna == 4 || coluna == 6 ? 56 : 96);
        }

        if (dgvDatosDesgasteTempo.Columns.Count > LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNA_NOME_SONDA)
            dgvDatosDesgasteTempo.Columns[LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNA_NOME_SONDA].DisplayIndex = 0;
    }

    /// <summary>Título de cada coluna — propositalmente curto, o cabeçalho não cabe mais que isso.</summary>
    private string TituloDaColuna4X(int coluna)
    {
        switch (coluna)
        {
            case 0: return Texto4X("colHora");
            case 1: return Texto4X("colEstadoLeitura");
            case 2: return Texto4X("colDesgasteLeitura");
            case 3: return Texto4X("colTaxa");
            case 4: return Texto4X("colBateria");
            case 5: return Texto4X("colTensao");
            case 6: return Texto4X("colSinal");
            case 7: return Texto4X("colContador");
            case 8: return Texto4X("colPerda");
            case 9: return Texto4X("colLatencia");
            // Columns without their own short title take the grid header, or just their number
            // when the grid has no such column.
            default: return coluna < dgvDatosDesgasteTempo.Columns.Count
                ? dgvDatosDesgasteTempo.Columns[coluna].HeaderText
                : coluna.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Nome da coluna no menu de colunas — um pouco mais explicado que no cabeçalho.</summary>
    private string RotuloNoMenu4X(int coluna) => coluna switch
    {
        6 => Texto4X("colSinalRssi"),
        0 => Texto4X("colDataHora"),
        _ => TituloDaColuna4X(coluna)
    };

    /// <summary>
    /// Formata o valor gravado no banco com a unidade da coluna.
    /// </summary>
    private static string TextoDaCelula4X(int coluna, string bruto)
    {
        string valor = (bruto ?? string.Empty).Trim();
        // Empty or blank values stay empty, with no unit attached.
        if (valor.Length == 0)
            return valor;

        string formato;
        string sufixo;
        switch (coluna)
        {
            case 2:
                formato = "0.##"; sufixo = " mm"; break;
            case 3:
                formato = "0.##"; sufixo = " mm/h"; break;
            case 4:
                formato = "0.#"; sufixo = "%"; break;
            case 5:
                formato = "0.##"; sufixo = " V"; break;
            case 6:
                formato = "0"; sufixo = " dBm"; break;
            case 8:
                formato = "0.#"; sufixo = "%"; break;
            case 9:
                formato = "0"; sufixo = " ms"; break;
            case 10:
                formato = "0.#"; sufixo = " °C"; break;
            default:
                return valor;
        }

        // The current culture is tried first, then the invariant culture, so values stored with a
        // dot still parse on a comma-decimal system. Output is always in the current culture: for
        // example, "1.5" in column 2 shows as "1,5 mm" under a comma culture. Text that parses in
        // neither culture is shown as is.
        if (double.TryParse(valor, NumberStyles.Float, CultureInfo.CurrentCulture, out double numero)
            || double.TryParse(valor, NumberStyles.Float, CultureInfo.InvariantCulture, out numero))
        {
            return numero.ToString(formato, CultureInfo.CurrentCulture) + sufixo;
        }
        return valor;
    }

    /// <summary>Texto do topo quando uma sonda está aberta — quantas leituras há e a partir de quando.</summary>
    private string TextoDoTopicoAberto4X(SondaLeituras4X sonda)
    {
        // Without a known first reading, the date part is left empty rather than showing a default
        // date.
        string desde = sonda.Desde.HasValue ? sonda.Desde.Value.ToString(Texto4X("formatoDataHora"), CultureInfo.CurrentCulture) : string.Empty;
        // One reading uses its own singular text; every other count, including 0, uses the plural
        // text.
        return sonda.Total == 1
            ? Texto4X("leituraUnica", desde)
            : Texto4X("leiturasDesde", sonda.Total.ToString("N0", CultureInfo.CurrentCulture), desde);
    }

    /// <summary>
    /// Bolinha da sonda na primeira coluna, na cor dela, igual ao que o gráfico mostra.
    /// </summary>
    private void PintarSondaNaGrade4X(object sender, DataGridViewCellPaintingEventArgs e)
    {
        // Headers, other columns and rows beyond the cached data fall back to normal grid
        // painting.
        if (e.RowIndex < 0 || e.ColumnIndex != LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNA_NOME_SONDA
            || e.RowIndex >= _cacheGridDesgaste.Count)
        {
            return;
        }

        string[] linha = _cacheGridDesgaste[e.RowIndex];
        string idSonda = linha != null && linha.Length > LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNA_SONDA_GRADE ? linha[LANLENOR.Visual.graficoSonda.graficoSonda.V4X_COLUNA_SONDA_GRADE] : null;
        LinhaSonda4X sonda = LinhaDe4X(idSonda);
        // A row whose probe is not among the current rows is painted normally, without a dot.
        if (sonda == null)
            return;

        // Only background, border and selection are painted by the grid. The dot and bold text are
        // drawn here, and Handled stops the grid from drawing the text a second time.
        e.Paint(e.CellBounds, DataGridViewPaintParts.Background
            | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
        Estilo4X.Ponto(e.Graphics, e.CellBounds.Left + E4X(LANLENOR.Visual.graficoSonda.graficoSonda.V4X_ESPACO), e.CellBounds.Top + e.CellBounds.Height / 2, E4X(8), sonda.Nivel != null ? sonda.Nivel.Cor : Tema4X.Texto3);

        // Selected rows use the grid's selection text colour so the name stays readable on the
        // highlight.
        Color cor = (e.State & DataGridViewElementStates.Selected) != 0 ? dgvDatosDesgasteTempo.DefaultCellStyle.SelectionForeColor : Tema4X.Texto;
        TextRenderer.DrawText(e.Graphics, Convert.ToString(e.FormattedValue, CultureInfo.CurrentCulture), mEstilo4X.FonteNegrito,
            new Rectangle(e.CellBounds.Left + E4X(18), e.CellBounds.Top, e.CellBounds.Width - E4X(20), e.CellBounds.Height),
            cor, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine
            | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        e.Handled = true;
    }

    /// <summary>
    /// Duas formas de ver a mesma informação: uma lista para abrir por sonda, ou a
    /// grade com tudo junto — misturado.
    /// </summary>
    private void EscolherModoLeituras4X(bool misturado)
    {
        // Choosing the mode already in use does nothing, so nothing is redrawn or reloaded.
        if (mMisturado4X == misturado)
            return;

        mMisturado4X = misturado;
        AplicarModoLeituras4X();
        // Open-all/close-all only applies to the per-probe list, so it is hidden in mixed mode.
        mAcaoAbrirTodas4X.Visivel = !misturado;
        AtualizarFaixaNovas4X();
        mCabecalhoLeituras4X.Invalidate();
    }

    private void AplicarModoLeituras4X()
    {
        mListaLeituras4X.Visible = !mMisturado4X;
        if (mMisturado4X)
        {
            dgvDatosDesgasteTempo.Visible = true;
            dgvDatosDesgasteTempo.BringToFront();
        }
        else
        {
            mListaLeituras4X.BringToFront();
            // The grid is hidden only once its handle exists.
            if (dgvDatosDesgasteTempo.IsHandleCreated)
                dgvDatosDesgasteTempo.Visible = false;
        }
    }

    /// <summary>Abre ou fecha todas as sondas de uma vez — clicar numa aberta depois segue a escolha de lá em diante.</summary>
    private void AlternarTodasAbertas4X()
    {
        bool abrir = !mListaLeituras4X.TodasAbertas;
        mListaLeituras4X.TodasAbertas = abrir;
        // Closing all keeps the probe selected in the chart open, so the list never goes fully
        // closed from this button.
        if (!abrir)
            mListaLeituras4X.Aberto = mSondaEscolhido4X;

        mAcaoAbrirTodas4X.Icone = abrir ? mIconeFecharTodas4X : mIconeAbrirTodas4X;
        mCabecalhoLeituras4X.Invalidate();
    }

    /// <summary>
    /// Numa lista só uma fica aberta de cada vez por padrão.
    /// </summary>
    private void AoClicarTopico4X(string id)
    {
        // While all probes are open, clicking a header switches to showing only that probe.
        if (mListaLeituras4X.TodasAbertas)
        {
            AbrirSondaInteiro4X(id);
            return;
        }

        // Clicking the header of the open probe closes it without changing the chart selection.
        if (string.Equals(mListaLeituras4X.Aberto, id, StringComparison.Ordinal))
        {
            mListaLeituras4X.Aberto = null;
            return;
        }

        mListaLeituras4X.Aberto = id;
        SelecionarSonda4X(id, true);
    }

    /// <summary>Abre só esta sonda na lista e a seleciona no gráfico.</summary>
    private void AbrirSondaInteiro4X(string id)
    {
        // The icon is reset along with TodasAbertas so the button does not keep showing "close
        // all".
        mListaLeituras4X.TodasAbertas = false;
        mAcaoAbrirTodas4X.Icone = mIconeAbrirTodas4X;
        mListaLeituras4X.Aberto = id;
        mCabecalhoLeituras4X.Invalidate();
        SelecionarSonda4X(id, true);
    }

    /// <summary>
    /// A sonda escolhida no gráfico vira a aberta da lista também.
    /// </summary>
    private void AoEscolherSondaNoGrafico4X(string id)
    {
        if (mListaLeituras4X == null)
            return;

        // While all are open, a chart selection does not collapse the others.
        if (!mListaLeituras4X.TodasAbertas)
            mListaLeituras4X.Aberto = id;

        // A highlighted reading from another probe is cleared, so the list never highlights a
        // reading outside the chosen probe.
        if (mDestaqueLista4X != null && !string.Equals(mDestaqueListaSonda4X, id, StringComparison.Ordinal))
            LimparDestaqueDaLista4X();
    }

    /// <summary>
    /// Repassa a lista atual das sondas com as leituras já guardadas por elas.
    /// </summary>
    private void AtualizarSensoresLista4X()
    {
        if (mListaLeituras4X == null)
            return;

        List<SondaLeituras4X> sondas = new List<SondaLeituras4X>();
        bool alguma_nova = false;

        foreach (LinhaSonda4X linha in mLinhas4X)
        {
            if (!mSensoresLista4X.TryGetValue(linha.IdSonda, out SondaLeituras4X sensor))
            {
                sensor = new SondaLeituras4X { Id = linha.IdSonda };
                mSensoresLista4X[linha.IdSonda] = sensor;
                alguma_nova = true;
            }

            sensor.Nome = linha.Nome;
            sensor.Cor = linha.Nivel != null ? linha.Nivel.Cor : Tema4X.Texto3;

            // O que já veio carregado — o total de verdade da sonda e a
            // leitura mais antiga, sem depender da página que já baixou.
            if (_dadosPorSonda != null && _dadosPorSonda.TryGetValue(linha.IdSonda, out Tuple<string, List<DateTime>, List<double>> dados)
                && dados.Item2 != null && dados.Item2.Count > 0)
            {
                // The total and first reading come from the data already loaded for the chart, not
                // from the list pages fetched so far. The list page count is used only when that
                // data is missing or empty.
                sensor.Total = ContagemReal4X(linha.IdSonda, dados.Item2.Count);
                sensor.Desde = dados.Item2[0];
            }
            else
            {
                sensor.Total = sensor.Leituras.Count;
                sensor.Desde = null;
            }

            sondas.Add(sensor);
        }

        mListaLeituras4X.Sondas.Clear();
        mListaLeituras4X.Sondas.AddRange(sondas);

        // The chart's probe becomes the default open one only when nothing is open and the top has
        // not been requested yet. A user's explicit closing after that is kept.
        if (!mListaLeituras4X.TodasAbertas && mListaLeituras4X.Aberto == null && !mTopoPedido4X)
            mListaLeituras4X.Aberto = mSondaEscolhido4X;

        mListaLeituras4X.Atualizar();

        // Sonda nova ou topo ainda não pedido carrega o topo; senão só busca as novas.
        if (mDadosCarregados4X)
        {
            // Only after data has loaded: a new probe or a top never requested triggers a full top
            // load, otherwise only newer readings are fetched.
            if (alguma_nova || !mTopoPedido4X)
                CarregarTopoLeituras4X();
            else
                BuscarLeiturasNovasDaLista4X();
        }
    }

    /// <summary>
    /// Descarta tudo que já estava carregado na lista.
    /// </summary>
    private void ReiniciarLeituras4X()
    {
        // Every probe is emptied and marked not loading and not finished, so the next load starts
        // from the top.
        mGeracaoLeituras4X++;
        mTopoPedido4X = false;
        foreach (SondaLeituras4X s in mSensoresLista4X.Values)
        {
            s.Leituras.Clear();
            s.Ultima = null;
            s.Fim = false;
            s.Carregando = false;
        }
        LimparDestaqueDaLista4X();
    }

    /// <summary>
    /// Filtro extra das consultas por sonda, sem alias de tabela.
    /// </summary>
    private string FiltroExtraLeituras4X(string coluna)
    {
        // The text uses the form's filter fields, while ParametrosExtraLeituras4X takes its values
        // as arguments. Callers must pass matching company and date flags, or the command will be
        // missing parameters the SQL names.
        string extra = _filtroIdEmpresa > 0 ? " AND pid_id_empresa = @empresa" : string.Empty;
        if (_modoFiltroData)
            extra += " AND pid_timestamp_utc >= @dataInicio AND pid_timestamp_utc <= @dataFim";
        return extra;
    }

    private void ParametrosExtraLeituras4X(NpgsqlCommand cmd, int empresa, bool porData, DateTime inicio, DateTime fim)
    {
        if (empresa > 0)
            cmd.Parameters.AddWithValue("@empresa", empresa);
        if (porData)
        {
            cmd.Parameters.AddWithValue("@dataInicio", inicio);
            cmd.Parameters.AddWithValue("@dataFim", fim);
        }
    }

    /// <summary>
    /// Mesma leitura da grade (mesmas colunas), cada uma com a sonda dela — a coluna de
    /// sonda muda de nome de acordo com o sensor.
    /// </summary>
    private List<KeyValuePair<string, LeituraLista4X>> LerLeituras4X(NpgsqlCommand cmd, string colunaSonda)
    {
        List<KeyValuePair<string, LeituraLista4X>> saida = new List<KeyValuePair<string, LeituraLista4X>>();
        using NpgsqlDataReader r = cmd.ExecuteReader(CommandBehavior.Default);
        while (r.Read())
        {
            // A row with an unreadable timestamp is kept with DateTime.MinValue rather than
            // dropped.
            if (!LerTimestampBrutoSafe(r, out DateTime hora))
                hora = DateTime.MinValue;

            LeituraLista4X l = new LeituraLista4X
            {
                Horario = hora,
                PidId = Convert.ToInt64(r.GetValue(r.GetOrdinal("pid_id_4x")), CultureInfo.InvariantCulture),
                Celulas = AnexarColunas4XMQTT(MontarLinhaGrid(r), r)
            };
            // The probe id is read from a column whose name the caller supplies, because it
            // differs between sensor types.
            saida.Add(new KeyValuePair<string, LeituraLista4X>(Convert.ToString(r.GetValue(r.GetOrdinal(colunaSonda)), CultureInfo.InvariantCulture), l));
        }
        return saida;
    }
}
