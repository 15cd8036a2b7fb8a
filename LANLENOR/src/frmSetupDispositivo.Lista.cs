/*
 * Fills and draws the lower list of stored setups. PreencherLista rebuilds the grid from mSetups,
 * keeping only the rows that pass the type pill and the text search. It then restores the
 * previously chosen setup by id, or falls back to the first row. A selection is followed through
 * SelecionarAsync, and mPreenchendo keeps the rebuild itself from triggering it. The header holds
 * the title, row count, type pills and search box, laid out by DisporCabecalhoDaLista in step with
 * the painting; custom cell painting adds icons to the type column and draws nickname plus device
 * id in the origin column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR {
   public partial class frmSetupDispositivo {
      // a lista de setups, no rodape, com as pilulas dos tipos na barra do titulo, e busca
      private const int ALTURA_CABECALHO_LISTA = 40, ALTURA_LINHA_LISTA = 28, ALTURA_TITULOS_LISTA = 30, ALTURA_RODAPE_LISTA = 28;
      private const int LARGURA_BUSCA_LISTA = 270; // a caixa reta de busca e as pilulas dos tipos dividem a barra do titulo
      /// <summary>
      /// Key of the pill that clears the type filter; the same key is used to look up its text.
      /// </summary>
      private const string PILULA_TODOS = "todos";

      private PainelEstilo4X pnlCabecalhoLista, pnlRodapeLista;
      private FaixaPilulas4X mPilulasTipo;
      private MolduraCampos4X mMolduraLista;
      /// <summary>
      /// Holds the type chosen by the pills; null shows every type.
      /// </summary>
      private int? mTipoFiltrado;
      /// <summary>
      /// Set while the grid is being rebuilt or cleared, so that AoMudarSelecao ignores the
      /// selection events those steps raise.
      /// </summary>
      private bool mPreenchendo;
      private Image mIconeReader, mIconeReaderBranco, mIconeGateway, mIconeGatewayBranco, mIconeLista;

      private void MontarLista() {
         mIconeLista = mEstilo.Icone("setup", 16, Tema4X.Acento, Estilo4X.FundoRodape);
         // The white variants are for selected rows, which use the same selection background that
         // MontarGradeDaLista sets on the grid.
         mIconeReader = mEstilo.Icone("dispositivo", 16, null, Tema4X.Fundo); mIconeReaderBranco = mEstilo.Icone("dispositivo", 16, Color.White, ColorTranslator.FromHtml("#362634"));
         mIconeGateway = mEstilo.Icone("mqtt", 16, null, Tema4X.Fundo); mIconeGatewayBranco = mEstilo.Icone("mqtt", 16, Color.White, ColorTranslator.FromHtml("#362634"));
         MontarCabecalhoDaLista(); MontarGradeDaLista();
         pnlRodapeLista = Estilo4X.NovoPainel("pnlRodapeLista", Estilo4X.FundoRodape, DockStyle.Bottom);
         pnlRodapeLista.Height = E(ALTURA_RODAPE_LISTA);
         pnlRodapeLista.Paint += DesenharRodapeDaLista;
         // The Fill grid goes in first, then the footer and the header, so the two docked strips
         // claim their edges before the grid fills the middle.
         pnlCartaoLista.Controls.Add(dgvDatos); pnlCartaoLista.Controls.Add(pnlRodapeLista); pnlCartaoLista.Controls.Add(pnlCabecalhoLista);
      }

      private void MontarCabecalhoDaLista() {
         pnlCabecalhoLista = Estilo4X.NovoPainel("pnlCabecalhoLista", Estilo4X.FundoRodape, DockStyle.Top);
         pnlCabecalhoLista.Height = E(ALTURA_CABECALHO_LISTA);
         pnlCabecalhoLista.Paint += DesenharCabecalhoDaLista;
         mMolduraLista = mEstilo.Guardar(new MolduraCampos4X(pnlCabecalhoLista, mEstilo.Escala));
         txt_buscar.Name = "txt_buscar";
         pnlCabecalhoLista.Controls.Add(txt_buscar);
         // The search box gets a search icon and the Ctrl+F hint; ProcessCmdKey handles the
         // shortcut itself.
         mMolduraLista.Registrar(txt_buscar, mEstilo.Icone("pesquisar", 16, Tema4X.Texto3, Tema4X.Fundo), "Ctrl+F");
         // Every change in the search text rebuilds the list.
         txt_buscar.TextChanged += (s, e) => Executar(PreencherLista, nameof(PreencherLista));
         // The cue text is applied when the box's handle is created, and AplicarIdioma applies it
         // again on a language change.
         txt_buscar.HandleCreated += (s, e) => Estilo4X.DicaDaCaixa(txt_buscar, TextosSetup.T("filtrarLista"));

         mPilulasTipo = new FaixaPilulas4X(mEstilo.Escala);
         mPilulasTipo.Name = "pilulasTipo";
         mPilulasTipo.BackColor = Estilo4X.FundoRodape;
         mPilulasTipo.PilulaAcionada += (s, e) => Executar(() => AcionarTipo(e.Pilula), nameof(AcionarTipo));
         pnlCabecalhoLista.Controls.Add(mPilulasTipo);
         pnlCabecalhoLista.Resize += (s, e) => Executar(DisporCabecalhoDaLista, nameof(DisporCabecalhoDaLista));
      }

      /// <summary>
      /// The search box is right-aligned and 270 wide, centered vertically above the 1-pixel bottom
      /// border. The pills take the space between the end of the title and the search box, minus a
      /// gap, and never go negative. With E(n) as n, a 900-wide header and a title ending at 200:
      /// the search box starts at 616, and the pills start at 218 with width 388. In ModoApoio the
      /// pills are hidden.
      /// </summary>
      private void DisporCabecalhoDaLista() {
         int margem = E(14), gap = E(10), altura = E(26);
         int larguraBusca = E(LARGURA_BUSCA_LISTA);
         int fim = pnlCabecalhoLista.ClientSize.Width - margem;
         Rectangle busca = new Rectangle(fim - larguraBusca, (pnlCabecalhoLista.Height - 1 - altura) / 2, larguraBusca, altura);
         mMolduraLista.DefinirArea(txt_buscar, busca);
         int inicio = FimDoTitulo() + E(18);
         mPilulasTipo.Visible = !ModoApoio;
         mPilulasTipo.Bounds = new Rectangle(inicio, 0, Math.Max(0, busca.Left - inicio - gap), pnlCabecalhoLista.Height - 1);
         pnlCabecalhoLista.Invalidate();
      }

      /// <summary>
      /// In ModoApoio with a type filter, the title names that type; otherwise it is the general
      /// title.
      /// </summary>
      private string TituloDaLista() {
         if (!ModoApoio || !FiltroTipo.HasValue) return TextosSetup.T("setupsGuardados");
         return TextosSetup.Formatar("setupsDe", SetupDispositivo.NomeDoTipo(FiltroTipo.Value));
      }
      /// <summary>
      /// This must mirror DesenharCabecalhoDaLista: left margin, icon, gap, bold title, gap, row
      /// count, then 14 more. If the drawing changes and this does not, the pills start in the
      /// wrong place and can overlap the title.
      /// </summary>
      private int FimDoTitulo() =>
         E(14) + mIconeLista.Width + E(8)
         + Estilo4X.Medir(TituloDaLista(), mEstilo.FonteNegrito).Width + E(8)
         + Estilo4X.Medir(dgvDatos.Rows.Count.ToString("N0", CultureInfo.CurrentCulture), mEstilo.FonteCodigoNegrito).Width + E(14);

      private void DesenharCabecalhoDaLista(object sender, PaintEventArgs e) {
         Graphics g = e.Graphics;
         int altura = pnlCabecalhoLista.Height;
         Estilo4X.DesenharLinhaDeBaixo(sender, e);
         g.DrawImage(mIconeLista, E(14), (altura - mIconeLista.Height) / 2, mIconeLista.Width, mIconeLista.Height);
         int x = E(14) + mIconeLista.Width + E(8);
         x += Estilo4X.Escrever(g, TituloDaLista(), mEstilo.FonteNegrito, Tema4X.Texto, x, 0, pnlCabecalhoLista.Width, altura - 1) + E(8);
         // The badge counts the rows currently in the grid after filtering, not the setups loaded
         // in mSetups.
         mEstilo.Contagem(g, dgvDatos.Rows.Count.ToString("N0", CultureInfo.CurrentCulture), x, altura / 2, Estilo4X.FundoContagem, Tema4X.Texto2);
      }

      // no modo de apoio a legenda das cores nao aparece
      private void DesenharRodapeDaLista(object sender, PaintEventArgs e) {
         Graphics g = e.Graphics;
         int altura = pnlRodapeLista.Height;
         Estilo4X.DesenharLinhaDeCima(g, pnlRodapeLista.Width);
         int fim = pnlRodapeLista.Width - E(14);
         // Legends are placed right to left. Each Legenda call returns the left edge it reached,
         // and the footer text gets whatever width remains.
         if (!ModoApoio) {
            fim = mEstilo.Legenda(g, TextosSetup.T("legendaExcluido"), Color.FromArgb(255, 180, 180), fim, altura) - E(14);
            fim = mEstilo.Legenda(g, TextosSetup.T("legendaInativo"), Color.Yellow, fim, altura) - E(14);
         }
         Estilo4X.Escrever(g, TextosSetup.T(ModoApoio ? "rodapeApoio" : "rodapeLista"), mEstilo.FontePequena, Tema4X.Texto2, E(14), 1, fim - E(14), altura - 1);
      }

      private void MontarGradeDaLista() {
         dgvDatos.Name = "dgvDatos";
         dgvDatos.Dock = DockStyle.Fill; dgvDatos.ReadOnly = true; dgvDatos.MultiSelect = false;
         dgvDatos.AllowUserToAddRows = false; dgvDatos.AllowUserToDeleteRows = false;
         dgvDatos.AllowUserToResizeRows = false; dgvDatos.AutoGenerateColumns = false;
         dgvDatos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
         mEstilo.EstilizarGrade(dgvDatos, ALTURA_LINHA_LISTA, ALTURA_TITULOS_LISTA);
         dgvDatos.DefaultCellStyle.SelectionBackColor = ColorTranslator.FromHtml("#362634");
         dgvDatos.DefaultCellStyle.SelectionForeColor = Color.White;
         // AcrescentarLinha passes cell values by position, so they must follow the order in which
         // these columns are added.
         Coluna("colId", 60).DefaultCellStyle.Font = mEstilo.FonteCodigoNegrito;
         DataGridViewColumn colSetup = Coluna("colSetup", 300);
         // The setup and comment columns share the leftover width 55:45, while the other columns
         // keep fixed widths.
         colSetup.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; colSetup.FillWeight = 55; colSetup.MinimumWidth = E(180);
         Coluna("colTipo", 110);
         DataGridViewColumn colParametros = Coluna("colParametros", 96);
         colParametros.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
         colParametros.DefaultCellStyle.Padding = new Padding(0, 0, E(10), 0);
         colParametros.DefaultCellStyle.Font = mEstilo.FonteCodigo;
         colParametros.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
         Coluna("colOrigem", 190);
         Coluna("colFirmware", 84);
         Coluna("colGuardadoEm", 136);
         DataGridViewColumn colComentario = Coluna("colComentario", 200);
         colComentario.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill; colComentario.FillWeight = 45; colComentario.MinimumWidth = E(110);
         dgvDatos.CellPainting += AoPintarLista;
         dgvDatos.SelectionChanged += (s, e) => AoMudarSelecao();
         // A double-click on the header row gives index -1; SetupDaLinha turns that into null, and
         // Escolher ignores null.
         dgvDatos.CellDoubleClick += (s, e) => Escolher(SetupDaLinha(e.RowIndex));
         dgvDatos.KeyDown += AoTeclarNaLista;
      }
      /// <summary>
      /// NotSortable keeps the rows in the order PreencherLista adds them from mSetups.
      /// </summary>
      private DataGridViewColumn Coluna(string nome, int largura) {
         var coluna = new DataGridViewTextBoxColumn { Name = nome, Width = E(largura), SortMode = DataGridViewColumnSortMode.NotSortable };
         dgvDatos.Columns.Add(coluna);
         return coluna;
      }
      /// <summary>
      /// Returns null for an out-of-range index or a row whose Tag is not a setup.
      /// </summary>
      private SetupDispositivo SetupDaLinha(int indice) => indice < 0 || indice >= dgvDatos.Rows.Count ? null : dgvDatos.Rows[indice].Tag as SetupDispositivo;
      /// <summary>
      /// A plain Enter is swallowed so the grid does not move to the next row, and the current row
      /// is offered as the choice instead.
      /// </summary>
      private void AoTeclarNaLista(object sender, KeyEventArgs e) {
         if (e.KeyCode == Keys.Return && e.Modifiers == Keys.None) {
            e.Handled = true; e.SuppressKeyPress = true;
            if (dgvDatos.CurrentRow != null) Escolher(SetupDaLinha(dgvDatos.CurrentRow.Index));
         }
      }

      // escolher uma linha mostra o setup na ficha de cima e os parametros dele na aba de baixo
      private void AoMudarSelecao() {
         // Does nothing during a rebuild or a write, and reselecting the setup already shown does
         // nothing either.
         if (mPreenchendo || mOcupado) return;
         SetupDispositivo setup = dgvDatos.SelectedRows.Count == 0 ? null : dgvDatos.SelectedRows[0].Tag as SetupDispositivo;
         if (setup != null && !ReferenceEquals(setup, mAtual)) ExecutarAsync(() => SelecionarAsync(setup), nameof(SelecionarAsync));
      }

      private void PreencherLista() {
         // The id is remembered, not the object. After a reload, mSetups holds new instances, so
         // the same setup is found again by id and, being a different object, is selected again so
         // that its items load.
         int? idAnterior = mAtual?.Id;
         mPreenchendo = true;
         try {
            dgvDatos.Rows.Clear();
            foreach (SetupDispositivo setup in mSetups) if (PassaNoFiltro(setup)) AcrescentarLinha(setup);
            // The selection is cleared so that EscolherLinha decides the row explicitly.
            dgvDatos.ClearSelection();
            dgvDatos.CurrentCell = null;
         } finally { mPreenchendo = false; }
         // After the rebuild, the pill counts, the total label and the header layout are
         // refreshed; the header width depends on the row count through FimDoTitulo.
         DefinirPilulasDeTipo();
         tslTotalResultado.Text = TextosSetup.Formatar("total", dgvDatos.Rows.Count);
         DisporCabecalhoDaLista();
         EscolherLinha(idAnterior);
      }
      private void AcrescentarLinha(SetupDispositivo setup) {
         int indice = dgvDatos.Rows.Add(setup.Id, setup.Nome, SetupDispositivo.NomeDoTipo(setup.Tipo), setup.TotalParametros.ToString("N0", CultureInfo.CurrentCulture), setup.Origem, setup.Firmware, DataHora(setup.GuardadoEm), setup.Comentario);
         dgvDatos.Rows[indice].Tag = setup;
         // A row color from the load is applied unless it is white. ToArgb is compared because
         // Color equality also compares names, so a white built from ARGB values would not equal
         // Color.White.
         if (mCorPorSetup.TryGetValue(setup.Id, out Color cor) && cor.ToArgb() != Color.White.ToArgb()) dgvDatos.Rows[indice].DefaultCellStyle.BackColor = cor;
      }
      /// <summary>
      /// Picks the row whose setup has the given id, or the first row when there is no id or no
      /// match. An empty grid clears the card instead.
      /// </summary>
      private void EscolherLinha(int? id) {
         int indice = dgvDatos.Rows.Count > 0 ? 0 : -1;
         // Every row received a SetupDispositivo Tag in AcrescentarLinha, so this cast holds.
         foreach (DataGridViewRow linha in dgvDatos.Rows) if (id.HasValue && ((SetupDispositivo)linha.Tag).Id == id.Value) { indice = linha.Index; break; }
         if (indice < 0) { LimparFicha(); return; }
         dgvDatos.CurrentCell = dgvDatos.Rows[indice].Cells[0];
         SetupDispositivo setup = SetupDaLinha(indice);
         // If setting CurrentCell already raised SelectionChanged, AoMudarSelecao has set mAtual
         // to this setup, and this reference check prevents a second load.
         if (!ReferenceEquals(setup, mAtual)) ExecutarAsync(() => SelecionarAsync(setup), nameof(SelecionarAsync));
      }
      /// <summary>
      /// Clears the selection under mPreenchendo, then bumps mGeracaoItens, so an item query still
      /// running for the old setup is discarded when it returns.
      /// </summary>
      private void LimparFicha() {
         mPreenchendo = true;
         try { dgvDatos.ClearSelection(); dgvDatos.CurrentCell = null; } finally { mPreenchendo = false; }
         mGeracaoItens++; mEscolhaPendente = null; mAtual = null;
         PreencherFicha(); MostrarParametros(null); AtualizarBotoes();
      }

      private bool PassaNoFiltro(SetupDispositivo setup) => (!mTipoFiltrado.HasValue || setup.Tipo == mTipoFiltrado.Value) && PassaNaBusca(setup);
      /// <summary>
      /// The trimmed search text is matched as a substring of name, comment, origin or id, ignoring
      /// case and accents, so "cafe" finds "Café". An empty search lets everything through.
      /// </summary>
      private bool PassaNaBusca(SetupDispositivo setup) {
         string texto = txt_buscar.Text.Trim();
         if (texto.Length == 0) return true;
         return Contem(setup.Nome, texto) || Contem(setup.Comentario, texto) || Contem(setup.Origem, texto) || Contem(setup.Id.ToString(CultureInfo.InvariantCulture), texto);
      }
      private static bool Contem(string texto, string parte) => !string.IsNullOrEmpty(texto) && CultureInfo.CurrentCulture.CompareInfo.IndexOf(texto, parte, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;

      /// <summary>
      /// The counts come from all loaded setups, not from the filtered rows; every setup whose type
      /// is not 0 counts as Gateway.
      /// </summary>
      private void DefinirPilulasDeTipo() {
         if (ModoApoio) return;
         int readers = mSetups.FindAll(x => x.Tipo == 0).Count;
         mPilulasTipo.Definir(new List<Pilula4X> {
            PilulaDeTipo(PILULA_TODOS, GradeParametros4X.Texto(PILULA_TODOS), mSetups.Count, null),
            PilulaDeTipo("reader", "Reader", readers, 0),
            PilulaDeTipo("gateway", "Gateway", mSetups.Count - readers, 1)
         });
      }
      /// <summary>
      /// A pill is marked when its type equals the current filter. The "all" pill carries null, so
      /// it is marked when no filter is set.
      /// </summary>
      private Pilula4X PilulaDeTipo(string chave, string texto, int quantos, int? tipo) =>
         new Pilula4X { Chave = chave, Texto = texto, Contagem = quantos, Marcada = mTipoFiltrado == tipo, Dados = tipo };

      private void AcionarTipo(Pilula4X pilula) { mTipoFiltrado = pilula.Dados as int?; PreencherLista(); }

      /// <summary>
      /// Only the type and origin cells are drawn by hand. Every other cell, and any row without a
      /// setup, keeps default painting, and header cells go to the shared header painter.
      /// </summary>
      private void AoPintarLista(object sender, DataGridViewCellPaintingEventArgs e) {
         if (e.ColumnIndex < 0) return;
         if (e.RowIndex < 0) { Estilo4X.PintarTituloDeColuna(e); return; }
         SetupDispositivo setup = SetupDaLinha(e.RowIndex);
         string coluna = dgvDatos.Columns[e.ColumnIndex].Name;
         if (setup == null || (coluna != "colTipo" && coluna != "colOrigem")) return;
         bool marcada = (e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected;
         e.PaintBackground(e.CellBounds, marcada);
         e.Handled = true;
         int x = e.CellBounds.Left + e.CellStyle.Padding.Left + E(2);
         int altura = e.CellBounds.Height - 1;
         Color tinta = marcada ? e.CellStyle.SelectionForeColor : Tema4X.Texto;
         if (coluna == "colTipo") {
            // Type 1 uses the gateway icon and any other type the reader icon; the white variants
            // are used on selected rows.
            Image icone = setup.Tipo == 1 ? (marcada ? mIconeGatewayBranco : mIconeGateway) : (marcada ? mIconeReaderBranco : mIconeReader);
            e.Graphics.DrawImage(icone, x, e.CellBounds.Top + (altura - icone.Height) / 2, icone.Width, icone.Height);
            x += icone.Width + E(7);
            Estilo4X.Escrever(e.Graphics, SetupDispositivo.NomeDoTipo(setup.Tipo), mEstilo.FonteTexto, tinta, x, e.CellBounds.Top, e.CellBounds.Right - x, altura);
            return;
         }
         // Origem: o apelido, e o deviceId a direita dele
         if (!string.IsNullOrEmpty(setup.Apelido))
            x += Estilo4X.Escrever(e.Graphics, setup.Apelido, mEstilo.FonteTexto, tinta, x, e.CellBounds.Top, e.CellBounds.Right - x, altura) + E(5);
         // The device id is drawn in the code font after the nickname, in grey unless the row is
         // selected.
         Estilo4X.Escrever(e.Graphics, setup.DeviceId.ToString(CultureInfo.InvariantCulture), mEstilo.FonteCodigo, marcada ? tinta : Tema4X.Texto3, x, e.CellBounds.Top, e.CellBounds.Right - x, altura);
      }
   }
}
