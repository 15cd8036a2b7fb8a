using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LANLENOR.Class;

namespace LANLENOR
{
    /// <summary>
    /// Dono do <see cref="DataGridView"/> de uma aba de Configurar Dispositivo.
    /// Encapsula a montagem dinâmica a partir do <c>parametros.json</c>, a coluna
    /// "valor no dispositivo" separada da coluna <em>editável</em> "novos valores"
    ///, o filtrar e o coletar das alterações para envio.
    /// </summary>
    public sealed class GridParametros
    {
        public const string ColChave = "colChave", ColCatId = "colCatId",
            ColCategoria = "colCategoria", ColParametro = "colParametro", ColDescricao = "colDescricao",
            ColValor = "colValor", ColNovo = "colNovo", ColUnidade = "colUnidade",
            ColFaixa = "colFaixa", ColEstado = "colEstado";

        private readonly DataGridView _dgv;
        private readonly bool _remoto;
        private CatalogoDispositivo _catalogo;
        private bool _carregando;
        /// <summary>
        /// Keys are compared ignoring case, so the JSON key "Abc" and "abc" refer to the same row.
        /// </summary>
        private readonly Dictionary<string, DataGridViewRow> _linhas =
            new Dictionary<string, DataGridViewRow>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, JToken> _valoresDispositivo =
            new Dictionary<string, JToken>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, EstadoParametro> _estados = new Dictionary<string, EstadoParametro>(StringComparer.OrdinalIgnoreCase);

        private static readonly Color CorAlterado = ColorTranslator.FromHtml("#FFF4C2");
        private static readonly Color CorEnviando = ColorTranslator.FromHtml("#DDEBFF");
        private static readonly Color CorConfirmado = ColorTranslator.FromHtml("#DFF2DF");
        private static readonly Color CorErro = ColorTranslator.FromHtml("#FFB4B4");
        private static readonly Color CorSoLeitura = ColorTranslator.FromHtml("#F2F2F2");
        private static readonly Color CorPerigoso = ColorTranslator.FromHtml("#9C1C1C");

        /// <summary>
        /// Cria o gerador atrelado a um <see cref="DataGridView"/> já existente no
        /// designer. <paramref name="remoto"/> limita os campos textuais ao tamanho que
        /// cabe por mensagens SMS/MQTT.
        /// </summary>
        public GridParametros(DataGridView dgv, bool remoto)
        {
            _dgv = dgv ?? throw new ArgumentNullException(nameof(dgv));
            _remoto = remoto;
            ConfigurarGrid();
            ConfigurarColunas();
            ConfigurarEventos();
        }

        /// <summary>Total de linhas da grade (todas, independentemente do filtro).</summary>
        public int Total => _linhas.Count;

        /// <summary>Catálogo usado na última montagem.</summary>
        public CatalogoDispositivo Catalogo => _catalogo;

        /// <summary>Disparado após cada montagem.</summary>
        public event EventHandler Montado;

        /// <summary>Disparado a cada mudança de estado de uma linha.</summary>
        public event Action<string, EstadoParametro> EstadoMudou;

        /// <summary>Disparado após a aplicação do filtro de busca.</summary>
        public event EventHandler Filtrado;

        /// <summary>Filtro extra (ex.: aba "Ver Todos" — só leitura, só o que existe na placa).</summary>
        public Func<ParametroCatalogo, bool> FiltroExtra { get; set; }

        /// <summary>Ordem dentro da categoria quando ela tem várias sub-faixas, para mostrar
        /// Faixa de Precisão F1… depois F2… sem precisar de uma aba por faixa.</summary>
        public Func<ParametroCatalogo, int> SubOrdem { get; set; }

        /// <summary>
        /// Ações extras que a aba quer aplicar. A de Precisão usa isso para falar com o ESP,
        /// que é quem calcula a faixa — a placa no barramento só entende a tensão dos diodos.
        /// </summary>
        public Func<List<AlteracaoParametro>> AlteracoesExtras { get; set; }

        /// <summary>Todas as linhas da grade (visíveis e ocultas).</summary>
        public IEnumerable<DataGridViewRow> Linhas => _linhas.Values;

        /// <summary>Linha do DGV correspondente à chave do JSON. Usada pelas abas que
        /// pintam parâmetros fora do catálogo.</summary>
        public DataGridViewRow LinhaDe(string chave)
        {
            return chave != null && _linhas.TryGetValue(chave, out DataGridViewRow r) ? r : null;
        }

        /// <summary>Última leitura válida vinda do dispositivo.</summary>
        public DateTime? UltimaLeitura { get; private set; }

        /// <summary>Valor mais recente lido do dispositivo para a chave, se houver.</summary>
        public JToken ValorLido(string chave)
        {
            return chave != null && _valoresDispositivo.TryGetValue(chave, out JToken v) ? v : null;
        }

        #region Montagem

        private void ConfigurarGrid()
        {
            _dgv.AutoGenerateColumns = false;
            _dgv.AllowUserToAddRows = false;
            _dgv.AllowUserToDeleteRows = false;
            _dgv.AllowUserToResizeRows = false;
            _dgv.RowHeadersVisible = false;
            _dgv.MultiSelect = false;
            _dgv.SelectionMode = DataGridViewSelectionMode.CellSelect;
            // EditOnEnter opens the editor as soon as a cell is selected, which is what lets the
            // password TextBox handling apply immediately.
            _dgv.EditMode = DataGridViewEditMode.EditOnEnter;
            _dgv.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            _dgv.BackgroundColor = SystemColors.Window;
            _dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            _dgv.RowTemplate.Height = 23;
        }

        private void ConfigurarColunas()
        {
            _dgv.Columns.Clear();
            // The key column stays hidden and is not marked read-only.
            AdicionarColunaTexto(ColChave, 80, somenteLeitura: false).Visible = false;
            AdicionarColunaTexto(ColCatId, 45, true);
            AdicionarColunaTexto(ColCategoria, 170, true);
            AdicionarColunaTexto(ColParametro, 230, true);
            AdicionarColunaTexto(ColDescricao, 330, true);
            AdicionarColunaTexto(ColValor, 140, true);
            DataGridViewTextBoxColumn colNovo = new DataGridViewTextBoxColumn
            {
                Name = ColNovo,
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            _dgv.Columns.Add(colNovo);
            AdicionarColunaTexto(ColUnidade, 60, true);
            AdicionarColunaTexto(ColFaixa, 130, true);
            AdicionarColunaTexto(ColEstado, 150, true);
            AplicarTitulos();
        }

        private DataGridViewTextBoxColumn AdicionarColunaTexto(string nome, int largura, bool somenteLeitura)
        {
            DataGridViewTextBoxColumn coluna = new DataGridViewTextBoxColumn
            {
                Name = nome,
                Width = largura,
                ReadOnly = somenteLeitura,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            _dgv.Columns.Add(coluna);
            return coluna;
        }

        /// <summary>Reaplica o cabeçalho no idioma corrente.</summary>
        public void AplicarTitulos()
        {
            _dgv.Columns[ColCatId].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_CatId");
            _dgv.Columns[ColCategoria].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Categoria");
            _dgv.Columns[ColParametro].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Parametro");
            _dgv.Columns[ColDescricao].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Descricao");
            _dgv.Columns[ColValor].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Valor");
            _dgv.Columns[ColNovo].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Novo");
            _dgv.Columns[ColUnidade].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Unidade");
            _dgv.Columns[ColFaixa].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Faixa");
            _dgv.Columns[ColEstado].HeaderText = Class.LanguageManager.T("ConfigDispositivo_Col_Estado");
        }

        private void ConfigurarEventos()
        {
            _dgv.CurrentCellDirtyStateChanged += Dgv_CurrentCellDirtyStateChanged;
            _dgv.CellValueChanged += Dgv_CellValueChanged;
            _dgv.CellFormatting += Dgv_CellFormatting;
            _dgv.EditingControlShowing += Dgv_EditingControlShowing;
            _dgv.DataError += Dgv_DataError;
        }

        /// <summary>
        /// (Re)monta a grade a partir do catálogo, aplicando o filtro de aba.
        /// <paramref name="incluir"/> decide quais parâmetros pertencem à aba:
        /// Configurar Filtro (Filtro+Faixa+Peso+Tubo) usa o do filtro; Configurar
        /// Dispositivo (restante) usa o complemento.
        /// </summary>
        public void Montar(CatalogoDispositivo catalogo, Func<ParametroCatalogo, bool> incluir = null)
        {
            _catalogo = catalogo;
            // While _carregando is true, Dgv_CellValueChanged ignores edits, so filling the grid
            // never marks rows as Alterado. The finally block resets it even if building a row
            // throws.
            _carregando = true;
            try
            {
                _dgv.SuspendLayout();
                _dgv.Rows.Clear();
                _linhas.Clear();
                _estados.Clear();

                List<ParametroCatalogo> selecionados = new List<ParametroCatalogo>();
                foreach (ParametroCatalogo p in catalogo.Parametros)
                {
                    if (incluir == null || incluir(p))
                    {
                        selecionados.Add(p);
                    }
                }

                Dictionary<ParametroCatalogo, int> ordem = new Dictionary<ParametroCatalogo, int>();
                for (int i = 0; i < selecionados.Count; i++)
                {
                    ordem[selecionados[i]] = i;
                }
                Func<ParametroCatalogo, int> sub = SubOrdem;
                // List.Sort is not stable, so the catalogue position stored in ordem is the final
                // tie-breaker. Rows sort by category, then by SubOrdem when it is set and differs,
                // and otherwise keep catalogue order.
                selecionados.Sort((a, b) =>
                    a.Categoria != b.Categoria ? a.Categoria.CompareTo(b.Categoria)
                    : sub == null || sub(a) == sub(b) ? ordem[a].CompareTo(ordem[b])
                    : sub(a).CompareTo(sub(b)));

                foreach (ParametroCatalogo p in selecionados)
                {
                    AdicionarLinha(p);
                }
            }
            finally
            {
                _dgv.ResumeLayout();
                _carregando = false;
            }
            // Montado is raised outside the try, so it fires only when building finished without
            // an exception.
            Montado?.Invoke(this, EventArgs.Empty);
        }

        private void AdicionarLinha(ParametroCatalogo p)
        {
            DataGridViewRow linha = new DataGridViewRow();
            linha.CreateCells(_dgv);
            // The row is not attached to the grid yet, so cells are indexed through the column
            // Index rather than by column name.
            linha.Cells[_dgv.Columns[ColChave].Index].Value = p.Chave;
            linha.Cells[_dgv.Columns[ColCatId].Index].Value = p.Categoria;
            linha.Cells[_dgv.Columns[ColCategoria].Index].Value = _catalogo.NomeCategoria(p.Categoria);
            linha.Cells[_dgv.Columns[ColParametro].Index].Value = p.Nome;
            linha.Cells[_dgv.Columns[ColDescricao].Index].Value = p.Descricao;
            linha.Cells[_dgv.Columns[ColUnidade].Index].Value = p.Unidade;
            linha.Cells[_dgv.Columns[ColFaixa].Index].Value = FormatoValorCatalogo.Faixa(p, MaxTexto(p));
            linha.Cells[_dgv.Columns[ColDescricao].Index].ToolTipText = p.Descricao;
            // The default text cell is replaced by a cell type that fits the parameter (checkbox,
            // combo or text).
            // Removed and inserted rather than assigned: Mono's cell collection inserts on assignment.
            linha.Cells.RemoveAt(_dgv.Columns[ColNovo].Index);
            linha.Cells.Insert(_dgv.Columns[ColNovo].Index, CriarCelulaNovo(p));
            linha.Tag = p;

            if (p.Perigoso)
            {
                linha.Cells[_dgv.Columns[ColParametro].Index].Style.ForeColor = CorPerigoso;
                linha.Cells[_dgv.Columns[ColParametro].Index].ToolTipText = Class.LanguageManager.T("ConfigDispositivo_Dica_Perigoso");
            }

            int idx = _dgv.Rows.Add(linha);
            DataGridViewRow adicionada = _dgv.Rows[idx];
            _linhas[p.Chave] = adicionada;

            if (!p.Editavel)
            {
                // The row is attached by now, so the name-based Cells indexer can be used.
                adicionada.Cells[ColNovo].ReadOnly = true;
                adicionada.Cells[ColNovo].Style.BackColor = CorSoLeitura;
            }

            // Starting state: readable parameters show nothing until read; write-only ones show
            // SoEscrita.
            DefinirEstado(p.Chave, p.Legivel ? EstadoParametro.Vazio : EstadoParametro.SoEscrita, null);
        }

        private DataGridViewCell CriarCelulaNovo(ParametroCatalogo p)
        {
            // Booleans and actions without an argument both use a two-state checkbox.
            if (p.Tipo == "bool" || p.AcaoSemArgumento)
            {
                // Só true/false (sem "indefinido").
                return new DataGridViewCheckBoxCell { ThreeState = false, Value = false };
            }
            // A list with no options falls through to a plain text cell.
            if (p.Tipo == "lista" && p.Opcoes.Count > 0)
            {
                return new DataGridViewComboBoxCell
                {
                    DataSource = new List<OpcaoCatalogo>(p.Opcoes),
                    DisplayMember = nameof(OpcaoCatalogo.Texto),
                    ValueMember = nameof(OpcaoCatalogo.Valor),
                    ValueType = typeof(long),
                    FlatStyle = FlatStyle.Flat
                };
            }
            // Texto / inteiro / hex / senha
            DataGridViewTextBoxCell celula = new DataGridViewTextBoxCell();
            if (p.EhTextual)
            {
                // Math.Max keeps at least one character allowed even when the catalogue limit is
                // zero or negative.
                celula.MaxInputLength = Math.Max(1, MaxTexto(p));
            }
            return celula;
        }

        private int MaxTexto(ParametroCatalogo p)
        {
            // The remote limit applies only when it is positive; otherwise the local MaxTexto is
            // used.
            if (_remoto && p.MaxRemoto > 0)
            {
                return p.MaxRemoto;
            }
            return p.MaxTexto;
        }

        #endregion

        #region Operações para o gerenciador

        /// <summary>Parâmetros cuja leitura é elegível (read_bits) — fila de auto-leitura.</summary>
        public IEnumerable<ParametroCatalogo> ParametrosLegiveis()
        {
            foreach (DataGridViewRow linha in _linhas.Values)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                if (p.Legivel)
                {
                    yield return p;
                }
            }
        }

        /// <summary>Exibe o valor lido do dispositivo e sincroniza com ele a célula
        /// "Novos Valores" (exceto senhas e ações).</summary>
        public void DefinirValorDispositivo(string chave, JToken valor)
        {
            if (!_linhas.TryGetValue(chave, out DataGridViewRow linha))
            {
                return;
            }
            ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
            // UltimaLeitura moves only when the key has no stored token yet or the stored token
            // differs from the new one.
            if (!_valoresDispositivo.TryGetValue(chave, out JToken anterior) || anterior != valor)
            {
                UltimaLeitura = DateTime.Now;
            }
            _valoresDispositivo[chave] = valor;

            // This is a programmatic write, so the flag stops it from being treated as a user
            // edit. The state is set to Lido explicitly after the finally block.
            _carregando = true;
            try
            {
                linha.Cells[ColValor].Value = FormatoValorCatalogo.Exibir(p, valor);
                bool podeSincronizar = p.Tipo != "senha" && !p.AcaoSemArgumento && p.Tipo != "acao";
                if (podeSincronizar)
                {
                    // Password and action cells are not overwritten, so a pending secret or
                    // trigger survives a refresh.
                    linha.Cells[ColNovo].Value = FormatoValorCatalogo.ValorCelula(p, valor);
                }
            }
            finally
            {
                _carregando = false;
            }
            DefinirEstado(chave, EstadoParametro.Lido, null);
        }

        /// <summary>Registra o estado da linha e pinta a cor de status.</summary>
        public void DefinirEstado(string chave, EstadoParametro estado, string detalhe = null)
        {
            if (!_linhas.TryGetValue(chave, out DataGridViewRow linha))
            {
                return;
            }
            _estados[chave] = estado;
            // The resource key is built from the enum name, for example
            // ConfigDispositivo_Estado_Alterado. Vazio shows blank text.
            string texto = estado == EstadoParametro.Vazio ? string.Empty
                : Class.LanguageManager.T("ConfigDispositivo_Estado_" + estado);
            if (!string.IsNullOrEmpty(detalhe))
            {
                // Detail is appended in parentheses, for example "Recusado (timeout)".
                texto += " (" + detalhe + ")";
            }
            linha.Cells[ColEstado].Value = texto;
            // Setting the row default BackColor leaves cell-level colours in place, such as the
            // read-only grey on ColNovo.
            linha.DefaultCellStyle.BackColor = CorDoEstado(estado);
            EstadoMudou?.Invoke(chave, estado);
        }

        /// <summary>Cópia dos valores lidos do dispositivo (reenvio depois da rotação).</summary>
        public Dictionary<string, JToken> ValoresDispositivo()
        {
            // This returns a copy, so callers can keep or change it without touching the grid's
            // own values.
            return new Dictionary<string, JToken>(_valoresDispositivo, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Estado atual da linha (vazio se a chave não existe).</summary>
        public EstadoParametro Estado(string chave)
        {
            // An unknown key reports Vazio rather than throwing.
            return _estados.TryGetValue(chave, out EstadoParametro e) ? e : EstadoParametro.Vazio;
        }

        private static Color CorDoEstado(EstadoParametro e)
        {
            switch (e)
            {
                case EstadoParametro.Alterado: return CorAlterado;
                case EstadoParametro.Lendo:
                case EstadoParametro.Enviando:
                case EstadoParametro.NaFila: return CorEnviando;
                case EstadoParametro.Confirmado:
                case EstadoParametro.Gravado: return CorConfirmado;
                case EstadoParametro.Recusado:
                case EstadoParametro.SemResposta: return CorErro;
                default: return Color.Empty;
            }
        }

        /// <summary>Alterações pendentes da aba: linhas em estado <c>Alterado</c> com o
        /// novo valor convertido; o que não converte vira entrada com erro.</summary>
        public List<AlteracaoParametro> ObterAlteracoes()
        {
            List<AlteracaoParametro> alteracoes = new List<AlteracaoParametro>();
            foreach (KeyValuePair<string, DataGridViewRow> par in _linhas)
            {
                // Only Alterado rows are collected. A row in error stays out until it is edited
                // again.
                if (Estado(par.Key) != EstadoParametro.Alterado)
                {
                    continue;
                }
                ParametroCatalogo p = (ParametroCatalogo)par.Value.Tag;
                object celula = par.Value.Cells[ColNovo].Value;
                // When conversion fails, erro is set and the entry is still added, so the caller
                // can report it.
                FormatoValorCatalogo.Converter(p, celula, MaxTexto(p), out JToken valor, out string erro);
                alteracoes.Add(new AlteracaoParametro { Parametro = p, Valor = valor, ErroChave = erro });
            }
            // The delegate is read once so the null check and the call use the same instance.
            Func<List<AlteracaoParametro>> extras = AlteracoesExtras;
            if (extras != null)
            {
                List<AlteracaoParametro> adicionais = extras();
                if (adicionais != null)
                {
                    // Elas rodam primeiro: a precisão precisa valer antes dos tubos daquela faixa.
                    alteracoes.InsertRange(0, adicionais);
                }
            }
            return alteracoes;
        }

        /// <summary>Descarta as alterações pendentes: cada linha volta ao último valor
        /// conhecido do dispositivo (ou à célula vazia, se ainda não foi lido).</summary>
        public void DesfazerAlteracoes()
        {
            _carregando = true;
            try
            {
                foreach (KeyValuePair<string, DataGridViewRow> par in _linhas)
                {
                    ParametroCatalogo p = (ParametroCatalogo)par.Value.Tag;
                    bool conhecido = _valoresDispositivo.TryGetValue(par.Key, out JToken valor);
                    if (p.Tipo == "bool" || p.AcaoSemArgumento)
                    {
                        DataGridViewCell celula = par.Value.Cells[ColNovo];
                        // Actions always reset to unchecked. A bool is checked only when the
                        // device value is known and true.
                        celula.Value = conhecido && p.Tipo == "bool"
                            && FormatoValorCatalogo.ValorCelula(p, valor) is bool atual && atual;
                    }
                    else
                    {
                        // If the value was never read, the new-value cell is cleared.
                        par.Value.Cells[ColNovo].Value = conhecido ? FormatoValorCatalogo.ValorCelula(p, valor) : null;
                    }
                    EstadoParametro e = Estado(par.Key);
                    // Only pending or failed rows are reset. Lido, Confirmado and Gravado states
                    // are kept.
                    if (e == EstadoParametro.Alterado || e == EstadoParametro.Recusado
                        || e == EstadoParametro.SemResposta)
                    {
                        DefinirEstado(par.Key, conhecido ? EstadoParametro.Lido
                            : (p.Legivel ? EstadoParametro.Vazio : EstadoParametro.SoEscrita), null);
                    }
                }
            }
            finally
            {
                _carregando = false;
            }
        }

        /// <summary>Confirmação do dispositivo: atualiza as células de valor e estado.</summary>
        public void ConfirmarValor(string chave, JToken valor)
        {
            if (!_linhas.TryGetValue(chave, out DataGridViewRow linha))
            {
                return;
            }
            ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
            // Only readable parameters store the confirmed value as the device value. For
            // write-only passwords and actions, the typed input is cleared instead.
            if (p.Legivel)
            {
                _valoresDispositivo[chave] = valor;
                linha.Cells[ColValor].Value = FormatoValorCatalogo.Exibir(p, valor);
            }
            else if (p.Tipo == "senha" || p.Tipo == "acao")
            {
                _carregando = true;
                try
                {
                    // An action without an argument goes back to an unchecked box, not null,
                    // because its cell is a checkbox.
                    linha.Cells[ColNovo].Value = p.AcaoSemArgumento ? (object)false : null;
                }
                finally
                {
                    _carregando = false;
                }
            }
            DefinirEstado(chave, EstadoParametro.Confirmado, null);
        }

        /// <summary>Promove as linhas "confirmado" para "gravado" (na aba Configurar
        /// Dispositivo, ao concluir a aplicação com trava).</summary>
        public void MarcarConfirmadosComoGravados()
        {
            // The keys are copied first because DefinirEstado writes to _estados, and changing a
            // Dictionary while enumerating it throws.
            foreach (string chave in new List<string>(_estados.Keys))
            {
                if (_estados[chave] == EstadoParametro.Confirmado)
                {
                    DefinirEstado(chave, EstadoParametro.Gravado, null);
                }
            }
        }

        /// <summary>True se houver parâmetros confirmados ainda não gravados na aba.</summary>
        public bool TemEnviadosNaoGravados()
        {
            foreach (EstadoParametro e in _estados.Values)
            {
                if (e == EstadoParametro.Confirmado)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Linhas da aba (visíveis e ocultas) com estado e colunas de texto,
        /// para a conferência da exportação.</summary>
        public List<LinhaExportacaoParametro> LinhasParaExportar()
        {
            List<LinhaExportacaoParametro> linhas = new List<LinhaExportacaoParametro>();
            // This walks _dgv.Rows rather than _linhas, so the export follows the displayed sort
            // order and includes hidden rows.
            foreach (DataGridViewRow linha in _dgv.Rows)
            {
                ParametroCatalogo p = linha.Tag as ParametroCatalogo;
                if (p == null)
                {
                    continue;
                }
                // dev stays null when the parameter was never read.
                _valoresDispositivo.TryGetValue(p.Chave, out JToken dev);
                linhas.Add(new LinhaExportacaoParametro
                {
                    Parametro = p,
                    Categoria = TextoCelulaExportacao(linha, ColCategoria),
                    ValorDispositivo = dev,
                    ValorExibido = TextoCelulaExportacao(linha, ColValor),
                    NovoValor = TextoNovoValorExportacao(p, linha.Cells[ColNovo].Value),
                    Faixa = TextoCelulaExportacao(linha, ColFaixa),
                    Estado = Estado(p.Chave),
                    EstadoTexto = TextoCelulaExportacao(linha, ColEstado)
                });
            }
            return linhas;
        }

        private static string TextoCelulaExportacao(DataGridViewRow r, string coluna)
        {
            return Convert.ToString(r.Cells[coluna].Value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private static string TextoNovoValorExportacao(ParametroCatalogo p, object valor)
        {
            // Password contents and action triggers are never exported.
            if (valor == null || p.Tipo == "senha" || p.AcaoSemArgumento)
            {
                return string.Empty;
            }
            if (valor is bool b)
            {
                return b ? Class.LanguageManager.T("ConfigDispositivo_Sim") : Class.LanguageManager.T("ConfigDispositivo_Nao");
            }
            // List values are exported as the option text, not the stored number.
            if (p.Tipo == "lista" && p.Opcoes.Count > 0 && (valor is long || valor is int))
            {
                return FormatoValorCatalogo.TextoOpcao(p, Convert.ToInt64(valor, CultureInfo.InvariantCulture));
            }
            return Convert.ToString(valor, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        /// <summary>Metadados do parâmetro (unidade, escala, limites de texto) ou nulo.</summary>
        public ParametroCatalogo ParametroPorChave(string chave)
        {
            // Null or empty keys return null without looking up the dictionary.
            return !string.IsNullOrEmpty(chave) && _linhas.TryGetValue(chave, out DataGridViewRow l) ? l.Tag as ParametroCatalogo : null;
        }

        /// <summary>Tamanho máximo do campo textual no contexto atual (local ou MQTT).</summary>
        public int MaxTextoDe(ParametroCatalogo p)
        {
            return p != null ? MaxTexto(p) : 0;
        }

        /// <summary>Texto exibido na coluna "Valor".</summary>
        public string TextoValorDispositivo(ParametroCatalogo p)
        {
            if (p == null || !_linhas.TryGetValue(p.Chave, out DataGridViewRow l))
            {
                return string.Empty;
            }
            return Convert.ToString(l.Cells[ColValor].Value, CultureInfo.CurrentCulture) ?? string.Empty;
        }

        /// <summary>Grava na célula "novos valores" o resultado da importação.
        /// Retorna true se ficou <c>Alterado</c> para envio.</summary>
        public bool DefinirNovoValorImportado(string chave, object celula)
        {
            if (!_linhas.TryGetValue(chave, out DataGridViewRow linha))
            {
                return false;
            }
            ParametroCatalogo p = linha.Tag as ParametroCatalogo;
            if (p == null || !p.Editavel)
            {
                return false;
            }
            // A pending edit is committed first, so it cannot later overwrite the imported value.
            if (_dgv.IsCurrentCellInEditMode)
            {
                _dgv.EndEdit();
            }
            // _carregando is false here, so Dgv_CellValueChanged runs and decides the state that
            // is returned next.
            linha.Cells[ColNovo].Value = celula;
            return Estado(chave) == EstadoParametro.Alterado;
        }

        /// <summary>Aplica o filtro da area de busca por categoria e texto.</summary>
        public void Filtrar(int categoria, string busca)
        {
            string b = (busca ?? string.Empty).Trim();
            // Ocultar a linha da célula corrente gera InvalidOperationException no DataGridView; tira a seleção antes.
            _dgv.CurrentCell = null;
            foreach (DataGridViewRow linha in _linhas.Values)
            {
                ParametroCatalogo p = (ParametroCatalogo)linha.Tag;
                // A category of zero or less means all categories.
                bool porCategoria = categoria <= 0 || p.Categoria == categoria;
                bool porBusca = b.Length == 0
                    || Contem(p.Nome, b) || Contem(p.Descricao, b) || Contem(p.Chave, b);
                // FiltroExtra is checked on every filter, so a tab's extra restriction applies
                // together with the search.
                linha.Visible = porCategoria && porBusca && (FiltroExtra == null || FiltroExtra(p));
            }
            Filtrado?.Invoke(this, EventArgs.Empty);
        }

        private static bool Contem(string texto, string parte)
        {
            // IgnoreNonSpace ignores accents, so "funcao" finds "Função". A null field never
            // matches.
            return texto != null && CultureInfo.CurrentCulture.CompareInfo.IndexOf(
                texto, parte, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) >= 0;
        }

        #endregion

        #region Eventos do grid

        private void Dgv_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Confirma de imediato a célula do checkbox/combo para o CellValueChanged
            // disparar na hora, sem precisar que a célula saia de foco.
            if (!_dgv.IsCurrentCellDirty || _dgv.CurrentCell == null)
            {
                return;
            }
            // Text cells are left alone, so typed text is committed only when the cell loses
            // focus.
            if (_dgv.CurrentCell is DataGridViewCheckBoxCell || _dgv.CurrentCell is DataGridViewComboBoxCell)
            {
                _dgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void Dgv_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Programmatic writes and columns other than ColNovo are ignored.
            if (_carregando || e.RowIndex < 0 || _dgv.Columns[e.ColumnIndex].Name != ColNovo)
            {
                return;
            }
            DataGridViewRow linha = _dgv.Rows[e.RowIndex];
            ParametroCatalogo p = linha.Tag as ParametroCatalogo;
            if (p == null || !p.Editavel)
            {
                return;
            }
            object atual = linha.Cells[ColNovo].Value;
            // For an action without an argument, an unchecked box counts as empty. Only a checked
            // box asks for the action to be sent.
            bool vazio = atual == null || (atual is string s && s.Length == 0)
                || (p.AcaoSemArgumento && !(atual is bool b && b));
            bool comparavel = _valoresDispositivo.TryGetValue(p.Chave, out JToken atualDispositivo);
            // && binds tighter than ||. The row goes back to a neutral state when a readable value
            // matches the device text, or when a write-only value is empty. Everything else
            // becomes Alterado.
            if (comparavel && p.Legivel
                && string.Equals(Convert.ToString(FormatoValorCatalogo.ValorCelula(p, atualDispositivo), CultureInfo.CurrentCulture),
                                 Convert.ToString(atual, CultureInfo.CurrentCulture), StringComparison.Ordinal)
                || vazio && !p.Legivel)
            {
                // Reverting to neutral gives Lido if a device value is known, otherwise Vazio or
                // SoEscrita, the same rule used when the row is built.
                DefinirEstado(p.Chave, comparavel ? EstadoParametro.Lido
                    : (p.Legivel ? EstadoParametro.Vazio : EstadoParametro.SoEscrita), null);
            }
            else
            {
                DefinirEstado(p.Chave, EstadoParametro.Alterado, null);
            }
        }

        private void Dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || _dgv.Columns[e.ColumnIndex].Name != ColNovo)
            {
                return;
            }
            ParametroCatalogo p = _dgv.Rows[e.RowIndex].Tag as ParametroCatalogo;
            if (p == null || p.Tipo != "senha")
            {
                return;
            }
            if (e.Value is string s && s.Length > 0)
            {
                // The mask keeps the length of the value but hides its characters.
                e.Value = new string('●', s.Length);
                e.FormattingApplied = true;
            }
        }

        private void Dgv_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // Senha: o campo em edição mostra bolinhas mas não perde o caractere hexa
            // ("combo box mostrando o caractere em modo bolinha").
            if (!(e.Control is TextBox caixa) || _dgv.CurrentCell == null)
            {
                return;
            }
            ParametroCatalogo p = _dgv.Rows[_dgv.CurrentCell.RowIndex].Tag as ParametroCatalogo;
            // This is reset on every edit because the grid reuses the same TextBox for all rows.
            caixa.UseSystemPasswordChar = p != null && p.Tipo == "senha";
        }

        private void Dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Erro de formatação não derruba a grade.
            e.ThrowException = false;
        }

        #endregion
    }
}
