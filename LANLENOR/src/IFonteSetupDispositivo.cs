using System.Collections.Generic;

namespace LANLENOR
{
    /// <summary>Onde os setups de dispositivo ficam guardados (classTblSetupDispositivo: setup_dispositivo e _item).</summary>
    internal interface IFonteSetupDispositivo
    {
        List<SetupDispositivo> Listar();
        List<ItemSetupDispositivo> Itens(int idSetup);
        int Guardar(SetupDispositivo setup);
        bool Alterar(int idSetup, string nome, string comentario);
        bool Excluir(int idSetup);
        bool Recuperar(int idSetup);
        bool ExcluirPermanente(int idSetup);
    }
}
