using LANLENOR.Class;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace gv
{
    public static class GlobalVariables
    {


        public static int g_AtualizaSoftwareVersaoPrincipal;
        public static int g_AtualizaSoftwareVersaoMenor;
        public static int g_AtualizaSoftwareVersaoParche;
        public static int g_AtualizaSoftwareVersaoBuild;
        public static int g_AtualizaSoftwareVersaoRevision;
        public static int g_HabilitaUltimaVersao;
        public static int g_HabilitaAtualizacaoGeral;
        public static int g_HabilitaAtualizacaoObrigatoria;
        public static int g_AtivarAtualizacao;
        public static int g_AtivarVideo;
        public static string g_URLVideo;
        public static string g_scg_descricao_atualizacao;
        public static char[] g_DescricaoReduzidaAtualizacao;
        public static string g_DataLancamento;
        public static string g_EstadoDesenvolvimento;
        public static int idUsuarioLogado;
        public static string nomeUsuarioLogado;
        public static string sobrenomeUsuarioLogado;
        public static string emailUsuarioLogado;
        public static int id_empresaUsuarioLogado;
        public static string g_getCurrentServerTimeCryptography;
        public static int g_idGrupoAcessoVarAux;
        public static string g_GrupoAcessoVarAux;
        public static int g_idPostoAcessoVarAux;
        public static string g_PostoAcessoVarAux;
        public static int g_idGrupoAcesso = 0;
        public static string g_GrupoAcesso;
        public static int g_idAreaAcesso;
        public static string g_AreaAcesso;
        public static int g_IdLoginPassword;
        public static string g_LoginPasswordLogin;
        public static string g_LoginPasswordSenha;
        public static int g_LoginPasswordTipoUsuario;
        public static int g_LoginPasswordAtivar;
        public static int g_LoginPasswordExcluir;
        public static int g_LoginPasswordIdEmpresa;
        public static string g_PessoaNome;
        public static string g_PessoaSobrenome;
        public static string g_PessoaEmail;
        public static int g_IdGrupoAcesso;
        public static string g_GrupoAcessoNome;
        public static string g_GrupoAcessoComentario;
        public static int g_IdAreaAcesso;
        public static string g_AreaAcessoNome;
        public static string g_AreaAcessocomentario;
        public static int g_IdPostoAcesso;
        public static string g_PostoaAcessoNome;
        public static string g_PostoAcessocomentario;
        public static int[,] g_MatrizRole;
        public static int[,] g_MatrizRolePermissaoPosto;
        public static string g_IpLogado;
        public static string g_TextoGeralMensagem;
        public static string g_FTPNomeConexao;
        public static string g_FTPCategoriaAmbiente;
        public static string g_FTPHost;
        public static int g_FTPPorta;
        public static string g_FTPUsuario;
        public static string g_FTPSenha;
        public static string g_FTPModoTransferencia;
        public static string g_FTPLocalDownload;
        public static string g_FTPStatusAtiva_bd;
        public static string g_FTPStatusAtiva;
        public static string g_FTPComentario;
        public static string[,] g_MatrizFTP;
        public static int g_FTPConectaServidorApp;
        public static string g_BDnome_conexao;
        public static string g_BDcategoria_ambiente;
        public static string g_BDhost;
        public static int g_BDporta;
        public static string g_BDnome_banco_dados;
        public static string g_BDusuario;
        public static string g_BDsenha;
        public static string g_BDcomentario;
        public static int g_BDativar_bd;
        public static int g_BDativar;
        public static string[,] g_MatrizBD;
        public static string g_nlcNome_1;
        public static string g_nlcNome_2;
        public static string g_nlcNome_3;
        public static string g_nlcNome_4;
        public static string g_nlcNome_5;
        public static string g_nlcNome_6;
        public static string g_ScaKey { get; set; }
        public static int g_ScaIdEmpresa { get; set; }
        public static string g_ScaNomeEmpresa { get; set; }
        public static int g_ScaIdLoginPassword { get; set; }
        public static string g_ScaNomePessoa { get; set; }
        public static string g_ScaSobrenomePessoa { get; set; }
        public static int g_ScaQuantidadeLicenca { get; set; }
        public static int g_ScaQuantidadeBancoDados { get; set; }
        public static int g_ScaQuantidadeFTP { get; set; }
        public static float g_ScaArmazenamentoGbFTP { get; set; }
        public static string g_ScaTipoSoftware { get; set; }
        public static string g_ScaTipoSaaS { get; set; }
        public static string g_ScaOrigemBd { get; set; }
        public static string g_ScaEmailGestorAuxiliar { get; set; }
        public static string g_ScaSenhaEmailGestorAuxiliar { get; set; }
        public static int g_ScaPortEmailGestorAuxiliar { get; set; }
        public static string g_SoftwareVersaoEstadoDesenvolvimento = "Beta";
        /// <summary>
        /// These values are set once, when the class is first used, from the running assembly's
        /// version.
        /// </summary>
        public static int g_SoftwareVersaoPrincipal = LANLENOR.Class.generalClass.GetMajorVersionNumber();
        public static int g_SoftwareVersaoMenor = LANLENOR.Class.generalClass.GetMinorVersionNumber();
        public static int g_SoftwareVersaoParche = LANLENOR.Class.generalClass.GetParcheNumber();
        public static int g_SoftwareVersaoBuild = LANLENOR.Class.generalClass.GetBuildNumber();
        public static int g_SoftwareVersaoRevision = LANLENOR.Class.generalClass.GetRevisionNumber();
        public static string paisIso2EmpresaUsuarioLogado = "";

        public static bool g_SoftwareAtivado = false;
        public static bool g_UsuarioAdministrador = false;
        public static readonly bool g_AprovacaoFluxoAtivo = true;

        public static readonly bool g_FiltrarArquivosNaoLiberados = true;

        public static string g_KeyBD = "YOUR_DB_KEY";
        public static double g_FatorDistanciaLevenshtein = 0.1; // Tolerância entre pronúncias 
        public static int numeroPaginaAtualArquivo = 1;
    }
}

namespace Microsoft.VisualBasic.PowerPacks
{
    public class Shape
    {
        // atributos mínimos para compilar

    }

    public class ShapeCollection : List<Shape>
    {
        public void AddRange(Shape[] shapes)
        {
            // A null array is ignored instead of throwing, so layout code can pass null safely.
            if (shapes == null)
                return;

            base.AddRange(shapes);
        }
    }

    public class ShapeContainer : Control
    {
        public ShapeContainer()
        {
            Shapes = new ShapeCollection();

            // Shapes nunca são alvo de foco/seleção; dar Select() no Container
            // (ex: ligando uma linha da cascata) não pode desviar o foco do grid.
            SetStyle(ControlStyles.Selectable, false);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ShapeCollection Shapes { get; }
    }

    public class LineShape : Shape
    {
        public Color BorderColor { get; set; }

        public DashStyle BorderStyle { get; set; }

        public Cursor Cursor { get; set; }

        public bool Enabled { get; set; }

        public string Name { get; set; }

        public int X1 { get; set; }

        public int X2 { get; set; }

        public int Y1 { get; set; }

        public int Y2 { get; set; }


    }
}

namespace LANLENOR
{
    /// <summary>
    /// Um parâmetro já lido do dispositivo, na forma exata em que entra no setup.
    /// 
    /// Guardamos o VALOR ORIGINAL, não a string editada do grid: para comparar (e restaurar),
    /// o que fica guardado precisa ser o que o aparelho tem.
    /// </summary>
    public sealed class ItemSetupDispositivo
    {
        public int Sequencia { get; set; }

        /// <summary> O parâmetro. </summary>
        public string Chave { get; set; }

        /// <summary> Valor na forma em que fica no setup, já validado. Null quando não há um
        /// valor utilizável. </summary>
        public JToken Valor { get; set; }

        /// <summary> O valor exibido ao usuário, já formatado (casas decimais, fator de escala…).
        /// Pode ser null quando <see cref="Valor"/> é null. </summary>
        public string Texto { get; set; }

        /// <summary> O índice da categoria do parâmetro no catálogo. </summary>
        public int IdCategoria { get; set; }

        /// <summary> O nome da categoria como aparece na grade. </summary>
        public string Categoria { get; set; }

        /// <summary> A definição completa do parâmetro, para remontar o catálogo. </summary>
        public JObject Definicao { get; set; }

        /// <summary> Se o item traz um valor guardado. </summary>
        public bool TemValor { get { return Valor != null; } }
    }

    /// <summary>
    /// Um "setup" de leitura: tudo o que o usuário viu na grade do AssistenteDispositivoForm em um
    /// dado momento, guardado contra um número de série.
    ///
    /// Monta-se o setup uma vez, e depois ele pode ser reaplicado sem refazer tudo na mão.
    /// </summary>
    public sealed class SetupDispositivo
    {
        public const int TipoReader = 0;
        public const int TipoGateway = 1;
        public const int MaximoNome = 120;

        public int Id { get; set; }
        public int Tipo { get; set; }
        public string Nome { get; set; }
        public string Comentario { get; set; }
        public long DeviceId { get; set; }
        public string Apelido { get; set; }
        public string Firmware { get; set; }

        /// <summary> O que o firmware anunciou na leitura do identificador: "reader", "gateway". </summary>
        public string Perfil { get; set; }

        /// <summary> O idioma carregado no aparelho, para rotular cada parâmetro no idioma que o
        /// aparelho realmente usa — não no que o computador corrente usa. </summary>
        public string Idioma { get; set; }

        public bool Ativo { get; set; }
        public bool Excluido { get; set; }

        /// <summary> Quando o setup foi guardado. </summary>
        public DateTime GuardadoEm { get; set; }
        public string GuardadoPor { get; set; }

        public int IdAreaAcesso { get; set; }
        public int TotalParametros { get; set; }

        public List<ItemSetupDispositivo> Itens { get; private set; }

        public SetupDispositivo()
        {
            // A new setup always starts active, with an empty item list that is never null.
            Itens = new List<ItemSetupDispositivo>();
            Ativo = true;
        }

        public static string NomeDoTipo(int tipo)
        {
            // Every value other than TipoGateway, including unknown ones, is named "Reader".
            return tipo == TipoGateway ? "Gateway" : "Reader";
        }

        /// <summary> Como o setup se chama na tela: pelo apelido, se houver, e o número como código. </summary>
        public string Origem
        {
            get
            {
                // InvariantCulture keeps the number free of culture-specific formatting. For
                // example, Apelido "Caldeira" with DeviceId 42 shows "Caldeira (42)". With no
                // apelido it shows just "42".
                string numero = DeviceId.ToString(CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(Apelido))
                    return Apelido + " (" + numero + ")";
                return numero;
            }
        }

        /// <summary>
        /// Lê o que a grade tem na tela e guarda, um a um, na forma em que fica no setup.
        ///
        /// Ficam de fora apenas as ações e os passos de calibração.
        /// </summary>
        public void PreencherItens(GridParametros grid)
        {
            // Itens is cleared before filling, so calling this again replaces the previous
            // contents instead of adding to them.
            Itens.Clear();

            foreach (var l in grid.LinhasParaExportar())
            {
                var p = l.Parametro;
                if (ForaDoSetup(p))
                    continue;

                // Só o que pode, e o que tem, vira valor. O resto é registrado SEM valor.
                // Inventar um zero seria restaurar um valor que o aparelho nunca teve — ou
                // que nem pode ser lido.
                var valor = PodeGuardarValor(p) ? ValorValido(l.ValorDispositivo) : null;

                Itens.Add(new ItemSetupDispositivo
                {
                    Sequencia = Itens.Count + 1,
                    Chave = p.Chave,
                    Valor = valor,
                    Texto = valor == null ? null : FormatoValorCatalogo.Exibir(p, valor),
                    IdCategoria = p.Categoria,
                    Categoria = grid.Catalogo.NomeCategoria(p.Categoria),
                    Definicao = DefinicaoDe(p)
                });
            }

            // TotalParametros counts every item, including the ones with no value.
            TotalParametros = Itens.Count;
            Idioma = grid.Catalogo.Idioma;
        }

        // Valor ausente e null JSON são tratados igualmente como "sem valor".
        private static JToken ValorValido(JToken valor)
        {
            if (valor != null && valor.Type != JTokenType.Null)
                return valor;
            return null;
        }

        // Ações e passos de calibração não fazem parte do setup.
        public static bool ForaDoSetup(ParametroCatalogo p)
        {
            // Only calibration parameters whose role is "acao", "confirmar", "numero" or
            // "resultado" are dropped. Calibration entries with any other role, or with no role,
            // stay in the setup.
            return p.EhCalibracao && (p.PapelCal == "acao" || p.PapelCal == "confirmar"
                || p.PapelCal == "numero" || p.PapelCal == "resultado");
        }

        /// <summary>
        /// Se o parâmetro tem um valor que pode ficar no setup.
        ///
        /// Não legível não tem como ser lido de volta, então não fica. E segredo (senhas,
        /// chaves, tokens) não fica nem que seja possível ler.
        ///
        /// A regra separa o nome em PALAVRAS pelo underscore: o que vale é uma PALAVRA da
        /// lista, nunca um trecho de caracteres.
        /// </summary>
        public static bool PodeGuardarValor(ParametroCatalogo p)
        {
            // A parameter that is not readable could not be read back from the device, so it
            // stores no value. A secret name stores no value even when it is readable.
            return p.Legivel && !EhSegredo(p.Chave);
        }

        private static bool EhSegredo(string chave)
        {
            // The key is split on every underscore and each piece is matched whole and
            // case-insensitively, so "wifi_password" and "MQTT_KEY" count as secret while
            // "keyboard_layout" does not. A null key gives one empty piece, which matches no word,
            // so it is never treated as secret.
            foreach (var parte in (chave ?? string.Empty).Split('_'))
                if (PalavrasDeSegredo.Contains(parte))
                    return true;
            return false;
        }

        // wifi_password, mqtt_key: segredo
        // keyboard_layout: NÃO
        private static readonly HashSet<string> PalavrasDeSegredo = new HashSet<string>(
            StringComparer.OrdinalIgnoreCase)
        { "pass", "password", "senha", "token", "secret", "key", "psk" };

        /// <summary>Monta a definição do parâmetro no formato do catálogo — com TUDO,
        /// para o setup se virar sozinho sem precisar ler o catálogo do aparelho.</summary>
        private static JObject DefinicaoDe(ParametroCatalogo p)
        {
            var d = new JObject
            {
                ["id"] = p.Id,
                ["p"] = p.Chave,
                ["cat"] = p.Categoria,
                ["nome"] = p.Nome,
                ["desc"] = p.Descricao,
                ["tipo"] = p.Tipo,
                ["acesso"] = p.Acesso,
                ["papel"] = p.Papel,
                ["escala"] = p.Escala,
                ["casas"] = p.Casas,
                ["un"] = p.Unidade,
                ["max_texto"] = p.MaxTexto,
                ["max_remoto"] = p.MaxRemoto,
                ["vazio"] = p.PermiteVazio,
                ["remoto"] = p.Remoto,
                ["local"] = p.Local,
                ["perigoso"] = p.Perigoso,
                ["grava"] = p.Grava,
                ["radio"] = p.Radio,
                ["reinicio"] = p.Reinicio,
                ["pos_ack"] = p.PosAck
            };

            // These optional fields are written only when they are set, which means positive,
            // non-empty, true or present. When they are absent, the rebuilt catalogue leaves them
            // unset instead of storing zero or empty values.
            if (p.Entrada > 0)
                d["entrada"] = p.Entrada;
            if (!string.IsNullOrEmpty(p.PapelCal))
                d["cal"] = p.PapelCal;
            if (p.Tecnico)
                d["tecnico"] = true;
            if (!string.IsNullOrEmpty(p.Catalogo4X))
                d["catalogo_4x"] = p.Catalogo4X;
            if (p.TipoSonda > 0)
                d["tipo_sonda"] = p.TipoSonda;
            if (p.Min.HasValue)
                d["min"] = p.Min.Value;
            if (p.Max.HasValue)
                d["max"] = p.Max.Value;

            // The "ops" array is added only when options exist. Each option becomes {"v": value,
            // "t": text}.
            if (p.Opcoes.Count > 0)
            {
                var ops = new JArray();
                foreach (var o in p.Opcoes)
                    ops.Add(new JObject { ["v"] = o.Valor, ["t"] = o.Texto });
                d["ops"] = ops;
            }

            return d;
        }

        /// <summary>
        /// Monta um catálogo, vindo do próprio setup, que leva o AssistenteDispositivoForm a
        /// mostrar os mesmos parâmetros, com os mesmos valores.
        /// </summary>
        public CatalogoDispositivo MontarCatalogo()
        {
            var m = new MontadorCatalogo();
            // The rebuilt catalogue follows a fixed order: "inicio" first, then the categories,
            // then the parameters, and "fim" last.
            m.AdicionarLinha(Linha("inicio", new JObject
            {
                ["fw"] = Firmware,
                ["idioma"] = Idioma,
                ["papel"] = Tipo,
                ["papel_nome"] = NomeDoTipo(Tipo).ToLowerInvariant(),
                ["device_id"] = DeviceId
            }));

            var categorias = new HashSet<int>();
            foreach (var item in Itens)
            {
                // HashSet.Add returns false for an id already seen, so each category line is
                // written once, in the order its first item appears. Every category line goes out
                // before any "param" line.
                if (!categorias.Add(item.IdCategoria))
                    continue;
                m.AdicionarLinha(Linha("categoria",
                    new JObject { ["id"] = item.IdCategoria, ["nome"] = item.Categoria }));
            }

            // Parameters are written in the order of Itens, which is the order of the grid rows
            // when the setup was filled.
            foreach (var item in Itens)
                m.AdicionarLinha(Linha("param", item.Definicao));

            m.AdicionarLinha(Linha("fim", new JObject()));
            return m.Resultado;
        }

        private static JObject Linha(string item, JObject dados)
        {
            // A deep copy is made so the stamped "ok", "cmd" and "item" fields never end up inside
            // the stored Definicao. These three keys are set last and replace any field of the
            // same name in the data.
            var l = (JObject)dados.DeepClone();
            l["ok"] = true;
            l["cmd"] = "catalogo";
            l["item"] = item;
            return l;
        }

        /// <summary> Passa um valor para texto de banco preservando o tipo:
        /// false continua booleano e "false" continua texto. </summary>
        public static string TextoDoValor(JToken valor)
        {
            // Compact JSON keeps the token kind in the stored text: a boolean false is stored as
            // false and the string "false" as "false" with quotes, so ValorDoTexto gives back the
            // same type.
            return valor == null ? null : valor.ToString(Formatting.None);
        }

        /// <summary>Volta do texto de banco para o valor. Devolve null quando não há texto.</summary>
        public static JToken ValorDoTexto(string texto)
        {
            // Null or empty text means no value. Any other text must be valid JSON, or
            // JToken.Parse throws.
            return string.IsNullOrEmpty(texto) ? null : JToken.Parse(texto);
        }
    }

    /// <summary>
    /// Um setup que não pôde ser guardado porque o nome escolhido já existe.
    /// </summary>
    public sealed class ExcecaoNomeDeSetup : Exception
    {
        /// <summary>
        /// The conflicting name is passed as the exception message, and the original error is kept
        /// as the inner exception.
        /// </summary>
        public ExcecaoNomeDeSetup(string nome, Exception interna)
            : base(nome, interna)
        {
        }
    }
}
