using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace LANLENOR.Class
{
	// Índice da busca de funções: percorre o menu principal e transforma cada item final
	// que tenha manipulador de Click em um item da busca, com o caminho dos menus acima dele.
	//
	// É estático e não conhece o formulário, para a ordenação e os apelidos ficarem testáveis
	// sem janela aberta.
	// Separador do caminho na busca: '›' (U+203A).
	public static class IndiceBuscaSistema
	{
		/// <summary>
		/// Joins menu levels in the stored path, so a root "Cadastros" holding "Pacientes" gives
		/// "Cadastros › Pacientes"; the path search matches the normalized form of this text.
		/// </summary>
		public const string SEPARADOR_CAMINHO = " › ";

		/// <summary>
		/// Score tiers for one term: text start &gt; word start &gt; text contains &gt; alias start
		/// &gt; alias contains &gt; path only. A term that matches both the text or an alias and
		/// the path also gets BONUS_CAMINHO.
		/// </summary>
		private const int PONTOS_TEXTO_COMECA = 100;
		private const int PONTOS_PALAVRA_COMECA = 80;
		private const int PONTOS_TEXTO_CONTEM = 60;
		private const int PONTOS_APELIDO_COMECA = 50;
		private const int PONTOS_APELIDO_CONTEM = 40;
		private const int PONTOS_SO_CAMINHO = 25;
		private const int BONUS_CAMINHO = 10;

		// Não há API pública que diga se um item tem inscritos no Click: a chave estática
		// EventClick e a propriedade protegida Events são lidas por reflexão, uma vez só.
		// $note: a propriedade Events é PROTECTED: precisa de Instance|NonPublic.
		private static readonly System.Reflection.FieldInfo _campoEventClick =
			typeof(ToolStripItem).GetField("EventClick",
				System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
		/// <summary>
		/// Both lookups can come back null; TemManipuladorClick then counts every leaf item as a
		/// function rather than dropping them all.
		/// </summary>
		private static readonly System.Reflection.PropertyInfo _propriedadeEventos =
			typeof(System.ComponentModel.Component).GetProperty("Events",
				System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

		/// <summary>
		/// A null menu gives an empty index. Top-level entries that are not ToolStripMenuItem come
		/// through as null and are skipped in PercorrerRamo.
		/// </summary>
		public static List<ItemBuscaSistema> ConstruirIndice(MenuStrip menu, IDictionary<string, List<string>> apelidos)
		{
			List<ItemBuscaSistema> indice = new List<ItemBuscaSistema>();
			if (menu == null)
			{
				return indice;
			}
			foreach (ToolStripItem item in menu.Items)
			{
				PercorrerRamo(item as ToolStripMenuItem, string.Empty, indice, apelidos);
			}
			return indice;
		}

		private static void PercorrerRamo(ToolStripMenuItem item, string caminho, List<ItemBuscaSistema> indice, IDictionary<string, List<string>> apelidos)
		{
			// Hidden or disabled items are skipped with their whole subtree, so the index reflects
			// the menu state when it is built.
			if (item == null || !item.Available || !item.Enabled)
			{
				return;
			}
			string rotulo = LimparRotulo(item.Text);
			if (item.HasDropDownItems)
			{
				// The root label starts the path with no leading separator; the leaf's own label
				// is never part of its path.
				string caminhoDosFilhos = string.IsNullOrEmpty(caminho) ? rotulo : caminho + SEPARADOR_CAMINHO + rotulo;
				foreach (ToolStripItem filho in item.DropDownItems)
				{
					// Separators and other non-menu children come through as null and are ignored.
					PercorrerRamo(filho as ToolStripMenuItem, caminhoDosFilhos, indice, apelidos);
				}
				return;
			}
			// Item de galho. Item sem rótulo e item sem nada ligado a ele não são funções: ficam de fora.
			if (string.IsNullOrEmpty(rotulo) || !TemManipuladorClick(item))
			{
				return;
			}
			indice.Add(MontarItem(item, rotulo, caminho, apelidos));
		}

		private static ItemBuscaSistema MontarItem(ToolStripMenuItem item, string rotulo, string caminho, IDictionary<string, List<string>> apelidos)
		{
			List<string> apelidosDoItem = ApelidosDoItem(item.Name, apelidos);
			List<string> apelidosNormalizados = new List<string>();
			for (int i = 0; i < apelidosDoItem.Count; i++)
			{
				apelidosNormalizados.Add(Normalizar(apelidosDoItem[i]));
			}
			return new ItemBuscaSistema
			{
				Texto = rotulo,
				Caminho = caminho,
				Icone = item.Image,
				Item = item,
				Apelidos = apelidosDoItem,
				TextoNormalizado = Normalizar(rotulo),
				CaminhoNormalizado = Normalizar(caminho),
				ApelidosNormalizados = apelidosNormalizados
			};
		}

		private static List<string> ApelidosDoItem(string nomeItem, IDictionary<string, List<string>> apelidos)
		{
			List<string> lista;
			// A missing name, a missing key or a null list all give a fresh empty list, so the
			// built item never holds null aliases.
			if (apelidos != null && !string.IsNullOrEmpty(nomeItem) && apelidos.TryGetValue(nomeItem, out lista) && lista != null)
			{
				return lista;
			}
			return new List<string>();
		}

		public static List<ItemBuscaSistema> Buscar(string consulta, List<ItemBuscaSistema> indice, int maxResultados)
		{
			List<ItemBuscaSistema> resultados = new List<ItemBuscaSistema>();
			if (indice == null || indice.Count == 0)
			{
				return resultados;
			}
			List<string> termos = SepararTermos(consulta);
			if (termos.Count == 0)
			{
				return resultados;
			}

			List<KeyValuePair<int, ItemBuscaSistema>> pontuados = new List<KeyValuePair<int, ItemBuscaSistema>>();
			for (int i = 0; i < indice.Count; i++)
			{
				int pontos = PontuarItem(indice[i], termos);
				if (pontos > 0)
				{
					pontuados.Add(new KeyValuePair<int, ItemBuscaSistema>(pontos, indice[i]));
				}
			}
			// Highest score first; equal scores are ordered by label, ignoring case under the
			// current culture.
			pontuados.Sort(CompararResultados);
			// Zero or negative maxResultados means no limit.
			int quantidade = (maxResultados > 0 && maxResultados < pontuados.Count) ? maxResultados : pontuados.Count;
			for (int i = 0; i < quantidade; i++)
			{
				resultados.Add(pontuados[i].Value);
			}
			return resultados;
		}

		// Todos os termos precisam aparecer; quem aparece nos apelidos vale menos que quem aparece no texto.
		private static int PontuarItem(ItemBuscaSistema item, List<string> termos)
		{
			int total = 0;
			for (int i = 0; i < termos.Count; i++)
			{
				int pontos = PontuarTermo(item, termos[i]);
				// A single missing term drops the item, so "ficha sinan" needs both words to match
				// somewhere.
				if (pontos == 0)
				{
					return 0;
				}
				total += pontos;
			}
			return total;
		}

		private static int PontuarTermo(ItemBuscaSistema item, string termo)
		{
			int pontosTexto = 0;
			if (item.TextoNormalizado.StartsWith(termo, StringComparison.Ordinal))
			{
				pontosTexto = PONTOS_TEXTO_COMECA;
			}
			else if (AlgumaPalavraComeca(item.TextoNormalizado, termo))
			{
				pontosTexto = PONTOS_PALAVRA_COMECA;
			}
			else if (item.TextoNormalizado.IndexOf(termo, StringComparison.Ordinal) >= 0)
			{
				pontosTexto = PONTOS_TEXTO_CONTEM;
			}

			int pontos = pontosTexto;
			// Aliases are only looked at when the label itself has no match, so an alias never
			// adds to a label score.
			if (pontos == 0)
			{
				pontos = PontuarApelidos(item, termo);
			}

			bool casouCaminho = !string.IsNullOrEmpty(item.CaminhoNormalizado) && item.CaminhoNormalizado.IndexOf(termo, StringComparison.Ordinal) >= 0;
			if (pontos == 0)
			{
				// A term found only in the path scores 25, e.g. "cadastro" matching an item under
				// "Cadastros".
				return casouCaminho ? PONTOS_SO_CAMINHO : 0;
			}
			// Example: a label starting with the term and a path containing it give 100 + 10 =
			// 110.
			return casouCaminho ? pontos + BONUS_CAMINHO : pontos;
		}

		// $note: um apelido que comece com o termo vale mais que um que apenas contenha.
		private static int PontuarApelidos(ItemBuscaSistema item, string termo)
		{
			if (item.ApelidosNormalizados == null)
			{
				return 0;
			}
			int melhor = 0;
			for (int i = 0; i < item.ApelidosNormalizados.Count; i++)
			{
				string apelido = item.ApelidosNormalizados[i];
				if (string.IsNullOrEmpty(apelido))
				{
					continue;
				}
				if (apelido.StartsWith(termo, StringComparison.Ordinal))
				{
					// Returns at the first alias that starts with the term, since no alias can
					// score higher.
					return PONTOS_APELIDO_COMECA;
				}
				if (apelido.IndexOf(termo, StringComparison.Ordinal) >= 0 && melhor < PONTOS_APELIDO_CONTEM)
				{
					melhor = PONTOS_APELIDO_CONTEM;
				}
			}
			return melhor;
		}

		// Casa o termo no início de QUALQUER palavra do texto normalizado, não só da primeira:
		// "sinan" cai em "02. Notificação de Agravo Sinan Web".
		private static bool AlgumaPalavraComeca(string texto, string termo)
		{
			int posicao = texto.IndexOf(termo, StringComparison.Ordinal);
			// Only positions past the start are checked; a match at index 0 is already scored by
			// the StartsWith test in PontuarTermo. A match preceded by a letter or digit is
			// skipped and the next occurrence is tried.
			while (posicao > 0)
			{
				if (!char.IsLetterOrDigit(texto[posicao - 1]))
				{
					return true;
				}
				posicao = texto.IndexOf(termo, posicao + 1, StringComparison.Ordinal);
			}
			return false;
		}

		private static int CompararResultados(KeyValuePair<int, ItemBuscaSistema> a, KeyValuePair<int, ItemBuscaSistema> b)
		{
			if (a.Key != b.Key)
			{
				return b.Key.CompareTo(a.Key);
			}
			return string.Compare(a.Value.Texto, b.Value.Texto, StringComparison.CurrentCultureIgnoreCase);
		}

		public static List<string> SepararTermos(string consulta)
		{
			List<string> termos = new List<string>();
			if (string.IsNullOrEmpty(consulta))
			{
				return termos;
			}
			// Only spaces split terms, and runs of spaces produce no empty terms. Tabs and other
			// whitespace stay inside a term.
			string[] partes = Normalizar(consulta).Split(new char[] { ' ' });
			for (int i = 0; i < partes.Length; i++)
			{
				if (partes[i].Length > 0)
				{
					termos.Add(partes[i]);
				}
			}
			return termos;
		}

		// Tira acento e caixa dos dois lados: "medico" casa com "Médico", "ibge" com "IBGE" e "sarampo" com "Sarampo".
		public static string Normalizar(string texto)
		{
			if (string.IsNullOrEmpty(texto))
			{
				return string.Empty;
			}
			// The mnemonic '&' is removed before decomposition. FormD splits letters from their
			// accents so the NonSpacingMark filter can drop the accents.
			string decomposto = texto.Replace("&", string.Empty).Normalize(NormalizationForm.FormD);
			StringBuilder construtor = new StringBuilder(decomposto.Length);
			for (int i = 0; i < decomposto.Length; i++)
			{
				char letra = decomposto[i];
				if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(letra) != System.Globalization.UnicodeCategory.NonSpacingMark)
				{
					construtor.Append(char.ToLowerInvariant(letra));
				}
			}
			// Recomposed to FormC so that marks of other categories that were kept join their
			// letters again.
			return construtor.ToString().Normalize(NormalizationForm.FormC).Trim();
		}

		// $note: & marca o atalho de mnemônica do Windows — "S&inan" vira "Sinan".
		private static string LimparRotulo(string texto)
		{
			if (string.IsNullOrEmpty(texto))
			{
				return string.Empty;
			}
			return texto.Replace("&", string.Empty).Trim();
		}

		private static bool TemManipuladorClick(ToolStripItem item)
		{
			if (_campoEventClick == null || _propriedadeEventos == null)
			{
				// When reflection is unavailable or fails, the item is treated as having a
				// handler, so it stays in the search instead of being hidden.
				return true;
			}
			try
			{
				object chave = _campoEventClick.GetValue(null);
				EventHandlerList eventos = _propriedadeEventos.GetValue(item, null) as EventHandlerList;
				return eventos != null && chave != null && eventos[chave] != null;
			}
			catch (Exception)
			{
				return true;
			}
		}
	}
}
