/*
 * Displays the available software version and update description, and when the user confirms,
 * downloads a zip package over HTTP into a fixed local folder, extracts it, starts the bundled
 * setup program and then closes the application. The download loop reports progress to the toolbar
 * progress bar through BeginInvoke, while the click handlers reset and read that same bar on the
 * UI thread. The form also holds AES helpers: the key is derived with PBKDF2 from a passphrase
 * plus a constant salt, a random IV is written in front of the ciphertext, and the whole is Base64
 * encoded, with Desencriptar reversing that layout. A PostgreSQL connection test drives the status
 * icon and label, and translated texts are applied after the Load event.
 */
using MySql.Data.MySqlClient;
using Npgsql;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using static System.Resources.ResXFileRef;

namespace LANLENOR
{
    /// <summary>
    /// Satisfies IFormularioTraduzivel through AplicarIdioma, which reloads the translated texts of
    /// every toolbar item, label and the title.
    /// </summary>
    public class frmAtualizaSoftware : Form, LANLENOR.Class.IFormularioTraduzivel

    {
        private ToolStrip toolStrip1;
        private ToolStripProgressBar toolStripProgressBar1;
        private ToolStripLabel toolStripLabel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbSair;       
        private ToolStripButton tsbInstalAtualizaSoftware;       

        private ToolStripButton tsbGuardar;
        private ToolStripButton tsbAdicinar;
        private ToolStripButton tsbSendUpload;
        private ToolStripButton tsbClearUpload;
        private Panel pnl_edt;
        private Panel pnl_toolStrip;
        private ToolStripButton tsbAlterar;
        private ToolStripButton tsbExcluir;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Label label1;
        private ToolStripButton tsbConectar;
        private ToolStripButton tsbTestarConexao;
        private ToolStripButton tsbImgStatusConexao;
        private ToolStripLabel tslStatusConexao;
        private System.ComponentModel.IContainer components;
        private Label label3;
        private Label lblVersaoSoftware;
        private Label lbl_buscar;
        private Panel panel1;
        private ToolStripButton tsbAtualizarSoftware;
        private ToolStripButton aux_1;
        /// <summary>
        /// Read once, when the instance is built, and used as the passphrase by
        /// ConcatenarEEncriptar; Desencriptar takes its passphrase as a parameter instead, so a
        /// caller must pass this same text to read back values encrypted here.
        /// </summary>
        private string chaveTexto = gv.GlobalVariables.g_KeyBD;
        private TextBox txtDescricaoAtualizacao;

        #region Idioma (frmAtualizaSoftware)
        /// <summary>
        /// Any exception raised while loading translated texts is logged through
        /// ErroHelper.Registrar and swallowed, so a translation failure leaves the designer texts
        /// in place instead of stopping the form from opening.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frmAtualizaSoftware.AplicarIdioma");
            }
        }

        /// <summary>
        /// Each key follows the pattern form name, control name, property. lblVersaoSoftware and
        /// txtDescricaoAtualizacao are left out because frmAtualizaSoftware_Load fills them with
        /// data rather than translated text.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            // ToolStripItems
            tsbSair.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbSair_Text");
            tsbInstalAtualizaSoftware.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbInstalAtualizaSoftware_Text");
            tsbGuardar.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbGuardar_Text");
            tsbAdicinar.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbAdicinar_Text");

            tsbAlterar.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbAlterar_Text");
            tsbAlterar.ToolTipText = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbAlterar_ToolTipText");

            tsbExcluir.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbExcluir_Text");
            tsbExcluir.ToolTipText = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbExcluir_ToolTipText");

            tsbConectar.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbConectar_Text");
            tsbTestarConexao.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbTestarConexao_Text");
            tsbSendUpload.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbSendUpload_Text");
            tsbClearUpload.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbClearUpload_Text");
            tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tslStatusConexao_Text");
            tsbAtualizarSoftware.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tsbAtualizarSoftware_Text");

            // Labels
            label3.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_label3_Text");
            label1.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_label1_Text");
            tabPage1.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_tabPage1_Text");
            lbl_buscar.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_lbl_buscar_Text");

            // Form title
            this.Text = LANLENOR.Class.LanguageManager.T("frmAtualizaSoftware_Form_Text");

        }

        /// <summary>
        /// base.OnLoad raises the Load event first, so frmAtualizaSoftware_Load fills the version
        /// and description before AplicarIdioma overwrites the designer and resource texts with
        /// translations.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        #endregion Idioma (frmAtualizaSoftware)

        /// <summary>
        /// Both default to true; the constructor overrides only SendCellValuesToParent.
        /// </summary>
        public bool SendCellValuesToParent { get; set; }=true;
        public bool ExecuteCellDoubleClick { get; set; }=true;

        /// <summary>
        /// InitializeComponent must run before anything touches the control fields, because it is
        /// what creates them.
        /// </summary>
        public frmAtualizaSoftware(bool sendCellValuesToParent)
        {
            InitializeComponent();
            this.SendCellValuesToParent = sendCellValuesToParent;
        }

        public double ChildFormOpacity { get; set; }
        public bool PanelEditVisible { get; set; }
        public bool PanelToolStripVisible { get; set; }

        /// <summary>
        /// Raised only through OnClientSelected, with the handler signature declared by
        /// ClientSelectedEventHandler at the end of the class.
        /// </summary>
        public event ClientSelectedEventHandler rowSelected;

        private void frmAtualizaSoftware_LoadModeloNaoUsado(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The null-conditional call means that with no subscriber nothing happens and no exception
        /// is thrown.
        /// </summary>
        protected virtual void OnClientSelected(ClientSelectedEventArgs e)
        {
            //Publica o evento apenas se não for nulo
            rowSelected?.Invoke(this, e);
        }
        /// <summary>
        /// Joins the four values with '|' and encrypts the UTF-8 bytes with AES using the default
        /// CBC mode and PKCS7 padding. The result is Base64 of the IV followed by the ciphertext.
        /// For example, a 20-byte joined string pads to 32 bytes of ciphertext, plus the 16-byte IV
        /// gives 48 bytes, which encode to 64 Base64 characters. For the text to be split back into
        /// four parts, none of the values may contain '|'.
        /// </summary>
        public string ConcatenarEEncriptar(string txtserver, string txtdatabase, string txtuser, string txtpassword)
        {
            string valor = $"{txtserver}|{txtdatabase}|{txtuser}|{txtpassword}";
            using (Aes aesAlg = Aes.Create())
            {
                byte[] salt = ObterSalt();
                byte[] chave = DerivarChaveAES(chaveTexto, salt);

                aesAlg.Key = chave;
                // A fresh IV on every call means the same four values give a different output each
                // time; the IV is not secret and travels with the data.
                aesAlg.GenerateIV(); // Gera um novo Vetor de Inicialização (IV) aleatório

                byte[] iv = aesAlg.IV; // Guarda o IV gerado

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, iv);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    // The IV goes into the memory stream before the CryptoStream wraps it, so it
                    // stays as the first 16 plain bytes, and Desencriptar reads it from that
                    // position.
                    msEncrypt.Write(iv, 0, iv.Length); // Escreve o IV no início do stream

                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        byte[] valorBytes = Encoding.UTF8.GetBytes(valor);
                        csEncrypt.Write(valorBytes, 0, valorBytes.Length);
                        // Writes the padded last block; without it the final partial block would
                        // not reach the memory stream before the CryptoStream is closed.
                        csEncrypt.FlushFinalBlock();
                    }
                    // MemoryStream.ToArray still works after the stream is closed, which matters
                    // because disposing the CryptoStream also closes msEncrypt.
                    return Convert.ToBase64String(msEncrypt.ToArray());
                }
            }
        }
        /// <summary>
        /// PBKDF2 through Rfc2898DeriveBytes, which uses HMAC-SHA1 with this constructor, over
        /// 10000 iterations, taking 256/8 = 32 bytes for an AES-256 key. The same text and salt
        /// always yield the same key, and that is how decryption rebuilds the key without storing
        /// it.
        /// </summary>
        public static byte[] DerivarChaveAES(string chaveTexto, byte[] salt)
        {
            int keySize = 256; // Tamanho da chave AES (em bits)
            int iterations = 10000; // Número de iterações para a derivação

            using (var rfc2898 = new Rfc2898DeriveBytes(chaveTexto, salt, iterations))
            {
                return rfc2898.GetBytes(keySize / 8);
            }
        }
        /// <summary>
        /// Expects the layout produced by ConcatenarEEncriptar. It returns null on every failure
        /// path and writes the reason to the console, so callers must check for null. A wrong
        /// passphrase or altered data normally fails the PKCS7 padding check, raises
        /// CryptographicException and also ends in null.
        /// </summary>
        public string Desencriptar(string valorEncriptado, string chaveTexto)
        {
            // Verificar se a string está vazia ou não é um comprimento válido
            if (string.IsNullOrEmpty(valorEncriptado))
            {
                Console.WriteLine("Erro: A string fornecida está vazia ou nula.");
                return null;
            }

            // Verificar se a string parece ser Base64 válida
            if (valorEncriptado.Length % 4 != 0)
            {
                Console.WriteLine("Erro: O comprimento da string fornecida não é válido para uma string Base64.");
                return null;
            }

            try
            {

                // Converter a string criptografada de base64 para um array de bytes
                byte[] encryptedBytes = Convert.FromBase64String(valorEncriptado);

                // Configurar o AES para descriptografia
                using (Aes aesAlg = Aes.Create())
                {
                    // Key derivation must use the same salt and passphrase as encryption, or the
                    // key differs and decryption fails.
                    byte[] salt = ObterSalt(); // Mesmo salt usado durante a encriptação
                    byte[] chave = DerivarChaveAES(chaveTexto, salt);


                    aesAlg.Key = chave;

                    // Obter o IV do início do array de bytes criptografados
                    byte[] iv = new byte[aesAlg.BlockSize / 8];
                    Array.Copy(encryptedBytes, 0, iv, 0, iv.Length);

                    // Configurar o decriptador com o IV extraído
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, iv);

                    // Usar o CryptoStream para descriptografar os dados
                    using (MemoryStream msDecrypt = new MemoryStream())
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write))
                        {
                            // Pular o IV (que é o comprimento do bloco)
                            csDecrypt.Write(encryptedBytes, iv.Length, encryptedBytes.Length - iv.Length);
                            csDecrypt.FlushFinalBlock();
                        }
                        // Converter os bytes descriptografados para string e retornar
                        byte[] decryptedBytes = msDecrypt.ToArray();
                        return Encoding.UTF8.GetString(decryptedBytes);
                    }
                }
            }
            catch (FormatException ex)
            {
                Console.WriteLine($"Erro: A string fornecida não pôde ser convertida de uma string Base64 - {ex.Message}");
                return null;
            }
            catch (CryptographicException ex)
            {
                Console.WriteLine($"Erro de criptografia: {ex.Message}");
                return null;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Erro: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Returns a constant, so every encryption and decryption derives the same key from the
        /// same passphrase. Changing this text makes every value encrypted before the change
        /// unreadable.
        /// </summary>
        private byte[] ObterSalt()
        {
            // Retorna sempre o mesmo salt usado para criptografar a chave.
            string saltString = "ExemploDeSalt12345";
            return Encoding.UTF8.GetBytes(saltString);
        }


        private void tsbSair_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Puts the status icon back to the neutral circle image that the designer sets at start-up
        /// and clears the status text.
        /// </summary>
        private void tsbClearUpload_Click(object sender, EventArgs e)
        {
            tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("");
            tsbImgStatusConexao.Image = global::LANLENOR.Properties.Resources.icons8_circulo_25;
        }
        /// <summary>
        /// Replaces each lowercase character with its uppercase form as it is typed, so the text
        /// box receives only uppercase letters.
        /// </summary>
        private void txt_Descricao_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsLower(e.KeyChar))
            {
                // Converte o caractere para maiúsculo
                e.KeyChar = char.ToUpper(e.KeyChar);

            }
        }
        /// <summary>
        /// The first TestConnection call runs on the UI thread and decides which branch runs. Each
        /// branch then runs the test again on a background thread while the bar shows a marquee,
        /// using the connection values held in the locals. The bar is filled to its maximum only
        /// when the second result matches the first: connected in the success branch, not connected
        /// in the failure branch.
        /// </summary>
        private async void tsbTestarConexao_Click(object sender, EventArgs e)
        {
            // Captura os valores dos campos de entrada
            string serverTest = "";
            int portTest = 0;
            string databaseTest = "";
            string userTest = "";
            string passwordTest = "";

            // Teste de conexão usando os valores da base de dados inserida
            bool connectionSuccessful = TestConnection(serverTest, portTest, databaseTest, userTest, passwordTest);

            if (connectionSuccessful)
            {
                tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("");
                tsbImgStatusConexao.Image = global::LANLENOR.Properties.Resources.icons8_de_acuerdo_25;


                // Configura a barra de progresso para modo Marquee
                toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
                toolStripProgressBar1.MarqueeAnimationSpeed = 30; // Ajusta a velocidade da animação

                bool isConnected = false;
                // Task.Run keeps the window responsive during the connection attempt. The await
                // resumes on the UI thread, so the progress bar can be changed directly
                // afterwards.
                await Task.Run(() =>
                {
                    isConnected = TestConnection(serverTest, portTest, databaseTest, userTest, passwordTest);
                });

                // Para a animação Marquee e preenche a barra de progresso para 100%
                toolStripProgressBar1.Style = ProgressBarStyle.Blocks;
                toolStripProgressBar1.MarqueeAnimationSpeed = 0;
                if (isConnected)
                {
                    toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                }


                // Fechando a conexão no thread principal
                using (var con = new NpgsqlConnection(string.Format("server={0};port={1};database={2};uid={3};pwd={4};", serverTest, portTest, databaseTest, userTest, passwordTest)))
                {
                    con.Close();
                }

                serverTest = "";
                portTest = 0;
                databaseTest = "";
                userTest = "";
                passwordTest = "";

                System.Windows.Forms.MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), LANLENOR.Class.LanguageManager.T("mb_4059b0251f"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else
            {
                tslStatusConexao.Text = LANLENOR.Class.LanguageManager.T("");
                tsbImgStatusConexao.Image = global::LANLENOR.Properties.Resources.icons8_cancelar_25;

                // Configura a barra de progresso para modo Marquee
                toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
                toolStripProgressBar1.MarqueeAnimationSpeed = 30; // Ajusta a velocidade da animação

                bool isConnected = false;
                await Task.Run(() =>
                {
                    isConnected = TestConnection(serverTest, portTest, databaseTest, userTest, passwordTest);
                });

                // Para a animação Marquee e preenche a barra de progresso para 100%
                toolStripProgressBar1.Style = ProgressBarStyle.Blocks;
                toolStripProgressBar1.MarqueeAnimationSpeed = 0;
                if (!isConnected)
                {
                    toolStripProgressBar1.Value = toolStripProgressBar1.Maximum;
                }


                // Fechando a conexão no thread principal
                using (var con = new NpgsqlConnection(string.Format("server={0};port={1};database={2};uid={3};pwd={4};", serverTest, portTest, databaseTest, userTest, passwordTest)))
                {
                    con.Close();
                }

                serverTest = "";
                portTest = 0;
                databaseTest = "";
                userTest = "";
                passwordTest = "";
                System.Windows.Forms.MessageBox.Show(LANLENOR.Class.LanguageManager.T(""), LANLENOR.Class.LanguageManager.T("mb_4059b0251f"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds the connection string by position, for example
        /// "server=S;port=P;database=D;uid=U;pwd=W;". It returns true only if Open succeeds, and
        /// false on any exception. The using block disposes the connection in both cases, so
        /// nothing stays open after the call.
        /// </summary>
        public bool TestConnection(string serverTest, int portTest, string databaseTest, string userTest, string passwordTest)
        {
            using (var con = new NpgsqlConnection(string.Format("server={0};port={1};database={2};uid={3};pwd={4};", serverTest, portTest, databaseTest, userTest, passwordTest)))
            {
                try
                {
                    con.Open();
                    return true;
                }
                catch (Exception)
                {
                    con.Close();
                    return false;
                }
            }
        }
        /// <summary>
        /// Order: clear and recreate the fixed folder, stream the zip to disk with progress,
        /// extract it into the same folder, then start setup.exe without waiting. Every exception
        /// is shown through ErroHelper.Mostrar and swallowed, so the awaiting caller continues and
        /// exits the application whether or not the update succeeded.
        /// </summary>
        private async Task InstalarAtualizacaoAsync(ToolStripProgressBar toolStripProgressBar)
        {
            // Definição dos caminhos
            string pastaDestino = @"C:\Downloads\install-lanlenor";
            string caminhoDoZip = Path.Combine(pastaDestino, "lanlenor.zip"); // Caminho para salvar o arquivo zip
            string caminhoDaAtualizacao = Path.Combine(pastaDestino, "setup.exe");
            string urlDownload = "https://downloads.example/download/software/lanlenor.zip";

            try
            {
                // Verifica e cria o diretório de destino, se necessário
                if (Directory.Exists(pastaDestino))
                {
                    // The folder must be empty, because the two-argument
                    // ZipFile.ExtractToDirectory throws an IOException if a file it would write
                    // already exists.
                    Directory.Delete(pastaDestino, true);  // Padrão: `false`, Para excluir recursivamente, passe `true`.
                }
                // After the delete above, this condition is always true, so the folder is always
                // recreated empty.
                if (!Directory.Exists(pastaDestino))
                {
                    Directory.CreateDirectory(pastaDestino);
                }
                // Cria a solicitação de download
                using (var httpClient = new HttpClient())
                using (HttpResponseMessage response = await httpClient.GetAsync(urlDownload, HttpCompletionOption.ResponseHeadersRead))
                {
                    // Any 2xx status passes; other statuses throw HttpRequestException. That
                    // exception is not a WebException, so it reaches the second catch.
                    response.EnsureSuccessStatusCode();  // Garante que o status da requisição seja 200 OK
                    // When the server sends no Content-Length, this is 0, and the loop below skips
                    // progress updates instead of dividing by zero.
                    long totalBytes = response.Content.Headers.ContentLength.GetValueOrDefault();  // Pega o tamanho total do arquivo

                    using (Stream stream = await response.Content.ReadAsStreamAsync())
                    {
                        using (FileStream fileStream = new FileStream(caminhoDoZip, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            var totalRead = 0L;
                            var buffer = new byte[81920]; // 80 KB
                            var isMoreToRead = true;

                            do
                            {
                                var read = await stream.ReadAsync(buffer, 0, buffer.Length);
                                if (read == 0)
                                {
                                    isMoreToRead = false;
                                }
                                else
                                {
                                    await fileStream.WriteAsync(buffer, 0, read);
                                    totalRead += read;
                                    if (totalBytes > 0)
                                    {
                                        // The multiplication is done in long to avoid overflow.
                                        // Example: with 40,960,000 bytes in total and 10,240,000
                                        // read, 1,024,000,000 / 40,960,000 = 25 percent.
                                        var progress = (int)((totalRead * 100) / totalBytes);

                                        // BeginInvoke queues the update on the UI thread without
                                        // waiting for it. The value is captured per iteration
                                        // because progress is declared inside the loop.
                                        this.BeginInvoke((MethodInvoker)(() => { toolStripProgressBar.Value = progress; }));
                                    }
                                }
                            } while (isMoreToRead);
                        }
                    }
                }

                // Descompacta o arquivo ZIP baixado
                System.IO.Compression.ZipFile.ExtractToDirectory(caminhoDoZip, pastaDestino);

                // Verifica se o arquivo de instalação foi extraído corretamente e o executa
                if (File.Exists(caminhoDaAtualizacao))
                {
                    Console.WriteLine("Arquivo de atualização encontrado. Iniciando a instalação...");
                    Process process = Process.Start(caminhoDaAtualizacao);
                    // Não aguarda o instalador: ao retornar, tsbAtualizarSoftware_Click fecha o programa e libera os arquivos que ele substitui
                    Console.WriteLine($"Instalador iniciado (processo {process.Id}); o programa será fechado para a instalação.");
                }
                else
                {
                    Console.WriteLine("Arquivo de atualização não encontrado no caminho: " + caminhoDaAtualizacao);
                }
            }
            catch (WebException ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro na solicitação de rede");
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro ao tentar executar o atualizador");
            }
        }
        /// <summary>
        /// Follows the same steps as InstalarAtualizacaoAsync, but it always divides by the content
        /// length. With no Content-Length, dividing a long by zero raises DivideByZeroException,
        /// which the catch reports. It also waits for the installer to exit before completing.
        /// </summary>
        private async Task InstalarAtualizacaoAsync__ok(ToolStripProgressBar toolStripProgressBar)
        {
            // Definição dos caminhos
            string pastaDestino = @"C:\Downloads\install-lanlenor";
            string caminhoDoZip = Path.Combine(pastaDestino, "lanlenor.zip"); // Caminho para salvar o arquivo zip
            string caminhoDaAtualizacao = Path.Combine(pastaDestino, "setup.exe");
            string urlDownload = "https://downloads.example/download/software/lanlenor.zip";

            try
            {
                // Verifica e cria o diretório de destino, se necessário
                if (Directory.Exists(pastaDestino))
                    Directory.Delete(pastaDestino, true);  // Excluir recursivamente
                if (!Directory.Exists(pastaDestino))
                    Directory.CreateDirectory(pastaDestino);

                // Configura o cliente de download
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(urlDownload, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    long tamanhoTotal = response.Content.Headers.ContentLength.GetValueOrDefault();

                    using (var streamToReadFrom = await response.Content.ReadAsStreamAsync())
                    using (var streamToWriteTo = new FileStream(caminhoDoZip, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        var buffer = new byte[81920];
                        long totalRead = 0;
                        int read;

                        while ((read = await streamToReadFrom.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await streamToWriteTo.WriteAsync(buffer, 0, read);
                            totalRead += read;
                            int progresso = (int)((totalRead * 100) / tamanhoTotal);
                            // Atualiza a barra de progresso na thread principal
                            this.BeginInvoke(new MethodInvoker(() =>
                            {
                                toolStripProgressBar.Value = progresso;
                            }));
                        }
                    }
                }

                // Descompacta o arquivo ZIP baixado
                System.IO.Compression.ZipFile.ExtractToDirectory(caminhoDoZip, pastaDestino);

                // Verifica se o arquivo de instalação foi extraído corretamente e o executa
                if (File.Exists(caminhoDaAtualizacao))
                {
                    Console.WriteLine("Arquivo de atualização encontrado. Iniciando a instalação...");
                    Process process = Process.Start(caminhoDaAtualizacao);
                    // WaitForExit is synchronous, so the method does not complete until the
                    // installer process ends.
                    process.WaitForExit();  // Aguarda o término da execução do instalador
                    Console.WriteLine($"Instalador finalizado com código de saída: {process.ExitCode}");
                }
                else
                {
                    Console.WriteLine("Arquivo de atualização não encontrado no caminho: " + caminhoDaAtualizacao);
                }
            }
            catch (Exception ex)
            {
                Class.ErroHelper.Mostrar(ex, "Erro");
            }
        }
        /// <summary>
        /// Runs the whole sequence on a thread-pool thread. It uses WebClient, whose
        /// DownloadProgressChanged event supplies the percentage directly. It waits for the
        /// installer to exit and then removes the downloaded and extracted files in every outcome.
        /// </summary>
        private async Task InstalarAtualizacaoAsync________(ToolStripProgressBar toolStripProgressBar)
        {
            await Task.Run(async () =>
            {
                // Definição dos caminhos
                string pastaDestino = @"C:\Downloads\install-lanlenor";
                string caminhoDoZip = Path.Combine(pastaDestino, "lanlenor.zip"); // Caminho para salvar o arquivo zip
                string caminhoDaAtualizacao = Path.Combine(pastaDestino, "setup.exe");
                string urlDownload = "https://downloads.example/download/software/lanlenor.zip";

                try
                {
                    // Verifica se o diretório existe, senão, cria
                    if (Directory.Exists(pastaDestino))
                        Directory.Delete(pastaDestino, true);  // Excluir recursivamente
                    if (!Directory.Exists(pastaDestino))
                        Directory.CreateDirectory(pastaDestino);

                    // Faz o download do arquivo de atualização
                    using (WebClient clienteWeb = new WebClient())
                    {
                        // On a thread-pool thread there is no UI synchronization context, so the
                        // handler must post the update through BeginInvoke to reach the progress
                        // bar.
                        clienteWeb.DownloadProgressChanged += (sender, e) =>
                        {
                            this.BeginInvoke(new MethodInvoker(() => {
                                toolStripProgressBar.Value = e.ProgressPercentage;
                            }));
                        };

                        await clienteWeb.DownloadFileTaskAsync(new Uri(urlDownload), caminhoDoZip);
                    }

                    // Descompacta o arquivo ZIP baixado
                    System.IO.Compression.ZipFile.ExtractToDirectory(caminhoDoZip, pastaDestino);

                    // Verifica se o arquivo de instalação foi extraído corretamente e o executa
                    if (File.Exists(caminhoDaAtualizacao))
                    {
                        // Inicia o processo de atualização/instalação e aguarda a sua conclusão
                        System.Diagnostics.Process.Start(caminhoDaAtualizacao).WaitForExit();
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Class.LanguageManager.T("frmAtualizaSoftware_arquivo_nao_encontrado_fmt"), caminhoDaAtualizacao), Class.LanguageManager.T(""), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (WebException ex)
                {
                    Class.ErroHelper.Mostrar(ex, "Erro na solicitação de rede");
                }
                catch (Exception ex)
                {
                    Class.ErroHelper.Mostrar(ex, "Erro ao tentar executar o atualizador");
                }
                finally
                {
                    // The finally block runs after the installer exits or after an error was
                    // shown. Deleting the folder recursively also removes anything the zip delete
                    // left behind.
                    if (File.Exists(caminhoDoZip)) File.Delete(caminhoDoZip);
                    if (Directory.Exists(pastaDestino)) Directory.Delete(pastaDestino, true);
                }
            });
        }
        /// <summary>
        /// Same download, extract and install sequence, with no progress reporting. It waits for
        /// the installer, and errors go only to the console.
        /// </summary>
        private async Task InstalarAtualizacaoAsync_ok()
        {
            await Task.Run(async () =>
            {
                // Definição dos caminhos
                string pastaDestino = @"C:\Downloads\install-lanlenor";
                string caminhoDoZip = Path.Combine(pastaDestino, "lanlenor.zip"); // Caminho para salvar o arquivo zip
                string caminhoDaAtualizacao = Path.Combine(pastaDestino, "setup.exe");
                string urlDownload = "https://downloads.example/download/software/lanlenor.zip";

                try
                {
                    // Verifica se o diretório existe, senão, cria
                    if (Directory.Exists(pastaDestino))
                        Directory.Delete(pastaDestino, true);  // Excluir recursivamente

                    if (!Directory.Exists(pastaDestino))
                        Directory.CreateDirectory(pastaDestino);

                    // Faz o download do arquivo de atualização
                    using (WebClient clienteWeb = new WebClient())
                    {
                        await clienteWeb.DownloadFileTaskAsync(new Uri(urlDownload), caminhoDoZip);
                    }

                    // Descompacta o arquivo ZIP baixado
                    System.IO.Compression.ZipFile.ExtractToDirectory(caminhoDoZip, pastaDestino);

                    // Verifica se o arquivo de instalação foi extraído corretamente e o executa
                    if (File.Exists(caminhoDaAtualizacao))
                    {
                        Console.WriteLine("Arquivo de atualização encontrado. Iniciando a instalação...");
                        Process process = Process.Start(caminhoDaAtualizacao);
                        process.WaitForExit();  // Aguarda o término da execução do instalador
                        Console.WriteLine($"Instalador finalizado com código de saída: {process.ExitCode}");
                    }
                    else
                    {
                        Console.WriteLine("Arquivo de atualização não encontrado no caminho: " + caminhoDaAtualizacao);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Erro ao tentar executar o atualizador: " + ex.Message);
                }
            });
        }


        /// <summary>
        /// Runs before AplicarIdioma, because OnLoad calls the base first. The version comes from
        /// generalClass and the description from a global value filled elsewhere.
        /// </summary>
        private void frmAtualizaSoftware_Load(object sender, EventArgs e)
        {
            lblVersaoSoftware.Text = LANLENOR.Class.generalClass.getAtualVersaoDisponivel();
            this.txtDescricaoAtualizacao.Text = gv.GlobalVariables.g_scg_descricao_atualizacao;
        }
        /// <summary>
        /// The confirmation defaults to No. The bar is reset to the range 0 to 100 that the
        /// download loop reports in. The button is disabled so a second click cannot start another
        /// download into the same folder. Application.Exit runs after the await whatever the
        /// outcome, because InstalarAtualizacaoAsync catches its own errors.
        /// </summary>
        private async void tsbAtualizarSoftware_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(LANLENOR.Class.LanguageManager.T("mb_4de796039a"), LANLENOR.Class.LanguageManager.T(""), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {
                toolStripProgressBar1.Maximum = 100;
                toolStripProgressBar1.Value = 0;
                this.tsbAtualizarSoftware.Enabled = false;
                await InstalarAtualizacaoAsync(toolStripProgressBar1);

                Application.Exit();
            }

        }
        /// <summary>
        /// Shows the folder that contains the running assembly, taken from the directory part of
        /// its location.
        /// </summary>
        private void aux_1_Click(object sender, EventArgs e)
        {
            string diretorioInstalacao = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            MessageBox.Show("diretorioInstalacao: " + diretorioInstalacao);
        }

        /// <summary>
        /// The container is disposed only when disposing is true, meaning a call from Dispose
        /// rather than from a finalizer; base.Dispose then releases the form itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAtualizaSoftware));
            this.pnl_toolStrip = new System.Windows.Forms.Panel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbSair = new System.Windows.Forms.ToolStripButton();
            this.tsbInstalAtualizaSoftware = new System.Windows.Forms.ToolStripButton();
            this.tsbGuardar = new System.Windows.Forms.ToolStripButton();
            this.tsbAdicinar = new System.Windows.Forms.ToolStripButton();
            this.tsbAlterar = new System.Windows.Forms.ToolStripButton();
            this.tsbExcluir = new System.Windows.Forms.ToolStripButton();
            this.tsbConectar = new System.Windows.Forms.ToolStripButton();
            this.tsbTestarConexao = new System.Windows.Forms.ToolStripButton();
            this.tsbSendUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbClearUpload = new System.Windows.Forms.ToolStripButton();
            this.tsbImgStatusConexao = new System.Windows.Forms.ToolStripButton();
            this.tslStatusConexao = new System.Windows.Forms.ToolStripLabel();
            this.tsbAtualizarSoftware = new System.Windows.Forms.ToolStripButton();
            this.aux_1 = new System.Windows.Forms.ToolStripButton();
            this.pnl_edt = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txtDescricaoAtualizacao = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblVersaoSoftware = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lbl_buscar = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pnl_toolStrip.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.pnl_edt.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_toolStrip
            // 
            this.pnl_toolStrip.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.pnl_toolStrip, "pnl_toolStrip");
            this.pnl_toolStrip.Controls.Add(this.toolStrip1);
            this.pnl_toolStrip.Name = "pnl_toolStrip";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1,
            this.toolStripLabel,
            this.toolStripSeparator1,
            this.tsbSair,
            this.tsbInstalAtualizaSoftware,
            this.tsbGuardar,
            this.tsbAdicinar,
            this.tsbAlterar,
            this.tsbExcluir,
            this.tsbConectar,
            this.tsbTestarConexao,
            this.tsbSendUpload,
            this.tsbClearUpload,
            this.tsbImgStatusConexao,
            this.tslStatusConexao,
            this.tsbAtualizarSoftware,
            this.aux_1});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            resources.ApplyResources(this.toolStripProgressBar1, "toolStripProgressBar1");
            // 
            // toolStripLabel
            // 
            this.toolStripLabel.Name = "toolStripLabel";
            resources.ApplyResources(this.toolStripLabel, "toolStripLabel");
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // tsbSair
            // 
            this.tsbSair.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSair.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSair.Image = global::LANLENOR.Properties.Resources.Sair_cancelar;
            resources.ApplyResources(this.tsbSair, "tsbSair");
            this.tsbSair.Name = "tsbSair";
            this.tsbSair.Click += new System.EventHandler(this.tsbSair_Click);
            // 
            // tsbInstalAtualizaSoftware
            // 
            this.tsbInstalAtualizaSoftware.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbInstalAtualizaSoftware.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbInstalAtualizaSoftware.Image = global::LANLENOR.Properties.Resources.salvar_enviar;
            resources.ApplyResources(this.tsbInstalAtualizaSoftware, "tsbInstalAtualizaSoftware");
            this.tsbInstalAtualizaSoftware.Name = "tsbInstalAtualizaSoftware";
            // 
            // tsbGuardar
            // 
            this.tsbGuardar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbGuardar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbGuardar.Image = global::LANLENOR.Properties.Resources.salvar;
            resources.ApplyResources(this.tsbGuardar, "tsbGuardar");
            this.tsbGuardar.Name = "tsbGuardar";
            // 
            // tsbAdicinar
            // 
            this.tsbAdicinar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAdicinar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAdicinar.Image = global::LANLENOR.Properties.Resources.agregar;
            resources.ApplyResources(this.tsbAdicinar, "tsbAdicinar");
            this.tsbAdicinar.Name = "tsbAdicinar";
            // 
            // tsbAlterar
            // 
            this.tsbAlterar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAlterar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAlterar.Image = global::LANLENOR.Properties.Resources.alterar;
            resources.ApplyResources(this.tsbAlterar, "tsbAlterar");
            this.tsbAlterar.Name = "tsbAlterar";
            // 
            // tsbExcluir
            // 
            this.tsbExcluir.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbExcluir.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbExcluir.Image = global::LANLENOR.Properties.Resources.deletar;
            resources.ApplyResources(this.tsbExcluir, "tsbExcluir");
            this.tsbExcluir.Name = "tsbExcluir";
            // 
            // tsbConectar
            // 
            this.tsbConectar.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbConectar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbConectar.Image = global::LANLENOR.Properties.Resources.conexao1;
            resources.ApplyResources(this.tsbConectar, "tsbConectar");
            this.tsbConectar.Name = "tsbConectar";
            // 
            // tsbTestarConexao
            // 
            this.tsbTestarConexao.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbTestarConexao.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbTestarConexao.Image = global::LANLENOR.Properties.Resources.testar1;
            resources.ApplyResources(this.tsbTestarConexao, "tsbTestarConexao");
            this.tsbTestarConexao.Name = "tsbTestarConexao";
            this.tsbTestarConexao.Click += new System.EventHandler(this.tsbTestarConexao_Click);
            // 
            // tsbSendUpload
            // 
            this.tsbSendUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbSendUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSendUpload.Image = global::LANLENOR.Properties.Resources.send_upload;
            resources.ApplyResources(this.tsbSendUpload, "tsbSendUpload");
            this.tsbSendUpload.Name = "tsbSendUpload";
            // 
            // tsbClearUpload
            // 
            this.tsbClearUpload.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbClearUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbClearUpload.Image = global::LANLENOR.Properties.Resources.clear_upload;
            resources.ApplyResources(this.tsbClearUpload, "tsbClearUpload");
            this.tsbClearUpload.Name = "tsbClearUpload";
            this.tsbClearUpload.Click += new System.EventHandler(this.tsbClearUpload_Click);
            // 
            // tsbImgStatusConexao
            // 
            this.tsbImgStatusConexao.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbImgStatusConexao.Image = global::LANLENOR.Properties.Resources.icons8_circulo_25;
            resources.ApplyResources(this.tsbImgStatusConexao, "tsbImgStatusConexao");
            this.tsbImgStatusConexao.Name = "tsbImgStatusConexao";
            // 
            // tslStatusConexao
            // 
            this.tslStatusConexao.Name = "tslStatusConexao";
            resources.ApplyResources(this.tslStatusConexao, "tslStatusConexao");
            // 
            // tsbAtualizarSoftware
            // 
            this.tsbAtualizarSoftware.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbAtualizarSoftware.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAtualizarSoftware.Image = global::LANLENOR.Properties.Resources.icons8_instalador_de_software_50;
            resources.ApplyResources(this.tsbAtualizarSoftware, "tsbAtualizarSoftware");
            this.tsbAtualizarSoftware.Name = "tsbAtualizarSoftware";
            this.tsbAtualizarSoftware.Click += new System.EventHandler(this.tsbAtualizarSoftware_Click);
            // 
            // aux_1
            // 
            this.aux_1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.aux_1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.aux_1.Image = global::LANLENOR.Properties.Resources.b1;
            resources.ApplyResources(this.aux_1, "aux_1");
            this.aux_1.Name = "aux_1";
            this.aux_1.Click += new System.EventHandler(this.aux_1_Click);
            // 
            // pnl_edt
            // 
            this.pnl_edt.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.pnl_edt, "pnl_edt");
            this.pnl_edt.Controls.Add(this.tabControl1);
            this.pnl_edt.Name = "pnl_edt";
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Controls.Add(this.txtDescricaoAtualizacao);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.lblVersaoSoftware);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // txtDescricaoAtualizacao
            // 
            resources.ApplyResources(this.txtDescricaoAtualizacao, "txtDescricaoAtualizacao");
            this.txtDescricaoAtualizacao.Name = "txtDescricaoAtualizacao";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lblVersaoSoftware
            // 
            resources.ApplyResources(this.lblVersaoSoftware, "lblVersaoSoftware");
            this.lblVersaoSoftware.Name = "lblVersaoSoftware";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbl_buscar
            // 
            resources.ApplyResources(this.lbl_buscar, "lbl_buscar");
            this.lbl_buscar.Name = "lbl_buscar";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.lbl_buscar);
            this.panel1.Name = "panel1";
            // 
            // frmAtualizaSoftware
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.pnl_toolStrip);
            this.Controls.Add(this.pnl_edt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "frmAtualizaSoftware";
            this.Opacity = 0.95D;
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.frmAtualizaSoftware_Load);
            this.pnl_toolStrip.ResumeLayout(false);
            this.pnl_toolStrip.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnl_edt.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Carries three cell values as strings for rowSelected subscribers; whoever raises
        /// OnClientSelected fills them.
        /// </summary>
        public class ClientSelectedEventArgs : EventArgs
        {
            public ClientSelectedEventArgs() { }
            public string dgvCell_0 { get; set; }
            public string dgvCell_1 { get; set; }
            public string dgvCell_2 { get; set; }
        }
        public delegate void ClientSelectedEventHandler(object sender, ClientSelectedEventArgs e);
        /// <summary>
        /// A public static field, so the value 20 is shared by every instance and can be changed
        /// from anywhere.
        /// </summary>
        public static int ROW_HEIGTH = 20;


    }
}
