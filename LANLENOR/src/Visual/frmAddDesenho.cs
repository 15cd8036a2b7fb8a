/*
 * Implements a form that collects a client and one or more product entries, each in its own group
 * box, and queues selected files for FTP upload. Clicking an Upload button fills that group's
 * path, name and size fields and adds one FtpSetting per chosen file to _inputParameters. The send
 * toolbar button starts one BackgroundWorker per queued entry and then empties the queue. Group
 * boxes are copied from the designer box gb_info_produto and tracked in groupBoxes, with
 * groupBoxCount as the running number. A duplicated box and its children all carry the same
 * numeric suffix as the box's list index plus one, and the save handler relies on that suffix to
 * find each box's text boxes.
 */
using LANLENOR.Class;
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
    public partial class frmAddDesenho : System.Windows.Forms.Form, LANLENOR.Class.IFormularioTraduzivel
    {
        /// <summary>
        /// Part of LANLENOR.Class.IFormularioTraduzivel. Any exception from the text updates is
        /// logged through ErroHelper.Registrar with the form and method name and is not rethrown,
        /// so a failure here does not stop the form from loading.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex) { LANLENOR.Class.ErroHelper.Registrar(ex, "frmAddDesenho.AplicarIdioma"); }
        }

        /// <summary>
        /// Reads each caption from LanguageManager.T by a key built from the form name, the control
        /// name and "_Text". Only the designer controls and the form title are covered; labels
        /// inside duplicated group boxes get their text once, in DuplicateGroupBox, and are not
        /// refreshed here.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            this.gb_info_produto.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_gb_info_produto_Text");
            this.lbl_arquivo_mb.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_arquivo_mb_Text");
            this.lbl_name_file.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_name_file_Text");
            this.lbl_full_path.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_full_path_Text");
            this.btnUpload_1.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_btnUpload_1_Text");
            this.lbl_cantidad.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_cantidad_Text");
            this.lbl_rev_ref_cod_interna.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_rev_ref_cod_interna_Text");
            this.lbl_ref_cod_interno.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_ref_cod_interno_Text");
            this.lbl_rev_ref_cliente.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_rev_ref_cliente_Text");
            this.lbl_ref_cod_cliente.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_ref_cod_cliente_Text");
            this.lbl_mat_norma_cliente.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_mat_norma_cliente_Text");
            this.lbl_material_interno.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_material_interno_Text");
            this.lbl_peso_produto.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_peso_produto_Text");
            this.lbl_familia_produto.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_familia_produto_Text");
            this.btnDelete.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_btnDelete_Text");
            this.lbl_descricao_produto.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lbl_descricao_produto_Text");
            this.groupBox200000.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_groupBox200000_Text");
            this.lblIdentificadorCliente.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_lblIdentificadorCliente_Text");
            this.label11.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_label11_Text");
            this.label1.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_label1_Text");
            this.Text = LANLENOR.Class.LanguageManager.T("frmAddDesenho_Form_Text");
        }

        /// <summary>
        /// base.OnLoad raises the Load event, so frmAddDesenho_Load runs first and the translated
        /// captions are applied after it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }

        /// <summary>
        /// Reads and writes the read-only client name box directly, so a caller can preset the name
        /// before showing the form; it does not touch txtIdentificadorCliente.
        /// </summary>
        public string ClientName
        {
            get { return txtClientName.Text; }
            set { txtClientName.Text = value; }
        }

        /// <summary>
        /// Queue of files waiting to be uploaded. The Upload buttons append to it, and the send and
        /// clear toolbar buttons empty it. Entries stay queued across several file picks until one
        /// of those buttons runs.
        /// </summary>
        private List<FtpSetting> _inputParameters = new List<FtpSetting>();

        /// <summary>
        /// Starts the upload of one file on its own BackgroundWorker and returns at once. Several
        /// calls in a row therefore upload in parallel, and all of them update the same progress
        /// bars and status label. inputParameter is a struct, so the worker works on its own copy;
        /// clearing _inputParameters afterwards does not change it.
        /// </summary>
        private void UploadFile(FtpSetting inputParameter)
        {
            using (var bwUploader = new BackgroundWorker())
            {
                bwUploader.WorkerReportsProgress = true;
                bwUploader.WorkerSupportsCancellation = true;

                // Runs on a worker thread. It opens an FTP upload request to "server/fileName",
                // then copies the local file into the request stream in 1024-byte chunks,
                // reporting progress after each chunk.
                bwUploader.DoWork += (sender, e) =>
                {
                    string fileName = inputParameter.FileName;
                    string sourcePath = inputParameter.FullName;
                    string username = inputParameter.Username;
                    string password = inputParameter.Password;
                    string server = inputParameter.Server;

                    // The target URI is the configured server followed by a slash and the bare
                    // file name, so files with the same name from different folders go to the same
                    // remote path.
                    FtpWebRequest requestFileUpload = (FtpWebRequest)WebRequest.Create(new Uri($"{server}/{fileName}"));
                    requestFileUpload.Method = WebRequestMethods.Ftp.UploadFile;
                    requestFileUpload.Credentials = new NetworkCredential(username, password);
                    // Active FTP mode: the server opens the data connection back to this machine,
                    // rather than the client connecting to the server as in passive mode.
                    requestFileUpload.UsePassive = false;

                    Stream fileStream = requestFileUpload.GetRequestStream();
                    FileStream sourceStream = File.OpenRead(sourcePath);
                    byte[] buffer = new byte[1024];

                    // Kept as double so the percentage below is computed without integer division.
                    double total = sourceStream.Length;
                    int byteRead = 0;
                    double totalRead = 0;

                    // The loop ends once Read returns 0 at end of file. Example for a 2048-byte
                    // file: reads of 1024, 1024 and then 0 bytes report 50, 100 and 100 percent.
                    do
                    {
                        if (!bwUploader.CancellationPending)
                        {
                            byteRead = sourceStream.Read(buffer, 0, 1024);
                            fileStream.Write(buffer, 0, byteRead);

                            totalRead += byteRead;

                            // An empty file has total 0; the guard reports 100 instead of dividing
                            // by zero.
                            double position = total > 0 ? totalRead / total * 100 : 100;
                            bwUploader.ReportProgress((int)position);
                        }
                    }
                    while (byteRead != 0);
                    sourceStream.Close();
                    fileStream.Close();
                };

                // ProgressChanged is raised on the thread that started the worker, here the UI
                // thread, so the form's controls can be updated directly. The percentage is
                // written to both the inline progress bar and the toolbar progress bar.
                bwUploader.ProgressChanged += (sender, e) =>
                {
                    lbl_Status.Text = String.Format(LanguageManager.T(""), e.ProgressPercentage);
                    toolStripLabel.Text = String.Format(LanguageManager.T(""), e.ProgressPercentage);
                    progressBar.Value = e.ProgressPercentage;
                    toolStripProgressBar.Value = e.ProgressPercentage;
                    progressBar.Update();    
                };
                // If DoWork threw, e.Error holds the exception and its message is shown after
                // "Upload failed: "; otherwise the translated completion text is shown.
                bwUploader.RunWorkerCompleted += (sender, e) =>
                {
                    lbl_Status.Text = e.Error == null ? LanguageManager.T("") : "Upload failed: " + e.Error.Message;
                };
                // The argument is passed to the worker but DoWork reads the captured
                // inputParameter instead.
                bwUploader.RunWorkerAsync(inputParameter);
            }
        }

        /// <summary>
        /// One queued upload: the FTP server, user and password read from app settings, plus the
        /// file's bare name and full local path.
        /// </summary>
        struct FtpSetting
        {
            public string Server { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
            public string FileName { get; set; }
            public string FullName { get; set; }
        }

        /// <summary>
        /// Shared Click handler for the designer Upload button and every duplicated one. The sender
        /// decides which text boxes receive the chosen file's details.
        /// </summary>
        private void btnUpload_1_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog() { Multiselect = true, ValidateNames = true, Filter = 
                LanguageManager.T("tx_991716a5fe") + "|*.*" }) 
            {
                // Cancelling the dialog queues nothing and only shows a message.
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    // Only duplicated buttons have a Tag; the designer button's Tag is empty, so
                    // textBoxes is null for it and the name check below sends it down the other
                    // branch.
                    Button clickedButton = sender as Button;
                    List<TextBox> textBoxes = clickedButton.Tag as List<TextBox>;

                    // With Multiselect on, FileName is the first selected file, so the text boxes
                    // only ever show that one file even when several are queued.
                    FileInfo fileInfo = new FileInfo(ofd.FileName);
                    // Bytes to megabytes rounded to two places: 1,500,000 bytes / 1,048,576 gives
                    // 1.43, and 3,145,728 bytes gives 3.
                    double fileSizeInMB = Math.Round(fileInfo.Length / (1024.0 * 1024.0), 2);

                    // The designer button fills the designer fields by name. A duplicated button
                    // fills the three boxes in its Tag, in the order path, file name, size, which
                    // must match the values array below.
                    if (clickedButton.Name == "btnUpload_1") {
                        txtfullName.Text = ofd.FileName;
                        txt_nome_arquivo.Text = Path.GetFileName(ofd.FileName);
                        txt_tam_arquivo.Text = fileSizeInMB.ToString();
                    } else {
                        string[] values = { ofd.FileName, Path.GetFileName(ofd.FileName), fileSizeInMB.ToString() };
                        int index = 0;
                        foreach (TextBox textBox in textBoxes) {
                            textBox.Text = values[index];
                            index++;
                        }
                    }

                    // Every selected file is queued, not just the one shown. The server, user and
                    // password are read again from app settings for each file.
                    foreach (var selectedFile in ofd.FileNames)
                    {
                        FileInfo file = new FileInfo(selectedFile);

                        var strUsername = System.Configuration.ConfigurationManager.AppSettings["FtpUser"];
                        var strPassword = System.Configuration.ConfigurationManager.AppSettings["FtpPassword"];
                        var strServer = System.Configuration.ConfigurationManager.AppSettings["FtpServer"];

                        var inputParameter = new FtpSetting
                        {
                            Username = strUsername,
                            Password = strPassword,
                            Server = strServer,
                            FileName = file.Name,
                            FullName = file.FullName
                        };

                        _inputParameters.Add(inputParameter);
                    }

                }
                else
                {
                    // Shown only when the file dialog is not confirmed with OK.
                    MessageBox.Show(LanguageManager.T(""));
                }
            }
        }

        /// <summary>
        /// Same behavior as toolStrip_btn_send_upload_Click: starts an upload for each queued file,
        /// then empties the queue.
        /// </summary>
        private void btn_send_Click(object sender, EventArgs e)
        {
            foreach (var inputParameter in _inputParameters)
            {
                UploadFile(inputParameter);
            }
            // Safe to clear right away because each upload already holds its own copy of the
            // settings struct.
            _inputParameters.Clear();
        }

        /// <summary>
        /// Sets up the group box tracking. The designer group box is entry 1 and the template
        /// copied by DuplicateGroupBox. Its delete button is disabled so it can never be removed,
        /// which keeps groupBoxes[0] available to UpdateGroupBoxPositions as the anchor for placing
        /// the others.
        /// </summary>
        public frmAddDesenho()
        {
            InitializeComponent();
            groupBoxCount = 1;
            groupBoxes = new List<GroupBox>() { gb_info_produto };
            btnDelete.Enabled = false;
        }

        private void frmAddDesenho_Load(object sender, EventArgs e)
        {

        }


        private void btnOpenFrmCliente_Click(object sender, EventArgs e)
        {   
            OpenFrmCliente();
        }

        /// <summary>
        /// Sets the child form's opacity and panel visibility, then shows it modally. ShowDialog
        /// blocks until the child closes, and any ClientSelected it raises in the meantime fills
        /// the client fields.
        /// </summary>
        private void OpenFrmCliente()
        {
            frmCliente frmCliente = new frmCliente();

            frmCliente.ChildFormOpacity = 0.9;
            frmCliente.PanelEditVisible = false;
            frmCliente.PanelToolStripVisible = true;

            frmCliente.ClientSelected += ChildForm_ClientSelected;

            frmCliente.ShowDialog();    
        }

        /// <summary>
        /// Copies the selected client's name and id into the two read-only client boxes.
        /// </summary>
        private void ChildForm_ClientSelected(object sender, frmCliente.ClientSelectedEventArgs e)
        {
            txtClientName.Text = e.ClientName;
            txtIdentificadorCliente.Text = e.ClientId;
        }

        /// <summary>
        /// Same behavior as toolStrip_btn_add_info_Click.
        /// </summary>
        private void btn_add_info_Click(object sender, EventArgs e)
        {
            DuplicateGroupBox(); // Chama o método para duplicar o groupBox
            UpdateButtonPositions(); // Atualiza a posição dos botões
        }

        /// <summary>
        /// Highest group number in use. It goes up in DuplicateGroupBox and down in DeleteGroupBox,
        /// so it stays equal to groupBoxes.Count and the next new box gets number Count + 1.
        /// </summary>
        private int groupBoxCount;
        private List<GroupBox> groupBoxes;

        /// <summary>
        /// Builds a new group box holding the same fields as the designer box: the same types,
        /// positions and sizes, with every name ending in the new number. The new box is placed
        /// below the last one and appended to groupBoxes and panel1.
        /// </summary>
        private void DuplicateGroupBox()
        {
            // Incremented before any name is built, so the first copy is "groupBox2" and sits at
            // list index 1, keeping suffix = index + 1.
            groupBoxCount++; // Incrementa o contador de groupBox

            int gap = 10; // Espaçamento entre os groupBox

            // Example: the first copy is placed at Y = 100 + 212 + 10 = 322, the same value
            // UpdateGroupBoxPositions computes for index 1, because each copy takes
            // gb_info_produto's Size.
            var lastGroupBox = groupBoxes[groupBoxes.Count - 1];

            var newGroupBox = new GroupBox
            {
                Name = "groupBox" + groupBoxCount.ToString(),
                Text = String.Format(LanguageManager.T("tx_e1070ec47d"), groupBoxCount),
                Location = new Point(lastGroupBox.Location.X, lastGroupBox.Location.Y + lastGroupBox.Height + gap),
                Size = gb_info_produto.Size,
            };

            // Several locals below share names with form fields. The templates are therefore read
            // with "this." so that they refer to the designer controls and not the new ones.
            var lblDescricaoProduto = new Label
            {
                Name = "lbl_descricao_produto" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = lbl_descricao_produto.Location,
                AutoSize = lbl_descricao_produto.AutoSize,
            };
            var lpesoCliente = new Label
            {
                Name = "lbl_peso_produto" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_f92049f1ef"),
                Location = lbl_peso_produto.Location,
                AutoSize = lbl_peso_produto.AutoSize,
            };
            var lblquantidade = new Label
            {
                Name = "lbl_cantidad" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = lbl_cantidad.Location,
                AutoSize = lbl_cantidad.AutoSize,
            };
            var lbl_mat_norma_cliente = new Label
            {
                Name = "lbl_mat_norma_cliente" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_ac960ac388"),
                Location = this.lbl_mat_norma_cliente.Location,
                AutoSize = this.lbl_mat_norma_cliente.AutoSize,
            };
            var lbl_ref_cod_cliente = new Label
            {
                Name = "lbl_ref_cod_cliente" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_ref_cod_cliente.Location,
                AutoSize = this.lbl_ref_cod_cliente.AutoSize,
            };
            var lbl_rev_ref_cliente = new Label
            {
                Name = "lbl_rev_ref_cliente" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_rev_ref_cliente.Location,
                AutoSize = this.lbl_rev_ref_cliente.AutoSize
            };
            var lbl_familia_produto = new Label
            {
                Name = "lbl_familia_produto" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_familia_produto.Location,
                AutoSize = this.lbl_familia_produto.AutoSize,
            };
            var lbl_material_interno = new Label
            {
                Name = "lbl_material_interno" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_52333cf843"),
                Location = this.lbl_material_interno.Location,
                AutoSize = this.lbl_material_interno.AutoSize,
            };
            var lbl_ref_cod_interno = new Label
            {
                Name = "lbl_ref_cod_interno" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_ref_cod_interno.Location,
                AutoSize = this.lbl_ref_cod_interno.AutoSize,
            };
            var lbl_rev_ref_interna = new Label
            {
                Name = "lbl_rev_ref_interna" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_rev_ref_cod_interna.Location,
                AutoSize = this.lbl_rev_ref_cod_interna.AutoSize,
            };
            var lbl_name_file = new Label
            {
                Name = "lbl_name_file" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_890eab01fd"),
                Location = this.lbl_name_file.Location,
                AutoSize = this.lbl_name_file.AutoSize,
            };
            var lbl_arquivo_mb = new Label
            {
                Name = "lbl_arquivo_mb" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_arquivo_mb.Location,
                AutoSize = this.lbl_arquivo_mb.AutoSize,
            };

            // The description box is named "textBox" plus the number, not after the designer
            // field; toolStrip_btn_SalvarEnviar_Click looks it up by exactly that name.
            var textbox1 = new TextBox
            {
                Name = "textBox" + groupBoxCount.ToString(),
                Location = this.txt_descricao_produto.Location,
                Size = this.txt_descricao_produto.Size,
                Text = "",
            };
            var txtPesoCliente = new TextBox
            {
                Name = "txt_peso_produto" + groupBoxCount.ToString(),
                Location = this.txt_peso_produto.Location,
                Size = this.txt_peso_produto.Size,
                Text = "",
            };
            var txtQuantidade = new TextBox
            {
                Name = "txt_cantidad" + groupBoxCount.ToString(),
                Location = this.txt_cantidad.Location,
                Size = this.txt_cantidad.Size,
                Text = "",
            };
            var txt_mat_norma_cliente = new TextBox
            {
                Name = "txt_mat_norma_cliente" + groupBoxCount.ToString(),
                Location = this.txt_mat_norma_cliente.Location,
                Size = this.txt_mat_norma_cliente.Size,
                Text = "",
            };
            var txt_ref_cod_cliente = new TextBox
            {
                Name = "txt_ref_cod_cliente" + groupBoxCount.ToString(),
                Location = this.txt_ref_cod_cliente.Location,
                Size = this.txt_ref_cod_cliente.Size,
                Text = "",
            };
            var txt_rev_ref_cliente = new TextBox
            {
                Name = "txt_rev_ref_cliente" + groupBoxCount.ToString(),
                Location = this.txt_rev_ref_cliente.Location,
                Size = this.txt_rev_ref_cliente.Size,
                Text = "",
            };
            var txt_familia_produto = new TextBox
            {
                Name = "txt_familia_produto" + groupBoxCount.ToString(),
                Location = this.txtFamiliaProduto.Location,
                Size = this.txtFamiliaProduto.Size,
                Text = "",
            };
            var txt_material_interno_p1m = new TextBox
            {
                Name = "txt_material_interno_p1m" + groupBoxCount.ToString(),
                Location = this.txt_material_interno_p1m.Location,
                Size = this.txt_material_interno_p1m.Size,
                Text = "",
            };
            var txt_material_interno_p2m = new TextBox
            {
                Name = "txt_material_interno_p2m" + groupBoxCount.ToString(),
                Location = this.txt_material_interno_p2m.Location,
                Size = this.txt_material_interno_p2m.Size,
                Text = "",
            };
            var txt_ref_cod_interno = new TextBox
            {
                Name = "txt_ref_cod_interno" + groupBoxCount.ToString(),
                Location = this.txt_ref_cod_interno.Location,
                Size = this.txt_ref_cod_interno.Size,
                Text = "",
            };
            var txt_rev_ref_cod_interna = new TextBox
            {
                Name = "txt_rev_ref_cod_interna" + groupBoxCount.ToString(),
                Location = this.txt_rev_ref_cod_interna.Location,
                Size = this.txt_rev_ref_cod_interna.Size,
                Text = "",
            };
            var txtfullName = new TextBox
            {
                Name = "txtfullName" + groupBoxCount.ToString(),
                Location = this.txtfullName.Location,
                Size = this.txtfullName.Size,
                Text = "",
            };
            var txt_nome_arquivo = new TextBox
            {
                Name = "txt_nome_arquivo" + groupBoxCount.ToString(),
                Location = this.txt_nome_arquivo.Location,
                Size = this.txt_nome_arquivo.Size,
                Text = "",
            };
            var txt_tam_arquivo = new TextBox
            {
                Name = "txt_tam_arquivo" + groupBoxCount.ToString(),
                Location = this.txt_tam_arquivo.Location,
                Size = this.txt_tam_arquivo.Size,
                Text = "",
            };

            // Reuses btnUpload_1_Click. Because its name differs from "btnUpload_1", that handler
            // writes into the three text boxes listed in Tag.
            var btnUpload = new Button
            {
                Name = "newbtnUpload_" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_91412465ea"),
                Location = this.btnUpload_1.Location,
                Size = this.btnUpload_1.Size,
            };
            btnUpload.Click += btnUpload_1_Click;
            // Order must stay full path, file name, size, matching the values array in
            // btnUpload_1_Click.
            btnUpload.Tag = new List<TextBox>() { txtfullName, txt_nome_arquivo, txt_tam_arquivo };

            var btnDelete = new Button
            {
                Name = "btnDelete" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_856c379026"),
                Location = this.btnDelete.Location,
                Size = this.btnDelete.Size,
            };
            // Only duplicated boxes get a working delete button, so the designer box is never
            // passed to DeleteGroupBox.
            btnDelete.Click += DeleteGroupBox;

            newGroupBox.Controls.Add(lblDescricaoProduto);
            newGroupBox.Controls.Add(lpesoCliente);
            newGroupBox.Controls.Add(lblquantidade);
            newGroupBox.Controls.Add(lbl_mat_norma_cliente);
            newGroupBox.Controls.Add(lbl_ref_cod_cliente);
            newGroupBox.Controls.Add(lbl_rev_ref_cliente);
            newGroupBox.Controls.Add(lbl_familia_produto);
            newGroupBox.Controls.Add(lbl_material_interno);
            newGroupBox.Controls.Add(lbl_ref_cod_interno);
            newGroupBox.Controls.Add(lbl_rev_ref_interna);
            newGroupBox.Controls.Add(lbl_name_file);
            newGroupBox.Controls.Add(lbl_arquivo_mb);
            newGroupBox.Controls.Add(textbox1);
            newGroupBox.Controls.Add(txtPesoCliente);
            newGroupBox.Controls.Add(txtQuantidade);
            newGroupBox.Controls.Add(txt_mat_norma_cliente);
            newGroupBox.Controls.Add(txt_ref_cod_cliente);
            newGroupBox.Controls.Add(txt_rev_ref_cliente);
            newGroupBox.Controls.Add(txt_familia_produto);
            newGroupBox.Controls.Add(txt_material_interno_p1m);
            newGroupBox.Controls.Add(txt_material_interno_p2m);
            newGroupBox.Controls.Add(txt_ref_cod_interno);
            newGroupBox.Controls.Add(txt_rev_ref_cod_interna);
            newGroupBox.Controls.Add(txtfullName);
            newGroupBox.Controls.Add(txt_nome_arquivo);
            newGroupBox.Controls.Add(txt_tam_arquivo);
            newGroupBox.Controls.Add(btnDelete);
            newGroupBox.Controls.Add(btnUpload);

            // The list order, not the panel order, defines each box's index for positioning and
            // renumbering.
            groupBoxes.Add(newGroupBox); // Adiciona o novo groupBox à lista de groupBoxes
            panel1.Controls.Add(newGroupBox); // Adiciona o novo groupBox ao painel

            // Puts the new box on top in the panel's z-order so no overlapping control hides it.
            // panel1 has AutoScroll set, so boxes beyond its height can be reached by scrolling.
            newGroupBox.BringToFront();
        }

        /// <summary>
        /// Removes the group box that owns the clicked delete button, then shifts and renumbers
        /// every box after it. Example with [gb_info_produto, groupBox2, groupBox3]: deleting
        /// groupBox2 moves groupBox3 to index 1, renames it "groupBox2" along with its controls,
        /// and lowers groupBoxCount to 2.
        /// </summary>
        private void DeleteGroupBox(object sender, EventArgs e)
        {
            // The delete button is added directly to its group box, so Parent is that box.
            var groupBoxParent = ((Button)sender).Parent as GroupBox;

            if (groupBoxParent != null)
            {
                // Taken before removal; boxes from this index on move up by one slot.
                int groupBoxIndex = groupBoxes.IndexOf(groupBoxParent);

                // Remove o groupBox e seus controles
                panel1.Controls.Remove(groupBoxParent);
                groupBoxes.RemoveAt(groupBoxIndex);
                // Removed from the panel before being disposed. Disposing the box also disposes
                // its child controls, including the text boxes held in its Upload button's Tag.
                groupBoxParent.Dispose();

                // Atualiza a posição dos groupBox restantes
                UpdateGroupBoxPositions(groupBoxIndex);

                // Atualiza a posição dos botões
                UpdateButtonPositions();

                // Atualiza o contador de groupBoxes
                groupBoxCount--;
            }
        }

        /// <summary>
        /// Recomputes each box's position from the designer box and its list index, and rewrites
        /// the box's numeric suffix to index + 1. Only boxes from startIndex onward are touched,
        /// since those before it keep their slots.
        /// </summary>
        private void UpdateGroupBoxPositions(int startIndex)
        {
            int gap = 10; // Espaçamento entre os groupBox

            for (int i = startIndex; i < groupBoxes.Count; i++)
            {
                var groupBox = groupBoxes[i];

                // Example for index 1: Y = 100 + (212 + 10) × 1 = 322, the slot directly below the
                // designer box.
                groupBox.Location = new Point(gb_info_produto.Location.X, gb_info_produto.Location.Y + (gb_info_produto.Height + gap) * i);
                // The old suffix is read before renaming so its length is known; for "groupBox10"
                // it is "10", which is two characters.
                string sufixoAnterior = groupBox.Name.Replace("groupBox", "");
                groupBox.Name = "groupBox" + (i + 1).ToString();
                // Each child name loses as many trailing characters as the old suffix and gets the
                // new number, so "txt_cantidad3" becomes "txt_cantidad2". This depends on every
                // child name ending in the same suffix as its box.
                foreach (Control controle in groupBox.Controls)
                    controle.Name = controle.Name.Substring(0, controle.Name.Length - sufixoAnterior.Length) + (i + 1).ToString();
                // The title is rebuilt from a translated format with the new number, replacing the
                // one set when the box was created.
                groupBox.Text = String.Format(LanguageManager.T("tx_b5dfe5bdec"), i + 1);

                // Atualiza o nome e o texto do label dentro do groupBox
                var label = groupBox.Controls["label" + (i + 2).ToString()] as Label;
                // Only applies when the box holds a control named "label" followed by i + 2.
                // Otherwise the lookup returns null and this step is skipped.
                if (label != null)
                {
                    label.Name = "label" + (i + 1).ToString();
                    label.Text = $"Descricao del Producto [{i + 1}]";
                }
            }
        }

        private void UpdateButtonPositions()
        {
        }

        #region Toolstrip

        /// <summary>
        /// Starts a parallel upload for each queued file, then empties the queue. Files picked
        /// after this click form a new batch.
        /// </summary>
        private void toolStrip_btn_send_upload_Click(object sender, EventArgs e)
        {
            foreach (var inputParameter in _inputParameters)
            {
                UploadFile(inputParameter);
            }
            _inputParameters.Clear();
        }

        /// <summary>
        /// Adds a new entry group box below the last one.
        /// </summary>
        private void toolStrip_btn_add_info_Click(object sender, EventArgs e)
        {
            DuplicateGroupBox(); // Chama o método para duplicar o groupBox
            UpdateButtonPositions(); // Atualiza a posição dos botões
        }

        /// <summary>
        /// Discards every queued file without uploading. The path, name and size boxes keep the
        /// values they already show.
        /// </summary>
        private void toolStrip_btn_clear_upload_Click(object sender, EventArgs e)
        {
             _inputParameters.Clear();
        }


        /// <summary>
        /// Shows the designer box's description if one is filled in, then walks every group box in
        /// list order and shows each duplicated box's description.
        /// </summary>
        private void toolStrip_btn_SalvarEnviar_Click(object sender, EventArgs e)
        {
            // Handled separately because the designer box is named "gb_info_produto". Removing
            // "groupBox" from that name leaves it unchanged, so the name lookups below find
            // nothing in that box.
            if (!String.IsNullOrEmpty(txt_descricao_produto.Text))
            {
                MessageBox.Show(txt_descricao_produto.Text);
            }
            // For a duplicated box named "groupBox3", the suffix is "3", so the lookups search for
            // "textBox3", "txt_cantidad3" and so on.
            foreach (GroupBox groupBox in groupBoxes)
            {
                // Find with false searches only the box's direct children. When no control
                // matches, the result array is empty and FirstOrDefault gives null.
                TextBox textBox = (TextBox)groupBox.Controls.Find("textBox" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txtPesoCliente = (TextBox)groupBox.Controls.Find("txt_peso_produto" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txtQuantidade = (TextBox)groupBox.Controls.Find("txt_cantidad" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_mat_norma_cliente = (TextBox)groupBox.Controls.Find("txt_mat_norma_cliente" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_ref_cod_cliente = (TextBox)groupBox.Controls.Find("txt_ref_cod_cliente" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_rev_ref_cliente = (TextBox)groupBox.Controls.Find("txt_rev_ref_cliente" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_familia_produto = (TextBox)groupBox.Controls.Find("txt_familia_produto" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_material_interno_p1m = (TextBox)groupBox.Controls.Find("txt_material_interno_p1m" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_material_interno_p2m = (TextBox)groupBox.Controls.Find("txt_material_interno_p2m" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_ref_cod_interno = (TextBox)groupBox.Controls.Find("txt_ref_cod_interno" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_rev_ref_cod_interna = (TextBox)groupBox.Controls.Find("txt_rev_ref_cod_interna" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txtfullName = (TextBox)groupBox.Controls.Find("txtfullName" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_nome_arquivo = (TextBox)groupBox.Controls.Find("txt_nome_arquivo" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();
                TextBox txt_tam_arquivo = (TextBox)groupBox.Controls.Find("txt_tam_arquivo" + groupBox.Name.Replace("groupBox", ""), false)?.FirstOrDefault();

                // The null check covers the designer box, where no "textBox" control exists, and
                // the empty check skips boxes with no description.
                if (textBox != null && !String.IsNullOrEmpty(textBox.Text))
                {
                    MessageBox.Show(textBox.Text);
                }
            }
        }
        #endregion
    }
}
