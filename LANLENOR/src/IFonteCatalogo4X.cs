using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>De onde a JanelaCatalogo4X lê os tipos e modelos (CatalogoDados4X: o PostgreSQL).</summary>
    public interface IFonteCatalogo4X
    {
        List<ItemCatalogo4X> TiposDispositivo();
        List<ItemCatalogo4X> ModelosDispositivo();
        List<ItemCatalogo4X> ModelosSonda();
    }

    /// <summary>Uma linha do catálogo: tipo de dispositivo, modelo de dispositivo ou modelo de sonda.</summary>
    public sealed class ItemCatalogo4X
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public bool Ativo { get; set; }
        public bool Excluido { get; set; }

        /// <summary>Tipos: quantos modelos não excluídos o tipo tem.</summary>
        public int Modelos { get; set; }

        public int IdTipo { get; set; }
        public string NomeTipo { get; set; }
        public int Entradas { get; set; }
        public string Resumo { get; set; }

        /// <summary>Grandezas das entradas do modelo, paralelas a IdsGrandeza.</summary>
        public List<string> Grandezas { get; } = new List<string>();
        public List<int> IdsGrandeza { get; } = new List<int>();

        /// <summary>Só o que está ativo e não excluído pode ser escolhido.</summary>
        public bool PodeEscolher { get { return Ativo && !Excluido; } }
    }
}
