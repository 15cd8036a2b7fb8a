using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace LANLENOR {
    /// <summary>
    /// O que um setup faria em um dispositivo antes de mexer em qualquer coisa.
    /// O setup entra como se fosse um arquivo importado e o grid, como o dispositivo
    /// de destino. Dali sai a lista de quem muda, de quem ja esta como deve e de quem
    /// fica de fora.
    /// </summary>
    internal sealed class PlanoSetup {
        /// <summary>o identificador de uma conexao, que muda ao cair e nao faz parte do jogo</summary>
        public const string ChaveIdClienteMqtt = "uplink_mqtt_cid";
        /// <summary>
        /// Network host name; it is dropped when the setup goes to a different device.
        /// </summary>
        private const string ChaveNomeNaRede = "wifi_host";

        private const string MotivoProprio = "ConfigDispositivo_Imp_Motivo_Proprio";
        private const string MotivoNaoExiste = "ConfigDispositivo_Imp_Motivo_NaoExiste";
        private const string MotivoNaoEditavel = "ConfigDispositivo_Imp_Motivo_NaoEditavel";
        private const string MotivoSemValor = "ConfigDispositivo_Imp_Motivo_SemValor";

        /// <summary>quantos nomes cabem na frase antes de dizer "e mais N"</summary>
        private const int MaximoDeNomes = 8;

        /// <summary>
        /// The comparison result whose lists this plan exposes and adjusts.
        /// </summary>
        private readonly PlanoImportacao mPlano;

        private PlanoSetup(SetupDispositivo setup, PlanoImportacao plano) {
            Setup = setup;
            mPlano = plano;
        }

        public SetupDispositivo Setup { get; private set; }

        public List<ItemImportacao> Mudam { get { return mPlano.Mudam; } }
        public List<ItemImportacao> Iguais { get { return mPlano.Iguais; } }
        public List<ItemImportacao> DeFora { get { return mPlano.Ignorados; } }

        public static PlanoSetup Planejar(SetupDispositivo setup, GridParametros destino, long deviceIdDestino) {
            // Type 1 is a gateway; any other value is treated as a reader.
            string tipo = setup.Tipo == 1 ? "parametros_gateway" : "parametros_reader";
            var plano = ImportacaoDispositivo.Planejar(ComoArquivo(setup, tipo, deviceIdDestino, destino), tipo, tipo,
                deviceIdDestino, string.Empty, destino.ParametroPorChave, destino.MaxTextoDe, destino.ValoresDispositivo());
            // The host name is only removed when the plan reports another device; on the same
            // device it is compared normally.
            if (plano.OutroDispositivo) {
                TirarNomeNaRede(plano);
            }
            return new PlanoSetup(setup, plano);
        }

        /// <summary>o setup no mesmo formato de quem veio de um arquivo, para a mesma comparacao servir a ele</summary>
        private static ArquivoImportado ComoArquivo(SetupDispositivo setup, string tipo, long deviceIdDestino,
                GridParametros destino) {
            var arquivo = new ArquivoImportado {
                EhJson = true, Tipo = tipo, DeviceId = setup.DeviceId, Apelido = setup.Apelido, Idioma = string.Empty
            };
            foreach (ItemSetupDispositivo item in setup.Itens) {
                // The saved MQTT client id is always skipped; it is only added back as the id of
                // the target.
                if (item.Chave != ChaveIdClienteMqtt) {
                    arquivo.Parametros.Add(new ParametroImportado {
                        Chave = item.Chave, Valor = item.Valor, TextoValor = string.Empty, TextoNovo = string.Empty
                    });
                }
            }
            // Only for a gateway with a known target id whose grid has that parameter.
            if (setup.Tipo == 1 && deviceIdDestino != 0 && destino.ParametroPorChave(ChaveIdClienteMqtt) != null) {
                // identifica a gateway de destino no broker, o que e parte da ligacao e nao da configuracao
                arquivo.Parametros.Add(new ParametroImportado {
                    Chave = ChaveIdClienteMqtt,
                    Valor = new JValue(deviceIdDestino.ToString(CultureInfo.InvariantCulture)),
                    TextoValor = string.Empty, TextoNovo = string.Empty
                });
            }
            return arquivo;
        }

        /// <summary>
        /// Em outro dispositivo o nome na rede fica de fora: replicar o de quem salvou o setup
        /// transfere uma identidade que nao e dele e conflita.
        /// </summary>
        private static void TirarNomeNaRede(PlanoImportacao plano) {
            foreach (List<ItemImportacao> grupo in new[] { plano.Mudam, plano.Iguais }) {
                // Goes backwards so RemoveAt does not skip the following item.
                for (int i = grupo.Count - 1; i >= 0; i--) {
                    if (string.Equals(grupo[i].Chave, ChaveNomeNaRede, StringComparison.OrdinalIgnoreCase)) {
                        grupo[i].MotivoChave = MotivoProprio;
                        plano.Ignorados.Add(grupo[i]);
                        grupo.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Quem nao se copia, em uma frase so: os nomes, as senhas e o que nao existe no
        /// destino. O que nao e editavel ou nao tem valor nao entra na frase.
        /// </summary>
        public string TextoDeFora() {
            // Precedence: a missing parameter counts first, then password, then not editable or no
            // value, and anything else is named.
            var nomes = new List<string>();
            int senhas = 0, naoExistem = 0, naoEditaveis = 0;
            foreach (ItemImportacao item in DeFora) {
                if (item.MotivoChave == MotivoNaoExiste) {
                    naoExistem++;
                } else if (item.Parametro?.Tipo == "senha") {
                    senhas++;
                } else if (item.MotivoChave == MotivoNaoEditavel || item.MotivoChave == MotivoSemValor) {
                    naoEditaveis++;
                } else {
                    nomes.Add(item.Parametro == null ? item.Chave : item.Parametro.Nome);
                }
            }
            return Juntar(nomes, senhas, naoExistem);
        }

        private static string Juntar(List<string> nomes, int senhas, int naoExistem) {
            var partes = new List<string>();
            // For example, 11 names show 8 and then "and 3 more".
            for (int i = 0; i < nomes.Count && i < MaximoDeNomes; i++) {
                partes.Add(nomes[i]);
            }
            if (nomes.Count > MaximoDeNomes) {
                partes.Add(TextosSetup.Formatar("maisParametros", nomes.Count - MaximoDeNomes));
            }
            if (senhas > 0) {
                partes.Add(TextosSetup.T("senhasDeFora"));
            }
            if (naoExistem > 0) {
                partes.Add(TextosSetup.Plural("naoExisteUm", "naoExisteVarios", naoExistem));
            }
            // With nothing to report the result is empty rather than an empty sentence.
            return partes.Count == 0 ? string.Empty : TextosSetup.Formatar("ficamDeFora", string.Join(", ", partes));
        }
    }
}
