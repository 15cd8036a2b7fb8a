/*
 * Unit tests, with no database, of IndiceBuscaSistema and LanguageManager. The first turns a menu
 * tree plus per-item aliases into a searchable list and then queries it. The second switches
 * language, and the test checks its static change event, its current-language property and the
 * keys that T and MessageBoxManager.OK return. The event is static, so the language test
 * unsubscribes in finally and leaves no handler behind for later tests.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LANLENOR.Class;
using Xunit;

namespace LANLENOR.Tests.Class
{
    public class BuscaEIdiomaTests
    {
        [Fact]
        public void IndiceDoMenuAchaItemPeloTextoPeloApelidoEIgnoraOculto()
        {
            var menu = new MenuStrip();
            // The top item Cadastros has no Click handler, while both children do. The second
            // child is hidden, so the test expects only the first child in the index.
            var cadastros = new ToolStripMenuItem("Cadastros");
            var pais = new ToolStripMenuItem("País") { Name = "tsmiPais" };
            pais.Click += (s, e) => { };
            var oculto = new ToolStripMenuItem("Países antigos") { Name = "tsmiOculto", Visible = false };
            oculto.Click += (s, e) => { };
            cadastros.DropDownItems.AddRange(new ToolStripItem[] { pais, oculto });
            menu.Items.Add(cadastros);
            // Aliases are keyed by the item's Name, not its text, which is why pais is given a
            // Name; here "nação" is tied to tsmiPais.
            var apelidos = new Dictionary<string, List<string>> { { "tsmiPais", new List<string> { "nação" } } };

            List<ItemBuscaSistema> indice = IndiceBuscaSistema.ConstruirIndice(menu, apelidos);

            Assert.Same(pais, Assert.Single(indice).Item);
            Assert.Equal("Cadastros", indice[0].Caminho);
            // The queries carry no accents and are lower case, while the texts are "País" and
            // "nação". A match therefore needs accent- and case-insensitive comparison, and the
            // second query can only match through the alias.
            Assert.Same(pais, Assert.Single(IndiceBuscaSistema.Buscar("pais", indice, 5)).Item);
            Assert.Same(pais, Assert.Single(IndiceBuscaSistema.Buscar("nacao", indice, 5)).Item);
            Assert.Empty(IndiceBuscaSistema.Buscar("fornecedor", indice, 5));
        }

        [Fact]
        public void TrocarIdiomaAvisaERetornaAChaveSemTexto()
        {
            int avisos = 0;
            EventHandler contar = (s, e) => avisos++;
            LanguageManager.IdiomaAlterado += contar;
            try
            {
                LanguageManager.AplicarIdioma("pt-BR");
                Assert.Equal("pt-BR", LanguageManager.IdiomaAtual);
                Assert.Equal("comum_btn_ok", LanguageManager.T("comum_btn_ok"));
                Assert.Equal("comum_btn_ok", MessageBoxManager.OK);

                LanguageManager.AplicarIdioma("xx-YY");
                Assert.Equal(LanguageManager.IdiomaPadrao, LanguageManager.IdiomaAtual);
                Assert.Equal(2, avisos);
            }
            finally
            {
                LanguageManager.IdiomaAlterado -= contar;
            }
        }
    }
}
