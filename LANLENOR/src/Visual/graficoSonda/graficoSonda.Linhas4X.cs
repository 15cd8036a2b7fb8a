using FontAwesome.Sharp;
using Npgsql;
using LANLENOR.BD;
using LANLENOR.Class;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WinForms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR.Visual.graficoSonda
{
    /// <summary>
    /// Sondas em quatro nos: uma faixa de periodo comum partilhada por todos os graficos.
    /// </summary>
    public partial class graficoSonda : Form, IFormularioTraduzivel
    {
        // Le as leituras e, por sonda, o perfil de alerta gravado com elas. Sem o
        // esquema novo, rebaixa ao que existe e o perfil fica de fora.
        private List<RegistroSonda4X> ConsultarRegistros4X(string[] sondas, string arquivo)
        {
            List<RegistroSonda4X> registros = new List<RegistroSonda4X>();
            if ((sondas == null || sondas.Length == 0) && string.IsNullOrEmpty(arquivo))
                return registros;

            ConexionNpgsqlPostgreSQL conexao = null;
            try
            {
                conexao = new ConexionNpgsqlPostgreSQL();
                NpgsqlConnection conn = conexao.getConexionPostgreSQL();
                System.Diagnostics.Stopwatch chrono = System.Diagnostics.Stopwatch.StartNew();
                // Tres esquemas possiveis, do mais novo ao mais antigo; cada nivel
                // reconhece a ausencia do ultimo (42703/42P01) e cai no seguinte:
                // com entrada/calibracao, com perfil, e o legado.
                string sql = SQL_REGISTROS_COM_ENTRADA4X;
                try
                {
                    LerRegistros4X(conn, sql, sondas, arquivo, registros);
                }
                catch (PostgresException ePerfil) when (ePerfil.SqlState == "42703" || ePerfil.SqlState == "42P01")
                {
                    // O esquema novo de entrada/calibracao nao esta aplicado: tenta o
                    // do perfil.
                    ErroHelper.Registrar(ePerfil, "graficoSonda.ConsultarRegistros4X (sem entrada/calibracao: rodar sql\\DDL_SONDAS_N.sql)");
                    // Rows read before the failure belong to the query that failed, so the list is
                    // emptied before the next schema is tried.
                    registros.Clear();
                    try
                    {
                        LerRegistros4X(conn, SQL_REGISTROS_COM_PERFIL4X, sondas, arquivo, registros);
                    }
                    catch (PostgresException eSemPerfil) when (eSemPerfil.SqlState == "42703" || eSemPerfil.SqlState == "42P01")
                    {
                        // Sem os perfis de alerta: consulta legada.
                        ErroHelper.Registrar(eSemPerfil, "graficoSonda.ConsultarRegistros4X (sem os perfis de alerta: rodar sql\\DDL_PERFIL_ALERTA.sql)");
                        // The list is emptied again, for the same reason, before the legacy query
                        // runs.
                        registros.Clear();
                        LerRegistros4X(conn, SQL_REGISTROS4X, sondas, arquivo, registros);
                    }
                }
                // This is only recorded when one of the three queries succeeded. Any other failure
                // goes to the outer catch, which leaves the previous timing in place.
                mIdaBancoRegistros4X = (int)chrono.ElapsedMilliseconds;
            }
            catch (Exception ex)
            {
                // Any failure that is not a missing column or table ends up here. It is logged and
                // the rows read so far are returned instead of being thrown.
                ErroHelper.Registrar(ex, "graficoSonda.ConsultarRegistros4X");
            }
            finally
            {
                // The connection is closed on every path, including the fallbacks and the outer
                // catch.
                if (conexao != null) conexao.closeConexionPostgreSQL();
            }

            return registros;
        }

        // Le o que a consulta devolver: as colunas depois da quinta so existem nos
        // esquemas mais novos, e cada uma so e lida se a consulta a trouxer.
        private void LerRegistros4X(NpgsqlConnection conn, string sql, string[] sondas, string arquivo,
            List<RegistroSonda4X> registros)
        {
            using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("@empresa", _filtroIdEmpresa);
                // A null array is replaced with an empty one so the parameter always has an array
                // type for the query.
                cmd.Parameters.AddWithValue("@sondas", sondas ?? new string[0]);
                cmd.Parameters.AddWithValue("@arquivo", arquivo ?? string.Empty);
                using (NpgsqlDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        registros.Add(new RegistroSonda4X
                        {
                            // Qualquer coluna pode vir NULL do banco: IsDBNull na
                            // frente de cada leitura.
                            IdSonda = r.IsDBNull(0) ? null : r.GetString(0),
                            Nome = r.IsDBNull(1) ? null : r.GetString(1),
                            NumeroSerie = r.IsDBNull(2) ? null : r.GetString(2),
                            LimiteMm = r.IsDBNull(3) ? null : Convert.ToDouble(r.GetValue(3), CultureInfo.InvariantCulture),
                            IdArquivo = r.IsDBNull(4) ? null : r.GetString(4),
                            Perfil = r.FieldCount > 5 ? PerfilDoRegistro4X(r) : null,
                            // O esquema de entrada/calibracao acrescenta as colunas
                            // seguintes; as consultas mais antigas nao as trazem.
                            Entrada = r.FieldCount > 11 && !r.IsDBNull(10)
                                ? Convert.ToInt16(r.GetValue(10), CultureInfo.InvariantCulture)
                                : (short?)null,
                            Calibracao = r.FieldCount > 11 && !r.IsDBNull(11) ? r.GetString(11) : null,
                            IdDispositivo = r.FieldCount > 12 && !r.IsDBNull(12) ? r.GetString(12) : null,
                            ApelidoEntrada = r.FieldCount > 13 && !r.IsDBNull(13) ? r.GetString(13) : null
                        });
                    }
                }
            }
        }

        // O perfil de alerta gravado com a leitura; sem perfil ou com menos de dois
        // niveis, nenhum.
        private static PerfilAlerta4X PerfilDoRegistro4X(NpgsqlDataReader r)
        {
            if (r.IsDBNull(5)) return null;

            // The alert levels start at the eighth column. Columns 5 and 6 hold the profile id and
            // its name.
            List<NivelAlerta4X> niveis = classTblPerfilAlerta.LerNiveis(r, 7);
            // A profile needs at least two levels to define a band, so anything smaller is treated
            // as no profile at all. The row then uses the default profile.
            if (niveis.Count < 2) return null;

            return new PerfilAlerta4X(
                r.GetInt32(5),
                r.IsDBNull(6) ? string.Empty : r.GetString(6),
                niveis);
        }

        // As sondas da execucao: as pedidas nos parametros mais as que trouxeram dados.
        private List<string> IdsDasSondas4X()
        {
            List<string> ids = new List<string>();
            if (_filtroIdSondas != null)
                foreach (string s in _filtroIdSondas)
                    if (!string.IsNullOrEmpty(s) && !ids.Contains(s)) ids.Add(s);
            if (_dadosPorSonda != null)
                foreach (string id in _dadosPorSonda.Keys)
                    if (!ids.Contains(id)) ids.Add(id);
            // Dispositivo primeiro, depois o nome em ordem natural, por fim o id.
            ids.Sort((a, b) =>
            {
                int por4X = CompararPorDispositivo4X(a, b);
                if (por4X != 0) return por4X;
                int porNatural = CompararNatural4X(NomeDaSonda4X(a), NomeDaSonda4X(b));
                // The final ordinal comparison on the id makes the order total, so two probes with
                // the same name and device still get a stable, repeatable row order.
                return porNatural != 0 ? porNatural : string.CompareOrdinal(a, b);
            });
            return ids;
        }

        // O nome de cada sonda: vem dos registros do banco e, na falta dele, da
        // propria serie.
        private string NomeDaSonda4X(string id)
        {
            RegistroSonda4X r;
            if (mRegistros4X.TryGetValue(id, out r) && !string.IsNullOrWhiteSpace(r.Nome))
                return r.Nome;
            Tuple<string, List<DateTime>, List<double>> serie;
            if (_dadosPorSonda != null && _dadosPorSonda.TryGetValue(id, out serie) && !string.IsNullOrWhiteSpace(serie.Item1))
                return serie.Item1;
            return id;
        }

        // O limite so vale se for um numero maior que zero.
        private double? LimiteDaSonda4X(string id)
        {
            RegistroSonda4X r;
            // A limit that is null, zero or negative counts as no limit, which keeps the
            // percentage calculation from dividing by zero or by a meaningless value.
            return mRegistros4X.TryGetValue(id, out r) && r.LimiteMm.HasValue && r.LimiteMm.Value > 0
                ? r.LimiteMm : null;
        }

        // Ordem natural: os numeros dentro dos nomes valem pelo VALOR, nao letra a
        // letra — PH-9 antes de PH-17. Os digitos sao comparados sem os zeros a
        // esquerda, primeiro pelo comprimento: PH-007 e PH-7 sao o mesmo numero.
        private static int CompararNatural4X(string a, string b)
        {
            a = a ?? string.Empty;
            b = b ?? string.Empty;
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int fimA = i, fimB = j;
                    while (fimA < a.Length && char.IsDigit(a[fimA])) fimA++;
                    while (fimB < b.Length && char.IsDigit(b[fimB])) fimB++;
                    // Leading zeros are stripped so that PH-007 and PH-7 compare as equal numbers.
                    // An all-zero run such as "000" becomes empty and therefore sorts before any
                    // nonzero number.
                    string numA = a.Substring(i, fimA - i).TrimStart('0');
                    string numB = b.Substring(j, fimB - j).TrimStart('0');
                    // Once the zeros are gone, a longer digit run is always the bigger number, so
                    // comparing lengths avoids parsing. Digit runs of any length therefore never
                    // overflow: "123456789012345678901" against "99" is settled at 21 digits
                    // versus 2.
                    int porTamanho = numA.Length.CompareTo(numB.Length);
                    if (porTamanho != 0) return porTamanho;
                    // Equal lengths let ordinal order on the digit characters equal numeric order,
                    // for example "17" against "19".
                    int porValor = string.CompareOrdinal(numA, numB);
                    if (porValor != 0) return porValor;
                    i = fimA;
                    j = fimB;
                    continue;
                }
                int porLetra = char.ToUpperInvariant(a[i]).CompareTo(char.ToUpperInvariant(b[j]));
                if (porLetra != 0) return porLetra;
                i++;
                j++;
            }
            // Whichever string has characters left sorts after the other, so "PH-1" comes before
            // "PH-1a". Two strings that differ only in leading zeros or letter case return 0 here,
            // which is why the caller falls back to an ordinal id comparison.
            return (a.Length - i).CompareTo(b.Length - j);
        }

        // A linha da sonda, pelo id.
        private LinhaSonda4X LinhaDe4X(string id)
        {
            if (!string.IsNullOrEmpty(id))
                foreach (LinhaSonda4X l in mLinhas4X)
                    if (string.Equals(l.IdSonda, id, StringComparison.Ordinal)) return l;
            return null;
        }

        // Garante uma linha para cada sonda e nenhuma a mais: reaproveita as que ja
        // existem e desmonta as que saem.
        private void GarantirLinhas4X(List<string> ids)
        {
            List<LinhaSonda4X> ordem = new List<LinhaSonda4X>();
            foreach (string id in ids)
            {
                LinhaSonda4X linha = LinhaDe4X(id) ?? NovaLinha4X(id);
                ordem.Add(linha);
            }
            // Rows that are no longer wanted are collected with ToList before the loop, because
            // the loop body changes the controls the rows belong to.
            foreach (LinhaSonda4X l in mLinhas4X.Where(l => !ordem.Contains(l)).ToList())
            {
                // O grafico principal pode estar hospedado na area da linha que sai:
                // devolve-o a lista, oculto, antes de descartar a linha.
                if (ReferenceEquals(gspDesgasteTempo.Parent, l.AreaGrafico))
                {
                    gspDesgasteTempo.Visible = false;
                    mListaLinhas4X.Controls.Add(gspDesgasteTempo);
                }
                mListaLinhas4X.Controls.Remove(l.Painel);
                // Disposing the panel also disposes its child controls, which is why the main
                // chart is moved out first.
                l.Painel.Dispose();
            }
            mLinhas4X.Clear();
            mLinhas4X.AddRange(ordem);
            // If the selected probe has gone, the selection falls back to the first row, or to
            // null when there are no rows.
            if (LinhaDe4X(mSondaEscolhido4X) == null)
                mSondaEscolhido4X = mLinhas4X.Count > 0 ? mLinhas4X[0].IdSonda : null;
        }

        // Uma linha e o seu painel: o que aparece e o que e clicado sao o mesmo, donde o
        // painel e quem guarda a referencia.
        private LinhaSonda4X NovaLinha4X(string id)
        {
            LinhaSonda4X l = new LinhaSonda4X();
            l.IdSonda = id;
            l.Painel = Estilo4X.NovoPainel("pnlLinha4X_" + mLinhas4X.Count.ToString(), Tema4X.Fundo, DockStyle.None);
            // The Tag links a panel back to its row so the shared event handlers can find which
            // row raised the event.
            l.Painel.Tag = l;
            l.Painel.Paint += DesenharLinha4X;
            l.Painel.MouseUp += AoClicarLinha4X;
            l.Painel.MouseMove += AoMoverNaLinha4X;
            // As leituras vivem numa area propria, dentro do painel da linha.
            l.AreaGrafico = Estilo4X.NovoPainel("pnlAreaGrafico4X", Tema4X.Fundo, DockStyle.None);
            l.AreaGrafico.Tag = l;
            // Enquanto nao ha grafico, a area desenha o aviso de sem leitura.
            l.AreaGrafico.Paint += DesenharSemLeitura4X;
            l.AreaGrafico.MouseUp += AoClicarLinha4X;
            l.Painel.Controls.Add(l.AreaGrafico);
            mListaLinhas4X.Controls.Add(l.Painel);
            return l;
        }

        // Os dados que cada linha mostra: a ultima leitura, quantas leituras a serie
        // trouxe, e o nivel calculado com o perfil e o limite da sonda.
        private void AtualizarDadosLinhas4X()
        {
            PerfilAlerta4X padrao = PerfilAlerta4X.Standard();
            mUltimaGeral4X = null;
            foreach (LinhaSonda4X l in mLinhas4X)
            {
                RegistroSonda4X r;
                mRegistros4X.TryGetValue(l.IdSonda, out r);
                l.Nome = NomeDaSonda4X(l.IdSonda);
                l.NumeroSerie = r == null ? null : r.NumeroSerie;
                l.LimiteMm = LimiteDaSonda4X(l.IdSonda);
                // Readings with no saved profile are judged by the standard profile, so every row
                // always has a profile.
                l.Perfil = r != null && r.Perfil != null ? r.Perfil : padrao;
                l.Leituras = 0;
                l.Ultima = null;
                l.UltimoValor = null;
                Tuple<string, List<DateTime>, List<double>> serie;
                if (_dadosPorSonda != null && _dadosPorSonda.TryGetValue(l.IdSonda, out serie) && serie.Item2 != null && serie.Item2.Count > 0)
                {
                    // The series may have been reduced for plotting, so the reading count comes
                    // from ContagemReal4X instead of the list length.
                    l.Leituras = ContagemReal4X(l.IdSonda, serie.Item2.Count);
                    l.Ultima = serie.Item2[serie.Item2.Count - 1];
                    // This assumes the value list runs parallel to the time list and has the same
                    // length.
                    l.UltimoValor = serie.Item3[serie.Item3.Count - 1];
                    if (mUltimaGeral4X == null || l.Ultima > mUltimaGeral4X) mUltimaGeral4X = l.Ultima;
                }
                l.Percentual = l.UltimoValor.HasValue
                    ? PerfilAlerta4X.Percentual(l.UltimoValor.Value, l.LimiteMm)
                    : (double?)null;
                // The level is computed only when there is both a last value and a valid limit.
                // Otherwise it stays null.
                l.Nivel = l.Percentual.HasValue ? l.Perfil.NivelDe(l.Percentual.Value) : null;
            }
            AtualizarCortes4X();
        }

        private int AcimaDoLimite4X()
        {
            // A percentage above 100 means the last reading is past the probe's limit.
            return mLinhas4X.Count(l => l.Percentual.HasValue && l.Percentual.Value > 100);
        }

        private void AoRedimensionarLista4X(object sender, EventArgs e)
        {
            DisporLinhas4X();
        }

        // Cada linha divide a altura da lista, sem descer da altura minima: com muitas
        // sondas, a lista rola. Se a altura mudou, os graficos sao redesenhados.
        private void DisporLinhas4X()
        {
            if (mListaLinhas4X == null || mLinhas4X.Count == 0) return;
            int alturaDisponivel = mListaLinhas4X.ClientSize.Height;
            // Each row gets an equal share of the height, but never less than the minimum row
            // height. For example, 600 px split among 20 probes gives 30 px, which is raised to
            // the minimum and makes the list scroll.
            int alturaLinha = Math.Max(E4X(V4X_ALTURA_LINHA), alturaDisponivel / mLinhas4X.Count);
            bool haRolagem = alturaLinha * mLinhas4X.Count > alturaDisponivel;
            int largura = mListaLinhas4X.ClientSize.Width;
            // Antes do primeiro layout a barra de rolagem ainda nao aparece: a folga
            // dela e abatida aqui.
            if (haRolagem && !mListaLinhas4X.VerticalScroll.Visible)
                largura -= SystemInformation.VerticalScrollBarWidth;
            largura = Math.Max(largura, E4X(428));
            bool mudouAltura = alturaLinha != mAlturaLinhas4X;
            mAlturaLinhas4X = alturaLinha;

            mListaLinhas4X.SuspendLayout();
            // AutoScrollPosition.Y is zero or negative, so rows are placed relative to the current
            // scroll offset and keep their position while scrolled.
            int y0 = mListaLinhas4X.AutoScrollPosition.Y;
            for (int k = 0; k < mLinhas4X.Count; k++)
            {
                LinhaSonda4X l = mLinhas4X[k];
                l.Painel.SetBounds(0, y0 + k * alturaLinha, largura, alturaLinha);
                // A area do grafico fica a direita da faixa de informacao da linha.
                l.AreaGrafico.SetBounds(E4X(V4X_LARGURA_INFO), E4X(4), Math.Max(E4X(80), largura - E4X(308)), alturaLinha - E4X(8));
            }
            mListaLinhas4X.ResumeLayout(true);
            // Redrawing is needed only when the height changed and data is already loaded. A
            // change of width alone does not trigger it.
            if (mudouAltura && mDadosCarregados4X) AgendarRedesenhoLinhas4X();
        }

        // Agrupa as mudancas: cada execucao de parametros chega em rajada, e uma
        // plotagem cara por mudanca desenha graficos que logo sao refeitos.
        private void AgendarAtualizacaoLinhas4X()
        {
            // Only one update is queued at a time. There is also no BeginInvoke before the handle
            // exists or after disposal, because BeginInvoke would throw in those states.
            if (mAtualizacaoLinhasAgendada4X || !IsHandleCreated || IsDisposed) return;
            mAtualizacaoLinhasAgendada4X = true;
            BeginInvoke(new Action(() =>
            {
                // The flag is cleared before the work runs so that changes arriving during the
                // update schedule another pass.
                mAtualizacaoLinhasAgendada4X = false;
                if (IsDisposed) return;
                ExecutarPasso4X(() => AtualizarLinhas4X(false), "linhas");
            }));
        }

        // forcar = refaz as linhas mesmo sem mudanca na versao dos dados.
        private void AtualizarLinhas4X(bool forcar)
        {
            long versao = VersaoDados4X();
            // Unless forced, the rows are rebuilt only when the data version has changed since the
            // last build.
            if (!forcar && versao == mVersaoLinhas4X) return;
            mVersaoLinhas4X = versao;

            // The order of steps matters. Rows must exist before their data is filled in, and data
            // and scales must be ready before periods, layout and drawing use them.
            GarantirLinhas4X(IdsDasSondas4X());
            AtualizarDadosLinhas4X();
            CalcularEscalas4X();
            CalcularPeriodos4X();
            ColocarGraficoPrincipal4X(LinhaDe4X(mSondaEscolhido4X));
            DisporLinhas4X();
            RedesenharLinhas4X();
            mPeriodo4X = PeriodoCarregado4X();
            AtualizarTextos4X();
            AtualizarSensoresLista4X();
            PintarPeca4X();
        }

        private void AgendarRedesenhoLinhas4X()
        {
            mRedesenhoPendente4X = true;
            AgendarSincronia4X();
        }

        private void RedesenharLinhas4X()
        {
            foreach (LinhaSonda4X l in mLinhas4X)
            {
                DesenharGraficoLinha4X(l);
                l.Painel.Invalidate();
                l.AreaGrafico.Invalidate();
            }
            if (mRodapeDesgaste4X != null)
                mRodapeDesgaste4X.Invalidate();
        }

        // A faixa X em vista: o zoom atual, senao o periodo comum, senao tudo.
        private void FaixaXAtual4X(out double xMin, out double xMax)
        {
            // A stored zoom applies only while its max is above its min. NaN fails that
            // comparison, so a cleared zoom falls through to the common period.
            if (mUltimoXMax4X > mUltimoXMin4X)
            {
                xMin = mUltimoXMin4X;
                xMax = mUltimoXMax4X;
                return;
            }
            bool temComum = mComumXMax4X > mComumXMin4X;
            xMin = temComum ? mComumXMin4X : mXMin4X;
            xMax = temComum ? mComumXMax4X : mXMax4X;
        }

        // A faixa de uma linha: o periodo proprio dela, se houver; senao a faixa atual.
        private void FaixaDaLinha4X(LinhaSonda4X linha, out double xMin, out double xMax)
        {
            if (linha != null && linha.PeriodoProprio && linha.XMax > linha.XMin)
            {
                xMin = linha.XMin;
                xMax = linha.XMax;
                return;
            }
            FaixaXAtual4X(out xMin, out xMax);
        }

        // A faixa do grafico principal: a fixada para ele, senao a da linha escolhida.
        private void FaixaDoPrincipal4X(LinhaSonda4X escolhida, out double xMin, out double xMax)
        {
            if (mFaixaPrincipalXMax4X > mFaixaPrincipalXMin4X)
            {
                xMin = mFaixaPrincipalXMin4X;
                xMax = mFaixaPrincipalXMax4X;
                return;
            }
            FaixaDaLinha4X(escolhida, out xMin, out xMax);
        }

        // O periodo comum: na vista de 1h, a ultima hora ate o mais tarde entre o
        // relogio e a ultima leitura; senao, o periodo inteiro carregado.
        private void CalcularPeriodos4X()
        {
            double antigoMin = mComumXMin4X;
            double antigoMax = mComumXMax4X;

            if (mUmaHora4X)
            {
                // The clock is read in UTC, so the one-hour window assumes the reading times are
                // also in UTC.
                double fim = DateTime.UtcNow.ToOADate();
                if (mUltimaGeral4X.HasValue)
                    fim = Math.Max(fim, mUltimaGeral4X.Value.ToOADate());
                // OLE Automation dates count in days, so 1/24 is one hour.
                mComumXMin4X = fim - 1.0 / 24.0;
                mComumXMax4X = fim;
            }
            else
            {
                mComumXMin4X = mXMin4X;
                mComumXMax4X = mXMax4X;
            }

            // O zoom que mostrava o periodo antigo inteiro volta cheio no novo.
            if (double.IsNaN(mUltimoXMin4X) ||
                (mUltimoXMin4X == antigoMin && mUltimoXMax4X == antigoMax) ||
                VistaEhOPeriodoComFolga4X(mUltimoXMin4X, mUltimoXMax4X, antigoMin, antigoMax))
            {
                mUltimoXMin4X = double.NaN;
                mUltimoXMax4X = double.NaN;
            }

            foreach (LinhaSonda4X l in mLinhas4X) CalcularPeriodoDaLinha4X(l);
        }

        // No modo 1h, a sonda com menos de 50 leituras na janela ganha um periodo
        // proprio: as suas ultimas leituras (ate 50).
        private void CalcularPeriodoDaLinha4X(LinhaSonda4X linha)
        {
            linha.PeriodoProprio = false;
            linha.TextoPeriodo = null;
            double[] serie, valor;
            if (!mUmaHora4X || !SerieDaSonda4X(linha.IdSonda, out serie, out valor)) return;
            // A probe with at least 50 readings inside the common window keeps the shared window.
            if (serie.Length - IndiceAPartirDe4X(serie, mComumXMin4X) >= 50) return;
            // Sem leitura valida, nao ha o que abrir — a janela fica na padrao.
            int inicioJanela = Math.Max(PrimeiroHorarioValido4X(serie), serie.Length - 50);
            int n = serie.Length - inicioJanela;
            if (n <= 0) return;
            double inicio = serie[inicioJanela], fim = serie[serie.Length - 1];
            linha.PeriodoProprio = true;
            // Uma leitura so: meia hora para cada lado.
            if (fim - inicio < 1.0 / 1440.0)
            {
                linha.XMin = inicio - 30.0 / 1440.0;
                linha.XMax = fim + 30.0 / 1440.0;
            }
            else
            {
                // The margin scales with the span. For example, a two-hour span with a factor of
                // 0.05 gets six minutes added on each side.
                double folga = (fim - inicio) * V4X_FOLGA_PERIODO;
                linha.XMin = inicio - folga;
                linha.XMax = fim + folga;
            }
            string formato = Texto4X("formatoDataHora");
            string iniTxt = DateTime.FromOADate(inicio).ToString(formato, CultureInfo.CurrentCulture);
            string fimTxt = DateTime.FromOADate(fim).ToString(formato, CultureInfo.CurrentCulture);
            linha.TextoPeriodo = n == 1
                ? Texto4X("unicaLeitura", fimTxt)
                : Texto4X("ultimasLeituras", n, iniTxt, fimTxt);
        }

        private int ComPeriodoProprio4X()
        {
            return mLinhas4X.Count(l => l.PeriodoProprio);
        }

        // O subtitulo da barra de desgaste: o periodo carregado ou, na vista de 1h, a
        // janela e quantas sondas tem periodo proprio.
        private string SubtituloDesgaste4X()
        {
            // The negated comparison also catches NaN limits, falling back to the whole-period
            // subtitle.
            if (!mUmaHora4X || !(mComumXMax4X > mComumXMin4X))
                return string.IsNullOrEmpty(mPeriodo4X) ? string.Empty : Texto4X("mesmaEscala", mPeriodo4X);

            string janela = Texto4X("umaHoraJanela",
                DateTime.FromOADate(mComumXMin4X).ToString("HH:mm", CultureInfo.CurrentCulture),
                DateTime.FromOADate(mComumXMax4X).ToString("HH:mm", CultureInfo.CurrentCulture));
            int proprios = ComPeriodoProprio4X();
            if (proprios == 0) return janela;
            return janela + " · " + (proprios == 1 ? Texto4X("periodoProprioUm") : Texto4X("periodoProprioVarios", proprios));
        }

        // As duas acoes de periodo no cabecalho: tudo ou a ultima hora; a escolha fica
        // guardada por usuario.
        private void AcrescentarSeletorPeriodo4X(CabecalhoCartao4X cabecalho)
        {
            // Any stored value other than "1h", including a missing one, is read as the whole
            // period.
            mUmaHora4X = Interruptor4X.Ler(ChavePeriodo4X(), "tudo") == "1h";
            cabecalho.Acrescentar(new AcaoCartao4X
            {
                Texto = () => Texto4X("tudo"),
                Dica = () => Texto4X("dicaTudo"),
                Escolhida = () => !mUmaHora4X,
                Clique = (s, e) => ExecutarPasso4X(() => EscolherPeriodo4X(false), "tudo")
            });
            cabecalho.Acrescentar(new AcaoCartao4X
            {
                Texto = () => Texto4X("umaHora"),
                Dica = () => Texto4X("dicaUmaHora"),
                Escolhida = () => mUmaHora4X,
                Clique = (s, e) => ExecutarPasso4X(() => EscolherPeriodo4X(true), "umaHora")
            });
        }

        private static string ChavePeriodo4X()
        {
            return V4X_PREFERENCIA_PERIODO + gv.GlobalVariables.idUsuarioLogado.ToString(CultureInfo.InvariantCulture);
        }

        private void EscolherPeriodo4X(bool umaHora)
        {
            // Choosing the period that is already active does nothing, so the preference is not
            // rewritten and the charts are not recomputed.
            if (umaHora == mUmaHora4X) return;
            mUmaHora4X = umaHora;
            Interruptor4X.Gravar(ChavePeriodo4X(), umaHora ? "1h" : "tudo");
            // The zoom is cleared so the new period is shown in full.
            mUltimoXMin4X = double.NaN;
            mUltimoXMax4X = double.NaN;
            CalcularPeriodos4X();
            DefinirTempoDoPrincipal4X(LinhaDe4X(mSondaEscolhido4X));
            if (TemCacheParaReplotar())
                ReplotarAdaptativoPreservandoZoom();
            RedesenharLinhas4X();
            AtualizarTextos4X();
        }

        // Fixa no grafico principal a faixa da linha escolhida.
        private void DefinirTempoDoPrincipal4X(LinhaSonda4X escolhida)
        {
            double xMin, xMax;
            FaixaDaLinha4X(escolhida, out xMin, out xMax);
            // An empty or invalid range leaves the pinned range and the axis unchanged.
            if (!(xMax > xMin)) return;
            mFaixaPrincipalXMin4X = xMin;
            mFaixaPrincipalXMax4X = xMax;
            gspDesgasteTempo.Plot.Axes.SetLimitsX(xMin, xMax);
        }

        // O selo do periodo, no canto superior esquerdo do grafico da linha: na vista
        // de 1h, o das sondas com periodo proprio.
        private void DesenharSeloPeriodo4X(ScottPlot.Plot plot, LinhaSonda4X linha, double xMin)
        {
            if (linha == null || !linha.PeriodoProprio || string.IsNullOrEmpty(linha.TextoPeriodo)) return;
            ScottPlot.Plottables.Text rotulo = plot.Add.Text(linha.TextoPeriodo, xMin, mYMax4X);
            rotulo.LabelAlignment = ScottPlot.Alignment.UpperLeft;
            rotulo.LabelFontName = FonteDoTexto4X(linha.TextoPeriodo);
            rotulo.LabelFontSize = 11;
            rotulo.LabelFontColor = Cor4X(Tema4X.Acento);
            rotulo.LabelBackgroundColor = Cor4X(Tema4X.Fundo);
            rotulo.LabelBorderColor = Cor4X(Tema4X.DicaBorda);
            rotulo.LabelBorderWidth = 1;
            rotulo.LabelBorderRadius = 10;
            rotulo.LabelPadding = 4;
            rotulo.LabelOffsetX = 6;
            rotulo.LabelOffsetY = 2;
            mTextosNaBorda4X.Add(rotulo);
        }

        // As medidas do grafico sem a escala do Windows.
        private static double LarguraLogica4X(FormsPlot grafico)
        {
            // The scale is floored at 0.5, so a zero or missing display scale cannot divide by
            // zero or inflate the size.
            return grafico.Width / Math.Max(0.5, (double)grafico.DisplayScale);
        }

        private static double AlturaLogica4X(FormsPlot grafico)
        {
            return grafico.Height / Math.Max(0.5, (double)grafico.DisplayScale);
        }

        // O grafico de cada linha, menos o da sonda escolhida, que vive no principal.
        // Sem leituras ou sem faixa, o grafico fica oculto.
        private void DesenharGraficoLinha4X(LinhaSonda4X linha)
        {
            // The selected probe is drawn on the main chart, so drawing it here as well would
            // duplicate it.
            if (linha == null || string.Equals(linha.IdSonda, mSondaEscolhido4X, StringComparison.Ordinal)) return;
            double xMin, xMax;
            FaixaDaLinha4X(linha, out xMin, out xMax);
            if (linha.Leituras == 0 || !(xMax > xMin))
            {
                if (linha.Grafico != null) linha.Grafico.Visible = false;
                return;
            }
            if (linha.Grafico == null)
            {
                linha.Grafico = new FormsPlot();
                linha.Grafico.Name = "gspLinha4X";
                linha.Grafico.Dock = DockStyle.Fill;
                linha.Grafico.Tag = linha;
                // Row charts ignore pan and zoom input, and a click on them selects the row.
                linha.Grafico.UserInputProcessor.Disable();
                linha.Grafico.MouseUp += AoClicarLinha4X;
                linha.Grafico.Cursor = Cursors.Hand;
                linha.AreaGrafico.Controls.Add(linha.Grafico);
            }
            linha.Grafico.Visible = true;
            ScottPlot.Plot plot = linha.Grafico.Plot;
            plot.Clear();
            double altura = AlturaLogica4X(linha.Grafico);
            EstilizarPlot4X(plot, linha.Painel.BackColor, altura);
            // The visible span is stored before the series is drawn, which suggests
            // DesenharSerie4X reads it.
            mSpanVisivel4X = xMax - xMin;
            DesenharSerie4X(plot, linha, xMin, xMax, LarguraLogica4X(linha.Grafico), altura, linha.Painel.BackColor);
            DesenharSeloPeriodo4X(plot, linha, xMin);
            plot.Axes.SetLimits(xMin, xMax, mYMin4X, mYMax4X);
            linha.Grafico.Refresh();
        }
    }
}
