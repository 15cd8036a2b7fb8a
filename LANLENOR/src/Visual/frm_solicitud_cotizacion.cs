/*
 * Drives a quotation-request form: it collects client, commercial and per-product data, lets the
 * user add and remove copies of the product group box, and uploads chosen files over FTP. Choosing
 * files in an upload button queues one FtpSetting per file in _inputParameters, and the send
 * button starts a separate BackgroundWorker for each queued entry that streams the file and
 * reports progress to the shared progress controls. Each added group box and its child controls
 * carry a numeric name suffix. Deleting a box renumbers the later boxes so the suffixes stay
 * consecutive, and the save handler finds fields by that suffix. Translated texts are applied when
 * the form loads.
 */
using Npgsql;
using LANLENOR.Class;
using LANLENOR.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using DayOfWeek = System.DayOfWeek;
using EventArgs = System.EventArgs;
using File = System.IO.File;
using Path = System.IO.Path;

namespace LANLENOR.Visual
{
    public partial class frm_solicitud_cotizacion : Form, IFormularioTraduzivel
    {
        /// <summary>
        /// Suffix number of the newest group box; the designer box counts as 1. It is incremented
        /// before each new box is built and decremented after a delete, so the next added box
        /// reuses the freed last number.
        /// </summary>
        private int groupBoxCount;
        /// <summary>
        /// Product group boxes in vertical order; index 0 is always the designer box
        /// gb_info_produto. Positions, renumbering and the save loop all depend on this order.
        /// </summary>
        private List<GroupBox> groupBoxes;

        /// <summary>
        /// Errors while translating are logged through ErroHelper.Registrar rather than shown, so a
        /// missing text cannot stop the form from opening.
        /// </summary>
        public void AplicarIdioma()
        {
            try
            {
                Idioma_AtualizarTextos();
            }
            catch (Exception ex)
            {
                LANLENOR.Class.ErroHelper.Registrar(ex, "frm_solicitud_cotizacion.AplicarIdioma");
            }
        }

        /// <summary>
        /// Only the designer controls are translated here; boxes added at runtime get their texts
        /// once, when DuplicateGroupBox creates them, and are not updated by this method.
        /// </summary>
        private void Idioma_AtualizarTextos()
        {
            gb_info_produto.Text = LanguageManager.T("frm_solicitud_cotizacion_gb_info_produto_Text");
            lbl_arquivo_mb.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_arquivo_mb_Text");
            lbl_name_file.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_name_file_Text");
            lbl_full_path.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_full_path_Text");
            btnUpload_1.Text = LanguageManager.T("frm_solicitud_cotizacion_btnUpload_1_Text");
            lbl_cantidad.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_cantidad_Text");
            lbl_rev_ref_cod_interna.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_rev_ref_cod_interna_Text");
            lbl_ref_cod_interno.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_ref_cod_interno_Text");
            lbl_rev_ref_cliente.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_rev_ref_cliente_Text");
            lbl_ref_cod_cliente.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_ref_cod_cliente_Text");
            lbl_mat_norma_cliente.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_mat_norma_cliente_Text");
            lbl_material_interno.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_material_interno_Text");
            lbl_peso_produto.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_peso_produto_Text");
            lbl_familia_produto.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_familia_produto_Text");
            btnDelete.Text = LanguageManager.T("frm_solicitud_cotizacion_btnDelete_Text");
            lbl_descricao_produto.Text = LanguageManager.T("frm_solicitud_cotizacion_lbl_descricao_produto_Text");
            groupBox200000.Text = LanguageManager.T("frm_solicitud_cotizacion_groupBox200000_Text");
            label10.Text = LanguageManager.T("frm_solicitud_cotizacion_label10_Text");
            label9.Text = LanguageManager.T("frm_solicitud_cotizacion_label9_Text");
            label8.Text = LanguageManager.T("frm_solicitud_cotizacion_label8_Text");
            label7.Text = LanguageManager.T("frm_solicitud_cotizacion_label7_Text");
            groupBox1000000.Text = LanguageManager.T("frm_solicitud_cotizacion_groupBox1000000_Text");
            label6.Text = LanguageManager.T("frm_solicitud_cotizacion_label6_Text");
            label5.Text = LanguageManager.T("frm_solicitud_cotizacion_label5_Text");
            label4.Text = LanguageManager.T("frm_solicitud_cotizacion_label4_Text");
            label3.Text = LanguageManager.T("frm_solicitud_cotizacion_label3_Text");
            label2.Text = LanguageManager.T("frm_solicitud_cotizacion_label2_Text");
            label1.Text = LanguageManager.T("frm_solicitud_cotizacion_label1_Text");
            this.Text = LanguageManager.T("frm_solicitud_cotizacion_Form_Text");
        }

        /// <summary>
        /// base.OnLoad raises the Load event first, so Load handlers run before the translated
        /// texts are applied.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            AplicarIdioma();
        }
        // Propriedade para acessar o valor do txtClientName
        public string ClientName
        {
            // The text box is read-only in the designer, so this property and the client picker
            // are the only ways its value changes.
            get { return txtClientName.Text; }
            set { txtClientName.Text = value; }
        }


        /// <summary>
        /// Each call creates its own worker and starts it at once without waiting, so several calls
        /// in a row run uploads side by side. All of them write to the same progress bar and
        /// labels.
        /// </summary>
        private void UploadFile(FtpSetting inputParameter)
        {
            using (BackgroundWorker worker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            })
            {
                worker.DoWork += (sender, e) =>
                {
                    string fileName = inputParameter.FileName;
                    string fullName = inputParameter.FullName;
                    string username = inputParameter.Username;
                    string password = inputParameter.Password;
                    string server = inputParameter.Server;

                    FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(string.Format("{0}/{1}", server, fileName)));
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(username, password);
                    // Active mode: the server opens the data connection back to this machine
                    // instead of the client connecting to a server-chosen port.
                    request.UsePassive = false;

                    using (System.IO.Stream stream = request.GetRequestStream())
                    using (System.IO.FileStream fileStream = File.OpenRead(fullName))
                    {
                        // The file is copied in 1 KB chunks, and progress is reported after every
                        // chunk.
                        byte[] buffer = new byte[1024];
                        int bytesRead;
                        double total = fileStream.Length;
                        double readTotal = 0;

                        // The loop ends on end of file or when cancellation is requested. A
                        // zero-length file reads 0 bytes at once, so the division below never runs
                        // for it and no progress is reported.
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) > 0 && !worker.CancellationPending)
                        {
                            stream.Write(buffer, 0, bytesRead);
                            readTotal += bytesRead;
                            // Percentage of bytes sent so far; e.g. a 4096-byte file reports 25
                            // after the first chunk and 100 after the fourth. The cast truncates,
                            // so 1500 of 4096 bytes (36.6%) reports 36.
                            double progress = (readTotal / total) * 100;
                            worker.ReportProgress((int)progress);
                        }
                    }
                };

                // BackgroundWorker raises this on the thread that started it (the UI thread here),
                // which is why the controls can be set directly.
                worker.ProgressChanged += (sender, e) =>
                {
                    lbl_Status.Text = string.Format(LanguageManager.T(""), e.ProgressPercentage);
                    toolStripLabel.Text = string.Format(LanguageManager.T(""), e.ProgressPercentage);
                    progressBar.Value = e.ProgressPercentage;
                    toolStripProgressBar.Value = e.ProgressPercentage;
                    progressBar.Update();
                };

                // An exception thrown inside DoWork, such as an FTP or file-open failure, arrives
                // here in e.Error and is shown to the user.
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                        ErroHelper.Mostrar(e.Error, "frm_solicitud_cotizacion.UploadFile");
                    lbl_Status.Text = LanguageManager.T("");
                };

                // The argument is not read by DoWork, which uses the captured inputParameter;
                // FtpSetting is a struct, so the lambda holds its own copy.
                worker.RunWorkerAsync(inputParameter);
            }
        }

        /// <summary>
        /// Shared click handler for the designer upload button and for every upload button added by
        /// DuplicateGroupBox. The button name picks which text boxes receive the file details, and
        /// every selected file is queued for a later send.
        /// </summary>
        private void btnUpload_1_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Multiselect = true,
                ValidateNames = true,
                Filter = LanguageManager.T("tx_991716a5fe") + "|*.*"
            })
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // For added buttons, Tag holds the full-path, file-name and size boxes in that
                    // order. The designer button has no Tag, so textBoxes is null for it and is
                    // only used in the else branch.
                    Button clickedButton = sender as Button;
                    // Verifica se o botão clicado tem um Tag de List<TextBox>
                    var textBoxes = clickedButton.Tag as List<TextBox>;
                    var fileInfo = new System.IO.FileInfo(openFileDialog.FileName);
                    // Bytes converted to megabytes (1048576 = 1024 × 1024) and rounded to two
                    // places, e.g. 1,500,000 bytes gives 1.43. With Multiselect on, only the first
                    // selected file (FileName) is measured and shown.
                    double mbSize = Math.Round(fileInfo.Length / 1048576.0, 2);

                    // Only the designer button has this exact name; added buttons are named
                    // "newbtnUpload_N", so they take the Tag branch.
                    if (clickedButton.Name == "btnUpload_1")
                    {

                        txtfullName.Text = openFileDialog.FileName;
                        txt_nome_arquivo.Text = Path.GetFileName(openFileDialog.FileName);
                        txt_tam_arquivo.Text = mbSize.ToString();

                    } else
                    {
                        // The order here must match the Tag list order: full path, file name,
                        // size. Both have three entries, so arqindex stays within the array.
                        string[] arquivos = { openFileDialog.FileName, Path.GetFileName(openFileDialog.FileName), mbSize.ToString() };

                        int arqindex = 0;
                        // preenche a textbox com os dados do arquivo
                        foreach (TextBox tb in textBoxes)
                        {
                            tb.Text = arquivos[arqindex];
                            arqindex++;
                        }
                    }



                    // Every selected file is queued, not only the one shown. Server and
                    // credentials are copied from the text boxes now, so later edits do not affect
                    // files already queued.
                    foreach (string file in openFileDialog.FileNames)
                    {
                        var fileInfo1 = new System.IO.FileInfo(file);
                        FtpSetting inputParameter = new FtpSetting
                        {
                            Username = txtUserName.Text,
                            Password = txtPassword.Text,
                            Server = txtServer.Text,
                            FileName = fileInfo1.Name,
                            FullName = fileInfo1.FullName
                        };
                        _inputParameters.Add(inputParameter);
                    }
                    
                }
                else
                {
                    MessageBox.Show(LanguageManager.T(""));
                }
            }
        }

        /// <summary>
        /// Starts one asynchronous upload per queued entry and empties the queue at once, without
        /// waiting for the uploads to finish.
        /// </summary>
        private void btn_send_Click(object sender, EventArgs e)
        {
            foreach (FtpSetting inputParameter in _inputParameters)
            {
                UploadFile(inputParameter);
            }
            _inputParameters.Clear();
        }

        /// <summary>
        /// Upload queue filled by btnUpload_1_Click, drained by the send handlers and emptied by
        /// the clear button. Selecting the same file twice queues it twice.
        /// </summary>
        private List<FtpSetting> _inputParameters = new List<FtpSetting>();

        /// <summary>
        /// InitializeComponent must run first, because the list below holds the designer-created
        /// group box.
        /// </summary>
        public frm_solicitud_cotizacion()
        {
            InitializeComponent();
            groupBoxCount = 1;
            // The designer box anchors the list, and every added box is placed below the last
            // entry.
            groupBoxes = new List<GroupBox> { gb_info_produto };
            // The designer box's delete button stays disabled, so index 0 cannot be removed by the
            // user.
            btnDelete.Enabled = false;
        }


        private void frm_solicitud_cotizacion_Load(object sender, EventArgs e)
        {

        }

        private void btn_sc_cliente_Click(object sender, EventArgs e)
        {
            OpenFrmCliente();
        }

        private void btnOpenFrmCliente_Click(object sender, EventArgs e)
        {
            OpenFrmCliente();
        }

        /// <summary>
        /// Opens the client picker modally. The handler subscribed below copies the chosen client
        /// name into the read-only field, and execution continues only after the picker closes.
        /// </summary>
        private void OpenFrmCliente()
        {
            frmCliente childForm = new frmCliente
            {
                ChildFormOpacity = 0.9,
                PanelEditVisible = true,
                PanelToolStripVisible = true,
            };

            childForm.ClientSelected += ChildForm_ClientSelected;
            childForm.ShowDialog();
        }

        private void ChildForm_ClientSelected(object sender, frmCliente.ClientSelectedEventArgs e)
        {
            txtClientName.Text = e.ClientName;
        }

        private void btn_add_info_Click(object sender, EventArgs e)
        {
            DuplicateGroupBox();
            UpdateButtonPositions();
        }

        /// <summary>
        /// Builds a new product box below the last one by recreating each template control at the
        /// same relative Location and Size. Every child name gets the current groupBoxCount as
        /// suffix, which is what the save and renumbering code relies on.
        /// </summary>
        private void DuplicateGroupBox()
        {
            // Incremented before naming, so the first added box gets suffix 2.
            groupBoxCount++;
            int spacing = 10;
            GroupBox lastGroupBox = groupBoxes[groupBoxes.Count - 1];
            // Placed one box height plus 10 px below the last box, e.g. template at Y 335 with
            // height 212 puts box 2 at Y 557 and box 3 at Y 779. The size is copied from the
            // template, so all boxes are equally tall.
            GroupBox newGroupBox = new GroupBox
            {
                Name = "groupBox" + groupBoxCount.ToString(),
                Location = new System.Drawing.Point(lastGroupBox.Location.X, lastGroupBox.Location.Y + lastGroupBox.Height + spacing),
                Size = gb_info_produto.Size,
                Text = string.Format(LanguageManager.T("tx_e1070ec47d"), groupBoxCount)
            };

            // Duplicar os controles do gb_info_produto
            var lbl_descricao_produto = new Label
            {
                Name = "lbl_descricao_produto" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_descricao_produto.Location,
                AutoSize = this.lbl_descricao_produto.AutoSize
            };

            var lbl_peso_produto = new Label
            {
                Name = "lbl_peso_produto" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_f92049f1ef"),
                Location = this.lbl_peso_produto.Location,
                AutoSize = this.lbl_peso_produto.AutoSize
            };

            var lbl_cantidad = new Label
            {
                Name = "lbl_cantidad" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_cantidad.Location,
                AutoSize = this.lbl_cantidad.AutoSize
            };

            var lbl_mat_norma_cliente = new Label
            {
                Name = "lbl_mat_norma_cliente" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_ac960ac388"),
                Location = this.lbl_mat_norma_cliente.Location,
                AutoSize = this.lbl_mat_norma_cliente.AutoSize
            };

            var lbl_ref_cod_cliente = new Label
            {
                Name = "lbl_ref_cod_cliente" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_ref_cod_cliente.Location,
                AutoSize = this.lbl_ref_cod_cliente.AutoSize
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
                AutoSize = this.lbl_familia_produto.AutoSize
            };

            var lbl_material_interno = new Label
            {
                Name = "lbl_material_interno" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_52333cf843"),
                Location = this.lbl_material_interno.Location,
                AutoSize = this.lbl_material_interno.AutoSize
            };

            var lbl_ref_cod_interno = new Label
            {
                Name = "lbl_ref_cod_interno" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_ref_cod_interno.Location,
                AutoSize = this.lbl_ref_cod_interno.AutoSize
            };

            var lbl_rev_ref_interna = new Label
            {
                Name = "lbl_rev_ref_interna" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_rev_ref_cod_interna.Location,
                AutoSize = this.lbl_rev_ref_cod_interna.AutoSize
            };

            var lbl_name_file = new Label
            {
                Name = "lbl_name_file" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_890eab01fd"),
                Location = this.lbl_name_file.Location,
                AutoSize = this.lbl_name_file.AutoSize
            };

            var lbl_arquivo_mb = new Label
            {
                Name = "lbl_arquivo_mb" + groupBoxCount.ToString(),
                Text = LanguageManager.T(""),
                Location = this.lbl_arquivo_mb.Location,
                AutoSize = this.lbl_arquivo_mb.AutoSize
            };


            // The description box is named "textBox" plus suffix, not after the template field;
            // the save handler looks it up by that name.
            var textBox = new TextBox
            {
                Name = "textBox" + groupBoxCount.ToString(),
                Location = txt_descricao_produto.Location,
                Size = txt_descricao_produto.Size,
                Text = ""
            };

            var txt_peso_produto = new TextBox
            {
                Name = "txt_peso_produto" + groupBoxCount.ToString(),
                Location = this.txt_peso_produto.Location,
                Size = this.txt_peso_produto.Size,
                Text = "",
            };

            var txt_cantidad = new TextBox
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
                Location = this.txt_familia_produto.Location,
                Size = this.txt_familia_produto.Size,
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

            var fullName = new TextBox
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




            // The "newbtnUpload_" prefix makes btnUpload_1_Click fill the text boxes from Tag
            // instead of the designer fields.
            var btnUpload = new Button
            {
                Name = "newbtnUpload_" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_91412465ea"),
                Location = this.btnUpload_1.Location,
                Size = this.btnUpload_1.Size
            };

            // Same handler as the designer button; the Tag set next tells it which text boxes
            // belong to this box.
            btnUpload.Click += new EventHandler(btnUpload_1_Click);

            // Atribui uma lista de textboxes ao botão
            btnUpload.Tag = new List<TextBox>
    {
        fullName,
        txt_nome_arquivo,
        txt_tam_arquivo
    };

            var btnDeleteNew = new Button
            {
                Name = "btnDelete" + groupBoxCount.ToString(),
                Text = LanguageManager.T("tx_856c379026"),
                Location = this.btnDelete.Location,
                Size = this.btnDelete.Size
            };
            // Unlike the template's delete button, the copy is enabled and wired, so any added box
            // can remove itself.
            btnDeleteNew.Click += new EventHandler(DeleteGroupBox);

            // Adiciona os controles duplicados ao novo gb_info_produto
            newGroupBox.Controls.Add(lbl_descricao_produto);
            newGroupBox.Controls.Add(lbl_peso_produto);
            newGroupBox.Controls.Add(lbl_cantidad);
            newGroupBox.Controls.Add(lbl_mat_norma_cliente);
            newGroupBox.Controls.Add(lbl_ref_cod_cliente);
            newGroupBox.Controls.Add(lbl_rev_ref_cliente);
            newGroupBox.Controls.Add(lbl_familia_produto);
            newGroupBox.Controls.Add(lbl_material_interno);
            newGroupBox.Controls.Add(lbl_ref_cod_interno);
            newGroupBox.Controls.Add(lbl_rev_ref_interna);
            newGroupBox.Controls.Add(lbl_name_file);
            newGroupBox.Controls.Add(lbl_arquivo_mb);
            newGroupBox.Controls.Add(textBox);
            newGroupBox.Controls.Add(txt_peso_produto);
            newGroupBox.Controls.Add(txt_cantidad);
            newGroupBox.Controls.Add(txt_mat_norma_cliente);
            newGroupBox.Controls.Add(txt_ref_cod_cliente);
            newGroupBox.Controls.Add(txt_rev_ref_cliente);
            newGroupBox.Controls.Add(txt_familia_produto);
            newGroupBox.Controls.Add(txt_material_interno_p1m);
            newGroupBox.Controls.Add(txt_material_interno_p2m);
            newGroupBox.Controls.Add(txt_ref_cod_interno);
            newGroupBox.Controls.Add(txt_rev_ref_cod_interna);
            newGroupBox.Controls.Add(fullName);
            newGroupBox.Controls.Add(txt_nome_arquivo);
            newGroupBox.Controls.Add(txt_tam_arquivo);

            newGroupBox.Controls.Add(btnDeleteNew);
            newGroupBox.Controls.Add(btnUpload);

            // Added to the list before the panel, so the list order keeps matching the vertical
            // order used by renumbering.
            groupBoxes.Add(newGroupBox);
            panel1.Controls.Add(newGroupBox);
            // Keeps the new box above any overlapping controls in the scrollable panel.
            newGroupBox.BringToFront();
        }

        /// <summary>
        /// Removes the box that owns the clicked delete button, disposes it together with its child
        /// controls, and then moves and renumbers the boxes after it so positions and name suffixes
        /// stay consecutive.
        /// </summary>
        private void DeleteGroupBox(object sender, EventArgs e)
        {
            // Encontra o GroupBox do botão clicado
            GroupBox parentGroupBox = (sender as Button).Parent as GroupBox;
            if (parentGroupBox != null)
            {
                // Encontra o índice do GroupBox na lista e o remove
                int index = groupBoxes.IndexOf(parentGroupBox);
                // The index is taken before removal, because it is also the position the following
                // boxes shift into.
                panel1.Controls.Remove(parentGroupBox);
                groupBoxes.RemoveAt(index);
                // Dispose also releases the child controls, including the Tag list's text boxes.
                parentGroupBox.Dispose();

                // Atualiza as posições dos GroupBoxes restantes
                UpdateGroupBoxPositions(index);
                UpdateButtonPositions();
                // With suffixes closed up, the next added box takes the highest free number, e.g.
                // after deleting box 3 of 4 the next box is 4 again.
                groupBoxCount--;

            }
        }

        /// <summary>
        /// Moves boxes from startIndex down to their slots and renames each box and its children to
        /// suffix i + 1. Example: deleting index 2 of [template, 2, 3, 4] moves old box 4 to Y 335
        /// + 222 × 2 = 779 and renames "txt_cantidad4" to "txt_cantidad3".
        /// </summary>
        private void UpdateGroupBoxPositions(int startIndex)
        {
            int spacing = 10;
            for (int i = startIndex; i < groupBoxes.Count; i++)
            {
                var groupBox = groupBoxes[i];
                // Computed from the template instead of the previous box; this matches
                // DuplicateGroupBox because every box has the template height.
                groupBox.Location = new System.Drawing.Point(gb_info_produto.Location.X, gb_info_produto.Location.Y + (gb_info_produto.Height + spacing) * i);
                // The old suffix is recovered from the box name, e.g. "groupBox4" gives "4". Its
                // length is then cut from each child name, so "10" to "9" also works.
                string sufixoAnterior = groupBox.Name.Replace("groupBox", "");
                groupBox.Name = "groupBox" + (i + 1).ToString();
                // Every child must end with the box suffix; a child without it would have
                // unrelated characters cut off.
                foreach (Control controle in groupBox.Controls)
                    controle.Name = controle.Name.Substring(0, controle.Name.Length - sufixoAnterior.Length) + (i + 1).ToString();
                groupBox.Text = string.Format(LanguageManager.T("tx_b5dfe5bdec"), i + 1);

                // Atualizar o nome e texto do label no groupBox
                var label = groupBox.Controls["label" + (i + 2).ToString()] as Label;
                // Controls[key] returns null when no child has that name, so the label step is
                // skipped in that case.
                if (label != null)
                {
                    label.Name = "label" + (i + 1).ToString();
                    label.Text = string.Format(LanguageManager.T(""), i + 1);
                }
            }
        }


        private void UpdateButtonPositions()
        {
        }


        /// <summary>
        /// Same behaviour as btn_send_Click: one concurrent upload per queued file, then the queue
        /// is emptied immediately.
        /// </summary>
        private void toolStrip_btn_send_upload_Click(object sender, EventArgs e)
        {
            foreach (FtpSetting inputParameter in _inputParameters)
            {
                UploadFile(inputParameter);
            }
            _inputParameters.Clear();
        }

        private void toolStrip_btn_add_info_Click(object sender, EventArgs e)
        {
            DuplicateGroupBox();
            UpdateButtonPositions();
        }

        /// <summary>
        /// Empties only the queue; file details already shown in the text boxes stay as they are.
        /// </summary>
        private void toolStrip_btn_clear_upload_Click(object sender, EventArgs e)
        {
            _inputParameters.Clear();
        }


        /// <summary>
        /// The template box is handled separately through its field, because its name
        /// "gb_info_produto" does not contain "groupBox". Lookups built from it, like
        /// "textBoxgb_info_produto", match no control, so only added boxes are found in the loop.
        /// </summary>
        private void toolStrip_btn_SalvarEnviar_Click(object sender, EventArgs e)
        {

            // Iterar sobre todos os GroupBox dinâmicos
            if (!string.IsNullOrEmpty(txt_descricao_produto.Text))
                MessageBox.Show(txt_descricao_produto.Text);

            foreach (GroupBox groupBox in groupBoxes)
            {

                // Each field is found by its base name plus the box suffix, searching only direct
                // children. FirstOrDefault gives null when nothing matches, and casting null to
                // TextBox is allowed.
                TextBox textBox = (TextBox)groupBox.Controls.Find("textBox" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_peso_produto = (TextBox)groupBox.Controls.Find("txt_peso_produto" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_cantidad = (TextBox)groupBox.Controls.Find("txt_cantidad" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_mat_norma_cliente = (TextBox)groupBox.Controls.Find("txt_mat_norma_cliente" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_ref_cod_cliente = (TextBox)groupBox.Controls.Find("txt_ref_cod_cliente" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_rev_ref_cliente = (TextBox)groupBox.Controls.Find("txt_rev_ref_cliente" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_familia_produto = (TextBox)groupBox.Controls.Find("txt_familia_produto" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_material_interno_p1m = (TextBox)groupBox.Controls.Find("txt_material_interno_p1m" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_material_interno_p2m = (TextBox)groupBox.Controls.Find("txt_material_interno_p2m" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_ref_cod_interno = (TextBox)groupBox.Controls.Find("txt_ref_cod_interno" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_rev_ref_cod_interna = (TextBox)groupBox.Controls.Find("txt_rev_ref_cod_interna" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox fullName = (TextBox)groupBox.Controls.Find("txtfullName" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_nome_arquivo = (TextBox)groupBox.Controls.Find("txt_nome_arquivo" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();
                TextBox txt_tam_arquivo = (TextBox)groupBox.Controls.Find("txt_tam_arquivo" + groupBox.Name.Replace("groupBox", ""), false).FirstOrDefault();



                // Exibir o conteúdo de cada textBox
                if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
                    MessageBox.Show(textBox.Text);

            }
        }

        /// <summary>
        /// A value type, so each list entry and each copy captured by an upload worker holds its
        /// own field values.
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
