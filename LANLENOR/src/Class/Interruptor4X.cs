/*
 * Keeps per-machine feature switches as key=value lines in a text file under the user's
 * application-data folder, at LANLENOR\4x\interruptores.txt. VisualLigado and DefinirVisual wrap
 * the general Ler and Gravar by adding the "visual." prefix, so the switch for a form named
 * Principal is stored under the key visual.Principal. Every read parses the whole file through
 * LerTodos. Every write, under a lock, parses the file again, replaces one key and rewrites all
 * lines. Read and write failures are logged and swallowed, so a missing or unreadable file just
 * gives the caller's default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LANLENOR.Class
{
    /// <summary>
    /// Interruptores de recursos novos do 4X.
    /// Serve para guardar, na própria máquina, qualquer alteração de interface
    /// que precise continuar disponível.
    /// </summary>
    /// <remarks>
    /// A chave correspondente a um método não pode ser removida enquanto esse caminho
    /// continuar suportado. É por essa entrada que o usuário volta ao visual antigo.
    /// </remarks>
    internal static class Interruptor4X
    {
        private const string NOME_ARQUIVO = "interruptores.txt";
        private const string PREFIXO_VISUAL = "visual.";

        /// <summary>
        /// Serializes the read-modify-write in Gravar within this process; Ler does not take this
        /// lock.
        /// </summary>
        private static readonly object mTrava = new object();

        public static bool VisualLigado( string formulario )
        {
            // When the key is absent the default "1" is used, and any stored value other than
            // exactly "0" counts as on; e.g. a line "visual.Principal = 0" is trimmed to "0", so
            // VisualLigado("Principal") returns false.
            return Ler( PREFIXO_VISUAL + formulario, "1" ) != "0";
        }

        public static void DefinirVisual( string formulario, bool ligado )
        {
            Gravar( PREFIXO_VISUAL + formulario, ligado ? "1" : "0" );
        }

        public static string Ler( string chave, string padrao )
        {
            string valor;

            // The lookup ignores case because LerTodos builds an OrdinalIgnoreCase dictionary; a
            // null key is looked up as the empty string.
            if ( !LerTodos().TryGetValue( chave ?? string.Empty, out valor ) )
            {
                return padrao;
            }

            return valor;
        }

        public static void Gravar( string chave, string valor )
        {
            // Null or empty keys are dropped without writing anything.
            if ( string.IsNullOrEmpty( chave ) )
            {
                return;
            }

            lock ( mTrava )
            {
                try
                {
                    // Starts from the file's current contents so that every other key survives the
                    // rewrite; a null value is stored as empty text.
                    var conteudo = LerTodos();
                    conteudo[chave] = valor ?? string.Empty;

                    var linhas = new List<string>();

                    foreach ( var item in conteudo )
                    {
                        linhas.Add( item.Key + "=" + item.Value );
                    }

                    var arquivo = CaminhoArquivo();

                    // The folder is created first because WriteAllLines cannot create missing
                    // directories.
                    Directory.CreateDirectory( Path.GetDirectoryName( arquivo ) );
                    File.WriteAllLines( arquivo, linhas, new UTF8Encoding( false ) );
                }
                catch ( Exception ex )
                {
                    ErroHelper.Registrar( ex, "Interruptor4X.Gravar" );
                }
            }
        }

        private static Dictionary<string, string> LerTodos()
        {
            var conteudo = new Dictionary<string, string>( StringComparer.OrdinalIgnoreCase );

            try
            {
                var arquivo = CaminhoArquivo();

                if ( !File.Exists( arquivo ) )
                {
                    return conteudo;
                }

                foreach ( var linha in File.ReadAllLines( arquivo, Encoding.UTF8 ) )
                {
                    var posicao = ( linha ?? string.Empty ).IndexOf( '=' );

                    // A line with no '=' (IndexOf gives -1) or starting with '=' (gives 0) is
                    // skipped; for "a=b=c" the key is "a" and the value is "b=c".
                    if ( posicao <= 0 )
                    {
                        continue;
                    }

                    // Key and value are trimmed, and a later line with the same key, in any letter
                    // case, overwrites an earlier one.
                    conteudo[linha.Substring( 0, posicao ).Trim()] = linha.Substring( posicao + 1 ).Trim();
                }
            }
            catch ( Exception ex )
            {
                ErroHelper.Registrar( ex, "Interruptor4X.LerTodos" );
            }

            return conteudo;
        }

        private static string CaminhoArquivo()
        {
            return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ),
                                 "LANLENOR",
                                 "4x",
                                 NOME_ARQUIVO );
        }
    }
}
