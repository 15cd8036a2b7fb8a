/*
 * Builds a product entry form. The user picks a client from a modal client form, fills one or more
 * blocks of product fields and queues files for FTP upload. The upload buttons only fill the
 * `_inputParameters` queue, and the send button drains it, starting one background upload per
 * queued file. Extra field blocks are built at run time by copying the layout of the designer's
 * `gb_info_produto`. `groupBoxes` and `groupBoxCount` must stay in step with those blocks, and
 * each control inside a block is named with the block's number as a suffix. The save handler later
 * rebuilds those names to find the text boxes again.
 */
using LANLENOR.Class;
using LANLENOR.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace LANLENOR.Visual
{
    public partial class frmProduto : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Translates the form's texts. Any exception is logged through `ErroHelper` and swallowed,
        /// so the form still opens with whatever texts the designer set.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                ErroHelper.Registrar(ex, "frmProduto.AplicarIdioma");
            }
        }

        /// <summary>
        /// Reads each key from `LanguageManager` as `frmProduto_&lt;control&gt;_Text`. It touches
        /// only the designer's controls. Blocks made by `DuplicateGroupBox` keep the fixed Spanish
        /// texts given there.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            gb_info_produto.Text = LanguageManager.T("frmProduto_gb_info_produto_Text");
            label1.Text = LanguageManager.T("frmProduto_label1_Text");
            lbl_arquivo_mb.Text = LanguageManager.T("");
            lbl_name_file.Text = LanguageManager.T("frmProduto_lbl_name_file_Text");
            lbl_full_path.Text = LanguageManager.T("frmProduto_lbl_full_path_Text");
            btnUpload_1.Text = LanguageManager.T("frmProduto_btnUpload_1_Text");
            lbl_cantidad.Text = LanguageManager.T("frmProduto_lbl_cantidad_Text");
            lbl_rev_ref_cod_interna.Text = LanguageManager.T("frmProduto_lbl_rev_ref_cod_interna_Text");
            lbl_ref_cod_interno.Text = LanguageManager.T("frmProduto_lbl_ref_cod_interno_Text");
            lbl_rev_ref_cliente.Text = LanguageManager.T("frmProduto_lbl_rev_ref_cliente_Text");
            lbl_ref_cod_cliente.Text = LanguageManager.T("frmProduto_lbl_ref_cod_cliente_Text");
            lbl_mat_norma_cliente.Text = LanguageManager.T("frmProduto_lbl_mat_norma_cliente_Text");
            lbl_material_interno.Text = LanguageManager.T("frmProduto_lbl_material_interno_Text");
            lbl_peso_produto.Text = LanguageManager.T("frmProduto_lbl_peso_produto_Text");
            lbl_familia_produto.Text = LanguageManager.T("frmProduto_lbl_familia_produto_Text");
            btnDelete.Text = LanguageManager.T("frmProduto_btnDelete_Text");
            lbl_descricao_produto.Text = LanguageManager.T("frmProduto_lbl_descricao_produto_Text");
            groupBox200000.Text = LanguageManager.T("frmProduto_groupBox200000_Text");
            lblIdentificadorCliente.Text = LanguageManager.T("frmProduto_lblIdentificadorCliente_Text");
            label11.Text = LanguageManager.T("frmProduto_label11_Text");
            Text = LanguageManager.T("frmProduto_Form_Text");
        }

        /// <summary>
        /// `base.OnLoad` raises the `Load` event first, so `frmProduto_Load` runs before the
        /// translated texts are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }


        /// <summary>
        /// Starts one asynchronous FTP upload for a single queued file. Each call makes its own
        /// worker, so a loop of calls runs the uploads side by side, and all of them write to the
        /// same progress bar and labels.
        /// </summary>
        private void UploadFile(FtpSetting inputParameter)
        {
            using (BackgroundWorker uploadWorker = new BackgroundWorker())
            {
                uploadWorker.WorkerReportsProgress = true;
                uploadWorker.WorkerSupportsCancellation = true;

                // Runs on a worker thread. It reads the captured `inputParameter` and streams the
                // file to `server/fileName`. Any exception thrown here, for example by
                // `GetRequestStream` or `OpenRead`, reaches `RunWorkerCompleted` as `e.Error`.
                uploadWorker.DoWork += (sender, e) =>
                {
                    string fileName = inputParameter.FileName;
                    string fullName = inputParameter.FullName;
                    string username = inputParameter.Username;
                    string password = inputParameter.Password;
                    string server = inputParameter.Server;

                    // Crie o pedido para enviar o arquivo para o servidor FTP.
                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri($"{server}/{fileName}"));
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(username, password);
                    // Uses active mode, where the server opens the data connection back to this
                    // machine.
                    request.UsePassive = false;

                    // Obtenha o stream de upload para o arquivo.
                    Stream uploadStream = request.GetRequestStream();

                    // Abra o arquivo para leitura.
                    FileStream fileStream = File.OpenRead(fullName);

                    // Leia o arquivo em partes e envie-o para o servidor FTP.
                    byte[] buffer = new byte[1024];
                    // Despite its name, `totalBytesRead` holds the file length and is the divisor
                    // for the percentage.
                    double totalBytesRead = fileStream.Length;
                    int bytesRead = 0;
                    double currentBytesRead = 0.0f;
                    do
                    {
                        // The loop stops when `Read` returns 0 at the end of the file. That last
                        // pass writes nothing and reports 100 again.
                        if (!uploadWorker.CancellationPending)
                        {
                            bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                            uploadStream.Write(buffer, 0, bytesRead);
                            currentBytesRead += bytesRead;
                            // For example, a 4096-byte file gives 1024/4096*100 = 25 after the
                            // first chunk and 100 after the fourth. An empty file reports 100
                            // straight away, which avoids dividing by zero.
                            double progress = totalBytesRead > 0 ? (currentBytesRead / totalBytesRead * 100.0) : 100.0;
                            uploadWorker.ReportProgress((int)progress);
                        }

                    } while (bytesRead != 0);

                    fileStream.Close();
                    uploadStream.Close();
                };

                // `BackgroundWorker` raises this on the thread that called `RunWorkerAsync`, so
                // the handler can update the controls directly. The percentage must stay within
                // the bars' range.
                uploadWorker.ProgressChanged += (sender, e) =>
                {
                    // Atualizar barra de progresso
                    lbl_Status.Text = $"Uploaded {e.ProgressPercentage} %";
                    toolStripLabel.Text = $"Uploaded {e.ProgressPercentage} %";
                    progressBar.Value = e.ProgressPercentage;
                    toolStripProgressBar.Value = e.ProgressPercentage;
                    progressBar.Update();
                };

                // Shows either a success text or the message of the exception thrown in `DoWork`.
                uploadWorker.RunWorkerCompleted += (sender, e) =>
                {
                    // Exibir mensagem de conclusão, ou a falha do envio
                    lbl_Status.Text = e.Error == null ? "Upload complete!" : "Upload failed: " + e.Error.Message;
                };

                // Iniciar o worker para realizar o upload
                uploadWorker.RunWorkerAsync(inputParameter);
            }
        }

        /// <summary>
        /// Holds the queue of files waiting to be sent. `btnUpload_1_Click` appends to it, the send
        /// handlers drain it and `toolStrip_btn_clear_upload_Click` empties it.
        /// </summary>
        List<FtpSetting> _inputParameters = new List<FtpSetting>();

        /// <summary>
        /// `DuplicateGroupBox` reads the last entry of `groupBoxes`, so the list must start with
        /// the designer box, and the count starts at 1 to match it.
        /// </summary>
        public frmProduto()
        {
            InitializeComponent();
            groupBoxCount = 1;
            groupBoxes = new List<GroupBox> { gb_info_produto };
            // Disables the designer block's delete button. Only the delete buttons built in
            // `DuplicateGroupBox` are wired to `DeleteGroupBox`.
            btnDelete.Enabled = false;
        }

        /// <summary>
        /// Shared by the designer's Upload button and every duplicated one. It shows the first
        /// selected file in the block that owns the button, and it queues every selected file for
        /// FTP.
        /// </summary>
        private void btnUpload_1_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFile = new OpenFileDialog()
            {
                Multiselect = true,
                ValidateNames = true,
                Filter = "All files|*.*",
            })
            {
                if (openFile.ShowDialog() == DialogResult.OK)
                {
                    // A duplicated button carries its block's path, name and size boxes in `Tag`,
                    // in that order. The designer's button has no `Tag`, so it is handled by name
                    // below.
                    var _btn = (sender as Button);
                    var _targetInfoFiles = (_btn.Tag as List<TextBox>);
                    FileInfo fileInfo = new FileInfo(openFile.FileName);
                    // Converts bytes to megabytes, rounded to two places. For example, 5,242,880
                    // bytes / 1,048,576 = 5.
                    double fileSize = Math.Round(fileInfo.Length / (1024.0 * 1024.0), 2);

                    // Define as seguintes propriedades para mostrar o painel, arquivo, tamanho e caminho

                    if (_btn.Name == "btnUpload_1")
                    {
                        txtfullName.Text = openFile.FileName;
                        txt_nome_arquivo.Text = Path.GetFileName(openFile.FileName);
                        txt_tam_arquivo.Text = fileSize.ToString();
                    }
                    else
                    {
                        // The order here matches the `Tag` list built in `DuplicateGroupBox`: full
                        // path, file name, size.
                        string[] fileinfo = new string[] { openFile.FileName, Path.GetFileName(openFile.FileName), fileSize.ToString() };

                        int i = 0;
                        foreach (var item in _targetInfoFiles)
                        {
                            item.Text = fileinfo[i];
                            i++;
                        }
                    }

                    // Organizar os parametros recebidos 
                    foreach (var file in openFile.FileNames)
                    {
                        FileInfo fInfo = new FileInfo(file);
                        // Server, user and password are read from the `appSettings` keys
                        // `FtpServer`, `FtpUser` and `FtpPassword` for each file. `FileName`
                        // becomes the remote name under the server path.
                        FtpSetting _inputparameter = new FtpSetting() { Username = System.Configuration.ConfigurationManager.AppSettings["FtpUser"], Password = System.Configuration.ConfigurationManager.AppSettings["FtpPassword"], Server = System.Configuration.ConfigurationManager.AppSettings["FtpServer"], FileName = fInfo.Name, FullName = fInfo.FullName };
                        _inputParameters.Add(_inputparameter);
                    }

                }
            }
        }

        /// <summary>
        /// Starts one upload per queued file, then empties the queue.
        /// </summary>
        private void btn_send_Click(object sender, EventArgs e)
        {

            // Uploadar o conteúdo que esta na parametros
            foreach (var file in _inputParameters)
            {
                UploadFile(file);
            }
            // Clearing the queue is possible at once because each `FtpSetting` is a struct already
            // handed to its own worker, so emptying the list does not touch uploads in progress.
            _inputParameters.Clear();
        }

        private void frmProduto_Load(object sender, EventArgs e)
        {

        }


        private void btnOpenFrmCliente_Click(object sender, EventArgs e)
        {

            OpenFrmCliente();
        }

        private void OpenFrmCliente()
        {
            // Opens the client list as a modal dialog with its edit panel hidden. The chosen
            // client comes back through the `ClientSelected` event, not through a return value.
            frmCliente childForm = new frmCliente();

            childForm.ChildFormOpacity = 0.9; // Set the child form opacity (0.0 - 1.0)

            childForm.PanelEditVisible = false; // Show or hide the panel_edit
            childForm.PanelToolStripVisible = true; // Show or hide the panel_toolstrip

            childForm.ClientSelected += ChildForm_ClientSelected;
            childForm.ShowDialog();
        }

        /// <summary>
        /// Copies the chosen client's name and id into the read-only client boxes.
        /// </summary>
        private void ChildForm_ClientSelected(object sender, frmCliente.ClientSelectedEventArgs e)
        {
            // Access the selected row's data and populate other fields on the parent form
            txtClientName.Text = e.ClientName;
            txtIdentificadorCliente.Text = e.ClientId;
        }


        /// <summary>
        /// Tracks how many field blocks exist, the designer block included. `DuplicateGroupBox` and
        /// `DeleteGroupBox` keep it equal to `groupBoxes.Count`, and new block names are built from
        /// it.
        /// </summary>
        private int groupBoxCount;
        private List<GroupBox> groupBoxes;

        private void btn_add_info_Click(object sender, EventArgs e)
        {

            DuplicateGroupBox();
            UpdateButtonPositions();
        }

        /// <summary>
        /// Adds one more block of product fields below the last one and registers it in
        /// `groupBoxes`. Its controls copy the positions and sizes of the designer block's
        /// controls. Those positions are relative to the block, so the copy lines up with the
        /// original.
        /// </summary>
        private void DuplicateGroupBox()
        {
            groupBoxCount += 1; // Increment the group box count

            // Calculate the Y-coordinate for the new group box
            int spacing = 10; // Adjust this value to change the space between groups
            // For example, a last block at Y 100 with height 212 and spacing 10 puts the new one
            // at Y 322.
            GroupBox lastGroupBox = groupBoxes[groupBoxes.Count - 1];
            GroupBox newGroupBox = new GroupBox
            {
                Name = "groupBox" + groupBoxCount.ToString(),
                Text = "Informacion de Cotizacion " + groupBoxCount.ToString(),
                Location = new Point(lastGroupBox.Location.X, lastGroupBox.Location.Y + lastGroupBox.Height + spacing),
                Size = gb_info_produto.Size,
            };

            var gbnew = newGroupBox;

            // Every control name ends in `groupBoxCount`, the same number that ends the block
            // name. `DeleteGroupBox` renumbers by that suffix, and the save handler rebuilds names
            // from it. The description box is named `textBox<n>`, not after its field.
            var lbl_descricao_produto = new Label { Name = "lbl_descricao_produto" + groupBoxCount, Text = "Descripcion del Producto ", Location = this.lbl_descricao_produto.Location, AutoSize = this.lbl_descricao_produto.AutoSize };
            var lbl_peso_produto = new Label { Name = "lbl_peso_produto" + groupBoxCount, Text = "Peso (kg) ", Location = this.lbl_peso_produto.Location, AutoSize = this.lbl_peso_produto.AutoSize };
            var lbl_cantidad = new Label { Name = "lbl_cantidad" + groupBoxCount, Text = "Cantidad ", Location = this.lbl_cantidad.Location, AutoSize = this.lbl_cantidad.AutoSize };
            var lbl_mat_norma_cliente = new Label { Name = "lbl_mat_norma_cliente" + groupBoxCount, Text = "Material/Norma del Cliente ", Location = this.lbl_mat_norma_cliente.Location, AutoSize = this.lbl_mat_norma_cliente.AutoSize };
            var lbl_ref_cod_cliente = new Label { Name = "lbl_ref_cod_cliente" + groupBoxCount, Text = "Referencia/Codigo del Cliente ", Location = this.lbl_ref_cod_cliente.Location, AutoSize = this.lbl_ref_cod_cliente.AutoSize };
            var lbl_rev_ref_cliente = new Label { Name = "lbl_rev_ref_cliente" + groupBoxCount, Text = "Revision de Referencia del Cliente ", Location = this.lbl_rev_ref_cliente.Location, AutoSize = this.lbl_rev_ref_cliente.AutoSize };
            var lbl_familia_produto = new Label { Name = "lbl_familia_produto" + groupBoxCount, Text = "Familia del Producto ", Location = this.lbl_familia_produto.Location, AutoSize = this.lbl_familia_produto.AutoSize };
            var lbl_material_interno = new Label { Name = "lbl_material_interno" + groupBoxCount, Text = "Material Interno ", Location = this.lbl_material_interno.Location, AutoSize = this.lbl_material_interno.AutoSize };
            var lbl_ref_cod_interno = new Label { Name = "lbl_ref_cod_interno" + groupBoxCount, Text = "Referencia/Codigo del Interno ", Location = this.lbl_ref_cod_interno.Location, AutoSize = this.lbl_ref_cod_interno.AutoSize };
            var lbl_rev_ref_cod_interna = new Label { Name = "lbl_rev_ref_interna" + groupBoxCount, Text = "Revision de Referencia Interna ", Location = this.lbl_rev_ref_cod_interna.Location, AutoSize = this.lbl_rev_ref_cod_interna.AutoSize };
            var lbl_name_file = new Label { Name = "lbl_name_file" + groupBoxCount, Text = "Nome do Arquivo ", Location = this.lbl_name_file.Location, AutoSize = this.lbl_name_file.AutoSize };
            var lbl_arquivo_mb = new Label { Name = "lbl_arquivo_mb" + groupBoxCount, Text = "Megabyte (MB) ", Location = this.lbl_arquivo_mb.Location, AutoSize = this.lbl_arquivo_mb.AutoSize };
            var txt_descricao_produto = new TextBox { Name = "textBox" + groupBoxCount, Location = this.txt_descricao_produto.Location, Size = this.txt_descricao_produto.Size, Text = "" };
            var txt_peso_produto = new TextBox { Name = "txt_peso_produto" + groupBoxCount, Location = this.txt_peso_produto.Location, Size = this.txt_peso_produto.Size, Text = "" };
            var txt_cantidad = new TextBox { Name = "txt_cantidad" + groupBoxCount, Location = this.txt_cantidad.Location, Size = this.txt_cantidad.Size, Text = "" };
            var txt_mat_norma_cliente = new TextBox { Name = "txt_mat_norma_cliente" + groupBoxCount, Location = this.txt_mat_norma_cliente.Location, Size = this.txt_mat_norma_cliente.Size, Text = "" };
            var txt_ref_cod_cliente = new TextBox { Name = "txt_ref_cod_cliente" + groupBoxCount, Location = this.txt_ref_cod_cliente.Location, Size = this.txt_ref_cod_cliente.Size, Text = "" };
            var txt_rev_ref_cliente = new TextBox { Name = "txt_rev_ref_cliente" + groupBoxCount, Location = this.txt_rev_ref_cliente.Location, Size = this.txt_rev_ref_cliente.Size, Text = "" };
            var txt_familia_produto = new TextBox { Name = "txt_familia_produto" + groupBoxCount, Location = this.txtFamiliaProduto.Location, Size = this.txtFamiliaProduto.Size, Text = "" };
            var txt_material_interno_p1m = new TextBox { Name = "txt_material_interno_p1m" + groupBoxCount, Location = this.txt_material_interno_p1m.Location, Size = this.txt_material_interno_p1m.Size, Text = "" };
            var txt_material_interno_p2m = new TextBox { Name = "txt_material_interno_p2m" + groupBoxCount, Location = this.txt_material_interno_p2m.Location, Size = this.txt_material_interno_p2m.Size, Text = "" };
            var txt_ref_cod_interno = new TextBox { Name = "txt_ref_cod_interno" + groupBoxCount, Location = this.txt_ref_cod_interno.Location, Size = this.txt_ref_cod_interno.Size, Text = "" };
            var txt_rev_ref_cod_interna = new TextBox { Name = "txt_rev_ref_cod_interna" + groupBoxCount, Location = this.txt_rev_ref_cod_interna.Location, Size = this.txt_rev_ref_cod_interna.Size, Text = "" };
            var txtfullName = new TextBox { Name = "txtfullName" + groupBoxCount, Location = this.txtfullName.Location, Size = this.txtfullName.Size, Text = "" };
            var txt_nome_arquivo = new TextBox { Name = "txt_nome_arquivo" + groupBoxCount, Location = this.txt_nome_arquivo.Location, Size = this.txt_nome_arquivo.Size, Text = "" };
            var txt_tam_arquivo = new TextBox { Name = "txt_tam_arquivo" + groupBoxCount, Location = this.txt_tam_arquivo.Location, Size = this.txt_tam_arquivo.Size, Text = "" };
            // The `Tag` lets the shared click handler know which path, name and size boxes belong
            // to this block.
            var btnUpload_1 = new Button { Name = "newbtnUpload_" + groupBoxCount, Text = "Upload", Location = this.btnUpload_1.Location, Size = this.btnUpload_1.Size };
            btnUpload_1.Click += btnUpload_1_Click;
            btnUpload_1.Tag = new List<TextBox> { txtfullName, txt_nome_arquivo, txt_tam_arquivo };
            var btnDelete = new Button { Name = "btnDelete" + groupBoxCount, Text = "Excluir", Location = this.btnDelete.Location, Size = this.btnDelete.Size };
            // The sender is this button, so its `Parent` tells `DeleteGroupBox` which block to
            // remove.
            btnDelete.Click += (sender, eventArgs) => DeleteGroupBox(sender,eventArgs);
            gbnew.Controls.Add(lbl_descricao_produto);
            gbnew.Controls.Add(lbl_peso_produto);
            gbnew.Controls.Add(lbl_cantidad);
            gbnew.Controls.Add(lbl_mat_norma_cliente);
            gbnew.Controls.Add(lbl_ref_cod_cliente);
            gbnew.Controls.Add(lbl_rev_ref_cliente);
            gbnew.Controls.Add(lbl_familia_produto);
            gbnew.Controls.Add(lbl_material_interno);
            gbnew.Controls.Add(lbl_ref_cod_interno);
            gbnew.Controls.Add(lbl_rev_ref_cod_interna);
            gbnew.Controls.Add(lbl_name_file);
            gbnew.Controls.Add(lbl_arquivo_mb);
            gbnew.Controls.Add(txt_descricao_produto);
            gbnew.Controls.Add(txt_peso_produto);
            gbnew.Controls.Add(txt_cantidad);
            gbnew.Controls.Add(txt_mat_norma_cliente);
            gbnew.Controls.Add(txt_ref_cod_cliente);
            gbnew.Controls.Add(txt_rev_ref_cliente);
            gbnew.Controls.Add(txt_familia_produto);
            gbnew.Controls.Add(txt_material_interno_p1m);
            gbnew.Controls.Add(txt_material_interno_p2m);
            gbnew.Controls.Add(txt_ref_cod_interno);
            gbnew.Controls.Add(txt_rev_ref_cod_interna);
            gbnew.Controls.Add(txtfullName);
            gbnew.Controls.Add(txt_nome_arquivo);
            gbnew.Controls.Add(txt_tam_arquivo);
            gbnew.Controls.Add(btnDelete);
            gbnew.Controls.Add(btnUpload_1);
            // The block is added to the list as well as the panel, so it can later be found for
            // deletion, renumbering and saving.
            groupBoxes.Add(gbnew);
            panel1.Controls.Add(gbnew);
            // Brings the new block in front of the other panel controls, since it may overlap
            // them.
            gbnew.BringToFront();


        }
        /// <summary>
        /// Removes the block that holds the clicked delete button, disposes it and renumbers the
        /// blocks after it. Any other sender parent is ignored.
        /// </summary>
        private void DeleteGroupBox(object sender, EventArgs e)
        {
            var groupBox = (sender as Button).Parent as GroupBox;
            if (groupBox != null)
            {
                // The index is taken before removal, so after `RemoveAt` the next block sits at
                // that index and renumbering starts there.
                int index = groupBoxes.IndexOf(groupBox);
                panel1.Controls.Remove(groupBox);
                groupBoxes.RemoveAt(index);
                groupBox.Dispose();

                // Update the positions of the remaining group boxes
                UpdateGroupBoxPositions(index);
                UpdateButtonPositions();
                // Lowering the count keeps it equal to the list length, so the next duplicate
                // takes the next unused number.
                groupBoxCount -= 1;
            }
        }
        /// <summary>
        /// Moves each block from `startIndex` onward into a fixed slot and renumbers it, together
        /// with its controls, to its list position plus one.
        /// </summary>
        private void UpdateGroupBoxPositions(int startIndex)
        {
            int spacing = 10; // Adjust this value to change the space between groups

            for (int i = startIndex; i < groupBoxes.Count; i++)
            {
                GroupBox groupBox = groupBoxes[i];
                // The slot is computed from the designer block, not from the previous block. For
                // example, index 1 gives Y = 100 + (212 + 10) * 1 = 322.
                groupBox.Location = new Point(gb_info_produto.Location.X, gb_info_produto.Location.Y + (gb_info_produto.Height + spacing) * i);

                // Update the name and text of the group box, and the suffix of its controls
                string sufixoAnterior = groupBox.Name.Replace("groupBox", "");
                // The old suffix comes from the name before it changes. For example, `groupBox3`
                // moved to index 1 gives suffix "3". The block becomes `groupBox2`, and
                // `txt_cantidad3` becomes `txt_cantidad2`. Multi-digit suffixes such as "10" are
                // cut by their full length.
                groupBox.Name = "groupBox" + (i + 1).ToString();
                foreach (Control controle in groupBox.Controls)
                    controle.Name = controle.Name.Substring(0, controle.Name.Length - sufixoAnterior.Length) + (i + 1).ToString();
                // Renamed blocks get the caption "Group Box n", not the caption set when they were
                // made.
                groupBox.Text = "Group Box " + (i + 1).ToString();

                // Update the label texts
                var label = groupBox.Controls["label" + (i + 2).ToString()] as Label;
                // This looks up a control named `label<i+2>` and, if found, moves it down to
                // `label<i+1>`.
                if (label != null)
                {
                    label.Name = "label" + (i + 1).ToString();
                    label.Text = "Label " + (i + 1).ToString();
                }
            }
        }
        /// <summary>
        /// Called after every add and delete, but its body does nothing.
        /// </summary>
        private void UpdateButtonPositions()
        {
        }


        /// <summary>
        /// Same flow as `btn_send_Click`. Each queued file gets its own background upload, and the
        /// queue is emptied right after they start.
        /// </summary>
        private void toolStrip_btn_send_upload_Click(object sender, EventArgs e)
        {
            // Uploadar o conteúdo que esta na parametros
            foreach (var file in _inputParameters)
            {
                UploadFile(file);
            }
            _inputParameters.Clear();
        }

        /// <summary>
        /// Adds a new field block below the last one.
        /// </summary>
        private void toolStrip_btn_add_info_Click(object sender, EventArgs e)
        {
            DuplicateGroupBox();
            UpdateButtonPositions();
        }

        /// <summary>
        /// Drops every queued file without uploading. Uploads already started go on.
        /// </summary>
        private void toolStrip_btn_clear_upload_Click(object sender, EventArgs e)
        {
            _inputParameters.Clear();
        }

        /// <summary>
        /// Shows a message box with the description of each block whose description is not empty.
        /// </summary>
        private void toolStrip_btn_SalvarEnviar_Click(object sender, EventArgs e)
        {

            // Reads the designer block's description field. `is "" == false` holds when the text
            // is not empty.
            if (txt_descricao_produto.Text is "" == false)
                MessageBox.Show(txt_descricao_produto.Text);

            foreach (var groupBox in groupBoxes)
            {
                // Rebuilds each control name from the block name with `groupBox` removed. For
                // `groupBox2` that gives `textBox2`. The designer block's name contains no
                // `groupBox`, so these names match none of its controls and it is covered by the
                // check above.
                TextBox txt_descricao_produto = groupBox.Controls.Find("textBox" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_peso_produto = groupBox.Controls.Find("txt_peso_produto" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_cantidad = groupBox.Controls.Find("txt_cantidad" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_mat_norma_cliente = groupBox.Controls.Find("txt_mat_norma_cliente" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_ref_cod_cliente = groupBox.Controls.Find("txt_ref_cod_cliente" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_rev_ref_cliente = groupBox.Controls.Find("txt_rev_ref_cliente" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_familia_produto = groupBox.Controls.Find("txt_familia_produto" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_material_interno_p1m = groupBox.Controls.Find("txt_material_interno_p1m" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_material_interno_p2m = groupBox.Controls.Find("txt_material_interno_p2m" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_ref_cod_interno = groupBox.Controls.Find("txt_ref_cod_interno" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_rev_ref_cod_interna = groupBox.Controls.Find("txt_rev_ref_cod_interna" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txtfullName = groupBox.Controls.Find("txtfullName" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_nome_arquivo = groupBox.Controls.Find("txt_nome_arquivo" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;
                TextBox txt_tam_arquivo = groupBox.Controls.Find("txt_tam_arquivo" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault() as TextBox;

                // Lookups that find no control give null, so blocks without a match are skipped.
                if (txt_descricao_produto != null && !string.IsNullOrEmpty(txt_descricao_produto.Text))
                    MessageBox.Show(txt_descricao_produto.Text);
            }
        }

        /// <summary>
        /// Describes one queued upload. As a struct, each copy passed to `UploadFile` is separate
        /// from the list entry it came from.
        /// </summary>
        private struct FtpSetting
        {
            public string Server { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string FileName { get; set; }
            public string FullName { get; set; }
        }
    }
}
