namespace LANLENOR.Class
{
    // Uma opcao do dialogo ComparacaoRevisoes4X: o rotulo mostrado nas listas e o valor de cada campo.
    internal sealed class OpcaoComparacao4X
    {
        public string Rotulo { get; set; }
        public string[] Valores { get; set; }

        public override string ToString() => Rotulo ?? string.Empty;
    }
}
