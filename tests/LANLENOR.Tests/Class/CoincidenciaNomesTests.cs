/*
 * Checks SimilaridadeTexto.Ranquear against three items: two differ from the query only in letter
 * case, and one is unrelated. The test expects the unrelated one to be dropped and the top result
 * to be graded MesmoNome.
 */
using System.Collections.Generic;
using LANLENOR.Class;
using Xunit;

namespace LANLENOR.Tests.Class
{
    public class CoincidenciaNomesTests
    {
        [Fact]
        public void RanquearPoeMesmoNomeAntesDaEscritaDiferenteEDescartaOsSemRelacao()
        {
            var universo = new List<Coincidencia>
            {
                new Coincidencia { Id = 1, Texto = "Parafuso sextavado" },
                new Coincidencia { Id = 2, Texto = "PARAFUSO SEXTAVADO" },
                new Coincidencia { Id = 3, Texto = "Bomba hidraulica" },
            };

            List<Coincidencia> ranking = SimilaridadeTexto.Ranquear("parafuso sextavado", universo, 5);

            Assert.DoesNotContain(ranking, c => c.Id == 3);
            Assert.Equal(NivelCoincidencia.MesmoNome, ranking[0].Nivel);
        }
    }
}
