using System;
using System.IO;

namespace _4XCAD
{
    // Acha o executavel do 4XCAD: primeiro em <SIA>\4xcad\bin, depois em Modules\4XCAD\runtime\bin
    // subindo a partir da pasta do SIA (arvore de desenvolvimento).
    public sealed class XCadLocalizador
    {
        public const string Executavel = "4XCAD.exe";

        public bool Encontrado { get { return Caminho != null; } }

        // Caminho completo do executavel; null quando nao achou.
        public string Caminho { get; private set; }

        // Pasta de onde o runtime vem ("" quando nao achou).
        public string Origem { get; private set; }

        public static XCadLocalizador Localizar()
        {
            string sia = AppDomain.CurrentDomain.BaseDirectory;
            string caminho = Path.Combine(sia, "4xcad", "bin", Executavel);
            for (DirectoryInfo pasta = new DirectoryInfo(sia); !File.Exists(caminho) && pasta != null; pasta = pasta.Parent)
            {
                caminho = Path.Combine(pasta.FullName, "Modules", "4XCAD", "runtime", "bin", Executavel);
            }
            return File.Exists(caminho)
                ? new XCadLocalizador { Caminho = caminho, Origem = Path.GetDirectoryName(caminho) }
                : new XCadLocalizador { Origem = "" };
        }
    }
}
