/*
 * Reads a file's whole text into a string, printing any error to the console and returning an
 * empty string instead; the sample method shows the result on the console and in a message box.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace LANLENOR.Class
{
    public class bdCriptEncript
    {
        public string LerValorEncriptadoDoArquivo(string caminhoArquivo)
        {
            string valorEncriptado = String.Empty;
            try
            {
                valorEncriptado = File.ReadAllText(caminhoArquivo);
               
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("Erro: O arquivo " + caminhoArquivo + " não foi encontrado.");
            }
            catch (IOException e)
            {
                Console.WriteLine("Erro de I/O: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro: " + e.Message);
            }
            // Any failure leaves valorEncriptado empty, so a caller cannot tell a failed read from
            // an empty file.
            return valorEncriptado;
        }

        public void ExemploUso()
        {
            string caminhoDoArquivo = "C:\\Downloads\\config_2.txt";
            string valorEncriptado = LerValorEncriptadoDoArquivo(caminhoDoArquivo);
            Console.WriteLine("Valor encriptado lido: " + valorEncriptado);
            MessageBox.Show("Valor encriptado lido: " + valorEncriptado);
        }
    }
}
